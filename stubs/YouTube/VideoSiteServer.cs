// Stand-in for the video site the program reads (it can't be reached here): a small HTTP server
// over a data folder. ROOT/<videoId>/video.txt holds the title (line 1) and length in seconds
// (line 2), beside media files named <itag>.<ext>; ROOT/lists/<listId>.txt holds a playlist's title
// (line 1) and then one video id a line. Every answer is built from the files present.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;

namespace YouTube
{
    public sealed class VideoSiteServer
    {
        /// <summary>What the site tells of each itag: mime type, muxed or audio only, height, bitrate.</summary>
        private static readonly Dictionary<int, Tuple<string, bool, int, int>> Itags = new Dictionary<int, Tuple<string, bool, int, int>>
        {
            { 17, Tuple.Create("video/3gpp; codecs=\"mp4v.20.3, mp4a.40.2\"", true, 144, 80000) },
            { 36, Tuple.Create("video/3gpp; codecs=\"mp4v.20.3, mp4a.40.2\"", true, 240, 250000) },
            { 18, Tuple.Create("video/mp4; codecs=\"avc1.42001E, mp4a.40.2\"", true, 360, 500000) },
            { 22, Tuple.Create("video/mp4; codecs=\"avc1.64001F, mp4a.40.2\"", true, 720, 1500000) },
            { 43, Tuple.Create("video/webm; codecs=\"vp8.0, vorbis\"", true, 360, 600000) },
            { 139, Tuple.Create("audio/mp4; codecs=\"mp4a.40.5\"", false, 0, 48000) },
            { 140, Tuple.Create("audio/mp4; codecs=\"mp4a.40.2\"", false, 0, 128000) },
            { 141, Tuple.Create("audio/mp4; codecs=\"mp4a.40.2\"", false, 0, 256000) },
            { 171, Tuple.Create("audio/webm; codecs=\"vorbis\"", false, 0, 128000) },
            { 172, Tuple.Create("audio/webm; codecs=\"vorbis\"", false, 0, 192000) },
            { 249, Tuple.Create("audio/webm; codecs=\"opus\"", false, 0, 50000) },
            { 250, Tuple.Create("audio/webm; codecs=\"opus\"", false, 0, 70000) },
            { 251, Tuple.Create("audio/webm; codecs=\"opus\"", false, 0, 160000) },
        };

        private readonly string root;
        private readonly HttpListener listener = new HttpListener();

        public VideoSiteServer(string root, int port)
        {
            this.root = Path.GetFullPath(root);
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
        }

        public string BaseUrl { get; }

        /// <summary>Pause between 16 KB blocks of a media answer, to slow a transfer down.</summary>
        public int BlockDelayMilliseconds { get; set; }

        public static void Main(string[] args)
        {
            var server = new VideoSiteServer(args[0], int.Parse(args[1]));
            server.Start();
            Console.WriteLine("Serving " + args[0] + " at " + server.BaseUrl + "; Enter stops.");
            Console.ReadLine();
            server.Stop();
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    Task.Run(() => Answer(context));
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                response.Headers[HttpResponseHeader.Date] = DateTime.UtcNow.ToString("r");
                string path = context.Request.Url.AbsolutePath;
                var query = HttpUtility.ParseQueryString(context.Request.Url.Query);
                if (path == "/watch")
                {
                    WatchPage(response, query["v"] ?? "");
                }
                else if (path.StartsWith("/media/"))
                {
                    Media(context.Request, response, Path.Combine(root, Uri.UnescapeDataString(path.Substring(7))));
                }
                else if (path == "/list_ajax")
                {
                    PlaylistJson(response, query["list"] ?? "");
                }
                else
                {
                    Media(context.Request, response, Path.Combine(root, Uri.UnescapeDataString(path.TrimStart('/'))));
                }
            }
            catch (Exception)
            {
                // The client went away mid-answer.
            }
            finally
            {
                try
                {
                    response.Close();
                }
                catch (Exception)
                {
                    // Already closed by the client.
                }
            }
        }

