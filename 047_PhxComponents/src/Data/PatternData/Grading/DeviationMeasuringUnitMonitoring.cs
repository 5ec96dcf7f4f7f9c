namespace Phx.Components.Data.PatternData.Grading
{
    /// <summary>
    /// Chooses the unit used to check deviation: stitch counts or a linear length.
    /// </summary>
    public enum DeviationMeasuringUnitMonitoring
    {
        Stitches,
        Linear,

        /// <summary>
        /// The deviation limit as a percentage of the measure (the grading configuration panel
        /// offers 1 to 50 percent, whole numbers, and converts nothing on a unit change).
        /// </summary>
        Percent
    }
}
