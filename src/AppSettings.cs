/*
 * Holds process-wide settings as static fields: download concurrency, YouTube list and watch URL
 * prefixes, network timeouts and retry limits, licensing and trial values, and per-user,
 * per-machine and ffmpeg folder paths built from special folders. Static field initializers run in
 * textual order and finish before the static constructor body, so every path is ready when the
 * constructor runs. The constructor then resets the downloader count from the current year,
 * creates one directory and registers several names with helper classes. BuildMenuItems assembles
 * a fixed list of quality options whose text and order values come from numbered StringResources
 * and Constants lookups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using YouViewer;

namespace App
{
    public static class AppSettings
    {
        /// <summary>
        /// Only a starting value; the static constructor overwrites it through SetDownloaderCount
        /// before any other code can read the class.
        /// </summary>
        internal static int DownloaderCount = 5;

        /// <summary>
        /// Prefixes only: a list or video id is appended straight after the trailing "=" of the
        /// query parameter, so none of these end with a separator.
        /// </summary>
        internal static String listUrl = "https://www.youtube.com/list_ajax?style=json&action_get_list=1&list=";
        internal static String listNextUrl = "https://www.youtube.com/watch_videos?video_ids=";
        internal static String videoIdKey = "current_video_ids";
        internal static String youtubeUrl = "https://www.youtube.com/watch?v=";
        
        internal static int DefaultConnectionLimit = 50;
        internal static int GLOBAL_RETRY_LIMIT = 3;
        
        /// <summary>
        /// Scan period in milliseconds, as the trailing note says.
        /// </summary>
        internal static int TIME_INTERVAL_QUEQUE_MANAGER_SCAN = 400;//ms
        
        /// <summary>
        /// Both dates start as the moment the class is first initialized, so they hold that time
        /// until other code assigns them.
        /// </summary>
        internal static DateTime installDate = DateTime.Now;
        internal static DateTime internetDate = DateTime.Now;

        internal static int DaysSinceInstall = 0;
        
        /// <summary>
        /// Trial length in days; nothing in this class compares it with DaysSinceInstall, which
        /// starts at zero.
        /// </summary>
        internal static int daysFree = 7;

        internal static String ServerDateURL = "https://www.google.com";
        internal static int ServerDateTimeOut = 8000;
        internal static bool lookJs = false;
        internal static String UserName = "SampleUser";

        internal static String Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        /// <summary>
        /// A bare file name with no folder, unlike the paths combined further down.
        /// </summary>
        internal static String strLicenseFile = "LicenseFile.dat";
        internal static String PublicKey = "<RSAKeyValue>RSA_KEY_PLACEHOLDER</RSAKeyValue>";
        internal static int productID = 1003;

        internal static string CompanyName = "Ralratec";
        internal static String xmlFileUrl = "https://ralratec.example/softs/YTMP3/soft.xml";

        internal static string setupFileName = "YouTubeMusicDownloaderSetup.exe";
        internal static String PRODUCT_DIR = "YTMP3";

        /// <summary>
        /// Parts are joined with literal backslashes, so these follow Windows separators; a local
        /// data root of C:\Users\X\AppData\Local yields C:\Users\X\AppData\Local\ followed by
        /// CompanyName, a backslash and PRODUCT_DIR.
        /// </summary>
        internal static String LocalUserPath = String.Concat(
                LanternHolder.PathSelecter(Environment.SpecialFolder.LocalApplicationData),
                "\\",
                CompanyName,
                "\\",
                PRODUCT_DIR);

        /// <summary>
        /// Same layout as LocalUserPath but rooted in the roaming ApplicationData folder.
        /// </summary>
        internal static String UserPath = String.Concat(
                LanternHolder.PathSelecter(Environment.SpecialFolder.ApplicationData),
                "\\",
                CompanyName,
                "\\",
                PRODUCT_DIR);

        /// <summary>
        /// Machine-wide variant under CommonApplicationData, shared by every user of the machine.
        /// </summary>
        internal static String CommonPath = String.Concat(
               LanternHolder.PathSelecter(Environment.SpecialFolder.CommonApplicationData),
               "\\",
               CompanyName,
               "\\",
               PRODUCT_DIR);

        /// <summary>
        /// Rooted directly in local application data, not under the CompanyName and PRODUCT_DIR
        /// folders the other paths use.
        /// </summary>
        internal static String FfmpegPath = Holder127.Combine(
                LanternHolder.PathSelecter(Environment.SpecialFolder.LocalApplicationData),
                @"\Programs\ffmpeg");

        /// <summary>
        /// Static initializers run top to bottom, so CommonPath and UserPath must stay declared
        /// above these lines; moved below, these would be computed from null.
        /// </summary>
        internal static String LegacyLicenseDir = CommonPath /* Old License Dir */;
        internal static String CommonKeyFilePath = Holder127.Combine(CommonPath, "GenerateLicense.lkey");
        internal static String UserVideoFilePath = Holder127.Combine(UserPath, "INFO.por");

        /// <summary>
        /// Another bare file name with no folder attached.
        /// </summary>
        internal static String LOGIN_SAVE_FILE = "Save.kop";


        /// <summary>
        /// Runs once, after all field initializers and before first use of the class. If any step
        /// throws, the runtime wraps it in TypeInitializationException and the class stays unusable
        /// for the rest of the process.
        /// </summary>
        static AppSettings()
        {
            AppSettings.SetDownloaderCount();

            // Directory.CreateDirectory also creates missing parent folders and does nothing if
            // the folder already exists.
            Directory.CreateDirectory(InstanceHolder064.Resolve("WindowTitle"));
            InstanceHolder130.Register("PassWord");
            Holder102.Register("Logger_Txt");
            Holder113.Register(CompanyName);
            UrlRegistrar.Register("NReco.VideoConverter.Stream.Main");
            ResourceRegistrar.Register("NReco.VideoConverter.Resources.Resource");
        }


        /// <summary>
        /// Picks the count from the local clock's year: 2015 or earlier gives 4, 2016 through 2020
        /// gives 5, and 2021 or later gives 6. Being internal, it can be called again later to
        /// reapply the rule.
        /// </summary>
        internal static void SetDownloaderCount()
        {
            int year = DateTime.Now.Year;

            if (year <= 2015)
            {
                DownloaderCount = 4;
            }
            else if (year > 2020)
            {
                DownloaderCount = 6;
            }
            else
            {
                DownloaderCount = 5;
            }
        }
        /// <summary>
        /// Auto-properties with no initializer, so each is null until some caller sets it.
        /// </summary>
        public static string Company { get; set; }
        public static string CompanyUrl { get; set; }
        public static string CompanyFaqUrl { get; set; }
        public static string Title { get; set; }

        public static string ShortTitle { get; set; }

        /// <summary>
        /// Held in an object field, so AppSettings loads where WPF is absent (the tests under Mono).
        /// </summary>
        public static System.Windows.Media.Geometry IconPath { get { return (System.Windows.Media.Geometry)iconPath; } set { iconPath = value; } }
        /// <summary>
        /// The setter only accepts a Geometry, so the cast in the getter cannot fail; an unset
        /// field reads back as null.
        /// </summary>
        private static object iconPath;

        /// <summary>
        /// Builds a fresh list on each call, so callers may change the result freely. Items keep
        /// source order, 25 in all across six groups, whatever their Order values turn out to be.
        /// </summary>
        internal static List<QualityOption> BuildMenuItems()
        {
            var items = new List<QualityOption>();

            // First group of four; every item in the method uses the same Tag key 5463, and this
            // group shares Group key 5410 and GroupName key 5447.
            items.Add(new QualityOption { Name = StringResources.Get(5369), Group = StringResources.Get(5410), Order = Constants.Get(1168), GroupName = StringResources.Get(5447), Value = StringResources.Get(5454), Tag = StringResources.Get(5463) });
            items.Add(new QualityOption { Name = StringResources.Get(5472), Group = StringResources.Get(5410), Order = Constants.Get(1172), GroupName = StringResources.Get(5447), Value = StringResources.Get(5495), Tag = StringResources.Get(5463) });
            items.Add(new QualityOption { Name = StringResources.Get(5506), Group = StringResources.Get(5410), Order = Constants.Get(1176), GroupName = StringResources.Get(5447), Value = StringResources.Get(5527), Tag = StringResources.Get(5463) });
            items.Add(new QualityOption { Name = StringResources.Get(5536), Group = StringResources.Get(5410), Order = Constants.Get(1180), GroupName = StringResources.Get(5447), Value = StringResources.Get(5557), Tag = StringResources.Get(5463) });

            // Five items with their own Group and GroupName keys and Value keys not used by the
            // other groups.
            items.Add(new QualityOption { Name = StringResources.Get(5566), Group = StringResources.Get(5623), Order = Constants.Get(1184), GroupName = StringResources.Get(5660), Value = StringResources.Get(5667), Tag = StringResources.Get(5463) });
            items.Add(new QualityOption { Name = StringResources.Get(5680), Group = StringResources.Get(5623), Order = Constants.Get(1188), GroupName = StringResources.Get(5660), Value = StringResources.Get(5737), Tag = StringResources.Get(5463) });
            items.Add(new QualityOption { Name = StringResources.Get(5750), Group = StringResources.Get(5623), Order = Constants.Get(1192), GroupName = StringResources.Get(5660), Value = StringResources.Get(5803), Tag = StringResources.Get(5463) });
            items.Add(new QualityOption { Name = StringResources.Get(5816), Group = StringResources.Get(5623), Order = Constants.Get(1196), GroupName = StringResources.Get(5660), Value = StringResources.Get(5867), Tag = StringResources.Get(5463) });
            items.Add(new QualityOption { Name = StringResources.Get(5878), Group = StringResources.Get(5623), Order = Constants.Get(1200), GroupName = StringResources.Get(5660), Value = StringResources.Get(5931), Tag = StringResources.Get(5463) });

            // Reuses the first group's Value keys 5454, 5495, 5527 and 5557 in the same order,
            // adding 6082 as the fourth item.
            items.Add(new QualityOption { Name = StringResources.Get(5938), Group = StringResources.Get(5981), Order = Constants.Get(1204), GroupName = StringResources.Get(6002), Value = StringResources.Get(5454), Tag = StringResources.Get(5463) });
            items.Add(new QualityOption { Name = StringResources.Get(6011), Group = StringResources.Get(5981), Order = Constants.Get(1208), GroupName = StringResources.Get(6002), Value = StringResources.Get(5495), Tag = StringResources.Get(5463) });
            items.Add(new QualityOption { Name = StringResources.Get(6036), Group = StringResources.Get(5981), Order = Constants.Get(1212), GroupName = StringResources.Get(6002), Value = StringResources.Get(5527), Tag = StringResources.Get(5463) });
            items.Add(new QualityOption { Name = StringResources.Get(6059), Group = StringResources.Get(5981), Order = Constants.Get(1216), GroupName = StringResources.Get(6002), Value = StringResources.Get(6082), Tag = StringResources.Get(5463) });
            items.Add(new QualityOption { Name = StringResources.Get(6091), Group = StringResources.Get(5981), Order = Constants.Get(1220), GroupName = StringResources.Get(6002), Value = StringResources.Get(5557), Tag = StringResources.Get(5463) });

            // Only three items; the first reuses Value key 5454 and the other two have their own.
            items.Add(new QualityOption { Name = StringResources.Get(6114), Group = StringResources.Get(6155), Order = Constants.Get(1224), GroupName = StringResources.Get(6192), Value = StringResources.Get(5454), Tag = StringResources.Get(5463) });
            items.Add(new QualityOption { Name = StringResources.Get(6199), Group = StringResources.Get(6155), Order = Constants.Get(1228), GroupName = StringResources.Get(6192), Value = StringResources.Get(6220), Tag = StringResources.Get(5463) });
            items.Add(new QualityOption { Name = StringResources.Get(6229), Group = StringResources.Get(6155), Order = Constants.Get(1232), GroupName = StringResources.Get(6192), Value = StringResources.Get(6250), Tag = StringResources.Get(5463) });

            // This group and the next reuse GroupName key 5447 from the first group, so only the
            // Group key tells these three groups apart.
            items.Add(new QualityOption { Name = StringResources.Get(6259), Group = StringResources.Get(6300), Order = Constants.Get(1236), GroupName = StringResources.Get(5447), Value = StringResources.Get(5454), Tag = StringResources.Get(5463) });
            items.Add(new QualityOption { Name = StringResources.Get(6343), Group = StringResources.Get(6300), Order = Constants.Get(1240), GroupName = StringResources.Get(5447), Value = StringResources.Get(5495), Tag = StringResources.Get(5463) });
            items.Add(new QualityOption { Name = StringResources.Get(6366), Group = StringResources.Get(6300), Order = Constants.Get(1244), GroupName = StringResources.Get(5447), Value = StringResources.Get(5527), Tag = StringResources.Get(5463) });
            items.Add(new QualityOption { Name = StringResources.Get(6387), Group = StringResources.Get(6300), Order = Constants.Get(1248), GroupName = StringResources.Get(5447), Value = StringResources.Get(5557), Tag = StringResources.Get(5463) });

            items.Add(new QualityOption { Name = StringResources.Get(6408), Group = StringResources.Get(6449), Order = Constants.Get(1252), GroupName = StringResources.Get(5447), Value = StringResources.Get(5454), Tag = StringResources.Get(5463) });
            items.Add(new QualityOption { Name = StringResources.Get(6480), Group = StringResources.Get(6449), Order = Constants.Get(1256), GroupName = StringResources.Get(5447), Value = StringResources.Get(5495), Tag = StringResources.Get(5463) });
            items.Add(new QualityOption { Name = StringResources.Get(6503), Group = StringResources.Get(6449), Order = Constants.Get(1260), GroupName = StringResources.Get(5447), Value = StringResources.Get(5527), Tag = StringResources.Get(5463) });
            items.Add(new QualityOption { Name = StringResources.Get(6524), Group = StringResources.Get(6449), Order = Constants.Get(1264), GroupName = StringResources.Get(5447), Value = StringResources.Get(5557), Tag = StringResources.Get(5463) });

            // Order keys passed to Constants.Get rise by 4 per item, from 1168 to 1264, matching
            // the list's source order.
            return items;
        }
    }
}
