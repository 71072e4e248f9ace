/*
 * Window for the copy-project view model. The constructor stores the view model, publishes it
 * through ViewModelLocator and hands InitializeComponent to LoadAction, so the XAML is built later
 * rather than in the constructor.
 */
using Norrelix.Mvvm.Platforms.Wpf.Views;
using TALVEVO.TourManagerV3.NorrelixMvvm;
using TALVEVO.TourManagerV3.ViewModel;

namespace TALVEVO.TourManagerV3.Views
{
    public partial class CopyProjectView : NorrelixWindow
    {
        public CopyProjectView(Norrelix.Mvvm.ViewModel.VmBase viewModel)
        {
            base.ViewModel = viewModel;
            ViewModelLocator.VmCopyProject = this.ViewModel;
            LoadAction = this.InitializeComponent;

        }
        /// <summary>
        /// Typed view of the base view model; the getter throws if it is not a VmCopyProject.
        /// </summary>
        public new VmCopyProject ViewModel
        {
            get { return (VmCopyProject)base.ViewModel; }
            set { base.ViewModel = value; }
        }
    }
}
