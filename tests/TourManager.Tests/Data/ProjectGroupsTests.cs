/*
 * Drives the project groups page against a new SQLite database. OpenPage seeds one group holding
 * one master plus one ungrouped master, then initializes the page. Each test calls a command or a
 * list operation. It then checks the stored ProjectGroupId through GroupOf and the page's two
 * lists: the groups with their items, and the ungrouped masters.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Database;
using TALVEVO.TourManagerV3.ViewModel;
using Xunit;

namespace TourManager.Tests.Data
{
    /// <summary>
    /// The project groups page, through its commands as the view calls them.
    /// </summary>
    public class ProjectGroupsTests
    {
        /// <summary>
        /// Ids that OpenPage sets after SaveChanges; xUnit creates a new instance per test, so they
        /// never carry over between tests.
        /// </summary>
        private int _groupId;
        private int _groupedMasterId;
        private int _ungroupedMasterId;

        private async Task<VmProjectGroups> OpenPage()
        {
            TestDatabase.UseNewDatabase();
            using (var db = new TalvevoDb())
            {
                var group = new TblProjectGroup { Name = "Alps" };
                var grouped = new TblProjectMaster { Name = "Zugspitze" };
                // Only the group is added to its set; the grouped master is saved with it through
                // the navigation collection.
                group.TblProjectMasters.Add(grouped);
                var ungrouped = new TblProjectMaster { Name = "Harbour" };
                db.TblProjectGroups.Add(group);
                db.TblProjectsMasters.Add(ungrouped);
                db.SaveChanges();
                _groupId = group.Id;
                _groupedMasterId = grouped.Id;
                _ungroupedMasterId = ungrouped.Id;
            }
            var page = new VmProjectGroups(null);
            await page.InitializeViewModel(true);
            page.Init();
            return page;
        }

        /// <summary>
        /// Reads from a fresh context, so the value is what was committed, not what the page's own
        /// entities hold.
        /// </summary>
        private static int? GroupOf(int masterId)
        {
            using (var db = new TalvevoDb())
            {
                return db.TblProjectsMasters.Single(x => x.Id == masterId).ProjectGroupId;
            }
        }

        [DatabaseFact]
        public async Task SaveNewGroupStoresTheGroupAndListsIt()
        {
            var page = await OpenPage();
            Assert.False(page.SaveNewGroup.CanExecute(null));

            page.NewGroupName.Val = "Coast";
            await page.SaveNewGroup.ExecuteAsync();

            using (var db = new TalvevoDb())
            {
                Assert.Single(db.TblProjectGroups.Where(x => x.Name == "Coast"));
            }
            Assert.Contains(page.ProjectGroups, x => x.GroupName == "Coast");
            Assert.Equal("", page.NewGroupName.Val);
        }

        [DatabaseFact]
        public async Task AddToProjectGroupAssignsTheMaster()
        {
            var page = await OpenPage();

            // Single() on ProjectMasters holds because the ungrouped list starts with Harbour
            // alone; the grouped master is listed under its group.
            page.AddToProjectGroup(page.ProjectGroups.Single(), page.ProjectMasters.Single());

            Assert.Equal(_groupId, GroupOf(_ungroupedMasterId));
        }

        [DatabaseFact]
        public async Task DeleteProjectFromGroupUngroupsTheMaster()
        {
            var page = await OpenPage();

            await page.DeleteProjectFromGroup.ExecuteAsync(_groupedMasterId);

            Assert.Null(GroupOf(_groupedMasterId));
            Assert.Empty(page.ProjectGroups.Single().Items);
            Assert.Contains(page.ProjectMasters, x => x.Id == _groupedMasterId);
        }

        [DatabaseFact]
        public async Task MasterDroppedOnTheUngroupedListLeavesItsGroup()
        {
            var page = await OpenPage();

            // What the list's drag and drop behaviour does with a master dropped on it.
            page.ProjectMasters.Add(page.ProjectGroups.Single().Items.Single());

            // Add returns before the write is visible, so this polls at most 100 times, 100 ms
            // apart (about 10 s). It then asserts once more, so a timeout fails on that last
            // check.
            for (var waited = 0; GroupOf(_groupedMasterId) != null && waited < 100; waited++)
            {
                await Task.Delay(100);
            }
            Assert.Null(GroupOf(_groupedMasterId));
        }

        [DatabaseFact]
        public async Task DeleteGroupRemovesItAndUngroupsItsMasters()
        {
            var page = await OpenPage();

            await page.DeleteGroup.ExecuteAsync(_groupId);

            using (var db = new TalvevoDb())
            {
                Assert.Empty(db.TblProjectGroups);
            }
            Assert.Null(GroupOf(_groupedMasterId));
            Assert.Empty(page.ProjectGroups);
            // Both masters, Harbour and the formerly grouped Zugspitze, end up in the ungrouped
            // list.
            Assert.Equal(2, page.ProjectMasters.Count);
        }
    }
}
