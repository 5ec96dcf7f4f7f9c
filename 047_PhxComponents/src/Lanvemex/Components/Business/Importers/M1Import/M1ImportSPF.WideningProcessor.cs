/*
 * Computes where the start, repeat and end elements of a widening or narrowing module are inserted
 * across three rows, and rewrites per-needle row data around such inserts. CalcInsertPositions
 * uses isWidening and whether cycles give a direction to choose a calculator for each row. Each
 * calculator fills that row's ElementInsertData with an anchor, an insert X, left and right deltas
 * and, for row 1, a Y offset within the knit row. All positions are relative to three shared
 * RefInt anchors: border, repeat range start and repeat range end. Tetris sets those anchors'
 * Values from the element extents that ElementInsertData.MinMax reports, so each anchor lies at
 * least one column past the group before it. CopyRangeMarks and
 * ReplaceTransparentSymbolIdsWithEmpty read and write IRowData needle arrays from index 1 upward.
 */
namespace Phx.Components.Business.Importers.M1Import {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using SystemFramework = global::System;
	using Phx.Components.Data.PatternData;
	using Phx.Components.Data.PatternData.State;
	
    using Phx.Framework;
	using Phx.Components.Data.PatternData.KnittingElements;
	
	
	public partial class ImportSPF : IImportSPF {
        
        /// <summary>
        /// Processor for widening
        /// </summary>
        private partial class ProcessorKeWidening {

            #region calc insert positions in widening elements

            /// <summary>
            /// Fills the insert data of all three rows for one module. Widening and narrowing
            /// differ in two ways only: how row 1 is chained when cycles give a direction, and the
            /// sign of the racking passed for row 2. Rows 0 and 1 get a zero racking unless
            /// CalcWideningModuleRow0 handles row 0. The anchors are only stored in the elements
            /// here; their Values are set separately.
            /// </summary>
            private void CalcInsertPositions(ImportedDirMetaData dirMetaData, ImportedContainerMetaData c,
                bool bHaveCyclesDirection, bool bDirectionLeft2Right,
                RefInt anchorBorder, RefInt anchorRepeatRangeStart, RefInt anchorRepeatRangeEnd,
                ref ElementInsertData m1ModuleDataRow0Start, ref ElementInsertData m1ModuleDataRow0Repeat, ref ElementInsertData m1ModuleDataRow0End,
                ref ElementInsertData m1ModuleDataRow1Start, ref ElementInsertData m1ModuleDataRow1RepeatA, ref ElementInsertData m1ModuleDataRow1RepeatB, ref ElementInsertData m1ModuleDataRow1End,
                ref ElementInsertData m1ModuleDataRow2Start, ref ElementInsertData m1ModuleDataRow2Repeat, ref ElementInsertData m1ModuleDataRow2End) {

                // The racking limit is taken from the side the module runs towards, and a missing
                // attribute counts as 0. For example, a left-to-right module with
                // attribMaxRackingToTheRight = 4 gives +4 to row 2 when widening and -4 when
                // narrowing.
                int attribMaxRacking = (bDirectionLeft2Right ? c.attributes.attribMaxRackingToTheRight : c.attributes.attribMaxRackingToTheLeft).GetValueOrDefault(0);
                int elementGap = m1ModuleDataRow0End.MetaData.attributes.attribGenericValue1.GetValueOrDefault(0);
                int RepeatGap = m1ModuleDataRow0Repeat.MetaData.attributes.attribGenericValue1.GetValueOrDefault(0);

                if(isWidening) {

                    // With a cycle direction, row 0 gets its own layout, in which the repeat can
                    // hang off the repeat-end anchor. Row 1 then follows the per-element cycle
                    // offsets.
                    if(bHaveCyclesDirection) {
                        CalcWideningModuleRow0(anchorBorder, anchorRepeatRangeStart, anchorRepeatRangeEnd,
                        m1ModuleDataRow0Start, m1ModuleDataRow0Repeat, m1ModuleDataRow0End);

                        // Widening chains row 1 left to right from the border: start, then
                        // RepeatA, RepeatB and End, each shifted by the previous element's cycle.
                        CalcWideningRow1WithCycles(anchorBorder, m1ModuleDataRow1Start,
                        m1ModuleDataRow1RepeatA, m1ModuleDataRow1RepeatB, m1ModuleDataRow1End);

                        CalcWideningRow2(attribMaxRacking, anchorBorder, anchorRepeatRangeStart, anchorRepeatRangeEnd,
                            m1ModuleDataRow2Start, m1ModuleDataRow2Repeat, m1ModuleDataRow2End);
                    } else {
                        // Without a cycle direction, every row uses the row 2 layout. Rows 0 and 1
                        // use zero racking, so only row 2's end is pulled in by the racking limit.
                        CalcWideningRow2(0, anchorBorder, anchorRepeatRangeStart, anchorRepeatRangeEnd,
                            m1ModuleDataRow0Start, m1ModuleDataRow0Repeat, m1ModuleDataRow0End);

                        // Row 1 passes RepeatA as its single repeat element, so RepeatB gets no
                        // position in this branch.
                        CalcWideningRow2(0, anchorBorder, anchorRepeatRangeStart, anchorRepeatRangeEnd,
                            m1ModuleDataRow1Start, m1ModuleDataRow1RepeatA, m1ModuleDataRow1End);

                        CalcWideningRow2(attribMaxRacking, anchorBorder, anchorRepeatRangeStart, anchorRepeatRangeEnd,
                            m1ModuleDataRow2Start, m1ModuleDataRow2Repeat, m1ModuleDataRow2End);
                    }
                } else {

                    if(bHaveCyclesDirection) {
                        CalcWideningModuleRow0(anchorBorder, anchorRepeatRangeStart, anchorRepeatRangeEnd,
                        m1ModuleDataRow0Start, m1ModuleDataRow0Repeat, m1ModuleDataRow0End);

                        // Narrowing chains row 1 right to left, starting from End and working back
                        // to Start.
                        CalcNarrowingRow1WithCycles(anchorBorder, m1ModuleDataRow1Start,
                        m1ModuleDataRow1RepeatA, m1ModuleDataRow1RepeatB, m1ModuleDataRow1End);

                        // The negated racking raises row 2's end deltaX in CalcWideningRow2 by the
                        // racking amount. For example, racking 4 and zero gaps give +4 instead of
                        // -4.
                        CalcWideningRow2(-attribMaxRacking, anchorBorder, anchorRepeatRangeStart, anchorRepeatRangeEnd,
                            m1ModuleDataRow2Start, m1ModuleDataRow2Repeat, m1ModuleDataRow2End);
                    } else {
                        CalcWideningRow2(0, anchorBorder, anchorRepeatRangeStart, anchorRepeatRangeEnd,
                            m1ModuleDataRow0Start, m1ModuleDataRow0Repeat, m1ModuleDataRow0End);

                        CalcWideningRow2(0, anchorBorder, anchorRepeatRangeStart, anchorRepeatRangeEnd,
                            m1ModuleDataRow1Start, m1ModuleDataRow1RepeatA, m1ModuleDataRow1End);

                        CalcWideningRow2(-attribMaxRacking, anchorBorder, anchorRepeatRangeStart, anchorRepeatRangeEnd,
                            m1ModuleDataRow2Start, m1ModuleDataRow2Repeat, m1ModuleDataRow2End);
                    }
                }
            }

