/*
 * Adds take-down main data to a table item wrapper: the region node and resource keys for texts
 * chosen by belt action and take-down visibility. The region node is found in the node collection
 * by the region key, with the main node as fallback. Both resource key properties are worked out
 * again on each read.
 */
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Derived;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;

// ReSharper disable once CheckNamespace
namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Derived
{
  internal class TableItemTakeDownMainViewModelEx : TableItemViewModelEx<ITableItemTakeDownMainViewModel, ITableItemNodeTakeDownMainViewModel>
  {
    public TableItemTakeDownMainViewModelEx(ITableItemTakeDownMainViewModel tableItemViewModel, Key16 regionKey, UiTakeDownDataVisibility takeDownDataVisibility) : 
      base(tableItemViewModel, regionKey)
    {
      this.TakeDownDataVisibility = takeDownDataVisibility;
    }

    #region ITableItemViewModelEx Memebers

    /// <summary>
    /// Maps the region node's nullable belt action to a resource key; null or an unlisted action
    /// gives an empty string.
    /// </summary>
    public string BeltActionResourceString
    {
      get
      {
        var beltAction = this.RegionNodeViewModel.BeltAction;
        if (beltAction.HasValue)
        {
          switch (beltAction.GetValueOrDefault())
          {
            case BeltActionType.Wb:
              return "TakeDownMain_BeltActionType_Wb";
            case BeltActionType.WbRelieve:
              return "TakeDownMain_BeltActionType_WbRelieve";
            case BeltActionType.WbOpen:
              return "TakeDownMain_BeltActionType_WbOpen";
          }
        }

        return string.Empty;
      }
    }
    public override ITableItemNodeTakeDownMainViewModel MainNodeViewModel
    {
      get { return this.SpecificTableItemViewModel.MainNodeViewModel; }
    }      
    /// <summary>
    /// Runs a linear search for the node whose SinglePatternKey.Key equals RegionKey.Key; the first
    /// match wins. With no match, the main node is returned, so the base class's HasRegionNode then
    /// reads false.
    /// </summary>
    public override ITableItemNodeTakeDownMainViewModel RegionNodeViewModel
    {
      get
      {
        var viewModel = 
          this.SpecificTableItemViewModel.NodeCollection.FirstOrDefault(d => d.SinglePatternKey.Key == this.RegionKey.Key);

        return viewModel ?? this.SpecificTableItemViewModel.MainNodeViewModel;
      }
    }

    /// <summary>
    /// Set once in the constructor; it is read-only afterwards.
    /// </summary>
    public UiTakeDownDataVisibility TakeDownDataVisibility { get; }

    /// <summary>
    /// All maps to the undefined key, RollerTakeDown and BeltTakeDown to their own keys, and any
    /// other value to an empty string.
    /// </summary>
    public string WazTypeIndicatorTextResource
    {
      get
      {
        switch (this.TakeDownDataVisibility)
        {
          case UiTakeDownDataVisibility.All:

            return "SymbolView_ContexMenuTooltip_WazTypeUndefined";

          case UiTakeDownDataVisibility.RollerTakeDown:

            return "SymbolView_ContexMenuTooltip_WazTypeWMF";

          case UiTakeDownDataVisibility.BeltTakeDown:

            return "SymbolView_ContexMenuTooltip_WazTypeWBF";
          default:
            return string.Empty;
        }
      }
    }
    #endregion // ITableItemTakeDownMainViewModelEx Memebers
  }
}
