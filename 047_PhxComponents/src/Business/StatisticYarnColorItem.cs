/*
 * Statistic item tied to one yarn color key, set once in the constructor.
 */
using Phx.Components.Data;

namespace Phx.Components.Business;

public class StatisticYarnColorItem : StatisticBaseItem, IStatisticYarnColorItem, IStatisticBaseItem
{
    public StatisticYarnColorItem(Key16 colorKey)
    {
        ColorKey = colorKey;
    }

    public Key16 ColorKey { get; }
}
