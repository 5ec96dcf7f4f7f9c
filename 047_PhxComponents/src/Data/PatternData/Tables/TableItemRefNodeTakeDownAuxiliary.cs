/*
 * Holds the settings of one take-down auxiliary row for one pattern key: a description, a nullable
 * open instruction, and three nullable byte values. Each of the four typed values is paired with
 * its own "empty" flag, and the flag and its value are stored and compared separately. Every
 * public setter does nothing when the value is unchanged. On a real change it records the old and
 * new value with the transaction manager, marks the parent table item modified, raises NodeChanged
 * and publishes a TableItemModifyMessage, in that order. Process replays such a recorded change,
 * Save and Load map the fields to attributes t0–t9 plus v, and CopyTo, IsEqual and
 * IsDifferentToMainNode copy or compare nodes field by field.
 */
namespace Phx.Components.Data.PatternData.Tables
{
    using System;
    using System.Data;
    using JetBrains.Annotations;
    using PatternProject;
    using Infrastructure;
    using Pattern;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using Data;
    using Newtonsoft.Json.Linq;
    using PatternData;
    using TableExtensions;
    using Translation;

    /// <summary>
    /// A node stays attached to a parent table item, and Relocate can change that parent, so the
    /// reference is not readonly; the pattern key passed to the constructor links the node to a
    /// single pattern.
    /// </summary>
    internal class TableItemRefNodeTakeDownAuxiliary : TableItemRefNodeBase, ITableItemRefNodeTakeDownAuxiliary
    {

        /// <summary>
        /// May be null. Setters then still change values but mark nothing modified, and
        /// PatternProject and FindSinglePattern return null.
        /// </summary>
        private TableItemRefTakeDownAuxiliary tableItemTakeDownAuxiliary;

        /// <summary>
        /// Backing store for NodeChanged; FireChangedEvent raises it with the id of the property
        /// that changed.
        /// </summary>
        [NotNull]
        private readonly WeakEvent changedEvent = new WeakEvent();

		                        /// <summary>
		                        /// Each value has an independent empty flag: no setter changes the
		                        /// partner field, so a value can be non-null while its flag says
		                        /// empty, and the comparison methods treat the two differently.
		                        /// </summary>
		                        private string description;
                                private TakeDownAuxiliaryOpenInstruction? takeDownAuxiliaryOpenInstruction;
                        private bool isTakeDownAuxiliaryOpenInstructionEmpty;
                private byte? rotationSpeed;
                        private bool isRotationSpeedEmpty;
                private byte? pressure;
                        private bool isPressureEmpty;
                private byte? systemNumber;
                        private bool isSystemNumberEmpty;
        
        /// <summary>
        /// Does not call InitDefaults, so fields stay null or false until InitDefaults or Load sets
        /// them; the key is later used by FindSinglePattern and written by Save as t0.
        /// </summary>
        public TableItemRefNodeTakeDownAuxiliary(TableItemRefTakeDownAuxiliary tableItemTakeDownAuxiliary, Key16 singlePatternKey)
        {
            this.tableItemTakeDownAuxiliary = tableItemTakeDownAuxiliary;
            this.singlePatternKey = singlePatternKey;
        }

        /// <summary>
        /// Subscribers receive the property id that changed, so one handler can react per field
        /// instead of reloading the whole node.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefNodeTakeDownAuxiliaryProperties>> NodeChanged
        {
            add => this.changedEvent.Add(value);
            remove => this.changedEvent.Remove(value);
        }

		[CanBeNull]
        internal TableItemRefTakeDownAuxiliary TableItemTakeDownAuxiliary => this.tableItemTakeDownAuxiliary;

        /// <summary>
        /// Writes the fields directly, bypassing the setters, so no undo entry is recorded, the
        /// parent is not marked modified and no event fires. Sets pressure 0, rotation speed 1,
        /// system number 10, open instruction Close and an empty description; the empty flags are
        /// left as they are.
        /// </summary>
        internal void InitDefaults()
        {
                        this.description = string.Empty;
                        this.pressure = 0;
                        this.rotationSpeed = 1;
                        this.systemNumber = 10;
                        this.takeDownAuxiliaryOpenInstruction = Tables.TakeDownAuxiliaryOpenInstruction.Close;
                    }
		
