/*
 * Defines two row-info structs. BorderInfoType has two int arrays that marshal inline as exactly
 * nine ints each, and RefPointOffset is a plain pair of ints for before and after a reference
 * point.
 */
using Phx.Components.Technic.RowInfoDataNsp;

namespace Phx.Components.Technic.Structures;
#region Row Info Data
[System.Serializable]
public struct BorderInfoType
{
    #region Public Fields

    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 9)]
    public int[] ShapeEdgesLeft;
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 9)]
    public int[] ShapeEdgesRight;
    #endregion
}

public struct RefPointOffset
{
    #region Public Fields

    public int beforeRefPointNic32;
    public int afterRefPointNic32;
    #endregion
}
#endregion
