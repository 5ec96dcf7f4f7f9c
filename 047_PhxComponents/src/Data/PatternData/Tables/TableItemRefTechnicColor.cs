/*
 * Holds one technic color table entry: an assigned yarn carrier key, two usage flags, an optional
 * yarn type character and a fixed state. Each setter ignores an unchanged value. Otherwise it
 * records the old and new value with AddTransactionTask, marks the owning table modified and
 * raises TableItemChanged. Changes to the carrier key and to either usage flag also make the
 * owning TableRefTechnicColor run UpdateUsedYarnCarriers. Process replays recorded changes for
 * undo or redo through the same setters. Save and Load map the fields to short attributes plus a
 * "pb" child for the base data, and Load writes the fields directly without any of the setter side
 * effects.
 */
using System;
using System.Data;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;
using static Phx.Components.Data.PatternData.FileReport;
using static Phx.Components.Data.PatternData.FileReportWriter;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// When a parent is present it must be a TableRefTechnicColor, because TableTechnicColor casts
    /// modifyParent to that type.
    /// </summary>
    class TableItemRefTechnicColor : TableItemRefBase, ITableItemRefTechnicColor
    {
        /// <summary>
        /// Gets the copy of this instance.
        /// This method is used by the phoenix editor.
        /// </summary>
        /// <returns>Copy of the current instance</returns>
        public override ITableItemRefBase PhxCloneIntern()
        {
            // With no parent, the setters skip SetModified and the UpdateUsedYarnCarriers calls
            // while CopyTo fills the clone.
            var result = new TableItemRefTechnicColor(null);
            CopyTo(result, true);
            return result;
        }

        /// <summary>
        /// Gets the copy of this instance.
        /// This method is used by the phoenix editor.
        /// </summary>
        /// <returns>Copy of the current instance</returns>
        public ITableItemRefTechnicColor PhxClone()
        {
            return (ITableItemRefTechnicColor)PhxCloneIntern();
        }

        /// <summary>
        /// The tableitem changed event
        /// </summary>
        private readonly WeakEvent tableItemChangedEvent = new WeakEvent("TableItemRefTechnicColor.TableItemChanged");

        /// <summary>
        /// Occurs when [tableitem changed].
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefTechnicColorProperties>> TableItemChanged
        {
            add { tableItemChangedEvent.Add(value); }
            remove { tableItemChangedEvent.Remove(value); }
        }

        /// <summary>
        /// Gets the kind of a table. (e.g. YarnQualityCode, YarnCarrier, TechnicalColor...)
        /// </summary>
        /// <value>The kind.</value>
        public override TableKind Kind
        {
            get { return TableKind.TechnicColor; }
        }

        /// <summary>
        /// Resets Technic-color values.
        /// </summary>
        public void Reset()
        {
            // Each value is reset through its setter, so every field that actually changes is
            // recorded and announced. With a parent, each change to the carrier key or a flag
            // triggers UpdateUsedYarnCarriers.
            AssignedYarnCarrierKey = Key16.Empty;
            IsFromSintralFunction = false;
            TechnicColorStateFixed = FixedType.NotFixed;
            IsUsedByTechnicalColor = false;
            IsFromSintralFunction = false;
            YarnType = null;
        }

        /// <summary>
        /// The yarn carrier key
        /// </summary>
        private Key16 assignedYarnCarrierKey = Key16.Empty;

        /// <summary>
        /// Gets or sets the yarn carrier key.
        /// </summary>
        /// <value>The yarn carrier key.</value>
        public Key16 AssignedYarnCarrierKey
        {
            get { return assignedYarnCarrierKey; }
            set
            {
                // Keys are compared by their Key value only, so two Key16 values with the same Key
                // count as equal and no change is recorded.
                if (assignedYarnCarrierKey.Key != value.Key)
                {
                    AddTransactionTask(assignedYarnCarrierKey, value, TableItemRefTechnicColorProperties.AssignedYarnCarrierKey);
                    assignedYarnCarrierKey = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefTechnicColorProperties.AssignedYarnCarrierKey);

                    // This runs after the event. Without a parent, TableTechnicColor would be null
                    // and the call could not be made, so it is skipped.
                    if (modifyParent != null)
                        TableTechnicColor.UpdateUsedYarnCarriers();
                }
            }
        }

        /// <summary>
        /// Is From Sintral Function or not.
        /// </summary>
        private bool isFromSintralFunction = false;

        /// <summary>
        /// Gets or sets the IsFromSintral Function boolean.
        /// </summary>
        public bool IsFromSintralFunction
        {
            get { return isFromSintralFunction; }
            set
            {
                if (isFromSintralFunction != value)
                {
                    AddTransactionTask(isFromSintralFunction, value, TableItemRefTechnicColorProperties.IsFromSintralFunction);
                    isFromSintralFunction = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefTechnicColorProperties.IsFromSintralFunction);

                    if (modifyParent != null)
                        TableTechnicColor.UpdateUsedYarnCarriers();
                }
            }
        }

        /// <summary>
        /// Is used by a technical color or not.
        /// </summary>
        private bool isUsedByTechnicalColor = false;

        /// <summary>
        /// Gets or sets the IsUsedByTechnicalColor boolean.
        /// </summary>
        public bool IsUsedByTechnicalColor
        {
            get { return isUsedByTechnicalColor; }
            set
            {
                if (isUsedByTechnicalColor != value)
                {
                    AddTransactionTask(isUsedByTechnicalColor, value, TableItemRefTechnicColorProperties.IsUsedByTechnicalColor);
                    isUsedByTechnicalColor = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefTechnicColorProperties.IsUsedByTechnicalColor);

                    if (modifyParent != null)
                        TableTechnicColor.UpdateUsedYarnCarriers();
                }
            }
        }

        /// <summary>
        /// An item counts as used when either flag is set; the yarn type and the carrier key are
        /// not considered.
        /// </summary>
        public bool IsUsed
        {
            get { return isFromSintralFunction || isUsedByTechnicalColor; }
        }

        private char? yarnType = null;

        /// <summary>
        /// Gets or sets the type of the yarn (S, M, G).
        /// </summary>
        /// <value>The yarn.</value>
        public char? YarnType
        {
            get { return yarnType; }

            set
            {
                // Nullable.Equals treats two nulls as equal. Unlike the flags and the carrier key,
                // a yarn type change does not trigger UpdateUsedYarnCarriers.
                if (Nullable.Equals(yarnType, value) == false)
                {
                    AddTransactionTask(yarnType, value, TableItemRefTechnicColorProperties.YarnType);
                    yarnType = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefTechnicColorProperties.YarnType);
                }
            }
        }

        private FixedType technicColorStateFixed = FixedType.NotFixed;

        /// <summary>
        /// Gets or sets the fixed state of this instance.
        /// </summary>
        /// <value>
        ///   The fixed state.
        /// </value>
        public FixedType TechnicColorStateFixed
        {
            get { return technicColorStateFixed; }

            set
            {
                if (technicColorStateFixed != value)
                {
                    AddTransactionTask(technicColorStateFixed, value, TableItemRefTechnicColorProperties.TechnicColorStateFixed);
                    technicColorStateFixed = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefTechnicColorProperties.TechnicColorStateFixed);
                }
            }
        }

        /// <summary>
        /// Reading this with a parent of another table type throws InvalidCastException, and a null
        /// parent yields null.
        /// </summary>
        internal TableRefTechnicColor TableTechnicColor
        {
            get { return (TableRefTechnicColor)modifyParent; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TableItemRefTechnicColor" /> class.
        /// </summary>
        /// <param name="modifyParent">The modify parent.</param>
        public TableItemRefTechnicColor(TableRefBase modifyParent)
            : base(modifyParent)
        {
        }

        /// <summary>
        /// The argument is cast to this class, so copying into another item type throws
        /// InvalidCastException before anything is copied.
        /// </summary>
        public override void CopyTo(ITableItemRefBase item, bool withKey)
        {
            CopyTo((TableItemRefTechnicColor)item, withKey);
        }

        /// <summary>
        /// Copies to (Deep-Copy)
        /// </summary>
        /// <param name="target">Target Object.</param>
        /// <param name="withKey">if set to <c>true</c> [with key].</param>
        public void CopyTo(TableItemRefTechnicColor target, bool withKey = false)
        {
            // On a target with a parent, the carrier key and each flag that differs trigger
            // UpdateUsedYarnCarriers one after another, in the order assigned below.
            base.CopyTo(target, withKey);

            target.AssignedYarnCarrierKey = assignedYarnCarrierKey;
            target.IsFromSintralFunction = isFromSintralFunction;
            target.IsUsedByTechnicalColor = isUsedByTechnicalColor;
            target.TechnicColorStateFixed = technicColorStateFixed;
            target.YarnType = yarnType;
        }

        protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
        {
            // Maps a base property enum value to this class's enum by name; Enum.Parse throws
            // ArgumentException if a base member has no same-named member here.
            FireTableItemChangedEvent((TableItemRefTechnicColorProperties)Enum.Parse(typeof(TableItemRefTechnicColorProperties), property.ToString()));
        }

        /// <summary>
        /// Fires the table item changed event.
        /// </summary>
        /// <param name="property">The property.</param>
        private void FireTableItemChangedEvent(TableItemRefTechnicColorProperties property)
        {
            tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefTechnicColorProperties>(property));
        }

        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            base.Process(dataTaskRef, processType);
            // Properties of other enum types were left to base.Process and are ignored here.
            var property = dataTaskRef.Property;
            if (property is TableItemRefTechnicColorProperties)
            {
                switch ((TableItemRefTechnicColorProperties)property)
                {
                    case TableItemRefTechnicColorProperties.AssignedYarnCarrierKey:
                        // Undo takes OldValue and anything else takes NewValue. The cast expects
                        // the task to carry a Key16, the type the setter recorded. Going through
                        // the setter also repeats the UpdateUsedYarnCarriers call when a parent is
                        // present.
                        AssignedYarnCarrierKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefTechnicColorProperties.IsFromSintralFunction:
                        IsFromSintralFunction = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefTechnicColorProperties.IsUsedByTechnicalColor:
                        IsUsedByTechnicalColor = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefTechnicColorProperties.TechnicColorStateFixed:
                        TechnicColorStateFixed = processType == ProcessType.Undo ? ((IDataTaskRef<FixedType>)dataTaskRef).OldValue : ((IDataTaskRef<FixedType>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefTechnicColorProperties.YarnType:
                        YarnType = processType == ProcessType.Undo ? ((IDataTaskRef<char?>)dataTaskRef).OldValue : ((IDataTaskRef<char?>)dataTaskRef).NewValue;
                        break;

                    default:
                        // This is reached only by a value of this enum that has no case above.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema decides the format version for this data set; -1 means it is not stored,
            // so null is returned.
            var version = schema[StorageDataIdentifier.dataset339];
            if (version == -1)
                return null;

            switch (version)
            {
                case 1:
                    // Defaults are left out: t0 only when Key is not 0, t1 and t2 only when true,
                    // t4 when a yarn type exists, t5 when the state is not NotFixed. This layout
                    // has no t3. Example: an item with only IsUsedByTechnicalColor set gets t2,
                    // then v set to 1.
                    if (assignedYarnCarrierKey.Key != 0)
                    {
                        targetNode.SetAttributeValue("t0", assignedYarnCarrierKey.Key);
                    }

                    if (isFromSintralFunction)
                    {
                        targetNode.SetAttributeValue("t1", isFromSintralFunction);
                    }

                    if (isUsedByTechnicalColor)
                    {
                        targetNode.SetAttributeValue("t2", isUsedByTechnicalColor);
                    }
                    if (yarnType != null)
                    {
                        targetNode.SetAttributeValue("t4", yarnType);
                    }

                    if (technicColorStateFixed != FixedType.NotFixed)
                    {
                        targetNode.SetAttributeValue("t5", technicColorStateFixed);
                    }
                    // Base data is saved into its own "pb" child, which Load later passes to
                    // base.Load.
                    targetNode.Add(base.Save(schema, new YElement("pb")));
                    // The version tag v is added only if something else was written.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", version);
                    }
                    break;

                default:
                    throw new VersionNotFoundException(this.GetType().FullName + ": " + version);
            }

            // If anything was written, v was set above, so the node is returned; otherwise null
            // signals that there was nothing to save.
            if (targetNode.HasAttributes)
            {
                return targetNode;
            }

            return null;
        }

        public override bool Load(YElement node)
        {
            // -1 means the version attribute is missing or unusable; this is a wrong node and the
            // load fails. An unsupported version is reported but returns true without reading, so
            // the item keeps its current values.
            int version = node.VersionAttribute();
            switch (version)
            {
                case -1:
                    AddError(node.Name.LocalName, node.Name.ToString(), ErrorType.WrongNode, true);
                    return false;

                case 1:
                    break;

                default:
                    AddError(node.Name.LocalName, "VersionAttribute", ErrorType.VersionUnsupported, false);
                    return true;
            }

            // Values go straight into the fields, so loading records no tasks, fires no events and
            // does not call UpdateUsedYarnCarriers. A t3 attribute falls to the default case and
            // only raises a warning.
            for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.None; xmlKind = node.AttribIteratorXmlKindNext())
            {
                switch (xmlKind)
                {
                    case XmlKind.versionAttribute:
                        { 
                            //ignore version attribute
                        }
                        break;

                    case XmlKind.t0:
                        // The carrier key is read directly into the field; a failure logs an error
                        // and loading continues.
                        if (!node.AttribIteratorValue(out assignedYarnCarrierKey))
                            AddError(node.Name.LocalName, node.AttribIteratorName, ErrorType.InvalidValue, false);
                        break;

                    case XmlKind.t1:
                        if (!node.AttribIteratorValue(out isFromSintralFunction))
                            AddError(node.Name.LocalName, node.AttribIteratorName, ErrorType.InvalidValue, false);
                        break;

                    case XmlKind.t2:
                        if (!node.AttribIteratorValue(out isUsedByTechnicalColor))
                            AddError(node.Name.LocalName, node.AttribIteratorName, ErrorType.InvalidValue, false);
                        break;

                    case XmlKind.t4:
                        { 
                            string value;
                            if (node.AttribIteratorValue(out value))
                            {
                                // Only the first character of the attribute text is kept as the
                                // yarn type.
                                yarnType = value[0];
                                break;
                            }
                        }
                        AddError(node.Name.LocalName, node.AttribIteratorName, ErrorType.InvalidValue, false);
                        break;

                    case XmlKind.t5:
                        { 
                            string value; FixedType parsed_value;
                            // Enum.TryParse accepts a FixedType member name or a numeric string. A
                            // failure in reading the text or in parsing it leads to the error
                            // below.
                            if (node.AttribIteratorValue(out value) && Enum.TryParse(value, out parsed_value))
                            {
                                technicColorStateFixed = parsed_value;
                                break;
                            }
                        }
                        AddError(node.Name.LocalName, node.AttribIteratorName, ErrorType.InvalidValue, false);
                        break;

                    default:
                        // An unknown attribute only produces a warning, so a node with extra
                        // attributes still loads.
                        AddWarning(node.Name.LocalName, xmlKind, WarningType.ValueIgnored);
                        break;
                }
            }

            // Child elements are read after the attributes. A failing base load of "pb" ends the
            // load with false, while other children only raise warnings.
            for (XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement childNode); kind != XmlKind.None; kind = node.ElementIteratorXmlKindNext(childNode))
            {
                switch (kind)
                {
                    case XmlKind.pb:
                        if (!base.Load(childNode))
                        {
                            return false;
                        }
                        break;
                    default:
                        AddWarning(node.Name.LocalName, childNode.Name.LocalName, WarningType.ValueIgnored);
                        break;
                }
            }

            return true;
        }
    }
}