                        /// <summary>
                        /// The old value must be recorded before the field is overwritten; swapping
                        /// the two steps would store the new value as the old one and make undo a
                        /// no-op. Assigning the current value returns early, so it adds no undo
                        /// entry and raises no event.
                        /// </summary>
                        public string Description
        {
            get => description;
            set
            {
                if(description != value)
                {
                                           this.AddTransactionTask(this.description, value, TableItemRefNodeTakeDownAuxiliaryProperties.Description);
                                        description = value;
                    
                                                                               tableItemTakeDownAuxiliary?.SetModified();
					this.FireChangedEvent(TableItemRefNodeTakeDownAuxiliaryProperties.Description);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
                /// <summary>
                /// Nullable comparison treats null and Close as different, so clearing the
                /// instruction to null counts as a change and goes through the full notify
                /// sequence.
                /// </summary>
                public TakeDownAuxiliaryOpenInstruction? TakeDownAuxiliaryOpenInstruction
        {
            get => takeDownAuxiliaryOpenInstruction;
            set
            {
                if(takeDownAuxiliaryOpenInstruction != value)
                {
                                           this.AddTransactionTask(this.takeDownAuxiliaryOpenInstruction, value, TableItemRefNodeTakeDownAuxiliaryProperties.TakeDownAuxiliaryOpenInstruction);
                                        takeDownAuxiliaryOpenInstruction = value;
                    
                                                                               tableItemTakeDownAuxiliary?.SetModified();
					this.FireChangedEvent(TableItemRefNodeTakeDownAuxiliaryProperties.TakeDownAuxiliaryOpenInstruction);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
        /// <summary>
        /// The flag is a separate undoable property with its own transaction entry and event;
        /// toggling it leaves the instruction value untouched.
        /// </summary>
        public bool IsTakeDownAuxiliaryOpenInstructionEmpty
        {
            get => isTakeDownAuxiliaryOpenInstructionEmpty;
            set
            {
                if(isTakeDownAuxiliaryOpenInstructionEmpty != value)
                {
                                           this.AddTransactionTask(this.isTakeDownAuxiliaryOpenInstructionEmpty, value, TableItemRefNodeTakeDownAuxiliaryProperties.IsTakeDownAuxiliaryOpenInstructionEmpty);
                                        isTakeDownAuxiliaryOpenInstructionEmpty = value;
                    
                                                                               tableItemTakeDownAuxiliary?.SetModified();
					this.FireChangedEvent(TableItemRefNodeTakeDownAuxiliaryProperties.IsTakeDownAuxiliaryOpenInstructionEmpty);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
                /// <summary>
                /// The lifted byte? comparison makes null and 0 different, so setting 0 on a null
                /// field records a change; setting 5 when it is already 5 does nothing.
                /// </summary>
                public byte? RotationSpeed
        {
            get => rotationSpeed;
            set
            {
                if(rotationSpeed != value)
                {
                                           this.AddTransactionTask(this.rotationSpeed, value, TableItemRefNodeTakeDownAuxiliaryProperties.RotationSpeed);
                                        rotationSpeed = value;
                    
                                                                               tableItemTakeDownAuxiliary?.SetModified();
					this.FireChangedEvent(TableItemRefNodeTakeDownAuxiliaryProperties.RotationSpeed);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
        /// <summary>
        /// Independent of RotationSpeed; setting it to true does not clear the stored speed, which
        /// Save still writes as t3.
        /// </summary>
        public bool IsRotationSpeedEmpty
        {
            get => isRotationSpeedEmpty;
            set
            {
                if(isRotationSpeedEmpty != value)
                {
                                           this.AddTransactionTask(this.isRotationSpeedEmpty, value, TableItemRefNodeTakeDownAuxiliaryProperties.IsRotationSpeedEmpty);
                                        isRotationSpeedEmpty = value;
                    
                                                                               tableItemTakeDownAuxiliary?.SetModified();
					this.FireChangedEvent(TableItemRefNodeTakeDownAuxiliaryProperties.IsRotationSpeedEmpty);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
                /// <summary>
                /// Same change-and-notify sequence as the other setters; null is allowed and is
                /// saved as an empty t4 attribute.
                /// </summary>
                public byte? Pressure
        {
            get => pressure;
            set
            {
                if(pressure != value)
                {
                                           this.AddTransactionTask(this.pressure, value, TableItemRefNodeTakeDownAuxiliaryProperties.Pressure);
                                        pressure = value;
                    
                                                                               tableItemTakeDownAuxiliary?.SetModified();
					this.FireChangedEvent(TableItemRefNodeTakeDownAuxiliaryProperties.Pressure);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
        /// <summary>
        /// Kept separate from Pressure so a row can be marked empty while keeping its last pressure
        /// value.
        /// </summary>
        public bool IsPressureEmpty
        {
            get => isPressureEmpty;
            set
            {
                if(isPressureEmpty != value)
                {
                                           this.AddTransactionTask(this.isPressureEmpty, value, TableItemRefNodeTakeDownAuxiliaryProperties.IsPressureEmpty);
                                        isPressureEmpty = value;
                    
                                                                               tableItemTakeDownAuxiliary?.SetModified();
					this.FireChangedEvent(TableItemRefNodeTakeDownAuxiliaryProperties.IsPressureEmpty);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
                /// <summary>
                /// InitDefaults sets this to 10; any byte from 0 to 255 or null is accepted here
                /// without range checks.
                /// </summary>
                public byte? SystemNumber
        {
            get => systemNumber;
            set
            {
                if(systemNumber != value)
                {
                                           this.AddTransactionTask(this.systemNumber, value, TableItemRefNodeTakeDownAuxiliaryProperties.SystemNumber);
                                        systemNumber = value;
                    
                                                                               tableItemTakeDownAuxiliary?.SetModified();
					this.FireChangedEvent(TableItemRefNodeTakeDownAuxiliaryProperties.SystemNumber);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
        /// <summary>
        /// Its flag is written as t9 only when true, so a false flag is represented by the
        /// attribute being absent.
        /// </summary>
        public bool IsSystemNumberEmpty
        {
            get => isSystemNumberEmpty;
            set
            {
                if(isSystemNumberEmpty != value)
                {
                                           this.AddTransactionTask(this.isSystemNumberEmpty, value, TableItemRefNodeTakeDownAuxiliaryProperties.IsSystemNumberEmpty);
                                        isSystemNumberEmpty = value;
                    
                                                                               tableItemTakeDownAuxiliary?.SetModified();
					this.FireChangedEvent(TableItemRefNodeTakeDownAuxiliaryProperties.IsSystemNumberEmpty);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
	
        /// <summary>
        /// Walks parent, table, pattern project and pattern collection; a null at any step returns
        /// null instead of throwing.
        /// </summary>
        public ISinglePatternData FindSinglePattern()
        {

            var patternCollection = this.tableItemTakeDownAuxiliary?.Table?.PatternProject?.PatternCollection;
            if(patternCollection == null) return null;

            // Linear search over all single patterns of every order, matching on the inner Key
            // value; returns the first match, or null when no pattern carries this key.
            return patternCollection.SinglePatternsOfAllOrders.FirstOrDefault(singlePatternData => singlePatternData.Key.Key == this.singlePatternKey.Key);
        }


        /// <summary>
        /// Resolved through the parent on each call, so after Relocate it reflects the new parent's
        /// project, and it is null while the node has no parent or table.
        /// </summary>
        public override PatternProjectData PatternProject => this.tableItemTakeDownAuxiliary?.Table?.PatternProject;

        /// <summary>
        /// Goes through the target's public setters, so each field that actually differs records an
        /// undo entry and raises events on the target. The pattern key and parent are not copied.
        /// </summary>
        public void CopyTo(ITableItemRefNodeTakeDownAuxiliary target, bool withEmptyDescription)
        {
            
            // An empty or null description is copied only when withEmptyDescription is true; with
            // "" and false the target keeps its own description.
            if(!string.IsNullOrEmpty(description) || withEmptyDescription) target.Description = description;
            target.TakeDownAuxiliaryOpenInstruction = takeDownAuxiliaryOpenInstruction;
            target.IsTakeDownAuxiliaryOpenInstructionEmpty = isTakeDownAuxiliaryOpenInstructionEmpty;
            target.RotationSpeed = rotationSpeed;
            target.IsRotationSpeedEmpty = isRotationSpeedEmpty;
            target.Pressure = pressure;
            target.IsPressureEmpty = isPressureEmpty;
            target.SystemNumber = systemNumber;
            target.IsSystemNumberEmpty = isSystemNumberEmpty;
            
        }

        /// <summary>
        /// The direct cast throws InvalidCastException if the main node is another node type. A
        /// value difference counts only when this node's flag is false and its value is non-null,
        /// while a differing flag always counts.
        /// </summary>
        public bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase)
        {
            var mainNode = (TableItemRefNodeTakeDownAuxiliary) mainNodeBase;
            // Descriptions are compared by their translated text, ordinally; the check is skipped
            // when this node's description is null.
            if(this.description != null && string.CompareOrdinal(TranslationManager.GetTextByGID(this.description), TranslationManager.GetTextByGID(mainNode.description)) != 0) return true;
            // Example: this instruction null and main Close gives no difference here; this Open,
            // flag false, main Close returns true.
            if(!this.isTakeDownAuxiliaryOpenInstructionEmpty && this.takeDownAuxiliaryOpenInstruction != null  && this.takeDownAuxiliaryOpenInstruction != mainNode.takeDownAuxiliaryOpenInstruction) return true;
            if(this.isTakeDownAuxiliaryOpenInstructionEmpty != mainNode.isTakeDownAuxiliaryOpenInstructionEmpty) return true;
            // Example: rotation speed 3 with flag false against main 4 returns true; the same 3
            // with the flag true skips the value, and only the flag check below can still return
            // true.
            if(!this.isRotationSpeedEmpty && this.rotationSpeed != null  && this.rotationSpeed != mainNode.rotationSpeed) return true;
            if(this.isRotationSpeedEmpty != mainNode.isRotationSpeedEmpty) return true;
            if(!this.isPressureEmpty && this.pressure != null  && this.pressure != mainNode.pressure) return true;
            if(this.isPressureEmpty != mainNode.isPressureEmpty) return true;
            if(!this.isSystemNumberEmpty && this.systemNumber != null  && this.systemNumber != mainNode.systemNumber) return true;
            if(this.isSystemNumberEmpty != mainNode.isSystemNumberEmpty) return true;
            return false;
        }

        /// <summary>
        /// Compares every typed value and flag, plus the description.
        /// </summary>
        public bool IsEqual(ITableItemRefNodeBase other)
        {
            return this.IsEqualInternal(other, true);
        }

        /// <summary>
        /// Same field checks as IsEqual, but the descriptions may differ.
        /// </summary>
        public bool IsEqualWithoutDescription(ITableItemRefNodeBase other)
        {
            return this.IsEqualInternal(other, false);
        }


        /// <summary>
        /// Swaps the parent without an undo entry or event; later setter calls mark the new parent
        /// modified.
        /// </summary>
        internal void Relocate(TableItemRefTakeDownAuxiliary modifyEnqueue)
        {
            this.tableItemTakeDownAuxiliary = modifyEnqueue;
        }

        /// <summary>
        /// Raised after the field is updated, so handlers reading the property see the new value.
        /// </summary>
        private void FireChangedEvent(TableItemRefNodeTakeDownAuxiliaryProperties property)
        {
            this.changedEvent.FireEvent(this, new EventArgs<TableItemRefNodeTakeDownAuxiliaryProperties>(property));
        }

        /// <summary>
        /// When no transaction manager instance exists the change is not recorded. Process reads
        /// entries back as IDataTaskRef of string, byte?, bool or the nullable enum, matching the
        /// field types passed here.
        /// </summary>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        /// <summary>
        /// Returns false for null or any other node type. Unlike IsDifferentToMainNode it compares
        /// values exactly even when the empty flag is set, and it never compares the pattern key.
        /// </summary>
        private bool IsEqualInternal(ITableItemRefNodeBase other, bool withDescription)
        {
            if(!(other is TableItemRefNodeTakeDownAuxiliary otherTablePatternRow)) return false;
                            if(otherTablePatternRow.takeDownAuxiliaryOpenInstruction != this.takeDownAuxiliaryOpenInstruction) return false;
                if(otherTablePatternRow.isTakeDownAuxiliaryOpenInstructionEmpty != this.isTakeDownAuxiliaryOpenInstructionEmpty) return false;
                if(otherTablePatternRow.rotationSpeed != this.rotationSpeed) return false;
                if(otherTablePatternRow.isRotationSpeedEmpty != this.isRotationSpeedEmpty) return false;
                if(otherTablePatternRow.pressure != this.pressure) return false;
                if(otherTablePatternRow.isPressureEmpty != this.isPressureEmpty) return false;
                if(otherTablePatternRow.systemNumber != this.systemNumber) return false;
                if(otherTablePatternRow.isSystemNumberEmpty != this.isSystemNumberEmpty) return false;
                // Checked last and only on request, using the CompareDescriptions extension rather
                // than plain string equality.
                if(withDescription && !this.Description.CompareDescriptions(otherTablePatternRow.Description)) return false;

            return true;
        }

        /// <summary>
        /// Ignores entries whose property id belongs to another enum. Undo applies the old value;
        /// any other process type applies the new one.
        /// </summary>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            if(dataTaskRef.Property is TableItemRefNodeTakeDownAuxiliaryProperties property)
            {
                switch(property)
                {
                                        case TableItemRefNodeTakeDownAuxiliaryProperties.Description:
                        // Assigning through the public setter marks the parent modified, fires
                        // NodeChanged and publishes the modify message, exactly like a user edit.
                        this.Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>) dataTaskRef).OldValue : ((IDataTaskRef<string>) dataTaskRef).NewValue;
                        break;
                    case TableItemRefNodeTakeDownAuxiliaryProperties.Pressure:
                        this.Pressure = processType == ProcessType.Undo ? ((IDataTaskRef<byte?>) dataTaskRef).OldValue : ((IDataTaskRef<byte?>) dataTaskRef).NewValue;
                        break;
                    case TableItemRefNodeTakeDownAuxiliaryProperties.IsPressureEmpty:
                        this.IsPressureEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>) dataTaskRef).OldValue : ((IDataTaskRef<bool>) dataTaskRef).NewValue;
                        break;
                    case TableItemRefNodeTakeDownAuxiliaryProperties.RotationSpeed:
                        this.RotationSpeed = processType == ProcessType.Undo ? ((IDataTaskRef<byte?>) dataTaskRef).OldValue : ((IDataTaskRef<byte?>) dataTaskRef).NewValue;
                        break;
                    case TableItemRefNodeTakeDownAuxiliaryProperties.IsRotationSpeedEmpty:
                        this.IsRotationSpeedEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>) dataTaskRef).OldValue : ((IDataTaskRef<bool>) dataTaskRef).NewValue;
                        break;
                    case TableItemRefNodeTakeDownAuxiliaryProperties.SystemNumber:
                        this.SystemNumber = processType == ProcessType.Undo ? ((IDataTaskRef<byte?>) dataTaskRef).OldValue : ((IDataTaskRef<byte?>) dataTaskRef).NewValue;
                        break;
                    case TableItemRefNodeTakeDownAuxiliaryProperties.IsSystemNumberEmpty:
                        this.IsSystemNumberEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>) dataTaskRef).OldValue : ((IDataTaskRef<bool>) dataTaskRef).NewValue;
                        break;
                    case TableItemRefNodeTakeDownAuxiliaryProperties.TakeDownAuxiliaryOpenInstruction:
                        this.TakeDownAuxiliaryOpenInstruction = processType == ProcessType.Undo ? ((IDataTaskRef<TakeDownAuxiliaryOpenInstruction?>) dataTaskRef).OldValue : ((IDataTaskRef<TakeDownAuxiliaryOpenInstruction?>) dataTaskRef).NewValue;
                        break;
                    case TableItemRefNodeTakeDownAuxiliaryProperties.IsTakeDownAuxiliaryOpenInstructionEmpty:
                        this.IsTakeDownAuxiliaryOpenInstructionEmpty = processType == ProcessType.Undo ? ((IDataTaskRef<bool>) dataTaskRef).OldValue : ((IDataTaskRef<bool>) dataTaskRef).NewValue;
                        break;
                    // A property id of this enum with no case here throws instead of being skipped
                    // silently.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }


        /// <summary>
        /// The schema decides the format version: -1 means this dataset is not saved and null is
        /// returned, 1 is the only version written, and any other value throws
        /// VersionNotFoundException.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            var version = schema[StorageDataIdentifier.dataset226];
            if(version == -1) return null;

            if(version == 1)
            {
                // A key of 0 is not written, so Load leaves the key it already has.
                if(this.singlePatternKey.Key != 0) targetNode.SetAttributeValue("t0", this.singlePatternKey.Key);
                // Nullable ToString yields "" for null, so a missing instruction is written as an
                // empty t1 that Load reads back as null; the description is written as t2 only
                // when non-empty.
                targetNode.SetAttributeValue("t1", this.takeDownAuxiliaryOpenInstruction.ToString());                if(!string.IsNullOrEmpty(this.description)) targetNode.SetAttributeValue("t2", this.description);
                // Numbers are written as decimal text, e.g. rotation speed 12 becomes "12", and
                // null becomes "".
                targetNode.SetAttributeValue("t3", this.rotationSpeed.ToString());
                targetNode.SetAttributeValue("t4", this.pressure.ToString());
                targetNode.SetAttributeValue("t5", this.systemNumber.ToString());
                // Flags are written only when true; Load never clears a flag, so a false flag
                // depends on the field already being false before loading.
                if(this.isTakeDownAuxiliaryOpenInstructionEmpty) targetNode.SetAttributeValue("t6", this.isTakeDownAuxiliaryOpenInstructionEmpty);
                if(this.isRotationSpeedEmpty) targetNode.SetAttributeValue("t7", this.isRotationSpeedEmpty);
                if(this.isPressureEmpty) targetNode.SetAttributeValue("t8", this.isPressureEmpty);
                if(this.isSystemNumberEmpty) targetNode.SetAttributeValue("t9", this.isSystemNumberEmpty);
                // The version attribute is added only when something was written, and the node is
                // returned only when it has attributes.
                if(targetNode.HasAttributes || targetNode.HasElements) targetNode.SetAttributeValue("v", version);
            }
            else throw new VersionNotFoundException(this.GetType().FullName + ": " + version);

            return targetNode.HasAttributes ? targetNode : null;
        }

        /// <summary>
        /// Rejects any version other than 1 with a report error and returns false before touching
        /// any field.
        /// </summary>
        public bool Load(YElement node)
        {
            if(node.VersionAttribute() != 1)
            {
                Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                return false;
            }



            // Attributes are handled in the order the iterator yields them; an attribute that is
            // absent leaves the current field value unchanged.
            for(XmlKind attrib = node.AttribIteratorXmlKindFirst(); attrib != XmlKind.None; attrib = node.AttribIteratorXmlKindNext())
            {
                switch(attrib)
                {
                                        case XmlKind.v:
                        break;

                    case XmlKind.t0:
                        // Parses directly into the pattern key, so the key changes as soon as t0
                        // parses successfully.
                        if(!node.AttribIteratorValue(out this.singlePatternKey))
                            Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, attrib, FileReport.ErrorType.InvalidValue);
                        break;
                    // "" maps to null, as Save writes it. Enum.TryParse is case-sensitive and also
                    // accepts numeric strings; a failed parse reports InvalidValue and keeps the
                    // previous instruction.
                    case XmlKind.t1:
                                                string dataSourcetakeDownAuxiliaryOpenInstruction;
                        if(!node.AttribIteratorValue(out dataSourcetakeDownAuxiliaryOpenInstruction))
                        {
                            Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, attrib, FileReport.ErrorType.InvalidValue);
                        }
                        else if(string.IsNullOrEmpty(dataSourcetakeDownAuxiliaryOpenInstruction))
                        {
                            this.takeDownAuxiliaryOpenInstruction = null;
                        }
                        else if(!Enum.TryParse(dataSourcetakeDownAuxiliaryOpenInstruction, out TakeDownAuxiliaryOpenInstruction tmptakeDownAuxiliaryOpenInstruction))
                        {
                            Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, attrib, FileReport.ErrorType.InvalidValue);
                        }
                        else this.takeDownAuxiliaryOpenInstruction = tmptakeDownAuxiliaryOpenInstruction;
                        break;
                    case XmlKind.t2:
                                                // Read straight into the field with no setter, so
                                                // loading adds no undo entry and fires no event.
                                                if(!node.AttribIteratorValue(out this.description))
                            Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, attrib, FileReport.ErrorType.InvalidValue);
                        break;
                    // "" maps to null. byte.TryParse rejects values such as "256" or "-1", which
                    // reports InvalidValue and leaves the speed unchanged.
                    case XmlKind.t3:
                                                string dataSourcerotationSpeed;
                        if(!node.AttribIteratorValue(out dataSourcerotationSpeed))
                        {
                            Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, attrib, FileReport.ErrorType.InvalidValue);
                        }
                        else if(string.IsNullOrEmpty(dataSourcerotationSpeed))
                        {
                            this.rotationSpeed = null;
                        }
                        else if(!byte.TryParse(dataSourcerotationSpeed, out byte tmprotationSpeed))
                        {
                            Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, attrib, FileReport.ErrorType.InvalidValue);
                        }
                        else this.rotationSpeed = tmprotationSpeed;
                        break;
                    // Same scheme as t3: "" gives null, "7" gives 7, and out-of-range text reports
                    // an error and keeps the old pressure.
                    case XmlKind.t4:
                                                string dataSourcepressure;
                        if(!node.AttribIteratorValue(out dataSourcepressure))
                        {
                            Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, attrib, FileReport.ErrorType.InvalidValue);
                        }
                        else if(string.IsNullOrEmpty(dataSourcepressure))
                        {
                            this.pressure = null;
                        }
                        else if(!byte.TryParse(dataSourcepressure, out byte tmppressure))
                        {
                            Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, attrib, FileReport.ErrorType.InvalidValue);
                        }
                        else this.pressure = tmppressure;
                        break;
                    // Same scheme as t3 and t4 for the system number.
                    case XmlKind.t5:
                                                string dataSourcesystemNumber;
                        if(!node.AttribIteratorValue(out dataSourcesystemNumber))
                        {
                            Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, attrib, FileReport.ErrorType.InvalidValue);
                        }
                        else if(string.IsNullOrEmpty(dataSourcesystemNumber))
                        {
                            this.systemNumber = null;
                        }
                        else if(!byte.TryParse(dataSourcesystemNumber, out byte tmpsystemNumber))
                        {
                            Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, attrib, FileReport.ErrorType.InvalidValue);
                        }
                        else this.systemNumber = tmpsystemNumber;
                        break;
                    // Flags are read only when present; as Save writes only true flags, this sets
                    // the flag to true.
                    case XmlKind.t6:
                                                if(!node.AttribIteratorValue(out this.isTakeDownAuxiliaryOpenInstructionEmpty))
                            Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, attrib, FileReport.ErrorType.InvalidValue);
                        break;
                    case XmlKind.t7:
                                                if(!node.AttribIteratorValue(out this.isRotationSpeedEmpty))
                            Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, attrib, FileReport.ErrorType.InvalidValue);
                        break;
                    case XmlKind.t8:
                                                if(!node.AttribIteratorValue(out this.isPressureEmpty))
                            Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, attrib, FileReport.ErrorType.InvalidValue);
                        break;
                    case XmlKind.t9:
                                                if(!node.AttribIteratorValue(out this.isSystemNumberEmpty))
                            Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, attrib, FileReport.ErrorType.InvalidValue);
                        break;

                    // An unknown attribute produces a ValueIgnored warning and loading goes on.
                    default:
                        Data.PatternData.FileReportWriter.AddWarning(node.Name.LocalName, attrib, FileReport.WarningType.ValueIgnored);
                        break;
                }
            }
            // Returns true even when individual attributes reported errors; only a wrong version
            // makes Load return false.
            return true;
        }

    }
}
