/*
 * Holds one row of the form-border-colour table: a colour, a direction, three fade-out element
 * references, a jacquard width, front and rear stitch-length keys, a form piece key and an id.
 * Every property setter except Id follows one sequence: skip if unchanged, record an undo task
 * with the old and new values, update usage bookkeeping for element and stitch-length references,
 * store the value, mark the parent modified, and raise TableItemChanged. Process replays those
 * tasks for undo and redo through the same setters. CopyTo and PhxClone also write through the
 * setters, while Load writes fields directly. Save and Load exchange the fields as attributes t0
 * to t9 on one node, with the base-class data nested as a child element.
 */
using System;
using System.Data;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// The owning table is held in the inherited modifyParent, which is null for a detached copy;
    /// every write to it goes through ?. for that reason.
    /// </summary>
    internal class TableItemRefFormBorderColor : TableItemRefBase, ITableItemRefFormBorderColor
    {
        /// <summary>
        /// A newly constructed item starts with DataColor.Random, but LoadVersion1 resets the
        /// colour to DataColor.Empty before reading, so an item read from a file without t0 ends up
        /// Empty, not Random.
        /// </summary>
        private DataColor itemColor = DataColor.Random;
        private DirectionType direction = DirectionType.Left;
        private UnionKeKeyOrId fadeoutKnittingElementKeyOrId;
        private UnionKeKeyOrId fadeoutJacquardKnittingElementKeyOrId;
        private ushort fadeoutJacquardWidth;
        private Key16 stitchLengthKeyFront;
        private Key16 stitchLengthKeyRear;
        private UnionKeyOrId fadeoutPatternElementKeyOrId;
        /// <summary>
        /// Each instance draws a fresh Guid. LoadVersion1 replaces it only when a valid t8
        /// attribute is present, and PhxCloneIntern copies it because it passes withKey = true.
        /// </summary>
        private Guid id = Guid.NewGuid();
        private Key16 formPieceKey;
        
        /// <summary>
        /// The add and remove accessors of TableItemChanged forward to this object, and the private
        /// FireTableItemChangedEvent raises through it.
        /// </summary>
        private readonly WeakEvent tableItemChangedEvent = new WeakEvent("TableItemRefFormBorderColor.TableItemChanged");

    /// <summary>
    /// The parent table is handed to the base class as modifyParent. Passing null, as
    /// PhxCloneIntern does, gives a detached item whose setters skip SetModified and whose Table
    /// properties return null.
    /// </summary>
    public TableItemRefFormBorderColor(TableRefFormBorderColor modifyParent) : base(modifyParent) {}
    

    /// <summary>
    /// Builds a detached copy: the new item has no parent, and CopyTo with withKey true copies the
    /// id as well, so the clone and its source share one Id. Because CopyTo writes through the
    /// setters, their transaction, usage and event calls run on the clone while it is being filled.
    /// </summary>
    public override ITableItemRefBase PhxCloneIntern()
    {
        var tableItem = new TableItemRefFormBorderColor(null);
        CopyTo(tableItem, true);
        return tableItem;
    }

    /// <summary>
    /// The cast always succeeds, since PhxCloneIntern constructs this exact type.
    /// </summary>
    public ITableItemRefFormBorderColor PhxClone()
    {
        return (ITableItemRefFormBorderColor)PhxCloneIntern();
    }

    public event EventHandler<EventArgs<TableItemRefFormBorderColorProperties>> TableItemChanged
    {
        add => tableItemChangedEvent.Add(value);
        remove => tableItemChangedEvent.Remove(value);
    }

    public override TableKind Kind => TableKind.FormBorderColor;

    ITableRefFormBorderColor ITableItemRefFormBorderColor.Table => (TableRefFormBorderColor)modifyParent;

    internal TableRefFormBorderColor Table => (TableRefFormBorderColor)modifyParent;

    /// <summary>
    /// Unlike every other setter, Id records no transaction task and raises no TableItemChanged,
    /// and Process has no Id case, so an id change is not replayed by Process; it still marks the
    /// parent modified.
    /// </summary>
    public Guid Id
    {
        get { return id; }
        set
        {
            if (id != value)
            {
                id = value;
                modifyParent?.SetModified();
            }
        }
    }

        public DataColor ItemColor
        {
            get { return itemColor; }
            set
            {
                if (itemColor != value)
                {
                    // AddTransactionTask must run while the field still holds the old value, since
                    // both old and new are passed to it; Process later picks OldValue for undo and
                    // NewValue otherwise.
                    this.AddTransactionTask(itemColor, value, TableItemRefFormBorderColorProperties.ItemColor);
                    itemColor = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFormBorderColorProperties.ItemColor);
                }
            }
        }
        
        public DirectionType Direction
        {
            get { return direction; }
            set
            {
                if (direction != value)
                {
                    this.AddTransactionTask(direction, value, TableItemRefFormBorderColorProperties.Direction);
                    direction = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFormBorderColorProperties.Direction);
                }
            }
        }
        
        public UnionKeKeyOrId FadeoutKnittingElementKeyOrId
        {
            get { return fadeoutKnittingElementKeyOrId; }
            set
            {
                if (fadeoutKnittingElementKeyOrId != value)
                {
                    this.AddTransactionTask(fadeoutKnittingElementKeyOrId, value, TableItemRefFormBorderColorProperties.FadeoutKnittingElementKeyOrId);
                    // UpdateModuleUsed receives both the outgoing and the incoming reference, so
                    // it has to be called before the field is overwritten.
                    UpdateModuleUsed(fadeoutKnittingElementKeyOrId, value, this);
                    fadeoutKnittingElementKeyOrId = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFormBorderColorProperties.FadeoutKnittingElementKeyOrId);
                }
            }
        }
        
        public UnionKeyOrId FadeoutPatternElementKeyOrId
        {
            get { return fadeoutPatternElementKeyOrId; }
            set
            {
                if (fadeoutPatternElementKeyOrId != value)
                {
                    this.AddTransactionTask(fadeoutPatternElementKeyOrId, value, TableItemRefFormBorderColorProperties.FadeoutPatternElementKeyOrId);
                    // The usage update receives only the Key of the old and new values, each cast
                    // back to UnionKeyOrId, not the whole values compared above.
                    UpdatePatternElementUsed((UnionKeyOrId)fadeoutPatternElementKeyOrId.Key, (UnionKeyOrId)value.Key, this);
                    fadeoutPatternElementKeyOrId = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFormBorderColorProperties.FadeoutPatternElementKeyOrId);
                }
            }
        }
        
        public UnionKeKeyOrId FadeoutJacquardKnittingElementKeyOrId
        {
            get { return fadeoutJacquardKnittingElementKeyOrId; }
            set
            {
                if (fadeoutJacquardKnittingElementKeyOrId != value)
                {
                    this.AddTransactionTask(fadeoutJacquardKnittingElementKeyOrId, value, TableItemRefFormBorderColorProperties.FadeoutJacquardKnittingElementKeyOrId);
                    // Same usage update as FadeoutKnittingElementKeyOrId, with this field's own
                    // old value.
                    UpdateModuleUsed(fadeoutJacquardKnittingElementKeyOrId, value, this);
                    fadeoutJacquardKnittingElementKeyOrId = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFormBorderColorProperties.FadeoutJacquardKnittingElementKeyOrId);
                }
            }
        }
        
        public ushort FadeoutJacquardWidth
        {
            get { return fadeoutJacquardWidth; }
            set
            {
                if (fadeoutJacquardWidth != value)
                {
                    // Zero is the initial value and is not written by Save.
                    this.AddTransactionTask(fadeoutJacquardWidth, value, TableItemRefFormBorderColorProperties.FadeoutJacquardWidth);
                    fadeoutJacquardWidth = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFormBorderColorProperties.FadeoutJacquardWidth);
                }
            }
        }
        
        public Key16 StitchLengthKeyFront
        {
            get { return stitchLengthKeyFront; }
            set
            {
                // Key16 values are compared by Key alone, here and in IsEqual, so assigning a
                // value that differs only outside Key changes nothing and fires no event.
                if (stitchLengthKeyFront.Key != value.Key)
                {
                    this.AddTransactionTask(stitchLengthKeyFront, value, TableItemRefFormBorderColorProperties.StitchLengthKeyFront);
                    // The stitch-length reference is passed with TableKind.StitchLength as the
                    // table it refers to.
                    UpdateTableUsed(stitchLengthKeyFront, value, TableKind.StitchLength, this);
                    stitchLengthKeyFront = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFormBorderColorProperties.StitchLengthKeyFront);
                }
            }
        }
        
        public Key16 StitchLengthKeyRear
        {
            get { return stitchLengthKeyRear; }
            set
            {
                if (stitchLengthKeyRear.Key != value.Key)
                {
                    this.AddTransactionTask(stitchLengthKeyRear, value, TableItemRefFormBorderColorProperties.StitchLengthKeyRear);
                    UpdateTableUsed(stitchLengthKeyRear, value, TableKind.StitchLength, this);
                    stitchLengthKeyRear = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFormBorderColorProperties.StitchLengthKeyRear);
                }
            }
        }
        
        public Key16 FormPieceKey
        {
            get { return formPieceKey; }
            set
            {
                // Unlike the stitch-length keys, the form piece key is not passed to any usage
                // update.
                if (formPieceKey.Key != value.Key)
                {
                    this.AddTransactionTask(formPieceKey, value, TableItemRefFormBorderColorProperties.FormPieceKey);
                    formPieceKey = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefFormBorderColorProperties.FormPieceKey);
                }
            }
        }
        /// <summary>
        /// Casts to the concrete type; an item of another table kind throws InvalidCastException
        /// here.
        /// </summary>
        public override void CopyTo(ITableItemRefBase item, bool withKey) { CopyTo((TableItemRefFormBorderColor)item, withKey); }

        /// <summary>
        /// Base data is copied first, then each field through the public setters, so the target's
        /// transaction, usage and event calls run for every field that differs. withKey decides
        /// only whether Id is copied: copying into an existing row with withKey false keeps that
        /// row's own Id while overwriting the other nine values.
        /// </summary>
        public void CopyTo(TableItemRefFormBorderColor target, bool withKey = false)
    {
        base.CopyTo(target, withKey);
        if (withKey) target.Id = id;
        target.ItemColor = itemColor;
        target.Direction = direction;
        target.FadeoutKnittingElementKeyOrId = fadeoutKnittingElementKeyOrId;
        target.FadeoutPatternElementKeyOrId = fadeoutPatternElementKeyOrId;
        target.FadeoutJacquardKnittingElementKeyOrId = fadeoutJacquardKnittingElementKeyOrId;
        target.FadeoutJacquardWidth = fadeoutJacquardWidth;
        target.StitchLengthKeyFront = stitchLengthKeyFront;
        target.StitchLengthKeyRear = stitchLengthKeyRear;
        target.FormPieceKey = formPieceKey;
    }

    /// <summary>
    /// Compares the nine data values but neither Id nor base-class state, so a clone and its source
    /// compare equal, and so do two rows that differ only by id. Key16 fields are compared by Key,
    /// matching their setters. Any object not implementing the interface gives false.
    /// </summary>
    public override bool IsEqual(ITableItemRefBase other)
    {
        if (!(other is ITableItemRefFormBorderColor tableItem)) return false;
        return tableItem.ItemColor == itemColor && 
            tableItem.Direction == Direction && 
            tableItem.FadeoutKnittingElementKeyOrId == fadeoutKnittingElementKeyOrId && 
            tableItem.FadeoutPatternElementKeyOrId == fadeoutPatternElementKeyOrId && 
            tableItem.FadeoutJacquardKnittingElementKeyOrId == fadeoutJacquardKnittingElementKeyOrId && 
            tableItem.FadeoutJacquardWidth == fadeoutJacquardWidth && 
            tableItem.StitchLengthKeyFront.Key == stitchLengthKeyFront.Key && 
            tableItem.StitchLengthKeyRear.Key == stitchLengthKeyRear.Key && 
            tableItem.FormPieceKey.Key == formPieceKey.Key;
    }

    /// <summary>
    /// Bridges base-class notifications into this table's enum by member name. Enum.Parse throws
    /// ArgumentException when the base property name has no same-named member in
    /// TableItemRefFormBorderColorProperties.
    /// </summary>
    protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
    {
        FireTableItemChangedEvent((TableItemRefFormBorderColorProperties)Enum.Parse(typeof(TableItemRefFormBorderColorProperties), property.ToString()));
    }

    private void FireTableItemChangedEvent(TableItemRefFormBorderColorProperties property)
    {
        tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefFormBorderColorProperties>(property));
    }

    /// <summary>
    /// The base class handles its own properties first, and a task whose Property belongs to
    /// another enum is left to it. Undo takes OldValue and any other ProcessType takes NewValue,
    /// each cast to IDataTaskRef of the type the setter recorded, for example
    /// IDataTaskRef&lt;ushort&gt; for FadeoutJacquardWidth; a mismatch throws InvalidCastException.
    /// The value is applied through the setter, so usage updates, SetModified and the change event
    /// run again.
    /// </summary>
    public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        base.Process(dataTaskRef, processType);
        if (!(dataTaskRef.Property is TableItemRefFormBorderColorProperties property)) return;
        switch (property)
        {
            case TableItemRefFormBorderColorProperties.ItemColor:
                ItemColor = processType == ProcessType.Undo ? ((IDataTaskRef<DataColor>)dataTaskRef).OldValue : ((IDataTaskRef<DataColor>)dataTaskRef).NewValue;
                break;
            case TableItemRefFormBorderColorProperties.Direction:
                Direction = processType == ProcessType.Undo ? ((IDataTaskRef<DirectionType>)dataTaskRef).OldValue : ((IDataTaskRef<DirectionType>)dataTaskRef).NewValue;
                break;
            case TableItemRefFormBorderColorProperties.FadeoutKnittingElementKeyOrId:
                FadeoutKnittingElementKeyOrId = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                break;
            case TableItemRefFormBorderColorProperties.FadeoutPatternElementKeyOrId:
                FadeoutPatternElementKeyOrId = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeyOrId>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeyOrId>)dataTaskRef).NewValue;
                break;
            case TableItemRefFormBorderColorProperties.FadeoutJacquardKnittingElementKeyOrId:
                FadeoutJacquardKnittingElementKeyOrId = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                break;
            case TableItemRefFormBorderColorProperties.FadeoutJacquardWidth:
                FadeoutJacquardWidth = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                break;
            case TableItemRefFormBorderColorProperties.StitchLengthKeyFront:
                StitchLengthKeyFront = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                break;
            case TableItemRefFormBorderColorProperties.StitchLengthKeyRear:
                StitchLengthKeyRear = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                break;
            case TableItemRefFormBorderColorProperties.FormPieceKey:
                FormPieceKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                break;
            // Reached only for an enum member with no case above; the setters of this class record
            // only the nine members listed.
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

        /// <summary>
        /// The schema maps dataset334 to the format version to write. Version 1 writes this layout,
        /// -1 means the item is not stored and null is returned, and any other number throws
        /// VersionNotFoundException naming this type.
        /// </summary>
        public override YElement Save(IStorageSchema schema, YElement targetNode)
    {
        switch (schema[StorageDataIdentifier.dataset334])
        {
            case 1:

                // Each attribute is omitted when it holds its default, so Load must give the
                // field that default when the attribute is absent; changing a field
                // initializer changes what old files mean.
                if (itemColor != DataColor.Empty) targetNode.SetAttributeValue("t0", itemColor.ToHex());
                if (direction != DirectionType.Left) targetNode.SetAttributeValue("t1", direction);
                if (!fadeoutKnittingElementKeyOrId.IsEmpty) targetNode.SetAttributeValue("t2", fadeoutKnittingElementKeyOrId);
                if (!fadeoutJacquardKnittingElementKeyOrId.IsEmpty) targetNode.SetAttributeValue("t3", fadeoutJacquardKnittingElementKeyOrId);
                // The ushort width is written as int, and any ushort value up to 65535 fits
                // without loss.
                if (fadeoutJacquardWidth != 0U) targetNode.SetAttributeValue("t4", (int)fadeoutJacquardWidth);
                if (stitchLengthKeyFront.Key != 0U) targetNode.SetAttributeValue("t5", (int)stitchLengthKeyFront.Key);
                if (stitchLengthKeyRear.Key != 0U) targetNode.SetAttributeValue("t6", (int)stitchLengthKeyRear.Key);
                if (!fadeoutPatternElementKeyOrId.IsEmpty) targetNode.SetAttributeValue("t7", fadeoutPatternElementKeyOrId);
                // Because the constructor assigns a new Guid, t8 is written unless Id was set to
                // Guid.Empty.
                if (id != Guid.Empty) targetNode.SetAttributeValue("t8", id);
                if (formPieceKey.Key != 0U) targetNode.SetAttributeValue("t9", (int)formPieceKey.Key);

                // Base-class data goes into a child element named pb; child elements are read back
                // in LoadChildNodes.
                targetNode.Add(base.Save(schema, new YElement("pb")));

                // The version attribute v is added only when something else was written. As a
                // result, the HasAttributes test below returns null only for a node left with
                // neither attributes nor child elements.
                if (targetNode.HasAttributes || targetNode.HasElements) targetNode.SetAttributeValue("v", schema[StorageDataIdentifier.dataset334]);
                break;
            case -1:
                return null;
            default:
                throw new VersionNotFoundException(GetType().FullName + ": " + schema[StorageDataIdentifier.dataset334]);
        }
        return targetNode.HasAttributes ? targetNode : null;
    }

    /// <summary>
    /// A node without a version (-1) is reported as the wrong node and fails the load. An unknown
    /// version is reported as unsupported but still returns true with no fields read. Version 1
    /// reads attributes first, then child nodes, and fails only if the base data fails.
    /// </summary>
    public override bool Load(YElement node)
    {
        switch(node.VersionAttribute())
        {
            case 1:
                LoadVersion1(node);
                if (!LoadChildNodes(node)) return false;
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

    private void LoadVersion1(YElement node)
    {
        XmlKind attributeName;

        // Save omits an empty colour, so a missing colour attribute means DataColor.Empty.
        itemColor = DataColor.Empty;

        // Fields are assigned directly, not through the setters, so loading records no transaction
        // tasks, updates no usage, marks nothing modified and fires no events. Fields other than
        // itemColor are not reset, so an absent attribute leaves the value the object already had,
        // which on a fresh item is the constructor default.
        for (attributeName = node.AttribIteratorXmlKindFirst(); attributeName != XmlKind.NotSet; attributeName = node.AttribIteratorXmlKindNext())
        {
            switch(attributeName)
            {
            // Version2 attributes are skipped silently; every unrecognised kind falls to the
            // default case and draws a warning instead.
            case XmlKind.Version2:
                continue;
            case XmlKind.FormBorderColorT0:
                {
                    if (!node.AttribIteratorValue(out string slValue)) FileReportWriter.AddError(node.Name.LocalName, attributeName, FileReport.ErrorType.InvalidValue, false);
                    else
                    {
                        try
                        {
                            // The DataColor constructor signals a malformed colour string by
                            // throwing; the error is reported and the colour stays empty.
                            itemColor = new DataColor(slValue);
                        }
                        catch (Exception)
                        {
                            FileReportWriter.AddError(node.Name.LocalName, attributeName, FileReport.ErrorType.InvalidValue, false);
                        }
                    }
                    continue;
                }
            case XmlKind.FormBorderColorT1:
                {
                    // A bad direction draws only a warning, while bad colour, reference and id
                    // values are reported as errors; loading continues in both cases.
                    if (!node.AttribIteratorValue(out string slValue) || !Enum.TryParse(slValue, out direction))
                    {
                        FileReportWriter.AddWarning(node.Name.LocalName, attributeName, FileReport.WarningType.ValueIgnored);
                    }
                    continue;
                }
            case XmlKind.FormBorderColorT2:
                {
                    // On a parse failure the field keeps its previous value, because the parsed
                    // value goes to a local first.
                    if (!node.AttribIteratorValue(out string slValue) || !UnionKeKeyOrId.TryParse(slValue, out UnionKeKeyOrId ukkoValue))
                    {
                        FileReportWriter.AddError(node.Name.LocalName, attributeName, FileReport.ErrorType.InvalidValue, false);
                    }
                    else
                    {
                        fadeoutKnittingElementKeyOrId = ukkoValue;
                    }
                    continue;
                }
            case XmlKind.FormBorderColorT3:
                {
                    if (!node.AttribIteratorValue(out string slValue) || !UnionKeKeyOrId.TryParse(slValue, out UnionKeKeyOrId ukkoValue))
                    {
                        FileReportWriter.AddError(node.Name.LocalName, attributeName, FileReport.ErrorType.InvalidValue, false);
                    }
                    else
                    {
                        fadeoutJacquardKnittingElementKeyOrId = ukkoValue;
                    }
                    continue;
                }
            case XmlKind.FormBorderColorT4:
                {
                    // The width and key attributes are read straight into their fields through
                    // AttribIteratorValue's out parameter, and a failure draws a ValueIgnored
                    // warning.
                    if (!node.AttribIteratorValue(out fadeoutJacquardWidth))
                    {
                        FileReportWriter.AddWarning(node.Name.LocalName, attributeName, FileReport.WarningType.ValueIgnored);
                    }
                    continue;
                }
            case XmlKind.FormBorderColorT5:
                {
                    if (!node.AttribIteratorValue(out stitchLengthKeyFront))
                    {
                        FileReportWriter.AddWarning(node.Name.LocalName, attributeName, FileReport.WarningType.ValueIgnored);
                    }
                    continue;
                }
            case XmlKind.FormBorderColorT6:
                {
                    if (!node.AttribIteratorValue(out stitchLengthKeyRear))
                    {
                        FileReportWriter.AddWarning(node.Name.LocalName, attributeName, FileReport.WarningType.ValueIgnored);
                    }
                    continue;
                }
            case XmlKind.FormBorderColorT7:
                {
                    if (!node.AttribIteratorValue(out string slValue) || !UnionKeyOrId.TryParse(slValue, out UnionKeyOrId ukoValue))
                    {
                        FileReportWriter.AddError(node.Name.LocalName, attributeName, FileReport.ErrorType.InvalidValue, false);
                    }
                    else
                    {
                        fadeoutPatternElementKeyOrId = ukoValue;
                    }
                    continue;
                }
            case XmlKind.FormBorderColorT8:
                {
                    // A malformed t8 leaves the id drawn by the constructor in place.
                    if (!node.AttribIteratorValue(out string slValue) || !Guid.TryParse(slValue, out Guid guidValue))
                    {
                        FileReportWriter.AddError(node.Name.LocalName, attributeName, FileReport.ErrorType.InvalidValue, false);
                    }
                    else
                    {
                        id = guidValue;
                    }
                    continue;
                }
            case XmlKind.FormBorderColorT9:
                {
                    if (!node.AttribIteratorValue(out formPieceKey))
                    {
                        FileReportWriter.AddWarning(node.Name.LocalName, attributeName, FileReport.WarningType.ValueIgnored);
                    }
                    continue;
                }
            // Attributes this version does not know are warned about and skipped, so they never
            // fail the load.
            default:
                FileReportWriter.AddWarning(node.Name.LocalName, attributeName, FileReport.WarningType.ValueIgnored);
                continue;
            }
        }
    }

    /// <summary>
    /// Only Version3 child elements are understood. Each is handed to base.Load, and the first
    /// failure stops the loop and fails the whole Load. Other children draw a ValueIgnored warning.
    /// </summary>
    private bool LoadChildNodes(YElement node)
    {
        XmlKind elementName;
        YElement childNode;

        for (elementName = node.ElementIteratorXmlKindFirst(out childNode); elementName != XmlKind.NotSet; elementName = node.ElementIteratorXmlKindNext(childNode))
        {
            switch (elementName)
            {
                case XmlKind.Version3:
                    if (!base.Load(childNode)) return false;
                    break;
                default:
                    FileReportWriter.AddWarning(node.Name.LocalName, childNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                    break;
            }
        }
        return true;
    }
    }
}
