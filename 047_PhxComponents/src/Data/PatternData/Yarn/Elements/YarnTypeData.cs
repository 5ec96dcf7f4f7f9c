/*
 * Holds the editable settings of one yarn type: a fixed stitch geometry, a fixed colour collection
 * and a list of plies. Edits go through the setters and through AddYarnPlie and RemoveYarnPlie,
 * which record old and new values with AddTransactionTask. Process later replays those tasks
 * through the same paths for undo and redo. CopyTo and PhxClone build copies through the target's
 * setters, and CopyPliesCollection swaps in cloned plies. Save and Load map the object to a
 * versioned XML element, LoadFromFileStream and SaveAsFileStream wrap them for a whole stream, and
 * OnUpdateThumbnailRequest renders a thumbnail into the metadata.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Yarn.Elements
{
    /// <summary>
    /// Settings of one yarn type: geometry, colours, weight, rotation and the plies it is twisted
    /// of. Every public setter records an undo entry, marks the element modified and raises
    /// Changed; setters that change the look also invalidate the thumbnail. Load and InitDefaults
    /// write the fields directly, so they produce no undo entries and no events.
    /// </summary>
    public class YarnTypeData : YarnBaseElementData, IYarnTypeData, IDataContractRef, IPhxCloneable<IYarnTypeData>, IPhxCloneable<YarnTypeData>
    {
        /// <summary>
        /// One event serves every property; its argument names the property that changed, Key and
        /// Id from the base element included.
        /// </summary>
        private readonly Phx.Components.Infrastructure.WeakEvent changedEvent = new Phx.Components.Infrastructure.WeakEvent();
        public event EventHandler<EventArgs<YarnTypeDataProperties>> Changed
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        /// <summary>
        /// Kept apart from Changed so listeners learn which ply was added or removed.
        /// </summary>
        private readonly Phx.Components.Infrastructure.WeakEvent pliesCollectionChangedEvent = new Phx.Components.Infrastructure.WeakEvent();
        public event EventHandler<EventArgs<YarnTypeDataPliesCollectionChangeType, IYarnPlieData>> PliesCollectionChanged
        {
            add => pliesCollectionChangedEvent.Add(value);
            remove => pliesCollectionChangedEvent.Remove(value);
        }

        /// <summary>
        /// Created once in the constructor; CopyTo and Load fill this instance.
        /// </summary>
        private readonly IStitchGeometryData stitchGeometryData;
        /// <summary>
        /// Never null after construction, and callers always get the same instance.
        /// </summary>
        public IStitchGeometryData StitchGeometryData => stitchGeometryData;

        /// <summary>
        /// Owned like stitchGeometryData: created once with this as parent and filled in place.
        /// </summary>
        private readonly IYarnColorCollectionData yarnColorCollectionData;
        public IYarnColorCollectionData YarnColorCollectionData => yarnColorCollectionData;

        /// <summary>
        /// Adds and removes lock this list. Plies hands out the live list itself, so readers see
        /// later changes, and their reads are not covered by that lock.
        /// </summary>
        private readonly List<IYarnPlieData> plies = new List<IYarnPlieData>();
        public IReadOnlyList<IYarnPlieData> Plies => plies;

        private YarnQualityUnit weightUnit;
        public YarnQualityUnit WeightUnit
        {
            get => weightUnit;
            set
            {
                // Every setter follows the same order: equality guard, record the old and new
                // value, write the field, SetModified, then Changed. The task is recorded before
                // the write so that it still gets the old value.
                if (weightUnit != value)
                {
                    AddTransactionTask(weightUnit, value, YarnTypeDataProperties.WeightUnit);
                    weightUnit = value;
                    SetModified();
                    FireChangedEvent(YarnTypeDataProperties.WeightUnit);
                }
            }
        }

        private double weight;
        public double Weight
        {
            get => weight;
            set
            {
                if (weight != value)
                {
                    AddTransactionTask(weight, value, YarnTypeDataProperties.Weight);
                    weight = value;
                    SetModified();
                    FireChangedEvent(YarnTypeDataProperties.Weight);
                }
            }
        }

        private float coreRadius;
        public float CoreRadius
        {
            get => coreRadius;
            set
            {
                // Equals treats NaN as equal to NaN, so setting NaN twice records only one change.
                if (!coreRadius.Equals(value))
                {
                    AddTransactionTask(coreRadius, value, YarnTypeDataProperties.CoreRadius);
                    coreRadius = value;
                    SetModified();
                    FireChangedEvent(YarnTypeDataProperties.CoreRadius);
                    // Only core radius, rotation, rotation model, ply order, rotation direction
                    // and ply adds and removes invalidate the thumbnail. Weight, unit and the
                    // preview colour settings do not.
                    InvalidThumbnail();
                }
            }
        }

        private int yarnRotation;
        public int YarnRotation
        {
            get => yarnRotation;
            set
            {
                if (yarnRotation != value)
                {
                    AddTransactionTask(yarnRotation, value, YarnTypeDataProperties.YarnRotation);
                    yarnRotation = value;
                    SetModified();
                    FireChangedEvent(YarnTypeDataProperties.YarnRotation);
                    InvalidThumbnail();
                }
            }
        }

        private bool usePreviewColorTable;
        public bool UsePreviewColorTable
        {
            get => usePreviewColorTable;
            set
            {
                if (usePreviewColorTable != value)
                {
                    AddTransactionTask(usePreviewColorTable, value, YarnTypeDataProperties.UsePreviewColorTable);
                    usePreviewColorTable = value;
                    SetModified();
                    FireChangedEvent(YarnTypeDataProperties.UsePreviewColorTable);
                }
            }
        }

        private YarnRotationModel yarnRotationModel;
        public YarnRotationModel YarnRotationModel
        {
            get => yarnRotationModel;
            set
            {
                if (yarnRotationModel != value)
                {
                    AddTransactionTask(yarnRotationModel, value, YarnTypeDataProperties.YarnRotationModel);
                    yarnRotationModel = value;
                    SetModified();
                    FireChangedEvent(YarnTypeDataProperties.YarnRotationModel);
                    InvalidThumbnail();
                }
            }
        }

        private PlieOrderModel plieOrderModel;
        public PlieOrderModel PlieOrderModel
        {
            get => plieOrderModel;
            set
            {
                if (plieOrderModel != value)
                {
                    AddTransactionTask(plieOrderModel, value, YarnTypeDataProperties.PlieOrderModel);
                    plieOrderModel = value;
                    SetModified();
                    FireChangedEvent(YarnTypeDataProperties.PlieOrderModel);
                    InvalidThumbnail();
                }
            }
        }

        private DataColor previewColor;
        public DataColor PreviewColor
        {
            get => previewColor;
            set
            {
                if (previewColor != value)
                {
                    AddTransactionTask(previewColor, value, YarnTypeDataProperties.PreviewColor);
                    previewColor = value;
                    SetModified();
                    FireChangedEvent(YarnTypeDataProperties.PreviewColor);
                }
            }
        }

        private bool invertRotationDirection;
        public bool InvertRotationDirection
        {
            get => invertRotationDirection;
            set
            {
                if (invertRotationDirection != value)
                {
                    AddTransactionTask(invertRotationDirection, value, YarnTypeDataProperties.InvertRotationDirection);
                    invertRotationDirection = value;
                    SetModified();
                    FireChangedEvent(YarnTypeDataProperties.InvertRotationDirection);
                    InvalidThumbnail();
                }
            }
        }

        #region IPhxCloneable

        /// <summary>
        /// The cast throws for another IYarnTypeData implementation.
        /// </summary>
        void IYarnTypeData.CopyTo(IYarnTypeData target)
        {
            CopyTo((YarnTypeData)target);
        }

        /// <summary>
        /// Copies every setting through the target's setters; the plies of the target are
        /// replaced by clones of these.
        /// </summary>
        internal void CopyTo(YarnTypeData target)
        {
            // Base data is copied first. Geometry and colours are then copied into the target's
            // own instances, because those fields are read-only and cannot be swapped.
            base.CopyTo(target);

            this.stitchGeometryData.CopyTo(target.StitchGeometryData);
            this.yarnColorCollectionData.CopyTo(target.YarnColorCollectionData);

            // Because the setters are used, only values that differ on the target record tasks and
            // raise Changed, and the look-affecting ones invalidate the target's thumbnail.
            target.WeightUnit = weightUnit;
            target.Weight = weight;
            target.CoreRadius = coreRadius;
            target.YarnRotation = yarnRotation;
            target.UsePreviewColorTable = usePreviewColorTable;
            target.YarnRotationModel = yarnRotationModel;
            target.PlieOrderModel = plieOrderModel;
            target.PreviewColor = previewColor;
            target.InvertRotationDirection = invertRotationDirection;

            // Plies come last; each removal and each addition on the target records its own task
            // and raises its own event.
            CopyPliesCollection(target);
        }

        IYarnTypeData IPhxCloneable<IYarnTypeData>.PhxClone()
        {
            return PhxClone();
        }

        public YarnTypeData PhxClone()
        {
            // The constructor does not call InitDefaults, so the new instance starts with zeroed
            // fields and no plies, and CopyTo supplies everything.
            YarnTypeData result = new YarnTypeData();
            CopyTo(result);
            return result;
        }

        #endregion

        public YarnTypeData()
        {
            // Both children get this as their parent. No defaults are set here, so without
            // InitDefaults or Load the yarn type has no ply and a weight and core radius of 0.
            stitchGeometryData = new StitchGeometryData(this);
            yarnColorCollectionData = new YarnColorCollectionData(this);
        }

        public override YarnElementKind ElementKind => YarnElementKind.YarnType;

        private void FireChangedEvent(YarnTypeDataProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<YarnTypeDataProperties>(property));
        }

        private void FirePliesCollectionChangedEvent(YarnTypeDataPliesCollectionChangeType changeType, YarnPlieData item)
        {
            pliesCollectionChangedEvent.FireEvent(this, new EventArgs<YarnTypeDataPliesCollectionChangeType, IYarnPlieData>(changeType, item));
        }

        /// <summary>
        /// Key and Id have the same numbers in both enums.
        /// </summary>
        protected override void FireChangedEvent(YarnBaseElementDataProperties property)
        {
            FireChangedEvent((YarnTypeDataProperties)property);
        }

        /// <summary>
        /// Replays one recorded change through the public setters (undo: old value, redo: new
        /// value). A removed or added ply comes back as the recorded instance.
        /// </summary>
        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Only two kinds of Property are handled, YarnTypeDataProperties and ply collection
            // change types; any other value falls through and does nothing.
            switch (dataTaskRef.Property)
            {
                case YarnTypeDataProperties property:
                    switch (property)
                    {
                        case YarnTypeDataProperties.Key:
                            // Key and Id are set through the base element's setters and the rest
                            // through this class's setters, so the equality guards and the events
                            // run as they do for an edit.
                            Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                            break;
                        case YarnTypeDataProperties.Id:
                            Id = processType == ProcessType.Undo ? ((IDataTaskRef<Guid>)dataTaskRef).OldValue : ((IDataTaskRef<Guid>)dataTaskRef).NewValue;
                            break;
                        case YarnTypeDataProperties.WeightUnit:
                            WeightUnit = processType == ProcessType.Undo ? ((IDataTaskRef<YarnQualityUnit>)dataTaskRef).OldValue : ((IDataTaskRef<YarnQualityUnit>)dataTaskRef).NewValue;
                            break;
                        case YarnTypeDataProperties.Weight:
                            Weight = processType == ProcessType.Undo ? ((IDataTaskRef<double>)dataTaskRef).OldValue : ((IDataTaskRef<double>)dataTaskRef).NewValue;
                            break;
                        case YarnTypeDataProperties.CoreRadius:
                            CoreRadius = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
                            break;
                        case YarnTypeDataProperties.YarnRotation:
                            YarnRotation = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                            break;
                        case YarnTypeDataProperties.UsePreviewColorTable:
                            UsePreviewColorTable = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                            break;
                        case YarnTypeDataProperties.YarnRotationModel:
                            YarnRotationModel = processType == ProcessType.Undo ? ((IDataTaskRef<YarnRotationModel>)dataTaskRef).OldValue : ((IDataTaskRef<YarnRotationModel>)dataTaskRef).NewValue;
                            break;
                        case YarnTypeDataProperties.PlieOrderModel:
                            PlieOrderModel = processType == ProcessType.Undo ? ((IDataTaskRef<PlieOrderModel>)dataTaskRef).OldValue : ((IDataTaskRef<PlieOrderModel>)dataTaskRef).NewValue;
                            break;
                        case YarnTypeDataProperties.PreviewColor:
                            PreviewColor = processType == ProcessType.Undo ? ((IDataTaskRef<DataColor>)dataTaskRef).OldValue : ((IDataTaskRef<DataColor>)dataTaskRef).NewValue;
                            break;
                        case YarnTypeDataProperties.InvertRotationDirection:
                            InvertRotationDirection = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                            break;
                        default:
                            // A YarnTypeDataProperties member without a case here throws, so each
                            // new property needs its own case in this switch.
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
                case YarnTypeDataPliesCollectionChangeType changeType:
                    // A task that is not typed for YarnPlieData is dropped without error.
                    if (!(dataTaskRef is IDataTaskRef<YarnPlieData> plieRef))
                        break;
                    switch (changeType)
                    {
                        case YarnTypeDataPliesCollectionChangeType.Added:
                            if (plieRef.NewValue == null)
                                break;
                            // Undo of an add removes the recorded instance; any other process type
                            // adds that same instance again.
                            if (processType == ProcessType.Undo)
                                RemoveYarnPlieData(plieRef.NewValue);
                            else
                                AddYarnPlieData(plieRef.NewValue);
                            break;
                        case YarnTypeDataPliesCollectionChangeType.Removed:
                            if (plieRef.OldValue == null)
                                break;
                            // Redo of a remove takes the ply out again, and any other process type
                            // puts the recorded instance back. AddYarnPlieData appends, so a ply
                            // restored by undo ends up last rather than at its old position.
                            if (processType == ProcessType.Redo)
                                RemoveYarnPlieData(plieRef.OldValue);
                            else
                                AddYarnPlieData(plieRef.OldValue);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
            }
        }

        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // When there is no transaction manager instance, the change still applies but nothing
            // is recorded.
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen<T>(this, oldValue, newValue, property);
        }

        /// <summary>
        /// Sets the values of a new yarn type, directly on the fields: one ply (with its own
        /// defaults) when there is none yet, the stitch geometry defaults, weight 20 Ne and core
        /// radius 1, as a new yarn texture.
        /// </summary>
        public void InitDefaults()
        {
            ((StitchGeometryData)this.stitchGeometryData).InitDefaults();
            // A ply is added only when the list is empty, so a second call, or a call on a loaded
            // yarn type, adds no further ply.
            lock (plies)
            {
                if (plies.Count == 0)
                {
                    var plie = new YarnPlieData(this);
                    plie.InitDefaults();
                    plies.Add(plie);
                }
            }

            // The fields are written directly, so there is no task, no Changed, no SetModified and
            // no thumbnail invalidation. Rotation, models, colours and flags keep their current
            // values.
            weightUnit = YarnQualityUnit.NEC;
            weight = 20;
            coreRadius = 1;
        }

        IYarnPlieData IYarnTypeData.CreateNewYarnPlie()
        {
            // The ply gets this as parent but is not put in the list; it joins the list only
            // through AddYarnPlie.
            return new YarnPlieData(this);
        }

        /// <summary>
        /// Only the concrete YarnPlieData is taken; a ply without starts gets its defaults.
        /// </summary>
        public void AddYarnPlie(IYarnPlieData newElement)
        {
            // Any other IYarnPlieData implementation is ignored silently.
            if (newElement is YarnPlieData plie)
            {
                if (plie.Starts.Count == 0)
                    plie.InitDefaults();
                AddYarnPlieData(plie);
            }
        }

        public void RemoveYarnPlie(IYarnPlieData elementToRemove)
        {
            if (elementToRemove is YarnPlieData plie)
                RemoveYarnPlieData(plie);
        }

        private void AddYarnPlieData(YarnPlieData newElement)
        {
            // The ply is attached first, so the task and the Added handlers see it with this yarn
            // type as its parent.
            newElement.Relocate(this);
            AddTransactionTask(null, newElement, YarnTypeDataPliesCollectionChangeType.Added);
            lock (plies)
            {
                plies.Add(newElement);
            }
            FirePliesCollectionChangedEvent(YarnTypeDataPliesCollectionChangeType.Added, newElement);
            SetModified();
            InvalidThumbnail();
        }

        private void RemoveYarnPlieData(YarnPlieData elementToRemove)
        {
            lock (plies)
            {
                plies.Remove(elementToRemove);
            }
            AddTransactionTask(elementToRemove, null, YarnTypeDataPliesCollectionChangeType.Removed);
            FirePliesCollectionChangedEvent(YarnTypeDataPliesCollectionChangeType.Removed, elementToRemove);
            // The ply is detached only after the Removed event, so handlers still see it attached.
            elementToRemove.Relocate(null);
            SetModified();
            InvalidThumbnail();
        }

        /// <summary>
        /// Clears the target's plies one by one and adds clones of these.
        /// </summary>
        private void CopyPliesCollection(YarnTypeData target)
        {
            // ToList takes a snapshot of the target's list because RemoveYarnPlieData changes that
            // list inside the loop.
            foreach (var plie in target.plies.ToList())
                target.RemoveYarnPlieData((YarnPlieData)plie);
            foreach (var plie in plies)
                target.AddYarnPlieData(((YarnPlieData)plie).PhxClone());
        }

        public override bool LoadFromFileStream(Stream stream)
        {
            // The stream is rewound first, so it must support seeking, and its current position is
            // ignored.
            stream.Seek(0, SeekOrigin.Begin);
            // The flag is set only when no load or clone is already running, and only the call
            // that set it resets it, so a nested call leaves the outer one flagged.
            bool isInLoadingOrCloningState = IoStatus.IsLoadingOrCloningActive;
            if (!isInLoadingOrCloningState) IoStatus.IsLoadingOrCloningActive = true;
            bool result = Load(YDocument.Load(stream).Root);
            if (!isInLoadingOrCloningState) IoStatus.IsLoadingOrCloningActive = false;
            return result;
        }

        protected override void OnUpdateThumbnailRequest(object sender, EventArgs eventArgs)
        {
            var generator = DependencyInjectionFactory.GetInstance<Phx.Components.Native.IYarnThumbnailGenerator2>();

            try
            {
                // Any exception from rendering is swallowed and a null bitmap is skipped; in both
                // cases the previous thumbnail data stays.
                var bmpSource = generator.CreateBitmapSource(this, -1);
                if (bmpSource != null)
                    this.MetaDataInternal.Thumbnail.ThumbnailData = bmpSource.ToByteArray();
            }
            catch (Exception)
            { }
        }

        public override bool SaveAsFileStream(IStorageSchema schema, Stream stream, bool createMetaBlock = true, bool addHistory = true)
        {
            // A history entry is added only when both the meta block and the history are
            // requested.
            if (createMetaBlock && addHistory)
                this.MetaDataInternal.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Changed));

            // The yarn type element is added under the document root after the header. The method
            // returns true whenever no exception escapes.
            var xDocument = new YDocument();
            xDocument.WriteHeader();
            xDocument.Root.Add(this.Save(schema, new YElement("YarnType")));
            xDocument.Save(stream);
            return true;
        }

        /// <summary>
        /// Geometry n0, colours n1, one n2 per ply, the base part pb; the values as attributes
        /// a0..a8 (floats widened to double, the preview colour as hex).
        /// </summary>
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema supplies the version for this dataset; -1 means the yarn type is not
            // written.
            var version = schema[StorageDataIdentifier.dataset345];
            switch (version)
            {
                case -1:
                    return null;
                case 1:
                    targetNode.Add(stitchGeometryData.Save(schema, new YElement("n0")));
                    targetNode.Add(yarnColorCollectionData.Save(schema, new YElement("n1")));
                    // a0, a5 and a6 are read back with Enum.TryParse, so the written text must
                    // stay parsable as those enums.
                    targetNode.SetAttributeValue("a0", weightUnit);
                    targetNode.SetAttributeValue("a1", weight);
                    targetNode.SetAttributeValue("a2", (double)coreRadius);
                    targetNode.SetAttributeValue("a3", yarnRotation);
                    targetNode.SetAttributeValue("a4", usePreviewColorTable);
                    targetNode.SetAttributeValue("a5", yarnRotationModel);
                    targetNode.SetAttributeValue("a6", plieOrderModel);
                    targetNode.SetAttributeValue("a7", previewColor.ToHex());
                    targetNode.SetAttributeValue("a8", invertRotationDirection);
                    foreach (var plie in plies)
                        targetNode.Add(((YarnPlieData)plie).Save(schema, new YElement("n2")));
                    targetNode.Add(base.Save(schema, new YElement("pb")));
                    // v is always set, so in version 1 the return below is never null.
                    targetNode.SetAttributeValue("v", version);
                    break;
                default:
                    throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }
            return targetNode.HasAttributes ? targetNode : null;
        }

        /// <summary>
        /// An unreadable value is reported and loading goes on; a broken child element fails the
        /// load. Plies are appended, and a yarn type without any gets the default one.
        /// </summary>
        public override bool Load(YElement node)
        {
            // Invariant culture with only sign, decimal point and exponent allowed: "1.5" and
            // "1E-05" load on any system locale, while "1,5", thousands separators or surrounding
            // spaces fail.
            const NumberStyles floatStyle = NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent;
            switch (node.VersionAttribute())
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode);
                    return false;
                case 1:
                    for (var atrKind = node.AttribIteratorXmlKindFirst(); (int)atrKind != -1; atrKind = node.AttribIteratorXmlKindNext())
                    {
                        // ok is tracked per attribute, so one bad value is reported and the loop
                        // moves on to the next attribute.
                        bool ok = true;
                        switch (atrKind)
                        {
                            case XmlKind.v:
                                break;
                            case XmlKind.a0:
                                // TryParse writes straight into the field, so a failed parse
                                // leaves the type's default rather than the old value. For
                                // example, a1="abc" reports an error and sets weight to 0. When
                                // the raw value cannot be read at all, the field is left as it
                                // was.
                                ok = node.AttribIteratorValue(out var a0Value) && Enum.TryParse(a0Value, out weightUnit);
                                break;
                            case XmlKind.a1:
                                ok = node.AttribIteratorValue(out var a1Value) && double.TryParse(a1Value, floatStyle, NumberFormatInfo.InvariantInfo, out weight);
                                break;
                            case XmlKind.a2:
                                ok = node.AttribIteratorValue(out var a2Value) && float.TryParse(a2Value, floatStyle, NumberFormatInfo.InvariantInfo, out coreRadius);
                                break;
                            case XmlKind.a3:
                                ok = node.AttribIteratorValue(out yarnRotation);
                                break;
                            case XmlKind.a4:
                                ok = node.AttribIteratorValue(out usePreviewColorTable);
                                break;
                            case XmlKind.a5:
                                ok = node.AttribIteratorValue(out var a5Value) && Enum.TryParse(a5Value, out yarnRotationModel);
                                break;
                            case XmlKind.a6:
                                ok = node.AttribIteratorValue(out var a6Value) && Enum.TryParse(a6Value, out plieOrderModel);
                                break;
                            case XmlKind.a7:
                                if (node.AttribIteratorValue(out string a7Value))
                                    previewColor = DataColor.FromHex(a7Value);
                                else
                                    ok = false;
                                break;
                            case XmlKind.a8:
                                ok = node.AttribIteratorValue(out invertRotationDirection);
                                break;
                            default:
                                // Unknown attributes raise only a warning; ok stays true, so no
                                // second error is added.
                                FileReportWriter.AddWarning(node.Name.LocalName, atrKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                        if (!ok)
                            FileReportWriter.AddError(node.Name.LocalName, atrKind, FileReport.ErrorType.InvalidValue);
                    }

                    for (var elementKind = node.ElementIteratorXmlKindFirst(out YElement element); (int)elementKind != -1; elementKind = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (elementKind)
                        {
                            case XmlKind.n0:
                                // Geometry and colours load into the existing instances. A failure
                                // aborts the whole load, with the earlier values already written.
                                if (!stitchGeometryData.Load(element))
                                    return false;
                                break;
                            case XmlKind.n1:
                                if (!yarnColorCollectionData.Load(element))
                                    return false;
                                break;
                            case XmlKind.n2:
                                // Each n2 becomes a new ply with this as parent and is appended in
                                // file order, with no task and no event.
                                var plie = new YarnPlieData(this);
                                if (!plie.Load(element))
                                    return false;
                                lock (plies)
                                {
                                    plies.Add(plie);
                                }
                                break;
                            case XmlKind.pb:
                                if (!base.Load(element))
                                    return false;
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, elementKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // Reached only when every child element loaded; an early return false skips
                    // this default ply.
                    if (plies.Count == 0)
                    {
                        var plie = new YarnPlieData(this);
                        plie.InitDefaults();
                        plies.Add(plie);
                    }
                    break;
                default:
                    // Versions other than 1 are reported and rejected.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    return false;
            }
            return true;
        }
    }
}
