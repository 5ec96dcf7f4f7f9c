/*
 * Works out, from the pattern's rows, where each yarn carrier is clamped, and reports carriers
 * that cannot be clamped. CollectingClamp runs one fixed sequence. It groups runs of rows whose
 * cycle keys overlap into ranges. It splits the knit rows after the last start row into three
 * sections. It then walks every row to record, for each used carrier, where its usage starts and
 * ends, which sections it knits in and its last row before section 2. Carriers never used, first
 * used after the start, or left without an end row are listed in messages and dropped. The rest
 * are grouped by home side and section, and each group gets one clamp row, which is passed to
 * LowerClamping or InsideClamping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
namespace Phx.Components.Technic
{
    public partial class ProcessUnitClamp : ProcessUnitTechnicBase, IProcessUnitClamp
    {
        /// <summary>
        /// Reads only instance state and configuration, and writes its results to fields. It
        /// returns at once when UseClamp is off, and stops after one message when no start row
        /// exists. When IsClampingAtCastOff or IsClampingDisableAfterKnitIn is set, it ends before
        /// the clamp groups are built, so CheckLastClampRow is never reached on those paths.
        /// </summary>
        private void CollectingClamp()
        {
            if (!this.SinglePattern.Configuration.UseClamp)
            {
                return;
            }
            // Both offsets are copied from configuration and only stored here; this method does
            // not read them again.
            this.clampOpenOffset = this.SinglePattern.Configuration.AutomaticClampOpenRowCount;
            this.clampOffsetAfterStart = this.SinglePattern.Configuration.RowsToCloseClampAfterStart;
            // Looks up the cycle table entry whose RSIndex is 17. When there is none, rs17cycle
            // keeps whatever value it already held.
            ITableItemRefCycle iTableItemRefCycle = this.State.SinglePattern.PatternProject.TableCycle.FirstOrDefault((ITableItemRefCycle a) => a.RSIndex == (ushort)17);
            if (iTableItemRefCycle != null)
            {
                this.rs17cycle = iTableItemRefCycle.Key;
            }
            // Holds the knit rows that come strictly after the last start row; the three sections
            // are cut from this list.
            List<IRowData> knitRows = new List<IRowData>();
            // cycles is replaced rather than appended to, so each call rebuilds the cycle ranges
            // from scratch.
            this.cycles = new List<ProcessUnitClamp.RowRange>();
            // First row of the cycle range being built, or null while no range is open.
            IRowData cycleStartRow = null;
            // Knit rows, the late-carrier check and the early clamp rows are all measured against
            // lastStartRow, so nothing further can be worked out without it.
            this.lastStartRow = this.GetLastStartRow();
            if (this.lastStartRow == null)
            {
                base.AddMessage(new CLP_StartModuleNotFoundMessage(null));
                return;
            }
            // Only carriers flagged IsUsed in the order's carrier table get a usage entry.
            IEnumerable<ITableItemRefYc> usedYcs = from a in this.State.SinglePattern.Order.TableYc
            where a.IsUsed
            select a;
            // Technic colors 208 and 211 are tested the same way for every carrier, here and again
            // in the summary loop.
            ITableItemRefTechnicColor technicColor208 = this.tableYc.TableTechnicColor[(Key16)208];
            ITableItemRefTechnicColor technicColor211 = this.tableYc.TableTechnicColor[(Key16)211];
            using (IEnumerator<ITableItemRefYc> enumerator = usedYcs.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    ITableItemRefYc iTableItemRefYc = enumerator.Current;
                    // A carrier counts as a Sintral carrier when either technic color is in use,
                    // comes from a Sintral function and is assigned to this carrier. Both tests
                    // run, so if both colors name the same carrier, 211 is kept.
                    bool isSintralCarrier = false;
                    Key16 designColor = Key16.Empty;
                    if (technicColor208.IsUsed && technicColor208.IsFromSintralFunction && technicColor208.AssignedYarnCarrierKey.Key == iTableItemRefYc.Key.Key)
                    {
                        isSintralCarrier = true;
                        designColor = (Key16)208;
                    }
                    if (technicColor211.IsUsed && technicColor211.IsFromSintralFunction && technicColor211.AssignedYarnCarrierKey.Key == iTableItemRefYc.Key.Key)
                    {
                        isSintralCarrier = true;
                        designColor = (Key16)211;
                    }
                    if (isSintralCarrier)
                    {
                        // A Sintral carrier starts out as already used from row 0 to row 1, with
                        // row 1 as its last section 1 row and the technic color as both design and
                        // definition color. Because startRowFirstUsage is already set, the row
                        // walk never replaces those colors.
                        this.ycUsages.Add(iTableItemRefYc.Key, new ProcessUnitClamp.YcUsage
                        {
                            isHomePositionLeft = (iTableItemRefYc.BasePosition == BasePosition.Left || iTableItemRefYc.BasePosition == BasePosition.L || iTableItemRefYc.BasePosition == BasePosition.LL || iTableItemRefYc.BasePosition == BasePosition.LLL || iTableItemRefYc.BasePosition == BasePosition.LLLL),
                            startRowFirstUsage = this.State.GetRowByIndex(0),
                            endRowFirstUsage = this.State.GetRowByIndex(1),
                            lastRowSection1 = this.State.GetRowByIndex(1),
                            startRowSecondUsage = null,
                            endRowSecondUsage = null,
                            usedInSection2 = false,
                            usedInSection3 = false,
                            firstRowSection2 = null,
                            definitionColorKey = designColor,
                            designColor = designColor
                        });
                    }
                    else
                    {
                        // Any of the five left base positions (Left, L, LL, LLL, LLLL) counts as a
                        // left home, and every other base position as right. An ordinary carrier
                        // starts with no rows recorded; the row walk fills them in.
                        this.ycUsages.Add(iTableItemRefYc.Key, new ProcessUnitClamp.YcUsage
                        {
                            isHomePositionLeft = (iTableItemRefYc.BasePosition == BasePosition.Left || iTableItemRefYc.BasePosition == BasePosition.L || iTableItemRefYc.BasePosition == BasePosition.LL || iTableItemRefYc.BasePosition == BasePosition.LLL || iTableItemRefYc.BasePosition == BasePosition.LLLL),
                            startRowFirstUsage = null,
                            endRowFirstUsage = null,
                            startRowSecondUsage = null,
                            endRowSecondUsage = null,
                            usedInSection2 = false,
                            usedInSection3 = false,
                            firstRowSection2 = null
                        });
                    }
                }
            }
            // Cycle keys of the previous row, or null when that row had no cycles.
            Key16[] previousCycleKeys = null;
            // Example: rows 3 to 5 carry cycle key A, rows 6 and 7 carry key B, and row 8 has
            // none. Row 6 shares no key with row 5, so range 3..5 is closed and a new range opens
            // at 6; row 8 then closes 6..7. A row with keys A and B followed by rows with only B
            // stays one range.
            for (int i = 0; i < this.State.NrOfRows; i++)
            {
                IRowData rowByIndex = this.State.GetRowByIndex(i);
                IControlDataCycles controlDataCycles = rowByIndex.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
                if (controlDataCycles.Count() > 0)
                {
                    // A range is split only when there is a previous row with cycles, the two rows
                    // share no key, and a range is open.
                    if (previousCycleKeys != null && !previousCycleKeys.Intersect(controlDataCycles.Keys).Any<Key16>() && cycleStartRow != null)
                    {
                        ProcessUnitClamp.RowRange item = new ProcessUnitClamp.RowRange
                        {
                            From = cycleStartRow,
                            To = this.State.GetRowByIndex(i - 1)
                        };
                        this.cycles.Add(item);
                        cycleStartRow = null;
                    }
                    // Opens a range at the first row with cycles, or at the row that caused the
                    // split just above.
                    if (cycleStartRow == null)
                    {
                        cycleStartRow = rowByIndex;
                    }
                    previousCycleKeys = controlDataCycles.Keys;
                }
                else
                {
                    // A row without cycles ends any open range at the row before it.
                    if (cycleStartRow != null)
                    {
                        ProcessUnitClamp.RowRange item = new ProcessUnitClamp.RowRange
                        {
                            From = cycleStartRow,
                            To = this.State.GetRowByIndex(i - 1)
                        };
                        this.cycles.Add(item);
                        cycleStartRow = null;
                    }
                    previousCycleKeys = null;
                }
                // Only rows strictly after the last start row count toward the sections. The
                // comparison uses RowIndex against the loop index i.
                if (i > this.lastStartRow.RowIndex && rowByIndex.IsKnitRow)
                {
                    knitRows.Add(rowByIndex);
                }
            }
            // Enumerable.Last throws InvalidOperationException when no knit row follows the last
            // start row, so from here on at least one such row is required.
            this.lastKnitRow = knitRows.Last<IRowData>();
            // A range still open after the last row is closed at the final row of the pattern.
            if (cycleStartRow != null)
            {
                ProcessUnitClamp.RowRange item = new ProcessUnitClamp.RowRange
                {
                    From = cycleStartRow,
                    To = this.State.GetRowByIndex(this.State.NrOfRows - 1)
                };
                this.cycles.Add(item);
            }
            int count = knitRows.Count;
            // With fewer than 20 knit rows section3 covers every knit row; section1 and section2
            // cover the same rows, so the section loop below puts every knit row in section 3.
            if (count < 20)
            {
                this.section3 = new ProcessUnitClamp.RowRange
                {
                    From = knitRows.First<IRowData>(),
                    To = knitRows.Last<IRowData>()
                };
                this.section1 = new ProcessUnitClamp.RowRange { From = this.section3.From, To = this.section3.To };
                this.section2 = new ProcessUnitClamp.RowRange { From = this.section3.From, To = this.section3.To };
            }
            else
            {
                // Integer division splits the knit rows into quarters. With 50 knit rows, quarter
                // is 12 and threeQuarters is 150 / 4 = 37, so section1 holds list entries 0 to 11,
                // section2 12 to 36 and section3 37 to 49. With at least 20 rows quarter is at
                // least 5, so quarter - 1 is a valid index, and the three ranges are contiguous.
                int quarter = count / 4;
                int threeQuarters = count * 3 / 4;
                this.section1 = new ProcessUnitClamp.RowRange
                {
                    From = knitRows[0],
                    To = knitRows[quarter - 1]
                };
                this.section2 = new ProcessUnitClamp.RowRange
                {
                    From = knitRows[quarter],
                    To = knitRows[threeQuarters - 1]
                };
                this.section3 = new ProcessUnitClamp.RowRange
                {
                    From = knitRows[threeQuarters],
                    To = knitRows.Last<IRowData>()
                };
            }
            // section keeps its value from row to row. It stays 0 for rows before section1, and
            // those rows take the section 1 path below.
            int section = 0;
            // Walks all rows, not just knit rows, so carriers used in the start area are recorded
            // too.
            for (int j = 0; j < this.State.NrOfRows; j++)
            {
                IRowData rowByIndex2 = this.State.GetRowByIndex(j);
                // Tests from section3 downward, so each row gets the highest section whose first
                // row it has reached. Rows after the last knit row stay in section 3.
                if (j >= this.section3.From.RowIndex)
                {
                    section = 3;
                }
                else
                {
                    if (j >= this.section2.From.RowIndex)
                    {
                        section = 2;
                    }
                    else
                    {
                        if (j >= this.section1.From.RowIndex)
                        {
                            section = 1;
                        }
                    }
                }
                IControlDataYcsRw controlDataYcsRw = rowByIndex2.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                // The row's carriage direction drives the end-row bookkeeping further down.
                IControlDataCarriageDirection controlDataCarriageDirection = rowByIndex2.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                foreach (IControlDataYcRw controlDataYcRw in controlDataYcsRw)
                {
                    // The usage is looked up by the carrier key of each carrier used in this row,
                    // and stored back under the same key at the end of the step.
                    ProcessUnitClamp.YcUsage ycUsage = this.ycUsages[controlDataYcRw.YcColorKey];
                    // Section flags only ever turn on. firstRowSection2 keeps the first section 2
                    // row the carrier appears in. lastRowSection1 moves forward with every section
                    // 0 or 1 row, so after the walk it is the carrier's last such row.
                    if (section == 2)
                    {
                        ycUsage.usedInSection2 = true;
                        if (ycUsage.firstRowSection2 == null)
                        {
                            ycUsage.firstRowSection2 = rowByIndex2;
                        }
                    }
                    else
                    {
                        if (section == 3)
                        {
                            ycUsage.usedInSection3 = true;
                        }
                        else
                        {
                            ycUsage.lastRowSection1 = rowByIndex2;
                        }
                    }
                    // The first row a carrier appears in fixes its start row and the colors it was
                    // first used with. That row is not checked for direction.
                    if (ycUsage.startRowFirstUsage == null)
                    {
                        ycUsage.startRowFirstUsage = rowByIndex2;
                        ycUsage.designColor = controlDataYcRw.UsedDesignColorKey;
                        ycUsage.definitionColorKey = controlDataYcRw.UsedYcDefinitionColorKey;
                    }
                    else
                    {
                        // A second usage is tracked only for a carrier that has not appeared in
                        // section 2, is now in section 3 and already has a first-usage end row.
                        // Its first such row opens the second usage, and later rows move its end.
                        // Once this branch applies, section 3 rows no longer change
                        // endRowFirstUsage, because none of the three conditions can change
                        // afterwards.
                        if (section == 3 && !ycUsage.usedInSection2 && ycUsage.endRowFirstUsage != null)
                        {
                            if (ycUsage.startRowSecondUsage == null)
                            {
                                ycUsage.startRowSecondUsage = rowByIndex2;
                            }
                            else
                            {
                                // For a left-home carrier a LeftToRight row becomes the end row
                                // and a RightToLeft row clears it; a right-home carrier works the
                                // other way round. An end row survives only if no row in the
                                // clearing direction follows it.
                                if (ycUsage.isHomePositionLeft)
                                {
                                    CarriageDirection? carriageDirectionInstruction = controlDataCarriageDirection.CarriageDirectionInstruction;
                                    CarriageDirection carriageDirection = CarriageDirection.RightToLeft;
                                    // GetValueOrDefault plus the null check is the expanded form
                                    // of a nullable equality test against RightToLeft.
                                    if (carriageDirectionInstruction.GetValueOrDefault() == carriageDirection && carriageDirectionInstruction != null)
                                    {
                                        ycUsage.endRowSecondUsage = null;
                                    }
                                    else
                                    {
                                        carriageDirectionInstruction = controlDataCarriageDirection.CarriageDirectionInstruction;
                                        if (carriageDirectionInstruction.GetValueOrDefault() == CarriageDirection.LeftToRight)
                                        {
                                            ycUsage.endRowSecondUsage = rowByIndex2;
                                        }
                                    }
                                }
                                else
                                {
                                    CarriageDirection? carriageDirectionInstruction = controlDataCarriageDirection.CarriageDirectionInstruction;
                                    CarriageDirection carriageDirection = CarriageDirection.RightToLeft;
                                    if (carriageDirectionInstruction.GetValueOrDefault() == carriageDirection && carriageDirectionInstruction != null)
                                    {
                                        ycUsage.endRowSecondUsage = rowByIndex2;
                                    }
                                    else
                                    {
                                        carriageDirectionInstruction = controlDataCarriageDirection.CarriageDirectionInstruction;
                                        if (carriageDirectionInstruction.GetValueOrDefault() == CarriageDirection.LeftToRight)
                                        {
                                            ycUsage.endRowSecondUsage = null;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The same direction rule sets endRowFirstUsage, for rows in every
                            // section, until a second usage has begun.
                            if (ycUsage.isHomePositionLeft)
                            {
                                CarriageDirection? carriageDirectionInstruction = controlDataCarriageDirection.CarriageDirectionInstruction;
                                CarriageDirection carriageDirection = CarriageDirection.RightToLeft;
                                if (carriageDirectionInstruction.GetValueOrDefault() == carriageDirection && carriageDirectionInstruction != null)
                                {
                                    ycUsage.endRowFirstUsage = null;
                                }
                                else
                                {
                                    carriageDirectionInstruction = controlDataCarriageDirection.CarriageDirectionInstruction;
                                    if (carriageDirectionInstruction.GetValueOrDefault() == CarriageDirection.LeftToRight)
                                    {
                                        ycUsage.endRowFirstUsage = rowByIndex2;
                                    }
                                }
                            }
                            else
                            {
                                CarriageDirection? carriageDirectionInstruction = controlDataCarriageDirection.CarriageDirectionInstruction;
                                CarriageDirection carriageDirection = CarriageDirection.RightToLeft;
                                if (carriageDirectionInstruction.GetValueOrDefault() == carriageDirection && carriageDirectionInstruction != null)
                                {
                                    ycUsage.endRowFirstUsage = rowByIndex2;
                                }
                                else
                                {
                                    carriageDirectionInstruction = controlDataCarriageDirection.CarriageDirectionInstruction;
                                    if (carriageDirectionInstruction.GetValueOrDefault() == CarriageDirection.LeftToRight)
                                    {
                                        ycUsage.endRowFirstUsage = null;
                                    }
                                }
                            }
                        }
                    }
                    // Stores the updated usage back under the carrier's key.
                    this.ycUsages[controlDataYcRw.YcColorKey] = ycUsage;
                }
            }
            // Three comma-separated lists of carrier labels collect the problems found below; each
            // non-empty list is reported with one message after the loop.
            StringBuilder unusedCarriers = new StringBuilder();
            bool hasUnusedCarriers = false;
            StringBuilder lateCarriers = new StringBuilder();
            bool hasLateCarriers = false;
            // Gets the position ids of the first late carrier only. Later late carriers add their
            // label but leave this value unchanged.
            Position<uint> positionIds = default(Position<uint>);
            StringBuilder notHomeCarriers = new StringBuilder();
            bool hasNotHomeCarriers = false;
            // Loops over a copy of the keys because entries are removed from ycUsages inside the
            // loop.
            foreach (Key16 ycKey in this.ycUsages.Keys.ToList<Key16>())
            {
                ProcessUnitClamp.YcUsage usage = this.ycUsages[ycKey];
                ITableItemRefYc tableItem = this.Order.TableYc[ycKey];
                // The label is the carrier's track followed by the name of its base position.
                string positionText = tableItem.Track + tableItem.BasePosition.ToString();
                bool isSintralCarrier = false;
                Key16 sintralColor = Key16.Empty;
                if (technicColor208.IsUsed && technicColor208.IsFromSintralFunction && technicColor208.AssignedYarnCarrierKey.Key == ycKey.Key)
                {
                    isSintralCarrier = true;
                    sintralColor = (Key16)208;
                }
                if (technicColor211.IsUsed && technicColor211.IsFromSintralFunction && technicColor211.AssignedYarnCarrierKey.Key == ycKey.Key)
                {
                    isSintralCarrier = true;
                    sintralColor = (Key16)211;
                }
                // A Sintral carrier is forced to start at row 0, and its end falls back to row 0
                // when the walk left it unset. Its colors fall back to the technic color only when
                // it has no start row. Both rows being set keeps it out of the unused and not-home
                // lists.
                if (isSintralCarrier)
                {
                    if (usage.startRowFirstUsage == null)
                    {
                        usage.definitionColorKey = sintralColor;
                        usage.designColor = sintralColor;
                    }
                    usage.startRowFirstUsage = this.State.GetRowByIndex(0);
                    if (usage.endRowFirstUsage == null)
                    {
                        usage.endRowFirstUsage = this.State.GetRowByIndex(0);
                    }
                    this.ycUsages[ycKey] = usage;
                }
                // Each carrier goes into at most one list: never used, first used after the last
                // start row, or first usage without an end row. Every listed carrier is removed,
                // so the grouping below only sees carriers that have both a start and an end row.
                if (usage.startRowFirstUsage == null)
                {
                    if (hasUnusedCarriers)
                    {
                        unusedCarriers.Append(", ");
                    }
                    unusedCarriers.Append(positionText);
                    this.ycUsages.Remove(ycKey);
                    hasUnusedCarriers = true;
                }
                else
                {
                    if (usage.startRowFirstUsage.RowIndex > this.lastStartRow.RowIndex)
                    {
                        if (hasLateCarriers)
                        {
                            lateCarriers.Append(", ");
                        }
                        else
                        {
                            // The ids are read at the middle needle, NrOfNeedles / 2, in the
                            // carrier's first row; with 200 needles that is index 100.
                            positionIds = this.State.GetPositionIdsAtIndex(this.State.NrOfNeedles / 2, usage.startRowFirstUsage.RowIndex);
                        }
                        lateCarriers.Append(positionText);
                        this.ycUsages.Remove(ycKey);
                        hasLateCarriers = true;
                    }
                    else
                    {
                        if (usage.endRowFirstUsage == null)
                        {
                            if (hasNotHomeCarriers)
                            {
                                notHomeCarriers.Append(", ");
                            }
                            notHomeCarriers.Append(positionText);
                            hasNotHomeCarriers = true;
                            this.ycUsages.Remove(ycKey);
                        }
                    }
                }
            }
            if (hasLateCarriers)
            {
                // Late and unused carriers are reported with the same message type; only the late
                // message carries a position.
                base.AddMessage(new CLP_YarnCarrierNotKnittedInBeforeStartMessage(lateCarriers.ToString(), positionIds));
            }
            if (hasUnusedCarriers)
            {
                base.AddMessage(new CLP_YarnCarrierNotKnittedInBeforeStartMessage(unusedCarriers.ToString(), null));
            }
            if (hasNotHomeCarriers)
            {
                base.AddMessage(new CLP_YcNotOnHomePositionMessage(notHomeCarriers.ToString(), null));
            }
            // With clamping at cast off, ClampAtCastOff runs first unless clamping is disabled
            // after knit-in. The method then ends after OpenAllClamps, or after the comb thread
            // steps, without building the clamp groups.
            if (this.SinglePattern.Configuration.IsClampingAtCastOff)
            {
                if (!this.SinglePattern.Configuration.IsClampingDisableAfterKnitIn)
                {
                    this.ClampAtCastOff();
                }
                this.OpenAllClamps();
                if (this.SinglePattern.Configuration.IsClampingDisableAfterKnitIn)
                {
                    // When clamping is disabled after knit-in, only the comb thread is handled.
                    // GetCombThreadRows runs before MoveCombThread.
                    this.GetCombThreadRows();
                    this.MoveCombThread();
                    return;
                }
            }
            else
            {
                this.OpenAllClamps();
                if (this.SinglePattern.Configuration.IsClampingDisableAfterKnitIn)
                {
                    // Same comb-thread-only exit as in the cast-off branch, reached here after
                    // OpenAllClamps.
                    this.GetCombThreadRows();
                    this.MoveCombThread();
                    return;
                }
                // In AutomaticClampAfterStartAndEnd mode the middle branches below are skipped,
                // and carriers used in section 2 go to the late groups. Early groups must then
                // also end before section2 rather than section3.
                bool clampAfterStartAndEnd = this.SinglePattern.Configuration.AutomaticClampAndCutMode == ClampAndCutMode.AutomaticClampAfterStartAndEnd;
                List<KeyValuePair<Key16, ProcessUnitClamp.YcUsage>> leftEarly;
                if (clampAfterStartAndEnd)
                {
                    // Every carrier left in ycUsages has an endRowFirstUsage, so these queries can
                    // read its RowIndex.
                    leftEarly = (from a in this.ycUsages
                    where a.Value.isHomePositionLeft && !a.Value.usedInSection2 && !a.Value.usedInSection3 && a.Value.endRowFirstUsage.RowIndex < this.section2.From.RowIndex
                    select a).ToList<KeyValuePair<Key16, ProcessUnitClamp.YcUsage>>();
                }
                else
                {
                    // Outside that mode, a carrier used in section 3 but not in section 2, whose
                    // first usage ended before section3, is in both leftEarly and leftLate.
                    leftEarly = (from a in this.ycUsages
                    where a.Value.isHomePositionLeft && !a.Value.usedInSection2 && a.Value.endRowFirstUsage.RowIndex < this.section3.From.RowIndex
                    select a).ToList<KeyValuePair<Key16, ProcessUnitClamp.YcUsage>>();
                }
                // Middle carriers knit in section 2 but not in section 3.
                List<KeyValuePair<Key16, ProcessUnitClamp.YcUsage>> leftMiddle = (from a in this.ycUsages
                where a.Value.isHomePositionLeft && a.Value.usedInSection2 && !a.Value.usedInSection3
                select a).ToList<KeyValuePair<Key16, ProcessUnitClamp.YcUsage>>();
                List<KeyValuePair<Key16, ProcessUnitClamp.YcUsage>> rightEarly;
                if (clampAfterStartAndEnd)
                {
                    rightEarly = (from a in this.ycUsages
                    where !a.Value.isHomePositionLeft && !a.Value.usedInSection2 && !a.Value.usedInSection3 && a.Value.endRowFirstUsage.RowIndex < this.section2.From.RowIndex
                    select a).ToList<KeyValuePair<Key16, ProcessUnitClamp.YcUsage>>();
                }
                else
                {
                    rightEarly = (from a in this.ycUsages
                    where !a.Value.isHomePositionLeft && !a.Value.usedInSection2 && a.Value.endRowFirstUsage.RowIndex < this.section3.From.RowIndex
                    select a).ToList<KeyValuePair<Key16, ProcessUnitClamp.YcUsage>>();
                }
                List<KeyValuePair<Key16, ProcessUnitClamp.YcUsage>> rightMiddle = (from a in this.ycUsages
                where !a.Value.isHomePositionLeft && a.Value.usedInSection2 && !a.Value.usedInSection3
                select a).ToList<KeyValuePair<Key16, ProcessUnitClamp.YcUsage>>();
                // rowData is the clamp row of the group being handled. It is reset before each
                // group and set to the latest of that group's chosen rows.
                IRowData rowData = null;
                // Left groups are handled before right ones, and early before middle and late.
                // lastLeftCutRow and lastRightCutRow are read only after the LowerClamping calls
                // before them, so any value those calls store there is what the later checks
                // compare against.
                if (leftMiddle.Any<KeyValuePair<Key16, ProcessUnitClamp.YcUsage>>() && !clampAfterStartAndEnd)
                {
                    if (leftEarly.Any<KeyValuePair<Key16, ProcessUnitClamp.YcUsage>>())
                    {
                        // When a middle group exists, each early carrier clamps at its last
                        // section 1 row rather than at its end row. maxEndRow on each entry is
                        // raised to that row when it is unset or lower.
                        foreach (KeyValuePair<Key16, ProcessUnitClamp.YcUsage> entry in leftEarly)
                        {
                            if (entry.Value.lastRowSection1 != null)
                            {
                                if (entry.Value.maxEndRow == null || entry.Value.maxEndRow.RowIndex < entry.Value.lastRowSection1.RowIndex)
                                {
                                    entry.Value.maxEndRow = entry.Value.lastRowSection1;
                                }
                                if (rowData == null || rowData.RowIndex < entry.Value.lastRowSection1.RowIndex)
                                {
                                    rowData = entry.Value.lastRowSection1;
                                }
                            }
                        }
                        // The clamp row is never earlier than the last start row. If no row was
                        // found, or the row found is at or before the last start row, lastStartRow
                        // is used.
                        if (rowData == null || (this.lastStartRow != null && rowData.RowIndex <= this.lastStartRow.RowIndex))
                        {
                            rowData = this.lastStartRow;
                        }
                        // The false marks an early-group call; the middle-group call below passes
                        // true.
                        this.LowerClamping(rowData, leftEarly, true, CollectionClampInstruction.CollectionDownliClampLeftlessMediumGoingRight, false);
                    }
                    rowData = null;
                    // maxEndRow is cleared first so a value left by an earlier group does not
                    // carry over.
                    foreach (KeyValuePair<Key16, ProcessUnitClamp.YcUsage> entry in leftMiddle)
                    {
                        entry.Value.maxEndRow = null;
                    }
                    // Both the first-usage and the second-usage end rows count. Example: one
                    // carrier ending at rows 30 and 80 and another at 55 gives maxEndRow values of
                    // 80 and 55, and 80 for the group.
                    foreach (KeyValuePair<Key16, ProcessUnitClamp.YcUsage> entry in leftMiddle)
                    {
                        if (entry.Value.endRowFirstUsage != null)
                        {
                            if (entry.Value.maxEndRow == null || entry.Value.maxEndRow.RowIndex < entry.Value.endRowFirstUsage.RowIndex)
                            {
                                entry.Value.maxEndRow = entry.Value.endRowFirstUsage;
                            }
                            if (rowData == null || rowData.RowIndex < entry.Value.endRowFirstUsage.RowIndex)
                            {
                                rowData = entry.Value.endRowFirstUsage;
                            }
                        }
                        if (entry.Value.endRowSecondUsage != null)
                        {
                            if (entry.Value.maxEndRow == null || entry.Value.maxEndRow.RowIndex < entry.Value.endRowSecondUsage.RowIndex)
                            {
                                entry.Value.maxEndRow = entry.Value.endRowSecondUsage;
                            }
                            if (rowData == null || rowData.RowIndex < entry.Value.endRowSecondUsage.RowIndex)
                            {
                                rowData = entry.Value.endRowSecondUsage;
                            }
                        }
                    }
                    // With lastLeftCutRow at 40, a computed row of 41 or earlier is replaced by
                    // the row GetNextRow returns after row 40, while 45 is kept. A group with no
                    // end row at all also falls back to that next row.
                    if (rowData == null || (this.lastLeftCutRow != null && rowData.RowIndex <= this.lastLeftCutRow.RowIndex + 1))
                    {
                        rowData = this.State.GetNextRow(this.lastLeftCutRow);
                    }
                    this.LowerClamping(rowData, leftMiddle, true, CollectionClampInstruction.CollectionDownliClampShortGoingRight, true);
                }
                else
                {
                    // Without a middle group, or in after-start-and-end mode, early carriers clamp
                    // at their latest first-usage end row, never before the last start row.
                    rowData = null;
                    if (leftEarly.Any<KeyValuePair<Key16, ProcessUnitClamp.YcUsage>>())
                    {
                        foreach (KeyValuePair<Key16, ProcessUnitClamp.YcUsage> entry in leftEarly)
                        {
                            entry.Value.maxEndRow = null;
                        }
                        foreach (KeyValuePair<Key16, ProcessUnitClamp.YcUsage> entry in leftEarly)
                        {
                            if (entry.Value.endRowFirstUsage != null)
                            {
                                if (entry.Value.maxEndRow == null || entry.Value.maxEndRow.RowIndex < entry.Value.endRowFirstUsage.RowIndex)
                                {
                                    entry.Value.maxEndRow = entry.Value.endRowFirstUsage;
                                }
                                if (rowData == null || rowData.RowIndex < entry.Value.endRowFirstUsage.RowIndex)
                                {
                                    rowData = entry.Value.endRowFirstUsage;
                                }
                            }
                        }
                        if (rowData == null || (this.lastStartRow != null && rowData.RowIndex <= this.lastStartRow.RowIndex))
                        {
                            rowData = this.lastStartRow;
                        }
                    }
                    // An empty early group leaves rowData null, and LowerClamping is skipped.
                    if (rowData != null)
                    {
                        this.LowerClamping(rowData, leftEarly, true, CollectionClampInstruction.CollectionDownliClampShortGoingRight, false);
                    }
                }
                // The right side mirrors the left: the same selection and fallbacks, with false
                // for the side and the instructions for the left-going direction.
                if (rightMiddle.Any<KeyValuePair<Key16, ProcessUnitClamp.YcUsage>>() && !clampAfterStartAndEnd)
                {
                    rowData = null;
                    if (rightEarly.Any<KeyValuePair<Key16, ProcessUnitClamp.YcUsage>>())
                    {
                        foreach (KeyValuePair<Key16, ProcessUnitClamp.YcUsage> entry in rightEarly)
                        {
                            entry.Value.maxEndRow = null;
                        }
                        foreach (KeyValuePair<Key16, ProcessUnitClamp.YcUsage> entry in rightEarly)
                        {
                            if (entry.Value.lastRowSection1 != null)
                            {
                                if (entry.Value.maxEndRow == null || entry.Value.maxEndRow.RowIndex < entry.Value.lastRowSection1.RowIndex)
                                {
                                    entry.Value.maxEndRow = entry.Value.lastRowSection1;
                                }
                                if (rowData == null || rowData.RowIndex < entry.Value.lastRowSection1.RowIndex)
                                {
                                    rowData = entry.Value.lastRowSection1;
                                }
                            }
                        }
                        if (rowData == null || (this.lastStartRow != null && rowData.RowIndex <= this.lastStartRow.RowIndex))
                        {
                            // As on the left, the early clamp row is never before the last start
                            // row.
                            rowData = this.lastStartRow;
                        }
                        this.LowerClamping(rowData, rightEarly, false, CollectionClampInstruction.CollectionDownliClampRightlessMediumGoingLeft, false);
                    }
                    rowData = null;
                    foreach (KeyValuePair<Key16, ProcessUnitClamp.YcUsage> entry in rightMiddle)
                    {
                        entry.Value.maxEndRow = null;
                    }
                    foreach (KeyValuePair<Key16, ProcessUnitClamp.YcUsage> entry in rightMiddle)
                    {
                        if (entry.Value.endRowFirstUsage != null)
                        {
                            if (entry.Value.maxEndRow == null || entry.Value.maxEndRow.RowIndex < entry.Value.endRowFirstUsage.RowIndex)
                            {
                                entry.Value.maxEndRow = entry.Value.endRowFirstUsage;
                            }
                            if (rowData == null || rowData.RowIndex < entry.Value.endRowFirstUsage.RowIndex)
                            {
                                rowData = entry.Value.endRowFirstUsage;
                            }
                        }
                        if (entry.Value.endRowSecondUsage != null)
                        {
                            if (entry.Value.maxEndRow == null || entry.Value.maxEndRow.RowIndex < entry.Value.endRowSecondUsage.RowIndex)
                            {
                                entry.Value.maxEndRow = entry.Value.endRowSecondUsage;
                            }
                            if (rowData == null || rowData.RowIndex < entry.Value.endRowSecondUsage.RowIndex)
                            {
                                rowData = entry.Value.endRowSecondUsage;
                            }
                        }
                    }
                    // Same cut-row guard as on the left: the middle row must lie more than one row
                    // past lastRightCutRow.
                    if (rowData == null || (this.lastRightCutRow != null && rowData.RowIndex <= this.lastRightCutRow.RowIndex + 1))
                    {
                        rowData = this.State.GetNextRow(this.lastRightCutRow);
                    }
                    this.LowerClamping(rowData, rightMiddle, false, CollectionClampInstruction.CollectionDownliClampRightlessGoingLeft, true);
                }
                else
                {
                    rowData = null;
                    if (rightEarly.Any<KeyValuePair<Key16, ProcessUnitClamp.YcUsage>>())
                    {
                        foreach (KeyValuePair<Key16, ProcessUnitClamp.YcUsage> entry in rightEarly)
                        {
                            entry.Value.maxEndRow = null;
                        }
                        foreach (KeyValuePair<Key16, ProcessUnitClamp.YcUsage> entry in rightEarly)
                        {
                            if (entry.Value.endRowFirstUsage != null)
                            {
                                if (entry.Value.maxEndRow == null || entry.Value.maxEndRow.RowIndex < entry.Value.endRowFirstUsage.RowIndex)
                                {
                                    entry.Value.maxEndRow = entry.Value.endRowFirstUsage;
                                }
                                if (rowData == null || rowData.RowIndex < entry.Value.endRowFirstUsage.RowIndex)
                                {
                                    rowData = entry.Value.endRowFirstUsage;
                                }
                            }
                        }
                        if (rowData == null || (this.lastStartRow != null && rowData.RowIndex <= this.lastStartRow.RowIndex))
                        {
                            rowData = this.lastStartRow;
                        }
                    }
                    // Skipped when rightEarly is empty, since rowData then stays null.
                    if (rowData != null)
                    {
                        this.LowerClamping(rowData, rightEarly, false, CollectionClampInstruction.CollectionDownliClampRightlessGoingLeft, false);
                    }
                }
                // The late groups hold every carrier used in section 2 or 3 in after-start-and-end
                // mode, and otherwise only those used in section 3.
                List<KeyValuePair<Key16, ProcessUnitClamp.YcUsage>> leftLate;
                if (clampAfterStartAndEnd)
                {
                    leftLate = (from a in this.ycUsages
                    where a.Value.isHomePositionLeft && (a.Value.usedInSection3 || a.Value.usedInSection2)
                    select a).ToList<KeyValuePair<Key16, ProcessUnitClamp.YcUsage>>();
                }
                else
                {
                    leftLate = (from a in this.ycUsages
                    where a.Value.isHomePositionLeft && a.Value.usedInSection3
                    select a).ToList<KeyValuePair<Key16, ProcessUnitClamp.YcUsage>>();
                }
                if (leftLate.Any<KeyValuePair<Key16, ProcessUnitClamp.YcUsage>>())
                {
                    foreach (KeyValuePair<Key16, ProcessUnitClamp.YcUsage> entry in leftLate)
                    {
                        // Cleared so that maxEndRow values left by the early or middle groups do
                        // not leak into the late group.
                        entry.Value.maxEndRow = null;
                    }
                    rowData = null;
                    foreach (KeyValuePair<Key16, ProcessUnitClamp.YcUsage> entry in leftLate)
                    {
                        if (entry.Value.endRowFirstUsage != null)
                        {
                            if (entry.Value.maxEndRow == null || entry.Value.maxEndRow.RowIndex < entry.Value.endRowFirstUsage.RowIndex)
                            {
                                entry.Value.maxEndRow = entry.Value.endRowFirstUsage;
                            }
                            if (rowData == null || rowData.RowIndex < entry.Value.endRowFirstUsage.RowIndex)
                            {
                                rowData = entry.Value.endRowFirstUsage;
                            }
                        }
                        if (entry.Value.endRowSecondUsage != null)
                        {
                            if (entry.Value.maxEndRow == null || entry.Value.maxEndRow.RowIndex < entry.Value.endRowSecondUsage.RowIndex)
                            {
                                entry.Value.maxEndRow = entry.Value.endRowSecondUsage;
                            }
                            if (rowData == null || rowData.RowIndex < entry.Value.endRowSecondUsage.RowIndex)
                            {
                                rowData = entry.Value.endRowSecondUsage;
                            }
                        }
                    }
                    // This guard has no + 1. With lastLeftCutRow at 40, a row of 40 or earlier is
                    // replaced by the next row, and 41 is kept.
                    if (rowData == null || (this.lastLeftCutRow != null && rowData.RowIndex <= this.lastLeftCutRow.RowIndex))
                    {
                        rowData = this.State.GetNextRow(this.lastLeftCutRow);
                    }
                    // Late groups go to InsideClamping instead of LowerClamping; true selects the
                    // left side.
                    this.InsideClamping(rowData, leftLate, true);
                }
                List<KeyValuePair<Key16, ProcessUnitClamp.YcUsage>> rightLate;
                if (clampAfterStartAndEnd)
                {
                    rightLate = (from a in this.ycUsages
                    where !a.Value.isHomePositionLeft && (a.Value.usedInSection3 || a.Value.usedInSection2)
                    select a).ToList<KeyValuePair<Key16, ProcessUnitClamp.YcUsage>>();
                }
                else
                {
                    rightLate = (from a in this.ycUsages
                    where !a.Value.isHomePositionLeft && a.Value.usedInSection3
                    select a).ToList<KeyValuePair<Key16, ProcessUnitClamp.YcUsage>>();
                }
                if (rightLate.Any<KeyValuePair<Key16, ProcessUnitClamp.YcUsage>>())
                {
                    foreach (KeyValuePair<Key16, ProcessUnitClamp.YcUsage> entry in rightLate)
                    {
                        entry.Value.maxEndRow = null;
                    }
                    rowData = null;
                    foreach (KeyValuePair<Key16, ProcessUnitClamp.YcUsage> entry in rightLate)
                    {
                        if (entry.Value.endRowFirstUsage != null)
                        {
                            if (entry.Value.maxEndRow == null || entry.Value.maxEndRow.RowIndex < entry.Value.endRowFirstUsage.RowIndex)
                            {
                                entry.Value.maxEndRow = entry.Value.endRowFirstUsage;
                            }
                            if (rowData == null || rowData.RowIndex < entry.Value.endRowFirstUsage.RowIndex)
                            {
                                rowData = entry.Value.endRowFirstUsage;
                            }
                        }
                        if (entry.Value.endRowSecondUsage != null)
                        {
                            if (entry.Value.maxEndRow == null || entry.Value.maxEndRow.RowIndex < entry.Value.endRowSecondUsage.RowIndex)
                            {
                                entry.Value.maxEndRow = entry.Value.endRowSecondUsage;
                            }
                            if (rowData == null || rowData.RowIndex < entry.Value.endRowSecondUsage.RowIndex)
                            {
                                rowData = entry.Value.endRowSecondUsage;
                            }
                        }
                    }
                    // Same guard without + 1 as on the left, this time against lastRightCutRow.
                    if (rowData == null || (this.lastRightCutRow != null && rowData.RowIndex <= this.lastRightCutRow.RowIndex))
                    {
                        rowData = this.State.GetNextRow(this.lastRightCutRow);
                    }
                    this.InsideClamping(rowData, rightLate, false);
                }
                // Runs once, after all groups, and only on the path that builds the clamp groups.
                this.CheckLastClampRow(false);
            }
        }
    }
}
