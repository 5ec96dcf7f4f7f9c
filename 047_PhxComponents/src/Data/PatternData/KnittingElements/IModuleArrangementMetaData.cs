/*
 * Adds to the shared knitting element meta data a Changed event, a CopyTo target, and the NotNull
 * arrangement that owns it.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.CustomMeta;

namespace Phx.Components.Data.PatternData.KnittingElements;

public interface IModuleArrangementMetaData : IKnittingElementMetaBaseData
{
    event EventHandler<EventArgs<ModuleArrangementMetaDataProperties>> Changed;

    void CopyTo([NotNull] IModuleArrangementMetaData target);

    [NotNull]
    IModuleArrangementData ModuleArrangement { get; }
}
