/*
 * Describes feed wheels by type, each paired with a FeedWheelSide that GetSide returns, while
 * DataChanged reports FeedWheelProperties.
 */
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Machine;

public interface IMcAttribFeedWheel : IDataContractRef
{
  /// <summary>
  /// Is raised when one of the member properties has changed
  /// </summary>
  event EventHandler<EventArgs<FeedWheelProperties>> DataChanged;

  void InitFeedWheelTypes();
  IReadOnlyList<FeedWheelType> PossibleFeedWheelTypes();
  IReadOnlyList<FeedWheelType> ValidFeedWheelTypes();
  bool HasFeedWheelType(FeedWheelType type);
  void SetFeedWheel(FeedWheelType type, FeedWheelSide side);
  FeedWheelSide GetSide(FeedWheelType type);
  void RemoveFeedWheelType(FeedWheelType type);
  void CopyTo(IMcAttribFeedWheel destination);
  FeedWheelType GetCurrentActiveFeedWheelType();

  bool CompareClientDalranix();
}

public enum FeedWheelProperties
{
  HasClientData,
  Type,
  Side,
  Remove,
  Reload
}

[M1PlusImport]
public enum FeedWheelSide
{
  /// <summary>
  /// LeftAndRight is 3, numerically Left | Right (1 | 2), though the enum is not marked Flags.
  /// </summary>
  None = 0,
  Left = 1,
  Right = 2,
  LeftAndRight = 3
}

[M1PlusImport]
public enum FeedWheelType
{
  None = 0,
  Memminger_EFS_Serial = 1,
  Memminger_EFS_CAN = 2,
  Memminger_ATC_CAN = 3,
  BTSR_CAN = 4,
  LGL_CAN = 5
}

/// <summary>
/// Numbering differs from FeedWheelType, so a direct cast misnames values: FeedWheelType.BTSR_CAN
/// is 4, which here is LGL.
/// </summary>
internal enum FeedWheelTypeJson
{
  None = 0,
  MemmingerEFS = 1,
  MemmingerATC = 2,
  BTSR = 3,
  LGL = 4
}
