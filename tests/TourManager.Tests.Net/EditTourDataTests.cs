/*
 * Saves a new tour through VmEditTourData on a fresh database, then reads back the route markup
 * handed over by the map editor, the English header, the descriptions of the text rows and the
 * main page's selection.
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
    public class EditTourDataTests
    {
        [DatabaseFact]
        public async Task TourSavedThroughTheEditorKeepsItsRouteMarkupAndTexts()
        {
            TestDatabase.UseNewDatabase();
            var navigator = new TestNavigator();
            var application = Seed.Application();
            var project = Seed.Project();
            application.CurrentProjectId = project.Id;
            ViewModelLocator.VmMain = await TestNavigator.Open(new VmMain(null), navigator);
            // TourId -1 opens the editor for a tour that is not yet stored.
            var page = await TestNavigator.Open(new VmEditTourData(new VmEditTourDataArgs { TourId = -1 }), navigator);

            page.Description.Val = "Harbour walk";
            page.HeaderText.Val = "Along the harbour";
            // What the map editor hands over when a handler completes a change.
            page.TourEditor.TourData = "F1 M 11.39,47.26 C 11.391,47.261 11.392,47.262 11.393,47.263";
            await page.Save.ExecuteAsync();

            using (var db = new TalvevoDb())
            {
                var tour = db.TblTours.Single();
                Assert.Equal("F1 M 11.39,47.26 C 11.391,47.261 11.392,47.262 11.393,47.263", tour.TourData);
                Assert.Equal("Along the harbour", tour.HeaderText.En);
                // The editor labels its text rows TOUR_HEADER and TOUR_DETAIL; the detail row is
                // stored even though no detail text was entered.
                Assert.Equal("TOUR_HEADER", tour.HeaderText.Description);
                Assert.Equal("TOUR_DETAIL", tour.DetailText.Description);
                // The main page selects the saved tour, which needs ViewModelLocator.VmMain set
                // before the editor opened.
                Assert.Equal(tour.Id, ViewModelLocator.VmMain.SelectedTour.Id);
            }
        }
    }
}
