/*
 * Holds one row of a yarn-feeding table: three Key16 references, a feed direction, and a set of
 * string and nullable numeric feed-wheel and brake values. Each property setter first records an
 * undo/redo task through AddTransactionTask, then marks the owning table modified and raises
 * TableItemChanged. Process replays those tasks by assigning the old or new value back through the
 * same setters, and CopyTo and PhxCloneIntern also copy values through the setters. Save writes
 * non-default values as short-named attributes plus a pb child holding the base data, while Load
 * writes straight into the fields, so loading records no tasks and raises no events.
 */
using System;

using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;

using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.Tables
   {
    /// <summary>
    /// Every setter checks equality first, so assigning the current value calls nothing else: no
    /// transaction task, no SetModified and no event.
    /// </summary>
    internal class TableItemRefYarnFeeding : TableItemRefBase, ITableItemRefYarnFeeding
       {
        /// <summary>
        /// Backs the TableItemChanged event. Every setter, and the override that maps base-property
        /// changes, goes through the private FireTableItemChangedEvent, which raises it with this
        /// item as sender.
        /// </summary>
        private readonly WeakEvent tableItemChangedEvent = new WeakEvent("TableItemRefYarnFeeding.TableItemChanged");
        /// <summary>
        /// The setters compare Key16 values by their Key member alone, and Save treats a Key of 0
        /// as absent and writes no attribute for it.
        /// </summary>
        private Phx.Components.Data.Key16 yarnCarrierKey;
        private Phx.Components.Data.Key16 yarnColorKey;
        private Phx.Components.Data.Key16 yarnKey;
        /// <summary>
        /// FromLeft is the default that Save leaves unwritten, so an item saved with FromLeft has
        /// no t3 attribute, and loading it into a fresh instance yields FromLeft again.
        /// </summary>
        private YarnFeedingDirection direction = YarnFeedingDirection.FromLeft;
        /// <summary>
        /// These start as empty strings, while fkeNumber, fkeBrake, byPass and comment start as
        /// null. Save checks with String.IsNullOrEmpty, so it writes neither null nor empty.
        /// </summary>
        private String feedWheelFirstName = String.Empty;
        private String feedWheelSecondName = String.Empty;
        private String fkeNumber;
        private String fkeBrake;
        /// <summary>
        /// Nullable numbers are written only when HasValue is true. Null means the value was never
        /// set or loaded.
        /// </summary>
        private Int16? fkeBackStrength;
        private String brakeValue = String.Empty;
        private Int16? brakeBackWay;
        private Double? brakeBackStrength;
        private String byPass;
        private String comment;

        /// <summary>
        /// modifyParent may be null, as PhxCloneIntern passes it. The setters then skip SetModified
        /// through the null-conditional call.
        /// </summary>
        public TableItemRefYarnFeeding(TableRefBase modifyParent)
            : base(modifyParent)
           {
            }

        /// <summary>
        /// Builds a detached copy. CopyTo runs with withKey true, so the key flag reaches the base
        /// copy. Because CopyTo assigns through the setters, the clone calls AddTransactionTask and
        /// raises its own event once for each value that differs from its initial defaults.
        /// </summary>
        public override ITableItemRefBase PhxCloneIntern()
           {
            // The null parent means the clone's setters never mark any table modified.
            TableItemRefYarnFeeding clone = new TableItemRefYarnFeeding(null);

            this.CopyTo(clone, true);

            return clone;
            }

        /// <summary>
        /// Hides the base PhxClone and returns a typed result. The cast depends on PhxCloneIntern
        /// returning a TableItemRefYarnFeeding, as the version here does.
        /// </summary>
        public new ITableItemRefYarnFeeding PhxClone()
           {
            return (ITableItemRefYarnFeeding)this.PhxCloneIntern();
            }

        #region ITableItemRefYarnFeeding Members

        /// <summary>
        /// Subscribers receive the TableItemRefYcReportProperties member that changed. Handlers are
        /// kept in the WeakEvent field rather than in a delegate field of this class.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefYcReportProperties>> TableItemChanged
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

        public override TableKind Kind
           {
            get
               {
                return TableKind.YarnFeeding;
                }
            }

        public Phx.Components.Data.Key16 YarnCarrierKey
           {
            get
               {
                return this.yarnCarrierKey;
                }
            set
               {
                // A Key16 is compared by Key alone; if the Keys match, nothing is stored.
                // Otherwise the old value goes to AddTransactionTask before the field is
                // overwritten, so the task holds both the old and the new value for Process to
                // replay.
                if (this.yarnCarrierKey.Key != value.Key)
                    {
                    this.AddTransactionTask(this.yarnCarrierKey, value, TableItemRefYcReportProperties.YarnCarrierKey);

                    this.yarnCarrierKey = value;
                    // The owning table is marked modified before listeners run, so a handler
                    // already sees the changed state. An item with no parent skips this step.
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefYcReportProperties.YarnCarrierKey);
                    }
                }
            }

        public Phx.Components.Data.Key16 YarnColorKey
           {
            get
               {
                return this.yarnColorKey;
                }
            set
               {
                if (this.yarnColorKey.Key != value.Key)
                    {
                    this.AddTransactionTask(this.yarnColorKey, value, TableItemRefYcReportProperties.YarnColorKey);

                    this.yarnColorKey = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefYcReportProperties.YarnColorKey);
                    }
                }
            }

        public Phx.Components.Data.Key16 YarnKey
           {
            get
               {
                return this.yarnKey;
                }
            set
               {
                if (this.yarnKey.Key != value.Key)
                    {
                    this.AddTransactionTask(this.yarnKey, value, TableItemRefYcReportProperties.YarnKey);

                    this.yarnKey = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefYcReportProperties.YarnKey);
                    }
                }
            }

        public YarnFeedingDirection Direction
           {
            get
               {
                return this.direction;
                }
            set
               {
                if (this.direction != value)
                    {
                    this.AddTransactionTask(this.direction, value, TableItemRefYcReportProperties.Direction);

                    this.direction = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefYcReportProperties.Direction);
                    }
                }
            }

        public String FeedWheelFirstName
           {
            get
               {
                return this.feedWheelFirstName;
                }
            set
               {
                // String inequality is ordinal and treats null and empty as different. Switching
                // between null and an empty string therefore records a task and raises the event,
                // even though Save writes neither.
                if (this.feedWheelFirstName != value)
                    {
                    this.AddTransactionTask(this.feedWheelFirstName, value, TableItemRefYcReportProperties.FeedWheelFirstName);

                    this.feedWheelFirstName = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefYcReportProperties.FeedWheelFirstName);
                    }
                }
            }

        public String FKENumber
           {
            get
               {
                return this.fkeNumber;
                }
            set
               {
                if (this.fkeNumber != value)
                    {
                    this.AddTransactionTask(this.fkeNumber, value, TableItemRefYcReportProperties.FKENumber);

                    this.fkeNumber = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefYcReportProperties.FKENumber);
                    }
                }
            }

        public String FKEBrake
           {
            get
               {
                return this.fkeBrake;
                }
            set
               {
                if (this.fkeBrake != value)
                    {
                    this.AddTransactionTask(this.fkeBrake, value, TableItemRefYcReportProperties.FKEBrake);

                    this.fkeBrake = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefYcReportProperties.FKEBrake);
                    }
                }
            }

        public Int16? FKEBackStrength
           {
            get
               {
                return this.fkeBackStrength;
                }
            set
               {
                // This is a lifted comparison on Int16?: a change from null to 0 counts as a
                // change, while null to null does not.
                if (this.fkeBackStrength != value)
                    {
                    this.AddTransactionTask(this.fkeBackStrength, value, TableItemRefYcReportProperties.FKEBackStrength);

                    this.fkeBackStrength = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefYcReportProperties.FKEBackStrength);
                    }
                }
            }

        public String FeedWheelSecondName
           {
            get
               {
                return this.feedWheelSecondName;
                }
            set
               {
                if (this.feedWheelSecondName != value)
                    {
                    this.AddTransactionTask(this.feedWheelSecondName, value, TableItemRefYcReportProperties.FeedWheelSecondName);

                    this.feedWheelSecondName = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefYcReportProperties.FeedWheelSecondName);
                    }
                }
            }

        public String BrakeValue
           {
            get
               {
                return this.brakeValue;
                }
            set
               {
                // brakeValue starts as an empty string, so assigning null on a fresh item counts
                // as a change.
                if (this.brakeValue != value)
                    {
                    this.AddTransactionTask(this.brakeValue, value, TableItemRefYcReportProperties.BrakeValue);

                    this.brakeValue = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefYcReportProperties.BrakeValue);
                    }
                }
            }

        public Int16? BrakeBackWay
           {
            get
               {
                return this.brakeBackWay;
                }
            set
               {
                if (this.brakeBackWay != value)
                    {
                    this.AddTransactionTask(this.brakeBackWay, value, TableItemRefYcReportProperties.BrakeBackWay);

                    this.brakeBackWay = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefYcReportProperties.BrakeBackWay);
                    }
                }
            }

        public Double? BrakeBackStrength
           {
            get
               {
                return this.brakeBackStrength;
                }
            set
               {
                // Equals on Double? is used instead of !=. With Equals, a NaN replacing NaN counts
                // as equal and is skipped, whereas != would report NaN as different on every
                // assignment. Null against null is also equal.
                if (!this.brakeBackStrength.Equals(value))
                    {
                    this.AddTransactionTask(this.brakeBackStrength, value, TableItemRefYcReportProperties.BrakeBackStrength);

                    this.brakeBackStrength = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefYcReportProperties.BrakeBackStrength);
                    }
                }
            }

        public String ByPass
           {
            get
               {
                return this.byPass;
                }
            set
               {
                if (this.byPass != value)
                    {
                    this.AddTransactionTask(this.byPass, value, TableItemRefYcReportProperties.ByPass);

                    this.byPass = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefYcReportProperties.ByPass);
                    }
                }
            }

        public String Comment
           {
            get
               {
                return this.comment;
                }
            set
               {
                if (this.comment != value)
                    {
                    this.AddTransactionTask(this.comment, value, TableItemRefYcReportProperties.Comment);

                    this.comment = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefYcReportProperties.Comment);
                    }
                }
            }
        #endregion

        #region ITableItemRefBase Members

        /// <summary>
        /// Entry point when the call comes through the base type. The cast throws
        /// InvalidCastException if item is another row type, so only rows of this same class can be
        /// copied.
        /// </summary>
        public override void CopyTo(ITableItemRefBase item, Boolean withKey)
           {
            this.CopyTo((TableItemRefYarnFeeding)item, withKey);
            }

        #endregion

        #region IDataContractRef Members

        /// <summary>
        /// base.CopyTo runs first, so the shared base data is copied before the row values. Each
        /// value goes through the target's setter: values already equal on the target are skipped.
        /// Each differing value calls AddTransactionTask on the target, marks the target's parent
        /// modified if there is one, and raises the target's TableItemChanged.
        /// </summary>
        public void CopyTo(TableItemRefYarnFeeding target, Boolean withKey = false)
           {
            base.CopyTo(target, withKey);

            // The keys are copied before the other values. Each line raises its own event on the
            // target, so listeners get one notification per changed value rather than one for the
            // whole copy.
            target.YarnCarrierKey = this.yarnCarrierKey;
            target.YarnColorKey = this.yarnColorKey;
            target.YarnKey = this.yarnKey;
            target.Direction = this.direction;
            target.FeedWheelFirstName = this.feedWheelFirstName;
            target.FeedWheelSecondName = this.feedWheelSecondName;
            target.FKENumber = this.fkeNumber;
            target.FKEBrake = this.fkeBrake;
            target.FKEBackStrength = this.fkeBackStrength;
            target.BrakeValue = this.brakeValue;
            target.BrakeBackWay = this.brakeBackWay;
            target.BrakeBackStrength = this.brakeBackStrength;
            target.ByPass = this.byPass;
            target.Comment = this.comment;
            }

        #endregion

        /// <summary>
        /// Bridges base-property change notifications to this class's event by matching enum member
        /// names. A base member whose name also exists in TableItemRefYcReportProperties is raised
        /// as that member, and Enum.Parse throws ArgumentException for a name with no match.
        /// </summary>
        protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
           {
            this.FireTableItemChangedEvent((TableItemRefYcReportProperties)Enum.Parse(typeof(TableItemRefYcReportProperties), property.ToString()));
            }

        /// <summary>
        /// Raises the event with this item as sender and the changed member as payload.
        /// </summary>
        private void FireTableItemChangedEvent(TableItemRefYcReportProperties property)
           {
            this.tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefYcReportProperties>(property));
            }

        #region IDataContract Members

        /// <summary>
        /// Replays one recorded task. base.Process handles its own properties first, and only then
        /// are this row's properties applied.
        /// </summary>
        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
           {
            base.Process(dataTaskRef, processType);

            Enum property = dataTaskRef.Property;

            // Tasks for base properties carry a different enum type. base.Process has already
            // applied them, so they stop here.
            if (!(property is TableItemRefYcReportProperties))
                {
                return;
                }

            // Undo takes OldValue, and any other ProcessType takes NewValue. The value goes
            // through the public setter, so a replay again calls AddTransactionTask, marks the
            // parent modified and raises the event, while a replay that lands on the current value
            // does nothing. Each cast must match the type the setter passed to AddTransactionTask,
            // or it throws InvalidCastException.
            switch ((TableItemRefYcReportProperties)property)
                {
                case TableItemRefYcReportProperties.YarnCarrierKey:
                    // The Key16 setters pass Key16 values to AddTransactionTask, so the task is
                    // read back as IDataTaskRef<Key16>.
                    this.YarnCarrierKey = processType == ProcessType.Undo ? ((Phx.Components.Data.IDataTaskRef<Phx.Components.Data.Key16>)dataTaskRef).OldValue : ((Phx.Components.Data.IDataTaskRef<Phx.Components.Data.Key16>)dataTaskRef).NewValue;
                    break;

                case TableItemRefYcReportProperties.YarnColorKey:
                    this.YarnColorKey = processType == ProcessType.Undo ? ((Phx.Components.Data.IDataTaskRef<Phx.Components.Data.Key16>)dataTaskRef).OldValue : ((Phx.Components.Data.IDataTaskRef<Phx.Components.Data.Key16>)dataTaskRef).NewValue;
                    break;

                case TableItemRefYcReportProperties.FeedWheelFirstName:
                    // Example: after FeedWheelFirstName changed from empty to A, Undo assigns the
                    // empty OldValue, and Redo assigns A again through the same setter.
                    this.FeedWheelFirstName = processType == ProcessType.Undo ? ((Phx.Components.Data.IDataTaskRef<String>)dataTaskRef).OldValue : ((Phx.Components.Data.IDataTaskRef<String>)dataTaskRef).NewValue;
                    break;

                case TableItemRefYcReportProperties.FeedWheelSecondName:
                    this.FeedWheelSecondName = processType == ProcessType.Undo ? ((Phx.Components.Data.IDataTaskRef<String>)dataTaskRef).OldValue : ((Phx.Components.Data.IDataTaskRef<String>)dataTaskRef).NewValue;
                    break;

                case TableItemRefYcReportProperties.FKEBrake:
                    this.FKEBrake = processType == ProcessType.Undo ? ((Phx.Components.Data.IDataTaskRef<String>)dataTaskRef).OldValue : ((Phx.Components.Data.IDataTaskRef<String>)dataTaskRef).NewValue;
                    break;

                case TableItemRefYcReportProperties.FKEBackStrength:
                    // The task is read as IDataTaskRef<Int16?>, matching the generic argument
                    // stored by AddTransactionTask for the Int16? property.
                    this.FKEBackStrength = processType == ProcessType.Undo ? ((Phx.Components.Data.IDataTaskRef<Int16?>)dataTaskRef).OldValue : ((Phx.Components.Data.IDataTaskRef<Int16?>)dataTaskRef).NewValue;
                    break;

                case TableItemRefYcReportProperties.BrakeValue:
                    this.BrakeValue = processType == ProcessType.Undo ? ((Phx.Components.Data.IDataTaskRef<String>)dataTaskRef).OldValue : ((Phx.Components.Data.IDataTaskRef<String>)dataTaskRef).NewValue;
                    break;

                case TableItemRefYcReportProperties.BrakeBackWay:
                    // Read as IDataTaskRef<Int16?>, matching the Int16? type of BrakeBackWay as
                    // stored by AddTransactionTask.
                    this.BrakeBackWay = processType == ProcessType.Undo ? ((Phx.Components.Data.IDataTaskRef<Int16?>)dataTaskRef).OldValue : ((Phx.Components.Data.IDataTaskRef<Int16?>)dataTaskRef).NewValue;
                    break;

                case TableItemRefYcReportProperties.BrakeBackStrength:
                    // Read as IDataTaskRef<Double?>, matching the Double? type of
                    // BrakeBackStrength as stored by AddTransactionTask.
                    this.BrakeBackStrength = processType == ProcessType.Undo ? ((Phx.Components.Data.IDataTaskRef<Double?>)dataTaskRef).OldValue : ((Phx.Components.Data.IDataTaskRef<Double?>)dataTaskRef).NewValue;
                    break;

                case TableItemRefYcReportProperties.YarnKey:
                    this.YarnKey = processType == ProcessType.Undo ? ((Phx.Components.Data.IDataTaskRef<Phx.Components.Data.Key16>)dataTaskRef).OldValue : ((Phx.Components.Data.IDataTaskRef<Phx.Components.Data.Key16>)dataTaskRef).NewValue;
                    break;

                case TableItemRefYcReportProperties.Direction:
                    // Direction tasks carry the enum type itself, so the cast uses
                    // YarnFeedingDirection rather than an integer type.
                    this.Direction = processType == ProcessType.Undo ? ((Phx.Components.Data.IDataTaskRef<YarnFeedingDirection>)dataTaskRef).OldValue : ((Phx.Components.Data.IDataTaskRef<YarnFeedingDirection>)dataTaskRef).NewValue;
                    break;

                case TableItemRefYcReportProperties.FKENumber:
                    this.FKENumber = processType == ProcessType.Undo ? ((Phx.Components.Data.IDataTaskRef<String>)dataTaskRef).OldValue : ((Phx.Components.Data.IDataTaskRef<String>)dataTaskRef).NewValue;
                    break;

                case TableItemRefYcReportProperties.ByPass:
                    this.ByPass = processType == ProcessType.Undo ? ((Phx.Components.Data.IDataTaskRef<String>)dataTaskRef).OldValue : ((Phx.Components.Data.IDataTaskRef<String>)dataTaskRef).NewValue;
                    break;

                case TableItemRefYcReportProperties.Comment:
                    this.Comment = processType == ProcessType.Undo ? ((Phx.Components.Data.IDataTaskRef<String>)dataTaskRef).OldValue : ((Phx.Components.Data.IDataTaskRef<String>)dataTaskRef).NewValue;
                    break;

                // Any member of the enum that is not listed above ends the replay with
                // ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException();
                }
            }
        #endregion

        #region IDataContract Members

        /// <summary>
        /// Writes this row only for storage dataset version 3. The schema's dataset300 entry
        /// selects the format: -1 means the row is not stored and yields null, and any other number
        /// throws VersionNotFoundException naming the type and the number.
        /// </summary>
        public override YElement Save(IStorageSchema schema, YElement targetNode)
           {
            int dataSet = schema[StorageDataIdentifier.dataset300];
            switch (dataSet)
               {
                case -1:
                    return null;

                case 3:
                     {
                    // Each value is written only when it differs from its default (Key 0,
                    // FromLeft, null or empty string, no value). The attribute names t0 to t9 and
                    // q1 to q4 match the ones Load maps back to fields in version 3.
                    if (this.yarnCarrierKey.Key != 0)
                        {
                        targetNode.SetAttributeValue("t0", this.yarnCarrierKey.Key);
                        }
                    if (this.yarnColorKey.Key != 0)
                        {
                        targetNode.SetAttributeValue("t1", this.yarnColorKey.Key);
                        }
                    if (this.yarnKey.Key != 0)
                        {
                        targetNode.SetAttributeValue("t2", this.yarnKey.Key);
                        }
                    if (this.direction != YarnFeedingDirection.FromLeft)
                        {
                        targetNode.SetAttributeValue("t3", this.direction);
                        }
                    if (!String.IsNullOrEmpty(this.feedWheelFirstName))
                        {
                        targetNode.SetAttributeValue("t4", this.feedWheelFirstName);
                        }
                    if (!String.IsNullOrEmpty(this.feedWheelSecondName))
                        {
                        targetNode.SetAttributeValue("t5", this.feedWheelSecondName);
                        }
                    if (!String.IsNullOrEmpty(this.fkeNumber))
                        {
                        targetNode.SetAttributeValue("t6", this.fkeNumber);
                        }
                    if (!String.IsNullOrEmpty(this.fkeBrake))
                        {
                        targetNode.SetAttributeValue("t7", this.fkeBrake);
                        }
                    // HasValue gates the nullable output, so a stored 0 here is still written,
                    // unlike a Key of 0 above.
                    if (this.fkeBackStrength.HasValue)
                        {
                        targetNode.SetAttributeValue("t8", this.fkeBackStrength);
                        }
                    if (!String.IsNullOrEmpty(this.brakeValue))
                        {
                        targetNode.SetAttributeValue("t9", this.brakeValue);
                        }
                    if (this.brakeBackWay.HasValue)
                        {
                        targetNode.SetAttributeValue("q1", this.brakeBackWay);
                        }
                    if (this.brakeBackStrength.HasValue)
                        {
                        targetNode.SetAttributeValue("q2", this.brakeBackStrength);
                        }
                    if (!String.IsNullOrEmpty(this.byPass))
                        {
                        targetNode.SetAttributeValue("q3", this.byPass);
                        }
                    if (!String.IsNullOrEmpty(this.comment))
                        {
                        targetNode.SetAttributeValue("q4", this.comment);
                        }

                    // The base data is saved into a new pb element that is added as a child. Load
                    // looks for the same pb kind and hands it to base.Load.
                    targetNode.Add(base.Save(schema, new YElement("pb")));
                    // The version attribute v is written only when something else was written, so
                    // a row with nothing to store stays empty. Example: with only yarnKey set to
                    // Key 5, the node gets t2 set to 5, the pb child from the base, and v set to
                    // 3.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                        {
                        targetNode.SetAttributeValue("v", dataSet);
                        }
                    }
                     break;
                    default:
                        throw new System.Data.VersionNotFoundException(this.GetType().FullName + ": " + dataSet.ToString());
               }

            // Returns null when no attribute was set. Because v is added whenever a child exists,
            // a row whose only content is the pb child is still returned.
            return targetNode.HasAttributes ? targetNode : null;
            }

        /// <summary>
        /// Reads the row back according to its version attribute. Values go straight into the
        /// fields, bypassing the setters, so loading records no transaction tasks, marks nothing
        /// modified and raises no events. Attributes absent from the node leave the current field
        /// values in place.
        /// </summary>
        public override Boolean Load(YElement node)
           {
            int version = node.VersionAttribute();
            switch (version)
                {
                // A version of -1 is reported as a wrong node, and the load returns false.
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);

                    return false;
                // Version 1 reads only the t0 attribute, into feedWheelSecondName. The t2 and t3
                // kinds are accepted without effect, and any other attribute kind is passed over
                // without a warning.
                case 1:
                    {
                    for (XmlKind attributeKind = node.AttribIteratorXmlKindFirst(); attributeKind != XmlKind.NotExisting; attributeKind = node.AttribIteratorXmlKindNext())
                        {
                        switch (attributeKind)
                            {
                            case XmlKind.t0:
                                if (!node.AttribIteratorValue(out this.feedWheelSecondName))
                                    {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    }
                                break;
                            case XmlKind.t2:
                                break;
                            case XmlKind.t3:
                                break;
                            }
                        }

                    YElement childNode;
                    // Only pb children are loaded, and other children are passed over silently in
                    // this version. A failing base.Load stops the whole load with false.
                    for (XmlKind childKind = node.ElementIteratorXmlKindFirst(out childNode); childKind != XmlKind.NotExisting; childKind = node.ElementIteratorXmlKindNext(childNode))
                        {
                        if (childKind == XmlKind.pb && !base.Load(childNode))
                            {
                            return false;
                            }
                        }
                    }
                    break;
                // Version 2 handles attributes like version 1, except that t1 is also listed among
                // the kinds accepted without effect.
                case 2:
                    {
                    for (XmlKind attributeKind = node.AttribIteratorXmlKindFirst(); attributeKind != XmlKind.NotExisting; attributeKind = node.AttribIteratorXmlKindNext())
                        {
                        switch (attributeKind)
                            {
                            case XmlKind.t0:
                                if (!node.AttribIteratorValue(out this.feedWheelSecondName))
                                    {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    }
                                break;
                            case XmlKind.t1:
                                break;
                            case XmlKind.t2:
                                break;
                            case XmlKind.t3:
                                break;
                            }
                        }

                    YElement childNode;
                    for (XmlKind childKind = node.ElementIteratorXmlKindFirst(out childNode); childKind != XmlKind.NotExisting; childKind = node.ElementIteratorXmlKindNext(childNode))
                        {
                        if (childKind == XmlKind.pb && !base.Load(childNode))
                            {
                            return false;
                            }
                        }
                    }
                    break;
                case 3:
                    {
                    // Scratch buffers: the nullable numeric fields are parsed into these first, so
                    // a failed read reports an error and keeps the earlier value instead of
                    // overwriting it.
                    String directionText;
                    Int16 shortValue;
                    Double doubleValue;
                    for (XmlKind attributeKind = node.AttribIteratorXmlKindFirst(); attributeKind != XmlKind.NotExisting; attributeKind = node.AttribIteratorXmlKindNext())
                        {
                        switch (attributeKind)
                            {
                            // v holds the version already read by VersionAttribute, so it needs no
                            // handling here.
                            case XmlKind.v:
                                break;
                            case XmlKind.t0:
                                if (!node.AttribIteratorValue(out this.yarnCarrierKey))
                                    {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    }
                                break;
                            case XmlKind.t1:
                                if (!node.AttribIteratorValue(out this.yarnColorKey))
                                    {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    }
                                break;
                            case XmlKind.t2:
                                if (!node.AttribIteratorValue(out this.yarnKey))
                                    {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    }
                                break;
                            case XmlKind.t3:
                                // The attribute text is parsed by Enum.TryParse, which accepts
                                // member names and numeric text. On failure TryParse still writes
                                // the default YarnFeedingDirection into the field before the error
                                // is reported.
                                if (!node.AttribIteratorValue(out directionText)
                                    || !Enum.TryParse<YarnFeedingDirection>(directionText, out this.direction))
                                    {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    }
                                break;
                            case XmlKind.t4:
                                if (!node.AttribIteratorValue(out this.feedWheelFirstName))
                                    {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    }
                                break;
                            case XmlKind.t5:
                                if (!node.AttribIteratorValue(out this.feedWheelSecondName))
                                    {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    }
                                break;
                            case XmlKind.t6:
                                if (!node.AttribIteratorValue(out this.fkeNumber))
                                    {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    }
                                break;
                            case XmlKind.t7:
                                if (!node.AttribIteratorValue(out this.fkeBrake))
                                    {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    }
                                break;
                            case XmlKind.t8:
                                // shortValue is shared by t8 and q1, but each case assigns it only
                                // after its own successful read, so one attribute's number cannot
                                // carry over into the other field.
                                if (!node.AttribIteratorValue(out shortValue))
                                    {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    }
                                else
                                    {
                                    this.fkeBackStrength = shortValue;
                                    }
                                break;
                            case XmlKind.t9:
                                if (!node.AttribIteratorValue(out this.brakeValue))
                                    {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    }
                                break;
                            case XmlKind.q1:
                                if (!node.AttribIteratorValue(out shortValue))
                                    {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    }
                                else
                                    {
                                    this.brakeBackWay = shortValue;
                                    }
                                break;
                            // Read as Double to match the Double? field that Save writes as q2.
                            case XmlKind.q2:
                                if (!node.AttribIteratorValue(out doubleValue))
                                    {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    }
                                else
                                    {
                                    this.brakeBackStrength = doubleValue;
                                    }
                                break;
                            case XmlKind.q3:
                                if (!node.AttribIteratorValue(out this.byPass))
                                    {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    }
                                break;
                            case XmlKind.q4:
                                if (!node.AttribIteratorValue(out this.comment))
                                    {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    }
                                break;
                            // An unknown attribute gets a ValueIgnored warning, and the load
                            // carries on with the next attribute.
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, attributeKind, FileReport.WarningType.ValueIgnored);
                                break;
                            }
                        }

                    // In version 3, children other than pb are reported as ignored. A failing
                    // base.Load returns false at once, leaving the attributes already read in the
                    // fields.
                    YElement childNode;
                    for (XmlKind childKind = node.ElementIteratorXmlKindFirst(out childNode); childKind != XmlKind.NotExisting; childKind = node.ElementIteratorXmlKindNext(childNode))
                        {
                        if (childKind == XmlKind.pb)
                            {
                            if (!base.Load(childNode))
                                {
                                return false;
                                }
                            }
                        else
                            {
                            FileReportWriter.AddWarning(node.Name.LocalName, childNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                            }
                        }
                    }
                    break;

                // An unknown version is reported as VersionUnsupported, but the method still
                // returns true and leaves the fields unchanged.
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);

                    break;
                }

            return true;
            }
        #endregion
        }
   }
