using System.Configuration;

namespace CartoonArt.Properties
{
    /// <summary>
    /// The program's settings: the vendor's pages and the Facebook app that Share signs in to.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [ApplicationScopedSetting]
        [DefaultSettingValue("https://toonstudio.example/help")]
        public string HelpUrl
        {
            get { return (string)this["HelpUrl"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("https://toonstudio.example/software")]
        public string SoftwaresUrl
        {
            get { return (string)this["SoftwaresUrl"]; }
        }

        /// <summary>
        /// The id of the vendor's Facebook app; the vendor fills it in before a release.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string FacebookAppId
        {
            get { return (string)this["FacebookAppId"]; }
        }
    }
}
