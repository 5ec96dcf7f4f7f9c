/*
 * Keeps one color reference of a yarn texture: an ordered list of reference points, a result
 * color, and two flags for showing pins and for marking an alpha reference. Scalar setters and
 * list edits each record an undoable transaction task, notify the parent YarnTextureData and raise
 * a weak event, either Changed or ReferencePointsCollectionChanged. Process replays tasks through
 * the same setters and add/remove helpers, so replayed edits notify exactly like direct edits.
 * Points are owned: adding relocates a point to this instance, removing resets its parent, and
 * copies and clones get fresh point clones rather than shared instances. Save writes points as n0
 * children and the scalars as attributes a0 to a2, and Load reverses this.
 */
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
namespace Phx.Components.Data.PatternData.Yarn.Common
{
    /// <summary>
    /// Represents a <see cref="YarnTextureData"/> <see cref="DataColor"/> reference. 
    /// </summary>
    public class YarnTextureColorReferenceData : IYarnTextureColorReferenceData, IDataContractRef, IDataContract, IPhxCloneable<IYarnTextureColorReferenceData>, IPhxCloneable<YarnTextureColorReferenceData>
    {
        #region Events
        /// <summary>
        /// Raised with the changed property for ResultColor, ShowPins and IsAlphaColorReference;
        /// list edits use ReferencePointsCollectionChanged instead.
        /// </summary>
        public event EventHandler<EventArgs<YarnTextureColorReferenceDataProperties>> Changed
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }
        private readonly WeakEvent changedEvent = new WeakEvent();
        /// <summary>
        /// Raised after each add or remove with the change type and the affected point, including
        /// edits that come from undo, redo, CopyTo or Load.
        /// </summary>
        public event EventHandler<EventArgs<YarnTextureColorReferenceDataReferencePointsCollectionChangeType, IYarnTextureColorReferencePointData>> ReferencePointsCollectionChanged
        {
            add => referencePointsCollectionChangedEvent.Add(value);
            remove => referencePointsCollectionChangedEvent.Remove(value);
        }
        private readonly WeakEvent referencePointsCollectionChangedEvent = new WeakEvent();
        #endregion

        #region Fields

        private bool showPins;
        private bool isAlphaColorReference;
        /// <summary>
        /// Receives modified and thumbnail notifications. It is null for parameterless instances,
        /// for clones and after ResetParent, which turns those calls into no-ops.
        /// </summary>
        private YarnTextureData modifyParent;
        /// <summary>
        /// Changed only by the private add/remove helpers, which lock on the list itself while
        /// mutating it.
        /// </summary>
        private List<IYarnTextureColorReferencePointData> referencePoints = new List<IYarnTextureColorReferencePointData>();
        /// <summary>
        /// Starts as DataColor.Empty, so a new instance already has a result color before Load or
        /// CopyTo runs.
        /// </summary>
        private DataColor resultColor = DataColor.Empty;

        #endregion

        #region Properties
        /// <summary>
        /// Exposes the live list rather than a copy, so readers see later adds and removes.
        /// </summary>
        public IReadOnlyList<IYarnTextureColorReferencePointData> ReferencePoints => referencePoints;

        public DataColor ResultColor
        {
            get { return resultColor; }
            set
            {
                // Assignments of the current value are dropped before recording, so they create no
                // undo step.
                if (resultColor != value)
                {
                    this.AddTransactionTask(resultColor, value, YarnTextureColorReferenceDataProperties.ResultColor);
                    resultColor = value;
                    SetModified();
                    FireChangedEvent(YarnTextureColorReferenceDataProperties.ResultColor);
                    // Only the result color invalidates the thumbnail. ShowPins and
                    // IsAlphaColorReference below mark the parent modified but leave the thumbnail
                    // alone.
                    InvalidThumbnail();
                }
            }
        }

        public bool ShowPins
        {
            get { return showPins; }
            set
            {
                if (showPins != value)
                {
                    this.AddTransactionTask(showPins, value, YarnTextureColorReferenceDataProperties.ShowPins);
                    showPins = value;
                    SetModified();
                    FireChangedEvent(YarnTextureColorReferenceDataProperties.ShowPins);
                }
            }
        }

        public bool IsAlphaColorReference
        {
            get { return isAlphaColorReference; }
            set
            {
                if (isAlphaColorReference != value)
                {
                    this.AddTransactionTask(isAlphaColorReference, value, YarnTextureColorReferenceDataProperties.IsAlphaColorReference);
                    isAlphaColorReference = value;
                    SetModified();
                    FireChangedEvent(YarnTextureColorReferenceDataProperties.IsAlphaColorReference);
                }
            }
        }
        #endregion

