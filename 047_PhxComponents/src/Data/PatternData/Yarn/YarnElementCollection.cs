/*
 * Keeps the yarn types, textures, carriers and platings of one pattern project in four
 * dictionaries keyed by Key16, and uses each dictionary as its own lock in the list getters and in
 * the add, remove and replace paths. Adds, removes and replaces go through generic helpers that
 * assign free keys, record undo/redo transaction tasks, mark the project modified and raise a
 * per-kind collection event. The modified mark and the event are skipped while
 * IoStatus.IsLoadingOrCloningActive is set. Process replays recorded tasks for undo and redo by
 * calling those same helpers with clones. Save writes each kind as tagged child nodes under
 * version 1, and Load reads them back straight into the dictionaries without the add path, so
 * loading raises no events and records no tasks.
 */
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Yarn
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Xml.Linq;
    using Components.Data.PatternData.PatternProject;
    using Infrastructure;
    using JetBrains.Annotations;

    /// <summary>
    ///  Encapsulates all yarn elements of a pattern project and ensures synchronization via events.
    /// </summary>
    internal class YarnElementCollection : IYarnElementCollection
    {
        #region Events

        /// <summary>
        /// Each of the four event accessors stores handlers in its matching WeakEvent field rather
        /// than a delegate field; only the FireCollectionChangedEvent overload for that kind
        /// invokes them.
        /// </summary>
        public event EventHandler<EventArgs<YarnCarrierCollectionChangeType, IYarnCarrierData>> YarnCarrierCollectionChanged
        {
            add { this.yarnCarrierCollectionChangedEvent.Add(value); }
            remove { this.yarnCarrierCollectionChangedEvent.Remove(value); }
        }

        /// <summary>
        /// Raised with Added or Removed by AddElement and RemoveElement for platings; there is no
        /// replace path for platings here.
        /// </summary>
        public event EventHandler<EventArgs<YarnPlatingCollectionChangeType, IYarnPlatingData>> YarnPlatingCollectionChanged
        {
            add { this.yarnPlatingCollectionChangedEvent.Add(value); }
            remove { this.yarnPlatingCollectionChangedEvent.Remove(value); }
        }

        /// <summary>
        /// Raised with Added, Removed or Exchanged; Exchanged comes only from ReplaceYarnTexture
        /// and carries the stored instance, not the value that was passed in.
        /// </summary>
        public event EventHandler<EventArgs<YarnTextureCollectionChangeType, IYarnTextureData>> YarnTextureCollectionChanged
        {
            add { this.yarnTextureCollectionChangedEvent.Add(value); }
            remove { this.yarnTextureCollectionChangedEvent.Remove(value); }
        }

        /// <summary>
        /// Raised for yarn types, including the Added event when GetLocalDefaultYarnType first
        /// creates the default type.
        /// </summary>
        public event EventHandler<EventArgs<YarnTypeCollectionChangeType, IYarnTypeData>> YarnTypeCollectionChanged
        {
            add { this.yarnTypeCollectionChangedEvent.Add(value); }
            remove { this.yarnTypeCollectionChangedEvent.Remove(value); }
        }

        #endregion // Events

        #region Constants

        /// <summary>
        /// Fixed identity of the project's local default yarn type. GetLocalDefaultYarnType
        /// searches for its Guid, so an element saved with this id is found again after loading
        /// instead of a second default being created.
        /// </summary>
        private static readonly YarnId defaultYarnTypeYarnId = new(new Guid("23AA0D2D-AA35-4DF8-9146-237D53B542C3"), YarnElementKind.YarnType);

        #endregion // Constants

        #region Fields

        /// <summary>
        /// Owning project; every SetModified call in this class is forwarded to it, and both
        /// PatternProject properties return it.
        /// </summary>
        private readonly PatternProjectData patternProject;
        /// <summary>
        /// One WeakEvent per element kind, so subscribers to one kind never receive notifications
        /// for another.
        /// </summary>
        private readonly WeakEvent yarnCarrierCollectionChangedEvent = new();
        private readonly WeakEvent yarnPlatingCollectionChangedEvent = new();
        private readonly WeakEvent yarnTextureCollectionChangedEvent = new();
        private readonly WeakEvent yarnTypeCollectionChangedEvent = new();
        /// <summary>
        /// Keys are unique only within one dictionary: a carrier and a yarn type may both have key
        /// 1. Each dictionary is also the lock object for its own kind, so locking one kind never
        /// blocks the others.
        /// </summary>
        private readonly Dictionary<Key16, YarnCarrierData> yarnCarriers = new Dictionary<Key16, YarnCarrierData>();
        private readonly Dictionary<Key16, YarnPlatingData> yarnPlatings = new Dictionary<Key16, YarnPlatingData>();
        private readonly Dictionary<Key16, YarnTextureData> yarnTextures = new Dictionary<Key16, YarnTextureData>();
        private readonly Dictionary<Key16, YarnTypeData> yarnTypes = new Dictionary<Key16, YarnTypeData>();
        /// <summary>
        /// Cached default yarn type, null until GetLocalDefaultYarnType first runs. RemoveElement
        /// compares elements against this reference to refuse removal, so the protection only
        /// applies once the cache is set.
        /// </summary>
        private IYarnTypeData defaultYarnType;

        #endregion // Fields

        #region Constructors and Destructors

        /// <summary>
        /// Only stores the owner; the dictionaries start empty and are filled through Load or the
        /// Add methods.
        /// </summary>
        public YarnElementCollection([NotNull] PatternProjectData patternProject)
        {
            this.patternProject = patternProject;
        }

        #endregion // Constructors and Destructors

        #region Properties
        #region Implementation of IYarnElementCollection
        /// <summary>
        /// Gets the pattern project this element belongs to.
        /// </summary>
        IPatternProjectData IYarnElementCollection.PatternProject => this.patternProject;

        /// <summary>
        /// Gets all yarn carriers.
        /// </summary>
        public IReadOnlyList<IYarnCarrierData> YarnCarriers
        {
            // Copies the values into a new list while holding the lock, so callers can enumerate
            // the result while other threads add or remove. The list holds the same element
            // instances, so edits through it change the stored data.
            get
            {
                lock (this.yarnCarriers)
                {
                    return this.yarnCarriers.Values.ToList();
                }
            } 
        }

        /// <summary>
        /// Gets all yarn platings.
        /// </summary>
        public IReadOnlyList<IYarnPlatingData> YarnPlatings
        {
            // Returns a snapshot under the platings lock; later adds or removes do not show up in
            // a list already returned.
            get
            {
                lock (this.yarnPlatings)
                {
                    return this.yarnPlatings.Values.ToList();
                }
            }
        }

        /// <summary>
        /// Gets all yarn textures.
        /// </summary>
        public IReadOnlyList<IYarnTextureData> YarnTextures
        {
            // Returns a snapshot under the textures lock, in the dictionary's value order.
            get
            {
                lock (this.yarnTextures)
                {
                    return this.yarnTextures.Values.ToList();
                }
            }
        }

        /// <summary>
        /// Gets all yarn types.
        /// </summary>
        public IReadOnlyList<IYarnTypeData> YarnTypes
        {
            // Returns a snapshot under the yarn types lock; the default yarn type appears here
            // only after it has been loaded or created.
            get
            {
                lock (this.yarnTypes)
                {
                    return this.yarnTypes.Values.ToList();
                }
            }
        }
        #endregion // Implementation of IYarnElementCollection

        #region .Internals
        /// <summary>
        ///  Gets the pattern project.
        /// </summary>
        [NotNull]
        internal PatternProjectData PatternProject => this.patternProject;

        #endregion // .Internals
        #endregion // Properties

        #region Methods
        #region Implementation of IYarnElementCollection
        /// <summary>
        /// Gets (or creates and adds) local default used yarn type.
        /// The ID of the project's local default yarn type is predefined.
        /// This function is deterministic i.e. during each session the same default yarn type is returned.
        /// </summary>
        /// <returns>Local default used yarn type.</returns>
        public IYarnTypeData GetLocalDefaultYarnType()
        {
            // try local default yarn type buffer
            if (this.defaultYarnType == null)
            {
                // try loaded data
                this.defaultYarnType = this.GetYarnType(YarnElementCollection.defaultYarnTypeYarnId.Guid);
                // Not in the cache and not in the loaded data: a new yarn type is built with the
                // fixed Guid, so later lookups and later saves keep the same identity.
                if (this.defaultYarnType == null)
                {
                    // create new data
                    this.defaultYarnType = new YarnTypeData
                    {
                        Id = YarnElementCollection.defaultYarnTypeYarnId.Guid
                    };
                    // Defaults are applied before the name, so the translated name set next is not
                    // overwritten by InitDefaults.
                    this.defaultYarnType.InitDefaults();
                    this.defaultYarnType.MetaData.Name = Translation.TranslationManager.Translation["YarnTypeDefault_Name"].ToString();
                    // Added through the normal path, so it gets the next free key, records an
                    // Added transaction task and, unless loading or cloning, marks the project
                    // modified and raises an Added event. The return value is ignored, so if the
                    // dictionary is full the cache still holds an element that is not in the
                    // collection.
                    this.AddYarnType(this.defaultYarnType);
                }
            }

            // Later calls return the cached instance without searching again, even if the
            // dictionary has changed since.
            return this.defaultYarnType;
        }

        /// <summary>
        /// Gets the yarn type with the specified key.
        /// </summary>
        public IYarnTypeData GetYarnType(Key16 key)
        {
            // Direct hash lookup; an absent key yields null because the values are reference
            // types.
            return this.yarnTypes.GetValueOrDefault(key);
        }

        /// <summary>
        /// Gets the yarn type with the specified GUID.
        /// </summary>
        public IYarnTypeData GetYarnType(Guid guid)
        {
            // Linear scan by Guid. When nothing matches, FirstOrDefault returns a default
            // KeyValuePair whose Value is null, so the method returns null rather than throwing.
            return this.yarnTypes.FirstOrDefault(itm => itm.Value.Id == guid).Value;
        }

        /// <summary>
        /// Gets the yarn texture with the specified key.
        /// </summary>
        public IYarnTextureData GetYarnTexture(Key16 key)
        {
            // Returns null for an unknown key; no lock is taken for this read.
            return this.yarnTextures.GetValueOrDefault(key);
        }

        /// <summary>
        /// Gets the yarn carrier with the specified key.
        /// </summary>
        public IYarnCarrierData GetYarnCarrier(Key16 key)
        {
            // Returns null for an unknown key; keys are only unique among carriers.
            return this.yarnCarriers.GetValueOrDefault(key);
        }

        /// <summary>
        /// Gets the yarn plating with the specified key.
        /// </summary>
        public IYarnPlatingData GetYarnPlating(Key16 key)
        {
            // Returns null for an unknown key; keys are only unique among platings.
            return this.yarnPlatings.GetValueOrDefault(key);
        }
        #region Dalranix.Cps.YarnData - New Element creators

        /// <summary>
        /// Creates a new yarn type instance.
        /// </summary>
        IYarnTypeData IYarnElementCollection.CreateNewYarnType()
        {
            // Each creator returns a new element with a Created history entry, but nothing is
            // added to the collection; the caller must still pass it to the matching Add method.
            return this.CreateNewYarnType();
        }

        /// <summary>
        /// Creates a new yarn texture instance.
        /// </summary>
        IYarnTextureData IYarnElementCollection.CreateNewYarnTexture()
        {
            return this.CreateNewYarnTexture();
        }

        /// <summary>
        /// Creates a new yarn carrier instance.
        /// </summary>
        IYarnCarrierData IYarnElementCollection.CreateNewYarnCarrier()
        {
            return this.CreateNewYarnCarrier();
        }

        /// <summary>
        /// Creates a new yarn plating instance.
        /// </summary>
        IYarnPlatingData IYarnElementCollection.CreateNewYarnPlating()
        {
            return this.CreateNewYarnPlating();
        }
        #endregion // Dalranix.Cps.YarnData - New Element creators

        #region .Add
        /// <summary>
        /// Adds the specified yarn type.
        /// <para>
        /// Assigns a new key,
        /// if the element has one already it will be replaced.
        /// </para>
        /// </summary>
        /// <param name="yarnType"> The type. </param>
        public bool AddYarnType(IYarnTypeData yarnType)
        {
            // Casts to the concrete class, so any other IYarnTypeData implementation throws
            // InvalidCastException. A nonzero key is kept as it is and only a key of 0 gets a new
            // one. If the key is already taken, the call returns false.
            return this.AddYarnType((YarnTypeData)yarnType);
        }

        /// <summary>
        /// Adds the specified yarn texture.
        /// <para>
        /// Assigns a new key, if the element has one already it will be replaced.
        /// </para>
        /// </summary>
        public bool AddYarnTexture(IYarnTextureData yarnTexture)
        {
            // Same cast-and-forward as for yarn types; returns false on a key collision or a full
            // dictionary.
            return this.AddYarnTexture((YarnTextureData)yarnTexture);
        }

        /// <summary>
        /// Adds the specified yarn carrier.
        /// <para>
        /// Assigns a new key, if the element has one already it will be replaced.
        /// </para>
        /// </summary>
        public bool AddYarnCarrier(IYarnCarrierData yarnCarrier)
        {
            // Same cast-and-forward for carriers; the carrier keeps a nonzero key it already has.
            return this.AddYarnCarrier((YarnCarrierData)yarnCarrier);
        }

        /// <summary>
        /// Adds the specified yarn plating.
        /// <para>
        /// Assigns a new key, if the element has one already it will be replaced.
        /// </para>
        /// </summary>
        public bool AddYarnPlating(IYarnPlatingData yarnPlating)
        {
            // Same cast-and-forward for platings; a zero key is replaced by the smallest free
            // plating key.
            return this.AddYarnPlating((YarnPlatingData)yarnPlating);
        }
        #endregion // .Add

        #region .Remove
        /// <summary>
        /// Removes the specified element.
        /// </summary>
        /// <param name="element"> The element. </param>
        public bool RemoveElement(IYarnBaseElementData element)
        {
            // Removal is by key and kind, not by reference, so any stored element with the same
            // key and kind is removed, even a different instance.
            return this.RemoveElement(new YarnKey(element.Key, element.ElementKind));
        }

        /// <summary>
        /// Removes the specified element.
        /// </summary>
        /// <param name="key"> The Yarn key. </param>
        public bool RemoveElement(YarnKey key)
        {
            // An Empty or unknown kind returns false, whereas GetNextFreeKey throws for the same
            // input.
            switch (key.Kind)
            {
                case YarnElementKind.YarnCarrier:
                    return this.RemoveElement(this.yarnCarriers, key.Key);

                case YarnElementKind.Plating:
                    return this.RemoveElement(this.yarnPlatings, key.Key);

                case YarnElementKind.YarnTexture:
                    return this.RemoveElement(this.yarnTextures, key.Key);

                case YarnElementKind.YarnType:
                    return this.RemoveElement(this.yarnTypes, key.Key);
                
                default:
                    return false;
            }
        }
        #endregion // .Remove

        #region .GetNextFreeKey
        /// <summary>
        /// Gets the next free key.  
        /// <para>
        /// The key is unique per data type not overall.
        /// </para>
        /// </summary>
        /// <param name="yarnElementKind"> Kind of yarn element. </param>
        public Key16 GetNextFreeKey(YarnElementKind yarnElementKind)
        {
            // Delegates to the generic probe for the dictionary of the given kind, so the result
            // is only free within that kind.
            Key16 nextFreeKey;
            switch (yarnElementKind)
            {
                case YarnElementKind.YarnCarrier:
                    nextFreeKey = this.GetNextFreeKey(this.yarnCarriers);
                    break;
                case YarnElementKind.Plating:
                    nextFreeKey = this.GetNextFreeKey(this.yarnPlatings);
                    break;
                case YarnElementKind.YarnTexture:
                    nextFreeKey = this.GetNextFreeKey(this.yarnTextures);
                    break;
                case YarnElementKind.YarnType:
                    nextFreeKey = this.GetNextFreeKey(this.yarnTypes);
                    break;
                default:
                    // Empty and any unknown kind are rejected with an exception rather than an
                    // Empty key.
                    throw new ArgumentException($"{yarnElementKind} is not valid.");
            }

            return nextFreeKey;
        }
        #endregion // .GetNextFreeKey

        #region Replace
        /// <summary>
        /// Explicit interface entries cast to the concrete data class and forward to the public
        /// replace methods; only types and textures can be replaced.
        /// </summary>
        bool IYarnElementCollection.ReplaceYarnType(IYarnTypeData yarnTypeData, bool isUpdate)
        {
            return this.ReplaceYarnType((YarnTypeData)yarnTypeData, isUpdate);
        }

        bool IYarnElementCollection.ReplaceYarnTexture(IYarnTextureData yarnTextureData, bool isUpdate)
        {
            return this.ReplaceYarnTexture((YarnTextureData)yarnTextureData, isUpdate);
        }
        #endregion // Replace

        #region GetElement
        /// <summary>
        /// Returns the element with GUID specific data.
        /// </summary>
        /// <param name="yarnId"> The yarn id. </param>
        /// <returns> </returns>
        public IYarnBaseElementData GetElement(YarnId yarnId)
        {
            // Guid lookups are linear scans of one dictionary. FirstOrDefault on an empty match
            // gives a default pair, so Value is null. Empty and unknown kinds also return null.
            switch (yarnId.Kind)
            {
                case YarnElementKind.YarnCarrier:
                    return this.yarnCarriers.Where(itm => itm.Value.Id == yarnId.Guid).FirstOrDefault().Value;
                case YarnElementKind.Plating:
                    return this.yarnPlatings.Where(itm => itm.Value.Id == yarnId.Guid).FirstOrDefault().Value;
                case YarnElementKind.YarnTexture:
                    return this.yarnTextures.Where(itm => itm.Value.Id == yarnId.Guid).FirstOrDefault().Value;
                case YarnElementKind.YarnType:
                    return this.yarnTypes.Where(itm => itm.Value.Id == yarnId.Guid).FirstOrDefault().Value;
                case YarnElementKind.Empty:
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns the element with key specific data.
        /// </summary>
        /// <param name="yarnKey"> The yarn key. </param>
        /// <returns> </returns>
        public IYarnBaseElementData GetElement(YarnKey yarnKey)
        {
            // Hash lookup in the dictionary of the key's kind; a missing key or an Empty or
            // unknown kind breaks out to the final null.
            switch (yarnKey.Kind)
            {
                case YarnElementKind.YarnCarrier:
                    if (this.yarnCarriers.TryGetValue(yarnKey.Key, out var carrierData))
                    {
                        return carrierData;
                    }
                    break;
                case YarnElementKind.Plating:
                    if (this.yarnPlatings.TryGetValue(yarnKey.Key, out var platingData))
                    {
                        return platingData;
                    }
                    break;
                case YarnElementKind.YarnTexture:
                    if (this.yarnTextures.TryGetValue(yarnKey.Key, out var textureData))
                    {
                        return textureData;
                    }
                    break;
                case YarnElementKind.YarnType:
                    if (this.yarnTypes.TryGetValue(yarnKey.Key, out var typeData))
                    {
                        return typeData;
                    }
                    break;
            }
            return null;
        }
        #endregion // GetElement

        #region IXmlSerialization
        /// <summary>
        /// Saves this data to the given storage node.
        /// </summary>
        /// <param name="schema"> The storage schema for version control. </param>
        /// <param name="targetNode"> The target node. </param>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema decides the format per dataset. -1 means this dataset is not written and
            // returns null, 1 writes all four kinds, and any other value throws
            // VersionNotFoundException.
            var saveInternalVersion = schema[StorageDataIdentifier.dataset349];
            switch (saveInternalVersion)
            {
                case -1:
                    return null;
                case 1:
                    // save types
                    foreach (var itm in this.yarnTypes.Values)
                    {
                        // The tag names p0, p2, p3 and p4 must stay in step with the XmlKind cases
                        // in Load. Writing order is types, textures, carriers, platings.
                        targetNode.Add(itm.Save(schema, new YElement("p0")));
                    }
                    // save textures
                    foreach (var itm in this.yarnTextures.Values)
                    {
                        targetNode.Add(itm.Save(schema, new YElement("p2")));
                    }
                    // save carriers
                    foreach (var itm in this.yarnCarriers.Values)
                    {
                        targetNode.Add(itm.Save(schema, new YElement("p3")));
                    }
                    // save platings
                    foreach (var itm in this.yarnPlatings.Values)
                    {
                        targetNode.Add(itm.Save(schema, new YElement("p4")));
                    }
                    // save node version, if something has been saved
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        // The version attribute is written only when something was added. An empty
                        // collection leaves the node bare, so Load would later read no version
                        // from it.
                        targetNode.SetAttributeValue("v", saveInternalVersion);
                    }
                    break;
                default:
                    throw new VersionNotFoundException(this.GetType().FullName + ": " + saveInternalVersion);
            }
            // Example: one yarn type produces a p0 child and v=1, so the node is returned. With an
            // empty collection no attribute is set, so null is returned unless the caller's node
            // already carried attributes.
            return targetNode.HasAttributes ? targetNode : null;
        }

        /// <summary>
        /// Loads this data from a XML storage node.
        /// </summary>
        /// <param name="node"> The XML storage node. </param>
        public bool Load(YElement node)
        {
            // Version -1 is reported as a wrong node and fails. Any unsupported version only logs
            // an error and still returns true with nothing loaded.
            var nodeVersion = node.VersionAttribute();
            switch (nodeVersion)
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                case 1:
                    // load yarn data elements
                    for (var resultObjType = node.ElementIteratorXmlKindFirst(out var subNode); resultObjType != XmlKind.None; resultObjType = node.ElementIteratorXmlKindNext(subNode))
                    {
                        switch (resultObjType)
                        {
                            case XmlKind.XmlKind_321230: // p0
                                // The first child that fails aborts the whole load with false.
                                // Elements loaded before it stay in the dictionaries.
                                if (!this.LoadElement<YarnTypeData>(subNode))
                                {
                                    return false;
                                }

                                break;
                            case XmlKind.XmlKind_321286: // p2
                                if (!this.LoadElement<YarnTextureData>(subNode))
                                {
                                    return false;
                                }

                                break;

                            case XmlKind.XmlKind_321323: // p3
                                if (!this.LoadElement<YarnCarrierData>(subNode))
                                {
                                    return false;
                                }

                                break;
                            case XmlKind.XmlKind_321360: // p4
                                if (!this.LoadElement<YarnPlatingData>(subNode))
                                {
                                    return false;
                                }

                                break;
                            default:
                                // Unknown child nodes are reported as ignored and skipped, so
                                // newer files with extra children still load.
                                FileReportWriter.AddWarning(node.Name.LocalName, subNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    break;
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;
            }
            return true;
        }
        #endregion // IXmlSerialization

        #region Dalranix.Cps.YarnData - Processing
        /// <summary>
        /// Processes the specified data task reference.
        /// </summary>
        /// <param name="dataTaskRef"> The data task reference. </param>
        /// <param name="processType"> Type of the process. </param>
        public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Both the change-type enum in Property and the generic task type must match. A pair
            // that matches neither branch does nothing.
            if (dataTaskRef.Property is YarnTypeCollectionChangeType yarnTypeCollectionChanged && dataTaskRef is IDataTaskRef<YarnTypeData> refYarnType)
            {
                switch (yarnTypeCollectionChanged)
                {
                    // For Added, Undo removes by the key of NewValue. Any other process type
                    // re-adds a clone, so the value kept in the task is never placed into the
                    // collection and changed later.
                    case YarnTypeCollectionChangeType.Added:
                        if (processType == ProcessType.Undo)
                            this.RemoveElement(refYarnType.NewValue);
                        else
                            this.AddElement(this.yarnTypes, refYarnType.NewValue.PhxClone());
                        break;
                    // For Removed the roles flip: Redo removes again, and any other process type
                    // restores a clone of OldValue under its stored key.
                    case YarnTypeCollectionChangeType.Removed:
                        if (processType == ProcessType.Redo)
                            this.RemoveElement(refYarnType.OldValue);
                        else
                            this.AddElement(this.yarnTypes, refYarnType.OldValue.PhxClone());
                        break;
                    // For Exchanged, Undo copies OldValue back and any other process type copies
                    // NewValue. A null value is skipped. isUpdate false adds a Changed history
                    // entry to the task's value before it is copied.
                    case YarnTypeCollectionChangeType.Exchanged:
                        if (processType == ProcessType.Undo)
                        {
                            if (refYarnType.OldValue != null)
                                this.ReplaceYarnType(refYarnType.OldValue, false);
                        }
                        else if (refYarnType.NewValue != null)
                            this.ReplaceYarnType(refYarnType.NewValue, false);
                        break;
                }
            }
            else if (dataTaskRef.Property is YarnTextureCollectionChangeType yarnTextCollectionChanged && dataTaskRef is IDataTaskRef<YarnTextureData> texTaskRef)
            {
                switch (yarnTextCollectionChanged)
                {
                    // Texture replay mirrors the yarn type branch, using the textures dictionary
                    // and ReplaceYarnTexture.
                    case YarnTextureCollectionChangeType.Added:
                        if (processType == ProcessType.Undo)
                            this.RemoveElement(texTaskRef.NewValue);
                        else
                            this.AddElement(this.yarnTextures, texTaskRef.NewValue.PhxClone());
                        break;
                    case YarnTextureCollectionChangeType.Removed:
                        if (processType == ProcessType.Redo)
                            this.RemoveElement(texTaskRef.OldValue);
                        else
                            this.AddElement(this.yarnTextures, texTaskRef.OldValue.PhxClone());
                        break;
                    case YarnTextureCollectionChangeType.Exchanged:
                        if (processType == ProcessType.Undo)
                        {
                            if (texTaskRef.OldValue != null)
                                this.ReplaceYarnTexture(texTaskRef.OldValue, false);
                        }
                        else if (texTaskRef.NewValue != null)
                            this.ReplaceYarnTexture(texTaskRef.NewValue, false);
                        break;
                }
            }
            else if (dataTaskRef.Property is YarnCarrierCollectionChangeType yarnCarrCollectionChanged && dataTaskRef is IDataTaskRef<YarnCarrierData> carrierTaskRef)
            {
                // Carriers are only replayed for Added and Removed; any other change type is
                // ignored.
                switch (yarnCarrCollectionChanged)
                {
                    case YarnCarrierCollectionChangeType.Added:
                        if (processType == ProcessType.Undo)
                            this.RemoveElement(carrierTaskRef.NewValue);
                        else
                            this.AddElement(this.yarnCarriers, carrierTaskRef.NewValue.PhxClone());
                        break;
                    case YarnCarrierCollectionChangeType.Removed:
                        if (processType == ProcessType.Redo)
                            this.RemoveElement(carrierTaskRef.OldValue);
                        else
                            this.AddElement(this.yarnCarriers, carrierTaskRef.OldValue.PhxClone());
                        break;
                }
            }
            else if (dataTaskRef.Property is YarnPlatingCollectionChangeType yarnPlatCollectionChanged && dataTaskRef is IDataTaskRef<YarnPlatingData> platingTaskRef)
            {
                // Platings, like carriers, only replay Added and Removed.
                switch (yarnPlatCollectionChanged)
                {
                    case YarnPlatingCollectionChangeType.Added:
                        if (processType == ProcessType.Undo)
                            this.RemoveElement(platingTaskRef.NewValue);
                        else
                            this.AddElement(this.yarnPlatings, platingTaskRef.NewValue.PhxClone());
                        break;
                    case YarnPlatingCollectionChangeType.Removed:
                        if (processType == ProcessType.Redo)
                            this.RemoveElement(platingTaskRef.OldValue);
                        else
                            this.AddElement(this.yarnPlatings, platingTaskRef.OldValue.PhxClone());
                        break;
                }
            }
        }
        #endregion // Dalranix.Cps.YarnData - Processing
        #endregion // Implementation of IYarnElementCollection
        #endregion // Methods
        #region .Internals
        /// <summary>
        /// Lets elements mark the owning project modified through their collection.
        /// </summary>
        internal void SetModified()
        {
            this.patternProject.SetModified();
        }

        #region Dalranix.Cps.YarnData - .Add
        /// <summary>
        /// Typed add used by the interface overload; the element must be non-null because
        /// AddElement reads its key at once.
        /// </summary>
        internal bool AddYarnCarrier([NotNull] YarnCarrierData yarnCarrier)
        {
            return this.AddElement(this.yarnCarriers, yarnCarrier);
        }

        internal bool AddYarnPlating([NotNull] YarnPlatingData yarnPlating)
        {
            return this.AddElement(this.yarnPlatings, yarnPlating);
        }

        internal bool AddYarnTexture([NotNull] YarnTextureData yarnTexture)
        {
            return this.AddElement(this.yarnTextures, yarnTexture);
        }

        /// <summary>
        /// Also called for the default yarn type created in GetLocalDefaultYarnType.
        /// </summary>
        internal bool AddYarnType([NotNull] YarnTypeData yarnType)
        {
            return this.AddElement(this.yarnTypes, yarnType);
        }
        #endregion // Dalranix.Cps.YarnData - .Add

        #region Dalranix.Cps.YarnData - .CreateNew
        /// <summary>
        /// Records a Created history entry on a new element without adding it; the key is left for
        /// AddElement to assign.
        /// </summary>
        private YarnTypeData CreateNewYarnType()
        {
            var element = new YarnTypeData();
            element.MetaData.AddModificationToHistory(ModificationHistory.ModificationHistoryClassification.Created);
            return element;
        }

        private YarnTextureData CreateNewYarnTexture()
        {
            var element = new YarnTextureData();
            element.MetaData.AddModificationToHistory(ModificationHistory.ModificationHistoryClassification.Created);
            return element;
        }

        private YarnCarrierData CreateNewYarnCarrier()
        {
            var element = new YarnCarrierData();
            element.MetaData.AddModificationToHistory(ModificationHistory.ModificationHistoryClassification.Created);
            return element;
        }

        private YarnPlatingData CreateNewYarnPlating()
        {
            var element = new YarnPlatingData();
            element.MetaData.AddModificationToHistory(ModificationHistory.ModificationHistoryClassification.Created);
            return element;
        }
        #endregion // Dalranix.Cps.YarnData - .CreateNew

        #region Dalranix.Cps.YarnData - .TransactionTask
        /// <summary>
        /// Adds a task to the manager task list if a transaction is open.
        /// </summary>
        /// <typeparam name="T"> The type of the changed object. </typeparam>
        /// <param name="oldValue"> The old value (deep clone) of the object. </param>
        /// <param name="newValue"> The new value (deep clone) of the object. </param>
        /// <param name="property"> The specific property of the changed object. </param>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // When there is no transaction manager instance, nothing is recorded. Whether a task
            // is stored depends on the manager having an open transaction.
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }
        #endregion // Dalranix.Cps.YarnData - .TransactionTask

        #region Dalranix.Cps.YarnData - .Remove
        /// <summary>
        /// Lookup, the default-type check and removal happen under the dictionary's lock, so no
        /// other locked operation sees the element half removed.
        /// </summary>
        private bool RemoveElement<T>(Dictionary<Key16, T> dictionary, Key16 key)
            where T : YarnBaseElementData, IPhxCloneable<T>
        {
            T element;
            lock (dictionary)
            {
                if (!dictionary.TryGetValue(key, out element))
                {
                    return false;
                }

                // default yarn type cannot be removed
                if (element == this.defaultYarnType)
                {
                    return false;
                }

                dictionary.Remove(key);
            }
            // The yarn type value is the fallback; for an Empty kind it stays unchanged.
            var type = YarnTypeCollectionChangeType.Removed as Enum;
            switch (element.ElementKind)
            {
                case YarnElementKind.YarnType:
                    type = YarnTypeCollectionChangeType.Removed;
                    break;
                case YarnElementKind.YarnCarrier:
                    type = YarnCarrierCollectionChangeType.Removed;
                    break;
                case YarnElementKind.Plating:
                    type = YarnPlatingCollectionChangeType.Removed;
                    break;
                case YarnElementKind.YarnTexture:
                    type = YarnTextureCollectionChangeType.Removed;
                    break;
            }

            // While loading or cloning, the element is still removed and true is returned. No task
            // is recorded, the project is not marked modified and no event is raised.
            if (!IoStatus.IsLoadingOrCloningActive)
            {
                // Recorded as an old value with a null new value; Process uses OldValue for this
                // Removed task to restore the element on undo.
                this.AddTransactionTask(element, null as T, type);
                this.patternProject.SetModified();

                switch (element.ElementKind)
                {
                    case YarnElementKind.YarnType:
                        FireCollectionChangedEvent(YarnTypeCollectionChangeType.Removed, element as IYarnTypeData);
                        break;
                    case YarnElementKind.YarnCarrier:
                        FireCollectionChangedEvent(YarnCarrierCollectionChangeType.Removed, element as IYarnCarrierData);
                        break;
                    case YarnElementKind.Plating:
                        FireCollectionChangedEvent(YarnPlatingCollectionChangeType.Removed, element as IYarnPlatingData);
                        break;
                    case YarnElementKind.YarnTexture:
                        FireCollectionChangedEvent(YarnTextureCollectionChangeType.Removed, element as IYarnTextureData);
                        break;
                }
            }

            return true;
        }
        #endregion // Dalranix.Cps.YarnData - .Remove

        #region .GetNextFreeKey
        /// <summary>
        /// Probes keys 1 to 65534 and returns the smallest one not in use. 0 is never handed out
        /// because it means no key. Example: with keys 1, 2 and 4 used, it returns 3. If all of
        /// them are used, it returns Key16.Empty. It runs without taking the dictionary's lock.
        /// </summary>
        private Key16 GetNextFreeKey<T>(Dictionary<Key16, T> dictionary) where T : YarnBaseElementData
        {
            for (ushort i = 1; i < ushort.MaxValue; ++i)
            {
                if (!dictionary.ContainsKey(new Key16(i)))
                {
                    return new Key16(i);
                }
            }
            return Key16.Empty;
        }
        #endregion // .GetNextFreeKey

        #region .Add
        private bool AddElement<T>(Dictionary<Key16, T> dictionary, T element)
            where T : YarnBaseElementData, IPhxCloneable<T>
        {
            // A key of 0 marks an unkeyed element. The new key is chosen before the lock is taken.
            // A nonzero key is kept even if it is already used.
            if (element.Key.Key == 0)
            {
                // no key, create a new unique one
                element.Key = this.GetNextFreeKey(dictionary);
            }
            // Runs before the lock and before the capacity and duplicate checks, so it also
            // happens for an element that is then rejected.
            element.Relocate(this);

            lock (dictionary)
            {
                // Capacity guard: at 65535 or more entries the add fails with false before TryAdd.
                if (dictionary.Count >= ushort.MaxValue)
                {
                    return false;
                }

                // A duplicate key is rejected without replacing the stored element, so no task or
                // event follows. Example: adding key 5 when 5 is taken returns false.
                if (!dictionary.TryAdd(element.Key, element))
                {
                    return false;
                }
            }
            // The yarn type value is the fallback; for an Empty kind it stays unchanged.
            var type = YarnTypeCollectionChangeType.Added as Enum;
            switch (element.ElementKind)
            {
                case YarnElementKind.YarnType:
                    type = YarnTypeCollectionChangeType.Added;
                    break;
                case YarnElementKind.YarnCarrier:
                    type = YarnCarrierCollectionChangeType.Added;
                    break;
                case YarnElementKind.Plating:
                    type = YarnPlatingCollectionChangeType.Added;
                    break;
                case YarnElementKind.YarnTexture:
                    type = YarnTextureCollectionChangeType.Added;
                    break;
            }
            
            // The task stores a clone, so later edits to the live element do not change what redo
            // re-adds. Unlike the remove path, this runs even while loading or cloning is active.
            this.AddTransactionTask(null as T, element.PhxClone(), type);

            // The modified mark and the Added event are skipped during loading or cloning; the
            // element is still stored and true is returned.
            if (!IoStatus.IsLoadingOrCloningActive)
            {
                this.patternProject.SetModified();

                switch (element.ElementKind)
                {
                    case YarnElementKind.YarnType:
                        FireCollectionChangedEvent(YarnTypeCollectionChangeType.Added, element as IYarnTypeData);
                        break;
                    case YarnElementKind.YarnCarrier:
                        FireCollectionChangedEvent(YarnCarrierCollectionChangeType.Added, element as IYarnCarrierData);
                        break;
                    case YarnElementKind.Plating:
                        FireCollectionChangedEvent(YarnPlatingCollectionChangeType.Added, element as IYarnPlatingData);
                        break;
                    case YarnElementKind.YarnTexture:
                        FireCollectionChangedEvent(YarnTextureCollectionChangeType.Added, element as IYarnTextureData);
                        break;
                }
            }

            return true;
        }
        #endregion // .Add

        #region Dalranix.Cps.YarnData - .Replace
        /// <summary>
        /// Replaces the specified element,
        /// the element with the same key will be replaced by the new one.
        /// </summary>
        /// <param name="yarnTypeData"> The type. </param>
        /// <param name="isUpdate"> In a update case a history entry should not been written. </param>
        public bool ReplaceYarnType(YarnTypeData yarnTypeData, bool isUpdate)
        {
            // A key of 0 cannot be in the dictionary, so it fails before locking.
            if (yarnTypeData.Key.Key == 0)
            {
                return false;
            }
            YarnTypeData destinationYarnType;

            // in Dalranix.Cps.Production the data may be altered while the user sees the content,
            // to avoid race conditions we do a classic lock
            lock (this.yarnTypes)
            {
                if (!this.yarnTypes.TryGetValue(yarnTypeData.Key, out destinationYarnType))
                {
                    return false;
                }

                // The passed data and the stored element are the same instance, so copying would
                // be a no-op. It is rejected without history, task or event.
                if (ReferenceEquals(yarnTypeData, destinationYarnType))
                {
                    // this may happen because of event handling in UI
                    return false;
                }

                // add history only on non updates to prevent duplicate entries
                if (!isUpdate)
                {
                    // The history entry is added to the incoming value before CopyTo runs, and
                    // only when isUpdate is false.
                    yarnTypeData.MetaDataInternal.AddModificationToHistory(new Phx.Components.Data.PatternData.ModificationHistory.ModificationHistoryItem(Phx.Components.Data.PatternData.ModificationHistory.ModificationHistoryClassification.Changed));
                }

                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    // Both clones are taken before CopyTo, so the old clone holds the state before
                    // the replace, which undo restores through Process.
                    this.AddTransactionTask(destinationYarnType.PhxClone(), yarnTypeData.PhxClone(), YarnTypeCollectionChangeType.Exchanged);
                }

                // we block the Changed events and send just one at end to inform the subscribers
                var loadingOrCloningActive = IoStatus.IsLoadingOrCloningActive;
                if (!loadingOrCloningActive)
                {
                    IoStatus.IsLoadingOrCloningActive = true;
                }

                // The stored element keeps its own sort index. Example: stored index 3 and
                // incoming 7 leaves the element at 3 after the copy.
                var index = destinationYarnType.MetaData.SortIndexForToolWindowsInProject;
                // Copies into the stored instance rather than swapping dictionary entries, so code
                // holding that instance sees the new content.
                yarnTypeData.CopyTo(destinationYarnType);
                destinationYarnType.MetaData.SortIndexForToolWindowsInProject = index;

                if (!loadingOrCloningActive)
                {
                    IoStatus.IsLoadingOrCloningActive = false;
                }
            }

            // event usage is now outside the lock to prevent races while operating with the UI
            if (!IoStatus.IsLoadingOrCloningActive)
            {
                this.patternProject.SetModified();
                this.FireCollectionChangedEvent(YarnTypeCollectionChangeType.Exchanged, destinationYarnType);
            }

            // Also returns true when called during loading or cloning, even though no task or
            // event was produced then.
            return true;
        }

        /// <summary>
        /// Replaces the specified element,
        /// the element with the same key will be replaced by the new one.
        /// </summary>
        public bool ReplaceYarnTexture(YarnTextureData yarnTextureData, bool isUpdate)
        {
            // Textures follow the same steps as ReplaceYarnType: zero-key and same-instance
            // rejection, history, clone task, flag-guarded copy with the sort index kept, then one
            // Exchanged event.
            if (yarnTextureData.Key.Key == 0)
            {
                return false;
            }
            YarnTextureData destinationYarnTexture;

            // in Dalranix.Cps.Production the data may be altered while the user sees the content,
            // to avoid race conditions we do a classic lock
            lock (this.yarnTextures)
            {
                if (!this.yarnTextures.TryGetValue(yarnTextureData.Key, out destinationYarnTexture))
                {
                    return false;
                }

                if (ReferenceEquals(yarnTextureData, destinationYarnTexture))
                {
                    // this may happen because of event handling in UI
                    return false;
                }

                // add history only on non updates to prevent duplicate entries
                if (!isUpdate)
                {
                    yarnTextureData.MetaDataInternal.AddModificationToHistory(new Phx.Components.Data.PatternData.ModificationHistory.ModificationHistoryItem(Phx.Components.Data.PatternData.ModificationHistory.ModificationHistoryClassification.Changed));
                }

                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    // The old and new texture states are cloned before the copy so undo restores
                    // the earlier content.
                    this.AddTransactionTask(destinationYarnTexture.PhxClone(), yarnTextureData.PhxClone(), YarnTextureCollectionChangeType.Exchanged);
                }

                // we block the Changed events and send just one at end to inform the subscribers
                var loadingOrCloningActive = IoStatus.IsLoadingOrCloningActive;
                if (!loadingOrCloningActive)
                {
                    IoStatus.IsLoadingOrCloningActive = true;
                }

                // The stored texture keeps its tool-window sort index across the copy.
                var index = destinationYarnTexture.MetaData.SortIndexForToolWindowsInProject;
                yarnTextureData.CopyTo(destinationYarnTexture);
                destinationYarnTexture.MetaData.SortIndexForToolWindowsInProject = index;

                if (!loadingOrCloningActive)
                {
                    IoStatus.IsLoadingOrCloningActive = false;
                }
            }

            // event usage is now outside the lock to prevent races while operating with the UI
            if (!IoStatus.IsLoadingOrCloningActive)
            {
                // Only raised when no load or clone is running; it carries the stored texture
                // instance.
                this.patternProject.SetModified();
                this.FireCollectionChangedEvent(YarnTextureCollectionChangeType.Exchanged, destinationYarnTexture);
            }

            return true;
        }
        #endregion // Dalranix.Cps.YarnData - .Replace

        #region Dalranix.Cps.YarnData - .FireEvent

        /// <summary>
        /// The overload is picked by the change-type enum's type; the sender is always this
        /// collection.
        /// </summary>
        private void FireCollectionChangedEvent(YarnTextureCollectionChangeType changeType,
            IYarnTextureData element)
        {
            this.yarnTextureCollectionChangedEvent.FireEvent(this, new EventArgs<YarnTextureCollectionChangeType, IYarnTextureData>(changeType, element));
        }

        private void FireCollectionChangedEvent(YarnPlatingCollectionChangeType changeType,
            IYarnPlatingData element)
        {
            this.yarnPlatingCollectionChangedEvent.FireEvent(this, new EventArgs<YarnPlatingCollectionChangeType, IYarnPlatingData>(changeType, element));
        }

        private void FireCollectionChangedEvent(YarnCarrierCollectionChangeType changeType,
            IYarnCarrierData element)
        {
            this.yarnCarrierCollectionChangedEvent.FireEvent(this, new EventArgs<YarnCarrierCollectionChangeType, IYarnCarrierData>(changeType, element));
        }

        private void FireCollectionChangedEvent(YarnTypeCollectionChangeType changeType,
            IYarnTypeData element)
        {
            this.yarnTypeCollectionChangedEvent.FireEvent(this, new EventArgs<YarnTypeCollectionChangeType, IYarnTypeData>(changeType, element));
        }
        #endregion // Dalranix.Cps.YarnData - .FireEvent

        #region .LoadElement
        /// <summary>
        /// A fresh element of the requested class loads itself. Only the four yarn kinds are
        /// accepted, and any other ElementKind fails the load.
        /// </summary>
        private bool LoadElement<T>(YElement subNode) where T : YarnBaseElementData, new()
        {
            var element = new T();
            switch (element.ElementKind)
            {
                case YarnElementKind.YarnType:
                case YarnElementKind.YarnCarrier:
                case YarnElementKind.Plating:
                case YarnElementKind.YarnTexture:
                    if (!element.Load(subNode))
                    {
                        return false;
                    }
                    break;
                default:
                    return false;
            }

            // The element is inserted by indexer, so a duplicate key in the file overwrites the
            // earlier entry instead of failing. There is no lock, task, modified mark or event.
            switch (element)
            {
                case YarnTypeData type:
                    this.yarnTypes[type.Key] = type;
                    break;
                case YarnTextureData texture:
                    this.yarnTextures[texture.Key] = texture;
                    break;
                case YarnCarrierData carrier:
                    this.yarnCarriers[carrier.Key] = carrier;
                    break;
                case YarnPlatingData plating:
                    this.yarnPlatings[plating.Key] = plating;
                    break;
            }

            return true;
        }

        #endregion .LoadElement
    }
    #endregion // Dalranix.Cps.YarnData - .Internals
}
