/*
 * Common base for statistic entries, carrying row and column ranges, a percentage and a summed
 * count.
 */
using Phx.Components.Business;

namespace Phx.Components.Business;

public abstract class StatisticBaseItem : IStatisticBaseItem
{
    protected StatisticBaseItem()
    {
        // Both ranges start unset, with From and To at -1.
        this.RowRangeInfo = new RangeInfo();
        this.ColumnRangeInfo = new RangeInfo();
    }

    public IRangeInfo RowRangeInfo { get; set; }
    public IRangeInfo ColumnRangeInfo { get; set; }
    public double Percentage { get; set; }
    public int SumCount { get; set; }

}
