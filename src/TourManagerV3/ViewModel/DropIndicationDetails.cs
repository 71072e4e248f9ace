/*
 * Tracks the state of a drag-and-drop indication: the item being dragged, the item under the
 * pointer, where the drop lands relative to it, and an index. Three of the four properties raise
 * PropertyChanged only when the stored value actually changes. DropIndex is a plain field-backed
 * property that raises nothing, so bindings on it do not refresh by themselves.
 */
using Telerik.Windows.Controls;

namespace TALVEVO.TourManagerV3.ViewModel
{
    public class DropIndicationDetails : ViewModelBase
    {
        object currentDraggedItem;
        object currentDraggedOverItem;
        int dropIndex;

        DropPosition currentDropPosition;

        public object CurrentDraggedOverItem
        {
            get
            {
                return this.currentDraggedOverItem;
            }
            set
            {
                // Compares by reference for object values, so assigning a different but equal
                // instance still raises a notification.
                if (this.currentDraggedOverItem != value)
                {
                    this.currentDraggedOverItem = value;
                    this.OnPropertyChanged("CurrentDraggedOverItem");
                }
            }
        }

        /// <summary>
        /// Raises no PropertyChanged, unlike the other properties; readers must fetch it explicitly
        /// after it is set.
        /// </summary>
        public int DropIndex
        {
            get { return this.dropIndex; }
            set { this.dropIndex = value; }
        }

        public DropPosition CurrentDropPosition
        {
            get
            {
                return this.currentDropPosition;
            }
            set
            {
                if (this.currentDropPosition != value)
                {
                    this.currentDropPosition = value;
                    this.OnPropertyChanged("CurrentDropPosition");
                }
            }
        }

        public object CurrentDraggedItem
        {
            get
            {
                return this.currentDraggedItem;
            }
            set
            {
                if (this.currentDraggedItem != value)
                {
                    this.currentDraggedItem = value;
                    this.OnPropertyChanged("CurrentDraggedItem");
                }
            }
        }
    }
}
