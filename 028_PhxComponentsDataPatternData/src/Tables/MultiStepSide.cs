namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Whether the name of multi steps is left or right.
    /// These are represent columns with body shape number of row
    /// bezieht sich auf "links" und "rechts" in einem Körperstückset
    /// </summary>
    public enum MultiStepSide
    {
        /// <summary>
        /// The left side in the column Bodyshape
        /// </summary>
        Left,

        /// <summary>
        /// The right side in the column Bodyshape
        /// </summary>
        Right
    }
}
