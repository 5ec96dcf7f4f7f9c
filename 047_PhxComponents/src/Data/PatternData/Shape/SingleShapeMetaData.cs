/*
 * Holds per-shape metadata for the SingleShapeData passed to the constructor: a checked flag, a
 * valid flag, a grading view position and thumbnail bytes. It reads and writes them as attributes
 * of a YElement. A setter that gets a new value first records the old and new value as a data
 * task, then updates the field, marks the parent modified (except for the thumbnail) and raises
 * Changed naming the property. Process replays those tasks for undo and redo through the same
 * setters. Load writes fields directly, so it creates no tasks, modification marks or events, and
 * for older formats it pushes name, description, key and identity into the parent.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;
using System;
using System.Data;
using System.Xml;
using System.Xml.Linq;
using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.Shape
{
    internal class SingleShapeMetaData : ISingleShapeMetaData, IDataContractRef
    {

        #region Add event handling boilerplate code here

        /// <summary>
        /// Handlers are kept in changedEvent. Each raise carries the SingleShapeMetaDataProperties
        /// value that changed, so one handler can serve all four properties.
        /// </summary>
        public event EventHandler<EventArgs<SingleShapeMetaDataProperties>> Changed
        {
            add
            {
                changedEvent.Add(value);
            }
            remove
            {
                changedEvent.Remove(value);
            }
        }

        [NotNull]
        private readonly WeakEvent changedEvent = new WeakEvent();

        #endregion Add event handling boilerplate code here

        /// <summary>
        /// Setters call SetModified on it only when it is not null. Load in versions 2 and 3 writes
        /// name, description, key and identity into it.
        /// </summary>
        private readonly SingleShapeData singleShape;

        /// <summary>
        /// Both flags default to true, and a version 4 Save writes both of them even when they hold
        /// their defaults.
        /// </summary>
        private bool isChecked = true;
        public bool IsChecked
        {
            get => isChecked;
            set
            {
                // Equal values return early, so assigning the same value produces no data task, no
                // modification mark and no event.
                if (isChecked != value)
                {
                    // The task is added before the field changes, so it captures the previous
                    // value that Process restores on undo.
                    AddTransactionTask(isChecked, value, SingleShapeMetaDataProperties.IsChecked);
                    isChecked = value;
                    singleShape?.SetModified();
                    FireChangedEvent(SingleShapeMetaDataProperties.IsChecked);
                }
            }
        }

        private bool isValid = true;
        public bool IsValid
        {
            get => isValid;
            set
            {
                if (isValid != value)
                {
                    AddTransactionTask(isValid, value, SingleShapeMetaDataProperties.IsValid);
                    isValid = value;
                    singleShape?.SetModified();
                    FireChangedEvent(SingleShapeMetaDataProperties.IsValid);
                }
            }
        }

        private Position<double> gradingViewPosition;
        public Position<double> GradingViewPosition
        {
            get => gradingViewPosition;
            set
            {
                // Positions are compared with Position<double>.Equals, so assigning an equal
                // position records nothing.
                if (!gradingViewPosition.Equals(value))
                {
                    AddTransactionTask(gradingViewPosition, value, SingleShapeMetaDataProperties.GradingViewPosition);
                    gradingViewPosition = value;
                    singleShape?.SetModified();
                    FireChangedEvent(SingleShapeMetaDataProperties.GradingViewPosition);
                }
            }
        }

        private byte[] thumbnailData;
        public byte[] ThumbnailData
        {
            get => thumbnailData;
            set
            {
                // Arrays compare by reference here. A new array with the same bytes still counts
                // as a change and records a task, while changing the current array in place is not
                // seen.
                if (thumbnailData != value)
                {
                    AddTransactionTask(thumbnailData, value, SingleShapeMetaDataProperties.ThumbnailData);
                    // No SetModified call here, so a thumbnail change alone leaves the parent
                    // unmarked. It still records a task and raises Changed.
                    thumbnailData = value;
                    FireChangedEvent(SingleShapeMetaDataProperties.ThumbnailData);
                }
            }
        }

        #region Constructors and Clone methods

        /// <summary>
        /// The parent is only stored; nothing is registered with it.
        /// </summary>
        public SingleShapeMetaData(SingleShapeData singleShape)
        {
            this.singleShape = singleShape;
        }

        public void CopyTo(ISingleShapeMetaData target)
        {
            // The cast throws InvalidCastException when target is a different ISingleShapeMetaData
            // implementation.
            CopyTo((SingleShapeMetaData)target);
        }

        /// <summary>
        /// Copies through the target's public setters, so the target records its own tasks, marks
        /// its parent modified and raises Changed for each value that differs. The thumbnail array
        /// reference is shared, not duplicated.
        /// </summary>
        public void CopyTo(SingleShapeMetaData target)
        {
            target.IsChecked = isChecked;
            target.IsValid = isValid;
            target.GradingViewPosition = gradingViewPosition;
            target.ThumbnailData = thumbnailData;
        }
        #endregion Constructors and Clone methods

        private void FireChangedEvent(SingleShapeMetaDataProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<SingleShapeMetaDataProperties>(property));
        }

        #region IDataProcessor, IDataProcessorRef member

        /// <summary>
        /// Replays a recorded task: Undo applies OldValue, and every other process type applies
        /// NewValue. The cast to IDataTaskRef&lt;T&gt; must match the type AddTransactionTask
        /// inferred: bool for the flags, Position&lt;double&gt; for the position and byte[] for the
        /// thumbnail. Values go through the setters, so Changed fires again.
        /// </summary>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            Enum property = dataTaskRef.Property;
            // Tasks whose property belongs to another enum are not meant for this object and are
            // ignored.
            if (!(property is SingleShapeMetaDataProperties)) return;
            switch ((SingleShapeMetaDataProperties)property)
            {
                case SingleShapeMetaDataProperties.IsChecked: IsChecked = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue; break;
                case SingleShapeMetaDataProperties.IsValid: IsValid = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue; break;
                case SingleShapeMetaDataProperties.GradingViewPosition: GradingViewPosition = processType == ProcessType.Undo ? ((IDataTaskRef<Position<double>>)dataTaskRef).OldValue : ((IDataTaskRef<Position<double>>)dataTaskRef).NewValue; break;
                case SingleShapeMetaDataProperties.ThumbnailData: ThumbnailData = processType == ProcessType.Undo ? ((IDataTaskRef<byte[]>)dataTaskRef).OldValue : ((IDataTaskRef<byte[]>)dataTaskRef).NewValue; break;
                // A SingleShapeMetaDataProperties value without a case here throws.
                default: throw new ArgumentOutOfRangeException();
            }
        }

        #endregion IDataProcessor, IDataProcessorRef member
        #region Transaction, DataTask Management for Undo/Redo

        /// <summary>
        /// T is inferred from the arguments and fixes the IDataTaskRef&lt;T&gt; type that Process
        /// later casts to. When TransactionManagerAccess.Instance is null, nothing is recorded.
        /// </summary>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        #endregion Transaction, DataTask Management for Undo/Redo

        #region Storage

        /// <summary>
        /// A schema value of -1 means dataset259 is not stored, and the method returns null. A
        /// value of 4 writes the attributes, and any other value throws VersionNotFoundException.
        /// Because s0 and s1 are always written, version 4 always sets v and returns targetNode.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            StorageDataIdentifier identifier = StorageDataIdentifier.dataset259;
            int key = schema[identifier];
            if (key != -1)
            {
                switch(key)
                {
                    case 4:
                        targetNode.SetAttributeValue("s0", isChecked);
                        targetNode.SetAttributeValue("s1", isValid);
                        // An empty position and a null thumbnail are left out. Load then leaves
                        // those fields as they are.
                        if (!gradingViewPosition.Equals(Position<double>.Empty)) targetNode.SetAttributeValue("s3", gradingViewPosition);
                        // The thumbnail is stored as Base64 text, and version 4 of Load reads it
                        // back from s5.
                        if (thumbnailData != null) targetNode.SetAttributeValue("s5", Convert.ToBase64String(thumbnailData));
                        if (targetNode.HasAttributes || targetNode.HasElements)
                            targetNode.SetAttributeValue("v", key);
                        break;
                    default: throw new VersionNotFoundException(GetType().FullName + ": " + key);
                }

                if (!targetNode.HasAttributes) return null;
                return targetNode;
            }
            return null;
        }

        /// <summary>
        /// Returns false only when the node has no version attribute, which is recorded as
        /// WrongNode. An unsupported version is recorded as VersionUnsupported but still returns
        /// true. Bad attribute values are each reported as InvalidValue and skipped.
        /// </summary>
        public bool Load(YElement node)
        {
            int lReturn;
            int version;
            Key16 parseKey;
            string parseString;
            Guid parseGuid;

            lReturn = node.VersionAttribute();
            if (lReturn == -1)
            {
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            }
            version = lReturn;

            switch (version)
            {
                // Version 2 matches attributes by name, and names it does not know are skipped
                // without a warning, unlike versions 3 and 4.
                case 2:
                    for (bool r = node.AttribIteratorFirst(); r; r = node.AttribIteratorNext())
                    {
                        switch (node.AttribIteratorName)
                        {
                            // Name and description from the file fill the parent's fabric piece
                            // only when its current value is null or empty, so an existing name is
                            // kept.
                            case "g4":
                                if (!node.AttribIteratorValue(out parseString))
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                else if (string.IsNullOrEmpty(singleShape.TableItemFabricPiece.Name))
                                    singleShape.TableItemFabricPiece.Name = parseString;
                                continue;
                            case "g5":
                                if (!node.AttribIteratorValue(out parseString))
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                else if (string.IsNullOrEmpty(singleShape.TableItemFabricPiece.Description))
                                    singleShape.TableItemFabricPiece.Description = parseString;
                                continue;
                            case "g6":
                                if (!node.AttribIteratorValue(out parseString) || !Key16.TryParse(parseString, out parseKey))
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                else
                                    singleShape.Key = parseKey;
                                continue;
                            case "h2":
                                // TryParse writes straight into gradingViewPosition through its
                                // out parameter.
                                if (!node.AttribIteratorValue(out parseString) || !Position<double>.TryParse(parseString, out gradingViewPosition))
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                continue;
                            // On a valid Guid, ChangeIdentity gives the parent the identity read
                            // from the file.
                            case "h3":
                                if (!node.AttribIteratorValue(out parseString) || !Guid.TryParse(parseString, out parseGuid))
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                else
                                    singleShape.ChangeIdentity(parseGuid);
                                continue;
                            case "g2":
                                if (!node.AttribIteratorValue(out isChecked))
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                continue;
                            case "g3":
                                if (!node.AttribIteratorValue(out isValid))
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                continue;
                        }
                    }
                    break;
                // Version 3 keeps flags, key, position and identity as attributes s0 to s4, and
                // keeps the thumbnail in attribute s1 of a child element n0.
                case 3:
                    System.Xml.Linq.XmlKind iter;
                    for (iter = node.AttribIteratorXmlKindFirst();
                        iter != System.Xml.Linq.XmlKind.None;
                         iter = node.AttribIteratorXmlKindNext())
                    {
                        switch (iter)
                        {
                            // VersionAttribute has already read the version, so it is skipped here
                            // instead of being reported.
                            case System.Xml.Linq.XmlKind.v:
                                continue;
                            case System.Xml.Linq.XmlKind.s0:
                                if (!node.AttribIteratorValue(out isChecked))
                                    FileReportWriter.AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue);
                                continue;
                            case System.Xml.Linq.XmlKind.s1:
                                if (!node.AttribIteratorValue(out isValid))
                                    FileReportWriter.AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue);
                                continue;
                            case System.Xml.Linq.XmlKind.s2:
                                if (!node.AttribIteratorValue(out parseKey))
                                    FileReportWriter.AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue);
                                else
                                    singleShape.Key = parseKey;
                                continue;
                            case System.Xml.Linq.XmlKind.s3:
                                if (!node.AttribIteratorValue(out parseString) || !Position<double>.TryParse(parseString, out gradingViewPosition))
                                    FileReportWriter.AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue);
                                continue;
                            case System.Xml.Linq.XmlKind.s4:
                                if (!node.AttribIteratorValue(out parseString) || !Guid.TryParse(parseString, out parseGuid))
                                    FileReportWriter.AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue);
                                else
                                    singleShape.ChangeIdentity(parseGuid);
                                continue;
                        }
                        // Reached only when no case above matched and continued, so each
                        // unrecognised attribute kind gets a ValueIgnored warning.
                        FileReportWriter.AddWarning(node.Name.LocalName, iter, FileReport.WarningType.ValueIgnored);
                    }
                    System.Xml.Linq.XmlKind iterElement;
                    YElement element;
                    for (iterElement = node.ElementIteratorXmlKindFirst(out element);
                            iterElement != System.Xml.Linq.XmlKind.None;
                            iterElement = node.ElementIteratorXmlKindNext(element))
                    {
                        // Only n0 child elements are read; other child elements are passed over
                        // without a warning.
                        switch (iterElement)
                        {
                            case System.Xml.Linq.XmlKind.n0:
                                System.Xml.Linq.XmlKind iter1;
                                for (iter1 = element.AttribIteratorXmlKindFirst();
                                    iter1 != System.Xml.Linq.XmlKind.None;
                                    iter1 = element.AttribIteratorXmlKindNext())
                                {
                                    switch (iter1)
                                    {
                                        case System.Xml.Linq.XmlKind.s1:
                                            // A string that is not valid Base64 makes
                                            // Convert.FromBase64String throw FormatException
                                            // instead of adding a report entry.
                                            if (!element.AttribIteratorValue(out parseString))
                                                FileReportWriter.AddError(node.Name.LocalName, iter1, FileReport.ErrorType.InvalidValue);
                                            else
                                                thumbnailData = Convert.FromBase64String(parseString);
                                            break;
                                    }
                                }
                                break;
                        }
                    }
                    break;
                // Version 4 mirrors Save with s0, s1, s3 and s5. Kinds s2 and s4, which version 3
                // used, fall through to the ValueIgnored warning here.
                case 4:
                    for (System.Xml.Linq.XmlKind iterV4 = node.AttribIteratorXmlKindFirst();
                            iterV4 != System.Xml.Linq.XmlKind.None;
                            iterV4 = node.AttribIteratorXmlKindNext())
                    {
                        switch (iterV4)
                        {
                            case System.Xml.Linq.XmlKind.v:
                                continue;
                            case System.Xml.Linq.XmlKind.s0:
                                if (!node.AttribIteratorValue(out isChecked))
                                    FileReportWriter.AddError(node.Name.LocalName, iterV4, FileReport.ErrorType.InvalidValue);
                                continue;
                            case System.Xml.Linq.XmlKind.s1:
                                if (!node.AttribIteratorValue(out isValid))
                                    FileReportWriter.AddError(node.Name.LocalName, iterV4, FileReport.ErrorType.InvalidValue);
                                continue;
                            case System.Xml.Linq.XmlKind.s3:
                                if (!node.AttribIteratorValue(out parseString) || !Position<double>.TryParse(parseString, out gradingViewPosition))
                                    FileReportWriter.AddError(node.Name.LocalName, iterV4, FileReport.ErrorType.InvalidValue);
                                continue;
                            case System.Xml.Linq.XmlKind.s5:
                                if (!node.AttribIteratorValue(out parseString))
                                    FileReportWriter.AddError(node.Name.LocalName, iterV4, FileReport.ErrorType.InvalidValue);
                                else
                                    thumbnailData = Convert.FromBase64String(parseString);
                                continue;
                        }
                        FileReportWriter.AddWarning(node.Name.LocalName, iterV4, FileReport.WarningType.ValueIgnored);
                    }
                    break;
                // Fields keep their current values, and the caller still receives true.
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }
            return true;
        }

        #endregion Storage
    }
}
