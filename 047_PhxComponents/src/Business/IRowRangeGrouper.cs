using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Phx.Components.Business;

/// <summary>
/// A row range grouper is used for a knitting element or a module to create a list of keys with which the pattern element regions
/// can be accessed. Each row range can build a group. Groups can contain subkeys.
/// </summary>
[Guid("38425414-8ec6-4196-9b2a-d23221da5827")]
public interface IRowRangeGrouper
{
    bool CreateRowRangeGroups(IRegionizedModuleData ke);
    /// <summary>
    /// The result may be null, so callers must check it before enumerating the subkeys of a key.
    /// </summary>
    [CanBeNull]
    IEnumerable<Key16> GetAvailableSubKeys(Key16 key);
    bool IsUsed(Key16 key);
    bool HasEntries { get; }
}

/// <summary>
/// A cache storing module <see cref="IRowRangeGrouper"/> instances and defining access on the kind of new tables.
/// </summary>
[Guid("d2ec8896-6fd0-4f73-8616-bf64616de1d0")]
public interface IRowRangeGrouperCache
{
    void Load(XElement node);
    void Add(ModuleRegionKind regionKind, IRowRangeGrouper grouper);
    /// <summary>
    /// The indexer may return null for a region kind that has no grouper; GetExistingRegions lists
    /// the kinds that do.
    /// </summary>
    [CanBeNull]
    IRowRangeGrouper this[ModuleRegionKind regionKind] { get; }
    IEnumerable<ModuleRegionKind> GetExistingRegions();
    /// <summary>
    /// Save writes into the passed target node and returns an XElement, the counterpart of Load.
    /// </summary>
    XElement Save(XElement targetNode);
}
