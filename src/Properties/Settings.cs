using System.Configuration;

namespace App.Properties
{
    /// <summary>The user's settings, kept between runs.</summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>Whether playlist files start with their position in the list.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool NumberPlaylistItems
        {
            get { return (bool)this["NumberPlaylistItems"]; }
            set { this["NumberPlaylistItems"] = value; }
        }
    }
}
