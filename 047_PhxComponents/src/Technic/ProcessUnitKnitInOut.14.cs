using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Process Unit for additional feature KnitIn and KnitOut.
    /// PU-Short-MD95787
    /// PU-Short-MD95803
    /// PU-Short-MD95804
    /// </summary>
    public partial class ProcessUnitKnitInOut : ProcessUnitTechnicBase, IProcessUnitKnitInOut
    {
        #region private functions

        /// <summary>
        /// The spans are inclusive: the end is Start + Count - 1. The intersection is always
        /// returned, and when the spans do not overlap its Count is zero or negative. When
        /// moreThanOneNeedleRequired is true, an overlap of exactly one needle counts as no
        /// overlap. For example, 0..4 and 4..9 give Count 1, which returns false in that mode and
        /// true otherwise.
        /// </summary>
        private static bool SpansOverlap(PhxSpan<int> span1, PhxSpan<int> span2, bool moreThanOneNeedleRequired, out PhxSpan<int> intersection)
        {
            int span1End = span1.Start + span1.Count - 1;
            int span2End = span2.Start + span2.Count - 1;
            int intersectionStart = Math.Max(span1.Start, span2.Start);
            int intersectionEnd = Math.Min(span1End, span2End);
            intersection.Start = intersectionStart;
            intersection.Count = intersectionEnd - intersectionStart + 1;
            if (moreThanOneNeedleRequired)
            {
                return intersectionStart < intersectionEnd;
            }
            else
            {
                return intersectionStart <= intersectionEnd;
            }
        }

        /// <summary>
        /// The span is inclusive at both ends. For example, Start 3 with Count 2 contains 3 and 4.
        /// </summary>
        private bool IsPosInsideSpan(int pos, PhxSpan<int> span)
        {
            if ((pos >= span.Start) && (pos <= span.Start + span.Count - 1))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Gets all Yarn Carrier entries for a selected color
        /// </summary>
        /// <param name="color">Color that is selected</param>
        /// <returns>all Yarn Carriers allocated for this color</returns>
        private IEnumerable<ITableItemRefYc> GetAllYcForColor(Key16 color)
        {
            //read the maintable number
            color.GetColorKeyMainAndSubNumber(out ushort colorNumber, out _);

            IEnumerable<ITableItemRefYc> entries;
            // The colour key type decides the match. Yarn carrier colours match on the carrier
            // key, technic colours on the carrier assigned to the technic colour, and all other
            // colours on the assigned yarn colour. Only entries in use are returned.
            if (color.GetTableColorType() == TableColorTypes.YarnCarrierColor)
            {
                //it is a operating color, or in this case is a yarncarrier number
                entries = tableYc.Where(e => e.IsUsed && e.Key.Key == colorNumber);
            }
            else if (color.GetTableColorType() == TableColorTypes.TechnicColor)
            {
                //it is a technic color like tbl or ht color, we need to fetch the yarn carrier color and display that
                Key16 ycTableKey = tableYc.TableTechnicColor[(Key16)colorNumber].AssignedYarnCarrierKey;
                // The technic colour lookup uses the main number as the key.
                entries = tableYc.Where(e => e.IsUsed && e.Key.Key == ycTableKey.Key);
            }
            else
            {
                //this is a design color
                entries = tableYc.Where(e => e.IsUsed && e.AssignedYarnColor.Key == colorNumber);
            }

            // The query is lazy, so it runs against the table's state at the time of enumeration.
            return entries;
        }

        /// <summary>
        /// Analyse the given knit out list if we have yarns at the same position
        /// </summary>
        /// <param name="listToCheck"></param>
        private void CheckKnitOutYcKollisions(List<KnitInsertInfo> listToCheck)
        {
            for (int i = 0; i < listToCheck.Count; ++i)
            {
                KnitInsertInfo aCheck = listToCheck[i];

                // Each pair is compared once, and the later entry is the one that must not lie in
                // a higher row.
                for (int compareOffset = i + 1; compareOffset < listToCheck.Count; ++compareOffset)
                {
                    KnitInsertInfo compare = listToCheck[compareOffset];
                    // to check collisions, test if following applies
                    // 1. both entries are on the same track
                    // 2. both entries are on the same visual row number
                    // 3. both entries are are either on the left or right side of the module
                    if ((aCheck.tableItemYc.Track == compare.tableItemYc.Track) &&
                        (aCheck.refRow.VisualRowNumber == compare.refRow.VisualRowNumber) &&
                        (aCheck.refRow.RowNumber >= compare.refRow.RowNumber) &&
                        (aCheck.direction == compare.direction))
                    {
                        // if we are dealing with left side entries, we need to make sure that for any additional entry
                        // must be to the higher index of yarn carrier position
                        // if we are dealing with right side entries, we need o make sure that for any additional entry
                        // must be to the lower index of yarn carrier position
                        if (aCheck.direction == SpanDirections.SPAN2_ON_SPAN1_LEFT)
                        {
                            // On the left side, a carrier at a higher base position than its
                            // partner makes both entries need an extra row.
                            if (aCheck.tableItemYc.BasePosition > compare.tableItemYc.BasePosition)
                            {
                                aCheck.forceExtraRow = true;
                                compare.forceExtraRow = true;
                            }
                        }
                        else
                        {
                            // On the right side, the rule is mirrored: a lower base position than
                            // the partner marks both entries.
                            if (aCheck.tableItemYc.BasePosition < compare.tableItemYc.BasePosition)
                            {
                                aCheck.forceExtraRow = true;
                                compare.forceExtraRow = true;
                            }
                        }
                    }
                }
            }
        }


        private void CheckKnitOutReferenceRows(List<KnitInsertInfo> listToCheck)
        {
            // only check if two or more rows are on the exact same position
            // mark all following rows..
            for (int i = 0; i < listToCheck.Count; ++i)
            {
                KnitInsertInfo aCheck = listToCheck[i];
                for (int compareOffset = i + 1; compareOffset < listToCheck.Count; ++compareOffset)
                {
                    KnitInsertInfo compare = listToCheck[compareOffset];
                    // Only later entries are marked, so the first entry at a row number keeps its
                    // row and every duplicate after it is forced to an extra row.
                    if (aCheck.refRow.RowNumber == compare.refRow.RowNumber)
                    {
                        compare.forceExtraRow = true;
                    }
                }
            }
        }

        /// <summary>
        /// inserts a float at the given needle range using the current design color
        /// </summary>
        /// <param name="row">The row to  manipulate</param>
        /// <param name="frontBed">true for front needle bed, false for rear needle bed manipulation</param>
        /// <param name="start">start needle position, on the front bed needle position, on the rear bed, the actual knitted needle positions</param>
        /// <param name="end">end needle position, on the front bed needle position, on the rear bed, the actual knitted needle positions</param>
        /// <param name="designColor">the design color to use for the new float</param>
        /// <param name="ycDefinfitionColor">the yarn carrier definition color to use for the new float</param>
        private void InsertFloatToRange(
            IRowData row,
            bool frontBed,
            int start,
            int end,
            Key16 designColor,
            Key16 ycDefinfitionColor)
        {
            INeedleDataNeedleActionFrontRw needleActionFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            INeedleDataNeedleActionRearRw needleActionRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
            INeedleDataColorIndexFrontRw colorIndexFront = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
            INeedleDataColorIndexRearRw colorIndexRear = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
            INeedleDataYcDefinitionColorKeyFrontRw ycDefinitionColorKeyFront = row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
            INeedleDataYcDefinitionColorKeyRearRw ycDefinitionColorKeyRear = row.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();

            // Rows without a racking value are treated as unracked.
            sbyte rearRacking = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0; ;

            for (int pos = start; pos <= end; ++pos)
            {
                // On the rear bed, pos is already a rear index, so no racking offset is applied.
                int rearPos = pos;
                if (frontBed)
                {
                    needleActionFront[pos] = NeedleActionId.Stitch;
                    colorIndexFront[pos] = designColor;
                    ycDefinitionColorKeyFront[pos] = ycDefinfitionColor;
                }
                else
                {
                    // Rear positions outside the bed are skipped silently. Front positions are not
                    // range-checked here.
                    if ((rearPos < 0) || (rearPos >= State.NrOfNeedles))
                        continue;
                    needleActionRear[rearPos] = NeedleActionId.Stitch;
                    colorIndexRear[rearPos] = designColor;
                    ycDefinitionColorKeyRear[rearPos] = ycDefinfitionColor;
                }
            }

            // The needle action, colour and yarn carrier definition arrays are written back to the
            // row after the loop.
            row.Set(NeedleDataKind.NeedleActionFront, needleActionFront);
            row.Set(NeedleDataKind.NeedleActionRear, needleActionRear);
            row.Set(NeedleDataKind.ColorIndexFront, colorIndexFront);
            row.Set(NeedleDataKind.ColorIndexRear, colorIndexRear);
            row.Set(NeedleDataKind.YcDefinitionColorKeyFront, ycDefinitionColorKeyFront);
            row.Set(NeedleDataKind.YcDefinitionColorKeyRear, ycDefinitionColorKeyRear);
        }

        /// <summary>
        /// Will search the modules completed state froved data and search for gaps,
        /// and if gaps are found will fill these gaps with floats using the design color of the object
        /// and the yarn carrier definition color to transport the yarn carrier color to grab correctly
        /// </summary>
        private void FillGaps()
        {
            HashSet<GapDetector> detectorFront = new HashSet<GapDetector>();
            HashSet<GapDetector> detectorRear = new HashSet<GapDetector>();
            foreach (IRowData row in State.Rows)
            {
                // Only knit rows are scanned for gaps.
                if (!row.IsKnitRow)
                    continue;

                INeedleDataColorIndexFront colorFront = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
                INeedleDataColorIndexRear colorRear = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);
                INeedleDataYcDefinitionColorKeyFront ycFront = row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront);
                INeedleDataYcDefinitionColorKeyRear ycRear = row.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear);
                sbyte rearRacking = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0; ;

                // Detectors are cleared per row, so gaps never reach across rows.
                detectorFront.Clear();
                detectorRear.Clear();

                List<PhxSpan<int>> shapeSpans = row.GetInsideShapeSpans().ToList();
                // Without shape spans the whole bed is scanned from needle 0.
                int startPos = shapeSpans.Count > 0 ? shapeSpans.First().Start : 0;
                int endPos = shapeSpans.Count > 0 ? shapeSpans.Last().Start + shapeSpans.Last().Count - 1 : State.NrOfNeedles - 1;

                for (int posFront = startPos; posFront <= endPos; ++posFront)
                {
                    if (colorFront[posFront].Key != Key16.Empty.Key)
                    {
                        // One detector is kept per yarn carrier definition colour. A gap is filled
                        // only between two needles of the same carrier colour, even when other
                        // colours lie in between.
                        GapDetector gdFront = detectorFront.FirstOrDefault(x => x.ycDefinitionColor.Key == ycFront[posFront].Key) ?? new GapDetector();
                        if (gdFront.lastPosition < 0)
                        {
                            gdFront.lastPosition = posFront;
                            gdFront.ycDefinitionColor = ycFront[posFront];
                            gdFront.designColor = colorFront[posFront];
                            detectorFront.Add(gdFront);
                        }
                        else
                        {
                            // A difference of 1 means the needles are next to each other, so there
                            // is nothing to fill. For example, needles 4 and 8 fill 5..7 with the
                            // first needle's colours.
                            if (posFront - gdFront.lastPosition > 1)
                            {
                                InsertFloatToRange(row, true, gdFront.lastPosition + 1, posFront - 1, gdFront.designColor, gdFront.ycDefinitionColor);
                            }
                            gdFront.lastPosition = posFront;
                        }
                    }
                }

                // Rear needles are shifted by the row's racking, so the front range maps to rear
                // indices. Indices that fall off the bed are skipped, not clamped.
                for (int posRear = startPos - rearRacking; posRear <= endPos - rearRacking; ++posRear)
                {
                    if (posRear < 0 || posRear >= State.NrOfNeedles)
                        continue;
                    if (colorRear[posRear].Key != Key16.Empty.Key)
                    {
                        GapDetector gdRear = detectorRear.FirstOrDefault(x => x.ycDefinitionColor.Key == ycRear[posRear].Key) ?? new GapDetector();
                        if (gdRear.lastPosition < 0)
                        {
                            gdRear.lastPosition = posRear;
                            gdRear.ycDefinitionColor = ycRear[posRear];
                            gdRear.designColor = colorRear[posRear];
                            detectorRear.Add(gdRear);
                        }
                        else
                        {
                            if (posRear - gdRear.lastPosition > 1)
                            {
                                InsertFloatToRange(row, false, gdRear.lastPosition + 1, posRear - 1, gdRear.designColor, gdRear.ycDefinitionColor);
                            }
                            gdRear.lastPosition = posRear;
                        }
                    }
                }
            }
        }

        private ModuleSubTypes GetKnittingElementSubType(UnionKeKeyOrId keKeyOrId)
        {
            // An id is looked up first among the project's module hosts and then in the
            // repository. A key is looked up only in the project. None is returned when nothing is
            // found or the value is neither an id nor a key.
            if (keKeyOrId.IsId)
            {
                foreach (IModuleRegionHost mh in PatternProject.ModuleCollection.ModuleRegionHosts)
                {
                    if (mh.Id == keKeyOrId.Id)
                        return mh.Module.ModuleSubType;
                }
                IRepositoryModule repoModule = this.DependencyInjectionFactory.GetInstance<IRepositoryProvider>().GetItem(keKeyOrId.Id) as IRepositoryModule;
                if (repoModule == null)
                    return ModuleSubTypes.Undefined;
                return repoModule.ModuleSubType;
            }
            else if (keKeyOrId.IsKey)
            {
                IModuleRegionHost mh = PatternProject.ModuleCollection.GetModuleRegionHost(keKeyOrId.Key);
                if (mh == null)
                    return ModuleSubTypes.Undefined;
                return mh.Module.ModuleSubType;
            }
            return ModuleSubTypes.Undefined;
        }

        private static int SpanEnd(PhxSpan<int> span) => span.Start + span.Count - 1;

        /// <summary>
        /// Given a list of ordered spans, get the index of the span that intersects with the given position.
        /// </summary>
        /// <param name="spans">List of spans</param>
        /// <param name="pos">Position</param>
        /// <param name="searchLeftToRight">If true, search from left to right</param>
        private int SpanIndexFromPosition(IReadOnlyList<PhxSpan<int>> spans, int pos, bool searchLeftToRight)
        {
            // The first loop returns the span that contains pos, or the first span after pos. If
            // no span lies after pos, the second loop walks back to the last span before pos. For
            // example, spans 0..4 and 10..14 with pos 7 return 1 when searching left to right and
            // 0 when searching right to left.
            if (searchLeftToRight)
            {
                for (int i = 0; i < spans.Count; i++)
                {
                    if ((pos >= spans[i].Start) && (pos <= spans[i].Start + spans[i].Count - 1))
                        return i; // The position is inside this span
                    else if (spans[i].Start > pos)
                        return i; // Last span is already after pos
                }
                for (int i = spans.Count - 1; i >= 0; --i)
                {
                    if ((pos >= spans[i].Start) && (pos <= spans[i].Start + spans[i].Count - 1))
                        return i; // The position is inside this span
                    else if (spans[i].Start + spans[i].Count - 1 < pos)
                        return i; // First span is already before pos
                }
            }
            else
            {
                for (int i = spans.Count - 1; i >= 0; --i)
                {
                    if ((pos >= spans[i].Start) && (pos <= spans[i].Start + spans[i].Count - 1))
                        return i; // The position is inside this span
                    else if (spans[i].Start + spans[i].Count - 1 < pos)
                        return i; // First span is already before pos
                }
                for (int i = 0; i < spans.Count; i++)
                {
                    if ((pos >= spans[i].Start) && (pos <= spans[i].Start + spans[i].Count - 1))
                        return i; // The position is inside this span
                    else if (spans[i].Start > pos)
                        return i; // Last span is already after pos
                }
            }

            // This is reached only when the list is empty, because any span is either before,
            // after or around pos.
            return -1; // No span contains the position
        }

        private List<KeTile> SplitKeTile(KeTile tile)
        {
            List<KeTile> outputTiles = new();
            // With fewer than three search ranges the tile is returned unchanged as the only
            // element, so callers always get at least one tile.
            if (tile.SearchRowRanges.Count < 3)
            {
                outputTiles.Add(tile);
                return outputTiles;
            }
            Key16 previousColor = Key16.Empty;
            KeTile existingTile = null;
            foreach (SearchRowRange f in tile.SearchRowRanges)
            {
                // A new tile starts at the first range and at every change of colour. Ranges of
                // the same colour that are not next to each other in the list still go into
                // separate tiles.
                if ((existingTile == null) || (f.Color.Key != previousColor.Key))
                {
                    // Each part gets its own copy of the row list and empty repeat and search
                    // lists. State, attributes and counts are shared with the source tile, and
                    // function and repeat column indices are reset.
                    existingTile = new KeTile()
                    {
                        RowList = new List<KeTile.RowData>(tile.RowList),
                        FromNeedle = f.Span.Start,
                        ToNeedle = f.Span.Start + f.Span.Count - 1,
                        StateData = tile.StateData,
                        ModuleType = tile.ModuleType,
                        AttribValues = tile.AttribValues,
                        RepeatRowRanges = new List<RepeatRowRange>(),
                        SearchRowRanges = new List<SearchRowRange>(),
                        IsFunctionColumnAvailable = false,
                        FunctionColumnIndex = -1,
                        RepeatColumnIndex = -1,
                        VisualRowCount = tile.VisualRowCount,
                        LogicalVisualRowCount = tile.LogicalVisualRowCount,
                        TileNumber = tile.TileNumber,
                        HasAnyRepColorEdge = tile.HasAnyRepColorEdge,
                        ExcessWidth = tile.ExcessWidth,
                        ShapeExcessWidth = tile.ShapeExcessWidth
                    };
                    previousColor = f.Color;
                    SearchRowRange newSearchRange = new SearchRowRange(f.Span, f.ColorFront, f.ColorRear, f.IsOutsideForm);
                    existingTile.SearchRowRanges.Add(newSearchRange);
                    outputTiles.Add(existingTile);
                }
                else
                {
                    SearchRowRange existingSearchRange = existingTile.SearchRowRanges[0];
                    // The tile grows by the width of each following range of the same colour, so
                    // adjacent ranges with one colour become one tile. For example, ranges 10..19
                    // and 20..24 give FromNeedle 10 and ToNeedle 24.
                    existingTile.ToNeedle += f.Span.Count;
                    var newSpan = existingSearchRange.Span;
                    newSpan.Count += f.Span.Count;
                    existingSearchRange.Span = newSpan;
                }
            }
            foreach (KeTile tilePart in outputTiles)
            {
                // Every output tile holds exactly one search range, because one is added when the
                // tile is created and later ranges only widen it.
                SearchRowRange singleSearchRange = tilePart.SearchRowRanges[0];
                foreach (RepeatRowRange repeatRange in tile.RepeatRowRanges)
                {
                    // Each repeat range is clipped to the tile's single search range. For example,
                    // repeat 5..30 against search 10..24 gives a repeat range of 10..24 with Count
                    // 15.
                    if (SpansOverlap(repeatRange.Span, singleSearchRange.Span, false, out PhxSpan<int> intersection))
                    {
                        PhxSpan<int> i = new PhxSpan<int>();
                        i.Start = Math.Max(repeatRange.Span.Start, singleSearchRange.Span.Start);
                        int singleRangeEnd = singleSearchRange.Span.Start + singleSearchRange.Span.Count - 1;
                        int repeatRangeEnd = repeatRange.Span.Start + repeatRange.Span.Count - 1;
                        repeatRangeEnd = Math.Min(repeatRangeEnd, singleRangeEnd);
                        i.Count = repeatRangeEnd - i.Start + 1;
                        RepeatRowRange newRangeRepeat = new RepeatRowRange(i, repeatRange.Symbol);
                        tilePart.RepeatRowRanges.Add(newRangeRepeat);
                    }
                }
            }
            return outputTiles;
        }

        #endregion
    }
}
