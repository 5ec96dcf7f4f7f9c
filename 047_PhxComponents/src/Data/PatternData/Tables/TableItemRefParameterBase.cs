/*
 * Abstract base for table item references in parameter tables that adds per-item metadata to
 * TableItemRefBase: a display color, several flags, a sort index and a matching name. Every
 * property setter follows one pattern: ignore an unchanged value, record the old and new values as
 * a transaction task tagged with a TableItemRefParameterBaseProperties member, store the field,
 * mark the owning table modified, then raise a change event through the subclass. Process is the
 * replay side of those tasks: it picks the old value for undo and the new value otherwise, and
 * assigns it back through the matching setter. Save and Load persist the fields as short
 * attributes on a node, with the base class data nested in a child element, versioned by the
 * schema entry dataset186 (versions 1 and 2). Load writes fields directly, so loading records no
 * transaction tasks and raises no change events.
 */
using System;
using System.Xml.Serialization;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Subclasses supply the change notification, the direct-value flag and the extended save and
    /// copy variants; this class owns only the shared metadata and its undo, copy and persistence
    /// handling.
    /// </summary>
    abstract class TableItemRefParameterBase : TableItemRefBase, ITableItemRefParameterBase
    {
        public abstract bool IsDirectValue { get; }

        public abstract void CopyToWithoutSinglePatternNodes(ITableItemRefBase item, bool withKey);

        public abstract YElement Save(IStorageSchema schema, YElement targetNode, bool isWithSubNodes);

        /// <summary>
        /// The modify parent is the table that owns this item; setters call SetModified on it, and
        /// the explicit Table property reads it back.
        /// </summary>
        protected TableItemRefParameterBase(TableRefBase modifyParent)
            : base(modifyParent)
        { }

        /// <summary>
        /// Called by every setter after the field has changed, so handlers always see the new
        /// value; subclasses decide how the event is raised.
        /// </summary>
        protected abstract void FireTableItemChangedEvent(TableItemRefParameterBaseProperties property);

        /// <summary>
        /// Exposes the owning table through the parameter-table interface. The cast throws if the
        /// parent is some other kind of table, and yields null when there is no parent.
        /// </summary>
        ITableRefParameterBase ITableItemRefParameterBase.Table
        {
            get { return (ITableRefParameterBase)this.modifyParent; }
        }

        /// <summary>
        /// Empty means no color has been assigned; Save omits the attribute in that case and
        /// InitItemColorPerKey replaces it with a random color.
        /// </summary>
        DataColor itemColor = DataColor.Empty;
        /// <summary>
        /// Gets or sets the item color.
        /// </summary>
        public DataColor ItemColor
        {
            get { return this.itemColor; }
            set
            {
                if (this.itemColor != value)
                {
                    // The transaction task is recorded before the field changes so it can capture
                    // the current value as the old value; Process later restores it from there on
                    // undo.
                    AddTransactionTask(this.itemColor, value, TableItemRefParameterBaseProperties.ItemColor);

                    this.itemColor = value;
                    // The null-conditional call lets an item without an owning table change its
                    // color without throwing; the change is then not reported to any table.
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefParameterBaseProperties.ItemColor);
                }
            }
        }

        /// <summary>
        /// Defaults to false. Process can restore this flag, but CopyTo, Save and Load do not
        /// handle it.
        /// </summary>
        bool isFirmware;

        [XmlIgnore]
        public bool IsFirmware
        {
            get => this.isFirmware;
            set
            {
                if (this.isFirmware != value)
                {
                    AddTransactionTask(this.isFirmware, value, TableItemRefParameterBaseProperties.IsFirmware);

                    this.isFirmware = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefParameterBaseProperties.IsFirmware);
                }
            }
        }

        /// <summary>
        /// Defaults to false; Save writes the t3 attribute only when it is true.
        /// </summary>
        bool isFavorite = false;
        /// <summary>
        /// Gets or sets the value indicating whether this data item is a 'favorite'.
        /// </summary>
        public bool IsFavorite
        {
            get { return this.isFavorite; }
            set
            {
                if (this.isFavorite != value)
                {
                    AddTransactionTask(this.isFavorite, value, TableItemRefParameterBaseProperties.IsFavorite);

                    this.isFavorite = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefParameterBaseProperties.IsFavorite);
                }
            }
        }

        /// <summary>
        /// Defaults to true, unlike the other flags, so Save writes the t4 attribute only when it
        /// is false. Example: an item marked not overwritable gets t4 set to false, and an item
        /// with the default writes nothing.
        /// </summary>
        bool isOverwritable = true;
        /// <summary>
        /// Gets or sets the value indicating whether overwriting of the table item is allowed.
        /// </summary>
        public bool IsOverwritable
        {
            get { return this.isOverwritable; }
            set
            {
                if (this.isOverwritable != value)
                {
                    AddTransactionTask(this.isOverwritable, value, TableItemRefParameterBaseProperties.IsOverwritable);

                    this.isOverwritable = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefParameterBaseProperties.IsOverwritable);
                }
            }
        }

        /// <summary>
        /// Defaults to false; persisted as the t6 attribute only when true.
        /// </summary>
        bool isInSetup = false;
        /// <summary>
        /// Gets or sets the value indicating whether this data item is a 'SintralSetup'.
        /// </summary>
        public bool IsInSetup
        {
            get { return this.isInSetup; }
            set
            {
                if (this.isInSetup != value)
                {
                    AddTransactionTask(this.isInSetup, value, TableItemRefParameterBaseProperties.IsInSetup);

                    this.isInSetup = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefParameterBaseProperties.IsInSetup);
                }
            }
        }

        /// <summary>
        /// Defaults to false; persisted as the t2 attribute only when true.
        /// </summary>
        bool isUsedInSintralFunction;
        /// <summary>
        /// Gets or sets the value indicating whether this data item is used in
        /// a cam action 'Sintral'-function.
        /// </summary>
        public bool IsUsedInSintralFunction
        {
            get { return this.isUsedInSintralFunction; }
            set
            {
                if (this.isUsedInSintralFunction != value)
                {
                    AddTransactionTask(this.isUsedInSintralFunction, value, TableItemRefParameterBaseProperties.IsUsedInSintralFunction);

                    this.isUsedInSintralFunction = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefParameterBaseProperties.IsUsedInSintralFunction);
                }
            }
        }

        /// <summary>
        /// Zero is the default and is not written by Save. The value is stored as an unsigned
        /// 16-bit number, so the range is 0 to 65535.
        /// </summary>
        ushort sortIndex = 0;

        /// <summary>
        /// Gets or sets the sorting index of the item.
        /// </summary>
        [XmlIgnore]
        public ushort SortIndex
        {
            get { return this.sortIndex; }
            set
            {
                if (this.sortIndex != value)
                {
                    // Unlike the other setters, this one records the transaction and raises the
                    // change event but does not call SetModified on the owning table.
                    AddTransactionTask(this.sortIndex, value, TableItemRefParameterBaseProperties.SortIndex);

                    this.sortIndex = value;
                    this.FireTableItemChangedEvent(TableItemRefParameterBaseProperties.SortIndex);
                }
            }
        }

        /// <summary>
        /// Starts as an empty string rather than null. Save writes it only under schema version 2,
        /// and only when it is neither null nor empty.
        /// </summary>
        string matchingName = string.Empty;
        /// <summary>
        /// Gets or sets the matching name.
        /// </summary>
        public string MatchingName
        {
            get { return this.matchingName; }
            set
            {
                // The comparison uses string equality, so assigning an identical string is
                // ignored. Assigning null over an empty string counts as a change.
                if (this.matchingName != value)
                {
                    AddTransactionTask(this.matchingName, value, TableItemRefParameterBaseProperties.MatchingName);

                    this.matchingName = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefParameterBaseProperties.MatchingName);
                }
            }
        }

        /// <summary>
        /// Copies the base data first, then the metadata. The metadata goes through the target's
        /// setters, so each changed value on the target records a transaction task, marks the
        /// target's table modified and raises an event. If the target is not a parameter item, only
        /// the base data is copied. The sort index and the firmware flag are not copied.
        /// </summary>
        public override void CopyTo(TableItemRefBase item, bool withKey)
        {
            base.CopyTo(item, withKey);
            if (item is TableItemRefParameterBase pref)
            {
                pref.ItemColor = this.itemColor;
                pref.MatchingName = this.matchingName;
                pref.IsFavorite = this.isFavorite;
                pref.IsOverwritable = this.isOverwritable;
                pref.IsInSetup = this.isInSetup;
                pref.IsUsedInSintralFunction = this.isUsedInSintralFunction;
            }
        }

        /// <summary>
        /// Assigns a random color only while the item has none, so a color already set or loaded is
        /// kept. The field is written directly, which skips transaction recording, SetModified and
        /// the change event.
        /// </summary>
        protected override void InitItemColorPerKey()
        {
            if (this.itemColor == DataColor.Empty)
            {
                this.itemColor = DataColor.Random;
            }
        }

        /// <summary>
        /// Replays one recorded property change: the base class handles its own tasks first, and
        /// this override then handles tasks whose property belongs to this class.
        /// </summary>
        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            base.Process(dataTaskRef, processType);

            var prop = dataTaskRef.Property;

            // Tasks whose property is some other enum type fall through and the method returns
            // after the base class has handled them.
            if (prop is TableItemRefParameterBaseProperties parameter)
            {
                switch (parameter)
                {
                    // Each case casts the task to the generic form that matches the property's
                    // type, so a task recorded with a different value type would fail at the cast.
                    // Example: undoing a color change from red to blue takes OldValue (red); any
                    // other process type takes NewValue (blue).
                    case TableItemRefParameterBaseProperties.ItemColor:
                        {
                            ItemColor = ProcessType.Undo == processType ? ((IDataTaskRef<DataColor>)dataTaskRef).OldValue : ((IDataTaskRef<DataColor>)dataTaskRef).NewValue;
                        }
                        break;
                    case TableItemRefParameterBaseProperties.IsFavorite:
                        {
                            IsFavorite = ProcessType.Undo == processType ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        }
                        break;
                    case TableItemRefParameterBaseProperties.IsFirmware:
                        {
                            IsFirmware = ProcessType.Undo == processType ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        }
                        break;
                    case TableItemRefParameterBaseProperties.IsOverwritable:
                        {
                            IsOverwritable = ProcessType.Undo == processType ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        }
                        break;
                    case TableItemRefParameterBaseProperties.IsInSetup:
                        {
                            IsInSetup = ProcessType.Undo == processType ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        }
                        break;
                    case TableItemRefParameterBaseProperties.IsUsedInSintralFunction:
                        {
                            IsUsedInSintralFunction = ProcessType.Undo == processType ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        }
                        break;
                    // SortIndex is replayed like the others even though its setter never marks the
                    // table modified.
                    case TableItemRefParameterBaseProperties.SortIndex:
                        {
                            SortIndex = ProcessType.Undo == processType ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        }
                        break;
                    case TableItemRefParameterBaseProperties.MatchingName:
                        {
                            MatchingName = ProcessType.Undo == processType ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        }
                        break;
                    // Reached only for a member of TableItemRefParameterBaseProperties that has no
                    // case above; an unknown member is treated as a programming error and throws.
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                return;
            }
        }

        /// <summary>
        /// Writes this item's metadata as attributes on targetNode and the base data as a child
        /// element named b. Returns null when the schema has no version for this data or when
        /// nothing was written.
        /// </summary>
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // A version of -1 means the schema does not include this dataset, and nothing is
            // saved.
            var version = schema[StorageDataIdentifier.dataset186];
            if (version != -1)
            {
                switch (version)
                {
                    case 1:
                        {
                            // Only values that differ from their defaults are written, which keeps
                            // files small and lets Load keep the field initializers for any
                            // missing attribute. The attribute names skip t5; the color is written
                            // in its hex form.
                            if (this.itemColor != DataColor.Empty) targetNode.SetAttributeValue("t1", this.itemColor.ToHex());
                            if (this.isUsedInSintralFunction) targetNode.SetAttributeValue("t2", this.isUsedInSintralFunction);
                            if (this.isFavorite) targetNode.SetAttributeValue("t3", this.isFavorite);
                            if (!this.isOverwritable) targetNode.SetAttributeValue("t4", this.isOverwritable);
                            if (this.isInSetup) targetNode.SetAttributeValue("t6", this.isInSetup);
                            if (this.sortIndex != 0) targetNode.SetAttributeValue("t7", (int)this.sortIndex);

                            // Base data always goes into a fresh child element named b, which Load
                            // expects to find as the pattern-node child.
                            targetNode.Add(base.Save(schema, new YElement("b")));
                        }
                        break;
                    case 2:
                        {
                            // Version 2 writes the same attributes as version 1 and adds the
                            // matching name as t8.
                            if (this.itemColor != DataColor.Empty) targetNode.SetAttributeValue("t1", this.itemColor.ToHex());
                            if (this.isUsedInSintralFunction) targetNode.SetAttributeValue("t2", this.isUsedInSintralFunction);
                            if (this.isFavorite) targetNode.SetAttributeValue("t3", this.isFavorite);
                            if (!this.isOverwritable) targetNode.SetAttributeValue("t4", this.isOverwritable);
                            if (this.isInSetup) targetNode.SetAttributeValue("t6", this.isInSetup);
                            if (this.sortIndex != 0) targetNode.SetAttributeValue("t7", (int)this.sortIndex);

                            if (!string.IsNullOrEmpty(this.matchingName)) targetNode.SetAttributeValue("t8", this.matchingName);

                            targetNode.Add(base.Save(schema, new YElement("b")));
                        }
                        break;

                    // Any version other than 1 or 2 is refused with an exception naming the
                    // concrete type and the version.
                    default:
                        throw new System.Data.VersionNotFoundException(this.GetType().FullName + ": " + version.ToString());
                }

                // The version attribute v is added only when something else was written, so an
                // item with all default values and no base data produces no v marker.
                if (targetNode.HasAttributes || targetNode.HasElements)
                {
                    targetNode.SetAttributeValue("v", version);
                }

                // After the previous step, a node with child elements also carries v, so this
                // returns null only when no attributes and no child elements were written.
                if (!targetNode.HasAttributes)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }

            return targetNode;
        }

        /// <summary>
        /// Reads a node written by Save. It returns false when the version attribute is missing or
        /// when loading the base data fails. Every other problem is reported through
        /// FileReportWriter and loading continues, which leaves the affected field at its current
        /// value.
        /// </summary>
        public override bool Load(YElement node)
        {
            // Version -1 means the node has no version attribute and is treated as the wrong kind
            // of node.
            int version = node.VersionAttribute();
            switch (version)
            {
                case (-1):
                    {
                        FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                        return false;
                    }

                case 1:
                    {
                        // Walks the node's attributes one at a time, with each attribute
                        // classified as an XmlKind; the iterator holds the current attribute that
                        // AttribIteratorValue reads.
                        for (XmlKind kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.NONE; kind = node.AttribIteratorXmlKindNext())
                        {
                            switch (kind)
                            {
                                // These kinds are passed over without a warning; they include the
                                // version marker that Save writes.
                                case XmlKind.STRING_V_attrib:
                                case XmlKind.PNT_GUID_V_attrib:
                                    {
                                        break;
                                    }

                                case XmlKind.COLOR_attrib:
                                    {
                                        string value;

                                        // A value that cannot be read skips the color parse
                                        // entirely; the break leaves only the inner switch, so
                                        // attribute iteration continues.
                                        if (!node.AttribIteratorValue(out value))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                            break;
                                        }

                                        // A color string that DataColor cannot parse is reported
                                        // and leaves itemColor at its previous value, so loading
                                        // goes on.
                                        try
                                        {
                                            this.itemColor = new DataColor(value);
                                        }
                                        catch (Exception)
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        }
                                    }
                                    break;

                                case XmlKind.ISUSESFUNCTION_attrib:
                                    {
                                        // Reads straight into the backing field, so no transaction
                                        // task, SetModified call or change event is produced
                                        // during loading.
                                        if (!node.AttribIteratorValue(out this.isUsedInSintralFunction))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        }
                                    }
                                    break;

                                case XmlKind.ISFAVORITE_attrib:
                                    {
                                        if (!node.AttribIteratorValue(out this.isFavorite))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        }
                                    }
                                    break;

                                case XmlKind.ISOVERWRITABLE_attrib:
                                    {
                                        if (!node.AttribIteratorValue(out this.isOverwritable))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        }
                                    }
                                    break;

                                case XmlKind.ISINSETUP_attrib:
                                    {
                                        if (!node.AttribIteratorValue(out this.isInSetup))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        }
                                    }
                                    break;

                                // The value is read straight into the unsigned 16-bit field;
                                // whether the read succeeds is decided by AttribIteratorValue.
                                case XmlKind.SORTINDEX_attrib:
                                    {
                                        if (!node.AttribIteratorValue(out this.sortIndex))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        }
                                    }
                                    break;

                                // Unrecognised attributes produce a warning and are skipped. Under
                                // version 1 this includes a matching-name attribute, which only
                                // version 2 reads.
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }

                        // Walks the child elements; the b element written by Save is recognised as
                        // the pattern-node child and handed to the base class.
                        for (XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement subNode); kind != XmlKind.NONE; kind = node.ElementIteratorXmlKindNext(subNode))
                        {
                            switch (kind)
                            {
                                case XmlKind.PATTERNNODEB_element:
                                    {
                                        // A failure in the base data aborts the whole load at
                                        // once, and any remaining child elements are not read.
                                        if (!base.Load(subNode)) return false;
                                    }
                                    break;

                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, subNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }
                    }
                    break;

                // Version 2 has the same layout as version 1 and adds the matching name attribute.
                case 2:
                    {
                        for (XmlKind kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.NONE; kind = node.AttribIteratorXmlKindNext())
                        {
                            switch (kind)
                            {
                                case XmlKind.STRING_V_attrib:
                                case XmlKind.PNT_GUID_V_attrib:
                                    {
                                        break;
                                    }

                                case XmlKind.COLOR_attrib:
                                    {
                                        string value;

                                        if (!node.AttribIteratorValue(out value))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                            break;
                                        }

                                        try
                                        {
                                            this.itemColor = new DataColor(value);
                                        }
                                        catch (Exception)
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        }

                                    }
                                    break;

                                case XmlKind.ISUSESFUNCTION_attrib:
                                    {

                                        if (!node.AttribIteratorValue(out this.isUsedInSintralFunction))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        }

                                    }
                                    break;

                                case XmlKind.ISFAVORITE_attrib:
                                    {

                                        if (!node.AttribIteratorValue(out this.isFavorite))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        }

                                    }
                                    break;

                                case XmlKind.ISOVERWRITABLE_attrib:
                                    {

                                        if (!node.AttribIteratorValue(out this.isOverwritable))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        }

                                    }
                                    break;

                                case XmlKind.ISINSETUP_attrib:
                                    {

                                        if (!node.AttribIteratorValue(out this.isInSetup))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        }

                                    }
                                    break;

                                case XmlKind.SORTINDEX_attrib:
                                    {

                                        if (!node.AttribIteratorValue(out this.sortIndex))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        }

                                    }
                                    break;

                                case XmlKind.MATCHINGNAME_attrib:
                                    {

                                        // Reads the matching name straight into the field, again
                                        // without recording a transaction.
                                        if (!node.AttribIteratorValue(out this.matchingName))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        }

                                    }
                                    break;

                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }

                        for (XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement subNode); kind != XmlKind.NONE; kind = node.ElementIteratorXmlKindNext(subNode))
                        {
                            switch (kind)
                            {
                                case XmlKind.PATTERNNODEB_element:
                                    {
                                        if (!base.Load(subNode)) return false;
                                    }
                                    break;

                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, subNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }
                    }
                    break;

                // An unsupported version is reported, but the method still returns true with every
                // field left unchanged.
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;
            }

            return true;
        }
    }
}
