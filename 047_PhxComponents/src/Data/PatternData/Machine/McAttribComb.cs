/*
 * Holds one machine option, the comb, in two parts: fixed capabilities read once from the machine
 * database record (availability, check flag, type) and the user's enabled setting together with a
 * flag saying whether that setting has been recorded. Each change to the setting is registered
 * with the transaction manager as an undo task and raises DataChanged. Process later replays those
 * tasks by assigning the same properties again. Save writes the user part only when it has been
 * recorded, and Load reads it back, reporting unknown attributes and version problems to the file
 * report.
 */
using System;
using System.Data;
using System.Xml.Linq;
using Phx.Components.Infrastructure;


#nullable enable
namespace Phx.Components.Data.PatternData.Machine
{
    internal class McAttribComb : IMcAttribComb
    {
        public event EventHandler<EventArgs<CombProperties>> DataChanged
        {
            add => dataChangedEvent.Add(value);
            remove => dataChangedEvent.Remove(value);
        }
        #region Data
        /// <summary>
        /// Capabilities from the machine database; they are set by the JSON constructor and CopyTo
        /// and are only read elsewhere.
        /// </summary>
        private readonly DalranixMcData dalranixData = new DalranixMcData();
        private readonly ClientMcData clientData = new ClientMcData();
        /// <summary>
        /// Stays false until a user change, Load or a replay sets it; while it is false Save writes
        /// nothing, so an untouched default is never stored.
        /// </summary>
        private bool hasClientData = false;
        #endregion

        #region Events
        private readonly WeakEvent dataChangedEvent = new WeakEvent();
        #endregion


        #region Constructor

        /// <summary>
        /// Leaves every field at its default, including isAvailable false, so the IsEnabled setter
        /// ignores all assignments until CopyTo fills the capabilities.
        /// </summary>
        public McAttribComb()
        {
        }

        public McAttribComb(JsonMcDbReader jsonMcDb)
        {
            var data = jsonMcDb.Stollmachine.Comb;
            dalranixData.isAvailable = data.Option;
            dalranixData.check = data.Check;
            // The id is cast without a range check, so an id outside CombType's named members
            // becomes an unnamed enum value.
            dalranixData.typeId = (CombType)data.TypeAsID();


            // An available comb starts enabled and an unavailable one disabled; hasClientData
            // stays false, so this default is not saved.
            clientData.isEnabled = dalranixData.isAvailable;
        }
        #endregion

        #region Readonly Properties
        public bool IsAvailable => dalranixData.isAvailable;

        public bool IsEnabled
        {
            get => clientData.isEnabled;
            set
            {
                // An unavailable comb never changes, so no undo task or event is produced for it.
                if (!dalranixData.isAvailable)
                    return;
                else if (hasClientData && clientData.isEnabled == value)
                    return;
                // The undo task and the change event go out before the field changes, so the task
                // carries the old value and handlers still read the old state. Before the first
                // user setting, the same value is still recorded so that HasClientData becomes
                // true. HasClientData is set first, so undo, which replays newest first, resets
                // it after restoring the value.
                HasClientData = true;
                this.AddTransactionTask(clientData.isEnabled, value, CombProperties.IsEnabled);
                dataChangedEvent.FireEvent(this, new EventArgs<CombProperties>(CombProperties.IsEnabled));
                clientData.isEnabled = value;
            }
        }

        private bool HasClientData
        {
            get => hasClientData;
            set
            {
                if (hasClientData == value)
                    return;
                // Same order as IsEnabled: task, event, then field, so the task holds the old flag
                // and handlers still see it.
                this.AddTransactionTask(hasClientData, value, CombProperties.HasClientData);
                dataChangedEvent.FireEvent(this, new EventArgs<CombProperties>(CombProperties.HasClientData));
                hasClientData = value;
            }
        }
        public CombType TypeId => dalranixData.typeId;
        public bool Check => dalranixData.check;

        
        #endregion

