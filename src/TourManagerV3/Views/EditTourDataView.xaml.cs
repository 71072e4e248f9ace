/*
 * Window for the tour editor: it registers its view model with the locator and, when loaded,
 * builds its markup and hands the map editor its view model.
 */
using Norrelix.Mvvm.Platforms.Wpf.Views;
using TALVEVO.TourManagerV3.NorrelixMvvm;
using TALVEVO.TourManagerV3.ViewModel;

namespace TALVEVO.TourManagerV3.Views
{
    public partial class EditTourDataView : NorrelixWindow
    {
        public EditTourDataView(Norrelix.Mvvm.ViewModel.VmBase viewModel)
        {
            base.ViewModel = viewModel;
            // The cast throws unless a VmEditTourData was passed in.
            ViewModelLocator.VmEditTourData = this.ViewModel;
            LoadAction = () =>
            {
                // Editor is an element of the markup, so it exists only after InitializeComponent.
                InitializeComponent();
                // The map editor needs its view model before it loads.
                Editor.ViewModel = ViewModel.TourEditor;
            };
        }

        public new VmEditTourData ViewModel
        {
            get { return (VmEditTourData)base.ViewModel; }
            set { base.ViewModel = value; }
        }
    }
}
