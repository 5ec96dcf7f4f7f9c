namespace KnitExplorer.MainWindow.View.ToolWindow.TemplateSelectors
{
    using System.Windows;
    using System.Windows.Controls;

    using KnitExplorer.RepositoryProviderViewModels.Items;

    using Phx.Components.Data;

    /// <summary>
    /// Interaktionslogik für ElementTemplateSelector.
    /// </summary>
    internal class QuickInfoTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Gets or sets the folder quick info template.
        /// </summary>
        /// <value>The folder quick info template.</value>
        public DataTemplate DirectoryQuickInfoTemplate { get; set; }

        /// <summary>
        /// Gets or sets the link folder quick info template.
        /// </summary>
        /// <value>The link folder quick info template.</value>
        public DataTemplate DirectoryLinkQuickInfoTemplate { get; set; }

        /// <summary>
        /// Gets or sets the item quick info template.
        /// </summary>
        /// <value>The item quick info template.</value>
        public DataTemplate LinkQuickInfoTemplate { get; set; }

        /// <summary>
        /// Gets or sets the recent material quick info template.
        /// </summary>
        /// <value>The recent material quick info template.</value>
        public DataTemplate KnittingElementQuickInfoTemplate { get; set; }

        /// <summary>
        /// Gets or sets the pattern element quick info template.
        /// </summary>
        /// <value>The pattern element quick info template.</value>
        public DataTemplate PatternElementQuickInfoTemplate { get; set; }

        /// <summary>
        /// Gets or sets the layout quick info template.
        /// </summary>
        /// <value>The layout quick info template.</value>
        public DataTemplate ColorArrangeElementQuickInfoTemplate { get; set; }

        /// <summary>
        /// Gets or sets the layout quick info template.
        /// </summary>
        /// <value>The layout quick info template.</value>
        public DataTemplate KnittingArrangeElementQuickInfoTemplate { get; set; }

        /// <summary>
        /// Gets or sets the layout quick info template.
        /// </summary>
        /// <value>The layout quick info template.</value>
        public DataTemplate MachineQuickInfoTemplate { get; set; }

        /// <summary>
        /// Gets or sets the layout quick info template.
        /// </summary>
        /// <value>The layout quick info template.</value>
        public DataTemplate LineShapeQuickInfoTemplate { get; set; }

        /// <summary>
        /// Gets or sets the layout quick info template.
        /// </summary>
        /// <value>The layout quick info template.</value>
        public DataTemplate GradingShapeQuickInfoTemplate { get; set; }

        /// <summary>
        /// Gets or sets the layout quick info template.
        /// </summary>
        /// <value>The layout quick info template.</value>
        public DataTemplate NeedleActionQuickInfoTemplate { get; set; }

        /// <summary>
        /// Gets or sets the symbol quick info template.
        /// </summary>
        /// <value>The symbol quick info template.</value>
        public DataTemplate YarnTypeQuickInfoTemplate { get; set; }

        /// <summary>
        /// Gets or sets the recent material quick info template.
        /// </summary>
        /// <value>The recent material quick info template.</value>
        public DataTemplate YarnTextureQuickInfoTemplate { get; set; }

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
            // Only repository item view models get a quick info template; any other item gets
            // null.
            if (item is RepositoryItemBaseViewModel itemVm)
            {
                switch (itemVm.RepositoryItemType)
                {
                    case RepositoryItemType.Directory:
                        return this.DirectoryQuickInfoTemplate;
                    case RepositoryItemType.Link:
                        // The cast assumes every item with the Link type is a
                        // RepositoryLinkViewModel; any other class with that type throws here.
                        return ((RepositoryLinkViewModel)itemVm).IsFolderLink ? this.DirectoryLinkQuickInfoTemplate : this.LinkQuickInfoTemplate;
                    case RepositoryItemType.KnittingElement:
                        return this.KnittingElementQuickInfoTemplate;
                    case RepositoryItemType.PatternElement:
                        return this.PatternElementQuickInfoTemplate;
                    case RepositoryItemType.NeedleAction:
                        return this.NeedleActionQuickInfoTemplate;
                    case RepositoryItemType.YarnType:
                        return this.YarnTypeQuickInfoTemplate;
                    case RepositoryItemType.YarnTexture:
                        return this.YarnTextureQuickInfoTemplate;
                    case RepositoryItemType.ColorArrangement:
                        return this.ColorArrangeElementQuickInfoTemplate;
                    case RepositoryItemType.ModuleArrangement:
                        return this.KnittingArrangeElementQuickInfoTemplate;
                    case RepositoryItemType.Machine:
                        return this.MachineQuickInfoTemplate;
                    // The line shape and grading shape cases return their dedicated templates.
                    case RepositoryItemType.LineShape:
                        return this.LineShapeQuickInfoTemplate;
                    case RepositoryItemType.GradingShape:
                        return this.GradingShapeQuickInfoTemplate;
                }
            }

            // Types not listed in the switch get null, so an item type without a case here has no
            // quick info.
            return null;
        }
    }
}
