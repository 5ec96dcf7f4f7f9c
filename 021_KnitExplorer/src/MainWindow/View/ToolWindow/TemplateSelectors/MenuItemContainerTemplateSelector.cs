namespace KnitExplorer.MainWindow.View.ToolWindow.TemplateSelectors
{
    using System.Windows;
    using System.Windows.Controls;

    using static KnitExplorer.MainWindow.ViewModel.Helpers.KnitExplorerCommands;

    /// <summary>
    /// Interaktionslogik für ElementTemplateSelector.
    /// </summary>
    public class MenuItemContainerTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Gets or sets the separator template.
        /// </summary>
        /// <value>The separator template.</value>
        public DataTemplate SeparatorTemplate { get; set; }

        /// <summary>
        /// Gets or sets the boolean toggle menu item template.
        /// </summary>
        /// <value>The boolean toggle menu item template.</value>
        public DataTemplate BooleanToggleMenuItemTemplate { get; set; }

        /// <summary>
        /// Gets or sets the data template.
        /// </summary>
        /// <value>The data template.</value>
        public DataTemplate MenuItemTemplate { get; set; }

        /// <summary>
        /// When overridden in a derived class, returns a <see cref="T:System.Windows.DataTemplate" /> based on custom logic.
        /// </summary>
        /// <param name="item">The data object for which to select the template.</param>
        /// <param name="container">The data-bound object.</param>
        /// <returns>
        /// A <see cref="T:System.Windows.DataTemplate" /> or null. The default value is null.
        /// </returns>
        public override DataTemplate? SelectTemplate(object item, DependencyObject container)
        {
            // A null entry in the menu source stands for a separator, so a menu list marks
            // separators by adding null items.
            if (item is null)
            {
                return this.SeparatorTemplate;
            }
            else if (item is ToggleActionRibbonCommand)
            {
                return this.BooleanToggleMenuItemTemplate;
            }

            // Every non-null item that is not a toggle command, of any type, gets the plain menu
            // item template.
            return this.MenuItemTemplate;
        }
    }
}
