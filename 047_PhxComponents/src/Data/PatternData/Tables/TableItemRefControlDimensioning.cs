/*
 * Models a control-dimensioning table item: two grading-point keys, an offset, a horizontal flag
 * and an owned list of per-size dimensioning records. The scalar setters record, store, flag and
 * notify, the same way the per-size records do. Adding or removing a size record does four things:
 * it records the record object as a transaction task keyed by
 * SizeSpecificControlDimensioningChangeType, reparents it, marks the table and raises a collection
 * event. Process lets the base class handle its tasks first, then replays scalar and collection
 * tasks. Save writes non-default scalars as attributes, each size record as an n0 child and the
 * base data as a pb child, and Load reverses this through the same Add path.
 */
#pragma warning disable CS1591
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables
{
	internal class TableItemRefControlDimensioning : TableItemRefBase, ITableItemRefControlDimensioning
	{
		#region Internal Values

		private readonly WeakEvent tableItemChangedEvent = new();
		private readonly WeakEvent collectionChangedEvent = new();

		/// <summary>
		/// Owned records. Add and Relocate keep each element's parent equal to this item's parent
		/// table, and Remove sets a removed record's parent to null.
		/// </summary>
		private readonly List<SizeSpecificControlDimensioningData> sizeSpecificControlDimensioningData = new();

		private Key16 startGradingPointKey;
		private Key16 endGradingPointKey;
		private double offset;
		private bool isHorizontal;

		#endregion

		#region Constructor

		public TableItemRefControlDimensioning(TableRefBase? modifyParent)
			: base(modifyParent)
		{
		}

		#endregion

		#region Cloning

		/// <inheritdoc />
		public override ITableItemRefBase PhxCloneIntern()
		{
			// The clone starts with no parent table, so its setters mark nothing modified. The
			// size records added to it are relocated to that null parent too.
			TableItemRefControlDimensioning newObj = new(null);
			CopyTo(newObj, true);
			return newObj;
		}

		public new ITableItemRefControlDimensioning PhxClone()
		{
			return (ITableItemRefControlDimensioning)PhxCloneIntern();
		}

		#endregion

		#region Public Events

		public event EventHandler<EventArgs<TableItemRefControlDimensioningProperties>>? TableItemChanged
		{
			add => tableItemChangedEvent.Add(value);
			remove => tableItemChangedEvent.Remove(value);
		}

		public event EventHandler<EventArgs<SizeSpecificControlDimensioningChangeType, ISizeSpecificControlDimensioningData?>>?
			SizeSpecificControlDimensioningDataCollectionChanged
		{
			add => collectionChangedEvent.Add(value);
			remove => collectionChangedEvent.Remove(value);
		}

		#endregion

		#region Public Properties

		public override TableKind Kind => TableKind.ControlDimensioning;

		#endregion

		#region Public Methods

		/// <inheritdoc />
		internal override void Relocate(TableRefBase? tableRefBase)
		{
			// The base class is relocated first, then every owned record is pointed at the same
			// table, so the records' later edits are flagged there.
			base.Relocate(tableRefBase);

			foreach (var dataset in sizeSpecificControlDimensioningData)
			{
				dataset.Relocate(tableRefBase);
			}
		}

		#endregion

		#region Public Properties

		public Key16 StartGradingPointKey
		{
			get => startGradingPointKey;
			set
			{
				// Only the Key member is compared. An assignment whose Key matches keeps the
				// stored value, even if other members differ.
				if (startGradingPointKey.Key != value.Key)
				{
					AddTransactionTask(startGradingPointKey, value, 
						TableItemRefControlDimensioningProperties.StartGradingPointKey);
					startGradingPointKey = value;
					modifyParent?.SetModified();
					FireTableItemChangedEvent(TableItemRefControlDimensioningProperties.StartGradingPointKey);
				}
			}
		}

		public Key16 EndGradingPointKey
		{
			get => endGradingPointKey;
			set
			{
				if (endGradingPointKey.Key != value.Key)
				{
					AddTransactionTask(endGradingPointKey, value, TableItemRefControlDimensioningProperties.EndGradingPointKey);
					endGradingPointKey = value;
					modifyParent?.SetModified();
					FireTableItemChangedEvent(TableItemRefControlDimensioningProperties.EndGradingPointKey);
				}
			}
		}

		public double Offset
		{
			get => offset;
			set
			{
				if (!offset.Equals(value))
				{
					AddTransactionTask(offset, value, TableItemRefControlDimensioningProperties.Offset);
					offset = value;
					modifyParent?.SetModified();
					FireTableItemChangedEvent(TableItemRefControlDimensioningProperties.Offset);
				}
			}
		}
		
		public bool IsHorizontal
		{
			get => isHorizontal;
			set
			{
				if (isHorizontal != value)
				{
					AddTransactionTask(isHorizontal, value, TableItemRefControlDimensioningProperties.IsHorizontal);
					isHorizontal = value;
					modifyParent?.SetModified();
					FireTableItemChangedEvent(TableItemRefControlDimensioningProperties.IsHorizontal);
				}
			}
		}

		#endregion

		#region Size specific dimensioning

		public IReadOnlyList<ISizeSpecificControlDimensioningData> SizeSpecificControlDimensioningDataCollection
		{
			get => sizeSpecificControlDimensioningData;
		}

		/// <summary>
		/// Returns a detached record that is not in the collection. It only becomes owned, recorded
		/// and flagged once it is passed to AddSizeSpecificControlDimensioningData.
		/// </summary>
		public ISizeSpecificControlDimensioningData CreateSizeSpecificControlDimensioningData()
		{
			return new SizeSpecificControlDimensioningData(null);
		}

		public void AddSizeSpecificControlDimensioningData(ISizeSpecificControlDimensioningData value)
		{
			// Values of other ISizeSpecificControlDimensioningData implementations are ignored
			// silently. There is no duplicate check, so the same instance can be added twice.
			if (value is SizeSpecificControlDimensioningData dimensionData)
			{
				// The record is relocated before recording, so its own later edits are recorded
				// against this table.
				dimensionData.Relocate(modifyParent);
				// The task's old value is null and its new value is the record. T is inferred as
				// SizeSpecificControlDimensioningData, which matches the cast in Process's Added
				// case.
				AddTransactionTask(null, dimensionData, SizeSpecificControlDimensioningChangeType.Added);
				sizeSpecificControlDimensioningData.Add(dimensionData);
				modifyParent?.SetModified();
				FireCollectionChangedEvent(SizeSpecificControlDimensioningChangeType.Added, dimensionData);
			}
		}

		public bool RemoveSizeSpecificControlDimensioningData(ISizeSpecificControlDimensioningData value)
		{
			// List.Remove takes out only the first occurrence, so an instance added twice needs
			// two removals.
			if (value is SizeSpecificControlDimensioningData dimensionData 
				&& sizeSpecificControlDimensioningData.Remove(dimensionData))
			{
				AddTransactionTask(dimensionData, null, SizeSpecificControlDimensioningChangeType.Removed);
				// The record is detached after recording. An undo re-adds it through
				// AddSizeSpecificControlDimensioningData, which relocates it back.
				dimensionData.Relocate(null);
				modifyParent?.SetModified();

				FireCollectionChangedEvent(SizeSpecificControlDimensioningChangeType.Removed, dimensionData);
				return true;
			}

			return false;
		}

		public void ClearAllSizeSpecificControlDimensioningData()
		{
			// ToList takes a snapshot because each Remove changes the list during iteration. Each
			// removal records its own task and fires its own collection event.
			sizeSpecificControlDimensioningData
				.ToList()
				.ForEach(p => RemoveSizeSpecificControlDimensioningData(p));
		}

		#endregion

		#region ITableItemRefBase Members

		public override void CopyTo(ITableItemRefBase item, bool withKey)
		{
			// Throws InvalidCastException when the item is of another table-item type.
			CopyTo((TableItemRefControlDimensioning) item, withKey);
		}

		#endregion

		#region ITableItemRefControlDimensioning Members

		/// <summary>
		/// Copies through the target's setters. It then replaces the target's records with fresh
		/// copies made by the target's own factory and added through Add, so the two items never
		/// share a record instance.
		/// </summary>
		public void CopyTo(TableItemRefControlDimensioning target, bool withKey = false)
		{
			base.CopyTo(target, withKey);

			target.StartGradingPointKey = startGradingPointKey;
			target.EndGradingPointKey = endGradingPointKey;
			target.IsHorizontal = isHorizontal;

			target.Offset = offset;

			target.ClearAllSizeSpecificControlDimensioningData();
			foreach (var data in sizeSpecificControlDimensioningData)
			{
				var d = target.CreateSizeSpecificControlDimensioningData();
				data.CopyTo(d);
				target.AddSizeSpecificControlDimensioningData(d);
			}
		}

		#endregion

		#region UI Events

		/// <summary>
		/// Maps a base property to this class's enum by member name. Enum.Parse throws
		/// ArgumentException when that name is missing from
		/// TableItemRefControlDimensioningProperties.
		/// </summary>
		protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
		{
			FireTableItemChangedEvent((TableItemRefControlDimensioningProperties)Enum.Parse(
				typeof(TableItemRefControlDimensioningProperties), property.ToString()));
		}

		private void FireTableItemChangedEvent(TableItemRefControlDimensioningProperties property)
		{
			tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefControlDimensioningProperties>(property));
		}

		private void FireCollectionChangedEvent(SizeSpecificControlDimensioningChangeType type, ISizeSpecificControlDimensioningData? data)
		{
			collectionChangedEvent.FireEvent(this, new EventArgs<SizeSpecificControlDimensioningChangeType, ISizeSpecificControlDimensioningData?>(type, data));
		}

		#endregion

		#region IDataContractRef Members

		public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
		{
			// The base class handles its own tasks first. Tasks whose property is neither of this
			// class's enums then fall through with no effect.
			base.Process(dataTaskRef, processType);

			if (dataTaskRef.Property is TableItemRefControlDimensioningProperties property)
			{
				switch (property)
				{
					case TableItemRefControlDimensioningProperties.StartGradingPointKey:
						StartGradingPointKey = processType == ProcessType.Undo
							? ((IDataTaskRef<Key16>) dataTaskRef).OldValue
							: ((IDataTaskRef<Key16>) dataTaskRef).NewValue;
						break;

					case TableItemRefControlDimensioningProperties.EndGradingPointKey:
						EndGradingPointKey = processType == ProcessType.Undo
							? ((IDataTaskRef<Key16>) dataTaskRef).OldValue
							: ((IDataTaskRef<Key16>) dataTaskRef).NewValue;
						break;

					case TableItemRefControlDimensioningProperties.Offset:
						Offset = processType == ProcessType.Undo
							? ((IDataTaskRef<double>) dataTaskRef).OldValue
							: ((IDataTaskRef<double>) dataTaskRef).NewValue;
						break;

					case TableItemRefControlDimensioningProperties.IsHorizontal:
						IsHorizontal = processType == ProcessType.Undo
							? ((IDataTaskRef<bool>)dataTaskRef).OldValue
							: ((IDataTaskRef<bool>)dataTaskRef).NewValue;
						break;

					default:
						throw new ArgumentOutOfRangeException();
				}
			}
			else if (dataTaskRef.Property is SizeSpecificControlDimensioningChangeType changeType)
			{
				switch (changeType)
				{
					case SizeSpecificControlDimensioningChangeType.Added:
						// For an Added task, undo removes the record and redo adds it again. Those
						// calls record new tasks, flag the table and fire collection events
						// themselves.
						if (((IDataTaskRef<SizeSpecificControlDimensioningData>)dataTaskRef).NewValue is { } newValue)
						{
							if (processType == ProcessType.Undo)
							{
								RemoveSizeSpecificControlDimensioningData(newValue);
							}
							else
							{
								AddSizeSpecificControlDimensioningData(newValue);
							}
						}

						break;

					case SizeSpecificControlDimensioningChangeType.Removed:
						// For a Removed task, the mirror applies: undo re-adds the old record and
						// redo removes it again.
						if (((IDataTaskRef<SizeSpecificControlDimensioningData>)dataTaskRef).OldValue is { } oldValue)
						{
							if (processType == ProcessType.Undo)
							{
								AddSizeSpecificControlDimensioningData(oldValue);
							}
							else
							{
								RemoveSizeSpecificControlDimensioningData(oldValue);
							}
						}

						break;

					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		#endregion

		#region IPersistable Members

		public override YElement? Save(IStorageSchema schema, YElement targetNode)
		{
			// Only version 2 is written. -1 means this data is not stored, and any other version
			// throws.
			var version = schema[StorageDataIdentifier.dataset023];
			switch (version)
			{
				case 2:
				{
					// A key of 0 counts as unset and is omitted. Otherwise the key is stored as an
					// int.
					if (startGradingPointKey.Key != 0)
						targetNode.SetAttributeValue(XmlKind.t0, (int)startGradingPointKey.Key);

					if (endGradingPointKey.Key != 0)
						targetNode.SetAttributeValue(XmlKind.t1, (int)endGradingPointKey.Key);

					if (!offset.Equals(0d)) targetNode.SetAttributeValue(XmlKind.t2, offset);
					// Only true is written, so an absent attribute reads back as the field's
					// default of false.
					if (isHorizontal) targetNode.SetAttributeValue("t3", isHorizontal);

					foreach (var dataSet in sizeSpecificControlDimensioningData)
					{
						// Each record saves into a new n0 element. An all-default record's Save
						// returns null rather than an element.
						targetNode.Add(dataSet.Save(schema, new YElement(XmlKind.n0)));
					}

					// The base class's data is nested as a pb child of this element.
					targetNode.Add(base.Save(schema, new YElement(XmlKind.pb)));

					if (targetNode.HasAttributes || targetNode.HasElements)
					{
						targetNode.SetAttributeValue(XmlKind.v, version);
					}

					break;
				}

				case -1:
					return null;

				default:
					throw new VersionNotFoundException(GetType().FullName + ": " + version);
			}

			// Only attributes decide the result. For example, with all scalars at their defaults
			// but one non-empty size record, HasElements sets the version attribute, so the node
			// is returned. With no data at all, no version is written and null is returned.
			return targetNode.HasAttributes
				? targetNode
				: null;
		}

		public override bool Load(YElement node)
		{
			// -1 means the node has no usable version attribute, so it is reported as the wrong
			// node and false is returned.
			var version = node.VersionAttribute();
			switch (version)
			{
				case -1:
					FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
					return false;

				case 2:
				{
					for (var attrib = node.AttribIteratorXmlKindFirst();(int)attrib != -1;attrib = node.AttribIteratorXmlKindNext())
					{
						switch (attrib)
						{
							case XmlKind.v:
								break;

							case XmlKind.t0:
								// A bad grading key or horizontal flag is logged as an ignored
								// value, while a bad offset is logged as an error. In both cases
								// loading continues.
								if (!node.AttribIteratorValue(out startGradingPointKey))
								{
									FileReportWriter.AddWarning(node.Name.LocalName, attrib, FileReport.WarningType.ValueIgnored);
								}

								break;

							case XmlKind.t1:
								if (!node.AttribIteratorValue(out endGradingPointKey))
								{
									FileReportWriter.AddWarning(node.Name.LocalName, attrib, FileReport.WarningType.ValueIgnored);
								}

								break;

							case XmlKind.t2:
								if (!node.AttribIteratorValue(out offset))
								{
									FileReportWriter.AddError(node.Name.LocalName, attrib, FileReport.ErrorType.InvalidValue);
								}
								break;

							case XmlKind.t3:
								if (!node.AttribIteratorValue(out isHorizontal))
								{
									FileReportWriter.AddWarning(node.Name.LocalName, attrib, FileReport.WarningType.ValueIgnored);
								}
								break;

							default:
								FileReportWriter.AddWarning(node.Name.LocalName, attrib, FileReport.WarningType.ValueIgnored);
								break;
						}
					}

					// Children are loaded after the attributes. Each n0 child goes through Create,
					// Load and Add, so unlike the attributes it is relocated, recorded if a
					// transaction exists, flagged and announced. A failed child Load returns false
					// and leaves the records already added in place.
					for (var child = node.ElementIteratorXmlKindFirst(out var childNode); (int)child != -1; 
					     child = node.ElementIteratorXmlKindNext(childNode))
					{
						switch (child)
						{
							case XmlKind.n0:
							{
								var newSizeDimensions = CreateSizeSpecificControlDimensioningData();
								if (!newSizeDimensions.Load(childNode))
									return false;

								AddSizeSpecificControlDimensioningData(newSizeDimensions);
								break;
							}
							case XmlKind.pb:
								if (!base.Load(childNode))
									return false;
								break;

							default:
								FileReportWriter.AddWarning(node.Name.LocalName, child, FileReport.WarningType.ValueIgnored);
								break;
						}
					}

					break;
				}

				default:
					FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
					break;
			}

			return true;
		}

		#endregion
	}
}
