using Norrelix.Mvvm.Platforms.Wpf.Views;
using Norrelix.Mvvm.ViewModel;

namespace TALVEVO.TourManagerV3.Views
{
    /// <summary>
    /// Registered page whose content comes with the issue for the POI editor.
    /// </summary>
    public class EditPoiDataView : NorrelixWindow
    {
        public EditPoiDataView(VmBase viewModel)
        {
            ViewModel = viewModel;
        }
    }
}