        #region Construction
        /// <summary>
        /// Creates a new instance of <see cref="YarnTextureColorReferenceData"/>.
        /// </summary>
        /// <param name="parent">The parent <see cref="YarnTextureData"/>. This is usually a <see cref="YarnTextureData"/>.</param>
        public YarnTextureColorReferenceData(YarnTextureData parent, bool isAlphaColorReference)
        {
            // Both fields are set directly, so construction records no transaction and raises no
            // event.
            modifyParent = parent;
            this.isAlphaColorReference = isAlphaColorReference;
        }

        /// <summary>
        /// Parentless instance, as used by PhxClone.
        /// </summary>
        public YarnTextureColorReferenceData() { }
        #endregion

        #region Methods
        // --------------- undo/redo (start) -------------------------
        #region Methods
        internal void SetModified()
        {
            modifyParent?.SetModified();
        }

        internal void Relocate(YarnTextureData newModifyParent)
        {
            modifyParent = newModifyParent;
        }

        internal void ResetParent()
        {
            modifyParent = null;
        }
        #endregion
        // --------------- undo/redo (end) -------------------------

        private void AddYarnTextureColorReferencePointData(YarnTextureColorReferencePointData newElement)
        {
            // The point's parent is set first. The task stores null as the old value and the point
            // as the new value, which Process uses to remove that same point on undo.
            newElement.Relocate(this);
            this.AddTransactionTask(null, newElement, YarnTextureColorReferenceDataReferencePointsCollectionChangeType.Added);

            // There is no duplicate check, so adding an instance already in the list appends it a
            // second time.
            lock (referencePoints)
            {
                referencePoints.Add(newElement);
            }
            // Listeners are notified only after the list already contains the point.
            FireReferencePointsCollectionChangedEvent(YarnTextureColorReferenceDataReferencePointsCollectionChangeType.Added, newElement);
            SetModified();
            InvalidThumbnail();
        }

        private void RemoveYarnTextureColorReferencePointData(YarnTextureColorReferencePointData elementToRemove)
        {
            // Removing a point that is not in the list leaves the list unchanged. The steps after
            // the lock still run: a task is recorded, the event fires and the point's parent is
            // reset.
            lock (referencePoints)
            {
                if (referencePoints.Contains(elementToRemove))
                {
                    referencePoints.Remove(elementToRemove);
                }
            }
            // The removed instance is stored as the old value, and undo re-adds this same
            // instance.
            this.AddTransactionTask(elementToRemove, null, YarnTextureColorReferenceDataReferencePointsCollectionChangeType.Removed);
            FireReferencePointsCollectionChangedEvent(YarnTextureColorReferenceDataReferencePointsCollectionChangeType.Removed, elementToRemove);
            elementToRemove.ResetParent();
            SetModified();
            InvalidThumbnail();
        }

        public void AddYarnTextureColorReferencePointData(IYarnTextureColorReferencePointData newItem)
        {
            // Only the concrete YarnTextureColorReferencePointData type is stored; any other
            // implementation is ignored silently.
            if (newItem is YarnTextureColorReferencePointData typedItem)
            {
                AddYarnTextureColorReferencePointData(typedItem);
            }
        }

        public void RemoveYarnTextureColorReferencePointData(IYarnTextureColorReferencePointData itemToRemove)
        {
            // As with adding, items of any other implementation are ignored without error.
            if (itemToRemove is YarnTextureColorReferencePointData typedItem)
            {
                RemoveYarnTextureColorReferencePointData(typedItem);
            }
        }

        /// <summary>
        /// The new point gets this instance as its parent but is not added to the list; the caller
        /// still has to add it.
        /// </summary>
        IYarnTextureColorReferencePointData IYarnTextureColorReferenceData.CreateNewYarnTextureColorReferencePointData() => CreateNewYarnTextureColorReferencePointData();

        internal void InvalidThumbnail() => modifyParent?.InvalidThumbnail();

        private YarnTextureColorReferencePointData CreateNewYarnTextureColorReferencePointData() => new YarnTextureColorReferencePointData(this);

