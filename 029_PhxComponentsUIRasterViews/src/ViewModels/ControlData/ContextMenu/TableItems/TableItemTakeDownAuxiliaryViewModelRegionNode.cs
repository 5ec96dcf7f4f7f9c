/*
 * Resolves the take-down-auxiliary node view model for one region key, returning the first node
 * whose pattern key matches or, when none does, the table item's main node.
 */
using System.Linq;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.TableItems;

internal class TableItemTakeDownAuxiliaryViewModelRegionNode(
    ITableItemTakeDownAuxiliaryViewModel tableItemViewModel, Key16 regionKey)
    : TableItemViewModelRegionNodeBase<ITableItemTakeDownAuxiliaryViewModel, ITableItemNodeTakeDownAuxiliaryViewModel>(
        tableItemViewModel, regionKey)
{
    public override ITableItemNodeTakeDownAuxiliaryViewModel MainNodeViewModel =>
        ((ITableItemTakeDownAuxiliaryViewModel)TableItemViewModel).MainNodeViewModel;

    /// <summary>
    /// Nothing is cached; the node collection is searched again on every read.
    /// </summary>
    public override ITableItemNodeTakeDownAuxiliaryViewModel RegionNodeViewModel =>
        ((ITableItemTakeDownAuxiliaryViewModel)TableItemViewModel).NodeCollection.FirstOrDefault(d => d.SinglePatternKey.Key == RegionNodeKey.Key) ??
        ((ITableItemTakeDownAuxiliaryViewModel)TableItemViewModel).MainNodeViewModel;
}
