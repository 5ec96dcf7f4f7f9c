/*
 * Holds one background-image entry of a pattern table: the image and single-shape keys, position
 * and offset, X/Y scale, rotation, opacity and a stitch-density key. Every property setter follows
 * the same sequence. It records an undo/redo task, updates the field, marks the owning table ref
 * as modified and raises TableItemChanged with the property's enum value. Process replays those
 * recorded tasks through the same setters. Save and Load write and read the fields as short XML
 * attributes, with the base-class data nested in a child element "b". Cloning and copying go
 * through the setters, so the target records its own transaction tasks and events.
 */
using System;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data;
using Phx.Translation;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables;
internal class TableItemRefBackgroundImage : TableItemRefBase, ITableItemRefBackgroundImage
{
    #region Members
    /// <summary>
    /// Image key; compared and serialized by its Key value only, and a Key of 0 is left out of the
    /// saved XML.
    /// </summary>
    private Key16 imageKey;
    private Key16 singleShapeKey;
    private Position<double> position;
    private Position<double> midBottomOffsetToSingleShapeOriginPoint;
    private int rotationAngle;
    private Key16 stitchDensityKey;
    /// <summary>
    /// Backing store for the TableItemChanged event; subscribers are added and removed through the
    /// event accessors and notified by the private FireTableItemChangedEvent overload.
    /// </summary>
    private readonly WeakEvent tableItemChangedEvent = new();
    /// <summary>
    /// Scale and opacity start at 1, and Save writes them only when they differ from 1, so an item
    /// loaded without t2, t3 or t4 keeps 1.
    /// </summary>
    private double scaleX = 1d;
    private double scaleY = 1d;
    private double opacity = 1d;

    /// <summary>
    /// Gives the item a stitch density of 10 needles by 10 rows when it has none (Key 0). An
    /// existing 10x10 entry of the grading's stitch-density table is reused; otherwise such an
    /// entry is created and added.
    /// </summary>
    internal void BindDefaultStitchDensity()
    {
        if (stitchDensityKey.Key == 0)
        {
            // The presenter is cast explicitly, so a non-null presenter of another type throws; a
            // missing table, presenter or ShapeCollection chain yields null and the method does
            // nothing.
            var table = ((ShapeSizeData?)Table?.Presenter)?.ShapeCollection.Grading.TableStitchDensity;
            if (table != null)
            {
                // The first match wins. For example, with entries 12x10 (key 4) and 10x10 (key 5),
                // key 5 is chosen and nothing is added.
                var defaultStitchDensity = table.FirstOrDefault(i => i.Needles.Equals(10d) && i.Rows.Equals(10d));
                if (defaultStitchDensity != null)
                {
                    StitchDensityKey = defaultStitchDensity.Key;
                }
                else
                {
                    // The new entry gets the table's next free main key and a translated
                    // description before it is added. The key is then assigned through the
                    // property setter, so the change is recorded, usage is updated and the event
                    // fires.
                    defaultStitchDensity = table.CreateItem();
                    defaultStitchDensity.Key = table.GetNextFreeMainKey();
                    defaultStitchDensity.Rows = 10;
                    defaultStitchDensity.Needles = 10;
                    defaultStitchDensity.Description = TranslationManager.Translation["Table_StitchDensity_BackgroundImage"].ToString();
                    table.Add(defaultStitchDensity);
                    StitchDensityKey = defaultStitchDensity.Key;
                }
            }
        }
    }
    #endregion

    #region Constructors

    /// <summary>
    /// modifyParent is the table ref that is told about every change; null (as in cloning) means
    /// setters mark nothing as modified.
    /// </summary>
    public TableItemRefBackgroundImage(TableRefBase? modifyParent) : base(modifyParent)
    {
    }
    #endregion

    #region Clone
    /// <summary>
    /// Calls clone with options
    /// </summary>
    public override ITableItemRefBase PhxCloneIntern()
    {
        // Created without a modify parent so copying the values into the clone does not mark any
        // table as modified.
        var tri = new TableItemRefBackgroundImage(null);
        // withKey true makes the clone carry the same item key as the source, via the base CopyTo.
        CopyTo(tri, true);
        return tri;
    }

