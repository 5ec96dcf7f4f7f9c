/*
 * Models one yarn-measure table item as a fixed main node with default settings plus a dictionary
 * of per-pattern override nodes keyed by single-pattern key. The Get methods return an override's
 * value when the pattern has one and otherwise fall back to the main node. AddNode and the
 * RemoveNode overloads keep the dictionary, the nodes' owner links, a transaction record, the
 * parent's modified flag and the NodesCollectionChanged event in step. Save writes the main node,
 * the overrides and the base data as child elements, and Load rebuilds them, attaching each loaded
 * override to this item. Relocate passes a change of table on to the override nodes.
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

internal class TableItemRefYarnMeasureNp : 
  TableItemRefParameterBase,
  ITableItemRefYarnMeasureNp,
  ITableItemRefParameterBase<ITableItemRefNodeYarnMeasureNp>,
  ITableItemRefParameterBase,
  ITableItemRefBase,
  IDataContractRef,
  IDataContract,
  IPhxCloneable<ITableItemRefBase>,
  IComparable,
  ITableItemRefNodesProviderBase<ITableItemRefNodeYarnMeasureNp>,
  ITableItemRefNodesProviderBase
{
  /// <summary>
  /// Created bound to this item with Key16.Empty and never stored in the dictionary; it supplies
  /// every value that no override covers.
  /// </summary>
  private readonly TableItemRefNodeYarnMeasureNp mainNode;
  private readonly WeakEvent tableItemChangedEvent = new WeakEvent();
  private readonly WeakEvent collectionChangedEvent = new WeakEvent();
  /// <summary>
  /// Holds at most one override per pattern key. Add and remove change it while holding a lock on
  /// the dictionary itself.
  /// </summary>
  private readonly Dictionary<Key16, TableItemRefNodeYarnMeasureNp> nodes = new Dictionary<Key16, TableItemRefNodeYarnMeasureNp>();

  public TableItemRefYarnMeasureNp(TableRefBase modifyParent)
    : base(modifyParent)
  {
    this.mainNode = new TableItemRefNodeYarnMeasureNp(this, Key16.Empty);
    this.mainNode.InitDefaults();
  }

  public override ITableItemRefBase PhxCloneIntern()
  {
    // The clone starts with no parent table and is filled through CopyTo with its key included.
    TableItemRefYarnMeasureNp target = new TableItemRefYarnMeasureNp((TableRefBase) null);
    this.CopyTo((ITableItemRefBase) target, true);
    return (ITableItemRefBase) target;
  }

  public ITableItemRefYarnMeasureNp PhxClone()
  {
    return (ITableItemRefYarnMeasureNp) this.PhxCloneIntern();
  }

  public event EventHandler<EventArgs<TableItemRefYarnMeasureNpProperties>> TableItemChanged
  {
    add => this.tableItemChangedEvent.Add((Delegate) value);
    remove => this.tableItemChangedEvent.Remove((Delegate) value);
  }

  public event EventHandler<EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeYarnMeasureNp>> NodesCollectionChanged
  {
    add => this.collectionChangedEvent.Add((Delegate) value);
    remove => this.collectionChangedEvent.Remove((Delegate) value);
  }

  public override TableKind Kind => TableKind.YarnMeasureNp;

  [CanBeNull]
  internal TableRefYarnMeasureNp Table => (TableRefYarnMeasureNp) this.modifyParent;

  public override bool IsDirectValue => false;

  /// <summary>
  /// When the new table is null the override nodes are detached; otherwise they point back to this
  /// item. The main node keeps its owner from construction.
  /// </summary>
  internal override void Relocate(TableRefBase tableRefBase)
  {
    base.Relocate(tableRefBase);
    foreach (KeyValuePair<Key16, TableItemRefNodeYarnMeasureNp> node in this.nodes)
      node.Value.Relocate(tableRefBase != null ? this : (TableItemRefYarnMeasureNp) null);
  }

  public override void CopyTo(ITableItemRefBase item, bool withKey)
  {
    this.CopyTo((TableItemRefYarnMeasureNp) item, withKey);
  }

  public override void CopyToWithoutSinglePatternNodes(ITableItemRefBase item, bool withKey)
  {
    // Does nothing when the target is another item type; otherwise only base data is copied, so
    // the target's nodes are left untouched.
    if (!(item is TableItemRefYarnMeasureNp target))
      return;
    base.CopyTo((TableItemRefBase) target, withKey);
  }

  /// <summary>
  /// Removes each override whose key is non-zero and missing from the given patterns. For example,
  /// existing patterns {3, 7} and overrides {3, 5} remove only 5, through RemoveNode so each
  /// removal is recorded and announced. The loop runs over a ToList snapshot because RemoveNode
  /// changes the dictionary.
  /// </summary>
  public void RemoveInvalidNodes(ISinglePatternData[] existingSinglePatterns)
  {
    HashSet<ushort> hashSet = ((IEnumerable<ISinglePatternData>) existingSinglePatterns).Select<ISinglePatternData, ushort>((Func<ISinglePatternData, ushort>) (sp => sp.Key.Key)).ToHashSet<ushort>();
    foreach (KeyValuePair<Key16, TableItemRefNodeYarnMeasureNp> keyValuePair in this.nodes.ToList<KeyValuePair<Key16, TableItemRefNodeYarnMeasureNp>>())
    {
      KeyValuePair<Key16, TableItemRefNodeYarnMeasureNp> item = keyValuePair;
      if (item.Key.Key != (ushort) 0 && !hashSet.Contains(item.Key.Key))
        this.RemoveNode((ITableItemRefNodeYarnMeasureNp) item.Value);
    }
  }

  public void CopyTo(TableItemRefYarnMeasureNp target, bool withKey = false)
  {
    base.CopyTo((TableItemRefBase) target, withKey);
  }

  /// <summary>
  /// Yields the main node first, then the overrides in dictionary order.
  /// </summary>
  public IEnumerable<ITableItemRefNodeYarnMeasureNp> Nodes
  {
    get
    {
      yield return (ITableItemRefNodeYarnMeasureNp) this.mainNode;
      foreach (ITableItemRefNodeYarnMeasureNp nodeYarnMeasureNp in this.nodes.Values)
        yield return nodeYarnMeasureNp;
    }
  }

  public ITableItemRefNodeYarnMeasureNp MainNode => (ITableItemRefNodeYarnMeasureNp) this.mainNode;

  /// <summary>
  /// For example, with an override for pattern 4 whose front key is 12 and a main front key of 9,
  /// pattern 4 gives 12 and pattern 8 gives 9.
  /// </summary>
  public Key16 GetStitchLengthKeyFront(ISinglePatternData singlePattern)
  {
    TableItemRefNodeYarnMeasureNp itemRefNodeYarnMeasureNp;
    return this.nodes.TryGetValue(singlePattern.Key, out itemRefNodeYarnMeasureNp) ? itemRefNodeYarnMeasureNp.StitchLengthKeyFront : this.mainNode.StitchLengthKeyFront;
  }

  public Key16 GetStitchLengthKeyRear(ISinglePatternData singlePattern)
  {
    TableItemRefNodeYarnMeasureNp itemRefNodeYarnMeasureNp;
    return this.nodes.TryGetValue(singlePattern.Key, out itemRefNodeYarnMeasureNp) ? itemRefNodeYarnMeasureNp.StitchLengthKeyRear : this.mainNode.StitchLengthKeyRear;
  }

  public byte GetWheelNumber(ISinglePatternData singlePattern)
  {
    TableItemRefNodeYarnMeasureNp itemRefNodeYarnMeasureNp;
    return this.nodes.TryGetValue(singlePattern.Key, out itemRefNodeYarnMeasureNp) ? itemRefNodeYarnMeasureNp.WheelNumber : this.mainNode.WheelNumber;
  }

  public bool GetIsActive(ISinglePatternData singlePattern)
  {
    TableItemRefNodeYarnMeasureNp itemRefNodeYarnMeasureNp;
    return this.nodes.TryGetValue(singlePattern.Key, out itemRefNodeYarnMeasureNp) ? itemRefNodeYarnMeasureNp.IsActive : this.mainNode.IsActive;
  }

  /// <summary>
  /// All three CreateNode forms return a detached node with no owner; it joins the item only
  /// through AddNode.
  /// </summary>
  ITableItemRefNodeYarnMeasureNp ITableItemRefNodesProviderBase<ITableItemRefNodeYarnMeasureNp>.CreateNode(
    Key16 singlePatternKey)
  {
    return (ITableItemRefNodeYarnMeasureNp) new TableItemRefNodeYarnMeasureNp((TableItemRefYarnMeasureNp) null, singlePatternKey);
  }

  internal static TableItemRefNodeYarnMeasureNp CreateNode(Key16 singlePatternKey)
  {
    return new TableItemRefNodeYarnMeasureNp((TableItemRefYarnMeasureNp) null, singlePatternKey);
  }

  public ITableItemRefNodeYarnMeasureNp CreateNode(ISinglePatternData singlePattern)
  {
    return (ITableItemRefNodeYarnMeasureNp) new TableItemRefNodeYarnMeasureNp((TableItemRefYarnMeasureNp) null, singlePattern.Key);
  }

  /// <summary>
  /// A duplicate key throws before the type check, while a node of another implementation type is
  /// silently ignored. The node is bound to this item first. The transaction task records the
  /// change from no node to the new node before the dictionary is updated. The event fires after
  /// the lock is released.
  /// </summary>
  public void AddNode(ITableItemRefNodeYarnMeasureNp node)
  {
    if (this.nodes.ContainsKey(node.SinglePatternKey))
      throw new ArgumentException("Each single pattern can have only one node", nameof (node));
    if (!(node is TableItemRefNodeYarnMeasureNp newNode))
      return;
    newNode.Relocate(this);
    lock (this.nodes)
    {
      this.AddTransactionTask<TableItemRefNodeYarnMeasureNp>((TableItemRefNodeYarnMeasureNp) null, newNode, (Enum) TableItemRefNodesChangeType.Added);
      this.nodes.Add(newNode.SinglePatternKey, newNode);
      TableRefBase tableRefBase = this.modifyParent;
      if (tableRefBase != null)
        tableRefBase.SetModified();
    }
    this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Added, newNode);
  }

  /// <summary>
  /// Removes whatever entry is stored under the node's key. Only when an entry was removed does it
  /// record the change from the node to none, detach the node, mark the table modified and raise
  /// Removed.
  /// </summary>
  public void RemoveNode(ITableItemRefNodeYarnMeasureNp node)
  {
    if (!(node is TableItemRefNodeYarnMeasureNp refNodeYarnMeasureNp))
      return;
    bool removed;
    lock (this.nodes)
      removed = this.nodes.Remove(refNodeYarnMeasureNp.SinglePatternKey);
    if (!removed)
      return;
    this.AddTransactionTask<TableItemRefNodeYarnMeasureNp>(refNodeYarnMeasureNp, (TableItemRefNodeYarnMeasureNp) null, (Enum) TableItemRefNodesChangeType.Removed);
    refNodeYarnMeasureNp.Relocate((TableItemRefYarnMeasureNp) null);
    TableRefBase modifyParent = this.modifyParent;
    if (modifyParent != null)
      modifyParent.SetModified();
    this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, refNodeYarnMeasureNp);
  }

  public void RemoveNode(ISinglePatternData singlePattern)
  {
    TableItemRefNodeYarnMeasureNp itemRefNodeYarnMeasureNp;
    // The node is looked up first so that the removed instance can be recorded, detached and
    // reported; the steps after that match the node overload.
    if (!this.nodes.TryGetValue(singlePattern.Key, out itemRefNodeYarnMeasureNp))
      return;
    bool removed;
    lock (this.nodes)
      removed = this.nodes.Remove(singlePattern.Key);
    if (!removed)
      return;
    this.AddTransactionTask<TableItemRefNodeYarnMeasureNp>(itemRefNodeYarnMeasureNp, (TableItemRefNodeYarnMeasureNp) null, (Enum) TableItemRefNodesChangeType.Removed);
    itemRefNodeYarnMeasureNp.Relocate((TableItemRefYarnMeasureNp) null);
    TableRefBase modifyParent = this.modifyParent;
    if (modifyParent != null)
      modifyParent.SetModified();
    this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, itemRefNodeYarnMeasureNp);
  }

  public void RemoveNode(Key16 singlePatternKey)
  {
    TableItemRefNodeYarnMeasureNp itemRefNodeYarnMeasureNp;
    if (!this.nodes.TryGetValue(singlePatternKey, out itemRefNodeYarnMeasureNp))
      return;
    bool removed;
    lock (this.nodes)
      removed = this.nodes.Remove(singlePatternKey);
    if (!removed)
      return;
    this.AddTransactionTask<TableItemRefNodeYarnMeasureNp>(itemRefNodeYarnMeasureNp, (TableItemRefNodeYarnMeasureNp) null, (Enum) TableItemRefNodesChangeType.Removed);
    itemRefNodeYarnMeasureNp.Relocate((TableItemRefYarnMeasureNp) null);
    TableRefBase modifyParent = this.modifyParent;
    if (modifyParent != null)
      modifyParent.SetModified();
    this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, itemRefNodeYarnMeasureNp);
  }

  /// <summary>
  /// Compares only the two main nodes' four settings; override nodes and base data do not affect
  /// the result.
  /// </summary>
  public override bool IsEqual(ITableItemRefBase other)
  {
    return other is TableItemRefYarnMeasureNp yarnMeasureNp && yarnMeasureNp.MainNode.StitchLengthKeyFront.Key == this.MainNode.StitchLengthKeyFront.Key && yarnMeasureNp.MainNode.StitchLengthKeyRear.Key == this.MainNode.StitchLengthKeyRear.Key && (int) yarnMeasureNp.MainNode.WheelNumber == (int) this.MainNode.WheelNumber && yarnMeasureNp.MainNode.IsActive == this.MainNode.IsActive;
  }

  protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
  {
    // Converts a base-class property into this class's enum by member name; Enum.Parse throws
    // ArgumentException if the name does not exist here.
    this.FireTableItemChangedEvent((TableItemRefYarnMeasureNpProperties) Enum.Parse(typeof (TableItemRefYarnMeasureNpProperties), property.ToString()));
  }

  protected override void FireTableItemChangedEvent(TableItemRefParameterBaseProperties property)
  {
    this.FireTableItemChangedEvent((TableItemRefYarnMeasureNpProperties) Enum.Parse(typeof (TableItemRefYarnMeasureNpProperties), property.ToString()));
  }

  private void FireTableItemChangedEvent(TableItemRefYarnMeasureNpProperties property)
  {
    this.tableItemChangedEvent.FireEvent(new object[2]
    {
      (object) this,
      (object) new EventArgs<TableItemRefYarnMeasureNpProperties>(property)
    });
  }

  private void FireCollectionChangedEvent(
    TableItemRefNodesChangeType type,
    TableItemRefNodeYarnMeasureNp node)
  {
    this.collectionChangedEvent.FireEvent(new object[2]
    {
      (object) this,
      (object) new EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeYarnMeasureNp>(type, (ITableItemRefNodeYarnMeasureNp) node)
    });
  }

  public override YElement Save(IStorageSchema schema, YElement targetNode)
  {
    // By default the override nodes are included.
    return this.Save(schema, targetNode, true);
  }

  /// <summary>
  /// For version 1 this writes the main node as n0, each override as n1 when isWithSubNodes is
  /// true, and the base data as pb. "v" is set whenever any attribute or child exists, so the
  /// element is returned whenever something was written.
  /// </summary>
  public override YElement Save(IStorageSchema schema, YElement targetNode, bool isWithSubNodes)
  {
    int version = schema[StorageDataIdentifier.dataset337];
    switch (version)
    {
      case -1:
        return (YElement) null;
      case 1:
        targetNode.Add((object) this.mainNode.Save(schema, new YElement("n0")));
        if (isWithSubNodes)
        {
          foreach (TableItemRefNodeYarnMeasureNp measureNpNode in this.nodes.Values)
            targetNode.Add((object) measureNpNode.Save(schema, new YElement("n1")));
        }
        targetNode.Add((object) base.Save(schema, new YElement("pb")));
        if (targetNode.HasAttributes || targetNode.HasElements)
        {
          targetNode.SetAttributeValue("v", version);
          break;
        }
        break;
      default:
        throw new VersionNotFoundException(this.GetType().FullName + ": " + version.ToString());
    }
    return !targetNode.HasAttributes ? (YElement) null : targetNode;
  }

  public override bool Load(YElement node)
  {
    switch (node.VersionAttribute())
    {
      case -1:
        FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
        return false;
      case 1:
        // Attributes other than "v" carry no data here and only raise warnings.
        XmlKind type = node.AttribIteratorXmlKindFirst();
        while ((int) type != -1)
        {
          if (type != XmlKind.v)
            FileReportWriter.AddWarning(node.Name.LocalName, (Enum) type, FileReport.WarningType.ValueIgnored);
          type = node.AttribIteratorXmlKindNext();
        }
        YElement yElement;
        // Children are handled in document order, and the first one that fails stops Load with
        // false, leaving the earlier children already applied.
        XmlKind type1 = node.ElementIteratorXmlKindFirst(out yElement);
        while ((int) type1 != -1)
        {
          switch (type1)
          {
            case XmlKind.n0:
              if (!this.mainNode.Load(yElement))
                return false;
              break;
            case XmlKind.n1:
              Key16 idValue;
              // The key is read from t0 up front so that the node is created with its key before
              // it loads its other settings; a missing or unparsable key aborts the load.
              if (!Key16.TryParse(yElement.Attribute("t0")?.Value, out idValue))
                return false;
              TableItemRefNodeYarnMeasureNp newItem = TableItemRefYarnMeasureNp.CreateNode(idValue);
              if (!newItem.Load(yElement))
                return false;
              // Uses the indexer, so a repeated key in the file replaces the earlier node instead
              // of throwing. Unlike AddNode, this records no transaction task, marks nothing
              // modified and raises no event.
              this.nodes[newItem.SinglePatternKey] = newItem;
              newItem.Relocate(this);
              break;
            case XmlKind.pb:
              if (!base.Load(yElement))
                return false;
              break;
            default:
              FileReportWriter.AddWarning(node.Name.LocalName, yElement.Name.LocalName, FileReport.WarningType.ValueIgnored);
              break;
          }
          type1 = node.ElementIteratorXmlKindNext(yElement);
        }
        break;
      default:
        FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
        return false;
    }
    return true;
  }
}
