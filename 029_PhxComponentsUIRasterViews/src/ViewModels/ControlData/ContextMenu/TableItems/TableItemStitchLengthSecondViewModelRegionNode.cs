/*
 * Resolves the stitch-length-second node view model for one region key and adds an indicator icon
 * resource name chosen from the table item's own key.
 */
using System.Linq;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.TableItems;

internal class TableItemStitchLengthSecondViewModelRegionNode(
    ITableItemStitchLengthSecondViewModel tableItemViewModel, Key16 regionKey)
    : TableItemViewModelRegionNodeBase<ITableItemStitchLengthSecondViewModel, ITableItemNodeStitchLengthSecondViewModel
    >(tableItemViewModel, regionKey)
{
    /// <summary>
    /// Only a table item key of 1 yields the icon name; any other key gives an empty string.
    /// </summary>
    public string IndicatorIconResource => TableItemViewModel.Key.Key == 1 ? "NeedleActionTuck" : string.Empty;

    public override ITableItemNodeStitchLengthSecondViewModel MainNodeViewModel =>
        ((ITableItemStitchLengthSecondViewModel)TableItemViewModel).MainNodeViewModel;

    /// <summary>
    /// Falls back to the main node when no node's pattern key matches the region key.
    /// </summary>
    public override ITableItemNodeStitchLengthSecondViewModel RegionNodeViewModel =>
        ((ITableItemStitchLengthSecondViewModel)TableItemViewModel).NodeCollection.FirstOrDefault(d => d.SinglePatternKey.Key == RegionNodeKey.Key) ??
        ((ITableItemStitchLengthSecondViewModel)TableItemViewModel).MainNodeViewModel;
}
