/*
 * Declares a node with nullable left and right engaging widths (short) and left and right height
 * offsets (sbyte), plus a change event, copying to another node and comparison that ignores the
 * description.
 */
using Phx.Components.Data;
using System;

namespace Phx.Components.Data.PatternData.Tables;

public interface ITableItemRefNodeYpi : ITableItemRefNodeBase {
  event EventHandler<EventArgs<TableItemRefNodeYpiProperties>>? NodeChanged;

  void CopyTo(ITableItemRefNodeYpi target, bool withEmptyDescription = true);
  bool IsEqualWithoutDescription(ITableItemRefNodeBase other);

  short? EngagingWidthLeft { get; set; }
  short? EngagingWidthRight { get; set; }

  sbyte? HeightOffsetToLeft { get; set; }
  sbyte? HeightOffsetToRight { get; set; }
}
