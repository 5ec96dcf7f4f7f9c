/*
 * Holds the settings of a multi-step narrowing that belongs to one shape line of a table item,
 * together with its ordered list of narrowing steps. Each property setter skips unchanged values,
 * records the old and new value as a transaction task, marks the owning shape line as modified and
 * raises Changed. Adding and deleting steps follows the same path and raises
 * ItemsCollectionChanged. Process replays recorded tasks for undo and redo through those same
 * setters and collection methods. Save writes the settings and steps in the current storage
 * version, while Load reads any of four versions straight into the fields, without transactions or
 * events.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables;
/// <summary>Represents reference for <see cref="MultiStepNarrowing"/> (class declared).</summary>
internal class MultiStepNarrowingRef : IMultiStepNarrowingRef, IModifyEnqueue
{
    /// <summary>The object this instance references to.</summary>
    [NotNull]
    private readonly TableItemRefShapeLine tableItemShapeLine;
    /// <summary>
    /// Nullable; null means no filling is set. Save then omits attribute t0, and the setter reports
    /// a null on either side of a change to the owner's module usage as KeKey16.Empty.
    /// </summary>
    private UnionKeKeyOrId? fillingUnionKeyOrId;
    /// <summary>
    /// Null until set. Save writes t9 only when a value is present, and every supported load
    /// version reads t9 back.
    /// </summary>
    private ShapeNarrowingLook? shapeNarrowingLook;
    /// <summary>
    /// Null until set. Save writes u0 only when a value is present, and every supported load
    /// version reads u0 back.
    /// </summary>
    private ShapeOverlapWidthNarrowing? shapeOverlapWidthNarrowing;
    /// <summary>
    /// Starts at the enum default. Save writes u1 only when it differs from that default, and the
    /// Version0UnkownProperties branch of Load never reads it.
    /// </summary>
    private StepAutoMoveMode stepAutoMoveMode;
    /// <summary>
    /// Save writes t2 only when it differs from the enum default. Only the
    /// CurrentOverlappingMultiStepNarrowingRef32 and CurrentNonOverlappingMultiStepNarrowingRef
    /// branches read it back; the two older branches accept t2 without using it.
    /// </summary>
    private ShapeMultiStepJagType jagType;
    /// <summary>
    /// These initial values (4, 6, 10, 2 and 2) stay in place when a loaded node lacks the matching
    /// attribute, so they act as the defaults for files that do not carry them.
    /// </summary>
    private ushort jagDistanceToCenter = 4;
    private ushort jagNeedlesWithoutSlope = 6;
    private ushort pleatWidth = 10;
    /// <summary>
    /// Stored as u5, which only the two newest load branches read, so a file in either older
    /// version always yields the initial 2.
    /// </summary>
    private ushort pleatCount = 2;
    private ushort dartCount = 2;
    /// <summary>
    /// False until set. Save writes u2 only when true, and only the two newest load branches read
    /// it.
    /// </summary>
    private bool isHitTargetPointExactly;
    /// <summary>
    /// False until set. Save writes u3 only when true, and only the two newest load branches read
    /// it.
    /// </summary>
    private bool isJagNarrowingsAtTheOutside;
    /// <summary>
    /// Starts true. Save writes u4 only when false, so a current-version node without u4 loads as
    /// true. The CurrentOverlappingMultiStepNarrowingRef32 branch forces false before reading, and
    /// the two oldest branches derive it from whether any steps were loaded.
    /// </summary>
    private bool isAutomatic = true;
    #region events
    /// <summary>Occurs when a property changed.</summary>
    [NotNull]
    private readonly WeakEvent changedEvent = [];
    /// <summary>Occurs when collection of multi-step narrowing items changed.</summary>
    [NotNull]
    private readonly WeakEvent collectionChangedEvent = [];
    #endregion
    #region collections for associated child elements
    /// <summary>
    /// Steps in stored order. This instance owns them: Add relocates each item here and Delete
    /// relocates it to null. Callers see the list only through the read-only
    /// MultiStepNarrowingItems view.
    /// </summary>
    [NotNull]
    private readonly List<MultiStepNarrowingItemRef> multiStepNarrowingItems = [];
    #endregion
    #region <<ResourcesFw.CsCodeManager>> code <<MultiStepNarrowingRef-Generated-OnceConstructors5(3406668673)>>
    /// <summary>Initializes an instance of <see cref="MultiStepNarrowing"/> for internal use.</summary>
    public MultiStepNarrowingRef([NotNull] TableItemRefShapeLine tableItemShapeLine)
    {
        // The owner receives every SetModified call and every usage update. Its IsBare flag also
        // decides whether transaction tasks are recorded at all.
        this.tableItemShapeLine = tableItemShapeLine;
    }
    #endregion
    #region <<ResourcesFw.CsCodeManager>> code <<MultiStepNarrowingRef-Generated-OnceDisposeList5(4154893305)>>
    #endregion
    #region <<ResourcesFw.CsCodeManager>> code <<MultiStepNarrowingRef-Generated-PropertiesReferencesToOwner5(3253655814)>>
    /// <summary>
    /// The explicit interface member returns the same owner typed as the interface. The internal
    /// property below exposes the concrete type to code in this assembly.
    /// </summary>
    ITableItemRefShapeLine IMultiStepNarrowingRef.TableItemShapeLine => tableItemShapeLine;
    /// <summary>Value type: <see cref="TableItemRefShapeLine"/>.</summary>
    [NotNull]
    internal TableItemRefShapeLine TableItemShapeLine => tableItemShapeLine;
    #endregion
    #region <<ResourcesFw.CsCodeManager>> code <<MultiStepNarrowingRef-Generated-ValueAssignCopy5(1359706733)>>
    /// <summary>Applies data of this instance on another one.</summary>
    public void CopyTo(IMultiStepNarrowingRef target)
    {
        // attributes
        target.FillingUnionKeyOrId = fillingUnionKeyOrId;
        // Each assignment goes through the target's setter. Unchanged values are therefore
        // skipped, and each changed value records a task, marks the target's owner modified and
        // raises the target's Changed event.
        target.ShapeNarrowingLook = shapeNarrowingLook;
        target.ShapeOverlapWidthNarrowing = shapeOverlapWidthNarrowing;
        target.StepAutoMoveMode = stepAutoMoveMode;
        target.JagType = jagType;
        target.JagDistanceToCenter = jagDistanceToCenter;
        target.JagNeedlesWithoutSlope = jagNeedlesWithoutSlope;
        target.PleatWidth = pleatWidth;
        target.PleatCount = pleatCount;
        target.DartCount = dartCount;
        target.IsHitTargetPointExactly = isHitTargetPointExactly;
        target.IsJagNarrowingsAtTheOutside = isJagNarrowingsAtTheOutside;
        target.IsAutomatic = isAutomatic;
        // collections
        bool allItemsEqual = target.MultiStepNarrowingItems.Count == MultiStepNarrowingItems.Count;
        // The step lists count as equal only when they have the same length and each pair at the
        // same index reports IsEqual. Order matters, so the same steps in a different order cause
        // a rebuild.
        if (allItemsEqual)
        {
            for (int idx = 0; idx < target.MultiStepNarrowingItems.Count; idx++)
            {
                // The first mismatching pair ends the comparison; later pairs are not checked.
                if (!target.MultiStepNarrowingItems[idx].IsEqual(MultiStepNarrowingItems[idx]))
                {
                    allItemsEqual = false;
                    break;
                }
            }
        }
        // When the lists match, the target's steps are left untouched, so no delete or add events
        // fire and no collection tasks are recorded for them.
        if (allItemsEqual)
        {
            return;
        }
        // ToList takes a snapshot, because deleting removes entries from the very list being
        // walked. In this class's implementation, passing false records the task and raises the
        // event but skips SetModified.
        foreach (IMultiStepNarrowingItemRef step in target.MultiStepNarrowingItems.ToList())
        {
            target.DeleteMultiStepNarrowingItem(step, false);
        }
        // Every step is rebuilt from scratch. Example: with 3 source steps and 2 target steps the
        // counts differ, so both target steps are deleted and 3 new ones are created, filled and
        // appended in source order.
        foreach (IMultiStepNarrowingItemRef step in MultiStepNarrowingItems)
        {
            // In this class the new step has no owner until AddMultiStepNarrowingItem relocates
            // it, so CopyTo fills it while it is still detached.
            IMultiStepNarrowingItemRef newStep = target.CreateMultiStepNarrowingItem();
            step.CopyTo(newStep);
            target.AddMultiStepNarrowingItem(newStep, false);
        }
    }
    #endregion
    #region <<ResourcesFw.CsCodeManager>> code <<MultiStepNarrowingRef-Generated-ValueAssignCopyAttributes5(2628535712)>>
    /// <summary>Applies attribute data of this instance on another one.</summary>
    public void CopyAttributesTo(IMultiStepNarrowingRef target)
    {
        // attributes
        target.FillingUnionKeyOrId = fillingUnionKeyOrId;
        // Runs the same attribute assignments as CopyTo, with the same setter side effects on the
        // target, but leaves the target's step list as it is.
        target.ShapeNarrowingLook = shapeNarrowingLook;
        target.ShapeOverlapWidthNarrowing = shapeOverlapWidthNarrowing;
        target.StepAutoMoveMode = stepAutoMoveMode;
        target.JagType = jagType;
        target.JagDistanceToCenter = jagDistanceToCenter;
        target.JagNeedlesWithoutSlope = jagNeedlesWithoutSlope;
        target.PleatWidth = pleatWidth;
        target.PleatCount = pleatCount;
        target.DartCount = dartCount;
        // Reads the property rather than the field; here both return the same value.
        target.IsHitTargetPointExactly = IsHitTargetPointExactly;
        target.IsJagNarrowingsAtTheOutside = isJagNarrowingsAtTheOutside;
        target.IsAutomatic = isAutomatic;
    }
    #endregion
    #region self implemented code for insertion <<MultiStepNarrowingRef-ValueAssignCopy5(1337738042)>>
    /// <summary>Applies curve parameter data of this instance on another one.</summary>
    public void CopyCurveParameterTo(IMultiStepNarrowingRef target)
    {
        // Copies every attribute except FillingUnionKeyOrId, so the target keeps its own filling
        // and no module usage update is triggered. The step list is not copied either.
        target.StepAutoMoveMode = stepAutoMoveMode;
        target.JagType = jagType;
        target.JagDistanceToCenter = jagDistanceToCenter;
        target.JagNeedlesWithoutSlope = jagNeedlesWithoutSlope;
        target.PleatWidth = pleatWidth;
        target.PleatCount = pleatCount;
        target.DartCount = dartCount;
        target.IsHitTargetPointExactly = IsHitTargetPointExactly;
        target.IsJagNarrowingsAtTheOutside = isJagNarrowingsAtTheOutside;
        target.IsAutomatic = isAutomatic;
        target.ShapeOverlapWidthNarrowing = shapeOverlapWidthNarrowing;
        target.ShapeNarrowingLook = shapeNarrowingLook;
    }
    #endregion
    #region interface events
    /// <summary>Occurs when a property changed.</summary>
    public event EventHandler<EventArgs<MultiStepNarrowingRefProperties>> Changed
    {
        // Handlers are kept in changedEvent, which FireChangedEvent raises after each effective
        // property change.
        add => changedEvent.Add(value);
        remove => changedEvent.Remove(value);
    }
    /// <summary>Occurs when collection of multi-step narrowing items changed.</summary>
    public event EventHandler<EventArgs<MultiStepNarrowingItemsChangeType, IMultiStepNarrowingItemRef>> ItemsCollectionChanged
    {
        // Handlers are kept in collectionChangedEvent, raised by add, delete and TakeOver.
        add => collectionChangedEvent.Add(value);
        remove => collectionChangedEvent.Remove(value);
    }
    #endregion
    #region interface properties
    /// <summary>Value type: <see cref="UnionKeKeyOrId"/>.</summary>
    public UnionKeKeyOrId? FillingUnionKeyOrId
    {
        get => fillingUnionKeyOrId;
        set
        {
            // Equal values return early, so assigning the current value records no task, does not
            // mark the owner and raises no event. For the nullable type, null equals null.
            if (fillingUnionKeyOrId == value)
            {
                return;
            }
            // The task is recorded before the field changes, so it still captures the previous
            // value for undo.
            AddTransactionTask(fillingUnionKeyOrId, value, MultiStepNarrowingRefProperties.FillingUnionKeyOrId);
            // This must run while the field still holds the old value. Null is passed as
            // KeKey16.Empty, so clearing the filling reports the old key as replaced by empty, and
            // setting it from null reports empty as replaced by the new key.
            UpdateModuleUsed(fillingUnionKeyOrId ?? KeKey16.Empty, value ?? KeKey16.Empty, tableItemShapeLine);
            fillingUnionKeyOrId = value;
            // The owning shape line is marked, not this instance; this class keeps no modified
            // state of its own.
            tableItemShapeLine.SetModified();
            // Raised last, so handlers already read the new value through the sender.
            FireChangedEvent(MultiStepNarrowingRefProperties.FillingUnionKeyOrId);
        }
    }
    /// <summary>Value type: <see cref="ShapeNarrowingLook"/>.</summary>
    public ShapeNarrowingLook? ShapeNarrowingLook
    {
        get => shapeNarrowingLook;
        set
        {
            if (shapeNarrowingLook == value)
            {
                return;
            }
            // Same order as for the filling (record, assign, mark the owner, raise Changed), but
            // there is no usage update.
            AddTransactionTask(shapeNarrowingLook, value, MultiStepNarrowingRefProperties.ShapeNarrowingLook);
            shapeNarrowingLook = value;
            tableItemShapeLine.SetModified();
            FireChangedEvent(MultiStepNarrowingRefProperties.ShapeNarrowingLook);
        }
    }
    /// <summary>Value type: <see cref="ShapeOverlapWidthNarrowing"/>.</summary>
    public ShapeOverlapWidthNarrowing? ShapeOverlapWidthNarrowing
    {
        get => shapeOverlapWidthNarrowing;
        set
        {
            if (shapeOverlapWidthNarrowing == value)
            {
                return;
            }
            // Same record, assign, mark and raise sequence as the other setters.
            AddTransactionTask(shapeOverlapWidthNarrowing, value, MultiStepNarrowingRefProperties.ShapeOverlapWidthNarrowing);
            shapeOverlapWidthNarrowing = value;
            tableItemShapeLine.SetModified();
            FireChangedEvent(MultiStepNarrowingRefProperties.ShapeOverlapWidthNarrowing);
        }
    }
    /// <summary>Value type: <see cref="StepAutoMoveMode"/>.</summary>
    public StepAutoMoveMode StepAutoMoveMode
    {
        get => stepAutoMoveMode;
        set
        {
            if (stepAutoMoveMode == value)
            {
                return;
            }
            // Stored as u1; only load branches after Version0UnkownProperties read it back.
            AddTransactionTask(stepAutoMoveMode, value, MultiStepNarrowingRefProperties.StepAutoMoveMode);
            stepAutoMoveMode = value;
            tableItemShapeLine.SetModified();
            FireChangedEvent(MultiStepNarrowingRefProperties.StepAutoMoveMode);
        }
    }
    /// <summary>Value type: <see cref="ShapeMultiStepJagType"/>.</summary>
    public ShapeMultiStepJagType JagType
    {
        get => jagType;
        set
        {
            if (jagType == value)
            {
                return;
            }
            // Stored as t2; Save omits the enum default.
            AddTransactionTask(jagType, value, MultiStepNarrowingRefProperties.JagType);
            jagType = value;
            tableItemShapeLine.SetModified();
            FireChangedEvent(MultiStepNarrowingRefProperties.JagType);
        }
    }
    /// <summary>Value type: <see cref="System.UInt16"/>.</summary>
    public ushort JagDistanceToCenter
    {
        get => jagDistanceToCenter;
        set
        {
            if (jagDistanceToCenter == value)
            {
                return;
            }
            // A ushort, so any value from 0 to 65535 is accepted without a range check.
            AddTransactionTask(jagDistanceToCenter, value, MultiStepNarrowingRefProperties.JagDistanceToCenter);
            jagDistanceToCenter = value;
            tableItemShapeLine.SetModified();
            FireChangedEvent(MultiStepNarrowingRefProperties.JagDistanceToCenter);
        }
    }
    /// <summary>Value type: <see cref="System.UInt16"/>.</summary>
    public ushort JagNeedlesWithoutSlope
    {
        get => jagNeedlesWithoutSlope;
        set
        {
            if (jagNeedlesWithoutSlope == value)
            {
                return;
            }
            // Like the other ushort settings, this is recorded as an IDataTaskRef of ushort, which
            // is the cast Process uses for it.
            AddTransactionTask(jagNeedlesWithoutSlope, value, MultiStepNarrowingRefProperties.JagNeedlesWithoutSlope);
            jagNeedlesWithoutSlope = value;
            tableItemShapeLine.SetModified();
            FireChangedEvent(MultiStepNarrowingRefProperties.JagNeedlesWithoutSlope);
        }
    }
    /// <summary>Value type: <see cref="System.UInt16"/>.</summary>
    public ushort PleatWidth
    {
        get => pleatWidth;
        set
        {
            if (pleatWidth == value)
            {
                return;
            }
            // Stored as t7, which every load version reads.
            AddTransactionTask(pleatWidth, value, MultiStepNarrowingRefProperties.PleatWidth);
            pleatWidth = value;
            tableItemShapeLine.SetModified();
            FireChangedEvent(MultiStepNarrowingRefProperties.PleatWidth);
        }
    }
    /// <summary>Value type: <see cref="System.UInt16"/>.</summary>
    public ushort PleatCount
    {
        get => pleatCount;
        set
        {
            if (pleatCount == value)
            {
                return;
            }
            // Stored as u5; Save writes it even when it equals the initial 2.
            AddTransactionTask(pleatCount, value, MultiStepNarrowingRefProperties.PleatCount);
            pleatCount = value;
            tableItemShapeLine.SetModified();
            FireChangedEvent(MultiStepNarrowingRefProperties.PleatCount);
        }
    }
    /// <summary>Value type: <see cref="System.UInt16"/>.</summary>
    public ushort DartCount
    {
        get => dartCount;
        set
        {
            if (dartCount == value)
            {
                return;
            }
            // Stored as t8, which every load version reads.
            AddTransactionTask(dartCount, value, MultiStepNarrowingRefProperties.DartCount);
            dartCount = value;
            tableItemShapeLine.SetModified();
            FireChangedEvent(MultiStepNarrowingRefProperties.DartCount);
        }
    }
    /// <summary>Value type: <see cref="System.Boolean"/>.</summary>
    public bool IsHitTargetPointExactly
    {
        get => isHitTargetPointExactly;
        set
        {
            if (isHitTargetPointExactly == value)
            {
                return;
            }
            // Recorded as an IDataTaskRef of bool, which is the cast Process uses for it.
            AddTransactionTask(isHitTargetPointExactly, value, MultiStepNarrowingRefProperties.IsHitTargetPointExactly);
            isHitTargetPointExactly = value;
            tableItemShapeLine.SetModified();
            FireChangedEvent(MultiStepNarrowingRefProperties.IsHitTargetPointExactly);
        }
    }
    /// <summary>Value type: <see cref="System.Boolean"/>.</summary>
    public bool IsJagNarrowingsAtTheOutside
    {
        get => isJagNarrowingsAtTheOutside;
        set
        {
            if (isJagNarrowingsAtTheOutside == value)
            {
                return;
            }
            // Stored as u3, which Save writes only when true.
            AddTransactionTask(isJagNarrowingsAtTheOutside, value, MultiStepNarrowingRefProperties.IsJagNarrowingsAtTheOutside);
            isJagNarrowingsAtTheOutside = value;
            tableItemShapeLine.SetModified();
            FireChangedEvent(MultiStepNarrowingRefProperties.IsJagNarrowingsAtTheOutside);
        }
    }
    /// <summary>Value type: <see cref="System.Boolean"/>.</summary>
    public bool IsAutomatic
    {
        get => isAutomatic;
        set
        {
            if (isAutomatic == value)
            {
                return;
            }
            // Only this setter records a task for the flag. Load assigns the field directly,
            // either from u4 or from whether any steps were loaded.
            AddTransactionTask(isAutomatic, value, MultiStepNarrowingRefProperties.IsAutomatic);
            isAutomatic = value;
            tableItemShapeLine.SetModified();
            FireChangedEvent(MultiStepNarrowingRefProperties.IsAutomatic);
        }
    }
    #endregion
    #region interface collections
    /// <summary>Value type: <see cref="IReadOnlyList{IMultiStepNarrowingItemRef}"/>.</summary>
    public IReadOnlyList<IMultiStepNarrowingItemRef> MultiStepNarrowingItems => multiStepNarrowingItems;
    #endregion
    #region collection handling
    /// <summary>
    /// Creates a step with a null owner. It is not in the list until it is passed to
    /// AddMultiStepNarrowingItem, which relocates it to this instance.
    /// </summary>
    public IMultiStepNarrowingItemRef CreateMultiStepNarrowingItem()
    {
        return new MultiStepNarrowingItemRef(null!);
    }

    /// <summary>
    /// Accepts only MultiStepNarrowingItemRef; any other implementation of the interface makes the
    /// cast throw InvalidCastException. There is no duplicate check, so adding an item that is
    /// already in the list stores it twice.
    /// </summary>
    public void AddMultiStepNarrowingItem(IMultiStepNarrowingItemRef item, bool isModifiedbyUser)
    {
        MultiStepNarrowingItemRef itemRef = (MultiStepNarrowingItemRef)item;
        // The item is relocated before the task is recorded and before it enters the list.
        // Handlers of the collection event therefore find it already owned by this instance.
        itemRef.Relocate(this);
        AddTransactionTask(null, itemRef, MultiStepNarrowingItemsChangeType.Added);
        multiStepNarrowingItems.Add(itemRef);
        // isModifiedbyUser only controls SetModified; the task and the event happen either way.
        // CopyTo passes false, while undo and redo pass true.
        if (isModifiedbyUser)
        {
            SetModified();
        }
        FireCollectionChangedEvent(MultiStepNarrowingItemsChangeType.Added, itemRef);
    }

    public void DeleteMultiStepNarrowingItem(IMultiStepNarrowingItemRef item, bool isModifiedbyUser)
    {
        // An item that is not in the list is ignored, with no task, relocation or event. The check
        // uses the interface reference, so it runs before the cast.
        if (!multiStepNarrowingItems.Contains(item))
        {
            return;
        }
        MultiStepNarrowingItemRef itemRef = (MultiStepNarrowingItemRef)item;
        // Removes the first occurrence only, so an item that was added twice stays in the list
        // once.
        multiStepNarrowingItems.Remove(itemRef);
        // The task keeps the step object itself as the old value, which lets Process re-add the
        // same instance later.
        AddTransactionTask(itemRef, null, MultiStepNarrowingItemsChangeType.Removed);
        // Relocating to null detaches the step from this instance after it has left the list.
        itemRef.Relocate(null);
        if (isModifiedbyUser)
        {
            SetModified();
        }
        FireCollectionChangedEvent(MultiStepNarrowingItemsChangeType.Removed, itemRef);
    }

    /// <summary>
    /// Moves all steps from another instance into this one. The current steps are cleared without
    /// relocation, each incoming step is relocated here in order, and the source list is emptied so
    /// no step sits in both. No task is recorded and SetModified is not called, so this leaves
    /// nothing for Process to undo.
    /// </summary>
    internal void TakeOver(MultiStepNarrowingRef multiStepNarrowingForCalculation)
    {
        multiStepNarrowingItems.Clear();
        foreach (MultiStepNarrowingItemRef step in multiStepNarrowingForCalculation.multiStepNarrowingItems)
        {
            step.Relocate(this);
            multiStepNarrowingItems.Add(step);
        }
        multiStepNarrowingForCalculation.multiStepNarrowingItems.Clear();
        // One event covers the whole move, so its item is null.
        FireCollectionChangedEvent(MultiStepNarrowingItemsChangeType.TakeOverCalculation, null);

    }
    #endregion
    #region IDataContractRef implementation

    /// <inheritdoc />
    public void SetModified() => tableItemShapeLine.SetModified();

    /// <inheritdoc />
    public void UpdateModuleUsed(UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue, IDataContract source)
    {
        // Delegated to the owning shape line with the source argument unchanged, so the caller
        // decides which contract is reported.
        tableItemShapeLine.UpdateModuleUsed(oldValue, newValue, source);
    }

    /// <inheritdoc />
    public void UpdateColorArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
        // Forwarded to the owner unchanged; this instance keeps no usage state.
        tableItemShapeLine.UpdateColorArrangementUsed(oldValue, newValue, source);
    }

    /// <inheritdoc />
    public void UpdateModuleArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
        // Forwarded to the owner unchanged; this instance keeps no usage state.
        tableItemShapeLine.UpdateModuleArrangementUsed(oldValue, newValue, source);
    }

    /// <inheritdoc />
    public void UpdatePatternElementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
        // Forwarded to the owner unchanged; this instance keeps no usage state.
        tableItemShapeLine.UpdatePatternElementUsed(oldValue, newValue, source);
    }

    /// <inheritdoc />
    public void UpdateYarnElementUsed(YarnKey oldValue, YarnKey newValue, IDataContract source)
    {
        // Goes through the TableItemShapeLine property, which returns the same field the other
        // forwarders use.
        TableItemShapeLine.UpdateYarnElementUsed(oldValue, newValue, source);
    }

    /// <inheritdoc />
    public void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source)
    {
        // Passes the target table kind through, so the owner can tell which table the keys refer
        // to.
        tableItemShapeLine.UpdateTableUsed(oldKey, newKey, targetTableKind, source);
    }
    #endregion
    #region firing event methods
    /// <summary>Fires the event <see cref="changedEvent"/> of this instance.</summary>
    /// <param name="property">indicates which property was changed</param>
    private void FireChangedEvent(MultiStepNarrowingRefProperties property)
    {
        // This instance is the sender and only the property identifier is sent, so handlers read
        // the new value from the sender.
        changedEvent.FireEvent(this, new EventArgs<MultiStepNarrowingRefProperties>(property));
    }
    /// <summary>Fires the event <see cref="collectionChangedEvent"/> of this instance.</summary>
    /// <param name="changeType">indicates which type of change was executed</param>
    /// <param name="item">the changed item</param>
    private void FireCollectionChangedEvent(MultiStepNarrowingItemsChangeType changeType, IMultiStepNarrowingItemRef? item)
    {
        // The item is null for TakeOverCalculation, where several steps change at once.
        collectionChangedEvent.FireEvent(this, new EventArgs<MultiStepNarrowingItemsChangeType, IMultiStepNarrowingItemRef>(changeType, item));
    }

    #endregion
    #region transactions
    /// <summary>
    /// The property argument is either a MultiStepNarrowingRefProperties or a
    /// MultiStepNarrowingItemsChangeType value. Process switches on exactly these two enum types,
    /// so a new identifier here needs a matching case there.
    /// </summary>
    private void AddTransactionTask<T>(T? oldValue, T? newValue, System.Enum property)
    {
        // A bare owner records nothing, so changes made on it cannot be undone. When
        // TransactionManagerAccess.Instance is null, the null-conditional call below records
        // nothing either.
        if (tableItemShapeLine.IsBare) return;
        // it is not known  whether this instance is the root element, nevertheless 
        // AddDataTaskElementIfTransactionIsOpen knows, whether root.
        TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
    }
    #endregion
    #region undo/redo
    /// <summary>
    /// Replays one recorded task. Undo applies the task's OldValue and any other ProcessType
    /// applies NewValue. Values go through the public setters and collection methods, so the
    /// equality check, owner marking and events all run again.
    /// </summary>
    public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        // A task whose property has any other type matches neither case and is ignored without
        // error.
        switch (dataTaskRef.Property)
        {
            case MultiStepNarrowingRefProperties dataTaskProperty:
                switch (dataTaskProperty)
                {
                    case MultiStepNarrowingRefProperties.FillingUnionKeyOrId:
                        // The cast must match the generic type of the recorded task, here the
                        // nullable UnionKeKeyOrId; any other type makes it throw. A null old value
                        // restores the unset filling, and the module usage update runs again
                        // through the setter.
                        FillingUnionKeyOrId = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).NewValue;
                        break;
                    case MultiStepNarrowingRefProperties.ShapeNarrowingLook:
                        ShapeNarrowingLook = processType == ProcessType.Undo ? ((IDataTaskRef<ShapeNarrowingLook?>)dataTaskRef).OldValue : ((IDataTaskRef<ShapeNarrowingLook?>)dataTaskRef).NewValue;
                        break;
                    case MultiStepNarrowingRefProperties.ShapeOverlapWidthNarrowing:
                        ShapeOverlapWidthNarrowing = processType == ProcessType.Undo ? ((IDataTaskRef<ShapeOverlapWidthNarrowing?>)dataTaskRef).OldValue : ((IDataTaskRef<ShapeOverlapWidthNarrowing?>)dataTaskRef).NewValue;
                        break;
                    case MultiStepNarrowingRefProperties.StepAutoMoveMode:
                        StepAutoMoveMode = processType == ProcessType.Undo ? ((IDataTaskRef<StepAutoMoveMode>)dataTaskRef).OldValue : ((IDataTaskRef<StepAutoMoveMode>)dataTaskRef).NewValue;
                        break;
                    case MultiStepNarrowingRefProperties.JagType:
                        JagType = processType == ProcessType.Undo ? ((IDataTaskRef<ShapeMultiStepJagType>)dataTaskRef).OldValue : ((IDataTaskRef<ShapeMultiStepJagType>)dataTaskRef).NewValue;
                        break;
                    case MultiStepNarrowingRefProperties.JagDistanceToCenter:
                        // All ushort settings share this cast; only the setter being assigned
                        // differs.
                        JagDistanceToCenter = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        break;
                    case MultiStepNarrowingRefProperties.JagNeedlesWithoutSlope:
                        JagNeedlesWithoutSlope = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        break;
                    case MultiStepNarrowingRefProperties.PleatWidth:
                        PleatWidth = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        break;
                    case MultiStepNarrowingRefProperties.PleatCount:
                        PleatCount = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        break;
                    case MultiStepNarrowingRefProperties.DartCount:
                        DartCount = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        break;
                    case MultiStepNarrowingRefProperties.IsHitTargetPointExactly:
                        IsHitTargetPointExactly = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case MultiStepNarrowingRefProperties.IsJagNarrowingsAtTheOutside:
                        IsJagNarrowingsAtTheOutside = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case MultiStepNarrowingRefProperties.IsAutomatic:
                        IsAutomatic = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    default:
                        // Reached only for an identifier that has no case above, for example a
                        // property added to the enum without a branch here.
                        throw new System.ArgumentOutOfRangeException();
                }
                break;
            case MultiStepNarrowingItemsChangeType dataTaskProperty:
                switch (dataTaskProperty)
                {
                    case MultiStepNarrowingItemsChangeType.Added:
                        {
                            // The task stores the step object itself, typed as the concrete class.
                            // Undoing an add deletes that same object, and redoing it adds the
                            // object again and relocates it here.
                            IMultiStepNarrowingItemRef newItemRef = ((IDataTaskRef<MultiStepNarrowingItemRef>)dataTaskRef).NewValue!;
                            if (newItemRef is not null)
                            {
                                if (processType == ProcessType.Undo)
                                {
                                    // Passing true marks the owner modified, unlike the false that
                                    // CopyTo passes.
                                    DeleteMultiStepNarrowingItem(newItemRef, true);
                                }
                                else
                                {
                                    AddMultiStepNarrowingItem(newItemRef, true);
                                }
                            }
                        }
                        break;
                    case MultiStepNarrowingItemsChangeType.Removed:
                        {
                            // For a removal the step is in OldValue, because Delete records a null
                            // new value. Undo appends it at the end, not at its former index.
                            // Example: removing B from A, B, C and undoing yields A, C, B.
                            IMultiStepNarrowingItemRef oldItemRef = ((IDataTaskRef<MultiStepNarrowingItemRef>)dataTaskRef).OldValue!;
                            if (oldItemRef is not null)
                            {
                                if (processType == ProcessType.Undo)
                                {
                                    AddMultiStepNarrowingItem(oldItemRef, true);
                                }
                                else
                                {
                                    // Redo deletes the same object again; if it is no longer in
                                    // the list, the Contains check turns this into a no-op.
                                    DeleteMultiStepNarrowingItem(oldItemRef, true);
                                }
                            }
                        }
                        break;
                    default:
                        // Reached only for a change type without a case here, such as
                        // TakeOverCalculation, which never records a task.
                        throw new System.ArgumentOutOfRangeException();
                }
                break;
        }
    }
    #endregion
    #region StorageClass
    /// <summary>
    /// Writes this instance into targetNode in the version the schema selects. Returns that node,
    /// or null when it ends up without attributes.
    /// </summary>
    public YElement? Save(IStorageSchema schema, YElement targetNode)
    {
        {
            // A version of -1 skips writing entirely; the method then returns null unless
            // targetNode already carried attributes from the caller.
            int version = schema[StorageDataIdentifier.dataset194];
            switch (version)
            {
                case -1:
                    break;
                // Only the current non-overlapping version can be written. Any other number from
                // the schema throws VersionNotFoundException, naming this type and that version.
                case VersionDefinition.CurrentNonOverlappingMultiStepNarrowingRef:
                    {
                        #region <<ResourcesFw.CsCodeManager>> code <<MultiStepNarrowingRef-OnceSaveAttributes5(2436768405)>>
                        // Attributes whose value equals the type default (null, zero, false) are
                        // omitted to keep the file small. Load then leaves such fields at their
                        // initial values. That is why the jag distance and needles, pleat width, pleat
                        // count and dart count are always written, and the automatic flag only when
                        // it is false.
                        if (fillingUnionKeyOrId is not null)
                        {
                            // .Value unwraps the nullable, which the check above guarantees to
                            // hold a value.
                            targetNode.SetAttributeValue("t0", fillingUnionKeyOrId.Value);
                        }
                        if (jagType != default(ShapeMultiStepJagType))
                        {
                            targetNode.SetAttributeValue("t2", jagType);
                        }
                        // The jag distance and needles, pleat width and dart count are written
                        // unconditionally, so a saved node in this version always has attributes.
                        targetNode.SetAttributeValue("t5", jagDistanceToCenter);
                        targetNode.SetAttributeValue("t6", jagNeedlesWithoutSlope);
                        targetNode.SetAttributeValue("t7", pleatWidth);
                        targetNode.SetAttributeValue("t8", dartCount);
                        // The nullable enums are written only when set; Load leaves them null when
                        // t9 or u0 is missing.
                        if (shapeNarrowingLook is not null)
                        {
                            targetNode.SetAttributeValue("t9", shapeNarrowingLook);
                        }
                        if (shapeOverlapWidthNarrowing is not null)
                        {
                            targetNode.SetAttributeValue("u0", shapeOverlapWidthNarrowing);
                        }
                        // Omitted at the enum default; Load then leaves the field at its default.
                        if (stepAutoMoveMode != default(StepAutoMoveMode))
                        {
                            targetNode.SetAttributeValue("u1", stepAutoMoveMode);
                        }
                        // Written only when true, matching the false initial value that Load keeps
                        // when u2 is absent.
                        if (isHitTargetPointExactly)
                        {
                            targetNode.SetAttributeValue("u2", isHitTargetPointExactly);
                        }
                        if (isJagNarrowingsAtTheOutside)
                        {
                            targetNode.SetAttributeValue("u3", isJagNarrowingsAtTheOutside);
                        }
                        // Inverted: written only when false, because the field starts true and a
                        // missing u4 leaves it true on load.
                        if (!isAutomatic)
                        {
                            targetNode.SetAttributeValue("u4", isAutomatic);
                        }
                        // Pleat count uses u5, which only the two newest load branches read.
                        targetNode.SetAttributeValue("u5", pleatCount);
                        #endregion
                        #region <<ResourcesFw.CsCodeManager>> code <<MultiStepNarrowingRef-OnceSaveCollections5(3033113039)>>
                        // Steps are written as n0 children in list order, and Load rebuilds the
                        // same order by appending them as it meets them.
                        foreach (MultiStepNarrowingItemRef step in multiStepNarrowingItems)
                        {
                            targetNode.Add(step.Save(schema, new YElement("n0")));
                        }
                        #endregion
                        // The version attribute is added last and only when something was written,
                        // so a node with no content keeps no attributes and the method returns
                        // null.
                        if (targetNode.HasAttributes || targetNode.HasElements)
                        {
                            targetNode.SetAttributeValue("v", version);
                        }
                        break;
                    }
                default:
                    throw new VersionNotFoundException(GetType().FullName + ": " + version.ToString());
            }
        }
        return targetNode.HasAttributes ? targetNode : null;
    }

    /// <summary>
    /// Fills the fields of this instance from node according to its version attribute. Values go
    /// straight into the fields, so no task, modification flag or event is produced. Invalid
    /// attribute values are logged and loading continues. Only an unsupported version or a step
    /// that fails to load returns false. Steps are appended, so any steps already present stay in
    /// the list.
    /// </summary>
    public bool Load(YElement node)
    {
        // The version decides which attributes are understood. Each branch has its own accepted
        // set, and anything outside it draws a ValueIgnored warning.
        switch ((int)node.VersionAttribute())
        {
            // Oldest format. It reads t0, t5 to t9 and u0, and accepts t1 to t4 without effect, so
            // jag type, step auto move mode, the u2 and u3 flags and pleat count keep their
            // initial values.
            case VersionDefinition.Version0UnkownProperties:
                {
                    #region Attributes
                    // The iterator returns -1 after the last attribute, which ends the loop.
                    for (XmlKind id = node.AttribIteratorXmlKindFirst(); (int)id != -1; id = node.AttribIteratorXmlKindNext())
                    {
                        switch ((uint)id)
                        {
                            case (uint)XmlKind.versionAttribute:
                            case (uint)XmlKind.t1:
                            case (uint)XmlKind.t2:
                            case (uint)XmlKind.t3:
                            case (uint)XmlKind.t4:
                                break;
                            case (uint)XmlKind.t0:
                                {
                                    // The field is assigned only after both reading and parsing
                                    // succeed. On failure an InvalidValue error is logged and the
                                    // field keeps its previous value.
                                    if (!node.AttribIteratorValue(out string? attributeString) || !UnionKeKeyOrId.TryParse(attributeString, out UnionKeKeyOrId attributeValue))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                        break;
                                    }
                                    fillingUnionKeyOrId = attributeValue;
                                    break;
                                }
                            case (uint)XmlKind.t5:
                                {
                                    // The field itself is the out argument, so it receives
                                    // whatever AttribIteratorValue assigns, even when the call
                                    // reports failure and an error is logged.
                                    if (!node.AttribIteratorValue(out jagDistanceToCenter))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                }
                            case (uint)XmlKind.t6:
                                {
                                    if (!node.AttribIteratorValue(out jagNeedlesWithoutSlope))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                }
                            case (uint)XmlKind.t7:
                                {
                                    if (!node.AttribIteratorValue(out pleatWidth))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                }
                            case (uint)XmlKind.t8:
                                {
                                    if (!node.AttribIteratorValue(out dartCount))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                }
                            case (uint)XmlKind.t9:
                                {
                                    // Enum.TryParse accepts a member name or a numeric string; the
                                    // field is set only when parsing succeeds.
                                    if (!node.AttribIteratorValue(out string? attributeString) || !System.Enum.TryParse(attributeString, out ShapeNarrowingLook attributeValue))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                        break;
                                    }
                                    shapeNarrowingLook = attributeValue;
                                    break;
                                }
                            case (uint)XmlKind.u0:
                                {
                                    if (!node.AttribIteratorValue(out string? attributeString) || !System.Enum.TryParse(attributeString, out ShapeOverlapWidthNarrowing attributeValue))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                        break;
                                    }
                                    shapeOverlapWidthNarrowing = attributeValue;
                                    break;
                                }
                            default:
                                // Unknown attributes are skipped with a warning and do not stop
                                // the load.
                                FileReportWriter.AddWarning(node.Name.LocalName, id,
                                    FileReport.WarningType.ValueIgnored);
                                break;
                        }

                    }
                    #endregion
                    #region <<ResourcesFw.CsCodeManager>> code <<MultiStepNarrowingRef-LoadElementsVersion05(248072497)>>
                    // Child elements are visited in document order. The iterator also hands back
                    // the current element, which ElementIteratorXmlKindNext needs in order to move
                    // on.
                    XmlKind elementKind = node.ElementIteratorXmlKindFirst(out YElement elementNode);
                    while ((int)elementKind != -1)
                    {
                        switch ((uint)elementKind)
                        {
                            case (uint)XmlKind.n0:
                                {
                                    // Unlike CreateMultiStepNarrowingItem, this step is created
                                    // already owned by this instance before it loads.
                                    MultiStepNarrowingItemRef element = new MultiStepNarrowingItemRef(this);
                                    // A failing step aborts the whole load with false. Attributes
                                    // and steps read before it stay in place.
                                    if (!element.Load(elementNode))
                                    {
                                        return false;
                                    }
                                    multiStepNarrowingItems.Add(element);
                                    break;
                                }
                            default:
                                // Unknown child elements are reported by element name and skipped.
                                FileReportWriter.AddWarning(node.Name.LocalName,
                                    elementNode.Name.LocalName,
                                    FileReport.WarningType.ValueIgnored);
                                break;
                        }
                        // Recomputed after every child element, so after the loop it is false once
                        // any step has loaded. With no child elements the body never runs and the
                        // initial true remains. Example: two n0 children give false, none gives
                        // true.
                        isAutomatic = !multiStepNarrowingItems.Any();
                        elementKind = node.ElementIteratorXmlKindNext(elementNode);
                    }
                    #endregion
                    break;
                }
            // Adds u1 (step auto move mode) and still accepts t2 to t4 without effect. t1 is no
            // longer accepted and now draws a warning.
            case VersionDefinition.Version1UnkownProperties:
                {
                    #region Attributes
                    for (XmlKind id = node.AttribIteratorXmlKindFirst(); (int)id != -1; id = node.AttribIteratorXmlKindNext())
                    {
                        switch ((uint)id)
                        {
                            case (uint)XmlKind.versionAttribute:
                            case (uint)XmlKind.t2:
                            case (uint)XmlKind.t3:
                            case (uint)XmlKind.t4:
                                break;
                            case (uint)XmlKind.t0:
                                {
                                    if (!node.AttribIteratorValue(out string? attributeString) || !UnionKeKeyOrId.TryParse(attributeString, out UnionKeKeyOrId attributeValue))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                        break;
                                    }
                                    fillingUnionKeyOrId = attributeValue;
                                    break;
                                }
                            case (uint)XmlKind.t5:
                                {
                                    if (!node.AttribIteratorValue(out jagDistanceToCenter))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                }
                            case (uint)XmlKind.t6:
                                {
                                    if (!node.AttribIteratorValue(out jagNeedlesWithoutSlope))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                }
                            case (uint)XmlKind.t7:
                                {
                                    if (!node.AttribIteratorValue(out pleatWidth))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                }
                            case (uint)XmlKind.t8:
                                {
                                    if (!node.AttribIteratorValue(out dartCount))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                }
                            case (uint)XmlKind.t9:
                                {
                                    if (!node.AttribIteratorValue(out string? attributeString) || !System.Enum.TryParse(attributeString, out ShapeNarrowingLook attributeValue))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                        break;
                                    }
                                    shapeNarrowingLook = attributeValue;
                                    break;
                                }
                            case (uint)XmlKind.u0:
                                {
                                    if (!node.AttribIteratorValue(out string? attributeString) || !System.Enum.TryParse(attributeString, out ShapeOverlapWidthNarrowing attributeValue))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                        break;
                                    }
                                    shapeOverlapWidthNarrowing = attributeValue;
                                    break;
                                }
                            case (uint)XmlKind.u1:
                                {
                                    // The field is passed directly to Enum.TryParse, so a failed
                                    // parse sets it to the enum default instead of keeping the
                                    // previous value.
                                    if (!node.AttribIteratorValue(out string? attributeString) || !System.Enum.TryParse(attributeString, out stepAutoMoveMode))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                }
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, id,
                                    FileReport.WarningType.ValueIgnored);
                                break;
                        }

                    }
                    #endregion
                    #region <<ResourcesFw.CsCodeManager>> code <<MultiStepNarrowingRef-LoadElementsVersion15(2422135948)>>
                    // Steps are handled exactly as in the Version0UnkownProperties branch.
                    XmlKind elementKind = node.ElementIteratorXmlKindFirst(out YElement elementNode);
                    while ((int)elementKind != -1)
                    {
                        switch ((uint)elementKind)
                        {
                            case (uint)XmlKind.n0:
                                {
                                    MultiStepNarrowingItemRef element = new MultiStepNarrowingItemRef(this);
                                    // A failed step ends the load with false before isAutomatic is
                                    // computed below.
                                    if (!element.Load(elementNode))
                                    {
                                        return false;
                                    }
                                    multiStepNarrowingItems.Add(element);
                                    break;
                                }
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName,
                                    elementNode.Name.LocalName,
                                    FileReport.WarningType.ValueIgnored);
                                break;
                        }
                        elementKind = node.ElementIteratorXmlKindNext(elementNode);
                    }
                    #endregion
                    // Computed once after the loop: true exactly when no step was loaded, the same
                    // outcome as in the oldest branch.
                    isAutomatic = !multiStepNarrowingItems.Any();
                    break;
                }
            // Accepts the full attribute set, including t2 and u2 to u5.
            case VersionDefinition.CurrentOverlappingMultiStepNarrowingRef32:
                {
                    #region <<ResourcesFw.CsCodeManager>> code <<MultiStepNarrowingRef-LoadAttributesVersion325(4206115820)>>
                    // Reset before the attributes are read, so a node in this version without u4
                    // loads as not automatic. In the current version, by contrast, a missing u4
                    // leaves the initial true.
                    isAutomatic = false;
                    for (XmlKind id = node.AttribIteratorXmlKindFirst(); (int)id != -1; id = node.AttribIteratorXmlKindNext())
                    {
                        switch ((uint)id)
                        {
                            case (uint)XmlKind.versionAttribute:
                                break;
                            case (uint)XmlKind.t0:
                                {
                                    if (!node.AttribIteratorValue(out string? attributeString) || !UnionKeKeyOrId.TryParse(attributeString, out UnionKeKeyOrId attributeValue))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                        break;
                                    }
                                    fillingUnionKeyOrId = attributeValue;
                                    break;
                                }
                            case (uint)XmlKind.t2:
                                {
                                    // Passing jagType directly means a failed parse leaves it at
                                    // the enum default.
                                    if (!node.AttribIteratorValue(out string? attributeString) || !System.Enum.TryParse(attributeString, out jagType))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                }
                            case (uint)XmlKind.t5:
                                {
                                    if (!node.AttribIteratorValue(out jagDistanceToCenter))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                }
                            case (uint)XmlKind.t6:
                                {
                                    if (!node.AttribIteratorValue(out jagNeedlesWithoutSlope))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                }
                            case (uint)XmlKind.t7:
                                {
                                    if (!node.AttribIteratorValue(out pleatWidth))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                }
                            case (uint)XmlKind.t8:
                                {
                                    if (!node.AttribIteratorValue(out dartCount))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                }
                            case (uint)XmlKind.t9:
                                {
                                    if (!node.AttribIteratorValue(out string? attributeString) || !System.Enum.TryParse(attributeString, out ShapeNarrowingLook attributeValue))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                        break;
                                    }
                                    shapeNarrowingLook = attributeValue;
                                    break;
                                }
                            case (uint)XmlKind.u0:
                                {
                                    if (!node.AttribIteratorValue(out string? attributeString) || !System.Enum.TryParse(attributeString, out ShapeOverlapWidthNarrowing attributeValue))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                        break;
                                    }
                                    shapeOverlapWidthNarrowing = attributeValue;
                                    break;
                                }
                            case (uint)XmlKind.u1:
                                {
                                    if (!node.AttribIteratorValue(out string? attributeString) || !System.Enum.TryParse(attributeString, out stepAutoMoveMode))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                }
                            case (uint)XmlKind.u2:
                                {
                                    // The field receives the out value whether or not the read
                                    // succeeds; failure is only logged.
                                    if (!node.AttribIteratorValue(out isHitTargetPointExactly))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                }
                            case (uint)XmlKind.u3:
                                {
                                    if (!node.AttribIteratorValue(out isJagNarrowingsAtTheOutside))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                }
                            case (uint)XmlKind.u4:
                                {
                                    if (!node.AttribIteratorValue(out isAutomatic))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                }
                            case (uint)XmlKind.u5:
                                {
                                    // From this version on, pleat count is read; older files keep
                                    // the initial 2.
                                    if (!node.AttribIteratorValue(out pleatCount))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                }
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, id,
                                    FileReport.WarningType.ValueIgnored);
                                break;
                        }

                    }
                    #endregion
                    #region <<ResourcesFw.CsCodeManager>> code <<MultiStepNarrowingRef-LoadElementsVersion325(4183316237)>>
                    // Steps are loaded as in the older branches, but isAutomatic is not derived
                    // from them here.
                    XmlKind elementKind = node.ElementIteratorXmlKindFirst(out YElement elementNode);
                    while ((int)elementKind != -1)
                    {
                        switch ((uint)elementKind)
                        {
                            case (uint)XmlKind.n0:
                                {
                                    MultiStepNarrowingItemRef element = new MultiStepNarrowingItemRef(this);
                                    if (!element.Load(elementNode))
                                    {
                                        return false;
                                    }
                                    multiStepNarrowingItems.Add(element);
                                    break;
                                }
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, elementNode.Name.LocalName,
                                    FileReport.WarningType.ValueIgnored);
                                break;
                        }
                        elementKind = node.ElementIteratorXmlKindNext(elementNode);
                    }
                    #endregion
                    break;
                }
            // The version Save writes. Same attributes and step handling as
            // CurrentOverlappingMultiStepNarrowingRef32, except that isAutomatic is not reset
            // before reading.
            case VersionDefinition.CurrentNonOverlappingMultiStepNarrowingRef:
                {
                    #region Attributes
                    for (XmlKind id = node.AttribIteratorXmlKindFirst(); (int)id != -1; id = node.AttribIteratorXmlKindNext())
                    {
                        switch ((uint)id)
                        {
                            case (uint)XmlKind.versionAttribute:
                                break;
                            case (uint)XmlKind.t0:
                                {
                                    if (!node.AttribIteratorValue(out string? attributeString) || !UnionKeKeyOrId.TryParse(attributeString, out UnionKeKeyOrId attributeValue))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                        break;
                                    }
                                    fillingUnionKeyOrId = attributeValue;
                                    break;
                                }
                            case (uint)XmlKind.t2:
                                {
                                    if (!node.AttribIteratorValue(out string? attributeString) || !System.Enum.TryParse(attributeString, out jagType))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                }
                            case (uint)XmlKind.t5:
                                {
                                    if (!node.AttribIteratorValue(out jagDistanceToCenter))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                }
                            case (uint)XmlKind.t6:
                                {
                                    if (!node.AttribIteratorValue(out jagNeedlesWithoutSlope))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                }
                            case (uint)XmlKind.t7:
                                {
                                    if (!node.AttribIteratorValue(out pleatWidth))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                }
                            case (uint)XmlKind.t8:
                                {
                                    if (!node.AttribIteratorValue(out dartCount))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                }
                            case (uint)XmlKind.t9:
                                {
                                    if (!node.AttribIteratorValue(out string? attributeString) || !System.Enum.TryParse(attributeString, out ShapeNarrowingLook attributeValue))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                        break;
                                    }
                                    shapeNarrowingLook = attributeValue;
                                    break;
                                }
                            case (uint)XmlKind.u0:
                                {
                                    if (!node.AttribIteratorValue(out string? attributeString) || !System.Enum.TryParse(attributeString, out ShapeOverlapWidthNarrowing attributeValue))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                        break;
                                    }
                                    shapeOverlapWidthNarrowing = attributeValue;
                                    break;
                                }
                            case (uint)XmlKind.u1:
                                {
                                    if (!node.AttribIteratorValue(out string? attributeString) || !System.Enum.TryParse(attributeString, out stepAutoMoveMode))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                }
                            case (uint)XmlKind.u2:
                                {
                                    if (!node.AttribIteratorValue(out isHitTargetPointExactly))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                }
                            case (uint)XmlKind.u3:
                                {
                                    if (!node.AttribIteratorValue(out isJagNarrowingsAtTheOutside))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                }
                            case (uint)XmlKind.u4:
                                {
                                    // u4 is present only when Save found isAutomatic false, so a
                                    // missing u4 keeps true.
                                    if (!node.AttribIteratorValue(out isAutomatic))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                }
                            case (uint)XmlKind.u5:
                                {
                                    if (!node.AttribIteratorValue(out pleatCount))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                }
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, id,
                                    FileReport.WarningType.ValueIgnored);
                                break;
                        }

                    }
                    #endregion
                    #region <<ResourcesFw.CsCodeManager>> code <<MultiStepNarrowingRef-LoadElementsVersion35(4340989673)>>
                    // Appends every n0 child in document order, matching the order Save wrote them
                    // in.
                    XmlKind elementKind = node.ElementIteratorXmlKindFirst(out YElement elementNode);
                    while ((int)elementKind != -1)
                    {
                        switch ((uint)elementKind)
                        {
                            case (uint)XmlKind.n0:
                                {
                                    MultiStepNarrowingItemRef element = new MultiStepNarrowingItemRef(this);
                                    if (!element.Load(elementNode))
                                    {
                                        return false;
                                    }
                                    multiStepNarrowingItems.Add(element);
                                    break;
                                }
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, elementNode.Name.LocalName,
                                    FileReport.WarningType.ValueIgnored);
                                break;
                        }
                        elementKind = node.ElementIteratorXmlKindNext(elementNode);
                    }
                    #endregion
                    break;
                }
            // Any other version is reported as VersionUnsupported, and nothing is read.
            default:
                {
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute",
                        FileReport.ErrorType.VersionUnsupported);
                    return false;
                }
        }
        // Reached for every supported version whose steps all loaded, even if attribute errors or
        // warnings were logged.
        return true;
    }
    #endregion
}
