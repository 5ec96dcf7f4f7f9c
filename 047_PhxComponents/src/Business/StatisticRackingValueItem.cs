/*
 * Statistic entry for one racking type and a signed relative value, both settable after
 * construction.
 */
using Phx.Components.Business;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business;

public class StatisticRackingValueItem : StatisticBaseItem, IStatisticRackingValueItem
{
    public StatisticRackingValueItem(RackingTypeKind rackingType, sbyte relativeValue)
    {
        RackingType = rackingType;
        // The value is an sbyte, so it ranges from -128 to 127.
        RelativeValue = relativeValue;
    }

    public sbyte RelativeValue { get; set; }
    public RackingTypeKind RackingType { get; set; }
}
