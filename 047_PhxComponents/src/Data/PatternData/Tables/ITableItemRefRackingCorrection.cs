/*
 * Describes a racking correction parameter item with ITableItemRefNodeRackingCorrection nodes and
 * one MainNode. For each single pattern it yields a description and, for the rear needle bed and
 * the additional beds, correction, direction, speed and overracking values. Both equality checks
 * with nodes also take a single pattern.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Phx.Components.Data.PatternData.Tables;

public interface ITableItemRefRackingCorrection : ITableItemRefParameterBase<ITableItemRefNodeRackingCorrection> {
  public event EventHandler<EventArgs<TableItemRefRackingCorrectionProperties>>? TableItemChanged;

  ITableItemRefRackingCorrection PhxClone();
  bool IsEqualWithNodesWithoutDescription(ITableItemRefBase other, ISinglePatternData singlePatternData);
  bool IsEqualWithNodes(ITableItemRefBase other, ISinglePatternData singlePatternData);

  TableItemRackingCorrectionType ItemType { get; set; }

  /// <summary>
  /// Nullable ushort, so the Vci index may be absent.
  /// </summary>
  ushort? VciIndex { get; set; }

  ITableItemRefNodeRackingCorrection MainNode { get; }



  string GetDescription([DisallowNull] ISinglePatternData singlePattern);
  /// <summary>
  /// Corrections are nullable sbyte values, one per bed: the rear needle bed and the rear, front,
  /// left and right additional beds.
  /// </summary>
  sbyte? GetCorrectionNeedleBedRear([DisallowNull] ISinglePatternData singlePattern);
  sbyte? GetCorrectionAdditionalBedRear([DisallowNull] ISinglePatternData singlePattern);
  sbyte? GetCorrectionAdditionalBedFront([DisallowNull] ISinglePatternData singlePattern);
  sbyte? GetCorrectionAdditionalBedLeft([DisallowNull] ISinglePatternData singlePattern);
  sbyte? GetCorrectionAdditionalBedRight([DisallowNull] ISinglePatternData singlePattern);

  /// <summary>
  /// Direction covers the same five beds but is not nullable, so each call returns a DirectionType.
  /// </summary>
  DirectionType GetDirectionNeedleBedRear([DisallowNull] ISinglePatternData singlePattern);
  DirectionType GetDirectionAdditionalBedRear([DisallowNull] ISinglePatternData singlePattern);
  DirectionType GetDirectionAdditionalBedFront([DisallowNull] ISinglePatternData singlePattern);
  DirectionType GetDirectionAdditionalBedLeft([DisallowNull] ISinglePatternData singlePattern);
  DirectionType GetDirectionAdditionalBedRight([DisallowNull] ISinglePatternData singlePattern);

  /// <summary>
  /// Speed is a nullable byte and covers four beds; instead of left and right additional beds, it
  /// has a single divided additional bed.
  /// </summary>
  byte? GetSpeedNeedleBedRear([DisallowNull] ISinglePatternData singlePattern);
  byte? GetSpeedAdditionalBedRear([DisallowNull] ISinglePatternData singlePattern);
  byte? GetSpeedAdditionalBedFront([DisallowNull] ISinglePatternData singlePattern);
  byte? GetSpeedAdditionalBedDivided([DisallowNull] ISinglePatternData singlePattern);

  /// <summary>
  /// Overracking repeats the five-bed layout of the corrections, also as nullable sbyte values.
  /// </summary>
  sbyte? GetOverrackingNeedleBedRear([DisallowNull] ISinglePatternData singlePattern);
  sbyte? GetOverrackingAdditionalBedRear([DisallowNull] ISinglePatternData singlePattern);
  sbyte? GetOverrackingAdditionalBedFront([DisallowNull] ISinglePatternData singlePattern);
  sbyte? GetOverrackingAdditionalBedLeft([DisallowNull] ISinglePatternData singlePattern);
  sbyte? GetOverrackingAdditionalBedRight([DisallowNull] ISinglePatternData singlePattern);
}
