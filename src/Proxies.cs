using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using NReco.VideoConverter;

namespace App
{
    // Small call-through classes the program's code goes through; each does one call.

    internal static class Holder127
    {
        internal static string Call(string a, string b) => a + b;
        internal static string Combine(string a, string b) => Call(a, b);
    }

    internal static class Holder080
    {
        internal static string Call(string a, string b, string c) => a + b + c;
    }

    internal static class StringConcat4
    {
        internal static string Call(string a, string b, string c, string d) => a + b + c + d;
    }

    internal static class Holder012
    {
        internal static bool Invoke(string a, string b) => a == b;
    }

    internal static class InstanceHolder67
    {
        internal static bool Call(string a, string b) => a.Equals(b);
    }

    internal static class StringEqualityCheck
    {
        internal static bool Invoke(string a, string b) => string.Equals(a, b);
    }

    internal static class Holder037
    {
        internal static bool Call(string s) => string.IsNullOrEmpty(s);
    }

    internal static class BoolToInt
    {
        internal static bool Call(string s) => string.IsNullOrEmpty(s);
    }

    internal static class LengthReader
    {
        internal static int Invoke(string s) => s.Length;
    }

    internal static class Holder049
    {
        internal static int Invoke(string s, char c) => s.LastIndexOf(c);
    }

    internal static class InstanceHolder084
    {
        internal static string Invoke(string s, int index, int length) => s.Substring(index, length);
    }

    internal static class RatingHolder
    {
        internal static string Invoke(string s, int index) => s.Substring(index);
    }

    internal static class Holder088
    {
        internal static int Call(string s) => int.Parse(s);
    }

    internal static class Holder050
    {
        internal static int Call(int x) => Math.Abs(x);
    }

    internal static class LanternHolder
    {
        internal static string PathSelecter(Environment.SpecialFolder folder) => Environment.GetFolderPath(folder);
    }

    internal static class DirectoryEnsurer
    {
        internal static void EnsureDirectory(string path) => Directory.CreateDirectory(path);
    }

    internal static class InstanceHolder064
    {
        internal static string Resolve(string name) => Path.Combine(AppSettings.LocalUserPath, name);
    }

    internal static class InstanceHolder130
    {
        internal static readonly List<string> Names = new List<string>();
        internal static void Register(string name) => Names.Add(name);
    }

    internal static class Holder102
    {
        internal static readonly List<string> Names = new List<string>();
        internal static void Register(string name) => Names.Add(name);
    }

    internal static class Holder113
    {
        internal static readonly List<string> Names = new List<string>();
        internal static void Register(string name) => Names.Add(name);
    }

    internal static class UrlRegistrar
    {
        internal static readonly List<string> Names = new List<string>();
        internal static void Register(string name) => Names.Add(name);
    }

    internal static class ResourceRegistrar
    {
        internal static readonly List<string> Names = new List<string>();
        internal static void Register(string name) => Names.Add(name);
    }

    internal static class FileExistsCheck
    {
        internal static bool Call(string path) => File.Exists(path);
    }

    internal static class InstanceHolder097
    {
        internal static void Call(string path) => File.Delete(path);
    }

    internal static class ContentRangeParser
    {
        internal static FileInfo Call(string path) => new FileInfo(path);
    }

    internal static class Holder118
    {
        internal static long Invoke(FileInfo info) => info.Length;
    }

    internal static class FileStreamOpener
    {
        internal static FileStream Call(string path, FileMode mode, FileAccess access) => new FileStream(path, mode, access);
    }

    internal static class Holder001
    {
        internal static long Invoke(FileStream stream, long offset, SeekOrigin origin) => stream.Seek(offset, origin);
    }

    internal static class Holder024
    {
        internal static int Invoke(Stream stream, byte[] buffer, int offset, int count) => stream.Read(buffer, offset, count);
    }

    internal static class BufferWriteCall
    {
        internal static void Invoke(FileStream stream, byte[] buffer, int offset, int count) => stream.Write(buffer, offset, count);
    }

    internal static class InstanceHolder119
    {
        internal static WebRequest Call(string url) => WebRequest.Create(url);
    }

    internal static class InvoiceHolder
    {
        internal static void Invoke(HttpWebRequest request, long from) => request.AddRange(from);
    }

    internal static class DocketHolder
    {
        internal static WebResponse Invoke(WebRequest request) => request.GetResponse();
    }

    internal static class ResponseStreamGetter
    {
        internal static Stream Invoke(WebResponse response) => response.GetResponseStream();
    }

    internal static class InstanceHolder28
    {
        internal static long Invoke(WebResponse response) => response.ContentLength;
    }

    internal static class InstanceHolder120
    {
        internal static DateTime Call() => DateTime.Now;
    }

    internal static class InstanceHolder134
    {
        internal static TimeSpan Call(DateTime a, DateTime b) => a - b;
    }

    internal static class FixtureHolder
    {
        internal static double Call(ref TimeSpan span) => span.TotalMilliseconds;
    }

    internal static class AwaitableSource
    {
        internal static Task Call(int milliseconds) => Task.Delay(milliseconds);
    }

    internal static class CancellationTokenReader
    {
        internal static CancellationToken Invoke(CancellationTokenSource source) => source.Token;
    }

    internal static class InstanceHolder42
    {
        internal static bool Call(ref CancellationToken token) => token.IsCancellationRequested;
    }

    internal static class FfmpegConverterFactory
    {
        internal static FFMpegConverter Call() => new FFMpegConverter();
    }

    internal static class FfmpegPathSetter
    {
        internal static void Invoke(FFMpegConverter converter, string path) => converter.FFMpegToolPath = path;
    }

    internal static class ConvertSettingsFactory
    {
        internal static ConvertSettings Call() => new ConvertSettings();
    }

    internal static class FfmpegConverterRunner
    {
        internal static void Invoke(FFMpegConverter converter, string inputFile, string inputFormat, string outputFile, string outputFormat, ConvertSettings settings)
            => converter.ConvertMedia(inputFile, inputFormat, outputFile, outputFormat, settings);
    }
}
