/*
 * Wraps one take-down auxiliary table item as a row of the parent table control, either as a main
 * item or as a single-pattern row bound to one node. Drag, drop and direct/index switching rules
 * come from the item's type and firmware flag and from the parent's active filter. Item list, sort
 * index, reordering and single-pattern add/remove are all handed to ParentViewModel, so it must be
 * set by a constructor or SetParent first. InitItemViewModel subscribes to item changes and
 * Cleanup unsubscribes; those changes are turned into property notifications for bound columns.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using System;
using System.Linq;
using System.Collections.Generic;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.Data;
using Phx.Components.UI.VmControls.Common.Tables.Filter;
using Phx.Components.ViewModelFactory.StaticRepositories.TakeDownAuxiliaryOpenInstruction;

namespace Phx.Components.UI.VmControls.Common.Tables.TakeDownAuxiliary;

public class TableItemTakeDownAuxiliarysWrapperViewModel :
    Base.TableItemBaseWrapperViewModel<
        ITableItemRefTakeDownAuxiliary,
        ITableItemTakeDownAuxiliaryViewModel,
        ITableItemRefNodeTakeDownAuxiliary,
        ITableItemNodeTakeDownAuxiliaryViewModel
>
{
    /// <summary>
    /// Main-item row: the current node is the item's own main node.
    /// </summary>
    public TableItemTakeDownAuxiliarysWrapperViewModel(
        TableTakeDownAuxiliaryControlViewModel parentViewModel,
        ITableItemTakeDownAuxiliaryViewModel itemViewModel) :
        base(itemViewModel,
            WrapperType.MainItem,
            true)
    {
        this.ParentViewModel = parentViewModel;
        this.CurrentNodeViewModel = this.ItemViewModel.MainNodeViewModel;
    }
    /// <summary>
    /// Single-pattern row: the current node is the node passed in, not the item's main node.
    /// </summary>
    public TableItemTakeDownAuxiliarysWrapperViewModel(
        TableTakeDownAuxiliaryControlViewModel parentViewModel,
        ITableItemTakeDownAuxiliaryViewModel itemViewModel,
        ITableItemNodeTakeDownAuxiliaryViewModel singlePatternNode) :
        base(itemViewModel,
            WrapperType.SinglePatternItem,
            true)
    {
        this.ParentViewModel = parentViewModel;
        this.CurrentNodeViewModel = singlePatternNode;
    }

    /// <summary>
    /// Leaves ParentViewModel null, so SetParent must run before any member that reaches the
    /// parent.
    /// </summary>
    public TableItemTakeDownAuxiliarysWrapperViewModel()
    {
    }

    #region Properties

   
    /// <summary>
    /// Index values may become direct values only while the item is not used in a Sintral function.
    /// </summary>
    public override bool CanChangeToDirectValue => 
        this.ItemViewModel.ItemType == TableItemTakeDownAuxiliaryType.IndexValue && !this.ItemViewModel.IsUsedInSintralFunction;

    public override bool CanChangeToIndexValue => 
        this.ItemViewModel.ItemType == TableItemTakeDownAuxiliaryType.DirectValue;

    public override bool CanDrag
    {
        get
        {
            if (this.IsMainItem)
            {
                // Firmware items are locked only under the Program and ProgramExtended filters;
                // under any other filter they can be dragged like other items.
                if (this.ParentViewModel.ActiveTableFilter == TableFilter.Program ||
                    this.ParentViewModel.ActiveTableFilter == TableFilter.ProgramExtended)
                {
                    if (this.ItemViewModel.IsFirmware) return false;
                }

                return this.ItemViewModel.ItemType == TableItemTakeDownAuxiliaryType.DirectValue
                    || this.ItemViewModel.ItemType == TableItemTakeDownAuxiliaryType.IndexValue;
            }

            // Single-pattern rows are never draggable.
            return false;
        }
    }

    public override bool CanDrop => 
        IsMainItem && 
        (ItemViewModel.ItemType == TableItemTakeDownAuxiliaryType.DirectValue || 
         ItemViewModel.ItemType == TableItemTakeDownAuxiliaryType.IndexValue);

    /// <summary>
    /// Non-empty only for direct values; OnItemChanged refreshes it when ItemType changes.
    /// </summary>
    public string IndexToolTip => this.ItemViewModel.ItemType == TableItemTakeDownAuxiliaryType.DirectValue
        ? this.Translation["Table_DirectValue"].ToString() : string.Empty;

    /// <summary>
    /// The open instructions the open instruction column offers.
    /// </summary>
    public IEnumerable<ITakeDownAuxiliaryOpenInstructionItemViewModel> TakeDownAuxiliaryOpenInstructionItems => Phx.Components.ViewModelFactory.ViewModel.Factory.GetTakeDownAuxiliaryOpenInstructionViewModel().Items;

    public override bool IsInGlobalStatus
    {
        get => base.IsInGlobalStatus;
        set
        {
            // Skips equal values so the parent is told only about real status changes.
            if (this.IsInGlobalStatus == value) return;
            base.IsInGlobalStatus = value;
            // Runs after the base value is stored, so the parent sees the new status.
            this.ParentViewModel.SetItemToGlobalStatus(this);
        }
    }
    public TableTakeDownAuxiliaryControlViewModel ParentViewModel { get; private set; }

    #endregion

    public override bool CanDropItem(IDataGridDragDropItem dataGridDragDropItem)
    {
        // A row of this type is accepted only if its firmware flag matches this item's; drag items
        // of any other type are not checked here and are accepted.
        if (dataGridDragDropItem is TableItemTakeDownAuxiliarysWrapperViewModel item)
        {
            if (ItemViewModel.IsFirmware != item.ItemViewModel.IsFirmware) return false;
        }
        return true;
    }


    #region Public Methodes

    public override void ChangeToDirectValue()
    {
        this.ItemViewModel.ItemType = TableItemTakeDownAuxiliaryType.DirectValue;
    }

    public override void ChangeToIndexValue()
    {
        this.ItemViewModel.ItemType = TableItemTakeDownAuxiliaryType.IndexValue;
    }

    /// <summary>
    /// Also resets the current node to the main node, so the wrapper then acts as a main-item row.
    /// </summary>
    public void SetParent(TableTakeDownAuxiliaryControlViewModel tableTakeDownAuxiliaryControlViewModel)
    {
        this.ParentViewModel = tableTakeDownAuxiliaryControlViewModel;
        this.CurrentNodeViewModel = this.ItemViewModel.MainNodeViewModel;
    }

    #endregion

    #region Methodes

    internal override void InitItemViewModel()
    {
        base.InitItemViewModel();
        // Paired with the unsubscribe in Cleanup; without it the item would keep this wrapper
        // alive and keep calling it.
        this.ItemViewModel.ItemChanged += this.OnItemChanged;
    }


    public override void Cleanup()
    {
        base.Cleanup();
        this.ItemViewModel.ItemChanged -= this.OnItemChanged;
    }
    #endregion

    #region Implementation of ITableItemWrapperViewModel

    protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefTakeDownAuxiliary,
        ITableItemTakeDownAuxiliaryViewModel,
        ITableItemRefNodeTakeDownAuxiliary,
        ITableItemNodeTakeDownAuxiliaryViewModel
        >> GetInternalItems()
    {
        // Sibling rows come from the parent, so moves and removals act on the parent's shared
        // list.
        return this.ParentViewModel.InternalItems;
    }

    protected override int GetMaxSortIndex()
    {
        return this.ParentViewModel.GetMaxSortIndex();
    }

    protected override void OnAddSinglePatternItems(IList<ITableItemNodeTakeDownAuxiliaryViewModel> newItems)
    {
        // Copies the list before handing it to the parent.
        this.ParentViewModel.CreateAndAddSinglePatternItems(this, newItems.ToList());
    }

    protected override IEnumerable<TableItemBaseWrapperViewModel<
            ITableItemRefTakeDownAuxiliary,
            ITableItemTakeDownAuxiliaryViewModel, 
            ITableItemRefNodeTakeDownAuxiliary,
            ITableItemNodeTakeDownAuxiliaryViewModel
        >> OnRemoveSinglePatternItems(
            IList<ITableItemNodeTakeDownAuxiliaryViewModel> oldItems)
    {
        return this.ParentViewModel.OnRemoveSinglePatternItems(oldItems.ToList());
    }

    protected override void ReorderItems(int newSortIndex)
    {
        this.ParentViewModel.ReorderItems(this, newSortIndex);
    }
    #endregion

    #region Events

    /// <summary>
    /// Maps each changed item property to the wrapper properties that show it; any other property
    /// raises nothing.
    /// </summary>
    private void OnItemChanged(object sender, EventArgs<TableItemRefTakeDownAuxiliaryProperties> e)
    {
        switch (e.Argument)
        {
            case TableItemRefTakeDownAuxiliaryProperties.ItemColor:
                this.OnPropertyChanged(() => this.ItemColor);
                break;
            // A sort index change affects all three sort columns, so each gets its own
            // notification.
            case TableItemRefTakeDownAuxiliaryProperties.SortIndex:
                this.OnPropertyChanged(() => this.SortIndex);
                this.OnPropertyChanged(() => this.SortIndexForWorkWithGroup);
                this.OnPropertyChanged(() => this.SortIndexForWorkWithOrder);
                break;
            case TableItemRefTakeDownAuxiliaryProperties.ItemType:
                this.OnPropertyChanged(() => this.IndexToolTip);
                break;
            case TableItemRefTakeDownAuxiliaryProperties.IsUsedInSintralFunction:
                this.OnPropertyChanged(() => this.IsNotUsedInSintralFunction);
                break;
        }
    }

    #endregion
}
