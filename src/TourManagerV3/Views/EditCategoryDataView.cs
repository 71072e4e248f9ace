using Norrelix.Mvvm.Platforms.Wpf.Views;
using Norrelix.Mvvm.ViewModel;

namespace TALVEVO.TourManagerV3.Views
{
    /// <summary>
    /// Registered page whose content comes with the issue for the category and level editors.
    /// </summary>
    public class EditCategoryDataView : NorrelixWindow
    {
        public EditCategoryDataView(VmBase viewModel)
        {
            ViewModel = viewModel;
        }
    }
}
