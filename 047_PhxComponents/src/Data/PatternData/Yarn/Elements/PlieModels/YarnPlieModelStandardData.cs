/*
 * Holds the eight parameters of a standard plie model for a yarn, with undo/redo recording, change
 * notification and XML persistence. Each property setter acts only on a real change. It then
 * records the old/new pair with the transaction manager, stores the value, marks the owning plie
 * data modified, fires Changed with the property's id and invalidates the parent's thumbnail.
 * Process replays a recorded pair through those same setters, so undo and redo notify listeners as
 * well. Save writes the fields as attributes a0–a7 under dataset version 1. Load and InitDefaults
 * write the fields directly, so they raise no events and record no tasks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Yarn.Elements.PlieModels
{
    public class YarnPlieModelStandardData : IYarnPlieModelStandardData, IDataContractRef, IDataContract, IPhxCloneable<IYarnPlieModelStandardData>, IPhxCloneable<YarnPlieModelStandardData>
    {
        /// <summary>
        /// Subscribers are kept in this WeakEvent object rather than in a delegate field, and the
        /// Changed accessors only forward add and remove to it.
        /// </summary>
        private readonly WeakEvent changedEvent = new WeakEvent();

        public event EventHandler<EventArgs<YarnPlieModelStandardDataProperties>> Changed
        {
            add { changedEvent.Add(value); }
            remove { changedEvent.Remove(value); }
        }

        #region Members

        /// <summary>
        /// The backing fields are also written directly by InitDefaults and Load. Those paths skip
        /// the setters, so they record no transaction task, fire no Changed event and leave the
        /// parent's modified flag and thumbnail untouched.
        /// </summary>
        private float fibreThickness;
        private float centerDistance;
        private float radiusMin;
        private float radiusMax;
        private float randomness;
        private int fibreRotationPerTotalTexture;
        private bool invertRotationDirection;
        private ushort numberOfLines;

        /// <summary>
        /// Null when the instance comes from the parameterless constructor, which includes every
        /// clone. SetModified and InvalidThumbnail then do nothing.
        /// </summary>
        private readonly YarnPlieData parent;

        #endregion

        #region Properties

        public float FibreThickness
        {
            get { return fibreThickness; }
            set
            {
                // float.Equals treats NaN as equal to NaN, unlike ==. So assigning NaN to a field
                // that already holds NaN is skipped, and no transaction, event or thumbnail
                // refresh follows.
                if (!fibreThickness.Equals(value))
                {
                    // The task is recorded before the assignment so that it captures the value
                    // being replaced. For example, changing 10 to 12 records (10, 12), which
                    // Process can later apply in either direction.
                    AddTransactionTask(fibreThickness, value, YarnPlieModelStandardDataProperties.FibreThickness);
                    fibreThickness = value;
                    // The order matters: by the time Changed fires, the field already holds the
                    // new value and the parent is already marked modified, so handlers that read
                    // the property see the update.
                    SetModified();
                    FireChangedEvent(YarnPlieModelStandardDataProperties.FibreThickness);
                    InvalidThumbnail();
                }
            }
        }
        public float CenterDistance
        {
            get { return centerDistance; }
            set
            {
                if (!centerDistance.Equals(value))
                {
                    AddTransactionTask(centerDistance, value, YarnPlieModelStandardDataProperties.CenterDistance);
                    centerDistance = value;
                    SetModified();
                    FireChangedEvent(YarnPlieModelStandardDataProperties.CenterDistance);
                    InvalidThumbnail();
                }
            }
        }
        public float RadiusMin
        {
            get { return radiusMin; }
            set
            {
                if (!radiusMin.Equals(value))
                {
                    AddTransactionTask(radiusMin, value, YarnPlieModelStandardDataProperties.RadiusMin);
                    radiusMin = value;
                    SetModified();
                    FireChangedEvent(YarnPlieModelStandardDataProperties.RadiusMin);
                    InvalidThumbnail();
                }
            }
        }
        public float RadiusMax
        {
            get { return radiusMax; }
            set
            {
                if (!radiusMax.Equals(value))
                {
                    AddTransactionTask(radiusMax, value, YarnPlieModelStandardDataProperties.RadiusMax);
                    radiusMax = value;
                    SetModified();
                    FireChangedEvent(YarnPlieModelStandardDataProperties.RadiusMax);
                    InvalidThumbnail();
                }
            }
        }
        public float Randomness
        {
            get { return randomness; }
            set
            {
                if (!randomness.Equals(value))
                {
                    AddTransactionTask(randomness, value, YarnPlieModelStandardDataProperties.Randomness);
                    randomness = value;
                    SetModified();
                    FireChangedEvent(YarnPlieModelStandardDataProperties.Randomness);
                    InvalidThumbnail();
                }
            }
        }
        public int FibreRotationPerTotalTexture
        {
            get { return fibreRotationPerTotalTexture; }
            set
            {
                // Integer, bool and ushort properties compare with != because they have no NaN
                // case. They otherwise follow the same record, store, mark, notify and invalidate
                // sequence as the float properties.
                if (fibreRotationPerTotalTexture != value)
                {
                    AddTransactionTask(fibreRotationPerTotalTexture, value, YarnPlieModelStandardDataProperties.FibreRotationPerTotalTexture);
                    fibreRotationPerTotalTexture = value;
                    SetModified();
                    FireChangedEvent(YarnPlieModelStandardDataProperties.FibreRotationPerTotalTexture);
                    InvalidThumbnail();
                }
            }
        }
        public bool InvertRotationDirection
        {
            get { return invertRotationDirection; }
            set
            {
                if (invertRotationDirection != value)
                {
                    AddTransactionTask(invertRotationDirection, value, YarnPlieModelStandardDataProperties.InvertRotationDirection);
                    invertRotationDirection = value;
                    SetModified();
                    FireChangedEvent(YarnPlieModelStandardDataProperties.InvertRotationDirection);
                    InvalidThumbnail();
                }
            }
        }
        public ushort NumberOfLines
        {
            get { return numberOfLines; }
            set
            {
                if (numberOfLines != value)
                {
                    AddTransactionTask(numberOfLines, value, YarnPlieModelStandardDataProperties.NumberOfLines);
                    numberOfLines = value;
                    SetModified();
                    FireChangedEvent(YarnPlieModelStandardDataProperties.NumberOfLines);
                    InvalidThumbnail();
                }
            }
        }

        #endregion

        #region CopyCloneInit

        /// <summary>
        /// The cast throws InvalidCastException if target is some other implementation of the
        /// interface.
        /// </summary>
        void IYarnPlieModelStandardData.CopyTo(IYarnPlieModelStandardData target) { CopyTo((YarnPlieModelStandardData)target); }
        /// <summary>
        /// Copies through the target's public setters, not its fields. For every value that
        /// differs, the target records a transaction task, fires Changed and marks its own parent
        /// modified. Values that are already equal are skipped.
        /// </summary>
        internal void CopyTo(YarnPlieModelStandardData target)
        {
            target.FibreThickness = fibreThickness;
            target.CenterDistance = centerDistance;
            target.RadiusMin = radiusMin;
            target.RadiusMax = radiusMax;
            target.Randomness = randomness;
            target.FibreRotationPerTotalTexture = fibreRotationPerTotalTexture;
            target.InvertRotationDirection = invertRotationDirection;
            target.NumberOfLines = numberOfLines;
        }
        /// <summary>
        /// The clone has no parent. Its fields start at 0 and false, so CopyTo fires events on it
        /// only for source values that differ from those zeros.
        /// </summary>
        IYarnPlieModelStandardData IPhxCloneable<IYarnPlieModelStandardData>.PhxClone() { var target = new YarnPlieModelStandardData(); CopyTo(target); return target; }
        public YarnPlieModelStandardData PhxClone() { var target = new YarnPlieModelStandardData(); CopyTo(target); return target; }

        /// <summary>
        /// The parent receives modification and thumbnail notifications from every setter. This is
        /// the constructor to use for an instance owned by plie data.
        /// </summary>
        public YarnPlieModelStandardData(YarnPlieData parent) { this.parent = parent; }
        public YarnPlieModelStandardData() { }

        /// <summary>
        /// Assigns the fields directly, bypassing the setters, so nothing is recorded, notified or
        /// marked modified. It is meant for setting up a fresh instance. These defaults keep
        /// radiusMin (0.2) below radiusMax (1).
        /// </summary>
        public void InitDefaults()
        {
            fibreRotationPerTotalTexture = 4;
            numberOfLines = 400;
            fibreThickness = 10;
            radiusMin = 0.2f;
            radiusMax = 1f;
            centerDistance = 0.45f;
            randomness = 0.5f;
            invertRotationDirection = false;
        }
        #endregion CopyCloneInit

        #region Event/Delenget

        /// <summary>
        /// Passing the property id lets a single handler subscribed to Changed tell which of the
        /// eight parameters moved.
        /// </summary>
        private void FireChangedEvent(YarnPlieModelStandardDataProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<YarnPlieModelStandardDataProperties>(property));
        }

        #endregion

        #region IDataContractRef Members

        /// <summary>
        /// Applies a recorded task to this object: Undo takes OldValue, and every other ProcessType
        /// takes NewValue. For example, after FibreThickness went from 10 to 12, Undo sets it back
        /// to 10 and redo sets it to 12 again. Because it assigns through the setters, listeners
        /// and the parent are notified as if the user had made the change.
        /// </summary>
        public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Tasks whose Property belongs to another enum are ignored here and not treated as
            // errors.
            if (!(dataTaskRef.Property is YarnPlieModelStandardDataProperties))
                return;
            switch ((YarnPlieModelStandardDataProperties)dataTaskRef.Property)
            {
                case YarnPlieModelStandardDataProperties.FibreThickness:
                    // The generic cast must match the type the setter passed to
                    // AddTransactionTask: float for the five float properties, int, bool and
                    // ushort for the rest. A mismatch throws InvalidCastException.
                    FibreThickness = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
                    break;
                case YarnPlieModelStandardDataProperties.CenterDistance:
                    CenterDistance = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
                    break;
                case YarnPlieModelStandardDataProperties.RadiusMin:
                    RadiusMin = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
                    break;
                case YarnPlieModelStandardDataProperties.RadiusMax:
                    RadiusMax = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
                    break;
                case YarnPlieModelStandardDataProperties.Randomness:
                    Randomness = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
                    break;
                case YarnPlieModelStandardDataProperties.FibreRotationPerTotalTexture:
                    FibreRotationPerTotalTexture = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                    break;
                case YarnPlieModelStandardDataProperties.InvertRotationDirection:
                    InvertRotationDirection = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    break;
                case YarnPlieModelStandardDataProperties.NumberOfLines:
                    NumberOfLines = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                    break;
                default:
                    // Reached only for an enum value that has no case above, such as a member
                    // added to YarnPlieModelStandardDataProperties without a matching case here.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// When TransactionManagerAccess.Instance is null, the null-conditional call skips
        /// recording entirely, and the property change still goes ahead without any undo entry.
        /// </summary>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            var transactionManager = TransactionManagerAccess.Instance;
            transactionManager?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        #endregion IDataContractRef Members

        #region Save_Load

        /// <summary>
        /// The schema maps this data set to a format number. -1 means nothing is saved and null is
        /// returned. 1 writes every field as an attribute. Any other number throws
        /// VersionNotFoundException, naming the type and the number.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            var setNr = schema[StorageDataIdentifier.dataset340];
            if (setNr == -1)
                return null;
            if (setNr == 1)
            {
                // Floats are widened to double and the ushort to int before writing. Widening from
                // float to double is exact, so no value changes in this step.
                targetNode.SetAttributeValue("a0", (double)fibreThickness);
                targetNode.SetAttributeValue("a1", (double)centerDistance);
                targetNode.SetAttributeValue("a2", (double)radiusMin);
                targetNode.SetAttributeValue("a3", (double)radiusMax);
                targetNode.SetAttributeValue("a4", (double)randomness);
                targetNode.SetAttributeValue("a5", fibreRotationPerTotalTexture);
                targetNode.SetAttributeValue("a6", invertRotationDirection);
                targetNode.SetAttributeValue("a7", (int)numberOfLines);
                // The version attribute "v" is written only when the node carries content, and
                // Load relies on it to pick the parsing branch.
                if (targetNode.HasAttributes || targetNode.HasElements)
                {
                    targetNode.SetAttributeValue("v", setNr);
                }
            }
            else
            {
                throw new VersionNotFoundException(GetType().FullName + ": " + setNr);
            }
            // Callers get the node back only when it has attributes, and null otherwise.
            if (targetNode.HasAttributes)
                return targetNode;
            return null;
        }

        public bool Load(YElement node)
        {
            XmlKind attributeKey;
            XmlKind key;
            YElement nodeEl;
            // A version of 1 parses the attributes. -1 logs a WrongNode error and is the only case
            // that returns false. Any other version logs VersionUnsupported but still returns
            // true, leaving the fields unchanged.
            switch (node.VersionAttribute())
            {
                case 1://Variante
                    // Attributes are visited in document order. Comments are skipped, and any kind
                    // without a case here produces a ValueIgnored warning instead of failing the
                    // load.
                    for (attributeKey = node.AttribIteratorXmlKindFirst(); attributeKey != XmlKind.None; attributeKey = node.AttribIteratorXmlKindNext())
                    {
                        switch (attributeKey)
                        {
                            case XmlKind.Comment:
                                break;
                            case XmlKind.a0:
                                {
                                    string value;
                                    // The invariant culture with these styles accepts input such
                                    // as "-1.5e2", giving -150. Thousands separators and
                                    // surrounding whitespace are rejected. If TryParse itself
                                    // fails, it sets the field to 0 and an error is logged. If
                                    // AttribIteratorValue fails first, the short-circuit skips
                                    // TryParse and the field keeps its previous value.
                                    if (!node.AttribIteratorValue(out value) || !float.TryParse(value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out fibreThickness))
                                    { FileReportWriter.AddError(node.Name.LocalName, attributeKey, FileReport.ErrorType.InvalidValue, false); }
                                    break;
                                }
                            case XmlKind.a1:
                                {
                                    string value;
                                    if (!node.AttribIteratorValue(out value) || !float.TryParse(value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out centerDistance))
                                    { FileReportWriter.AddError(node.Name.LocalName, attributeKey, FileReport.ErrorType.InvalidValue, false); }
                                    break;
                                }
                            case XmlKind.a2:
                                {
                                    string value;
                                    if (!node.AttribIteratorValue(out value) || !float.TryParse(value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out radiusMin))
                                    { FileReportWriter.AddError(node.Name.LocalName, attributeKey, FileReport.ErrorType.InvalidValue, false); }
                                    break;
                                }
                            case XmlKind.a3:
                                {
                                    string value;
                                    if (!node.AttribIteratorValue(out value) || !float.TryParse(value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out radiusMax))
                                    { FileReportWriter.AddError(node.Name.LocalName, attributeKey, FileReport.ErrorType.InvalidValue, false); }
                                    break;
                                }
                            case XmlKind.a4:
                                {
                                    string value;
                                    if (!node.AttribIteratorValue(out value) || !float.TryParse(value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out randomness))
                                    { FileReportWriter.AddError(node.Name.LocalName, attributeKey, FileReport.ErrorType.InvalidValue, false); }
                                    break;
                                }
                            case XmlKind.a5:
                                {
                                    string value;
                                    // Unlike the float cases, int.TryParse here uses the current
                                    // culture and integer styles. It allows surrounding whitespace
                                    // but no decimal point. On failure the field is set to 0.
                                    if (!node.AttribIteratorValue(out value) || !int.TryParse(value, out fibreRotationPerTotalTexture))
                                    { FileReportWriter.AddError(node.Name.LocalName, attributeKey, FileReport.ErrorType.InvalidValue, false); }
                                    break;
                                }
                            case XmlKind.a6:
                                {
                                    string value;
                                    // bool.TryParse accepts "True" and "False" in any letter case,
                                    // optionally padded with whitespace. Any other text leaves the
                                    // field false and logs an error.
                                    if (!node.AttribIteratorValue(out value) || !bool.TryParse(value, out invertRotationDirection))
                                    { FileReportWriter.AddError(node.Name.LocalName, attributeKey, FileReport.ErrorType.InvalidValue, false); }
                                    break;
                                }
                            case XmlKind.a7:
                                {
                                    string value;
                                    // Values outside 0–65535 fail. For example, "70000" or "-1"
                                    // set numberOfLines to 0 and log an InvalidValue error.
                                    if (!node.AttribIteratorValue(out value) || !ushort.TryParse(value, out numberOfLines))
                                    { FileReportWriter.AddError(node.Name.LocalName, attributeKey, FileReport.ErrorType.InvalidValue, false); }
                                    break;
                                }
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, attributeKey, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    // No child elements are expected. Comments are skipped, and every other child
                    // only produces a ValueIgnored warning.
                    key = node.ElementIteratorXmlKindFirst(out nodeEl);
                    while (key != XmlKind.None)
                    {
                        switch (key)
                        {
                            case XmlKind.Comment:
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, key, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                        key = node.ElementIteratorXmlKindNext(nodeEl);
                    }
                    break;
                case -1://keine Version
                    // A node without a version attribute is reported as the wrong node. The error
                    // call passes true where the other calls here pass false.
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;
            }
            return true;
        }
        #endregion Save_Load

        /// <summary>
        /// Does nothing for parentless instances such as clones, so their edits mark no owner
        /// modified.
        /// </summary>
        private void SetModified() { if (parent != null) parent.SetModified(); }

        /// <summary>
        /// Guarded the same way as SetModified. Only an owned instance asks its parent to refresh
        /// the thumbnail after a parameter change.
        /// </summary>
        private void InvalidThumbnail() { if (parent != null) parent.InvalidThumbnail(); }
    }
}
