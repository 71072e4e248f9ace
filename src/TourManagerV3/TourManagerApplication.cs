/*
 * Sets up the application's page navigation and logging, shows the splash view at start, and keeps
 * a per-machine edit lock on the current project in the database. Loading registers each page name
 * with its view model and view, puts the navigator in the container, starts an XML log, then hands
 * over to the base loader. Start shows the splash, gives it to the navigator, and selects a
 * project when the first command-line argument is an integer. Setting CurrentProjectId frees the
 * previous project's lock and claims the new one, or falls back to -1 when another machine holds
 * it. Shutdown frees every lock this machine holds, stops the application and closes the log.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Deployment.Application;
using System.Linq;
using System.Windows;
using Norrelix.Log.Producer;
using Norrelix.Log.Producer.Common;
using Norrelix.Mvvm.Platforms.Wpf;
using Norrelix.Mvvm.ViewModel;
using Database;
using TALVEVO.TourManager.Controls.MapEditor;
using TALVEVO.TourManagerV3.NorrelixMvvm;
using TALVEVO.TourManagerV3.ViewModel;
using TALVEVO.TourManagerV3.Views;

namespace TALVEVO.TourManagerV3
{
    public class TourManagerApplication : NorrelixWpfApplication
    {
        /// <summary>
        /// The Property MapEditor holds the control for map editing and the methods that comes with it.
        /// </summary>
        private MapEditor _mapEditor;
        /// <summary>
        /// -1 means no project is selected; the setter treats any value above -1 as a project id to
        /// lock.
        /// </summary>
        private int _currentProjectId = -1;

        /// <summary>
        /// This property holds the access to an instance of the map editor.
        /// </summary>
        public MapEditor MapEditor
        {
            get { return _mapEditor; }
            set
            {
                _mapEditor = value;
                OnPropertyChanged("MapEditor");
            }
        }

        /// <summary>
        /// Set to true by the CurrentProjectId setter when the requested project is locked by
        /// another machine; nothing shown here sets it back to false.
        /// </summary>
        public bool CanceledLoadingFromStartPara { get; set; }

        /// <summary>
        /// Gets or sets the current project id
        /// </summary>
        public int CurrentProjectId
        {
            get { return _currentProjectId; }
            set
            {
                using (var db = new TalvevoDb())
                {
                    // Keeps the old id so its lock can still be released after the field already
                    // holds the new one.
                    var currentValue = _currentProjectId;
                    _currentProjectId = value;

                    // Raised before the lock check; a refused project raises it again with -1 below.
                    OnPropertyChanged("CurrentProjectId");

                    if (currentValue > -1)
                    {


                        var prevProject =
                            db.TblProjects.FirstOrDefault(x => x.Id == currentValue);

                        // A deleted previous project has no lock to free; the new one is still taken.
                        if (prevProject != null)
                        {
                            prevProject.IsLockedForEditing = false;
                            prevProject.IsLockedByUserName = null;

                            db.SaveChanges();
                        }
                    }

                    // Example: moving from 3 to 5 clears the lock on 3, then locks 5 under this
                    // machine name; if 5 is locked by another machine, the id falls back to -1 and
                    // 5 is left as it was.
                    if (_currentProjectId > -1)
                    {

                        var newProject =
                            db.TblProjects.FirstOrDefault(x => x.Id == _currentProjectId);

                        // An id with no matching row keeps the new value in the field but writes
                        // no lock.
                        if (newProject == null)
                            return;

                        // A lock recorded under this machine's own name counts as free, so the
                        // same machine can select the project again.
                        if ((newProject.IsLockedForEditing) &&
                            (newProject.IsLockedByUserName != Environment.MachineName))
                        {
                            CanceledLoadingFromStartPara = true;
                            _currentProjectId = -1;
                            OnPropertyChanged("CurrentProjectId");
                            return;
                        }

                        newProject.IsLockedForEditing = true;
                        newProject.IsLockedByUserName = Environment.MachineName;

                        db.SaveChanges();

                    }
                    else
                    {
                        // Reached when the new id is -1 or lower; it looks up the old id, clears
                        // its lock fields and saves, and returns without saving when no row
                        // matches.
                        var newProject =
                            db.TblProjects.FirstOrDefault(x => x.Id == currentValue);

                        if (newProject == null)
                            return;

                        newProject.IsLockedForEditing = false;
                        newProject.IsLockedByUserName = null;

                        db.SaveChanges();
                    }

                }
            }
        }

        protected internal override void LoadApplication()
        {
            // setup navigator
            var navigator = new WpfNavigator();
            // Each page name is registered with a view model type and the view type that shows it.
            navigator.RegisterPage("Splash", typeof(VmSplash), typeof(SplashView));
            navigator.RegisterPage("Main", typeof(VmMain), typeof(MainView));
            navigator.RegisterPage("LoadProject", typeof(VmLoadProject), typeof(LoadProjectView));
            navigator.RegisterPage("CopyProject", typeof(VmCopyProject), typeof(CopyProjectView));
            navigator.RegisterPage("ProjectSettings", typeof(VmProjectSettings), typeof(ProjectSettingsView));
            navigator.RegisterPage("NewProjectMaster", typeof(VmNewProjectMaster), typeof(NewProjectMasterView));
            navigator.RegisterPage("EditTourData", typeof(VmEditTourData), typeof(EditTourDataView));
            navigator.RegisterPage("EditCategoryData", typeof(VmEditCategoryData), typeof(EditCategoryDataView));
            navigator.RegisterPage("EditLevelData", typeof(VmEditLevelData), typeof(EditLevelDataView));
            navigator.RegisterPage("EditPoiData", typeof(VmEditPoiData), typeof(EditPoiDataView));
            navigator.RegisterPage("MediaPicker", typeof(VmMediaPicker), typeof(MediaPicker));
            navigator.RegisterPage("Translate", typeof(VmTranslate), typeof(TranslateView));
            navigator.RegisterPage("SystemSettings", typeof(VmSystemSettings), typeof(SystemSettingsView));
            navigator.RegisterPage("CacheInvalidation", typeof(VmInvalidateCache), typeof(CacheInvalidationView));
            navigator.RegisterPage("EditLink", typeof(VmEditLink), typeof(EditLink));
            navigator.RegisterPage("ProjectGroups", typeof(VmProjectGroups), typeof(ProjectGroupsView));
            navigator.RegisterPage("AdvertisementLogin", typeof(VmAdvertisementLogin), typeof(AdvertisementLoginView));

            // Registered under the Navigator type; Start later casts the resolved navigator back
            // to WpfNavigator to set its splash view.
            Ioc.Instance.RegisterInstance(typeof(Navigator), navigator);

            // create log producer
            Logging.Initialize(new XmlLogProducer(DateTime.Now.Year.ToString("D4") + "_" +
                                          DateTime.Now.Month.ToString("D2") + "_" +
                                          DateTime.Now.Day.ToString("D2") + "_" +
                                          "Tourmanager_Log.xml", 10000, LogEntryType.Debug, true, true, true));
           

            // The log file name built above joins year, month and day, zero-padded to four, two
            // and two digits, with underscores, so a new file name is used each day.
            base.LoadApplication();
        }

        protected internal override void LoadApplication(System.Windows.Application baseApplication, string errorMailAddress, List<string> additionalEmailReceivers = null)
        {
            // The base overload receives the WPF application and the error mail receivers first;
            // only then does the parameterless overload register pages and logging.
            base.LoadApplication(baseApplication, errorMailAddress, additionalEmailReceivers);
            LoadApplication();
        }

        // main method for application start
        public void Start()
        {
            // The splash view model gets the navigator before its view is built around it.
            var vm = ViewModelLocator.VmSplash;
            vm.SetNavigator(Ioc.Instance.GetNavigator());

            // create splash view
            var view = new SplashView(vm);
            view.Show();

            // initialize navigator
            ((WpfNavigator)Ioc.Instance.GetNavigator()).SplashView = view;

            // Element 0 is the program path, so the project id is the first real argument; a
            // non-numeric value is ignored and no project is selected.
            var arguments = Environment.GetCommandLineArgs();
            if (arguments.Length > 1)
            {
                int prjId;
                if (int.TryParse(arguments[1], out prjId))
                {
                    // Goes through the locking setter, so a project locked by another machine
                    // leaves the id at -1 and sets CanceledLoadingFromStartPara.
                    CurrentProjectId = prjId;
                }
            }

        }

        public void Shutdown()
        {
            using (var db = new TalvevoDb())
            {
                // Clears every lock recorded under this machine name, not only the current
                // project's, before the application shuts down.
                foreach (var prj in db.TblProjects.Where(x => x.IsLockedByUserName == Environment.MachineName))
                {
                    prj.IsLockedForEditing = false;
                    prj.IsLockedByUserName = null;
                }
                db.SaveChanges();
            }

            // close application
            System.Windows.Application.Current.Shutdown();

            // The log is closed only after the shutdown request has been made.
            Logging.Log.CloseLog();
        }
    }
}
