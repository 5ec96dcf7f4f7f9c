/*
 * Contract for one row-range-mark entry of a table, built on the generic table-item reference view
 * model. It adds an index pair, an item type, start and group role flags, and an ItemChanged
 * event.
 */
using System;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;

#nullable enable
namespace Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef;

public interface ITableItemRowRangeMarkViewModel: ITableItemRefBaseViewModel<ITableItemRefRowRangeMark>
{
	event EventHandler<EventArgs<TableItemRefRowRangeMarkProperties>>? ItemChanged;

	TableItemRowRangeMarkType ItemType { get; }

	ushort MainIndex { get; }

	ushort SubIndex { get; }

	/// <summary>
	/// new re-declares ItemColor and Description from the base interface with NotNull contracts.
	/// </summary>
	[NotNull]
	new DataColor ItemColor { get; set; }

	[NotNull]
	new string Description { get; set; }

	bool IsStartElementValue { get; }

	bool IsGroupHeadValue { get; }

	bool IsGroupItemValue { get; }

	bool IsEmptyItemPossible { get; set; }
}
