/*
 * Wraps one reclaiming table item view model as a data grid row. The wrapper is either a main item
 * or a single-pattern item tied to one node view model. Global status changes, sorting, reordering
 * and single-pattern additions and removals are forwarded to the owning
 * TableReclaimingControlViewModel, so ParentViewModel has to be set before these members run.
 * Changes reported through the item's ItemChanged event become property change notifications for
 * the bound columns. Only main items of index or direct value type take part in drag and drop, and
 * a drop pairs only items with the same firmware flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ReclaimingRef;

namespace Phx.Components.UI.VmControls.Common.Tables.Reclaiming
{
  public class TableItemReclaimingsWrapperViewModel : TableItemBaseWrapperViewModel<ITableItemRefReclaiming, ITableItemReclaimingViewModel, ITableItemRefNodeReclaiming, ITableItemNodeReclaimingViewModel>
  {
    /// <summary>
    /// Main item constructor: the row shows the item's main node view model.
    /// </summary>
    public TableItemReclaimingsWrapperViewModel(TableReclaimingControlViewModel parentViewModel, ITableItemReclaimingViewModel itemViewModel ) : base(itemViewModel, WrapperType.MainItem, true)
    {
      this.ParentViewModel = parentViewModel;
      this.CurrentNodeViewModel = base.ItemViewModel.MainNodeViewModel;
    }

    public override bool CanChangeToDirectValue
    {
      get
      {
        // Only an index value that is not used in a Sintral function can become a direct value,
        // while a direct value can always go back to an index value.
        return base.ItemViewModel.ItemType == TableItemReclaimingType.IndexValue && !base.ItemViewModel.IsUsedInSintralFunction;
      }
    }

    public override bool CanChangeToIndexValue
    {
      get
      {
        return base.ItemViewModel.ItemType == TableItemReclaimingType.DirectValue;
      }
    }

    /// <summary>
    /// Single-pattern constructor: the row shows the given node instead of the main node.
    /// </summary>
    public TableItemReclaimingsWrapperViewModel(TableReclaimingControlViewModel parentViewModel, ITableItemReclaimingViewModel itemViewModel, ITableItemNodeReclaimingViewModel singlePatternNode) : base(itemViewModel, WrapperType.SinglePatternItem, true)
    {
      this.ParentViewModel = parentViewModel;
      this.CurrentNodeViewModel = singlePatternNode;
    }

    /// <summary>
    /// Leaves ParentViewModel unset, so SetParent must be called before any member that forwards to
    /// the parent.
    /// </summary>
    public TableItemReclaimingsWrapperViewModel()
    {
    }

    public override bool IsInGlobalStatusFront
    {
      get
      {
        return base.IsInGlobalStatusFront;
      }

      set
      {
        // The guard stops the parent from being notified again when the value does not change.
        if (this.IsInGlobalStatusFront != value)
        {
          base.IsInGlobalStatusFront = value;

          // Without Ctrl held, setting front clears rear, so at most one of the two flags stays
          // set. With Ctrl both can be set. Example: rear is true, front is set with no modifier,
          // and the result is front true and rear false.
          if (Keyboard.Modifiers != ModifierKeys.Control)
          {
            base.IsInGlobalStatusRear = false;
          }

          // The parent is notified after both flags are updated, so it sees the final combination.
          this.ParentViewModel.SetItemToGlobalStatus(this);
        }
      }
    }

    public override bool IsInGlobalStatusRear
    {
      get
      {
        return base.IsInGlobalStatusRear;
      }

      set
      {
        if (this.IsInGlobalStatusRear != value)
        {
          base.IsInGlobalStatusRear = value;

          // Same as the front setter with the roles swapped: without Ctrl, setting rear clears
          // front.
          if (Keyboard.Modifiers != ModifierKeys.Control)
          {
            base.IsInGlobalStatusFront = false;
          }

          this.ParentViewModel.SetItemToGlobalStatus(this);
        }
      }
    }

    public override bool CanDrag
    {
      get
      {
        // Non-main items can never be dragged.
        if (this.IsMainItem)
        {
          //Dieser Code sorgt dafür, dass die firmware id 1 disabled wird, dies soll verhindert werden
          if (ParentViewModel.ActiveTableFilter == TableFilter.NodeGlobal ||
              ParentViewModel.ActiveTableFilter == TableFilter.NodeSegment)
            if (ItemViewModel.IsFirmware)
              return false;


          return this.ItemViewModel.ItemType == TableItemReclaimingType.IndexValue || this.ItemViewModel.ItemType == TableItemReclaimingType.DirectValue;
        }

        return false;
      }
    }

    public override bool CanDrop
    {
      get
      {
        return this.IsMainItem && (this.ItemViewModel.ItemType == TableItemReclaimingType.IndexValue || this.ItemViewModel.ItemType == TableItemReclaimingType.DirectValue);
      }
    }

    public override void ChangeToDirectValue()
    {
      this.ItemViewModel.ItemType = TableItemReclaimingType.DirectValue;
    }

    public override void ChangeToIndexValue()
    {
      this.ItemViewModel.ItemType = TableItemReclaimingType.IndexValue;
    }

    public override bool IsInGlobalStatus
    {
      get
      {
        return base.IsInGlobalStatus;
      }

      set
      {
        if (this.IsInGlobalStatus != value)
        {
          base.IsInGlobalStatus = value;
          this.ParentViewModel.SetItemToGlobalStatus(this);
        }
      }
    }

    public TableReclaimingControlViewModel ParentViewModel { get; private set; }


    public override bool CanDropItem(IDataGridDragDropItem dataGridDragDropItem)
    {
      // A drag item that is not a reclaiming wrapper is not blocked here.
      var item = dataGridDragDropItem as TableItemReclaimingsWrapperViewModel;

      if (item == null)
      {
        return true;
      }

      // Example: a firmware item can be dropped only next to another firmware item, and a
      // non-firmware item only next to a non-firmware item.
      return this.ItemViewModel.IsFirmware == item.ItemViewModel.IsFirmware;
    }


    public void SetParent(TableReclaimingControlViewModel tableReclaimingControlViewModel)
    {
      this.ParentViewModel = tableReclaimingControlViewModel;
      // Also resets the shown node to the main node.
      this.CurrentNodeViewModel = base.ItemViewModel.MainNodeViewModel;
    }

    internal override void InitItemViewModel()
    {
      base.InitItemViewModel();
      // Pairs with the unsubscription in Cleanup. Until Cleanup runs, the item view model keeps a
      // reference to this wrapper.
      base.ItemViewModel.ItemChanged += OnItemChanged;
    }

    public override void Cleanup()
    {
      base.Cleanup();
      base.ItemViewModel.ItemChanged -= OnItemChanged;
    }

    protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefReclaiming, ITableItemReclaimingViewModel, ITableItemRefNodeReclaiming, ITableItemNodeReclaimingViewModel>> GetInternalItems()
    {
      // The base class gets the parent's full item list, so its work covers the whole table and
      // not just this row.
      return this.ParentViewModel.InternalItems;
    }

    protected override int GetMaxSortIndex()
    {
      return this.ParentViewModel.GetMaxSortIndex();
    }

    protected override void OnAddSinglePatternItems(IList<ITableItemNodeReclaimingViewModel> newItems)
    {
      // The list is copied before it is handed to the parent.
      this.ParentViewModel.CreateAndAddSinglePatternItems(this, newItems.ToList());
    }

    protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefReclaiming, ITableItemReclaimingViewModel, ITableItemRefNodeReclaiming, ITableItemNodeReclaimingViewModel>> OnRemoveSinglePatternItems(IList<ITableItemNodeReclaimingViewModel> oldItems)
    {
      return this.ParentViewModel.OnRemoveSinglePatternItems(oldItems.ToList());
    }

    public string IndexToolTip
    {
      get
      {
        // The tooltip has text only for direct values and is refreshed through OnItemChanged when
        // ItemType changes.
        if (ItemViewModel.ItemType == TableItemReclaimingType.DirectValue)
        {
          return Translation[nameof(Resources.Table_DirectValue)].ToString();
        }

        return string.Empty;
      }
    }

    protected override void ReorderItems(int newSortIndex)
    {
      this.ParentViewModel.ReorderItems(this, newSortIndex);
    }

    private void OnItemChanged(object sender, EventArgs<TableItemRefReclaimingProperties> e)
    {
      // Any other property change is ignored here.
      switch (e.Argument)
      {
        case TableItemRefReclaimingProperties.SortIndex:
          // A sort index change also refreshes the two derived sort indexes used for work with
          // group and with order.
          OnPropertyChanged(() => this.SortIndex);
          OnPropertyChanged(() => SortIndexForWorkWithGroup);
          OnPropertyChanged(() => SortIndexForWorkWithOrder);
          break;
        case TableItemRefReclaimingProperties.ItemColor:
          OnPropertyChanged(() => ItemColor);
          break;
        case TableItemRefReclaimingProperties.ItemType:
          OnPropertyChanged(() => this.IndexToolTip);
          break;
        case TableItemRefReclaimingProperties.IsUsedInSintralFunction:
          OnPropertyChanged(() => IsNotUsedInSintralFunction);
          break;
      }
    }
  }
}
