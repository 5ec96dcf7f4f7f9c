/*
 * Statistic item for one pattern table, identified by its table key and table kind, both fixed at
 * construction.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business;

public class StatisticTableBaseItem : StatisticBaseItem, IStatisticTableBaseItem, IStatisticBaseItem
{
    public StatisticTableBaseItem(Key16 tableKey, TableKind tableKind)
    {
        TableKey = tableKey;
        TableKind = tableKind;
    }

    public Key16 TableKey { get; }

    public TableKind TableKind { get; }
}