            #region Tetris
            /// <summary>
            /// Assigns Values to the three anchors from the extents of the elements already
            /// attached to them. Left border comes first, then repeat range start, then repeat
            /// range end, each computed from the one before. Only rows flagged for insertion take
            /// part in the per-row passes. Row 0's end element is passed in but is not read here.
            /// </summary>
            private void Tetris(List<ElementInsertData> m1ModList, bool bInsertRow0, bool bInsertRow1, bool bInsertRow2,
                RefInt anchorLeftBorder, RefInt anchorRepeatRangeStart, RefInt anchorRepeatRangeEnd,
                ElementInsertData m1ModuleDataRow0End) {

                bool[] bInsertRow = new bool[3] { bInsertRow0, bInsertRow1, bInsertRow2 };

                int minX = 0, maxX = 0;
                int minX2 = 0, maxX2 = 0;

                // The left border is measured at Value 0 over rows 0 to 3. The anchor is then set
                // to -minX so the leftmost element lands on column 0. For example, minX = -3 gives
                // anchorLeftBorder.Value = 3.
                anchorLeftBorder.Value = 0;
                ElementInsertData.MinMax(m1ModList, ref minX, ref maxX, anchorLeftBorder, 0, 3, true, true, false, false);
                anchorLeftBorder.Value = -minX;
                m1ModList.FindAll(x => x.Anchor == anchorLeftBorder);
                int minX3 = 0, maxX3 = 0;

                anchorRepeatRangeStart.Value = 0;
                // The repeat-start anchor begins at the left border's Value and is raised row by
                // row. It is measured at Value 0, so minX2 is the repeat group's own left offset.
                int shiftX = anchorLeftBorder.Value;
                for(int row = 0; row < 3; row++) {
                    if(bInsertRow[row]) { // Wenn inserted eine neue row kommt, dann kann diese Richtung die Steilheit sowie die darunter liegenden Reihen beeinflussen
                        if(ElementInsertData.MinMax(m1ModList, ref minX, ref maxX, anchorLeftBorder, row, row, false, true, false, false))
                            if(ElementInsertData.MinMax(m1ModList, ref minX2, ref maxX2, anchorRepeatRangeStart, row, row, false, true, false, false)) {

                                // In a row that holds both border and repeat elements, the
                                // repeat's leftmost column must land one past the border's
                                // rightmost column. For example, maxX = 5 and minX2 = -2 require a
                                // Value of at least 8. A row missing either group adds no
                                // constraint.
                                shiftX = Math.Max(shiftX, -minX2 + maxX + 1);
                            }
                    }
                }
                anchorRepeatRangeStart.Value = shiftX;

                // Fall 1
                ElementInsertData.MinMax(m1ModList, ref minX, ref maxX, anchorLeftBorder, 0, 3, false, true, false, true);
                // Across all rows together, the repeat-start anchor must also be past the border
                // group's maximum. This pass uses different MinMax flags from the per-row loop, so
                // it can raise the Value further.
                if(anchorRepeatRangeStart.Value < maxX + 1)
                    anchorRepeatRangeStart.Value = maxX + 1;
                ElementInsertData.MinMax(m1ModList, ref minX2, ref maxX2, anchorRepeatRangeStart, 0, 3, false, true, false, false);
                // If repeat-start elements still reach left of column 0, both anchors move right
                // by that overhang, which keeps their distance. For example, minX2 = -2 adds 2 to
                // each.
                if(minX2 < 0) { anchorLeftBorder.Value += -minX2; anchorRepeatRangeStart.Value += -minX2; }


                int minY = 0, maxY = 0;

                // Fall 2

                anchorRepeatRangeEnd.Value = 0;
                // The end anchor starts one column past the repeat-start anchor. It is measured at
                // Value 0 and raised per row.
                shiftX = anchorRepeatRangeStart.Value + 1;
                for(int row = 0; row < 3; row++) {
                    if(bInsertRow[row]) { // Wenn inserted eine neue row kommt, dann kann diese Richtung die Steilheit sowie die darunter liegenden Reihen beeinflussen
                        // In each inserted row, the nearest group to the left is the repeat-start
                        // group if it has elements in that row. Otherwise the border group is
                        // used. With neither, maxX2 = -1, so the row only asks for the end group's
                        // own left offset to be covered.
                        if(!ElementInsertData.MinMax(m1ModList, ref minX2, ref maxX2, anchorRepeatRangeStart, row, row, false, true, false, false))
                            if(ElementInsertData.MinMax(m1ModList, ref minX3, ref maxX3, anchorLeftBorder, row, row, false, true, false, false)) {
                                minX2 = minX3;
                                maxX2 = maxX3;
                            } else maxX2 = -1;

                        // The end group's leftmost column must be one past that right edge. If the
                        // row has no end elements, the right edge + 1 is used directly.
                        if(ElementInsertData.MinMax(m1ModList, ref minY, ref maxY, anchorRepeatRangeEnd, row, row, false, true, false, false))
                            shiftX = Math.Max(shiftX, -minY + maxX2 + 1);
                        else
                            shiftX = Math.Max(shiftX, maxX2 + 1);
                    }
                }
                anchorRepeatRangeEnd.Value = shiftX;
                // A final check over all rows uses a different MinMax flag. If the end group's
                // minimum still lies left of the repeat-start anchor, the end anchor moves right
                // by the difference. For example, a start Value of 10 and minY = 7 add 3.
                ElementInsertData.MinMax(m1ModList, ref minY, ref maxY, anchorRepeatRangeEnd, 0, 3, false, true, true, false);
                if(minY < anchorRepeatRangeStart.Value)
                    anchorRepeatRangeEnd.Value += anchorRepeatRangeStart.Value - minY;
            }

