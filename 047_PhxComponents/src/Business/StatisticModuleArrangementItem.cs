/*
 * Statistic entry for one module arrangement, keyed by a fixed Key16 and adding nothing to the
 * base fields.
 */
using Phx.Components.Data;

namespace Phx.Components.Business;

public class StatisticModuleArrangementItem : StatisticBaseItem, IStatisticModuleArrangementItem
{
    public StatisticModuleArrangementItem(Key16 maKey)
    {
        this.ModuleArrangementKey = maKey;
    }

    public Key16 ModuleArrangementKey { get; }


}
