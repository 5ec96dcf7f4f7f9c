/*
 * Combines a read-only machine preset with one client setting: plush availability and four
 * knitting systems, taken from the JSON machine database, plus an IsEnabled flag. IsEnabled uses
 * the same pattern as the other machine attributes: an equality shortcut, a HasClientData mark, a
 * transaction task, a store, then DataChanged through a WeakEvent. The flag can change through its
 * setter only when the preset says plush is available. Process replays undo and redo through that
 * gated setter. Save and Load persist only the flag; the preset is rebuilt from the database.
 */
using System;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Machine
{
    internal class McAttribPlush : IMcAttribPlush
    {
        /// <summary>
        /// Written as "v" by Save and the only version Load reads attributes for; other schema
        /// versions make Save throw.
        /// </summary>
        private const int DataContractVersion = 1;

        public event EventHandler<EventArgs<PlushProperties>> DataChanged
        {
            add { this.dataChangedEvent.Add(value); }
            remove { this.dataChangedEvent.Remove(value); }
        }

        // preset data
        private readonly DalranixMcData dalranixData = new();

        // Client data
        private readonly ClientMcData clientData = new();
        /// <summary>
        /// Stays false until IsEnabled is first set successfully or loaded. The constructors never
        /// change it.
        /// </summary>
        private bool hasClientData = false;

        // Event helper class
        private readonly WeakEvent dataChangedEvent = new();

        /// <summary>
        /// Leaves the preset at its defaults, so IsAvailable is false and every assignment to
        /// IsEnabled is ignored.
        /// </summary>
        public McAttribPlush()
        {
        }
        /// <summary>
        /// The four system values are cast straight from the JSON numbers to KnittingSystem.
        /// </summary>
        public McAttribPlush(JsonMcDbReader jsonMcDb)
        {
            JsonPlush plush = jsonMcDb.Stollmachine.Plush;

            dalranixData.isAvailable = plush.Enable;
            dalranixData.plushSystem1 = (IControlDataEnums.KnittingSystem)plush.System1;
            dalranixData.plushSystem2 = (IControlDataEnums.KnittingSystem)plush.System2;
            dalranixData.plushTandemSystem1 = (IControlDataEnums.KnittingSystem)plush.TandemSystem1;
            dalranixData.plushTandemSystem2 = (IControlDataEnums.KnittingSystem)plush.TandemSystem2;

            // A direct field write, not the setter, so no task is recorded, no event fires and
            // HasClientData stays false.
            this.clientData.isEnabled = false;
        }
        public bool IsEnabled
        {
            get { return this.clientData.isEnabled; }
            set
            {
                // When plush is not available, the assignment is dropped silently: nothing is
                // stored, recorded or fired. This also applies to undo or redo through Process.
                if(!this.dalranixData.isAvailable) return;

                // Once client data exists, assigning the current value does nothing. Before that,
                // even assigning false is recorded and marks client data.
                if (this.HasClientData && this.clientData.isEnabled == value)
                    return;

                this.HasClientData = true;
                this.AddTransactionTask(this.clientData.isEnabled, value, PlushProperties.IsEnabled);

                this.clientData.isEnabled = value;

                this.dataChangedEvent.FireEvent(this, new EventArgs<PlushProperties>(PlushProperties.IsEnabled));
            }
        }

        /// <summary>
        /// Private flag with its own transaction task and change event. Only a replayed undo
        /// through Process sets it back to false.
        /// </summary>
        private bool HasClientData
        {
            get { return this.hasClientData; }
            set
            {
                if (this.hasClientData == value)
                    return;

                this.AddTransactionTask(this.hasClientData, value, PlushProperties.HasClientData);

                this.hasClientData = value;
                this.dataChangedEvent.FireEvent(this, new EventArgs<PlushProperties>(PlushProperties.HasClientData));
            }
        }
        /// <summary>
        /// This and the four system getters below only read the preset, which no setter in this
        /// class changes.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                return this.dalranixData.isAvailable;
            }
        }

        public IControlDataEnums.KnittingSystem System1
        {
            get
            {
                return this.dalranixData.plushSystem1;
            }
        }

        public IControlDataEnums.KnittingSystem System2
        {
            get
            {
                return this.dalranixData.plushSystem2;
            }
        }

        public IControlDataEnums.KnittingSystem TandemSystem1
        {
            get
            {
                return this.dalranixData.plushTandemSystem1;
            }
        }

        public IControlDataEnums.KnittingSystem TandemSystem2
        {
            get
            {
                return this.dalranixData.plushTandemSystem2;
            }
        }

        /// <summary>
        /// For Undo the task's OldValue is assigned, otherwise its NewValue, through the setters.
        /// That means replaying IsEnabled is still subject to the availability check. Tasks for
        /// other property enums are ignored, and unknown PlushProperties values throw.
        /// </summary>
        public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            System.Enum propertyEnum = dataTaskRef.Property;
            if (propertyEnum is PlushProperties)
            {
                switch ((PlushProperties)propertyEnum)
                {
                    case PlushProperties.HasClientData:
                        this.HasClientData = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case PlushProperties.IsEnabled:
                        this.IsEnabled = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        protected void AddTransactionTask<T>(T oldValue, T newValue, System.Enum property)
        {

            // When no manager instance exists, nothing is recorded. Otherwise the manager decides
            // whether a task is added.
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen((IDataContractRef)this, oldValue, newValue, property);
        }

        /// <summary>
        /// Copies the preset as well as the client data, directly into fields, so the target fires
        /// no events and records no tasks. The destination must be a McAttribPlush.
        /// </summary>
        public void CopyTo(IMcAttribPlush destination)
        {
            if (destination == null)
                return;

            McAttribPlush target = (McAttribPlush)destination;
            
            target.hasClientData = this.hasClientData;
            this.dalranixData.CopyTo(target.dalranixData);
            this.clientData.CopyTo(target.clientData);
        }

        #region Save and load   
        /// <summary>
        /// For example, with client data and isEnabled false, only "v" is written. The node then
        /// has an attribute and is returned, yet loading it sets nothing, so HasClientData stays
        /// false.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            const int currentVersion = DataContractVersion;

            int dataContractVersion = schema[StorageDataIdentifier.dataset207];
            if (dataContractVersion == -1)
                return null;

            switch (dataContractVersion)
            {
                case currentVersion:
                    {
                        if (this.hasClientData) // We have local data
                        {
                            // Data set version
                            targetNode.SetAttributeValue("v", currentVersion);

                            // Only a true value is written; false is represented by the attribute
                            // being absent.
                            if(this.clientData.isEnabled)
                            {
                                targetNode.SetAttributeValue("a0", this.clientData.isEnabled);
                            }
                        }
                        break;
                    }
                default:
                    throw new System.Data.VersionNotFoundException(this.GetType().FullName + ": " + dataContractVersion);
            } 

            return (targetNode.HasAttributes || targetNode.HasElements) ? targetNode : null;
        }

        /// <summary>
        /// Returns false only for a missing version attribute. An unsupported version is reported
        /// and returns true without changes. A valid isEnabled is written straight into clientData,
        /// without the availability check, and only HasClientData goes through its setter.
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
                                case XmlKind.dataset207_attrib0_v: // Version - processed already
                                    break;

                                case XmlKind.dataset207_attrib5_isEnabled: // Client data
                                    {
                                        if (!node.AttribIteratorValue(out bool isEnabled))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, a, FileReport.ErrorType.InvalidValue, false);
                                            break;
                                        }
                                        this.clientData.isEnabled = isEnabled;
                                        this.HasClientData = true;
                                        break;
                                    }
                                default:
                                    // Unrecognised attributes give a warning only, so extra
                                    // attributes do not stop loading.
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
        /// Preset values filled by the JSON constructor. They are copied by CopyTo and are not
        /// saved or loaded.
        /// </summary>
        internal class DalranixMcData
        {
            public bool isAvailable;
            public IControlDataEnums.KnittingSystem plushSystem1;
            public IControlDataEnums.KnittingSystem plushSystem2;
            public IControlDataEnums.KnittingSystem plushTandemSystem1;
            public IControlDataEnums.KnittingSystem plushTandemSystem2;
            public void CopyTo(DalranixMcData target)
            {
                target.isAvailable = this.isAvailable;
                target.plushSystem1 = this.plushSystem1;
                target.plushSystem2 = this.plushSystem2;
                target.plushTandemSystem1 = this.plushTandemSystem1;
                target.plushTandemSystem2 = this.plushTandemSystem2;
            }
        }

        /// <summary>
        /// Holds the single client setting. CopyTo copies it field by field.
        /// </summary>
        internal class ClientMcData
        {
            public bool isEnabled;
            public void CopyTo(ClientMcData target)
            {
                target.isEnabled = this.isEnabled;
            }
        }

        #endregion
    }
}
