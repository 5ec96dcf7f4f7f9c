/*
 * Wraps one SFO table item view model as a row of a TableSfoControlViewModel table, either for the
 * item's main node or for one single-pattern node. The base wrapper calls the overridden hooks for
 * the item list, the maximum sort index, adding and removing single-pattern rows, and reordering.
 * Each hook hands the work to ParentViewModel, so the parent must be set before any of them run.
 * ItemChanged events from the item become property notifications for TableFournisseurIndex and
 * FournisseurGroup, the keys that the custom sorts compare.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SfoRef;

namespace Phx.Components.UI.VmControls.Common.Tables.Sfo;

public class TableItemSfoWrapperViewModel : TableItemBaseWrapperViewModel<ITableItemRefSfo, ITableItemSfoViewModel, ITableItemRefNodeSfo, ITableItemNodeSfoViewModel>
{
    /// <summary>
    /// Leaves ParentViewModel and CurrentNodeViewModel unset; SetParent fills both later.
    /// </summary>
    public TableItemSfoWrapperViewModel()
    {
    }

    /// <summary>
    /// Main-item row: the row shows the item's own MainNodeViewModel.
    /// </summary>
    public TableItemSfoWrapperViewModel(TableSfoControlViewModel parentViewModel, ITableItemSfoViewModel itemViewModel)
        : base(itemViewModel, WrapperType.MainItem, true)
    {
        this.ParentViewModel = parentViewModel;
        this.CurrentNodeViewModel = this.ItemViewModel.MainNodeViewModel;
    }

    /// <summary>
    /// Single-pattern row: same item, but CurrentNodeViewModel is the given node instead of the
    /// main one, so one item can back several rows.
    /// </summary>
    public TableItemSfoWrapperViewModel(TableSfoControlViewModel parentViewModel, ITableItemSfoViewModel itemViewModel, ITableItemNodeSfoViewModel singlePatternNode)
        : base(itemViewModel, WrapperType.SinglePatternItem, true)
    {
        this.ParentViewModel = parentViewModel;
        this.CurrentNodeViewModel = singlePatternNode;
    }

    public override bool CanDrag => false;

    /// <summary>
    /// Both keys are read through to the item on every get, with no stored copy; OnItemChanged
    /// raises the notification when the item's key changes.
    /// </summary>
    public ushort FournisseurGroup => this.ItemViewModel.FournisseurGroup.Key;

    public ushort TableFournisseurIndex => this.ItemViewModel.TableFournisseurIndexKey.Key;

    public override bool CanDrop => false;

    public override bool IsInGlobalStatus
    {
        get => base.IsInGlobalStatus;
        set
        {
            // The parent is told only on a real change, so setting the same value twice does not
            // call SetItemToGlobalStatus again; ParentViewModel must be non-null by now.
            if (this.IsInGlobalStatus != value)
            {
                base.IsInGlobalStatus = value;
                this.ParentViewModel.SetItemToGlobalStatus(this);
            }
        }
    }

    public TableSfoControlViewModel ParentViewModel { get; private set; }

    public override bool CanDropItem(IDataGridDragDropItem dataGridDragDropItem) => true;

    /// <summary>
    /// Completes a wrapper built with the parameterless constructor; it always picks the main node,
    /// as the main-item constructor does.
    /// </summary>
    public void SetParent(TableSfoControlViewModel tableSfoControlViewModel)
    {
        this.ParentViewModel = tableSfoControlViewModel;
        this.CurrentNodeViewModel = this.ItemViewModel.MainNodeViewModel;
    }

    internal override void InitItemViewModel()
    {
        base.InitItemViewModel();
        // Paired with the unsubscription in Cleanup; without that, the item's event keeps
        // referencing this wrapper and keeps raising its notifications.
        this.ItemViewModel.ItemChanged += this.OnItemChanged;
    }

    public override void Cleanup()
    {
        base.Cleanup();
        this.ItemViewModel.ItemChanged -= this.OnItemChanged;
    }

    protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefSfo, ITableItemSfoViewModel, ITableItemRefNodeSfo, ITableItemNodeSfoViewModel>> GetInternalItems()
    {
        // The parent owns the shared row list that the base class searches and reorders.
        return this.ParentViewModel.InternalItems;
    }

    protected override int GetMaxSortIndex()
    {
        return this.ParentViewModel.GetMaxSortIndex();
    }

    protected override void OnAddSinglePatternItems(IList<ITableItemNodeSfoViewModel> newItems)
    {
        // The parent receives a List copy of newItems, not the caller's IList.
        this.ParentViewModel.CreateAndAddSinglePatternItems(this, newItems.ToList());
    }

    protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefSfo, ITableItemSfoViewModel, ITableItemRefNodeSfo, ITableItemNodeSfoViewModel>> OnRemoveSinglePatternItems(IList<ITableItemNodeSfoViewModel> oldItems)
    {
        // The parent decides which existing rows match the removed nodes and returns them to the
        // base class.
        return this.ParentViewModel.OnRemoveSinglePatternItems(oldItems.ToList());
    }

    protected override void ReorderItems(int newSortIndex)
    {
        this.ParentViewModel.ReorderItems(this, newSortIndex);
    }

    private void OnItemChanged(object sender, EventArgs<TableItemRefSfoProperties> e)
    {
        // Only the two key properties are forwarded; any other ItemChanged argument is ignored.
        switch (e.Argument)
        {
            // other version: TableItemRefSfoProperties.Geometry, IsSelected (no such properties here)
            // case TableItemRefSfoProperties.Geometry:
            //     // A geometry change moves the item, so all three sort indexes are refreshed
            //     // together.
            //     this.OnPropertyChanged(() => this.SortIndex);
            //     this.OnPropertyChanged(() => this.SortIndexForWorkWithGroup);
            //     this.OnPropertyChanged(() => this.SortIndexForWorkWithOrder);
            //     break;
            // case TableItemRefSfoProperties.IsSelected:
            //     this.OnPropertyChanged(() => this.ItemColor);
            //     break;
            case TableItemRefSfoProperties.TableFournisseurIndexKey:
                this.OnPropertyChanged(() => this.TableFournisseurIndex);
                break;
            case TableItemRefSfoProperties.FournisseurGroup:
                this.OnPropertyChanged(() => this.FournisseurGroup);
                break;
        }
    }
}
