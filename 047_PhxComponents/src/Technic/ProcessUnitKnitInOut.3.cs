/*
 * Works out, for each pattern row, which yarn-carrier colour ranges need a knit-in/knit-out and
 * hands each one to ComputeKnitOutRow. It reads the per-row "YcColorRanges" metadata and combines
 * it with the colour-parameter, yarn-carrier and plating tables, the row's carriage direction and
 * its inside-shape spans. UpdateYcRanges refreshes that metadata for changed rows first.
 * GetRangesWithoutIntarsiaBinding fills rangesWithoutBinding per row id by dropping needles that
 * carry the intarsia binding elements. GetDataForKnitOutRows uses the fields shapeEdges and
 * currentShapeSpanIndex as shared state while it builds KnitRangeInfo records.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using BindingDirection = Phx.Components.Data.PatternData.Tables.BindingDirection;
using static Phx.Components.Technic.IProcessUnitTechnicBase;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitKnitInOut : ProcessUnitTechnicBase, IProcessUnitKnitInOut
    {
        /// <summary>
        /// Recomputes the colour ranges of each changed row one row at a time, then reads back the
        /// refreshed metadata. Ranges of rows that were inserted take the row's own carriage
        /// direction, which may be null.
        /// </summary>
        private void UpdateYcRanges()
        {
            foreach (IRowData row in this.changedRows)
            {
                this.sharedMethods.ComputeYcRangesOfRows(row.RowIndex, row.RowIndex, false);
                List<YcRangeInfo> ycRanges = (List<YcRangeInfo>)row.MetaData.GetCustomMetaData("YcColorRanges")?.Value;
                if (ycRanges != null && ycRanges.Count > 0)
                {
                    CarriageDirection? whole = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction;
                    // Only inserted rows are overwritten. Other changed rows keep whatever
                    // Direction ComputeYcRangesOfRows stored.
                    if (this.insertedRows.Contains(row))
                    {
                        foreach (YcRangeInfo e in ycRanges)
                        {
                            e.Direction = whole;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each row with colour-range metadata, finds the binding knitting elements at each
        /// range's left and right edge and records the parts of the range that are free of them. A
        /// row's entry in rangesWithoutBinding is replaced with a new list on every call, so the
        /// results do not pile up across calls. Rows without metadata keep any entry they already
        /// had.
        /// </summary>
        private void GetRangesWithoutIntarsiaBinding(IRowData[] rows)
        {
            foreach (IRowData row in rows)
            {
                List<YcRangeInfo> ycRanges = null;
                CustomMetaDataItem metadata = row.MetaData.GetCustomMetaData("YcColorRanges");
                if (metadata != null)
                {
                    ycRanges = (List<YcRangeInfo>)metadata.Value;
                }
                if (ycRanges != null)
                {
                    // Must exist before GetRangeWithoutIntarsiaBinding runs, because that method
                    // adds to this list by row id without creating it.
                    rangesWithoutBinding[row.RowId] = new List<PhxSpan<int>>();
                    CarriageDirection? currentRowDirection = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction;
                    foreach (YcRangeInfo range in ycRanges)
                    {
                        UnionKeKeyOrId bindingLeft = new UnionKeKeyOrId();
                        UnionKeKeyOrId bindingRight = new UnionKeKeyOrId();

                        // The colour parameter comes from the first used colour only. First()
                        // throws if a range has no used colours.
                        var designColor = range.UsedColors.First().SingleDesignColor;
                        var ccBind = tableColorParameter[(Key16)designColor];

                        // Bindings are only looked up for a known row direction with a colour
                        // parameter entry. Otherwise both sides stay empty and the whole range
                        // counts as free of binding.
                        if ((ccBind != null) && currentRowDirection != null)
                        {
                            CarriageDirection right = currentRowDirection ?? CarriageDirection.LeftToRight;

                            // The side where the carriage enters takes the binding marked
                            // CurrentModuleDirection, and the side where it leaves takes the one
                            // marked KnitOut. Any direction other than the two handled here, such
                            // as Indifferent, leaves both sides empty.
                            switch (right)
                            {
                                case CarriageDirection.LeftToRight:
                                    if (ccBind.IntarsiaBinding.GetLeftBindingDirection() == BindingDirection.CurrentModuleDirection)
                                        bindingLeft = ccBind.IntarsiaBinding.GetLeftBindingKnittingElement();
                                    if (ccBind.IntarsiaBinding.GetRightBindingDirection() == BindingDirection.KnitOut)
                                        bindingRight = ccBind.IntarsiaBinding.GetRightBindingKnittingElement();
                                    break;
                                // Mirror of the left-to-right case: the carriage enters on the
                                // right and leaves on the left.
                                case CarriageDirection.RightToLeft:
                                    if (ccBind.IntarsiaBinding.GetRightBindingDirection() == BindingDirection.CurrentModuleDirection)
                                        bindingRight = ccBind.IntarsiaBinding.GetRightBindingKnittingElement();
                                    if (ccBind.IntarsiaBinding.GetLeftBindingDirection() == BindingDirection.KnitOut)
                                        bindingLeft = ccBind.IntarsiaBinding.GetLeftBindingKnittingElement();
                                    break;
                            }
                        }

                        // An empty key has Key 0, which GetRangeWithoutIntarsiaBinding treats as
                        // "no binding on this side".
                        KeKey16 keKeyLeftBinding = KeKey16.Empty;
                        KeKey16 keKeyRightKnittingElement = KeKey16.Empty;
                        if (!bindingLeft.IsEmpty)
                        {
                            keKeyLeftBinding = bindingLeft.GetKeKey();
                            // A binding given by module id is turned into that module's key. If no
                            // module host has that id, the key from GetKeKey is kept.
                            if (bindingLeft.IsId)
                            {
                                IModuleRegionHost leftModule = this.patternProjectData.ModuleCollection.ModuleRegionHosts.FirstOrDefault(host => host.Module.Id == bindingLeft.Id);
                                if (leftModule != null)
                                {
                                    keKeyLeftBinding = leftModule.Module.Key;
                                }
                            }
                        }
                        if (!bindingRight.IsEmpty)
                        {
                            keKeyRightKnittingElement = bindingRight.GetKeKey();
                            if (bindingRight.IsId)
                            {
                                IModuleRegionHost rightModule = this.patternProjectData.ModuleCollection.ModuleRegionHosts.FirstOrDefault(host => host.Module.Id == bindingRight.Id);
                                if (rightModule != null)
                                {
                                    keKeyRightKnittingElement = rightModule.Module.Key;
                                }
                            }
                        }
                        this.GetRangeWithoutIntarsiaBinding(row, keKeyLeftBinding, keKeyRightKnittingElement, range);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the needles of the range and counts those whose knitting-element key matches
        /// neither binding key. Start is the first such needle and Count is how many there are, so
        /// a binding needle in the middle does not split the span. Example: range 10..14 with the
        /// left binding on needle 10 and the right binding on 14 gives Start 11, Count 3. A range
        /// where every needle is a binding adds nothing.
        /// </summary>
        private void GetRangeWithoutIntarsiaBinding(IRowData row, KeKey16 keKeyLeft, KeKey16 keKeyRight, YcRangeInfo info)
        {
            INeedleDataKeKey needleDataKeKey = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);
            bool isStartOfRangeComputed = false;
            PhxSpan<int> span = default(PhxSpan<int>);
            for (int i = info.Span.Start; i < info.Span.Start + info.Span.Count; i++)
            {
                // A zero key disables its side's test. With both keys zero, every needle in the
                // range is kept.
                if ((needleDataKeKey[i].Key != keKeyLeft.Key) || (keKeyLeft.Key == 0))
                {
                    if ((needleDataKeKey[i].Key != keKeyRight.Key) || (keKeyRight.Key == 0))
                    {
                        if (!isStartOfRangeComputed)
                        {
                            isStartOfRangeComputed = true;
                            span.Start = i;
                        }
                        span.Count++;
                    }
                }
            }
            if (isStartOfRangeComputed)
            {
                rangesWithoutBinding[row.RowId].Add(span);
            }
        }

        /// <summary>
        /// For every state row with colour ranges, keeps the ranges flagged for knit-out that have
        /// a direction. It first computes three row-wide flags over all of them, then builds a
        /// KnitRangeInfo per range and passes it, together with the flags, to ComputeKnitOutRow.
        /// Because the flags are settled before the second loop, one range can change how every
        /// other range in the same row is handled.
        /// </summary>
        private void GetDataForKnitOutRows()
        {
            foreach (IRowData row in State.Rows)
            {
                List<YcRangeInfo> ycRanges = (List<YcRangeInfo>)row.MetaData.GetCustomMetaData("YcColorRanges")?.Value;
                if (ycRanges != null && ycRanges.Count > 0)
                {
                    // Stored in the field shapeEdges and replaced for each row. The second loop
                    // searches it to set currentShapeSpanIndex.
                    shapeEdges = row.GetInsideShapeSpansWithPieceNumbers().ToArray();
                    List<YcRangeInfo> knitInOutYcRanges = ycRanges.Where(e => e.DoKnitOut && e.DirectionForKnitOut != null).ToList();
                    bool singleYcColors = false;
                    bool platingYcColors = false;
                    // yarnProtections starts true and can only be cleared. Once any range in the
                    // row disqualifies it, it stays false for the whole row.
                    bool yarnProtections = true;
                    foreach (var ycRange in knitInOutYcRanges)
                    {
                        var item = this.tableYc.FirstOrDefault(e => e.Key.Key == ycRange.SingleMainYcColor);
                        // singleYcColors becomes true if any knit-out range's main carrier is one
                        // of the autarkic carrier types.
                        if ((item != null) && item.YarnCarrierType is YcType.Autarkic or YcType.AutarkicFixed or YcType.AutarkicCounting or YcType.AutarkicCountingB)
                        {
                            singleYcColors = true;
                        }

                        ushort ccPatternColor = ycRange.UsedColors.First().DesignColor;
                        // Only plating colours that have an entry in the order's plating
                        // yarn-carrier table set platingYcColors and take part in the
                        // yarn-protection checks.
                        if (((Key16)ccPatternColor).GetTableColorType() == TableColorTypes.PlatingColor)
                        {
                            ITableRefPlatingYarnCarrier ccTableYc = this.Order.TablePlatingYarnCarrier;
                            var ccYc = ccTableYc.FirstOrDefault(x => x.PlatingColorKey.Key == ccPatternColor);
                            if (ccYc != null)
                            {
                                platingYcColors = true;
                                // Any weft-yarn flag on the plating carrier's colours clears
                                // yarnProtections.
                                if (ccTableYc[ccYc.Key].GetColorAndWeftYarnFlags().ToArray().Any(entry => entry.Item2 != WeftYarnFlags.Empty))
                                {
                                    yarnProtections = false;
                                }

                                if (yarnProtections)
                                {
                                    // Each non-zero carrier colour of the plating entry must
                                    // itself be the main colour of some knit-out range in this
                                    // row.
                                    foreach (var ycColor in ccYc.NonZeroYcColorKeys)
                                    {
                                        yarnProtections &= knitInOutYcRanges.Any(y => y.SingleMainYcColor == ycColor.Key);
                                    }
                                }

                                if (yarnProtections)
                                {
                                    // All knit-out ranges that share this plating design colour
                                    // must also share one knit-out direction.
                                    foreach (var otherRange in knitInOutYcRanges)
                                    {
                                        var designColor = otherRange.UsedColors.First().DesignColor;
                                        if (ccPatternColor == designColor)
                                        {
                                            yarnProtections &= ycRange.DirectionForKnitOut == otherRange.DirectionForKnitOut;
                                        }
                                    }
                                }
                            }
                        }

                        // A multi-system colour anywhere in the range's used colours clears
                        // yarnProtections, whatever happened above.
                        if (ycRange.UsedColors.Any(c => ((Key16)c.DesignColor).GetTableColorType() == TableColorTypes.MultiSystemColor))
                        {
                            yarnProtections = false;
                        }
                    }
                    foreach (var ycRange in knitInOutYcRanges)
                    {
                        bool found = false;
                        // Finds the first shape edge that contains the range's start needle. A
                        // range that starts outside every shape span is skipped.
                        for (int i = 0; i < this.shapeEdges.Length; i++)
                        {
                            if ((ycRange.Span.Start >= this.shapeEdges[i].Item1.Start) && (ycRange.Span.Start <= (this.shapeEdges[i].Item1.Start + this.shapeEdges[i].Item1.Count) - 1))
                            {
                                this.currentShapeSpanIndex = i;
                                found = true;
                                break;
                            }
                        }
                        if (found)
                        {
                            ushort singleDesignColor = ycRange.UsedColors.First().SingleDesignColor;
                            // Ranges whose colour has no knit-out knitting element are skipped.
                            if (!this.tableColorParameter[(Key16)singleDesignColor].KnitOut.GetKnittingElement().IsEmpty)
                            {
                                KnitRangeInfo info = new KnitRangeInfo
                                {
                                    refRow = row,
                                    ycSpan = this.GetRangeWithoutBinding(row, ycRange.Span),
                                    tableItemYc = tableYc.ToList().Find(e => e.Key.Key == ycRange.SingleMainYcColor),
                                    designColor = (Key16)ycRange.UsedColors.First().DesignColor,
                                    ycDefinitionColor = (Key16)ycRange.UsedColors.First().YcDefinitionColor,
                                };
                                // get range
                                var shapeSpanList = info.refRow.GetInsideShapeSpans().ToList();
                                // The shape span is looked up again from the span after bindings
                                // are removed, using the row's inside-shape spans without piece
                                // numbers.
                                var shapeSpan = shapeSpanList.Find(e => info.ycSpan.Start >= e.Start && info.ycSpan.Start <= (e.Start + e.Count) - 1);
                                if (ycRange.DirectionForKnitOut.HasValue)
                                {
                                    info.directionToMove = ycRange.DirectionForKnitOut.Value;

                                    // Left-to-right and Indifferent count as the same side both
                                    // for the row direction and for the knit-out direction.
                                    var visualMirroring = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction.GetValueOrDefault() is CarriageDirection.LeftToRight or CarriageDirection.Indifferent;
                                    var dirKnitOut = ycRange.DirectionForKnitOut is CarriageDirection.LeftToRight or CarriageDirection.Indifferent;

                                    // In the Kw state, on the row that ends the last field of this
                                    // carrier colour, the target becomes the outermost shape span
                                    // on the knit-out side: the last span for rightward moves, the
                                    // first for leftward ones. Last() and First() throw if the row
                                    // has no inside-shape spans.
                                    if (State.IsStateKw && row.VisualRowNumber == ycFields[ycRange.SingleMainYcColor].Last().rowEnd.VisualRowNumber)
                                    {
                                        shapeSpan = dirKnitOut ? shapeSpanList.Last() : shapeSpanList.First();
                                    }

                                    // When the knit-out goes the same way as the row, a range that
                                    // already touches the shape edge on that side needs no
                                    // knit-out and is skipped.
                                    if (visualMirroring == dirKnitOut)
                                    {
                                        if (visualMirroring)
                                        {
                                            // Example: shape span Start 20, Count 50 ends at 70,
                                            // so a rightward range 60..69 (Start 60, Count 10) is
                                            // skipped.
                                            if (ycRange.Span.Start + ycRange.Span.Count == shapeSpan.Start + shapeSpan.Count)
                                            {
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            if (ycRange.Span.Start == shapeSpan.Start)
                                            {
                                                continue;
                                            }
                                        }

                                        // Set only for ranges that go the same way as the row and
                                        // do not already reach the edge.
                                        info.isKnitInOutEqualKnitDirection = true;
                                    }
                                }
                                info.position = ycRange.KnitOutToPosition;
                                // A KnitOutToPosition of -1 means use the shape edge: the last
                                // needle for a left-to-right move, otherwise the first. Example:
                                // Start 20, Count 50 gives 69 rightward and 20 otherwise.
                                if (info.position == -1)
                                {
                                    info.position = (info.directionToMove == CarriageDirection.LeftToRight) ? ((shapeSpan.Start + shapeSpan.Count) - 1) : shapeSpan.Start;
                                }
                                // Without yarn protection, the plain design colour and
                                // carrier-definition colour set in the initialiser are replaced by
                                // their single variants.
                                if (!yarnProtections)
                                {
                                    info.designColor = (Key16)ycRange.UsedColors.First().SingleDesignColor;
                                    info.ycDefinitionColor = (Key16)ycRange.UsedColors.First().SingleYcDefinitionColor;
                                }

                                this.ComputeKnitOutRow(info, platingYcColors, singleYcColors, yarnProtections);
                            }
                        }
                    }
                }
            }
        }
    }
}
