/*
 * Hosts the link editing window. The constructor stores the view model, publishes it through
 * ViewModelLocator, and leaves view model initialization and XAML loading to LoadAction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Norrelix.Mvvm.ViewModel;
using TALVEVO.TourManagerV3.ViewModel;
using TALVEVO.TourManagerV3.Models;
using TALVEVO.TourManagerV3.NorrelixMvvm;
using Norrelix.Mvvm.Platforms.Wpf.Views;

namespace TALVEVO.TourManagerV3.Views
{
    /// <summary>
    /// Interaction logic for EditLink.xaml
    /// </summary>
    public partial class EditLink : NorrelixWindow
    {
        #region Constructors

        public EditLink(VmBase viewModel)


        {

            base.ViewModel = viewModel;
            // The typed getter casts, so a view model that is not a VmEditLink throws
            // InvalidCastException here.
            ViewModelLocator.VmEditLink = ViewModel;


            LoadAction = async () =>
            {
                await ViewModel.InitializeViewModel();
                // This runs after the awaited initialization, so bindings are created against an
                // initialized view model.
                InitializeComponent();
            };

        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets possible typed viewmodel
        /// </summary>
        public VmEditLink ViewModel
        {
            get { return (VmEditLink)base.ViewModel; }
            set { base.ViewModel = value; }
        }
        #endregion
    }

}
