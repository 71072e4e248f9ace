/*
 * Builds a new POI the way the POI view assembles it. VmEditPoiData holds texts and position, and
 * a VmContentEditor shares its Db and the POI's Content. A VmMediaPicker is reached through the
 * navigator, and a VmJumpToTourAction's changes are copied back onto the POI. OpenPage seeds a
 * fresh database with one tour and one image for the current project, registers the picker page
 * and opens VmMain, whose SelectedPoi the save test checks. One test saves and reads every part
 * back; the other shows that an invalid millisecond value stays on the editor.
 */
using System.Linq;
using System.Threading.Tasks;
using Database;
using TALVEVO.TourManagerV3.NorrelixMvvm;
using TALVEVO.TourManagerV3.ViewModel;
using TourManager.Tests.Data;
using Xunit;

namespace TourManager.Tests.Net
{
    /// <summary>
    /// The POI page with its content and jump editors, joined as the view joins them.
    /// </summary>
    public class EditPoiDataTests
    {
        private readonly TestNavigator _navigator = new TestNavigator();

        private async Task<VmJumpToTourAction> OpenJumpEditor(VmEditPoiData page)
        {
            // The editor shares the page's Db and tour list and starts on the POI's own action
            // object.
            var jump = new VmJumpToTourAction(null) { Db = page.Db, AvailableTours = page.Tours, JumpToTourAction = page.Poi.JumpToTourAction };
            // The control mirrors the action to its property, which is bound two-way to the POI's.
            jump.PropertyChanged += (sender, e) =>
            {
                // Only this property is copied back; the handler plays the part of the two-way
                // binding, so a replaced action reaches the POI.
                if (e.PropertyName == "JumpToTourAction")
                {
                    page.Poi.JumpToTourAction = jump.JumpToTourAction;
                }
            };
            // The handler is attached before Open, so a change made during initialization is
            // copied to the POI as well.
            return await TestNavigator.Open(jump, _navigator);
        }

        private async Task<VmEditPoiData> OpenPage()
        {
            TestDatabase.UseNewDatabase();
            var application = Seed.Application();
            var project = Seed.Project();
            using (var db = new TalvevoDb())
            {
                // Exactly one tour and one image in the project, so later Single calls on the tour
                // list and on the picker's items succeed.
                db.TblTours.Add(new TblTour { ProjectId = project.Id, Description = "Harbour walk" });
                db.Set<TblImage>().Add(new TblImage { ProjectId = project.Id, Description = "Lighthouse" });
                db.SaveChanges();
            }
            application.CurrentProjectId = project.Id;
            // TestNavigator.SwitchPage ignores the view type, so typeof(object) is enough; the
            // name lets the content editor switch to the picker.
            _navigator.RegisterPage("MediaPicker", typeof(VmMediaPicker), typeof(object));
            // VmMain is registered before the POI page opens; the save test later reads its
            // SelectedPoi.
            ViewModelLocator.VmMain = await TestNavigator.Open(new VmMain(null), _navigator);
            // PoiId -1 opens the page for a POI that is not yet stored, which the save test then
            // inserts.
            return await TestNavigator.Open(new VmEditPoiData(new VmEditPoiDataArgs { PoiId = -1 }), _navigator);
        }

        [DatabaseFact]
        public async Task NewPoiIsSavedWithItsTextsPositionContentAndJumpAction()
        {
            var page = await OpenPage();
            page.Description.Val = "Lighthouse";
            page.HeaderText.Val = "The old lighthouse";
            page.Latitude = 54.1;
            page.Longitude = 12.2;
            var content = await TestNavigator.Open(new VmContentEditor(null) { Db = page.Db, Content = page.Poi.Content }, _navigator);
            content.Link = "https://lighthouse.example";
            content.AutoPlay = true;
            await content.PickImage.ExecuteAsync();
            // PickImage reached the picker through SwitchPage, which appended it to Opened, so the
            // last entry is the picker.
            var picker = (VmMediaPicker)_navigator.Opened.Last();
            picker.SelectedItem = picker.Items.Single();
            await picker.Pick.ExecuteAsync();
            var jump = await OpenJumpEditor(page);
            jump.Tour = page.Tours.Single();
            jump.Millisecond.Val = 1500;

            // One save stores what the page and both sub-editors changed, since they work on the
            // same Db and POI objects.
            await page.Save.ExecuteAsync();

            using (var db = new TalvevoDb())
            {
                var poi = db.TblPois.Single();
                Assert.Equal("The old lighthouse", poi.HeaderText.En);
                Assert.Equal(54.1, poi.Coordinates.Lat);
                Assert.Equal(12.2, poi.Coordinates.Lon);
                Assert.Equal("https://lighthouse.example", poi.Content.Link);
                Assert.True(poi.Content.AutoPlay);
                Assert.Equal("Lighthouse", poi.Content.Image.Description);
                Assert.Equal("Harbour walk", poi.JumpToTourAction.Tour.Description);
                Assert.Equal(1500, poi.JumpToTourAction.Millisecond);
                // After saving, the main page's selection points at the newly stored POI.
                Assert.Equal(poi.Id, ViewModelLocator.VmMain.SelectedPoi.Id);
            }
        }

        [DatabaseFact]
        public async Task ANegativeMillisecondIsRefusedAndKeepsTheActionsTime()
        {
            var page = await OpenPage();
            var jump = await OpenJumpEditor(page);
            jump.Tour = page.Tours.Single();
            jump.Millisecond.Val = 1500;

            // A valid value is set first so there is something the refused one could overwrite.
            jump.Millisecond.Val = -1;

            Assert.False(jump.Millisecond.IsValid);
            Assert.Equal(TALVEVO.TourManagerV3.Properties.Resources.JumpToTourActionEditorMillisecondMustBePositive, jump.Millisecond.ErrorText);
            // The refused -1 never reaches the action, which keeps the last valid 1500.
            Assert.Equal(1500, page.Poi.JumpToTourAction.Millisecond);
        }
    }
}
