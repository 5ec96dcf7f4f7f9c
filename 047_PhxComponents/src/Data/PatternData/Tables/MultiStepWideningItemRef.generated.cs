/*
 * Holds one widening step entry of a multi-step widening table (distance, overlap widening, index,
 * stepping row index and side), records property changes for undo and redo, and saves and loads
 * the entry as XML attributes. Every setter follows the same order: skip an equal value, record an
 * old/new transaction task, store the value, mark the parent modified, then raise Changed. The
 * parent is an IModifyEnqueue given at construction and swapped by Relocate; while it is null,
 * changes are neither recorded nor reported to a parent. Process replays recorded tasks through
 * the same setters, and Load fills the fields directly from a version 1 node.
 */
using JetBrains.Annotations;
using Phx.Components.Infrastructure;
using System;
using System.Diagnostics;
using System.Xml.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using System.Linq;
using System.Data;
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// The debugger shows an entry as row.index = distance, e.g. 3.1 = -2 for stepping row 3, index
    /// 1, distance -2.
    /// </summary>
    [DebuggerDisplay("MultiStepWideningItemRef: {steppingRowIndex}.{index} = {distance}")]
    internal class MultiStepWideningItemRef :
        IMultiStepWideningItemRef
    {
        /// <summary>
        /// Owner that is told about modifications. It is null for an item made by
        /// CreateMultiStepWideningItem in MultiStepWideningRef until Relocate sets it.
        /// </summary>
        private IModifyEnqueue modifyParent; // With null reference
        private short distance = 0;
        private UInt16 index = 0;
        private UInt16 steppingRowIndex = 0;
        private MultiStepSide side;

        private readonly WeakEvent changedEvent = new WeakEvent();

        /// <summary>
        /// Starts at One rather than the enum's zero value, and Save treats One as the value to
        /// leave out.
        /// </summary>
        private ShapeOverlapWidthWidening shapeOverlapWidthWidening = Shape.ShapeOverlapWidthWidening.One;


        public MultiStepWideningItemRef(IModifyEnqueue modifyParent)
        {
            this.modifyParent = modifyParent;
        }


        // This method copies this instances to the target
        public void CopyTo(IMultiStepWideningItemRef target)
        {
            // If the target is a MultiStepWideningItemRef, values go through its setters. Each
            // differing value then raises the target's Changed event, and records a task if the
            // target has a parent. Equal values cause nothing.
            target.Distance = distance;
            target.ShapeOverlapWidthWidening = this.shapeOverlapWidthWidening;
            target.Index = index;
            target.SteppingRowIndex = steppingRowIndex;
            target.Side = this.side;
        }

        // This method checks if this instance contains (is equal to) the other
        public bool IsEqual(IMultiStepWideningItemRef other)
        {
            // Compares only the five stored values; parent and subscribers play no part, so items
            // under different parents can still be equal.
            return distance == other.Distance
                && shapeOverlapWidthWidening == other.ShapeOverlapWidthWidening 
                && index == other.Index 
                && steppingRowIndex == other.SteppingRowIndex
                && side == other.Side;
        }

        // This method gets called, when being moved into another
        internal void Relocate(IModifyEnqueue newParent)
        {
            // Only the owner changes here: no task, event or modification mark, so moving an item
            // does not count as a change to the item.
            this.modifyParent = newParent;
        }

        public event EventHandler<EventArgs<MultiStepWideningItemRefProperties>> Changed
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        public short Distance { 
            get => distance; 
            set 
            {
                if (distance != value)
                {
                    // The task is recorded before the field changes so it carries the old value,
                    // e.g. changing 0 to 5 records (0, 5) for Process to restore on undo.
                    AddTransactionTask(distance, value, MultiStepWideningItemRefProperties.Distance);
                    distance = value;
                    // Null-conditional because a parentless item has no owner to mark.
                    modifyParent?.SetModified();
                    FireChangedEvent(MultiStepWideningItemRefProperties.Distance);
                }
            }
        }
        public ShapeOverlapWidthWidening ShapeOverlapWidthWidening { 
            get => shapeOverlapWidthWidening; 
            set 
            {
                if (shapeOverlapWidthWidening != value)
                {
                    AddTransactionTask(shapeOverlapWidthWidening, value, MultiStepWideningItemRefProperties.ShapeOverlapWidthWidening);
                    shapeOverlapWidthWidening = value;
                    modifyParent?.SetModified();
                    FireChangedEvent(MultiStepWideningItemRefProperties.ShapeOverlapWidthWidening);
                }
            }
        }
        public MultiStepSide Side { 
            get => side; 
            set 
            {
                if (side != value)
                {
                    AddTransactionTask(side, value, MultiStepWideningItemRefProperties.Side);
                    side = value;
                    modifyParent?.SetModified();
                    FireChangedEvent(MultiStepWideningItemRefProperties.Side);
                }
            }
        }
        public UInt16 Index { 
            get => index; 
            set 
            {
                if (index != value)
                {
                    AddTransactionTask(index, value, MultiStepWideningItemRefProperties.Index);
                    index = value;
                    modifyParent?.SetModified();
                    FireChangedEvent(MultiStepWideningItemRefProperties.Index);
                }
            }
        }
        public UInt16 SteppingRowIndex { 
            get => steppingRowIndex; 
            set 
            {
                if (steppingRowIndex != value)
                {
                    AddTransactionTask(steppingRowIndex, value, MultiStepWideningItemRefProperties.SteppingRowIndex);
                    steppingRowIndex = value;
                    modifyParent?.SetModified();
                    FireChangedEvent(MultiStepWideningItemRefProperties.SteppingRowIndex);
                }
            }
        }

        private void FireChangedEvent(MultiStepWideningItemRefProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<MultiStepWideningItemRefProperties>(property));
        }
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // With no parent nothing is recorded, so values set on a fresh item before it is added
            // are not undone one by one; undoing the Added task removes the item as a whole.
            if (modifyParent != null)
            {
                TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
            }
        }

        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Tasks keyed by other property enums are ignored; a member of this enum that the
            // switch does not handle throws.
            if (!(dataTaskRef.Property is MultiStepWideningItemRefProperties)) return;

            switch ((Enum)dataTaskRef.Property)
            {
                case MultiStepWideningItemRefProperties.Distance:
                    // Undo applies OldValue and redo applies NewValue through the setter, so the
                    // restored value again raises Changed and marks the parent. The cast expects a
                    // task recorded with short values, as the Distance setter records.
                    this.Distance = processType == ProcessType.Undo ? ((IDataTaskRef<short>)dataTaskRef).OldValue : ((IDataTaskRef<short>)dataTaskRef).NewValue;
                    break;
                case MultiStepWideningItemRefProperties.ShapeOverlapWidthWidening:
                    this.ShapeOverlapWidthWidening = processType == ProcessType.Undo ? ((IDataTaskRef<ShapeOverlapWidthWidening>)dataTaskRef).OldValue : ((IDataTaskRef<ShapeOverlapWidthWidening>)dataTaskRef).NewValue;
                    break;
                case MultiStepWideningItemRefProperties.Index:
                    this.Index = processType == ProcessType.Undo ? ((IDataTaskRef<UInt16>)dataTaskRef).OldValue : ((IDataTaskRef<UInt16>)dataTaskRef).NewValue;
                    break;
                case MultiStepWideningItemRefProperties.SteppingRowIndex:
                    this.SteppingRowIndex = processType == ProcessType.Undo ? ((IDataTaskRef<UInt16>)dataTaskRef).OldValue : ((IDataTaskRef<UInt16>)dataTaskRef).NewValue;
                    break;
                case MultiStepWideningItemRefProperties.Side:
                    this.Side = processType == ProcessType.Undo ? ((IDataTaskRef<MultiStepSide>)dataTaskRef).OldValue : ((IDataTaskRef<MultiStepSide>)dataTaskRef).NewValue;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The storage schema decides which format version to write; -1 means this dataset is
            // not stored and nothing is written.
            var version = schema[StorageDataIdentifier.dataset174];
            if (version == -1) return null;

            switch (version)
            {
                case 1:
                    // Values equal to their defaults are left out, so an all-default entry writes
                    // no attributes and Save returns null. (The attribute names are chosen after
                    // MultiStepNarrowingItemRef's: s0 distance, s3 overlap, s4 index, s5 side, s6
                    // stepping row; no file gives this version's names.)
                    if (distance != default) targetNode.SetAttributeValue(XmlKind.s0, (int)distance);
                    // Compared against One, the field's initial value, so a freshly created entry
                    // writes no s3.
                    if (shapeOverlapWidthWidening != Shape.ShapeOverlapWidthWidening.One) targetNode.SetAttributeValue(XmlKind.s3, this.shapeOverlapWidthWidening);
                    if (index != default) targetNode.SetAttributeValue(XmlKind.s4, (int)index);
                    if (side != default(MultiStepSide)) targetNode.SetAttributeValue(XmlKind.s5, side);
                    if (steppingRowIndex != default) targetNode.SetAttributeValue(XmlKind.s6, (int)steppingRowIndex);
                    // The version attribute is added only after some value was written, so an
                    // all-default entry stays empty.
                    if (targetNode.HasAttributes) targetNode.SetAttributeValue("v", version);
                    break;
                default:
                    // Any schema version other than 1 throws instead of being reported, unlike
                    // Load, which reports unsupported versions.
                    throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }

            return targetNode.HasAttributes ? targetNode : null;
        }

        public bool Load(YElement node)
        {
            // Only version 1 is read; any other version is reported as unsupported and Load
            // returns false.
            var version = node.VersionAttribute();

            switch (version)
            {
                case 1:
                    // Walks the node's attributes one by one. Attributes that are absent leave
                    // their fields unchanged, and for a new item those are the defaults Save
                    // omits, so omitted values round-trip.
                    for (var xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.NotSet; xmlKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.Version: break;
                            case XmlKind.s0:
                                // Reads straight into the field without the setter, so loading
                                // records no task, marks nothing modified and raises no Changed
                                // event. A bad value is reported, the loop goes on, and Load still
                                // returns true.
                                if (!node.AttribIteratorValue(out distance)) { FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue); }
                                break;
                            case XmlKind.s3  :
                                var
                                    stringShapeOverlapWidthWidening = string.Empty;
                                // Enum.TryParse writes the enum's default value into the field
                                // when parsing fails, so after a bad s3 the field no longer holds
                                // its previous value.
                                if (!node.AttribIteratorValue(out stringShapeOverlapWidthWidening) || !Enum.TryParse(stringShapeOverlapWidthWidening, out shapeOverlapWidthWidening))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.s4:
                                if (!node.AttribIteratorValue(out index)) { FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue); }
                                break;
                            case XmlKind.s5  :
                                var
                                    stringSide = string.Empty;
                                if (!node.AttribIteratorValue(out stringSide) || !Enum.TryParse(stringSide, out side))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.s6:
                                if (!node.AttribIteratorValue(out steppingRowIndex)) { FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue); }
                                break;
                            default:
                                // An unknown attribute only raises a warning and is dropped; it
                                // does not fail the load.
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    break;
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    return false;
            }

            return true;
        }
    }
}
