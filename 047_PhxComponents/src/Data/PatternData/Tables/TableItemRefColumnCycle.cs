#region Namespaces

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Messages;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables.TableExtensions;
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using static Phx.Translation.TranslationManager;

using YElement = System.Xml.Linq.YElement;
#endregion

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Column cycle item, which is part of an parameter datatable item
	/// </summary>
	internal class TableItemRefColumnCycle : TableItemRefParameterBase, ITableItemRefColumnCycle
	{
		#region fields

		/// <summary>
		/// Minimum value of counter default value
		/// </summary>
		private const ushort MinValueDefault = 1;

		/// <summary>
		/// Maximum value of counter default value
		/// </summary>
		private const ushort MaxValueDefault = 1;

		private readonly WeakEvent tableItemChangedEvent = new WeakEvent();

		private readonly WeakEvent collectionChangedEvent = new WeakEvent();

		private readonly TableItemRefNodeColumnCycle mainNode;

		private readonly Dictionary<Key16, TableItemRefNodeColumnCycle> nodes = new Dictionary<Key16, TableItemRefNodeColumnCycle>();

		private TableItemColumnCycleType itemType;

		private ushort? rsIndex;

		private string counterName = string.Empty;

		private ushort minValue = MinValueDefault;

		private ushort maxValue = MaxValueDefault;

		private ColumnCycleBehaviorType columnCycleBehavior;

		#endregion

		/// <summary>Initializes a new instance of the <see cref="TableItemRefColumnCycle"/> class.</summary>
		/// <param name="modifyParent">The parent data table.</param>
		public TableItemRefColumnCycle(TableRefBase modifyParent) : base(modifyParent) => this.mainNode = new TableItemRefNodeColumnCycle(this, 0, string.Empty);

		/// <summary>
		/// Indicates that the TableItem state has changed.
		/// </summary>
		public event EventHandler<EventArgs<TableItemRefColumnCycleProperties>> TableItemChanged
		{
			add => this.tableItemChangedEvent.Add(value);
			remove => this.tableItemChangedEvent.Remove(value);
		}

		/// <summary>
		/// Forwards information about a nodes collection changes to the next higher level.
		/// The event originates from an <see cref="ITableItemRefNodeColumnCycle"/>.
		/// </summary>
		public event EventHandler<EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeColumnCycle>> NodesCollectionChanged
		{
			add => this.collectionChangedEvent.Add(value);
			remove => this.collectionChangedEvent.Remove(value);
		}

		/// <summary>
		/// Kind of table item (see <see cref="TableKind"/>)
		/// </summary>
		public override TableKind Kind => TableKind.ColumnCycle;

		/// <summary>
		/// Provides the <see cref="ITableRefParameter"/> table, the table item belongs to.
		/// </summary>
		internal TableRefColumnCycle Table => this.modifyParent as TableRefColumnCycle;

		/// <summary>Clones this instance.</summary>
		/// <returns> The clone. </returns>
		public override ITableItemRefBase PhxCloneIntern() {
			// The clone is created without a parent, so the property setters in CopyTo mark
			// nothing as modified in a table.
			var clone = new TableItemRefColumnCycle( null);
			CopyTo(clone, true);
			return clone;
		}

		public ITableItemRefColumnCycle PhxClone() => (ITableItemRefColumnCycle)PhxCloneIntern();

		/// <inherits/>
		public override string ToString() => base.ToString() + " " + GetTextByGID(this.mainNode.Description);

		/// <summary>
		/// Relocates a tableitem and it's subnodes to another parent
		/// </summary>
		/// <param name="tableRefBase">the target parent, null for remove </param>
		internal override void Relocate(TableRefBase tableRefBase)
		{
			base.Relocate(tableRefBase);
			// Sub nodes point to this item while it has a parent and are detached when it is
			// removed.
			foreach (var subNodes in this.nodes)
			{
				subNodes.Value.Relocate(tableRefBase != null ? this : null);
			}
		}

		/// <summary>
		/// Tests, whether the item has a direct value.
		/// </summary>
		public override bool IsDirectValue => this.itemType == TableItemColumnCycleType.Direct;

		/// <summary>
		/// Column cycle type of the item
		/// </summary>
		[XmlIgnore]
		public TableItemColumnCycleType ItemType
		{
			get => this.itemType;
			set
			{
				if (this.itemType != value)
				{
					this.AddTransactionTask(this.itemType, value, TableItemRefColumnCycleProperties.ItemType);
					this.itemType = value;
					this.modifyParent?.SetModified();
					this.FireTableItemChangedEvent(TableItemRefColumnCycleProperties.ItemType);
					EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

		/// <summary>
		/// RS index of the string of the item
		/// </summary>
		public ushort? RSIndex
		{
			get => this.rsIndex;
			set
			{
				if (this.rsIndex != value)
				{
					this.AddTransactionTask(this.rsIndex, value, TableItemRefColumnCycleProperties.RSIndex);
					this.rsIndex = value;
					this.modifyParent?.SetModified();
					this.FireTableItemChangedEvent(TableItemRefColumnCycleProperties.RSIndex);
					EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

		/// <summary>
		/// counter name
		/// </summary>
		public string CounterName
		{
			get => this.counterName;
			set
			{
				if (this.counterName != value)
				{
					this.AddTransactionTask(this.counterName, value, TableItemRefColumnCycleProperties.CounterName);
					this.counterName = value;
					this.modifyParent?.SetModified();
					this.FireTableItemChangedEvent(TableItemRefColumnCycleProperties.CounterName);
					EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

		/// <summary>
		/// provides the internal counter, taken from a counter name starting with '#'
		/// </summary>
		public ushort Counter
		{
			get
			{
				// Only a name of the form "#" followed by digits yields a counter. For example,
				// "#12" gives 12 and any other name gives 0. After the '#' the text must parse as
				// ushort, or Parse throws, for example for "#" alone, "#x" or "#70000".
				if (this.counterName.StartsWith("#"))
				{
					return ushort.Parse(this.counterName.Substring(1));
				}

				return 0;
			}
		}

		/// <summary>
		/// Minimum value of counter
		/// </summary>
		public ushort MinValue
		{
			get => this.minValue;
			set
			{
				if (this.minValue != value)
				{
					this.AddTransactionTask(this.minValue, value, TableItemRefColumnCycleProperties.MinValue);
					this.minValue = value;
					this.modifyParent?.SetModified();
					this.FireTableItemChangedEvent(TableItemRefColumnCycleProperties.MinValue);
					EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

		/// <summary>
		/// Maximum value of counter
		/// </summary>
		public ushort MaxValue
		{
			get => this.maxValue;
			set
			{
				if (this.maxValue != value)
				{
					this.AddTransactionTask(this.maxValue, value, TableItemRefColumnCycleProperties.MaxValue);
					this.maxValue = value;
					this.modifyParent?.SetModified();
					this.FireTableItemChangedEvent(TableItemRefColumnCycleProperties.MaxValue);
					EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

		/// <summary>
		/// Behavior of last column of a multi-use column cycle
		/// </summary>
		public ColumnCycleBehaviorType CycleBehavior
		{
			get => this.columnCycleBehavior;
			set
			{
				if (this.columnCycleBehavior != value)
				{
					this.AddTransactionTask(this.columnCycleBehavior, value, TableItemRefColumnCycleProperties.CycleBehavior);
					this.columnCycleBehavior = value;
					this.modifyParent?.SetModified();
					this.FireTableItemChangedEvent(TableItemRefColumnCycleProperties.CycleBehavior);
					EventAggregator.MultiPublish(new TableItemModifyMessage(this));
				}
			}
		}

		/// <summary>
		/// Contains entries which are specific to a singlePattern.
		/// </summary>
		public IEnumerable<ITableItemRefNodeColumnCycle> Nodes
		{
			get
			{
				yield return this.mainNode;
				foreach (var subNode in this.nodes.Values)
				{
					yield return subNode;
				}
			}
		}

		/// <summary>
		/// provides the main node of the table item. The main node contains the properties which are used, if no spezialized node is available
		/// </summary> 
		public ITableItemRefNodeColumnCycle MainNode => this.mainNode;

		#region methods

		/// <summary>
		/// Creates a new tableitem node 
		/// </summary>
		/// <param name="singlePatternKey">the linked singlepattern</param>
		/// <returns>a new created tableitem node</returns>
		public ITableItemRefNodeColumnCycle CreateNode(Key16 singlePatternKey) => new TableItemRefNodeColumnCycle(null, singlePatternKey);

		/// <summary>
		/// Creates a new tableitem node 
		/// </summary>
		/// <param name="singlePattern">the linked singlepattern</param>
		/// <returns>a new created tableitem node</returns>
		public ITableItemRefNodeColumnCycle CreateNode(ISinglePatternData singlePattern) => new TableItemRefNodeColumnCycle(null, singlePattern.Key);

		/// <summary>
		/// Adds a node to table item. The node must be an instance of a class derived from <see cref="TableItemRefNodeColumnCycle"/>.
		/// </summary>
		/// <param name="node">The node to be added.</param>
		public void AddNode(ITableItemRefNodeColumnCycle node)
		{
			// Each single pattern key may carry at most one node. This is checked before the type
			// test, so a duplicate is rejected even for a node of another class.
			if (this.nodes.ContainsKey(node.SinglePatternKey))
			{
				throw new ArgumentException("Each singlePattern can have only one node", nameof(node));
			}

			// Nodes of other implementing classes are ignored without any error.
			if (node is TableItemRefNodeColumnCycle nodeToAdd)
			{
				// The node is relocated before it is stored, so it already points to this item
				// when the collection changed event fires.
				nodeToAdd.Relocate(this);
				lock (this.nodes)
				{
					// The transaction task is recorded before the node is inserted, so undo can
					// remove it again through Process.
					this.AddTransactionTask(null, nodeToAdd, TableItemRefNodesChangeType.Added);
					this.nodes.Add(nodeToAdd.SinglePatternKey, nodeToAdd);
					this.modifyParent?.SetModified();
				}

				this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Added, nodeToAdd);
				if (IoStatus.IsSendModificationToOutOfDate)
				{
					EventAggregator.MultiPublish(new TableItemModifyMessage(node));
				}
			}
		}

		/// <summary>
		/// Removes a node via the linked singlepattern
		/// </summary>
		/// <param name="node"><see cref="TableItemRefNodeColumnCycle"/> node</param>
		public void RemoveNode(ITableItemRefNodeColumnCycle node)
		{
			if (node is TableItemRefNodeColumnCycle nodeToRemove)
			{
				bool result;
				lock (this.nodes)
				{
					// Only the removal itself is locked. Recording the transaction, relocating and
					// firing events happen outside the lock.
					result = this.nodes.Remove(nodeToRemove.SinglePatternKey);
				}

				if (result)
				{
					// The removed node is kept in the transaction task, so undo can add the same
					// instance back through AddNode.
					this.AddTransactionTask(nodeToRemove, null, TableItemRefNodesChangeType.Removed);
					nodeToRemove.Relocate(null);
					this.modifyParent?.SetModified();
					this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, nodeToRemove);
					if (IoStatus.IsSendModificationToOutOfDate)
					{
						EventAggregator.MultiPublish(new TableItemModifyMessage(nodeToRemove) { TableItem = this });
					}
				}
			}
		}

		/// <summary>
		/// Removes a node via the linked singlepattern
		/// </summary>
		/// <param name="singlePattern">the linked singlepattern</param>
		public void RemoveNode(ISinglePatternData singlePattern)
		{
			if (this.nodes.TryGetValue(singlePattern.Key, out var nodeToRemove))
			{
				bool result;
				lock (this.nodes)
				{
					result = this.nodes.Remove(singlePattern.Key);
				}

				if (result)
				{
					this.AddTransactionTask(nodeToRemove, null, TableItemRefNodesChangeType.Removed);
					nodeToRemove.Relocate(null);
					this.modifyParent?.SetModified();
					this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, nodeToRemove);
					if (IoStatus.IsSendModificationToOutOfDate)
					{
						EventAggregator.MultiPublish(new TableItemModifyMessage(nodeToRemove) { TableItem = this });
					}
				}
			}
		}

		/// <summary>
		/// Removes a node via the linked singlepattern key
		/// </summary>
		/// <param name="singlePatternKey">the linked singlepattern key</param>
		public void RemoveNode(Key16 singlePatternKey)
		{
			if (this.nodes.TryGetValue(singlePatternKey, out var nodeToRemove))
			{
				bool result;
				lock (this.nodes)
				{
					result = this.nodes.Remove(singlePatternKey);
				}

				if (result)
				{
					this.AddTransactionTask(nodeToRemove, null, TableItemRefNodesChangeType.Removed);
					nodeToRemove.Relocate(null);
					this.modifyParent?.SetModified();
					this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, nodeToRemove);
					if (IoStatus.IsSendModificationToOutOfDate)
					{
						EventAggregator.MultiPublish(new TableItemModifyMessage(nodeToRemove) { TableItem = this });
					}
				}
			}
		}

		/// <summary>
		/// Provides the value of the tableitem depending on the linked singlepattern
		/// </summary>
		/// <param name="singlePattern">the linked singlepattern</param>
		/// <returns>the value of the tableitem</returns>
		/// <exception cref="TableItemParameterItemValueException">If no node provides a value, an exception is thrown.</exception>
		public ushort GetValue(ISinglePatternData singlePattern) {
			// A node for the pattern wins only if it has a value. Otherwise the main node's value
			// is used, and if neither has one the method throws.
			if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.Value.HasValue) {
				return node.Value.Value;
			} else if (this.mainNode.Value.HasValue) {
				return this.mainNode.Value.Value;
			} else {
				throw new TableItemParameterItemValueException(this.Kind, nameof(TableItemRefNodeColumnCycle.Value));
			}
		}

		/// <summary>
		/// Removes all invalid nodes from a tableitem
		/// </summary>
		/// <param name="existingSinglePatterns">all singlepatterns, which are valid for the project</param>
		public void RemoveInvalidNodes(ISinglePatternData[] existingSinglePatterns)
		{
			// Nodes whose key is 0 are always kept. Every other node whose key is not among the
			// given single patterns is removed through RemoveNode, which records undo steps.
			var singlePatternKeys = existingSinglePatterns.Select(sp => sp.Key.Key).ToHashSet();
			// The node collection is copied first because RemoveNode changes the dictionary while
			// it is being iterated.
			foreach (var nodeV in this.nodes.ToList())
			{
				if (nodeV.Key.Key != 0 && !singlePatternKeys.Contains(nodeV.Key.Key))
				{
					this.RemoveNode(nodeV.Value);
				}
			}
		}

		/// <summary>
		/// provides the description of a tableitem depending on the singlepattern
		/// </summary>
		/// <param name="singlePattern">the singlepattern</param>
		/// <returns>the description depending on the singlepattern</returns>
		public string GetDescription(ISinglePatternData singlePattern)
		{
			// A node's description is used only when it is not null. Otherwise the description of
			// the main node applies.
			if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.Description != null)
			{
				return node.Description;
			}

			return this.mainNode.Description;
		}

		/// <summary>
		/// provides the sizemodification text depending on the singlepattern
		/// </summary>
		/// <param name="singlePattern">the singlepattern</param>
		/// <returns>the description depending on the singlepattern</returns>
		public string GetSizeModificationText(ISinglePatternData singlePattern)
		{
			if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.SizeModificationText != null)
			{
				return node.SizeModificationText;
			}

			return this.mainNode.SizeModificationText;
		}

		/// <summary>
		/// Copies all table item information to another table item.
		/// </summary>
		/// <param name="item">Target element to which the information should be copied.</param>
		/// <param name="withKey">whether to copy the key also</param>
		public override void CopyTo(ITableItemRefBase item, bool withKey) => CopyTo((TableItemRefColumnCycle)item, withKey);

		/// <summary>
		/// asks whether a tableitem can be copied to another item
		/// </summary>
		/// <param name="item">the item to copy to</param>
		/// <returns><see langword="true"/> if copy is possible, otherwise <see langword="false"/></returns>
		public override bool CanCopyTo(ITableItemRefBase item) => base.CanCopyTo(item) && ((TableItemRefColumnCycle)item).ItemType == this.itemType;

		/// <summary>
		/// Copies all information without single pattern nodes to the target tableitem
		/// </summary>
		/// <param name="item">the target item</param>
		/// <param name="withKey">whether to copy the key also</param>
		public override void CopyToWithoutSinglePatternNodes(ITableItemRefBase item, bool withKey) {
			// A target of another type is left unchanged without any error.
			if (item is not TableItemRefColumnCycle target) {
				return;
			}

			base.CopyTo(target, withKey);
			target.RSIndex = this.RSIndex;
			target.CounterName = this.CounterName;
			target.ItemType = this.itemType;
			target.MinValue = this.minValue;
			target.MaxValue = this.maxValue;
			target.CycleBehavior = this.columnCycleBehavior;
			// The main node is copied, but the pattern nodes of the target stay as they are.
			this.MainNode.CopyTo(target.MainNode, true);
		}

		/// <summary>
		/// Copies all table item information to another table item.
		/// </summary>
		/// <param name="target">Target element to which the information should be copied.</param>
		/// <param name="withKey">copies additionaly key</param>
		public void CopyTo(TableItemRefColumnCycle target, bool withKey = false)
		{
			base.CopyTo(target, withKey);
			target.RSIndex = this.RSIndex;
			target.CounterName = this.CounterName;
			target.ItemType = this.itemType;
			target.MinValue = this.minValue;
			target.MaxValue = this.maxValue;
			target.CycleBehavior = this.columnCycleBehavior;
			this.MainNode.CopyTo(target.MainNode, true);
			// The target's nodes are removed first so that afterwards it holds exactly the
			// source's nodes. Each node is a new copy, so the source and the target never share
			// node instances.
			target.nodes.ToList().ForEach(node => target.RemoveNode(node.Key));
			foreach (var node in this.nodes)
			{
				var newNode = target.CreateNode(node.Key);
				node.Value.CopyTo(newNode, true);
				target.AddNode(newNode);
			}
		}

		/// <summary>
		/// Determines, whether the specified table item is equal to the comparedTableItem considering the nodes.
		/// </summary>
		/// <param name="other">The specified tableitem.</param>
		/// <param name="singlePatternData">Compare node of other</param>
		/// <returns> <see langword="true" /> if [is equal with nodes] [the specified other]; otherwise, <see langword="false" />. </returns>
		public bool IsEqualWithNodes(ITableItemRefBase other, ISinglePatternData singlePatternData)
		{
			return this.IsEqualWithNodesInternal(other, singlePatternData, true);
		}

		/// <summary>
		/// Determines, whether the specified table item is equal to the comparedTableItem considering the nodes but not the description
		/// </summary>
		/// <param name="other">The specified tableitem.</param>
		/// <param name="singlePatternData">Compare node of other</param>
		/// <returns> <see langword="true" /> if [is equal with nodes] [the specified other]; otherwise, <see langword="false" />. </returns>
		public bool IsEqualWithNodesWithoutDescription(ITableItemRefBase other, ISinglePatternData singlePatternData) => this.IsEqualWithNodesInternal(other, singlePatternData, false);

		public override bool IsEqual(ITableItemRefBase other) {
			// Only the main node's value, size modification text and description are compared.
			// Pattern nodes, the RS index and the counter name are not.
			if (other is TableItemRefColumnCycle compare &&
					(compare.ItemType == this.ItemType) &&
					compare.MainNode.Value == this.MainNode.Value &&
					compare.MainNode.SizeModificationText == this.MainNode.SizeModificationText &&
					(compare.MinValue == this.minValue) &&
					(compare.MaxValue == this.maxValue) &&
					(compare.CycleBehavior == this.columnCycleBehavior)) {
				// Descriptions are compared through CompareDescriptions rather than with plain
				// string equality.
				return TableItemCompareExtension.CompareDescriptions(compare.MainNode.Description, this.MainNode.Description);
			}

			return false;
		}

		/// <summary>
		/// Fire the table item changed event
		/// </summary>
		/// <param name="property">changed property</param>
		protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property) => this.FireTableItemChangedEvent((TableItemRefColumnCycleProperties)Enum.Parse(typeof(TableItemRefColumnCycleProperties), property.ToString()));

		/// <summary>
		/// Fire the item parameter table item changed event
		/// </summary>
		/// <param name="property">changed property</param>
		protected override void FireTableItemChangedEvent(TableItemRefParameterBaseProperties property) => this.FireTableItemChangedEvent((TableItemRefColumnCycleProperties)Enum.Parse(typeof(TableItemRefColumnCycleProperties), property.ToString()));

		/// <summary>
		/// Fire the table item changed event
		/// </summary>
		/// <param name="property">changed property</param>
		private void FireTableItemChangedEvent(TableItemRefColumnCycleProperties property)
		{
			this.tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefColumnCycleProperties>(property));
			// Listeners of the item event are always notified. The table changed message is
			// published only for an item that is not bare and only outside of loading or cloning.
			if (!this.IsBare && !IoStatus.IsLoadingOrCloningActive)
			{
				// Table may be null, for example for a clone made without a parent. The presenter
				// passed on is then null.
				EventAggregator.Publish(new ParameterTableChangedMessage((PatternProjectData)this.Table?.Presenter, this), propertyName: "FireTableItemChangedEvent");
			}
		}

		/// <summary>
		/// Method which fires the table item collection-changed event
		/// </summary>
		/// <param name="type">the collection change type</param>
		/// <param name="node">the node or null for reset </param>
		private void FireCollectionChangedEvent(TableItemRefNodesChangeType type, TableItemRefNodeColumnCycle node)
		{
			this.collectionChangedEvent.FireEvent(this, new EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeColumnCycle>(type, node));
			if (!this.IsBare && !IoStatus.IsLoadingOrCloningActive)
			{
				EventAggregator.Publish(new ParameterTableChangedMessage((PatternProjectData)this.Table?.Presenter, this), propertyName: "FireCollectionChangedEvent");
			}
		}

		private bool IsEqualWithNodesInternal(ITableItemRefBase other, ISinglePatternData singlePatternData, bool withDescription)
		{
			if (other is not TableItemRefColumnCycle comparedTableItem)
			{
				return false;
			}

			bool compareDescription = true;
			if (withDescription)
			{
				compareDescription = comparedTableItem.GetDescription(singlePatternData) == this.GetDescription(singlePatternData);
			}

			// GetValue throws when neither item has a value for the pattern. The value comparison
			// is therefore not guarded.
			return comparedTableItem.ItemType == this.ItemType &&
					   comparedTableItem.GetValue(singlePatternData) == this.GetValue(singlePatternData) &&
					   comparedTableItem.MinValue == this.minValue &&
					   comparedTableItem.MaxValue == this.maxValue &&
					   comparedTableItem.CycleBehavior == this.columnCycleBehavior &&
					   compareDescription;
		}

		#endregion

		#region storage & datatask processing

		/// <summary>
		/// Processes the specified data task.
		/// </summary>
		/// <param name="dataTaskRef">The data task to be processed.</param>
		/// <param name="processType">Forward / backward</param>
		public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
		{
			// The base class handles its own properties first. Only tasks whose property belongs
			// to this item or to the node collection are handled here.
			base.Process(dataTaskRef, processType);

			if (dataTaskRef.Property is TableItemRefColumnCycleProperties)
			{
				switch ((TableItemRefColumnCycleProperties)dataTaskRef.Property)
				{
					case TableItemRefColumnCycleProperties.ItemType:
						// Backward applies the old value and forward the new one, both through the
						// setters. Replaying therefore raises the same events and modified flags
						// as an edit.
						this.ItemType = processType == ProcessType.Undo ? ((IDataTaskRef<TableItemColumnCycleType>)dataTaskRef).OldValue : ((IDataTaskRef<TableItemColumnCycleType>)dataTaskRef).NewValue;
						break;
					case TableItemRefColumnCycleProperties.RSIndex:
						this.RSIndex = processType == ProcessType.Undo ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
						break;
					case TableItemRefColumnCycleProperties.CounterName:
						this.CounterName = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
						break;
					case TableItemRefColumnCycleProperties.MinValue:
						this.MinValue = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
						break;
					case TableItemRefColumnCycleProperties.MaxValue:
						this.MaxValue = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
						break;
					case TableItemRefColumnCycleProperties.CycleBehavior:
						this.CycleBehavior = processType == ProcessType.Undo ? ((IDataTaskRef<ColumnCycleBehaviorType>)dataTaskRef).OldValue : ((IDataTaskRef<ColumnCycleBehaviorType>)dataTaskRef).NewValue;
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			if (dataTaskRef.Property is TableItemRefNodesChangeType)
			{
				switch ((TableItemRefNodesChangeType)dataTaskRef.Property)
				{
					// Undoing an addition removes the node. Redoing it adds the same node again.
					case TableItemRefNodesChangeType.Added:
						if (((IDataTaskRef<TableItemRefNodeColumnCycle>)dataTaskRef).NewValue != null)
						{
							if (processType == ProcessType.Undo)
							{
								this.RemoveNode(((IDataTaskRef<TableItemRefNodeColumnCycle>)dataTaskRef).NewValue);
							}
							else
							{
								this.AddNode(((IDataTaskRef<TableItemRefNodeColumnCycle>)dataTaskRef).NewValue);
							}
						}

						break;
					case TableItemRefNodesChangeType.Removed:
						if (((IDataTaskRef<TableItemRefNodeColumnCycle>)dataTaskRef).OldValue != null)
						{
							if (processType == ProcessType.Undo)
							{
								this.AddNode(((IDataTaskRef<TableItemRefNodeColumnCycle>)dataTaskRef).OldValue);
							}
							else
							{
								this.RemoveNode(((IDataTaskRef<TableItemRefNodeColumnCycle>)dataTaskRef).OldValue);
							}
						}

						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		#endregion

		#region XML Save & Load

		/// <summary>
		/// Saves the current object to an <see cref="YElement"/>.
		/// </summary>
		/// <param name="schema">The schema defining how the elements are created.</param>
		/// <param name="targetNode">The node to which the current object should be added to.</param>
		/// <returns>
		/// The newly created node representing the current object.
		/// </returns>
		/// <exception cref="VersionNotFoundException"></exception>
		public override YElement Save(IStorageSchema schema, YElement targetNode) => this.Save(schema, targetNode, true);

		/// <summary>
		/// Saves the specified schema.
		/// </summary>
		/// <param name="schema">The schema.</param>
		/// <param name="targetNode">The target node.</param>
		/// <param name="isWithSubNodes">if set to <c>true</c> [is with sub nodes].</param>
		/// <returns>
		/// An <see cref="YElement" />
		/// </returns>
		/// <exception cref="VersionNotFoundException"></exception>
		public override YElement Save(IStorageSchema schema, YElement targetNode, bool isWithSubNodes)
		{
			// The schema version selects the format. -1 writes nothing, 1 is the only supported
			// layout, and any other value throws.
			var curVersion = schema[StorageDataIdentifier.dataset369];
			switch (curVersion)
			{
				case -1:
					return null;
				case 1:

					if (true /* this.itemType != TableItemColumnCycleType.Unknown: other version, TableItemColumnCycleType holds no Unknown */)
					{
						// Each attribute is written only when it differs from the value a new
						// instance starts with, so that Load, which leaves absent attributes
						// untouched, restores the same state.
						targetNode.SetAttributeValue("t0", this.itemType);
					}

					if (this.rsIndex != null)
					{
						targetNode.SetAttributeValue("t1", this.rsIndex);
					}

					if (!string.IsNullOrEmpty(this.counterName))
					{
						targetNode.SetAttributeValue("t2", this.counterName);
					}

					if (true /* this.columnCycleBehavior != ColumnCycleBehaviorType.NoEffect: other version, ColumnCycleBehaviorType holds no NoEffect */)
					{
						targetNode.SetAttributeValue("t3", this.columnCycleBehavior);
					}

					// The counter limits are written only when they differ from the defaults of 1,
					// so a default value leaves no attribute. Loading keeps the field initializers
					// for attributes that are absent.
					if (this.minValue != MinValueDefault)
					{
						targetNode.SetAttributeValue("t4", (int)this.minValue);
					}

					if (this.maxValue != MaxValueDefault)
					{
						targetNode.SetAttributeValue("t5", (int)this.maxValue);
					}

					// The main node is always written as "n0". Sub nodes follow as "n1" only when
					// isWithSubNodes is set, so a save without sub nodes keeps only the default
					// values.
					targetNode.Add(this.mainNode.Save(schema, new YElement("n0")));
					if (isWithSubNodes)
					{
						foreach (var t in this.nodes.Values)
						{
							targetNode.Add(t.Save(schema, new YElement("n1")));
						}
					}

					targetNode.Add(base.Save(schema, new YElement("pb")));
					if (targetNode.HasAttributes || targetNode.HasElements)
					{
						targetNode.SetAttributeValue("v", curVersion);
					}

					break;
				default:
					throw new VersionNotFoundException(this.GetType().FullName + ": " + curVersion);
			}

			// Returns null when no attribute was written, even if child elements were added, so
			// the caller can drop the element. The version attribute is set whenever anything was
			// written, so a saved item is never returned without a version.
			return targetNode.HasAttributes ? targetNode : null;
		}

		/// <summary>
		/// Loading the compare node table item from XML
		/// </summary>
		public override bool Load(YElement node) {
			switch (node.VersionAttribute()) {
				case -1:
					FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
					return false;
				case 1:
					// Unknown attributes only produce a warning and are otherwise skipped.
					for (var attrib = node.AttribIteratorXmlKindFirst(); attrib != XmlKind.NilNone; attrib = node.AttribIteratorXmlKindNext()) {
						switch (attrib) {
							case XmlKind.v:
								continue;
							case XmlKind.t0:
								// Attributes are parsed straight into the fields, so loading
								// records no undo step and fires no change events. A value that
								// fails to parse only adds a warning, and the field may still have
								// been set to the default by the failed parse.
								if (node.AttribIteratorValue(out string kind) && Enum.TryParse(kind, out this.itemType)) {
									continue;
								}

								FileReportWriter.AddWarning(node.Name.LocalName, attrib, FileReport.WarningType.ValueIgnored);
								continue;
							case XmlKind.t1:
								if (!node.AttribIteratorValue(out string rsiv)) {
									FileReportWriter.AddWarning(node.Name.LocalName, attrib, FileReport.WarningType.ValueIgnored);
									continue;
								}

								if (!string.IsNullOrEmpty(rsiv)) {
									if (!ushort.TryParse(rsiv, out ushort value)) {
										FileReportWriter.AddWarning(node.Name.LocalName, attrib, FileReport.WarningType.ValueIgnored);
										continue;
									}

									this.rsIndex = value;
								} else {
									this.rsIndex = null;
								}

								continue;
							case XmlKind.t2:
								// If the value cannot be read, this is reported as an error but
								// loading goes on.
								if (!node.AttribIteratorValue(out this.counterName)) {
									FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
								}

								continue;
							case XmlKind.t3:
								if (node.AttribIteratorValue(out kind) && Enum.TryParse(kind, out this.columnCycleBehavior)) {
									continue;
								}

								FileReportWriter.AddWarning(node.Name.LocalName, attrib, FileReport.WarningType.ValueIgnored);
								continue;
							case XmlKind.t4:
								// The counter limits are read as ushort. A value that cannot be
								// read is ignored with a warning.
								if (node.AttribIteratorValue(out this.minValue)) {
									continue;
								}

								FileReportWriter.AddWarning(node.Name.LocalName, attrib, FileReport.WarningType.ValueIgnored);
								continue;
							case XmlKind.t5:
								if (node.AttribIteratorValue(out this.maxValue)) {
									continue;
								}

								FileReportWriter.AddWarning(node.Name.LocalName, attrib, FileReport.WarningType.ValueIgnored);
								continue;
							default:
								FileReportWriter.AddWarning(node.Name.LocalName, attrib, FileReport.WarningType.ValueIgnored);
								break;
						}
					}

					for (var element = node.ElementIteratorXmlKindFirst(out var child); element != XmlKind.NilNone; element = node.ElementIteratorXmlKindNext(child)) {
						switch (element) {
							case XmlKind.n0:
								// Any failing child element aborts the whole load with false.
								// Fields that were read earlier keep their loaded values.
								if (!this.mainNode.Load(child)) {
									return false;
								}

								break;
							case XmlKind.n1:
								// A sub node is accepted only if its "t2" attribute parses as a
								// Key16. Without it the whole load fails, because the node could
								// not be keyed by its single pattern.
								if (child.Attribute("t2") is not null && Key16.TryParse(child.Attribute("t2")?.Value, out Key16 incKeyValue)) {
									var newNode = (TableItemRefNodeColumnCycle)this.CreateNode(incKeyValue);
									if (!newNode.Load(child)) {
										return false;
									}

									// The node is stored directly, bypassing AddNode, so loading
									// records no undo step, fires no events and lets a duplicate
									// key overwrite the earlier node rather than throw.
									this.nodes[newNode.SinglePatternKey] = newNode;
								} else {
									return false;
								}

								break;
							case XmlKind.pb:
								if (!base.Load(child)) {
									return false;
								}

								break;
							default:
								FileReportWriter.AddWarning(node.Name.LocalName, child.Name.LocalName, FileReport.WarningType.ValueIgnored);
								break;
						}
					}

					break;

				default:
					FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
					return false;
			}

			return true;
		}

		#endregion
	}
}
