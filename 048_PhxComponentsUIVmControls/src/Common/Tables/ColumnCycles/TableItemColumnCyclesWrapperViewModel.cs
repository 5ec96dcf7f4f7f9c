/*
 * Represents one row of the column-cycle table. The row is either a main item or a single-pattern
 * item tied to a region node, chosen by the constructor used. Edits to cycle type and counter name
 * are mapped onto the underlying ItemViewModel, and drag and drop rules are applied. Listing
 * items, the highest sort index, adding or removing single-pattern items and reordering are all
 * forwarded to the parent TableColumnCycleControlViewModel, so ParentViewModel must be set first,
 * by a constructor or SetParent. ItemChanged is subscribed in InitItemViewModel and removed in
 * Cleanup; in between, item property changes are turned into property-change notifications for the
 * bound view.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Help;
using Phx.Components.Data.PatternData.HelpPictures;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.WorkPlans;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.VmControls.Common.HelpPictures.HelpPictureManagement;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Common.Tables.Cycles;
using Phx.Components.UI.VmControls.Common.WorkPlanTables.WorkPlanTablesManagement.MasterManagement;
using Phx.Components.UI.VmControls.Language.Services.TranslationLanguageService;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColumnCycleRef;
using Phx.Components.ViewModelFactory.Special;
using Phx.Components.ViewModelFactory.StaticRepositories.ColumnCycleBehaviorType;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Common.Tables.ColumnCycles
{
  public class TableItemColumnCyclesWrapperViewModel : 
    TableItemBaseWrapperViewModel<ITableItemRefColumnCycle, ITableItemColumnCycleViewModel, ITableItemRefNodeColumnCycle, ITableItemNodeColumnCycleViewModel>
  {
    #region Properties
    /// <summary>
    /// A tooltip appears only for DirectValue items; every other type gets an empty string.
    /// </summary>
    public string IndexToolTip => ItemViewModel.ItemType == TableItemColumnCycleType.DirectValue
      ? Translation["Table_DirectValue"].ToString()
      : string.Empty;

    /// <summary>
    /// Switching to a direct value is allowed only from CycleSwitch, and not while the item is used
    /// in a Sintral function.
    /// </summary>
    public override bool CanChangeToDirectValue => ItemViewModel.ItemType == TableItemColumnCycleType.CycleSwitch &&
                                          !ItemViewModel.IsUsedInSintralFunction;

    public override bool CanChangeToIndexValue => ItemViewModel.ItemType == TableItemColumnCycleType.DirectValue;
    /// <summary>
    /// Only main items can be dragged. Under the AllItems or PatternItemsOnly filter, firmware
    /// items are refused. Otherwise only CycleSwitch items pass, so a firmware CycleSwitch item can
    /// still be dragged under any other filter.
    /// </summary>
    public override bool CanDrag
    {
      get
      {
        if (IsMainItem)
        {
          if (ParentViewModel.ActiveTableFilter == TableFilter.AllItems || ParentViewModel.ActiveTableFilter == TableFilter.PatternItemsOnly)
          {
            if (ItemViewModel.IsFirmware)
            {
              return false;
            }
          }
          return false /* other version: ItemViewModel.ItemType == TableItemColumnCycleType.ReferenceValue */ || ItemViewModel.ItemType == TableItemColumnCycleType.CycleSwitch;
        }
        return false;
      }
    }

    /// <summary>
    /// Only main items accept drops; CanDropItem then checks what is being dropped.
    /// </summary>
    public override bool CanDrop
    {
      get
      {
        if (IsMainItem)
        {
          return true;
        }
        return false;
      }
    }

    /// <summary>
    /// Display and storage values differ: stored "#140" is shown as "=^=".
    /// </summary>
    public string CounterName
    {
      get => ItemViewModel.CounterName == "#140" ? "=^=" : ItemViewModel.CounterName;
      set
      {
        if (CounterName != value)
        {
          // The translated comment-gauge text is stored as "#137" rather than as the text itself.
          if (value == Translation["CreateSintral_String_CommentGauge"].ToString())
          {
            ItemViewModel.CounterName = "#137";
            return;
          }

          // This reverses the getter's mapping, so "=^=" is stored back as "#140". Any other text
          // is stored unchanged.
          if (value == "=^=")
          {
            ItemViewModel.CounterName = "#140";
            return;
          }

          ItemViewModel.CounterName = value;
        }
      }
    }

    public IEnumerable<IColumnCycleBehaviorTypeItemViewModel> CycleBehaviorTypeItems
    {
      get
      {
        // yield return TableColumnCycleControlViewModel.CycleBehaviorTypeViewModel.Items.First(itm => itm.Value == ColumnCycleBehaviorType.Cycle); (other version)
        // yield return TableColumnCycleControlViewModel.CycleBehaviorTypeViewModel.Items.First(itm => itm.Value == ColumnCycleBehaviorType.CycleRepeat); (other version)
        // yield return TableColumnCycleControlViewModel.CycleBehaviorTypeViewModel.Items.First(itm => itm.Value == ColumnCycleBehaviorType.CycleCutter); (other version)
        yield break;
      }
    }


    /// <summary>
    /// After a real change, the parent is told so it can update this row's global status; setting
    /// the same value does nothing.
    /// </summary>
    public override bool IsInGlobalStatus
    {
      get => base.IsInGlobalStatus;
      set
      {
        if (IsInGlobalStatus != value)
        {
          base.IsInGlobalStatus = value;
          ParentViewModel.SetItemToGlobalStatus(this);
        }
      }
    }

    public int MaxRangeMaximum => ValueRanges.Table_Cycle_Max_MaxValue;

    /// <summary>
    /// Every cycle behaviour takes the default branch, so the lower bound of the maximum is always
    /// Table_Cycle_Max_MinValue.
    /// </summary>
    public int MaxRangeMinimum
    {
      get
      {
        switch (ItemViewModel.CycleBehavior)
        {
          // Other version (column cycle behaviours this version does not have):
          // case ColumnCycleBehaviorType.Cycle:
          //   return 0;
          // case ColumnCycleBehaviorType.CycleCutter:
          //   return 0;
          // case ColumnCycleBehaviorType.CycleRepeat:
          //   return ValueRanges.Table_Cycle_Max_MinValue;
          default:
            return ValueRanges.Table_Cycle_Max_MinValue;
        }
      }
    }
    public int MinRangeMaximum => ValueRanges.Table_Cycle_Max_MaxValue;
    
    /// <summary>
    /// As with MaxRangeMinimum, every behaviour returns Table_Cycle_Min_MinValue.
    /// </summary>
    public int MinRangeMinimum
    {
      get
      {
        switch (ItemViewModel.CycleBehavior)
        {
          // Other version (column cycle behaviours this version does not have):
          // case ColumnCycleBehaviorType.Cycle:
          // case ColumnCycleBehaviorType.CycleCutter:
          // case ColumnCycleBehaviorType.CycleRepeat:
          //   return 0;
          default:
            return ValueRanges.Table_Cycle_Min_MinValue;
        }
      }
    }

    public TableColumnCycleControlViewModel ParentViewModel { get; private set; }
    #endregion
    #region Public Methods
    
    /// <summary>
    /// Only a TableItemColumnCyclesWrapperViewModel drop is compared, and it must match this row's
    /// firmware flag. Any other item type is accepted.
    /// </summary>
    public override bool CanDropItem(IDataGridDragDropItem dataGridDragDropItem)
    {
      if (dataGridDragDropItem is TableItemColumnCyclesWrapperViewModel dd)
      {
        return ItemViewModel.IsFirmware == dd.ItemViewModel.IsFirmware;
      }

      return true;
    }

    public override void ChangeToDirectValue()
    {
      ItemViewModel.ItemType = TableItemColumnCycleType.DirectValue;
    }

    public override void ChangeToIndexValue()
    {
      ItemViewModel.ItemType = TableItemColumnCycleType.CycleSwitch;
    }


    /// <summary>
    /// Also resets the current node to the item's main node, as the main-item constructor does.
    /// </summary>
    public void SetParent(TableColumnCycleControlViewModel tableCycleControlViewModel)
    {
      ParentViewModel = tableCycleControlViewModel;
      CurrentNodeViewModel = ItemViewModel.MainNodeViewModel;
    }
    
    #endregion

    #region Fields
    #endregion
    #region Constructors

    /// <summary>
    /// Main-item row: its current node is the item's main node.
    /// </summary>
    public TableItemColumnCyclesWrapperViewModel(TableColumnCycleControlViewModel parentViewModel,
      ITableItemColumnCycleViewModel itemViewModel)
      : base(itemViewModel, WrapperType.MainItem, true)
    {
      ParentViewModel = parentViewModel;
      CurrentNodeViewModel = ItemViewModel.MainNodeViewModel;
    }

    /// <summary>
    /// Single-pattern row: its current node is the given region node, not the main node.
    /// </summary>
    public TableItemColumnCyclesWrapperViewModel(TableColumnCycleControlViewModel parentViewModel,
      ITableItemColumnCycleViewModel itemViewModel, ITableItemNodeColumnCycleViewModel regionNode)
      : base(itemViewModel, WrapperType.SinglePatternItem, true)
    {
      ParentViewModel = parentViewModel;
      CurrentNodeViewModel = regionNode;
    }

    
    [ExcludeFromCodeCoverage]//(Only TypeDescriptor)
    public TableItemColumnCyclesWrapperViewModel()
    {
    }

    #endregion

    #region Overrides


    /// <summary>
    /// Subscribes after base initialisation. The matching unsubscribe is in Cleanup, so both must
    /// run once each for the handler to be removed.
    /// </summary>
    internal override void InitItemViewModel()
    {
      base.InitItemViewModel();

      ItemViewModel.ItemChanged += OnItemChanged;
    }

    public override void Cleanup()
    {
      base.Cleanup();

      ItemViewModel.ItemChanged -= OnItemChanged;
    }

    [ExcludeFromCodeCoverage]//(Only TypeDescriptor)
    protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefColumnCycle, ITableItemColumnCycleViewModel, ITableItemRefNodeColumnCycle, ITableItemNodeColumnCycleViewModel>> GetInternalItems()
    {
      // The row has no list of its own; it reads the parent's.
      return ParentViewModel.InternalItems;
    }

    protected override int GetMaxSortIndex()
    {
      return ParentViewModel.GetMaxSortIndex();
    }

    /// <summary>
    /// The list is copied before it is handed to the parent.
    /// </summary>
    protected override void OnAddSinglePatternItems(IList<ITableItemNodeColumnCycleViewModel> newItems)
    {
      ParentViewModel.CreateAndAddSinglePatternItems(this, newItems.ToList());
    }

    /// <summary>
    /// Removal is done by the parent, which returns the wrappers it removed.
    /// </summary>
    protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefColumnCycle, ITableItemColumnCycleViewModel, ITableItemRefNodeColumnCycle, ITableItemNodeColumnCycleViewModel>> OnRemoveSinglePatternItems(IList<ITableItemNodeColumnCycleViewModel> oldItems)
    {
      return ParentViewModel.OnRemoveSinglePatternItems(oldItems.ToList());
    }

    /// <summary>
    /// Reordering is done by the parent, which places this row at the new sort index.
    /// </summary>
    protected override void ReorderItems(int newSortIndex)
    {
      ParentViewModel.ReorderItems(this, newSortIndex);
    }
    #endregion // Methods

    /// <summary>
    /// Maps each changed item property to the wrapper properties that depend on it. Unlisted
    /// properties raise nothing here.
    /// </summary>
    private void OnItemChanged(object sender, EventArgs<TableItemRefColumnCycleProperties> e)
    {
      switch (e.Argument)
      {
        case TableItemRefColumnCycleProperties.ItemColor:
          OnPropertyChanged(() => ItemColor);
          break;
        // A behaviour change refreshes everything the behaviour may affect: the tooltip, both
        // lower range bounds and the behaviour list.
        case TableItemRefColumnCycleProperties.CycleBehavior:
          OnPropertyChanged(() => IndexToolTip);
          OnPropertyChanged(() => MaxRangeMinimum);
          OnPropertyChanged(() => MinRangeMinimum);
          OnPropertyChanged(() => CycleBehaviorTypeItems);
          break;
        case TableItemRefColumnCycleProperties.CounterName:
          OnPropertyChanged(() => CounterName);
          break;
        // All three sort-index views are derived from the one stored index, so all three are
        // refreshed together.
        case TableItemRefColumnCycleProperties.SortIndex:
          OnPropertyChanged(() => SortIndex);
          OnPropertyChanged(() => SortIndexForWorkWithGroup);
          OnPropertyChanged(() => SortIndexForWorkWithOrder);
          break;
        // case TableItemRefColumnCycleProperties.IndexValueTypeComment: (other version)
        //   OnPropertyChanged(() => IsNotUsedInSintralFunction);
        //   break;
      }
    }
  }
}
