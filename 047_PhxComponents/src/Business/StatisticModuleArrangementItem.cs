using Phx.Components.Data;
using Phx.Components.DataSource;

namespace Phx.Components.Business;

public class StatisticModuleArrangementItem : StatisticBaseItem, IStatisticModuleArrangementItem
{
    public StatisticModuleArrangementItem(Key16 maKey)
    {
        this.ModuleArrangementKey = maKey;
    }

    public Key16 ModuleArrangementKey { get; }


}
