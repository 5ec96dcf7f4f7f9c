/*
 * Builds a machine's list of possible memory configurations from a JSON machine database reader
 * and keeps the user's chosen upgrade id on top of it. The reader constructor fills the list and
 * defaults the choice to the first entry. The choice counts as client data only once MemoryID is
 * set or loaded. Each change records an old/new task with the transaction manager and raises
 * DataChanged, and Process replays those tasks for undo and redo. Save writes the chosen id as
 * attribute a0 when client data exists, and Load reads it back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Machine
{
    internal class McAttribMemoryUpgrade : IMcAttribMemoryUpgrade, IDataContractRef, IDataContract
    {        
        #region IdentifierObjectBase
        
        public event EventHandler<EventArgs<MemoryUpgradeProperties>> DataChanged
        {
            add => _dataChangedEvent.Add(value);
            remove => _dataChangedEvent.Remove(value);
        }

        #endregion

        #region Fields

        private readonly DalranixMcData _dalranixMcData = new();
        private readonly ClientMcData _clientMcData = new();
        private readonly WeakEvent _dataChangedEvent = new();

        private bool hasClientData;
        #endregion
        #region ctors

        /// <summary>
        /// Leaves the configuration list empty and the chosen id at 0. The list can then arrive
        /// only through CopyTo.
        /// </summary>
        public McAttribMemoryUpgrade()
        {
            
        }

        /// <summary>
        /// An upgrade type listed for the machine but missing from the memory-upgrade table is
        /// skipped. If none remain, First throws InvalidOperationException.
        /// </summary>
        public McAttribMemoryUpgrade(JsonMcDbReader jsonMcDb)
        {
            var memoryUpgradeType =jsonMcDb.Stollmachine.MemoryUpgrades;
            var memoryUpgradeTable = jsonMcDb.DalranixTables.TableMemoryUpgrade;

            foreach (var type in memoryUpgradeType.MemoryUpgrades)
            {
                var entry = memoryUpgradeTable.FindType(type);
                if (entry == null) continue;
                // The table entry's ID becomes UpgradeID and its UpgradeID becomes IdentNo, so
                // UpgradeID is the value MemoryID stores and Save writes.
                var configurationItem = new McAttribMemoryUpgradeItem()
                {
                    UpgradeID = entry.ID,
                    QCPUType = entry.Type,
                    Ram = entry.MemorySize,
                    IdentNo = entry.UpgradeID,
                };

                _dalranixMcData.possibleMachineMemoryConfigurations.Add(configurationItem);
            }

            // The default choice is the first configuration's UpgradeID. hasClientData stays
            // false, so the default is not saved.
            _clientMcData.usedUpgradeId = _dalranixMcData.possibleMachineMemoryConfigurations.First().UpgradeID;
        }
        #endregion

        /// <summary>
        /// The first assignment marks client data even if it equals the default. Later equal values
        /// are ignored.
        /// </summary>
        public int MemoryID
        {
            get => _clientMcData.usedUpgradeId;
            set
            {
                if (hasClientData && _clientMcData.usedUpgradeId == value) return;

                // HasClientData is set first, so its transaction task precedes the MemoryID task.
                HasClientData = true;
                this.AddTransactionTask(oldValue:_clientMcData.usedUpgradeId, newValue:value, property: MemoryUpgradeProperties.UsedUpgradeId);

                _dataChangedEvent.FireEvent(this, new EventArgs<MemoryUpgradeProperties>(MemoryUpgradeProperties.UsedUpgradeId));

                _clientMcData.usedUpgradeId = value;
            }
        }
        
        /// <summary>
        /// Each real flag change is recorded for undo and announced through DataChanged.
        /// </summary>
        private bool HasClientData
        {
            get => hasClientData;
            set
            {
                if (hasClientData == value) return;

                this.AddTransactionTask(oldValue:hasClientData, newValue:value, property: MemoryUpgradeProperties.HasClientData);

                _dataChangedEvent.FireEvent(this, new EventArgs<MemoryUpgradeProperties>(MemoryUpgradeProperties.HasClientData));

                hasClientData = value;
            }
        }
        /// <summary>
        /// Read-only view of the configurations in table-lookup order.
        /// </summary>
        public IEnumerable<IMcAttribMemoryUpgradeItem> PossibleMachineMemoryConfigurations => _dalranixMcData.possibleMachineMemoryConfigurations.AsEnumerable();

        /// <summary>
        /// Ignores tasks for other property enums. Undo applies OldValue and any other ProcessType
        /// applies NewValue, through the setters, so events fire again.
        /// </summary>
        public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            if (dataTaskRef.Property is not MemoryUpgradeProperties property) return;

            switch (property)
            {                
                case MemoryUpgradeProperties.HasClientData:
                    var hasClientDataTask = (IDataTaskRef<bool>)dataTaskRef;
                    HasClientData = processType == ProcessType.Undo ?
                        hasClientDataTask.OldValue : 
                        hasClientDataTask.NewValue;
                    break;
                case MemoryUpgradeProperties.UsedUpgradeId:
                    // Must be int, the type MemoryID passes to AddTransactionTask, or the cast
                    // throws InvalidCastException.
                    var usedUpgradeIdTask = (IDataTaskRef<int>)dataTaskRef;
                    MemoryID = processType == ProcessType.Undo ?
                        usedUpgradeIdTask.OldValue : 
                        usedUpgradeIdTask.NewValue;
                    break;
                default:
                    // Reached for a MemoryUpgradeProperties value that has no case here.
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        /// <summary>
        /// Records nothing when no transaction manager instance exists.
        /// </summary>
        protected void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        /// <summary>
        /// A null destination is ignored, and any type other than McAttribMemoryUpgrade makes the
        /// cast throw. The flag is copied through its field without a task or event, and the
        /// configurations are appended as new objects.
        /// </summary>
        public void CopyTo(IMcAttribMemoryUpgrade destination)
        {
            if (destination == null) return;
            var destinationObj = (McAttribMemoryUpgrade)destination;
            
            destinationObj.hasClientData = hasClientData;
            
            this._dalranixMcData.CopyTo(destinationObj._dalranixMcData);
            this._clientMcData.CopyTo(destinationObj._clientMcData);
        }
        
        #region Serialization

        /// <summary>
        /// Catalog holder filled only by the reader constructor or CopyTo.
        /// </summary>
        internal class DalranixMcData
        {
            public List<McAttribMemoryUpgradeItem> possibleMachineMemoryConfigurations = new();

            public void CopyTo(DalranixMcData target)
            {
                foreach (var item in possibleMachineMemoryConfigurations)
                {
                    McAttribMemoryUpgradeItem subItem = new McAttribMemoryUpgradeItem();
                    item.CopyTo(subItem);
                    target.possibleMachineMemoryConfigurations.Add(subItem);
                }
            }
        }

        internal class ClientMcData
        {
            public int usedUpgradeId;

            public void CopyTo(ClientMcData target)
            {
                target.usedUpgradeId = usedUpgradeId;
            }
        }

        #endregion

        #region Save

        /// <summary>
        /// The schema gives the version for dataset206. A value of -1 skips the object, 1 is
        /// written, and anything else throws VersionNotFoundException.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            int version = schema[StorageDataIdentifier.dataset206];
            
            if (version == -1)
            {
                return null;
            }
            
            if (version != 1)
            {
                throw new VersionNotFoundException(GetType().FullName + @": " + version);
            }

            // Without client data the default from the machine database is not written.
            if(HasClientData)
            {
                targetNode.SetAttributeValue("v", version);
                targetNode.SetAttributeValue("a0", _clientMcData.usedUpgradeId);
            }

            // Returns null when the node ended up with neither attributes nor elements.
            return targetNode.HasAttributes | targetNode.HasElements ? targetNode : null;
        }

        #endregion

        #region Load
        
        /// <summary>
        /// Returns false only when the version attribute is missing. An unsupported version is
        /// reported and returns true without reading a0.
        /// </summary>
        public bool Load(YElement node)
        {
            int version = node.VersionAttribute();
            if (version == -1)
            {
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            }

            if (version != 1)
            {
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                return true;
            }

            for (XmlKind a = node.AttribIteratorXmlKindFirst(); a != XmlKind.Unknown; a = node.AttribIteratorXmlKindNext())
            {
                switch (a)
                {
                    case XmlKind.AttributeVersion:
                        break;
                    case XmlKind.AttributeA0:
                        if (!node.AttribIteratorValue(out int usedUpgradeIdTmp))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, a, FileReport.ErrorType.InvalidValue, false);
                            break;
                        }

                        // Stored through the field, so only the HasClientData change is recorded
                        // and announced.
                        _clientMcData.usedUpgradeId = usedUpgradeIdTmp;
                        HasClientData = true;
                        
                        break;
                    default:
                        // An unknown attribute is reported as ignored and loading continues.
                        FileReportWriter.AddWarning(node.Name.LocalName, a, FileReport.WarningType.ValueIgnored);
                        break;
                }
            }
            return true;
        }

        #endregion
    }
}
