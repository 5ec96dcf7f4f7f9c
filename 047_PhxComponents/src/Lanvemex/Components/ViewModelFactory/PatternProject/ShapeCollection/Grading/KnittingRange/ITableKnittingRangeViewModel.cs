/*
 * Knitting range table view model: the typed table contract for knitting range items, plus the
 * untyped base.
 */
#nullable enable

using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;

public interface ITableKnittingRangeViewModel : ITableRefBaseViewModel<ITableRefKnittingRange, ITableItemRefKnittingRange, ITableItemKnittingRangeViewModel>, ITableRefBaseViewModel
{
	#region events
	/// <summary>
	/// Passes only the affected knitting range item, with no property value.
	/// </summary>
	event EventHandler<EventArgs<ITableItemKnittingRangeViewModel>>? KnittingRangePlacementCollectionChanged;
	#endregion
}
