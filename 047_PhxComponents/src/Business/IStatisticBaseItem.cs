/*
 * Fields shared by the statistics entry interfaces: row and column ranges, a percentage and a
 * summed count.
 */
namespace Phx.Components.Business
{
    public interface IStatisticBaseItem
    {
        IRangeInfo RowRangeInfo { get; set; }

        IRangeInfo ColumnRangeInfo { get; set; }

        double Percentage { get; set; }
        int SumCount { get; set; }
    }
}
