/*
 * Declares the edit-mode module collection of a pattern project. It holds plain IModuleData copies
 * rather than region hosts, reports Added or Removed changes, and compares a module's edit state
 * by key through IModuleCompareResult.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.KnittingElements;

public interface IModuleCollectionInEditMode : IDataContractRef
{
    event EventHandler<EventArgs<ModuleCollectionInEditModeChangeType, IModuleData>> CollectionChanged;

    [NotNull]
    IPatternProjectData PatternProject { get; }

    [CanBeNull]
    IModuleData CreateCopyOfModule([NotNull] IModuleData originalModule);

    [CanBeNull]
    IModuleData CreateCopyOfModule(Key16 originalModuleKey);

    [NotNull]
    IReadOnlyList<Key16> ModuleKeys { get; }

    [NotNull]
    IReadOnlyList<IModuleData> Modules { get; }

    void RemoveModule(Key16 key);

    void RemoveModule([NotNull] IModuleData module);

    IModuleCompareResult CompareModuleInEditMode(Key16 key);
}
