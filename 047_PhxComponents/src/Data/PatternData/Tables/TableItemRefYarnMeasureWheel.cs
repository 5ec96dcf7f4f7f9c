/*
 * Keeps one yarn measure wheel entry of a table: a wheel number, a main node that always exists,
 * and override nodes keyed by single pattern key. The value getters look up the override for the
 * given pattern and fall back to the main node. Changes to the number or to the set of overrides
 * follow one path: AddTransactionTask, SetModified on the owning table, then a WeakEvent. Process
 * replays recorded tasks for undo and redo through the same setter and the AddNode and RemoveNode
 * paths. Save and Load map the item to a versioned XML element with n0, n1 and pb children, and
 * Load fills the fields and the dictionary directly, without tasks or events.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Yarn measure wheel table item: the wheel number, one main node, plus at most one override node
/// per single pattern that replaces the main values for that pattern (as the yarn measure NP item).
/// </summary>
internal class TableItemRefYarnMeasureWheel :
  TableItemRefParameterBase,
  ITableItemRefYarnMeasureWheel,
  ITableItemRefParameterBase<ITableItemRefNodeYarnMeasureWheel>,
  ITableItemRefNodesProviderBase<ITableItemRefNodeYarnMeasureWheel>
{
  /// <summary>
  /// Created in the constructor with an empty key and this item as owner, and never replaced, so
  /// CopyTo and Load write into this instance instead of swapping it.
  /// </summary>
  private readonly TableItemRefNodeYarnMeasureWheel mainNode;
  /// <summary>
  /// Raised for wheel number changes and for base property changes, which the Enum.Parse overloads
  /// below map by name.
  /// </summary>
  private readonly WeakEvent tableItemChangedEvent = new WeakEvent();
  /// <summary>
  /// Raised once per node, after an override node has been added to or removed from the dictionary.
  /// </summary>
  private readonly WeakEvent collectionChangedEvent = new WeakEvent();
  /// <summary>
  /// The main node is never in this dictionary; it is held apart under an empty key.
  /// </summary>
  private readonly Dictionary<Key16, TableItemRefNodeYarnMeasureWheel> nodes = new Dictionary<Key16, TableItemRefNodeYarnMeasureWheel>();
  /// <summary>
  /// Zero is the unset value: Save writes no t0 attribute for it, so after a round trip the field
  /// is 0 again.
  /// </summary>
  private byte yarnMeasureWheelNumber;

  /// <summary>
  /// modifyParent may be null, as it is for a clone; the setter and the node methods then skip
  /// SetModified.
  /// </summary>
  public TableItemRefYarnMeasureWheel(TableRefBase modifyParent)
    : base(modifyParent)
  {
    this.mainNode = new TableItemRefNodeYarnMeasureWheel(this, Key16.Empty);
    this.mainNode.InitDefaults();
  }

  public override ITableItemRefBase PhxCloneIntern()
  {
    // The clone starts without a table, so edits to it mark no table as modified. CopyTo with
    // withKey true then fills it, key included, and because CopyTo leaves overrides out, the clone
    // holds only the main node.
    TableItemRefYarnMeasureWheel target = new TableItemRefYarnMeasureWheel((TableRefBase) null);
    this.CopyTo(target, true);
    return target;
  }

  public ITableItemRefYarnMeasureWheel PhxClone()
  {
    return (ITableItemRefYarnMeasureWheel) this.PhxCloneIntern();
  }

  public event EventHandler<EventArgs<TableItemRefYarnMeasureWheelProperties>> TableItemChanged
  {
    add => this.tableItemChangedEvent.Add(value);
    remove => this.tableItemChangedEvent.Remove(value);
  }

  public event EventHandler<EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeYarnMeasureWheel>> NodesCollectionChanged
  {
    add => this.collectionChangedEvent.Add(value);
    remove => this.collectionChangedEvent.Remove(value);
  }

  public override TableKind Kind => TableKind.YarnMeasureWheel;

  /// <summary>
  /// Null when the item has no parent or when its parent is another kind of table.
  /// </summary>
  [CanBeNull]
  internal new TableRefYarnMeasureWheel Table => this.modifyParent as TableRefYarnMeasureWheel;

  public override bool IsDirectValue => false;

  /// <summary>
  /// Number [1..maxCarriage] of the yarn measure wheel.
  /// </summary>
  public byte YarnMeasureWheelNumber
  {
    get => this.yarnMeasureWheelNumber;
    set
    {
      // Because of this guard, setting the same number records no task and raises no event. Old
      // and new values are recorded before the field changes, so Process can restore either one.
      if (this.yarnMeasureWheelNumber != value)
      {
        this.AddTransactionTask(this.yarnMeasureWheelNumber, value, TableItemRefYarnMeasureWheelProperties.YarnMeasureWheelNumber);
        this.yarnMeasureWheelNumber = value;
        this.modifyParent?.SetModified();
        this.FireTableItemChangedEvent(TableItemRefYarnMeasureWheelProperties.YarnMeasureWheelNumber);
      }
    }
  }

  internal override void Relocate(TableRefBase tableRefBase)
  {
    // Only the override nodes are walked here, and the main node keeps this item as its owner. A
    // null table detaches every override node, and any other table points each override node back
    // at this item.
    base.Relocate(tableRefBase);
    foreach (KeyValuePair<Key16, TableItemRefNodeYarnMeasureWheel> node in this.nodes)
      node.Value.Relocate(tableRefBase != null ? this : null);
  }

  public override void CopyTo(ITableItemRefBase item, bool withKey)
  {
    this.CopyTo((TableItemRefYarnMeasureWheel) item, withKey);
  }

  /// <summary>
  /// Copies the base data, the wheel number and the main node values.
  /// </summary>
  public void CopyTo(TableItemRefYarnMeasureWheel target, bool withKey = false)
  {
    base.CopyTo((TableItemRefBase) target, withKey);
    target.YarnMeasureWheelNumber = this.yarnMeasureWheelNumber;
    // The target's main node is overwritten in place, and its override nodes are left as they
    // were.
    this.mainNode.CopyTo(target.mainNode);
  }

  public override void CopyToWithoutSinglePatternNodes(ITableItemRefBase item, bool withKey)
  {
    // An item of any other type is ignored without error.
    if (item is TableItemRefYarnMeasureWheel target)
      this.CopyTo(target, withKey);
  }

  public void RemoveInvalidNodes(ISinglePatternData[] existingSinglePatterns)
  {
    // Only the ushort part of each key is compared. Example: with patterns keyed 3 and 5 and
    // overrides at 3 and 7, the override at 3 stays and the one at 7 is removed.
    HashSet<ushort> keys = existingSinglePatterns.Select(sp => sp.Key.Key).ToHashSet();
    // A snapshot is enumerated because RemoveNode takes entries out of the dictionary during the
    // loop. Key 0 is skipped, so an entry with that key is never removed here.
    foreach (KeyValuePair<Key16, TableItemRefNodeYarnMeasureWheel> item in this.nodes.ToList())
    {
      if (item.Key.Key != 0 && !keys.Contains(item.Key.Key))
        this.RemoveNode((ITableItemRefNodeYarnMeasureWheel) item.Value);
    }
  }

  public IEnumerable<ITableItemRefNodeYarnMeasureWheel> Nodes
  {
    get
    {
      // Yields lazily, main node first and then the overrides in dictionary order. If the
      // overrides change while a caller is still enumerating, the dictionary enumerator throws.
      yield return this.mainNode;
      foreach (ITableItemRefNodeYarnMeasureWheel node in this.nodes.Values)
        yield return node;
    }
  }

  public ITableItemRefNodeYarnMeasureWheel MainNode => this.mainNode;

  private TableItemRefNodeYarnMeasureWheel NodeOf(ISinglePatternData singlePattern)
  {
    // Example: with an override only for pattern key 4, pattern 4 gets that node and pattern 9
    // gets the main node.
    return this.nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeYarnMeasureWheel node) ? node : this.mainNode;
  }

  /// <summary>
  /// An override node, if present, wins over the main node for all values.
  /// </summary>
  public string GetDescription(ISinglePatternData singlePattern) => this.NodeOf(singlePattern).Description;

  public Key16 GetYYarnCarrierKey(ISinglePatternData singlePattern) => this.NodeOf(singlePattern).YYarnCarrierKey;

  public byte GetYCUNumber(ISinglePatternData singlePattern) => this.NodeOf(singlePattern).YCUNumber;

  public short GetCorrection(ISinglePatternData singlePattern) => this.NodeOf(singlePattern).Correction;

  ITableItemRefNodeYarnMeasureWheel ITableItemRefNodesProviderBase<ITableItemRefNodeYarnMeasureWheel>.CreateNode(Key16 singlePatternKey)
  {
    // The new node has no owner until AddNode relocates it to this item. Until then it is not in
    // Nodes, and no getter sees it.
    return new TableItemRefNodeYarnMeasureWheel(null, singlePatternKey);
  }

  public ITableItemRefNodeYarnMeasureWheel CreateNode(ISinglePatternData singlePattern)
  {
    return new TableItemRefNodeYarnMeasureWheel(null, singlePattern.Key);
  }

  public void AddNode(ITableItemRefNodeYarnMeasureWheel node)
  {
    // The duplicate check runs before the type check, so a second node for the same pattern throws
    // whatever its type. A node of another type that passes this check is silently ignored.
    if (this.nodes.ContainsKey(node.SinglePatternKey))
      throw new ArgumentException("Each single pattern can have only one node", nameof (node));
    if (!(node is TableItemRefNodeYarnMeasureWheel newNode))
      return;
    // The node is attached before it is recorded and stored, so collection handlers see it with
    // this item as owner.
    newNode.Relocate(this);
    lock (this.nodes)
    {
      this.AddTransactionTask<TableItemRefNodeYarnMeasureWheel>(null, newNode, TableItemRefNodesChangeType.Added);
      this.nodes.Add(newNode.SinglePatternKey, newNode);
      this.modifyParent?.SetModified();
    }
    // Raised outside the lock, so handlers can call back into this item.
    this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Added, newNode);
  }

  public void RemoveNode(ITableItemRefNodeYarnMeasureWheel node)
  {
    if (node is TableItemRefNodeYarnMeasureWheel typedNode)
      this.RemoveNode(typedNode.SinglePatternKey);
  }

  public void RemoveNode(ISinglePatternData singlePattern)
  {
    this.RemoveNode(singlePattern.Key);
  }

  public void RemoveNode(Key16 singlePatternKey)
  {
    // An unknown key is a silent no-op: nothing is recorded and no event is raised.
    if (!this.nodes.TryGetValue(singlePatternKey, out TableItemRefNodeYarnMeasureWheel node))
      return;
    bool removed;
    // The lookup and the locked Remove are separate steps. If the entry went away in between,
    // removed is false and nothing is recorded.
    lock (this.nodes)
      removed = this.nodes.Remove(singlePatternKey);
    if (!removed)
      return;
    // The removed node is recorded as the old value, so undo can hand the same instance back to
    // AddNode.
    this.AddTransactionTask<TableItemRefNodeYarnMeasureWheel>(node, null, TableItemRefNodesChangeType.Removed);
    // The node is detached after it is recorded, and the event below carries the already detached
    // node.
    node.Relocate(null);
    this.modifyParent?.SetModified();
    this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, node);
  }

  public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
  {
    // Base properties are handled first; this switch acts only on this item's own property and on
    // node change kinds.
    base.Process(dataTaskRef, processType);
    switch (dataTaskRef.Property)
    {
      case TableItemRefYarnMeasureWheelProperties.YarnMeasureWheelNumber:
        // Goes through the public setter, so the equality guard, SetModified and the change event
        // run as they do for an edit.
        this.YarnMeasureWheelNumber = processType == ProcessType.Undo ? ((IDataTaskRef<byte>) dataTaskRef).OldValue : ((IDataTaskRef<byte>) dataTaskRef).NewValue;
        break;
      case TableItemRefNodesChangeType changeType:
        // Undo of an add and redo of a remove take the node out; the other two put it back.
        var nodeRef = (IDataTaskRef<TableItemRefNodeYarnMeasureWheel>) dataTaskRef;
        // Example: Added with Redo gives true != false, so the recorded new node is added again.
        // Removed with Undo gives false != true, so the recorded old node is put back.
        bool add = (changeType == TableItemRefNodesChangeType.Added) != (processType == ProcessType.Undo);
        if (add)
          this.AddNode(changeType == TableItemRefNodesChangeType.Added ? nodeRef.NewValue : nodeRef.OldValue);
        else
          this.RemoveNode(changeType == TableItemRefNodesChangeType.Added ? nodeRef.NewValue.SinglePatternKey : nodeRef.OldValue.SinglePatternKey);
        break;
    }
  }

  public override bool IsEqual(ITableItemRefBase other)
  {
    // Override nodes are not compared, so two items with the same number and the same main node
    // values are equal whatever overrides they have.
    return other is TableItemRefYarnMeasureWheel wheel && wheel.yarnMeasureWheelNumber == this.yarnMeasureWheelNumber && this.mainNode.IsEqual(wheel.mainNode);
  }

  protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
  {
    // Enum.Parse throws ArgumentException if a base property has no member of the same name in
    // TableItemRefYarnMeasureWheelProperties.
    this.FireTableItemChangedEvent((TableItemRefYarnMeasureWheelProperties) Enum.Parse(typeof (TableItemRefYarnMeasureWheelProperties), property.ToString()));
  }

  protected override void FireTableItemChangedEvent(TableItemRefParameterBaseProperties property)
  {
    this.FireTableItemChangedEvent((TableItemRefYarnMeasureWheelProperties) Enum.Parse(typeof (TableItemRefYarnMeasureWheelProperties), property.ToString()));
  }

  private void FireTableItemChangedEvent(TableItemRefYarnMeasureWheelProperties property)
  {
    this.tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefYarnMeasureWheelProperties>(property));
  }

  private void FireCollectionChangedEvent(TableItemRefNodesChangeType type, TableItemRefNodeYarnMeasureWheel node)
  {
    this.collectionChangedEvent.FireEvent(this, new EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeYarnMeasureWheel>(type, node));
  }

  public override YElement Save(IStorageSchema schema, YElement targetNode)
  {
    // This overload always includes the override nodes.
    return this.Save(schema, targetNode, true);
  }

  /// <summary>
  /// The wheel number is the t0 attribute, the main node n0, the override nodes n1 and the base
  /// data pb; an item without any of them saves as null.
  /// </summary>
  public override YElement Save(IStorageSchema schema, YElement targetNode, bool isWithSubNodes)
  {
    // The schema supplies the format version for this dataset; -1 means the item is not written at
    // all.
    int version = schema[StorageDataIdentifier.dataset329];
    switch (version)
    {
      case -1:
        return null;
      case 1:
        if (this.yarnMeasureWheelNumber != 0)
          targetNode.SetAttributeValue("t0", this.yarnMeasureWheelNumber);
        // The main node is always written, even when it holds only its defaults.
        targetNode.Add(this.mainNode.Save(schema, new YElement("n0")));
        if (isWithSubNodes)
        {
          // Skipped when isWithSubNodes is false, so such a save leaves the overrides out.
          foreach (TableItemRefNodeYarnMeasureWheel node in this.nodes.Values)
            targetNode.Add(node.Save(schema, new YElement("n1")));
        }
        targetNode.Add(base.Save(schema, new YElement("pb")));
        if (targetNode.HasAttributes || targetNode.HasElements)
          targetNode.SetAttributeValue("v", version);
        break;
      default:
        // Any other version from the schema throws, so no unknown layout is written.
        throw new VersionNotFoundException(this.GetType().FullName + ": " + version.ToString());
    }
    return !targetNode.HasAttributes ? null : targetNode;
  }

  public override bool Load(YElement node)
  {
    // A value of -1 means the element carries no readable version.
    switch (node.VersionAttribute())
    {
      case -1:
        FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
        return false;
      case 1:
        for (XmlKind type = node.AttribIteratorXmlKindFirst(); (int) type != -1; type = node.AttribIteratorXmlKindNext())
        {
          switch (type)
          {
            case XmlKind.v:
              break;
            case XmlKind.t0:
              // A t0 that does not parse as a byte is reported, the field keeps its previous
              // value, and loading goes on.
              if (node.AttribIteratorValue(out byte wheelNumber))
                this.yarnMeasureWheelNumber = wheelNumber;
              else
                FileReportWriter.AddError(node.Name.LocalName, type, FileReport.ErrorType.InvalidValue, false);
              break;
            default:
              FileReportWriter.AddWarning(node.Name.LocalName, type, FileReport.WarningType.ValueIgnored);
              break;
          }
        }
        for (XmlKind type = node.ElementIteratorXmlKindFirst(out YElement element); (int) type != -1; type = node.ElementIteratorXmlKindNext(element))
        {
          switch (type)
          {
            case XmlKind.n0:
              // A failing main node aborts the load, and the parts read before it stay in place.
              if (!this.mainNode.Load(element))
                return false;
              break;
            case XmlKind.n1:
              // An override needs a readable pattern key (t0 of the node) to be placed.
              if (!Key16.TryParse(element.Attribute("t0")?.Value, out Key16 singlePatternKey))
                return false;
              var newNode = new TableItemRefNodeYarnMeasureWheel(null, singlePatternKey);
              if (!newNode.Load(element))
                return false;
              // The indexer replaces an earlier override with the same key instead of throwing as
              // AddNode does. No task, SetModified or event happens while loading.
              this.nodes[newNode.SinglePatternKey] = newNode;
              newNode.Relocate(this);
              break;
            case XmlKind.pb:
              if (!base.Load(element))
                return false;
              break;
            default:
              // Unknown child elements only produce a warning and are skipped.
              FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
              break;
          }
        }
        break;
      default:
        // Any version other than -1 and 1 is reported and rejected.
        FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
        return false;
    }
    return true;
  }
}