            #endregion

            #region Row0
            /// <summary>
            /// Lays out row 0 when cycles give a direction. The repeat is anchored at the
            /// repeat-range end when its gap is positive, and at the repeat-range start otherwise.
            /// The end element is then placed either from its own gap or directly after the repeat.
            /// All three gaps come from attribGenericValue1, and a missing value counts as 0.
            /// </summary>
            private void CalcWideningModuleRow0(RefInt anchorBorder, RefInt anchorRepeatRangeStart, RefInt anchorRepeatRangeEnd,
                ElementInsertData m1ModuleDataRowStart, ElementInsertData m1ModuleDataRowRepeat, ElementInsertData m1ModuleDataRowEnd) {

                int elementGap = m1ModuleDataRowStart.MetaData.attributes.attribGenericValue1.GetValueOrDefault(0);
                int repeatGap = m1ModuleDataRowRepeat.MetaData.attributes.attribGenericValue1.GetValueOrDefault(0);
                int endGap = m1ModuleDataRowEnd.MetaData.attributes.attribGenericValue1.GetValueOrDefault(0);

                bool bShiftModuleDone = false;

                // A positive repeat gap needs a start element to hang its right delta on. If there
                // is none, the transparent dummy is fetched into Start.KnitElement through the out
                // argument, and the flag records this for the right-delta decrement below.
                if(repeatGap > 0 && m1ModuleDataRowStart.KnitElement == null) {
                    // there is no module, so make the transparent module here.
                    ImportedKnittingElementMetaData metaDatatransparentModule = null;
                    P.getKnitElementData(P.dummyModuleDataTransparent.Key.UnFlaggedKey, out m1ModuleDataRowStart.KnitElement, out metaDatatransparentModule, true, true);
                    bShiftModuleDone = true;
                }

                // The repeat counts as transparent when it has no knit element, or when its
                // SourceKey4PseudoModule custom metadata equals the transparent dummy's key. Only
                // a non-transparent repeat pulls the end element left further down.
                bool bRepeatIsTransparent = false;
                if(m1ModuleDataRowRepeat.KnitElement == null)
                    bRepeatIsTransparent = true;
                else if(m1ModuleDataRowRepeat.KnitElement.MetaData.GetCustomMetaData("SourceKey4PseudoModule") != null)
                    bRepeatIsTransparent = ((ushort)m1ModuleDataRowRepeat.KnitElement.MetaData.GetCustomMetaData("SourceKey4PseudoModule").Value) == P.dummyModuleDataTransparent.Key.Key;

                m1ModuleDataRowStart.Anchor = anchorBorder;
                // A non-negative gap becomes a left delta at insert position 0. A negative gap
                // moves the insert position instead. For example, elementGap = 3 gives (0, 3) and
                // elementGap = -2 gives (-2, 0).
                if(elementGap >= 0) {
                    m1ModuleDataRowStart.ModuleInsertPositionX = 0;
                    m1ModuleDataRowStart.LeftDeltaX = elementGap;
                } else {
                    m1ModuleDataRowStart.ModuleInsertPositionX = elementGap;
                    m1ModuleDataRowStart.LeftDeltaX = 0;
                }
                // The repeat gap is kept as the start element's right delta. The clamp that
                // follows stops X + RightDeltaX going below 0. For example, X = 2 and repeatGap =
                // -5 give RightDeltaX = -2.
                m1ModuleDataRowStart.RightDeltaX = repeatGap;

                // Follgendes Problem festgestellt:
                // Wenn ein Transparentes Modul direkt auf der Repeat Start Reihe alleine steht, und im Rapport eine spitze entsteht, dann
                // wird das Modul mit positivem Deltax nach rechts geschoben und somit die spitze aufgebrochen.
                // Zusätzlich kommt hier hinzu, das bei wirklich isolierten Transparenten Modulen, das Delta nicht gesetzt werden darf.
                if(m1ModuleDataRowStart.X + m1ModuleDataRowStart.RightDeltaX < 0)
                    m1ModuleDataRowStart.RightDeltaX = -m1ModuleDataRowStart.X;
                // Wenn ein dummy transluzentes modul angelegt wurde, dann muss das RIGHT delta auf 0 gesetzt werden.
                // Dieses elemenet sieht zwar durchsichtig aus, ist aber prinzipiell traspartent => Das Resultat von M1 stimmt nicht . M1 interpretiert das als elemtn mit breite 1
                if(bShiftModuleDone  && m1ModuleDataRowStart.RightDeltaX > 0)
                    m1ModuleDataRowStart.RightDeltaX--;
                
                // A positive gap places the repeat left of the end anchor by its width, less the
                // gap. For example, X = 4 and repeatGap = 1 give an insert position of -3.
                // Otherwise the repeat sits at the start anchor, and a negative gap shifts it
                // left.
                if(repeatGap > 0) {
                    m1ModuleDataRowRepeat.Anchor = anchorRepeatRangeEnd;
                    m1ModuleDataRowRepeat.ModuleInsertPositionX = -m1ModuleDataRowRepeat.X + repeatGap;
                } else {
                    m1ModuleDataRowRepeat.Anchor = anchorRepeatRangeStart;
                    m1ModuleDataRowRepeat.ModuleInsertPositionX = -Math.Abs(repeatGap);
                }

                // The end always hangs off the repeat-range end anchor. Which branch computes its
                // offset depends on the anchor the repeat was given just above.
                m1ModuleDataRowEnd.Anchor = anchorRepeatRangeEnd;
                if(m1ModuleDataRowRepeat.Anchor == anchorRepeatRangeStart) {
                    int extremeDeltaYMove = 0;
                    // A repeat gap larger than the end gap pulls the end element left by the
                    // difference, unless the repeat is transparent.
                    if(repeatGap > endGap && !bRepeatIsTransparent)
                        extremeDeltaYMove = repeatGap - endGap;
                    if(endGap >= 0) {
                        m1ModuleDataRowEnd.LeftDeltaX = endGap;
                        m1ModuleDataRowEnd.ModuleInsertPositionX = 0;
                        if(extremeDeltaYMove > 0) {
                            m1ModuleDataRowEnd.LeftDeltaX -= extremeDeltaYMove;
                            if(m1ModuleDataRowEnd.LeftDeltaX < 0) {
                                m1ModuleDataRowEnd.ModuleInsertPositionX = m1ModuleDataRowEnd.LeftDeltaX;
                                m1ModuleDataRowEnd.LeftDeltaX = 0;
                            }
                        }
                    } else {
                        // A negative end gap moves the insert position, and the pull is then split
                        // between the insert position and the left delta. For example, endGap = -3
                        // and repeatGap = -1 give a pull of 2, an insert position of -1 and
                        // LeftDeltaX = -2.
                        m1ModuleDataRowEnd.ModuleInsertPositionX = endGap;
                        m1ModuleDataRowEnd.LeftDeltaX = 0;
                        if(extremeDeltaYMove > 0) {
                            m1ModuleDataRowEnd.LeftDeltaX -= extremeDeltaYMove;
                            m1ModuleDataRowEnd.ModuleInsertPositionX += extremeDeltaYMove;
                            if(m1ModuleDataRowEnd.ModuleInsertPositionX > 0) {
                                m1ModuleDataRowEnd.LeftDeltaX += m1ModuleDataRowEnd.ModuleInsertPositionX;
                                m1ModuleDataRowEnd.ModuleInsertPositionX = 0;
                            }
                        }
                    }
                } else {
                    // The repeat already sits at the end anchor, so the end follows directly after
                    // it. The end's delta keeps only the part of its gap beyond the repeat gap.
                    // For example, endGap = 3 and repeatGap = 1 give LeftDeltaX = 2.
                    m1ModuleDataRowEnd.LeftDeltaX = endGap;
                    // remove from deltaX the repeat delta, because we already have it in insert position
                    m1ModuleDataRowEnd.LeftDeltaX -= repeatGap;

                    // The end's insert position is the repeat's insert position, plus the value
                    // GetXWithDeltaAndRightGap returns for the repeat, plus the end's
                    // AdditionalGapAtLeftSide. For example, -3 + 5 + 0 gives 2.
                    m1ModuleDataRowEnd.ModuleInsertPositionX = m1ModuleDataRowRepeat.ModuleInsertPositionX +
                        m1ModuleDataRowRepeat.GetXWithDeltaAndRightGap() + m1ModuleDataRowEnd.AdditionalGapAtLeftSide;
                }


                // This clamp keeps X + LeftDeltaX at 0 or above, the same as the right-delta clamp
                // on the start element.
                if(m1ModuleDataRowEnd.X + m1ModuleDataRowEnd.LeftDeltaX < 0)
                    m1ModuleDataRowEnd.LeftDeltaX = -m1ModuleDataRowEnd.X;
            }
            #endregion