    public ITableItemRefBackgroundImage PhxClone()
    {
        return (ITableItemRefBackgroundImage)PhxCloneIntern();
    }
    #endregion

    #region Events, Event Invoke

    /// <summary>
    /// Raised after any property actually changes, with the property's enum value; assigning a
    /// value equal to the current one raises nothing.
    /// </summary>
    public event EventHandler<EventArgs<TableItemRefBackgroundImageProperties>> TableItemChanged
    {
        add => tableItemChangedEvent.Add(value);
        remove => tableItemChangedEvent.Remove(value);
    }
    #endregion

    #region Properties
    /// <summary>
    /// Returns the type of the table that is represented by this item.
    /// </summary>
    public override TableKind Kind => TableKind.BackgroundImages;

    /// <summary>Key 'Image'.</summary>
    public Key16 ImageKey
    {
        get => imageKey;
        set
        {
            // Keys are compared by Key alone; an equal Key makes the assignment a no-op with no
            // task, no modified flag and no event.
            if (imageKey.Key == value.Key) return;
            // The task stores old and new values and is recorded before the field changes, since
            // Process later needs both for undo and redo.
            AddTransactionTask(imageKey, value, TableItemRefBackgroundImageProperties.ImageKey);
            imageKey = value;

            modifyParent?.SetModified();
            FireTableItemChangedEvent(TableItemRefBackgroundImageProperties.ImageKey);
        }
    }

    /// <summary>Key 'StitchDensity'</summary>
    public Key16 StitchDensityKey
    {
        get => stitchDensityKey;
        set
        {
            // Same order as the other setters, plus one extra step: the table-usage bookkeeping
            // for the stitch-density table.
            if (stitchDensityKey.Key == value.Key) return;
            AddTransactionTask(stitchDensityKey, value, TableItemRefBackgroundImageProperties.StitchDensityKey);
            // Called before the field is overwritten, while the previous key is still available.
            // Only this setter reports usage; the image and single-shape keys do not.
            UpdateTableUsed(stitchDensityKey, value, TableKind.StitchDensity, this);
            stitchDensityKey = value;

            modifyParent?.SetModified();
            FireTableItemChangedEvent(TableItemRefBackgroundImageProperties.StitchDensityKey);
        }
    }
    /// <summary>Position (Compared to the shape fit on the background).</summary>
    public Position<double> Position
    {
        get => position;
        set
        {
            // Positions use the == operator; doubles use Equals, which treats NaN as equal to NaN,
            // while == would not.
            if (position == value) return;
            AddTransactionTask(position, value, TableItemRefBackgroundImageProperties.Position);
            position = value;

            modifyParent?.SetModified();
            FireTableItemChangedEvent(TableItemRefBackgroundImageProperties.Position);
        }
    }

    /// <summary>Key 'SingleShape'.</summary>
    public Key16 SingleShapeKey
    {
        get => singleShapeKey;
        set
        {
            if (singleShapeKey.Key == value.Key) return;
            AddTransactionTask(singleShapeKey, value, TableItemRefBackgroundImageProperties.SingleShapeKey);
            singleShapeKey = value;

            modifyParent?.SetModified();
            FireTableItemChangedEvent(TableItemRefBackgroundImageProperties.SingleShapeKey);
        }
    }
    /// <summary>
    /// The offset to the midBottom of the origin point of the single shape.
    /// This expression shows the offset to the TOP middle of the Bounding box of the single shape !
    /// </summary>
    public Position<double> MidBottomOffsetToSingleShapeOriginPoint
    {
        get => midBottomOffsetToSingleShapeOriginPoint;
        set
        {
            if (midBottomOffsetToSingleShapeOriginPoint == value) return;
            AddTransactionTask(midBottomOffsetToSingleShapeOriginPoint, value, TableItemRefBackgroundImageProperties.MidBottomOffsetToSingleShapeOriginPoint);
            midBottomOffsetToSingleShapeOriginPoint = value;

            modifyParent?.SetModified();
            FireTableItemChangedEvent(TableItemRefBackgroundImageProperties.MidBottomOffsetToSingleShapeOriginPoint);
        }
    }

