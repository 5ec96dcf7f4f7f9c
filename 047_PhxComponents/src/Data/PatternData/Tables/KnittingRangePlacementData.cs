/*
 * Holds one placement of a knitting range against a reference point. It stores keys to a shape
 * mark and a knitting-range table item, offsets in length and in stitches, a height, a stacking
 * index, flags, a list of sub heights and lazily created raster data. Each setter and list method
 * follows one sequence: skip if nothing changes, hand the old and new value to the transaction
 * manager while a parent is attached, store the value, mark the parent modified, then raise
 * Changed with the property's enum value. Process replays those recorded pairs for undo or redo
 * through the same setters. Save and Load map the fields to short attributes and child elements of
 * a version-3 node.
 */
namespace Phx.Components.Data.PatternData.Tables;

using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;
using Infrastructure;

/// <summary>
/// The primary-constructor parent may be null, as PhxClone passes it. Without a parent, setters
/// record no transaction task and mark nothing modified, but they still raise Changed.
/// </summary>
internal class KnittingRangePlacementData(TableItemRefPositionInfoBase parent) : IKnittingRangePlacementData
{
    /// <summary>
    /// Not readonly so that Relocate can swap it. It receives SetModified and every usage update,
    /// and its presence is what enables transaction recording in AddTransactionTask.
    /// </summary>
    private TableItemRefPositionInfoBase modifyParent = parent;

    #region private members

    /// <summary>
    /// Used only by Load, which falls back to reading the version through this tag when the node
    /// has no regular version attribute.
    /// </summary>
    private enum OldXmlTags
    {
        V = 0
    }

    /// <summary>
    /// Backing store for Changed: the event accessors add and remove handlers here, and
    /// FireChangedEvent raises it with the property that changed.
    /// </summary>
    private readonly WeakEvent changedEvent = new();
    /// <summary>
    /// Each new instance gets a fresh Guid, but CopyTo overwrites it, so a clone carries the same
    /// id as its source.
    /// </summary>
    private Guid id = Guid.NewGuid();
    private double offsetToReferencePoint;
    private int offsetStitchesToReferencePoint;
    private double calculatedOffsetInCm;
    private Key16 knittingRangeTableItemKey;
    private bool isInside;
    private bool isRoundedOnTours;
    /// <summary>
    /// A value type, as the Nullable .Value use in Process shows. Load writes its Height and
    /// HeightInStitches members in place, and Save splits it into two attributes.
    /// </summary>
    private KnittingHeight height;
    private Key16 shapeMarkKey;
    private int zIndex;
    /// <summary>
    /// Stays null until the KnittingRangePlacementRasterData property is first read or Load meets
    /// an n1 element. Save writes n1 only when this is non-null, so a single read of the property
    /// is enough to have an empty raster block saved.
    /// </summary>
    private KnittingRangePlacementRasterData? knittingRangePlacementRasterData;
    private bool isHeightNegativeError;
    /// <summary>
    /// Add and Remove keep entries unique by equality through a Contains check. Load appends to
    /// this list directly without that check.
    /// </summary>
    private List<KnittingHeight> subKnittingRangeTypeHeights = [];

    #endregion

    /// <summary>
    /// Creates a copy of this object.
    /// </summary>
    /// <returns>
    /// Copied object.
    /// </returns>
    public IKnittingRangePlacementData PhxClone()
    {
        // The copy has no parent, so the setter calls in CopyTo record no transaction tasks and
        // mark nothing modified on it.
        KnittingRangePlacementData copy = new(null);
        CopyTo(copy);
        return copy;
    }

