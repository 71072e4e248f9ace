using System.Threading.Tasks;
using Norrelix.Mvvm.Platforms.Wpf;
using Norrelix.Mvvm.ViewModel;

namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// Shown while the program starts; opens the main page.
    /// </summary>
    public class VmSplash : VmBase
    {
        public VmSplash(object args)
            : base(string.Empty, args)
        {
        }

        public string Version => NorrelixWpfApplication.Version;

        public override Task InitializeViewModel()
        {
            return Navigator.NavTo("Main", null);
        }
    }
}
