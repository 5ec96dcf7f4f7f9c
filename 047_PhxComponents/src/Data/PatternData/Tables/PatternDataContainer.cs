namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// The names of the pattern data container's parts (declared nowhere; written from its caller:
    /// OldTableDataEmulator names its temporary table file after the table data part).
    /// </summary>
    internal static class PatternDataContainer
    {
        public const string TableData = nameof(TableData);
    }
}
