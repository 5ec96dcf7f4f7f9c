/*
 * Holds one color table entry: a color and a description, keyed by a Key16 whose encoding yields
 * the color type, main index and sub index. Property setters record an undo task with the old and
 * new value, mark the parent table modified and raise TableItemChanged. Process replays those
 * tasks through the same setters. Save writes dataset031 version 2 as attributes, with the base
 * item's data nested in a "pb" child. Load reads either version 1, where the data sits in "b"
 * children, or version 2, and assigns the color and description fields directly, so loading
 * records no undo task and raises no change event.
 */
using System;
using System.Xml.Linq;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// DataTableItemRefColor.
    /// </summary>
    internal class TableItemRefColor : TableItemRefBase, ITableItemRefColor
    {
        /// <summary>
        /// Backs TableItemChanged; every setter and the base-property override below notify
        /// subscribers through it.
        /// </summary>
        private readonly WeakEvent tableItemChangedEvent = new("TableItemRefColor.TableItemChanged");
        /// <summary>
        /// Starts as DataColor.Empty, which is what remains after Load when no valid color
        /// attribute is read.
        /// </summary>
        private DataColor itemColor = DataColor.Empty;
        /// <summary>
        /// Starts empty, never null; Save writes it only when non-empty, so an empty description
        /// round-trips as an absent attribute.
        /// </summary>
        private string description = string.Empty;

        /// <summary>
        /// The base class keeps the parent as modifyParent, which Table casts back; cloning passes
        /// null here.
        /// </summary>
        public TableItemRefColor(TableRefColor modifyParent)
            : base(modifyParent)
        {
        }

        /// <summary>
        /// Builds a detached copy: with no parent, the setters' SetModified and OnColorChanged
        /// calls go through null-conditional access and do nothing, and withKey true carries the
        /// key over as well.
        /// </summary>
        public override ITableItemRefBase PhxCloneIntern()
        {
            var newItem = new TableItemRefColor(null);
            CopyTo(newItem, true);
            return newItem;
        }

        /// <summary>
        /// Hides the base PhxClone with a typed version; the cast holds because PhxCloneIntern
        /// always builds a TableItemRefColor.
        /// </summary>
        public new ITableItemRefColor PhxClone()
        {
            return (ITableItemRefColor)PhxCloneIntern();
        }

        /// <summary>
        /// With isWithColor false only the base comparison counts, so two entries differing only in
        /// color compare equal; with true the colors must also match. Description is not compared
        /// in either case.
        /// </summary>
        public bool IsEqual(ITableItemRefColor other, bool isWithColor)
        {
            if (isWithColor)
            {
                return base.IsEqual(other) && itemColor == other.ItemColor;
            }
            return base.IsEqual(other);
        }

        /// <summary>
        /// Writes key, color and description straight into the fields, so unlike the setters it
        /// records no undo task, marks nothing modified and raises no event.
        /// </summary>
        internal void Init(Key16 nkey, DataColor color, string ndescription)
        {
            key = nkey;
            itemColor = color;
            description = ndescription;
        }

        #region Properties

        public event EventHandler<EventArgs<TableItemRefColorProperties>> TableItemChanged
        {
            add { tableItemChangedEvent.Add(value); }
            remove { tableItemChangedEvent.Remove(value); }
        }

        public override TableKind Kind => TableKind.Color;

        /// <summary>
        /// Both casts throw InvalidCastException if modifyParent is another table type, and give
        /// null for a parentless item such as a clone.
        /// </summary>
        ITableRefColor ITableItemRefColor.Table => (TableRefColor)modifyParent;
        internal TableRefColor Table => (TableRefColor)modifyParent;

        public DataColor ItemColor
        {
            get { return itemColor; }
            set
            {
                if (itemColor != value)
                {
                    // The task is recorded before the field changes, so it captures the old value
                    // that Undo restores.
                    AddTransactionTask<DataColor>(itemColor, value, TableItemRefColorProperties.ItemColor);
                    itemColor = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefColorProperties.ItemColor);
                    // The project-wide color notification is held back while loading or cloning is
                    // active, but the undo task, modified flag and item event above still happen.
                    if (!IoStatus.IsLoadingOrCloningActive)
                    {
                        Table?.PatternProject.OnColorChanged(Key);
                    }
                }
            }
        }

        /// <summary>
        /// Decoded from the key on every read; changing Key changes this, MainIndex and SubIndex
        /// together.
        /// </summary>
        public TableColorTypes ColorType
        {
            get { return Key.GetTableColorType(); }
        }

        public ushort MainIndex
        {
            get { return Key.GetColorKeyMainNumber(); }
        }

        public ushort SubIndex
        {
            get
            {
                // Only the sub number is kept; the main number is discarded.
                Key.GetColorKeyMainAndSubNumber(out var _, out var subNumber);
                return subNumber;
            }
        }

        /// <summary>
        /// True for any nonzero sub index; a key whose sub number is 0 counts as a main entry.
        /// </summary>
        public bool IsSubItem
        {
            get
            {
                if (SubIndex > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    AddTransactionTask(description, value, TableItemRefColorProperties.Description);
                    description = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefColorProperties.Description);
                }
            }
        }

        #endregion Properties

        #region Copy, Compare, Find

        /// <summary>
        /// TargetItem must be of the same type (origin).
        /// </summary>

        public override void CopyTo(ITableItemRefBase item, bool withKey)
        {
            // The cast throws InvalidCastException when the target is a different item type.
            CopyTo((TableItemRefColor)item, withKey);
        }

        /// <summary>
        /// TargetItem must be of the same type (origin).
        /// </summary>
        public void CopyTo(TableItemRefColor target, bool withKey = false)
        {
            // Base data is copied first; color and description then go through the target's
            // setters, so each value that differs on the target records an undo task there and
            // raises its event.
            base.CopyTo(target, withKey);
            target.ItemColor = itemColor;
            target.Description = description;
        }

        #endregion Copy, Compare, Find

        #region Infrastructure

        /// <summary>
        /// Notify table change observer.
        /// </summary>
        /// <param name="property">Enum data.</param>
        protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
        {
            // Maps a base property onto this class's enum by member name so subscribers see a
            // single enum type; a base member with no same-named member here makes Enum.Parse
            // throw ArgumentException.
            FireTableItemChangedEvent((TableItemRefColorProperties)Enum.Parse(typeof(TableItemRefColorProperties), property.ToString()));
        }

        private void FireTableItemChangedEvent(TableItemRefColorProperties property)
        {
            tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefColorProperties>(property));
        }

        #endregion Infrastructure

        #region History

        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // The base handles its own properties first; the pattern match then skips tasks whose
            // property is not of this class's enum.
            base.Process(dataTaskRef, processType);

            if (dataTaskRef.Property is TableItemRefColorProperties enumValue)
            {
                switch (enumValue)
                {
                    case TableItemRefColorProperties.ItemColor:
                        // Undo applies the recorded old value and any other ProcessType the new
                        // one; the setter does nothing if the item already holds that value.
                        ItemColor = processType == ProcessType.Undo ? ((IDataTaskRef<DataColor>)dataTaskRef).OldValue : ((IDataTaskRef<DataColor>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefColorProperties.Description:
                        Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;
                    default:
                        // Reached for a member of this enum that has no case here.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        #endregion History

        #region Storage

        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // A schema result of -1 means this dataset is not written, and Save returns null.
            int DataIndex = schema[StorageDataIdentifier.dataset031];

            if (DataIndex != -1)
            {
                switch (DataIndex)
                {
                    case 2:     // dataset31v2
                        // The color is written unconditionally; version-2 Load reads it back
                        // through the DataColor string constructor.
                        targetNode.SetAttributeValue("t0", itemColor.ToHex());
                        if (!string.IsNullOrEmpty(description))
                        {
                            targetNode.SetAttributeValue("t1", description);
                        }

                        // Load reads this attribute through VersionAttribute to pick its branch.
                        targetNode.SetAttributeValue(XmlKind.Version, DataIndex);
                        break;

                    default:
                        // Only version 2 can be written; any other schema index throws.
                        throw new System.Data.VersionNotFoundException(GetType().FullName + @": " + DataIndex);
                }

                // The base item's data is nested as a "pb" child only when this node carries
                // attributes.
                if (targetNode.HasAttributes)
                {
                    targetNode.Add(base.Save(schema, new YElement("pb")));
                }

                return targetNode;
            }
            return null;
        }

        public override bool Load(YElement node)
        {
            // Missing and unknown versions are both handled below, but only a missing one fails
            // the load.
            int DataIndex = node.VersionAttribute();

            switch (DataIndex)
            {
                case (int)DataVersionState.Missing:
                    // A node without a version attribute is reported as the wrong node and stops
                    // the load with false.
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;

                // Unknown attributes inside a "b" child are skipped without a warning, unlike
                // version 2; here t0 is the key, t1 the color and t2 the description.
                case 1:     // dataset31v1, the item data is held by the child element "b"
                    foreach (YElement elem in node.Elements())
                    {
                        if (elem.Name.LocalName == "b")
                        {
                            for (var xmlKind = elem.AttribIteratorXmlKindFirst(); (int)xmlKind != (int)XmlKind.None; xmlKind = elem.AttribIteratorXmlKindNext())
                            {
                                switch (xmlKind)
                                {
                                    case XmlKind.t0:
                                        // On a parse failure the error is reported and the current
                                        // key stays.
                                        if (elem.AttribIteratorValue(out Key16 value))
                                        {
                                            Key = value;
                                        }
                                        else
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                        }
                                        break;
                                    case XmlKind.t1:
                                        if (elem.AttribIteratorValue(out string itemColorValue))
                                        {
                                            try
                                            {
                                                // The DataColor string constructor may throw on bad
                                                // text; the exception is caught and reported, and
                                                // the previous color stays.
                                                itemColor = new(itemColorValue);
                                            }
                                            catch (Exception)
                                            {
                                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                            }
                                        }
                                        else
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                        }
                                        break;
                                    case XmlKind.t2:
                                        // The out argument writes straight into the description
                                        // field, bypassing the setter.
                                        if (elem.AttribIteratorValue(out description))
                                        {
                                        }
                                        else
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, elem.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                    break;

                case 2:     // dataset31v2
                    // Attribute names follow Save: t0 is the color and t1 the description.
                    for (var xmlKind = node.AttribIteratorXmlKindFirst(); (int)xmlKind != (int)XmlKind.None; xmlKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.v:            // ignored
                                break;
                            case XmlKind.t0:
                                if (node.AttribIteratorValue(out string itemColorValue))
                                {
                                    try
                                    {
                                        itemColor = new(itemColorValue);
                                    }
                                    catch (Exception)
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                    }
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                }
                                break;
                            case XmlKind.t1:
                                if (node.AttribIteratorValue(out description))
                                {
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
                                }
                                break;
                            default:
                                // Unknown attributes only add a warning and do not fail the load.
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // elements
                    for (var xmlKind = node.ElementIteratorXmlKindFirst(out YElement kid); (int)xmlKind != (int)XmlKind.None; xmlKind = node.ElementIteratorXmlKindNext(kid))
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.pb:
                                // A failure in the base item's data aborts the whole load with
                                // false.
                                if (!base.Load(kid)) { return false; }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, kid.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    break;

                default:
                    // An unsupported version is reported, yet the method still returns true with
                    // the fields left as they were.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;
            }
            return true;
        }
        #endregion Storage

    }
}
