/*
 * Lists needle data values a tooltip item can show, from color and needle action to stitch
 * lengths, names and warp values.
 */
namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip
{
    public enum ToolTipConfigurationNeedleKind
    {
        Color,
        NeedleAction,
        Symbol,
        NeedleRangeMark,
        StitchLengthFront,
        StitchLengthRear,
        StitchLengthSecondFront,
        StitchLengthSecondRear,
        KnittingElementName,
        ShapeName,
        Jacquard,
        DebugInfo,
        WarpYcColorKey,
        WarpRotation
    }
}
