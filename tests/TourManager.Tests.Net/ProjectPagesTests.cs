/*
 * Drives the project pages from opening to their command's result, on a fresh database in each
 * test. The flows are loading a project by search and selection, creating a project master,
 * copying a project with its dependent rows, and editing settings with a link. One TestNavigator
 * is shared: Closed tells whether a page left, Opened yields pages it switched to. Opening
 * succeeds by setting CurrentProjectId and closing the page; a refusal leaves -1 and names the
 * locker in a message. The copy test builds a linked graph and checks that every copied row is
 * new, owned by the copy and linked only to copied rows.
 */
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
            // The test expects "harb" to leave only the Harbour master in ProjectMasters, even
            // when a Castle master exists.
            page.SearchText = "harb";
            page.SelectedProjectMaster = page.ProjectMasters.Single();
            // The project is chosen from the selected master's projects by id.
            page.SelectedProject = page.SelectedProjectMaster.TblProjects.Single(x => x.Id == projectId);
            return page;
        }

        [DatabaseFact]
        public async Task OpenTakesTheSelectedProjectAndCloses()
        {
            TestDatabase.UseNewDatabase();
            var application = Seed.Application();
            var project = Seed.Project();
            // A second master that the search has to filter out.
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
            // The project is stored already locked by another name, so opening it is refused.
            var project = Seed.Project("OTHER-PC");
            var messages = new List<string>();
            var page = await OpenLoadProject(project.Id, messages);

            await page.Open.ExecuteAsync();

            Assert.Equal(-1, application.CurrentProjectId);
            // The single message contains the locker's name.
            Assert.Contains("OTHER-PC", Assert.Single(messages));
            Assert.Equal(0, _navigator.Closed);
        }

        [DatabaseFact]
        public async Task NewProjectMasterCreatesTheMasterWithItsProjectAndOpensIt()
        {
            TestDatabase.UseNewDatabase();
            var application = Seed.Application();
            var page = await TestNavigator.Open(new VmNewProjectMaster(null), _navigator);
            // Save stays disabled until name and commission number are filled in.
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
                // The new project becomes current and so is locked under this machine's name.
                Assert.Equal(Environment.MachineName, project.IsLockedByUserName);
            }
            Assert.Equal(1, _navigator.Closed);
        }

        [DatabaseFact]
        public async Task CopyProjectStoresOwnRowsThatPointAtEachOtherAndLeavesTheSourceUnchanged()
        {
            TestDatabase.UseNewDatabase();
            var application = Seed.Application();
            var source = Seed.Project();
            using (var db = new TalvevoDb())
            {
                var category = new TblCategory { ProjectId = source.Id, Description = "Food", SortIndex = 1, HeaderText = new TblLanguage { ProjectId = source.Id, Description = "CATEGORY_HEADER", En = "Food" } };
                var level = new TblLevel { ProjectId = source.Id, Description = "Ground", HeaderText = new TblLanguage { ProjectId = source.Id, Description = "LEVEL_HEADER", En = "Ground" } };
                var tour = new TblTour
                {
                    ProjectId = source.Id, Description = "Walk", TourData = "F1 M 11.2,47.1 L 11.3,47.2", Color = "255,0,0", TourWidth = 7,
                    HeaderText = new TblLanguage { ProjectId = source.Id, Description = "TOUR_HEADER", En = "Walk" },
                    DetailText = new TblLanguage { ProjectId = source.Id, Description = "TOUR_DETAIL", En = "Along the quay" },
                    Level = level, Category = category
                };
                // The tour's only point, which later becomes its icon position.
                tour.TblTourPoints.Add(new TblCoordinates { Vector = new Exchange.Export.ExVector { Lat = 47.1, Lon = 11.2 } });
                db.TblTours.Add(tour);
                db.TblPois.Add(new TblPoi
                {
                    ProjectId = source.Id, Description = "Tower", Coordinates = new Exchange.Export.ExVector { Lat = 47.3, Lon = 11.4 },
                    HeaderText = new TblLanguage { ProjectId = source.Id, Description = "POI_HEADER", En = "Tower" }, Level = level,
                    Content = new TblContent { Link = "https://tower.example", AutoPlay = true },
                    JumpToTourAction = new TblJumpToTourActionSet { Tour = tour, Millisecond = 1500, ZoomLevel = 17 }
                });
                // The link is added through the tracked project so it is stored as one of its
                // links.
                db.TblProjects.Find(source.Id).TblLinks.Add(new TblLink { Name = "Shop", Title = new TblLanguage { ProjectId = source.Id, Description = "LINK_TITLE", En = "To the shop" } });
                db.SaveChanges();
                // The icon's point belongs to the tour, so it is set once both are stored.
                tour.TourIconPosition = tour.TblTourPoints.Single();
                db.SaveChanges();
            }
            // The copy page works on the current project.
            application.CurrentProjectId = source.Id;
            var page = await TestNavigator.Open(new VmCopyProject(null), _navigator);
            // The suggested name is "Copy of " followed by the source's name.
            Assert.Equal("Copy of Harbour", page.Name.Val);

            await page.Copy.ExecuteAsync();

            using (var db = new TalvevoDb())
            {
                // The copy is the only project besides the source.
                var copy = db.TblProjects.Single(x => x.Id != source.Id);
                Assert.Equal("Copy of Harbour", copy.Name);
                Assert.Equal(source.ProjectMasterId, copy.ProjectMasterId);
                var category = db.TblCategories.Single(x => x.ProjectId == copy.Id);
                var sourceCategory = db.TblCategories.Single(x => x.ProjectId == source.Id);
                Assert.Equal("Food", category.HeaderText.En);
                // The copy has its own header text row, not the source's.
                Assert.NotEqual(sourceCategory.HeaderTextId, category.HeaderTextId);
                Assert.Equal(copy.Id, category.HeaderText.ProjectId);
                var level = db.TblLevel.Single(x => x.ProjectId == copy.Id);
                Assert.Equal("Ground", level.HeaderText.En);
                var tour = db.TblTours.Single(x => x.ProjectId == copy.Id);
                Assert.Equal(47.1, tour.TblTourPoints.Single().Vector.Lat);
                // The icon position points at the copy's own tour point.
                Assert.Equal(tour.TblTourPoints.Single().Id, tour.TourIconPositionId);
                Assert.Equal(("F1 M 11.2,47.1 L 11.3,47.2", "255,0,0", 7), (tour.TourData, tour.Color, tour.TourWidth));
                Assert.Equal(("Walk", "Along the quay", copy.Id), (tour.HeaderText.En, tour.DetailText.En, tour.DetailText.ProjectId));
                // The copied tour refers to the copied level and category.
                Assert.Equal((level.Id, category.Id), (tour.LevelId, tour.CategoryId));
                var poi = db.TblPois.Single(x => x.ProjectId == copy.Id);
                Assert.Equal(("Tower", 47.3, 11.4, "Tower", level.Id), (poi.Description, poi.Coordinates.Lat, poi.Coordinates.Lon, poi.HeaderText.En, poi.LevelId));
                Assert.Equal(("https://tower.example", true), (poi.Content.Link, poi.Content.AutoPlay));
                // The copied jump action points at the copied tour; ZoomLevel is compared as a
                // double.
                Assert.Equal((tour.Id, 1500, 17.0), (poi.JumpToTourAction.TourId, poi.JumpToTourAction.Millisecond, poi.JumpToTourAction.ZoomLevel));
                var link = copy.TblLinks.Single();
                Assert.Equal(("Shop", "To the shop", copy.Id), (link.Name, link.Title.En, link.Title.ProjectId));
                // Exactly two of each: one for the source and one for the copy.
                Assert.Equal(2, db.TblCategories.Count());
                Assert.Equal(2, db.Set<TblContent>().Count());
                Assert.Equal(source.Id, sourceCategory.HeaderText.ProjectId);
                Assert.Equal("Food", sourceCategory.HeaderText.En);
                // The source tour still has exactly its one point, and the source POI still jumps
                // to the source tour.
                var sourceTour = db.TblTours.Single(x => x.ProjectId == source.Id);
                Assert.Equal(1, sourceTour.TblTourPoints.Count);
                Assert.Equal(sourceTour.Id, db.TblPois.Single(x => x.ProjectId == source.Id).JumpToTourAction.TourId);
                Assert.NotEqual(link.Id, db.TblProjects.Find(source.Id).TblLinks.Single().Id);
            }
        }

        [DatabaseFact]
        public async Task ProjectSettingsSaveTheDefaultLanguageAndALinkEditedThroughEditLink()
        {
            TestDatabase.UseNewDatabase();
            var application = Seed.Application();
            var project = Seed.Project();
            application.CurrentProjectId = project.Id;
            // NewLink reaches the link editor through this registered name.
            _navigator.RegisterPage("EditLink", typeof(VmEditLink), typeof(object));
            var page = await TestNavigator.Open(new VmProjectSettings(null), _navigator);

            page.DefaultLanguage = "de";
            // NewLink switches to the link editor, which becomes the only entry in Opened.
            await page.NewLink.ExecuteAsync();
            var editLink = (VmEditLink)_navigator.Opened.Single();
            editLink.DescriptionText.Val = "Shop";
            editLink.TitleText.Val = "Zum Laden";
            editLink.LinkText.Val = "https://shop.example";
            // Back on the link editor, then Save on the settings page, must be enough to store the
            // new link.
            await editLink.Back.ExecuteAsync();
            await page.Save.ExecuteAsync();

            using (var db = new TalvevoDb())
            {
                var saved = db.TblProjects.Single();
                var link = saved.TblLinks.Single();
                Assert.Equal("de", saved.DefaultTourManagerLanguage);
                Assert.Equal("Shop", link.Name);
                // With the default language set to "de", the test expects the entered texts in the
                // De columns.
                Assert.Equal("https://shop.example", link.Link.De);
                Assert.Equal("Zum Laden", link.Title.De);
            }
        }
    }
}
