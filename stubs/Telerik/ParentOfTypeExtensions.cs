// Stand-in for Telerik's ParentOfType<T> extension (no registry serves Telerik's WPF controls).
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public static class ParentOfTypeExtensions
    {
        /// <summary>
        /// The nearest ancestor of type T in the visual tree (the logical tree where an element has
        /// no visual parent), not counting the element itself; null if there is none.
        /// </summary>
        public static T ParentOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            var parent = GetParent(element);
            while (parent != null && !(parent is T))
            {
                parent = GetParent(parent);
            }
            return (T)parent;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            return (element is Visual ? VisualTreeHelper.GetParent(element) : null) ?? LogicalTreeHelper.GetParent(element);
        }
    }
}
