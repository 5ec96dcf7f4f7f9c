/*
 * Holds one grading-point dependency: a kind, an orientation and two grading-point keys whose
 * meaning depends on the kind. The kind-specific key properties all read and write the same two
 * slots, so Mirror, Axis and Position are only different views of them. Each property setter that
 * changes a value first records the old and new values with the transaction manager if the object
 * has a parent. It then marks the parent modified and raises Changed. Process replays those
 * records for undo and redo. Save and Load move the state to and from a versioned element, and
 * Load writes the keys straight into the fields.
 */
namespace Phx.Components.Data.PatternData.Tables
{
    using System;
    using System.Data;
    using System.Xml.Linq;
    using Phx.Components.Infrastructure;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.Data;

    #region IGradingPointDependencyRef

    internal class GradingPointDependencyRef :
        IGradingPointDependencyRef
    {
        #region Variables & constants

        /// <summary>
        /// Parent that is told about changes; null means the object is bare, and then no
        /// transaction tasks are recorded and no parent is marked modified.
        /// </summary>
        private IModifyEnqueue modifyParent;
        private GradingPointDependendyKind kind;
        private GradingPointDependencyOrientation orientation;
        /// <summary>
        /// Shared slot: the mirrored point for Mirror, the first point for Axis, and the only point
        /// for Position.
        /// </summary>
        private Key16 gradingPointKey1 = Key16.Empty;
        /// <summary>
        /// Second shared slot: the axis point for Mirror and the second point for Axis; Position
        /// does not read it.
        /// </summary>
        private Key16 gradingPointKey2 = Key16.Empty;

        /// <summary>
        /// Stores the Changed handlers; FireChangedEvent raises them with the name of the property
        /// that changed.
        /// </summary>
        private readonly WeakEvent changedEvent = new WeakEvent();

        #endregion Variables & constants

        #region Construction

        public GradingPointDependencyRef(IModifyEnqueue modifyParent, GradingPointDependendyKind kind)
        {
            this.modifyParent = modifyParent;
            this.kind = kind;
        }

        /// <summary>
        /// Only swaps the parent; passing null makes the object bare. No event is raised and
        /// nothing is recorded.
        /// </summary>
        internal void Relocate(IModifyEnqueue newParent)
        {
            this.modifyParent = newParent;            
        }

        #endregion Construction

        #region Public

        public bool IsBare => this.modifyParent == null;

        #endregion Public

        #region Events

        public event EventHandler<EventArgs<GradingPointDependencyRefProperties>> Changed
        {
            add { changedEvent.Add(value); }
            remove { changedEvent.Remove(value); }
        }

        #endregion Events

        #region Data properties

        public GradingPointDependendyKind Kind
        {
            get
            {
                return this.kind;
            }
            // Private, so outside code changes the kind only through CopyTo, Process or Load. The
            // two key slots are left as they are, so after a kind change they hold whatever the
            // old kind stored.
            private set
            {
                if (this.kind != value)
                {
                    // The old value is recorded before it is overwritten, so an undo task can
                    // restore it.
                    this.AddTransactionTask(this.kind, value, GradingPointDependencyRefProperties.Kind);

                    this.kind = value;
                    this.modifyParent?.SetModified();
                    this.FireChangedEvent(GradingPointDependencyRefProperties.Kind);
                }
            }
        }
        public GradingPointDependencyOrientation Orientation
        {
            get
            {
                return this.orientation;
            }
            set
            {
                if (this.orientation != value)
                {
                    this.AddTransactionTask(this.orientation, value, GradingPointDependencyRefProperties.Orientation);

                    this.orientation = value;
                    this.modifyParent?.SetModified();
                    this.FireChangedEvent(GradingPointDependencyRefProperties.Orientation);
                }
            }
        }

        /// <summary>
        /// Returns null unless the kind is Mirror. The setter ignores null, ignores any kind other
        /// than Mirror, and ignores keys whose Key already matches, so none of these cases records
        /// a task or raises an event.
        /// </summary>
        public Key16? KindMirrorGradingPointMirrored
        {
            get 
            {
                if (this.kind == GradingPointDependendyKind.Mirror)
                    return gradingPointKey1;                
                return null;
            }
            set
            {
                if (this.kind == GradingPointDependendyKind.Mirror && value != null && this.gradingPointKey1.Key != value.Value.Key)
                {
                    this.AddTransactionTask(this.gradingPointKey1, value, GradingPointDependencyRefProperties.KindMirrorGradingPointMirrored);

                    this.gradingPointKey1 = value.Value;
                    this.modifyParent?.SetModified();
                    this.FireChangedEvent(GradingPointDependencyRefProperties.KindMirrorGradingPointMirrored);
                }
            }
        }

        /// <summary>
        /// Same rules as the mirrored point, but it reads and writes the second slot.
        /// </summary>
        public Key16? KindMirrorGradingPointAxis
        {
            get 
            {
                if (this.kind == GradingPointDependendyKind.Mirror)
                    return gradingPointKey2;                
                return null;
            }
            set
            {
                if (this.kind == GradingPointDependendyKind.Mirror && value != null && this.gradingPointKey2.Key != value.Value.Key)
                {
                    this.AddTransactionTask(this.gradingPointKey2, value, GradingPointDependencyRefProperties.KindMirrorGradingPointAxis);

                    this.gradingPointKey2 = value.Value;
                    this.modifyParent?.SetModified();
                    this.FireChangedEvent(GradingPointDependencyRefProperties.KindMirrorGradingPointAxis);
                }
            }
        }

        /// <summary>
        /// The Axis view of the first slot: it reads as null and ignores writes unless the kind is
        /// Axis.
        /// </summary>
        public Key16? KindAxisGradingPoint1
        {
            get 
            {
                if (this.kind == GradingPointDependendyKind.Axis)
                    return gradingPointKey1;                
                return null;
            }
            set
            {
                if (this.kind == GradingPointDependendyKind.Axis && value != null && this.gradingPointKey1.Key != value.Value.Key)
                {
                    this.AddTransactionTask(this.gradingPointKey1, value, GradingPointDependencyRefProperties.KindAxisGradingPoint1);

                    this.gradingPointKey1 = value.Value;
                    this.modifyParent?.SetModified();
                    this.FireChangedEvent(GradingPointDependencyRefProperties.KindAxisGradingPoint1);
                }
            }
        }

        /// <summary>
        /// The Axis view of the second slot, with the same kind gate and the same null and
        /// equal-key rules.
        /// </summary>
        public Key16? KindAxisGradingPoint2
        {
            get 
            {
                if (this.kind == GradingPointDependendyKind.Axis)
                    return gradingPointKey2;
                return null;
            }
            set
            {
                if (this.kind == GradingPointDependendyKind.Axis && value != null && this.gradingPointKey2.Key != value.Value.Key)
                {
                    this.AddTransactionTask(this.gradingPointKey2, value, GradingPointDependencyRefProperties.KindAxisGradingPoint2);

                    this.gradingPointKey2 = value.Value;
                    this.modifyParent?.SetModified();
                    this.FireChangedEvent(GradingPointDependencyRefProperties.KindAxisGradingPoint2);
                }
            }
        }

        /// <summary>
        /// The Position view of the first slot. No property exposes the second slot for this kind.
        /// </summary>
        public Key16? KindPositionGradingPoint
        {
            get 
            {
                if (this.kind == GradingPointDependendyKind.Position)
                    return this.gradingPointKey1;
                return null;
            }
            set
            {
                if (this.kind == GradingPointDependendyKind.Position && value != null && this.gradingPointKey1.Key != value.Value.Key)
                {
                    this.AddTransactionTask(this.gradingPointKey1, value, GradingPointDependencyRefProperties.KindPositionGradingPoint);

                    this.gradingPointKey1 = value.Value;
                    this.modifyParent?.SetModified();
                    this.FireChangedEvent(GradingPointDependencyRefProperties.KindPositionGradingPoint);
                }
            }
        }

        #endregion Data properties

        #region Copy

        /// <summary>
        /// The target must be a GradingPointDependencyRef, or the cast throws. Kind is copied first
        /// so the target's kind-gated key setters accept the keys that follow. For example, if the
        /// source is Axis and the target is Mirror, setting Kind first lets KindAxisGradingPoint1
        /// take the key; otherwise that write would be ignored. The change goes through the
        /// target's setters, so the target records tasks and raises events.
        /// </summary>
        public void CopyTo(IGradingPointDependencyRef target)
        {
            GradingPointDependencyRef tg = (GradingPointDependencyRef)target;
            tg.Kind = this.kind;
            tg.Orientation = this.orientation;

            // Only the slots meaningful for the source kind are copied. For Position the target's
            // second slot keeps its previous value.
            switch (this.kind)
            {
                case GradingPointDependendyKind.Mirror:
                    tg.KindMirrorGradingPointMirrored = this.gradingPointKey1;
                    tg.KindMirrorGradingPointAxis = this.gradingPointKey2;
                    break;
                case GradingPointDependendyKind.Axis:
                    tg.KindAxisGradingPoint1 = this.gradingPointKey1;
                    tg.KindAxisGradingPoint2 = this.gradingPointKey2;
                    break;
                case GradingPointDependendyKind.Position:
                    tg.KindPositionGradingPoint = this.gradingPointKey1;
                    break;
            }
        }

        #endregion

        #region Events / Events invokation

        private void FireChangedEvent(GradingPointDependencyRefProperties property)
        {
            this.changedEvent.FireEvent(this, new EventArgs<GradingPointDependencyRefProperties>(property));
        }

        #endregion Events / Events invokation

        #region Transaction / Live-Recorder

        /// <summary>
        /// Tasks are recorded only when the object has a parent and the transaction manager has an
        /// instance; whether a transaction is open is left to the manager.
        /// </summary>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            if (this.modifyParent != null)
            {
                TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
            }
        }

