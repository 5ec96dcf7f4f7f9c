/*
 * Statistics entry for one racking type and a signed relative value, held as sbyte.
 */
namespace Phx.Components.Business
{
    using Phx.Components.Data.PatternData.State;

    public interface IStatisticRackingValueItem : IStatisticBaseItem
    {
        sbyte RelativeValue { get; }

        RackingTypeKind RackingType { get; }
    }
}
