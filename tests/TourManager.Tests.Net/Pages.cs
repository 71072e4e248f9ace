/*
 * Test helpers that open view models without WPF and seed the database. TestNavigator turns page
 * switching into a direct open: SwitchPage records the view model in Opened and opens it, URL
 * navigation does nothing, and NavigateBack only increments Closed. Open gives a view model its
 * navigator, awaits InitializeViewModel(true) and then calls Init, in that order. Seed creates the
 * application object with a fresh log and registers it in Ioc, and stores a project master holding
 * one project.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Database;
using Norrelix.Log.Producer;
using Norrelix.Log.Producer.Common;
using Norrelix.Mvvm.ViewModel;
using TALVEVO.TourManagerV3;

namespace TourManager.Tests.Net
{
    /// <summary>
    /// Opens pages as the program does, without WPF: the view model is initialized, then its
    /// view's load runs Init; closing is only counted.
    /// </summary>
    public class TestNavigator : Navigator
    {
        /// <summary>
        /// Holds only pages reached through SwitchPage, not those a test opens directly, so tests
        /// use it to find the picker or link editor.
        /// </summary>
        public readonly List<VmBase> Opened = new List<VmBase>();
        /// <summary>
        /// Number of NavigateBack calls, which tests read as the number of times a page left.
        /// </summary>
        public int Closed;

        public override async Task SwitchPage(VmBase vm, Type viewType, NavigateEventArgs args, bool isNewViewModel = false)
        {
            // Recorded before opening, so the page is listed even if its initialization throws.
            Opened.Add(vm);
            await Open(vm, this);
        }

        public override Task NavigateToUrl(NavigateEventArgs navArgs) => Task.CompletedTask;

        public override Task NavigateBack(NavigateEventArgs navArgs = null)
        {
            Closed++;
            return Task.CompletedTask;
        }

        public static async Task<T> Open<T>(T vm, Navigator navigator) where T : VmBase
        {
            // The navigator is set first so initialization code can already switch pages or go
            // back.
            vm.SetNavigator(navigator);
            await vm.InitializeViewModel(true);
            vm.Init();
            return vm;
        }
    }

    public static class Seed
    {
        /// <summary>
        /// The program's application object, registered as the program registers it, with the
        /// log it starts.
        /// </summary>
        public static TourManagerApplication Application()
        {
            // Each call logs to a new temporary file.
            Logging.Initialize(new XmlLogProducer(System.IO.Path.GetTempFileName(), 100, LogEntryType.Debug, false, true, true));
            var application = new TourManagerApplication();
            Ioc.Instance.RegisterInstance(application);
            return application;
        }

        public static TblProject Project(string lockedBy = null, string name = "Harbour")
        {
            using (var db = new TalvevoDb())
            {
                var master = new TblProjectMaster { Name = name, Commissionnumber = "K-1" };
                // A non-null lockedBy stores the project already locked under that name; null
                // leaves it unlocked.
                var project = new TblProject { Name = name, DefaultTourManagerLanguage = "en", IsLockedForEditing = lockedBy != null, IsLockedByUserName = lockedBy };
                // Adding the project through the master lets one SaveChanges store both and fill
                // in project.Id and ProjectMasterId.
                master.TblProjects.Add(project);
                db.TblProjectsMasters.Add(master);
                db.SaveChanges();
                // The returned entity outlives its context, so callers use only its ids.
                return project;
            }
        }
    }
}
