/*
 * Holds one stitch density table entry: a color, a description, row and needle counts that default
 * to 30, and two optional after-knit values used for checking. Every property setter ignores an
 * unchanged value. Otherwise it records the old and new value with AddTransactionTask, marks the
 * owning table modified and raises TableItemChanged. Process replays such a record for undo or
 * redo by writing through the same setters. Save writes only values that differ from their
 * defaults, as short attributes plus a child "pb" element for the base data. Load reads them back
 * straight into the fields and reports bad or unknown content through AddError and AddWarning.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;
using Dalranix;
using System.Xml.Linq;
using static Phx.Components.Data.PatternData.FileReport;
using static Phx.Components.Data.PatternData.FileReportWriter;
namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Stitch density for version 2.11
    /// </summary>
    /// <seealso cref="Phx.Components.Data.PatternData.ITableItemRefBase" />
    class TableItemRefStitchDensity : TableItemRefBase, ITableItemRefStitchDensity
    {
        /// <summary>
        /// Gets the copy of this instance.
        /// This method is used by the phoenix editor.
        /// </summary>
        /// <returns>Copy of the current instance</returns>
        public override ITableItemRefBase PhxCloneIntern()
        {
            // The clone starts without a parent, so its setters skip SetModified while CopyTo
            // fills it; true is handed on to base.CopyTo as withKey.
            var result = new TableItemRefStitchDensity(null);
            CopyTo(result, true);
            return result;
        }

        /// <summary>
        /// Gets the copy of this instance.
        /// This method is used by the phoenix editor.
        /// </summary>
        /// <returns>Copy of the current instance</returns>
        public ITableItemRefStitchDensity PhxClone()
        {
            // The cast holds because PhxCloneIntern as written in this class builds a
            // TableItemRefStitchDensity.
            return (ITableItemRefStitchDensity)PhxCloneIntern();
        }

        /// <summary>
        /// The tableitem changed event
        /// </summary>
        private readonly WeakEvent tableItemChangedEvent = new WeakEvent("TableItemRefStitchDensity.TableItemChanged");

        /// <summary>
        /// Occurs when [tableitem changed].
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefStitchDensityProperties>> TableItemChanged
        {
            // Handlers are stored in the WeakEvent rather than in a delegate field; the private
            // FireTableItemChangedEvent raises them with the changed property.
            add { tableItemChangedEvent.Add(value); }
            remove { tableItemChangedEvent.Remove(value); }
        }

        /// <summary>
        /// Gets the kind of a table. (e.g. YarnQualityCode, YarnCarrier, TechnicalColor...)
        /// </summary>
        /// <value>The kind.</value>
        public override TableKind Kind
        {
            get { return TableKind.StitchDensity; }
        }

        /// <summary>
        /// The item color
        /// </summary>
        private DataColor itemColor = DataColor.Empty;

        /// <summary>
        /// Gets or sets the color of the item.
        /// </summary>
        /// <value>The color of the item.</value>
        public DataColor ItemColor
        {
            get { return itemColor; }

            set
            {
                // Only a real change is recorded, flagged and announced, so assigning the same
                // color twice produces one transaction task and one event.
                if (itemColor != value)
                {
                    // The old value is captured before the assignment so that Process can restore
                    // it when the task is undone.
                    AddTransactionTask(itemColor, value, TableItemRefStitchDensityProperties.ItemColor);
                    itemColor = value;
                    // modifyParent is null for detached items such as clones; in that case only
                    // the event fires.
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefStitchDensityProperties.ItemColor);
                }
            }
        }

        /// <summary>
        /// The setter keeps this non-null by mapping null to an empty string, and Save writes t3
        /// only when it is not empty.
        /// </summary>
        private string description = string.Empty;

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        [NotNull]
        public string Description
        {
            get { return description; }

            set
            {
                // Because null is normalized first, assigning null to an already empty description
                // counts as no change and records nothing.
                if (value == null)
                    value = string.Empty;

                if (description != value)
                {
                    AddTransactionTask(description, value, TableItemRefStitchDensityProperties.Description);
                    description = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefStitchDensityProperties.Description);
                }
            }
        }

        /// <summary>
        /// The default of 30 matches the value Save treats as default: rows equal to 30 are not
        /// written, so a node without t4 leaves this field at its current value, which is 30 on a
        /// new item.
        /// </summary>
        private double rows = 30;

        /// <summary>
        /// Gets or sets the rows.
        /// </summary>
        /// <value>The rows.</value>
        public double Rows
        {
            get { return rows; }

            set
            {
                // double.Equals is used rather than !=, so NaN compares equal to NaN and assigning
                // NaN again is not treated as a change.
                if (!rows.Equals(value))
                {
                    AddTransactionTask(rows, value, TableItemRefStitchDensityProperties.Rows);
                    rows = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefStitchDensityProperties.Rows);
                }
            }
        }

        /// <summary>
        /// The same default-of-30 rule as rows applies here; Save omits t5 when needles equal 30.
        /// </summary>
        private double needles = 30;

        /// <summary>
        /// Gets or sets the needles.
        /// </summary>
        /// <value>The needles.</value>
        public double Needles
        {
            get { return needles; }

            set
            {
                if (!needles.Equals(value))
                {
                    AddTransactionTask(needles, value, TableItemRefStitchDensityProperties.Needles);
                    needles = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefStitchDensityProperties.Needles);
                }
            }
        }

        /// <summary>
        /// Null means no after-knit row value is set; Save writes t0 only when there is a value.
        /// </summary>
        private double? rowsAfterKnitForChecking = null;

        /// <summary>
        /// Gets or sets the rows after knit.
        /// </summary>
        /// <value>
        /// The rows after knit.
        /// </value>
        public double? RowsAfterKnitForChecking
        {
            get { return rowsAfterKnitForChecking; }

            set
            {
                // Nullable Equals treats two nulls as equal and otherwise compares the wrapped
                // doubles, so clearing a value that is already null records nothing.
                if (!rowsAfterKnitForChecking.Equals(value))
                {
                    AddTransactionTask(rowsAfterKnitForChecking, value, TableItemRefStitchDensityProperties.RowsAfterKnitForChecking);
                    rowsAfterKnitForChecking = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefStitchDensityProperties.RowsAfterKnitForChecking);
                }
            }
        }

        private double? needlesAfterKnitForChecking = null;

        /// <summary>
        /// Gets or sets the needles after knit.
        /// </summary>
        /// <value>
        /// The needles after knit.
        /// </value>
        public double? NeedlesAfterKnitForChecking
        {
            get { return needlesAfterKnitForChecking; }

            set
            {
                if (!needlesAfterKnitForChecking.Equals(value))
                {
                    AddTransactionTask(needlesAfterKnitForChecking, value, TableItemRefStitchDensityProperties.NeedlesAfterKnitForChecking);
                    needlesAfterKnitForChecking = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefStitchDensityProperties.NeedlesAfterKnitForChecking);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TableItemRefStitchDensity" /> class.
        /// </summary>
        /// <param name="modifyParent">The modify parent.</param>
        public TableItemRefStitchDensity([CanBeNull] TableRefBase modifyParent)
            : base(modifyParent)
        {
        }

        /// <summary>
        /// The argument is cast to this class, so copying into another item type throws
        /// InvalidCastException before any value is copied.
        /// </summary>
        public override void CopyTo(ITableItemRefBase item, bool withKey)
        {
            CopyTo((TableItemRefStitchDensity)item, withKey);
        }

        /// <summary>
        /// Copies to (Deep-Copy)
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="withKey">if set to <c>true</c> [with key].</param>
        public void CopyTo(TableItemRefStitchDensity item, bool withKey = false)
        {
            // Base values are copied first. Each field is then assigned through the target's
            // setters, so on a target with a parent every differing value adds a transaction task,
            // marks the table modified and fires an event.
            base.CopyTo(item, withKey);

            item.ItemColor = itemColor;
            item.Description = description;
            item.Rows = rows;
            item.Needles = needles;
            item.RowsAfterKnitForChecking = rowsAfterKnitForChecking;
            item.NeedlesAfterKnitForChecking = needlesAfterKnitForChecking;
        }

        /// <summary>
        /// Equality covers only Needles, Rows and Description; the color and the two after-knit
        /// values do not affect the result, and null or any other item type gives false.
        /// </summary>
        public override bool IsEqual(ITableItemRefBase other)
        {
            var item = other as TableItemRefStitchDensity;
            if (item == null)
                return false;

            return (item.Needles.Equals(this.Needles)) &&
                   (item.Rows.Equals(this.Rows)) &&
                   (item.Description == this.Description);
        }

        /// <summary>
        /// A color is derived from the key only while none is set, so a color from Load or a setter
        /// is kept. The field is written directly, so no transaction task or event results.
        /// </summary>
        protected override void InitItemColorPerKey()
        {
            if (itemColor == DataColor.Empty)
            {
                itemColor = this.Key.ToColor();
            }
        }

        protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
        {
            // Maps a base property enum value to this class's enum by name; Enum.Parse throws
            // ArgumentException if a base member has no same-named member here.
            FireTableItemChangedEvent((TableItemRefStitchDensityProperties)Enum.Parse(typeof(TableItemRefStitchDensityProperties), property.ToString()));
        }

        /// <summary>
        /// Fires the table item changed event.
        /// </summary>
        /// <param name="property">The property.</param>
        private void FireTableItemChangedEvent(TableItemRefStitchDensityProperties property)
        {
            tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefStitchDensityProperties>(property));
        }

        /// <summary>
        /// base.Process handles the base properties first; this part acts only when the task's
        /// property comes from this class's enum.
        /// </summary>
        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            base.Process(dataTaskRef, processType);
            if (dataTaskRef.Property is TableItemRefStitchDensityProperties property)
            {
                switch (property)
                {
                    case TableItemRefStitchDensityProperties.Description:
                        // Undo takes OldValue; redo or any other ProcessType takes NewValue. The
                        // cast requires the task to hold the value type its setter recorded, here
                        // string. Writing through the setter runs the same change check,
                        // AddTransactionTask call, SetModified and event as a user edit.
                        Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefStitchDensityProperties.ItemColor:
                        ItemColor = processType == ProcessType.Undo ? ((IDataTaskRef<DataColor>)dataTaskRef).OldValue : ((IDataTaskRef<DataColor>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefStitchDensityProperties.Rows:
                        Rows = processType == ProcessType.Undo ? ((IDataTaskRef<double>)dataTaskRef).OldValue : ((IDataTaskRef<double>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefStitchDensityProperties.Needles:
                        Needles = processType == ProcessType.Undo ? ((IDataTaskRef<double>)dataTaskRef).OldValue : ((IDataTaskRef<double>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefStitchDensityProperties.NeedlesAfterKnitForChecking:
                        NeedlesAfterKnitForChecking = processType == ProcessType.Undo ? ((IDataTaskRef<double?>)dataTaskRef).OldValue : ((IDataTaskRef<double?>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefStitchDensityProperties.RowsAfterKnitForChecking:
                        RowsAfterKnitForChecking = processType == ProcessType.Undo ? ((IDataTaskRef<double?>)dataTaskRef).OldValue : ((IDataTaskRef<double?>)dataTaskRef).NewValue;
                        break;

                    default:
                        // This is reached only by a value of this enum that has no case above.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema decides the format version for this data set; -1 means the data set is
            // not stored, so nothing is written and null is returned.
            var version = schema[StorageDataIdentifier.dataset027];
            if (version == -1)
                return null;

            switch (version)
            {
                case 2:
                    // Only non-default values become attributes: t0 and t1 when set, t2 when a
                    // color exists, t3 when the description is not empty, t4 and t5 when not 30.
                    // Example: Rows 32 with everything else at its default gives t4 set to 32,
                    // then v set to 2.
                    if (rowsAfterKnitForChecking != null)
                    {
                        targetNode.SetAttributeValue("t0", rowsAfterKnitForChecking.Value);
                    }
                    if (needlesAfterKnitForChecking != null)
                    {
                        targetNode.SetAttributeValue("t1", needlesAfterKnitForChecking.Value);
                    }

                    if (itemColor != DataColor.Empty)
                    {
                        targetNode.SetAttributeValue("t2", itemColor.ToHex());
                    }
                    if (!String.IsNullOrEmpty(description))
                    {
                        targetNode.SetAttributeValue("t3", description);
                    }
                    if (!rows.Equals(30))
                    {
                        targetNode.SetAttributeValue("t4", rows);
                    }
                    if (!needles.Equals(30))
                    {
                        targetNode.SetAttributeValue("t5", needles);
                    }
                    // Base data is saved into its own "pb" child, which Load later hands back to
                    // base.Load.
                    targetNode.Add(base.Save(schema, new YElement("pb")));
                    // The version tag v is added only if something else was written, so an entry
                    // with nothing to store stays empty.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", version);
                    }
                    break;

                default:
                    // A schema version with no layout here raises an exception rather than being
                    // skipped silently.
                    throw new VersionNotFoundException(this.GetType().FullName + ": " + version);
            }

            // If any attribute or child was written, v was set above, so the node is returned;
            // otherwise null tells the caller there was nothing to save.
            if (targetNode.HasAttributes)
            {
                return targetNode;
            }

            return null;
        }

        public override bool Load(YElement node)
        {
            // -1 marks a node without a usable version attribute; it is reported as a wrong node
            // and the load fails. An unknown version is reported but returns true with nothing
            // read, leaving the item at its current values.
            int version = node.VersionAttribute();
            switch (version)
            {
                case -1:
                    AddError(node.Name.LocalName, node.Name.ToString(), ErrorType.WrongNode, true);
                    return false;

                case 2:
                    break;

                default:
                    AddError(node.Name.LocalName, "VersionAttribute", ErrorType.VersionUnsupported, false);
                    return true;
            }

            // Attributes are read straight into the fields, bypassing the setters, so loading
            // records no transaction tasks, does not mark the parent modified and raises no
            // events.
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
                        { 
                            double value;
                            if (node.AttribIteratorValue(out value))
                            {
                                rowsAfterKnitForChecking = value;
                                // This break leaves the switch and skips the error below, so only
                                // a failed read falls through to AddError.
                                break;
                            }
                        }
                        AddError(node.Name.LocalName, xmlKind, ErrorType.InvalidValue, false);
                        break;

                    case XmlKind.t1:
                        {
                            double value;
                            if (node.AttribIteratorValue(out value))
                            {
                                needlesAfterKnitForChecking = value;
                                break;
                            }
                        }
                        AddError(node.Name.LocalName, xmlKind, ErrorType.InvalidValue, false);
                        break;

                    case XmlKind.t2:
                        { 
                            string value;
                            if (node.AttribIteratorValue(out value))
                            {
                                try
                                {
                                    // A string the DataColor constructor rejects is caught here
                                    // and reported as an invalid value instead of aborting the
                                    // load.
                                    itemColor = new DataColor(value);
                                    break;
                                }
                                catch (Exception)
                                {
                                    // nothing to do
                                }
                            }
                            AddError(node.Name.LocalName, node.AttribIteratorName, ErrorType.InvalidValue, false);
                        }
                        break;

                    case XmlKind.t3:
                        // The value is read into the field itself; on failure an error is logged
                        // and loading continues with the next attribute.
                        if (!node.AttribIteratorValue(out description))
                            AddError(node.Name.LocalName, node.AttribIteratorName, ErrorType.InvalidValue, false);
                        break;

                    case XmlKind.t4:
                        if (!node.AttribIteratorValue(out rows))
                            AddError(node.Name.LocalName, xmlKind, ErrorType.InvalidValue, false);
                        break;

                    case XmlKind.t5:
                        if (!node.AttribIteratorValue(out needles))
                            AddError(node.Name.LocalName, xmlKind, ErrorType.InvalidValue, false);
                        break;

                    default:
                        // An unknown attribute only produces a warning, so a node with extra
                        // attributes still loads.
                        AddWarning(node.Name.LocalName, xmlKind, WarningType.ValueIgnored);
                        break;
                }
            }

            // Child elements are read after the attributes. A failing base load of "pb" ends the
            // whole load with false, while any other child only raises a warning.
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
                        AddWarning(node.Name.LocalName, childNode.Name.ToString(), WarningType.ValueIgnored);
                        break;
                }
            }

            return true;
        }
    }
}
