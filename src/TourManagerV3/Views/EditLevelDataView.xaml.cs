/*
 * Window for the level editor: it registers its view model with the locator and builds its markup
 * only when loaded.
 */
using Norrelix.Mvvm.Platforms.Wpf.Views;
using TALVEVO.TourManagerV3.NorrelixMvvm;
using TALVEVO.TourManagerV3.ViewModel;

namespace TALVEVO.TourManagerV3.Views
{
    public partial class EditLevelDataView : NorrelixWindow
    {
        public EditLevelDataView(Norrelix.Mvvm.ViewModel.VmBase viewModel)
        {
            base.ViewModel = viewModel;
            // The cast throws unless a VmEditLevelData was passed in; the entry is set before
            // LoadAction builds the markup.
            ViewModelLocator.VmEditLevelData = this.ViewModel;
            LoadAction = this.InitializeComponent;
        }

        public new VmEditLevelData ViewModel
        {
            get { return (VmEditLevelData)base.ViewModel; }
            set { base.ViewModel = value; }
        }
    }
}
