using System.Configuration;

namespace TALVEVO.TourManagerV3.Properties
{
    /// <summary>
    /// The program's settings, kept per user and saved when the program exits.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// The folder the tour videos are downloaded to and played from.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string DefaultVideoTmpPath
        {
            get { return (string)this[nameof(DefaultVideoTmpPath)]; }
            set { this[nameof(DefaultVideoTmpPath)] = value; }
        }

        /// <summary>
        /// The key for the Bing Maps services (elevation).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string BingKey
        {
            get { return (string)this[nameof(BingKey)]; }
            set { this[nameof(BingKey)] = value; }
        }

        /// <summary>
        /// The connection string of the Azure Blob Storage that holds the tour videos.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("UseDevelopmentStorage=true")]
        public string MediaStorageConnectionString
        {
            get { return (string)this[nameof(MediaStorageConnectionString)]; }
            set { this[nameof(MediaStorageConnectionString)] = value; }
        }

        /// <summary>
        /// The address of the elevation service (Bing Maps REST, elevation list).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("http://dev.virtualearth.net/REST/v1/Elevation/List")]
        public string ElevationServiceAddress
        {
            get { return (string)this[nameof(ElevationServiceAddress)]; }
            set { this[nameof(ElevationServiceAddress)] = value; }
        }

        /// <summary>
        /// The web player's CDN purge endpoint.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string CdnPurgeAddress
        {
            get { return (string)this[nameof(CdnPurgeAddress)]; }
            set { this[nameof(CdnPurgeAddress)] = value; }
        }

        /// <summary>
        /// The web player API's cache endpoint.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ApiCacheAddress
        {
            get { return (string)this[nameof(ApiCacheAddress)]; }
            set { this[nameof(ApiCacheAddress)] = value; }
        }
    }
}