        private void WatchPage(HttpListenerResponse response, string videoId)
        {
            string folder = Path.Combine(root, videoId);
            if (videoId.Length == 0 || videoId.Contains(".") || !File.Exists(Path.Combine(folder, "video.txt")))
            {
                response.StatusCode = 404;
                return;
            }
            string[] info = File.ReadAllLines(Path.Combine(folder, "video.txt"));
            var formats = new JArray();
            var adaptiveFormats = new JArray();
            foreach (string file in Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(x => x))
            {
                int itag;
                Tuple<string, bool, int, int> facts;
                if (!int.TryParse(file.Split('.')[0], out itag) || !Itags.TryGetValue(itag, out facts))
                {
                    continue;
                }
                var format = new JObject
                {
                    ["itag"] = itag,
                    ["url"] = BaseUrl + "media/" + videoId + "/" + file,
                    ["mimeType"] = facts.Item1,
                    ["bitrate"] = facts.Item4,
                    ["contentLength"] = new FileInfo(Path.Combine(folder, file)).Length.ToString()
                };
                if (facts.Item3 > 0)
                {
                    format["height"] = facts.Item3;
                    format["qualityLabel"] = facts.Item3 + "p";
                }
                (facts.Item2 ? formats : adaptiveFormats).Add(format);
            }
            var player = new JObject
            {
                ["videoDetails"] = new JObject { ["videoId"] = videoId, ["title"] = info[0], ["lengthSeconds"] = info[1] },
                ["streamingData"] = new JObject { ["formats"] = formats, ["adaptiveFormats"] = adaptiveFormats }
            };
            // The page holds only the ytInitialPlayerResponse script with videoDetails and
            // streamingData, far less than a real watch page carries.
            Text(response, "text/html", "<html><body><script>var ytInitialPlayerResponse = " + player.ToString(Newtonsoft.Json.Formatting.None) + ";</script></body></html>");
        }

        private void PlaylistJson(HttpListenerResponse response, string listId)
        {
            string file = Path.Combine(root, "lists", listId + ".txt");
            if (listId.Length == 0 || listId.Contains(".") || !File.Exists(file))
            {
                response.StatusCode = 404;
                return;
            }
            string[] lines = File.ReadAllLines(file).Where(x => x.Trim().Length > 0).ToArray();
            var videos = new JArray();
            foreach (string videoId in lines.Skip(1).Select(x => x.Trim()))
            {
                string[] info = File.ReadAllLines(Path.Combine(root, videoId, "video.txt"));
                videos.Add(new JObject { ["encrypted_id"] = videoId, ["title"] = info[0], ["length_seconds"] = info[1] });
            }
            Text(response, "application/json", new JObject { ["title"] = lines[0], ["video"] = videos }.ToString());
        }

        /// <summary>Sends a file, from the start of a "Range: bytes=N-" header when there is one.</summary>
        private void Media(HttpListenerRequest request, HttpListenerResponse response, string file)
        {
            if (!Path.GetFullPath(file).StartsWith(root) || !File.Exists(file))
            {
                response.StatusCode = 404;
                return;
            }
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                long start = 0;
                string range = request.Headers["Range"];
                if (range != null && range.StartsWith("bytes="))
                {
                    // Only the start of the range is read, so a "bytes=N-M" request still gets
                    // everything from N to the end, unlike an HTTP server that honours ranges and
                    // sends just N to M.
                    start = long.Parse(range.Substring(6).Split('-')[0]);
                    if (start >= stream.Length)
                    {
                        response.StatusCode = 416;
                        response.Headers["Content-Range"] = "bytes */" + stream.Length;
                        return;
                    }
                    response.StatusCode = 206;
                    response.Headers["Content-Range"] = "bytes " + start + "-" + (stream.Length - 1) + "/" + stream.Length;
                    stream.Seek(start, SeekOrigin.Begin);
                }
                response.ContentLength64 = stream.Length - start;
                byte[] buffer = new byte[16384];
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    response.OutputStream.Write(buffer, 0, read);
                    Thread.Sleep(BlockDelayMilliseconds);
                }
            }
        }

        private static void Text(HttpListenerResponse response, string contentType, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            response.ContentType = contentType + "; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
