namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Bits 0x01 to 0x10 give the kind of allocation, and 0x20 marks layer L1.
/// </summary>
[Flags]
public enum NeedleAllocationId : byte
{
    /// <summary>
    /// Empty is 0, so HasFlag(Empty) is always true.
    /// </summary>
    Empty,
    Stitch = 0x01,
    Tuck = 0x02,
    Split = 0x04,
    TuckOnStitch = 0x08,
    MultiOccupancy = 0x10,
    LayerL1 = 0x20,
    /// <summary>
    /// The L1 members are combinations of an allocation kind with LayerL1; clearing 0x20 gives the
    /// L0 kind.
    /// </summary>
    StitchL1 = Stitch | LayerL1,
    TuckL1 = Tuck | LayerL1,
    SplitL1 = Split | LayerL1,
    TuckOnStitchL1 = TuckOnStitch | LayerL1,
    MultiOccupancyL1 = MultiOccupancy | LayerL1,
    /// <summary>
    /// The two free bits, for the names the occupancy symbols test (a selection needle, an
    /// auxiliary needle); nothing here sets them yet.
    /// </summary>
    SelectionNeedle = 0x40,
    AuxiliaryNeedle = 0x80
}
