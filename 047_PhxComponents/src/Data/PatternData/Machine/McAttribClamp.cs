using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.State;
using static Phx.Components.Data.PatternData.State.IControlDataEnums;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Machine
{
    /// <summary>
    /// Settings for possible clamps of a Dalranix knitting machine and used clamp configuration for a design
    /// <para>
    /// For encapsulating, always cast the object to the required interface. Do not cast to the class, because
    /// there may be a subclass which implements behaviours which must be encapsulated.
    /// </para>
    /// </summary>
    internal class McAttribClamp : IMcAttribClamp, IDataContractRef, IDataContract
    {
        /// <summary>
        /// Encapsulation of machine(Dalranix) only data elements.
        /// Storage to this node is allowed only by product link which handles this privilege.
        /// Access privileges are handled outside of this class, because of product link functionality.
        /// </summary>
        internal class DalranixMcData
        {
            public int configId = 0;
            public bool isClampDelay = false;
            public bool isExcludingYcForClamping = false;

            /// <summary>
            /// Deep copy possibleConfigurations.
            /// </summary>
            public void CopyTo(DalranixMcData target)
            {
                // Configurations are appended, not replaced, so copying into a target that already
                // holds items leaves duplicates.
                target.configId = configId;
                target.isClampDelay = isClampDelay;
                target.isExcludingYcForClamping = isExcludingYcForClamping;
                foreach (var item in possibleConfigurations)
                {
                    var copy = new McAttribClampItem();
                    item.CopyTo(copy);
                    target.possibleConfigurations.Add(copy);
                }
            }
            public List<IMcAttribClampItem> possibleConfigurations = new List<IMcAttribClampItem>();
        }
        private readonly DalranixMcData dalranixData = new DalranixMcData();

        /// <summary>
        /// Encapsulation of client (all except machine) data elements.
        /// Storage to this node is opened for all project link consumers.
        /// </summary>
        internal class ClientMcData
        {
            /// <summary>
            /// -1 means no clamp has been chosen yet.
            /// </summary>
            public int usedConfigId = -1;

            public void CopyTo(ClientMcData target)
            {
                target.usedConfigId = usedConfigId;
            }
        }
        private readonly ClientMcData clientData = new ClientMcData();

        public event EventHandler<EventArgs<ClampProperties>> DataChanged
        {
            add => dataChangedEvent.Add(value);
            remove => dataChangedEvent.Remove(value);
        }
        private readonly WeakEvent dataChangedEvent = new WeakEvent();

        private bool hasClientData;

        /// <summary>
        /// Default constructor for deserialization.
        /// </summary>
        public McAttribClamp() { }

        public McAttribClamp(JsonMcDbReader jsonMcDb)
        {
            JsonClamp jClamps = jsonMcDb.Stollmachine.Clamps;
            JsonTableClampConfig jTableConfigs = jsonMcDb.DalranixTables.TableClampConfig;

            var enumConfigs = (ClampConfigurations[])Enum.GetValues(typeof(ClampConfigurations));
            string[] enumConfigsNames = Enum.GetNames(typeof(ClampConfigurations));
            var enumClampType = (StrokeClampType[])Enum.GetValues(typeof(StrokeClampType));
            string[] enumClampTypeNames = Enum.GetNames(typeof(StrokeClampType));

            foreach (string configName in jClamps.Clamps)
            {
                // A clamp name listed for the machine but missing from the configuration table
                // aborts construction.
                var jsonConfig = jTableConfigs.FindConfig(configName);
                if (jsonConfig == null)
                    throw new System.NullReferenceException("Clamp configuration " + configName + " not found");
                string excludedPosLeft = string.Join(",", jsonConfig.ExcludedPosLeft);
                string excludedPosRight = string.Join(",", jsonConfig.ExcludedPosRight);

                //search enum ClampConfiguration
                int configId = 0;
                // The JSON type name is matched against the enum member names; with no match the
                // ID stays 0.
                for (int i = 0; i < enumConfigsNames.Length; i++)
                {
                    if (enumConfigsNames[i] == jsonConfig.Type)
                    {
                        configId = (int)enumConfigs[i];
                    }
                }
                //search enum StrokeClampType
                StrokeClampType s = StrokeClampType.ClampNot;
                // An unmatched stroke setting name falls back to ClampNot.
                for (int i = 0; i < enumClampTypeNames.Length; i++)
                {
                    if (enumClampTypeNames[i] == jsonConfig.StrokeSetting)
                    {
                        s = enumClampType[i];
                    }
                }

                IMcAttribClampItem item = new McAttribClampItem()
                {
                    ConfigID = configId,
                    CountYcTracks = jsonConfig.CountYcTracks,
                    MaxCountYcPerTrack = jsonConfig.MaxCountYcPerTrack,
                    CountClampPosLeft = jsonConfig.CountLeft,
                    CountClampPosRight = jsonConfig.CountRight,
                    MotorClampPosLeft = jsonConfig.MotorClampPosLeft.GetValueOrDefault(0),
                    MotorClampPosRight = jsonConfig.MotorClampPosRight.GetValueOrDefault(0),
                    StrokeClampSettingsID = s,
                    UseOnlyEverySecondClamp = jsonConfig.OnlyEverySecond,
                    DistanceBetweenClampPos = jsonConfig.DistanceBetweenClampPos,
                    DistanceClampToOuterNeedle = jsonConfig.DistanceClampToOuterNeedle,
                    DistanceCatchhook1Clamp1 = jsonConfig.DistanceCatchhook1Clamp1,
                    PositionCatchhook2 = jsonConfig.PositionCatchhook2,
                    Comment = jsonConfig.Comment,
                    ExcludedPosLeft = excludedPosLeft,
                    ExcludedPosRight = excludedPosRight,
                    CollectionClamp = jsonConfig.CollectionClamb,
                };
                dalranixData.possibleConfigurations.Add(item);
            }

            // The default clamp is both the machine's reference configuration and the first choice
            // for the design. It must exist in the table, otherwise construction throws.
            string clampWithTrace = jClamps.DefaultClamp;
            var jsonRefConfig = jTableConfigs.FindConfig(clampWithTrace);
            if (jsonRefConfig == null)
                throw new System.NullReferenceException("Clamp configuration " + clampWithTrace + " not found");
            //search enum ClampConfiguration
            int refConfigId = 0;
            for (int i = 0; i < enumConfigsNames.Length; i++)
            {
                if (enumConfigsNames[i] == jsonRefConfig.Type)
                {
                    refConfigId = (int)enumConfigs[i];
                }
            }
            dalranixData.configId = refConfigId;

            dalranixData.isClampDelay = jClamps.ClampDelay;
            dalranixData.isExcludingYcForClamping = jClamps.IsExcludingYcForClamping;

            // The client choice starts equal to the reference, but hasClientData stays false, so
            // nothing is saved until a user picks a clamp.
            clientData.usedConfigId = refConfigId;
        }

        /// <summary>
        /// Gets or Sets clamp selection
        /// </summary>
        public int UsedConfigId
        {
            get => clientData.usedConfigId;
            set
            {
                //Look, if new value is valid configuration.
                bool isValid = dalranixData.possibleConfigurations != null && dalranixData.possibleConfigurations.Any(id => id.ConfigID == value);
                // IDs not offered by the machine are ignored without an error or event.
                if (!isValid) return; // invalid configuration, take no action

                // Setting the same ID again only counts as a no-op once a client choice exists.
                // Before that, picking the default ID still records a transaction and marks client
                // data.
                if (hasClientData && clientData.usedConfigId == value)
                    return;
                // The undo record is written before the field changes so it holds the old ID.
                HasClientData = true;
                AddTransactionTask(clientData.usedConfigId, value, ClampProperties.UsedConfigId);
                clientData.usedConfigId = value;
                dataChangedEvent.FireEvent(this, new EventArgs<ClampProperties>(ClampProperties.UsedConfigId));
            }
        }

        /// <summary>
        /// Gets the used configuration.
        /// </summary>
        public IMcAttribClampItem UsedConfig
        {
            get
            {
                int clampConfigId = hasClientData ? clientData.usedConfigId : dalranixData.configId;
                // First throws when no configuration has the selected ID, for example after
                // loading an ID the current machine does not offer.
                return dalranixData.possibleConfigurations.First(id => id.ConfigID == clampConfigId);
            }
        }

        /// <summary>
        /// Gets or sets the clamp configurations has been changed demands for a clamp.
        /// </summary>
        private bool HasClientData
        {
            get => hasClientData;
            set
            {
                if (hasClientData == value) return;
                // This event fires before the field is updated, so handlers still read the old
                // flag. Undo of this flag is recorded separately from the ID change.
                AddTransactionTask(hasClientData, value, ClampProperties.HasClientData);
                dataChangedEvent.FireEvent(this, new EventArgs<ClampProperties>(ClampProperties.HasClientData));
                hasClientData = value;
            }
        }

        /// <summary>
        /// A value indicating if there is a delay when activating and deactivating a clamp.
        /// </summary>
        public bool IsClampDelay => dalranixData.isClampDelay;

        /// <summary>
        /// A value indicating if excluding Yc for clamping is possible.
        /// </summary>
        public bool ExcludingYcForClampingIsPossible => dalranixData.isExcludingYcForClamping;

        /// <summary>
        /// Gets possible clamping configurations for actual machine.
        /// Values specified externally in machine dependant data repository.
        /// </summary>
        public IEnumerable<IMcAttribClampItem> PossibleConfigurations => dalranixData.possibleConfigurations.AsEnumerable();

        /// <summary>
        /// Returns a value indicating whether at least one possible clamp configuration offers at least one regular clamp.
        /// </summary>
        public bool IsClampPossible => PossibleConfigurations.Any(x => x.CountClampPosLeft > 0 || x.CountClampPosRight > 0);

        /// <summary>
        /// Process a project repository task. Is called by transaction manager by undo/redo functionality.
        /// </summary>
        /// <param name="dataTaskRef">The data task reference with required data.</param>
        /// <param name="processType">Indicates whether to do or undo the task.</param>
        public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Tasks for other property types are ignored. Replaying goes through the public
            // setters, so an undone ID is re-checked against the possible configurations.
            if (!(dataTaskRef.Property is ClampProperties property)) return;
            switch (property)
            {
                case ClampProperties.HasClientData:
                    HasClientData = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    break;
                case ClampProperties.UsedConfigId:
                    UsedConfigId = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // Without an open transaction or a transaction manager, the change is applied but
            // cannot be undone.
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        /// <summary>
        /// Makes a copy of this instance into a specified adressed machine attribute.
        /// </summary>
        /// <param name="destination">The destination attribute to copy to.</param>
        public void CopyTo(IMcAttribClamp destination)
        {
            if (destination == null) return;
            McAttribClamp castDestination = (McAttribClamp)destination;

            // The field is copied directly so the copy records no transaction and raises no event.
            castDestination.hasClientData = hasClientData;

            dalranixData.CopyTo(castDestination.dalranixData);
            clientData.CopyTo(castDestination.clientData);
        }

        /// <summary>
        /// Compare cientData to dalranixData.
        /// </summary>
        public bool CompareClientDalranix() => clientData.usedConfigId == dalranixData.configId;

        /// <summary>
        /// Saves the object values to the specific XML node.
        /// </summary>
        /// <param name="schema">Provides data set versions</param>
        /// <param name="targetNode">XML node to fill</param>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            int datasetversion = schema[StorageDataIdentifier.dataset203];
            if (datasetversion == -1) return null;
            if (datasetversion == 1)
            {
                if (hasClientData)
                {
                    // Only a client choice is saved; without one the node stays empty and null is
                    // returned.
                    targetNode.SetAttributeValue("v", datasetversion);
                    targetNode.SetAttributeValue("a0", UsedConfigId);
                }
            }
            else
            {
                throw new VersionNotFoundException($"{GetType().FullName}: {datasetversion.ToString()}");
            }

            return (targetNode.HasAttributes || targetNode.HasElements) ? targetNode : null;
        }

        /// <summary>
        /// Read stored data from xml node.
        /// </summary>
        /// <param name="node">Node to read XML attributes from.</param>
        /// <returns>Returns <c>true</c> if data was successfully loaded, otherwise <c>false</c></returns>
        public bool Load(YElement node)
        {
            switch (node.VersionAttribute())
            {
                case 1:
                    break;
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    return true;
            }

            for (var attribute = node.AttribIteratorXmlKindFirst(); attribute != System.Xml.Linq.XmlKind.None; attribute = node.AttribIteratorXmlKindNext())
            {
                switch (attribute)
                {
                    case XmlKind.v:
                        break;
                    case XmlKind.a0:
                        {
                            if (!node.AttribIteratorValue(out Int32 IntValue))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue);
                                return false;
                            }
                            // The loaded ID is not checked against the possible configurations,
                            // and no undo entry or event is produced.
                            clientData.usedConfigId = IntValue;
                            hasClientData = true;
                            break;
                        }
                    default:
                        FileReportWriter.AddWarning(node.Name.LocalName, attribute, FileReport.WarningType.ValueIgnored);
                        break;
                }
            }

            for (var element = node.ElementIteratorXmlKindFirst(out YElement elementValue); element != System.Xml.Linq.XmlKind.None; element = node.ElementIteratorXmlKindNext(elementValue))
            {
                switch (element)
                {
                    case XmlKind.a1:
                        // An a1 element is handed to the selected configuration item, so it must
                        // come after a0 has set the ID.
                        if (!((McAttribClampItem)UsedConfig).Load(elementValue))
                            return false;
                        break;
                    default:
                        FileReportWriter.AddWarning(node.Name.LocalName, elementValue.Name.LocalName, FileReport.WarningType.ValueIgnored);
                        break;
                }
            }
            return true;
        }
    }
}
