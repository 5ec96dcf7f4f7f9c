/*
 * Statistics entry identified by a yarn carrier key; adds nothing else.
 */
namespace Phx.Components.Business
{
    using Phx.Components.Data;

    public interface IStatisticYarnCarrierItem : IStatisticBaseItem
    {
        Key16 YarnCarrierKey16 { get; }
    }
}
