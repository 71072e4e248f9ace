using Norrelix.Mvvm.Platforms.Wpf.Views;
using Norrelix.Mvvm.ViewModel;

namespace TALVEVO.TourManagerV3.Views
{
    /// <summary>
    /// Registered page whose content comes with the issue for the category and level editors.
    /// </summary>
    public class EditLevelDataView : NorrelixWindow
    {
        public EditLevelDataView(VmBase viewModel)
        {
            ViewModel = viewModel;
        }
    }
}
