/*
 * Holds one size's control-dimensioning values (a shape-size id, a length in stitches and a length
 * in centimetres) and makes them undoable, observable and persistable. A setter that sees a real
 * change records the old and new value with the transaction manager, stores the value, marks the
 * parent table modified and raises Changed. Process replays those recorded pairs for undo or redo
 * through the same setters. Save writes only non-default values plus a version attribute, and Load
 * reads them back, reporting bad or unknown attributes while it keeps going. The parent reference
 * set in the constructor or by Relocate decides whether edits are recorded and flagged.
 */
#pragma warning disable CS1591, CA1069, CA1416
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables
{
	internal class SizeSpecificControlDimensioningData : ISizeSpecificControlDimensioningData
	{
		#region Internal Values

		/// <summary>
		/// Owning table. When null, the setters still change values and raise Changed, but they
		/// record no transaction task and mark nothing modified.
		/// </summary>
		private TableRefBase? modifyParent;

		private readonly WeakEvent changedEvent = new();
		private Guid shapeSizeId;
		private int lengthInStitches;
		private double lengthInCm;

		#endregion

		#region Constructor

		public SizeSpecificControlDimensioningData(TableRefBase? modifyParent)
		{
			this.modifyParent = modifyParent;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Assigns through the target's properties rather than its fields, so whatever the target
		/// does on a set (for this class: record, flag, notify) happens once per changed value.
		/// </summary>
		public void CopyTo(ISizeSpecificControlDimensioningData target)
		{
			target.ShapeSizeId = shapeSizeId;
			target.LengthInStitches = lengthInStitches;
			target.LengthInCm = lengthInCm;
		}

		#endregion

		#region Public Events

		public event EventHandler<EventArgs<SizeSpecificControlDimensioningDataProperties>>? Changed
		{
			add => changedEvent.Add(value);
			remove => changedEvent.Remove(value);
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Only swaps the parent reference. It records no undo task and marks neither the old table
		/// nor the new one modified.
		/// </summary>
		internal void Relocate(TableRefBase? modifyEnqueue)
		{
			modifyParent = modifyEnqueue;
		}

		#endregion

		#region Public Properties

		public Guid ShapeSizeId
		{
			get => shapeSizeId;
			set
			{
				// The change check keeps assignments of an equal value from producing undo
				// entries, modified flags or events.
				if (shapeSizeId != value)
				{
					AddTransactionTask(shapeSizeId, value, SizeSpecificControlDimensioningDataProperties.ShapeSizeId);
					shapeSizeId = value;
					modifyParent?.SetModified();
					FireChangedEvent(SizeSpecificControlDimensioningDataProperties.ShapeSizeId);
				}
			}
		}

		public int LengthInStitches
		{
			get => lengthInStitches;
			set
			{
				if (lengthInStitches != value)
				{
					AddTransactionTask(lengthInStitches, value, SizeSpecificControlDimensioningDataProperties.LengthInStitches);
					lengthInStitches = value;
					modifyParent?.SetModified();
					FireChangedEvent(SizeSpecificControlDimensioningDataProperties.LengthInStitches);
				}
			}
		}

		public double LengthInCm
		{
			get => lengthInCm;
			set
			{
				// Double.Equals is used instead of !=. NaN.Equals(NaN) is true, so assigning NaN
				// over NaN is a no-op, whereas != would count it as a change every time.
				if (!lengthInCm.Equals(value))
				{
					AddTransactionTask(lengthInCm, value, SizeSpecificControlDimensioningDataProperties.LengthInCm);
					lengthInCm = value;
					modifyParent?.SetModified();
					FireChangedEvent(SizeSpecificControlDimensioningDataProperties.LengthInCm);
				}
			}
		}

		#endregion

		#region Private Methods

		private void FireChangedEvent(SizeSpecificControlDimensioningDataProperties property)
		{
			changedEvent.FireEvent(this, new EventArgs<SizeSpecificControlDimensioningDataProperties>(property));
		}

		/// <summary>
		/// Records nothing for detached instances, such as fresh ones from
		/// CreateSizeSpecificControlDimensioningData, and nothing when no transaction manager
		/// instance exists.
		/// </summary>
		private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
		{
			if (modifyParent != null)
			{
				TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
			}
		}

		#endregion

		#region IDataContractRef Members

		/// <summary>
		/// Undo applies OldValue and any other process type applies NewValue. Assignment goes
		/// through the setters, so a replay again marks the table modified and fires Changed. Each
		/// cast must match the type the setter recorded (Guid, int, double). Tasks whose property
		/// belongs to another enum are ignored.
		/// </summary>
		public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
		{
			if (dataTaskRef.Property is SizeSpecificControlDimensioningDataProperties property)
			{
				switch (property)
				{
					case SizeSpecificControlDimensioningDataProperties.ShapeSizeId:
						ShapeSizeId = processType == ProcessType.Undo
							? ((IDataTaskRef<Guid>) dataTaskRef).OldValue
							: ((IDataTaskRef<Guid>) dataTaskRef).NewValue;
						break;

					case SizeSpecificControlDimensioningDataProperties.LengthInStitches:
						LengthInStitches = processType == ProcessType.Undo
							? ((IDataTaskRef<int>) dataTaskRef).OldValue
							: ((IDataTaskRef<int>) dataTaskRef).NewValue;
						break;

					case SizeSpecificControlDimensioningDataProperties.LengthInCm:
						LengthInCm = processType == ProcessType.Undo
							? ((IDataTaskRef<double>) dataTaskRef).OldValue
							: ((IDataTaskRef<double>) dataTaskRef).NewValue;
						break;

					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		#endregion

		#region IPersistable Members

		public YElement? Save(IStorageSchema schema, YElement targetNode)
		{
			// -1 from the schema means this data is not stored, so null is returned. Any version
			// other than 1 throws.
			var version = schema[StorageDataIdentifier.dataset222];
			switch (version)
			{
				case 1:
				{
					// Default values are omitted. For example, an empty Guid, 0 stitches and 0.0
					// cm produce no attributes at all.
					if (shapeSizeId != Guid.Empty)
					{
						targetNode.SetAttributeValue(XmlKind.t0, shapeSizeId);
					}

					if (lengthInStitches != 0)
					{
						targetNode.SetAttributeValue(XmlKind.t1, lengthInStitches);
					}

					if (!lengthInCm.Equals(0d))
					{
						targetNode.SetAttributeValue(XmlKind.t2, lengthInCm);
					}

					// The version is added only when something else was written, so an all-default
					// record yields null below.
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

			return targetNode.HasAttributes
				? targetNode
				: null;
		}

		public bool Load(YElement node)
		{
			switch (node.VersionAttribute())
			{
				case 1:
					for (var attrib = node.AttribIteratorXmlKindFirst();
					     (int)attrib != -1;
					     attrib = node.AttribIteratorXmlKindNext())
					{
						switch (attrib)
						{
							case XmlKind.v:
								break;

							case XmlKind.t0:
								// Load writes fields directly, so it records no transaction, sets
								// no modified flag and fires no event. If the text is not a valid
								// Guid, TryParse leaves shapeSizeId as Guid.Empty. The error is
								// logged and loading still returns true.
								if (!node.AttribIteratorValue(out string text) || !Guid.TryParse(text, out shapeSizeId))
								{
									FileReportWriter.AddError(node.Name.LocalName, attrib, FileReport.ErrorType.InvalidValue);
								}

								break;

							case XmlKind.t1:
								if (!node.AttribIteratorValue(out lengthInStitches))
								{
									FileReportWriter.AddError(node.Name.LocalName, attrib, FileReport.ErrorType.InvalidValue);
								}

								break;

							case XmlKind.t2:
								if (!node.AttribIteratorValue(out lengthInCm))
								{
									FileReportWriter.AddError(node.Name.LocalName, attrib, FileReport.ErrorType.InvalidValue);
								}

								break;

							default:
								FileReportWriter.AddWarning(node.Name.LocalName, attrib, FileReport.WarningType.ValueIgnored);
								break;
						}
					}

					break;

				default:
					// An unsupported version returns false without touching any field.
					FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
					return false;
			}

			return true;
		}

		#endregion
	}
}
