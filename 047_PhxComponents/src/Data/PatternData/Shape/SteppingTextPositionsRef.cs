/*
 * Holds five integer positions for a shape element and keeps them in step with undo/redo, change
 * notification and file storage. Every change goes through a property setter: when the value
 * differs, the setter records the old and new value with the transaction manager, stores the
 * value, marks the parent modified and raises Changed. Process replays a recorded task through
 * those same setters, so undo and redo also mark the parent and notify listeners. Save writes the
 * non-empty positions as attributes under schema version 1. Load parses them straight into the
 * fields, so loading records no task and raises no event.
 */
using System;
using System.Xml.Linq;
using Phx.Components.Infrastructure;
using static Phx.Components.Data.PatternData.FileReport;

namespace Phx.Components.Data.PatternData.Shape
{
    internal class SteppingTextPositionsRef : ISteppingTextPositionsRef
    {
        private readonly ShapeElementData parentShapeElement;
        /// <summary>
        /// Handlers subscribe here through the add/remove accessors of Changed, and they are
        /// invoked only from FireChangedEvent.
        /// </summary>
        private readonly WeakEvent changedEvent = new WeakEvent();
        public event EventHandler<EventArgs<SteppingTextPositionsRefProperties>> Changed
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        private Position<int> startPosition;
        private Position<int> geometryPosition;
        private Position<int> endPosition;
        private Position<int> shapeMarkPosition;
        private Position<int> knittingRangePosition;

        public SteppingTextPositionsRef(ShapeElementData element)
        {
            // The parent may be null; the setters use a null-conditional call, so changes are then
            // still stored and announced but no element is marked modified.
            parentShapeElement = element;
        }
        public Position<int> StartPosition
        {
            get => startPosition;
            set
            {
                // Assigning an equal value does nothing at all: no task is recorded, the parent is
                // not marked and no event fires.
                if (startPosition != value)
                {
                    // This must run before the field is overwritten, because the current field
                    // value is what the task stores as the old value for undo.
                    AddTransactionTask(startPosition, value, SteppingTextPositionsRefProperties.StartPosition);
                    startPosition = value;
                    parentShapeElement?.SetModified();
                    FireChangedEvent(SteppingTextPositionsRefProperties.StartPosition);
                }
            }
        }
        public Position<int> GeometryPosition
        {
            get => geometryPosition;
            set
            {
                if (geometryPosition != value)
                {
                    AddTransactionTask(geometryPosition, value, SteppingTextPositionsRefProperties.GeometryPosition);
                    geometryPosition = value;
                    parentShapeElement?.SetModified();
                    FireChangedEvent(SteppingTextPositionsRefProperties.GeometryPosition);
                }
            }
        }
        public Position<int> EndPosition
        {
            get => endPosition;
            set
            {
                if (endPosition != value)
                {
                    AddTransactionTask(endPosition, value, SteppingTextPositionsRefProperties.EndPosition);
                    endPosition = value;
                    parentShapeElement?.SetModified();
                    FireChangedEvent(SteppingTextPositionsRefProperties.EndPosition);
                }
            }
        }
        public Position<int> ShapeMarkPosition
        {
            get => shapeMarkPosition;
            set
            {
                if (shapeMarkPosition != value)
                {
                    AddTransactionTask(shapeMarkPosition, value, SteppingTextPositionsRefProperties.ShapeMarkPosition);
                    shapeMarkPosition = value;
                    parentShapeElement?.SetModified();
                    FireChangedEvent(SteppingTextPositionsRefProperties.ShapeMarkPosition);
                }
            }
        }
        public Position<int> KnittingRangePosition
        {
            get => knittingRangePosition;
            set
            {
                if (knittingRangePosition != value)
                {
                    AddTransactionTask(knittingRangePosition, value, SteppingTextPositionsRefProperties.KnittingRangePosition);
                    knittingRangePosition = value;
                    parentShapeElement?.SetModified();
                    FireChangedEvent(SteppingTextPositionsRefProperties.KnittingRangePosition);
                }
            }
        }

