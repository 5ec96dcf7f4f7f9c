namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Names of per-carrier Yci values: left and right corrections, intarsia corrections, carriage
    /// speeds and speed reduction, engaging width, height offset, automatic adjust, and raised or
    /// lowered corrections.
    /// </summary>
    public enum YciYarnCarrierValueProperties : int
    {
        CorrectionValueLeft,
        CorrectionValueRight,
        IntarsiaCorrectionValueLeft,
        IntarsiaCorrectionValueRight,
        CarriageSpeed,
        CarriageSpeedAutarkic,
        CarriageSpeedReduction,
        EngagingWidth,
        HeightOffset,
        IsAutomaticAdjust,
        CorrectionValueRaised,
        CorrectionValueLowered,
    }
}
