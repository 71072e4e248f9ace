/*
 * Attached properties that run an ICommand when a Control is double-clicked. Setting Command from
 * null to a value hooks the control's MouseDoubleClick event, and setting it back to null unhooks
 * it. The shared static handler then reads Command and CommandParameter from the clicked control
 * and runs the command if CanExecute allows it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Telerik.Windows.DragDrop;

namespace TALVEVO.TourManagerV3.Behaviors
{
    public class MouseDoubleClick
    {
        #region Properties

        /// <summary>
        /// Changes go to CommandChanged, which adds or removes the handler. Replacing one non-null
        /// command with another leaves the existing subscription as it is, so the handler is never
        /// attached twice.
        /// </summary>
        public static DependencyProperty CommandProperty = 
            DependencyProperty.RegisterAttached(
                "Command", 
                typeof(ICommand), 
                typeof(MouseDoubleClick), 
                new UIPropertyMetadata(CommandChanged));

        /// <summary>
        /// Read at click time, so the parameter can change after the command is set without
        /// re-subscribing.
        /// </summary>
        public static DependencyProperty CommandParameterProperty =
            DependencyProperty.RegisterAttached(
                "CommandParameter",
                typeof(object),
                typeof(MouseDoubleClick),
                new UIPropertyMetadata(null));

        #endregion

        #region Public methods

        public static void SetCommand(DependencyObject target, ICommand value)
        {
            target.SetValue(CommandProperty, value);
        }

        public static void SetCommandParameter(DependencyObject target, object value)
        {
            target.SetValue(CommandParameterProperty, value);
        }

        public static object GetCommandParameter(DependencyObject target)
        {
            return target.GetValue(CommandParameterProperty);
        }

        #endregion

        #region Callbacks

        private static void CommandChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var element = target as Control;
            // Targets that are not Controls are ignored, because only Control exposes
            // MouseDoubleClick.
            if (element == null) return;

            if ((e.NewValue != null) && (e.OldValue == null))
            {
                element.MouseDoubleClick += OnMouseDoubleClick;
            }
            else if ((e.NewValue == null) && (e.OldValue != null))
            {
                element.MouseDoubleClick -= OnMouseDoubleClick;
            }
        }

        private static void OnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            var element = sender as Control;
            if (element == null) return;
            // The command is looked up on each click rather than captured at subscription, so a
            // replaced command takes effect on the next double-click.
            var command = (ICommand)element.GetValue(CommandProperty);
            var commandParameter = element.GetValue(CommandParameterProperty);
            if (command.CanExecute(commandParameter))
            {
                command.Execute(commandParameter);
            }
        }

        #endregion
    }
}
