/*
 * Holds one size of a shape collection: its name, description, base flag, id and sort index, the
 * single shapes drawn for that size, a background-image table, a yarn-consumption pre-calculation
 * and a list of print layouts. Property setters and single-shape add, remove and move record an
 * old/new pair with the transaction manager, mark the owning ShapeCollection modified and raise
 * events. Process later replays those pairs for undo and redo. Key uniqueness, used-information
 * bookkeeping and the modified flag are shared with the ShapeCollection, which this size only
 * forwards to. Save writes format version 5, and Load reads versions 2, 4 and 5.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.PrintData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// One size entry of a ShapeCollection. It owns its single shapes, print layouts, background-image
/// table and yarn-consumption data, and routes modified state and used information to the owning
/// collection.
/// </summary>
[DebuggerDisplay("ShapeSize: {Name}")]
internal class ShapeSizeData : IShapeSizeData, IDataContractRef, IDataContract, IModifyEnqueue
{
    /// <summary>
    /// Backing fields. Load writes into them directly through out parameters, so loading records no
    /// transaction tasks, raises no events and does not mark the collection modified.
    /// </summary>
    private string name = string.Empty;
    private string description = string.Empty;
    /// <summary>
    /// Set to a new Guid in the constructor, so a fresh size has a non-empty id. Save writes it
    /// only when it is not Guid.Empty.
    /// </summary>
    private Guid id;
    private int sortIndex;
    private bool isBase;

    /// <summary>
    /// Owning collection, fixed at construction. It holds UniqueKeys, the key generator, the
    /// sibling sizes and the used information that this class reads and forwards to.
    /// </summary>
    private readonly ShapeCollection shapeCollection;
    /// <summary>
    /// Subscribers added to Changed are stored here. FireChangedEvent raises them with the name of
    /// the property that changed.
    /// </summary>
    private readonly WeakEvent changedEvent = new();
    /// <summary>
    /// Holds subscribers of SingleShapesCollectionChanged, raised on add, remove and move of single
    /// shapes.
    /// </summary>
    private readonly WeakEvent singleShapesCollectionChangedEvent = new();
    /// <summary>
    /// Other ShapeSizeData instances also change this list directly, in MoveSingleShape and in
    /// Process for moves. Those paths bypass the key and id checks of AddSingleShape.
    /// </summary>
    private readonly List<SingleShapeData> singleShapes = [];
    private readonly TableRefBackgroundImage tableBackgroundImage;
    /// <summary>
    /// Created once in the constructor with a back-reference to this size. Load and CopyTo fill it
    /// in place and never replace it.
    /// </summary>
    private readonly YarnConsumptionPreCalculationData yarnConsumption;
    /// <summary>
    /// Changed only through CreatePrintLayout, RemovePrintLayout and Load. Callers see it through
    /// the read-only PrintLayouts property.
    /// </summary>
    private readonly List<IShapeSizeLayout> printLayouts = [];

    /// <summary>
    /// Gives the size a new Guid and builds the background-image table and yarn-consumption objects
    /// with this instance as their owner. Both stay the same objects for the lifetime of the size.
    /// </summary>
    public ShapeSizeData([NotNull] ShapeCollection shapeCollection)
    {
        this.id = Guid.NewGuid();
        this.shapeCollection = shapeCollection;
        this.tableBackgroundImage = new TableRefBackgroundImage(this);
        this.yarnConsumption = new YarnConsumptionPreCalculationData(this);
    }

    #region events

    #region changed

    /// <summary>
    /// Raised after a setter or print-layout change. The argument names which ShapeSizeProperties
    /// value changed, so listeners can react to one property.
    /// </summary>
    public event EventHandler<EventArgs<ShapeSizeProperties>> Changed
    {
        add => this.changedEvent.Add(value);
        remove => this.changedEvent.Remove(value);
    }

    #endregion

    #region single shapes collection changed

    /// <summary>
    /// Raised with the change type (Added, Removed or Moved) and the affected single shape.
    /// </summary>
    public event EventHandler<EventArgs<ShapeSizeSingleShapesChangeType, ISingleShapeData>> SingleShapesCollectionChanged
    {
        add => this.singleShapesCollectionChangedEvent.Add(value);
        remove => this.singleShapesCollectionChangedEvent.Remove(value);
    }

    #endregion

    #endregion events

    #region properties

    internal ShapeCollection ShapeCollection => this.shapeCollection;

    #region public properties

    #region name

    /// <summary>
    /// Each setter in this region follows the same order. An equal value returns at once, with no
    /// undo entry and no event. Otherwise it records the old and new value, assigns, optionally
    /// publishes to the EventAggregator when data-change events are enabled in the configuration,
    /// marks the collection modified, and raises Changed.
    /// </summary>
    public string Name
    {
        get => this.name;
        set
        {
            if (this.name != value)
            {
                // The old value must be recorded before the assignment below overwrites it. Undo
                // in Process restores exactly this value.
                this.AddTransactionTask(this.name, value, ShapeSizeProperties.Name);
                this.name = value;
                if (ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled)
                {
                    EventAggregator.Publish(new ShapeSizeChangedMessage(this, ShapeSizeChangedMessage.ChangeKind.NameChanged, value));
                }

                // SetModified only forwards to the owning collection, so the modified flag lives
                // there.
                this.SetModified();
                this.FireChangedEvent(ShapeSizeProperties.Name);
            }
        }
    }

    #endregion

    #region is base

    /// <summary>
    /// Same setter order as Name. It publishes ChangeKind.BaseChanged with the new bool value.
    /// </summary>
    public bool IsBase
    {
        get => this.isBase;
        set
        {
            if (this.isBase != value)
            {
                this.AddTransactionTask(this.isBase, value, ShapeSizeProperties.IsBase);
                this.isBase = value;
                if (ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled)
                {
                    EventAggregator.Publish(new ShapeSizeChangedMessage(this, ShapeSizeChangedMessage.ChangeKind.BaseChanged, value));
                }

                this.SetModified();
                this.FireChangedEvent(ShapeSizeProperties.IsBase);
            }
        }
    }

    #endregion

    #region description

    /// <summary>
    /// Same setter order as Name. It publishes ChangeKind.DescriptionChanged.
    /// </summary>
    public string Description
    {
        get => this.description;
        set
        {
            if (this.description != value)
            {
                this.AddTransactionTask(this.description, value, ShapeSizeProperties.Description);
                this.description = value;
                if (ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled)
                {
                    EventAggregator.Publish(new ShapeSizeChangedMessage(this, ShapeSizeChangedMessage.ChangeKind.DescriptionChanged, value));
                }

                this.SetModified();
                this.FireChangedEvent(ShapeSizeProperties.Description);
            }
        }
    }

    #endregion

    #region id

    /// <summary>
    /// Excluded from XmlSerializer output. Save writes the id itself as an attribute instead, and
    /// Load reads it back with Guid.TryParse.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    public Guid Id
    {
        get => this.id;
        set
        {
            if (this.id != value)
            {
                this.AddTransactionTask(this.id, value, ShapeSizeProperties.Id);
                this.id = value;
                if (ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled)
                {
                    EventAggregator.Publish(new ShapeSizeChangedMessage(this, ShapeSizeChangedMessage.ChangeKind.IdChanged, value));
                }

                this.SetModified();
                this.FireChangedEvent(ShapeSizeProperties.Id);
            }
        }
    }

    #endregion

    #region sort indew

    /// <summary>
    /// Unlike the other setters, SortIndex publishes no EventAggregator message. It only records
    /// the undo pair, marks the collection modified and raises Changed.
    /// </summary>
    public int SortIndex
    {
        get => this.sortIndex;
        set
        {
            if (this.sortIndex != value)
            {
                this.AddTransactionTask(this.sortIndex, value, ShapeSizeProperties.SortIndex);
                this.sortIndex = value;
                this.SetModified();
                this.FireChangedEvent(ShapeSizeProperties.SortIndex);
            }
        }
    }

    #endregion

    #region yarn consumption

    /// <summary>
    /// The explicit interface members return the same objects as the internal typed properties
    /// below. They are never copies.
    /// </summary>
    IYarnConsumptionPreCalculationData IShapeSizeData.YarnConsumption => this.yarnConsumption;

    [NotNull]
    internal YarnConsumptionPreCalculationData YarnConsumption => this.yarnConsumption;

    #endregion

    #region table background images

    ITableRefBackgroundImage IShapeSizeData.TableBackgroundImage => this.tableBackgroundImage;

    [NotNull]
    internal TableRefBackgroundImage TableBackgroundImage => this.tableBackgroundImage;

    #endregion

    #region print layouts

    /// <summary>
    /// Exposes the list as IReadOnlyList, so outside code adds and removes layouts only through the
    /// two methods below.
    /// </summary>
    public IReadOnlyList<IShapeSizeLayout> PrintLayouts => this.printLayouts;

    /// <summary>
    /// Always returns a new layout bound to this size. With addToData false the layout is not
    /// stored and no event fires, so the caller gets a detached layout. Neither path records a
    /// transaction task or calls SetModified.
    /// </summary>
    public IShapeSizeLayout CreatePrintLayout(bool addToData = true)
    {
        var newLayout = new ShapeSizeLayout(this);
        if (addToData)
        {
            this.printLayouts.Add(newLayout);
            this.FireChangedEvent(ShapeSizeProperties.PrintLayouts);
        }
        return newLayout;
    }

    /// <summary>
    /// Returns false and raises nothing when the layout is not in the list. It raises Changed with
    /// PrintLayouts only after an actual removal.
    /// </summary>
    public bool RemovePrintLayout(IShapeSizeLayout layout)
    {
        if (this.printLayouts.Remove(layout))
        {
            this.FireChangedEvent(ShapeSizeProperties.PrintLayouts);
            return true;
        }

        return false;
    }

    #endregion

    #endregion

    #region single shapes

    /// <summary>
    /// Both views return the same list instance, typed for interface callers and for internal
    /// callers.
    /// </summary>
    IReadOnlyList<ISingleShapeData> IShapeSizeData.SingleShapes => this.singleShapes;

    [NotNull]
    internal IReadOnlyList<SingleShapeData> SingleShapes => this.singleShapes;

    #endregion

    #endregion properties

    #region methods

    #region public methods - setmodified, add, remove etc

    #region SingleShapeData

    /// <summary>
    /// Interface entry point, also used by Process for redo and undo. The hard cast throws for an
    /// ISingleShapeData that is not a SingleShapeData. Unlike the internal overload, it also
    /// refreshes used information when the collection has exactly one size, and marks the
    /// collection modified.
    /// </summary>
    void IShapeSizeData.AddSingleShape(ISingleShapeData singleShape)
    { // interface, no nullcheckes
        var ssd = (SingleShapeData)singleShape;
        // A key of 0 means no key has been assigned yet, so only non-zero keys are checked against
        // the collection-wide UniqueKeys set. A clash is traced and the shape is silently not
        // added.
        if (ssd.Key.Key != 0 && this.shapeCollection.UniqueKeys.Contains(ssd.Key))
        {
            Trace.TraceError("Every single shape must be have a unique key");
            return;
        }

        // Ids must be unique across every group of the collection, not only within this size. This
        // check scans all single shapes.
        if (this.shapeCollection.GetSingleShapesOfAllGroups().Any(ss => ss.Id == ssd.Id))
        {
            Trace.TraceError("Every single shape must be have a unique id");
            return;
        }

        // The owner is set before a key is drawn, so the shape belongs to this collection from
        // here on.
        ssd.ShapeCollection = this.shapeCollection;
        if (ssd.Key.Key == 0)
        {
            // Example: a new shape with key 0 gets the collection's next unique key here, and the
            // line below registers that key.
            ssd.Key = this.shapeCollection.GetUniqueSingleShapeKey();
        }

        this.singleShapes.Add(ssd);
        // Registering the key makes any later add with the same non-zero key fail the check above.
        this.shapeCollection.UniqueKeys.Add(ssd.Key);
        this.AddTransactionTask(null, ssd, ShapeSizeSingleShapesChangeType.Added);
        // UpdateUsedInformation is called only when the collection holds exactly one size. With
        // two or more sizes this step is skipped.
        if (this.shapeCollection.ShapeSizes.Count == 1)
        {
            ssd.UpdateUsedInformation();
        }

        this.shapeCollection.SetModified();
        this.FireSingleShapeCollectionChangedEvent(ShapeSizeSingleShapesChangeType.Added, ssd);
        if (ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled)
        {
            EventAggregator.Publish(new ShapeSizeChangedMessage(this, ShapeSizeChangedMessage.ChangeKind.SingleShapeAdded, ssd));
        }
    }

    /// <summary>
    /// Internal overload used by Load for format versions 4 and 5. It has the same key and id
    /// checks and registration, but it does not call UpdateUsedInformation or
    /// shapeCollection.SetModified, so loading a file does not mark it modified.
    /// </summary>
    internal void AddSingleShape([NotNull] SingleShapeData singleShape)
    {
        if (singleShape.Key.Key != 0 && this.shapeCollection.UniqueKeys.Contains(singleShape.Key))
        {
            Trace.TraceError("Every single shape must be have a unique key");
            return;
        }

        if (this.shapeCollection.GetSingleShapesOfAllGroups().Any(ss => ss.Id == singleShape.Id))
        {
            Trace.TraceError("Every single shape must be have a unique id");
            return;
        }

        singleShape.ShapeCollection = this.shapeCollection;
        if (singleShape.Key.Key == 0)
        {
            singleShape.Key = this.shapeCollection.GetUniqueSingleShapeKey();
        }

        this.singleShapes.Add(singleShape);
        this.shapeCollection.UniqueKeys.Add(singleShape.Key);
        this.AddTransactionTask(null, singleShape, ShapeSizeSingleShapesChangeType.Added);
        this.FireSingleShapeCollectionChangedEvent(ShapeSizeSingleShapesChangeType.Added, singleShape);
        if (ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled)
        {
            EventAggregator.Publish(new ShapeSizeChangedMessage(this, ShapeSizeChangedMessage.ChangeKind.SingleShapeAdded, singleShape));
        }
    }

    /// <summary>
    /// The cast throws for foreign ISingleShapeData implementations. The work is done by the
    /// internal overload.
    /// </summary>
    bool IShapeSizeData.RemoveSingleShape(ISingleShapeData singleShape, bool forceRemove)
    {
        return this.RemoveSingleShape((SingleShapeData)singleShape, forceRemove);
    }

    /// <summary>
    /// The used check runs before the membership check. A shape that is in use is refused with a
    /// trace unless forceRemove is set, even if it is not in this size. A shape that is not in the
    /// list returns false with no side effects.
    /// </summary>
    internal bool RemoveSingleShape(SingleShapeData singleShape, bool forceRemove = false)
    {
        if (this.shapeCollection.PatternProject.UsedInformation.IsSingleShapeUsed(singleShape.Key) && !forceRemove)
        {
            Trace.TraceError("SingleShape is used - cannot be removed");
            return false;
        }

        if (this.singleShapes.Remove(singleShape))
        {
            // Old value is the shape and new value is null. Undo in Process re-adds it through the
            // interface AddSingleShape, which re-checks key and id.
            this.AddTransactionTask(singleShape, null, ShapeSizeSingleShapesChangeType.Removed);
            // Frees the key, so the same key can be given to another shape of the collection.
            this.shapeCollection.UniqueKeys.Remove(singleShape.Key);

            // When the shape has a fabric-piece table item, every color, module and
            // pattern-element reference held by its shape elements' fill options and by the
            // shape's own fill is moved to an empty key. Zero keys and non-key unions are skipped
            // because they reference nothing.
            var tableItemRefFabricPiece = singleShape.TableItemFabricPiece;
            if (tableItemRefFabricPiece != null)
            {
                foreach (var shapeElementData in singleShape.AllShapeElements)
                {
                    if (shapeElementData.FillOptionsRef.BorderColorKey.Key != 0)
                    {
                        tableItemRefFabricPiece.UpdateTableUsed(shapeElementData.FillOptionsRef.BorderColorKey, Key16.Empty, TableKind.Color, shapeElementData.FillOptionsRef);
                    }

                    if (shapeElementData.FillOptionsRef.FillColorKey.Key != 0)
                    {
                        tableItemRefFabricPiece.UpdateTableUsed(shapeElementData.FillOptionsRef.FillColorKey, Key16.Empty, TableKind.Color, shapeElementData.FillOptionsRef);
                    }

                    if (shapeElementData.FillOptionsRef.BorderElement.IsKey)
                    {
                        tableItemRefFabricPiece.UpdateModuleUsed(shapeElementData.FillOptionsRef.BorderElement, KeKey16.Empty, shapeElementData.FillOptionsRef);
                    }

                    if (shapeElementData.FillOptionsRef.FillElement.IsKey)
                    {
                        tableItemRefFabricPiece.UpdateModuleUsed(shapeElementData.FillOptionsRef.FillElement, KeKey16.Empty, shapeElementData.FillOptionsRef);
                    }

                    if (shapeElementData.FillOptionsRef.FillPatternElement.IsKey)
                    {
                        tableItemRefFabricPiece.UpdatePatternElementUsed(shapeElementData.FillOptionsRef.FillPatternElement.Key, Key16.Empty, shapeElementData.FillOptionsRef);
                    }
                }

                if (singleShape.FillColorKey.Key != 0)
                {
                    tableItemRefFabricPiece.UpdateTableUsed(singleShape.FillColorKey, Key16.Empty, TableKind.Color, singleShape);
                }

                if (singleShape.FillKnittingElementOrNeedleAction.IsKey)
                {
                    tableItemRefFabricPiece.UpdateModuleUsed(singleShape.FillKnittingElementOrNeedleAction, KeKey16.Empty, singleShape);
                }

                if (singleShape.FillPatternElement.IsKey)
                {
                    tableItemRefFabricPiece.UpdatePatternElementUsed(singleShape.FillPatternElement.Key, Key16.Empty, singleShape);
                }
            }

            // Line and mark table entries of the removed shape are taken out of the used
            // information as well.
            foreach (var tableShapeLine in singleShape.TableShapeLine)
            {
                singleShape.TableShapeLine.RemoveFromUsedInformation(tableShapeLine);
            }

            foreach (var tableShapeMark in singleShape.TableShapeMark)
            {
                singleShape.TableShapeMark.RemoveFromUsedInformation(tableShapeMark);
            }

            // Marking modified and raising the event come last, after the key and used information
            // are released, so listeners see the final state.
            this.shapeCollection.SetModified();
            this.FireSingleShapeCollectionChangedEvent(ShapeSizeSingleShapesChangeType.Removed, singleShape);
            if (ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled)
            {
                EventAggregator.Publish(new ShapeSizeChangedMessage(this, ShapeSizeChangedMessage.ChangeKind.SingleShapeRemoved, singleShape));
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Both arguments are hard-cast, so only SingleShapeData and ShapeSizeData instances are
    /// accepted.
    /// </summary>
    void IShapeSizeData.MoveSingleShape(ISingleShapeData singleShape, IShapeSizeData newShapeSize)
    {
        this.MoveSingleShape((SingleShapeData)singleShape, (ShapeSizeData)newShapeSize);
    }

    /// <summary>
    /// The current owner is found by reference among all sizes of the collection, not assumed to be
    /// this. If no size holds the shape, nothing happens. The key stays registered because the
    /// shape remains in the same collection. Moved is raised only on the target size. If the target
    /// is the source size, the shape ends up at the end of its list.
    /// </summary>
    internal void MoveSingleShape([NotNull] SingleShapeData singleShape, [NotNull] ShapeSizeData newShapeSize)
    {
        var sizeData = this.shapeCollection.ShapeSizes.FirstOrDefault(sizeData => sizeData.singleShapes.Any(singleShapeData => singleShapeData == singleShape));
        if (sizeData != null)
        {
            sizeData.singleShapes.Remove(singleShape);
            newShapeSize.singleShapes.Add(singleShape);
            // Records tuples of size and shape for both sides. Process uses them to move the shape
            // back on undo.
            this.AddTransactionTask((sizeData, singleShape), (newShapeSize, singleShape), ShapeSizeSingleShapesChangeType.Moved);
            newShapeSize.FireSingleShapeCollectionChangedEvent(ShapeSizeSingleShapesChangeType.Moved, singleShape);
        }
    }

    /// <summary>
    /// Works on a copy because RemoveSingleShape changes the list. Removal is not forced, so shapes
    /// that are in use are refused and stay, and AllSingleShapesRemoved is still published when
    /// enabled.
    /// </summary>
    public void Clear()
    {
        foreach (var singleShape in this.singleShapes.ToList())
        {
            this.RemoveSingleShape(singleShape);
        }

        if (ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled)
        {
            EventAggregator.Publish(new ShapeSizeChangedMessage(this, ShapeSizeChangedMessage.ChangeKind.AllSingleShapesRemoved, null));
        }
    }

    #endregion SingleShapeData

    #region others

    /// <summary>
    /// Copies into another size through its public setters and methods, so the target records its
    /// own undo entries and raises its own events. The id is not copied. Background images are
    /// replaced, print layouts are appended to the target's existing ones, and single shapes are
    /// replaced by clones.
    /// </summary>
    public void CopyTo(IShapeSizeData targetSize)
    {
        targetSize.IsBase = this.isBase;
        targetSize.Name = this.name;
        targetSize.Description = this.description;
        targetSize.SortIndex = this.sortIndex;

        this.yarnConsumption.CopyTo(targetSize.YarnConsumption);

        var targetBackgroundImages = targetSize.TableBackgroundImage;
        // The keys are collected into a list first, because removing from the target table while
        // enumerating it would change the collection being read.
        foreach (var key in targetBackgroundImages.Select(tableItemRefBackgroundImage => tableItemRefBackgroundImage.Key).ToList())
        {
            targetBackgroundImages.Remove(key);
        }

        foreach (var item in this.TableBackgroundImage)
        {
            // Each source item is cloned, so source and target never share table items.
            targetBackgroundImages.Add(item.PhxClone());
        }

        // Existing target layouts are not removed. Each source layout adds one new stored layout
        // to the target, which then takes the copied content.
        foreach (var printLayout in this.printLayouts)
        {
            var newLayout = targetSize.CreatePrintLayout();
            printLayout.CopyTo(newLayout);
        }

        // Removal is not forced, so single shapes of the target that are in use remain next to the
        // copies.
        foreach (var singleShape in targetSize.SingleShapes.ToList())
        {
            targetSize.RemoveSingleShape(singleShape);
        }

        foreach (var singleShape in this.singleShapes)
        {
            // Each clone gets a new identity so the id-uniqueness check in AddSingleShape passes.
            // It also gets a fresh key, because the cloned key is already in this collection's
            // UniqueKeys, and keeping it would make AddSingleShape reject the clone when the
            // target shares the collection.
            var newSingleShape = singleShape.PhxClone();
            newSingleShape.ChangeIdentity();
            newSingleShape.Key = this.shapeCollection.GetUniqueSingleShapeKey();
            targetSize.AddSingleShape(newSingleShape);
        }
    }

    #endregion others

    #endregion public methods - setmodified, add, remove etc

    #region FireEvent

    /// <summary>
    /// Raises Changed with this size as the sender.
    /// </summary>
    private void FireChangedEvent(ShapeSizeProperties property)
    {
        this.changedEvent.FireEvent(this, new EventArgs<ShapeSizeProperties>(property));
    }

    /// <summary>
    /// The shape is passed as ISingleShapeData to match the public event signature.
    /// </summary>
    private void FireSingleShapeCollectionChangedEvent(ShapeSizeSingleShapesChangeType changeType, SingleShapeData item)
    {
        this.singleShapesCollectionChangedEvent.FireEvent(this, new EventArgs<ShapeSizeSingleShapesChangeType, ISingleShapeData>(changeType, item));
    }

    #endregion FireEvent

    #region SetModified, Updateused

    /// <summary>
    /// There is no modified flag on the size itself. Every change marks the owning collection.
    /// </summary>
    public void SetModified() => this.shapeCollection.SetModified();

    /// <summary>
    /// This and the Update*Used methods below pass old value, new value and source unchanged to the
    /// owning collection, which keeps the used information.
    /// </summary>
    public void UpdateModuleUsed(UnionKeKeyOrId oldValue,
                                 UnionKeKeyOrId newValue,
                                 IDataContract source)
    {
        this.shapeCollection.UpdateModuleUsed(oldValue, newValue, source);
    }

    public void UpdateColorArrangementUsed(UnionKeyOrId oldValue,
                                           UnionKeyOrId newValue,
                                           IDataContract source)
    {
        this.shapeCollection.UpdateColorArrangementUsed(oldValue, newValue, source);
    }

    public void UpdateModuleArrangementUsed(UnionKeyOrId oldValue,
                                            UnionKeyOrId newValue,
                                            IDataContract source)
    {
        this.shapeCollection.UpdateModuleArrangementUsed(oldValue, newValue, source);
    }

    public void UpdatePatternElementUsed(UnionKeyOrId oldValue,
                                         UnionKeyOrId newValue,
                                         IDataContract source)
    {
        this.shapeCollection.UpdatePatternElementUsed(oldValue, newValue, source);
    }

    public void UpdateYarnElementUsed(YarnKey oldValue,
                                      YarnKey newValue,
                                      IDataContract source)
    {
        this.shapeCollection.UpdateYarnElementUsed(oldValue, newValue, source);
    }

    public void UpdateTableUsed(Key16 oldKey,
                                Key16 newKey,
                                TableKind targetTableKind,
                                IDataContract source)
    {
        this.shapeCollection.UpdateTableUsed(oldKey, newKey, targetTableKind, source);
    }

    #endregion SetModified, Updateused

    #region IDataContractRef + IDataContract - Process, Save, Load

    /// <summary>
    /// Replays one recorded task, choosing OldValue on Undo and NewValue otherwise. The outer
    /// switch dispatches on the enum type stored in Property. A Property of any other type falls
    /// through and does nothing. An unknown member of a handled enum throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        switch (dataTaskRef.Property)
        {
            #region ShapeSizeProperties

            case ShapeSizeProperties property:
                switch (property)
                {
                    #region Name

                    case ShapeSizeProperties.Name:
                        // Example: after Name changes from "A" to "B", Undo assigns "A" and redo
                        // assigns "B". Both go through the setter, which raises events again.
                        this.Name = processType == ProcessType.Undo
                                        ? dataTaskRef.CastDataTaskRef<string>().OldValue
                                        : dataTaskRef.CastDataTaskRef<string>().NewValue;
                        break;

                    #endregion Name

                    #region base

                    case ShapeSizeProperties.IsBase:
                        this.IsBase = processType == ProcessType.Undo
                                          ? dataTaskRef.CastDataTaskRef<bool>().OldValue
                                          : dataTaskRef.CastDataTaskRef<bool>().NewValue;
                        break;

                    #endregion base

                    #region description

                    case ShapeSizeProperties.Description:
                        this.Description = processType == ProcessType.Undo
                                               ? dataTaskRef.CastDataTaskRef<string>().OldValue
                                               : dataTaskRef.CastDataTaskRef<string>().NewValue;
                        break;

                    #endregion description

                    #region id

                    case ShapeSizeProperties.Id:
                        this.Id = processType == ProcessType.Undo
                                      ? dataTaskRef.CastDataTaskRef<Guid>().OldValue
                                      : dataTaskRef.CastDataTaskRef<Guid>().NewValue;
                        break;

                    #endregion id

                    #region sortindex

                    case ShapeSizeProperties.SortIndex:
                        this.SortIndex = processType == ProcessType.Undo
                                             ? dataTaskRef.CastDataTaskRef<int>().OldValue
                                             : dataTaskRef.CastDataTaskRef<int>().NewValue;
                        break;

                    #endregion sortindex

                    default:
                        throw new ArgumentOutOfRangeException();
                }

                break;

            #endregion ShapeSizeProperties

            #region ShapeSizeSingleShapesChangeType

            case ShapeSizeSingleShapesChangeType property:
                switch (property)
                {
                    #region add, remove

                    // Undo of an add removes the shape without force, so a shape that has since
                    // become used stays and the false result is ignored. Redo goes through the
                    // interface AddSingleShape and its uniqueness checks.
                    case ShapeSizeSingleShapesChangeType.Added:
                        if (dataTaskRef.CastDataTaskRef<SingleShapeData>().NewValue != null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                this.RemoveSingleShape(dataTaskRef.CastDataTaskRef<SingleShapeData>().NewValue);
                            }
                            else
                            {
                                ((IShapeSizeData)this).AddSingleShape(dataTaskRef.CastDataTaskRef<SingleShapeData>().NewValue);
                            }
                        }

                        break;

                    // The inverse of Added. Undo re-adds the old shape with a uniqueness check,
                    // and redo removes it again without force.
                    case ShapeSizeSingleShapesChangeType.Removed:
                        if (dataTaskRef.CastDataTaskRef<SingleShapeData>().OldValue != null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                ((IShapeSizeData)this).AddSingleShape(dataTaskRef.CastDataTaskRef<SingleShapeData>().OldValue);
                            }
                            else
                            {
                                this.RemoveSingleShape(dataTaskRef.CastDataTaskRef<SingleShapeData>().OldValue);
                            }
                        }

                        break;

                    #endregion add, remove

                    #region move

                    // Moves act on the raw lists with no uniqueness checks and no new transaction
                    // task. On undo the shape is appended to the end of the source list, so its
                    // former position is not restored. Moved is raised on both sizes here, while
                    // MoveSingleShape raises it only on the target.
                    case ShapeSizeSingleShapesChangeType.Moved:
                        var oldArgs = dataTaskRef.CastDataTaskRef<(ShapeSizeData, SingleShapeData)>().OldValue;
                        var newArgs = dataTaskRef.CastDataTaskRef<(ShapeSizeData, SingleShapeData)>().NewValue;
                        if (processType == ProcessType.Undo)
                        {
                            oldArgs.Item1.singleShapes.Add(oldArgs.Item2);
                            newArgs.Item1.singleShapes.Remove(newArgs.Item2);
                        }
                        else
                        {
                            oldArgs.Item1.singleShapes.Remove(oldArgs.Item2);
                            newArgs.Item1.singleShapes.Add(newArgs.Item2);
                        }

                        oldArgs.Item1.FireSingleShapeCollectionChangedEvent(ShapeSizeSingleShapesChangeType.Moved, oldArgs.Item2);
                        newArgs.Item1.FireSingleShapeCollectionChangedEvent(ShapeSizeSingleShapesChangeType.Moved, newArgs.Item2);
                        break;

                    #endregion move

                    default:
                        throw new ArgumentOutOfRangeException();
                }

                break;
            #endregion ShapeSizeSingleShapesChangeType
        }
    }
    #region AddTransactionTask

    /// <summary>
    /// The enum passed as property is what Process later switches on. When no
    /// TransactionManagerAccess instance exists, nothing is recorded and the change cannot be
    /// undone.
    /// </summary>
    private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
        TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
    }

    #endregion AddTransactionTask

    /// <summary>
    /// Writes only when the schema gives a version for dataset003. A value of -1 returns null.
    /// Version 5 is the only one written, and any other value throws VersionNotFoundException.
    /// Attributes are written only for non-default values, and child nodes are appended for shapes,
    /// table, yarn consumption and layouts.
    /// </summary>
    public YElement Save(IStorageSchema schema, YElement targetNode)
    {
        // This must equal the version handled by case 5 of Load, so the output can be read back.
        const int versionId = 5;
        var version = schema[StorageDataIdentifier.dataset003];
        if (version != -1)
        {
            switch (version)
            {
                case versionId:

                    // Empty name and description, a false base flag, an empty Guid and sort index
                    // 0 are omitted. Load then keeps the field defaults for them.
                    if (!string.IsNullOrEmpty(this.name))
                    {
                        targetNode.SetAttributeValue("s0", this.name);
                    }

                    if (!string.IsNullOrEmpty(this.description))
                    {
                        targetNode.SetAttributeValue("s1", this.description);
                    }

                    if (this.isBase)
                    {
                        targetNode.SetAttributeValue("s2", this.isBase);
                    }

                    if (this.id != Guid.Empty)
                    {
                        targetNode.SetAttributeValue("s3", this.id);
                    }

                    if (this.sortIndex != 0)
                    {
                        targetNode.SetAttributeValue("s4", this.sortIndex);
                    }

                    // One child per single shape, in list order. Load adds them back in the same
                    // order.
                    foreach (var singleShape in this.singleShapes)
                    {
                        targetNode.Add(singleShape.Save(schema, new YElement("n0")));
                    }

                    targetNode.Add(this.tableBackgroundImage.Save(schema, new YElement("n1")));
                    targetNode.Add(this.yarnConsumption.Save(schema, new YElement("n2")));
                    foreach (var layout in this.printLayouts)
                    {
                        targetNode.Add(layout.Save(schema, new YElement("n3")));
                    }

                    // The version attribute is written only when the node carries something. An
                    // all-default node gets no attributes and is reported as null below, so the
                    // caller can skip it.
                    if (targetNode.HasAttributes ||
                        targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", version);
                    }

                    break;

                default:
                    throw new System.Data.VersionNotFoundException(this.GetType().FullName + ": " + version.ToString());
            }

            if (!targetNode.HasAttributes)
            {
                return null;
            }

            return targetNode;
        }

        return null;
    }

    /// <summary>
    /// Reads the version attribute and dispatches on it. Attribute values that fail to parse are
    /// only reported, and loading goes on. A child that fails to load aborts with false. An
    /// unsupported version is reported but still returns true with nothing read.
    /// </summary>
    public bool Load(YElement node)
    {
        var version = node.VersionAttribute();

        switch (version)
        {
            // -1 means the node has no usable version attribute, so it is reported as a wrong
            // node.
            case -1:
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;

            #region formatversion 2

            // Format 2 accepts two attribute spellings for each field, for example "s0" or "N" for
            // the name, and ignores unknown attributes without a warning, unlike formats 4 and 5.
            case 2:

                for (var hasAttrib = node.AttribIteratorFirst(); hasAttrib; hasAttrib = node.AttribIteratorNext())
                {
                    switch (node.AttribIteratorName)
                    {
                        case "s0":
                        case "N":
                            if (!node.AttribIteratorValue(out this.name))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case "s1":
                        case "D":
                            if (!node.AttribIteratorValue(out this.description))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case "s2":
                        case "B":
                            if (!node.AttribIteratorValue(out this.isBase))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case "s3":
                        case "G":
                            // If reading the string fails, TryParse is skipped and id keeps its
                            // previous value. If the string reads but does not parse, TryParse
                            // sets id to Guid.Empty and an error is reported.
                            if (!(node.AttribIteratorValue(out string idString) &&
                                  Guid.TryParse(idString, out this.id)))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case "s4":
                            if (!node.AttribIteratorValue(out this.sortIndex))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                    }
                }

                foreach (var subNode in node.Elements())
                {
                    switch (subNode.Name.LocalName)
                    {
                        // ss
                        case "t1":
                        case "S":
                            // Format 2 single shapes get a new identity and are appended straight
                            // to the list, bypassing AddSingleShape. Their keys are therefore not
                            // checked or registered in UniqueKeys here, and no events are raised.
                            var ss = new SingleShapeData(this.shapeCollection);
                            if (!ss.Load(subNode))
                            {
                                return false;
                            }

                            ss.ChangeIdentity();
                            this.singleShapes.Add(ss);
                            break;

                        // table
                        case "t2":
                        case "T":
                            // The old table layout is read through OldTableDataEmulator. Only its
                            // background-image table is used, and each item is merged into this
                            // size's table with AddOrCopyTo.
                            var tableDataEmulator = new OldTableDataEmulator();
                            if (!tableDataEmulator.Load(subNode))
                            {
                                return false;
                            }

                            tableDataEmulator.TableOfRef<ITableRefBackgroundImage>(TableKind.BackgroundImages).ForEach(item => this.tableBackgroundImage.AddOrCopyTo(item));
                            break;

                        // print layouts
                        case "t3":
                        case "L":
                            var printLayout = new ShapeSizeLayout(this);
                            if (!printLayout.Load(subNode))
                            {
                                return false;
                            }

                            this.printLayouts.Add(printLayout);
                            break;

                        // yarn cosumption
                        case "t0":
                            if (!this.yarnConsumption.Load(subNode))
                            {
                                return false;
                            }

                            break;
                    }
                }

                break;

            #endregion

            #region formatversion 4

            // Format 4 identifies attributes and children by XmlKind. XmlKind.n00044 is skipped
            // silently, and any other unknown kind is logged as a ValueIgnored warning.
            case 4:
                for (var hasAttrib = node.AttribIteratorXmlKindFirst(); hasAttrib != XmlKind.Undefined; hasAttrib = node.AttribIteratorXmlKindNext())
                {
                    switch (hasAttrib)
                    {
                        case XmlKind.n00044:
                            break;
                        case XmlKind.n26860Name1070:
                            if (!node.AttribIteratorValue(out this.name))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, hasAttrib, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        case XmlKind.n26870Description530:
                            if (!node.AttribIteratorValue(out this.description))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, hasAttrib, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        case XmlKind.n26880IsMasterJacquard514:
                            if (!node.AttribIteratorValue(out this.isBase))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, hasAttrib, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        case XmlKind.a28320idGlobalUnique:
                            if (!(node.AttribIteratorValue(out string idString) &&
                                  Guid.TryParse(idString, out this.id)))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, hasAttrib, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        case XmlKind.n2890sortIndex455:
                            if (!node.AttribIteratorValue(out this.sortIndex))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, hasAttrib, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, hasAttrib, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }

                // The iterator fills subNode for the current element and advances from it, so
                // subNode always belongs to the XmlKind being handled.
                for (XmlKind hasSubNode = node.ElementIteratorXmlKindFirst(out var subNode); hasSubNode != XmlKind.Undefined; hasSubNode = node.ElementIteratorXmlKindNext(subNode))
                {
                    switch (hasSubNode)
                    {
                        // ss
                        case XmlKind.n2470singleShapeData1050:
                            var ss = new SingleShapeData(this.shapeCollection);
                            if (!ss.Load(subNode))
                            {
                                return false;
                            }

                            // A shape without a base element is dropped. The continue moves on to
                            // the next child element of the for loop.
                            if (ss.BaseShapeElement == null)
                            {
                                continue;
                            }

                            // An id that already exists in any group or among the shapes loaded so
                            // far is replaced with a new identity. This keeps the id check in
                            // AddSingleShape from rejecting the shape.
                            if ((from sst in this.shapeCollection.GetSingleShapesOfAllGroups().Union(this.singleShapes).ToArray()
                                 where sst.Id == ss.Id
                                 select sst).Any())
                            {
                                Trace.WriteLine(@"-- Achtung: SingleShape " + ss.Name + @" erhält neue Id --");
                                ss.ChangeIdentity();
                            }

                            // Forces the base element's type to Base, so shapes loaded from format
                            // 4 have a consistent base element.
                            if (ss.BaseShapeElement.ShapeElementType != ShapeElementType.Base)
                            {
                                ss.BaseShapeElement.ShapeElementType = ShapeElementType.Base;
                            }

                            // The key checks still apply. A non-zero key that is already
                            // registered makes the shape be traced and dropped, while Load still
                            // returns true.
                            this.AddSingleShape(ss);
                            break;

                        // table
                        case XmlKind.n2472table440:
                            if (!this.tableBackgroundImage.Load(subNode))
                            {
                                return false;
                            }

                            break;

                        // yarn cosumption
                        case XmlKind.n2873yarnConsumption1095:
                            if (!this.yarnConsumption.Load(subNode))
                            {
                                return false;
                            }

                            break;

                        // print layouts
                        case XmlKind.a28500printLayout11761:
                            var printLayout = new ShapeSizeLayout(this);
                            if (!printLayout.Load(subNode))
                            {
                                return false;
                            }

                            this.printLayouts.Add(printLayout);
                            break;

                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, subNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }

                break;

            #endregion

            #region formatversion 5

            // Format 5 matches format 4, except that loaded shapes get no id repair or base-type
            // correction. After the table loads, each background image binds its default stitch
            // density.
            case 5:

                for (var hasAttrib = node.AttribIteratorXmlKindFirst(); hasAttrib != XmlKind.Undefined; hasAttrib = node.AttribIteratorXmlKindNext())
                {
                    switch (hasAttrib)
                    {
                        case XmlKind.n00044:
                            break;
                        case XmlKind.n26860Name1070:
                            if (!node.AttribIteratorValue(out this.name))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, hasAttrib, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        case XmlKind.n26870Description530:
                            if (!node.AttribIteratorValue(out this.description))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, hasAttrib, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        case XmlKind.n26880IsMasterJacquard514:
                            if (!node.AttribIteratorValue(out this.isBase))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, hasAttrib, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        case XmlKind.a28320idGlobalUnique:
                            if (!(node.AttribIteratorValue(out string idString) &&
                                  Guid.TryParse(idString, out this.id)))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, hasAttrib, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        case XmlKind.n2890sortIndex455:
                            if (!node.AttribIteratorValue(out this.sortIndex))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, hasAttrib, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, hasAttrib, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }

                for (XmlKind hasSubNode = node.ElementIteratorXmlKindFirst(out var subNode); hasSubNode != XmlKind.Undefined; hasSubNode = node.ElementIteratorXmlKindNext(subNode))
                {
                    switch (hasSubNode)
                    {
                        // ss
                        case XmlKind.n2470singleShapeData1050:
                            var ss = new SingleShapeData(this.shapeCollection);
                            if (!ss.Load(subNode))
                            {
                                return false;
                            }

                            if (ss.BaseShapeElement == null)
                            {
                                continue;
                            }

                            // With no id repair in this format, a duplicate id or key makes
                            // AddSingleShape drop the shape with a trace instead of renaming it.
                            this.AddSingleShape(ss);
                            break;

                        // table
                        case XmlKind.n2472table440:
                            if (!this.tableBackgroundImage.Load(subNode))
                            {
                                return false;
                            }

                            // Each item is cast to TableItemRefBackgroundImage, so the table must
                            // hold only that type after Load.
                            this.tableBackgroundImage.ForEach(image => ((TableItemRefBackgroundImage)image).BindDefaultStitchDensity());
                            break;

                        // yarn cosumption
                        case XmlKind.n2873yarnConsumption1095:
                            if (!this.yarnConsumption.Load(subNode))
                            {
                                return false;
                            }

                            break;

                        // print layouts
                        case XmlKind.a28500printLayout11761:
                            var printLayout = new ShapeSizeLayout(this);
                            if (!printLayout.Load(subNode))
                            {
                                return false;
                            }

                            this.printLayouts.Add(printLayout);
                            break;

                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, subNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }

                break;

            #endregion

            // An unknown version is reported as unsupported, but the method falls through to
            // return true with no fields read.
            default:
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                break;
        }

        return true;
    }

    #endregion IDataContractRef + IDataContract - Process, Save, Load

    #endregion methods
}