    /// <summary>Scale factor across horizontal direction.</summary>
    public double ScaleX
    {
        get => scaleX;
        set
        {
            if (scaleX.Equals(value)) return;
            AddTransactionTask(scaleX, value, TableItemRefBackgroundImageProperties.ScaleX);
            scaleX = value;

            modifyParent?.SetModified();
            FireTableItemChangedEvent(TableItemRefBackgroundImageProperties.ScaleX);
        }
    }

    /// <summary>Scale factor across vertical direction.</summary>
    public double ScaleY
    {
        get => scaleY;
        set
        {
            if (scaleY.Equals(value)) return;
            AddTransactionTask(scaleY, value, TableItemRefBackgroundImageProperties.ScaleY);
            scaleY = value;

            modifyParent?.SetModified();
            FireTableItemChangedEvent(TableItemRefBackgroundImageProperties.ScaleY);
        }
    }

    /// <summary>Angle of rotation in degrees.</summary>
    public int RotationAngle
    {
        get => rotationAngle;
        set
        {
            if (rotationAngle == value) return;
            AddTransactionTask(rotationAngle, value, TableItemRefBackgroundImageProperties.RotationAngle);
            rotationAngle = value;

            modifyParent?.SetModified();
            FireTableItemChangedEvent(TableItemRefBackgroundImageProperties.RotationAngle);
        }
    }

    /// <summary>Opacity</summary>
    public double Opacity
    {
        get => opacity;
        set
        {
            if (opacity.Equals(value)) return;
            AddTransactionTask(opacity, value, TableItemRefBackgroundImageProperties.Opacity);
            opacity = value;

            modifyParent?.SetModified();
            FireTableItemChangedEvent(TableItemRefBackgroundImageProperties.Opacity);
        }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Untyped entry point: the cast throws InvalidCastException if item is not a
    /// TableItemRefBackgroundImage.
    /// </summary>
    public override void CopyTo(ITableItemRefBase item, bool withKey)
    {
        CopyTo((TableItemRefBackgroundImage)item, withKey);
    }

    /// <summary>
    /// For copy paste the parameter CopyTable.
    /// </summary>
    public void CopyTo(TableItemRefBackgroundImage item, bool withKey = false)
    {
        // Base data (including the key when withKey is true) is copied first, then each value goes
        // through the target's setters. A value already equal on the target, such as the default
        // scale of 1 on a fresh clone, records nothing there.
        base.CopyTo(item, withKey);
        item.ImageKey = ImageKey;
        item.Position = Position;
        item.ScaleX = ScaleX;
        item.ScaleY = ScaleY;
        item.Opacity = Opacity;
        item.RotationAngle = RotationAngle;
        item.SingleShapeKey = SingleShapeKey;
        item.MidBottomOffsetToSingleShapeOriginPoint = MidBottomOffsetToSingleShapeOriginPoint;
        // Copied last and through the setter, so the target's stitch-density usage is updated like
        // any other assignment.
        item.StitchDensityKey = StitchDensityKey;
    }

    /// <summary>
    /// Maps a base-class property to the enum of the same name in
    /// TableItemRefBackgroundImageProperties; Enum.Parse throws ArgumentException if that enum
    /// lacks the name.
    /// </summary>
    protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
    {
        FireTableItemChangedEvent((TableItemRefBackgroundImageProperties)Enum.Parse(typeof(TableItemRefBackgroundImageProperties), property.ToString()));
    }

    private void FireTableItemChangedEvent(TableItemRefBackgroundImageProperties property)
    {
        tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefBackgroundImageProperties>(property));
    }

    /// <summary>
    /// Replays one recorded task: Undo assigns the task's OldValue, any other process type assigns
    /// NewValue. The assignment goes through the property setter, so it again records a task, marks
    /// the parent modified and fires the event.
    /// </summary>
    public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        base.Process(dataTaskRef, processType);  //before process table to have the table ref (the same as TaskProcessor > AdjustKeyLinks()

        // Tasks whose property belongs to another enum (for instance base-class properties) were
        // already handled by base.Process and end here.
        if (dataTaskRef.Property is not TableItemRefBackgroundImageProperties property) return;

