/*
 * Holds the knit-out settings of one table color parameter item as twelve nullable overrides,
 * where null means the value is inherited. Each setter skips unchanged values, records an undo
 * task, marks the owning item modified and raises Changed; before raising it, every single
 * pattern's technic state and knit program are flagged out of date. Process replays recorded tasks
 * through those same setters. The Get methods resolve an effective value from this item, then from
 * the main item when this is a sub item, then from the table's default item. Save and Load write
 * and read the overrides as node attributes, and version 1 and 2 files set a flag after which
 * ConvertFrom1To2 rewrites listed old knitting element ids to new ones.
 */
using System;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;
using ModuleRegionHost = Phx.Components.Data.PatternData.KnittingElements.ModuleRegionHost;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Every override starts null, so a new instance is empty and each Get method falls through to the
/// main item or the table default until something is set.
/// </summary>
internal class KnitOutParameterRef(TableItemRefColorParameter tableItemColorParameter) : IKnitOutParameterRef, IDataContractRef, IDataContract
{
    /// <summary>
    /// Owning item. It supplies the main item and table used for inheritance, the module collection
    /// for knitting element checks, the IsBare flag that suppresses undo recording, and
    /// SetModified, which each setter calls after storing a new value.
    /// </summary>
    [NotNull]
    private readonly TableItemRefColorParameter tableItemColorParameter = tableItemColorParameter;

    /// <summary>
    /// Null in this and every override field below means no value on this item, and the matching
    /// Get method then looks further up.
    /// </summary>
    private UnionKeKeyOrId? knittingElement;

    /// <summary>
    /// Direction and position work as a pair: GetPosition uses a position only when the direction
    /// on the same item is ToPosition.
    /// </summary>
    private KnitOutDirection? direction;
    private short?            position;

    private byte? repetitionWidth;

    /// <summary>
    /// The row fields interact: GetVisualRowOffset and GetTechnicRowOffset read their offsets only
    /// when rowPlacement is PatternRow, while moveRowOffset is resolved without regard to
    /// placement.
    /// </summary>
    private byte?                moveRowOffset;
    private short?               visualRowOffset;
    private short?               technicRowOffset;
    private KnittingRowPlacement? rowPlacement;

    /// <summary>
    /// Second knitting element slot; its setter has the same replacement guard, module-usage update
    /// and id-to-key handling as knittingElement.
    /// </summary>
    private UnionKeKeyOrId? bindingOrKnotAtColorFieldEndKnittingElement;
    private TypeBindingFieldBeginAndEnd? bindingOrKnotAtColorFieldEndType;

    private short?    knotColumnOffset;
    private ushort?   countRowsNotUsed;

    /// <summary>
    /// Handler store behind the Changed event; FireChangedEvent raises it after each accepted
    /// property change.
    /// </summary>
    [NotNull]
    private readonly WeakEvent changedEvent = new WeakEvent();

    /// <summary>
    /// Copies the raw overrides, not the resolved Get values, so a null here clears the target's
    /// override instead of being skipped. Every assignment goes through the target's own setters,
    /// so whatever side effects those setters have apply on the target.
    /// </summary>
    public void CopyTo(IKnitOutParameterRef target)
    {
        target.Direction                          = direction;
        target.Position                           = position;
        target.KnittingElement                    = knittingElement;
        target.RepetitionWidth                    = repetitionWidth;
        target.MoveRowOffset                      = moveRowOffset;
        target.VisualRowOffset                    = visualRowOffset;
        target.TechnicRowOffset                   = technicRowOffset;
        target.RowPlacement                       = rowPlacement;
        target.BindingOrKnotAtColorFieldEndKnittingElement = bindingOrKnotAtColorFieldEndKnittingElement;
        target.BindingOrKnotAtColorFieldEndType   = bindingOrKnotAtColorFieldEndType;
        target.KnotColumnOffset                   = knotColumnOffset;
        target.CountRowsNotUsed                   = countRowsNotUsed;
    }

    /// <summary>
    /// The event argument names which property changed. It is raised from setters, including when
    /// Process replays undo or redo and when ConvertFrom1To2 rewrites elements, but not from Load,
    /// which writes the fields directly.
    /// </summary>
    public event EventHandler<EventArgs<KnitOutParameterRefProperties>> Changed
    {
        add    => changedEvent.Add(value);
        remove => changedEvent.Remove(value);
    }

    /// <summary>
    /// True only when none of the twelve overrides is set, meaning every Get method resolves
    /// through the main item or the table default.
    /// </summary>
    internal bool IsEmpty
    {
        get =>    direction is null
               && position is null
               && knittingElement is null
               && repetitionWidth is null
               && moveRowOffset is null
               && visualRowOffset is null
               && technicRowOffset is null
               && rowPlacement is null
               && bindingOrKnotAtColorFieldEndKnittingElement is null
               && bindingOrKnotAtColorFieldEndType is null

               && knotColumnOffset is null
               && countRowsNotUsed is null;
    }

    /// <summary>
    /// Setter pattern shared by every property here: an equal value returns early, with no undo
    /// task, no modified flag and no event. Otherwise the undo task is recorded while the field
    /// still holds the old value, then the field is stored, the owner is marked modified and
    /// Changed is raised.
    /// </summary>
    public KnitOutDirection? Direction
    {
        get => direction;
        set
        {
            if (direction == value) return;

            // Must run before the assignment, since it captures the current field as the old value
            // for undo.
            AddTransactionTask(direction, value, KnitOutParameterRefProperties.Direction);
            direction = value;
            tableItemColorParameter.SetModified();
            FireChangedEvent(KnitOutParameterRefProperties.Direction);
        }
    }
    /// <summary>
    /// Resolves the effective direction in three steps: this item's override, the main item's raw
    /// override when this item is a sub item, then the table's default item, ending in the enum's
    /// default value if there is no table. The main item is read through its nullable property, so
    /// only one level up is consulted. Example: a sub item with no direction whose main item is set
    /// to ToPosition returns ToPosition without reaching the table.
    /// </summary>
    public KnitOutDirection GetDirection()
    {
        if (direction is not null) return direction.Value;

        // A top-level item has no parent to inherit from, so itemMain stays null and the lookup
        // falls straight to the table.
        var itemMain    = tableItemColorParameter.IsSubItem ? tableItemColorParameter.MainItem : null;
        var directionParents = itemMain?.KnitOut.Direction;
        if (directionParents is not null) return directionParents.Value;

        return tableItemColorParameter.Table?.Default.KnitOut.Direction ?? default;
    }

