namespace Phx.Components.Data.PatternData.State
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.CustomMeta;
    using Phx.Components.Data.PatternData.DataStructures;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.PatternProject;
    using Phx.Components.Data.PatternData.Pattern;
    using JetBrains.Annotations;
    using Phx.Components.Infrastructure;

    // Index:
    //   - Constructors + Basic Properties
    //   - Control Data Management
    //   - Needle Data Management

    /* ********************************************************************
     * Notes:
     *  1 - Die Row kann imer noch im KonstruktionsState sein, oder auch in einer technischen Ansicht
     *      - solange diese Row sich noch im KonstruktionsState befindet, kann die Musterungsart
     *        noch nicht festgelegt werden (Transferieren, Wenden, ...)
     *      - erst bei der Konvertierung von KS nach techn. Ansicht kann die Muserungsart festgelegt
     *        werden 
     * ******************************************************************** */
    /// <summary>Provides access to the complete diagram information of a single row.</summary>
    internal partial class RowData : IRowData, IDataContractRef, IDataContract
    {
        internal static T[] CopyAreaHelper<T>(NeedleDataBase<T> source, int start, int count)
            where T : struct
        {
            return source.CopyAreaHelper(start, count);
        }

        readonly Dictionary<SelectionKind, HashSet<ControlDataKind>> controlDataSelections = new Dictionary<SelectionKind, HashSet<ControlDataKind>>
        {
            { SelectionKind.Selection, new HashSet<ControlDataKind>() },
            { SelectionKind.SearchResult, new HashSet<ControlDataKind>() },
            { SelectionKind.SearchHit, new HashSet<ControlDataKind>() }
        };

        /// <summary>
        /// Optimized storage without dynamically allocating everything in an
        /// array. <see cref="usedControlData"/> is an array with all members of
        /// type <see cref="ControlDataBase"/> but with only the ones initialized
        /// for which the value is not null.
        /// For further explanation, see comments in <see
        /// cref="DictionaryOfControlDataKind{TValue}"/>.
        /// </summary>
        DictionaryOfControlDataKind<ControlDataBase> usedControlData = new DictionaryOfControlDataKind<ControlDataBase>();

        // --- Phx.Components application Fields ---
        // Ephemeral fields without meaning and values in anything other
        // than the .NET Phx.Components app

        /// <summary>internal rowNumber (used for Phx.Components app) row number must match exactly with the Display (visual) Row Number</summary>
        internal int rowNumber = -1;
        private Dictionary<NeedleDataKind, NeedleDataBase> usedNeedleData = new Dictionary<NeedleDataKind, NeedleDataBase>();

        /// <summary>Indicates the visual symbol buffer has to be updated before it is read.</summary>
        private bool isVisualSymbolBufferDirty = true;
        #region Constructors + Basic Properties

        /// <summary>
        /// Creates a new instance of the RowData class for DesignSpace
        /// </summary>
        /// <example>
        ///     For each row it may requested another RowData instance 
        ///     - var row = new RowData(stateData);
        /// </example>
        public RowData([NotNull] StateDataBase state)
        {
            this.parentState = state;
            this.metaData = new RowMetaData(this);

            // For Raw and Undefined states the row starts as a design row. For all other states
            // the row kind keeps its field default.
            switch (this.parentState.StateKind)
            {
                // other version: case StateKind.Raw: (no such kind here)
                // other version: case StateKind.Undefined: (no such kind here)
                    // this.rowKind = RowKind.DesignRow;
                    // break;
            }
        }

        /// <summary> (IRowData Interface-Impl.)
        /// Clones the 'Content' of row and sets it to the passed IRowData instance.
        /// </summary>
        /// <param name="targetRow">IRowData instance where 'this' should been copied to.</param>
        /// <param name="onlyContent">true: Copy only the content of the row. (false: Copy all.)</param>
        void IRowData.CopyTo(IRowData targetRow, bool onlyContent)
        {
            // The flag is inverted. onlyContent = true means the row numbers, id and region key
            // are not copied.
            this.CopyTo((RowData)targetRow, !onlyContent);
        }

        public void CopyToWithUndo(IRowData targetRow)
        {
            // The copy goes through undo-aware paths, and flag properties are set through their
            // setters so undo and change reports apply. The row number, id and region key are not
            // copied.
            var target = (RowData)targetRow;

            this.metaData.CopyTo(target.metaData);
            this.CopyNeedleDataTo(target, true);
            this.CopyControlDataTo(target, true);

            targetRow.IsRowSelected = this.isRowSelected;
            targetRow.RowKind = this.rowKind;
            targetRow.KnitOutInfos = this.knitOutInfos;
            targetRow.JacWorkFlowYc = this.jacWorkFlowYc;
        }

        /// <summary>Clones the 'Content' of row and sets it to the passed RowData instance.</summary>
        /// <param name="targetRow">RowData instance where 'this' should been copied to.</param>
        /// <param name="copyAll">TRUE: copy all properties ( = includes metadata). (Default: TRUE)<br></br>
        /// FALSE: only copy content(=no metadata)</param>
        internal void CopyTo(RowData targetRow, bool copyAll = true)
        {
            this.metaData.CopyTo(targetRow.metaData);
            this.CopyNeedleDataTo(targetRow, false);
            this.CopyControlDataTo(targetRow, false);
            this.CopyControlDataSelectionTo(targetRow, false);
            targetRow.KnitOutInfos = this.knitOutInfos;

            // Identity and position values are copied only when copyAll is set. Selection, row
            // kind and workflow are always copied.
            if ( copyAll )
            {
                targetRow.RowNumber = this.rowNumber;
                targetRow.RowId = this.rowId;
                targetRow.VisualRowNumber = this.visualRowNumber;
                targetRow.RegionOrSinglePatternKey = this.regionOrSinglePatternKey;
            }

            targetRow.IsRowSelected = this.isRowSelected;
            targetRow.RowKind = this.rowKind;
            targetRow.JacWorkFlowYc = this.jacWorkFlowYc;
        }

        ///<summary>Provides access to the custom meta data collection, which is specific to the Studio application as well as via callback to 3rdParty scripts.</summary>
        public ICustomMetaDataBase MetaData
        {
            get { return this.metaData; }
        }

        /// <summary>Parent state from which the row objects are used. This reference can be null, if
        /// the row is not yet part of a pattern state (not yet appended or inserted)</summary>
        IStateDataBase IRowData.State
        {
            get { return parentState; }
        }

        internal StateDataBase State
        {
            get { return parentState; }
        }

        /// <summary>
        /// A value indicating whether this row is disconnected from the knitting pattern (while row has been added,
        /// but not yet committed).
        /// </summary>
        internal bool IsUnattachedRow { get; set; }

        /// <summary>
        /// Row-Index (start at 1, the first row) (Yes, it's a little bit unflexible to hold the index inside,
        /// but I think its a tradeoff between memory and code size) (it makes it a lot easier to store the
        /// row index everywhere)
        /// </summary>
        public int RowNumber
        {
            get { return this.rowNumber; }
            set
            {
                // Every property setter follows the same pattern: skip when the value is equal,
                // record an undo task, store the value, and report the change unless loading or
                // cloning is active.
                if ( this.rowNumber != value )
                {
                    this.AddTransactionTask(this.rowNumber, value, RowDataProperty.RowNumber);
                    this.rowNumber = value;
                    if (!IoStatus.IsLoadingOrCloningActive)
                        parentState.ChangeReportAddRowChange(RowDataProperty.RowNumber, RowIndex);
                }
            }
        }

        /// <summary>Not all underlying calculations are running based on index 1...MaxRowNumber.<br></br>
        /// This computed property just adapts (-1) the RowNumber</summary>
        public int RowIndex
        {
            get { return this.rowNumber - 1; }
        }

        /// <summary>"Seriennummer" (Zählt hoch, anhand der Anzahl Rows im Musterkopf)</summary>
        public uint RowId
        {
            get { return this.rowId; }
            set
            {
                if ( this.rowId != value )
                {
                    this.AddTransactionTask(this.rowId, value, RowDataProperty.RowId);
                    this.rowId = value;
                    if (!IoStatus.IsLoadingOrCloningActive)
                        parentState.ChangeReportAddRowChange(RowDataProperty.RowId, RowIndex);
                }
            }
        }

        /// <summary>Row number as it appears in the studio/editor. In Yarns and Stitches state, indicated by colors (or '#' if
        /// (non-yarn) color was null)</summary>
        public int VisualRowNumber
        {
            get { return this.visualRowNumber; }
            set
            {
                if ( this.visualRowNumber != value )
                {
                    this.AddTransactionTask(this.visualRowNumber, value, RowDataProperty.VisualRowNumber);
                    this.visualRowNumber = value;
                    if (!IoStatus.IsLoadingOrCloningActive)
                        parentState.ChangeReportAddRowChange(RowDataProperty.VisualRowNumber, RowIndex);
                }
            }
        }

        /// <summary>
        /// Determine wether a row is deactivated (which means its not used
        /// for creating output knittings)
        /// </summary>
        public bool IsRowSelected
        {
            get { return this.isRowSelected; }
            set
            {
                if ( this.isRowSelected != value )
                {
                    this.AddTransactionTask(this.isRowSelected, value, RowDataProperty.IsRowSelected);
                    this.isRowSelected = value;
                    if (!IoStatus.IsLoadingOrCloningActive)
                        parentState.ChangeReportAddRowChange(RowDataProperty.IsRowSelected, RowIndex);
                }
            }
        }

        /// <summary>Determine wether the row is a design row or a 'red' row (visual design only)</summary>
        public bool IsDesignRow
        {
            get { return this.rowKind == RowKind.DesignRow; }
            set
            {
                // Only Design and Individual are switched between. Other row kinds stay unchanged
                // for either value.
                if ( value && this.rowKind == RowKind.TechnicRow )
                {
                    this.AddTransactionTask(rowKind, RowKind.DesignRow, RowDataProperty.RowKind);
                    this.rowKind = RowKind.DesignRow;
                    if (!IoStatus.IsLoadingOrCloningActive)
                    {
                        parentState.ChangeReportAddRowChange(RowDataProperty.RowKind, RowIndex);
                        parentState.ChangeReportAddRowChange(RowDataProperty.IsDesignRow, RowIndex);
                    }
                }
                else if ( !value && this.rowKind == RowKind.DesignRow )
                {
                    this.AddTransactionTask(rowKind, RowKind.TechnicRow, RowDataProperty.RowKind);
                    this.rowKind = RowKind.TechnicRow;
                    if (!IoStatus.IsLoadingOrCloningActive)
                    {
                        parentState.ChangeReportAddRowChange(RowDataProperty.RowKind, RowIndex);
                        parentState.ChangeReportAddRowChange(RowDataProperty.IsDesignRow, RowIndex);
                    }
                }
            }
        }

        /// <summary>Indicates the sort of row, such as yarn-colored control passes, individual design control passes that result in program commands. (Restriction: New rows are by default yarn-colored.)</summary>
        public RowKind RowKind
        {
            get { return this.rowKind; }
            set
            {
                if ( value != this.rowKind )
                {
                    // In the Raw, Rendered, Design and Undefined states a row kind change is
                    // dropped silently. All other states accept it.
                    switch (parentState.StateKind)
                    {
                        // other version: case StateKind.Raw: (no such kind here)
                            // return;
                        // other version: case StateKind.Rendered: (no such kind here)
                            // return;
                        case StateKind.Design:
                            return;
                        // other version: case StateKind.YarnsAndStitches: (no such kind here)
                            // switch (((IPatternElementStateData) parentState).PatternElement.MetaData.Source)
                            // {
                                // other version: case PatternElementSource.Production: (no such kind here)
                                    // break;
                                // other version: case PatternElementSource.Orr: (no such kind here)
                                    // break;
                                // case PatternElementSource.Drawing:
                                    // break;
                                // other version: case PatternElementSource.Unknown: (no such kind here)
                                    // break;
                                // other version: case PatternElementSource.Toplevel: (no such kind here)
                                    // break;
                                // other version: case PatternElementSource.H1L3: (no such kind here)
                                    // break;
                                // other version: case PatternElementSource.Default: (no such kind here)
                                    // break;
                                // other version: case PatternElementSource.Legacy: (no such kind here)
                                    // break;
                                // other version: case PatternElementSource.Crl: (no such kind here)
                                    // break;
                                // other version: case PatternElementSource.JacRev: (no such kind here)
                                    // break;
                            // }
                            // break;
                        // other version: case StateKind.Undefined: (no such kind here)
                            // return;
                        case StateKind.PatternElement:
                            break;
                        // other version: case StateKind.PatternElementInSolutionRange: (no such kind here)
                            // break;
                        // other version: case StateKind.PatternElementStitch: (no such kind here)
                            // break;
                    }

                    this.AddTransactionTask(this.rowKind, value, RowDataProperty.RowKind);
                    this.rowKind = value;
                    if (!IoStatus.IsLoadingOrCloningActive)
                    {
                        parentState.ChangeReportAddRowChange(RowDataProperty.RowKind, RowIndex);
                        parentState.ChangeReportAddRowChange(RowDataProperty.IsDesignRow, RowIndex);
                    }
                }
            }
        }

        /// <summary>Indicates special machine movements. For standard USM machines, this property is meaningless.</summary>
        public JacWorkFlowYcKind JacWorkFlowYc
        {
            get { return this.jacWorkFlowYc; }
            set
            {
                if ( this.jacWorkFlowYc != value )
                {
                    this.AddTransactionTask(this.jacWorkFlowYc, value, RowDataProperty.JacWorkFlowYc);
                    this.jacWorkFlowYc = value;
                    if (!IoStatus.IsLoadingOrCloningActive)
                        parentState.ChangeReportAddRowChange(RowDataProperty.JacWorkFlowYc, RowIndex);
                }
            }
        }

        /// <summary>Determine wether the row is a design row or a 'red' row (visual design only)</summary>
        public bool IsTechnicalRow
        {
            get { return !this.IsDesignRow; }
        }

       /// <summary>State 'DesignPatternRegions' equals to Regions or DesignPatternState == SingleDesignPattern</summary>      
        public Key16 RegionOrSinglePatternKey
        {
            get { return this.regionOrSinglePatternKey; }
            set
            {
                // Keys are compared by their Key member only. A value whose Key is equal is
                // ignored even if its other members differ.
                if ( this.regionOrSinglePatternKey.Key != value.Key )
                {
                    this.AddTransactionTask(this.regionOrSinglePatternKey, value, RowDataProperty.RegionOrSinglePatternKey);
                    this.regionOrSinglePatternKey = value;
                    if (!IoStatus.IsLoadingOrCloningActive)
                        parentState.ChangeReportAddRowChange(RowDataProperty.RegionOrSinglePatternKey, RowIndex);
                }
            }
        }

        /// <summary>only used/needed by 'Jagquard Offline Studio')</summary>
        public bool IsInsertedForStartInPendingForm
        {
            get { return this.isInsertedForStartInPendingForm; }
            set
            {
                if (this.isInsertedForStartInPendingForm != value)
                {
                    this.AddTransactionTask(this.isInsertedForStartInPendingForm, value, RowDataProperty.IsInsertedForStartInPendingForm);
                    this.isInsertedForStartInPendingForm = value;
                    if (!IoStatus.IsLoadingOrCloningActive)
                        parentState.ChangeReportAddRowChange(RowDataProperty.IsInsertedForStartInPendingForm, RowIndex);
                }
            }
        }

        /// <summary>Indicates transitions out of the knitting section, into the knitting section (for printing holding carriages during long transitions)</summary>
        public KnitInAndOutInfo[] KnitOutInfos
        {
            get { return this.knitOutInfos; }
            set
            {
                // Arrays are compared by reference, and no undo task is recorded for this
                // property.
                if (this.knitOutInfos != value)
                {
                    this.knitOutInfos = value;
                    if (!IoStatus.IsLoadingOrCloningActive)
                        parentState.ChangeReportAddRowChange(RowDataProperty.KnitOutInfos, RowIndex);
                }
            }
        }

        /// <summary>Exchanges needle data, control data, meta data, knit-out infos and row numbers with the passed row.</summary>
        internal void ExchangeContent(RowData secondRow)
        {
            (secondRow.usedNeedleData, this.usedNeedleData) = (this.usedNeedleData, secondRow.usedNeedleData);

            (secondRow.usedControlData, this.usedControlData) = (this.usedControlData, secondRow.usedControlData);

            (secondRow.isVisualSymbolBufferDirty, this.isVisualSymbolBufferDirty) = (this.isVisualSymbolBufferDirty, secondRow.isVisualSymbolBufferDirty);

            // Swap meta data through a temporary, so each row ends up with the other's values
            // while keeping its own meta data object. Copying straight across in either order
            // would overwrite one side before it is read.
            RowMetaData temp1 = new RowMetaData(this);
            secondRow.metaData.CopyTo(temp1);
            this.metaData.CopyTo(secondRow.metaData);
            temp1.CopyTo(this.metaData);

            // The swapped needle data makes any cached needle actions stale on both rows, so both
            // caches are cleared. A row whose cache is null has nothing to clear.
            if (this.needleActionCache != null)
                this.needleActionCache.Clear();
            if (secondRow.needleActionCache != null)
                secondRow.needleActionCache.Clear();

            (this.knitOutInfos, secondRow.KnitOutInfos) = (secondRow.KnitOutInfos, this.knitOutInfos);

            // Row number and visual row number are swapped on the fields, not through the
            // properties. So this swap records no undo task and sends no change report for these
            // two values.
            var originalRowNumber = this.rowNumber;
            var originalVisualRowNumber = this.visualRowNumber;
            this.rowNumber = secondRow.rowNumber;
            this.visualRowNumber = secondRow.visualRowNumber;
            secondRow.rowNumber = originalRowNumber;
            secondRow.visualRowNumber = originalVisualRowNumber;
        }
        #endregion

        #region NeedleData Access
        /// <summary>
        /// Gets the needle data of specific kind if it was already used or a default instance that is common to all rows.
        /// </summary>
        /// <example>
        ///     Assume a valid 'RowData' instance named 'a' and we want the 'NeedleInfo' of this row.
        ///     The expression 'a.GetOrDefault NeedleInfo' will return the RowData own instance (if it was ever set
        ///     by Set() and not yet destroyed by Remove() and different from null), or *the default instance* if
        ///     'a' does not have a meaningful 'NeedleInfo'.
        ///     There is *one* default instance for all ... In that sense: - Attention, do not modify the default instance. Pay attention to note:
        /// </example>
        /// <returns>
        ///     The needle data of specific kind if it was already used. If not, the <c>default</c> 
        ///     instance that is common to all rows will be used.
        /// </returns>
        /// <remarks> There is *one* default instance for all rows, in that sense: - Attention, do not modify the default instance,
        /// rather use the Set() method followed by a call to 'UniqueNeedleData()' before 'surgeries' on this instance.</remarks>
        public T GetOrDefault<T>(NeedleDataKind requestId)
            where T : INeedleDataBase
        {
            // Feature: Updating the visual symbols buffer only if there was any change that was relevant to the
            // result ...
            if (this.isVisualSymbolBufferDirty && requestId == NeedleDataKind.VisualSymbol)
            {
                // The visual symbol buffer is rebuilt lazily, only when it is both dirty and this
                // kind is requested. Reading other kinds never triggers the rebuild.
                this.UpdateVisualSymbolIds();
            }

            NeedleDataBase data;
            if (!this.usedNeedleData.TryGetValue(requestId, out data))
            {
                // With no own data, the shared default instance is returned and marked as the
                // default buffer. Callers must not write to it; they should take GetWriteable and
                // then Set.
                data = (NeedleDataBase)this.DefaultNeedleData.Get(requestId);
                data.IsDefaultBuffer = true;
            }

            // There doesn't seem to be a way to make sure we are invariant over memory corruption, so take
            // the second option:
            if (data == null)
            {
                data = (NeedleDataBase)this.DefaultNeedleData.Get(requestId);
                data.IsDefaultBuffer = true;
            }

            // This exception is only reached if the default source also has nothing for this kind.
            if (data == null)
            {
                throw new InvalidOperationException(String.Format("NeedleData {0} has an entry in 'usedNeedleData' that is a null reference and the default needledata is null, too", requestId));
            }

            return (T)(object)data;
        }

        /// <summary>
        /// Gets the needle data of specific kind if it was already used or a default instance that is common to all rows.
        /// </summary>
        /// <example>
        ///     Assume a valid 'RowData' instance named 'a' and we want the 'NeedleInfo' of this row.
        ///     The expression 'a.GetOrDefault NeedleInfo' will return the RowData own instance (if it was ever set
        ///     by Set() and not yet destroyed by Remove() and different from null), or *the default instance* if
        ///     'a' does not have a meaningful 'NeedleInfo'.
        ///     There is *one* default instance for all ... In that sense: - Attention, do not modify the default instance. Pay attention to note:
        /// </example>
        /// <returns>
        ///     The needle data of specific kind if it was already used. If not, the <c>default</c> 
        ///     instance that is common to all rows will be used.
        /// </returns>
        /// <remarks> There is *one* default instance for all rows, in that sense: - Attention, do not modify the default instance,
        /// rather use the Set() method followed by a call to 'UniqueNeedleData()' before 'surgeries' on this instance.</remarks>
        public INeedleDataBase GetOrDefault(NeedleDataKind requestId)
        {
            // Feature: Updating the visual symbols buffer only if there was any change that was relevant to the
            // result ...
            if (this.isVisualSymbolBufferDirty && requestId == NeedleDataKind.VisualSymbol)
            {
                // This is the same lazy rebuild as in the generic overload.
                this.UpdateVisualSymbolIds();
            }

            NeedleDataBase data;
            if (!this.usedNeedleData.TryGetValue(requestId, out data))
            {
                // With no own data, the shared default instance is returned, marked as the default
                // buffer.
                data = (NeedleDataBase)this.DefaultNeedleData.Get(requestId);
                data.IsDefaultBuffer = true;
            }

            // There doesn't seem to be a way to make sure we are invariant over memory corruption, so take
            // the second option:
            if (data == null)
            {
                data = (NeedleDataBase)this.DefaultNeedleData.Get(requestId);
                data.IsDefaultBuffer = true;
            }

            if (data == null)
            {
                throw new InvalidOperationException(String.Format("NeedleData {0} has an entry in 'usedNeedleData' that is a null reference and the default needledata is null, too", requestId));
            }

            return data;
        }

        /// <summary>Associates a new NeedleData option or clears a previous setting. If the parent state
        /// supports undo, a copy of the passed NeedleData instance is stored.</summary>	   
        /// <param name="kind">Neue entsprechende NeedleData-Option</param>
        /// <param name="dataArray">Neue NeedleData (wird übernommen)</param>
        public void Set(NeedleDataKind kind, INeedleDataBaseRw dataArray)
        {
            // With undo enabled, a clone is stored so the caller's instance stays apart from the
            // stored state. Without undo, the passed instance itself is stored.
            if ( this.parentState.IsUndoAbility )
            {
                this.Set(kind, (NeedleDataBase)dataArray?.PhxClone());
            }
            else
            {
                this.Set(kind, (NeedleDataBase)dataArray);
            }
        }

        /// <summary>
        /// Associates a new NeedleData option or clears a previous setting.
        /// Attention: No copy is made of the NeedleData instance passed to this function.
        /// </summary>
        /// <param name="kind">The kind of needledata to set (NeedleAction, ...)</param>
        /// <param name="dataArray">An array with the new needle data.</param>
        public void Set(NeedleDataKind kind, NeedleDataBase dataArray)
        {
            // A default buffer is the one instance shared by all rows. Storing it as a row's own
            // data would let a later edit on this row change every row that falls back to the
            // default.
            if ( dataArray != null && dataArray.IsDefaultBuffer ) { throw new ArgumentException("dataArray"); }

            // test for new data
            ITransactionTask transaction = null;
            var isTransactionTaskEnabled = false;
            ITaskItemDataObject taskDataObject = null;
            if (this.parentState.IsUndoAbility && !this.IsUnattachedRow)
            {
                transaction = TransactionManagerAccess.Instance?.Current;
                isTransactionTaskEnabled = transaction != null && transaction.IsOpened;
                if ( isTransactionTaskEnabled )
                {
                    taskDataObject = transaction.CreateDataObjectElement(this.parentState);
                    taskDataObject.Type = TransactionModification.Changed;
                    taskDataObject.Reference = this;
                    taskDataObject.Parameters.Add(kind);
                    if (kind != NeedleDataKind.Selection)
                    {
                        // The undo record holds the old and the new array object for this kind.
                        // Null stands for "no own data", so undo can drop the entry again rather
                        // than store an empty array.
                        taskDataObject.Parameters.Add(this.usedNeedleData.ContainsKey(kind) ? this.usedNeedleData[kind] : null);
                        taskDataObject.Parameters.Add(dataArray);
                    }
                    else
                    {
                        // Selection arrays are masked down to the Active flag before they go into
                        // the undo record. This also changes the old array and the passed array
                        // themselves, not copies of them.
                        if (this.usedNeedleData.ContainsKey(kind))
                        {
                            if (this.usedNeedleData[kind] is NeedleDataSelection old)
                            {
                                //Selection Kinds are now independent of whether selection is active or not
                                for (var i = 0; i < this.usedNeedleData[kind].Length; i++)
                                {
                                    old[i] &= SelectionKind.Selection;
                                }
                                taskDataObject.Parameters.Add(old);
                            }
                            else
                            {
                                taskDataObject.Parameters.Add(null);
                            }
                        }
                        else
                        {
                            taskDataObject.Parameters.Add(null);
                        }
                        if (dataArray is NeedleDataSelection newData)
                        {
                            //Selection Kinds are now independent of whether selection is active or not
                            for (var i = 0; i < newData.Length; i++)
                            {
                                newData[i] &= SelectionKind.Selection;
                            }
                            taskDataObject.Parameters.Add(newData);
                        }
                        else
                        {
                            taskDataObject.Parameters.Add(null);
                        }
                    }
                }
            }

            // A non-null array becomes this row's own data. Null removes the own entry, so the row
            // falls back to the shared default.
            if ( dataArray != null )
            {
                // This is a diagnostic pass over every row of the state, so its cost grows with
                // the row count. It only traces a shared instance and does not reject it.
                if ( isVerifyDuplicateInstances )
                {
                    foreach ( var row in this.State.Rows )
                    {
                        if ( row.GetOrDefault(kind) == dataArray && row != this )
                        {
                            Trace.WriteLine("Duplicate reference to NeedleData " + kind + ". Check for GetWriteable() and possibly use PhxClone()");
                            Trace.WriteLine(new StackTrace(true).ToString());
                        }
                    }
                }

                // The array is stored by reference, not copied. The caller must not keep writing
                // to it after this call.
                this.usedNeedleData[kind] = dataArray;
                dataArray.IsModifiedNeedleData = false;
            }
            else if ( !this.usedNeedleData.Remove(kind) )
            {
                // The key doesn't even exist, which is fine
                return;
            }

            if ( this.parentState.IsUndoAbility && !this.IsUnattachedRow )
            {
                if ( isTransactionTaskEnabled )
                {
                    // The transaction is locked while the task is added, and any exception from
                    // Add is swallowed. A failed undo record therefore never stops the needle data
                    // change.
                    lock ( transaction )
                    {
                        try
                        {
                            transaction.Add(taskDataObject);
                        }
                        catch { }
                    }
                }
            }

            // With no change report on the state, no change is reported. The data is still stored.
            var changeReport = this.parentState.ChangeReport;
            if (changeReport != null)
            {
                // The change report uses the zero-based row index, so this is rowNumber - 1. For
                // example, row number 1 reports as 0.
                lock (changeReport)
                {
                    changeReport.Kind |= StateDataChangedMessage.ChangeKind.NeedleDataChanged;
                    changeReport.ChangedNeedleData.Add(kind);
                    changeReport.ChangedRows.Add(this.rowNumber - 1);
                    if (kind == NeedleDataKind.Selection && dataArray != null)
                    {
                        foreach (var flag in ((INeedleDataSelection)dataArray).Occurrences)
                        {
                            changeReport.ChangedSelectionKinds.Add(flag);
                        }
                    }
                }
            }

            // A rear bed array is given the current rear racking value when it is stored. If
            // RackingRear has no value, the array keeps whatever racking value it already had.
            if ( dataArray != null && dataArray.IsNeedleBedRear )
            {
                var racking = this.GetOrDefault<ControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
                if ( racking.Value.HasValue )
                {
                    dataArray.RackingValue = racking.Value.Value;
                }
            }

            // Only these three kinds feed the action cache and the visual symbol buffer. Changing
            // any other kind leaves both of them valid.
            if ( kind == NeedleDataKind.NeedleActionFront
                 || kind == NeedleDataKind.NeedleActionRear
                 || false /* kind == NeedleDataKind.VisualSymbolIdFront: other version, no such member here */ )
            {
                this.needleActionCache = null;
                this.isVisualSymbolBufferDirty = true;
            }
        }

        /// <summary>
        /// Only kinds that already hold own data are touched, and the needle is not shifted by
        /// racking. Kinds still on the default stay on the default.
        /// </summary>
        public void SetNeedleDataDefaultAt(ushort needleIndex)
        {
            foreach ( NeedleDataKind item in Enum.GetValues(typeof(NeedleDataKind)) )
            {
                if ( this.usedNeedleData.ContainsKey(item) )
                {
                    var old = this.GetOrDefault(item);
                    // Take a writable copy first, so the shared default instance is never
                    // modified, then store it through Set so undo and change reports apply.
                    var writable = old.GetWriteable();
                    writable.SetEmptyAt(needleIndex);
                    this.Set(item, writable);
                }
            }

        }

        /// <summary>
        /// Gets one value of the needle data arrays referenced by enumeration <paramref name="kind"/> at position <paramref name="pos"/>.
        /// </summary>
        /// <typeparam name="TValueType">the (value) type of the needle data array.</typeparam>
        /// <param name="kind">The enumeration of the needle data arrays, i.e. enum <see cref="NeedleDataKind"/></param>
        /// <param name="pos">The 0-based position within the needle data array to be read.</param>
        /// <param name="useRacking">If true, the racking position is considered</param>
        /// <returns></returns>
        public TValueType GetNeedleDataAt<TValueType>(NeedleDataKind kind, int pos, bool useRacking)
            where TValueType : struct
        {
            var needleBedtype = this.GetOrDefault<NeedleDataBase<TValueType>>(kind);
            // The position is shifted only on the rear bed and only when racking is asked for.
            // Front arrays always use the plain position.
            if (!needleBedtype.IsNeedleBedRear || !useRacking)
            {
                return needleBedtype.GetAt(pos);
            }

            // Rear index = position minus rear racking. For example, position 10 with racking 3
            // reads rear index 7.
            var offset = pos;
            var rackingValueProvider = (IControlDataRackingRearValue)this.GetOrDefault(ControlDataKind.RackingRearValue);
            if (rackingValueProvider.Value.HasValue)
            {
                offset -= rackingValueProvider.Value.Value;
            }

            return needleBedtype.GetAt(offset);
        }

        /// <summary>
        ///  This method sets all NeedleData values to the values of the default (RowData.DefaultNeedleData)
        ///  <para>
        ///  Semantics of ResetNeedleDataAt:  - Setting the colors to 0 means the default colors are used, that may mean
        ///                                    the control program can control the yarn feeder (YF thingy)
        ///                                  - a nice side thing: it performs well and you can see the limits over
        ///                                    the rows/ NeedleDataKinds
        ///  </para>
        /// </summary>
        /// <param name="needleIndex">Position in knitpattern</param>
        /// <param name="considerRacking">Shift needleIndex by RackingValue</param>
        /// <param name="needleDataKinds">Subset of needledatakinds, DefaultArray of Studio = AllNedleDataKinds</param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// If the needleIndex is outside of the defined bounds of the used-structure/KnitWidth/MaxNeedles
        /// </exception>
        public void ResetNeedleDataAt(ushort needleIndex, bool considerRacking, NeedleDataKind[] needleDataKinds)
        {
            // Rear bed kinds use the racking-shifted index and front bed kinds use needleIndex
            // itself. No lower bound is applied here, so a racking value larger than needleIndex
            // gives a negative index.
            int effectiveNeedleIndex = needleIndex;
            if (considerRacking)
            {
                var rackingValue = (IControlDataRackingRearValue)this.GetOrDefault(ControlDataKind.RackingRearValue);
                if (rackingValue.Value.HasValue)
                {
                    effectiveNeedleIndex -= rackingValue.Value.Value;
                }
            }

            //To make behaviour of 'empty' needles consistent across all jcp-masks, the jcp-Project(11) doesn't
            //set the needles color to a real value (0=not-color, 1..4 white,yellow,green,red), instead
            //it 'shrinks' the color indices, assuming that the actions of a needle left of the machine's
            //knit area will be ignored (ie: 'grey'/green colors are more or less ignored, 'red' color must be kept at final output )
            var isToBeAutoADaptToDefaultColors = false /* this.State.PatternProject.ProjectKind == PatternProjectKind.JcpProject: other version, no such member here */;

            var autoAdaptedDefaultColorIndexFront = isToBeAutoADaptToDefaultColors ? this.State.DefaultNeedleData.DefaultColorIndexFrontValue : Key16.Empty;
            var autoAdaptedDefaultColorIndexRear =  isToBeAutoADaptToDefaultColors ? this.State.DefaultNeedleData.DefaultColorIndexRearValue : Key16.Empty;


            //explicit strategy for each (known) needleDataKind instead of all affecting lambdas
            foreach (NeedleDataKind item in needleDataKinds)
            {
                // Kinds in ExplicitResetNeedleDataKinds are reset even while they are still on the
                // default, which gives this row its own copy of that array.
                if (this.usedNeedleData.ContainsKey(item) ||                                                    //"actual behaviour" for each set needledataKind
                    ExplicitResetNeedleDataKinds.Contains(item))                                                //+"additional behaviour" for certain datakinds 
                {
                    //but the datakind might need explicit strategy, too
                    switch (item)
                    {
                        case NeedleDataKind.NeedleActionFront:
                        {
                            //var default action is 'NOP', not '0', so set 'NOP'
                            if (this.GetOrDefault(item).GetWriteable() is INeedleDataNeedleActionRw writableAction)
                            {
                                writableAction[needleIndex] = NeedleActionId.Not;
                                this.Set(item, writableAction);
                            }
                            break;
                        }
                        case NeedleDataKind.NeedleActionRear:
                        {
                            //var default action is 'NOP', not '0', so set 'NOP' (shifted by racking)
                            if (this.GetOrDefault(item).GetWriteable() is INeedleDataNeedleActionRw writableAction)
                            {
                                writableAction[effectiveNeedleIndex] = NeedleActionId.Not;
                                this.Set(item, writableAction);
                            }
                            break;
                        }
                        case NeedleDataKind.ColorIndexFront:
                        {
                            if (this.GetOrDefault(item).GetWriteable() is INeedleDataColorIndexRw writableColorIndex)
                            {
                                writableColorIndex[needleIndex] = autoAdaptedDefaultColorIndexFront;
                                this.Set(item, writableColorIndex);
                            }
                            break;
                        }
                        case NeedleDataKind.ColorIndexRear:
                        {
                            if (this.GetOrDefault(item).GetWriteable() is INeedleDataColorIndexRw writableColorIndex)
                            {
                                writableColorIndex[effectiveNeedleIndex] = autoAdaptedDefaultColorIndexRear;
                                this.Set(item, writableColorIndex);
                            }
                            break;
                        }
                        // These kinds are derived or kept apart from needle content, so a needle
                        // reset leaves them alone.
                        case NeedleDataKind.VisualSymbol:
                        case NeedleDataKind.Selection:
                        // other version: case NeedleDataKind.GaugeOffsetYarnRunIn: (no such kind here)
                        // other version: case NeedleDataKind.GaugeOffsetYarnRunOut: (no such kind here)
                            //nop, otherwise there will be interferences  with next three cases,
                            continue;
                        // other version: case NeedleDataKind.RackingFront: (no such kind here)
                        // other version: case NeedleDataKind.VisualSymbolIdRear: (no such kind here)
                        // other version: case NeedleDataKind.NeedleInfoRear: (no such kind here)
                        // other version: case NeedleDataKind.StitchRear: (no such kind here)
                        // {
                            //data shifted by racking
                            // if (!UsedNeedleData.Contains(item))
                            // {
                                // continue;
                            // }

                            // var writable = this.GetOrDefault(item).GetWriteable();
                            // writable.SetEmptyAt(effectiveNeedleIndex);
                            // this.Set(item, writable);
                            // break;
                        // }
                        // Front symbol ids and any kind not named above are cleared at the
                        // unshifted index.
                        // other version: case NeedleDataKind.VisualSymbolIdFront: (no such kind here)
                        default:
                        {
                            //even if we *know that* only NeedleAction,RackingRear,ColorIndexFront,ColorIndexRear are supported,
                            //we enumerate all existing datakinds to ignore it in a backwards-compatible manner
                            if (!UsedNeedleData.Contains(item))
                            {
                                continue;                                                                                       //NOP
                            }

                            var writable = this.GetOrDefault(item).GetWriteable();
                            writable.SetEmptyAt(needleIndex);
                            this.Set(item, writable);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method sets all NeedleData values to the values of the default (RowData.DefaultNeedleData)
        /// <para>
        /// Semantics of ResetNeedleDataAt: 
        ///         - Setting the colors to 0 means the default colors are used, that may mean
        ///                                    the control program can control the yarn feeder (YF thingy)
        /// </para>
        /// </summary>
        /// <param name="needleIndex">Position in knitpattern</param>
        /// <param name="considerRacking">Shift needleIndex by RackingValue</param>
        public void ResetNeedleDataAt(ushort needleIndex, bool considerRacking = false)
        {
            // This resets every needle data kind at the needle.
            ResetNeedleDataAt(needleIndex, considerRacking, (NeedleDataKind[])Enum.GetValues(typeof(NeedleDataKind)));
        }

        /// <summary>
        /// Set ResetNeedleData - helper-fuction to clear several entries of NeedleData by a count value.
        /// </summary>
        /// <param name="needleIndex">Start-position for the function to start clearing.</param>
        /// <param name="count">The number of entries to clear.</param>
        /// <param name="considerRacking">Consider racking value for clearing...</param>
        /// <param name="needleDataKinds">Array of needle data kinds to delete...</param>
        public void ResetNeedleData(ushort needleIndex, int count, bool considerRacking, NeedleDataKind[] needleDataKinds)
        {
            //To make behaviour of 'empty' needles consistent across all jcp-masks, the jcp-Project(11) doesn't
            //set the needles color to a real value (0=not-color, 1..4 white,yellow,green,red), instead
            //it 'shrinks' the color indices, assuming that the actions of a needle left of the machine's
            //knit area will be ignored (ie: 'grey'/green colors are more or less ignored, 'red' color must be kept at final output )
            var isTomBeAutoAdaptedToDefaultColors = false /* this.State.PatternProject.ProjectKind == PatternProjectKind.JcpProject: other version, no such member here */;

            var autoAdaptedDefaultColorIndexFront = isTomBeAutoAdaptedToDefaultColors ? this.State.DefaultNeedleData.DefaultColorIndexFrontValue : Key16.Empty;
            var autoAdaptedDefaultColorIndexRear = isTomBeAutoAdaptedToDefaultColors ? this.State.DefaultNeedleData.DefaultColorIndexRearValue : Key16.Empty;

            // The rear start is clamped to 0. When the shift moves the start below zero, the rear
            // count is reduced by the needles that were cut off.
            int effectiveNeedleIndex = needleIndex;
            var effectiveCount = count;
            if (considerRacking)
            {
                var rackingValue = (IControlDataRackingRearValue)this.GetOrDefault(ControlDataKind.RackingRearValue);
                if (rackingValue.Value.HasValue)
                {
                    effectiveNeedleIndex -= rackingValue.Value.Value;
                }

                // The shifted range is clipped to the row's needles. For example, needleIndex 2
                // with racking 4 gives start 0 and count - 2; needleIndex 5 with racking -2 gives
                // start 7 and trims the count only where the range would pass the last needle.
                if (effectiveNeedleIndex < 0)
                {
                    effectiveCount = count + effectiveNeedleIndex;
                    effectiveNeedleIndex = 0;
                }
                effectiveCount = Math.Max(0, Math.Min(effectiveCount, this.State.NrOfNeedles - effectiveNeedleIndex));
            }

            foreach ( NeedleDataKind item in needleDataKinds )
            {
                if(  this.usedNeedleData.ContainsKey(item) ||                 //"actual behaviour" for each set needledataKind
                     ExplicitResetNeedleDataKinds.Contains(item) )             //+"additional behaviour" for certain datakinds 
                {

                    //but the datakind might need explicit strategy, too
                    switch (item)
                    {
                        case NeedleDataKind.NeedleActionFront:
                        {
                            // Front needle actions use the unshifted range needleIndex through
                            // needleIndex + count - 1.
                            if (this.GetOrDefault(item).GetWriteable() is INeedleDataNeedleActionRw writableAction)
                            {
                                for (var k = needleIndex; k < needleIndex + count; ++k)
                                    writableAction[k] = NeedleActionId.Not;
                                this.Set(item, writableAction);
                            }
                            break;
                        }

                        case NeedleDataKind.NeedleActionRear:
                        {
                            // The rear range uses the shifted and clamped start and the adjusted
                            // count.
                            if (this.GetOrDefault(item).GetWriteable() is INeedleDataNeedleActionRw writableAction)
                            {
                                for (var k = effectiveNeedleIndex; k < effectiveNeedleIndex + effectiveCount; ++k)
                                    writableAction[k] = NeedleActionId.Not;
                                this.Set(item, writableAction);
                            }
                            break;
                        }
                        case NeedleDataKind.ColorIndexFront:
                        {

                            if (this.GetOrDefault(item).GetWriteable() is INeedleDataColorIndexRw writableColorIndex)
                            {
                                for (var k = needleIndex; k < needleIndex + count; ++k)
                                    writableColorIndex[k] = autoAdaptedDefaultColorIndexFront;
                                this.Set(item, writableColorIndex);
                            }
                            break;
                        }

                        case NeedleDataKind.ColorIndexRear:
                        {
                            if (this.GetOrDefault(item).GetWriteable() is INeedleDataColorIndexRw writableColorIndex)
                            {
                                for (var k = effectiveNeedleIndex; k < effectiveNeedleIndex + effectiveCount; ++k)
                                    writableColorIndex[k] = autoAdaptedDefaultColorIndexRear;
                                this.Set(item, writableColorIndex);
                            }
                            break;
                        }

                        // other version: case NeedleDataKind.VisualSymbolIdFront: (no such kind here)
                        // {
                            // Front symbol ids are cleared over the racking-shifted range, unlike
                            // the other front kinds. In a JCP project they are set to the default
                            // symbol id instead of empty.
                            // if (this.GetOrDefault(item).GetWriteable() is INeedleDataSymbolIdRw writableSymbolId)
                            // {
                                // for (var k = effectiveNeedleIndex; k < effectiveNeedleIndex + effectiveCount; ++k)
                                    // if (isTomBeAutoAdaptedToDefaultColors)
                                    // {
                                        //kind of ArrowSymbole
                                        // writableSymbolId[k] = this.DefaultNeedleData.DefaultSymbolIdValue;
                                        
                                    // }
                                    // else
                                    // {
                                        // writableSymbolId.SetEmptyAt(k);
                                    // }
                                // this.Set(item, writableSymbolId);
                            // }
                            // break;
                        // }

                        // These kinds are skipped for the same reasons as in the single-needle
                        // reset.
                        case NeedleDataKind.VisualSymbol:                          //derived/computed needle data on the fly, only (and not deleted by meaningful needle datas)
                        case NeedleDataKind.Selection:                                  //selection is not part of the needle content
                        // other version: case NeedleDataKind.GaugeOffsetYarnRunIn: (no such kind here)
                        // other version: case NeedleDataKind.GaugeOffsetYarnRunOut: (no such kind here)
                            //nop, otherwise there will be interferences with the following cases, which use/change */+data from the underlying unsigned value
                            continue;
                        // Here RackingFront and VisualSymbolIdRear are cleared over the unshifted
                        // range, unlike in ResetNeedleDataAt, which shifts them.
                        // other version: case NeedleDataKind.RackingFront: (no such kind here)
                        // other version: case NeedleDataKind.VisualSymbolIdRear: (no such kind here)
                        default:
                        {
                            //even if we *know that* only NeedleAction,RackingRear,ColorIndexFront,ColorIndexRear are supported,
                            //we enumerate all existing datakinds to ignore it in a backwards-compatible manner
                            if (!UsedNeedleData.Contains(item))
                                continue;

                            var writable = this.GetOrDefault(item).GetWriteable();
                            // The loop counter is a ushort compared against an int bound. If
                            // needleIndex + count reaches 65536, the counter wraps around and the
                            // loop does not end.
                            for (ushort i = needleIndex; i < needleIndex + count; i++)
                                writable.SetEmptyAt(i);
                            this.Set(item, writable);
                            break;
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Set ResetNeedleData - helper-fuction to clear several entries of NeedleData by a count value.
        /// </summary>
        /// <param name="needleIndex">Start-position for the function to start clearing.</param>
        /// <param name="count">The number of entries to clear.</param>
        public void ResetNeedleData(ushort needleIndex, int count, bool considerRacking = false)
        {
            // This clears every needle data kind over the range.
            ResetNeedleData(needleIndex, count, considerRacking, (NeedleDataKind[])Enum.GetValues(typeof(NeedleDataKind)));
        }

        /// <summary>
        /// Here we set the needle data kind "kind" to the (mutable) buffer "dataArray" without 
        /// any further manipulation (e.g. <see cref="NeedleDataSelection" /> will be temporarily
        /// manipulated in <see cref="Set(NeedleDataKind,NeedleDataBase)" /> while the needle data
        /// is set).
        /// </summary>
        /// <param name="kind">The kind of needle data to set (<see cref="NeedleDataKind" />)</param>
        /// <param name="dataArray">The (mutable) buffer with the new needle needle data.</param>
        public void SetDirect(NeedleDataKind kind, INeedleDataBaseRw dataArray)
        {
            // Null or empty arrays are ignored, so this method can never remove an entry. It
            // records no undo task and no change report, and it does not set the rear racking
            // value.
            if (dataArray != null && dataArray.Length > 0)
            {
                this.usedNeedleData[kind] = (NeedleDataBase)dataArray;
                this.usedNeedleData[kind].IsModified = false;
            }

            // Unlike Set, this does not clear the needle action cache. Only the visual symbol
            // buffer is marked dirty.
            if (kind == NeedleDataKind.NeedleActionFront
                 || kind == NeedleDataKind.NeedleActionRear
                 || false /* kind == NeedleDataKind.VisualSymbolIdFront: other version, no such member here */)
            {
                this.isVisualSymbolBufferDirty = true;
            }
        }

        /// <summary>
        /// Store a new DataArray into the NeedleData of the RowData.
        /// </summary>
        /// <param name="kind">Enum of NeedleDataKind</param>
        public T Create<T>(NeedleDataKind kind) where T : INeedleDataBaseRw
        {
            // The (Default row's) result already is a copy we can work with...
            return (T)this.DefaultNeedleData.Get(kind).PhxClone();
        }

        /// <summary>
        /// Store a new DataArray into the NeedleData of the RowData.
        /// </summary>
        /// <param name="kind">Enum of NeedleDataKind</param>
        public INeedleDataBaseRw Create(NeedleDataKind kind)
        {
            // The (Default row's) result already is a copy we can work with...
            return this.DefaultNeedleData.Get(kind).PhxClone();
        }

        /// <summary>
        /// Test, if the passed NeedleData Kind doesn't have an 'own' Data and takes the 
        /// default needle data. 
        /// </summary>
        /// <param name="kind">NeedleData Kind</param>
        public bool IsDefault(NeedleDataKind kind)
        {
            // Arrays are stored in the Hashtable only if the are not totally empty
            return !this.usedNeedleData.ContainsKey(kind);
        }

        /// <summary>
        /// A stored own array still counts as default when its content reports IsDefault. IsDefault
        /// only checks whether an own entry exists.
        /// </summary>
        public bool IsDefaultWithBufferCheck(NeedleDataKind kind)
        {
            return !this.usedNeedleData.ContainsKey(kind) || this.usedNeedleData[kind].IsDefault;
        }
        #endregion
    }
}
