/*
 * Stores eleven optional knit-in settings for one owning TableItemRefColorParameter, where a null
 * field means the setting is not set on this object. Each property setter records an undo/redo
 * task, marks the owner modified, flags the project's pattern programs out of date and then raises
 * Changed; Process replays recorded tasks back through the same setters. The Get- methods resolve
 * an effective value by falling back from this object to the owner's main item and then to the
 * table's default entry. Save and Load map the fields to named attributes under a version number,
 * and ConvertFrom1To2 rewrites module references after an older file has been loaded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables
{
    internal class KnitInParameterRef : IKnitInParameterRef, IDataContractRef, IDataContract
    {
        /// <summary>
        /// Owner of these settings. Every setter calls its SetModified, and the Get- methods, the
        /// transaction check and the change notification read its IsSubItem, MainItem, Table and
        /// IsBare. It is marked NotNull, so the constructor's argument is expected to be non-null.
        /// </summary>
        [NotNull]
        private readonly TableItemRefColorParameter tableItemColorParameter;
        /// <summary>
        /// Each setting is nullable, and null means this object does not set it. The matching Get-
        /// method then falls back to the main item or the table default, and Save writes no
        /// attribute for it. Load assigns these fields directly and bypasses the setters.
        /// </summary>
        private FirstKnittingDirection? firstKnittingDirection;
        private UnionKeKeyOrId? knittingElement;
        private byte? repetitionWidth;
        private byte? moveRowOffset;
        private short? visualRowOffset;
        private short? technicRowOffset;
        private KnittingRowPlacement? rowPlacement;
        private UnionKeKeyOrId? bindingOrKnotAtColorFieldBeginKnittingElement;
        private TypeBindingFieldBeginAndEnd? bindingOrKnotAtColorFieldBeginType;
        private short? knotColumnOffset;
        private ushort? countMinColumns;
        /// <summary>
        /// Single holder of the Changed subscribers; FireChangedEvent raises through it with this
        /// object as sender.
        /// </summary>
        [NotNull]
        private readonly WeakEvent changedEvent = new WeakEvent();

        /// <summary>
        /// Creates an object with every setting null, so IsEmpty is true until a setter or Load
        /// assigns a value.
        /// </summary>
        public KnitInParameterRef(TableItemRefColorParameter tableItemColorParameter)
        {
            this.tableItemColorParameter = tableItemColorParameter;
        }

        /// <summary>
        /// Copies the raw stored values, not the resolved Get- values, and assigns them through the
        /// target's properties. A null here therefore clears the target's setting, and whatever
        /// change handling the target's setters perform runs for each property. Only the eleven
        /// settings are copied; IsLoadedOlderVersionThanFileSchema15 and IsConvertFrom1To2Required
        /// are not touched on the target.
        /// </summary>
        public void CopyTo(IKnitInParameterRef target)
        {
            target.FirstKnittingDirection = firstKnittingDirection;
            target.KnittingElement = knittingElement;
            target.RepetitionWidth = repetitionWidth;
            target.MoveRowOffset = moveRowOffset;
            target.VisualRowOffset = visualRowOffset;
            target.TechnicRowOffset = technicRowOffset;
            target.RowPlacement = rowPlacement;
            target.BindingOrKnotAtColorFieldBeginKnittingElement = bindingOrKnotAtColorFieldBeginKnittingElement;
            target.BindingOrKnotAtColorFieldBeginType = bindingOrKnotAtColorFieldBeginType;
            target.KnotColumnOffset = knotColumnOffset;
            target.CountMinColumns = countMinColumns;
        }

        /// <summary>
        /// Subscribers receive the KnitInParameterRefProperties member that changed; add and remove
        /// forward to changedEvent. The event is raised after the field already holds the new
        /// value.
        /// </summary>
        public event EventHandler<EventArgs<KnitInParameterRefProperties>> Changed
        {
            add { changedEvent.Add(value); }
            remove { changedEvent.Remove(value); }
        }


        /// <summary>
        /// True only when all eleven settings are null. For a version 5 schema and a target node
        /// that starts without attributes, this is exactly the case in which Save returns null,
        /// because each attribute is written only for a field that has a value.
        /// </summary>
        internal bool IsEmpty
        {
            get
            {
                return !firstKnittingDirection.HasValue
                       && !knittingElement.HasValue
                       && !repetitionWidth.HasValue
                       && !moveRowOffset.HasValue
                       && !visualRowOffset.HasValue
                       && !technicRowOffset.HasValue
                       && !rowPlacement.HasValue
                       && !bindingOrKnotAtColorFieldBeginKnittingElement.HasValue
                       && !bindingOrKnotAtColorFieldBeginType.HasValue
                       && !knotColumnOffset.HasValue
                       && !countMinColumns.HasValue;
            }
        }


        #region Properties

        /// <summary>
        /// Every setter in this region follows the same order: compare, record the undo task with
        /// the old and new value, assign, call the owner's SetModified, then fire Changed.
        /// Assigning an equal value, including null to null, does nothing, so no undo entry and no
        /// event is produced.
        /// </summary>
        public FirstKnittingDirection? FirstKnittingDirection
        {
            get { return firstKnittingDirection; }
            set
            {
                // Nullable comparison treats null as a value of its own, so storing a value where
                // null was stored counts as a change, and so does clearing a value back to null.
                if (firstKnittingDirection != value)
                {
                    // The task must be recorded before the assignment, because only then does the
                    // field still hold the old value that Undo will restore.
                    AddTransactionTask(firstKnittingDirection, value, KnitInParameterRefProperties.FirstKnittingDirection);
                    firstKnittingDirection = value;
                    // The owner's modified state is raised, not a flag on this object, so saving
                    // logic that checks the owner sees edits to these settings.
                    tableItemColorParameter.SetModified();
                    // Fired after SetModified so handlers see the stored new value; it also marks
                    // every single pattern's technic state and knit program out of date.
                    FireChangedEvent(KnitInParameterRefProperties.FirstKnittingDirection);
                }
            }
        }


        /// <summary>
        /// Resolves the effective direction in three steps: this object's own value; if the owner
        /// is a sub item, the main item's stored value; otherwise the table default's stored value,
        /// or the enum's default when the table is null or that default value is null. Only one
        /// level of main item is consulted, because the main item's property is read, not its Get-
        /// method.
        /// </summary>
        public FirstKnittingDirection GetFirstKnittingDirection()
        {
            if (firstKnittingDirection.HasValue) return firstKnittingDirection.Value;
            // A sub item whose MainItem is null skips straight to the table default.
            if (tableItemColorParameter.IsSubItem)
            {
                TableItemRefColorParameter mainItem = tableItemColorParameter.MainItem;
                if (mainItem != null && mainItem.KnitIn.FirstKnittingDirection.HasValue) return mainItem.KnitIn.FirstKnittingDirection.Value;
            }
            return tableItemColorParameter.Table?.Default.KnitIn.FirstKnittingDirection ?? default(FirstKnittingDirection);
        }


        /// <summary>
        /// Changes the referenced knitting element, which can be held either as an Id or as a key.
        /// Besides the common setter steps it tells the owner which module reference is dropped and
        /// which is added, and it detects an Id-to-key rewrite of the same module so that such a
        /// rewrite does not mark the patterns out of date.
        /// </summary>
        public UnionKeKeyOrId? KnittingElement
        {
            get { return knittingElement; }
            set
            {
                // An identical value, or null to null, leaves the setter before any work.
                if (knittingElement != value)
                {
                    // KeyOrId convert is not an real change
                    if (knittingElement != null && value != null && !tableItemColorParameter.Table.PatternProject.ModuleCollection.IsOtherKnittingElement(knittingElement.Value, value.Value))
                    {
                        // Reached when both values are set and the module collection reports them
                        // as the same element: nothing is stored, recorded or fired, so the old
                        // representation is kept. The test dereferences Table, so a non-null Table
                        // is needed whenever both the old and the new value are non-null.
                        return;
                    }

                    // Recorded before the usage update and the assignment so that Undo gets back
                    // the old reference, including null.
                    AddTransactionTask(knittingElement, value, KnitInParameterRefProperties.KnittingElement);
                    // Passes the old and the new reference to the owner, with a null side passed
                    // as KeKey16.Empty, so that the owner's module usage sees the swap in one
                    // call.
                    tableItemColorParameter.UpdateModuleUsed(knittingElement ?? KeKey16.Empty, value ?? KeKey16.Empty, tableItemColorParameter);
                    bool isOnlyIdToKey = false;
                    // isOnlyIdToKey is true only when the old value is an Id, the new one is a
                    // key, and the module region host found for that key has that same Id.
                    // Example: old Id G and new key K whose host Id is G gives true; a host with
                    // another Id, or no host at all, gives false.
                    if (knittingElement != null && knittingElement.Value.IsId && value != null && value.Value.IsKey)
                    {
                        ModuleRegionHost hr = tableItemColorParameter.Table.PatternProject.ModuleCollection.GetModuleRegionHost(value.Value.Key);
                        if (hr != null && hr.Id == knittingElement.Value.Id)
                        {
                            isOnlyIdToKey = true;
                        }
                    }

                    // Assigned only after the usage update, which needs the old value read from
                    // the field.
                    knittingElement = value;
                    tableItemColorParameter.SetModified();
                    // With isOnlyIdToKey true, FireChangedEvent skips marking patterns out of date
                    // but still raises Changed.
                    FireChangedEvent(KnitInParameterRefProperties.KnittingElement, isOnlyIdToKey);
                }
            }
        }


        /// <summary>
        /// Same fallback chain as GetFirstKnittingDirection, ending in KeKey16.Empty, converted to
        /// UnionKeKeyOrId, when neither this object, the main item nor the table default holds an
        /// element.
        /// </summary>
        public UnionKeKeyOrId GetKnittingElement()
        {
            if (knittingElement != null) return knittingElement.Value;
            if (tableItemColorParameter.IsSubItem)
            {
                TableItemRefColorParameter mainItem = tableItemColorParameter.MainItem;
                if (mainItem != null && mainItem.KnitIn.KnittingElement != null) return mainItem.KnitIn.KnittingElement.Value;
            }
            return tableItemColorParameter.Table?.Default.KnitIn.KnittingElement ?? KeKey16.Empty;
        }


        /// <summary>
        /// Stored as byte, so values range from 0 to 255. ConvertFrom1To2 reads this field to pick
        /// a binding element when it remaps one particular knitting element.
        /// </summary>
        public byte? RepetitionWidth
        {
            get { return repetitionWidth; }
            set
            {
                if (repetitionWidth != value)
                {
                    AddTransactionTask(repetitionWidth, value, KnitInParameterRefProperties.RepetitionWidth);
                    repetitionWidth = value;
                    tableItemColorParameter.SetModified();
                    FireChangedEvent(KnitInParameterRefProperties.RepetitionWidth);
                }
            }
        }


        /// <summary>
        /// Example: own value null and the owner is a sub item whose main item stores 3, result 3;
        /// if the main item also stores null and the table default stores 2, result 2; with no
        /// Table, or a null default value, result 0. A stored 0 on this object is returned as 0,
        /// since only null triggers the fallback.
        /// </summary>
        public byte GetRepetitionWidth()
        {
            if (repetitionWidth != null) return repetitionWidth.Value;
            if (tableItemColorParameter.IsSubItem)
            {
                TableItemRefColorParameter mainItem = tableItemColorParameter.MainItem;
                if (mainItem != null && mainItem.KnitIn.RepetitionWidth != null) return mainItem.KnitIn.RepetitionWidth.Value;
            }
            return tableItemColorParameter.Table?.Default.KnitIn.RepetitionWidth ?? 0;
        }


        /// <summary>
        /// Same setter steps as the other properties; stored as byte, so 0 to 255.
        /// </summary>
        public byte? MoveRowOffset
        {
            get { return moveRowOffset; }
            set
            {
                if (moveRowOffset != value)
                {
                    AddTransactionTask(moveRowOffset, value, KnitInParameterRefProperties.MoveRowOffset);
                    moveRowOffset = value;
                    tableItemColorParameter.SetModified();
                    FireChangedEvent(KnitInParameterRefProperties.MoveRowOffset);
                }
            }
        }


        /// <summary>
        /// Falls back like GetRepetitionWidth and ends in 0.
        /// </summary>
        public byte GetMoveRowOffset()
        {
            if (moveRowOffset != null) return moveRowOffset.Value;
            if (tableItemColorParameter.IsSubItem)
            {
                TableItemRefColorParameter mainItem = tableItemColorParameter.MainItem;
                if (mainItem != null && mainItem.KnitIn.MoveRowOffset != null) return mainItem.KnitIn.MoveRowOffset.Value;
            }
            return tableItemColorParameter.Table?.Default.KnitIn.MoveRowOffset ?? 0;
        }


        /// <summary>
        /// Stored as short, so negative offsets are possible. Whether the stored value is used at
        /// all depends on RowPlacement, as GetVisualRowOffset shows.
        /// </summary>
        public short? VisualRowOffset
        {
            get { return visualRowOffset; }
            set
            {
                if (visualRowOffset != value)
                {
                    AddTransactionTask(visualRowOffset, value, KnitInParameterRefProperties.VisualRowOffset);
                    visualRowOffset = value;
                    tableItemColorParameter.SetModified();
                    FireChangedEvent(KnitInParameterRefProperties.VisualRowOffset);
                }
            }
        }


        /// <summary>
        /// Unlike the other Get- methods, this one consults stored offsets only under PatternRow
        /// placement, and it tests this object's own rowPlacement field, not GetRowPlacement. If
        /// that field is null or holds any other placement, the result comes straight from the
        /// table default, even when this object or the main item stores an offset.
        /// </summary>
        public short GetVisualRowOffset()
        {
            if (rowPlacement == KnittingRowPlacement.PatternRow)
            {
                if (visualRowOffset != null) return visualRowOffset.Value;
                if (tableItemColorParameter.IsSubItem)
                {
                    TableItemRefColorParameter mainItem = tableItemColorParameter.MainItem;
                    // The main item's offset is used only when the main item itself explicitly
                    // stores PatternRow. Example: own placement PatternRow, own offset null, main
                    // item PatternRow with offset -2, result -2; if the main item's placement is
                    // null, the result is the table default.
                    if (mainItem != null && mainItem.KnitIn.rowPlacement == KnittingRowPlacement.PatternRow && mainItem.KnitIn.visualRowOffset != null) return mainItem.KnitIn.visualRowOffset.Value;
                }
            }
            // The table default's offset is read without checking the default's placement; a null
            // Table or a null value gives 0.
            return tableItemColorParameter.Table?.Default.KnitIn.VisualRowOffset ?? 0;
        }


        /// <summary>
        /// Stored as short. Load reads it only from version 4 and 5 nodes, under attribute u0; the
        /// earlier layouts report u0 as ignored.
        /// </summary>
        public short? TechnicRowOffset
        {
            get { return technicRowOffset; }
            set
            {
                if (technicRowOffset != value)
                {
                    AddTransactionTask(technicRowOffset, value, KnitInParameterRefProperties.TechnicRowOffset);
                    technicRowOffset = value;
                    tableItemColorParameter.SetModified();
                    FireChangedEvent(KnitInParameterRefProperties.TechnicRowOffset);
                }
            }
        }


        /// <summary>
        /// Same placement-gated resolution as GetVisualRowOffset, applied to the technic offset.
        /// </summary>
        public short GetTechnicRowOffset()
        {
            if (rowPlacement == KnittingRowPlacement.PatternRow)
            {
                if (technicRowOffset != null) return technicRowOffset.Value;
                if (tableItemColorParameter.IsSubItem)
                {
                    TableItemRefColorParameter mainItem = tableItemColorParameter.MainItem;
                    if (mainItem != null && mainItem.KnitIn.rowPlacement == KnittingRowPlacement.PatternRow && mainItem.KnitIn.technicRowOffset != null) return mainItem.KnitIn.technicRowOffset.Value;
                }
            }
            return tableItemColorParameter.Table?.Default.KnitIn.TechnicRowOffset ?? 0;
        }


        /// <summary>
        /// Changing the placement also changes what GetVisualRowOffset and GetTechnicRowOffset
        /// return, but only the RowPlacement Changed event is raised, none for the offsets.
        /// </summary>
        public KnittingRowPlacement? RowPlacement
        {
            get { return rowPlacement; }
            set
            {
                if (rowPlacement != value)
                {
                    AddTransactionTask(rowPlacement, value, KnitInParameterRefProperties.RowPlacement);
                    rowPlacement = value;
                    tableItemColorParameter.SetModified();
                    FireChangedEvent(KnitInParameterRefProperties.RowPlacement);
                }
            }
        }


        /// <summary>
        /// Plain fallback chain: own value, then the main item's stored value for a sub item, then
        /// the table default, then the enum's default.
        /// </summary>
        public KnittingRowPlacement GetRowPlacement()
        {
            if (rowPlacement != null) return rowPlacement.Value;
            if (tableItemColorParameter.IsSubItem)
            {
                TableItemRefColorParameter mainItem = tableItemColorParameter.MainItem;
                if (mainItem != null && mainItem.KnitIn.RowPlacement != null) return mainItem.KnitIn.RowPlacement.Value;
            }
            return tableItemColorParameter.Table?.Default.KnitIn.RowPlacement ?? default(KnittingRowPlacement);
        }


        /// <summary>
        /// Same handling as KnittingElement: a rewrite the module collection treats as the same
        /// element is ignored, module usage is updated for the old and the new reference, and an
        /// Id-to-key rewrite of the same module does not mark patterns out of date.
        /// </summary>
        public UnionKeKeyOrId? BindingOrKnotAtColorFieldBeginKnittingElement
        {
            get { return bindingOrKnotAtColorFieldBeginKnittingElement; }
            set
            {
                if (bindingOrKnotAtColorFieldBeginKnittingElement != value)
                {
                    // KeyOrId convert is not an real change
                    if (bindingOrKnotAtColorFieldBeginKnittingElement != null && value != null && !tableItemColorParameter.Table.PatternProject.ModuleCollection.IsOtherKnittingElement(bindingOrKnotAtColorFieldBeginKnittingElement.Value, value.Value))
                    {
                        // Returns without any record, usage update or event when the module
                        // collection says both references are the same element; Table must be
                        // non-null at this point.
                        return;
                    }

                    AddTransactionTask(bindingOrKnotAtColorFieldBeginKnittingElement, value, KnitInParameterRefProperties.BindingOrKnotAtColorFieldBeginKnittingElement);
                    // The owner is told about this reference change with the same call used for
                    // KnittingElement, with a null side passed as KeKey16.Empty.
                    tableItemColorParameter.UpdateModuleUsed(bindingOrKnotAtColorFieldBeginKnittingElement ?? KeKey16.Empty, value ?? KeKey16.Empty, tableItemColorParameter);
                    bool isOnlyIdToKey = false;
                    // Same Id-to-key test as in KnittingElement, applied to this field.
                    if (bindingOrKnotAtColorFieldBeginKnittingElement != null && bindingOrKnotAtColorFieldBeginKnittingElement.Value.IsId && value != null && value.Value.IsKey)
                    {
                        ModuleRegionHost hr = tableItemColorParameter.Table.PatternProject.ModuleCollection.GetModuleRegionHost(value.Value.Key);
                        if (hr != null && hr.Id == bindingOrKnotAtColorFieldBeginKnittingElement.Value.Id)
                        {
                            isOnlyIdToKey = true;
                        }
                    }

                    bindingOrKnotAtColorFieldBeginKnittingElement = value;
                    tableItemColorParameter.SetModified();
                    // Passing isOnlyIdToKey keeps a pure Id-to-key rewrite from marking knit
                    // programs out of date.
                    FireChangedEvent(KnitInParameterRefProperties.BindingOrKnotAtColorFieldBeginKnittingElement, isOnlyIdToKey);
                }
            }
        }


        /// <summary>
        /// Falls back as GetKnittingElement does and ends in KeKey16.Empty.
        /// </summary>
        public UnionKeKeyOrId GetBindingOrKnotAtColorFieldBeginKnittingElement()
        {
            if (bindingOrKnotAtColorFieldBeginKnittingElement != null) return bindingOrKnotAtColorFieldBeginKnittingElement.Value;
            if (tableItemColorParameter.IsSubItem)
            {
                TableItemRefColorParameter mainItem = tableItemColorParameter.MainItem;
                if (mainItem != null && mainItem.KnitIn.BindingOrKnotAtColorFieldBeginKnittingElement != null) return mainItem.KnitIn.BindingOrKnotAtColorFieldBeginKnittingElement.Value;
            }
            return tableItemColorParameter.Table?.Default.KnitIn.BindingOrKnotAtColorFieldBeginKnittingElement ?? KeKey16.Empty;
        }


        /// <summary>
        /// Plain setter without module bookkeeping; Load parses this enum with Enum.TryParse.
        /// </summary>
        public TypeBindingFieldBeginAndEnd? BindingOrKnotAtColorFieldBeginType
        {
            get { return bindingOrKnotAtColorFieldBeginType; }
            set
            {
                if (bindingOrKnotAtColorFieldBeginType != value)
                {
                    AddTransactionTask(bindingOrKnotAtColorFieldBeginType, value, KnitInParameterRefProperties.BindingOrKnotAtColorFieldBeginType);
                    bindingOrKnotAtColorFieldBeginType = value;
                    tableItemColorParameter.SetModified();
                    FireChangedEvent(KnitInParameterRefProperties.BindingOrKnotAtColorFieldBeginType);
                }
            }
        }


        /// <summary>
        /// Own value, then the main item's stored value for a sub item, then the table default,
        /// else the enum's default.
        /// </summary>
        public TypeBindingFieldBeginAndEnd GetBindingOrKnotAtColorFieldBeginType()
        {
            if (bindingOrKnotAtColorFieldBeginType != null) return bindingOrKnotAtColorFieldBeginType.Value;
            if (tableItemColorParameter.IsSubItem)
            {
                TableItemRefColorParameter mainItem = tableItemColorParameter.MainItem;
                if (mainItem != null && mainItem.KnitIn.BindingOrKnotAtColorFieldBeginType != null) return mainItem.KnitIn.BindingOrKnotAtColorFieldBeginType.Value;
            }
            return tableItemColorParameter.Table?.Default.KnitIn.BindingOrKnotAtColorFieldBeginType ?? default(TypeBindingFieldBeginAndEnd);
        }


        /// <summary>
        /// Stored as short, so it may be negative.
        /// </summary>
        public short? KnotColumnOffset
        {
            get { return knotColumnOffset; }
            set
            {
                if (knotColumnOffset != value)
                {
                    AddTransactionTask(knotColumnOffset, value, KnitInParameterRefProperties.KnotColumnOffset);
                    knotColumnOffset = value;
                    tableItemColorParameter.SetModified();
                    FireChangedEvent(KnitInParameterRefProperties.KnotColumnOffset);
                }
            }
        }


        /// <summary>
        /// Falls back like the other numeric getters and ends in 0; unlike the row offsets it is
        /// not gated by RowPlacement.
        /// </summary>
        public short GetKnotColumnOffset()
        {
            if (knotColumnOffset != null) return knotColumnOffset.Value;
            if (tableItemColorParameter.IsSubItem)
            {
                TableItemRefColorParameter mainItem = tableItemColorParameter.MainItem;
                if (mainItem != null && mainItem.KnitIn.KnotColumnOffset != null) return mainItem.KnitIn.KnotColumnOffset.Value;
            }
            return tableItemColorParameter.Table?.Default.KnitIn.KnotColumnOffset ?? 0;
        }


        /// <summary>
        /// Stored as ushort, so 0 to 65535.
        /// </summary>
        public ushort? CountMinColumns
        {
            get { return countMinColumns; }
            set
            {
                if (countMinColumns != value)
                {
                    AddTransactionTask(countMinColumns, value, KnitInParameterRefProperties.CountMinColumns);
                    countMinColumns = value;
                    tableItemColorParameter.SetModified();
                    FireChangedEvent(KnitInParameterRefProperties.CountMinColumns);
                }
            }
        }


        /// <summary>
        /// Ends in 0 when neither this object, the main item nor the table default stores a value.
        /// </summary>
        public ushort GetCountMinColumns()
        {
            if (countMinColumns != null) return countMinColumns.Value;
            if (tableItemColorParameter.IsSubItem)
            {
                TableItemRefColorParameter mainItem = tableItemColorParameter.MainItem;
                if (mainItem != null && mainItem.KnitIn.CountMinColumns != null) return mainItem.KnitIn.CountMinColumns.Value;
            }
            return tableItemColorParameter.Table?.Default.KnitIn.CountMinColumns ?? 0;
        }

        /// <summary>
        /// Set to true at the start of every Load and back to false only when the node's version is
        /// 5. A newly constructed object reports false because Load has not run, and only Load
        /// changes it.
        /// </summary>
        public bool IsLoadedOlderVersionThanFileSchema15 { get; private set; }


        #endregion


        #region Event

        /// <summary>
        /// Before raising Changed, flags every single pattern in every order of the project's
        /// pattern collection as out of date: its TechnicState when present and its KnitProgram.
        /// The flagging is skipped when the owner has no Table, the project has no pattern
        /// collection, or the change is only an Id-to-key rewrite; Changed is raised in every case.
        /// </summary>
        private void FireChangedEvent(KnitInParameterRefProperties property, bool isOnlyIdToKey = false)
        {
            // Table is tested with the null-conditional operator, while PatternProject is read
            // without a test, so a non-null Table must come with a project here.
            if (tableItemColorParameter.Table?.PatternProject.PatternCollection != null && !isOnlyIdToKey)
            {
                foreach (OrderData ord in tableItemColorParameter.Table.PatternProject.PatternCollection.Orders)
                {
                    foreach (SinglePatternData spd in ord.SinglePatterns)
                    {
                        // A single pattern without a TechnicState only gets its knit program
                        // flagged.
                        if (spd.TechnicState != null)
                        {
                            spd.TechnicState.IsOutOfDate = true;
                        }
                        spd.KnitProgram.IsKnitProgramOutOfDate = true;
                    }
                }
            }
            // Raised with the changed property so that subscribers can react to one setting; the
            // sender is this object.
            changedEvent.FireEvent(this, new EventArgs<KnitInParameterRefProperties>(property));
        }


        /// <summary>
        /// Records an undo/redo task for one property unless the owner is bare. The generic T is
        /// inferred from the field type, for example byte? for RepetitionWidth, and Process casts
        /// back to IDataTaskRef of that same type, so both places must stay in step. Nothing
        /// happens when no transaction manager instance exists.
        /// </summary>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // A bare owner records nothing, although the setter still assigns, marks the owner
            // modified and fires Changed.
            if (!tableItemColorParameter.IsBare)
                TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }


        #endregion


        #region IDataTaskObject

        /// <summary>
        /// Applies a recorded task: Undo assigns the task's OldValue, and any other process type
        /// assigns NewValue. The assignment goes through the public setters, so the modified flag,
        /// module usage, out-of-date marking and Changed all run again exactly as they do for a
        /// user edit.
        /// </summary>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Tasks whose Property is not a KnitInParameterRefProperties value are ignored.
            if (dataTaskRef.Property is KnitInParameterRefProperties property)
            {
                switch (property)
                {
                    // Each cast must name the same nullable type that AddTransactionTask was
                    // called with for this property; otherwise the cast throws
                    // InvalidCastException.
                    case KnitInParameterRefProperties.FirstKnittingDirection:
                        // FirstKnittingDirection? FirstKnittingDirection
                        FirstKnittingDirection = processType == ProcessType.Undo ? ((IDataTaskRef<FirstKnittingDirection?>)dataTaskRef).OldValue : ((IDataTaskRef<FirstKnittingDirection?>)dataTaskRef).NewValue;
                        break;

                    // Replaying KnittingElement also runs its same-element check, so a value that
                    // the module collection treats as equal to the current one is not reapplied.
                    case KnitInParameterRefProperties.KnittingElement:
                        // UnionKeKeyOrId? KnittingElement
                        KnittingElement = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).NewValue;
                        break;

                    case KnitInParameterRefProperties.CountMinColumns:
                        // ushort? CountMinColumns
                        CountMinColumns = processType == ProcessType.Undo ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
                        break;

                    case KnitInParameterRefProperties.MoveRowOffset:
                        // byte? MoveRowOffset
                        MoveRowOffset = processType == ProcessType.Undo ? ((IDataTaskRef<byte?>)dataTaskRef).OldValue : ((IDataTaskRef<byte?>)dataTaskRef).NewValue;
                        break;

                    case KnitInParameterRefProperties.RepetitionWidth:
                        // byte? RepetitionWidth
                        RepetitionWidth = processType == ProcessType.Undo ? ((IDataTaskRef<byte?>)dataTaskRef).OldValue : ((IDataTaskRef<byte?>)dataTaskRef).NewValue;
                        break;

                    case KnitInParameterRefProperties.KnotColumnOffset:
                        // short? KnotColumnOffset
                        KnotColumnOffset = processType == ProcessType.Undo ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue;
                        break;

                    case KnitInParameterRefProperties.VisualRowOffset:
                        // short? VisualRowOffset
                        VisualRowOffset = processType == ProcessType.Undo ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue;
                        break;

                    case KnitInParameterRefProperties.TechnicRowOffset:
                        // short? TechnicRowOffset
                        TechnicRowOffset = processType == ProcessType.Undo ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue;
                        break;

                    case KnitInParameterRefProperties.RowPlacement:
                        // KnittingRowPlacement? RowPlacement
                        RowPlacement = processType == ProcessType.Undo ? ((IDataTaskRef<KnittingRowPlacement?>)dataTaskRef).OldValue : ((IDataTaskRef<KnittingRowPlacement?>)dataTaskRef).NewValue;
                        break;

                    case KnitInParameterRefProperties.BindingOrKnotAtColorFieldBeginKnittingElement:
                        // UnionKeKeyOrId? BindingOrKnotAtColorFieldBeginKnittingElement
                        BindingOrKnotAtColorFieldBeginKnittingElement = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).NewValue;
                        break;

                    case KnitInParameterRefProperties.BindingOrKnotAtColorFieldBeginType:
                        // TypeBindingFieldBeginAndEnd? BindingOrKnotAtColorFieldBeginType
                        BindingOrKnotAtColorFieldBeginType = processType == ProcessType.Undo ? ((IDataTaskRef<TypeBindingFieldBeginAndEnd?>)dataTaskRef).OldValue : ((IDataTaskRef<TypeBindingFieldBeginAndEnd?>)dataTaskRef).NewValue;
                        break;

                    // Reached only for an enum value without a case here; the eleven cases cover
                    // every property that a setter records.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        #endregion

        #region IDataContractRef

        /// <summary>
        /// Writes each set field as one attribute on targetNode and returns the node, or null when
        /// nothing was written. Only saving version 5 is supported; a schema value of -1 means this
        /// data set is not saved and returns null before the node is touched.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema indexer gives the version to write for this data set.
            int savingVersion = schema[StorageDataIdentifier.dataset249];
            if (savingVersion == -1) return null;


            switch (savingVersion)
            {
                // Attribute names used: t0 direction, t1 knitting element, t2 repetition width, t3
                // move row offset, t4 visual row offset, t5 row placement, t6 binding element, t7
                // binding type, t8 knot column offset, t9 minimum column count, u0 technic row
                // offset. Load reads the same names.
                case 5:
                    {
                        // Each attribute is written only when its field has a value, so a saved
                        // node never carries a null setting, and on load an absent attribute
                        // leaves that field as it was.
                        if (firstKnittingDirection.HasValue) targetNode.SetAttributeValue(nameof(XmlKind.t0), firstKnittingDirection);
                        if (knittingElement.HasValue) targetNode.SetAttributeValue(nameof(XmlKind.t1), knittingElement);
                        if (repetitionWidth.HasValue) targetNode.SetAttributeValue(nameof(XmlKind.t2), repetitionWidth);
                        if (moveRowOffset.HasValue) targetNode.SetAttributeValue(nameof(XmlKind.t3), moveRowOffset);
                        if (visualRowOffset.HasValue) targetNode.SetAttributeValue(nameof(XmlKind.t4), visualRowOffset);
                        if (rowPlacement.HasValue) targetNode.SetAttributeValue(nameof(XmlKind.t5), rowPlacement);
                        if (bindingOrKnotAtColorFieldBeginKnittingElement.HasValue) targetNode.SetAttributeValue(nameof(XmlKind.t6), bindingOrKnotAtColorFieldBeginKnittingElement);
                        if (bindingOrKnotAtColorFieldBeginType.HasValue) targetNode.SetAttributeValue(nameof(XmlKind.t7), bindingOrKnotAtColorFieldBeginType);
                        if (knotColumnOffset.HasValue) targetNode.SetAttributeValue(nameof(XmlKind.t8), knotColumnOffset);
                        if (countMinColumns.HasValue) targetNode.SetAttributeValue(nameof(XmlKind.t9), countMinColumns);
                        // technicRowOffset is written last under u0; only Load's version 4 and 5
                        // branch reads it back.
                        if (technicRowOffset.HasValue) targetNode.SetAttributeValue(nameof(XmlKind.u0), technicRowOffset);

                        // The version attribute v is added only after at least one other attribute
                        // exists, so a node with no settings stays empty.
                        if (targetNode.HasAttributes) targetNode.SetAttributeValue(nameof(XmlKind.v), savingVersion);
                        break;
                    }
                default:
                    // Any other schema version throws VersionNotFoundException naming this type
                    // and the version.
                    throw new VersionNotFoundException(GetType().FullName + ": " + savingVersion);
            }


            // Null tells the caller that nothing was saved for this object.
            return targetNode.HasAttributes ? targetNode : null;
        }


        /// <summary>
        /// Reads settings from the node's attributes according to its version and returns false
        /// only when VersionAttribute gives -1. Fields are assigned directly, so no undo task,
        /// modified flag, usage update or Changed event happens, and a field whose attribute is
        /// absent keeps its current value.
        /// </summary>
        public bool Load(YElement node)
        {
            IsLoadedOlderVersionThanFileSchema15 = true;
            int fileVersion = node.VersionAttribute();
            switch (fileVersion)
            {
                // Version -1 reports the node as wrong and returns false before any field is
                // touched; IsLoadedOlderVersionThanFileSchema15 is already true at this point.
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;

                // Versions 1 to 3 share one attribute layout, t0 to t9 without u0; a u0 attribute
                // there falls to the default branch and is only warned about, so technicRowOffset
                // stays unchanged.
                case 1:
                    {
                        // The loop walks the node's attributes in the order the iterator yields
                        // them; each kind is handled on its own, so attribute order does not
                        // affect the result.
                        for (XmlKind kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.NONE; kind = node.AttribIteratorXmlKindNext())
                        {
                            switch (kind)
                            {
                                // The version attribute itself was already read before the loop
                                // and is skipped here.
                                case XmlKind.v:
                                    break;

                                case XmlKind.t0:
                                    {
                                        // An attribute that cannot be read or parsed is reported
                                        // as a non-fatal invalid value error, the field keeps its
                                        // previous value, and loading continues with the next
                                        // attribute.
                                        if (node.AttribIteratorValue(out string value) && Enum.TryParse(value, out FirstKnittingDirection valueConverted)) firstKnittingDirection = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t1:
                                    {
                                        // The text is parsed with UnionKeKeyOrId.TryParse, the
                                        // same type that the setter accepts and Save writes.
                                        if (node.AttribIteratorValue(out string value) && UnionKeKeyOrId.TryParse(value, out UnionKeKeyOrId valueConverted)) knittingElement = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t2:
                                    {
                                        // The typed overload of AttribIteratorValue does the
                                        // conversion; a false return is reported as an invalid
                                        // value and leaves repetitionWidth unchanged.
                                        if (node.AttribIteratorValue(out byte valueConverted)) repetitionWidth = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t3:
                                    {
                                        if (node.AttribIteratorValue(out byte valueConverted)) moveRowOffset = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t4:
                                    {
                                        if (node.AttribIteratorValue(out short valueConverted)) visualRowOffset = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t5:
                                    {
                                        if (node.AttribIteratorValue(out string value) && Enum.TryParse(value, out KnittingRowPlacement valueConverted)) rowPlacement = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t6:
                                    {
                                        if (node.AttribIteratorValue(out string value) && UnionKeKeyOrId.TryParse(value, out UnionKeKeyOrId valueConverted)) bindingOrKnotAtColorFieldBeginKnittingElement = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t7:
                                    {
                                        if (node.AttribIteratorValue(out string value) && Enum.TryParse(value, out TypeBindingFieldBeginAndEnd valueConverted)) bindingOrKnotAtColorFieldBeginType = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t8:
                                    {
                                        if (node.AttribIteratorValue(out short valueConverted)) knotColumnOffset = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t9:
                                    {
                                        if (node.AttribIteratorValue(out ushort valueConverted)) countMinColumns = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                // Any attribute kind not listed, including u0 in this layout, is
                                // reported as ignored and skipped.
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }

                        // Versions 1 and 2 flag that ConvertFrom1To2 is needed; Load itself does
                        // not run the conversion.
                        IsConvertFrom1To2Required = true;

                        break;
                    }

                // Parses exactly as the version 1 branch does, including the conversion flag.
                case 2:
                    {
                        for (XmlKind kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.NONE; kind = node.AttribIteratorXmlKindNext())
                        {
                            switch (kind)
                            {
                                case XmlKind.v:
                                    break;

                                case XmlKind.t0:
                                    {
                                        if (node.AttribIteratorValue(out string value) && Enum.TryParse(value, out FirstKnittingDirection valueConverted)) firstKnittingDirection = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t1:
                                    {
                                        if (node.AttribIteratorValue(out string value) && UnionKeKeyOrId.TryParse(value, out UnionKeKeyOrId valueConverted)) knittingElement = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t2:
                                    {
                                        if (node.AttribIteratorValue(out byte valueConverted)) repetitionWidth = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t3:
                                    {
                                        if (node.AttribIteratorValue(out byte valueConverted)) moveRowOffset = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t4:
                                    {
                                        if (node.AttribIteratorValue(out short valueConverted)) visualRowOffset = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t5:
                                    {
                                        if (node.AttribIteratorValue(out string value) && Enum.TryParse(value, out KnittingRowPlacement valueConverted)) rowPlacement = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t6:
                                    {
                                        if (node.AttribIteratorValue(out string value) && UnionKeKeyOrId.TryParse(value, out UnionKeKeyOrId valueConverted)) bindingOrKnotAtColorFieldBeginKnittingElement = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t7:
                                    {
                                        if (node.AttribIteratorValue(out string value) && Enum.TryParse(value, out TypeBindingFieldBeginAndEnd valueConverted)) bindingOrKnotAtColorFieldBeginType = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t8:
                                    {
                                        if (node.AttribIteratorValue(out short valueConverted)) knotColumnOffset = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t9:
                                    {
                                        if (node.AttribIteratorValue(out ushort valueConverted)) countMinColumns = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }

                        IsConvertFrom1To2Required = true;

                        break;
                    }

                // Version 3 parses like versions 1 and 2 but does not request the module
                // conversion.
                case 3:
                    {
                        for (XmlKind kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.NONE; kind = node.AttribIteratorXmlKindNext())
                        {
                            switch (kind)
                            {
                                case XmlKind.v:
                                    break;

                                case XmlKind.t0:
                                    {
                                        if (node.AttribIteratorValue(out string value) && Enum.TryParse(value, out FirstKnittingDirection valueConverted)) firstKnittingDirection = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t1:
                                    {
                                        if (node.AttribIteratorValue(out string value) && UnionKeKeyOrId.TryParse(value, out UnionKeKeyOrId valueConverted)) knittingElement = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t2:
                                    {
                                        if (node.AttribIteratorValue(out byte valueConverted)) repetitionWidth = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t3:
                                    {
                                        if (node.AttribIteratorValue(out byte valueConverted)) moveRowOffset = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t4:
                                    {
                                        if (node.AttribIteratorValue(out short valueConverted)) visualRowOffset = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t5:
                                    {
                                        if (node.AttribIteratorValue(out string value) && Enum.TryParse(value, out KnittingRowPlacement valueConverted)) rowPlacement = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t6:
                                    {
                                        if (node.AttribIteratorValue(out string value) && UnionKeKeyOrId.TryParse(value, out UnionKeKeyOrId valueConverted)) bindingOrKnotAtColorFieldBeginKnittingElement = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t7:
                                    {
                                        if (node.AttribIteratorValue(out string value) && Enum.TryParse(value, out TypeBindingFieldBeginAndEnd valueConverted)) bindingOrKnotAtColorFieldBeginType = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t8:
                                    {
                                        if (node.AttribIteratorValue(out short valueConverted)) knotColumnOffset = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t9:
                                    {
                                        if (node.AttribIteratorValue(out ushort valueConverted)) countMinColumns = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }


                        break;
                    }

                // Versions 4 and 5 share one layout, which adds u0 for technicRowOffset.
                case 4:
                case 5:
                    {
                        // Only version 5 clears the older-version flag set at the start of Load;
                        // version 4 leaves it true.
                        if (fileVersion == 5) IsLoadedOlderVersionThanFileSchema15 = false;
                        for (XmlKind kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.NONE; kind = node.AttribIteratorXmlKindNext())
                        {
                            switch (kind)
                            {
                                case XmlKind.v:
                                    break;

                                case XmlKind.t0:
                                    {
                                        if (node.AttribIteratorValue(out string value) && Enum.TryParse(value, out FirstKnittingDirection valueConverted)) firstKnittingDirection = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t1:
                                    {
                                        if (node.AttribIteratorValue(out string value) && UnionKeKeyOrId.TryParse(value, out UnionKeKeyOrId valueConverted)) knittingElement = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t2:
                                    {
                                        if (node.AttribIteratorValue(out byte valueConverted)) repetitionWidth = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t3:
                                    {
                                        if (node.AttribIteratorValue(out byte valueConverted)) moveRowOffset = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t4:
                                    {
                                        if (node.AttribIteratorValue(out short valueConverted)) visualRowOffset = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t5:
                                    {
                                        if (node.AttribIteratorValue(out string value) && Enum.TryParse(value, out KnittingRowPlacement valueConverted)) rowPlacement = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t6:
                                    {
                                        if (node.AttribIteratorValue(out string value) && UnionKeKeyOrId.TryParse(value, out UnionKeKeyOrId valueConverted)) bindingOrKnotAtColorFieldBeginKnittingElement = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t7:
                                    {
                                        if (node.AttribIteratorValue(out string value) && Enum.TryParse(value, out TypeBindingFieldBeginAndEnd valueConverted)) bindingOrKnotAtColorFieldBeginType = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t8:
                                    {
                                        if (node.AttribIteratorValue(out short valueConverted)) knotColumnOffset = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                case XmlKind.t9:
                                    {
                                        if (node.AttribIteratorValue(out ushort valueConverted)) countMinColumns = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                // u0 is read only in this branch, so only version 4 and 5 nodes
                                // restore technicRowOffset.
                                case XmlKind.u0:
                                    {
                                        if (node.AttribIteratorValue(out short valueConverted)) technicRowOffset = valueConverted;
                                        else FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }

                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }


                        break;
                    }

                // An unknown version is reported as unsupported, no attribute is read, and Load
                // still returns true, so every field keeps its value.
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;
            }

            return true;
        }

        #endregion

        #region Converter
        /// <summary>
        /// Set to true by Load for file versions 1 and 2. Neither Load for later versions nor
        /// ConvertFrom1To2 sets it back to false.
        /// </summary>
        public bool IsConvertFrom1To2Required { get; set; }

        /// <summary>
        /// konvertierung von file schema 1 to 2
        /// Einführung neuer standard Module
        /// Migrations Liste
        /// Nummer | Id                                   | Name
        /// 221001 | 2F54CB5C-405C-42AC-9877-80A6C5B023BF | Spitze Vorstoß rechts
        ///  -> wird auf 8b5d1bd1-a62b-4e7a-8417-a0b925d2d037 Vorstoß Spitze rechts 3 M, 3-fach gestrickt gesetzt mit der Binding id : 6D117C9F-1960-4F7D-B981-8DA4584DD3E2
        ///  221002 | CAF6B7FD-EBC1-4312-8E1E-8656772622BF |Messler Vorstoß rechts
        /// -> wird auf ebA28065-54c3-48a1-8bc2-9d0194c02fb2 Vorstoß rechts gesetzt mit der Binding id 9BF39D85-9373-4A86-9AF3-70A20391AE99 ( vormals CAF6B7FD-EBC1-4312-8E1E-8656772622BF )
        /// 221003 | AF7FE671-BD52-44F3-ACCA-5D40D06C0514 | 2x2 RIPPEN Vorstoß rechts - 4-FÄDIG
        /// -> wird auf ebA28065-54c3-48a1-8bc2-9d0194c02fb2 Vorstoß rechts gesetzt mit der Binding 370C3BCE-C498-4B93-AF7F-16897B255E09
        /// 221004 | 323E603E-B8C4-4D0F-A403-72BB8C5A89D9 | 2x2 RIPPEN Vorstoß rechts - 2-fach gestrickt
        /// -> wird auf ebA28065-54c3-48a1-8bc2-9d0194c02fb2 Vorstoß rechts gestetzt mit der Binding BCE06E7E-576B-4803-93D6-65CE5C8CC0D1
        /// 241001 | 09B7C746-CFC9-4EFE-86A4-DDE265450BA6 | Knöpflöcher 2/2 RIPPEN Spitze Vorstoß rechts bleibt ohne Einbinden im Messler
        ///  -> wird auf ebA28065-54c3-48a1-8bc2-9d0194c02fb2 Vorstoß rechts gesetzt mit der Binding 8093BFE6-671E-4801-8C7F-66C2784021AD
        /// 221006 | 79B8F7C1-64AB-45EE-8A21-487D02EAE2AE | Spitzes Knopfloch je Vorstoßseite 1 Masche, 3fach gestrickt
        ///  -> wird auf 37E3A330-A7AE-4B93-AB58-15D42412AA63 Vorstoß Spitzes Knopfloch je Vorstoßseite 1 M, 3-fach gestrickt gesetzt mit der Binding id : 6D117C9F-1960-4F7D-B981-8DA4584DD3E2
        /// 221007 | 9BDA81C5-FA72-46EE-9816-01AA4CA79415 | Knopfloch je Vorstoßseite 1 Masche, 3fach gestrickt
        ///  -> wird auf 0B826580-2A65-474B-BA9B-57044736C937 Vorstoß Knopfloch je Vorstoßseite 1 Masche, 3fach gestrickt gesetzt mit der Binding 98B6C5BA-7CBA-48D8-821E-733CEA3C7591 (vormals 9BDA81C5-FA72-46EE-9816-01AA4CA79415)
        /// 221008 | 01BDEFF9-3AEB-4A13-9D9F-6E29771988AB | Spitzes Knopfloch je Vorstoßseite 2 Masche, 3fach gestrickt
        ///  -> wird auf b0ce8d95-c2c7-42d2-84cf-bdfdeb69ff58 Vorstoß Spitzes Knopfloch je Vorstoßseite 2 Masche, 3fach gestrickt gesetzt mit der Binding id : 6D117C9F-1960-4F7D-B981-8DA4584DD3E2
        /// 221009 | BFA1857F-BD05-4FD4-8C58-2DA685722EF5 | Knopfföcher Vorstoß rechts
        ///  -> wird auf EBA28065-54C3-48A1-8BC2-9D0194C02FB2 Vorstoß rechts gesetzt mit der Binding gem. repition Wert
        /// 1 : D2A8D374-1E35-4DE6-BA60-5FC6F9112BCA Vorstoß Knopflöcher 1 M, einfach gestrickt
        /// 2 : EE94BD8E-7EAA-4BDE-9D96-A9148A549011 Vorstoß Knopflöcher 2 M, 2-fach gestrick
        /// 3 : C3ED9133-73C9-4981-A49C-E954D93CF304 Vorstoß Knopflöcher 3 M, 2-fach gestricktr
        /// 4 : 50DC2FA4-E3B2-48BA-850F-3008B3AA5656 Vorstoß Knopflöcher 4 M, 3-fach gestrickt
        /// 5 : FD02DBCF-7BAD-4D53-BC7E-B3067A20C8D8 Vorstoß Knopflöcher 5 M, 3-fach gestrihkt
        /// </summary>
        internal void ConvertFrom1To2()
        {
            // Requires the owner to have a Table with a project, since the module collection is
            // taken from it. The conversion tests knittingElement against a fixed sequence of
            // module Ids; the first match replaces it and sets the binding element, and the
            // binding element is examined on its own only when no knitting element entry matched.
            // Every change goes through the public setters, so it records undo tasks, updates
            // module usage, marks patterns out of date and raises Changed.
            ModuleCollection mc = tableItemColorParameter.Table.PatternProject.ModuleCollection;

            // Because && binds tighter than ||, each test reads: the stored Id equals the listed
            // Id, or the value is a key whose module region host has that Id. A key without a host
            // yields a null Id and fails the comparison.
            if (knittingElement.HasValue && (knittingElement.Value.Id == Guid.Parse("2F54CB5C-405C-42AC-9877-80A6C5B023BF") || knittingElement.Value.IsKey && mc.GetModuleRegionHost(knittingElement.Value.Key)?.Id == Guid.Parse("2F54CB5C-405C-42AC-9877-80A6C5B023BF")))
            {
                // KnittingElement is assigned before the binding element; both new values are Ids,
                // not keys.
                KnittingElement = new UnionKeKeyOrId(Guid.Parse("8B5D1BD1-A62B-4E7A-8417-A0B925D2D037"));
                // The binding is replaced no matter what the binding field held before.
                BindingOrKnotAtColorFieldBeginKnittingElement = new UnionKeKeyOrId(Guid.Parse("6D117C9F-1960-4F7D-B981-8DA4584DD3E2"));
            }
            else if (knittingElement.HasValue && (knittingElement.Value.Id == Guid.Parse("CAF6B7FD-EBC1-4312-8E1E-8656772622BF") || knittingElement.Value.IsKey && mc.GetModuleRegionHost(knittingElement.Value.Key)?.Id == Guid.Parse("CAF6B7FD-EBC1-4312-8E1E-8656772622BF")))
            {
                KnittingElement = new UnionKeKeyOrId(Guid.Parse("EBA28065-54C3-48A1-8BC2-9D0194C02FB2"));
                BindingOrKnotAtColorFieldBeginKnittingElement = new UnionKeKeyOrId(Guid.Parse("9BF39D85-9373-4A86-9AF3-70A20391AE99"));
            }
            else if (knittingElement.HasValue && (knittingElement.Value.Id == Guid.Parse("AF7FE671-BD52-44F3-ACCA-5D40D06C0514") || knittingElement.Value.IsKey && mc.GetModuleRegionHost(knittingElement.Value.Key)?.Id == Guid.Parse("AF7FE671-BD52-44F3-ACCA-5D40D06C0514")))
            {
                KnittingElement = new UnionKeKeyOrId(Guid.Parse("EBA28065-54C3-48A1-8BC2-9D0194C02FB2"));
                BindingOrKnotAtColorFieldBeginKnittingElement = new UnionKeKeyOrId(Guid.Parse("370C3BCE-C498-4B93-AF7F-16897B255E09"));
            }
            else if (knittingElement.HasValue && (knittingElement.Value.Id == Guid.Parse("323E603E-B8C4-4D0F-A403-72BB8C5A89D9") || knittingElement.Value.IsKey && mc.GetModuleRegionHost(knittingElement.Value.Key)?.Id == Guid.Parse("323E603E-B8C4-4D0F-A403-72BB8C5A89D9")))
            {
                KnittingElement = new UnionKeKeyOrId(Guid.Parse("EBA28065-54C3-48A1-8BC2-9D0194C02FB2"));
                BindingOrKnotAtColorFieldBeginKnittingElement = new UnionKeKeyOrId(Guid.Parse("BCE06E7E-576B-4803-93D6-65CE5C8CC0D1"));
            }
            else if (knittingElement.HasValue && (knittingElement.Value.Id == Guid.Parse("09B7C746-CFC9-4EFE-86A4-DDE265450BA6") || knittingElement.Value.IsKey && mc.GetModuleRegionHost(knittingElement.Value.Key)?.Id == Guid.Parse("09B7C746-CFC9-4EFE-86A4-DDE265450BA6")))
            {
                KnittingElement = new UnionKeKeyOrId(Guid.Parse("EBA28065-54C3-48A1-8BC2-9D0194C02FB2"));
                BindingOrKnotAtColorFieldBeginKnittingElement = new UnionKeKeyOrId(Guid.Parse("8093BFE6-671E-4801-8C7F-66C2784021AD"));
            }
            else if (knittingElement.HasValue && (knittingElement.Value.Id == Guid.Parse("79B8F7C1-64AB-45EE-8A21-487D02EAE2AE") || knittingElement.Value.IsKey && mc.GetModuleRegionHost(knittingElement.Value.Key)?.Id == Guid.Parse("79B8F7C1-64AB-45EE-8A21-487D02EAE2AE")))
            {
                KnittingElement = new UnionKeKeyOrId(Guid.Parse("37E3A330-A7AE-4B93-AB58-15D42412AA63"));
                BindingOrKnotAtColorFieldBeginKnittingElement = new UnionKeKeyOrId(Guid.Parse("6D117C9F-1960-4F7D-B981-8DA4584DD3E2"));
            }
            else if (knittingElement.HasValue && (knittingElement.Value.Id == Guid.Parse("9BDA81C5-FA72-46EE-9816-01AA4CA79415") || knittingElement.Value.IsKey && mc.GetModuleRegionHost(knittingElement.Value.Key)?.Id == Guid.Parse("9BDA81C5-FA72-46EE-9816-01AA4CA79415")))
            {
                KnittingElement = new UnionKeKeyOrId(Guid.Parse("0B826580-2A65-474B-BA9B-57044736C937"));
                BindingOrKnotAtColorFieldBeginKnittingElement = new UnionKeKeyOrId(Guid.Parse("98B6C5BA-7CBA-48D8-821E-733CEA3C7591"));
            }
            else if (knittingElement.HasValue && (knittingElement.Value.Id == Guid.Parse("01BDEFF9-3AEB-4A13-9D9F-6E29771988AB") || knittingElement.Value.IsKey && mc.GetModuleRegionHost(knittingElement.Value.Key)?.Id == Guid.Parse("01BDEFF9-3AEB-4A13-9D9F-6E29771988AB")))
            {
                KnittingElement = new UnionKeKeyOrId(Guid.Parse("B0CE8D95-C2C7-42D2-84CF-BDFDEB69FF58"));
                BindingOrKnotAtColorFieldBeginKnittingElement = new UnionKeKeyOrId(Guid.Parse("6D117C9F-1960-4F7D-B981-8DA4584DD3E2"));
            }
            else if (knittingElement.HasValue && (knittingElement.Value.Id == Guid.Parse("BFA1857F-BD05-4FD4-8C58-2DA685722EF5") || knittingElement.Value.IsKey && mc.GetModuleRegionHost(knittingElement.Value.Key)?.Id == Guid.Parse("BFA1857F-BD05-4FD4-8C58-2DA685722EF5")))
            {
                // For this entry the new binding depends on the stored repetitionWidth field, so a
                // width inherited from the main item or the table default is not considered.
                KnittingElement = new UnionKeKeyOrId(Guid.Parse("EBA28065-54C3-48A1-8BC2-9D0194C02FB2"));

                if (repetitionWidth != null)
                {
                    // Example: a stored width of 3 selects the third listed binding Id; a width of
                    // 0, or of 6 or more, or no stored width, sets the binding to KeKey16.Empty.
                    switch (repetitionWidth.Value)
                    {
                        case 1:
                            BindingOrKnotAtColorFieldBeginKnittingElement = new UnionKeKeyOrId(Guid.Parse("D2A8D374-1E35-4DE6-BA60-5FC6F9112BCA"));
                            break;
                        case 2:
                            BindingOrKnotAtColorFieldBeginKnittingElement = new UnionKeKeyOrId(Guid.Parse("EE94BD8E-7EAA-4BDE-9D96-A9148A549011"));
                            break;
                        case 3:
                            BindingOrKnotAtColorFieldBeginKnittingElement = new UnionKeKeyOrId(Guid.Parse("C3ED9133-73C9-4981-A49C-E954D93CF304"));
                            break;
                        case 4:
                            BindingOrKnotAtColorFieldBeginKnittingElement = new UnionKeKeyOrId(Guid.Parse("50DC2FA4-E3B2-48BA-850F-3008B3AA5656"));
                            break;
                        case 5:
                            BindingOrKnotAtColorFieldBeginKnittingElement = new UnionKeKeyOrId(Guid.Parse("FD02DBCF-7BAD-4D53-BC7E-B3067A20C8D8"));
                            break;
                        default:
                            // Assigning KeKey16.Empty goes through the same setter, including its
                            // same-element check against the current binding.
                            BindingOrKnotAtColorFieldBeginKnittingElement = KeKey16.Empty;
                            break;
                    }
                }
                else BindingOrKnotAtColorFieldBeginKnittingElement = KeKey16.Empty;
            }
            else if (bindingOrKnotAtColorFieldBeginKnittingElement.HasValue)
            {
                // Reached only when knittingElement is null or matched no entry above: three
                // binding Ids, or keys whose host has one of them, are replaced by new Ids, and
                // any other binding is left as it is.
                if (bindingOrKnotAtColorFieldBeginKnittingElement.Value.Id == Guid.Parse("E148887B-FBD7-4420-BBA9-F709077963E9") || bindingOrKnotAtColorFieldBeginKnittingElement.Value.IsKey && mc.GetModuleRegionHost(bindingOrKnotAtColorFieldBeginKnittingElement.Value.Key)?.Id == Guid.Parse("E148887B-FBD7-4420-BBA9-F709077963E9"))
                {
                    BindingOrKnotAtColorFieldBeginKnittingElement = new UnionKeKeyOrId(Guid.Parse("FCB42AA0-9F12-4E5E-85E0-598CE601A887"));
                }
                else if (bindingOrKnotAtColorFieldBeginKnittingElement.Value.Id == Guid.Parse("47D820F9-E325-4FE5-BFAF-50D5B219A993") || bindingOrKnotAtColorFieldBeginKnittingElement.Value.IsKey && mc.GetModuleRegionHost(bindingOrKnotAtColorFieldBeginKnittingElement.Value.Key)?.Id == Guid.Parse("47D820F9-E325-4FE5-BFAF-50D5B219A993"))
                {
                    BindingOrKnotAtColorFieldBeginKnittingElement = new UnionKeKeyOrId(Guid.Parse("2376B6A8-5E2B-4907-9A15-11FC1672A7E0"));
                }
                else if (bindingOrKnotAtColorFieldBeginKnittingElement.Value.Id == Guid.Parse("634F2BEB-0F78-4D1C-9A33-2AFEB7F77980") || bindingOrKnotAtColorFieldBeginKnittingElement.Value.IsKey && mc.GetModuleRegionHost(bindingOrKnotAtColorFieldBeginKnittingElement.Value.Key)?.Id == Guid.Parse("634F2BEB-0F78-4D1C-9A33-2AFEB7F77980"))
                {
                    BindingOrKnotAtColorFieldBeginKnittingElement = new UnionKeKeyOrId(Guid.Parse("184753F8-0EC8-406F-8DFB-B66BDE53C8E9"));
                }
            }
        }
        #endregion
    }
}
