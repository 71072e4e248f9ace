/*
 * Saves a group, master and project as one graph added through the group. It then reads them back
 * in a new context only through navigation properties, checking keys, the foreign key and scalar
 * columns.
 */
using System.Linq;
using Database;
using Xunit;

namespace TourManager.Tests.Data
{
    public class TalvevoDbTests
    {
        [DatabaseFact]
        public void SavedMasterWithProjectInGroupReadsBackThroughLazyNavigations()
        {
            TestDatabase.UseNewDatabase();
            using (var db = new TalvevoDb())
            {
                var group = new TblProjectGroup { Name = "Alps" };
                // The Id of -1 on master and project is not kept: the read-back project's Id must
                // be positive, so the store assigns the keys.
                var master = new TblProjectMaster { Id = -1, Name = "Zugspitze", Commissionnumber = "K-17" };
                master.TblProjects.Add(new TblProject { Id = -1, DefaultTourManagerLanguage = "de" });
                group.TblProjectMasters.Add(master);
                db.TblProjectGroups.Add(group);
                db.SaveChanges();
            }

            using (var db = new TalvevoDb())
            {
                var group = db.TblProjectGroups.Single();
                var master = group.TblProjectMasters.Single();
                var project = master.TblProjects.Single();

                Assert.Equal("Alps", group.Name);
                Assert.Equal(group.Id, master.ProjectGroupId);
                Assert.Equal("K-17", master.Commissionnumber);
                Assert.True(project.Id > 0);
                Assert.Equal("de", project.DefaultTourManagerLanguage);
                // Same instance, not just equal: within one context the navigation returns the
                // master that context already tracks.
                Assert.Same(master, project.ProjectMaster);
            }
        }
    }
}
