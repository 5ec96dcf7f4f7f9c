/*
 * Represents a row range mark entry. Its type, main and sub index, and its start, group head and
 * group item flags are read-only, while color, description and the empty-item flag can be set.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Phx.Components.Data.PatternData.Tables;

public interface ITableItemRefRowRangeMark : ITableItemRefBase {
  public event EventHandler<EventArgs<TableItemRefRowRangeMarkProperties>>? TableItemChanged;

  ITableItemRefRowRangeMark PhxClone();

  TableItemRowRangeMarkType ItemType { get; }

  ushort MainIndex { get; }

  ushort SubIndex { get; }

  bool IsStartElementValue { get; }

  bool IsGroupHeadValue { get; }

  bool IsGroupItemValue { get; }

  [DisallowNull] DataColor ItemColor { get; set; }

  [DisallowNull] string Description { get; set; }

  bool IsEmptyItemPossible { get; set; }
}
