/*
 * Holds the state of one moved YC as a flat, explicitly laid out record spanning 121 bytes. The
 * first 60 bytes are four bools and fourteen ints on natural boundaries. From offset 60 onward,
 * bools, ints and doubles are packed back to back without padding, so each offset equals the
 * previous field's offset plus its size. Because every offset is written by hand, inserting,
 * removing or resizing a field requires recomputing all later offsets.
 */
namespace Phx.Components.Technic.Structures;

/// <summary>
/// With explicit layout the runtime places each field at exactly its FieldOffset value and adds no
/// padding between fields.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Explicit)]
[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Naming", "CA1720:YC contains type name", Justification = "recolor mimic property")]
public struct MovedYcType
{
    #region Public Fields

    /// <summary>
    /// Each bool carries MarshalAs I1 so it occupies exactly one byte, as the consecutive offsets 0
    /// to 3 require.
    /// </summary>
    [global::System.Runtime.InteropServices.FieldOffset(0)]
    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.I1)]
    public bool Swiveled;
    [global::System.Runtime.InteropServices.FieldOffset(1)]
    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.I1)]
    public bool InClamp;
    [global::System.Runtime.InteropServices.FieldOffset(2)]
    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.I1)]
    public bool WaitPos;              // only for Clamps: start-Cilinder at racking
    [global::System.Runtime.InteropServices.FieldOffset(3)]
    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.I1)]
    public bool SEN_Flag;

    /// <summary>
    /// MoveFrom and MoveTo are the first ints, at 4 and 8. The ints continue every 4 bytes up to
    /// LastRaisedNeedle at 56.
    /// </summary>
    [global::System.Runtime.InteropServices.FieldOffset(4)]
    public int MoveFrom;
    [global::System.Runtime.InteropServices.FieldOffset(8)]
    public int MoveTo;
    [global::System.Runtime.InteropServices.FieldOffset(12)]
    public int YDLeftDeziNic;
    [global::System.Runtime.InteropServices.FieldOffset(16)]
    public int YDRightDeziNic;
    [global::System.Runtime.InteropServices.FieldOffset(20)]
    public int HL;
    [global::System.Runtime.InteropServices.FieldOffset(24)]
    public int HR;
    [global::System.Runtime.InteropServices.FieldOffset(28)]
    public int CorrectionValueLeftDeziNic;
    [global::System.Runtime.InteropServices.FieldOffset(32)]
    public int CorrectionValueRightDeziNic;
    [global::System.Runtime.InteropServices.FieldOffset(36)]
    public int WaitPosOffset;         // only for Clamps: start-Cilinder at racking
    /// <summary>
    /// Because the struct has an int field named System, an unqualified System inside the struct
    /// would resolve to this field and not to the namespace. That is why every attribute here is
    /// written with global::System.
    /// </summary>
    [global::System.Runtime.InteropServices.FieldOffset(40)]
    public int System;
    [global::System.Runtime.InteropServices.FieldOffset(44)]
    public int EngagingWidthLeft;         // only used for ZOrder-recoloring
    [global::System.Runtime.InteropServices.FieldOffset(48)]
    public int EngagingWidthRight;        // only used for ZOrder-recoloring

    [global::System.Runtime.InteropServices.FieldOffset(52)]
    public int FirstRaisedNeedle;

    [global::System.Runtime.InteropServices.FieldOffset(56)]
    public int LastRaisedNeedle;

    /// <summary>
    /// Six bools, LeftToRight through IsOverCollectionClampBed, fill bytes 60 to 65 at one byte
    /// each.
    /// </summary>
    [global::System.Runtime.InteropServices.FieldOffset(60)]
    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.I1)]
    public bool LeftToRight;

    [global::System.Runtime.InteropServices.FieldOffset(61)]
    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.I1)]
    public bool IsPlatingAutarkic;
    [global::System.Runtime.InteropServices.FieldOffset(62)]
    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.I1)]
    public bool IsWeavePresserFootActive;
    [global::System.Runtime.InteropServices.FieldOffset(63)]
    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.I1)]
    public bool IsKnitInPresserFootActive;
    [global::System.Runtime.InteropServices.FieldOffset(64)]
    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.I1)]
    public bool IsInlayThread;
    [global::System.Runtime.InteropServices.FieldOffset(65)]
    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.I1)]
    public bool IsOverCollectionClampBed;

    /// <summary>
    /// This int starts at 66, directly after the bool at 65, so it is not on a 4-byte boundary; its
    /// four bytes span 66 to 69.
    /// </summary>
    [global::System.Runtime.InteropServices.FieldOffset(66)]
    public int FabricPieceNumber;  // from Parker compiler
    /// <summary>
    /// The bool at 70 follows the int at 66 plus its 4 bytes.
    /// </summary>
    [global::System.Runtime.InteropServices.FieldOffset(70)]
    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.I1)]
    public bool OutsideKnitBorder;

    /// <summary>
    /// Packing trace: OverrunDeziNic at 71 plus 4 gives 75 for MaxOverrunDeziNic, 75 plus 4 gives
    /// 79 for the first double, and each double takes 8 bytes (79, then 87, then 95).
    /// </summary>
    [global::System.Runtime.InteropServices.FieldOffset(71)]
    public int OverrunDeziNic;
    [global::System.Runtime.InteropServices.FieldOffset(75)]
    public int MaxOverrunDeziNic;
    /// <summary>
    /// The two doubles at 79 and 87 are not on 8-byte boundaries, because the single bool at 70
    /// shifts everything after it by one byte.
    /// </summary>
    [global::System.Runtime.InteropServices.FieldOffset(79)]
    public double AbsolutePosNic32;
    [global::System.Runtime.InteropServices.FieldOffset(87)]
    public double MaxAbsolutePosNic32;

    [global::System.Runtime.InteropServices.FieldOffset(95)]
    public int NeedleCollisionRangeBegin; // Must be set only, when holding ops is used

    [global::System.Runtime.InteropServices.FieldOffset(99)]
    public int NeedleCollisionRangeEnd; // Must be set only, when holding ops is used

    /// <summary>
    /// Four presser-foot groups follow: reference positions at 103 and 107, validity flags at 111
    /// and 112, and positions at 113 and 117.
    /// </summary>
    [global::System.Runtime.InteropServices.FieldOffset(103)]
    public int LeftPresserFootRefPosNic32;
    [global::System.Runtime.InteropServices.FieldOffset(107)]
    public int RightPresserFootRefPosNic32;
    /// <summary>
    /// The two validity flags take one byte each, so the next int starts at 113 and not 115.
    /// </summary>
    [global::System.Runtime.InteropServices.FieldOffset(111)]
    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.I1)]
    public bool LeftPresserFootRangeValid;
    [global::System.Runtime.InteropServices.FieldOffset(112)]
    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.I1)]
    public bool RightPresserFootRangeValid;
    [global::System.Runtime.InteropServices.FieldOffset(113)]
    public int LeftPresserFootPosNic32;
    /// <summary>
    /// This is the last field, and its four bytes end at offset 121, the full extent of the
    /// laid-out data.
    /// </summary>
    [global::System.Runtime.InteropServices.FieldOffset(117)]
    public int RightPresserFootPosNic32;

    #endregion
}
