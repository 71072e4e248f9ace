/*
 * Exercises the advertisement login page's save against a fresh database. Each test seeds the
 * application, a project, and a second project master whose advertisement user name is already
 * "taken". It opens the page through TestNavigator, sets its fields and runs SaveCommand. The page
 * gets its password by raising HarvestPassword, which the tests answer with a fixed string.
 * Refusals arrive through AsyncMessageBoxEventHandler and are collected in _messages. Results are
 * read back from the current project's master row, and whether the page left is judged by the
 * navigator's Closed count.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Database;
using TALVEVO.TourManagerV3.ViewModel;
using TourManager.Tests.Data;
using Xunit;

namespace TourManager.Tests.Net
{
    /// <summary>
    /// The advertisement login page: the view hands the password over through HarvestPassword.
    /// </summary>
    public class AdvertisementLoginTests
    {
        private readonly TestNavigator _navigator = new TestNavigator();
        /// <summary>
        /// Message box texts in the order the page raised them; the refusal tests use
        /// Assert.Single, so a second message would fail them.
        /// </summary>
        private readonly List<string> _messages = new List<string>();
        private TblProject _project;

        private async Task<VmAdvertisementLogin> OpenPage(string password)
        {
            TestDatabase.UseNewDatabase();
            var application = Seed.Application();
            _project = Seed.Project();
            using (var db = new TalvevoDb())
            {
                // This second master owns the user name "taken", giving the uniqueness check a row
                // to collide with; it is not the current project's master.
                db.TblProjectsMasters.Add(new TblProjectMaster { Name = "Other", AdvertisementUserName = "taken" });
                db.SaveChanges();
            }
            // Set before the page is opened; setting it also takes the project's edit lock under
            // this machine's name, as ProjectLockTests shows.
            application.CurrentProjectId = _project.Id;
            var page = await TestNavigator.Open(new VmAdvertisementLogin(null), _navigator);
            // Handlers are attached only after Open has run initialization, so the password is
            // supplied whenever the page asks for it later, during the save.
            page.HarvestPassword += (sender, e) => e.Password = password;
            page.AsyncMessageBoxEventHandler += (sender, e) =>
            {
                _messages.Add(e.Message);
                return Task.CompletedTask;
            };
            return page;
        }

        private TblProjectMaster Master()
        {
            using (var db = new TalvevoDb())
            {
                // A fresh context returns what SaveCommand committed rather than cached entities;
                // ProjectMasterId was filled in when Seed.Project stored the master and project
                // together.
                return db.TblProjectsMasters.Single(x => x.Id == _project.ProjectMasterId);
            }
        }

        [DatabaseFact]
        public async Task SaveStoresTheLoginWithThePasswordsMd5Hash()
        {
            var page = await OpenPage("secret1");
            page.AdAvailable.Val = true;
            page.AdUserName.Val = "visitor";

            await page.SaveCommand.ExecuteAsync();

            var master = Master();
            Assert.True(master.AdvertisementAvailable);
            Assert.Equal("visitor", master.AdvertisementUserName);
            // The stored value is compared with a fixed hex string, not with "secret1", so a save
            // that kept the plain password would fail here.
            Assert.Equal("e5e86212b9af265ceaa0d65f329d0f32", master.AdvertisementPassword);
            // Closed counts NavigateBack calls, so 1 means the page left after the successful
            // save.
            Assert.Equal(1, _navigator.Closed);
        }

        [DatabaseFact]
        public async Task AUserNameAnotherMasterHasIsRefused()
        {
            var page = await OpenPage("secret1");
            page.AdUserName.Val = "taken";

            await page.SaveCommand.ExecuteAsync();

            // The duplicate name produces exactly one message, and the master row keeps its null
            // user name.
            Assert.Equal(TALVEVO.TourManagerV3.Properties.Resources.ErrorUserNameMustBeUnique, Assert.Single(_messages));
            Assert.Null(Master().AdvertisementUserName);
            Assert.Equal(0, _navigator.Closed);
        }

        [DatabaseFact]
        public async Task APasswordUnderSixCharactersIsRefused()
        {
            // "short" has five characters, one fewer than the six the page requires.
            var page = await OpenPage("short");
            page.AdUserName.Val = "visitor";

            await page.SaveCommand.ExecuteAsync();

            Assert.Equal(TALVEVO.TourManagerV3.Properties.Resources.ErrorUserPasswordNeedsToBe6CharsLong, Assert.Single(_messages));
            // The refused save leaves the master's password column null.
            Assert.Null(Master().AdvertisementPassword);
        }
    }
}