        private void CopyReferencePointsCollection(YarnTextureColorReferenceData target)
        {
            // ToList takes a snapshot because each removal changes target.referencePoints, and
            // enumerating the live list while removing from it would throw. Each removal is
            // recorded on the target as an undoable task.
            foreach (var item in target.referencePoints.ToList())
            {
                target.RemoveYarnTextureColorReferencePointData((YarnTextureColorReferencePointData)item);
            }

            foreach (var item in ReferencePoints)
            {
                // Points are cloned, so source and target never share point instances. Adding
                // relocates each clone to the target and keeps the source order.
                var newObject = item.PhxClone();
                target.AddYarnTextureColorReferencePointData((YarnTextureColorReferencePointData)newObject);
            }
        }

        void IYarnTextureColorReferenceData.CopyTo(IYarnTextureColorReferenceData target)
        {
            CopyTo((YarnTextureColorReferenceData)target);
        }

        internal void CopyTo(YarnTextureColorReferenceData target)
        {
            // Points are replaced first, then the scalars are set through setters, so the target
            // records a task and raises an event for each difference. For example, a target with 3
            // points copying a source with 2 records 3 removals followed by 2 additions.
            CopyReferencePointsCollection(target);
            target.ResultColor = resultColor;
            target.ShowPins = showPins;
            target.IsAlphaColorReference = isAlphaColorReference;
        }

        IYarnTextureColorReferenceData IPhxCloneable<IYarnTextureColorReferenceData>.PhxClone()
        {
            // The clone starts parentless with an empty list, so CopyTo only adds cloned points
            // and sets the scalars that differ from their initial values.
            var targetItem = new YarnTextureColorReferenceData();
            CopyTo(targetItem);
            return targetItem;
        }

        public YarnTextureColorReferenceData PhxClone()
        {
            var targetItem = new YarnTextureColorReferenceData();
            CopyTo(targetItem);
            return targetItem;
        }

