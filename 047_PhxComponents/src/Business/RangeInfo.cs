/*
 * Holds a range as From and To bounds with a Count.
 */
using Phx.Components.Business;

namespace Phx.Components.Business;

public class RangeInfo : IRangeInfo
{
    public RangeInfo(int from, int to, int count)
    {
        this.From = from;
        this.To = to;
        this.Count = count;
    }
    /// <summary>
    /// An unset range: From and To are -1 and Count is 0.
    /// </summary>
    public RangeInfo()
    {
        this.From = -1;
        this.To = -1;
        this.Count = 0;
    }

    public int From { get; set; }
    public int To { get; set; }
    public int Count { get; set; }
}
