using System;
using System.Diagnostics.CodeAnalysis;
using System.IO.Packaging;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using Norrelix.Mvvm.ViewModel;
using Norrelix.Mvvm.ViewModel.Helpers;
using Telerik.Windows.Controls;
using MessageBox = Norrelix.Mvvm.Platforms.Wpf.Views.MessageBox;
using UserControl = System.Windows.Controls.UserControl;

namespace Norrelix.Mvvm.Platforms.Wpf.Views
{
    /// <summary>
    /// Ribbon main window that connects its view model's message box and picker requests to WPF
    /// dialogs.
    /// </summary>
    public class NorrelixRadRibbonWindow : RadRibbonWindow
    {
        public NorrelixRadRibbonWindow()
        {
            Loaded += NorrelixRadRibbonWindow_Loaded;
        }
        public VmBase ViewModel { get; protected set; }

        public Action LoadAction { get; set;}

        private void NorrelixRadRibbonWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The view's bindings read the view model.
            DataContext = ViewModel;
            // When the ribbon sits inside a host window, that host gets the taskbar entry, title
            // and icon.
            var window = this.ParentOfType<Window>();
            if (window != null)
            {
                window.ShowInTaskbar = true;
                window.Title = this.Title;
                var uri = new Uri("pack://application:,,,/TourManagerV3;component/Images/X_black_T.ico");
                window.Icon = BitmapFrame.Create(uri);
            }


            // Init runs on each Loaded event, with no check for an earlier call.
            ViewModel.Init();
            // Handlers are added on every Loaded event, so a reload adds them again.
            ViewModel.AsyncMessageBoxEventHandler += ViewModel_AsyncMessageBoxEventHandler;
            ViewModel.MessageBoxEventHandler += ViewModel_MessageBoxEventHandler;
            ViewModel.PickFileAsync += ViewModelOnPickFileAsync;
            ViewModel.PickFolderAsync += ViewModelOnPickFolderAsync;
            LoadAction?.Invoke();
        }

        private async Task<string> ViewModelOnPickFolderAsync(object sender, EventArgs eventArgs)
        {
            // The outer task only waits on the dialog thread, keeping the blocking Join off the
            // caller.
            return await Task.Factory.StartNew(() =>
            {
                string selectedPath = null;
                // FolderBrowserDialog needs an STA thread, which a thread-pool task never is, so a
                // dedicated thread is used.
                var t = new Thread(() =>
                {
                    var dialog = new FolderBrowserDialog {ShowNewFolderButton = false};
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                    {
                        return;
                    }
                    // Only Cancel returns null; any other result gives the selected path.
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
            // The file dialog runs on the window's own (STA) thread, owned by the active window.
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

                // ShowDialog gives false on cancel, not null, so a cancel is caught by the empty
                // file name check.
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
            // Returns null unless the user confirmed a file.
            return result == true ? dialog.FileName : null;
        }
    }
}