    public short? Position
    {
        get => position;
        set
        {
            if (position == value) return;

            AddTransactionTask(position, value, KnitOutParameterRefProperties.Position);
            position = value;
            tableItemColorParameter.SetModified();
            FireChangedEvent(KnitOutParameterRefProperties.Position);
        }
    }
    /// <summary>
    /// Unlike the plain getters, a position is taken from this item or its main item only when this
    /// item's own raw direction is ToPosition; an inherited direction does not count. The main
    /// item's position is used only if that item's own raw direction is also ToPosition. Example:
    /// this item has ToPosition and no position, the main item has ToPosition and position 12, so
    /// 12 is returned; if the main item's direction were unset, the table default would be used.
    /// </summary>
    public short GetPosition()
    {
        if (direction == KnitOutDirection.ToPosition)
        {
            if (position is not null) return position.Value;

            var itemMain    = tableItemColorParameter.IsSubItem ? tableItemColorParameter.MainItem : null;
            var directionParents = itemMain?.KnitOut;
            // Reads the main item's private fields directly, which compiles because
            // MainItem.KnitOut is an instance of this same class.
            if (directionParents?.direction == KnitOutDirection.ToPosition &&
                directionParents.position is not null) return directionParents.position.Value;
        }

        // Reached whenever the direction condition fails or no position was found on either item;
        // without a table the result is 0.
        return tableItemColorParameter.Table?.Default.KnitOut.Position ?? default;
    }

    /// <summary>
    /// Besides the shared setter steps, replacing one set element by another is silently ignored
    /// unless the module collection's IsOtherKnittingElement returns true for the pair. Setting
    /// from or to null skips that check.
    /// </summary>
    public UnionKeKeyOrId? KnittingElement
    {
        get => knittingElement;
        set
        {
            if (knittingElement == value) return;
            // The null-forgiving Table access means this check assumes a table whenever both old
            // and new values are non-null.
            if(knittingElement is not null && value is not null && !tableItemColorParameter.Table!.PatternProject.ModuleCollection.IsOtherKnittingElement(knittingElement.Value, value.Value)) return;

            AddTransactionTask(knittingElement, value, KnitOutParameterRefProperties.KnittingElement);

            // Module usage is updated with the old and new values before the field changes. Null
            // on either side is passed as KeKey16.Empty, so clearing only releases the old element
            // and a first assignment only registers the new one.
            tableItemColorParameter.UpdateModuleUsed(knittingElement ?? KeKey16.Empty, value ?? KeKey16.Empty, tableItemColorParameter);

            // Detects a switch from an id to a key whose region host has that same id. In that
            // case FireChangedEvent still raises Changed but does not mark the patterns out of
            // date. Example: old value is id G, new value is key K, and the host found for K has
            // Id G, so the flag becomes true.
            var isOnlyIdToKey = false;
            if (knittingElement is not null && value is not null)
            {
                if (knittingElement.Value.IsId && value.Value.IsKey)
                {
                    // GetModuleRegionHost can return null, and the change then counts as a real
                    // element change.
                    var host = tableItemColorParameter.Table.PatternProject.ModuleCollection.GetModuleRegionHost(value.Value.Key);
                    if (host is not null && host.Id == knittingElement.Value.Id)
                    {
                        isOnlyIdToKey = true;
                    }
                }
            }

            knittingElement = value;
            tableItemColorParameter.SetModified();
            FireChangedEvent(KnitOutParameterRefProperties.KnittingElement, isOnlyIdToKey);
        }
    }
    /// <summary>
    /// Same three-step fallback as GetDirection; when nothing is set and there is no table, the
    /// result is KeKey16.Empty cast to the union type rather than a default struct.
    /// </summary>
    public UnionKeKeyOrId GetKnittingElement()
    {
        if (knittingElement is not null) return knittingElement.Value;

        var itemMain    = tableItemColorParameter.IsSubItem ? tableItemColorParameter.MainItem : null;
        var directionParents = itemMain?.KnitOut.KnittingElement;
        if (directionParents is not null) return directionParents.Value;

        return tableItemColorParameter.Table?.Default.KnitOut.KnittingElement ?? (UnionKeKeyOrId)KeKey16.Empty;
    }

    /// <summary>
    /// Stored as a byte, so the width is limited to 0 to 255.
    /// </summary>
    public byte? RepetitionWidth
    {
        get => repetitionWidth;
        set
        {
            if (repetitionWidth == value) return;

            AddTransactionTask(repetitionWidth, value, KnitOutParameterRefProperties.RepetitionWidth);
            repetitionWidth = value;
            tableItemColorParameter.SetModified();
            FireChangedEvent(KnitOutParameterRefProperties.RepetitionWidth);
        }
    }
    /// <summary>
    /// Three-step fallback. Example: a sub item with no width whose main item has 4 returns 4; with
    /// neither set it returns the table default, or 0 without a table.
    /// </summary>
    public byte GetRepetitionWidth()
    {
        if (repetitionWidth is not null) return repetitionWidth.Value;

        var itemMain    = tableItemColorParameter.IsSubItem ? tableItemColorParameter.MainItem : null;
        var directionParents = itemMain?.KnitOut.RepetitionWidth;
        if (directionParents is not null) return directionParents.Value;

        return tableItemColorParameter.Table?.Default.KnitOut.RepetitionWidth ?? default;
    }

    /// <summary>
    /// A byte, so this offset cannot be negative, unlike the short row offsets below.
    /// </summary>
    public byte? MoveRowOffset
    {
        get => moveRowOffset;
        set
        {
            if (moveRowOffset == value) return;

            AddTransactionTask(moveRowOffset, value, KnitOutParameterRefProperties.MoveRowOffset);
            moveRowOffset = value;
            tableItemColorParameter.SetModified();
            FireChangedEvent(KnitOutParameterRefProperties.MoveRowOffset);
        }
    }
    /// <summary>
    /// Same fallback as GetRepetitionWidth, ending in 0 without a table.
    /// </summary>
    public byte GetMoveRowOffset()
    {
        if (moveRowOffset is not null) return moveRowOffset.Value;

        var itemMain    = tableItemColorParameter.IsSubItem ? tableItemColorParameter.MainItem : null;
        var directionParents = itemMain?.KnitOut.MoveRowOffset;
        if (directionParents is not null) return directionParents.Value;

        return tableItemColorParameter.Table?.Default.KnitOut.MoveRowOffset ?? default;
    }

