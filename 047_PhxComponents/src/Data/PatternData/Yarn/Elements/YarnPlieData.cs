/*
 * Holds the ply settings of a yarn type: the active model kind, a standard and a rope model data
 * object, and an ordered list of start parameters. Changes to Model and to the starts list are
 * recorded as transaction tasks, raise events and are forwarded to the owning YarnTypeData as
 * modifications. Process later replays those tasks for undo and redo from the recorded old and new
 * values. Save and Load map the same data to a versioned XML node. CopyTo and PhxClone copy the
 * model kind and model data and clone every start into the target.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.Yarn.Elements.PlieModels;
using Phx.Components.Infrastructure;
using XmlExtensions = Phx.Components.Data.XmlExtensions;
namespace Phx.Components.Data.PatternData.Yarn.Elements
{
    /// <summary>
    /// This class does not derive from a yarn element base; it reaches its owner only through
    /// modifyParent.
    /// </summary>
    public class YarnPlieData : IYarnPlieData, IDataContractRef, IDataContract, IPhxCloneable<IYarnPlieData>, IPhxCloneable<YarnPlieData>
    {
        /// <summary>
        /// Written through the Model setter for tracked changes. Load and InitDefaults write it
        /// directly, which skips the transaction, event and SetModified.
        /// </summary>
        private PlieModelKind model;
        /// <summary>
        /// Both model data objects are created in the constructor with this as owner. CopyTo and
        /// Load fill them in place, and nothing in this class replaces them.
        /// </summary>
        private IYarnPlieModelStandardData standardModelData;
        private IYarnPlieModelRopeData ropeModelData;
        /// <summary>
        /// Null after the parameterless constructor until Relocate is called; while it is null,
        /// SetModified and InvalidThumbnail do nothing.
        /// </summary>
        private YarnTypeData modifyParent;
        /// <summary>
        /// Changed only by AddPlieStartParameterData, RemovePlieStartParameterData and
        /// InitDefaults, each under a lock on the list itself.
        /// </summary>
        private List<IPlieStartParameterData> starts = new();

        #region Events

        public event EventHandler<EventArgs<YarnPlieDataProperties>> Changed
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }
        private readonly WeakEvent changedEvent = new();

        /// <summary>
        /// Raised for each start added or removed, with that instance, including during load, copy,
        /// undo and redo.
        /// </summary>
        public event EventHandler<EventArgs<YarnPlieDataStartsCollectionChangeType, IPlieStartParameterData>> StartsCollectionChanged
        {
            add => startsCollectionChangedEvent.Add(value);
            remove => startsCollectionChangedEvent.Remove(value);
        }
        private readonly WeakEvent startsCollectionChangedEvent = new();

        #endregion
        #region PhxClone<YarnPlieData>

        void IYarnPlieData.CopyTo(
            IYarnPlieData target)
        {
            CopyTo((YarnPlieData)target);
        }

        /// <summary>
        /// Setting target.Model goes through its setter, so target records a task and raises
        /// Changed only if the kind differs. Model data is copied into target's existing objects,
        /// and starts are cloned rather than shared.
        /// </summary>
        internal void CopyTo(
            YarnPlieData    target)
        {
            target.Model = model;
            standardModelData.CopyTo(target.StandardModelData);
            ropeModelData.CopyTo(target.RopeModelData);

            CopyStartsCollection(
                target);
        }

        #endregion
        #region IPhxCloneable<IYarnPlieData>

        /// <summary>
        /// Both clone paths start from an instance without a parent, so the clone's SetModified and
        /// InvalidThumbnail do nothing until Relocate is called.
        /// </summary>
        IYarnPlieData IPhxCloneable<IYarnPlieData>.PhxClone()
        {
            YarnPlieData clonedData = new();
            CopyTo(clonedData);
            return clonedData;
        }

        #endregion
        #region IPhxCloneable<YarnPlieData>

        public YarnPlieData PhxClone()
        {
            YarnPlieData clonedData = new();
            CopyTo(clonedData);
            return clonedData;
        }

        #endregion

        #region FireEvents

        private void FireChangedEvent(
            YarnPlieDataProperties    property)
        {
            changedEvent.FireEvent(this, new EventArgs<YarnPlieDataProperties>(property));
        }

        /// <summary>
        /// Takes the concrete start type but raises the event with the interface type.
        /// </summary>
        private void FireStartsCollectionChangedEvent(
            YarnPlieDataStartsCollectionChangeType    changeType,
            PlieStartParameterData                    item)
        {
            startsCollectionChangedEvent.FireEvent(this, new EventArgs<YarnPlieDataStartsCollectionChangeType, IPlieStartParameterData>(changeType, item));
        }

        #endregion
        #region Transaction

        /// <summary>
        /// Undo restores the old Model, and any other process type the new one. Start changes are
        /// replayed with the same instances that were recorded, and null values are skipped.
        /// Unlisted members of either enum throw ArgumentOutOfRangeException.
        /// </summary>
        public void Process(
            IDataTaskRef    dataTaskRef,
            ProcessType     processType)
        {
            if (dataTaskRef.Property is YarnPlieDataProperties property)
            {
                switch (property)
                {
                    case YarnPlieDataProperties.Model:
                        {
                            Model = processType == ProcessType.Undo ? ((IDataTaskRef<PlieModelKind>)dataTaskRef).OldValue : ((IDataTaskRef<PlieModelKind>)dataTaskRef).NewValue;
                            break;
                        }
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            if (dataTaskRef.Property is YarnPlieDataStartsCollectionChangeType elementChangeType)
            {
                switch (elementChangeType)
                {
                    // AddPlieStartParameterData records null as old and the start as new, so
                    // NewValue holds the start here.
                    case YarnPlieDataStartsCollectionChangeType.Added:
                        if (dataTaskRef is IDataTaskRef<PlieStartParameterData> newElementTaskRef)
                        {
                            if (newElementTaskRef.NewValue != null)
                            {
                                if (processType == ProcessType.Undo)
                                {
                                    RemovePlieStartParameterData(newElementTaskRef.NewValue);
                                }
                                else
                                {
                                    // The stored instance is added on redo, so a later undo of
                                    // this "Added" task finds and removes that same instance.
                                    AddPlieStartParameterData(newElementTaskRef.NewValue);
                                }
                            }
                        }
                        break;
                    // RemovePlieStartParameterData records the start as old and null as new. Only
                    // Redo removes; other process types add it back at the end of the list.
                    case YarnPlieDataStartsCollectionChangeType.Removed:
                        if (dataTaskRef is IDataTaskRef<PlieStartParameterData> removedElementTaskRef)
                        {
                            if (removedElementTaskRef.OldValue != null)
                            {
                                if (processType == ProcessType.Redo)
                                {
                                    RemovePlieStartParameterData(removedElementTaskRef.OldValue);
                                }
                                else
                                {
                                    // Undo of a removal adds the stored instance back, so a later
                                    // redo removes that same instance.
                                    AddPlieStartParameterData(removedElementTaskRef.OldValue);
                                }
                            }
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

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
        /// Writes model as attribute a0, standard data as n0, rope data as n1, and one n2 per start
        /// in list order. Because a0 is always set in version 1, the node is always returned there.
        /// -1 returns null, and any other version throws VersionNotFoundException.
        /// </summary>
        public YElement Save(
            IStorageSchema          schema,
            YElement?               targetNode)
        {
            switch (schema[StorageDataIdentifier.dataset343])
            {
                case 1:
                    {
                        targetNode.SetAttributeValue("a0", model);
                        targetNode.Add(((IDataContract)standardModelData).Save(schema, new YElement("n0")));
                        targetNode.Add(((IDataContract)ropeModelData).Save(schema, new YElement("n1")));
                        foreach (var elem in starts)
                        {
                            targetNode.Add(((IDataContract)elem).Save(schema, new YElement("n2")));
                        }
                        if (targetNode.HasAttributes || targetNode.HasElements)
                        {
                            targetNode.SetAttributeValue("v", schema[StorageDataIdentifier.dataset343]);
                        }
                        break;
                    }
                case -1: { return null; }
                default:
                    throw new VersionNotFoundException(GetType().FullName + @": " + schema[StorageDataIdentifier.dataset343].ToString());
            }

            return targetNode.HasAttributes ? targetNode : null;
        }

        /// <summary>
        /// Loads into this instance: the two model objects are filled in place, and starts are
        /// appended without removing those already present.
        /// </summary>
        public Boolean Load(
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
                                    case (XmlKind)2160649:
                                        {
                                            // Assigns the field directly, so there is no
                                            // transaction, event or SetModified. On failure,
                                            // Enum.TryParse leaves model at the enum's zero value,
                                            // and loading continues after the error is reported.
                                            if (!node.AttribIteratorValue(out string value) || !Enum.TryParse(value, out model))
                                            {
                                                FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue, false);
                                            }
                                        }
                                        break;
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
                                    // Standard and rope data load into the objects made in the
                                    // constructor; a failure in either ends the load with false.
                                    case (XmlKind)2449262:
                                        {
                                            if (!((IDataContract)standardModelData).Load(childNode))
                                            {
                                                return false;
                                            }
                                        }
                                        break;
                                    case (XmlKind)2449411:
                                        {
                                            if (!((IDataContract)ropeModelData).Load(childNode))
                                            {
                                                return false;
                                            }
                                        }
                                        break;
                                    // Each start is built with this as owner and loaded fully
                                    // before it is added, so a start that fails to load never
                                    // enters the list. Starts added before it remain.
                                    case (XmlKind)2449560:
                                        {
                                            var childData = CreateNewPlieStartParameterData();
                                            if (!childData.Load(childNode))
                                            {
                                                return false;
                                            }
                                            AddPlieStartParameterData(childData);
                                        }
                                        break;
                                }
                            }
                        }
                        break;
                    }
                // Version -1 fails as the wrong node. Other unknown versions are reported, but the
                // method returns true without reading anything.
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

        #region Data/Model/Inputs - PlieModel
        /// <summary>
        /// The task is recorded while model still holds the old value, so it stores both values. An
        /// equal value causes no task, event or thumbnail invalidation.
        /// </summary>
        public PlieModelKind Model
        {
            get => model;
            set
            {
                if (model != value)
                {
                    AddTransactionTask(model, value, YarnPlieDataProperties.Model);
                    model = value;
                    SetModified();
                    FireChangedEvent(YarnPlieDataProperties.Model);
                    InvalidThumbnail();
                }
            }
        }

        /// <summary>
        /// There is no setter: the object is created once in the constructor and changed in place.
        /// </summary>
        public IYarnPlieModelStandardData StandardModelData
        {
            get => standardModelData;
        }

        public IYarnPlieModelRopeData RopeModelData
        {
            get => ropeModelData;
        }

        /// <summary>
        /// Returns the live list behind a read-only interface, not a copy.
        /// </summary>
        public IReadOnlyList<IPlieStartParameterData> Starts
        {
            get => starts;
        }
        #endregion

        public YarnPlieData()
        {
            standardModelData = new YarnPlieModelStandardData(this);
            ropeModelData = new YarnPlieModelRopeData(this);
        }

        /// <summary>
        /// Runs the parameterless constructor first, so both model data objects exist before the
        /// parent is set.
        /// </summary>
        public YarnPlieData(YarnTypeData yarnType) : this()
        {
            modifyParent = yarnType;
        }

        #region IYarnPlieData

        /// <summary>
        /// These casts throw InvalidCastException when given a different IPlieStartParameterData
        /// implementation.
        /// </summary>
        void IYarnPlieData.AddPlieStartParameter(
            IPlieStartParameterData    newElement)
        {
            AddPlieStartParameterData((PlieStartParameterData)newElement);
        }

        void IYarnPlieData.RemovePlieStartParameter(
            IPlieStartParameterData    elementToRemove)
        {
            RemovePlieStartParameterData((PlieStartParameterData)elementToRemove);
        }

        /// <summary>
        /// Returns a start owned by this plie but not in Starts; it appears there only after
        /// AddPlieStartParameter.
        /// </summary>
        IPlieStartParameterData IYarnPlieData.CreateNewPlieStartParameter()
        {
            return CreateNewPlieStartParameterData();
        }

        /// <summary>
        /// Adds one default start only when the list is empty, so repeated calls don't stack
        /// starts. The model is set directly to Standard, without a transaction or Changed event.
        /// </summary>
        public void InitDefaults()
        {
            lock (starts)
            {
                if (starts.Count == 0)
                {
                    starts.Add(new PlieStartParameterData(this));
                }
            }

            model = PlieModelKind.Standard;
            standardModelData.InitDefaults();
            ropeModelData.InitDefaults();
        }
        #endregion
        #region SubType Handling

        /// <summary>
        /// Only repoints the parent; nothing is marked modified.
        /// </summary>
        internal virtual void Relocate(
            YarnTypeData    newModifyParent)
        {
            modifyParent = newModifyParent;
        }

        /// <summary>
        /// Forwarded to the parent YarnTypeData; a plie without a parent keeps no modified state of
        /// its own.
        /// </summary>
        internal void SetModified()
        {
            modifyParent?.SetModified();
        }

        internal void InvalidThumbnail()
        {
            modifyParent?.InvalidThumbnail();
        }

        /// <summary>
        /// The event fires while the element still points to this plie, and Relocate(null) detaches
        /// it afterwards. The task, event and detach happen even when the element wasn't in the
        /// list.
        /// </summary>
        private void RemovePlieStartParameterData(
            PlieStartParameterData    elementToRemove)
        {
            lock (starts)
            {
                if (starts.Contains(elementToRemove))
                {
                    starts.Remove(elementToRemove);
                }
            }
            AddTransactionTask(elementToRemove, (PlieStartParameterData)null, YarnPlieDataStartsCollectionChangeType.Removed);
            FireStartsCollectionChangedEvent(YarnPlieDataStartsCollectionChangeType.Removed, elementToRemove);
            elementToRemove.Relocate(null);
            SetModified();
        }

        /// <summary>
        /// Relocate comes first, so the new start reports to this plie from the moment it is added.
        /// The list is appended without a duplicate check.
        /// </summary>
        private void AddPlieStartParameterData(
            PlieStartParameterData    newElement)
        {
            newElement.Relocate(this);
            AddTransactionTask((PlieStartParameterData)null, newElement, YarnPlieDataStartsCollectionChangeType.Added);

            lock (starts)
            {
                starts.Add(newElement);
            }
            FireStartsCollectionChangedEvent(YarnPlieDataStartsCollectionChangeType.Added, newElement);
            SetModified();
        }
        #endregion
        #region CopyTo()

        private void CopyStartsCollection(
            YarnPlieData    target)
        {
            // ToList takes a snapshot because removing from target.starts while enumerating it
            // would throw.
            foreach (var existingItem in target.starts.ToList())
            {
                target.RemovePlieStartParameterData((PlieStartParameterData)existingItem);
            }

            foreach (PlieStartParameterData item in starts)
            {
                // Cloning leaves the source starts with the source; AddPlieStartParameterData then
                // relocates each clone to target.
                var clonedItem = item.PhxClone();
                target.AddPlieStartParameterData((PlieStartParameterData)clonedItem);
            }
        }

        #endregion
        #region Create / CreateNewPlieStartParameterData

        /// <summary>
        /// Builds a start owned by this plie but not yet added to starts; callers such as Load add
        /// it only after it is filled.
        /// </summary>
        private PlieStartParameterData CreateNewPlieStartParameterData()
        {
            return new PlieStartParameterData(this);
        }

        #endregion
    }
}
