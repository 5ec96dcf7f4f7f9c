using Phx.Components.PatternEngine.Checking;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;

namespace Phx.Components.Data.PatternData.KnittingElements
{
    /// <summary>
    /// Holds the knitting modules of one pattern project, keyed by their unflagged key. It adds,
    /// replaces and removes them with undo records and change events, hands out free keys, and
    /// keeps a key-to-type cache. It also saves and loads the module list, including the older list
    /// format that also held colour and module arrangements.
    /// </summary>
    [DebuggerDisplay("ModuleCollection: {hosts.Count} Module")]
    [SuppressMessage("ReSharper", "UseStringInterpolation")]
    internal class ModuleCollection : IModuleCollection
    {
        #region members

        /// <summary>
        /// Owning project. It supplies the project kind, which switches most rules here, and the
        /// used-information tree, the backup collection and the other key collections.
        /// </summary>
        private readonly PatternProjectData patternProject;

        /// <summary>
        /// Subscribers are kept through WeakEvent, so listening to CollectionChanged is not meant
        /// to keep a listener alive.
        /// </summary>
        private readonly Phx.Components.Infrastructure.WeakEvent collectionChangedEvent = new Phx.Components.Infrastructure.WeakEvent();

        /// <summary>
        /// One host per unflagged key. Every access except Save and Load takes a lock on this
        /// dictionary.
        /// </summary>
        private readonly Dictionary<Key16, ModuleRegionHost> hosts = new Dictionary<Key16, ModuleRegionHost>();

        /// <summary>
        /// Filled only by AddReference. Sources are grouped under the unflagged key, so flagged
        /// variants of one key share a list.
        /// </summary>
        private readonly Dictionary<Key16, List<IDataContract>> references = new Dictionary<Key16, List<IDataContract>>();

        /// <summary>
        /// Module type per raw ushort of the unflagged key. Only SetModuleTypeInCache takes the
        /// lock; the reads and RemoveModuleTypeFromCache do not.
        /// </summary>
        private readonly Dictionary<ushort, ModuleTypes> cache = new Dictionary<ushort, ModuleTypes>();

        /// <summary>
        /// Unflagged keys of modules whose check failed during Load although they had a stored
        /// valid version. A key leaves the set when its module is replaced.
        /// </summary>
        internal HashSet<Key16> KeKeysInvalidAfterLoad { get; } = new HashSet<Key16>();

        #endregion

        #region constructors

        public ModuleCollection([NotNull] PatternProjectData patternProject)
        {
            this.patternProject = patternProject;
        }

        #endregion

        #region IModuleCollection implementation

        public event EventHandler<EventArgs<ModuleCollectionChangeType, IModuleRegionHost>> CollectionChanged
        {
            add { this.collectionChangedEvent.Add(value); }
            remove { this.collectionChangedEvent.Remove(value); }
        }

        IPatternProjectData IModuleCollection.PatternProject
        {
            get { return this.patternProject; }
        }

        [NotNull]
        internal PatternProjectData PatternProject
        {
            get { return this.patternProject; }
        }

        /// <summary>
        /// True while at least one loaded module failed its check and has not been replaced since.
        /// </summary>
        public bool IsAnyModuleInvalidAfterLoad
        {
            get { return this.KeKeysInvalidAfterLoad.Count > 0; }
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while the collection
        /// changes.
        /// </summary>
        IReadOnlyList<IModuleRegionHost> IModuleCollection.ModuleRegionHosts
        {
            get
            {
                lock (this.hosts)
                {
                    return new List<IModuleRegionHost>(this.hosts.Values);
                }
            }
        }

        /// <summary>
        /// Snapshot array. Later adds or removes do not change an array already handed out.
        /// </summary>
        [NotNull]
        internal ModuleRegionHost[] ModuleRegionHosts
        {
            get
            {
                lock (this.hosts)
                {
                    return this.hosts.Values.ToArray();
                }
            }
        }

        /// <summary>
        /// Snapshot of the unflagged keys. GetNextFreeKey uses it to avoid handing out a taken key.
        /// </summary>
        public Key16[] ModuleKeys
        {
            get
            {
                lock (this.hosts)
                {
                    return this.hosts.Keys.ToArray();
                }
            }
        }

        /// <summary>
        /// Creates a detached module with a fresh Id. It has no key and is not stored until
        /// AddModule succeeds.
        /// </summary>
        IModuleData IModuleCollection.CreateModule(ModuleTypes type)
        {
            return new ModuleData(this.patternProject) { Id = Guid.NewGuid(), ModuleType = type };
        }

        [CanBeNull]
        internal ModuleData CreateModule(ModuleTypes type)
        {
            return new ModuleData(this.patternProject) { Id = Guid.NewGuid(), ModuleType = type }; ;
        }

        /// <summary>
        /// Only a module that has no key yet and comes from a Dalranix project is moved to this
        /// project. Any other module is left as it is.
        /// </summary>
        public void AttachModule(IModuleData module)
        {
            if (module.Key.Key == 0 && false /* module.PatternProject.ProjectKind == PatternProjectKind.Dalranix: other version, no such kind here */)
            {
                ((ModuleData)module).PatternProject = this.patternProject;
            }
        }

        /// <summary>
        /// The cast means only ModuleData instances can be added through the interface. Any other
        /// IModuleData implementation throws InvalidCastException here.
        /// </summary>
        bool IModuleCollection.AddModule(IModuleData module)
        {
            return this.AddModule((ModuleData)module);
        }

        /// <summary>
        /// Stores a module under its unflagged key. Returns false, with nothing changed, when the
        /// module belongs to another collection, the limit is reached or the key is already taken.
        /// </summary>
        internal bool AddModule([NotNull] ModuleData module)
        {
            // A module created for another collection is refused, because its project links would
            // point elsewhere.
            if (!ReferenceEquals(module.Collection, this))
            {
                return false;
            }

            // Key 0 means "no key yet". Outside Dalranix projects a free key is taken here, before
            // the lock. Dalranix modules keep key 0.
            if (module.Key.Key == 0 && true /* this.patternProject.ProjectKind != PatternProjectKind.Dalranix: other version, no such kind here */)
            {
                module.Key = this.GetNextFreeKey();
            }

            ModuleRegionHost host = new ModuleRegionHost { Module = module };
            lock (this.hosts)
            {
                // Hard limit of 8192 modules. Reaching it is reported only through the false
                // result.
                if (this.hosts.Count >= 8192)
                {
                    return false;
                }

                // Keys differing only in their flags map to the same entry, so adding a second
                // flagged variant of a key fails.
                if (this.hosts.ContainsKey(module.Key.UnFlaggedKey))
                {
                    return false;
                }

                this.hosts[module.Key.UnFlaggedKey] = host;
            }

            // No undo record is made while loading or cloning, or for Dalranix projects. The
            // record holds a PhxClone of the module rather than the stored instance.
            if (!IoStatus.IsLoadingOrCloningActive && true /* this.patternProject.ProjectKind != PatternProjectKind.Dalranix: other version, no such kind here */)
            {
                this.AddTransactionTask<ModuleData>(null, (ModuleData)module.PhxClone(), ModuleCollectionChangeType.Added);
            }

            // Only a thumbnail that the user did not define is marked for regeneration.
            if (!host.Module.MetaData.Thumbnail.IsUserDefined && true /* this.patternProject.ProjectKind != PatternProjectKind.Dalranix: other version, no such kind here */)
            {
                host.Module.MetaData.Thumbnail.SetDirty();
            }

            // The cache and the used information are updated before the event fires, so handlers
            // can already query GetModuleType and the used state.
            this.SetModuleTypeInCache(module.Key, module.ModuleType);
            host.Module.StateData.UpdateUsedInformation();
            this.patternProject.UsedInformation.AddChild(host.Module.UsedInformation);
            this.patternProject.SetModified();
            this.FireCollectionChangedEvent(ModuleCollectionChangeType.Added, host);
            // Change tracking is reset after the event, so handlers still see the pending changes.
            host.Module.StateData?.ResetChanges();
            // The handler is empty. The subscription is still made for every added module.
            host.Module.MetaData.Changed += this.OnKnittingElementMetaDataChanged;

            return true;
        }

        private void OnKnittingElementMetaDataChanged(object sender, EventArgs<ModuleMetaDataProperties> e)
        {
        }

        /// <summary>
        /// Same cast rule as AddModule. isUpdate true marks an undo/redo replay.
        /// </summary>
        bool IModuleCollection.ReplaceModule(IModuleData module, bool isUpdate)
        {
            return this.ReplaceKnittingElement((ModuleData)module, isUpdate);
        }

        /// <summary>
        /// Copies the content of a module into the stored module with the same unflagged key. The
        /// stored instance stays the one held by the host and by every earlier reference. Returns
        /// false for key 0, for a foreign collection, for an unknown key, or when the module passed
        /// in is the stored instance itself.
        /// </summary>
        internal bool ReplaceKnittingElement([NotNull] ModuleData module, bool isUpdate)
        {
            if (module.Key.Key == 0)
            {
                return false;
            }

            if (!ReferenceEquals(module.Collection, this))
            {
                return false;
            }

            ModuleRegionHost host;
            lock (this.hosts)
            {
                if (!this.hosts.TryGetValue(module.Key.UnFlaggedKey, out host))
                {
                    return false;
                }

                // The stored instance is refused, because CopyTo would then copy the module onto
                // itself and the undo record would hold identical old and new values.
                if (ReferenceEquals(module, host.Module))
                {
                    return false;
                }

                // Only user edits add a "Changed" history entry. It goes onto the incoming module
                // before it is cloned, so the undo record and the copied data both include it.
                if (!isUpdate)
                {
                    module.MetaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Changed));
                }

                // The old value is cloned before CopyTo overwrites the stored module. Without the
                // clone, undo would restore the new content.
                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    this.AddTransactionTask((ModuleData)host.Module.PhxClone(), (ModuleData)module.PhxClone(), ModuleCollectionChangeType.Exchanged);
                }

