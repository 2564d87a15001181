/*
 * Runs a background download queue. Each pass claims one eligible item from the shared video list,
 * picks a stream format for it, downloads it to disk with resume support, and may convert the
 * result with FFmpeg. DownloadAndConvertAsync drives the loop and stores the claimed item in
 * currentVideo before calling SelectFormatAsync. That method reads the item and writes back
 * Duration, FilePath, QualityLabel and DownloadUrl, which the download step then uses. Any failure
 * gives the item the status that the scan claims again, until RetryCount reaches
 * GLOBAL_RETRY_LIMIT, and the loop ends when the app-wide cancellation token fires.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NReco.VideoConverter;
using YouViewer;

namespace App
{
    internal sealed class VideoDownloader
    {
        /// <summary>
        /// Singleton view model whose VideoList is the queue scanned on every pass.
        /// </summary>
        private static MainViewModel mainViewModel = MainViewModel.GetInstance();
        /// <summary>
        /// Static, so every instance of this class scans and claims items under the same lock and
        /// cannot claim one item twice.
        /// </summary>
        private static readonly object SyncRoot = new object();

        /// <summary>
        /// The item claimed by the current pass. SelectFormatAsync and the download code both work
        /// on it, so it must be assigned before SelectFormatAsync runs.
        /// </summary>
        private VideoInfoViewModel currentVideo;

        public VideoDownloader()
        {
        }

        /// <summary>
        /// Reads the shared application token on each call, so cancellation seen mid-download stops
        /// the loop at its next check.
        /// </summary>
        private static bool IsCancellationRequested()
        {
            return AppLifecycle.CancellationSource.Token.IsCancellationRequested;
        }

        /// <summary>
        /// Escapes backslashes and double quotes so the value can sit inside a quoted command-line
        /// argument. A run of backslashes is doubled and one more is added when it precedes a
        /// quote, so a\"b becomes a\\\"b. A run before any other character is kept as is. Trailing
        /// backslashes are doubled, so c:\dir\ becomes c:\dir\\, and a closing quote appended later
        /// is not escaped. Null or empty input is returned unchanged.
        /// </summary>
        private static string EscapeQuotedArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            StringBuilder builder = new StringBuilder(value.Length + 8);
            int backslashes = 0;
            foreach (char c in value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                {
                    builder.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    builder.Append('\\', backslashes);
                }
                builder.Append(c);
                backslashes = 0;
            }
            builder.Append('\\', backslashes * 2);
            return builder.ToString();
        }

        /// <summary>
        /// One step of a fallback chain. Once an earlier step has produced candidates they pass
        /// through untouched; otherwise the formats whose FormatCode is in keys are taken. Calling
        /// it repeatedly means the first key list that matches any format wins.
        /// </summary>
        private static IEnumerable<VideoFormat> FilterIfEmpty(IEnumerable<VideoFormat> candidates, IEnumerable<VideoFormat> formats, params int[] keys)
        {
            if (!FormatStringHelper.IsNullOrEmpty(candidates))
            {
                return candidates;
            }
            return formats.Where(x => keys.Contains(x.FormatCode));
        }

        private async Task SelectFormatAsync()
        {
            // Fetches every available format for the video page URL built from the configured base
            // and VideoId.
            IEnumerable<VideoFormat> formats = FormatSequence.GetFormats(
                AppSettings.youtubeUrl + currentVideo.VideoId,
                Constants.GetInt32(5052) != 0);
            // First throws if no format satisfies the Duration test. The caller catches that
            // exception and marks the item for retry.
            VideoFormat first = formats.First(x => (string.IsNullOrEmpty(x.Duration) ? 1 : 0) == Constants.GetInt32(952));
            currentVideo.Duration = first.Duration;

            IEnumerable<VideoFormat> candidates = null;
            string outputPath = currentVideo.OutputFolder + StringResources.Get(7211);
            // With playlist numbering enabled and a known Position, the file name gets the
            // position and a separator in front of the sanitized title.
            if (!string.IsNullOrEmpty(currentVideo.Position) && Properties.Settings.Default.NumberPlaylistItems)
            {
                outputPath += currentVideo.Position + StringResources.Get(39865) + FormatStringHelper.ToSafeFileName(currentVideo.Title);
            }
            else
            {
                outputPath += FormatStringHelper.ToSafeFileName(currentVideo.Title);
            }

            // In this branch the container is not fixed up front. It is chosen from whichever
            // preset key list first matches a format.
            if (string.Equals(currentVideo.Quality, StringResources.Get(5931)))
            {
                string preset = currentVideo.Quality;
                if (preset != null)
                {
                    // Each preset has its own ordered key lists. A later list is consulted only
                    // when every earlier one matched nothing.
                    if (preset.Equals(StringResources.Get(5667)))
                    {
                        candidates = FilterIfEmpty(candidates, formats, Constants.GetInt32(956));
                        candidates = FilterIfEmpty(candidates, formats, Constants.GetInt32(960));
                        candidates = FilterIfEmpty(candidates, formats, Constants.GetInt32(964));
                        candidates = FilterIfEmpty(candidates, formats, Constants.GetInt32(968));
                        candidates = FilterIfEmpty(candidates, formats, Constants.GetInt32(972));
                        candidates = FilterIfEmpty(candidates, formats, Constants.GetInt32(976));
                        candidates = FilterIfEmpty(candidates, formats, Constants.GetInt32(980), Constants.GetInt32(984), Constants.GetInt32(988), Constants.GetInt32(992));
                        candidates = FilterIfEmpty(candidates, formats, Constants.GetInt32(1000));
                    }
                    else if (preset.Equals(StringResources.Get(5737)))
                    {
                        candidates = FilterIfEmpty(candidates, formats, Constants.GetInt32(1004));
                        candidates = FilterIfEmpty(candidates, formats, Constants.GetInt32(1008));
                        candidates = FilterIfEmpty(candidates, formats, Constants.GetInt32(1012));
                        candidates = FilterIfEmpty(candidates, formats, Constants.GetInt32(1016));
                        candidates = FilterIfEmpty(candidates, formats, Constants.GetInt32(1020));
                        candidates = FilterIfEmpty(candidates, formats, Constants.GetInt32(1024));
                        candidates = FilterIfEmpty(candidates, formats, Constants.GetInt32(1028), Constants.GetInt32(1032), Constants.GetInt32(1036), Constants.GetInt32(1040));
                        candidates = FilterIfEmpty(candidates, formats, Constants.GetInt32(1048));
                    }
                    else if (preset.Equals(StringResources.Get(5803)))
                    {
                        candidates = FilterIfEmpty(candidates, formats, Constants.GetInt32(1052));
                        candidates = FilterIfEmpty(candidates, formats, Constants.GetInt32(1056));
                        candidates = FilterIfEmpty(candidates, formats, Constants.GetInt32(1060));
                        candidates = FilterIfEmpty(candidates, formats, Constants.GetInt32(1064));
                        candidates = FilterIfEmpty(candidates, formats, Constants.GetInt32(1068), Constants.GetInt32(1072), Constants.GetInt32(1076), Constants.GetInt32(1080));
                        candidates = FilterIfEmpty(candidates, formats, Constants.GetInt32(1088));
                    }
                    else if (preset.Equals(StringResources.Get(5867)) || preset.Equals(StringResources.Get(5931)))
                    {
                        candidates = FilterIfEmpty(candidates, formats, Constants.GetInt32(1092));
                        candidates = FilterIfEmpty(candidates, formats, Constants.GetInt32(1096));
                        candidates = FilterIfEmpty(candidates, formats, Constants.GetInt32(1100));
                        candidates = FilterIfEmpty(candidates, formats, Constants.GetInt32(1104));
                    }
                }
                // When no preset list matched, the code falls back to formats in the container
                // named by resource 5309 that are not 3D and have the given adaptive type. That
                // container name is also appended to the path as the extension.
                if (FormatStringHelper.IsNullOrEmpty(candidates))
                {
                    outputPath += StringResources.Get(5309);
                    candidates = formats.Where(x => x.Container != null
                        && x.Container == StringResources.Get(5309)
                        && !x.Is3D
                        && (int)x.AdaptiveType == Constants.GetInt32(1108));
                }
                else
                {
                    // The extension comes from the lowest-order candidate; only candidates in its
                    // container stay, so the format picked below matches the extension.
                    VideoFormat lowest = candidates.OrderBy(x => x.Order).First();
                    outputPath += lowest.Container;
                    candidates = candidates.Where(x => x.Container == lowest.Container);
                }
            }
            else
            {
                // For an explicit FileFormat, the extension and the required container are the
                // same string, so the saved file's extension matches the stream. 3D formats are
                // excluded, and only one adaptive type is kept.
                outputPath += StringResources.Get(5318) + currentVideo.FileFormat;
                candidates = formats.Where(x => x.Container != null
                    && x.Container == StringResources.Get(5318) + currentVideo.FileFormat
                    && !x.Is3D
                    && (int)x.AdaptiveType == Constants.GetInt32(1116));
            }

            // The path is set only once per item. A retried item therefore reuses the same file,
            // which lets the download step resume from that file's existing length.
            if (string.IsNullOrEmpty(currentVideo.FilePath))
            {
                currentVideo.FilePath = FormatStringHelper.NormalizePath(outputPath);
            }

            VideoFormat chosen = null;
            // For this quality value the candidate with the highest Order is taken.
            if (currentVideo.Quality == StringResources.Get(5454))
            {
                chosen = candidates.OrderBy(x => x.Order).Last();
            }
            else
            {
                IEnumerable<int> orders = candidates.OrderBy(x => x.Order).Select(x => x.Order);
                string preset = currentVideo.Quality;
                int baseOrder = Constants.GetInt32(5056);
                if (!string.Equals(preset, StringResources.Get(5931)))
                {
                    // The preset string has a fixed-length head and tail removed, and the rest is
                    // parsed as an integer target. A non-numeric remainder throws FormatException,
                    // which the caller treats as a failed attempt.
                    baseOrder = int.Parse(preset.Substring(Constants.GetInt32(5060), preset.Length - Constants.GetInt32(5064)));
                }
                // Picks the order closest to baseOrder. Because >= prefers the later value and the
                // orders are ascending, ties go to the higher order. For example, with orders 360,
                // 480, 720 and base 600, 480 beats 360 (120 < 240), then 720 ties with 480 at 120
                // and wins. On an empty sequence Aggregate throws.
                int targetOrder = orders.Aggregate((x, y) => Math.Abs(x - baseOrder) >= Math.Abs(y - baseOrder) ? y : x);
                chosen = candidates.FirstOrDefault(x => x.Order == targetOrder);
            }

            currentVideo.QualityLabel = chosen.QualityLabel;
            // Formats flagged as needing decryption get their URL rebuilt from the signature via
            // FormatSequence.Resolve; the others use their URL directly.
            if (chosen.RequiresDecryption)
            {
                currentVideo.DownloadUrl = FormatSequence.Resolve(chosen.Signature, chosen.DownloadUrl);
            }
            else
            {
                currentVideo.DownloadUrl = chosen.DownloadUrl;
            }
        }

        /// <summary>
        /// Runs until cancellation. Each pass waits the poll interval, claims at most one item
        /// under the lock, and then processes it outside the lock, so slow network and conversion
        /// work never blocks other scanners.
        /// </summary>
        internal async Task DownloadAndConvertAsync()
        {
            do
            {
                await Task.Delay(FormatStringHelper.GetPollInterval());

                bool shouldRetry = false;
                lock (SyncRoot)
                {
                    if (!IsCancellationRequested())
                    {
                        foreach (VideoInfoViewModel item in mainViewModel.VideoList)
                        {
                            // Operator precedence makes the RetryCount limit apply only to status
                            // 39870. Items with the other two statuses are claimed regardless of
                            // their count.
                            if (item.Status == StringResources.Get(9393)
                                || (item.Status == StringResources.Get(39608)
                                    || item.Status == StringResources.Get(39870) && item.RetryCount < AppSettings.GLOBAL_RETRY_LIMIT))
                            {
                                currentVideo = item;
                                // Only claims of status 39870 consume a retry, so each failure
                                // brings the item closer to GLOBAL_RETRY_LIMIT.
                                if (item.Status == StringResources.Get(39870))
                                {
                                    item.RetryCount += Constants.GetInt32(5100);
                                }
                                currentVideo.IsDownloading = Constants.GetInt32(5104) != 0;
                                // The status is changed inside the lock, so any later scan, from
                                // this instance or another sharing SyncRoot, sees the item as
                                // already taken.
                                currentVideo.Status = StringResources.Get(3504);
                                shouldRetry = true;
                                break;
                            }
                        }
                    }
                }

                // Inside a do-while, continue jumps to the cancellation check, so an empty scan
                // simply waits for the next poll.
                if (!shouldRetry || IsCancellationRequested())
                {
                    continue;
                }

                try
                {
                    await SelectFormatAsync();
                }
                catch (Exception)
                {
                    currentVideo.Status = StringResources.Get(39870);
                    currentVideo.IsDownloading = Constants.GetInt32(5128) != 0;
                    continue;
                }

                // Items already in the completed status or the retry status are not downloaded
                // again in this pass.
                if (currentVideo.Status == StringResources.Get(39883)
                    || currentVideo.Status == StringResources.Get(39870))
                {
                    continue;
                }

                try
                {
                    HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(currentVideo.DownloadUrl);
                    long offset = Constants.GetInt32(5132);
                    // When a partial file exists, its length becomes the resume offset, and the
                    // request asks only for the bytes from that offset onward through AddRange.
                    if (File.Exists(currentVideo.FilePath))
                    {
                        offset = new FileInfo(currentVideo.FilePath).Length;
                        if (offset > Constants.GetInt32(5136))
                        {
                            webRequest.AddRange(offset);
                        }
                    }
                    using (WebResponse response = webRequest.GetResponse())
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(currentVideo.FilePath));
                        // After opening, the stream seeks to the resume offset, so new bytes are
                        // appended after the data already on disk.
                        using (FileStream fileStream = new FileStream(currentVideo.FilePath, (FileMode)Constants.GetInt32(5140), (FileAccess)Constants.GetInt32(5144)))
                        {
                            if (offset > Constants.GetInt32(5148))
                            {
                                fileStream.Seek(offset, (SeekOrigin)Constants.GetInt32(5152));
                            }
                            byte[] buffer = new byte[Constants.GetInt32(5156)];
                            // ContentLength is filled only on the first successful response. A
                            // resumed request's length covers just the remaining range, so keeping
                            // the earlier total keeps progress relative to the whole file.
                            if (currentVideo.ContentLength <= Constants.GetInt32(5160))
                            {
                                currentVideo.ContentLength = response.ContentLength;
                            }
                            long bytesSinceTick = Constants.GetInt32(5164);
                            DateTime tick = DateTime.Now;
                            int read;
                            while (true)
                            {
                                // Cancellation is checked before every read, so a stop request
                                // takes effect within one buffer. A read returning no data ends
                                // the loop normally.
                                if (IsCancellationRequested() || (read = responseStream.Read(buffer, Constants.GetInt32(5200), buffer.Length)) <= Constants.GetInt32(5204))
                                {
                                    break;
                                }
                                fileStream.Write(buffer, Constants.GetInt32(5168), read);
                                offset += read;
                                bytesSinceTick += read;
                                // Progress uses offset, which includes the resumed bytes, so a
                                // resumed download continues from its earlier percentage instead
                                // of restarting at zero.
                                currentVideo.Progress = (int)(offset * Constants.GetInt64(5172) / currentVideo.ContentLength * Constants.GetInt64(5180));
                                int elapsedMilliseconds = (int)(DateTime.Now - tick).TotalMilliseconds;
                                // Speed is recomputed only after the scan interval has passed,
                                // from the bytes written since the last update and the elapsed
                                // milliseconds. Both counters are then reset.
                                if (elapsedMilliseconds > AppSettings.TIME_INTERVAL_QUEQUE_MANAGER_SCAN)
                                {
                                    currentVideo.Speed = (int)(bytesSinceTick / Constants.GetInt64(5188) / elapsedMilliseconds);
                                    bytesSinceTick = Constants.GetInt32(5196);
                                    tick = DateTime.Now;
                                }
                            }
                            // A cancelled download is given status 9393, one of the statuses the
                            // scan claims. Its partial file is kept, so a later run resumes it.
                            // The return leaves the whole loop rather than the pass.
                            if (IsCancellationRequested())
                            {
                                currentVideo.Status = StringResources.Get(9393);
                                currentVideo.IsDownloading = Constants.GetInt32(5208) != 0;
                                return;
                            }
                            currentVideo.Status = StringResources.Get(39883);
                            currentVideo.Progress = Constants.GetInt32(5212);
                            currentVideo.IsDownloading = Constants.GetInt32(5216) != 0;
                        }

                        // The target path is the source path up to the last occurrence of the
                        // separator character, plus a new suffix. Both format arguments are null,
                        // so the converter works them out from the files. The source file is left
                        // in place.
                        if (currentVideo.FormatGroup != null
                            && currentVideo.FormatGroup == StringResources.Get(6449)
                            && currentVideo.ContentLength < Constants.GetInt32(5220))
                        {
                            string sourcePath = currentVideo.FilePath;
                            string targetPath = sourcePath.Substring(Constants.GetInt32(5224), sourcePath.LastIndexOf((char)Constants.GetInt32(5228))) + StringResources.Get(39902);
                            FFMpegConverter converter = new FFMpegConverter();
                            converter.FFMpegToolPath = AppSettings.FfmpegPath;
                            ConvertSettings settings = new ConvertSettings();
                            settings.VideoCodec = StringResources.Get(39911);
                            settings.AudioCodec = StringResources.Get(39926);
                            settings.CustomOutputArgs = StringResources.Get(39935);
                            converter.ConvertMedia(sourcePath, null, targetPath, null, settings);
                        }

                        if (currentVideo.FormatGroup != null
                            && currentVideo.FormatGroup == StringResources.Get(6300))
                        {
                            string sourcePath = currentVideo.FilePath;
                            string targetPath = sourcePath.Substring(Constants.GetInt32(5232), sourcePath.LastIndexOf((char)Constants.GetInt32(5236))) + StringResources.Get(39950);
                            FFMpegConverter converter = new FFMpegConverter();
                            converter.FFMpegToolPath = AppSettings.FfmpegPath;
                            ConvertSettings settings = new ConvertSettings();
                            settings.VideoCodec = StringResources.Get(39926);
                            settings.AudioCodec = StringResources.Get(39926);
                            settings.CustomOutputArgs = StringResources.Get(39935);
                            converter.ConvertMedia(sourcePath, null, targetPath, null, settings);
                        }

                        // This conversion passes explicit input and output formats. The input
                        // format is the text after the last separator in the source path, and the
                        // output format equals the FileFormat that triggered the conversion.
                        if (currentVideo.FileFormat == StringResources.Get(5660)
                            && string.Equals(currentVideo.Quality, StringResources.Get(5931)))
                        {
                            string sourcePath = currentVideo.FilePath;
                            string targetPath = sourcePath.Substring(Constants.GetInt32(5240), sourcePath.LastIndexOf((char)Constants.GetInt32(5244))) + StringResources.Get(39205);
                            FFMpegConverter converter = new FFMpegConverter();
                            converter.FFMpegToolPath = AppSettings.FfmpegPath;
                            // The default arguments are used when Quality matches none of the
                            // listed presets.
                            string qualityArgs = StringResources.Get(39959);
                            if (currentVideo.Quality == StringResources.Get(5667))
                            {
                                qualityArgs = StringResources.Get(39978);
                            }
                            else if (currentVideo.Quality == StringResources.Get(5737))
                            {
                                qualityArgs = StringResources.Get(39959);
                            }
                            else if (currentVideo.Quality == StringResources.Get(5803))
                            {
                                qualityArgs = StringResources.Get(39997);
                            }
                            else if (currentVideo.Quality == StringResources.Get(5867))
                            {
                                qualityArgs = StringResources.Get(40016);
                            }
                            else if (currentVideo.Quality == StringResources.Get(5931))
                            {
                                qualityArgs = StringResources.Get(40033);
                            }
                            // The title is escaped before it is placed between the two fragments,
                            // so quotes or trailing backslashes in it cannot end the argument
                            // early.
                            string metadataArgs = StringResources.Get(40050) + EscapeQuotedArgument(currentVideo.Title) + StringResources.Get(40087);
                            string inputFormat = sourcePath.Substring(sourcePath.LastIndexOf((char)Constants.GetInt32(5248)) + Constants.GetInt32(5252));
                            string outputFormat = StringResources.Get(5660);
                            ConvertSettings settings = new ConvertSettings();
                            settings.AudioCodec = StringResources.Get(40092);
                            settings.CustomOutputArgs = metadataArgs + qualityArgs;
                            converter.ConvertMedia(sourcePath, inputFormat, targetPath, outputFormat, settings);
                            // Only this conversion removes its source. A delete that fails with
                            // IOException is ignored, so the converted file still counts as done.
                            if (File.Exists(sourcePath))
                            {
                                try
                                {
                                    File.Delete(sourcePath);
                                }
                                catch (IOException)
                                {
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // A failure in download or conversion gives the item status 39870. The scan
                    // will claim it again until its RetryCount reaches GLOBAL_RETRY_LIMIT.
                    currentVideo.Status = StringResources.Get(39870);
                    currentVideo.IsDownloading = Constants.GetInt32(5256) != 0;
                }
            }
            while (!IsCancellationRequested());
        }
    }
}
