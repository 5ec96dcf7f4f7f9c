/*
 * Holds one reclaiming table item: an item type, an optional PNP index, a main node and extra
 * nodes keyed by single pattern. Reads for a pattern use that pattern's node first and fall back
 * to the main node. Each setter and node add or remove records a transaction task, marks the
 * parent table modified and raises change events. Process replays those tasks for undo and redo.
 * Save and Load write and read the version 2 layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Messages;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables.TableExtensions;
using Phx.Components.Infrastructure;
using Phx.Translation;

namespace Phx.Components.Data.PatternData.Tables;

internal class TableItemRefReclaiming : TableItemRefParameterBase, ITableItemRefReclaiming
{
	/// <summary>
	/// Always present, keyed by Key16.Empty, and kept apart from the nodes dictionary, so it is
	/// never removed and holds the fallback description and value.
	/// </summary>
	private readonly TableItemRefNodeReclaiming mainNode;
	[NotNull]
	private readonly WeakEvent tableItemChangedEvent = new();
	[NotNull]
	private readonly WeakEvent collectionChangedEvent = new();
	[NotNull]
	private readonly Dictionary<Key16, TableItemRefNodeReclaiming> nodes = new();

	private TableItemReclaimingType itemType;
	private ushort? pnpIndex;
	
	public TableItemRefReclaiming([CanBeNull] TableRefBase modifyParent)
		: base(modifyParent)
	{
		// The main node gets this item as its parent at once, while nodes made by CreateNode start
		// detached until AddNode relocates them.
		mainNode = new TableItemRefNodeReclaiming(this, Key16.Empty);
		mainNode.InitDefaults();
	}

	public override ITableItemRefBase PhxCloneIntern()
	{
		// The clone starts with no parent table, and CopyTo with withKey true also copies every
		// per-pattern node into new node objects.
		var result = new TableItemRefReclaiming(null);
		CopyTo(result, true);
		return result;
	}

	public ITableItemRefReclaiming PhxClone()
	{
		return (ITableItemRefReclaiming)PhxCloneIntern();
	}

	public event EventHandler<EventArgs<TableItemRefReclaimingProperties>> TableItemChanged
	{
		add => tableItemChangedEvent.Add(value);
		remove => tableItemChangedEvent.Remove(value);
	}

	public event EventHandler<EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeReclaiming>> NodesCollectionChanged
	{
		add => collectionChangedEvent.Add(value);
		remove => collectionChangedEvent.Remove(value);
	}

	public override TableKind Kind => TableKind.Reclaiming;

	[CanBeNull]
	internal TableRefReclaiming Table => (TableRefReclaiming)modifyParent;

	public override string ToString()
	{
		// The main node's description is a text id that is resolved through the translation
		// manager.
		return base.ToString() + " " + TranslationManager.GetTextByGID(mainNode.Description);
	}

	internal override void Relocate([CanBeNull] TableRefBase tableRefBase)
	{
		base.Relocate(tableRefBase);
		foreach (var node in nodes)
		{
			// Nodes stay attached to this item only while the item itself has a table; moving the
			// item out of a table detaches every node as well.
			node.Value.Relocate(tableRefBase != null ? this : null);
		}
	}

	public override bool IsDirectValue => itemType == TableItemReclaimingType.Direct;

	[System.Xml.Serialization.XmlIgnore]
	public TableItemReclaimingType ItemType
	{
		get => itemType;
		set
		{
			// Nothing happens when the value is unchanged. Otherwise the transaction is recorded
			// before the field changes, so its old value is the one that was replaced.
			if (itemType != value)
			{
				this.AddTransactionTask(itemType, value, TableItemRefReclaimingProperties.ItemType);
				itemType = value;
				modifyParent?.SetModified();
				FireTableItemChangedEvent(TableItemRefReclaimingProperties.ItemType);

				EventAggregator.MultiPublish(new TableItemModifyMessage(this));
			}
		}
	}

	public ushort? PnpIndex
	{
		get => pnpIndex;
		set
		{
			if (pnpIndex != value)
			{
				this.AddTransactionTask(pnpIndex, value, TableItemRefReclaimingProperties.PnpIndex);
				pnpIndex = value;
				modifyParent?.SetModified();
				FireTableItemChangedEvent(TableItemRefReclaimingProperties.PnpIndex);

				EventAggregator.MultiPublish(new TableItemModifyMessage(this));
			}
		}
	}

	public IEnumerable<ITableItemRefNodeReclaiming> Nodes
	{
		get
		{
			// The main node always comes first, then the dictionary nodes in dictionary order.
			yield return mainNode;
			foreach (var node in nodes.Values)
			{
				yield return node;
			}
		}
	}

	public ITableItemRefNodeReclaiming MainNode => mainNode;

	public ITableItemRefNodeReclaiming CreateNode(Key16 singlePatternKey)
	{
		// The new node has no parent; it only joins this item through AddNode.
		return new TableItemRefNodeReclaiming(null, singlePatternKey);
	}

	public ITableItemRefNodeReclaiming CreateNode(ISinglePatternData singlePattern)
	{
		return new TableItemRefNodeReclaiming(null, singlePattern.Key);
	}

	public void AddNode(ITableItemRefNodeReclaiming node)
	{
		// The duplicate check runs before the lock, and a node whose concrete type is not
		// TableItemRefNodeReclaiming is ignored without error.
		if (nodes.ContainsKey(node.SinglePatternKey))
		{
			throw new ArgumentException("Each singlePattern can have only one node", nameof(node));
		}

		if (node is TableItemRefNodeReclaiming nodeImpl)
		{
			// The node is attached to this item before it is inserted, and events fire outside the
			// lock.
			nodeImpl.Relocate(this);
			lock (nodes)
			{
				this.AddTransactionTask(null, nodeImpl, TableItemRefNodesChangeType.Added);
				nodes.Add(nodeImpl.SinglePatternKey, nodeImpl);
				modifyParent?.SetModified();
			}
			FireCollectionChangedEvent(TableItemRefNodesChangeType.Added, nodeImpl);
			if (IoStatus.IsSendModificationToOutOfDate)
			{
				EventAggregator.MultiPublish(new TableItemModifyMessage(node));
			}
		}
	}

	public void RemoveNode(ITableItemRefNodeReclaiming node)
	{
		if (node is TableItemRefNodeReclaiming refNode)
		{
			bool removed;
			lock (nodes)
			{
				// The removal result is checked so that a node that is not in the dictionary
				// records no transaction and fires no event.
				removed = nodes.Remove(refNode.SinglePatternKey);
			}

			if (removed)
			{
				this.AddTransactionTask(refNode, null, TableItemRefNodesChangeType.Removed);
				// Detaches the removed node so it no longer refers to this item.
				refNode.Relocate(null);
				modifyParent?.SetModified();
				FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, refNode);
				if (IoStatus.IsSendModificationToOutOfDate)
				{
					// TableItem is set because the removed node has already been detached from
					// this item.
					EventAggregator.MultiPublish(new TableItemModifyMessage(node) { TableItem = this });
				}
			}
		}
	}

	public void RemoveNode(ISinglePatternData singlePattern)
	{
		if (nodes.TryGetValue(singlePattern.Key, out var node))
		{
			bool removed;
			lock (nodes)
			{
				removed = nodes.Remove(singlePattern.Key);
			}

			if (removed)
			{
				this.AddTransactionTask(node, null, TableItemRefNodesChangeType.Removed);
				node.Relocate(null);
				modifyParent?.SetModified();
				FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, node);
				if (IoStatus.IsSendModificationToOutOfDate)
				{
					EventAggregator.MultiPublish(new TableItemModifyMessage(node) { TableItem = this });
				}
			}
		}
	}

	public void RemoveNode(Key16 singlePatternKey)
	{
		if (nodes.TryGetValue(singlePatternKey, out var node))
		{
			bool removed;
			lock (nodes)
			{
				removed = nodes.Remove(singlePatternKey);
			}

			if (removed)
			{
				this.AddTransactionTask(node, null, TableItemRefNodesChangeType.Removed);
				node.Relocate(null);
				modifyParent?.SetModified();
				FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, node);
				if (IoStatus.IsSendModificationToOutOfDate)
				{
					EventAggregator.MultiPublish(new TableItemModifyMessage(node) { TableItem = this });
				}
			}
		}
	}

	public void RemoveInvalidNodes(ISinglePatternData[] existingSinglePatterns)
	{
		// The comparison uses the inner Key value. For example, with patterns whose keys are 3 and
		// 7, nodes 3 and 7 stay, node 9 is removed, and a node whose inner key is 0 is always
		// kept.
		var validPatternKeys = existingSinglePatterns.Select(sp => sp.Key.Key).ToHashSet();

		// ToList takes a snapshot because RemoveNode changes the dictionary, and enumerating it
		// directly would throw.
		foreach (var node in nodes.ToList())
		{
			if (node.Key.Key != 0 && !validPatternKeys.Contains(node.Key.Key))
			{
				RemoveNode(node.Value);
			}
		}
	}

	public string GetDescription(ISinglePatternData singlePattern)
	{
		if (nodes.TryGetValue(singlePattern.Key, out var node))
		{
			// A node description of null means the node does not override, so the main node
			// description is used; the result is never null.
			if (node.Description != null)
			{
				return node.Description;
			}
		}

		return mainNode.Description ?? string.Empty;
	}

	public short GetValue(ISinglePatternData singlePattern)
	{
		if (nodes.TryGetValue(singlePattern.Key, out var node))
		{
			// For example, if the pattern's node has a null Value and the main node holds 5, the
			// result is 5. If both are null, the method throws.
			if (node.Value != null)
			{
				return node.Value.Value;
			}
		}

		if (mainNode.Value != null)
		{
			return mainNode.Value.Value;
		}

		throw new TableItemParameterItemValueException(Kind, nameof(mainNode.Value));
	}

	// ReSharper disable once MethodNameNotMeaningful
	public override void CopyTo(ITableItemRefBase item, bool withKey)
	{
		// The cast throws if the item is another table item kind.
		CopyTo((TableItemRefReclaiming)item, withKey);
	}

	public override bool CanCopyTo(ITableItemRefBase item)
	{
		if (!base.CanCopyTo(item))
		{
			return false;
		}

		var refItem = (TableItemRefReclaiming)item;
		// Items can only be copied onto each other when their ItemType values match; any other
		// item type fails the cast.
		return refItem.ItemType == itemType;
	}

	public override void CopyToWithoutSinglePatternNodes(ITableItemRefBase item, bool withKey)
	{
		if (item is TableItemRefReclaiming refItem)
		{
			// Copies the scalar properties and the main node only. The target's per-pattern nodes
			// are left as they were.
			base.CopyTo(refItem, withKey);
			refItem.ItemType = itemType;
			refItem.PnpIndex = pnpIndex;

			MainNode.CopyTo(refItem.MainNode, true);
		}
	}

	public void CopyTo(TableItemRefReclaiming target, bool withKey = false)
	{
		base.CopyTo(target, withKey);
		target.ItemType = itemType;
		target.PnpIndex = pnpIndex;

		MainNode.CopyTo(target.MainNode, true);

		// The target's nodes are cleared through RemoveNode, so each removal is recorded and
		// raised. Each source node is then copied into a fresh node, so source and target never
		// share node objects.
		target.nodes.ToList().ForEach(_ => target.RemoveNode(_.Key));
		foreach (var node in nodes)
		{
			var newNode = target.CreateNode(node.Key);
			node.Value.CopyTo(newNode, true);
			target.AddNode(newNode);
		}
	}

	public bool IsEqualWithNodes(ITableItemRefBase other, ISinglePatternData singlePatternData)
	{
		return IsEqualWithNodesInternal(other, singlePatternData, true);
	}

	public bool IsEqualWithNodesWithoutDescription(ITableItemRefBase other, ISinglePatternData singlePatternData)
	{
		return IsEqualWithNodesInternal(other, singlePatternData, false);
	}

	public override bool IsEqual(ITableItemRefBase other)
	{
		if (other is not TableItemRefReclaiming refOther)
		{
			return false;
		}

		// Only ItemType and the main node's value and description are compared; per-pattern nodes
		// play no part here.
		if (refOther.ItemType == ItemType)
		{
			if (refOther.MainNode.Value == MainNode.Value)
			{
				return TableItemCompareExtension.CompareDescriptions(refOther.MainNode.Description, MainNode.Description);
			}
		}

		return false;
	}

	protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
	{
		// ReSharper disable once AssignNullToNotNullAttribute
		FireTableItemChangedEvent((TableItemRefReclaimingProperties)Enum.Parse(typeof(TableItemRefReclaimingProperties), property.ToString()));
	}

	protected override void FireTableItemChangedEvent(TableItemRefParameterBaseProperties property)
	{
		// ReSharper disable once AssignNullToNotNullAttribute
		FireTableItemChangedEvent((TableItemRefReclaimingProperties)Enum.Parse(typeof(TableItemRefReclaimingProperties), property.ToString()));
	}

	private void FireTableItemChangedEvent(TableItemRefReclaimingProperties property)
	{
		tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefReclaimingProperties>(property));
		// Subscribers are always notified, but the project-wide message is held back for bare
		// items and while loading or cloning.
		if (!IsBare && !IoStatus.IsLoadingOrCloningActive)
		{
			EventAggregator.Publish(new ParameterTableChangedMessage((PatternProjectData)Table?.Presenter, this));
		}
	}

	private void FireCollectionChangedEvent(TableItemRefNodesChangeType type, TableItemRefNodeReclaiming node)
	{
		collectionChangedEvent.FireEvent(this, new EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeReclaiming>(type, node));
		if (!IsBare && !IoStatus.IsLoadingOrCloningActive)
		{
			EventAggregator.Publish(new ParameterTableChangedMessage((PatternProjectData)Table?.Presenter, this));
		}
	}

	private bool IsEqualWithNodesInternal(ITableItemRefBase other, ISinglePatternData singlePatternData, bool withDescription)
	{
		if (other is not TableItemRefReclaiming refOther)
		{
			return false;
		}

		var compareDescription = true;
		if (withDescription)
		{
			// The descriptions are the resolved ones for the given pattern, so the fallback to the
			// main node applies to both sides.
			compareDescription = TableItemCompareExtension.CompareDescriptions(refOther.GetDescription(singlePatternData),
				GetDescription(singlePatternData));
		}

		// GetValue can throw when neither the pattern node nor the main node has a value; it only
		// runs after the ItemType values have matched.
		return refOther.ItemType == ItemType && refOther.GetValue(singlePatternData) == GetValue(singlePatternData) &&
			   compareDescription;
	}

	public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
	{
		// The base class handles its own property tags first; after that, only this class's
		// property enum or node change type is acted on here.
		base.Process(dataTaskRef, processType);

		if (dataTaskRef.Property is TableItemRefReclaimingProperties refReclaimingProperties)
		{
			switch (refReclaimingProperties)
			{
				case TableItemRefReclaimingProperties.ItemType:
					// Undo restores the old value and redo applies the new one, through the
					// setter, so the change events fire again.
					ItemType = processType == ProcessType.Undo
						? ((IDataTaskRef<TableItemReclaimingType>)dataTaskRef).OldValue
						: ((IDataTaskRef<TableItemReclaimingType>)dataTaskRef).NewValue;
					break;
				case TableItemRefReclaimingProperties.PnpIndex:
					PnpIndex = processType == ProcessType.Undo
						? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue
						: ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
		else if (dataTaskRef.Property is TableItemRefNodesChangeType refNodesChangeType)
		{
			switch (refNodesChangeType)
			{
				case TableItemRefNodesChangeType.Added:
					if (((IDataTaskRef<TableItemRefNodeReclaiming>)dataTaskRef).NewValue != null)
					{
						if (processType == ProcessType.Undo)
						{
							// Undoing an addition removes the added node; redoing it adds the same
							// node object again.
							RemoveNode(((IDataTaskRef<TableItemRefNodeReclaiming>)dataTaskRef).NewValue);
						}
						else
						{
							AddNode(((IDataTaskRef<TableItemRefNodeReclaiming>)dataTaskRef).NewValue);
						}
					}
					break;
				case TableItemRefNodesChangeType.Removed:
					if (((IDataTaskRef<TableItemRefNodeReclaiming>)dataTaskRef).OldValue != null)
					{
						if (processType == ProcessType.Undo)
						{
							// Undoing a removal puts the stored node object back; redoing it
							// removes that node again.
							AddNode(((IDataTaskRef<TableItemRefNodeReclaiming>)dataTaskRef).OldValue);
						}
						else
						{
							RemoveNode(((IDataTaskRef<TableItemRefNodeReclaiming>)dataTaskRef).OldValue);
						}
					}
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}

	public override YElement Save(IStorageSchema schema, YElement targetNode)
	{
		return Save(schema, targetNode, true);
	}

	public override YElement Save(IStorageSchema schema, YElement targetNode, bool isWithSubNodes)
	{
		// A version of -1 means this data set is not written, so null is returned. Version 2 is
		// written, and any other version throws.
		var version = schema[StorageDataIdentifier.dataset037];
		if (version != -1)
		{
			if (version == 2)
			{
				// The item type is written only when it is not the enum default, and the index
				// only when it has a value.
				if (itemType != default)
				{
					targetNode.SetAttributeValue("t0", itemType);
				}
				if (pnpIndex.HasValue)
				{
					targetNode.SetAttributeValue("t1", pnpIndex);
				}

				targetNode.Add(mainNode.Save(schema, new YElement("n0")));
				if (isWithSubNodes)
				{
					// With isWithSubNodes false, only the main node is written, which leaves out
					// the per-pattern nodes.
					foreach (var node in nodes.Values)
					{
						targetNode.Add(node.Save(schema, new YElement("n1")));
					}
				}

				targetNode.Add(base.Save(schema, new YElement("pb")));
				if (targetNode.HasAttributes || targetNode.HasElements)
				{
					// The version attribute is only added when something else was written.
					targetNode.SetAttributeValue("v", version);
				}
			}
			else
			{
				throw new System.Data.VersionNotFoundException(GetType() + ": " + version);
			}

			// A null result tells the caller there was nothing to store for this item.
			return !targetNode.HasAttributes ? null : targetNode;
		}

		return null;
	}

	public override bool Load(YElement node)
	{
		var version = node.VersionAttribute();
		if (version == -1)
		{
			FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
			return false;
		}

		if (version != 2)
		{
			FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
			return false;
		}

		for (var attribKind = node.AttribIteratorXmlKindFirst(); attribKind != XmlKind.Error; attribKind = node.AttribIteratorXmlKindNext())
		{
			switch (attribKind)
			{
				case XmlKind.VersionAttribute:
					break;
				case XmlKind.itemType:
					// This writes the field directly, with no transaction or event. A failed parse
					// leaves itemType at its default, and the check at the end of Load then
					// replaces it.
					if (!node.AttribIteratorValue(out string strItemType) ||
						!Enum.TryParse(strItemType, out itemType))
					{
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
					}
					break;
				case XmlKind.pnpIndex:
					if (!node.AttribIteratorValue(out string strPnpIndex))
					{
						FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
					}
					else
					{
						// An empty string clears the index to null, while a string that does not
						// parse reports an error and keeps the current value.
						if (!string.IsNullOrEmpty(strPnpIndex))
						{
							if (!ushort.TryParse(strPnpIndex, out var u16pnpIndex))
							{
								FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
							}
							else
							{
								pnpIndex = u16pnpIndex;
							}
						}
						else
						{
							pnpIndex = null;
						}
					}
					break;
				default:
					FileReportWriter.AddWarning(node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored);
					break;
			}
		}

		for (var elementKind = node.ElementIteratorXmlKindFirst(out var childNode); elementKind != XmlKind.Error; elementKind = node.ElementIteratorXmlKindNext(childNode))
		{
			switch (elementKind)
			{
				case XmlKind.n0:
					if (!mainNode.Load(childNode))
					{
						return false;
					}
					break;
				case XmlKind.n1:
					var key = Key16.Empty;
					// Each per-pattern node must carry its key in a t0 attribute, and a missing or
					// unparsable key stops the whole load.
					if (!Key16.TryParse(childNode.Attribute("t0")?.Value, out key))
					{
						return false;
					}

					var newNode = (TableItemRefNodeReclaiming)CreateNode(key);
					if (!newNode.Load(childNode))
					{
						return false;
					}

					// The node goes straight into the dictionary, skipping AddNode's duplicate
					// check, transaction and events. A later n1 with the same key replaces an
					// earlier one.
					nodes[newNode.SinglePatternKey] = newNode;
					break;
				case XmlKind.pb:
					if (!base.Load(childNode))
					{
						return false;
					}
					break;
				default:
					FileReportWriter.AddWarning(node.Name.LocalName, childNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
					break;
			}
		}

		// The property setter is used here, not the field, so this fallback is recorded as a
		// transaction and raises change events like any other edit.
		if (itemType == default)
		{
			ItemType = TableItemReclaimingType.Index;
		}

		return true;
	}
}
