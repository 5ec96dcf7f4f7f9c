/*
 * Holds one yarn carrier's twelve optional settings inside a YCI table item and keeps them in step
 * with undo, change notification and file storage. Each property setter acts only when the value
 * really changes. It then records the old and new value with the transaction manager, stores the
 * value, marks the owning table item modified and raises Changed. Unless the shared IoStatus flag
 * is off, it also publishes a TableItemModifyMessage. Process replays recorded values through
 * those same setters for undo and redo. Load writes the fields directly, so loading adds no
 * transaction entries and raises no events; Save and Load exchange the values as XML attributes
 * under storage version 1.
 */
namespace Phx.Components.Data.PatternData.Tables
{
    using System;
    using System.Data;
    using System.Xml.Linq;
    using Phx.Components.Data.PatternData;

    using Phx.Components.Infrastructure;

    using Phx.Components.Data;

    using static Phx.Components.Data.PatternData.FileReport;

    /// <summary>
    /// The twelve nullable fields use null for "not set". Save leaves null values out, and Load
    /// only assigns a field whose attribute is present, so absent values keep whatever the instance
    /// held before.
    /// </summary>
    internal class YciYarnCarrierValue : IYciYarnCarrierValue, IDataContractRef, IDataContract
    {
        /// <summary>
        /// Link to the owning table item. While it is null, no undo tasks are recorded and
        /// SetModified is skipped. Relocate can replace it later.
        /// </summary>
        private TableItemRefNodeYci tableItemNodeYci;
        /// <summary>
        /// Set only by the constructor or by Load. Equals ignores it, CopyTo does not copy it, and
        /// Save writes it on every version 1 save, unlike the twelve settings.
        /// </summary>
        private byte yarnCarrierNumber;

        private short? correctionValueLeft;
        private short? correctionValueRight;

        private short? intarsiaCorrectionValueLeft;
        private short? intarsiaCorrectionValueRight;

        private ushort? carriageSpeed;
        private ushort? carriageSpeedAutarkic;
        private byte? carriageSpeedReduction;

        private short? engagingWidth;
        private sbyte? heightOffset;
        private bool? isAutomaticAdjust;

        private sbyte? correctionValueRaised;
        private sbyte? correctionValueLowered;

        /// <summary>
        /// Subscriptions added and removed through Changed live here. FireChangedEvent raises it
        /// with the property enum, so a handler can tell which of the twelve settings changed.
        /// </summary>
        private readonly WeakEvent changedEvent = new WeakEvent();
        public event EventHandler<EventArgs<YciYarnCarrierValueProperties>> Changed
		{
			add => changedEvent.Add(value);
			remove => changedEvent.Remove(value);
		}

        /// <summary>
        /// Creates a detached item with carrier number 0. Name therefore yields "YCI ?", and edits
        /// are not recorded for undo until Relocate attaches a node.
        /// </summary>
        public YciYarnCarrierValue()
        {
        }

        public YciYarnCarrierValue(TableItemRefNodeYci tableItemNodeYci, byte yarnCarrierNumber)
        {
            this.tableItemNodeYci = tableItemNodeYci;
            this.yarnCarrierNumber = yarnCarrierNumber;
        }

        /// <summary>
        /// Copies the twelve settings through the target's public setters. The carrier number and
        /// the target's owning node stay as they are.
        /// </summary>
        public void CopyTo(IYciYarnCarrierValue target)
        {
            // With the flag off, the setters of a YciYarnCarrierValue target skip their
            // per-property TableItemModifyMessage. They still record undo tasks, mark the item
            // modified and raise Changed.
            IoStatus.IsSendModificationToOutOfDate = false;

            target.CorrectionValueLeft = correctionValueLeft;
            target.CorrectionValueRight = correctionValueRight;

            target.IntarsiaCorrectionValueLeft = intarsiaCorrectionValueLeft;
            target.IntarsiaCorrectionValueRight = intarsiaCorrectionValueRight;

            target.CarriageSpeed = carriageSpeed;
            target.CarriageSpeedAutarkic = carriageSpeedAutarkic;
            target.CarriageSpeedReduction = carriageSpeedReduction;

            target.EngagingWidth = engagingWidth;
            target.HeightOffset = heightOffset;
            target.IsAutomaticAdjust = isAutomaticAdjust;

            target.CorrectionValueRaised = correctionValueRaised;
            target.CorrectionValueLowered = correctionValueLowered;

            // The flag is set to true here, not back to the value it had before the copy began.
            IoStatus.IsSendModificationToOutOfDate = true;
        }

