/*
 * Collects the spans of one placed connection module row by row, checks that its connection
 * symbols pair up, and turns them into yarn links. While the module is being built, AddSpan stores
 * each span under its module row in spansPerRow, gathers the symbols just outside the span's edges
 * and tracks which colors are still open. CheckAndFinish then marks incoming and outgoing spans,
 * fixes the span order in spans and works out two alternative carriage-direction sequences, cds1
 * and cds2. A finished instance has spansPerRow set to null, which is also how Read leaves an
 * instance restored from a stream. Once spans exists, CreateLinksInsideModule and
 * CreateLinksEnteringAndLeavingModule add SpanLinks inside the module and to touching neighbours,
 * and SetCarriageDirectionsForAllSpans fills in directions that are still unknown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Infrastructure.SequentialIO;

namespace Phx.Components.Technic
{
    public class ConnectionModuleInstance
    {
        /// <summary>
        /// Connection symbols in the order AddSpan met them, with left before right within a span;
        /// CheckAndFinish relies on this order to decide which occurrence of a color is the
        /// incoming one.
        /// </summary>
        List<ConnectionModuleData.ConnectionSymbolInfo> symbols = new List<ConnectionModuleData.ConnectionSymbolInfo>();
        /// <summary>
        /// The span most recently passed to AddSpan; CheckAndFinish flags it as the module's last
        /// span.
        /// </summary>
        LinkedYarnSegmentSpan lastSpan;
        ConnectionModuleData md;
        /// <summary>
        /// Spans keyed by module row while the module is being built; it is null once the module is
        /// finished, released or read, and CheckAndFinish and ToString use that to tell the states
        /// apart.
        /// </summary>
        SortedDictionary<int, LinkedYarnSegmentSpan> spansPerRow;
        /// <summary>
        /// The finished spans in ascending module-row order; its indices line up with cds1, cds2
        /// and colorToUse.
        /// </summary>
        LinkedYarnSegmentSpan[] spans;
        /// <summary>
        /// Starts an instance in the building state, ready for AddSpan calls.
        /// </summary>
        internal ConnectionModuleInstance(ConnectionModuleData md)
        {
            this.md = md;
            spansPerRow = new SortedDictionary<int, LinkedYarnSegmentSpan>();
            symbols = new List<ConnectionModuleData.ConnectionSymbolInfo>();
            colorsCurrentlyInside = new HashSet<int>();
            maxSymbolColor = 0;
            spans = null;
            lastSpan = null;
            canFinishHere = false;
        }

        /// <summary>
        /// Leaves every field at its default so Read can fill it in; CreateArray uses this
        /// constructor.
        /// </summary>
        internal ConnectionModuleInstance() { }

        /// <summary>
        /// Restores a finished instance from the stream. Only source version 1 is read, and the
        /// fields must come in exactly this order; for any other version the instance keeps its
        /// defaults.
        /// </summary>
        internal void Read(TypedReader r, ImportArrays a)
        {
            int sversion = -1;
            int dversion;
            r.ReadVersionHeader(237890345, out sversion, out dversion);
            if (sversion == 1)
            {
                lastSpan = LinkedYarnSegmentSpan.ReadLink(r, a);
                md = ConnectionModuleData.ReadLink(r, a);
                // No row map after reading, so the instance behaves as finished.
                spansPerRow = null;

                // The arrays read below are indexed in parallel per span, so their order and
                // lengths in the stream must match.
                long nrOfElements = r.ReadLinkCount();
                spans = new LinkedYarnSegmentSpan[(nrOfElements)];
                for (long i = 0; i < nrOfElements; i++)
                {
                    spans[i] = LinkedYarnSegmentSpan.ReadLink(r, a);
                }

                nrOfElements = r.ReadCount();
                cds1 = new CarriageDirectionForExpand[(nrOfElements)];
                for (long i = 0; i < nrOfElements; i++)
                {
                    // Directions are stored as their integer enum values.
                    cds1[i] = (CarriageDirectionForExpand)r.ReadInt(); ;
                }

                nrOfElements = r.ReadCount();
                cds2 = new CarriageDirectionForExpand[(nrOfElements)];
                for (long i = 0; i < nrOfElements; i++)
                {
                    cds2[i] = (CarriageDirectionForExpand)r.ReadInt(); ;
                }

                nrOfElements = r.ReadCount();
                colorToUse = new int[(nrOfElements)];
                for (long i = 0; i < nrOfElements; i++)
                {
                    colorToUse[i] = r.ReadInt(); ;
                }


                // numColors sizes the color-indexed arrays in CreateLinksInsideModule, so it must
                // exceed every positive value in colorToUse.
                numColors = r.ReadInt();
                maxSymbolColor = r.ReadInt();
                canFinishHere = r.ReadBool();
            }
        }

        internal static ConnectionModuleInstance ReadLink(TypedReader r, ImportArrays a)
        {
            // Reads an index into the import array of instances; a negative index stands for a
            // null reference.
            long nr = r.ReadInt();
            if (nr < 0)
                return null;
            return a.connectionModuleInstance[nr];
        }


        /// <summary>
        /// Creates empty instances for the import arrays; Read fills each one in afterwards.
        /// </summary>
        internal static ConnectionModuleInstance[] CreateArray(int nrOfElements)
        {
            ConnectionModuleInstance[] result = new ConnectionModuleInstance[nrOfElements];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = new ConnectionModuleInstance();
            }
            return result;
        }


        /// <summary>
        /// Formats the module name together with the first and last span, and falls back to
        /// question marks when either is unknown.
        /// </summary>
        public override string ToString()
        {
            LinkedYarnSegmentSpan first = null;
            LinkedYarnSegmentSpan last = null;
            string name = "????";
            if (md != null)
            {
                // Keeps the text from the last backslash on, with the backslash included: for a
                // name like lib\mod the result is \mod.
                int i = md.name.LastIndexOf("\\");
                if (i != -1)
                {
                    name = md.name.Substring(i);
                }
                else
                {
                    name = md.name;
                }
            }
            // While the module is being built, the row map supplies the first and last span in row
            // order; after that the spans array does.
            if (spansPerRow != null)
            {
                foreach (var item in spansPerRow)
                {
                    if (first == null)
                        first = item.Value;
                    last = item.Value;
                }
            }
            else
            {
                foreach (var item in spans)
                {
                    if (first == null)
                        first = item;
                    last = item;
                }
            }
            if (first != null)
                return name + " at " + first.ToString() + " - " + last.ToString();
            else
                return name + " at ???? - ????";
        }

        internal ushort ModuleKey
        {
            get { return md.moduleKey; }
        }

        internal LinkedYarnSegmentSpan LastSpan
        {
            get { return lastSpan; }
        }

        /// <summary>
        /// Checks the collected symbols and either finishes the module and returns true, or
        /// releases all its spans and returns false. error is only set when a check failed; when no
        /// nonzero symbol color was seen, the spans are released and error stays null.
        /// </summary>
        internal bool CheckAndFinish(out ConnectionModuleError error)
        {
            error = null;

            bool hasError = false;
            ConnectionModuleErrorKind finishErrorKind = ConnectionModuleErrorKind.GeneralError;

            // A maxSymbolColor of zero means no colored symbol was found, so there is nothing to
            // connect.
            if ((spansPerRow != null) && (maxSymbolColor != 0))
            {
                // Colors are used directly as array indices, so arrays are sized one past the
                // largest color: with colors 1 and 3, numColors is 4.
                numColors = maxSymbolColor + 1;
                int[] symbolsPerColor = new int[numColors];
                foreach (var item in symbols)
                {
                    symbolsPerColor[item.Color]++;
                }

                bool corretOccurencePerColor = true;
                // Every color slot must count zero or two symbols, meaning one entry and one exit.
                // Counts [0,2,2] pass; counts [0,2,1] fail.
                foreach (int s in symbolsPerColor)
                {
                    corretOccurencePerColor &= (s == 0 || s == 2);
                }

                if (!corretOccurencePerColor)
                {
                    hasError = true;
                }
                else
                {
                    // The counts are reset and reused as a seen-before marker for the second pass.
                    for (int i = 0; i < symbolsPerColor.Length; i++)
                    {
                        symbolsPerColor[i] = 0;
                    }

                    // The first symbol of a color, in AddSpan order, marks its row's span as the
                    // incoming end, and the second symbol marks it as the outgoing end. With
                    // colors 1,2,1,2, the spans of the first two symbols become incoming and the
                    // spans of the last two become outgoing; a span with symbols on both sides can
                    // be both.
                    foreach (var item in symbols)
                    {
                        LinkedYarnSegmentSpan s = spansPerRow[item.RowIndex];
                        if (symbolsPerColor[item.Color] == 0)
                        {
                            s.connectionModuleParameters.incomingConnectionColor = item.Color;
                            s.linkedSpanFlags |= LinkedSpanFlags.IncomingConnection;
                        }
                        else
                        {
                            s.connectionModuleParameters.outgoingConnectionColor = item.Color;
                            s.linkedSpanFlags |= LinkedSpanFlags.OutgoingConnection;
                        }
                        symbolsPerColor[item.Color]++;
                    }

                    // The span of the first recorded symbol is flagged as first; the span from the
                    // most recent AddSpan call is flagged as last.
                    spansPerRow[symbols[0].RowIndex].linkedSpanFlags |= LinkedSpanFlags.FirstSpanOfConnectionModule;
                    this.LastSpan.linkedSpanFlags |= LinkedSpanFlags.LastSpanOfConnectionModule;

                    //create array to access spans much faster
                    spans = new LinkedYarnSegmentSpan[spansPerRow.Count];
                    // SortedDictionary enumerates its values by ascending key, so spans ends up in
                    // module-row order.
                    spansPerRow.Values.CopyTo(spans, 0);

                    // This step needs spans and the incoming and outgoing flags set above.
                    if (!CalculateAndCheckCarriageDirections())
                    {
                        hasError = true;
                        finishErrorKind = ConnectionModuleErrorKind.CarriageDirectionError;
                    }
                    else
                    {
                        // Dropping the row map switches the instance to the finished state.
                        spansPerRow = null;
                        return true;
                    }
                }
            }
            // Reached on any failure and when there was nothing to connect; either way the spans
            // are detached from this instance.
            ConnectionModuleError localError = RemoveAllSpansFromModule();
            if (hasError)
            {
                // ErrorKind stays GeneralError for a bad symbol count and is
                // CarriageDirectionError for inconsistent directions.
                localError.ErrorKind = finishErrorKind;
                error = localError;
            }
            return false;
        }


        /// <summary>
        /// Adds a span at its module row; a second span for the same row replaces the first one in
        /// the map. Symbols are looked up one column left of the span's left offset and one column
        /// right of its right offset. This works only on an instance created with module data,
        /// since it needs the row map.
        /// </summary>
        internal void AddSpan(LinkedYarnSegmentSpan span)
        {
            spansPerRow[span.connectionModuleParameters.moduleRow] = span;
            this.lastSpan = span;
            span.connectionModuleParameters.conInstance = this;

            ConnectionModuleData.ConnectionSymbolInfo lsymb = md.ConnectionSymbolOfPosition(span.connectionModuleParameters.moduleRow, span.connectionModuleParameters.keOffSetLeft - 1);
            ConnectionModuleData.ConnectionSymbolInfo rsymb = md.ConnectionSymbolOfPosition(span.connectionModuleParameters.moduleRow, span.connectionModuleParameters.keOffSetRight + 1);
            if (lsymb != null)
            {
                symbols.Add(lsymb);
                maxSymbolColor = Math.Max(maxSymbolColor, lsymb.Color);
                span.linkedSpanFlags |= LinkedSpanFlags.ConnectionSymbolLeft;
                int color = lsymb.Color;
                // Toggles the color: the first sighting opens it, the next one closes it.
                if (!colorsCurrentlyInside.Remove(color))
                    colorsCurrentlyInside.Add(color);
            }
            if (rsymb != null)
            {
                symbols.Add(rsymb);
                maxSymbolColor = Math.Max(maxSymbolColor, rsymb.Color);
                span.linkedSpanFlags |= LinkedSpanFlags.ConnectionSymbolRight;
                int color = rsymb.Color;
                if (!colorsCurrentlyInside.Remove(color))
                    colorsCurrentlyInside.Add(color);
            }
            // The module may end here only when every color seen so far has been seen an even
            // number of times. After colors 1, 2, 1 the set still holds 2, so this is false.
            canFinishHere = colorsCurrentlyInside.Count == 0;
        }

        /// <summary>
        /// Per span index, the color used to chain spans inside the module; values of zero or less
        /// take part in no chain.
        /// </summary>
        private int[] colorToUse;
        /// <summary>
        /// One past the largest symbol color, and the size of every color-indexed array.
        /// </summary>
        private int numColors;
        private int maxSymbolColor;
        /// <summary>
        /// Colors seen an odd number of times so far.
        /// </summary>
        private HashSet<int> colorsCurrentlyInside;
        private bool canFinishHere;

        internal bool CanBeFinished
        {
            get { return canFinishHere; }
        }

        /// <summary>
        /// Uses cds1 if it agrees with linkedSpan's direction at linkedSpan's index, and cds2
        /// otherwise. It then copies that sequence into every module span whose direction is still
        /// unknown; spans that already have a direction keep it. linkedSpan must be one of spans.
        /// </summary>
        internal void SetCarriageDirectionsForAllSpans(LinkedYarnSegmentSpan linkedSpan)
        {
            CarriageDirectionForExpand[] carDat;
            int moduleSpanIndex = -1;
            for (int i = 0; i < spans.Length; i++)
            {
                if (spans[i] == linkedSpan)
                {
                    moduleSpanIndex = i;
                    break;
                }
            }
            if (linkedSpan.CombinedCarriageDirection == cds1[moduleSpanIndex])
                carDat = cds1;
            else
                carDat = cds2;
            for (int i = 0; i < spans.Length; i++)
            {
                LinkedYarnSegmentSpan s = spans[i];
                if (s.CombinedCarriageDirection == CarriageDirectionForExpand.unknown)
                {
                    s.CombinedCarriageDirection = carDat[i];
                }
            }
        }

        /// <summary>
        /// Links the module to the touching spans beside it, once for each distinct direction
        /// alternative.
        /// </summary>
        internal void CreateLinksEnteringAndLeavingModule(SpansOfSinglePattern yarnSegmentRows)
        {
            List<LinkedYarnSegmentSpan> leftAdjacentSpans;
            List<LinkedYarnSegmentSpan> rightAdjacentSpans;
            FindAdjacentSpansNew(yarnSegmentRows, out leftAdjacentSpans, out rightAdjacentSpans);

            CreateLinksEnteringAndLeavingModuleWithFixedCarriageDirectionsNew(leftAdjacentSpans, rightAdjacentSpans, cds1);
            // This compares array references. When both alternatives are the same array, as after
            // CalculateAndCheckCarriageDirections keeps only one, the second pass is skipped.
            if (cds1 != cds2)
                CreateLinksEnteringAndLeavingModuleWithFixedCarriageDirectionsNew(leftAdjacentSpans, rightAdjacentSpans, cds2);
        }

        /// <summary>
        /// Chains spans of the same color inside the module: each span is linked from the previous
        /// span with the same colorToUse value, provided both spans have the same Color.
        /// </summary>
        internal void CreateLinksInsideModule()
        {
            // colorChainLink[i] holds the index of the previous span with the same colorToUse, or
            // -1. For colorToUse [1,2,1,0,2] it becomes [-1,-1,0,-1,1].
            int[] colorChainLink = new int[spans.Length];
            for (int i = 0; i < colorChainLink.Length; i++)
            {
                colorChainLink[i] = -1;
            }
            // lastIndexPerColor is indexed by color, so every positive colorToUse value must be
            // below numColors.
            int[] lastIndexPerColor = new int[numColors];
            for (int i = 0; i < numColors; i++)
                lastIndexPerColor[i] = -1;
            for (int i = 0; i < spans.Length; i++)
            {
                if (colorToUse[i] > 0)
                {
                    if (lastIndexPerColor[colorToUse[i]] >= 0)
                        colorChainLink[i] = lastIndexPerColor[colorToUse[i]];
                    lastIndexPerColor[colorToUse[i]] = i;
                }
            }
            for (int si = 0; si < spans.Length; si++)
            {
                LinkedYarnSegmentSpan s = spans[si];
                // Spans without a color take part in no link.
                if (s.Color == null)
                    continue;
                CarriageDirectionForExpand dir = cds1[si];
                // When both alternatives agree, the direction is certain and is written to the
                // span.
                if (cds1[si] == cds2[si])
                {
                    s.connectionModuleParameters.cdFromModule = dir;
                    s.CombinedCarriageDirection = dir;
                }
                int prev = colorChainLink[si];
                if (prev < 0)
                    continue;
                LinkedYarnSegmentSpan prevSpan = spans[prev];
                // A chain step is skipped if the two spans' colors differ.
                if (s.Color != prevSpan.Color)
                    continue;
                CarriageDirectionForExpand dir2 = cds1[prev];
                SpanLinkType type;
                SpanLink link;
                // A span moving left gets its right entry marked covered and a connect-next-right
                // link; a span moving right gets its left entry marked covered.
                if (dir == CarriageDirectionForExpand.toTheLeft)
                {
                    type = SpanLinkType.connectNextRightInsideConnectionModule;
                    foreach (var cs in s.dataPerColor)
                    {
                        cs.PerColorFlags |= ExpandedColorFlags.rightEntryIsCovered;
                    }
                }
                else
                {
                    type = SpanLinkType.connectNextLeftInsideConnectionModule;
                    foreach (var cs in s.dataPerColor)
                    {
                        cs.PerColorFlags |= ExpandedColorFlags.leftEntryIsCovered;
                    }
                }
                // Each per-color entry of the previous span gets its own link to this span, on the
                // side the previous span leaves by under the same alternative, and that exit is
                // marked covered.
                foreach (var cs in prevSpan.dataPerColor)
                {
                    link = new SpanLink(s, type, 0);
                    if (dir2 == CarriageDirectionForExpand.toTheLeft)
                    {
                        cs.leftLinks.Add(link);
                        cs.PerColorFlags |= ExpandedColorFlags.leftExitIsCovered;
                    }
                    else
                    {
                        cs.rightLinks.Add(link);
                        cs.PerColorFlags |= ExpandedColorFlags.rightExitIsCovered;
                    }
                }
                // A second set of links is added only when the alternatives are different arrays
                // and differ for this span; the previous span's side then follows cds2 as well.
                if (cds1 != cds2)
                {
                    if (cds1[si] != cds2[si])
                    {
                        dir = cds2[si];
                        dir2 = cds2[prev];
                        if (dir == CarriageDirectionForExpand.toTheLeft)
                        {
                            type = SpanLinkType.connectNextRightInsideConnectionModule;
                            foreach (var cs in s.dataPerColor)
                            {
                                cs.PerColorFlags |= ExpandedColorFlags.rightEntryIsCovered;
                            }
                        }
                        else
                        {
                            type = SpanLinkType.connectNextLeftInsideConnectionModule;
                            foreach (var cs in s.dataPerColor)
                            {
                                cs.PerColorFlags |= ExpandedColorFlags.leftEntryIsCovered;
                            }
                        }
                        foreach (var cs in prevSpan.dataPerColor)
                        {
                            link = new SpanLink(s, type, 0);
                            if (dir2 == CarriageDirectionForExpand.toTheLeft)
                            {
                                cs.leftLinks.Add(link);
                                cs.PerColorFlags |= ExpandedColorFlags.leftExitIsCovered;
                            }
                            else
                            {
                                cs.rightLinks.Add(link);
                                cs.PerColorFlags |= ExpandedColorFlags.rightExitIsCovered;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns true when both are null or when both module data have the same name, so true
        /// means no difference was found.
        /// </summary>
        static internal bool DebugTraceDifferencesFlat(ConnectionModuleInstance y1, ConnectionModuleInstance y2)
        {
            if (y1 == null && y2 == null)
                return true;
            bool diff = true;
            if (y1.md.name != y2.md.name)
                diff = false;

            return diff;
        }
        /// <summary>
        /// Collects the colored spans that touch the module's left and right edges, row by row from
        /// the module's first span to its last, in row order.
        /// </summary>
        private void FindAdjacentSpansNew(SpansOfSinglePattern S, out List<LinkedYarnSegmentSpan> leftAdjacentSpans, out List<LinkedYarnSegmentSpan> rightAdjacentSpans)
        {
            leftAdjacentSpans = new List<LinkedYarnSegmentSpan>();
            rightAdjacentSpans = new List<LinkedYarnSegmentSpan>();

            int numConLeft = 0, numConRight = 0;
            int leftColOutTimes2 = -1, rightColOutTimes2 = -1;
            // For each span with an outgoing connection, records its left edge unless it is fixed
            // to go right, and its right edge unless it is fixed to go left.
            foreach (LinkedYarnSegmentSpan span in spans)
            {
                if (span.connectionModuleParameters.outgoingConnectionColor != 0)
                {
                    if (span.connectionModuleParameters.cdFromModule != CarriageDirectionForExpand.toTheRight)
                    {
                        leftColOutTimes2 = span.LeftColTimes2;
                        numConLeft++;
                    }
                    if (span.connectionModuleParameters.cdFromModule != CarriageDirectionForExpand.toTheLeft)
                    {
                        rightColOutTimes2 = span.RightColTimes2;
                        numConRight++;
                    }
                }
            }
            // With more than one such span, that edge is ambiguous and is discarded.
            if (numConLeft > 1)
                leftColOutTimes2 = -1;
            if (numConRight > 1)
                rightColOutTimes2 = -1;

            int leftColTimes2 = -1, rightColTimes2 = -1;
            int linkedSpanIndex = 0;
            // The walk covers every pattern row from the first span's row to the last span's row,
            // including rows where the module has no span.
            int endRow = spans[spans.Length - 1].RowNumber;
            LinkedYarnSegmentSpan span2 = spans[0];
            for (int i = spans[0].RowNumber; i <= endRow; i++)
            {
                // span3 becomes the next module span to wait for once the current one has been
                // passed.
                LinkedYarnSegmentSpan span3 = span2;
                // On a row that holds a module span, that span's edges become the current edges
                // and are also used for the gap rows after it.
                if (span2.RowNumber == i)
                {
                    leftColTimes2 = span2.LeftColTimes2;
                    rightColTimes2 = span2.RightColTimes2;
                    linkedSpanIndex++;
                    if (linkedSpanIndex < spans.Length)
                        span3 = spans[linkedSpanIndex];
                }
                LinkedYarnSegmentSpan spanLeft = null;
                LinkedYarnSegmentSpan spanRight = null;
                if (span2.RowNumber == i)
                {
                    // Rows with a module span use its recorded row neighbours.
                    spanLeft = span2.connectionModuleParameters.PrevInRow;
                    spanRight = span2.connectionModuleParameters.NextInRow;
                }
                else
                {
                    // Gap rows use the edges of the most recent module span. spanLeft ends as the
                    // last span in the row whose right edge lies at or left of the left edge, and
                    // spanRight as the first span whose left edge lies at or right of the right
                    // edge. With module spans on rows 10 and 12, row 11 uses the edges from row
                    // 10.
                    foreach (LinkedYarnSegmentSpan span in S.LinkedColorRow(i))
                    {
                        if (span.RightColTimes2 <= leftColTimes2)
                            spanLeft = span;
                        if (spanRight == null && span.LeftColTimes2 >= rightColTimes2)
                            spanRight = span;
                    }

                }
                if (spanLeft != null)
                {
                    // A neighbour counts only if its edge is exactly one unit from the module's
                    // current edge, or from the single outgoing span's edge, and it has a color.
                    if (leftColTimes2 == spanLeft.RightColTimes2 + 1)
                    {
                        if (spanLeft.Color != null)
                            leftAdjacentSpans.Add(spanLeft);
                    }
                    else
                    if (leftColOutTimes2 == spanLeft.RightColTimes2 + 1)
                    {
                        if (spanLeft.Color != null)
                            leftAdjacentSpans.Add(spanLeft);
                    }
                }

                if (spanRight != null)
                {
                    if (rightColTimes2 == spanRight.LeftColTimes2 - 1)
                    {
                        if (spanRight.Color != null)
                            rightAdjacentSpans.Add(spanRight);
                    }
                    else if (rightColOutTimes2 == spanRight.LeftColTimes2 - 1)
                    {
                        if (spanRight.Color != null)
                            rightAdjacentSpans.Add(spanRight);
                    }
                }
                // Moves to the next module span only when the current one's row has been reached.
                span2 = span3;
            }
        }


        /// <summary>
        /// Creates the flat links by which yarn enters and leaves the module under one direction
        /// alternative, cds. The per-color entries of left neighbours, right neighbours and module
        /// spans are flattened in order. The neighbour cursors prevSpan and nextSpan only move
        /// forward and are shared between entering and leaving links.
        /// </summary>
        private void CreateLinksEnteringAndLeavingModuleWithFixedCarriageDirectionsNew(List<LinkedYarnSegmentSpan> leftAdjacentSpans,
                                                                                       List<LinkedYarnSegmentSpan> rightAdjacentSpans,
                                                                                       CarriageDirectionForExpand[] cds)
        {
            int prevSpan = 0;
            int nextSpan = 0;
            List<LinkedYarnSegmentSpan.PerColorData> prevColDat = new List<LinkedYarnSegmentSpan.PerColorData>();
            List<LinkedYarnSegmentSpan.PerColorData> nextColDat = new List<LinkedYarnSegmentSpan.PerColorData>();
            List<LinkedYarnSegmentSpan.PerColorData> curColData = new List<LinkedYarnSegmentSpan.PerColorData>();
            List<int> curIndices = new List<int>();

            foreach (var prevSpansOfHanging in leftAdjacentSpans)
            {
                foreach (LinkedYarnSegmentSpan.PerColorData data in prevSpansOfHanging.dataPerColor)
                {
                    prevColDat.Add(data);
                }
            }
            foreach (var spanOfHanging in rightAdjacentSpans)
            {
                foreach (LinkedYarnSegmentSpan.PerColorData data in spanOfHanging.dataPerColor)
                {
                    nextColDat.Add(data);
                }
            }
            // curIndices maps each flattened entry back to the index of its span, for looking up
            // cds and the other per-span arrays.
            for (int i = 0; i < spans.Length; i++)
            {
                foreach (LinkedYarnSegmentSpan.PerColorData data in spans[i].dataPerColor)
                {
                    curColData.Add(data);
                    curIndices.Add(i);
                }
            }

            int nextSpanTotalNum = nextColDat.Count;
            int prevSpanTotalNum = prevColDat.Count;
            for (int si = 0; si < curColData.Count; si++)
            {
                int ind = curIndices[si];
                LinkedYarnSegmentSpan.PerColorData data = curColData[si];
                LinkedYarnSegmentSpan s = spans[ind];
                CarriageDirectionForExpand dir = cds[ind];
                if (s.Color == null)
                    continue;

                //links entering
                if (s.connectionModuleParameters.incomingConnectionColor != 0)
                {
                    // An incoming span moving left takes yarn from the next right-neighbour entry
                    // whose left exit is free and whose span is not fixed to go right. An incoming
                    // span moving right takes the next left-neighbour entry whose right exit is
                    // free and whose span is not fixed to go left.
                    LinkedYarnSegmentSpan ts = null;
                    LinkedYarnSegmentSpan.PerColorData dataTo = null;
                    SpanLinkType linkType;
                    if (dir == CarriageDirectionForExpand.toTheLeft)
                    {
                        // Entries skipped for a covered flag or an opposing direction are passed
                        // for good, since the cursor never moves back.
                        while (nextSpan < nextSpanTotalNum)
                        {
                            if ((nextColDat[nextSpan].PerColorFlags & ExpandedColorFlags.leftExitIsCovered) != 0)
                                nextSpan++;
                            else if (nextColDat[nextSpan].LinkedParentSpan.CombinedCarriageDirection == CarriageDirectionForExpand.toTheRight)
                                nextSpan++;
                            else
                            {
                                ts = nextColDat[nextSpan].LinkedParentSpan;
                                dataTo = nextColDat[nextSpan];
                                nextSpan++;
                                break;
                            }
                        }
                        linkType = SpanLinkType.connectNextRightEnteringConnectionModule;
                    }
                    else
                    {
                        for (; prevSpan < prevSpanTotalNum; prevSpan++)
                        {
                            if ((prevColDat[prevSpan].PerColorFlags & ExpandedColorFlags.rightExitIsCovered) != 0)
                                continue;
                            if (prevColDat[prevSpan].LinkedParentSpan.CombinedCarriageDirection == CarriageDirectionForExpand.toTheLeft)
                                continue;
                            ts = prevColDat[prevSpan].LinkedParentSpan;
                            dataTo = prevColDat[prevSpan];
                            prevSpan++;
                            break;
                        }
                        linkType = SpanLinkType.connectNextLeftEnteringConnectionModule;
                    }

                    // The cursor has already moved past the candidate, so a color mismatch uses it
                    // up without creating a link.
                    if (ts != null)
                    {
                        if (dataTo.ExpandedColor.Color != data.ExpandedColor.Color)
                            ts = null;
                    }
                    if (ts != null)
                    {
                        // Only when this span's direction is the same in both alternatives is it
                        // copied to the neighbour.
                        if (cds1[ind] == cds2[ind])
                        {
                            ts.connectionModuleParameters.cdFromModule = s.connectionModuleParameters.cdFromModule;
                            ts.CombinedCarriageDirection = s.CombinedCarriageDirection;
                        }

                        // The link runs from the neighbour's entry to the module span and marks
                        // the neighbour's exit and the module entry as covered. Later searches,
                        // including the pass for the other alternative, therefore skip them.
                        SpanLink sl = new SpanLink(s, linkType, 0);
                        sl.flatLink = true;
                        if (dir == CarriageDirectionForExpand.toTheLeft)
                        {
                            dataTo.leftLinks.Add(sl);
                            dataTo.PerColorFlags |= ExpandedColorFlags.leftExitIsCovered;
                            data.PerColorFlags |= ExpandedColorFlags.rightEntryIsCovered;
                        }
                        else
                        {
                            dataTo.rightLinks.Add(sl);
                            dataTo.PerColorFlags |= ExpandedColorFlags.rightExitIsCovered;
                            data.PerColorFlags |= ExpandedColorFlags.leftEntryIsCovered;
                        }

                    }
                }

                //links leaving
                if (s.connectionModuleParameters.outgoingConnectionColor != 0)
                {
                    // A leaving span moving left hands yarn to the next left-neighbour entry whose
                    // right entry is free and whose span is not fixed to go right. A leaving span
                    // moving right hands it to the next right-neighbour entry whose left entry is
                    // free and whose span is not fixed to go left.
                    LinkedYarnSegmentSpan ts = null;
                    LinkedYarnSegmentSpan.PerColorData dataTo = null;
                    SpanLinkType linkType;
                    if (dir == CarriageDirectionForExpand.toTheLeft)
                    {
                        for (; prevSpan < prevSpanTotalNum; prevSpan++)
                        {
                            if ((prevColDat[prevSpan].PerColorFlags & ExpandedColorFlags.rightEntryIsCovered) != 0)
                                continue;
                            if (prevColDat[prevSpan].LinkedParentSpan.CombinedCarriageDirection == CarriageDirectionForExpand.toTheRight)
                                continue;
                            dataTo = prevColDat[prevSpan];
                            ts = dataTo.LinkedParentSpan;
                            prevSpan++;
                            break;
                        }
                        linkType = SpanLinkType.connectNextRightLeavingConnectionModule;
                    }
                    else
                    {
                        while (nextSpan < nextSpanTotalNum)
                        {
                            if ((nextColDat[nextSpan].PerColorFlags & ExpandedColorFlags.leftEntryIsCovered) != 0)
                                nextSpan++;
                            else if (nextColDat[nextSpan].LinkedParentSpan.CombinedCarriageDirection == CarriageDirectionForExpand.toTheLeft)
                                nextSpan++;
                            else
                            {
                                dataTo = nextColDat[nextSpan];
                                ts = dataTo.LinkedParentSpan;
                                nextSpan++;
                                break;
                            }
                        }
                        linkType = SpanLinkType.connectNextLeftLeavingConnectionModule;
                    }

                    if (ts != null)
                    {
                        if (dataTo.ExpandedColor.Color != data.ExpandedColor.Color)
                            ts = null;
                    }
                    if (ts != null)
                    {
                        if (cds1[ind] == cds2[ind])
                        {
                            ts.connectionModuleParameters.cdFromModule = s.connectionModuleParameters.cdFromModule;
                            ts.CombinedCarriageDirection = s.CombinedCarriageDirection;
                        }

                        // Here the link is stored on the module span's entry and points to the
                        // neighbour.
                        SpanLink sl = new SpanLink(ts, linkType, 0);
                        sl.flatLink = true;
                        if (dir == CarriageDirectionForExpand.toTheLeft)
                        {
                            data.leftLinks.Add(sl);
                            data.PerColorFlags |= ExpandedColorFlags.leftExitIsCovered;
                            dataTo.PerColorFlags |= ExpandedColorFlags.rightEntryIsCovered;
                        }
                        else
                        {
                            data.rightLinks.Add(sl);
                            data.PerColorFlags |= ExpandedColorFlags.rightExitIsCovered;
                            dataTo.PerColorFlags |= ExpandedColorFlags.leftEntryIsCovered;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Two alternative direction sequences with one entry per span; they may refer to the same
        /// array.
        /// </summary>
        private CarriageDirectionForExpand[] cds1;
        private CarriageDirectionForExpand[] cds2;

        /// <summary>
        /// Builds cds1, cds2 and colorToUse, then checks both alternatives against the spans' known
        /// directions. Returns true when at least one alternative agrees; if only one does, both
        /// fields then refer to that one.
        /// </summary>
        private bool CalculateAndCheckCarriageDirections()
        {
            // Directions preset by the module data for each span's module row.
            CarriageDirectionForExpand[] cds = new CarriageDirectionForExpand[spans.Length];
            for (int i = 0; i < spans.Length; i++)
            {
                cds[i] = md.carriageDirectionsForExpand[spans[i].connectionModuleParameters.moduleRow];
            }
            bool flat = false;
            int ze1 = 0;
            // The loop stops at the first nonzero entry, so ze1 is 0 or 1.
            foreach (CarriageDirectionForExpand cde in cds)
            {
                if (cde != 0)
                {
                    ze1++;
                    break;
                }
            }
            flat = (ze1 == cds.Length);

            // If any direction is preset, both alternatives come from the module data's two
            // direction tables.
            if (ze1 > 0)
            {
                cds1 = new CarriageDirectionForExpand[spans.Length];
                cds2 = new CarriageDirectionForExpand[spans.Length];
                for (int i = 0; i < spans.Length; i++)
                {
                    cds1[i] = md.carriageDirections1[spans[i].connectionModuleParameters.moduleRow];
                    cds2[i] = md.carriageDirections2[spans[i].connectionModuleParameters.moduleRow];
                }
            }
            else
            if (flat)
            {
                cds1 = cds;
                cds2 = cds;
            }
            else
            {
                // Without preset directions, each connected span gets opposite directions in the
                // two alternatives, chosen by whether its symbol is on the left; spans without a
                // connection keep the value 0 here.
                cds1 = new CarriageDirectionForExpand[spans.Length];
                cds2 = new CarriageDirectionForExpand[spans.Length];
                for (int i = 0; i < spans.Length; i++)
                {
                    LinkedYarnSegmentSpan s = spans[i];
                    // If a span is both incoming and outgoing, or outgoing only, a left symbol
                    // makes cds1 go left; if it is incoming only, a left symbol makes cds1 go
                    // right. In this branch cds2 is always the opposite of cds1.
                    if ((s.linkedSpanFlags & LinkedSpanFlags.IncomingConnection) != 0 && (s.linkedSpanFlags & LinkedSpanFlags.OutgoingConnection) != 0)
                    {
                        if ((s.linkedSpanFlags & LinkedSpanFlags.ConnectionSymbolLeft) != 0)
                        {
                            cds1[i] = CarriageDirectionForExpand.toTheLeft;
                            cds2[i] = CarriageDirectionForExpand.toTheRight;
                        }
                        else
                        {
                            cds1[i] = CarriageDirectionForExpand.toTheRight;
                            cds2[i] = CarriageDirectionForExpand.toTheLeft;
                        }
                    }
                    else if ((s.linkedSpanFlags & LinkedSpanFlags.IncomingConnection) != 0)
                    {
                        if ((s.linkedSpanFlags & LinkedSpanFlags.ConnectionSymbolLeft) != 0)
                        {
                            cds1[i] = CarriageDirectionForExpand.toTheRight;
                            cds2[i] = CarriageDirectionForExpand.toTheLeft;
                        }
                        else
                        {
                            cds1[i] = CarriageDirectionForExpand.toTheLeft;
                            cds2[i] = CarriageDirectionForExpand.toTheRight;
                        }
                    }
                    else if ((s.linkedSpanFlags & LinkedSpanFlags.OutgoingConnection) != 0)
                    {
                        if ((s.linkedSpanFlags & LinkedSpanFlags.ConnectionSymbolLeft) != 0)
                        {
                            cds1[i] = CarriageDirectionForExpand.toTheLeft;
                            cds2[i] = CarriageDirectionForExpand.toTheRight;
                        }
                        else
                        {
                            cds1[i] = CarriageDirectionForExpand.toTheRight;
                            cds2[i] = CarriageDirectionForExpand.toTheLeft;
                        }
                    }
                }
            }
            // The outgoing color wins when a span has both.
            colorToUse = new int[spans.Length];
            for (int i = 0; i < spans.Length; i++)
            {
                LinkedYarnSegmentSpan s = spans[i];
                if (s.connectionModuleParameters.incomingConnectionColor > 0)
                    colorToUse[i] = s.connectionModuleParameters.incomingConnectionColor;
                if (s.connectionModuleParameters.outgoingConnectionColor > 0)
                    colorToUse[i] = s.connectionModuleParameters.outgoingConnectionColor;
            }
            // usedCols[c] is true while color c is open, meaning entered but not yet left;
            // usedColsCarDir[c] holds the last cds1 direction given to that color.
            bool[] usedCols = new bool[numColors];
            var usedColsCarDir = new CarriageDirectionForExpand[numColors];
            int lastColUsed = 0;
            bool allLeft = true;
            bool allRight = true;

            for (int i = 0; i < spans.Length; i++)
            {
                LinkedYarnSegmentSpan s = spans[i];
                if (s.originalSpan.Color == null)
                    continue;
                if (colorToUse[i] > 0)
                {
                    // A connected span toggles its color open, but an outgoing span always closes
                    // it.
                    usedCols[colorToUse[i]] = !usedCols[colorToUse[i]];
                    lastColUsed = colorToUse[i];
                    if ((s.linkedSpanFlags & LinkedSpanFlags.OutgoingConnection) != 0) // outgoing connection
                        usedCols[colorToUse[i]] = false;
                    if (usedCols[colorToUse[i]])
                        usedColsCarDir[colorToUse[i]] = cds1[i];
                }
                else
                {
                    // An unconnected span joins the next open color after the last one used,
                    // searching colors 1 to numColors-1 cyclically. With colors 1 and 2, last
                    // color 1 and only color 1 open, it checks 2 and then 1 and picks 1; if no
                    // color is open it gets -1.
                    int col = (lastColUsed + 1);
                    if (col >= numColors)
                        col = 1;
                    int count = 0;
                    while (!usedCols[col])
                    {
                        col++;
                        count++;
                        if (count >= numColors - 1)
                        {
                            col = -1;
                            break;
                        }
                        if (col >= numColors)
                            col = 1;
                    }
                    colorToUse[i] = col;
                    // For a span without a direction, cds2 takes the color's stored direction and
                    // cds1 takes Oposite of it. That cds1 value is stored, so the next such span
                    // of the color starts from it.
                    if (cds1[i] == 0 && colorToUse[i] > 0)
                    {
                        cds2[i] = usedColsCarDir[colorToUse[i]];
                        cds1[i] = cds2[i].Oposite();
                        usedColsCarDir[colorToUse[i]] = cds1[i];
                    }
                    lastColUsed = col;
                }
                // allLeft stays true while cds1 never contradicts a span's known direction, and
                // allRight while cds2 never does; a zero entry in either sequence is not counted
                // as a conflict.
                if (s.CombinedCarriageDirection != CarriageDirectionForExpand.unknown)
                {
                    if (s.CombinedCarriageDirection == CarriageDirectionForExpand.toTheLeft)
                    {
                        if (cds1[i] == CarriageDirectionForExpand.toTheRight)
                            allLeft = false;
                        if (cds2[i] == CarriageDirectionForExpand.toTheRight)
                            allRight = false;
                    }
                    else if (s.CombinedCarriageDirection == CarriageDirectionForExpand.toTheRight)
                    {
                        if (cds1[i] == CarriageDirectionForExpand.toTheLeft)
                            allLeft = false;
                        if (cds2[i] == CarriageDirectionForExpand.toTheLeft)
                            allRight = false;
                    }
                }
            }

            // Keeping only the consistent alternative makes both fields the same array, which the
            // later reference comparisons treat as a single alternative.
            if (allLeft && !allRight)
                cds2 = cds1;
            if (!allLeft && allRight)
                cds1 = cds2;

            return allLeft || allRight; // correct carriage directions
        }

        /// <summary>
        /// Detaches every collected span from its instance, drops both span collections and returns
        /// an error naming the module data and the released spans in row order; ErrorKind keeps its
        /// default for the caller to set.
        /// </summary>
        ConnectionModuleError RemoveAllSpansFromModule()
        {
            ConnectionModuleInstance masterLinkHideModInst = null;
            int count = 0;
            foreach (var span in spansPerRow)
            {
                // The module data is taken from the owner recorded on the last span before that
                // reference is cleared.
                masterLinkHideModInst = span.Value.connectionModuleParameters.conInstance;
                span.Value.connectionModuleParameters.conInstance = null;
                count++;
            }
            LinkedYarnSegmentSpan[] removedSpans = new LinkedYarnSegmentSpan[count];
            int index1 = 0;
            foreach (var item in spansPerRow)
            {
                removedSpans[index1] = item.Value;
                index1++;
            }
            spansPerRow = null;
            spans = null;



            ConnectionModuleError error = new ConnectionModuleError();
            error.conMod = masterLinkHideModInst.md;
            error.spans = removedSpans;
            return error;
        }
    }
}
