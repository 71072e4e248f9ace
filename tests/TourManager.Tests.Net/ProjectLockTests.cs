/*
 * Checks the edit lock taken when TourManagerApplication.CurrentProjectId is set, on a fresh
 * database in each test. Opening an unlocked project stores this machine's name as the locker. A
 * project locked under another name is refused and left as it was. Switching to a second project
 * unlocks the first. Application objects are created directly, and Read fetches rows untracked in
 * a new context so each assertion sees the stored state.
 */
using System;
using System.Linq;
using Database;
using TALVEVO.TourManagerV3;
using TourManager.Tests.Data;
using Xunit;

namespace TourManager.Tests.Net
{
    /// <summary>
    /// The edit lock that TourManagerApplication.CurrentProjectId takes and releases.
    /// </summary>
    public class ProjectLockTests
    {
        private static int AddProject(string lockedBy = null)
        {
            return Seed.Project(lockedBy).Id;
        }

        private static TblProject Read(int projectId)
        {
            using (var db = new TalvevoDb())
            {
                // AsNoTracking in a new context returns the row as stored, not an entity cached
                // from an earlier read.
                return db.TblProjects.AsNoTracking().Single(x => x.Id == projectId);
            }
        }

        [DatabaseFact]
        public void OpeningAProjectLocksItUnderThisMachinesName()
        {
            TestDatabase.UseNewDatabase();
            var projectId = AddProject();

            var application = new TourManagerApplication { CurrentProjectId = projectId };

            Assert.Equal(projectId, application.CurrentProjectId);
            Assert.True(Read(projectId).IsLockedForEditing);
            Assert.Equal(Environment.MachineName, Read(projectId).IsLockedByUserName);
        }

        [DatabaseFact]
        public void AProjectLockedByAnotherMachineIsRefused()
        {
            TestDatabase.UseNewDatabase();
            var projectId = AddProject("OTHER-PC");
            var application = new TourManagerApplication();
            // -2 means no PropertyChanged was raised, distinct from the -1 a refusal leaves.
            var raised = -2;
            // Records CurrentProjectId at each notification, so it ends with the value seen by the
            // last one.
            application.PropertyChanged += (sender, e) => raised = application.CurrentProjectId;

            application.CurrentProjectId = projectId;

            // -1 means no project is open.
            Assert.Equal(-1, application.CurrentProjectId);
            // Listeners are told of the refusal too.
            Assert.Equal(-1, raised);
            Assert.True(application.CanceledLoadingFromStartPara);
            // The other machine's lock is left in place.
            Assert.Equal("OTHER-PC", Read(projectId).IsLockedByUserName);
        }

        [DatabaseFact]
        public void SwitchingProjectsFreesTheOldLock()
        {
            TestDatabase.UseNewDatabase();
            // Both projects start unlocked; opening the first locks it before the switch.
            var first = AddProject();
            var second = AddProject();
            var application = new TourManagerApplication { CurrentProjectId = first };

            application.CurrentProjectId = second;

            Assert.False(Read(first).IsLockedForEditing);
            Assert.Null(Read(first).IsLockedByUserName);
            Assert.True(Read(second).IsLockedForEditing);
        }
    }
}
