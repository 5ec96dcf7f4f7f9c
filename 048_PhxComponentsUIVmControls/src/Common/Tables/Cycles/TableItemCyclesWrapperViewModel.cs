/*
 * Wraps one cycle table item as a grid row, either as the item's main row or as a row for one
 * single-pattern node of it, and exposes the editing rules the grid binds to. Type switching, drag
 * and drop permission and counter name display are computed from the wrapped item. List work such
 * as the item set, the highest sort index, reordering and adding or removing node rows is passed
 * to the parent TableCycleControlViewModel. Changes to the item reach the bindings through an
 * ItemChanged subscription made in InitItemViewModel and removed in Cleanup.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.ProductionData.PlaningData;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Common.Tables.TableCommon;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.UI.VmControls.Common.Tables.Cycles;

public class TableItemCyclesWrapperViewModel : TableItemBaseWrapperViewModel<ITableItemRefCycle, ITableItemCycleViewModel, ITableItemRefNodeCycle, ITableItemNodeCycleViewModel>
{
    /// <summary>
    /// Returns translated text only for DirectValue items; every other type gets an empty tooltip.
    /// </summary>
    public string IndexToolTip
    {
        get
        {
            if (ItemViewModel.ItemType == TableItemCycleType.DirectValue)
            {
                return Translation["Table_DirectValue"].ToString();
            }
            else
            {
                return string.Empty;
            }
        }
    }

    public override void ChangeToDirectValue()
    {
        ItemViewModel.ItemType = TableItemCycleType.DirectValue;
    }

    /// <summary>
    /// Switching back from a direct value always yields CycleSwitch, never Counter.
    /// </summary>
    public override void ChangeToIndexValue()
    {
        ItemViewModel.ItemType = TableItemCycleType.CycleSwitch;
    }

    /// <summary>
    /// Main-row constructor: the row shows the item's main node.
    /// </summary>
    public TableItemCyclesWrapperViewModel(TableCycleControlViewModel parentViewModel, ITableItemCycleViewModel itemViewModel)
        : base(itemViewModel, WrapperType.MainItem, true)
    {
        ParentViewModel = parentViewModel;
        CurrentNodeViewModel = ItemViewModel.MainNodeViewModel;
    }

    /// <summary>
    /// Single-pattern constructor: the row shows the given node instead of the main node.
    /// </summary>
    public TableItemCyclesWrapperViewModel(
            TableCycleControlViewModel parentViewModel,
            ITableItemCycleViewModel itemViewModel,
            ITableItemNodeCycleViewModel regionNode)
        : base(itemViewModel, WrapperType.SinglePatternItem, true)
    {
        ParentViewModel = parentViewModel;
        CurrentNodeViewModel = regionNode;
    }

    /// <summary>
    /// Leaves ParentViewModel null. SetParent must run before CanDrag, the IsInGlobalStatus setter
    /// or any of the overrides below that read the parent.
    /// </summary>
    public TableItemCyclesWrapperViewModel()
    {
    }

    /// <summary>
    /// Only a CycleSwitch that is not flagged IsUsedInSintralFunction can switch. Counters and
    /// items that are already direct values cannot.
    /// </summary>
    public override bool CanChangeToDirectValue => ItemViewModel.ItemType == TableItemCycleType.CycleSwitch && !ItemViewModel.IsUsedInSintralFunction;

    public override bool CanChangeToIndexValue => ItemViewModel.ItemType == TableItemCycleType.DirectValue;

    /// <summary>
    /// Only main rows of Counter or CycleSwitch type can be dragged. Under the All or
    /// MachineBaseOnly filter, firmware items are also excluded. Example: a main CycleSwitch with
    /// IsFirmware true gives false under All but true under any other filter.
    /// </summary>
    public override bool CanDrag => IsMainItem ? (ParentViewModel.ActiveTableFilter is TableFilter.All or TableFilter.MachineBaseOnly ? ItemViewModel.IsFirmware is false : true) && (ItemViewModel.ItemType == TableItemCycleType.Counter || ItemViewModel.ItemType == TableItemCycleType.CycleSwitch) : false;

    public override bool CanDrop => IsMainItem;

    /// <summary>
    /// The stored code "#140" is shown as "=^=", and the setter maps it back, so the grid never
    /// displays that code.
    /// </summary>
    public string CounterName
    {
        get
        {
            if (ItemViewModel.CounterName == "#140")
            {
                return "=^=";
            }
            return ItemViewModel.CounterName;
        }
        set
        {
            // The comparison is against the displayed value. Example: when "#140" is stored,
            // setting "=^=" writes nothing, and the translated comment-gauge text is stored as
            // "#137".
            if (CounterName != value)
            {
                if (value == Translation["CreateSintral_String_CommentGauge"].ToString())
                {
                    ItemViewModel.CounterName = "#137";
                }
                else if (value == "=^=")
                {
                    ItemViewModel.CounterName = "#140";
                }
                else
                {
                    ItemViewModel.CounterName = value;
                }
            }
        }
    }

    public IEnumerable<ViewModelFactory.StaticRepositories.CycleBehaviorType.ICycleBehaviorTypeItemViewModel> CycleBehaviorTypeItems
    {
        get
        {
            // yield return TableCycleControlViewModel.CycleBehaviorTypeViewModel.Items.First(itm => itm.Value == CycleBehaviorType.Contactless); (other version)
            // yield return TableCycleControlViewModel.CycleBehaviorTypeViewModel.Items.First(itm => itm.Value == CycleBehaviorType.Contact); (other version)
            // yield return TableCycleControlViewModel.CycleBehaviorTypeViewModel.Items.First(itm => itm.Value == CycleBehaviorType.Both); (other version)
            // yield return TableCycleControlViewModel.CycleBehaviorTypeViewModel.Items.First(itm => itm.Value == CycleBehaviorType.ContactlessAndCounter); (other version)
            // yield return TableCycleControlViewModel.CycleBehaviorTypeViewModel.Items.First(itm => itm.Value == CycleBehaviorType.Neither); (other version)
            yield break;
        }
    }

    public override bool IsInGlobalStatus
    {
        get
        {
            return base.IsInGlobalStatus;
        }
        // The base value is set before the parent is told, so SetItemToGlobalStatus sees the new
        // state; the parent is only notified on a real change.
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

    public int MaxRangeMinimum
    {
        get
        {
            return ItemViewModel.CycleBehavior switch
            {
                // CycleBehaviorType.Contact => 0, (other version)
                // CycleBehaviorType.Both => 0, (other version)
                // CycleBehaviorType.ContactlessAndCounter => 0, (other version)
                // CycleBehaviorType.Neither => 0, (other version)
                _ => ValueRanges.Table_Cycle_Max_MinValue
            };
        }
    }

    public int MinRangeMaximum => ValueRanges.Table_Cycle_Max_MaxValue;

    public int MinRangeMinimum
    {
        get
        {
            return ItemViewModel.CycleBehavior switch
            {
                // CycleBehaviorType.ContactlessAndCycle or CycleBehaviorType.Contact or CycleBehaviorType.Both or CycleBehaviorType.ContactlessAndCounter or CycleBehaviorType.Neither => 0, (other version)
                _ => ValueRanges.Table_Cycle_Min_MinValue
            };
        }
    }

    public TableCycleControlViewModel ParentViewModel { get; private set; }

    /// <summary>
    /// Items of another type are always accepted. Another cycle wrapper is accepted only when its
    /// IsFirmware flag equals this one's. For example, a firmware row cannot be dropped onto a
    /// non-firmware row.
    /// </summary>
    public override bool CanDropItem(IDataGridDragDropItem dataGridDragDropItem)
    {
        return dataGridDragDropItem is not TableItemCyclesWrapperViewModel internalDataGridDragDropItem ||
            ItemViewModel.IsFirmware == internalDataGridDragDropItem.ItemViewModel.IsFirmware;
    }

    /// <summary>
    /// Used with the parameterless constructor; the wrapper is always pointed at the item's main
    /// node, so it becomes a main-row view.
    /// </summary>
    public void SetParent(TableCycleControlViewModel tableCycleControlViewModel)
    {
        ParentViewModel = tableCycleControlViewModel;
        CurrentNodeViewModel = ItemViewModel.MainNodeViewModel;
    }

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

    /// <summary>
    /// The item set and sort order belong to the parent, so each override below needs
    /// ParentViewModel to be set.
    /// </summary>
    protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefCycle, ITableItemCycleViewModel, ITableItemRefNodeCycle, ITableItemNodeCycleViewModel>> GetInternalItems()
    {
        return ParentViewModel.InternalItems;
    }

    protected override int GetMaxSortIndex()
    {
        return ParentViewModel.GetMaxSortIndex();
    }

    protected override void OnAddSinglePatternItems(IList<ITableItemNodeCycleViewModel> newItems)
    {
        ParentViewModel.CreateAndAddSinglePatternItems(this, newItems.ToList());
    }

    protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefCycle, ITableItemCycleViewModel, ITableItemRefNodeCycle, ITableItemNodeCycleViewModel>> OnRemoveSinglePatternItems(IList<ITableItemNodeCycleViewModel> oldItems)
    {
        return ParentViewModel.OnRemoveSinglePatternItems(oldItems.ToList());
    }

    protected override void ReorderItems(int newSortIndex)
    {
        ParentViewModel.ReorderItems(this, newSortIndex);
    }

    /// <summary>
    /// Maps each item property change to the bound properties that read it. An ItemType change
    /// refreshes the tooltip, both range minimums and the behavior list, and a sort index change
    /// refreshes all three sort index views. Property values not listed here raise nothing.
    /// </summary>
    private void OnItemChanged(object sender, EventArgs<TableItemRefCycleProperties> e)
    {
        switch (e.Argument)
        {
            case TableItemRefCycleProperties.ItemColor:
                OnPropertyChanged(() => ItemColor);
                break;

            case TableItemRefCycleProperties.ItemType:
                OnPropertyChanged(() => IndexToolTip);
                OnPropertyChanged(() => MaxRangeMinimum);
                OnPropertyChanged(() => MinRangeMinimum);
                OnPropertyChanged(() => CycleBehaviorTypeItems);
                break;

            case TableItemRefCycleProperties.CounterName:
                OnPropertyChanged(() => CounterName);
                break;

            case TableItemRefCycleProperties.SortIndex:
                OnPropertyChanged(() => SortIndex);
                OnPropertyChanged(() => SortIndexForWorkWithGroup);
                OnPropertyChanged(() => SortIndexForWorkWithOrder);
                break;

            // case TableItemRefCycleProperties.CanBeContactless: (other version)
            //     OnPropertyChanged(() => IsNotUsedInSintralFunction);
            //     break;
        }
    }
}
