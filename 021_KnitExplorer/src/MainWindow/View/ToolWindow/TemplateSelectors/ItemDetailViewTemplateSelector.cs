namespace KnitExplorer.MainWindow.View.ToolWindow.TemplateSelectors
{
    using System.Windows;
    using System.Windows.Controls;

    using KnitExplorer.RepositoryProviderViewModels.Items;

    using Phx.Components.Data;

    /// <summary>
    /// Interaktionslogik für ElementTemplateSelector.
    /// </summary>
    public class ItemDetailViewTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Gets or sets the folder header template.
        /// </summary>
        /// <value>The folder header template.</value>
        public DataTemplate DirectoryCellTemplate { get; set; }

        /// <summary>
        /// Gets or sets the link header template.
        /// </summary>
        /// <value>The link header template.</value>
        public DataTemplate DirectoryLinkCellTemplate { get; set; }

        /// <summary>
        /// Gets or sets the link header template.
        /// </summary>
        /// <value>The link header template.</value>
        public DataTemplate LinkCellTemplate { get; set; }

        /// <summary>
        /// Gets or sets the recent material header template.
        /// </summary>
        /// <value>The recent material header template.</value>
        public DataTemplate KnittingElementCellTemplate { get; set; }

        /// <summary>
        /// Gets or sets the recent material header template.
        /// </summary>
        /// <value>The recent material header template.</value>
        public DataTemplate PatternElementCellTemplate { get; set; }

        /// <summary>
        /// Gets or sets the layout header template.
        /// </summary>
        /// <value>The layout header template.</value>
        public DataTemplate ColorArrangeElementCellTemplate { get; set; }

        /// <summary>
        /// Gets or sets the layout header template.
        /// </summary>
        /// <value>The layout header template.</value>
        public DataTemplate KnittingArrangeElementCellTemplate { get; set; }

        /// <summary>
        /// Gets or sets the layout header template.
        /// </summary>
        /// <value>The layout header template.</value>
        public DataTemplate MachineCellTemplate { get; set; }

        /// <summary>
        /// Gets or sets the layout header template.
        /// </summary>
        /// <value>The layout header template.</value>
        public DataTemplate LineShapeCellTemplate { get; set; }

        /// <summary>
        /// Gets or sets the layout header template.
        /// </summary>
        /// <value>The layout header template.</value>
        public DataTemplate GradingShapeCellTemplate { get; set; }

        /// <summary>
        /// Gets or sets the layout header template.
        /// </summary>
        /// <value>The layout header template.</value>
        public DataTemplate NeedleActionCellTemplate { get; set; }

        /// <summary>
        /// Gets or sets the symbol header template.
        /// </summary>
        /// <value>The symbol header template.</value>
        public DataTemplate EmptyDetailCellTemplate { get; set; }

        /// <summary>
        /// Gets or sets the recent material header template.
        /// </summary>
        /// <value>The recent material header template.</value>
        public DataTemplate YarnTypeCellTemplate { get; set; }

        /// <summary>
        /// Gets or sets the recent material header template.
        /// </summary>
        /// <value>The recent material header template.</value>
        public DataTemplate YarnTextureCellTemplate { get; set; }

        /// <summary>
        /// When overridden in a derived class, returns a <see cref="T:System.Windows.DataTemplate"/> based on custom logic.
        /// </summary>
        /// <param name="item">The data object for which to select the template.</param>
        /// <param name="container">The data-bound object.</param>
        /// <returns>
        /// A <see cref="T:System.Windows.DataTemplate"/> or null. The default value is null.
        /// </returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Anything that is not a repository item view model falls through to the empty detail
            // template, so the detail pane is never left without a template as long as that
            // template is set.
            if (item is RepositoryItemBaseViewModel itemVm)
            {
                switch (itemVm.RepositoryItemType)
                {
                    case RepositoryItemType.Directory:
                        // Every case falls back to the empty detail template when its own template
                        // is not set, unlike the list and quick info selectors, which return null.
                        return this.DirectoryCellTemplate ?? EmptyDetailCellTemplate;
                    case RepositoryItemType.Link:
                        // The cast assumes every item with the Link type is a
                        // RepositoryLinkViewModel; any other class with that type throws here.
                        var temp1 = ((RepositoryLinkViewModel)itemVm).IsFolderLink ? this.DirectoryLinkCellTemplate : this.LinkCellTemplate;
                        // Either link template may be unset, so the fallback is applied after the
                        // folder-link choice has been made.
                        if (temp1 is null)
                        {
                            temp1 = EmptyDetailCellTemplate;
                        }
                        return temp1;
                    case RepositoryItemType.KnittingElement:
                        return this.KnittingElementCellTemplate ?? EmptyDetailCellTemplate;
                    case RepositoryItemType.PatternElement:
                        return this.PatternElementCellTemplate ?? EmptyDetailCellTemplate;
                    case RepositoryItemType.NeedleAction:
                        return this.NeedleActionCellTemplate ?? EmptyDetailCellTemplate;
                    case RepositoryItemType.ColorArrangement:
                        return this.ColorArrangeElementCellTemplate ?? EmptyDetailCellTemplate;
                    case RepositoryItemType.YarnType:
                        return this.YarnTypeCellTemplate ?? EmptyDetailCellTemplate;
                    case RepositoryItemType.YarnTexture:
                        return this.YarnTextureCellTemplate ?? EmptyDetailCellTemplate;
                    case RepositoryItemType.ModuleArrangement:
                        return this.KnittingArrangeElementCellTemplate ?? EmptyDetailCellTemplate;
                    case RepositoryItemType.Machine:
                        return this.MachineCellTemplate ?? EmptyDetailCellTemplate;
                    case RepositoryItemType.LineShape:
                        return this.LineShapeCellTemplate ?? EmptyDetailCellTemplate;
                    case RepositoryItemType.GradingShape:
                        return this.GradingShapeCellTemplate ?? EmptyDetailCellTemplate;
                }
            }

            // Types not listed above, and non-view-model items, both end up with the empty detail
            // template.
            return this.EmptyDetailCellTemplate;
        }
    }
}