        #region BaseClass - DataTaskProcessManager.ITaskManager
        /// <summary>
        /// Replays through the public setters, so a replay calls AddTransactionTask again and fires
        /// DataChanged. Example: an IsEnabled task with old false and new true under Undo assigns
        /// IsEnabled = false.
        /// </summary>
        public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Tasks whose property is not a CombProperties value are ignored; CombProperties
            // values other than the two handled ones throw.
            if (dataTaskRef.Property is CombProperties property)
            {
                switch (property)
                {
                    case CombProperties.HasClientData:
                        HasClientData = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case CombProperties.IsEnabled:
                        IsEnabled = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        protected void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // With no transaction manager instance the change is still applied but nothing is
            // recorded for undo.
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        public void CopyTo(IMcAttribComb destination)
        {
            if (destination == null)
                return;
            
            // The cast throws InvalidCastException if destination is another IMcAttribComb
            // implementation.
            var o = (McAttribComb)destination;

            // Written to the field, not the property, so the destination records no undo task and
            // raises no event.
            o.hasClientData = hasClientData;

            dalranixData.CopyTo(o.dalranixData);
            clientData.CopyTo(o.clientData);
        }


        internal class ClientMcData
        {
            public bool isEnabled = false;
            public void CopyTo(ClientMcData target)
            {
                target.isEnabled = isEnabled;
            }
        }
        
        internal class DalranixMcData
        {
            public bool isAvailable { get; set; }
            public CombType typeId { get; set; }
            public bool check { get; set; }

            public void CopyTo(DalranixMcData target)
            {
                target.isAvailable = isAvailable;
                target.typeId = typeId;
                target.check = check;
            }
        }
        
        #endregion


        #region Persistence
        public YElement? Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema maps the dataset to a storage version; -1 makes Save return null without
            // touching targetNode.
            int storageDataInfo = schema[StorageDataIdentifier.dataset204];

            if (storageDataInfo == -1)
                return null;

            switch (storageDataInfo)
            {
                case 1:
                    if (HasClientData)
                    {
                        // Only true is written; Load restores the missing value as false.
                        if (clientData.isEnabled)
                            targetNode.SetAttributeValue("a0",
                                clientData.isEnabled);
                        
                        // The version attribute is written whenever client data exists, so a
                        // stored false still leaves a non-empty node.
                        targetNode.SetAttributeValue("v",
                            storageDataInfo);
                    }
                    break;
                default:
                    // Any schema version other than 1 or -1 throws.
                    throw new VersionNotFoundException(GetType().FullName + ": " + storageDataInfo);
            }
            
            // Without client data nothing was added, so null tells the caller to drop the node
            // unless the node already carried content.
            if (!targetNode.HasAttributes && !targetNode.HasElements)
                return null;
            return targetNode;
        }

        public bool Load(YElement node)
        {
            // A result of -1 is reported as a wrong node and makes Load return false; an
            // unsupported version is reported but Load still returns true.
            int iniKind = node.VersionAttribute();
            switch (iniKind)
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                case 1:
                    #region Version 1
                    // The version attribute alone marks stored client data; a missing value means
                    // the user's setting was false.
                    clientData.isEnabled = false;
                    // Goes through the property, so with an open transaction loading is recorded
                    // as an undo task and raises DataChanged.
                    HasClientData = true;
                    for (XmlKind kind = node.AttribIteratorXmlKindFirst(); kind != (XmlKind)(-1); kind = node.AttribIteratorXmlKindNext())
                    {
                        switch (kind)
                        {
                            // This attribute kind is accepted and needs no action.
                            case (XmlKind)17582:
                                break;
                            case (XmlKind)2160649:
                                // An unparsable value is reported and leaves the false set above
                                // in place.
                                if (!node.AttribIteratorValue(out bool isEnabled))
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                else
                                {
                                    clientData.isEnabled = isEnabled;
                                    HasClientData = true;
                                }
                                break;
                            default:
                                // Unknown attributes are reported as warnings and skipped, so
                                // loading continues.
                                FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
#endregion
                    break;
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;
            }
            return true;
        }
        #endregion
    }
}
