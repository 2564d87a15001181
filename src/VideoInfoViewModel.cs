/*
 * Holds one download row for WPF binding. The constructors fix what to download and where to put
 * it, and workers then set the mutable properties. Each setter raises PropertyChanged for the
 * column it affects. Status and Progress feed the computed DownloadStatus, and Speed keeps the
 * window's TotalSpeed equal to the sum over all rows.
 */
using System.ComponentModel;
using System.Linq;
using App;

namespace YouViewer
{
    /// <summary>
    /// The address and title passed on for the entry. Url is AppSettings.youtubeUrl with the id
    /// appended directly.
    /// </summary>
    public sealed class VideoInfo
    {
        public string Url { get; set; }
        public string Title { get; set; }
    }

    /// <summary>
    /// One row of the download list: what to fetch, where to, and how far it has come.
    /// </summary>
    public sealed class VideoInfoViewModel : INotifyPropertyChanged
    {
        private string title;
        private string duration;
        private string qualityLabel;
        private string status;
        private long contentLength;
        private int progress;
        private int speed;
        private bool isDownloading;

        /// <summary>
        /// The playlist form. It runs the six-argument constructor first, which on its own leaves
        /// Position null for single videos.
        /// </summary>
        public VideoInfoViewModel(string title, string videoId, string fileFormat, string quality, string formatGroup, string outputFolder, string position)
            : this(title, videoId, fileFormat, quality, formatGroup, outputFolder)
        {
            Position = position;
        }

        public VideoInfoViewModel(string title, string videoId, string fileFormat, string quality, string formatGroup, string outputFolder)
        {
            // Written to the field, so no change event fires before any view listens.
            this.title = title;
            VideoId = videoId;
            FileFormat = fileFormat;
            Quality = quality;
            FormatGroup = formatGroup;
            OutputFolder = outputFolder;
            VideoInfo = new VideoInfo { Url = AppSettings.youtubeUrl + videoId, Title = title };
            // A new entry waits in the queue for a worker.
            status = StringResources.Get(39608);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public VideoInfo VideoInfo { get; }
        public string VideoId { get; }
        public string FileFormat { get; }
        public string Quality { get; }
        public string FormatGroup { get; }
        public string OutputFolder { get; }
        public string Position { get; }
        public int RetryCount { get; set; }
        public string FilePath { get; set; }
        public string DownloadUrl { get; set; }

        public string Title
        {
            get { return title; }
            set { title = value; OnPropertyChanged(nameof(Title)); }
        }

        public string Duration
        {
            get { return duration; }
            set { duration = value; OnPropertyChanged(nameof(Duration)); }
        }

        public string QualityLabel
        {
            get { return qualityLabel; }
            set { qualityLabel = value; OnPropertyChanged(nameof(QualityLabel)); }
        }

        public long ContentLength
        {
            get { return contentLength; }
            set { contentLength = value; OnPropertyChanged(nameof(ContentLength)); }
        }

        public string Status
        {
            get { return status; }
            // Notifies DownloadStatus because that is the value shown, and it depends on status.
            set { status = value; OnPropertyChanged(nameof(DownloadStatus)); }
        }

        public int Progress
        {
            get { return progress; }
            // For the same reason as Status, progress only reaches the view through
            // DownloadStatus.
            set { progress = value; OnPropertyChanged(nameof(DownloadStatus)); }
        }

        /// <summary>What the Status column shows: the percentage while a worker holds the entry.</summary>
        public string DownloadStatus
        {
            // While status is the in-progress text, a progress of 42 shows as "42%"; any other
            // status shows as itself.
            get { return status == StringResources.Get(3504) ? progress + "%" : status; }
        }

        /// <summary>KB/s; setting it updates the window's total speed.</summary>
        public int Speed
        {
            get { return speed; }
            set
            {
                speed = value;
                MainViewModel viewModel = MainViewModel.GetInstance();
                // The total is recomputed from every row rather than adjusted, so a row's old
                // speed cannot linger in it. ToList makes a new list before summing.
                viewModel.TotalSpeed = viewModel.VideoList.ToList().Sum(x => x.Speed);
            }
        }

        public bool IsDownloading
        {
            get { return isDownloading; }
            set
            {
                isDownloading = value;
                if (!value)
                {
                    // Goes through the Speed setter, so the total drops at once when downloading
                    // stops.
                    Speed = 0;
                }
            }
        }

        private void OnPropertyChanged(string name)
        {
            // Nothing is raised when no listener is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
