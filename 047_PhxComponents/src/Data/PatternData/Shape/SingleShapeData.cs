/*
 * Holds one shape: its key, sort index, size, stitch densities and fill settings, plus a base
 * shape element and any additional ones. It also owns range attribute items, shape line and mark
 * tables, metadata and start data. Each setter compares the new value, records an undo task
 * through AddTransactionTask, marks the owning ShapeCollection modified and raises Changed;
 * Process replays those tasks through the same setters and add or remove methods. Color, element
 * and pattern element references are reported to the fabric piece table item only while
 * isUsedFlagActive is set. Save writes storage format 8, Load reads formats 3 to 8, PhxClone
 * chains the two, and CreateThumbnail draws the shape lines into a small bitmap.
 */
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Infrastructure;
using static Phx.Components.Infrastructure.ApplicationSettings;
using Phx.Extensions;
using Phx.Extensions.UI;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Explicit interface members return the same objects as the internal typed members. Methods that
/// take interface arguments cast them to RangeAttributeItem or ShapeElementData. These are
/// AddRangeAttributeItem, RemoveRangeAttributeItem, the BaseShapeElement setter and
/// AddAdditionalShapeElement. Passing any other implementation of those interfaces makes the cast
/// throw InvalidCastException.
/// </summary>
[DebuggerDisplay("SingleShape, Key = {Key}, Id = {id}")]
internal class SingleShapeData : ISingleShapeData, IModifyEnqueue
{
    /// <summary>
    /// Static, so every shape in the process shares one dictionary. Load adds pattern elements read
    /// from a knittingElementCollection child under the pair (this shape's Key, false) for
    /// knittingElement nodes and (Key, true) for knittingElementComplete_deprecated3 nodes. The
    /// first element stored for a pair stays; later elements for the same pair are still loaded but
    /// not stored.
    /// </summary>
    internal static Dictionary<(Key16, bool), Data.PatternData.KnittingElements.PatternElementData> FormConverterDictionary = new Dictionary<(Key16, bool), Data.PatternData.KnittingElements.PatternElementData>();
    /// <summary>
    /// Each of the four owned parts is created once by the constructor with this shape as owner
    /// and, being readonly, is never replaced. Save writes them as child nodes n3, n4, n1 and n2.
    /// Load reads those nodes back into them in the formats that contain such nodes.
    /// </summary>
    private readonly SingleShapeMetaData metaData;
    private readonly Data.PatternData.Shape.SingleShapeStartData start;
    private readonly TableRefShapeLine tableShapeLine;
    private readonly TableRefShapeMark tableShapeMark;
    /// <summary>
    /// Backing stores for the three events. The add and remove accessors hand handlers to these
    /// objects. The private Fire methods raise them with this shape as sender, before any
    /// TableItemModifyMessage is published.
    /// </summary>
    private readonly WeakEvent changedEvent = new WeakEvent();
    private readonly WeakEvent shapeElementsCollectionChangedEvent = new WeakEvent();
    /// <summary>
    /// The owning collection. Everything that reaches outside the shape goes through it:
    /// PatternProject, the Grading fabric piece table used by TableItemFabricPiece, UsedInformation
    /// during Load, and SetModified. It is replaced only through the ShapeCollection setter.
    /// </summary>
    private ShapeCollection shapeCollection;
    private Key16 key;
    private int width;
    private int height;
    private ShapeInputType shapeInputType;
    /// <summary>
    /// A fresh Guid for each instance. Load overwrites it from s9, so PhxClone, which round-trips
    /// through Save and Load, gives the clone the same Id as this shape. ChangeIdentity is the way
    /// to give a shape a different one.
    /// </summary>
    private Guid id = Guid.NewGuid();
    private FirstWideningAfterStartSteppingLogic firstWideningAfterStartSteppingLogic = FirstWideningAfterStartSteppingLogic.Vertical;
    /// <summary>
    /// Defaults for a new shape. With X = 30 and To = 10, the Grading conversion in
    /// XValueToStitches multiplies by 30 / 10 = 3. Save writes t2, t3 and t4 only when the value is
    /// not 0. A shape saved with a density of 0 therefore has no such attribute, and Load leaves
    /// the initializer value (30 or 10) in place.
    /// </summary>
    private double stitchDensityX = 30;
    private double stitchDensityY = 30;
    private double stitchDensityTo = 10;
    private short unevenNumberedWidth;
    /// <summary>
    /// No property exposes this field. Load reads it from t6 and Save writes it back when it is not
    /// 0, so it survives a load-save round trip and a PhxClone unchanged.
    /// </summary>
    private ushort distanceLeftRight;
    private UnionKeKeyOrId fillKnittingElementOrNeedleAction;
    private Key16 fillColorKey;
    private Key16 fabricPieceKey;
    private int sortIndex;
    /// <summary>
    /// Gates every Update...Used forwarder and UpdateUsedInformation; while it is false, reference
    /// changes are not reported to the fabric piece. DisableUsedFlags clears it. Nothing in this
    /// class sets it back to true except PhxClone, and only on the clone it creates, after Load and
    /// the range item registration.
    /// </summary>
    private bool isUsedFlagActive = true;
    private UnionKeyOrId fillPatternElement;
    private readonly WeakEvent rangeAttributesCollectionChangedEvent = new WeakEvent();
    /// <summary>
    /// Owned lists. Items enter through AddRangeAttributeItem and AddAdditionalShapeElement, which
    /// set each item's owner to this shape, and leave through the matching Remove methods. Neither
    /// add method checks whether the item is already in the list.
    /// </summary>
    private readonly List<Data.PatternData.Shape.RangeAttributeItem> rangeAttributeItems = new();
    private readonly List<Data.PatternData.Shape.ShapeElementData> additionalShapeElements = new();
    /// <summary>
    /// Next value handed out by GetNextUniqueMarkCount. Save stores it as s3 and formats 4 to 8
    /// read it back, so numbering continues after a reload. Format 3 nodes do not carry it, so it
    /// keeps whatever value the shape had before Load.
    /// </summary>
    private uint nextUniqueMarkCounter;
    /// <summary>
    /// The base element, null until CreateBaseShapeElement or the BaseShapeElement setter assigns
    /// one. It is not part of additionalShapeElements. AllShapeElements yields it first, which is
    /// why Save writes it as the first n0 node and Load turns the first n0 node back into the base.
    /// </summary>
    private Data.PatternData.Shape.ShapeElementData baseShapeElement;

    /// <summary>
    /// shapeCollection is assigned before the owned parts are built, so it is already set when
    /// their constructors receive this shape.
    /// </summary>
    public SingleShapeData([NotNull] ShapeCollection shapeCollection)
    {
        this.shapeCollection = shapeCollection;
        metaData = new SingleShapeMetaData(this);
        tableShapeLine = new TableRefShapeLine(this);
        tableShapeMark = new TableRefShapeMark(this);
        start = new Data.PatternData.Shape.SingleShapeStartData(this);
    }

    /// <summary>
    /// Copies the shape by saving it into an in-memory "Clone" node with the latest storage schema,
    /// then loading that node into a new shape of the same collection. Undo recording is paused for
    /// the whole copy. IoStatus marks loading or cloning, so Load and the add methods skip undo
    /// tasks, change messages and modify messages. The clone's used flags stay off until its range
    /// items have been registered through this shape. The clone ends with an empty key but keeps
    /// this shape's Id.
    /// </summary>
    public ISingleShapeData PhxClone()
    {
        // Anhalten des Transaction-Managers, um das UnDo-Systen nicht zu beeinträchtigen
        TransactionManagerInstance.PauseTransaction();

        // Remembers whether loading or cloning was already marked. A clone made during a load
        // therefore does not clear the flag the outer load still relies on; at the end, only a
        // flag this call set is cleared.
        var isLoadingOrCloningActive = IoStatus.IsLoadingOrCloningActive;
        if (!isLoadingOrCloningActive)
        {
            IoStatus.IsLoadingOrCloningActive = true;
        }

        // Save looks up the format for dataset004 in this schema. A fresh schema with the latest
        // versions makes it write the format that its version 8 branch produces.
        var source = new StorageSchema();
        source.LoadLatestSchema();

        YElement element = new YElement("Clone");
        // Save fills the element in place. Its return value, null when the node ends up without
        // attributes, is not needed, because Load reads the element itself.
        Save(source, element);

        // The clone shares this shape's collection. Its used flag starts false, so the
        // AddRangeAttributeItem calls made during its Load report nothing to the fabric piece.
        var destination = new Data.PatternData.Shape.SingleShapeData(shapeCollection)
        {
            isUsedFlagActive = false
        };
        // Because IoStatus marks loading or cloning, Load assigns fields directly.
        // AddAdditionalShapeElement then appends elements without undo tasks,
        // SingleShapeChangedMessage, collection events or modify messages.
        destination.Load(element);

        // beim Clone ist der neue Key immer empty
        destination.key = Key16.Empty;

        // These calls go through this shape, not the clone, and name the clone as the source. Each
        // range attribute's color, fill element and fill pattern element is registered as used by
        // the clone, with an empty key as the old value. They only take effect while this shape's
        // own used flag is active.
        foreach (var item in destination.RangeAttributeItems)
        {
            UpdateTableUsed(Key16.Empty, item.ColorKey, TableKind.Color, destination);
            UpdateModuleUsed(KeKey16.Empty, item.FillElement, destination);
            UpdatePatternElementUsed(Key16.Empty, item.FillPatternElement, destination);
        }

        // The clone's shape lines are matched by key to this shape's lines. Each matched clone
        // line takes this line's end position in stitches, its shape line keys and its stepping
        // lists in centimeters and stitches. A clone line whose key has no counterpart here keeps
        // what Load gave it.
        foreach (var item in destination.TableShapeLine)
        {
            if (tableShapeLine.ContainsKey(item.Key))
            {
                var line = tableShapeLine[item.Key];
                item.RasterizeInformation.EndPosInStitches = line.RasterizeInformation.EndPosInStitches;
                item.RasterizeInformation.ShapeLineKeys = line.RasterizeInformation.ShapeLineKeys;
                item.RasterizeInformation.SteppingsInCm = line.RasterizeInformation.SteppingsInCm;
                item.RasterizeInformation.SteppingsInStitches = line.RasterizeInformation.SteppingsInStitches;
            }
        }

        // Cleared only when this call set it, so an enclosing load keeps its marker.
        if (!isLoadingOrCloningActive)
        {
            IoStatus.IsLoadingOrCloningActive = false;
        }

        // The clone's used flag goes on only after Load and the registration loop. The transaction
        // manager resumes last, so all of the copying runs while recording is paused.
        destination.isUsedFlagActive = true;
        TransactionManagerInstance.ResumeTransaction();

        return destination;
    }

    /// <summary>
    /// Raised by FireChangedEvent once per changed property. SetDimension raises it twice, first
    /// with Width and then with Height.
    /// </summary>
    public event EventHandler<EventArgs<SingleShapeProperties>> Changed
    {
        add => changedEvent.Add(value);
        remove => changedEvent.Remove(value);
    }

    /// <summary>
    /// Raised with Added or Removed and the element concerned, for additional elements only. A
    /// change of the base element is announced through Changed with BaseShapeElement instead.
    /// </summary>
    public event EventHandler<EventArgs<SingleShapeShapeElementsChangeType, IShapeElementData>> ShapeElementsCollectionChanged
    {
        add => shapeElementsCollectionChangedEvent.Add(value);
        remove => shapeElementsCollectionChangedEvent.Remove(value);
    }

    ISingleShapeMetaData ISingleShapeData.MetaData => metaData;

    internal SingleShapeMetaData MetaData => metaData;

    IPatternProjectData ISingleShapeData.PatternProject => shapeCollection.PatternProject;

    [NotNull]
    internal PatternProjectData PatternProject => shapeCollection.PatternProject;

    /// <summary>
    /// The name comes from the fabric piece table item. When fabricPieceKey is not in the Grading
    /// table, the name is the empty string.
    /// </summary>
    internal string Name => TableItemFabricPiece != null ? TableItemFabricPiece.Name : string.Empty;

    [XmlIgnore]
    IShapeCollection ISingleShapeData.ShapeCollection => shapeCollection;

    /// <summary>
    /// The setter only swaps the reference: it records no undo task, raises no event and does not
    /// call SetModified. Afterwards PatternProject, TableItemFabricPiece and all used-information
    /// forwarding resolve through the new collection.
    /// </summary>
    [XmlIgnore]
    [NotNull]
    internal ShapeCollection ShapeCollection
    {
        get => shapeCollection;
        set => shapeCollection = value;
    }

    public Guid Id => id;

    /// <summary>
    /// Without an argument, a new random Guid is drawn. The change records no undo task, raises no
    /// event and does not mark the collection modified.
    /// </summary>
    public void ChangeIdentity(Guid? newGuid = null)
    {
        id = newGuid ?? Guid.NewGuid();
    }

    /// <summary>
    /// A change is detected by comparing Key.Key only. The undo task is recorded with the old value
    /// before the field is overwritten; then the collection is marked modified and Changed is
    /// raised. The simple setters below follow the same order, and Process calls them on undo and
    /// redo.
    /// </summary>
    public Key16 Key
    {
        get => key;
        set
        {
            if (key.Key != value.Key)
            {
                AddTransactionTask(key, value, SingleShapeProperties.Key);

                key = value;

                this.SetModified();
                FireChangedEvent(SingleShapeProperties.Key);
            }
        }
    }

    /// <summary>
    /// Stored as s1 when not 0. Otherwise it behaves like Key, comparing the int directly.
    /// </summary>
    public int SortIndex
    {
        get => sortIndex;
        set
        {
            if (sortIndex != value)
            {
                AddTransactionTask(sortIndex, value, SingleShapeProperties.SortIndex);

                sortIndex = value;

                this.SetModified();
                FireChangedEvent(SingleShapeProperties.SortIndex);
            }
        }
    }

