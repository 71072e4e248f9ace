/*
 * Splash window whose LoadAction builds the XAML and then awaits the view model's
 * InitializeViewModel with no argument. Unlike the other views it does not register its view model
 * with ViewModelLocator.
 */
using System;
using System.Windows.Threading;
using Norrelix.Mvvm.Platforms.Wpf.Views;
using TALVEVO.TourManagerV3.ViewModel;
using Telerik.Windows.Controls;
using Application = System.Windows.Application;

namespace TALVEVO.TourManagerV3.Views
{
    public partial class SplashView : NorrelixWindow
    {
        /// <summary>
        /// The getter casts the base view model and throws if it is not a VmSplash.
        /// </summary>
        public VmSplash ViewModel
        {
            get { return (VmSplash)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        public SplashView(Norrelix.Mvvm.ViewModel.VmBase viewModel)
        {
            base.ViewModel = viewModel;
            LoadAction = async () =>
            {
                InitializeComponent();
                await this.ViewModel.InitializeViewModel();
            };
        }

    }
}
