/*
 * Holds one set of Phong shading parameters for a yarn color: ambient, diffuse and specular
 * colors, their coefficients Ka, Kd and Ks, and the exponent M. It keeps edits to them undoable
 * and persistent. Every property setter follows one pattern: skip equal values, record an old/new
 * transaction task, store the value, then notify the parent YarnColorCombinationData and Changed
 * listeners. Process replays those tasks for undo or redo by going back through the same setters.
 * InitDefaults and Load write the fields directly, so they record nothing and raise no events,
 * while Save and Load map the seven values to the attributes a0 to a6 under format version 1.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;
using System;
using System.Data;
using System.Globalization;
using System.Xml.Linq;
namespace Phx.Components.Data.PatternData.Yarn.Common
{
    /// <summary>
    /// Contains the parameters for one color of the Phong shading model
    /// </summary>
    public class YarnColorData : IYarnColorData, IDataContractRef, IDataContract, IPhxCloneable<IYarnColorData>, IPhxCloneable<YarnColorData>
    {
        #region Events
        /// <summary>
        /// Subscriptions are kept in changedEvent rather than a plain delegate field, and each
        /// effective change raises the event once with the name of the property that changed.
        /// </summary>
        public event EventHandler<EventArgs<YarnColorDataProperties>> Changed
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }
        #endregion

        #region Fields
        /// <summary>
        /// Shared store for Changed subscribers; FireChangedEvent raises the event through it.
        /// </summary>
        private readonly WeakEvent changedEvent = new WeakEvent();
        private DataColor ambientColor;
        private DataColor diffuseColor;
        private DataColor specularColor;
        private float ka;
        private float kd;
        private float ks;
        private int m;
        /// <summary>
        /// Owning combination. It is null for instances built with the parameterless constructor,
        /// for clones and after ResetParents, and then SetModified and InvalidThumbnail do nothing.
        /// </summary>
        private YarnColorCombinationData parent;
        #endregion

        #region Properties
        public DataColor AmbientColor
        {
            get { return ambientColor; }
            set
            {
                // Equal values return early, so assigning the current color records no undo step,
                // marks nothing modified and raises no event.
                if (ambientColor != value)
                {
                    // The task is recorded before the field changes so it captures the previous
                    // value as OldValue; Process later picks OldValue for undo and NewValue for
                    // redo.
                    this.AddTransactionTask(ambientColor, value, YarnColorDataProperties.AmbientColor);
                    ambientColor = value;
                    // After the store the order is: mark the parent modified, tell Changed
                    // listeners, then invalidate the parent's thumbnail, so listeners already read
                    // the new value.
                    SetModified();
                    FireChangedEvent(YarnColorDataProperties.AmbientColor);
                    InvalidThumbnail();
                }
            }
        }

        public DataColor DiffuseColor
        {
            get { return diffuseColor; }
            set
            {
                if (diffuseColor != value)
                {
                    this.AddTransactionTask(diffuseColor, value, YarnColorDataProperties.DiffuseColor);
                    diffuseColor = value;
                    SetModified();
                    FireChangedEvent(YarnColorDataProperties.DiffuseColor);
                    InvalidThumbnail();
                }
            }
        }

        public DataColor SpecularColor
        {
            get { return specularColor; }
            set
            {
                if (specularColor != value)
                {
                    this.AddTransactionTask(specularColor, value, YarnColorDataProperties.SpecularColor);
                    specularColor = value;
                    SetModified();
                    FireChangedEvent(YarnColorDataProperties.SpecularColor);
                    InvalidThumbnail();
                }
            }
        }

        public float Ka
        {
            get { return ka; }
            set
            {
                // float.Equals is used instead of !=, so NaN assigned over NaN counts as unchanged
                // (NaN != NaN would be true); 0 and -0 also compare equal and are skipped.
                if (!ka.Equals(value))
                {
                    this.AddTransactionTask(ka, value, YarnColorDataProperties.Ka);
                    ka = value;
                    SetModified();
                    FireChangedEvent(YarnColorDataProperties.Ka);
                    InvalidThumbnail();
                }
            }
        }

        public float Kd
        {
            get { return kd; }
            set
            {
                if (!kd.Equals(value))
                {
                    this.AddTransactionTask(kd, value, YarnColorDataProperties.Kd);
                    kd = value;
                    SetModified();
                    FireChangedEvent(YarnColorDataProperties.Kd);
                    InvalidThumbnail();
                }
            }
        }

        public float Ks
        {
            get { return ks; }
            set
            {
                if (!ks.Equals(value))
                {
                    this.AddTransactionTask(ks, value, YarnColorDataProperties.Ks);
                    ks = value;
                    SetModified();
                    FireChangedEvent(YarnColorDataProperties.Ks);
                    InvalidThumbnail();
                }
            }
        }

        public int M
        {
            get { return m; }
            set
            {
                if (m != value)
                {
                    this.AddTransactionTask(m, value, YarnColorDataProperties.M);
                    m = value;
                    SetModified();
                    FireChangedEvent(YarnColorDataProperties.M);
                    InvalidThumbnail();
                }
            }
        }
        #endregion

        #region Construction

        /// <summary>
        /// Creates a new instance of <see cref="YarnColorData"/>
        /// </summary>
        public YarnColorData(YarnColorCombinationData yarnColorCombinationData)
        {
            // The parent receives modified and thumbnail notifications from every setter. No
            // values are set here, so the fields keep their default values until InitDefaults,
            // Load or CopyTo runs.
            parent = yarnColorCombinationData;
        }

        /// <summary>
        /// Parentless instance, as used by PhxClone; its changes notify no combination.
        /// </summary>
        public YarnColorData() { }
        #endregion

        #region Methods
        /// <summary>
        /// The target must be a YarnColorData; any other IYarnColorData implementation makes the
        /// cast throw InvalidCastException.
        /// </summary>
        void IYarnColorData.CopyTo(IYarnColorData target)
            => CopyTo((YarnColorData)target);

        /// <summary>
        /// Copies through the target's public setters, not its fields, so the target records a
        /// task, marks its own parent modified and raises Changed for each value that differs;
        /// equal values are skipped.
        /// </summary>
        internal void CopyTo(YarnColorData target)
        {
            target.AmbientColor = ambientColor;
            target.DiffuseColor = diffuseColor;
            target.SpecularColor = specularColor;
            target.Ka = ka;
            target.Kd = kd;
            target.Ks = ks;
            target.M = m;
        }

        IYarnColorData IPhxCloneable<IYarnColorData>.PhxClone()
        {
            // The new instance has no parent, so the setter calls made by CopyTo reach no
            // combination, although tasks may still be recorded against the clone.
            var targetItem = new YarnColorData();
            CopyTo(targetItem);
            return targetItem;
        }

        public YarnColorData PhxClone()
        {
            var targetItem = new YarnColorData();
            CopyTo(targetItem);
            return targetItem;
        }

        private void FireChangedEvent(YarnColorDataProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<YarnColorDataProperties>(property));
        }

        // --------------- transaction (start) -----------------------
        public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Tasks whose Property is not a YarnColorDataProperties value are ignored here. The
            // cast to IDataTaskRef<T> must match the property's type (DataColor, float or int), or
            // it throws.
            if (dataTaskRef.Property is YarnColorDataProperties property)
            {
                switch (property)
                {
                    case YarnColorDataProperties.AmbientColor:
                        // Undo writes OldValue and any other process type writes NewValue, through
                        // the public setter, so the replay again marks the parent modified, raises
                        // Changed and invalidates the thumbnail.
                        AmbientColor = processType == ProcessType.Undo ? ((IDataTaskRef<DataColor>)dataTaskRef).OldValue : ((IDataTaskRef<DataColor>)dataTaskRef).NewValue;
                        break;
                    case YarnColorDataProperties.DiffuseColor:
                        DiffuseColor = processType == ProcessType.Undo ? ((IDataTaskRef<DataColor>)dataTaskRef).OldValue : ((IDataTaskRef<DataColor>)dataTaskRef).NewValue;
                        break;
                    case YarnColorDataProperties.SpecularColor:
                        SpecularColor = processType == ProcessType.Undo ? ((IDataTaskRef<DataColor>)dataTaskRef).OldValue : ((IDataTaskRef<DataColor>)dataTaskRef).NewValue;
                        break;
                    case YarnColorDataProperties.Ka:
                        Ka = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
                        break;
                    case YarnColorDataProperties.Kd:
                        Kd = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
                        break;
                    case YarnColorDataProperties.Ks:
                        Ks = processType == ProcessType.Undo ? ((IDataTaskRef<float>)dataTaskRef).OldValue : ((IDataTaskRef<float>)dataTaskRef).NewValue;
                        break;
                    case YarnColorDataProperties.M:
                        M = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                        break;
                    default:
                        // Reached only for a YarnColorDataProperties value with no case above.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // When TransactionManagerAccess.Instance is null the null-conditional call skips
            // recording, and the edit is still applied.
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }
        // --------------- transaction (end) -------------------------

        // --------------- undo/redo (start) -------------------------
        #region Methods
        private void SetModified() => parent?.SetModified();

        /// <summary>
        /// Redirects modified and thumbnail notifications to another combination; it is virtual, so
        /// a subclass can override it.
        /// </summary>
        internal virtual void Relocate(YarnColorCombinationData newModifyParent) => parent = newModifyParent;

        internal void ResetParents() => parent = null;
        #endregion Methods

        private void InvalidThumbnail() => parent?.InvalidThumbnail();

        // --------------- undo/redo (end) ---------------------------

        /// <summary>
        /// Initializes the properties with default values.
        /// </summary>
        public void InitDefaults()
        {
            // Fields are assigned directly, bypassing the setters: no transaction task, no Changed
            // event and no parent notification. Ambient and diffuse start as opaque gray (180,
            // 180, 180) and specular as white, with Ka 0.6, Kd 0.6, Ks 0.2 and M 16.
            ambientColor = new DataColor(System.Windows.Media.Color.FromArgb(255, 180, 180, 180));
            diffuseColor = new DataColor(System.Windows.Media.Color.FromArgb(255, 180, 180, 180));
            specularColor = new DataColor(System.Windows.Media.Colors.White);
            ka = 0.6f;
            kd = 0.6f;
            ks = 0.2f;
            m = 16;
        }
        #endregion

        #region Serialization
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema supplies the format version to write for this data set; -1 means the data
            // is not written at all and Save returns null.
            var nodeVersion = schema[StorageDataIdentifier.dataset342];
            if (nodeVersion == -1)
            {
                return null;
            }

            switch (nodeVersion)
            {
                case 1:
                    // Colors are written as hex strings via ToHex, which Load reads back with
                    // DataColor.TryParse.
                    targetNode.SetAttributeValue("a0", ambientColor.ToHex());
                    targetNode.SetAttributeValue("a1", diffuseColor.ToHex());
                    targetNode.SetAttributeValue("a2", specularColor.ToHex());
                    targetNode.SetAttributeValue("a3", ka);
                    targetNode.SetAttributeValue("a4", kd);
                    targetNode.SetAttributeValue("a5", ks);
                    targetNode.SetAttributeValue("a6", m);
                    // This check is always true here because seven attributes were just set, so
                    // every version 1 node carries v = 1.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", nodeVersion);
                    }
                    break;
                default:
                    // A schema version this class cannot write throws instead of being skipped.
                    throw new VersionNotFoundException($"{this.GetType().FullName}: {nodeVersion}");
            }
            return targetNode.HasAttributes ? targetNode : null;
        }

        public bool Load(YElement node)
        {
            // Nodes without a readable version are rejected: an error is reported and false is
            // returned, leaving all fields untouched.
            var nodeVersion = node.VersionAttribute();
            if (nodeVersion == -1)
            {
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            }

            switch (nodeVersion)
            {
                case 1:
                    // Attributes are visited in file order. A missing attribute leaves its field
                    // at its current value, for example whatever InitDefaults set before.
                    for (XmlKind attributeKind = node.AttribIteratorXmlKindFirst(); attributeKind != YAttribute.EmptyXmlKind; attributeKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (attributeKind)
                        {
                            case XmlKind.VERSION:
                                break;
                            case XmlKind.a0:
                                // Parsing writes straight into the field, bypassing the setters,
                                // so loading records no undo steps and raises no Changed events.
                                // If AttribIteratorValue fails, TryParse is skipped and the field
                                // is kept. If TryParse itself fails, its out argument is still
                                // overwritten.
                                if (node.AttribIteratorValue(out string a0Value) && DataColor.TryParse(a0Value, out ambientColor))
                                {
                                    break;
                                }
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a1:
                                if (node.AttribIteratorValue(out string a1Value) && DataColor.TryParse(a1Value, out diffuseColor))
                                {
                                    break;
                                }
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a2:
                                if (node.AttribIteratorValue(out string a2Value) && DataColor.TryParse(a2Value, out specularColor))
                                {
                                    break;
                                }
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a3:
                                // Invariant culture with sign, decimal point and exponent allowed.
                                // "0.6" and "6e-1" both give 0.6f, while "0,6", thousands
                                // separators or surrounding spaces fail, leaving ka at 0 with an
                                // InvalidValue error.
                                if (node.AttribIteratorValue(out string a3Value) && float.TryParse(a3Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out ka))
                                {
                                    break;
                                }
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a4:
                                if (node.AttribIteratorValue(out string a4Value) && float.TryParse(a4Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out kd))
                                {
                                    break;
                                }
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a5:
                                if (node.AttribIteratorValue(out string a5Value) && float.TryParse(a5Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out ks))
                                {
                                    break;
                                }
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.a6:
                                // int.TryParse here uses NumberStyles.Integer with the current
                                // culture, so "16" and " -16 " parse, but "16.0" fails and sets m
                                // to 0.
                                if (node.AttribIteratorValue(out string a6Value) && int.TryParse(a6Value, out m))
                                {
                                    break;
                                }
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                break;
                            // Unknown attributes are tolerated with a ValueIgnored warning instead
                            // of failing the load.
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, attributeKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    // No child elements are read into this data; any that appear only produce a
                    // warning.
                    for (XmlKind elementKind = node.ElementIteratorXmlKindFirst(out YElement element); elementKind != YElement.EmptyXmlKind; elementKind = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (elementKind)
                        {
                            case XmlKind.VERSION:
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, elementKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    break;
                default:
                    // An unsupported version is reported but the method still returns true, and
                    // the fields stay unchanged.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }
            // True means the node was accepted, not that every value parsed; parse errors go only
            // to the file report.
            return true;
        }
        #endregion
    }
}
