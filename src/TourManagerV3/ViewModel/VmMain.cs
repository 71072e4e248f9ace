/*
 * The main page shows four lists of the open project (categories, levels, tours and POIs). Each is
 * read again from this page's context without tracking and filtered by the application's current
 * project id, where -1 means no project is open. Commands open the other pages. After pages that
 * can change which project is open, all lists are read again, and the editors call back UpdateX
 * with the saved id to refresh one list and select that item. Selection setters refresh every
 * command's can-execute state, because the Edit commands need a selection and most others need an
 * open project. CheckSettings runs after the window is shown, and closing the window calls
 * Shutdown.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Database;
using Norrelix.Mvvm.ViewModel;
using TALVEVO.TourManagerV3.Properties;

namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// The main page: the open project's categories, levels, tours and POIs, and the commands that
    /// open every other page.
    /// </summary>
    public class VmMain : VmTourManagerBase
    {
        /// <summary>
        /// Shared application object holding the current project id that every query here filters
        /// on.
        /// </summary>
        private readonly TourManagerApplication _tma;
        private TblCategory _selectedCategory;
        private TblLevel _selectedLevel;
        private TblTour _selectedTour;
        private TblPoi _selectedPoi;

        public VmMain(object args)
            : base(Resources.MainTitle, args)
        {
            _tma = Ioc.Instance.GetInstance<TourManagerApplication>();
        }

        public ObservableCollection<TblCategory> Categories { get; private set; } = new ObservableCollection<TblCategory>();

        public ObservableCollection<TblLevel> Levels { get; private set; } = new ObservableCollection<TblLevel>();

        public ObservableCollection<TblTour> Tours { get; private set; } = new ObservableCollection<TblTour>();

        public ObservableCollection<TblPoi> Pois { get; private set; } = new ObservableCollection<TblPoi>();

        public TblCategory SelectedCategory
        {
            get { return _selectedCategory; }
            set
            {
                _selectedCategory = value;
                OnPropertyChanged();
                // Refreshes the can-execute state of all commands, so the matching Edit command is
                // enabled or disabled at once.
                VmCommand.RaiseCanExecuteChanged();
            }
        }

        public TblLevel SelectedLevel
        {
            get { return _selectedLevel; }
            set
            {
                _selectedLevel = value;
                OnPropertyChanged();
                VmCommand.RaiseCanExecuteChanged();
            }
        }

        public TblTour SelectedTour
        {
            get { return _selectedTour; }
            set
            {
                _selectedTour = value;
                OnPropertyChanged();
                VmCommand.RaiseCanExecuteChanged();
            }
        }

        public TblPoi SelectedPoi
        {
            get { return _selectedPoi; }
            set
            {
                _selectedPoi = value;
                OnPropertyChanged();
                VmCommand.RaiseCanExecuteChanged();
            }
        }

        public VmCommand OpenProject { get; private set; }
        public VmCommand NewProjectMaster { get; private set; }
        public VmCommand CopyProject { get; private set; }
        public VmCommand ProjectSettings { get; private set; }
        public VmCommand CloseProject { get; private set; }
        public VmCommand ProjectGroups { get; private set; }
        public VmCommand AdvertisementLogin { get; private set; }
        public VmCommand Translate { get; private set; }
        public VmCommand SystemSettings { get; private set; }
        public VmCommand CacheInvalidation { get; private set; }
        public VmCommand NewCategory { get; private set; }
        public VmCommand EditCategory { get; private set; }
        public VmCommand NewLevel { get; private set; }
        public VmCommand EditLevel { get; private set; }
        public VmCommand NewTour { get; private set; }
        public VmCommand EditTour { get; private set; }
        public VmCommand NewPoi { get; private set; }
        public VmCommand EditPoi { get; private set; }

        private bool IsProjectOpen()
        {
            // -1 means no project is open, and any id of 0 or more counts as open.
            return _tma.CurrentProjectId > -1;
        }

        protected override void InitializeCommands()
        {
            // These pages may change which project is open, so the lists are read again after them.
            OpenProject = new VmCommand(Resources.OpenProject, async () => await NavToAndReload("LoadProject"));
            NewProjectMaster = new VmCommand(Resources.NewProject, async () => await NavToAndReload("NewProjectMaster"));
            CopyProject = new VmCommand(Resources.CopyProject, async () => await NavToAndReload("CopyProject"), IsProjectOpen);
            ProjectSettings = new VmCommand(Resources.ProjectSettings, async () => await NavToAndReload("ProjectSettings"), IsProjectOpen);
            // Closing only clears the current id and reads the lists again; no page is opened.
            CloseProject = new VmCommand(Resources.CloseProject, () =>
            {
                _tma.CurrentProjectId = -1;
                UpdateAll();
            }, IsProjectOpen);
            // Project groups and system settings need no open project and reload nothing
            // afterwards.
            ProjectGroups = new VmCommand(Resources.ProjectGroups, async () => await NavTo("ProjectGroups", null));
            AdvertisementLogin = new VmCommand(Resources.AdvertisementLogin, async () => await NavTo("AdvertisementLogin", null), IsProjectOpen);
            Translate = new VmCommand(Resources.TranslateTitle, async () => await NavTo("Translate", null), IsProjectOpen);
            SystemSettings = new VmCommand(Resources.SystemSettingsTitle, async () => await NavTo("SystemSettings", null));
            CacheInvalidation = new VmCommand(Resources.InvalidateCachesTitle, async () => await NavTo("CacheInvalidation", null), IsProjectOpen);

            // New opens an editor with the id -1, Edit with the selected item's id.
            NewCategory = new VmCommand(Resources.RadioButtonNew, async () => await NavTo("EditCategoryData", new VmEditCategoryDataArgs { CategoryId = -1 }), IsProjectOpen);
            // SelectedCategory.Id is read only when the command runs, which its can-execute check
            // allows only with a selection.
            EditCategory = new VmCommand(Resources.EditCategoryDataTitle, async () => await NavTo("EditCategoryData", new VmEditCategoryDataArgs { CategoryId = SelectedCategory.Id }), () => SelectedCategory != null);
            NewLevel = new VmCommand(Resources.RadioButtonNew, async () => await NavTo("EditLevelData", new VmEditLevelDataArgs { LevelId = -1 }), IsProjectOpen);
            EditLevel = new VmCommand(Resources.EditLevelDataTitle, async () => await NavTo("EditLevelData", new VmEditLevelDataArgs { LevelId = SelectedLevel.Id }), () => SelectedLevel != null);
            NewTour = new VmCommand(Resources.RadioButtonNew, async () => await NavTo("EditTourData", new VmEditTourDataArgs { TourId = -1 }), IsProjectOpen);
            EditTour = new VmCommand(Resources.EditTourDataTitle, async () => await NavTo("EditTourData", new VmEditTourDataArgs { TourId = SelectedTour.Id }), () => SelectedTour != null);
            NewPoi = new VmCommand(Resources.RadioButtonNew, async () => await NavTo("EditPoiData", new VmEditPoiDataArgs { PoiId = -1 }), IsProjectOpen);
            EditPoi = new VmCommand(Resources.EditPoiDataTitle, async () => await NavTo("EditPoiData", new VmEditPoiDataArgs { PoiId = SelectedPoi.Id }), () => SelectedPoi != null);
        }

        private async Task NavToAndReload(string pageKey)
        {
            // The lists are read again once NavTo's task completes.
            await NavTo(pageKey, null);
            UpdateAll();
        }

        public override Task InitializeViewModel()
        {
            // Reads all lists when the page starts, which gives empty lists if no project is open
            // yet.
            UpdateAll();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Reads the four lists of the open project again; with no project open they are empty.
        /// </summary>
        public void UpdateAll()
        {
            UpdateCategories();
            UpdateLevels();
            UpdateTours();
            UpdatePois();
            // A final refresh, because closing or opening a project changes what IsProjectOpen
            // returns even when no selection changes.
            VmCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Reads the open project's categories again and selects the one with selectId, or else the
        /// one selected before.
        /// </summary>
        public void UpdateCategories(int? selectId = null)
        {
            // The id is taken before the list is replaced, because the new list holds new objects.
            // The selection is then matched by Id, not by reference, e.g. selectId 7 selects the
            // category with Id 7. When nothing matches, the selection becomes null.
            var id = selectId ?? SelectedCategory?.Id;
            // Read without tracking: the editors save through their own contexts.
            Categories = new ObservableCollection<TblCategory>(Db.TblCategories.AsNoTracking()
                .Where(x => x.ProjectId == _tma.CurrentProjectId).OrderBy(x => x.SortIndex).ToList());
            // The property gets a new collection, so without this notice the view would keep
            // showing the old one.
            OnPropertyChanged(nameof(Categories));
            SelectedCategory = Categories.FirstOrDefault(x => x.Id == id);
        }

        public void UpdateLevels(int? selectId = null)
        {
            // As for categories, the id is kept first and the level is matched by Id in the new
            // list.
            var id = selectId ?? SelectedLevel?.Id;
            Levels = new ObservableCollection<TblLevel>(Db.TblLevel.AsNoTracking()
                .Where(x => x.ProjectId == _tma.CurrentProjectId).OrderBy(x => x.SortIndex).ToList());
            OnPropertyChanged(nameof(Levels));
            SelectedLevel = Levels.FirstOrDefault(x => x.Id == id);
        }

        public void UpdateTours(int? selectId = null)
        {
            var id = selectId ?? SelectedTour?.Id;
            // Tours and POIs are ordered by Id, while categories and levels follow SortIndex.
            Tours = new ObservableCollection<TblTour>(Db.TblTours.AsNoTracking()
                .Where(x => x.ProjectId == _tma.CurrentProjectId).OrderBy(x => x.Id).ToList());
            OnPropertyChanged(nameof(Tours));
            SelectedTour = Tours.FirstOrDefault(x => x.Id == id);
        }

        public void UpdatePois(int? selectId = null)
        {
            var id = selectId ?? SelectedPoi?.Id;
            Pois = new ObservableCollection<TblPoi>(Db.TblPois.AsNoTracking()
                .Where(x => x.ProjectId == _tma.CurrentProjectId).OrderBy(x => x.Id).ToList());
            OnPropertyChanged(nameof(Pois));
            // Setting SelectedPoi also refreshes the commands, so EditPoi matches the new
            // selection.
            SelectedPoi = Pois.FirstOrDefault(x => x.Id == id);
        }

        /// <summary>
        /// Runs once the main window is shown: tells when the project given at start was refused,
        /// and opens the system settings while the video folder is not set or missing.
        /// </summary>
        public async Task CheckSettings()
        {
            if (_tma.CanceledLoadingFromStartPara)
            {
                // The flag is cleared so the warning shows only once.
                _tma.CanceledLoadingFromStartPara = false;
                var arguments = Environment.GetCommandLineArgs();
                int projectId;
                // The lock holder is looked up for the project id given as the first command-line
                // argument. If the argument is missing or not a number, or no row matches, the
                // message shows LockedBy with nothing after it.
                var lockedBy = arguments.Length > 1 && int.TryParse(arguments[1], out projectId)
                    ? Db.TblProjects.Where(x => x.Id == projectId).Select(x => x.IsLockedByUserName).FirstOrDefault()
                    : null;
                await ShowOkMessageBox(Resources.LockedBy + lockedBy, Resources.Warning, null, MessageBoxIconTypes.Warning);
            }

            var videoFolder = Settings.Default.DefaultVideoTmpPath;
            // Opens the system settings when the folder setting is empty or names a folder that
            // does not exist.
            if (string.IsNullOrEmpty(videoFolder) || !Directory.Exists(videoFolder))
            {
                await NavTo("SystemSettings", null);
            }
        }

        /// <summary>
        /// Closing the main window releases this machine's project locks and ends the program.
        /// </summary>
        public override Task<bool> ShouldCloseAsync()
        {
            _tma.Shutdown();
            // Returning true lets the window close once Shutdown has run.
            return Task.FromResult(true);
        }
    }
}
