/*
 * Statistics entry for one color arrangement key, with its own count beside the inherited totals.
 */
namespace Phx.Components.Business
{
    using Phx.Components.Data;

    public interface IStatisticColorArrangementItem : IStatisticBaseItem
    {
        Key16 ColorArrangementKey { get; }

        int ColorArrangementCount { get; set; }
    }
}
