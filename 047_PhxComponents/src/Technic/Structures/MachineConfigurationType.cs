/*
 * Lays out machine configuration data at fixed offsets. Four one-byte bools fill bytes 0 to 3,
 * three ints follow at 4, 8 and 12, the double Gauge sits at 16 and GaugeId at 24, so the data
 * ends at byte 28. Gauge and GaugeId are separate fields, so setting one does not update the
 * other.
 */
namespace Phx.Components.Technic.Structures;

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
[System.Diagnostics.CodeAnalysis.SuppressMessage("Naming", "CA1720:Identifier contains type name", Justification = "Shared struct between javascript and dotnet - Unica model!")]
public struct MachineConfigurationType
{
    #region Public Fields

    /// <summary>
    /// Each bool carries MarshalAs I1 so that it takes exactly one byte when marshaled. The default
    /// four-byte form would not fit the one-byte spacing of offsets 0 to 3.
    /// </summary>
    [System.Runtime.InteropServices.FieldOffset(0)]
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
    public bool IsAfdf;

    [System.Runtime.InteropServices.FieldOffset(1)]
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
    public bool IsWarpSupported;

    [System.Runtime.InteropServices.FieldOffset(2)]
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
    public bool IsOKC;

    [System.Runtime.InteropServices.FieldOffset(3)]
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
    public bool IsCoarse;

    [System.Runtime.InteropServices.FieldOffset(4)]
    public int TrackCount;                         // number of theoretical tracks

    [System.Runtime.InteropServices.FieldOffset(8)]
    public int YcPerTrack;

    [System.Runtime.InteropServices.FieldOffset(12)]
    public int NeedleCount;

    /// <summary>
    /// The double begins at 16, a multiple of 8, directly after the three ints in bytes 4 to 15.
    /// </summary>
    [System.Runtime.InteropServices.FieldOffset(16)]
    public double Gauge;

    [System.Runtime.InteropServices.FieldOffset(24)]
    public int GaugeId;

    #endregion
}
