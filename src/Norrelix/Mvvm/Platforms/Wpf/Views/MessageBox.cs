/*
 * Shows WPF message boxes for the MessageBoxEventArgs that view models raise, each owned by the
 * navigator's top window. Show blocks until the box is closed. ShowAsync queues the same box on
 * the calling thread's dispatcher and awaits it. For YesNo, both pass whether Yes was pressed to
 * YesNoAction. The extension method maps the icon type to a MessageBoxImage.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Norrelix.Mvvm.ViewModel;
using Norrelix.Mvvm.ViewModel.Helpers;

namespace Norrelix.Mvvm.Platforms.Wpf.Views
{
    public static class MessageBox
    {
        /// <summary>
        /// Casts the navigator to WpfNavigator and peeks its window stack, so this throws if the
        /// navigator is another type or no window is open.
        /// </summary>
        public static Window GetTopWindow()
        {
            return ((WpfNavigator)Ioc.Instance.GetNavigator()).TopWindow();
        }

        public static void Show(MessageBoxEventArgs args)
        {
            // The null title is replaced on the args object itself, so the caller sees the empty
            // string afterwards.
            if (args.Title == null)
            {
                args.Title = string.Empty;
            }

            var topWindow = GetTopWindow();

            switch (args.MessageBoxType)
            {
                case MessageBoxTypes.Ok:
                    System.Windows.MessageBox.Show(topWindow, args.Message, args.Title, MessageBoxButton.OK, args.MessageBoxIconType.ConvertToMessageBoxImage());
                    break;
                case MessageBoxTypes.YesNo:
                    var result = System.Windows.MessageBox.Show(topWindow, args.Message, args.Title, MessageBoxButton.YesNo, args.MessageBoxIconType.ConvertToMessageBoxImage());
                    // Runs only after the dialog is closed, with true for Yes and false for No or
                    // a dismissed box.
                    args.YesNoAction.Invoke(result == MessageBoxResult.Yes);
                    break;
                default:
                    // Only Ok and YesNo are handled; any other type reaches this throw.
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        public static async Task ShowAsync(MessageBoxEventArgs args)
        {
            if (args.Title == null)
            {
                args.Title = string.Empty;
            }

            var topWindow = GetTopWindow();

            switch (args.MessageBoxType)
            {
                case MessageBoxTypes.Ok:
                    // CurrentDispatcher belongs to the calling thread, so the box is queued there
                    // rather than shown at once.
                    await Dispatcher.CurrentDispatcher.InvokeAsync(() => System.Windows.MessageBox.Show(topWindow, args.Message, 
                        args.Title, MessageBoxButton.OK, args.MessageBoxIconType.ConvertToMessageBoxImage()));
                    break;
                case MessageBoxTypes.YesNo:
                    await Dispatcher.CurrentDispatcher.InvokeAsync(() =>
                        {
                            var result = System.Windows.MessageBox.Show(topWindow, args.Message, args.Title, MessageBoxButton.YesNo,
                                                                        args.MessageBoxIconType.ConvertToMessageBoxImage());

                            args.YesNoAction.Invoke(result == MessageBoxResult.Yes); 
                        
                        });
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        ///     Convert MessageBoxIconTypes to MessageBoxImage
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static MessageBoxImage ConvertToMessageBoxImage(this MessageBoxIconTypes type)
        {
            switch (type)
            {
                case MessageBoxIconTypes.Stop:
                    return MessageBoxImage.Hand;
                case MessageBoxIconTypes.Information:
                    return MessageBoxImage.Asterisk;
                case MessageBoxIconTypes.Warning:
                    return MessageBoxImage.Exclamation;
            }
            // Any icon type not matched above falls through to no image.
            return MessageBoxImage.None;
        }
    }
}
