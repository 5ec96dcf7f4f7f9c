/*
 * Table-level counterpart for plating yarn carriers that ties the table reference, item refs and
 * row view models together through three type arguments. ItemChanged pairs a row view model with
 * its property value, and OrderDataViewModel links to an order.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.PlatingYarnCarrierRef
{
    public interface ITablePlatingYarnCarrierViewModel : ITableRefBaseViewModel<
        ITableRefPlatingYarnCarrier, ITableItemRefPlatingYarnCarrier, ITableItemPlatingYarnCarrierViewModel>
    {
        event EventHandler<EventArgs<ITableItemPlatingYarnCarrierViewModel,
            TableItemRefPlatingYarnCarrierProperties>>? ItemChanged;

        IOrderDataViewModel OrderDataViewModel { get; }
    }
}
