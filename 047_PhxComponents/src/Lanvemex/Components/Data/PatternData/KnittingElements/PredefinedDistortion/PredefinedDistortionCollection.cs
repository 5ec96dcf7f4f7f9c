/*
 * Keeps an ordered list of predefined distortion entries for a knitting element, and locks the
 * list on each access. Adding or removing an entry relocates it to this collection or to none,
 * fires an Added or Removed change event, then marks the parent element modified. Save writes each
 * entry as a "k0" child under a version attribute taken from the storage schema, and Load reads
 * supported children back into the list. CopyTo clears the target and refills it with deep copies
 * through the normal add path.
 */
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.KnittingElements.PredefinedDistortion
{
    public class PredefinedDistortionCollection : IPredefinedDistortionCollection, IDataContract
    {
        /// <summary>
        /// Owner notified of each add or remove; it may be null, in which case SetModified does
        /// nothing.
        /// </summary>
        private readonly IKnittingElementBaseData modifyParent;
        private readonly WeakEvent predefinedDistortionCollectionChangedEvent = new WeakEvent();

        private readonly List<PredefinedDistortionData> predefinedDistortions = new List<PredefinedDistortionData>();

        public PredefinedDistortionCollection(IKnittingElementBaseData modifyParent)
        {
            this.modifyParent = modifyParent;
        }

        public void SetModified()
        {
            modifyParent?.SetModified();
        }

        public void AddPredefinedDistortionData(IPredefinedDistortionData data)
        {
            // Entries of any other IPredefinedDistortionData implementation are ignored silently;
            // no duplicate check is made, so adding the same entry twice lists it twice.
            if (data is not PredefinedDistortionData pData)
            {
                return;
            }

            lock (predefinedDistortions)
            {
                predefinedDistortions.Add(pData);
                pData.Relocate(this);
            }

            // The event and the modified mark are raised after the lock is released, so handlers
            // do not run while the list is locked.
            FireCollectionChangedEvent(PredefinedDistortionCollectionChangeType.Added, pData);
            SetModified();
        }

        public void RemovePredefinedDistortionData(IPredefinedDistortionData data)
        {
            if (data is not PredefinedDistortionData pData)
            {
                return;
            }

            lock (predefinedDistortions)
            {
                // Removing an entry that is not in the list returns without an event or modified
                // mark.
                if (!predefinedDistortions.Contains(pData))
                {
                    return;
                }

                predefinedDistortions.Remove(pData);
                pData.Relocate(null);
            }

            FireCollectionChangedEvent(PredefinedDistortionCollectionChangeType.Removed, pData);
            SetModified();
        }

        public event EventHandler<EventArgs<PredefinedDistortionCollectionChangeType, IPredefinedDistortionData>> CollectionChanged
        {
            add => predefinedDistortionCollectionChangedEvent.Add(value);
            remove => predefinedDistortionCollectionChangedEvent.Remove(value);
        }

        public IEnumerable<IPredefinedDistortionData> PredefinedDistortions
        {
            get
            {
                lock (predefinedDistortions)
                {
                    return predefinedDistortions;
                }
            }
        }

        /// <summary>
        /// Returns a detached entry, which joins the list only when passed to
        /// AddPredefinedDistortionData.
        /// </summary>
        public IPredefinedDistortionData CreateNewPredefinedDistortionData()
        {
            return new PredefinedDistortionData();
        }

        public void ClearData()
        {
            lock (predefinedDistortions)
            {
                // Removed is fired for each entry while the lock is held, and then the list is
                // emptied.
                foreach (PredefinedDistortionData predefinedDistortion in predefinedDistortions)
                {
                    FireCollectionChangedEvent(PredefinedDistortionCollectionChangeType.Removed, predefinedDistortion);
                }

                predefinedDistortions.Clear();
            }
        }

        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // A schema version of -1 means this data set is not stored, so nothing is written;
            // only version 1 is supported.
            var version = schema[StorageDataIdentifier.dataset366];
            if (version == -1)
            {
                return null;
            }

            if (version != 1)
            {
                throw new VersionNotFoundException($"{GetType().FullName}: {version}");
            }

            lock (predefinedDistortions)
            {
                foreach (var pData in predefinedDistortions)
                {
                    targetNode.Add(pData.Save(schema, new YElement("k0")));
                }
            }

            // Example: two entries give two k0 children and v = 1; with no entries and no prior
            // attributes, v is not set and the method returns null.
            if (targetNode.HasAttributes || targetNode.HasElements)
            {
                targetNode.SetAttributeValue("v", version);
            }

            return !targetNode.HasAttributes ? null : targetNode;
        }

        public bool Load(YElement node)
        {
            switch (node.VersionAttribute())
            {
                // A version of -1 is reported as a wrong node and fails the load.
                case -1:
                {
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                }
                case 1:
                {
                    for (var kind = node.ElementIteratorXmlKindFirst(out var child); kind != XmlKind.None; kind = node.ElementIteratorXmlKindNext(child))
                    {
                        if (kind == XmlKind.PredefinedDistortion)
                        {
                            var pData = (PredefinedDistortionData)CreateNewPredefinedDistortionData();
                            if (!pData.Load(child))
                            {
                                // A failing child stops the load at once, and entries loaded
                                // before it stay in the list.
                                return false;
                            }

                            // Loaded entries go straight into the list, so no CollectionChanged
                            // event or SetModified call occurs.
                            pData.Relocate(this);
                            lock (predefinedDistortions)
                            {
                                predefinedDistortions.Add(pData);
                            }
                        }
                        else
                        {
                            FileReportWriter.AddWarning(node.Name.LocalName, child.Name.LocalName, FileReport.WarningType.ValueIgnored);
                        }
                    }

                    break;
                }

                default:
                {
                    // An unsupported version is reported but still returns true with nothing
                    // loaded.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;
                }
            }

            return true;
        }

        public void CopyTo(PredefinedDistortionCollection other)
        {
            // Clearing fires Removed on the target for its old entries; each copy is then added
            // through AddPredefinedDistortionData, so the target fires Added and marks its own
            // parent modified.
            other.ClearData();
            lock (predefinedDistortions)
            {
                foreach (var pdData in predefinedDistortions)
                {
                    var newPdData = new PredefinedDistortionData();
                    pdData.CopyTo(newPdData);
                    other.AddPredefinedDistortionData(newPdData);
                }
            }
        }

        private void FireCollectionChangedEvent(PredefinedDistortionCollectionChangeType changeType, IPredefinedDistortionData data)
        {
            predefinedDistortionCollectionChangedEvent.FireEvent(this, new EventArgs<PredefinedDistortionCollectionChangeType, IPredefinedDistortionData>(changeType, data));
        }
    }
}
