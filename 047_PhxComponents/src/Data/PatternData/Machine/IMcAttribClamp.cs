/*
 * Describes a machine's clamp setup: a settable UsedConfigId sits next to the UsedConfig item and
 * the PossibleConfigurations list of the same item type. Each item gives track counts, clamp
 * positions on each side, distances, and a motor-driven flag. DataChanged signals with a
 * ClampProperties value, one of which names UsedConfigId.
 */
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Machine;

public interface IMcAttribClamp : IDataContractRef
{
  /// <summary>
  /// Is raised when one of the member properties has changed
  /// </summary>
  event EventHandler<EventArgs<ClampProperties>> DataChanged;

  int UsedConfigId { get; set; }
  IMcAttribClampItem UsedConfig { get; }
  bool IsClampDelay { get; }
  bool ExcludingYcForClampingIsPossible { get; }
  IEnumerable<IMcAttribClampItem> PossibleConfigurations { get; }
  //returns true, if a clamping mechanism is available and mechanism type != None
  bool IsClampPossible { get; }
  void CopyTo(IMcAttribClamp destination);
  bool CompareClientDalranix();
}

public interface IMcAttribClampItem
{
  int ConfigID { get; }
  int CountYcTracks { get; }
  int MaxCountYcPerTrack { get; }
  int CountClampPosLeft { get; }

  /// <summary>
  /// Positions on each side are offered both as a count property and as a WithoutSupportedClamps
  /// method, so callers choose which count they need.
  /// </summary>
  int CountClampPosLeftWithoutSupportedClamps();
  int CountClampPosRight { get; }

  int CountClampPosRightWithoutSupportedClamps();
  int MotorClampPosLeft { get; }
  int MotorClampPosRight { get; }

  bool IsMotorDrivenClamp { get; }
  bool UseOnlyEverySecondClamp { get; }
  bool CollectionClamp { get; }

  double DistanceBetweenClampPos { get; }
  StrokeClampType StrokeClampSettingsID { get; }
  double DistanceClampToOuterNeedle { get; }
  double DistanceCatchhook1Clamp1 { get; }
  int PositionCatchhook2 { get; }
  string Comment { get; }
  string ExcludedPosLeft { get; }
  string ExcludedPosRight { get; }

  void CopyTo(IMcAttribClampItem destination);
}

public enum ClampProperties
{
  HasClientData,
  UsedConfigId
}

/// <summary>
/// Numbering starts at 1, so the enum's default value 0 has no name. Several entries (1, 13, 14, 16
/// and 22) are separate None variants.
/// </summary>
public enum ClampConfigurations
{
  Clamp_None = 1,
  Clamp_2x8_Mech_ExtraStroke_8_Tracks = 2,
  Clamp_2x8_Mech_ClampStroke_8_Tracks = 3,
  Clamp_2x16_Mech_8_Tracks_V1 = 4,
  Clamp_2x16_2x8_Mech_8_Tracks = 5,
  Clamp_2x16_Mech_16_Tracks = 6,
  Clamp_1x8_Right_Mech_8_Tracks = 7,
  Clamp_1x16_1x8_Right_Mech_8_Tracks = 8,
  Clamp_1x6_Right_Mech_6_Tracks = 9,
  Clamp_2x8_Motor_Pos_1829_8_Tracks = 10,
  Clamp_2x8_Motor_Pos_2181_8_Tracks = 11,
  Clamp_2x8_Motor_Pos_2405_8_Tracks = 12,
  Clamp_None_2 = 13,
  Clamp_None_3 = 14,
  Clamp_2x20_Mech_10_Tracks = 15,
  Clamp_None_4 = 16,
  Clamp_1x16_Right_Mech_8_Tracks = 17,
  Clamp_1x12_Right_8_Tracks = 18,
  Clamp_2x12_8_Tracks = 19,
  Clamp_2x16_Mech_8_Tracks_V2 = 20,
  Clamp_2x12_12_Tracks = 21,
  Clamp_None_5 = 22,
  Clamp_1x12_1x8_Right_8_Tracks = 23,
  Clamp_4xCollection_Left_Right = 24,
  Clamp_2x12_2x8_8_Tracks = 25,
  Clamp_2x16_2x8_16_Tracks = 26
}
