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
    }
}
