using Norrelix.Mvvm.Platforms.Wpf.Views;
using Norrelix.Mvvm.ViewModel;

namespace TALVEVO.TourManagerV3.Views
{
    /// <summary>
    /// Registered page whose content comes with the issue for the tour editor.
    /// </summary>
    public class EditTourDataView : NorrelixWindow
    {
        public EditTourDataView(VmBase viewModel)
        {
            ViewModel = viewModel;
        }
    }
}
