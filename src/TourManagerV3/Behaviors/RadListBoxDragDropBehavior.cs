/*
 * Attached behavior that wires Telerik drag-and-drop handlers onto a RadListBox. Setting IsEnabled
 * creates or reuses one behavior instance per list box, kept in a static dictionary, and
 * subscribes or unsubscribes its handlers. A drag out of the list packs the item under the
 * pointer, or the selected item, into a payload and removes it from ItemsSource once the drop
 * completes with an effect. A drop into the list accepts only tree view payloads whose first
 * dragged item has the list's element type, and appends that item to ItemsSource.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using TALVEVO.TourManagerV3.ViewModel;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.TreeView;
using Telerik.Windows.DragDrop;
using DragEventArgs = Telerik.Windows.DragDrop.DragEventArgs;
using GiveFeedbackEventArgs = Telerik.Windows.DragDrop.GiveFeedbackEventArgs;

namespace TALVEVO.TourManagerV3.Behaviors
{
    public class RadListBoxDragDropBehavior
    {
        private RadListBox _associatedObject;
        public RadListBox AssociatedObject
        {
            get { return _associatedObject; }
            set { _associatedObject = value; }
        }
        #region Windows
        /// <summary>
        /// Keeping one instance per list box means the same instance, with the same handler
        /// delegates, does both the subscribing and the later unsubscribing.
        /// </summary>
        private static Dictionary<RadListBox, RadListBoxDragDropBehavior> instances =
       new Dictionary<RadListBox, RadListBoxDragDropBehavior>();

        /// <summary>
        /// SetIsEnabled and this change callback call each other. The inner SetValue then stores an
        /// unchanged value, so WPF raises no second change and the loop stops after one extra pass.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached(
            "IsEnabled",
            typeof(bool),
            typeof(RadListBoxDragDropBehavior),
            new PropertyMetadata(OnIsEnabledPropertyChanged));

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            var behavior = GetAttachedBehavior(obj as RadListBox);
            behavior.AssociatedObject = obj as RadListBox;
            if (value)
            {
                behavior.Initialize();
            }
            else
            {
                behavior.CleanUp();
            }
            obj.SetValue(IsEnabledProperty, value);
        }

        public static void OnIsEnabledPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            SetIsEnabled(dependencyObject, (bool)e.NewValue);
        }

        private static RadListBoxDragDropBehavior GetAttachedBehavior(RadListBox listBox)
        {
            if (!instances.ContainsKey(listBox))
            {
                instances[listBox] = new RadListBoxDragDropBehavior();
                instances[listBox].AssociatedObject = listBox;
            }
            return instances[listBox];
        }
        #endregion
        #region Methods
        /// <summary>
        /// Unsubscribing first means repeated enabling, including the extra pass from the change
        /// callback, leaves each handler attached only once.
        /// </summary>
        protected virtual void Initialize()
        {
            UnsubscribeFromDragDropEvents();
            SubscribeToDragDropEvents();
        }

        protected virtual void CleanUp()
        {
            UnsubscribeFromDragDropEvents();
        }

        private void SubscribeToDragDropEvents()
        {
            DragDropManager.AddDragInitializeHandler(AssociatedObject, OnDragInitialize);
            DragDropManager.AddGiveFeedbackHandler(AssociatedObject, OnGiveFeedback);
            DragDropManager.AddDropHandler(AssociatedObject, OnDrop);
            DragDropManager.AddDragDropCompletedHandler(AssociatedObject, OnDragDropCompleted);
            DragDropManager.AddDragOverHandler(AssociatedObject, OnDragOver);
        }

        private void UnsubscribeFromDragDropEvents()
        {
            DragDropManager.RemoveDragInitializeHandler(AssociatedObject, OnDragInitialize);
            DragDropManager.RemoveGiveFeedbackHandler(AssociatedObject, OnGiveFeedback);
            DragDropManager.RemoveDropHandler(AssociatedObject, OnDrop);
            DragDropManager.RemoveDragDropCompletedHandler(AssociatedObject, OnDragDropCompleted);
            DragDropManager.RemoveDragOverHandler(AssociatedObject, OnDragOver);
        }

        private void OnDragInitialize(object sender, DragInitializeEventArgs e)
        {
            Console.WriteLine("RadListbox OnDragInit");
            var dropDetails = new DropIndicationDetails();

            // The drag may start on a child element inside an item, so the source is walked up to
            // its RadListBoxItem. If none is found, the list's selected item is dragged instead.
            var listBoxItem = e.OriginalSource as RadListBoxItem ?? (e.OriginalSource as FrameworkElement).ParentOfType<RadListBoxItem>();
            var dataContext = listBoxItem != null
                ? listBoxItem.DataContext
                : (sender as RadListBox).SelectedItem;

            dropDetails.CurrentDraggedItem = dataContext;
            
            // The payload holds the item under DraggedData, which OnDragDropCompleted reads back
            // to remove it, and the DropDetails that serve as the drag visual's content.
            var dragPayload = DragDropPayloadManager.GeneratePayload(null);
            dragPayload.SetData("DraggedData", dataContext);
            dragPayload.SetData("DropDetails", dropDetails);
            e.Data = dragPayload;

            // The visual's template comes from a DraggedItemTemplate resource looked up in the
            // list box's own Resources.
            e.DragVisual = new DragVisual()
            {
                Content = dropDetails,

                ContentTemplate = this.AssociatedObject.Resources["DraggedItemTemplate"] as DataTemplate,
            };

            // The point where the drag began inside the source becomes the visual's offset from
            // the cursor.
            e.DragVisualOffset = e.RelativeStartPoint;

            e.AllowedEffects = DragDropEffects.All;
        }

        private void OnGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            Console.WriteLine("RadListbox OnGiveFeedback");
            // Marking the event handled keeps the arrow cursor for the whole drag.
            e.SetCursor(System.Windows.Input.Cursors.Arrow);
            e.Handled = true;
        }

        private void OnDragDropCompleted(object sender, DragDropCompletedEventArgs e)
        {
            Console.WriteLine("RadListbox OnDragDropCompleted");
            // This is the same object that OnDragInitialize stored under the DraggedData key.
            var draggedItem = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData");
            //only if the drop won't be handled by the other control, remove the dragged item
            if (e.Effects != DragDropEffects.None)
            {
                ((sender as RadListBox).ItemsSource as IList).Remove(draggedItem);
            }
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            Console.WriteLine("RadListbox OnDrop");
            // Only tree view drag payloads are taken. Drags from other sources, including this
            // behavior's own DraggedData payloads, are ignored.
            var payload = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
            if (payload == null)
            {
                return;
            }

            // Only the first dragged item is added, even when several tree items are dragged.
            var item = payload.DraggedItems.FirstOrDefault();
            if (item == null)
            {
                return;
            }

            if (e.Effects != DragDropEffects.None)
            {
                (((sender as RadListBox).ItemsSource as IList)).Add(item);
            }

            // Marked handled so other Drop handlers along the route see the drop as processed.
            e.Handled = true;
        }

        private void OnDragOver(object sender, DragEventArgs e)
        {
            Console.WriteLine("RadListbox OnDragOver");
            var payload = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
            if (payload == null)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            var item = payload.DraggedItems.FirstOrDefault();
            // The element type comes from ItemsSource viewed as a queryable. For example, a
            // List<T> source gives T, and a dragged item of any other runtime type, including a
            // subclass, is refused.
            var type = ((this.AssociatedObject.ItemsSource as IList).AsQueryable()).ElementType;

            if (item.GetType() != type)
                e.Effects = DragDropEffects.None;
            else
            {

                (payload.DragVisual as TreeViewDragVisual).IsDropPossible = true;
                // Setting the Copy action and IsDropPossible updates the tree's drag visual to
                // show that the drop is allowed.
                payload.DropAction = DropAction.Copy;
                payload.UpdateDragVisual();
            }
            e.Handled = true;
        }
        #endregion
    }
}
