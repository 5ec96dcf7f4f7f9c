/*
 * Wraps each data item of a cycle table in an item view model and relays the items' change
 * notifications to the table's own subscribers. The constructor first adds a view model for every
 * existing data item, then sets the used and referenced flags, and then builds a validator that
 * accepts direct indexes from 1 to 39. Each item view model reports its changes back through
 * FireItemChangeEvent. That method re-raises the change on the weak ItemChanged event, with the
 * item attached.
 */
using System;
using System.ComponentModel;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using static Phx.Components.ViewModelFactory.Base.ValidationHelper;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject;
using System.Linq;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.Validation;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;

public class TableCycleViewModel : TableRefParameterBaseViewModel<ITableRefCycle, ITableItemRefCycle,
    ITableItemCycleViewModel, ITableItemRefNodeCycle, ITableItemNodeCycleViewModel>, ITableCycleViewModel
{
    private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();
    public TableCycleViewModel(PatternProjectDataViewModel parentViewModel, ITableRefCycle table) : base(parentViewModel, table)
    {
        ParentViewModel = parentViewModel;
        foreach (var tableItemRefCycle in DataTable)
        {
            // OnItemAdded is sealed, so calling it from the constructor cannot run an override
            // from a further subclass.
            OnItemAdded(tableItemRefCycle);
        }
        // Runs after the loop, so every existing data item already has a view model when the flags
        // are set.
        InitUsedFlags();
        InitReferencedFlags();
        IndexDirectValidation = new Validator();
        var rule = new IndexDirectRule() {Minimum = 1, Maximum = 39};
        IndexDirectValidation.AddRule(rule);
    }

    public Validator IndexDirectValidation { get; }

    public override ITableItemRefCycle CreateItem()
    {
        var tableItemRefCycle = base.CreateItem();
        // A freshly created item starts with its main node value at 0.
        tableItemRefCycle.MainNode.Value = 0;
        return tableItemRefCycle;
    }

    public event System.EventHandler<EventArgs<ITableItemCycleViewModel, TableItemRefCycleProperties>> ItemChanged
    {
        add
        {
            itemChangedUiWeakEvent.Add(value);
        }
        remove
        {
            itemChangedUiWeakEvent.Remove(value);
        }
    }

    /// <inheritdoc />
    public override void Cleanup()
    {
        base.Cleanup();
        // Base cleanup runs first, and then every ItemChanged subscriber is dropped.
        itemChangedUiWeakEvent.Clear();
    }

    internal void FireItemChangeEvent(TableItemCycleViewModel tableItemCycleViewModel, EventArgs<TableItemRefCycleProperties> e)
    {
        itemChangedUiWeakEvent.FireEvent(
            this,
            new EventArgs<ITableItemCycleViewModel, TableItemRefCycleProperties>(tableItemCycleViewModel, e.Argument));
    }

    protected sealed override ITableItemCycleViewModel? OnItemAdded(ITableItemRefCycle item)
    {
        // An item that already has a view model is skipped and null is returned, so adding the
        // same item twice never creates a duplicate row.
        if (MyItems.All(itm => itm.DataItem != item))
        {

            if (item.SortIndex == 0)
            {
                // Only items with the same IsFirmware value are counted. For example, with three
                // such items already present, an item whose SortIndex is 0 gets 4.
                item.SortIndex = (ushort)(InternalItems.Count(itm => itm.IsFirmware == item.IsFirmware) + 1);
            }
            var itemViewModel = new TableItemCycleViewModel(this, item);
            InternalItems.AddSyncToUiThread(itemViewModel);
            return itemViewModel;
        }
        return null;
    }

    /// <inheritdoc />
    protected override void SetBaseInformation()
    {
        DisplayName = Translation["RowCycleHeaderTables"].ToString();
        BackgroundColor = ApplicationSettings.DefaultColors.ColorGroupCycles;
        IconResource = "Cycle16";
        // For example, "Cycle16" becomes "Cycle16_White".
        IconWhiteResource = IconResource + "_White";
    }
}
