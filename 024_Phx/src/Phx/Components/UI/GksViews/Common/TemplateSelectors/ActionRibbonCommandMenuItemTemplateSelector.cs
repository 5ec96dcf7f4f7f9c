using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.BasicControls.ActionCommands;

namespace Phx.Components.UI.GksViews.Common.TemplateSelectors
{
    /// <summary>
    /// Used to to identify between a menu item and a simple seperator
    /// </summary>
    public class ActionRibbonCommandMenuItemTemplateSelector : DataTemplateSelector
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

        /// <inheritdoc />
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A null entry stands for a separator. Any non-null item, of whatever type, gets
            // MenuItemTemplate.
            return item == null
                ? SeperatorTemplate
                : MenuItemTemplate;
        }
    }
}