        private void FireChangedEvent(YarnTextureColorReferenceDataProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<YarnTextureColorReferenceDataProperties>(property));
        }

        private void FireReferencePointsCollectionChangedEvent(YarnTextureColorReferenceDataReferencePointsCollectionChangeType changeType, YarnTextureColorReferencePointData item)
        {
            referencePointsCollectionChangedEvent.FireEvent(this, new EventArgs<YarnTextureColorReferenceDataReferencePointsCollectionChangeType, IYarnTextureColorReferencePointData>(changeType, item));
        }

        // --------------- transaction (start) -----------------------
        public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // The two checks test different enum types. A task matches at most one of them, and a
            // task of neither type is ignored.
            if (dataTaskRef.Property is YarnTextureColorReferenceDataProperties property)
            {
                switch (property)
                {
                    case YarnTextureColorReferenceDataProperties.ResultColor:
                        // Undo applies OldValue and redo applies NewValue, through the public
                        // setter so the usual notifications fire.
                        ResultColor = processType == ProcessType.Undo ? ((IDataTaskRef<DataColor>)dataTaskRef).OldValue : ((IDataTaskRef<DataColor>)dataTaskRef).NewValue;
                        break;
                    case YarnTextureColorReferenceDataProperties.ShowPins:
                        ShowPins = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case YarnTextureColorReferenceDataProperties.IsAlphaColorReference:
                        IsAlphaColorReference = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            if (dataTaskRef.Property is YarnTextureColorReferenceDataReferencePointsCollectionChangeType changeType)
            {
                switch (changeType)
                {
                    case YarnTextureColorReferenceDataReferencePointsCollectionChangeType.Added:
                        {
                            // The as-cast yields null for a task with another value type, and a
                            // null NewValue also skips the step; in both cases nothing happens.
                            if ((dataTaskRef as IDataTaskRef<YarnTextureColorReferencePointData>)?.NewValue != null)
                            {
                                if (processType == ProcessType.Undo)
                                {
                                    // Undo of an add removes that same instance, which resets its
                                    // parent and records a Removed task through
                                    // AddTransactionTask.
                                    RemoveYarnTextureColorReferencePointData(((IDataTaskRef<YarnTextureColorReferencePointData>)dataTaskRef).NewValue);
                                }
                                else
                                {
                                    // Redo adds the recorded instance again, so a later undo of
                                    // this redo removes that same instance from the list.
                                    AddYarnTextureColorReferencePointData(((IDataTaskRef<YarnTextureColorReferencePointData>)dataTaskRef).NewValue);
                                }
                            }
                            break;
                        }
                    case YarnTextureColorReferenceDataReferencePointsCollectionChangeType.Removed:
                        {
                            if ((dataTaskRef as IDataTaskRef<YarnTextureColorReferencePointData>)?.OldValue != null)
                            {
                                // For a removal the directions are reversed: Redo removes again,
                                // while Undo restores the removed point.
                                if (processType == ProcessType.Redo)
                                {
                                    RemoveYarnTextureColorReferencePointData(((IDataTaskRef<YarnTextureColorReferencePointData>)dataTaskRef).OldValue);
                                }
                                else
                                {
                                    // Undo of a removal re-adds the stored instance. The add
                                    // relocates it back to this instance and appends it at the
                                    // end, so its former position in the list is not restored.
                                    AddYarnTextureColorReferencePointData(((IDataTaskRef<YarnTextureColorReferencePointData>)dataTaskRef).OldValue);
                                }
                            }
                            break;
                        }
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // Recording is skipped entirely when TransactionManagerAccess.Instance is null.
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }
        // --------------- transaction (end) -------------------------
        #endregion
        #region Serialization
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // dataset357 selects this class's format version; -1 means nothing is written and null
            // is returned.
            var nodeVersion = schema[StorageDataIdentifier.dataset357];
            if (nodeVersion == -1)
            {
                return null;
            }
            switch (nodeVersion)
            {
                case 1:
                    // Points are written first, as n0 children in list order, and Load adds them
                    // back in that same order.
                    foreach (IYarnTextureColorReferencePointData referencePoint in referencePoints)
                    {
                        targetNode.Add(((IDataContract)referencePoint).Save(schema, new YElement("n0")));
                    }
                    targetNode.SetAttributeValue("a0", resultColor.ToHex());
                    targetNode.SetAttributeValue("a1", showPins);
                    targetNode.SetAttributeValue("a2", isAlphaColorReference);
                    // This check is always true here after the three attributes are set, so
                    // version 1 nodes carry v = 1.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", nodeVersion);
                    }
                    break;
                default:
                    throw new VersionNotFoundException($"{this.GetType().FullName}: {nodeVersion}");
            }
            return targetNode.HasAttributes ? targetNode : null;
        }

        public bool Load(YElement node)
        {
            // Without a version the node is rejected with a WrongNode error before any field or
            // point changes.
            var nodeVersion = node.VersionAttribute();
            if (nodeVersion == -1)
            {
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            }

            switch (nodeVersion)
            {
                case 1:
                    for (XmlKind attributeKind = node.AttribIteratorXmlKindFirst(); attributeKind != YAttribute.EmptyXmlKind; attributeKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (attributeKind)
                        {
                            case XmlKind.VERSION:
                                break;
                            case XmlKind.a0:
                                // Values go straight into the fields, bypassing the setters, so
                                // loading records no undo steps for the scalars and raises no
                                // Changed events.
                                if (node.AttribIteratorValue(out string a0Value) && DataColor.TryParse(a0Value, out resultColor))
                                {
                                    break;
                                }
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a1:
                                // bool.TryParse accepts "True" or "false" in any letter case, with
                                // surrounding whitespace. Other text such as "1" fails, sets
                                // showPins to false and reports InvalidValue.
                                if (node.AttribIteratorValue(out string a1Value) && bool.TryParse(a1Value, out showPins))
                                {
                                    break;
                                }
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a2:
                                if (node.AttribIteratorValue(out string a2Value) && bool.TryParse(a2Value, out isAlphaColorReference))
                                {
                                    break;
                                }
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, attributeKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    // Existing points are not cleared first, so loading into a non-empty instance
                    // appends the loaded points to them.
                    for (XmlKind elementKind = node.ElementIteratorXmlKindFirst(out YElement element); elementKind != YElement.EmptyXmlKind; elementKind = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (elementKind)
                        {
                            case XmlKind.VERSION:
                                break;
                            case XmlKind.n0:
                                {
                                    // The new point already has this instance as its parent, but
                                    // it enters the list only after its own Load succeeds.
                                    YarnTextureColorReferencePointData referencePointElement = CreateNewYarnTextureColorReferencePointData();
                                    if (!referencePointElement.Load(element))
                                    {
                                        // A failed point aborts the whole load at once: points
                                        // added earlier stay in the list, and later elements are
                                        // not read.
                                        return false;
                                    }
                                    // This goes through the normal add path, so each loaded point
                                    // records an Added task, raises
                                    // ReferencePointsCollectionChanged, marks the parent modified
                                    // and invalidates the thumbnail, unlike the scalar attributes.
                                    AddYarnTextureColorReferencePointData(referencePointElement);
                                    break;
                                }
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, elementKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    break;
                default:
                    // An unsupported version is reported but the method still returns true, with
                    // nothing loaded.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }
            return true;
        }
        #endregion
    }
}
