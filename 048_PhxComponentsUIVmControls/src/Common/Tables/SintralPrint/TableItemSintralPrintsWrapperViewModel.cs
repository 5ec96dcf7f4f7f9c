/*
 * Wraps one sintral print table item as a data grid row with drag and drop support, passing
 * ItemColor and SortIndex through to the wrapped item view model. Changes reported by the item's
 * ItemChanged event are re-raised as property notifications on the wrapper. The parent table view
 * model supplies the internal item list and the maximum sort index, and is told when global status
 * changes. ParentViewModel is set by the two-argument constructor or by SetParent; the
 * parameterless constructor leaves it null until then. InitItemViewModel subscribes to the item's
 * event, and Cleanup removes that subscription.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SintralPrintRef;
using Phx.Components.ViewModelFactory.StaticRepositories.SintralExecutionDefinitionType;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.UI.VmControls.Common.Tables.SintralPrint;

public class TableItemSintralPrintsWrapperViewModel : TableItemBaseWrapperViewModel<ITableItemRefSintralPrint, ITableItemSintralPrintViewModel>, IDataGridDragDropItem
{
    public TableItemSintralPrintsWrapperViewModel(TableSintralPrintControlViewModel parentViewModel, ITableItemSintralPrintViewModel itemViewModel) : base(itemViewModel, true)
    {
        ParentViewModel = parentViewModel;
    }

    public TableItemSintralPrintsWrapperViewModel()
    {
    }

    /// <summary>
    /// Dragging is blocked only for firmware items while the parent shows its own items; for
    /// example, ShowOwnItems true and IsFirmware true gives false.
    /// </summary>
    public bool CanDrag => !ParentViewModel.ShowOwnItems || !ItemViewModel.IsFirmware;
    public bool CanDrop => true;

    public IEnumerable<ISintralExecutionDefinitionTypeItemViewModel> ExecutionDefinitionItems
    {
        get { return Factory.GetSintralExecutionDefinitionTypeViewModel().Items; }
    }

    public override bool IsInGlobalStatus
    {
        get => base.IsInGlobalStatus;
        set
        {
            // Returning early on an unchanged value keeps the parent from being notified again for
            // the same status.
            if (IsInGlobalStatus == value)
                return;
            base.IsInGlobalStatus = value;
            // The parent is notified after the base value is stored, so it sees the new status.
            ParentViewModel.SetItemToGlobalStatus(this);
        }
    }

    public override DataColor ItemColor
    {
        get { return ItemViewModel.ItemColor; }
        set
        {
            if (ItemColor == value)
                return;
            ItemViewModel.ItemColor = value;
        }
    }

    public TableSintralPrintControlViewModel ParentViewModel { get; private set; }

    public override ushort SortIndex
    {
        get { return ItemViewModel.SortIndex; }
        set
        {
            if (SortIndex == value)
                return;

            ItemViewModel.SortIndex = value;
        }
    }

    public bool CanDropItem(IDataGridDragDropItem dataGridDragDropItem)
    {
        // Items of any other type can always be dropped here; between two sintral print wrappers,
        // a drop is allowed only when both are firmware or neither is.
        return dataGridDragDropItem is not TableItemSintralPrintsWrapperViewModel sintralPrintWrapper || ItemViewModel.IsFirmware == sintralPrintWrapper.ItemViewModel.IsFirmware;
    }

    public void SetParent(TableSintralPrintControlViewModel tableSintralPrintControlViewModel)
    {
        ParentViewModel = tableSintralPrintControlViewModel;
    }

    public void UpdateDragDrop()
    {
        // CanDrag is computed, so the grid re-reads it only when this notification is raised, for
        // example after ShowOwnItems or IsFirmware changes.
        OnPropertyChanged(() => CanDrag);
    }

    internal override void InitItemViewModel()
    {
        // This subscription must be balanced by Cleanup; otherwise the item keeps a reference to
        // this wrapper.
        ItemViewModel.ItemChanged += OnItemChanged;
    }

    public override void Cleanup()
    {
        base.Cleanup();

        ItemViewModel.ItemChanged -= OnItemChanged;
    }

    protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefSintralPrint, ITableItemSintralPrintViewModel>> GetInternalItems()
    {
        return ParentViewModel.InternalItems;
    }

    protected override int GetMaxSortIndex()
    {
        return ParentViewModel.GetMaxSortIndex();
    }

    private void OnItemChanged(object sender, EventArgs<TableItemRefSintralPrintProperties> e)
    {
        // Any other changed property is ignored here.
        switch (e.Argument)
        {
            case TableItemRefSintralPrintProperties.ItemColor:
                OnPropertyChanged(() => ItemColor);
                break;

            case TableItemRefSintralPrintProperties.SortIndex:
                OnPropertyChanged(() => SortIndex);
                break;
        }
    }
}
