/*
 * Hosts the advertisement login window. The constructor stores the view model, publishes it
 * through ViewModelLocator and answers the view model's HarvestPassword requests with the password
 * box contents. Building the XAML and initializing the view model wait for LoadAction, which then
 * fills the box with a stored hash.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Norrelix.Mvvm.ViewModel;
using TALVEVO.TourManagerV3.ViewModel;
using TALVEVO.TourManagerV3.Models;
using TALVEVO.TourManagerV3.NorrelixMvvm;
using Norrelix.Mvvm.Platforms.Wpf.Views;
using Telerik.Windows.DragDrop;
using Telerik.Windows.Controls;

namespace TALVEVO.TourManagerV3.Views
{
    /// <summary>
    /// Interaction logic for AdvertisementLoginView.xaml
    /// </summary>
    public partial class AdvertisementLoginView : NorrelixWindow
    {
        #region Constructors

        public AdvertisementLoginView(VmBase viewModel)


        {

            // A view model of another type yields null here, so the HarvestPassword subscription
            // below then throws.
            base.ViewModel = viewModel as VmAdvertisementLogin;
            ViewModelLocator.VmAdvertisementLogin = ViewModel;
            ViewModel.HarvestPassword += (sender, args) =>
            {
                // This reads passwordBox1, which exists only once InitializeComponent has run
                // inside LoadAction.
                args.Password = passwordBox1.Password;
            };

            LoadAction = async () =>
            {

                InitializeComponent();
                await ViewModel.InitializeViewModel(true);
                if (ViewModel.passwordHashLoaded)
                {
                    passwordBox1.Password = ViewModel.oldPwHash;
                }
                

            };

        }




        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets possible typed viewmodel
        /// </summary>
        public VmAdvertisementLogin ViewModel
        {
            get { return (VmAdvertisementLogin)base.ViewModel; }
            set { base.ViewModel = value; }
        }


        #endregion




    }

}
