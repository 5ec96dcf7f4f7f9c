/*
 * Statistics entry per presser foot type; the side is nullable, so an entry may carry no side.
 */
namespace Phx.Components.Business
{
    using Phx.Components.Data.PatternData.State;

    public interface IStatisticPresserFootData : IStatisticBaseItem
    {
        PresserFootTypeKind PresserFootType { get; }

        PresserFootSystemSide? PresserFootSide { get; }
    }
}