    /// <summary>
    /// Selects the fabric piece this shape belongs to. Changing it redirects TableItemFabricPiece,
    /// Name and all used-information forwarding to another table item. The setter only swaps the
    /// key; references are reported by UpdateUsedInformation and the Update...Used forwarders.
    /// </summary>
    public Key16 FabricPieceKey
    {
        get => fabricPieceKey;
        set
        {
            if (fabricPieceKey.Key != value.Key)
            {
                AddTransactionTask(fabricPieceKey, value, SingleShapeProperties.FabricPieceKey);

                fabricPieceKey = value;
                this.SetModified();
                FireChangedEvent(SingleShapeProperties.FabricPieceKey);
            }
        }
    }

    /// <summary>
    /// Reads the Grading fabric piece table by key, without the presence check that the internal
    /// property makes. The setter stores only value.Key, through FabricPieceKey, so the change
    /// records undo and raises Changed.
    /// </summary>
    [XmlIgnore]
    ITableItemRefFabricPiece ISingleShapeData.TableItemFabricPiece
    {
        get => shapeCollection.Grading.TableFabricPiece[fabricPieceKey];
        set => FabricPieceKey = value.Key;
    }

    /// <summary>
    /// Returns null when fabricPieceKey is not in the Grading table. The forwarders below call it
    /// with ?., so a shape without a matching fabric piece reports no references at all.
    /// </summary>
    [XmlIgnore]
    internal TableItemRefFabricPiece TableItemFabricPiece => !shapeCollection.Grading.TableFabricPiece.ContainsKey(fabricPieceKey)
                    ? null
                    : (TableItemRefFabricPiece)shapeCollection.Grading.TableFabricPiece[fabricPieceKey];

    /// <summary>
    /// Marks the owning collection as modified, not the shape alone. The setters reach this method
    /// through this.SetModified().
    /// </summary>
    public void SetModified()
    {
        shapeCollection.SetModified();
    }

    /// <summary>
    /// Reports a change of a referenced element from oldValue to newValue to the fabric piece item,
    /// with source naming the object that holds the reference. Nothing happens while
    /// isUsedFlagActive is false or when the fabric piece is missing. The other forwarders below
    /// follow the same rule.
    /// </summary>
    public void UpdateModuleUsed(UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue, IDataContract source)
    {
        if (isUsedFlagActive) TableItemFabricPiece?.UpdateModuleUsed(oldValue, newValue, source);
    }

