/*
 * Wraps a form-marks data table as a view model and keeps one item view model per data row. Either
 * constructor records its owner (a single pattern or a local pattern element), takes the project
 * view model from that owner, and then builds items for the rows already in the table through
 * OnItemAdded. Each item calls FireItemChangeEvent when its data row changes, and that call is
 * re-raised here as ItemChanged with the item attached, so listeners can watch the whole table
 * without subscribing to every row. Cleanup runs the base cleanup first and then drops every
 * ItemChanged subscriber.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using System;
using System.Collections.Generic;
using System.Linq;
using static Phx.Components.ViewModelFactory.Factory;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;

public class TableFormMarksViewModel : TableRefBaseViewModel<ITableRefFormMarks, ITableItemRefFormMarks, ITableItemFormMarksViewModel>, ITableFormMarksViewModel
{
    #region constructors
    /// <summary>
    /// Only SinglePatternDataViewModel is set on this path, so PatternElementLocalViewModel stays
    /// null; the project view model is reached through the pattern's parent collection.
    /// </summary>
    public TableFormMarksViewModel(SinglePatternDataViewModel singlePatternDataViewModel, ITableRefFormMarks table) : base(table)
    {
        SinglePatternDataViewModel = singlePatternDataViewModel;
        PatternProjectDataViewModel = singlePatternDataViewModel.ParentViewModel.PatternCollectionViewModel.PatternProjectDataViewModel;
        // Existing rows are wrapped here; the result is discarded because OnItemAdded already
        // stores the new item in InternalItems.
        foreach (ITableItemRefFormMarks? item in DataTable)
            _ = OnItemAdded(item);
    }

    /// <summary>
    /// Mirror of the first constructor for a local pattern element; SinglePatternDataViewModel
    /// stays null here.
    /// </summary>
    public TableFormMarksViewModel(PatternElementLocalViewModel patternElementLocalViewModel, ITableRefFormMarks table) : base(table)
    {
        PatternElementLocalViewModel = patternElementLocalViewModel;
        PatternProjectDataViewModel = patternElementLocalViewModel.PatternElementCollectionViewModel.PatternProjectDataViewModel;
        foreach (ITableItemRefFormMarks? item in DataTable)
            _ = OnItemAdded(item);
    }
    #endregion

    #region properties
    public override IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

    public ISinglePatternDataViewModel? SinglePatternDataViewModel { get; }

    public IPatternElementLocalViewModel? PatternElementLocalViewModel { get; }
    #endregion

    #region ItemChange
    #region fields
    private readonly UiWeakEvent itemChangedUiWeakEvent = new();
    #endregion

    #region properties
    #endregion

    #region events
    public event EventHandler<EventArgs<ITableItemFormMarksViewModel, TableItemRefFormMarksProperties>>? ItemChanged
    {
        add => itemChangedUiWeakEvent.Add(value);
        remove => itemChangedUiWeakEvent.Remove(value);
    }
    #endregion
    #endregion

    #region methods
    public override void Cleanup()
    {
        base.Cleanup();
        itemChangedUiWeakEvent.Clear();
    }
    #endregion

    #region internal methods
    /// <summary>
    /// Item view models call this from their own change handler, so one data change reaches both
    /// the item's and the table's listeners, and the property name is carried over unchanged.
    /// </summary>
    internal void FireItemChangeEvent(ITableItemFormMarksViewModel tableItemColorCombinationViewModel, EventArgs<TableItemRefFormMarksProperties> e) => itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemFormMarksViewModel, TableItemRefFormMarksProperties>(tableItemColorCombinationViewModel, e.Argument));
    #endregion

    #region methods
    /// <summary>
    /// Only items that derive from TableItemRefBaseViewModel get their status refreshed; each one
    /// is checked against the same usedInfos array, and null is passed as the last argument.
    /// </summary>
    internal void InitUsedFlags(Data.PatternData.UsedFlags.IUsedInformation[] usedInfos)
    {
        IEnumerable<Base.Table.TableItem.TableItemRefBaseViewModel> items = MyItems.OfType<Base.Table.TableItem.TableItemRefBaseViewModel>();
        foreach (Base.Table.TableItem.TableItemRefBaseViewModel item in items)
            Status.UsedInformationViewModel.UpdateTableItemStatus(item, usedInfos, null);
    }

    protected sealed override ITableItemFormMarksViewModel? OnItemAdded(ITableItemRefFormMarks item)
    {
        // A data row that is already wrapped returns null, so running the constructor loop and a
        // later add event for the same row creates no duplicate.
        if (MyItems.All(itm => itm.DataItem != item))
        {
            // The item is built before it is added, so its constructor sees the old InternalItems
            // count and gets the next position as its Index.
            TableItemFormMarksViewModel tableItemViewModel = new(this, item);
            AddSyncToUiThread(InternalItems, tableItemViewModel);
            return tableItemViewModel;
        }
        return null;
    }

    protected override void SetBaseInformation()
    {
        base.IconResource = "ShapeMarkings16";
        // The white icon name is derived from the normal one, e.g. "ShapeMarkings16" becomes
        // "ShapeMarkings16_White".
        base.IconWhiteResource = IconResource + "_White";
        DisplayName = Translation["FormMarks_ToolWindowTitle"].ToString();
    }
    #endregion
}
