/*
 * Holds one yarn carrier's set of nullable correction values and an optional speed, all owned by
 * the table item node it is attached to. Each property setter follows the same chain: it records
 * the old and new values as a transaction task, assigns the field, marks the owning table item
 * modified, raises Changed, and publishes a TableItemModifyMessage while the shared IoStatus flag
 * allows it. Process replays recorded tasks through those same setters for undo or redo. Save and
 * Load move the fields to and from version 1 attributes, and Load writes the fields directly, so
 * nothing is recorded, raised or published.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>Describes a dataset363.</summary>
	internal class YcliYarnCarrierValue
		: IYcliYarnCarrierValue, IDataContractRef, IDataContract
	{
		/// <summary>
		/// Leaves the node null and the carrier number 0, so Name returns "Ycli ?" and setters skip
		/// SetModified until Relocate or Load fills them in.
		/// </summary>
		public YcliYarnCarrierValue()
		{
		}

		/// <summary>
		/// The node receives SetModified and appears in modify messages; the carrier number feeds
		/// Name and is written to "t0" by Save.
		/// </summary>
		public YcliYarnCarrierValue(TableItemRefNodeYcli tableItemNodeYcli, byte yarnCarrierNumber)
		{
			this.tableItemNodeYcli = tableItemNodeYcli;
			this.yarnCarrierNumber = yarnCarrierNumber;
		}

		#region Events

		/// <summary>
		/// Subscriptions are kept in changedEvent; each notification carries the one property that
		/// changed.
		/// </summary>
		public event EventHandler<EventArgs<YcliYarnCarrierValueProperties>> Changed
		{
			add { this.changedEvent.Add(value); }
			remove { this.changedEvent.Remove(value); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Copies the nine value properties through the target's setters, so the target still
		/// records transaction tasks, marks itself modified and raises Changed. The carrier number
		/// and the owning node are not copied.
		/// </summary>
		public void CopyTo(IYcliYarnCarrierValue target)
		{
			// This static flag is read by every setter in this class, so clearing it suppresses
			// one TableItemModifyMessage per property during the copy.
			IoStatus.IsSendModificationToOutOfDate = false;
			target.CorrectionValueHorizontalLeft = this.correctionValueHorizontalLeft;
			target.CorrectionValueHorizontalRight = this.correctionValueHorizontalRight;
			target.CorrectionValueVertical = this.correctionValueVertical;
			target.CorrectionValueVerticalLayingStart = this.correctionValueVerticalLayingStart;
			target.CorrectionValueVerticalLayingEnd = this.correctionValueVerticalLayingEnd;
			target.CorrectionSwing = this.correctionSwing;
			target.CorrectionSwingLayingStart = this.correctionSwingLayingStart;
			target.CorrectionSwingLayingEnd = this.correctionSwingLayingEnd;
			target.AutarcicSpeed = this.autarcicSpeed;
			// Sets the flag to true once the copy is done, whatever its value was before the call.
			IoStatus.IsSendModificationToOutOfDate = true;
		}

		#endregion

		#region IYcliYarnCarrierValue Impl

		/// <summary>
		/// Read-only here; only the constructor and Load assign it.
		/// </summary>
		public byte YarnCarrierNumber => this.yarnCarrierNumber;

		/// <summary>
		/// Turns the carrier number into a label. For example, 5 gives carrier (5+3)/4 = 2 with 5 %
		/// 4 = 1 → "2A". 4 gives (4+3)/4 = 1 with remainder 0 → "1D". 255 gives "64C".
		/// </summary>
		public string Name
		{
			get
			{
				// Both links are null-conditional, so a detached value or an empty node yields
				// null, which shows as "?".
				var ycliIndex = this.tableItemNodeYcli?.TableItemYcli?.YcliIndex;
				// Adding 3 before dividing rounds up, so numbers 1–4 map to carrier 1, 5–8 to
				// carrier 2, and so on.
				var carrier = (ushort)((this.yarnCarrierNumber + 3) / 4);
				var letter = (this.yarnCarrierNumber % 4) switch
				{
					1 => 'A',
					2 => 'B',
					3 => 'C',
					0 => 'D',
					_ => '?',
				};

				// Zero is the only number not shown as carrier plus letter; it names the Ycli
				// table itself.
				return (this.yarnCarrierNumber == 0) ? "Ycli " + (ycliIndex.HasValue ? ycliIndex.ToString() : "?") : carrier.ToString() + letter;
			}
		}

		/// <summary>
		/// The same pattern holds in all nine setters below. Assigning an equal value, including
		/// null to null, does nothing: no transaction task, no event and no message.
		/// </summary>
		public short? CorrectionValueHorizontalLeft
		{
			get => this.correctionValueHorizontalLeft;
			set
			{
				if (this.correctionValueHorizontalLeft != value)
				{
					// Runs before the assignment because it needs the field's current value as the
					// old value for undo.
					this.AddTransactionTask(this.correctionValueHorizontalLeft, value, YcliYarnCarrierValueProperties.CorrectionValueHorizontalLeft);

					this.correctionValueHorizontalLeft = value;
					// Skipped when the value is detached or the node has no table item.
					this.tableItemNodeYcli?.TableItemYcli?.SetModified();
					this.FireChangedEvent(YcliYarnCarrierValueProperties.CorrectionValueHorizontalLeft);

					// When IoStatus.IsSendModificationToOutOfDate is false, the setter still marks
					// the item modified and raises Changed.
					if (IoStatus.IsSendModificationToOutOfDate)
						EventAggregator.MultiPublish(new TableItemModifyMessage(this.tableItemNodeYcli));
				}
			}
		}

		public short? CorrectionValueHorizontalRight
		{
			get => this.correctionValueHorizontalRight;
			set
			{
				if (this.correctionValueHorizontalRight != value)
				{
					this.AddTransactionTask(this.correctionValueHorizontalRight, value, YcliYarnCarrierValueProperties.CorrectionValueHorizontalRight);

					this.correctionValueHorizontalRight = value;
					this.tableItemNodeYcli?.TableItemYcli?.SetModified();
					this.FireChangedEvent(YcliYarnCarrierValueProperties.CorrectionValueHorizontalRight);

					if (IoStatus.IsSendModificationToOutOfDate)
						EventAggregator.MultiPublish(new TableItemModifyMessage(this.tableItemNodeYcli));
				}
			}
		}

		public short? CorrectionValueVertical
		{
			get => this.correctionValueVertical;
			set
			{
				if (this.correctionValueVertical != value)
				{
					this.AddTransactionTask(this.correctionValueVertical, value, YcliYarnCarrierValueProperties.CorrectionValueVertical);

					this.correctionValueVertical = value;
					this.tableItemNodeYcli?.TableItemYcli?.SetModified();
					this.FireChangedEvent(YcliYarnCarrierValueProperties.CorrectionValueVertical);

					if (IoStatus.IsSendModificationToOutOfDate)
						EventAggregator.MultiPublish(new TableItemModifyMessage(this.tableItemNodeYcli));
				}
			}
		}

		public short? CorrectionValueVerticalLayingStart
		{
			get => this.correctionValueVerticalLayingStart;
			set
			{
				if (this.correctionValueVerticalLayingStart != value)
				{
					this.AddTransactionTask(this.correctionValueVerticalLayingStart, value, YcliYarnCarrierValueProperties.CorrectionValueVerticalLayingStart);

					this.correctionValueVerticalLayingStart = value;
					this.tableItemNodeYcli?.TableItemYcli?.SetModified();
					this.FireChangedEvent(YcliYarnCarrierValueProperties.CorrectionValueVerticalLayingStart);

					if (IoStatus.IsSendModificationToOutOfDate)
						EventAggregator.MultiPublish(new TableItemModifyMessage(this.tableItemNodeYcli));
				}
			}
		}

		public short? CorrectionValueVerticalLayingEnd
		{
			get => this.correctionValueVerticalLayingEnd;
			set
			{
				if (this.correctionValueVerticalLayingEnd != value)
				{
					this.AddTransactionTask(this.correctionValueVerticalLayingEnd, value, YcliYarnCarrierValueProperties.CorrectionValueVerticalLayingEnd);

					this.correctionValueVerticalLayingEnd = value;
					this.tableItemNodeYcli?.TableItemYcli?.SetModified();
					this.FireChangedEvent(YcliYarnCarrierValueProperties.CorrectionValueVerticalLayingEnd);

					if (IoStatus.IsSendModificationToOutOfDate)
						EventAggregator.MultiPublish(new TableItemModifyMessage(this.tableItemNodeYcli));
				}
			}
		}

		public short? CorrectionSwing
		{
			get => this.correctionSwing;
			set
			{
				if (this.correctionSwing != value)
				{
					this.AddTransactionTask(this.correctionSwing, value, YcliYarnCarrierValueProperties.CorrectionSwing);

					this.correctionSwing = value;
					this.tableItemNodeYcli?.TableItemYcli?.SetModified();
					this.FireChangedEvent(YcliYarnCarrierValueProperties.CorrectionSwing);

					if (IoStatus.IsSendModificationToOutOfDate)
						EventAggregator.MultiPublish(new TableItemModifyMessage(this.tableItemNodeYcli));
				}
			}
		}

		public short? CorrectionSwingLayingStart
		{
			get => this.correctionSwingLayingStart;
			set
			{
				if (this.correctionSwingLayingStart != value)
				{
					this.AddTransactionTask(this.correctionSwingLayingStart, value, YcliYarnCarrierValueProperties.CorrectionSwingLayingStart);

					this.correctionSwingLayingStart = value;
					this.tableItemNodeYcli?.TableItemYcli?.SetModified();
					this.FireChangedEvent(YcliYarnCarrierValueProperties.CorrectionSwingLayingStart);

					if (IoStatus.IsSendModificationToOutOfDate)
						EventAggregator.MultiPublish(new TableItemModifyMessage(this.tableItemNodeYcli));
				}
			}
		}

		public short? CorrectionSwingLayingEnd
		{
			get => this.correctionSwingLayingEnd;
			set
			{
				if (this.correctionSwingLayingEnd != value)
				{
					this.AddTransactionTask(this.correctionSwingLayingEnd, value, YcliYarnCarrierValueProperties.CorrectionSwingLayingEnd);

					this.correctionSwingLayingEnd = value;
					this.tableItemNodeYcli?.TableItemYcli?.SetModified();
					this.FireChangedEvent(YcliYarnCarrierValueProperties.CorrectionSwingLayingEnd);

					if (IoStatus.IsSendModificationToOutOfDate)
						EventAggregator.MultiPublish(new TableItemModifyMessage(this.tableItemNodeYcli));
				}
			}
		}

		/// <summary>
		/// Works like the short? setters above, but uses ushort?, so transaction tasks for it are
		/// typed IDataTaskRef&lt;ushort?&gt;, which Process relies on.
		/// </summary>
		public ushort? AutarcicSpeed
		{
			get => this.autarcicSpeed;
			set
			{
				if (this.autarcicSpeed != value)
				{
					this.AddTransactionTask(this.autarcicSpeed, value, YcliYarnCarrierValueProperties.AutarcicSpeed);

					this.autarcicSpeed = value;
					this.tableItemNodeYcli?.TableItemYcli?.SetModified();
					this.FireChangedEvent(YcliYarnCarrierValueProperties.AutarcicSpeed);

					if (IoStatus.IsSendModificationToOutOfDate)
						EventAggregator.MultiPublish(new TableItemModifyMessage(this.tableItemNodeYcli));
				}
			}
		}


		#endregion

		/// <summary>
		/// Compares only the nine value fields. The carrier number and the owning node are not part
		/// of the comparison, so two carriers with equal corrections compare equal.
		/// </summary>
		public bool Equals(YcliYarnCarrierValue other)
		{
			return this.correctionValueHorizontalLeft == other.correctionValueHorizontalLeft
				&& this.correctionValueHorizontalRight == other.correctionValueHorizontalRight
				&& this.correctionValueVertical == other.correctionValueVertical
				&& this.correctionValueVerticalLayingStart == other.correctionValueVerticalLayingStart
				&& this.correctionValueVerticalLayingEnd == other.correctionValueVerticalLayingEnd
				&& this.correctionSwing == other.correctionSwing
				&& this.correctionSwingLayingStart == other.correctionSwingLayingStart
				&& this.correctionSwingLayingEnd == other.correctionSwingLayingEnd
				&& this.autarcicSpeed == other.autarcicSpeed;
		}

		/// <summary>
		/// Re-attaches this value to another node. Later setters mark that node's table item
		/// modified and put it in their messages, and Name takes its index from it.
		/// </summary>
		internal void Relocate(TableItemRefNodeYcli modifyEnqueue)
		{
			this.tableItemNodeYcli = modifyEnqueue;
		}

		#region IDataContractRef

		/// <summary>
		/// Each event argument names a single property, so listeners must read the current value
		/// back from the sender.
		/// </summary>
		private void FireChangedEvent(YcliYarnCarrierValueProperties property)
		{
			this.changedEvent.FireEvent(this, new EventArgs<YcliYarnCarrierValueProperties>(property));
		}

		/// <summary>
		/// A detached value, one with a null node, records nothing. Nothing is recorded either when
		/// TransactionManagerAccess.Instance is null.
		/// </summary>
		private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
		{
			if (this.tableItemNodeYcli != null)
				TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen<T>(this, oldValue, newValue, property);
		}

		/// <summary>
		/// Dispatches on the enum stored in the task. A task whose Property is not
		/// YcliYarnCarrierValueProperties is ignored without error.
		/// </summary>
		public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
		{
			if (dataTaskRef.Property is YcliYarnCarrierValueProperties property)
			{
				switch (property)
				{
					case YcliYarnCarrierValueProperties.CorrectionValueHorizontalLeft:
						// Undo applies the old value and any other process type applies the new
						// one. The assignment goes through the setter, so it again records a task,
						// marks the item modified and raises Changed.
						this.CorrectionValueHorizontalLeft = (processType == ProcessType.Undo) ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue;
						break;

					case YcliYarnCarrierValueProperties.CorrectionValueHorizontalRight:
						this.CorrectionValueHorizontalRight = (processType == ProcessType.Undo) ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue;
						break;

					case YcliYarnCarrierValueProperties.CorrectionValueVertical:
						this.CorrectionValueVertical = (processType == ProcessType.Undo) ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue;
						break;

					case YcliYarnCarrierValueProperties.CorrectionValueVerticalLayingStart:
						this.CorrectionValueVerticalLayingStart = (processType == ProcessType.Undo) ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue;
						break;

					case YcliYarnCarrierValueProperties.CorrectionValueVerticalLayingEnd:
						this.CorrectionValueVerticalLayingEnd = (processType == ProcessType.Undo) ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue;
						break;

					case YcliYarnCarrierValueProperties.CorrectionSwing:
						this.CorrectionSwing = (processType == ProcessType.Undo) ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue;
						break;

					case YcliYarnCarrierValueProperties.CorrectionSwingLayingStart:
						this.CorrectionSwingLayingStart = (processType == ProcessType.Undo) ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue;
						break;

					case YcliYarnCarrierValueProperties.CorrectionSwingLayingEnd:
						this.CorrectionSwingLayingEnd = (processType == ProcessType.Undo) ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue;
						break;

					case YcliYarnCarrierValueProperties.AutarcicSpeed:
						// The cast must match the ushort? type used when the task was recorded; a
						// task with another generic type makes the cast throw
						// InvalidCastException.
						this.AutarcicSpeed = (processType == ProcessType.Undo) ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
						break;

					// Only reached for an enum value that has no case above.
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}
		#endregion

		/// <summary>
		/// Writes this value's attributes onto targetNode and returns it, or returns null when the
		/// schema does not store this data set.
		/// </summary>
		public YElement Save(IStorageSchema schema, YElement targetNode)
		{
			// The schema maps the data identifier to the format version to write; -1 means the
			// data set is not stored.
			var index = schema[StorageDataIdentifier.dataset363];
			if (index == -1)
				return null;

			// Version 1 is the only layout handled; any other index throws
			// VersionNotFoundException.
			switch (index)
			{
				case 1:
					// Null values are omitted rather than written as empty attributes, so on load
					// the matching field simply stays untouched.
					if (this.correctionValueHorizontalLeft.HasValue)
						targetNode.SetAttributeValue("t1", this.correctionValueHorizontalLeft);

					if (this.correctionValueHorizontalRight.HasValue)
						targetNode.SetAttributeValue("t2", this.correctionValueHorizontalRight);

					if (this.correctionValueVertical.HasValue)
						targetNode.SetAttributeValue("t3", this.correctionValueVertical);

					if (this.correctionValueVerticalLayingStart.HasValue)
						targetNode.SetAttributeValue("t4", this.correctionValueVerticalLayingStart);

					if (this.correctionValueVerticalLayingEnd.HasValue)
						targetNode.SetAttributeValue("t5", this.correctionValueVerticalLayingEnd);

					if (this.correctionSwing.HasValue)
						targetNode.SetAttributeValue("t6", this.correctionSwing);

					if (this.correctionSwingLayingStart.HasValue)
						targetNode.SetAttributeValue("t7", this.correctionSwingLayingStart);

					if (this.correctionSwingLayingEnd.HasValue)
						targetNode.SetAttributeValue("t8", this.correctionSwingLayingEnd);

					if (this.autarcicSpeed.HasValue)
						targetNode.SetAttributeValue("t9", this.autarcicSpeed);

					// The carrier number and the version are always written in version 1, so the
					// HasAttributes check below is true whenever this case runs.
					targetNode.SetAttributeValue("t0", this.yarnCarrierNumber);

					// The "v" attribute carries the version that Load checks.
					targetNode.SetAttributeValue("v", index);
					break;

				default:
					throw new VersionNotFoundException(this.GetType().FullName + ": " + index);
			}

			// Returns null when the node ends up with no attributes.
			return targetNode.HasAttributes ? targetNode : null;
		}

		/// <summary>
		/// Fills the fields from node and returns false only for an unsupported version. An invalid
		/// value is reported to FileReportWriter without stopping the loop, and the field keeps its
		/// earlier value.
		/// </summary>
		public bool Load(YElement node)
		{
			// Only version 1 is accepted, matching the only layout Save writes.
			if (node.VersionAttribute() == 1)
			{
				// Walks the attributes in node order until the iterator returns -1. A kind that
				// appears twice is applied twice, so the later value wins.
				for (var kind = node.AttribIteratorXmlKindFirst(); (int)kind != -1; kind = node.AttribIteratorXmlKindNext())
				{
					switch (kind)
					{
						case XmlKind.Version:
							break;

						case XmlKind.YarnCarrierNumber:
							// The field itself is the out target, so the carrier number is
							// assigned in place by the call.
							if (!node.AttribIteratorValue(out this.yarnCarrierNumber))
								FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
							break;

						case XmlKind.CorrectionValueHorizontalLeft:
							// Parses into a local first, so a failed parse leaves the nullable
							// field as it was.
							if (node.AttribIteratorValue(out short correctionValueHorizontalLeft))
								this.correctionValueHorizontalLeft = correctionValueHorizontalLeft;
							else
								FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
							break;
		
						case XmlKind.CorrectionValueHorizontalRight:
							if (node.AttribIteratorValue(out short correctionValueHorizontalRight))
								this.correctionValueHorizontalRight = correctionValueHorizontalRight;
							else
								FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
							break;

						case XmlKind.CorrectionValueVertical:
							if (node.AttribIteratorValue(out short correctionValueVertical))
								this.correctionValueVertical = correctionValueVertical;
							else
								FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
							break;

						case XmlKind.CorrectionValueVerticalLayingStart:
							if (node.AttribIteratorValue(out short correctionValueVerticalLayingStart))
								this.correctionValueVerticalLayingStart = correctionValueVerticalLayingStart;
							else
								FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
							break;
		
						case XmlKind.CorrectionValueVerticalLayingEnd:
							if (node.AttribIteratorValue(out short correctionValueVerticalLayingEnd))
								this.correctionValueVerticalLayingEnd = correctionValueVerticalLayingEnd;
							else
								FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
							break;

						case XmlKind.CorrectionSwing:
							if (node.AttribIteratorValue(out short correctionSwing))
								this.correctionSwing = correctionSwing;
							else
								FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
							break;

						case XmlKind.CorrectionSwingLayingStart:
							if (node.AttribIteratorValue(out short correctionSwingLayingStart))
								this.correctionSwingLayingStart = correctionSwingLayingStart;
							else
								FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
							break;
		
						case XmlKind.CorrectionSwingLayingEnd:
							if (node.AttribIteratorValue(out short correctionSwingLayingEnd))
								this.correctionSwingLayingEnd = correctionSwingLayingEnd;
							else
								FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
							break;

						case XmlKind.AutarcicSpeed:
							if (node.AttribIteratorValue(out ushort autarcicSpeed))
								this.autarcicSpeed = autarcicSpeed;
							else
								FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
							break;
		
						// Unknown attribute kinds are reported as a warning and skipped, so the
						// load still succeeds.
						default:
							FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
							break;
					}
				}
			}
			else
			{
				// Nothing is read in this case, so every field keeps its previous value.
				FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Backs the Changed event; created at construction and never replaced.
		/// </summary>
		private readonly WeakEvent changedEvent = new WeakEvent();

		#region PropertyFields

		/// <summary>
		/// Null until the constructor with a node or Relocate sets it; setters and Name all check
		/// for null.
		/// </summary>
		private TableItemRefNodeYcli tableItemNodeYcli;
		/// <summary>
		/// Zero is the only value Name shows as "Ycli" plus an index; other values become carrier
		/// and letter.
		/// </summary>
		private byte yarnCarrierNumber;

		/// <summary>
		/// Each correction is nullable. Null means "not set": Save omits it and Equals compares it
		/// as a distinct value.
		/// </summary>
		private short? correctionValueHorizontalLeft;
		private short? correctionValueHorizontalRight;

		private short? correctionValueVertical;

		private short? correctionValueVerticalLayingStart;
		private short? correctionValueVerticalLayingEnd;

		private short? correctionSwing;
		private short? correctionSwingLayingStart;
		private short? correctionSwingLayingEnd;

		/// <summary>
		/// Unsigned, unlike the corrections, and stored under "t9" by Save.
		/// </summary>
		private ushort? autarcicSpeed;
		#endregion
	}
}
