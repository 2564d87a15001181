/*
 * Compares the version in the remote update XML with AppSettings.Version. When the remote one is
 * newer, it offers to fetch the setup from the same folder, start it and close the program.
 * CheckForUpdates is the manual path and reports every outcome. StartupTasks.UpdateCheck reads in
 * the background, stays silent unless a newer version exists, and moves the offer to the UI
 * thread.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;

namespace App
{
    /// <summary>
    /// Reads the update XML and offers a newer version's setup.
    /// </summary>
    internal static class UpdateManager
    {
        internal static void CheckForUpdates()
        {
            VersionInfo info = ReadVersionInfo();
            if (IsNewer(info))
            {
                OfferUpdate(info);
            }
            else
            {
                // A readable file with no newer version and a failed read get different messages.
                Tell(info.IsValid ? "This is the newest version." : "Could not check for updates.");
            }
        }

        /// <summary>Reads &lt;soft&gt;&lt;version/&gt;&lt;title/&gt;&lt;summary/&gt;&lt;/soft&gt;; IsValid is false when it can't.</summary>
        internal static VersionInfo ReadVersionInfo()
        {
            try
            {
                using (var client = new WebClient())
                {
                    // Any failure here, such as no network, bad XML or a version text that Version
                    // cannot parse, ends in the catch below.
                    XElement soft = XElement.Parse(client.DownloadString(AppSettings.xmlFileUrl));
                    return new VersionInfo
                    {
                        AppVersion = new Version((string)soft.Element("version")),
                        Title = (string)soft.Element("title"),
                        Summary = (string)soft.Element("summary"),
                        IsValid = soft.Name == "soft"
                    };
                }
            }
            catch (Exception)
            {
                return new VersionInfo();
            }
        }

        internal static bool IsNewer(VersionInfo info)
        {
            // Version compares part by part, so 1.10 counts as newer than 1.9, unlike a string
            // comparison.
            return info.IsValid && info.AppVersion > new Version(AppSettings.Version);
        }

        /// <summary>Downloads the setup from the folder of the update XML into the temp folder.</summary>
        internal static string DownloadSetup()
        {
            string path = Path.Combine(Path.GetTempPath(), AppSettings.setupFileName);
            using (var client = new WebClient())
            {
                client.DownloadFile(new Uri(new Uri(AppSettings.xmlFileUrl), AppSettings.setupFileName), path);
            }
            return path;
        }

        internal static void OfferUpdate(VersionInfo info)
        {
            string text = string.Format("Version {0} is available.\n{1}\n{2}\n\nDownload and install it now?", info.AppVersion, info.Title, info.Summary);
            if (MessageBox.Show(text, "Update", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }
            try
            {
                // The program shuts down only after the setup has started. A failed download or
                // start keeps it running and shows a message.
                Process.Start(DownloadSetup());
                FormatStringHelper.Shutdown();
            }
            catch (Exception)
            {
                Tell("The update could not be downloaded.");
            }
        }

        private static void Tell(string text)
        {
            MessageBox.Show(text, "Update", MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }

    internal static class StartupTasks
    {
        /// <summary>Checks in the background and speaks only when a newer version exists.</summary>
        internal static void UpdateCheck()
        {
            // Taken on the calling thread before Task.Run, because on a pool thread
            // CurrentDispatcher would be a new dispatcher that never runs the message box.
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
            Task.Run(() =>
            {
                VersionInfo info = UpdateManager.ReadVersionInfo();
                if (UpdateManager.IsNewer(info))
                {
                    dispatcher.BeginInvoke(new Action(() => UpdateManager.OfferUpdate(info)));
                }
            });
        }

        internal static void UpdateFfmpeg()
        {
            // Only creates the folder; a folder that already exists is left as it is.
            Directory.CreateDirectory(AppSettings.FfmpegPath);
        }
    }
}