            #region Row1
            /// <summary>
            /// Chains row 1 left to right from the border anchor. Each element's insert X is the
            /// previous element's insert X plus that previous element's cycle X. The Y offsets
            /// accumulate the same way. For example, elementGap 2 and cycles Start(3,1),
            /// RepeatA(4,1) and End(5,2) give Start X 0 with delta 2, RepeatA X 5 and Y 1, RepeatB
            /// X 9 and Y 2, and End X 14 and Y 4.
            /// </summary>
            private void CalcWideningRow1WithCycles(RefInt anchorBorder,
                ElementInsertData m1ModuleDataRowStart, ElementInsertData m1ModuleDataRowRepeatA, ElementInsertData m1ModuleDataRowRepeatB, ElementInsertData m1ModuleDataRowEnd) {

                int elementGap = m1ModuleDataRowStart.MetaData.attributes.attribGenericValue1.GetValueOrDefault(0);
                int endGap = m1ModuleDataRowEnd.MetaData.attributes.attribGenericValue1.GetValueOrDefault(0);

                var cycleStart = new {
                        X = m1ModuleDataRowStart.MetaData.attributes.attribCycleX.GetValueOrDefault(0),
                        Y = m1ModuleDataRowStart.MetaData.attributes.attribCycleY.GetValueOrDefault(0) };
                var cycleRepeatA = new { X = m1ModuleDataRowRepeatA.MetaData.attributes.attribCycleX.GetValueOrDefault(0),
                        Y = m1ModuleDataRowRepeatA.MetaData.attributes.attribCycleY.GetValueOrDefault(0) };
                var cycleEnd = new { X = m1ModuleDataRowEnd.MetaData.attributes.attribCycleX.GetValueOrDefault(0),
                        Y = m1ModuleDataRowEnd.MetaData.attributes.attribCycleY.GetValueOrDefault(0) };

                m1ModuleDataRowStart.Anchor = anchorBorder;
                // Unlike rows 0 and 2, a gap of exactly 0 takes the else branch here. The result
                // is the same: insert position 0 and delta 0.
                if(elementGap > 0) {
                    m1ModuleDataRowStart.ModuleInsertPositionX = 0;
                    m1ModuleDataRowStart.LeftDeltaX = elementGap;
                } else {
                    m1ModuleDataRowStart.ModuleInsertPositionX = elementGap;
                    m1ModuleDataRowStart.LeftDeltaX = 0;
                }

                m1ModuleDataRowRepeatA.Anchor = anchorBorder;
                if(elementGap > 0) {
                    // A positive start gap also pushes RepeatA right, because the start element's
                    // left delta does not move the following elements.
                    m1ModuleDataRowRepeatA.ModuleInsertPositionX = m1ModuleDataRowStart.ModuleInsertPositionX + cycleStart.X + elementGap;
                } else {
                    m1ModuleDataRowRepeatA.ModuleInsertPositionX = m1ModuleDataRowStart.ModuleInsertPositionX + cycleStart.X;
                }

                m1ModuleDataRowRepeatA.InsertPositionYInKnitRow = cycleStart.Y;

                m1ModuleDataRowRepeatB.Anchor = anchorBorder;
                m1ModuleDataRowRepeatB.ModuleInsertPositionX = m1ModuleDataRowRepeatA.ModuleInsertPositionX + cycleRepeatA.X;

                m1ModuleDataRowRepeatB.InsertPositionYInKnitRow = m1ModuleDataRowRepeatA.InsertPositionYInKnitRow + cycleRepeatA.Y;

                m1ModuleDataRowEnd.Anchor = anchorBorder;
                // The end uses its own cycle X, not RepeatB's, and the same holds for its Y.
                m1ModuleDataRowEnd.ModuleInsertPositionX = m1ModuleDataRowRepeatB.ModuleInsertPositionX + cycleEnd.X;
                m1ModuleDataRowEnd.InsertPositionYInKnitRow = m1ModuleDataRowRepeatB.InsertPositionYInKnitRow + cycleEnd.Y;
            }
            /// <summary>
            /// Chains row 1 right to left from the border anchor. End is placed first from its gap.
            /// Each earlier element is then placed so that its right edge (insert X + X) equals the
            /// later element's right edge plus that later element's cycle X. The Y offsets match
            /// the widening chain: Start 0, RepeatA cycleStart.Y, RepeatB plus cycleRepeatA.Y, and
            /// End plus cycleEnd.Y.
            /// </summary>
            private void CalcNarrowingRow1WithCycles(RefInt anchorBorder,
                ElementInsertData m1ModuleDataRowStart, ElementInsertData m1ModuleDataRowRepeatA, ElementInsertData m1ModuleDataRowRepeatB, ElementInsertData m1ModuleDataRowEnd) {

                int elementGap = m1ModuleDataRowStart.MetaData.attributes.attribGenericValue1.GetValueOrDefault(0);
                int endGap = m1ModuleDataRowEnd.MetaData.attributes.attribGenericValue1.GetValueOrDefault(0);

                var cycleStart = new {
                        X = m1ModuleDataRowStart.MetaData.attributes.attribCycleX.GetValueOrDefault(0),
                        Y = m1ModuleDataRowStart.MetaData.attributes.attribCycleY.GetValueOrDefault(0) };
                var cycleRepeatA = new {
                        X = m1ModuleDataRowRepeatA.MetaData.attributes.attribCycleX.GetValueOrDefault(0),
                        Y = m1ModuleDataRowRepeatA.MetaData.attributes.attribCycleY.GetValueOrDefault(0) };
                var cycleEnd = new {
                        X = m1ModuleDataRowEnd.MetaData.attributes.attribCycleX.GetValueOrDefault(0),
                        Y = m1ModuleDataRowEnd.MetaData.attributes.attribCycleY.GetValueOrDefault(0) };

                m1ModuleDataRowEnd.Anchor = anchorBorder;
                if(endGap > 0) {
                    m1ModuleDataRowEnd.ModuleInsertPositionX = 0;
                    m1ModuleDataRowEnd.LeftDeltaX = endGap;
                } else {
                    m1ModuleDataRowEnd.ModuleInsertPositionX = endGap;
                    m1ModuleDataRowEnd.LeftDeltaX = 0;
                }
                m1ModuleDataRowEnd.InsertPositionYInKnitRow = cycleStart.Y + cycleRepeatA.Y + cycleEnd.Y;
                m1ModuleDataRowRepeatB.Anchor = anchorBorder;
                if(endGap > 0) {
                    // For example, with End at insert 0 and X = 3, cycleEnd.X = -2 and RepeatB.X =
                    // 4, RepeatB's right edge is at 1 and its insert position is -3. A positive
                    // end gap moves that edge left by the gap.
                    m1ModuleDataRowRepeatB.ModuleInsertPositionX = m1ModuleDataRowEnd.ModuleInsertPositionX + m1ModuleDataRowEnd.X + cycleEnd.X - endGap - m1ModuleDataRowRepeatB.X;
                } else {
                    m1ModuleDataRowRepeatB.ModuleInsertPositionX = m1ModuleDataRowEnd.ModuleInsertPositionX + m1ModuleDataRowEnd.X+ cycleEnd.X - m1ModuleDataRowRepeatB.X;

                }
                m1ModuleDataRowRepeatB.InsertPositionYInKnitRow = cycleStart.Y + cycleRepeatA.Y;
                m1ModuleDataRowRepeatA.Anchor = anchorBorder;
                m1ModuleDataRowRepeatA.ModuleInsertPositionX = m1ModuleDataRowRepeatB.ModuleInsertPositionX + m1ModuleDataRowRepeatB.X + cycleRepeatA.X - m1ModuleDataRowRepeatA.X;
                m1ModuleDataRowRepeatA.InsertPositionYInKnitRow = cycleStart.Y;

                m1ModuleDataRowStart.Anchor = anchorBorder;
                
                // The start element's position comes only from RepeatA and the start cycle. Its
                // own gap is read but does not shift it.
                m1ModuleDataRowStart.ModuleInsertPositionX = m1ModuleDataRowRepeatA.ModuleInsertPositionX + m1ModuleDataRowRepeatA.X + cycleStart.X - m1ModuleDataRowStart.X;
                m1ModuleDataRowStart.InsertPositionYInKnitRow = 0;
            }
            #endregion

