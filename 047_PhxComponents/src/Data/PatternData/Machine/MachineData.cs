/*
 * Holds one machine's attribute set (McAttrib) and moves it between the JSON machine database,
 * other machine instances, undo/redo tasks, and zipped machine files or streams. Read builds fresh
 * attributes from the database for a machine id and gauges. Init and Load start from that and then
 * lay the values chosen by a user or stored in a file over them. Save writes a version 7 node, and
 * Load accepts node versions 2 to 7, checking the schema, repairing unsupported gauges and
 * trimming the yarn carrier types. When a pattern collection owns the instance, changes are
 * announced to it through events and MachineChangedMessage.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

using JetBrains.Annotations;

using Phx.Components.Business;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Infrastructure;
using Phx.Framework;

namespace Phx.Components.Data.PatternData.Machine;

/// <summary>
/// The debugger shows the machine's full name from the current attributes. An instance is created
/// either standalone or for a pattern collection. Until Read, Init or Load runs, mcAttrib is null
/// and Attrib returns null.
/// </summary>
[DebuggerDisplay("{mcAttrib.BaseData.FullName}")]
internal class MachineData : IMachineData
{
    /// <summary>
    /// Answers whether a kind of control data applies to the loaded machine. Only CollectionClamp
    /// depends on the machine, through the collection clamp flag of the clamp configuration in use.
    /// Every other kind falls through to the default and is reported as available. Attrib must
    /// already be loaded, because the CollectionClamp branch dereferences it.
    /// </summary>
    public bool IsControlDataAvailable(ControlDataKind kind)
    {
        switch (kind)
        {
            // other version: case ControlDataKind.ControlGuideChange: (no such kind here)
                // Guide changes need a real comb. The no-comb type and the belt take-down pseudo
                // type both rule them out.
                // return Attrib.Comb.TypeId != CombType.CombNot &&
                       // Attrib.Comb.TypeId != CombType.CombPseudoForBeltTakeDown;
            // other version: case ControlDataKind.ControlGuideCrabChange: (no such kind here)
                // return Attrib.Comb.TypeId != CombType.CombNot &&
                       // Attrib.Comb.TypeId != CombType.CombPseudoForBeltTakeDown;
            // other version: case ControlDataKind.PresserElementingAndFindingNotchTimings: (no such kind here)
                // return Attrib.System.PresserFootType == PresserFootType.TypeS;
            // other version: case ControlDataKind.PresserElementingTiming: (no such kind here)
                // return Attrib.System.PresserFootType == PresserFootType.TypeW ||
                       // Attrib.System.PresserFootType == PresserFootType.TypeWK;
            // other version: case ControlDataKind.PresserElementingFindingNotchActive: (no such kind here)
                // return Attrib.System.PresserFootType == PresserFootType.TypeWK;
            // other version: case ControlDataKind.PresserResetTiming: (no such kind here)
                // return Attrib.System.PresserFootType == PresserFootType.TypeW ||
                       // Attrib.System.PresserFootType == PresserFootType.TypeWK;
            // other version: case ControlDataKind.AdditionalDownHold: (no such kind here)
                // Both the plain and the vector-controlled holding-down sinker enable the
                // down-hold settings.
                // return Attrib.NeedleBed.IsHoldingDownSinkerToControl || Attrib.NeedleBed.IsHoldingDownSinkerToControlWithVector;
            // other version: case ControlDataKind.AdditionalDownHoldOff: (no such kind here)
                // return Attrib.NeedleBed.IsHoldingDownSinkerToControl || Attrib.NeedleBed.IsHoldingDownSinkerToControlWithVector;
            // other version: case ControlDataKind.SecondStitchCamSwitchOn: (no such kind here)
                // return Attrib.System.IsSecondStitchLength;
            // other version: case ControlDataKind.SecondStitchCamSwitchOff: (no such kind here)
                // return Attrib.System.IsSecondStitchLength;
            // other version: case ControlDataKind.ReclaimingCamSwitchOn: (no such kind here)
                // return Attrib.System.IsReclaiming;
            // other version: case ControlDataKind.ReclaimingCamSwitchOff: (no such kind here)
                // return Attrib.System.IsReclaiming;
            case ControlDataKind.CollectionClamp:
                return Attrib.Clamp.UsedConfig.CollectionClamp;
            // other version: case ControlDataKind.AuxTakeDownSpeed: (no such kind here)
                // return Attrib.AuxTakeDown.IsEnabled;
            // other version: case ControlDataKind.PEP1Stop: (no such kind here)
                // These settings appear only in debug mode, and only on the machine with DkNo 689.
                // return Features.IsFeatureEnabled(FeatureKind.DebugMode) && this.Attrib.BaseData.DkNo == 689;
            // other version: case ControlDataKind.PEP1Go: (no such kind here)
                // return Features.IsFeatureEnabled(FeatureKind.DebugMode) && this.Attrib.BaseData.DkNo == 689;
            // other version: case ControlDataKind.NoCollectionClamp: (no such kind here)
                // This is the exact inverse of the collection clamp flag checked for Clamp and
                // CollectionClamp.
                // return !Attrib.Clamp.UsedConfig.CollectionClamp;
            // other version: case ControlDataKind.Clamp: (no such kind here)
                // return Attrib.Clamp.UsedConfig.CollectionClamp;
            // other version: case ControlDataKind.Inlay: (no such kind here)
                // Inlay is offered for Autarc carriers and for any of the QW or QT1 to QT3 inlay
                // thread types. The plain inlay thread type counts only when its feature switch is
                // on.
                // return (this.Attrib.SupportedYc.IsYcTypeAutarc || (Features.IsFeatureEnabled(FeatureKind.IntarsiaThreadingInlayKw) && this.Attrib.SupportedYc.AllSupportedYcTypes.Any(a => a.YcType == YcType.InlayThread)) || this.Attrib.SupportedYc.AllSupportedYcTypes.Any(a => a.YcType == YcType.InlayThreadQw) || this.Attrib.SupportedYc.AllSupportedYcTypes.Any(a => a.YcType == YcType.InlayThreadQt1) ||
                        // this.Attrib.SupportedYc.AllSupportedYcTypes.Any(a => a.YcType == YcType.InlayThreadQt2) || this.Attrib.SupportedYc.AllSupportedYcTypes.Any(a => a.YcType == YcType.InlayThreadQt3));
            // other version: case ControlDataKind.TakeDownConfirmPointer: (no such kind here)
                // return Attrib.TakeDown.Sensors>0;

            // other version: case ControlDataKind.EnableSpecialStitchForMachinegauge3: (no such kind here)
                // Both settings need exactly four needle beds where the additional bed is not
                // divisible.
                // return Attrib.NeedleBed.Count == 4 && !Attrib.NeedleBed.IsAdditionalBedDivisible;
            // other version: case ControlDataKind.DifferenceNeedleBedHeights: (no such kind here)
                // return Attrib.NeedleBed.Count == 4 && !Attrib.NeedleBed.IsAdditionalBedDivisible;
            // other version: case ControlDataKind.FeedWheel: (no such kind here)
                // Any one of the listed feed wheel types enables the setting.
                // return Attrib.FeedWheel.HasFeedWheelType(FeedWheelType.Memminger_EFS_Serial) || Attrib.FeedWheel.HasFeedWheelType(FeedWheelType.Memminger_EFS_CAN) ||
                       // Attrib.FeedWheel.HasFeedWheelType(FeedWheelType.LGL_CAN) || Attrib.FeedWheel.HasFeedWheelType(FeedWheelType.BTSR_CAN);
            // other version: case ControlDataKind.NeedleBedGapAdjustment: (no such kind here)
                // return Attrib.BaseData.IsNeedleBedGapAdjustable;
            // other version: case ControlDataKind.PEP1Return: (no such kind here)
                // return Features.IsFeatureEnabled(FeatureKind.DebugMode) && this.Attrib.BaseData.DkNo == 689;
            default:
                // Any kind without its own case counts as available. A kind that depends on
                // machine hardware therefore needs an explicit case above, or it will be offered
                // for every machine.
                return true;
        }
    }

    /// <summary>
    /// The owning pattern collection, or null for a standalone instance. Attaching attribute
    /// events, SetModified and MachineChangedMessage are all skipped when it is null.
    /// </summary>
    private readonly PatternCollection patternCollection;
    /// <summary>
    /// Backing store for the Changed event. Init(IMachineData) and Process fire it with
    /// MachineDataChangeType.Changed whether or not a collection is attached; the parameterized
    /// Init does not fire it.
    /// </summary>
    private readonly WeakEvent changedEvent = new WeakEvent();
    /// <summary>
    /// The current attribute set. Read, the Load branches and Process replace the whole object
    /// instead of editing it, so a reference to Attrib taken before such a call still points at the
    /// previous object afterwards.
    /// </summary>
    private McAttrib mcAttrib;
    /// <summary>
    /// Folder of the JSON machine database, fixed at construction as the json subfolder of the
    /// database directory. Every database access in this class opens a new reader on it.
    /// </summary>
    private string jsonDirectory;

    /// <summary>
    /// Chains to the parameterless constructor for the database path and a null collection. It then
    /// stores the collection and overwrites the Id that constructor set with a second fresh Guid.
    /// </summary>
    public MachineData(PatternCollection patternCollection) : this()
    {
        this.patternCollection = patternCollection;
        this.Id = Guid.NewGuid();
    }

    /// <summary>
    /// Standalone instance: it has no pattern collection and a new identity, and it holds no
    /// attributes until Read, Init or Load is called.
    /// </summary>
    public MachineData()
    {
        this.jsonDirectory = Path.Combine(ApplicationSettings.Directories.DatabaseDirectory, "json");
        this.patternCollection = null;
        this.Id = Guid.NewGuid();
    }

    /// <summary>
    /// The machine and gauge the defaults are set up with (the callers' default Init(255, 8, 8, ...)).
    /// </summary>
    public const int DefaultMcId = 255;

    public const byte DefaultGaugeId = 8;

    /// <summary>
    /// Identity of this machine data. XmlSerializer skips it, but Save writes it as attribute a1
    /// and a version 7 Load restores it from there. Nodes of older versions keep the Guid created
    /// by the constructor.
    /// </summary>
    [XmlIgnore]
    public Guid Id { get; set; }

    /// <summary>
    /// Passing null, the default, assigns a new random Guid. A supplied value is taken as it is.
    /// </summary>
    public void ChangeIdentity(Guid? newGuid = null)
    {
        this.Id = newGuid ?? Guid.NewGuid();
    }

    /// <summary>
    /// Subscriptions go through WeakEvent Add and Remove instead of an ordinary delegate field.
    /// Handlers receive MachineDataChangeType.Changed as the event argument.
    /// </summary>
    public event EventHandler<EventArgs<MachineDataChangeType>> Changed
    {
        add => this.changedEvent.Add(value);
        remove => this.changedEvent.Remove(value);
    }

    /// <summary>
    /// Explicit interface view of the owning collection. It returns null for a standalone instance,
    /// like the internal property below.
    /// </summary>
    IPatternCollection IMachineData.PatternCollection =>
        this.patternCollection;

    [CanBeNull]
    internal PatternCollection PatternCollection =>
        this.patternCollection;

    /// <summary>
    /// Returns the current attribute object itself, so changes made through it act on this machine
    /// data directly. It is null before the first Read, Init or Load.
    /// </summary>
    public IMcAttrib Attrib =>
        this.mcAttrib;

    /// <summary>
    /// Builds a new McDbMcList over a new JSON reader on every access, so each read goes back to
    /// the database folder. Each Load branch calls it once, to test whether the file's machine id
    /// is a known machine.
    /// </summary>
    public IReadOnlyList<IMcListItem> PossibleDalranixMachines
    {
        get
        {
            var possibleMachines = new McDbMcList(new JsonMcDbReader(jsonDirectory));
            return possibleMachines.PossibleDalranixMachines;
        }
    }

    /// <summary>
    /// Replaces the attributes with a fresh set for machineId and the given gauges, taken from the
    /// JSON database. The reader loads its shared tables before the machine entry, and McAttrib is
    /// built from the filled reader. Only after mcAttrib is replaced is the collection asked to
    /// attach its attribute events, so it sees the new object. If reading throws, the assignment is
    /// never reached and the old attributes stay.
    /// </summary>
    public void Read(int machineId, byte gaugeId, int needleHookGaugeId)
    {
        var jsonReader = new JsonMcDbReader(this.jsonDirectory);
        jsonReader.ReadTables();
        jsonReader.ReadDalranixMachine(machineId);

        this.mcAttrib = new McAttrib(jsonReader, gaugeId, needleHookGaugeId, this);

        this.patternCollection?.AttachMachineAttibuteEvents();
    }

    /// <summary>
    /// Same steps as the three-argument Read, but the attributes are built with gauge id 0 and
    /// needle hook gauge id 0. Load uses this overload to find out which gauges a machine offers
    /// before it builds the real attributes.
    /// </summary>
    public void Read(int machineId)
    {
        var jsonReader = new JsonMcDbReader(this.jsonDirectory);
        jsonReader.ReadTables();
        jsonReader.ReadDalranixMachine(machineId);

        this.mcAttrib = new McAttrib(jsonReader, 0, 0, this);

        this.patternCollection?.AttachMachineAttibuteEvents();
    }

    /// <summary>
    /// Sets up the machine for a new selection. It reads the database defaults, then writes the
    /// chosen gauges, setup type, tandem and comb settings over them. Everything else stays as the
    /// database provides it.
    /// </summary>
    public void Init(int machineId, byte gaugeId, int needleHookGaugeId, SetupType setupType, bool tandemUsed, double tandemCouplingWidth, bool combUsed)
    {
        this.Read(machineId, gaugeId, (byte)needleHookGaugeId);

        this.mcAttrib.Gauges.GaugeId = gaugeId;
        this.mcAttrib.Gauges.NeedleHookGaugeId = needleHookGaugeId;
        this.mcAttrib.Setup.Type = setupType;
        this.mcAttrib.Tandem.IsEnabled = tandemUsed;
        // The cast to int truncates toward zero, so a coupling width of 12.7 is stored as 12.
        this.mcAttrib.Tandem.CouplingWidth = (int)tandemCouplingWidth;
        this.mcAttrib.Comb.IsEnabled = combUsed;

        // Unlike Init(IMachineData), this overload does not fire Changed. Only collection
        // listeners hear about the change, through the message.
        if (this.patternCollection != null)
        {
            EventAggregator.Publish(new MachineChangedMessage(this), propertyName: nameof(Init));
        }
    }

    /// <summary>
    /// Turns this instance into a copy of another machine's settings. It first re-reads the
    /// database entry for the source's machine id and gauges, so everything not copied below comes
    /// from the database. It then copies the values a user can set: gauges, setup, tandem, comb,
    /// cam functions and modifications, clamp configuration, auxiliary take-down, yarn carrier
    /// types and table, template file names, client flag, type name, presser feet, feed wheel and
    /// online settings.
    /// </summary>
    public void Init(IMachineData data)
    {
        this.Read(data.Attrib.BaseData.DalranixMcId, data.Attrib.Gauges.GaugeId, data.Attrib.Gauges.NeedleHookGaugeId);

        this.mcAttrib.Gauges.GaugeId = data.Attrib.Gauges.GaugeId;
        this.mcAttrib.Gauges.NeedleHookGaugeId = data.Attrib.Gauges.NeedleHookGaugeId;
        this.mcAttrib.Setup.Type = data.Attrib.Setup.Type;
        this.mcAttrib.Tandem.IsEnabled = data.Attrib.Tandem.IsEnabled;
        this.mcAttrib.Tandem.CouplingWidth = data.Attrib.Tandem.CouplingWidth;
        this.mcAttrib.Comb.IsEnabled = data.Attrib.Comb.IsEnabled;

        // Cam functions and modifications are copied into the objects of the fresh attributes
        // instead of replacing them, so the new McAttrib keeps its own instances.
        data.Attrib.CamFunction.CopyToCamFunctions(this.mcAttrib.CamFunction);
        data.Attrib.CamModification.CopyToCamModifications(this.mcAttrib.CamModification);
        this.mcAttrib.Clamp.UsedConfigId = data.Attrib.Clamp.UsedConfigId;

        this.mcAttrib.AuxTakeDown.IsEnabled = data.Attrib.AuxTakeDown.IsEnabled;
        this.mcAttrib.SupportedYc.PossibleYcTypes = data.Attrib.SupportedYc.PossibleYcTypes;
        // The yarn carrier table is copied before the technic color decision below, because
        // ConvertToTableTechnicColor rebuilds its data from this table.
        data.Attrib.BaseData.TableYc.CopyTo(this.mcAttrib.BaseData.TableYc);
        this.mcAttrib.BaseData.FileNameConfigurationTemplate = data.Attrib.BaseData.FileNameConfigurationTemplate;
        this.mcAttrib.BaseData.FileNameKwConfigurationTemplate = data.Attrib.BaseData.FileNameKwConfigurationTemplate;
        this.mcAttrib.BaseData.IsClientMachine = data.Attrib.BaseData.IsClientMachine;

        // For some machines the TechnicColorTable is not supported.
        if (data.Attrib.BaseData.TableTechnicColor.Count > 0 && data.Attrib.BaseData.TableTechnicColor.FirstOrDefault(item => item.AssignedYarnCarrierKey.Key != Key16.Empty.Key) != null)
        {
            // The source table is taken over only when it has items and at least one of them
            // carries a yarn carrier key other than Key16.Empty. An empty table, or one where no
            // item is assigned to a carrier, is instead rebuilt from the yarn carrier table copied
            // above.
            data.Attrib.BaseData.TableTechnicColor.CopyTo(this.mcAttrib.BaseData.TableTechnicColor);
        }
        else
        {
            // Rebuild path: resets the technic colors and fills them from the technic yarn data
            // stored on the copied yarn carrier items.
            this.ConvertToTableTechnicColor();
        }

        this.mcAttrib.BaseData.TypeName = data.Attrib.BaseData.TypeName;
        this.mcAttrib.SupportedYc.IntarsiaYarnCarrierDriveType = data.Attrib.SupportedYc.IntarsiaYarnCarrierDriveType;
        this.mcAttrib.PresserFoot.MountedTypesFront = data.Attrib.PresserFoot.MountedTypesFront;
        this.mcAttrib.PresserFoot.MountedTypesRear = data.Attrib.PresserFoot.MountedTypesRear;

        data.Attrib.FeedWheel.CopyTo(this.mcAttrib.FeedWheel);
        data.Attrib.Online.CopyTo(this.mcAttrib.Online);

        // Listeners are told only after all copies are done, so handlers of Changed and of the
        // message see the complete new state.
        this.changedEvent.FireEvent(this, new EventArgs<MachineDataChangeType>(MachineDataChangeType.Changed));
        if (this.patternCollection != null)
        {
            EventAggregator.Publish(new MachineChangedMessage(this), propertyName: nameof(Init));
        }
    }

    /// <summary>
    /// Same as Init(IMachineData): the same re-read, the same copying and the same notifications.
    /// </summary>
    public void SetMachineData(IMachineData data)
    {
            this.Init(data);
    }

    /// <summary>
    /// Applies an undo or redo task recorded for this instance. Only tasks whose Property is
    /// MachineDataChangeType.Changed have an effect; any other property is ignored. The task must
    /// be an IDataTaskRef&lt;McAttrib&gt;, otherwise the cast throws InvalidCastException. Undo
    /// installs the stored old attribute object and any other ProcessType installs the new one.
    /// Both paths fire Changed and notify the collection.
    /// </summary>
    public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        if (dataTaskRef.Property is MachineDataChangeType machinedataChangeType)
        {
            switch (machinedataChangeType)
            {
                case MachineDataChangeType.Changed:
                    if (processType == ProcessType.Undo)
                    {
                        // The stored object is installed as it is, so the task and this instance
                        // share the same McAttrib afterwards. Later edits through Attrib therefore
                        // also change what the task holds.
                        this.mcAttrib = ((IDataTaskRef<McAttrib>)dataTaskRef).OldValue;

                        this.changedEvent.FireEvent(this, new EventArgs<MachineDataChangeType>(MachineDataChangeType.Changed));
                        if (this.patternCollection != null)
                        {
                            EventAggregator.Publish(new MachineChangedMessage(this), propertyName: nameof(Process));
                        }
                    }
                    else
                    {
                        this.mcAttrib = ((IDataTaskRef<McAttrib>)dataTaskRef).NewValue;

                        this.changedEvent.FireEvent(this, new EventArgs<MachineDataChangeType>(MachineDataChangeType.Changed));
                        if (this.patternCollection != null)
                        {
                            EventAggregator.Publish(new MachineChangedMessage(this), propertyName: nameof(Process));
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Records an old/new value pair for undo only when a transaction manager instance exists and
    /// one of its transactions is open. With no manager instance, the call does nothing.
    /// </summary>
    protected void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
        TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
    }

    /// <summary>
    /// Copies the attributes into another instance. A null destination is ignored.
    /// </summary>
    public void CopyTo(IMachineData destination)
    {
        if (destination == null)
        {
            return;
        }

        // The destination must be a MachineData, otherwise this cast throws InvalidCastException.
        // Only Attrib is copied; the destination keeps its Id, its collection and its event
        // subscribers.
        var dest = (MachineData)destination;

        this.Attrib.CopyTo(dest.Attrib);
    }

    /// <summary>
    /// Marks the owning collection as modified. For a standalone instance the call does nothing.
    /// </summary>
    public void SetModified()
    {
        this.patternCollection?.SetModified();
    }

    /// <summary>
    /// Delegates to the attribute object, so Attrib must already be loaded.
    /// </summary>
    public bool CompareClientDalranix()
    {
        return this.Attrib.CompareClientDalranix();
    }

    /// <summary>
    /// The Update…Used callbacks are empty in this class, so changed module, arrangement, pattern
    /// element, yarn or table references leave machine data untouched.
    /// </summary>
    public void UpdateModuleUsed(UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue, IDataContract source)
    {
    }

    public void UpdateColorArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
    }

    public void UpdateModuleArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
    }

    public void UpdatePatternElementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
    }

    public void UpdateYarnElementUsed(YarnKey oldValue, YarnKey newValue, IDataContract source)
    {
    }

    public void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source)
    {
    }

    // Machine data should be saved without VarianceController because data
    //  that are written to the temporary storage will be merged there anyway.
    public bool SaveFile(string fileName)
    {
        // Writes the machine to a zip file at fileName, using the latest storage schema.
        // GetTempFileName creates an empty file with a unique name; deleting that file and
        // creating a folder of the same name gives a private working directory. The archive holds
        // the machine data file and metablock.xml. The method returns false if the data file
        // cannot be written or if the archive step fails.
        var workingDirectory = Path.GetTempFileName();
        File.Delete(workingDirectory);
        Directory.CreateDirectory(workingDirectory);

        var schema = new StorageSchema();

        // Save looks up its dataset version in the schema, so the latest schema must be loaded
        // before Save runs. The same schema is also written into the meta block.
        schema.LoadLatestSchema();

        var doc = new YDocument();
        doc.WriteHeader();
        // The machine node is placed under a Data element of the document root, the same element
        // that LoadFile later passes to Load through doc.Root.
        doc.Root.Add(Save(schema, new YElement("Data")));

        try

        {
            // Paths are joined with a backslash, so the working directory layout relies on Windows
            // path separators.
            doc.Save(workingDirectory + "\\" + ApplicationSettings.Directories.InternalMachineFileName);
        }
        catch

        {
            return false;
        }

        // The meta block is written outside both try blocks, so an exception while saving it
        // propagates to the caller instead of producing false.
        CreateMetaBlock(schema).Save(workingDirectory + "\\metablock.xml");

        try
        {
            // An existing target is moved aside or removed first, because ZipFile.Open in Create
            // mode fails when the file already exists.
            if (File.Exists(fileName))
            {
                if (Features.IsFeatureEnabled(FeatureKind.MachineFileBackupOnSave))
                {
                    // Only one backup is kept. An older .bak file is deleted first because
                    // File.Move fails when its target exists; then, for example, plan.mc becomes
                    // plan.mc.bak.
                    if (File.Exists(fileName + ".bak"))
                    {
                        File.Delete(fileName + ".bak");
                    }

                    File.Move(fileName, fileName + ".bak");
                }
                else

                {
                    File.Delete(fileName);
                }
            }

            using (var archiv = ZipFile.Open(fileName, ZipArchiveMode.Create))
            {
                // Each file in the working directory becomes an entry named by its file name
                // alone, except files whose base name is lock, such as lock or lock.tmp. ToArray
                // takes the file list before any entry is written.
                foreach (var file in Directory.GetFiles(workingDirectory).Where(name => Path.GetFileNameWithoutExtension(name) != "lock").ToArray())
                {
                    archiv.CreateEntryFromFile(file, Path.GetFileName(file), CompressionLevel.Fastest);
                }
            }
        }
        catch (Exception exc)
        {
            // Failures from the backup, the delete or the zipping are traced and reported as
            // false. The file at fileName may then be missing or incomplete, while a backup made
            // earlier in this call stays in place.
            Trace.TraceError(exc.ToString());
            return false;
        }

        // The working directory is removed together with all its files once the archive has been
        // written.
        Directory.Delete(workingDirectory, true);
        return true;
    }

    /// <summary>
    /// Uses the same archive layout as SaveFile, but with a schema supplied by the caller. The
    /// archive is built in memory and written to stream at the stream's current position, and no
    /// target file or backup is involved. Only a failure to write the data file returns false;
    /// other exceptions reach the caller.
    /// </summary>
    public bool SaveAsFileStream(IStorageSchema schema, Stream stream, bool createMetaBlock = true)
    {
        var workingDirectory = Path.GetTempFileName();
        File.Delete(workingDirectory);
        Directory.CreateDirectory(workingDirectory);

        var doc = new YDocument();
        doc.WriteHeader();
        doc.Root.Add(Save(schema, new YElement("Data")));

        try
        {
            doc.Save(workingDirectory + "\\" + ApplicationSettings.Directories.InternalMachineFileName);
        }
        catch

        {
            return false;
        }

        CreateMetaBlock(schema).Save(workingDirectory + "\\metablock.xml");

        var memoryStream = new MemoryStream();
        try
        {
            // The archive must be disposed before ToArray, because ZipArchive writes its central
            // directory on dispose. Reading the bytes earlier would give an incomplete zip.
            using (var archiv = new ZipArchive(memoryStream, ZipArchiveMode.Create))
            {
                foreach (var file in Directory.GetFiles(workingDirectory).Where(name => Path.GetFileNameWithoutExtension(name) != "lock").ToArray())
                {
                    archiv.CreateEntryFromFile(file, Path.GetFileName(file), CompressionLevel.Fastest);
                }
            }

            // The whole archive is buffered and written in a single call. The target stream is not
            // flushed, rewound or closed here.
            var bytes = memoryStream.ToArray();
            stream.Write(bytes, 0, bytes.Length);
            Directory.Delete(workingDirectory, true);

            return true;
        }
        finally
        {
            // Releases the memory stream on every path, including when zipping or writing throws.
            memoryStream?.Dispose();
        }
    }

    /// <summary>
    /// Each read returns a new, unique path under the temp storage folder. The path ends in a
    /// backslash so that file names can be appended directly. A caller that needs the same folder
    /// twice must keep the first value.
    /// </summary>
    public string WorkingDirectory =>
        ApplicationSettings.Directories.TempStorage + Guid.NewGuid() + "\\";

    /// <summary>
    /// Loads a machine from a zip file as written by SaveFile. It returns false for a missing file
    /// or an unreadable archive, and otherwise returns the result of Load on the extracted machine
    /// data file.
    /// </summary>
    public bool LoadFile(string filename)
    {
        if (!File.Exists(filename))
        {
            return false;
        }

        string workingDirectory = this.WorkingDirectory;

        // creates a directory that is locked with a file lock
        DirectoryEx.CreateLockedDirectory(workingDirectory);

        YDocument doc;
        try
        {
            // Entries are extracted by name alone, overwriting files of the same name, so entries
            // in subfolders land directly in the working directory. The using declaration closes
            // the archive at the end of the try block, before the data file is read.
            using var entries = ZipFile.OpenRead(filename);
            foreach (var entry in entries.Entries)
            {
                entry.ExtractToFile(workingDirectory + entry.Name, true);
            }
        }
        catch
        {
            return false;
        }

        // The data file is read from the extracted copy in the working directory, not from inside
        // the archive.
        doc = YDocument.Load(workingDirectory + ApplicationSettings.Directories.InternalMachineFileName);
        // IoStatus.IsLoadingOrCloningActive is set only while Load runs and is cleared again once
        // Load returns a result.
        IoStatus.IsLoadingOrCloningActive = true;
        var result = this.Load(doc.Root);
        IoStatus.IsLoadingOrCloningActive = false;
        return result;
    }

    /// <summary>
    /// Loads from a stream holding a zip archive, such as one written by SaveAsFileStream. The
    /// stream must be seekable, because it is rewound to the start first.
    /// </summary>
    public bool LoadFromFileStream(Stream stream)
    {
        // creates a directory that is locked with a file lock
        DirectoryEx.CreateLockedDirectory(this.WorkingDirectory);

        stream.Seek(0, SeekOrigin.Begin);
        // The using declaration disposes the archive when the method returns. ZipArchive also
        // disposes the underlying stream unless told to leave it open, so the caller's stream is
        // closed afterwards.
        using var archive = new ZipArchive(stream);
        // The first entry whose name ends in .dat in any letter case is used, so MACHINE.DAT and
        // machine.dat both match. When no entry matches, nothing is loaded and the method still
        // returns true.
        var mctFileEntry = archive.Entries.FirstOrDefault(entry => entry.Name.ToLower().EndsWith(".dat"));
        if (mctFileEntry != null)
        {
            var mctFileStream = mctFileEntry.Open();
            IoStatus.IsLoadingOrCloningActive = true;
            // The data is loaded straight from the entry stream without extraction. The loading
            // flag is cleared on both the failing path and the successful path.
            if (!this.Load(YDocument.Load(mctFileStream).Root))
            {
                IoStatus.IsLoadingOrCloningActive = false;
                return false;
            }

            IoStatus.IsLoadingOrCloningActive = false;
        }

        return true;
    }

    // Undo support is not added because reading patterns uses Init.
    public YElement Save(IStorageSchema schema, YElement targetNode)
    {
        // Writes the machine into targetNode using the dataset version the schema assigns to
        // machine data. A value of -1 means the schema has no entry for machine data, and nothing
        // is written.
        var schemaVersion = schema[StorageDataIdentifier.dataset082];

        if (schemaVersion == -1)
        {
            return null;
        }

        // Version 7 is the only layout Save can produce. Any other number throws
        // VersionNotFoundException with this type's name and the number.
        switch (schemaVersion)
        {
            case 7:
                {
                    // v, schema and mssv are written even when no attributes are loaded. Load uses
                    // v to choose its branch, rejects a schema below 1.9, and compares the schema
                    // against the newest schema it knows.
                    targetNode.SetAttributeValue("v", schemaVersion);
                    targetNode.SetAttributeValue("schema", schema.SchemaVersion);
                    targetNode.SetAttributeValue("mssv", schema.MinimalSupportedSoftwareVersion);
                    if (this.mcAttrib != null)
                    {
                        // The short names are the keys that Load's version 7 branch reads back: a0
                        // machine id, a1 Id, t5 type name, t8 drive type, n1 and n2 template file
                        // names, t9 one per possible yarn carrier type, t7 yarn carrier table, n0
                        // attribute data and u1 technic color table.
                        targetNode.SetAttributeValue("a0", this.mcAttrib.BaseData.DalranixMcId.ToString());
                        targetNode.SetAttributeValue("a1", this.Id);
                        targetNode.SetAttributeValue("t5", this.mcAttrib.BaseData.TypeName);
                        targetNode.SetAttributeValue("t8", this.Attrib.SupportedYc.IntarsiaYarnCarrierDriveType.ToString());
                        // Empty template names are left out. When n1 or n2 is absent, Load keeps
                        // the database value.
                        if (!string.IsNullOrEmpty(this.mcAttrib.BaseData.FileNameConfigurationTemplate))
                        {
                            targetNode.SetAttributeValue("n1", this.mcAttrib.BaseData.FileNameConfigurationTemplate);
                        }
                        if (!string.IsNullOrEmpty(this.mcAttrib.BaseData.FileNameKwConfigurationTemplate))
                        {
                            targetNode.SetAttributeValue("n2", this.mcAttrib.BaseData.FileNameKwConfigurationTemplate);
                        }
                        // One t9 element is written per allowed yarn carrier type, with the enum
                        // name in s0. On load, every database type not named here is removed; for
                        // example, database types A, B and C with t9 for A and C leave A and C.
                        foreach (var yp in this.Attrib.SupportedYc.PossibleYcTypes)
                        {
                            var ydType = new YElement("t9");
                            ydType.SetAttributeValue("s0", yp.YcType.ToString());
                            targetNode.Add(ydType);
                        }
                        // The tables are written under their own element names: t7 for the yarn
                        // carrier table and, after the attribute data, u1 for the technic color
                        // table. Load reads them in its first element pass before n0.
                        targetNode.Add(this.mcAttrib.BaseData.TableYc.Save(schema, new YElement("t7")));
                        var mAttrib = new YElement("n0");
                        this.mcAttrib.Save(schema, mAttrib);
                        targetNode.Add(mAttrib);
                        targetNode.Add(this.mcAttrib.BaseData.TableTechnicColor.Save(schema, new YElement("u1")));
                    }
                }
                break;
            default:
                {
                    throw new VersionNotFoundException(this.GetType().FullName + ": " + schemaVersion);
                }
        }

        // A node that received neither attributes nor elements is returned as null instead of as
        // an empty element.
        if (!targetNode.HasAttributes && !targetNode.HasElements)
        {
            return null;
        }

        return targetNode;
    }

    /// <summary>
    /// Restores the machine from a node written by Save, choosing a branch by the v attribute. Each
    /// branch reads the header attributes, rebuilds the attributes from the database for the stored
    /// machine id and a supported gauge, loads the stored tables, trims the yarn carrier types to
    /// those named in the file, and applies the stored names. It returns false on a missing machine
    /// id, an unsupported or newer schema, an unknown machine, or a failed table load; problems are
    /// recorded through FileReportWriter.
    /// </summary>
    public bool Load(YElement node)
    {
        var version = node.VersionAttribute();
        switch (version)
        {
            // A node without a version attribute is reported as the wrong node, and the load
            // fails.
            case -1:
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            // Oldest layout: the t7 and t9 elements and the attribute data all sit directly on
            // node, without an n0 child and without a technic color table u1.
            case 2:
                {
                    string xmlSchema = string.Empty;
                    int dalranixMcId = -1;
                    string xmlIntarsiaYarnCarrierDriveType = string.Empty;
                    string xmlNameTypeOfMachine = string.Empty;
                    var xmlYpFromSystem = new List<string>();

                    foreach (var xattrib in node.AttribsXmlKind())
                    {
                        switch (xattrib.Name.LocalName)
                        {
                            case "v":
                                continue;
                            case "a0":
                                // a0 must parse as an int. A bad value is reported and forces -1,
                                // which ends the load once the attribute pass is done.
                                if (!node.AttribIteratorValue(out dalranixMcId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xattrib.Name, FileReport.ErrorType.InvalidValue, false);
                                    dalranixMcId = -1;
                                }
                                continue;
                            case "schema":
                                // Schema versions are compared as invariant-culture decimals. For
                                // example, 1.8 is rejected as unsupported and returns false at
                                // once, while 1.9 and above pass.
                                if (!node.AttribIteratorValue(out xmlSchema))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xattrib.Name, FileReport.ErrorType.InvalidValue, false);
                                }
                                else if (double.Parse(xmlSchema, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) < 1.9)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, "schema", FileReport.ErrorType.VersionUnsupported, false);
                                    return false;
                                }

                                continue;
                            case "t8":
                                if (!node.AttribIteratorValue(out xmlIntarsiaYarnCarrierDriveType))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xattrib.Name, FileReport.ErrorType.InvalidValue, false);
                                }
                                continue;
                            case "t5":
                                if (!node.AttribIteratorValue(out xmlNameTypeOfMachine))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, xattrib.Name, FileReport.WarningType.ValueIgnored);
                                }
                                continue;
                            case "mssv":
                                // Rejects files from a newer schema: a file schema of 2.5 against
                                // a latest known 2.4 reports OnlyForNewerRelease and returns
                                // false. The test uses xmlSchema from earlier in this pass, so it
                                // relies on schema preceding mssv, which is the order Save writes
                                // them in. xmlMssv itself only goes into the report.
                                if (node.AttribIteratorValue(out string xmlMssv) && double.Parse(xmlSchema, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) > double.Parse(new StorageSchema().LatestSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, xmlMssv, true);
                                    return false;
                                }
                                continue;
                            default:
                                // Unknown attributes produce a warning and do not stop the load.
                                FileReportWriter.AddWarning(node.Name.LocalName, xattrib.Name, FileReport.WarningType.ValueIgnored);
                                continue;
                        }
                    }

                    // Without a valid machine id there is nothing to look up in the database, so
                    // the load fails here.
                    if (dalranixMcId == -1)
                    {
                        return false;
                    }

                    // A throwaway McAttrib loads the whole node only to learn the stored gauge and
                    // needle hook gauge ids. Its other values are discarded.
                    var testMcAttrib = new McAttrib(this);
                    testMcAttrib.Load(node);
                    byte xmlMachineGaugeValue = testMcAttrib.Gauges.GaugeId;
                    int xmlMachineHookGaugeValue = testMcAttrib.Gauges.NeedleHookGaugeId;
                    // The gauge check runs only for a machine id found among the possible
                    // machines. Read(int) builds database attributes with gauges 0 so that the
                    // machine's allowed gauges can be queried. If either stored id is not allowed,
                    // both are replaced by the first allowed values, written into the s6 child of
                    // node if there is one, and a MachineGaugeChanged warning is added. For
                    // example, a stored gauge 8 on a machine allowing 5 and 7 becomes 5.
                    if (this.PossibleDalranixMachines.FirstOrDefault(mc => mc.DalranixMachineID == dalranixMcId) != null)
                    {
                        this.Read(dalranixMcId);
                        if (!this.Attrib.Gauges.PossibleGaugeIds.Contains(xmlMachineGaugeValue) ||
                            !this.Attrib.Gauges.NeedleHookGaugeIds().Contains(xmlMachineHookGaugeValue))
                        {
                            xmlMachineGaugeValue = (byte)this.Attrib.Gauges.PossibleGaugeIds.First();
                            node.Elements("s6").FirstOrDefault()?.SetAttributeValue("a0", xmlMachineGaugeValue);
                            xmlMachineHookGaugeValue = this.Attrib.Gauges.NeedleHookGaugeIds().First();
                            node.Elements("s6").FirstOrDefault()?.SetAttributeValue("a1", xmlMachineHookGaugeValue);
                            FileReportWriter.AddWarning(node.Name.LocalName, "a0", FileReport.WarningType.MachineGaugeChanged);
                        }
                    }

                    // The real attributes are built from the database with the checked gauges; for
                    // an id outside the possible list, the gauges stay as stored. Any exception
                    // from reading becomes an UnsupportedMachine error with text such as
                    // SID42:GID8, and the load fails.
                    try
                    {
                        var jsonReader = new JsonMcDbReader(this.jsonDirectory);
                        jsonReader.ReadTables();
                        jsonReader.ReadDalranixMachine(dalranixMcId);
                        this.mcAttrib = new McAttrib(jsonReader, xmlMachineGaugeValue, xmlMachineHookGaugeValue, this);
                    }
                    catch
                    {
                        FileReportWriter.AddError("a0", "Machine", FileReport.ErrorType.UnsupportedMachine, $"SID{dalranixMcId}:GID{xmlMachineGaugeValue}", false);
                        return false;
                    }
                    // The first element pass loads the stored yarn carrier table t7 and gathers
                    // the type names from the t9 elements. A failed t7 load fails the whole load.
                    // In this version, any other element is reported as ignored.
                    for (var xelement = node.ElementIteratorXmlKindFirst(out var element); xelement != XmlKind.None; xelement = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (xelement)
                        {
                            case XmlKind.t7:
                                if (!this.mcAttrib.BaseData.TableYc.Load(element))
                                {
                                    return false;
                                }
                                break;

                            case XmlKind.t9:
                                xmlYpFromSystem.Add(element.Attribute("s0").Value);

                                break;

                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // Events are attached after the real attributes are built, so the collection
                    // works with the new object and not with the one from Read(int).
                    this.patternCollection?.AttachMachineAttibuteEvents();

                    // A file without yarn carrier items gets default items from the template
                    // manager. When a dependency manager is registered, technic yarn presets from
                    // the machine-defined carrier descriptions are applied and the
                    // machine-dependent table data is updated. Without one, the default items stay
                    // as the template manager created them.
                    if (this.mcAttrib.BaseData.TableYc.Count == 0)
                    {
                        DependencyInjectionFactory.GetInstance<ITemplateManager>().CreateItemsOfYcTable(this.mcAttrib.BaseData.TableYc, false);
                        var dependencyManager = DependencyInjectionFactory.GetInstance<IMachineDataDependencies>();
                        if (dependencyManager != null)
                        {
                            // isTemplate always evaluates to false here, so this call gets the
                            // same argument as in the later versions, which pass false directly.
                            var isTemplate = this.patternCollection != null && false /* this.patternCollection.PatternProject.ProjectKind == PatternProjectKind.TemplateProject: other version, no such kind here */;
                            // Templates based on PB2.xx uses device settings for these new OQ features
                            YarnCarrierDescription.SetTechnicYarnPresets(YarnCarrierDescription.GetMachineDefinedYarnCarrierDescriptions(this, isTemplate), this.Attrib.BaseData.TableYc);
                            dependencyManager.UpdateYcTableMachineDependentDataForOwnMachine(this);
                        }
                    }

                    // A missing or unrecognized drive type keeps the value from the database.
                    // Enum.TryParse also accepts a numeric string.
                    if (Enum.TryParse(xmlIntarsiaYarnCarrierDriveType, out IntarsiaYarnCarrierDriveType intarsiaType))
                    {
                        this.mcAttrib.SupportedYc.IntarsiaYarnCarrierDriveType = intarsiaType;
                    }

                    // Narrows the machine's possible yarn carrier types to those named by t9
                    // elements; names missing from the database list are not added. This is
                    // skipped when the file lists none and, in this version and in version 3, also
                    // for DkNo 689. Items are collected first and removed in a second loop so the
                    // list is not changed while it is being enumerated, and then the list is
                    // assigned back.
                    if (xmlYpFromSystem.Any() && this.Attrib.BaseData.DkNo != 689)
                    {
                        var missing = new List<IMcAttribSupportedYcItem>();
                        foreach (var yc in this.Attrib.SupportedYc.PossibleYcTypes)
                        {
                            if (xmlYpFromSystem.FirstOrDefault(x => x == yc.YcType.ToString()) == null)
                            {
                                missing.Add(yc);
                            }
                        }

                        var ycs = this.Attrib.SupportedYc.PossibleYcTypes;
                        foreach (var mi in missing)
                        {
                            ycs.Remove(mi);
                        }
                        this.Attrib.SupportedYc.PossibleYcTypes = ycs;
                    }

                    // A stored type name overrides the database one. An empty or absent name
                    // leaves the database value.
                    if (!string.IsNullOrEmpty(xmlNameTypeOfMachine))
                    {
                        this.mcAttrib.BaseData.TypeName = xmlNameTypeOfMachine;
                    }

                    // Version 2 nodes carry no u1 table, so technic colors are rebuilt from yarn
                    // carrier data. After that, the attribute data is read from node itself, and
                    // its result becomes the result of the load.
                    this.ConvertToTableTechnicColor();
                    return this.mcAttrib.Load(node);
                }
            // From version 3 on, the attribute data sits in an n0 child, and a node without n0
            // fails the load; the other steps match version 2. A second element pass loads n0
            // after the tables and type lists are applied, and only that pass reports unknown
            // elements.
            case 3:
                {
                    string xmlSchema = string.Empty;
                    int dalranixMcId = -1;
                    string xmlIntarsiaYarnCarrierDriveType = string.Empty;
                    string xmlNameTypeOfMachine = string.Empty;
                    var xmlYpFromSystem = new List<string>();

                    foreach (var xattrib in node.AttribsXmlKind())
                    {
                        switch (xattrib.Name.LocalName)
                        {
                            case "v":
                                continue;
                            case "a0":
                                if (!node.AttribIteratorValue(out dalranixMcId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xattrib.Name, FileReport.ErrorType.InvalidValue, false);
                                    dalranixMcId = -1;
                                }
                                continue;
                            case "schema":
                                if (!node.AttribIteratorValue(out xmlSchema))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xattrib.Name, FileReport.ErrorType.InvalidValue, false);
                                }
                                else if (double.Parse(xmlSchema, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) < 1.9)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, "schema", FileReport.ErrorType.VersionUnsupported, false);
                                    return false;
                                }

                                continue;
                            case "t8":
                                if (!node.AttribIteratorValue(out xmlIntarsiaYarnCarrierDriveType))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xattrib.Name, FileReport.ErrorType.InvalidValue, false);
                                }
                                continue;
                            case "t5":
                                if (!node.AttribIteratorValue(out xmlNameTypeOfMachine))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, xattrib.Name, FileReport.WarningType.ValueIgnored);
                                }
                                continue;
                            case "mssv":
                                if (node.AttribIteratorValue(out string xmlMssv) && double.Parse(xmlSchema, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) > double.Parse(new StorageSchema().LatestSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, xmlMssv, true);
                                    return false;
                                }
                                continue;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, xattrib.Name, FileReport.WarningType.ValueIgnored);
                                continue;
                        }
                    }

                    if (dalranixMcId == -1)
                    {
                        return false;
                    }
                    else
                    {
                        // The throwaway probe now reads only the n0 child to get the stored
                        // gauges, instead of the whole node as in version 2.
                        var testMcAttrib = new McAttrib(this);
                        var testMcAttribNode = node.Elements().FirstOrDefault(element => element.Name.LocalName == "n0");
                        if (testMcAttribNode == null)
                        {
                            return false;
                        }

                        testMcAttrib.Load(testMcAttribNode);
                        byte xmlMachineGaugeValue = testMcAttrib.Gauges.GaugeId;
                        int xmlMachineHookGaugeValue = testMcAttrib.Gauges.NeedleHookGaugeId;
                        if (this.PossibleDalranixMachines.FirstOrDefault(mc => mc.DalranixMachineID == dalranixMcId) != null)
                        {
                            this.Read(dalranixMcId);
                            if (!this.Attrib.Gauges.PossibleGaugeIds.Contains(xmlMachineGaugeValue) ||
                                !this.Attrib.Gauges.NeedleHookGaugeIds().Contains(xmlMachineHookGaugeValue))
                            {
                                xmlMachineGaugeValue = (byte)this.Attrib.Gauges.PossibleGaugeIds.First();
                                node.Elements("s6").FirstOrDefault()?.SetAttributeValue("a0", xmlMachineGaugeValue);
                                xmlMachineHookGaugeValue = this.Attrib.Gauges.NeedleHookGaugeIds().First();
                                node.Elements("s6").FirstOrDefault()?.SetAttributeValue("a1", xmlMachineHookGaugeValue);
                                FileReportWriter.AddWarning(node.Name.LocalName, "a0", FileReport.WarningType.MachineGaugeChanged);
                            }
                        }

                        try
                        {
                            var jsonReader = new JsonMcDbReader(this.jsonDirectory);
                            jsonReader.ReadTables();
                            jsonReader.ReadDalranixMachine(dalranixMcId);
                            this.mcAttrib = new McAttrib(jsonReader, xmlMachineGaugeValue, xmlMachineHookGaugeValue, this);
                        }
                        catch
                        {
                            FileReportWriter.AddError("a0", "Machine", FileReport.ErrorType.UnsupportedMachine, $"SID{dalranixMcId}:GID{xmlMachineGaugeValue}", false);
                            return false;
                        }
                    }
                    // This first pass handles only t7 and t9 and passes over the other elements
                    // without a warning; the second pass below reports them.
                    for (var xelement = node.ElementIteratorXmlKindFirst(out var element); xelement != XmlKind.None; xelement = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (xelement)
                        {
                            case XmlKind.t7:
                                if (!this.mcAttrib.BaseData.TableYc.Load(element))
                                {
                                    return false;
                                }
                                break;

                            case XmlKind.t9:
                                xmlYpFromSystem.Add(element.Attribute("s0").Value);
                                break;
                        }
                    }

                    this.patternCollection?.AttachMachineAttibuteEvents();

                    if (this.mcAttrib.BaseData.TableYc.Count == 0)
                    {
                        DependencyInjectionFactory.GetInstance<ITemplateManager>().CreateItemsOfYcTable(this.mcAttrib.BaseData.TableYc, false);
                        var dependencyManager = DependencyInjectionFactory.GetInstance<IMachineDataDependencies>();
                        if (dependencyManager != null)
                        {
                            // Templates based on PB2.xx uses device settings for these new OQ features
                            YarnCarrierDescription.SetTechnicYarnPresets(YarnCarrierDescription.GetMachineDefinedYarnCarrierDescriptions(this, false), this.Attrib.BaseData.TableYc);
                            dependencyManager.UpdateYcTableMachineDependentDataForOwnMachine(this);
                        }
                    }

                    if (Enum.TryParse(xmlIntarsiaYarnCarrierDriveType, out IntarsiaYarnCarrierDriveType intarsiaType))
                    {
                        this.mcAttrib.SupportedYc.IntarsiaYarnCarrierDriveType = intarsiaType;
                    }

                    if (xmlYpFromSystem.Any() && this.Attrib.BaseData.DkNo != 689)
                    {
                        var missing = new List<IMcAttribSupportedYcItem>();
                        foreach (var yc in this.Attrib.SupportedYc.PossibleYcTypes)
                        {
                            if (xmlYpFromSystem.FirstOrDefault(x => x == yc.YcType.ToString()) == null)
                            {
                                missing.Add(yc);
                            }
                        }

                        var ycs = this.Attrib.SupportedYc.PossibleYcTypes;
                        foreach (var mi in missing)
                        {
                            ycs.Remove(mi);
                        }
                        this.Attrib.SupportedYc.PossibleYcTypes = ycs;
                    }

                    if (!string.IsNullOrEmpty(xmlNameTypeOfMachine))
                    {
                        this.mcAttrib.BaseData.TypeName = xmlNameTypeOfMachine;
                    }

                    // Second element pass: t7 and t9 were handled above, n0 is loaded into the
                    // real attributes, and any other element is reported as ignored.
                    for (var xelement = node.ElementIteratorXmlKindFirst(out var element); xelement != XmlKind.None; xelement = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (xelement)
                        {
                            case XmlKind.t7:
                            case XmlKind.t9:
                                continue;
                            case XmlKind.n0:
                                this.mcAttrib.Load(element);
                                continue;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                continue;
                        }
                    }
                    // Version 3 nodes have no u1 table either, so technic colors are rebuilt here,
                    // after the attribute data from n0 is loaded.
                    this.ConvertToTableTechnicColor();

                    break;
                }
            // Version 4 adds the technic color table u1, which is loaded in the first element pass
            // and skipped in the second, so no rebuild from yarn carrier data takes place. Yarn
            // carrier trimming here no longer makes an exception for DkNo 689.
            case 4:
                {
                    string xmlSchema = string.Empty;
                    int dalranixMcId = -1;
                    string xmlIntarsiaYarnCarrierDriveType = string.Empty;
                    string xmlNameTypeOfMachine = string.Empty;
                    var xmlYpFromSystem = new List<string>();

                    foreach (var xattrib in node.AttribsXmlKind())
                    {
                        switch (xattrib.Name.LocalName)
                        {
                            case "v":
                                continue;
                            case "a0":
                                if (!node.AttribIteratorValue(out dalranixMcId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xattrib.Name, FileReport.ErrorType.InvalidValue, false);
                                    dalranixMcId = -1;
                                }
                                continue;
                            case "schema":
                                if (!node.AttribIteratorValue(out xmlSchema))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xattrib.Name, FileReport.ErrorType.InvalidValue, false);
                                }
                                else if (double.Parse(xmlSchema, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) < 1.9)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, "schema", FileReport.ErrorType.VersionUnsupported, false);
                                    return false;
                                }

                                continue;
                            case "t8":
                                if (!node.AttribIteratorValue(out xmlIntarsiaYarnCarrierDriveType))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xattrib.Name, FileReport.ErrorType.InvalidValue, false);
                                }
                                continue;
                            case "t5":
                                if (!node.AttribIteratorValue(out xmlNameTypeOfMachine))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, xattrib.Name, FileReport.WarningType.ValueIgnored);
                                }
                                continue;
                            case "mssv":
                                if (node.AttribIteratorValue(out string xmlMssv) && double.Parse(xmlSchema, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) > double.Parse(new StorageSchema().LatestSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, xmlMssv, true);
                                    return false;
                                }
                                continue;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, xattrib.Name, FileReport.WarningType.ValueIgnored);
                                continue;
                        }
                    }

                    if (dalranixMcId == -1)
                    {
                        return false;
                    }
                    else
                    {
                        var testMcAttrib = new McAttrib(this);
                        var testMcAttribNode = node.Elements().FirstOrDefault(element => element.Name.LocalName == "n0");
                        if (testMcAttribNode == null)
                        {
                            return false;
                        }

                        testMcAttrib.Load(testMcAttribNode);
                        byte xmlMachineGaugeValue = testMcAttrib.Gauges.GaugeId;
                        int xmlMachineHookGaugeValue = testMcAttrib.Gauges.NeedleHookGaugeId;
                        if (this.PossibleDalranixMachines.FirstOrDefault(mc => mc.DalranixMachineID == dalranixMcId) != null)
                        {
                            this.Read(dalranixMcId);
                            if (!this.Attrib.Gauges.PossibleGaugeIds.Contains(xmlMachineGaugeValue) ||
                                !this.Attrib.Gauges.NeedleHookGaugeIds().Contains(xmlMachineHookGaugeValue))
                            {
                                xmlMachineGaugeValue = (byte)this.Attrib.Gauges.PossibleGaugeIds.First();
                                node.Elements("s6").FirstOrDefault()?.SetAttributeValue("a0", xmlMachineGaugeValue);
                                xmlMachineHookGaugeValue = this.Attrib.Gauges.NeedleHookGaugeIds().First();
                                node.Elements("s6").FirstOrDefault()?.SetAttributeValue("a1", xmlMachineHookGaugeValue);
                                FileReportWriter.AddWarning(node.Name.LocalName, "a0", FileReport.WarningType.MachineGaugeChanged);
                            }
                        }

                        try
                        {
                            var jsonReader = new JsonMcDbReader(this.jsonDirectory);
                            jsonReader.ReadTables();
                            jsonReader.ReadDalranixMachine(dalranixMcId);
                            this.mcAttrib = new McAttrib(jsonReader, xmlMachineGaugeValue, xmlMachineHookGaugeValue, this);
                        }
                        catch
                        {
                            FileReportWriter.AddError("a0", "Machine", FileReport.ErrorType.UnsupportedMachine, $"SID{dalranixMcId}:GID{xmlMachineGaugeValue}", false);
                            return false;
                        }
                    }
                    for (var xelement = node.ElementIteratorXmlKindFirst(out var element); xelement != XmlKind.None; xelement = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (xelement)
                        {
                            case XmlKind.t7:
                                if (!this.mcAttrib.BaseData.TableYc.Load(element))
                                {
                                    return false;
                                }
                                break;

                            case XmlKind.t9:
                                xmlYpFromSystem.Add(element.Attribute("s0").Value);

                                break;

                            // u1 fills the technic color table of the freshly built attributes. A
                            // failed load fails the whole load, just as for t7.
                            case XmlKind.u1:
                                if (!this.mcAttrib.BaseData.TableTechnicColor.Load(element))
                                {
                                    return false;
                                }

                                break;
                        }
                    }

                    this.patternCollection?.AttachMachineAttibuteEvents();

                    if (this.mcAttrib.BaseData.TableYc.Count == 0)
                    {
                        DependencyInjectionFactory.GetInstance<ITemplateManager>().CreateItemsOfYcTable(this.mcAttrib.BaseData.TableYc, false);
                        var dependencyManager = DependencyInjectionFactory.GetInstance<IMachineDataDependencies>();
                        if (dependencyManager != null)
                        {
                            // Templates based on PB2.xx uses device settings for these new OQ features
                            YarnCarrierDescription.SetTechnicYarnPresets(YarnCarrierDescription.GetMachineDefinedYarnCarrierDescriptions(this, false), this.Attrib.BaseData.TableYc);
                            dependencyManager.UpdateYcTableMachineDependentDataForOwnMachine(this);
                        }
                    }

                    if (Enum.TryParse(xmlIntarsiaYarnCarrierDriveType, out IntarsiaYarnCarrierDriveType intarsiaType))
                    {
                        this.mcAttrib.SupportedYc.IntarsiaYarnCarrierDriveType = intarsiaType;
                    }

                    if (xmlYpFromSystem.Any())
                    {
                        var missing = new List<IMcAttribSupportedYcItem>();
                        foreach (var yc in this.Attrib.SupportedYc.PossibleYcTypes)
                        {
                            if (xmlYpFromSystem.FirstOrDefault(x => x == yc.YcType.ToString()) == null)
                            {
                                missing.Add(yc);
                            }
                        }

                        var ycs = this.Attrib.SupportedYc.PossibleYcTypes;
                        foreach (var mi in missing)
                        {
                            ycs.Remove(mi);
                        }
                        this.Attrib.SupportedYc.PossibleYcTypes = ycs;
                    }

                    if (!string.IsNullOrEmpty(xmlNameTypeOfMachine))
                    {
                        this.mcAttrib.BaseData.TypeName = xmlNameTypeOfMachine;
                    }

                    // In the second pass u1 is skipped as well, so loading n0 cannot be followed
                    // by a second technic color load.
                    for (var xelement = node.ElementIteratorXmlKindFirst(out var element); xelement != XmlKind.None; xelement = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (xelement)
                        {
                            case XmlKind.t7:
                            case XmlKind.t9:
                            case XmlKind.u1:
                                continue;
                            case XmlKind.n0:
                                this.mcAttrib.Load(element);
                                continue;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                continue;
                        }
                    }

                    break;
                }
            // Version 5 is read in the same way as version 4: the same attributes, the same tables
            // and the same two element passes.
            case 5:
                {
                    string xmlSchema = string.Empty;
                    int dalranixMcId = -1;
                    string xmlIntarsiaYarnCarrierDriveType = string.Empty;
                    string xmlNameTypeOfMachine = string.Empty;
                    var xmlYpFromSystem = new List<string>();

                    foreach (var xattrib in node.AttribsXmlKind())
                    {
                        switch (xattrib.Name.LocalName)
                        {
                            case "v":
                                continue;
                            case "a0":
                                if (!node.AttribIteratorValue(out dalranixMcId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xattrib.Name, FileReport.ErrorType.InvalidValue, false);
                                    dalranixMcId = -1;
                                }
                                continue;
                            case "schema":
                                if (!node.AttribIteratorValue(out xmlSchema))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xattrib.Name, FileReport.ErrorType.InvalidValue, false);
                                }
                                else if (double.Parse(xmlSchema, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) < 1.9)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, "schema", FileReport.ErrorType.VersionUnsupported, false);
                                    return false;
                                }

                                continue;
                            case "t8":
                                if (!node.AttribIteratorValue(out xmlIntarsiaYarnCarrierDriveType))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xattrib.Name, FileReport.ErrorType.InvalidValue, false);
                                }
                                continue;
                            case "t5":
                                if (!node.AttribIteratorValue(out xmlNameTypeOfMachine))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, xattrib.Name, FileReport.WarningType.ValueIgnored);
                                }
                                continue;
                            case "mssv":
                                if (node.AttribIteratorValue(out string xmlMssv) && double.Parse(xmlSchema, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) > double.Parse(new StorageSchema().LatestSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, xmlMssv, true);
                                    return false;
                                }
                                continue;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, xattrib.Name, FileReport.WarningType.ValueIgnored);
                                continue;
                        }
                    }

                    if (dalranixMcId == -1)
                    {
                        return false;
                    }
                    else
                    {
                        var testMcAttrib = new McAttrib(this);
                        var testMcAttribNode = node.Elements().FirstOrDefault(element => element.Name.LocalName == "n0");
                        if (testMcAttribNode == null)
                        {
                            return false;
                        }

                        testMcAttrib.Load(testMcAttribNode);
                        byte xmlMachineGaugeValue = testMcAttrib.Gauges.GaugeId;
                        int xmlMachineHookGaugeValue = testMcAttrib.Gauges.NeedleHookGaugeId;
                        if (this.PossibleDalranixMachines.FirstOrDefault(mc => mc.DalranixMachineID == dalranixMcId) != null)
                        {
                            this.Read(dalranixMcId);
                            if (!this.Attrib.Gauges.PossibleGaugeIds.Contains(xmlMachineGaugeValue) ||
                                !this.Attrib.Gauges.NeedleHookGaugeIds().Contains(xmlMachineHookGaugeValue))
                            {
                                xmlMachineGaugeValue = (byte)this.Attrib.Gauges.PossibleGaugeIds.First();
                                node.Elements("s6").FirstOrDefault()?.SetAttributeValue("a0", xmlMachineGaugeValue);
                                xmlMachineHookGaugeValue = this.Attrib.Gauges.NeedleHookGaugeIds().First();
                                node.Elements("s6").FirstOrDefault()?.SetAttributeValue("a1", xmlMachineHookGaugeValue);
                                FileReportWriter.AddWarning(node.Name.LocalName, "a0", FileReport.WarningType.MachineGaugeChanged);
                            }
                        }

                        try
                        {
                            var jsonReader = new JsonMcDbReader(this.jsonDirectory);
                            jsonReader.ReadTables();
                            jsonReader.ReadDalranixMachine(dalranixMcId);
                            this.mcAttrib = new McAttrib(jsonReader, xmlMachineGaugeValue, xmlMachineHookGaugeValue, this);
                        }
                        catch
                        {
                            FileReportWriter.AddError("a0", "Machine", FileReport.ErrorType.UnsupportedMachine, $"SID{dalranixMcId}:GID{xmlMachineGaugeValue}", false);
                            return false;
                        }
                    }
                    for (var xelement = node.ElementIteratorXmlKindFirst(out var element); xelement != XmlKind.None; xelement = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (xelement)

                        {
                            case XmlKind.t7:
                                if (!this.mcAttrib.BaseData.TableYc.Load(element))
                                {
                                    return false;
                                }

                                break;

                            case XmlKind.t9:
                                xmlYpFromSystem.Add(element.Attribute("s0").Value);

                                break;

                            case XmlKind.u1:
                                if (!this.mcAttrib.BaseData.TableTechnicColor.Load(element))
                                {
                                    return false;
                                }

                                break;
                        }
                    }

                    this.patternCollection?.AttachMachineAttibuteEvents();

                    if (this.mcAttrib.BaseData.TableYc.Count == 0)
                    {
                        DependencyInjectionFactory.GetInstance<ITemplateManager>().CreateItemsOfYcTable(this.mcAttrib.BaseData.TableYc, false);
                        var dependencyManager = DependencyInjectionFactory.GetInstance<IMachineDataDependencies>();
                        if (dependencyManager != null)
                        {
                            // Templates based on PB2.xx uses device settings for these new OQ features
                            YarnCarrierDescription.SetTechnicYarnPresets(YarnCarrierDescription.GetMachineDefinedYarnCarrierDescriptions(this, false), this.Attrib.BaseData.TableYc);
                            dependencyManager.UpdateYcTableMachineDependentDataForOwnMachine(this);
                        }
                    }

                    if (Enum.TryParse(xmlIntarsiaYarnCarrierDriveType, out IntarsiaYarnCarrierDriveType intarsiaType))
                    {
                        this.mcAttrib.SupportedYc.IntarsiaYarnCarrierDriveType = intarsiaType;
                    }

                    if (xmlYpFromSystem.Any())
                    {
                        var missing = new List<IMcAttribSupportedYcItem>();
                        foreach (var yc in this.Attrib.SupportedYc.PossibleYcTypes)
                        {
                            if (xmlYpFromSystem.FirstOrDefault(x => x == yc.YcType.ToString()) == null)
                            {
                                missing.Add(yc);
                            }
                        }

                        var ycs = this.Attrib.SupportedYc.PossibleYcTypes;
                        foreach (var mi in missing)
                        {
                            ycs.Remove(mi);
                        }
                        this.Attrib.SupportedYc.PossibleYcTypes = ycs;
                    }

                    if (!string.IsNullOrEmpty(xmlNameTypeOfMachine))
                    {
                        this.mcAttrib.BaseData.TypeName = xmlNameTypeOfMachine;
                    }

                    for (var xelement = node.ElementIteratorXmlKindFirst(out var element); xelement != XmlKind.None; xelement = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (xelement)
                        {
                            case XmlKind.t7:
                            case XmlKind.t9:
                            case XmlKind.u1:
                                continue;
                            case XmlKind.n0:
                                this.mcAttrib.Load(element);
                                continue;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                continue;
                        }
                    }

                    break;
                }

            // Version 6 adds the n1 and n2 attributes for the configuration template file names,
            // which are applied after the type name.
            case 6:
                {
                    string xmlSchema = string.Empty;
                    int dalranixMcId = -1;
                    string xmlIntarsiaYarnCarrierDriveType = string.Empty;
                    string xmlNameTypeOfMachine = string.Empty;
                    string xmlConfigurationTemplateFileNameD = string.Empty;
                    string xmlConfigurationTemplateFileNameKW = string.Empty;
                    var xmlYpFromSystem = new List<string>();

                    foreach (var xattrib in node.AttribsXmlKind())
                    {
                        switch (xattrib.Name.LocalName)
                        {
                            case "v":
                                continue;
                            case "a0":
                                if (!node.AttribIteratorValue(out dalranixMcId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xattrib.Name, FileReport.ErrorType.InvalidValue, false);
                                    dalranixMcId = -1;
                                }
                                continue;
                            case "schema":
                                if (!node.AttribIteratorValue(out xmlSchema))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xattrib.Name, FileReport.ErrorType.InvalidValue, false);
                                }
                                else if (double.Parse(xmlSchema, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) < 1.9)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, "schema", FileReport.ErrorType.VersionUnsupported, false);
                                    return false;
                                }

                                continue;
                            case "t8":
                                if (!node.AttribIteratorValue(out xmlIntarsiaYarnCarrierDriveType))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xattrib.Name, FileReport.ErrorType.InvalidValue, false);
                                }
                                continue;
                            case "t5":
                                if (!node.AttribIteratorValue(out xmlNameTypeOfMachine))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, xattrib.Name, FileReport.WarningType.ValueIgnored);
                                }
                                continue;
                            case "n1":
                                if (!node.AttribIteratorValue(out xmlConfigurationTemplateFileNameD))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, xattrib.Name, FileReport.WarningType.ValueIgnored);
                                }
                                continue;
                            case "n2":
                                if (!node.AttribIteratorValue(out xmlConfigurationTemplateFileNameKW))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, xattrib.Name, FileReport.WarningType.ValueIgnored);
                                }
                                continue;
                            case "mssv":
                                if (node.AttribIteratorValue(out string xmlMssv) && double.Parse(xmlSchema, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) > double.Parse(new StorageSchema().LatestSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, xmlMssv, true);
                                    return false;
                                }
                                continue;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, xattrib.Name, FileReport.WarningType.ValueIgnored);
                                continue;
                        }
                    }

                    if (dalranixMcId == -1)
                    {
                        return false;
                    }
                    else
                    {
                        var testMcAttrib = new McAttrib(this);
                        var testMcAttribNode = node.Elements().FirstOrDefault(element => element.Name.LocalName == "n0");
                        if (testMcAttribNode == null)
                        {
                            return false;
                        }

                        testMcAttrib.Load(testMcAttribNode);
                        byte xmlMachineGaugeValue = testMcAttrib.Gauges.GaugeId;
                        int xmlMachineHookGaugeValue = testMcAttrib.Gauges.NeedleHookGaugeId;
                        if (this.PossibleDalranixMachines.FirstOrDefault(mc => mc.DalranixMachineID == dalranixMcId) != null)
                        {
                            this.Read(dalranixMcId);
                            if (!this.Attrib.Gauges.PossibleGaugeIds.Contains(xmlMachineGaugeValue) ||
                                !this.Attrib.Gauges.NeedleHookGaugeIds().Contains(xmlMachineHookGaugeValue))
                            {
                                xmlMachineGaugeValue = (byte)this.Attrib.Gauges.PossibleGaugeIds.First();
                                node.Elements("s6").FirstOrDefault()?.SetAttributeValue("a0", xmlMachineGaugeValue);
                                xmlMachineHookGaugeValue = this.Attrib.Gauges.NeedleHookGaugeIds().First();
                                node.Elements("s6").FirstOrDefault()?.SetAttributeValue("a1", xmlMachineHookGaugeValue);
                                FileReportWriter.AddWarning(node.Name.LocalName, "a0", FileReport.WarningType.MachineGaugeChanged);
                            }
                        }

                        try
                        {
                            var jsonReader = new JsonMcDbReader(this.jsonDirectory);
                            jsonReader.ReadTables();
                            jsonReader.ReadDalranixMachine(dalranixMcId);
                            this.mcAttrib = new McAttrib(jsonReader, xmlMachineGaugeValue, xmlMachineHookGaugeValue, this);
                        }
                        catch
                        {
                            FileReportWriter.AddError("a0", "Machine", FileReport.ErrorType.UnsupportedMachine, $"SID{dalranixMcId}:GID{xmlMachineGaugeValue}", false);
                            return false;
                        }
                    }
                    for (var xelement = node.ElementIteratorXmlKindFirst(out var element); xelement != XmlKind.None; xelement = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (xelement)

                        {
                            case XmlKind.t7:
                                if (!this.mcAttrib.BaseData.TableYc.Load(element))
                                {
                                    return false;
                                }

                                break;

                            case XmlKind.t9:
                                xmlYpFromSystem.Add(element.Attribute("s0").Value);

                                break;
                            case XmlKind.u1:
                                if (!this.mcAttrib.BaseData.TableTechnicColor.Load(element))
                                {
                                    return false;
                                }

                                break;
                        }
                    }

                    this.patternCollection?.AttachMachineAttibuteEvents();

                    if (this.mcAttrib.BaseData.TableYc.Count == 0)
                    {
                        DependencyInjectionFactory.GetInstance<ITemplateManager>().CreateItemsOfYcTable(this.mcAttrib.BaseData.TableYc, false);
                        var dependencyManager = DependencyInjectionFactory.GetInstance<IMachineDataDependencies>();
                        if (dependencyManager != null)
                        {
                            // Templates based on PB2.xx uses device settings for these new OQ features
                            YarnCarrierDescription.SetTechnicYarnPresets(YarnCarrierDescription.GetMachineDefinedYarnCarrierDescriptions(this, false), this.Attrib.BaseData.TableYc);
                            dependencyManager.UpdateYcTableMachineDependentDataForOwnMachine(this);
                        }
                    }

                    if (Enum.TryParse(xmlIntarsiaYarnCarrierDriveType, out IntarsiaYarnCarrierDriveType intarsiaType))
                    {
                        this.mcAttrib.SupportedYc.IntarsiaYarnCarrierDriveType = intarsiaType;
                    }

                    if (xmlYpFromSystem.Any())
                    {
                        var missing = new List<IMcAttribSupportedYcItem>();
                        foreach (var yc in this.Attrib.SupportedYc.PossibleYcTypes)
                        {
                            if (xmlYpFromSystem.FirstOrDefault(x => x == yc.YcType.ToString()) == null)
                            {
                                missing.Add(yc);
                            }
                        }

                        var ycs = this.Attrib.SupportedYc.PossibleYcTypes;
                        foreach (var mi in missing)
                        {
                            ycs.Remove(mi);
                        }
                        this.Attrib.SupportedYc.PossibleYcTypes = ycs;
                    }

                    if (!string.IsNullOrEmpty(xmlNameTypeOfMachine))
                    {
                        this.mcAttrib.BaseData.TypeName = xmlNameTypeOfMachine;
                    }

                    // Non-empty template names from the file replace the database values. An
                    // absent or empty n1 or n2 keeps what the database provides.
                    if (!string.IsNullOrEmpty(xmlConfigurationTemplateFileNameD))
                    {
                        this.mcAttrib.BaseData.FileNameConfigurationTemplate = xmlConfigurationTemplateFileNameD;
                    }

                    if (!string.IsNullOrEmpty(xmlConfigurationTemplateFileNameKW))
                    {
                        this.mcAttrib.BaseData.FileNameKwConfigurationTemplate = xmlConfigurationTemplateFileNameKW;
                    }

                    for (var xelement = node.ElementIteratorXmlKindFirst(out var element); xelement != XmlKind.None; xelement = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (xelement)
                        {
                            case XmlKind.t7:
                            case XmlKind.t9:
                            case XmlKind.u1:
                                continue;
                            case XmlKind.n0:
                                this.mcAttrib.Load(element);
                                continue;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                continue;
                        }
                    }

                    break;
                }

            // Version 7, the layout Save writes, adds a1 with the Guid Id. The n0 child is found
            // by name through Elements("n0") rather than by scanning all children.
            case 7:
                {
                    string xmlSchema = string.Empty;
                    int dalranixMcId = -1;
                    string xmlIntarsiaYarnCarrierDriveType = string.Empty;
                    string xmlNameTypeOfMachine = string.Empty;
                    string xmlConfigurationTemplateFileNameD = string.Empty;
                    string xmlConfigurationTemplateFileNameKW = string.Empty;
                    var xmlYpFromSystem = new List<string>();

                    foreach (var xattrib in node.AttribsXmlKind())
                    {
                        switch (xattrib.Name.LocalName)
                        {
                            case "v":
                                continue;
                            case "a0":
                                if (!node.AttribIteratorValue(out dalranixMcId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xattrib.Name, FileReport.ErrorType.InvalidValue, false);
                                    dalranixMcId = -1;
                                }
                                continue;
                            case "a1":
                                // Id changes only when the attribute can be read and Guid.TryParse
                                // succeeds. Otherwise the problem is reported and the Id set by
                                // the constructor stays.
                                if (!node.AttribIteratorValue(out string xmlMachineGuidValue) || !Guid.TryParse(xmlMachineGuidValue, out Guid guid))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xattrib.Name, FileReport.ErrorType.InvalidValue, false);
                                }
                                else
                                {
                                    this.Id = guid;
                                }
                                continue;
                            case "schema":
                                if (!node.AttribIteratorValue(out xmlSchema))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xattrib.Name, FileReport.ErrorType.InvalidValue, false);
                                }
                                else if (double.Parse(xmlSchema, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) < 1.9)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, "schema", FileReport.ErrorType.VersionUnsupported, false);
                                    return false;
                                }

                                continue;
                            case "t8":
                                if (!node.AttribIteratorValue(out xmlIntarsiaYarnCarrierDriveType))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xattrib.Name, FileReport.ErrorType.InvalidValue, false);
                                }
                                continue;
                            case "t5":
                                if (!node.AttribIteratorValue(out xmlNameTypeOfMachine))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, xattrib.Name, FileReport.WarningType.ValueIgnored);
                                }
                                continue;
                            case "n1":
                                if (!node.AttribIteratorValue(out xmlConfigurationTemplateFileNameD))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, xattrib.Name, FileReport.WarningType.ValueIgnored);
                                }
                                continue;
                            case "n2":
                                if (!node.AttribIteratorValue(out xmlConfigurationTemplateFileNameKW))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, xattrib.Name, FileReport.WarningType.ValueIgnored);
                                }
                                continue;
                            case "mssv":
                                if (node.AttribIteratorValue(out string xmlMssv) && double.Parse(xmlSchema, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo) > double.Parse(new StorageSchema().LatestSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, "mssv", FileReport.ErrorType.OnlyForNewerRelease, xmlMssv, true);
                                    return false;
                                }
                                continue;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, xattrib.Name, FileReport.WarningType.ValueIgnored);
                                continue;
                        }
                    }

                    if (dalranixMcId == -1)
                    {
                        return false;
                    }
                    else
                    {
                        var testMcAttrib = new McAttrib(this);

                        // the name "n0" for a node without parent has no influence - compatibility.
                        var testMcAttribNode = node.Elements("n0").FirstOrDefault();
                        if (testMcAttribNode == null)
                        {
                            return false;
                        }

                        testMcAttrib.Load(testMcAttribNode);
                        byte xmlMachineGaugeValue = testMcAttrib.Gauges.GaugeId;
                        int xmlMachineHookGaugeValue = testMcAttrib.Gauges.NeedleHookGaugeId;
                        if (this.PossibleDalranixMachines.FirstOrDefault(mc => mc.DalranixMachineID == dalranixMcId) != null)
                        {
                            this.Read(dalranixMcId);
                            if (!this.Attrib.Gauges.PossibleGaugeIds.Contains(xmlMachineGaugeValue) ||
                                !this.Attrib.Gauges.NeedleHookGaugeIds().Contains(xmlMachineHookGaugeValue))
                            {
                                xmlMachineGaugeValue = (byte)this.Attrib.Gauges.PossibleGaugeIds.First();
                                node.Elements("s6").FirstOrDefault()?.SetAttributeValue("a0", xmlMachineGaugeValue);
                                xmlMachineHookGaugeValue = this.Attrib.Gauges.NeedleHookGaugeIds().First();
                                node.Elements("s6").FirstOrDefault()?.SetAttributeValue("a1", xmlMachineHookGaugeValue);
                                FileReportWriter.AddWarning(node.Name.LocalName, "a0", FileReport.WarningType.MachineGaugeChanged);
                            }
                        }

                        try
                        {
                            var jsonReader = new JsonMcDbReader(this.jsonDirectory);
                            jsonReader.ReadTables();
                            jsonReader.ReadDalranixMachine(dalranixMcId);
                            this.mcAttrib = new McAttrib(jsonReader, xmlMachineGaugeValue, xmlMachineHookGaugeValue, this);
                        }
                        catch
                        {
                            FileReportWriter.AddError("a0", "Machine", FileReport.ErrorType.UnsupportedMachine, $"SID{dalranixMcId}:GID{xmlMachineGaugeValue}", false);
                            return false;
                        }
                    }
                    for (var xelement = node.ElementIteratorXmlKindFirst(out var element); xelement != XmlKind.None; xelement = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (xelement)
                        {
                            case XmlKind.t7:
                                if (!this.mcAttrib.BaseData.TableYc.Load(element))
                                {
                                    return false;
                                }

                                break;
                            case XmlKind.t9:
                                xmlYpFromSystem.Add(element.Attribute("s0").Value);
                                break;
                            case XmlKind.u1:
                                if (!this.mcAttrib.BaseData.TableTechnicColor.Load(element))
                                {
                                    return false;
                                }

                                break;
                        }
                    }

                    this.patternCollection?.AttachMachineAttibuteEvents();

                    if (this.mcAttrib.BaseData.TableYc.Count == 0)
                    {
                        DependencyInjectionFactory.GetInstance<ITemplateManager>().CreateItemsOfYcTable(this.mcAttrib.BaseData.TableYc, false);
                        var dependencyManager = DependencyInjectionFactory.GetInstance<IMachineDataDependencies>();
                        if (dependencyManager != null)
                        {
                            // Templates based on PB2.xx uses device settings for these new OQ features
                            YarnCarrierDescription.SetTechnicYarnPresets(YarnCarrierDescription.GetMachineDefinedYarnCarrierDescriptions(this, false), this.Attrib.BaseData.TableYc);
                            dependencyManager.UpdateYcTableMachineDependentDataForOwnMachine(this);
                        }
                    }

                    if (Enum.TryParse(xmlIntarsiaYarnCarrierDriveType, out IntarsiaYarnCarrierDriveType intarsiaType))
                    {
                        this.mcAttrib.SupportedYc.IntarsiaYarnCarrierDriveType = intarsiaType;
                    }

                    if (xmlYpFromSystem.Any())
                    {
                        var missing = new List<IMcAttribSupportedYcItem>();
                        foreach (var yc in this.Attrib.SupportedYc.PossibleYcTypes)
                        {
                            if (xmlYpFromSystem.FirstOrDefault(x => x == yc.YcType.ToString()) == null)
                            {
                                missing.Add(yc);
                            }
                        }

                        var ycs = this.Attrib.SupportedYc.PossibleYcTypes;
                        foreach (var mi in missing)
                        {
                            ycs.Remove(mi);
                        }
                        this.Attrib.SupportedYc.PossibleYcTypes = ycs;
                    }

                    if (!string.IsNullOrEmpty(xmlNameTypeOfMachine))
                    {
                        this.mcAttrib.BaseData.TypeName = xmlNameTypeOfMachine;
                    }

                    if (!string.IsNullOrEmpty(xmlConfigurationTemplateFileNameD))
                    {
                        this.mcAttrib.BaseData.FileNameConfigurationTemplate = xmlConfigurationTemplateFileNameD;
                    }

                    if (!string.IsNullOrEmpty(xmlConfigurationTemplateFileNameKW))
                    {
                        this.mcAttrib.BaseData.FileNameKwConfigurationTemplate = xmlConfigurationTemplateFileNameKW;
                    }

                    for (var xelement = node.ElementIteratorXmlKindFirst(out var element); xelement != XmlKind.None; xelement = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (xelement)
                        {
                            case XmlKind.t7:
                            case XmlKind.t9:
                            case XmlKind.u1:
                                continue;
                            case XmlKind.n0:
                                this.mcAttrib.Load(element);
                                continue;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                continue;
                        }
                    }

                    break;
                }
            // An unknown version is reported as an error and the load fails.
            default:
                // For example, a node with v 1 or v 8 fails here.
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                return false;
        }
        // Versions 3 to 7 reach this point once their steps succeed. Version 2 returns earlier
        // with the result of its attribute load.
        return true;
    }

    /// <summary>
    /// Builds the summary that is saved as metablock.xml beside the machine data. Without loaded
    /// attributes, an empty block is returned. ClampType is the total number of clamp positions, so
    /// 3 left and 4 right give "7". The system distance uses invariant formatting, so its decimal
    /// separator is a point in every culture.
    /// </summary>
    private FileMetaBlock.MachineMetaBlock CreateMetaBlock(IStorageSchema schema)
    {
        if (this.mcAttrib != null)
        {
            var metaBlock =
                new FileMetaBlock.MachineMetaBlock
                {
                    FileSchema = schema.SchemaVersion,
                    StreamLock = SchemaLock.StoryStreamLockName,
                    Description = this.Attrib.BaseData.TypeName,
                    Annotations = this.mcAttrib.BaseData.Annotations,
                    Name = this.mcAttrib.BaseData.FullName,
                    Gauge = this.mcAttrib.Gauges.Gauge,
                    ClampType = (this.mcAttrib.Clamp.UsedConfig.CountClampPosLeft + this.mcAttrib.Clamp.UsedConfig.CountClampPosRight).ToString(),
                    SystemDistance = this.mcAttrib.System.SysDistance.ToString(NumberFormatInfo.InvariantInfo),
                    CombType = this.mcAttrib.Comb.TypeId.ToString(),
                    Application = "CREATE PLUS",
                };
            return metaBlock;
        }

        return new FileMetaBlock.MachineMetaBlock();
    }

    /// <summary>
    /// Rebuilds the technic color table from the technic yarn data kept on each yarn carrier item.
    /// Existing items are reset, keys 201 through 216, sixteen in all, are created if missing, and
    /// each carrier with a non-zero assigned technic color key copies its key, its
    /// IsFromSintralFunction flag, its usage and fixed-state values and its yarn type onto that
    /// color. If two carriers name the same color, the later one in the table wins. mcAttrib must
    /// already be set.
    /// </summary>
    private void ConvertToTableTechnicColor()
    {
        // ToList takes a snapshot before ForEach, so all existing items are reset before the loop
        // below adds any new ones.
        this.mcAttrib.BaseData.TableTechnicColor.ToList().ForEach(color => color.Reset());

        // The key is advanced in place through its Key property, and the loop ends after key 216
        // has been checked.
        for (var tableTechnicColorKey = new Key16((ushort)201); tableTechnicColorKey.Key <= 216; tableTechnicColorKey.Key++)
        {
            if (!this.mcAttrib.BaseData.TableTechnicColor.ContainsKey(tableTechnicColorKey))
            {
                this.mcAttrib.BaseData.TableTechnicColor.CreateItem(tableTechnicColorKey);
            }
        }

        // Cast throws InvalidCastException if the table holds an item that is not a
        // TableItemRefYc.
        foreach (var tableRefYc in this.mcAttrib.BaseData.TableYc.Cast<TableItemRefYc>())
        {
            // Carriers whose assigned technic color key is 0 are skipped, and their color entries
            // stay in the reset state.
            if (tableRefYc.TechnicYarnDataForConvertOlderFileFormats.AssignedTechnicColor.Key != 0)
            {
                // The color entry is looked up by the carrier's assigned key. Keys 201 to 216 were
                // created above, so a key in that range is present.
                var tableRefTechnicColor = this.mcAttrib.BaseData.TableTechnicColor[tableRefYc.TechnicYarnDataForConvertOlderFileFormats.AssignedTechnicColor];

                tableRefTechnicColor.AssignedYarnCarrierKey = tableRefYc.Key;
                tableRefTechnicColor.IsFromSintralFunction = tableRefYc.YcData.IsFromSintralFunction;
                tableRefTechnicColor.IsUsedByTechnicalColor = tableRefYc.TechnicYarnDataForConvertOlderFileFormats.IsUsedByTechnicalColor;
                tableRefTechnicColor.TechnicColorStateFixed = tableRefYc.TechnicYarnDataForConvertOlderFileFormats.TechnicColorStateFixed;
                tableRefTechnicColor.YarnType = tableRefYc.YarnType;
            }
        }
    }
}
