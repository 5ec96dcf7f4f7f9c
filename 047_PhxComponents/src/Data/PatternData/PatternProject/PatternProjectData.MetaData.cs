/*
 * Keeps the project-level metadata (a Guid id, machine number, online id, host name and loaded
 * schema version) and ties each change to the owning PatternProjectData. Every setter ignores
 * unchanged values, records the old and new value with the transaction manager, marks the project
 * modified and raises Changed for that property. Process replays such a record for execute or undo
 * by going back through the same setters. Save and Load handle only the id, stored as attribute m4
 * under version 2.
 */
using System;
using System.Data;
using System.Xml.Linq;
using System.Xml.Serialization;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.PatternProject;

internal class PatternProjectMetaData : IPatternProjectMetaData
{
    private readonly WeakEvent changedEvent = new();

    /// <summary>
    /// A new Guid is created for each instance; Load overwrites it from m4, and Save writes it out.
    /// </summary>
    private Guid id = Guid.NewGuid();
    private readonly PatternProjectData patternProject;
    private uint machineNumber;
    private short onlineId;
    private string? hostName;
    /// <summary>
    /// This default stays until a setter or CopyTo assigns another value; Save does not write it.
    /// </summary>
    private string loadedSchemaVersion = "19.3";

    public PatternProjectMetaData(PatternProjectData patternProject)
    {
        this.patternProject = patternProject;
    }

    public event EventHandler<EventArgs<PatternProjectMetaDataProperties>>? Changed
    {
        add => this.changedEvent.Add(value);
        remove => this.changedEvent.Remove(value);
    }

    /// <summary>
    /// Gets the id for the PatternProjectMetaData.
    /// </summary>
    /// <value>Id of the meta data.</value>
    public Guid Id => this.id;

    [XmlIgnore]
    public uint MachineNumber
    {
        get => this.machineNumber;
        set
        {
            if (this.machineNumber == value)
            {
                return;
            }

            // The old value is recorded before the field is overwritten, so undo can restore it.
            // The modified flag and the event follow only after the assignment.
            this.AddTransactionTask(this.machineNumber, value, PatternProjectMetaDataProperties.MachineNumber);

            this.machineNumber = value;
            this.patternProject.SetModified();
            this.FireChangedEvent(PatternProjectMetaDataProperties.MachineNumber);
        }
    }

    [XmlIgnore]
    public short OnlineId
    {
        get => this.onlineId;
        set
        {
            if (this.onlineId == value)
            {
                return;
            }

            this.AddTransactionTask(this.onlineId, value, PatternProjectMetaDataProperties.OnlineId);

            this.onlineId = value;
            this.patternProject.SetModified();
            this.FireChangedEvent(PatternProjectMetaDataProperties.OnlineId);
        }
    }

    [XmlIgnore]
    public string? HostName
    {
        get => this.hostName;
        set
        {
            // Uses string value equality, so assigning an equal string held in another instance
            // counts as no change.
            if (this.hostName == value)
            {
                return;
            }

            this.AddTransactionTask(this.hostName, value, PatternProjectMetaDataProperties.HostName);

            this.hostName = value;
            this.patternProject.SetModified();
            this.FireChangedEvent(PatternProjectMetaDataProperties.HostName);
        }
    }
    
    [XmlIgnore]
    public string LoadedSchemaVersion
    {
        get => this.loadedSchemaVersion;
        set
        {
            if (this.loadedSchemaVersion == value)
            {
                return;
            }

            this.AddTransactionTask(this.loadedSchemaVersion, value, PatternProjectMetaDataProperties.LoadedSchemaVersion);

            this.loadedSchemaVersion = value;
            this.patternProject.SetModified();
            this.FireChangedEvent(PatternProjectMetaDataProperties.LoadedSchemaVersion);
        }
    }

    void IPatternProjectMetaData.CopyTo(IPatternProjectMetaData target)
    {
        // The cast requires the target to be a PatternProjectMetaData; any other implementation
        // throws InvalidCastException.
        this.CopyTo((PatternProjectMetaData)target);
    }

    /// <summary>
    /// Copies only LoadedSchemaVersion, and does so through the setter. The copy is therefore
    /// recorded like any other change and raises Changed on the target.
    /// </summary>
    internal void CopyTo(PatternProjectMetaData target)
    {
        target.LoadedSchemaVersion = this.loadedSchemaVersion;
    }

