/*
 * Resolves, for a racking-correction table item and one region key, which node view model a
 * context menu shows, falling back to the item's main node when the region has none. Two extra
 * flags hold visibility state for additional front/rear and left/right data.
 */
using System.Linq;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.TableItems;

internal class TableItemRackingCorrectionViewModelRegionNode(
    ITableItemRackingCorrectionViewModel tableItemViewModel, Key16 regionKey)
    : TableItemViewModelRegionNodeBase<ITableItemRackingCorrectionViewModel, ITableItemNodeRackingCorrectionViewModel>(
        tableItemViewModel, regionKey)
{
    /// <summary>
    /// Plain auto-properties, so setting them raises no property-changed notification.
    /// </summary>
    public bool IsAdditionalFrontRearVisible { get; set; }
    public bool IsAdditionalLeftRightVisible { get; set; }

    public override ITableItemNodeRackingCorrectionViewModel MainNodeViewModel =>
        ((ITableItemRackingCorrectionViewModel)TableItemViewModel).MainNodeViewModel;

    public override ITableItemNodeRackingCorrectionViewModel RegionNodeViewModel =>
        ((ITableItemRackingCorrectionViewModel)TableItemViewModel).NodeCollection.FirstOrDefault(d => d.SinglePatternKey.Key == RegionNodeKey.Key) ??
        ((ITableItemRackingCorrectionViewModel)TableItemViewModel).MainNodeViewModel;
}
