/*
 * Covers the category and level editors and the image picker they open, each against a fresh
 * database with the main page already open. OpenMainPage seeds the application and a current
 * project, registers the MediaPicker page and opens VmMain. Tests add the rows they need directly
 * through a TalvevoDb, then call UpdateCategories or UpdateLevels so the main lists include them.
 * Read runs one query in a short-lived context, so assertions see committed data rather than
 * entities an editor still tracks. The tests cover sort order, texts, selection, a refused save,
 * Cancel and picking an image.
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
    /// The category and level editors and the media picker, opened from the main page.
    /// </summary>
    public class EditorPagesTests
    {
        private readonly TestNavigator _navigator = new TestNavigator();
        /// <summary>
        /// _project and _main are filled by OpenMainPage, which every test calls first.
        /// </summary>
        private TblProject _project;
        private VmMain _main;

        private async Task OpenMainPage()
        {
            TestDatabase.UseNewDatabase();
            var application = Seed.Application();
            _project = Seed.Project();
            application.CurrentProjectId = _project.Id;
            _navigator.RegisterPage("MediaPicker", typeof(VmMediaPicker), typeof(object));
            // The main view registers its view model as the editors expect.
            _main = await TestNavigator.Open(new VmMain(null), _navigator);
            ViewModelLocator.VmMain = _main;
        }

        /// <summary>
        /// The context is disposed once the query returns, so the query must load everything the
        /// assertions touch.
        /// </summary>
        private static T Read<T>(System.Func<TalvevoDb, T> read)
        {
            using (var db = new TalvevoDb())
            {
                return read(db);
            }
        }

        [DatabaseFact]
        public async Task NewCategoryIsSavedWithItsTextsAfterTheOthersAndSelectedInTheMainList()
        {
            await OpenMainPage();
            using (var db = new TalvevoDb())
            {
                db.TblCategories.Add(new TblCategory { ProjectId = _project.Id, Description = "Existing", SortIndex = 0 });
                db.SaveChanges();
            }
            // Refreshes the main list with the row added directly, so the count of 2 asserted
            // below covers it and the new category.
            _main.UpdateCategories();
            var editor = await TestNavigator.Open(new VmEditCategoryData(new VmEditCategoryDataArgs { CategoryId = -1 }), _navigator);

            editor.Description.Val = "Restaurants";
            editor.HeaderText.Val = "Eat and drink";
            editor.DetailText.Val = "Where to eat";
            await editor.Save.ExecuteAsync();

            // Include loads both text rows eagerly, since the context is gone before the
            // assertions read them.
            var saved = Read(db => db.TblCategories.Include("HeaderText").Include("DetailText").Single(x => x.Description == "Restaurants"));
            // The existing category has sort index 0, so the new one goes after it with 1.
            Assert.Equal(1, saved.SortIndex);
            Assert.Equal("Eat and drink", saved.HeaderText.En);
            Assert.Equal("Where to eat", saved.DetailText.En);
            Assert.Equal(saved.Id, _main.SelectedCategory.Id);
            Assert.Equal(2, _main.Categories.Count);
        }

        [DatabaseFact]
        public async Task AnInvalidDescriptionKeepsSaveFromSaving()
        {
            await OpenMainPage();
            var editor = await TestNavigator.Open(new VmEditCategoryData(new VmEditCategoryDataArgs { CategoryId = -1 }), _navigator);
            // The test expects "Bar" to fail the description's validation even though both texts
            // are filled in.
            editor.Description.Val = "Bar";
            editor.HeaderText.Val = "Eat and drink";
            editor.DetailText.Val = "Where to eat";

            // Save reports that it cannot run, and running it anyway must still store nothing.
            Assert.False(editor.Save.CanExecute(null));
            await editor.Save.ExecuteAsync();

            Assert.Equal(0, Read(db => db.TblCategories.Count()));
        }

        [DatabaseFact]
        public async Task EditedLevelReachesTheDatabaseAndCancelLeavesItAsItWas()
        {
            await OpenMainPage();
            int levelId;
            using (var db = new TalvevoDb())
            {
                // Stored without a header text: the editor gives it one.
                var level = new TblLevel { ProjectId = _project.Id, Description = "Ground floor" };
                db.TblLevel.Add(level);
                db.SaveChanges();
                // The id is read after SaveChanges, once the database has assigned it.
                levelId = level.Id;
            }

            // Two editors on the same row in turn: the first is cancelled, the second saves.
            var cancelled = await TestNavigator.Open(new VmEditLevelData(new VmEditLevelDataArgs { LevelId = levelId }), _navigator);
            cancelled.Description.Val = "Cellar level";
            await cancelled.Cancel.ExecuteAsync();
            // Cancel leaves the stored description as it was.
            Assert.Equal("Ground floor", Read(db => db.TblLevel.Single().Description));

            var editor = await TestNavigator.Open(new VmEditLevelData(new VmEditLevelDataArgs { LevelId = levelId }), _navigator);
            editor.Description.Val = "First floor";
            editor.HeaderText.Val = "Upstairs";
            await editor.Save.ExecuteAsync();

            // The header text row exists only because the editor created one on save.
            var saved = Read(db => db.TblLevel.Include("HeaderText").Single());
            Assert.Equal("First floor", saved.Description);
            Assert.Equal("Upstairs", saved.HeaderText.En);
        }

        [DatabaseFact]
        public async Task NewLevelIsSavedAfterTheOthers()
        {
            await OpenMainPage();
            using (var db = new TalvevoDb())
            {
                db.TblLevel.Add(new TblLevel { ProjectId = _project.Id, Description = "Ground floor", SortIndex = 0 });
                db.SaveChanges();
            }
            // The main level list must know the existing level before the editor works out where
            // the new one goes.
            _main.UpdateLevels();
            var editor = await TestNavigator.Open(new VmEditLevelData(new VmEditLevelDataArgs { LevelId = -1 }), _navigator);

            editor.Description.Val = "First floor";
            editor.HeaderText.Val = "Upstairs";
            await editor.Save.ExecuteAsync();

            // The existing level has sort index 0, so the new one receives 1.
            Assert.Equal(1, Read(db => db.TblLevel.Single(x => x.Description == "First floor").SortIndex));
        }

        [DatabaseFact]
        public async Task ImagePickedThroughThePickerIsSavedWithTheCategory()
        {
            await OpenMainPage();
            int categoryId, imageId;
            using (var db = new TalvevoDb())
            {
                var category = new TblCategory { ProjectId = _project.Id, Description = "Restaurants" };
                var image = new TblImage { ProjectId = _project.Id, Description = "Plate" };
                db.TblCategories.Add(category);
                db.Set<TblImage>().Add(image);
                // An image under another project id; Assert.Single on the picker's items shows it
                // is not offered.
                db.Set<TblImage>().Add(new TblImage { ProjectId = _project.Id + 1, Description = "Elsewhere" });
                db.SaveChanges();
                categoryId = category.Id;
                imageId = image.Id;
            }
            var editor = await TestNavigator.Open(new VmEditCategoryData(new VmEditCategoryDataArgs { CategoryId = categoryId }), _navigator);
            editor.HeaderText.Val = "Eat and drink";
            editor.DetailText.Val = "Where to eat";

            await editor.PickImage.ExecuteAsync();
            // The picker is the only page the navigator switched to in this test.
            var picker = (VmMediaPicker)_navigator.Opened.Single();
            picker.SelectedItem = Assert.Single(picker.Items);
            await picker.Pick.ExecuteAsync();
            await editor.Save.ExecuteAsync();

            // Picking only sets the image on the editor; the category row gets its ImageId from
            // the save that follows.
            Assert.Equal(imageId, Read(db => db.TblCategories.Single().ImageId));
        }
    }
}
