/*
 * Represents one item of the GlobalSintralFunctionCall table kind: a name, an instruction code, a
 * description, a position, firmware and active flags, and a SintralUsedTableKeysData it owns. When
 * a value really changes, each property setter follows the same sequence: record the old and new
 * value as a transaction task, store the value, mark the owning table modified and raise change
 * notifications. Process replays such tasks for undo and redo by calling those setters again. The
 * main and sub index are not stored but decoded from the key on each read. Save and Load map this
 * class's fields to attributes of one node and delegate the base item's data to a pb child; Load
 * assigns the fields directly, so reading raises no tasks or notifications for them.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Helpers;
using Phx.Components.Data.PatternData.Messages;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables.TableExtensions;
using WeakEvent = Phx.Components.Infrastructure.WeakEvent;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;
using MultiPublish = Phx.Components.Infrastructure.EventAggregator;

namespace Phx.Components.Data.PatternData.Tables
{
    internal class TableItemRefGlobalSintralFunctionCall : TableItemRefBase, ITableItemRefGlobalSintralFunctionCall
    {
        #region own attributes

        /// <summary>
        /// Holds the TableItemChanged subscribers; the private FireTableItemChangedEvent raises it.
        /// </summary>
        private readonly WeakEvent tableItemChangedEvent = new WeakEvent();

        private string description = string.Empty;
        /// <summary>
        /// Raw stored name. The Name getter passes it through translation, while Save, Load and
        /// CopyTo work with this raw value.
        /// </summary>
        private string name = string.Empty;
        private string instructionCode = string.Empty;
        /// <summary>
        /// Created with the same owner as the item and moved together with it by Relocate. CopyTo,
        /// IsEqual and this class's Save leave it untouched.
        /// </summary>
        private readonly SintralUsedTableKeysData sintralUsedTableKeysData;
        private bool isFirmware;
        /// <summary>
        /// Null means no position is set; Save writes t2 only when it has a value.
        /// </summary>
        private SintralInstructionPosition? position;
        private bool isActive;

        #endregion

        #region constructor & destructor

        public TableItemRefGlobalSintralFunctionCall(TableRefBase modifyParent) : base(modifyParent)
        {
            // The keys data gets the same owner, so its changes are recorded against, and mark
            // modified, the same table as the item's own changes.
            sintralUsedTableKeysData = new SintralUsedTableKeysData(modifyParent);
        }

        /// <summary>
        /// Copy value from the current object to a target tableItemRef
        /// </summary>
        /// <returns>A copy of the current tableItemRef</returns>
        public override ITableItemRefBase PhxCloneIntern()
        {
            // The copy has no owner, so the setters CopyTo calls mark no table modified. Its keys
            // data is new and empty, and IsFirmware and IsActive stay false because CopyTo does
            // not transfer them.
            TableItemRefGlobalSintralFunctionCall newItem = new TableItemRefGlobalSintralFunctionCall(null);
            CopyTo(newItem, true);
            return newItem;
        }

        public ITableItemRefGlobalSintralFunctionCall PhxClone()
        {
            // PhxCloneIntern always builds this class, so the cast cannot fail.
            return (ITableItemRefGlobalSintralFunctionCall)this.PhxCloneIntern();
        }

        /// <summary>
        /// Handlers are stored in tableItemChangedEvent, and the event arguments name the property
        /// that changed.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefGlobalSintralFunctionCallProperties>> TableItemChanged
        {
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", Justification = "<Pending>")]
            add { tableItemChangedEvent.Add(value); }
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", Justification = "<Pending>")]
            remove { tableItemChangedEvent.Remove(value); }
        }
        #endregion


        #region public properties

        public override TableKind Kind => TableKind.GlobalSintralFunctionCall;

        /// <summary>
        /// Null when there is no owner or the owner is not an ITableRefGlobalSintralFunctionCall,
        /// as for a fresh clone.
        /// </summary>
        public ITableRefGlobalSintralFunctionCall Table => modifyParent as ITableRefGlobalSintralFunctionCall;

        // getter only
        public ISintralUsedTableKeysData SintralUsedTableKeysData => sintralUsedTableKeysData;

        // get only fields
        public ushort MainIndex
        {
            // Decoded from Key on every read, with nothing cached, so it follows key changes
            // immediately; SubIndex decodes the same way.
            get
            {
                GlobalSintralFunctionCallTableKeyExtension.GetGlobalSintralFunctionCallMainAndSubNumber(Key, out var mainKey, out var subKey);
                return mainKey;
            }
        }

        public GlobalSintralGroupMainIndex GroupIndex
        {
            get
            {
                // A main index that matches no named GlobalSintralGroupMainIndex member throws
                // InvalidEnumArgumentException instead of yielding an unnamed enum value.
                if (Enum.IsDefined(typeof(GlobalSintralGroupMainIndex), (int)MainIndex))
                {
                    return (GlobalSintralGroupMainIndex)MainIndex;
                }
                throw new InvalidEnumArgumentException("Unknown global sintral group index");
            }
        }

        public ushort SubIndex
        {
            get
            {
                GlobalSintralFunctionCallTableKeyExtension.GetGlobalSintralFunctionCallMainAndSubNumber(Key, out var mainKey, out var subKey);
                return subKey;
            }
        }

        /// <summary>
        /// Main items have sub index 0; any positive sub index marks a sub item.
        /// </summary>
        public bool IsSubItem => SubIndex > 0;

        [XmlIgnore]
        public bool IsFirmware
        {
            // An unchanged value returns early with no task, modified flag or event. The task is
            // recorded before the field changes so that it captures the previous value for undo.
            set
            {
                if (isFirmware != value)
                {
                    // write transaction task
                    AddTransactionTask(isFirmware, value, TableItemRefGlobalSintralFunctionCallProperties.IsFirmware);

                    isFirmware = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefGlobalSintralFunctionCallProperties.IsFirmware);
                }
            }
            get { return isFirmware; }
        }

        public string Description
        {
            set
            {
                // Compared with plain string equality here, while IsEqual compares descriptions
                // through CompareDescriptions.
                if (description != value)
                {
                    // write transaction task
                    AddTransactionTask(description, value, TableItemRefGlobalSintralFunctionCallProperties.Description);

                    description = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefGlobalSintralFunctionCallProperties.Description);
                }
            }
            get { return description; }
        }
        public string Name
        {
            set
            {
                // The comparison uses the raw field. Assigning the translated text that the getter
                // returned therefore counts as a change whenever translation altered it.
                if (name != value)
                {
                    // write transaction task
                    AddTransactionTask(name, value, TableItemRefGlobalSintralFunctionCallProperties.Name);

                    name = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefGlobalSintralFunctionCallProperties.Name);
                }
            }
            // The stored text is looked up through TranslationManager.GetTextByGID, and a null
            // result becomes an empty string. The getter can therefore return text different from
            // what was set.
            get { return Phx.Translation.TranslationManager.GetTextByGID.Invoke(name) ?? string.Empty; }
        }

        public string InstructionCode
        {
            get { return instructionCode; }
            set
            {
                // Besides the item's own event, a real change also publishes a
                // TableItemModifyMessage through MultiPublish; Position does the same, the other
                // setters do not.
                if (instructionCode != value)
                {
                    // write transaction task
                    AddTransactionTask(instructionCode, value, TableItemRefGlobalSintralFunctionCallProperties.InstructionCode);

                    // set new value
                    instructionCode = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefGlobalSintralFunctionCallProperties.InstructionCode);
                    MultiPublish.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        public SintralInstructionPosition? Position
        {
            get { return this.position; }
            set
            {
                // Nullable comparison: null to a value, a value to null, and one value to another
                // all count as changes.
                if (this.position != value)
                {
                    // write transaction task
                    this.AddTransactionTask(this.position, value, TableItemRefGlobalSintralFunctionCallProperties.Position);

                    // set new value
                    this.position = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefGlobalSintralFunctionCallProperties.Position);
                    MultiPublish.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public bool IsActive
        {
            get { return isActive; }
            set
            {
                // Save writes this flag only when it is true, and Load can also take it from the
                // pb child.
                if (isActive != value)
                {
                    // write transaction task
                    AddTransactionTask(isActive, value, TableItemRefGlobalSintralFunctionCallProperties.IsActive);

                    isActive = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefGlobalSintralFunctionCallProperties.IsActive);
                }
            }
        }

        #endregion

        public override void CopyTo(ITableItemRefBase item, bool withKey)
        {
            // Casts the target to this class, so passing an item of another type throws
            // InvalidCastException.
            CopyTo((TableItemRefGlobalSintralFunctionCall)item, withKey);
        }

        /// <summary>
        /// Copies the base fields first, then assigns through the target's setters, so each real
        /// change on the target is recorded and notified like an edit. Name is copied from the raw
        /// field, not from the translated getter, so the target translates it the same way. withKey
        /// defaults to false here, while PhxCloneIntern passes true.
        /// </summary>
        public void CopyTo(TableItemRefGlobalSintralFunctionCall target, bool withKey = false)
        {
            base.CopyTo(target, withKey);

            target.Description = description;
            target.Name = name;
            target.InstructionCode = instructionCode;
            target.Position = position;
        }

        public override bool IsEqual(ITableItemRefBase other)
        {
            // Only another item of this class can be equal. Base fields, IsFirmware, IsActive and
            // the used-table keys take no part in the comparison, and Name is compared after
            // translation.
            var otherItem = other as TableItemRefGlobalSintralFunctionCall;
            if (otherItem == null)
                return false;

            return
             otherItem.Name == Name &&
             otherItem.InstructionCode == InstructionCode &&
             otherItem.Position == Position &&
             otherItem.Description.CompareDescriptions(Description);
        }

        /// <summary>
        /// Moves the item and its keys data to the new table together, so later changes of either
        /// are reported there.
        /// </summary>
        internal override void Relocate(TableRefBase tableRefBase)
        {
            base.Relocate(tableRefBase);
            sintralUsedTableKeysData.Relocate(tableRefBase);
        }

        protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
        {
            // Maps a base property to this class's enum by member name. A base member with no
            // same-named member here makes Enum.Parse throw ArgumentException.
            FireTableItemChangedEvent((TableItemRefGlobalSintralFunctionCallProperties)Enum.Parse(typeof(TableItemRefGlobalSintralFunctionCallProperties), property.ToString()));
        }

        private void FireTableItemChangedEvent(TableItemRefGlobalSintralFunctionCallProperties property)
        {
            tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefGlobalSintralFunctionCallProperties>(property));
            // The item event always fires. The project-wide ParameterTableChangedMessage is
            // published only for a non-bare item while no loading or cloning is running; with no
            // table, the project passed is null.
            if ((!IsBare) && (!IoStatus.IsLoadingOrCloningActive))
            {
                Phx.Components.Infrastructure.EventAggregator.Publish<ParameterTableChangedMessage>(new ParameterTableChangedMessage((PatternProjectData)Table?.Presenter, this), false, "FireTableItemChangedEvent");
            }
        }

        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // The base replays its own properties first. Tasks whose property belongs to a
            // different enum are then left alone here.
            base.Process(dataTaskRef, processType);
            var propertyType = dataTaskRef.Property;
            if (propertyType is TableItemRefGlobalSintralFunctionCallProperties)
            {
                switch ((TableItemRefGlobalSintralFunctionCallProperties)propertyType)
                {
                    case TableItemRefGlobalSintralFunctionCallProperties.IsFirmware:
                        // Replay goes through the setters, so the value, the modified flag and the
                        // events update just as for a direct edit. A task whose value is already
                        // current does nothing.
                        IsFirmware = (processType == ProcessType.Undo) ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefGlobalSintralFunctionCallProperties.Description:
                        Description = (processType == ProcessType.Undo) ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefGlobalSintralFunctionCallProperties.Name:
                        Name = (processType == ProcessType.Undo) ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefGlobalSintralFunctionCallProperties.InstructionCode:
                        InstructionCode = (processType == ProcessType.Undo) ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefGlobalSintralFunctionCallProperties.Position:
                        this.Position = (processType == ProcessType.Undo) ? ((IDataTaskRef<SintralInstructionPosition?>)dataTaskRef).OldValue : ((IDataTaskRef<SintralInstructionPosition?>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefGlobalSintralFunctionCallProperties.IsActive:
                        IsActive = (processType == ProcessType.Undo) ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    default:
                        // An unhandled member of this enum throws.
                        throw new ArgumentOutOfRangeException();
                }
            }

        }

        /// <summary>
        /// The schema's dataset033 entry decides the format. Missing returns null without touching
        /// targetNode, 2 writes this format, and any other number throws VersionNotFoundException
        /// with the type name and the number.
        /// </summary>
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            const int version = 2; // StorageDataVersion.version2Int1 (other version's holder)

            if (schema[(StorageDataIdentifier.dataset033)] == (int)DataVersionState.Missing /* StorageDataVersion.versionNotSaved */)
            {
                return null;
            }
            else if (schema[(StorageDataIdentifier.dataset033)] == version)
            {
                // Empty values are left out, so on Load the matching fields keep whatever they
                // held. Name and instruction code go through SintralAndXmlConverter, which Load
                // reverses.
                if (!string.IsNullOrEmpty(name))
                {
                    targetNode.SetAttributeValue((object)"t0", (object)SintralAndXmlConverter.ConvertSintralToXml(name));
                }
                if (!string.IsNullOrEmpty(instructionCode))
                {
                    targetNode.SetAttributeValue((object)"t1", (object)SintralAndXmlConverter.ConvertSintralToXml(instructionCode));
                }
                if (position != null)
                {
                    // Written from the nullable enum; Load reads it back with Enum.TryParse.
                    targetNode.SetAttributeValue((object)"t2", position);
                }

                if (!string.IsNullOrEmpty(description))
                {
                    targetNode.SetAttributeValue((object)"t3", (object)description);
                }
                // Only true is written, so an absent t4 leaves the flag as it was on Load.
                if (isActive)
                {
                    targetNode.SetAttributeValue((object)"t4", isActive);
                }

                // The base item's data goes into a separate pb child below targetNode.
                targetNode.Add(base.Save(schema, new YElement("pb")));
                // The version is set whenever there is an attribute or a child. A node holding
                // only a pb child is therefore still returned, while a node left empty yields null
                // below.
                if (targetNode.HasAttributes || targetNode.HasElements)
                {
                    targetNode.SetAttributeValue((object)"v", (int)version);
                }
            }
            else
            {
                int storageDataVersion = schema[(StorageDataIdentifier.dataset033)];
                throw new System.Data.VersionNotFoundException(this.GetType().FullName + ": " + storageDataVersion.ToString());
            }

            if (!targetNode.HasAttributes)
            {
                return null;
            }
            return targetNode;
        }

        /// <summary>
        /// This class's fields are assigned directly, not through the setters, so reading records
        /// no tasks, marks nothing modified and raises no events for them. A version of -1 is
        /// reported as a wrong node, any version other than 2 as unsupported, and both return
        /// false.
        /// </summary>
        public override bool Load(YElement node)
        {
            switch (node.VersionAttribute())
            {
                case -1:
                    {
                        FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                        return false;
                    }
                case 2: // StorageDataVersion.version2Int1 (other version's holder)
                    {
                        for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.Unknown; xmlKind = node.AttribIteratorXmlKindNext())
                        {
                            switch (xmlKind)
                            {
                                // n3 is accepted without a warning and not read.
                                case XmlKind.Attrib_n3:
                                    break;
                                case XmlKind.Attrib_t0:
                                    if (node.AttribIteratorValue(out string nameText))
                                    {
                                        // Reverses the ConvertSintralToXml step that Save applied.
                                        name = SintralAndXmlConverter.ConvertXmlToSintral(nameText);
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case XmlKind.Attrib_t1:
                                    if (node.AttribIteratorValue(out string instructionCodeText))
                                    {
                                        instructionCode = SintralAndXmlConverter.ConvertXmlToSintral(instructionCodeText);
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;

                                case XmlKind.Attrib_t2:
                                    if (node.AttribIteratorValue(out string positionText))
                                    {
                                        // An unknown position name is reported and leaves position
                                        // unchanged.
                                        if (Enum.TryParse(positionText, out SintralInstructionPosition readPosition))
                                        {
                                            this.position = readPosition;
                                        }
                                        else
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                        }
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case XmlKind.Attrib_t3:
                                    // Reads straight into the description field.
                                    if (!node.AttribIteratorValue(out description))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case XmlKind.Attrib_t4:
                                    if (!node.AttribIteratorValue(out isActive))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }

                        //! always check for node to read. even if the node has no attributes
                        for (XmlKind xmlKind1 = node.ElementIteratorXmlKindFirst(out var elementRef), xmlKind2 = xmlKind1; xmlKind2 != XmlKind.Unknown; xmlKind2 = node.ElementIteratorXmlKindNext(elementRef))
                        {
                            // Only pb children are read; any other child is reported and skipped.
                            // A failed base load stops loading with false.
                            if (xmlKind2 == XmlKind.Node_pb)
                            {
                                if (!base.Load(elementRef))
                                {
                                    return false;
                                }
                                // If no t4 attribute set the flag, a t1 attribute on the pb child,
                                // when present, is parsed as the active flag. An unparsable value
                                // is reported and leaves the flag false, because bool.TryParse
                                // yields false on failure.
                                if (!isActive)
                                {
                                    var attributes = elementRef.Attribute("t1");
                                    if (attributes != null && !bool.TryParse(attributes.Value, out isActive))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributes.Name, FileReport.ErrorType.InvalidValue);
                                    }
                                }
                            }
                            else
                            {
                                FileReportWriter.AddWarning(node.Name.LocalName, elementRef.Name.LocalName, FileReport.WarningType.ValueIgnored);
                            }
                        }

                        break;
                    }
                default:
                    {
                        FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                        return false;
                    }
            }

            return true;
        }
    }
}
