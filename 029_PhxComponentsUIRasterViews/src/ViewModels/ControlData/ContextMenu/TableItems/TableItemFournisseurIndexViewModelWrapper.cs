using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurIndexRef;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.TableItems
{
    /// <summary>
    /// Wrapper class to have direct access to main pattern and region database element.
    /// </summary>
    internal class TableItemFournisseurIndexViewModelWrapper(ITableItemFournisseurIndexViewModel tableItemViewModel)
    {
        /// <summary>
        /// Holds the view model only. Unlike the region nodes, it has no region key.
        /// </summary>
        public ITableItemFournisseurIndexViewModel TableItemFournisseurIndexViewModel { get; } = tableItemViewModel;
    }
}
