namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Values are implicit, 0 to 4, so reordering members changes the stored numbers.
    /// </summary>
    public enum KnittingRangeEnd
    {
        CompleteRow,
        CompleteSubRow,
        Cut,
        RemoveRow,
        RemoveSubRow,

        /// <summary>
        /// The range ends at the selected dimension: the end rule a main range with sub ranges and a
        /// measured or formula height gets when none is set.
        /// </summary>
        SelectedDimension,
    }
}
