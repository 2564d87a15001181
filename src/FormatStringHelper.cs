/*
 * Small helpers used around the program. They clean file names, build paths, give the queue's poll
 * interval from settings and the music folder as the save location, cancel downloads through
 * AppLifecycle's current token source, and end the WPF application.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace App
{
    /// <summary>
    /// Helpers for paths and file names, the queue's timing and the program's end.
    /// </summary>
    internal static class FormatStringHelper
    {
        internal static void CancelCurrentDownloads()
        {
            AppLifecycle.CancellationSource.Cancel();
        }

        /// <summary>Drops the characters a file name cannot hold.</summary>
        internal static string ToSafeFileName(string name)
        {
            char[] invalid = Path.GetInvalidFileNameChars();
            // Characters are dropped, not replaced, so "a/b:c?" becomes "abc" on Windows.
            return new string(name.Where(c => !invalid.Contains(c)).ToArray());
        }

        internal static string Clean(string name) => ToSafeFileName(name);

        internal static int GetPollInterval()
        {
            return AppSettings.TIME_INTERVAL_QUEQUE_MANAGER_SCAN;
        }

        internal static string GetSavePath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
        }

        internal static bool IsNullOrEmpty<T>(IEnumerable<T> items)
        {
            // A null sequence counts as empty.
            return items == null || !items.Any();
        }

        internal static string Join(string folder, string name)
        {
            return Path.Combine(folder, name);
        }

        internal static string Limit(string text, int length)
        {
            // Texts at or under the limit come back unchanged, and longer ones are cut, so
            // "abcdef" with 4 gives "abcd".
            return text.Length <= length ? text : text.Substring(0, length);
        }

        internal static string NormalizePath(string path)
        {
            return Path.GetFullPath(path);
        }

        internal static void Shutdown()
        {
            Application.Current.Shutdown();
        }
    }
}
