/*
 * Uses a plain Fact because no database is involved: a missing video folder disables Save. After
 * saving, Settings.Default.Reload() re-reads the stored settings, so the assertions check
 * persisted values rather than the page's in-memory copy.
 */
using System.IO;
using System.Threading.Tasks;
using TALVEVO.TourManagerV3.Properties;
using TALVEVO.TourManagerV3.ViewModel;
using Xunit;

namespace TourManager.Tests.Data
{
    public class SystemSettingsTests
    {
        [Fact]
        public async Task SavedSettingsAreReadBackAndAMissingVideoFolderKeepsSaveOff()
        {
            var page = await TourManager.Tests.Net.TestNavigator.Open(new VmSystemSettings(null), new TourManager.Tests.Net.TestNavigator());

            page.VideoTmpPath.Val = Path.Combine(Path.GetTempPath(), "no-such-video-folder");
            Assert.False(page.Save.CanExecute(null));
            // The temp folder exists, which turns Save back on.
            page.VideoTmpPath.Val = Path.GetTempPath();
            page.BingKey.Val = "bing-key-17";
            await page.Save.ExecuteAsync();
            Settings.Default.Reload();

            Assert.Equal(Path.GetTempPath(), Settings.Default.DefaultVideoTmpPath);
            Assert.Equal("bing-key-17", Settings.Default.BingKey);
        }
    }
}
