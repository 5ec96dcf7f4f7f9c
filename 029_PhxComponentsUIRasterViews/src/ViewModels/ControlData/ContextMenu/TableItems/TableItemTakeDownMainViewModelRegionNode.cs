/*
 * Resolves the take-down-main node view model for one region key and turns two values into
 * resource keys for the context menu. One is the belt action of the shown node; the other is the
 * take-down data visibility fixed at construction. An unlisted value in either mapping gives an
 * empty string.
 */
using System.Linq;
using Phx.Components.Data;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.TableItems;

internal class TableItemTakeDownMainViewModelRegionNode(
    ITableItemTakeDownMainViewModel tableItemViewModel, Key16 regionKey,
    UiTakeDownDataVisibility takeDownDataVisibility)
    : TableItemViewModelRegionNodeBase<ITableItemTakeDownMainViewModel, ITableItemNodeTakeDownMainViewModel>(
        tableItemViewModel, regionKey)
{
    public string BeltActionResourceString
    {
        get
        {
            // Reads the region node, or the main node when the region has none, so the belt text
            // follows RegionNodeKey changes; any belt action not listed below yields an empty
            // string.
            switch (RegionNodeViewModel.BeltAction)
            {
                case Data.PatternData.Tables.BeltActionType.Wb:
                    return "TakeDownMain_BeltActionType_Wb";
                case Data.PatternData.Tables.BeltActionType.WbRelieve:
                    return "TakeDownMain_BeltActionType_WbRelieve";
                case Data.PatternData.Tables.BeltActionType.WbOpen:
                    return "TakeDownMain_BeltActionType_WbOpen";
                default:
                    return string.Empty;
            }
        }
    }

    public override ITableItemNodeTakeDownMainViewModel MainNodeViewModel =>
        ((ITableItemTakeDownMainViewModel)TableItemViewModel).MainNodeViewModel;

    public override ITableItemNodeTakeDownMainViewModel RegionNodeViewModel =>
        ((ITableItemTakeDownMainViewModel)TableItemViewModel).NodeCollection.FirstOrDefault(d => d.SinglePatternKey.Key == RegionNodeKey.Key) ??
        ((ITableItemTakeDownMainViewModel)TableItemViewModel).MainNodeViewModel;

    /// <summary>
    /// Set once from the constructor argument and never changed, so WazTypeIndicatorTextResource
    /// stays the same for the object's lifetime.
    /// </summary>
    public UiTakeDownDataVisibility TakeDownDataVisibility { get; } = takeDownDataVisibility;

    public string WazTypeIndicatorTextResource
    {
        get
        {
            switch (TakeDownDataVisibility)
            {
                // All maps to the undefined-type text rather than to the roller or belt text;
                // values outside these three cases drop through to the empty string below.
                case UiTakeDownDataVisibility.All:
                    return "SymbolView_ContexMenuTooltip_WazTypeUndefined";
                case UiTakeDownDataVisibility.RollerTakeDown:
                    return "SymbolView_ContexMenuTooltip_WazTypeWMF";
                case UiTakeDownDataVisibility.BeltTakeDown:
                    return "SymbolView_ContexMenuTooltip_WazTypeWBF";
            }

            return string.Empty;
        }
    }
}
