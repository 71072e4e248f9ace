/*
 * Window for the category editor: it registers its view model with the locator and builds its
 * markup only when loaded.
 */
using Norrelix.Mvvm.Platforms.Wpf.Views;
using TALVEVO.TourManagerV3.NorrelixMvvm;
using TALVEVO.TourManagerV3.ViewModel;

namespace TALVEVO.TourManagerV3.Views
{
    public partial class EditCategoryDataView : NorrelixWindow
    {
        public EditCategoryDataView(Norrelix.Mvvm.ViewModel.VmBase viewModel)
        {
            base.ViewModel = viewModel;
            // The cast throws unless a VmEditCategoryData was passed in; the entry is set before
            // LoadAction builds the markup.
            ViewModelLocator.VmEditCategoryData = this.ViewModel;
            LoadAction = this.InitializeComponent;
        }

        public new VmEditCategoryData ViewModel
        {
            get { return (VmEditCategoryData)base.ViewModel; }
            set { base.ViewModel = value; }
        }
    }
}
