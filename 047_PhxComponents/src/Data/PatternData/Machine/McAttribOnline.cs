/*
 * Holds one machine's online settings (type, network name, IP address and selan number) as client
 * data, records each change with the transaction manager and announces it through a WeakEvent.
 * Every public setter follows the same path: return early if client data already exists and the
 * value is unchanged, mark HasClientData, add a transaction task with the old and new value, store
 * the value, then fire DataChanged. Process replays a recorded task by sending its old or new
 * value back through those same setters. Save writes the values as short attributes only when
 * client data exists and the schema version matches; Load reads them back and reports bad or
 * unknown attributes rather than stopping.
 */
using System;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Machine
{
    internal class McAttribOnline : IMcAttribOnline
    {
        /// <summary>
        /// Written as "v" by Save and the only version Load reads attributes for; Save throws for
        /// any other schema version.
        /// </summary>
        private const int DataContractVersion = 1;

        /// <summary>
        /// Handlers are held by dataChangedEvent instead of a delegate field; the event argument
        /// names which property changed.
        /// </summary>
        public event EventHandler<EventArgs<OnlineProperties>> DataChanged
        {
            add { this.dataChangedEvent.Add(value); }
            remove { this.dataChangedEvent.Remove(value); }
        }

        // Client data
        private readonly ClientMcData clientData = new();
        /// <summary>
        /// While false, the setters skip their equality check, so the first assignment is always
        /// recorded and fired, even if it equals the default. Save writes no attributes while this
        /// is false.
        /// </summary>
        private bool hasClientData = false;

        // Event helper class
        private readonly WeakEvent dataChangedEvent = new();

        /// <summary>
        /// These assignments go through the public setters, so Type sets HasClientData to true and
        /// each assignment may add a transaction task and fires DataChanged. A new instance
        /// therefore already has client data.
        /// </summary>
        public McAttribOnline()
        {
            this.Type = OnlineType.McOffline;
            this.NetworkName = String.Empty;
            this.IpAddr = String.Empty;
            // At this point HasClientData is already true and the stored value is already 0, so
            // this setter returns early. It records nothing and fires nothing.
            this.SelanNumber = 0;
        }
        /// <summary>
        /// Sets the same defaults, with the same side effects, as the parameterless constructor.
        /// </summary>
        public McAttribOnline(JsonMcDbReader jsonMcDb)
        {
            this.Type = OnlineType.McOffline;
            this.NetworkName = String.Empty;
            this.IpAddr = String.Empty;
            this.SelanNumber = 0;            
        }
        public OnlineType Type
        {
            get { return this.clientData.Type; }
            set
            {
                // Strings are compared by value, so null and String.Empty count as different. That
                // is why the constructor's String.Empty assignments replace the null field
                // defaults.
                if (this.HasClientData && this.clientData.Type == value)
                    return;

                // The HasClientData change is recorded as its own task before the value change,
                // and only on its first transition.
                this.HasClientData = true;
                // The old value is read here, before the store below, so the task holds the value
                // being replaced.
                this.AddTransactionTask(this.clientData.Type, value, OnlineProperties.Type);

                this.clientData.Type = value;

                // Fired after the store, so handlers that read the property see the new value.
                this.dataChangedEvent.FireEvent(this, new EventArgs<OnlineProperties>(OnlineProperties.Type));
            }
        }

        public String NetworkName
        {
            get { return this.clientData.NetworkName; }
            set
            {
                if (this.HasClientData && this.clientData.NetworkName == value)
                    return;

                this.HasClientData = true;
                this.AddTransactionTask(this.clientData.NetworkName, value, OnlineProperties.NetworkName);

                this.clientData.NetworkName = value;

                this.dataChangedEvent.FireEvent(this, new EventArgs<OnlineProperties>(OnlineProperties.NetworkName));
            }
        }     

        public String IpAddr
        {
            get { return this.clientData.IpAddr; }
            set
            {
                if (this.HasClientData && this.clientData.IpAddr == value)
                    return;

                this.HasClientData = true;
                this.AddTransactionTask(this.clientData.IpAddr, value, OnlineProperties.IpAddr);

                this.clientData.IpAddr = value;

                this.dataChangedEvent.FireEvent(this, new EventArgs<OnlineProperties>(OnlineProperties.IpAddr));
            }
        }     


        public int SelanNumber
        {
            get { return this.clientData.SelanNumber; }
            set
            {
                if (this.HasClientData && this.clientData.SelanNumber == value)
                    return;

                this.HasClientData = true;
                this.AddTransactionTask(this.clientData.SelanNumber, value, OnlineProperties.SelanNumber);

                this.clientData.SelanNumber = value;

                this.dataChangedEvent.FireEvent(this, new EventArgs<OnlineProperties>(OnlineProperties.SelanNumber));
            }
        }

        /// <summary>
        /// Private flag with its own transaction task and change event. In this class only Process
        /// can set it back to false, by replaying an undo of its task.
        /// </summary>
        private bool HasClientData
        {
            get { return this.hasClientData; }
            set
            {
                if (this.hasClientData == value)
                    return;

                this.AddTransactionTask(this.hasClientData, value, OnlineProperties.HasClientData);

                this.hasClientData = value;
                this.dataChangedEvent.FireEvent(this, new EventArgs<OnlineProperties>(OnlineProperties.HasClientData));
            }
        }

        /// <summary>
        /// For Undo the task's OldValue is assigned, otherwise its NewValue. Assignment goes
        /// through the setters, so replaying also fires events and may add tasks. Tasks whose
        /// Property is not an OnlineProperties are ignored. An OnlineProperties value with no case
        /// here throws, and each cast must match the type the task was recorded with, for example
        /// String for NetworkName.
        /// </summary>
        public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            System.Enum propertyEnum = dataTaskRef.Property;
            if (propertyEnum is OnlineProperties)
            {
                switch ((OnlineProperties)propertyEnum)
                {
                    case OnlineProperties.HasClientData:
                        this.HasClientData = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case OnlineProperties.Type:
                        this.Type = processType == ProcessType.Undo ? ((IDataTaskRef<OnlineType>)dataTaskRef).OldValue : ((IDataTaskRef<OnlineType>)dataTaskRef).NewValue;
                        break;
                    case OnlineProperties.NetworkName:
                        this.NetworkName = processType == ProcessType.Undo ? ((IDataTaskRef<String>)dataTaskRef).OldValue : ((IDataTaskRef<String>)dataTaskRef).NewValue;
                        break;
                    case OnlineProperties.IpAddr:
                        this.IpAddr = processType == ProcessType.Undo ? ((IDataTaskRef<String>)dataTaskRef).OldValue : ((IDataTaskRef<String>)dataTaskRef).NewValue;
                        break;
                    case OnlineProperties.SelanNumber:
                        this.SelanNumber = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// When no manager instance exists, the null-conditional call records nothing. Otherwise
        /// the manager decides whether a task is added.
        /// </summary>
        protected void AddTransactionTask<T>(T oldValue, T newValue, System.Enum property)
        {

            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen((IDataContractRef)this, oldValue, newValue, property);
        }

        /// <summary>
        /// Writes the target's fields directly, without its setters, so the target records no tasks
        /// and fires no events. The destination must be a McAttribOnline or the cast throws. A null
        /// destination is ignored.
        /// </summary>
        public void CopyTo(IMcAttribOnline destination)
        {
            if (destination == null)
                return;

            McAttribOnline target = (McAttribOnline)destination;
            
            target.hasClientData = this.hasClientData;
            this.clientData.CopyTo(target.clientData);
        }
        #region Save and load   
        /// <summary>
        /// A schema value of -1 means this dataset is not stored, so null is returned. Any version
        /// other than the current one throws.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            const int currentVersion = DataContractVersion;

            int dataContractVersion = schema[StorageDataIdentifier.dataset325];
            if (dataContractVersion == -1)
                return null;

            switch (dataContractVersion)
            {
                case currentVersion:
                    {
                        // Without client data nothing is written, not even "v". The node is then
                        // returned only if it already had content.
                        if (this.hasClientData) // We have local data
                        {
                            // Data set version
                            targetNode.SetAttributeValue("v", currentVersion);

                            targetNode.SetAttributeValue("a0", this.clientData.Type);
                            // An empty or null network name, and likewise the IP address below, is
                            // left out. Load then leaves that field at whatever value it already
                            // holds.
                            if(!string.IsNullOrEmpty(this.clientData.NetworkName))
                            {
                                targetNode.SetAttributeValue("a1", this.clientData.NetworkName);
                            }
                            if(!string.IsNullOrEmpty(this.clientData.IpAddr))
                            {
                                targetNode.SetAttributeValue("a2", this.clientData.IpAddr);
                            }
                            targetNode.SetAttributeValue("a3", this.clientData.SelanNumber);
                        }
                        break;
                    }
                default:
                    throw new System.Data.VersionNotFoundException(this.GetType().FullName + ": " + dataContractVersion);
            } 

            // Null tells the caller there is nothing to store, for example a new empty node when
            // hasClientData is false.
            return (targetNode.HasAttributes || targetNode.HasElements) ? targetNode : null;
        }

        /// <summary>
        /// Returns false only when the version attribute is missing. An unsupported version is
        /// reported but still returns true, with no values changed. Each valid attribute is written
        /// straight into clientData, so it fires no event and records no task. Only HasClientData
        /// goes through its setter, which fires and records on its first transition. An attribute
        /// with a bad value is reported and skipped, and the loop goes on with the rest.
        /// </summary>
        public bool Load(YElement node)
        {
            var version = node.VersionAttribute();
            switch (version)
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                case DataContractVersion:
                    {
                        // Load                        
                        for (XmlKind a = node.AttribIteratorXmlKindFirst(); a != XmlKind.NotInitialized; a = node.AttribIteratorXmlKindNext())
                        {
                            switch (a)
                            {
                                case XmlKind.dataset325_attrib0_v: // Version - processed already
                                    break;

                                case XmlKind.dataset325_attrib1_type:
                                    {
                                        // The attribute is read as text and parsed into
                                        // OnlineType. If the read or the parse fails, the type is
                                        // left unchanged.
                                        if (!node.AttribIteratorValue(out string type) ||
                                            !Enum.TryParse<OnlineType>(type, out OnlineType onlineType))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, a, FileReport.ErrorType.InvalidValue, false);
                                            break;
                                        }

                                        this.clientData.Type = onlineType;
                                        this.HasClientData = true;
                                        break;
                                    }

                                case XmlKind.dataset325_attrib2_networkname:
                                    {
                                        if (!node.AttribIteratorValue(out string networkname))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, a, FileReport.ErrorType.InvalidValue, false);
                                            break;
                                        }
                                        this.clientData.NetworkName = networkname;
                                        this.HasClientData = true;
                                        break;
                                    }

                                case XmlKind.dataset325_attrib3_ipaddr:
                                    {
                                        if (!node.AttribIteratorValue(out string ipAddr))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, a, FileReport.ErrorType.InvalidValue, false);
                                            break;
                                        }
                                        this.clientData.IpAddr = ipAddr;
                                        this.HasClientData = true;
                                        break;
                                    }

                                case XmlKind.dataset325_attrib4_selannumber:
                                    {
                                        if (!node.AttribIteratorValue(out Int32 selan))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, a, FileReport.ErrorType.InvalidValue, false);
                                            break;
                                        }
                                        this.clientData.SelanNumber = selan;
                                        this.HasClientData = true;
                                        break;
                                    }
                                default:
                                    // Unrecognised attributes give a warning only, so files with
                                    // extra attributes still load.
                                    FileReportWriter.AddWarning(node.Name.LocalName, a, FileReport.WarningType.ValueIgnored);
                                    break;

                            }
                        }
                        break;
                    }
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;
            }            
            return true;
        }        
        #endregion
        #region Nested class

        /// <summary>
        /// Plain holder of the stored values, with no notification of its own. The owning class's
        /// setters and Load are what change these fields.
        /// </summary>
        internal class ClientMcData
        {
            public OnlineType Type;
            public String NetworkName;
            public String IpAddr;
            public int SelanNumber;
            public ClientMcData()
            {
            }

            /// <summary>
            /// Copies all four fields one by one; strings are shared by reference, which is
            /// harmless because they are immutable.
            /// </summary>
            public void CopyTo(ClientMcData target)
            {
                target.Type = this.Type;
                target.NetworkName = this.NetworkName;
                target.IpAddr = this.IpAddr;
                target.SelanNumber = this.SelanNumber;
            }
        }

        #endregion
    }
}
