/*
 * Holds the settings of a pattern's start area: which modules act as start, doubling and
 * inverse-doubling elements, their widths and spacing options, a colour key, a design height,
 * row-range mark keys, and two ordered lists of multi-step narrowing and widening items. Each
 * public property setter follows one sequence: ignore an equal value, record old and new values
 * with the transaction manager, move module or colour-table usage when a reference changes, store
 * the value, mark the parent modified and raise Changed. Process replays those recorded tasks for
 * undo and redo by sending them back through the same setters and list methods. Save writes only
 * format version 7 as short attributes plus child elements. Load accepts versions 2 to 7, writes
 * fields directly, and then turns key-form element references into id form when the parent is a
 * SinglePatternDefaultData. The optional modifyParent is the only link upward; while it is null,
 * modification and usage calls do nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Start;

/// <summary>
/// Shows the start element reference in the debugger. The class is both a child, forwarding every
/// modification and usage call to modifyParent, and a parent for the items that Load creates, which
/// receive this instance as their IModifyEnqueue and so reach the real parent through the
/// forwarding members below.
/// </summary>
[DebuggerDisplay("(StartData = {startElementKeyOrId})")]
internal class StartData : IStartData, IDataContractRef, IDataContract, IPhxCloneable<IStartData>, IModifyEnqueue
{
    /// <summary>
    /// A parameterless instance has no parent, so SetModified and the Update*Used calls fall
    /// through the null-conditional forwarders and do nothing. The key conversion at the end of
    /// Load is skipped as well, because a null parent is not a SinglePatternDefaultData.
    /// </summary>
    public StartData() : this(null) { }

    /// <summary>
    /// Subscribers to Changed are held by this object. FireChangedEvent raises it with the
    /// StartDataProperties value of the property that was just stored, so one handler can tell
    /// which of the many properties moved.
    /// </summary>
    [NotNull] private readonly WeakEvent changedEvent = new WeakEvent();
    /// <summary>
    /// Assigned only by the constructor. Every upward call goes through it with ?., and the setters
    /// pass it cast with as to IDataContract as the usage source, which becomes null when the
    /// parent does not implement that interface.
    /// </summary>
    private readonly IModifyEnqueue modifyParent;
    /// <summary>
    /// Module reference of the start element. Its setter moves module usage from the old reference
    /// to the new one, Save omits it while it is empty, and Load may replace a key-form value with
    /// an id-form one.
    /// </summary>
    private UnionKeKeyOrId startElementKeyOrId;

    /// <summary>
    /// A new three-key array is built for each instance and only a getter exists. No other member
    /// of this class reads or writes it: CopyTo, Save, Load and Process all leave it out, so clones
    /// and loaded instances carry their own freshly built array.
    /// </summary>
    public Key16[] DefaultRowRangeMarkKeysForDesign { get; } =
        [new Key16(101), new Key16(208), new Key16(302)];

    /// <summary>
    /// Signed offset, saved as t4 when non-zero. Only version 7 files carry it; loading an older
    /// file leaves it at 0.
    /// </summary>
    private short moveInsertPositionStartElementOffset;

    /// <summary>
    /// Null until set or loaded. Save writes it as a comma-joined list only when non-null, and Load
    /// parses such a list back, so a null array and a missing attribute correspond. An empty
    /// attribute value is skipped by Load and leaves the field as it was.
    /// </summary>
    private Key16[] startRowRangeMarkKeys;

    /// <summary>
    /// Saved as s6 only when true. Versions 2 and 3 also switch it on when a non-empty doubling
    /// element is read; versions 4 to 7 read it from its own attribute.
    /// </summary>
    private bool useDoubling;

    /// <summary>
    /// Saved as s5 only when true. Versions 3 to 7 read it as a boolean attribute; version 2 has no
    /// reader for it.
    /// </summary>
    private bool useStartRepeatAndEndArea;

    /// <summary>
    /// Raised by AddMultiStepNarrowingItem and DeleteMultiStepNarrowingItem with the change type
    /// and the item, after the list, the undo record and the parent's modified state have been
    /// updated.
    /// </summary>
    [NotNull] private readonly WeakEvent multiStepNarrowingItemsCollectionChangedEvent = new WeakEvent();

    /// <summary>
    /// Ordered list of narrowing items. Outside Load it changes only through the Add and Delete
    /// methods, which record undo tasks; Load appends to it directly. CopyTo pairs items by index,
    /// so the order matters.
    /// </summary>
    [NotNull]
    private readonly List<MultiStepNarrowingItemRef> multiStepNarrowingItems = new List<MultiStepNarrowingItemRef>();
    /// <summary>
    /// Module reference for the doubling element. Like the start element it is registered with the
    /// parent's module usage when set, and converted from key to id form at the end of Load.
    /// </summary>
    private UnionKeKeyOrId doublingElementKeyOrId;
    /// <summary>
    /// Doubling widths, saved as s3 and s4 only when non-zero. In version 2 and 3 files they are
    /// read only if a doubling flag is already set when the width attribute is met.
    /// </summary>
    private ushort doublingWidthLeft;
    private ushort doublingWidthRight;
    /// <summary>
    /// Enum setting saved as u2 only when different from the enum's default; files older than
    /// version 5 never set it.
    /// </summary>
    private DistanceMode doublingDistanceToMiddleMode;
    /// <summary>
    /// Starts at 1, not 0, and Save skips it while it equals 1, so a new instance and a file
    /// without u3 agree. Example: a value of 1 writes nothing and Load of that node keeps the
    /// initial 1; a value of 3 writes u3 with 3, which Load reads back.
    /// </summary>
    private ushort doublingDistanceToMiddleFixedValue = 1;
    /// <summary>
    /// Second distance mode, saved as u4 only when not the enum default and read from version 5 on.
    /// </summary>
    private DistanceMode doublingDistanceToEachOtherMode;
    /// <summary>
    /// Same default rule as the distance-to-middle value: initial 1, written as u5 only when it
    /// differs from 1.
    /// </summary>
    private ushort doublingDistanceToEachOtherFixedValue = 1;
    /// <summary>
    /// Enum settings of the doubling shape; Save writes each only when different from the enum's
    /// default, and Load reads them from version 5 onward.
    /// </summary>
    private Shape.ShapeNarrowingLook doublingShapeNarrowingLook;
    private Shape.ShapeOverlapWidthNarrowing doublingShapeOverlapWidthNarrowing;
    private StepAutoMoveMode doublingStepAutoMoveMode;
    /// <summary>
    /// Colour table key. Only its Key number is compared and saved (as y1, skipped when 0); its
    /// setter and most Load branches register it with the colour table.
    /// </summary>
    private Key16 colorKey;
    /// <summary>
    /// Saved as t0 when non-zero. Only version 6 and 7 files set it: version 2 skips the attribute
    /// silently and versions 3 to 5 report it as an ignored value.
    /// </summary>
    private ushort designHeightInRows;

    [NotNull]
    private readonly WeakEvent multiStepWideningItemsCollectionChangedEvent = new WeakEvent();

    /// <summary>
    /// Ordered list of widening items, kept under the same rules as the narrowing list.
    /// </summary>
    [NotNull]
    private readonly List<MultiStepWideningItemRef> multiStepWideningItems = new List<MultiStepWideningItemRef>();
    /// <summary>
    /// Inverse doubling flag, element and widths mirror the doubling fields; they are saved as s0,
    /// t3, u0 and u1 when set or non-zero.
    /// </summary>
    private bool useInverseDoubling;
    private UnionKeKeyOrId inverseDoublingElementKeyOrId;
    private ushort inverseDoublingWidthLeft;
    private ushort inverseDoublingWidthRight;

    /// <summary>
    /// The parent may be null, as in PhxClone and the item factories. Because the field is
    /// readonly, a StartData never changes its parent after construction.
    /// </summary>
    public StartData(IModifyEnqueue modifyParent) => this.modifyParent = modifyParent;

    /// <summary>
    /// Handlers are kept in changedEvent rather than in a compiler-generated delegate field; add
    /// and remove only forward to it.
    /// </summary>
    public event EventHandler<EventArgs<StartDataProperties>> Changed
    {
        add => changedEvent.Add(value);
        remove => changedEvent.Remove(value);
    }

    #region IStartData Members

    /// <summary>
    /// Order matters: the undo task and the usage update both read the old field before it is
    /// overwritten. Example: changing from A to B records (A, B), passes (A, B) to
    /// UpdateModuleUsed, then stores B. Assigning the current value does nothing, so no empty undo
    /// entry or event appears.
    /// </summary>
    public UnionKeKeyOrId StartElementKeyOrId
    {
        get => startElementKeyOrId;
        set
        {
            if (startElementKeyOrId != value)
            {
                AddTransactionTask(startElementKeyOrId, value, StartDataProperties.StartElementKeyOrId);
                UpdateModuleUsed(startElementKeyOrId, value, modifyParent as IDataContract);
                startElementKeyOrId = value;
                SetModified();
                FireChangedEvent(StartDataProperties.StartElementKeyOrId);
            }
        }
    }

    /// <summary>
    /// Same sequence as the other setters but without usage bookkeeping, since the offset is a
    /// plain number.
    /// </summary>
    public short MoveInsertPositionStartElementOffset
    {
        get => moveInsertPositionStartElementOffset;
        set
        {
            if (moveInsertPositionStartElementOffset != value)
            {
                AddTransactionTask(moveInsertPositionStartElementOffset, value,
                    StartDataProperties.MoveInsertPositionStartElementOffset);
                moveInsertPositionStartElementOffset = value;
                SetModified();
                FireChangedEvent(StartDataProperties.MoveInsertPositionStartElementOffset);
            }
        }
    }

    /// <summary>
    /// Compared by reference with !=, so assigning a new array with the same contents still records
    /// a task and raises Changed, while changing elements of the current array in place records
    /// nothing.
    /// </summary>
    public Key16[] StartRowRangeMarkKeys
    {
        get => startRowRangeMarkKeys;
        set
        {
            if (startRowRangeMarkKeys != value)
            {
                AddTransactionTask(startRowRangeMarkKeys, value, StartDataProperties.StartRowRangeMarkKeys);
                startRowRangeMarkKeys = value;
                SetModified();
                FireChangedEvent(StartDataProperties.StartRowRangeMarkKeys);
            }
        }
    }

    /// <summary>
    /// Plain flag; only the undo record, modified mark and Changed event follow a change.
    /// </summary>
    public bool UseStartRepeatAndEndArea
    {
        get => useStartRepeatAndEndArea;
        set
        {
            if (useStartRepeatAndEndArea != value)
            {
                AddTransactionTask(useStartRepeatAndEndArea, value, StartDataProperties.UseStartRepeatAndEndArea);
                useStartRepeatAndEndArea = value;
                SetModified();
                FireChangedEvent(StartDataProperties.UseStartRepeatAndEndArea);
            }
        }
    }

    /// <summary>
    /// Only Key is compared, so two Key16 values with the same Key count as equal here and the
    /// assignment is skipped.
    /// </summary>
    public Key16 ColorKey
    {
        get => colorKey;
        set
        {
            if (colorKey.Key != value.Key)
            {
                AddTransactionTask(colorKey, value, StartDataProperties.ColorKey);
                // Colour keys point into the colour table. Usage moves from the old key
                // to the new one before the field changes.
                UpdateTableUsed(colorKey, value, TableKind.Color, modifyParent as IDataContract);
                colorKey = value;
                SetModified();
                FireChangedEvent(StartDataProperties.ColorKey);
            }
        }
    }

    /// <summary>
    /// Row count of the design; a change is recorded and announced like any other plain value.
    /// </summary>
    public ushort DesignHeightInRows
    {
        get => designHeightInRows;
        set
        {
            if (designHeightInRows != value)
            {
                AddTransactionTask(designHeightInRows, value, StartDataProperties.DesignHeightInRows);
                designHeightInRows = value;
                SetModified();
                FireChangedEvent(StartDataProperties.DesignHeightInRows);
            }
        }
    }

    /// <summary>
    /// The clone has no parent, so its setters can still record transaction tasks through the
    /// manager but notify nothing upward. CopyTo fills it through its public setters and list
    /// methods.
    /// </summary>
    public IStartData PhxClone()
    {
        var result = new StartData(null);
        CopyTo(result);
        return result;
    }

    /// <summary>
    /// Writes through the target's setters, so the target records a task and raises Changed only
    /// for values that differ from its own. The row-range mark array is assigned by reference, so
    /// both instances hold the same array until one of them is given a new one.
    /// </summary>
    public void CopyTo(IStartData target)
    {
        #region Properties

        target.StartElementKeyOrId = startElementKeyOrId;
        target.MoveInsertPositionStartElementOffset = moveInsertPositionStartElementOffset;
        target.StartRowRangeMarkKeys = startRowRangeMarkKeys;
        target.UseStartRepeatAndEndArea = useStartRepeatAndEndArea;
        target.ColorKey = colorKey;
        target.DesignHeightInRows = designHeightInRows;
        target.DoublingElementKeyOrId = doublingElementKeyOrId;
        target.InverseDoublingElementKeyOrId = inverseDoublingElementKeyOrId;
        target.DoublingWidthLeft = doublingWidthLeft;
        target.DoublingWidthRight = doublingWidthRight;
        target.DoublingDistanceToMiddleMode = doublingDistanceToMiddleMode;
        target.DoublingDistanceToMiddleFixedValue = doublingDistanceToMiddleFixedValue;
        target.DoublingDistanceToEachOtherMode = doublingDistanceToEachOtherMode;
        target.DoublingDistanceToEachOtherFixedValue = doublingDistanceToEachOtherFixedValue;
        target.DoublingShapeNarrowingLook = doublingShapeNarrowingLook;
        target.DoublingShapeOverlapWidthNarrowing = doublingShapeOverlapWidthNarrowing;
        target.DoublingStepAutoMoveMode = doublingStepAutoMoveMode;
        target.InverseDoublingWidthLeft = inverseDoublingWidthLeft;
        target.InverseDoublingWidthRight = inverseDoublingWidthRight;
        // The flags are assigned after the elements and widths; every setter here only compares
        // and stores, so the order does not change the resulting values.
        target.UseDoubling = useDoubling;
        target.UseInverseDoubling = useInverseDoubling;

        #endregion

        #region MultiStepNarrowingItems

        // Brings the target list to the same length before copying contents. Example: source 3
        // items, target 1, so two new items are created and added; source 1, target 4, so the last
        // item is deleted three times. Each add and delete goes through the target's recording,
        // event-raising methods.
        while (target.MultiStepNarrowingItems.Count < multiStepNarrowingItems.Count)
        {
            var item = target.CreateMultiStepNarrowingItem();
            target.AddMultiStepNarrowingItem(item);
        }

        while (target.MultiStepNarrowingItems.Count > multiStepNarrowingItems.Count)
            target.DeleteMultiStepNarrowingItem(target.MultiStepNarrowingItems.Last());

        // Items are paired by position; after the two resize loops index i exists in both lists,
        // and each source item copies its own data into the target item at that index.
        for (var i = 0; i < multiStepNarrowingItems.Count; i++)
            ((IMultiStepNarrowingItemRef)multiStepNarrowingItems[i]).CopyTo(target.MultiStepNarrowingItems.ElementAt(i));

        #endregion

        #region MultiStepWideningItems

        // Same resize-then-copy steps as for the narrowing list, applied to the widening items.
        while (target.MultiStepWideningItems.Count < multiStepWideningItems.Count)
        {
            var item = target.CreateMultiStepWideningItem();
            target.AddMultiStepWideningItem(item);
        }

        while (target.MultiStepWideningItems.Count > multiStepWideningItems.Count)
            target.DeleteMultiStepWideningItem(target.MultiStepWideningItems.Last());

        // Widening items are paired by index in the same way, so the target keeps its own item
        // objects and only their contents change.
        for (var i = 0; i < multiStepWideningItems.Count; i++)
            ((IMultiStepWideningItemRef)multiStepWideningItems[i]).CopyTo(target.MultiStepWideningItems.ElementAt(i));

        #endregion
    }

    /// <summary>
    /// Wraps the property enum in event arguments; called last in each setter so handlers already
    /// see the new value.
    /// </summary>
    private void FireChangedEvent(StartDataProperties property) =>
        changedEvent.FireEvent(this, new EventArgs<StartDataProperties>(property));

    #endregion

    #region IModifyEnqueue Members

    /// <summary>
    /// Every IModifyEnqueue member forwards unchanged to the parent with ?., so a parentless
    /// instance absorbs these calls. Items loaded with this instance as parent reach the real
    /// parent through these methods.
    /// </summary>
    public void SetModified() => modifyParent?.SetModified();

    /// <summary>
    /// The source argument is passed through as given; StartData adds nothing of its own to the
    /// usage call.
    /// </summary>
    public void UpdateModuleUsed(UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue, IDataContract source) =>
        modifyParent?.UpdateModuleUsed(oldValue, newValue, source);

    public void UpdateColorArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source) =>
        modifyParent?.UpdateColorArrangementUsed(oldValue, newValue, source);

    public void UpdateModuleArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source) =>
        modifyParent?.UpdateModuleArrangementUsed(oldValue, newValue, source);

    public void UpdatePatternElementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source) =>
        modifyParent?.UpdatePatternElementUsed(oldValue, newValue, source);

    public void UpdateYarnElementUsed(YarnKey oldValue, YarnKey newValue, IDataContract source) =>
        modifyParent?.UpdateYarnElementUsed(oldValue, newValue, source);

    #region UpdateTableUsed

    /// <summary>
    /// Used for the colour key, with TableKind.Color as the target table and the old and new keys
    /// passed through unchanged.
    /// </summary>
    public void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source) =>
        modifyParent?.UpdateTableUsed(oldKey, newKey, targetTableKind, source);

    #endregion

    #endregion

    #region IValuesListParentRef Members

    #region MultiStepNarrowingItems

    /// <summary>
    /// Subscription goes to the narrowing collection's own event holder, separate from Changed, so
    /// property handlers are not called for list changes.
    /// </summary>
    public event EventHandler<EventArgs<MultiStepNarrowingItemsChangeType, IMultiStepNarrowingItemRef>>
        MultiStepNarrowingItemsCollectionChanged
    {
        add => multiStepNarrowingItemsCollectionChangedEvent.Add(value);
        remove => multiStepNarrowingItemsCollectionChangedEvent.Remove(value);
    }

    #endregion

    #endregion

    #region IStartData Members

    #region IDataContract Members

    /// <summary>
    /// Flag change follows the common setter sequence; it does not clear or touch the doubling
    /// element or widths.
    /// </summary>
    public bool UseDoubling
    {
        get => useDoubling;
        set
        {
            if (useDoubling != value)
            {
                AddTransactionTask(useDoubling, value, StartDataProperties.UseDoubling);
                useDoubling = value;
                SetModified();
                FireChangedEvent(StartDataProperties.UseDoubling);
            }
        }
    }

    /// <summary>
    /// Like the start element, the old reference is handed to UpdateModuleUsed before the field is
    /// overwritten.
    /// </summary>
    public UnionKeKeyOrId DoublingElementKeyOrId
    {
        get => doublingElementKeyOrId;
        set
        {
            if (doublingElementKeyOrId != value)
            {
                AddTransactionTask(doublingElementKeyOrId, value, StartDataProperties.DoublingElementKeyOrId);
                UpdateModuleUsed(doublingElementKeyOrId, value, modifyParent as IDataContract);
                doublingElementKeyOrId = value;
                SetModified();
                FireChangedEvent(StartDataProperties.DoublingElementKeyOrId);
            }
        }
    }

    /// <summary>
    /// Plain width value, recorded and announced; no range check is made here.
    /// </summary>
    public ushort DoublingWidthLeft
    {
        get => doublingWidthLeft;
        set
        {
            if (doublingWidthLeft != value)
            {
                AddTransactionTask(doublingWidthLeft, value, StartDataProperties.DoublingWidthLeft);
                doublingWidthLeft = value;
                SetModified();
                FireChangedEvent(StartDataProperties.DoublingWidthLeft);
            }
        }
    }

    /// <summary>
    /// Right-hand counterpart of DoublingWidthLeft with the same sequence.
    /// </summary>
    public ushort DoublingWidthRight
    {
        get => doublingWidthRight;
        set
        {
            if (doublingWidthRight != value)
            {
                AddTransactionTask(doublingWidthRight, value, StartDataProperties.DoublingWidthRight);
                doublingWidthRight = value;
                SetModified();
                FireChangedEvent(StartDataProperties.DoublingWidthRight);
            }
        }
    }

    /// <summary>
    /// Enum compared with !=, so switching back to the same mode does nothing.
    /// </summary>
    public DistanceMode DoublingDistanceToMiddleMode
    {
        get => doublingDistanceToMiddleMode;
        set
        {
            if (doublingDistanceToMiddleMode != value)
            {
                AddTransactionTask(doublingDistanceToMiddleMode, value,
                    StartDataProperties.DoublingDistanceToMiddleMode);
                doublingDistanceToMiddleMode = value;
                SetModified();
                FireChangedEvent(StartDataProperties.DoublingDistanceToMiddleMode);
            }
        }
    }

    /// <summary>
    /// Any ushort is stored, including 0; only Save treats the initial 1 specially.
    /// </summary>
    public ushort DoublingDistanceToMiddleFixedValue
    {
        get => doublingDistanceToMiddleFixedValue;
        set
        {
            if (doublingDistanceToMiddleFixedValue != value)
            {
                AddTransactionTask(doublingDistanceToMiddleFixedValue, value,
                    StartDataProperties.DoublingDistanceToMiddleFixedValue);
                doublingDistanceToMiddleFixedValue = value;
                SetModified();
                FireChangedEvent(StartDataProperties.DoublingDistanceToMiddleFixedValue);
            }
        }
    }

    /// <summary>
    /// Second distance mode, same sequence as the first.
    /// </summary>
    public DistanceMode DoublingDistanceToEachOtherMode
    {
        get => doublingDistanceToEachOtherMode;
        set
        {
            if (doublingDistanceToEachOtherMode != value)
            {
                AddTransactionTask(doublingDistanceToEachOtherMode, value,
                    StartDataProperties.DoublingDistanceToEachOtherMode);
                doublingDistanceToEachOtherMode = value;
                SetModified();
                FireChangedEvent(StartDataProperties.DoublingDistanceToEachOtherMode);
            }
        }
    }

    /// <summary>
    /// Stored as given; Save omits it while it is 1.
    /// </summary>
    public ushort DoublingDistanceToEachOtherFixedValue
    {
        get => doublingDistanceToEachOtherFixedValue;
        set
        {
            if (doublingDistanceToEachOtherFixedValue != value)
            {
                AddTransactionTask(doublingDistanceToEachOtherFixedValue, value,
                    StartDataProperties.DoublingDistanceToEachOtherFixedValue);
                doublingDistanceToEachOtherFixedValue = value;
                SetModified();
                FireChangedEvent(StartDataProperties.DoublingDistanceToEachOtherFixedValue);
            }
        }
    }

    /// <summary>
    /// Enum setting for the doubling shape look, same sequence.
    /// </summary>
    public Shape.ShapeNarrowingLook DoublingShapeNarrowingLook
    {
        get => doublingShapeNarrowingLook;
        set
        {
            if (doublingShapeNarrowingLook != value)
            {
                AddTransactionTask(doublingShapeNarrowingLook, value, StartDataProperties.DoublingShapeNarrowingLook);
                doublingShapeNarrowingLook = value;
                SetModified();
                FireChangedEvent(StartDataProperties.DoublingShapeNarrowingLook);
            }
        }
    }

    /// <summary>
    /// Enum setting for the overlap width, same sequence.
    /// </summary>
    public Shape.ShapeOverlapWidthNarrowing DoublingShapeOverlapWidthNarrowing
    {
        get => doublingShapeOverlapWidthNarrowing;
        set
        {
            if (doublingShapeOverlapWidthNarrowing != value)
            {
                AddTransactionTask(doublingShapeOverlapWidthNarrowing, value,
                    StartDataProperties.DoublingShapeOverlapWidthNarrowing);
                doublingShapeOverlapWidthNarrowing = value;
                SetModified();
                FireChangedEvent(StartDataProperties.DoublingShapeOverlapWidthNarrowing);
            }
        }
    }

    /// <summary>
    /// Enum setting for the step move mode, same sequence.
    /// </summary>
    public StepAutoMoveMode DoublingStepAutoMoveMode
    {
        get => doublingStepAutoMoveMode;
        set
        {
            if (doublingStepAutoMoveMode != value)
            {
                AddTransactionTask(doublingStepAutoMoveMode, value, StartDataProperties.DoublingStepAutoMoveMode);
                doublingStepAutoMoveMode = value;
                SetModified();
                FireChangedEvent(StartDataProperties.DoublingStepAutoMoveMode);
            }
        }
    }

    /// <summary>
    /// The backing list itself is returned behind IReadOnlyList, so a caller holding it sees later
    /// additions and removals without asking again.
    /// </summary>
    public IReadOnlyList<IMultiStepNarrowingItemRef> MultiStepNarrowingItems => multiStepNarrowingItems;

    /// <summary>
    /// Creates a detached item with no parent; it becomes part of this data only when passed to
    /// AddMultiStepNarrowingItem, which relocates it.
    /// </summary>
    public IMultiStepNarrowingItemRef CreateMultiStepNarrowingItem() => new MultiStepNarrowingItemRef(null);

    /// <summary>
    /// The item must be a MultiStepNarrowingItemRef; another implementation fails the cast with
    /// InvalidCastException before anything changes. The item is relocated to this data's parent,
    /// recorded as Added with a null old value, appended at the end and announced. There is no
    /// duplicate check, so adding the same item twice lists it twice.
    /// </summary>
    public void AddMultiStepNarrowingItem(IMultiStepNarrowingItemRef item)
    {
        var itemRef = (MultiStepNarrowingItemRef)item;
        itemRef.Relocate(modifyParent);
        AddTransactionTask(null, itemRef, MultiStepNarrowingItemsChangeType.Added);
        multiStepNarrowingItems.Add(itemRef);
        SetModified();
        FireMultiStepNarrowingItemsCollectionChangedEvent(MultiStepNarrowingItemsChangeType.Added, itemRef);
    }

    /// <summary>
    /// An item not in the list is ignored: no task, no modified mark, no event. Otherwise it is
    /// removed first, recorded as Removed with the item as old value, detached with Relocate(null)
    /// and announced. List.Remove takes only the first matching entry.
    /// </summary>
    public void DeleteMultiStepNarrowingItem(IMultiStepNarrowingItemRef item)
    {
        if (multiStepNarrowingItems.Contains(item))
        {
            var itemRef = (MultiStepNarrowingItemRef)item;
            multiStepNarrowingItems.Remove(itemRef);
            AddTransactionTask(itemRef, null, MultiStepNarrowingItemsChangeType.Removed);
            itemRef.Relocate(null);
            SetModified();
            FireMultiStepNarrowingItemsCollectionChangedEvent(MultiStepNarrowingItemsChangeType.Removed, itemRef);
        }
    }

    /// <summary>
    /// Carries both the change type and the item, so a handler can tell an addition from a removal
    /// without comparing lists.
    /// </summary>
    private void FireMultiStepNarrowingItemsCollectionChangedEvent(MultiStepNarrowingItemsChangeType changeType,
        IMultiStepNarrowingItemRef item) =>
        multiStepNarrowingItemsCollectionChangedEvent.FireEvent(this,
            new EventArgs<MultiStepNarrowingItemsChangeType, IMultiStepNarrowingItemRef>(changeType, item));

    #endregion

    #endregion

    #region IValuesListParentRef Members

    #region MultiStepWideningItems

    public event EventHandler<EventArgs<MultiStepWideningItemsChangeType, IMultiStepWideningItemRef>>
        MultiStepWideningItemsCollectionChanged
    {
        add => multiStepWideningItemsCollectionChangedEvent.Add(value);
        remove => multiStepWideningItemsCollectionChangedEvent.Remove(value);
    }

    #endregion

    #endregion

    #region IStartData Members

    #region IDataContract Members

    /// <summary>
    /// Flag for the inverse doubling; it is set independently of UseDoubling by this setter.
    /// </summary>
    public bool UseInverseDoubling
    {
        get => useInverseDoubling;
        set
        {
            if (useInverseDoubling != value)
            {
                AddTransactionTask(useInverseDoubling, value, StartDataProperties.UseInverseDoubling);
                useInverseDoubling = value;
                SetModified();
                FireChangedEvent(StartDataProperties.UseInverseDoubling);
            }
        }
    }

    /// <summary>
    /// The old inverse element is passed to UpdateModuleUsed before the field changes, as for the
    /// other element references.
    /// </summary>
    public UnionKeKeyOrId InverseDoublingElementKeyOrId
    {
        get => inverseDoublingElementKeyOrId;
        set
        {
            if (inverseDoublingElementKeyOrId != value)
            {
                AddTransactionTask(inverseDoublingElementKeyOrId, value,
                    StartDataProperties.InverseDoublingElementKeyOrId);
                UpdateModuleUsed(inverseDoublingElementKeyOrId, value, modifyParent as IDataContract);
                inverseDoublingElementKeyOrId = value;
                SetModified();
                FireChangedEvent(StartDataProperties.InverseDoublingElementKeyOrId);
            }
        }
    }

    /// <summary>
    /// Plain inverse width, recorded and announced.
    /// </summary>
    public ushort InverseDoublingWidthLeft
    {
        get => inverseDoublingWidthLeft;
        set
        {
            if (inverseDoublingWidthLeft != value)
            {
                AddTransactionTask(inverseDoublingWidthLeft, value, StartDataProperties.InverseDoublingWidthLeft);
                inverseDoublingWidthLeft = value;
                SetModified();
                FireChangedEvent(StartDataProperties.InverseDoublingWidthLeft);
            }
        }
    }

    /// <summary>
    /// Right-hand inverse width, same sequence.
    /// </summary>
    public ushort InverseDoublingWidthRight
    {
        get => inverseDoublingWidthRight;
        set
        {
            if (inverseDoublingWidthRight != value)
            {
                AddTransactionTask(inverseDoublingWidthRight, value, StartDataProperties.InverseDoublingWidthRight);
                inverseDoublingWidthRight = value;
                SetModified();
                FireChangedEvent(StartDataProperties.InverseDoublingWidthRight);
            }
        }
    }

    /// <summary>
    /// Live view of the widening list, as for the narrowing items.
    /// </summary>
    public IReadOnlyList<IMultiStepWideningItemRef> MultiStepWideningItems => multiStepWideningItems;

    /// <summary>
    /// Detached widening item; it joins this data only through AddMultiStepWideningItem.
    /// </summary>
    public IMultiStepWideningItemRef CreateMultiStepWideningItem() => new MultiStepWideningItemRef(null);

    /// <summary>
    /// Same steps as the narrowing add: cast, relocate to this data's parent, record Added, append,
    /// mark modified, announce.
    /// </summary>
    public void AddMultiStepWideningItem(IMultiStepWideningItemRef item)
    {
        var itemRef = (MultiStepWideningItemRef)item;
        itemRef.Relocate(modifyParent);
        AddTransactionTask(null, itemRef, MultiStepWideningItemsChangeType.Added);
        multiStepWideningItems.Add(itemRef);
        SetModified();
        FireMultiStepWideningItemsCollectionChangedEvent(MultiStepWideningItemsChangeType.Added, itemRef);
    }

    /// <summary>
    /// Absent items are ignored; a present one is removed, recorded as Removed, detached and
    /// announced.
    /// </summary>
    public void DeleteMultiStepWideningItem(IMultiStepWideningItemRef item)
    {
        if (multiStepWideningItems.Contains(item))
        {
            var itemRef = (MultiStepWideningItemRef)item;
            multiStepWideningItems.Remove(itemRef);
            AddTransactionTask(itemRef, null, MultiStepWideningItemsChangeType.Removed);
            itemRef.Relocate(null);
            SetModified();
            FireMultiStepWideningItemsCollectionChangedEvent(MultiStepWideningItemsChangeType.Removed, itemRef);
        }
    }

    /// <summary>
    /// Raised on the widening holder only, so narrowing subscribers are not called.
    /// </summary>
    private void FireMultiStepWideningItemsCollectionChangedEvent(MultiStepWideningItemsChangeType changeType,
        IMultiStepWideningItemRef item) =>
        multiStepWideningItemsCollectionChangedEvent.FireEvent(this,
            new EventArgs<MultiStepWideningItemsChangeType, IMultiStepWideningItemRef>(changeType, item));

    #endregion

    #endregion

    #region Load/Save

    /// <summary>
    /// Replays one recorded task. Undo applies OldValue and any other process type applies
    /// NewValue. The value goes through the public setter, so usage bookkeeping, the modified mark
    /// and Changed happen again exactly as for an edit. The task's Property is matched by its
    /// runtime enum type: StartDataProperties here, list change types in the two helpers.
    /// </summary>
    public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        switch (dataTaskRef.Property)
        {
            // Each cast to IDataTaskRef<T> must match the type the setter passed to
            // AddTransactionTask. Example: DesignHeightInRows was recorded with ushort values, so
            // it is read back as IDataTaskRef<ushort>; a different T would throw
            // InvalidCastException.
            case StartDataProperties startDataPropertyElements:
                switch (startDataPropertyElements)
                {
                    case StartDataProperties.StartElementKeyOrId:
                        // Going through the setter means undo also passes (new, old) to
                        // UpdateModuleUsed, so module usage moves back with the reference.
                        StartElementKeyOrId = processType == ProcessType.Undo
                            ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                            : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                        break;
                    case StartDataProperties.MoveInsertPositionStartElementOffset:
                        MoveInsertPositionStartElementOffset = processType == ProcessType.Undo
                            ? ((IDataTaskRef<short>)dataTaskRef).OldValue
                            : ((IDataTaskRef<short>)dataTaskRef).NewValue;
                        break;
                    case StartDataProperties.StartRowRangeMarkKeys:
                        // The array recorded at the time of the change is restored by reference,
                        // not rebuilt.
                        StartRowRangeMarkKeys = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Key16[]>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Key16[]>)dataTaskRef).NewValue;
                        break;
                    case StartDataProperties.ColorKey:
                        // Through the setter, undo also moves colour-table usage back to the old
                        // key.
                        ColorKey = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case StartDataProperties.DesignHeightInRows:
                        DesignHeightInRows = processType == ProcessType.Undo
                            ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue
                            : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        break;
                    case StartDataProperties.DoublingElementKeyOrId:
                        // Doubling element undo and redo move module usage like the start element.
                        DoublingElementKeyOrId = processType == ProcessType.Undo
                            ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                            : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                        break;
                    case StartDataProperties.InverseDoublingElementKeyOrId:
                        // Inverse element undo and redo move module usage the same way.
                        InverseDoublingElementKeyOrId = processType == ProcessType.Undo
                            ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                            : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                        break;
                    case StartDataProperties.DoublingWidthLeft:
                        DoublingWidthLeft = processType == ProcessType.Undo
                            ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue
                            : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        break;
                    case StartDataProperties.DoublingWidthRight:
                        DoublingWidthRight = processType == ProcessType.Undo
                            ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue
                            : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        break;
                    case StartDataProperties.DoublingDistanceToMiddleMode:
                        DoublingDistanceToMiddleMode = processType == ProcessType.Undo
                            ? ((IDataTaskRef<DistanceMode>)dataTaskRef).OldValue
                            : ((IDataTaskRef<DistanceMode>)dataTaskRef).NewValue;
                        break;
                    case StartDataProperties.DoublingDistanceToMiddleFixedValue:
                        DoublingDistanceToMiddleFixedValue = processType == ProcessType.Undo
                            ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue
                            : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        break;
                    case StartDataProperties.DoublingDistanceToEachOtherMode:
                        DoublingDistanceToEachOtherMode = processType == ProcessType.Undo
                            ? ((IDataTaskRef<DistanceMode>)dataTaskRef).OldValue
                            : ((IDataTaskRef<DistanceMode>)dataTaskRef).NewValue;
                        break;
                    case StartDataProperties.DoublingDistanceToEachOtherFixedValue:
                        DoublingDistanceToEachOtherFixedValue = processType == ProcessType.Undo
                            ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue
                            : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        break;
                    case StartDataProperties.DoublingShapeNarrowingLook:
                        DoublingShapeNarrowingLook = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Shape.ShapeNarrowingLook>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Shape.ShapeNarrowingLook>)dataTaskRef).NewValue;
                        break;
                    case StartDataProperties.DoublingShapeOverlapWidthNarrowing:
                        DoublingShapeOverlapWidthNarrowing = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Shape.ShapeOverlapWidthNarrowing>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Shape.ShapeOverlapWidthNarrowing>)dataTaskRef).NewValue;
                        break;
                    case StartDataProperties.DoublingStepAutoMoveMode:
                        DoublingStepAutoMoveMode = processType == ProcessType.Undo
                            ? ((IDataTaskRef<StepAutoMoveMode>)dataTaskRef).OldValue
                            : ((IDataTaskRef<StepAutoMoveMode>)dataTaskRef).NewValue;
                        break;
                    case StartDataProperties.InverseDoublingWidthLeft:
                        InverseDoublingWidthLeft = processType == ProcessType.Undo
                            ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue
                            : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        break;
                    case StartDataProperties.InverseDoublingWidthRight:
                        InverseDoublingWidthRight = processType == ProcessType.Undo
                            ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue
                            : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        break;
                    case StartDataProperties.UseDoubling:
                        // Flags are restored alone; elements and widths have their own tasks if
                        // they were changed.
                        UseDoubling = processType == ProcessType.Undo
                            ? ((IDataTaskRef<bool>)dataTaskRef).OldValue
                            : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case StartDataProperties.UseInverseDoubling:
                        UseInverseDoubling = processType == ProcessType.Undo
                            ? ((IDataTaskRef<bool>)dataTaskRef).OldValue
                            : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case StartDataProperties.UseStartRepeatAndEndArea:
                        UseStartRepeatAndEndArea = processType == ProcessType.Undo
                            ? ((IDataTaskRef<bool>)dataTaskRef).OldValue
                            : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    default:
                        // A StartDataProperties value without a case here throws, so every
                        // property whose setter records a task needs a matching case.
                        throw new ArgumentOutOfRangeException();
                }

                break;
            default:
                // Any other property type goes to both helpers; each acts only on its own enum
                // type, so a task whose property matches neither passes through without effect.
                CheckAndProcessNarrowing(dataTaskRef, processType);
                CheckAndProcessWidening(dataTaskRef, processType);

                break;
        }
    }

    /// <summary>
    /// Undo reverses the recorded list change and redo repeats it: an Added task is undone by
    /// deleting its NewValue, a Removed task by adding back its OldValue. The null checks skip
    /// tasks whose item on the needed side is missing.
    /// </summary>
    private void CheckAndProcessNarrowing(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        switch (dataTaskRef.Property)
        {
            case MultiStepNarrowingItemsChangeType multiStepNarrowingItemsChangeType:
                switch (multiStepNarrowingItemsChangeType)
                {
                    case MultiStepNarrowingItemsChangeType.Added:
                        // Added tasks carry the item as NewValue, as AddMultiStepNarrowingItem
                        // records it with a null old value.
                        if (((IDataTaskRef<MultiStepNarrowingItemRef>)dataTaskRef).NewValue != null)
                        {
                            if (processType == ProcessType.Undo)
                                DeleteMultiStepNarrowingItem(((IDataTaskRef<MultiStepNarrowingItemRef>)dataTaskRef)
                                    .NewValue);
                            else
                                AddMultiStepNarrowingItem(((IDataTaskRef<MultiStepNarrowingItemRef>)dataTaskRef)
                                    .NewValue);
                        }

                        break;
                    case MultiStepNarrowingItemsChangeType.Removed:
                        // Removed tasks carry the item as OldValue, matching the recording in
                        // DeleteMultiStepNarrowingItem.
                        if (((IDataTaskRef<MultiStepNarrowingItemRef>)dataTaskRef).OldValue != null)
                        {
                            if (processType == ProcessType.Undo)
                                AddMultiStepNarrowingItem(((IDataTaskRef<MultiStepNarrowingItemRef>)dataTaskRef)
                                    .OldValue);
                            else
                                DeleteMultiStepNarrowingItem(((IDataTaskRef<MultiStepNarrowingItemRef>)dataTaskRef)
                                    .OldValue);
                        }

                        break;
                    default:
                        // Only Added and Removed exist as handled change types; any other value
                        // throws.
                        throw new ArgumentOutOfRangeException();
                }

                break;
        }
    }

    /// <summary>
    /// Mirror of the narrowing helper for widening tasks, with the same Added and Removed handling.
    /// </summary>
    private void CheckAndProcessWidening(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        switch (dataTaskRef.Property)
        {
            case MultiStepWideningItemsChangeType multiStepWideningItemsChangeType:
                switch (multiStepWideningItemsChangeType)
                {
                    case MultiStepWideningItemsChangeType.Added:
                        if (((IDataTaskRef<MultiStepWideningItemRef>)dataTaskRef).NewValue != null)
                        {
                            if (processType == ProcessType.Undo)
                                DeleteMultiStepWideningItem(((IDataTaskRef<MultiStepWideningItemRef>)dataTaskRef)
                                    .NewValue);
                            else
                                AddMultiStepWideningItem(((IDataTaskRef<MultiStepWideningItemRef>)dataTaskRef)
                                    .NewValue);
                        }

                        break;
                    case MultiStepWideningItemsChangeType.Removed:
                        if (((IDataTaskRef<MultiStepWideningItemRef>)dataTaskRef).OldValue != null)
                        {
                            if (processType == ProcessType.Undo)
                                AddMultiStepWideningItem(((IDataTaskRef<MultiStepWideningItemRef>)dataTaskRef)
                                    .OldValue);
                            else
                                DeleteMultiStepWideningItem(((IDataTaskRef<MultiStepWideningItemRef>)dataTaskRef)
                                    .OldValue);
                        }

                        break;
                    default:
                        // An unhandled widening change type throws, as in the narrowing helper.
                        throw new ArgumentOutOfRangeException();
                }

                break;
        }
    }

    /// <summary>
    /// Passes this as the owner so the task can be handed back to Process. When
    /// TransactionManagerAccess.Instance is null nothing is recorded. For properties both values
    /// have the property's type; for the list methods one side is null.
    /// </summary>
    private void AddTransactionTask<T>(T oldValue, T newValue, Enum property) =>
        TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);

    /// <summary>
    /// Looks up the version this schema assigns to this data set; -1 means it is not stored and
    /// null is returned. Only version 7 can be written; any other version throws
    /// VersionNotFoundException naming this type and the version. Each attribute is set only when
    /// it differs from a new instance's value, so Load rebuilds omitted values from field
    /// initializers.
    /// </summary>
    public YElement Save(IStorageSchema schema, YElement targetNode)
    {
        var version = schema[StorageDataIdentifier.dataset008];

        if (version != -1)
        {
            #region Save latest version

            // Must equal the highest version that Load has a case for, or saved files could not be
            // read back.
            const int latestVersion = 7;

            if (version == latestVersion)
            {
                #region version 7

                // Booleans are written only when true, element references only when not empty,
                // numbers only when non-zero.
                if (useInverseDoubling)
                    targetNode.SetAttributeValue("s0", useInverseDoubling);
                if (useDoubling)
                    targetNode.SetAttributeValue("s6", useDoubling);
                if (!startElementKeyOrId.IsEmpty)
                    targetNode.SetAttributeValue("s8", startElementKeyOrId);
                // Keys are joined with commas, the same separator Load splits on.
                if (startRowRangeMarkKeys != null)
                    targetNode.SetAttributeValue("s1", startRowRangeMarkKeys.ToString(','));
                if (!doublingElementKeyOrId.IsEmpty)
                    targetNode.SetAttributeValue("s2", doublingElementKeyOrId);
                if (designHeightInRows != 0)
                    targetNode.SetAttributeValue("t0", designHeightInRows);
                if (!inverseDoublingElementKeyOrId.IsEmpty)
                    targetNode.SetAttributeValue("t3", inverseDoublingElementKeyOrId);
                if (moveInsertPositionStartElementOffset != 0)
                    targetNode.SetAttributeValue("t4", moveInsertPositionStartElementOffset);
                if (doublingWidthLeft != 0)
                    targetNode.SetAttributeValue("s3", doublingWidthLeft);
                if (doublingWidthRight != 0)
                    targetNode.SetAttributeValue("s4", doublingWidthRight);
                if (useStartRepeatAndEndArea)
                    targetNode.SetAttributeValue("s5", useStartRepeatAndEndArea);
                // Only the numeric Key is written, matching the Key-only comparison in the
                // ColorKey setter.
                if (colorKey.Key != 0)
                    targetNode.SetAttributeValue("y1", colorKey.Key);
                if (inverseDoublingWidthLeft != 0)
                    targetNode.SetAttributeValue("u0", inverseDoublingWidthLeft);
                if (inverseDoublingWidthRight != 0)
                    targetNode.SetAttributeValue("u1", inverseDoublingWidthRight);
                // Enum values are written only when they differ from the enum's default.
                if (doublingDistanceToMiddleMode != default)
                    targetNode.SetAttributeValue("u2", doublingDistanceToMiddleMode);
                // Compared with 1 because that is the field's initial value.
                if (doublingDistanceToMiddleFixedValue != 1)
                    targetNode.SetAttributeValue("u3", doublingDistanceToMiddleFixedValue);
                if (doublingDistanceToEachOtherMode != default)
                    targetNode.SetAttributeValue("u4", doublingDistanceToEachOtherMode);
                if (doublingDistanceToEachOtherFixedValue != 1)
                    targetNode.SetAttributeValue("u5", doublingDistanceToEachOtherFixedValue);
                if (doublingShapeNarrowingLook != default)
                    targetNode.SetAttributeValue("u6", doublingShapeNarrowingLook);
                if (doublingShapeOverlapWidthNarrowing != default)
                    targetNode.SetAttributeValue("u7", doublingShapeOverlapWidthNarrowing);
                if (doublingStepAutoMoveMode != default)
                    targetNode.SetAttributeValue("u8", doublingStepAutoMoveMode);

                // Child items are saved in list order, each into a new element; Load appends
                // children in document order, so the order survives a round trip.
                foreach (var narrowingItem in multiStepNarrowingItems)
                    targetNode.Add(narrowingItem.Save(schema, new YElement("s7")));

                foreach (var wideningItem in multiStepWideningItems)
                    targetNode.Add(wideningItem.Save(schema, new YElement("t4")));

                // The version attribute is added only when something else was written. Example: a
                // default instance with empty lists writes nothing, so no v is set.
                if (targetNode.HasAttributes || targetNode.HasElements)
                    targetNode.SetAttributeValue("v", version);

                #endregion
            }
            else
                throw new VersionNotFoundException(GetType().FullName + ": " + version);

            // Since v is added whenever anything was written, this branch is reached only when
            // nothing was written and the node arrived without attributes; the caller then gets
            // null instead of an empty element.
            if (!targetNode.HasAttributes)
                return null;

            #endregion

            return targetNode;
        }

        return null;
    }

    /// <summary>
    /// Reads one saved node into the fields directly, not through the setters, so loading records
    /// no undo tasks, raises no Changed event and does not call SetModified. Usage that setters
    /// would register is registered explicitly with an empty old value. Each version branch walks
    /// the attributes, then the child elements; unknown ones give warnings and are skipped,
    /// unparsable values give errors.
    /// </summary>
    public Boolean Load(YElement node)
    {
        // The version picks one whole branch; a file is read only with the rules of the version it
        // declares.
        int nodeVersion = node.VersionAttribute();

        switch (nodeVersion)
        {
            case -1:   // Fehler, bei allen Versionen soll eine Versionsnummer vor handen sein
                // A node without a version is rejected before any field changes, and Load returns
                // false.
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode,
                    true);
                return false;

            #region Read Version 2

            // Version 2 derives the doubling flags from the element ids and reads widths into
            // whichever doubling kind is enabled at that moment, so the result depends on
            // attribute order.
            case 2:
                // The iterator signals its end with -1; inside the loop AttribIteratorValue reads
                // the value of the current attribute.
                for (var attribute = node.AttribIteratorXmlKindFirst(); (int)attribute != -1;
                     attribute = node.AttribIteratorXmlKindNext())
                {
                    string value;
                    switch (attribute)
                    {
                        // These kinds are skipped without a warning; continue moves straight to
                        // the next attribute.
                        case XmlKind.Repetition_Version:
                        case XmlKind.FabricData_FabricSelectionMode:
                        case XmlKind.Start_DesignHeight:
                        case XmlKind.Repetition_FabricKey:
                            continue;

                        // A start element is kept only when it reads, parses, is non-empty and is
                        // in id form; an empty or key-form value is dropped without a report.
                        case XmlKind.Start_StartElementId:
                            if (!node.AttribIteratorValue(out value) ||
                                !UnionKeKeyOrId.TryParse(value, out var elementKeyOrId))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                                break;
                            }

                            if (!elementKeyOrId.IsEmpty && elementKeyOrId.IsId)
                                StartElementKeyOrId = elementKeyOrId;
                            break;
                        // An empty value leaves the keys unset; a non-empty one must parse as a
                        // comma-separated key list.
                        case XmlKind.Start_StartRowRangeMarkIds:
                            if (!node.AttribIteratorValue(out value))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                                break;
                            }

                            if (!string.IsNullOrEmpty(value) &&
                                !value.TryParse(',', out startRowRangeMarkKeys))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        // Parsing writes straight into the field, so a failed parse still
                        // overwrites it with whatever TryParse assigns. A non-empty element
                        // switches doubling on and registers the module with an empty old value.
                        case XmlKind.FabricData_DoublingRepeatElementId:
                            if (!node.AttribIteratorValue(out value) ||
                                !UnionKeKeyOrId.TryParse(value, out doublingElementKeyOrId))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                                break;
                            }

                            if (!doublingElementKeyOrId.IsEmpty)
                            {
                                useDoubling = true;
                                UpdateModuleUsed(KeKey16.Empty, doublingElementKeyOrId,
                                    modifyParent as IDataContract);
                            }

                            break;
                        // Inverse doubling is enabled only when doubling is not already on.
                        // Example: if a non-empty doubling element came earlier, useDoubling is
                        // true, so this element is stored in the field but useInverseDoubling
                        // stays false and no usage is registered for it.
                        case XmlKind.FabricData_InverseDoublingRepeatElementId:
                            if (!node.AttribIteratorValue(out value) ||
                                !UnionKeKeyOrId.TryParse(value, out inverseDoublingElementKeyOrId))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                                break;
                            }

                            if (!inverseDoublingElementKeyOrId.IsEmpty && !useDoubling)
                            {
                                useInverseDoubling = true;
                                UpdateModuleUsed(KeKey16.Empty,
                                    inverseDoublingElementKeyOrId, modifyParent as IDataContract);
                            }

                            break;
                        // The width goes to whichever doubling kinds are enabled at this moment.
                        // Example: with useDoubling true and useInverseDoubling false only
                        // doublingWidthLeft is read; if neither flag is set yet, the value is not
                        // stored anywhere.
                        case XmlKind.FabricData_DoublingRepeatLeft:
                            if (useDoubling)
                                if (!node.AttribIteratorValue(out doublingWidthLeft))
                                    FileReportWriter.AddError(node.Name.LocalName, attribute,
                                        FileReport.ErrorType.InvalidValue, false);
                            if (useInverseDoubling)
                                if (!node.AttribIteratorValue(out inverseDoublingWidthLeft))
                                    FileReportWriter.AddError(node.Name.LocalName, attribute,
                                        FileReport.ErrorType.InvalidValue, false);
                            break;
                        // Right width follows the same flag-dependent rule as the left width.
                        case XmlKind.FabricData_DoublingRepeatRight:
                            if (useDoubling)
                                if (!node.AttribIteratorValue(out doublingWidthRight))
                                    FileReportWriter.AddError(node.Name.LocalName, attribute,
                                        FileReport.ErrorType.InvalidValue, false);
                            if (useInverseDoubling)
                                if (!node.AttribIteratorValue(out inverseDoublingWidthRight))
                                    FileReportWriter.AddError(node.Name.LocalName, attribute,
                                        FileReport.ErrorType.InvalidValue, false);
                            break;
                        // Reads the doubling flag; an explicit false also clears the doubling
                        // element read so far.
                        case XmlKind.FabricData_Shape_AddElement:
                            if (!node.AttribIteratorValue(out useDoubling))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            }
                            else if (!useDoubling)
                            {
                                doublingElementKeyOrId = KeKey16.Empty;
                            }

                            break;
                        // In this version the value of this attribute is parsed as the start
                        // element and registered as a module when it parses.
                        case XmlKind.Repetition_StartEndArea_Add:
                            if (!node.AttribIteratorValue(out value) ||
                                !UnionKeKeyOrId.TryParse(value, out startElementKeyOrId))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            }
                            else
                            {
                                UpdateModuleUsed(KeKey16.Empty, startElementKeyOrId, modifyParent as IDataContract);
                            }

                            break;
                        // A design module id that fails to read or parse is only a warning; a good
                        // one becomes the start element and is registered.
                        case XmlKind.Start_DesignModuleId:
                            if (!node.AttribIteratorValue(out value) ||
                                !UnionKeKeyOrId.TryParse(value, out startElementKeyOrId))
                            {
                                FileReportWriter.AddWarning(node.Name.LocalName, attribute,
                                    FileReport.WarningType.ValueIgnored);
                            }
                            else
                            {
                                UpdateModuleUsed(KeKey16.Empty, startElementKeyOrId, modifyParent as IDataContract);
                            }

                            break;
                        // Reads the inverse doubling flag; an explicit false clears the inverse
                        // element read so far.
                        case XmlKind.FabricData_Shape_AddElement_InvertedRepeat:
                            if (!node.AttribIteratorValue(out useInverseDoubling))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            }
                            else if (!useInverseDoubling)
                            {
                                inverseDoublingElementKeyOrId = KeKey16.Empty;
                            }

                            break;
                        // The colour key is parsed as text; on success it is registered with the
                        // colour table with an empty old key.
                        case XmlKind.Start_ExtColor:
                            if (!node.AttribIteratorValue(out value) || !Key16.TryParse(value, out colorKey))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            else
                                UpdateTableUsed(Key16.Empty, colorKey, TableKind.Color, modifyParent as IDataContract);
                            break;
                        // Any attribute without a case is reported as ignored and reading
                        // continues.
                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, attribute,
                                FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }

                // Children are read after all attributes. Each item is created with this instance
                // as parent and appended only if it loads; the first failing child makes Load
                // return false at once, leaving attributes and earlier children applied and
                // skipping the key conversion.
                for (var childKind = node.ElementIteratorXmlKindFirst(out var childElement); (int)childKind != -1;
                     childKind = node.ElementIteratorXmlKindNext(childElement))
                    switch (childKind)
                    {
                        #region Multi Step Narrowing

                        case XmlKind.NarrowingShaping_MultiStepItem:
                            // Loaded items get this StartData as parent, while items added later
                            // through AddMultiStepNarrowingItem are relocated to this data's
                            // parent.
                            var item = new MultiStepNarrowingItemRef(this);
                            if (!item.Load(childElement))
                                return false;

                            // Appended directly, so loading produces no Added task and no
                            // collection event.
                            multiStepNarrowingItems.Add(item);
                            break;

                        #endregion

                        #region Multi Step Widening Inverted Repetition

                        case XmlKind.InvertedShaping_InvertedRepetition_MultiStepItem:
                            var wideningItem = new MultiStepWideningItemRef(this);
                            if (!wideningItem.Load(childElement))
                                return false;

                            multiStepWideningItems.Add(wideningItem);
                            break;

                        #endregion

                        // Unknown child elements are reported by name and skipped.
                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName,
                                childElement.Name.LocalName, FileReport.WarningType.ValueIgnored);
                            break;
                    }

                break;

            #endregion

            #region Read Version 3

            // Version 3 differs from 2: Shape_AddElement is skipped, inverse doubling switches on
            // from its element even when doubling is on, the start-end-area attribute is a flag,
            // and the colour is read as a number.
            case 3:
                for (var attribute = node.AttribIteratorXmlKindFirst(); (int)attribute != -1;
                     attribute = node.AttribIteratorXmlKindNext())
                {
                    string value;
                    switch (attribute)
                    {
                        case XmlKind.Repetition_Version:
                        case XmlKind.FabricData_Shape_AddElement:
                        case XmlKind.FabricData_FabricSelectionMode:
                            continue;

                        #region Attributes

                        // A value that cannot be read is skipped here without a report.
                        case XmlKind.Start_StartRowRangeMarkIds:
                            if (!node.AttribIteratorValue(out value))
                                break;

                            if (!string.IsNullOrEmpty(value) &&
                                !value.TryParse(',', out startRowRangeMarkKeys))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        // As in version 2, a non-empty doubling element switches useDoubling on
                        // and is registered.
                        case XmlKind.FabricData_DoublingRepeatElementId:
                            if (!node.AttribIteratorValue(out value) ||
                                !UnionKeKeyOrId.TryParse(value, out doublingElementKeyOrId))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                                break;
                            }

                            if (!doublingElementKeyOrId.IsEmpty)
                            {
                                useDoubling = true;
                                UpdateModuleUsed(KeKey16.Empty, doublingElementKeyOrId,
                                    modifyParent as IDataContract);
                            }

                            break;
                        case XmlKind.FabricData_InverseDoublingRepeatElementId:
                            if (!node.AttribIteratorValue(out value) ||
                                !UnionKeKeyOrId.TryParse(value, out inverseDoublingElementKeyOrId))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                                break;
                            }

                            // Both flags can be true in this version; each width attribute below
                            // is then read twice, once into the doubling width and once into the
                            // inverse width.
                            if (!inverseDoublingElementKeyOrId.IsEmpty)
                            {
                                useInverseDoubling = true;
                                UpdateModuleUsed(KeKey16.Empty,
                                    inverseDoublingElementKeyOrId, modifyParent as IDataContract);
                            }

                            break;
                        case XmlKind.FabricData_DoublingRepeatLeft:
                            if (useDoubling)
                                if (!node.AttribIteratorValue(out doublingWidthLeft))
                                    FileReportWriter.AddError(node.Name.LocalName, attribute,
                                        FileReport.ErrorType.InvalidValue, false);
                            if (useInverseDoubling)
                                if (!node.AttribIteratorValue(out inverseDoublingWidthLeft))
                                    FileReportWriter.AddError(node.Name.LocalName, attribute,
                                        FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.FabricData_DoublingRepeatRight:
                            if (useDoubling)
                                if (!node.AttribIteratorValue(out doublingWidthRight))
                                    FileReportWriter.AddError(node.Name.LocalName, attribute,
                                        FileReport.ErrorType.InvalidValue, false);
                            if (useInverseDoubling)
                                if (!node.AttribIteratorValue(out inverseDoublingWidthRight))
                                    FileReportWriter.AddError(node.Name.LocalName, attribute,
                                        FileReport.ErrorType.InvalidValue, false);
                            break;
                        // Read as a boolean into the start-end-area flag.
                        case XmlKind.Repetition_StartEndArea_Add:
                            if (!node.AttribIteratorValue(out useStartRepeatAndEndArea))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.Start_DesignModuleId:
                            if (!node.AttribIteratorValue(out value) ||
                                !UnionKeKeyOrId.TryParse(value, out startElementKeyOrId))
                            {
                                FileReportWriter.AddWarning(node.Name.LocalName, attribute,
                                    FileReport.WarningType.ValueIgnored);
                            }
                            else
                            {
                                UpdateModuleUsed(KeKey16.Empty, startElementKeyOrId, modifyParent as IDataContract);
                            }

                            break;

                        // The colour is read as a ushort and wrapped in a new Key16; this branch
                        // makes no colour-table call.
                        case XmlKind.Start_ExtColor:
                            if (!node.AttribIteratorValue(out ushort colorValue))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            else
                                colorKey = new Key16(colorValue);
                            break;

                        #endregion

                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, attribute,
                                FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }

                // Children are handled the same way in every version.
                for (var childKind = node.ElementIteratorXmlKindFirst(out var childElement); (int)childKind != -1;
                     childKind = node.ElementIteratorXmlKindNext(childElement))
                    switch (childKind)
                    {
                        #region Multi Step Narrowing

                        case XmlKind.NarrowingShaping_MultiStepItem:
                            var item = new MultiStepNarrowingItemRef(this);
                            if (!item.Load(childElement))
                                return false;

                            multiStepNarrowingItems.Add(item);
                            break;

                        #endregion

                        #region Multi Step Widening Inverted Repetition

                        case XmlKind.InvertedShaping_InvertedRepetition_MultiStepItem:
                            var wideningItem = new MultiStepWideningItemRef(this);
                            if (!wideningItem.Load(childElement))
                                return false;

                            multiStepWideningItems.Add(wideningItem);
                            break;

                        #endregion

                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName,
                                childElement.Name.LocalName, FileReport.WarningType.ValueIgnored);
                            break;
                    }

                break;

            #endregion

            #region Read Version 4

            // From version 4 each setting has its own attribute: flags are read explicitly instead
            // of derived, widths are read unconditionally, and the inverse widths come from
            // separate InvertedShaping attributes.
            case 4:
                for (var attribute = node.AttribIteratorXmlKindFirst(); (int)attribute != -1;
                     attribute = node.AttribIteratorXmlKindNext())
                {
                    string value;
                    switch (attribute)
                    {
                        case XmlKind.Repetition_Version:
                        case XmlKind.FabricData_FabricSelectionMode:
                            continue;

                        case XmlKind.Start_StartElementId:
                            if (!node.AttribIteratorValue(out useInverseDoubling))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.Start_StartRowRangeMarkIds:
                            // A read failure is reported under the iterator's attribute name
                            // rather than the XmlKind value.
                            if (!node.AttribIteratorValue(out value))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName,
                                    FileReport.ErrorType.InvalidValue, false);
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(value) && !value.TryParse(',', out startRowRangeMarkKeys))
                                    FileReportWriter.AddError(node.Name.LocalName, attribute,
                                        FileReport.ErrorType.InvalidValue, false);
                            }

                            break;
                        // Unlike versions 2 and 3, a parsed element does not set useDoubling; the
                        // flag comes only from its own attribute.
                        case XmlKind.FabricData_DoublingRepeatElementId:
                            if (!node.AttribIteratorValue(out value) ||
                                !UnionKeKeyOrId.TryParse(value, out doublingElementKeyOrId))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            }
                            else
                            {
                                UpdateModuleUsed(KeKey16.Empty, doublingElementKeyOrId, modifyParent as IDataContract);
                            }

                            break;
                        // The inverse element is registered whenever it parses, even when empty,
                        // without touching the inverse flag.
                        case XmlKind.FabricData_InverseDoublingRepeatElementId:
                            if (!node.AttribIteratorValue(out value) ||
                                !UnionKeKeyOrId.TryParse(value, out inverseDoublingElementKeyOrId))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            }
                            else
                            {
                                UpdateModuleUsed(KeKey16.Empty, inverseDoublingElementKeyOrId, modifyParent as IDataContract);
                            }

                            break;
                        // Read without any flag check, so attribute order no longer affects where
                        // widths go.
                        case XmlKind.FabricData_DoublingRepeatLeft:
                            if (!node.AttribIteratorValue(out doublingWidthLeft))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.FabricData_DoublingRepeatRight:
                            if (!node.AttribIteratorValue(out doublingWidthRight))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.Repetition_StartEndArea_Add:
                            if (!node.AttribIteratorValue(out useStartRepeatAndEndArea))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        // The doubling flag is read as a boolean and nothing else is cleared.
                        case XmlKind.FabricData_Shape_AddElement:
                            if (!node.AttribIteratorValue(out useDoubling))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        // Same warning-only handling of the design module id as in earlier
                        // versions.
                        case XmlKind.Start_DesignModuleId:
                            if (!node.AttribIteratorValue(out value) ||
                                !UnionKeKeyOrId.TryParse(value, out startElementKeyOrId))
                                FileReportWriter.AddWarning(node.Name.LocalName, attribute,
                                    FileReport.WarningType.ValueIgnored);
                            else
                                UpdateModuleUsed(KeKey16.Empty, startElementKeyOrId, modifyParent as IDataContract);
                            break;

                        #region Start inverted Step Repeat

                        // Inverse widths have their own attributes from this version on.
                        case XmlKind.InvertedShaping_InvertedRepetition_Left:
                            if (!node.AttribIteratorValue(out inverseDoublingWidthLeft))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.InvertedShaping_InvertedRepetition_Right:
                            if (!node.AttribIteratorValue(out inverseDoublingWidthRight))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;

                        #endregion

                        // Text colour key, registered with the colour table when it parses.
                        case XmlKind.Start_ExtColor:
                            if (!node.AttribIteratorValue(out value) || !Key16.TryParse(value, out colorKey))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            else
                                UpdateTableUsed(Key16.Empty, colorKey, TableKind.Color, modifyParent as IDataContract);
                            break;
                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, attribute,
                                FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }

                // Same child handling as the other versions.
                for (var childKind = node.ElementIteratorXmlKindFirst(out var childElement); (int)childKind != -1;
                     childKind = node.ElementIteratorXmlKindNext(childElement))
                    switch (childKind)
                    {
                        #region Multi Step Narrowing

                        case XmlKind.NarrowingShaping_MultiStepItem:
                            var item = new MultiStepNarrowingItemRef(this);
                            if (!item.Load(childElement))
                                return false;

                            multiStepNarrowingItems.Add(item);
                            break;

                        #endregion

                        #region Multi Step Widening Inverted Repetition

                        case XmlKind.InvertedShaping_InvertedRepetition_MultiStepItem:
                            var wideningItem = new MultiStepWideningItemRef(this);
                            if (!wideningItem.Load(childElement))
                                return false;

                            multiStepWideningItems.Add(wideningItem);
                            break;

                        #endregion

                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName,
                                childElement.Name.LocalName, FileReport.WarningType.ValueIgnored);
                            break;
                    }

                break;

            #endregion

            #region Read Version 5

            // Version 5 adds the doubling distance and shape options to the version 4 attributes.
            case 5:
                for (var attribute = node.AttribIteratorXmlKindFirst(); (int)attribute != -1;
                     attribute = node.AttribIteratorXmlKindNext())
                {
                    string value;
                    switch (attribute)
                    {
                        case XmlKind.Repetition_Version:
                        case XmlKind.FabricData_FabricSelectionMode:
                            continue;

                        case XmlKind.Start_StartElementId:
                            if (!node.AttribIteratorValue(out useInverseDoubling))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.Start_StartRowRangeMarkIds:
                            if (!node.AttribIteratorValue(out value))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName,
                                    FileReport.ErrorType.InvalidValue, false);
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(value) && !value.TryParse(',', out startRowRangeMarkKeys))
                                    FileReportWriter.AddError(node.Name.LocalName, attribute,
                                        FileReport.ErrorType.InvalidValue, false);
                            }

                            break;
                        case XmlKind.FabricData_DoublingRepeatElementId:
                            if (!node.AttribIteratorValue(out value) ||
                                !UnionKeKeyOrId.TryParse(value, out doublingElementKeyOrId))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            }
                            else
                            {
                                UpdateModuleUsed(KeKey16.Empty, doublingElementKeyOrId, modifyParent as IDataContract);
                            }

                            break;
                        case XmlKind.FabricData_InverseDoublingRepeatElementId:
                            if (!node.AttribIteratorValue(out value) ||
                                !UnionKeKeyOrId.TryParse(value, out inverseDoublingElementKeyOrId))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            }
                            else
                            {
                                UpdateModuleUsed(KeKey16.Empty, inverseDoublingElementKeyOrId, modifyParent as IDataContract);
                            }

                            break;
                        case XmlKind.FabricData_DoublingRepeatLeft:
                            if (!node.AttribIteratorValue(out doublingWidthLeft))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.FabricData_DoublingRepeatRight:
                            if (!node.AttribIteratorValue(out doublingWidthRight))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.Repetition_StartEndArea_Add:
                            if (!node.AttribIteratorValue(out useStartRepeatAndEndArea))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.FabricData_Shape_AddElement:
                            if (!node.AttribIteratorValue(out useDoubling))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.Start_DesignModuleId:
                            if (!node.AttribIteratorValue(out value) ||
                                !UnionKeKeyOrId.TryParse(value, out startElementKeyOrId))
                                FileReportWriter.AddWarning(node.Name.LocalName, attribute,
                                    FileReport.WarningType.ValueIgnored);
                            else
                                UpdateModuleUsed(KeKey16.Empty, startElementKeyOrId, modifyParent as IDataContract);
                            break;

                        #region Start inverted Step Repeat

                        case XmlKind.InvertedShaping_InvertedRepetition_Left:
                            if (!node.AttribIteratorValue(out inverseDoublingWidthLeft))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.InvertedShaping_InvertedRepetition_Right:
                            if (!node.AttribIteratorValue(out inverseDoublingWidthRight))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;

                        #endregion

                        #region Step Width Effort Options

                        // Enum.TryParse writes straight into the field and sets it to the enum's
                        // default when the text does not parse, so a bad mode leaves the default,
                        // not the earlier value. It accepts member names and numeric strings,
                        // including numbers no member has.
                        case XmlKind.Shaping_Distance_Modus:
                            if (!node.AttribIteratorValue(out value) ||
                                !Enum.TryParse(value, out doublingDistanceToMiddleMode))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        // Read straight into the field that starts at 1; a missing attribute keeps
                        // that 1, which is what Save relies on when it omits u3.
                        case XmlKind.Shaping_Distance_Fixed_Value:
                            if (!node.AttribIteratorValue(out doublingDistanceToMiddleFixedValue))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.Shaping_Distance_ActivateSecondModulValue:
                            if (!node.AttribIteratorValue(out value) ||
                                !Enum.TryParse(value, out doublingDistanceToEachOtherMode))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        // Same rule for the second fixed value, whose initial value is also 1.
                        case XmlKind.Shaping_Distance_EdiatbleValue:
                            if (!node.AttribIteratorValue(out doublingDistanceToEachOtherFixedValue))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        // Parsed into a local first, so a bad value reports an error and leaves
                        // doublingShapeNarrowingLook untouched, unlike the mode fields above.
                        case XmlKind.Shaping_EfforFormNarrowing_Select:
                            if (!node.AttribIteratorValue(out value) ||
                                !Enum.TryParse<Shape.ShapeNarrowingLook>(value, out var shapeNarrowingLook))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            else
                                doublingShapeNarrowingLook = shapeNarrowingLook;
                            break;
                        // Also parsed through a local, so the overlap setting is changed only on
                        // success.
                        case XmlKind.Shaping_OverlapSize_Select:
                            if (!node.AttribIteratorValue(out value) ||
                                !Enum.TryParse<Shape.ShapeOverlapWidthNarrowing>(value,
                                    out var shapeOverlapWidthNarrowing))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            else
                                doublingShapeOverlapWidthNarrowing = shapeOverlapWidthNarrowing;
                            break;
                        // Parsed straight into the field like the distance modes.
                        case XmlKind.Shaping_Stuffer_Select:
                            if (!node.AttribIteratorValue(out value) ||
                                !Enum.TryParse(value, out doublingStepAutoMoveMode))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;

                        #endregion

                        // Text colour key with colour-table registration, as in version 4.
                        case XmlKind.Start_ExtColor:
                            if (!node.AttribIteratorValue(out value) || !Key16.TryParse(value, out colorKey))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            else
                                UpdateTableUsed(Key16.Empty, colorKey, TableKind.Color, modifyParent as IDataContract);
                            break;
                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, attribute,
                                FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }

                // Same child handling as the other versions.
                for (var childKind = node.ElementIteratorXmlKindFirst(out var childElement); (int)childKind != -1;
                     childKind = node.ElementIteratorXmlKindNext(childElement))
                    switch (childKind)
                    {
                        #region Multi Step Narrowing

                        case XmlKind.NarrowingShaping_MultiStepItem:
                            var item = new MultiStepNarrowingItemRef(this);
                            if (!item.Load(childElement))
                                return false;

                            multiStepNarrowingItems.Add(item);
                            break;

                        #endregion

                        #region Multi Step Widening Inverted Repetition

                        case XmlKind.InvertedShaping_InvertedRepetition_MultiStepItem:
                            var wideningItem = new MultiStepWideningItemRef(this);
                            if (!wideningItem.Load(childElement))
                                return false;

                            multiStepWideningItems.Add(wideningItem);
                            break;

                        #endregion

                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName,
                                childElement.Name.LocalName, FileReport.WarningType.ValueIgnored);
                            break;
                    }

                break;

            #endregion

            #region Read Version 6

            // Version 6 is version 5 plus the design height attribute.
            case 6:
                for (var attribute = node.AttribIteratorXmlKindFirst(); (int)attribute != -1;
                     attribute = node.AttribIteratorXmlKindNext())
                {
                    string value;
                    switch (attribute)
                    {
                        case XmlKind.Repetition_Version:
                        case XmlKind.FabricData_FabricSelectionMode:
                            continue;

                        case XmlKind.Start_StartElementId:
                            if (!node.AttribIteratorValue(out useInverseDoubling))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.Start_StartRowRangeMarkIds:
                            if (!node.AttribIteratorValue(out value))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName,
                                    FileReport.ErrorType.InvalidValue, false);
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(value) && !value.TryParse(',', out startRowRangeMarkKeys))
                                    FileReportWriter.AddError(node.Name.LocalName, attribute,
                                        FileReport.ErrorType.InvalidValue, false);
                            }

                            break;
                        case XmlKind.FabricData_DoublingRepeatElementId:
                            if (!node.AttribIteratorValue(out value) ||
                                !UnionKeKeyOrId.TryParse(value, out doublingElementKeyOrId))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            }
                            else
                            {
                                UpdateModuleUsed(KeKey16.Empty, doublingElementKeyOrId, modifyParent as IDataContract);
                            }

                            break;
                        case XmlKind.FabricData_InverseDoublingRepeatElementId:
                            if (!node.AttribIteratorValue(out value) ||
                                !UnionKeKeyOrId.TryParse(value, out inverseDoublingElementKeyOrId))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            }
                            else
                            {
                                UpdateModuleUsed(KeKey16.Empty, inverseDoublingElementKeyOrId, modifyParent as IDataContract);
                            }

                            break;
                        case XmlKind.FabricData_DoublingRepeatLeft:
                            if (!node.AttribIteratorValue(out doublingWidthLeft))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.FabricData_DoublingRepeatRight:
                            if (!node.AttribIteratorValue(out doublingWidthRight))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.Repetition_StartEndArea_Add:
                            if (!node.AttribIteratorValue(out useStartRepeatAndEndArea))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.FabricData_Shape_AddElement:
                            if (!node.AttribIteratorValue(out useDoubling))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.Start_DesignModuleId:
                            if (!node.AttribIteratorValue(out value) ||
                                !UnionKeKeyOrId.TryParse(value, out startElementKeyOrId))
                                FileReportWriter.AddWarning(node.Name.LocalName, attribute,
                                    FileReport.WarningType.ValueIgnored);
                            else
                                UpdateModuleUsed(KeKey16.Empty, startElementKeyOrId, modifyParent as IDataContract);
                            break;

                        #region Start inverted Step Repeat

                        case XmlKind.InvertedShaping_InvertedRepetition_Left:
                            if (!node.AttribIteratorValue(out inverseDoublingWidthLeft))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.InvertedShaping_InvertedRepetition_Right:
                            if (!node.AttribIteratorValue(out inverseDoublingWidthRight))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;

                        #endregion

                        #region Step Width Effort Options

                        case XmlKind.Shaping_Distance_Modus:
                            if (!node.AttribIteratorValue(out value) ||
                                !Enum.TryParse(value, out doublingDistanceToMiddleMode))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.Shaping_Distance_Fixed_Value:
                            if (!node.AttribIteratorValue(out doublingDistanceToMiddleFixedValue))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.Shaping_Distance_ActivateSecondModulValue:
                            if (!node.AttribIteratorValue(out value) ||
                                !Enum.TryParse(value, out doublingDistanceToEachOtherMode))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.Shaping_Distance_EdiatbleValue:
                            if (!node.AttribIteratorValue(out doublingDistanceToEachOtherFixedValue))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.Shaping_EfforFormNarrowing_Select:
                            if (!node.AttribIteratorValue(out value) ||
                                !Enum.TryParse<Shape.ShapeNarrowingLook>(value, out var shapeNarrowingLook))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            else
                                doublingShapeNarrowingLook = shapeNarrowingLook;
                            break;
                        case XmlKind.Shaping_OverlapSize_Select:
                            if (!node.AttribIteratorValue(out value) ||
                                !Enum.TryParse<Shape.ShapeOverlapWidthNarrowing>(value,
                                    out var shapeOverlapWidthNarrowing))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            else
                                doublingShapeOverlapWidthNarrowing = shapeOverlapWidthNarrowing;
                            break;
                        case XmlKind.Shaping_Stuffer_Select:
                            if (!node.AttribIteratorValue(out value) ||
                                !Enum.TryParse(value, out doublingStepAutoMoveMode))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;

                        #endregion

                        // Design height is read as a ushort straight into the field.
                        case XmlKind.Start_DesignHeight:
                            if (!node.AttribIteratorValue(out designHeightInRows))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;

                        case XmlKind.Start_ExtColor:
                            if (!node.AttribIteratorValue(out value) || !Key16.TryParse(value, out colorKey))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            else
                                UpdateTableUsed(Key16.Empty, colorKey, TableKind.Color, modifyParent as IDataContract);
                            break;

                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, attribute,
                                FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }

                // Same child handling as the other versions.
                for (var childKind = node.ElementIteratorXmlKindFirst(out var childElement); (int)childKind != -1;
                     childKind = node.ElementIteratorXmlKindNext(childElement))
                    switch (childKind)
                    {
                        #region Multi Step Narrowing

                        case XmlKind.NarrowingShaping_MultiStepItem:
                            var item = new MultiStepNarrowingItemRef(this);
                            if (!item.Load(childElement))
                                return false;

                            multiStepNarrowingItems.Add(item);
                            break;

                        #endregion

                        #region Multi Step Widening Inverted Repetition

                        case XmlKind.InvertedShaping_InvertedRepetition_MultiStepItem:
                            var wideningItem = new MultiStepWideningItemRef(this);
                            if (!wideningItem.Load(childElement))
                                return false;

                            multiStepWideningItems.Add(wideningItem);
                            break;

                        #endregion

                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName,
                                childElement.Name.LocalName, FileReport.WarningType.ValueIgnored);
                            break;
                    }

                break;

            #endregion

            #region Read Version 7

            // Version 7, the one Save writes, adds the start element offset to version 6.
            case 7:
                for (var attribute = node.AttribIteratorXmlKindFirst(); (int)attribute != -1;
                     attribute = node.AttribIteratorXmlKindNext())
                {
                    string value;
                    switch (attribute)
                    {
                        case XmlKind.Repetition_Version:
                        case XmlKind.FabricData_FabricSelectionMode:
                            continue;

                        case XmlKind.Start_StartElementId:
                            if (!node.AttribIteratorValue(out useInverseDoubling))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.Start_StartRowRangeMarkIds:
                            if (!node.AttribIteratorValue(out value))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName,
                                    FileReport.ErrorType.InvalidValue, false);
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(value) && !value.TryParse(',', out startRowRangeMarkKeys))
                                    FileReportWriter.AddError(node.Name.LocalName, attribute,
                                        FileReport.ErrorType.InvalidValue, false);
                            }

                            break;
                        case XmlKind.FabricData_DoublingRepeatElementId:
                            if (!node.AttribIteratorValue(out value) ||
                                !UnionKeKeyOrId.TryParse(value, out doublingElementKeyOrId))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            }
                            else
                            {
                                UpdateModuleUsed(KeKey16.Empty, doublingElementKeyOrId, modifyParent as IDataContract);
                            }

                            break;
                        case XmlKind.FabricData_InverseDoublingRepeatElementId:
                            if (!node.AttribIteratorValue(out value) ||
                                !UnionKeKeyOrId.TryParse(value, out inverseDoublingElementKeyOrId))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            }
                            else
                            {
                                UpdateModuleUsed(KeKey16.Empty, inverseDoublingElementKeyOrId, modifyParent as IDataContract);
                            }

                            break;
                        case XmlKind.FabricData_DoublingRepeatLeft:
                            if (!node.AttribIteratorValue(out doublingWidthLeft))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.FabricData_DoublingRepeatRight:
                            if (!node.AttribIteratorValue(out doublingWidthRight))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.Repetition_StartEndArea_Add:
                            if (!node.AttribIteratorValue(out useStartRepeatAndEndArea))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.FabricData_Shape_AddElement:
                            if (!node.AttribIteratorValue(out useDoubling))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.Start_DesignModuleId:
                            if (!node.AttribIteratorValue(out value) ||
                                !UnionKeKeyOrId.TryParse(value, out startElementKeyOrId))
                                FileReportWriter.AddWarning(node.Name.LocalName, attribute,
                                    FileReport.WarningType.ValueIgnored);
                            else
                                UpdateModuleUsed(KeKey16.Empty, startElementKeyOrId, modifyParent as IDataContract);
                            break;

                        #region Start inverted Step Repeat

                        case XmlKind.InvertedShaping_InvertedRepetition_Left:
                            if (!node.AttribIteratorValue(out inverseDoublingWidthLeft))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.InvertedShaping_InvertedRepetition_Right:
                            if (!node.AttribIteratorValue(out inverseDoublingWidthRight))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;

                        #endregion

                        #region Step Width Effort Options

                        case XmlKind.Shaping_Distance_Modus:
                            if (!node.AttribIteratorValue(out value) ||
                                !Enum.TryParse(value, out doublingDistanceToMiddleMode))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.Shaping_Distance_Fixed_Value:
                            if (!node.AttribIteratorValue(out doublingDistanceToMiddleFixedValue))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.Shaping_Distance_ActivateSecondModulValue:
                            if (!node.AttribIteratorValue(out value) ||
                                !Enum.TryParse(value, out doublingDistanceToEachOtherMode))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.Shaping_Distance_EdiatbleValue:
                            if (!node.AttribIteratorValue(out doublingDistanceToEachOtherFixedValue))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        case XmlKind.Shaping_EfforFormNarrowing_Select:
                            if (!node.AttribIteratorValue(out value) ||
                                !Enum.TryParse<Shape.ShapeNarrowingLook>(value, out var shapeNarrowingLook))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            else
                                doublingShapeNarrowingLook = shapeNarrowingLook;
                            break;
                        case XmlKind.Shaping_OverlapSize_Select:
                            if (!node.AttribIteratorValue(out value) ||
                                !Enum.TryParse<Shape.ShapeOverlapWidthNarrowing>(value,
                                    out var shapeOverlapWidthNarrowing))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            else
                                doublingShapeOverlapWidthNarrowing = shapeOverlapWidthNarrowing;
                            break;
                        case XmlKind.Shaping_Stuffer_Select:
                            if (!node.AttribIteratorValue(out value) ||
                                !Enum.TryParse(value, out doublingStepAutoMoveMode))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;

                        #endregion

                        case XmlKind.Start_DesignHeight:
                            if (!node.AttribIteratorValue(out designHeightInRows))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;
                        // Signed offset read straight into the field; only this version reads it.
                        case XmlKind.Start_MoveInsertPositionStartElementOffset:
                            if (!node.AttribIteratorValue(out moveInsertPositionStartElementOffset))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            break;

                        case XmlKind.Start_ExtColor:
                            if (!node.AttribIteratorValue(out value) || !Key16.TryParse(value, out colorKey))
                                FileReportWriter.AddError(node.Name.LocalName, attribute,
                                    FileReport.ErrorType.InvalidValue, false);
                            else
                                UpdateTableUsed(Key16.Empty, colorKey, TableKind.Color, modifyParent as IDataContract);
                            break;
                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, attribute,
                                FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }

                // Same child handling as the other versions.
                for (var childKind = node.ElementIteratorXmlKindFirst(out var childElement); (int)childKind != -1;
                     childKind = node.ElementIteratorXmlKindNext(childElement))
                    switch (childKind)
                    {
                        #region Multi Step Narrowing

                        case XmlKind.NarrowingShaping_MultiStepItem:
                            var item = new MultiStepNarrowingItemRef(this);
                            if (!item.Load(childElement))
                                return false;

                            multiStepNarrowingItems.Add(item);
                            break;

                        #endregion

                        #region Multi Step Widening Inverted Repetition

                        case XmlKind.InvertedShaping_InvertedRepetition_MultiStepItem:
                            var wideningItem = new MultiStepWideningItemRef(this);
                            if (!wideningItem.Load(childElement))
                                return false;

                            multiStepWideningItems.Add(wideningItem);
                            break;

                        #endregion

                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName,
                                childElement.Name.LocalName, FileReport.WarningType.ValueIgnored);
                            break;
                    }

                break;

            #endregion

            // An unknown version is reported, but no attribute or child is read; execution
            // continues to the key conversion and Load returns true.
            default:
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute",
                    FileReport.ErrorType.VersionUnsupported, false);
                break;
        }

        // fix key references
        if (modifyParent is SinglePatternDefaultData sp)
        {
            // The conversion works on the parent's StartData and the module collection of its
            // pattern project. Each key-form reference is replaced by the id of the module region
            // host found for that key.
            var start = sp.StartData;
            var moduleCollection = sp.PatternCollection.PatternProject.ModuleCollection;
            // The key usage is released first with an empty new value, then the property setter
            // stores the id form, which records a transaction task, calls UpdateModuleUsed with
            // old and new, marks the parent modified and raises Changed. References not in key
            // form are left as they are.
            if (start.StartElementKeyOrId.IsKey)
            {
                UpdateModuleUsed(start.StartElementKeyOrId, KeKey16.Empty, start);
                // GetModuleRegionHost receives only the key; knitting technology and mirror kind
                // are copied from the existing reference, so only the key-or-id part changes.
                start.StartElementKeyOrId = new UnionKeKeyOrId(
                    moduleCollection.GetModuleRegionHost(start.StartElementKeyOrId.Key).Id,
                    start.StartElementKeyOrId.KnittingTechnology, start.StartElementKeyOrId.MirrorKind);
            }

            // Same conversion for the doubling element.
            if (start.DoublingElementKeyOrId.IsKey)
            {
                UpdateModuleUsed(start.DoublingElementKeyOrId, KeKey16.Empty, start);
                start.DoublingElementKeyOrId = new UnionKeKeyOrId(
                    moduleCollection.GetModuleRegionHost(start.DoublingElementKeyOrId.Key).Id,
                    start.DoublingElementKeyOrId.KnittingTechnology, start.DoublingElementKeyOrId.MirrorKind);
            }

            // Same conversion for the inverse doubling element.
            if (start.InverseDoublingElementKeyOrId.IsKey)
            {
                UpdateModuleUsed(start.InverseDoublingElementKeyOrId, KeKey16.Empty, start);
                start.InverseDoublingElementKeyOrId = new UnionKeKeyOrId(
                    moduleCollection.GetModuleRegionHost(start.InverseDoublingElementKeyOrId.Key).Id,
                    start.InverseDoublingElementKeyOrId.KnittingTechnology, start.InverseDoublingElementKeyOrId.MirrorKind);
            }
        }

        // Reached on every path except a missing version or a failing child item, which return
        // false earlier.
        return true;
    }

    #endregion
}
