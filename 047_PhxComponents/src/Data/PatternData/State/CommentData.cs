/*
 * Holds one comment attached to a pattern state: its text, color, column and row ids, optional
 * image bytes and x/y offsets. Every property setter follows the same sequence on a real change:
 * it records the old and new value with the transaction manager, stores the value, marks the
 * parent state modified and raises Changed with the property id. Process replays a recorded change
 * for undo or redo by calling those same setters, so a replay is itself notified and may be
 * recorded again. Save and Load map the seven values to the attributes "n0" to "n6" under a
 * version attribute "v". Load writes the fields directly, so it records no transaction, marks
 * nothing modified and raises no event.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;
using System;
using System.Data;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// The comment that is applied on a pattern state element.
    /// </summary>
    internal class CommentData : ICommentData
    {
        #region Fields
        /// <summary>
        /// Holds the Changed subscribers; the event's add and remove accessors forward to it
        /// instead of keeping a delegate field.
        /// </summary>
        [NotNull]
        private readonly Infrastructure.WeakEvent changedEvent = new Infrastructure.WeakEvent();

        /// <summary>
        /// The Text setter turns null into an empty string, so Save can test this with
        /// IsNullOrEmpty and Equals can compare it with ==.
        /// </summary>
        [NotNull]
        private string text = string.Empty;

        /// <summary>
        /// The Color setter turns null into DataColor.Empty, which is also the value Save leaves
        /// out of the file.
        /// </summary>
        [NotNull]
        private DataColor color = DataColor.Empty;

        /// <summary>
        /// Zero is the default and is not written by Save; a loaded node without "n2" or "n3"
        /// leaves the current value in place.
        /// </summary>
        private uint columnId;
        private uint rowId;
        /// <summary>
        /// Null means the comment has no image; Save writes "n4" as Base64 only when this is
        /// non-null.
        /// </summary>
        [CanBeNull]
        private byte[] imageData;

        /// <summary>
        /// As with the ids, a zero offset is not written by Save.
        /// </summary>
        private short offsetX;
        private short offsetY;
        #endregion ////

        #region Initialization and Cleanup
        public CommentData() { }
        #endregion ////

        #region Overrides of DataAltContractWithProcessAndEvents of ICommentData
        /// <summary>
        /// Subscribers receive the CommentDataProperties member of the value that changed, for
        /// example Text after a new text is set; setting an equal value raises nothing.
        /// </summary>
        public event EventHandler<EventArgs<CommentDataProperties>> Changed
        {
            add { changedEvent.Add(value); }
            remove { changedEvent.Remove(value); }
        }

        /// <summary>
        /// Excluded from XML serialization. When it is null, setters still record and notify, but
        /// no state is marked modified.
        /// </summary>
        [CanBeNull, XmlIgnore]
        public StateDataBase ParentState { get; set; }
        #endregion ////

        #region Properties
        public string Text
        {
            get
            {
                return text;
            }

            set
            {
                // Null is stored as empty, so assigning null to a comment whose text is already
                // empty is not a change and records nothing.
                if (value == null)
                {
                    value = string.Empty;
                }

                if (text != value)
                {
                    // Must run before the assignment, because the field value passed here is the
                    // old value that an undo step will restore.
                    AddTransactionTask(text, value, CommentDataProperties.Text);

                    text = value;
                    ParentState?.SetModified();
                    FireChangedEvent(CommentDataProperties.Text);
                }
            }
        }

        public DataColor Color
        {
            get
            {
                return color;
            }

            set
            {
                // Null is stored as DataColor.Empty, so assigning null to an uncolored comment
                // records nothing.
                if (value == null)
                {
                    value = DataColor.Empty;
                }

                if (color != value)
                {
                    AddTransactionTask(color, value, CommentDataProperties.Color);

                    color = value;
                    ParentState?.SetModified();
                    FireChangedEvent(CommentDataProperties.Color);
                }
            }
        }

        public uint ColumnId
        {
            get
            {
                return columnId;
            }

            set
            {
                // Only a different value counts as a change; the same record, store, mark and
                // notify sequence as Text follows.
                if (columnId != value)
                {
                    AddTransactionTask(columnId, value, CommentDataProperties.ColumnId);

                    columnId = value;
                    ParentState?.SetModified();
                    FireChangedEvent(CommentDataProperties.ColumnId);
                }
            }
        }

        public uint RowId
        {
            get
            {
                return rowId;
            }

            set
            {
                if (rowId != value)
                {
                    AddTransactionTask(rowId, value, CommentDataProperties.RowId);

                    rowId = value;
                    ParentState?.SetModified();
                    FireChangedEvent(CommentDataProperties.RowId);
                }
            }
        }

        public byte[] ImageData
        {
            get
            {
                return imageData;
            }

            set
            {
                // The array is stored as given, and null is accepted and clears the image.
                if (imageData != value)
                {
                    AddTransactionTask(imageData, value, CommentDataProperties.ImageData);

                    imageData = value;
                    ParentState?.SetModified();
                    FireChangedEvent(CommentDataProperties.ImageData);
                }
            }
        }

        public short OffsetX
        {
            get
            {
                return offsetX;
            }

            set
            {
                if (offsetX != value)
                {
                    AddTransactionTask(offsetX, value, CommentDataProperties.OffsetX);

                    offsetX = value;
                    ParentState?.SetModified();
                    FireChangedEvent(CommentDataProperties.OffsetX);
                }
            }
        }

        public short OffsetY
        {
            get
            {
                return offsetY;
            }

            set
            {
                if (offsetY != value)
                {
                    AddTransactionTask(offsetY, value, CommentDataProperties.OffsetY);

                    offsetY = value;
                    ParentState?.SetModified();
                    FireChangedEvent(CommentDataProperties.OffsetY);
                }
            }
        }
        #endregion ////

        #region Implementation of IPhxCloneable<out ICommentData>

        /// <summary>
        /// The clone gets all seven values through its own setters, but no ParentState and no
        /// Changed subscribers, so copying marks no state modified.
        /// </summary>
        public ICommentData PhxClone()
        {
            var clone = new CommentData();
            CopyTo(clone);
            return clone;
        }

        /// <summary>
        /// Copies the values of this instance to the target.
        /// </summary>
        /// <param name="target">The target.</param>
        public void CopyTo(ICommentData target)
        {
            // Only CommentData targets are accepted; any other ICommentData implementation makes
            // this cast throw InvalidCastException.
            CopyTo((CommentData)target);
        }

        /// <summary>
        /// Copies the values of this instance to the target.
        /// </summary>
        /// <param name="target">The target.</param>
        internal void CopyTo([NotNull] CommentData target)
        {
            // Assigns through the target's setters. Each value that differs on the target is
            // recorded as a transaction task and raises the target's Changed event, while equal
            // values are skipped without notice.
            target.Text = text;
            target.Color = color;
            target.ImageData = imageData;
            target.ColumnId = columnId;
            target.RowId = rowId;
            target.OffsetX = offsetX;
            target.OffsetY = offsetY;
        }

        #endregion ////

        #region Implementation of IMemberwiseEquatable

        private void FireChangedEvent(CommentDataProperties property)
        {
            // Called after the field is updated, so handlers read the new value from the sender.
            changedEvent.FireEvent(this, new EventArgs<CommentDataProperties>(property));
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other" /> parameter; otherwise, false.
        /// </returns>
        public bool Equals(ICommentData other)
        {
            // A null argument gives false. ParentState is not compared, so two comments on
            // different states with the same seven values are equal.
            return null != other && other.Text == text && other.Color == color && other.ImageData == imageData &&
                   other.ColumnId == columnId && other.RowId == rowId && other.OffsetX == offsetX &&
                   other.OffsetY == offsetY;
        }

        #endregion ////

        #region Implementation of IDataContractRef

        /// <summary>
        /// Undo applies the task's OldValue and every other ProcessType applies NewValue, both
        /// through the public setters. Example: a Text task recorded with old "a" and new "b" sets
        /// Text back to "a" on undo, which again marks the parent modified and raises Changed.
        /// </summary>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            var property = dataTaskRef.Property;
            // Tasks whose property is not a CommentDataProperties member are ignored; a member
            // without a case below throws ArgumentOutOfRangeException.
            if (property is CommentDataProperties)
            {
                switch ((CommentDataProperties)property)
                {
                    case CommentDataProperties.Color:
                        // The generic type in each cast matches the field type that
                        // AddTransactionTask inferred when the task was recorded, e.g. DataColor
                        // for Color and uint for ColumnId; a mismatch would throw
                        // InvalidCastException.
                        Color = processType == ProcessType.Undo
                            ? ((IDataTaskRef<DataColor>)dataTaskRef).OldValue
                            : ((IDataTaskRef<DataColor>)dataTaskRef).NewValue;
                        break;

                    case CommentDataProperties.Text:
                        Text = processType == ProcessType.Undo
                            ? ((IDataTaskRef<string>)dataTaskRef).OldValue
                            : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;

                    case CommentDataProperties.ImageData:
                        ImageData = processType == ProcessType.Undo
                            ? ((IDataTaskRef<byte[]>)dataTaskRef).OldValue
                            : ((IDataTaskRef<byte[]>)dataTaskRef).NewValue;
                        break;

                    case CommentDataProperties.ColumnId:
                        ColumnId = processType == ProcessType.Undo
                            ? ((IDataTaskRef<uint>)dataTaskRef).OldValue
                            : ((IDataTaskRef<uint>)dataTaskRef).NewValue;
                        break;

                    case CommentDataProperties.RowId:
                        RowId = processType == ProcessType.Undo
                            ? ((IDataTaskRef<uint>)dataTaskRef).OldValue
                            : ((IDataTaskRef<uint>)dataTaskRef).NewValue;
                        break;

                    case CommentDataProperties.OffsetX:
                        OffsetX = processType == ProcessType.Undo
                            ? ((IDataTaskRef<short>)dataTaskRef).OldValue
                            : ((IDataTaskRef<short>)dataTaskRef).NewValue;
                        break;

                    case CommentDataProperties.OffsetY:
                        OffsetY = processType == ProcessType.Undo
                            ? ((IDataTaskRef<short>)dataTaskRef).OldValue
                            : ((IDataTaskRef<short>)dataTaskRef).NewValue;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// When no transaction manager instance exists, the change is not recorded, but the calling
        /// setter still stores the value and notifies.
        /// </summary>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        #endregion ////

        #region File Operation

        /// <summary>
        /// The dataset056 entry of the schema picks the format; a Missing entry means the comment
        /// is not saved and null is returned.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            var dataSetVersion = schema[StorageDataIdentifier.dataset056];
            if (dataSetVersion != (int)DataVersionState.Missing)
            {
                switch (dataSetVersion)
                {
                    case 1:
                        // Only non-default values are written, so an empty, uncolored comment at
                        // column 0, row 0 with zero offsets and no image adds no attributes.
                        if (false == string.IsNullOrEmpty(text))
                        {
                            targetNode.SetAttributeValue("n0", text);
                        }

                        if (color != DataColor.Empty)
                        {
                            targetNode.SetAttributeValue("n1", color.ToHex());
                        }

                        if (columnId != 0)
                        {
                            targetNode.SetAttributeValue("n2", columnId);
                        }

                        if (rowId != 0)
                        {
                            targetNode.SetAttributeValue("n3", rowId);
                        }

                        if (imageData != null)
                        {
                            targetNode.SetAttributeValue("n4", Convert.ToBase64String(imageData));
                        }

                        if (offsetX != 0)
                        {
                            targetNode.SetAttributeValue("n5", offsetX);
                        }

                        if (offsetY != 0)
                        {
                            targetNode.SetAttributeValue("n6", offsetY);
                        }

                        // The version is added only when some value was written. This lets the
                        // method return null for a default comment instead of a node holding only
                        // "v".
                        if (targetNode.HasAttributes == true)
                        {
                            targetNode.SetAttributeValue("v", dataSetVersion);
                        }
                        break;

                    default:
                        // Any version other than 1 throws rather than being skipped.
                        throw new VersionNotFoundException($"{GetType().FullName}: {dataSetVersion}");
                }

                return targetNode.HasAttributes ? targetNode : null;
            }

            return null;
        }

        public bool Load(YElement node)
        {
            // A node without a version cannot be read at all: the error is reported as fatal and
            // false is returned.
            var version = node.VersionAttribute();
            if (version == (int)DataVersionState.Missing)
            {
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            }

            switch (version)
            {
                case 1:
                    // Attributes absent from the node leave their fields unchanged, so loading
                    // into a used instance keeps its earlier values for them.
                    for (var attribName = node.AttribIteratorXmlKindFirst(); attribName != XmlKind.Invalid; attribName = node.AttribIteratorXmlKindNext())
                    {
                        switch (attribName)
                        {
                            case XmlKind.n0:
                                // A value that fails to parse is reported and that attribute is
                                // skipped; the loop continues with the next attribute.
                                if (node.AttribIteratorValue(out text) == false)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
                                }
                                break;

                            // Save writes the color through ToHex. An exception from the DataColor
                            // constructor is reported as an invalid value instead of ending the
                            // load.
                            case XmlKind.n1: // --> our own XML file:
                                if (node.AttribIteratorValue(out string attributeValueText) == false)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
                                    break;
                                }
                                try
                                {
                                    color = new DataColor(attributeValueText);
                                }
                                catch (Exception)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
                                }
                                break;

                            case XmlKind.n2:
                                if (node.AttribIteratorValue(out columnId) == false)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
                                }
                                break;

                            case XmlKind.n3:
                                if (node.AttribIteratorValue(out rowId) == false)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
                                }
                                break;

                            case XmlKind.n4:
                                if (node.AttribIteratorValue(out string attributeValueBase64) == false)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
                                    break;
                                }
                                // Reverses the Convert.ToBase64String encoding that Save uses for
                                // "n4".
                                imageData = Convert.FromBase64String(attributeValueBase64);
                                break;

                            case XmlKind.n5:
                                if (node.AttribIteratorValue(out offsetX) == false)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
                                }
                                break;

                            case XmlKind.n6:
                                if (node.AttribIteratorValue(out offsetY) == false)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
                                }
                                break;

                            default:
                                // Unknown attributes only produce a warning and are ignored.
                                FileReportWriter.AddWarning(node.Name.LocalName, node.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    break;

                default:
                    // An unsupported version is reported, but Load still returns true and every
                    // field stays as it was.
                    FileReportWriter.AddError(node.Name.LocalName, "CommentData", FileReport.ErrorType.InvalidValue, false);
                    break;
            }

            return true;
        }

        #endregion ////
    }
}
