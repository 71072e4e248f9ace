using Norrelix.Mvvm.Platforms.Wpf.Views;
using Norrelix.Mvvm.ViewModel;

namespace TALVEVO.TourManagerV3.Views
{
    /// <summary>
    /// Registered page whose content comes with the issue for the translate page.
    /// </summary>
    public class TranslateView : NorrelixWindow
    {
        public TranslateView(VmBase viewModel)
        {
            ViewModel = viewModel;
        }
    }
}
