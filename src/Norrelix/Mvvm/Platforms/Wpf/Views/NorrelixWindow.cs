using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Norrelix.Mvvm.ViewModel;
using Norrelix.Mvvm.ViewModel.Helpers;
using Telerik.Windows.Controls;
using MessageBox = Norrelix.Mvvm.Platforms.Wpf.Views.MessageBox;

namespace Norrelix.Mvvm.Platforms.Wpf.Views
{
    /// <summary>
    /// Plain window whose view model is disposed when it closes and whose dialogs come from this
    /// class.
    /// </summary>
    public class NorrelixWindow : Window
    {
        public NorrelixWindow()
        {
            Loaded += NorrelixWindow_Loaded;
            Closed += OnClosed;
        }

        /// <summary>
        /// Dispose runs for every close, so a view model shared with another view is disposed as
        /// well.
        /// </summary>
        private void OnClosed(object sender, EventArgs eventArgs)
        {
            ViewModel.Dispose();
        }

        public VmBase ViewModel { get; protected set; }

        public Action LoadAction { get; set; }

        private void NorrelixWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The view's bindings read the view model.
            DataContext = ViewModel;
            ShowInTaskbar = true;
            // A window icon set in XAML is kept; only a missing icon is replaced by the default.
            if (Icon == null)
            {
                var uri = new Uri("pack://application:,,,/TourManagerV3;component/Images/X_black_T.ico");
                Icon = BitmapFrame.Create(uri);
            }

            // Init is skipped when the view model is already initialized, for example when it is
            // reused.
            if (ViewModel.IsNotInitialized)
            {
                ViewModel.Init();
            }
            // Subscriptions are added on each Loaded event.
            ViewModel.AsyncMessageBoxEventHandler += ViewModel_AsyncMessageBoxEventHandler;
            ViewModel.MessageBoxEventHandler += ViewModel_MessageBoxEventHandler;
            ViewModel.PickFileAsync += ViewModelOnPickFileAsync;
            ViewModel.PickFolderAsync += ViewModelOnPickFolderAsync;
            LoadAction?.Invoke();
        }

        private async System.Threading.Tasks.Task<string> ViewModelOnPickFolderAsync(object sender, EventArgs eventArgs)
        {
            return await System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                string selectedPath = null;
                // FolderBrowserDialog needs an STA thread; the pool task blocks on Join until the
                // user closes it.
                var t = new System.Threading.Thread(() =>
                {
                    var dialog = new System.Windows.Forms.FolderBrowserDialog {ShowNewFolderButton = false};
                    // Only Cancel gives null; any other result returns the path.
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                    {
                        return;
                    }
                    selectedPath = dialog.SelectedPath;
                });

                t.SetApartmentState(System.Threading.ApartmentState.STA);
                t.Start();
                t.Join();
                return selectedPath;
            });
        }

        private async System.Threading.Tasks.Task<string> ViewModelOnPickFileAsync(object sender, PickFileAsyncEventArgs pickFileAsyncEventArgs)
        {
            // The dialog runs on this window's own (STA) thread, owned by the active window.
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

                // A cancelled dialog leaves the file name empty, so null is returned.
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
        private static async System.Threading.Tasks.Task ViewModel_MessageBoxEventHandler(object sender, MessageBoxEventArgs e)
        {
            MessageBox.Show(e);
        }

        /// <summary>
        ///     This method will show a message box that displays asynchronously.
        ///     It will NOT pause any code execution until the Message Box is closed.
        /// </summary>
        /// <param name="e">Contains the message and title of the error that (maybe) is shown.</param>
        private async System.Threading.Tasks.Task ViewModel_AsyncMessageBoxEventHandler(object sender, MessageBoxEventArgs e)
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
            // Returns the file only when the user confirmed.
            return result == true ? dialog.FileName : null;
        }
    }
}
