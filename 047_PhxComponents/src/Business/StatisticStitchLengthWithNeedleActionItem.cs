/*
 * Statistic entry for a color key combined with a needle action symbol, with the same front and
 * rear counts and column set as StatisticStitchLengthItem.
 */
using System.Collections.Generic;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business;

public class StatisticStitchLengthWithNeedleActionItem : StatisticBaseItem, IStatisticStitchLengthWithNeedleActionItem
{
    /// <summary>
    /// Duplicate columns are stored once.
    /// </summary>
    public HashSet<int> ColumnOccurrences { get; set; } = new HashSet<int>();

    public StatisticStitchLengthWithNeedleActionItem(SymbolId symbolId, Key16 colorKey)
    {
        this.SymbolId = symbolId;
        this.ColorKey = colorKey;
    }

    public Key16 ColorKey { get; set; }
    public int CountFront { get; set; }
    public int CountRear { get; set; }
    /// <summary>
    /// Fixed at construction, unlike the settable color key.
    /// </summary>
    public SymbolId SymbolId { get; }
}
