/*
 * Table-level view model that ties the multi-system yarn carrier table reference, its item refs
 * and their row view models together through three type arguments. ItemChanged pairs the changed
 * row view model with a property value, and OrderDataViewModel links to an order.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.MultiSystemYarnCarrierRef
{
    public interface ITableMultiSystemYarnCarrierViewModel :
        ITableRefBaseViewModel<ITableRefMultiSystemYarnCarrier, ITableItemRefMultiSystemYarnCarrier,
            ITableItemMultiSystemYarnCarrierViewModel>
    {
        event EventHandler<EventArgs<ITableItemMultiSystemYarnCarrierViewModel,
            TableItemRefMultiSystemYarnCarrierProperties>>? ItemChanged;

        IOrderDataViewModel OrderDataViewModel { get; }
    }
}
