/*
 * Statistic entry for one color arrangement, keyed by a fixed Key16 and adding its own count to
 * the base fields.
 */
using Phx.Components.Data;

namespace Phx.Components.Business;

public class StatisticColorArrangementItem : StatisticBaseItem, IStatisticColorArrangementItem
{
    public StatisticColorArrangementItem(Key16 caKey)
    {
        this.ColorArrangementKey = caKey;
    }

    public Key16 ColorArrangementKey { get; }
    public int ColorArrangementCount { get; set; }
}
