/*
 * Statistic entry pairing a presser foot type with an optional system side, member for member like
 * StatisticPresserFootEDataItem under the same interface.
 */
using Phx.Components.Business;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business;

public class StatisticPresserFootWDataItem : StatisticBaseItem, IStatisticPresserFootData
{
    public StatisticPresserFootWDataItem(PresserFootTypeKind presserFootW, PresserFootSystemSide? presserFootSide)
    {
        this.PresserFootType = presserFootW;
        // A null side is stored as given, meaning no side.
        this.PresserFootSide = presserFootSide;
    }

    public PresserFootTypeKind PresserFootType { get; set; }
    public PresserFootSystemSide? PresserFootSide { get; set; }
}
