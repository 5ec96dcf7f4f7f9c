/*
 * Names one constant per field for the direction, correction, speed and overracking values of the
 * rear needle bed and the additional beds. Values run from 0 in declaration order, so
 * DirectionNeedleBedRear is 0 and OverrackingAdditionalBedRight is 18. Speed has a Divided member
 * instead of Left and Right.
 */
namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    /// <summary>
    /// Names the property of <see cref="SetupTableItemRackingCorrection"/> that a Changed event reports.
    /// </summary>
    public enum SetupTableItemRackingCorrectionProperties
    {
        DirectionNeedleBedRear,

        DirectionAdditionalBedRear,

        DirectionAdditionalBedFront,

        DirectionAdditionalBedLeft,

        DirectionAdditionalBedRight,

        CorrectionNeedleBedRear,

        CorrectionAdditionalBedRear,

        CorrectionAdditionalBedFront,

        CorrectionAdditionalBedLeft,

        CorrectionAdditionalBedRight,

        SpeedNeedleBedRear,

        SpeedAdditionalBedRear,

        SpeedAdditionalBedFront,

        SpeedAdditionalBedDivided,

        OverrackingNeedleBedRear,

        OverrackingAdditionalBedRear,

        OverrackingAdditionalBedFront,

        OverrackingAdditionalBedLeft,

        OverrackingAdditionalBedRight
    }
}
