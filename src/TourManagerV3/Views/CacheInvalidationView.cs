using Norrelix.Mvvm.Platforms.Wpf.Views;
using Norrelix.Mvvm.ViewModel;

namespace TALVEVO.TourManagerV3.Views
{
    /// <summary>
    /// Registered page whose content comes with the issue for the cache invalidation page.
    /// </summary>
    public class CacheInvalidationView : NorrelixWindow
    {
        public CacheInvalidationView(VmBase viewModel)
        {
            ViewModel = viewModel;
        }
    }
}