        /// <summary>
        /// Applies the old value for Undo and the new value for any other process type, through the
        /// public setters. The setters record a task again, mark the parent modified and raise
        /// Changed. The same kind gates apply during replay, so a key task only takes effect if the
        /// kind at that moment matches.
        /// </summary>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // If the task's property belongs to another enum type, the cast yields null and the
            // task is ignored.
            GradingPointDependencyRefProperties? pro = dataTaskRef.Property as GradingPointDependencyRefProperties?;
            if (pro != null)
            {
                switch (pro.Value)
                {
                    case GradingPointDependencyRefProperties.Kind:
                        // Kind can only be changed from inside the class, so undoing a kind change
                        // works only here.
                        this.Kind = (processType == ProcessType.Undo) ? ((IDataTaskRef<GradingPointDependendyKind>)dataTaskRef).OldValue : ((IDataTaskRef<GradingPointDependendyKind>)dataTaskRef).NewValue;
                        break;
                    case GradingPointDependencyRefProperties.Orientation:
                        this.Orientation = (processType == ProcessType.Undo) ? ((IDataTaskRef<GradingPointDependencyOrientation>)dataTaskRef).OldValue : ((IDataTaskRef<GradingPointDependencyOrientation>)dataTaskRef).NewValue;
                        break;
                    case GradingPointDependencyRefProperties.KindMirrorGradingPointMirrored:
                        this.KindMirrorGradingPointMirrored = (processType == ProcessType.Undo) ? ((IDataTaskRef<Key16?>)dataTaskRef).OldValue : ((IDataTaskRef<Key16?>)dataTaskRef).NewValue;
                        break;
                    case GradingPointDependencyRefProperties.KindMirrorGradingPointAxis:
                        this.KindMirrorGradingPointAxis = (processType == ProcessType.Undo) ? ((IDataTaskRef<Key16?>)dataTaskRef).OldValue : ((IDataTaskRef<Key16?>)dataTaskRef).NewValue;
                        break;
                    case GradingPointDependencyRefProperties.KindAxisGradingPoint1:
                        this.KindAxisGradingPoint1 = (processType == ProcessType.Undo) ? ((IDataTaskRef<Key16?>)dataTaskRef).OldValue : ((IDataTaskRef<Key16?>)dataTaskRef).NewValue;
                        break;
                    case GradingPointDependencyRefProperties.KindAxisGradingPoint2:
                        this.KindAxisGradingPoint2 = (processType == ProcessType.Undo) ? ((IDataTaskRef<Key16?>)dataTaskRef).OldValue : ((IDataTaskRef<Key16?>)dataTaskRef).NewValue;
                        break;
                    case GradingPointDependencyRefProperties.KindPositionGradingPoint:
                        this.KindPositionGradingPoint = (processType == ProcessType.Undo) ? ((IDataTaskRef<Key16?>)dataTaskRef).OldValue : ((IDataTaskRef<Key16?>)dataTaskRef).NewValue;
                        break;
                    default:
                        // A value of this enum that has no case here throws.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        #endregion

        #region I/O

        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema gives the version to write. A value of -1 skips this object and returns
            // null; any version other than -1 or 1 throws.
            switch (schema[StorageDataIdentifier.dataset175]) 
            {
                case -1:
                    return null;
                case 1:
                    // Both slots are written for every kind, so a Position dependency still saves
                    // its unused second slot.
                    targetNode.SetAttributeValue("t0", this.Kind);
                    targetNode.SetAttributeValue("t1", this.Orientation);
                    targetNode.SetAttributeValue("t2", gradingPointKey1.Key);
                    targetNode.SetAttributeValue("t3", gradingPointKey2.Key);
                    targetNode.SetAttributeValue("v", 1);
                                        // This is always true.  No point using a conditional.
                    if (targetNode.HasAttributes || targetNode.HasElements) 
                    {
                        targetNode.SetAttributeValue("v", 1);
                    }
                    
                    break;
                default:
                    throw new VersionNotFoundException(this.GetType().FullName + ": " + schema[StorageDataIdentifier.dataset175]);
            }
            // After version 1 the attributes are set, so targetNode is returned; null is returned
            // only if the element ends up with no attributes.
            return targetNode.HasAttributes ? targetNode : null;
        }
        public bool Load(YElement node)
        {
            // A missing version (-1) is reported and fails the load. An unknown version is
            // reported but still returns true, leaving this object unchanged.
            switch (node.VersionAttribute())
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                case 1:
                    // Attributes are read in the order the iterator gives them; an attribute that
                    // fails to parse is reported, and the loop goes on to the next one.
                    for (var iterator = node.AttribIteratorXmlKindFirst(); iterator != XmlKind.__END; iterator = node.AttribIteratorXmlKindNext())
                    {
                        switch (iterator)
                        {
                            case XmlKind.Version:
																												continue;
                            case XmlKind.kindAttribute:
                                GradingPointDependendyKind kind;
                                // Kind goes through its setter, so loading can mark the parent
                                // modified, raise Changed and, if the object has a parent, record
                                // a task.
                                if (node.AttribIteratorValue(out string stringkind) && Enum.TryParse<GradingPointDependendyKind>(stringkind, out kind))
                                    this.Kind = kind;
                                else
                                    FileReportWriter.AddError(node.Name.LocalName, iterator, FileReport.ErrorType.InvalidValue);
                                break; 
                            
                            case XmlKind.orientationAttribute:
                                GradingPointDependencyOrientation orientation;
                                if (node.AttribIteratorValue(out string stringorientation) && Enum.TryParse<GradingPointDependencyOrientation>(stringorientation, out orientation))
                                    this.Orientation = orientation;
                                else
                                    FileReportWriter.AddError(node.Name.LocalName, iterator, FileReport.ErrorType.InvalidValue);
                                break; 
                            case XmlKind.gradingpointAttribute:
                                // The key is read straight into the field, with no kind gate,
                                // task, modified flag or event. This means the attribute order
                                // relative to kind does not matter. As an out argument, the field
                                // is assigned by the call even when the call returns false.
                                if (node.AttribIteratorValue(out gradingPointKey1))
                                {
                                }
                                else
                                    FileReportWriter.AddError(node.Name.LocalName, iterator, FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.axisAttribute:
                                // Same as the first slot: the second slot is read directly into
                                // its field, with no kind check or event.
                                if (node.AttribIteratorValue(out gradingPointKey2))
                                {
                                }
                                else
                                    FileReportWriter.AddError(node.Name.LocalName, iterator, FileReport.ErrorType.InvalidValue);
                                break;
                            default:
                                // Unknown attributes are only warned about and skipped; they do
                                // not fail the load.
                                FileReportWriter.AddWarning(node.Name.LocalName, iterator, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    break;
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }
            return true;
        }

        #endregion

		  }
   #endregion
}