    /// <summary>
    /// Copies all object values of this instance to the given one.
    /// </summary>
    /// <param name="item">Target.</param>
    public void CopyTo(IKnittingRangePlacementData item)
    {
        // Is a cast operation valid?
        if (item is not KnittingRangePlacementData temp)
        {
            // Only this concrete type is accepted, because the copy writes private fields of the
            // target.
            throw new InvalidOperationException("CopyTo with incompatible items");
        }

        // Most values go through the target's setters, so the target raises Changed for each
        // property that differs and, if it has a parent, records tasks and marks itself modified.
        // The isRoundedOnTours and id fields are assigned directly, so they raise nothing.
        temp.ShapeMarkKey = shapeMarkKey;
        temp.KnittingRangeTableItemKey = knittingRangeTableItemKey;
        temp.IsInside = isInside;
        temp.isRoundedOnTours = isRoundedOnTours;
        temp.OffsetToReferencePoint = offsetToReferencePoint;
        temp.OffsetStitchesToReferencePoint = offsetStitchesToReferencePoint;
        temp.CalculatedOffsetInCm = calculatedOffsetInCm;
        temp.Height = height;
        temp.id = id;
        temp.ZIndex = zIndex;
        temp.IsHeightNegativeError = isHeightNegativeError;
        // A new list, so source and copy can later change their sub heights independently. Since
        // the field assignment raises no event, the list change is announced explicitly
        // afterwards, whether or not its contents differ.
        temp.subKnittingRangeTypeHeights = new List<KnittingHeight>(subKnittingRangeTypeHeights);
        temp.FireChangedEvent(KnittingRangePlacementDataProperties.SubKnittingRangeTypeHeightsNew);
    }

    public event EventHandler<EventArgs<KnittingRangePlacementDataProperties>>? Changed
    {
        add => this.changedEvent.Add(value);
        remove => this.changedEvent.Remove(value);
    }

    public Guid Id
    {
        get => this.id;
        set
        {
            // With this guard, assigning the current value records no task, marks nothing modified
            // and fires no event. Every setter below has the same guard.
            if (this.id != value)
            {
                // The task is recorded before the field is overwritten so that it still captures
                // the old value for undo.
                this.AddTransactionTask(this.id, value, KnittingRangePlacementDataProperties.Id);
                this.id = value;
                this.modifyParent?.SetModified();
                this.FireChangedEvent(KnittingRangePlacementDataProperties.Id);
            }
        }
    }

    public Key16 ShapeMarkKey
    {
        get => this.shapeMarkKey;

        set
        {
            // Only the Key member decides equality here, so a value whose Key matches the stored
            // one is ignored.
            if (this.shapeMarkKey.Key != value.Key)
            {
                this.AddTransactionTask(this.shapeMarkKey, value, KnittingRangePlacementDataProperties.ShapeMarkKey);
                this.shapeMarkKey = value;
                this.modifyParent?.SetModified();
                this.FireChangedEvent(KnittingRangePlacementDataProperties.ShapeMarkKey);
            }
        }
    }

    public Key16 KnittingRangeTableItemKey
    {
        get => this.knittingRangeTableItemKey;

        set
        {
            if (this.knittingRangeTableItemKey.Key != value.Key)
            {
                this.AddTransactionTask(this.knittingRangeTableItemKey, value, KnittingRangePlacementDataProperties.KnittingRangeTableItemKey);
                // Tells the parent that the usage of a KnittingRangeType table entry moves from
                // the old key to the new one, before the field changes. The parent itself is
                // passed as the source, and without a parent the call does nothing.
                this.UpdateTableUsed(this.knittingRangeTableItemKey, value, TableKind.KnittingRangeType, this.modifyParent);
                this.knittingRangeTableItemKey = value;
                this.modifyParent?.SetModified();
                this.FireChangedEvent(KnittingRangePlacementDataProperties.KnittingRangeTableItemKey);
            }
        }
    }

    /// <summary>
    /// the distance to the other reference item:
    /// relationship of this part edge to the reference edge of the other part - see Pattern Integration Concept Chapter 2.2 
    /// </summary>
    public bool IsInside
    {
        get => this.isInside;

        set
        {
            if (this.isInside != value)
            {
                this.AddTransactionTask(this.isInside, value, KnittingRangePlacementDataProperties.IsInside);
                this.isInside = value;
                this.modifyParent?.SetModified();
                this.FireChangedEvent(KnittingRangePlacementDataProperties.IsInside);
            }
        }
    }

    /// <summary>
    /// a cylindrical shape is rounded with toggle true otherwise it will be shown as a straight piece
    /// </summary>
    public bool IsRoundedOnTours
    {
        get => this.isRoundedOnTours;

        set
        {
            if (this.isRoundedOnTours != value)
            {
                this.AddTransactionTask(this.isRoundedOnTours, value, KnittingRangePlacementDataProperties.IsRoundedOnTours);
                this.isRoundedOnTours = value;
                this.modifyParent?.SetModified();
                this.FireChangedEvent(KnittingRangePlacementDataProperties.IsRoundedOnTours);
            }
        }
    }

