/*
 * Exposes read-only reference-point offsets in NIC32 for the swiveled and non-swiveled cases, plus
 * two seven-dimensional RefPointOffset tables of presser-foot distances.
 */
using Phx.Components.Technic.Structures;
using Phx.Components.Data.PatternData.Machine;





namespace Phx.Components.Technic
{
  /// <summary>
  /// Interface für die technic-rule Prozesse Overrunning, PresserFoot-Settings, Collision-Prevention.
  /// </summary>
  [System.Runtime.InteropServices.Guid("FE9C4563-7FDD-48B6-AEB4-15B32021DC27")]  
  public interface IProcessUnitSharedData
	{
    int OffsetBeforeRefPointNotSwiveledNic32 { get; }
    int OffsetAfterRefPointNotSwiveledNic32 { get; }
    int OffsetBeforeRefPointSwiveledNic32 { get; }
    int OffsetAfterRefPointSwiveledNic32 { get; }

    RefPointOffset[, , , , , , ] PresserFootDistances { get; }
    /// <summary>
    /// A separate table for type 10 with the same rank as PresserFootDistances.
    /// </summary>
    RefPointOffset[, , , , , , ] PresserFootDistancesType10 { get; }
  }
}
