/*
 * Holds the descriptive metadata of one module arrangement and keeps it in step with undo, change
 * notification and XML storage. The metadata covers name, file path, fabric type, color, a variant
 * time stamp, three visibility flags, a modification history and a thumbnail. Each property setter
 * follows the same order: ignore an equal value, pass the old and new value to the transaction
 * manager, store the value, usually mark the owning arrangement modified, then raise Changed with
 * the property's enum member. Process applies a recorded task by sending its old or new value back
 * through those setters. Save writes only the version-4 attribute layout, while Load accepts node
 * versions 1 to 4 and writes straight into the fields, with no transaction tasks or Changed
 * events.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.CustomMeta;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Infrastructure;
using Phx.Translation;
using YLinq = System.Xml.Linq;

namespace Phx.Components.Data.PatternData.KnittingElements
{
    /// <summary>
    /// The instance passes itself to the transaction manager in AddTransactionTask, and Process
    /// accepts tasks of that same shape (a property enum member plus old and new values) to apply
    /// undo or redo.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "BuiltInTypeReferenceStyle")]
    internal class ModuleArrangementMetaData : CustomMetaDataBase, IModuleArrangementMetaData, IDataContractRef
    {
        /// <summary>
        /// The arrangement this metadata belongs to. It is set once in the constructor, handed out
        /// unchanged through the ModuleArrangement members, and most setters call SetModified on it
        /// after storing a new value.
        /// </summary>
        private readonly ModuleArrangementData moduleArrangement;
        /// <summary>
        /// Thumbnail built for the same arrangement in the constructor. CopyTo, Save and Load
        /// delegate to it rather than handling its content here.
        /// </summary>
        private readonly Thumbnail thumbnail;

        /// <summary>
        /// Stores the Changed subscribers. The event accessors add and remove handlers here, and
        /// FireChangedEvent raises through it.
        /// </summary>
        private readonly WeakEvent changedEvent = new WeakEvent();
        /// <summary>
        /// Modification history entries in the order they were added. The list object is also the
        /// lock taken by ModificationHistory, AddModificationToHistory, ClearHistory and the copy
        /// loop in CopyTo.
        /// </summary>
        private readonly System.Collections.Generic.List<ModificationHistoryItem> modificationHistoryLocalized = new System.Collections.Generic.List<ModificationHistoryItem>();

        /// <summary>
        /// Stored name. The Name getter returns it only when IsFirmware is false.
        /// </summary>
        private string name = String.Empty;
        private string filePath = String.Empty;

        private FabricType fabricType;
        private bool isOutOfDate;
        /// <summary>
        /// Starts as the current time in Windows file-time form, which counts 100-nanosecond ticks
        /// since 1601-01-01 UTC. One second later gives a value 10,000,000 larger.
        /// VariantAsDateTime converts it back.
        /// </summary>
        private long variant = DateTime.Now.ToFileTime();
        private string description = String.Empty;
        /// <summary>
        /// Starts as DataColor.Random. Load replaces it only when a color attribute is read and the
        /// DataColor constructor accepts it.
        /// </summary>
        private DataColor color = DataColor.Random;

        private bool isFirmware;
        private bool isFromDb;
        /// <summary>
        /// Stays 0 unless it is set or loaded. Save omits it when it is 0, and Load sets it to -1
        /// when the attribute cannot be read.
        /// </summary>
        private int validOfVersion;
        /// <summary>
        /// A ushort, so 0 to 65535. 0 is the default and Save does not write it; Load reads it back
        /// only for node versions 2 to 4.
        /// </summary>
        private ushort sortIndexForToolWindowsInProject;

        private bool isHiddenCps;
        private bool isHiddenCpsDesign;
        private bool isHiddenCpsLite;

        /// <summary>
        /// Keeps the arrangement reference and creates the thumbnail for it. Every other field
        /// starts at its initializer, and the history starts empty until UpdateNewHistory, Load or
        /// CopyTo fills it.
        /// </summary>
        public ModuleArrangementMetaData(ModuleArrangementData ma)
        {
            this.moduleArrangement = ma;
            this.thumbnail = new Thumbnail(this.moduleArrangement);
        }

        /// <summary>
        /// Raised once for each effective change, carrying the enum member of the property that
        /// changed. A setter given a value equal to the stored one raises nothing.
        /// AddModificationToHistory also raises it, with ModificationHistory as the member.
        /// </summary>
        public event EventHandler<EventArgs<ModuleArrangementMetaDataProperties>> Changed
        {
            add { this.changedEvent.Add(value); }
            remove { this.changedEvent.Remove(value); }
        }

        /// <summary>
        /// Both explicit interface members return the same arrangement instance that the internal
        /// property exposes.
        /// </summary>
        IModuleArrangementData IModuleArrangementMetaData.ModuleArrangement => this.moduleArrangement;

        [NotNull]
        internal ModuleArrangementData ModuleArrangement => this.moduleArrangement;

        IKnittingElementBaseData IKnittingElementMetaBaseData.KnittingElementBase => this.moduleArrangement;

        /// <summary>
        /// XmlSerializer skips this property, but Save still writes the stored name as attribute t0
        /// for non-firmware items.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string Name
        {
            get
            {
                // For firmware arrangements the text comes from TranslationManager, keyed by the
                // arrangement's Id, and the stored field is not returned at all.
                if (this.IsFirmware)
                {
                    return TranslationManager.GetTextByKDB(this.moduleArrangement.Id);
                }

                return this.name;
            }
            set
            {
                // The setter compares against the stored field, not against what the getter
                // returns. For a firmware item, assigning the translated text therefore still
                // counts as a change when it differs from the stored name.
                if (this.name != value)
                {
                    // Must run before the assignment, because this.name is read here as the old
                    // value recorded for undo.
                    this.AddTransactionTask(this.name, value, ModuleArrangementMetaDataProperties.Name);

                    this.name = value;
                    // The arrangement is marked modified before the Changed event goes out, so
                    // handlers already see it flagged.
                    this.moduleArrangement.SetModified();
                    this.FireChangedEvent(ModuleArrangementMetaDataProperties.Name);
                }
            }
        }

        /// <summary>
        /// Save writes t1 only when the path is non-empty, so an empty path is simply absent from
        /// the stored node.
        /// </summary>
        public string FilePath
        {
            get { return this.filePath; }
            set
            {
                if (this.filePath != value)
                {
                    this.AddTransactionTask(this.filePath, value, ModuleArrangementMetaDataProperties.FilePath);

                    this.filePath = value;
                    this.moduleArrangement.SetModified();
                    this.FireChangedEvent(ModuleArrangementMetaDataProperties.FilePath);
                }
            }
        }

        /// <summary>
        /// Save writes u1 only when the value differs from default(FabricType). Load accepts it
        /// from node version 2 onward and parses it with Enum.TryParse.
        /// </summary>
        public FabricType FabricType
        {
            get { return this.fabricType; }
            set
            {
                if (this.fabricType != value)
                {
                    this.AddTransactionTask(this.fabricType, value, ModuleArrangementMetaDataProperties.FabricType);

                    this.fabricType = value;
                    this.moduleArrangement.SetModified();
                    this.FireChangedEvent(ModuleArrangementMetaDataProperties.FabricType);
                }
            }
        }

        /// <summary>
        /// XmlSerializer skips it and Save never writes it, so it is not kept in the stored node at
        /// all.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsOutOfDate
        {
            get { return this.isOutOfDate; }
            set
            {
                // Recorded for undo and announced through Changed, but unlike most setters it does
                // not call SetModified on the arrangement.
                if (this.isOutOfDate != value)
                {
                    this.AddTransactionTask(this.isOutOfDate, value, ModuleArrangementMetaDataProperties.IsOutOfDate);

                    this.isOutOfDate = value;
                    this.FireChangedEvent(ModuleArrangementMetaDataProperties.IsOutOfDate);
                }
            }
        }

        /// <summary>
        /// Save always writes it as t2. Like IsOutOfDate, a change records a task and raises
        /// Changed without calling SetModified.
        /// </summary>
        public long Variant
        {
            get { return this.variant; }
            set
            {
                if (this.variant != value)
                {
                    this.AddTransactionTask(this.variant, value, ModuleArrangementMetaDataProperties.Variant);

                    this.variant = value;
                    this.FireChangedEvent(ModuleArrangementMetaDataProperties.Variant);
                }
            }
        }

        /// <summary>
        /// Converts back to local time. Example: a variant of 864,000,000,000 is 86,400 seconds of
        /// ticks, so it maps to 1601-01-02 UTC shown in local time.
        /// </summary>
        public DateTime VariantAsDateTime => DateTime.FromFileTime(this.variant);

        /// <summary>
        /// Save always writes it as t6 in the form produced by ToHex. Load rebuilds it through the
        /// DataColor string constructor.
        /// </summary>
        public DataColor Color
        {
            get { return this.color; }
            set
            {
                if (this.color != value)
                {
                    this.AddTransactionTask(this.color, value, ModuleArrangementMetaDataProperties.Color);

                    this.color = value;
                    this.moduleArrangement.SetModified();
                    this.FireChangedEvent(ModuleArrangementMetaDataProperties.Color);
                }
            }
        }

        /// <summary>
        /// Save writes it as u0, cast to int, only when it is nonzero.
        /// </summary>
        public ushort SortIndexForToolWindowsInProject
        {
            get { return this.sortIndexForToolWindowsInProject; }
            set
            {
                if (this.sortIndexForToolWindowsInProject != value)
                {
                    this.AddTransactionTask(this.sortIndexForToolWindowsInProject, value, ModuleArrangementMetaDataProperties.SortIndexForToolWindowsInProject);

                    this.sortIndexForToolWindowsInProject = value;
                    this.moduleArrangement.SetModified();
                    this.FireChangedEvent(ModuleArrangementMetaDataProperties.SortIndexForToolWindowsInProject);
                }
            }
        }

        /// <summary>
        /// Decides whether the Name getter returns the stored name or the translated text. When
        /// true, Save omits t0 and writes t3. The setter records a task and raises Changed but does
        /// not call SetModified.
        /// </summary>
        public bool IsFirmware
        {
            get { return this.isFirmware; }
            set
            {
                if (this.isFirmware != value)
                {
                    this.AddTransactionTask(this.isFirmware, value, ModuleArrangementMetaDataProperties.IsFirmware);

                    this.isFirmware = value;
                    this.FireChangedEvent(ModuleArrangementMetaDataProperties.IsFirmware);
                }
            }
        }

        /// <summary>
        /// Records no transaction task and does not call SetModified; it only stores the value and
        /// raises Changed. Save writes it as u2 only when true.
        /// </summary>
        public bool IsFromDb
        {
            get { return this.isFromDb; }
            set
            {
                if (this.isFromDb != value)
                {
                    this.isFromDb = value;
                    this.FireChangedEvent(ModuleArrangementMetaDataProperties.IsFromDb);
                }
            }
        }

        /// <summary>
        /// XmlSerializer skips it. Save writes t4 only when it is nonzero, and Load turns an
        /// unreadable value into -1.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int ValidOfVersion
        {
            get { return this.validOfVersion; }
            set
            {
                if (this.validOfVersion != value)
                {
                    this.AddTransactionTask(this.validOfVersion, value, ModuleArrangementMetaDataProperties.ValidOfVersion);

                    this.validOfVersion = value;
                    this.moduleArrangement.SetModified();
                    this.FireChangedEvent(ModuleArrangementMetaDataProperties.ValidOfVersion);
                }
            }
        }

        /// <summary>
        /// Save writes it as t7 only when true. A missing attribute therefore leaves the field at
        /// whatever value it held before Load.
        /// </summary>
        public bool IsHiddenCps
        {
            get { return this.isHiddenCps; }
            set
            {
                if (this.isHiddenCps != value)
                {
                    this.AddTransactionTask(this.isHiddenCps, value, ModuleArrangementMetaDataProperties.IsHiddenCps);

                    this.isHiddenCps = value;
                    this.moduleArrangement.SetModified();
                    this.FireChangedEvent(ModuleArrangementMetaDataProperties.IsHiddenCps);
                }
            }
        }

        /// <summary>
        /// Save writes it as t9 only when true. Note that t9 belongs to this flag and t8 to the
        /// Lite flag.
        /// </summary>
        public bool IsHiddenCpsDesign
        {
            get { return this.isHiddenCpsDesign; }
            set
            {
                if (this.isHiddenCpsDesign != value)
                {
                    this.AddTransactionTask(this.isHiddenCpsDesign, value, ModuleArrangementMetaDataProperties.IsHiddenCpsDesign);

                    this.isHiddenCpsDesign = value;
                    this.moduleArrangement.SetModified();
                    this.FireChangedEvent(ModuleArrangementMetaDataProperties.IsHiddenCpsDesign);
                }
            }
        }

        /// <summary>
        /// Save writes it as t8 only when true. Load reads it back only for version-4 nodes;
        /// versions 1 to 3 skip the attribute without a warning.
        /// </summary>
        public bool IsHiddenCpsLite
        {
            get { return this.isHiddenCpsLite; }
            set
            {
                if (this.isHiddenCpsLite != value)
                {
                    this.AddTransactionTask(this.isHiddenCpsLite, value, ModuleArrangementMetaDataProperties.IsHiddenCpsLite);

                    this.isHiddenCpsLite = value;
                    this.moduleArrangement.SetModified();
                    this.FireChangedEvent(ModuleArrangementMetaDataProperties.IsHiddenCpsLite);
                }
            }
        }

        /// <summary>
        /// Both Thumbnail members return the single instance created in the constructor.
        /// </summary>
        IThumbnail IKnittingElementMetaBaseData.Thumbnail => this.thumbnail;

        public Thumbnail Thumbnail => this.thumbnail;

        /// <summary>
        /// Builds a new array under the lock, casting each entry to the interface. Callers can
        /// enumerate that snapshot while the list keeps changing, and later changes do not show up
        /// in it.
        /// </summary>
        [ThreadSafe]
        public IModificationHistoryItem[] ModificationHistory
        {
            get
            {
                lock (this.modificationHistoryLocalized)
                {
                    return this.modificationHistoryLocalized.Cast<IModificationHistoryItem>().ToArray();
                }
            }
        }

        /// <summary>
        /// Resets the history to a single Created entry. ClearHistory raises no event, so only the
        /// add raises Changed, once, with ModificationHistory.
        /// </summary>
        public void UpdateNewHistory()
        {
            this.ClearHistory();
            this.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Created));
        }

        /// <summary>
        /// Appends under the lock and raises Changed while still holding it. A handler on the same
        /// thread can still read ModificationHistory, because a C# lock can be re-entered by the
        /// thread that holds it.
        /// </summary>
        [ThreadSafe]
        internal void AddModificationToHistory(ModificationHistoryItem item)
        {
            lock (this.modificationHistoryLocalized)
            {
                this.modificationHistoryLocalized.Add(item);
                this.FireChangedEvent(ModuleArrangementMetaDataProperties.ModificationHistory);
            }
        }

        /// <summary>
        /// Empties the list under the lock, with no Changed event and no transaction task.
        /// </summary>
        public void ClearHistory()
        {
            lock (this.modificationHistoryLocalized)
            {
                this.modificationHistoryLocalized.Clear();
            }
        }

        /// <summary>
        /// Save writes it as t5 only when it is non-empty.
        /// </summary>
        public string Description
        {
            get { return this.description; }
            set
            {
                if (this.description != value)
                {
                    this.AddTransactionTask(this.description, value, ModuleArrangementMetaDataProperties.Description);

                    this.description = value;
                    this.moduleArrangement.SetModified();
                    this.FireChangedEvent(ModuleArrangementMetaDataProperties.Description);
                }
            }
        }

        /// <summary>
        /// The target is cast to the concrete class. A target that implements the interface through
        /// another class therefore throws InvalidCastException.
        /// </summary>
        void IModuleArrangementMetaData.CopyTo(IModuleArrangementMetaData target)
        {
            this.CopyTo((ModuleArrangementMetaData)target);
        }

        /// <summary>
        /// Copies every value through the target's public setters. For each value that differs, the
        /// target records a transaction task, may mark its own arrangement modified, and raises
        /// Changed. The thumbnail is copied first and the history last; the history replacement
        /// raises no event on the target.
        /// </summary>
        internal void CopyTo([NotNull] ModuleArrangementMetaData target)
        {
            // The thumbnail copy is delegated with its second argument set to false.
            this.thumbnail.CopyTo(target.Thumbnail, false);
            // Reads the stored field rather than the Name getter, so a firmware source passes on
            // its raw stored name and not the translated text.
            target.Name = this.name;
            target.FilePath = this.filePath;
            target.FabricType = this.fabricType;
            // Description is first set to empty here and then assigned again further down, so the
            // value left on the target is this.description.
            target.Description = String.Empty;
            target.IsOutOfDate = this.isOutOfDate;
            target.Variant = this.variant;
            target.Color = this.color;
            target.IsFirmware = this.isFirmware;
            target.IsFromDb = this.isFromDb;
            target.ValidOfVersion = this.validOfVersion;
            target.IsHiddenCps = this.isHiddenCps;
            target.IsHiddenCpsDesign = this.isHiddenCpsDesign;
            target.IsHiddenCpsLite = this.isHiddenCpsLite;

            target.Description = this.description;
            target.SortIndexForToolWindowsInProject = this.sortIndexForToolWindowsInProject;

            // Only the source list is locked. The target's history is cleared and refilled with
            // the result of CreateClone for each entry, not with the source items themselves,
            // keeping the source order.
            lock (this.modificationHistoryLocalized)
            {
                target.modificationHistoryLocalized.Clear();
                foreach (ModificationHistoryItem mhi in this.modificationHistoryLocalized)
                {
                    target.modificationHistoryLocalized.Add(mhi.CreateClone());
                }
            }
        }

        /// <summary>
        /// Wraps the property member in EventArgs and raises the event with this instance as
        /// sender.
        /// </summary>
        private void FireChangedEvent(ModuleArrangementMetaDataProperties property)
        {
            this.changedEvent.FireEvent(this, new EventArgs<ModuleArrangementMetaDataProperties>(property));
        }

        /// <summary>
        /// Undo applies the task's OldValue, and any other ProcessType applies NewValue. Example:
        /// after Name changed from "A" to "B", an undo task sets Name back to "A" and a redo sets
        /// "B" again.
        /// </summary>
        public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // A task whose Property is not a ModuleArrangementMetaDataProperties value is ignored
            // without error.
            if (!(dataTaskRef.Property is ModuleArrangementMetaDataProperties property))
            {
                return;
            }

            switch (property)
            {
                case ModuleArrangementMetaDataProperties.Name:
                    // Each cast must match the type argument the setter gave AddTransactionTask;
                    // Name was recorded with string, so the task is read as IDataTaskRef<string>.
                    // Because the value goes through the setter, Changed fires again, and a task
                    // is recorded again if a transaction is open.
                    this.Name = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                    return;

                case ModuleArrangementMetaDataProperties.FilePath:
                    this.FilePath = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                    return;

                case ModuleArrangementMetaDataProperties.FabricType:
                    // FabricType tasks were recorded with the enum type itself, so they are read
                    // back as IDataTaskRef<FabricType>.
                    this.FabricType = processType == ProcessType.Undo ? ((IDataTaskRef<FabricType>)dataTaskRef).OldValue : ((IDataTaskRef<FabricType>)dataTaskRef).NewValue;
                    return;

                case ModuleArrangementMetaDataProperties.Description:
                    this.Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                    return;

                case ModuleArrangementMetaDataProperties.IsOutOfDate:
                    // The boolean properties were all recorded with bool, so they share the
                    // IDataTaskRef<bool> cast.
                    this.IsOutOfDate = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    return;

                case ModuleArrangementMetaDataProperties.Variant:
                    this.Variant = processType == ProcessType.Undo ? ((IDataTaskRef<long>)dataTaskRef).OldValue : ((IDataTaskRef<long>)dataTaskRef).NewValue;
                    return;

                case ModuleArrangementMetaDataProperties.Color:
                    this.Color = processType == ProcessType.Undo ? ((IDataTaskRef<DataColor>)dataTaskRef).OldValue : ((IDataTaskRef<DataColor>)dataTaskRef).NewValue;
                    return;

                case ModuleArrangementMetaDataProperties.IsFirmware:
                    this.IsFirmware = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    return;

                // IsFromDb's own setter never records a task, but a task carrying this member is
                // still applied if one arrives.
                case ModuleArrangementMetaDataProperties.IsFromDb:
                    this.IsFromDb = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    return;

                case ModuleArrangementMetaDataProperties.IsHiddenCps:
                    this.IsHiddenCps = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    return;

                case ModuleArrangementMetaDataProperties.IsHiddenCpsDesign:
                    this.isHiddenCpsDesign = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    return;

                case ModuleArrangementMetaDataProperties.IsHiddenCpsLite:
                    this.isHiddenCpsLite = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    return;

                case ModuleArrangementMetaDataProperties.ValidOfVersion:
                    // ValidOfVersion was recorded as int, and SortIndexForToolWindowsInProject
                    // below as ushort; a mismatched type argument would make the cast throw.
                    this.ValidOfVersion = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                    return;

                case ModuleArrangementMetaDataProperties.SortIndexForToolWindowsInProject:
                    this.SortIndexForToolWindowsInProject = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                    return;

                // Any member without a case lands here, such as ModificationHistory, which no
                // setter records.
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Does nothing when TransactionManagerAccess.Instance is null. Otherwise it hands over
        /// this instance together with the old value, new value and property member.
        /// </summary>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        /// <summary>
        /// Looks up the schema id for dataset320. -1 means nothing is written, 4 writes the current
        /// attribute layout, and any other id throws VersionNotFoundException naming the type and
        /// the id.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            int schemaId = schema[StorageDataIdentifier.dataset320];
            switch (schemaId)
            {
                // Leaves targetNode untouched and returns null.
                case -1:
                    return null;

                case 4:
                    // A firmware item's name is not stored, since its getter takes the text from
                    // the translation instead.
                    if (!this.IsFirmware)
                    {
                        targetNode.SetAttributeValue("t0", this.name);
                    }

                    if (!String.IsNullOrEmpty(this.filePath))
                    {
                        targetNode.SetAttributeValue("t1", this.filePath);
                    }

                    // The variant is written unconditionally, so a version-4 node always has at
                    // least this attribute.
                    targetNode.SetAttributeValue("t2", this.variant);

                    if (this.isFirmware)
                    {
                        targetNode.SetAttributeValue("t3", this.isFirmware);
                    }

                    if (this.validOfVersion != 0)
                    {
                        targetNode.SetAttributeValue("t4", this.validOfVersion);
                    }

                    if (!String.IsNullOrEmpty(this.description))
                    {
                        targetNode.SetAttributeValue("t5", this.description);
                    }

                    // Color is written unconditionally, in the form produced by ToHex.
                    targetNode.SetAttributeValue("t6", this.color.ToHex());

                    if (this.isHiddenCps)
                    {
                        targetNode.SetAttributeValue("t7", this.isHiddenCps);
                    }

                    if (this.isHiddenCpsLite)
                    {
                        targetNode.SetAttributeValue("t8", this.isHiddenCpsLite);
                    }

                    if (this.isHiddenCpsDesign)
                    {
                        targetNode.SetAttributeValue("t9", this.isHiddenCpsDesign);
                    }

                    // Zero is omitted; any other value is stored after a cast to int.
                    if (this.sortIndexForToolWindowsInProject != default(ushort))
                    {
                        targetNode.SetAttributeValue("u0", (int)this.sortIndexForToolWindowsInProject);
                    }
                    // Only a non-default fabric type is stored. Load reads it back by name or
                    // number with Enum.TryParse.
                    if (this.fabricType != default(FabricType))
                    {
                        targetNode.SetAttributeValue("u1", this.fabricType);
                    }
                    if (this.isFromDb)
                    {
                        targetNode.SetAttributeValue("u2", this.isFromDb);
                    }

                    // Each history item saves itself into a new n0 child element, in list order.
                    foreach (ModificationHistoryItem mhi in this.modificationHistoryLocalized)
                    {
                        targetNode.Add(mhi.Save(schema, new YElement("n0")));
                    }

                    // The thumbnail gets its own n1 child, added whatever its content.
                    targetNode.Add(this.thumbnail.Save(schema, new YElement("n1")));

                    // Stamps the node with v = 4 when it has any content. Since t2 is always set
                    // in this branch, the stamp is always written here.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", schemaId);
                    }
                    break;

                default:
                    throw new System.Data.VersionNotFoundException(GetType().FullName + ": " + schemaId);
            }

            // Reached only from case 4, where t2 has already been set, so targetNode is returned.
            if (!targetNode.HasAttributes)
            {
                return null;
            }

            return targetNode;
        }

        /// <summary>
        /// Reads a node written in any of versions 1 to 4. Each version has its own attribute
        /// switch, and each switch writes only the fields it knows; attributes that are absent
        /// leave their fields at the values they had before the call. No setter runs, so no
        /// transaction task, Changed event or SetModified call results.
        /// </summary>
        public bool Load(YElement node)
        {
            switch (node.VersionAttribute())
            {
                // -1 from VersionAttribute means the node is not one this class can read. A
                // WrongNode error is reported and Load returns false before touching any field.
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;

                // Version 1 knows the oldest attribute set: no sort index, fabric type or isFromDb
                // cases. Those attributes fall to the default case and produce ValueIgnored
                // warnings.
                case 1:
                    {
                        // Walks the node's attributes through the iterator; each step yields the
                        // attribute's kind, and XmlKind.None ends the walk.
                        for (YLinq.XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != YLinq.XmlKind.None; xmlKind = node.AttribIteratorXmlKindNext())
                        {
                            switch (xmlKind)
                            {
                                case YLinq.XmlKind.Version:
                                    // The version attribute was already consumed by the outer
                                    // switch.
                                    continue;
                                case YLinq.XmlKind.isHiddenCpsLite:
                                    // In versions 1 to 3 the Lite flag is skipped without a
                                    // warning, so the field keeps its current value.
                                    continue;
                                case YLinq.XmlKind.name:
                                    // The out argument writes the field directly, so even when the
                                    // read fails the field holds whatever the call assigned. The
                                    // only effect of the failure is an InvalidValue error in the
                                    // report.
                                    if (!node.AttribIteratorValue(out this.name))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.filePath:
                                    if (!node.AttribIteratorValue(out this.filePath))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.variant:
                                    if (!node.AttribIteratorValue(out this.variant))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.isFirmware:
                                    if (!node.AttribIteratorValue(out this.isFirmware))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.validOfVersion:
                                    if (!node.AttribIteratorValue(out this.validOfVersion))
                                    {
                                        // An unreadable version value becomes -1 rather than
                                        // whatever the failed read assigned.
                                        this.validOfVersion = -1;
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.description:
                                    if (!node.AttribIteratorValue(out this.description))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.color:
                                    // Color is read into a local string first, because it still
                                    // has to pass through the DataColor constructor.
                                    string color;
                                    if (!node.AttribIteratorValue(out color))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                        break;
                                    }
                                    try
                                    {
                                        // The constructor may throw on a string it cannot parse.
                                        // The exception is caught and reported as InvalidValue,
                                        // and this.color keeps its previous value.
                                        this.color = new DataColor(color);
                                    }
                                    catch (Exception)
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.isHiddenCps:
                                    if (!node.AttribIteratorValue(out this.isHiddenCps))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.isHiddenCpsDesign:
                                    if (!node.AttribIteratorValue(out this.isHiddenCpsDesign))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                default:
                                    // Unknown attribute kinds are reported as ValueIgnored
                                    // warnings and loading continues with the next attribute.
                                    FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }

                        // The history is emptied before the child elements are read, so entries
                        // from creation or an earlier load are not mixed with the stored ones.
                        this.modificationHistoryLocalized.Clear();

                        // Walks the child elements; each step yields the child's kind and the
                        // child node itself.
                        for (YLinq.XmlKind xmlKind = node.ElementIteratorXmlKindFirst(out YElement childNode); xmlKind != YLinq.XmlKind.None; xmlKind = node.ElementIteratorXmlKindNext(childNode))
                        {
                            switch (xmlKind)
                            {
                                case YLinq.XmlKind.ModificationHistoryItem:
                                    ModificationHistoryItem mhi = ModificationHistoryItem.CreateFromXml(childNode);
                                    if (mhi == null)
                                    {
                                        // A history child that cannot be parsed aborts Load with
                                        // false. Attributes already read and history entries
                                        // already added stay in place.
                                        return false;
                                    }
                                    this.modificationHistoryLocalized.Add(mhi);
                                    break;
                                case YLinq.XmlKind.Thumbnail:
                                    // The thumbnail reads its own child node, and a failure there
                                    // also aborts Load with false.
                                    if (!this.thumbnail.Load(childNode))
                                    {
                                        return false;
                                    }
                                    break;
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }
                    }
                    break;

                // Version 2 matches version 1 but also reads the sort index and fabric type.
                case 2:
                    {
                        for (YLinq.XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != YLinq.XmlKind.None; xmlKind = node.AttribIteratorXmlKindNext())
                        {
                            switch (xmlKind)
                            {
                                case YLinq.XmlKind.Version:
                                    continue;
                                case YLinq.XmlKind.isHiddenCpsLite:
                                    continue;
                                case YLinq.XmlKind.name:
                                    if (!node.AttribIteratorValue(out this.name))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.filePath:
                                    if (!node.AttribIteratorValue(out this.filePath))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.variant:
                                    if (!node.AttribIteratorValue(out this.variant))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.isFirmware:
                                    if (!node.AttribIteratorValue(out this.isFirmware))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.validOfVersion:
                                    if (!node.AttribIteratorValue(out this.validOfVersion))
                                    {
                                        this.validOfVersion = -1;
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.description:
                                    if (!node.AttribIteratorValue(out this.description))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.color:
                                    string color;
                                    if (!node.AttribIteratorValue(out color))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                        break;
                                    }
                                    try
                                    {
                                        this.color = new DataColor(color);
                                    }
                                    catch (Exception)
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.isHiddenCps:
                                    if (!node.AttribIteratorValue(out this.isHiddenCps))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.isHiddenCpsDesign:
                                    if (!node.AttribIteratorValue(out this.isHiddenCpsDesign))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.sortIndexForToolWindowsInProject:
                                    if (!node.AttribIteratorValue(out this.sortIndexForToolWindowsInProject))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.fabricType:
                                    string fabricType;
                                    // The && stops early when the string cannot be read, leaving
                                    // fabricType untouched. Enum.TryParse writes
                                    // default(FabricType) when it fails. Example: a value "Foo"
                                    // that names no member resets fabricType to the default and
                                    // logs an InvalidValue error.
                                    if (!(node.AttribIteratorValue(out fabricType) && Enum.TryParse(fabricType, out this.fabricType)))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }

                        this.modificationHistoryLocalized.Clear();

                        for (YLinq.XmlKind xmlKind = node.ElementIteratorXmlKindFirst(out YElement childNode); xmlKind != YLinq.XmlKind.None; xmlKind = node.ElementIteratorXmlKindNext(childNode))
                        {
                            switch (xmlKind)
                            {
                                case YLinq.XmlKind.ModificationHistoryItem:
                                    ModificationHistoryItem mhi = ModificationHistoryItem.CreateFromXml(childNode);
                                    if (mhi == null)
                                    {
                                        return false;
                                    }
                                    this.modificationHistoryLocalized.Add(mhi);
                                    break;
                                case YLinq.XmlKind.Thumbnail:
                                    if (!this.thumbnail.Load(childNode))
                                    {
                                        return false;
                                    }
                                    break;
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }
                    }
                    break;

                // Version 3 matches version 2 and also reads isFromDb; the Lite flag is still
                // skipped.
                case 3:
                    {
                        for (YLinq.XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != YLinq.XmlKind.None; xmlKind = node.AttribIteratorXmlKindNext())
                        {
                            switch (xmlKind)
                            {
                                case YLinq.XmlKind.Version:
                                    continue;
                                case YLinq.XmlKind.isHiddenCpsLite:
                                    continue;
                                case YLinq.XmlKind.name:
                                    if (!node.AttribIteratorValue(out this.name))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.filePath:
                                    if (!node.AttribIteratorValue(out this.filePath))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.variant:
                                    if (!node.AttribIteratorValue(out this.variant))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.isFirmware:
                                    if (!node.AttribIteratorValue(out this.isFirmware))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.validOfVersion:
                                    if (!node.AttribIteratorValue(out this.validOfVersion))
                                    {
                                        this.validOfVersion = -1;
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.description:
                                    if (!node.AttribIteratorValue(out this.description))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.color:
                                    string color;
                                    if (!node.AttribIteratorValue(out color))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                        break;
                                    }
                                    try
                                    {
                                        this.color = new DataColor(color);
                                    }
                                    catch (Exception)
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.isHiddenCps:
                                    if (!node.AttribIteratorValue(out this.isHiddenCps))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.isHiddenCpsDesign:
                                    if (!node.AttribIteratorValue(out this.isHiddenCpsDesign))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.sortIndexForToolWindowsInProject:
                                    if (!node.AttribIteratorValue(out this.sortIndexForToolWindowsInProject))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.fabricType:
                                    string fabricType;
                                    if (!(node.AttribIteratorValue(out fabricType) && Enum.TryParse(fabricType, out this.fabricType)))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.isFromDb:
                                    if (!node.AttribIteratorValue(out this.isFromDb))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }

                        this.modificationHistoryLocalized.Clear();

                        for (YLinq.XmlKind xmlKind = node.ElementIteratorXmlKindFirst(out YElement childNode); xmlKind != YLinq.XmlKind.None; xmlKind = node.ElementIteratorXmlKindNext(childNode))
                        {
                            switch (xmlKind)
                            {
                                case YLinq.XmlKind.ModificationHistoryItem:
                                    ModificationHistoryItem mhi = ModificationHistoryItem.CreateFromXml(childNode);
                                    if (mhi == null)
                                    {
                                        return false;
                                    }
                                    this.modificationHistoryLocalized.Add(mhi);
                                    break;
                                case YLinq.XmlKind.Thumbnail:
                                    if (!this.thumbnail.Load(childNode))
                                    {
                                        return false;
                                    }
                                    break;
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }
                    }
                    break;

                // Version 4 is the only layout Save writes, and the only one that reads
                // isHiddenCpsLite.
                case 4:
                    {
                        for (YLinq.XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != YLinq.XmlKind.None; xmlKind = node.AttribIteratorXmlKindNext())
                        {
                            switch (xmlKind)
                            {
                                case YLinq.XmlKind.Version:
                                    continue;
                                case YLinq.XmlKind.name:
                                    if (!node.AttribIteratorValue(out this.name))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.filePath:
                                    if (!node.AttribIteratorValue(out this.filePath))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.variant:
                                    if (!node.AttribIteratorValue(out this.variant))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.isFirmware:
                                    if (!node.AttribIteratorValue(out this.isFirmware))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.validOfVersion:
                                    if (!node.AttribIteratorValue(out this.validOfVersion))
                                    {
                                        this.validOfVersion = -1;
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.description:
                                    if (!node.AttribIteratorValue(out this.description))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.color:
                                    string color;
                                    if (!node.AttribIteratorValue(out color))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                        break;
                                    }
                                    try
                                    {
                                        this.color = new DataColor(color);
                                    }
                                    catch (Exception)
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.isHiddenCps:
                                    if (!node.AttribIteratorValue(out this.isHiddenCps))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.isHiddenCpsLite:
                                    // Unlike versions 1 to 3, the Lite flag is read here, with
                                    // failures reported the same way as the other flags.
                                    if (!node.AttribIteratorValue(out this.isHiddenCpsLite))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.isHiddenCpsDesign:
                                    if (!node.AttribIteratorValue(out this.isHiddenCpsDesign))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.sortIndexForToolWindowsInProject:
                                    if (!node.AttribIteratorValue(out this.sortIndexForToolWindowsInProject))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.fabricType:
                                    string fabricType;
                                    if (!(node.AttribIteratorValue(out fabricType) && Enum.TryParse(fabricType, out this.fabricType)))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case YLinq.XmlKind.isFromDb:
                                    if (!node.AttribIteratorValue(out this.isFromDb))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }

                        // The history is again replaced by the stored children, and the thumbnail
                        // is loaded from its own element.
                        this.modificationHistoryLocalized.Clear();

                        for (YLinq.XmlKind xmlKind = node.ElementIteratorXmlKindFirst(out YElement childNode); xmlKind != YLinq.XmlKind.None; xmlKind = node.ElementIteratorXmlKindNext(childNode))
                        {
                            switch (xmlKind)
                            {
                                case YLinq.XmlKind.ModificationHistoryItem:
                                    ModificationHistoryItem mhi = ModificationHistoryItem.CreateFromXml(childNode);
                                    if (mhi == null)
                                    {
                                        return false;
                                    }
                                    this.modificationHistoryLocalized.Add(mhi);
                                    break;
                                case YLinq.XmlKind.Thumbnail:
                                    if (!this.thumbnail.Load(childNode))
                                    {
                                        return false;
                                    }
                                    break;
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }
                    }
                    break;

                // An unknown version number only adds a VersionUnsupported error to the report,
                // and every field stays as it was.
                default:
                    FileReportWriter.AddError(node.Name.LocalName, nameof(node.VersionAttribute), FileReport.ErrorType.VersionUnsupported);
                    break;
            }
            // Reached after a version 1 to 4 node has been read completely, and also after an
            // unsupported version has been reported.
            return true;
        }

        /// <summary>
        /// Shrinks the history to at most two entries: one Created entry and, if any existed, one
        /// Changed entry, both rebuilt with a fixed first argument and Version.ReleaseLine.
        /// Example: [Created t1, Changed t2, Changed t3] becomes [Created t1, Changed t3], with
        /// variant set to t3 as a file time. No Changed event is raised and no transaction task is
        /// recorded.
        /// </summary>
        public void PatchModificationHistoryForDB()
        {
            // Takes the first Created entry and the last Changed entry before the list is cleared,
            // since only their timestamps survive.
            ModificationHistoryItem created = this.modificationHistoryLocalized.FirstOrDefault(m => m.Modification == ModificationHistoryClassification.Created);
            ModificationHistoryItem lastModified = this.modificationHistoryLocalized
                .LastOrDefault(m => m.Modification == ModificationHistoryClassification.Changed);

            this.modificationHistoryLocalized.Clear();

            // With no Created entry in the old list, the current time is used as the creation
            // timestamp.
            ModificationHistoryItem mhiCreated = new ModificationHistoryItem("DALRANIX", created?.Timestamp ?? DateTime.Now, Version.ReleaseLine, ModificationHistoryClassification.Created);
            this.modificationHistoryLocalized.Add(mhiCreated);
            // The variant follows the creation time first; a Changed entry below overrides it with
            // the later timestamp.
            this.variant = mhiCreated.Timestamp.ToFileTime();
            if (lastModified != null)
            {
                ModificationHistoryItem mhiChanged = new ModificationHistoryItem("DALRANIX", lastModified.Timestamp, Version.ReleaseLine, ModificationHistoryClassification.Changed);
                this.modificationHistoryLocalized.Add(mhiChanged);
                this.variant = mhiChanged.Timestamp.ToFileTime();
            }
        }

        /// <summary>
        /// Replaces the whole history with a single Imported entry. The add raises Changed once
        /// with ModificationHistory, and the variant is left unchanged.
        /// </summary>
        public void PatchModificationHistoryForDBImportFromM1Plus()
        {
            this.modificationHistoryLocalized.Clear();

            this.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Imported));
        }
    }
}