    public double OffsetToReferencePoint
    {
        get => this.offsetToReferencePoint;

        set
        {
            // double.Equals treats NaN as equal to NaN, so assigning NaN twice in a row fires only
            // once, unlike a comparison with the == operator.
            if (!this.offsetToReferencePoint.Equals(value))
            {
                this.AddTransactionTask(this.offsetToReferencePoint, value, KnittingRangePlacementDataProperties.OffsetToReferencePoint);
                this.offsetToReferencePoint = value;
                this.modifyParent?.SetModified();
                this.FireChangedEvent(KnittingRangePlacementDataProperties.OffsetToReferencePoint);
            }
        }
    }

    public int OffsetStitchesToReferencePoint
    {
        get => this.offsetStitchesToReferencePoint;

        set
        {
            if (this.offsetStitchesToReferencePoint != value)
            {
                this.AddTransactionTask(this.offsetStitchesToReferencePoint, value, KnittingRangePlacementDataProperties.OffsetStitchesToReferencePoint);
                this.offsetStitchesToReferencePoint = value;
                this.modifyParent?.SetModified();
                this.FireChangedEvent(KnittingRangePlacementDataProperties.OffsetStitchesToReferencePoint);
            }
        }
    }

    public double CalculatedOffsetInCm
    {
        get => this.calculatedOffsetInCm;

        set
        {
            if (!this.calculatedOffsetInCm.Equals(value))
            {
                this.AddTransactionTask(this.calculatedOffsetInCm, value, KnittingRangePlacementDataProperties.CalculatedOffsetInCm);
                this.calculatedOffsetInCm = value;
                this.modifyParent?.SetModified();
                this.FireChangedEvent(KnittingRangePlacementDataProperties.CalculatedOffsetInCm);
            }
        }
    }

    public KnittingHeight Height
    {
        get => this.height;

        set
        {
            // Compares the whole height value, so a change in either the length or the stitch
            // count counts as a change.
            if (!this.height.Equals(value))
            {
                this.AddTransactionTask(this.height, value, KnittingRangePlacementDataProperties.Height);
                this.height = value;
                this.modifyParent?.SetModified();
                this.FireChangedEvent(KnittingRangePlacementDataProperties.Height);
            }
        }
    }

    /// <summary>
    /// A plain stored flag with the standard setter sequence. Nothing in this class computes it;
    /// Save writes it as p5 only when true.
    /// </summary>
    public bool IsHeightNegativeError
    {
        get => this.isHeightNegativeError;
        set
        {
            if (this.isHeightNegativeError != value)
            {
                this.AddTransactionTask(this.isHeightNegativeError, value, KnittingRangePlacementDataProperties.IsHeightNegativeError);

                this.isHeightNegativeError = value;
                this.modifyParent?.SetModified();
                this.FireChangedEvent(KnittingRangePlacementDataProperties.IsHeightNegativeError);
            }
        }
    }

    public int ZIndex
    {
        get => this.zIndex;

        set
        {
            if (this.zIndex != value)
            {
                this.AddTransactionTask(this.zIndex, value, KnittingRangePlacementDataProperties.ZIndex);
                this.zIndex = value;
                this.modifyParent?.SetModified();
                this.FireChangedEvent(KnittingRangePlacementDataProperties.ZIndex);
            }
        }
    }

    /// <summary>
    /// Returns the live list behind a read-only interface, so callers see later additions and
    /// removals without re-reading the property.
    /// </summary>
    public IReadOnlyList<KnittingHeight> SubKnittingRangeTypeHeightsNew => this.subKnittingRangeTypeHeights;

    /// <summary>
    /// Created on first access and kept afterwards. Creating it records no transaction and raises
    /// no event.
    /// </summary>
    public IKnittingRangePlacementRasterData KnittingRangePlacementRasterData => this.knittingRangePlacementRasterData ??= new KnittingRangePlacementRasterData();

    /// <summary>
    /// Returns false without side effects when an equal height is already present. The task records
    /// old = null and new = height, which Process reads as an addition.
    /// </summary>
    public bool AddSubKnittingRangeTypeHeight(KnittingHeight newHeight)
    {
        if (this.subKnittingRangeTypeHeights.Contains(newHeight))
        {
            return false;
        }

        this.AddTransactionTask<KnittingHeight?>(null, newHeight, KnittingRangePlacementDataProperties.SubKnittingRangeTypeHeightsNew);
        this.subKnittingRangeTypeHeights.Add(newHeight);
        this.modifyParent?.SetModified();
        this.FireChangedEvent(KnittingRangePlacementDataProperties.SubKnittingRangeTypeHeightsNew);
        return true;
    }