            #region Row2
            /// <summary>
            /// Lays out one row as start at the border, repeat at the repeat-range start, and end
            /// at the repeat-range end. The end's offset combines all three gaps with the racking
            /// passed in. Rows 0 and 1 use this with racking 0 when no cycle direction is given,
            /// and row 2 always uses it.
            /// </summary>
            private void CalcWideningRow2(int attribMaxRacking, RefInt anchorBorder, RefInt anchorRepeatRangeStart, RefInt anchorRepeatRangeEnd,
                ElementInsertData m1ModuleDataRowStart, ElementInsertData m1ModuleDataRowRepeat, ElementInsertData m1ModuleDataRowEnd) {

                int elementGap = m1ModuleDataRowStart.MetaData.attributes.attribGenericValue1.GetValueOrDefault(0);
                int repeatGap = m1ModuleDataRowRepeat.MetaData.attributes.attribGenericValue1.GetValueOrDefault(0);
                int endGap = m1ModuleDataRowEnd.MetaData.attributes.attribGenericValue1.GetValueOrDefault(0);

                bool bShiftModuleDone = false;

                // This is the same dummy substitution as row 0. A positive repeat gap with no
                // start element fetches the transparent dummy, and the flag drives the right-delta
                // decrement.
                if(repeatGap > 0 && m1ModuleDataRowStart.KnitElement == null) {
                    // there is no module, so make the transparent module here.
                    ImportedKnittingElementMetaData metaDatatransparentModule = null;
                    P.getKnitElementData(P.dummyModuleDataTransparent.Key.UnFlaggedKey, out m1ModuleDataRowStart.KnitElement, out metaDatatransparentModule, true, true);
                    bShiftModuleDone = true;
                }

                bool bRepeatIsTransparent = false;
                // Here a repeat without a knit element is not counted as transparent. Only a
                // SourceKey4PseudoModule matching the dummy's key sets the flag.
                if(m1ModuleDataRowRepeat.KnitElement != null && m1ModuleDataRowRepeat.KnitElement.MetaData.GetCustomMetaData("SourceKey4PseudoModule") != null) {
                    ushort unflaggedKey = (ushort)m1ModuleDataRowRepeat.KnitElement.MetaData.GetCustomMetaData("SourceKey4PseudoModule").Value;
                    bRepeatIsTransparent = unflaggedKey == P.dummyModuleDataTransparent.Key.Key;
                }

                m1ModuleDataRowStart.Anchor = anchorBorder;
                // The start uses the same gap handling as row 0. A non-negative gap becomes the
                // left delta, and a negative gap becomes the insert position.
                if(elementGap >= 0) {
                    m1ModuleDataRowStart.ModuleInsertPositionX = 0;
                    m1ModuleDataRowStart.LeftDeltaX = elementGap;
                } else {
                    m1ModuleDataRowStart.ModuleInsertPositionX = elementGap;
                    m1ModuleDataRowStart.LeftDeltaX = 0;
                }
                // The right delta is clamped to keep X + RightDeltaX at 0 or above. It is reduced
                // by one if the dummy was substituted, so repeatGap = 3 then gives 2.
                m1ModuleDataRowStart.RightDeltaX = repeatGap;
                // Follgendes Problem festgestellt:
                // Wenn ein Transparentes Modul direkt auf der Repeat Start Reihe alleine steht, und im Rapport eine spitze entsteht, dann
                // wird das Modul mit positivem Deltax nach rechts geschoben und somit die spitze aufgebrochen.
                // Zusätzlich kommt hier hinzu, das bei wirklich isolierten Transparenten Modulen, das Delta nicht gesetzt werden darf.
                if(m1ModuleDataRowStart.X + m1ModuleDataRowStart.RightDeltaX < 0)
                    m1ModuleDataRowStart.RightDeltaX = -m1ModuleDataRowStart.X;
                // Wenn ein dummy transluzentes modul angelegt wurde, dann muss das RIGHT delta auf 0 gesetzt werden.
                // Dieses elemenet sieht zwar durchsichtig aus, ist aber prinzipiell traspartent => Das Resultat von M1 stimmt nicht . M1 interpretiert das als elemtn mit breite 1
                if(bShiftModuleDone && m1ModuleDataRowStart.RightDeltaX > 0)
                    m1ModuleDataRowStart.RightDeltaX--;

                m1ModuleDataRowRepeat.Anchor = anchorRepeatRangeStart;
                // The repeat always sits at the start anchor. A non-negative gap does not move it,
                // and a negative gap shifts it left by that amount.
                if(repeatGap >= 0) {
                    m1ModuleDataRowRepeat.ModuleInsertPositionX = 0;
                } else {
                    m1ModuleDataRowRepeat.ModuleInsertPositionX = -Math.Abs(repeatGap);
                }

                m1ModuleDataRowEnd.Anchor = anchorRepeatRangeEnd;
                // The end offset sums all three gaps and subtracts the racking. For example,
                // racking 4 with gaps 1, 1 and 1 gives -1, which becomes insert position -1.
                // Racking 0 with gaps 1, 2 and 0 gives 3, which becomes LeftDeltaX = 3 at insert
                // position 0. Only the non-negative case writes LeftDeltaX.
                int deltaX = -attribMaxRacking + endGap + elementGap + repeatGap;
                if(deltaX < 0) {
                    m1ModuleDataRowEnd.ModuleInsertPositionX = deltaX;
                } else {
                    m1ModuleDataRowEnd.ModuleInsertPositionX = 0;
                    m1ModuleDataRowEnd.LeftDeltaX = deltaX;
                }
            }

