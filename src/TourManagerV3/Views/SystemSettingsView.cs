using Norrelix.Mvvm.Platforms.Wpf.Views;
using Norrelix.Mvvm.ViewModel;

namespace TALVEVO.TourManagerV3.Views
{
    /// <summary>
    /// Registered page whose content comes with the issue for the system settings page.
    /// </summary>
    public class SystemSettingsView : NorrelixWindow
    {
        public SystemSettingsView(VmBase viewModel)
        {
            ViewModel = viewModel;
        }
    }
}
