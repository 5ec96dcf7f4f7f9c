namespace Phx.Components.Data.PatternData.Tables
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using System.Linq;
	using System.Xml.Linq;
	using System.Xml.Linq.Extensions;
	using System.Xml.Serialization;
	using JetBrains.Annotations;
	using Phx;
	using Phx.Components.Data;
	using Phx.Components.Data.PatternData;
	using Phx.Components.Data.PatternData.Messages;
	using Phx.Components.Data.PatternData.Pattern;
	using Phx.Components.Data.PatternData.PatternProject;
	using Phx.Components.Data.PatternData.Tables.TableExtensions;
	using Phx.Components.Infrastructure;
	using Phx.Translation;
	/// <summary>
	/// A ref item for parameter tables.
	/// </summary>
	internal class TableItemRefYcli : TableItemRefParameterBase, ITableItemRefYcli
	{
		private readonly TableItemRefNodeYcli mainNode;
		private TableItemYcliType itemType;
		private ushort? ycliIndex;

		private readonly WeakEvent tableItemChangedEvent = new WeakEvent();
		private readonly WeakEvent collectionChangedEvent = new WeakEvent();
		private readonly Dictionary<Key16, TableItemRefNodeYcli> nodes = new Dictionary<Key16, TableItemRefNodeYcli>();

		/// <summary>
		/// Initializes a new instance of the <see cref="TableItemRefYcli" /> class.
		/// </summary>
		/// <param name="modifyParent">The ref table.</param>
		public TableItemRefYcli(TableRefBase modifyParent)
			: base(modifyParent)
		{
			this.mainNode = new TableItemRefNodeYcli(this, Key16.Empty);
			this.mainNode.InitDefaults();
		}

		/// <inheritdoc />
		public override ITableItemRefBase PhxCloneIntern()
		{
			// The clone starts with no table and copies the key as well, so it is a detached
			// duplicate of this item.
			var cloned = new TableItemRefYcli(null);
			this.CopyTo(cloned, true);
			return cloned;
		}

		/// <inheritdoc />
		public ITableItemRefYcli PhxClone()
		{
			return (ITableItemRefYcli)this.PhxCloneIntern();
		}

		/// <summary>
		/// Gets the table item is changed event.
		/// </summary>
		public event EventHandler<EventArgs<TableItemRefYcliProperties>> TableItemChanged
		{
			add
			{
				this.tableItemChangedEvent.Add(value);
			}

			remove
			{
				this.tableItemChangedEvent.Remove(value);
			}
		}

		/// <summary>
		/// Gets the collection is changed event.
		/// </summary>
		public event EventHandler<EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeYcli>> NodesCollectionChanged
		{
			add
			{
				this.collectionChangedEvent.Add(value);
			}

			remove
			{
				this.collectionChangedEvent.Remove(value);
			}
		}

		/// <summary>
		/// Gets the kind.
		/// </summary>
		public override TableKind Kind
		{
			get
			{
				return TableKind.Ycli;
			}
		}

		/// <summary>
		/// Gets the ref table.
		/// </summary>
		[CanBeNull]
		internal TableRefYcli Table
		{
			get
			{
				return (TableRefYcli)this.modifyParent;
			}
		}

		/// <inheritdoc />
		public override string ToString()
		{
			return base.ToString() + " " + TranslationManager.GetTextByGID(this.mainNode.Description);
		}

		internal override void Relocate(TableRefBase tableRefBase)
		{
			base.Relocate(tableRefBase);
			foreach (var node in this.nodes)
			{
				// Nodes follow the item: they point back to this item while it has a table, and
				// are detached when the item itself is detached.
				node.Value.Relocate(tableRefBase != null ? this : null);
			}
		}

		/// <inheritdoc />
		public override bool IsDirectValue
		{
			get
			{
				return this.itemType == TableItemYcliType.Direct;
			}
		}

		/// <summary>
		/// Gets or sets the type of the item.
		/// </summary>
		[XmlIgnore]
		public TableItemYcliType ItemType
		{
			get
			{
				return this.itemType;
			}

			set
			{
				// Setting the default value is ignored, so once a type is set it can only change
				// to another non-default type; Load relies on the default to detect a missing
				// type.
				if (this.itemType != value && value != default(TableItemYcliType))
				{
					this.AddTransactionTask(this.itemType, value, TableItemRefYcliProperties.ItemType);
					this.itemType = value;
					this.modifyParent?.SetModified();

					this.FireTableItemChangedEvent(TableItemRefYcliProperties.ItemType);
					if (IoStatus.IsSendModificationToOutOfDate)
					{
						EventAggregator.MultiPublish(new TableItemModifyMessage(this));
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the ycli index.
		/// </summary>
		public ushort? YcliIndex
		{
			get
			{
				return this.ycliIndex;
			}

			set
			{
				// The comparison uses int? so that null and a value count as different, and two
				// nulls count as equal.
				if ((int?)this.ycliIndex != (int?)value)
				{
					this.AddTransactionTask(this.ycliIndex, value, TableItemRefYcliProperties.YcliIndex);
					this.ycliIndex = value;
					this.modifyParent?.SetModified();

					this.FireTableItemChangedEvent(TableItemRefYcliProperties.YcliIndex);
					if (IoStatus.IsSendModificationToOutOfDate)
					{
						EventAggregator.MultiPublish(new TableItemModifyMessage(this));
					}
				}
			}
		}

		/// <summary>
		/// Gets the nodes.
		/// </summary>
		public IEnumerable<ITableItemRefNodeYcli> Nodes
		{
			get
			{
				// The main node always comes first, so FirstOrDefault over Nodes checks the
				// general setting before any per-pattern override.
				yield return this.mainNode;
				foreach (var node in this.nodes.Values)
				{
					yield return node;
				}
			}
		}

		/// <summary>
		/// Gets the main node.
		/// </summary>
		public ITableItemRefNodeYcli MainNode
		{
			get
			{
				return this.mainNode;
			}
		}

		/// <summary>
		/// Creates a node. (NOT added)
		/// </summary>
		/// <param name="singlePatternKey">The single pattern key.</param>
		/// <returns>A new node.</returns>
		public ITableItemRefNodeYcli CreateNode(Key16 singlePatternKey)
		{
			// The node is created with no parent and must be passed to AddNode to become part of
			// this item.
			return new TableItemRefNodeYcli(null, singlePatternKey);
		}

		/// <summary>
		/// Creates a node by a single pattern data. (NOT added)
		/// </summary>
		/// <param name="singlePattern">A single pattern data.</param>
		/// <returns>A new node.</returns>
		public ITableItemRefNodeYcli CreateNode(ISinglePatternData singlePattern)
		{
			return new TableItemRefNodeYcli(null, singlePattern.Key);
		}

		/// <summary>
		/// Adds a node to the item.
		/// <para>Only "CreateNode" nodes allowed.</para>
		/// </summary>
		/// <param name="node">A node.</param>
		/// <exception cref="ArgumentException">Each single pattern can have only one node</exception>
		public void AddNode(ITableItemRefNodeYcli node)
		{
			// Keys are unique per item; adding a second node for the same single pattern throws
			// before anything changes.
			if (this.nodes.ContainsKey(node.SinglePatternKey))
			{
				throw new ArgumentException("Each single pattern can have only one node", nameof(node));
			}

			// Nodes of any other implementation are ignored without error, since only nodes built
			// by CreateNode can be relocated and stored.
			var nodeYcli = node as TableItemRefNodeYcli;
			if (nodeYcli != null)
			{
				// The node is attached to this item before it is recorded and stored, so the undo
				// task and listeners see a node that already belongs here.
				nodeYcli.Relocate(this);
				lock (this.nodes)
				{
					this.AddTransactionTask(null, nodeYcli, TableItemRefNodesChangeType.Added);
					this.nodes.Add(nodeYcli.SinglePatternKey, nodeYcli);
					this.modifyParent?.SetModified();
				}

				this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Added, nodeYcli);

				if (IoStatus.IsSendModificationToOutOfDate)
				{
					EventAggregator.MultiPublish(new TableItemModifyMessage(node));
				}
			}
		}

		/// <summary>
		/// Removes a node by the node items collection.
		/// </summary>
		/// <param name="node">The node.</param>
		public void RemoveNode(ITableItemRefNodeYcli node)
		{
			var nodeYcli = node as TableItemRefNodeYcli;
			if (nodeYcli != null)
			{
				bool removeFlag;
				lock (this.nodes)
				{
					// Only a node that was actually in the dictionary produces an undo task, a
					// relocation and change notifications; an unknown node is a no-op.
					removeFlag = this.nodes.Remove(nodeYcli.SinglePatternKey);
				}

				if (removeFlag)
				{
					this.AddTransactionTask(nodeYcli, null, TableItemRefNodesChangeType.Removed);
					// Detaching the node after removal keeps it usable for undo, which re-adds the
					// same instance through AddNode.
					nodeYcli.Relocate(null);
					this.modifyParent?.SetModified();

					this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, nodeYcli);
					if (IoStatus.IsSendModificationToOutOfDate)
					{
						EventAggregator.MultiPublish(new TableItemModifyMessage(node) { TableItem = this });
					}
				}
			}
		}

		/// <summary>
		/// Removes a node by a single pattern data.
		/// </summary>
		/// <param name="singlePattern">The single pattern data.</param>
		public void RemoveNode(ISinglePatternData singlePattern)
		{
			if (this.nodes.TryGetValue(singlePattern.Key, out var node))
			{
				bool removeFlag;
				lock (this.nodes)
				{
					removeFlag = this.nodes.Remove(singlePattern.Key);
				}

				if (removeFlag)
				{
					this.AddTransactionTask(node, null, TableItemRefNodesChangeType.Removed);
					node.Relocate(null);
					this.modifyParent?.SetModified();

					this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, node);
					if (IoStatus.IsSendModificationToOutOfDate)
					{
						EventAggregator.MultiPublish(new TableItemModifyMessage(node) { TableItem = this });
					}
				}
			}
		}

		/// <summary>
		/// Removes a node by the single pattern key.
		/// </summary>
		/// <param name="singlePatternKey">The single pattern key.</param>
		public void RemoveNode(Key16 singlePatternKey)
		{
			if (this.nodes.TryGetValue(singlePatternKey, out var node))
			{
				bool removedFlag;
				lock (this.nodes)
				{
					removedFlag = this.nodes.Remove(singlePatternKey);
				}

				if (removedFlag)
				{
					this.AddTransactionTask(node, null, TableItemRefNodesChangeType.Removed);
					node.Relocate(null);
					this.modifyParent?.SetModified();

					this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, node);
					if (IoStatus.IsSendModificationToOutOfDate)
					{
						EventAggregator.MultiPublish(new TableItemModifyMessage(node) { TableItem = this });
					}
				}
			}
		}

		/// <summary>
		/// Remove all nodes with a not exist single pattern key.
		/// <para>The single pattern key never is (ushort)0 (default).</para>
		/// </summary>
		/// <param name="existingSinglePatterns">All existing patterns.</param>
		public void RemoveInvalidNodes(ISinglePatternData[] existingSinglePatterns)
		{
			var hashExistingKeys = existingSinglePatterns.Select(sp => sp.Key.Key).ToHashSet();
			// ToList takes a snapshot because RemoveNode changes the dictionary during the loop.
			foreach (var node in this.nodes.ToList())
			{
				// Nodes with key 0 are never removed here, whatever the list of existing patterns
				// holds.
				if (node.Key.Key != 0)
				{
					if (!hashExistingKeys.Contains(node.Key.Key))
					{
						this.RemoveNode(node.Value);
					}
				}
			}
		}

		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <param name="singlePattern">The single pattern data.</param>
		/// <returns>The description.</returns>
		public string GetDescription(ISinglePatternData singlePattern)
		{
			// A per-pattern description is used only when it is not null; otherwise the main
			// description applies.
			if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.Description != null)
			{
				return node.Description;
			}

			return this.mainNode.Description;
		}

		/// <summary>
		/// Determines whether the specified yarn carrier number value is defined.
		/// </summary>
		/// <param name="singlePattern">The single pattern data.</param>
		/// <param name="yarnCarrierNumber">The yarn carrier number.</param>
		/// <returns>
		///   <c>true</c> if the specified yarn carrier number value is defined; otherwise, <c>false</c>.
		/// </returns>
		public bool IsYarnCarrierDefined(ISinglePatternData singlePattern, byte yarnCarrierNumber)
		{
			// Nodes includes the main node, whose key is Key16.Empty, so a pattern whose key
			// matches that empty key resolves to the main node itself.
			var yarnCarrierValue = this.Nodes
				.FirstOrDefault(nodeYcli => nodeYcli.SinglePatternKey.Key == singlePattern.Key.Key)?[yarnCarrierNumber];
			if (yarnCarrierValue != null)
			{
				return true;
			}

			return this.mainNode[yarnCarrierNumber] != null;
		}

		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <param name="yarnCarrierNumber">The yarn carrier number.</param>
		/// <returns>The name.</returns>
		public string GetName(byte yarnCarrierNumber)
		{
			// Returns the name from the first node that defines this carrier, the main node first,
			// and an empty string when no node defines it.
			var yarnCarrierValue = this.Nodes
				.FirstOrDefault(nodeYcli => nodeYcli[yarnCarrierNumber] != null)?[yarnCarrierNumber];
			return yarnCarrierValue?.Name ?? string.Empty;
		}

		/// <summary>
		/// Gets the correction value horizontal left.
		/// </summary>
		/// <param name="singlePattern">The single pattern data.</param>
		/// <param name="yarnCarrierNumber">The yarn carrier number.</param>
		/// <returns>The correction value.</returns>
		public short? GetCorrectionValueHorizontalLeft(ISinglePatternData singlePattern, byte yarnCarrierNumber)
		{
			// Per-pattern values override the main node one field at a time: a null field in the
			// pattern node keeps the main value. For example, main 5 and pattern null give 5; main
			// 5 and pattern -3 give -3; main null and pattern null give null.
			var baseValue = this.mainNode[yarnCarrierNumber]?.CorrectionValueHorizontalLeft;
			var yarnCarrierValue = this.Nodes
				.FirstOrDefault(nodeYcli => nodeYcli.SinglePatternKey.Key == singlePattern.Key.Key)?[
					yarnCarrierNumber];
			if (yarnCarrierValue != null && yarnCarrierValue.CorrectionValueHorizontalLeft != null)
			{
				baseValue = yarnCarrierValue.CorrectionValueHorizontalLeft;
			}

			return baseValue;
		}

		/// <summary>
		/// Gets the correction value horizontal right.
		/// </summary>
		/// <param name="singlePattern">The single pattern data.</param>
		/// <param name="yarnCarrierNumber">The yarn carrier number.</param>
		/// <returns>The correction value.</returns>
		public short? GetCorrectionValueHorizontalRight(ISinglePatternData singlePattern, byte yarnCarrierNumber)
		{
			var baseValue = this.mainNode[yarnCarrierNumber]?.CorrectionValueHorizontalRight;
			var yarnCarrierValue = this.Nodes
				.FirstOrDefault(nodeYcli => nodeYcli.SinglePatternKey.Key == singlePattern.Key.Key)?[
					yarnCarrierNumber];
			if (yarnCarrierValue != null && yarnCarrierValue.CorrectionValueHorizontalRight != null)
			{
				baseValue = yarnCarrierValue.CorrectionValueHorizontalRight;
			}

			return baseValue;
		}

		/// <summary>
		/// Gets the correction value vertical.
		/// </summary>
		/// <param name="singlePattern">The single pattern data.</param>
		/// <param name="yarnCarrierNumber">The yarn carrier number.</param>
		/// <returns>The correction value.</returns>
		public short? GetCorrectionValueVertical(ISinglePatternData singlePattern, byte yarnCarrierNumber)
		{
			var baseValue = this.mainNode[yarnCarrierNumber]?.CorrectionValueVertical;
			var yarnCarrierValue = this.Nodes
				.FirstOrDefault(nodeYcli => nodeYcli.SinglePatternKey.Key == singlePattern.Key.Key)?[
					yarnCarrierNumber];
			if (yarnCarrierValue != null && yarnCarrierValue.CorrectionValueVertical != null)
			{
				baseValue = yarnCarrierValue.CorrectionValueVertical;
			}

			return baseValue;
		}

		/// <summary>
		/// Gets the correction value vertical laying start.
		/// </summary>
		/// <param name="singlePattern">The single pattern data.</param>
		/// <param name="yarnCarrierNumber">The yarn carrier number.</param>
		/// <returns>The correction value.</returns>
		public short? GetCorrectionValueVerticalLayingStart(ISinglePatternData singlePattern, byte yarnCarrierNumber)
		{
			var baseValue = this.mainNode[yarnCarrierNumber]?.CorrectionValueVerticalLayingStart;
			var yarnCarrierValue = this.Nodes
				.FirstOrDefault(nodeYcli => nodeYcli.SinglePatternKey.Key == singlePattern.Key.Key)?[
					yarnCarrierNumber];
			if (yarnCarrierValue != null && yarnCarrierValue.CorrectionValueVerticalLayingStart != null)
			{
				baseValue = yarnCarrierValue.CorrectionValueVerticalLayingStart;
			}

			return baseValue;
		}

		/// <summary>
		/// Gets the correction value vertical laying end.
		/// </summary>
		/// <param name="singlePattern">The single pattern data.</param>
		/// <param name="yarnCarrierNumber">The yarn carrier number.</param>
		/// <returns>The correction value.</returns>
		public short? GetCorrectionValueVerticalLayingEnd(ISinglePatternData singlePattern, byte yarnCarrierNumber)
		{
			var baseValue = this.mainNode[yarnCarrierNumber]?.CorrectionValueVerticalLayingEnd;
			var yarnCarrierValue = this.Nodes
				.FirstOrDefault(nodeYcli => nodeYcli.SinglePatternKey.Key == singlePattern.Key.Key)?[
					yarnCarrierNumber];
			if (yarnCarrierValue != null && yarnCarrierValue.CorrectionValueVerticalLayingEnd != null)
			{
				baseValue = yarnCarrierValue.CorrectionValueVerticalLayingEnd;
			}

			return baseValue;
		}

		/// <summary>
		/// Gets the correction swing.
		/// </summary>
		/// <param name="singlePattern">The single pattern data.</param>
		/// <param name="yarnCarrierNumber">The yarn carrier number.</param>
		/// <returns>The correction value.</returns>
		public short? GetCorrectionSwing(ISinglePatternData singlePattern, byte yarnCarrierNumber)
		{
			var baseValue = this.mainNode[yarnCarrierNumber]?.CorrectionSwing;
			var yarnCarrierValue = this.Nodes
				.FirstOrDefault(nodeYcli => nodeYcli.SinglePatternKey.Key == singlePattern.Key.Key)?[
					yarnCarrierNumber];
			if (yarnCarrierValue != null && yarnCarrierValue.CorrectionSwing != null)
			{
				baseValue = yarnCarrierValue.CorrectionSwing;
			}

			return baseValue;
		}

		/// <summary>
		/// Gets the correction swing laying start.
		/// </summary>
		/// <param name="singlePattern">The single pattern data.</param>
		/// <param name="yarnCarrierNumber">The yarn carrier number.</param>
		/// <returns>The correction value.</returns>
		public short? GetCorrectionSwingLayingStart(ISinglePatternData singlePattern, byte yarnCarrierNumber)
		{
			var baseValue = this.mainNode[yarnCarrierNumber]?.CorrectionSwingLayingStart;
			var yarnCarrierValue = this.Nodes
				.FirstOrDefault(nodeYcli => nodeYcli.SinglePatternKey.Key == singlePattern.Key.Key)?[
					yarnCarrierNumber];
			if (yarnCarrierValue != null && yarnCarrierValue.CorrectionSwingLayingStart != null)
			{
				baseValue = yarnCarrierValue.CorrectionSwingLayingStart;
			}

			return baseValue;
		}

		/// <summary>
		/// Gets the correction swing laying end.
		/// </summary>
		/// <param name="singlePattern">The single pattern data.</param>
		/// <param name="yarnCarrierNumber">The yarn carrier number.</param>
		/// <returns>The correction value.</returns>
		public short? GetCorrectionSwingLayingEnd(ISinglePatternData singlePattern, byte yarnCarrierNumber)
		{
			var baseValue = this.mainNode[yarnCarrierNumber]?.CorrectionSwingLayingEnd;
			var yarnCarrierValue = this.Nodes
				.FirstOrDefault(nodeYcli => nodeYcli.SinglePatternKey.Key == singlePattern.Key.Key)?[
					yarnCarrierNumber];
			if (yarnCarrierValue != null && yarnCarrierValue.CorrectionSwingLayingEnd != null)
			{
				baseValue = yarnCarrierValue.CorrectionSwingLayingEnd;
			}

			return baseValue;
		}

		/// <summary>
		/// Gets the autarcic speed.
		/// </summary>
		/// <param name="singlePattern">The single pattern data.</param>
		/// <param name="yarnCarrierNumber">The yarn carrier number.</param>
		/// <returns>The autarcic speed.</returns>
		public ushort? GetAutarcicSpeed(ISinglePatternData singlePattern, byte yarnCarrierNumber)
		{
			var baseValue = this.mainNode[yarnCarrierNumber]?.AutarcicSpeed;
			var yarnCarrierValue = this.Nodes
				.FirstOrDefault(nodeYcli => nodeYcli.SinglePatternKey.Key == singlePattern.Key.Key)?[
					yarnCarrierNumber];
			if (yarnCarrierValue != null && yarnCarrierValue.AutarcicSpeed != null)
			{
				baseValue = yarnCarrierValue.AutarcicSpeed;
			}

			return baseValue;
		}

		/// <summary>
		/// Copies to a item by key.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <param name="withKey">if set to <c>true</c> [with key].</param>
		public override void CopyTo(ITableItemRefBase item, bool withKey)
		{
			this.CopyTo((TableItemRefYcli)item, withKey);
		}

		/// <summary>
		/// Determines if this instance can be copied to the specified item.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns><c>true</c> if this instance [can copy to] the specified item; otherwise, <c>false</c>.</returns>
		public override bool CanCopyTo(ITableItemRefBase item)
		{
			if (!base.CanCopyTo(item))
			{
				return false;
			}

			// Items can only be copied between entries of the same type; the cast throws if the
			// base check passes for another item class.
			return ((TableItemRefYcli)item).ItemType == this.itemType;
		}

		/// <inheritdoc />
		public override void CopyToWithoutSinglePatternNodes(ITableItemRefBase item, bool withKey)
		{
			var yarnCarrierItem = item as TableItemRefYcli;
			if (yarnCarrierItem == null)
			{
				return;
			}

			base.CopyTo(yarnCarrierItem, withKey);
			yarnCarrierItem.ItemType = this.itemType;
			yarnCarrierItem.YcliIndex = this.ycliIndex;
			this.MainNode.CopyTo(yarnCarrierItem.MainNode, true);
		}

		/// <summary>
		/// Copies to.
		/// </summary>
		/// <param name="target">The target item</param>
		/// <param name="withKey">if set to <c>true</c> [with key].</param>
		public void CopyTo(TableItemRefYcli target, bool withKey = false)
		{
			base.CopyTo(target, withKey);

			target.ItemType = this.itemType;
			target.YcliIndex = this.ycliIndex;
			this.MainNode.CopyTo(target.MainNode, true);
			// All existing target nodes are removed first so the target ends with exactly the
			// source's nodes; each removal records an undo task and fires events.
			target.nodes.ToList().ForEach(valuePair => target.RemoveNode(valuePair.Key));
			foreach (var node in this.nodes)
			{
				// Fresh nodes are created and filled for the target so that the two items never
				// share node instances.
				var newNode = target.CreateNode(node.Key);
				node.Value.CopyTo(newNode, true);
				target.AddNode(newNode);
			}
		}

		/// <summary>
		/// Determines whether is equal to the other item.
		/// </summary>
		/// <param name="other">The other item.</param>
		/// <returns>True or false.</returns>
		public override bool IsEqual(ITableItemRefBase other)
		{
			if (!(other is TableItemRefYcli otherYc))
			{
				return false;
			}

			if (otherYc.ItemType != this.ItemType
			    || !otherYc.MainNode.Description.CompareDescriptions(this.MainNode.Description))
			{
				return false;
			}

			// Only the item type, main description and main values are compared; per-pattern nodes
			// and the carrier index are not part of equality.
			if (otherYc.MainNode.Values.Count != this.MainNode.Values.Count)
			{
				return false;
			}

			for (var i = 0; i < otherYc.MainNode.Values.Count; i++)
			{
				var otherYarnCarrierValue = (YcliYarnCarrierValue)otherYc.MainNode.Values.ElementAt(i);
				var yarnCarrierValue = (YcliYarnCarrierValue)this.MainNode.Values.ElementAt(i);
				if (!otherYarnCarrierValue.Equals(yarnCarrierValue))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Fires the table item changed event.
		/// </summary>
		/// <param name="property">The property.</param>
		protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
		{
			// The base property is mapped to this class's enum by name, so every base property
			// name must also exist in TableItemRefYcliProperties or Enum.Parse throws.
			this.FireTableItemChangedEvent((TableItemRefYcliProperties)Enum.Parse(typeof(TableItemRefYcliProperties), property.ToString()));
		}

		/// <summary>
		/// Fires the table item changed event.
		/// </summary>
		/// <param name="property">The property.</param>
		protected override void FireTableItemChangedEvent(TableItemRefParameterBaseProperties property)
		{
			this.FireTableItemChangedEvent((TableItemRefYcliProperties)Enum.Parse(typeof(TableItemRefYcliProperties), property.ToString()));
		}

		/// <summary>
		/// Fires the table item changed event.
		/// </summary>
		/// <param name="property">The property.</param>
		private void FireTableItemChangedEvent(TableItemRefYcliProperties property)
		{
			this.tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefYcliProperties>(property));
			// The project-wide message is skipped for bare items and during loading or cloning,
			// while local subscribers are still notified.
			if (!this.IsBare && !IoStatus.IsLoadingOrCloningActive)
			{
				EventAggregator.Publish(new ParameterTableChangedMessage((PatternProjectData)this.Table?.Presenter, this), false, "FireTableItemChangedEvent");
			}
		}

		/// <summary>
		/// Fires the collection changed event.
		/// </summary>
		/// <param name="type">The change type.</param>
		/// <param name="node">The node.</param>
		private void FireCollectionChangedEvent(TableItemRefNodesChangeType type, TableItemRefNodeYcli node)
		{
			this.collectionChangedEvent.FireEvent(this, new EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeYcli>(type, node));
			if (!this.IsBare && !IoStatus.IsLoadingOrCloningActive)
			{
				EventAggregator.Publish(new ParameterTableChangedMessage((PatternProjectData)this.Table?.Presenter, this), false, "FireCollectionChangedEvent");
			}
		}

		/// <summary>
		/// Processes a data task reference (for undo/redo).
		/// <para>Only use if you know, what you are doing.</para>
		/// </summary>
		/// <param name="dataTaskRef">The data task ref.</param>
		/// <param name="processType">Type of the process.</param>
		public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
		{
			// The base class handles its own properties first; the checks below only act on tasks
			// whose property belongs to this class.
			base.Process(dataTaskRef, processType);

			if (dataTaskRef.Property is TableItemRefYcliProperties ycliProperty)
			{
				switch (ycliProperty)
				{
					case TableItemRefYcliProperties.ItemType:
						// Replaying goes through the public setters, which record a new
						// transaction task themselves.
						this.ItemType = processType == ProcessType.Undo
							? ((IDataTaskRef<TableItemYcliType>)dataTaskRef).OldValue
							: ((IDataTaskRef<TableItemYcliType>)dataTaskRef).NewValue;
						return;
					case TableItemRefYcliProperties.YcliIndex:
						this.YcliIndex = processType == ProcessType.Undo
							? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue
							: ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
						return;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			if (dataTaskRef.Property is TableItemRefNodesChangeType changeType)
			{
				switch (changeType)
				{
					case TableItemRefNodesChangeType.Added:
						// Undoing an add removes the node, and redoing it adds the same node
						// instance again.
						if (((IDataTaskRef<TableItemRefNodeYcli>)dataTaskRef).NewValue != null)
						{
							if (processType == ProcessType.Undo)
							{
								this.RemoveNode(((IDataTaskRef<TableItemRefNodeYcli>)dataTaskRef).NewValue);
							}
							else
							{
								this.AddNode(((IDataTaskRef<TableItemRefNodeYcli>)dataTaskRef).NewValue);
							}

							return;
						}

						break;
					case TableItemRefNodesChangeType.Removed:
						// Undoing a removal re-adds the stored node; redoing it removes the node
						// once more.
						if (((IDataTaskRef<TableItemRefNodeYcli>)dataTaskRef).OldValue != null)
						{
							if (processType == ProcessType.Undo)
							{
								this.AddNode(((IDataTaskRef<TableItemRefNodeYcli>)dataTaskRef).OldValue);
							}
							else
							{
								this.RemoveNode(((IDataTaskRef<TableItemRefNodeYcli>)dataTaskRef).OldValue);
							}

							return;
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

		/// <inheritdoc />
		public override YElement Save(IStorageSchema schema, YElement targetNode, bool isWithSubNodes)
		{
			// A schema version of -1 means this dataset is not stored, so nothing is written and
			// null is returned; any version other than 1 throws.
			var version = schema[StorageDataIdentifier.dataset365];
			if (version == -1)
			{
				return null;
			}

			if (version == 1)
			{
				if (this.itemType != default)
				{
					targetNode.SetAttributeValue("t0", this.itemType);
				}

				if (this.YcliIndex.HasValue)
				{
					targetNode.SetAttributeValue("t1", (int)this.YcliIndex.Value);
				}

				targetNode.Add(this.mainNode.Save(schema, new YElement("n0")));
				if (isWithSubNodes)
				{
					foreach (var node in this.nodes.Values)
					{
						targetNode.Add(node.Save(schema, new YElement("n1")));
					}
				}

				targetNode.Add(base.Save(schema, new YElement("pb")));

				// The version attribute is written only when something else was written, so an
				// item with no data leaves the element empty and the method returns null for it.
				if (targetNode.HasAttributes || targetNode.HasElements)
				{
					targetNode.SetAttributeValue("v", version);
				}
			}
			else
			{
				throw new VersionNotFoundException(this.GetType().FullName + ": " + version);
			}

			// A null result means nothing was saved; the caller gets the element only when it
			// carries attributes.
			return !targetNode.HasAttributes ? null : targetNode;
		}

		/// <inheritdoc />
		public override bool Load(YElement node)
		{
			switch (node.VersionAttribute())
			{
				case -1:
					FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
					return false;
				case 1:
					foreach (var attrib in node.AttribIterator())
					{
						switch (attrib.XmlKind)
						{
							case XmlKind.Lang:
								break;
							case XmlKind.t0:
								string typeString;
								if (!attrib.Value(out typeString))
								{
									FileReportWriter.AddError(node.Name.LocalName, attrib.XmlKind, FileReport.ErrorType.InvalidValue);
									continue;
								}

								// This parses straight into the field and bypasses the ItemType
								// setter, so loading a type records no undo step, fires no change
								// event and does not mark the table modified.
								if (!Enum.TryParse<TableItemYcliType>(typeString, out this.itemType))
								{
									FileReportWriter.AddError(node.Name.LocalName, attrib.XmlKind, FileReport.ErrorType.InvalidValue);
								}

								break;
							case XmlKind.t1:
								string indexString;
								if (!attrib.Value(out indexString))
								{
									FileReportWriter.AddError(node.Name.LocalName, attrib.XmlKind, FileReport.ErrorType.InvalidValue);
									continue;
								}

								if (!string.IsNullOrEmpty(indexString))
								{
									if (!ushort.TryParse(indexString, out var index))
									{
										FileReportWriter.AddError(node.Name.LocalName, attrib.XmlKind, FileReport.ErrorType.InvalidValue);
										continue;
									}

									this.YcliIndex = index;
								}
								else
								{
									this.YcliIndex = null;
								}

								break;
							default:
								FileReportWriter.AddWarning(node.Name.LocalName, attrib.XmlKind, FileReport.WarningType.ValueIgnored);
									break;
						}
					}

					foreach (var subNode in node.ElementIterator())
					{
						switch (subNode.XmlKind)
						{
							case XmlKind.n0:
								if (!this.mainNode.Load(subNode))
								{
									return false;
								}

								break;
							case XmlKind.n1:
								// A missing or unreadable key attribute on a per-pattern node
								// stops the whole load with false.
								if (!Key16.TryParse(subNode.Attribute("t0")?.Value, out var key16))
								{
									return false;
								}
								var yarnyCarrierNode = (TableItemRefNodeYcli)this.CreateNode(key16);
								if (!yarnyCarrierNode.Load(subNode))
								{
									return false;
								}

								// The indexer overwrites an existing entry, so a file holding two
								// n1 elements for the same key keeps the last one instead of
								// throwing as AddNode would.
								this.nodes[yarnyCarrierNode.SinglePatternKey] = yarnyCarrierNode;
								break;
							case XmlKind.pb:
								if (!base.Load(subNode))
								{
									return false;
								}

								break;
							default:
								FileReportWriter.AddWarning(node.Name.LocalName, subNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
								break;
						}
					}

					// Items loaded without a "t0" attribute, or with one that parsed to the
					// default value, fall back to Index so an item never stays at the default type
					// after a load.
					if (this.itemType == default(TableItemYcliType))
					{
						this.ItemType = TableItemYcliType.Index;
					}

					break;
				default:
					FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
					break;
			}

			return true;
		}
	}
}
