using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject;
using System.Linq;

namespace Phx.Components.ViewModelFactory;

/// <summary>
/// The contract of TableGradingPointGroupingViewModel, as its callers use it.
/// </summary>
public interface ITableGradingPointGroupingViewModel : ITableRefBaseViewModel<ITableRefGradingPointGrouping,
            ITableItemRefGradingPointGrouping, ITableItemGradingPointGroupingViewModel>
{
}
