namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Keys of the colour parameter table that its view models compare against.
/// </summary>
public static class TableColorParameterConstants
{
    /// <summary>
    /// The key of the default entry (the one <see cref="TableRefColorParameter"/> keeps unchanged as its default).
    /// </summary>
    public static readonly Key16 DefaultItemKey = new Key16(65535);
}
