// Stand-in for the native raster echo engine under the C++/CLI echo wrappers of 014 (the echo
// business per drawing area, the echo proxy, the hit point apply) and the native merged overlay
// state under 019's MergedOverlayNativeState. It renders nothing and finds no hit points: an echo
// it calculates holds no needle, and applying one changes no needle of the state. Its native
// objects hold nothing beyond their own memory (NativeModule.@new/Delete), so destroying one
// releases nothing more; the overlay state keeps the size it is given and gives it back.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>The echo engine's needle data entry (16 bytes, the size the echo frees it with).</summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 16)]
public struct NeedleDataInfo
{
    private long dummy;
}

/// <summary>The echo engine's control data kind (4 bytes, the size the echo frees it with).</summary>
public enum CSMControlDataKind
{
}

/// <summary>The echo engine's selection kind of a needle.</summary>
public enum CSMSelectionKindAdvanced
{
}

/// <summary>The echo engine's insert flags of an element (combined bitwise).</summary>
[System.Flags]
public enum ElementInsertFlags
{
}

/// <summary>The echo engine's side of a jacquard picture.</summary>
public enum CSMJacquardPictureSide
{
}

/// <summary>
/// The native merged overlay state (16 bytes): its first field is the number of needles, which the
/// wrapper reads directly, the second the number of rows.
/// </summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct CMergedOverlayNativeState
{
    internal int NrOfNeedles;

    internal int NrOfRows;
}

internal static unsafe partial class NativeModule
{
    /// <summary>The stand-in's insert information holds no hit point: a new one is empty.</summary>
    internal static CInsertInformation* CreateInsertInformation()
    {
        return (CInsertInformation*)@new(1928uL);
    }

    internal static void DestroyInsertInformation(CInsertInformation* insertInformation)
    {
    }

    internal static void DestroyNativeState(CNativeState* nativeState)
    {
    }

    internal static void DestroyControlData(CControlData* controlData)
    {
    }

    internal static CMergedOverlayNativeState* CreateMergedOverlayNativeState(int nrOfNeedles, int nrOfRows)
    {
        CMergedOverlayNativeState* nativeState = (CMergedOverlayNativeState*)@new(16uL);
        nativeState->NrOfNeedles = nrOfNeedles;
        nativeState->NrOfRows = nrOfRows;
        return nativeState;
    }

    internal static int GetNrOfRows(CMergedOverlayNativeState* nativeState)
    {
        return nativeState->NrOfRows;
    }

    internal static void DestroyMergedOverlayNativeState(CMergedOverlayNativeState* nativeState)
    {
    }
}

internal static unsafe partial class NativeModule
{
    /// <summary>
    /// Writes the hit points that the insert information holds into the state its echo was
    /// calculated for. The stand-in's insert information holds none, so no needle changes.
    /// </summary>
    internal static void ApplyInsertInformation(CInsertInformation* insertInformation, int horizontalStateOffset, bool isShowRacking)
    {
    }

    /// <summary>Removes the hit points in protected rows and columns: there are none.</summary>
    internal static void RemoveProtectedHitPoints(CInsertInformation* insertInformation)
    {
    }

    /// <summary>Marks the hit points outside the given rows and columns: there are none.</summary>
    internal static void SetOutsideForm(CInsertInformation* insertInformation, System.Collections.Generic.List<Phx.Components.Data.PatternData.State.IRowData> rows, bool[] columnTrackInfo)
    {
    }

    /// <summary>Deletes the rows that the hit points cover: the stand-in finds no hit points.</summary>
    internal static void DeleteHitRows(CHitPointMatrix* hitPoints)
    {
    }
}