    /// <summary>
    /// Same gate as UpdateModuleUsed, for color arrangements.
    /// </summary>
    public void UpdateColorArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
        if (isUsedFlagActive) TableItemFabricPiece?.UpdateColorArrangementUsed(oldValue, newValue, source);
    }

    /// <summary>
    /// Same gate as UpdateModuleUsed, for module arrangements.
    /// </summary>
    public void UpdateModuleArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
        if (isUsedFlagActive) TableItemFabricPiece?.UpdateModuleArrangementUsed(oldValue, newValue, source);
    }

    /// <summary>
    /// Same gate, for pattern elements. AddRangeAttributeItem, RemoveRangeAttributeItem and
    /// PhxClone call it with an empty key on one side.
    /// </summary>
    public void UpdatePatternElementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
        if (isUsedFlagActive) TableItemFabricPiece?.UpdatePatternElementUsed(oldValue, newValue, source);
    }

    /// <summary>
    /// Same gate, for yarn references identified by YarnKey.
    /// </summary>
    public void UpdateYarnElementUsed(YarnKey oldValue, YarnKey newValue, IDataContract source)
    {
        if (isUsedFlagActive) TableItemFabricPiece?.UpdateYarnElementUsed(oldValue, newValue, source);
    }

    /// <summary>
    /// One-way switch: after this call, every forwarder and UpdateUsedInformation on this shape do
    /// nothing. Nothing in this class sets the flag back to true for the same instance.
    /// </summary>
    public void DisableUsedFlags()
    {
        isUsedFlagActive = false;
    }

    /// <summary>
    /// Registers every reference this shape holds, each as a change from an empty key, so it adds
    /// use entries rather than moving them. It runs only when the fabric piece exists and the used
    /// flag is on, and then calls the fabric piece item directly. References held as ids, and color
    /// keys equal to 0, are skipped. Range attribute items are not visited; AddRangeAttributeItem
    /// registers them when they are added.
    /// </summary>
    public void UpdateUsedInformation()
    {
        var fabricPieceItem = TableItemFabricPiece;

        if (fabricPieceItem is not null && isUsedFlagActive)
        {
            // For each shape element, the source passed on is its FillOptionsRef, not the element
            // or this shape. The base element comes first, then the additional ones in list order.
            foreach (var shapeElement in AllShapeElements)
            {
                if (shapeElement.FillOptionsRef.BorderColorKey.Key != 0)
                {
                    fabricPieceItem.UpdateTableUsed(Key16.Empty, shapeElement.FillOptionsRef.BorderColorKey, TableKind.Color, shapeElement.FillOptionsRef);
                }
                if (shapeElement.FillOptionsRef.FillColorKey.Key != 0)
                {
                    fabricPieceItem.UpdateTableUsed(Key16.Empty, shapeElement.FillOptionsRef.FillColorKey, TableKind.Color, shapeElement.FillOptionsRef);
                }
                if (shapeElement.FillOptionsRef.BorderElement.IsKey)
                {
                    fabricPieceItem.UpdateModuleUsed(KeKey16.Empty, shapeElement.FillOptionsRef.BorderElement, shapeElement.FillOptionsRef);
                }
                if (shapeElement.FillOptionsRef.FillElement.IsKey)
                {
                    fabricPieceItem.UpdateModuleUsed(KeKey16.Empty, shapeElement.FillOptionsRef.FillElement, shapeElement.FillOptionsRef);
                }
                if (shapeElement.FillOptionsRef.FillPatternElement.IsKey)
                {
                    fabricPieceItem.UpdatePatternElementUsed(Key16.Empty, shapeElement.FillOptionsRef.FillPatternElement.Key, shapeElement.FillOptionsRef);
                }
            }

            // The shape's own fill color, fill element and fill pattern element are registered
            // with this shape as the source.
            if (FillColorKey.Key != 0)
            {
                fabricPieceItem.UpdateTableUsed(Key16.Empty, FillColorKey, TableKind.Color, this);
            }
            if (FillKnittingElementOrNeedleAction.IsKey)
            {
                fabricPieceItem.UpdateModuleUsed(KeKey16.Empty, FillKnittingElementOrNeedleAction, this);
            }
            if (FillPatternElement.IsKey)
            {
                fabricPieceItem.UpdatePatternElementUsed(Key16.Empty, FillPatternElement.Key, this);
            }

            // Lines and then marks register themselves through their tables' AddToUsedInformation,
            // one call per item.
            foreach (var item in TableShapeLine)
            {
                TableShapeLine.AddToUsedInformation(item);
            }
            foreach (var item in TableShapeMark)
            {
                TableShapeMark.AddToUsedInformation(item);
            }
        }
    }

    /// <summary>
    /// The table form of the forwarders; targetTableKind selects the table, and every call made in
    /// this class passes Color.
    /// </summary>
    public void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source)
    {
        if (isUsedFlagActive) TableItemFabricPiece?.UpdateTableUsed(oldKey, newKey, targetTableKind, source);
    }

    ITableRefShapeLine ISingleShapeData.TableShapeLine => tableShapeLine;

    [NotNull]
    internal TableRefShapeLine TableShapeLine => tableShapeLine;

    ITableRefShapeMark ISingleShapeData.TableShapeMark => tableShapeMark;

    [NotNull]
    internal TableRefShapeMark TableShapeMark => tableShapeMark;

    /// <summary>
    /// Changes both sizes at once. When either size differs, undo tasks are recorded for both. For
    /// example, changing width from 100 to 120 with height 80 also records a height task from 80 to
    /// 80. Changed is raised for Width and then Height, after the optional Dimension message.
    /// </summary>
    public void SetDimension(int newWidth, int newHeight)
    {
        if (width != newWidth || height != newHeight)
        {
            // Process replays each task by calling SetDimension with the other size's current
            // value. Undoing the pair above runs SetDimension(100, Height) for the width task and
            // SetDimension(Width, 80) for the height task; whichever of the two runs second
            // changes nothing.
            AddTransactionTask(width, newWidth, SingleShapeProperties.Width);
            AddTransactionTask(height, newHeight, SingleShapeProperties.Height);

            width = newWidth;
            height = newHeight;

            // The Dimension message goes through EventAggregator only when data change events are
            // enabled in the application configuration. The Changed events below are raised in
            // either case.
            if (ApplicationConfiguration.IsDataChangeEventEnabled)
            {
                EventAggregator.Publish(new SingleShapeChangedMessage(this, SingleShapeChangedMessage.ChangeKind.Dimension));
            }

            FireChangedEvent(SingleShapeProperties.Width);
            FireChangedEvent(SingleShapeProperties.Height);
        }
    }

    /// <summary>
    /// Searches three places for a reference to patternElement and returns true at the first hit.
    /// These are the fill pattern element of every shape element, the pattern element of every free
    /// mark, and the pattern element of every mark listed by a shape line. Empty references are
    /// skipped.
    /// </summary>
    public bool IsUsing(IPatternElementData patternElement)
    {
        foreach (var item in AllShapeElements)
        {
            if (!item.FillOptionsRef.FillPatternElement.IsEmpty)
            {
                // A reference that holds an id matches by Id, and one that holds a key matches by
                // Key.Key. An id reference is therefore never compared with the element's key, and
                // a key reference never with its id.
                if (item.FillOptionsRef.FillPatternElement.IsId && item.FillOptionsRef.FillPatternElement.Id == patternElement.Id) { return true; }
                if (item.FillOptionsRef.FillPatternElement.IsKey && item.FillOptionsRef.FillPatternElement.Key.Key == patternElement.Key.Key) { return true; }
            }
        }

        // Only marks of kind Free are checked here; marks of other kinds count only when a shape
        // line lists their key, in the loop below. In both loops, only marks whose content kind is
        // PatternElement are compared.
        foreach (var item in tableShapeMark.Where(mark => mark.ShapeMarkKind == ShapeMarkKind.Free).Cast<TableItemRefShapeMark>())
        {
            if (item.MarkContentKind == MarkContentKind.PatternElement)
            {
                if (!item.PatternElement.IsEmpty)
                {
                    if (item.PatternElement.IsId && item.PatternElement.Id == patternElement.Id) { return true; }
                    if (item.PatternElement.IsKey && item.PatternElement.Key.Key == patternElement.Key.Key) { return true; }
                }
            }
        }

        foreach (var item in tableShapeLine)
        {
            // Each key in ShapeMarkKeys is looked up in the mark table. A mark listed by several
            // lines is therefore checked once per line.
            foreach (var markItem in item.ShapeMarkKeys.Select(mark => tableShapeMark[mark]).Cast<TableItemRefShapeMark>())
            {
                if (markItem.MarkContentKind == MarkContentKind.PatternElement)
                {
                    if (!markItem.PatternElement.IsEmpty)
                    {
                        if (markItem.PatternElement.IsId && markItem.PatternElement.Id == patternElement.Id) { return true; }
                        if (markItem.PatternElement.IsKey && markItem.PatternElement.Key.Key == patternElement.Key.Key) { return true; }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// In Grading input, the value is scaled by StitchDensityX / StitchDensityTo before rounding;
    /// in any other input type it is rounded as given. Rounding is away from zero. With the
    /// defaults 30 and 10, 2.5 becomes 7.5 and then 8, and -2.5 becomes -8. Outside Grading, 2.5
    /// gives 3.
    /// </summary>
    public int XValueToStitches(double value)
    {
        return ShapeInputType == ShapeInputType.Grading
                    ? (int)Math.Round(value * (StitchDensityX / StitchDensityTo), MidpointRounding.AwayFromZero)
                    : (int)Math.Round(value, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// Same as XValueToStitches, using StitchDensityY. With Y = 45 and To = 10 in Grading input,
    /// 3.0 becomes 13.5 and then 14.
    /// </summary>
    public int YValueToStitches(double value)
    {
        return ShapeInputType == ShapeInputType.Grading
                    ? (int)Math.Round(value * (StitchDensityY / StitchDensityTo), MidpointRounding.AwayFromZero)
                    : (int)Math.Round(value, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// Read-only. Both sizes change only through SetDimension, which records undo for them.
    /// </summary>
    public int Width => width;

    public int Height => height;

    /// <summary>
    /// Besides the usual undo task, modify mark and Changed event, a change publishes an InputType
    /// SingleShapeChangedMessage carrying the new value, when data change events are enabled. The
    /// type decides whether XValueToStitches and YValueToStitches scale by the densities.
    /// </summary>
    public ShapeInputType ShapeInputType
    {
        get => shapeInputType;
        set
        {
            if (shapeInputType != value)
            {
                AddTransactionTask(shapeInputType, value, SingleShapeProperties.ShapeInputType);

                shapeInputType = value;

                if (ApplicationConfiguration.IsDataChangeEventEnabled)
                {
                    EventAggregator.Publish(new SingleShapeChangedMessage(this, SingleShapeChangedMessage.ChangeKind.InputType, value));
                }

                this.SetModified();
                FireChangedEvent(SingleShapeProperties.ShapeInputType);
            }
        }
    }

    /// <summary>
    /// Stored as t1 only when it differs from Vertical, its initial value. Load parses the text
    /// back with Enum.TryParse.
    /// </summary>
    public FirstWideningAfterStartSteppingLogic FirstWideningAfterStartSteppingLogic
    {
        get => firstWideningAfterStartSteppingLogic;
        set
        {
            if (firstWideningAfterStartSteppingLogic != value)
            {
                AddTransactionTask(firstWideningAfterStartSteppingLogic, value, SingleShapeProperties.SteppingLogic);
                firstWideningAfterStartSteppingLogic = value;
                this.SetModified();
                FireChangedEvent(SingleShapeProperties.SteppingLogic);
            }
        }
    }

    /// <summary>
    /// The change test uses double.Equals, so setting NaN over NaN counts as no change, unlike with
    /// ==.
    /// </summary>
    public double StitchDensityX
    {
        get => stitchDensityX;
        set
        {
            if (!stitchDensityX.Equals(value))
            {
                AddTransactionTask(stitchDensityX, value, SingleShapeProperties.StitchDensityX);

                stitchDensityX = value;
                this.SetModified();
                FireChangedEvent(SingleShapeProperties.StitchDensityX);
            }
        }
    }

    /// <summary>
    /// Vertical counterpart of StitchDensityX, used by YValueToStitches.
    /// </summary>
    public double StitchDensityY
    {
        get => stitchDensityY;
        set
        {
            if (!stitchDensityY.Equals(value))
            {
                AddTransactionTask(stitchDensityY, value, SingleShapeProperties.StitchDensityY);

                stitchDensityY = value;
                this.SetModified();
                FireChangedEvent(SingleShapeProperties.StitchDensityY);
            }
        }
    }

    /// <summary>
    /// Divisor in both Grading conversions and the base of CalculatedStitchDensityToInch.
    /// </summary>
    public double StitchDensityTo
    {
        get => stitchDensityTo;
        set
        {
            if (!stitchDensityTo.Equals(value))
            {
                AddTransactionTask(stitchDensityTo, value, SingleShapeProperties.StitchDensityTo);

                stitchDensityTo = value;
                this.SetModified();
                FireChangedEvent(SingleShapeProperties.StitchDensityTo);
            }
        }
    }

    /// <summary>
    /// Derived from StitchDensityTo: the getter divides by 2.54 and the setter multiplies by it. To
    /// = 10 reads as about 3.937, and writing 4 stores 10.16. The setter goes through
    /// StitchDensityTo, so it records undo and raises Changed for StitchDensityTo. The property is
    /// excluded from XML serialization.
    /// </summary>
    [XmlIgnore]
    public double CalculatedStitchDensityToInch
    {
        get => StitchDensityTo / 2.54;
        set => StitchDensityTo = value * 2.54;
    }

    /// <summary>
    /// Stored as t5 when not 0, with undo and events as for the other setters.
    /// </summary>
    public short UnevenNumberedWidth
    {
        get => unevenNumberedWidth;
        set
        {
            if (unevenNumberedWidth != value)
            {
                AddTransactionTask(unevenNumberedWidth, value, SingleShapeProperties.UnevenNumberedWidth);

                unevenNumberedWidth = value;

                this.SetModified();
                FireChangedEvent(SingleShapeProperties.UnevenNumberedWidth);
            }
        }
    }

    /// <summary>
    /// Compared with the type's != operator. UpdateUsedInformation registers it only when it holds
    /// a key. Save writes it as t9 when it is not empty, and Load parses it back with
    /// UnionKeKeyOrId.TryParse, so its written text must be one that TryParse accepts.
    /// </summary>
    public UnionKeKeyOrId FillKnittingElementOrNeedleAction
    {
        get => fillKnittingElementOrNeedleAction;
        set
        {
            if (fillKnittingElementOrNeedleAction != value)
            {
                AddTransactionTask(fillKnittingElementOrNeedleAction, value, SingleShapeProperties.FillKnittingElementOrNeedleAction);

                fillKnittingElementOrNeedleAction = value;

                this.SetModified();
                FireChangedEvent(SingleShapeProperties.FillKnittingElementOrNeedleAction);
            }
        }
    }

    /// <summary>
    /// Same pattern for the shape-wide fill pattern element, stored in the n7 attribute and parsed
    /// back with UnionKeyOrId.TryParse.
    /// </summary>
    public UnionKeyOrId FillPatternElement
    {
        get => fillPatternElement;
        set
        {
            if (fillPatternElement != value)
            {
                AddTransactionTask(fillPatternElement, value, SingleShapeProperties.FillPatternElement);

                fillPatternElement = value;

                this.SetModified();
                FireChangedEvent(SingleShapeProperties.FillPatternElement);
            }
        }
    }

    ISingleShapeStartData ISingleShapeData.Start => start;

    [NotNull]
    internal SingleShapeStartData Start => start;

    /// <summary>
    /// Compared by Key.Key and stored as u0 when not 0. Load registers the loaded value directly
    /// with the collection's UsedInformation.
    /// </summary>
    public Key16 FillColorKey
    {
        get => fillColorKey;
        set
        {
            if (fillColorKey.Key != value.Key)
            {
                AddTransactionTask(fillColorKey, value, SingleShapeProperties.FillColorKey);

                fillColorKey = value;
                this.SetModified();
                FireChangedEvent(SingleShapeProperties.FillColorKey);
            }
        }
    }

    /// <summary>
    /// Key 0 means no color: the getter returns null without touching the color table. Assigning
    /// null stores Key16.Empty through FillColorKey, with the usual undo task.
    /// </summary>
    [XmlIgnore]
    public ITableItemRefColor FillColorTableItem
    {
        get => fillColorKey.Key == 0 ? null : shapeCollection.PatternProject.TableColor[fillColorKey];
        set => FillColorKey = value is null ? Key16.Empty : value.Key;
    }

    /// <summary>
    /// Returns the current counter and then advances it, so a new shape hands out 0, 1, 2 and so
    /// on. The counter is not part of undo.
    /// </summary>
    internal uint GetNextUniqueMarkCount()
    {
        var counter = nextUniqueMarkCounter;
        nextUniqueMarkCounter++;
        return counter;
    }

    /// <summary>
    /// Raises Changed first. Then, unless loading or cloning is active, it announces the fabric
    /// piece item as modified through EventAggregator.MultiPublish. The message carries whatever
    /// TableItemFabricPiece returns, which is null when the fabric piece key is not in the table.
    /// </summary>
    private void FireChangedEvent(SingleShapeProperties property)
    {
        changedEvent.FireEvent(this, new EventArgs<SingleShapeProperties>(property));

        if (!IoStatus.IsLoadingOrCloningActive)
        {
            EventAggregator.MultiPublish(new TableItemModifyMessage(TableItemFabricPiece));
        }
    }

    /// <summary>
    /// Same two steps, for the shape element collection event.
    /// </summary>
    private void FireShapeElementsCollectionChangedEvent(SingleShapeShapeElementsChangeType changeType, IShapeElementData item)
    {
        shapeElementsCollectionChangedEvent.FireEvent(this, new EventArgs<SingleShapeShapeElementsChangeType, IShapeElementData>(changeType, item));

        if (!IoStatus.IsLoadingOrCloningActive)
        {
            EventAggregator.MultiPublish(new TableItemModifyMessage(TableItemFabricPiece));
        }
    }

    /// <summary>
    /// Same two steps, for the range attribute item event.
    /// </summary>
    private void FireRangeAttributeItemsCollectionChangedEvent(RangeAttributeItemsChangeType changeType, IRangeAttributeItem item)
    {
        rangeAttributesCollectionChangedEvent.FireEvent(this, new EventArgs<RangeAttributeItemsChangeType, IRangeAttributeItem>(changeType, item));
        if (!IoStatus.IsLoadingOrCloningActive)
        {
            EventAggregator.MultiPublish(new TableItemModifyMessage(TableItemFabricPiece));
        }
    }

    /// <summary>
    /// Replays one recorded undo task. The outer switch picks the branch by the enum type of the
    /// task's Property, and the inner switch by its value. Undo applies OldValue; any other process
    /// type applies NewValue. Values go through the normal setters and add or remove methods, so
    /// the change checks, AddTransactionTask and events run again. An unknown value of a known enum
    /// throws ArgumentOutOfRangeException; a Property of any other enum type is ignored.
    /// </summary>
    public virtual void Process(Data.PatternData.IDataTaskRef dataTaskRef, ProcessType processType)
    {
        switch (dataTaskRef.Property)
        {
            case SingleShapeProperties property:

                switch (property)
                {
                    // Each as-cast expects the value type that the setter passed to
                    // AddTransactionTask. A task of another type makes the cast yield null, and
                    // reading OldValue or NewValue then throws NullReferenceException.
                    case SingleShapeProperties.SortIndex:
                        SortIndex = processType == ProcessType.Undo
                            ? (dataTaskRef as IDataTaskRef<int>).OldValue
                            : (dataTaskRef as IDataTaskRef<int>).NewValue;
                        break;
                    case SingleShapeProperties.Key:
                        Key = processType == ProcessType.Undo
                            ? (dataTaskRef as IDataTaskRef<Key16>).OldValue
                            : (dataTaskRef as IDataTaskRef<Key16>).NewValue;
                        break;
                    case SingleShapeProperties.FabricPieceKey:
                        FabricPieceKey = processType == ProcessType.Undo
                            ? (dataTaskRef as IDataTaskRef<Key16>).OldValue
                            : (dataTaskRef as IDataTaskRef<Key16>).NewValue;
                        break;
                    case SingleShapeProperties.ShapeInputType:
                        ShapeInputType = processType == ProcessType.Undo
                            ? (dataTaskRef as IDataTaskRef<ShapeInputType>).OldValue
                            : (dataTaskRef as IDataTaskRef<ShapeInputType>).NewValue;
                        break;
                    case SingleShapeProperties.SteppingLogic:
                        FirstWideningAfterStartSteppingLogic = processType == ProcessType.Undo
                            ? (dataTaskRef as IDataTaskRef<FirstWideningAfterStartSteppingLogic>).OldValue
                            : (dataTaskRef as IDataTaskRef<FirstWideningAfterStartSteppingLogic>).NewValue;
                        break;
                    case SingleShapeProperties.StitchDensityX:
                        StitchDensityX = processType == ProcessType.Undo
                            ? (dataTaskRef as IDataTaskRef<double>).OldValue
                            : (dataTaskRef as IDataTaskRef<double>).NewValue;
                        break;
                    case SingleShapeProperties.StitchDensityY:
                        StitchDensityY = processType == ProcessType.Undo
                            ? (dataTaskRef as IDataTaskRef<double>).OldValue
                            : (dataTaskRef as IDataTaskRef<double>).NewValue;
                        break;
                    case SingleShapeProperties.StitchDensityTo:
                        StitchDensityTo = processType == ProcessType.Undo
                            ? (dataTaskRef as IDataTaskRef<double>).OldValue
                            : (dataTaskRef as IDataTaskRef<double>).NewValue;
                        break;
                    case SingleShapeProperties.UnevenNumberedWidth:
                        UnevenNumberedWidth = processType == ProcessType.Undo
                            ? (dataTaskRef as IDataTaskRef<short>).OldValue
                            : (dataTaskRef as IDataTaskRef<short>).NewValue;
                        break;
                    case SingleShapeProperties.FillKnittingElementOrNeedleAction:
                        FillKnittingElementOrNeedleAction = processType == ProcessType.Undo
                            ? (dataTaskRef as IDataTaskRef<UnionKeKeyOrId>).OldValue
                            : (dataTaskRef as IDataTaskRef<UnionKeKeyOrId>).NewValue;
                        break;
                    case SingleShapeProperties.FillPatternElement:
                        FillPatternElement = processType == ProcessType.Undo
                            ? (dataTaskRef as IDataTaskRef<UnionKeyOrId>).OldValue
                            : (dataTaskRef as IDataTaskRef<UnionKeyOrId>).NewValue;
                        break;
                    case SingleShapeProperties.FillColorKey:
                        FillColorKey = processType == ProcessType.Undo
                            ? (dataTaskRef as IDataTaskRef<Key16>).OldValue
                            : (dataTaskRef as IDataTaskRef<Key16>).NewValue;
                        break;
                    // Width and Height are replayed one size at a time, pairing the recorded size
                    // with the other size's current value.
                    case SingleShapeProperties.Width:
                        var newWidth = processType == ProcessType.Undo
                            ? (dataTaskRef as IDataTaskRef<int>).OldValue
                            : (dataTaskRef as IDataTaskRef<int>).NewValue;
                        SetDimension(newWidth, Height);
                        break;
                    case SingleShapeProperties.Height:
                        var newHeight = processType == ProcessType.Undo
                            ? (dataTaskRef as IDataTaskRef<int>).OldValue
                            : (dataTaskRef as IDataTaskRef<int>).NewValue;
                        SetDimension(Width, newHeight);
                        break;
                    // The setter records its own undo task and raises Changed, unless loading or
                    // cloning is active.
                    case SingleShapeProperties.BaseShapeElement:
                        BaseShapeElement = processType == ProcessType.Undo
                            ? (dataTaskRef as IDataTaskRef<IShapeElementData>).OldValue
                            : (dataTaskRef as IDataTaskRef<IShapeElementData>).NewValue;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                break;

            case SingleShapeShapeElementsChangeType property:

                switch (property)
                {
                    // Undoing an addition removes the element again. Redoing it re-adds the
                    // element with changeKey false, so it keeps its key instead of getting a fresh
                    // one. Tasks that carry a null element are skipped.
                    case SingleShapeShapeElementsChangeType.Added:

                        if ((dataTaskRef as IDataTaskRef<IShapeElementData>).NewValue is not null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                RemoveAdditionalShapeElement((dataTaskRef as IDataTaskRef<IShapeElementData>).NewValue);
                            }
                            else
                            {
                                AddAdditionalShapeElement((dataTaskRef as IDataTaskRef<IShapeElementData>).NewValue, false);
                            }
                        }

                        break;

                    // Undoing a removal re-adds the removed element and keeps its key. Redoing
                    // removes it again, which also deletes its shape lines from the line table.
                    case SingleShapeShapeElementsChangeType.Removed:

                        if ((dataTaskRef as IDataTaskRef<IShapeElementData>).OldValue is not null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                AddAdditionalShapeElement((dataTaskRef as IDataTaskRef<IShapeElementData>).OldValue, false);
                            }
                            else
                            {
                                RemoveAdditionalShapeElement((dataTaskRef as IDataTaskRef<IShapeElementData>).OldValue);
                            }
                        }

                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                break;

            case RangeAttributeItemsChangeType property:

                switch (property)
                {
                    // Range items mirror the shape elements: undoing Added removes the item, and
                    // undoing Removed adds it back. In both directions, the add and remove methods
                    // update the used references.
                    case RangeAttributeItemsChangeType.Added:

                        if ((dataTaskRef as IDataTaskRef<IRangeAttributeItem>).NewValue is not null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                RemoveRangeAttributeItem((dataTaskRef as IDataTaskRef<IRangeAttributeItem>).NewValue);
                            }
                            else
                            {
                                AddRangeAttributeItem((dataTaskRef as IDataTaskRef<IRangeAttributeItem>).NewValue);
                            }
                        }

                        break;

                    case RangeAttributeItemsChangeType.Removed:

                        if ((dataTaskRef as IDataTaskRef<IRangeAttributeItem>).OldValue is not null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                AddRangeAttributeItem((dataTaskRef as IDataTaskRef<IRangeAttributeItem>).OldValue);
                            }
                            else
                            {
                                RemoveRangeAttributeItem((dataTaskRef as IDataTaskRef<IRangeAttributeItem>).OldValue);
                            }
                        }

                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
                break;
        }
    }

    /// <summary>
    /// Fügt dem Transaction-Manager eine Task hinzu falls die Transaktion aktiv ist
    /// </summary>
    private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
        // TransactionManagerAccess.Instance may be null, and then nothing is recorded. The enum
        // passed as property is what Process later switches on: its type selects the outer case
        // and its value the inner one.
        TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
    }

    #region RangeAttributes
    /// <summary>
    /// Raised by FireRangeAttributeItemsCollectionChangedEvent with Added or Removed and the item.
    /// </summary>
    public event EventHandler<EventArgs<RangeAttributeItemsChangeType, IRangeAttributeItem>> RangeAttributeItemsCollectionChanged
    {
        add => rangeAttributesCollectionChangedEvent.Add(value);
        remove => rangeAttributesCollectionChangedEvent.Remove(value);
    }

    IReadOnlyList<IRangeAttributeItem> ISingleShapeData.RangeAttributeItems => rangeAttributeItems;

    internal IReadOnlyList<Data.PatternData.Shape.RangeAttributeItem> RangeAttributeItems => rangeAttributeItems;

    /// <summary>
    /// Creates an item owned by this shape without adding it; it appears in RangeAttributeItems
    /// only after AddRangeAttributeItem.
    /// </summary>
    IRangeAttributeItem ISingleShapeData.CreateRangeAttributeItem()
    {
        return new Data.PatternData.Shape.RangeAttributeItem(this);
    }

    /// <summary>
    /// Same as the interface form, but returns the concrete type.
    /// </summary>
    public Data.PatternData.Shape.RangeAttributeItem CreateRangeAttributeItem()
    {
        return new Data.PatternData.Shape.RangeAttributeItem(this);
    }

    /// <summary>
    /// Attaches the item: sets its owner and reports its color, fill element and fill pattern
    /// element as newly used. It then appends the item, records an Added undo task and raises the
    /// collection event. The used reports are gated by isUsedFlagActive. The list is not checked
    /// first, so adding the same item twice lists it twice and reports its references twice.
    /// </summary>
    public void AddRangeAttributeItem(IRangeAttributeItem item)
    {
        var rangeAttributeItem = (Data.PatternData.Shape.RangeAttributeItem)item;

        rangeAttributeItem.SingleShape = this;
        UpdateTableUsed(Key16.Empty, rangeAttributeItem.ColorKey, TableKind.Color, this);
        UpdateModuleUsed(KeKey16.Empty, rangeAttributeItem.FillElement, this);
        UpdatePatternElementUsed(Key16.Empty, rangeAttributeItem.FillPatternElement, this);

        rangeAttributeItems.Add(rangeAttributeItem);

        // The undo task and the collection event do not depend on IoStatus; only the modify
        // message inside the Fire method does.
        AddTransactionTask<IRangeAttributeItem>(null, item, RangeAttributeItemsChangeType.Added);
        FireRangeAttributeItemsCollectionChangedEvent(RangeAttributeItemsChangeType.Added, rangeAttributeItem);
    }

    /// <summary>
    /// An item not in the list is ignored. Otherwise the item is removed first, its three
    /// references are reported as changing back to empty keys, and its owner is cleared. A Removed
    /// task holding the item as old value lets Process add it back on undo.
    /// </summary>
    public void RemoveRangeAttributeItem(IRangeAttributeItem item)
    {
        var rangeAttributeItem = (Data.PatternData.Shape.RangeAttributeItem)item;
        if (rangeAttributeItems.Contains(rangeAttributeItem))
        {
            rangeAttributeItems.Remove(rangeAttributeItem);

            UpdateTableUsed(rangeAttributeItem.ColorKey, Key16.Empty, TableKind.Color, this);
            UpdateModuleUsed(rangeAttributeItem.FillElement, KeKey16.Empty, this);
            UpdatePatternElementUsed(rangeAttributeItem.FillPatternElement, Key16.Empty, this);

            rangeAttributeItem.SingleShape = null;

            AddTransactionTask<IRangeAttributeItem>(item, null, RangeAttributeItemsChangeType.Removed);
            FireRangeAttributeItemsCollectionChangedEvent(RangeAttributeItemsChangeType.Removed, rangeAttributeItem);
        }
    }

    /// <summary>
    /// Iterates over an array copy, because each RemoveRangeAttributeItem call shrinks the list and
    /// would break an enumeration of the list itself. Every removed item produces its own undo task
    /// and event.
    /// </summary>
    public void RemoveAllRangeAttributes()
    {
        foreach (var item in rangeAttributeItems.ToArray())
        {
            RemoveRangeAttributeItem(item);
        }
    }

    #endregion

    #region InoSave

    /// <summary>
    /// Writes the shape into targetNode in the format the schema selects for dataset004. Version -1
    /// returns null without writing; 8 is the only format written; any other number throws
    /// VersionNotFoundException. Scalar fields become attributes only when they differ from their
    /// zero or initial value. The shape elements, tables, metadata, start data and range items
    /// become child nodes.
    /// </summary>
    public YElement Save(IStorageSchema schema, YElement targetNode)
    {
        int selectedVersion = schema[StorageDataIdentifier.dataset004];

        switch (selectedVersion)
        {
            // Returns before touching targetNode, so the caller gets null and an unchanged node.
            case -1:
                return null;
            case 8:  // Es wird diese Version gespeichert
                if (sortIndex != 0) { targetNode.SetAttributeValue("s1", sortIndex); }
                if (key.Key != 0) { targetNode.SetAttributeValue("s2", (int)key.Key); }
                if (nextUniqueMarkCounter != 0) { targetNode.SetAttributeValue("s3", nextUniqueMarkCounter); }
                if (width != 0) { targetNode.SetAttributeValue("s4", width); }
                if (height != 0) { targetNode.SetAttributeValue("s5", height); }
                if (shapeInputType != 0) { targetNode.SetAttributeValue("s7", shapeInputType); }
                // Skipped only when id is Guid.Empty, which happens after ChangeIdentity with an
                // empty Guid or after a failed s9 parse in Load.
                if (id != Guid.Empty) { targetNode.SetAttributeValue("s9", id); }
                if (firstWideningAfterStartSteppingLogic != FirstWideningAfterStartSteppingLogic.Vertical) { targetNode.SetAttributeValue("t1", firstWideningAfterStartSteppingLogic); }
                if (!stitchDensityX.Equals(0)) { targetNode.SetAttributeValue("t2", stitchDensityX); }
                if (!stitchDensityY.Equals(0)) { targetNode.SetAttributeValue("t3", stitchDensityY); }
                if (!stitchDensityTo.Equals(0)) { targetNode.SetAttributeValue("t4", stitchDensityTo); }
                if (unevenNumberedWidth != 0) { targetNode.SetAttributeValue("t5", unevenNumberedWidth); }
                if (distanceLeftRight != 0) { targetNode.SetAttributeValue("t6", distanceLeftRight); }
                if (fabricPieceKey.Key != 0) { targetNode.SetAttributeValue("t8", (int)fabricPieceKey.Key); }
                if (!fillKnittingElementOrNeedleAction.IsEmpty) { targetNode.SetAttributeValue("t9", fillKnittingElementOrNeedleAction); }
                if (!fillPatternElement.IsEmpty) { targetNode.SetAttributeValue("n7", fillPatternElement); }
                if (fillColorKey.Key != 0) { targetNode.SetAttributeValue("u0", (int)fillColorKey.Key); }
                // AllShapeElements yields the base element first, so when a base exists it is
                // always the first n0 node; Load relies on that order to make it the base again.
                // If the shape has no base element, the first additional element is written first,
                // and Load turns it into the base.
                foreach (ShapeElementData item in AllShapeElements)
                {
                    targetNode.Add(item.Save(schema, new YElement("n0")));
                }
                targetNode.Add(tableShapeLine.Save(schema, new YElement("n1")));
                targetNode.Add(tableShapeMark.Save(schema, new YElement("n2")));
                targetNode.Add(metaData.Save(schema, new YElement("n3")));
                targetNode.Add(start.Save(schema, new YElement("n4")));
                // Range attribute items follow as n5 nodes, in list order. Load re-adds only those
                // whose KnittingRangeTypeKey is not 0.
                foreach (RangeAttributeItem item in rangeAttributeItems)
                {
                    targetNode.Add(item.Save(schema, new YElement("n5")));
                }

                // The version attribute v is added only when something was written, so a node
                // holding only child elements still carries it.
                if (targetNode.HasAttributes || targetNode.HasElements)
                {
                    targetNode.SetAttributeValue("v", selectedVersion);
                }

                break;
            default:
                throw new VersionNotFoundException(GetType().FullName + ": " + selectedVersion.ToString());
        }

        // The node is returned only when it has attributes. Because v is set whenever anything was
        // written, this holds for any non-empty node, and an entirely empty node gives null.
        return targetNode.HasAttributes ? targetNode : null;
    }

    /// <summary>
    /// Reads one shape node, dispatching on its version attribute. All attributes are read before
    /// any child node, so Key and the other scalars are set by the time children are processed. A
    /// bad attribute value is reported to FileReportWriter and loading continues. A child part
    /// whose Load fails makes this method return false at once, leaving what was read so far in
    /// place. After the switch, projects stored with a schema older than 3.5 get their shape lines
    /// patched.
    /// </summary>
    public bool Load(YElement node)
    {
        int? selectedVersion = node.VersionAttribute();
        switch (selectedVersion)
        {
            // A version of -1 is reported as WrongNode, and the method returns false without
            // reading anything.
            case -1:
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;

            // Format 3 has no key (s2), no unique mark counter (s3) and no separate line table.
            // Its switches have no default case, so unknown attributes and children, including the
            // v attribute, are skipped without a warning.
            case 3:
                for (var attributeKind = node.AttribIteratorXmlKindFirst(); (int)attributeKind != -1; attributeKind = node.AttribIteratorXmlKindNext())
                {
                    switch (attributeKind)
                    {
                        case XmlKind.s1:
                            if (!node.AttribIteratorValue(out sortIndex))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.s4:
                            if (!node.AttribIteratorValue(out width))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.s5:
                            if (!node.AttribIteratorValue(out height))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.s7:
                            // Enum.TryParse also accepts numeric text. When it fails, it leaves
                            // shapeInputType at its zero value. The text Lines is then mapped to
                            // Grading; any other text is reported and keeps the zero value.
                            if (node.AttribIteratorValue(out string value))
                            {
                                if (!Enum.TryParse(value, out shapeInputType))
                                {
                                    if (value == "Lines")
                                    {
                                        shapeInputType = ShapeInputType.Grading;
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                    }
                                }
                            }
                            else
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.s9:
                            // Guid.TryParse sets id to Guid.Empty on failure, so an unreadable s9
                            // replaces the shape's random id with an empty one and reports the
                            // error.
                            if (!node.AttribIteratorValue(out value) || !Guid.TryParse(value, out id))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t1:
                            // t1 behaves the same way: a failed Enum.TryParse leaves the zero
                            // value of FirstWideningAfterStartSteppingLogic in the field.
                            if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out firstWideningAfterStartSteppingLogic))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t2:
                            if (!node.AttribIteratorValue(out stitchDensityX))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t3:
                            if (!node.AttribIteratorValue(out stitchDensityY))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t4:
                            if (!node.AttribIteratorValue(out stitchDensityTo))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t5:
                            if (!node.AttribIteratorValue(out unevenNumberedWidth))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t6:
                            if (!node.AttribIteratorValue(out distanceLeftRight))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t8:
                            if (!node.AttribIteratorValue(out fabricPieceKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t9:
                            if (!node.AttribIteratorValue(out value) || !UnionKeKeyOrId.TryParse(value, out fillKnittingElementOrNeedleAction))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);

                            }
                            break;

                        case XmlKind.n7:
                            if (!node.AttribIteratorValue(out value) || !UnionKeyOrId.TryParse(value, out fillPatternElement))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }
                            break;

                        case XmlKind.u0:
                            if (!node.AttribIteratorValue(out fillColorKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }
                            else
                            {
                                // The color is registered straight in the collection's
                                // UsedInformation with this shape as the source. This bypasses
                                // isUsedFlagActive, so it also happens during PhxClone.
                                shapeCollection.UsedInformation.AddTableReference(TableKind.Color, fillColorKey, this);
                            }

                            break;

                        // In formats 3 to 5, the start offset is stored on the shape node and
                        // passed to the start data. From format 6 on, the start data has its own
                        // n4 child instead.
                        case XmlKind.offsetStitchesForStartInGradingView:
                            if (!node.AttribIteratorValue(out int startOffset))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }
                            else
                            {
                                start.OffsetStitchesForStartInGradingView = startOffset;
                            }
                            break;
                    }
                }

                // Child nodes are read after all attributes, in document order.
                for (var childKind = node.ElementIteratorXmlKindFirst(out var child); (int)childKind != -1; childKind = node.ElementIteratorXmlKindNext(child))
                {
                    switch (childKind)
                    {
                        case XmlKind.n0:

                            // The first shape element node becomes the base element; every later
                            // one becomes an additional element (type Base until its own type is loaded).
                            if (baseShapeElement is null)
                            {
                                if (!CreateBaseShapeElement().Load(child))
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                // CreateAdditionalShapeElement appends the element with a freshly
                                // created key before its Load runs.
                                var shapeElement = CreateAdditionalShapeElement(ShapeElementType.Base);
                                if (!shapeElement.Load(child))
                                {
                                    return false;
                                }
                                // If the element's key is still 0 after its Load, it gets another
                                // newly created key.
                                if (shapeElement.Key.Key == 0)
                                {
                                    shapeElement.Key = shapeElement.CreateShapeElementKey();
                                }
                            }

                            break;

                        // Format 3 stores lines and marks together in one old-style table under
                        // n2. OldTableDataEmulator reads that table, and its ShapeLine and
                        // ShapeMark tables are merged into this shape's tables through
                        // AddOrCopyTo.
                        case XmlKind.n2:
                            var oldTableData = new OldTableDataEmulator();
                            if (!oldTableData.Load(child))
                            {
                                return false;
                            }
                            oldTableData.TableOfRef<ITableRefShapeLine>(TableKind.ShapeLine).ForEach(line => tableShapeLine.AddOrCopyTo(line));
                            oldTableData.TableOfRef<ITableRefShapeMark>(TableKind.ShapeMark).ForEach(mark => tableShapeMark.AddOrCopyTo(mark));

                            break;

                        case XmlKind.n3:
                            if (!metaData.Load(child))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.n5:

                            var rangeAttributeItem = new Data.PatternData.Shape.RangeAttributeItem();
                            if (!rangeAttributeItem.Load(child))
                            {
                                return false;
                            }
                            // Items with a KnittingRangeTypeKey of 0 are dropped without a report.
                            // Accepted items go through AddRangeAttributeItem, which registers
                            // their references when the used flag is on and records an Added undo
                            // task.
                            if (rangeAttributeItem.KnittingRangeTypeKey.Key != 0)
                            {
                                rangeAttributeItem.SingleShape = this;
                                AddRangeAttributeItem(rangeAttributeItem);
                            }
                            break;

                        // Pattern elements found here are created through the project's pattern
                        // element collection and stored in the static FormConverterDictionary. A
                        // failed element Load is reported, and the loop continues.
                        case XmlKind.knittingElementCollection:

                            for (var knittingKind = child.ElementIteratorXmlKindFirst(out var knitting); (int)knittingKind != -1; knittingKind = child.ElementIteratorXmlKindNext(knitting))
                            {
                                switch (knittingKind)
                                {
                                    case XmlKind.knittingElement:
                                        var element = PatternProject.PatternElementCollection.CreatePatternElement();

                                        if (!element.Load(knitting))
                                        {
                                            FileReportWriter.AddError(child.Name.LocalName, knitting.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        {
                                            // Key is this shape's key at this point. Format 3 does
                                            // not read s2, so it is the key the shape had before
                                            // Load.
                                            if (!FormConverterDictionary.ContainsKey((Key, false)))
                                            {
                                                FormConverterDictionary.Add((Key, false), element);
                                            }
                                        }
                                        break;

                                    // Entries from the deprecated node get true as the second half
                                    // of the dictionary key, keeping them apart from plain
                                    // knittingElement entries of the same shape.
                                    case XmlKind.knittingElementComplete_deprecated3:
                                        var completeFormElement = PatternProject.PatternElementCollection.CreatePatternElement();

                                        if (!completeFormElement.Load(knitting))
                                        {
                                            FileReportWriter.AddError(child.Name.LocalName, knitting.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                        }
                                        else if (!FormConverterDictionary.ContainsKey((Key, true)))
                                        {
                                            FormConverterDictionary.Add((Key, true), completeFormElement);
                                        }

                                        break;
                                }
                            }
                            break;
                    }
                }

                // Versions 3 to 7 force the base element to Base after loading. Without a
                // mirror they also reset the fabric piece's shape part distance to 0. Version 8
                // leaves both as loaded.
                if (baseShapeElement != null)
                {
                    baseShapeElement.ShapeElementType = ShapeElementType.Base;

                    if (baseShapeElement.GeometryMirrorType == MirrorKind.None && TableItemFabricPiece != null)
                    {
                        TableItemFabricPiece.DistanceOfShapePartsInNeedles = 0;
                    }
                }

                break;

            // Format 4 reads the full attribute set, including s2 and s3, and warns about any
            // unknown attribute or child. Its children are the shape elements, the line and mark
            // tables, metadata and range items; it has no start data child.
            case 4:
                for (var attributeKind = node.AttribIteratorXmlKindFirst(); (int)attributeKind != -1; attributeKind = node.AttribIteratorXmlKindNext())
                {
                    switch (attributeKind)
                    {
                        // These attributes are recognized and skipped without a warning.
                        case XmlKind.v:
                        case XmlKind.isAppliedAsDuplicateSequence:
                        case XmlKind.t7:
                            break;
                        case XmlKind.s1:
                            if (!node.AttribIteratorValue(out sortIndex))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        case XmlKind.s2:
                            if (!node.AttribIteratorValue(out key))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        case XmlKind.s3:
                            if (!node.AttribIteratorValue(out nextUniqueMarkCounter))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        case XmlKind.s4:
                            if (!node.AttribIteratorValue(out width))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.s5:
                            if (!node.AttribIteratorValue(out height))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.s7:
                            if (node.AttribIteratorValue(out string attributeText))
                            {
                                if (!Enum.TryParse(attributeText, out shapeInputType))
                                {
                                    if (attributeText == "Lines")
                                    {
                                        shapeInputType = ShapeInputType.Grading;
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                    }
                                }
                            }
                            else
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        case XmlKind.s9:
                            if (!node.AttribIteratorValue(out attributeText) || !Guid.TryParse(attributeText, out id))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        case XmlKind.t1:
                            if (!node.AttribIteratorValue(out attributeText) || !Enum.TryParse(attributeText, out firstWideningAfterStartSteppingLogic))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        case XmlKind.t2:
                            if (!node.AttribIteratorValue(out stitchDensityX))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        case XmlKind.t3:
                            if (!node.AttribIteratorValue(out stitchDensityY))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        case XmlKind.t4:
                            if (!node.AttribIteratorValue(out stitchDensityTo))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        case XmlKind.t5:
                            if (!node.AttribIteratorValue(out unevenNumberedWidth))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        case XmlKind.t6:
                            if (!node.AttribIteratorValue(out distanceLeftRight))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        case XmlKind.t8:
                            if (!node.AttribIteratorValue(out fabricPieceKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t9:
                            if (!node.AttribIteratorValue(out attributeText) || !UnionKeKeyOrId.TryParse(attributeText, out fillKnittingElementOrNeedleAction))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }
                            break;

                        case XmlKind.n7:
                            if (!node.AttribIteratorValue(out attributeText) || !UnionKeyOrId.TryParse(attributeText, out fillPatternElement))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }
                            break;

                        case XmlKind.u0:
                            if (!node.AttribIteratorValue(out fillColorKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }
                            else
                            {
                                shapeCollection.UsedInformation.AddTableReference(TableKind.Color, fillColorKey, this);
                            }

                            break;

                        case XmlKind.offsetStitchesForStartInGradingView:
                            if (!node.AttribIteratorValue(out int offset1))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }
                            else
                            {
                                start.OffsetStitchesForStartInGradingView = offset1;
                            }
                            break;

                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, attributeKind, FileReport.WarningType.ValueIgnored);

                            break;
                    }
                }

                for (var childKind = node.ElementIteratorXmlKindFirst(out var child); (int)childKind != -1; childKind = node.ElementIteratorXmlKindNext(child))
                {
                    switch (childKind)
                    {
                        case XmlKind.n0:

                            // The first n0 becomes the base element and each later one an
                            // additional element of type Base. Unlike format 3, no key check
                            // follows the element's Load.
                            if (!(baseShapeElement is null
                                    ? CreateBaseShapeElement()
                                    : CreateAdditionalShapeElement(ShapeElementType.Base)
                                ).Load(child))
                            {
                                return false;
                            }

                            break;

                        // From format 4 on, the line and mark tables have their own n1 and n2
                        // nodes and load themselves.
                        case XmlKind.n1:
                            if (!tableShapeLine.Load(child))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.n2:
                            if (!tableShapeMark.Load(child))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.n3:
                            if (!metaData.Load(child))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.n5:

                            var rangeAttributeItem = new Data.PatternData.Shape.RangeAttributeItem();
                            if (!rangeAttributeItem.Load(child))
                            {
                                return false;
                            }
                            if (rangeAttributeItem.KnittingRangeTypeKey.Key != 0)
                            {
                                rangeAttributeItem.SingleShape = this;
                                AddRangeAttributeItem(rangeAttributeItem);
                            }
                            break;

                        case XmlKind.knittingElementCollection:

                            for (var knittingKind = child.ElementIteratorXmlKindFirst(out var knitting); (int)knittingKind != -1; knittingKind = child.ElementIteratorXmlKindNext(knitting))
                            {
                                switch (knittingKind)
                                {
                                    case XmlKind.knittingElement:
                                        var element = PatternProject.PatternElementCollection.CreatePatternElement();

                                        if (!element.Load(knitting))
                                        {
                                            FileReportWriter.AddError(child.Name.LocalName, knitting.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        {
                                            if (!FormConverterDictionary.ContainsKey((Key, false)))
                                            {
                                                FormConverterDictionary.Add((Key, false), element);
                                            }
                                        }
                                        break;

                                    case XmlKind.knittingElementComplete_deprecated3:
                                        var completeFormElement = PatternProject.PatternElementCollection.CreatePatternElement();

                                        if (!completeFormElement.Load(knitting))
                                        {
                                            FileReportWriter.AddError(child.Name.LocalName, knitting.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                        }
                                        else if (!FormConverterDictionary.ContainsKey((Key, true)))
                                        {
                                            FormConverterDictionary.Add((Key, true), completeFormElement);
                                        }

                                        break;
                                }
                            }
                            break;

                        // Unknown children are reported as ignored and skipped.
                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, child.Name.LocalName, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }

                if (baseShapeElement != null)
                {
                    baseShapeElement.ShapeElementType = ShapeElementType.Base;

                    if (baseShapeElement.GeometryMirrorType == MirrorKind.None && TableItemFabricPiece != null)
                    {
                        TableItemFabricPiece.DistanceOfShapePartsInNeedles = 0;
                    }
                }

                break;

            // Format 5 matches format 4, except that t7 is no longer skipped and is reported as
            // ignored like any unknown attribute.
            case 5:
                for (var attributeKind = node.AttribIteratorXmlKindFirst(); (int)attributeKind != -1; attributeKind = node.AttribIteratorXmlKindNext())
                {
                    switch (attributeKind)
                    {
                        case XmlKind.v:
                        case XmlKind.isAppliedAsDuplicateSequence:
                            break;

                        case XmlKind.s1:
                            if (!node.AttribIteratorValue(out sortIndex))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.s2:
                            if (!node.AttribIteratorValue(out key))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.s3:
                            if (!node.AttribIteratorValue(out nextUniqueMarkCounter))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.s4:
                            if (!node.AttribIteratorValue(out width))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.s5:
                            if (!node.AttribIteratorValue(out height))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.s7:
                            if (node.AttribIteratorValue(out string attributeText))
                            {
                                if (!Enum.TryParse(attributeText, out shapeInputType))
                                {
                                    if (attributeText == "Lines")
                                    {
                                        shapeInputType = ShapeInputType.Grading;
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                    }
                                }
                            }
                            else
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.s9:
                            if (!node.AttribIteratorValue(out attributeText) || !Guid.TryParse(attributeText, out id))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t1:
                            if (!node.AttribIteratorValue(out attributeText) || !Enum.TryParse(attributeText, out firstWideningAfterStartSteppingLogic))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t2:
                            if (!node.AttribIteratorValue(out stitchDensityX))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t3:
                            if (!node.AttribIteratorValue(out stitchDensityY))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t4:
                            if (!node.AttribIteratorValue(out stitchDensityTo))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t5:
                            if (!node.AttribIteratorValue(out unevenNumberedWidth))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t6:
                            if (!node.AttribIteratorValue(out distanceLeftRight))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t8:
                            if (!node.AttribIteratorValue(out fabricPieceKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t9:
                            if (!node.AttribIteratorValue(out attributeText) || !UnionKeKeyOrId.TryParse(attributeText, out fillKnittingElementOrNeedleAction))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.n7:
                            if (!node.AttribIteratorValue(out attributeText) || !UnionKeyOrId.TryParse(attributeText, out fillPatternElement))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.u0:
                            if (!node.AttribIteratorValue(out fillColorKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }
                            else
                            {
                                shapeCollection.UsedInformation.AddTableReference(TableKind.Color, fillColorKey, this);
                            }

                            break;

                        case XmlKind.offsetStitchesForStartInGradingView:
                            if (!node.AttribIteratorValue(out int startOffset))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }
                            else
                            {
                                start.OffsetStitchesForStartInGradingView = startOffset;
                            }

                            break;

                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, attributeKind, FileReport.WarningType.ValueIgnored);

                            break;
                    }
                }

                for (var childKind = node.ElementIteratorXmlKindFirst(out var child); (int)childKind != -1; childKind = node.ElementIteratorXmlKindNext(child))
                {
                    switch (childKind)
                    {
                        case XmlKind.n0:

                            if (!(baseShapeElement is null
                                    ? CreateBaseShapeElement()
                                    : CreateAdditionalShapeElement(ShapeElementType.Base)
                                ).Load(child))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.n1:
                            if (!tableShapeLine.Load(child))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.n2:
                            if (!tableShapeMark.Load(child))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.n3:
                            if (!metaData.Load(child))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.n5:

                            var rangeAttributeItem = new Data.PatternData.Shape.RangeAttributeItem();
                            if (!rangeAttributeItem.Load(child))
                            {
                                return false;
                            }
                            if (rangeAttributeItem.KnittingRangeTypeKey.Key != 0)
                            {
                                rangeAttributeItem.SingleShape = this;
                                AddRangeAttributeItem(rangeAttributeItem);
                            }
                            break;

                        case XmlKind.knittingElementCollection:

                            for (var knittingKind = child.ElementIteratorXmlKindFirst(out var knitting); (int)knittingKind != -1; knittingKind = child.ElementIteratorXmlKindNext(knitting))
                            {
                                switch (knittingKind)
                                {
                                    case XmlKind.knittingElement:
                                        var element = PatternProject.PatternElementCollection.CreatePatternElement();

                                        if (!element.Load(knitting))
                                        {
                                            FileReportWriter.AddError(child.Name.LocalName, knitting.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        {
                                            if (!FormConverterDictionary.ContainsKey((Key, false)))
                                            {
                                                FormConverterDictionary.Add((Key, false), element);
                                            }
                                        }
                                        break;

                                    case XmlKind.knittingElementComplete_deprecated3:
                                        var completeFormElement = PatternProject.PatternElementCollection.CreatePatternElement();

                                        if (!completeFormElement.Load(knitting))
                                        {
                                            FileReportWriter.AddError(child.Name.LocalName, knitting.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                        }
                                        else if (!FormConverterDictionary.ContainsKey((Key, true)))
                                        {
                                            FormConverterDictionary.Add((Key, true), completeFormElement);
                                        }

                                        break;
                                }
                            }
                            break;

                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, child.Name.LocalName, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }

                if (baseShapeElement != null)
                {
                    baseShapeElement.ShapeElementType = ShapeElementType.Base;

                    if (baseShapeElement.GeometryMirrorType == MirrorKind.None && TableItemFabricPiece != null)
                    {
                        TableItemFabricPiece.DistanceOfShapePartsInNeedles = 0;
                    }
                }

                break;

            // Format 6 drops the offsetStitchesForStartInGradingView attribute, which now gets the
            // ignored-value warning. It adds the n4 child, which the start data loads itself.
            case 6:
                for (var attributeKind = node.AttribIteratorXmlKindFirst(); (int)attributeKind != -1; attributeKind = node.AttribIteratorXmlKindNext())
                {
                    switch (attributeKind)
                    {
                        case XmlKind.v:
                        case XmlKind.isAppliedAsDuplicateSequence:
                            break;

                        case XmlKind.s1:
                            if (!node.AttribIteratorValue(out sortIndex))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.s2:
                            if (!node.AttribIteratorValue(out key))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.s3:
                            if (!node.AttribIteratorValue(out nextUniqueMarkCounter))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.s4:
                            if (!node.AttribIteratorValue(out width))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.s5:
                            if (!node.AttribIteratorValue(out height))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.s7:
                            if (node.AttribIteratorValue(out string attributeText))
                            {
                                if (!Enum.TryParse(attributeText, out shapeInputType))
                                {
                                    if (attributeText == "Lines")
                                    {
                                        shapeInputType = ShapeInputType.Grading;
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                    }
                                }
                            }
                            else
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.s9:
                            if (!node.AttribIteratorValue(out attributeText) || !Guid.TryParse(attributeText, out id))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t1:
                            if (!node.AttribIteratorValue(out attributeText) || !Enum.TryParse(attributeText, out firstWideningAfterStartSteppingLogic))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t2:
                            if (!node.AttribIteratorValue(out stitchDensityX))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t3:
                            if (!node.AttribIteratorValue(out stitchDensityY))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t4:
                            if (!node.AttribIteratorValue(out stitchDensityTo))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t5:
                            if (!node.AttribIteratorValue(out unevenNumberedWidth))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t6:
                            if (!node.AttribIteratorValue(out distanceLeftRight))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t8:
                            if (!node.AttribIteratorValue(out fabricPieceKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t9:
                            if (!node.AttribIteratorValue(out attributeText) || !UnionKeKeyOrId.TryParse(attributeText, out fillKnittingElementOrNeedleAction))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.n7:
                            if (!node.AttribIteratorValue(out attributeText) || !UnionKeyOrId.TryParse(attributeText, out fillPatternElement))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.u0:
                            if (!node.AttribIteratorValue(out fillColorKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }
                            else
                            {
                                shapeCollection.UsedInformation.AddTableReference(TableKind.Color, fillColorKey, this);
                            }

                            break;

                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, attributeKind, FileReport.WarningType.ValueIgnored);

                            break;
                    }
                }

                for (var childKind = node.ElementIteratorXmlKindFirst(out var child); (int)childKind != -1; childKind = node.ElementIteratorXmlKindNext(child))
                {
                    switch (childKind)
                    {
                        case XmlKind.n0:

                            if (!(baseShapeElement is null
                                    ? CreateBaseShapeElement()
                                    : CreateAdditionalShapeElement(ShapeElementType.Base)
                                ).Load(child))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.n1:
                            if (!tableShapeLine.Load(child))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.n2:
                            if (!tableShapeMark.Load(child))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.n3:
                            if (!metaData.Load(child))
                            {
                                return false;
                            }

                            break;

                        // From format 6 on, the start data, including its offset, is read from its
                        // own node.
                        case XmlKind.n4:
                            if (!start.Load(child))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.n5:

                            var rangeAttributeItem = new Data.PatternData.Shape.RangeAttributeItem();
                            if (!rangeAttributeItem.Load(child))
                            {
                                return false;
                            }
                            if (rangeAttributeItem.KnittingRangeTypeKey.Key != 0)
                            {
                                rangeAttributeItem.SingleShape = this;
                                AddRangeAttributeItem(rangeAttributeItem);
                            }
                            break;

                        case XmlKind.knittingElementCollection:

                            for (var knittingKind = child.ElementIteratorXmlKindFirst(out var knitting); (int)knittingKind != -1; knittingKind = child.ElementIteratorXmlKindNext(knitting))
                            {
                                switch (knittingKind)
                                {
                                    case XmlKind.knittingElement:
                                        var element = PatternProject.PatternElementCollection.CreatePatternElement();

                                        if (!element.Load(knitting))
                                        {
                                            FileReportWriter.AddError(child.Name.LocalName, knitting.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        {
                                            if (!FormConverterDictionary.ContainsKey((Key, false)))
                                            {
                                                FormConverterDictionary.Add((Key, false), element);
                                            }
                                        }
                                        break;

                                    case XmlKind.knittingElementComplete_deprecated3:
                                        var completeFormElement = PatternProject.PatternElementCollection.CreatePatternElement();

                                        if (!completeFormElement.Load(knitting))
                                        {
                                            FileReportWriter.AddError(child.Name.LocalName, knitting.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                        }
                                        else if (!FormConverterDictionary.ContainsKey((Key, true)))
                                        {
                                            FormConverterDictionary.Add((Key, true), completeFormElement);
                                        }

                                        break;
                                }
                            }
                            break;

                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, child.Name.LocalName, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }

                if (baseShapeElement != null)
                {
                    baseShapeElement.ShapeElementType = ShapeElementType.Base;

                    if (baseShapeElement.GeometryMirrorType == MirrorKind.None && TableItemFabricPiece != null)
                    {
                        TableItemFabricPiece.DistanceOfShapePartsInNeedles = 0;
                    }
                }

                break;

            // Format 7 is read exactly like format 6.
            case 7:
                for (var attributeKind = node.AttribIteratorXmlKindFirst(); (int)attributeKind != -1; attributeKind = node.AttribIteratorXmlKindNext())
                {
                    switch (attributeKind)
                    {
                        case XmlKind.v:
                        case XmlKind.isAppliedAsDuplicateSequence:
                            break;

                        case XmlKind.s1:
                            if (!node.AttribIteratorValue(out sortIndex))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.s2:
                            if (!node.AttribIteratorValue(out key))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.s3:
                            if (!node.AttribIteratorValue(out nextUniqueMarkCounter))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.s4:
                            if (!node.AttribIteratorValue(out width))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.s5:
                            if (!node.AttribIteratorValue(out height))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.s7:
                            if (node.AttribIteratorValue(out string attributeText))
                            {
                                if (!Enum.TryParse(attributeText, out shapeInputType))
                                {
                                    if (attributeText == "Lines")
                                    {
                                        shapeInputType = ShapeInputType.Grading;
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                    }
                                }
                            }
                            else
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.s9:
                            if (!node.AttribIteratorValue(out attributeText) || !Guid.TryParse(attributeText, out id))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t1:
                            if (!node.AttribIteratorValue(out attributeText) || !Enum.TryParse(attributeText, out firstWideningAfterStartSteppingLogic))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t2:
                            if (!node.AttribIteratorValue(out stitchDensityX))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t3:
                            if (!node.AttribIteratorValue(out stitchDensityY))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t4:
                            if (!node.AttribIteratorValue(out stitchDensityTo))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t5:
                            if (!node.AttribIteratorValue(out unevenNumberedWidth))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t6:
                            if (!node.AttribIteratorValue(out distanceLeftRight))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t8:
                            if (!node.AttribIteratorValue(out fabricPieceKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t9:
                            if (!node.AttribIteratorValue(out attributeText) || !UnionKeKeyOrId.TryParse(attributeText, out fillKnittingElementOrNeedleAction))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.n7:
                            if (!node.AttribIteratorValue(out attributeText) || !UnionKeyOrId.TryParse(attributeText, out fillPatternElement))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.u0:
                            if (!node.AttribIteratorValue(out fillColorKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }
                            else
                            {
                                shapeCollection.UsedInformation.AddTableReference(TableKind.Color, fillColorKey, this);
                            }

                            break;

                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, attributeKind, FileReport.WarningType.ValueIgnored);

                            break;
                    }
                }

                for (var childKind = node.ElementIteratorXmlKindFirst(out var child); (int)childKind != -1; childKind = node.ElementIteratorXmlKindNext(child))
                {
                    switch (childKind)
                    {
                        case XmlKind.n0:

                            if (!(baseShapeElement is null
                                    ? CreateBaseShapeElement()
                                    : CreateAdditionalShapeElement(ShapeElementType.Base)
                                ).Load(child))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.n1:
                            if (!tableShapeLine.Load(child))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.n2:
                            if (!tableShapeMark.Load(child))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.n3:
                            if (!metaData.Load(child))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.n4:
                            if (!start.Load(child))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.n5:

                            var rangeAttributeItem = new Data.PatternData.Shape.RangeAttributeItem();
                            if (!rangeAttributeItem.Load(child))
                            {
                                return false;
                            }
                            if (rangeAttributeItem.KnittingRangeTypeKey.Key != 0)
                            {
                                rangeAttributeItem.SingleShape = this;
                                AddRangeAttributeItem(rangeAttributeItem);
                            }
                            break;

                        case XmlKind.knittingElementCollection:

                            for (var knittingKind = child.ElementIteratorXmlKindFirst(out var knitting); (int)knittingKind != -1; knittingKind = child.ElementIteratorXmlKindNext(knitting))
                            {
                                switch (knittingKind)
                                {
                                    case XmlKind.knittingElement:
                                        var element = PatternProject.PatternElementCollection.CreatePatternElement();

                                        if (!element.Load(knitting))
                                        {
                                            FileReportWriter.AddError(child.Name.LocalName, knitting.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        {
                                            if (!FormConverterDictionary.ContainsKey((Key, false)))
                                            {
                                                FormConverterDictionary.Add((Key, false), element);
                                            }
                                        }
                                        break;

                                    case XmlKind.knittingElementComplete_deprecated3:
                                        var completeFormElement = PatternProject.PatternElementCollection.CreatePatternElement();

                                        if (!completeFormElement.Load(knitting))
                                        {
                                            FileReportWriter.AddError(child.Name.LocalName, knitting.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                        }
                                        else if (!FormConverterDictionary.ContainsKey((Key, true)))
                                        {
                                            FormConverterDictionary.Add((Key, true), completeFormElement);
                                        }

                                        break;
                                }
                            }
                            break;

                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, child.Name.LocalName, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }

                if (baseShapeElement != null)
                {
                    baseShapeElement.ShapeElementType = ShapeElementType.Base;

                    if (baseShapeElement.GeometryMirrorType == MirrorKind.None && TableItemFabricPiece != null)
                    {
                        TableItemFabricPiece.DistanceOfShapePartsInNeedles = 0;
                    }
                }

                break;

            // Format 8, the one Save writes, reads the same attributes and children as formats 6
            // and 7.
            case 8:
                for (var attributeKind = node.AttribIteratorXmlKindFirst(); (int)attributeKind != -1; attributeKind = node.AttribIteratorXmlKindNext())
                {
                    switch (attributeKind)
                    {
                        case XmlKind.v:
                        case XmlKind.isAppliedAsDuplicateSequence:
                            break;

                        case XmlKind.s1:
                            if (!node.AttribIteratorValue(out sortIndex))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.s2:
                            if (!node.AttribIteratorValue(out key))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.s3:
                            if (!node.AttribIteratorValue(out nextUniqueMarkCounter))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.s4:
                            if (!node.AttribIteratorValue(out width))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.s5:
                            if (!node.AttribIteratorValue(out height))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.s7:
                            if (node.AttribIteratorValue(out string attributeText))
                            {
                                if (!Enum.TryParse(attributeText, out shapeInputType))
                                {
                                    if (attributeText == "Lines")
                                    {
                                        shapeInputType = ShapeInputType.Grading;
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                    }
                                }
                            }
                            else
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.s9:
                            if (!node.AttribIteratorValue(out attributeText) || !Guid.TryParse(attributeText, out id))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t1:
                            if (!node.AttribIteratorValue(out attributeText) || !Enum.TryParse(attributeText, out firstWideningAfterStartSteppingLogic))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t2:
                            if (!node.AttribIteratorValue(out stitchDensityX))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t3:
                            if (!node.AttribIteratorValue(out stitchDensityY))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t4:
                            if (!node.AttribIteratorValue(out stitchDensityTo))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t5:
                            if (!node.AttribIteratorValue(out unevenNumberedWidth))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t6:
                            if (!node.AttribIteratorValue(out distanceLeftRight))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t8:
                            if (!node.AttribIteratorValue(out fabricPieceKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t9:
                            if (!node.AttribIteratorValue(out attributeText) || !UnionKeKeyOrId.TryParse(attributeText, out fillKnittingElementOrNeedleAction))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.n7:
                            if (!node.AttribIteratorValue(out attributeText) || !UnionKeyOrId.TryParse(attributeText, out fillPatternElement))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.u0:
                            if (!node.AttribIteratorValue(out fillColorKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                            }
                            else
                            {
                                shapeCollection.UsedInformation.AddTableReference(TableKind.Color, fillColorKey, this);
                            }

                            break;

                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, attributeKind, FileReport.WarningType.ValueIgnored);

                            break;
                    }
                }

                for (var childKind = node.ElementIteratorXmlKindFirst(out var child); (int)childKind != -1; childKind = node.ElementIteratorXmlKindNext(child))
                {
                    switch (childKind)
                    {
                        case XmlKind.n0:

                            if (!(baseShapeElement is null
                                    ? CreateBaseShapeElement()
                                    : CreateAdditionalShapeElement(ShapeElementType.Base)
                                ).Load(child))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.n1:
                            if (!tableShapeLine.Load(child))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.n2:
                            if (!tableShapeMark.Load(child))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.n3:
                            if (!metaData.Load(child))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.n4:
                            if (!start.Load(child))
                            {
                                return false;
                            }

                            break;

                        case XmlKind.n5:

                            var rangeAttributeItem = new Data.PatternData.Shape.RangeAttributeItem();
                            if (!rangeAttributeItem.Load(child))
                            {
                                return false;
                            }
                            if (rangeAttributeItem.KnittingRangeTypeKey.Key != 0)
                            {
                                rangeAttributeItem.SingleShape = this;
                                AddRangeAttributeItem(rangeAttributeItem);
                            }
                            break;

                        case XmlKind.knittingElementCollection:

                            for (var knittingKind = child.ElementIteratorXmlKindFirst(out var knitting); (int)knittingKind != -1; knittingKind = child.ElementIteratorXmlKindNext(knitting))
                            {
                                switch (knittingKind)
                                {
                                    case XmlKind.knittingElement:
                                        var element = PatternProject.PatternElementCollection.CreatePatternElement();

                                        if (!element.Load(knitting))
                                        {
                                            FileReportWriter.AddError(child.Name.LocalName, knitting.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        {
                                            if (!FormConverterDictionary.ContainsKey((Key, false)))
                                            {
                                                FormConverterDictionary.Add((Key, false), element);
                                            }
                                        }
                                        break;

                                    case XmlKind.knittingElementComplete_deprecated3:
                                        var completeFormElement = PatternProject.PatternElementCollection.CreatePatternElement();

                                        if (!completeFormElement.Load(knitting))
                                        {
                                            FileReportWriter.AddError(child.Name.LocalName, knitting.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                        }
                                        else if (!FormConverterDictionary.ContainsKey((Key, true)))
                                        {
                                            FormConverterDictionary.Add((Key, true), completeFormElement);
                                        }

                                        break;
                                }
                            }
                            break;

                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, child.Name.LocalName, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
                break;

            // An unsupported version is reported, but the method still runs the schema patch below
            // and returns true.
            default:
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                break;
        }

        // An ordinal comparison of the project's loaded schema version text: "3.4" sorts before
        // "3.5" and gets the patch, while "3.5" and "3.6" do not. In those older projects, a shape
        // line with a front border stitch length and a rear one of 0 gets the front value copied
        // to the rear. Lines with both values set, or with a front of 0, are left alone.
        if (string.Compare(shapeCollection.PatternProject.MetaData.LoadedSchemaVersion, "3.5", StringComparison.Ordinal) < 0)
        {
            foreach (var item in TableShapeLine)
            {
                if (item.StitchLengthBorderWidthFront != 0 && item.StitchLengthBorderWidthRear == 0)
                {
                    item.StitchLengthBorderWidthRear = item.StitchLengthBorderWidthFront;
                }
            }
        }

        // Reached for every version other than -1 when no child part failed.
        return true;
    }
    #endregion

    /// <summary>
    /// Interface form of CreateBaseShapeElement, returning the same element.
    /// </summary>
    IShapeElementData ISingleShapeData.CreateBaseShapeElement()
    {
        return CreateBaseShapeElement();
    }

    /// <summary>
    /// Replaces any existing base element without an undo task and without releasing the old one.
    /// Outside loading it also raises the base element change. While loading the Base type is
    /// left to the caller or the post-load fix-up.
    /// </summary>
    [NotNull]
    internal ShapeElementData CreateBaseShapeElement()
    {
        // The new element takes the translated text for ShapeElementType_Base as its name.
        baseShapeElement = new ShapeElementData(this)
        {
            Name = TranslationManager.Translation["ShapeElementType_Base"].ToString()
        };

        // Outside loading, the Base type is set here before the message and the Changed event, so
        // their handlers already see a typed element.
        if (!IoStatus.IsLoadingOrCloningActive)
        {
            baseShapeElement.ShapeElementType = ShapeElementType.Base;

            if (ApplicationConfiguration.IsDataChangeEventEnabled)
            {
                EventAggregator.Publish(new SingleShapeChangedMessage(this, SingleShapeChangedMessage.ChangeKind.BaseElementChanged, baseShapeElement));
            }

            shapeCollection.SetModified();

            FireChangedEvent(SingleShapeProperties.BaseShapeElement);
        }

        return baseShapeElement;
    }

    /// <summary>
    /// Compares by reference, so assigning the current element does nothing. Outside loading, a
    /// change records an undo task holding the old element, publishes BaseElementChanged, marks the
    /// collection modified and raises Changed; Process uses this setter to swap back and forth. The
    /// new element's owner and type are left as they are.
    /// </summary>
    public IShapeElementData BaseShapeElement
    {
        get => baseShapeElement;
        set
        {
            if (!ReferenceEquals(baseShapeElement, value))
            {
                ShapeElementData newValue = (ShapeElementData)value;

                if (!IoStatus.IsLoadingOrCloningActive)
                {
                    // The task is recorded before the field changes, so it holds the element being
                    // replaced as its old value.
                    AddTransactionTask<IShapeElementData>(baseShapeElement, value, SingleShapeProperties.BaseShapeElement);

                    baseShapeElement = newValue;

                    if (ApplicationConfiguration.IsDataChangeEventEnabled)
                    {
                        EventAggregator.Publish(new SingleShapeChangedMessage(this, SingleShapeChangedMessage.ChangeKind.BaseElementChanged, baseShapeElement));
                    }

                    shapeCollection?.SetModified();

                    FireChangedEvent(SingleShapeProperties.BaseShapeElement);
                }
                else
                {
                    // Loading: Hier gehört das Teil zur bestehenden Collection ohne Add-Event auszulösen
                    baseShapeElement = newValue;
                }
            }
        }
    }

    /// <summary>
    /// Interface form of CreateAdditionalShapeElement, returning the same element.
    /// </summary>
    IShapeElementData ISingleShapeData.CreateAdditionalShapeElement(ShapeElementType shapeElementType)
    {
        return CreateAdditionalShapeElement(shapeElementType);
    }

    /// <summary>
    /// Creates an element of the given type and appends it with a fresh key through
    /// AddAdditionalShapeElement. Outside loading, the addition is therefore undoable and raises
    /// the collection event.
    /// </summary>
    [NotNull]
    internal ShapeElementData CreateAdditionalShapeElement(ShapeElementType shapeElementType)
    {
        var element = new ShapeElementData(this) { ShapeElementType = shapeElementType };

        AddAdditionalShapeElement(element, true);
        return element;
    }

    /// <summary>
    /// The public entry always assigns the element a new key, overwriting any key it had; Process
    /// re-adds elements with changeKey false instead.
    /// </summary>
    public void AddAdditionalShapeElement(IShapeElementData element)
    {
        AddAdditionalShapeElement(element, true);
    }

    /// <summary>
    /// Builds a new element owned by this shape and lets it take its content from the tuple of
    /// element and shape lines. This method itself adds the element to no list.
    /// </summary>
    public void PasteForDuplicate((IShapeElementData item, ITableItemRefShapeLine[] Lines) shapeElementTuple)
    {
        var shapeElement = new ShapeElementData(this);
        shapeElement.PasteForDuplicate(shapeElementTuple);
    }

    /// <summary>
    /// A read-only view of the live list, which reflects later additions and removals.
    /// </summary>
    public IReadOnlyList<IShapeElementData> AdditionalShapeElements => additionalShapeElements;

    /// <summary>
    /// Lazy iterator: the base element, when present, comes first, followed by the additional
    /// elements in list order. Each enumeration reads the fields afresh. Adding or removing an
    /// additional element while an enumeration is in progress makes the List enumerator throw
    /// InvalidOperationException.
    /// </summary>
    IEnumerable<IShapeElementData> ISingleShapeData.AllShapeElements
    {
        get
        {
            if (baseShapeElement != null)
            {
                yield return baseShapeElement;
            }
            foreach (var item in additionalShapeElements)
            {
                yield return item;
            }
        }
    }

    /// <summary>
    /// Typed counterpart of the interface iterator, with the same order. Save, IsUsing,
    /// UpdateUsedInformation and CreateThumbnail all walk this one.
    /// </summary>
    public IEnumerable<ShapeElementData> AllShapeElements
    {
        get
        {
            if (baseShapeElement != null)
            {
                yield return baseShapeElement;
            }
            foreach (var item in additionalShapeElements)
            {
                yield return item;
            }
        }
    }

    /// <summary>
    /// Only an element in the additional list can be removed; for the base element or any other
    /// element, the call does nothing. Removal first deletes each of the element's shape lines from
    /// the line table, then records a Removed task and takes the element out of the list. Finally
    /// it publishes the message, marks the collection modified and raises the collection event.
    /// None of these steps checks IoStatus.
    /// </summary>
    public void RemoveAdditionalShapeElement(IShapeElementData shapeElement)
    {
        if (additionalShapeElements.Contains<IShapeElementData>(shapeElement))
        {
            // ToList takes the keys as they are before any line is removed.
            foreach (var line in shapeElement.ShapeLineKeys.ToList())
            {
                _ = tableShapeLine.Remove(line);
            }
            AddTransactionTask(shapeElement, null, SingleShapeShapeElementsChangeType.Removed);
            _ = additionalShapeElements.Remove((ShapeElementData)shapeElement);

            if (ApplicationConfiguration.IsDataChangeEventEnabled)
            {
                EventAggregator.Publish(new SingleShapeChangedMessage(this, SingleShapeChangedMessage.ChangeKind.AdditionalElementRemoved, shapeElement));
            }

            this.SetModified();

            FireShapeElementsCollectionChangedEvent(SingleShapeShapeElementsChangeType.Removed, shapeElement);
        }
    }

    /// <summary>
    /// Finds the first additional element whose Key.Key equals the given key; with no match,
    /// nothing changes.
    /// </summary>
    public void RemoveAdditionalShapeElement(Key16 elementKey)
    {
        var item = additionalShapeElements.FirstOrDefault(item => item.Key.Key == elementKey.Key);
        if (item != null)
        {
            RemoveAdditionalShapeElement(item);
        }
    }

    /// <summary>
    /// Sets the element's owner to this shape and, when changeKey is true, gives it a new key from
    /// CreateShapeElementKey before appending. Undo, message, modify mark and event follow only
    /// outside loading or cloning; during Load the element is appended silently. The list is not
    /// checked for the element already being present.
    /// </summary>
    internal void AddAdditionalShapeElement([NotNull] IShapeElementData element, bool changeKey)
    {
        ShapeElementData newElement = (ShapeElementData)element;

        newElement.SingleShape = this;
        if (changeKey)
        {
            newElement.Key = newElement.CreateShapeElementKey();
        }
        additionalShapeElements.Add(newElement);

        if (!IoStatus.IsLoadingOrCloningActive)
        {
            AddTransactionTask<IShapeElementData>(null, newElement, SingleShapeShapeElementsChangeType.Added);

            if (ApplicationConfiguration.IsDataChangeEventEnabled)
            {
                EventAggregator.Publish(new SingleShapeChangedMessage(this, SingleShapeChangedMessage.ChangeKind.AdditionalElementAdded, newElement));
            }

            this.SetModified();

            FireShapeElementsCollectionChangedEvent(SingleShapeShapeElementsChangeType.Added, newElement);
        }
    }

    /// <summary>
    /// Draws the shape as a square thumbnail. Each shape line becomes a chain of segments by
    /// walking its stitch steppings backwards from its end position. Start geometry lines add a
    /// filled polygon; when there are none, ProcessAbus may add one built from the base element's
    /// lines. All points are scaled into the bitmap, the polygon is drawn hatched and the segments
    /// as black one-pixel lines. Returns null when no line yields a segment.
    /// </summary>
    public BitmapSource CreateThumbnail(Dimension<int> thumbnailDimension)
    {
        // Passed to ContourPointsTransformed as the margin, in pixels, kept around the drawing.
        const double factor = 2.0;
        // Only the width sizes the bitmap, which is rendered square at width by width. The height
        // only sizes the white background rectangle.
        var bitmapSize = thumbnailDimension.Width;

        var pointTupleList = new List<Tuple<Point, Point>>();
        var startGeomtryPointsSorted = new List<Point>();

        // Appends one line's segments to pointTupleList and, for a start geometry line, two points
        // to startGeomtryPointsSorted. A line without stepping data contributes nothing.
        void ProcessShapeLine(ITableItemRefShapeLine lineRef)
        {
            Point currentGridPoint;
            List<Point> rasterizedPointsSorted = null;

            if (false /* PatternProject.ProjectKind == PatternProjectKind.TechnicalDrawingAccurateShapeobject: other version, no such kind here */)
            {
                currentGridPoint = lineRef.AbsolutePositionInCm.ToPoint();

                var steppings = lineRef.RasterizeInformation.SteppingsInCm;

                if (steppings != null)
                {
                    rasterizedPointsSorted = steppings.Select(position => position.ToPoint()).ToList();
                }
            }
            else
            {
                // Works in stitches: the walk starts at the line's end position and steps through
                // its stitch steppings.
                currentGridPoint = lineRef.RasterizeInformation.EndPosInStitches.ToPoint();

                var steppings = lineRef.RasterizeInformation.SteppingsInStitches;
                if (steppings != null)
                {
                    rasterizedPointsSorted = steppings.Select(position => position.ToPoint()).ToList();
                }
            }

            if (rasterizedPointsSorted != null)
            {
                var startPointInstitches = currentGridPoint;
                // The steppings are applied from last to first, each subtracted from the current
                // point. Example: end (10, 20) with steppings (2, 5) and (3, 5) gives segment (7,
                // 15)-(10, 20), then (5, 10)-(7, 15), and (5, 10) becomes the line's lower left
                // point.
                for (var index = rasterizedPointsSorted.Count - 1; index >= 0; --index)
                {
                    var nextGridPoint = currentGridPoint.Subtract(rasterizedPointsSorted[index]);
                    pointTupleList.Add(new Tuple<Point, Point>(nextGridPoint, currentGridPoint));
                    currentGridPoint = nextGridPoint;
                }

                var leftBottomGridPoint = currentGridPoint;

                // Startgeometrie zur Berechnung der Punktliste für die Konturen-Mitte berücksichtigen
                if (lineRef.IsStartGeometry)
                {
                    // A left-half start line adds its lower point before its end point; any other
                    // start line adds them in the reverse order.
                    if (lineRef.LineLocationForMainLine.Equals(LineLocation.LeftHalf))
                    {
                        startGeomtryPointsSorted.Add(leftBottomGridPoint);
                        startGeomtryPointsSorted.Add(startPointInstitches);
                    }
                    else
                    {
                        startGeomtryPointsSorted.Add(startPointInstitches);
                        startGeomtryPointsSorted.Add(leftBottomGridPoint);
                    }
                }
            }
        }

        // Lines marked IsSubItem are skipped. Left-half lines are taken in stored order and
        // right-half lines in reverse order; lines with any other location are left out.
        foreach (var shapeElement in AllShapeElements)
        {
            var shapeLines = shapeElement.ShapeLinesRef
                .Where(shapeLine => !shapeLine.IsSubItem)
                .ToList();

            var leftPointList = shapeLines.Where(item => item.LineLocationForMainLine == LineLocation.LeftHalf);
            var rightPointList = shapeLines.Where(item => item.LineLocationForMainLine == LineLocation.RightHalf).Reverse();

            foreach (var shapeLine in leftPointList.Concat(rightPointList).ToList())
            {
                ProcessShapeLine(shapeLine);
            }
        }

        // Runs only when no start geometry line added points.
        if (!startGeomtryPointsSorted.Any() && true /* PatternProject.ProjectKind != PatternProjectKind.TechnicalDrawingAccurateShapeobject: other version, no such kind here */)
        {
            var start = Start;
            // Needs a non-empty start element in the fabric piece's start data and a start Rs1
            // that is set and greater than 0.
            if (!TableItemFabricPiece.StartData.StartElementKeyOrId.IsEmpty && start.Rs1 is not null)
            {
                if (start.Rs1 > 0)
                {
                    void ProcessAbus()
                    {
                        // The box reaches 20 stitch units below the y = 0 line.
                        const int abusDepth = -20;

                        var shapeElement = BaseShapeElement;

                        if (shapeElement != null)
                        {
                            var shapeLines = shapeElement.ShapeLinesRef
                                .Where(shapeLine => !shapeLine.IsSubItem)
                                .ToList();

                            var leftPointList = shapeLines.Where(item => item.LineLocationForMainLine == LineLocation.LeftHalf).ToList();
                            var rightPointList = shapeLines.Where(item => item.LineLocationForMainLine == LineLocation.RightHalf).Reverse().ToList();

                            if (leftPointList.Count > 0)
                            {
                                if (rightPointList.Count > 0)
                                {
                                    // Uses the first left-half line and, because the right list is
                                    // reversed, the first right-half line in stored order. Their
                                    // end X positions give the box sides. Example: left X 5 and
                                    // right X 60 give the points (0, 0), (5, 0), (5, -20), (60,
                                    // -20) and (60, 0).
                                    var startPointLeftSide = leftPointList.FirstOrDefault();
                                    var startPointRigthSide = rightPointList.LastOrDefault();

                                    if (startPointLeftSide != null && startPointRigthSide != null)
                                    {
                                        var startPointInStitchInLeftHalf = startPointLeftSide.RasterizeInformation.EndPosInStitches;
                                        var startPointInStitchInRightHalf = startPointRigthSide.RasterizeInformation.EndPosInStitches;

                                        startGeomtryPointsSorted.Add(new Point(0, 0));
                                        startGeomtryPointsSorted.Add(new Point(startPointInStitchInLeftHalf.X, 0));

                                        startGeomtryPointsSorted.Add(new Point(startPointInStitchInLeftHalf.X, abusDepth));
                                        startGeomtryPointsSorted.Add(new Point(startPointInStitchInRightHalf.X, abusDepth));
                                        startGeomtryPointsSorted.Add(new Point(startPointInStitchInRightHalf.X, 0));
                                    }
                                }
                            }
                        }
                    }

                    ProcessAbus();
                }
            }
        }

        // Start geometry alone produces no thumbnail: without segments, the result is null.
        if (!pointTupleList.Any())
        {
            return null;
        }

        // Ruecktransformation bis an den linken unteren Rand
        var contourPointsSorted = pointTupleList.Select(point => point.Item1)
            .Concat(pointTupleList.Select(point => point.Item2)).ToList();

        // The bounding box covers both ends of every segment and the start geometry points, so the
        // scaling below fits the polygon as well as the lines.
        contourPointsSorted.AddRange(startGeomtryPointsSorted);

        // contourMax and contourMin bound these points, and their differences give the contour
        // width and height used for scaling.
        var contourMax = contourPointsSorted.MaxXY();
        var contourMin = contourPointsSorted.MinXY();

        var contourWidth = contourMax.X - contourMin.X;
        var contourHeight = contourMax.Y - contourMin.Y;

        var pointTupleListTransformed = ContourPointsTransformed(bitmapSize, factor, contourWidth, contourHeight, contourMin,
            pointTupleList, startGeomtryPointsSorted, out var startGeomtryPointsTransformed);

        // This subclass renders with aliased edges, so one-pixel lines stay sharp in the small
        // bitmap.
        var drawingVisual = new AliasedRenderedDrawingVisual();

        var drawingContext = drawingVisual.RenderOpen();
        var pen = new Pen
        {
            Brush = Brushes.Black,
            Thickness = 1
        };

        // A white background over the thumbnail's full width and height, drawn first so everything
        // else lies on top of it.
        drawingContext.DrawRectangle(Brushes.White, null, new Rect(0, 0, thumbnailDimension.Width, thumbnailDimension.Height));


        // Startgeometrie
        if (startGeomtryPointsTransformed.Any())
        {
            // The figure starts at the first point and is filled and closed; PolyLineTo then
            // visits every point, the first one included.
            var streamGeometry = new StreamGeometry();

            using (var streamGeometryContext = streamGeometry.Open())
            {
                streamGeometryContext.BeginFigure(startGeomtryPointsTransformed.First(), true, true);
                streamGeometryContext.PolyLineTo(startGeomtryPointsTransformed, true, false);
            }

            streamGeometry.Freeze();

            // Filled with the striped brush and outlined in dark slate gray, one unit wide.
            var groupDrawingBrush = CreateStartupContourBrush();

            drawingContext.DrawGeometry(groupDrawingBrush, new Pen(Brushes.DarkSlateGray, 1), streamGeometry);
        }

        // Segments are drawn after the polygon, so they lie on top of it.
        foreach (var item in pointTupleListTransformed)
        {
            drawingContext.DrawLine(pen, item.Item1, item.Item2);
        }

        // Closing the context ends the recording; only then does the visual hold the content to
        // render.
        drawingContext.Close();

        // Frozen, so the bitmap can be used from other threads, as WPF allows for frozen objects.
        var result = RenderWriteableBitmap.Render(drawingVisual, bitmapSize, bitmapSize);
        result.Freeze();

        return result;
    }

    /// <summary>
    /// Maps every segment end and every start geometry point into bitmap pixels with one uniform
    /// scale, so the shape keeps its proportions. The longer side fills the bitmap minus twice the
    /// margin, and the shorter side is placed by the offsets computed below.
    /// </summary>
    private static IReadOnlyList<Tuple<Point, Point>> ContourPointsTransformed(int bitmapSize, double margin,
        double contourWidth, double contourHeight, Point contourMin,
        List<Tuple<Point, Point>> contourPointsSorted, List<Point> startGeomtryPointsSorted, out List<Point> startGeomtryPointsTransformed)
    {
        // Example: bitmapSize 100, margin 2, and a contour 48 wide and 96 high give a scale of
        // (100 - 4) / 96 = 1.
        var scaleFactor = (bitmapSize - 2 * margin) / Math.Max(contourWidth, contourHeight);
        var shiftOffset = new Point(contourMin.X, contourMin.Y);

        var centerOffset = new Point();

        // For that tall contour, the X offset is (100 - 48 * 1) / 2 = 26, and the Y offset is the
        // margin, 2.
        if (contourWidth < contourHeight)
        {
            centerOffset.X = (bitmapSize - contourWidth * scaleFactor) / 2.0;
            centerOffset.Y += margin;
        }
        else
        {
            // For a wide contour, 96 wide and 48 high at scale 1, the Y offset is (100 - 48) / 2 -
            // 2 = 24, and the X offset is the margin, 2.
            centerOffset.Y = (bitmapSize - contourHeight * scaleFactor) / 2.0 - margin;
            centerOffset.X += margin;
        }

        // Both ends of every segment go through TranformPoint with the same parameters, as do the
        // start points returned through the out parameter.
        var pointTupleListTransformed = contourPointsSorted
            .Select(tuple => new Tuple<Point, Point>(
                TranformPoint(tuple.Item1, shiftOffset, scaleFactor, centerOffset, bitmapSize),
                TranformPoint(tuple.Item2, shiftOffset, scaleFactor, centerOffset, bitmapSize)))
            .ToList();

        startGeomtryPointsTransformed = startGeomtryPointsSorted
            .Select(point => TranformPoint(point, shiftOffset, scaleFactor, centerOffset, bitmapSize)).ToList();

        return pointTupleListTransformed;
    }

    /// <summary>
    /// Builds the hatch for the start polygon: a 12 by 6 drawing, dark gray on its left 6 by 6
    /// square and transparent on its right, tiled every 6 units. With the default Viewbox and
    /// Stretch, the whole drawing is fitted into each 6 by 6 tile. This yields alternating gray and
    /// clear vertical stripes, each 3 units wide.
    /// </summary>
    private static DrawingBrush CreateStartupContourBrush()
    {
        var drawingBrush = new DrawingBrush();
        var groupDrawing = new DrawingGroup();

        var brushFirstItem = Brushes.DarkGray;
        var brushSecondItem = Brushes.Transparent;
        var rectSize = 6;

        groupDrawing.Children.Add(new GeometryDrawing(brushFirstItem, null,
            new RectangleGeometry(new Rect(0, 0, rectSize, rectSize))));
        groupDrawing.Children.Add(new GeometryDrawing(brushSecondItem, null,
            new RectangleGeometry(new Rect(rectSize, 0, rectSize, rectSize))));

        // Absolute units make the 6 by 6 tile size independent of the size of the filled geometry.
        drawingBrush.Viewport = new Rect(0, 0, rectSize, rectSize);
        drawingBrush.Drawing = groupDrawing;
        drawingBrush.ViewportUnits = BrushMappingMode.Absolute;
        drawingBrush.TileMode = TileMode.Tile;

        return drawingBrush;
    }

    /// <summary>
    /// Subtracts the contour minimum from the point, scales it and adds the centering offset, then
    /// applies InvertY and AdditionY with the bitmap size, in that order.
    /// </summary>
    private static Point TranformPoint(Point point, Point shiftOffset, double scaleFactor, Point centerOffset, int bitmapSize)
    {
        return point.Subtract(shiftOffset).Multiply(scaleFactor).Addition(centerOffset).InvertY().AdditionY(bitmapSize);
    }
    #region PrivateClass DrawingContextWithAntialiasing
    /// <summary>
    /// A DrawingVisual whose constructor sets VisualEdgeMode to Aliased; nothing else differs from
    /// its base class.
    /// </summary>
    private sealed class AliasedRenderedDrawingVisual : DrawingVisual
    {
        internal AliasedRenderedDrawingVisual()
        {
            VisualEdgeMode = EdgeMode.Aliased;
        }
    }
    #endregion
}
