/*
 * Lists the kinds of setup table as named constants. Their values follow declaration order from
 * CarriageSpeed at 0, so inserting a member shifts every later value, such as Ycli, now 21.
 */
namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    /// <summary>
    /// The table of a setup that a <see cref="SetupTable"/> holds.
    /// </summary>
    public enum SetupTableKind
    {
        CarriageSpeed,

        Cycle,

        RackingCorrection,

        Reclaiming,

        StitchLength,

        StitchLengthGroup,

        StitchLengthSecond,

        TakeDownAuxiliary,

        TakeDownBelt,

        TakeDownMain,

        Yarn,

        YarnCarrier,

        YarnMeasureWheel,

        Yci,

        Ydi,

        Ypi,

        Other,

        PresserFootCorrection,

        Sfo,

        SfoInit,

        SFYGA,

        Ycli,

        YarnCarrierLeftWidth,

        YarnCarrierWidth
    }
}
