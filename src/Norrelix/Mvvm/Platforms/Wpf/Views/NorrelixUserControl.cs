using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Norrelix.Mvvm.ViewModel;
using Norrelix.Mvvm.ViewModel.Helpers;
using Telerik.Windows.Controls;
using MessageBox = Norrelix.Mvvm.Platforms.Wpf.Views.MessageBox;
using UserControl = System.Windows.Controls.UserControl;

namespace Norrelix.Mvvm.Platforms.Wpf.Views
{
    /// <summary>
    /// User control that connects its view model's message box and picker requests to dialogs, like
    /// the windows.
    /// </summary>
    public class NorrelixUserControl : UserControl
    {
        public NorrelixUserControl()
        {
            Loaded += NorrelixUserControl_Loaded;
        }
        public VmBase ViewModel { get; protected set; }

        public Action LoadAction { get; set; }

        /// <summary>
        /// The view model is the data context of the control's root child, not of the control, so
        /// that the host's bindings on the control keep the host's data context.
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            if (newContent is FrameworkElement root)
            {
                root.DataContext = ViewModel;
            }
        }

        private void NorrelixUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A control is loaded again each time it is put back in the visual tree; the set-up
            // below runs on the first load only, so no handler is added twice.
            Loaded -= NorrelixUserControl_Loaded;
            ViewModel.Init();
            ViewModel.AsyncMessageBoxEventHandler += ViewModel_AsyncMessageBoxEventHandler;
            ViewModel.MessageBoxEventHandler += ViewModel_MessageBoxEventHandler;
            ViewModel.PickFileAsync += ViewModelOnPickFileAsync;
            ViewModel.PickFolderAsync += ViewModelOnPickFolderAsync;
            LoadAction?.Invoke();
        }

        private async Task<string> ViewModelOnPickFolderAsync(object sender, EventArgs eventArgs)
        {
            return await Task.Factory.StartNew(() =>
            {
                string selectedPath = null;
                // FolderBrowserDialog needs an STA thread, so it runs on its own thread that the
                // task joins.
                var t = new Thread(() =>
                {
                    var dialog = new FolderBrowserDialog { ShowNewFolderButton = false };
                    // Only Cancel leaves the path null; any other result returns SelectedPath.
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                    {
                        return;
                    }
                    selectedPath = dialog.SelectedPath;
                });

                t.SetApartmentState(ApartmentState.STA);
                t.Start();
                t.Join();
                return selectedPath;
            });
        }

        private async Task<string> ViewModelOnPickFileAsync(object sender, PickFileAsyncEventArgs pickFileAsyncEventArgs)
        {
            // The dialog runs on the control's own (STA) thread, owned by the active window.
            return await Dispatcher.InvokeAsync(() =>
            {
                var openFileDialog = new Microsoft.Win32.OpenFileDialog();
                if (!string.IsNullOrWhiteSpace(pickFileAsyncEventArgs.Filter))
                {
                    openFileDialog.Filter = pickFileAsyncEventArgs.Filter;
                }
                if (!string.IsNullOrWhiteSpace(pickFileAsyncEventArgs.DefaultExtension))
                {
                    openFileDialog.DefaultExt = pickFileAsyncEventArgs.DefaultExtension;
                }
                var dialogResult = openFileDialog.ShowDialog();

                // A cancelled dialog returns false with an empty file name, which gives null here.
                if (dialogResult == null || string.IsNullOrWhiteSpace(openFileDialog.FileName))
                {
                    return null;
                }

                return openFileDialog.FileName;
            });
        }
        /// <summary>
        ///     This method will show a message box that displays synchronously.
        ///     It also pauses any code execution until the Message Box is closed.
        /// </summary>
        /// <param name="e">Contains the message and title of the error that (maybe) is shown.</param>
        private static async Task ViewModel_MessageBoxEventHandler(object sender, MessageBoxEventArgs e)
        {
            MessageBox.Show(e);
        }

        /// <summary>
        ///     This method will show a message box that displays asynchronously.
        ///     It will NOT pause any code execution until the Message Box is closed.
        /// </summary>
        /// <param name="e">Contains the message and title of the error that (maybe) is shown.</param>
        private async Task ViewModel_AsyncMessageBoxEventHandler(object sender, MessageBoxEventArgs e)
        {
            await MessageBox.ShowAsync(e);
        }

        public string ShowFilePicker(string defaultExtension = null, string filter = null)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                DefaultExt = defaultExtension,
                Filter = filter
            };

            var result = dialog.ShowDialog();
            // Returns null unless the dialog result is true.
            return result == true ? dialog.FileName : null;
        }
    }
}