        public byte YarnCarrierNumber
        {
            get { return yarnCarrierNumber; }
        }

        /// <summary>
        /// Builds a display name from the carrier number. Carriers are grouped four per number,
        /// lettered A to D; the number 0 is instead named after the current YCI index of the owning
        /// table item.
        /// </summary>
        public string Name
        {
            get
            {
                // Either link in the chain may be null. The index is then null and the name falls
                // back to "?".
                var currentYciIndex = tableItemNodeYci?.TableItemYci?.YciIndex;
                // Integer division that rounds up in groups of four: carrier 5 gives (5 + 3) / 4 =
                // 2, carrier 4 gives 7 / 4 = 1, and carrier 255 gives 258 / 4 = 64. The sum is
                // computed as int, so it cannot overflow the byte.
                var cam = (ushort)((yarnCarrierNumber + 3) / 4);
                // The remainder picks the letter: 5 % 4 = 1 gives 'A', so carrier 5 is "2A", while
                // 4 % 4 = 0 gives 'D', so carrier 4 is "1D".
                var boardIndex = (yarnCarrierNumber % 4) switch
                {
                    1 => 'A',
                    2 => 'B',
                    3 => 'C',
                    0 => 'D',
                    _ => '?',
                };
                // Carrier 0 would otherwise produce "0D", so it gets the YCI label instead, for
                // example "YCI 3", or "YCI ?" when no index is reachable.
                var name = (yarnCarrierNumber == 0) ? $"YCI {currentYciIndex?.ToString() ?? "?"}" : cam.ToString() + boardIndex;
                return name;
            }
        }

        #region Right

        /// <summary>
        /// Every setter in this region follows the same steps: compare, record undo task, assign,
        /// mark modified, fire Changed, then publish unless suppressed. A new property must repeat
        /// the full sequence to take part in undo, saving and notification.
        /// </summary>
        public short? CorrectionValueLeft
        {
            get
            {
                return correctionValueLeft;
            }
            set
            {
                // This is a lifted nullable comparison. Null versus 5 counts as a change, null
                // versus null does not, so writing the current value records nothing and raises no
                // event.
                if (correctionValueLeft != value)
                {
                    // Called before the assignment so the task captures the previous value that
                    // Undo restores.
                    AddTransactionTask(correctionValueLeft, value, YciYarnCarrierValueProperties.CorrectionValueLeft);
                    correctionValueLeft = value;

                    // The null-conditional chain lets a detached instance be edited without a
                    // table item to mark.
                    tableItemNodeYci?.TableItemYci?.SetModified();
                    FireChangedEvent(YciYarnCarrierValueProperties.CorrectionValueLeft);
                    // CopyTo turns this flag off for the duration of a copy. The message is then
                    // skipped, while the Changed event above still fires.
                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        // The message carries the current node reference, which Relocate may have
                        // changed since construction.
                        EventAggregator.MultiPublish(new TableItemModifyMessage(tableItemNodeYci));
                    }
                }
            }
        }

