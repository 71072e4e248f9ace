using System;
using System.Windows;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Norrelix.Mvvm.ViewModel;
using Norrelix.Mvvm.Platforms.Wpf.Extensions;
using Norrelix.Mvvm.Platforms.Wpf.Views;
using Norrelix.Log.Producer;

namespace Norrelix.Mvvm.Platforms.Wpf
{
    /// <summary>
    /// Keeps every open window on a stack so new windows, dialogs and message boxes get the topmost
    /// one as owner.
    /// </summary>
    public class WpfNavigator : Navigator
    {
        private NorrelixRadRibbonWindow _mainWindow;

        public NorrelixRadRibbonWindow MainWindow
        {
            get { return _mainWindow; }
            set
            {
                // The closing handler is attached only for the first window assigned; a later
                // replacement window gets no close confirmation from here.
                var firstTime = _mainWindow == null;
                _mainWindow = value;
                if (firstTime)
                {
                    _mainWindow.Closing += async (s, e) => await MainWindowOnClosing(s, e);
                }
            }
        }

        private bool _confirmed;
        /// <summary>
        /// Cancels every close that is not confirmed, asks the view model, and if it agrees closes
        /// again, once this Closing event has returned, with the flag set so this handler lets that
        /// second close through.
        /// </summary>
        private async Task MainWindowOnClosing(object sender, CancelEventArgs cancelEventArgs)
        {
            if (!_confirmed)
            {
                // Cancel must be set before the await, because the Closing event reads it as soon
                // as the handler returns at its first await.
                cancelEventArgs.Cancel = true;
                var viewModel = MainWindow.ViewModel;
                if (viewModel == null)
                {
                    // With no view model the main window stays open, since the close was already
                    // cancelled.
                    return;
                }
                var shouldClose = await viewModel.ShouldCloseAsync();
                if (shouldClose)
                {
                    // WPF refuses Close() while the window is still inside its Closing event, so the
                    // second close waits until this event has returned.
                    await Task.Yield();
                    _confirmed = true;
                    MainWindow.Close();
                    // Reset right after the synchronous Close so later close attempts are asked
                    // again.
                    _confirmed = false;
                }
            }
        }

        /// <summary>
        /// Stack that hold all currently open windows
        /// </summary>
        private readonly Stack<Window> _navigationStack = new Stack<Window>();

        /// <summary>
        /// Throws when the stack is empty, so nothing may ask for the top window before the first
        /// page is shown.
        /// </summary>
        public Window TopWindow()
        {
            return _navigationStack.Peek();
        }

        /// <summary>
        /// Create instance and store window
        /// </summary>
        /// <param name="viewModel">View Model for view</param>
        /// <param name="viewType">View to navigate</param>
        public override async Task SwitchPage(VmBase viewModel, Type viewType, NavigateEventArgs args, bool isNewViewModel = false)
        {
            // The view model is initialized before the window exists, so the view's constructor
            // receives a ready view model; the view's own InitializeViewModel(true) then does not
            // run it again.
            viewModel.SetNavigator(this);
            await viewModel.InitializeViewModel(true);

            // Window creation and showing must run on the UI thread, whichever thread finished the
            // initialization.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // create window and pass viewModel as singleton to it
                var window = (Window)Activator.CreateInstance(viewType, viewModel);
                SplashView?.Close();
                // Only windows opened on top of another get an owner; the first window is placed
                // by WPF alone.
                if (_navigationStack.Count > 0)
                {
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    window.Owner = _navigationStack.Peek();
                    // Centring happens once the content is rendered, when ActualWidth and
                    // ActualHeight are known.
                    window.ContentRendered += CenterWindow;
                }

                if (args.IsModal)
                {
                    window.WindowStyle = WindowStyle.ToolWindow;
                    _navigationStack.Push(window);
                    window.Closing += async (s, e) => await WindowOnClosing(s, e);
                    // ShowDialog blocks until the dialog closes, so the pop below runs only after
                    // that.
                    window.ShowDialog();
                    // The closing handler may already have popped the window, so pop only when it
                    // is still on the stack.
                    if (_navigationStack.Contains(window))
                    {
                        _navigationStack.Pop();
                    }
                }
                else
                {
                    _navigationStack.Push(window);
                    window.Closing += async (s, e) => await WindowOnClosing(s, e);
                    window.Show();
                }
            });
        }

        public Window SplashView { get; set; }

        private void CenterWindow(object sender, EventArgs eventArgs)
        {
            var loadedWindow = sender as Window;
            // The owner is the window on top of the stack at the time the window was created.
            var parentWindow = loadedWindow?.Owner;

            if (parentWindow == null)
            {
                return;
            }

            var newTop = parentWindow.Top;
            var newLeft = parentWindow.Left;

            // A maximized window's Top and Left keep its restored position, so the real screen
            // rectangle is used instead.
            if (parentWindow.WindowState == WindowState.Maximized)
            {
                var rectangle = parentWindow.GetWindowRectangle();
                newTop = rectangle.Top;
                newLeft = rectangle.Left;
            }

            // Example: owner at top 100 and 800 high, child 400 high, gives top 100 + (800 - 400)
            // / 2 = 300.
            loadedWindow.Top = newTop + (parentWindow.ActualHeight - loadedWindow.ActualHeight) / 2;
            loadedWindow.Left = newLeft + (parentWindow.ActualWidth - loadedWindow.ActualWidth) / 2;

            // Centred once: the handler leaves the event it was attached to.
            loadedWindow.ContentRendered -= CenterWindow;
        }

        private async Task WindowOnClosing(object sender, CancelEventArgs cancelEventArgs)
        {
            if (!_confirmed)
            {
                cancelEventArgs.Cancel = true;
                // Only NorrelixWindow carries a view model; any other window's close stays
                // cancelled.
                var window = sender as NorrelixWindow;
                if (window == null)
                {
                    return;
                }
                var viewModel = window.ViewModel;
                if (viewModel == null)
                {
                    return;
                }
                var shouldClose = await viewModel.ShouldCloseAsync();
                if (shouldClose)
                {
                    // Closed again only after this Closing event has returned (see MainWindowOnClosing).
                    await Task.Yield();
                    _confirmed = true;
                    // A window is closed only when it is on top of the stack, so windows below an
                    // open child cannot be closed this way.
                    if (_navigationStack.Any() && _navigationStack.Peek() == window)
                    {
                        _navigationStack.Pop();
                        window.Close();
                    }
                    _confirmed = false;
                }
            }
        }

        public override async Task NavigateToUrl(NavigateEventArgs navArgs)
        {
            try
            {
                // Process.Start opens the URL in the system's default handler for it; a failure is
                // logged, not thrown.
                Process.Start(navArgs.Url);
            }
            catch (Exception e)
            {
                Logging.Log.LogError($"WpfNavigator - NavigateToUrl - Konnte nicht zu Url: {navArgs.Url} navigieren." + Environment.NewLine + e.ToStringRecursive());
            }
        }

        public override async Task NavigateBack(NavigateEventArgs navArgs = null)
        {
            if (_navigationStack.Any())
            {
                // Closing goes through WindowOnClosing, so the view model can still refuse it.
                _navigationStack.Peek()?.Close();
            }
        }
    }
}
