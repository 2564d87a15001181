namespace YouViewer
{
    /// <summary>None is a muxed stream with both audio and video.</summary>
    public enum AdaptiveType
    {
        None,
        Audio,
        Video
    }

    /// <summary>
    /// One stream a video is offered in. Order is the height for video and the kbps for audio.
    /// </summary>
    public sealed class VideoFormat
    {
        public int FormatCode { get; set; }
        public string Duration { get; set; }
        public AdaptiveType AdaptiveType { get; set; }
        public bool Is3D { get; set; }
        public int Order { get; set; }
        public string QualityLabel { get; set; }
        public bool RequiresDecryption { get; set; }
        public string Signature { get; set; }
        public string DownloadUrl { get; set; }
        public string Container { get; set; }
    }

    /// <summary>One video of a playlist; Position counts from 1.</summary>
    public sealed class VideoEntry
    {
        public string Title { get; set; }
        public string VideoId { get; set; }
        public string PlaylistTitle { get; set; }
        public int Position { get; set; }
    }
}
