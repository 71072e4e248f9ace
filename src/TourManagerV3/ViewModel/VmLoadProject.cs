using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Database;
using Norrelix.Mvvm.ViewModel;
using TALVEVO.TourManagerV3.Behaviors;
using TALVEVO.TourManagerV3.Properties;
using Telerik.Windows.Controls;

namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// Opens a project: the masters, searchable by name or commission number, and the chosen
    /// master's projects. Opening takes the project's edit lock.
    /// </summary>
    public class VmLoadProject : VmTourManagerBase
    {
        private readonly TourManagerApplication _tma;
        private List<TblProjectMaster> _allProjectMasters = new List<TblProjectMaster>();
        private ObservableCollection<TblProjectMaster> _projectMasters = new ObservableCollection<TblProjectMaster>();
        private TblProjectMaster _selectedProjectMaster;
        private TblProject _selectedProject;
        private string _searchText;

        public VmLoadProject(object args)
            : base(Resources.LoadProjectTitle, args)
        {
            _tma = Ioc.Instance.GetInstance<TourManagerApplication>();
        }

        public ObservableCollection<TblProjectMaster> ProjectMasters
        {
            get { return _projectMasters; }
            private set
            {
                _projectMasters = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The view lists this master's projects.
        /// </summary>
        public TblProjectMaster SelectedProjectMaster
        {
            get { return _selectedProjectMaster; }
            set
            {
                _selectedProjectMaster = value;
                OnPropertyChanged();
            }
        }

        public TblProject SelectedProject
        {
            get { return _selectedProject; }
            set
            {
                _selectedProject = value;
                OnPropertyChanged();
                VmCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Shows only the masters whose name or commission number contains this text.
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                OnPropertyChanged();
                ProjectMasters = new ObservableCollection<TblProjectMaster>(new MasterProjectFilteringBehavior()
                    .FindMatchingItems(value, _allProjectMasters, Enumerable.Empty<object>(), null, TextSearchMode.Contains)
                    .Cast<TblProjectMaster>());
            }
        }

        public VmCommand Open { get; private set; }

        public VmCommand Cancel { get; private set; }

        public override async Task InitializeViewModel()
        {
            _allProjectMasters = await Db.TblProjectsMasters.OrderBy(x => x.Name).ToListAsync();
            ProjectMasters = new ObservableCollection<TblProjectMaster>(_allProjectMasters);
        }

        protected override void InitializeCommands()
        {
            Open = new VmCommand(Resources.OpenProject, async () => await Open_Execute(), () => SelectedProject != null);
            Cancel = new VmCommand(Resources.Cancel, async () => await OnNavigateBack());
        }

        /// <summary>
        /// Takes the selected project; when another machine holds its lock, tells which one and
        /// stays open.
        /// </summary>
        private async Task Open_Execute()
        {
            _tma.CurrentProjectId = SelectedProject.Id;
            if (_tma.CurrentProjectId == -1)
            {
                // The lock was read by the application's own context; this one may hold an older row.
                // (Synchronous: the SQLite provider fails EF's typed async reads of a reload.)
                Db.Entry(SelectedProject).Reload();
                await ShowOkMessageBox(Resources.LockedBy + SelectedProject.IsLockedByUserName, Resources.Warning, null, MessageBoxIconTypes.Warning);
                return;
            }
            await OnNavigateBack();
        }
    }
}
