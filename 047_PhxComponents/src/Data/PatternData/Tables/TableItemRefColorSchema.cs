/*
 * Holds one color-scheme entry: a yarn reference in two forms (YarnId and YarnKey), two flags for
 * use as ground or second color, and the keys of scheme entries it may not be combined with. Each
 * setter skips equal values, otherwise records an undo task with old and new value, marks the
 * parent table modified and raises TableItemChanged. Process replays those tasks and CopyTo copies
 * values, both through the same setters. Save writes dataset307 either as version 1, with the
 * YarnId in t0, or as version 2, with the YarnKey in t4; the base item's data is nested in a "pb"
 * child. Load reads both versions back into the fields directly, without undo tasks or events.
 */
using System;
using System.Xml.Linq;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Yarn;
using System.Linq;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Table class for color scheme.
    /// </summary>
    internal class TableItemRefColorSchema : TableItemRefBase, ITableItemRefColorSchema
    {
        /// <summary>
        /// Backs TableItemChanged; notified by each setter and by the base-property override below.
        /// </summary>
        private readonly WeakEvent tableItemChangedEvent = new("TableItemRefColorSchema.TableItemChanged");
        /// <summary>
        /// Saved and loaded only by dataset307 version 1; version 2 neither writes it nor reads its
        /// t0 attribute.
        /// </summary>
        private YarnId yarn;
        /// <summary>
        /// Saved by version 2 as t4, and left out when equal to YarnKey.Empty.
        /// </summary>
        private YarnKey yarnKey;
        /// <summary>
        /// Written only when true, so false is stored as an absent attribute and Load then keeps
        /// whatever the field held.
        /// </summary>
        private bool canBeUsedAsGroundColor;
        /// <summary>
        /// Same storage rule as the ground-color flag: only true is written.
        /// </summary>
        private bool canBeUsedAsSecondColor;
        /// <summary>
        /// Starts as an empty array rather than null, so Save's Length check and the setter's
        /// SequenceEqual always have an array to work on.
        /// </summary>
        private Key16[] schemaItemKeysNotCombinable = new Key16[0];

        /// <summary>
        /// Accepts any TableRefBase, but Table casts the parent to TableRefColorSchema.
        /// </summary>
        public TableItemRefColorSchema(TableRefBase modifyParent)
            : base(modifyParent)
        {
        }

        /// <summary>
        /// Builds a parentless copy including the key; with modifyParent null, SetModified in the
        /// setters is skipped.
        /// </summary>
        public override ITableItemRefBase PhxCloneIntern()
        {
            var item = new TableItemRefColorSchema(null);
            CopyTo(item, true);
            return item;
        }

        /// <summary>
        /// The cast holds because PhxCloneIntern always returns a TableItemRefColorSchema.
        /// </summary>
        public ITableItemRefColorSchema PhxClone()
        {
            return (ITableItemRefColorSchema)PhxCloneIntern();
        }

        #region Properties

        public event EventHandler<EventArgs<TableItemRefColorSchemaProperties>> TableItemChanged
        {
            add { tableItemChangedEvent.Add(value); }
            remove { tableItemChangedEvent.Remove(value); }
        }

        public override TableKind Kind => TableKind.ColorSchema;

        /// <summary>
        /// Throws InvalidCastException when the constructor received another table type, and yields
        /// null for a parentless clone.
        /// </summary>
        ITableRefColorSchema ITableItemRefColorSchema.Table => (TableRefColorSchema)modifyParent;
        internal TableRefColorSchema Table => (TableRefColorSchema)modifyParent;

        public YarnId Yarn
        {
            get { return yarn; }
            set
            {
                // Equal values are ignored, so assigning the current YarnId records no undo task
                // and raises no event.
                if (yarn != value)
                {
                    AddTransactionTask(yarn, value, TableItemRefColorSchemaProperties.Yarn);
                    yarn = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefColorSchemaProperties.Yarn);
                }
            }
        }

        public YarnKey YarnKey
        {
            get { return yarnKey; }
            set
            {
                if (yarnKey != value)
                {
                    AddTransactionTask(yarnKey, value, TableItemRefColorSchemaProperties.YarnKey);
                    // Runs after the undo task is added but before the field changes, so it
                    // receives the outgoing key, the incoming key and this item.
                    UpdateYarnElementUsed(yarnKey, value, this);
                    yarnKey = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefColorSchemaProperties.YarnKey);
                }
            }
        }

        public bool CanBeUsedAsGroundColor
        {
            get { return canBeUsedAsGroundColor; }
            set
            {
                if (canBeUsedAsGroundColor != value)
                {
                    AddTransactionTask(canBeUsedAsGroundColor, value, TableItemRefColorSchemaProperties.CanBeUsedAsGroundColor);
                    canBeUsedAsGroundColor = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefColorSchemaProperties.CanBeUsedAsGroundColor);
                }
            }
        }

        public bool CanBeUsedAsSecondColor
        {
            get { return canBeUsedAsSecondColor; }
            set
            {
                if (canBeUsedAsSecondColor != value)
                {
                    AddTransactionTask(canBeUsedAsSecondColor, value, TableItemRefColorSchemaProperties.CanBeUsedAsSecondColor);
                    canBeUsedAsSecondColor = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefColorSchemaProperties.CanBeUsedAsSecondColor);
                }
            }
        }

        public Key16[] SchemaItemKeysNotCombinable
        {
            get { return schemaItemKeysNotCombinable; }
            set
            {
                // Skips the change when the new array is the same instance or holds the same keys
                // in the same order: replacing {a, b} with a new {a, b} records nothing, while {b,
                // a} counts as a change. A null value makes SequenceEqual throw
                // ArgumentNullException.
                if (schemaItemKeysNotCombinable != value && !schemaItemKeysNotCombinable.SequenceEqual(value))
                {
                    AddTransactionTask(schemaItemKeysNotCombinable, value, TableItemRefColorSchemaProperties.SchemaItemKeysNotCombinable);
                    // The array is stored by reference, not copied.
                    schemaItemKeysNotCombinable = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefColorSchemaProperties.SchemaItemKeysNotCombinable);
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
            CopyTo((TableItemRefColorSchema)item, withKey);
        }

        /// <summary>
        /// TargetItem must be of the same type (origin).
        /// </summary>
        public void CopyTo(TableItemRefColorSchema target, bool withKey = false)
        {
            // Base data first, then each value through the target's setters, so every differing
            // value records an undo task on the target and raises its event; YarnKey there also
            // passes through UpdateYarnElementUsed.
            base.CopyTo(target, withKey);
            target.Yarn = yarn;
            target.YarnKey = yarnKey;
            target.CanBeUsedAsGroundColor = canBeUsedAsGroundColor;
            target.CanBeUsedAsSecondColor = canBeUsedAsSecondColor;
            // After this both items hold the same array instance.
            target.SchemaItemKeysNotCombinable = schemaItemKeysNotCombinable;
        }


        #endregion Copy, Compare, Find

        #region Infrastructure

        /// <summary>
        /// Notify table change observer.
        /// </summary>
        /// <param name="property">Enum data.</param>
        protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
        {
            // Maps a base property onto this class's enum by member name; a base member with no
            // same-named member here makes Enum.Parse throw ArgumentException.
            FireTableItemChangedEvent((TableItemRefColorSchemaProperties)Enum.Parse(typeof(TableItemRefColorSchemaProperties), property.ToString()));
        }

        private void FireTableItemChangedEvent(TableItemRefColorSchemaProperties property)
        {
            tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefColorSchemaProperties>(property));
        }

        #endregion Infrastructure

        #region History

        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // The base handles its own properties first; tasks whose property is not of this
            // class's enum are then ignored.
            base.Process(dataTaskRef, processType);

            if (dataTaskRef.Property is TableItemRefColorSchemaProperties enumValue)
            {
                switch (enumValue)
                {
                    case TableItemRefColorSchemaProperties.Yarn:
                        // Undo takes OldValue and every other ProcessType NewValue; each cast
                        // matches the value type the corresponding setter passed to
                        // AddTransactionTask.
                        Yarn = processType == ProcessType.Undo ? ((IDataTaskRef<YarnId>)dataTaskRef).OldValue : ((IDataTaskRef<YarnId>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefColorSchemaProperties.YarnKey:
                        YarnKey = processType == ProcessType.Undo ? ((IDataTaskRef<YarnKey>)dataTaskRef).OldValue : ((IDataTaskRef<YarnKey>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefColorSchemaProperties.CanBeUsedAsGroundColor:
                        CanBeUsedAsGroundColor = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefColorSchemaProperties.CanBeUsedAsSecondColor:
                        CanBeUsedAsSecondColor = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefColorSchemaProperties.SchemaItemKeysNotCombinable:
                        SchemaItemKeysNotCombinable = processType == ProcessType.Undo ? ((IDataTaskRef<Key16[]>)dataTaskRef).OldValue : ((IDataTaskRef<Key16[]>)dataTaskRef).NewValue;
                        break;
                    default:
                        // Thrown for a member of this enum that has no case here.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        #endregion History

        #region Storage

        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // A result of -1 skips writing; the method then returns targetNode only if it already
            // had attributes, otherwise null.
            int DataIndex = schema[StorageDataIdentifier.dataset307];

            if (DataIndex != -1)
            {
                switch (DataIndex)
                {
                    case 1:     // dataset307v1

                        // attributes
                        if (yarn.Guid != Guid.Empty)
                        {
                            targetNode.SetAttributeValue("t0", yarn);
                        }
                        if (canBeUsedAsGroundColor)
                        {
                            targetNode.SetAttributeValue("t1", canBeUsedAsGroundColor);
                        }
                        if (canBeUsedAsSecondColor)
                        {
                            targetNode.SetAttributeValue("t2", canBeUsedAsSecondColor);
                        }
                        if (schemaItemKeysNotCombinable.Length > 0)
                        {
                            // Keys are joined with commas; Load splits t3 on the same separator.
                            targetNode.SetAttributeValue("t3", schemaItemKeysNotCombinable.ToString(','));
                        }

                        // elements
                        if (targetNode.HasAttributes)
                        {
                            targetNode.SetAttributeValue(XmlKind.Version, DataIndex);

                            targetNode.Add(base.Save(schema, new YElement("pb")));
                        }

                        break;

                    case 2:     // dataset307v2

                        // attributes
                        if (canBeUsedAsGroundColor)
                        {
                            // Flags and keys keep the version-1 attribute names, so t1 to t3 load
                            // the same way in both versions.
                            targetNode.SetAttributeValue("t1", canBeUsedAsGroundColor);
                        }
                        if (canBeUsedAsSecondColor)
                        {
                            targetNode.SetAttributeValue("t2", canBeUsedAsSecondColor);
                        }
                        if (schemaItemKeysNotCombinable.Length > 0)
                        {
                            targetNode.SetAttributeValue("t3", schemaItemKeysNotCombinable.ToString(','));
                        }
                        // In this version the yarn is identified by YarnKey; t0 is no longer
                        // written.
                        if (yarnKey != YarnKey.Empty)
                        {
                            targetNode.SetAttributeValue("t4", yarnKey);
                        }

                        // elements
                        if (targetNode.HasAttributes)
                        {
                            targetNode.SetAttributeValue(XmlKind.Version, DataIndex);

                            targetNode.Add(base.Save(schema, new YElement("pb")));
                        }

                        break;

                    default:
                        // Only versions 1 and 2 can be written; any other schema index throws.
                        throw new System.Data.VersionNotFoundException(GetType().FullName + @": " + DataIndex);
                }
            }
            // Returning null for an element with no attributes lets the caller drop an entry that
            // stored nothing.
            return targetNode.HasAttributes ? targetNode : null;
        }


        public override bool Load(YElement node)
        {
            // The version decides which attribute carries the yarn: t0 in version 1, t4 in version
            // 2.
            int DataIndex = node.VersionAttribute();

            switch (DataIndex)
            {
                case (int)DataVersionState.Missing:
                    // A node without a version attribute is reported as the wrong node and fails
                    // the load.
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;


                case 1:     // dataset307v1

                    // attributes
                    for (var xmlKind = node.AttribIteratorXmlKindFirst(); (int)xmlKind != (int)XmlKind.None; xmlKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.v:             // ignored
                                break;

                            case XmlKind.t0:
                                // Both the string read and YarnId.TryParse must succeed, otherwise
                                // an invalid value is reported; the parse writes into the yarn
                                // field through its out argument.
                                if (node.AttribIteratorValue(out string s0) && YarnId.TryParse(s0, out yarn))
                                {
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                }
                                break;

                            case XmlKind.t1:
                                // The out argument writes straight into the flag field, bypassing
                                // the setter.
                                if (node.AttribIteratorValue(out canBeUsedAsGroundColor))
                                {
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
                                }
                                break;

                            case XmlKind.t2:
                                if (node.AttribIteratorValue(out canBeUsedAsSecondColor))
                                {
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
                                }
                                break;

                            case XmlKind.t3:
                                // The field is replaced only when the whole list parses; otherwise
                                // the previous keys stay and an error is reported.
                                if (node.AttribIteratorValue(out string s3) && s3.TryParse(',', out Key16[] keysNotCombinable))
                                {
                                    schemaItemKeysNotCombinable = keysNotCombinable;
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                }
                                break;

                            default:
                                // Unknown attributes are warned about and skipped without failing
                                // the load.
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
                                // A failing base load returns false at once, skipping any
                                // remaining child elements.
                                if (!base.Load(kid)) { return false; }
                                break;

                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, kid.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    break;


                case 2:     // dataset307v2

                    // attributes
                    for (var xmlKind = node.AttribIteratorXmlKindFirst(); (int)xmlKind != (int)XmlKind.None; xmlKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.v:             // ignored
                                break;

                            case XmlKind.t0:
                                // A t0 on a version-2 node is accepted without reading or warning,
                                // and yarn is left unchanged.
                                break;

                            case XmlKind.t1:
                                if (node.AttribIteratorValue(out canBeUsedAsGroundColor))
                                {
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
                                }
                                break;

                            case XmlKind.t2:
                                if (node.AttribIteratorValue(out canBeUsedAsSecondColor))
                                {
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
                                }
                                break;

                            case XmlKind.t3:
                                if (node.AttribIteratorValue(out string s3) && s3.TryParse(',', out Key16[] keysNotCombinable))
                                {
                                    schemaItemKeysNotCombinable = keysNotCombinable;
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                }
                                break;

                            case XmlKind.t4:
                                // YarnKey.TryParse writes into the yarnKey field directly, so
                                // UpdateYarnElementUsed is not called during loading.
                                if (node.AttribIteratorValue(out string s4) && YarnKey.TryParse(s4, out yarnKey))
                                {
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                                }
                                break;

                            default:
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
                                // As in version 1, a failing base load ends the method with false.
                                if (!base.Load(kid)) { return false; }
                                break;

                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, kid.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    break;


                default:
                    // An unsupported version is reported but the method returns true with the
                    // fields untouched.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;
            }

            return true;
        }

        #endregion Storage
    }
}
