// Stand-in for Telerik's WPF list and tree controls (no registry serves Telerik's WPF controls):
// plain WPF ListBox and TreeView with the members TourManager calls.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Telerik.Windows.Controls.TreeView;
using Telerik.Windows.DragDrop;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
    public class RadListBox : ListBox
    {
        /// <summary>
        /// Scrolls the item at this index into view.
        /// </summary>
        public void ScrollIntoView(int index)
        {
            if (index >= 0 && index < Items.Count)
            {
                ScrollIntoView(Items[index]);
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadListBoxItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadListBoxItem;
        }
    }

    public class RadListBoxItem : ListBoxItem
    {
    }

    /// <summary>
    /// A TreeView whose items can be dragged out when <see cref="IsDragDropEnabled"/> is set: the
    /// payload carries <see cref="TreeViewDragDropOptions"/> under its key, and a completed move
    /// removes the item from the collection it came from.
    /// </summary>
    public class RadTreeView : System.Windows.Controls.TreeView
    {
        public static readonly DependencyProperty IsDragDropEnabledProperty = DependencyProperty.Register(
            "IsDragDropEnabled", typeof(bool), typeof(RadTreeView), new PropertyMetadata(false, OnIsDragDropEnabledChanged));

        public bool IsDragDropEnabled
        {
            get { return (bool)GetValue(IsDragDropEnabledProperty); }
            set { SetValue(IsDragDropEnabledProperty, value); }
        }

        private static void OnIsDragDropEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tree = (RadTreeView)d;
            DragDropManager.RemoveDragInitializeHandler(tree, tree.OnDragInitialize);
            DragDropManager.RemoveDragDropCompletedHandler(tree, tree.OnDragDropCompleted);
            if ((bool)e.NewValue)
            {
                DragDropManager.AddDragInitializeHandler(tree, tree.OnDragInitialize);
                DragDropManager.AddDragDropCompletedHandler(tree, tree.OnDragDropCompleted);
            }
        }

        private void OnDragInitialize(object sender, DragInitializeEventArgs e)
        {
            var container = e.OriginalSource as RadTreeViewItem ?? (e.OriginalSource as DependencyObject)?.ParentOfType<RadTreeViewItem>();
            if (container == null)
            {
                return;
            }
            var options = new TreeViewDragDropOptions
            {
                DraggedItems = new[] { container.Item },
                DragVisual = new TreeViewDragVisual(),
                DropAction = DropAction.Move,
                Source = ItemsControlFromItemContainer(container)
            };
            var payload = DragDropPayloadManager.GeneratePayload(null);
            payload.SetData(TreeViewDragDropOptions.Key, options);
            e.Data = payload;
            e.DragVisual = options.DragVisual;
            e.AllowedEffects = DragDropEffects.All;
        }

        private void OnDragDropCompleted(object sender, DragDropCompletedEventArgs e)
        {
            var options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
            if (options == null || e.Effects != DragDropEffects.Move || options.DropAction != DropAction.Move)
            {
                return;
            }
            var source = options.Source?.ItemsSource as IList ?? options.Source?.Items;
            foreach (var item in options.DraggedItems.ToList())
            {
                source?.Remove(item);
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadTreeViewItem;
        }
    }

    public class RadTreeViewItem : TreeViewItem
    {
        /// <summary>
        /// The depth in the tree: 0 for the items at the root.
        /// </summary>
        public int Level
        {
            get
            {
                var level = 0;
                for (var parent = this.ParentOfType<RadTreeViewItem>(); parent != null; parent = parent.ParentOfType<RadTreeViewItem>())
                {
                    level++;
                }
                return level;
            }
        }

        /// <summary>
        /// The data item this container shows.
        /// </summary>
        public object Item
        {
            get
            {
                var owner = ItemsControlFromItemContainer(this);
                var item = owner?.ItemContainerGenerator.ItemFromContainer(this);
                return item == null || item == DependencyProperty.UnsetValue ? this : item;
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadTreeViewItem;
        }
    }

    public enum TextSearchMode
    {
        StartsWith,
        Contains
    }

    /// <summary>
    /// Decides which items match the text typed into a searchable list.
    /// </summary>
    public class FilteringBehavior
    {
        /// <summary>
        /// The items whose text (the property named by textSearchPath, else ToString) matches the
        /// search text without regard to case, less the escaped items; all items for a blank text.
        /// </summary>
        public virtual IEnumerable<object> FindMatchingItems(string searchText, IList items, IEnumerable<object> escapedItems,
            string textSearchPath, TextSearchMode textSearchMode)
        {
            var all = items.Cast<object>();
            if (string.IsNullOrWhiteSpace(searchText))
            {
                return all;
            }
            var lower = searchText.ToLowerInvariant();
            return all.Where(item =>
            {
                var value = string.IsNullOrEmpty(textSearchPath) ? item : item?.GetType().GetProperty(textSearchPath)?.GetValue(item);
                var text = (value?.ToString() ?? string.Empty).ToLowerInvariant();
                return textSearchMode == TextSearchMode.Contains ? text.Contains(lower) : text.StartsWith(lower);
            }).Where(item => !escapedItems.Contains(item));
        }
    }

    public enum DropPosition
    {
        Before,
        Inside,
        After
    }

    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

namespace Telerik.Windows.Controls.TreeView
{
    public enum DropAction
    {
        None,
        Move,
        Copy
    }

    public class TreeViewDragVisual : ContentControl
    {
        public bool IsDropPossible { get; set; }
    }

    /// <summary>
    /// What a drag out of a <see cref="RadTreeView"/> carries, stored in the payload under
    /// <see cref="Key"/>.
    /// </summary>
    public class TreeViewDragDropOptions
    {
        public const string Key = "TreeViewDragDropOptions";

        public IEnumerable<object> DraggedItems { get; set; }

        public object DragVisual { get; set; }

        public DropAction DropAction { get; set; }

        internal ItemsControl Source { get; set; }

        /// <summary>
        /// Shows on the drag visual whether the drop is possible and what it will do.
        /// </summary>
        public void UpdateDragVisual()
        {
            if (DragVisual is TreeViewDragVisual visual)
            {
                visual.Content = visual.IsDropPossible ? DropAction.ToString() : null;
            }
        }
    }
}
