using System;

namespace Norrelix.Mvvm.ViewModel.Helpers
{
    /// <summary>
    /// Holds the filter and default extension for a file picker.
    /// </summary>
    public class PickFileAsyncEventArgs : EventArgs
    {
        public string Filter { get; set; }

        public string DefaultExtension { get; set; }
    }
}
