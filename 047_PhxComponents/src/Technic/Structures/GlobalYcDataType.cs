/*
 * Describes a fixed byte layout for global YC data. Four ints fill bytes 0 to 15, doubles sit at
 * 16 and 24, an int at 32, and one-byte bools at 36 and 37, so the data ends at byte 38. Every
 * offset is set by hand, so adding or resizing a field means shifting each later offset.
 */
namespace Phx.Components.Technic.Structures;

#region Global YC Data
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
[System.Diagnostics.CodeAnalysis.SuppressMessage("Naming", "CA1720:Identifier contains type name", Justification = "Shared struct between javascript and dotnet - Unica model!")]
public struct GlobalYcDataType
{
    #region Public Fields

    [System.Runtime.InteropServices.FieldOffset(0)]
    public int Type;

    [System.Runtime.InteropServices.FieldOffset(4)]
    public int Ua10mm;

    [System.Runtime.InteropServices.FieldOffset(8)]
    public int Ub10mm;

    [System.Runtime.InteropServices.FieldOffset(12)]
    public int CabinetWidthNic;    // points into needle bed

    [System.Runtime.InteropServices.FieldOffset(16)]
    public double OverrunNotSwiveledNic;    // only needle bed specific

    [System.Runtime.InteropServices.FieldOffset(24)]
    public double OverrunYcSwiveledNic;    // addtional overrun for YC

    [System.Runtime.InteropServices.FieldOffset(32)]
    public int DefaultEngagingWidth10mm;    // additional Overrunw for YC w.o. inlay

    /// <summary>
    /// MarshalAs I1 marshals the bool as one byte instead of the default four-byte form, which lets
    /// IsInnerYc sit directly after it at 37.
    /// </summary>
    [System.Runtime.InteropServices.FieldOffset(36)]
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
    public bool BasePosLeft;

    [System.Runtime.InteropServices.FieldOffset(37)]
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
    public bool IsInnerYc;

    #endregion
}
#endregion
