using System;
using System.Threading.Tasks;

namespace Norrelix.Mvvm.ViewModel
{
    public enum MessageBoxTypes
    {
        Ok,
        YesNo
    }

    public enum MessageBoxIconTypes
    {
        Stop,
        Information,
        Warning,
        Error
    }

    public class MessageBoxEventArgs : EventArgs
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public MessageBoxTypes MessageBoxType { get; set; }

        public MessageBoxIconTypes MessageBoxIconType { get; set; }

        /// <summary>
        /// Gets the answer of a YesNo box: true for Yes.
        /// </summary>
        public Action<bool> YesNoAction { get; set; }

        /// <summary>
        /// Runs after an Ok box was closed.
        /// </summary>
        public Func<Task> OkAction { get; set; }
    }
}