            #endregion
            #endregion

            /// <summary>
            /// Copies the range marks from one row to another.
            /// </summary>
            /// <param name="srcRow">The source row to read the range marks from.</param>
            /// <param name="destRow">The destination row to write the range marks to.</param>
            private void CopyRangeMarks(IRowData srcRow, IRowData destRow) {
                // If either row is null, nothing is copied.
                if(srcRow != null && destRow != null) {
                    INeedleDataRangeMarksRw destRangeMarks = destRow.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks).GetWriteable();
                    INeedleDataRangeMarks srcRangeMarks = srcRow.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks);
                    // Index 0 is left as it is. Copying stops at the shorter of the two mark
                    // arrays, so destination entries past the source length keep their values.
                    for(int i = 1; i < srcRangeMarks.Length && i < destRangeMarks.Length; i++)
                        destRangeMarks[i] = srcRangeMarks[i];
                    // The edited marks are stored back on the destination row through Set.
                    destRow.Set(NeedleDataKind.NeedleRangeMarks, destRangeMarks);
                }
            }

            /// <summary>
            /// Reads the in-cloth and off-cloth needle actions, and takes writable symbol IDs and
            /// range marks from the row. It walks the needles and then stores both writable arrays
            /// back on the row.
            /// </summary>
            private void ReplaceTransparentSymbolIdsWithEmpty(IRowData row) {
                INeedleDataNeedleAction na = row.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionInCloth);
                INeedleDataNeedleAction na2 = row.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionOffCloth);
                INeedleDataSymbolIdRw symbolId = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                INeedleDataRangeMarksRw rangeMarks = row.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks).GetWriteable();
                // As in CopyRangeMarks, index 0 is skipped. The bound comes from the in-cloth
                // action array, so the other arrays are indexed up to that same length.
                for(int i = 1; i < na.Length; ++i) {
                    if(false /* other version: (na[i] == NeedleActionId.FlatKnit && na2[i] == NeedleActionId.FlatKnit) */
                        || false /* other version: (na[i] == NeedleActionId.FlatKnit && na2[i] == NeedleActionId.Tuck) || (na[i] == NeedleActionId.Tuck && na2[i] == NeedleActionId.FlatKnit) */) {
                        // A position geht nach außen
                        // B position auf nadel zurück
                        // Wenn eine davon ein transparent ist, dann entfernen, denn sonst verrechnet M1 falsch und kommt obwohl innerhalb des rapports alles transparent ist nicht zur displace action
                        if(rangeMarks[i] == NeedleRangeMark.None) {
                            // Where the branch is taken, only symbols other than TransparentDummy
                            // and Empty become NoSymbol, so both kinds of transparent marker stay
                            // as they are.
                            if(symbolId[i] != SymbolId.TransparentDummy && symbolId[i] != SymbolId.Empty)
                                symbolId[i] = SymbolId.NoSymbol; //  Erstmal leer, damit der rapport nicht zu komplizierte Muster annehmen muss => muss ja sowieso alle transparent sein
                        } else {
                            // Bereich vor und nach rapport ist durchsichtig.
                            // Im Rapport befindet sich ein Bereich der explizit transparent angezeigt wird, obwohl es nach M1 intern nicht transparent ist.
                            // Nun gibt es 2 fälle, in dem nun das displace in die randbereiche gelegt wird oder nicht
                            // Fall 1: Alle null im rapporteinsatz liegen im anfangsrapport oder im endrapport 
                            // Fall 2 : wenn nicht fall 1
                            if(false /* other version: rangeMarks[i] == NeedleRangeMark.LeadingMarked || rangeMarks[i] == NeedleRangeMark.SingleMarked */ ||
                                false /* other version: rangeMarks[i] == NeedleRangeMark.TrailingMarked || rangeMarks[i] == NeedleRangeMark.Normal */) {
                                rangeMarks[i] = NeedleRangeMark.None;
                            }
                            // Wenn da ein Transparent vorliegt, dann ist deisues nicht mehr nach außen zu schaffen
                            if(false /* other version: rangeMarks[i] == NeedleRangeMark.RepeatStart || rangeMarks[i] == NeedleRangeMark.RepeatEnd */) {
                                if(symbolId[i] == SymbolId.Transparent) {
                                    rangeMarks[i] = NeedleRangeMark.None;
                                }
                            }
                        }
                    }
                }
                // Symbol IDs go back through ImportExtensionFuctions.SetEx with its flag set to
                // true. Range marks go back through the row's own Set.
                ImportExtensionFuctions.SetEx(row, NeedleDataKind.SymbolId, symbolId, true);
                row.Set(NeedleDataKind.NeedleRangeMarks, rangeMarks);
            }
        }
    }
}
