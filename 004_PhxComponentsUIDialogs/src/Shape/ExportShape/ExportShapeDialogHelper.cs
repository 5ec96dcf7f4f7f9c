/*
 * Sets the checked state of many checkable items at once and reduces their states to one
 * three-state value, where null means a mixed selection.
 */
using Phx.Components.UI.Dialogs.Shape.ImportShape;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.UI.Dialogs.Shape.ExportShape
{
    public static class ExportShapeDialogHelper
    {
        public static void CheckAllItems(IEnumerable<ICheckable> items, bool? isChecked)
        {
            if (isChecked.HasValue)
            {
                foreach (var item in items)
                {
                    item.IsChecked = isChecked;
                }
            }
            else
            {
                // With no target value, each item's state flips instead, and items whose state is
                // null stay null.
                foreach (var item in items)
                {
                    item.IsChecked = item.IsChecked == null ? null : !item.IsChecked;
                }
            }
        }
        public static bool? CheckIfAllAreSelected(IList<ICheckable> items)
        {
            // A null list counts as nothing selected.
            if (items == null)
                return false;

            var atLeastOneNotSelected = items.Any(item => item.IsChecked == false);
            var atLeastOneSelected = items.Any(item => item.IsChecked.HasValue && item.IsChecked.Value);
            if (atLeastOneSelected && atLeastOneNotSelected)
                return null;
            if (!atLeastOneSelected && atLeastOneNotSelected)
                return false;

            // An empty list, or one whose items are all null, also reaches this line and counts as
            // fully selected.
            return true;
        }
    }
}
