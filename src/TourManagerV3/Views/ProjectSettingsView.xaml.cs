/*
 * Window for project settings. It publishes its view model through ViewModelLocator. Its
 * LoadAction builds the XAML and then awaits InitializeViewModel(true), so initialization runs
 * only after the controls exist.
 */
using System.Windows;
using Norrelix.Mvvm.Platforms.Wpf.Views;
using TALVEVO.TourManagerV3.NorrelixMvvm;
using TALVEVO.TourManagerV3.ViewModel;

namespace TALVEVO.TourManagerV3.Views
{
    public partial class ProjectSettingsView : NorrelixWindow
    {
        public ProjectSettingsView(Norrelix.Mvvm.ViewModel.VmBase viewModel)
        {
            base.ViewModel = viewModel;
            ViewModelLocator.VmProjectSettings = this.ViewModel;
            // The async lambda makes LoadAction return before initialization completes.
            LoadAction = async () =>
            {
                InitializeComponent();
                await this.ViewModel.InitializeViewModel(true);
            };
        }
        public new VmProjectSettings ViewModel
        {
            get { return (VmProjectSettings)base.ViewModel; }
            set { base.ViewModel = value; }
        }
    }
}
