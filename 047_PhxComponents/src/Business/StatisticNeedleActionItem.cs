/*
 * Statistic entry for one needle action symbol, keyed by a SymbolId that, unlike the other item
 * keys, stays settable.
 */
using Phx.Components.Business;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business;

public class StatisticNeedleActionItem : StatisticBaseItem, IStatisticNeedleActionItem
{
    public StatisticNeedleActionItem(SymbolId symbolId)
    {
        this.SymbolId = symbolId;
    }

    public SymbolId SymbolId { get; set; }

}
