using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Norrelix.Mvvm.ViewModel
{
    /// <summary>
    /// A command for the view to bind to. Whether it can run is asked again whenever an input's
    /// value changes, since that is what its can-execute reads.
    /// </summary>
    public class VmCommand : ICommand
    {
        private static event EventHandler RequerySuggested;

        private readonly Func<object, Task> _execute;
        private readonly Func<bool> _canExecute;

        public VmCommand(string name, Func<Task> execute, Func<bool> canExecute = null)
            : this(name, parameter => execute(), canExecute)
        {
        }

        public VmCommand(string name, Action execute, Func<bool> canExecute = null)
            : this(name, parameter =>
            {
                execute();
                return Task.CompletedTask;
            }, canExecute)
        {
        }

        public VmCommand(string name, Func<object, Task> execute, Func<bool> canExecute = null)
        {
            Name = name;
            _execute = execute;
            _canExecute = canExecute;
        }

        public string Name { get; }

        public event EventHandler CanExecuteChanged
        {
            add { RequerySuggested += value; }
            remove { RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public async void Execute(object parameter)
        {
            await ExecuteAsync(parameter);
        }

        public Task ExecuteAsync(object parameter = null)
        {
            return _execute(parameter);
        }

        /// <summary>
        /// Tells every command's listeners to ask <see cref="CanExecute"/> again.
        /// </summary>
        public static void RaiseCanExecuteChanged()
        {
            RequerySuggested?.Invoke(null, EventArgs.Empty);
        }
    }
}
