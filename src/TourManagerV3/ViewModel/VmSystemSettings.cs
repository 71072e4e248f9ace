/*
 * Shows and saves the program's stored settings. InitializeInputs copies each value from
 * Settings.Default into an input each time the page is built, and only the video folder is
 * validated, so it alone can block Save. Save copies all six inputs back and saves them in one
 * call, then navigates back; Cancel leaves the stored settings unchanged.
 */
using System.Threading.Tasks;
using Norrelix.Mvvm.ViewModel;
using TALVEVO.TourManagerV3.Helpers;
using TALVEVO.TourManagerV3.Properties;

namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// The settings the program reads: the video folder, the Bing Maps key and the addresses of
    /// the servers it talks to. Save stores them for this user.
    /// </summary>
    public class VmSystemSettings : VmBase
    {
        public VmSystemSettings(object args)
            : base(Resources.SystemSettingsTitle, args)
        {
        }

        public VmInput<string> VideoTmpPath { get; private set; }

        public VmInput BingKey { get; private set; }

        public VmInput MediaStorageConnectionString { get; private set; }

        public VmInput ElevationServiceAddress { get; private set; }

        public VmInput CdnPurgeAddress { get; private set; }

        public VmInput ApiCacheAddress { get; private set; }

        public VmCommand PickFolder { get; private set; }

        public VmCommand Save { get; private set; }

        public VmCommand Cancel { get; private set; }

        protected override void InitializeInputs()
        {
            var settings = Settings.Default;
            // The video folder has to exist: the player downloads into it.
            VideoTmpPath = new VmInput<string>(Resources.VideoTempPathLabel, Validations.GetDirectoryNeedsToExist())
            {
                Val = settings.DefaultVideoTmpPath,
                ToolTip = Resources.VideoTempPathLabelTooltip
            };
            // These labels are plain text, not resources, and their inputs accept any value, empty
            // included.
            BingKey = Input("Bing Maps Key", settings.BingKey);
            MediaStorageConnectionString = Input("Media Storage", settings.MediaStorageConnectionString);
            ElevationServiceAddress = Input("Elevation Service", settings.ElevationServiceAddress);
            CdnPurgeAddress = Input("CDN Purge", settings.CdnPurgeAddress);
            ApiCacheAddress = Input("API Cache", settings.ApiCacheAddress);
        }

        /// <summary>
        /// Builds an input that is always valid, holding the stored value as its starting text.
        /// </summary>
        private static VmInput Input(string label, string value)
        {
            return new VmInput(label, s => true) { Val = value };
        }

        protected override void InitializeCommands()
        {
            PickFolder = new VmCommand(Resources.Pick, async () =>
            {
                var folder = await OnPickFolderAsync();
                // A null folder leaves the current path unchanged.
                if (folder != null)
                {
                    VideoTmpPath.Val = folder;
                }
            });
            Save = new VmCommand(Resources.Save, async () => await Save_Execute(), () => VideoTmpPath.IsValid);
            Cancel = new VmCommand(Resources.Cancel, async () => await OnNavigateBack());
        }

        private async Task Save_Execute()
        {
            var settings = Settings.Default;
            settings.DefaultVideoTmpPath = VideoTmpPath.Val;
            settings.BingKey = BingKey.Val;
            settings.MediaStorageConnectionString = MediaStorageConnectionString.Val;
            settings.ElevationServiceAddress = ElevationServiceAddress.Val;
            settings.CdnPurgeAddress = CdnPurgeAddress.Val;
            settings.ApiCacheAddress = ApiCacheAddress.Val;
            // One Save after all six assignments stores them together; without it the new values
            // would last only while the program runs.
            settings.Save();
            await OnNavigateBack();
        }
    }
}
