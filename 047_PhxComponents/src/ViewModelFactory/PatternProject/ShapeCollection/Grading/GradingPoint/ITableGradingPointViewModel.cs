using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;

/// <summary>
/// The contract of TableGradingPointViewModel, as its callers use it.
/// </summary>
public interface ITableGradingPointViewModel : ITableRefBaseViewModel<ITableRefGradingPoint, ITableItemRefGradingPoint, ITableItemGradingPointViewModel>
{
}