        switch (property)
        {
            case TableItemRefBackgroundImageProperties.ImageKey:
                // The cast type must match the type passed to AddTransactionTask for this
                // property; a mismatch throws InvalidCastException.
                ImageKey = processType == ProcessType.Undo
                    ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                    : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                break;
            case TableItemRefBackgroundImageProperties.Position:
                Position = processType == ProcessType.Undo
                    ? ((IDataTaskRef<Position<double>>)dataTaskRef).OldValue
                    : ((IDataTaskRef<Position<double>>)dataTaskRef).NewValue;
                break;
            case TableItemRefBackgroundImageProperties.ScaleX:
                ScaleX = processType == ProcessType.Undo
                    ? ((IDataTaskRef<double>)dataTaskRef).OldValue
                    : ((IDataTaskRef<double>)dataTaskRef).NewValue;
                break;
            case TableItemRefBackgroundImageProperties.ScaleY:
                ScaleY = processType == ProcessType.Undo
                    ? ((IDataTaskRef<double>)dataTaskRef).OldValue
                    : ((IDataTaskRef<double>)dataTaskRef).NewValue;
                break;
            case TableItemRefBackgroundImageProperties.RotationAngle:
                RotationAngle = processType == ProcessType.Undo
                    ? ((IDataTaskRef<int>)dataTaskRef).OldValue
                    : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                break;
            case TableItemRefBackgroundImageProperties.Opacity:
                Opacity = processType == ProcessType.Undo
                    ? ((IDataTaskRef<double>)dataTaskRef).OldValue
                    : ((IDataTaskRef<double>)dataTaskRef).NewValue;
                break;
            case TableItemRefBackgroundImageProperties.SingleShapeKey:
                SingleShapeKey = processType == ProcessType.Undo
                    ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                    : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                break;
            case TableItemRefBackgroundImageProperties.StitchDensityKey:
                StitchDensityKey = processType == ProcessType.Undo
                    ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                    : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                break;
            case TableItemRefBackgroundImageProperties.MidBottomOffsetToSingleShapeOriginPoint:
                MidBottomOffsetToSingleShapeOriginPoint = processType == ProcessType.Undo
                    ? ((IDataTaskRef<Position<double>>)dataTaskRef).OldValue
                    : ((IDataTaskRef<Position<double>>)dataTaskRef).NewValue;
                break;
            default:
                // Reached only for a value of this enum that has no case here, so a new property
                // needs a case added.
                throw new ArgumentOutOfRangeException();
        }
    }

    #endregion

    #region IO
    /// <summary>
    /// Saves the object into XML
    /// </summary>
    /// <param name="schema">Storage schema</param>
    /// <param name="targetNode">XML Node</param>
    /// <returns></returns>
    public override YElement? Save(IStorageSchema schema, YElement targetNode)
    {
        // The schema maps the dataset identifier to the format version to write; -1 means the
        // dataset is not stored at all.
        var version = schema[StorageDataIdentifier.dataset071];
        if (version == -1)
        {
            // no dataset to save
            return null;
        }
        switch (version)
        {
            // Only format 3 is written; any other version number throws below.
            case 3:
               
                #region write attributes

                // Each attribute is written only when it differs from its initial value. A
                // missing attribute therefore leaves the field's initializer value in place on
                // load.
                if (imageKey.Key != 0)
                {
                    //key
                    targetNode.SetAttributeValue("t0", (int)(uint)imageKey.Key);
                }

                // The position is written through its own string form, which Load reads back with
                // Position<double>.TryParse.
                if (position != Position<double>.Empty)
                {
                    targetNode.SetAttributeValue("t1", position);
                }

                if (!scaleX.Equals(1d))
                {
                    targetNode.SetAttributeValue("t2", scaleX);
                }

                if (!scaleY.Equals(1d))
                {
                    targetNode.SetAttributeValue("t3", scaleY);
                }

                if (!opacity.Equals(1d))
                {
                    targetNode.SetAttributeValue("t4", opacity);
                }

                if (rotationAngle != default(int))
                {
                    targetNode.SetAttributeValue("t5", rotationAngle);
                }

                if (singleShapeKey.Key != 0)
                {
                    //key
                    targetNode.SetAttributeValue("t6", (int)(uint)singleShapeKey.Key);
                }

                if (midBottomOffsetToSingleShapeOriginPoint != Position<double>.Empty)
                {
                    targetNode.SetAttributeValue("t7", midBottomOffsetToSingleShapeOriginPoint);
                }

                if (stitchDensityKey.Key != 0)
                {
                    //key
                    targetNode.SetAttributeValue("t8", (int)(uint)stitchDensityKey.Key);
                }
                #endregion

                #region write elements

                // Base-class data is saved into a nested element named "b", which Load passes back
                // to base.Load.
                targetNode.Add(base.Save(schema, new YElement("b")));

                #endregion

                // The version attribute "v" is added only when something else was written. An item
                // with all default values and no base data leaves the node empty.
                if (targetNode.HasAttributes || targetNode.HasElements)
                {
                    targetNode.SetAttributeValue("v", version);
                }
                break;
            default:
                throw new VersionNotFoundException(this.GetType().FullName + ": " + version.ToString());
        }
        // Because "v" is set whenever an element was added, HasAttributes covers both cases; an
        // empty node returns null.
        return targetNode.HasAttributes ? targetNode : null;
    }

    /// <summary>
    /// Loads the object from XML
    /// </summary>
    /// <param name="node">XML Node</param>
    /// <returns></returns>
    public override bool Load(YElement node)
    {
        // Version -1 means the node carries no version attribute, which is treated as a wrong
        // node.
        var version = node.VersionAttribute();

        switch (version)
        {
            case -1:
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            // Formats 2 and 3 share one reader, keyed by the same attribute names t0 to t8.
            case 2:
            case 3:
                // Scratch string for the two position attributes, which are read as text and then
                // parsed.
                string TEMP;
                #region read attributes
                // Attributes are parsed straight into the fields, bypassing the setters. Loading
                // therefore records no transaction tasks, raises no events, does not mark the
                // parent modified and, for t8, does not update stitch-density usage.
                for (var kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.None; kind = node.AttribIteratorXmlKindNext())
                {
                    switch (kind)
                    {
                        case XmlKind.version:
                            // The version attribute was already read before the loop.
                            continue;
                        case XmlKind.t0:
                            // A value that cannot be read is reported as InvalidValue and loading
                            // goes on with the remaining attributes.
                            if (!node.AttribIteratorValue(out imageKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.t1:
                            // Both steps must succeed: reading the attribute as text and parsing
                            // it as a position; either failure is reported as the same
                            // InvalidValue error.
                            if (!(node.AttribIteratorValue(out TEMP) && Position<double>.TryParse(TEMP, out position)))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.t2:
                            if (!node.AttribIteratorValue(out scaleX))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.t3:
                            if (!node.AttribIteratorValue(out scaleY))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.t4:
                            if (!node.AttribIteratorValue(out opacity))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.t5:
                            if (!node.AttribIteratorValue(out rotationAngle))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.t6:
                            if (!node.AttribIteratorValue(out singleShapeKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.t7:
                            if (!(node.AttribIteratorValue(out TEMP) && Position<double>.TryParse(TEMP, out midBottomOffsetToSingleShapeOriginPoint)))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.t8:
                            if (!node.AttribIteratorValue(out stitchDensityKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        default:
                            // Unknown attributes produce only a warning and are skipped, so extra
                            // attributes do not stop loading.
                            FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
                #endregion

                #region read elements
                var elementKind = node.ElementIteratorXmlKindFirst(out YElement subElement);
                while (elementKind != XmlKind.None)
                {
                    // Only the "b" child is understood; it restores the base-class data written by
                    // Save.
                    if (elementKind == XmlKind.b)
                    {
                        if (!base.Load(subElement))
                        {
                            // A failing base load aborts at once with false; elements after it are
                            // not read, while attributes read so far stay in place.
                            return false;
                        }
                    }
                    else
                    {
                        // Any other child element is reported as ignored and skipped.
                        FileReportWriter.AddWarning(node.Name.LocalName, subElement.Name.LocalName, FileReport.WarningType.ValueIgnored);
                    }
                    elementKind = node.ElementIteratorXmlKindNext(subElement);
                }
                #endregion
                break;
            default:
                // An unsupported version is reported but still returns true, with no attribute or
                // element read and all fields left unchanged.
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                break;
        }

        return true;
    }
    #endregion
}
