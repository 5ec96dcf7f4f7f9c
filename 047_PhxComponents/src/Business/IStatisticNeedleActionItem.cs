/*
 * Statistics entry identified by a needle action symbol id; adds nothing else.
 */
namespace Phx.Components.Business
{
    using Phx.Components.Data.PatternData.State;

    public interface IStatisticNeedleActionItem : IStatisticBaseItem
    {
        SymbolId SymbolId { get; }
    }
}
