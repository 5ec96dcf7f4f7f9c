/*
 * Statistic entry pairing a presser foot type with an optional system side; it implements the same
 * interface as StatisticPresserFootWDataItem, whose members match it one for one.
 */
using Phx.Components.Business;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business;

public class StatisticPresserFootEDataItem : StatisticBaseItem, IStatisticPresserFootData
{
    public StatisticPresserFootEDataItem(PresserFootTypeKind presserFootE, PresserFootSystemSide? presserFootSide)
    {
        this.PresserFootType = presserFootE;
        // A null side is kept as is, meaning no side.
        this.PresserFootSide = presserFootSide;
    }

    public PresserFootTypeKind PresserFootType { get; set; }
    public PresserFootSystemSide? PresserFootSide { get; set; }
}
