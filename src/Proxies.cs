/*
 * Single-call helpers for joining and looking up paths, plus five independent lists that collect
 * registered names in call order.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace App
{
    // Call-through classes for the profile paths and the registrations; each does one call.

    internal static class Holder127
    {
        /// <summary>
        /// Plain concatenation with no separator, so "C:\a" and "b" give "C:\ab". Callers must
        /// supply the separator themselves.
        /// </summary>
        internal static string Combine(string a, string b) => a + b;
    }

    internal static class LanternHolder
    {
        internal static string PathSelecter(Environment.SpecialFolder folder) => Environment.GetFolderPath(folder);
    }

    internal static class InstanceHolder064
    {
        /// <summary>
        /// Resolves a name inside AppSettings.LocalUserPath, as InitLicensing does for the install
        /// date file.
        /// </summary>
        internal static string Resolve(string name) => Path.Combine(AppSettings.LocalUserPath, name);
    }

    internal static class InstanceHolder130
    {
        internal static readonly List<string> Names = new List<string>();
        /// <summary>
        /// Duplicates are kept, and each list lives for the whole process.
        /// </summary>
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
}
