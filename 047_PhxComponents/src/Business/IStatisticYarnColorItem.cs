/*
 * Statistics entry identified by a color key; adds nothing else.
 */
namespace Phx.Components.Business
{
    using Phx.Components.Data;

    public interface IStatisticYarnColorItem : IStatisticBaseItem
    {
        Key16 ColorKey { get; }
    }
}
