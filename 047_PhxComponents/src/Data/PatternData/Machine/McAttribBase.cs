/*
 * Holds one machine entry's base attributes in two parts: read-only database values filled from a
 * JSON machine database reader, and client-editable values such as type name, file names, client
 * ID, OS version and name-server ID. Each client setter records an old/new task through the
 * transaction manager when an instance exists, raises DataChanged, then stores the value. Process
 * replays those tasks for undo or redo through the same setters. Save writes the client values as
 * short attributes a0 to a4 plus a version attribute, and Load reads them back for versions 1 and
 * 2. Changing a client value through its setter marks the entry as having client data, which in
 * turn marks it as a client machine.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Contracts;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Machine
{
    internal class McAttribBase : IMcAttribBase, IDataContractRef, ITableYcAndTechnicPresenter
    {
        /// <summary>
        /// Owning machine attribute object; its own parent is handed to both table references, and
        /// its Gauges supply the gauge shown in FullName.
        /// </summary>
        private readonly McAttrib parent;
        /// <summary>
        /// Table references are created once per instance and exposed both through the interface
        /// and as typed internal properties.
        /// </summary>
        private readonly TableRefYc tableYc;
        private readonly TableRefTechnicColor tableTechnicColor;
        /// <summary>
        /// Set when a client value is edited or loaded; Save writes nothing for this entry unless
        /// it is true.
        /// </summary>
        private bool hasClientData;
        /// <summary>
        /// Written only inside its setter, so every change is logged and signaled; once
        /// hasClientData switches to true this is driven to true as well.
        /// </summary>
        private bool isClientMachine;

        /// <summary>
        /// Database values; the field is readonly, but the object's contents are still written by
        /// the JSON constructor and by CopyTo from another instance.
        /// </summary>
        [NotNull]
        private readonly DalranixMcData dalranixData = new DalranixMcData();

        /// <summary>
        /// Editable values; the public setters, Load and CopyTo all write into this one object.
        /// </summary>
        [NotNull]
        private readonly ClientMcData clientData = new ClientMcData();

        /// <summary>
        /// Shared by all setters below; handlers reach it through the DataChanged accessors.
        /// </summary>
        [NotNull]
        private readonly WeakEvent dataChangedEvent = new WeakEvent();

        /// <summary>
        /// Creates an empty entry: both data objects keep their initializer defaults, so strings
        /// are null and numbers zero; Save omits ClientMcId only when it is 0 and NameServerId only
        /// when it is -1.
        /// </summary>
        public McAttribBase(McAttrib mcAttrib)
        {
            parent = mcAttrib;
            // Both table references are built from the owner's own parent, not from the owner
            // itself.
            tableYc = new TableRefYc(parent.parent);
            tableTechnicColor = new TableRefTechnicColor(parent.parent);
        }

        /// <summary>
        /// Builds the entry from the JSON machine database for one gauge: the base record fills the
        /// database data, the needle-bed gap table is searched for that gauge, and the client data
        /// is seeded from the database values.
        /// </summary>
        public McAttribBase([NotNull] JsonMcDbReader jsonMcDb, McAttrib mcAttrib, int gaugeId)
        {
            parent = mcAttrib;
            tableYc = new TableRefYc(parent.parent);
            tableTechnicColor = new TableRefTechnicColor(parent.parent);
            
            // Replaces the initializer instance. IsDesignMachine comes from a case-insensitive
            // invariant comparison, so a type name of "designmachine" or "DESIGNMACHINE" yields
            // true. NeedleSelection is a plain cast of the stored number, so a number outside the
            // enum is kept as is.
            dalranixData = new DalranixMcData
            {
                DalranixMcId = jsonMcDb.Stollmachine.Base.DalranixMachineID,
                DkNo = jsonMcDb.Stollmachine.Base.DKNo,
                TypeName = jsonMcDb.Stollmachine.Base.TypeName,
                Annotations = jsonMcDb.Stollmachine.Base.Annotations,
                CPU = jsonMcDb.Stollmachine.Base.CPU,
                CPUVersion = jsonMcDb.Stollmachine.Base.CPUVersion,
                ClassId = jsonMcDb.Stollmachine.Base.ClassID,
                GenerationId = jsonMcDb.Stollmachine.Base.McGenerationID,
                ComponentType = jsonMcDb.Stollmachine.Base.ComponentType,
                IsKnitAndWear = jsonMcDb.Stollmachine.Base.KnitAndWear,
                IsNotSupported = jsonMcDb.Stollmachine.Base.NotSupported,
                IsDesignMachine = string.Compare(jsonMcDb.Stollmachine.Base.TypeName, "DesignMachine", true, System.Globalization.CultureInfo.InvariantCulture) == 0,
                IsNeedleBedGapAdjustable = jsonMcDb.Stollmachine.Base.NeedleBedGapAdjustable,
                NeedleSelection = (NeedleSelectionType)jsonMcDb.Stollmachine.Base.NeedleSelectionType,
            };

            dalranixData.NeedlebedDistancesForCurrentGauge = null;
            // Reads the value just stored in dalranixData, so this check must follow the
            // initializer above.
            if (IsNeedleBedGapAdjustable)
            {
                // The loop does not stop at a match: if several rows carry the gauge ID, each one
                // replaces the previous object and the last row wins; with no match the distances
                // stay null.
                foreach (var tableItemNeedleBedGaps in jsonMcDb.DalranixTables.TableNeedleBedGaps.NeedleBedGaps)
                {
                    if (tableItemNeedleBedGaps.GaugeID == gaugeId)
                    {
                        dalranixData.NeedlebedDistancesForCurrentGauge = new IMcAttribBase.NeedlebedDistances();
                        dalranixData.NeedlebedDistancesForCurrentGauge.CombGapSmall = tableItemNeedleBedGaps.CombGapSmall;
                        dalranixData.NeedlebedDistancesForCurrentGauge.CombGapMedium = tableItemNeedleBedGaps.CombGapMedium;
                        dalranixData.NeedlebedDistancesForCurrentGauge.CombGapLarge = tableItemNeedleBedGaps.CombGapLarge;
                        dalranixData.NeedlebedDistancesForCurrentGauge.CarriageMoveGapMin = tableItemNeedleBedGaps.CarriageMoveGapMin;
                        dalranixData.NeedlebedDistancesForCurrentGauge.CarriageMoveGapMax = tableItemNeedleBedGaps.CarriageMoveGapMax;
                        dalranixData.NeedlebedDistancesForCurrentGauge.Comment = tableItemNeedleBedGaps.Comment;
                    }
                }
            }

            // Client data starts as a copy of the database identity. ClientMcId takes
            // DalranixMcId, which reads the dalranixData assigned above. The OS version is empty
            // and NameServerId is -1, the values Save leaves out. The file name fields stay null.
            clientData = new ClientMcData
            {
                ClientMcId = DalranixMcId,
                TypeName = dalranixData.TypeName,
                McOsVersion = string.Empty,
                NameServerId = -1
            };
            // Copies HasClientData into IsClientMachine only when it is not already set; this goes
            // through the setter, so any change is logged and signaled.
            if (IsClientMachine == false)
            {
                IsClientMachine = HasClientData;
            }
        }

        /// <summary>
        /// Exposes the shared event object; each setter below fires it with the McBaseProperties
        /// member that changed.
        /// </summary>
        public event System.EventHandler<EventArgs<McBaseProperties>> DataChanged
        {
            add => dataChangedEvent.Add(value);
            remove => dataChangedEvent.Remove(value);
        }

        /// <summary>
        /// Client-side type name, seeded from the database name and editable; DalranixTypeName
        /// keeps the database value.
        /// </summary>
        public string TypeName
        {
            get => clientData.TypeName;
            set
            {
                // Unchanged values return early, so no task, event or HasClientData change
                // happens; string equality here is ordinal and case-sensitive.
                if (clientData.TypeName == value)
                {
                    return;
                }

                // Set before the TypeName task is added, so on a first edit within one transaction
                // the HasClientData task and then the IsClientMachine task are recorded ahead of
                // the TypeName task.
                HasClientData = true;
                // ReSharper disable once ExplicitCallerInfoArgument
                AddTransactionTask(clientData.TypeName, value, McBaseProperties.TypeName);
                // Fired before the assignment below, so a handler that reads TypeName during the
                // event still sees the old value.
                dataChangedEvent.FireEvent(this, new EventArgs<McBaseProperties>(McBaseProperties.TypeName));

                clientData.TypeName = value;
            }
        }

        /// <summary> DB type name </summary>
        public string DalranixTypeName => dalranixData.TypeName;

        /// <summary>
        /// Same record, signal and store pattern as TypeName; this value is copied by CopyTo but is
        /// neither written by Save nor read by Load.
        /// </summary>
        public string FileName
        {
            get => clientData.FileName;
            set
            {
                if (clientData.FileName == value)
                {
                    return;
                }

                HasClientData = true;
                // ReSharper disable once ExplicitCallerInfoArgument
                AddTransactionTask(clientData.FileName, value, McBaseProperties.FileName);
                dataChangedEvent.FireEvent(this, new EventArgs<McBaseProperties>(McBaseProperties.FileName));

                clientData.FileName = value;
            }
        }

        /// <summary>
        /// Same pattern; like FileName it is not part of the saved attributes.
        /// </summary>
        public string FileNameConfigurationTemplate
        {
            get => clientData.FileNameConfigurationTemplate;
            set
            {
                if (clientData.FileNameConfigurationTemplate == value)
                {
                    return;
                }

                HasClientData = true;
                // ReSharper disable once ExplicitCallerInfoArgument
                AddTransactionTask(clientData.FileNameConfigurationTemplate, value, McBaseProperties.FileNameConfigurationTemplate);
                dataChangedEvent.FireEvent(this, new EventArgs<McBaseProperties>(McBaseProperties.FileNameConfigurationTemplate));

                clientData.FileNameConfigurationTemplate = value;
            }
        }

        /// <summary>
        /// Same pattern; also outside the saved attributes.
        /// </summary>
        public string FileNameKwConfigurationTemplate
        {
            get => clientData.FileNameKwConfigurationTemplate;
            set
            {
                if (clientData.FileNameKwConfigurationTemplate == value)
                {
                    return;
                }

                HasClientData = true;
                // ReSharper disable once ExplicitCallerInfoArgument
                AddTransactionTask(clientData.FileNameKwConfigurationTemplate, value, McBaseProperties.FileNameKwConfigurationTemplate);
                dataChangedEvent.FireEvent(this, new EventArgs<McBaseProperties>(McBaseProperties.FileNameKwConfigurationTemplate));

                clientData.FileNameKwConfigurationTemplate = value;
            }
        }

        /// <summary>
        /// Explicit interface member returning the same instance as the internal TableYc property.
        /// </summary>
        ITableRefYc ITableYcAndTechnicPresenter.TableYc => tableYc;

        [NotNull]
        internal TableRefYc TableYc => tableYc;

        ITableRefTechnicColor ITableYcAndTechnicPresenter.TableTechnicColor => tableTechnicColor;

        [NotNull]
        internal TableRefTechnicColor TableTechnicColor => tableTechnicColor;

        /// <summary>
        /// Built from the client type name, not the database one, plus the owner's gauge: a type
        /// name "T1" with gauge 7 gives "T1, E7".
        /// </summary>
        public string FullName => clientData.TypeName + ", E" + parent.Gauges.Gauge;

        /// <summary>
        /// Saved as a0 when nonzero; the JSON constructor seeds it with the database ID.
        /// </summary>
        public int ClientMcId
        {
            get => clientData.ClientMcId;
            set
            {
                if (clientData.ClientMcId == value)
                {
                    return;
                }

                HasClientData = true;
                // ReSharper disable once ExplicitCallerInfoArgument
                AddTransactionTask(clientData.ClientMcId, value, McBaseProperties.ClientMcId);
                dataChangedEvent.FireEvent(this, new EventArgs<McBaseProperties>(McBaseProperties.ClientMcId));

                clientData.ClientMcId = value;
            }
        }

        /// <summary>
        /// Saved as a2 when neither null nor empty.
        /// </summary>
        public string McOsVersion
        {
            get => clientData.McOsVersion;
            set
            {
                if (clientData.McOsVersion == value)
                {
                    return;
                }

                HasClientData = true;
                // ReSharper disable once ExplicitCallerInfoArgument
                AddTransactionTask(clientData.McOsVersion, value, McBaseProperties.McOsVersion);
                dataChangedEvent.FireEvent(this, new EventArgs<McBaseProperties>(McBaseProperties.McOsVersion));

                clientData.McOsVersion = value;
            }
        }

        /// <summary>
        /// Saved as a3 unless it is -1, the value the JSON constructor sets.
        /// </summary>
        public int NameServerId
        {
            get => clientData.NameServerId;
            set
            {
                if (clientData.NameServerId == value)
                {
                    return;
                }

                HasClientData = true;
                // ReSharper disable once ExplicitCallerInfoArgument
                AddTransactionTask(clientData.NameServerId, value, McBaseProperties.NameServerId);
                dataChangedEvent.FireEvent(this, new EventArgs<McBaseProperties>(McBaseProperties.NameServerId));

                clientData.NameServerId = value;
            }
        }

        /// <summary>
        /// Besides logging and signaling its own change, switching this to true drives
        /// IsClientMachine to true, so one client edit can record up to three tasks; switching it
        /// to false leaves IsClientMachine unchanged.
        /// </summary>
        private bool HasClientData
        {
            get => hasClientData;
            set
            {
                if (hasClientData == value)
                {
                    return;
                }

                // ReSharper disable once ExplicitCallerInfoArgument
                AddTransactionTask(hasClientData, value, McBaseProperties.HasClientData);
                dataChangedEvent.FireEvent(this, new EventArgs<McBaseProperties>(McBaseProperties.HasClientData));

                hasClientData = value;

                if (hasClientData)
                {
                    IsClientMachine = true;
                }
            }
        }

        /// <summary>
        /// !!! USE ONLY IN WriteStatusMessageMachineChanged DURING LOADING !!!
        /// </summary>
        public bool IsClientMachine
        {
            // Logged and signaled like the client values but does not touch HasClientData; Save
            // writes it as a4 only when client data exists.
            get => isClientMachine;
            set
            {
                if (isClientMachine == value)
                {
                    return;
                }

                // ReSharper disable once ExplicitCallerInfoArgument
                AddTransactionTask(isClientMachine, value, McBaseProperties.IsClientMachine);
                dataChangedEvent.FireEvent(this, new EventArgs<McBaseProperties>(McBaseProperties.IsClientMachine));

                isClientMachine = value;
            }
        }

        /// <summary>
        /// The database-only values below have no setters; they change only through the JSON
        /// constructor or CopyTo.
        /// </summary>
        public string Annotations => dalranixData.Annotations;

        public int DalranixMcId => dalranixData.DalranixMcId;

        /// <summary>
        /// ID for sorting by production date
        /// </summary>
        public int DkNo => dalranixData.DkNo;

        /// <summary>
        /// 1 = Flat-, 2 = Circular-, 3 = Logic-Machine
        /// </summary>
        public int ClassId => dalranixData.ClassId;

        /// <summary>
        /// generation ID
        /// </summary>
        public int GenerationId => dalranixData.GenerationId;

        /// <summary>
        /// [Transfertuck = 1, Sweater = 2, Charter = 3, Antistatic = 4]
        /// </summary>
        public int ComponentType => dalranixData.ComponentType;

        public string CPU => dalranixData.CPU;

        public int CPUVersion => dalranixData.CPUVersion;

        public bool IsKnitAndWear => dalranixData.IsKnitAndWear;

        /// <summary>
        /// Standard machine (cannot be marked as not supported by user)
        /// </summary>
        public bool IsNotSupported => dalranixData.IsNotSupported;

        /// <summary> Machine list DesignMachine </summary>
        public bool IsDesignMachine => dalranixData.IsDesignMachine;

        /// <summary>
        /// Allows a finer adjustment of the needle bed gap in 0.25mm steps
        /// </summary>
        public bool IsNeedleBedGapAdjustable => dalranixData.IsNeedleBedGapAdjustable;

        /// <summary>
        /// Selection for needle bed distance setting, by Y carriage or manually, applies for all the machines
        /// </summary>
        public NeedleSelectionType NeedleSelection => dalranixData.NeedleSelection;

        /// <summary>
        /// Null when the machine is not gap-adjustable or no gap row matched the gauge.
        /// </summary>
        public IMcAttribBase.NeedlebedDistances NeedlebedDistancesForCurrentGauge => dalranixData.NeedlebedDistancesForCurrentGauge;

        public bool IsValid => dalranixData != null && clientData != null;

        /// <summary>
        /// Applies a recorded task: Undo takes its old value, any other process type takes its new
        /// value. The value goes through the public setter, so the equality early return still
        /// applies and the replay passes through AddTransactionTask again.
        /// </summary>
        public void Process([NotNull] IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Tasks whose property belongs to another enum type are ignored rather than rejected.
            if (!(dataTaskRef.Property is McBaseProperties))
            {
                return;
            }

            // Each cast must match the property's type: bool for the two flags, int for the two
            // IDs and string for the rest; a task of another generic type throws
            // InvalidCastException.
            switch (dataTaskRef.Property)
            {
                // A value with no case here throws ArgumentOutOfRangeException.
                case McBaseProperties.HasClientData: HasClientData = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue; break;
                case McBaseProperties.IsClientMachine: IsClientMachine = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue; break;
                case McBaseProperties.NameServerId: NameServerId = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue; break;
                case McBaseProperties.TypeName: TypeName = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue; break;
                case McBaseProperties.ClientMcId: ClientMcId = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue; break;
                case McBaseProperties.McOsVersion: McOsVersion = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue; break;
                case McBaseProperties.FileName: FileName = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue; break;
                case McBaseProperties.FileNameConfigurationTemplate: FileNameConfigurationTemplate = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue; break;
                case McBaseProperties.FileNameKwConfigurationTemplate: FileNameKwConfigurationTemplate = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue; break;
                default: throw new System.ArgumentOutOfRangeException();
            }
        }

        protected void AddTransactionTask<T>(T oldValue, T newValue, System.Enum property)
        {
            // Passes this object as the task's owner; when no transaction manager instance exists
            // nothing is recorded, but the caller still applies the change.
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        /// <summary>
        /// we do not copy "TableYc"
        /// </summary>
        /// <param name="destination"></param>
        public void CopyTo(IMcAttribBase destination)
        {
            // A null destination is ignored silently.
            if (destination == null)
            {
                return;
            }

            // Direct cast, so a destination of another IMcAttribBase implementation throws
            // InvalidCastException.
            var target = (McAttribBase)destination;
            // Written to the field, bypassing the setter, so no task or event is produced and the
            // target's isClientMachine is not updated.
            target.hasClientData = hasClientData;

            // Copies into the target's existing data objects; reference fields such as the table
            // references and the needle-bed distances end up shared rather than duplicated.
            dalranixData.CopyTo(target.dalranixData);
            clientData.CopyTo(target.clientData);
        }

        /// <summary>
        /// Writes client values onto targetNode and returns it, or returns null when the schema
        /// gives -1 or the node ends up with no attributes and no children.
        /// </summary>
        public YElement Save([NotNull] IStorageSchema schema, [NotNull] YElement targetNode)
        {
            var dataset = schema[StorageDataIdentifier.dataset198]; // this id combines multiple IDs of sub elements belonging to the same component/class

            // A dataset of -1 skips all writing and returns null.
            if (dataset != -1)
            {
                switch (dataset)
                {
                    // Only format 2 is written; it corresponds to the newer Load case, which also
                    // reads a4.
                    case 2:
                    {
                        // Without client data nothing is added, so a node that was empty on entry
                        // makes the method return null.
                        if (hasClientData)
                        {
                            // Each value is left out when it equals its empty marker: 0 for the
                            // client ID, null or empty for strings, -1 for the name-server ID. For
                            // example ClientMcId 0, TypeName "T1", McOsVersion "" and NameServerId
                            // -1 write only a1 and a4.
                            if (clientData.ClientMcId != 0)
                            {
                                targetNode.SetAttributeValue("a0", clientData.ClientMcId);
                            }

                            if (string.IsNullOrEmpty(clientData.TypeName) == false)
                            {
                                targetNode.SetAttributeValue("a1", clientData.TypeName);
                            }

                            if (string.IsNullOrEmpty(clientData.McOsVersion) == false)
                            {
                                targetNode.SetAttributeValue("a2", clientData.McOsVersion);
                            }

                            if (clientData.NameServerId != -1)
                            {
                                targetNode.SetAttributeValue("a3", clientData.NameServerId);
                            }

                            // Written whenever client data exists, so the version attribute below
                            // follows on this path.
                            targetNode.SetAttributeValue("a4", IsClientMachine);

                            // version
                            if (targetNode.HasAttributes)
                            {
                                // The version attribute holds the dataset number, 2 here.
                                targetNode.SetAttributeValue("v", dataset);
                            }
                        }

                        break;
                    }

                    // Any other schema dataset number is an error rather than a silent skip.
                    default:
                        throw new System.Data.VersionNotFoundException(GetType().FullName + ": " + dataset);
                }

                // Checks both attributes and child elements, so a node that already had content is
                // returned even when nothing was added here.
                if (targetNode.HasAttributes == false && targetNode.HasElements == false)
                {
                    return null;
                }

                return targetNode;
            }

            return null;
        }

        /// <summary>
        /// Reads client values from one node. Returns false only when the node has no version (-1),
        /// after reporting a wrong-node error; an unknown version is reported but still returns
        /// true.
        /// </summary>
        public bool Load([NotNull] YElement node)
        {
            var dataset = node.VersionAttribute();

            switch (dataset)
            {
                case -1:
                {
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                }

                case 1:
                {
                    // Walks the node's attributes by kind; the id attribute is skipped, and a
                    // value that fails to parse is reported and leaves its field unchanged.
                    for (var xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.XmlNone; xmlKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.xmlId: break; // "id"

                            // Loaded values go straight into clientData, so no task or DataChanged
                            // event is raised for them, but HasClientData is set through its
                            // setter, which can record and signal the flag changes.
                            case XmlKind.xmlA0: // "ID_DESIGN_MACHINE":
                            {
                                if (!(node.AttribIteratorValue(out int value)))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }

                                clientData.ClientMcId = value;
                                HasClientData = true;
                                break;
                            }

                            case XmlKind.xmlA1: // "DESIGN_MACHINE_NAME":
                            {
                                if (!(node.AttribIteratorValue(out string value)))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    break;
                                }

                                clientData.TypeName = value;
                                HasClientData = true;
                                break;
                            }

                            case XmlKind.xmlA2: // "DESIGN_MACHINE_OS_VERSION":
                            {
                                if (!node.AttribIteratorValue(out string value))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    break;
                                }

                                clientData.McOsVersion = value;
                                HasClientData = true;
                                break;
                            }

                            case XmlKind.xmlA3: // "DESIGN_MACHINE_NET_BIOS_ID"
                            {
                                if (!node.AttribIteratorValue(out int value))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }

                                clientData.NameServerId = value;
                                HasClientData = true;
                                break;
                            }

                            // Version 1 has no a4 case, so an a4 attribute ends up here as an
                            // ignored value.
                            default:
                            {
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                break;
                            }
                        }
                    }

                    break;
                }

                // Same handling as version 1, plus the a4 client-machine flag.
                case 2:
                {
                    for (var xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.XmlNone; xmlKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.xmlId: break; // "id"

                            case XmlKind.xmlA0: // "ID_DESIGN_MACHINE":
                            {
                                if (!(node.AttribIteratorValue(out int value)))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }

                                clientData.ClientMcId = value;
                                HasClientData = true;
                                break;
                            }

                            case XmlKind.xmlA1: // "DESIGN_MACHINE_NAME":
                            {
                                if (!(node.AttribIteratorValue(out string value)))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    break;
                                }

                                clientData.TypeName = value;
                                HasClientData = true;
                                break;
                            }

                            case XmlKind.xmlA2: // "DESIGN_MACHINE_OS_VERSION":
                            {
                                if (!node.AttribIteratorValue(out string value))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    break;
                                }

                                clientData.McOsVersion = value;
                                HasClientData = true;
                                break;
                            }

                            case XmlKind.xmlA3: // "DESIGN_MACHINE_NET_BIOS_ID"
                            {
                                if (!(node.AttribIteratorValue(out int value)))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }

                                clientData.NameServerId = value;
                                HasClientData = true;
                                break;
                            }

                            case XmlKind.xmlA4:
                            {
                                if (!node.AttribIteratorValue(out bool value))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }

                                // Both this line and the HasClientData setter write
                                // IsClientMachine, so attribute order decides the result: a4 false
                                // read after a0 leaves it false, while a4 false read before a0 is
                                // overwritten with true when a0 first sets HasClientData.
                                IsClientMachine = value;
                                break;
                            }

                            default:
                            {
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                break;
                            }
                        }
                    }

                    break;
                }

                // Reported as unsupported; nothing is read, yet the method still returns true.
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Mutable bag of the editable values; its CopyTo is a plain field-by-field assignment, so
        /// the target refers to the same string instances.
        /// </summary>
        internal class ClientMcData
        {
            public string TypeName;
            public string FileName;
            public string FileNameConfigurationTemplate;
            public string FileNameKwConfigurationTemplate;
            public int ClientMcId;
            public int NameServerId;
            public string McOsVersion;

            public void CopyTo([NotNull] ClientMcData target)
            {
                target.TypeName = TypeName;
                target.FileName = FileName;
                target.FileNameConfigurationTemplate = FileNameConfigurationTemplate;
                target.FileNameKwConfigurationTemplate = FileNameKwConfigurationTemplate;
                target.ClientMcId = ClientMcId;
                target.NameServerId = NameServerId;
                target.McOsVersion = McOsVersion;
            }
        }

        /// <summary>
        /// Database values for one machine and gauge; the outer class exposes them only through
        /// read-only properties.
        /// </summary>
        internal class DalranixMcData
        {
            public int DalranixMcId;
            public int DkNo;
            public int ClassId;
            public int GenerationId;
            public string TypeName;
            public string FileName;
            public ITableRefYc TableYc;
            public ITableRefTechnicColor TableTechnicColor;
            public string Annotations;
            public string CPU;
            public int CPUVersion;
            public int ComponentType;
            public bool IsKnitAndWear;
            public bool IsNotSupported;
            public bool IsDesignMachine;
            public bool IsNeedleBedGapAdjustable;
            public IMcAttribBase.NeedlebedDistances NeedlebedDistancesForCurrentGauge;
            public NeedleSelectionType NeedleSelection;

            /// <summary>
            /// Assigns every field onto the target; reference fields, including the table
            /// references and the needle-bed distances, are shared between source and target
            /// afterwards.
            /// </summary>
            public void CopyTo([NotNull] DalranixMcData target)
            {
                target.DalranixMcId = DalranixMcId;
                target.DkNo = DkNo;
                target.ClassId = ClassId;
                target.GenerationId = GenerationId;
                target.TypeName = TypeName;
                target.FileName = FileName;
                target.TableYc = TableYc;
                target.TableTechnicColor = TableTechnicColor;
                target.Annotations = Annotations;
                target.CPU = CPU;
                target.CPUVersion = CPUVersion;
                target.ComponentType = ComponentType;
                target.IsKnitAndWear = IsKnitAndWear;
                target.IsNotSupported = IsNotSupported;
                target.IsDesignMachine = IsDesignMachine;
                target.IsNeedleBedGapAdjustable = IsNeedleBedGapAdjustable;
                target.NeedleSelection = NeedleSelection;

                if (NeedlebedDistancesForCurrentGauge != null && target.NeedlebedDistancesForCurrentGauge == null)
                {
                    target.NeedlebedDistancesForCurrentGauge = new IMcAttribBase.NeedlebedDistances();
                }

                target.NeedlebedDistancesForCurrentGauge = NeedlebedDistancesForCurrentGauge;
            }
        }
    }
}
