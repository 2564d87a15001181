using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using YouViewer;
using Xunit;

namespace App.Tests
{
    [Collection("site")]
    public class LinkTests
    {
        private readonly Site site;

        public LinkTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void VideoIdIsReadFromEachLinkForm()
        {
            string id;
            // The v parameter is found even when it is not first and other parameters follow it.
            Assert.True(FormatSequence.TryGetVideoId("https://www.youtube.com/watch?feature=share&v=dQw4w9WgXcQ&t=4", out id));
            Assert.Equal("dQw4w9WgXcQ", id);
            // Short links carry the id in the path, and ids may hold '-' and '_'.
            Assert.True(FormatSequence.TryGetVideoId("https://youtu.be/a-b_c1d2e3F", out id));
            Assert.Equal("a-b_c1d2e3F", id);
            Assert.True(FormatSequence.TryGetVideoId("https://www.youtube.com/embed/ZZZZZZZZZZZ?rel=0", out id));
            Assert.Equal("ZZZZZZZZZZZ", id);
            // An id shorter than the eleven characters of the other examples is refused.
            Assert.False(FormatSequence.TryGetVideoId("https://www.youtube.com/watch?v=short", out id));
            Assert.False(FormatSequence.TryGetVideoId("no link here", out id));
        }

        [Theory]
        [InlineData("  https://www.youtube.com/watch?v=dQw4w9WgXcQ&list=PLabc ")]
        [InlineData("https://youtu.be/dQw4w9WgXcQ?list=PLabc")]
        [InlineData("https://m.youtube.com/watch?v=dQw4w9WgXcQ&list=PLabc")]
        public void PlaylistLinkGivesItsQuery(string link)
        {
            // As ClipboardImporter reads a pasted link.
            var query = UrlHelper.ToDictionary(QueryParser.Parse(new Uri(UrlHelper.Normalize(UrlHelper.Prepare(link)))));

            Assert.Equal("dQw4w9WgXcQ", query["v"]);
            Assert.Equal("PLabc", query["list"]);
            Assert.StartsWith("https://www.youtube.com/watch?", UrlHelper.Normalize(UrlHelper.Prepare(link)));
        }

        [Fact]
        public void OnlyWebAddressesCountAsLinks()
        {
            Assert.True(UrlHelper.IsUrl("https://www.youtube.com/watch?v=dQw4w9WgXcQ"));
            // Only the web schemes count; ftp and a relative address are refused.
            Assert.False(UrlHelper.IsUrl("ftp://example.org/file"));
            Assert.False(UrlHelper.IsUrl("watch?v=dQw4w9WgXcQ"));
        }

        [Fact]
        public async Task TitleOfServedVideo()
        {
            // youtubeUrl points at the server's /watch page, which takes the title from the first
            // line of the video's video.txt.
            Assert.Equal("First video", await FormatSequence.GetTitleAsync(AppSettings.youtubeUrl + Site.Muxed));
        }

        [Fact]
        public async Task PlaylistIsReadInOrder()
        {
            var videos = await PlaylistReader.GetVideosAsync(AppSettings.listUrl + Site.PlaylistId);

            // The order is that of the list file's lines, with positions counted from 1, and every
            // entry carries the list title from the file's first line.
            Assert.Equal(new[] { Site.Muxed, Site.Slow, Site.Third }, videos.Select(x => x.VideoId));
            Assert.Equal(new[] { "First video", "Second video", "Third video" }, videos.Select(x => x.Title));
            Assert.Equal(new[] { 1, 2, 3 }, videos.Select(x => x.Position));
            Assert.All(videos, x => Assert.Equal("Three of them", x.PlaylistTitle));
        }

        [Fact]
        public void FormatsOfServedVideo()
        {
            var formats = FormatSequence.GetFormats(AppSettings.youtubeUrl + Site.Muxed, false).ToList();

            // The server puts the muxed itag 18 under formats and the audio-only 140 and 251 under
            // adaptiveFormats; the expected order has the muxed one first.
            Assert.Equal(new[] { 18, 140, 251 }, formats.Select(x => x.FormatCode));
            Assert.Equal(new[] { ".mp4", ".m4a", ".webm" }, formats.Select(x => x.Container));
            Assert.Equal(new[] { AdaptiveType.None, AdaptiveType.Audio, AdaptiveType.Audio }, formats.Select(x => x.AdaptiveType).ToArray());
            // Order is the height for the muxed format and the bitrate in kbps for audio: 128000
            // gives 128 and 160000 gives 160, matching the labels below.
            Assert.Equal(new[] { 360, 128, 160 }, formats.Select(x => x.Order));
            Assert.Equal(new[] { "360p", "128 kbps", "160 kbps" }, formats.Select(x => x.QualityLabel));
            // All three files belong to a video whose video.txt gives 1 second, shown as 0:01.
            Assert.All(formats, x => Assert.Equal("0:01", x.Duration));
            using (var client = new WebClient())
            {
                foreach (VideoFormat format in formats)
                {
                    byte[] served = File.ReadAllBytes(site.MediaFile(Site.Muxed, format.FormatCode + format.Container));
                    Assert.Equal(served, client.DownloadData(format.DownloadUrl));
                    Assert.Equal(served.Length.ToString(), client.ResponseHeaders["Content-Length"]);
                }
            }
        }

        [Fact]
        public void UnknownVideoFails()
        {
            // The server has no folder for this id, so the watch page answers 404, which must
            // surface as a WebException with NotFound.
            var error = Assert.Throws<WebException>(() => FormatSequence.GetFormats(AppSettings.youtubeUrl + "unknown_vid", false));
            Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)error.Response).StatusCode);
        }

        [Fact]
        public void SignatureIsAddedAsSig()
        {
            // The signature is URL-encoded, '+' becoming %2B, and added as a sig parameter after
            // the existing query.
            Assert.Equal("http://h/media?a=1&sig=A%2BB", FormatSequence.Resolve("A+B", "http://h/media?a=1"));
        }
    }
}
