using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base;
using System.Linq;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;

/// <summary>
/// The contract of TableShapeMarkViewModel, as its callers use it.
/// </summary>
public interface ITableShapeMarkViewModel : ITableRefBaseViewModel<ITableRefShapeMark, ITableItemRefShapeMark, ITableItemShapeMarkViewModel>
{
}
