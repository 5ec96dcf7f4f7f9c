/*
 * Picks the WPF DataTemplate for a context-menu item from the item's runtime view-model type.
 * Separators and table headers each get their own template. Repository items are further split by
 * their IsTableKind and IsOversizedMenuItem flags. Every other non-null item falls back to the
 * base item template.
 */
namespace Phx.Components.UI.RasterViews.Common.Selectors
{
    using System.Windows;
    using System.Windows.Controls;
    using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;

    public class MenuItemBaseTypeTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ContextMenuSeparatorDataTemplate { get; set; }

        public DataTemplate ContextMenuBaseItemDataTemplate { get; set; }

        public DataTemplate ContextMenuTableRepositoryItemDataTemplate { get; set; }

        public DataTemplate ContextMenuTableHeaderDataTemplate { get; set; }

        public DataTemplate ContextMenuOversizedItemDataTemplate { get; set; }

        public DataTemplate MenuItemFournisseurAdditionalCALDataTemplate { get; set; }

        /// <summary>
        /// The checks run in order, and the first match wins.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A null item returns null rather than the base template, so WPF applies no template
            // from this selector.
            if (item == null)
            {
                return null;
            }

            switch (item)
            {
                case ContextMenuItemSeparatorViewModel:
                    return this.ContextMenuSeparatorDataTemplate;

                case ContextMenuTableHeaderItemViewModel:
                    return this.ContextMenuTableHeaderDataTemplate;

                // IsTableKind is tested before IsOversizedMenuItem. A repository item with both
                // flags set gets the table template.
                case ContextMenuRepositoryItemViewModel repositoryItemModel:
                {
                    if (repositoryItemModel.IsTableKind)
                    {
                        return this.ContextMenuTableRepositoryItemDataTemplate;
                    }

                    if (repositoryItemModel.IsOversizedMenuItem)
                    {
                        return this.ContextMenuOversizedItemDataTemplate;
                    }

                    // A repository item with neither flag set leaves the switch and gets the base
                    // template below.
                    break;
                }
            }

            // Reached by any unmatched type and by plain repository items. If the matching
            // property was never assigned, the result is null.
            return this.ContextMenuBaseItemDataTemplate;
        }
    }
}
