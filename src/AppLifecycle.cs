/*
 * Decides whether downloading may run, and starts or stops the download workers. InitLicensing
 * must run first, because it fills IsRegistered and the day count that StartIfAllowed checks.
 * AttemptStart and Resume both go through StartIfAllowed, which launches the configured number of
 * downloader tasks and sets the play flag. When the trial is over, they show the key dialog once
 * and then retry. Pause cancels the shared CancellationSource, and each start replaces it with a
 * new one.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace App
{
    /// <summary>
    /// The licence and trial state, and the start and stop of the download workers.
    /// </summary>
    internal static class AppLifecycle
    {
        /// <summary>
        /// Replaced on every successful start, because a source cancelled by Pause stays cancelled.
        /// Pause and FormatStringHelper.CancelCurrentDownloads cancel whichever source is current.
        /// </summary>
        internal static CancellationTokenSource CancellationSource = new CancellationTokenSource();

        internal static bool IsRegistered;

        /// <summary>
        /// Checks the stored key and works out the days since install, counted to the server's
        /// date (the local clock when the server can't be reached).
        /// </summary>
        internal static void InitLicensing()
        {
            // A missing key file and an invalid key both leave the program unregistered.
            IsRegistered = File.Exists(AppSettings.CommonKeyFilePath) && IsValidKey(File.ReadAllText(AppSettings.CommonKeyFilePath).Trim());
            string dateFile = InstanceHolder064.Resolve(AppSettings.strLicenseFile);
            // The first run stores the install moment in the round-trip "o" format, which the
            // parse below reads back with its kind kept.
            if (!File.Exists(dateFile))
            {
                Directory.CreateDirectory(AppSettings.LocalUserPath);
                File.WriteAllText(dateFile, DateTime.Now.ToString("o", CultureInfo.InvariantCulture));
            }
            AppSettings.installDate = DateTime.Parse(File.ReadAllText(dateFile).Trim(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            AppSettings.internetDate = ReadServerDate();
            // Only the calendar dates count, so an install at 23:50 checked at 00:10 the next day
            // gives 1.
            AppSettings.DaysSinceInstall = (AppSettings.internetDate.Date - AppSettings.installDate.Date).Days;
        }

        private static DateTime ReadServerDate()
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(AppSettings.ServerDateURL);
                request.Timeout = AppSettings.ServerDateTimeOut;
                WebResponse response;
                try
                {
                    response = request.GetResponse();
                }
                catch (WebException e) when (e.Response != null)
                {
                    // An error status such as 404 still carries a Date header, so that response is
                    // read as well.
                    response = e.Response;
                }
                using (response)
                {
                    // A missing Date header makes the parse throw. Like no network or a timeout
                    // (set in milliseconds), that falls back to the local clock.
                    return DateTime.Parse(response.Headers[HttpResponseHeader.Date], CultureInfo.InvariantCulture);
                }
            }
            catch (Exception)
            {
                return DateTime.Now;
            }
        }

        /// <summary>
        /// A key is valid only as the RSA signature of the user and product, verified with the
        /// program's public key. Any failure means not valid.
        /// </summary>
        internal static bool IsValidKey(string key)
        {
            try
            {
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(AppSettings.PublicKey);
                    byte[] data = Encoding.UTF8.GetBytes(AppSettings.UserName + ":" + AppSettings.productID);
                    // The key must be the Base64 form of a SHA-1 signature over the UTF-8 bytes of
                    // "UserName:productID". Bad Base64 throws, and that counts as invalid.
                    return rsa.VerifyData(data, "SHA1", Convert.FromBase64String(key));
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal static void AttemptStart()
        {
            // The second try passes only because a key accepted by the dialog sets IsRegistered
            // through TryRegister. A cancelled dialog leaves downloading stopped.
            if (!StartIfAllowed() && AskForKeyAfterTrial())
            {
                StartIfAllowed();
            }
        }

        /// <summary>Starts the workers when registered or within the trial.</summary>
        internal static bool StartIfAllowed()
        {
            // With daysFree at 7, days 0 to 6 may start and day 7 onwards is refused unless the
            // program is registered.
            if (!IsRegistered && AppSettings.DaysSinceInstall >= AppSettings.daysFree)
            {
                return false;
            }
            CancellationSource = new CancellationTokenSource();
            for (int i = 0; i < AppSettings.DownloaderCount; i++)
            {
                // The tasks are not awaited; each worker runs on the thread pool.
                Task.Run(() => new VideoDownloader().DownloadAndConvertAsync());
            }
            MainViewModel.GetInstance().IsPlay = true;
            return true;
        }

        private static bool AskForKeyAfterTrial()
        {
            MessageBox.Show("The trial period is over. Enter a licence key to go on downloading.", "Trial over", MessageBoxButton.OK, MessageBoxImage.Information);
            return new LicenseDialog().RequestLicenseKey();
        }

        internal static void Pause()
        {
            CancellationSource.Cancel();
            MainViewModel.GetInstance().IsPlay = false;
        }

        internal static void Resume()
        {
            AttemptStart();
        }
    }
}
