/*
 * Wraps one row-range-mark item view model as a table row, forwarding Description and ItemColor to
 * it and reporting back to the owning TableRowRangeMarkControlViewModel. The parent comes from the
 * constructor or SetParent; it supplies the sibling list and the highest sort index, and is told
 * whenever the global status flips. InitItemViewModel subscribes to the item's ItemChanged event
 * so a Description change raises PropertyChanged on the wrapper, and Cleanup removes that
 * subscription, so the two calls belong together.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef;

namespace Phx.Components.UI.VmControls.Common.Tables.RowRangeMark;

public class TableItemRowRangeMarkWrapperViewModel
    : TableItemBaseWrapperViewModel<ITableItemRefRowRangeMark, ITableItemRowRangeMarkViewModel>
{
    public TableItemRowRangeMarkWrapperViewModel(TableRowRangeMarkControlViewModel parentViewModel, ITableItemRowRangeMarkViewModel itemViewModel)
        : base(itemViewModel, true)
    {
        ParentViewModel = parentViewModel;
    }

    /// <summary>
    /// Leaves ParentViewModel null, so SetParent must run before the global status changes or sort
    /// index and sibling lookups happen, since these dereference it.
    /// </summary>
    public TableItemRowRangeMarkWrapperViewModel()
    {
    }

    public override bool IsInGlobalStatus
    {
        get => base.IsInGlobalStatus;
        set
        {
            // Only a real change is stored and reported, so assigning the current value does not
            // call the parent again.
            if (IsInGlobalStatus != value)
            {
                base.IsInGlobalStatus = value;
                ParentViewModel.SetItemToGlobalStatus(this);

            }
        }
    }

    public string Description
    {
        // Group header rows always show an empty description, whatever the item holds; the setter
        // still writes through to the item.
        get => IsGroupItem
            ? string.Empty
            : ItemViewModel.Description;
        set => ItemViewModel.Description = value;
    }

    public bool IsGroupItem => ItemViewModel.IsGroupHeadValue;
    /// <summary>
    /// True only for group items, and then only while TableBaseControlViewModel.IsTemplateEditor is
    /// true.
    /// </summary>
    public bool CanEditEmptyItem => IsGroupItem && (false /* other version: ItemType == TableItemRowRangeMarkType.RKT_Empty (no such type here) */ || TableBaseControlViewModel.IsTemplateEditor);

    protected override int GetMaxSortIndex()
    {
        return ParentViewModel.GetMaxSortIndex();
    }

    public override DataColor ItemColor
    {
        get => ItemViewModel.ItemColor;
        set
        {
            if (ItemColor != value)
            {
                ItemViewModel.ItemColor = value;
            }
        }
    }

    public TableRowRangeMarkControlViewModel ParentViewModel { get; private set; }

    /// <summary>
    /// Kept on the wrapper itself rather than forwarded to the item view model.
    /// </summary>
    public override ushort SortIndex { get; set; }

    public void SetParent(TableRowRangeMarkControlViewModel tableRowRangeMarkControlViewModel)
    {
        ParentViewModel = tableRowRangeMarkControlViewModel;
    }

    internal override void InitItemViewModel()
    {
        ItemViewModel.ItemChanged += OnItemChanged;
    }

    #region Cleanup

    public override void Cleanup()
    {
        base.Cleanup();

        ItemViewModel.ItemChanged -= OnItemChanged;
    }

    #endregion

    #region Implementation of TableItemBaseWrapperViewModel<ITableItemRefRowRangeMark,ITableItemRowRangeMarkViewModel>

    protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefRowRangeMark, ITableItemRowRangeMarkViewModel>> GetInternalItems()
    {
        return ParentViewModel.InternalItems;
    }

    #endregion

    #region PrivateFunctions

    private void OnItemChanged(object sender, EventArgs<TableItemRefRowRangeMarkProperties> e)
    {
        // Only Description changes are relayed to bound views; other item notifications are
        // ignored here.
        switch (e.Argument)
        {
            case TableItemRefRowRangeMarkProperties.Description:
                OnPropertyChanged(() => Description);
                break;
        }
    }

    #endregion
}
