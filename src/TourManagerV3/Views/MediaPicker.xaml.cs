/*
 * Hosts the media picker window. The view model is stored and registered in ViewModelLocator, and
 * LoadAction initializes it before the XAML is loaded.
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
    /// Interaction logic for MediaPicker.xaml
    /// </summary>
    public partial class MediaPicker : NorrelixWindow
    {
        #region Constructors

        public MediaPicker(VmBase viewModel)


        {

            base.ViewModel = viewModel;
            // Reading ViewModel casts base.ViewModel, so any view model other than a VmMediaPicker
            // fails with InvalidCastException at this line.
            ViewModelLocator.VmMediaPicker = ViewModel;


            LoadAction = async () =>
            {
                await ViewModel.InitializeViewModel();
                // This comes after the await, so the XAML binds to a view model whose
                // initialization has finished.
                InitializeComponent();
            };

        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets possible typed viewmodel
        /// </summary>
        public VmMediaPicker ViewModel
        {
            get { return (VmMediaPicker)base.ViewModel; }
            set { base.ViewModel = value; }
        }
        #endregion
    }

}
