
/*
 * Lists carriage directions: two plain ones, then YCA variants for directions and vertical
 * positions.
 */
namespace Phx.Components.Data.PatternData.State;

[M1PlusImport]
[EnumNativeExport]
public enum CarriageDirection
{
    LeftToRight,
    RightToLeft,

    LeftToRightYCA,
    RightToLeftYCA,
    OppositeDirectionYCA,

    VerticalKnittingPosYCA,
    VerticalUpperPosYCA,
    VerticalLowerPosYCA,
}

public enum CarriageDirectionsWithYc
{
    ToRightWithYc,
    ToLeftWithYc
}