    /// <summary>
    /// Only consulted by GetVisualRowOffset when the row placement is PatternRow, though it can be
    /// set and saved under any placement.
    /// </summary>
    public short? VisualRowOffset
    {
        get => visualRowOffset;
        set
        {
            if (visualRowOffset == value) return;

            AddTransactionTask(visualRowOffset, value, KnitOutParameterRefProperties.VisualRowOffset);
            visualRowOffset = value;
            tableItemColorParameter.SetModified();
            FireChangedEvent(KnitOutParameterRefProperties.VisualRowOffset);
        }
    }
    /// <summary>
    /// Like GetPosition, this is gated on this item's own raw rowPlacement being PatternRow, not on
    /// the resolved GetRowPlacement. A main-item offset is inherited only if that item's own
    /// placement is also PatternRow. Otherwise the table default offset is used, or 0 without a
    /// table.
    /// </summary>
    public short GetVisualRowOffset()
    {
        if (rowPlacement == KnittingRowPlacement.PatternRow)
        {
            if (visualRowOffset is not null) return visualRowOffset.Value;

            var itemMain = tableItemColorParameter.IsSubItem ? tableItemColorParameter.MainItem : null;
            var directionParents = itemMain?.KnitOut;
            if (directionParents?.rowPlacement == KnittingRowPlacement.PatternRow &&
                directionParents.visualRowOffset is not null) return directionParents.visualRowOffset.Value;
        }

        return tableItemColorParameter.Table?.Default.KnitOut.VisualRowOffset ?? default;
    }

    /// <summary>
    /// Gated on PatternRow in its getter the same way as VisualRowOffset.
    /// </summary>
    public short? TechnicRowOffset
    {
        get => technicRowOffset;
        set
        {
            if (technicRowOffset == value) return;

            AddTransactionTask(technicRowOffset, value, KnitOutParameterRefProperties.TechnicRowOffset);
            technicRowOffset = value;
            tableItemColorParameter.SetModified();
            FireChangedEvent(KnitOutParameterRefProperties.TechnicRowOffset);
        }
    }
    /// <summary>
    /// Mirrors GetVisualRowOffset for the technic offset, with the same placement conditions on
    /// this item and the main item.
    /// </summary>
    public short GetTechnicRowOffset()
    {
        if (rowPlacement == KnittingRowPlacement.PatternRow)
        {
            if (technicRowOffset is not null) return technicRowOffset.Value;

            var itemMain = tableItemColorParameter.IsSubItem ? tableItemColorParameter.MainItem : null;
            var directionParents = itemMain?.KnitOut;
            if (directionParents?.rowPlacement == KnittingRowPlacement.PatternRow &&
                directionParents.technicRowOffset is not null) return directionParents.technicRowOffset.Value;
        }

        return tableItemColorParameter.Table?.Default.KnitOut.TechnicRowOffset ?? default;
    }

    /// <summary>
    /// Changing the placement alters which path GetVisualRowOffset and GetTechnicRowOffset take,
    /// but Changed is raised only for RowPlacement itself.
    /// </summary>
    public KnittingRowPlacement? RowPlacement
    {
        get => rowPlacement;
        set
        {
            if (rowPlacement == value) return;

            AddTransactionTask(rowPlacement, value, KnitOutParameterRefProperties.RowPlacement);
            rowPlacement = value;
            tableItemColorParameter.SetModified();
            FireChangedEvent(KnitOutParameterRefProperties.RowPlacement);
        }
    }
    /// <summary>
    /// Plain three-step fallback. The offset getters do not call this; they read the raw field.
    /// </summary>
    public KnittingRowPlacement GetRowPlacement()
    {
        if (rowPlacement is not null) return rowPlacement.Value;

        var itemMain    = tableItemColorParameter.IsSubItem ? tableItemColorParameter.MainItem : null;
        var directionParents = itemMain?.KnitOut.RowPlacement;
        if (directionParents is not null) return directionParents.Value;

        return tableItemColorParameter.Table?.Default.KnitOut.RowPlacement ?? default;
    }

    
    /// <summary>
    /// Follows the same rules as KnittingElement: the IsOtherKnittingElement guard when replacing
    /// one set element with another, a module-usage update before the store, and the id-to-key case
    /// that skips marking patterns out of date.
    /// </summary>
    public UnionKeKeyOrId? BindingOrKnotAtColorFieldEndKnittingElement
    {
        get => bindingOrKnotAtColorFieldEndKnittingElement;
        set
        {
            if (bindingOrKnotAtColorFieldEndKnittingElement == value) return;
            if(bindingOrKnotAtColorFieldEndKnittingElement is not null && value is not null && !tableItemColorParameter.Table!.PatternProject.ModuleCollection.IsOtherKnittingElement(bindingOrKnotAtColorFieldEndKnittingElement.Value, value.Value)) return;

            AddTransactionTask(bindingOrKnotAtColorFieldEndKnittingElement, value, KnitOutParameterRefProperties.BindingOrKnotAtColorFieldEndKnittingElement);

            // Module usage is kept up to date for this slot as well, with null mapped to
            // KeKey16.Empty on either side.
            tableItemColorParameter.UpdateModuleUsed(bindingOrKnotAtColorFieldEndKnittingElement ?? KeKey16.Empty, value ?? KeKey16.Empty, tableItemColorParameter);

            var isOnlyIdToKey = false;
            if (bindingOrKnotAtColorFieldEndKnittingElement is not null && value is not null)
            {
                if (bindingOrKnotAtColorFieldEndKnittingElement.Value.IsId && value.Value.IsKey)
                {
                    var host = tableItemColorParameter.Table.PatternProject.ModuleCollection.GetModuleRegionHost(value.Value.Key);
                    if (host is not null && host.Id == bindingOrKnotAtColorFieldEndKnittingElement.Value.Id)
                    {
                        isOnlyIdToKey = true;
                    }
                }
            }

            bindingOrKnotAtColorFieldEndKnittingElement = value;
            tableItemColorParameter.SetModified();
            FireChangedEvent(KnitOutParameterRefProperties.BindingOrKnotAtColorFieldEndKnittingElement, isOnlyIdToKey);
        }
    }
    /// <summary>
    /// Falls back like GetKnittingElement, ending in KeKey16.Empty when nothing is set and there is
    /// no table.
    /// </summary>
    public UnionKeKeyOrId GetBindingOrKnotAtColorFieldEndKnittingElement()
    {
        if (bindingOrKnotAtColorFieldEndKnittingElement is not null) return bindingOrKnotAtColorFieldEndKnittingElement.Value;

        var itemMain    = tableItemColorParameter.IsSubItem ? tableItemColorParameter.MainItem : null;
        var directionParents = itemMain?.KnitOut.BindingOrKnotAtColorFieldEndKnittingElement;
        if (directionParents is not null) return directionParents.Value;

        return tableItemColorParameter.Table?.Default.KnitOut.BindingOrKnotAtColorFieldEndKnittingElement ?? (UnionKeKeyOrId)KeKey16.Empty;
    }

