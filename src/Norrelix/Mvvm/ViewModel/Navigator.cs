using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Norrelix.Mvvm.ViewModel
{
    public class NavigateEventArgs : EventArgs
    {
        /// <summary>
        /// A modal page opens as a dialog over the pages already open.
        /// </summary>
        public bool IsModal { get; set; }

        public string Url { get; set; }
    }

    /// <summary>
    /// Knows the pages by key and opens them; the platform shows them.
    /// </summary>
    public abstract class Navigator
    {
        private readonly Dictionary<string, Tuple<Type, Type>> _pages = new Dictionary<string, Tuple<Type, Type>>();

        private bool _firstPageOpened;

        public void RegisterPage(string key, Type viewModelType, Type viewType)
        {
            _pages[key] = Tuple.Create(viewModelType, viewType);
        }

        /// <summary>
        /// Creates the page's view model with the args and hands it to <see cref="SwitchPage"/>.
        /// The first page opened is the main page and opens modeless; every later page is a
        /// dialog over it.
        /// </summary>
        public Task NavTo(string pageKey, object args)
        {
            var page = _pages[pageKey];
            var viewModel = (VmBase)Activator.CreateInstance(page.Item1, args);
            var navigateEventArgs = new NavigateEventArgs { IsModal = _firstPageOpened };
            _firstPageOpened = true;
            return SwitchPage(viewModel, page.Item2, navigateEventArgs, true);
        }

        public abstract Task SwitchPage(VmBase vm, Type viewType, NavigateEventArgs args, bool isNewViewModel = false);

        public abstract Task NavigateToUrl(NavigateEventArgs navArgs);

        public abstract Task NavigateBack(NavigateEventArgs navArgs = null);
    }
}
