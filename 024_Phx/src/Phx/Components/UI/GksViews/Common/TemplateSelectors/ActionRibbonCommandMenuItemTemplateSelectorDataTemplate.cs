using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.BasicControls.ActionCommands;

namespace Phx.Components.UI.GksViews.Common.TemplateSelectors
{
    /// <summary>
    /// A helper class which will be used by <see cref="ActionRibbonCommandMenuItemTemplateSelector"/>
    /// </summary>
    public class ActiproMenuItemStructureHelper
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="menuItem"></param>
        public ActiproMenuItemStructureHelper(ActionRibbonCommand menuItem)
        {
            MainItem = menuItem;
            // SubItems must not be null when the selector runs, since SelectTemplate calls Any()
            // on it.
            SubItems = new List<ActiproMenuItemStructureHelper>();
        }

        /// <summary>
        /// Gets the main item of the menu item structure
        /// </summary>
        /// <returns>Gets the main item</returns>
        public ActionRibbonCommand MainItem { get; private set; }

        /// <summary>
        /// Gets or sets the sub items of the root item, that is the heler class instance
        /// </summary>
        /// <returns>Gets a collection of sub items or sets a collection of sub items</returns>
        public IList<ActiproMenuItemStructureHelper> SubItems { get; set; }
    }

    /// <summary>
    /// Used to to identify between a menu item structure which containes only a seperator line
    /// </summary>
    public class ActiproMenuItemStructureTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Gets or sets the template for a <see cref="ActionRibbonCommand"/>
        /// </summary>
        /// <returns>Gets a datatemplate or sets a datatemplate</returns>
        public DataTemplate MenuItemTemplate { get; set; }

        /// <summary>
        /// Gets or sets the template for a seperator
        /// </summary>
        /// <returns>Gets a datatemplate or sets a datatemplate</returns>
        public DataTemplate SeperatorTemplate { get; set; }

        /// <summary>
        /// Gets or sets the template for the sub items
        /// </summary>
        /// <returns></returns>
        public DataTemplate SubItemsTemplate { get; set; }

        /// <inheritdoc />
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var temp = item as ActiproMenuItemStructureHelper;

            // Items that are not helpers, including null, get MenuItemTemplate.
            // ActionRibbonCommandMenuItemTemplateSelector instead maps null to a separator.
            if (temp == null)
                return MenuItemTemplate;

            // A helper without MainItem is a separator even if it has sub items, because this
            // check comes first.
            if (temp.MainItem == null)
                return SeperatorTemplate;

            // A helper with a command and at least one sub item is shown as a sub-menu.
            return temp.SubItems.Any()
                ? SubItemsTemplate
                : MenuItemTemplate;
        }
    }
}
