/*
 * Takes a link from the clipboard and queues its videos in the main view model's video list. The
 * link must pass the URL check and contain a required marker, or a message box explains the
 * rejection. If its query has a playlist key and the user confirms, every playlist video is added
 * with a numbered position, into a subfolder named after the playlist. If that adds nothing, the
 * single video ID is parsed and its title fetched. Entries pass through AddOrMove, which moves a
 * matching entry to the end instead of adding a duplicate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using YouViewer;

namespace App
{
    internal static class ClipboardImporter
    {
        /// <summary>
        /// Counts the characters of the decimal form, so 9 gives 1 and 150 gives 3; callers pass a
        /// list count, so no minus sign appears.
        /// </summary>
        private static int DigitCount(int value)
        {
            return value.ToString().Length;
        }

        /// <summary>
        /// Async void, so callers cannot await it or see its failures; a failed playlist fetch
        /// falls back to the single video, whose failed fetch is shown in a message box.
        /// </summary>
        internal static async void StartImport()
        {
            string clipboardText = Clipboard.GetText((TextDataFormat)Constants.Value(5464)).Trim();
            // The text is stored before validation, so it stays visible in the view model even
            // when the link is rejected.
            MainViewModel.GetInstance().UrlToAdd = clipboardText;
            if (!UrlHelper.IsUrl(clipboardText) || !clipboardText.Contains(StringResources.Get(40113)))
            {
                MessageBox.Show(string.Concat(StringResources.Get(40124), clipboardText), StringResources.Get(40199), (MessageBoxButton)Constants.Value(5468), (MessageBoxImage)Constants.Value(5472));
                return;
            }

            // Counts playlist entries handled; the single-video path runs only while this stays
            // zero.
            int importedCount = 0;
            string listId = string.Empty;
            // A playlist key in the link's query decides whether the playlist path is offered; its
            // value is kept in listId.
            if (UrlHelper.ToDictionary(QueryParser.Parse(new Uri(UrlHelper.Normalize(UrlHelper.Prepare(clipboardText))))).TryGetValue(StringResources.Get(38899), out listId))
            {
                MessageBoxResult promptResult = MessageBox.Show(StringResources.Get(40240), StringResources.Get(40414), (MessageBoxButton)Constants.Value(5480));
                if (promptResult == (MessageBoxResult)Constants.Value(5484))
                {
                    try
                    {
                        // One listId value means the clipboard link is read as is; any other
                        // value is appended to the configured list address.
                        string source = listId == StringResources.Get(40449) ? clipboardText : string.Concat(AppSettings.listUrl, listId);
                        List<VideoEntry> videos = await PlaylistReader.GetVideosAsync(source);
                        string outputFolder = MainViewModel.GetInstance().SaveTo;
                        try
                        {
                            string folder = MainViewModel.GetInstance().SaveTo;
                            // The subfolder name is the first video's playlist title, cleaned and
                            // length-limited, then joined to the save folder; an empty list makes
                            // First throw, and the plain save folder is kept.
                            outputFolder = FormatStringHelper.Join(folder, FormatStringHelper.Limit(FormatStringHelper.Clean(videos.First().PlaylistTitle), Constants.Value(5504)));
                        }
                        catch
                        {
                        }

                        // The width follows the playlist size: 120 videos gives 3, so the format
                        // string ends in "3".
                        int digitCount = DigitCount(videos.Count);
                        string numberFormat = string.Concat(StringResources.Get(40454), digitCount.ToString());
                        foreach (VideoEntry entry in videos)
                        {
                            // Counted before AddOrMove, so an entry that is only moved still
                            // counts as imported.
                            importedCount += 1;
                            string title = entry.Title;
                            string videoId = entry.VideoId;
                            // Quality and format are read from the view model's current selection
                            // for every entry.
                            string fileFormat = MainViewModel.GetInstance().SelectedVideoQuality.GroupName;
                            string quality = MainViewModel.GetInstance().SelectedVideoQuality.Value;
                            string formatGroup = MainViewModel.GetInstance().SelectedVideoQuality.Group;
                            int position = entry.Position;
                            AddOrMove(new VideoInfoViewModel(title, videoId, fileFormat, quality, formatGroup, outputFolder, position.ToString(numberFormat)));
                        }
                    }
                    catch
                    {
                    }
                }
            }

            string singleVideoId = string.Empty;
            string singleTitle = string.Empty;
            // After a failure part-way through the playlist, any entry already counted still ends
            // the import here.
            if (importedCount >= 1)
            {
                return;
            }

            // Without a parsable video ID, a suffix is appended to the shown text and nothing is
            // added.
            bool parsedOk = FormatSequence.TryGetVideoId(clipboardText, out singleVideoId);
            if (!parsedOk)
            {
                MainViewModel viewModel = MainViewModel.GetInstance();
                viewModel.UrlToAdd = string.Concat(viewModel.UrlToAdd, StringResources.Get(40457));
                return;
            }

            try
            {
                singleTitle = await FormatSequence.GetTitleAsync(string.Concat(AppSettings.youtubeUrl, singleVideoId));
                // Unlike playlist entries, this one has no position and goes straight into the
                // save folder.
                AddOrMove(new VideoInfoViewModel(singleTitle, singleVideoId, MainViewModel.GetInstance().SelectedVideoQuality.GroupName, MainViewModel.GetInstance().SelectedVideoQuality.Value, MainViewModel.GetInstance().SelectedVideoQuality.Group, MainViewModel.GetInstance().SaveTo));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Keeps one entry per URL and title: a match is moved to the last index, so with five
        /// entries and a match at index 1 it goes to index 4.
        /// </summary>
        private static void AddOrMove(VideoInfoViewModel item)
        {
            VideoMatchFilter filter = new VideoMatchFilter();
            filter.Target = item;
            ObservableCollection<VideoInfoViewModel> videos = MainViewModel.GetInstance().VideoList;
            if (filter.Target != null)
            {
                // FirstOrDefault gives null when nothing matches, and IndexOf then returns -1
                // unless the list holds a null item.
                int index = videos.IndexOf(videos.Where(filter.Matches).FirstOrDefault());
                if (index > -1)
                {
                    videos.Move(index, videos.Count - 1);
                    return;
                }
                videos.Add(filter.Target);
            }
        }

        /// <summary>
        /// Holds the target so that Matches can serve as the predicate for Where.
        /// </summary>
        private sealed class VideoMatchFilter
        {
            public VideoInfoViewModel Target;

            public bool Matches(VideoInfoViewModel candidate)
            {
                // Both the URL and the title must be equal, compared ordinally; a URL match alone
                // is not enough.
                if (string.Equals(candidate.VideoInfo.Url, Target.VideoInfo.Url))
                {
                    return string.Equals(candidate.VideoInfo.Title, Target.VideoInfo.Title);
                }
                return false;
            }
        }
    }
}
