/*
 * Window for loading a project. The ViewModel setter moves the PropertyChanged subscription from
 * the old view model to the new one. When SelectedProjectMaster changes, lstProjects is rebound to
 * that master's TblProjects on the UI thread. Its visibility is then toggled off and back on to
 * force a redraw.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Norrelix.Mvvm.Platforms.Wpf.Views;
using Norrelix.Mvvm.ViewModel;
using TALVEVO.TourManagerV3.NorrelixMvvm;
using TALVEVO.TourManagerV3.ViewModel;
using Telerik.Windows.Controls;

namespace TALVEVO.TourManagerV3.Views
{
    public partial class LoadProjectView : NorrelixWindow
    {
        public VmLoadProject ViewModel
        {
            get { return (VmLoadProject)base.ViewModel; }
            set
            {
                if (base.ViewModel != null)
                    base.ViewModel.PropertyChanged -= ValueOnPropertyChanged;
                base.ViewModel = value;
                if (value != null)
                    value.PropertyChanged += ValueOnPropertyChanged;
            }
        }

        private void ValueOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // lstProjects stays null until InitializeComponent runs through LoadAction, so changes
            // raised before that are ignored.
            if (propertyChangedEventArgs.PropertyName == "SelectedProjectMaster" && !ReferenceEquals(lstProjects, null))
            {
                // Dispatcher.Invoke runs the rebinding on the UI thread even when the change is
                // raised from another thread.
                Dispatcher.Invoke(() =>
                {
                    lstProjects.SetBinding(ItemsControl.ItemsSourceProperty, "SelectedProjectMaster.TblProjects");
                    lstProjects.Visibility = Visibility.Hidden;
                    lstProjects.Visibility = Visibility.Visible;
                });
            }
        }

        public LoadProjectView(VmBase viewModel)
        {
            // `as` yields null for any other view model type, and the setter then subscribes to
            // nothing.
            this.ViewModel = viewModel as VmLoadProject;
            LoadAction = this.InitializeComponent;
        }
    }
}
