// Stand-in for Telerik's drag and drop manager (no registry serves Telerik's WPF controls): raises
// drag-initialize, drag-over, give-feedback, drop and drag-drop-completed from WPF's own DragDrop.
// The drag visual is handed on but not drawn; WPF's cursors show the effect.
using System;
using System.Windows;
using System.Windows.Input;

namespace Telerik.Windows.DragDrop
{
    public delegate void DragInitializeEventHandler(object sender, DragInitializeEventArgs e);

    public delegate void GiveFeedbackEventHandler(object sender, GiveFeedbackEventArgs e);

    public delegate void DragEventHandler(object sender, DragEventArgs e);

    public delegate void DragDropCompletedEventHandler(object sender, DragDropCompletedEventArgs e);

    public class DragInitializeEventArgs : RoutedEventArgs
    {
        internal DragInitializeEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        /// <summary>
        /// The payload; the drag starts only if a handler sets it.
        /// </summary>
        public object Data { get; set; }

        public object DragVisual { get; set; }

        public Point DragVisualOffset { get; set; }

        /// <summary>
        /// Where the mouse went down, relative to the element the handler was added to.
        /// </summary>
        public Point RelativeStartPoint { get; internal set; }

        public DragDropEffects AllowedEffects { get; set; }
    }

    public class GiveFeedbackEventArgs : RoutedEventArgs
    {
        internal GiveFeedbackEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        public DragDropEffects Effects { get; internal set; }

        internal Cursor Cursor { get; private set; }

        public void SetCursor(Cursor cursor)
        {
            Cursor = cursor;
        }
    }

    public class DragEventArgs : RoutedEventArgs
    {
        internal DragEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        public object Data { get; internal set; }

        public DragDropEffects Effects { get; set; }
    }

    public class DragDropCompletedEventArgs : RoutedEventArgs
    {
        internal DragDropCompletedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        public object Data { get; internal set; }

        public DragDropEffects Effects { get; internal set; }
    }

    public class DragVisual : System.Windows.Controls.ContentControl
    {
    }

    public static class DragDropPayloadManager
    {
        public static IDataObject GeneratePayload(object dataConverter)
        {
            // The data converter is ignored in this stub, which returns a plain WPF DataObject,
            // unlike Telerik, whose payload uses the converter to offer the data in further
            // formats.
            return new DataObject();
        }

        /// <summary>
        /// The payload's data in this format, or null where the payload holds none.
        /// </summary>
        public static object GetDataFromObject(object data, string format)
        {
            var dataObject = data as IDataObject;
            return dataObject != null && dataObject.GetDataPresent(format) ? dataObject.GetData(format) : null;
        }
    }

    public static class DragDropManager
    {
        private static readonly RoutedEvent DragInitializeEvent = Register<DragInitializeEventHandler>("DragInitialize");
        private static readonly RoutedEvent GiveFeedbackEvent = Register<GiveFeedbackEventHandler>("GiveFeedback");
        private static readonly RoutedEvent DragOverEvent = Register<DragEventHandler>("DragOver");
        private static readonly RoutedEvent DropEvent = Register<DragEventHandler>("Drop");
        private static readonly RoutedEvent DragDropCompletedEvent = Register<DragDropCompletedEventHandler>("DragDropCompleted");

        private static readonly DependencyProperty IsSourceHookedProperty = DependencyProperty.RegisterAttached(
            "IsSourceHooked", typeof(bool), typeof(DragDropManager));
        private static readonly DependencyProperty IsTargetHookedProperty = DependencyProperty.RegisterAttached(
            "IsTargetHooked", typeof(bool), typeof(DragDropManager));
        private static readonly DependencyProperty StartPointProperty = DependencyProperty.RegisterAttached(
            "StartPoint", typeof(Point?), typeof(DragDropManager));

        private static RoutedEvent Register<THandler>(string name)
        {
            return EventManager.RegisterRoutedEvent(name, RoutingStrategy.Bubble, typeof(THandler), typeof(DragDropManager));
        }

        public static void AddDragInitializeHandler(DependencyObject element, DragInitializeEventHandler handler)
        {
            HookSource((UIElement)element);
            ((UIElement)element).AddHandler(DragInitializeEvent, handler);
        }

        public static void RemoveDragInitializeHandler(DependencyObject element, DragInitializeEventHandler handler)
        {
            ((UIElement)element).RemoveHandler(DragInitializeEvent, handler);
        }

