/*
 * Resolves, for a reclaiming table item and one region key, the node view model to show, with the
 * base class supplying the key, change notification and the region test.
 */
using System.Linq;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ReclaimingRef;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.TableItems;

internal class TableItemReclaimingViewModelRegionNode(
    ITableItemReclaimingViewModel tableItemViewModel, Key16 regionKey)
    : TableItemViewModelRegionNodeBase<ITableItemReclaimingViewModel, ITableItemNodeReclaimingViewModel>(
        tableItemViewModel, regionKey)
{
    public override ITableItemNodeReclaimingViewModel MainNodeViewModel =>
        ((ITableItemReclaimingViewModel)TableItemViewModel).MainNodeViewModel;

    /// <summary>
    /// The search runs on every read: the first node whose pattern key matches the region key wins,
    /// otherwise the main node is returned, which makes HasRegionNode false.
    /// </summary>
    public override ITableItemNodeReclaimingViewModel RegionNodeViewModel =>
        ((ITableItemReclaimingViewModel)TableItemViewModel).NodeCollection.FirstOrDefault(d => d.SinglePatternKey.Key == RegionNodeKey.Key) ??
        ((ITableItemReclaimingViewModel)TableItemViewModel).MainNodeViewModel;
}
