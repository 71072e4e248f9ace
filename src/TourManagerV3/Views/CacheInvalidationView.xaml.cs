/*
 * Window for the cache-invalidation view model: it registers its view model with the locator and
 * builds its markup only when loaded.
 */
using Norrelix.Mvvm.Platforms.Wpf.Views;
using TALVEVO.TourManagerV3.NorrelixMvvm;
using TALVEVO.TourManagerV3.ViewModel;

namespace TALVEVO.TourManagerV3.Views
{
    public partial class CacheInvalidationView : NorrelixWindow
    {
        public CacheInvalidationView(Norrelix.Mvvm.ViewModel.VmBase viewModel)
        {
            base.ViewModel = viewModel;
            // The cast throws unless a VmInvalidateCache was passed in; the entry is set before
            // LoadAction builds the markup.
            ViewModelLocator.VmInvalidateCache = this.ViewModel;
            LoadAction = this.InitializeComponent;
        }

        public new VmInvalidateCache ViewModel
        {
            get { return (VmInvalidateCache)base.ViewModel; }
            set { base.ViewModel = value; }
        }
    }
}