        public static void AddGiveFeedbackHandler(DependencyObject element, GiveFeedbackEventHandler handler)
        {
            ((UIElement)element).AddHandler(GiveFeedbackEvent, handler);
        }

        public static void RemoveGiveFeedbackHandler(DependencyObject element, GiveFeedbackEventHandler handler)
        {
            ((UIElement)element).RemoveHandler(GiveFeedbackEvent, handler);
        }

        public static void AddDragOverHandler(DependencyObject element, DragEventHandler handler)
        {
            HookTarget((UIElement)element);
            ((UIElement)element).AddHandler(DragOverEvent, handler);
        }

        public static void RemoveDragOverHandler(DependencyObject element, DragEventHandler handler)
        {
            ((UIElement)element).RemoveHandler(DragOverEvent, handler);
        }

        public static void AddDropHandler(DependencyObject element, DragEventHandler handler)
        {
            HookTarget((UIElement)element);
            ((UIElement)element).AddHandler(DropEvent, handler);
        }

        public static void RemoveDropHandler(DependencyObject element, DragEventHandler handler)
        {
            ((UIElement)element).RemoveHandler(DropEvent, handler);
        }

        public static void AddDragDropCompletedHandler(DependencyObject element, DragDropCompletedEventHandler handler)
        {
            ((UIElement)element).AddHandler(DragDropCompletedEvent, handler);
        }

        public static void RemoveDragDropCompletedHandler(DependencyObject element, DragDropCompletedEventHandler handler)
        {
            ((UIElement)element).RemoveHandler(DragDropCompletedEvent, handler);
        }

        /// <summary>
        /// A drag starts when the mouse moves far enough with the left button down: the element
        /// under the mouse raises DragInitialize and, if a handler gave it a payload, WPF carries
        /// it to the target; the source then hears DragDropCompleted with the effect.
        /// </summary>
        private static void HookSource(UIElement source)
        {
            if ((bool)source.GetValue(IsSourceHookedProperty))
            {
                return;
            }
            source.SetValue(IsSourceHookedProperty, true);
            source.PreviewMouseLeftButtonDown += (s, e) => source.SetValue(StartPointProperty, e.GetPosition(source));
            source.PreviewMouseLeftButtonUp += (s, e) => source.ClearValue(StartPointProperty);
            source.PreviewMouseMove += (s, e) =>
            {
                var start = (Point?)source.GetValue(StartPointProperty);
                if (start == null || e.LeftButton != MouseButtonState.Pressed)
                {
                    return;
                }
                var moved = e.GetPosition(source) - start.Value;
                if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance &&
                    Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                {
                    return;
                }
                source.ClearValue(StartPointProperty);
                StartDrag(source, e.OriginalSource as UIElement ?? source, start.Value);
            };
            source.GiveFeedback += (s, e) =>
            {
                var args = new GiveFeedbackEventArgs(GiveFeedbackEvent, e.OriginalSource) { Effects = e.Effects };
                source.RaiseEvent(args);
                if (args.Cursor != null)
                {
                    Mouse.SetCursor(args.Cursor);
                    e.UseDefaultCursors = false;
                    e.Handled = true;
                }
            };
        }

        private static void StartDrag(UIElement source, UIElement originalSource, Point start)
        {
            var initialize = new DragInitializeEventArgs(DragInitializeEvent, originalSource) { RelativeStartPoint = start };
            originalSource.RaiseEvent(initialize);
            if (initialize.Data == null)
            {
                return;
            }
            var effects = System.Windows.DragDrop.DoDragDrop(source, initialize.Data, initialize.AllowedEffects);
            source.RaiseEvent(new DragDropCompletedEventArgs(DragDropCompletedEvent, source) { Data = initialize.Data, Effects = effects });
        }

        private static void HookTarget(UIElement target)
        {
            if ((bool)target.GetValue(IsTargetHookedProperty))
            {
                return;
            }
            target.SetValue(IsTargetHookedProperty, true);
            target.AllowDrop = true;
            target.DragOver += (s, e) => Forward(DragOverEvent, e);
            target.Drop += (s, e) => Forward(DropEvent, e);
        }

        private static void Forward(RoutedEvent routedEvent, System.Windows.DragEventArgs e)
        {
            if (e.Handled)
            {
                return;
            }
            var args = new DragEventArgs(routedEvent, e.OriginalSource) { Data = e.Data, Effects = e.AllowedEffects };
            (e.OriginalSource as UIElement ?? (UIElement)e.Source).RaiseEvent(args);
            e.Effects = args.Effects;
            e.Handled = true;
        }
    }
}
