using System.Collections.ObjectModel;
using YouViewer;

namespace App
{
    // Call-through classes for the members of the view models, the formats and the settings.

    internal static class InstanceHolder065
    {
        internal static ObservableCollection<VideoInfoViewModel> Invoke(MainViewModel viewModel) => viewModel.VideoList;
    }

    internal static class WicketHolder
    {
        internal static string Invoke(VideoInfoViewModel v) => v.Status;
    }

    internal static class InstanceHolder013
    {
        internal static void Invoke(VideoInfoViewModel v, string status) => v.Status = status;
    }

    internal static class Holder013
    {
        internal static int Invoke(VideoInfoViewModel v) => v.RetryCount;
    }

    internal static class InstanceHolder020
    {
        internal static void Invoke(VideoInfoViewModel v, int count) => v.RetryCount = count;
    }

    internal static class InstanceHolder012
    {
        internal static void Invoke(VideoInfoViewModel v, bool downloading) => v.IsDownloading = downloading;
    }

    internal static class VideoIdReader
    {
        internal static string Invoke(VideoInfoViewModel v) => v.VideoId;
    }

    internal static class Holder026
    {
        internal static string Invoke(VideoInfoViewModel v) => v.Title;
    }

    internal static class OutputFolderReader
    {
        internal static string Invoke(VideoInfoViewModel v) => v.OutputFolder;
    }

    internal static class InstanceHolder27
    {
        internal static string Invoke(VideoInfoViewModel v) => v.Position;
    }

    internal static class VideoInfoFieldReader
    {
        internal static string Invoke(VideoInfoViewModel v) => v.FileFormat;
    }

    internal static class FormatUrlReader
    {
        internal static string Invoke(VideoInfoViewModel v) => v.Quality;
    }

    internal static class FormatTypeReader
    {
        internal static string Invoke(VideoInfoViewModel v) => v.FormatGroup;
    }

    internal static class InstanceHolder024
    {
        internal static void Invoke(VideoInfoViewModel v, string duration) => v.Duration = duration;
    }

    internal static class InstanceHolder11
    {
        internal static void Invoke(VideoInfoViewModel v, string label) => v.QualityLabel = label;
    }

    internal static class Holder036
    {
        internal static string Invoke(VideoInfoViewModel v) => v.FilePath;
    }

    internal static class FormatValueSetter
    {
        internal static void Invoke(VideoInfoViewModel v, string path) => v.FilePath = path;
    }

    internal static class WebRequestSource
    {
        internal static string Invoke(VideoInfoViewModel v) => v.DownloadUrl;
    }

    internal static class InstanceHolder31
    {
        internal static void Invoke(VideoInfoViewModel v, string url) => v.DownloadUrl = url;
    }

    internal static class Holder123
    {
        internal static long Invoke(VideoInfoViewModel v) => v.ContentLength;
    }

    internal static class ContentLengthWriter
    {
        internal static void Invoke(VideoInfoViewModel v, long length) => v.ContentLength = length;
    }

    internal static class ProgressWriter
    {
        internal static void Invoke(VideoInfoViewModel v, int progress) => v.Progress = progress;
    }

    internal static class InstanceHolder112
    {
        internal static void Invoke(VideoInfoViewModel v, int speed) => v.Speed = speed;
    }

    internal static class Holder112
    {
        internal static Properties.Settings Call() => Properties.Settings.Default;
    }

    internal static class SpoolHolder
    {
        internal static bool Invoke(Properties.Settings settings) => settings.NumberPlaylistItems;
    }

    internal static class Holder134
    {
        internal static int Invoke(VideoFormat f) => f.FormatCode;
    }

    internal static class FormatSelector
    {
        internal static string Invoke(VideoFormat f) => f.Duration;
    }

    internal static class AnchorHolder
    {
        internal static AdaptiveType Invoke(VideoFormat f) => f.AdaptiveType;
    }

    internal static class InstanceHolder028
    {
        internal static bool Invoke(VideoFormat f) => f.Is3D;
    }

    internal static class FormatOrderReader
    {
        internal static int Invoke(VideoFormat f) => f.Order;
    }

    internal static class Holder126
    {
        internal static string Invoke(VideoFormat f) => f.QualityLabel;
    }

    internal static class InstanceHolder023
    {
        internal static bool Invoke(VideoFormat f) => f.RequiresDecryption;
    }

    internal static class Holder122
    {
        internal static string Invoke(VideoFormat f) => f.Signature;
    }

    internal static class FormatLabelReader
    {
        internal static string Invoke(VideoFormat f) => f.DownloadUrl;
    }
}
