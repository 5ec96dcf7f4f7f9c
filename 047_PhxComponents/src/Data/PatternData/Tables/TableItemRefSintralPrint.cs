/*
 * Holds one Sintral print table row: a color, IsFirmware, IsFavorite and IsOverwritable flags, a
 * description, a matching name, a sort index, and an instruction, command and execution
 * definition. Each setter records an undo task and raises the change event, and most also mark the
 * owning table modified. Changes to instruction, command and execution definition also publish a
 * TableItemModifyMessage. Raising the change event publishes a ParameterTableChangedMessage unless
 * the item is bare or a load or clone is running. Process replays undo tasks through the setters,
 * while Save and Load map the fields to attributes t0 to t8 plus a "pb" child for the base state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Phx.Components.Data.PatternData.Messages;
using Phx.Components.Data.PatternData.Tables.TableExtensions;
using Phx.Components.Infrastructure;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Phx.Components.Data.PatternData.Tables;

internal class TableItemRefSintralPrint : TableItemRefBase, ITableItemRefSintralPrint
{
    /// <summary>
    /// Holds the TableItemChanged subscribers, which the event accessors add and remove and
    /// FireTableItemChangedEvent raises.
    /// </summary>
    private readonly WeakEvent tableItemChangedEvent = new WeakEvent();
    private bool isFirmware;
    /// <summary>
    /// Empty marks "no color chosen". InitItemColorPerKey fills in only Empty, and Save omits t0
    /// while the color is Empty.
    /// </summary>
    private Phx.Components.Data.DataColor itemColor = Phx.Components.Data.DataColor.Empty;
    private bool isFavorite;
    /// <summary>
    /// Starts true, and Save writes t7 only when it is false. A file without t7 therefore leaves
    /// the value true after loading.
    /// </summary>
    private bool isOverwritable = true;
    private string description = string.Empty;
    /// <summary>
    /// 0 is the default. Save writes t2 only when it is non-zero.
    /// </summary>
    private ushort sortIndex;
    private string instruction = string.Empty;
    private string command = string.Empty;
    /// <summary>
    /// The zero value counts as the default and is left out of the saved attributes.
    /// </summary>
    private SintralExecutionDefinitionType executionDefinition;
    private string matchingName = string.Empty;


    public TableItemRefSintralPrint(TableRefBase modifyParent)
        : base(modifyParent)
    {
    }

    public override ITableItemRefBase PhxCloneIntern()
    {
        // A null parent means the setters called by CopyTo have no table to mark modified.
        TableItemRefSintralPrint tableItemRefSintralPrint = new TableItemRefSintralPrint(null);
        // withKey true copies the key too, so the clone carries the same key as this row.
        CopyTo(tableItemRefSintralPrint, withKey: true);
        return tableItemRefSintralPrint;
    }

    public ITableItemRefSintralPrint PhxClone()
    {
        return (ITableItemRefSintralPrint)PhxCloneIntern();
    }

    public event EventHandler<EventArgs<TableItemRefSintralPrintProperties>> TableItemChanged
    {
        add
        {
            tableItemChangedEvent.Add(value);
        }
        remove
        {
            tableItemChangedEvent.Remove(value);
        }
    }

    public override TableKind Kind => TableKind.SintralPrint;

    protected override void InitItemColorPerKey()
    {
        // A color that was loaded or assigned is kept. Only an unset color is derived from Key, so
        // calling this again changes nothing once a color exists.
        if (itemColor == DataColor.Empty)
        {
            itemColor = Key.ToColor();
        }
    }

    [XmlIgnore]
    public bool IsFirmware
    {
        get
        {
            return isFirmware;
        }

        set
        {
            // Each setter returns without effect when the value is unchanged, so repeated
            // assignment creates no extra undo tasks or events.
            if (isFirmware != value)
            {
                // The old value is captured before the field changes, which is what allows Process
                // to restore it on undo.
                this.AddTransactionTask(isFirmware, value, TableItemRefSintralPrintProperties.IsFirmware);
                isFirmware = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefSintralPrintProperties.IsFirmware);
            }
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
            if (itemColor != value)
            {
                this.AddTransactionTask(itemColor, value, TableItemRefSintralPrintProperties.ItemColor);
                itemColor = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefSintralPrintProperties.ItemColor);
            }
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
            if (isFavorite != value)
            {
                this.AddTransactionTask(isFavorite, value, TableItemRefSintralPrintProperties.IsFavorite);
                isFavorite = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefSintralPrintProperties.IsFavorite);
            }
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
            if (isOverwritable != value)
            {
                this.AddTransactionTask(isOverwritable, value, TableItemRefSintralPrintProperties.IsOverwritable);
                isOverwritable = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefSintralPrintProperties.IsOverwritable);
            }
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
            if (description != value)
            {
                this.AddTransactionTask(description, value, TableItemRefSintralPrintProperties.Description);
                description = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefSintralPrintProperties.Description);
            }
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
            if (matchingName != value)
            {
                this.AddTransactionTask(matchingName, value, TableItemRefSintralPrintProperties.MatchingName);
                matchingName = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefSintralPrintProperties.MatchingName);
            }
        }
    }
    
    [XmlIgnore]
    public ushort SortIndex
    {
        get
        {
            return sortIndex;
        }

        set
        {
            if (sortIndex != value)
            {
                this.AddTransactionTask(sortIndex, value, TableItemRefSintralPrintProperties.SortIndex);
                sortIndex = value;
                FireTableItemChangedEvent(TableItemRefSintralPrintProperties.SortIndex);
            }
        }
    }

    public string Instruction
    {
        get
        {
            return instruction;
        }

        set
        {
            if (instruction != value)
            {
                this.AddTransactionTask(instruction, value, TableItemRefSintralPrintProperties.Instruction);
                instruction = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefSintralPrintProperties.Instruction);
                // Besides the change event, this publishes a TableItemModifyMessage for this row.
                // The Command and ExecutionDefinition setters do the same; the other properties do
                // not.
                EventAggregator.MultiPublish<TableItemModifyMessage>(new TableItemModifyMessage(this));
            }
        }
    }

    public string Command
    {
        get
        {
            return command;
        }

        set
        {
            if (command != value)
            {
                this.AddTransactionTask(command, value, TableItemRefSintralPrintProperties.Command);
                command = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefSintralPrintProperties.Command);
                EventAggregator.MultiPublish<TableItemModifyMessage>(new TableItemModifyMessage(this));
            }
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
            if (executionDefinition != value)
            {
                this.AddTransactionTask(executionDefinition, value, TableItemRefSintralPrintProperties.ExecutionDefinition);
                executionDefinition = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefSintralPrintProperties.ExecutionDefinition);
                EventAggregator.MultiPublish<TableItemModifyMessage>(new TableItemModifyMessage(this));
            }
        }
    }

    public override void CopyTo(ITableItemRefBase item, bool withKey)
    {
        // Casts to this class, so an item of another table kind throws InvalidCastException.
        CopyTo((TableItemRefSintralPrint)item, withKey);
    }

    public void CopyTo(TableItemRefSintralPrint target, bool withKey = false)
    {
        // The base state is copied first. The listed fields then go through the setters, so each
        // value that differs records an undo task on the target and raises that setter's events,
        // including the TableItemModifyMessage for instruction, command and execution definition.
        base.CopyTo(target, withKey);
        target.ItemColor = itemColor;
        target.IsFavorite = isFavorite;
        target.IsOverwritable = isOverwritable;
        target.Description = description;
        target.MatchingName = matchingName;
        target.Instruction = instruction;
        target.Command = command;
        target.ExecutionDefinition = executionDefinition;
    }

    public override bool IsEqual(ITableItemRefBase other)
    {
        // An item of any other class is never equal.
        if (other is not TableItemRefSintralPrint tableItemRefSintralPrint)
            return false;

        // Only command, instruction, execution definition and description take part. Color, flags,
        // sort index and matching name do not. The description goes through CompareDescriptions
        // rather than plain string equality.
        return tableItemRefSintralPrint.Command == Command
           && tableItemRefSintralPrint.Instruction == Instruction
           && tableItemRefSintralPrint.ExecutionDefinition == ExecutionDefinition
           && tableItemRefSintralPrint.Description.CompareDescriptions(Description);
    }

    protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
    {
        // Maps a base property to the member of this class's enum with the same name. Enum.Parse
        // throws ArgumentException when the name is missing, so every base property name must also
        // exist in TableItemRefSintralPrintProperties.
        FireTableItemChangedEvent((TableItemRefSintralPrintProperties)Enum.Parse(typeof(TableItemRefSintralPrintProperties), property.ToString()));
    }

    private void FireTableItemChangedEvent(TableItemRefSintralPrintProperties property)
    {
        // Direct subscribers are notified first and always, even during loading or cloning.
        tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefSintralPrintProperties>(property));
        // The broadcast message is held back for bare items and while IoStatus reports a load or
        // clone in progress, so bulk operations don't publish one message per field.
        if (!IsBare && !IoStatus.IsLoadingOrCloningActive)
        {
            // Table?.Presenter is null when Table is null, so the message then carries no project.
            EventAggregator.Publish(new ParameterTableChangedMessage((Phx.Components.Data.PatternData.PatternProject.PatternProjectData)Table?.Presenter, this), propertyName: nameof(FireTableItemChangedEvent));
        }
    }

    public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        base.Process(dataTaskRef, processType);

        // Tasks for a base property have already been handled by base.Process and stop here.
        if (dataTaskRef.Property is not TableItemRefSintralPrintProperties property)
        {
            return;
        }

        switch (property)
        {
            case TableItemRefSintralPrintProperties.IsFirmware:
                // Undo applies OldValue and redo NewValue. Each case casts the task to the value
                // type its setter recorded, for example IDataTaskRef<ushort> for SortIndex, so a
                // property and its recorded type must match or the cast throws.
                IsFirmware = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                break;

            case TableItemRefSintralPrintProperties.ItemColor:
                ItemColor = processType == ProcessType.Undo ? ((IDataTaskRef<DataColor>)dataTaskRef).OldValue : ((IDataTaskRef<DataColor>)dataTaskRef).NewValue;
                break;

            case TableItemRefSintralPrintProperties.IsFavorite:
                IsFavorite = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                break;

            case TableItemRefSintralPrintProperties.IsOverwritable:
                IsOverwritable = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                break;

            case TableItemRefSintralPrintProperties.Description:
                Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                break;

            case TableItemRefSintralPrintProperties.SortIndex:
                SortIndex = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                break;

            case TableItemRefSintralPrintProperties.Instruction:
                Instruction = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                break;

            case TableItemRefSintralPrintProperties.Command:
                Command = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                break;

            case TableItemRefSintralPrintProperties.MatchingName:
                MatchingName = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                break;

            case TableItemRefSintralPrintProperties.ExecutionDefinition:
                ExecutionDefinition = processType == ProcessType.Undo ? ((IDataTaskRef<SintralExecutionDefinitionType>)dataTaskRef).OldValue : ((IDataTaskRef<SintralExecutionDefinitionType>)dataTaskRef).NewValue;
                break;

            default:
                // A member of this enum with no case here throws, so each new property needs a
                // case.
                throw new ArgumentOutOfRangeException();
        }
    }

    public override YElement Save(IStorageSchema schema, YElement targetNode)
    {
        // The schema picks the layout. -1 means this dataset is not stored, 2 and 3 are written,
        // and any other number throws.
        int version = schema[(Enum)StorageDataIdentifier.dataset040];
        switch (version)
        {
            case -1:
                return null;
            // Layout 2 writes attributes t0 to t7, each only when its value differs from the
            // field's default.
            case 2:
                if (itemColor != DataColor.Empty)
                {
                    // The color is stored as hex text, which Load turns back into a color through
                    // the DataColor string constructor.
                    targetNode.SetAttributeValue("t0", itemColor.ToHex());
                }

                if (!string.IsNullOrEmpty(description))
                {
                    targetNode.SetAttributeValue("t1", description);
                }

                if (sortIndex != 0)
                {
                    // Widened to int when written; Load reads t2 back as ushort.
                    targetNode.SetAttributeValue("t2", (int)sortIndex);
                }

                if (!string.IsNullOrEmpty(instruction))
                {
                    targetNode.SetAttributeValue("t3", instruction);
                }

                if (!string.IsNullOrEmpty(command))
                {
                    targetNode.SetAttributeValue("t4", command);
                }

                if (executionDefinition != 0)
                {
                    targetNode.SetAttributeValue("t5", executionDefinition);
                }

                if (isFavorite)
                {
                    targetNode.SetAttributeValue("t6", isFavorite);
                }

                if (!isOverwritable)
                {
                    // Only false is written, because true is the field's starting value.
                    targetNode.SetAttributeValue("t7", isOverwritable);
                }

                // The base state always goes into a child named "pb", which Load hands back to
                // base.Load.
                targetNode.Add(base.Save(schema, new YElement("pb")));
                // The version attribute is added only when something else was written.
                if (targetNode.HasAttributes || targetNode.HasElements)
                {
                    targetNode.SetAttributeValue("v", version);
                }

                break;
            // Layout 3 is layout 2 plus t8 for the matching name.
            case 3:
                if (itemColor != DataColor.Empty)
                {
                    targetNode.SetAttributeValue("t0", itemColor.ToHex());
                }

                if (!string.IsNullOrEmpty(description))
                {
                    targetNode.SetAttributeValue("t1", description);
                }

                if (sortIndex != 0)
                {
                    targetNode.SetAttributeValue("t2", (int)sortIndex);
                }

                if (!string.IsNullOrEmpty(instruction))
                {
                    targetNode.SetAttributeValue("t3", instruction);
                }

                if (!string.IsNullOrEmpty(command))
                {
                    targetNode.SetAttributeValue("t4", command);
                }

                if (executionDefinition != 0)
                {
                    targetNode.SetAttributeValue("t5", executionDefinition);
                }

                if (isFavorite)
                {
                    targetNode.SetAttributeValue("t6", isFavorite);
                }

                if (!isOverwritable)
                {
                    targetNode.SetAttributeValue("t7", isOverwritable);
                }

                if (!string.IsNullOrEmpty(matchingName))
                {
                    // Only layout 3 carries the matching name. Saving with layout 2 drops it even
                    // when it is set.
                    targetNode.SetAttributeValue("t8", matchingName);
                }

                targetNode.Add(base.Save(schema, new YElement("pb")));
                if (targetNode.HasAttributes || targetNode.HasElements)
                {
                    targetNode.SetAttributeValue("v", version);
                }

                break;
            default:
                throw new VersionNotFoundException(GetType().FullName + ": " + version.ToString());
        }

        // An empty node yields null. For example, a row with all defaults and no base content
        // gives no attributes and so no output.
        if (!targetNode.HasAttributes)
        {
            return null;
        }

        return targetNode;
    }

    public override bool Load(YElement node)
    {
        // A missing version (-1) fails the load. An unsupported version is reported, but the
        // method still returns true with the fields unchanged.
        switch (node.VersionAttribute())
        {
            case -1:
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            default:
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                break;
            case 2:
            // Versions 2 and 3 share one reader, so t8 is accepted whichever of the two the node
            // declares.
            case 3:

                {
                    // Attributes are visited one by one. The version attribute is skipped, and
                    // unknown ones only raise a warning.
                    for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.TagNotExisting; xmlKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.v:
                                continue;

                            case XmlKind.t0:
                                // The color is read as text and converted by the DataColor
                                // constructor. If the constructor throws, the error is reported
                                // and the color keeps its previous value.
                                if (node.AttribIteratorValue<string>(out var value3))
                                {
                                    try
                                    {
                                        itemColor = new DataColor(value3);
                                    }
                                    catch (Exception)
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    }
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }

                                break;

                            case XmlKind.t1:
                                // The out argument writes straight into the field and bypasses the
                                // setter, so loading records no undo task and raises no event.
                                if (!node.AttribIteratorValue<string>(out description))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }
                                break;

                            case XmlKind.t2:
                                // Read as ushort, matching the field type; Save wrote it as int.
                                if (!node.AttribIteratorValue<ushort>(out sortIndex))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;

                            case XmlKind.t3:
                                if (!node.AttribIteratorValue<string>(out instruction))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }

                                break;

                            case XmlKind.t4:
                                if (!node.AttribIteratorValue<string>(out command))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }

                                break;

                            case XmlKind.t5:
                                {
                                    string value2;
                                    // Read as text and parsed with Enum.TryParse, which accepts a
                                    // member name or its numeric value. The field is assigned only
                                    // in the else branch, so a bad value leaves it unchanged.
                                    if (!node.AttribIteratorValue<string>(out value2) || !Enum.TryParse<SintralExecutionDefinitionType>(value2, out var result))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    else
                                    {
                                        executionDefinition = result;
                                    }
                                    break;
                                }

                            case XmlKind.t6:

                                // Present only when Save found it true, so a missing t6 leaves the
                                // field at its current value.
                                if (!node.AttribIteratorValue<bool>(out isFavorite))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;

                            case XmlKind.t7:

                                // Present only when Save found it false. A missing t7 leaves the
                                // field at its current value, which starts out true.
                                if (!node.AttribIteratorValue<bool>(out isOverwritable))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;

                            case XmlKind.t8:
                                if (!node.AttribIteratorValue<string>(out matchingName))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }
                                break;

                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // Child elements are handled after all attributes. Only "pb" is read; others
                    // are ignored with a warning.
                    for (XmlKind xmlKind = node.ElementIteratorXmlKindFirst(out YElement elem); xmlKind != XmlKind.TagNotExisting; xmlKind = node.ElementIteratorXmlKindNext(elem))
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.pb:
                                // A failure in the base state aborts the whole row with false.
                                if (!base.Load(elem))
                                    return false;
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, elem.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    break;
                }
        }

        return true;
    }
}
