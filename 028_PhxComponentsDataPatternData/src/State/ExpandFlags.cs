/*
 * Combinable 16-bit expansion options; Undefined and None both equal zero. Several options come as
 * L0/L1 pairs on adjacent bits, such as ShapeTransferL0 at 0x0004 and ShapeTransferL1 at 0x0008.
 */
namespace Phx.Components.Data.PatternData.State;

[Flags]
public enum ExpandFlags : ushort
{
    Undefined = 0x0000,
    None = Undefined,
    Protected = 0x0001,
    AdditionalKnitRow = 0x0002,
    ShapeTransferL0 = 0x0004,
    ShapeTransferL1 = 0x0008,
    StructureTransferL0 = 0x0010,
    StructureTransferL1 = 0x0020,
    StructureTransferForbiddenL0 = 0x0040,
    StructureTransferForbiddenL1 = 0x0080,
    IntarsiaBindingSuppressLeft = 0x0100,
    IntarsiaBindingSuppressRight = 0x0200,
    AutoTransfer = 0x0400,
    SuppressBindingCpsDesign = 0x0800,
    StitchLengthAtBorderFront = 0x1000,
    StitchLengthAtBorderRear = 0x2000,

    /// <summary>
    /// Takes the top bit, 0x8000; no member uses 0x4000.
    /// </summary>
    LimitToActualVisualRow = 0x8000
}
