/*
 * Holds the descriptive and behavioural settings of one module: name, file path, variant
 * timestamp, flags, colour, fabric image and modification history. It also stores them as compact
 * XML attributes and child elements. Each property setter follows one path: skip if unchanged,
 * record an undo task, assign, usually mark the owning module modified, and raise Changed with the
 * property id. Process replays those tasks through the same setters for undo and redo. Load and
 * LoadAttribute write fields directly, gating some attribute kinds on the stored format version,
 * while Save writes mostly non-default values under format version 12.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.CustomMeta;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Infrastructure;
using ModificationHistoryItem = Phx.Components.Data.PatternData.ModificationHistory.ModificationHistoryItem;

namespace Phx.Components.Data.PatternData.KnittingElements
{
    /// <summary>
    /// Serves as the data contract that the transaction system replays through Process, and as the
    /// storage for one ModuleData; the module reference is fixed for the object's lifetime.
    /// </summary>
    internal class ModuleMetaData : CustomMetaDataBase, IModuleMetaData, IDataContractRef
    {
        #region Fields

        /// <summary>
        /// Owning module: most setters call its SetModified, the firmware name is looked up by its
        /// Id, and aggregator messages carry it.
        /// </summary>
        private readonly ModuleData module;
        private readonly Thumbnail thumbnail;
        /// <summary>
        /// Backs the Changed event; FireChangedEvent raises it with the id of the property that
        /// changed.
        /// </summary>
        private readonly WeakEvent changedEvent = new WeakEvent();
        /// <summary>
        /// History entries in insertion order; the list object itself is the lock used by every
        /// locked access below.
        /// </summary>
        private readonly List<ModificationHistoryItem> modificationHistoryLocalized = new List<ModificationHistoryItem>();

        private string name = string.Empty;
        private string filePath = string.Empty;
        /// <summary>
        /// Defaults to the creation moment as a Windows file time (100-nanosecond ticks since 1601
        /// UTC), so a new instance already carries a variant stamp above the 100000 floor that the
        /// setter enforces.
        /// </summary>
        private long variant = DateTime.Now.ToFileTime();
        private FabricType fabricType;
        private string description = string.Empty;
        private bool isOutOfDate;
        private ModuleRegionKind activeRegionKind;
        private FormFlags activeFormFlags;
        /// <summary>
        /// A fresh instance gets DataColor.Random; Load keeps that value when p9 is absent or fails
        /// to parse.
        /// </summary>
        private DataColor color = DataColor.Random;
        private bool isFirmware;
        private bool isFromDb;
        private bool hasConnections;
        /// <summary>
        /// Tri-state integer: Load maps a boolean true to 1, false to -1 and an unreadable value to
        /// 0; Save omits p0 and p1 when it is 0.
        /// </summary>
        private int validOfVersion;
        private bool isRepetition;
        private bool isAttribTransfer1x1;
        private bool isAttribTransferSurrounding;
        private bool isAttribCombineCastOffAndTransfer;
        private bool isAttribKwTransferLayerSeparation;
        private bool isAttribKwNoMoveOverLayers;
        private bool isConnectionPointsHandledTogether;
        /// <summary>
        /// Raw image bytes, saved base64-encoded as the n2 child only when non-empty.
        /// </summary>
        private byte[] fabricImageData;
        private ushort sortIndexForToolWindowsInProject;
        private bool isHiddenCps;
        private bool isHiddenCpsDesign;
        private bool isHiddenCpsLite;
        /// <summary>
        /// Starts true, which is why Save writes k4 only when it is false; a file without k4
        /// therefore loads as true.
        /// </summary>
        private bool isCheckLayers = true;

        #endregion

        #region Constructors

        /// <summary>
        /// The thumbnail is built from the same module, so both objects refer to one owner.
        /// </summary>
        public ModuleMetaData(ModuleData module)
        {
            this.module = module;
            thumbnail = new Thumbnail(this.module);
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Subscribers receive the id of the changed property; every property setter fires it after
        /// the field has been updated.
        /// </summary>
        public event EventHandler<EventArgs<ModuleMetaDataProperties>> Changed
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        #endregion

        #region Public Properties

        IModuleData IModuleMetaData.Module => module;

        /// <summary>
        /// Typed access for code in this assembly; the explicit interface members expose the same
        /// object.
        /// </summary>
        [NotNull]
        internal ModuleData Module => module;

        IKnittingElementBaseData IKnittingElementMetaBaseData.KnittingElementBase => module;

        /// <see cref="IModuleMetaData.Name"/>
        [System.Xml.Serialization.XmlIgnore]
        public string Name
        {
            // For firmware modules the stored name is not returned: the getter yields the
            // translation text keyed by the module's Id, so setting Name on a firmware module
            // changes the field but not what this getter returns.
            get
            {
                if (IsFirmware)
                {
                    return Translation.TranslationManager.GetTextByKDB(module.Id);
                }
                return name;
            }
            set
            {
                if (name != value)
                {
                    // The undo task is recorded before assignment so it still sees the old value;
                    // Process later replays OldValue or NewValue through this same setter.
                    this.AddTransactionTask(name, value, ModuleMetaDataProperties.Name);
                    name = value;
                    module.SetModified();
                    // Changed fires last, after SetModified, so listeners observe the new value
                    // and the module's modified state together.
                    FireChangedEvent(ModuleMetaDataProperties.Name);
                }
            }
        }

        /// <see cref="IModuleMetaData.FilePath"/>
        public string FilePath
        {
            get => filePath;
            set
            {
                if (filePath != value)
                {
                    this.AddTransactionTask(filePath, value, ModuleMetaDataProperties.FilePath);
                    filePath = value;
                    module.SetModified();
                    FireChangedEvent(ModuleMetaDataProperties.FilePath);
                }
            }
        }

        /// <see cref="IModuleMetaData.IsOutOfDate"/>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsOutOfDate
        {
            get => isOutOfDate;
            set
            {
                if (isOutOfDate != value)
                {
                    // Unlike Name, this setter does not call module.SetModified, so toggling it
                    // alone leaves the module unmodified; Save never writes this flag.
                    this.AddTransactionTask(isOutOfDate, value, ModuleMetaDataProperties.IsOutOfDate);
                    isOutOfDate = value;
                    FireChangedEvent(ModuleMetaDataProperties.IsOutOfDate);
                }
            }
        }

        /// <see cref="IModuleMetaData.Variant"/>
        public long Variant
        {
            get => variant;
            set
            {
                if (variant != value)
                {
                    // Values below 100000 count as unset and are replaced with the current file
                    // time. Example: assigning 0 while the stored variant differs records and
                    // stores DateTime.Now.ToFileTime() instead. The inequality check uses the raw
                    // value, so assigning a value equal to the current one is a no-op before this
                    // replacement happens.
                    value = value < 100000 ? DateTime.Now.ToFileTime() : value;
                    this.AddTransactionTask(variant, value, ModuleMetaDataProperties.Variant);
                    variant = value;
                    FireChangedEvent(ModuleMetaDataProperties.Variant);
                }
            }
        }
        /// <summary>
        /// Converts the stored file time back to local time; DateTime.FromFileTime throws
        /// ArgumentOutOfRangeException for a negative value.
        /// </summary>
        public DateTime VariantAsDateTime => DateTime.FromFileTime(variant);

        /// <see cref="IModuleMetaData.ActiveRegionKind"/>
        public ModuleRegionKind ActiveRegionKind
        {
            get => activeRegionKind;
            set
            {
                if (activeRegionKind != value)
                {
                    // Region kind and form flags record undo tasks and fire Changed, but they do
                    // not mark the module modified.
                    this.AddTransactionTask(activeRegionKind, value, ModuleMetaDataProperties.ActiveRegionKind);
                    activeRegionKind = value;
                    FireChangedEvent(ModuleMetaDataProperties.ActiveRegionKind);
                }
            }
        }

        public FormFlags ActiveFormFlags
        {
            get => activeFormFlags;
            set
            {
                if (activeFormFlags != value)
                {
                    // Saved as t4 only when non-default; Load parses it back with Enum.TryParse.
                    this.AddTransactionTask(activeFormFlags, value, ModuleMetaDataProperties.ActiveFormFlags);
                    activeFormFlags = value;
                    FireChangedEvent(ModuleMetaDataProperties.ActiveFormFlags);
                }
            }
        }

        /// <see cref="IModuleMetaData.FabricType"/>
        public FabricType FabricType
        {
            get => fabricType;
            set
            {
                if (fabricType != value)
                {
                    this.AddTransactionTask(fabricType, value, ModuleMetaDataProperties.FabricType);
                    fabricType = value;
                    // Fabric type does mark the module modified and is saved as t5 only when it
                    // differs from the enum default.
                    module.SetModified();
                    FireChangedEvent(ModuleMetaDataProperties.FabricType);
                }
            }
        }

        /// <see cref="IModuleMetaData.Color"/>
        public DataColor Color
        {
            get => color;
            set
            {
                if (color != value)
                {
                    this.AddTransactionTask(color, value, ModuleMetaDataProperties.Color);
                    color = value;
                    module.SetModified();
                    FireChangedEvent(ModuleMetaDataProperties.Color);
                }
            }
        }

        /// <summary>
        /// Held as ushort (0 to 65535); Save writes it as an int under u0 only when non-zero, and
        /// Load accepts u0 from format version 7.
        /// </summary>
        public ushort SortIndexForToolWindowsInProject
        {
            get => sortIndexForToolWindowsInProject;
            set
            {
                if (sortIndexForToolWindowsInProject != value)
                {
                    this.AddTransactionTask(sortIndexForToolWindowsInProject, value, ModuleMetaDataProperties.SortIndexForToolWindowsInProject);
                    sortIndexForToolWindowsInProject = value;
                    module.SetModified();
                    FireChangedEvent(ModuleMetaDataProperties.SortIndexForToolWindowsInProject);
                }
            }
        }

        /// <see cref="IModuleMetaData.IsFirmware"/>
        public bool IsFirmware
        {
            get => isFirmware;
            set
            {
                if (isFirmware != value)
                {
                    // Switching this flag changes what Name returns and whether Save writes t0; it
                    // does not mark the module modified.
                    this.AddTransactionTask(isFirmware, value, ModuleMetaDataProperties.IsFirmware);
                    isFirmware = value;
                    FireChangedEvent(ModuleMetaDataProperties.IsFirmware);
                }
            }
        }

        public bool IsFromDb
        {
            get => isFromDb;
            set
            {
                // Records no undo task and does not mark the module modified; it only fires
                // Changed.
                if (isFromDb != value)
                {
                    isFromDb = value;
                    FireChangedEvent(ModuleMetaDataProperties.IsFromDb);
                }
            }
        }

        /// <see cref="IModuleMetaData.HasConnections"/>
        public bool HasConnections
        {
            get => hasConnections;
            set
            {
                if (hasConnections != value)
                {
                    this.AddTransactionTask(hasConnections, value, ModuleMetaDataProperties.HasConnections);
                    hasConnections = value;
                    module.SetModified();
                    FireChangedEvent(ModuleMetaDataProperties.HasConnections);
                }
            }
        }

        /// <see cref="IModuleMetaData.ValidOfVersion"/>
        [System.Xml.Serialization.XmlIgnore]
        public int ValidOfVersion
        {
            // XmlIgnore keeps it out of XmlSerializer output; this class stores it through Save as
            // p0 and p1 instead.
            get => validOfVersion;
            set
            {
                if (validOfVersion != value)
                {
                    this.AddTransactionTask(validOfVersion, value, ModuleMetaDataProperties.ValidOfVersion);
                    validOfVersion = value;
                    module.SetModified();
                    FireChangedEvent(ModuleMetaDataProperties.ValidOfVersion);
                }
            }
        }

        /// <see cref="IModuleMetaData.IsHiddenCps"/>
        public bool IsHiddenCps
        {
            get => isHiddenCps;
            set
            {
                if (isHiddenCps != value)
                {
                    this.AddTransactionTask(isHiddenCps, value, ModuleMetaDataProperties.IsHiddenCps);
                    // The three hidden flags are saved as k1, k2 and k3 only when true; Load reads
                    // k1 from version 5 and k2 from version 11.
                    isHiddenCps = value;
                    module.SetModified();
                    FireChangedEvent(ModuleMetaDataProperties.IsHiddenCps);
                }
            }
        }

        /// <see cref="IModuleMetaData.IsHiddenCpsDesign"/>
        public bool IsHiddenCpsDesign
        {
            get => isHiddenCpsDesign;
            set
            {
                if (isHiddenCpsDesign != value)
                {
                    this.AddTransactionTask(isHiddenCpsDesign, value, ModuleMetaDataProperties.IsHiddenCpsDesign);
                    isHiddenCpsDesign = value;
                    module.SetModified();
                    FireChangedEvent(ModuleMetaDataProperties.IsHiddenCpsDesign);
                }
            }
        }

        /// <see cref="IModuleMetaData.IsHiddenCpsLite"/>
        public bool IsHiddenCpsLite
        {
            get => isHiddenCpsLite;
            set
            {
                if (isHiddenCpsLite != value)
                {
                    this.AddTransactionTask(isHiddenCpsLite, value, ModuleMetaDataProperties.IsHiddenCpsLite);
                    isHiddenCpsLite = value;
                    module.SetModified();
                    FireChangedEvent(ModuleMetaDataProperties.IsHiddenCpsLite);
                }
            }
        }

        /// <see cref="IModuleMetaData.IsRepetition"/>
        public bool IsRepetition
        {
            get => isRepetition;
            set
            {
                if (isRepetition != value)
                {
                    this.AddTransactionTask(isRepetition, value, ModuleMetaDataProperties.IsRepetition);
                    isRepetition = value;
                    module.SetModified();
                    FireChangedEvent(ModuleMetaDataProperties.IsRepetition);

                    // Besides the local Changed event, a ModuleTechnicRelevantChangedMessage goes
                    // out on the EventAggregator after SetModified and Changed, so subscribers
                    // beyond this object's own listeners learn of the change.
                    EventAggregator.Publish(new ModuleTechnicRelevantChangedMessage(module, ModuleMetaDataProperties.IsRepetition));
                }
            }
        }

        //FabricImageData
        [System.Xml.Serialization.XmlIgnore]
        public byte[] FabricImageData
        {
            get => fabricImageData;
            set
            {
                // Arrays compare by reference, so assigning a different array with equal bytes
                // still counts as a change; no undo task is recorded for image data, and Process
                // has no case for it.
                if (fabricImageData != value)
                {
                    fabricImageData = value;
                    module.SetModified();
                    FireChangedEvent(ModuleMetaDataProperties.FabricImageData);

                    // Like IsRepetition, an image change is also announced on the aggregator.
                    EventAggregator.Publish(new ModuleTechnicRelevantChangedMessage(module, ModuleMetaDataProperties.FabricImageData));
                }
            }
        }

        IThumbnail IKnittingElementMetaBaseData.Thumbnail => thumbnail;

        public Thumbnail Thumbnail => thumbnail;

        [ThreadSafe]
        IModificationHistoryItem[] IKnittingElementMetaBaseData.ModificationHistory
        {
            get
            {
                lock (modificationHistoryLocalized)
                {
                    // Returns a snapshot array taken under the lock, so callers can enumerate it
                    // while other threads add entries.
                    return modificationHistoryLocalized.Cast<IModificationHistoryItem>().ToArray();
                }
            }
        }

        internal List<ModificationHistoryItem> ModificationHistory
        {
            get
            {
                lock (modificationHistoryLocalized)
                {
                    // Hands out the live list itself, not a copy; the lock covers only fetching
                    // the reference, not the caller's later use of it.
                    return modificationHistoryLocalized;
                }
            }
        }

        /// <summary>
        /// Resets history to a single Created entry; Changed fires once, from the add, not from the
        /// clear.
        /// </summary>
        public void UpdateNewHistory()
        {
            ClearHistory();
            AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Created));
        }

        [ThreadSafe]
        internal void AddModificationToHistory(ModificationHistoryItem item)
        {
            // Changed fires while the lock is still held, so handlers run inside it.
            lock (modificationHistoryLocalized)
            {
                modificationHistoryLocalized.Add(item);
                FireChangedEvent(ModuleMetaDataProperties.ModificationHistory);
            }
        }

        /// <summary>
        /// Empties the list without firing Changed.
        /// </summary>
        public void ClearHistory()
        {
            lock (modificationHistoryLocalized)
            {
                modificationHistoryLocalized.Clear();
            }
        }

        /// <summary>
        /// Reduces history to at most two entries, each with a fixed user string and the current
        /// release line. The first is a Created entry with the timestamp of the first Created item
        /// in list order, or now if there is none. The second, kept only if any Changed item
        /// exists, takes the last such timestamp. Example: Created(t1), Changed(t2), Changed(t3)
        /// become Created(t1), Changed(t3).
        /// </summary>
        public void PatchModificationHistoryForDB()
        {
            var created = modificationHistoryLocalized.FirstOrDefault(m => m.Modification == ModificationHistoryClassification.Created);
            var lastChanged = modificationHistoryLocalized.LastOrDefault(m => m.Modification == ModificationHistoryClassification.Changed);

            modificationHistoryLocalized.Clear();

            var createdItem = new ModificationHistoryItem("DALRANIX", created?.Timestamp ?? DateTime.Now, Phx.Version.ReleaseLine, ModificationHistoryClassification.Created);
            modificationHistoryLocalized.Add(createdItem);
            // variant is written directly rather than through the setter, so no undo task, no
            // Changed event and no 100000 floor apply; with a Changed entry it ends at that later
            // timestamp.
            variant = createdItem.Timestamp.ToFileTime();

            if (lastChanged != null)
            {
                var changedItem = new ModificationHistoryItem("DALRANIX", lastChanged.Timestamp, Phx.Version.ReleaseLine, ModificationHistoryClassification.Changed);
                modificationHistoryLocalized.Add(changedItem);
                variant = changedItem.Timestamp.ToFileTime();
            }
        }

        /// <summary>
        /// Replaces history with a single Imported entry; the clear is a direct list call, so only
        /// the add fires Changed.
        /// </summary>
        public void PatchModificationHistoryForDBImportFromM1Plus()
        {
            modificationHistoryLocalized.Clear();
            AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Imported));
        }

        /// <see cref="IModuleMetaData.Description"/>
        public string Description
        {
            get => description;
            set
            {
                if (description != value)
                {
                    // Saved as p3 only when non-empty; a null or empty description leaves no
                    // attribute.
                    this.AddTransactionTask(description, value, ModuleMetaDataProperties.Description);
                    description = value;
                    module.SetModified();
                    FireChangedEvent(ModuleMetaDataProperties.Description);
                }
            }
        }

        public bool IsAttribTransfer1x1
        {
            get => isAttribTransfer1x1;
            set
            {
                if (isAttribTransfer1x1 != value)
                {
                    // The transfer and layer attribute flags below all follow the full setter
                    // pattern (undo task, SetModified, Changed), and Save writes each one only
                    // when true.
                    this.AddTransactionTask(isAttribTransfer1x1, value, ModuleMetaDataProperties.IsAttribTransfer1x1);
                    isAttribTransfer1x1 = value;
                    module.SetModified();
                    FireChangedEvent(ModuleMetaDataProperties.IsAttribTransfer1x1);
                }
            }
        }

        public bool IsAttribTransferSurrounding
        {
            get => isAttribTransferSurrounding;
            set
            {
                if (isAttribTransferSurrounding != value)
                {
                    this.AddTransactionTask(isAttribTransferSurrounding, value, ModuleMetaDataProperties.IsAttribTransferSurrounding);
                    isAttribTransferSurrounding = value;
                    module.SetModified();
                    FireChangedEvent(ModuleMetaDataProperties.IsAttribTransferSurrounding);
                }
            }
        }

        public bool IsAttribCombineCastOffAndTransfer
        {
            get => isAttribCombineCastOffAndTransfer;
            set
            {
                if (isAttribCombineCastOffAndTransfer != value)
                {
                    this.AddTransactionTask(isAttribCombineCastOffAndTransfer, value, ModuleMetaDataProperties.IsAttribCombineCastOffAndTransfer);
                    isAttribCombineCastOffAndTransfer = value;
                    module.SetModified();
                    FireChangedEvent(ModuleMetaDataProperties.IsAttribCombineCastOffAndTransfer);
                }
            }
        }

        public bool IsAttribKwTransferLayerSeparation
        {
            get => isAttribKwTransferLayerSeparation;
            set
            {
                if (isAttribKwTransferLayerSeparation != value)
                {
                    this.AddTransactionTask(isAttribKwTransferLayerSeparation, value, ModuleMetaDataProperties.IsAttribKwTransferLayerSeparation);
                    isAttribKwTransferLayerSeparation = value;
                    module.SetModified();
                    FireChangedEvent(ModuleMetaDataProperties.IsAttribKwTransferLayerSeparation);
                }
            }
        }

        public bool IsConnectionPointsHandledTogether
        {
            get => isConnectionPointsHandledTogether;
            set
            {
                if (isConnectionPointsHandledTogether != value)
                {
                    // Saved as k7, which Load reads only from format version 12.
                    this.AddTransactionTask(isConnectionPointsHandledTogether, value, ModuleMetaDataProperties.IsConnectionPointsHandledTogether);
                    isConnectionPointsHandledTogether = value;
                    module.SetModified();
                    FireChangedEvent(ModuleMetaDataProperties.IsConnectionPointsHandledTogether);
                }
            }
        }

        public bool IsAttribKwNoMoveOverLayers
        {
            get => isAttribKwNoMoveOverLayers;
            set
            {
                if (isAttribKwNoMoveOverLayers != value)
                {
                    this.AddTransactionTask(isAttribKwNoMoveOverLayers, value, ModuleMetaDataProperties.IsAttribKwNoMoveOverLayers);
                    isAttribKwNoMoveOverLayers = value;
                    module.SetModified();
                    FireChangedEvent(ModuleMetaDataProperties.IsAttribKwNoMoveOverLayers);
                }
            }
        }

        /// <see cref="IModuleMetaData.IsCheckLayers"/>
        public bool IsCheckLayers
        {
            get => isCheckLayers;
            set
            {
                if (isCheckLayers != value)
                {
                    // Recorded like the other flags even though its default is true; Save inverts
                    // its storage rule.
                    this.AddTransactionTask(isCheckLayers, value, ModuleMetaDataProperties.IsCheckLayers);
                    isCheckLayers = value;
                    module.SetModified();
                    FireChangedEvent(ModuleMetaDataProperties.IsCheckLayers);
                }
            }
        }

        /// <see cref="IModuleMetaData.CopyTo"/>
        void IModuleMetaData.CopyTo(IModuleMetaData target) => CopyTo((ModuleMetaData)target);

        /// <summary>
        /// Values go through the target's public setters, so each differing value records its own
        /// undo task on the target, may mark the target's module modified and fires the target's
        /// Changed event. isHiddenCpsDesign and isHiddenCpsLite are written to the target's fields
        /// directly and skip all of that. A tiny variant is raised by the target's Variant floor.
        /// </summary>
        internal void CopyTo([NotNull] ModuleMetaData target)
        {
            // The thumbnail is copied first, before any metadata setter fires on the target.
            thumbnail.CopyTo(target.Thumbnail, false);

            target.Name = name;
            target.FilePath = filePath;
            target.FabricType = fabricType;
            target.Description = string.Empty;
            target.IsOutOfDate = isOutOfDate;
            target.Variant = variant;
            target.ActiveRegionKind = activeRegionKind;
            target.ActiveFormFlags = activeFormFlags;
            target.Color = color;
            target.IsFirmware = isFirmware;
            target.IsFromDb = isFromDb;
            target.IsRepetition = isRepetition;
            target.ValidOfVersion = validOfVersion;
            target.IsHiddenCps = isHiddenCps;
            target.isHiddenCpsDesign = isHiddenCpsDesign;
            target.isHiddenCpsLite = isHiddenCpsLite;
            target.IsCheckLayers = isCheckLayers;
            target.HasConnections = hasConnections;
            target.Description = description;
            target.FabricImageData = fabricImageData;
            target.IsAttribTransfer1x1 = isAttribTransfer1x1;
            target.IsAttribTransferSurrounding = IsAttribTransferSurrounding;
            target.IsAttribCombineCastOffAndTransfer = IsAttribCombineCastOffAndTransfer;
            target.IsAttribKwTransferLayerSeparation = isAttribKwTransferLayerSeparation;
            target.IsAttribKwNoMoveOverLayers = isAttribKwNoMoveOverLayers;
            target.SortIndexForToolWindowsInProject = sortIndexForToolWindowsInProject;
            target.IsConnectionPointsHandledTogether = isConnectionPointsHandledTogether;

            // History is deep-copied entry by entry with CreateClone under the source list's lock;
            // the target's list is cleared first and no Changed event fires for it.
            lock (modificationHistoryLocalized)
            {
                target.modificationHistoryLocalized.Clear();
                foreach (var item in modificationHistoryLocalized)
                {
                    target.modificationHistoryLocalized.Add(item.CreateClone());
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Single raise point: listeners get this instance as sender and the property id in the
        /// arguments.
        /// </summary>
        private void FireChangedEvent(ModuleMetaDataProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<ModuleMetaDataProperties>(property));
        }

        /// <summary>
        /// Only records an InvalidValue error in the file report; loading continues either way.
        /// </summary>
        private static void ReportIfInvalid(YElement node, XmlKind kind, bool isValid)
        {
            if (!isValid)
            {
                FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
            }
        }

        /// <summary>
        /// Maps one attribute kind to its field and returns true when the kind is known for this
        /// format version; false makes Load log a ValueIgnored warning. Fields are written
        /// directly, so loading triggers no undo task, Changed event or SetModified. Example: k4 in
        /// a version-8 file matches no case, because k4 needs version 9 or later, and returns
        /// false.
        /// </summary>
        private bool LoadAttribute(YElement node, XmlKind kind, int version)
        {
            switch (kind)
            {
                // v is the version stamp that Load has already read through VersionAttribute.
                case XmlKind.v:
                    return true;
                // p0, t7 and t9 in files older than version 6 are accepted and dropped without a
                // warning.
                case XmlKind.p0 when version < 6:
                case XmlKind.t7 when version < 6:
                case XmlKind.t9 when version < 6:
                    return true;
                case XmlKind.t0:
                    ReportIfInvalid(node, kind, node.AttribIteratorValue(out name));
                    return true;
                case XmlKind.t1:
                    ReportIfInvalid(node, kind, node.AttribIteratorValue(out filePath));
                    return true;
                case XmlKind.t2:
                    ReportIfInvalid(node, kind, node.AttribIteratorValue(out variant));
                    return true;
                case XmlKind.t3:
                    // Enum.TryParse writes the enum's default value to the field when parsing
                    // fails, so an unreadable t3 both resets activeRegionKind and reports the
                    // error; t4 and t5 behave the same way.
                    ReportIfInvalid(node, kind, node.AttribIteratorValue(out string regionKindText) && Enum.TryParse(regionKindText, out activeRegionKind));
                    return true;
                case XmlKind.t4:
                    ReportIfInvalid(node, kind, node.AttribIteratorValue(out string formFlagsText) && Enum.TryParse(formFlagsText, out activeFormFlags));
                    return true;
                case XmlKind.t5:
                    ReportIfInvalid(node, kind, node.AttribIteratorValue(out string fabricTypeText) && Enum.TryParse(fabricTypeText, out fabricType));
                    return true;
                case XmlKind.t6:
                    ReportIfInvalid(node, kind, node.AttribIteratorValue(out isFirmware));
                    return true;
                case XmlKind.t8:
                    ReportIfInvalid(node, kind, node.AttribIteratorValue(out hasConnections));
                    return true;
                case XmlKind.p1:
                    // p1 is read as an integer first. A boolean form is mapped true to 1 and false
                    // to -1, and anything else stores 0 and reports an error. Example: a value the
                    // integer read rejects but the boolean read accepts as true gives 1.
                    if (!node.AttribIteratorValue(out validOfVersion))
                    {
                        if (node.AttribIteratorValue(out bool isValidVersion))
                        {
                            validOfVersion = isValidVersion ? 1 : -1;
                        }
                        else
                        {
                            validOfVersion = 0;
                            ReportIfInvalid(node, kind, false);
                        }
                    }
                    return true;
                case XmlKind.p2:
                    ReportIfInvalid(node, kind, node.AttribIteratorValue(out isRepetition));
                    return true;
                case XmlKind.p3:
                    ReportIfInvalid(node, kind, node.AttribIteratorValue(out description));
                    return true;
                case XmlKind.p4:
                    ReportIfInvalid(node, kind, node.AttribIteratorValue(out isAttribTransfer1x1));
                    return true;
                case XmlKind.p5:
                    ReportIfInvalid(node, kind, node.AttribIteratorValue(out isAttribTransferSurrounding));
                    return true;
                case XmlKind.p6:
                    ReportIfInvalid(node, kind, node.AttribIteratorValue(out isAttribCombineCastOffAndTransfer));
                    return true;
                case XmlKind.p7:
                    ReportIfInvalid(node, kind, node.AttribIteratorValue(out isAttribKwTransferLayerSeparation));
                    return true;
                case XmlKind.p8:
                    ReportIfInvalid(node, kind, node.AttribIteratorValue(out isAttribKwNoMoveOverLayers));
                    return true;
                case XmlKind.p9:
                    // A missing or unreadable colour string reports an error and leaves color
                    // unchanged, which for a fresh instance is the random initial colour.
                    if (!node.AttribIteratorValue(out string colorText))
                    {
                        ReportIfInvalid(node, kind, false);
                        return true;
                    }
                    try
                    {
                        color = new DataColor(colorText);
                    }
                    catch (Exception)
                    {
                        // A DataColor constructor exception is caught and gives the same result as
                        // an unreadable string.
                        ReportIfInvalid(node, kind, false);
                    }
                    return true;
                // Attributes from later formats are read only when the file is new enough: k1 and
                // k3 from 5, u0 from 7, k4 from 9, k6 from 10, k2 from 11 and k7 from 12. Older
                // files containing them fall through to default and get a warning.
                case XmlKind.k1 when version >= 5:
                    ReportIfInvalid(node, kind, node.AttribIteratorValue(out isHiddenCps));
                    return true;
                case XmlKind.k2 when version >= 11:
                    ReportIfInvalid(node, kind, node.AttribIteratorValue(out isHiddenCpsLite));
                    return true;
                case XmlKind.k3 when version >= 5:
                    ReportIfInvalid(node, kind, node.AttribIteratorValue(out isHiddenCpsDesign));
                    return true;
                case XmlKind.k4 when version >= 9:
                    ReportIfInvalid(node, kind, node.AttribIteratorValue(out isCheckLayers));
                    return true;
                case XmlKind.k6 when version >= 10:
                    ReportIfInvalid(node, kind, node.AttribIteratorValue(out isFromDb));
                    return true;
                case XmlKind.k7 when version >= 12:
                    ReportIfInvalid(node, kind, node.AttribIteratorValue(out isConnectionPointsHandledTogether));
                    return true;
                case XmlKind.u0 when version >= 7:
                    ReportIfInvalid(node, kind, node.AttribIteratorValue(out sortIndexForToolWindowsInProject));
                    return true;
                // Any other kind, including version-gated kinds in files that are too old, is
                // reported by Load as ignored.
                default:
                    return false;
            }
        }

        #endregion

        #region IDataContract Members

        /// <summary>
        /// Replays one recorded task: Undo takes OldValue and any other ProcessType takes NewValue.
        /// The value goes through the public setter, so SetModified, Changed and, where applicable,
        /// the aggregator message happen again. A task whose Property is not a
        /// ModuleMetaDataProperties is ignored silently.
        /// </summary>
        public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            if (!(dataTaskRef.Property is ModuleMetaDataProperties property))
            {
                return;
            }
            switch (property)
            {
                case ModuleMetaDataProperties.Name:
                    // Each cast assumes the task was recorded with the same type the setter passed
                    // to AddTransactionTask; a mismatch throws InvalidCastException.
                    Name = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                    break;
                case ModuleMetaDataProperties.FilePath:
                    FilePath = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                    break;
                case ModuleMetaDataProperties.FabricType:
                    FabricType = processType == ProcessType.Undo ? ((IDataTaskRef<FabricType>)dataTaskRef).OldValue : ((IDataTaskRef<FabricType>)dataTaskRef).NewValue;
                    break;
                case ModuleMetaDataProperties.Description:
                    Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                    break;
                case ModuleMetaDataProperties.IsOutOfDate:
                    IsOutOfDate = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    break;
                case ModuleMetaDataProperties.Variant:
                    Variant = processType == ProcessType.Undo ? ((IDataTaskRef<long>)dataTaskRef).OldValue : ((IDataTaskRef<long>)dataTaskRef).NewValue;
                    break;
                case ModuleMetaDataProperties.ActiveRegionKind:
                    ActiveRegionKind = processType == ProcessType.Undo ? ((IDataTaskRef<ModuleRegionKind>)dataTaskRef).OldValue : ((IDataTaskRef<ModuleRegionKind>)dataTaskRef).NewValue;
                    break;
                case ModuleMetaDataProperties.ActiveFormFlags:
                    ActiveFormFlags = processType == ProcessType.Undo ? ((IDataTaskRef<FormFlags>)dataTaskRef).OldValue : ((IDataTaskRef<FormFlags>)dataTaskRef).NewValue;
                    break;
                case ModuleMetaDataProperties.Color:
                    Color = processType == ProcessType.Undo ? ((IDataTaskRef<DataColor>)dataTaskRef).OldValue : ((IDataTaskRef<DataColor>)dataTaskRef).NewValue;
                    break;
                case ModuleMetaDataProperties.IsFirmware:
                    IsFirmware = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    break;
                case ModuleMetaDataProperties.IsFromDb:
                    IsFromDb = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    break;
                case ModuleMetaDataProperties.IsRepetition:
                    IsRepetition = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    break;
                case ModuleMetaDataProperties.IsHiddenCps:
                    IsHiddenCps = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    break;
                case ModuleMetaDataProperties.IsHiddenCpsLite:
                    IsHiddenCpsLite = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    break;
                case ModuleMetaDataProperties.IsHiddenCpsDesign:
                    IsHiddenCpsDesign = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    break;
                case ModuleMetaDataProperties.IsCheckLayers:
                    IsCheckLayers = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    break;
                case ModuleMetaDataProperties.ValidOfVersion:
                    ValidOfVersion = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                    break;
                case ModuleMetaDataProperties.HasConnections:
                    HasConnections = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    break;
                case ModuleMetaDataProperties.IsAttribTransfer1x1:
                    IsAttribTransfer1x1 = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    break;
                case ModuleMetaDataProperties.IsAttribTransferSurrounding:
                    IsAttribTransferSurrounding = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    break;
                case ModuleMetaDataProperties.IsAttribCombineCastOffAndTransfer:
                    IsAttribCombineCastOffAndTransfer = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    break;
                case ModuleMetaDataProperties.IsAttribKwTransferLayerSeparation:
                    IsAttribKwTransferLayerSeparation = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    break;
                case ModuleMetaDataProperties.IsAttribKwNoMoveOverLayers:
                    IsAttribKwNoMoveOverLayers = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    break;
                case ModuleMetaDataProperties.SortIndexForToolWindowsInProject:
                    SortIndexForToolWindowsInProject = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                    break;
                case ModuleMetaDataProperties.IsConnectionPointsHandledTogether:
                    IsConnectionPointsHandledTogether = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    break;
                default:
                    // Reached for property ids with no replay case, such as FabricImageData, whose
                    // setter records no task.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Records an undo and redo entry for this object; when TransactionManagerAccess.Instance
        /// is null nothing is recorded and the setter still proceeds.
        /// </summary>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            TransactionManagerAccess.Instance
                ?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        /// <summary>
        /// Writes this object as format version 12 into targetNode. Most attributes are written
        /// only when they differ from their initial value, so such values come back on Load by
        /// being absent.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // -1 means the schema does not store this dataset, so nothing is written and null is
            // returned; any version other than 12 throws, because only this layout is written.
            var version = schema[StorageDataIdentifier.dataset066];
            if (version == -1)
            {
                return null;
            }
            if (version != 12)
            {
                throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }

            // Firmware modules take their name from translation, so t0 is left out for them.
            if (!IsFirmware)
            {
                targetNode.SetAttributeValue("t0", name);
            }
            if (!string.IsNullOrEmpty(filePath))
            {
                targetNode.SetAttributeValue("t1", filePath);
            }
            // t2 is written unconditionally, as is p9 further down.
            targetNode.SetAttributeValue("t2", variant);
            if (activeRegionKind != default(ModuleRegionKind))
            {
                targetNode.SetAttributeValue("t3", activeRegionKind);
            }
            if (activeFormFlags != default(FormFlags))
            {
                targetNode.SetAttributeValue("t4", activeFormFlags);
            }
            if (fabricType != default(FabricType))
            {
                targetNode.SetAttributeValue("t5", fabricType);
            }
            if (isFirmware)
            {
                targetNode.SetAttributeValue("t6", isFirmware);
            }
            if (hasConnections)
            {
                targetNode.SetAttributeValue("t8", hasConnections);
            }
            // p0 is written as true alongside p1 whenever validOfVersion is non-zero.
            if (validOfVersion != 0)
            {
                targetNode.SetAttributeValue("p0", true);
            }
            if (validOfVersion != 0)
            {
                targetNode.SetAttributeValue("p1", validOfVersion);
            }
            if (isRepetition)
            {
                targetNode.SetAttributeValue("p2", isRepetition);
            }
            if (!string.IsNullOrEmpty(description))
            {
                targetNode.SetAttributeValue("p3", description);
            }
            if (isAttribTransfer1x1)
            {
                targetNode.SetAttributeValue("p4", isAttribTransfer1x1);
            }
            if (isAttribTransferSurrounding)
            {
                targetNode.SetAttributeValue("p5", isAttribTransferSurrounding);
            }
            if (isAttribCombineCastOffAndTransfer)
            {
                targetNode.SetAttributeValue("p6", isAttribCombineCastOffAndTransfer);
            }
            if (isAttribKwTransferLayerSeparation)
            {
                targetNode.SetAttributeValue("p7", isAttribKwTransferLayerSeparation);
            }
            if (isAttribKwNoMoveOverLayers)
            {
                targetNode.SetAttributeValue("p8", isAttribKwNoMoveOverLayers);
            }
            targetNode.SetAttributeValue("p9", color.ToHex());
            if (isHiddenCps)
            {
                targetNode.SetAttributeValue("k1", isHiddenCps);
            }
            if (isHiddenCpsLite)
            {
                targetNode.SetAttributeValue("k2", isHiddenCpsLite);
            }
            if (isHiddenCpsDesign)
            {
                targetNode.SetAttributeValue("k3", isHiddenCpsDesign);
            }
            // k4 is inverted relative to the other flags: its default is true, so only false is
            // stored.
            if (!isCheckLayers)
            {
                targetNode.SetAttributeValue("k4", isCheckLayers);
            }
            if (isFromDb)
            {
                targetNode.SetAttributeValue("k6", isFromDb);
            }
            if (isConnectionPointsHandledTogether)
            {
                targetNode.SetAttributeValue("k7", isConnectionPointsHandledTogether);
            }
            if (sortIndexForToolWindowsInProject != 0)
            {
                // Cast to int before writing; Load reads it back into the ushort field.
                targetNode.SetAttributeValue("u0", (int)sortIndexForToolWindowsInProject);
            }

            // History entries become n0 children in list order.
            foreach (var item in modificationHistoryLocalized)
            {
                targetNode.Add(item.Save(schema, new YElement("n0")));
            }
            // The thumbnail child n1 is added on every save, whatever its content.
            targetNode.Add(thumbnail.Save(schema, new YElement("n1")));

            var imageData = fabricImageData;
            // Null or empty image data produces no n2 child.
            if (imageData != null && imageData.Length > 0)
            {
                targetNode.Add(new YElement("n2", Convert.ToBase64String(fabricImageData)));
            }
            // The version stamp v is added only if something else was written.
            if (targetNode.HasAttributes || targetNode.HasElements)
            {
                targetNode.SetAttributeValue("v", version);
            }

            // A node with child elements but no attributes is returned as null here.
            return targetNode.HasAttributes ? targetNode : null;
        }

        /// <summary>
        /// Reads the attributes and child elements that Save writes. Returns false only for a
        /// missing version, an unreadable history item or a failed thumbnail load. An unsupported
        /// version is reported but still returns true, with the fields left as they were.
        /// </summary>
        public bool Load(YElement node)
        {
            var version = node.VersionAttribute();
            if (version == -1)
            {
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            }
            // The accepted range is 4 through 12 inclusive; a version-3 node, for example, is
            // logged as VersionUnsupported and skipped entirely, children included.
            if (version < 4 || version > 12)
            {
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                return true;
            }

            // Each attribute goes to LoadAttribute; unknown or version-gated kinds only produce
            // warnings and never stop the load.
            for (var kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.None; kind = node.AttribIteratorXmlKindNext())
            {
                if (!LoadAttribute(node, kind, version))
                {
                    FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                }
            }

            // History is cleared before reading so that a reload replaces entries rather than
            // appending; no Changed event fires for the reload.
            modificationHistoryLocalized.Clear();
            for (var kind = node.ElementIteratorXmlKindFirst(out var child); kind != XmlKind.None; kind = node.ElementIteratorXmlKindNext(child))
            {
                switch (kind)
                {
                    case XmlKind.n0:
                        var item = ModificationHistoryItem.CreateFromXml(child);
                        if (item == null)
                        {
                            // One bad history item aborts the whole load, leaving history partly
                            // filled and the later children unread.
                            return false;
                        }
                        modificationHistoryLocalized.Add(item);
                        break;
                    case XmlKind.n1:
                        if (!thumbnail.Load(child))
                        {
                            return false;
                        }
                        break;
                    case XmlKind.n2 when version >= 6:
                        // n2 is accepted only from version 6; Convert.FromBase64String throws
                        // FormatException on invalid base64 rather than returning false.
                        fabricImageData = Convert.FromBase64String(child.Value);
                        break;
                    default:
                        FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                        break;
                }
            }

            return true;
        }

        #endregion
    }
}
