/*
 * Stores the settings of a rope plie model: fibre thickness, center distance, radius, fibre
 * rotation count, number of lines and an inverted-rotation flag. Each setter applies a changed
 * value, records an undo/redo task when a transaction is open, marks the parent YarnPlieData
 * modified, raises Changed and invalidates the parent's thumbnail. Process replays a recorded task
 * through the same setters. Save writes attributes a0 to a5 plus "v" under storage mode 1. Load
 * and InitDefaults write the fields directly and skip all of that bookkeeping.
 */
using System;
using System.Data;
using System.Globalization;
using System.Xml.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Yarn.Elements.PlieModels
{
	public class YarnPlieModelRopeData
		: IYarnPlieModelRopeData
	{
		#region Events

		public event EventHandler<EventArgs<YarnPlieModelRopeDataProperties>>? Changed
		{
			add { changedEvent.Add(value); }
			remove { changedEvent.Remove(value); }
		}

		private readonly WeakEvent changedEvent = new WeakEvent();

		#endregion

		#region Creation, Cloning

		/// <summary>
		/// The parent is fixed here, because the field is readonly and nothing else sets it.
		/// Instances made by the parameterless constructor never notify a parent.
		/// </summary>
		public YarnPlieModelRopeData(YarnPlieData parent)
		{
			this.parent = parent;
		}

		/// <summary>
		/// All fields stay at zero or false until InitDefaults, CopyTo or Load fills them.
		/// </summary>
		public YarnPlieModelRopeData()
		{
		}

		/// <summary>
		/// Assigns the fields directly, bypassing the setters. So no task is recorded, no event
		/// fires and the parent is not marked modified. After this call, NumberOfLines is 10,
		/// FibreRotationPerTotalTexture is 12, FibreThickness is 1.0 and Radius is 0.75.
		/// </summary>
		public void InitDefaults()
		{
			this.fibreRotationPerTotalTexture = 12;
			this.numberOfLines = 10;
			this.fibreThickness = 1.0f;
			this.radius = 0.75f;
			this.centerDistance = 0.0f;
			this.invertRotationDirection = false;
		}

		/// <summary>
		/// Throws InvalidCastException when the target is not a YarnPlieModelRopeData.
		/// </summary>
		void IYarnPlieModelRopeData.CopyTo(IYarnPlieModelRopeData target)
		{
			CopyTo((YarnPlieModelRopeData)target);
		}

		/// <summary>
		/// Goes through the target's setters in this order, so the target's Changed handlers see
		/// the values arrive one at a time. A handler fired for FibreThickness still sees the
		/// target's old Radius. Only differing values trigger tasks and events.
		/// </summary>
		internal void CopyTo(YarnPlieModelRopeData target)
		{
			target.FibreThickness = this.fibreThickness;
			target.CenterDistance = this.centerDistance;
			target.Radius = this.radius;
			target.FibreRotationPerTotalTexture = this.fibreRotationPerTotalTexture;
			target.NumberOfLines = this.numberOfLines;
			target.InvertRotationDirection = this.invertRotationDirection;
		}

		IYarnPlieModelRopeData IPhxCloneable<IYarnPlieModelRopeData>.PhxClone()
		{
			// The clone starts at all zeros, so copying a default-initialised source raises five
			// events on it; the sixth value, a false InvertRotationDirection, already matches.
			YarnPlieModelRopeData result = new YarnPlieModelRopeData();
			CopyTo(result);
			return result;
		}

		public YarnPlieModelRopeData PhxClone()
		{
			YarnPlieModelRopeData result = new YarnPlieModelRopeData();
			CopyTo(result);
			return result;
		}

		#endregion

		#region Event fire

		private void FireChangedEvent(YarnPlieModelRopeDataProperties property)
		{
			changedEvent.FireEvent(this, new EventArgs<YarnPlieModelRopeDataProperties>(property));
		}

		#endregion

		#region Task Processing

		public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
		{
			// Tasks tagged with another property enum are skipped, so one dispatcher can pass any
			// task here. An unknown member of this enum throws.
			if (dataTaskRef.Property is not YarnPlieModelRopeDataProperties property)
				return;

			switch (property)
			{
				case YarnPlieModelRopeDataProperties.FibreThickness:
					this.FibreThickness = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
					break;
				case YarnPlieModelRopeDataProperties.CenterDistance:
					this.CenterDistance = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
					break;
				case YarnPlieModelRopeDataProperties.Radius:
					this.Radius = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
					break;
				case YarnPlieModelRopeDataProperties.FibreRotationPerTotalTexture:
					this.FibreRotationPerTotalTexture = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
					break;
				case YarnPlieModelRopeDataProperties.NumberOfLines:
					// The stored task type must be ushort to match the property, and a different
					// generic type makes this cast throw. The bool case below likewise needs bool.
					this.NumberOfLines = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
					break;
				case YarnPlieModelRopeDataProperties.InvertRotationDirection:
					this.InvertRotationDirection = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
		{
			// Adds the change to the undo history only while a transaction is open; otherwise the
			// change stays in place with no history entry.
			TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen<T>(this, oldValue, newValue, property);
		}

		#endregion

		#region File IO

		public YElement? Save(IStorageSchema schema, YElement targetNode)
		{
			// -1 means this dataset is not written; the method returns null and leaves the node
			// untouched.
			int storageMode = schema[StorageDataIdentifier.dataset353];
			if (storageMode == -1)
				return null;

			switch (storageMode)
			{
				case 1:
					// The floats are widened to double before writing. Load parses them back as
					// float with the invariant culture.
					targetNode.SetAttributeValue("a0", (double)this.fibreThickness);
					targetNode.SetAttributeValue("a1", (double)this.centerDistance);
					targetNode.SetAttributeValue("a2", (double)this.radius);
					targetNode.SetAttributeValue("a3", this.fibreRotationPerTotalTexture);
					// NumberOfLines is written as an int, and Load parses it back as a ushort. A
					// value above 65535 in the file would therefore fail to load.
					targetNode.SetAttributeValue("a4", (int)this.numberOfLines);
					targetNode.SetAttributeValue("a5", this.invertRotationDirection);
					if (targetNode.HasAttributes || targetNode.HasElements)
						targetNode.SetAttributeValue("v", storageMode);
					break;
				default:
					throw new VersionNotFoundException(this.GetType().FullName + ": " + storageMode.ToString());
			}

			return targetNode.HasAttributes ? targetNode : null;
		}

		public bool Load(YElement node)
		{
			// Version -1 returns false after a wrong-node error. Any version other than 1 is
			// reported but still returns true, leaving all six fields as they were.
			switch (node.VersionAttribute())
			{
				case -1:
					FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
					return false;
				case 1:
					var xmlId = node.AttribIteratorXmlKindFirst();
					while (xmlId != XmlKind.Unknown)
					{
						switch (xmlId)
						{
							case XmlKind.Version:
								break;
							case XmlKind.a0:
								// If the attribute value cannot be read, the field is left as it
								// was. If it cannot be parsed, TryParse has already set the field
								// to 0 before the error is logged.
								if (!node.AttribIteratorValue(out string? valueFibreThickness) || !float.TryParse(valueFibreThickness, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowExponent, System.Globalization.NumberFormatInfo.InvariantInfo, out this.fibreThickness))
									FileReportWriter.AddError(node.Name.LocalName, xmlId, FileReport.ErrorType.InvalidValue, false);
								break;
							case XmlKind.a1:
								if (!node.AttribIteratorValue(out string? valueCenterDistance) || !float.TryParse(valueCenterDistance, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowExponent, System.Globalization.NumberFormatInfo.InvariantInfo, out this.centerDistance))
									FileReportWriter.AddError(node.Name.LocalName, xmlId, FileReport.ErrorType.InvalidValue, false);
								break;
							case XmlKind.a2:
								if (!node.AttribIteratorValue(out string? valueRadius) || !float.TryParse(valueRadius, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowExponent, System.Globalization.NumberFormatInfo.InvariantInfo, out this.radius))
									FileReportWriter.AddError(node.Name.LocalName, xmlId, FileReport.ErrorType.InvalidValue, false);
								break;
							case XmlKind.a3:
								// This uses the default integer style with the current culture,
								// unlike the float attributes, which are parsed with the invariant
								// culture.
								if (!node.AttribIteratorValue(out string? valueFibreRotationPerTotalTexture) || !int.TryParse(valueFibreRotationPerTotalTexture, out this.fibreRotationPerTotalTexture))
									FileReportWriter.AddError(node.Name.LocalName, xmlId, FileReport.ErrorType.InvalidValue, false);
								break;
							case XmlKind.a4:
								// ushort.TryParse rejects negative or oversized text. For example,
								// "-1" or "70000" fails, and the field becomes 0.
								if (!node.AttribIteratorValue(out string? valueNumberOfLines) || !ushort.TryParse(valueNumberOfLines, out this.numberOfLines))
									FileReportWriter.AddError(node.Name.LocalName, xmlId, FileReport.ErrorType.InvalidValue, false);
								break;
							case XmlKind.a5:
								// bool.TryParse ignores case and surrounding whitespace, so "True"
								// and " false " both parse. A value such as "1" fails and sets the
								// field to false.
								if (!node.AttribIteratorValue(out string? valueInvertRotationDirection) || !bool.TryParse(valueInvertRotationDirection, out this.invertRotationDirection))
									FileReportWriter.AddError(node.Name.LocalName, xmlId, FileReport.ErrorType.InvalidValue, false);
								break;
							default:
								FileReportWriter.AddWarning(node.Name.LocalName, xmlId, FileReport.WarningType.ValueIgnored);
								break;
						}
						xmlId = node.AttribIteratorXmlKindNext();
					}
					// Child elements are not read; each one other than Version is only reported as
					// ignored.
					XmlKind xmlId1 = node.ElementIteratorXmlKindFirst(out YElement? z);
					while (xmlId1 != XmlKind.Unknown)
					{
						switch (xmlId1)
						{
							case XmlKind.Version:
								break;
							default:
								FileReportWriter.AddWarning(node.Name.LocalName, xmlId1, FileReport.WarningType.ValueIgnored);
								break;
						}
						xmlId1 = node.ElementIteratorXmlKindNext(z);
					}
					break;
				default:
					FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
					break;
			}


			// True means only that the node version was recognised or reported. Attribute-level
			// errors go to FileReportWriter and do not change the result.
			return true;
		}

		#endregion

		#region data member

		public float FibreThickness
		{
			get { return fibreThickness; }
			set
			{
				// The change check stops a no-op assignment from adding a task, firing an event or
				// marking the parent modified. With Equals, NaN compares equal to NaN.
				if (!fibreThickness.Equals(value))
				{
					// The task is recorded before the field is overwritten, so the old value is
					// still available to store.
					AddTransactionTask(fibreThickness, value, YarnPlieModelRopeDataProperties.FibreThickness);
					fibreThickness = value;
					SetModified();
					FireChangedEvent(YarnPlieModelRopeDataProperties.FibreThickness);
					InvalidThumbnail();
				}
			}
		}

		public float CenterDistance
		{
			get { return centerDistance; }
			set
			{
				if (!centerDistance.Equals(value))
				{
					AddTransactionTask(centerDistance, value, YarnPlieModelRopeDataProperties.CenterDistance);
					centerDistance = value;
					SetModified();
					FireChangedEvent(YarnPlieModelRopeDataProperties.CenterDistance);
					InvalidThumbnail();
				}
			}
		}

		public float Radius
		{
			get { return radius; }
			set
			{
				if (!radius.Equals(value))
				{
					AddTransactionTask(radius, value, YarnPlieModelRopeDataProperties.Radius);
					radius = value;
					SetModified();
					FireChangedEvent(YarnPlieModelRopeDataProperties.Radius);
					InvalidThumbnail();
				}
			}
		}

		public int FibreRotationPerTotalTexture
		{
			get { return fibreRotationPerTotalTexture; }
			set
			{
				if (fibreRotationPerTotalTexture != value)
				{
					AddTransactionTask(fibreRotationPerTotalTexture, value, YarnPlieModelRopeDataProperties.FibreRotationPerTotalTexture);
					fibreRotationPerTotalTexture = value;
					SetModified();
					FireChangedEvent(YarnPlieModelRopeDataProperties.FibreRotationPerTotalTexture);
					InvalidThumbnail();
				}
			}
		}

		public ushort NumberOfLines
		{
			get { return numberOfLines; }
			set
			{
				if (numberOfLines != value)
				{
					// The old and new values are captured as ushort, and Process casts the task
					// back to IDataTaskRef<ushort> for replay.
					AddTransactionTask(numberOfLines, value, YarnPlieModelRopeDataProperties.NumberOfLines);
					numberOfLines = value;
					SetModified();
					FireChangedEvent(YarnPlieModelRopeDataProperties.NumberOfLines);
					InvalidThumbnail();
				}
			}
		}

		public bool InvertRotationDirection
		{
			get { return invertRotationDirection; }
			set
			{
				if (invertRotationDirection != value)
				{
					AddTransactionTask(invertRotationDirection, value, YarnPlieModelRopeDataProperties.InvertRotationDirection);
					invertRotationDirection = value;
					SetModified();
					FireChangedEvent(YarnPlieModelRopeDataProperties.InvertRotationDirection);
					// Unlike in PlieStartParameterData, every property here, the integer and bool
					// ones included, invalidates the thumbnail.
					InvalidThumbnail();
				}
			}
		}

		private float fibreThickness;
		private float centerDistance;
		private float radius;
		private int fibreRotationPerTotalTexture;
		private ushort numberOfLines;
		private bool invertRotationDirection;

		#endregion

		#region helpers

		/// <summary>
		/// Null when the parameterless constructor was used, in which case SetModified and
		/// InvalidThumbnail do nothing.
		/// </summary>
		private readonly YarnPlieData? parent;

		private void SetModified()
		{
			parent?.SetModified();
		}

		private void InvalidThumbnail()
		{
			parent?.InvalidThumbnail();
		}

		#endregion

	}
}
