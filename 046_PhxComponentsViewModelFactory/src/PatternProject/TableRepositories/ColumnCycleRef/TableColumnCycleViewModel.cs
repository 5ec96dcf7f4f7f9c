/*
 * Wraps a column-cycle reference table in a view model that keeps one item view model per data
 * row, gives new rows a sort index within their firmware group, and exposes an index validator
 * that accepts 1 through 39. The constructor passes every existing row through OnItemAdded before
 * calling InitUsedFlags and InitReferencedFlags, so those calls run once every row has its view
 * model. Item view models report their own changes through FireItemChangeEvent, which raises
 * ItemChanged with both the changed item and the changed property; Cleanup clears those
 * subscribers after the base cleanup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using ValidationHelper = Phx.Components.ViewModelFactory.Base.ValidationHelper;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;


using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.StaticRepositories.ColumnCycleBehaviorType;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColumnCycleRef;




/// <summary>
/// The TableColumnCycleViewModel class.
/// </summary>
public class TableColumnCycleViewModel : TableRefParameterBaseViewModel<ITableRefColumnCycle, ITableItemRefColumnCycle, ITableItemColumnCycleViewModel, ITableItemRefNodeColumnCycle, ITableItemNodeColumnCycleViewModel>, ITableColumnCycleViewModel
{
    #region private members

    /// <summary>
    /// Backing store for ItemChanged subscribers; FireItemChangeEvent raises it and Cleanup clears
    /// it.
    /// </summary>
    private readonly Infrastructure.UiWeakEvent itemChangedUiWeakEvent = new Infrastructure.UiWeakEvent();

    #endregion Private Members

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="TableColumnCycleViewModel"/> class.
    /// </summary>
    /// <param name="parentViewModel">The parent view model.</param>
    /// <param name="table">The dataRepository.</param>
    public TableColumnCycleViewModel(PatternProjectDataViewModel parentViewModel, ITableRefColumnCycle table) : base(parentViewModel, table)
    {
        ParentViewModel = parentViewModel;
        // OnItemAdded returns null for a row that already has a view model in MyItems, so this
        // loop cannot create a second view model for the same row.
        foreach (var itm in DataTable)
        {
            OnItemAdded(itm);
        }

        // Runs only after the loop, so the flags are set up with the complete item list.
        InitUsedFlags();
        InitReferencedFlags();

        IndexDirectValidation = new();

        // Same 1 to 39 bounds as each item's IndexValidation applies to its own index.
        var indexDirectRule = new ValidationHelper.IndexDirectRule {Minimum = decimal.One, Maximum = 39};
        IndexDirectValidation.AddRule(indexDirectRule);
    }

    #endregion

    #region public members

    /// <inheritdoc />
    public Validator IndexDirectValidation { get; }

    /// <inheritdoc />
    public override ITableItemRefColumnCycle CreateItem()
    {
        var itm = base.CreateItem();
        // New rows start with their main node value at 0 instead of whatever the base created.
        itm.MainNode.Value = 0;
        return itm;
    }

    #endregion Public Members

    /// <summary>
    /// Occurs when [item changed].
    /// </summary>
    public event EventHandler<EventArgs<ITableItemColumnCycleViewModel, TableItemRefColumnCycleProperties>> ItemChanged
    {
        add => itemChangedUiWeakEvent.Add(value);
        remove => itemChangedUiWeakEvent.Remove(value);
    }

    /// <inheritdoc />
    public override void Cleanup()
    {
        base.Cleanup();
        itemChangedUiWeakEvent.Clear();
    }

    internal void FireItemChangeEvent(TableItemColumnCycleViewModel tableItemCycleViewModel, EventArgs<TableItemRefColumnCycleProperties> e)
    {
        // Pairs the sending item with the changed property, so table-level listeners learn which
        // row changed without subscribing to each item.
        itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemColumnCycleViewModel, TableItemRefColumnCycleProperties>(tableItemCycleViewModel, e.Argument));
    }

    /// <inheritdoc />
    protected sealed override ITableItemColumnCycleViewModel OnItemAdded(ITableItemRefColumnCycle item)
    {
        // Rows are compared by reference, so adding the same data row twice yields null the second
        // time instead of a duplicate view model.
        if (MyItems.All(itm => !ReferenceEquals(itm.DataItem, item)))
        {
            if (item.SortIndex == 0)
            {
                // A row without a sort index goes to the end of its group: one more than the count
                // of items with the same IsFirmware flag. With 3 non-firmware items, a new
                // non-firmware row gets 4. The count is taken before the new view model is added.
                item.SortIndex = (ushort)(InternalItems.Count(itm => itm.IsFirmware == item.IsFirmware) + 1);
            }
            var tableItem = new TableItemColumnCycleViewModel(this, item);
            // Rows are always added through AddSyncToUiThread, including during construction,
            // unlike nodes in the item class.
            Factory.AddSyncToUiThread(InternalItems, tableItem);

            return tableItem;
        }

        return null;
    }

    /// <inheritdoc />
    protected override void SetBaseInformation()
    {
        DisplayName = Translation[nameof(Translations.ColumnCyleTableTitle)].ToString();
        BackgroundColor = Infrastructure.ApplicationSettings.DefaultColors.ColorGroupCycles;
        IconResource = nameof(Icons.ColumnCycles16);
        // The white icon name is the base icon resource name with a suffix.
        IconWhiteResource = IconResource + "_White";
    }
}
