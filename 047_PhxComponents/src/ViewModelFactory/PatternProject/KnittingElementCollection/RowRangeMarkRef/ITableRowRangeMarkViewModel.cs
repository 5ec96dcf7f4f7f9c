/*
 * Table-level counterpart that binds row-range-mark tables, their item references and item view
 * models.
 */
using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;

#nullable enable
namespace Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef;

public interface ITableRowRangeMarkViewModel: ITableRefBaseViewModel<ITableRefRowRangeMark, ITableItemRefRowRangeMark,
	ITableItemRowRangeMarkViewModel>
{
	/// <summary>
	/// Unlike the item-level event, this one passes the changed item together with its properties.
	/// </summary>
	event EventHandler<EventArgs<ITableItemRowRangeMarkViewModel, TableItemRefRowRangeMarkProperties>>? ItemChanged;
}
