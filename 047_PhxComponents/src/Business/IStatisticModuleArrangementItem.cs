/*
 * Statistics entry identified by a module arrangement key; adds nothing else to the base fields.
 */
namespace Phx.Components.Business
{
    using Phx.Components.Data;

    public interface IStatisticModuleArrangementItem : IStatisticBaseItem
    {
        Key16 ModuleArrangementKey { get; }
    }
}
