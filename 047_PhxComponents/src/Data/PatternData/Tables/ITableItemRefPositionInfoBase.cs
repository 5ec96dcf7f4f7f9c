/*
 * Holds where a table item is placed: positions in centimetres and in stitches, per-axis fixed and
 * moved flags, a group position in percent and a grading point key. It also keeps a list of
 * knitting range placements. Callers create a placement through CreateKnittingRangePlacementData,
 * then add, remove or clear entries, and changes are raised through
 * KnittingRangePlacementCollectionChanged.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using System;
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Tables;

public interface ITableItemRefPositionInfoBase : ITableItemRefBase {
  public event EventHandler<EventArgs<KnittingRangePlacementCollectionChangeType, IKnittingRangePlacementData>>? KnittingRangePlacementCollectionChanged;

  Key16 GradingPointKey { get; set; }

  Position<double> AbsolutePositionInCm { get; set; }
  Position<double> AbsolutePositionInternalInCm { get; set; }
  Position<double> LastAbsolutePositionInCm { get; set; }
  Position<double> TargetPositionInCm { get; set; }

  Position<int> AbsolutePositionInStitches { get; set; }

  /// <summary>
  /// X and Y are flagged separately, so one axis can be fixed for all sizes or for group moves
  /// while the other is not.
  /// </summary>
  bool IsAbsolutePositionXFixedAllSizes { get; set; }
  bool IsAbsolutePositionYFixedAllSizes { get; set; }

  bool IsAbsolutePositionXMovedInternal { get; set; }
  bool IsAbsolutePositionYMovedInternal { get; set; }

  bool IsAbsolutePositionXFixedForGroupMove { get; set; }
  bool IsAbsolutePositionYFixedForGroupMove { get; set; }

  Position<double> GroupPositionInPercentage { get; set; }

  /// <summary>
  /// Creating a placement is separate from adding it. The list is exposed as read-only, so callers
  /// change it through the add, remove and clear methods.
  /// </summary>
  IKnittingRangePlacementData CreateKnittingRangePlacementData();
  IReadOnlyList<IKnittingRangePlacementData> KnittingRangePlacementCollection { get; }

  void AddKnittingRangePlacementData(IKnittingRangePlacementData knittingRangePlacementData);
  void AddKnittingRangePlacementDataRange(IKnittingRangePlacementData[] knittingRangePlacementData);

  bool RemoveKnittingRangePlacementData(IKnittingRangePlacementData knittingRangePlacementData);

  void ClearAllKnittingRangePlacementData();
}
