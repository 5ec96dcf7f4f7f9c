/*
 * Describes a view model for one grading point grouping table item. It exposes a read-only
 * observable list of its grading points, X and Y flags that fix the absolute position during a
 * move, a link to the grouping table's view model, and an ItemChanged event.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using System.Collections.ObjectModel;
namespace Phx.Components.ViewModelFactory;

public interface ITableItemGradingPointGroupingViewModel : ITableItemRefBaseViewModel<ITableItemRefGradingPointGrouping>
{
    /// <summary>
    /// ReadOnlyObservableCollection lets callers observe changes but not add or remove grading
    /// points through this property.
    /// </summary>
    ReadOnlyObservableCollection<ITableItemGradingPointViewModel> GradingPointCollection { get; }

    bool IsAbsolutePositionXFixedForMove { get; set; }
    bool IsAbsolutePositionYFixedForMove { get; set; }

    ITableGradingPointGroupingViewModel TableGradingPointGroupingViewModel { get; }

    event EventHandler<EventArgs<TableItemRefGradingPointGroupingProperties>> ItemChanged;
}
