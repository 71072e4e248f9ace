/*
 * Seeds one text row for the open project and one for another project id, opens the translation
 * page through the test navigator, edits one language and saves. It then reads the row back from a
 * fresh context to check that only that language changed.
 */
using System.Linq;
using System.Threading.Tasks;
using Database;
using TALVEVO.TourManagerV3.ViewModel;
using TourManager.Tests.Data;
using Xunit;

namespace TourManager.Tests.Net
{
    public class TranslateTests
    {
        [DatabaseFact]
        public async Task TranslationSavedForOneLanguageLeavesTheOthersAsTheyWere()
        {
            TestDatabase.UseNewDatabase();
            var application = Seed.Application();
            var project = Seed.Project();
            using (var db = new TalvevoDb())
            {
                db.Set<TblLanguage>().Add(new TblLanguage { ProjectId = project.Id, Description = "TOUR_HEADER", En = "Harbour", De = "Hafen" });
                // A row under the next project id: Texts.Single() below fails if the page also
                // lists other projects' texts.
                db.Set<TblLanguage>().Add(new TblLanguage { ProjectId = project.Id + 1, Description = "TOUR_HEADER", En = "Elsewhere" });
                db.SaveChanges();
            }
            application.CurrentProjectId = project.Id;
            var page = await TestNavigator.Open(new VmTranslate(null), new TestNavigator());

            page.Texts.Single().Fr = "Port";
            await page.Save.ExecuteAsync();

            using (var db = new TalvevoDb())
            {
                var text = db.Set<TblLanguage>().Single(x => x.ProjectId == project.Id);
                Assert.Equal("Port", text.Fr);
                Assert.Equal("Harbour", text.En);
                Assert.Equal("Hafen", text.De);
            }
        }
    }
}
