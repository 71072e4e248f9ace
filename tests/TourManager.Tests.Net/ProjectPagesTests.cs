using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Database;
using Norrelix.Mvvm.ViewModel;
using TALVEVO.TourManagerV3.ViewModel;
using TourManager.Tests.Data;
using Xunit;

namespace TourManager.Tests.Net
{
    /// <summary>
    /// The project pages, each from its opening to its command's result.
    /// </summary>
    public class ProjectPagesTests
    {
        private readonly TestNavigator _navigator = new TestNavigator();

        private async Task<VmLoadProject> OpenLoadProject(int projectId, List<string> messages)
        {
            var page = await TestNavigator.Open(new VmLoadProject(null), _navigator);
            page.AsyncMessageBoxEventHandler += (sender, e) =>
            {
                messages.Add(e.Message);
                return Task.CompletedTask;
            };
            page.SearchText = "harb";
            page.SelectedProjectMaster = page.ProjectMasters.Single();
            page.SelectedProject = page.SelectedProjectMaster.TblProjects.Single(x => x.Id == projectId);
            return page;
        }

        [DatabaseFact]
        public async Task OpenTakesTheSelectedProjectAndCloses()
        {
            TestDatabase.UseNewDatabase();
            var application = Seed.Application();
            var project = Seed.Project();
            Seed.Project(name: "Castle");
            var messages = new List<string>();
            var page = await OpenLoadProject(project.Id, messages);

            await page.Open.ExecuteAsync();

            Assert.Equal(project.Id, application.CurrentProjectId);
            Assert.Empty(messages);
            Assert.Equal(1, _navigator.Closed);
        }

        [DatabaseFact]
        public async Task OpenRefusedNamesTheMachineHoldingTheLockAndStays()
        {
            TestDatabase.UseNewDatabase();
            var application = Seed.Application();
            var project = Seed.Project("OTHER-PC");
            var messages = new List<string>();
            var page = await OpenLoadProject(project.Id, messages);

            await page.Open.ExecuteAsync();

            Assert.Equal(-1, application.CurrentProjectId);
            Assert.Contains("OTHER-PC", Assert.Single(messages));
            Assert.Equal(0, _navigator.Closed);
        }

        [DatabaseFact]
        public async Task NewProjectMasterCreatesTheMasterWithItsProjectAndOpensIt()
        {
            TestDatabase.UseNewDatabase();
            var application = Seed.Application();
            var page = await TestNavigator.Open(new VmNewProjectMaster(null), _navigator);
            Assert.False(page.Save.CanExecute(null));

            page.Name.Val = "Lighthouse";
            page.CommissionNumber.Val = "K-99";
            await page.Save.ExecuteAsync();

            using (var db = new TalvevoDb())
            {
                var master = db.TblProjectsMasters.Single();
                var project = master.TblProjects.Single();
                Assert.Equal("K-99", master.Commissionnumber);
                Assert.Equal(project.Id, application.CurrentProjectId);
                Assert.Equal(Environment.MachineName, project.IsLockedByUserName);
            }
            Assert.Equal(1, _navigator.Closed);
        }

        [DatabaseFact]
        public async Task CopyProjectStoresOwnRowsAndLeavesTheSourceUnchanged()
        {
            TestDatabase.UseNewDatabase();
            var application = Seed.Application();
            var source = Seed.Project();
            using (var db = new TalvevoDb())
            {
                db.TblCategories.Add(new TblCategory { ProjectId = source.Id, Description = "Food", SortIndex = 1, HeaderText = new TblLanguage { ProjectId = source.Id, Description = "CATEGORY_HEADER", En = "Food" } });
                db.TblLevel.Add(new TblLevel { ProjectId = source.Id, Description = "Ground", HeaderText = new TblLanguage { ProjectId = source.Id, Description = "LEVEL_HEADER", En = "Ground" } });
                var tour = new TblTour { ProjectId = source.Id, Description = "Walk" };
                tour.TblTourPoints.Add(new TblCoordinates { Vector = new Exchange.Export.ExVector { Lat = 47.1, Lon = 11.2 } });
                db.TblTours.Add(tour);
                db.TblPois.Add(new TblPoi { ProjectId = source.Id, Description = "Tower" });
                db.SaveChanges();
            }
            application.CurrentProjectId = source.Id;
            var page = await TestNavigator.Open(new VmCopyProject(null), _navigator);
            Assert.Equal("Copy of Harbour", page.Name.Val);

            await page.Copy.ExecuteAsync();

            using (var db = new TalvevoDb())
            {
                var copy = db.TblProjects.Single(x => x.Id != source.Id);
                Assert.Equal("Copy of Harbour", copy.Name);
                Assert.Equal(source.ProjectMasterId, copy.ProjectMasterId);
                var category = db.TblCategories.Single(x => x.ProjectId == copy.Id);
                var sourceCategory = db.TblCategories.Single(x => x.ProjectId == source.Id);
                Assert.Equal("Food", category.HeaderText.En);
                Assert.NotEqual(sourceCategory.HeaderTextId, category.HeaderTextId);
                Assert.Equal(copy.Id, category.HeaderText.ProjectId);
                Assert.Equal("Ground", db.TblLevel.Single(x => x.ProjectId == copy.Id).HeaderText.En);
                Assert.Equal(47.1, db.TblTours.Single(x => x.ProjectId == copy.Id).TblTourPoints.Single().Vector.Lat);
                Assert.Equal("Tower", db.TblPois.Single(x => x.ProjectId == copy.Id).Description);
                Assert.Equal(2, db.TblCategories.Count());
                Assert.Equal(source.Id, sourceCategory.HeaderText.ProjectId);
                Assert.Equal("Food", sourceCategory.HeaderText.En);
                Assert.Equal(1, db.TblTours.Single(x => x.ProjectId == source.Id).TblTourPoints.Count);
            }
        }

        [DatabaseFact]
        public async Task ProjectSettingsSaveTheDefaultLanguageAndALinkEditedThroughEditLink()
        {
            TestDatabase.UseNewDatabase();
            var application = Seed.Application();
            var project = Seed.Project();
            application.CurrentProjectId = project.Id;
            _navigator.RegisterPage("EditLink", typeof(VmEditLink), typeof(object));
            var page = await TestNavigator.Open(new VmProjectSettings(null), _navigator);

            page.DefaultLanguage = "de";
            await page.NewLink.ExecuteAsync();
            var editLink = (VmEditLink)_navigator.Opened.Single();
            editLink.DescriptionText.Val = "Shop";
            editLink.TitleText.Val = "Zum Laden";
            editLink.LinkText.Val = "https://shop.example";
            await editLink.Back.ExecuteAsync();
            await page.Save.ExecuteAsync();

            using (var db = new TalvevoDb())
            {
                var saved = db.TblProjects.Single();
                var link = saved.TblLinks.Single();
                Assert.Equal("de", saved.DefaultTourManagerLanguage);
                Assert.Equal("Shop", link.Name);
                Assert.Equal("https://shop.example", link.Link.De);
                Assert.Equal("Zum Laden", link.Title.De);
            }
        }
    }
}
