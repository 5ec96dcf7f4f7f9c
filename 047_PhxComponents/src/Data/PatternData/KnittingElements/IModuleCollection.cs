/*
 * Declares the module collection of a pattern project, whose members are exposed as
 * IModuleRegionHost entries rather than bare modules. A lookup by KeKey16 yields a regionized
 * module, and a lookup by Key16 yields a host. A second interface offers a reduced add, list and
 * remove contract over plain IModuleData for large backups.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.KnittingElements;

public interface IModuleCollection : IDataContractRef
{
    event EventHandler<EventArgs<ModuleCollectionChangeType, IModuleRegionHost>> CollectionChanged;

    [NotNull]
    IPatternProjectData PatternProject { get; }

    /// <summary>
    /// CreateModule is CanBeNull, so a requested ModuleTypes value may yield no module.
    /// </summary>
    [CanBeNull]
    IModuleData CreateModule(ModuleTypes type);

    [ThreadSafe]
    [NotNull]
    IReadOnlyList<IModuleRegionHost> ModuleRegionHosts { get; }

    [ThreadSafe]
    [NotNull]
    Key16[] ModuleKeys { get; }

    [ThreadSafe]
    bool AddModule([NotNull] IModuleData element);

    [ThreadSafe]
    void AttachModule(IModuleData module);

    [ThreadSafe]
    bool ReplaceModule([NotNull] IModuleData element, bool isUpdate);

    [ThreadSafe]
    [CanBeNull]
    IRegionizedModuleData GetRegionizedModule(KeKey16 key);

    [ThreadSafe]
    [CanBeNull]
    IModuleRegionHost GetModuleRegionHost(Key16 key);

    [ThreadSafe]
    void RemoveModule(Key16 key);

    [ThreadSafe]
    void RemoveModule([NotNull] IModuleData module);

    [ThreadSafe]
    [Pure]
    Key16 FindModule([NotNull] IModuleData module);

    /// <summary>
    /// Returns KeKey16, the type that GetRegionizedModule takes, while FindModule and
    /// GetModuleRegionHost use Key16.
    /// </summary>
    [ThreadSafe]
    [Pure]
    KeKey16 GetNextFreeKey();

    ModuleTypes GetModuleType(KeKey16 key);

    bool IsAnyModuleInvalidAfterLoad { get; }
}

public interface IModuleCollectionForLargeBackup : IDataContractRef
{
    [NotNull]
    IPatternProjectData PatternProject { get; }

    bool AddModule([NotNull] IModuleData element);

    [NotNull]
    IReadOnlyList<IModuleData> Modules { get; }

    void RemoveModule([NotNull] IModuleData module);
}
