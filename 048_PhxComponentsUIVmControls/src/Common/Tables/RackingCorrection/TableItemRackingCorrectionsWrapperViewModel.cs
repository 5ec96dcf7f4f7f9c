/*
 * Wraps one racking correction table item as a grid row: either the item's main row, bound to its
 * main node, or one row for a single-pattern node of the item. Every operation on the row list
 * (reading the rows, the highest sort index, adding or removing single-pattern rows, reordering)
 * is handed to ParentViewModel, so that parent must be set before these calls. InitItemViewModel
 * subscribes to the item's ItemChanged and Cleanup unsubscribes. The handler turns item changes
 * into change notices for the row properties that depend on them. Drag and drop is limited to main
 * rows and keeps firmware and own entries apart.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef;
using Phx.Components.ViewModelFactory.StaticRepositories.DirectionType;

namespace Phx.Components.UI.VmControls.Common.Tables.RackingCorrection;

/// <summary>
/// Row wrapper for one racking correction entry: the main row of an entry or one row per
/// single-pattern node. All list operations go through ParentViewModel.
/// </summary>
public class TableItemRackingCorrectionsWrapperViewModel :
    TableItemBaseWrapperViewModel<
        ITableItemRefRackingCorrection,
        ITableItemRackingCorrectionViewModel,
        ITableItemRefNodeRackingCorrection,
        ITableItemNodeRackingCorrectionViewModel>
{
    /// <summary>
    /// Main row: its node is the item's main node, so the value columns edit the item itself.
    /// </summary>
    public TableItemRackingCorrectionsWrapperViewModel(
        TableRackingCorrectionControlViewModel parentViewModel,
        ITableItemRackingCorrectionViewModel itemViewModel) :
        base(itemViewModel, WrapperType.MainItem, true)
    {
        ParentViewModel = parentViewModel;
        CurrentNodeViewModel = ItemViewModel.MainNodeViewModel;
    }

    /// <summary>
    /// Single-pattern row: the same item, but its node is the given single-pattern node.
    /// </summary>
    public TableItemRackingCorrectionsWrapperViewModel(
        TableRackingCorrectionControlViewModel parentViewModel,
        ITableItemRackingCorrectionViewModel itemViewModel,
        ITableItemNodeRackingCorrectionViewModel singlePatternNode) :
        base(itemViewModel, WrapperType.SinglePatternItem, true)
    {
        ParentViewModel = parentViewModel;
        CurrentNodeViewModel = singlePatternNode;
    }

    #region Properties

    public TableRackingCorrectionControlViewModel ParentViewModel { get; private set; }

    /// <summary>
    /// The racking directions the direction columns offer.
    /// </summary>
    public IEnumerable<IDirectionTypeItemViewModel> DirectionTypeItems => Phx.Components.ViewModelFactory.ViewModel.Factory.GetDirectionTypeViewModel().Items;

    /// <summary>
    /// Switching back to a direct value is blocked while the entry is used in a Sintral function.
    /// </summary>
    public override bool CanChangeToDirectValue =>
        ItemViewModel.ItemType == TableItemRackingCorrectionType.Index && !ItemViewModel.IsUsedInSintralFunction;

    /// <summary>
    /// Unlike the way back, switching to an index has no Sintral condition; only the current type
    /// decides.
    /// </summary>
    public override bool CanChangeToIndexValue =>
        ItemViewModel.ItemType == TableItemRackingCorrectionType.Direct;

    public override bool CanDrag
    {
        get
        {
            if (!IsMainItem)
            {
                return false;
            }

            // Where firmware and own entries are shown together or only own ones, firmware entries
            // stay fixed (as in the other tables); the firmware view sorts them among themselves.
            if (ParentViewModel.ActiveTableFilter is TableFilter.Used or TableFilter.Own && ItemViewModel.IsFirmware)
            {
                return false;
            }

            // In the firmware and setup views every main row may be dragged, firmware entries
            // included.
            return true;
        }
    }

    /// <summary>
    /// Only main rows accept drops, so single-pattern rows never become targets.
    /// </summary>
    public override bool CanDrop => IsMainItem;

    public override bool IsInGlobalStatus
    {
        get => base.IsInGlobalStatus;
        set
        {
            // An unchanged value returns early, so the parent hears only of real changes.
            if (IsInGlobalStatus == value)
            {
                return;
            }

            base.IsInGlobalStatus = value;
            // Called after the base stores the value, so the parent sees the row's new status.
            ParentViewModel.SetItemToGlobalStatus(this);
        }
    }

    #endregion

    public override bool CanDropItem(IDataGridDragDropItem dataGridDragDropItem)
    {
        // Firmware and non-firmware rows must not be mixed by a drop.
        if (dataGridDragDropItem is TableItemRackingCorrectionsWrapperViewModel item)
        {
            // Example: dropping an own row onto a firmware row gives false; two own rows give
            // true.
            return ItemViewModel.IsFirmware == item.ItemViewModel.IsFirmware;
        }

        // Drag items that are not racking correction rows are not refused here.
        return true;
    }

    #region Public Methods

    public override void ChangeToDirectValue()
    {
        ItemViewModel.ItemType = TableItemRackingCorrectionType.Direct;
    }

    public override void ChangeToIndexValue()
    {
        ItemViewModel.ItemType = TableItemRackingCorrectionType.Index;
    }

    /// <summary>
    /// Rebinds the row to a table and resets its node to the main node, so afterwards it acts as a
    /// main row's node.
    /// </summary>
    public void SetParent(TableRackingCorrectionControlViewModel tableRackingCorrectionControlViewModel)
    {
        ParentViewModel = tableRackingCorrectionControlViewModel;
        CurrentNodeViewModel = ItemViewModel.MainNodeViewModel;
    }

    #endregion

    #region Methods

    internal override void InitItemViewModel()
    {
        // Unlike the base subscription, which only main rows make, every row listens to
        // ItemChanged.
        base.InitItemViewModel();
        ItemViewModel.ItemChanged += OnItemChanged;
    }

    public override void Cleanup()
    {
        // Undoes both subscriptions in reverse order of InitItemViewModel.
        base.Cleanup();
        ItemViewModel.ItemChanged -= OnItemChanged;
    }

    #endregion

    #region Implementation of the row list

    /// <summary>
    /// The wrapper holds no list of its own; the base class reads and changes the parent table's
    /// rows.
    /// </summary>
    protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefRackingCorrection,
        ITableItemRackingCorrectionViewModel,
        ITableItemRefNodeRackingCorrection,
        ITableItemNodeRackingCorrectionViewModel>> GetInternalItems()
    {
        return ParentViewModel.InternalItems;
    }

    protected override int GetMaxSortIndex()
    {
        return ParentViewModel.GetMaxSortIndex();
    }

    protected override void OnAddSinglePatternItems(IList<ITableItemNodeRackingCorrectionViewModel> newItems)
    {
        // The nodes are copied into a new list before the parent creates and inserts their rows.
        ParentViewModel.CreateAndAddSinglePatternItems(this, newItems.ToList());
    }

    protected override IEnumerable<TableItemBaseWrapperViewModel<
        ITableItemRefRackingCorrection,
        ITableItemRackingCorrectionViewModel,
        ITableItemRefNodeRackingCorrection,
        ITableItemNodeRackingCorrectionViewModel>> OnRemoveSinglePatternItems(IList<ITableItemNodeRackingCorrectionViewModel> oldItems)
    {
        // Hands a copy of the removed nodes to the parent and returns whatever rows the parent
        // gives back.
        return ParentViewModel.OnRemoveSinglePatternItems(oldItems.ToList());
    }

    protected override void ReorderItems(int newSortIndex)
    {
        ParentViewModel.ReorderItems(this, newSortIndex);
    }

    #endregion

    #region Events

    /// <summary>
    /// Any property not listed here raises no notice from this row.
    /// </summary>
    private void OnItemChanged(object sender, EventArgs<TableItemRefRackingCorrectionProperties> e)
    {
        switch (e.Argument)
        {
            case TableItemRefRackingCorrectionProperties.ItemColor:
                OnPropertyChanged(() => ItemColor);
                break;
            // All three sort index columns show the same value.
            case TableItemRefRackingCorrectionProperties.SortIndex:
                OnPropertyChanged(() => SortIndex);
                OnPropertyChanged(() => SortIndexForWorkWithGroup);
                OnPropertyChanged(() => SortIndexForWorkWithOrder);
                break;
            // The Sintral state decides both whether the index may be empty and whether the switch
            // back to a direct value is possible.
            case TableItemRefRackingCorrectionProperties.IsUsedInSintralFunction:
                OnPropertyChanged(() => IsNotUsedInSintralFunction);
                OnPropertyChanged(() => CanChangeToDirectValue);
                break;
            // Changing the type flips which of the two switches is offered, so both are refreshed.
            case TableItemRefRackingCorrectionProperties.ItemType:
                OnPropertyChanged(() => CanChangeToDirectValue);
                OnPropertyChanged(() => CanChangeToIndexValue);
                break;
        }
    }

    #endregion
}
