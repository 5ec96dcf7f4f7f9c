/*
 * Keeps a project's pattern elements in a dictionary keyed by Key16 and raises CollectionChanged
 * after each add, and after each replace or remove unless loading or cloning is active. Most reads
 * and edits lock that dictionary. Adds, replaces and removes pass before and after values to the
 * transaction manager, and Process replays those records for undo and redo by calling the same
 * add, remove and replace methods. Each change also keeps the project's UsedInformation tree in
 * step with the stored elements and marks the project modified. Save writes every element as a
 * child node, and Load rebuilds the dictionary from such nodes, skipping duplicate Ids and
 * numbering sort indexes when none are set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Linq.Extensions;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.KnittingElements.MCJacquard;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.KnittingElements
{
    [DebuggerDisplay("PatternElementCollection: {patternElements.Count} Musterteile")]
    internal class PatternElementCollection : IPatternElementCollection
    {
        #region internals

        /// <summary>
        /// Backing store for CollectionChanged: the event accessors register handlers here, and
        /// FireCollectionChangedEvent raises it.
        /// </summary>
        private readonly WeakEvent collectionChangedEvent = new WeakEvent();
        /// <summary>
        /// Holds the stored elements, keyed by each element's own Key. It is also the lock object
        /// for the members that lock. AddPatternElement caps the count at ushort.MaxValue.
        /// </summary>
        private readonly Dictionary<Key16, PatternElementData> patternElements = new Dictionary<Key16, PatternElementData>();
        /// <summary>
        /// The owning project. New elements are built against it, it receives each element's
        /// UsedInformation as a child, and it is marked modified after changes.
        /// </summary>
        private readonly PatternProjectData patternProject;

        public PatternElementCollection([NotNull] PatternProjectData patternProject)
        {
            this.patternProject = patternProject;
        }

        #endregion internals

        #region external

        /// <include file="IPatternElementCollection.cs" path="IPatternElementCollection/IPatternElementCollection_CollectionChanged"/>
        public event EventHandler<EventArgs<PatternElementsCollectionChangeType, IPatternElementData>> CollectionChanged
        {
            add { collectionChangedEvent.Add(value); }
            remove { collectionChangedEvent.Remove(value); }
        }

        /// <include file="IPatternElementCollection.cs" path="IPatternElementCollection/IPatternElementCollection_PatternProject"/>
        IPatternProjectData IPatternElementCollection.PatternProject => this.patternProject;

        /// <include file="IPatternElementCollection.cs" path="IPatternElementCollection/IPatternElementCollection_PatternProject"/>
        [NotNull]
        internal PatternProjectData PatternProject => this.patternProject;

        /// <include file="IPatternElementCollection.cs" path="IPatternElementCollection/IPatternElementCollection_PatternElements"/>
        IReadOnlyList<IPatternElementData> IPatternElementCollection.PatternElements
        {
            get
            {
                lock (patternElements)
                {
                    // Returns a new list, so callers can enumerate it while the collection
                    // changes.
                    return patternElements.Values.ToList();
                }
            }
        }

        /// <include file="IPatternElementCollection.cs" path="IPatternElementCollection/IPatternElementCollection_PatternElements"/>
        [NotNull]
        internal PatternElementData[] PatternElements
        {
            get
            {
                lock (patternElements)
                {
                    return patternElements.Values.ToArray();
                }
            }
        }


        /// <include file="IPatternElementCollection.cs" path="IPatternElementCollection/IPatternElementCollection_PatternElementKeys"/>
        public Key16[] PatternElementKeys
        {
            get
            {
                lock (patternElements)
                {
                    return patternElements.Keys.ToArray();
                }
            }
        }

        /// <include file="IPatternElementCollection.cs" path="IPatternElementCollection/IPatternElementCollection_CreatePatternElement"/>
        IPatternElementData IPatternElementCollection.CreatePatternElement()
        {
            // The flag is raised while the element is built and then set to false, not restored to
            // any earlier value. ReplacePatternElement, by contrast, restores the earlier value.
            IoStatus.IsLoadingOrCloningActive = true;
            var element = CreatePatternElement();
            IoStatus.IsLoadingOrCloningActive = false;
            return element;
        }

        /// <summary>
        /// Builds a detached element with a fresh Guid Id and does not store it. The caller must
        /// pass it to AddPatternElement. Load relies on distinct Ids to skip duplicates.
        /// </summary>
        internal PatternElementData CreatePatternElement()
        {
            return new PatternElementData(patternProject)
            {
                Id = Guid.NewGuid()
            };
        }

        /// <include file="IPatternElementCollection.cs" path="IPatternElementCollection/IPatternElementCollection_CreatePatternElement"/>
        IMcJacquardPatternElementData IPatternElementCollection.CreateMcJacquardPatternElement()
        {
            IoStatus.IsLoadingOrCloningActive = true;
            var element = CreateMcJacquardPatternElement();
            IoStatus.IsLoadingOrCloningActive = false;
            return element;
        }

        internal McJacquardPatternElementData CreateMcJacquardPatternElement()
        {
            return new McJacquardPatternElementData(patternProject)
            {
                Id = Guid.NewGuid()
            };
        }

        /// <include file="IPatternElementCollection.cs" path="IPatternElementCollection/IPatternElementCollection_AddPatternElement"/>
        bool IPatternElementCollection.AddPatternElement(IPatternElementData element)
        {
            // The cast throws InvalidCastException for implementations other than
            // PatternElementData.
            return AddPatternElement((PatternElementData)element);
        }

        /// <include file="IPatternElementCollection.cs" path="IPatternElementCollection/IPatternElementCollection_AddPatternElement"/>
        internal bool AddPatternElement([NotNull] PatternElementData patternElement)
        {
            // Only elements whose Collection is this instance are accepted. Any other element is
            // rejected with false before anything changes.
            if (!ReferenceEquals(patternElement.Collection, this)) return false;
            if (false /* patternProject.ProjectKind == PatternProjectKind.WesH1Library: other version, no such kind here */ ||
                false /* patternProject.ProjectKind == PatternProjectKind.WesH1LibrarySilent: other version, no such kind here */ ||
                false /* patternProject.ProjectKind == PatternProjectKind.WesH1LibraryShifted: other version, no such kind here */) return false;

            // A zero key means no key is assigned yet, so the lowest unused key is given. For
            // example, with keys 1, 2 and 4 in use the element gets 3. The search runs before the
            // lock is taken.
            if(patternElement.Key.Key == 0 && true /* patternProject.ProjectKind != PatternProjectKind.WesH1NewEmpty: other version, no such kind here */)
                patternElement.Key = GetNextFreeKey();
            
            lock (patternElements)
            {
                // Caps the collection at ushort.MaxValue elements.
                if (patternElements.Count >= ushort.MaxValue) return false;

                // A key already in use rejects the element. By then a zero key may already have
                // been replaced on the element.
                if (!patternElements.TryAdd(patternElement.Key, patternElement)) return false;
            }

            if (true /* patternProject.ProjectKind != PatternProjectKind.WesH1NewEmpty: other version, no such kind here */ && 
                true /* patternProject.ProjectKind != PatternProjectKind.WesH6NewEmpty: other version, no such kind here */)
            {
                // Records a clone as the new value with no old value, so undo removes the element
                // by key and redo adds a fresh clone. The clone is taken before the row changes
                // below, so it holds the rows as passed in.
                this.AddTransactionTask<PatternElementData>(null, (PatternElementData)patternElement.PhxClone(), PatternElementsCollectionChangeType.Added);
                // If no row is a design row, every row becomes one. For example, three rows with
                // none marked all become DesignRow; if one is already marked, nothing changes.
                if (!patternElement.StateData.Rows.Any(rowData => rowData.IsDesignRow))
                {
                    foreach (var rowData in patternElement.StateData.Rows)
                    {
                        rowData.RowKind = RowKind.DesignRow;
                    }
                }

                // Strips every control-data entry that IsDefaultControlDataWrapper reports as
                // default from every row. The loops run only when at least one row has such an
                // entry.
                if (patternElement.StateData.Rows.Any(_row =>
                        _row.UsedControlData.Any(_row.IsDefaultControlDataWrapper)))
                {
                    foreach (var rowData in patternElement.StateData.Rows)
                    {
                        foreach (var kind in rowData.UsedControlData)
                        {
                            if (rowData.IsDefaultControlDataWrapper(kind))
                            {
                                rowData.Remove(kind);
                            }
                        }
                    }
                }
            }

            // Only thumbnails not defined by the user are marked dirty; a user-defined thumbnail
            // is left as it is.
            if (!patternElement.MetaData.Thumbnail.IsUserDefined)
            {
                patternElement.MetaData.Thumbnail.SetDirty();
            }

            patternProject.UsedInformation.AddChild(patternElement.UsedInformation);
            patternProject.SetModified();
            // The event carries the stored element itself, not the clone recorded for undo.
            FireCollectionChangedEvent(PatternElementsCollectionChangeType.Added, patternElement);

            return true;
        }

        /// <inheritdoc cref="IPatternElementCollection.AttachPatternElement"/>
        public void AttachPatternElement(IPatternElementData patternElement)
        {
            if (patternElement.Key.Key == 0 && 
                false /* patternElement.PatternProject.ProjectKind == PatternProjectKind.WesH1NewEmpty: other version, no such kind here */)
            {
                ((PatternElementData)patternElement).PatternProject = this.patternProject;
            }
        }

        /// <include file="IPatternElementCollection.cs" path="IPatternElementCollection/IPatternElementCollection_ReplacePatternElement"/>
        bool IPatternElementCollection.ReplacePatternElement(IPatternElementData patternElement, bool isUpdate)
        {
            return ReplacePatternElement((PatternElementData)patternElement, isUpdate);
        }

        /// <include file="IPatternElementCollection.cs" path="IPatternElementCollection/IPatternElementCollection_ReplacePatternElement"/>
        internal bool ReplacePatternElement([NotNull] PatternElementData patternElement, bool isUpdate)
        {
            // Rejects a zero key, an element from another collection, a key not present, and the
            // very instance already stored, since there is nothing to exchange.
            if (patternElement.Key.Key == 0) return false;
            if (!ReferenceEquals(patternElement.Collection, this)) return false;
            if (false /* patternProject.ProjectKind == PatternProjectKind.WesH1LibrarySilent: other version, no such kind here */) return false;

            PatternElementData oldPatternElement;
            lock (patternElements)
            {
                if (!patternElements.TryGetValue(patternElement.Key, out oldPatternElement)) return false;
                if (ReferenceEquals(patternElement, oldPatternElement)) return false;

                // A history entry is added unless isUpdate is set. Process passes false, so undo
                // and redo also add entries.
                if (!isUpdate)
                    patternElement.MetaData.AddModificationToHistory(new ModificationHistory.ModificationHistoryItem(ModificationHistory.ModificationHistoryClassification.Changed));

                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    // Both states are cloned so that undo can put the old content back through
                    // ReplacePatternElement and redo can reapply the new content.
                    this.AddTransactionTask((PatternElementData)oldPatternElement.PhxClone(), (PatternElementData)patternElement.PhxClone(), PatternElementsCollectionChangeType.Exchanged);
                }

                // The stored instance stays in the dictionary and receives patternElement's
                // content through CopyTo, so existing references to it see the new content. Its
                // UsedInformation is unlinked here and linked again after the copy.
                patternProject.UsedInformation.RemoveChild(oldPatternElement.UsedInformation);

                var wasLoadingOrCloningActive = IoStatus.IsLoadingOrCloningActive;
                // The earlier flag value is kept and restored after the copy, so a replace inside
                // a load leaves the load state untouched.
                IoStatus.IsLoadingOrCloningActive = true;
                // The sortIndex of the element should not change, so we save it before replacing the elements
                var sortIndexForToolWindowsInProject = oldPatternElement.MetaData.SortIndexForToolWindowsInProject;
                patternElement.CopyTo(oldPatternElement);
                oldPatternElement.MetaData.SortIndexForToolWindowsInProject = sortIndexForToolWindowsInProject;

                patternProject.UsedInformation.AddChild(oldPatternElement.UsedInformation);
                IoStatus.IsLoadingOrCloningActive = wasLoadingOrCloningActive;
            }

            // While loading or cloning, the project is not marked modified and no event is raised.
            // Otherwise the event reports the stored instance, not the argument.
            if (!IoStatus.IsLoadingOrCloningActive)
            {
                patternProject.SetModified();
                FireCollectionChangedEvent(PatternElementsCollectionChangeType.Exchanged, oldPatternElement);
            }

            return true;
        }

        /// <include file="IPatternElementCollection.cs" path="IPatternElementCollection/IPatternElementCollection_GetPatternElement"/>
        IPatternElementData IPatternElementCollection.GetPatternElement(Key16 key)
        {
            return GetPatternElement(key);
        }

        /// <include file="IPatternElementCollection.cs" path="IPatternElementCollection/IPatternElementCollection_GetPatternElement"/>
        internal PatternElementData GetPatternElement(Key16 key)
        {
            lock (patternElements)
            {
                // Returns null for an unknown key.
                if (patternElements.TryGetValue(key, out var element))
                {
                    return element;
                }
            }

            return null;
        }

        /// <include file="IPatternElementCollection.cs" path="IPatternElementCollection/IPatternElementCollection_RemovePatternElement(IPatternElementData)"/>
        public void RemovePatternElement(IPatternElementData element)
        {
            // Removes by key, so whatever element currently holds that key is removed, even if it
            // is not this instance.
            RemovePatternElement(element.Key);
        }

        /// <include file="IPatternElementCollection.cs" path="IPatternElementCollection/IPatternElementCollection_RemovePatternElement(Key16)"/>
        public void RemovePatternElement(Key16 key)
        {
            if (false /* patternProject.ProjectKind == PatternProjectKind.WesH1LibrarySilent: other version, no such kind here */) return;

            PatternElementData element;
            lock (patternElements)
            {
                // An unknown key returns with no effect. The backup file is removed while the lock
                // is still held.
                if (!patternElements.Remove(key, out element)) return;
                
                element.RemovePatternElementBackupFile();
            }

            // The UsedInformation link is removed even while loading or cloning. The undo record,
            // the modified mark and the event are skipped then.
            patternProject.UsedInformation.RemoveChild(element.UsedInformation);
            if (!IoStatus.IsLoadingOrCloningActive)
            {
                // The removed instance itself is recorded, not a clone. Undo in Process adds a
                // clone of it back.
                this.AddTransactionTask<PatternElementData>(element, null, PatternElementsCollectionChangeType.Removed);
                patternProject.SetModified();
                FireCollectionChangedEvent(PatternElementsCollectionChangeType.Removed, element);
                
            }
        }

        /// <include file="IPatternElementCollection.cs" path="IPatternElementCollection/IPatternElementCollection_FindPatternElement"/>
        public Key16 FindPatternElement(IPatternElementData patternElement)
        {
            // A linear search by reference, unlike GetPatternElement, which looks up by key.
            // Returns Key16.Empty when the instance is not stored.
            lock (patternElements)
            {
                foreach (var value in patternElements.Values)
                {
                    if (ReferenceEquals(value, patternElement)) return value.Key;
                }
            }

            return Key16.Empty;
        }

        /// <summary>
        /// Scans keys 1 to 65534 and returns the first one unused, or Key16.Empty when all are
        /// taken. It takes no lock itself.
        /// </summary>
        public Key16 GetNextFreeKey()
        {
            for (ushort i = 1; i < ushort.MaxValue; i++)
            {
                if (!patternElements.ContainsKey((Key16)i))
                {
                    return new Key16(i);
                }
            }

            return Key16.Empty;
        }

        private void FireCollectionChangedEvent(PatternElementsCollectionChangeType changeType, PatternElementData item)
        {
            collectionChangedEvent.FireEvent(this, new EventArgs<PatternElementsCollectionChangeType, IPatternElementData>(changeType, item));
        }

        /// <include file="IDataContractPlatform.cs" path="IDataContractPlatform/IDataContractPlatform_Process"/>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Records whose property is not a PatternElementsCollectionChangeType are ignored.
            if (!(dataTaskRef.Property is PatternElementsCollectionChangeType changeType)) return;

            switch (changeType)
            {
                case PatternElementsCollectionChangeType.Added:
                    // For Added, undo removes the element by the recorded key, and redo adds a
                    // clone so that the recorded instance is never stored itself. A record without
                    // a new value does nothing.
                    if ((dataTaskRef as IDataTaskRef<PatternElementData>)?.NewValue != null)
                    {
                        switch (processType)
                        {
                            case ProcessType.Undo:
                                RemovePatternElement(((IDataTaskRef<PatternElementData>)dataTaskRef).NewValue);
                                return;
                            default:
                                AddPatternElement(((IDataTaskRef<PatternElementData>)dataTaskRef).NewValue.PhxClone() as PatternElementData);
                                return;
                        }
                    }
                    break;
                case PatternElementsCollectionChangeType.Removed:
                    // For Removed, undo adds a clone of the recorded element back, and redo
                    // removes it again by key.
                    if ((dataTaskRef as IDataTaskRef<PatternElementData>)?.OldValue != null)
                    {
                        switch (processType)
                        {
                            case ProcessType.Undo:
                                AddPatternElement(((IDataTaskRef<PatternElementData>)dataTaskRef).OldValue.PhxClone() as PatternElementData);
                                return;
                            default:
                                RemovePatternElement(((IDataTaskRef<PatternElementData>)dataTaskRef).OldValue);
                                return;
                        }
                    }
                    break;
                case PatternElementsCollectionChangeType.Exchanged:
                    // For Exchanged, undo replaces with the old state and redo with the new one.
                    // Both pass isUpdate false, so each adds a history entry.
                    switch (processType)
                    {
                        case ProcessType.Undo:
                            if ((dataTaskRef as IDataTaskRef<PatternElementData>)?.OldValue != null)
                            {
                                ReplacePatternElement(((IDataTaskRef<PatternElementData>)dataTaskRef).OldValue, false);
                                return;
                            }

                            break;
                        default:
                            if ((dataTaskRef as IDataTaskRef<PatternElementData>)?.NewValue != null)
                            {
                                ReplacePatternElement(((IDataTaskRef<PatternElementData>)dataTaskRef).NewValue, false);
                                return;
                            }

                            break;
                    }
                    break;
                default:
                    // Any other change type throws.
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        /// <summary>
        /// Overload of <see cref="AddDataTaskElementIfTransactionIsOpenExtension.AddDataTaskElementIfTransactionIsOpen{T}"/>
        /// for internal usage
        /// </summary>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // Does nothing when no transaction manager instance exists. The extension is called
            // with this collection as the target, which is why Process receives these records.
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        #endregion external

        #region file

        /// <include file="IDataContractFile.cs" path="IDataContractFile/IDataContractFile_WorkingDirectory"/>
        public string WorkingDirectory => patternProject.WorkingDirectory;

        /// <include file="IDataContractFile.cs" path="IDataContractFile/IDataContractFile_Save"/>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            int version;
            // A schema result of -1 means this dataset is not stored, so nothing is written and
            // null is returned.
            if ((version = schema[StorageDataIdentifier.dataset262]) != -1)
            {
                switch (version)
                {
                    case 2:
                        // Version 2 writes each element as a p0 child. This loop takes no lock.
                        foreach (var element in patternElements.Values)
                        {
                            targetNode.Add(element.Save(schema, new YElement(@"p0")));
                        }

                        // The version attribute is set only when the node has content. An empty
                        // collection on a target without attributes therefore returns null on the
                        // next line.
                        if (targetNode.HasAttributes || targetNode.HasElements)
                            targetNode.SetAttributeValue(@"v", version);
                        break;
                    default:
                        // Any other schema version throws VersionNotFoundException.
                        throw new VersionNotFoundException($"{GetType().FullName}: {version}");
                }

                return targetNode.HasAttributes ? targetNode : null;
            }
            return null;
        }

        /// <include file="IDataContractFile.cs" path="IDataContractFile/IDataContractFile_Load"/>
        public bool Load(YElement node)
        {
            int version;
            // A node without a version attribute reports a WrongNode error and fails the load.
            if ((version = node.VersionAttribute()) != -1)
            {
                switch(version)
                {
                    case 1: {
                        bool isFirst = true;

                        foreach (var item in node.ElementIterator())
                        {
                            switch (item.XmlKind)
                            {
                                case XmlKind.p0:
                                    if (false /* this.PatternProject.ProjectKind == PatternProjectKind.WesH1NewEmpty: other version, no such kind here */ ||
                                        false /* this.PatternProject.ProjectKind == PatternProjectKind.WesH6NewEmpty: other version, no such kind here */)
                                    {
                                        if (isFirst)
                                        {
                                            var firstElement = patternElements.Values.First();
                                            if (!firstElement.Load(item)) return false;
                                            firstElement.Key = Key16.Empty;
                                            patternElements[firstElement.Key] = firstElement;
                                            isFirst = false;
                                            continue;
                                        }
                                    }

                                    // Any element that fails to load aborts with false and leaves
                                    // the elements loaded so far in the dictionary.
                                    var element = new PatternElementData(patternProject);
                                    if (!element.Load(item)) return false;
                                    if (true /* this.PatternProject.ProjectKind != PatternProjectKind.None: other version, no such kind here */
                                        || !string.IsNullOrEmpty(element.MetaData.Name))
                                    {
                                        // An element whose Id is already present is skipped. A new
                                        // Id with an existing key overwrites that key's entry.
                                        // Unlike version 2, this path does not link
                                        // UsedInformation.
                                        if (patternElements.Values.All(value => value.Id != element.Id))
                                            patternElements[element.Key] = element;
                                    }
                                    break;
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, item.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }

                        // If every element, including any stored before Load ran, has sort index
                        // 0, the indexes are numbered 0, 1, 2 and so on in dictionary order. If
                        // any index is nonzero, none are changed.
                        var sortedElements = patternElements.Values.ToList();
                        if (sortedElements.All(pe => pe.MetaData.SortIndexForToolWindowsInProject == 0))
                        {
                            for (ushort i = 0; i < sortedElements.Count; i++)
                            {
                                sortedElements[i].MetaData.SortIndexForToolWindowsInProject = i;
                            }
                        }
                        break;
                    }
                        
                    case 2: {

                        bool isFirst = true;

                        foreach (var item in node.ElementIterator())
                        {
                            switch (item.XmlKind)
                            {
                                case XmlKind.p0:
                                    if (false /* this.PatternProject.ProjectKind == PatternProjectKind.WesH1NewEmpty: other version, no such kind here */ ||
                                        false /* this.PatternProject.ProjectKind == PatternProjectKind.WesH6NewEmpty: other version, no such kind here */)
                                    {
                                        if (isFirst)
                                        {
                                            var firstElement = patternElements.Values.First();
                                            if (!firstElement.Load(item)) return false;
                                            firstElement.Key = Key16.Empty;
                                            patternElements[firstElement.Key] = firstElement;
                                            isFirst = false;
                                            continue;
                                        }
                                    }

                                    var element = new PatternElementData(patternProject);
                                    if (!element.Load(item)) return false;
                                    // Same Id check as version 1, but each new element's
                                    // UsedInformation is also linked into the project.
                                    if (patternElements.Values.All(value => value.Id != element.Id))
                                    {
                                        patternElements[element.Key] = element;
                                        patternProject.UsedInformation.AddChild(element.UsedInformation);
                                    }
                                    break;
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, item.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }

                        // Same sort-index numbering as version 1.
                        var sortedElements = patternElements.Values.ToList();
                        if (sortedElements.All(pe => pe.MetaData.SortIndexForToolWindowsInProject == 0))
                        {
                            for (ushort i = 0; i < sortedElements.Count; i++)
                            {
                                sortedElements[i].MetaData.SortIndexForToolWindowsInProject = i;
                            }
                        }
                        break;
                    }
                    default:
                        // An unsupported version is reported as an error, yet Load still returns
                        // true with nothing read.
                        FileReportWriter.AddError(node.Name.LocalName, @"VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                        break;
                }
            }
            else
            {
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            }

            return true;
        }

        #endregion file
    }
}
