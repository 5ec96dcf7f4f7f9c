/*
 * Lists control data values a tooltip item can show, from row and stroke numbers through
 * hold-downs, presser feet, take-downs, stitch lengths and racking to the last three codes.
 */
namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip
{
    public enum ToolTipConfigurationControlKind
    {
        SintralRowNo,
        StrokeNumber,
        CarriageDirection,
        KnittingSystem,
        HoldDownFront,
        HoldDownRear,
        PresserFootW,
        PresserFootE,
        PresserFootS,
        TakeDownMain,
        TakeDownMainOpen,
        TakeDownAuxiliary,
        Comb,
        CarriageSpeed,
        /// <summary>
        /// StitchLengthFront is 14 here but 4 in ToolTipConfigurationNeedleKind, so compare these
        /// values only within one enum type.
        /// </summary>
        StitchLengthFront,
        StitchLengthRear,
        StitchLengthSecondFront,
        StitchLengthSecondRear,
        ReclaimingFront,
        ReclaimingRear,
        Cycles,
        RackingCorrection,
        RackingCorrectionAdditionalFront,
        RackingCorrectionAdditionalRear,
        RackingAdditionalFrontValue,
        RackingAdditionalRearValue,
        Yci,
        Ypi,
        Ycs,
    }
}
