/*
 * Lays out the column spans of a shape range for each mark kind, works out the yarn-carrier
 * extension widths those layouts use, gathers runs of compensation rows, moves the sintral-print
 * entries of castoff rows onto later rows, and maps a color key to its yarn-carrier table entry.
 * ComputeShapeSpans resets the class fields hasOneYcOnTrackLeft and hasOneYcOnTrackRight to true
 * on every call, and its branches, or GetYcWidthAutarc called from them, may then clear them. The
 * layouts also read hasLeftExtension, hasRightExtension and ycList. The other methods append to
 * class-level lists (rowSpansOfCompensationRows, queryListWrongColorInKe) or change rows of State
 * in place.
 */
using System.Windows;
using Phx.Components.Data;
using System.Collections.Generic;
using System;
using System.Linq;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Pattern;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitKnitInBeforeStart : ProcessUnitTechnicBase, IProcessUnitKnitInBeforeStart
    {
        /// <summary>
        /// Builds the span layout for one shape range from its search-and-repeat entries: the first
        /// and last entries give the edge pieces, extension slots follow inward, and a middle slot
        /// takes whatever is left of shapeInfo.span. Slots a branch does not write keep their
        /// default value and are still added into the middle-slot arithmetic. Branches that use
        /// ElementAt(2) or ElementAt(6) need the list to hold that many entries.
        /// </summary>
        private PhxSpan<int>[] ComputeShapeSpans(List<SearchAndRepeatRowInfo> srListForShapeRange, ShapeRangeInfo shapeInfo)
        {
            // Ten slots cover the widest layout, Mark1Piece1616, which uses slots 0 to 8.
            PhxSpan<int>[] returnArray = new PhxSpan<int>[10];

            KeMarkKind markKind = GetKeMarkKind();
            int ycWidth = GetYcWidth();
            // The flags must be reset before the mark-kind branches, because those branches only
            // ever set them to false.
            hasOneYcOnTrackLeft = true;
            hasOneYcOnTrackRight = true;

            // Slot 0 holds the leading entry, 1 the left extension, 2 the middle, 3 the right
            // extension and 4 the trailing entry. Example: span start 0, count 100, first and last
            // lengths 10, ycWidth 6, both extensions present: slot 0 is [0,10], slot 1 [10,6],
            // slot 4 [90,10], slot 3 [84,6] and slot 2 [16,68].
            if (markKind == KeMarkKind.Mark1Piece88)
            {
                var sitelineY = shapeInfo.span.Start;
                returnArray[0].Start = sitelineY;
                returnArray[0].Count = srListForShapeRange.First().length;
                if (hasLeftExtension)
                {
                    sitelineY += returnArray[0].Count;
                    returnArray[1].Start = sitelineY;
                    returnArray[1].Count = ycWidth;
                }
                returnArray[4].Start = shapeInfo.span.Start + shapeInfo.span.Count - srListForShapeRange.Last().length;
                returnArray[4].Count = srListForShapeRange.Last().length;
                if (hasRightExtension)
                {
                    returnArray[3].Start = returnArray[4].Start - ycWidth;
                    returnArray[3].Count = ycWidth;
                }
                // The middle slot starts after slots 0 and 1 and runs up to slot 3, or to slot 4
                // when slot 3 was not written.
                returnArray[2].Start = returnArray[0].Start + returnArray[0].Count + returnArray[1].Count;
                returnArray[2].Count = shapeInfo.span.Start + shapeInfo.span.Count - returnArray[4].Count - returnArray[3].Count - returnArray[2].Start;
            }
            else if (markKind == KeMarkKind.Mark1Piece1616)
            {
                // Both sides default to the single-machine width; on Autarc machines the widths
                // are computed per side, and that call may also clear the track flags.
                var extensionWidthLeft = ycWidth;
                var extensionWidthRight = ycWidth;
                if (machineData.Attrib.SupportedYc.IsYcTypeAutarc)
                {
                    GetYcWidthAutarc(out extensionWidthLeft, out extensionWidthRight);
                }
                else
                {
                    // The loop body only clears the flag, so it acts as an Any test: a left
                    // carrier with a non-zero second carrier on its track means two carriers share
                    // that track.
                    foreach (var ycInfo in ycList.Where(entry => entry.secondYcOnTrack.Key != 0 && entry.left))
                    {
                        hasOneYcOnTrackLeft = false;
                    }

                    foreach (var ycInfo in ycList.Where(entry => entry.secondYcOnTrack.Key != 0 && !entry.left))
                    {
                        hasOneYcOnTrackRight = false;
                    }
                }

                var sitelineY = shapeInfo.span.Start;
                returnArray[0].Start = sitelineY;
                returnArray[0].Count = srListForShapeRange.First().length;
                sitelineY += returnArray[0].Count;
                // With two carriers on a track, the left extension splits into slot 1 (width minus
                // the third entry's length) and slot 2 (the third entry's length), and the two
                // together span extensionWidthLeft.
                if (!hasOneYcOnTrackLeft)
                {
                    returnArray[1].Start = sitelineY;
                    returnArray[1].Count = extensionWidthLeft - srListForShapeRange.ElementAt(2).length;
                    sitelineY += returnArray[1].Count;

                    returnArray[2].Start = sitelineY;
                    returnArray[2].Count = srListForShapeRange.ElementAt(2).length;
                }
                if (hasLeftExtension)
                {
                    // Adding slot 2's count moves the cursor past slot 2 when it was written;
                    // otherwise the count is the default and the cursor stays after slot 0.
                    sitelineY += returnArray[2].Count;
                    returnArray[3].Start = sitelineY;
                    returnArray[3].Count = extensionWidthLeft;
                }

                // The right side is laid out backward from the anchor, which is where the trailing
                // entry in slot 8 begins.
                var sitelineYFromBack = shapeInfo.span.Start + shapeInfo.span.Count - srListForShapeRange.Last().length;
                returnArray[8].Start = sitelineYFromBack;
                returnArray[8].Count = srListForShapeRange.Last().length;

                if (!hasOneYcOnTrackRight)
                {
                    // Example: anchor 190, width 36, seventh entry length 4: slot 7 becomes
                    // [158,32], ending at 190, and slot 6 becomes [154,4], ending at 158.
                    sitelineYFromBack -= extensionWidthRight;
                    sitelineYFromBack += srListForShapeRange.ElementAt(6).length;
                    returnArray[7].Start = sitelineYFromBack;
                    returnArray[7].Count = extensionWidthRight - srListForShapeRange.ElementAt(6).length;
                    sitelineYFromBack -= srListForShapeRange.ElementAt(6).length;
                    returnArray[6].Start = sitelineYFromBack;
                    returnArray[6].Count = srListForShapeRange.ElementAt(6).length;
                }
                if (hasRightExtension)
                {
                    // Slot 5 ends where slot 6 begins, or at the anchor when slots 6 and 7 were
                    // not written.
                    sitelineYFromBack -= extensionWidthRight;
                    returnArray[5].Start = sitelineYFromBack;
                    returnArray[5].Count = extensionWidthRight;
                }

                // The middle slot 4 fills the gap between the left slots 0 to 3 and the right
                // slots 5 to 8.
                returnArray[4].Start = returnArray[0].Start + returnArray[0].Count + returnArray[1].Count + returnArray[2].Count + returnArray[3].Count;
                returnArray[4].Count = shapeInfo.span.Start + shapeInfo.span.Count - returnArray[8].Count - returnArray[7].Count - returnArray[6].Count - returnArray[5].Count - returnArray[4].Start;
            }
            else if (markKind == KeMarkKind.Mark1Piece016)
            {
                // Only the right side is shaped in this mark kind, so only the right track flag is
                // checked.
                if (ycList.Any(entry => entry.secondYcOnTrack.Key != 0 && !entry.left))
                {
                    hasOneYcOnTrackRight = false;
                }
                var sitelineY = shapeInfo.span.Start + shapeInfo.span.Count - srListForShapeRange.Last().length;
                returnArray[3].Start = sitelineY;
                returnArray[3].Count = srListForShapeRange.Last().length;
                if (!hasOneYcOnTrackRight)
                {
                    // Slots 1 and 2 both start one ycWidth before the anchor. Example: span
                    // [0,100], last length 10, ycWidth 6: slot 3 is [90,10], slots 2 and 1 start
                    // at 84, and slot 0 is [0,84].
                    sitelineY -= ycWidth;
                    returnArray[2].Start = sitelineY;
                    returnArray[2].Count = ycWidth;
                    returnArray[1].Start = sitelineY;
                    returnArray[1].Count = srListForShapeRange.ElementAt(2).length;
                    returnArray[0].Start = shapeInfo.span.Start;
                    returnArray[0].Count = shapeInfo.span.Count - ycWidth - srListForShapeRange.Last().length;
                }
                else
                {
                    returnArray[0].Start = shapeInfo.span.Start;
                    returnArray[0].Count = shapeInfo.span.Count - returnArray[3].Count;
                }
            }
            else if (markKind == KeMarkKind.Mark1Piece08)
            {
                // There are only two slots: the trailing entry in slot 1, and everything before it
                // in slot 0.
                returnArray[1].Start = shapeInfo.span.Start + shapeInfo.span.Count - srListForShapeRange.Last().length;
                returnArray[1].Count = srListForShapeRange.Last().length;
                returnArray[0].Start = shapeInfo.span.Start;
                returnArray[0].Count = shapeInfo.span.Count - srListForShapeRange.Last().length;
            }
            else if (markKind == KeMarkKind.Mark2Pieces88)
            {
                // A shapeRangeIndex of 1 on the first entry selects the piece whose edge entry
                // lies at the front; any other value splits the trailing entry off at the back.
                if (srListForShapeRange.First().shapeRangeIndex == 1)
                {
                    returnArray[0].Start = shapeInfo.span.Start;
                    returnArray[0].Count = srListForShapeRange.First().length;
                    returnArray[1].Start = shapeInfo.span.Start + srListForShapeRange.First().length;
                    returnArray[1].Count = shapeInfo.span.Count - srListForShapeRange.First().length;
                }
                else
                {
                    returnArray[1].Start = shapeInfo.span.Start + shapeInfo.span.Count - srListForShapeRange.Last().length;
                    returnArray[1].Count = srListForShapeRange.Last().length;
                    returnArray[0].Start = shapeInfo.span.Start;
                    returnArray[0].Count = shapeInfo.span.Count - srListForShapeRange.Last().length;
                }
            }
            else if (markKind == KeMarkKind.Mark2Pieces1616)
            {
                // Widths and track flags are found the same way as in Mark1Piece1616.
                var extensionWidthLeft = ycWidth;
                var extensionWidthRight = ycWidth;
                if (machineData.Attrib.SupportedYc.IsYcTypeAutarc)
                {
                    GetYcWidthAutarc(out extensionWidthLeft, out extensionWidthRight);
                }
                else
                {
                    if (ycList.Any(entry => entry.secondYcOnTrack.Key != 0 && entry.left))
                    {
                        hasOneYcOnTrackLeft = false;
                    }

                    if (ycList.Any(entry => entry.secondYcOnTrack.Key != 0 && !entry.left))
                    {
                        hasOneYcOnTrackRight = false;
                    }
                }
                // The front piece is laid out forward from the span start: slot 0 is the leading
                // entry, slots 1 and 2 are the split extension, slot 3 is the plain extension, and
                // slot 4 takes the rest. Example: span [0,100], first length 10, width 8, both
                // flags false: slot 3 is [10,8] and slot 4 is [18,82].
                if (srListForShapeRange.First().shapeRangeIndex == 1)
                {
                    var sitelineY = shapeInfo.span.Start;
                    returnArray[0].Start = sitelineY;
                    returnArray[0].Count = srListForShapeRange.First().length;
                    sitelineY += returnArray[0].Count;
                    if (!hasOneYcOnTrackLeft)
                    {
                        returnArray[1].Start = sitelineY;
                        returnArray[1].Count = extensionWidthLeft - srListForShapeRange.ElementAt(2).length;
                        sitelineY += returnArray[1].Count;

                        returnArray[2].Start = sitelineY;
                        returnArray[2].Count = srListForShapeRange.ElementAt(2).length;
                        sitelineY += returnArray[2].Count;

                    }
                    if (hasLeftExtension)
                    {
                        returnArray[3].Start = sitelineY;
                        returnArray[3].Count = extensionWidthLeft;
                        sitelineY += returnArray[3].Count;
                    }

                    // Unlike Mark1Piece1616, the cursor was advanced inside each block, so slot 4
                    // can start directly at the cursor.
                    returnArray[4].Start = sitelineY;
                    returnArray[4].Count = shapeInfo.span.Start + shapeInfo.span.Count - returnArray[4].Start;
                }
                else
                {
                    // The other piece mirrors the front layout from the back: slot 4 is the
                    // trailing entry, slots 3 and 2 are the split extension, slot 1 is the plain
                    // extension, and slot 0 is the remainder at the front.
                    var sitelineY = shapeInfo.span.Start + shapeInfo.span.Count - srListForShapeRange.Last().length;
                    returnArray[4].Start = sitelineY;
                    returnArray[4].Count = srListForShapeRange.Last().length;

                    if (!hasOneYcOnTrackRight)
                    {
                        // Slots 3 and 2 together span extensionWidthRight and end where slot 4
                        // begins. Example: third entry 4, width 36 moves back 32 from the anchor.
                        sitelineY -= extensionWidthRight - srListForShapeRange.ElementAt(2).length;
                        returnArray[3].Start = sitelineY;
                        returnArray[3].Count = extensionWidthRight - srListForShapeRange.ElementAt(2).length;
                        sitelineY -= srListForShapeRange.ElementAt(2).length;
                        returnArray[2].Start = sitelineY;
                        returnArray[2].Count = srListForShapeRange.ElementAt(2).length;
                    }
                    if (hasRightExtension)
                    {
                        // Slot 1 ends where slot 2 begins, or at the anchor when the split
                        // extension was not written.
                        sitelineY -= extensionWidthRight;
                        returnArray[1].Start = sitelineY;
                        returnArray[1].Count = extensionWidthRight;
                    }

                    returnArray[0].Start = shapeInfo.span.Start;
                    returnArray[0].Count = shapeInfo.span.Count - returnArray[4].Count - returnArray[3].Count - returnArray[2].Count - returnArray[1].Count;
                }
            }

            return returnArray;
        }

        /// <summary>
        /// calculates the extension width of the extension pieces for single machines, depending on the max needle width and number of ycs
        /// </summary>
        private int GetYcWidth()
        {
            var attrib = machineData.Attrib;
            // The value is computed in double and then truncated by the cast. Example: NeedleCount
            // 1000 on bed width 500 gives 70/16*1000/500 = 8.75, which becomes 8.
            int ycWidth = (int)((double)70 / 16 * attrib.Gauges.NeedleCount / attrib.NeedleBed.Width);
            // An odd result is raised to the next even number, so 9 becomes 10.
            if (ycWidth % 2 == 1)
            {
                ycWidth += 1;
            }

            return ycWidth;
        }

        /// <summary>
        /// calculates the extension width of the extension pieces for mergeables, depending on the nubmer of ycs
        /// </summary>
        private void GetYcWidthAutarc(out int widthYcLeft, out int widthYcRight)
        {
            // mergeable
            double ycs = Math.Ceiling(machineData.Attrib.Gauges.NeedleCount / machineData.Attrib.NeedleBed.Width) / (double)(16);
            // The per-side counts are held as doubles so that halving them below keeps any
            // fraction until the final cast.
            double ycLeftCounts = ycList.FindAll(entry => entry.left).Count;
            double ycRightCounts = ycList.FindAll(entry => !entry.left).Count;
            // More than eight carriers on a side means carriers share tracks on that side, which
            // changes how the span layouts split the extension.
            if (ycLeftCounts > 8)
            {
                hasOneYcOnTrackLeft = false;
            }
            if (ycRightCounts > 8)
            {
                hasOneYcOnTrackRight = false;
            }
            // ycWidth
            if (ycLeftCounts > 8)
            {
                // With shared tracks only half the carriers add width. Example: ycs 0.25 and ten
                // left carriers give 0.25*6*5 + 0.25*6 = 9, which the even step turns into 10.
                widthYcLeft = (int)(ycs * 6 * (ycLeftCounts / 2) + (6 * (ycs)));
            }
            else
            {
                // Example: ycs 0.25 and four left carriers give 0.25*6*4 + 1.5 = 7.5, which the
                // cast makes 7 and the even step makes 8.
                widthYcLeft = (int)(ycs * 6 * ycLeftCounts + (6 * (ycs)));
            }
            if (ycRightCounts > 8)
            {
                widthYcRight = (int)(ycs * 6 * (ycRightCounts / 2) + (6 * (ycs)));
            }
            else
            {
                widthYcRight = (int)(ycs * 6 * ycRightCounts + (6 * (ycs)));
            }
            // ycWidth must be even
            if (widthYcLeft % 2 == 1)
            {
                widthYcLeft = widthYcLeft + 1;
            }
            if (widthYcRight % 2 == 1)
            {
                widthYcRight = widthYcRight + 1;
            }
        }

        /// <summary>
        /// Scans the rows in order and merges consecutive row indices that carry a row-switchable
        /// cycle with RSIndex 18 into spans, which are appended to rowSpansOfCompensationRows.
        /// Example: matching rows 5, 6, 7 and 10 yield [5,3] and [10,1].
        /// </summary>
        private void GetCompensationRowsForReducedCombHook()
        {
            //find all Rows with Cycle18 --> Compensation rows
            var attribCycles = PatternProject.TableCycle;
            // Empty marks that no run is open yet.
            var currentSchonLatte = PhxSpan<int>.Empty;
            foreach (var rowData in ke.StateData.Rows)
            {
                foreach (var cycieKey in (rowData.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles)).Keys)
                {
                    // Cycle keys that are missing from the project cycle table are skipped.
                    if (attribCycles.ContainsKey(cycieKey))
                    {
                        var cycle = attribCycles[cycieKey];
                        if (cycle.CycleBehavior == CycleBehaviorType.RowSwitchableCycle && cycle.RSIndex == 18)
                        {
                            if(currentSchonLatte == PhxSpan<int>.Empty)
                            {
                                currentSchonLatte = new PhxSpan<int>(rowData.RowIndex, 1);
                            }
                            else if(currentSchonLatte.Start + currentSchonLatte.Count == rowData.RowIndex)
                            {
                                currentSchonLatte.Count++;
                            }
                            else
                            {
                                // A gap in row indices closes the open run and starts a new one at
                                // this row.
                                rowSpansOfCompensationRows.Add(currentSchonLatte);
                                currentSchonLatte = new PhxSpan<int>(rowData.RowIndex, 1);
                            }
                        }
                    }
                }
            }
            // The last open run is only stored here, after the scan ends.
            if (currentSchonLatte != PhxSpan<int>.Empty)
            {
                rowSpansOfCompensationRows.Add(currentSchonLatte);
            }
        }

        /// <summary>
        /// Moves the sintral-print entries of the castoff rows recorded in metadata onto the rows
        /// that follow them, starting at the first knit row after the last castoff row, and clears
        /// those entries from the castoff rows.
        /// </summary>
        private void CorrectSintralPrintOfCastoffRows()
        {
            // A missing metadata entry yields null through the null-conditional access, and both
            // null and an empty list end the method.
            var printOfCastOffRows = (List < IRowData > )State.MetaData.GetCustomMetaData("ReducedCombThreadCastoffRows")?.Value;
            if(printOfCastOffRows == null || !printOfCastOffRows.Any())
            {
                return;
            }

            // The method steps forward from the last castoff row until it reaches a knit row, or
            // null when no knit row follows.
            var nextValidRow = State.GetRowByIndex(printOfCastOffRows.Last().RowIndex);
            while((nextValidRow = State.GetNextRow(nextValidRow)) != null)
            {
                if(nextValidRow.IsKnitRow)
                {
                    break;
                }
            }

            // Castoff rows are handled in list order, so the first one's entries go to the knit
            // row that was found.
            foreach(var row in printOfCastOffRows)
            {
                var keys = row.GetOrDefault<IControlDataSintralPrint>(ControlDataKind.SintralPrint).Keys;
                if(nextValidRow != null)
                {
                    // The target's entries are taken in writable form, extended with the castoff
                    // keys, and then set back on the row.
                    var mycoold = nextValidRow.GetOrDefault<IControlDataSintralPrint>(ControlDataKind.SintralPrint).GetWriteable();
                    foreach(var key in keys)
                    {
                        mycoold.Add(key);
                    }
                    nextValidRow.Set(ControlDataKind.SintralPrint, mycoold);
                }
                // The castoff row loses its entries even when there was no target row to receive
                // them.
                row.Remove(ControlDataKind.SintralPrint);
                // The target advances one row for each castoff row, so the n-th castoff row's
                // entries land n-1 rows after the first knit row, whether or not those rows are
                // knit rows.
                nextValidRow = State.GetNextRow(nextValidRow);
            }
        }

        /// <summary>
        /// ColorIndex can point to (MC-)Color, MagColor
        /// </summary>
        private bool GetYcColorIndex(Key16 colorIndex, out ITableItemRefYc ycInTable)
        {
            // ycInTable stays null for unhandled types. It can also stay null after a lookup that
            // matches nothing, and the method still returns true in that case, so callers must
            // check both results.
            ycInTable = null;
            TableColorTypes type = colorIndex.GetTableColorType();
            if(type == TableColorTypes.TechnicColor)
            {
                // A technic color is resolved through its assigned yarn-carrier key in the technic
                // color table.
                ycInTable = tableYc.FirstOrDefault(ycTmpInTable => ycTmpInTable.Key.Key == tableYc.TableTechnicColor[colorIndex].AssignedYarnCarrierKey.Key);
            }
            else if (type == TableColorTypes.YarnCarrierColor)
            {
                // For a yarn-carrier color, the color key is itself the carrier key.
                ycInTable = tableYc.FirstOrDefault(ycTmpInTable => ycTmpInTable.Key.Key == colorIndex.Key);
            }
            else if (type == TableColorTypes.YarnColor || type == TableColorTypes.MagazinColor)
            {
                // Yarn and magazine colors are matched against the yarn color assigned to each
                // carrier.
                ycInTable = tableYc.FirstOrDefault(ycTmpInTable => ycTmpInTable.AssignedYarnColor.Key == colorIndex.Key);
            }
            else
            {
                // Any other color type is recorded in queryListWrongColorInKe, and the method
                // reports failure.
                queryListWrongColorInKe.Add(colorIndex);
                return false;
            }
            return true;
        }
    } // end class ProcessUnitKnitInBeforeStart
} // end namespace Phx.Components.Technic;