        public short? CorrectionValueRight
        {
            get
            {
                return correctionValueRight;
            }
            set
            {
                if (correctionValueRight != value)
                {
                    AddTransactionTask(correctionValueRight, value, YciYarnCarrierValueProperties.CorrectionValueRight);
                    correctionValueRight = value;

                    tableItemNodeYci?.TableItemYci?.SetModified();
                    FireChangedEvent(YciYarnCarrierValueProperties.CorrectionValueRight);
                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        EventAggregator.MultiPublish(new TableItemModifyMessage(tableItemNodeYci));
                    }
                }
            }
        }

        public short? IntarsiaCorrectionValueLeft
        {
            get
            {
                return intarsiaCorrectionValueLeft;
            }
            set
            {
                if (intarsiaCorrectionValueLeft != value)
                {
                    AddTransactionTask(intarsiaCorrectionValueLeft, value, YciYarnCarrierValueProperties.IntarsiaCorrectionValueLeft);
                    intarsiaCorrectionValueLeft = value;

                    tableItemNodeYci?.TableItemYci?.SetModified();
                    FireChangedEvent(YciYarnCarrierValueProperties.IntarsiaCorrectionValueLeft);
                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        EventAggregator.MultiPublish(new TableItemModifyMessage(tableItemNodeYci));
                    }
                }
            }
        }

        public short? IntarsiaCorrectionValueRight
        {
            get
            {
                return intarsiaCorrectionValueRight;
            }
            set
            {
                if (intarsiaCorrectionValueRight != value)
                {
                    AddTransactionTask(intarsiaCorrectionValueRight, value, YciYarnCarrierValueProperties.IntarsiaCorrectionValueRight);
                    intarsiaCorrectionValueRight = value;

                    tableItemNodeYci?.TableItemYci?.SetModified();
                    FireChangedEvent(YciYarnCarrierValueProperties.IntarsiaCorrectionValueRight);
                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        EventAggregator.MultiPublish(new TableItemModifyMessage(tableItemNodeYci));
                    }
                }
            }
        }

        /// <summary>
        /// The speed values are unsigned. Assigning a negative number needs an explicit cast, and a
        /// negative number cast to ushort wraps rather than being stored as negative.
        /// </summary>
        public ushort? CarriageSpeed
        {
            get
            {
                return carriageSpeed;
            }
            set
            {
                if (carriageSpeed != value)
                {
                    AddTransactionTask(carriageSpeed, value, YciYarnCarrierValueProperties.CarriageSpeed);
                    carriageSpeed = value;

                    tableItemNodeYci?.TableItemYci?.SetModified();
                    FireChangedEvent(YciYarnCarrierValueProperties.CarriageSpeed);
                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        EventAggregator.MultiPublish(new TableItemModifyMessage(tableItemNodeYci));
                    }
                }
            }
        }

        public ushort? CarriageSpeedAutarkic
        {
            get
            {
                return carriageSpeedAutarkic;
            }
            set
            {
                if (carriageSpeedAutarkic != value)
                {
                    AddTransactionTask(carriageSpeedAutarkic, value, YciYarnCarrierValueProperties.CarriageSpeedAutarkic);
                    carriageSpeedAutarkic = value;

                    tableItemNodeYci?.TableItemYci?.SetModified();
                    FireChangedEvent(YciYarnCarrierValueProperties.CarriageSpeedAutarkic);
                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        EventAggregator.MultiPublish(new TableItemModifyMessage(tableItemNodeYci));
                    }
                }
            }
        }

        /// <summary>
        /// CarriageSpeedReduction is a byte, so it holds 0 to 255. Process casts its recorded task
        /// to IDataTaskRef of byte?, matching this type.
        /// </summary>
        public byte? CarriageSpeedReduction
        {
            get
            {
                return carriageSpeedReduction;
            }
            set
            {
                if (carriageSpeedReduction != value)
                {
                    AddTransactionTask(carriageSpeedReduction, value, YciYarnCarrierValueProperties.CarriageSpeedReduction);
                    carriageSpeedReduction = value;

                    tableItemNodeYci?.TableItemYci?.SetModified();
                    FireChangedEvent(YciYarnCarrierValueProperties.CarriageSpeedReduction);
                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        EventAggregator.MultiPublish(new TableItemModifyMessage(tableItemNodeYci));
                    }
                }
            }
        }

        /// <summary>
        /// EngagingWidth follows the same change sequence as the other settings. It is written to
        /// attribute "t8" on save.
        /// </summary>
        public short? EngagingWidth
        {
            get
            {
                return engagingWidth;
            }

            set
            {
                if (engagingWidth != value)
                {
                    AddTransactionTask(engagingWidth, value, YciYarnCarrierValueProperties.EngagingWidth);
                    engagingWidth = value;

                    tableItemNodeYci?.TableItemYci?.SetModified();
                    FireChangedEvent(YciYarnCarrierValueProperties.EngagingWidth);
                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        EventAggregator.MultiPublish(new TableItemModifyMessage(tableItemNodeYci));
                    }
                }
            }
        }

        /// <summary>
        /// Here the setter is declared before the getter. The behaviour matches the other
        /// properties; member order inside an accessor block has no effect.
        /// </summary>
        public sbyte? HeightOffset
        {
            set
            {
                if (heightOffset != value)
                {
                    AddTransactionTask(heightOffset, value, YciYarnCarrierValueProperties.HeightOffset);
                    heightOffset = value;

                    tableItemNodeYci?.TableItemYci?.SetModified();
                    FireChangedEvent(YciYarnCarrierValueProperties.HeightOffset);
                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        EventAggregator.MultiPublish(new TableItemModifyMessage(tableItemNodeYci));
                    }
                }
            }

            get
            {
                return heightOffset;
            }
        }

        /// <summary>
        /// A nullable bool gives three states: true, false, and null for "not set". Only the first
        /// two are written by Save, as attribute "u0".
        /// </summary>
        public bool? IsAutomaticAdjust
        {
            set
            {
                if (isAutomaticAdjust != value)
                {
                    AddTransactionTask(isAutomaticAdjust, value, YciYarnCarrierValueProperties.IsAutomaticAdjust);
                    isAutomaticAdjust = value;

                    tableItemNodeYci?.TableItemYci?.SetModified();
                    FireChangedEvent(YciYarnCarrierValueProperties.IsAutomaticAdjust);
                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        EventAggregator.MultiPublish(new TableItemModifyMessage(tableItemNodeYci));
                    }
                }
            }

            get
            {
                return isAutomaticAdjust;
            }
        }

        /// <summary>
        /// CorrectionValueRaised and CorrectionValueLowered are signed bytes, so they hold -128 to
        /// 127. Their recorded tasks are cast to IDataTaskRef of sbyte? in Process.
        /// </summary>
        public sbyte? CorrectionValueRaised
        {
            get
            {
                return correctionValueRaised;
            }

            set
            {
                if (correctionValueRaised != value)
                {
                    AddTransactionTask(correctionValueRaised, value, YciYarnCarrierValueProperties.CorrectionValueRaised);
                    correctionValueRaised = value;

                    tableItemNodeYci?.TableItemYci?.SetModified();
                    FireChangedEvent(YciYarnCarrierValueProperties.CorrectionValueRaised);
                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        EventAggregator.MultiPublish(new TableItemModifyMessage(tableItemNodeYci));
                    }
                }
            }
        }

        public sbyte? CorrectionValueLowered
        {
            get
            {
                return correctionValueLowered;
            }
            set
            {
                if (correctionValueLowered != value)
                {
                    AddTransactionTask(correctionValueLowered, value, YciYarnCarrierValueProperties.CorrectionValueLowered);
                    correctionValueLowered = value;

                    tableItemNodeYci?.TableItemYci?.SetModified();
                    FireChangedEvent(YciYarnCarrierValueProperties.CorrectionValueLowered);
                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        EventAggregator.MultiPublish(new TableItemModifyMessage(tableItemNodeYci));
                    }
                }
            }
        }

        #endregion Right

        #region Equals

        /// <summary>
        /// Compares only the twelve settings, so two carriers with different numbers or owners can
        /// be equal. Lifted == treats two nulls as equal. Other must be non-null, since its fields
        /// are read directly and a null argument throws NullReferenceException.
        /// </summary>
        public bool Equals(YciYarnCarrierValue other)
        {
            return
                correctionValueLeft == other.correctionValueLeft &&
                correctionValueRight == other.correctionValueRight &&
                intarsiaCorrectionValueLeft == other.intarsiaCorrectionValueLeft &&
                intarsiaCorrectionValueRight == other.intarsiaCorrectionValueRight &&
                carriageSpeed == other.carriageSpeed &&
                carriageSpeedAutarkic == other.carriageSpeedAutarkic &&
                carriageSpeedReduction == other.carriageSpeedReduction &&
                engagingWidth == other.engagingWidth &&
                heightOffset == other.heightOffset &&
                isAutomaticAdjust == other.isAutomaticAdjust &&
                correctionValueRaised == other.correctionValueRaised &&
                correctionValueLowered == other.correctionValueLowered;
        }

        #endregion Equals

        /// <summary>
        /// Re-points this value at another owning node. Later edits record undo tasks, mark
        /// modified and publish messages against that node instead of the previous one.
        /// </summary>
        internal void Relocate(TableItemRefNodeYci modifyEnqueue)
        {
            this.tableItemNodeYci = modifyEnqueue;
        }

        /// <summary>
        /// Raised after the field is assigned, so handlers reading the property see the new value.
        /// </summary>
        private void FireChangedEvent(YciYarnCarrierValueProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<YciYarnCarrierValueProperties>(property));
        }

        /// <summary>
        /// T is inferred from the field, for example short? for correctionValueLeft. Process casts
        /// a recorded task back to IDataTaskRef of that same nullable type, so the two must stay
        /// consistent.
        /// </summary>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // Detached instances record nothing, and a null TransactionManagerAccess.Instance also
            // skips the call.
            if (tableItemNodeYci != null)
                TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        #region Process

		/// <summary>
		/// Applies a recorded change for undo or redo. Undo writes OldValue and any other process
		/// type writes NewValue, both through the public setters. As a result, the event,
		/// SetModified and message steps run again, and the setter's transaction hook is called
		/// too.
		/// </summary>
		public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
		{
			// Tasks whose Property is not a YciYarnCarrierValueProperties value fall through and
			// are ignored.
			if (dataTaskRef.Property is YciYarnCarrierValueProperties property)
			{
				switch (property)
				{
					// For example, an Undo of a change from null to 12 sets CorrectionValueLeft
					// back to null. A redo of the same task sets it to 12.
					case YciYarnCarrierValueProperties.CorrectionValueLeft: CorrectionValueLeft = (processType == ProcessType.Undo) ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue; break;
					case YciYarnCarrierValueProperties.CorrectionValueRight: CorrectionValueRight = (processType == ProcessType.Undo) ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue; break;
					case YciYarnCarrierValueProperties.IntarsiaCorrectionValueLeft: IntarsiaCorrectionValueLeft = (processType == ProcessType.Undo) ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue; break;
					case YciYarnCarrierValueProperties.IntarsiaCorrectionValueRight: IntarsiaCorrectionValueRight = (processType == ProcessType.Undo) ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue; break;
					case YciYarnCarrierValueProperties.CarriageSpeed: CarriageSpeed = (processType == ProcessType.Undo) ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue; break;
					case YciYarnCarrierValueProperties.CarriageSpeedAutarkic: CarriageSpeedAutarkic = (processType == ProcessType.Undo) ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue; break;
					case YciYarnCarrierValueProperties.CarriageSpeedReduction: CarriageSpeedReduction = (processType == ProcessType.Undo) ? ((IDataTaskRef<byte?>)dataTaskRef).OldValue : ((IDataTaskRef<byte?>)dataTaskRef).NewValue; break;
					case YciYarnCarrierValueProperties.EngagingWidth: EngagingWidth = (processType == ProcessType.Undo) ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue; break;
					case YciYarnCarrierValueProperties.HeightOffset: HeightOffset = (processType == ProcessType.Undo) ? ((IDataTaskRef<sbyte?>)dataTaskRef).OldValue : ((IDataTaskRef<sbyte?>)dataTaskRef).NewValue; break;
					case YciYarnCarrierValueProperties.IsAutomaticAdjust: IsAutomaticAdjust = (processType == ProcessType.Undo) ? ((IDataTaskRef<bool?>)dataTaskRef).OldValue : ((IDataTaskRef<bool?>)dataTaskRef).NewValue; break;
					case YciYarnCarrierValueProperties.CorrectionValueRaised: CorrectionValueRaised = (processType == ProcessType.Undo) ? ((IDataTaskRef<sbyte?>)dataTaskRef).OldValue : ((IDataTaskRef<sbyte?>)dataTaskRef).NewValue; break;
					case YciYarnCarrierValueProperties.CorrectionValueLowered: CorrectionValueLowered = (processType == ProcessType.Undo) ? ((IDataTaskRef<sbyte?>)dataTaskRef).OldValue : ((IDataTaskRef<sbyte?>)dataTaskRef).NewValue; break;
					// Reached by an enum value with no case here, such as a member added to
					// YciYarnCarrierValueProperties but not handled in this switch.
					default: throw new ArgumentOutOfRangeException();
				}
			}
		}

        #endregion Process

        #region Load-and-Save

        /// <summary>
        /// Writes the settings as attributes on targetNode according to the version that the schema
        /// assigns to this data set.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema decides which storage version to write for this data set.
            var version = schema[StorageDataIdentifier.dataset246];
            switch (version)
            {
                // Version -1 means this data is not stored at all; null is returned and the node
                // is not touched.
                case -1:
                    return null;
                case 1:
                    // Only set values are written, so an unset setting produces no attribute, and
                    // Load later leaves its field as it was.
                    if (correctionValueLeft.HasValue) targetNode.SetAttributeValue("t1", correctionValueLeft);
                    if (correctionValueRight.HasValue) targetNode.SetAttributeValue("t2", correctionValueRight);
                    if (intarsiaCorrectionValueLeft.HasValue) targetNode.SetAttributeValue("t3", intarsiaCorrectionValueLeft);
                    if (intarsiaCorrectionValueRight.HasValue) targetNode.SetAttributeValue("t4", intarsiaCorrectionValueRight);
                    if (carriageSpeed.HasValue) targetNode.SetAttributeValue("t5", carriageSpeed);
                    if (carriageSpeedAutarkic.HasValue) targetNode.SetAttributeValue("t6", carriageSpeedAutarkic);
                    if (carriageSpeedReduction.HasValue) targetNode.SetAttributeValue("t7", carriageSpeedReduction);
                    if (engagingWidth.HasValue) targetNode.SetAttributeValue("t8", engagingWidth);
                    if (heightOffset.HasValue) targetNode.SetAttributeValue("t9", heightOffset);
                    if (isAutomaticAdjust.HasValue) targetNode.SetAttributeValue("u0", isAutomaticAdjust);
                    if (correctionValueRaised.HasValue) targetNode.SetAttributeValue("u1", correctionValueRaised);
                    if (correctionValueLowered.HasValue) targetNode.SetAttributeValue("u2", correctionValueLowered);
                    // The carrier number is written every time, cast to int. Together with "v",
                    // this guarantees at least two attributes in version 1.
                    targetNode.SetAttributeValue("t0", (int)yarnCarrierNumber);
                    targetNode.SetAttributeValue("v", version);
                    break;
                // Any version other than -1 and 1 cannot be written and throws.
                default: throw new VersionNotFoundException($"{GetType().FullName}: {version}");
            }
            // In version 1 the node always has "t0" and "v", so the node is returned. The null
            // branch only applies if this check is reached with no attributes.
            return targetNode.HasAttributes ? targetNode : null;
        }

        /// <summary>
        /// Reads version 1 attributes straight into the fields, bypassing the setters. Loading
        /// therefore records no undo tasks, raises no Changed events and does not mark the table
        /// item modified.
        /// </summary>
        public bool Load(YElement node)
        {
            switch (node.VersionAttribute())
            {
                case 1:
                    // Walks the node's attributes one at a time until the iterator returns kind
                    // -1. Each iteration reads the value of the current attribute.
                    for (var attributeKind = node.AttribIteratorXmlKindFirst(); (int)attributeKind != -1; attributeKind = node.AttribIteratorXmlKindNext())
                    {
                        switch ((int)attributeKind)
                        {
                            case 17582: break; // "Version"
                            // Unlike the cases below, this passes the field itself as the out
                            // argument. The field therefore receives whatever the call writes,
                            // even when it reports failure and an error is logged.
                            case 2582468: if (!node.AttribIteratorValue(out yarnCarrierNumber)) FileReportWriter.AddError(node.Name.LocalName, attributeKind, ErrorType.InvalidValue, false); break;
                            // The value is parsed into a temporary first, so a failed parse leaves
                            // the field unchanged and only adds an InvalidValue error. Loading
                            // then continues with the next attribute.
                            case 2582617: if (node.AttribIteratorValue(out short param0003)) correctionValueLeft = param0003; else FileReportWriter.AddError(node.Name.LocalName, attributeKind, ErrorType.InvalidValue, false); break;
                            case 2582766: if (node.AttribIteratorValue(out short param0004)) correctionValueRight = param0004; else FileReportWriter.AddError(node.Name.LocalName, attributeKind, ErrorType.InvalidValue, false); break;
                            case 2582915: if (node.AttribIteratorValue(out short param0005)) intarsiaCorrectionValueLeft = param0005; else FileReportWriter.AddError(node.Name.LocalName, attributeKind, ErrorType.InvalidValue, false); break;
                            case 2583064: if (node.AttribIteratorValue(out short param0006)) intarsiaCorrectionValueRight = param0006; else FileReportWriter.AddError(node.Name.LocalName, attributeKind, ErrorType.InvalidValue, false); break;
                            case 2583213: if (node.AttribIteratorValue(out ushort param0007)) carriageSpeed = param0007; else FileReportWriter.AddError(node.Name.LocalName, attributeKind, ErrorType.InvalidValue, false); break;
                            case 2583362: if (node.AttribIteratorValue(out ushort param0008)) carriageSpeedAutarkic = param0008; else FileReportWriter.AddError(node.Name.LocalName, attributeKind, ErrorType.InvalidValue, false); break;
                            case 2583511: if (node.AttribIteratorValue(out byte param0009)) carriageSpeedReduction = param0009; else FileReportWriter.AddError(node.Name.LocalName, attributeKind, ErrorType.InvalidValue, false); break;
                            case 2583660: if (node.AttribIteratorValue(out short param0010)) engagingWidth = param0010; else FileReportWriter.AddError(node.Name.LocalName, attributeKind, ErrorType.InvalidValue, false); break;
                            case 2583809: if (node.AttribIteratorValue(out sbyte param0011)) heightOffset = param0011; else FileReportWriter.AddError(node.Name.LocalName, attributeKind, ErrorType.InvalidValue, false); break;
                            case 2604669: if (node.AttribIteratorValue(out bool param0012)) isAutomaticAdjust = param0012; else FileReportWriter.AddError(node.Name.LocalName, attributeKind, ErrorType.InvalidValue, false); break;
                            case 2604818: if (node.AttribIteratorValue(out sbyte param0013)) correctionValueRaised = param0013; else FileReportWriter.AddError(node.Name.LocalName, attributeKind, ErrorType.InvalidValue, false); break;
                            case 2604967: if (node.AttribIteratorValue(out sbyte param0014)) correctionValueLowered = param0014; else FileReportWriter.AddError(node.Name.LocalName, attributeKind, ErrorType.InvalidValue, false); break;
                            // Attributes of any other kind are skipped with a ValueIgnored warning
                            // rather than failing the load.
                            default: FileReportWriter.AddWarning(node.Name.LocalName, attributeKind, WarningType.ValueIgnored); break;
                        }
                    }
                    break;
                // An unsupported version logs VersionUnsupported and returns false before any
                // field is read.
                default: FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", ErrorType.VersionUnsupported, false); return false;
            }
            // True is returned even when individual attributes produced errors or warnings; those
            // are only reported through FileReportWriter.
            return true;
        }

        #endregion Load-and-Save
    }
}
