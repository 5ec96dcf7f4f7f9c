#region Using

using System.Windows;
using System.Windows.Controls;

#endregion

namespace Phx.Components.UI.RasterViews.Common.Selectors
{
    /// <summary>
    ///     Selector für Seperator
    /// </summary>
    public class RibbonMenuItemContainerTemplateSelector : DataTemplateSelector
    {
        /// <inheritdoc />
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A null item stands for a separator entry; every non-null item becomes a menu item.
            if (item == null)
            {
                return SeperatorTemplate;
            }

            return MenuItemTemplate;
        }

        /// <summary>
        ///     Template für Separator
        /// </summary>
        public DataTemplate SeperatorTemplate { get; set; }


        /// <summary>
        ///     Template für MenuItem
        /// </summary>
        public DataTemplate MenuItemTemplate { get; set; }
    }
}
