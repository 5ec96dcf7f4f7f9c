/*
 * Keeps the item view models for an order's multi-system yarn carrier reference table and relays
 * changes made to single items. The constructor wraps each row already in DataTable through
 * OnItemAdded. OnItemAdded skips rows that already have a wrapper and adds new wrappers to
 * InternalItems through the UI-thread sync call. Item view models report changes through
 * FireItemChangeEvent, which re-raises them as ItemChanged carrying both the item and the changed
 * property.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.MultiSystemYarnCarrierRef;

public class TableMultiSystemYarnCarrierViewModel : TableRefBaseViewModel<ITableRefMultiSystemYarnCarrier, ITableItemRefMultiSystemYarnCarrier, ITableItemMultiSystemYarnCarrierViewModel>, ITableMultiSystemYarnCarrierViewModel
{
    private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

    public TableMultiSystemYarnCarrierViewModel(OrderDataViewModel parentViewModel, ITableRefMultiSystemYarnCarrier table)
        : base(table)
    {
        ParentViewModel = parentViewModel;
        // base(table) has already run, so DataTable holds the existing rows; each one is wrapped
        // the same way as a later addition.
        foreach (var item in DataTable)
        {
            OnItemAdded(item);
        }
    }

    public OrderDataViewModel ParentViewModel { get; }
    public IOrderDataViewModel OrderDataViewModel => ParentViewModel;

    /// <summary>
    /// Climbs two parent levels from the order view model to reach the project-level view model.
    /// </summary>
    public override IPatternProjectDataViewModel PatternProjectDataViewModel => ParentViewModel.ParentViewModel
                                                                                               .ParentViewModel;

    public event EventHandler<EventArgs<ITableItemMultiSystemYarnCarrierViewModel, TableItemRefMultiSystemYarnCarrierProperties>>? ItemChanged
    {
        add => itemChangedUiWeakEvent.Add(value);
        remove => itemChangedUiWeakEvent.Remove(value);
    }

    public override void Cleanup()
    {
        // Listeners are cleared before the base cleanup runs.
        itemChangedUiWeakEvent.Clear();
        base.Cleanup();
    }

    internal void FireItemChangeEvent(ITableItemMultiSystemYarnCarrierViewModel tableItemMultiSystemYarnCarrierViewModel, EventArgs<TableItemRefMultiSystemYarnCarrierProperties> e)
    {
        // Packs the item view model and the property argument into one event argument, so
        // listeners learn both which row changed and what changed.
        itemChangedUiWeakEvent.FireEvent(this,
            new EventArgs<ITableItemMultiSystemYarnCarrierViewModel, TableItemRefMultiSystemYarnCarrierProperties>(tableItemMultiSystemYarnCarrierViewModel, e.Argument));
    }

    protected sealed override ITableItemMultiSystemYarnCarrierViewModel? OnItemAdded(ITableItemRefMultiSystemYarnCarrier item)
    {
        // A row that already has a wrapper returns null, so duplicate calls for the same data item
        // produce only one view model.
        if (MyItems.All(itm => itm.DataItem != item))
        {
            var vm = new TableItemMultiSystemYarnCarrierViewModel(this, item);
            InternalItems.AddSyncToUiThread(vm);
            return vm;
        }
        return null;
    }

    protected override void SetBaseInformation()
    {
    }
}
