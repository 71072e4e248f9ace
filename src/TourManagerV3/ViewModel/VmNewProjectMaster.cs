using System.Threading.Tasks;
using Database;
using Norrelix.Mvvm.ViewModel;
using TALVEVO.TourManagerV3.Properties;

namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// Creates a project master with its first project and opens that project.
    /// </summary>
    public class VmNewProjectMaster : VmTourManagerBase
    {
        /// <summary>
        /// The language a new project starts with; the project settings change it.
        /// </summary>
        public const string DefaultLanguage = "en";

        private readonly TourManagerApplication _tma;

        public VmNewProjectMaster(object args)
            : base(Resources.NewProjectMasterTitle, args)
        {
            _tma = Ioc.Instance.GetInstance<TourManagerApplication>();
        }

        public VmInput Name { get; private set; }

        public VmInput CommissionNumber { get; private set; }

        public VmInput Description { get; private set; }

        public VmCommand Save { get; private set; }

        public VmCommand Cancel { get; private set; }

        protected override void InitializeInputs()
        {
            Name = new VmInput(Resources.ProjectMasterNameLabel, s => !string.IsNullOrEmpty(s), Resources.ValidationInputRequiredError);
            CommissionNumber = new VmInput(Resources.ProjectMasterCommissionNumberLabel, s => true);
            Description = new VmInput(Resources.ProjectMasterDescriptionLabel, s => true);
        }

        protected override void InitializeCommands()
        {
            Save = new VmCommand(Resources.Save, async () => await Save_Execute(), () => Name.IsValid);
            Cancel = new VmCommand(Resources.Cancel, async () => await OnNavigateBack());
        }

        private async Task Save_Execute()
        {
            var project = new TblProject { Name = Name.Val, DefaultTourManagerLanguage = DefaultLanguage };
            var master = new TblProjectMaster
            {
                Name = Name.Val,
                // The master search reads both texts, so none is left null.
                Commissionnumber = CommissionNumber.Val ?? string.Empty,
                Description = Description.Val
            };
            master.TblProjects.Add(project);
            Db.TblProjectsMasters.Add(master);
            await Db.SaveChangesAsync();

            // A new project holds no lock yet, so it is taken.
            _tma.CurrentProjectId = project.Id;
            await OnNavigateBack();
        }
    }
}
