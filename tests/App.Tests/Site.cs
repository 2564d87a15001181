using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;
using YouTube;

namespace App.Tests
{
    /// <summary>
    /// The video-site stand-in on 127.0.0.1 and a free port, over a data folder whose media ffmpeg
    /// makes now; the program's addresses and folders point at it.
    /// </summary>
    public sealed class Site : IDisposable
    {
        /// <summary>
        /// Each id is eleven characters long, like the ids in the link tests.
        /// </summary>
        public const string Muxed = "vidmuxed_01";
        public const string Slow = "vidslow__02";
        public const string Third = "vidthird_03";
        public const string PlaylistId = "PLthree";

        public Site()
        {
            Root = Path.Combine(Path.GetTempPath(), "site-" + Guid.NewGuid().ToString("N"));
            AddVideo(Muxed, "First video", 1, "18.mp4", "140.m4a", "251.webm");
            // Twenty seconds long, so a throttled download of it lasts long enough to pause.
            AddVideo(Slow, "Second video", 20, "140.m4a");
            AddVideo(Third, "Third video", 1, "140.m4a");
            Directory.CreateDirectory(Path.Combine(Root, "lists"));
            // The list file's first line is its title, then one video id a line in playlist order.
            File.WriteAllLines(Path.Combine(Root, "lists", PlaylistId + ".txt"), new[] { "Three of them", Muxed, Slow, Third });

            // Port 0 lets the system pick a free port, which is read and released just before the
            // server binds to it.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            Server = new VideoSiteServer(Root, ((IPEndPoint)port.LocalEndpoint).Port);
            port.Stop();
            Server.Start();

            // These are static settings, so every test class in the collection sees the same
            // addresses.
            AppSettings.youtubeUrl = Server.BaseUrl + "watch?v=";
            AppSettings.listUrl = Server.BaseUrl + "list_ajax?style=json&action_get_list=1&list=";
            AppSettings.ServerDateURL = Server.BaseUrl;
            AppSettings.xmlFileUrl = Server.BaseUrl + "softs/app/soft.xml";
            AppSettings.LocalUserPath = Path.Combine(Root, "local");
            AppSettings.CommonPath = Path.Combine(Root, "common");
            AppSettings.CommonKeyFilePath = Path.Combine(AppSettings.CommonPath, "key.lkey");
        }

        public string Root { get; }

        public VideoSiteServer Server { get; }

        public string MediaFile(string videoId, string file) => Path.Combine(Root, videoId, file);

        public void Dispose()
        {
            Server.Stop();
            Directory.Delete(Root, true);
        }

        /// <summary>Waits until the condition holds; false when it still doesn't after the timeout.</summary>
        public static bool Until(Func<bool> condition, int seconds = 20)
        {
            var watch = Stopwatch.StartNew();
            // The condition is checked every 50 ms and once more before each timeout check, so a
            // condition already true returns at once.
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                {
                    return false;
                }
                Thread.Sleep(50);
            }
            return true;
        }

        private void AddVideo(string videoId, string title, int seconds, params string[] files)
        {
            string folder = Path.Combine(Root, videoId);
            Directory.CreateDirectory(folder);
            File.WriteAllLines(Path.Combine(folder, "video.txt"), new[] { title, seconds.ToString() });
            string sine = "sine=duration=" + seconds;
            foreach (string file in files)
            {
                // An .mp4 gets a one-second test pattern with a sine track, cut by -shortest to
                // the shorter stream; other files get only a sine track of the given length.
                string input = file.EndsWith(".mp4") ? "-f lavfi -i testsrc=duration=1:size=320x240 -f lavfi -i " + sine + " -shortest" : "-f lavfi -i " + sine;
                // .webm files get Opus audio; the rest get AAC at 192 kbps.
                string codec = file.EndsWith(".webm") ? "-c:a libopus" : "-c:a aac -b:a 192k";
                using (Process ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", "-v error -y " + input + " " + codec + " \"" + Path.Combine(folder, file) + "\"") { UseShellExecute = false }))
                {
                    ffmpeg.WaitForExit();
                    // ffmpeg must be on PATH and succeed, or building the fixture fails and so
                    // does every test in the collection.
                    Assert.Equal(0, ffmpeg.ExitCode);
                }
            }
        }
    }

    [CollectionDefinition("site")]
    public sealed class SiteCollection : ICollectionFixture<Site>
    {
    }
}
