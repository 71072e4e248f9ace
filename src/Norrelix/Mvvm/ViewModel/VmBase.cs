using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Norrelix.Mvvm.ViewModel.Helpers;

namespace Norrelix.Mvvm.ViewModel
{
    /// <summary>
    /// Base of every view model. The view calls <see cref="Init"/> once it is loaded, which builds
    /// the inputs and then the commands; message boxes and pickers are asked of the view through
    /// the events.
    /// </summary>
    public abstract class VmBase : INotifyPropertyChanged, IDisposable
    {
        private bool _isBusy;
        private bool _viewModelInitialized;

        protected VmBase(string title, object args)
        {
            Title = title;
            Args = args;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event Func<object, MessageBoxEventArgs, Task> AsyncMessageBoxEventHandler;

        public event Func<object, MessageBoxEventArgs, Task> MessageBoxEventHandler;

        public event Func<object, PickFileAsyncEventArgs, Task<string>> PickFileAsync;

        public event Func<object, EventArgs, Task<string>> PickFolderAsync;

        public string Title { get; }

        public object Args { get; set; }

        public Navigator Navigator { get; set; }

        public bool IsNotInitialized { get; private set; } = true;

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged();
            }
        }

        public void SetNavigator(Navigator navigator)
        {
            Navigator = navigator;
        }

        /// <summary>
        /// Builds the inputs, then the commands whose can-execute reads them; only the first call
        /// does so.
        /// </summary>
        public void Init()
        {
            if (!IsNotInitialized)
            {
                return;
            }
            IsNotInitialized = false;
            InitializeInputs();
            InitializeCommands();
        }

        public virtual Task InitializeViewModel()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs <see cref="InitializeViewModel()"/>; with <paramref name="onlyOnce"/> only if this
        /// method has not run it before.
        /// </summary>
        public async Task InitializeViewModel(bool onlyOnce)
        {
            if (onlyOnce && _viewModelInitialized)
            {
                return;
            }
            _viewModelInitialized = true;
            await InitializeViewModel();
        }

        protected virtual void InitializeInputs()
        {
        }

        protected virtual void InitializeCommands()
        {
        }

        public virtual Task<bool> ShouldCloseAsync()
        {
            return Task.FromResult(true);
        }

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Shows the box through every view listening and, for an Ok box, runs its OkAction once
        /// the box is closed.
        /// </summary>
        protected async Task OnMessageBoxAsync(MessageBoxEventArgs e)
        {
            if (AsyncMessageBoxEventHandler != null)
            {
                foreach (var handler in AsyncMessageBoxEventHandler.GetInvocationList().Cast<Func<object, MessageBoxEventArgs, Task>>())
                {
                    await handler(this, e);
                }
            }
            if (e.MessageBoxType == MessageBoxTypes.Ok && e.OkAction != null)
            {
                await e.OkAction();
            }
        }

        protected Task ShowOkMessageBox(string message, string title = null, Func<Task> okAction = null,
            MessageBoxIconTypes icon = MessageBoxIconTypes.Information)
        {
            return OnMessageBoxAsync(new MessageBoxEventArgs
            {
                Message = message,
                Title = title,
                OkAction = okAction,
                MessageBoxIconType = icon,
                MessageBoxType = MessageBoxTypes.Ok
            });
        }

        /// <summary>
        /// Asks the view for a folder; null when the user cancelled or no view listens.
        /// </summary>
        protected async Task<string> OnPickFolderAsync()
        {
            return PickFolderAsync == null ? null : await PickFolderAsync(this, EventArgs.Empty);
        }

        protected Task OnNavigateBack()
        {
            return Navigator.NavigateBack();
        }

        protected Task NavTo(string pageKey, object args)
        {
            return Navigator.NavTo(pageKey, args);
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
