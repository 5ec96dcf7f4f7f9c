/*
 * Registers an attached nullable ListSortDirection that any DependencyObject can carry, with a
 * null default and the static Get/Set pair that XAML bindings use.
 */
using System.Windows;
using System.ComponentModel;

namespace KnitExplorer.MainWindow.View.ToolWindow.Common.Attached
{
    public static class KexGridViewProperties
    {
        public static readonly DependencyProperty SortDirectionProperty = 
            DependencyProperty.RegisterAttached("SortDirection", typeof(ListSortDirection?),
            typeof(KexGridViewProperties), new FrameworkPropertyMetadata(null));

        public static ListSortDirection? GetSortDirection(DependencyObject dp)
        {
            // Unboxes the stored value; null means no direction was set.
            return (ListSortDirection?)dp.GetValue(SortDirectionProperty);
        }

        public static void SetSortDirection(DependencyObject dp, ListSortDirection? value)
        {
            dp.SetValue(SortDirectionProperty, value);
        }
    }
}
