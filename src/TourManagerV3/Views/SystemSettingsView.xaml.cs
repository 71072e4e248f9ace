/*
 * Window that stores the given view model, publishes it through ViewModelLocator, and hands
 * InitializeComponent to LoadAction instead of calling it, so the XAML loads when the base window
 * runs that action.
 */
using Norrelix.Mvvm.Platforms.Wpf.Views;
using TALVEVO.TourManagerV3.NorrelixMvvm;
using TALVEVO.TourManagerV3.ViewModel;

namespace TALVEVO.TourManagerV3.Views
{
    public partial class SystemSettingsView : NorrelixWindow
    {
        public SystemSettingsView(Norrelix.Mvvm.ViewModel.VmBase viewModel)
        {
            base.ViewModel = viewModel;
            // Reads back through the typed property, whose cast throws unless the given view model
            // is a VmSystemSettings.
            ViewModelLocator.VmSystemSettings = this.ViewModel;
            LoadAction = this.InitializeComponent;
        }

        public new VmSystemSettings ViewModel
        {
            get { return (VmSystemSettings)base.ViewModel; }
            set { base.ViewModel = value; }
        }
    }
}
