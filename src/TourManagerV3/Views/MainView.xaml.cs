/*
 * Main ribbon window. The constructor registers the window as the navigator's main window and
 * publishes its view model through ViewModelLocator. LoadAction builds the XAML first, then awaits
 * view model initialization, then awaits the settings check, in that order. A list box handler
 * scrolls the newly selected item into view and logs any failure.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Norrelix.Log.Producer;
using Norrelix.Mvvm.Platforms.Wpf;
using Norrelix.Mvvm.Platforms.Wpf.Views;
using Norrelix.Mvvm.ViewModel;
using TALVEVO.TourManagerV3.NorrelixMvvm;
using TALVEVO.TourManagerV3.ViewModel;
using Telerik.Windows.Controls;

namespace TALVEVO.TourManagerV3.Views
{
    public partial class MainView : NorrelixRadRibbonWindow
    {
        public MainView(VmBase viewModel)
        {
            ((WpfNavigator)Ioc.Instance.GetNavigator()).MainWindow = this;
            base.ViewModel = viewModel;
            ViewModelLocator.VmMain = this.ViewModel;
            // InitializeComponent must come first so the controls exist before
            // InitializeViewModel(true) and CheckSettings run.
            LoadAction = async () =>
            {
                InitializeComponent();
                await this.ViewModel.InitializeViewModel(true);
                await this.ViewModel.CheckSettings();
            };
        }
        public new VmMain ViewModel
        {
            get { return (VmMain)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        private void RadListBoxSelectionChangedScrollTo(object sender, SelectionChangedEventArgs e)
        {
            // The handler can be attached to any selector, but only RadListBox senders are
            // handled.
            if (sender is RadListBox)
            {

                var radListBox = sender as RadListBox;
                if (radListBox.SelectedItem != null)
                    try
                    {
                        // Forces a layout pass so the list's items are measured before it scrolls.
                        radListBox.UpdateLayout();
                        radListBox.ScrollIntoView(radListBox.SelectedIndex);
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged and not rethrown, so a failed scroll leaves the
                        // selection change in place.
                        Logging.Log.LogError(ex.ToStringRecursive());
                    }
            }
        }
    }
}
