/*
 * Keeps a plating element's ordered list of yarn carrier GUIDs on top of the base yarn element
 * data. AddGuid and RemoveGuid are the only paths that change the list. Each records a transaction
 * task, raises the collection event and marks the element modified, and Process replays those
 * tasks for undo and redo by calling the same two methods again. Save writes the GUIDs and base
 * data into a versioned XML node, and Load reads them back through AddGuid; the file-stream
 * methods wrap these in a document with a YarnPlating root. CopyTo and PhxClone rebuild a target's
 * list from this one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Infrastructure;
using XmlExtensions = Phx.Components.Data.XmlExtensions;
namespace Phx.Components.Data.PatternData.Yarn.Elements
{
    /// <summary>
    /// Adds an ordered list of yarn carrier GUIDs to the base element. Duplicates are possible
    /// because AddGuid doesn't check whether the GUID is already present.
    /// </summary>
    public class YarnPlatingData : YarnBaseElementData, IYarnPlatingData, IDataContract, IPhxCloneable<IYarnPlatingData>, IPhxCloneable<YarnPlatingData>
    {
        #region Events

        /// <summary>
        /// Subscriptions are kept in the WeakEvent field below, and FireChangedEvent raises it with
        /// the property that changed.
        /// </summary>
        public event EventHandler<EventArgs<YarnPlatingDataProperties>> Changed
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }
        private readonly WeakEvent changedEvent = new();

        /// <summary>
        /// Raised once for each GUID added or removed, with the change type and that GUID. This
        /// includes undo, redo, copy and load, since all of them go through AddGuid and RemoveGuid.
        /// </summary>
        public event EventHandler<EventArgs<YarnPlatingDataYarnCarrierGuidsCollectionChangeType, Guid>> YarnCarrierGuidsCollectionChanged
        {
            add => yarnCarrierGuidsCollectionChangedEvent.Add(value);
            remove => yarnCarrierGuidsCollectionChangedEvent.Remove(value);
        }
        private readonly WeakEvent yarnCarrierGuidsCollectionChangedEvent = new();

        #endregion

        /// <summary>
        /// Guarded by a lock on the list itself inside AddGuid, RemoveGuid and the copy loop; reads
        /// through YarnCarrierGuids and Save take no lock.
        /// </summary>
        private List<Guid> yarnCarrierGuids = new();

        #region IYarnPlatingData

        /// <summary>
        /// Returns the live list behind a read-only interface, so callers see later changes rather
        /// than a snapshot.
        /// </summary>
        public IReadOnlyList<Guid> YarnCarrierGuids
        {
            get => yarnCarrierGuids;
        }

        #endregion
        #region IDataContract

        /// <summary>
        /// The cast throws InvalidCastException when target is a different IYarnPlatingData
        /// implementation.
        /// </summary>
        void IYarnPlatingData.CopyTo(
            IYarnPlatingData target)
        {
            CopyTo((YarnPlatingData)target);
        }

        /// <summary>
        /// Copies base data first, then replaces target's GUID list. Target raises its own events
        /// and transaction tasks for every GUID it drops and gains.
        /// </summary>
        internal void CopyTo(
            YarnPlatingData    target)
        {
            base.CopyTo(target);

            CopyYarnCarrierGuidsCollection(target);
        }

        #endregion
        #region IPhxCloneable<IYarnPlatingData>

        /// <summary>
        /// Both clone paths build an empty instance and fill it through CopyTo, so the clone owns a
        /// separate list holding the same GUIDs in the same order.
        /// </summary>
        IYarnPlatingData IPhxCloneable<IYarnPlatingData>.PhxClone()
        {
            YarnPlatingData clonedData = new();
            CopyTo(clonedData);
            return clonedData;
        }

        #endregion
        #region IPhxCloneable<YarnPlatingData>

        public YarnPlatingData PhxClone()
        {
            YarnPlatingData clonedData = new();
            CopyTo(clonedData);
            return clonedData;
        }

        #endregion

        #region FireEvents

        private void FireChangedEvent(
            YarnPlatingDataProperties    property)
        {
            changedEvent.FireEvent(this, new EventArgs<YarnPlatingDataProperties>(property));
        }

        private void FireYarnCarrierGuidsCollectionChangedEvent(
            YarnPlatingDataYarnCarrierGuidsCollectionChangeType    changeType,
            Guid                                                   item)
        {
            yarnCarrierGuidsCollectionChangedEvent.FireEvent(this, new EventArgs<YarnPlatingDataYarnCarrierGuidsCollectionChangeType, Guid>(changeType, item));
        }

        #endregion
        #region Transaction

        /// <summary>
        /// Replays one recorded change. For Key and Id, Undo takes the old value and any other
        /// process type takes the new one. Collection changes are inverted by calling RemoveGuid or
        /// AddGuid. A property of neither enum type passes through untouched, while an unlisted
        /// member of either enum throws.
        /// </summary>
        public override void Process(
            IDataTaskRef    dataTaskRef,
            ProcessType     processType)
        {
            if (dataTaskRef.Property is YarnPlatingDataProperties property)
            {
                switch (property)
                {
                    case YarnPlatingDataProperties.Key:
                        {
                            Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                            break;
                        }
                    case YarnPlatingDataProperties.Id:
                        {
                            Id = processType == ProcessType.Undo ? ((IDataTaskRef<Guid>)dataTaskRef).OldValue : ((IDataTaskRef<Guid>)dataTaskRef).NewValue;
                            break;
                        }
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            // Example: RemoveGuid(g) records old g and new Guid.Empty. Undoing it reaches the
            // Removed branch with a non-Redo type and calls AddGuid(g), which appends g at the end
            // rather than at its former position.
            if (dataTaskRef.Property is YarnPlatingDataYarnCarrierGuidsCollectionChangeType elementChangeType)
            {
                switch (elementChangeType)
                {
                    // AddGuid records Guid.Empty as old and the GUID as new, so this branch reads
                    // NewValue.
                    case YarnPlatingDataYarnCarrierGuidsCollectionChangeType.Added:
                        if (dataTaskRef is IDataTaskRef<Guid> newElementTaskRef)
                        {
                            _ = newElementTaskRef.NewValue;
                            if (processType == ProcessType.Undo)
                            {
                                RemoveGuid(newElementTaskRef.NewValue);
                            }
                            else
                            {
                                AddGuid(newElementTaskRef.NewValue);
                            }
                        }
                        break;
                    // Here the GUID sits in OldValue, matching how RemoveGuid records it. Only
                    // Redo removes; every other process type adds it back.
                    case YarnPlatingDataYarnCarrierGuidsCollectionChangeType.Removed:
                        if (dataTaskRef is IDataTaskRef<Guid> removedElementTaskRef)
                        {
                            _ = removedElementTaskRef.NewValue;
                            if (processType == ProcessType.Redo)
                            {
                                RemoveGuid(removedElementTaskRef.OldValue);
                            }
                            else
                            {
                                AddGuid(removedElementTaskRef.OldValue);
                            }
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Nothing is recorded when TransactionManagerAccess.Instance is null.
        /// </summary>
        private void AddTransactionTask<T>(
            T           oldValue,
            T           newValue,
            Enum        property)
        {
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        #endregion
        #region Load/Save

        /// <summary>
        /// Writes each GUID as an n0 child with attribute a0, then the base element under pb. A
        /// schema value of -1 returns null, and any value other than 1 or -1 throws
        /// VersionNotFoundException.
        /// </summary>
        public override YElement Save(
            IStorageSchema          schema,
            YElement?               targetNode)
        {
            switch (schema[StorageDataIdentifier.dataset348])
            {
                case 1:
                    {
                        {
                            foreach (var elem in yarnCarrierGuids)
                            {
                                var container = new YElement("n0");
                                container.SetAttributeValue("a0", elem);
                                targetNode.Add(container);
                            }

                            targetNode.Add(base.Save(schema, new YElement("pb")));
                        }
                        // v is written only when there is content. Since the node is returned only
                        // when it has attributes, v is what lets a node with just child elements
                        // be returned. Example: two GUIDs give two n0 children plus pb, v=1 is
                        // set, and the node is returned.
                        if (targetNode.HasAttributes || targetNode.HasElements)
                        {
                            targetNode.SetAttributeValue("v", schema[StorageDataIdentifier.dataset348]);
                        }
                        break;
                    }
                case -1: { return null; }
                default:
                    throw new VersionNotFoundException(GetType().FullName + @": " + schema[StorageDataIdentifier.dataset348].ToString());
            }

            return targetNode.HasAttributes ? targetNode : null;
        }

        /// <summary>
        /// Reads a node in the layout Save writes. Attributes of any kind but the one skipped are
        /// reported as ignored. GUID children are appended through AddGuid, so entries already in
        /// the list stay, and each new one raises events and transaction tasks.
        /// </summary>
        public override Boolean Load(
            YElement        node)
        {
            switch (node.VersionAttribute())
            {
                case 1:
                    {
                        for (var attribKind = node.AttribIteratorXmlKindFirst(); (int)attribKind != -1; attribKind = node.AttribIteratorXmlKindNext())
                        {
                            {
                                switch (attribKind)
                                {
                                    default:
                                        {
                                            FileReportWriter.AddWarning(node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored);
                                            break;
                                        }
                                    case (XmlKind)17582:
                                        break; //'xsi' Instance
                                }
                            }
                        }

                        var elemKind = node.ElementIteratorXmlKindFirst(out YElement childNode);
                        for (; (int)elemKind != -1; elemKind = node.ElementIteratorXmlKindNext(childNode))
                        {
                            {
                                switch (elemKind)
                                {
                                    default:
                                        {
                                            FileReportWriter.AddWarning(node.Name.LocalName, elemKind, FileReport.WarningType.ValueIgnored);
                                            break;
                                        }
                                    case (XmlKind)17582:
                                        break; //'xsi' Instance
                                    case (XmlKind)2449262:
                                        {
                                            // A missing or unparseable GUID reports InvalidValue
                                            // and ends loading with false; GUIDs read before it
                                            // stay in the list.
                                            if (!childNode.AttribIteratorValue(out string value) || !Guid.TryParse(value, out Guid yarnCarrierGuid))
                                            {
                                                FileReportWriter.AddError(node.Name.LocalName, elemKind, FileReport.ErrorType.InvalidValue, false);
                                                return false;
                                            }
                                            AddGuid(yarnCarrierGuid);
                                        }
                                        break;
                                    // Nested base-element data is handed to
                                    // YarnBaseElementData.Load, and its failure ends this load
                                    // with false.
                                    case (XmlKind)2501114:
                                        {
                                            if (!base.Load(childNode))
                                            {
                                                return false;
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                        break;
                    }
                // Version -1 is reported as the wrong node and fails. Any other unknown version is
                // reported as unsupported, and the method returns true without reading the node.
                case -1:
                    {
                        FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                        return false;
                    }
                default:
                    {
                        FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                        break;
                    }
            }

            return true;
        }

        #endregion

        public override YarnElementKind ElementKind { get; } = YarnElementKind.Plating;

        /// <summary>
        /// A plating element has no thumbnail of its own to renew (as the yarn carrier).
        /// </summary>
        protected override void OnUpdateThumbnailRequest(object sender, EventArgs eventArgs)
        {
        }

        /// <summary>
        /// The cast keeps the numeric value, so each base property is raised as the
        /// YarnPlatingDataProperties member with the same number.
        /// </summary>
        protected override void FireChangedEvent(
            YarnBaseElementDataProperties    property)
        {
            FireChangedEvent((YarnPlatingDataProperties)property);
        }

        /// <summary>
        /// A history entry is added only when both createMetaBlock and addHistory are true. The
        /// document root gets a YarnPlating element filled by Save, and the method returns true on
        /// every path that doesn't throw.
        /// </summary>
        public override Boolean SaveAsFileStream(
            IStorageSchema    schema,
            Stream            stream,
            Boolean           createMetaBlock = true,
            Boolean           addHistory = true)
        {
            if (createMetaBlock && addHistory)
            {
                MetaDataInternal.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Changed));
            }

            var doc = new YDocument();
            doc.WriteHeader();
            doc.Root.Add(Save(schema, new YElement("YarnPlating")));
            doc.Save(stream);
            return true;
        }

        public override Boolean LoadFromFileStream(
            Stream    stream)
        {
            // Rewinds first, so a stream that was just written or partly read is parsed from the
            // start.
            stream.Seek(0, SeekOrigin.Begin);

            // Only the call that found the flag off sets and clears it, so a load nested in
            // another load or clone leaves the outer flag on.
            var isLoadingOrCloningActiveBefore = IoStatus.IsLoadingOrCloningActive;
            if (!isLoadingOrCloningActiveBefore)
            {
                IoStatus.IsLoadingOrCloningActive = true;
            }
            var returnValue = Load(YDocument.Load(stream).Root);
            if (!isLoadingOrCloningActiveBefore)
            {
                IoStatus.IsLoadingOrCloningActive = false;
            }
            return returnValue;
        }

        #region CopyTo()

        private void CopyYarnCarrierGuidsCollection(
            YarnPlatingData    target)
        {
            // ToList snapshots target's list, since RemoveGuid changes it and enumerating the live
            // list would throw InvalidOperationException.
            foreach (var existingItem in target.yarnCarrierGuids.ToList())
            {
                target.RemoveGuid(existingItem);
            }

            // Only the source list is locked here; each AddGuid on target takes target's own lock.
            lock (yarnCarrierGuids)
            {
                foreach (var item in this.yarnCarrierGuids)
                {
                    target.AddGuid(item);
                }
            }
        }

        #endregion

        #region SubType Handling

        /// <summary>
        /// List.Remove drops only the first match, so any duplicate stays in the list. The
        /// transaction task, event and SetModified follow whether or not the GUID was present.
        /// </summary>
        public void RemoveGuid(
            Guid            elementToRemove)
        {
            lock (yarnCarrierGuids)
            {
                if (yarnCarrierGuids.Contains(elementToRemove))
                {
                    yarnCarrierGuids.Remove(elementToRemove);
                }
            }
            AddTransactionTask(elementToRemove, Guid.Empty, YarnPlatingDataYarnCarrierGuidsCollectionChangeType.Removed);
            FireYarnCarrierGuidsCollectionChangedEvent(YarnPlatingDataYarnCarrierGuidsCollectionChangeType.Removed, elementToRemove);
            SetModified();
        }

        /// <summary>
        /// The task is recorded before the list changes, and the GUID is appended even if it is
        /// already present.
        /// </summary>
        public void AddGuid(
            Guid            newElement)
        {
            AddTransactionTask(Guid.Empty, newElement, YarnPlatingDataYarnCarrierGuidsCollectionChangeType.Added);

            lock (yarnCarrierGuids)
            {
                yarnCarrierGuids.Add(newElement);
            }
            FireYarnCarrierGuidsCollectionChangedEvent(YarnPlatingDataYarnCarrierGuidsCollectionChangeType.Added, newElement);
            SetModified();
        }

        #endregion
    }
}
