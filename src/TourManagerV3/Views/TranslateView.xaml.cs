/*
 * Window that stores the given view model, publishes it through ViewModelLocator, and hands
 * InitializeComponent to LoadAction rather than calling it, so the XAML loads when the base window
 * runs that action.
 */
using Norrelix.Mvvm.Platforms.Wpf.Views;
using TALVEVO.TourManagerV3.NorrelixMvvm;
using TALVEVO.TourManagerV3.ViewModel;

namespace TALVEVO.TourManagerV3.Views
{
    public partial class TranslateView : NorrelixWindow
    {
        public TranslateView(Norrelix.Mvvm.ViewModel.VmBase viewModel)
        {
            base.ViewModel = viewModel;
            // Reads back through the typed property, whose cast throws unless the given view model
            // is a VmTranslate.
            ViewModelLocator.VmTranslate = this.ViewModel;
            LoadAction = this.InitializeComponent;
        }

        public new VmTranslate ViewModel
        {
            get { return (VmTranslate)base.ViewModel; }
            set { base.ViewModel = value; }
        }
    }
}
