/*
 * Holds one row of a Sintral function-call table on top of the key and state kept by
 * TableItemRefBase. The row's data is its name, instruction code, additional instruction, repeat
 * text, execution definition, description, color, flags and sort index. Each setter skips
 * unchanged values, adds a transaction task with AddTransactionTask, and raises the change event;
 * all setters except SortIndex's also mark the owning table modified. Process replays those tasks
 * for undo and redo by assigning back through the same setters. Save and Load write and read the
 * row as XML attributes in storage versions 2 and 3, with the base item's data in a nested child
 * element. Load writes fields directly, so it adds no transaction tasks and raises no events.
 */
using System;
using Phx.Components.Data.PatternData.Helpers;
using Phx.Components.Data.PatternData.Messages;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables.TableExtensions;
using Phx.Components.Infrastructure;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.Tables
{
    #region Interfaces
    #endregion Interfaces

    #region TableEntry
    /// <summary>
    /// Implements the <see cref="TableItemRefBase"/>
    /// </summary>
    /// <seealso cref="TableItemRefBase"/>
    internal class TableItemRefRowSintralFunctionCall : TableItemRefBase, ITableItemRefRowSintralFunctionCall
    {
        #region Fields
        /// <summary>
        /// The SintralUsedTableKeysData for this row. It is created against the same parent as the
        /// item and moved with it in Relocate.
        /// </summary>
        private readonly SintralUsedTableKeysData sintralUsedTableKeysData;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// The parent table is passed to the base as modifyParent and also handed to the
        /// SintralUsedTableKeysData, so both start attached to the same table. The parent may be
        /// null, as PhxCloneIntern shows; the setters reach it only through null-conditional calls.
        /// </summary>
        public TableItemRefRowSintralFunctionCall(TableRefBase modifyParent)
          : base(modifyParent)
        {
            sintralUsedTableKeysData = new SintralUsedTableKeysData(modifyParent);
        }
        #endregion Constructors

        #region IPhxCloneable<ITableItemRefBase> Members
        /// <summary>
        /// Builds a detached copy: the new item gets no parent table, and CopyTo is called with
        /// withKey true. Because the copy has no parent, the setters that CopyTo runs on it skip
        /// SetModified.
        /// </summary>
        public override ITableItemRefBase PhxCloneIntern()
        {
            TableItemRefRowSintralFunctionCall result = new(null);
            CopyTo(result, true);
            return result;
        }

        /// <summary>
        /// The cast cannot fail, because PhxCloneIntern always constructs this type.
        /// </summary>
        public ITableItemRefRowSintralFunctionCall PhxClone()
        {
            return (ITableItemRefRowSintralFunctionCall)PhxCloneIntern();
        }

        #endregion IPhxCloneable<ITableItemRefBase> Members

        #region Events
        /// <summary>
        /// Handlers are kept in tableItemChangedEvent rather than in a delegate field. The private
        /// FireTableItemChangedEvent raises them with the changed property as argument.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefRowSintralFunctionCallProperties>> TableItemChanged
        {
            add => tableItemChangedEvent.Add(value);
            remove => tableItemChangedEvent.Remove(value);
        }
        #endregion Events

        #region Properties
        /// <summary>
        /// Identifies this row type to code that handles items as TableItemRefBase.
        /// </summary>
        public override TableKind Kind => TableKind.RowSintralFunctionCall;
        /// <summary>
        /// Null when there is no parent or when the parent is not an
        /// ITableRefRowSintralFunctionCall, because of the as cast.
        /// </summary>
        public ITableRefRowSintralFunctionCall Table => modifyParent as ITableRefRowSintralFunctionCall;
        /// <summary>
        /// Exposes the instance created in the constructor. It is not touched by CopyTo, IsEqual,
        /// Save or Load here.
        /// </summary>
        public ISintralUsedTableKeysData SintralUsedTableKeysData => sintralUsedTableKeysData;

        /// <summary>
        /// XmlIgnore keeps IsFirmware out of System.Xml serialization. Save does not write it and
        /// CopyTo does not copy it, but Process can still undo and redo it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsFirmware
        {
            get
            {
                return isFirmware;
            }
            set
            {
                // Equal values return early, so a no-op assignment adds no task, marks nothing
                // modified and raises no event. The task is added while the field still holds the
                // old value; then the field changes, the parent is marked modified, and the event
                // fires last so handlers read the new value. The setters below repeat this order.
                if (isFirmware == value)
                    return;
                this.AddTransactionTask(isFirmware, value, TableItemRefRowSintralFunctionCallProperties.IsFirmware);
                isFirmware = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefRowSintralFunctionCallProperties.IsFirmware);
            }
        }

        public DataColor ItemColor
        {
            get
            {
                return itemColor;
            }
            set
            {
                // DataColor is compared with ==, so assigning an equal color is skipped like the
                // other values.
                if (itemColor == value)
                    return;
                this.AddTransactionTask(itemColor, value, TableItemRefRowSintralFunctionCallProperties.ItemColor);
                itemColor = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefRowSintralFunctionCallProperties.ItemColor);
            }
        }

        public bool IsFavorite
        {
            get
            {
                return isFavorite;
            }
            set
            {
                if (isFavorite == value)
                    return;
                this.AddTransactionTask(isFavorite, value, TableItemRefRowSintralFunctionCallProperties.IsFavorite);
                isFavorite = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefRowSintralFunctionCallProperties.IsFavorite);
            }
        }

        public bool IsOverwritable
        {
            get
            {
                return isOverwritable;
            }
            set
            {
                // isOverwritable starts true, so only false differs from the default; Save writes
                // t9 only in that case.
                if (isOverwritable == value)
                    return;
                this.AddTransactionTask(isOverwritable, value, TableItemRefRowSintralFunctionCallProperties.IsOverwritable);
                isOverwritable = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefRowSintralFunctionCallProperties.IsOverwritable);
            }
        }

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                // Strings compare by value with ==, so assigning an equal but separate string
                // instance is a no-op.
                if (description == value)
                    return;
                this.AddTransactionTask(description, value, TableItemRefRowSintralFunctionCallProperties.Description);
                description = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefRowSintralFunctionCallProperties.Description);
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                if (name == value)
                    return;
                this.AddTransactionTask(name, value, TableItemRefRowSintralFunctionCallProperties.Name);
                name = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefRowSintralFunctionCallProperties.Name);
            }
        }
        public string MatchingName
        {
            get
            {
                return matchingName;
            }
            set
            {
                // MatchingName is persisted only from storage version 3 on, as attribute s0.
                if (matchingName == value)
                    return;
                this.AddTransactionTask(matchingName, value, TableItemRefRowSintralFunctionCallProperties.MatchingName);
                matchingName = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefRowSintralFunctionCallProperties.MatchingName);
            }
        }

        public string InstructionCode
        {
            get
            {
                return instructionCode;
            }
            set
            {
                if (instructionCode == value)
                    return;
                this.AddTransactionTask(instructionCode, value, TableItemRefRowSintralFunctionCallProperties.InstructionCode);
                instructionCode = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefRowSintralFunctionCallProperties.InstructionCode);
            }
        }

        public string AdditionalInstruction
        {
            get
            {
                return additionalInstruction;
            }
            set
            {
                if (additionalInstruction == value)
                    return;
                this.AddTransactionTask(additionalInstruction, value, TableItemRefRowSintralFunctionCallProperties.AdditionalInstruction);
                additionalInstruction = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefRowSintralFunctionCallProperties.AdditionalInstruction);
            }
        }

        public string Repeat
        {
            get
            {
                // Repeat is held as text and, like Name, passes through ConvertSintralToXml when
                // saved.
                return repeat;
            }
            set
            {
                if (repeat == value)
                    return;
                this.AddTransactionTask(repeat, value, TableItemRefRowSintralFunctionCallProperties.Repeat);
                repeat = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefRowSintralFunctionCallProperties.Repeat);
            }
        }

        public SintralExecutionDefinitionType ExecutionDefinition
        {
            get
            {
                return executionDefinition;
            }
            set
            {
                // The field starts at the enum's zero value. Save writes this property in every
                // case, as t6.
                if (executionDefinition == value)
                    return;
                this.AddTransactionTask(executionDefinition, value, TableItemRefRowSintralFunctionCallProperties.ExecutionDefinition);
                executionDefinition = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefRowSintralFunctionCallProperties.ExecutionDefinition);
            }
        }

        /// <summary>
        /// XmlIgnore excludes SortIndex from System.Xml serialization, but Save writes it itself as
        /// t7 when it is not zero.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public ushort SortIndex
        {
            get
            {
                return sortIndex;
            }
            set
            {
                // Unlike the other setters, this one does not call SetModified on the parent. A
                // sort change alone therefore adds a task and fires the event without marking the
                // table modified.
                if (sortIndex == value)
                    return;
                this.AddTransactionTask(sortIndex, value, TableItemRefRowSintralFunctionCallProperties.SortIndex);
                sortIndex = value;
                FireTableItemChangedEvent(TableItemRefRowSintralFunctionCallProperties.SortIndex);
            }
        }
        #endregion Properties

        #region TableItemRefBase Overrides
        public override void CopyTo(ITableItemRefBase item, bool withKey)
        {
            // Hard cast: passing an item of another type throws InvalidCastException.
            CopyTo((TableItemRefRowSintralFunctionCall)item, withKey);
        }

        /// <summary>
        /// The base part is copied first, and withKey is passed on to it. The ten row properties
        /// then go through the target's public setters, so on an attached target each differing
        /// value takes the normal change path. IsFirmware, SortIndex and the
        /// SintralUsedTableKeysData are not transferred.
        /// </summary>
        public void CopyTo(TableItemRefRowSintralFunctionCall target, bool withKey = false)
        {
            base.CopyTo(target, withKey);

            target.ItemColor = itemColor;
            target.Description = description;
            target.Name = name;
            target.MatchingName = matchingName;
            target.InstructionCode = instructionCode;
            target.AdditionalInstruction = additionalInstruction;
            target.Repeat = repeat;
            target.ExecutionDefinition = executionDefinition;
            target.IsFavorite = isFavorite;
            target.IsOverwritable = isOverwritable;

        }

        /// <summary>
        /// Gives a row that has no color of its own one derived from its key; a color that was
        /// loaded or set earlier is kept. The field is written directly, so no task or event
        /// results.
        /// </summary>
        protected override void InitItemColorPerKey()
        {
            if (itemColor == DataColor.Empty)
                itemColor = Key.ToColor();
        }

        /// <summary>
        /// Relocates the base first, then points the SintralUsedTableKeysData at the same new table
        /// so both stay on one parent.
        /// </summary>
        internal override void Relocate(TableRefBase tableRefBase)
        {
            base.Relocate(tableRefBase);
            sintralUsedTableKeysData.Relocate(tableRefBase);
        }

        /// <summary>
        /// Compares content for this row type only: any other type yields false. Name,
        /// InstructionCode, AdditionalInstruction, Repeat and ExecutionDefinition must match
        /// exactly, and Description is compared through CompareDescriptions. Color, the flags,
        /// MatchingName, SortIndex and the key play no part.
        /// </summary>
        public override bool IsEqual(ITableItemRefBase other)
        {
            if (other is not TableItemRefRowSintralFunctionCall otherTableItemRefRowSintralFunctionCall)
                return false;
            return otherTableItemRefRowSintralFunctionCall.Name == Name
                    && otherTableItemRefRowSintralFunctionCall.InstructionCode == InstructionCode
                    && otherTableItemRefRowSintralFunctionCall.AdditionalInstruction == AdditionalInstruction
                    && otherTableItemRefRowSintralFunctionCall.Repeat == Repeat
                    && otherTableItemRefRowSintralFunctionCall.ExecutionDefinition == ExecutionDefinition
                    && otherTableItemRefRowSintralFunctionCall.Description.CompareDescriptions(Description);
        }

        /// <summary>
        /// Maps a base property value onto this class's enum by member name: the text from
        /// ToString() is parsed as a TableItemRefRowSintralFunctionCallProperties member. This lets
        /// base-level changes reach the same subscribers. Enum.Parse throws ArgumentException if
        /// the name has no counterpart here.
        /// </summary>
        protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
        {
            FireTableItemChangedEvent((TableItemRefRowSintralFunctionCallProperties)Enum.Parse(typeof(TableItemRefRowSintralFunctionCallProperties), property.ToString()));
        }
        #endregion TableItemRefBase Overrides
        
        #region Members
        /// <summary>
        /// Local subscribers are notified first, on every change. The aggregator message follows
        /// only when IsBare is false and no load or clone is active, so loads and clones publish no
        /// messages. If Table is null, the message is built with a null project.
        /// </summary>
        private void FireTableItemChangedEvent(TableItemRefRowSintralFunctionCallProperties property)
        {
            tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefRowSintralFunctionCallProperties>(property));
            if (!IsBare && !IoStatus.IsLoadingOrCloningActive)
                EventAggregator.Publish(new ParameterTableChangedMessage((PatternProjectData)Table?.Presenter, this), false, nameof(FireTableItemChangedEvent));
        }
        #endregion Members
        #region IDataTask Members

        /// <summary>
        /// Replays a recorded task. The base handles its own properties first, and a task whose
        /// Property is not of this class's enum stops there. For Undo the old value is assigned;
        /// for any other ProcessType, the new value.
        /// </summary>
        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            base.Process(dataTaskRef, processType);
            if (dataTaskRef.Property is not TableItemRefRowSintralFunctionCallProperties property)
                return;
            switch (property)
            {
                // Each case casts to IDataTaskRef of the property's own value type, so a task
                // recorded with another type throws InvalidCastException. Because assignment goes
                // through the public setters, a replay marks the parent modified and raises the
                // change event just like an edit.
                case TableItemRefRowSintralFunctionCallProperties.IsFirmware:
                    IsFirmware = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    break;
                case TableItemRefRowSintralFunctionCallProperties.Description:
                    Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                    break;
                case TableItemRefRowSintralFunctionCallProperties.IsFavorite:
                    IsFavorite = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    break;
                case TableItemRefRowSintralFunctionCallProperties.IsOverwritable:
                    IsOverwritable = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    break;

                case TableItemRefRowSintralFunctionCallProperties.Name:
                    Name = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                    break;
                case TableItemRefRowSintralFunctionCallProperties.MatchingName:
                    MatchingName = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                    break;
                case TableItemRefRowSintralFunctionCallProperties.InstructionCode:
                    InstructionCode = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                    break;
                case TableItemRefRowSintralFunctionCallProperties.AdditionalInstruction:
                    AdditionalInstruction = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                    break;
                case TableItemRefRowSintralFunctionCallProperties.Repeat:
                    Repeat = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                    break;
                case TableItemRefRowSintralFunctionCallProperties.ExecutionDefinition:
                    ExecutionDefinition = processType == ProcessType.Undo ? ((IDataTaskRef<SintralExecutionDefinitionType>)dataTaskRef).OldValue : ((IDataTaskRef<SintralExecutionDefinitionType>)dataTaskRef).NewValue;
                    break;
                case TableItemRefRowSintralFunctionCallProperties.SortIndex:
                    SortIndex = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                    break;
                // Key belongs to the base item but is replayed here under this class's enum.
                case TableItemRefRowSintralFunctionCallProperties.Key:
                    Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                    break;
                case TableItemRefRowSintralFunctionCallProperties.ItemColor:
                    ItemColor = processType == ProcessType.Undo ? ((IDataTaskRef<DataColor>)dataTaskRef).OldValue : ((IDataTaskRef<DataColor>)dataTaskRef).NewValue;
                    break;
                // Enum members without a case here throw ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        #endregion IDataTask Members

        #region IDataContract Members

        /// <summary>
        /// The schema supplies the format version for this data set, and -1 means the item is not
        /// saved, so null is returned. Each attribute is written only when it differs from its
        /// default. The base item is saved into a new child element named pb and added to the node.
        /// </summary>
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            int version = schema[StorageDataIdentifier.dataset039];
            if (version == -1)
                return null;
            switch (version)
            {
                // Version 2 layout, t0 to t9. Name, InstructionCode, AdditionalInstruction and
                // Repeat pass through ConvertSintralToXml; Description, the color hex,
                // ExecutionDefinition, SortIndex and the flags are written as they are. t6 is
                // written in every case, t8 only when IsFavorite is true, and t9 only when
                // IsOverwritable is false.
                case 2:
                    // Name
                    if (!string.IsNullOrEmpty(name))
                        targetNode.SetAttributeValue("t0", SintralAndXmlConverter.ConvertSintralToXml(name));
                    // InstructionCode
                    if (!string.IsNullOrEmpty(instructionCode))
                        targetNode.SetAttributeValue("t1", SintralAndXmlConverter.ConvertSintralToXml(instructionCode));
                    // AdditionalInstruction
                    if (!string.IsNullOrEmpty(additionalInstruction))
                        targetNode.SetAttributeValue("t2", SintralAndXmlConverter.ConvertSintralToXml(additionalInstruction));
                    // Description
                    if (!string.IsNullOrEmpty(description))
                        targetNode.SetAttributeValue("t3", description);
                    // ItemColor
                    if (itemColor != DataColor.Empty)
                        targetNode.SetAttributeValue("t4", itemColor.ToHex());
                    // Repeat
                    if (!string.IsNullOrEmpty(repeat))
                        targetNode.SetAttributeValue("t5", SintralAndXmlConverter.ConvertSintralToXml(repeat));
                    // ExecutionDefinition
                    if (true /* executionDefinition != SintralExecutionDefinitionType.None: other version, SintralExecutionDefinitionType holds no None */)
                        targetNode.SetAttributeValue("t6", executionDefinition);
                    // SortIndex
                    if (sortIndex != 0)
                        targetNode.SetAttributeValue("t7", sortIndex);
                    // IsFavorite
                    if (isFavorite)
                        targetNode.SetAttributeValue("t8", isFavorite);
                    // IsOverwritable
                    if (!isOverwritable)
                        targetNode.SetAttributeValue("t9", isOverwritable);
                                        
                    // Add base
                    targetNode.Add(base.Save(schema, new YElement("pb")));
                    // Versionattribute
                    if (targetNode.HasAttributes || targetNode.HasElements)
                        targetNode.SetAttributeValue("v", version);
                    break;

                // Version 3 writes the same t0 to t9 as version 2 and adds s0 for MatchingName. s0
                // is stored without Sintral conversion, matching how Load reads it back. Both
                // cases add v once the node has any attribute or child element.
                case 3:
                    // Name
                    if (!string.IsNullOrEmpty(name))
                        targetNode.SetAttributeValue("t0", SintralAndXmlConverter.ConvertSintralToXml(name));
                    // InstructionCode
                    if (!string.IsNullOrEmpty(instructionCode))
                        targetNode.SetAttributeValue("t1", SintralAndXmlConverter.ConvertSintralToXml(instructionCode));
                    // AdditionalInstruction
                    if (!string.IsNullOrEmpty(additionalInstruction))
                        targetNode.SetAttributeValue("t2", SintralAndXmlConverter.ConvertSintralToXml(additionalInstruction));
                    // Description
                    if (!string.IsNullOrEmpty(description))
                        targetNode.SetAttributeValue("t3", description);
                    // ItemColor
                    if (itemColor != DataColor.Empty)
                        targetNode.SetAttributeValue("t4", itemColor.ToHex());
                    // Repeat
                    if (!string.IsNullOrEmpty(repeat))
                        targetNode.SetAttributeValue("t5", SintralAndXmlConverter.ConvertSintralToXml(repeat));
                    // ExecutionDefinition
                    if (true /* executionDefinition != SintralExecutionDefinitionType.None: other version, SintralExecutionDefinitionType holds no None */)
                        targetNode.SetAttributeValue("t6", executionDefinition);
                    // SortIndex
                    if (sortIndex != 0)
                        targetNode.SetAttributeValue("t7", sortIndex);
                    // IsFavorite
                    if (isFavorite)
                        targetNode.SetAttributeValue("t8", isFavorite);
                    // IsOverwritable
                    if (!isOverwritable)
                        targetNode.SetAttributeValue("t9", isOverwritable);
                    // MatchingName
                    if (!string.IsNullOrEmpty(matchingName))
                        targetNode.SetAttributeValue("s0", matchingName);

                    // Add base
                    targetNode.Add(base.Save(schema, new YElement("pb")));
                    // Versionattribute
                    if (targetNode.HasAttributes || targetNode.HasElements)
                        targetNode.SetAttributeValue("v", version);
                    break;

                default:
                    // Schema versions other than 2 and 3 throw VersionNotFoundException naming
                    // this type and the version.
                    throw new System.Data.VersionNotFoundException(GetType().FullName + ": " + Convert.ToString(version));
            }

            // Callers get null instead of a node that carries no attributes.
            return targetNode.HasAttributes ? targetNode : null;
        }

        /// <summary>
        /// Reads a node written by Save. Values go straight into the fields, bypassing the setters,
        /// so loading adds no tasks, marks nothing modified and raises no events. It returns false
        /// only for a node without a version attribute or when the nested base item fails to load.
        /// Invalid values, unknown attributes and unsupported versions are reported through
        /// FileReportWriter, and loading goes on.
        /// </summary>
        public override bool Load(YElement node)
        {
            // data set 39
            int version = node.VersionAttribute();
            // A node with no version attribute is reported as WrongNode and rejected.
            if (version == -1)
            {
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            }
            switch (version)
            {
                case 2:
                case 3:
                    // Versions 2 and 3 share one reader. Attributes are identified by XmlKind, so
                    // any of them may be absent, and the field then keeps its prior value. The
                    // iterator is stateful: First and Next move it, and AttribIteratorValue reads
                    // the attribute it currently stands on.
                    for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.None; xmlKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (xmlKind)
                        {
                            //attTableKind 17582
                            case XmlKind.AttTableKind:
                                // The table-kind attribute is skipped without a warning.
                                continue;
                            // Name
                            //2582468
                            case XmlKind.AttSintralFunctionCallName:
                                {
                                    // If the read fails, an InvalidValue error is logged and name
                                    // keeps its previous value. Otherwise the text is turned back
                                    // with ConvertXmlToSintral, the inverse of what Save applies.
                                    if (!node.AttribIteratorValue(out string s))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    name = SintralAndXmlConverter.ConvertXmlToSintral(s);
                                }
                                continue;
                            // InstructionCode
                            //attSintralCode 2582617
                            case XmlKind.AttSintralCode:
                                {
                                    if (!node.AttribIteratorValue(out string s))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    instructionCode = SintralAndXmlConverter.ConvertXmlToSintral(s);
                                }
                                continue;
                            // AdditionalInstruction
                            //attSintralAdditionalCode 2582766
                            case XmlKind.AttSintralAdditionalCode:
                                {
                                    if (!node.AttribIteratorValue(out string s))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    additionalInstruction = SintralAndXmlConverter.ConvertXmlToSintral(s);
                                }
                                continue;
                            // Description
                            //attPlainText 2582915
                            case XmlKind.AttPlainText:
                                // description itself is the out target, so the call assigns the
                                // field even when it reports failure, unlike the string cases that
                                // read into a local first. The text is taken without Sintral
                                // conversion, matching Save.
                                if (!node.AttribIteratorValue(out description))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                continue;
                            case XmlKind.AttRgbColor:
                                {
                                    if (!node.AttribIteratorValue(out string s))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    try
                                    {
                                        // The DataColor constructor may throw on malformed text.
                                        // The exception is caught and InvalidValue logged, and
                                        // itemColor keeps its earlier value because the assignment
                                        // never completes.
                                        itemColor = new DataColor(s);
                                    }
                                    catch (Exception)
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                }
                                continue;
                            case XmlKind.AttSintralMacroBodyToExecute:
                                {
                                    if (!node.AttribIteratorValue(out string s))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    repeat = SintralAndXmlConverter.ConvertXmlToSintral(s);
                                }
                                continue;
                            // ExecutionDefinition
                            //attSintralFunctionCallEventProcessing 2583362
                            case XmlKind.AttSintralFunctionCallEventProcessing:
                                // Save writes the enum through SetAttributeValue, and TryParse
                                // reads that text back. TryParse assigns its out argument in every
                                // case, so text that fails to parse leaves executionDefinition at
                                // the enum's zero value, with an InvalidValue error logged.
                                if (!node.AttribIteratorValue(out string executionDefinitionString) || !Enum.TryParse(executionDefinitionString, out executionDefinition))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                continue;
                            case XmlKind.AttSintralFunctionCallEventSortIndex:
                                // sortIndex, isFavorite, isOverwritable and matchingName are
                                // likewise out targets, so each is assigned by its call even when
                                // the read fails.
                                if (!node.AttribIteratorValue(out sortIndex))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                continue;
                            // IsFavorite
                            //attIsFavorite 2583660
                            case XmlKind.AttIsFavorite:
                                if (!node.AttribIteratorValue(out isFavorite))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                continue;
                            // IsOverwritable
                            //attIsOverwritable 2583809
                            case XmlKind.AttIsOverwritable:
                                if (!node.AttribIteratorValue(out isOverwritable))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                continue;
                            //attSintralFunctionCallEventMatchingName 2560267
                            case XmlKind.AttSintralFunctionCallEventMatchingName:
                                // matchingName is read as plain text, the counterpart of Save
                                // writing s0 without conversion.
                                if (!node.AttribIteratorValue(out matchingName))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                continue;
                            default:
                                // Unknown attributes are logged as ignored, and reading continues.
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                continue;
                        }
                    }
                    // Child elements are walked with their own iterator, and the base item's
                    // element is handed to base.Load.
                    XmlKind elementKind = node.ElementIteratorXmlKindFirst(out YElement e);
                    while (elementKind != XmlKind.None)
                    {
                        switch (elementKind)
                        {
                            // TvtTableItemReference
                            //tvt_nmdTableItemRefBase 2501114
                            case XmlKind.TvtNmdTableItemRefBase:
                                // A failing base load aborts the whole load with false, unlike
                                // attribute errors.
                                if (!base.Load(e))
                                    return false;
                                break;
                            default:
                                // Other child elements are logged as ignored.
                                FileReportWriter.AddWarning(node.Name.LocalName, e.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                        elementKind = node.ElementIteratorXmlKindNext(e);
                    }
                    break;
                default:
                    // An unsupported version is logged, but the method still returns true, with
                    // every field left as it was.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }
            return true;
        }
        #endregion IDataContract Members

        /// <summary>
        /// Backing store for TableItemChanged handlers, raised by the private
        /// FireTableItemChangedEvent.
        /// </summary>
        private readonly WeakEvent tableItemChangedEvent = new WeakEvent();
        private DataColor itemColor = DataColor.Empty;
        private bool isFirmware;
        private bool isFavorite;
        /// <summary>
        /// Starts true; Save treats true as the default and writes t9 only for false.
        /// </summary>
        private bool isOverwritable = true;
        /// <summary>
        /// Strings start empty rather than null, so Save's IsNullOrEmpty checks skip unset values.
        /// </summary>
        private string description = string.Empty;
        private string name = string.Empty;
        private string instructionCode = string.Empty;
        private string additionalInstruction = string.Empty;
        private string repeat = string.Empty;
        private string matchingName = string.Empty;
        /// <summary>
        /// Zero is the default; Save omits t7 for it.
        /// </summary>
        private ushort sortIndex;
        private SintralExecutionDefinitionType executionDefinition;
    } // END TableItemRefRowSintralFunctionCall
    #endregion TableEntry
} // END namespace Phx.Components.Data.PatternData.Tables
