// Stand-in for NReco.VideoConverter (not served by NuGet here): the members the program calls,
// running the real ffmpeg as a child process.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace NReco.VideoConverter
{
    public class ConvertSettings
    {
        public string VideoCodec { get; set; }
        public string AudioCodec { get; set; }
        public string CustomOutputArgs { get; set; }
    }

    public class FFMpegConverter
    {
        /// <summary>Folder holding ffmpeg; when no ffmpeg is there, the one on PATH runs.</summary>
        public string FFMpegToolPath { get; set; }

        public void ConvertMedia(string inputFile, string inputFormat, string outputFile, string outputFormat, ConvertSettings settings)
        {
            var args = new StringBuilder("-y");
            if (!string.IsNullOrEmpty(inputFormat))
            {
                args.Append(" -f ").Append(inputFormat);
            }
            args.Append(" -i \"").Append(inputFile).Append('"');
            if (settings != null)
            {
                if (!string.IsNullOrEmpty(settings.VideoCodec))
                {
                    args.Append(" -vcodec ").Append(settings.VideoCodec);
                }
                if (!string.IsNullOrEmpty(settings.AudioCodec))
                {
                    args.Append(" -acodec ").Append(settings.AudioCodec);
                }
                if (!string.IsNullOrEmpty(settings.CustomOutputArgs))
                {
                    args.Append(' ').Append(settings.CustomOutputArgs);
                }
            }
            if (!string.IsNullOrEmpty(outputFormat))
            {
                args.Append(" -f ").Append(outputFormat);
            }
            args.Append(" \"").Append(outputFile).Append('"');

            var info = new ProcessStartInfo(ToolFile(), args.ToString())
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                CreateNoWindow = true
            };
            using (Process process = Process.Start(info))
            {
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    // A failed run throws InvalidOperationException carrying ffmpeg's error text
                    // in this stub, unlike NReco.VideoConverter, which throws its own
                    // FFMpegException.
                    throw new InvalidOperationException(error);
                }
            }
        }

        private string ToolFile()
        {
            foreach (string name in new[] { "ffmpeg.exe", "ffmpeg" })
            {
                if (!string.IsNullOrEmpty(FFMpegToolPath) && File.Exists(Path.Combine(FFMpegToolPath, name)))
                {
                    return Path.Combine(FFMpegToolPath, name);
                }
            }
            return "ffmpeg";
        }
    }
}