                // The used information is taken out of the tree before the copy and added again
                // afterwards, so the tree reflects the new content rather than a stale child.
                this.patternProject.UsedInformation.RemoveChild(host.Module.UsedInformation);
                module.CopyTo(host.Module);
                host.Module.StateData.UpdateUsedInformation();
                // The host rebuilds whatever it derives from the module after the copy.
                host.Update();
                if (!isUpdate)
                {
                    // Variant becomes the current local time as a file time, for example a value
                    // around 1.3e17. Undo and redo replays keep the copied variant.
                    host.Module.MetaData.Variant = DateTime.Now.ToFileTime();
                }

                this.patternProject.UsedInformation.AddChild(host.Module.UsedInformation);
                host.Module.StateData?.ResetChanges();
            }

            // The type is cached again, because the replacement may have a different module type
            // under the same key.
            this.SetModuleTypeInCache(module.Key, module.ModuleType);
            // A replaced module no longer counts as invalid after load.
            if (this.KeKeysInvalidAfterLoad.Contains(module.Key.UnFlaggedKey))
            {
                this.KeKeysInvalidAfterLoad.Remove(module.Key.UnFlaggedKey);
            }

            // While loading or cloning, the project is not marked modified and no Exchanged event
            // fires.
            if (!IoStatus.IsLoadingOrCloningActive)
            {
                this.patternProject.SetModified();
                this.FireCollectionChangedEvent(ModuleCollectionChangeType.Exchanged, host);
            }

