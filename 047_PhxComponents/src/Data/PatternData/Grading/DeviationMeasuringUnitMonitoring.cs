namespace Phx.Components.Data.PatternData.Grading
{
    /// <summary>
    /// Chooses the unit used to check deviation: stitch counts or a linear length.
    /// </summary>
    public enum DeviationMeasuringUnitMonitoring
    {
        Stitches,
        Linear
    }
}