    /// <summary>
    /// Plain nullable override using the shared setter steps.
    /// </summary>
    public TypeBindingFieldBeginAndEnd? BindingOrKnotAtColorFieldEndType
    {
        get => bindingOrKnotAtColorFieldEndType;
        set
        {
            if (bindingOrKnotAtColorFieldEndType == value) return;

            AddTransactionTask(bindingOrKnotAtColorFieldEndType, value, KnitOutParameterRefProperties.BindingOrKnotAtColorFieldEndType);
            bindingOrKnotAtColorFieldEndType = value;
            tableItemColorParameter.SetModified();
            FireChangedEvent(KnitOutParameterRefProperties.BindingOrKnotAtColorFieldEndType);
        }
    }
    /// <summary>
    /// Three-step fallback ending in the enum's default value.
    /// </summary>
    public TypeBindingFieldBeginAndEnd GetBindingOrKnotAtColorFieldEndType()
    {
        if (bindingOrKnotAtColorFieldEndType is not null) return bindingOrKnotAtColorFieldEndType.Value;

        var itemMain    = tableItemColorParameter.IsSubItem ? tableItemColorParameter.MainItem : null;
        var directionParents = itemMain?.KnitOut.BindingOrKnotAtColorFieldEndType;
        if (directionParents is not null) return directionParents.Value;

        return tableItemColorParameter.Table?.Default.KnitOut.BindingOrKnotAtColorFieldEndType ?? default;
    }


        /// <summary>
        /// Signed column offset; its getter, unlike the row offsets, does not depend on row
        /// placement.
        /// </summary>
        public short? KnotColumnOffset
    {
        get => knotColumnOffset;
        set
        {
            if (knotColumnOffset == value) return;

            AddTransactionTask(knotColumnOffset, value, KnitOutParameterRefProperties.KnotColumnOffset);
            knotColumnOffset = value;
            tableItemColorParameter.SetModified();
            FireChangedEvent(KnitOutParameterRefProperties.KnotColumnOffset);
        }
    }
    /// <summary>
    /// Plain three-step fallback, 0 when nothing is set and there is no table.
    /// </summary>
    public short GetKnotColumnOffset()
    {
        if (knotColumnOffset is not null) return knotColumnOffset.Value;

        var itemMain    = tableItemColorParameter.IsSubItem ? tableItemColorParameter.MainItem : null;
        var directionParents = itemMain?.KnitOut.KnotColumnOffset;
        if (directionParents is not null) return directionParents.Value;

        return tableItemColorParameter.Table?.Default.KnitOut.KnotColumnOffset ?? default;
    }

    /// <summary>
    /// An unsigned count, so the range is 0 to 65535.
    /// </summary>
    public ushort? CountRowsNotUsed
    {
        get => countRowsNotUsed;
        set
        {
            if (countRowsNotUsed == value) return;

            AddTransactionTask(countRowsNotUsed, value, KnitOutParameterRefProperties.CountRowsNotUsed);
            countRowsNotUsed = value;
            tableItemColorParameter.SetModified();
            FireChangedEvent(KnitOutParameterRefProperties.CountRowsNotUsed);
        }
    }
    /// <summary>
    /// Plain three-step fallback, 0 when nothing is set and there is no table.
    /// </summary>
    public ushort GetCountRowsNotUsed()
    {
        if (countRowsNotUsed is not null) return countRowsNotUsed.Value;

        var itemMain    = tableItemColorParameter.IsSubItem ? tableItemColorParameter.MainItem : null;
        var directionParents = itemMain?.KnitOut.CountRowsNotUsed;
        if (directionParents is not null) return directionParents.Value;

        return tableItemColorParameter.Table?.Default.KnitOut.CountRowsNotUsed ?? default;
    }


    /// <summary>
    /// Before raising Changed, marks every single pattern of every order in the project as having
    /// an out-of-date technic state and knit program. No filtering by order or pattern is done, so
    /// one change flags all of them. The marking is skipped when the project has no pattern
    /// collection or when the change is only an id replaced by its matching key; Changed itself is
    /// raised in every case.
    /// </summary>
    private void FireChangedEvent(KnitOutParameterRefProperties property, bool isOnlyIdToKey = false)
    {
        if (tableItemColorParameter.Table?.PatternProject.PatternCollection is not null && !isOnlyIdToKey)
        {
            foreach (var orderData in tableItemColorParameter.Table.PatternProject.PatternCollection.Orders)
            {
                foreach (var singlePatternData in orderData.SinglePatterns)
                {
                    // TechnicState can be null and is then skipped, while KnitProgram is accessed
                    // without a check.
                    if(singlePatternData.TechnicState is not null) singlePatternData.TechnicState.IsOutOfDate = true;
                    singlePatternData.KnitProgram.IsKnitProgramOutOfDate = true;
                }
            }
        }

        // Raised after the field is already stored, so handlers reading the property see the new
        // value.
        changedEvent.FireEvent(this, new EventArgs<KnitOutParameterRefProperties>(property));
    }

    //--------------------------------------------------------------------------------------------

