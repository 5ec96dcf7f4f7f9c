namespace KnitExplorer.MainWindow.View.ToolWindow.TemplateSelectors
{
    using System.Windows;
    using System.Windows.Controls;

    using KnitExplorer.RepositoryProviderViewModels.Items;

    using Phx.Components.Data;

    /// <summary>
    /// Interaktionslogik für ElementTemplateSelector.
    /// </summary>
    public class NavigationTreeItemTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Gets or sets the folder node template.
        /// </summary>
        /// <value>The folder node template.</value>
        public DataTemplate DirectoryNodeTemplate { get; set; }

        /// <summary>
        /// Gets or sets the link node template.
        /// </summary>
        /// <value>The link node template.</value>
        public DataTemplate LinkNodeTemplate { get; set; }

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
            // The tree has templates only for directories and links; every other item type gets
            // null and so is shown with WPF's default presentation.
            if (item is RepositoryItemBaseViewModel itemVm)
            {
                switch (itemVm.RepositoryItemType)
                {
                    case RepositoryItemType.Directory:
                        return this.DirectoryNodeTemplate;
                    case RepositoryItemType.Link:
                        // All links share one node template here, with no split between folder
                        // links and other links as in the other selectors.
                        return this.LinkNodeTemplate;
                }
            }
            return null;
        }
    }
}
