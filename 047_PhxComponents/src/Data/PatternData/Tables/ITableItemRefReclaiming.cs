/*
 * Describes a reclaiming parameter item using ITableItemRefNodeReclaiming nodes and one MainNode,
 * with a nullable PnpIndex. Its description and a short value are read per single pattern.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Phx.Components.Data.PatternData.Tables;

public interface ITableItemRefReclaiming : ITableItemRefParameterBase<ITableItemRefNodeReclaiming> {
  public event EventHandler<EventArgs<TableItemRefReclaimingProperties>>? TableItemChanged;

  ITableItemRefReclaiming PhxClone();

  bool IsEqualWithNodesWithoutDescription(ITableItemRefBase other, ISinglePatternData singlePatternData);
  bool IsEqualWithNodes(ITableItemRefBase other, ISinglePatternData singlePatternData);

  TableItemReclaimingType ItemType { get; set; }

  ushort? PnpIndex { get; set; }

  ITableItemRefNodeReclaiming MainNode { get; }



  string GetDescription([DisallowNull] ISinglePatternData singlePattern);
  /// <summary>
  /// Returns a plain short rather than a nullable one, unlike the racking and Sfo getters.
  /// </summary>
  short GetValue([DisallowNull] ISinglePatternData singlePattern);
}