    /// <summary>
    /// The mirror of AddSubKnittingRangeTypeHeight: the task records old = height and new = null,
    /// which Process reads as a removal. List.Remove drops the first equal entry.
    /// </summary>
    public bool RemoveSubKnittingRangeTypeHeight(KnittingHeight existingHeight)
    {
        if (!this.subKnittingRangeTypeHeights.Contains(existingHeight))
        {
            return false;
        }

        this.AddTransactionTask<KnittingHeight?>(existingHeight, null, KnittingRangePlacementDataProperties.SubKnittingRangeTypeHeightsNew);
        this.subKnittingRangeTypeHeights.Remove(existingHeight);
        this.modifyParent?.SetModified();
        this.FireChangedEvent(KnittingRangePlacementDataProperties.SubKnittingRangeTypeHeightsNew);
        return true;
    }

    /// <summary>
    /// It has been moved but is not changed, this is useful for processing undo transactions
    /// </summary>
    internal void Relocate(TableItemRefPositionInfoBase? newParent)
    {
        // Only rebinds the parent. Nothing is marked modified, recorded or announced, so later
        // changes report to the new parent, or to none if it is null.
        this.modifyParent = newParent;
    }

    /// <summary>
    /// This and the next two methods pass usage updates straight to the parent. With no parent, the
    /// update is dropped.
    /// </summary>
    public void UpdateKnittingElementUsed(UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue, IDataContract source)
    {
        this.modifyParent?.UpdateModuleUsed(oldValue, newValue, source);
    }

