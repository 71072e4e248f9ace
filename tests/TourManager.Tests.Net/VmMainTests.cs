/*
 * Builds one master with two projects and gives categories to both, then makes one project current
 * through the registered application instance. It checks that VmMain.UpdateCategories lists only
 * that project's categories, in order, with the given id selected.
 */
using System.Linq;
using Database;
using Norrelix.Mvvm.ViewModel;
using TALVEVO.TourManagerV3;
using TALVEVO.TourManagerV3.ViewModel;
using TourManager.Tests.Data;
using Xunit;

namespace TourManager.Tests.Net
{
    public class VmMainTests
    {
        [DatabaseFact]
        public void UpdateCategoriesListsTheOpenProjectsCategoriesInSortOrderAndSelectsTheId()
        {
            TestDatabase.UseNewDatabase();
            int projectId, otherProjectId, selectedId;
            using (var db = new TalvevoDb())
            {
                var master = new TblProjectMaster { Name = "Harbour" };
                var project = new TblProject();
                var other = new TblProject();
                master.TblProjects.Add(project);
                master.TblProjects.Add(other);
                db.TblProjectsMasters.Add(master);
                // Saving here assigns the project ids, which the categories below need as their
                // ProjectId.
                db.SaveChanges();
                projectId = project.Id;
                otherProjectId = other.Id;
                // Categories go in out of SortIndex order, so a list kept in insertion order
                // (third, first, second) fails the assertion.
                db.TblCategories.Add(new TblCategory { ProjectId = projectId, Description = "third", SortIndex = 2 });
                var selected = new TblCategory { ProjectId = projectId, Description = "first", SortIndex = 0 };
                db.TblCategories.Add(selected);
                db.TblCategories.Add(new TblCategory { ProjectId = projectId, Description = "second", SortIndex = 1 });
                // Same SortIndex as "first" but in the other project, so it must not appear in the
                // list.
                db.TblCategories.Add(new TblCategory { ProjectId = otherProjectId, Description = "elsewhere", SortIndex = 0 });
                db.SaveChanges();
                selectedId = selected.Id;
            }
            var application = new TourManagerApplication { CurrentProjectId = projectId };
            // Registered before VmMain is built; the test relies on VmMain taking CurrentProjectId
            // from this instance.
            Ioc.Instance.RegisterInstance(application);
            var main = new VmMain(null);

            main.UpdateCategories(selectedId);

            Assert.Equal(new[] { "first", "second", "third" }, main.Categories.Select(x => x.Description));
            Assert.Equal(selectedId, main.SelectedCategory.Id);
        }
    }
}
