/*
 * Window for the POI editor: it registers its view model with the locator and, when loaded, builds
 * its markup and hands the map editor its view model.
 */
using Norrelix.Mvvm.Platforms.Wpf.Views;
using TALVEVO.TourManagerV3.NorrelixMvvm;
using TALVEVO.TourManagerV3.ViewModel;

namespace TALVEVO.TourManagerV3.Views
{
    public partial class EditPoiDataView : NorrelixWindow
    {
        public EditPoiDataView(Norrelix.Mvvm.ViewModel.VmBase viewModel)
        {
            base.ViewModel = viewModel;
            // The cast throws unless a VmEditPoiData was passed in.
            ViewModelLocator.VmEditPoiData = this.ViewModel;
            LoadAction = () =>
            {
                // Editor is an element of the markup, so it exists only after InitializeComponent.
                InitializeComponent();
                // The map editor needs its view model before it loads.
                Editor.ViewModel = ViewModel.TourEditor;
            };
        }

        public new VmEditPoiData ViewModel
        {
            get { return (VmEditPoiData)base.ViewModel; }
            set { base.ViewModel = value; }
        }
    }
}
