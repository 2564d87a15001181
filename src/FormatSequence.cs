/*
 * Downloads a watch page, cuts out the JSON assigned to ytInitialPlayerResponse in its script, and
 * reads details from it. GetTitleAsync takes the title. GetFormats builds one VideoFormat per
 * entry of the formats and adaptiveFormats arrays, all sharing one duration text. When a stream's
 * address comes as a signatureCipher, ReadFormat splits it. It then either marks the format and
 * keeps the signature for later, or adds the signature to the address at once through Resolve.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace YouViewer
{
    /// <summary>
    /// Reads a video's watch page: its id, title and the streams it is offered in.
    /// </summary>
    internal static class FormatSequence
    {
        private const string PlayerResponseMarker = "ytInitialPlayerResponse = ";

        /// <summary>
        /// The lookahead rejects a longer run of id characters, so a 12-character token never
        /// yields its first 11. Both "watch?v=abcdefghijk&amp;t=5" and "youtu.be/abcdefghijk" give
        /// abcdefghijk.
        /// </summary>
        private static readonly Regex VideoIdPattern = new Regex(@"(?:[?&]v=|youtu\.be/|/embed/)([A-Za-z0-9_-]{11})(?![A-Za-z0-9_-])");

        internal static bool TryGetVideoId(string url, out string videoId)
        {
            // A null url is matched as empty and gives false with a null id.
            Match match = VideoIdPattern.Match(url ?? string.Empty);
            videoId = match.Success ? match.Groups[1].Value : null;
            return match.Success;
        }

        internal static async Task<string> GetTitleAsync(string url)
        {
            string page;
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                page = await client.DownloadStringTaskAsync(url);
            }
            return (string)ReadPlayerResponse(page)["videoDetails"]["title"];
        }

        /// <summary>
        /// Muxed streams come from formats, audio-only and video-only ones from adaptiveFormats.
        /// </summary>
        internal static IEnumerable<VideoFormat> GetFormats(string url, bool decryptSignatures)
        {
            string page;
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                page = client.DownloadString(url);
            }
            JObject response = ReadPlayerResponse(page);
            int seconds = int.Parse((string)response["videoDetails"]["lengthSeconds"]);
            // Minutes are not wrapped into hours: 125 seconds gives "2:05", and 3725 gives
            // "62:05".
            string duration = string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
            var formats = new List<VideoFormat>();
            foreach (string key in new[] { "formats", "adaptiveFormats" })
            {
                // A stream list missing from streamingData is read as empty.
                foreach (JToken item in (JArray)response["streamingData"][key] ?? new JArray())
                {
                    // Muxed entries come first in the result, followed by the adaptive ones, each
                    // in page order.
                    formats.Add(ReadFormat(item, key == "formats", duration, decryptSignatures));
                }
            }
            return formats;
        }

        /// <summary>Adds the signature to the url as its sig parameter.</summary>
        internal static string Resolve(string signature, string url)
        {
            return url + (url.Contains("?") ? "&" : "?") + "sig=" + Uri.EscapeDataString(signature);
        }

        private static VideoFormat ReadFormat(JToken item, bool muxed, string duration, bool decryptSignatures)
        {
            string mimeType = (string)item["mimeType"];
            string type = mimeType.Split(';')[0];
            var format = new VideoFormat
            {
                FormatCode = (int)item["itag"],
                Duration = duration,
                AdaptiveType = muxed ? AdaptiveType.None : type.StartsWith("audio/") ? AdaptiveType.Audio : AdaptiveType.Video,
                Is3D = item["stereoLayout"] != null,
                DownloadUrl = (string)item["url"]
            };
            // "video/mp4" gives ".mp4", "audio/webm" gives ".webm", "audio/mp4" gives ".m4a", and
            // "video/3gpp" gives ".3gp".
            format.Container = type == "audio/mp4" ? ".m4a" : type == "video/3gpp" ? ".3gp" : "." + type.Substring(type.IndexOf('/') + 1);
            if (format.AdaptiveType == AdaptiveType.Audio)
            {
                // A bitrate of 128000 bits per second gives Order 128 and the label "128 kbps".
                format.Order = (int)item["bitrate"] / 1000;
                format.QualityLabel = format.Order + " kbps";
            }
            else
            {
                format.Order = (int)item["height"];
                format.QualityLabel = (string)item["qualityLabel"];
            }
            string cipher = (string)item["signatureCipher"];
            if (cipher != null)
            {
                // The cipher is itself a query string: its s holds the signature and its url holds
                // the address without it.
                var parts = HttpUtility.ParseQueryString(cipher);
                format.RequiresDecryption = true;
                format.Signature = parts["s"];
                format.DownloadUrl = parts["url"];
                if (decryptSignatures)
                {
                    format.DownloadUrl = Resolve(format.Signature, format.DownloadUrl);
                    format.RequiresDecryption = false;
                }
            }
            return format;
        }

        private static JObject ReadPlayerResponse(string page)
        {
            int start = page.IndexOf(PlayerResponseMarker, StringComparison.Ordinal);
            if (start < 0)
            {
                throw new InvalidDataException("The page holds no player response.");
            }
            using (var reader = new JsonTextReader(new StringReader(page.Substring(start + PlayerResponseMarker.Length))))
            {
                // JObject.Load stops after the first complete object, so the script that follows
                // the JSON on the page is never parsed.
                return JObject.Load(reader);
            }
        }
    }
}
