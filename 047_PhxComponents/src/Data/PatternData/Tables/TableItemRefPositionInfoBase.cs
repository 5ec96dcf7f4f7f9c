/*
 * Stores a pattern table item's position settings and the list of knitting range placements it
 * owns. The settings are a grading point key, several centimetre and stitch positions, per-axis
 * fixing and move flags, and a group percentage position. Each setter and each collection change
 * follows the same sequence: skip if nothing changes, record an undo task with the old and new
 * value, store the value, mark the owning table modified, and raise a change event. Process
 * replays those tasks for undo and redo through the same setters and add/remove methods. Save
 * writes dataset version 2, and Load reads versions 1 and 2.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using System.Xml.Serialization;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// TableItemRefPositionInfoBase: KnittingRangePlacementCollection etc...
/// </summary>
internal abstract class TableItemRefPositionInfoBase : TableItemRefBase, ITableItemRefPositionInfoBase
{
	/// <summary>
	/// Placements owned by this item, kept in insertion order. Each entry is attached to this item
	/// through Relocate(this) when added and detached with Relocate(null) when removed.
	/// </summary>
	private readonly List<KnittingRangePlacementData> knittingRangePlacementDatas;
	/// <summary>
	/// Only the Key part of this value is compared by the setter and written by Save, which omits
	/// it when Key is 0.
	/// </summary>
	private Key16 gradingPointKey;
	private Position<double> absolutePositionInCm;
	/// <summary>
	/// Marked XmlIgnore on its property, and neither Save nor Load touches it, so it lives only in
	/// memory and in undo tasks.
	/// </summary>
	private Position<double> absolutePositionInternalInCm;
	private Position<double> lastAbsolutePositionInCm;
	private Position<double> targetPositionInCm;
	/// <summary>
	/// Starts at Empty, the same value Save treats as "nothing to write". An item loaded without an
	/// m8 stitch attribute therefore keeps the same state it was saved from.
	/// </summary>
	private Position<int> absolutePositionInStitches = Position<int>.Empty;
	private bool isAbsolutePositionXFixedAllSizes;
	private bool isAbsolutePositionYFixedAllSizes;
	private bool isAbsolutePositionXMovedInternal;
	private bool isAbsolutePositionYMovedInternal;
	private bool isAbsolutePositionXFixedForGroupMove;
	private bool isAbsolutePositionYFixedForGroupMove;
	private Position<double> groupPositionInPercentage;
	/// <summary>
	/// Subclasses decide how a single property change is published. It is called only after the new
	/// value is stored and the parent is marked modified, so handlers read the updated state.
	/// </summary>
	protected abstract void FireTableItemChangedEvent(TableItemRefPositionInfoBaseProperties property);
	/// <summary>
	/// Backing store for the KnittingRangePlacementCollectionChanged subscribers. It is raised only
	/// through FireKnittingRangePlacementCollectionChangedEvent.
	/// </summary>
	private readonly WeakEvent knittingRangeCollectionChangedEvent = new();

	/// <summary>
	/// The parent is kept as modifyParent, the table that receives SetModified calls. It may be
	/// null, since every use goes through the null-conditional operator.
	/// </summary>
	protected TableItemRefPositionInfoBase(TableRefBase modifyParent) : base(modifyParent)
	{
		this.knittingRangePlacementDatas = new List<KnittingRangePlacementData>();
	}

	/// <summary>
	/// Raised once per placement added or removed, carrying the change type and the affected item.
	/// ClearAllKnittingRangePlacementData raises it once per removed entry, not once for the whole
	/// clear.
	/// </summary>
	public event EventHandler<EventArgs<KnittingRangePlacementCollectionChangeType, IKnittingRangePlacementData>> KnittingRangePlacementCollectionChanged
	{
		add => knittingRangeCollectionChangedEvent.Add(value);
		remove => knittingRangeCollectionChangedEvent.Remove(value);
	}

	public Key16 GradingPointKey
	{
		get => gradingPointKey;
		set
		{
			// Equality is decided by Key alone. Two keys with the same Key but otherwise different
			// content count as unchanged, so no task is recorded and no event fires.
			if (gradingPointKey.Key != value.Key)
			{
				// The old value is captured before the field is overwritten. The undo task needs
				// both values, and Process later reads OldValue for undo and NewValue for redo.
				AddTransactionTask(gradingPointKey, value, TableItemRefPositionInfoBaseProperties.GradingPointKey);
				gradingPointKey = value;
				modifyParent?.SetModified();
				FireTableItemChangedEvent(TableItemRefPositionInfoBaseProperties.GradingPointKey);
			}
		}
	}

	public Position<double> AbsolutePositionInCm
	{
		get => absolutePositionInCm;
		set
		{
			// Assigning the current value is a no-op. This stops Process and CopyTo from recording
			// duplicate tasks or raising events when nothing differs.
			if (absolutePositionInCm != value)
			{
				AddTransactionTask(absolutePositionInCm, value, TableItemRefPositionInfoBaseProperties.AbsolutePositionInCm);
				absolutePositionInCm = value;
				modifyParent?.SetModified();
				FireTableItemChangedEvent(TableItemRefPositionInfoBaseProperties.AbsolutePositionInCm);
			}
		}
	}

	[XmlIgnore]
	public Position<double> AbsolutePositionInternalInCm
	{
		get => absolutePositionInternalInCm;
		set
		{
			if (absolutePositionInternalInCm != value)
			{
				AddTransactionTask(absolutePositionInternalInCm, value, TableItemRefPositionInfoBaseProperties.AbsolutePositionInternalInCm);
				absolutePositionInternalInCm = value;
				modifyParent?.SetModified();
				FireTableItemChangedEvent(TableItemRefPositionInfoBaseProperties.AbsolutePositionInternalInCm);
			}
		}
	}

	public Position<double> LastAbsolutePositionInCm
	{
		get => lastAbsolutePositionInCm;
		set
		{
			if (lastAbsolutePositionInCm != value)
			{
				AddTransactionTask(lastAbsolutePositionInCm, value, TableItemRefPositionInfoBaseProperties.LastAbsolutePositionInCm);
				lastAbsolutePositionInCm = value;
				modifyParent?.SetModified();
				FireTableItemChangedEvent(TableItemRefPositionInfoBaseProperties.LastAbsolutePositionInCm);
			}
		}
	}

	/// <summary>
	/// Integer stitch counterpart of the centimetre positions. Load reads it only from version 2
	/// data, under the m8 attribute.
	/// </summary>
	public Position<int> AbsolutePositionInStitches
	{
		get => absolutePositionInStitches;
		set
		{
			if (absolutePositionInStitches != value)
			{
				AddTransactionTask(absolutePositionInStitches, value, TableItemRefPositionInfoBaseProperties.AbsolutePositionInStitches);
				absolutePositionInStitches = value;
				modifyParent?.SetModified();
				FireTableItemChangedEvent(TableItemRefPositionInfoBaseProperties.AbsolutePositionInStitches);
			}
		}
	}

	public Position<double> TargetPositionInCm
	{
		get => targetPositionInCm;
		set
		{
			if (targetPositionInCm != value)
			{
				AddTransactionTask(targetPositionInCm, value, TableItemRefPositionInfoBaseProperties.TargetPositionInCm);
				targetPositionInCm = value;
				modifyParent?.SetModified();
				FireTableItemChangedEvent(TableItemRefPositionInfoBaseProperties.TargetPositionInCm);
			}
		}
	}

	/// <summary>
	/// Like every flag below, it is written by Save only when true. A false flag produces no
	/// attribute and is not reset by Load.
	/// </summary>
	public bool IsAbsolutePositionXFixedAllSizes
	{
		get => isAbsolutePositionXFixedAllSizes;
		set
		{
			if (isAbsolutePositionXFixedAllSizes != value)
			{
				AddTransactionTask(isAbsolutePositionXFixedAllSizes, value, TableItemRefPositionInfoBaseProperties.IsAbsolutePositionXFixedAllSizes);
				isAbsolutePositionXFixedAllSizes = value;
				modifyParent?.SetModified();
				FireTableItemChangedEvent(TableItemRefPositionInfoBaseProperties.IsAbsolutePositionXFixedAllSizes);
			}
		}
	}

	public bool IsAbsolutePositionYFixedAllSizes
	{
		get => isAbsolutePositionYFixedAllSizes;
		set
		{
			if (isAbsolutePositionYFixedAllSizes != value)
			{
				AddTransactionTask(isAbsolutePositionYFixedAllSizes, value, TableItemRefPositionInfoBaseProperties.IsAbsolutePositionYFixedAllSizes);
				isAbsolutePositionYFixedAllSizes = value;
				modifyParent?.SetModified();
				FireTableItemChangedEvent(TableItemRefPositionInfoBaseProperties.IsAbsolutePositionYFixedAllSizes);
			}
		}
	}

	public bool IsAbsolutePositionXMovedInternal
	{
		get => isAbsolutePositionXMovedInternal;
		set
		{
			if (isAbsolutePositionXMovedInternal != value)
			{
				AddTransactionTask(isAbsolutePositionXMovedInternal, value, TableItemRefPositionInfoBaseProperties.IsAbsolutePositionXMovedInternal);
				isAbsolutePositionXMovedInternal = value;
				modifyParent?.SetModified();
				FireTableItemChangedEvent(TableItemRefPositionInfoBaseProperties.IsAbsolutePositionXMovedInternal);
			}
		}
	}

	public bool IsAbsolutePositionYMovedInternal
	{
		get => isAbsolutePositionYMovedInternal;
		set
		{
			if (isAbsolutePositionYMovedInternal != value)
			{
				AddTransactionTask(isAbsolutePositionYMovedInternal, value, TableItemRefPositionInfoBaseProperties.IsAbsolutePositionYMovedInternal);
				isAbsolutePositionYMovedInternal = value;
				modifyParent?.SetModified();
				FireTableItemChangedEvent(TableItemRefPositionInfoBaseProperties.IsAbsolutePositionYMovedInternal);
			}
		}
	}

	public bool IsAbsolutePositionXFixedForGroupMove
	{
		get => isAbsolutePositionXFixedForGroupMove;
		set
		{
			if (isAbsolutePositionXFixedForGroupMove != value)
			{
				AddTransactionTask(isAbsolutePositionXFixedForGroupMove, value, TableItemRefPositionInfoBaseProperties.IsAbsolutePositionXFixedForGroupMove);
				isAbsolutePositionXFixedForGroupMove = value;
				modifyParent?.SetModified();
				FireTableItemChangedEvent(TableItemRefPositionInfoBaseProperties.IsAbsolutePositionXFixedForGroupMove);
			}
		}
	}

	public bool IsAbsolutePositionYFixedForGroupMove
	{
		get => isAbsolutePositionYFixedForGroupMove;
		set
		{
			if (isAbsolutePositionYFixedForGroupMove != value)
			{
				AddTransactionTask(isAbsolutePositionYFixedForGroupMove, value, TableItemRefPositionInfoBaseProperties.IsAbsolutePositionYFixedForGroupMove);
				isAbsolutePositionYFixedForGroupMove = value;
				modifyParent?.SetModified();
				FireTableItemChangedEvent(TableItemRefPositionInfoBaseProperties.IsAbsolutePositionYFixedForGroupMove);
			}
		}
	}

	/// <summary>
	/// Written by Save as s1 in version 2. Version 1 data carried the same value under s0.
	/// </summary>
	public Position<double> GroupPositionInPercentage
	{
		get => groupPositionInPercentage;
		set
		{
			if (groupPositionInPercentage != value)
			{
				AddTransactionTask(groupPositionInPercentage, value, TableItemRefPositionInfoBaseProperties.GroupPositionInPercentage);
				groupPositionInPercentage = value;
				modifyParent?.SetModified();
				FireTableItemChangedEvent(TableItemRefPositionInfoBaseProperties.GroupPositionInPercentage);
			}
		}
	}

	#region ITableItemRefPositionInfoBase

	/// <summary>
	/// The explicit interface members only forward to the internal typed versions. Passing an
	/// IKnittingRangePlacementData that is not a KnittingRangePlacementData makes the casts below
	/// throw InvalidCastException.
	/// </summary>
	IKnittingRangePlacementData ITableItemRefPositionInfoBase.CreateKnittingRangePlacementData() => CreateKnittingRangePlacementData();

	/// <summary>
	/// The new placement has no owner. It becomes attached only when AddKnittingRangePlacementData
	/// relocates it to this item, which is how CopyTo and Load use it.
	/// </summary>
	internal KnittingRangePlacementData CreateKnittingRangePlacementData() => new KnittingRangePlacementData(null);

	/// <summary>
	/// Exposes the live backing list as read-only. Callers see later adds and removes, but cannot
	/// change the list except through the add and remove methods.
	/// </summary>
	IReadOnlyList<IKnittingRangePlacementData> ITableItemRefPositionInfoBase.KnittingRangePlacementCollection => this.knittingRangePlacementDatas;

	internal IReadOnlyList<KnittingRangePlacementData> KnittingRangePlacementCollection => this.knittingRangePlacementDatas;

	void ITableItemRefPositionInfoBase.AddKnittingRangePlacementData(IKnittingRangePlacementData knittingRangePlacementData) => AddKnittingRangePlacementData((KnittingRangePlacementData)knittingRangePlacementData);

	/// <summary>
	/// Order matters here. The placement is attached first, then the undo task and the table usage
	/// update (from Empty to the placement's knitting range key) are recorded, and only then is it
	/// appended, marked modified and announced. Adding the same instance twice is not guarded
	/// against and would append it twice.
	/// </summary>
	internal void AddKnittingRangePlacementData(KnittingRangePlacementData knittingRangePlacementData)
	{
		knittingRangePlacementData.Relocate(this);
		AddTransactionTask(null, knittingRangePlacementData, KnittingRangePlacementCollectionChangeType.Added);
		UpdateTableUsed(Key16.Empty, knittingRangePlacementData.KnittingRangeTableItemKey, TableKind.KnittingRangeType, this);

		knittingRangePlacementDatas.Add(knittingRangePlacementData);
		modifyParent?.SetModified();
		FireKnittingRangePlacementCollectionChangedEvent(KnittingRangePlacementCollectionChangeType.Added, knittingRangePlacementData);
	}

	/// <summary>
	/// Adds the items one by one in array order, so each one gets its own undo task, usage update
	/// and event. Cast throws InvalidCastException on the first element of a different
	/// implementation, leaving the earlier ones added.
	/// </summary>
	public void AddKnittingRangePlacementDataRange(IKnittingRangePlacementData[] knittingRangePlacementData)
	{
		foreach (KnittingRangePlacementData knittingRangePlacementItem in knittingRangePlacementData.Cast<KnittingRangePlacementData>())
			AddKnittingRangePlacementData(knittingRangePlacementItem);
	}

	bool ITableItemRefPositionInfoBase.RemoveKnittingRangePlacementData(IKnittingRangePlacementData knittingRangePlacementData)
		=> RemoveKnittingRangePlacementData((KnittingRangePlacementData)knittingRangePlacementData);

	/// <summary>
	/// Every side effect sits behind a successful List.Remove. A placement that is not in the list
	/// returns false and records no task, leaves usage unchanged and raises no event.
	/// </summary>
	internal bool RemoveKnittingRangePlacementData(KnittingRangePlacementData knittingRangePlacementData)
	{
		if (knittingRangePlacementDatas.Remove(knittingRangePlacementData))
		{
			AddTransactionTask(knittingRangePlacementData, null, KnittingRangePlacementCollectionChangeType.Removed);
			// Mirrors the add path. The usage moves from the placement's knitting range key back
			// to Empty before the placement is detached from this item.
			UpdateTableUsed(knittingRangePlacementData.KnittingRangeTableItemKey, Key16.Empty, TableKind.KnittingRangeType, this);
			knittingRangePlacementData.Relocate(null);
			modifyParent?.SetModified();
			FireKnittingRangePlacementCollectionChangedEvent(KnittingRangePlacementCollectionChangeType.Removed, knittingRangePlacementData);
			return true;
		}

		return false;
	}

	public void ClearAllKnittingRangePlacementData()
	{
		// ToList takes a snapshot first. Removing from knittingRangePlacementDatas while
		// enumerating it directly would make List's enumerator throw InvalidOperationException.
		knittingRangePlacementDatas.ToList().ForEach(a => RemoveKnittingRangePlacementData(a));
	}

	/// <summary>
	/// Copies the base data first, then this class's state, but only when the target derives from
	/// this type. Any other target gets just the base copy. Values are assigned through the
	/// target's setters, so each differing value records an undo task and raises an event on the
	/// target.
	/// </summary>
	public override void CopyTo(TableItemRefBase item, bool withKey)
	{
		base.CopyTo(item, withKey);

		if (item is TableItemRefPositionInfoBase targetItem)
		{
			targetItem.GradingPointKey = this.gradingPointKey;
			targetItem.AbsolutePositionInCm = this.absolutePositionInCm;
			targetItem.AbsolutePositionInternalInCm = this.absolutePositionInternalInCm;
			targetItem.LastAbsolutePositionInCm = this.lastAbsolutePositionInCm;
			targetItem.TargetPositionInCm = this.targetPositionInCm;
			targetItem.AbsolutePositionInStitches = this.absolutePositionInStitches;
			targetItem.IsAbsolutePositionXFixedAllSizes = this.isAbsolutePositionXFixedAllSizes;
			targetItem.IsAbsolutePositionYFixedAllSizes = this.isAbsolutePositionYFixedAllSizes;
			targetItem.IsAbsolutePositionXMovedInternal = this.isAbsolutePositionXMovedInternal;
			targetItem.IsAbsolutePositionYMovedInternal = this.isAbsolutePositionYMovedInternal;
			targetItem.IsAbsolutePositionXFixedForGroupMove = this.isAbsolutePositionXFixedForGroupMove;
			targetItem.IsAbsolutePositionYFixedForGroupMove = this.isAbsolutePositionYFixedForGroupMove;
			targetItem.GroupPositionInPercentage = this.groupPositionInPercentage;

			// The target's existing placements are removed through a snapshot, so the target ends
			// with exactly this item's placements and no leftovers from its old content.
			targetItem.KnittingRangePlacementCollection.ToList().ForEach(a => targetItem.RemoveKnittingRangePlacementData(a));
			// Each placement is deep-copied into a fresh instance owned by the target rather than
			// shared. Both items can then change their placements independently.
			foreach (var d in this.knittingRangePlacementDatas)
			{
				var targetKnittingRangePlacementData = targetItem.CreateKnittingRangePlacementData();
				d.CopyTo(targetKnittingRangePlacementData);
				targetItem.AddKnittingRangePlacementData(targetKnittingRangePlacementData);
			}
		}
	}

	#endregion

	/// <summary>
	/// Reassigns only the table that receives SetModified calls. No data is copied or moved.
	/// </summary>
	internal override void Relocate(TableRefBase tableRefBase)
	{
		this.modifyParent = tableRefBase;
	}

	private void FireKnittingRangePlacementCollectionChangedEvent(KnittingRangePlacementCollectionChangeType changeType, IKnittingRangePlacementData item)
	{
		knittingRangeCollectionChangedEvent.FireEvent(this, new EventArgs<KnittingRangePlacementCollectionChangeType, IKnittingRangePlacementData>(changeType, item));
	}

	/// <summary>
	/// Base properties are handled first. Then the task's Property value selects the handler: a
	/// TableItemRefPositionInfoBaseProperties value restores one field, and a
	/// KnittingRangePlacementCollectionChangeType value replays a list change. Undo applies
	/// OldValue and any other ProcessType applies NewValue.
	/// </summary>
	public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
	{
		base.Process(dataTaskRef, processType);

		if (dataTaskRef.Property is TableItemRefPositionInfoBaseProperties positionInfoProperty)
		{
			switch (positionInfoProperty)
			{
				case TableItemRefPositionInfoBaseProperties.GradingPointKey:
					// The cast to IDataTaskRef of the property's own type must match the type
					// passed to AddTransactionTask in the setter. A mismatch throws
					// InvalidCastException here.
					this.GradingPointKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
					break;

				case TableItemRefPositionInfoBaseProperties.AbsolutePositionInCm:
					this.AbsolutePositionInCm = processType == ProcessType.Undo ? ((IDataTaskRef<Position<double>>)dataTaskRef).OldValue : ((IDataTaskRef<Position<double>>)dataTaskRef).NewValue;
					break;

				case TableItemRefPositionInfoBaseProperties.AbsolutePositionInternalInCm:
					this.AbsolutePositionInternalInCm = processType == ProcessType.Undo ? ((IDataTaskRef<Position<double>>)dataTaskRef).OldValue : ((IDataTaskRef<Position<double>>)dataTaskRef).NewValue;
					break;

				case TableItemRefPositionInfoBaseProperties.LastAbsolutePositionInCm:
					this.LastAbsolutePositionInCm = processType == ProcessType.Undo ? ((IDataTaskRef<Position<double>>)dataTaskRef).OldValue : ((IDataTaskRef<Position<double>>)dataTaskRef).NewValue;
					break;

				case TableItemRefPositionInfoBaseProperties.TargetPositionInCm:
					this.TargetPositionInCm = processType == ProcessType.Undo ? ((IDataTaskRef<Position<double>>)dataTaskRef).OldValue : ((IDataTaskRef<Position<double>>)dataTaskRef).NewValue;
					break;

				case TableItemRefPositionInfoBaseProperties.AbsolutePositionInStitches:
					this.AbsolutePositionInStitches = processType == ProcessType.Undo ? ((IDataTaskRef<Position<int>>)dataTaskRef).OldValue : ((IDataTaskRef<Position<int>>)dataTaskRef).NewValue;
					break;

				case TableItemRefPositionInfoBaseProperties.IsAbsolutePositionXFixedAllSizes:
					this.IsAbsolutePositionXFixedAllSizes = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
					break;

				case TableItemRefPositionInfoBaseProperties.IsAbsolutePositionYFixedAllSizes:
					this.IsAbsolutePositionYFixedAllSizes = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
					break;

				case TableItemRefPositionInfoBaseProperties.IsAbsolutePositionXMovedInternal:
					this.IsAbsolutePositionXMovedInternal = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
					break;

				case TableItemRefPositionInfoBaseProperties.IsAbsolutePositionYMovedInternal:
					this.IsAbsolutePositionYMovedInternal = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
					break;

				case TableItemRefPositionInfoBaseProperties.IsAbsolutePositionXFixedForGroupMove:
					this.IsAbsolutePositionXFixedForGroupMove = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
					break;

				case TableItemRefPositionInfoBaseProperties.IsAbsolutePositionYFixedForGroupMove:
					this.IsAbsolutePositionYFixedForGroupMove = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
					break;

				case TableItemRefPositionInfoBaseProperties.GroupPositionInPercentage:
					this.GroupPositionInPercentage = processType == ProcessType.Undo ? ((IDataTaskRef<Position<double>>)dataTaskRef).OldValue : ((IDataTaskRef<Position<double>>)dataTaskRef).NewValue;
					break;

				default:
					// Reached for an enum value with no case above, for example one added to the
					// enum without a matching branch here.
					throw new ArgumentOutOfRangeException();
			}
		}

		if (dataTaskRef.Property is KnittingRangePlacementCollectionChangeType collectionChangeType)
		{
			switch (collectionChangeType)
			{
				// An Added task stores the placement as NewValue with a null OldValue. Undo
				// therefore removes that instance, and redo adds it again.
				case KnittingRangePlacementCollectionChangeType.Added:
					if (((IDataTaskRef<KnittingRangePlacementData>)dataTaskRef).NewValue is not null)
					{
						if (processType == ProcessType.Undo)
							this.RemoveKnittingRangePlacementData(((IDataTaskRef<KnittingRangePlacementData>)dataTaskRef).NewValue);
						else
							this.AddKnittingRangePlacementData(((IDataTaskRef<KnittingRangePlacementData>)dataTaskRef).NewValue);
					}
					break;

				// A Removed task stores the placement as OldValue. Undo puts it back at the end of
				// the list, not at its earlier index, and redo removes it again.
				case KnittingRangePlacementCollectionChangeType.Removed:
					if (((IDataTaskRef<KnittingRangePlacementData>)dataTaskRef).OldValue is not null)
					{
						if (processType == ProcessType.Undo)
							this.AddKnittingRangePlacementData(((IDataTaskRef<KnittingRangePlacementData>)dataTaskRef).OldValue);
						else
							this.RemoveKnittingRangePlacementData(((IDataTaskRef<KnittingRangePlacementData>)dataTaskRef).OldValue);
					}
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}

	#region Speicherung

	/// <summary>
	/// The schema's dataset187 entry selects the format. -1 means this data is not saved and the
	/// method returns null, 2 writes the current format, and any other value throws
	/// VersionNotFoundException naming this type.
	/// </summary>
	public override System.Xml.Linq.YElement Save(IStorageSchema schema, System.Xml.Linq.YElement targetNode)
	{
		var dataset = schema[StorageDataIdentifier.dataset187];
		switch (dataset)
		{
			case -1: { return null; }
			case 2:
				{
					// Default values are skipped to keep the node small. For example, a key of 0,
					// Empty positions and false flags produce no attributes at all.
					if (this.gradingPointKey.Key != 0) { targetNode.SetAttributeValue("m0", (int)this.gradingPointKey.Key); }
					if (this.absolutePositionInCm != Position<double>.Empty) { targetNode.SetAttributeValue("m1", this.absolutePositionInCm); }
					if (this.lastAbsolutePositionInCm != Position<double>.Empty) { targetNode.SetAttributeValue("m2", this.lastAbsolutePositionInCm); }
					if (this.targetPositionInCm != Position<double>.Empty) { targetNode.SetAttributeValue("m3", this.targetPositionInCm); }
					if (this.isAbsolutePositionXFixedAllSizes) { targetNode.SetAttributeValue("m4", this.isAbsolutePositionXFixedAllSizes); }
					if (this.isAbsolutePositionYFixedAllSizes) { targetNode.SetAttributeValue("m5", this.isAbsolutePositionYFixedAllSizes); }
					if (this.isAbsolutePositionXMovedInternal) { targetNode.SetAttributeValue("m6", this.isAbsolutePositionXMovedInternal); }
					if (this.isAbsolutePositionYMovedInternal) { targetNode.SetAttributeValue("m7", this.isAbsolutePositionYMovedInternal); }
					if (this.absolutePositionInStitches != Position<int>.Empty) { targetNode.SetAttributeValue("m8", this.absolutePositionInStitches); }
					if (this.isAbsolutePositionXFixedForGroupMove) { targetNode.SetAttributeValue("m9", this.isAbsolutePositionXFixedForGroupMove); }
					if (this.isAbsolutePositionYFixedForGroupMove) { targetNode.SetAttributeValue("s0", this.isAbsolutePositionYFixedForGroupMove); }
					if (this.groupPositionInPercentage != Position<double>.Empty) { targetNode.SetAttributeValue("s1", this.groupPositionInPercentage); }
					foreach (var knittingRangePlacementData in this.knittingRangePlacementDatas)
					{
						// Each placement becomes its own n0 child in list order. Load version 2
						// reads them back in that order through AddKnittingRangePlacementData.
						targetNode.Add(knittingRangePlacementData.Save(schema, new System.Xml.Linq.YElement("n0")));
					}
					// The base class data goes into a pb child element, which Load version 2 hands
					// to base.Load.
					targetNode.Add(base.Save(schema, new System.Xml.Linq.YElement("pb")));

					// The version attribute is added only when something else was written. Any
					// node with content therefore ends up with at least the v attribute, and a
					// node with none returns null below.
					if (targetNode.HasAttributes || targetNode.HasElements)
					{
						targetNode.SetAttributeValue("v", dataset);
					}
					break;
				}
			default: { throw new System.Data.VersionNotFoundException(this.GetType().FullName + ": " + dataset.ToString()); }
		}
		if (!targetNode.HasAttributes)
			return null;
		return targetNode;
	}

	/// <summary>
	/// Fields are assigned directly from attributes, so loading records no undo tasks, does not
	/// mark the parent modified and raises no property events. Placements go through
	/// AddKnittingRangePlacementData. A false return means a fatal problem in this node or a child.
	/// </summary>
	public override bool Load(System.Xml.Linq.YElement node)
	{
		switch (node.VersionAttribute())
		{
			// -1 is treated as a wrong node: the error is logged and loading stops with false.
			case -1: { FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode); return false; }
			// Version 1 layout. Here m8 and m9 are the group move flags, s0 is the group
			// percentage, the centimetre positions use m1 to m3, and there is no stitch position.
			// The children are b for base data and p for placements.
			case 1:
				{
					for (var attribKind = node.AttribIteratorXmlKindFirst(); attribKind != System.Xml.Linq.XmlKind.None; attribKind = node.AttribIteratorXmlKindNext())
					{
						switch (attribKind)
						{
							case System.Xml.Linq.XmlKind.v: { continue; }
							// A bad grading point key is reported as fatal, while a bad value for
							// any other attribute is logged and that field is left as it was.
							case System.Xml.Linq.XmlKind.m0: { if (node.AttribIteratorValue(out this.gradingPointKey)) { continue; } FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, isFatal: true); continue; }
							case System.Xml.Linq.XmlKind.m1: { string v; if (node.AttribIteratorValue(out v) && Position<double>.TryParse(v, out this.absolutePositionInCm)) { continue; } FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue); continue; }
							case System.Xml.Linq.XmlKind.m2: { string v; if (node.AttribIteratorValue(out v) && Position<double>.TryParse(v, out this.lastAbsolutePositionInCm)) { continue; } FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue); continue; }
							case System.Xml.Linq.XmlKind.m3: { string v; if (node.AttribIteratorValue(out v) && Position<double>.TryParse(v, out this.targetPositionInCm)) { continue; } FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue); continue; }
							case System.Xml.Linq.XmlKind.m4: { if (node.AttribIteratorValue(out this.isAbsolutePositionXFixedAllSizes)) { continue; } FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue); continue; }
							case System.Xml.Linq.XmlKind.m5: { if (node.AttribIteratorValue(out this.isAbsolutePositionYFixedAllSizes)) { continue; } FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue); continue; }
							case System.Xml.Linq.XmlKind.m6: { if (node.AttribIteratorValue(out this.isAbsolutePositionXMovedInternal)) { continue; } FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue); continue; }
							case System.Xml.Linq.XmlKind.m7: { if (node.AttribIteratorValue(out this.isAbsolutePositionYMovedInternal)) { continue; } FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue); continue; }
							case System.Xml.Linq.XmlKind.m8: { if (node.AttribIteratorValue(out this.isAbsolutePositionXFixedForGroupMove)) { continue; } FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue); continue; }
							case System.Xml.Linq.XmlKind.m9: { if (node.AttribIteratorValue(out this.isAbsolutePositionYFixedForGroupMove)) { continue; } FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue); continue; }
							case System.Xml.Linq.XmlKind.s0: { string v; if (node.AttribIteratorValue(out v) && Position<double>.TryParse(v, out this.groupPositionInPercentage)) { continue; } FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue); continue; }
							// Unknown attributes only produce a warning, so newer or extra
							// attributes do not stop loading.
							default: { FileReportWriter.AddWarning(node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored); continue; }
						}
					}
					foreach (var element in node.Elements())
					{
						switch (element.Name.LocalName)
						{
							case "b": { if (!base.Load(element)) { return false; } break; }
							// A placement is added only after it loads successfully. A failing
							// child ends the whole load with false, leaving any placements already
							// added in the list.
							case "p": { var knittingRangePlacementData = this.CreateKnittingRangePlacementData(); if (!knittingRangePlacementData.Load(element)) { return false; } this.AddKnittingRangePlacementData(knittingRangePlacementData); break; }
							default: { FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored); break; }
						}
					}
				}
				break;
			// Version 2 layout, the one Save writes. Here m8 is the stitch position, m9 and s0 are
			// the group move flags, and s1 is the group percentage.
			case 2:
				{
					for (var attribKind = node.AttribIteratorXmlKindFirst(); attribKind != System.Xml.Linq.XmlKind.None; attribKind = node.AttribIteratorXmlKindNext())
					{
						switch (attribKind)
						{
							case System.Xml.Linq.XmlKind.v: { continue; }
							case System.Xml.Linq.XmlKind.m0: { if (node.AttribIteratorValue(out this.gradingPointKey)) { continue; } FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, isFatal: true); continue; }
							case System.Xml.Linq.XmlKind.m1: { string v; if (node.AttribIteratorValue(out v) && Position<double>.TryParse(v, out this.absolutePositionInCm)) { continue; } FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue); continue; }
							case System.Xml.Linq.XmlKind.m2: { string v; if (node.AttribIteratorValue(out v) && Position<double>.TryParse(v, out this.lastAbsolutePositionInCm)) { continue; } FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue); continue; }
							case System.Xml.Linq.XmlKind.m3: { string v; if (node.AttribIteratorValue(out v) && Position<double>.TryParse(v, out this.targetPositionInCm)) { continue; } FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue); continue; }
							case System.Xml.Linq.XmlKind.m4: { if (node.AttribIteratorValue(out this.isAbsolutePositionXFixedAllSizes)) { continue; } FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue); continue; }
							case System.Xml.Linq.XmlKind.m5: { if (node.AttribIteratorValue(out this.isAbsolutePositionYFixedAllSizes)) { continue; } FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue); continue; }
							case System.Xml.Linq.XmlKind.m6: { if (node.AttribIteratorValue(out this.isAbsolutePositionXMovedInternal)) { continue; } FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue); continue; }
							case System.Xml.Linq.XmlKind.m7: { if (node.AttribIteratorValue(out this.isAbsolutePositionYMovedInternal)) { continue; } FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue); continue; }
							// The stitch position is read as a string and parsed with
							// Position<int>.TryParse. If parsing fails, the error is logged and
							// the field keeps its prior value.
							case System.Xml.Linq.XmlKind.m8: { string v; if (node.AttribIteratorValue(out v) && Position<int>.TryParse(v, out this.absolutePositionInStitches)) { continue; } FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue); continue; }
							case System.Xml.Linq.XmlKind.m9: { if (node.AttribIteratorValue(out this.isAbsolutePositionXFixedForGroupMove)) { continue; } FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue); continue; }
							case System.Xml.Linq.XmlKind.s0: { if (node.AttribIteratorValue(out this.isAbsolutePositionYFixedForGroupMove)) { continue; } FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue); continue; }
							case System.Xml.Linq.XmlKind.s1: { string v; if (node.AttribIteratorValue(out v) && Position<double>.TryParse(v, out this.groupPositionInPercentage)) { continue; } FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue); continue; }
							default: { FileReportWriter.AddWarning(node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored); continue; }
						}
					}
					// Children are visited through the element kind iterator, which also returns
					// the current element used in each case.
					for (var elementKind = node.ElementIteratorXmlKindFirst(out var element); elementKind != System.Xml.Linq.XmlKind.None; elementKind = node.ElementIteratorXmlKindNext(element))
					{
						switch (elementKind)
						{
							case System.Xml.Linq.XmlKind.n0: { var knittingRangePlacementData = this.CreateKnittingRangePlacementData(); if (!knittingRangePlacementData.Load(element)) { return false; } this.AddKnittingRangePlacementData(knittingRangePlacementData); break; }
							// Base data failing to load ends this load with false, the same as a
							// failing placement.
							case System.Xml.Linq.XmlKind.pb: { if (base.Load(element)) { break; } return false; }
							default: { FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored); break; }
						}
					}
				}
				break;
			// An unsupported version is logged as a fatal error, then execution reaches the final
			// return true.
			default: { FileReportWriter.AddError("TableItemBase", "VersionAttribute", FileReport.ErrorType.VersionUnsupported, isFatal: true); break; }
		}
		return true;
	}
	#endregion
}