    private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
        // Bare items record no undo tasks. Otherwise the task goes to the shared transaction
        // manager, if an instance exists, carrying this object, the old and new values and the
        // property enum.
        if (!tableItemColorParameter.IsBare)
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
    }

    /// <summary>
    /// Applies a recorded task: Undo assigns its old value and any other processType its new value,
    /// through the public setters, so the full setter path runs again, including the module-usage
    /// update and the out-of-date marking. Tasks whose property is not of this enum type are
    /// ignored. Each cast must match the type used when the setter recorded the task, e.g. short?
    /// for Position.
    /// </summary>
    public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        if (dataTaskRef.Property is not KnitOutParameterRefProperties property) return;

        switch (property)
        {
            case KnitOutParameterRefProperties.Direction:
                // Example: undoing a Direction change from null to ToPosition assigns null back,
                // which clears the override so the value is inherited again.
                Direction = processType == ProcessType.Undo ? ((IDataTaskRef<KnitOutDirection?>)dataTaskRef).OldValue : ((IDataTaskRef<KnitOutDirection?>)dataTaskRef).NewValue;
                break;
            case KnitOutParameterRefProperties.Position:
                Position = processType == ProcessType.Undo ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue;
                break;
            case KnitOutParameterRefProperties.KnittingElement:
                KnittingElement = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).NewValue;
                break;
            case KnitOutParameterRefProperties.CountRowsNotUsed:
                CountRowsNotUsed = processType == ProcessType.Undo ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
                break;
            case KnitOutParameterRefProperties.MoveRowOffset:
                MoveRowOffset = processType == ProcessType.Undo ? ((IDataTaskRef<byte?>)dataTaskRef).OldValue : ((IDataTaskRef<byte?>)dataTaskRef).NewValue;
                break;
            case KnitOutParameterRefProperties.RepetitionWidth:
                RepetitionWidth = processType == ProcessType.Undo ? ((IDataTaskRef<byte?>)dataTaskRef).OldValue : ((IDataTaskRef<byte?>)dataTaskRef).NewValue;
                break;
            case KnitOutParameterRefProperties.KnotColumnOffset:
                KnotColumnOffset = processType == ProcessType.Undo ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue;
                break;

            case KnitOutParameterRefProperties.BindingOrKnotAtColorFieldEndKnittingElement:
                BindingOrKnotAtColorFieldEndKnittingElement = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).NewValue;
                break;
            case KnitOutParameterRefProperties.BindingOrKnotAtColorFieldEndType:
                BindingOrKnotAtColorFieldEndType = processType == ProcessType.Undo ? ((IDataTaskRef<TypeBindingFieldBeginAndEnd?>)dataTaskRef).OldValue : ((IDataTaskRef<TypeBindingFieldBeginAndEnd?>)dataTaskRef).NewValue;
                break;


            case KnitOutParameterRefProperties.VisualRowOffset:
                VisualRowOffset = processType == ProcessType.Undo ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue;
                break;
            case KnitOutParameterRefProperties.TechnicRowOffset:
                TechnicRowOffset = processType == ProcessType.Undo ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue;
                break;
            case KnitOutParameterRefProperties.RowPlacement:
                RowPlacement = processType == ProcessType.Undo ? ((IDataTaskRef<KnittingRowPlacement?>)dataTaskRef).OldValue : ((IDataTaskRef<KnittingRowPlacement?>)dataTaskRef).NewValue;
                break;

            // Reached only for an enum value without a case here; each of the twelve properties
            // this class records has one.
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Writes only the overrides that are set, as short attribute names on targetNode, according to
    /// the schema's value for dataset253. A value of -1 writes nothing and returns null, 3 is the
    /// only layout written, and any other value throws VersionNotFoundException.
    /// </summary>
    public YElement? Save(IStorageSchema schema, YElement targetNode)
    {
        switch(schema[StorageDataIdentifier.dataset253])
        {
            case -1:
                return null;
            case 3:
                // Unset overrides write no attribute, so they are absent from the node and remain
                // unset when it is loaded into a new instance.
                if (knittingElement is not null) targetNode.SetAttributeValue("t0", knittingElement);
                if (repetitionWidth is not null) targetNode.SetAttributeValue("t1", repetitionWidth);
                if (moveRowOffset is not null) targetNode.SetAttributeValue("t2", moveRowOffset);
                if (visualRowOffset is not null) targetNode.SetAttributeValue("t3", visualRowOffset);
                if (rowPlacement is not null) targetNode.SetAttributeValue("t4", rowPlacement);
                if (knotColumnOffset is not null) targetNode.SetAttributeValue("t5", knotColumnOffset);
                if (countRowsNotUsed is not null) targetNode.SetAttributeValue("t6", countRowsNotUsed);
                if (direction is not null) targetNode.SetAttributeValue("t7", direction);
                if (position is not null) targetNode.SetAttributeValue("t8", position);

                if (bindingOrKnotAtColorFieldEndKnittingElement is not null) targetNode.SetAttributeValue("t9", bindingOrKnotAtColorFieldEndKnittingElement);
                if (bindingOrKnotAtColorFieldEndType is not null) targetNode.SetAttributeValue("u0", bindingOrKnotAtColorFieldEndType);


                if (technicRowOffset is not null) targetNode.SetAttributeValue("u1", technicRowOffset);

                // The version marker is added only when at least one override was written, so an
                // item without overrides leaves the node without attributes and Save returns null.
                if (targetNode.HasAttributes) targetNode.SetAttributeValue("v", schema[StorageDataIdentifier.dataset253]);
                break;
            default:
                throw new System.Data.VersionNotFoundException(GetType().FullName + ": " + schema[StorageDataIdentifier.dataset253]);
        }
        return targetNode.HasAttributes ? targetNode : null; //IMPORTANT: do not remove! Node for TableItemRefBaseItem can be empty.
    }

    /// <summary>
    /// Reads attributes one at a time through the node's attribute iterator and stores parsed
    /// values straight into the fields, bypassing the setters. Loading therefore records no undo
    /// tasks, does not call SetModified or UpdateModuleUsed and raises no Changed event. A value
    /// that fails to parse is reported as invalid and leaves that field unchanged, unknown
    /// attributes give a warning, and loading continues in both cases.
    /// </summary>
    public bool Load(YElement node)
    {
        switch (node.VersionAttribute())
        {
            // A node with version -1 is reported as the wrong node, and this is the only case that
            // returns false.
            case -1:
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;

            // Versions 1, 2 and 3 accept the same attributes with the same parsing; they differ
            // only in whether conversion is requested afterwards.
            case 1:
                for (XmlKind attribType = node.AttribIteratorXmlKindFirst(); attribType != XmlKind.NoAttribute; attribType = node.AttribIteratorXmlKindNext())
                {
                    switch (attribType)
                    {
                        case XmlKind.Attribute_v: break; //NOP

                        case XmlKind.Attribute_knittingElement:
                            // Knitting elements are read as text and parsed by
                            // UnionKeKeyOrId.TryParse; failure at either step gives the same
                            // error.
                            if (!node.AttribIteratorValue(out string? _knittingElement) || !Phx.Components.Data.PatternData.UnionKeKeyOrId.TryParse(_knittingElement, out var _knittingElementParsed))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            knittingElement = _knittingElementParsed;
                            break;
                        case XmlKind.Attribute_repetitionWidth:
                            if (!node.AttribIteratorValue(out byte repetitionWidth))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            this.repetitionWidth = repetitionWidth;
                            break;
                        case XmlKind.Attribute_moveRowOffset:
                            if (!node.AttribIteratorValue(out byte moveRowOffset))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            this.moveRowOffset = moveRowOffset;
                            break;
                        case XmlKind.Attribute_visualRowOffset:
                            if (!node.AttribIteratorValue(out short visualRowOffset))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            this.visualRowOffset = visualRowOffset;
                            break;
                        case XmlKind.Attribute_rowPlacement:
                            // Enum values go through Enum.TryParse, which accepts names as well as
                            // numeric text.
                            if (!node.AttribIteratorValue(out string? _rowPlacement) || !Enum.TryParse(_rowPlacement, out KnittingRowPlacement _rowPlacementParsed))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            rowPlacement = _rowPlacementParsed;
                            break;
                        case XmlKind.Attribute_knotColumnOffset:
                            if (!node.AttribIteratorValue(out short knotColumnOffset))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            this.knotColumnOffset = knotColumnOffset;
                            break;
                        case XmlKind.Attribute_countRowsNotUsed:
                            if (!node.AttribIteratorValue(out ushort countRowsNotUsed))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            this.countRowsNotUsed = countRowsNotUsed;
                            break;

                        case XmlKind.Attribute_direction:
                            if (!node.AttribIteratorValue(out string? _direction) || !Enum.TryParse(_direction, out KnitOutDirection _directionParsed))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            direction = _directionParsed;
                            break;
                        case XmlKind.Attribute_position:
                            if (!node.AttribIteratorValue(out short _position))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            position = _position;
                            break;

                        case XmlKind.Attribute_bindingOrKnot_AtColorFieldEnd_KnittingElement:
                            if (!node.AttribIteratorValue(out string? _bindingOrKnotAtColorFieldEndKnittingElement) || !Phx.Components.Data.PatternData.UnionKeKeyOrId.TryParse(_bindingOrKnotAtColorFieldEndKnittingElement, out var _bindingOrKnotAtColorFieldEndKnittingElementParsed))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            bindingOrKnotAtColorFieldEndKnittingElement = _bindingOrKnotAtColorFieldEndKnittingElementParsed;
                            break;
                        case XmlKind.Attribute_bindingOrKnot_AtColorFieldEnd_Type:
                            if (!node.AttribIteratorValue(out string? _bindingOrKnotAtColorFieldEndType) || !Enum.TryParse(_bindingOrKnotAtColorFieldEndType, out TypeBindingFieldBeginAndEnd _bindingOrKnotAtColorFieldEndTypeParsed))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            bindingOrKnotAtColorFieldEndType = _bindingOrKnotAtColorFieldEndTypeParsed;
                            break;

                        case XmlKind.Attribute_technicRowOffset:
                            if (!node.AttribIteratorValue(out short technicRowOffset))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            this.technicRowOffset = technicRowOffset;
                            break;


                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, attribType, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
                // Conversion is only flagged here; ConvertFrom1To2 has to be called afterwards by
                // whatever checks this flag.
                IsConvertFrom1To2Required = true;
                break;

            case 2:
                for (XmlKind attribType = node.AttribIteratorXmlKindFirst(); attribType != XmlKind.NoAttribute; attribType = node.AttribIteratorXmlKindNext())
                {
                    switch (attribType)
                    {
                        case XmlKind.Attribute_v: break; //NOP

                        case XmlKind.Attribute_knittingElement:
                            if (!node.AttribIteratorValue(out string? _knittingElement) || !Phx.Components.Data.PatternData.UnionKeKeyOrId.TryParse(_knittingElement, out var _knittingElementParsed))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            knittingElement = _knittingElementParsed;
                            break;
                        case XmlKind.Attribute_repetitionWidth:
                            if (!node.AttribIteratorValue(out byte repetitionWidth))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            this.repetitionWidth = repetitionWidth;
                            break;
                        case XmlKind.Attribute_moveRowOffset:
                            if (!node.AttribIteratorValue(out byte moveRowOffset))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            this.moveRowOffset = moveRowOffset;
                            break;
                        case XmlKind.Attribute_visualRowOffset:
                            if (!node.AttribIteratorValue(out short visualRowOffset))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            this.visualRowOffset = visualRowOffset;
                            break;
                        case XmlKind.Attribute_rowPlacement:
                            if (!node.AttribIteratorValue(out string? _rowPlacement) || !Enum.TryParse(_rowPlacement, out KnittingRowPlacement _rowPlacementParsed))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            rowPlacement = _rowPlacementParsed;
                            break;
                        case XmlKind.Attribute_knotColumnOffset:
                            if (!node.AttribIteratorValue(out short knotColumnOffset))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            this.knotColumnOffset = knotColumnOffset;
                            break;
                        case XmlKind.Attribute_countRowsNotUsed:
                            if (!node.AttribIteratorValue(out ushort countRowsNotUsed))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            this.countRowsNotUsed = countRowsNotUsed;
                            break;

                        case XmlKind.Attribute_direction:
                            if (!node.AttribIteratorValue(out string? _direction) || !Enum.TryParse(_direction, out KnitOutDirection _directionParsed))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            direction = _directionParsed;
                            break;
                        case XmlKind.Attribute_position:
                            if (!node.AttribIteratorValue(out short _position))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            position = _position;
                            break;

                        case XmlKind.Attribute_bindingOrKnot_AtColorFieldEnd_KnittingElement:
                            if (!node.AttribIteratorValue(out string? _bindingOrKnotAtColorFieldEndKnittingElement) || !Phx.Components.Data.PatternData.UnionKeKeyOrId.TryParse(_bindingOrKnotAtColorFieldEndKnittingElement, out var _bindingOrKnotAtColorFieldEndKnittingElementParsed))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            bindingOrKnotAtColorFieldEndKnittingElement = _bindingOrKnotAtColorFieldEndKnittingElementParsed;
                            break;
                        case XmlKind.Attribute_bindingOrKnot_AtColorFieldEnd_Type:
                            if (!node.AttribIteratorValue(out string? _bindingOrKnotAtColorFieldEndType) || !Enum.TryParse(_bindingOrKnotAtColorFieldEndType, out TypeBindingFieldBeginAndEnd _bindingOrKnotAtColorFieldEndTypeParsed))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            bindingOrKnotAtColorFieldEndType = _bindingOrKnotAtColorFieldEndTypeParsed;
                            break;

                        case XmlKind.Attribute_technicRowOffset:
                            if (!node.AttribIteratorValue(out short technicRowOffset))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            this.technicRowOffset = technicRowOffset;
                            break;


                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, attribType, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
                // Version 2 nodes request the same conversion as version 1.
                IsConvertFrom1To2Required = true;
                break;

            case 3:
                for (XmlKind attribType = node.AttribIteratorXmlKindFirst(); attribType != XmlKind.NoAttribute; attribType = node.AttribIteratorXmlKindNext())
                {
                    switch (attribType)
                    {
                        case XmlKind.Attribute_v: break; //NOP

                        case XmlKind.Attribute_knittingElement:
                            if (!node.AttribIteratorValue(out string? _knittingElement) || !Phx.Components.Data.PatternData.UnionKeKeyOrId.TryParse(_knittingElement, out var _knittingElementParsed))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            knittingElement = _knittingElementParsed;
                            break;
                        case XmlKind.Attribute_repetitionWidth:
                            if (!node.AttribIteratorValue(out byte repetitionWidth))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            this.repetitionWidth = repetitionWidth;
                            break;
                        case XmlKind.Attribute_moveRowOffset:
                            if (!node.AttribIteratorValue(out byte moveRowOffset))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            this.moveRowOffset = moveRowOffset;
                            break;
                        case XmlKind.Attribute_visualRowOffset:
                            if (!node.AttribIteratorValue(out short visualRowOffset))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            this.visualRowOffset = visualRowOffset;
                            break;
                        case XmlKind.Attribute_rowPlacement:
                            if (!node.AttribIteratorValue(out string? _rowPlacement) || !Enum.TryParse(_rowPlacement, out KnittingRowPlacement _rowPlacementParsed))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            rowPlacement = _rowPlacementParsed;
                            break;
                        case XmlKind.Attribute_knotColumnOffset:
                            if (!node.AttribIteratorValue(out short knotColumnOffset))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            this.knotColumnOffset = knotColumnOffset;
                            break;
                        case XmlKind.Attribute_countRowsNotUsed:
                            if (!node.AttribIteratorValue(out ushort countRowsNotUsed))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            this.countRowsNotUsed = countRowsNotUsed;
                            break;

                        case XmlKind.Attribute_direction:
                            if (!node.AttribIteratorValue(out string? _direction) || !Enum.TryParse(_direction, out KnitOutDirection _directionParsed))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            direction = _directionParsed;
                            break;
                        case XmlKind.Attribute_position:
                            if (!node.AttribIteratorValue(out short _position))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            position = _position;
                            break;

                        case XmlKind.Attribute_bindingOrKnot_AtColorFieldEnd_KnittingElement:
                            if (!node.AttribIteratorValue(out string? _bindingOrKnotAtColorFieldEndKnittingElement) || !Phx.Components.Data.PatternData.UnionKeKeyOrId.TryParse(_bindingOrKnotAtColorFieldEndKnittingElement, out var _bindingOrKnotAtColorFieldEndKnittingElementParsed))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            bindingOrKnotAtColorFieldEndKnittingElement = _bindingOrKnotAtColorFieldEndKnittingElementParsed;
                            break;
                        case XmlKind.Attribute_bindingOrKnot_AtColorFieldEnd_Type:
                            if (!node.AttribIteratorValue(out string? _bindingOrKnotAtColorFieldEndType) || !Enum.TryParse(_bindingOrKnotAtColorFieldEndType, out TypeBindingFieldBeginAndEnd _bindingOrKnotAtColorFieldEndTypeParsed))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            bindingOrKnotAtColorFieldEndType = _bindingOrKnotAtColorFieldEndTypeParsed;
                            break;

                        case XmlKind.Attribute_technicRowOffset:
                            if (!node.AttribIteratorValue(out short technicRowOffset))
                            { FileReportWriter.AddError(node.Name.LocalName, attribType, FileReport.ErrorType.InvalidValue); break; }
                            this.technicRowOffset = technicRowOffset;
                            break;


                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, attribType, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
                // Version 3 is the layout Save writes, so no conversion is requested.
                break;

            // An unsupported version is reported but still returns true, leaving the fields as
            // they were.
            default:
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                break;
        }
        return true;
    }



    /// <summary>
    /// Set to true by Load for version 1 and 2 nodes; this class only ever sets it to true.
    /// </summary>
    public bool IsConvertFrom1To2Required { get; set; }

    /// <summary>
    /// Rewrites old knitting element references to fixed replacement ids. An element matches a
    /// listed id either directly or, when stored as a key, through the Id of the region host the
    /// module collection returns for that key. The first match on knittingElement replaces both
    /// element slots and returns; only when none matches is the binding slot checked against its
    /// own two ids. Assignments go through the public setters, so the guard, module-usage update,
    /// undo recording and Changed event all apply.
    /// </summary>
    internal void ConvertFrom1To2()
    {
        // Requires the owner to be attached to a table; with no table, accessing PatternProject
        // throws a NullReferenceException.
        var collection = tableItemColorParameter.Table!.PatternProject.ModuleCollection;

        if (knittingElement is not null)
        {
            if (knittingElement.Value.Id == Guid.Parse("E5F04B10-5359-43A6-BD6F-882B4A9D9866") //V1: E5F04B10-5359-43A6-BD6F-882B4A9D9866 = v2 8
                || (knittingElement.Value.IsKey && collection.GetModuleRegionHost(knittingElement.Value.Key)?.Id == Guid.Parse("E5F04B10-5359-43A6-BD6F-882B4A9D9866")))
            {
                // The replacement is always stored as an id union, even when the old value was a
                // key, and the binding slot is set to the id paired with the matched element.
                KnittingElement = new UnionKeKeyOrId(Guid.Parse("B105E69E-231E-427E-98D7-CEA4A1EF5BD0")); //v2 B105E69E-231E-427E-98D7-CEA4A1EF5BD0
                BindingOrKnotAtColorFieldEndKnittingElement = new UnionKeKeyOrId(Guid.Parse("866AE572-DF16-47FE-9A95-B2AB59788987")); //v2 866AE572-DF16-47FE-9A95-B2AB59788987
                return;
            }
            if (knittingElement.Value.Id == Guid.Parse("1A247719-B6FA-4BA9-8D11-98626F2DAAE2") //V1: 1A247719-B6FA-4BA9-8D11-98626F2DAAE2 = v2 08
                || (knittingElement.Value.IsKey && collection.GetModuleRegionHost(knittingElement.Value.Key)?.Id == Guid.Parse("1A247719-B6FA-4BA9-8D11-98626F2DAAE2")))
            {
                KnittingElement = new UnionKeKeyOrId(Guid.Parse("75AE2705-3DE9-4594-889F-167991AD236D")); //v2 75AE2705-3DE9-4594-889F-167991AD236D
                // Some matches clear the binding slot to KeKey16.Empty instead of assigning an id,
                // which stores a non-null empty value rather than null.
                BindingOrKnotAtColorFieldEndKnittingElement = (UnionKeKeyOrId) KeKey16.Empty;
                return;
            }
            if (knittingElement.Value.Id == Guid.Parse("E67CD8DF-B9A0-4586-A68F-E3FCA1399EE9") //V1: E67CD8DF-B9A0-4586-A68F-E3FCA1399EE9 = v2 0080
                || (knittingElement.Value.IsKey && collection.GetModuleRegionHost(knittingElement.Value.Key)?.Id == Guid.Parse("E67CD8DF-B9A0-4586-A68F-E3FCA1399EE9")))
            {
                KnittingElement = new UnionKeKeyOrId(Guid.Parse("C5138F72-EC74-41E6-926A-51927FA02618")); //v2 C5138F72-EC74-41E6-926A-51927FA02618
                BindingOrKnotAtColorFieldEndKnittingElement = new UnionKeKeyOrId(Guid.Parse("F2E41FA0-86FD-4E48-B2AD-589B8760D7A5")); //v2 F2E41FA0-86FD-4E48-B2AD-589B8760D7A5
                return;
            }
            if (knittingElement.Value.Id == Guid.Parse("38A154A1-6F0C-43BE-86F1-5509BDE514A5") //V1: 38A154A1-6F0C-43BE-86F1-5509BDE514A5 = v2 0008
                || (knittingElement.Value.IsKey && collection.GetModuleRegionHost(knittingElement.Value.Key)?.Id == Guid.Parse("38A154A1-6F0C-43BE-86F1-5509BDE514A5")))
            {
                // Two different old ids map to the same new knitting element and differ only in
                // the binding element they assign.
                KnittingElement = new UnionKeKeyOrId(Guid.Parse("C5138F72-EC74-41E6-926A-51927FA02618")); //v2 C5138F72-EC74-41E6-926A-51927FA02618
                BindingOrKnotAtColorFieldEndKnittingElement = new UnionKeKeyOrId(Guid.Parse("C933EAC4-D094-44BE-9478-0F6DCDE45AAA")); //v2 C933EAC4-D094-44BE-9478-0F6DCDE45AAA
                return;
            }
            if (knittingElement.Value.Id == Guid.Parse("09A8FC82-62EF-4CBF-82F2-A69C0A9A5FC7") //V1: 09A8FC82-62EF-4CBF-82F2-A69C0A9A5FC7 = v2 7
                || (knittingElement.Value.IsKey && collection.GetModuleRegionHost(knittingElement.Value.Key)?.Id == Guid.Parse("09A8FC82-62EF-4CBF-82F2-A69C0A9A5FC7")))
            {
                KnittingElement = new UnionKeKeyOrId(Guid.Parse("5E3CD020-1047-49E3-A596-A9392CA540FC")); //v2 5E3CD020-1047-49E3-A596-A9392CA540FC
                BindingOrKnotAtColorFieldEndKnittingElement = new UnionKeKeyOrId(Guid.Parse("866AE572-DF16-47FE-9A95-B2AB59788987")); //v2 866AE572-DF16-47FE-9A95-B2AB59788987
                return;
            }
            if (knittingElement.Value.Id == Guid.Parse("2A300B90-AED8-4EF3-ABE1-0747140E1FFD") //V1: 2A300B90-AED8-4EF3-ABE1-0747140E1FFD = v2 05
                || (knittingElement.Value.IsKey && collection.GetModuleRegionHost(knittingElement.Value.Key)?.Id == Guid.Parse("2A300B90-AED8-4EF3-ABE1-0747140E1FFD")))
            {
                KnittingElement = new UnionKeKeyOrId(Guid.Parse("6DF3983A-9449-4910-AB2D-44090B5495D3")); //v2 6DF3983A-9449-4910-AB2D-44090B5495D3
                BindingOrKnotAtColorFieldEndKnittingElement = new UnionKeKeyOrId(Guid.Parse("896068F7-BC8E-489F-986D-B48EF7F6051D")); //v2 896068F7-BC8E-489F-986D-B48EF7F6051D
                return;
            }
            if (knittingElement.Value.Id == Guid.Parse("8967E4EC-F44C-4ED9-B47C-F6A7802362FE") //V1: 8967E4EC-F44C-4ED9-B47C-F6A7802362FE = v2 06
                || (knittingElement.Value.IsKey && collection.GetModuleRegionHost(knittingElement.Value.Key)?.Id == Guid.Parse("8967E4EC-F44C-4ED9-B47C-F6A7802362FE")))
            {
                KnittingElement = new UnionKeKeyOrId(Guid.Parse("AB2DECE0-846D-4BF8-ABD1-FD0D295921BE")); //v2 AB2DECE0-846D-4BF8-ABD1-FD0D295921BE
                BindingOrKnotAtColorFieldEndKnittingElement = new UnionKeKeyOrId(Guid.Parse("866AE572-DF16-47FE-9A95-B2AB59788987")); //v2 866AE572-DF16-47FE-9A95-B2AB59788987
                return;
            }
            if (knittingElement.Value.Id == Guid.Parse("13DF1783-4CC9-4E98-9B58-6EF8CE96E167") //V1: 13DF1783-4CC9-4E98-9B58-6EF8CE96E167 = v2 0
                || (knittingElement.Value.IsKey && collection.GetModuleRegionHost(knittingElement.Value.Key)?.Id == Guid.Parse("13DF1783-4CC9-4E98-9B58-6EF8CE96E167")))
            {
                KnittingElement = new UnionKeKeyOrId(Guid.Parse("112B0F1D-AC5B-43DD-9C21-B151E3096139")); //v2 112B0F1D-AC5B-43DD-9C21-B151E3096139
                BindingOrKnotAtColorFieldEndKnittingElement = (UnionKeKeyOrId)KeKey16.Empty;
                return;
            }
        }
        // The binding slot is converted only when no knitting element match returned above, which
        // includes the case where knittingElement is null.
        if (bindingOrKnotAtColorFieldEndKnittingElement is not null)
        {
            if (bindingOrKnotAtColorFieldEndKnittingElement.Value.Id == Guid.Parse("3807445F-4CEB-4784-B291-DDB01C317949") //V1: 3807445F-4CEB-4784-B291-DDB01C317949 = v2 A
                || (bindingOrKnotAtColorFieldEndKnittingElement.Value.IsKey && collection.GetModuleRegionHost(bindingOrKnotAtColorFieldEndKnittingElement.Value.Key)?.Id == Guid.Parse("3807445F-4CEB-4784-B291-DDB01C317949")))
            {
                BindingOrKnotAtColorFieldEndKnittingElement = new UnionKeKeyOrId(Guid.Parse("5C41473B-B13D-4FFD-B72A-15F9416E2753")); //v2 5C41473B-B13D-4FFD-B72A-15F9416E2753
                return;
            }
            if (bindingOrKnotAtColorFieldEndKnittingElement.Value.Id == Guid.Parse("6BFE0ACC-9096-4001-84FC-833DC3A46F32") //V1: 6BFE0ACC-9096-4001-84FC-833DC3A46F32 = v2 b
                || (bindingOrKnotAtColorFieldEndKnittingElement.Value.IsKey && collection.GetModuleRegionHost(bindingOrKnotAtColorFieldEndKnittingElement.Value.Key)?.Id == Guid.Parse("6BFE0ACC-9096-4001-84FC-833DC3A46F32")))
            {
                BindingOrKnotAtColorFieldEndKnittingElement = new UnionKeKeyOrId(Guid.Parse("C933EAC4-D094-44BE-9478-0F6DCDE45AAA")); //v2 C933EAC4-D094-44BE-9478-0F6DCDE45AAA
                return;
            }
        }
    }
}
