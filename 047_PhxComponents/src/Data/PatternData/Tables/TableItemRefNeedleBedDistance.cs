/*
 * Holds one row of a needle-bed distance table: a colour, description, read-only flag, sort index
 * and three 16-bit distances, with the parent table reached through modifyParent. A setter does
 * nothing when the value is unchanged. Otherwise it records the old and new value as a transaction
 * task, stores the value, marks the parent modified in most cases and raises TableItemChanged.
 * Process replays such a task by assigning the old value for undo and the new one otherwise.
 * CopyTo and the clone methods move values through those same setters, while Save writes
 * non-default fields as short attributes plus a base child element and Load reads them back
 * straight into the fields.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Xml.Linq;
using System.Xml.Serialization;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables.TableExtensions;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables;

internal class TableItemRefNeedleBedDistance : TableItemRefBase, ITableItemRefNeedleBedDistance {
    /// <summary>
    /// Unlike the other fields, the sort index is not marked modified on change and is not copied
    /// by CopyTo, and its property carries XmlIgnore, yet Save and Load still write and read it as
    /// attribute t6.
    /// </summary>
    private ushort sortIndex;
    private bool isReadOnly;
    private ushort distanceComplete;
    private ushort distanceFront;
    private ushort distanceRear;


    /// <summary>
    /// Backs the TableItemChanged event: handlers are added and removed here and invoked by the
    /// private FireTableItemChangedEvent with this row as sender and the changed property as
    /// argument.
    /// </summary>
    private readonly WeakEvent tableItemChangedEvent = new WeakEvent();

    /// <summary>
    /// A new row starts with DataColor.Random; Load replaces it with DataColor.Empty before reading
    /// attributes, so a loaded row without t0 ends up empty rather than keeping the starting
    /// colour.
    /// </summary>
    private DataColor itemColor = DataColor.Random;
    private string description = String.Empty;

    /// <summary>
    /// modifyParent may be null, as PhxCloneIntern passes; the setters then skip SetModified
    /// through the null-conditional call and both Table properties return null.
    /// </summary>
    public TableItemRefNeedleBedDistance(TableRefNeedleBedDistance modifyParent)
        : base(modifyParent) {
    }

    /// <summary>
    /// Builds a detached copy: the new row has no parent and receives this row's base data
    /// including its key (withKey is true) plus the fields that CopyTo covers.
    /// </summary>
    public override ITableItemRefBase PhxCloneIntern() {
        TableItemRefNeedleBedDistance clone = new TableItemRefNeedleBedDistance(null);
        CopyTo(clone, true);
        return clone;
    }

    /// <summary>
    /// The cast cannot fail because PhxCloneIntern always creates this class.
    /// </summary>
    public ITableItemRefNeedleBedDistance PhxClone() {
        return (ITableItemRefNeedleBedDistance)this.PhxCloneIntern();
    }

    #region Events
    public event EventHandler<EventArgs<TableItemRefNeedleBedDistanceProperties>> TableItemChanged {
        add { this.tableItemChangedEvent.Add(value); }
        remove { this.tableItemChangedEvent.Remove(value); }
    }
    #endregion Events

    public override TableKind Kind {
        get { return TableKind.NeedleBedDistance; }
    }

    /// <summary>
    /// This explicit interface property and the internal one below cast the same parent; a null
    /// parent yields null, and a parent of another type throws InvalidCastException.
    /// </summary>
    ITableRefNeedleBedDistance ITableItemRefNeedleBedDistance.Table {
        get { return (TableRefNeedleBedDistance)this.modifyParent; }
    }

    internal TableRefNeedleBedDistance Table {
        get { return (TableRefNeedleBedDistance)this.modifyParent; }
    }

    public DataColor ItemColor {
        get { return this.itemColor; }
        set {
            // Pattern shared by the setters below: an equal value produces no task, modification
            // or event. The task is recorded before the field changes so it captures the previous
            // value, e.g. changing from colour A to B records old A and new B, stores B, then
            // fires ItemColor.
            if(this.itemColor != value) {
                this.AddTransactionTask(
                    this.itemColor, value,
                    TableItemRefNeedleBedDistanceProperties.ItemColor
                );

                this.itemColor = value;
                this.modifyParent?.SetModified();
                this.FireTableItemChangedEvent(TableItemRefNeedleBedDistanceProperties.ItemColor);
            }
        }
    }

    [XmlIgnore]
    public UInt16 SortIndex {
        get { return this.sortIndex; }
        set {
            // Sort index changes record a task and fire an event but, unlike the other setters, do
            // not call SetModified on the parent.
            if(this.sortIndex != value) {
                this.AddTransactionTask(
                    this.sortIndex, value,
                    TableItemRefNeedleBedDistanceProperties.SortIndex
                );

                this.sortIndex = value;
                this.FireTableItemChangedEvent(TableItemRefNeedleBedDistanceProperties.SortIndex);
            }
        }
    }

    public string Description {
        get { return this.description; }
        set {
            if(this.description != value) {
                this.AddTransactionTask(
                    this.description, value,
                    TableItemRefNeedleBedDistanceProperties.Description
                );

                this.description = value;
                this.modifyParent?.SetModified();
                this.FireTableItemChangedEvent(TableItemRefNeedleBedDistanceProperties.Description);
            }
        }
    }

    public bool IsReadOnly {
        get { return this.isReadOnly; }
        set {
            if(this.isReadOnly != value) {
                this.AddTransactionTask(
                    this.isReadOnly, value,
                    TableItemRefNeedleBedDistanceProperties.IsReadOnly
                );

                this.isReadOnly = value;
                this.modifyParent?.SetModified();
                this.FireTableItemChangedEvent(TableItemRefNeedleBedDistanceProperties.IsReadOnly);
            }
        }
    }

    public UInt16 DistanceComplete {
        get { return this.distanceComplete; }
        set {
            if(this.distanceComplete != value) {
                this.AddTransactionTask(
                    this.distanceComplete, value,
                    TableItemRefNeedleBedDistanceProperties.DistanceComplete
                );

                this.distanceComplete = value;
                this.modifyParent?.SetModified();
                this.FireTableItemChangedEvent(TableItemRefNeedleBedDistanceProperties.DistanceComplete);
            }
        }
    }

    public UInt16 DistanceFront {
        get { return this.distanceFront; }
        set {
            if(this.distanceFront != value) {
                this.AddTransactionTask(
                    this.distanceFront, value,
                    TableItemRefNeedleBedDistanceProperties.DistanceFront
                );

                this.distanceFront = value;
                this.modifyParent?.SetModified();
                this.FireTableItemChangedEvent(TableItemRefNeedleBedDistanceProperties.DistanceFront);
            }
        }
    }

    public UInt16 DistanceRear {
        get { return this.distanceRear; }
        set {
            if(this.distanceRear != value) {
                this.AddTransactionTask(
                    this.distanceRear, value,
                    TableItemRefNeedleBedDistanceProperties.DistanceRear
                );

                this.distanceRear = value;
                this.modifyParent?.SetModified();
                this.FireTableItemChangedEvent(TableItemRefNeedleBedDistanceProperties.DistanceRear);
            }
        }
    }

    /// <summary>
    /// Throws InvalidCastException when item is not this class.
    /// </summary>
    public override void CopyTo(ITableItemRefBase item, bool withKey) {
        this.CopyTo((TableItemRefNeedleBedDistance)item, withKey);
    }

    /// <summary>
    /// Values are assigned through the target's setters, so each field that differs records a task
    /// and fires an event on the target; the sort index is not copied and keeps the target's value.
    /// withKey is passed on to the base copy.
    /// </summary>
    public void CopyTo(TableItemRefNeedleBedDistance target, bool withKey = false) {
        base.CopyTo(target, withKey);

        target.ItemColor           = this.itemColor;
        target.Description         = this.description;
        target.IsReadOnly          = this.isReadOnly;
        target.DistanceComplete    = this.distanceComplete;
        target.DistanceFront       = this.distanceFront;
        target.DistanceRear        = this.distanceRear;
    }

    /// <summary>
    /// Two rows count as equal when their descriptions match under CompareDescriptions and
    /// DistanceComplete is the same; colour, front and rear distances, read-only flag and sort
    /// index are not compared. Any item of another type gives false.
    /// </summary>
    public override bool IsEqual(ITableItemRefBase other) {
        ITableItemRefNeedleBedDistance otherer = other as ITableItemRefNeedleBedDistance;
        if(otherer == null) {
            return false;
        }

        return otherer.Description.CompareDescriptions(this.Description) &&
            otherer.DistanceComplete == this.distanceComplete;
    }

    #region Events
    /// <summary>
    /// Maps a base-class property to this class's enum by name, so every base property raised here
    /// needs a member of the same name in TableItemRefNeedleBedDistanceProperties, or Enum.Parse
    /// throws ArgumentException.
    /// </summary>
    protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property) {
        this.FireTableItemChangedEvent((TableItemRefNeedleBedDistanceProperties)Enum.Parse(typeof(TableItemRefNeedleBedDistanceProperties), property.ToString()));
    }

    private void FireTableItemChangedEvent(TableItemRefNeedleBedDistanceProperties property) {
        this.tableItemChangedEvent.FireEvent(
            this,
            new EventArgs<TableItemRefNeedleBedDistanceProperties>(property)
        );
    }
    #endregion Events

    #region Save'n'Load
    /// <summary>
    /// Base properties are handled by base.Process first, and this switch only acts on this class's
    /// enum. Undo assigns OldValue, any other process type assigns NewValue, both through the
    /// public setters. The type argument of each cast must match the property's type or the cast
    /// throws.
    /// </summary>
    public override void Process(IDataTaskRef dataTaskRef, ProcessType processType) {
        base.Process(dataTaskRef, processType);

        Enum enumm = dataTaskRef.Property;

        if(enumm is TableItemRefNeedleBedDistanceProperties) {
            switch((TableItemRefNeedleBedDistanceProperties)enumm) {
                case TableItemRefNeedleBedDistanceProperties.ItemColor:
                    this.ItemColor = processType == ProcessType.Undo ? ((IDataTaskRef<DataColor>)dataTaskRef).OldValue : ((IDataTaskRef<DataColor>)dataTaskRef).NewValue;
                    return;
                case TableItemRefNeedleBedDistanceProperties.SortIndex:
                    this.SortIndex = processType == ProcessType.Undo ? ((IDataTaskRef<UInt16>)dataTaskRef).OldValue : ((IDataTaskRef<UInt16>)dataTaskRef).NewValue;
                    return;
                case TableItemRefNeedleBedDistanceProperties.Description:
                    this.Description = processType == ProcessType.Undo ? ((IDataTaskRef<String>)dataTaskRef).OldValue : ((IDataTaskRef<String>)dataTaskRef).NewValue;
                    return;
                case TableItemRefNeedleBedDistanceProperties.IsReadOnly:
                    this.IsReadOnly = processType == ProcessType.Undo ? ((IDataTaskRef<Boolean>)dataTaskRef).OldValue : ((IDataTaskRef<Boolean>)dataTaskRef).NewValue;
                    return;
                case TableItemRefNeedleBedDistanceProperties.DistanceComplete:
                    this.DistanceComplete = processType == ProcessType.Undo ? ((IDataTaskRef<UInt16>)dataTaskRef).OldValue : ((IDataTaskRef<UInt16>)dataTaskRef).NewValue;
                    return;
                case TableItemRefNeedleBedDistanceProperties.DistanceFront:
                    this.DistanceFront = processType == ProcessType.Undo ? ((IDataTaskRef<UInt16>)dataTaskRef).OldValue : ((IDataTaskRef<UInt16>)dataTaskRef).NewValue;
                    return;
                case TableItemRefNeedleBedDistanceProperties.DistanceRear:
                    this.DistanceRear = processType == ProcessType.Undo ? ((IDataTaskRef<UInt16>)dataTaskRef).OldValue : ((IDataTaskRef<UInt16>)dataTaskRef).NewValue;
                    return;
                // A member of this class's enum with no case here throws.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// The schema's dataset361 entry selects the format: 1 writes the row, -1 writes nothing and
    /// returns null, and any other value throws VersionNotFoundException.
    /// </summary>
    public override YElement Save(IStorageSchema schema, YElement targetNode) {
        switch(schema[StorageDataIdentifier.dataset361]) {
            case 1:
                // Attributes are written only when they differ from their defaults: empty colour,
                // empty text, zero or false. Load starts the colour from empty and leaves other
                // absent attributes at their current values, which gives the same result for a
                // new row.
                if(this.itemColor  != DataColor.Empty) {
                    targetNode.SetAttributeValue("t0", itemColor.ToHex());
                }
                if(!String.IsNullOrEmpty(this.description)) {
                    targetNode.SetAttributeValue("t1", description);
                }
                if(this.distanceComplete  != 0) {
                    // Distances and the sort index are written as int values.
                    targetNode.SetAttributeValue("t2", (int)distanceComplete);
                }
                if(this.distanceFront  != 0) {
                    targetNode.SetAttributeValue("t3", (int)distanceFront);
                }
                if(this.distanceRear  != 0) {
                    targetNode.SetAttributeValue("t4", (int)distanceRear);
                }
                if(this.isReadOnly  != false) {
                    targetNode.SetAttributeValue("t5", isReadOnly);
                }
                if(this.sortIndex  != 0) {
                    targetNode.SetAttributeValue("t6", (int)sortIndex);
                }
                // The base data goes into a child element named pb, which Load later hands back to
                // base.Load.
                targetNode.Add(
                    base.Save(
                        schema,
                        new YElement("pb")
                    )
                );
                // The version attribute v is added whenever the node has any attribute or child,
                // so such a node always passes the final check.
                if(targetNode.HasAttributes || targetNode.HasElements) {
                    targetNode.SetAttributeValue("v", 1);
                }

                break;
            case -1:
                return null;
            default:
                throw new VersionNotFoundException(GetType().FullName + ": " + schema[StorageDataIdentifier.dataset361].ToString());
        }
        // A node with no attributes at this point is discarded and null is returned instead.
        return targetNode.HasAttributes? targetNode : null;
    }

    public override Boolean Load(YElement node) {
        // The v attribute picks the layout. -1 means the node is not a valid item node and loading
        // fails, while an unknown version is reported and true is returned without any field being
        // read.
        switch(node.VersionAttribute()) {
            case 1:
                XmlKind attributeType;
                String value;
                this.itemColor = DataColor.Empty;
                // Attributes are read straight into the fields, bypassing the setters, so loading
                // creates no transaction tasks, calls no SetModified and raises no
                // TableItemChanged events.
                for(attributeType = node.AttribIteratorXmlKindFirst(); attributeType != XmlKind.None; attributeType = node.AttribIteratorXmlKindNext()) {
                    switch(attributeType) {
                        // v was already consumed by VersionAttribute.
                        case XmlKind.V:
                            continue;
                        case XmlKind.T0:
                            if(node.AttribIteratorValue(out value)) {
                                try {
                                    // A colour that cannot be parsed is reported as an error and
                                    // loading goes on. The colour then stays empty.
                                    this.itemColor = new DataColor(value);
                                }
                                catch(Exception) {
                                    FileReportWriter.AddError(node.Name.LocalName, attributeType, FileReport.ErrorType.InvalidValue, false);
                                }
                            }
                            else {
                                FileReportWriter.AddError(node.Name.LocalName, attributeType, FileReport.ErrorType.InvalidValue, false);
                            }
                            continue;
                        case XmlKind.T1:
                            // A value that cannot be read is reported as a warning and loading
                            // continues with the next attribute.
                            if(!node.AttribIteratorValue(out this.description)) {
                                FileReportWriter.AddWarning(node.Name.LocalName, attributeType, FileReport.WarningType.ValueIgnored);
                            }
                            continue;
                        case XmlKind.T2:
                            if(!node.AttribIteratorValue(out this.distanceComplete)) {
                                FileReportWriter.AddWarning(node.Name.LocalName, attributeType, FileReport.WarningType.ValueIgnored);
                            }
                            continue;
                        case XmlKind.T3:
                            if(!node.AttribIteratorValue(out this.distanceFront)) {
                                FileReportWriter.AddWarning(node.Name.LocalName, attributeType, FileReport.WarningType.ValueIgnored);
                            }
                            continue;
                        case XmlKind.T4:
                            if(!node.AttribIteratorValue(out this.distanceRear)) {
                                FileReportWriter.AddWarning(node.Name.LocalName, attributeType, FileReport.WarningType.ValueIgnored);
                            }
                            continue;
                        case XmlKind.T5:
                            if(!node.AttribIteratorValue(out this.isReadOnly)) {
                                FileReportWriter.AddWarning(node.Name.LocalName, attributeType, FileReport.WarningType.ValueIgnored);
                            }
                            continue;
                        case XmlKind.T6:
                            if(!node.AttribIteratorValue(out this.sortIndex)) {
                                FileReportWriter.AddWarning(node.Name.LocalName, attributeType, FileReport.WarningType.ValueIgnored);
                            }
                            continue;
                        // Attribute kinds this row does not know are reported as ignored.
                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, attributeType, FileReport.WarningType.ValueIgnored);
                            continue;
                    }
                }
                XmlKind elementType;
                YElement eleNode;
                // Child elements are walked after all attributes; only pb is expected.
                elementType = node.ElementIteratorXmlKindFirst(out eleNode);
                while(elementType != XmlKind.None) {
                    switch(elementType) {
                        case XmlKind.Pb:
                            // A failed base load stops at once with false, though attributes
                            // already read stay in the fields.
                            if(!base.Load(eleNode)) {
                                return false;
                            }
                            break;
                        default:
                            // Other children are reported by their element name and skipped.
                            FileReportWriter.AddWarning(node.Name.LocalName, eleNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                    elementType = node.ElementIteratorXmlKindNext(eleNode);
                }
                break;
            case -1:
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            default:
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                break;
        }
        return true;
    }
    #endregion Save'n'Load
}
