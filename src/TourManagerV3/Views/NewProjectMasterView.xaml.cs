/*
 * Window for the new-project-master view model. The constructor stores the view model, publishes
 * it through ViewModelLocator and defers InitializeComponent to LoadAction.
 */
using Norrelix.Mvvm.Platforms.Wpf.Views;
using TALVEVO.TourManagerV3.NorrelixMvvm;
using TALVEVO.TourManagerV3.ViewModel;

namespace TALVEVO.TourManagerV3.Views
{
    public partial class NewProjectMasterView : NorrelixWindow
    {
        public NewProjectMasterView(Norrelix.Mvvm.ViewModel.VmBase viewModel)
        {
            base.ViewModel = viewModel;
            ViewModelLocator.VmNewProjectMaster = this.ViewModel;
            LoadAction = this.InitializeComponent;

        }
        /// <summary>
        /// Typed view of the base view model; the getter throws if it holds a different view model
        /// type.
        /// </summary>
        public new VmNewProjectMaster ViewModel
        {
            get { return (VmNewProjectMaster)base.ViewModel; }
            set { base.ViewModel = value; }
        }
    }
}