        /// <summary>
        /// Each assignment goes through the target's setters, so the target records a task and
        /// fires Changed for every position that differs from its own.
        /// </summary>
        public void CopyTo(ISteppingTextPositionsRef target)
        {
            target.StartPosition = startPosition;
            target.GeometryPosition = geometryPosition;
            target.EndPosition = endPosition;
            target.ShapeMarkPosition = shapeMarkPosition;
            target.KnittingRangePosition = knittingRangePosition;
        }
        private void FireChangedEvent(SteppingTextPositionsRefProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<SteppingTextPositionsRefProperties>(property));
        }
        /// <summary>
        /// Undo restores the task's OldValue and any other process type applies its NewValue. For
        /// example, after StartPosition changes from A to B, Undo sets A and redo sets B. A task
        /// whose Property is not of this enum type is ignored, while an unlisted member of the enum
        /// throws.
        /// </summary>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            if (dataTaskRef.Property is SteppingTextPositionsRefProperties value)
            {
                switch (value)
                {
                    case SteppingTextPositionsRefProperties.StartPosition:
                        StartPosition = processType == ProcessType.Undo ? ((IDataTaskRef<Position<int>>)dataTaskRef).OldValue : ((IDataTaskRef<Position<int>>)dataTaskRef).NewValue;
                        return;
                    case SteppingTextPositionsRefProperties.GeometryPosition:
                        GeometryPosition = processType == ProcessType.Undo ? ((IDataTaskRef<Position<int>>)dataTaskRef).OldValue : ((IDataTaskRef<Position<int>>)dataTaskRef).NewValue;
                        return;
                    case SteppingTextPositionsRefProperties.EndPosition:
                        EndPosition = processType == ProcessType.Undo ? ((IDataTaskRef<Position<int>>)dataTaskRef).OldValue : ((IDataTaskRef<Position<int>>)dataTaskRef).NewValue;
                        return;
                    case SteppingTextPositionsRefProperties.ShapeMarkPosition:
                        ShapeMarkPosition = processType == ProcessType.Undo ? ((IDataTaskRef<Position<int>>)dataTaskRef).OldValue : ((IDataTaskRef<Position<int>>)dataTaskRef).NewValue;
                        return;
                    case SteppingTextPositionsRefProperties.KnittingRangePosition:
                        KnittingRangePosition = processType == ProcessType.Undo ? ((IDataTaskRef<Position<int>>)dataTaskRef).OldValue : ((IDataTaskRef<Position<int>>)dataTaskRef).NewValue;
                        return;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // When no transaction manager instance exists, the change is still applied by the
            // caller but nothing is recorded.
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema supplies the version to write for this dataset; -1 means the data is not
            // written at all.
            int version = schema[StorageDataIdentifier.dataset021];

            if (version == -1)
            {
                return null;
            }
            if (version == 1)
            {
                // Empty positions are not written. Each non-empty one gets its own short attribute
                // name, and Load matches attributes by kind rather than by these names.
                if (startPosition != Position<int>.Empty)
                {
                    targetNode.SetAttributeValue("e0", startPosition);
                }
                if (geometryPosition != Position<int>.Empty)
                {
                    targetNode.SetAttributeValue("e1", geometryPosition);
                }
                if (endPosition != Position<int>.Empty)
                {
                    targetNode.SetAttributeValue("e2", endPosition);
                }
                if (shapeMarkPosition != Position<int>.Empty)
                {
                    targetNode.SetAttributeValue("e3", shapeMarkPosition);
                }
                if (knittingRangePosition != Position<int>.Empty)
                {
                    targetNode.SetAttributeValue("e4", knittingRangePosition);
                }

                // The version attribute is added only when the node already carries an attribute,
                // so a node with nothing to store stays bare.
                if (targetNode.HasAttributes)
                {
                    targetNode.SetAttributeValue("v", version);
                }
            }
            else
            {
                // Every version other than -1 and 1 is rejected with an exception naming this type
                // and the version.
                throw new System.Data.VersionNotFoundException(GetType().FullName + ": " + version.ToString());
            }
            // Returns null for a node without attributes, so the caller gets nothing to keep when
            // all positions are empty.
            return targetNode.HasAttributes ? targetNode : null;
        }
        public bool Load(YElement node)
        {
            var version = node.VersionAttribute();
            // A -1 version is reported as a wrong node and is the only case in which Load returns
            // false.
            if (version == -1)
            {
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), ErrorType.WrongNode, true);
                return false;
            }
            if (version == 1)
            {
                // Walks the node's attributes by kind until the iterator yields XmlCommentStart,
                // which ends the loop.
                for (var attrKind = node.AttribIteratorXmlKindFirst(); attrKind != XmlKind.XmlCommentStart; attrKind = node.AttribIteratorXmlKindNext())
                {
                    switch (attrKind)
                    {
                        case XmlKind.VersionAttribute:
                            // The version was already read, so its attribute is skipped here,
                            // without the ignored-value warning below.
                            continue;

                        case XmlKind.StartPosition:
                            {
                                // The value is parsed directly into the field, bypassing the
                                // setter. If reading the attribute fails, the field is left
                                // unchanged. If parsing fails, the field still receives whatever
                                // TryParse assigns to its out parameter.
                                if (node.AttribIteratorValue(out string value) && Position<int>.TryParse(value, out startPosition))
                                {
                                    continue;
                                }
                                // A bad value is reported and loading continues with the next
                                // attribute.
                                FileReportWriter.AddError(node.Name.LocalName, attrKind, ErrorType.InvalidValue, false);
                                continue;
                            }
                        case XmlKind.GeometryPosition:
                            {
                                if (node.AttribIteratorValue(out string value) && Position<int>.TryParse(value, out geometryPosition))
                                {
                                    continue;
                                }
                                FileReportWriter.AddError(node.Name.LocalName, attrKind, ErrorType.InvalidValue, false);
                                continue;
                            }
                        case XmlKind.EndPosition:
                            {
                                if (node.AttribIteratorValue(out string value) && Position<int>.TryParse(value, out endPosition))
                                {
                                    continue;
                                }
                                FileReportWriter.AddError(node.Name.LocalName, attrKind, ErrorType.InvalidValue, false);
                                continue;
                            }
                        case XmlKind.ShapeMarkPosition:
                            {
                                if (node.AttribIteratorValue(out string value) && Position<int>.TryParse(value, out shapeMarkPosition))
                                {
                                    continue;
                                }
                                FileReportWriter.AddError(node.Name.LocalName, attrKind, ErrorType.InvalidValue, false);
                                continue;
                            }
                        case XmlKind.KnittingRangePosition:
                            {
                                if (node.AttribIteratorValue(out string value) && Position<int>.TryParse(value, out knittingRangePosition))
                                {
                                    continue;
                                }
                                FileReportWriter.AddError(node.Name.LocalName, attrKind, ErrorType.InvalidValue, false);
                                continue;
                            }
                    }
                    // Reached only by attribute kinds that no case above handles; such attributes
                    // are reported as ignored and otherwise skipped.
                    FileReportWriter.AddWarning(node.Name.LocalName, attrKind, WarningType.ValueIgnored);
                }
            }
            else
            {
                // An unsupported version is reported, no attributes are read and the fields keep
                // their previous values.
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", ErrorType.VersionUnsupported, false);
            }
            // Returns true for version 1 and for an unsupported version alike; callers must check
            // the file report to see errors recorded during the load.
            return true;
        }
    }
}
