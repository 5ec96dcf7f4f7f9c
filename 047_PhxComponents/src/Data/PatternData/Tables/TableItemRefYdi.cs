/*
 * Holds one parameter table item made of a type, an optional index, a main node and extra nodes
 * keyed by single-pattern key, where each extra node can override main-node values for one
 * pattern. Each setter and node add or remove follows the same order: record a transaction task
 * with old and new values, mark the owning table modified, fire a local event, then publish a
 * modify message when IoStatus allows it. Process replays those recorded tasks for undo and redo
 * through the same setters and node methods. Lookups such as GetDescription and GetPositionLeft
 * start from the main node and let a pattern's node override it when that node holds a non-null
 * value. Save and Load map the item to a version-2 element: attributes t0 and t1, child n0 for the
 * main node, n1 for each extra node and pb for the base data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Linq.Extensions;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Messages;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables.TableExtensions;
using Phx.Components.Infrastructure;
using Phx.Translation;

namespace Phx.Components.Data.PatternData.Tables
{
  internal class TableItemRefYdi : TableItemRefParameterBase, ITableItemRefYdi
  {
    /// <summary>
    /// Value 0 is treated as "not set": the setter ignores it, Save omits it and Load replaces it
    /// with Index.
    /// </summary>
    private TableItemYdiType itemType;
    /// <summary>
    /// Null means no index; Save then writes no t1 attribute.
    /// </summary>
    private ushort? ydiIndex;
    /// <summary>
    /// Backs TableItemChanged; raised by FireTableItemChangedEvent after every property change,
    /// including base-class changes that are mapped by name.
    /// </summary>
    private readonly WeakEvent tableItemChangedEvent = new();
    private readonly WeakEvent collectionChangedEvent = new();
    /// <summary>
    /// Keyed by Key16.Empty and kept out of the dictionary, so it cannot be removed and Nodes
    /// always yields it first.
    /// </summary>
    private readonly TableItemRefNodeYdi mainNode;
    /// <summary>
    /// One node per single-pattern key; AddNode rejects duplicates, and writes happen under a lock
    /// on this dictionary.
    /// </summary>
    private readonly Dictionary<Key16, TableItemRefNodeYdi> nodes = new();

    #region Constructors/Factory

    /// <summary>
    /// The parent may be null, as for clones; Table then returns null and SetModified calls are
    /// skipped through the null-conditional operator.
    /// </summary>
    public TableItemRefYdi(TableRefBase modifyParent)
      : base(modifyParent)
    {
      this.mainNode = new TableItemRefNodeYdi(this, Key16.Empty);
      // Gives the main node its default values before any Load or CopyTo overwrites them.
      this.mainNode.InitDefaults();
    }

    /// <summary>
    /// The clone has no parent table, so its changes mark nothing modified; withKey true carries
    /// the key over as well.
    /// </summary>
    public override ITableItemRefBase PhxCloneIntern()
    {
      var clone = new TableItemRefYdi(null);
      this.CopyTo(clone, true);
      return clone;
    }

    public ITableItemRefYdi PhxClone()
    {
      return (ITableItemRefYdi)this.PhxCloneIntern();
    }

    #endregion

    # region Events

    /// <inheritdoc />
    public event EventHandler<EventArgs<TableItemRefYdiProperties>> TableItemChanged
    {
      add { this.tableItemChangedEvent.Add(value); }
      remove { this.tableItemChangedEvent.Remove(value); }
    }

    /// <inheritdoc />
    public event EventHandler<EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeYdi>> NodesCollectionChanged
    {
      add { this.collectionChangedEvent.Add(value); }
      remove { this.collectionChangedEvent.Remove(value); }
    }

    #endregion
    #region PublicProperties

    /// <inheritdoc />
    public override TableKind Kind
    {
      get { return TableKind.Ydi; }
    }

    /// <summary>
    /// A plain cast of the parent, so it is null for a parentless item and would throw if the
    /// parent were a different table kind.
    /// </summary>
    [CanBeNull]
    internal TableRefYdi Table
    {
      get { return (TableRefYdi)this.modifyParent; }
    }

    #endregion

    /// <inheritdoc />
    public override string ToString()
    {
      // Appends the main node's description after it is looked up as a translation id.
      return base.ToString() + " " + TranslationManager.GetTextByGID(this.mainNode.Description);
    }

    # region Generish Methods

    /// <inheritdoc />
    internal override void Relocate(TableRefBase tableRefBase)
    {
      base.Relocate(tableRefBase);

      // Extra nodes are pointed back at this item while it has a table and detached when it is
      // moved to none.
      foreach (var valuePair in this.nodes)
      {
        valuePair.Value.Relocate(tableRefBase != null ? this : null);
      }
    }

    #endregion

    # region ITableItemRefYdi

    ///<inheritdoc />
    public override bool IsDirectValue
    {
      // Only the Yd type counts as a direct value; CreateNode then seeds new nodes from the main
      // node.
      get { return this.itemType == TableItemYdiType.Yd; }
    }

    ///<inheritdoc />
    [System.Xml.Serialization.XmlIgnore]
    public TableItemYdiType ItemType
    {
      get { return this.itemType; }
      set
      {
        // Assigning the current value or 0 does nothing at all: no transaction, no event and no
        // message.
        if (this.itemType != value && value != (TableItemYdiType)0 /* TableItemYdiType.Undefined: other version; no member holds 0 */)
        {
          // The old value is recorded before the field changes so Process can restore it on undo.
          this.AddTransactionTask(this.itemType, value, TableItemRefYdiProperties.ItemType);
          this.itemType = value;
          this.modifyParent?.SetModified();
          this.FireTableItemChangedEvent(TableItemRefYdiProperties.ItemType);
          // The broadcast is gated by a global IoStatus flag, while the local event above always
          // fires.
          if (IoStatus.IsSendModificationToOutOfDate)
            EventAggregator.MultiPublish(new TableItemModifyMessage(this));
        }
      }
    }

    ///<inheritdoc />
    public ushort? YdiIndex
    {
      get { return this.ydiIndex; }
      set
      {
        // Null to null and equal values are skipped; Nullable equality compares the wrapped
        // values.
        if (this.ydiIndex != value)
        {
          this.AddTransactionTask(this.ydiIndex, value, TableItemRefYdiProperties.YdiIndex);
          this.ydiIndex = value;
          this.modifyParent?.SetModified();
          this.FireTableItemChangedEvent(TableItemRefYdiProperties.YdiIndex);
          if (IoStatus.IsSendModificationToOutOfDate)
            EventAggregator.MultiPublish(new TableItemModifyMessage(this));
        }
      }
    }

    /// <inheritdoc />
    public IEnumerable<ITableItemRefNodeYdi> Nodes
    {
      get
      {
        // Yields lazily without taking the lock, so adding or removing nodes while a caller is
        // still enumerating throws from the dictionary enumerator.
        yield return this.mainNode;

        foreach (var node in this.nodes.Values)
        {
          yield return node;
        }
      }
    }

    /// <inheritdoc />
    public ITableItemRefNodeYdi MainNode
    {
      get { return this.mainNode; }
    }

    /// <inheritdoc />
    public ITableItemRefNodeYdi CreateNode(Key16 singlePatternKey)
    {
      // The new node has no parent and is not stored; the caller must pass it to AddNode.
      var tableItemRefNodeYdi = new TableItemRefNodeYdi(null, singlePatternKey);

      // For direct values the new node starts with the main node's values, so it begins as a copy
      // that can then be edited.
      if (this.IsDirectValue)
      {
        this.mainNode.CopyTo(tableItemRefNodeYdi, false);
      }

      return tableItemRefNodeYdi;
    }

    /// <inheritdoc />
    public ITableItemRefNodeYdi CreateNode(ISinglePatternData singlePattern)
    {
      var tableItemRefNodeYdi = new TableItemRefNodeYdi(null, singlePattern.Key);

      if (this.IsDirectValue)
      {
        this.mainNode.CopyTo(tableItemRefNodeYdi, false);
      }

      return tableItemRefNodeYdi;
    }

    /// <inheritdoc />
    public void AddNode(ITableItemRefNodeYdi node)
    {
      // Checked before any state changes, so a duplicate key leaves the item untouched.
      if (this.nodes.ContainsKey(node.SinglePatternKey))
      {
        throw new ArgumentException("Each singlePattern can have only one node", nameof(node));
      }

      // Nodes of any other ITableItemRefNodeYdi implementation are silently ignored, with no
      // exception and no event.
      var tableItemRefNodeYdi = node as TableItemRefNodeYdi;
      if (tableItemRefNodeYdi != null)
      {
        // The node is attached to this item before it becomes visible in the dictionary.
        tableItemRefNodeYdi.Relocate(this);

        // The transaction task is recorded inside the lock together with the insert, so the undo
        // history matches the dictionary contents.
        lock (this.nodes)
        {
          this.AddTransactionTask(null, tableItemRefNodeYdi, TableItemRefNodesChangeType.Added);
          this.nodes.Add(tableItemRefNodeYdi.SinglePatternKey, tableItemRefNodeYdi);
          this.modifyParent?.SetModified();
        }

        // Events and the message are raised outside the lock so handlers can call back into this
        // item.
        this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Added, tableItemRefNodeYdi);
        if (IoStatus.IsSendModificationToOutOfDate)
          EventAggregator.MultiPublish(new TableItemModifyMessage(node));
      }
    }

    /// <inheritdoc />
    public void RemoveNode(ITableItemRefNodeYdi node)
    {
      var tableItemRefNodeYdi = node as TableItemRefNodeYdi;

      if (tableItemRefNodeYdi != null)
      {
        bool removed;
        lock (this.nodes)
        {
          // Dictionary.Remove returns false for an unknown key; then nothing is recorded or
          // raised.
          removed = this.nodes.Remove(tableItemRefNodeYdi.SinglePatternKey);
        }
        if (removed)
        {
          // The removed node is kept in the task as the old value so undo can add the same
          // instance back.
          this.AddTransactionTask(tableItemRefNodeYdi, null, TableItemRefNodesChangeType.Removed);

          tableItemRefNodeYdi.Relocate(null);
          this.modifyParent?.SetModified();
          this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, tableItemRefNodeYdi);
          if (IoStatus.IsSendModificationToOutOfDate)
            EventAggregator.MultiPublish(new TableItemModifyMessage(node){TableItem = this});
        }
      }
    }

    /// <inheritdoc />
    public void RemoveNode(ISinglePatternData singlePattern)
    {
      // The lookup outside the lock only supplies the node instance; the locked Remove decides
      // whether anything happens.
      if (this.nodes.TryGetValue(singlePattern.Key, out var node))
      {
        bool removed;
        lock (this.nodes)
        {
          removed = this.nodes.Remove(singlePattern.Key);
        }
        if (removed)
        {
          this.AddTransactionTask(node, null, TableItemRefNodesChangeType.Removed);

          node.Relocate(null);
          this.modifyParent?.SetModified();
          this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, node);
          if (IoStatus.IsSendModificationToOutOfDate)
            EventAggregator.MultiPublish(new TableItemModifyMessage(node){TableItem = this});
        }
      }
    }

    /// <inheritdoc />
    public void RemoveNode(Key16 singlePatternKey)
    {
      if (this.nodes.TryGetValue(singlePatternKey, out var node))
      {
        bool removed;
        lock (this.nodes)
        {
          removed = this.nodes.Remove(singlePatternKey);
        }
        if (removed)
        {
          this.AddTransactionTask(node, null, TableItemRefNodesChangeType.Removed);

          node.Relocate(null);
          this.modifyParent?.SetModified();
          this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, node);
          if (IoStatus.IsSendModificationToOutOfDate)
            EventAggregator.MultiPublish(new TableItemModifyMessage(node){TableItem = this});
        }
      }
    }

    /// <inheritdoc />
    public void RemoveInvalidNodes(ISinglePatternData[] existingSinglePatterns)
    {
      // Matches on the raw key value, so two Key16 instances with equal Key values count as the
      // same pattern.
      var singlePatternKeys = existingSinglePatterns.Select(sp => sp.Key.Key).ToHashSet();
      foreach (var valuePair in this.nodes.ToList())
      {
        // Nodes whose key value is 0 are always kept; ToList above takes a snapshot because
        // RemoveNode changes the dictionary during the loop.
        if (valuePair.Key.Key != 0 && !singlePatternKeys.Contains(valuePair.Key.Key))
        {
          this.RemoveNode(valuePair.Value);
        }
      }
    }

    /// <inheritdoc />
    public string GetDescription(ISinglePatternData singlePattern)
    {
      // A pattern node with a null description falls back to the main node's description.
      if (this.nodes.TryGetValue(singlePattern.Key, out var nodeYdi) && nodeYdi.Description != null)
      {
        return nodeYdi.Description;
      }

      return this.mainNode.Description;
    }

    /// <inheritdoc />
    public ushort? GetPositionLeft(ISinglePatternData singlePattern, byte track)
    {
      // Same rule for each track: take the main node's value, then a non-null node value wins.
      // Example: main left 10, node left null gives 10; node left 25 gives 25.
      var positionLeft = this.mainNode[track].PositionLeft;

      // Nodes also yields the main node first, so a pattern whose key value equals the main node's
      // key resolves to the main node itself.
      var node = this.Nodes.FirstOrDefault(nodeYdi => nodeYdi.SinglePatternKey.Key == singlePattern.Key.Key);
      if (node != null)
      {
        if (node[track].PositionLeft != null)
        {
          positionLeft = node[track].PositionLeft.Value;
        }
      }

      return positionLeft;
    }

    /// <inheritdoc />
    public ushort? GetPositionRight(ISinglePatternData singlePattern, byte track)
    {
      var positionRight = this.mainNode[track].PositionRight;

      var node = this.Nodes.FirstOrDefault(nodeYdi => nodeYdi.SinglePatternKey.Key == singlePattern.Key.Key);
      if (node != null)
      {
        if (node[track].PositionRight != null)
        {
          positionRight = node[track].PositionRight.Value;
        }
      }

      return positionRight;
    }

    /// <inheritdoc />
    public override void CopyTo(ITableItemRefBase item, bool withKey)
    {
      // The cast throws InvalidCastException for other item kinds.
      this.CopyTo((TableItemRefYdi)item, withKey);
    }

    /// <inheritdoc />
    public override bool CanCopyTo(ITableItemRefBase item)
    {
      if (!base.CanCopyTo(item))
        return false;

      // Beyond the base check, copying needs matching item types; the cast throws for other item
      // kinds.
      return ((TableItemRefYdi)item).ItemType == this.itemType;
    }

    /// <inheritdoc />
    public override void CopyToWithoutSinglePatternNodes(ITableItemRefBase item, bool withKey)
    {
      var refYdi = item as TableItemRefYdi;
      if (refYdi == null) return;

      // Copies the base data, type, index and main node, but leaves the target's extra nodes as
      // they are.
      base.CopyTo(refYdi, withKey);
      refYdi.ItemType = this.itemType;
      refYdi.YdiIndex = this.ydiIndex;
      this.MainNode.CopyTo(refYdi.MainNode, true);
    }

    /// <inheritdoc />
    public void CopyTo(TableItemRefYdi target, bool withKey = false)
    {
      base.CopyTo(target, withKey);
      target.ItemType = this.itemType;
      target.YdiIndex = this.ydiIndex;
      this.MainNode.CopyTo(target.MainNode, true);

      // The target's nodes are removed one by one from a snapshot, so each removal is recorded and
      // raised on the target.
      target.nodes.ToList().ForEach(valuePair => target.RemoveNode(valuePair.Key));
      foreach (var valuePair in this.nodes)
      {
        // The item type was already copied above, so CreateNode seeds the new node the same way
        // the source would; CopyTo then overwrites it with the source node's values.
        var newNode = target.CreateNode(valuePair.Key);
        valuePair.Value.CopyTo(newNode, true);
        // AddNode attaches the copy to the target and records the add as a transaction task.
        target.AddNode(newNode);
      }
    }

    /// <inheritdoc />
    public override bool IsEqual(ITableItemRefBase other)
    {
      var otherYdi = other as TableItemRefYdi;
      if (otherYdi == null)
        return false;

      // Compares type, main-node track values and main-node description; index, base data and
      // extra nodes do not take part.
      return otherYdi.ItemType == ItemType
        && TrackValuesEqual(otherYdi.MainNode.TrackValues, MainNode.TrackValues)
        && otherYdi.MainNode.Description.CompareDescriptions(MainNode.Description);
    }

    public bool IsEqualWithoutDescription(ITableItemRefBase other)
    {
      var otherYdi = other as TableItemRefYdi;
      if (otherYdi == null)
        return false;

      return otherYdi.ItemType == ItemType
             && TrackValuesEqual(otherYdi.MainNode.TrackValues, MainNode.TrackValues);
    }


    #endregion ITableItemRefYdi

    # region Private Methods

    ///<inheritdoc />
    protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
    {
      // Maps a base-class property to the value of the same name in TableItemRefYdiProperties;
      // Enum.Parse throws ArgumentException if no such name exists.
      this.FireTableItemChangedEvent((TableItemRefYdiProperties)System.Enum.Parse(typeof(TableItemRefYdiProperties), property.ToString()));
    }

    ///<inheritdoc />
    protected override void FireTableItemChangedEvent(TableItemRefParameterBaseProperties property)
    {
      this.FireTableItemChangedEvent((TableItemRefYdiProperties)System.Enum.Parse(typeof(TableItemRefYdiProperties), property.ToString()));
    }

    private void FireTableItemChangedEvent(TableItemRefYdiProperties property)
    {
      this.tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefYdiProperties>(property));

      // The broadcast is skipped for bare items and while loading or cloning; with no table the
      // message carries a null presenter.
      if (!this.IsBare && !IoStatus.IsLoadingOrCloningActive)
      {
        EventAggregator.Publish(new ParameterTableChangedMessage((PatternProjectData)this.Table?.Presenter, this), false);
      }
    }

    private void FireCollectionChangedEvent(TableItemRefNodesChangeType type, TableItemRefNodeYdi node)
    {
      this.collectionChangedEvent.FireEvent(this, new EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeYdi>(type, node));

      if (!this.IsBare && !IoStatus.IsLoadingOrCloningActive)
      {
        EventAggregator.Publish(new ParameterTableChangedMessage((PatternProjectData)this.Table?.Presenter, this), false);
      }
    }

    private bool TrackValuesEqual(IEnumerable<IYdiTrackValue> sequenceValues, IEnumerable<IYdiTrackValue> otherSequenceValues)
    {
      // Each value in the first sequence needs a value in the second with the same left, right and
      // track; an empty first sequence yields true.
      foreach (var sequenceValue in sequenceValues)
      {
        var otherSequenceValue = otherSequenceValues.FirstOrDefault(x =>
        {
          if (x.PositionLeft == sequenceValue.PositionLeft && x.PositionRight == sequenceValue.PositionRight)
          {
            return x.Track == sequenceValue.Track;
          }

          return false;
        });

        if (otherSequenceValue == null)
        {
          return false;
        }
      }

      return true;
    }

    # endregion Private Methods

    #region Serialize / Deserialize

    /// <inheritdoc/>
    public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
      base.Process(dataTaskRef, processType);

      // Property values from this class are handled here; base-class properties were handled by
      // the base call above.
      if (dataTaskRef.Property is TableItemRefYdiProperties)
      {
        switch ((TableItemRefYdiProperties)dataTaskRef.Property)
        {
          case TableItemRefYdiProperties.ItemType:
            // Undo restores the recorded old value and redo the new one, both through the setter
            // so events and modification marking run again.
            this.ItemType = processType == ProcessType.Undo ? ((IDataTaskRef<TableItemYdiType>)dataTaskRef).OldValue : ((IDataTaskRef<TableItemYdiType>)dataTaskRef).NewValue;
            break;
          case TableItemRefYdiProperties.YdiIndex:
            this.YdiIndex = processType == ProcessType.Undo ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
            break;
          default:
            throw new ArgumentOutOfRangeException();
        }
      }
      else if (dataTaskRef.Property is TableItemRefNodesChangeType)
      {
        switch ((TableItemRefNodesChangeType)dataTaskRef.Property)
        {
          case TableItemRefNodesChangeType.Added:
            // Undoing an add removes the recorded node, and redoing it adds that same instance
            // back.
            if (((IDataTaskRef<TableItemRefNodeYdi>)dataTaskRef).NewValue != null)
            {
              if (processType == ProcessType.Undo)
              {
                this.RemoveNode(((IDataTaskRef<TableItemRefNodeYdi>)dataTaskRef).NewValue);
              }
              else
              {
                this.AddNode(((IDataTaskRef<TableItemRefNodeYdi>)dataTaskRef).NewValue);
              }
            }
            break;
          case TableItemRefNodesChangeType.Removed:
            if (((IDataTaskRef<TableItemRefNodeYdi>)dataTaskRef).OldValue != null)
            {
              if (processType == ProcessType.Undo)
              {
                this.AddNode(((IDataTaskRef<TableItemRefNodeYdi>)dataTaskRef).OldValue);
              }
              else
              {
                this.RemoveNode(((IDataTaskRef<TableItemRefNodeYdi>)dataTaskRef).OldValue);
              }
            }
            break;
          default:
            throw new ArgumentOutOfRangeException();
        }
      }
    }

    /// <inheritdoc />
    public override YElement Save(IStorageSchema schema, YElement targetNode)
    {
      return this.Save(schema, targetNode, true);
    }

    public override YElement Save(IStorageSchema schema, YElement targetNode, bool isWithSubNodes)
    {
      // A schema that returns -1 for this dataset has nothing to store, so Save yields null.
      var version = schema[StorageDataIdentifier.dataset049];
      if (version == -1)
      {
        return null;
      }

      switch (version)
      {
        case 2:
          // The 0 "not set" value is never written, so Load sees no t0 and falls back to Index.
          if (this.itemType != (TableItemYdiType)0 /* TableItemYdiType.Undefined: other version; no member holds 0 */)
          {
            targetNode.SetAttributeValue("t0", this.itemType);
          }

          if (this.ydiIndex != null)
          {
            targetNode.SetAttributeValue("t1", this.ydiIndex.Value);
          }

          // The main node is always written; extra nodes only when isWithSubNodes is true, and the
          // base data as pb after them.
          targetNode.Add(this.mainNode.Save(schema, new YElement("n0")));

          if (isWithSubNodes)
          {
            foreach (var node in this.nodes.Values)
            {
              targetNode.Add(node.Save(schema, new YElement("n1")));
            }
          }

          targetNode.Add(base.Save(schema, new YElement("pb")));

          // The version attribute is set only if an attribute or child element was added.
          if (targetNode.HasAttributes || targetNode.HasElements)
          {
            targetNode.SetAttributeValue("v", version);
          }
          break;

        default:
          throw new System.Data.VersionNotFoundException(this.GetType().FullName + ": " + version);
      }

      // Returns the element whenever it has any attribute, the version included, and null
      // otherwise.
      return targetNode.HasAttributes ? targetNode : null;
    }

    /// <inheritdoc />
    public override bool Load(YElement node)
    {
      // A missing version is reported as a wrong node and fails the load; an unsupported version
      // is reported but still returns true without reading anything.
      var version = node.VersionAttribute();
      switch (version)
      {
        case -1:
          FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
          return false;

        case 2:
          foreach (var attribute in node.AttribIterator())
          {
            switch (attribute.XmlKind)
            {
              case XmlKind.VersionAttribute:
                break;
              case XmlKind.Attribute_t0:
                // Writes the field directly, so no transaction or event fires; if parsing fails,
                // Enum.TryParse leaves 0 and the check at the end sets Index.
                if (attribute.Value(out var itemTypeString) && Enum.TryParse(itemTypeString, out this.itemType))
                {
                  break;
                }
                else
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribute.XmlKind, FileReport.ErrorType.InvalidValue, false);
                  break;
                }
              case XmlKind.Attribute_t1:
                if (attribute.Value(out var ydiIndex))
                {
                  // An empty t1 attribute clears the index; text that does not parse as a ushort
                  // is reported and leaves the index unchanged.
                  if (!string.IsNullOrEmpty(ydiIndex))
                  {
                    if (ushort.TryParse(ydiIndex, out var value))
                    {
                      this.ydiIndex = value;
                      break;
                    }
                    else
                    {
                      FileReportWriter.AddError(node.Name.LocalName, attribute.XmlKind, FileReport.ErrorType.InvalidValue, false);
                      break;
                    }
                  }
                  else this.ydiIndex = null;
                }
                else
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribute.XmlKind, FileReport.ErrorType.InvalidValue, false);
                  break;
                }
                break;
              default:
                FileReportWriter.AddWarning(node.Name.LocalName, attribute.XmlKind, FileReport.WarningType.ValueIgnored);
                break;
            }
          }

          foreach (var element in node.ElementIterator())
          {
            switch (element.XmlKind)
            {
              case XmlKind.Element_n0:
                if (!this.mainNode.Load(element))
                {
                  return false;
                }

                break;
              case XmlKind.Element_n1:
                // A missing or unreadable t0 key on a pattern node aborts the whole load with
                // false.
                if (!Key16.TryParse(element.Attribute("t0")?.Value, out var key))
                {
                  return false;
                }

                // The node created here has no parent until it is stored below, where it is
                // relocated to this item.
                var nodeYdi = (TableItemRefNodeYdi)this.CreateNode(key);
                if (!nodeYdi.Load(element))
                {
                  return false;
                }

                nodeYdi.Relocate(this);
                // The indexer replaces any node already stored under the same key, and no
                // transaction or collection event is raised.
                this.nodes[nodeYdi.SinglePatternKey] = nodeYdi;
                break;
              case XmlKind.Element_pb:
                if (!base.Load(element))
                {
                  return false;
                }
                break;
              default:
                FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                break;
            }
          }

          // Goes through the setter, so unlike the attribute load this records a transaction and
          // fires the change event.
          if (this.itemType == (TableItemYdiType)0 /* TableItemYdiType.Undefined: other version; no member holds 0 */)
          {
            this.ItemType = TableItemYdiType.Index;
          }

          break;

        default:
          // Reported as unsupported, but the method still returns true with nothing loaded.
          FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
          break;
      }

      return true;
    }

    #endregion
  }
}
