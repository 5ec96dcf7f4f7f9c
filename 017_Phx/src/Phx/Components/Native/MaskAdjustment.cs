/*
 * Declares plain data types: three change-kind enums with the same four members, an internal
 * two-value mask kind, and a start-and-width pair.
 */
namespace Phx.Components.Native;

public enum ColorArrangementChangeIdentity { Added, Removed, ColorChanged, NumberDesignRowsForStart }

/// <summary>
/// Mutable value type with public fields; nothing here checks the range of Start or Width.
/// </summary>
public struct ControlDataInfo
    {
    public int Start;
    public int Width;
    }

internal enum MaskKind { Disabled, MultiRegionKnittingElement }

public enum ModuleArrangementChangeIdentity { Added, Removed, ColorChanged, NumberDesignRowsForStart }

public enum ModuleChangeIdentity { Added, Removed, ColorChanged, NumberDesignRowsForStart }
