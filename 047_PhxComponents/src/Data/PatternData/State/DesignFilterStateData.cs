/*
 * Turns the current selection of a design state into a standalone copy, working as a filter state
 * layered over one DesignStateData. Pattern, project, machine and configuration lookups are
 * forwarded to that design state, which is held as the presenter. CopySelection scans the affected
 * rows and the columns to find the bounding rectangle of selected needles, whole rows, columns and
 * control data. It then creates a pattern element of that size and fills each row kind by kind
 * through two helper methods, one of which shifts values by the row's racking. Unselected needles
 * are made transparent, control data is copied, defaulted or made transparent per kind, column
 * control data is copied, and an IDelocalizer exports the element into the returned data contract.
 */
using JetBrains.Annotations;
using Phx.Components.Business.Localizing;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// State that copies a selection out of a DesignStateData. Its Save and Load do no work, and
    /// the debugger label shows the name of the single pattern reached through that design state.
    /// </summary>
    [DebuggerDisplay("DesignFilterStateData: {SinglePattern.Name}")]
    internal class DesignFilterStateData : StateDataBase, IDesignFilterStateData
    {
        /// <summary>
        /// Explicit interface view of the presenter. It returns the same object as the internal
        /// DesignState property, typed as the interface.
        /// </summary>
        IDesignStateData IDesignFilterStateData.DesignState
        {
            get
            {
                // Presenter is the base presenter cast with 'as', so this is null when the base
                // holds anything other than a DesignStateData.
                return Presenter;
            }
        }

        /// <summary>
        /// Maps each design column's ColumnId to its ColumnIndex. CopySelection rebuilds it from
        /// DesignState.Columns on every call before any row is copied, so helper lookups follow the
        /// current column layout. ToDictionary throws if two columns share an id.
        /// </summary>
        private Dictionary<uint, int> columnIdToIndexCache = new();
        
        /// <summary>
        /// Stores the design state as presenter and reuses its raster-view colour and settings
        /// object for this state. The explicit cast throws InvalidCastException if that object is
        /// not a ColorsAndSettingsForRasterViewsData.
        /// </summary>
        public DesignFilterStateData(DesignStateData designState) : base()
        {
            // Set before the cast below so the base presenter is in place even if that cast
            // throws.
            Presenter = designState;

            colorsAndSettingsForRasterViews = (ColorsAndSettingsForRasterViewsData)designState.ColorsAndSettingsForRasterViews;
        }

        public DesignFilterStateKind DesignFilterStateKind { get; set; }

        /// <summary>
        /// The NotNull annotation is only a promise. The value is the 'as' cast in Presenter, so a
        /// presenter of another type makes every lookup below that goes through DesignState fail
        /// with NullReferenceException.
        /// </summary>
        [NotNull]
        internal DesignStateData DesignState
        {
            get
            {
                return Presenter;
            }
        }

        /// <summary>
        /// Interface form of SinglePattern. It forwards to the design state's single pattern, the
        /// same object the internal property returns.
        /// </summary>
        ISinglePatternData ISinglePatternStateDataBase.SinglePattern
        {
            get
            {
                return DesignState.SinglePattern;
            }
        }

        /// <summary>
        /// Typed access to the design state's single pattern. TemporaryFileName and the form-data
        /// export at the end of CopySelection both read it.
        /// </summary>
        [NotNull]
        internal SinglePatternData SinglePattern
        {
            get
            {
                return DesignState.SinglePattern;
            }
        }

        /// <summary>
        /// Fixed kind for this state. CopySelection writes it into the copied element's metadata as
        /// SourceStateKind.
        /// </summary>
        public override StateKind StateKind
        {
            get
            {
                return StateKind.DesignFilter;
            }
        }

        /// <summary>
        /// Hides the base Presenter with a typed view. The getter uses 'as' and yields null for any
        /// other presenter type. The setter writes the base property, so both views always refer to
        /// the same object.
        /// </summary>
        internal new DesignStateData Presenter
        {
            get
            {
                return base.Presenter as DesignStateData;
            }

            set
            {
                base.Presenter = value;
            }
        }

        public override bool IsStateKw
        {
            get
            {
                return false /* PatternProject.ProjectKind == PatternProjectKind.Knitting: other version, no such member here */;
            }
        }

        /// <summary>
        /// Comes from the design state. The three Find*DataPresenter methods below read their
        /// collections from it, and CopySelection copies its metadata id into the result.
        /// </summary>
        internal override PatternProjectData PatternProject
        {
            get
            {
                return DesignState.PatternProject;
            }
        }

        /// <summary>
        /// Machine lookup is handed to the design state rather than answered here.
        /// </summary>
        public override IMachineData FindMachineData()
        {
            return DesignState.FindMachineData();
        }

        /// <summary>
        /// Configuration lookup is likewise answered by the design state.
        /// </summary>
        public override IConfigurationData FindConfigurationData()
        {
            return DesignState.FindConfigurationData();
        }

        /// <summary>
        /// These three lookups return the project-wide collections unchanged; nothing in them is
        /// narrowed by this state's selection.
        /// </summary>
        public override IModuleCollection FindModulesDataPresenter()
        {
            return PatternProject.ModuleCollection;
        }

        public override IColorArrangementCollection FindColorArrangementDataPresenter()
        {
            return PatternProject.ColorArrangementCollection;
        }

        public override IModuleArrangementCollection FindModuleArrangementDataPresenter()
        {
            return PatternProject.ModuleArrangementCollection;
        }

        /// <summary>
        /// Builds a data contract from the current selection. affectedRows is indexed in step with
        /// row positions, and each entry is cast to RowData, which throws if it is another type.
        /// cdInclude limits which control data kinds are copied. withRacking enables shifting of
        /// the rear kinds by each row's racking value. Returns null when nothing is selected.
        /// </summary>
        public override IDataContract CopySelection(IRowData[] affectedRows, ControlDataKind[] cdInclude, bool withRacking)
        {
            if(!IsSelected)
            {
                return null;
            }

            // Sentinels: -1 means no row has been found yet, and MaxValue/MinValue mean no needle
            // range has been found. Later code checks for exactly these values.
            var yMin = -1;
            var yMax = -1;
            var xMin = Int32.MaxValue;
            var xMax = Int32.MinValue;
            var columnsSelected = false;
            var allSelectedControlDataKinds = new HashSet<ControlDataKind>();
            // Set only by whole-row selection; a needle-only selection leaves it false.
            var somethingSelected = false;
            var forceCopy = false;
            // Kinds added to every row that has selected needles, a whole-row selection or
            // selected columns. This makes the row's rear racking value travel with needle data
            // that was shifted by it.
            ControlDataKind[] forcedCdInclude = [ /* ControlDataKind.RackingFront, (other version: no such kind here) */ ControlDataKind.RackingRearValue ];

            //Find selection borders
            for(int i = 0; i < affectedRows.Length; i++)
            {
                // A whole selected row takes the full needle width. It also sets
                // somethingSelected, which later pulls all of cdInclude into the copied control
                // data kinds.
                var rowDesignFilterState = (RowData)affectedRows[i];
                if(rowDesignFilterState.IsRowSelected)
                {
                    // The first row that contributes fixes yMin. Every later contributing row
                    // moves yMax, so rows in between are included even if they hold no selection.
                    if(yMin == -1)
                    {
                        yMin = i;
                    }
                    yMax = i;
                    // These are assignments, not Min/Max, so a whole-row selection widens x to
                    // 0..NrOfNeedles-1. Example: row 2 selects needles 4..7 and row 5 is fully
                    // selected with 20 needles. That gives x 0..19 and y 2..5, a 20 by 4 element.
                    xMin = 0;
                    xMax = NrOfNeedles - 1;
                    somethingSelected = true;
                }
                else if(!rowDesignFilterState.IsDefault(NeedleDataKind.Selection))
                {
                    // A row with a non-default selection buffer contributes only if at least one
                    // needle carries the Selection flag. Other flag values in the buffer do not
                    // count.
                    var selection = rowDesignFilterState.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
                    if(selection.Occurrences.Any(o => o.HasFlag(SelectionKind.Selection)))
                    {
                        if(yMin == -1)
                        {
                            yMin = i;
                        }
                        yMax = i;
                        // The value found first carries the Selection flag and every earlier value
                        // does not, so IndexOf returns that needle's position. LastIndexOf works
                        // the same way from the end. Example: flags at 3 and 6 give xMin at most 3
                        // and xMax at least 6.
                        xMin = Math.Min(xMin, selection.IndexOf(selection.FirstOrDefault(s => s.HasFlag(SelectionKind.Selection))));
                        xMax = Math.Max(xMax, selection.LastIndexOf(selection.LastOrDefault(s => s.HasFlag(SelectionKind.Selection))));
                    }
                }
                // Selected control data widens only the row range, not the needle range. The
                // selected kinds are collected for the kind filtering further down.
                if(rowDesignFilterState.ControlDataSelections[SelectionKind.Selection].Count > 0)
                {
                    if(yMin == -1)
                    {
                        yMin = i;
                    }
                    yMax = i;
                    allSelectedControlDataKinds.UnionWith(rowDesignFilterState.ControlDataSelections[SelectionKind.Selection]);
                }
            }

            // Checked after the rows, so a selected column overrides the row range with the full
            // 0..affectedRows.Length-1 and widens x to include the column index.
            for(int i = 0; i < columns.Count; i++)
            {
                if(columns[i].IsColumnSelected)
                {
                    yMin = 0;
                    yMax = affectedRows.Length - 1;
                    xMin = Math.Min(xMin, i);
                    xMax = Math.Max(xMax, i);
                    columnsSelected = true;
                }
            }

            // No needle, row or column widened x, so only control data was selected. The copy is
            // then one needle wide. Example: control data selected on rows 3..5 gives a 1 by 3
            // element.
            if(xMin == Int32.MaxValue && xMax == Int32.MinValue)
            {
                xMin = 0;
                xMax = 0;
            }

            // New element taken from the project's pattern element collection; it is filled here
            // and exported at the end.
            var patternElement = PatternProject.PatternElementCollection.CreatePatternElement();

            // Inclusive bounds, so xMin 4 and xMax 7 give 4 needles, and yMin 2 and yMax 5 give 4
            // rows.
            var newNrOfNeedles = xMax - xMin + 1;
            var newNrOfRows = yMax - yMin + 1;
            var patterningFilter = false;
            var purlingFilter = false;
            var stepSize = 0;

            if(false /* (this.DesignFilterStateKind & DesignFilterStateKind.PatterningOnly) == DesignFilterStateKind.PatterningOnly: other version, no such member here */)
            {
                patterningFilter = true;
                newNrOfNeedles = newNrOfNeedles * 2;
                stepSize = -1;
            }
            else if(false /* (this.DesignFilterStateKind & DesignFilterStateKind.PurlingOnly) == DesignFilterStateKind.PurlingOnly: other version, no such member here */)
            {
                purlingFilter = true;
                newNrOfNeedles = newNrOfNeedles * 2;
                stepSize = 1;
            }

            // Arguments are needle count first, row count second.
            patternElement.CreatePatternElement(newNrOfNeedles, newNrOfRows);

            // The element starts from this state's needle defaults. Its default buffers are then
            // sized to the element's own needle count, not the source width.
            patternElement.StateData.DefaultNeedleData.InitFrom(defaultNeedleData, false);
            patternElement.StateData.DefaultNeedleData.AllocDefaultBuffers(patternElement.StateData.NrOfNeedles);

            // Marks the element as produced by a copy from this state's kind; the exported
            // contract carries this along.
            patternElement.MetaData.Source = PatternElementSource.CopyOperation;
            patternElement.MetaData.SourceStateKind = StateKind;

            // Only a whole-row selection adds cdInclude here; needle-only selections do not.
            if(somethingSelected)
            {
                allSelectedControlDataKinds.UnionWith(cdInclude);
            }

            // Rebuilt per call so the helper lookups match the design state's columns at copy
            // time.
            columnIdToIndexCache = DesignState.Columns.ToDictionary(_Key => _Key.ColumnId, _Value => _Value.ColumnIndex);

            // With no selected kind left, every ControlDataKind value is copied, and forceCopy
            // records that in the result's metadata.
            if(!allSelectedControlDataKinds.Any())
            {
                forceCopy = true;

                // copy all ControlData
                allSelectedControlDataKinds = Enum.GetValues(typeof(ControlDataKind)).OfType<ControlDataKind>().ToHashSet();
            }
            else
            {
                // Keeps only kinds also listed in cdInclude. Example: row kinds {A,B} and
                // cdInclude {B,C} give {B}; with a whole row also selected, {A,B,C} intersected
                // gives {B,C}.
                allSelectedControlDataKinds = allSelectedControlDataKinds.Intersect(cdInclude).ToHashSet();
            }

            // Sets the element's row defaults. Each kind the element supports is either reset to
            // the global default or marked transparent.
            foreach(var controlDataKind in patternElement.StateData.GetAllKindsOfControlDataForRows)
            {
                switch(controlDataKind)
                {
                    // other version: case ControlDataKind.Color: (no such kind here)
                        // break;

                    // other version: case ControlDataKind.PatterningFront: (no such kind here)
                    // other version: case ControlDataKind.PatterningRear: (no such kind here)
                        // break;

                    default:
                        // Chosen kinds get a writeable copy of the global default. All other kinds
                        // are made transparent, so they leave target data alone when the element
                        // is laid over it.
                        if(allSelectedControlDataKinds.Any() && allSelectedControlDataKinds.Contains(controlDataKind))
                        {
                            patternElement.StateData.DefaultControlData.Set(Data.PatternData.DefaultControlData.Get(controlDataKind).GetWriteable());
                        }
                        else
                        {
                            patternElement.StateData.DefaultControlData.Defaults[controlDataKind].IsTransparent = true;
                        }
                        break;
                }
            }

            // Kept in a local so every row of this copy uses the same racking choice.
            var actualWithRacking = withRacking;

            for(int y = yMin; y <= yMax; y++)
            {
                var rowDesignFilterState = (RowData)affectedRows[y];
                var newRow = patternElement.StateData.GetRowByIndex(y - yMin);
                // Uses the row's rear racking value, or 0 when the value is null or racking is
                // off. Example: a value of 2 moves the rear kinds in the racking helper by two
                // needles.
                var racking = actualWithRacking ? rowDesignFilterState.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0 : 0;

                // Element rows are indexed from 0, so source row y maps to y - yMin; a missing
                // element row is skipped.
                if(newRow != null)
                {
                    // A whole-row selection is treated as if every needle in the row were
                    // selected.
                    var clearOldSelection = rowDesignFilterState.IsRowSelected;

                    // Rows with selected needles, selected columns or a whole-row selection copy
                    // their needle data. Other rows inside the range become fully transparent in
                    // the else branch.
                    if(!rowDesignFilterState.IsDefault(NeedleDataKind.Selection) || columnsSelected || clearOldSelection)
                    {
                        INeedleDataSelection newSelection;

                        // Builds an effective selection where selected columns, or every column
                        // for a whole-row selection, also carry the Selection flag. It starts from
                        // a writeable copy of the row's selection.
                        if(columnsSelected || clearOldSelection)
                        {
                            var tempSelection = rowDesignFilterState.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).GetWriteable();
                            for(int x = 0; x < columns.Count; x++)
                            {
                                if(columns[x].IsColumnSelected || clearOldSelection)
                                {
                                    // The OR keeps any other flags on the needle. The column index
                                    // is used as the needle index, so columns and needles are
                                    // taken to line up one to one.
                                    tempSelection[x] = tempSelection[x] | SelectionKind.Selection;
                                }
                            }
                            newSelection = (INeedleDataSelection)tempSelection;
                        }
                        else
                        {
                            // Without columns or a whole row, the row's own selection decides
                            // which needles are copied.
                            newSelection = rowDesignFilterState.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
                        }

                        // Only needle data the row actually uses is visited, and only the kinds
                        // with a case below are copied. StitchLengthSecondRear,
                        // SystemModificationRear and NeedleActionRear go through the racking
                        // helper; all the others go through the plain helper.
                        foreach(var needleDataKind in rowDesignFilterState.UsedNeedleData)
                        {
                            switch(needleDataKind)
                            {
                                // other version: case NeedleDataKind.UserByteFront: (no such kind here)
                                // other version: case NeedleDataKind.UserByteRear: (no such kind here)
                                // other version: case NeedleDataKind.UserByteMask: (no such kind here)
                                    // var byteValuePre = (rowDesignFilterState.GetOrDefault(needleDataKind) as NeedleDataBase<byte>);
                                    // var byteValues = CopySelectionAreaHelper_DesignFilterState(newSelection, byteValuePre, xMin, xMax, rowDesignFilterState);
                                    // newRow.Set(needleDataKind, (INeedleDataBaseRw)NeedleDataBase<byte>.Create(needleDataKind, byteValues, (byte)defaultNeedleData.GetDefaultValue(needleDataKind)));
                                    // break;

                                case NeedleDataKind.RowLayer:
                                    // Each case reads the row's buffer as NeedleDataBase of the
                                    // kind's value type, cuts it to xMin..xMax through the helper,
                                    // and stores a new buffer whose fill value is this state's
                                    // default for that kind.
                                    var kwLayerPre = (rowDesignFilterState.GetOrDefault(needleDataKind) as NeedleDataBase<KwLayer>);
                                    var kwLayerValues = CopySelectionAreaHelper_DesignFilterState(newSelection, kwLayerPre, xMin, xMax, rowDesignFilterState);
                                    newRow.Set(needleDataKind, (INeedleDataBaseRw)NeedleDataBase<KwLayer>.Create(needleDataKind, kwLayerValues, (KwLayer)defaultNeedleData.GetDefaultValue(needleDataKind)));
                                    break;

                                case NeedleDataKind.FormFlags:
                                // other version: case NeedleDataKind.FormFlagsPhysical: (no such kind here)
                                    var formFlagTmp = (rowDesignFilterState.GetOrDefault(needleDataKind) as NeedleDataBase<FormFlags>);
                                    var formFlagValues = CopySelectionAreaHelper_DesignFilterState(newSelection, formFlagTmp, xMin, xMax, rowDesignFilterState);
                                    newRow.Set(needleDataKind, (INeedleDataBaseRw)NeedleDataBase<FormFlags>.Create(needleDataKind, formFlagValues, (FormFlags)defaultNeedleData.GetDefaultValue(needleDataKind)));
                                    break;

                                case NeedleDataKind.StitchLengthSecondFront:
                                    var stitchLenFrontPre = (rowDesignFilterState.GetOrDefault(needleDataKind) as NeedleDataBase<StitchLengthSecondKind>);
                                    var stitchLenFrontValues = CopySelectionAreaHelper_DesignFilterState(newSelection, stitchLenFrontPre, xMin, xMax, rowDesignFilterState);
                                    newRow.Set(needleDataKind, (INeedleDataBaseRw)NeedleDataBase<StitchLengthSecondKind>.Create(needleDataKind, stitchLenFrontValues, (StitchLengthSecondKind)defaultNeedleData.GetDefaultValue(needleDataKind)));
                                    break;

                                case NeedleDataKind.StitchLengthSecondRear:
                                    var stitchLenRearPre = (rowDesignFilterState.GetOrDefault(needleDataKind) as NeedleDataBase<StitchLengthSecondKind>);
                                    // Rear kind: values are read shifted by the row's racking
                                    // before they are cut to the copied range.
                                    var stitchLenRearValues = CopySelectionAreaHelperWithRacking_DesignFilterState(newSelection, stitchLenRearPre, xMin, xMax, racking, rowDesignFilterState);
                                    newRow.Set(needleDataKind, (INeedleDataBaseRw)NeedleDataBase<StitchLengthSecondKind>.Create(needleDataKind, stitchLenRearValues, (StitchLengthSecondKind)defaultNeedleData.GetDefaultValue(needleDataKind)));
                                    break;

                                // other version: case NeedleDataKind.KeyFront: (no such kind here)
                                    // var keyFrontPre = (rowDesignFilterState.GetOrDefault(needleDataKind) as NeedleDataBase<Key16>);
                                    // var keyFrontValues = CopySelectionAreaHelper_DesignFilterState(newSelection, keyFrontPre, xMin, xMax, rowDesignFilterState);
                                    // newRow.Set(needleDataKind, (INeedleDataBaseRw)NeedleDataBase<Key16>.Create(needleDataKind, keyFrontValues, (Key16)defaultNeedleData.GetDefaultValue(needleDataKind)));
                                    // break;

                                // other version: case NeedleDataKind.KeyRear: (no such kind here)
                                    // var keyRearPre = (rowDesignFilterState.GetOrDefault(needleDataKind) as NeedleDataBase<Key16>);
                                    // var keyRearValues = CopySelectionAreaHelperWithRacking_DesignFilterState(newSelection, keyRearPre, xMin, xMax, racking, rowDesignFilterState);
                                    // newRow.Set(needleDataKind, (INeedleDataBaseRw)NeedleDataBase<Key16>.Create(needleDataKind, keyRearValues, (Key16)defaultNeedleData.GetDefaultValue(needleDataKind)));
                                    // break;

                                case NeedleDataKind.Transparency:
                                    // Copied here like any other kind, but the transparency pass
                                    // after this loop then overwrites the entries of unselected
                                    // needles.
                                    var transparencyPre = (rowDesignFilterState.GetOrDefault(needleDataKind) as NeedleDataBase<NeedleTransparency>);
                                    var transparencyValues = CopySelectionAreaHelper_DesignFilterState(newSelection, transparencyPre, xMin, xMax, rowDesignFilterState);
                                    newRow.Set(needleDataKind, (INeedleDataBaseRw)NeedleDataBase<NeedleTransparency>.Create(needleDataKind, transparencyValues, (NeedleTransparency)defaultNeedleData.GetDefaultValue(needleDataKind)));
                                    break;

                                // other version: case NeedleDataKind.AllocationIdFront: (no such kind here)
                                // other version: case NeedleDataKind.AllocationIdFrontPhysical: (no such kind here)
                                    // var allocationIdFrontPre = (rowDesignFilterState.GetOrDefault(needleDataKind) as NeedleDataBase<NeedleAllocationId>);
                                    // var allocationIdFrontValues = CopySelectionAreaHelper_DesignFilterState(newSelection, allocationIdFrontPre, xMin, xMax, rowDesignFilterState);
                                    // newRow.Set(needleDataKind, (INeedleDataBaseRw)NeedleDataBase<NeedleAllocationId>.Create(needleDataKind, allocationIdFrontValues, (NeedleAllocationId)defaultNeedleData.GetDefaultValue(needleDataKind)));
                                    // break;

                                // other version: case NeedleDataKind.AllocationIdRear: (no such kind here)
                                // other version: case NeedleDataKind.AllocationIdRearPhysical: (no such kind here)
                                    // var allocationIdRearPre = (rowDesignFilterState.GetOrDefault(needleDataKind) as NeedleDataBase<NeedleAllocationId>);
                                    // var allocationIdRearValues = CopySelectionAreaHelperWithRacking_DesignFilterState(newSelection, allocationIdRearPre, xMin, xMax, racking, rowDesignFilterState);
                                    // newRow.Set(needleDataKind, (INeedleDataBaseRw)NeedleDataBase<NeedleAllocationId>.Create(needleDataKind, allocationIdRearValues, (NeedleAllocationId)defaultNeedleData.GetDefaultValue(needleDataKind)));
                                    // break;

                                case NeedleDataKind.SystemModificationFront:
                                    var systemModFrontPre = (rowDesignFilterState.GetOrDefault(needleDataKind) as NeedleDataBase<SystemModificationKind>);
                                    var systemModFrontValues = CopySelectionAreaHelper_DesignFilterState(newSelection, systemModFrontPre, xMin, xMax, rowDesignFilterState);
                                    newRow.Set(needleDataKind, (INeedleDataBaseRw)NeedleDataBase<SystemModificationKind>.Create(needleDataKind, systemModFrontValues, (SystemModificationKind)defaultNeedleData.GetDefaultValue(needleDataKind)));
                                    break;

                                case NeedleDataKind.SystemModificationRear:
                                    var systemModRearPre = (rowDesignFilterState.GetOrDefault(needleDataKind) as NeedleDataBase<SystemModificationKind>);
                                    var systemModRearValues = CopySelectionAreaHelperWithRacking_DesignFilterState(newSelection, systemModRearPre, xMin, xMax, racking, rowDesignFilterState);
                                    newRow.Set(needleDataKind, (INeedleDataBaseRw)NeedleDataBase<SystemModificationKind>.Create(needleDataKind, systemModRearValues, (SystemModificationKind)defaultNeedleData.GetDefaultValue(needleDataKind)));
                                    break;

                                // Common cases

                                // other version: case NeedleDataKind.RenapierFront: (no such kind here)
                                // other version: case NeedleDataKind.RenapierRear: (no such kind here)
                                // other version: case NeedleDataKind.RenapiersMask: (no such kind here)
                                    // var tmp1 = (rowDesignFilterState.GetOrDefault(needleDataKind) as NeedleDataBase<KeKey16>);
                                    // var values1 = CopySelectionAreaHelper_DesignFilterState(newSelection, tmp1, xMin, xMax, rowDesignFilterState);
                                    // newRow.Set(needleDataKind, (NeedleDataBase)NeedleDataBase<KeKey16>.Create(needleDataKind, values1, (KeKey16)defaultNeedleData.GetDefaultValue(needleDataKind)));
                                    // break;
                                    
                                // other version: case NeedleDataKind.C: (no such kind here)
                                    // var tmp2 = (rowDesignFilterState.GetOrDefault(needleDataKind) as NeedleDataBase<Key16>);
                                    // var values2 = CopySelectionAreaHelper_DesignFilterState(newSelection, tmp2, xMin, xMax, rowDesignFilterState);
                                    // newRow.Set(needleDataKind, (NeedleDataBase)NeedleDataBase<Key16>.Create(needleDataKind, values2, (Key16)defaultNeedleData.GetDefaultValue(needleDataKind)));
                                    // break;
                                    
                                // other version: case NeedleDataKind.CRacking: (no such kind here)
                                    // var tmp3 = (rowDesignFilterState.GetOrDefault(needleDataKind) as NeedleDataBase<Key16>);
                                    // var values3 = CopySelectionAreaHelperWithRacking_DesignFilterState(newSelection, tmp3, xMin, xMax, racking, rowDesignFilterState);
                                    // newRow.Set(needleDataKind, (NeedleDataBase)NeedleDataBase<Key16>.Create(needleDataKind, values3, (Key16)defaultNeedleData.GetDefaultValue(needleDataKind)));
                                    // break;
                                
                                // other version: case NeedleDataKind.Compass: (no such kind here)
                                    // var tmp4 = (rowDesignFilterState.GetOrDefault(needleDataKind) as NeedleDataBase<int>);
                                    // var values4 = CopySelectionAreaHelper_DesignFilterState(newSelection, tmp4, xMin, xMax, rowDesignFilterState);
                                    // newRow.Set(needleDataKind, (NeedleDataBase)NeedleDataBase<int>.Create(needleDataKind, values4, (int)defaultNeedleData.GetDefaultValue(needleDataKind)));
                                    // break;
                                
                                // other version: case NeedleDataKind.J: (no such kind here)
                                    // var tmp5 = (rowDesignFilterState.GetOrDefault(needleDataKind) as NeedleDataBase<JKey16>);
                                    // var values5 = CopySelectionAreaHelper_DesignFilterState(newSelection, tmp5, xMin, xMax, rowDesignFilterState);
                                    // newRow.Set(needleDataKind, (NeedleDataBase)NeedleDataBase<JKey16>.Create(needleDataKind, values5, (JKey16)defaultNeedleData.GetDefaultValue(needleDataKind)));
                                    // break;
                                
                                // other version: case NeedleDataKind.KeyUpper: (no such kind here)
                                    // var tmp6 = (rowDesignFilterState.GetOrDefault(needleDataKind) as NeedleDataBase<Key16>);
                                    // var values6 = CopySelectionAreaHelper_DesignFilterState(newSelection, tmp6, xMin, xMax, rowDesignFilterState);
                                    // newRow.Set(needleDataKind, (NeedleDataBase)NeedleDataBase<Key16>.Create(needleDataKind, values6, (Key16)defaultNeedleData.GetDefaultValue(needleDataKind)));
                                    // break;
                                
                                // other version: case NeedleDataKind.KeyUpperRacking: (no such kind here)
                                    // var tmp7 = (rowDesignFilterState.GetOrDefault(needleDataKind) as NeedleDataBase<Key16>);
                                    // var values7 = CopySelectionAreaHelperWithRacking_DesignFilterState(newSelection, tmp7, xMin, xMax, racking, rowDesignFilterState);
                                    // newRow.Set(needleDataKind, (NeedleDataBase)NeedleDataBase<Key16>.Create(needleDataKind, values7, (Key16)defaultNeedleData.GetDefaultValue(needleDataKind)));
                                    // break;
                                
                                // other version: case NeedleDataKind.KeyFrontUnified: (no such kind here)
                                // other version: case NeedleDataKind.KeyFrontMillingUnified: (no such kind here)
                                // other version: case NeedleDataKind.KeyRearUnified: (no such kind here)
                                // other version: case NeedleDataKind.KeyRearMillingUnified: (no such kind here)
                                    // var tmp8 = (rowDesignFilterState.GetOrDefault(needleDataKind) as NeedleDataBase<Key16>);
                                    // var values8 = CopySelectionAreaHelper_DesignFilterState(newSelection, tmp8, xMin, xMax, rowDesignFilterState);
                                    // newRow.Set(needleDataKind, (NeedleDataBase)NeedleDataBase<Key16>.Create(needleDataKind, values8, (Key16)defaultNeedleData.GetDefaultValue(needleDataKind)));
                                    // break;
                                
                                // other version: case NeedleDataKind.O: (no such kind here)
                                // other version: case NeedleDataKind.P: (no such kind here)
                                // other version: case NeedleDataKind.Q: (no such kind here)
                                    // var tmp9 = (rowDesignFilterState.GetOrDefault(needleDataKind) as NeedleDataBase<Key16>);
                                    // var values9 = CopySelectionAreaHelper_DesignFilterState(newSelection, tmp9, xMin, xMax, rowDesignFilterState);
                                    // newRow.Set(needleDataKind, (NeedleDataBase)NeedleDataBase<Key16>.Create(needleDataKind, values9, (Key16)defaultNeedleData.GetDefaultValue(needleDataKind)));
                                    // break;
                                    
                                // other version: case NeedleDataKind.NeedleColorFront: (no such kind here)
                                // other version: case NeedleDataKind.NeedleColorRear: (no such kind here)
                                // other version: case NeedleDataKind.SourceNeedlePhysical: (no such kind here)
                                case NeedleDataKind.SourceNeedle:
                                // other version: case NeedleDataKind.YarnColor: (no such kind here)
                                    var tmp10 = (rowDesignFilterState.GetOrDefault(needleDataKind) as NeedleDataBase<ushort>);
                                    var values10 = CopySelectionAreaHelper_DesignFilterState(newSelection, tmp10, xMin, xMax, rowDesignFilterState);
                                    // Source needle numbers are ushort values and are copied
                                    // unshifted.
                                    newRow.Set(needleDataKind, (NeedleDataBase)NeedleDataBase<ushort>.Create(needleDataKind, values10, (ushort)defaultNeedleData.GetDefaultValue(needleDataKind)));
                                    break;

                                // other version: case NeedleDataKind.NeedleUid: (no such kind here)
                                // other version: case NeedleDataKind.SourceRowPhysical: (no such kind here)
                                case NeedleDataKind.SourceRow:
                                    var tmp17 = (rowDesignFilterState.GetOrDefault(needleDataKind) as NeedleDataBase<uint>);
                                    var values17 = CopySelectionAreaHelper_DesignFilterState(newSelection, tmp17, xMin, xMax, rowDesignFilterState);
                                    // Source row ids are uint values and are copied unshifted.
                                    newRow.Set(needleDataKind, (NeedleDataBase)NeedleDataBase<uint>.Create(needleDataKind, values17, (uint)defaultNeedleData.GetDefaultValue(needleDataKind)));
                                    break;
                                
                                case NeedleDataKind.NeedleRangeMarks:
                                    var tmp18 = (rowDesignFilterState.GetOrDefault(needleDataKind) as NeedleDataBase<NeedleRangeMark>);
                                    var values18 = CopySelectionAreaHelper_DesignFilterState(newSelection, tmp18, xMin, xMax, rowDesignFilterState);
                                    newRow.Set(needleDataKind, (NeedleDataBase)NeedleDataBase<NeedleRangeMark>.Create(needleDataKind, values18, (NeedleRangeMark)defaultNeedleData.GetDefaultValue(needleDataKind)));
                                    break;
                                
                                case NeedleDataKind.NeedleActionFront:
                                    var tmp19 = (rowDesignFilterState.GetOrDefault(needleDataKind) as NeedleDataBase<NeedleActionId>);
                                    var values19 = CopySelectionAreaHelper_DesignFilterState(newSelection, tmp19, xMin, xMax, rowDesignFilterState);
                                    newRow.Set(needleDataKind, (NeedleDataBase)NeedleDataBase<NeedleActionId>.Create(needleDataKind, values19, (NeedleActionId)defaultNeedleData.GetDefaultValue(needleDataKind)));
                                    break;

                                case NeedleDataKind.NeedleActionRear:
                                    var tmp20 = (rowDesignFilterState.GetOrDefault(needleDataKind) as NeedleDataBase<NeedleActionId>);
                                    // Rear needle actions follow the racking shift, matching the
                                    // other rear kinds.
                                    var values20 = CopySelectionAreaHelperWithRacking_DesignFilterState(newSelection, tmp20, xMin, xMax, racking, rowDesignFilterState);
                                    newRow.Set(needleDataKind, (NeedleDataBase)NeedleDataBase<NeedleActionId>.Create(needleDataKind, values20, (NeedleActionId)defaultNeedleData.GetDefaultValue(needleDataKind)));
                                    break;
                                
                                case NeedleDataKind.SymbolId:
                                    var tmp21 = (rowDesignFilterState.GetOrDefault(needleDataKind) as NeedleDataBase<SymbolId>);
                                    var values21 = CopySelectionAreaHelper_DesignFilterState(newSelection, tmp21, xMin, xMax, rowDesignFilterState);
                                    newRow.Set(needleDataKind, (NeedleDataBase)NeedleDataBase<SymbolId>.Create(needleDataKind, values21, (SymbolId)defaultNeedleData.GetDefaultValue(needleDataKind)));
                                    break;
                                
                                case NeedleDataKind.WarpRotation:
                                    var tmp22 = (rowDesignFilterState.GetOrDefault(needleDataKind) as NeedleDataBase<WarpRotationKind>);
                                    var values22 = CopySelectionAreaHelper_DesignFilterState(newSelection, tmp22, xMin, xMax, rowDesignFilterState);
                                    newRow.Set(needleDataKind, (NeedleDataBase)NeedleDataBase<WarpRotationKind>.Create(needleDataKind, values22, (WarpRotationKind)defaultNeedleData.GetDefaultValue(needleDataKind)));
                                    break;
                            }
                        }

                        // Adjust transparency of the pattern element.
                        var newTransparency = newRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                        {
                            // Runs after the kind loop so it wins over any copied transparency.
                            // Each source needle x maps to element index newX starting at 0.
                            // Example: with xMin 4, an unselected needle 6 marks element index 2
                            // as NotKnitNextRowPut.
                            for(int x = xMin, newX = patterningFilter ? 1 : 0; x <= xMax; x++, newX += (patterningFilter || purlingFilter) ? 2 : 1)
                            {
                                if(newSelection[x] == SelectionKind.None)
                                {
                                    newTransparency[newX] = NeedleTransparency.NotKnitNextRowPut;
                                    newTransparency[newX + stepSize] = NeedleTransparency.NotKnitNextRowPut;
                                }
                            }
                            // The writeable buffer is a separate object, so it has to be stored
                            // back for the change to take effect.
                            newRow.Set(NeedleDataKind.Transparency, newTransparency);
                        }
                    }
                    else
                    {
                        // A row inside the range with no needle, column or whole-row selection is
                        // kept for its position but made transparent across its whole width.
                        var newTransparency = newRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                        for(int x = patterningFilter ? 1 : 0; x < newTransparency.Length; x += (patterningFilter || purlingFilter) ? 2 : 1 )
                        {
                            newTransparency[x] = NeedleTransparency.NotKnitNextRowPut;
                            newTransparency[x + stepSize] = NeedleTransparency.NotKnitNextRowPut;
                        }
                        newRow.Set(NeedleDataKind.Transparency, newTransparency);
                    }

                    // Per-row copy of the kinds, so adding the forced kinds below does not change
                    // the set shared by later rows.
                    var usedCdKinds = allSelectedControlDataKinds.ToHashSet();

                    // Looks at the raw row selection, not the effective one built above. Column
                    // selection is covered separately in the next test.
                    var somethingSelectedLocal = rowDesignFilterState.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).Occurrences.Any(_Value => ((_Value & SelectionKind.Selection) != 0));

                    if(rowDesignFilterState.IsRowSelected || somethingSelectedLocal || columnsSelected)
                    {
                        usedCdKinds.UnionWith(forcedCdInclude);
                    }

                    if(rowDesignFilterState.IsRowSelected)
                    {
                        newRow.IsDesignRow = rowDesignFilterState.IsDesignRow;
                    }
                    
                    // The visual row number is kept, so the copy shows the source numbering.
                    newRow.VisualRowNumber = rowDesignFilterState.VisualRowNumber;

                    var cdSelections = rowDesignFilterState.ControlDataSelections[SelectionKind.Selection];
                    
                    // List<ControlDataKind> cdInclude causes problems because selected NeedleData
                    // can be affected by the selected ControlData.
                    // It is used to ensure copying of correct ControlData (compare KnittingLayer)
                    // Nonetheless, to copy/paste the NeedleData correctly, all needed ControlData have to be copied.
                    // Therefore, the copying of forcedCdInclude is forced independent of the cd kinds selected in the gui.
                 	// This also overrules the settings in the gui and makes sure the right ControlData is copied.
                    var cdIds = cdInclude.ToList();
                    // cdIds lists the kinds allowed to be written: cdInclude plus the forced
                    // racking kind. cdSelections lists the kinds treated as selected in this row.
                    cdIds.AddRange(forcedCdInclude);
                    cdSelections.UnionWith(forcedCdInclude);

                    // In case of force copy (copying all ControlDataKinds) all used kinds are copied.
                    if(forceCopy)
                    {
                        // With forceCopy, the allowed and selected sets both become the full used
                        // set, so every used kind is copied from the row or set to the default.
                        cdIds = usedCdKinds.ToList();
                        cdSelections = usedCdKinds.ToHashSet();
                    }

                    // For the Kw, StitchLength ControlData is only meaningful with StitchLength NeedleData, so add it in this case.
                    // This is only necessary because "copying" of only one of them leads to invalid states.
                    if(false /* rowDesignFilterState.GetOrDefault<INeedleDataStitchLengthSecondFront>(NeedleDataKind.StitchLengthSecondFront).Occurrences.Contains(StitchLengthSecondKind.One): other version, no such member here */)
                    {
                        cdIds.Add(ControlDataKind.StitchLengthFront);
                        cdSelections.Add(ControlDataKind.StitchLengthFront);
                    }
                    if(false /* rowDesignFilterState.GetOrDefault<INeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear).Occurrences.Contains(StitchLengthSecondKind.One): other version, no such member here */)
                    {
                        cdIds.Add(ControlDataKind.StitchLengthRear);
                        cdSelections.Add(ControlDataKind.StitchLengthRear);
                    }

                    // copy ControlData
                    foreach(var cdKind in usedCdKinds)
                    {
                        switch(cdKind)
                        {
                            // other version: case ControlDataKind.None: (no such kind here)
                            // other version: case ControlDataKind.Color: (no such kind here)
                                // break;

                            // other version: case ControlDataKind.PatterningFront: (no such kind here)
                            // other version: case ControlDataKind.PatterningRear: (no such kind here)
                                // break;
                            
                            default:
                                // Kinds outside cdIds are left as the element's row default set
                                // earlier.
                                if(!cdIds.Contains(cdKind))
                                {
                                    break;
                                }

                                // A kind counts as selected here if it is in cdSelections, even if
                                // the whole row is not selected.
                                var anyControlDataSelectedInRow = cdSelections.Contains(cdKind);

                                // An unselected kind in a partly selected row is made transparent,
                                // so pasting leaves the target's value for that kind alone.
                                if (!anyControlDataSelectedInRow && !rowDesignFilterState.IsRowSelected)
                                {
                                    var withError = newRow.GetOrDefault(cdKind).GetWriteable();
                                    if (!withError.IsTransparent)
                                    {
                                        // The row is written only when the transparency actually
                                        // changes.
                                        withError.IsTransparent = true;
                                        newRow.Set(cdKind, withError);
                                    }
                                }
                                else
                                {
                                    // A non-default source value is copied as a writeable copy. A
                                    // default source value is written as the shared default
                                    // wrapper, so an explicit default is still pasted.
                                    if (!rowDesignFilterState.IsDefault(cdKind))
                                    {
                                        var oldValue = rowDesignFilterState.GetOrDefault(cdKind).GetWriteable();

                                        if (rowDesignFilterState.IsRowSelected || anyControlDataSelectedInRow)
                                        {
                                            newRow.Set(cdKind, oldValue);
                                        }
                                    }
                                    else if (rowDesignFilterState.IsRowSelected || anyControlDataSelectedInRow)
                                    {
                                        newRow.Set(cdKind, Data.PatternData.DefaultControlDataWrapper.Default);
                                    }
                                }
                                break;
                        }
                    }

                    // Set for every copied row, not only whole-row selections.
                    newRow.IsDesignRow = rowDesignFilterState.IsDesignRow;
                }
            }

            // Apparently necessary only for PatterningFront and PatterningRear
            // In that case, each column counts twice,
            // and there has to be moved two at the same time.
            for(int x = xMin, newX = 0; x <= xMax; x++, newX++)
            {
                if(patterningFilter || purlingFilter)
                {
                    var newColPat = (ColumnData)patternElement.StateData.GetColumnByIndex(newX * 2);
                    var newColPur = (ColumnData)patternElement.StateData.GetColumnByIndex(newX * 2 + 1);

                    if(newColPat != null)
                    {
                        var kwLayerControlDataColumn = newColPat.GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).GetWriteable();
                        kwLayerControlDataColumn.SetKnittingLayer(KwLayer.L0);
                        newColPat.Set(ControlDataKind.ColumnKwLayer, kwLayerControlDataColumn);
                    }

                    if(newColPur != null)
                    {
                        var kwLayerControlDataColumn = newColPur.GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).GetWriteable();
                        kwLayerControlDataColumn.SetKnittingLayer(KwLayer.L1);
                        newColPur.Set(ControlDataKind.ColumnKwLayer, kwLayerControlDataColumn);
                    }
                }
                else
                {
                    // Copies column control data from source column x to element column newX.
                    // Example: with xMin 4, source column 4 goes to element column 0.
                    var oldCol = this.Columns[x];
                    var newCol = (ColumnData)patternElement.StateData.GetColumnByIndex(newX);

                    if(newCol != null)
                    {
                        oldCol.CopyControlDataTo(newCol);
                    }
                }
            }

            if(IsStateKw)
            {
                // If only one KwLayer holds knitting content, remove the rows of the other KwLayer
                var kwLayerStates = new NeedleTransparency[] {/* other version: NeedleTransparency.NotKnitNextRowNotPut, (no such transparency here) */ NeedleTransparency.NotKnitNextRowPut};
                var existingKwLayers = new HashSet<KwLayer>();

				foreach(RowData r in patternElement.StateData.Rows)
				{
					if(r.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).Occurrences.Except(kwLayerStates).Any())
					{
                        var kwLayer = r.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer;

                        if(kwLayer is not null)
                        {
						    existingKwLayers.Add(kwLayer.Value);
                        }
					}
				}

                if(existingKwLayers.Count == 1)
                {
                    KwLayer? removingKwLayer = null; // KwLayer.Undefined (other version: no row holds it here)

                    if(existingKwLayers.FirstOrDefault() == KwLayer.L1)
                    {
                        removingKwLayer = KwLayer.L0;
                    }
                    else if(existingKwLayers.FirstOrDefault() == KwLayer.L0)
                    {
                        removingKwLayer = KwLayer.L1;
                    }

                    var rowsDataToBeRemoved = patternElement.StateData.Rows.Where(rowData =>
                    {
                        var layer = rowData.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer;

                        if(layer is not null)
                        {
                            return layer == removingKwLayer;
                        }

                        return true;
                    }).ToArray();
                    patternElement.StateData.RemoveRows(rowsDataToBeRemoved);
                }
            }

            // The delocalizer is resolved through dependency injection on each call.
            var delocalizer = DependencyInjectionFactory.GetInstance<IDelocalizer>();

            // The first call creates the contract from the element. The second adds the form data
            // of the design state's single pattern to that same contract.
            delocalizer.ExportPatternElement(patternElement, out var copyData);
            delocalizer.ExportFormDataToPatternElement(patternElement, copyData, DesignState.SinglePattern);

            // Cleanup runs only after both exports have read from the element.
            patternElement.Cleanup();

            // Lets the receiver tell whether all control data kinds were copied because none was
            // selected, and which project the copy came from.
            copyData.MetaData.IsCreatedWithForcedCopyOfAllControlData = forceCopy;
            copyData.MetaData.SourcePatternProjectId = this.PatternProject.MetaData.Id;

            return copyData;
        }

        /// <summary>
        /// Cuts one needle data buffer down to the range start..end. Only needles whose selection
        /// has the Selection flag are copied; the rest stay default(T) because new arrays are
        /// zero-initialised.
        /// </summary>
        private T[] CopySelectionAreaHelper_DesignFilterState<T>(INeedleDataSelection selection, NeedleDataBase<T> sourceDesignFilterState, int start, int end, RowData rowDesignFilterState)
            where T : struct
        {
			rowDesignFilterState.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).TryGetInternalBuffer(out var sourceNeedles);
			rowDesignFilterState.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).TryGetInternalBuffer(out var sourceRows);

    		var patterningFilter = false;
    		var purlingFilter = false;

    		// Inclusive range, so start 4 and end 7 give 4 entries.
    		var sizeToCopy = end - start + 1;

            if((false /* (this.DesignFilterStateKind & DesignFilterStateKind.PatterningOnly) == DesignFilterStateKind.PatterningOnly: other version, no such member here */))
            {
    			patterningFilter = true;
    			sizeToCopy *= 2;
            }
    		else if((false /* (this.DesignFilterStateKind & DesignFilterStateKind.PurlingOnly) == DesignFilterStateKind.PurlingOnly: other version, no such member here */))
            {
    			purlingFilter = true;
    			sizeToCopy *= 2;
            }

            var newData = new T[sizeToCopy];
            
            // Create new PatternData, somewhat complicated due to patterningFilter
            if(purlingFilter)
            {
                int x = start, newX = 0;

                while(x <= end)
                {
                    if(selection[x].HasFlag(SelectionKind.Selection))
                    {
                        var sourceRow = sourceRows[x];
                        var sourceNeedle = sourceNeedles[x];
                        var sourceArray = DesignState.GetRowByUid(sourceRow)?.GetOrDefault<NeedleDataBase<T>>(sourceDesignFilterState.Kind);

                        newData[newX * 2] = sourceDesignFilterState[x];

                        if(sourceArray != null)
                        {
                            var sourceColInd = this.columnIdToIndexCache[sourceNeedle];

                            if(sourceArray.Length > (sourceColInd + 1))
                            {
                                var force = sourceArray[sourceColInd + 1];
                                newData[newX * 2 + 1] = force;
                            }
                        }
                    }
					++x;
					++newX;
                }
            }
            else if(patterningFilter)
            {
                int x = start, newX = 0;

                while(x <= end)
                {
                    if(selection[x].HasFlag(SelectionKind.Selection))
                    {
                        var sourceRow = sourceRows[x];
                        var sourceNeedle = sourceNeedles[x];
                        var sourceArray = DesignState.GetRowByUid(sourceRow)?.GetOrDefault<NeedleDataBase<T>>(sourceDesignFilterState.Kind);

                        newData[newX * 2 + 1] = sourceDesignFilterState[x];

                        if(sourceArray != null)
                        {
                            var sourceColInd = this.columnIdToIndexCache[sourceNeedle];

                            if(0 <= (sourceColInd - 1))
                            {
                                var force = sourceArray[sourceColInd - 1];
                                newData[newX * 2] = force;
                            }
                        }
                    }
					++x;
					++newX;
                }
            }
            else
            {
                int x = start, newX = 0;

                while(x <= end)
                {
                    if(selection[x].HasFlag(SelectionKind.Selection))
                    {
                        // Element index is x - start. Example: start 4 with needles 5 and 6
                        // selected fills entries 1 and 2; entries 0 and 3 keep default(T).
                        newData[newX] = sourceDesignFilterState[x];
                    }
					++x;
					++newX;
                }
            }

            return newData;
        }

        /// <summary>
        /// Same cut as the plain helper, but each value is read at x minus the racking value. This
        /// is the variant used for the rear kinds.
        /// </summary>
        private T[] CopySelectionAreaHelperWithRacking_DesignFilterState<T>(INeedleDataSelection selection, NeedleDataBase<T> sourceDesignFilterState, int start, int end, int rackingValue, RowData rowDesignFilterState)
            where T : struct
        {
			rowDesignFilterState.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).TryGetInternalBuffer(out var sourceNeedles);
			rowDesignFilterState.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).TryGetInternalBuffer(out var sourceRows);

    		var patterningFilter = false;
    		var purlingFilter = false;

    		var sizeToCopy = end - start + 1;

            if((false /* (this.DesignFilterStateKind & DesignFilterStateKind.PatterningOnly) == DesignFilterStateKind.PatterningOnly: other version, no such member here */))
            {
    			patterningFilter = true;
    			sizeToCopy *= 2;
            }
    		else if((false /* (this.DesignFilterStateKind & DesignFilterStateKind.PurlingOnly) == DesignFilterStateKind.PurlingOnly: other version, no such member here */))
            {
    			purlingFilter = true;
    			sizeToCopy *= 2;
            }

            var newData = new T[sizeToCopy];
            
            // Create new PatternData, somewhat complicated due to patterningFilter
            if(purlingFilter)
            {
                int x = start, newX = 0;

                while(x <= end)
                {
                    if(selection[x].HasFlag(SelectionKind.Selection))
                    {
                        var sourceRow = sourceRows[x];
                        var sourceNeedle = sourceNeedles[x];
                        var sourceArray = DesignState.GetRowByUid(sourceRow)?.GetOrDefault<NeedleDataBase<T>>(sourceDesignFilterState.Kind);

                        newData[newX * 2] = sourceDesignFilterState[x];

                        if(sourceArray != null)
                        {
                            var sourceColInd = this.columnIdToIndexCache[sourceNeedle];

                            if(sourceArray.Length > (sourceColInd + 1))
                            {
                                var force = sourceArray[sourceColInd + 1];
                                newData[newX * 2 + 1] = force;
                            }
                        }
                    }
					++x;
					++newX;
                }
            }
            else if(patterningFilter)
            {
                int x = start, newX = 0;

                while(x <= end)
                {
                    if(selection[x].HasFlag(SelectionKind.Selection))
                    {
                        var sourceRow = sourceRows[x];
                        var sourceNeedle = sourceNeedles[x];
                        var sourceArray = DesignState.GetRowByUid(sourceRow)?.GetOrDefault<NeedleDataBase<T>>(sourceDesignFilterState.Kind);

                        newData[newX * 2 + 1] = sourceDesignFilterState[x];

                        if(sourceArray != null)
                        {
                            var sourceColInd = this.columnIdToIndexCache[sourceNeedle];

                            if(0 <= (sourceColInd - 1))
                            {
                                var force = sourceArray[sourceColInd - 1];
                                newData[newX * 2] = force;
                            }
                        }
                    }
					++x;
					++newX;
                }
            }
            else
            {
                int x = start, newX = 0;

                while(x <= end)
                {
					// Selection is tested at the unshifted position x, while the value comes from
					// x - rackingValue. Example: racking 2 and x 5 read source index 3.
					var workX = x - rackingValue;

                    // Shifted positions outside the source buffer are skipped. Example: racking 2
                    // and x 1 give workX -1, so that entry keeps default(T).
                    if(selection[x].HasFlag(SelectionKind.Selection) && workX >= 0 && workX < sourceDesignFilterState.Length)
                    {
                        newData[newX] = sourceDesignFilterState[workX];
                    }
					++x;
					++newX;
                }
            }

            return newData;
        }

        /// <summary>
        /// Writes nothing and returns null instead of a node.
        /// </summary>
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            return null;
        }

        /// <summary>
        /// Ignores the node and reports success.
        /// </summary>
        public override bool Load(YElement node)
        {
            return true;
        }

        /// <summary>
        /// The name is built from the single pattern's key. Example: a key of P1 gives
        /// DesignFilterStateData_P1.xml.
        /// </summary>
        protected override string TemporaryFileName
        {
            get
            {
                return "DesignFilterStateData_" + DesignState.SinglePattern.Key + ".xml";
            }
        }
    }
}
