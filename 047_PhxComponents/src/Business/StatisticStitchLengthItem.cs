/*
 * Statistic entry per color key with separate front and rear counts and a set of column numbers.
 */
using System.Collections.Generic;
using Phx.Components.Business;
using Phx.Components.Data;

namespace Phx.Components.Business;

public class StatisticStitchLengthItem : StatisticBaseItem, IStatisticStitchLengthItem
{
    /// <summary>
    /// Adding a column that is already present changes nothing.
    /// </summary>
    public HashSet<int> ColumnOccurrences { get; set; } = new HashSet<int>();

    public StatisticStitchLengthItem(Key16 colorKey)
    {
        this.ColorKey = colorKey;
    }

    public Key16 ColorKey { get; set; }
    public int CountFront { get; set; }
    public int CountRear { get; set; }
}
