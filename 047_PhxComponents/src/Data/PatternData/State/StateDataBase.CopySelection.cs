#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using Phx;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Data.PatternData.State
{
    using PatternData = Phx.Components.Data.PatternData;

    internal abstract partial class StateDataBase : IStateDataBase, IDataContractRef, IDataContract, IUsedInformationPresenter, IFilter<IRowData>, ITransactionClient, IModifyEnqueue
    {
        /// <summary>
        /// Copies the current selection into a new pattern element and returns the exported copy,
        /// or null when nothing is selected. A selection can be whole rows, marked needles in a
        /// row, whole columns or per-row control data. The copy covers the bounding box of all of
        /// these: rows from the first to the last row that holds any selection, and columns from
        /// the leftmost to the rightmost selected needle or column. When withRacking is true,
        /// rear-bed needle data in each row is shifted by that row's rear racking value.
        /// </summary>
        public virtual IDataContract CopySelection(IRowData[] affectedRows, ControlDataKind[] cdInclude, bool withRacking)
        {
            #region CHECKS

            if (!IsSelected)
            {
                return null;
            }

            #endregion

            #region PARAMETERS

            // uMain and uSig are the first and last affected row indexes. -1 means no row has been
            // found yet, and the reload check further down relies on that.
            int uMain = -1;
            int uSig = -1;

            // Start at the opposite extremes so the first Min/Max comparison always takes the real
            // column. If both values are still untouched after the scan, no column bound was
            // found.
            int iColumnMin = Int32.MaxValue;
            int iColumnMax = Int32.MinValue;

            // Set when any whole column is selected. Every row in range then has to merge the
            // column flags into its needle selection before slicing.
            var fetchSelection = false;

            var controlDataKinds = new HashSet<ControlDataKind>();

            var selectionLogicChanged = false;

            // True when no control data kind was chosen explicitly, so every kind is copied. The
            // value is passed on as IsCreatedWithForcedCopyOfAllControlData.
            var bCdExplicit = false;

            // The rear and front racking values are always added to the kinds copied for a row
            // that holds a needle or column selection, so a pasted rear-bed shift keeps its
            // racking.
            ControlDataKind[] cdConsiderForRacking =
            {
                ControlDataKind.RackingRearValue,
                ControlDataKind.RackingAdditionalFrontValue
            };

            #endregion

            #region SELECTION BOUNDS

            for (var row = 0; row < affectedRows.Length; row++)
            {
                var rowData = (RowData)affectedRows[row];
                if (rowData.IsRowSelected)
                {
                    // A whole row selection spans every needle, so the column bounds reset to the
                    // full bed width.
                    if (uMain == -1) uMain = row;
                    uSig = row;
                    iColumnMin = 0;
                    iColumnMax = NrOfNeedles - 1;
                    // A whole selected row switches the control data logic so that the caller's
                    // cdInclude kinds are added further down.
                    selectionLogicChanged = true;
                }
                else if (!rowData.IsDefault(NeedleDataKind.Selection))
                {
                    var selection = rowData.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
                    if (selection.Occurrences.Any(s => s.HasFlag(SelectionKind.Selection)))
                    {
                        if (uMain == -1) uMain = row;
                        uSig = row;
                        // IndexOf and LastIndexOf are called with the first and last flagged
                        // values, which gives the leftmost and rightmost selected needle in this
                        // row.
                        iColumnMin = Math.Min(iColumnMin, selection.IndexOf(selection.FirstOrDefault(s => s.HasFlag(SelectionKind.Selection))));
                        iColumnMax = Math.Max(iColumnMax, selection.LastIndexOf(selection.LastOrDefault(s => s.HasFlag(SelectionKind.Selection))));
                    }
                }

                // A row with only control data selected still extends the row range, but it leaves
                // the column bounds unchanged.
                if (rowData.ControlDataSelections[SelectionKind.Selection].Count > 0)
                {
                    if (uMain == -1) uMain = row;
                    uSig = row;
                    controlDataKinds.UnionWith(rowData.ControlDataSelections[SelectionKind.Selection]);
                }
            }

            for (var col = 0; col < columns.Count; col++)
            {
                if (columns[col].IsColumnSelected)
                {
                    // A selected column covers every affected row, so the row range is widened to
                    // all rows whatever the row scan found.
                    uMain = 0;
                    uSig = affectedRows.Length - 1;
                    iColumnMin = Math.Min(iColumnMin, col);
                    iColumnMax = Math.Max(iColumnMax, col);
                    fetchSelection = true;
                }
            }

            // No needle or column bound was found, for example when only control data is selected,
            // so the copy is one column wide at index 0.
            if (iColumnMin == Int32.MaxValue && iColumnMax == Int32.MinValue)
            {
                iColumnMin = 0;
                iColumnMax = 0;
            }

            #endregion

            #region NEW PATTERN ELEMENT

            PatternElementData        slicedPatternElement;

            // An McJacquard source needs its own kind of element, so the copy keeps the same
            // element type.
            if ((this as IPatternElementStateData)?.PatternElement?.IsMcJacquard == true)
            {
                slicedPatternElement = PatternProject.PatternElementCollection.CreateMcJacquardPatternElement();
            }
            else
            {
                slicedPatternElement = PatternProject.PatternElementCollection.CreatePatternElement();
            }

            // Both bounds are inclusive. For example, columns 3..7 give a width of 5, and rows
            // 2..2 give a height of 1.
            var slicedColumnCount = iColumnMax - iColumnMin + 1;
            var slicedRowCount = uSig - uMain + 1;

            // This runs before the rows are filled because GetRowByIndex and GetColumnByIndex
            // below index into the grid created here.
            slicedPatternElement.CreatePatternElement(slicedColumnCount, slicedRowCount);

            slicedPatternElement.StateData.DefaultNeedleData.InitFrom(defaultNeedleData, false);

            // Default buffers are sized to the new, narrower needle count and not to the source
            // bed.
            slicedPatternElement.StateData.DefaultNeedleData.AllocDefaultBuffers(slicedPatternElement.StateData.NrOfNeedles);
            
            
            slicedPatternElement.MetaData.Source = PatternElementSource.CopyOperation;
            slicedPatternElement.MetaData.SourceStateKind = StateKind;
            if (this is SinglePatternStateDataBase)
            {
                slicedPatternElement.MetaData.KnittingTechnology = (this as SinglePatternStateDataBase).SinglePattern.KnittingTechnology;
            }
            else
            {
                if (this is IPatternElementStateData)
                {
                    slicedPatternElement.MetaData.KnittingTechnology = (this as IPatternElementStateData).PatternElement.MetaData.KnittingTechnology;
                    (this as IPatternElementStateData).PatternElement.TableRowRangeMark.CopyTo(slicedPatternElement.TableRowRangeMark);
                }
                else if (this is IModuleStateData)
                {
                    (this as IModuleStateData).Module.TableRowRangeMark.CopyTo(slicedPatternElement.TableRowRangeMark);
                }
            }

            // Control data kinds are only merged in from whole selected rows, so kinds the caller
            // passed are copied with those rows.
            if (selectionLogicChanged)
            {
                controlDataKinds.UnionWith(cdInclude);
            }

            //------------------------
            //No control data selected: copy all control data

            if (!controlDataKinds.Any())
            {
                bCdExplicit = true;
                controlDataKinds = Enum.GetValues(typeof(ControlDataKind)).OfType<ControlDataKind>().ToHashSet();
            }
            else
            {
                // Explicitly selected kinds are limited to the ones the caller allows to be
                // copied.
                controlDataKinds = controlDataKinds.Intersect(cdInclude).ToHashSet();
            }

            foreach (var cdKind in slicedPatternElement.StateData.GetAllKindsOfControlData)
            {
                // SwitchRackingDsnElement and the ShaftFrontCenter..BarRemoverDown range are never
                // copied as defaults. The per-row filter below applies the same exclusion.
                if (false /* cdKind == ControlDataKind.SwitchRackingDsnElement: other version, no such member here */) continue;
                if (false /* (int)cdKind >= (int)ControlDataKind.ShaftFrontCenter && (int)cdKind <= (int)ControlDataKind.BarRemoverDown: other version, no such member here */) continue;
                if (controlDataKinds.Any() && controlDataKinds.Contains(cdKind))
                {
                    slicedPatternElement.StateData.DefaultControlData.Set(DefaultControlData.Get(cdKind).GetWriteable());
                }
                else
                {
                    // Excluded kinds are made transparent so that pasting leaves the target's
                    // values in place.
                    slicedPatternElement.StateData.DefaultControlData.Defaults[cdKind].IsTransparent = true;
                }
            }

            var composeWithRacking = withRacking;

            #endregion

            #region CHECK RELOAD NECESSES

            // This check runs after the element has been created, so a selection that yields no
            // rows still allocates an element before returning null. ResetIsSelectedFlag clears
            // the stale IsSelected state.
            if (uMain < 0 && uSig < 0)
            {
                ResetIsSelectedFlag();
                return null;
            }

            #endregion

            #region PatternData + Needle Data Iteration

            for (var row = uMain; row <= uSig; row++)
            {
                var rowData = (RowData)affectedRows[row];
                // The source row index is mapped to a zero-based index in the copy, e.g. source
                // row 5 with uMain 3 becomes row 2.
                var slicedRowData = slicedPatternElement.StateData.GetRowByIndex(row - uMain) as RowData;
                // A missing rear racking value counts as no shift.
                var rackingValue = (composeWithRacking)
                    ? rowData.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0
                    : 0;

                if (slicedRowData != null)
                {
                    //Copy needle data
                    if (rowData.IsRowSelected)
                    {
                        // copy whole row

                        if (!composeWithRacking)
                        {
                            // Without racking a selected row is copied in full width. Selection
                            // and highlight kinds are skipped because they are view state, not
                            // pattern data.
                            foreach (NeedleDataKind kind in rowData.UsedNeedleData)
                            {
                                switch (kind)
                                {
                                    // other version: case NeedleDataKind.SelectionPreview: (no such kind here)
                                    case NeedleDataKind.Selection:
                                    // other version: case NeedleDataKind.HighlightFront: (no such kind here)
                                    // other version: case NeedleDataKind.HighlightRear: (no such kind here)
                                        continue;
                                    default:
                                        {
                                            var dataWriteable = rowData.GetOrDefault(kind).GetWriteable();
                                            slicedRowData.Set(kind, dataWriteable);
                                            break;
                                        }
                                }
                            }
                        }
                        else
                        {
                            // With racking, only rear-bed kinds and NeedleActionSelection are
                            // shifted by rackingValue and cut to the column range. All other kinds
                            // are copied unchanged.
                            foreach (NeedleDataKind kind in rowData.UsedNeedleData)
                            {
                                switch (kind)
                                {
                                    case NeedleDataKind.StitchLengthSecondRear:
                                        {
                                            var d = rowData.GetOrDefault(kind);
                                            var defaultValue = (StitchLengthSecondKind)defaultNeedleData.GetDefaultValue(kind);
                                            var needleArr = d as NeedleDataBase<StitchLengthSecondKind>;
                                            var slicedData =  CopyAreaHelperWithRacking(needleArr, iColumnMin, iColumnMax, rackingValue);
                                            slicedRowData.Set(kind, NeedleDataBase<StitchLengthSecondKind>.Create(kind, slicedData, defaultValue));            
                                            break;
                                        }
                                    // other version: case NeedleDataKind.NeedleAllocationIdRear: (no such kind here)
                                    // other version: case NeedleDataKind.SourceNeedleAllocationIdRear: (no such kind here)
                                        // {
                                            // var d = rowData.GetOrDefault(kind);
                                            // var defaultValue = (NeedleAllocationId)defaultNeedleData.GetDefaultValue(kind);
                                            // var needleArr = d as NeedleDataBase<NeedleAllocationId>;
                                            // var slicedData =  CopyAreaHelperWithRacking(needleArr, iColumnMin, iColumnMax, rackingValue);
                                            // slicedRowData.Set(kind, NeedleDataBase<NeedleAllocationId>.Create(kind, slicedData, defaultValue));            
                                            // break;
                                        // }

                                    // other version: case NeedleDataKind.SystemModificationKindRear: (no such kind here)
                                        // {
                                            // var d = rowData.GetOrDefault(kind);
                                            // var defaultValue = (SystemModificationKind)defaultNeedleData.GetDefaultValue(kind);
                                            // var needleArr = d as NeedleDataBase<SystemModificationKind>;
                                            // var slicedData =  CopyAreaHelperWithRacking(needleArr, iColumnMin, iColumnMax, rackingValue);
                                            // slicedRowData.Set(kind, NeedleDataBase<SystemModificationKind>.Create(kind, slicedData, defaultValue));            
                                            // break;
                                        // }
                                    // other version: case NeedleDataKind.KeySpacerRear: (no such kind here)
                                        // {
                                            // var d = rowData.GetOrDefault(kind);
                                            // var defaultValue = (Key16)defaultNeedleData.GetDefaultValue(kind);
                                            // var needleArr = d as NeedleDataBase<Key16>;
                                            // var slicedData =  CopyAreaHelperWithRacking(needleArr, iColumnMin, iColumnMax, rackingValue);
                                            // slicedRowData.Set(kind, NeedleDataBase<Key16>.Create(kind, slicedData, defaultValue));            
                                            // break;
                                        // }
                                    // other version: case NeedleDataKind.JKeyRear: (no such kind here)
                                        // {
                                            // var d = rowData.GetOrDefault(kind) as NeedleDataBase<Key16>;
                                            // var slicedData = CopyAreaHelperWithRacking(d, iColumnMin, iColumnMax, rackingValue);
                                            // slicedRowData.Set(kind, NeedleDataBase<Key16>.Create(kind, slicedData, (Key16)defaultNeedleData.GetDefaultValue(kind)));
                                            // break;
                                        // }
                                    // other version: case NeedleDataKind.NeedleDataDriveRear: (no such kind here)
                                        // {
                                            // var d = rowData.GetOrDefault(kind) as NeedleDataBase<Key16>;
                                            // var slicedData = CopyAreaHelperWithRacking(d, iColumnMin, iColumnMax, rackingValue);
                                            // slicedRowData.Set(kind, NeedleDataBase<Key16>.Create(kind, slicedData, (Key16)defaultNeedleData.GetDefaultValue(kind)));
                                            // break;
                                        // }
                                    // other version: case NeedleDataKind.NeedleActionSelection: (no such kind here)
                                        // {
                                            // slicedRowData.Set(kind, NeedleDataBase<NeedleActionId>.Create(kind, CopyAreaHelperWithRacking(rowData.GetOrDefault(kind) as NeedleDataBase<NeedleActionId>, iColumnMin, iColumnMax, rackingValue), (NeedleActionId)defaultNeedleData.GetDefaultValue(kind)));
                                            // break;
                                        // }
                                    // other version: case NeedleDataKind.SelectionPreview: (no such kind here)
                                    case NeedleDataKind.Selection:
                                    // other version: case NeedleDataKind.HighlightFront: (no such kind here)
                                    // other version: case NeedleDataKind.HighlightRear: (no such kind here)
                                        continue;
                                    default:
                                        {
                                            var dataWriteable = rowData.GetOrDefault(kind).GetWriteable();
                                            slicedRowData.Set(kind, dataWriteable);
                                            break;
                                        }
                                }
                            }
                        }
                    }
                    else
                    {
                        // CUSTOM SELECTION

                        //SELECTION LOGIC
                        if (!rowData.IsDefault(NeedleDataKind.Selection) | fetchSelection)
                        {
                            // Column selections are ORed into a writeable copy of the row's
                            // selection, so a row gets both its own needle marks and the selected
                            // columns.
                            INeedleDataSelection selectionArrayForSlicing;
                            if (fetchSelection)
                            {
                                var selArr = rowData.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).GetWriteable();
                                for (var i = 0; i < columns.Count; i++)
                                {
                                    if (columns[i].IsColumnSelected) selArr[i] |= SelectionKind.Selection;
                                }

                                selectionArrayForSlicing = (INeedleDataSelection)selArr;
                            }
                            else
                            {
                                selectionArrayForSlicing = rowData.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
                            }

                            // Only the kinds listed here are copied for a partial selection, and
                            // any other used kind is left at its default. Rear kinds go through
                            // the racking helper.
                            foreach (NeedleDataKind kind in rowData.UsedNeedleData)
                            {
                                switch (kind)
                                {
                                    //-----------------------------------------
                                    // Design validity and palette
                                    // other version: case NeedleDataKind.IsInvalidDesignFront: (no such kind here)
                                    // other version: case NeedleDataKind.IsInvalidDesignRear: (no such kind here)
                                    // other version: case NeedleDataKind.IsInDesignPalette: (no such kind here)
                                        // {
                                            // var d = rowData.GetOrDefault(kind) as NeedleDataBase<byte>;
                                            // var slicedData = CopySelectionAreaHelper(selectionArrayForSlicing, d, iColumnMin, iColumnMax);
                                            // slicedRowData.Set(kind,
                                                // NeedleDataBase<byte>.Create(kind,
                                                    // slicedData,
                                                    // (byte) defaultNeedleData.GetDefaultValue(kind)));
                                            // break;
                                        // }
                                    //-----------------------------------------
                                    // Placements
                                    // other version: case NeedleDataKind.Color: (no such kind here)
                                    // other version: case NeedleDataKind.Color2: (no such kind here)
                                    // other version: case NeedleDataKind.Color3: (no such kind here)
                                    // other version: case NeedleDataKind.Material: (no such kind here)
                                    // other version: case NeedleDataKind.PlacementData: (no such kind here)
                                        // {
                                            // var slicedData = CopySelectionAreaHelper(selectionArrayForSlicing, rowData.GetOrDefault(kind) as NeedleDataBase<ushort>, iColumnMin, iColumnMax);
                                            // slicedRowData.Set(kind, NeedleDataBase<ushort>.Create(kind, slicedData, (ushort)defaultNeedleData.GetDefaultValue(kind)));
                                            // break;
                                        // }
                                    //-----------------------------------------
                                    // Logical Checksums
                                    // other version: case NeedleDataKind.SourceLogicalCrc32Tricot: (no such kind here)
                                    // other version: case NeedleDataKind.SourceLogicalCrc32Uni: (no such kind here)
                                    // other version: case NeedleDataKind.LogicalCrc32Selection: (no such kind here)
                                        // {
                                            // var slicedData = CopySelectionAreaHelper(selectionArrayForSlicing, rowData.GetOrDefault(kind) as NeedleDataBase<uint>, iColumnMin, iColumnMax);
                                            // slicedRowData.Set(kind, NeedleDataBase<uint>.Create(kind, slicedData, (uint)defaultNeedleData.GetDefaultValue(kind)));
                                            // break;
                                        // }
                                    //-----------------------------------------
                                    // other version: case NeedleDataKind.KwLayerArr: (no such kind here)
                                        // {
                                            // var d = rowData.GetOrDefault(kind) as NeedleDataBase<KwLayer>;
                                            // var slicedData = CopySelectionAreaHelper(selectionArrayForSlicing, d, iColumnMin, iColumnMax);
                                            // slicedRowData.Set(kind, NeedleDataBase<KwLayer>.Create(kind, slicedData, (KwLayer)defaultNeedleData.GetDefaultValue(kind)));
                                            // break;
                                        // }
                                    //-----------------------------------------
                                    // other version: case NeedleDataKind.Flags: (no such kind here)
                                    // other version: case NeedleDataKind.Flags2: (no such kind here)
                                    // {
                                        // var d = rowData.GetOrDefault(kind) as NeedleDataBase<PatternData.FormFlags>;
                                        // var slicedData = CopySelectionAreaHelper(selectionArrayForSlicing, d, iColumnMin, iColumnMax);
                                        // slicedRowData.Set(kind, NeedleDataBase<PatternData.FormFlags>.Create(kind, slicedData, (PatternData.FormFlags)defaultNeedleData.GetDefaultValue(kind)));
                                        // break;
                                    // }
                                    //-----------------------------------------
                                    case NeedleDataKind.StitchLengthSecondFront:
                                    {
                                        var d = rowData.GetOrDefault(kind) as NeedleDataBase<StitchLengthSecondKind>;
                                        var slicedData = CopySelectionAreaHelper(selectionArrayForSlicing, d, iColumnMin, iColumnMax);
                                        slicedRowData.Set(kind, NeedleDataBase<StitchLengthSecondKind>.Create(kind, slicedData, (StitchLengthSecondKind)defaultNeedleData.GetDefaultValue(kind)));
                                        break;
                                    }
                                    case NeedleDataKind.StitchLengthSecondRear:
                                    {
                                        var d = rowData.GetOrDefault(kind) as NeedleDataBase<StitchLengthSecondKind>;
                                        var slicedData = CopySelectionAreaHelperWithRacking(selectionArrayForSlicing, d, iColumnMin, iColumnMax, rackingValue);
                                        slicedRowData.Set(kind, NeedleDataBase<StitchLengthSecondKind>.Create(kind, slicedData, (StitchLengthSecondKind)defaultNeedleData.GetDefaultValue(kind)));
                                        break;
                                    }
                                    //-----------------------------------------
                                    // other version: case NeedleDataKind.KeySpacerFront: (no such kind here)
                                    // {
                                        // var d = rowData.GetOrDefault(kind) as NeedleDataBase<Key16>;
                                        // var slicedData = CopySelectionAreaHelper(selectionArrayForSlicing, d, iColumnMin, iColumnMax);
                                        // slicedRowData.Set(kind,
                                            // NeedleDataBase<Key16>.Create(kind, slicedData,
                                                // (Key16) defaultNeedleData.GetDefaultValue(kind)));
                                        // break;
                                    // }
                                    // other version: case NeedleDataKind.KeySpacerRear: (no such kind here)
                                    // {
                                        // var d = rowData.GetOrDefault(kind) as NeedleDataBase<Key16>;
                                        // var slicedData = CopySelectionAreaHelperWithRacking(selectionArrayForSlicing, d, iColumnMin, iColumnMax, rackingValue);
                                        // slicedRowData.Set(kind,
                                            // NeedleDataBase<Key16>.Create(kind, slicedData,
                                                // (Key16) defaultNeedleData.GetDefaultValue(kind)));
                                        // break;
                                    // }
                                    case NeedleDataKind.Transparency:
                                    {
                                        var d = rowData.GetOrDefault(kind) as NeedleDataBase<NeedleTransparency>;
                                        var slicedData = CopySelectionAreaHelper(selectionArrayForSlicing, d, iColumnMin, iColumnMax);
                                        slicedRowData.Set(kind, NeedleDataBase<NeedleTransparency>.Create(kind, slicedData, (NeedleTransparency)defaultNeedleData.GetDefaultValue(kind)));
                                        break;
                                    }
                                    //------------------------
                                    // other version: case NeedleDataKind.NeedleAllocationIdFront: (no such kind here)
                                    // other version: case NeedleDataKind.SourceNeedleAllocationIdFront: (no such kind here)
                                    // {
                                        // var d = rowData.GetOrDefault(kind) as NeedleDataBase<NeedleAllocationId>;
                                        // var slicedData = CopySelectionAreaHelper(selectionArrayForSlicing, d, iColumnMin, iColumnMax);
                                        // slicedRowData.Set(kind, NeedleDataBase<NeedleAllocationId>.Create(kind, slicedData, (NeedleAllocationId)defaultNeedleData.GetDefaultValue(kind)));
                                        // break;
                                    // }
                                    // other version: case NeedleDataKind.NeedleAllocationIdRear: (no such kind here)
                                    // other version: case NeedleDataKind.SourceNeedleAllocationIdRear: (no such kind here)
                                    // {
                                        // var d = rowData.GetOrDefault(kind) as NeedleDataBase<NeedleAllocationId>;
                                        // var slicedData = CopySelectionAreaHelperWithRacking(selectionArrayForSlicing, d, iColumnMin, iColumnMax, rackingValue);
                                        // slicedRowData.Set(kind, NeedleDataBase<NeedleAllocationId>.Create(kind, slicedData, (NeedleAllocationId)defaultNeedleData.GetDefaultValue(kind)));
                                        // break;
                                    // }
                                    // other version: case NeedleDataKind.SystemModificationKind: (no such kind here)
                                    // {
                                        // var d = rowData.GetOrDefault(kind) as NeedleDataBase<SystemModificationKind>;
                                        // var slicedData = CopySelectionAreaHelper(selectionArrayForSlicing, d, iColumnMin, iColumnMax);
                                        // slicedRowData.Set(kind, NeedleDataBase<SystemModificationKind>.Create(kind, slicedData, (SystemModificationKind)defaultNeedleData.GetDefaultValue(kind)));
                                        // break;
                                    // }
                                    // other version: case NeedleDataKind.SystemModificationKindRear: (no such kind here)
                                    // {
                                        // var d = rowData.GetOrDefault(kind) as NeedleDataBase<SystemModificationKind>;
                                        // var slicedData = CopySelectionAreaHelperWithRacking(selectionArrayForSlicing, d, iColumnMin, iColumnMax, rackingValue);
                                        // slicedRowData.Set(kind, NeedleDataBase<SystemModificationKind>.Create(kind, slicedData, (SystemModificationKind)defaultNeedleData.GetDefaultValue(kind)));
                                        // break;
                                    // }
                                    // other version: case NeedleDataKind.Key: (no such kind here)
                                    // other version: case NeedleDataKind.Key2: (no such kind here)
                                    // other version: case NeedleDataKind.Key3: (no such kind here)
                                    // {
                                        // var slicedData = CopySelectionAreaHelper(selectionArrayForSlicing, rowData.GetOrDefault(kind) as NeedleDataBase<KeKey16>, iColumnMin, iColumnMax);
                                        // slicedRowData.Set(kind, NeedleDataBase<KeKey16>.Create(kind, slicedData, (KeKey16)defaultNeedleData.GetDefaultValue(kind)));
                                        // break;
                                    // }
                                    // other version: case NeedleDataKind.JKey: (no such kind here)
                                    // other version: case NeedleDataKind.JKey2: (no such kind here)
                                    // other version: case NeedleDataKind.JKey3: (no such kind here)
                                    // other version: case NeedleDataKind.JKey4: (no such kind here)
                                    // {
                                        // var slicedData = CopySelectionAreaHelper(selectionArrayForSlicing, rowData.GetOrDefault(kind) as NeedleDataBase<Key16>, iColumnMin, iColumnMax);
                                        // slicedRowData.Set(kind, NeedleDataBase<Key16>.Create(kind, slicedData, (Key16)defaultNeedleData.GetDefaultValue(kind)));
                                        // break;
                                    // }
                                    // other version: case NeedleDataKind.JKeyRear: (no such kind here)
                                    // {
                                        // var slicedData = CopySelectionAreaHelperWithRacking(selectionArrayForSlicing, rowData.GetOrDefault(kind) as NeedleDataBase<Key16>, iColumnMin, iColumnMax, rackingValue);
                                        // slicedRowData.Set(kind, NeedleDataBase<Key16>.Create(kind, slicedData, (Key16)defaultNeedleData.GetDefaultValue(kind)));
                                        // break;
                                    // }
                                    // other version: case NeedleDataKind.LogicalChecksumKeys: (no such kind here)
                                    // {
                                        // var slicedData = CopySelectionAreaHelper(selectionArrayForSlicing, rowData.GetOrDefault(kind) as NeedleDataBase<int>, iColumnMin, iColumnMax);
                                        // slicedRowData.Set(kind, NeedleDataBase<int>.Create(kind, slicedData, (int)defaultNeedleData.GetDefaultValue(kind)));
                                        // break;
                                    // }
                                    // other version: case NeedleDataKind.JKeyWithFullrange: (no such kind here)
                                    // {
                                        // var slicedData = CopySelectionAreaHelper(selectionArrayForSlicing, rowData.GetOrDefault(kind) as NeedleDataBase<JKey16>, iColumnMin, iColumnMax);
                                        // slicedRowData.Set(kind, NeedleDataBase<JKey16>.Create(kind, slicedData, (JKey16)defaultNeedleData.GetDefaultValue(kind)));
                                        // break;
                                    // }
                                    // other version: case NeedleDataKind.NeedleDataDrive: (no such kind here)
                                    // {
                                        // var slicedData = CopySelectionAreaHelper(selectionArrayForSlicing, rowData.GetOrDefault(kind) as NeedleDataBase<Key16>, iColumnMin, iColumnMax);
                                        // slicedRowData.Set(kind, NeedleDataBase<Key16>.Create(kind, slicedData, (Key16)defaultNeedleData.GetDefaultValue(kind)));
                                        // break;
                                    // }
                                    // other version: case NeedleDataKind.NeedleDataDriveRear: (no such kind here)
                                    // {
                                        // var slicedData = CopySelectionAreaHelperWithRacking(selectionArrayForSlicing, rowData.GetOrDefault(kind) as NeedleDataBase<Key16>, iColumnMin, iColumnMax, rackingValue);
                                        // slicedRowData.Set(kind, NeedleDataBase<Key16>.Create(kind, slicedData, (Key16)defaultNeedleData.GetDefaultValue(kind)));
                                        // break;
                                    // }
                                    // other version: case NeedleDataKind.JKeySelection: (no such kind here)
                                    // other version: case NeedleDataKind.JKeySelection2: (no such kind here)
                                    // other version: case NeedleDataKind.JKeySelection3: (no such kind here)
                                    // other version: case NeedleDataKind.JKeySelection4: (no such kind here)
                                    // {
                                        // var slicedData = CopySelectionAreaHelper(selectionArrayForSlicing, rowData.GetOrDefault(kind) as NeedleDataBase<Key16>, iColumnMin, iColumnMax);
                                        // slicedRowData.Set(kind, NeedleDataBase<Key16>.Create(kind, slicedData, (Key16)defaultNeedleData.GetDefaultValue(kind)));
                                        // break;
                                    // }
                                    // other version: case NeedleDataKind.NeedleRangeMultiHook: (no such kind here)
                                    // {
                                        // var slicedData = CopySelectionAreaHelper(selectionArrayForSlicing, rowData.GetOrDefault(kind) as NeedleDataBase<NeedleRangeMark>, iColumnMin, iColumnMax);
                                        // slicedRowData.Set(kind, NeedleDataBase<NeedleRangeMark>.Create(kind, slicedData, (NeedleRangeMark)defaultNeedleData.GetDefaultValue(kind)));
                                        // break;
                                    // }
                                    // other version: case NeedleDataKind.NeedleAction: (no such kind here)
                                    // {
                                        // var slicedData = CopySelectionAreaHelper(selectionArrayForSlicing, rowData.GetOrDefault(kind) as NeedleDataBase<NeedleActionId>, iColumnMin, iColumnMax);
                                        // slicedRowData.Set(kind, NeedleDataBase<NeedleActionId>.Create(kind, slicedData, (NeedleActionId)defaultNeedleData.GetDefaultValue(kind)));
                                        // break;
                                    // }
                                    // other version: case NeedleDataKind.NeedleActionSelection: (no such kind here)
                                    // {
                                        // var slicedData = CopySelectionAreaHelperWithRacking(selectionArrayForSlicing, rowData.GetOrDefault(kind) as NeedleDataBase<NeedleActionId>, iColumnMin, iColumnMax, rackingValue);
                                        // slicedRowData.Set(kind, NeedleDataBase<NeedleActionId>.Create(kind, slicedData, (NeedleActionId)defaultNeedleData.GetDefaultValue(kind)));
                                        // break;
                                    // }
                                    // other version: case NeedleDataKind.NeedleActionSymbol: (no such kind here)
                                    // {
                                        // var slicedData = CopySelectionAreaHelper(selectionArrayForSlicing, rowData.GetOrDefault(kind) as NeedleDataBase<SymbolId>, iColumnMin, iColumnMax);
                                        // slicedRowData.Set(kind, NeedleDataBase<SymbolId>.Create(kind, slicedData, (SymbolId)defaultNeedleData.GetDefaultValue(kind)));
                                        // break;
                                    // }
                                    case NeedleDataKind.WarpRotation:
                                    {
                                        var slicedData = CopySelectionAreaHelper(selectionArrayForSlicing, rowData.GetOrDefault(kind) as NeedleDataBase<WarpRotationKind>, iColumnMin, iColumnMax);
                                        slicedRowData.Set(kind, NeedleDataBase<WarpRotationKind>.Create(kind, slicedData, (WarpRotationKind)defaultNeedleData.GetDefaultValue(kind)));
                                        break;
                                    }
                                }
                            }

                            //TRANSPARENCY AND BASE DATA LOGIC
                            var arrTran = slicedRowData.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();

                            // Needles in the bounding box that are not selected are marked
                            // TransparentForStatistic. The source index i is shifted by
                            // iColumnMin, e.g. needle 5 with min 3 maps to position 2.
                            for (var i = iColumnMin; i <= iColumnMax; i++)
                            {
                                if (selectionArrayForSlicing[i] == 0)
                                    arrTran[i - iColumnMin] = NeedleTransparency.TransparentForStatistic;
                            }

                            slicedRowData.Set(NeedleDataKind.Transparency, arrTran);
                        }
                        else
                        {
                            // A row inside the range that holds no needle selection is made fully
                            // transparent, so it only keeps its place in the row order.
                            INeedleDataTransparencyRw slicedTransparencyData = slicedRowData.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();

                            for (var i = 0; i < slicedTransparencyData.Length; i++)
                            {
                                slicedTransparencyData[i] = NeedleTransparency.TransparentForStatistic;
                            }

                            slicedRowData.Set(NeedleDataKind.Transparency, slicedTransparencyData);
                        }
                    }

                    // CONTROL DATA
                    {
                        // Each row works on its own copy, so the racking kinds added for one row
                        // do not carry over to the next.
                        var controlDataKindsCopy = controlDataKinds.ToHashSet();
                        {
                            var rowIsSelectedOrQuantityPiecesSelected = rowData.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).Occurrences.Any(selectionKind => (selectionKind & SelectionKind.Selection) != 0);
                            if (rowData.IsRowSelected | rowIsSelectedOrQuantityPiecesSelected | fetchSelection)
                            {
                                controlDataKindsCopy.UnionWith(cdConsiderForRacking);
                            }
                            if (rowData.IsRowSelected)
                            {
                                slicedRowData.IsDesignRow = rowData.IsDesignRow;
                            }
                            slicedRowData.VisualRowNumber = rowData.VisualRowNumber;
                            {
                                
                                var cds = rowData.ControlDataSelections[SelectionKind.Selection];
                                {
                                    var expandedCdIncludes = cdInclude.ToList();
                                    expandedCdIncludes.AddRange(cdConsiderForRacking);
                                     // This changes the row's own ControlDataSelections set,
                                     // unless bCdExplicit replaces cds just below.
                                     cds.UnionWith(cdConsiderForRacking);

                                    if (bCdExplicit)
                                    {
                                        // When all kinds are forced, every kind counts as both
                                        // included and selected for this row.
                                        expandedCdIncludes = controlDataKindsCopy.ToList();
                                        cds = controlDataKindsCopy.ToHashSet();
                                    }

                                    // Force to copy the stitch length if some needles use the second stitch length
                                    if (false /* rowData.GetOrDefault<INeedleDataStitchLengthSecondFront>(NeedleDataKind.StitchLengthSecondFront).Occurrences.Contains(StitchLengthSecondKind.Second): other version, no such member here */)
                                    {
                                        expandedCdIncludes.Add(ControlDataKind.StitchLengthFront);
                                        cds.Add(ControlDataKind.StitchLengthFront);
                                    }

                                    if (false /* rowData.GetOrDefault<INeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear).Occurrences.Contains(StitchLengthSecondKind.Second): other version, no such member here */)
                                    {
                                        expandedCdIncludes.Add(ControlDataKind.StitchLengthRear);
                                        cds.Add(ControlDataKind.StitchLengthRear);
                                    }

                                    foreach (var cdKind in controlDataKindsCopy)
                                    {
                                        // Only kinds numerically above SwitchRackingDsnElement are
                                        // handled here, and the shaft/bar range is excluded, in
                                        // line with the defaults loop.
                                        var considerControlData =
                                                /* (int)cdKind > (int)ControlDataKind.SwitchRackingDsnElement &&: other version, no such member here */
                                                /* !((int)cdKind >= (int)ControlDataKind.ShaftFrontCenter && (int)cdKind <= (int)ControlDataKind.BarRemoverDown) &&: other version, no such member here */
                                                expandedCdIncludes.Contains(cdKind);

                                        if (considerControlData)
                                        {
                                            var rowControlDataIsForced = cds.Contains(cdKind);

                                            // Kinds that are neither selected in this row nor part
                                            // of a whole selected row become transparent, so
                                            // pasting leaves the target unchanged.
                                            if (!(rowControlDataIsForced | rowData.IsRowSelected))
                                            {
                                                var controlDataW = slicedRowData.GetOrDefault(cdKind).GetWriteable();
                                                if (!controlDataW.IsTransparent)
                                                {
                                                    controlDataW.IsTransparent = true;
                                                    slicedRowData.Set(cdKind, controlDataW);
                                                }
                                            }
                                            else
                                            {
                                                if (!rowData.IsDefault(cdKind))
                                                {
                                                    var controlDataW = rowData.GetOrDefault(cdKind).GetWriteable();
                                                    if (rowData.IsRowSelected | rowControlDataIsForced)
                                                    {
                                                        slicedRowData.Set(cdKind, controlDataW);
                                                    }
                                                }
                                                else
                                                {
                                                    if (rowData.IsRowSelected | rowControlDataIsForced)
                                                    {
                                                        // A default source value is written out explicitly
                                                        // so that the paste overwrites the target and does
                                                        // not pass it through.
                                                        slicedRowData.Set(cdKind, DefaultControlDataWrapper.Default);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    
                                    // This assignment runs for every row, so it also replaces the
                                    // value set only for selected rows earlier.
                                    slicedRowData.IsDesignRow = rowData.IsDesignRow;
                                }
                            }
                        }
                    }
                }
            }

            #endregion

            #region CONTROL DATA COLUMNS
            for (var icol = iColumnMin; icol <= iColumnMax; icol++)
            {
                var columnData = Columns[icol];
                var slicedColumnData = slicedPatternElement.StateData.GetColumnByIndex(icol - iColumnMin) as ColumnData;

                if (slicedColumnData != null)
                {
                    foreach (var kind in columnData.UsedControlData)
                    {
                        // Shadow pre-column data is not copied with the column data.
                        if (false /* kind == ControlDataKind.ShadowControlDataPreColumn: other version, no such member here */) continue;
                        var dataWriteable = columnData.GetOrDefault(kind);
                        // Source column icol is written to column icol - iColumnMin in the copy,
                        // matching the needle slicing.
                        slicedColumnData.SetDirect(kind, (ControlDataBase)dataWriteable, true);
                    }
                }
            }

            
            #endregion

            #region KW reset soft layer

            // For KW, rows whose transparency goes beyond TransparentForStatistic/KnittingHard
            // name the layer that was really selected.
            if (IsStateKw)
            {
                var desiredPatternArea = new NeedleTransparency[]
                {
                    NeedleTransparency.TransparentForStatistic,
                    // other version: NeedleTransparency.KnittingHard, (no such transparency here)
                };
                
                HashSet<KwLayer> layerCollector = new HashSet<KwLayer>();

                foreach (RowData slicedRowData in slicedPatternElement.StateData.Rows)
                {
                    
                    var hasNoDesiredPatternArea = slicedRowData.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).Occurrences.Except(desiredPatternArea).Any();
                    // entfernung der vikarisierenden row's bei KW
                    if (hasNoDesiredPatternArea)
                    {
                        var knittingLayer = slicedRowData.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer;
                        if (knittingLayer.HasValue)
                            layerCollector.Add(knittingLayer.Value);
                    }
                }

                // other version: KwLayer removingKwLayer = KwLayer.None; (no such KW layers here: L0/L1/L0L1 only, so no row is removed)
                // other version: if (layerCollector.Count == 1)
                // other version: {
                    // other version: if ((byte)layerCollector.FirstOrDefault() == (byte)KwLayer.LayerC)
                        // other version: removingKwLayer = KwLayer.TodoNoKw;
                    // other version: else if (layerCollector.FirstOrDefault() == KwLayer.TodoNoKw)
                        // other version: removingKwLayer = KwLayer.LayerC;

                    // other version: var rowsForRemoving = slicedPatternElement.StateData.Rows.Where(row => row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer == removingKwLayer).ToArray();
                    // other version: slicedPatternElement.StateData.RemoveRows(rowsForRemoving);
                // other version: }
            }
            #endregion

            IDelocalizer delocalizer = DependencyInjectionFactory.GetInstance<IDelocalizer>();
            // The exported object is returned, not slicedPatternElement, which is cleaned up after
            // export.
            delocalizer.ExportPatternElement(slicedPatternElement, out var sliced);
            switch (this)
            {
                // Form data comes from the owning single pattern or pattern element. Other state
                // kinds export without it.
                case IDesignStateData designStateData:
                    delocalizer.ExportFormDataToPatternElement(slicedPatternElement, sliced, designStateData.SinglePattern);
                    break;
                case IPatternElementStateData patternElementStateData:
                    delocalizer.ExportFormDataToPatternElement(slicedPatternElement, sliced, patternElementStateData.PatternElement);
                    break;
            }

            slicedPatternElement.Cleanup();
            sliced.MetaData.IsCreatedWithForcedCopyOfAllControlData = bCdExplicit;
            sliced.MetaData.SourcePatternProjectId = PatternProject.MetaData.Id;
            return sliced;
        }
    }
}
