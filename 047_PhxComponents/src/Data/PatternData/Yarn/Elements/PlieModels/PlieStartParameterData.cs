/*
 * Holds three start values for one plie: an integer index, a start angle and a center distance.
 * Each setter records an undo/redo task when a transaction is open, marks the owning YarnPlieData
 * as modified and raises Changed; the angle and distance setters also invalidate the parent's
 * thumbnail. Process replays a recorded task through those same setters. Save writes the values as
 * attributes a0 to a2 plus "v" under storage mode 1. Load writes parsed attributes straight into
 * the fields, so a load records no task and raises no event.
 */
using System;
using System.Data;
using System.Xml.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Yarn.Elements.PlieModels
{
	public class PlieStartParameterData
		: IPlieStartParameterData
	{
		#region Events

		public event EventHandler<EventArgs<PlieStartParameterDataProperties>>? Changed
		{
			add { changedEvent.Add(value); }
			remove { changedEvent.Remove(value); }
		}

		private readonly WeakEvent changedEvent = new WeakEvent();

		#endregion

		#region Creation, Cloning

		/// <summary>
		/// The parent passed here is the only target of the SetModified and InvalidThumbnail calls
		/// that the setters make.
		/// </summary>
		public PlieStartParameterData(YarnPlieData parent)
		{
			this.modifyParent = parent;
		}

		/// <summary>
		/// With no parent, the setters still record tasks and fire Changed, but the modified and
		/// thumbnail notifications do nothing; both clone methods use this constructor.
		/// </summary>
		public PlieStartParameterData()
		{
		}

		/// <summary>
		/// Redirects later modified and thumbnail notifications to another parent; the field is not
		/// readonly so that this can change it.
		/// </summary>
		internal virtual void Relocate(YarnPlieData newModifyParent)
		{
			this.modifyParent = newModifyParent;
		}

		/// <summary>
		/// The target must be a PlieStartParameterData, otherwise the cast throws
		/// InvalidCastException.
		/// </summary>
		void IPlieStartParameterData.CopyTo(IPlieStartParameterData target)
		{
			CopyTo((PlieStartParameterData)target);
		}

		/// <summary>
		/// Copies through the target's public setters, so the target records its own tasks,
		/// notifies its own parent and fires events, but only for values that differ. The parent
		/// link itself is not copied.
		/// </summary>
		internal void CopyTo(PlieStartParameterData target)
		{
			target.Index = this.index;
			target.StartAngle = this.startAngle;
			target.CenterDistance = this.centerDistance;
		}

		IPlieStartParameterData IPhxCloneable<IPlieStartParameterData>.PhxClone()
		{
			// A fresh instance starts at 0, 0 and 0, so only non-zero values pass the setters'
			// change check and produce tasks or events on the clone.
			PlieStartParameterData result = new PlieStartParameterData();
			CopyTo(result);
			return result;
		}

		public PlieStartParameterData PhxClone()
		{
			PlieStartParameterData result = new PlieStartParameterData();
			CopyTo(result);
			return result;
		}

		#endregion

		#region Event fire

		private void FireChangedEvent(PlieStartParameterDataProperties property)
		{
			changedEvent.FireEvent(this, new EventArgs<PlieStartParameterDataProperties>(property));
		}

		#endregion

		#region Task Processing

		public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
		{
			// A task whose Property belongs to another enum type is ignored without error; an
			// unlisted member of this enum throws.
			if (dataTaskRef.Property is not PlieStartParameterDataProperties property)
				return;

			switch (property)
			{
				case PlieStartParameterDataProperties.Index:
					// Undo takes OldValue and any other process type takes NewValue. The cast must
					// match the stored type, which is int for Index and float for the other two.
					this.Index = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
					break;
				case PlieStartParameterDataProperties.StartAngle:
					this.StartAngle = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
					break;
				case PlieStartParameterDataProperties.CenterDistance:
					this.CenterDistance = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
		{
			// With no transaction manager instance, or no open transaction, nothing is recorded,
			// but the setter still applies the change.
			TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen<T>(this, oldValue, newValue, property);
		}
		#endregion

		#region File IO

		public YElement? Save(IStorageSchema schema, YElement targetNode)
		{
			// A mode of -1 means this dataset is not stored: the node is left untouched and the
			// method returns null.
			int storageMode = schema[StorageDataIdentifier.dataset352];
			if (storageMode == -1)
				return null;

			switch (storageMode)
			{
				case 1:
					targetNode.SetAttributeValue("a0", this.index);
					targetNode.SetAttributeValue("a1", (double)this.startAngle);
					targetNode.SetAttributeValue("a2", (double)this.centerDistance);
					// The three attributes have just been set, so in mode 1 this check always
					// passes and "v" is always written.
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
			// A missing version (-1) is a wrong-node error and returns false. An unsupported
			// version is also reported, but returns true with the fields unchanged.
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
								// If reading the value fails, evaluation stops and the field keeps
								// its value. If parsing fails, int.TryParse has already written 0
								// into the field.
								if (!node.AttribIteratorValue(out string? valueIndex) || !int.TryParse(valueIndex, out this.index))
									FileReportWriter.AddError(node.Name.LocalName, xmlId, FileReport.ErrorType.InvalidValue, false);
								break;
							case XmlKind.a1:
								// Uses the invariant culture and allows only sign, decimal point
								// and exponent. For example, "-1.5E2" gives -150, while "1,5" or a
								// value with spaces fails and leaves the field at 0.
								if (!node.AttribIteratorValue(out string? valueStartAngle) || !float.TryParse(valueStartAngle, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowExponent, System.Globalization.NumberFormatInfo.InvariantInfo, out this.startAngle))
									FileReportWriter.AddError(node.Name.LocalName, xmlId, FileReport.ErrorType.InvalidValue, false);
								break;
							case XmlKind.a2:
								if (!node.AttribIteratorValue(out string? valueCenterDistance) || !float.TryParse(valueCenterDistance, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowExponent, System.Globalization.NumberFormatInfo.InvariantInfo, out this.centerDistance))
									FileReportWriter.AddError(node.Name.LocalName, xmlId, FileReport.ErrorType.InvalidValue, false);
								break;
							default:
								FileReportWriter.AddWarning(node.Name.LocalName, xmlId, FileReport.WarningType.ValueIgnored);
								break;
						}
						xmlId = node.AttribIteratorXmlKindNext();
					}
					// Child elements carry no data for this type; each one other than Version is
					// reported as ignored.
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


			return true;
		}

		#endregion

		#region data member update

		public int Index
		{
			get { return index; }
			set
			{
				// The task is added while the field still holds the old value, so the recorded
				// pair is (old, new).
				if (index != value)
				{
					AddTransactionTask(index, value, PlieStartParameterDataProperties.Index);
					index = value;
					SetModified();
					FireChangedEvent(PlieStartParameterDataProperties.Index);
				}
			}
		}

		public float StartAngle
		{
			get { return startAngle; }
			set
			{
				// float.Equals treats NaN as equal to NaN, so assigning NaN twice fires nothing;
				// the != operator would see NaN as a change each time.
				if (!startAngle.Equals(value))
				{
					AddTransactionTask(startAngle, value, PlieStartParameterDataProperties.StartAngle);
					startAngle = value;
					SetModified();
					FireChangedEvent(PlieStartParameterDataProperties.StartAngle);
					// Only angle and distance changes invalidate the thumbnail; an Index change
					// does not.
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
					AddTransactionTask(centerDistance, value, PlieStartParameterDataProperties.CenterDistance);
					centerDistance = value;
					SetModified();
					FireChangedEvent(PlieStartParameterDataProperties.CenterDistance);
					InvalidThumbnail();
				}
			}
		}

		#endregion

		#region data member

		private int index;
		private float startAngle;
		private float centerDistance;

		#endregion


		#region helpers

		private YarnPlieData? modifyParent;
		private void SetModified()
		{
			modifyParent?.SetModified();
		}

		private void InvalidThumbnail()
		{
			modifyParent?.InvalidThumbnail();
		}

		#endregion
		
	}
}
