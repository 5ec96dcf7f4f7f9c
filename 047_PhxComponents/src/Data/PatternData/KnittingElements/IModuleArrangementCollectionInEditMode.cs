/*
 * Declares the edit-mode counterpart of the arrangement collection: copies of arrangements for one
 * pattern project, with changes reported only as Added or Removed and a per-key state comparison.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.KnittingElements;

public interface IModuleArrangementCollectionInEditMode : IDataContractRef
{
    event EventHandler<EventArgs<ModuleArrangementCollectionInEditModeChangeType, IModuleArrangementData>> CollectionChanged;
    [NotNull]
    IPatternProjectData PatternProject { get; }
    
    /// <summary>
    /// Both copy overloads may return null, so the caller must check the result before using the
    /// copy.
    /// </summary>
    [CanBeNull]
    IModuleArrangementData CreateCopyOfModuleArrangement([NotNull]IModuleArrangementData originalModuleArrangement);
    
    [CanBeNull]
    IModuleArrangementData CreateCopyOfModuleArrangement(Key16 originalModuleArrangementKey);

    [NotNull]
    IReadOnlyList<Key16> ModuleArrangementKeys { get; }

    [NotNull]
    IReadOnlyList<IModuleArrangementData> ModuleArrangements { get; }

    void RemoveModuleArrangement(Key16 key);
    
    void RemoveModuleArrangement([NotNull] IModuleArrangementData ma);
    
    IStateCompareResult CompareStateInEditMode(Key16 key);
}
