namespace Phx.Components.Data.PatternData.Tables;


/// <summary>
/// Helper for supprting tables.
/// </summary>
public abstract class TableKindHelper
{
    /// <summary>
    /// Const for last table kind index.
    /// </summary>
    public const int LAST_TABLE_KIND = (int)TableKind.ColumnCycle;
}
