/*
 * Statistics entry identified by a table key together with its table kind.
 */
namespace Phx.Components.Business
{
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.Tables;

    public interface IStatisticTableBaseItem : IStatisticBaseItem
    {
        Key16 TableKey { get; }

        TableKind TableKind { get; }
    }
}
