/*
 * Reads two texts from the embedded Resources table through one ResourceManager, using the current
 * UI culture. A missing name gives null.
 */
using System.Resources;

namespace App.Properties
{
    /// <summary>The texts of Resources.resx.</summary>
    internal static class Resources
    {
        private static readonly ResourceManager Manager = new ResourceManager("App.Properties.Resources", typeof(Resources).Assembly);

        internal static string cancel_downloads_text => Manager.GetString("cancel_downloads_text");

        internal static string cancel_downloads_title => Manager.GetString("cancel_downloads_title");
    }
}
