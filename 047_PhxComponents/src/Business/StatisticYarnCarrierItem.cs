/*
 * Statistic item tied to one yarn carrier, whose key is set once in the constructor.
 */
using Phx.Components.Data;

namespace Phx.Components.Business;

public class StatisticYarnCarrierItem : StatisticBaseItem, IStatisticYarnCarrierItem, IStatisticBaseItem
{
    public StatisticYarnCarrierItem(Key16 yarnCarrier)
    {
        YarnCarrierKey16 = yarnCarrier;
    }

    public Key16 YarnCarrierKey16 { get; }
}
