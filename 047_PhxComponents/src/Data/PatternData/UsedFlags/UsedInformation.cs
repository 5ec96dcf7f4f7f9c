/*
 * Tracks, for each node of a tree, which keys are referenced by which data objects, across seven
 * categories: table entries grouped by TableKind, modules, color arrangements, module
 * arrangements, pattern elements, yarn elements and single shapes. Each category keeps a map from
 * key to a list of referencing objects. The single Add/Remove methods raise a change event when a
 * key's list goes from empty to non-empty or back, and the bulk Add...References methods replace a
 * node's whole key set in one pass. AddChild and RemoveChild link nodes: a parent subscribes to
 * the child's events and passes a change upward only when neither the parent nor another child
 * still uses the key, so listeners on the root see one combined usage set for the tree. The
 * Is...Used, ...UsedReferences and GetAllUsed... queries cover this node and all its descendants.
 * No event is raised while IoStatus reports loading or cloning.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.UsedFlags
{
  [DebuggerDisplay("UsedInformation: {Presenter}")]
  internal class UsedInformation : IUsedInformation
  {
    /// <summary>
    /// One weak event store per usage category. The matching event accessors below add and remove
    /// handlers here, and the Fire... methods raise them with this instance as sender, which the
    /// parent's OnChild... handlers cast back to UsedInformation.
    /// </summary>
    private readonly WeakEvent tableChangedEvent = new WeakEvent();
    private readonly WeakEvent moduleChangedEvent = new WeakEvent();
    private readonly WeakEvent colorArrangementChangedEvent = new WeakEvent();
    private readonly WeakEvent moduleArrangementChangedEvent = new WeakEvent();
    private readonly WeakEvent patternElementChangedEvent = new WeakEvent();
    private readonly WeakEvent singleShapeChangedEvent = new WeakEvent();
    private readonly WeakEvent yarnElementChangedEvent = new WeakEvent();

    /// <summary>
    /// Child nodes whose usage counts as this node's usage. AddChild, RemoveChild, the Is...Used
    /// checks, the reference queries and the GetAllUsed methods lock on this list object.
    /// </summary>
    private readonly List<UsedInformation> children = new List<UsedInformation>();
    /// <summary>
    /// Table kinds for which children are not consulted. IsTableKeyUsed, AddChild, RemoveChild and
    /// OnChildTableChanged skip child usage for a kind listed here, and TableKeyUsedReferences
    /// yields nothing for it. Nothing in this class adds to it.
    /// </summary>
    protected readonly List<TableKind> lockedChildTableKinds = new List<TableKind>();
    /// <summary>
    /// Maps table kind to key, and key to the objects that reference it. A key can stay mapped to
    /// an empty list when RemoveTableReference empties it while a child still uses that key.
    /// </summary>
    protected readonly Dictionary<TableKind, Dictionary<Key16, List<IDataContract>>> tableEntries = new Dictionary<TableKind, Dictionary<Key16, List<IDataContract>>>();
    /// <summary>
    /// Per-category maps from key to referencing objects. Add appends without a duplicate check, so
    /// an object added twice for a key needs two Remove calls before the list empties and the key
    /// is dropped.
    /// </summary>
    protected readonly Dictionary<Key16, List<IDataContract>> keEntries = new Dictionary<Key16, List<IDataContract>>();
    protected readonly Dictionary<Key16, List<IDataContract>> caEntries = new Dictionary<Key16, List<IDataContract>>();
    protected readonly Dictionary<Key16, List<IDataContract>> maEntries = new Dictionary<Key16, List<IDataContract>>();
    protected readonly Dictionary<Key16, List<IDataContract>> peEntries = new Dictionary<Key16, List<IDataContract>>();
    protected readonly Dictionary<YarnKey, List<IDataContract>> yeEntries = new Dictionary<YarnKey, List<IDataContract>>();
    protected readonly Dictionary<Key16, List<IDataContract>> singleShapeEntries = new Dictionary<Key16, List<IDataContract>>();

    /// <summary>
    /// Stores the presenter only; the node starts with no children and no references.
    /// </summary>
    public UsedInformation(IUsedInformationPresenter thePresenter)
    {
      Presenter = thePresenter;
    }

    public IUsedInformationPresenter Presenter { get; }

    public event EventHandler<global::Phx.EventArgs<TableKind, Key16, bool>> TableChanged
    {
      add => tableChangedEvent.Add(value);

      remove => tableChangedEvent.Remove(value);
    }

    public event EventHandler<EventArgs<Key16, bool>> ModuleChanged
    {
      add => moduleChangedEvent.Add(value);

      remove => moduleChangedEvent.Remove(value);
    }

    public event EventHandler<EventArgs<Key16, bool>> ColorArrangementChanged
    {
      add => colorArrangementChangedEvent.Add(value);

      remove => colorArrangementChangedEvent.Remove(value);
    }

    public event EventHandler<EventArgs<Key16, bool>> ModuleArrangementChanged
    {
      add => moduleArrangementChangedEvent.Add(value);

      remove => moduleArrangementChangedEvent.Remove(value);
    }

    public event EventHandler<EventArgs<Key16, bool>> PatternElementChanged
    {
      add => patternElementChangedEvent.Add(value);

      remove => patternElementChangedEvent.Remove(value);
    }

    public event EventHandler<EventArgs<YarnKey, bool>> YarnElementChanged
    {
      add => yarnElementChangedEvent.Add(value);

      remove => yarnElementChangedEvent.Remove(value);
    }

    public event EventHandler<EventArgs<Key16, bool>> SingleShapeChanged
    {
      add => singleShapeChangedEvent.Add(value);

      remove => singleShapeChangedEvent.Remove(value);
    }

    /// <summary>
    /// Returns the child list object itself, typed as read-only, so it reflects later AddChild and
    /// RemoveChild calls.
    /// </summary>
    public IReadOnlyList<IUsedInformation> Children
    {
      get
      {
        lock (children)
        {
          return children;
        }
      }
    }

    /// <summary>
    /// Records that item references keyValue in table kind, creating the inner map and list on
    /// first use. Only the first reference, when the count goes from 0 to 1, raises TableChanged
    /// with true; later references are stored silently. Children are not consulted here.
    /// </summary>
    public virtual void AddTableReference(TableKind kind, Key16 keyValue, IDataContract item)
    {
      if (!tableEntries.TryGetValue(kind, out var tableEntry))
      {
        tableEntry = tableEntries[kind] = new Dictionary<Key16, List<IDataContract>>();
      }

      if (!tableEntry.TryGetValue(keyValue, out var tableKeyReferences))
      {
        tableEntry[keyValue] = new List<IDataContract>();
        tableKeyReferences = tableEntry[keyValue];
      }

      // For the Color kind, a plating-color or multi-system-color reference that is already listed
      // is not added again. Every other item may appear several times, and each copy then needs
      // its own RemoveTableReference.
      if (tableKeyReferences.Contains(item) &&
          kind == TableKind.Color &&
          (item is TableItemRefPlatingColor ||
          item is TableItemRefMultiSystemColor))
      {
        return;
      }

      tableKeyReferences.Add(item);

      // Example: two different objects reference the same key. The first Add makes the count 1 and
      // fires; the second makes it 2 and fires nothing.
      if (tableKeyReferences.Count == 1)
      {
        FireTableChangedEvent(kind, keyValue, true);
      }
    }

    /// <summary>
    /// Replaces this node's table usage with the key sets in tableKeys. The array index is cast to
    /// TableKind, so slot 0 is the kind whose value is 0. All keys are attributed to the single
    /// stateDataBase object. The caller's array and sets are modified: null slots that get
    /// processed become empty sets, and keys already present are removed from them, so afterwards
    /// each set holds only the newly added keys.
    /// </summary>
    public void AddTableReferences(HashSet<Key16>[] tableKeys, StateDataBase stateDataBase)
    {
      // This one list instance becomes the reference list of every key added in this call.
      var itemList = new List<IDataContract> { stateDataBase };

      for (var idx = 0; idx < tableKeys.Length; idx++)
      {
        var kind = (TableKind)idx;
        tableEntries.TryGetValue(kind, out var tableEntry);

        // A kind is skipped only when it has no incoming keys and no existing entry. An existing
        // entry with a null or empty incoming set has all of its keys removed.
        if (tableKeys[idx]?.Count > 0 || tableEntry != null)
        {
          if (tableEntry == null)
          {
            tableEntry = tableEntries[kind] = new Dictionary<Key16, List<IDataContract>>();
          }

          if (tableKeys[idx] == null)
          {
            tableKeys[idx] = new HashSet<Key16>();
          }

          // ToList snapshots the keys so entries can be removed while looping. Example: existing
          // keys {A,B}, incoming {B,C}. A is removed with a false event; B keeps its old list and
          // is dropped from the incoming set, which leaves {C} for the loop below.
          foreach (var tableEntryKey in tableEntry.Keys.ToList())
          {
            if (!tableKeys[idx].Contains(tableEntryKey))
            {
              // The key is removed whatever its list holds, and without asking the children.
              tableEntry.Remove(tableEntryKey);
              FireTableChangedEvent(kind, tableEntryKey, false);
            }
            else
            {
              tableKeys[idx].Remove(tableEntryKey);
            }
          }

          // Only keys that were not present before reach this loop, so each one raises true once.
          foreach (var tableItem in tableKeys[idx])
          {
            tableEntry[tableItem] = itemList;
            FireTableChangedEvent(kind, tableItem, true);
          }
        }
      }
    }

    /// <summary>
    /// Removes one occurrence of item; an unknown kind, key or item is ignored. When the list
    /// empties, IsTableKeyUsed finds the empty own list and searches the children. The key is
    /// dropped and reported false only if no child uses it; otherwise the empty list stays in
    /// place.
    /// </summary>
    public virtual void RemoveTableReference(TableKind kind, Key16 keyValue, IDataContract item)
    {
      if (!tableEntries.TryGetValue(kind, out var tableEntry))
      {
        return;
      }

      if (!tableEntry.TryGetValue(keyValue, out var tableKeyReferences))
      {
        return;
      }

      if (tableKeyReferences.Contains(item))
      {
        tableKeyReferences.Remove(item);
        if (tableKeyReferences.Count == 0)
        {
          //jetzt nachsehen ob Nachbars Objekt diesen Tabelleneintrag hat
          if (!IsTableKeyUsed(kind, keyValue))
          {
            tableEntry.Remove(keyValue);
            FireTableChangedEvent(kind, keyValue, false);
          }
        }
      }
    }

    /// <summary>
    /// Appends item to the module list for key; duplicates are kept. ModuleChanged fires with true
    /// only for the first reference in this node.
    /// </summary>
    public void AddModuleReference(Key16 key, IDataContract item)
    {
      if (!keEntries.TryGetValue(key, out var keYarnUsedInformation))
      {
        keYarnUsedInformation = keEntries[key] = new List<IDataContract>();
      }

      keYarnUsedInformation.Add(item);
      if (keYarnUsedInformation.Count == 1)
      {
        FireModuleChangedEvent(key, true);
      }
    }

    /// <summary>
    /// Synchronises module usage with moduleKeys, all attributed to state, in the same steps as
    /// AddTableReferences. Stale keys are removed with a false event, keys already present are
    /// taken out of the caller's set, and the rest are added with one shared list and a true event.
    /// Children are not consulted for these events.
    /// </summary>
    public void AddModuleReferences(HashSet<Key16> moduleKeys, IStateDataBase state)
    {
      var itemList = new List<IDataContract> { state };

      foreach (var moduleEntryKey in keEntries.Keys.ToList())
      {
        if (!moduleKeys.Contains(moduleEntryKey))
        {
          keEntries.Remove(moduleEntryKey);
          FireModuleChangedEvent(moduleEntryKey, false);
        }
        else
        {
          moduleKeys.Remove(moduleEntryKey);
        }
      }

      foreach (var moduleKey in moduleKeys)
      {
        keEntries[moduleKey] = itemList;
        FireModuleChangedEvent(moduleKey, true);
      }
    }

    /// <summary>
    /// Removes one occurrence of item. When the list empties, the key is always dropped from
    /// keEntries. The false event then fires only if IsModuleUsed finds no child using the key,
    /// because this node no longer holds it.
    /// </summary>
    public void RemoveModuleReference(Key16 key, IDataContract item)
    {
      if (!keEntries.TryGetValue(key, out var keYarnUsedInformation))
      {
        return;
      }

      if (keYarnUsedInformation.Contains(item))
      {
        keYarnUsedInformation.Remove(item);

        if (keYarnUsedInformation.Count == 0)
        {
          //einmal den Eintrag suchen und löschen falls gefunden
          keEntries.Remove(key);

          //jetzt nachsehen ob Nachbars Objekt diesen Eintrag hat
          if (!IsModuleUsed(key))
          {
            FireModuleChangedEvent(key, false);
          }
        }
      }
    }

    /// <summary>
    /// Same pattern as AddModuleReference: the 0-to-1 transition of a key's list raises
    /// ColorArrangementChanged with true.
    /// </summary>
    public void AddColorArrangementReference(Key16 key, IDataContract item)
    {
      if (!caEntries.TryGetValue(key, out var caUsedInformation))
      {
        caUsedInformation = caEntries[key] = new List<IDataContract>();
      }

      caUsedInformation.Add(item);
      if (caUsedInformation.Count == 1)
      {
        FireColorArrangementChangedEvent(key, true);
      }
    }

    /// <summary>
    /// Bulk replacement for color arrangements, following the steps of AddModuleReferences. The
    /// caller's set loses the keys that were already present.
    /// </summary>
    public void AddColorArrangementReferences(HashSet<Key16> colorArrangementKeys, IStateDataBase state)
    {
      var itemList = new List<IDataContract> { state };

      foreach (var caEntryKey in caEntries.Keys.ToList())
      {
        if (!colorArrangementKeys.Contains(caEntryKey))
        {
          caEntries.Remove(caEntryKey);
          FireColorArrangementChangedEvent(caEntryKey, false);
        }
        else
        {
          colorArrangementKeys.Remove(caEntryKey);
        }
      }

      foreach (var caKey in colorArrangementKeys)
      {
        caEntries[caKey] = itemList;
        FireColorArrangementChangedEvent(caKey, true);
      }
    }

    /// <summary>
    /// Drops one reference. An emptied key leaves caEntries, and the false event is held back while
    /// any child still uses the key.
    /// </summary>
    public void RemoveColorArrangementReference(Key16 key, IDataContract item)
    {
      if (!caEntries.TryGetValue(key, out var caUsedInformation))
      {
        return;
      }

      if (caUsedInformation.Contains(item))
      {
        caUsedInformation.Remove(item);

        if (caUsedInformation.Count == 0)
        {
          //einmal den Eintrag suchen und löschen falls gefunden
          caEntries.Remove(key);

          //jetzt nachsehen ob Nachbars Objekt diesen Eintrag hat
          if (!IsColorArrangementUsed(key))
          {
            FireColorArrangementChangedEvent(key, false);
          }
        }
      }
    }

    /// <summary>
    /// Module arrangement counterpart of AddModuleReference. Only the first reference to a key in
    /// this node fires.
    /// </summary>
    public void AddModuleArrangementReference(Key16 key, IDataContract item)
    {
      if (!maEntries.TryGetValue(key, out var maUsedInformation))
      {
        maUsedInformation = maEntries[key] = new List<IDataContract>();
      }

      maUsedInformation.Add(item);
      if (maUsedInformation.Count == 1)
      {
        FireModuleArrangementChangedEvent(key, true);
      }
    }

    /// <summary>
    /// Bulk replacement for module arrangements. Stale keys fire false, new keys fire true and
    /// share one list, and the caller's set is trimmed to the new keys.
    /// </summary>
    public void AddModuleArrangementReferences(HashSet<Key16> moduleArrangementKeys, IStateDataBase state)
    {
      var itemList = new List<IDataContract> { state };

      foreach (var maEntryKey in maEntries.Keys.ToList())
      {
        if (!moduleArrangementKeys.Contains(maEntryKey))
        {
          maEntries.Remove(maEntryKey);
          FireModuleArrangementChangedEvent(maEntryKey, false);
        }
        else
        {
          moduleArrangementKeys.Remove(maEntryKey);
        }
      }

      foreach (var maKey in moduleArrangementKeys)
      {
        maEntries[maKey] = itemList;
        FireModuleArrangementChangedEvent(maKey, true);
      }
    }

    /// <summary>
    /// Drops one reference. The key leaves maEntries when its list empties, but it is reported
    /// unreferenced only if no child uses it.
    /// </summary>
    public void RemoveModuleArrangementReference(Key16 key, IDataContract item)
    {
      if (!maEntries.TryGetValue(key, out var maUsedInformation))
      {
        return;
      }

      if (maUsedInformation.Contains(item))
      {
        maUsedInformation.Remove(item);

        if (maUsedInformation.Count == 0)
        {
          //einmal den Eintrag suchen und löschen falls gefunden
          maEntries.Remove(key);

          //jetzt nachsehen ob Nachbars Objekt diesen Eintrag hat
          if (!IsModuleArrangementUsed(key))
          {
            FireModuleArrangementChangedEvent(key, false);
          }
        }
      }
    }

    /// <summary>
    /// Pattern element counterpart of AddModuleReference. Duplicates are kept, and only the first
    /// reference fires.
    /// </summary>
    public void AddPatternElementReference(Key16 key, IDataContract item)
    {
      if (!peEntries.TryGetValue(key, out var peUsedInformation))
      {
        peUsedInformation = peEntries[key] = new List<IDataContract>();
      }

      peUsedInformation.Add(item);
      if (peUsedInformation.Count == 1)
      {
        FirePatternElementChangedEvent(key, true);
      }
    }

    /// <summary>
    /// Drops one reference. An emptied key is removed, and the false event depends on
    /// IsPatternElementUsed finding no child that uses it.
    /// </summary>
    public void RemovePatternElementReference(Key16 key, IDataContract item)
    {
      if (!peEntries.TryGetValue(key, out var peUsedInformation))
      {
        return;
      }

      if (peUsedInformation.Contains(item))
      {
        peUsedInformation.Remove(item);

        if (peUsedInformation.Count == 0)
        {
          //einmal den Eintrag suchen und löschen falls gefunden
          peEntries.Remove(key);

          //jetzt nachsehen ob Nachbars Objekt diesen Eintrag hat
          if (!IsPatternElementUsed(key))
          {
            FirePatternElementChangedEvent(key, false);
          }
        }
      }
    }

    /// <summary>
    /// Keyed by YarnKey rather than Key16; otherwise the same as AddModuleReference.
    /// </summary>
    public void AddYarnElementReference(YarnKey key, IDataContract item)
    {
      if (!yeEntries.TryGetValue(key, out var keYeUsedInformation))
      {
        keYeUsedInformation = yeEntries[key] = new List<IDataContract>();
      }

      keYeUsedInformation.Add(item);
      if (keYeUsedInformation.Count == 1)
      {
        FireYarnElementChangedEvent(key, true);
      }
    }

    /// <summary>
    /// When the list empties, the key is dropped and YarnElementChanged with false is raised
    /// directly, with no check of the children.
    /// </summary>
    public void RemoveYarnElementReference(YarnKey key, IDataContract item)
    {
      if (!yeEntries.TryGetValue(key, out var keYeUsedInformation))
      {
        return;
      }

      if (keYeUsedInformation.Contains(item))
      {
        keYeUsedInformation.Remove(item);

        if (keYeUsedInformation.Count == 0)
        {
          //einmal den Eintrag suchen und löschen falls gefunden
          yeEntries.Remove(key);

          FireYarnElementChangedEvent(key, false);
        }
      }
    }

    /// <summary>
    /// Single shape counterpart of AddModuleReference; the first reference to a key fires with
    /// true.
    /// </summary>
    public void AddSingleShapeReference(Key16 key, IDataContract item)
    {
      if (!singleShapeEntries.TryGetValue(key, out var singleShapeInformation))
      {
        singleShapeInformation = singleShapeEntries[key] = new List<IDataContract>();
      }

      singleShapeInformation.Add(item);
      if (singleShapeInformation.Count == 1)
      {
        FireSingleShapeChangedEvent(key, true);
      }
    }

    /// <summary>
    /// When the list empties, the key is dropped and SingleShapeChanged with false is raised
    /// without consulting children.
    /// </summary>
    public void RemoveSingleShapeReference(Key16 key, IDataContract item)
    {
      if (!singleShapeEntries.TryGetValue(key, out var singleShapeInformation))
      {
        return;
      }

      if (singleShapeInformation.Contains(item))
      {
        singleShapeInformation.Remove(item);

        if (singleShapeInformation.Count == 0)
        {
          //einmal den Eintrag suchen und löschen falls gefunden
          singleShapeEntries.Remove(key);

          FireSingleShapeChangedEvent(key, false);
        }
      }
    }

    /// <summary>
    /// True if this node holds at least one reference for the key in that kind, or, unless the kind
    /// is locked, any child does (each child applies the same rule to its own children). A key
    /// whose own list is empty counts as unused at this level.
    /// </summary>
    public bool IsTableKeyUsed(TableKind kind, Key16 key)
    {
      if (tableEntries.TryGetValue(kind, out var tableEntry))
      {
        if (tableEntry.TryGetValue(key, out var tableKeyReferences))
        {
          if (tableKeyReferences.Count > 0)
          {
            return true;
          }
        }
      }

      if (!lockedChildTableKinds.Contains(kind))
      {
        lock (children)
        {
          foreach (var usedInformation in children)
          {
            if (usedInformation.IsTableKeyUsed(kind, key))
            {
              return true;
            }
          }
        }
      }

      return false;
    }

    public static bool VerifyUnsupportedTableKinds(TableKind kind)
    {
      switch (kind)
      {
        // other version: case TableKind.MachineFolder: (no such kind here)
        // other version: case TableKind.MaPosition: (no such kind here)
        // other version: case TableKind.MaPositionSchema: (no such kind here)
        // other version: case TableKind.KeyUsage: (no such kind here)
        // other version: case TableKind.KeChangeSchema: (no such kind here)
        // other version: case TableKind.KeChangeSchemata: (no such kind here)
        // other version: case TableKind.BarPositionSchema: (no such kind here)
        // other version: case TableKind.OneOverNStrategy: (no such kind here)
        // other version: case TableKind.ProductionPosition: (no such kind here)
        // other version: case TableKind.PatternPosition: (no such kind here)
        // other version: case TableKind.KemaPosition: (no such kind here)
        // other version: case TableKind.KeFinishForm: (no such kind here)
        // other version: case TableKind.VisionSetupValues: (no such kind here)
          // return false;
      }

      return true;
    }

    /// <summary>
    /// Lazily yields this node's references for the key, then each child's, depth first. Because
    /// this is an iterator, the children lock is taken when enumeration reaches it and is held
    /// while the caller handles each child reference, until enumeration ends or the enumerator is
    /// disposed.
    /// </summary>
    public IEnumerable<IDataContract> TableKeyUsedReferences(TableKind kind, Key16 key)
    {
      if (!lockedChildTableKinds.Contains(kind))
      {
        if (tableEntries.TryGetValue(kind, out var tableEntry))
        {
          if (tableEntry.TryGetValue(key, out var tableKeyReferences))
          {
            foreach (var reference in tableKeyReferences)
            {
              yield return reference;
            }
          }
        }

        lock (children)
        {
          foreach (var child in children)
          {
            foreach (var reference in child.TableKeyUsedReferences(kind, key))
            {
              yield return reference;
            }
          }
        }
      }
    }

    /// <summary>
    /// Builds the merged table of this node and all descendants through GetAllUsedTables, then
    /// returns the keys for kind, or an empty array if no node uses that kind. The merge does not
    /// look at lockedChildTableKinds, so locked kinds come back with their children's keys.
    /// </summary>
    public IReadOnlyCollection<Key16> GetUsedTableKeys(TableKind kind)
    {
      foreach (var usedTable in GetAllUsedTables())
      {
        if (usedTable.Key == kind)
        {
          return usedTable.Value.Keys;
        }
      }

      return Array.Empty<Key16>();
    }

    /// <summary>
    /// Checks the own module list first, then asks each child under the lock, which recurses
    /// through descendants. The first hit returns true.
    /// </summary>
    public bool IsModuleUsed(Key16 key)
    {
      if (keEntries.TryGetValue(key, out var keyUsedInformation))
      {
        if (keyUsedInformation.Count > 0)
        {
          return true;
        }
      }

      lock (children)
      {
        foreach (var usedInformation in children)
        {
          if (usedInformation.IsModuleUsed(key))
          {
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Delegates with key.UnFlaggedKey, so the lookup uses only that Key16 value.
    /// </summary>
    public bool IsModuleUsed(KeKey16 key)
    {
      return IsModuleUsed(key.UnFlaggedKey);
    }

    /// <summary>
    /// Yields own references first, then each child's recursively. The same object appears more
    /// than once if it is listed several times, in one node or in several. The children lock is
    /// held across the yields of child references.
    /// </summary>
    public IEnumerable<IDataContract> ModuleUsedReferences(Key16 key)
    {
      if (keEntries.TryGetValue(key, out var keyUsedInformation))
      {
        foreach (var reference in keyUsedInformation)
        {
          yield return reference;
        }
      }

      lock (children)
      {
        foreach (var child in children)
        {
          foreach (var reference in child.ModuleUsedReferences(key))
          {
            yield return reference;
          }
        }
      }
    }

    /// <summary>
    /// Delegates with key.UnFlaggedKey, like the KeKey16 overload of IsModuleUsed.
    /// </summary>
    public IEnumerable<IDataContract> ModuleUsedReferences(KeKey16 key)
    {
      return ModuleUsedReferences(key.UnFlaggedKey);
    }

    /// <summary>
    /// Own color arrangement list first, then each child recursively; true on the first node with a
    /// non-empty list.
    /// </summary>
    public bool IsColorArrangementUsed(Key16 key)
    {
      if (caEntries.TryGetValue(key, out var keyUsedInformation))
      {
        if (keyUsedInformation.Count > 0)
        {
          return true;
        }
      }

      lock (children)
      {
        foreach (var usedInformation in children)
        {
          if (usedInformation.IsColorArrangementUsed(key))
          {
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Own references, then each child's depth first; the children lock is held while child
    /// references are being consumed.
    /// </summary>
    public IEnumerable<IDataContract> ColorArrangementUsedReferences(Key16 key)
    {
      if (caEntries.TryGetValue(key, out var keyUsedInformation))
      {
        foreach (var reference in keyUsedInformation)
        {
          yield return reference;
        }
      }

      lock (children)
      {
        foreach (var child in children)
        {
          foreach (var reference in child.ColorArrangementUsedReferences(key))
          {
            yield return reference;
          }
        }
      }
    }

    /// <summary>
    /// Same recursive check for module arrangements. Unlike the table check, no kind is excluded
    /// here.
    /// </summary>
    public bool IsModuleArrangementUsed(Key16 key)
    {
      if (maEntries.TryGetValue(key, out var keyUsedInformation))
      {
        if (keyUsedInformation.Count > 0)
        {
          return true;
        }
      }

      lock (children)
      {
        foreach (var usedInformation in children)
        {
          if (usedInformation.IsModuleArrangementUsed(key))
          {
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Depth-first yield of module arrangement references from this node and its descendants.
    /// </summary>
    public IEnumerable<IDataContract> ModuleArrangementUsedReferences(Key16 key)
    {
      if (maEntries.TryGetValue(key, out var keyUsedInformation))
      {
        foreach (var reference in keyUsedInformation)
        {
          yield return reference;
        }
      }

      lock (children)
      {
        foreach (var child in children)
        {
          foreach (var reference in child.ModuleArrangementUsedReferences(key))
          {
            yield return reference;
          }
        }
      }
    }

    /// <summary>
    /// Same recursive check for pattern elements.
    /// </summary>
    public bool IsPatternElementUsed(Key16 key)
    {
      if (peEntries.TryGetValue(key, out var keyUsedInformation))
      {
        if (keyUsedInformation.Count > 0)
        {
          return true;
        }
      }

      lock (children)
      {
        foreach (var usedInformation in children)
        {
          if (usedInformation.IsPatternElementUsed(key))
          {
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Same recursive check for yarn elements, keyed by YarnKey.
    /// </summary>
    public bool IsYarnElementUsed(YarnKey key)
    {
      if (yeEntries.TryGetValue(key, out var keyUsedInformation))
      {
        if (keyUsedInformation.Count > 0)
        {
          return true;
        }
      }

      lock (children)
      {
        foreach (var usedInformation in children)
        {
          if (usedInformation.IsYarnElementUsed(key))
          {
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Collects own yarn keys, then every child's recursively, into one list without removing
    /// duplicates. Example: this node and one child both use key Y, so Y appears twice in the
    /// result.
    /// </summary>
    public IReadOnlyList<YarnKey> GetAllUsedYarnKeys()
    {
      var yarnKeys = yeEntries.Keys.ToList();

      lock (children)
      {
        foreach (var child in children)
        {
          yarnKeys.AddRange(child.GetAllUsedYarnKeys());
        }
      }

      return yarnKeys;
    }

    /// <summary>
    /// Depth-first yield of yarn references from this node and its descendants.
    /// </summary>
    public IEnumerable<IDataContract> YarnElementUsedReferences(YarnKey key)
    {
      if (yeEntries.TryGetValue(key, out var keyUsedInformation))
      {
        foreach (var reference in keyUsedInformation)
        {
          yield return reference;
        }
      }

      lock (children)
      {
        foreach (var child in children)
        {
          foreach (var reference in child.YarnElementUsedReferences(key))
          {
            yield return reference;
          }
        }
      }
    }

    /// <summary>
    /// Depth-first yield of pattern element references; the children lock is held across the child
    /// part of the enumeration.
    /// </summary>
    public IEnumerable<IDataContract> PatternElementUsedReferences(Key16 key)
    {
      if (peEntries.TryGetValue(key, out var keyUsedInformation))
      {
        foreach (var reference in keyUsedInformation)
        {
          yield return reference;
        }
      }

      lock (children)
      {
        foreach (var child in children)
        {
          foreach (var reference in child.PatternElementUsedReferences(key))
          {
            yield return reference;
          }
        }
      }
    }

    /// <summary>
    /// Same recursive check for single shapes.
    /// </summary>
    public bool IsSingleShapeUsed(Key16 key)
    {
      if (singleShapeEntries.TryGetValue(key, out var keyUsedInformation))
      {
        if (keyUsedInformation.Count > 0)
        {
          return true;
        }
      }

      lock (children)
      {
        foreach (var usedInformation in children)
        {
          if (usedInformation.IsSingleShapeUsed(key))
          {
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Depth-first yield of single shape references from this node and its descendants.
    /// </summary>
    public IEnumerable<IDataContract> SingleShapeUsedReferences(Key16 key)
    {
      if (singleShapeEntries.TryGetValue(key, out var keyUsedInformation))
      {
        foreach (var reference in keyUsedInformation)
        {
          yield return reference;
        }
      }

      lock (children)
      {
        foreach (var child in children)
        {
          foreach (var reference in child.SingleShapeUsedReferences(key))
          {
            yield return reference;
          }
        }
      }
    }

    /// <summary>
    /// Returns a copy made of new dictionaries and lists that hold the same reference objects, so
    /// the caller can change the result without affecting this node. All descendants are merged in
    /// by appending their references to the matching key. Example: one object in this node and
    /// another in a child reference key K, so K ends with a two-element list. Keys with empty own
    /// lists appear with empty lists.
    /// </summary>
    public Dictionary<TableKind, Dictionary<Key16, List<IDataContract>>> GetAllUsedTables()
    {
      var result = new Dictionary<TableKind, Dictionary<Key16, List<IDataContract>>>();
      foreach (var tablePair in tableEntries)
      {
        result[tablePair.Key] = new Dictionary<Key16, List<IDataContract>>();
        foreach (var keyReferences in tablePair.Value)
        {
          result[tablePair.Key][keyReferences.Key] = new List<IDataContract>();
          foreach (var reference in keyReferences.Value)
          {
            result[tablePair.Key][keyReferences.Key].Add(reference);
          }
        }
      }

      lock (children)
      {
        foreach (var child in children)
        {
          MergeChild(result, child);
        }
      }

      return result;

      // Adds the child's own table references, then recurses into the child's children, so
      // descendants at any depth are merged.
      void MergeChild(Dictionary<TableKind, Dictionary<Key16, List<IDataContract>>> target, UsedInformation child)
      {
        foreach (var childTable in child.tableEntries)
        {
          if (!target.TryGetValue(childTable.Key, out var targetTable))
          {
            targetTable = target[childTable.Key] = new Dictionary<Key16, List<IDataContract>>();
          }

          foreach (var childKeyGroup in childTable.Value)
          {
            if (!targetTable.TryGetValue(childKeyGroup.Key, out var targetKeyGroup))
            {
              targetKeyGroup = targetTable[childKeyGroup.Key] = new List<IDataContract>();
            }

            foreach (var item in childKeyGroup.Value)
            {
              targetKeyGroup.Add(item);
            }
          }
        }

        foreach (var grandChild in child.children)
        {
          MergeChild(target, grandChild);
        }
      }
    }

    /// <summary>
    /// Copies the own module lists with ToList, then merges all descendants the same way
    /// GetAllUsedTables does. A list may hold the same object more than once.
    /// </summary>
    public Dictionary<Key16, List<IDataContract>> GetAllUsedKe()
    {
      var result = new Dictionary<Key16, List<IDataContract>>();
      foreach (var key16 in keEntries)
      {
        result.Add(key16.Key, key16.Value.ToList());
      }

      lock (children)
      {
        foreach (var child in children)
        {
          MergeChild(result, child);
        }
      }

      return result;

      void MergeChild(Dictionary<Key16, List<IDataContract>> target, UsedInformation child)
      {
        foreach (var key16 in child.keEntries)
        {
          if (!target.TryGetValue(key16.Key, out var targetKey16Group))
          {
            targetKey16Group = target[key16.Key] = new List<IDataContract>();
          }

          foreach (var item in key16.Value)
          {
            targetKey16Group.Add(item);
          }
        }

        foreach (var grandChild in child.children)
        {
          MergeChild(target, grandChild);
        }
      }
    }

    /// <summary>
    /// Yields the keys of the merged module map, so each key appears once even if several nodes use
    /// it. The whole map is built when enumeration starts.
    /// </summary>
    public IEnumerable<Key16> GetUsedKnittingElementKeys()
    {
      foreach (var pair in GetAllUsedKe())
      {
        yield return pair.Key;
      }
    }

    /// <summary>
    /// Merged copy of color arrangement usage for this node and all descendants, built like
    /// GetAllUsedKe.
    /// </summary>
    public Dictionary<Key16, List<IDataContract>> GetAllUsedCa()
    {
      var result = new Dictionary<Key16, List<IDataContract>>();
      foreach (var key16 in caEntries)
      {
        result.Add(key16.Key, key16.Value.ToList());
      }

      lock (children)
      {
        foreach (var child in children)
        {
          MergeChild(result, child);
        }
      }

      return result;

      void MergeChild(Dictionary<Key16, List<IDataContract>> target, UsedInformation child)
      {
        foreach (var key16 in child.caEntries)
        {
          if (!target.TryGetValue(key16.Key, out var targetKey16Group))
          {
            targetKey16Group = target[key16.Key] = new List<IDataContract>();
          }

          foreach (var item in key16.Value)
          {
            targetKey16Group.Add(item);
          }
        }

        foreach (var grandChild in child.children)
        {
          MergeChild(target, grandChild);
        }
      }
    }

    /// <summary>
    /// Distinct color arrangement keys across the subtree, taken from GetAllUsedCa.
    /// </summary>
    public IEnumerable<Key16> GetUsedColorArrangementsKeys()
    {
      foreach (var pair in GetAllUsedCa())
      {
        yield return pair.Key;
      }
    }

    /// <summary>
    /// Merged copy of module arrangement usage for this node and all descendants.
    /// </summary>
    public Dictionary<Key16, List<IDataContract>> GetAllUsedMa()
    {
      var result = new Dictionary<Key16, List<IDataContract>>();
      foreach (var key16 in maEntries)
      {
        result.Add(key16.Key, key16.Value.ToList());
      }

      lock (children)
      {
        foreach (var child in children)
        {
          MergeChild(result, child);
        }
      }

      return result;

      void MergeChild(Dictionary<Key16, List<IDataContract>> target, UsedInformation child)
      {
        foreach (var key16 in child.maEntries)
        {
          if (!target.TryGetValue(key16.Key, out var targetKey16Group))
          {
            targetKey16Group = target[key16.Key] = new List<IDataContract>();
          }

          foreach (var item in key16.Value)
          {
            targetKey16Group.Add(item);
          }
        }

        foreach (var grandChild in child.children)
        {
          MergeChild(target, grandChild);
        }
      }
    }

    /// <summary>
    /// Distinct module arrangement keys across the subtree, taken from GetAllUsedMa.
    /// </summary>
    public IEnumerable<Key16> GetUsedModuleArrangementsKeys()
    {
      foreach (var pair in GetAllUsedMa())
      {
        yield return pair.Key;
      }
    }

    /// <summary>
    /// Does nothing in this class; because it is virtual, a derived type can override it.
    /// </summary>
    public virtual void CreateHtmlReportOfAllUsedItems()
    {
    }

    public virtual void CreateHtmlReportOfUsedItemsPerNode()
    {
    }

    /// <summary>
    /// Merged copy of pattern element usage for this node and all descendants.
    /// </summary>
    public Dictionary<Key16, List<IDataContract>> GetAllUsedPe()
    {
      var result = new Dictionary<Key16, List<IDataContract>>();
      foreach (var key16 in peEntries)
      {
        result.Add(key16.Key, key16.Value.ToList());
      }

      lock (children)
      {
        foreach (var child in children)
        {
          MergeChild(result, child);
        }
      }

      return result;

      void MergeChild(Dictionary<Key16, List<IDataContract>> target, UsedInformation child)
      {
        foreach (var key16 in child.peEntries)
        {
          if (!target.TryGetValue(key16.Key, out var targetKey16Group))
          {
            targetKey16Group = target[key16.Key] = new List<IDataContract>();
          }

          foreach (var item in key16.Value)
          {
            targetKey16Group.Add(item);
          }
        }

        foreach (var grandChild in child.children)
        {
          MergeChild(target, grandChild);
        }
      }
    }

    /// <summary>
    /// Merged copy of yarn usage keyed by YarnKey. A key used in several nodes appears once, with
    /// all of their references in its list.
    /// </summary>
    public Dictionary<YarnKey, List<IDataContract>> GetAllUsedYe()
    {
      var result = new Dictionary<YarnKey, List<IDataContract>>();
      foreach (var key16 in yeEntries)
      {
        result.Add(key16.Key, key16.Value.ToList());
      }

      lock (children)
      {
        foreach (var child in children)
        {
          MergeChild(result, child);
        }
      }

      return result;

      void MergeChild(Dictionary<YarnKey, List<IDataContract>> target, UsedInformation child)
      {
        foreach (var key16 in child.yeEntries)
        {
          if (!target.TryGetValue(key16.Key, out var targetKey16Group))
          {
            targetKey16Group = target[key16.Key] = new List<IDataContract>();
          }

          foreach (var item in key16.Value)
          {
            targetKey16Group.Add(item);
          }
        }

        foreach (var grandChild in child.children)
        {
          MergeChild(target, grandChild);
        }
      }
    }

    /// <summary>
    /// Merged copy of single shape usage. It is protected, unlike the other GetAllUsed methods;
    /// AddChild and RemoveChild call it on the child.
    /// </summary>
    protected Dictionary<Key16, List<IDataContract>> GetAllUsedSingleShapes()
    {
      var result = new Dictionary<Key16, List<IDataContract>>();
      foreach (var shape in singleShapeEntries)
      {
        result.Add(shape.Key, shape.Value.ToList());
      }

      lock (children)
      {
        foreach (var child in children)
        {
          MergeChild(result, child);
        }
      }

      return result;

      void MergeChild(Dictionary<Key16, List<IDataContract>> target, UsedInformation child)
      {
        foreach (var key16 in child.singleShapeEntries)
        {
          if (!target.TryGetValue(key16.Key, out var targetKey16Group))
          {
            targetKey16Group = target[key16.Key] = new List<IDataContract>();
          }

          foreach (var item in key16.Value)
          {
            targetKey16Group.Add(item);
          }
        }

        foreach (var grandChild in child.children)
        {
          MergeChild(target, grandChild);
        }
      }
    }

    /// <summary>
    /// Attaches child in three steps: subscribe to its seven events, report upward each key the
    /// child's subtree uses that this node and its existing children do not already use, and only
    /// then add it to the list. The order matters. The Is...Used checks run before the child is
    /// listed, so they report only prior usage; listing it first would make every check true and
    /// suppress every event.
    /// </summary>
    internal void AddChild([NotNull] UsedInformation child)
    {
      child.TableChanged += OnChildTableChanged;
      child.ModuleChanged += OnChildKnittingElementChanged;
      child.ColorArrangementChanged += OnChildColorArrangementChanged;
      child.ModuleArrangementChanged += OnChildModuleArrangementChanged;
      child.PatternElementChanged += OnChildPatternElementChanged;
      child.YarnElementChanged += OnChildYarnElementChanged;
      child.SingleShapeChanged += OnChildSingleShapeChanged;

      // Example: the child uses table key K. If neither this node nor an existing child uses K,
      // this node fires TableChanged with (kind, K, true). Locked kinds are skipped.
      foreach (var usedTable in child.GetAllUsedTables())
      {
        if (!lockedChildTableKinds.Contains(usedTable.Key))
        {
          foreach (var key in usedTable.Value.Keys)
          {
            if (!IsTableKeyUsed(usedTable.Key, key))
            {
              FireTableChangedEvent(usedTable.Key, key, true);
            }
          }
        }
      }

      foreach (var pair in child.GetAllUsedKe())
      {
        if (!IsModuleUsed(pair.Key))
        {
          FireModuleChangedEvent(pair.Key, true);
        }
      }

      foreach (var pair in child.GetAllUsedCa())
      {
        if (!IsColorArrangementUsed(pair.Key))
        {
          FireColorArrangementChangedEvent(pair.Key, true);
        }
      }

      foreach (var pair in child.GetAllUsedMa())
      {
        if (!IsModuleArrangementUsed(pair.Key))
        {
          FireModuleArrangementChangedEvent(pair.Key, true);
        }
      }

      foreach (var pair in child.GetAllUsedPe())
      {
        if (!IsPatternElementUsed(pair.Key))
        {
          FirePatternElementChangedEvent(pair.Key, true);
        }
      }

      foreach (var pair in child.GetAllUsedYe())
      {
        if (!IsYarnElementUsed(pair.Key))
        {
          FireYarnElementChangedEvent(pair.Key, true);
        }
      }

      foreach (var pair in child.GetAllUsedSingleShapes())
      {
        if (!IsSingleShapeUsed(pair.Key))
        {
          FireSingleShapeChangedEvent(pair.Key, true);
        }
      }

      // The child becomes part of the Is...Used results only from here on.
      lock (children)
      {
        children.Add(child);
      }
    }

    /// <summary>
    /// Detaches child if it is listed; otherwise it returns at once. Under the lock it unsubscribes
    /// and removes the child. Then, for each key the child's subtree used, it fires false when this
    /// node and the remaining children no longer use that key. Removing first keeps the departing
    /// child's usage out of those checks.
    /// </summary>
    internal virtual void RemoveChild([NotNull] UsedInformation child)
    {
      lock (children)
      {
        if (!children.Contains(child))
        {
          return;
        }

        child.TableChanged -= OnChildTableChanged;
        child.ModuleChanged -= OnChildKnittingElementChanged;
        child.ColorArrangementChanged -= OnChildColorArrangementChanged;
        child.ModuleArrangementChanged -= OnChildModuleArrangementChanged;
        child.PatternElementChanged -= OnChildPatternElementChanged;
        child.YarnElementChanged -= OnChildYarnElementChanged;
        child.SingleShapeChanged -= OnChildSingleShapeChanged;
        children.Remove(child);
      }

      // The child's merged table still lists its keys after removal, which lets each one be
      // re-checked against what remains.
      foreach (var usedTable in child.GetAllUsedTables())
      {
        foreach (var key in usedTable.Value.Keys)
        {
          if (!lockedChildTableKinds.Contains(usedTable.Key))
          {
            if (!IsTableKeyUsed(usedTable.Key, key))
            {
              FireTableChangedEvent(usedTable.Key, key, false);
            }
          }
        }
      }

      foreach (var pair in child.GetAllUsedKe())
      {
        if (!IsModuleUsed(pair.Key))
        {
          FireModuleChangedEvent(pair.Key, false);
        }
      }

      foreach (var pair in child.GetAllUsedCa())
      {
        if (!IsColorArrangementUsed(pair.Key))
        {
          FireColorArrangementChangedEvent(pair.Key, false);
        }
      }

      foreach (var pair in child.GetAllUsedMa())
      {
        if (!IsModuleArrangementUsed(pair.Key))
        {
          FireModuleArrangementChangedEvent(pair.Key, false);
        }
      }

      foreach (var pair in child.GetAllUsedPe())
      {
        if (!IsPatternElementUsed(pair.Key))
        {
          FirePatternElementChangedEvent(pair.Key, false);
        }
      }

      foreach (var pair in child.GetAllUsedYe())
      {
        if (!IsYarnElementUsed(pair.Key))
        {
          FireYarnElementChangedEvent(pair.Key, false);
        }
      }

      foreach (var pair in child.GetAllUsedSingleShapes())
      {
        if (!IsSingleShapeUsed(pair.Key))
        {
          FireSingleShapeChangedEvent(pair.Key, false);
        }
      }
    }

    /// <summary>
    /// Passes a child's table change upward only when it changes what this level reports. It is
    /// ignored for locked kinds, and it is held back when this node has its own reference or
    /// another child uses the key. Example: child A loses its last reference to K while child B
    /// still uses K. The loop finds B, nothing fires, and listeners still see K as used.
    /// </summary>
    protected virtual void OnChildTableChanged(object sender, global::Phx.EventArgs<TableKind, Key16, bool> eventArgs)
    {
      // The cast throws if the sender is not a UsedInformation. The sender is left out of the
      // sibling loop because the event already reports its new state.
      var child = (UsedInformation)sender;
      var kind = eventArgs.FirstArgument;
      var key = eventArgs.SecondArgument;
      var isReferenced = eventArgs.ThirdArgument;

      if (lockedChildTableKinds.Contains(kind))
      {
        return;
      }

      if (tableEntries.TryGetValue(kind, out var tableEntry))
      {
        if (tableEntry.TryGetValue(key, out var tableKeyReferences))
        {
          // With an own reference present, the key was already reported as used at this level, so
          // neither a true nor a false from a child changes it.
          if (tableKeyReferences.Count > 0)
          {
            return;
          }
        }
      }

      //auch in den anderen child's nachsehen ob der Eintrag die Tabelle nutzt
      lock (children)
      {
        foreach (var usedInformation in children)
        {
          if (usedInformation != child && usedInformation.IsTableKeyUsed(kind, key))
          {
            return;
          }
        }
      }

      //von dieser Instanz zurückgemeldet
      FireTableChangedEvent(kind, key, isReferenced);
    }

    /// <summary>
    /// Module changes from a child follow the same rule: they pass upward only when this node has
    /// no own reference and no other child uses the key. There is no locked-kind check here.
    /// </summary>
    private void OnChildKnittingElementChanged(object sender, EventArgs<Key16, bool> eventArgs)
    {
      var child = (UsedInformation)sender;
      var key = eventArgs.FirstArgument;
      var isReferenced = eventArgs.SecondArgument;

      if (keEntries.TryGetValue(key, out var keyUsedInformation))
      {
        if (keyUsedInformation.Count > 0)
        {
          return;
        }
      }

      lock (children)
      {
        foreach (var usedInformation in children)
        {
          if (usedInformation != child && usedInformation.IsModuleUsed(key))
          {
            return;
          }
        }
      }

      FireModuleChangedEvent(key, isReferenced);
    }

    /// <summary>
    /// Color arrangement changes from a child pass upward under the same own-reference and sibling
    /// checks.
    /// </summary>
    private void OnChildColorArrangementChanged(object sender, EventArgs<Key16, bool> eventArgs)
    {
      var child = (UsedInformation)sender;
      var key = eventArgs.FirstArgument;
      var isReferenced = eventArgs.SecondArgument;

      if (caEntries.TryGetValue(key, out var keyUsedInformation))
      {
        if (keyUsedInformation.Count > 0)
        {
          return;
        }
      }

      lock (children)
      {
        foreach (var usedInformation in children)
        {
          if (usedInformation != child && usedInformation.IsColorArrangementUsed(key))
          {
            return;
          }
        }
      }

      FireColorArrangementChangedEvent(key, isReferenced);
    }

    /// <summary>
    /// Module arrangement changes from a child pass upward under the same own-reference and sibling
    /// checks.
    /// </summary>
    private void OnChildModuleArrangementChanged(object sender, EventArgs<Key16, bool> eventArgs)
    {
      var child = (UsedInformation)sender;
      var key = eventArgs.FirstArgument;
      var isReferenced = eventArgs.SecondArgument;

      if (maEntries.TryGetValue(key, out var keyUsedInformation))
      {
        if (keyUsedInformation.Count > 0)
        {
          return;
        }
      }

      lock (children)
      {
        foreach (var usedInformation in children)
        {
          if (usedInformation != child && usedInformation.IsModuleArrangementUsed(key))
          {
            return;
          }
        }
      }

      FireModuleArrangementChangedEvent(key, isReferenced);
    }

    /// <summary>
    /// Yarn changes from a child pass upward only if neither this node nor a sibling still uses the
    /// YarnKey.
    /// </summary>
    private void OnChildYarnElementChanged(object sender, EventArgs<YarnKey, bool> eventArgs)
    {
      var child = (UsedInformation)sender;
      var key = eventArgs.FirstArgument;
      var isReferenced = eventArgs.SecondArgument;

      if (yeEntries.TryGetValue(key, out var keyUsedInformation) && keyUsedInformation.Count > 0)
      {
        return;
      }

      lock (children)
      {
        foreach (var usedInformation in children)
        {
          if (usedInformation != child && usedInformation.IsYarnElementUsed(key))
          {
            return;
          }
        }
      }

      FireYarnElementChangedEvent(key, isReferenced);
    }

    /// <summary>
    /// Pattern element changes from a child pass upward only if neither this node nor a sibling
    /// still uses the key.
    /// </summary>
    private void OnChildPatternElementChanged(object sender, EventArgs<Key16, bool> eventArgs)
    {
      var child = (UsedInformation)sender;
      var key = eventArgs.FirstArgument;
      var isReferenced = eventArgs.SecondArgument;

      if (peEntries.TryGetValue(key, out var keyUsedInformation) && keyUsedInformation.Count > 0)
      {
        return;
      }

      lock (children)
      {
        foreach (var usedInformation in children)
        {
          if (usedInformation != child && usedInformation.IsPatternElementUsed(key))
          {
            return;
          }
        }
      }

      FirePatternElementChangedEvent(key, isReferenced);
    }

    /// <summary>
    /// Single shape changes from a child pass upward only if neither this node nor a sibling still
    /// uses the key.
    /// </summary>
    private void OnChildSingleShapeChanged(object sender, EventArgs<Key16, bool> eventArgs)
    {
      var child = (UsedInformation)sender;
      var key = eventArgs.FirstArgument;
      var isReferenced = eventArgs.SecondArgument;

      if (singleShapeEntries.TryGetValue(key, out var keyUsedInformation) && keyUsedInformation.Count > 0)
      {
        return;
      }

      lock (children)
      {
        foreach (var usedInformation in children)
        {
          if (usedInformation != child && usedInformation.IsSingleShapeUsed(key))
          {
            return;
          }
        }
      }

      FireSingleShapeChangedEvent(key, isReferenced);
    }

    /// <summary>
    /// Every table notification from this node goes through here. While
    /// IoStatus.IsLoadingOrCloningActive is true the event is dropped, not stored, so listeners
    /// never see changes made during loading or cloning. Because it is virtual, a derived type can
    /// override it.
    /// </summary>
    protected virtual void FireTableChangedEvent(TableKind kind, Key16 key, bool isReferenced)
    {
      if (!IoStatus.IsLoadingOrCloningActive)
      {
        tableChangedEvent.FireEvent(this, new global::Phx.EventArgs<TableKind, Key16, bool>(kind, key, isReferenced));
      }
    }

    /// <summary>
    /// Same loading and cloning suppression for module changes.
    /// </summary>
    protected virtual void FireModuleChangedEvent(Key16 key, bool isReferenced)
    {
      if (!IoStatus.IsLoadingOrCloningActive)
      {
        moduleChangedEvent.FireEvent(this, new EventArgs<Key16, bool>(key, isReferenced));
      }
    }

    /// <summary>
    /// Same suppression for color arrangement changes.
    /// </summary>
    protected virtual void FireColorArrangementChangedEvent(Key16 key, bool isReferenced)
    {
      if (!IoStatus.IsLoadingOrCloningActive)
      {
        colorArrangementChangedEvent.FireEvent(this, new EventArgs<Key16, bool>(key, isReferenced));
      }
    }

    /// <summary>
    /// Same suppression for module arrangement changes.
    /// </summary>
    protected virtual void FireModuleArrangementChangedEvent(Key16 key, bool isReferenced)
    {
      if (!IoStatus.IsLoadingOrCloningActive)
      {
        moduleArrangementChangedEvent.FireEvent(this, new EventArgs<Key16, bool>(key, isReferenced));
      }
    }

    /// <summary>
    /// Same suppression for pattern element changes.
    /// </summary>
    protected virtual void FirePatternElementChangedEvent(Key16 key, bool isReferenced)
    {
      if (!IoStatus.IsLoadingOrCloningActive)
      {
        patternElementChangedEvent.FireEvent(this, new EventArgs<Key16, bool>(key, isReferenced));
      }
    }

    /// <summary>
    /// Same suppression for yarn changes, with a YarnKey argument.
    /// </summary>
    protected virtual void FireYarnElementChangedEvent(YarnKey key, bool isReferenced)
    {
      if (!IoStatus.IsLoadingOrCloningActive)
      {
        yarnElementChangedEvent.FireEvent(this, new EventArgs<YarnKey, bool>(key, isReferenced));
      }
    }

    /// <summary>
    /// Same suppression for single shape changes.
    /// </summary>
    protected virtual void FireSingleShapeChangedEvent(Key16 key, bool isReferenced)
    {
      if (!IoStatus.IsLoadingOrCloningActive)
      {
        singleShapeChangedEvent.FireEvent(this, new EventArgs<Key16, bool>(key, isReferenced));
      }
    }
  }
}
