/*
 * Runs the download queue end to end against the local site, starting and stopping the workers
 * through MainViewModel.PausePlayToggleCommand. Each test adds entries to the singleton view
 * model's VideoList, resumes, then polls with Site.Until for the entry's status and checks the
 * file against the media file the server sent. Dispose turns the server's throttle off, pauses and
 * clears the list, so no entry or worker carries over into the next test.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using YouViewer;
using Xunit;

namespace App.Tests
{
    /// <summary>
    /// The download workers, started and stopped the way the window does it: through the
    /// Pause/Resume command.
    /// </summary>
    [Collection("site")]
    public class QueueTests : IDisposable
    {
        private readonly Site site;
        /// <summary>
        /// A singleton shared by every test, hence the clearing of VideoList here and in Dispose.
        /// </summary>
        private readonly MainViewModel viewModel = MainViewModel.GetInstance();
        private readonly string output;

        public QueueTests(Site site)
        {
            this.site = site;
            // A fresh output folder per test under the site root, named with six hex characters of
            // a new GUID, so file names of earlier runs never collide.
            output = Path.Combine(site.Root, "out-" + Guid.NewGuid().ToString("N").Substring(0, 6));
            viewModel.VideoList.Clear();
        }

        public void Dispose()
        {
            // Dropped before pausing so a throttled transfer does not slow the workers' stop.
            site.Server.BlockDelayMilliseconds = 0;
            Pause();
            viewModel.VideoList.Clear();
        }

        /// <summary>A queued entry whose format and group ask for no conversion.</summary>
        private VideoInfoViewModel Queue(string videoId, string title, string position = null, string folder = null)
        {
            // The folder defaults to this test's output folder; the position, when given, becomes
            // part of the file name.
            var entry = new VideoInfoViewModel(title, videoId, StringResources.Get(5447), StringResources.Get(5931), StringResources.Get(5410), folder ?? output, position);
            viewModel.VideoList.Add(entry);
            return entry;
        }

        private static void Resume()
        {
            // The command's argument selects the action: false resumes, true pauses.
            MainViewModel.PausePlayToggleCommand.Execute(false);
        }

        private static void Pause()
        {
            MainViewModel.PausePlayToggleCommand.Execute(true);
            // The workers end at their next look at the cancellation.
            Thread.Sleep(AppSettings.TIME_INTERVAL_QUEQUE_MANAGER_SCAN * 2);
        }

        /// <summary>
        /// Completion is read from the entry's status text, compared with the same resource string
        /// the program uses.
        /// </summary>
        private static bool Completed(VideoInfoViewModel entry) => entry.Status == StringResources.Get(39883);

        /// <summary>The entry turns completed just before its file is closed, so this waits for the bytes.</summary>
        private static bool Holds(string path, byte[] expected)
        {
            // Polls for up to 5 seconds, opening with FileShare.ReadWrite so the file can be read
            // while the writer may still hold it.
            return Site.Until(() =>
            {
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var copy = new MemoryStream())
                {
                    stream.CopyTo(copy);
                    return copy.ToArray().SequenceEqual(expected);
                }
            }, 5);
        }

        [Fact]
        public void DownloadCompletesWithServedBytes()
        {
            VideoInfoViewModel entry = Queue(Site.Muxed, "First video", "1");
            Resume();

            Assert.True(viewModel.IsPlay);
            Assert.True(Site.Until(() => Completed(entry)));
            // The file checked is the 140.m4a audio of the muxed video, not its 18.mp4 or
            // 251.webm.
            byte[] served = File.ReadAllBytes(site.MediaFile(Site.Muxed, "140.m4a"));
            Assert.True(Holds(entry.FilePath, served));
            // The name is built from the output folder, resource text, the position "1" and the
            // title, with the .m4a extension of the served file.
            Assert.Equal(Path.GetFullPath(output + StringResources.Get(7211) + "1" + StringResources.Get(39865) + "First video.m4a"), entry.FilePath);
            Assert.Equal(served.Length, entry.ContentLength);
            Assert.Equal(100, entry.Progress);
            Assert.Equal("0:01", entry.Duration);
            // Itag 140 has a bitrate of 128000, shown as 128 kbps.
            Assert.Equal("128 kbps", entry.QualityLabel);
            Assert.False(entry.IsDownloading);
        }

        [Fact]
        public void MissingFolderIsMadeBeforeTheFileIsWritten()
        {
            string missing = Path.Combine(site.Root, "not-yet-" + Guid.NewGuid().ToString("N"));
            // The target folder is two levels below one that does not exist yet.
            VideoInfoViewModel entry = Queue(Site.Muxed, "First video", "1", Path.Combine(missing, "My mix"));
            Resume();

            Assert.True(Site.Until(() => Completed(entry)));
            Assert.StartsWith(missing, entry.FilePath);
            Assert.True(Holds(entry.FilePath, File.ReadAllBytes(site.MediaFile(Site.Muxed, "140.m4a"))));
        }

        [Fact]
        public void PartialFileIsResumed()
        {
            byte[] served = File.ReadAllBytes(site.MediaFile(Site.Third, "140.m4a"));
            VideoInfoViewModel entry = Queue(Site.Third, "Third video");
            entry.FilePath = Path.Combine(site.Root, "partial-" + Guid.NewGuid().ToString("N") + ".m4a");
            // Half the served file, by integer division, is written in advance; the test expects
            // the finished file to equal the whole served file.
            File.WriteAllBytes(entry.FilePath, served.Take(served.Length / 2).ToArray());
            Resume();

            Assert.True(Site.Until(() => Completed(entry)));
            Assert.True(Holds(entry.FilePath, served));
        }

        [Fact]
        public void FailedEntryIsRetriedUpToTheLimit()
        {
            // This id has no folder on the site, so each attempt gets a 404.
            VideoInfoViewModel entry = Queue("unknown_vid", "Gone");
            Resume();

            Assert.True(Site.Until(() => entry.RetryCount == AppSettings.GLOBAL_RETRY_LIMIT && entry.Status == StringResources.Get(39870) && !entry.IsDownloading));
            // Three more scan intervals pass to show that no retry happens past the limit.
            Thread.Sleep(AppSettings.TIME_INTERVAL_QUEQUE_MANAGER_SCAN * 3);
            Assert.Equal(AppSettings.GLOBAL_RETRY_LIMIT, entry.RetryCount);
            Assert.Equal(StringResources.Get(39870), entry.Status);
        }

        [Fact]
        public void PauseKeepsPartialFileAndResumeCompletesIt()
        {
            byte[] served = File.ReadAllBytes(site.MediaFile(Site.Slow, "140.m4a"));
            // A 60 ms pause after each 16 KB block stretches the 20-second track's transfer so it
            // can be caught midway.
            site.Server.BlockDelayMilliseconds = 60;
            VideoInfoViewModel entry = Queue(Site.Slow, "Second video");
            Resume();
            // A speed above zero shows a transfer is under way before the pause.
            Assert.True(Site.Until(() => viewModel.TotalSpeed > 0));
            Assert.Equal(entry.Progress + "%", entry.DownloadStatus);

            Pause();
            Assert.False(viewModel.IsPlay);
            Assert.Equal(StringResources.Get(9393), entry.Status);
            // The partial file is kept: at least one byte, yet short of the full length.
            Assert.InRange(new FileInfo(entry.FilePath).Length, 1, served.Length - 1);
            Assert.Equal(0, viewModel.TotalSpeed);

            // Without the throttle the rest finishes well inside Until's 20 seconds.
            site.Server.BlockDelayMilliseconds = 0;
            Resume();
            Assert.True(Site.Until(() => Completed(entry)));
            Assert.True(Holds(entry.FilePath, served));
            Assert.Equal(100, entry.Progress);
        }
    }
}
