/*
 * Inserts a knitting element (module) into destination rows at the hit spans in the arguments,
 * with optional colour, stitch length and shape flag values. It moves the arguments into an
 * IKEInsert, builds a NeedleDataKind mask of what to copy, and chooses design or technic mode from
 * the state data type or the F10 key. For each hit span it then fills an IKEIStruct with source
 * and destination positions and calls InsertTo. In technic mode the hit-span keys are first turned
 * from row indexes into row ids, and the work runs on one thread. Masked overlay positions are
 * inserted last, and a renumber flag set for F10 is restored at the end.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using System.Windows.Input;
using System.Threading.Tasks;
using System;

namespace Phx.Components.Technic
{
    public class KnittingElementInsert : IKnittingElementInsert
    {
        /// <summary>
        /// Outside technic mode, rows holds the destination rows that the hit-span keys index.
        /// offsetX is subtracted from each span start for the per-row destination X in the design
        /// path.
        /// </summary>
        public void InsertKnittingElementsWithKeInsert(IRowData[] rows, IStateDataBase stateDataBase, int offsetX, KnittingElementInsertArgs args)
        {
            var itColor = args.ColorItem;
            var isDeleteStitchLengthFront = args.IsDeleteStitchLengthFront;
            var isDeleteStitchLengthRear = args.IsDeleteStitchLengthRear;
            var itStFront = args.StitchLengthFront;
            var itStRear = args.StitchLengthRear;
            var isDeleteStitchLengthSecondFront = args.IsDeleteStitchLengthSecondFront;
            var isDeleteStitchLengthSecondRear = args.IsDeleteStitchLengthSecondRear;
            var itStSecFront = args.StitchLengthSecondFront;
            var itStSecRear = args.StitchLengthSecondRear;
            var keModule = args.ModuleData;
            // Without module data nothing is inserted, and the method returns before any state is
            // changed.
            if (keModule == null)
                return;
            
            // True only when technic mode comes from F10; only then is
            // IsIgnoreRenumberCdRowNumberVisuals changed and later restored.
            bool enterTechnicMode = false;

            bool isIgnoreRenumberCdRowNumberVisuals = stateDataBase.IsIgnoreRenumberCdRowNumberVisuals;
            IKEInsert insert = DependencyInjectionFactory.GetInstance<IKEInsert>();
            // Expanded or technic state data always means technic mode, whatever the keyboard
            // state.
            insert.IsTechnicMode = stateDataBase is IExpandedStateData || stateDataBase is ITechnicStateData;
            insert.HasWriteXYSrcOffsetData = args.HasWriteXYSrcOffsetData;
            if (!insert.IsTechnicMode)
            {
                // Keyboard.IsKeyDown reads the current WPF keyboard state, so holding F10 during
                // the call switches design data into technic mode.
                insert.IsTechnicMode = Keyboard.IsKeyDown(Key.F10);
                enterTechnicMode = insert.IsTechnicMode;
            }
            if (insert.IsTechnicMode)
            {
                // Sets the caller's ParallelOptions object to one degree, so the span loop below
                // runs one span at a time.
                args.ParallelOptions.MaxDegreeOfParallelism = 1;
                if (enterTechnicMode)
                {
                    //rows of middle ui (design) are ignored in safety data calculation
                    stateDataBase.IsIgnoreRenumberCdRowNumberVisuals = true;    
                }
            }

            var hitOverlaidPositionsWithMask = args.HitOverlaidPositionsWithMask;
            var hitSpans = args.HitSpans;

            bool isMaskPoints = args.IsMaskPoints;

            // Starts with no data kinds; each active insert mode below adds its kinds with OR.
            NeedleDataKind dataKindMask = 0;
            if (args.IsInsertModeNeedleActions)
            {
                dataKindMask |= NeedleDataKind.VisualSymbol |
                                NeedleDataKind.KeKey |
                                NeedleDataKind.NeedleActionFront |
                                NeedleDataKind.NeedleActionRear;
                if (insert.IsTechnicMode)
                {
                    // other version: dataKindMask |= NeedleDataKind.SelectorTechnic | NeedleDataKind.ConstantTechnic;
                    // other version: dataKindMask |= NeedleDataKind.TechnicFront | NeedleDataKind.TechnicRear;

                    //!!do not insert visual bits in technic mode - this bits are calculated (if active)
                    //! and not stored!
                    dataKindMask &= ~NeedleDataKind.VisualSymbol;
                }
            }


            // Control data is not part of the mask; it is passed to the insert as its own switch.
            insert.DoInsertControlData = args.IsInsertModeControlData;

            if (args.IsInsertModeColors)
                dataKindMask |=
                    NeedleDataKind.ColorIndexFront | NeedleDataKind.ColorIndexRear |
                    NeedleDataKind.YcDefinitionColorKeyFront | NeedleDataKind.YcDefinitionColorKeyRear;

            if (args.IsInsertModeStitchLength)
                dataKindMask |=
                    NeedleDataKind.StitchLengthIndexFront |
                    NeedleDataKind.StitchLengthIndexRear;

            if (args.IsInsertModeShapeBorderOption)
            {
                dataKindMask |=
                    NeedleDataKind.FormFlags /* | NeedleDataKind.ShapeBorderOption: other version */;
                dataKindMask |=
                    NeedleDataKind.FormFlagsL1 /* | NeedleDataKind.ShapeBorderOptionL1: other version */;
            }

            #region *** set color ***
            // Colour has no delete flag, so without a colour item the insert keeps its own colour
            // value.
            if (itColor != null)
                insert.Color = itColor.Key;

            #endregion
            #region *** set stitch lenght ***
            // A given stitch length wins over the delete flag; the delete flag alone writes
            // Key16.Empty; with neither, the insert keeps its value. The same rule holds for the
            // rear and second stitch lengths below.
            if (itStFront != null)
                insert.StitchLengthFront = itStFront?.Key ?? Key16.Empty;
            else if (isDeleteStitchLengthFront)
                insert.StitchLengthFront = Key16.Empty;

            if (itStRear != null)
                insert.StitchLengthRear = itStRear?.Key ?? Key16.Empty;
            else if (isDeleteStitchLengthRear)
                insert.StitchLengthRear = Key16.Empty;
            #endregion
            #region *** set stitch lenght second***
            if (itStSecFront != null)
                insert.StitchLengthSecondFront = itStSecFront?.Key ?? Key16.Empty;
            else if (isDeleteStitchLengthSecondFront)
                insert.StitchLengthSecondFront = Key16.Empty;

            if (itStSecRear != null)
                insert.StitchLengthSecondRear = itStSecRear?.Key ?? Key16.Empty;
            else if (isDeleteStitchLengthSecondRear)
                insert.StitchLengthSecondRear = Key16.Empty;
            #endregion
            #region *** set shape flag ***
            // A given shape flag wins; otherwise the delete flag resets it to FormFlags.None.
            if (args.ShapeFlag.HasValue)
                insert.ShapeFlag = args.ShapeFlag.Value;
            else if (args.IsDeleteAttributeShapeNeedleData)
                insert.ShapeFlag = FormFlags.None;

            if (args.ShapeFlagL1.HasValue)
                insert.ShapeFlagL1 = args.ShapeFlagL1.Value;
            else if (args.IsDeleteAttributeShapeNeedleData)
                insert.ShapeFlagL1 = FormFlags.None;


            // Any shape flag value on the insert adds its form-flag kind to the mask, even when
            // shape border option mode is off.
            if (insert.ShapeFlag.HasValue)
                dataKindMask |= NeedleDataKind.FormFlags;

            if (insert.ShapeFlagL1.HasValue)
                dataKindMask |= NeedleDataKind.FormFlagsL1;
            #endregion

            IModuleStateData ikesd = keModule.StateData;

            // designRows lists only the module's design rows, while idNrows is indexed by row
            // index and is used to test neighbouring rows.
            IRowData[] designRows = ikesd.DesignRows.ToArray();
            IRowData[] idNrows = ikesd.Rows.ToArray();
            Dimension<int> drawingSizeOfKnittingElement;
            (int, int) hidingColumnsLeftAndRight;
            // The drawing width and the hidden left and right columns depend on the mode; Item1,
            // the left hidden column count, is the source X where each element starts.
            if (insert.IsTechnicMode)
            {
                drawingSizeOfKnittingElement = keModule.GetDrawingSizeOfKnittingElementTechnic(out hidingColumnsLeftAndRight);
            }
            else
            {
                drawingSizeOfKnittingElement = keModule.GetDrawingSizeOfKnittingElementDesign(out hidingColumnsLeftAndRight);
            }

            if (insert.IsTechnicMode)
            {

                // The same spans, re-keyed by destination row id instead of row index.
                Dictionary<int, List<PhxSpan<int>>> technicHitSpans = new Dictionary<int, List<PhxSpan<int>>>();


                int destKeSrcIndex = 0;
                int destKeDestIndex = 0;
                bool first = true;
                foreach (var hp in hitSpans)
                {
                    int destKeDestIndexTmp;
                    // The first key is the anchor. A negative key is kept as it is for all three
                    // values; otherwise the anchor's visual row number is noted and the key is
                    // replaced by that row's RowId.
                    if (first)
                    {
                        if (0 > hp.Key)
                        {
                            destKeDestIndexTmp = hp.Key;
                            destKeDestIndex = hp.Key;                            
                            destKeSrcIndex = hp.Key;
                        }
                        else
                        {
                            destKeDestIndex = hp.Key;
                            destKeSrcIndex = rows[hp.Key].VisualRowNumber;
                            destKeDestIndexTmp = (int) rows[hp.Key].RowId;    
                        }
                        first = false;
                    }
                    else
                    {
                        // Each later key maps to the visual row at the same distance from the
                        // anchor. With anchor key 10 at visual row 4, key 13 looks for visual row
                        // 7 and uses the RowId of the first row found. When no row has that
                        // number, a visual row of 1 or more skips the span, and a lower one keeps
                        // the raw key.
                        var visRow = destKeSrcIndex + (hp.Key - destKeDestIndex);
                        var rowsFiltered = stateDataBase.Rows.Where(vr => vr.VisualRowNumber == visRow);
                        if (null == rowsFiltered || !rowsFiltered.Any())
                            if (1 <= visRow)
                                continue; // we are entering a tile border
                            else
                                destKeDestIndexTmp = hp.Key;
                        else
                            destKeDestIndexTmp = (int)rowsFiltered.First().RowId;
                    }
                    // Dictionary.Add throws when two keys resolve to the same row id.
                    technicHitSpans.Add(destKeDestIndexTmp, hp.Value);

                }
                // Clears the dictionary the caller passed in args.HitSpans before switching to the
                // re-keyed one.
                hitSpans.Clear();
                hitSpans = technicHitSpans;
            }

            // All iterations share one insert object; the lock around factory calls below
            // serialises instance creation across workers.
            Parallel.ForEach(hitSpans, args.ParallelOptions, (hp, hploopState) =>
            {
                foreach (PhxSpan<int> hitSpan in hp.Value)
                {
                    int rPos = hp.Key;
                    int maxKeHeight = 1; // the max needle action (count) height of a element of a the span (line OR column)
                    // Negative keys produce no insert; outside technic mode, neither do keys
                    // beyond the rows array.
                    if ((insert.IsTechnicMode || rPos < rows.Length) && 0 <= rPos)
                    {
                        // In design mode the key indexes rows and is turned into that row's
                        // RowIndex in the state data; in technic mode it is a row uid looked up to
                        // its RowIndex.
                        if (!insert.IsTechnicMode)
                            rPos = rows[rPos].RowIndex;
                        if (insert.IsTechnicMode && 0 <= rPos)
                        {
                            rPos = stateDataBase.GetRowByUid((uint)rPos).RowIndex;
                        }
                        IKEIStruct kEIStruct;
                        lock (this)
                        {
                            kEIStruct = DependencyInjectionFactory.GetInstance<IKEIStruct>();
                        }
                        kEIStruct.DestStateData = stateDataBase;
                        kEIStruct.KEStateData = keModule.StateData;
                        // Assigned after DestStateData so that the XYTo setter can find RowUidTo.
                        kEIStruct.XYTo = new Position<int>(hitSpan.Start, rPos);

                        if (!insert.IsTechnicMode)
                        {
                            #region *** design the move ***
                            // The design path builds one position entry per source design row,
                            // each going to the next destination row.
                            kEIStruct.KEIPosInsert = new List<IKEIPositions>();
                            for (int iRowsDesign = 0; iRowsDesign < designRows.Length; iRowsDesign++)
                            {
                                // The while loop walks runs of consecutive design rows. With
                                // design rows at indexes 2, 3 and 4, the first pass uses all three
                                // and moves iRowsDesign to 2, so the for loop then ends with no
                                // row used twice.
                                var istart = designRows[iRowsDesign].RowIndex;
                                // loop because row can contain more than 1 design row
                                while (istart < ikesd.NrOfRows &&
                                    (insert.IsTechnicMode && idNrows[istart].IsTechnicalRow ||
                                     !insert.IsTechnicMode && idNrows[istart].IsDesignRow))
                                {
                                    IKEIPositions kEIPos;
                                    lock (this)
                                    {
                                        kEIPos = DependencyInjectionFactory
                                            .GetInstance<IKEIPositions>();
                                    }
                                    // Each source entry starts after the hidden left columns and
                                    // spans the element's drawing width.
                                    kEIPos.XYFrom = new Position<int>(hidingColumnsLeftAndRight.Item1, istart);
                                    kEIPos.SpanLength = drawingSizeOfKnittingElement.Width;
                                    // The per-row destination X subtracts offsetX, while
                                    // kEIStruct.XYTo uses the raw span start.
                                    int xOff = hitSpan.Start - offsetX;
                                    kEIPos.XYTo = new Position<int>(xOff, rPos); // the a single element X

                                    if (0 < kEIPos.SpanLength)
                                    {
                                        // how many elements
                                        int countElementsOfLine = hitSpan.Count / kEIPos.SpanLength;
                                        // This is a ceiling division: a span of 10 needles with an
                                        // element width of 4 gives 2, plus 1 for the remainder, so
                                        // 3 elements. The largest count seen becomes the height
                                        // passed to InsertTo.
                                        countElementsOfLine += (0 < hitSpan.Count % kEIPos.SpanLength)
                                            ? 1
                                            : 0; // add 1 if rest of division
                                        maxKeHeight = Math.Max(maxKeHeight, countElementsOfLine);
                                    }

                                    kEIStruct.KEIPosInsert.Add(kEIPos);

                                    // Moving rPos and istart together puts each following source
                                    // row on the next destination row.
                                    rPos++;
                                    istart++;
                                    if (istart < ikesd.NrOfRows &&
                                        insert.IsTechnicMode == false && idNrows[istart].IsDesignRow)
                                        iRowsDesign++;
                                }
                            }
                            insert.InsertTo(kEIStruct, maxKeHeight, dataKindMask, args.IsActiveDrawing, args.Edging);

                            #endregion
                        }
                        else
                        {
                            // As in the design path, a zero width keeps the default height.
                            if (0 < drawingSizeOfKnittingElement.Width)
                            {
                                // The technic path builds no position list; only the element count
                                // over the span changes the height. A 9-needle span with width 3
                                // gives 3.
                                int countElementsOfLine = hitSpan.Count / drawingSizeOfKnittingElement.Width;
                                countElementsOfLine += (0 < hitSpan.Count % drawingSizeOfKnittingElement.Width)
                                    ? 1
                                    : 0; // add 1 if rest of division
                                maxKeHeight = Math.Max(maxKeHeight, countElementsOfLine);
                            }
                            insert.InsertTo(kEIStruct, maxKeHeight, dataKindMask, args.IsActiveDrawing, args.Edging);
                        }
                    }
                }
            });

            // Mask inserts run after all spans, one at a time; the outer key is the destination
            // row and the inner key is the destination X.
            if (isMaskPoints && hitOverlaidPositionsWithMask != null)
            {
                foreach (KeyValuePair<int, Dictionary<int, bool[,]>> hp in hitOverlaidPositionsWithMask)
                foreach (KeyValuePair<int,bool[,]> hpDict in hp.Value)
                {
                    int rPos = hp.Key;
                    int xOff = hpDict.Key;
                    IKEIStruct kEIStruct;
                    lock (this)
                    {
                        kEIStruct = DependencyInjectionFactory.GetInstance<IKEIStruct>();
                    }
                    kEIStruct.DestStateData = stateDataBase;
                    kEIStruct.KEStateData = keModule.StateData;

                    // All source needles are made fully transparent first; MaskPositions then sets
                    // the masked design-row needles to InsideForm. This writes into
                    // keModule.StateData rows.
                    kEIStruct.SetAllActivePos(NeedleTransparency.FullyTransparent);
                    kEIStruct.KEIPosInsert = null;
                    kEIStruct.UseTransparency = true;
                    kEIStruct.MaskPositions(hpDict.Value, true);
                    // The row key is used here without the index or uid conversion done in the
                    // span loop.
                    kEIStruct.XYTo = new Position<int>(xOff, rPos);

                    // Each mask insert uses a height of 1.
                    insert.InsertTo(kEIStruct, 1, dataKindMask, args.IsActiveDrawing, args.Edging);
                }
            }
            // The renumber flag is restored only when F10 changed it, to the value read at the
            // start.
            if (enterTechnicMode)
            {
                stateDataBase.IsIgnoreRenumberCdRowNumberVisuals = isIgnoreRenumberCdRowNumberVisuals;
            }
        }

    }
}
