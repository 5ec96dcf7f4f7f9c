/*
 * Helpers for expanding CAs into a destination pattern. They check a CA clone's shape columns
 * against every source row and collect error messages. They find the needle range a CA segment may
 * occupy, scan a row's jacquard keys and front colours for matching spans, and work out the left
 * and right border data of each destination knit area per layer. They also fill the racking
 * control data of the cached destination row. The methods share instance state: srcRowDataList,
 * caExpandErrorMessages, patternFormInfo, IsKw and CacheDestRowData, which must be set before
 * CalculateRackingData runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitExpandCa : ProcessUnitExpandedBase, IProcessUnitExpandCa
    {
        #region Properties

        /// <summary>
        /// Used to count inserted columns during executing.
        /// </summary>
        private int TmpInsertColumnCntLeft { get; set; }

        /// <summary>
        /// Used to count inserted columns during executing.
        /// </summary>
        private int TmpInsertColumnCntRight { get; set; }

        /// <summary>
        /// Used to count inserted columns after executing.
        /// </summary>
        private int InsertColumnCntLeft { get; set; }

        /// <summary>
        /// Used to count inserted columns after executing.
        /// </summary>
        private int InsertColumnCntRight { get; set; }

        /// <summary>
        /// Represents first pins in row range which must be changed to successively expand CAs.
        /// </summary>
        private IRowData FirstUpdateRow
        {
            get;
            set;
        }

        /// <summary>
        /// Represents last pins in row range which must be changed to successively expand CAs.
        /// </summary>
        private IRowData LastUpdateRow
        {
            get;
            set;
        }

        private int FirstUpdateRowIndexAfterExpandCa
        {
            get;
            set;
        }

        private int LastUpdateRowIndexAfterExpandCa
        {
            get;
            set;
        }

        /// <summary>
        /// Read by CheckShapeColumns to pick the layer per source row from its KwLayer control
        /// data, and by CalculateKnitAreaData to decide whether the rear-layer knit areas are
        /// processed at all.
        /// </summary>
        private bool IsKw { get; set; }

        /// <summary>
        /// Destination row cache that CalculateRackingData writes into; it must be assigned before
        /// that method is called, and slots the method leaves untouched keep their earlier content.
        /// </summary>
        private CacheRow CacheDestRowData { get; set; }

        #endregion Properties
        #region Methods

        /// <summary>
        /// Checks the clone's shape columns against each source row's knit area spans and returns
        /// true without work once a previous call has succeeded. On the first failing row it
        /// records one error pin and selection query, returns false and leaves
        /// IsShapeColumnsChecked unset, so a later call checks all rows again.
        /// </summary>
        private bool CheckShapeColumns(CaCloneData caClone)
        {
            if (caClone.IsShapeColumnsChecked)
            {
                return true;
            }

            // The layer is not reset inside the loop, so a row without a knitting layer is checked
            // against the layer of the last row that had one, or Front if none did.
            var layerInfo = ExpandCaData.LayerInfo.Front;
            foreach (var srcRowData in srcRowDataList)
            {
                // Only in Kw mode, and only when the row names a layer, is the layer switched: L1
                // maps to Rear, any other value to Front.
                if (IsKw && srcRowData.CopyRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer != null)
                {
                    layerInfo = srcRowData.CopyRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer == KwLayer.L1
                        ? ExpandCaData.LayerInfo.Rear
                        : ExpandCaData.LayerInfo.Front;
                }

                if (!caClone.CheckShapeColumns(srcRowData.KnitAreaSpansWithPieceNumbers,
                    layerInfo))
                {

                    // The error marks the row by its original id in the piece-number column, with
                    // no column position (null).
                    var selQuery = searchSyntaxGenerator.SearchRowById(srcRowData.OrigRowId);
                   var pinPos = (null as uint?,
                        srcRowData.OrigRowId, ControlDataKind.PieceNo);


                    // The first failure creates the message and later failures, from this or other
                    // clones, append their pin and query to the same message, so one entry
                    // collects every offending row.
                    if (!caExpandErrorMessages.ContainsKey(ProcessUnitExpandCaMessageKind.ECA_ShapeCntPatternDiffCa))
                    {
                        IEnumerable<(uint? colPos, uint rowId, ControlDataKind? colKind)>
                            pinPositions = new List<(uint? colPos, uint rowId, ControlDataKind? colKind)> { pinPos };

                        var selectionQueries2Display = new List<string> { selQuery };

                        caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_ShapeCntPatternDiffCa] =
                           new ECA_ShapeCntPatternDiffCaMessage(State, selectionQueries2Display, pinPositions);
                    }
                    else
                    {
                        caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_ShapeCntPatternDiffCa].PinPositions.Add(pinPos);
                        caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_ShapeCntPatternDiffCa].SelectionQueries.Add(selQuery);
                    }


                    // Remaining source rows are not checked in this call once one row fails.
                    return false;
                }
            }

            // Set only after every source row passed, which lets later calls skip the loop.
            caClone.IsShapeColumnsChecked = true;

            return true;
        }

        /// <summary>
        /// Returns the needle range a CA segment may use, taken from knit area spans of its layer.
        /// Both outputs start as the whole bed, 0 to NrOfNeedles - 1, and still hold those defaults
        /// when the method returns false.
        /// </summary>
        private bool GetKnitAreaPositions(CaSegment caSegment, IReadOnlyList<(PhxSpan<int> range, byte multiplePiece, byte formPiece)> knitAreaSpans, ExpandCaData.LayerInfo layerInfo, out int knitAreaLeftPos, out int knitAreaRightPos)
        {
            knitAreaLeftPos = 0;
            knitAreaRightPos = State.NrOfNeedles - 1;

            // Selects which of the matching knit areas belongs to the CA, using the index stored
            // for the front (L0) or rear (L1) layer.
            var indexKnitAreaspansOfCa = layerInfo == ExpandCaData.LayerInfo.Front ? caSegment.CaShapeAreaIndexInFabricPieceL0 : caSegment.CaShapeAreaIndexInFabricPieceL1;

            if (caSegment.IsOutsideForm)
            {
                // Form piece 0 outside the form means the area left of the first knit area span:
                // if that span starts at 20, the range is 0..19.
                if (caSegment.CaFormPieceNumber == 0)
                {
                    knitAreaRightPos = knitAreaSpans[0].range.Start - 1;
                }
                else
                {
                    // Only spans of the CA's multi piece and form piece are counted when applying
                    // the index. Returns false if the index is past the end of that filtered list.
                    var sortedKnitAreaSpans = knitAreaSpans.Where(knitArea => knitArea.multiplePiece == caSegment.CaMultiPieceNumber && knitArea.formPiece == caSegment.CaFormPieceNumber).ToList();
                    if (sortedKnitAreaSpans.Count <= indexKnitAreaspansOfCa)
                    {
                        return false;
                    }
                    var knitAreaSpanLeft = sortedKnitAreaSpans[indexKnitAreaspansOfCa];
                    // The right neighbour is searched in the full span list: the first span
                    // starting at or after the end of the chosen span, regardless of piece
                    // numbers.
                    var knitAreaSpanRightRange = knitAreaSpans
                        .FirstOrDefault(knitArea => knitArea.range.Start >= knitAreaSpanLeft.range.Start + knitAreaSpanLeft.range.Count).range;
                    // The gap between the two spans is returned. For a left span Start 10, Count 5
                    // and a next span starting at 30, the range is 15..29. The comparison with
                    // PhxSpan<int>.Empty decides whether the left border falls back to 0 and the
                    // right border falls back to the last needle.
                    knitAreaLeftPos = knitAreaSpanLeft.range == PhxSpan<int>.Empty ? 0 : knitAreaSpanLeft.range.Start + knitAreaSpanLeft.range.Count;
                    knitAreaRightPos = knitAreaSpanRightRange == PhxSpan<int>.Empty ? State.NrOfNeedles - 1 : knitAreaSpanRightRange.Start - 1;
                }
            }
            else
            {
                // Inside the form the CA takes its own knit area span. Start 10, Count 5 gives
                // 10..14; an empty span gives false.
                var sortedKnitAreaSpans = knitAreaSpans.Where(knitArea => knitArea.multiplePiece == caSegment.CaMultiPieceNumber && knitArea.formPiece == caSegment.CaFormPieceNumber).ToList();
                if (sortedKnitAreaSpans.Count <= indexKnitAreaspansOfCa)
                {
                    return false;
                }
                var knitAreaSpan = sortedKnitAreaSpans[indexKnitAreaspansOfCa];
                if (knitAreaSpan.range == PhxSpan<int>.Empty)
                {
                    return false;
                }
                knitAreaLeftPos = knitAreaSpan.range.Start;
                knitAreaRightPos = knitAreaSpan.range.Start + knitAreaSpan.range.Count - 1;
            }

            return true;
        }

        /// <summary>
        /// Finds the first contiguous run from startPos to endPos inclusive that matches the
        /// search, and returns false with Start -1 if none is found. Unless isOutsideForm is set,
        /// positions flagged Marked, NotSelected or OutsideForm are skipped. A skipped position
        /// neither ends nor extends a run, but a later match still stretches Count over it.
        /// Example: matches at 5, 6 and 8, 7 flagged, 9 not matching gives Start 5, Count 4.
        /// </summary>
        private bool FindSpanInPattern(JKey16 jacKey, HashSet<Key16> searchColors, JKey16[] jacKeySource, Key16[] colorFrontSource,
            FormFlags[] shapeFlagsSource, int startPos, int endPos, out PhxSpan<int> searchSpan, bool isOutsideForm)
        {
            searchSpan = new PhxSpan<int>(-1, 0);
            for (var pos = startPos; pos <= endPos; pos++)
            {
                if (isOutsideForm || ((shapeFlagsSource[pos] & FormFlags.Marked) == 0 && (shapeFlagsSource[pos] & FormFlags.NotSelected) == 0 && (shapeFlagsSource[pos] & FormFlags.OutsideForm) == 0))
                {
                    // With a jacquard key, a position matches if its key equals the searched key,
                    // either directly or after unflagging both keys.
                    if (jacKey.Key > 0)
                    {
                        if (jacKeySource[pos].Key == jacKey.Key || jacKeySource[pos].UnFlaggedKey.Key == jacKey.UnFlaggedKey.Key)
                        {
                            if (searchSpan.Start == -1)
                            {
                                searchSpan.Start = pos;
                            }
                            searchSpan.Count = pos - searchSpan.Start + 1;
                        }
                        else if (searchSpan.Start != -1)
                        {
                            // The scan stops at the first considered non-matching position after a
                            // run began, so only the leftmost run is returned.
                            break;
                        }
                    }
                    else
                    {
                        // Without a jacquard key, a position matches only if it has no jacquard
                        // key and its front colour is one of searchColors. An empty searchColors
                        // set therefore matches nothing.
                        if (jacKeySource[pos].Key > 0 || searchColors.All(color => color.Key != colorFrontSource[pos].Key))
                        {
                            if (searchSpan.Start != -1)
                            {
                                break;
                            }
                        }
                        else
                        {
                            if (searchSpan.Start == -1)
                            {
                                searchSpan.Start = pos;
                            }
                            searchSpan.Count = pos - searchSpan.Start + 1;
                        }
                    }
                }
            }
            return !(searchSpan.Start == -1);
        }

        /// <summary>
        /// Same matching rules as FindSpanInPattern, but every run in the range is collected in
        /// left-to-right order instead of only the first. Returns an empty list when nothing
        /// matches.
        /// </summary>
        private List<PhxSpan<int>> FindSpansInPattern(JKey16 jacKey, HashSet<Key16> searchColors, JKey16[] jacKeySource, Key16[] colorFrontSource,
            FormFlags[] shapeFlagsSource, int startPos, int endPos, bool isOutsideForm)
        {
            var searchSpans = new List<PhxSpan<int>>();
            var searchSpan = new PhxSpan<int>(-1, 0);
            for (var pos = startPos; pos <= endPos; pos++)
            {
                if (isOutsideForm || ((shapeFlagsSource[pos] & FormFlags.Marked) == 0 && (shapeFlagsSource[pos] & FormFlags.NotSelected) == 0 && (shapeFlagsSource[pos] & FormFlags.OutsideForm) == 0))
                {
                    if (jacKey.Key > 0)
                    {
                        if (jacKeySource[pos].Key == jacKey.Key || jacKeySource[pos].UnFlaggedKey.Key == jacKey.UnFlaggedKey.Key)
                        {
                            if (searchSpan.Start == -1)
                            {
                                searchSpan.Start = pos;
                            }
                            searchSpan.Count = pos - searchSpan.Start + 1;
                        }
                        else if (searchSpan.Start != -1)
                        {
                            // A non-matching considered position closes the current run and starts
                            // a fresh one.
                            searchSpans.Add(searchSpan);
                            searchSpan = new PhxSpan<int>(-1, 0);
                        }
                    }
                    else
                    {
                        if (jacKeySource[pos].Key > 0 || searchColors.All(color => color.Key != colorFrontSource[pos].Key))
                        {
                            if (searchSpan.Start != -1)
                            {
                                searchSpans.Add(searchSpan);
                                searchSpan = new PhxSpan<int>(-1, 0);
                            }
                        }
                        else
                        {
                            if (searchSpan.Start == -1)
                            {
                                searchSpan.Start = pos;
                            }
                            searchSpan.Count = pos - searchSpan.Start + 1;
                        }
                    }
                }
            }
            // A run still open at endPos is added here, because no non-matching position followed
            // to close it.
            if (searchSpan.Start != -1)
            {
                searchSpans.Add(searchSpan);
            }

            return searchSpans;
        }

        /// <summary>
        /// Calculates data for the given <see cref="ExpandCaData.CaFormInfo"/> related to destination pattern.
        /// </summary>
        /// <param name="caFormInfo"></param>
        private void CalculateKnitAreaData(ExpandCaData.CaFormInfo caFormInfo)
        {
            // Sorting by leftmost used position makes First() and Last() below the leftmost and
            // rightmost CA placements within each knit area.
            caFormInfo.CaKnitPosData.Sort((item1, item2) => item1.SrcUsedMinPos.CompareTo(item2.SrcUsedMinPos));

            for (int knitAreaIndex = 0; knitAreaIndex < caFormInfo.DestKnitAreaDataLayerFront.Length; knitAreaIndex++)
            {
                var tmpKnitAreaFront = caFormInfo.DestKnitAreaDataLayerFront[knitAreaIndex];

                // A CA placement belongs to this knit area if any of its border or used positions
                // falls inside the area's source range or its destination range, both of length
                // Count.
                var caKnitPosInKa = caFormInfo.CaKnitPosData.Where(itm =>
                    (itm.SrcKnitAreaBorderLeftPos >= tmpKnitAreaFront.SrcPos &&
                        itm.SrcKnitAreaBorderLeftPos < tmpKnitAreaFront.SrcPos + tmpKnitAreaFront.Count) ||
                    (itm.SrcKnitAreaBorderLeftPos >= tmpKnitAreaFront.DestPos &&
                        itm.SrcKnitAreaBorderLeftPos < tmpKnitAreaFront.DestPos + tmpKnitAreaFront.Count) ||
                    (itm.SrcKnitAreaBorderRightPos < tmpKnitAreaFront.SrcPos + tmpKnitAreaFront.Count &&
                        itm.SrcKnitAreaBorderRightPos > tmpKnitAreaFront.SrcPos) ||
                    (itm.SrcKnitAreaBorderRightPos < tmpKnitAreaFront.DestPos + tmpKnitAreaFront.Count &&
                        itm.SrcKnitAreaBorderRightPos > tmpKnitAreaFront.DestPos) ||
                    (itm.SrcUsedMinPos >= tmpKnitAreaFront.SrcPos &&
                        itm.SrcUsedMinPos < tmpKnitAreaFront.SrcPos + tmpKnitAreaFront.Count) ||
                    (itm.SrcUsedMinPos >= tmpKnitAreaFront.DestPos &&
                        itm.SrcUsedMinPos < tmpKnitAreaFront.DestPos + tmpKnitAreaFront.Count) ||
                    (itm.SrcUsedMaxPos < tmpKnitAreaFront.SrcPos + tmpKnitAreaFront.Count &&
                        itm.SrcUsedMaxPos > tmpKnitAreaFront.SrcPos) ||
                    (itm.SrcUsedMaxPos < tmpKnitAreaFront.DestPos + tmpKnitAreaFront.Count &&
                        itm.SrcUsedMaxPos > tmpKnitAreaFront.DestPos)).ToList();

                if (caKnitPosInKa.Any())
                {
                    tmpKnitAreaFront.IsUsed = true;

                    var first = caKnitPosInKa.First();
                    // The left border becomes a master position only when the CA reaches the knit
                    // area's left border or goes past it. Its docking info is read one column left
                    // of the CA's first colour column.
                    if (first.SrcUsedMinPos <= first.SrcKnitAreaBorderLeftPos)
                    {
                        tmpKnitAreaFront.BorderLeft.IsMasterPos = true;
                        tmpKnitAreaFront.BorderLeft.DockingInfo = GetDockingInfo(first.SrcRow,
                            first.SrcColorFromPos - 1, ExpandCaData.LayerInfo.Front);

                        // Shifting size of outside form for left CA outside form
                        if (first.CaAdditionalDataLeft == null ||
                            first.CaAdditionalDataLeft.CaKindOfAddData == SymbolId.Fnp_Reduction_Fp ||
                            first.CaAdditionalDataLeft.CaKindOfAddData == SymbolId.Fnp_Reduction_Dp ||
                            first.CaAdditionalDataLeft.CaKindOfAddData == SymbolId.Fnp_Reduction_Rp ||
                            first.CaAdditionalDataLeft.CaKindOfAddData == SymbolId.Fnp_Reduction_Ep)
                        {
                            // Shifting size for left knit area of current CA
                            tmpKnitAreaFront.BorderLeft.CalculatedPos = first.SrcKnitAreaBorderLeftPos;
                        }
                        else
                        {
                            // Other additional data lets the border follow the CA's used extent.
                            // With border 20 and used min 17, CalculatedPos is 17 and
                            // AdditionalShapePositions is 3.
                            tmpKnitAreaFront.BorderLeft.CalculatedPos = first.SrcUsedMinPos;
                            tmpKnitAreaFront.BorderLeft.AdditionalShapePositions =
                                first.SrcKnitAreaBorderLeftPos - first.SrcUsedMinPos;
                        }

                        if (first.OutsideFormPositions.Count > 0)
                        {
                            // Starting from the computed border, the position moves right past
                            // every listed outside-form position. With 17 and outside-form
                            // positions {17, 18}, the border ends at 19.
                            var calculatedPos = tmpKnitAreaFront.BorderLeft.GetCalculatedPos(0);
                            for (; first.OutsideFormPositions.Contains(calculatedPos); calculatedPos++)
                            {
                                // Don't improve performance!!!
                            }

                            tmpKnitAreaFront.BorderLeft.CalculatedPos = calculatedPos;
                        }
                    }

                    var last = caKnitPosInKa.Last();
                    // Mirror of the left side: master position when the CA reaches or passes the
                    // right border. Docking info is read one column right of its last colour
                    // column.
                    if (last.SrcUsedMaxPos >= last.SrcKnitAreaBorderRightPos)
                    {
                        tmpKnitAreaFront.BorderRight.IsMasterPos = true;
                        tmpKnitAreaFront.BorderRight.DockingInfo = GetDockingInfo(last.SrcRow,
                            last.SrcColorToPos + 1, ExpandCaData.LayerInfo.Front);

                        // Shifting size of outside form for right CA outside form
                        if (last.CaAdditionalDataRight == null ||
                            last.CaAdditionalDataRight.CaKindOfAddData == SymbolId.Fnp_Reduction_Fp ||
                            last.CaAdditionalDataRight.CaKindOfAddData == SymbolId.Fnp_Reduction_Dp ||
                            last.CaAdditionalDataRight.CaKindOfAddData == SymbolId.Fnp_Reduction_Rp ||
                            last.CaAdditionalDataRight.CaKindOfAddData == SymbolId.Fnp_Reduction_Ep)
                        {
                            // Shifting size for right knit area of current CA
                            tmpKnitAreaFront.BorderRight.CalculatedPos = last.SrcKnitAreaBorderRightPos;
                        }
                        else
                        {
                            // With border 40 and used max 43, CalculatedPos is 43 and
                            // AdditionalShapePositions is 3.
                            tmpKnitAreaFront.BorderRight.CalculatedPos = last.SrcUsedMaxPos;
                            tmpKnitAreaFront.BorderRight.AdditionalShapePositions =
                                last.SrcUsedMaxPos - last.SrcKnitAreaBorderRightPos;
                        }

                        if (last.OutsideFormPositions.Count > 0)
                        {
                            // Moves left past outside-form positions, so the right border ends on
                            // the first position not listed.
                            var calculatedPos = tmpKnitAreaFront.BorderRight.GetCalculatedPos(0);
                            for (; last.OutsideFormPositions.Contains(calculatedPos); calculatedPos--)
                            {
                                // Don't improve performance!!!
                            }

                            tmpKnitAreaFront.BorderRight.CalculatedPos = calculatedPos;
                        }
                    }
                }
                else
                {
                    // For a knit area no CA touches, the first pattern form info overlapping its
                    // source or destination range is looked up.
                    var patternFormInfo = this.patternFormInfo.FirstOrDefault(itm 
                        => (itm.LeftKnitAreaPosition >= tmpKnitAreaFront.SrcPos &&
                            itm.LeftKnitAreaPosition < tmpKnitAreaFront.SrcPos + tmpKnitAreaFront.Count) ||
                        (itm.LeftKnitAreaPosition >= tmpKnitAreaFront.DestPos &&
                            itm.LeftKnitAreaPosition < tmpKnitAreaFront.DestPos + tmpKnitAreaFront.Count) ||
                        (itm.RightKnitAreaPosition < tmpKnitAreaFront.SrcPos + tmpKnitAreaFront.Count &&
                            itm.RightKnitAreaPosition >= tmpKnitAreaFront.SrcPos) ||
                        (itm.RightKnitAreaPosition < tmpKnitAreaFront.DestPos + tmpKnitAreaFront.Count &&
                            itm.RightKnitAreaPosition >= tmpKnitAreaFront.DestPos));

                    // The area is marked invalid only when that form info has worked its maximal
                    // pattern row, and either the form info is invalid or some front-layer CA
                    // shape definition lies outside a knit area.
                    if (patternFormInfo != null && patternFormInfo.MaxPatternRowWorked)
                    {
                        if (!patternFormInfo.IsValid || caFormInfo.CaShapeDefineData.Any(itm => !itm.IsInKnitArea && itm.LayerInfo == ExpandCaData.LayerInfo.Front))
                        {
                            tmpKnitAreaFront.IsValid = false;
                        }
                    }
                }
            }

            // Rear-layer knit areas are processed only in Kw mode and only if any exist.
            if (!IsKw || caFormInfo.DestKnitAreaDataLayerRear.Length == 0)
            {
                return;
            }

            for (int knitAreaIndex = 0; knitAreaIndex < caFormInfo.DestKnitAreaDataLayerRear.Length; knitAreaIndex++)
            {
                var tmpKnitAreaRear = caFormInfo.DestKnitAreaDataLayerRear[knitAreaIndex];

                // Same overlap test as for the front layer, except that the right border may also
                // equal the end of the range.
                var caKnitPosInKa = caFormInfo.CaKnitPosData.Where(itm =>
                    (itm.SrcKnitAreaBorderLeftPos >= tmpKnitAreaRear.SrcPos &&
                        itm.SrcKnitAreaBorderLeftPos < tmpKnitAreaRear.SrcPos + tmpKnitAreaRear.Count) ||
                    (itm.SrcKnitAreaBorderLeftPos >= tmpKnitAreaRear.DestPos &&
                        itm.SrcKnitAreaBorderLeftPos < tmpKnitAreaRear.DestPos + tmpKnitAreaRear.Count) ||
                    (itm.SrcKnitAreaBorderRightPos <= tmpKnitAreaRear.SrcPos + tmpKnitAreaRear.Count &&
                        itm.SrcKnitAreaBorderRightPos > tmpKnitAreaRear.SrcPos) ||
                    (itm.SrcKnitAreaBorderRightPos <= tmpKnitAreaRear.DestPos + tmpKnitAreaRear.Count &&
                        itm.SrcKnitAreaBorderRightPos > tmpKnitAreaRear.DestPos) ||
                    (itm.SrcUsedMinPos >= tmpKnitAreaRear.SrcPos &&
                        itm.SrcUsedMinPos < tmpKnitAreaRear.SrcPos + tmpKnitAreaRear.Count) ||
                    (itm.SrcUsedMinPos >= tmpKnitAreaRear.DestPos &&
                        itm.SrcUsedMinPos < tmpKnitAreaRear.DestPos + tmpKnitAreaRear.Count) ||
                    (itm.SrcUsedMaxPos < tmpKnitAreaRear.SrcPos + tmpKnitAreaRear.Count &&
                        itm.SrcUsedMaxPos > tmpKnitAreaRear.SrcPos) ||
                    (itm.SrcUsedMaxPos < tmpKnitAreaRear.DestPos + tmpKnitAreaRear.Count &&
                        itm.SrcUsedMaxPos > tmpKnitAreaRear.DestPos)).ToList();

                if (caKnitPosInKa.Any())
                {
                    tmpKnitAreaRear.IsUsed = true;

                    var first = caKnitPosInKa.First();
                    if (first.SrcUsedMinPos <= first.SrcKnitAreaBorderLeftPos)
                    {
                        tmpKnitAreaRear.BorderLeft.IsMasterPos = true;
                        tmpKnitAreaRear.BorderLeft.DockingInfo = GetDockingInfo(first.SrcRow,
                            first.SrcColorFromPos - 1, ExpandCaData.LayerInfo.Rear);

                        // Shifting size of outside form for left CA outside form
                        if (first.CaAdditionalDataLeft == null ||
                            first.CaAdditionalDataLeft.CaKindOfAddData == SymbolId.Fnp_Reduction_Fp ||
                            first.CaAdditionalDataLeft.CaKindOfAddData == SymbolId.Fnp_Reduction_Dp ||
                            first.CaAdditionalDataLeft.CaKindOfAddData == SymbolId.Fnp_Reduction_Rp ||
                            first.CaAdditionalDataLeft.CaKindOfAddData == SymbolId.Fnp_Reduction_Ep)
                        {
                            // Shifting size for left knit area of current CA
                            tmpKnitAreaRear.BorderLeft.CalculatedPos = first.SrcKnitAreaBorderLeftPos;
                        }
                        else
                        {
                            // Unlike the front layer, the rear layer sets no
                            // AdditionalShapePositions when the border follows the used extent.
                            tmpKnitAreaRear.BorderLeft.CalculatedPos = first.SrcUsedMinPos;
                        }

                        if (first.OutsideFormPositions.Count > 0)
                        {
                            var calculatedPos = tmpKnitAreaRear.BorderLeft.GetCalculatedPos(0);
                            for (; first.OutsideFormPositions.Contains(calculatedPos); calculatedPos++)
                            {
                                // Don't improve performance!!!
                            }

                            tmpKnitAreaRear.BorderLeft.CalculatedPos = calculatedPos;
                        }
                    }

                    var last = caKnitPosInKa.Last();
                    if (last.SrcUsedMaxPos >= last.SrcKnitAreaBorderRightPos)
                    {
                        tmpKnitAreaRear.BorderRight.IsMasterPos = true;
                        tmpKnitAreaRear.BorderRight.DockingInfo = GetDockingInfo(last.SrcRow,
                            last.SrcColorToPos + 1, ExpandCaData.LayerInfo.Rear);

                        // Shifting size of outside form for right CA outside form
                        if (last.CaAdditionalDataRight == null ||
                            last.CaAdditionalDataRight.CaKindOfAddData == SymbolId.Fnp_Reduction_Fp ||
                            last.CaAdditionalDataRight.CaKindOfAddData == SymbolId.Fnp_Reduction_Dp ||
                            last.CaAdditionalDataRight.CaKindOfAddData == SymbolId.Fnp_Reduction_Rp ||
                            last.CaAdditionalDataRight.CaKindOfAddData == SymbolId.Fnp_Reduction_Ep)
                        {
                            // Shifting size for right knit area of current CA
                            tmpKnitAreaRear.BorderRight.CalculatedPos = last.SrcKnitAreaBorderRightPos;
                        }
                        else
                        {
                            // Again no AdditionalShapePositions are recorded for the rear layer.
                            tmpKnitAreaRear.BorderRight.CalculatedPos = last.SrcUsedMaxPos;
                        }

                        if (last.OutsideFormPositions.Count > 0)
                        {
                            var calculatedPos = tmpKnitAreaRear.BorderRight.GetCalculatedPos(0);
                            for (; last.OutsideFormPositions.Contains(calculatedPos); calculatedPos--)
                            {
                                // Don't improve performance!!!
                            }

                            tmpKnitAreaRear.BorderRight.CalculatedPos = calculatedPos;
                        }
                    }
                }
                else
                {
                    var patternFormInfo = this.patternFormInfo.FirstOrDefault(itm
                        => (itm.LeftKnitAreaPosition >= tmpKnitAreaRear.SrcPos &&
                            itm.LeftKnitAreaPosition < tmpKnitAreaRear.SrcPos + tmpKnitAreaRear.Count) ||
                        (itm.LeftKnitAreaPosition >= tmpKnitAreaRear.DestPos &&
                            itm.LeftKnitAreaPosition < tmpKnitAreaRear.DestPos + tmpKnitAreaRear.Count) ||
                        (itm.RightKnitAreaPosition < tmpKnitAreaRear.SrcPos + tmpKnitAreaRear.Count &&
                            itm.RightKnitAreaPosition >= tmpKnitAreaRear.SrcPos) ||
                        (itm.RightKnitAreaPosition < tmpKnitAreaRear.DestPos + tmpKnitAreaRear.Count &&
                            itm.RightKnitAreaPosition >= tmpKnitAreaRear.DestPos));

                    if (patternFormInfo != null && patternFormInfo.MaxPatternRowWorked)
                    {
                        // Same invalidation rule as the front pass, but only rear-layer shape
                        // definitions outside a knit area count.
                        if (!patternFormInfo.IsValid || caFormInfo.CaShapeDefineData.Any(itm => !itm.IsInKnitArea && itm.LayerInfo == ExpandCaData.LayerInfo.Rear))
                        {
                            tmpKnitAreaRear.IsValid = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Fills the racking slots of CacheDestRowData for one CA row. Each slot takes the CA
        /// clone's value when that value is not transparent. Otherwise it falls back to
        /// lastValidSrcRow when that row is non-null and not default for the kind, and else leaves
        /// the slot unchanged. Only KnittingInRacking falls back regardless of isMainRowNumberUsed;
        /// the other kinds fall back only when it is true. prevRackingValue is used only for
        /// relative rear racking.
        /// </summary>
        private void CalculateRackingData(sbyte prevRackingValue, ExpandCaData.CaFormInfo caFormInfo, CaCloneData caClone, int caRowIndex,
            IRowData lastValidSrcRow, bool isMainRowNumberUsed)
        {
            if (!caClone.CachesOfControlData[caRowIndex].ControlDataBaseRws[(int)ControlDataKind.KnittingInRacking].IsTransparent)
            {
                // The CA clone's control data object is stored as is, not cloned.
                CacheDestRowData.ControlDataCache.ControlDataBaseRws[(int)ControlDataKind.KnittingInRacking] =
                    caClone.CachesOfControlData[caRowIndex].ControlDataBaseRws[(int)ControlDataKind.KnittingInRacking];
            }
            else
            {
                if (lastValidSrcRow != null && !lastValidSrcRow.IsDefault(ControlDataKind.KnittingInRacking))
                {
                    CacheDestRowData.ControlDataCache.ControlDataBaseRws[(int) ControlDataKind.KnittingInRacking] =
                        lastValidSrcRow
                            .GetOrDefault<IControlDataKnittingInRacking>(ControlDataKind.KnittingInRacking)
                            .PhxClone().GetWriteable();
                }
            }

            // Read from the destination slot after filling it, so the flag reflects whichever
            // source won; an empty slot gives false.
            caFormInfo.IsVjaV =
                ((IControlDataKnittingInRackingRw)CacheDestRowData.ControlDataCache.ControlDataBaseRws[(int)ControlDataKind.KnittingInRacking])?.IsVjaV ?? false;

            if (!caClone.CachesOfControlData[caRowIndex].ControlDataBaseRws[(int)ControlDataKind.RackingRearValue].IsTransparent)
            {
                // This slot gets a writeable clone because it may be rewritten below. Writing into
                // the CA clone's own object would alter the clone's cache.
                CacheDestRowData.ControlDataCache.ControlDataBaseRws[(int)ControlDataKind.RackingRearValue] =
                    ((IControlDataRackingRearValue)caClone.CachesOfControlData[caRowIndex].ControlDataBaseRws[(int)ControlDataKind.RackingRearValue])
                        .PhxClone().GetWriteable();

                var relationInstruction = ((IControlDataRackingRearValueRw)caClone.CachesOfControlData[caRowIndex].ControlDataBaseRws[(int)ControlDataKind.RackingRearValue]).RackingRelationInstruction;
                // A relative step is turned into an absolute value. With prevRackingValue 2 and a
                // CA value of -1, the destination gets 1 marked Absolute. A null CA value counts
                // as 0.
                if (relationInstruction != null && relationInstruction == RackingRelation.AdditionalToPreviousStep)
                {
                    var rackingValue = ((IControlDataRackingRearValueRw)caClone.CachesOfControlData[caRowIndex].ControlDataBaseRws[(int)ControlDataKind.RackingRearValue]).Value.GetValueOrDefault();
                    ((IControlDataRackingRearValueRw)CacheDestRowData.ControlDataCache.ControlDataBaseRws[(int)ControlDataKind.RackingRearValue]).SetValue((sbyte)(prevRackingValue + rackingValue));
                    ((IControlDataRackingRearValueRw)CacheDestRowData.ControlDataCache.ControlDataBaseRws[(int)ControlDataKind.RackingRearValue]).SetRackingRelationInstruction(RackingRelation.Absolute);
                }
            }
            else if (isMainRowNumberUsed)
            {
                if (lastValidSrcRow != null && !lastValidSrcRow.IsDefault(ControlDataKind.RackingRearValue))
                {
                    CacheDestRowData.ControlDataCache.ControlDataBaseRws[(int)ControlDataKind.RackingRearValue] =
                        lastValidSrcRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue)
                            .PhxClone().GetWriteable();
                }
            }

            // Rear racking type follows the same rule: the CA value wins, else the last valid
            // source row's value is taken when the main row number is used.
            if (!caClone.CachesOfControlData[caRowIndex].ControlDataBaseRws[(int)ControlDataKind.RackingRearType].IsTransparent)
            {
                CacheDestRowData.ControlDataCache.ControlDataBaseRws[(int)ControlDataKind.RackingRearType] =
                    caClone.CachesOfControlData[caRowIndex].ControlDataBaseRws[(int)ControlDataKind.RackingRearType];
            }
            else if (isMainRowNumberUsed)
            {
                if (lastValidSrcRow != null && !lastValidSrcRow.IsDefault(ControlDataKind.RackingRearType))
                {
                    CacheDestRowData.ControlDataCache.ControlDataBaseRws[(int)ControlDataKind.RackingRearType] =
                        lastValidSrcRow.GetOrDefault<IControlDataRackingRearType>(ControlDataKind.RackingRearType)
                            .PhxClone().GetWriteable();
                }
            }

            // Racking correction follows the same rule as the rear type.
            if (!caClone.CachesOfControlData[caRowIndex].ControlDataBaseRws[(int)ControlDataKind.RackingCorrection].IsTransparent)
            {
                CacheDestRowData.ControlDataCache.ControlDataBaseRws[(int)ControlDataKind.RackingCorrection] =
                    caClone.CachesOfControlData[caRowIndex].ControlDataBaseRws[(int)ControlDataKind.RackingCorrection];
            }
            else if (isMainRowNumberUsed)
            {
                if (lastValidSrcRow != null && !lastValidSrcRow.IsDefault(ControlDataKind.RackingCorrection))
                {

                    CacheDestRowData.ControlDataCache.ControlDataBaseRws[(int) ControlDataKind.RackingCorrection] =
                        lastValidSrcRow
                            .GetOrDefault<IControlDataRackingCorrection>(ControlDataKind.RackingCorrection)
                            .PhxClone().GetWriteable();
                }
            }

            // The additional front and rear racking values are handled only on machines with more
            // than two needle beds; otherwise those slots are left unchanged.
            if (MachineData.Attrib.NeedleBed.Count > 2)
            {
                if (!caClone.CachesOfControlData[caRowIndex].ControlDataBaseRws[(int)ControlDataKind.RackingAdditionalFrontValue].IsTransparent)
                {
                    CacheDestRowData.ControlDataCache.ControlDataBaseRws[(int)ControlDataKind.RackingAdditionalFrontValue] =
                        caClone.CachesOfControlData[caRowIndex].ControlDataBaseRws[(int)ControlDataKind.RackingAdditionalFrontValue];
                }
                else if (isMainRowNumberUsed)
                {
                    if (lastValidSrcRow != null && !lastValidSrcRow.IsDefault(ControlDataKind.RackingAdditionalFrontValue))
                    {
                        CacheDestRowData.ControlDataCache.ControlDataBaseRws[(int) ControlDataKind.RackingAdditionalFrontValue] =
                            lastValidSrcRow
                                .GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind
                                    .RackingAdditionalFrontValue)
                                .PhxClone().GetWriteable();
                    }
                }

                // Additional rear value: same precedence as the additional front value above.
                if (!caClone.CachesOfControlData[caRowIndex].ControlDataBaseRws[(int)ControlDataKind.RackingAdditionalRearValue].IsTransparent)
                {
                    CacheDestRowData.ControlDataCache.ControlDataBaseRws[(int)ControlDataKind.RackingAdditionalRearValue] =
                        caClone.CachesOfControlData[caRowIndex].ControlDataBaseRws[(int)ControlDataKind.RackingAdditionalRearValue];
                }
                else if (isMainRowNumberUsed)
                {
                    if (lastValidSrcRow != null && !lastValidSrcRow.IsDefault(ControlDataKind.RackingAdditionalRearValue))
                    {
                        CacheDestRowData.ControlDataCache.ControlDataBaseRws[(int) ControlDataKind.RackingAdditionalRearValue] =
                            lastValidSrcRow
                                .GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind
                                    .RackingAdditionalRearValue)
                                .PhxClone().GetWriteable();
                    }
                }
            }
        }
        #endregion Methods

    }
}
