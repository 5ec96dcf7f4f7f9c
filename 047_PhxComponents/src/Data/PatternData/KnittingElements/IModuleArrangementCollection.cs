/*
 * Declares the parent collection of a pattern project's module arrangements, keyed by Key16. It
 * declares creation, add, attach, replace, removal and reverse lookup of arrangements, and
 * CollectionChanged reports each change as Added, Removed or Exchanged together with the affected
 * arrangement.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.KnittingElements;

public interface IModuleArrangementCollection : IDataContractRef
{
    event EventHandler<EventArgs<ModuleArrangementsCollectionChangeType, IModuleArrangementData>> CollectionChanged;

    [NotNull]
    IPatternProjectData PatternProject { get; }

    [NotNull]
    IModuleArrangementData CreateModuleArrangement();

    [ThreadSafe]
    [NotNull]
    IReadOnlyList<IModuleArrangementData> ModuleArrangements { get; }

    [ThreadSafe]
    [NotNull]
    Key16[] ModuleArrangementKeys { get; }

    /// <summary>
    /// Lookup by key is annotated CanBeNull, so callers must handle a key that matches no
    /// arrangement.
    /// </summary>
    [CanBeNull]
    IModuleArrangementData GetModuleArrangement(Key16 key);

    [ThreadSafe]
    bool AddModuleArrangement([NotNull] IModuleArrangementData ma);

    [ThreadSafe]
    void AttachModuleArrangement(IModuleArrangementData ma);

    [ThreadSafe]
    bool ReplaceModuleArrangement([NotNull] IModuleArrangementData ma, bool isUpdate);

    [ThreadSafe]
    void RemoveModuleArrangement(Key16 key);

    [ThreadSafe]
    void RemoveModuleArrangement([NotNull] IModuleArrangementData ma);

    [ThreadSafe]
    [Pure]
    Key16 FindModuleArrangement([NotNull] IModuleArrangementData ma);

    /// <summary>
    /// Being marked Pure, obtaining a key does not by itself reserve it in the collection.
    /// </summary>
    [ThreadSafe]
    [Pure]
    Key16 GetNextFreeKey();
}
