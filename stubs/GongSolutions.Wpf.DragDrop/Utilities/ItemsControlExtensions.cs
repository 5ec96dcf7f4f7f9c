// Stand-in for GongSolutions.Wpf.DragDrop.Utilities.ItemsControlExtensions: finds the item of an
// items control under a visual element (used by the drag source and drop target wiring).
using System.Windows;
using System.Windows.Controls;

namespace GongSolutions.Wpf.DragDrop.Utilities
{
    public static class ItemsControlExtensions
    {
        /// <summary>The item whose container holds <paramref name="element"/>, with its index; null and -1 if none.</summary>
        public static object GetItemAt(this ItemsControl itemsControl, DependencyObject element, out int index)
        {
            var container = element == null ? null : ItemsControl.ContainerFromElement(itemsControl, element);
            if (container == null)
            {
                index = -1;
                return null;
            }
            index = itemsControl.ItemContainerGenerator.IndexFromContainer(container);
            return itemsControl.ItemContainerGenerator.ItemFromContainer(container);
        }
    }
}
