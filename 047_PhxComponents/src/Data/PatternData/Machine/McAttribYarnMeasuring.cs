/*
 * Keeps a machine's yarn-measuring settings in two blocks: dalranixData, read once from the JSON
 * machine database, and clientData, which the public properties read and write. Apart from a gate
 * on StixxTypeId, each setter returns early on an unchanged value once client data exists;
 * otherwise it sets HasClientData, records an old/new undo task through AddTransactionTask, stores
 * the value and fires DataChanged with the property's enum member. Process replays such a task
 * through the same setters, taking OldValue for undo and NewValue otherwise. Save writes
 * clientData only while hasClientData is true, and Load reads it back from attributes a0 to a3.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.Machine;

internal class McAttribYarnMeasuring : IMcAttribYarnMeasuring
{
    /// <summary>
    /// Handlers are kept in dataChangedEvent rather than in a delegate field. Every FireEvent call
    /// in this class passes the YarnMeasuringProperties member that changed, including
    /// HasClientData.
    /// </summary>
    public event EventHandler<EventArgs<YarnMeasuringProperties>>? DataChanged
    {
        add => dataChangedEvent.Add(value);
        remove => dataChangedEvent.Remove(value);
    }

    /// <summary>
    /// Holds the machine defaults from the JSON constructor. No setter writes them, but the
    /// StixxTypeId setter reads stixxOption here as its gate, and CopyTo copies the block.
    /// </summary>
    private readonly DalranixMcData dalranixData = new();
    /// <summary>
    /// Holds the values the getters return. The JSON constructor seeds the first three from
    /// dalranixData, while yarnMeasuringMountingTypeId keeps its enum default.
    /// </summary>
    private readonly ClientMcData clientData = new();
    private readonly Infrastructure.WeakEvent dataChangedEvent = new();
    /// <summary>
    /// Stays false until a setter or Load stores a value. While it is false, Save writes no
    /// attributes, and the first setter call runs even if the value already matches.
    /// </summary>
    private bool hasClientData = false;

    /// <summary>
    /// Both data blocks keep their field defaults and hasClientData stays false.
    /// </summary>
    public McAttribYarnMeasuring() { }

    public McAttribYarnMeasuring(JsonMcDbReader jsonMcDb)
    {
        JsonStixx? jsonStixx = jsonMcDb.Stollmachine.Stixx;
        // Without a Stixx section, every value stays at its default, exactly as with the
        // parameterless constructor.
        if (jsonStixx is null)
            return;

        dalranixData.stixxOption = jsonStixx.Option;
        // Matching is exact and case-sensitive. Any other string, including null, falls to the
        // Undefined member; for example, "left" gives McSTIXXUndefined.
        switch (jsonStixx.Type)
        {
            case "Left": dalranixData.stixxTypeId = StixxExtensionType.McSTIXXLeft; break;
            case "Right": dalranixData.stixxTypeId = StixxExtensionType.McSTIXXRight; break;
            case "LeftRight": dalranixData.stixxTypeId = StixxExtensionType.McSTIXXLeftRight; break;
            default: dalranixData.stixxTypeId = StixxExtensionType.McSTIXXUndefined; break;
        }
        switch (jsonStixx.FournisseurType)
        {
            case "Friction": dalranixData.fournisseurTypeId = FournisseurType.Friction; break;
            case "Programmable": dalranixData.fournisseurTypeId = FournisseurType.Programmable; break;
            case "Storage": dalranixData.fournisseurTypeId = FournisseurType.Storage; break;
            default: dalranixData.fournisseurTypeId = FournisseurType.Undefined; break;
        }

        // Seeding clientData lets the getters show the machine values before any edit. Because
        // hasClientData stays false, Save does not write these seeded values.
        clientData.stixxOption = dalranixData.stixxOption;
        clientData.stixxTypeId = dalranixData.stixxTypeId;
        clientData.fournisseurTypeId = dalranixData.fournisseurTypeId;
    }

    public bool StixxOption
    {
        get => clientData.stixxOption;
        set
        {
            // Because the check needs HasClientData, the first assignment on a fresh instance goes
            // through even when it equals the seeded value. For example, setting StixxOption to
            // its current false still marks client data and records tasks.
            if (HasClientData && clientData.stixxOption == value)
                return;
            // The undo task takes the old value, so it must be added before the field is
            // overwritten. Listeners are notified after the new value is stored, so a handler
            // that reads the property sees the new value.
            HasClientData = true;
            AddTransactionTask(clientData.stixxOption, value, YarnMeasuringProperties.StixxOption);
            clientData.stixxOption = value;
            dataChangedEvent.FireEvent(this, new EventArgs<YarnMeasuringProperties>(YarnMeasuringProperties.StixxOption));
        }
    }

    public StixxExtensionType StixxTypeId
    {
        get => clientData.stixxTypeId;
        set
        {
            // Assignments are dropped silently when the machine data has no Stixx option. The gate
            // reads dalranixData, so setting StixxOption to true does not unlock it, and undo or
            // redo through Process is dropped the same way.
            if (!dalranixData.stixxOption)
                return;
            if (HasClientData && clientData.stixxTypeId == value)
                return;
            HasClientData = true;
            AddTransactionTask(clientData.stixxTypeId, value, YarnMeasuringProperties.StixxTypeId);
            clientData.stixxTypeId = value;
            dataChangedEvent.FireEvent(this, new EventArgs<YarnMeasuringProperties>(YarnMeasuringProperties.StixxTypeId));
        }
    }

    public FournisseurType FournisseurTypeId
    {
        get => clientData.fournisseurTypeId;
        set
        {
            if (HasClientData && clientData.fournisseurTypeId == value)
                return;
            HasClientData = true;
            AddTransactionTask(clientData.fournisseurTypeId, value, YarnMeasuringProperties.FournisseurTypeId);
            clientData.fournisseurTypeId = value;
            dataChangedEvent.FireEvent(this, new EventArgs<YarnMeasuringProperties>(YarnMeasuringProperties.FournisseurTypeId));
        }
    }

    /// <summary>
    /// There is no machine default for this value, so before any edit the getter returns the enum's
    /// default.
    /// </summary>
    public YarnMeasuringMountingType YarnMeasuringMountingTypeId
    {
        get => clientData.yarnMeasuringMountingTypeId;
        set
        {
            if (HasClientData && clientData.yarnMeasuringMountingTypeId == value)
                return;
            HasClientData = true;
            AddTransactionTask(clientData.yarnMeasuringMountingTypeId, value, YarnMeasuringProperties.YarnMeasuringMountingTypeId);
            clientData.yarnMeasuringMountingTypeId = value;
            dataChangedEvent.FireEvent(this, new EventArgs<YarnMeasuringProperties>(YarnMeasuringProperties.YarnMeasuringMountingTypeId));
        }
    }

    /// <summary>
    /// Setting it records its own undo task and fires its own event. As a result, the first edit of
    /// any property yields two tasks: the flag's task first, then the property's.
    /// </summary>
    private bool HasClientData
    {
        get => hasClientData;
        set
        {
            // Only a real change is recorded, so later edits add just the property's task.
            if (hasClientData == value)
                return;
            AddTransactionTask(hasClientData, value, YarnMeasuringProperties.HasClientData);
            hasClientData = value;
            dataChangedEvent.FireEvent(this, new EventArgs<YarnMeasuringProperties>(YarnMeasuringProperties.HasClientData));
        }
    }

    /// <summary>
    /// Tasks whose Property is not a YarnMeasuringProperties are ignored without error, and a
    /// member not handled below throws. Each cast must match the value type passed to
    /// AddTransactionTask for that property, or it throws InvalidCastException.
    /// </summary>
    public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        if (dataTaskRef.Property is YarnMeasuringProperties property)
        {
            switch (property)
            {
                // property data storage =========================================================
                case YarnMeasuringProperties.HasClientData:
                    // Replaying through the setters keeps the same checks. A replay can therefore
                    // record new tasks if a transaction is open, and it raises DataChanged just
                    // like a user edit.
                    HasClientData = processType switch
                    {
                        ProcessType.Undo => ((IDataTaskRef<bool>)dataTaskRef).OldValue,
                        _ => ((IDataTaskRef<bool>)dataTaskRef).NewValue,
                    };
                    break;
                case YarnMeasuringProperties.StixxOption:
                    StixxOption = processType switch
                    {
                        ProcessType.Undo => ((IDataTaskRef<bool>)dataTaskRef).OldValue,
                        _ => ((IDataTaskRef<bool>)dataTaskRef).NewValue,
                    };
                    break;
                case YarnMeasuringProperties.StixxTypeId:
                    StixxTypeId = processType switch
                    {
                        ProcessType.Undo => ((IDataTaskRef<StixxExtensionType>)dataTaskRef).OldValue,
                        _ => ((IDataTaskRef<StixxExtensionType>)dataTaskRef).NewValue,
                    };
                    break;
                case YarnMeasuringProperties.FournisseurTypeId:
                    FournisseurTypeId = processType switch
                    {
                        ProcessType.Undo => ((IDataTaskRef<FournisseurType>)dataTaskRef).OldValue,
                        _ => ((IDataTaskRef<FournisseurType>)dataTaskRef).NewValue,
                    };
                    break;
                case YarnMeasuringProperties.YarnMeasuringMountingTypeId:
                    YarnMeasuringMountingTypeId = processType switch
                    {
                        ProcessType.Undo => ((IDataTaskRef<YarnMeasuringMountingType>)dataTaskRef).OldValue,
                        _ => ((IDataTaskRef<YarnMeasuringMountingType>)dataTaskRef).NewValue,
                    };
                    break;
                // =============================================================================
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// When TransactionManagerAccess.Instance is null, nothing is recorded. Otherwise this instance
    /// is passed along with the old value, the new value and the property.
    /// </summary>
    protected void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
        TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
    }

    /// <summary>
    /// Fields are written directly, so the destination records no undo tasks and fires no events. A
    /// destination of another IMcAttribYarnMeasuring type throws InvalidCastException at the cast.
    /// </summary>
    public void CopyTo(IMcAttribYarnMeasuring? destination)
    {
        if (destination is null)
            return;
        McAttribYarnMeasuring d = (McAttribYarnMeasuring)destination;

        d.hasClientData = hasClientData;
        dalranixData.CopyTo(d.dalranixData);
        clientData.CopyTo(d.clientData);
    }

    /// <summary>
    /// Contains only plain value fields, so CopyTo yields an independent copy.
    /// </summary>
    internal class ClientMcData
    {
        public bool stixxOption;
        public StixxExtensionType stixxTypeId;
        public FournisseurType fournisseurTypeId;
        public YarnMeasuringMountingType yarnMeasuringMountingTypeId;

        public void CopyTo(ClientMcData target)
        {
            target.stixxOption = stixxOption;
            target.stixxTypeId = stixxTypeId;
            target.fournisseurTypeId = fournisseurTypeId;
            target.yarnMeasuringMountingTypeId = yarnMeasuringMountingTypeId;
        }
    }

    /// <summary>
    /// Mirrors ClientMcData without the mounting type, which the JSON constructor does not read.
    /// </summary>
    internal class DalranixMcData
    {
        public bool stixxOption;
        public StixxExtensionType stixxTypeId;
        public FournisseurType fournisseurTypeId;

        public void CopyTo(DalranixMcData target)
        {
            target.stixxOption = stixxOption;
            target.stixxTypeId = stixxTypeId;
            target.fournisseurTypeId = fournisseurTypeId;
        }
    }

    /// <summary>
    /// The version comes from the schema for dataset212. A value of -1 returns null without
    /// writing, 1 writes v and a0 to a3 only while hasClientData is true, and any other value
    /// throws VersionNotFoundException.
    /// </summary>
    public YElement? Save(IStorageSchema schema, YElement targetNode)
    {
        int version = schema[StorageDataIdentifier.dataset212];

        switch (version)
        {
            case -1: // error
                return null;
            case 1:
                if (hasClientData)
                {
                    targetNode.SetAttributeValue("v", version);
                    targetNode.SetAttributeValue("a0", clientData.stixxOption);
                    targetNode.SetAttributeValue("a1", clientData.stixxTypeId);
                    targetNode.SetAttributeValue("a2", clientData.fournisseurTypeId);
                    targetNode.SetAttributeValue("a3", clientData.yarnMeasuringMountingTypeId);
                }
                break;
            default:
                throw new VersionNotFoundException(GetType().FullName + ": " + version.ToString());
        }
        // Null tells the caller there is nothing to keep, as with version 1 and hasClientData
        // false on an empty node. A node that already had attributes or children is still
        // returned.
        if (!targetNode.HasAttributes && !targetNode.HasElements)
            return null;
        return targetNode;
    }

    /// <summary>
    /// Version -1 reports a WrongNode error and returns false. An unsupported version reports an
    /// error but still returns true and leaves all values unchanged.
    /// </summary>
    public bool Load(YElement node)
    {
        int version = node.VersionAttribute();

        switch (version)
        {
            case -1: // error
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            case 1:
                // The attribute iterator signals its end with a kind whose int value is -1.
                for (System.Xml.Linq.XmlKind x = node.AttribIteratorXmlKindFirst(); (int)x != -1; x = node.AttribIteratorXmlKindNext())
                {
                    switch (x)
                    {
                        case XmlKind.v:
                            break;
                        case XmlKind.a0:
                            // Values go straight into clientData and bypass the public setters, so
                            // the StixxTypeId gate does not apply and no per-value task or event
                            // is produced. Only the HasClientData setter runs, and it notifies
                            // once, possibly recording a task, when the flag first changes.
                            if (!node.AttribIteratorValue(out bool stixxOption))
                            {
                                // An unreadable value keeps the current field and does not mark
                                // client data.
                                FileReportWriter.AddError(node.Name.LocalName, x, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            clientData.stixxOption = stixxOption;
                            HasClientData = true;
                            break;
                        case XmlKind.a1:
                            // Enum.TryParse accepts either a member name or a numeric string.
                            if (!node.AttribIteratorValue(out string? stixxTypeId) || !Enum.TryParse(stixxTypeId, out StixxExtensionType value))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, x, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            clientData.stixxTypeId = value;
                            HasClientData = true;
                            break;
                        case XmlKind.a2:
                            if (!node.AttribIteratorValue(out string? fournisseurTypeId) || !Enum.TryParse(fournisseurTypeId, out FournisseurType value1))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, x, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            clientData.fournisseurTypeId = value1;
                            HasClientData = true;
                            break;
                        case XmlKind.a3:
                            if (!node.AttribIteratorValue(out string? yarnMeasuringMountingTypeId) || !Enum.TryParse(yarnMeasuringMountingTypeId, out YarnMeasuringMountingType value2))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, x, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            clientData.yarnMeasuringMountingTypeId = value2;
                            HasClientData = true;
                            break;
                        default:
                            // Unknown attributes are skipped with a warning rather than failing
                            // the load.
                            FileReportWriter.AddWarning(node.Name.LocalName, x, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
                break;
            default:
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                break;
        }
        return true;
    }
}