    private void FireChangedEvent(PatternProjectMetaDataProperties property)
    {
        this.changedEvent.FireEvent(this, new EventArgs<PatternProjectMetaDataProperties>(property));
    }

    #region IDataContractRef members

    /// <summary>
    /// Processes a reference to a transaction data task.
    /// </summary>
    /// <param name="dataTaskRef">Reference to data task that contains the data to be processed.</param>
    /// <param name="processType">Execute or undo operation.</param>
    public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        // Records whose property is not a PatternProjectMetaDataProperties value are ignored.
        if (dataTaskRef.Property is not PatternProjectMetaDataProperties property)
        {
            return;
        }

        switch (property)
        {
            case PatternProjectMetaDataProperties.LoadedSchemaVersion:
                // Undo takes OldValue and execute takes NewValue. Assigning through the setter
                // marks the project modified again, fires Changed and hands the change to
                // AddTransactionTask once more.
                this.LoadedSchemaVersion = processType == ProcessType.Undo ? (string)((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                break;
            case PatternProjectMetaDataProperties.MachineNumber:
                this.MachineNumber = processType == ProcessType.Undo ? (uint)((IDataTaskRef<uint>)dataTaskRef).OldValue : ((IDataTaskRef<uint>)dataTaskRef).NewValue;
                break;
            case PatternProjectMetaDataProperties.HostName:
                this.HostName = processType == ProcessType.Undo ? (string?)((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string?>)dataTaskRef).NewValue;
                break;
            case PatternProjectMetaDataProperties.OnlineId:
                this.OnlineId = processType == ProcessType.Undo ? (short)((IDataTaskRef<short>)dataTaskRef).OldValue : ((IDataTaskRef<short>)dataTaskRef).NewValue;
                break;
            default:
                // A property value that has no case here throws.
                throw new ArgumentOutOfRangeException();
        }
    }

    #endregion

    #region Transaction interface for IDataContractRef members

    private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
        // When no transaction manager instance exists, the call is skipped and nothing is
        // recorded.
        TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
    }

    #endregion

    #region IDataContract members

    /// <summary>
    /// This method saves the contents of this element to the node.
    /// It will add the Xml attributes and child nodes to targetNode.
    /// </summary>
    /// <param name="schema">Storage schema to save with.</param>
    /// <param name="targetNode">XNode for storage.</param>
    public YElement? Save(IStorageSchema schema, YElement targetNode)
    {
        // The schema's dataset080 value selects the layout: -1 writes nothing and returns null, 2
        // writes the version 2 layout, and any other value throws VersionNotFoundException.
        switch (schema[StorageDataIdentifier.dataset080])
        {
            case -1:
                return null;
            case 2:
                if (this.id != Guid.Empty)
                {
                    targetNode.SetAttributeValue("m4", this.id);
                }

                // The version attribute is added only when the node already has content, so a node
                // left empty gains nothing.
                if (targetNode.HasAttributes || targetNode.HasElements)
                {
                    targetNode.SetAttributeValue("v", 2);
                }

                break;
            default:
                throw new VersionNotFoundException(this.GetType().FullName + ": " + schema[StorageDataIdentifier.dataset080]);
        }

        // A node with attributes is returned; a node that only has child elements still yields
        // null.
        if (targetNode.HasAttributes)
        {
            return targetNode;
        }

        return null;
    }

    /// <summary>
    /// This method loads the contents of the element from the related Xml node.
    /// </summary>
    /// <param name="node">XNode for to load the element.</param>
    public bool Load(YElement node)
    {
        // Version -1 reports WrongNode and returns false. Any unknown version reports
        // VersionUnsupported but still returns true, leaving the id unchanged.
        switch (node.VersionAttribute())
        {
            case -1:
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;

            case 2:
                // Walks the attributes one by one until the iterator yields -1. The v and _v
                // attributes are skipped because the version has already been read.
                for (var xmlKind = node.AttribIteratorXmlKindFirst(); (int)xmlKind != -1; xmlKind = node.AttribIteratorXmlKindNext())
                {
                    switch (xmlKind)
                    {
                        case XmlKind.v:
                        case XmlKind._v:
                            break;

                        case XmlKind.m4:
                            // The parsed id goes straight into the field, so loading neither
                            // records a transaction nor marks the project modified nor raises
                            // Changed.
                            if (!node.AttribIteratorValue(out string? val) || !Guid.TryParse(val, out this.id))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        default:
                            // Unknown attributes are reported as warnings and do not stop the
                            // load.
                            FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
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

    #endregion IDataContract members
}
