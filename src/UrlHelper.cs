/*
 * Checks and tidies pasted links. It accepts only absolute http and https addresses, rewrites
 * short and mobile links to the www watch form, and turns query strings into dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;

namespace YouViewer
{
    /// <summary>
    /// Reads and tidies the links a user pastes.
    /// </summary>
    internal static class UrlHelper
    {
        internal static bool IsUrl(string text)
        {
            Uri uri;
            return Uri.TryCreate(text, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        internal static string Prepare(string url)
        {
            return url.Trim();
        }

        /// <summary>
        /// Turns the short (youtu.be/ID) and mobile forms of a link into the www watch form, keeping
        /// the query.
        /// </summary>
        internal static string Normalize(string url)
        {
            // A relative or malformed url throws UriFormatException here.
            var uri = new Uri(url);
            string query = uri.Query.TrimStart('?');
            if (uri.Host.Equals("youtu.be", StringComparison.OrdinalIgnoreCase))
            {
                string watch = "https://www.youtube.com/watch?v=" + uri.AbsolutePath.Trim('/');
                return query.Length == 0 ? watch : watch + "&" + query;
            }
            if (uri.Host.Equals("m.youtube.com", StringComparison.OrdinalIgnoreCase))
            {
                return new UriBuilder(uri) { Host = "www.youtube.com" }.Uri.ToString();
            }
            // Any other host comes back exactly as given, without the Uri's normalisation.
            return url;
        }

        internal static Dictionary<string, string> ToDictionary(NameValueCollection collection)
        {
            var dictionary = new Dictionary<string, string>();
            foreach (string key in collection.AllKeys)
            {
                if (key != null)
                {
                    // A name given twice yields its values joined by a comma, so "a=1&a=2" gives
                    // "1,2". Values with no name sit under a null key and are skipped.
                    dictionary[key] = collection[key];
                }
            }
            return dictionary;
        }
    }

    internal static class QueryParser
    {
        internal static NameValueCollection Parse(Uri uri)
        {
            return HttpUtility.ParseQueryString(uri.Query);
        }
    }
}
