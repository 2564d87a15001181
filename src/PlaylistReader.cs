/*
 * Fetches a playlist's JSON and turns each item of its video array into a VideoEntry. Every entry
 * carries the list's title.
 */
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace YouViewer
{
    /// <summary>
    /// Reads the videos of a playlist from the site's list address.
    /// </summary>
    internal static class PlaylistReader
    {
        internal static async Task<List<VideoEntry>> GetVideosAsync(string url)
        {
            string json;
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                json = await client.DownloadStringTaskAsync(url);
            }
            JObject list = JObject.Parse(json);
            var videos = new List<VideoEntry>();
            // A response with no video array makes this loop throw.
            foreach (JToken video in list["video"])
            {
                // Position is the count of entries already added plus one, so the first video gets
                // 1. The id is read from encrypted_id.
                videos.Add(new VideoEntry
                {
                    Title = (string)video["title"],
                    VideoId = (string)video["encrypted_id"],
                    PlaylistTitle = (string)list["title"],
                    Position = videos.Count + 1
                });
            }
            return videos;
        }
    }
}