    public void UpdatePatternElementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
        this.modifyParent?.UpdatePatternElementUsed(oldValue, newValue, source);
    }

    public void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source)
    {
        this.modifyParent?.UpdateTableUsed(oldKey, newKey, targetTableKind, source);
    }

    #region private methods

    /// <summary>
    /// Every mutation path funnels through here after storing its value, so handlers always read
    /// the new state.
    /// </summary>
    private void FireChangedEvent(KnittingRangePlacementDataProperties property)
    {
        this.changedEvent.FireEvent(this, new EventArgs<KnittingRangePlacementDataProperties>(property));
    }

    /// <summary>
    /// The task's property is read as this enum. A task whose property is another enum type becomes
    /// null and is ignored. Undo applies OldValue and redo applies NewValue. Each cast must match
    /// the type argument that AddTransactionTask received for that property, or it throws
    /// InvalidCastException. Because assignment goes through the setters, replaying also raises
    /// Changed and passes the change on to the transaction manager again.
    /// </summary>
    public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        switch (dataTaskRef.Property as KnittingRangePlacementDataProperties?)
        {
            case null:
                break;

            case KnittingRangePlacementDataProperties.Id:
                this.Id = processType == ProcessType.Undo
                    ? ((IDataTaskRef<Guid>)dataTaskRef).OldValue
                    : ((IDataTaskRef<Guid>)dataTaskRef).NewValue;
                break;

            case KnittingRangePlacementDataProperties.ShapeMarkKey:
                this.ShapeMarkKey = processType == ProcessType.Undo
                    ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                    : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                break;

            case KnittingRangePlacementDataProperties.KnittingRangeTableItemKey:
                this.KnittingRangeTableItemKey = processType == ProcessType.Undo
                    ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                    : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                break;
            case KnittingRangePlacementDataProperties.IsInside:
                this.IsInside = processType == ProcessType.Undo
                    ? ((IDataTaskRef<bool>)dataTaskRef).OldValue
                    : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                break;

            case KnittingRangePlacementDataProperties.IsRoundedOnTours:
                this.IsRoundedOnTours = processType == ProcessType.Undo
                    ? ((IDataTaskRef<bool>)dataTaskRef).OldValue
                    : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                break;

            case KnittingRangePlacementDataProperties.OffsetToReferencePoint:
                this.OffsetToReferencePoint = processType == ProcessType.Undo
                    ? ((IDataTaskRef<double>)dataTaskRef).OldValue
                    : ((IDataTaskRef<double>)dataTaskRef).NewValue;
                break;

            case KnittingRangePlacementDataProperties.OffsetStitchesToReferencePoint:
                this.OffsetStitchesToReferencePoint = processType == ProcessType.Undo
                    ? ((IDataTaskRef<int>)dataTaskRef).OldValue
                    : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                break;

            case KnittingRangePlacementDataProperties.CalculatedOffsetInCm:
                this.CalculatedOffsetInCm = processType == ProcessType.Undo
                    ? ((IDataTaskRef<double>)dataTaskRef).OldValue
                    : ((IDataTaskRef<double>)dataTaskRef).NewValue;
                break;

            case KnittingRangePlacementDataProperties.ZIndex:
                this.ZIndex = processType == ProcessType.Undo
                    ? ((IDataTaskRef<int>)dataTaskRef).OldValue
                    : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                break;

            case KnittingRangePlacementDataProperties.Height:
                this.Height = processType == ProcessType.Undo
                    ? ((IDataTaskRef<KnittingHeight>)dataTaskRef).OldValue
                    : ((IDataTaskRef<KnittingHeight>)dataTaskRef).NewValue;
                break;

            case KnittingRangePlacementDataProperties.IsHeightNegativeError:
                this.IsHeightNegativeError = processType == ProcessType.Undo
                    ? ((IDataTaskRef<bool>)dataTaskRef).OldValue
                    : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                break;

            // Recorded sub-height tasks have exactly one side null. For example, an add stored as
            // (null, h) is undone by removing h and redone by adding h, and a removal stored as
            // (h, null) works the other way round. A task with both sides null changes nothing.
            case KnittingRangePlacementDataProperties.SubKnittingRangeTypeHeightsNew:
                KnittingHeight? oldHeight = ((IDataTaskRef<KnittingHeight?>)dataTaskRef).OldValue;
                KnittingHeight? newHeight = ((IDataTaskRef<KnittingHeight?>)dataTaskRef).NewValue;
                if (oldHeight != null || newHeight != null)
                {
                    if (processType == ProcessType.Undo)
                    {
                        if (oldHeight != null)
                        {
                            this.AddSubKnittingRangeTypeHeight(oldHeight.Value);
                        }
                        else
                        {
                            this.RemoveSubKnittingRangeTypeHeight(newHeight!.Value);
                        }
                    }
                    else
                    {
                        if (oldHeight != null)
                        {
                            this.RemoveSubKnittingRangeTypeHeight(oldHeight.Value);
                        }
                        else
                        {
                            this.AddSubKnittingRangeTypeHeight(newHeight!.Value);
                        }
                    }
                }

                break;

            default:
                // An enum value that no case above handles ends up here and throws.
                throw new ArgumentOutOfRangeException();
        }
    }

    #endregion

    #region transaction

    /// <summary>
    /// Tasks are handed to the transaction manager only while a parent is attached and a manager
    /// instance exists. The explicit KnittingHeight? type argument used by the sub-height methods
    /// matches the cast in Process.
    /// </summary>
    private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
        if (this.modifyParent != null)
        {
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }
    }

    #endregion

    #region persistence

    /// <summary>
    /// The schema's version for dataset017 selects the format. -1 means this part is not stored and
    /// null is returned. 3 writes attributes and children into targetNode. Any other value throws
    /// VersionNotFoundException naming this type and the version number.
    /// </summary>
    public YElement? Save(IStorageSchema schema, YElement targetNode)
    {
        switch (schema[StorageDataIdentifier.dataset017])
        {
            case -1: // not saved
                return null;

            case 3:
                // The version is written first, and Load reads it back before it parses anything
                // else.
                targetNode.SetAttributeValue("v", (int)schema[StorageDataIdentifier.dataset017]);
                targetNode.SetAttributeValue("t0", this.id);

                // Zero keys, false flags and zero numbers are left out, so a missing attribute
                // stands for the default value. Every optional attribute below follows this rule.
                if (this.shapeMarkKey.Key != 0)
                {
                    targetNode.SetAttributeValue("t1", (int)this.shapeMarkKey.Key);
                }

                if (this.knittingRangeTableItemKey.Key != 0)
                {
                    targetNode.SetAttributeValue("t2", (int)this.knittingRangeTableItemKey.Key);
                }

                if (this.isInside)
                {
                    targetNode.SetAttributeValue("t3", this.isInside);
                }

                if (this.isRoundedOnTours)
                {
                    targetNode.SetAttributeValue("t4", this.isRoundedOnTours);
                }

                if (!this.offsetToReferencePoint.Equals(0d))
                {
                    targetNode.SetAttributeValue("t5", this.offsetToReferencePoint);
                }

                if (this.offsetStitchesToReferencePoint != 0)
                {
                    targetNode.SetAttributeValue("t6", this.offsetStitchesToReferencePoint);
                }

                if (!this.calculatedOffsetInCm.Equals(0d))
                {
                    targetNode.SetAttributeValue("t7", this.calculatedOffsetInCm);
                }

                // The height is stored as two attributes: t8 for the length value and t9 for the
                // stitch count.
                if (!this.Height.Height.Equals(0d))
                {
                    targetNode.SetAttributeValue("t8", this.Height.Height);
                }

                if (this.Height.HeightInStitches != 0)
                {
                    targetNode.SetAttributeValue("t9", this.Height.HeightInStitches);
                }

                if (this.zIndex != 0)
                {
                    targetNode.SetAttributeValue("p1", this.zIndex);
                }

                // Writes one n0 child per sub height, with p2 key, p3 height and p4 stitches, each
                // left out when zero. Load later drops an n0 whose key is zero.
                foreach (KnittingHeight height in this.subKnittingRangeTypeHeights)
                {
                    YElement temp = new("n0");

                    if (height.Key.Key != 0)
                    {
                        temp.SetAttributeValue("p2", (int)height.Key.Key);
                    }

                    if (!height.Height.Equals(0d))
                    {
                        temp.SetAttributeValue("p3", height.Height);
                    }

                    if (height.HeightInStitches != 0)
                    {
                        temp.SetAttributeValue("p4", height.HeightInStitches);
                    }

                    targetNode.Add(temp); // must be before since the "save" method adds raster datas too
                }

                // The raster data goes in as an n1 child only if it was ever created, and it
                // serialises itself under the same schema.
                if (this.knittingRangePlacementRasterData != null)
                {
                    targetNode.Add(this.knittingRangePlacementRasterData.Save(schema, new YElement("n1")));
                }

                if (this.isHeightNegativeError)
                {
                    targetNode.SetAttributeValue("p5", this.isHeightNegativeError);
                }

                break;

            default:
                throw new VersionNotFoundException(GetType().FullName + ": " + (int)schema[StorageDataIdentifier.dataset017]);
        }

        return targetNode;
    }

    /// <summary>
    /// Reads the version from the regular attribute and falls back to the old tag form. -1 reports
    /// a wrong node and returns false. 3 parses attributes and then children. Any other version
    /// reports the error but still returns true with nothing loaded.
    /// </summary>
    public bool Load(YElement node)
    {
        int version = node.VersionAttribute();
        if (version == -1) // check and load the old 3dx style file
        {
            version = node.ParseVersionAttribute(OldXmlTags.V);
        }

        switch (version)
        {
            case -1:
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;

            case 3:
                // Each attribute is parsed straight into its field, bypassing the setters, so
                // loading records no transactions, marks nothing modified and raises no events. A
                // parse failure is reported and loading continues: t0, t3 and t4 report a warning,
                // and the rest report an InvalidValue error.
                for (XmlKind eAtt = node.AttribIteratorXmlKindFirst(); eAtt != XmlKind.None; eAtt = node.AttribIteratorXmlKindNext())
                {
                    switch (eAtt)
                    {
                        // do not modify name, because it reduces readability self-descriptiveness and is harder to compare with the xml 
                        case XmlKind.v:
                        {
                            break; // already parsed / checked
                        }
                        
                        case XmlKind.t0:
                        {
                            if (!(node.AttribIteratorValue(out string? temp)
                                  && Guid.TryParse(temp, out this.id)))
                            {
                                FileReportWriter.AddWarning(node.Name.LocalName, eAtt, FileReport.WarningType.ValueIgnored);
                            }
                            break;
                        }

                        case XmlKind.t1:
                        {
                            if (!node.AttribIteratorValue(out this.shapeMarkKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, eAtt, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        }

                        case XmlKind.t2:
                        {
                            if (!node.AttribIteratorValue(out this.knittingRangeTableItemKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, eAtt, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        }

                        case XmlKind.t3:
                        {
                            if (!node.AttribIteratorValue(out this.isInside))
                            {
                                FileReportWriter.AddWarning(node.Name.LocalName, eAtt, FileReport.WarningType.ValueIgnored);
                            }

                            break;
                        }

                        case XmlKind.t4:
                        {
                            if (!node.AttribIteratorValue(out this.isRoundedOnTours))
                            {
                                FileReportWriter.AddWarning(node.Name.LocalName, eAtt, FileReport.WarningType.ValueIgnored);
                            }

                            break;
                        }

                        case XmlKind.t5:
                        {
                            if (!node.AttribIteratorValue(out this.offsetToReferencePoint))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, eAtt, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        }

                        case XmlKind.t6:
                        {
                            if (!node.AttribIteratorValue(out this.offsetStitchesToReferencePoint))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, eAtt, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        }

                        case XmlKind.t7:
                        {
                            if (!node.AttribIteratorValue(out this.calculatedOffsetInCm))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, eAtt, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        }

                        case XmlKind.t8:
                        {
                            // Writes directly into the Height member of the stored height value,
                            // and t9 fills HeightInStitches the same way, so the two attributes
                            // can arrive in any order.
                            if (!node.AttribIteratorValue(out this.height.Height))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, eAtt, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        }

                        case XmlKind.t9:
                        {
                            if (!node.AttribIteratorValue(out this.height.HeightInStitches))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, eAtt, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        }

                        case XmlKind.p1:
                        {
                            if (!node.AttribIteratorValue(out this.zIndex))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, eAtt, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        }
                        
                        case XmlKind.p5:
                        {
                            if (!node.AttribIteratorValue(out this.isHeightNegativeError))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, eAtt, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        }

                        // Unknown attributes produce a warning and are skipped rather than failing
                        // the load.
                        default:
                        {
                            FileReportWriter.AddWarning(node.Name.LocalName, eAtt, FileReport.WarningType.ValueIgnored);
                            break;
                        }
                    }
                }

                // Child elements are read after all attributes, whatever order they have in the
                // file.
                for (XmlKind type = node.ElementIteratorXmlKindFirst(out YElement xElement); type != XmlKind.None; type = node.ElementIteratorXmlKindNext(xElement))
                {
                    switch (type)
                    {
                        case XmlKind.n0:
                        {
                            // Each n0 starts from an empty key and a default height, which its p2,
                            // p3 and p4 attributes then fill in.
                            Key16 key = Key16.Empty;
                            KnittingHeight temp = new();

                            for (XmlKind eAtt = xElement!.AttribIteratorXmlKindFirst(); eAtt != XmlKind.None; eAtt = xElement.AttribIteratorXmlKindNext())
                            {
                                switch (eAtt)
                                {
                                    case XmlKind.v:
                                        break;

                                    case XmlKind.p2:
                                    {
                                        if (!xElement.AttribIteratorValue(out key))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, eAtt, FileReport.ErrorType.InvalidValue);
                                        }

                                        break;
                                    }

                                    case XmlKind.p3:
                                    {
                                        if (!xElement.AttribIteratorValue(out temp.Height))
                                        {
                                            FileReportWriter.AddError(xElement.Name.LocalName, eAtt, FileReport.ErrorType.InvalidValue);
                                        }

                                        break;
                                    }

                                    case XmlKind.p4:
                                    {
                                        if (!xElement.AttribIteratorValue(out temp.HeightInStitches))
                                        {
                                            FileReportWriter.AddError(xElement.Name.LocalName, eAtt, FileReport.ErrorType.InvalidValue);
                                        }

                                        break;
                                    }

                                    default:
                                    {
                                        FileReportWriter.AddWarning(xElement.Name.LocalName, eAtt, FileReport.WarningType.ValueIgnored);
                                        break;
                                    }
                                }
                            }

                            // An entry whose key is missing or zero is dropped silently, matching
                            // Save, which never writes a zero key.
                            if (key.Key == 0)
                            {
                                continue;
                            }
                            temp.Key = key;
                            // Appended directly, with no duplicate check, no transaction and no
                            // event.
                            this.subKnittingRangeTypeHeights.Add(temp);

                            break;
                        }

                        case XmlKind.n1:
                        {
                            // Any earlier raster data is replaced by a fresh object. If that
                            // object fails to load, the whole Load returns false, and fields
                            // already read stay set.
                            this.knittingRangePlacementRasterData = new KnittingRangePlacementRasterData();
                            if (!this.knittingRangePlacementRasterData.Load(xElement!))
                            {
                                return false;
                            }

                            break;
                        }

                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, xElement!.Name.LocalName, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }

                break;

            default:
                // An unsupported version is reported, but Load still returns true and leaves every
                // field as it was.
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                break;
        }

        return true;
    }

    #endregion
}
