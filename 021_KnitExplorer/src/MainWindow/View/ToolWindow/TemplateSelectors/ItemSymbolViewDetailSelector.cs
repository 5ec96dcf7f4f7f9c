namespace KnitExplorer.MainWindow.View.ToolWindow.TemplateSelectors
{
    using System.Windows;
    using System.Windows.Controls;

    using KnitExplorer.RepositoryProviderViewModels.Items;

    using Phx.Components.Data;

    /// <summary>
    /// Interaktionslogik für ElementTemplateSelector.
    /// </summary>
    public class ItemSymbolViewDetailSelector : DataTemplateSelector
    {
        /// <summary>
        /// Gets or sets the folder item template.
        /// </summary>
        /// <value>The folder item template.</value>
        public DataTemplate DirectoryItemTemplate { get; set; }

        /// <summary>
        /// Gets or sets the link folder item template.
        /// </summary>
        /// <value>The folder item template.</value>
        public DataTemplate DirectoryLinkItemTemplate { get; set; }

        /// <summary>
        /// Gets or sets the link item template.
        /// </summary>
        /// <value>The link item template.</value>
        public DataTemplate LinkItemTemplate { get; set; }

        /// <summary>
        /// Gets or sets the recent material item template.
        /// </summary>
        /// <value>The recent material item template.</value>
        public DataTemplate KnittingElementItemTemplate { get; set; }

        /// <summary>
        /// Gets or sets the pattern element item template.
        /// </summary>
        /// <value>The pattern element item template.</value>
        public DataTemplate PatternElementItemTemplate { get; set; }

        /// <summary>
        /// Gets or sets the layout item template.
        /// </summary>
        /// <value>The layout item template.</value>
        public DataTemplate ColorArrangeElementItemTemplate { get; set; }

        /// <summary>
        /// Gets or sets the layout item template.
        /// </summary>
        /// <value>The layout item template.</value>
        public DataTemplate KnittingArrangeElementItemTemplate { get; set; }

        /// <summary>
        /// Gets or sets the layout item template.
        /// </summary>
        /// <value>The layout item template.</value>
        public DataTemplate NeedleActionItemTemplate { get; set; }

        /// <summary>
        /// Gets or sets the symbol item template.
        /// </summary>
        /// <value>The symbol item template.</value>
        public DataTemplate YarnTypeItemTemplate { get; set; }

        /// <summary>
        /// Gets or sets the recent material item template.
        /// </summary>
        /// <value>The recent material item template.</value>
        public DataTemplate YarnTextureItemTemplate { get; set; }

        /// <summary>
        /// Gets or sets the layout item template.
        /// </summary>
        /// <value>The layout item template.</value>
        public DataTemplate MachineItemTemplate { get; set; }

        /// <summary>
        /// Gets or sets the layout item template.
        /// </summary>
        /// <value>The layout item template.</value>
        public DataTemplate LineShapeItemTemplate { get; set; }

        /// <summary>
        /// Gets or sets the layout item template.
        /// </summary>
        /// <value>The layout item template.</value>
        public DataTemplate GradingShapeItemTemplate { get; set; }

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
            // Only repository item view models get a template; any other item gets null, and WPF
            // then shows it with its default presentation.
            if (item is RepositoryItemBaseViewModel itemVm)
            {
                switch (itemVm.RepositoryItemType)
                {
                    case RepositoryItemType.Directory:
                        return this.DirectoryItemTemplate;
                    case RepositoryItemType.Link:
                        // The cast assumes every item with the Link type is a
                        // RepositoryLinkViewModel; any other class with that type throws here.
                        return ((RepositoryLinkViewModel)itemVm).IsFolderLink ? this.DirectoryLinkItemTemplate : this.LinkItemTemplate;
                    case RepositoryItemType.KnittingElement:
                        // There is no fallback here: an unset template returns null for that item
                        // type.
                        return this.KnittingElementItemTemplate;
                    case RepositoryItemType.PatternElement:
                        return this.PatternElementItemTemplate;
                    case RepositoryItemType.NeedleAction:
                        return this.NeedleActionItemTemplate;
                    case RepositoryItemType.ColorArrangement:
                        return this.ColorArrangeElementItemTemplate;
                    case RepositoryItemType.ModuleArrangement:
                        return this.KnittingArrangeElementItemTemplate;
                    case RepositoryItemType.YarnType:
                        return this.YarnTypeItemTemplate;
                    case RepositoryItemType.YarnTexture:
                        return this.YarnTextureItemTemplate;
                    case RepositoryItemType.Machine:
                        return this.MachineItemTemplate;
                    case RepositoryItemType.LineShape:
                        return this.LineShapeItemTemplate;
                    case RepositoryItemType.GradingShape:
                        return this.GradingShapeItemTemplate;
                }
            }

            // Types not listed in the switch get null as well, so adding a new item type needs a
            // new case and template here.
            return null;
        }
    }
}