            return true;
        }

        /// <summary>
        /// Resolves a flagged key. The unflagged part selects the host and the region kind selects
        /// the view. Returns null for key 0 or an unknown key.
        /// </summary>
        public IRegionizedModuleData GetRegionizedModule(KeKey16 key)
        {
            if (key.Key == 0)
            {
                return null;
            }

            Key16 unflagged = key.UnFlaggedKey;
            ModuleRegionKind regionKind = key.ModuleRegionKind;
            ModuleRegionHost host;
            lock (this.hosts)
            {
                if (!this.hosts.TryGetValue(unflagged, out host))
                {
                    return null;
                }
            }

            return host.GetRegionizedModule(regionKind);
        }

        /// <summary>
        /// Looks up by the exact key given. Callers pass the unflagged key, because the dictionary
        /// holds only those.
        /// </summary>
        IModuleRegionHost IModuleCollection.GetModuleRegionHost(Key16 key)
        {
            return this.GetModuleRegionHost(key);
        }

        internal ModuleRegionHost GetModuleRegionHost(Key16 key)
        {
            lock (this.hosts)
            {
                if (this.hosts.TryGetValue(key, out ModuleRegionHost result))
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Removes by unflagged key. An unknown key does nothing and returns quietly.
        /// </summary>
        public void RemoveModule(Key16 key)
        {
            ModuleRegionHost host;
            lock (this.hosts)
            {
                if (!this.hosts.TryGetValue(key, out host))
                {
                    return;
                }

                // The backup copy is removed only when exactly one backup module has this Id. None
                // or several matches leave the backup collection unchanged.
                if (this.patternProject.ModuleCollectionForLargeBackup.Modules.Count(module => module.Id == host.Id) == 1)
                {
                    this.patternProject.ModuleCollectionForLargeBackup.RemoveModule(host.Module);
                }

                this.hosts.Remove(key);
                this.RemoveModuleTypeFromCache(host.Module.Key);
                // The module's backup file is deleted while the lock is held, before the undo
                // record is made.
                host.Module.RemoveKnittingElementBackupFile();
            }

            // The used information is detached even while loading or cloning. Only the undo
            // record, the modified flag and the event are skipped then.
            this.patternProject.UsedInformation.RemoveChild(host.Module.UsedInformation);
            if (!IoStatus.IsLoadingOrCloningActive)
            {
                // The undo record holds the removed instance itself. Undo adds a PhxClone of it,
                // so this instance is never stored again.
                this.AddTransactionTask<ModuleData>(host.Module, null, ModuleCollectionChangeType.Removed);
                this.patternProject.SetModified();
                this.FireCollectionChangedEvent(ModuleCollectionChangeType.Removed, host);
            }
        }

        /// <summary>
        /// Removes by the module's unflagged key, so whatever module is stored under that key is
        /// removed, even if it is a different instance.
        /// </summary>
        public void RemoveModule(IModuleData module)
        {
            this.RemoveModule(module.Key.UnFlaggedKey);
        }

        /// <summary>
        /// Matches by reference, not by key. Returns Key16.Empty when the instance is not stored
        /// here.
        /// </summary>
        public Key16 FindModule(IModuleData module)
        {
            lock (this.hosts)
            {
                KeyValuePair<Key16, ModuleRegionHost> pair = this.hosts.FirstOrDefault(pair1 => ReferenceEquals(pair1.Value.Module, module));
                return pair.Value != null ? pair.Key : Key16.Empty;
            }
        }

        /// <summary>
        /// Returns the lowest number from 1 to 65534 that is not yet used as a module, module
        /// arrangement or colour arrangement key, so all three kinds share one key space. For
        /// example, keys {1,2,4} in use give 3. Key 0 is never handed out because it means "no
        /// key". When everything is taken, KeKey16.Empty is returned. The result carries no
        /// technology or mirror flags.
        /// </summary>
        public KeKey16 GetNextFreeKey()
        {
            // The keys are read through the project rather than from this instance, so the result
            // follows whatever collection the project currently holds.
            Key16[] moduleKeys = this.patternProject.ModuleCollection.ModuleKeys;
            Key16[] moduleArrangementKeys = this.patternProject.ModuleArrangementCollection.ModuleArrangementKeys;
            Key16[] colorArrangementKeys = this.patternProject.ColorArrangementCollection.ColorArrangementKeys;

            // A linear scan over three arrays for each candidate, so the cost grows with the
            // number of keys.
            for (ushort i = 1; i < ushort.MaxValue; ++i)
            {
                if (!colorArrangementKeys.Contains((Key16)i) && !moduleArrangementKeys.Contains((Key16)i) && !moduleKeys.Contains((Key16)i))
                {
                    return new KeKey16(i, KnittingTechnology.AllNeedles, MirrorKind.NotMirrored);
                }
            }

            return KeKey16.Empty;
        }

        /// <summary>
        /// Key 0 and keys missing from the cache both give Unknown. The flags are removed before
        /// the lookup, so every variant of a key shares one type.
        /// </summary>
        public ModuleTypes GetModuleType(KeKey16 key)
        {
            if (key.Key == 0)
            {
                return ModuleTypes.Undefined;
            }

            if (this.cache.TryGetValue(key.UnFlaggedKey.Key, out ModuleTypes moduleKind))
            {
                return moduleKind;
            }

            return ModuleTypes.Undefined;
        }

        /// <summary>
        /// This overload uses key.Key as given, without removing flags. It therefore finds only
        /// keys that are already unflagged.
        /// </summary>
        public ModuleTypes GetModuleType(Key16 key)
        {
            if (key.Key == 0)
            {
                return ModuleTypes.Undefined;
            }

            if (this.cache.TryGetValue(key.Key, out ModuleTypes moduleKind))
            {
                return moduleKind;
            }

            return ModuleTypes.Undefined;
        }

        /// <summary>
        /// Keyed by the unflagged raw value, matching the lookups above. An existing entry is
        /// overwritten.
        /// </summary>
        internal void SetModuleTypeInCache(KeKey16 key, ModuleTypes kind)
        {
            lock (this.cache)
            {
                this.cache[key.UnFlaggedKey.Key] = kind;
            }
        }

        /// <summary>
        /// Removing a key that is not cached does nothing.
        /// </summary>
        internal void RemoveModuleTypeFromCache(KeKey16 key)
        {
            if (this.cache.ContainsKey(key.UnFlaggedKey.Key))
            {
                this.cache.Remove(key.UnFlaggedKey.Key);
            }
        }

        #endregion

        /// <summary>
        /// Records that a source refers to a key. The list is created on first use. Adding the same
        /// source twice stores it twice.
        /// </summary>
        internal void AddReference(KeKey16 key, [NotNull] IDataContract source)
        {
            if (!this.references.TryGetValue(key.UnFlaggedKey, out List<IDataContract> sources))
            {
                sources = this.references[key.UnFlaggedKey] = new List<IDataContract>();
            }

            sources.Add(source);
        }

        /// <summary>
        /// Decides whether two references point at different elements. Each reference is either an
        /// Id, a key or empty. Two empty references count as the same element. An empty reference
        /// against a filled one counts as different. Two Ids or two keys are compared directly;
        /// keys are compared by their raw value, flags included. An Id against a key always counts
        /// as different, with no lookup. A key against an Id looks up the host: it counts as
        /// different when the key is unknown or the host has another Id.
        /// </summary>
        internal bool IsOtherKnittingElement(UnionKeKeyOrId source, UnionKeKeyOrId target)
        {
            if (source.IsEmpty && target.IsEmpty)
            {
                return false;
            }

            if (source.IsId)
            {
                if (target.IsEmpty)
                {
                    return true;
                }

                if (target.IsId && source.Id != target.Id)
                {
                    return true;
                }

                if (target.IsKey)
                {
                    return true;
                }

                return false;
            }

            if (source.IsKey)
            {
                if (target.IsEmpty)
                {
                    return true;
                }

                if (target.IsKey && source.Key.Key != target.Key.Key)
                {
                    return true;
                }

                if (target.IsId)
                {
                    ModuleRegionHost host = this.GetModuleRegionHost(source.Key);
                    if (host == null || target.Id != host.Id)
                    {
                        return true;
                    }
                }

                return false;
            }

            // Reached only when the source is neither empty, an Id nor a key. That case counts as
            // different.
            return true;
        }

        # region helper methods

        private void FireCollectionChangedEvent(ModuleCollectionChangeType changeType, ModuleRegionHost item)
        {
            this.collectionChangedEvent.FireEvent(this, new EventArgs<ModuleCollectionChangeType, IModuleRegionHost>(changeType, item));
        }

        /// <summary>
        /// Undo/redo entry point for the records made by AddTransactionTask. Properties that are
        /// not a ModuleCollectionChangeType are ignored. An unknown change type throws.
        /// </summary>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            switch (dataTaskRef.Property)
            {
                case ModuleCollectionChangeType collectionProperty:
                    switch (collectionProperty)
                    {
                        // Redo of an add stores a fresh clone, so the recorded value stays unused
                        // and can be replayed again. Undo removes by the recorded key.
                        case ModuleCollectionChangeType.Added:
                            if ((dataTaskRef as IDataTaskRef<ModuleData>)?.NewValue != null)
                            {
                                if (processType == ProcessType.Redo)
                                {
                                    this.AddModule((ModuleData)((IDataTaskRef<ModuleData>)dataTaskRef).NewValue.PhxClone());
                                }
                                else
                                {
                                    this.RemoveModule(((IDataTaskRef<ModuleData>)dataTaskRef).NewValue);
                                }
                            }

                            break;

                        // Redo of a removal removes by the recorded key. Undo stores a clone of
                        // the removed module.
                        case ModuleCollectionChangeType.Removed:
                            if ((dataTaskRef as IDataTaskRef<ModuleData>)?.OldValue != null)
                            {
                                if (processType == ProcessType.Redo)
                                {
                                    this.RemoveModule(((IDataTaskRef<ModuleData>)dataTaskRef).OldValue);
                                }
                                else
                                {
                                    this.AddModule((ModuleData)((IDataTaskRef<ModuleData>)dataTaskRef).OldValue.PhxClone());
                                }
                            }

                            break;

                        // Both directions call ReplaceKnittingElement with isUpdate true. A replay
                        // therefore adds no history entry and keeps the recorded Variant. It does
                        // add its own undo record while a transaction is open.
                        case ModuleCollectionChangeType.Exchanged:
                            IDataTaskRef<ModuleData> exchangeRef = dataTaskRef as IDataTaskRef<ModuleData>;
                            if (processType == ProcessType.Undo)
                            {
                                if (exchangeRef?.OldValue != null)
                                {
                                    this.ReplaceKnittingElement(exchangeRef.OldValue, true);
                                }
                            }
                            else
                            {
                                if (exchangeRef?.NewValue != null)
                                {
                                    this.ReplaceKnittingElement(exchangeRef.NewValue, true);
                                }
                            }

                            break;

                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;
            }
        }

        /// <summary>
        /// Records only while a transaction is open and a transaction manager exists. Otherwise the
        /// change is not undoable.
        /// </summary>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen((IDataContractRef)this, oldValue, newValue, property);
        }

        #endregion

        #region save & load

        public string WorkingDirectory { get { return this.patternProject.WorkingDirectory; } }

        /// <summary>
        /// Writes each module as a "k0" child. Returns null when the schema marks this data as not
        /// stored (-1), and also when nothing was written, so an empty collection leaves no node.
        /// Any schema version other than -1 or 2 throws VersionNotFoundException.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            int cacheVersion = schema[StorageDataIdentifier.dataset261];
            if (cacheVersion == -1)
            {
                return null;
            }

            if (cacheVersion == 2)
            {
                // Runs without the lock on hosts, so this assumes no concurrent add or remove
                // during saving.
                foreach (ModuleRegionHost host in this.hosts.Values)
                {
                    targetNode.Add(host.Module.Save(schema, new YElement("k0")));
                }

                // The version attribute "v" is written only when there is content. Without it the
                // method returns null below.
                if (targetNode.HasAttributes || targetNode.HasElements)
                {
                    targetNode.SetAttributeValue("v", cacheVersion);
                }
            }
            else
            {
                throw new VersionNotFoundException(this.GetType().FullName + ": " + cacheVersion);
            }

            if(!targetNode.HasAttributes)
            {
                return null;
            }
            return targetNode;
        }

        /// <summary>
        /// Reads format version 1, the older list that also held colour and module arrangements
        /// under a type attribute "k2", and version 2, which holds modules only. A missing version
        /// node fails. An unsupported version is reported but the method still returns true. Any
        /// element that fails to load aborts with false and leaves everything loaded up to that
        /// point in place.
        /// </summary>
        public bool Load(YElement node)
        {
            IKECheck keCheck = DependencyInjectionFactory.GetInstance<IKECheck>();
            int cacheVersion = node.VersionAttribute();
            switch (cacheVersion)
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, isFatal: true);
                    return false;

                // Version 1: each child is a colour arrangement, a module arrangement or a module,
                // chosen by the "k2" attribute.
                case 1:
                    XmlKind xmlKind = node.ElementIteratorXmlKindFirst(out YElement subNode);
                    while (xmlKind != XmlKind.None)
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.Element:
                                string type = subNode.Attribute("k2")?.Value;
                                ModuleData knittingElement;
                                if (type == "ColorArrangement")
                                {
                                    ColorArrangementData colorArrangement = this.LoadAsCa(subNode);

                                    if (colorArrangement == null)
                                    {
                                        return false;
                                    }

                                    // A Dalranix project becomes a colour-arrangement project as
                                    // soon as one colour arrangement is found in the file.
                                    if (false /* this.patternProject.ProjectKind == PatternProjectKind.Dalranix: other version, no such kind here */)
                                    {
                                        this.patternProject.ChangeProjectKind(PatternProjectKind.ColorArrangement);
                                    }

                                    this.patternProject.ColorArrangementCollection.AddColorArrangement(colorArrangement);
                                }
                                else if (type == "ModuleArrangement")
                                {
                                    ModuleArrangementData knittingArrangement = this.LoadAsKa(subNode);

                                    if (knittingArrangement == null)
                                    {
                                        return false;
                                    }

                                    // Likewise, a module arrangement switches a Dalranix project
                                    // to the module-arrangement kind.
                                    if (false /* this.patternProject.ProjectKind == PatternProjectKind.Dalranix: other version, no such kind here */)
                                    {
                                        this.patternProject.ChangeProjectKind(PatternProjectKind.ModuleArrangement);
                                    }

                                    this.patternProject.ModuleArrangementCollection.AddModuleArrangement(knittingArrangement);
                                }
                                else
                                {
                                    if (true /* this.patternProject.ProjectKind != PatternProjectKind.Dalranix: other version, no such kind here */)
                                    {
                                        // The type name MarkingFormModule is read as
                                        // TechnicFormModule. Any other type must parse as a
                                        // ModuleTypes name, or the load fails.
                                        if (type == "MarkingFormModule")
                                        {
                                            type = "TechnicFormModule";
                                        }

                                        if (Enum.TryParse(type, out ModuleTypes knittingElementType))
                                        {
                                            knittingElement = this.CreateModule(knittingElementType);
                                            if (knittingElement != null)
                                            {
                                                this.patternProject.UsedInformation.AddChild(knittingElement.UsedInformation);
                                            }
                                            else
                                            {
                                                FileReportWriter.AddError(node.Name.LocalName, subNode.Name.LocalName, FileReport.ErrorType.InternalError);
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, subNode.Name.LocalName, FileReport.ErrorType.InternalError);
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        knittingElement = this.ModuleRegionHosts.First().Module;
                                    }

                                    if (!knittingElement.Load(subNode))
                                    {
                                        return false;
                                    }

                                    // The check runs only outside Dalranix projects and outside
                                    // the server application, and only when the module was
                                    // validated against a different check version.
                                    if (true /* this.patternProject.ProjectKind != PatternProjectKind.Dalranix: other version, no such kind here */ && true /* ApplicationSettings.ApplicationKind != ApplicationKind.DalranixServer: other version, no such member here */)
                                    {
                                        if (knittingElement.MetaData.ValidOfVersion != keCheck.KECheckVersion)
                                        {
                                            // A failed check is reported only for modules that
                                            // already had a positive valid version. A module that
                                            // was never validated fails silently.
                                            bool hadValidVersion = knittingElement.MetaData.ValidOfVersion > 0;

                                            keCheck.Module = knittingElement;
                                            if (!keCheck.Check() && hadValidVersion)
                                            {
                                                if (knittingElement.StateData.EvidenceMessages.Length > 0)
                                                {
                                                    foreach (IEvidenceMessageData message in knittingElement.StateData.EvidenceMessages)
                                                    {
                                                        string messageText = knittingElement.MetaData.Name + ": " + message.TranslatedMessage;
                                                        this.PatternProject.AddOutputMessage(new EvidenceMessageOutput(messageText) { IsWarning = false });
                                                    }
                                                }

                                                // Failed modules are still stored below; they are
                                                // only marked in KeKeysInvalidAfterLoad.
                                                this.KeKeysInvalidAfterLoad.Add(knittingElement.Key.UnFlaggedKey);
                                                FileReportWriter.AddWarning(node.Name.LocalName, subNode.Name.LocalName, FileReport.WarningType.KECheckFailed);
                                            }
                                        }
                                    }

                                    // Modules are stored directly, bypassing AddModule. There is
                                    // no limit check and no undo record, no event fires, and a
                                    // duplicate key overwrites the earlier module.
                                    this.hosts[knittingElement.Key.UnFlaggedKey] = new ModuleRegionHost { Module = knittingElement };
                                    this.SetModuleTypeInCache(knittingElement.Key, knittingElement.ModuleType);
                                }

                                break;

                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, subNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }

                        xmlKind = node.ElementIteratorXmlKindNext(subNode);
                    }

                    // If no colour arrangement has a sort index yet (all 0), they are numbered 0,
                    // 1, 2… in colorArrangements order. If any index is set, all are left as they are.
                    List<ColorArrangementData> colorArrangements = this.patternProject.ColorArrangementCollection.ColorArrangements.ToList();
                    if (colorArrangements.All(ca => ca.MetaData.SortIndexForToolWindowsInProject == 0))
                    {
                        for (ushort i = 0; i < colorArrangements.Count; i++)
                        {
                            colorArrangements[i].MetaData.SortIndexForToolWindowsInProject = i;
                        }
                    }

                    // The same numbering for module arrangements.
                    List<ModuleArrangementData> moduleArrangements = this.patternProject.ModuleArrangementCollection.ModuleArrangements.ToList();
                    if (moduleArrangements.All(ma => ma.MetaData.SortIndexForToolWindowsInProject == 0))
                    {
                        for (ushort i = 0; i < moduleArrangements.Count; i++)
                        {
                            moduleArrangements[i].MetaData.SortIndexForToolWindowsInProject = i;
                        }
                    }

                    break;
                // Version 2: every child is a module. The rules match the module branch of version
                // 1.
                case 2:
                    XmlKind v2ElementKind = node.ElementIteratorXmlKindFirst(out YElement v2SubNode);
                    while (v2ElementKind != XmlKind.None)
                    {
                        switch (v2ElementKind)
                        {
                            case XmlKind.Element:
                                string type = v2SubNode.Attribute("k2")?.Value;
                                ModuleData knittingElement;
                                if (true /* this.patternProject.ProjectKind != PatternProjectKind.Dalranix: other version, no such kind here */)
                                {
                                    if (type == "MarkingFormModule")
                                    {
                                        type = "TechnicFormModule";
                                    }

                                    if (Enum.TryParse(type, out ModuleTypes knittingElementType))
                                    {
                                        knittingElement = this.CreateModule(knittingElementType);
                                        if (knittingElement != null)
                                        {
                                            this.patternProject.UsedInformation.AddChild(knittingElement.UsedInformation);
                                        }
                                        else
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, v2SubNode.Name.LocalName, FileReport.ErrorType.InternalError);
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, v2SubNode.Name.LocalName, FileReport.ErrorType.InternalError);
                                        return false;
                                    }
                                }
                                else
                                {
                                    knittingElement = this.ModuleRegionHosts.First().Module;
                                }

                                if (!knittingElement.Load(v2SubNode))
                                {
                                    return false;
                                }

                                if (true /* this.patternProject.ProjectKind != PatternProjectKind.Dalranix: other version, no such kind here */ && true /* ApplicationSettings.ApplicationKind != ApplicationKind.DalranixServer: other version, no such member here */)
                                {
                                    if (knittingElement.MetaData.ValidOfVersion != keCheck.KECheckVersion)
                                    {
                                        bool hadValidVersion = knittingElement.MetaData.ValidOfVersion > 0;

                                        keCheck.Module = knittingElement;
                                        if (!keCheck.Check() && hadValidVersion)
                                        {
                                            if (knittingElement.StateData.EvidenceMessages.Length > 0)
                                            {
                                                foreach(IEvidenceMessageData message in knittingElement.StateData.EvidenceMessages)
                                                {
                                                    string messageText = knittingElement.MetaData.Name + ": " + message.TranslatedMessage;
                                                    this.PatternProject.AddOutputMessage(new EvidenceMessageOutput(messageText) { IsWarning = false });
                                                }
                                            }

                                            this.KeKeysInvalidAfterLoad.Add(knittingElement.Key.UnFlaggedKey);
                                            FileReportWriter.AddWarning(node.Name.LocalName, v2SubNode.Name.LocalName, FileReport.WarningType.KECheckFailed);
                                        }
                                    }
                                }

                                this.hosts[knittingElement.Key.UnFlaggedKey] = new ModuleRegionHost { Module = knittingElement };
                                this.SetModuleTypeInCache(knittingElement.Key, knittingElement.ModuleType);

                                break;

                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, v2SubNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }

                        v2ElementKind = node.ElementIteratorXmlKindNext(v2SubNode);
                    }

                    break;

                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Builds a colour arrangement from an old module-list entry (versions 6 and 7). Returns
        /// null when the version node is missing, the Id is invalid, or the state or metadata fail
        /// to load. An unsupported version is reported but still returns the empty arrangement
        /// created here.
        /// </summary>
        private ColorArrangementData LoadAsCa(YElement node)
        {
            ColorArrangementData result = this.patternProject.ColorArrangementCollection.CreateColorArrangement();

            int cacheVersion = node.VersionAttribute();
            switch (cacheVersion)
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, isFatal: true);
                    return null;

                case 6:
                {
                    for (XmlKind entry = node.AttribIteratorXmlKindFirst(); entry != XmlKind.None; entry = node.AttribIteratorXmlKindNext())
                    {
                        switch (entry)
                        {
                            // A missing or invalid Id aborts the arrangement, because the Id is
                            // what identifies it.
                            // other version: case (XmlKind)StorageDataIdentifier.dataset2090: (no such kind here)
                            // {
                                // if (!node.AttribIteratorValue(out string idString) || !Guid.TryParse(idString, out Guid panelLayoutId))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, entry, FileReport.ErrorType.InvalidValue);
                                    // return null;
                                // }
                                // else
                                // {
                                    // result.Id = panelLayoutId;
                                // }

                                // break;
                            // }

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2091: (no such kind here)
                            // {
                                // In a Dalranix project the stored key is skipped, so the
                                // arrangement keeps the key it was created with.
                                // if (false /* this.patternProject.ProjectKind == PatternProjectKind.Dalranix: other version, no such kind here */)
                                // {
                                    // break; // old& wrong ca's building Keys are not loaded
                                // }

                                // An unreadable key, row count or warp flag is reported, and the
                                // default value from creation is kept.
                                // if (!node.AttribIteratorValue(out Key16 entryValue))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, entry, FileReport.ErrorType.InvalidValue);
                                // }
                                // else
                                // {
                                    // result.Key = entryValue;
                                // }

                                // break;
                            // }

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2256: (no such kind here)
                            // {
                                // if (!node.AttribIteratorValue(out ushort entryValue))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, entry, FileReport.ErrorType.InvalidValue);
                                // }
                                // else
                                // {
                                    // result.NumberDesignRowsForStart = entryValue;
                                // }

                                // break;
                            // }

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2261: (no such kind here)
                            // {
                                // if (!node.AttribIteratorValue(out bool entryValue))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, entry, FileReport.ErrorType.InvalidValue);
                                // }
                                // else
                                // {
                                    // result.IsWarpSupported = entryValue;
                                // }

                                // break;
                            // }
                        }
                    }

                    XmlKind subEntry = node.ElementIteratorXmlKindFirst(out YElement subNode);
                    while (subEntry != XmlKind.None)
                    {
                        switch (subEntry)
                        {
                            // other version: case (XmlKind)StorageDataIdentifier.dataset2382: (no such kind here)
                            // {
                                // if (!result.StateData.Load(subNode))
                                // {
                                    // return null;
                                // }

                                // break;
                            // }

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2383: (no such kind here)
                            // {
                                // if (!this.LoadMetaDataCa(subNode, result.MetaData))
                                // {
                                    // return null;
                                // }

                                // break;
                            // }
                        }

                        subEntry = node.ElementIteratorXmlKindNext(subNode);
                    }

                    break;
                }
                case 7:
                {
                    for (XmlKind entry = node.AttribIteratorXmlKindFirst(); entry != XmlKind.None; entry = node.AttribIteratorXmlKindNext())
                    {
                        switch (entry)
                        {
                            // other version: case (XmlKind)StorageDataIdentifier.dataset2090: (no such kind here)
                            // {
                                // if (!node.AttribIteratorValue(out string idString) || !Guid.TryParse(idString, out Guid panelLayoutId))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, entry, FileReport.ErrorType.InvalidValue);
                                    // return null;
                                // }
                                // else
                                // {
                                    // result.Id = panelLayoutId;
                                // }

                                // break;
                            // }

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2091: (no such kind here)
                            // {
                                // if (false /* this.patternProject.ProjectKind == PatternProjectKind.Dalranix: other version, no such kind here */)
                                // {
                                    // break; // old& wrong ca's building Keys are not loaded
                                // }

                                // if (!node.AttribIteratorValue(out Key16 entryValue))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, entry, FileReport.ErrorType.InvalidValue);
                                // }
                                // else
                                // {
                                    // result.Key = entryValue;
                                // }

                                // break;
                            // }

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2256: (no such kind here)
                            // {
                                // if (!node.AttribIteratorValue(out ushort entryValue))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, entry, FileReport.ErrorType.InvalidValue);
                                // }
                                // else
                                // {
                                    // result.NumberDesignRowsForStart = entryValue;
                                // }

                                // break;
                            // }

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2261: (no such kind here)
                            // {
                                // if (!node.AttribIteratorValue(out bool entryValue))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, entry, FileReport.ErrorType.InvalidValue);
                                // }
                                // else
                                // {
                                    // result.IsWarpSupported = entryValue;
                                // }

                                // break;
                            // }
                        }
                    }

                    XmlKind subEntry = node.ElementIteratorXmlKindFirst(out YElement subNode);
                    while (subEntry != XmlKind.None)
                    {
                        switch (subEntry)
                        {
                            // other version: case (XmlKind)StorageDataIdentifier.dataset2382: (no such kind here)
                            // {
                                // if (!result.StateData.Load(subNode))
                                // {
                                    // return null;
                                // }

                                // break;
                            // }

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2383: (no such kind here)
                            // {
                                // if (!this.LoadMetaDataCa(subNode, result.MetaData))
                                // {
                                    // return null;
                                // }

                                // break;
                            // }
                        }

                        subEntry = node.ElementIteratorXmlKindNext(subNode);
                    }

                    break;
                }

                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }

            // Runs for every version, including unsupported ones. In every row that contains
            // either of two old symbol ids, each needle holding one of them is rewritten to its
            // replacement. Other symbols are left untouched.
            foreach (IRowData row in result.StateData.Rows)
            {
                INeedleDataSymbolId needleDataSymbolId = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                if (needleDataSymbolId.Occurrences.Contains((SymbolId)2512) || needleDataSymbolId.Occurrences.Contains((SymbolId)2514))
                {
                    // Rows are changed through a writable copy, which is set back on the row
                    // afterwards.
                    INeedleDataSymbolIdRw needleDataToWrite = needleDataSymbolId.GetWriteable();
                    for (int needleIndex = 0; needleIndex < needleDataToWrite.Length; needleIndex++)
                    {
                        if (needleDataToWrite[needleIndex] == (SymbolId)2512)
                        {
                            ((INeedleDataBaseRw<SymbolId>)needleDataToWrite)[needleIndex] = (SymbolId)2590;
                        }

                        if (needleDataToWrite[needleIndex] == (SymbolId)2514)
                        {
                            ((INeedleDataBaseRw<SymbolId>)needleDataToWrite)[needleIndex] = (SymbolId)2591;
                        }
                    }

                    row.Set(NeedleDataKind.SymbolId, needleDataToWrite);
                }
            }

            // Further conversions run after the symbol rewrite, so they see the new ids.
            result.ConvertCaToTransparentNeedleActions();
            result.ConvertCaCleanupSymbolIdAndNeedleActions();
            return result;
        }

        /// <summary>
        /// Reads colour arrangement metadata, versions 4 to 6. Versions 5 and 6 also read the
        /// hidden flag (dataset2130); version 4 ignores it. Invalid attributes are reported and
        /// skipped. Only a missing version node, a bad history item or a failed thumbnail returns
        /// false.
        /// </summary>
        public bool LoadMetaDataCa(YElement node, ColorArrangementMetaData metaData)
        {
            int cacheVersion = node.VersionAttribute();
            switch (cacheVersion)
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, isFatal: true);
                    return false;

                case 4:
                    XmlKind v4AttributeKind = node.AttribIteratorXmlKindFirst();
                    while (v4AttributeKind != XmlKind.None)
                    {
                        switch (v4AttributeKind)
                        {
                            // other version: case (XmlKind)StorageDataIdentifier.dataset2090: (no such kind here)
                                // if (!node.AttribIteratorValue(out string value))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v4AttributeKind, FileReport.ErrorType.InvalidValue);
                                // }
                                // else
                                // {
                                    // metaData.Name = value;
                                // }

                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2091: (no such kind here)
                                // if (!node.AttribIteratorValue(out string value1))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v4AttributeKind, FileReport.ErrorType.InvalidValue);
                                // }
                                // else
                                // {
                                    // metaData.FilePath = value1;
                                // }

                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2093: (no such kind here)
                                // if (!node.AttribIteratorValue(out long value2))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v4AttributeKind, FileReport.ErrorType.InvalidValue);
                                // }
                                // else
                                // {
                                    // metaData.Variant = value2;
                                // }

                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2097: (no such kind here)
                                // if (!node.AttribIteratorValue(out bool value2a))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v4AttributeKind, FileReport.ErrorType.InvalidValue);
                                // }
                                // else
                                // {
                                    // metaData.IsFirmware = value2a;
                                // }

                                // break;

                            // ValidOfVersion is read as an int. Older files store a bool instead,
                            // which maps to 1 for true and -1 for false. A value that is neither
                            // sets 0, meaning not validated.
                            // other version: case (XmlKind)StorageDataIdentifier.dataset2261: (no such kind here)
                                // if (!node.AttribIteratorValue(out int value3))
                                // {
                                    // if (!node.AttribIteratorValue(out bool value4))
                                    // {
                                        // metaData.ValidOfVersion = 0;
                                        // FileReportWriter.AddError(node.Name.LocalName, v4AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // }
                                    // else
                                    // {
                                        // metaData.ValidOfVersion = value4 ? 1 : -1;
                                    // }
                                // }
                                // else
                                // {
                                    // metaData.ValidOfVersion = value3;
                                // }

                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2094: (no such kind here)
                                // if (!node.AttribIteratorValue(out string value3a))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v4AttributeKind, FileReport.ErrorType.InvalidValue);
                                // }
                                // else
                                // {
                                    // metaData.Description = value3a;
                                // }

                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2095: (no such kind here)
                                // if (!node.AttribIteratorValue(out string value4a))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v4AttributeKind, FileReport.ErrorType.InvalidValue);
                                // }
                                // else
                                // {
                                    // A colour string that DataColor rejects is reported, and the
                                    // previous colour is kept.
                                    // try
                                    // {
                                        // metaData.Color = new DataColor(value4a);
                                    // }
                                    // catch (Exception exception)
                                    // {
                                        // FileReportWriter.AddError(node.Name.LocalName, v4AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // }
                                // }

                                // break;
                        }

                        v4AttributeKind = node.AttribIteratorXmlKindNext();
                    }

                    // The history is cleared before stored items are read, so the file's history
                    // replaces any entries present from creation.
                    metaData.ClearHistory();
                    XmlKind v4ElementKind = node.ElementIteratorXmlKindFirst(out YElement subNode);
                    while (v4ElementKind != XmlKind.None)
                    {
                        switch (v4ElementKind)
                        {
                            // other version: case (XmlKind)StorageDataIdentifier.dataset2382: (no such kind here)
                                // ModificationHistoryItem modificationHistoryItem = ModificationHistoryItem.CreateFromXml(subNode);
                                // if (modificationHistoryItem == null)
                                // {
                                    // return false;
                                // }

                                // metaData.AddModificationToHistory(modificationHistoryItem);
                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2383: (no such kind here)
                                // if (!metaData.Thumbnail.Load(subNode))
                                // {
                                    // return false;
                                // }
                                // break;
                        }

                        v4ElementKind = node.ElementIteratorXmlKindNext(subNode);
                    }

                    break;

                case 5:
                    XmlKind v5AttributeKind = node.AttribIteratorXmlKindFirst();
                    while (v5AttributeKind != XmlKind.None)
                    {
                        switch (v5AttributeKind)
                        {
                            // other version: case (XmlKind)StorageDataIdentifier.dataset2090: (no such kind here)
                                // if (!node.AttribIteratorValue(out string value))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v5AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // break;
                                // }

                                // metaData.Name = value;
                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2091: (no such kind here)
                                // if (!node.AttribIteratorValue(out string value1))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v5AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // break;
                                // }

                                // metaData.FilePath = value1;
                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2093: (no such kind here)
                                // if (!node.AttribIteratorValue(out long value2))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v5AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // break;
                                // }

                                // metaData.Variant = value2;
                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2097: (no such kind here)
                                // if (!node.AttribIteratorValue(out bool value2a))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v5AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // break;
                                // }

                                // metaData.IsFirmware = value2a;
                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2261: (no such kind here)
                                // if (!node.AttribIteratorValue(out int value3))
                                // {
                                    // if (!node.AttribIteratorValue(out bool value4))
                                    // {
                                        // metaData.ValidOfVersion = 0;
                                        // FileReportWriter.AddError(node.Name.LocalName, v5AttributeKind, FileReport.ErrorType.InvalidValue);
                                        // break;
                                    // }

                                    // metaData.ValidOfVersion = value4 ? 1 : -1;
                                    // break;
                                // }

                                // metaData.ValidOfVersion = value3;
                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2094: (no such kind here)
                                // if (!node.AttribIteratorValue(out string value3a))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v5AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // break;
                                // }

                                // metaData.Description = value3a;
                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2095: (no such kind here)
                                // if (!node.AttribIteratorValue(out string value4a))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v5AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // break;
                                // }

                                // try
                                // {
                                    // metaData.Color = new DataColor(value4a);
                                // }
                                // catch (Exception exception)
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v5AttributeKind, FileReport.ErrorType.InvalidValue);
                                // }

                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2130: (no such kind here)
                                // if (!node.AttribIteratorValue(out bool value5))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v5AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // break;
                                // }

                                // metaData.IsHiddenCps = value5;
                                // break;
                        }

                        v5AttributeKind = node.AttribIteratorXmlKindNext();
                    }

                    metaData.ClearHistory();
                    XmlKind v5ElementKind = node.ElementIteratorXmlKindFirst(out YElement v5SubNode);
                    while (v5ElementKind != XmlKind.None)
                    {
                        switch (v5ElementKind)
                        {
                            // other version: case (XmlKind)StorageDataIdentifier.dataset2382: (no such kind here)
                                // ModificationHistoryItem modificationHistoryItem1 = ModificationHistoryItem.CreateFromXml(v5SubNode);
                                // if (modificationHistoryItem1 == null)
                                // {
                                    // return false;
                                // }

                                // metaData.AddModificationToHistory(modificationHistoryItem1);
                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2383: (no such kind here)
                                // if (!metaData.Thumbnail.Load(v5SubNode))
                                // {
                                    // return false;
                                // }
                                // break;
                        }

                        v5ElementKind = node.ElementIteratorXmlKindNext(v5SubNode);
                    }

                    break;

                case 6:
                    XmlKind v6AttributeKind = node.AttribIteratorXmlKindFirst();
                    while (v6AttributeKind != XmlKind.None)
                    {
                        switch (v6AttributeKind)
                        {
                            // other version: case (XmlKind)StorageDataIdentifier.dataset2090: (no such kind here)
                                // if (!node.AttribIteratorValue(out string value))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v6AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // break;
                                // }

                                // metaData.Name = value;
                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2091: (no such kind here)
                                // if (!node.AttribIteratorValue(out string value1))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v6AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // break;
                                // }

                                // metaData.FilePath = value1;
                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2093: (no such kind here)
                                // if (!node.AttribIteratorValue(out long value2))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v6AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // break;
                                // }

                                // metaData.Variant = value2;
                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2097: (no such kind here)
                                // if (!node.AttribIteratorValue(out bool value2a))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v6AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // break;
                                // }

                                // metaData.IsFirmware = value2a;
                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2261: (no such kind here)
                                // if (!node.AttribIteratorValue(out int value3))
                                // {
                                    // if (!node.AttribIteratorValue(out bool value4))
                                    // {
                                        // metaData.ValidOfVersion = 0;
                                        // FileReportWriter.AddError(node.Name.LocalName, v6AttributeKind, FileReport.ErrorType.InvalidValue);
                                        // break;
                                    // }

                                    // metaData.ValidOfVersion = value4 ? 1 : -1;
                                    // break;
                                // }

                                // metaData.ValidOfVersion = value3;
                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2094: (no such kind here)
                                // if (!node.AttribIteratorValue(out string value3a))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v6AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // break;
                                // }

                                // metaData.Description = value3a;
                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2095: (no such kind here)
                                // if (!node.AttribIteratorValue(out string value4a))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v6AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // break;
                                // }

                                // try
                                // {
                                    // metaData.Color = new DataColor(value4a);
                                // }
                                // catch (Exception exception)
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v6AttributeKind, FileReport.ErrorType.InvalidValue);
                                // }

                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2130: (no such kind here)
                                // if (!node.AttribIteratorValue(out bool value5))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v6AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // break;
                                // }

                                // metaData.IsHiddenCps = value5;
                                // break;
                        }

                        v6AttributeKind = node.AttribIteratorXmlKindNext();
                    }

                    metaData.ClearHistory();
                    XmlKind v6ElementKind = node.ElementIteratorXmlKindFirst(out YElement v6SubNode);
                    while (v6ElementKind != XmlKind.None)
                    {
                        switch (v6ElementKind)
                        {
                            // other version: case (XmlKind)StorageDataIdentifier.dataset2382: (no such kind here)
                                // ModificationHistoryItem modificationHistoryItem2 = ModificationHistoryItem.CreateFromXml(v6SubNode);
                                // if (modificationHistoryItem2 == null)
                                // {
                                    // return false;
                                // }

                                // metaData.AddModificationToHistory(modificationHistoryItem2);
                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2383: (no such kind here)
                                // if (!metaData.Thumbnail.Load(v6SubNode))
                                // {
                                    // return false;
                                // }
                                // break;
                        }

                        v6ElementKind = node.ElementIteratorXmlKindNext(v6SubNode);
                    }

                    break;

                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Builds a module arrangement from an old module-list entry (versions 6 and 7). The
        /// failure rules match LoadAsCa, and an unsupported version likewise returns the empty
        /// arrangement.
        /// </summary>
        private ModuleArrangementData LoadAsKa(YElement node)
        {
            ModuleArrangementData result = this.patternProject.ModuleArrangementCollection.CreateModuleArrangement();
            int cacheVersion = node.VersionAttribute();
            switch (cacheVersion)
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, isFatal: true);
                    return null;

                case 6:
                {
                    for (XmlKind entry = node.AttribIteratorXmlKindFirst(); entry != XmlKind.None; entry = node.AttribIteratorXmlKindNext())
                    {
                        switch (entry)
                        {
                            // other version: case (XmlKind)StorageDataIdentifier.dataset2090: (no such kind here)
                            // {
                                // if (!node.AttribIteratorValue(out string idString) || !Guid.TryParse(idString, out Guid panelLayoutId))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, entry, FileReport.ErrorType.InvalidValue);
                                    // return null;
                                // }
                                // else
                                // {
                                    // result.Id = panelLayoutId;
                                // }

                                // break;
                            // }

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2091: (no such kind here)
                            // {
                                // As with colour arrangements, a Dalranix project keeps the key
                                // from creation.
                                // if (true /* this.patternProject.ProjectKind != PatternProjectKind.Dalranix: other version, no such kind here */)
                                // {
                                    // if (!node.AttribIteratorValue(out Key16 entryValue))
                                    // {
                                        // FileReportWriter.AddError(node.Name.LocalName, entry, FileReport.ErrorType.InvalidValue);
                                    // }
                                    // else
                                    // {
                                        // result.Key = entryValue;
                                    // }
                                // }

                                // break;
                            // }
                        }
                    }

                    XmlKind subEntry = node.ElementIteratorXmlKindFirst(out YElement subNode);
                    while (subEntry != XmlKind.None)
                    {
                        switch (subEntry)
                        {
                            // other version: case (XmlKind)StorageDataIdentifier.dataset2382: (no such kind here)
                            // {
                                // if (!result.StateData.Load(subNode))
                                // {
                                    // return null;
                                // }

                                // break;
                            // }

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2383: (no such kind here)
                            // {
                                // if (!this.LoadMetaDataKa(subNode, result.MetaData))
                                // {
                                    // return null;
                                // }

                                // break;
                            // }

                            // Each assignment child links an item Guid to a key. It is applied
                            // only when the Guid parsed and is not empty. A missing or invalid key
                            // leaves Key16.Empty as the assigned key.
                            // other version: case (XmlKind)StorageDataIdentifier.dataset2560: (no such kind here)
                            // {
                                // Guid itemsGuid = Guid.Empty;
                                // Key16 keyAssignment = Key16.Empty;
                                // for (XmlKind subEntry1 = subNode.AttribIteratorXmlKindFirst(); subEntry1 != XmlKind.None; subEntry1 = subNode.AttribIteratorXmlKindNext())
                                // {
                                    // switch (subEntry1)
                                    // {
                                        // other version: case (XmlKind)StorageDataIdentifier.dataset2561: (no such kind here)
                                        // {
                                            // if (!subNode.AttribIteratorValue(out string entryString) || !Guid.TryParse(entryString, out itemsGuid))
                                            // {
                                                // An unreadable Guid is only a warning. It leaves
                                                // Guid.Empty, so the assignment is skipped.
                                                // FileReportWriter.AddWarning(node.Name.LocalName, subEntry, FileReport.WarningType.ValueIgnored);
                                            // }

                                            // break;
                                        // }

                                        // other version: case (XmlKind)StorageDataIdentifier.dataset2562: (no such kind here)
                                        // {
                                            // if (!subNode.AttribIteratorValue(out Key16 entryValue))
                                            // {
                                                // FileReportWriter.AddError(node.Name.LocalName, subEntry1, FileReport.ErrorType.InvalidValue);
                                            // }
                                            // else
                                            // {
                                                // keyAssignment = entryValue;
                                            // }

                                            // break;
                                        // }
                                    // }
                                // }

                                // if (itemsGuid != Guid.Empty)
                                // {
                                    // result.SetKnittingElementAssignment(itemsGuid, keyAssignment);
                                // }

                                // break;
                            // }
                        }

                        subEntry = node.ElementIteratorXmlKindNext(subNode);
                    }

                    break;
                }
                case 7:
                {
                    for (XmlKind entry = node.AttribIteratorXmlKindFirst(); entry != XmlKind.None; entry = node.AttribIteratorXmlKindNext())
                    {
                        switch (entry)
                        {
                            // other version: case (XmlKind)StorageDataIdentifier.dataset2090: (no such kind here)
                            // {
                                // if (!node.AttribIteratorValue(out string idString) || !Guid.TryParse(idString, out Guid panelLayoutId))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, entry, FileReport.ErrorType.InvalidValue);
                                    // return null;
                                // }
                                // else
                                // {
                                    // result.Id = panelLayoutId;
                                // }

                                // break;
                            // }

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2091: (no such kind here)
                            // {
                                // if (true /* this.patternProject.ProjectKind != PatternProjectKind.Dalranix: other version, no such kind here */)
                                // {
                                    // if (!node.AttribIteratorValue(out Key16 entryValue))
                                    // {
                                        // FileReportWriter.AddError(node.Name.LocalName, entry, FileReport.ErrorType.InvalidValue);
                                    // }
                                    // else
                                    // {
                                        // result.Key = entryValue;
                                    // }
                                // }

                                // break;
                            // }
                        }
                    }

                    XmlKind subEntry = node.ElementIteratorXmlKindFirst(out YElement subNode);
                    while (subEntry != XmlKind.None)
                    {
                        switch (subEntry)
                        {
                            // other version: case (XmlKind)StorageDataIdentifier.dataset2382: (no such kind here)
                            // {
                                // if (!result.StateData.Load(subNode))
                                // {
                                    // return null;
                                // }

                                // break;
                            // }

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2383: (no such kind here)
                            // {
                                // if (!this.LoadMetaDataKa(subNode, result.MetaData))
                                // {
                                    // return null;
                                // }

                                // break;
                            // }

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2560: (no such kind here)
                            // {
                                // Guid itemsGuid = Guid.Empty;
                                // Key16 keyAssignment = Key16.Empty;
                                // for (XmlKind subEntry1 = subNode.AttribIteratorXmlKindFirst(); subEntry1 != XmlKind.None; subEntry1 = subNode.AttribIteratorXmlKindNext())
                                // {
                                    // switch (subEntry1)
                                    // {
                                        // other version: case (XmlKind)StorageDataIdentifier.dataset2561: (no such kind here)
                                        // {
                                            // if (!subNode.AttribIteratorValue(out string entryString) || !Guid.TryParse(entryString, out itemsGuid))
                                            // {
                                                // FileReportWriter.AddWarning(node.Name.LocalName, subEntry, FileReport.WarningType.ValueIgnored);
                                            // }

                                            // break;
                                        // }

                                        // other version: case (XmlKind)StorageDataIdentifier.dataset2562: (no such kind here)
                                        // {
                                            // if (!subNode.AttribIteratorValue(out Key16 entryValue))
                                            // {
                                                // FileReportWriter.AddError(node.Name.LocalName, subEntry1, FileReport.ErrorType.InvalidValue);
                                            // }
                                            // else
                                            // {
                                                // keyAssignment = entryValue;
                                            // }

                                            // break;
                                        // }
                                    // }
                                // }

                                // if (itemsGuid != Guid.Empty)
                                // {
                                    // result.SetKnittingElementAssignment(itemsGuid, keyAssignment);
                                // }

                                // break;
                            // }
                        }

                        subEntry = node.ElementIteratorXmlKindNext(subNode);
                    }

                    break;
                }

                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Reads module arrangement metadata with the same version and attribute rules as
        /// LoadMetaDataCa.
        /// </summary>
        public bool LoadMetaDataKa(YElement node, ModuleArrangementMetaData metaData)
        {
            int cacheVersion = node.VersionAttribute();
            switch (cacheVersion)
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, isFatal: true);
                    return false;

                case 4:
                    XmlKind v4AttributeKind = node.AttribIteratorXmlKindFirst();
                    while (v4AttributeKind != XmlKind.None)
                    {
                        switch (v4AttributeKind)
                        {
                            // other version: case (XmlKind)StorageDataIdentifier.dataset2090: (no such kind here)
                                // if (!node.AttribIteratorValue(out string value))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v4AttributeKind, FileReport.ErrorType.InvalidValue);
                                // }
                                // else
                                // {
                                    // metaData.Name = value;
                                // }

                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2091: (no such kind here)
                                // if (!node.AttribIteratorValue(out string value1))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v4AttributeKind, FileReport.ErrorType.InvalidValue);
                                // }
                                // else
                                // {
                                    // metaData.FilePath = value1;
                                // }

                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2093: (no such kind here)
                                // if (!node.AttribIteratorValue(out long value2))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v4AttributeKind, FileReport.ErrorType.InvalidValue);
                                // }
                                // else
                                // {
                                    // metaData.Variant = value2;
                                // }

                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2097: (no such kind here)
                                // if (!node.AttribIteratorValue(out bool value2a))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v4AttributeKind, FileReport.ErrorType.InvalidValue);
                                // }
                                // else
                                // {
                                    // metaData.IsFirmware = value2a;
                                // }

                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2261: (no such kind here)
                                // if (!node.AttribIteratorValue(out int value3))
                                // {
                                    // if (!node.AttribIteratorValue(out bool value4))
                                    // {
                                        // metaData.ValidOfVersion = 0;
                                        // FileReportWriter.AddError(node.Name.LocalName, v4AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // }
                                    // else
                                    // {
                                        // metaData.ValidOfVersion = value4 ? 1 : -1;
                                    // }
                                // }
                                // else
                                // {
                                    // metaData.ValidOfVersion = value3;
                                // }

                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2094: (no such kind here)
                                // if (!node.AttribIteratorValue(out string value3a))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v4AttributeKind, FileReport.ErrorType.InvalidValue);
                                // }
                                // else
                                // {
                                    // metaData.Description = value3a;
                                // }

                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2095: (no such kind here)
                                // if (!node.AttribIteratorValue(out string value4a))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v4AttributeKind, FileReport.ErrorType.InvalidValue);
                                // }
                                // else
                                // {
                                    // try
                                    // {
                                        // metaData.Color = new DataColor(value4a);
                                    // }
                                    // catch (Exception exception)
                                    // {
                                        // FileReportWriter.AddError(node.Name.LocalName, v4AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // }
                                // }

                                // break;
                        }

                        v4AttributeKind = node.AttribIteratorXmlKindNext();
                    }

                    metaData.ClearHistory();
                    XmlKind v4ElementKind = node.ElementIteratorXmlKindFirst(out YElement subNode);
                    while (v4ElementKind != XmlKind.None)
                    {
                        switch (v4ElementKind)
                        {
                            // other version: case (XmlKind)StorageDataIdentifier.dataset2382: (no such kind here)
                                // ModificationHistoryItem modificationHistoryItem = ModificationHistoryItem.CreateFromXml(subNode);
                                // if (modificationHistoryItem == null)
                                // {
                                    // return false;
                                // }

                                // metaData.AddModificationToHistory(modificationHistoryItem);
                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2383: (no such kind here)
                                // if (!metaData.Thumbnail.Load(subNode))
                                // {
                                    // return false;
                                // }
                                // break;
                        }

                        v4ElementKind = node.ElementIteratorXmlKindNext(subNode);
                    }

                    break;

                case 5:
                    XmlKind v5AttributeKind = node.AttribIteratorXmlKindFirst();
                    while (v5AttributeKind != XmlKind.None)
                    {
                        switch (v5AttributeKind)
                        {
                            // other version: case (XmlKind)StorageDataIdentifier.dataset2090: (no such kind here)
                                // if (!node.AttribIteratorValue(out string value))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v5AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // break;
                                // }

                                // metaData.Name = value;
                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2091: (no such kind here)
                                // if (!node.AttribIteratorValue(out string value1))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v5AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // break;
                                // }

                                // metaData.FilePath = value1;
                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2093: (no such kind here)
                                // if (!node.AttribIteratorValue(out long value2))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v5AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // break;
                                // }

                                // metaData.Variant = value2;
                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2097: (no such kind here)
                                // if (!node.AttribIteratorValue(out bool value2a))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v5AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // break;
                                // }

                                // metaData.IsFirmware = value2a;
                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2261: (no such kind here)
                                // if (!node.AttribIteratorValue(out int value3))
                                // {
                                    // if (!node.AttribIteratorValue(out bool value4))
                                    // {
                                        // metaData.ValidOfVersion = 0;
                                        // FileReportWriter.AddError(node.Name.LocalName, v5AttributeKind, FileReport.ErrorType.InvalidValue);
                                        // break;
                                    // }

                                    // metaData.ValidOfVersion = value4 ? 1 : -1;
                                    // break;
                                // }

                                // metaData.ValidOfVersion = value3;
                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2094: (no such kind here)
                                // if (!node.AttribIteratorValue(out string value3a))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v5AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // break;
                                // }

                                // metaData.Description = value3a;
                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2095: (no such kind here)
                                // if (!node.AttribIteratorValue(out string value4a))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v5AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // break;
                                // }

                                // try
                                // {
                                    // metaData.Color = new DataColor(value4a);
                                // }
                                // catch (Exception exception)
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v5AttributeKind, FileReport.ErrorType.InvalidValue);
                                // }

                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2130: (no such kind here)
                                // if (!node.AttribIteratorValue(out bool value5))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v5AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // break;
                                // }

                                // metaData.IsHiddenCps = value5;
                                // break;
                        }

                        v5AttributeKind = node.AttribIteratorXmlKindNext();
                    }

                    metaData.ClearHistory();
                    XmlKind v5ElementKind = node.ElementIteratorXmlKindFirst(out YElement v5SubNode);
                    while (v5ElementKind != XmlKind.None)
                    {
                        switch (v5ElementKind)
                        {
                            // other version: case (XmlKind)StorageDataIdentifier.dataset2382: (no such kind here)
                                // ModificationHistoryItem modificationHistoryItem1 = ModificationHistoryItem.CreateFromXml(v5SubNode);
                                // if (modificationHistoryItem1 == null)
                                // {
                                    // return false;
                                // }

                                // metaData.AddModificationToHistory(modificationHistoryItem1);
                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2383: (no such kind here)
                                // if (!metaData.Thumbnail.Load(v5SubNode))
                                // {
                                    // return false;
                                // }
                                // break;
                        }

                        v5ElementKind = node.ElementIteratorXmlKindNext(v5SubNode);
                    }

                    break;

                case 6:
                    XmlKind v6AttributeKind = node.AttribIteratorXmlKindFirst();
                    while (v6AttributeKind != XmlKind.None)
                    {
                        switch (v6AttributeKind)
                        {
                            // other version: case (XmlKind)StorageDataIdentifier.dataset2090: (no such kind here)
                                // if (!node.AttribIteratorValue(out string value))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v6AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // break;
                                // }

                                // metaData.Name = value;
                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2091: (no such kind here)
                                // if (!node.AttribIteratorValue(out string value1))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v6AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // break;
                                // }

                                // metaData.FilePath = value1;
                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2093: (no such kind here)
                                // if (!node.AttribIteratorValue(out long value2))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v6AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // break;
                                // }

                                // metaData.Variant = value2;
                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2097: (no such kind here)
                                // if (!node.AttribIteratorValue(out bool value2a))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v6AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // break;
                                // }

                                // metaData.IsFirmware = value2a;
                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2261: (no such kind here)
                                // if (!node.AttribIteratorValue(out int value3))
                                // {
                                    // if (!node.AttribIteratorValue(out bool value4))
                                    // {
                                        // metaData.ValidOfVersion = 0;
                                        // FileReportWriter.AddError(node.Name.LocalName, v6AttributeKind, FileReport.ErrorType.InvalidValue);
                                        // break;
                                    // }

                                    // metaData.ValidOfVersion = value4 ? 1 : -1;
                                    // break;
                                // }

                                // metaData.ValidOfVersion = value3;
                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2094: (no such kind here)
                                // if (!node.AttribIteratorValue(out string value3a))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v6AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // break;
                                // }

                                // metaData.Description = value3a;
                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2095: (no such kind here)
                                // if (!node.AttribIteratorValue(out string value4a))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v6AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // break;
                                // }

                                // try
                                // {
                                    // metaData.Color = new DataColor(value4a);
                                // }
                                // catch (Exception exception)
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v6AttributeKind, FileReport.ErrorType.InvalidValue);
                                // }

                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2130: (no such kind here)
                                // if (!node.AttribIteratorValue(out bool value5))
                                // {
                                    // FileReportWriter.AddError(node.Name.LocalName, v6AttributeKind, FileReport.ErrorType.InvalidValue);
                                    // break;
                                // }

                                // metaData.IsHiddenCps = value5;
                                // break;
                        }

                        v6AttributeKind = node.AttribIteratorXmlKindNext();
                    }

                    metaData.ClearHistory();
                    XmlKind v6ElementKind = node.ElementIteratorXmlKindFirst(out YElement v6SubNode);
                    while (v6ElementKind != XmlKind.None)
                    {
                        switch (v6ElementKind)
                        {
                            // other version: case (XmlKind)StorageDataIdentifier.dataset2382: (no such kind here)
                                // ModificationHistoryItem modificationHistoryItem2 = ModificationHistoryItem.CreateFromXml(v6SubNode);
                                // if (modificationHistoryItem2 == null)
                                // {
                                    // return false;
                                // }

                                // metaData.AddModificationToHistory(modificationHistoryItem2);
                                // break;

                            // other version: case (XmlKind)StorageDataIdentifier.dataset2383: (no such kind here)
                                // if (!metaData.Thumbnail.Load(v6SubNode))
                                // {
                                    // return false;
                                // }
                                // break;
                        }

                        v6ElementKind = node.ElementIteratorXmlKindNext(v6SubNode);
                    }

                    break;

                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }

            return true;
        }
        #endregion
    }
}
