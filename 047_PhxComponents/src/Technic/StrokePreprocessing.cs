/*
 * Prepares the rows of an ITechnicStateData so that strokes and needle action columns can be built
 * from them. ExecuteStrokePreProcessing runs the passes in a fixed order. They are: the injected
 * racking-type and precondition checks, optional autarkic carrier conversion, removal of paired
 * module-only rows and of empty rows, row data checks, the first-row direction, the end-of-pattern
 * sintral print, cycle optimization and direction checks, needle action combination checks, clamp
 * row ordering, and machine-dependent passes for collection clamps, stitch lengths, additional
 * needle beds, asynchronous tandem and needle bed distance. Every pass edits the same row
 * collection, and several insert or remove rows, so row indices are reset to the whole pattern
 * between passes and rows kept across insertions are held by reference or RowId. Failures go into
 * one shared ProcessingAndErrorState whose Status is tested after each pass, while warnings and
 * some errors reach the process unit as evidence messages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Technic.Messages;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data;

namespace Phx.Components.Technic
{
    /// <summary>
    /// This class holds the main code to create stroke and needle action columns.
    /// 
    /// An algorithm is used which invokes many subalgorithms. The algorithm was devided 
    /// into many parts to handle the complexity. 
    /// In most cases it only should be necessary to change the RowData, not single needle action of a row.
    /// </summary>
    internal partial class StrokePreProcessing
    {

        /// <summary>
        /// Per-carrier position snapshot used by PreProcessCyclesAndClampDirection: one instance
        /// records where a carrier enters a cycle range and another where it leaves it, so the two
        /// can be compared for a consistent tour.
        /// </summary>
        private class YcCycleCheckPos
        {
            /// <summary>
            /// Carriage direction of the row in which this position was taken; the first and last
            /// entries of one carrier are compared for equality and for opposite sides.
            /// </summary>
            public CarriageDirection carrDirection;
            /// <summary>
            /// Needle column of the carrier. For a start position it is the needle it enters from:
            /// the left needle when moving to the right, the right needle when moving to the left.
            /// For an end position it is the needle it reaches.
            /// </summary>
            public int needlePos;
            /// <summary>
            /// Whether the carrier was found in the clamp in the last row of the range that uses
            /// it; only the end snapshot sets it.
            /// </summary>
            public bool isInClamp;
            /// <summary>
            /// RowId, not a row index, of the last row in the range that uses the carrier; it is
            /// reported as the error row, which stays correct when rows are inserted and indices
            /// shift.
            /// </summary>
            public uint lastRowWithYcUid;
        }

        /// <summary>
        /// Preprocessing adf range
        /// </summary>
        internal static void AdfPreProcessing(int fromRowIndex, int toRowIndex, ITechnicStateData stateData)
        {
            // storing in k16 ycs used in a pattern - used as hash :
            ITableRefYc tableYarnCarriers = stateData.SinglePattern.Order.TableYc;
            // Works in two stages. First it resolves every carrier used in the pattern to a
            // carrier table key. Then it walks the rows of the inclusive range and switches a
            // row's horizontal carriage direction between its system and its YCA form, depending
            // on the carriers and needle actions of that row.
            ITableRefTechnicColor tableTechnicColor = stateData.SinglePattern.Order.TableTechnicColor;
            Key16[] usedYarnCarriers = stateData.UsedYarnCarriers;
            // Holds each resolved carrier key with false until the first row that uses it is
            // reached; that row flips it to true, so only the first row that uses a carrier can
            // set the switch flag through it.
            IDictionary<Key16, bool> usedYarnCarriersUsable = new System.Collections.Generic.Dictionary<Key16, bool>();
            // The used carrier list of the state is the source; carriers that appear only in the
            // tables but are not used never get an entry.
            foreach (Key16 yarnCarrier in usedYarnCarriers)
            {
                // The cast keeps only the low eight bits of the stored key before it is looked up,
                // so two used entries that differ only in their upper bits resolve to the same key
                // and share one dictionary entry.
                Key16 currentKey = (Key16)(ushort)(byte)yarnCarrier.Key;

                // A technic color stands for a carrier through its assigned key; with an empty
                // assignment the entry has no carrier and is skipped.
                if (currentKey.GetTableColorType() == TableColorTypes.TechnicColor)
                {
                    Key16 assignedKey = tableTechnicColor[currentKey].AssignedYarnCarrierKey;
                    if (assignedKey.Key == Key16.Empty.Key)
                    {
                        continue;
                    }
                    // From here on the technic color is treated exactly like the carrier it is
                    // assigned to.
                    currentKey = assignedKey;
                }
                // Only keys that are yarn carrier colors and exist in the carrier table are
                // registered, so colors that resolve to nothing never take part in the first-use
                // test.
                if (currentKey.GetTableColorType() == TableColorTypes.YarnCarrierColor &&
                    tableYarnCarriers.ContainsKey(currentKey))
                {
                    // Indexer assignment rather than Add, so a carrier reached through several
                    // used entries is registered once without throwing.
                    usedYarnCarriersUsable[currentKey] = false;
                }
            }

            // toRowIndex is inclusive here, unlike PreProcessRowData and several later passes
            // whose loops stop before it.
            for (int rowIndex = fromRowIndex; rowIndex <= toRowIndex; rowIndex++)
            {
                IRowData currentRow = stateData.GetRowByIndex(rowIndex);

                // find carriage direction
                IControlDataCarriageDirection carDir = currentRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                // Only an explicit instruction counts. An auto or transparent direction, or one
                // without value, leaves the row without a set direction, and such a row takes no
                // conversion further down, although its carriers are still marked.
                bool carDirValueIsSet = 
                    !carDir.IsAuto && 
                    !carDir.IsTransparent && 
                    carDir.CarriageDirectionInstruction.HasValue;

                if (carDirValueIsSet)
                {
                    IControlDataKnittingSystem currentRowKnittingSystem = currentRow.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);

                    // Rows in one of the three vertical YCA directions have their knitting system
                    // written back here. Afterwards they still go through the carrier loop, which
                    // marks their carriers as used, but the conversion below only handles
                    // horizontal directions and skips them.
                    if (carDir.CarriageDirectionInstruction.Value
                            == CarriageDirection.VerticalKnittingPosYCA ||
                        carDir.CarriageDirectionInstruction.Value
                            == CarriageDirection.VerticalUpperPosYCA ||
                        carDir.CarriageDirectionInstruction.Value
                            == CarriageDirection.VerticalLowerPosYCA)
                    {
                        // setAuto decides whether the knitting system is written back to the row
                        // as a writeable copy.
                        bool setAuto = false;
                        if (currentRowKnittingSystem.IsAuto)
                        {
                            setAuto = true;
                        }
                        else if (!currentRowKnittingSystem.KnittingSystemInstruction.HasValue ||
                            true /* other version: currentRowKnittingSystem.KnittingSystemInstruction != Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem.ValueInvalid */)
                        {
                            setAuto = true;
                        }

                        if (setAuto)
                        {
                            IControlDataKnittingSystemRw currentRowKnittingSystemW = currentRowKnittingSystem.GetWriteable();
                            // other version: currentRowKnittingSystemW.SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem.ValueInvalid);
                            currentRow.Set(ControlDataKind.KnittingSystem, currentRowKnittingSystemW);
                        }
                    }
                    else
                    {
                        // For every other explicit direction, a row that already carries a
                        // knitting system instruction is left as it is. Its carriers are then not
                        // marked and can still set the flag in a later row.
                        if (currentRowKnittingSystem.KnittingSystemInstruction.HasValue)
                        {
                            continue;
                        }
                    }
                }

                // check yc switch types AND knittingsystem validity
                IControlDataYcs ycs = currentRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
                // Rows without carriers are neither marked nor converted.
                if (ycs.Count != 0)
                {
                    // Set when a carrier in the row asks for no autarkic movement, or when a
                    // registered carrier is used for the first time; the loop stops at the first
                    // reason found.
                    bool hasAutarcYcSwitchInSameTrackBetween = false;
                    foreach (IControlDataYc yc in ycs)
                    {
                        // This reason ends the loop before the carrier is checked for first use,
                        // so carriers after it in the same row stay unmarked.
                        if (yc.IsNoAutarcicMovement == true)
                        {
                            hasAutarcYcSwitchInSameTrackBetween = true;
                            break;
                        }

                        // Example: carrier K first appears in row 3 and again in row 7; row 3 sets
                        // the flag and marks K, so in row 7 K alone no longer sets it. Key 0 and
                        // unregistered keys never count.
                        if (yc.YcColorKey.Key != 0 &&
                            usedYarnCarriersUsable.ContainsKey(yc.YcColorKey) &&
                                usedYarnCarriersUsable[yc.YcColorKey] == false)
                        {
                            hasAutarcYcSwitchInSameTrackBetween = true;
                            usedYarnCarriersUsable[yc.YcColorKey] = true;
                        }

                        // clamp is only possible with autarcic yarn carriers
                        if (false /* other version: yc.Clamp == ClampInstruction.ToPositionClampPos_1 */)
                        {
                            hasAutarcYcSwitchInSameTrackBetween = true;
                            break;
                        }

                        // feed out in quiting is only possible with autarcic yarn carriers
                        if (false /* other version: yc.BorderPos == IControlDataEnums.YCBorderPos.FeedOutInQuiting */)
                        {
                            hasAutarcYcSwitchInSameTrackBetween = true;
                            break;
                        }

                        // After the first newly marked carrier the loop ends, so a second unmarked
                        // carrier in the same row keeps its mark and can set the flag in a later
                        // row.
                        if (hasAutarcYcSwitchInSameTrackBetween)
                        {
                            break;
                        }
                    }

                    // Conversions only apply to rows whose direction was found explicitly set
                    // above.
                    if (carDirValueIsSet)
                    {
                        if (hasAutarcYcSwitchInSameTrackBetween)
                        {
                            // With the flag set, only a row already in a horizontal YCA direction
                            // is changed, and ConvertAutarcicRowFromOrToSystemRow turns it into
                            // the matching system direction; LeftToRightYCA, for example, becomes
                            // LeftToRight. Any other direction skips the row.
                            if (!(carDir.CarriageDirectionInstruction.Value == CarriageDirection.LeftToRightYCA ||
                                carDir.CarriageDirectionInstruction.Value == CarriageDirection.RightToLeftYCA))
                            {
                                continue;
                            }

                            ConvertAutarcicRowFromOrToSystemRow(carDir, currentRow);
                        }
                        else
                        {
                            // Without the flag, only rows in one of the two system directions are
                            // looked at; every other direction skips the row.
                            if (!(carDir.CarriageDirectionInstruction.Value == CarriageDirection.LeftToRight ||
                                carDir.CarriageDirectionInstruction.Value == CarriageDirection.RightToLeft))
                            {
                                continue;
                            }

                            // if system function is usefull with the current direction => ConvertSystemRowToAutarcicRow
                            // build list of needle actions
                            List<NeedleActionId> needleActions = currentRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).Occurrences.ToList();
                            // Front and rear occurrences are combined into one list so a single
                            // scan covers both beds.
                            needleActions.AddRange(currentRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).Occurrences.ToList());
                            bool useAdfFunction = false;
                            bool useStandardFunction = false;
                            foreach (NeedleActionId needleAction in needleActions)
                            {
                                // Stitch and Tuck count as standard actions; every other value
                                // leaves both flags as they are.
                                switch (needleAction)
                                {
                                    // Standard
                                    // other version: case NeedleActionId.SysBotSinkerNockOver:
                                    // other version: case NeedleActionId.KissNockOver:
                                    // other version: case NeedleActionId.KissWeftXOverBack:
                                    // other version: case NeedleActionId.TransHold4Lr:
                                    // other version: case NeedleActionId.TransHold5Lr:
                                    // other version: case NeedleActionId.StitHoldLr:
                                    // other version: case NeedleActionId.TransHold4X:
                                    // other version: case NeedleActionId.TransHold5X:
                                    // other version: case NeedleActionId.StitHoldBackNeedleLr:
                                    // other version: case NeedleActionId.TransHold4Un:
                                    // other version: case NeedleActionId.TransHold4UnWithoutCarrTestOut:
                                    case NeedleActionId.Stitch:
                                    case NeedleActionId.Tuck:
                                    // other version: case NeedleActionId.PlainHalfDouble:
                                    // other version: case NeedleActionId.RackingOnPlainFront:
                                    // other version: case NeedleActionId.RackingOnTuck:
                                    // other version: case NeedleActionId.KissWeftUnOverBack:
                                    // other version: case NeedleActionId.KissWeftLrOverBack:
                                    // other version: case NeedleActionId.RackingOnHalfDoubleFront:
                                    // other version: case NeedleActionId.RackingOnHalfGaugePlainFront:
                                    // other version: case NeedleActionId.KissWeftXUnWithoutSinkerSink:

                                        useStandardFunction = true;
                                        break;
                                    // ADF 
                                    // other version: case NeedleActionId.StitHoldFr:
                                    // other version: case NeedleActionId.StitHoldBackNeedleFr:
                                    // other version: case NeedleActionId.TransHold4Fr:

                                        // other version: useAdfFunction = true;
                                        // other version: break;

                                    default:
                                        break;
                                }
                                // The first Stitch or Tuck decides the row, so the scan stops
                                // there and the row keeps its system direction.
                                if (useStandardFunction)
                                {
                                    break;
                                }
                            }

                            // The row is turned into its YCA direction only when no standard
                            // action was found and the adf flag is set.
                            if (useStandardFunction == false)
                            {
                                if (useAdfFunction == true)
                                {
                                    ConvertAutarcicRowFromOrToSystemRow(carDir, currentRow);
                                }
                            }
                            // The row is finished here; nothing follows in the loop body for it.
                            continue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Swaps a row's horizontal direction between its system and YCA form: LeftToRight with
        /// LeftToRightYCA, and RightToLeft with RightToLeftYCA. It then adjusts the knitting
        /// system. Any other direction is written back unchanged.
        /// </summary>
        private static void ConvertAutarcicRowFromOrToSystemRow(IControlDataCarriageDirection carDir, IRowData row)
        {
            // switch carrige direction from autarcic or systemrow
            IControlDataCarriageDirectionRw carDirW = carDir.GetWriteable();
            // A direction without value leaves the row untouched, and the writeable copy taken
            // above is discarded.
            if (!carDir.CarriageDirectionInstruction.HasValue)
            {
                return;
            }

            // True when the row started in a system direction and now goes YCA; in that case the
            // knitting system keeps its value.
            bool isSystemDirection = false;
            if (carDir.CarriageDirectionInstruction.Value ==
                CarriageDirection.LeftToRight)
            {
                carDirW.SetCarriageDirectionInstruction(CarriageDirection.LeftToRightYCA);
                isSystemDirection = true;
            }
            else if (carDir.CarriageDirectionInstruction.Value ==
                     CarriageDirection.RightToLeft)
            {
                carDirW.SetCarriageDirectionInstruction(CarriageDirection.RightToLeftYCA);
                isSystemDirection = true;
            }
            else if (carDir.CarriageDirectionInstruction.Value ==
                     CarriageDirection.LeftToRightYCA)
            {
                carDirW.SetCarriageDirectionInstruction(CarriageDirection.LeftToRight);
            }
            else if (carDir.CarriageDirectionInstruction.Value ==
                     CarriageDirection.RightToLeftYCA)
            {
                carDirW.SetCarriageDirectionInstruction(CarriageDirection.RightToLeft);
            }

            // The direction is written back even when none of the four cases matched, so a
            // vertical direction is stored again as it was.
            row.Set(ControlDataKind.CarriageDirection, carDirW);

            // change knitting system to valid
            IControlDataKnittingSystem currentRowKnittingSystem = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);
            // A writeable copy is made in both branches and set back on the row at the end.
            IControlDataKnittingSystemRw currentRowKnittingSystemW = currentRowKnittingSystem.GetWriteable();
            // Rows that moved from YCA to a system direction, and rows whose direction matched
            // none of the cases, get their knitting system switched to auto instead of keeping an
            // explicit value.
            if (isSystemDirection)
            {
                // other version: currentRowKnittingSystemW.SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem.ValueUnknown);
            }
            else
            {
                if (carDirW != null &&
                    carDirW.CarriageDirectionInstruction.HasValue &&
                    currentRowKnittingSystem.KnittingSystemInstruction.HasValue &&
                    false /* other version: currentRowKnittingSystem.KnittingSystemInstruction.Value == IControlDataEnums.KnittingSystem.ValueInvalid */)
                {
                    IControlDataYcsRw yarnCarriersOfRow = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                    foreach (IControlDataYcRw yarnCarrier in yarnCarriersOfRow)
                    {
                        if (carDirW.CarriageDirectionInstruction.Value == CarriageDirection.LeftToRight)
                        {
                            yarnCarrier.CorrectionRightDeziNic = 5;
                        }
                        else
                        {
                            yarnCarrier.CorrectionLeftDeziNic = 5;
                        }
                    }
                    row.Set(ControlDataKind.Ycs, yarnCarriersOfRow);
                }
                // other version: currentRowKnittingSystemW.SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem.Knitting);
                currentRowKnittingSystemW.IsAuto = true;
            }
            // The knitting system is set back for every row that got past the value check above.
            row.Set(ControlDataKind.KnittingSystem, currentRowKnittingSystemW);
        }

        /// <summary>
        /// Asynchronous tandem bed knitting preprocessing
        /// </summary>
        private static void AsyncTandemProcessing(ITechnicStateData technicState, ProcessingAndErrorState preProcessingAndErrorStatus, IMachineData machineData, ProcessUnitStrokePreProcess thisPu)
        {
            // Splits rows that knit in both halves of a tandem bed into separate half rows. The
            // first phase collects an AsyncRowData per row. The second inserts the half rows
            // stroke by stroke while tracking the last stroke direction. The third removes the
            // original rows that were split. Without configuration nothing changes.
            IConfigurationData configuration = technicState.FindConfigurationData();
            if (configuration == null) { return; }

            // Integer halving: with 401 needles the middle is 200, and a span counts for the left
            // half when it starts at or before needle 200.
            int middleOfBeds = technicState.NrOfNeedles / 2;
            // Number of knitting systems on the machine. It bounds how many rows one stroke may
            // hold, and IsKnitSystemValidForRow splits the systems into two halves by it.
            int lastUsableKnSys = machineData.Attrib.System.SysCount;

            // Row properties
            IDictionary<uint, AsyncRowData> rowDatas = new Dictionary<uint, AsyncRowData>();
            {
                // Row count taken before any row is inserted, so only the original rows are
                // collected.
                int nrOfRows = technicState.NrOfRows;
                for (int i = 0; i < nrOfRows; i++)
                {
                    IRowData currentRow = technicState.GetRowByIndex(i);
                    AsyncRowData rowData = new AsyncRowData();

                    // Each tuple carries the span of needles inside the shape (Item1) and two
                    // piece numbers, which are not used here.
                    IEnumerable<(PhxSpan<int>, byte, byte)> insideShapeSpans = currentRow.GetInsideShapeSpansWithPieceNumbers();

                    bool knittingInLeftBed = false;
                    bool knittingInRightBed = false;
                    foreach (var shapeSpan in insideShapeSpans)
                    {
                        var currentSpan = shapeSpan;
                        // Both tests run on the whole span, not on the part in that half. A span
                        // 150..260 with the middle at 200 reaches both halves, and both flags get
                        // the same result. Each flag takes the result of the last span that
                        // reaches its half.
                        if (currentSpan.Item1.Start <= middleOfBeds)
                        {
                            knittingInLeftBed = IsKnitingInSpan(currentRow, currentSpan.Item1.Start, currentSpan.Item1.Count);
                        }
                        // The last needle of a span is Start + Count - 1; a span ending exactly at
                        // the middle does not reach the right half.
                        if (currentSpan.Item1.Start + currentSpan.Item1.Count - 1 > middleOfBeds)
                        {
                            knittingInRightBed = IsKnitingInSpan(currentRow, currentSpan.Item1.Start, currentSpan.Item1.Count);
                        }
                    }

                    // A knit row that knits in both halves stops the whole pass with the
                    // left-right error. So the rows marked for division further down are only
                    // those with stitches or tucks in both halves whose IsKnitRow is false.
                    if (currentRow.IsKnitRow == true && knittingInLeftBed && knittingInRightBed)
                    {
                        // Falsche Daten!
                        preProcessingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                        // The error carries the RowId, not the index, and an empty parameter.
                        preProcessingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_AsyncTandemKnittingWithLeftRightKnittingInSameRow;
                        preProcessingAndErrorStatus.RowId = currentRow.RowId;
                        preProcessingAndErrorStatus.ErrorParam = "";
                        return;
                    }

                    // check if this row contains a knitting system which is not tandem usable and which is not invalid or auto
                    if (!IsKnitSystemValidForRow(currentRow, knittingInLeftBed, knittingInRightBed, lastUsableKnSys))
                    {
                        // A knitting system that does not fit the half and direction of the row is
                        // not reported but replaced by auto.
                        IControlDataKnittingSystemRw currentRowKnittingSystem = currentRow.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).GetWriteable();
                        currentRowKnittingSystem.IsAuto = true;
                        currentRow.Set(ControlDataKind.KnittingSystem, currentRowKnittingSystem);
                    }

                    // Marks the row for division; it is removed in the last phase once its halves
                    // have been copied into new rows.
                    if (knittingInLeftBed && knittingInRightBed)
                    {
                        rowData.RowToDevide = true;
                    }

                    // These flags are read later by the special path to tell whether two earlier
                    // rows knit in opposite halves.
                    rowData.LeftPartIsKnitting = knittingInLeftBed;
                    rowData.RightPartIsKnitting = knittingInRightBed;
                    rowData.Row = currentRow;
                    // Direction snapshot taken now; the half rows inserted later do not change it.
                    rowData.CarDir = currentRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                    // Decided against the row's current predecessor at collection time, before any
                    // half rows of this pass are inserted.
                    rowData.NewStrokeRequired = IsNewStokeRequired(currentRow, technicState, lastUsableKnSys, configuration);

                    // Entries are added in row order and read back by position through ElementAt
                    // in the phases below.
                    rowDatas.Add(currentRow.RowId, rowData);
                }
            }

            // Correct carrige direction of rows which don't need a  new stroke
            bool? lastStrokeWasLeft = true;
            // rowDatas does not grow when rows are inserted into the state, so this loop walks
            // only the original rows. lastStrokeWasLeft is true after a RightToLeft stroke, false
            // after a LeftToRight one and null after any other direction, and it starts as true.
            for (int rowIndex = 0; rowIndex < rowDatas.Count; rowIndex++)
            {
                // find next new stroke
                int rowFromCurrentStroke;
                // Count of rows already in the current stroke. It is 0 when this row starts a new
                // stroke, otherwise the same-direction run counted backwards by
                // GetRowsFormCurrentStroke.
                if (rowDatas.ElementAt(rowIndex).Value.NewStrokeRequired)
                {
                    rowFromCurrentStroke = 0;
                }
                else
                {
                    rowFromCurrentStroke = GetRowsFormCurrentStroke(technicState.GetRowByUid(rowDatas.ElementAt(rowIndex).Key), technicState);

                    // A run longer than the number of systems cannot fill one stroke, so it is
                    // treated as 0.
                    if (rowFromCurrentStroke > lastUsableKnSys)
                    {
                        rowFromCurrentStroke = 0;
                    }
                }

                int amountOfNewStrokes = 0;
                // Counts the divided rows from here on that go into the new strokes together. The
                // run stops at the first row that is not divided or that needs a new stroke
                // itself. Example: rows 5, 6 and 7 divided and row 8 not gives 3. The current
                // row's own NewStrokeRequired is not tested here.
                if (rowDatas.ElementAt(rowIndex).Value.RowToDevide == true)
                {
                    amountOfNewStrokes = 1;
                    for (int i = rowIndex + 1; i < rowDatas.Count; i++)
                    {
                        if (rowDatas.ElementAt(i).Value.RowToDevide == false)
                        {
                            break;
                        }
                        if (rowDatas.ElementAt(i).Value.NewStrokeRequired)
                        {
                            break;
                        }
                        amountOfNewStrokes++;
                    }

                    // Looked up again by RowId because earlier insertions have moved its index.
                    IRowData currentRow = technicState.GetRowByUid(rowDatas.ElementAt(rowIndex).Key);

                    // Both conditions default to true when there is no earlier row.
                    // AreCyclesIdenticalOfRows also answers true when both rows share the same
                    // IsAuto flag.
                    bool conditionOne = true;
                    if (rowIndex > 0)
                    {
                        conditionOne = AreCyclesIdenticalOfRows(currentRow, rowDatas.ElementAt(rowIndex - 1).Value.Row);
                    }
                    bool conditionTwo = true;
                    if (rowIndex > 1 && conditionOne)
                    {
                        conditionTwo = AreCyclesIdenticalOfRows(currentRow, rowDatas.ElementAt(rowIndex - 2).Value.Row);
                    }

                    // The special path is only tried for a single divided row whose cycles match
                    // those of the two rows before it.
                    if (conditionOne && conditionTwo && (amountOfNewStrokes == 1))
                    {
                        // special case:
                        // - the current row doesn't need a new stroke
                        // - there are only 2 rows to process from the current stroke
                        // - the two previous rows knit in different parts of the beds
                        if (!rowDatas.ElementAt(rowIndex).Value.NewStrokeRequired &&
                            rowFromCurrentStroke == 2 &&
                            lastStrokeWasLeft.HasValue)
                        {
                            // The two previous original rows must both be knit rows, and each flag
                            // must differ between them, so one knit only left and the other only
                            // right.
                            if (rowDatas.ElementAt(rowIndex - 1).Value.Row.IsKnitRow &&
                                rowDatas.ElementAt(rowIndex - 2).Value.Row.IsKnitRow &&
                                (rowDatas.ElementAt(rowIndex - 1).Value.LeftPartIsKnitting != rowDatas.ElementAt(rowIndex - 2).Value.LeftPartIsKnitting) &&
                                (rowDatas.ElementAt(rowIndex - 1).Value.RightPartIsKnitting != rowDatas.ElementAt(rowIndex - 2).Value.RightPartIsKnitting))
                            {
                                // The path is used when the row has no direction, or when it goes
                                // the same way as the last stroke.
                                CarriageDirection? currentDir = rowDatas.ElementAt(rowIndex).Value.CarDir.CarriageDirectionInstruction;
                                if (!currentDir.HasValue || IsCarriageDirectionEqualAndDefined(currentDir, lastStrokeWasLeft))
                                {
                                    IRowData[] createdEmptyRow1 = technicState.InsertRows(currentRow.RowIndex - 1, 1, false, false, false);
                                    IRowData[] createdEmptyRow2 = technicState.InsertRows(currentRow.RowIndex - 1, 1, true, false, false);

                                    // Both new rows take one half of the current row each and run
                                    // in the same direction as the last stroke. After a
                                    // LeftToRight stroke the right half goes into the first row
                                    // and the left half, marked as second system half, into the
                                    // second; after a RightToLeft stroke the halves swap places.
                                    if (!lastStrokeWasLeft.Value)
                                    {
                                        CopyRowData(rowDatas.ElementAt(rowIndex).Value.Row, createdEmptyRow1[0], false, middleOfBeds, CarriageDirection.LeftToRight);
                                        CopyRowData(rowDatas.ElementAt(rowIndex).Value.Row, createdEmptyRow2[0], true, middleOfBeds, CarriageDirection.LeftToRight, true);
                                    }
                                    else
                                    {
                                        CopyRowData(rowDatas.ElementAt(rowIndex).Value.Row, createdEmptyRow1[0], true, middleOfBeds, CarriageDirection.RightToLeft);
                                        CopyRowData(rowDatas.ElementAt(rowIndex).Value.Row, createdEmptyRow2[0], false, middleOfBeds, CarriageDirection.RightToLeft, true);
                                    }

                                    // The original row stays marked as divided and is removed at
                                    // the end; lastStrokeWasLeft is not updated on this path.
                                    continue;
                                }
                            }
                        }
                    }

                    // Two new rows per divided row are inserted at the current row,
                    // amountOfNewStrokes * 2 in all, and filled in below.
                    IRowData[] newCreatedRows = technicState.InsertRows(currentRow.RowIndex, amountOfNewStrokes * 2, true, false, false);

                    // j walks the new rows and k the divided source rows, starting at the current
                    // one.
                    int j = 0;
                    int k = 0;
                    // Each pass either takes two source rows into four new rows, or the last
                    // single source row into two. Example: amountOfNewStrokes 3 gives six new
                    // rows; the first pass fills rows 0 to 3 from source rows 0 and 1, the second
                    // fills rows 4 and 5 from source row 2.
                    for (int i = amountOfNewStrokes; i > 0;)
                    {
                        if (i >= 2)
                        {
                            // After a LeftToRight stroke (false) the four rows go RightToLeft. New
                            // rows j and j+1 take the left halves of the two source rows, and j+2
                            // and j+3 take their right halves as second system half. A null
                            // lastStrokeWasLeft falls to the LeftToRight branch.
                            if (lastStrokeWasLeft.HasValue && !lastStrokeWasLeft.Value)
                            {
                                // Left
                                CopyRowData(rowDatas.ElementAt(rowIndex + k).Value.Row, newCreatedRows[j], true, middleOfBeds, CarriageDirection.RightToLeft);
                                CopyRowData(rowDatas.ElementAt(rowIndex + k).Value.Row, newCreatedRows[j + 2], false, middleOfBeds, CarriageDirection.RightToLeft, true);
                                // k moves to the second source row of the pair.
                                k++;

                                // Right

                                CopyRowData(rowDatas.ElementAt(rowIndex + k).Value.Row, newCreatedRows[j + 1], true, middleOfBeds, CarriageDirection.RightToLeft);
                                CopyRowData(rowDatas.ElementAt(rowIndex + k).Value.Row, newCreatedRows[j + 3], false, middleOfBeds, CarriageDirection.RightToLeft, true);
                                k++;

                                // The rows just written ran RightToLeft, so the next stroke counts
                                // as following a RightToLeft one.
                                lastStrokeWasLeft = true;
                            }
                            else
                            {
                                // Left
                                CopyRowData(rowDatas.ElementAt(rowIndex + k).Value.Row, newCreatedRows[j], false, middleOfBeds, CarriageDirection.LeftToRight);
                                // In the LeftToRight order the right halves come first in rows j
                                // and j+1, and the left halves follow in j+2 and j+3 as second
                                // system half.
                                CopyRowData(rowDatas.ElementAt(rowIndex + k).Value.Row, newCreatedRows[j + 2], true, middleOfBeds, CarriageDirection.LeftToRight, true);
                                k++;

                                // Right
                                CopyRowData(rowDatas.ElementAt(rowIndex + k).Value.Row, newCreatedRows[j + 1], false, middleOfBeds, CarriageDirection.LeftToRight);
                                CopyRowData(rowDatas.ElementAt(rowIndex + k).Value.Row, newCreatedRows[j + 3], true, middleOfBeds, CarriageDirection.LeftToRight, true);
                                k++;

                                // Records the LeftToRight stroke just written.
                                lastStrokeWasLeft = false;
                            }

                            // Two source rows consumed and four new rows filled.
                            i -= 2;
                            j += 4;
                        }
                        else
                        {
                            // A single source row follows the same choice with one half row per
                            // side: left half first for RightToLeft, right half first for
                            // LeftToRight.
                            if (lastStrokeWasLeft.HasValue && !lastStrokeWasLeft.Value)
                            {
                                // Left
                                CopyRowData(rowDatas.ElementAt(rowIndex + k).Value.Row, newCreatedRows[j], true, middleOfBeds, CarriageDirection.RightToLeft);
                                CopyRowData(rowDatas.ElementAt(rowIndex + k).Value.Row, newCreatedRows[j + 1], false, middleOfBeds, CarriageDirection.RightToLeft, true);
                                k++;

                                lastStrokeWasLeft = true;
                            }
                            else
                            {
                                CopyRowData(rowDatas.ElementAt(rowIndex + k).Value.Row, newCreatedRows[j], false, middleOfBeds, CarriageDirection.LeftToRight);
                                CopyRowData(rowDatas.ElementAt(rowIndex + k).Value.Row, newCreatedRows[j + 1], true, middleOfBeds, CarriageDirection.LeftToRight, true);
                                k++;

                                lastStrokeWasLeft = false;
                            }
                            // One source row consumed and two new rows filled.
                            i--;
                            j += 2;
                        }
                    }

                    // Skips the source rows already written; the loop increment adds the last
                    // step. With amountOfNewStrokes 3 the index moves by 2 here and by 1 in the
                    // loop header, landing on the first row not yet handled.
                    rowIndex += (amountOfNewStrokes - 1);
                }
                else if (rowDatas.ElementAt(rowIndex).Value.CarDir.CarriageDirectionInstruction ==
                        CarriageDirection.LeftToRight ||
                        rowDatas.ElementAt(rowIndex).Value.CarDir.CarriageDirectionInstruction ==
                        CarriageDirection.RightToLeft)
                {
                    // Undivided rows in a system direction only update the stroke tracking; their
                    // own direction is left as it is.
                    if (rowDatas.ElementAt(rowIndex).Value.CarDir.CarriageDirectionInstruction ==
                        CarriageDirection.LeftToRight)
                    {
                        lastStrokeWasLeft = false;
                    }
                    else
                    {
                        lastStrokeWasLeft = true;
                    }
                }
                else
                {
                    // Any other or missing direction makes the last stroke unknown, which also
                    // blocks the special path above.
                    lastStrokeWasLeft = null;
                }
            }

            // Find all rows which need to be deleted
            // Delete unused rows
            IList<IRowData> rowsToRemove = new List<IRowData>();
            // Every row marked for division is removed, including those handled on the special
            // path, since their halves now live in the inserted rows.
            for (int i = 0; i < rowDatas.Count; i++)
            {
                if (rowDatas.ElementAt(i).Value.RowToDevide == true)
                {
                    rowsToRemove.Add(rowDatas.ElementAt(i).Value.Row);
                }
            }
            // Removal comes after all insertions, so the lookups by RowId above still find the
            // original rows.
            technicState.RemoveRows(rowsToRemove);
        }

        /// <summary>
        /// Checks wether a defined span has ony empty needle actions or not
        /// </summary>
        private static bool IsKnitingInSpan(IRowData row, int start, int count)
        {
            // Front needles are scanned first; the first Stitch or Tuck answers true without
            // looking at the rear bed.
            INeedleDataNeedleActionFront needleFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
            // The span covers needles start to start + count - 1; a count of 0 checks nothing on
            // either bed and returns false.
            for (int i = start; i < start + count; i++)
            {
                NeedleActionId na = needleFront[i];
                switch (na)
                {
                    // other version: case NeedleActionId.SysBotSinkerNockOver:
                    // other version: case NeedleActionId.KissNockOver:
                    // other version: case NeedleActionId.KissWeftXOverBack:
                    // other version: case NeedleActionId.TransHold4Lr:
                    // other version: case NeedleActionId.TransHold5Lr:
                    // other version: case NeedleActionId.StitHoldLr:
                    // other version: case NeedleActionId.TransHold4X:
                    // other version: case NeedleActionId.TransHold5X:
                    // other version: case NeedleActionId.StitHoldBackNeedleLr:
                    // other version: case NeedleActionId.TransHold4Un:
                    // other version: case NeedleActionId.TransHold4UnWithoutCarrTestOut:
                    case NeedleActionId.Stitch:
                    case NeedleActionId.Tuck:
                    // other version: case NeedleActionId.PlainHalfDouble:
                    // other version: case NeedleActionId.RackingOnPlainFront:
                    // other version: case NeedleActionId.RackingOnTuck:
                    // other version: case NeedleActionId.KissWeftUnOverBack:
                    // other version: case NeedleActionId.KissWeftLrOverBack:
                    // other version: case NeedleActionId.RackingOnHalfDoubleFront:
                    // other version: case NeedleActionId.RackingOnHalfGaugePlainFront:
                    // other version: case NeedleActionId.KissWeftXUnWithoutSinkerSink:
                        return true;
                    default:
                        {
                            continue;
                        }
                }
            }

            INeedleDataNeedleActionRear needleRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
            // Racking shift of the rear bed, 0 when the value is unknown or absent.
            sbyte rackingRear = 0;
            IControlDataRackingRearValue controlDataRacking = row.GetOrDefault(ControlDataKind.RackingRearValue) as IControlDataRackingRearValue;
            if (controlDataRacking != null && controlDataRacking.IsUnknown == false)
            {
                if (controlDataRacking.Value.HasValue)
                {
                    rackingRear = controlDataRacking.Value.Value;
                }
            }

            for (int i = start; i < start + count; i++)
            {
                // The rear needle facing front needle i is found by subtracting the racking: with
                // racking 2 the span 10..14 reads rear needles 8..12.
                NeedleActionId na = needleRear[i - rackingRear];
                switch (na)
                {
                    // other version: case NeedleActionId.SysBotSinkerNockOver:
                    // other version: case NeedleActionId.KissNockOver:
                    // other version: case NeedleActionId.KissWeftXOverBack:
                    // other version: case NeedleActionId.TransHold4Lr:
                    // other version: case NeedleActionId.TransHold5Lr:
                    // other version: case NeedleActionId.StitHoldLr:
                    // other version: case NeedleActionId.TransHold4X:
                    // other version: case NeedleActionId.TransHold5X:
                    // other version: case NeedleActionId.StitHoldBackNeedleLr:
                    // other version: case NeedleActionId.TransHold4Un:
                    // other version: case NeedleActionId.TransHold4UnWithoutCarrTestOut:
                    case NeedleActionId.Stitch:
                    case NeedleActionId.Tuck:
                    // other version: case NeedleActionId.PlainHalfDouble:
                    // other version: case NeedleActionId.RackingOnPlainFront:
                    // other version: case NeedleActionId.RackingOnTuck:
                    // other version: case NeedleActionId.KissWeftUnOverBack:
                    // other version: case NeedleActionId.KissWeftLrOverBack:
                    // other version: case NeedleActionId.RackingOnHalfDoubleFront:
                    // other version: case NeedleActionId.RackingOnHalfGaugePlainFront:
                    // other version: case NeedleActionId.KissWeftXUnWithoutSinkerSink:
                        return true;
                    default:
                        {
                            continue;
                        }
                }
            }

            // Neither bed has a Stitch or Tuck in the span.
            return false;
        }

        /// <summary>
        /// Checks if the current row needs a new stroke
        /// </summary>
        private static bool IsNewStokeRequired(IRowData row, ITechnicStateData technicState, int maxUsableKnitSys, IConfigurationData configuration)
        {
            // The first row of the pattern never starts a new stroke because it has no
            // predecessor.
            if (row.RowIndex == 0)
            {
                return false;
            }

            // Every test compares this row with the row directly before it in the current row
            // order; the first test that matches returns true.
            IRowData prevRow = technicState.GetRowByIndex(row.RowIndex - 1);

            // Racking values default to 0, so an unknown or absent racking equals a racking of 0.
            // Previous unknown and current 0 needs no stroke; previous 0 and current 1 does.
            sbyte racRear = 0;
            sbyte prevRowRacRear = 0;

            IControlDataRackingRearValue racking = row.GetOrDefault(ControlDataKind.RackingRearValue) as IControlDataRackingRearValue;
            IControlDataRackingRearValue prevRack = prevRow.GetOrDefault(ControlDataKind.RackingRearValue) as IControlDataRackingRearValue;
            if (racking != null && racking.IsUnknown == false)
            {
                if (racking.Value.HasValue)
                {
                    racRear = racking.Value.Value;
                }
            }
            if (prevRack != null && prevRack.IsUnknown == false)
            {
                if (prevRack.Value.HasValue)
                {
                    prevRowRacRear = prevRack.Value.Value;
                }
            }
            if (racRear != prevRowRacRear)
            {
                return true;
            }

            // Set Stroke if RackingType is different
            if (configuration.DoEqualizeRackingOnStroke == false)
            {
                // Racking types are compared only when the configuration does not equalize racking
                // on a stroke; a row where either type is missing never triggers this test.
                IControlDataRackingRearType rackRear = row.GetOrDefault(ControlDataKind.RackingRearType) as IControlDataRackingRearType;
                IControlDataRackingRearType prevRackRear = prevRow.GetOrDefault(ControlDataKind.RackingRearType) as IControlDataRackingRearType;
                if (
                    rackRear != null &&
                    rackRear.RackingType.HasValue &&
                    prevRackRear != null &&
                    prevRackRear.RackingType.HasValue &&
                    rackRear.RackingType.Value != prevRackRear.RackingType.Value)
                {
                    return true;
                }
            }

            // Set Stroke if Fournisseur Info is different
            IControlDataFournisseur currentRowFournisseurInstruction = row.GetOrDefault<IControlDataFournisseur>(ControlDataKind.Fournisseur);
            IControlDataFournisseur prevRowFournisseurInstruction = prevRow.GetOrDefault<IControlDataFournisseur>(ControlDataKind.Fournisseur);

            if (currentRowFournisseurInstruction.Instruction.HasValue &&
                prevRowFournisseurInstruction.Instruction.HasValue &&
                false /* other version: currentRowFournisseurInstruction.Instruction.Value == FournisseurInstructionKind.PotToPot */ &&
                false /* other version: prevRowFournisseurInstruction.Instruction.Value == FournisseurInstructionKind.PotToPot */ &&
                currentRowFournisseurInstruction.Key.Value.Key != prevRowFournisseurInstruction.Key.Value.Key)
            {
                return true;
            }

            // Set Stroke if Stroke Info is set to Stroke
            IControlDataStroke strokeInfo = row.GetOrDefault<IControlDataStroke>(ControlDataKind.Stroke);
            // An explicit Start instruction on this row forces a new stroke.
            if (!strokeInfo.IsAuto &&
                strokeInfo.StrokeInstruction.HasValue &&
                strokeInfo.StrokeInstruction.Value == Phx.Components.Data.PatternData.State.IControlDataEnums.Stroke.Start)
            {
                return true;
            }

            // Set Stroke if previous Stroke Info is set to NoStroke
            IControlDataStroke strokeInfoPrev = prevRow.GetOrDefault<IControlDataStroke>(ControlDataKind.Stroke);
            // An explicit End instruction on the previous row forces a new stroke here.
            if (!strokeInfoPrev.IsAuto &&
                strokeInfoPrev.StrokeInstruction.HasValue &&
                strokeInfoPrev.StrokeInstruction.Value == Phx.Components.Data.PatternData.State.IControlDataEnums.Stroke.End)
            {
                return true;
            }

            // Set Stroke if Carriage Direction Instruction is different
            IControlDataCarriageDirection CarriageDirectionInfo = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
            IControlDataCarriageDirection CarriageDirectionInfoPrev = prevRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
            // Only a reversal between the two system directions counts; YCA, vertical or missing
            // directions never trigger this test.
            if (CarriageDirectionInfo.CarriageDirectionInstruction.HasValue &&
                CarriageDirectionInfoPrev.CarriageDirectionInstruction.HasValue &&
                ((CarriageDirectionInfo.CarriageDirectionInstruction.Value == CarriageDirection.LeftToRight &&
                  CarriageDirectionInfoPrev.CarriageDirectionInstruction.Value == CarriageDirection.RightToLeft)
                 ||
                 (CarriageDirectionInfo.CarriageDirectionInstruction.Value == CarriageDirection.RightToLeft &&
                  CarriageDirectionInfoPrev.CarriageDirectionInstruction.Value == CarriageDirection.LeftToRight)))
            {
                return true;
            }

            // Set Stroke if Knitting System is different
            IControlDataKnittingSystem KnittingSystemInfo = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);
            IControlDataKnittingSystem KnittingSystemInfoPrev = prevRow.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);
            if (KnittingSystemInfoPrev.KnittingSystemInstruction.HasValue && false /* other version: KnittingSystemInfoPrev.KnittingSystemInstruction.Value == IControlDataEnums.KnittingSystem.Invalid */)
            {
                return true;
            }

            // Within a stroke the knitting system values must rise from row to row. A previous
            // value below the current one needs no stroke. The same or a lower value, or a
            // previous value at or above maxUsableKnitSys, starts a new one. Rows where either
            // system is unset skip this test.
            if (KnittingSystemInfo.KnittingSystemInstruction.HasValue &&
                KnittingSystemInfoPrev.KnittingSystemInstruction.HasValue)
            {
                if ((int)KnittingSystemInfoPrev.KnittingSystemInstruction.Value >= maxUsableKnitSys)
                {
                    return true;
                }

                if (KnittingSystemInfoPrev.KnittingSystemInstruction.Value >= KnittingSystemInfo.KnittingSystemInstruction.Value)
                {
                    return true;
                }
            }

            // Set Stroke if previous Stroke doesn't have all Cycles needed
            {
                IControlDataCycles controlDataCycles = row.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
                IControlDataCycles controlDataCyclesPrev = prevRow.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
                // Because && binds tighter than ||, a cycle key counts as missing when this row
                // has explicit cycles while the previous row is auto, or when the previous row
                // does not list that key.
                var differenceColumnDataEntries = controlDataCycles.Keys.Where(cycleKey =>
                        controlDataCycles.IsAuto == false &&
                        controlDataCyclesPrev.IsAuto == true ||
                        !controlDataCyclesPrev.Keys.Contains(cycleKey)).ToList();

                // Keys of row-individual switchable cycles are dropped, so they never force a
                // stroke; RemoveAt followed by i-- keeps the next key from being skipped.
                for (int i = 0; i < differenceColumnDataEntries.Count(); i++)
                {
                    Key16 tmpKey16 = differenceColumnDataEntries[i];
                    if (row.State.PatternProject.TableCycle[tmpKey16].CycleBehavior == CycleBehaviorType.RowIndividualSwitchableRow)
                    {
                        differenceColumnDataEntries.RemoveAt(i);
                        i--;
                    }
                }
                // Any remaining key starts a new stroke.
                if (differenceColumnDataEntries.Any())
                {
                    return true;
                }
            }

            // None of the tests matched, so the row can join the previous stroke.
            return false;
        }

        /// <summary>
        /// Tries to find the amount of rows until a new stroke is needed
        /// </summary>
        private static int GetRowsFormCurrentStroke(IRowData startRow, ITechnicStateData technicState)
        {
            // Walks backwards from the row before startRow and counts the run of rows that share
            // that row's direction. Example: rows 3, 4 and 5 RightToLeft and row 2 LeftToRight
            // give 3 for startRow 6.
            int rowCount = 0;
            bool? orientationOfLastRow = null;
            for (int i = startRow.RowIndex - 1; i >= 0; i--)
            {
                IRowData tempRow = technicState.GetRowByIndex(i);
                IControlDataCarriageDirection tempCarDir = tempRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);

                // The nearest row fixes the orientation: LeftToRight gives false, any other value
                // true. A nearest row without direction returns 0.
                if (i == startRow.RowIndex - 1)
                {
                    if (!tempCarDir.CarriageDirectionInstruction.HasValue)
                    {
                        return 0;
                    }

                    if (tempCarDir.CarriageDirectionInstruction.Value == CarriageDirection.LeftToRight)
                    {
                        orientationOfLastRow = false;
                    }
                    else
                    {
                        orientationOfLastRow = true;
                    }

                    rowCount++;
                }
                else
                {
                    // Further rows end the run when they lack a direction, have a non-system
                    // direction, or go the opposite way to the nearest row.
                    if (!tempCarDir.CarriageDirectionInstruction.HasValue)
                    {
                        return rowCount;
                    }

                    if (!(tempCarDir.CarriageDirectionInstruction.Value == CarriageDirection.LeftToRight ||
                        tempCarDir.CarriageDirectionInstruction.Value == CarriageDirection.RightToLeft))
                    {
                        return rowCount;
                    }

                    if (tempCarDir.CarriageDirectionInstruction.Value == CarriageDirection.LeftToRight
                        && orientationOfLastRow == true)
                    {
                        return rowCount;
                    }

                    if (tempCarDir.CarriageDirectionInstruction.Value == CarriageDirection.RightToLeft
                        && orientationOfLastRow == false)
                    {
                        return rowCount;
                    }

                    // The row shares the nearest row's direction and joins the run.
                    rowCount++;
                }
            }
            // Reached when the run goes back to row 0.
            return rowCount;
        }

        /// <summary>
        /// Checks if row knitting system value is valid in regard to knit position
        /// </summary>
        private static bool IsKnitSystemValidForRow(IRowData row, bool leftFound, bool rightFound, int maxUsableKnitSys)
        {
            // Decides whether the row's explicit knitting system fits the bed half it knits in;
            // the systems are split in two at maxUsableKnitSys / 2.
            IControlDataCarriageDirection CarriageDirectionInfo = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
            IControlDataKnittingSystem KnittingSystemInfo = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);
            // A row without a knitting system value is accepted.
            if (KnittingSystemInfo.KnittingSystemInstruction.HasValue)
            {
                if (false /* other version: KnittingSystemInfo.KnittingSystemInstruction.Value == IControlDataEnums.KnittingSystem.Invalid */)
                {
                    if (leftFound | rightFound)
                    {
                        return false;
                    }
                    return true;
                }
                if (false /* other version: KnittingSystemInfo.KnittingSystemInstruction.Value == IControlDataEnums.KnittingSystem.ValueInvalid */ ||
                    false /* other version: KnittingSystemInfo.KnittingSystemInstruction.Value == IControlDataEnums.KnittingSystem.Knitting */ ||
                    false /* other version: KnittingSystemInfo.KnittingSystemInstruction.Value == IControlDataEnums.KnittingSystem.ValueUnknown */)
                {
                    return true;
                }
                // Knitting in both halves is rejected whatever the system.
                if (leftFound & rightFound)
                {
                    return false;
                }
                // A set system without a direction is rejected.
                if (!CarriageDirectionInfo.CarriageDirectionInstruction.HasValue)
                {
                    return false;
                }
                int KnittingSystemValue = (int)KnittingSystemInfo.KnittingSystemInstruction.Value;
                // Example with maxUsableKnitSys 8, where the boundary is 4. Going LeftToRight,
                // left-half knitting needs a system value above 4 and right-half knitting one of 4
                // or less. RightToLeft reverses this. With 7 systems the boundary is 3 by integer
                // division.
                if (CarriageDirectionInfo.CarriageDirectionInstruction.Value == CarriageDirection.LeftToRight)
                {
                    if (leftFound && KnittingSystemValue <= maxUsableKnitSys / 2)
                    {
                        return false;
                    }
                    if (rightFound && KnittingSystemValue > maxUsableKnitSys / 2)
                    {
                        return false;
                    }
                }
                else if (CarriageDirectionInfo.CarriageDirectionInstruction.Value == CarriageDirection.RightToLeft)
                {
                    if (leftFound && KnittingSystemValue > maxUsableKnitSys / 2)
                    {
                        return false;
                    }
                    if (rightFound && KnittingSystemValue <= maxUsableKnitSys / 2)
                    {
                        return false;
                    }
                }
            }
            // Directions other than the two system directions accept any system.
            return true;
        }

        /// <summary>
        /// Checks if the turn direction of a carriers is equal 
        ///     isCarrDirectionToLeft == true = Knitting: RightToLeft
        ///     isCarrDirectionToLeft == false = Knitting: LeftToRight
        /// </summary>
        private static bool IsCarriageDirectionEqualAndDefined(CarriageDirection? carriageDirection, bool? isCarrDirectionToLeft)
        {
            // An unset direction or an unknown last stroke never counts as equal.
            if (!carriageDirection.HasValue ||
                !isCarrDirectionToLeft.HasValue)
            {
                return false;
            }
            // true stands for a RightToLeft stroke and false for LeftToRight; YCA and vertical
            // directions never match either.
            if (carriageDirection.Value == CarriageDirection.RightToLeft &&
                isCarrDirectionToLeft.Value == true)
            {
                return true;
            }
            if (carriageDirection.Value == CarriageDirection.LeftToRight &&
                isCarrDirectionToLeft.Value == false)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Performs a simple cycle comparison between two rows
        /// </summary>
        private static bool AreCyclesIdenticalOfRows(IRowData row1, IRowData row2)
        {
            // A missing row is never identical.
            if (row1 == null || row2 == null)
            {
                return false;
            }

            IControlDataCycles controlDataCyclesRow1 = row1.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
            IControlDataCycles controlDataCyclesRow2 = row2.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);

            // Two rows with the same IsAuto flag count as identical without their keys being
            // looked at; the keys are compared only when one row is auto and the other is not.
            if (controlDataCyclesRow1.IsAuto == controlDataCyclesRow2.IsAuto)
            {
                return true;
            }

            // In that case the key counts must match and every non-empty key of row1 must appear
            // in row2.
            if (controlDataCyclesRow1.Keys.Length != controlDataCyclesRow2.Keys.Length)
            {
                return false;
            }

            foreach (Key16 key in controlDataCyclesRow1.Keys)
            {
                if (key.Key != Key16.Empty.Key && !controlDataCyclesRow2.Keys.Contains(key))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Stroke preprocessing step main method
        /// </summary>
        internal static ProcessingAndErrorState ExecuteStrokePreProcessing(int fromRowIndex, int toRowIndex, ITechnicStateData stateData, ProcessUnitStrokePreProcess thisPu)
        {
            // Fresh state whose Status stays unset until a pass fails or OptimizeCycles sets it to
            // Ok.
            ProcessingAndErrorState preProcessingAndErrorStatus = new ProcessingAndErrorState();

            // May be null; the machine-dependent passes further down test for that.
            IMachineData machineData = stateData.FindMachineData();

            // Decided once, from the first used carrier that resolves, before any row changes.
            bool isAutarcYc = IsAutarcYc(stateData);

            IConfigurationData configuration = stateData.FindConfigurationData();

            // With clamps in use the range is widened to the whole pattern.
            if (configuration != null &&
                configuration.UseClamp)
            {
                // split Row to need clamp movement
                // no rule readable (declared nowhere; ProcessingOfOneRow.ClampProcessing moves a clamp in a split row to a separate stroke itself): ProcessNaSplitInClampRows(stateData, fromRowIndex, toRowIndex);
                // reset indices
                fromRowIndex = 0;
                toRowIndex = stateData.NrOfRows - 1;
            }

            // Collects messages from the racking correction and the precondition check; they are
            // handed to the process unit together below.
            List<EvidenceMessage> evidenceMessages = new List<EvidenceMessage>();

            // correcct standard sintral print racking types
            IProcessUnitPatternCheck patternCheckProcessUnit = DependencyInjectionFactory.GetInstance<IProcessUnitPatternCheck>();
            // The injected check unit is initialised with this state before it edits racking types
            // in the range.
            patternCheckProcessUnit.Init(stateData);
            patternCheckProcessUnit.CorrectRackingType(fromRowIndex, toRowIndex, ref evidenceMessages);

            // checks pre conditions and correct setting
            ICheckPreConditions checkPreCondition = DependencyInjectionFactory.GetInstance<ICheckPreConditions>();
            if (checkPreCondition != null)
            {
                // The fixed set of precondition checks run here, over every row rather than the
                // given range.
                PreConditions[] preConditions = { PreConditions.DoCheckAndCorrectNps,
                                                  PreConditions.DoCheckAndCorretNotSunkenLoopForTuckAndStitch,
                                                  PreConditions.DoCheckDevore1System,
                                                  PreConditions.DoCheckNeedlebedDistances,
                                                  PreConditions.DoCheckIfNeedleActionsConfictWithRacking
                                                };
                // When Check returns true, every collected message, including those from the
                // racking correction, is handed to the process unit. The run stops only when one
                // of them is an error.
                if (checkPreCondition.Check(stateData, preConditions, ref evidenceMessages, 0, stateData.NrOfRows - 1, true))
                {
                    bool foundError = false;
                    foreach (EvidenceMessage evidenceMessage in evidenceMessages)
                    {
                        thisPu.AddMessage(evidenceMessage);
                        if (evidenceMessage.Data.IsError)
                        {
                            foundError = true;
                        }
                    }
                    if (foundError)
                    {
                        preProcessingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                        return preProcessingAndErrorStatus;
                    }
                }
            }

            // The autarkic direction pass runs only when the first resolved carrier is of an
            // autarkic type.
            if (isAutarcYc)
            {
                AdfPreProcessing(fromRowIndex, toRowIndex, stateData);
            }

            // optimize empty row
            int nrRowsRemoved = RowOptimization(fromRowIndex, toRowIndex, stateData);
            // The range end is reduced by the removed rows, then both ends are reset to the whole
            // pattern, so every later pass sees all rows.
            toRowIndex = toRowIndex - nrRowsRemoved;
            // reset indices
            fromRowIndex = 0;
            toRowIndex = stateData.NrOfRows - 1;
            // Empty rows are removed over the whole pattern after the module row pairs are gone.
            PreProcessEmptyAndCombRows(fromRowIndex, toRowIndex, stateData);

            // RowPreProcesing: will switch Stroke Direction and set Knitting system if changed.
            if (preProcessingAndErrorStatus.Status.HasValue && preProcessingAndErrorStatus.Status != ProcessingAndErrorState.ProcessingStatus.Ok)
            {
                return preProcessingAndErrorStatus;
            }

            // reset indices
            fromRowIndex = 0;
            toRowIndex = stateData.NrOfRows - 1;
            // PreProcessRowData loops up to but not including toRowIndex, so the last row of the
            // pattern is not checked there.
            PreProcessRowData(fromRowIndex, toRowIndex, stateData, preProcessingAndErrorStatus, machineData, thisPu);

            // Stops on the first failed row reported by PreProcessRowData.
            if (preProcessingAndErrorStatus.Status.HasValue && preProcessingAndErrorStatus.Status != ProcessingAndErrorState.ProcessingStatus.Ok)
            {
                return preProcessingAndErrorStatus;
            }

            // Insert Empty Row at beginning if first row has no strokeDirection
            PreProcessFirstCarriageDirection(stateData);

            // Set Ycs to empty TrackColor at the End of Pattern
            PreProcessSetS0YAtPatternEnd(stateData, machineData);

            // optimize cycles
            OptimizeCycles(stateData, preProcessingAndErrorStatus);

            // OptimizeCycles ends by setting Ok, so this test passes right after it.
            if (preProcessingAndErrorStatus.Status.HasValue && preProcessingAndErrorStatus.Status != ProcessingAndErrorState.ProcessingStatus.Ok)
            {
                return preProcessingAndErrorStatus;
            }

            // Preprocessing, which need to be done after Optimize Cycles
            PreProcessCyclesAndClampDirection(stateData, preProcessingAndErrorStatus);

            // Fails when a cycle, clamp direction or carrier tour check fails.
            if (preProcessingAndErrorStatus.Status.HasValue && preProcessingAndErrorStatus.Status != ProcessingAndErrorState.ProcessingStatus.Ok)
            {
                return preProcessingAndErrorStatus;
            }

            // Fails on a combination of needle action functions the machine rejects.
            PreProcessNeedleActions(stateData, preProcessingAndErrorStatus, machineData);

            if (preProcessingAndErrorStatus.Status.HasValue && preProcessingAndErrorStatus.Status != ProcessingAndErrorState.ProcessingStatus.Ok)
            {
                return preProcessingAndErrorStatus;
            }

            // Reorders runs of clamp-only rows; it reports nothing.
            PreOptimizeClampRows(stateData);

            // reset indices
            toRowIndex = stateData.NrOfRows - 1;
            // Only for machines whose used clamp configuration is a collection clamp.
            if (machineData != null && machineData.Attrib.Clamp.UsedConfig.CollectionClamp)
            {
                // Change NaN Instructions, that make processing of clamp instructions easier
                CollectionClampPreProcessing(fromRowIndex, toRowIndex, stateData);
            }

            // For machines whose IsPTS attribute is false, each bed of a row must resolve to one
            // stitch length.
            if (machineData != null && machineData.Attrib.System.IsPTS == false)
            {
                // Check Patternd for NPJ structures that a machine can't knit
                CheckPatternForNpj(fromRowIndex, toRowIndex, stateData, preProcessingAndErrorStatus);

                if (preProcessingAndErrorStatus.Status.HasValue && preProcessingAndErrorStatus.Status != ProcessingAndErrorState.ProcessingStatus.Ok)
                {
                    return preProcessingAndErrorStatus;
                }
            }

            // On four-bed machines, transfers to and from the additional beds are checked. Errors
            // found there reach the process unit as messages; the status is not changed by that
            // pass.
            if (machineData != null && machineData.Attrib.NeedleBed.Count == 4)
            {
                // Check Additional Maschine specific Prorpertys
                CheckAdditionalNeedeBedData(fromRowIndex, toRowIndex, stateData, thisPu);

                if (preProcessingAndErrorStatus.Status.HasValue && preProcessingAndErrorStatus.Status != ProcessingAndErrorState.ProcessingStatus.Ok)
                {
                    return preProcessingAndErrorStatus;
                }
            }

            // Asynchronous tandem runs only when tandem is available and enabled and the
            // configuration uses a comb.
            if (machineData != null && machineData.Attrib.Tandem.IsAvailable && machineData.Attrib.Tandem.IsEnabled 
                && configuration != null && configuration.CombUsage != CombUsage.None)
            {
                // Async Tandem
                AsyncTandemProcessing(stateData, preProcessingAndErrorStatus, machineData, thisPu);

                if (preProcessingAndErrorStatus.Status.HasValue && preProcessingAndErrorStatus.Status != ProcessingAndErrorState.ProcessingStatus.Ok)
                {
                    return preProcessingAndErrorStatus;
                }
            }

            // Needle bed distance keys are filled in on machines whose needle bed gap is
            // adjustable.
            if (machineData != null && machineData.Attrib.BaseData.IsNeedleBedGapAdjustable)
            {
                NbdPreProcessing(stateData, preProcessingAndErrorStatus, machineData, thisPu);

                if (preProcessingAndErrorStatus.Status.HasValue && preProcessingAndErrorStatus.Status != ProcessingAndErrorState.ProcessingStatus.Ok)
                {
                    return preProcessingAndErrorStatus;
                }
            }

            // After a full run Status is Ok, because OptimizeCycles set it and no later pass
            // failed.
            return preProcessingAndErrorStatus;
        }

        /// <summary>
        /// Removes empty rows which are not needed
        /// </summary>
        private static void PreProcessEmptyAndCombRows(int fromRowIndex, int toRowIndex, ITechnicStateData state)
        {
            // Removes the rows PatternDataAnalysis.IsThisAEmptyRowToRemove selects, moving the
            // range end along so it keeps pointing at the same last row.
            ITableRefSintralPrint tableSintralPrint = state.PatternProject.TableSintralPrint;
            for (int rowIndex = fromRowIndex; rowIndex <= toRowIndex; rowIndex++)
            {
                IRowData row = state.GetRowByIndex(rowIndex);
                if (row != null && PatternDataAnalysis.IsThisAEmptyRowToRemove(row, state, tableSintralPrint))
                {
                    // After removal the following rows move up by one, so the index steps back to
                    // look at the row now at this position, and the end shrinks by one.
                    state.RemoveRow(row);
                    // Removing the row just before the end stops the scan.
                    if (rowIndex == toRowIndex - 1)
                    {
                        break;
                    }
                    if (rowIndex > fromRowIndex)
                    {
                        rowIndex--;
                    }
                    toRowIndex--;
                }
            }
        }

        /// <summary>
        /// Checks the pattern for rows with more than one stitch length per needle bed
        /// </summary>
        private static void CheckPatternForNpj(int fromRowIndex, int toRowIndex, ITechnicStateData state, ProcessingAndErrorState preProcessingAndErrorStatus)
        {
            // Stops before toRowIndex. A row is checked only when a bed shows more than one stitch
            // length index entry.
            for (int rowIndex = fromRowIndex; rowIndex < toRowIndex; rowIndex++)
            {
                IRowData row = state.GetRowByIndex(rowIndex);
                INeedleDataStitchLengthIndexFront stitchLengthIndexFront = row.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront);
                INeedleDataStitchLengthIndexRear stitchLengthIndexRear = row.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear);
                IControlDataStitchLengthRear stitchLengthRear = row.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear);
                IControlDataStitchLengthFront stitchLengthFront = row.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront);

                if (stitchLengthIndexFront.Occurrences.Count() > 1 || stitchLengthIndexRear.Occurrences.Count() > 1)
                {
                    List<Key16> frontKeys = stitchLengthIndexFront.Occurrences.ToList();
                    List<Key16> rearKeys = stitchLengthIndexRear.Occurrences.ToList();

                    // an empty key is replaced by the stitch length of the row
                    if (frontKeys.Count <= 2)
                    {
                        // The replacement is done only when the bed has at most two entries.
                        // Example: front entries {empty, 5} with row stitch length 5 become {5}
                        // and pass. With row stitch length 7 they become {5, 7} and the row fails.
                        int emptyKeyIndex = frontKeys.FindIndex(key => key.Key == Key16.Empty.Key);
                        if (emptyKeyIndex >= 0)
                        {
                            frontKeys.RemoveAt(emptyKeyIndex);
                            if (stitchLengthFront.Key.HasValue && !frontKeys.Contains(stitchLengthFront.Key.Value))
                            {
                                frontKeys.Add(stitchLengthFront.Key.Value);
                            }
                        }
                    }

                    // The rear bed is treated the same way with the row's rear stitch length.
                    if (rearKeys.Count <= 2)
                    {
                        int emptyKeyIndex = rearKeys.FindIndex(key => key.Key == Key16.Empty.Key);
                        if (emptyKeyIndex >= 0)
                        {
                            rearKeys.RemoveAt(emptyKeyIndex);
                            if (stitchLengthRear.Key.HasValue && !rearKeys.Contains(stitchLengthRear.Key.Value))
                            {
                                rearKeys.Add(stitchLengthRear.Key.Value);
                            }
                        }
                    }

                    // More than one remaining key on either bed fails the pass with the row's
                    // RowId.
                    if (frontKeys.Count > 1 || rearKeys.Count > 1)
                    {
                        preProcessingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                        preProcessingAndErrorStatus.RowId = row.RowId;
                        preProcessingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_MachineCanNotKnitPts;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Checks the transfers from and to the additional needle beds
        /// </summary>
        private static void CheckAdditionalNeedeBedData(int fromRowIndex, int toRowIndex, ITechnicStateData state, ProcessUnitStrokePreProcess thisPu)
        {
            // Only the first direction warning of the run is reported; later rows are set to auto
            // without a message.
            bool warningAdded = false;
            // Starts at the second row because each row is compared with its predecessor, and
            // stops before toRowIndex; nextRow exists only when rowIndex < toRowIndex - 1.
            for (int rowIndex = fromRowIndex + 1; rowIndex < toRowIndex; rowIndex++)
            {
                IRowData nextRow = null;
                IRowData currentRow = state.GetRowByIndex(rowIndex);
                IRowData prevRow = state.GetRowByIndex(rowIndex - 1);
                if (rowIndex < toRowIndex - 1)
                {
                    nextRow = state.GetRowByIndex(rowIndex + 1);
                }

                // A transfer up to an additional bed in the previous row followed by a transfer
                // down in this row is the expected pair.
                if (currentRow.IsAnyAuxTransferDownInRow() && prevRow.IsAnyAuxTransferUpInRow())
                {
                    IControlDataCarriageDirection currentCarDir = currentRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                    IControlDataCarriageDirection prevCarDir = prevRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                    // Only explicit, non-default directions on both rows are compared.
                    if (currentCarDir.CarriageDirectionInstruction.HasValue && !currentRow.IsDefault(ControlDataKind.CarriageDirection) &&
                        prevCarDir.CarriageDirectionInstruction.HasValue && !prevRow.IsDefault(ControlDataKind.CarriageDirection))
                    {
                        // The current row must have a system direction; otherwise the pair is left
                        // alone.
                        if (currentCarDir.CarriageDirectionInstruction != CarriageDirection.LeftToRight &&
                            currentCarDir.CarriageDirectionInstruction != CarriageDirection.RightToLeft)
                        {
                            continue;
                        }

                        // When both rows go the same way, the current row's direction is set to
                        // auto so it is chosen later, and a warning is reported once.
                        if (currentCarDir.CarriageDirectionInstruction == prevCarDir.CarriageDirectionInstruction)
                        {
                            IControlDataCarriageDirectionRw currentCarDirW = currentRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
                            currentCarDirW.IsAuto = true;
                            currentRow.Set(ControlDataKind.CarriageDirection, currentCarDirW);
                            if (!warningAdded)
                            {
                                ProcessingAndErrorState warningState = new ProcessingAndErrorState();
                                warningState.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_CarriageDirectionInRowWithAdditionalTransferIgnoredWarning;
                                warningState.RowId = currentRow.RowId;
                                EvidenceMessage message = DependencyInjectionFactory.GetInstance<IProcessUnitStrokeGeneration>().BuildErrorMessage(state, warningState);
                                if (message != null)
                                {
                                    thisPu.AddMessage(message);
                                }
                                warningAdded = true;
                            }
                        }
                    }
                }
                else if (!currentRow.IsAnyAuxTransferDownInRow() && prevRow.IsAnyAuxTransferUpInRow())
                {
                    // A transfer up not followed by a transfer down in this row is an error. The
                    // check ends with the first such message, provided a message could be built.
                    ProcessingAndErrorState errorState = new ProcessingAndErrorState();
                    errorState.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_TransferFromAndToAddionalBedIsWrong;
                    errorState.RowId = currentRow.RowId;
                    EvidenceMessage message = DependencyInjectionFactory.GetInstance<IProcessUnitStrokeGeneration>().BuildErrorMessage(state, errorState);
                    if (message != null)
                    {
                        thisPu.AddMessage(message);
                        return;
                    }
                }
                else if (nextRow != null && !nextRow.IsAnyAuxTransferDownInRow() && currentRow.IsAnyAuxTransferUpInRow())
                {
                    // The same error arises when this row transfers up and the next row does not
                    // transfer down. The earlier branches take priority, so this one is only
                    // reached when the previous row had no transfer up.
                    ProcessingAndErrorState errorState = new ProcessingAndErrorState();
                    errorState.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_TransferFromAndToAddionalBedIsWrong;
                    errorState.RowId = currentRow.RowId;
                    EvidenceMessage message = DependencyInjectionFactory.GetInstance<IProcessUnitStrokeGeneration>().BuildErrorMessage(state, errorState);
                    if (message != null)
                    {
                        thisPu.AddMessage(message);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Resets clamp instructions which are not used with a collection clamp
        /// </summary>
        private static void CollectionClampPreProcessing(int fromRowIndex, int toRowIndex, ITechnicStateData state)
        {
            // For each row with carriers, toRowIndex excluded, clamp settings not used with a
            // collection clamp are reset to Undefined.
            for (int rowIndex = fromRowIndex; rowIndex < toRowIndex; rowIndex++)
            {
                IRowData row = state.GetRowByIndex(rowIndex);
                IControlDataYcsRw yarnCarriers = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                if (((ICollection<IControlDataYcRw>)yarnCarriers).Count != 0)
                {
                    bool yarnCarriersChanged = false;
                    foreach (IControlDataYcRw yarnCarrier in yarnCarriers)
                    {
                        if (false /* other version: yarnCarrier.Clamp == ClampInstruction.ToPositionClampPos_9 */ ||
                            false /* other version: yarnCarrier.Clamp == ClampInstruction.ToPositionClampPos_8 */ ||
                            false /* other version: yarnCarrier.Clamp == ClampInstruction.ToPositionClampPos_10 */)
                        {
                            yarnCarrier.Clamp = ClampInstruction.Undefined;
                            yarnCarriersChanged = true;
                        }
                    }
                    if (yarnCarriersChanged)
                    {
                        row.Set(ControlDataKind.Ycs, yarnCarriers);
                    }

                    // A clamp open instruction on the carrier preset is cleared whenever present;
                    // the preset is set back only when something changed.
                    IControlDataYcPresetRw ycPreset = row.GetOrDefault<IControlDataYcPreset>(ControlDataKind.YcPreset).GetWriteable();
                    bool ycPresetChanged = false;
                    if (ycPreset.ClampOpenInstruction.HasValue)
                    {
                        ycPreset.SetClampOpenInstruction(ClampInstruction.Undefined);
                        ycPresetChanged = true;
                    }
                    if (ycPreset.ClampInstruction.HasValue &&
                        false /* other version: ycPreset.ClampInstruction.Value == ClampInstruction.ToPositionClampPos_5 */)
                    {
                        ycPreset.SetClampInstruction(ClampInstruction.Undefined);
                        ycPresetChanged = true;
                    }
                    if (ycPresetChanged)
                    {
                        row.Set(ControlDataKind.YcPreset, ycPreset);
                    }
                }
            }
        }

        /// <summary>
        /// Checks if the first used yarn carrier of the pattern is an autarcic one
        /// </summary>
        private static bool IsAutarcYc(ITechnicStateData state)
        {
            // Resolves carriers the same way as AdfPreProcessing: low byte of the key, then a
            // technic color's assigned carrier.
            ITableRefYc tableYarnCarriers = state.SinglePattern.Order.TableYc;
            ITableRefTechnicColor tableTechnicColor = state.SinglePattern.Order.TableTechnicColor;
            Key16[] usedYarnCarriers = state.UsedYarnCarriers;
            foreach (Key16 yarnCarrier in usedYarnCarriers)
            {
                Key16 currentKey = (Key16)(ushort)(byte)yarnCarrier.Key;
                if (currentKey.GetTableColorType() == TableColorTypes.TechnicColor)
                {
                    ITableItemRefTechnicColor technicColor = tableTechnicColor[currentKey];
                    if (technicColor.AssignedYarnCarrierKey.Key == Key16.Empty.Key)
                    {
                        continue;
                    }
                    currentKey = technicColor.AssignedYarnCarrierKey;
                }
                // The answer comes from the first carrier that resolves to a table entry; later
                // carriers are not examined.
                if (currentKey.GetTableColorType() == TableColorTypes.YarnCarrierColor &&
                    tableYarnCarriers.ContainsKey(currentKey))
                {
                    YcType yarnCarrierType = tableYarnCarriers[currentKey].YarnCarrierType;
                    return yarnCarrierType == YcType.Autarkic ||
                           yarnCarrierType == YcType.AutarcWarp1Inch ||
                           yarnCarrierType == YcType.AutarcWarp2Inch ||
                           yarnCarrierType == YcType.AutarcWarpHole;
                }
            }
            // No used carrier resolves to the table.
            return false;
        }

        /// <summary>
        /// Sets the carriage direction of the first row
        /// </summary>
        private static void PreProcessFirstCarriageDirection(IStateDataBase state)
        {
            // Makes the pattern begin with a RightToLeft stroke.
            IRowData firstRow = state.Rows.First();
            IControlDataCarriageDirection carDir = firstRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
            // An auto direction on the first row is replaced by RightToLeft.
            if (carDir.IsAuto)
            {
                IControlDataCarriageDirectionRw carDirW = carDir.GetWriteable();
                carDirW.SetCarriageDirectionInstruction(CarriageDirection.RightToLeft);
                firstRow.Set(ControlDataKind.CarriageDirection, carDirW);
                return;
            }

            // An explicit LeftToRight first row gets an empty RightToLeft stroke inserted next to
            // it; any other explicit direction is left as it is.
            if (carDir.CarriageDirectionInstruction == CarriageDirection.LeftToRight)
            {
                InsertEmptyStroke(state, firstRow.RowIndex, false, CarriageDirection.RightToLeft);
            }
        }

        /// <summary>
        /// Sets the needle bed distance in every row
        /// </summary>
        private static void NbdPreProcessing(ITechnicStateData technicState, ProcessingAndErrorState preProcessingAndErrorStatus, IMachineData machineData, ProcessUnitStrokePreProcess thisPu)
        {
            // Carries a needle bed distance key down the rows so every row ends up with one.
            IControlDataNeedleBedDistance defaultNeedleBedDistance = technicState.DefaultControlData.Get<IControlDataNeedleBedDistance>(ControlDataKind.NeedleBedDistance);
            // Starts with the key of the default control data, or fixed key 2 when that has none.
            Key16 currentKey = defaultNeedleBedDistance.Key.HasValue ? defaultNeedleBedDistance.Key.Value : (Key16)2;
            for (int rowIndex = 0; rowIndex < technicState.NrOfRows; rowIndex++)
            {
                IRowData row = technicState.GetRowByIndex(rowIndex);
                IControlDataNeedleBedDistanceRw needleBedDistance = row.GetOrDefault<IControlDataNeedleBedDistance>(ControlDataKind.NeedleBedDistance).GetWriteable();
                // A row still on default data keeps its default key, or gets the carried one when
                // it has none, and is then written back; its key becomes the carried key.
                if (row.IsDefault(ControlDataKind.NeedleBedDistance))
                {
                    if (!needleBedDistance.Key.HasValue)
                    {
                        needleBedDistance.SetKey(currentKey);
                    }
                    currentKey = needleBedDistance.Key.Value;
                    row.Set(ControlDataKind.NeedleBedDistance, needleBedDistance);
                }
                else if (needleBedDistance.Key.HasValue)
                {
                    // An explicit key becomes the one carried to later rows.
                    currentKey = needleBedDistance.Key.Value;
                }
                else
                {
                    // An explicit entry without key takes the carried key. Example: row 0 explicit
                    // with key 3 and row 1 explicit without key, so row 1 gets 3.
                    needleBedDistance.SetKey(currentKey);
                    row.Set(ControlDataKind.NeedleBedDistance, needleBedDistance);
                }
            }
        }

        /// <summary>
        /// Removes pairs of rows in opposite directions which only contain actions of the special module
        /// </summary>
        internal static int RowOptimization(int fromRowIndex, int toRowIndex, ITechnicStateData stateData)
        {
            // Finds the module with the fixed region host id; when it is missing or unused,
            // nothing is removed and 0 is returned.
            KeKey16 moduleKey = KeKey16.Empty;
            foreach (IModuleRegionHost moduleRegionHost in stateData.SinglePattern.Order.PatternProject.ModuleCollection.ModuleRegionHosts)
            {
                if (moduleRegionHost.Id.Equals(Guid.Parse("29879013-34A6-4DF5-9CC9-E5CA055E9E54")))
                {
                    if (!stateData.UsedInformation.IsModuleUsed(((IRegionizedModuleData)moduleRegionHost.Module).Key))
                    {
                        break;
                    }
                    moduleKey = ((IRegionizedModuleData)moduleRegionHost.Module).Key;
                    break;
                }
            }

            if (moduleKey.Key == KeKey16.Empty.Key)
            {
                return 0;
            }

            List<IRowData> rowsToRemove = new List<IRowData>();
            // Pairing state: whether the row just looked at was a candidate, and that candidate's
            // direction and row.
            bool lastRowIsCandidate = false;
            CarriageDirection? lastCandidateDirection = null;
            IRowData lastCandidateRow = null;
            // Inclusive toRowIndex. Rows are only collected here and removed after the loop, so
            // indices stay valid during the scan.
            for (int rowIndex = fromRowIndex; rowIndex <= toRowIndex; rowIndex++)
            {
                bool isCandidate = false;
                IRowData row = stateData.GetRowByIndex(rowIndex);
                // Rows that are not knit rows, or are transfer or cast-off rows, skip the whole
                // block below and leave the pairing state as it is, so a candidate can pair with
                // the next candidate across them.
                bool hasOtherContent = !row.IsKnitRow || row.IsTransferRow || row.IsCastOffLoopSinkRow;
                bool hasAdfNeedleAction = false;
                if (!hasOtherContent)
                {
                    // Front and rear actions are scanned together; a Stitch or Tuck marks the row
                    // as having other content.
                    List<NeedleActionId> needleActions = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).Occurrences.ToList();
                    needleActions.AddRange(row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).Occurrences.ToList());
                    foreach (NeedleActionId needleAction in needleActions)
                    {
                        switch (needleAction)
                        {
                            // other version: case NeedleActionId.SysBotSinkerNockOver:
                            // other version: case NeedleActionId.KissNockOver:
                            // other version: case NeedleActionId.KissWeftXOverBack:
                            case NeedleActionId.Stitch:
                            case NeedleActionId.Tuck:
                            // other version: case NeedleActionId.PlainHalfDouble:
                            // other version: case NeedleActionId.RackingOnPlainFront:
                            // other version: case NeedleActionId.RackingOnTuck:
                            // other version: case NeedleActionId.KissWeftUnOverBack:
                            // other version: case NeedleActionId.KissWeftLrOverBack:
                            // other version: case NeedleActionId.RackingOnHalfDoubleFront:
                            // other version: case NeedleActionId.RackingOnHalfGaugePlainFront:
                            // other version: case NeedleActionId.KissWeftXUnWithoutSinkerSink:
                                hasOtherContent = true;
                                break;
                            // other version: case NeedleActionId.StitHoldFr:
                            // other version: case NeedleActionId.StitHoldBackNeedleFr:
                            // other version: case NeedleActionId.TransHold4Fr:
                                // other version: hasAdfNeedleAction = true;
                                // other version: break;
                        }
                        if (hasOtherContent)
                        {
                            break;
                        }
                    }

                    if (!hasOtherContent && hasAdfNeedleAction)
                    {
                        bool usesModule = false;
                        // Every needle's KeKey must be the module key; any other key counts as
                        // other content.
                        foreach (KeKey16 keKey in row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences)
                        {
                            if (keKey.Key == moduleKey.Key)
                            {
                                usesModule = true;
                            }
                            else
                            {
                                hasOtherContent = true;
                            }
                        }
                        if (!hasOtherContent && usesModule)
                        {
                            isCandidate = true;
                        }
                    }

                    CarriageDirection? direction = null;
                    bool isPairWithLastCandidate = false;
                    if (isCandidate)
                    {
                        IControlDataCarriageDirection carDir = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                        // An auto direction gives null and can never pair.
                        direction = carDir.IsAuto ? null : carDir.CarriageDirectionInstruction;
                        if (lastRowIsCandidate && lastCandidateDirection.HasValue && direction.HasValue)
                        {
                            // YCA directions count with their system direction, so LeftToRightYCA
                            // pairs with RightToLeft.
                            bool lastToRight = lastCandidateDirection == CarriageDirection.LeftToRight ||
                                               lastCandidateDirection == CarriageDirection.LeftToRightYCA;
                            bool lastToLeft = lastCandidateDirection == CarriageDirection.RightToLeft ||
                                              lastCandidateDirection == CarriageDirection.RightToLeftYCA;
                            bool currentToRight = direction == CarriageDirection.LeftToRight ||
                                                  direction == CarriageDirection.LeftToRightYCA;
                            bool currentToLeft = direction == CarriageDirection.RightToLeft ||
                                                 direction == CarriageDirection.RightToLeftYCA;

                            if ((lastToRight && currentToLeft) || (lastToLeft && currentToRight))
                            {
                                IControlDataYcs currentYcs = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
                                IControlDataYcs lastYcs = lastCandidateRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
                                bool sameYarnCarriers = currentYcs.Count == lastYcs.Count;
                                // When the carrier counts differ, sameYarnCarriers is false, so
                                // such rows never pair up. Carriers present in one list but
                                // missing from the other also block a pair when the counts match.
                                if (currentYcs.Count == lastYcs.Count)
                                {
                                    foreach (IControlDataYc currentRowKey in currentYcs)
                                    {
                                        if (lastYcs.FirstOrDefault(yc => yc.YcColorKey.Key == currentRowKey.YcColorKey.Key) == null)
                                        {
                                            sameYarnCarriers = false;
                                            break;
                                        }
                                    }
                                }
                                if (sameYarnCarriers)
                                {
                                    isPairWithLastCandidate = true;
                                }
                            }
                        }
                    }

                    // Both rows of the pair are queued and the state is cleared. With candidates
                    // going right, left and right, the first two are removed and the third starts
                    // a new pair.
                    if (isPairWithLastCandidate)
                    {
                        rowsToRemove.Add(lastCandidateRow);
                        rowsToRemove.Add(row);
                        lastRowIsCandidate = false;
                        lastCandidateDirection = null;
                        lastCandidateRow = null;
                    }
                    else
                    {
                        // A row that does not pair replaces the last candidate when it is a
                        // candidate itself, or clears the flag when it is not.
                        lastRowIsCandidate = isCandidate;
                        if (lastRowIsCandidate)
                        {
                            lastCandidateDirection = direction;
                            lastCandidateRow = row;
                        }
                    }
                }
            }

            // Counted before removal; the caller subtracts it from its range end.
            int nrOfRemovedRows = rowsToRemove.Count;
            foreach (IRowData rowToRemove in rowsToRemove)
            {
                stateData.RemoveRow(rowToRemove);
            }
            return nrOfRemovedRows;
        }

        /// <summary>
        /// Sorts consecutive clamp only rows by their carriage direction
        /// </summary>
        private static void PreOptimizeClampRows(ITechnicStateData technicState)
        {
            // Groups consecutive clamp-only rows and splits the groups where cycle keys change.
            // Each part is then sorted so that rows going in the direction of the last knitting
            // row before it come first.
            int nrOfRows = technicState.NrOfRows;
            List<Tuple<int, int>> clampRowRanges = new List<Tuple<int, int>>();
            // int.MinValue marks that no run is open.
            int firstClampRow = int.MinValue;
            int lastClampRow = int.MinValue;
            for (int rowIndex = 0; rowIndex < nrOfRows; rowIndex++)
            {
                if (IsAClampOnlyRow(technicState.GetRowByIndex(rowIndex)))
                {
                    if (firstClampRow == int.MinValue)
                    {
                        firstClampRow = rowIndex;
                        lastClampRow = rowIndex;
                    }
                    else
                    {
                        lastClampRow = rowIndex;
                    }
                }
                else if (firstClampRow != int.MinValue)
                {
                    // A run is handled when the first non-clamp row after it is reached, so a run
                    // that reaches the last row is not collected. Single-row runs are dropped.
                    if (lastClampRow > firstClampRow)
                    {
                        for (int i = firstClampRow + 1; i <= lastClampRow; i++)
                        {
                            // A change of cycle keys between neighbours closes the part before it,
                            // kept only with at least two rows, and starts a new part. Example:
                            // clamp rows 10 to 14 with a change between 12 and 13 give the parts
                            // 10..12 and 13..14.
                            if (!IdenticalRowCycles(technicState.GetRowByIndex(i - 1), technicState.GetRowByIndex(i)))
                            {
                                if (i > firstClampRow + 1)
                                {
                                    clampRowRanges.Add(new Tuple<int, int>(firstClampRow, i - 1));
                                }
                                firstClampRow = i;
                            }
                        }
                        if (lastClampRow > firstClampRow)
                        {
                            clampRowRanges.Add(new Tuple<int, int>(firstClampRow, lastClampRow));
                        }
                    }
                    firstClampRow = int.MinValue;
                    lastClampRow = int.MinValue;
                }
            }

            if (clampRowRanges.Any())
            {
                foreach (Tuple<int, int> clampRowRange in clampRowRanges)
                {
                    // find direction of the last knitting row before the range
                    CarriageDirection lastDirection = CarriageDirection.LeftToRight;
                    // Defaults to LeftToRight when no earlier row has a system direction; rows
                    // with other directions are skipped.
                    for (int rowIndex = clampRowRange.Item1 - 1; rowIndex >= 0; rowIndex--)
                    {
                        IControlDataCarriageDirection carDir = technicState.GetRowByIndex(rowIndex).GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                        if (carDir.CarriageDirectionInstruction.HasValue)
                        {
                            if (carDir.CarriageDirectionInstruction != CarriageDirection.LeftToRight &&
                                carDir.CarriageDirectionInstruction != CarriageDirection.RightToLeft)
                            {
                                continue;
                            }
                            lastDirection = carDir.CarriageDirectionInstruction.Value;
                            break;
                        }
                    }

                    // A bubble sort with one pass fewer than the range has rows, enough for every
                    // row to settle. Example with LeftToRight as last direction: R, L, R, L
                    // becomes L, L, R, R.
                    for (int pass = clampRowRange.Item1; pass < clampRowRange.Item2; pass++)
                    {
                        for (int rowIndex = clampRowRange.Item1; rowIndex < clampRowRange.Item2; rowIndex++)
                        {
                            IRowData currentRow = technicState.GetRowByIndex(rowIndex);
                            IRowData nextRow = technicState.GetRowByIndex(rowIndex + 1);
                            CarriageDirection? currentDirection = currentRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction;
                            CarriageDirection? nextDirection = nextRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction;
                            // Rows swap only when the next row differs from the current one and
                            // goes in the last direction, so rows of equal direction keep their
                            // order.
                            if (currentDirection != nextDirection && nextDirection == lastDirection)
                            {
                                technicState.ExchangeRows(rowIndex, rowIndex + 1);
                            }
                        }
                    }
                }
            }
        }

        private static bool IdenticalRowCycles(IRowData row1, IRowData row2)
        {
            // Exact comparison of cycle keys, unlike AreCyclesIdenticalOfRows: same count and
            // every key of the first row in the second. The IsAuto flags are not looked at.
            IControlDataCycles cyclesRow1 = row1.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
            IControlDataCycles cyclesRow2 = row2.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
            if (cyclesRow1.Keys.Length != cyclesRow2.Keys.Length)
            {
                return false;
            }
            foreach (Key16 key in cyclesRow1.Keys)
            {
                if (!cyclesRow2.Keys.Contains(key))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool IsAClampOnlyRow(IRowData row)
        {
            // A row qualifies when IsEmptyOrNANotRow is true, it has at least one carrier, and
            // every carrier moves to a clamp position.
            bool isClampOnlyRow = row.IsEmptyOrNANotRow;
            if (isClampOnlyRow)
            {
                IControlDataYcs ycs = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
                if (ycs.Any())
                {
                    foreach (IControlDataYc yc in ycs)
                    {
                        if (!yc.IsMovementToClampPos())
                        {
                            isClampOnlyRow = false;
                            break;
                        }
                    }
                }
                else
                {
                    isClampOnlyRow = false;
                }
            }
            return isClampOnlyRow;
        }

        /// <summary>
        /// Checks and corrects carriage directions, knitting systems and yarn carrier usage of the rows
        /// </summary>
        private static void PreProcessRowData(int fromRowIndex, int toRowIndex, ITechnicStateData technicState, ProcessingAndErrorState preProcessingAndErrorStatus, IMachineData machineData, ProcessUnitStrokePreProcess thisPu)
        {
            // Without configuration the row checks are skipped.
            IConfigurationData configuration = technicState.FindConfigurationData();
            if (configuration == null)
            {
                return;
            }

            // needle actions which count for the cast out width
            bool[] castOutNeedleActions = new bool[141];
            // Table indexed by needle action value for GetWidhtOfNeedleCastOut: every action
            // counts toward the cast-out width except the few cleared below.
            for (int i = 0; i < castOutNeedleActions.Length; i++)
            {
                castOutNeedleActions[i] = true;
            }
            castOutNeedleActions[0] = false;
            castOutNeedleActions[1] = false;
            castOutNeedleActions[2] = false;
            castOutNeedleActions[4] = false;
            castOutNeedleActions[131] = false;
            castOutNeedleActions[134] = false;
            castOutNeedleActions[135] = false;

            // Collected from the carrier table before the row loop: which inlay carrier types are
            // used and their keys, and whether a plating carrier has a used neighbour.
            bool usesQwYc = false;
            bool usesQYc = false;
            bool usesPlatingYcWithNeighbour = false;
            bool usesQtYc = false;
            bool qwWarningAdded = false;
            bool qtWarningAdded = false;
            List<Key16> qwYcKeys = new List<Key16>();
            List<Key16> qYcKeys = new List<Key16>();
            List<Key16> qtYcKeys = new List<Key16>();
            foreach (ITableItemRefYc yarnCarrier in technicState.SinglePattern.Order.TableYc)
            {
                // Only used carriers with a track above 0 are considered.
                if (yarnCarrier.Track > 0 && yarnCarrier.IsUsed)
                {
                    if (yarnCarrier.YarnCarrierType == YcType.InlayThreadQw)
                    {
                        usesQwYc = true;
                        qwYcKeys.Add(yarnCarrier.Key);
                    }
                    else if (yarnCarrier.YarnCarrierType == YcType.InlayThread)
                    {
                        usesQYc = true;
                        qYcKeys.Add(yarnCarrier.Key);
                    }
                    else if (yarnCarrier.YarnCarrierType == YcType.PlatingDoubleArms)
                    {
                        // A plating carrier on track 2 or higher has a neighbour when a used
                        // carrier sits on the track just below at the same base position.
                        if (yarnCarrier.Track > 1)
                        {
                            foreach (ITableItemRefYc otherYarnCarrier in technicState.SinglePattern.Order.TableYc)
                            {
                                if (otherYarnCarrier.Track == yarnCarrier.Track - 1 &&
                                    otherYarnCarrier.IsUsed &&
                                    yarnCarrier.BasePosition == otherYarnCarrier.BasePosition)
                                {
                                    usesPlatingYcWithNeighbour = true;
                                }
                            }
                        }
                    }
                    else if (yarnCarrier.YarnCarrierType == YcType.InlayThreadQt1 ||
                             yarnCarrier.YarnCarrierType == YcType.InlayThreadQt2 ||
                             yarnCarrier.YarnCarrierType == YcType.InlayThreadQt3)
                    {
                        usesQtYc = true;
                        qtYcKeys.Add(yarnCarrier.Key);
                    }
                }
            }

            // The warning is given only when all of these hold: no collection clamp, not every
            // second clamp only, fewer than two excluded right positions, and a distance below
            // 0.99 between clamp positions.
            if (usesPlatingYcWithNeighbour && configuration.UseClamp)
            {
                IMcAttribClampItem clampConfig = machineData.Attrib.Clamp.UsedConfig;
                if (!clampConfig.CollectionClamp &&
                    !clampConfig.UseOnlyEverySecondClamp &&
                    clampConfig.ExcludedPosRight.Length < 2 &&
                    clampConfig.DistanceBetweenClampPos < 0.99)
                {
                    ProcessingAndErrorState warningState = new ProcessingAndErrorState();
                    warningState.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_RowProcClampConfNotValidForPlatingYarnCarrier;
                    EvidenceMessage message = DependencyInjectionFactory.GetInstance<IProcessUnitStrokeGeneration>().BuildErrorMessage(technicState, warningState);
                    if (message != null)
                    {
                        thisPu.AddMessage(message);
                    }
                }
            }

            // Last system direction of a row with an explicit knitting system; it gives the
            // direction filled into the next row without direction after a YCA run.
            CarriageDirection lastDirection = CarriageDirection.LeftToRight;
            // On machines without autarkic carrier support every YCA direction is turned back into
            // a system direction below.
            bool isAutarcYcSupported = machineData != null && machineData.Attrib.SupportedYc.IsYcTypeAutarc;
            // Stops before toRowIndex.
            for (int rowIndex = fromRowIndex; rowIndex < toRowIndex; rowIndex++)
            {
                IRowData row = technicState.GetRowByIndex(rowIndex);
                IControlDataCarriageDirectionRw carDir = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection) as IControlDataCarriageDirectionRw;
                IControlDataKnittingSystem knittingSystem = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);

                // Only rows with an explicit, non-default direction go through these checks; a
                // knit row without one fails below.
                if (carDir.CarriageDirectionInstruction.HasValue && !row.IsDefault(ControlDataKind.CarriageDirection))
                {
                    CarriageDirection direction = carDir.CarriageDirectionInstruction.Value;
                    // A YCA direction stays only when the machine supports autarkic carriers, a
                    // knit row's cast-out width is at most 2, and the row is neither a transfer
                    // nor a cast-off row.
                    if (direction == CarriageDirection.LeftToRightYCA ||
                        direction == CarriageDirection.RightToLeftYCA ||
                        direction == CarriageDirection.VerticalKnittingPosYCA ||
                        direction == CarriageDirection.VerticalUpperPosYCA ||
                        direction == CarriageDirection.VerticalLowerPosYCA)
                    {
                        bool useAutarcDirection = true;
                        if (!isAutarcYcSupported)
                        {
                            useAutarcDirection = false;
                        }
                        if (useAutarcDirection && row.IsKnitRow && PatternDataAnalysis.GetWidhtOfNeedleCastOut(row, castOutNeedleActions) > 2)
                        {
                            useAutarcDirection = false;
                        }

                        // The fallback maps LeftToRightYCA to LeftToRight and every other YCA
                        // direction, the vertical ones included, to RightToLeft.
                        if (!useAutarcDirection || row.IsTransferRow || row.IsCastOffLoopSinkRow)
                        {
                            if (carDir.CarriageDirectionInstruction == CarriageDirection.LeftToRightYCA)
                            {
                                carDir.SetCarriageDirectionInstruction(CarriageDirection.LeftToRight);
                            }
                            else
                            {
                                carDir.SetCarriageDirectionInstruction(CarriageDirection.RightToLeft);
                            }
                            row.Set(ControlDataKind.CarriageDirection, carDir);
                        }

                        // An explicit S1 to S6 knitting system in a YCA row fails the run; the
                        // failure is reported below with the no-direction error.
                        if (knittingSystem.KnittingSystemInstruction.HasValue && !row.IsDefault(ControlDataKind.KnittingSystem))
                        {
                            IControlDataEnums.KnittingSystem knittingSystemValue = knittingSystem.KnittingSystemInstruction.Value;
                            if ((knittingSystemValue >= IControlDataEnums.KnittingSystem.S1 &&
                                 knittingSystemValue <= IControlDataEnums.KnittingSystem.S6) ||
                                false /* other version: knittingSystemValue == IControlDataEnums.KnittingSystem.Invalid */)
                            {
                                preProcessingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                            }
                        }

                        // When the row has an explicit stroke instruction, the rows from this one
                        // onward are scanned. The first row without direction gets the direction
                        // opposite to lastDirection, and the scan ends at the first row not in a
                        // horizontal YCA direction. Example: lastDirection LeftToRight, rows r and
                        // r+1 LeftToRightYCA, r+2 without direction, so r+2 gets RightToLeft.
                        if (!row.GetOrDefault<IControlDataStroke>(ControlDataKind.Stroke).IsAuto)
                        {
                            for (int nextRowIndex = rowIndex; nextRowIndex < toRowIndex; nextRowIndex++)
                            {
                                IRowData nextRow = technicState.GetRowByIndex(nextRowIndex);
                                IControlDataCarriageDirectionRw nextCarDir = nextRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
                                if (!nextCarDir.CarriageDirectionInstruction.HasValue)
                                {
                                    nextCarDir.SetCarriageDirectionInstruction(lastDirection != CarriageDirection.LeftToRight
                                        ? CarriageDirection.LeftToRight
                                        : CarriageDirection.RightToLeft);
                                    nextRow.Set(ControlDataKind.CarriageDirection, nextCarDir);
                                    break;
                                }
                                if (nextCarDir.CarriageDirectionInstruction != CarriageDirection.LeftToRightYCA &&
                                    nextCarDir.CarriageDirectionInstruction != CarriageDirection.RightToLeftYCA)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    else if (false /* other version: direction == CarriageDirection.Invalid */)
                    {
                        preProcessingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                    }
                    else if (knittingSystem.KnittingSystemInstruction.HasValue && !row.IsDefault(ControlDataKind.KnittingSystem))
                    {
                        // Rows with a non-YCA direction and an explicit knitting system update
                        // lastDirection.
                        lastDirection = direction;
                        if (false /* other version: knittingSystem.KnittingSystemInstruction == IControlDataEnums.KnittingSystem.ValueUnknown */ ||
                            false /* other version: knittingSystem.KnittingSystemInstruction == IControlDataEnums.KnittingSystem.ValueInvalid */)
                        {
                            preProcessingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                        }
                    }

                    // Every failure set in this block is reported with the same error number and
                    // the row's RowId.
                    if (preProcessingAndErrorStatus.Status == ProcessingAndErrorState.ProcessingStatus.Failed)
                    {
                        preProcessingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PreProcNoCarriageDirectionInKnitRow;
                        preProcessingAndErrorStatus.RowId = row.RowId;
                        preProcessingAndErrorStatus.ErrorParam = "";
                        return;
                    }
                }
                else if (row.IsKnitRow)
                {
                    // A knit row needs an explicit direction.
                    preProcessingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                    preProcessingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PreProcNoCarriageDirectionInKnitRow;
                    preProcessingAndErrorStatus.RowId = row.RowId;
                    preProcessingAndErrorStatus.ErrorParam = "";
                    return;
                }

                // check inlay yarn carriers
                if (usesQwYc | usesQYc | usesQtYc)
                {
                    // Qw and Qt weft carriers with an auto presser foot give one warning each for
                    // the whole pattern. A Q weft carrier with an explicit presser foot fails the
                    // run.
                    IControlDataYcs ycs = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
                    IControlDataPresserFootW presserFoot = row.GetOrDefault<IControlDataPresserFootW>(ControlDataKind.PresserFootW);
                    if (ycs.Count != 0)
                    {
                        foreach (IControlDataYc yc in ycs)
                        {
                            if (usesQwYc && !qwWarningAdded && yc.IsWeft && qwYcKeys.Contains(yc.YcColorKey) && presserFoot.IsAuto)
                            {
                                ProcessingAndErrorState warningState = new ProcessingAndErrorState();
                                warningState.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_QwWithWeftFunctionWithoutPresserFootUsage;
                                warningState.RowId = row.RowId;
                                EvidenceMessage message = DependencyInjectionFactory.GetInstance<IProcessUnitStrokeGeneration>().BuildErrorMessage(technicState, warningState);
                                if (message != null)
                                {
                                    thisPu.AddMessage(message);
                                }
                                qwWarningAdded = true;
                            }

                            if (usesQtYc && !qtWarningAdded && yc.IsWeft && qtYcKeys.Contains(yc.YcColorKey) && presserFoot.IsAuto)
                            {
                                ProcessingAndErrorState warningState = new ProcessingAndErrorState();
                                warningState.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_QtWithWeftFunctionWithoutPresserFootUsage;
                                warningState.RowId = row.RowId;
                                EvidenceMessage message = DependencyInjectionFactory.GetInstance<IProcessUnitStrokeGeneration>().BuildErrorMessage(technicState, warningState);
                                if (message != null)
                                {
                                    thisPu.AddMessage(message);
                                }
                                qtWarningAdded = true;
                            }

                            if (usesQYc && yc.IsWeft && qYcKeys.Contains(yc.YcColorKey) && !presserFoot.IsAuto)
                            {
                                preProcessingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                preProcessingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_YcTypeQnotCompatibleWithSinker;
                                preProcessingAndErrorStatus.RowId = row.RowId;
                                preProcessingAndErrorStatus.ErrorParam = "";
                                return;
                            }
                        }
                    }
                }

                // plush
                if (machineData.Attrib.Plush.IsAvailable && machineData.Attrib.Plush.IsEnabled)
                {
                    // With plush available and enabled, explicit S1 to S6 knitting systems are set
                    // to auto.
                    IControlDataKnittingSystemRw knittingSystemW = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).GetWriteable();
                    if (!knittingSystemW.IsAuto &&
                        knittingSystemW.KnittingSystemInstruction.HasValue &&
                        knittingSystemW.KnittingSystemInstruction.Value >= IControlDataEnums.KnittingSystem.S1 &&
                        knittingSystemW.KnittingSystemInstruction.Value <= IControlDataEnums.KnittingSystem.S6)
                    {
                        knittingSystemW.IsAuto = true;
                        row.Set(ControlDataKind.KnittingSystem, knittingSystemW);
                    }

                    if (carDir.CarriageDirectionInstruction.HasValue && !row.IsDefault(ControlDataKind.CarriageDirection))
                    {
                        IControlDataSystemFunction systemFunction = row.GetOrDefault<IControlDataSystemFunction>(ControlDataKind.SystemFunction);
                        if (systemFunction.SystemFunction.HasValue &&
                            false /* other version: systemFunction.SystemFunction.Value == SystemFunctionKind.Plush */)
                        {
                            INeedleDataNeedleActionRearRw needleActionsRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                            INeedleDataBaseRw<NeedleActionId> needleActionsRearW = needleActionsRear;
                            bool needleActionsChanged = false;

                            if (carDir.CarriageDirectionInstruction == CarriageDirection.LeftToRight)
                            {
                                if (false /* other version: needleActionsRear[0] == NeedleActionId.StitHoldFr */)
                                {
                                    needleActionsRearW[0] = NeedleActionId.Stitch;
                                    // other version: needleActionsRearW[1] = NeedleActionId.StitHoldFr;
                                    needleActionsChanged = true;
                                }
                                for (int i = 0; i < needleActionsRear.Length - 2; i++)
                                {
                                    if (false /* other version: needleActionsRear[i] == NeedleActionId.Hold */ && true /* other version: needleActionsRear[i + 2] != NeedleActionId.Hold */ &&
                                        (false /* other version: needleActionsRear[i + 1] == NeedleActionId.StitHoldFr */ ||
                                         false /* other version: needleActionsRear[i + 1] == NeedleActionId.StitHoldBackNeedleFr */ ||
                                         false /* other version: needleActionsRear[i + 1] == NeedleActionId.TransHold4Fr */))
                                    {
                                        needleActionsRearW[i + 1] = NeedleActionId.Stitch;
                                        // other version: needleActionsRearW[i + 2] = NeedleActionId.StitHoldFr;
                                        needleActionsChanged = true;
                                    }
                                }
                            }

                            if (carDir.CarriageDirectionInstruction == CarriageDirection.RightToLeft)
                            {
                                int lastNeedleIndex = needleActionsRear.Length - 1;
                                if (false /* other version: needleActionsRear[lastNeedleIndex] == NeedleActionId.StitHoldFr */)
                                {
                                    needleActionsRearW[lastNeedleIndex] = NeedleActionId.Stitch;
                                    // other version: needleActionsRearW[lastNeedleIndex - 1] = NeedleActionId.StitHoldFr;
                                    needleActionsChanged = true;
                                }
                                for (int i = lastNeedleIndex; i > 1; i--)
                                {
                                    if (false /* other version: needleActionsRear[i] == NeedleActionId.Hold */ && true /* other version: needleActionsRear[i - 2] != NeedleActionId.Hold */ &&
                                        (false /* other version: needleActionsRear[i - 1] == NeedleActionId.StitHoldFr */ ||
                                         false /* other version: needleActionsRear[i - 1] == NeedleActionId.StitHoldBackNeedleFr */ ||
                                         false /* other version: needleActionsRear[i - 1] == NeedleActionId.TransHold4Fr */))
                                    {
                                        needleActionsRearW[i - 1] = NeedleActionId.Stitch;
                                        // other version: needleActionsRearW[i - 2] = NeedleActionId.StitHoldFr;
                                        needleActionsChanged = true;
                                    }
                                }
                            }

                            if (needleActionsChanged)
                            {
                                row.Set(NeedleDataKind.NeedleActionRear, needleActionsRear);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the sintral print which moves the yarn carriers out at the end of the pattern
        /// </summary>
        private static void PreProcessSetS0YAtPatternEnd(ITechnicStateData technicState, IMachineData machineData)
        {
            // The target starts at the last row and moves up over the rows at the pattern end that
            // do not knit.
            int targetRowIndex = technicState.Rows.Last().RowIndex;
            int lastRowIndex = targetRowIndex;
            int firstRs17RowIndex = targetRowIndex;
            bool castOffRowFound = false;

            // Runs only with a configuration and with clamps in use.
            IConfigurationData configuration = technicState.FindConfigurationData();
            if (configuration == null)
            {
                return;
            }
            if (!configuration.UseClamp)
            {
                return;
            }

            // A devore one-system front or flex-ply cam modification suppresses the created
            // command below.
            bool hasSpecialSystemModification = false;
            if (machineData.Attrib.CamModification.HasAnyDevoreOneSystemModificationFront ||
                machineData.Attrib.CamModification.HasAnyFlexPlySystemModification)
            {
                hasSpecialSystemModification = true;
            }

            // find the first row of the pattern end without knitting
            for (int rowIndex = lastRowIndex; rowIndex >= 0; rowIndex--)
            {
                // The scan stops at a knit row or at a row with explicit carriers. Once a cast-off
                // row was seen, it also stops at the first row that is not a cast-off row.
                // Example: row 20 knits, 21 and 22 are cast-off rows, 23 is empty with auto
                // carriers, so the target becomes row 21.
                IRowData row = technicState.GetRowByIndex(rowIndex);
                if (row.IsKnitRow ||
                    !row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).IsAuto ||
                    castOffRowFound && !row.IsCastOffLoopSinkRow)
                {
                    break;
                }
                if (row.IsCastOffLoopSinkRow)
                {
                    castOffRowFound = true;
                }
                targetRowIndex = rowIndex;
            }

            // Walks up from the target while the rows are inside RS17; firstRs17RowIndex stays at
            // the last row when the target row is not inside.
            for (int rowIndex = targetRowIndex; rowIndex >= 0; rowIndex--)
            {
                if (!IsInsideRS17(technicState.GetRowByIndex(rowIndex), technicState.PatternProject.TableCycle))
                {
                    break;
                }
                firstRs17RowIndex = rowIndex;
            }

            if (targetRowIndex == technicState.Rows.Last().RowIndex)
            {
                IRowData lastRow = technicState.Rows.Last();
                IControlDataYcs ycs = lastRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
                bool isYcInClamp = false;
                foreach (IControlDataYc yc in ycs)
                {
                    if (false /* other version: yc.Clamp == ClampInstruction.ToPositionClampPos_1 */)
                    {
                        isYcInClamp = true;
                        break;
                    }
                }

                if (isYcInClamp)
                {
                    IRowData newRow = technicState.InsertRows(lastRow.RowIndex, 1, true, true, false)[0];
                    SetBaseNeedleDataAndCopyControlColumnDataFromReferenzToNewRow(lastRow, newRow, true, technicState);
                    IControlDataKnittingSystemRw knittingSystemW = newRow.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).GetWriteable();
                    // other version: knittingSystemW.SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem.Invalid);
                    newRow.Set(ControlDataKind.KnittingSystem, knittingSystemW);
                    IControlDataCarriageDirectionRw carDirW = newRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
                    carDirW.SetCarriageDirectionInstruction(CarriageDirection.LeftToRight);
                    newRow.Set(ControlDataKind.CarriageDirection, carDirW);
                    targetRowIndex = technicState.Rows.Last().RowIndex;
                }
            }

            // The sintral print goes on the target row found above.
            IRowData targetRow = technicState.GetRowByIndex(targetRowIndex);
            SintralExecutionDefinitionType executionDefinition = default;
            if (targetRowIndex == lastRowIndex)
            {
                // other version: executionDefinition = SintralExecutionDefinitionType.AfterRow;
            }
            else
            {
                // other version: executionDefinition = SintralExecutionDefinitionType.BeforeRow;
            }

            // An empty key at the end means no print is added.
            Key16 sintralPrintKey = Key16.Empty;
            // While clamping stays enabled after knit-in, a print entry with the fixed command and
            // this execution definition is reused, or created with the next free key. This needs
            // no collection clamp and no special cam modification; otherwise no print is added.
            // With clamping disabled after knit-in, a fixed key is used.
            if (!configuration.IsClampingDisableAfterKnitIn)
            {
                if (!machineData.Attrib.Clamp.UsedConfig.CollectionClamp && !hasSpecialSystemModification)
                {
                    string command = "S0Y W0";
                    foreach (ITableItemRefSintralPrint sintralPrint in technicState.PatternProject.TableSintralPrint)
                    {
                        if (sintralPrint.Command == command && sintralPrint.ExecutionDefinition == executionDefinition)
                        {
                            sintralPrintKey = sintralPrint.Key;
                            break;
                        }
                    }

                    if (sintralPrintKey.Key == Key16.Empty.Key)
                    {
                        ITableItemRefSintralPrint newSintralPrint = technicState.PatternProject.TableSintralPrint.CreateItem();
                        sintralPrintKey = newSintralPrint.Key = technicState.PatternProject.TableSintralPrint.GetNextFreeKey();
                        newSintralPrint.Command = command;
                        newSintralPrint.ExecutionDefinition = executionDefinition;
                        technicState.PatternProject.TableSintralPrint.Add(newSintralPrint);
                    }
                }
            }
            else if (false /* other version: executionDefinition == SintralExecutionDefinitionType.AfterRow */)
            {
                sintralPrintKey = (Key16)10049;
            }
            else
            {
                sintralPrintKey = (Key16)10050;
            }

            // The key is added once; a row already holding it is not written.
            if (sintralPrintKey.Key != Key16.Empty.Key)
            {
                IControlDataSintralPrintRw sintralPrintW = targetRow.GetOrDefault<IControlDataSintralPrint>(ControlDataKind.SintralPrint).GetWriteable();
                if (!sintralPrintW.Keys.Contains(sintralPrintKey))
                {
                    sintralPrintW.Add(sintralPrintKey);
                    targetRow.Set(ControlDataKind.SintralPrint, sintralPrintW);
                }
            }

            // The configured RS17 key goes on the row just before the RS17 block at the end. That
            // needs comb usage Comb or KnittingPieceTransition, clamping at cast-off, the comb
            // taken from a sintral print, the key in the table, and a block that starts after row
            // 1.
            if (configuration.CombUsage == CombUsage.Comb || configuration.CombUsage == CombUsage.KnittingPieceTransition)
            {
                if (configuration.IsClampingAtCastOff &&
                    configuration.UseCombFromSintralPrint &&
                    configuration.SintralPrintKeyRs17.Key != Key16.Empty.Key &&
                    firstRs17RowIndex > 1 &&
                    technicState.PatternProject.TableSintralPrint.ContainsKey(configuration.SintralPrintKeyRs17))
                {
                    IRowData rowBeforeRs17 = technicState.GetRowByIndex(firstRs17RowIndex - 1);
                    IControlDataSintralPrintRw sintralPrintW = rowBeforeRs17.GetOrDefault<IControlDataSintralPrint>(ControlDataKind.SintralPrint).GetWriteable();
                    if (!sintralPrintW.Keys.Contains(configuration.SintralPrintKeyRs17))
                    {
                        sintralPrintW.Add(configuration.SintralPrintKeyRs17);
                    }
                    // Set back even when the key was already there.
                    rowBeforeRs17.Set(ControlDataKind.SintralPrint, sintralPrintW);
                }
            }
        }

        /// <summary>
        /// Checks the carriage directions of cycles and the clamp directions of the yarn carriers
        /// </summary>
        private static void PreProcessCyclesAndClampDirection(ITechnicStateData technicState, ProcessingAndErrorState preProcessingAndErrorStatus)
        {
            // nrOfRows is passed by reference and grows with every empty stroke
            // CheckCycleDirection inserts, so the loop also reaches rows that were pushed down.
            int nrOfRows = technicState.NrOfRows;
            for (int rowIndex = 0; rowIndex < nrOfRows; rowIndex++)
            {
                // First pass: one-row cycles and cycles with equal explicit end directions get an
                // empty stroke in the opposite direction.
                CheckCycleDirection(technicState.GetRowByIndex(rowIndex), technicState, true, ref nrOfRows);
                if (preProcessingAndErrorStatus.Status == ProcessingAndErrorState.ProcessingStatus.Failed)
                {
                    return;
                }
            }

            // lastRowIndex is fixed from the grown count before the second pass.
            int lastRowIndex = nrOfRows - 1;
            for (int rowIndex = 0; rowIndex <= lastRowIndex; rowIndex++)
            {
                IRowData row = technicState.GetRowByIndex(rowIndex);
                IControlDataYcs ycs = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
                // Second pass: auto directions at cycle ends are filled, then every carrier moving
                // to a clamp must be going toward its own side.
                CheckCycleDirection(row, technicState, false, ref nrOfRows);
                // Read after CheckCycleDirection, so a direction it just filled is used.
                CarriageDirection? direction = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction;
                if (preProcessingAndErrorStatus.Status == ProcessingAndErrorState.ProcessingStatus.Failed)
                {
                    return;
                }

                foreach (IControlDataYc yc in ycs)
                {
                    if (yc.IsMovementToClampPos())
                    {
                        // Base positions L and LL are left carriers. A left carrier may only move
                        // to its clamp going RightToLeft or RightToLeftYCA, and every other
                        // carrier only going LeftToRight or LeftToRightYCA. Example: a carrier at
                        // base L moving to the clamp in a LeftToRight row fails.
                        bool isLeftYc = false;
                        if (technicState.SinglePattern.Order.TableYc[yc.YcColorKey].BasePosition == BasePosition.L ||
                            technicState.SinglePattern.Order.TableYc[yc.YcColorKey].BasePosition == BasePosition.LL)
                        {
                            isLeftYc = true;
                        }

                        if (isLeftYc &&
                            (direction == CarriageDirection.RightToLeft ||
                             direction == CarriageDirection.RightToLeftYCA))
                        {
                            continue;
                        }
                        if (!isLeftYc &&
                            (direction == CarriageDirection.LeftToRight ||
                             direction == CarriageDirection.LeftToRightYCA))
                        {
                            continue;
                        }

                        preProcessingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                        preProcessingAndErrorStatus.RowId = row.RowId;
                        preProcessingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_RowProcCannotClampGivenDirection;
                        return;
                    }
                }
            }

            IConfigurationData configuration = technicState.FindConfigurationData();
            if (configuration == null)
            {
                return;
            }

            // With clamping at cast-off, the rows next to a leading or trailing RS17 block get
            // fixed directions.
            if (configuration.IsClampingAtCastOff)
            {
                ProcessFirstAndLastRS17Cycle(technicState);
            }

            // Ranges of rows sharing a cycle key over the whole pattern, taken after the rows
            // above were inserted.
            List<ControlDataRange> columnRanges = (List<ControlDataRange>)technicState.GetControlDataRanges(ControlDataKind.Cycles, 0, technicState.NrOfRows);
            foreach (ControlDataRange range in columnRanges)
            {
                // Only cycles in the table whose behavior is none of the three switchable kinds
                // are checked.
                if (technicState.PatternProject.TableCycle.ContainsKey(range.Key) &&
                    technicState.PatternProject.TableCycle[range.Key].CycleBehavior != CycleBehaviorType.RowIndividualSwitchableRow &&
                    technicState.PatternProject.TableCycle[range.Key].CycleBehavior != CycleBehaviorType.RowAlternativleySwitchableRow &&
                    technicState.PatternProject.TableCycle[range.Key].CycleBehavior != CycleBehaviorType.RowSwitchableCycle)
                {
                    // check overlapping cycles
                    foreach (ControlDataRange otherRange in columnRanges)
                    {
                        // Two ranges fail when they overlap partially, one starting and ending
                        // before the other. Example: 5..10 and 8..15 fail at row 8. A range 8..10
                        // inside 5..15, or two ranges with the same start, are not flagged.
                        if (technicState.PatternProject.TableCycle.ContainsKey(otherRange.Key) &&
                            technicState.PatternProject.TableCycle[otherRange.Key].CycleBehavior != CycleBehaviorType.RowIndividualSwitchableRow &&
                            technicState.PatternProject.TableCycle[otherRange.Key].CycleBehavior != CycleBehaviorType.RowAlternativleySwitchableRow &&
                            technicState.PatternProject.TableCycle[otherRange.Key].CycleBehavior != CycleBehaviorType.RowSwitchableCycle &&
                            !ReferenceEquals(range, otherRange) &&
                            Math.Max(range.FromRow, otherRange.FromRow) <= Math.Min(range.ToRow, otherRange.ToRow) &&
                            range.FromRow < otherRange.FromRow &&
                            range.ToRow < otherRange.ToRow)
                        {
                            preProcessingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                            preProcessingAndErrorStatus.RowId = technicState.GetRowByIndex(Math.Max(range.FromRow, otherRange.FromRow)).RowId;
                            preProcessingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_CyclesOverlapping;
                            return;
                        }
                    }

                    // collect first and last positions of the yarn carriers in the cycle
                    Dictionary<Key16, YcCycleCheckPos> firstPositions = new Dictionary<Key16, YcCycleCheckPos>();
                    // For each carrier, first and last positions come from rows with a direction
                    // inside the range; the first is set once, the last is overwritten row by row.
                    Dictionary<Key16, YcCycleCheckPos> lastPositions = new Dictionary<Key16, YcCycleCheckPos>();
                    for (int rowIndex = range.FromRow; rowIndex <= range.ToRow; rowIndex++)
                    {
                        IRowData row = technicState.GetRowByIndex(rowIndex);
                        CarriageDirection? rowDirection = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction;
                        if (rowDirection.HasValue)
                        {
                            CarriageDirection direction = rowDirection.Value;
                            // YCA variants count as their system direction for entry and exit
                            // needles.
                            bool isToRight = direction == CarriageDirection.LeftToRight ||
                                             direction == CarriageDirection.LeftToRightYCA;
                            foreach (IControlDataYc yc in row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs))
                            {
                                if (!firstPositions.ContainsKey(yc.YcColorKey))
                                {
                                    YcCycleCheckPos firstPosition = new YcCycleCheckPos();
                                    firstPosition.carrDirection = direction;
                                    if (isToRight)
                                    {
                                        firstPosition.needlePos = yc.ColorPosLeftNeedle;
                                    }
                                    else
                                    {
                                        firstPosition.needlePos = yc.ColorPosRightNeedle;
                                    }
                                    firstPositions.Add(yc.YcColorKey, firstPosition);
                                }

                                int endNeedlePos;
                                if (isToRight)
                                {
                                    endNeedlePos = yc.ColorPosRightNeedle;
                                }
                                else
                                {
                                    endNeedlePos = yc.ColorPosLeftNeedle;
                                }

                                if (!lastPositions.ContainsKey(yc.YcColorKey))
                                {
                                    YcCycleCheckPos lastPosition = new YcCycleCheckPos();
                                    lastPosition.carrDirection = direction;
                                    lastPosition.needlePos = endNeedlePos;
                                    lastPosition.isInClamp = false /* other version: yc.Clamp == ClampInstruction.ToPositionClampPos_1 */;
                                    lastPosition.lastRowWithYcUid = row.RowId;
                                    lastPositions.Add(yc.YcColorKey, lastPosition);
                                }
                                else
                                {
                                    lastPositions[yc.YcColorKey].needlePos = endNeedlePos;
                                    lastPositions[yc.YcColorKey].isInClamp = false /* other version: yc.Clamp == ClampInstruction.ToPositionClampPos_1 */;
                                    lastPositions[yc.YcColorKey].lastRowWithYcUid = row.RowId;
                                    lastPositions[yc.YcColorKey].carrDirection = direction;
                                }
                            }
                        }
                    }

                    foreach (KeyValuePair<Key16, YcCycleCheckPos> firstPosition in firstPositions)
                    {
                        // Every carrier with a first position also has a last one, since both are
                        // set from the same row.
                        YcCycleCheckPos lastPosition = lastPositions[firstPosition.Key];
                        // A carrier whose first and last rows go the same way fails, unless that
                        // direction is a horizontal YCA one.
                        if (firstPosition.Value.carrDirection == lastPosition.carrDirection &&
                            firstPosition.Value.carrDirection != CarriageDirection.LeftToRightYCA &&
                            firstPosition.Value.carrDirection != CarriageDirection.RightToLeftYCA)
                        {
                            preProcessingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                            preProcessingAndErrorStatus.RowId = technicState.GetRowByIndex(range.ToRow).RowId;
                            preProcessingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_CyclesNoTourRunningsCarriageDirection;
                            return;
                        }

                        bool lastIsToRight = lastPosition.carrDirection == CarriageDirection.LeftToRight ||
                                             lastPosition.carrDirection == CarriageDirection.LeftToRightYCA;
                        bool lastIsToLeft = lastPosition.carrDirection == CarriageDirection.RightToLeft ||
                                            lastPosition.carrDirection == CarriageDirection.RightToLeftYCA;
                        bool firstIsToRight = firstPosition.Value.carrDirection == CarriageDirection.LeftToRight ||
                                              firstPosition.Value.carrDirection == CarriageDirection.LeftToRightYCA;
                        bool firstIsToLeft = firstPosition.Value.carrDirection == CarriageDirection.RightToLeft ||
                                             firstPosition.Value.carrDirection == CarriageDirection.RightToLeftYCA;

                        // Positions up to 2 needles apart pass this test. Further apart, the tour
                        // is valid when the last row goes right and ends right of the start, goes
                        // left and ends left of it, or when the first and last rows point opposite
                        // ways. Example: first LeftToRightYCA entering at 100 and last
                        // LeftToRightYCA ending at 90 fails.
                        if (firstPosition.Value.needlePos < lastPosition.needlePos - 2 ||
                            firstPosition.Value.needlePos > lastPosition.needlePos + 2)
                        {
                            bool positionIsValid = false;
                            if (lastIsToRight && lastPosition.needlePos > firstPosition.Value.needlePos)
                            {
                                positionIsValid = true;
                            }
                            if (lastIsToLeft && lastPosition.needlePos < firstPosition.Value.needlePos)
                            {
                                positionIsValid = true;
                            }
                            if (lastIsToLeft && firstIsToRight)
                            {
                                positionIsValid = true;
                            }
                            if (firstIsToLeft && lastIsToRight)
                            {
                                positionIsValid = true;
                            }

                            if (!positionIsValid)
                            {
                                preProcessingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                preProcessingAndErrorStatus.RowId = technicState.GetRowByIndex(range.ToRow).RowId;
                                preProcessingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_CyclesNoTourRunningsYcPostions;
                                // The parameters name the carrier by track and base position. They
                                // name the cycle by "RS" plus its RS index when that is above 0,
                                // otherwise by its counter name.
                                preProcessingAndErrorStatus.ErrorParam2 =
                                    technicState.SinglePattern.Order.TableYc[firstPosition.Key].Track.ToString() +
                                    technicState.SinglePattern.Order.TableYc[firstPosition.Key].BasePosition.ToString();
                                if (technicState.PatternProject.TableCycle[range.Key].RSIndex > 0)
                                {
                                    preProcessingAndErrorStatus.ErrorParam = "RS" + technicState.PatternProject.TableCycle[range.Key].RSIndex.ToString();
                                    return;
                                }
                                preProcessingAndErrorStatus.ErrorParam = technicState.PatternProject.TableCycle[range.Key].CounterName;
                                return;
                            }
                        }

                        if (lastPosition.isInClamp)
                        {
                            for (int rowIndex = range.FromRow - 1; rowIndex >= 0; rowIndex--)
                            {
                                IRowData row = technicState.GetRowByIndex(rowIndex);
                                if (row != null)
                                {
                                    foreach (IControlDataYc yc in row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs))
                                    {
                                        if (firstPosition.Key.Key == yc.YcColorKey.Key && true /* other version: yc.Clamp != ClampInstruction.ToPositionClampPos_1 */)
                                        {
                                            preProcessingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                            preProcessingAndErrorStatus.RowId = lastPosition.lastRowWithYcUid;
                                            preProcessingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_CyclesNoTourRunningsYcPostions;
                                            preProcessingAndErrorStatus.ErrorParam2 =
                                                technicState.SinglePattern.Order.TableYc[firstPosition.Key].Track.ToString() +
                                                technicState.SinglePattern.Order.TableYc[firstPosition.Key].BasePosition.ToString();
                                            if (technicState.PatternProject.TableCycle[range.Key].RSIndex > 0)
                                            {
                                                preProcessingAndErrorStatus.ErrorParam = "RS" + technicState.PatternProject.TableCycle[range.Key].RSIndex.ToString();
                                                return;
                                            }
                                            preProcessingAndErrorStatus.ErrorParam = technicState.PatternProject.TableCycle[range.Key].CounterName;
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ensures that a cycle starting in the given row begins and ends in opposite carriage directions
        /// </summary>
        private static void CheckCycleDirection(IRowData rowAct, ITechnicStateData technicState, bool preProcessingToCreateS0, ref int patternHeight)
        {
            // For each cycle that starts at this row, finds its last row and makes the two ends go
            // opposite ways, either by inserting an empty stroke or by filling auto directions,
            // depending on the flag.
            IControlDataCycles cycles = rowAct.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
            IControlDataCycles prevCycles = null;
            if (rowAct.RowIndex > 0)
            {
                prevCycles = technicState.GetRowByIndex(rowAct.RowIndex - 1).GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
            }

            foreach (Key16 cycleKey in cycles.Keys)
            {
                // Only row-individual and row-alternatively switchable cycles are skipped;
                // RowSwitchableCycle cycles are handled here too.
                if (technicState.PatternProject.TableCycle.ContainsKey(cycleKey) &&
                    technicState.PatternProject.TableCycle[cycleKey].CycleBehavior != CycleBehaviorType.RowIndividualSwitchableRow &&
                    technicState.PatternProject.TableCycle[cycleKey].CycleBehavior != CycleBehaviorType.RowAlternativleySwitchableRow)
                {
                    // A cycle starts here when the row is the first of the pattern or the previous
                    // row lacks the key.
                    if (rowAct.RowIndex <= 0 || prevCycles == null || !prevCycles.Keys.Contains(cycleKey))
                    {
                        // find last row of the cycle
                        IRowData lastCycleRow = rowAct;
                        // The end is the last row of the unbroken run carrying the key, bounded by
                        // patternHeight.
                        for (int rowIndex = rowAct.RowIndex + 1; rowIndex < patternHeight; rowIndex++)
                        {
                            IRowData row = technicState.GetRowByIndex(rowIndex);
                            if (!row.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).Keys.Contains(cycleKey))
                            {
                                break;
                            }
                            lastCycleRow = row;
                        }

                        IControlDataCarriageDirection firstCarDir = rowAct.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                        IControlDataCarriageDirection lastCarDir = lastCycleRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);

                        // In the first pass a one-row cycle gets an empty stroke, the row then
                        // following rowAct supplies the end direction, and patternHeight grows by
                        // one.
                        if (lastCycleRow.RowIndex == rowAct.RowIndex & preProcessingToCreateS0)
                        {
                            CreateEmptyStrokeInOppositeDirection(rowAct, technicState);
                            patternHeight = patternHeight + 1;
                            lastCarDir = technicState.GetRowByIndex(rowAct.RowIndex + 1).GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                        }
                        else if (!firstCarDir.IsAuto && !lastCarDir.IsAuto)
                        {
                            // With both ends explicit, different directions are accepted, and so
                            // is a cycle ending LeftToRight on the last row of the pattern;
                            // otherwise an empty opposite stroke is inserted at the last cycle
                            // row.
                            if (firstCarDir.CarriageDirectionInstruction != lastCarDir.CarriageDirectionInstruction)
                            {
                                continue;
                            }
                            if (lastCycleRow == technicState.LastRow &&
                                lastCarDir.CarriageDirectionInstruction == CarriageDirection.LeftToRight)
                            {
                                continue;
                            }
                            CreateEmptyStrokeInOppositeDirection(lastCycleRow, technicState);
                            patternHeight = patternHeight + 1;
                        }

                        // Only in the second pass: an auto end takes the direction opposite to the
                        // explicit one, and with both ends auto the first becomes RightToLeft and
                        // the last LeftToRight. For a one-row cycle with both auto the same row is
                        // set twice and ends up RightToLeft.
                        if (!preProcessingToCreateS0)
                        {
                            if (!firstCarDir.IsAuto && lastCarDir.IsAuto)
                            {
                                IControlDataCarriageDirectionRw lastCarDirW = lastCarDir.GetWriteable();
                                if (firstCarDir.CarriageDirectionInstruction == CarriageDirection.RightToLeft ||
                                    firstCarDir.CarriageDirectionInstruction == CarriageDirection.RightToLeftYCA)
                                {
                                    lastCarDirW.SetCarriageDirectionInstruction(CarriageDirection.LeftToRight);
                                }
                                else
                                {
                                    lastCarDirW.SetCarriageDirectionInstruction(CarriageDirection.RightToLeft);
                                }
                                lastCycleRow.Set(ControlDataKind.CarriageDirection, lastCarDirW);
                            }
                            else if (firstCarDir.IsAuto && !lastCarDir.IsAuto)
                            {
                                IControlDataCarriageDirectionRw firstCarDirW = firstCarDir.GetWriteable();
                                if (lastCarDir.CarriageDirectionInstruction == CarriageDirection.RightToLeft ||
                                    lastCarDir.CarriageDirectionInstruction == CarriageDirection.RightToLeftYCA)
                                {
                                    firstCarDirW.SetCarriageDirectionInstruction(CarriageDirection.LeftToRight);
                                }
                                else
                                {
                                    firstCarDirW.SetCarriageDirectionInstruction(CarriageDirection.RightToLeft);
                                }
                                rowAct.Set(ControlDataKind.CarriageDirection, firstCarDirW);
                            }
                            else if (firstCarDir.IsAuto && lastCarDir.IsAuto)
                            {
                                IControlDataCarriageDirectionRw firstCarDirW = firstCarDir.GetWriteable();
                                IControlDataCarriageDirectionRw lastCarDirW = lastCarDir.GetWriteable();
                                firstCarDirW.SetCarriageDirectionInstruction(CarriageDirection.RightToLeft);
                                lastCarDirW.SetCarriageDirectionInstruction(CarriageDirection.LeftToRight);
                                lastCycleRow.Set(ControlDataKind.CarriageDirection, lastCarDirW);
                                rowAct.Set(ControlDataKind.CarriageDirection, firstCarDirW);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inserts an empty stroke in the opposite carriage direction of the given row
        /// </summary>
        private static void CreateEmptyStrokeInOppositeDirection(IRowData rowAct, ITechnicStateData technicState)
        {
            // The row is inserted with the insert flag true and gets empty needle data plus the
            // reference row's control data, cycles included.
            IRowData newRow = technicState.InsertRows(rowAct.RowIndex, 1, true, false, false)[0];
            SetBaseNeedleDataAndCopyControlColumnDataFromReferenzToNewRow(rowAct, newRow, true, technicState);

            IControlDataKnittingSystemRw knittingSystemW = newRow.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).GetWriteable();
            // other version: knittingSystemW.SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem.Invalid);
            newRow.Set(ControlDataKind.KnittingSystem, knittingSystemW);

            // The opposite is RightToLeft only for a LeftToRight row; any other direction, YCA,
            // vertical or none, gives LeftToRight.
            CarriageDirection oppositeDirection =
                rowAct.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction == CarriageDirection.LeftToRight
                    ? CarriageDirection.RightToLeft
                    : CarriageDirection.LeftToRight;
            IControlDataCarriageDirectionRw carDirW = newRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
            carDirW.SetCarriageDirectionInstruction(oppositeDirection);
            newRow.Set(ControlDataKind.CarriageDirection, carDirW);
        }

        /// <summary>
        /// Checks if the system functions needed by the needle actions of a row can be combined
        /// </summary>
        private static void PreProcessNeedleActions(ITechnicStateData technicState, ProcessingAndErrorState preProcessingAndErrorStatus, IMachineData machineData)
        {
            // map[bed, function] marks which system functions each bed uses in the current row;
            // index 0 is the front bed and 1 the rear.
            bool[,] map = new bool[2, 19];
            // Combinations already accepted by the machine, so each distinct combination is
            // checked once per run.
            Dictionary<UInt64, bool> usedSystem = new Dictionary<UInt64, bool>();
            foreach (IRowData row in technicState.Rows)
            {
                bool weftUsefull = false;
                foreach (IControlDataYc yarnCarrier in row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs))
                {
                    if (yarnCarrier.IsWeft)
                    {
                        weftUsefull = true;
                        break;
                    }
                }
                // The map is cleared for every row.
                for (Byte i = 0; i < 2; i++)
                {
                    for (Byte j = 0; j <= 18; j++)
                    {
                        map[i, j] = false;
                    }
                }

                // usedSystemIndex counts the distinct functions of the row and picks the byte of
                // currentRowsCombination the next new function goes into.
                int usedSystemIndex = 0;
                UInt64 currentRowsCombination = 0;
                for (Byte i = 0; i <= 1; i++)
                {
                    List<NeedleActionId> needleActionsToCheck;
                    if (i == 0)
                    {
                        needleActionsToCheck = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).Occurrences.ToList();
                    }
                    else
                    {
                        needleActionsToCheck = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).Occurrences.ToList();
                    }

                    foreach (NeedleActionId needleAction in needleActionsToCheck)
                    {
                        switch (needleAction)
                        {
                            // other version: case NeedleActionId.SysBotSinkerNockOver:
                                // other version: if (!map[0, (byte)SysFunction.NockOver] && !map[1, (byte)SysFunction.NockOver])
                                // other version: {
                                    // Each newly used function is packed into the next byte of the
                                    // combination key. For example, NockOver first and PlainHolz
                                    // second give NockOver | (PlainHolz << 8). Orders that differ
                                    // give different keys.
                                    // other version: currentRowsCombination |= ((UInt64)SysFunction.NockOver << (8 * usedSystemIndex));
                                    // other version: usedSystemIndex++;
                                // other version: }
                                // other version: map[i, (byte)SysFunction.NockOver] = true;
                                // other version: break;
                            // other version: case NeedleActionId.KissWeftLrOverBack:
                                // other version: if (weftUsefull == false)
                                // other version: {
                                    // other version: preProcessingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                    // other version: preProcessingAndErrorStatus.RowId = row.RowId;
                                    // other version: preProcessingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_UsageOfWeftNeedleActionWithoutWeftOfYc;
                                    // other version: return;
                                // other version: }
                                // other version: break;
                            // other version: case NeedleActionId.TransHold4Lr:
                            // other version: case NeedleActionId.TransHold4X:
                            // other version: case NeedleActionId.TransHold4Un:
                            // other version: case NeedleActionId.TransHold4UnWithoutCarrTestOut:
                            // other version: case NeedleActionId.KissWeftUnOverBack:
                            // other version: case NeedleActionId.KissWeftXUnWithoutSinkerSink:
                                // other version: if (i == 0)
                                // other version: {
                                    // other version: if (!map[0, (byte)SysFunction.StCountAnschlagenWithVal])
                                    // other version: {
                                        // other version: currentRowsCombination |= ((UInt64)SysFunction.StCountAnschlagenWithVal << (8 * usedSystemIndex));
                                        // other version: usedSystemIndex++;
                                    // other version: }
                                    // other version: map[0, (byte)SysFunction.StCountAnschlagenWithVal] = true;
                                // other version: }
                                // other version: else
                                // other version: {
                                    // other version: if (!map[1, (byte)SysFunction.StCountAnschlagenSehrKurz])
                                    // other version: {
                                        // other version: currentRowsCombination |= ((UInt64)SysFunction.StCountAnschlagenSehrKurz << (8 * usedSystemIndex));
                                        // other version: usedSystemIndex++;
                                    // other version: }
                                    // other version: map[1, (byte)SysFunction.StCountAnschlagenSehrKurz] = true;
                                // other version: }
                                // other version: if (false /* other version: needleAction == NeedleActionId.KissWeftUnOverBack */
                                 // other version: || false /* other version: needleAction == NeedleActionId.KissWeftXUnWithoutSinkerSink */)
                                // other version: {
                                    // other version: if (weftUsefull == false)
                                    // other version: {
                                        // other version: preProcessingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                        // other version: preProcessingAndErrorStatus.RowId = row.RowId;
                                        // other version: preProcessingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_UsageOfWeftNeedleActionWithoutWeftOfYc;
                                        // other version: return;
                                    // other version: }
                                // other version: }
                                // other version: break;
                            // other version: case NeedleActionId.TransHold5Lr:
                            // other version: case NeedleActionId.TransHold5X:
                                // other version: if (i == 0)
                                // other version: {
                                    // other version: if (!map[0, (byte)SysFunction.StCountAnschlagenMitte])
                                    // other version: {
                                        // other version: currentRowsCombination |= ((UInt64)SysFunction.StCountAnschlagenMitte << (8 * usedSystemIndex));
                                        // other version: usedSystemIndex++;
                                    // other version: }
                                    // other version: map[0, (byte)SysFunction.StCountAnschlagenMitte] = true;
                                // other version: }
                                // other version: else
                                // other version: {
                                    // other version: if (!map[1, (byte)SysFunction.StCountAnschlagenAusschaltenVollTextloeschung])
                                    // other version: {
                                        // other version: currentRowsCombination |= ((UInt64)SysFunction.StCountAnschlagenAusschaltenVollTextloeschung << (8 * usedSystemIndex));
                                        // other version: usedSystemIndex++;
                                    // other version: }
                                    // other version: map[i, (byte)SysFunction.StCountAnschlagenAusschaltenVollTextloeschung] = true;
                                // other version: }
                                // other version: break;
                            // other version: case NeedleActionId.StitHoldLr:
                            // other version: case NeedleActionId.StitHoldBackNeedleLr:
                                // other version: if (i == 0)
                                // other version: {
                                    // other version: if (!map[0, (byte)SysFunction.TransferLr])
                                    // other version: {
                                        // other version: currentRowsCombination |= ((UInt64)SysFunction.TransferLr << (8 * usedSystemIndex));
                                        // other version: usedSystemIndex++;
                                    // other version: }
                                    // other version: map[i, (byte)SysFunction.TransferLr] = true;
                                // other version: }
                                // other version: else
                                // other version: {
                                    // other version: if (!map[1, (byte)SysFunction.TransferX])
                                    // other version: {
                                        // other version: currentRowsCombination |= ((UInt64)SysFunction.TransferX << (8 * usedSystemIndex));
                                        // other version: usedSystemIndex++;
                                    // other version: }
                                    // other version: map[1, (byte)SysFunction.TransferX] = true;
                                // other version: }
                                // other version: break;
                            case NeedleActionId.Stitch:
                            // other version: case NeedleActionId.RackingOnPlainFront: // Hebung
                            // other version: case NeedleActionId.RackingOnHalfGaugePlainFront: // Kurzhebung
                                if (!map[0, (byte)SysFunction.Stitch] && !map[1, (byte)SysFunction.Stitch])
                                {
                                    // A function adds to the key only the first time it appears on
                                    // either bed, but it is still marked for the bed it was found
                                    // on.
                                    currentRowsCombination |= ((UInt64)SysFunction.Stitch << (8 * usedSystemIndex));
                                    usedSystemIndex++;
                                }
                                map[i, (byte)SysFunction.Stitch] = true;
                                break;
                            case NeedleActionId.Tuck:
                            // other version: case NeedleActionId.RackingOnTuck: // Hebung
                                if (!map[0, (byte)SysFunction.Tuck] && !map[1, (byte)SysFunction.Tuck])
                                {
                                    currentRowsCombination |= ((UInt64)SysFunction.Tuck << (8 * usedSystemIndex));
                                    usedSystemIndex++;
                                }
                                map[i, (byte)SysFunction.Tuck] = true;
                                break;
                            // other version: case NeedleActionId.PlainHalfDouble:
                            // other version: case NeedleActionId.RackingOnHalfDoubleFront:
                                // other version: if (!map[0, (byte)SysFunction.PlainHalfDoubleLr] && !map[1, (byte)SysFunction.PlainHalfDoubleLr])
                                // other version: {
                                    // other version: currentRowsCombination |= ((UInt64)SysFunction.PlainHalfDoubleLr << (8 * usedSystemIndex));
                                    // other version: usedSystemIndex++;
                                // other version: }
                                // other version: map[i, (byte)SysFunction.PlainHalfDoubleLr] = true;
                                // other version: break;
                            // other version: case NeedleActionId.StitHoldFr:
                            // other version: case NeedleActionId.StitHoldBackNeedleFr:
                            // other version: case NeedleActionId.TransHold4Fr:
                                // other version: break;
                        }
                    }
                }

                // Check for wrong or unusefull system functions in a row
                if (currentRowsCombination != 0 && usedSystem.ContainsKey(currentRowsCombination) == false)
                {
                    // For a new combination, the distinct functions found on either bed, in map
                    // index order, are passed to the machine's combination check.
                    IList<SysFunction> values = new List<SysFunction>();
                    for (UInt32 i = 0; i < 2; i++)
                    {
                        for (UInt32 j = 0; j <= 18; j++)
                        {
                            if (map[i, j] == true && !values.Contains((SysFunction)j))
                            {
                                values.Add((SysFunction)j);
                            }
                        }
                    }
                    ReadOnlyCollection<SysFunction> combination = new ReadOnlyCollection<SysFunction>(values);
                    // Without machine data the combination counts as rejected and the run fails.
                    if ((machineData == null ? false : machineData.Attrib.SystemFunction.CheckSysFktKomb(combination)) == false)
                    {
                        preProcessingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                        preProcessingAndErrorStatus.RowId = row.RowId;
                        preProcessingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_RowProcInvalidCombinatioOfNeedleactions;
                        return;
                    }
                    // Accepted combinations are cached. A row without Stitch or Tuck gives key 0
                    // and is never checked.
                    usedSystem.Add(currentRowsCombination, true);
                }
            }
        }

        /// <summary>
        /// Check if row is within RS17. No other cycle instructions are allowed being in the same row.
        /// </summary>
        private static bool IsInsideRS17(IRowData row, ITableRefCycle tableCycle)
        {
            // True when any cycle key of the row is in the table with RS index 17.
            IControlDataCycles controlDataCyclesFirstRow = row.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
            foreach (Key16 currentKey in controlDataCyclesFirstRow.Keys)
            {
                if (tableCycle.ContainsKey(currentKey))
                {
                    if (tableCycle[currentKey].RSIndex.HasValue)
                    {
                        if (tableCycle[currentKey].RSIndex.Value == 17)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Takes assinged cycle key to wrap cycles which share a common range
        /// </summary>
        private static void OptimizeCycles(ITechnicStateData technicState, ProcessingAndErrorState preProcessingAndErrorStatus)
        {
            // For each non-switchable cycle whose first and last rows go the same system
            // direction, tries to move the cycle by one row: up onto the row before it, or down
            // onto the row after it.
            IEnumerable<ControlDataRange> columnDataRanges = technicState.GetControlDataRanges(ControlDataKind.Cycles, 0, technicState.NrOfRows);

            List<ControlDataRange> columnRanges = (List<ControlDataRange>)(columnDataRanges); // get rid of ToList because List will be serialized directly via Dalranix.Cps.System.IO.SerializationFormatter!!
            foreach (ControlDataRange o in columnRanges)
            {
                if (technicState.PatternProject.TableCycle.ContainsKey(o.Key) && technicState.PatternProject.TableCycle[o.Key].CycleBehavior != CycleBehaviorType.RowIndividualSwitchableRow
                            && technicState.PatternProject.TableCycle[o.Key].CycleBehavior != CycleBehaviorType.RowAlternativleySwitchableRow
                            && technicState.PatternProject.TableCycle[o.Key].CycleBehavior != CycleBehaviorType.RowSwitchableCycle)
                {
                    IRowData firstRow = technicState.GetRowByIndex(o.FromRow);
                    IRowData lastRow = technicState.GetRowByIndex(o.ToRow);

                    IControlDataCarriageDirection controlDataCarriageDirectionFirstRow = firstRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                    IControlDataCarriageDirection controlDataCarriageDirectionLastRow = lastRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);

                    if (controlDataCarriageDirectionFirstRow.CarriageDirectionInstruction.HasValue)
                    {
                        if (controlDataCarriageDirectionLastRow.CarriageDirectionInstruction.HasValue)
                        {
                            // Cycles whose ends differ, or whose shared direction is not a system
                            // one, are left alone.
                            if (controlDataCarriageDirectionFirstRow.CarriageDirectionInstruction.Value == controlDataCarriageDirectionLastRow.CarriageDirectionInstruction.Value)
                            {
                                if (controlDataCarriageDirectionFirstRow.CarriageDirectionInstruction.Value != CarriageDirection.LeftToRight
                                    && controlDataCarriageDirectionFirstRow.CarriageDirectionInstruction.Value != CarriageDirection.RightToLeft)
                                {
                                    continue;
                                }

                                // Needs two rows before the range. The cycle moves up when the two
                                // rows before it go different ways, or the earlier has no
                                // direction. The last row must also differ from the one before it,
                                // or that one has none. Finally, the row before the range must
                                // match the last row apart from this cycle.
                                if (o.FromRow > 1)
                                {
                                    IRowData preFirstRow = technicState.GetRowByIndex(o.FromRow - 1);
                                    IRowData prePreFirstRow = technicState.GetRowByIndex(o.FromRow - 2);
                                    IRowData preLastRow = technicState.GetRowByIndex(o.ToRow - 1);
                                    IControlDataCarriageDirection controlDataCarriageDirectionPreFirstRow = preFirstRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                                    IControlDataCarriageDirection controlDataCarriageDirectionPrePreFirstRow = prePreFirstRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                                    IControlDataCarriageDirection controlDataCarriageDirectionPreLastRow = preLastRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                                    if ((!controlDataCarriageDirectionPrePreFirstRow.CarriageDirectionInstruction.HasValue ||
                                        (controlDataCarriageDirectionPreFirstRow.CarriageDirectionInstruction.HasValue && controlDataCarriageDirectionPreFirstRow.CarriageDirectionInstruction.Value != controlDataCarriageDirectionPrePreFirstRow.CarriageDirectionInstruction.Value)))
                                    {
                                        if ((!controlDataCarriageDirectionPreLastRow.CarriageDirectionInstruction.HasValue ||
                                            controlDataCarriageDirectionLastRow.CarriageDirectionInstruction.Value !=
                                            controlDataCarriageDirectionPreLastRow.CarriageDirectionInstruction.Value) &&
                                            AreRowsIdentical(preFirstRow, lastRow, o.Key))
                                        {
                                            IControlDataCyclesRw preCyclesFirstRow = preFirstRow.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).GetWriteable();
                                            IControlDataCyclesRw cyclesSecondRow = lastRow.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).GetWriteable();
                                            // The row before the range gains the key and the last
                                            // row loses it, and a last row left without keys
                                            // becomes auto. Example: range 4..7 with row 3
                                            // matching row 7 becomes 3..6.
                                            preCyclesFirstRow.Add(o.Key);
                                            cyclesSecondRow.Remove(o.Key);
                                            if (!cyclesSecondRow.Keys.Any())
                                            {
                                                cyclesSecondRow.IsAuto = true;
                                            }
                                            preFirstRow.Set(ControlDataKind.Cycles, preCyclesFirstRow);
                                            lastRow.Set(ControlDataKind.Cycles, cyclesSecondRow);
                                            // A cycle moved up is not tried in the other
                                            // direction.
                                            continue;
                                        }
                                    }
                                }
                                // Needs two rows after the range. The cycle moves down when the
                                // row before the range goes the other way than the first row, or
                                // has no direction. The two rows after the range must go different
                                // ways, or the later has none. Finally, the first row must match
                                // the row after the range.
                                if (o.ToRow < technicState.NrOfRows - 2)
                                {
                                    IRowData preLastRow = technicState.GetRowByIndex(o.ToRow + 1);
                                    IRowData prePreLastRow = technicState.GetRowByIndex(o.ToRow + 2);
                                    IRowData preFirstRow = technicState.GetRowByIndex(o.FromRow - 1);
                                    IControlDataCarriageDirection controlDataCarriageDirectionPreLastRow = preLastRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                                    IControlDataCarriageDirection controlDataCarriageDirectionPrePreLastRow = prePreLastRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                                    IControlDataCarriageDirection controlDataCarriageDirectionPreFirstRow = preFirstRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                                    if (controlDataCarriageDirectionPreFirstRow.CarriageDirectionInstruction.HasValue)
                                    {
                                        if (controlDataCarriageDirectionPreFirstRow.CarriageDirectionInstruction.Value == controlDataCarriageDirectionFirstRow.CarriageDirectionInstruction.Value)
                                        {
                                            continue;
                                        }
                                    }
                                    if (controlDataCarriageDirectionPrePreLastRow.CarriageDirectionInstruction.HasValue)
                                    {
                                        if (!controlDataCarriageDirectionPreLastRow.CarriageDirectionInstruction.HasValue)
                                        {
                                            continue;
                                        }
                                        if (controlDataCarriageDirectionPreLastRow.CarriageDirectionInstruction.Value == controlDataCarriageDirectionPrePreLastRow.CarriageDirectionInstruction.Value)
                                        {
                                            continue;
                                        }
                                    }
                                    if (AreRowsIdentical(firstRow, preLastRow, o.Key))
                                    {
                                        IControlDataCyclesRw cyclesFirstRow = firstRow.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).GetWriteable();
                                        IControlDataCyclesRw nextCyclesFirstRow = preLastRow.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).GetWriteable();
                                        // The row after the range gains the key and the first row
                                        // loses it. Example: range 4..7 with row 4 matching row 8
                                        // becomes 5..8.
                                        nextCyclesFirstRow.Add(o.Key);
                                        cyclesFirstRow.Remove(o.Key);
                                        if (!cyclesFirstRow.Keys.Any())
                                        {
                                            cyclesFirstRow.IsAuto = true;
                                        }
                                        preLastRow.Set(ControlDataKind.Cycles, nextCyclesFirstRow);
                                        firstRow.Set(ControlDataKind.Cycles, cyclesFirstRow);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Ok is set after every run, whatever was changed.
            preProcessingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Ok;
        }

        /// <summary>
        /// Tells whether two rows knit the same apart from one cycle key. Direction, needle actions
        /// and carrier keys per needle on both beds, the other cycle keys, sintral prints, comb,
        /// stroke, racking, take-down and stitch lengths must all match.
        /// </summary>
        private static bool AreRowsIdentical(IRowData rowFirst, IRowData rowSecond, Key16 currentCycleToProzess)
        {
            // carrige direction
            IControlDataCarriageDirection controlDataCarriageDirectionRowFirst = rowFirst.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
            IControlDataCarriageDirection controlDataCarriageDirectionRowSecond = rowSecond.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);

            // Both rows need an explicit, equal direction.
            if (!controlDataCarriageDirectionRowFirst.CarriageDirectionInstruction.HasValue ||
                !controlDataCarriageDirectionRowSecond.CarriageDirectionInstruction.HasValue ||
                controlDataCarriageDirectionRowFirst.CarriageDirectionInstruction.Value != controlDataCarriageDirectionRowSecond.CarriageDirectionInstruction.Value)
            {
                return false;
            }

            // needle actions and y.assignments
            INeedleDataNeedleActionRear needleDataNeedleActionRearRowFirst = rowFirst.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
            INeedleDataYcDefinitionColorKeyRear needleDataYcDefinitionRearRowFirst = rowFirst.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear);
            INeedleDataNeedleActionFront needleDataNeedleActionFrontRowFirst = rowFirst.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
            INeedleDataYcDefinitionColorKeyFront needleDataYcDefinitionFrontRowFirst = rowFirst.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront);
            INeedleDataNeedleActionRear needleDataNeedleActionRearRowSecond = rowSecond.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
            INeedleDataYcDefinitionColorKeyRear needleDataYcDefinitionRearRowSecond = rowSecond.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear);
            INeedleDataNeedleActionFront needleDataNeedleActionFrontRowSecond = rowSecond.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
            INeedleDataYcDefinitionColorKeyFront needleDataYcDefinitionFrontRowSecond = rowSecond.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront);

            // Needles are compared up to the rear bed length of the first row, on both beds and
            // for the carrier color keys.
            for (int i = 0; i < needleDataNeedleActionRearRowFirst.Length; i++)
            {
                if (needleDataNeedleActionRearRowFirst[i] != needleDataNeedleActionRearRowSecond[i])
                {
                    return false;
                }

                if (needleDataYcDefinitionRearRowFirst[i].Key != needleDataYcDefinitionRearRowSecond[i].Key)
                {
                    return false;
                }

                if (needleDataNeedleActionFrontRowFirst[i] != needleDataNeedleActionFrontRowSecond[i])
                {
                    return false;
                }

                if (needleDataYcDefinitionFrontRowFirst[i].Key != needleDataYcDefinitionFrontRowSecond[i].Key)
                {
                    return false;
                }
            }

            // cycles
            IControlDataCycles controlDataCyclesRowFirst = rowFirst.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
            IControlDataCycles controlDataCyclesRowSecond = rowSecond.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);

            // Cycle keys are compared both ways, ignoring the cycle being moved.
            foreach (Key16 cycleKey in controlDataCyclesRowFirst.Keys)
            {
                if (cycleKey.Key != currentCycleToProzess.Key && !controlDataCyclesRowSecond.Keys.Contains(cycleKey))
                {
                    return false;
                }
            }

            foreach (Key16 cycleKey in controlDataCyclesRowSecond.Keys)
            {
                if (cycleKey.Key != currentCycleToProzess.Key && !controlDataCyclesRowFirst.Keys.Contains(cycleKey))
                {
                    return false;
                }
            }

            // sintral prints
            IControlDataSintralPrint controlDataSintralPrintRowFirst = rowFirst.GetOrDefault<IControlDataSintralPrint>(ControlDataKind.SintralPrint);
            IControlDataSintralPrint controlDataSintralPrintRowSecond = rowSecond.GetOrDefault<IControlDataSintralPrint>(ControlDataKind.SintralPrint);

            // The auto and default flags of the sintral prints must match before their keys are
            // compared.
            if (controlDataSintralPrintRowFirst.IsAuto != controlDataSintralPrintRowSecond.IsAuto ||
                rowFirst.IsDefault(ControlDataKind.SintralPrint) != rowSecond.IsDefault(ControlDataKind.SintralPrint))
            {
                return false;
            }

            if (controlDataSintralPrintRowFirst.IsAuto == false && rowFirst.IsDefault(ControlDataKind.SintralPrint) == false)
            {
                // Zero keys are ignored; each list must contain every key of the other.
                IEnumerable<Key16> processValueProductKeysFirst = controlDataSintralPrintRowFirst.Keys.Where(key => key.Key != 0);
                IEnumerable<Key16> processValueProductKeysSecond = controlDataSintralPrintRowSecond.Keys.Where(key => key.Key != 0);

                // Each array is checked against the other in both directions, so which name holds
                // which row's keys does not change the result.
                Key16[] keysFirst = processValueProductKeysSecond as Key16[] ?? processValueProductKeysSecond.ToArray();
                Key16[] keysSecond = processValueProductKeysFirst as Key16[] ?? processValueProductKeysFirst.ToArray();

                foreach (var key in keysSecond)
                {
                    if (!keysFirst.Contains(key))
                    {
                        return false;
                    }
                }
                foreach (var key in keysFirst)
                {
                    if (!keysSecond.Contains(key))
                    {
                        return false;
                    }
                }
            }

            // comb
            IControlDataComb controlDataCombFirstRow = rowFirst.GetOrDefault<IControlDataComb>(ControlDataKind.Comb);
            IControlDataComb controlDataCombSecondRow = rowSecond.GetOrDefault<IControlDataComb>(ControlDataKind.Comb);

            // Comb: only the auto and default flags are compared.
            if (controlDataCombSecondRow.IsAuto != controlDataCombFirstRow.IsAuto
                || rowFirst.IsDefault(ControlDataKind.Comb) != rowSecond.IsDefault(ControlDataKind.Comb))
            {
                return false;
            }

            // stroke
            IControlDataStroke controlDataStrokeFirstRow = rowFirst.GetOrDefault<IControlDataStroke>(ControlDataKind.Stroke);
            IControlDataStroke controlDataStrokeSecondRow = rowSecond.GetOrDefault<IControlDataStroke>(ControlDataKind.Stroke);

            // Stroke: the auto flags, whether a value is present and the value itself must match.
            if (!(controlDataStrokeFirstRow.IsAuto == controlDataStrokeSecondRow.IsAuto &&
                (controlDataStrokeFirstRow.StrokeInstruction.HasValue == controlDataStrokeSecondRow.StrokeInstruction.HasValue) &&
                (!controlDataStrokeFirstRow.StrokeInstruction.HasValue || (controlDataStrokeFirstRow.StrokeInstruction.HasValue &&
                 controlDataStrokeFirstRow.StrokeInstruction.Value == controlDataStrokeSecondRow.StrokeInstruction.Value))))
            {
                return false;
            }

            // racking
            var controlDataRackingFirstRow = rowFirst.GetOrDefault(ControlDataKind.RackingRearValue) as IControlDataRackingRearValue;
            var controlDataRackingSecondRow = rowSecond.GetOrDefault(ControlDataKind.RackingRearValue) as IControlDataRackingRearValue;
            // Racking: both rows must lack the data or both have it, with equal presence of a
            // value and an equal value.
            if (!(controlDataRackingFirstRow == null == (controlDataRackingSecondRow == null)))
            {
                return false;
            }
            if (controlDataRackingFirstRow != null &&
                (controlDataRackingFirstRow.Value.HasValue != controlDataRackingSecondRow.Value.HasValue ||
                (controlDataRackingFirstRow.Value.HasValue &&
                controlDataRackingFirstRow.Value.Value != controlDataRackingSecondRow.Value.Value)))
            {
                return false;
            }

            // takedown
            IControlDataTakeDownMain controlDataTakeDownFirstRow = rowFirst.GetOrDefault<IControlDataTakeDownMain>(ControlDataKind.TakeDownMain);
            IControlDataTakeDownMain controlDataTakeDownSecondRow = rowSecond.GetOrDefault<IControlDataTakeDownMain>(ControlDataKind.TakeDownMain);
            // Take-down and the two stitch lengths compare key presence and key value.
            if ((controlDataTakeDownFirstRow.Key.HasValue != controlDataTakeDownSecondRow.Key.HasValue) ||
                (controlDataTakeDownFirstRow.Key.HasValue &&
                 controlDataTakeDownSecondRow.Key.HasValue &&
                controlDataTakeDownFirstRow.Key.Value.Key != controlDataTakeDownSecondRow.Key.Value.Key))
            {
                return false;
            }

            // stitch length - front
            IControlDataStitchLengthFront controlDataStitchLengthFrontFirstRow = rowFirst.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront);
            IControlDataStitchLengthFront controlDataStitchLengthFrontSecondRow = rowSecond.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront);
            if ((controlDataStitchLengthFrontFirstRow.Key.HasValue != controlDataStitchLengthFrontSecondRow.Key.HasValue) ||
                (controlDataStitchLengthFrontFirstRow.Key.HasValue &&
                 controlDataStitchLengthFrontSecondRow.Key.HasValue &&
                controlDataStitchLengthFrontFirstRow.Key.Value.Key != controlDataStitchLengthFrontSecondRow.Key.Value.Key))
            {
                return false;
            }

            // stitch length - rear
            IControlDataStitchLengthRear controlDataStitchLengthRearFirstRow = rowFirst.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear);
            IControlDataStitchLengthRear controlDataStitchLengthRearSecondRow = rowSecond.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear);
            if ((controlDataStitchLengthRearFirstRow.Key.HasValue != controlDataStitchLengthRearSecondRow.Key.HasValue) ||
                (controlDataStitchLengthRearFirstRow.Key.HasValue &&
                 controlDataStitchLengthRearSecondRow.Key.HasValue &&
                controlDataStitchLengthRearFirstRow.Key.Value.Key != controlDataStitchLengthRearSecondRow.Key.Value.Key))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// When the first or last row lies in RS17, the row next to that block is made to go
        /// RightToLeft at the start or LeftToRight at the end. A missing direction is set, and
        /// another direction gets an empty stroke inserted.
        /// </summary>
        private static void ProcessFirstAndLastRS17Cycle(ITechnicStateData technicState)
        {
            IRowData firstRow = technicState.GetRowByIndex(0);
            IRowData lastRow = technicState.GetRowByIndex(technicState.NrOfRows - 1);

            bool firstRowContainsRS17 = IsInsideRS17(firstRow, technicState.PatternProject.TableCycle);
            bool lastRowContainsRS17 = IsInsideRS17(lastRow, technicState.PatternProject.TableCycle);

            if (!firstRowContainsRS17 && !lastRowContainsRS17)
            {
                return;
            }

            // The end is handled before the start; rows inserted near the end leave the lower
            // indices used for the start unchanged.
            if (lastRowContainsRS17)
            {
                // Walks up from the second-to-last row past the trailing RS17 rows.
                int preLastRowIndex = technicState.NrOfRows - 2;
                IRowData preLastRow = null;
                while (preLastRowIndex >= 0)
                {
                    preLastRow = technicState.GetRowByIndex(preLastRowIndex);
                    if (IsInsideRS17(preLastRow, technicState.PatternProject.TableCycle))
                    {
                        preLastRowIndex--;
                        continue;
                    }
                    break;
                }

                // Null only when the pattern has fewer than two rows.
                if (preLastRow != null)
                {
                    CarriageDirection? carDir = preLastRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction;

                    // A row already going LeftToRight needs nothing. Another explicit direction
                    // gets an empty LeftToRight stroke inserted with the insert flag true. A row
                    // without direction is set to LeftToRight.
                    if (carDir.HasValue && carDir.Value == CarriageDirection.LeftToRight)
                    {
                        // All Ok
                    }
                    else if (carDir.HasValue)
                    {
                        InsertEmptyStroke(technicState, preLastRowIndex, true, CarriageDirection.LeftToRight);
                    }
                    else
                    {
                        IControlDataCarriageDirectionRw carDirection = preLastRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
                        carDirection.SetCarriageDirectionInstruction(CarriageDirection.LeftToRight);
                        preLastRow.Set(ControlDataKind.CarriageDirection, carDirection);
                    }
                }
            }

            if (firstRowContainsRS17)
            {
                // Walks down from row 1 past the leading RS17 rows, stopping before the last row;
                // when the search runs out, row is the last row it examined.
                int rowIndex = 1;
                IRowData row = null;
                while (rowIndex < technicState.NrOfRows - 1)
                {
                    row = technicState.GetRowByIndex(rowIndex);
                    if (IsInsideRS17(row, technicState.PatternProject.TableCycle))
                    {
                        rowIndex++;
                        continue;
                    }
                    break;
                }

                if (row != null)
                {
                    CarriageDirection? carDir = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction;

                    // Same rule with RightToLeft, inserting with the insert flag false.
                    if (carDir.HasValue && carDir.Value == CarriageDirection.RightToLeft)
                    {
                        // All Ok
                    }
                    else if (carDir.HasValue)
                    {
                        InsertEmptyStroke(technicState, rowIndex, false, CarriageDirection.RightToLeft);
                    }
                    else
                    {
                        IControlDataCarriageDirectionRw carDirection = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
                        carDirection.SetCarriageDirectionInstruction(CarriageDirection.RightToLeft);
                        row.Set(ControlDataKind.CarriageDirection, carDirection);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Copies one bed half of a row that is divided for asynchronous tandem into a new row:
        /// the source row's control data, the needles of that half (the left half up to and with
        /// middleOfBeds, as the division tests a span's start against it; the right half after
        /// it) and the given carriage direction. secondSystemHalf marks the row that the second
        /// half of the systems knits (see IsKnitSystemValidForRow); the row's system is left as
        /// the division set it, the stroke generation picks it.
        /// </summary>
        private static void CopyRowData(IRowData sourceRow, IRowData newRow, bool leftPart, int middleOfBeds, CarriageDirection carriageDirection, bool secondSystemHalf = false)
        {
            // Control data first, then the needles of the half, and the direction last, so the
            // given direction overrides the one copied from the source.
            sourceRow.CopyControlDataTo(newRow);
            int needleCount = sourceRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).Length;
            // Example with 100 needles and middleOfBeds 50: the left part copies needles 0 to 50
            // (51 needles), the right part needles 51 to 99 (49 needles). Math.Min keeps the left
            // part inside a row shorter than the middle.
            int fromNeedle = leftPart ? 0 : middleOfBeds + 1;
            int toNeedle = leftPart ? Math.Min(middleOfBeds, needleCount - 1) : needleCount - 1;
            // A half with no needles copies none.
            if (toNeedle >= fromNeedle)
            {
                sourceRow.CopyNeedles(fromNeedle, toNeedle - fromNeedle + 1, true, newRow);
            }

            IControlDataCarriageDirectionRw carDirW = newRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
            carDirW.SetCarriageDirectionInstruction(carriageDirection);
            newRow.Set(ControlDataKind.CarriageDirection, carDirW);
        }

        /// <summary>
        /// Inserts an empty stroke in the given carriage direction at the given row, below it or
        /// above it, built as CreateEmptyStrokeInOppositeDirection builds one.
        /// </summary>
        private static void InsertEmptyStroke(IStateDataBase state, int rowIndex, bool insertAbove, CarriageDirection carriageDirection)
        {
            // Reference row taken before the insert, so it is the row that was at rowIndex.
            IRowData referenzRow = state.GetRowByIndex(rowIndex);
            IRowData newRow = state.InsertRows(rowIndex, 1, insertAbove, false, false)[0];
            // Needle data stays empty apart from OutsideForm, and control data with cycles comes
            // from the reference row.
            SetBaseNeedleDataAndCopyControlColumnDataFromReferenzToNewRow(referenzRow, newRow, true, state);

            IControlDataKnittingSystemRw knittingSystemW = newRow.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).GetWriteable();
            // other version (as CreateEmptyStrokeInOppositeDirection): knittingSystemW.SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem.Invalid);
            newRow.Set(ControlDataKind.KnittingSystem, knittingSystemW);

            // The direction is set last, overriding the one copied from the reference.
            IControlDataCarriageDirectionRw carDirW = newRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
            carDirW.SetCarriageDirectionInstruction(carriageDirection);
            newRow.Set(ControlDataKind.CarriageDirection, carDirW);
        }

        /// <summary>
        /// Gives a new row the base needle data, which knits nothing (every needle at the state's
        /// empty needle action, the needles outside the reference row's form at OutsideForm), and
        /// the reference row's control data; its switchable cycles only where copyCycles is set
        /// (the callers that pass false add the cycles themselves).
        /// </summary>
        internal static void SetBaseNeedleDataAndCopyControlColumnDataFromReferenzToNewRow(IRowData referenzRow, IRowData newRow, bool copyCycles, IStateDataBase state)
        {
            INeedleDataNeedleActionFront referenzFront = referenzRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
            INeedleDataNeedleActionRear referenzRear = referenzRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
            var front = newRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            var rear = newRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
            // Each needle keeps OutsideForm where the reference has it and gets the state's empty
            // action otherwise; needles past the reference length are empty.
            for (int i = 0; i < front.Length; i++)
            {
                front[i] = i < referenzFront.Length && referenzFront[i] == NeedleActionId.OutsideForm ? NeedleActionId.OutsideForm : state.DefaultNeedleData.EmptyNeedleActionFrontValue;
            }
            for (int i = 0; i < rear.Length; i++)
            {
                rear[i] = i < referenzRear.Length && referenzRear[i] == NeedleActionId.OutsideForm ? NeedleActionId.OutsideForm : state.DefaultNeedleData.EmptyNeedleActionRearValue;
            }
            // Needle data is set before the control data is copied.
            newRow.Set(NeedleDataKind.NeedleActionFront, front);
            newRow.Set(NeedleDataKind.NeedleActionRear, rear);

            // Every control data kind the reference row uses is copied; Cycles is dropped from the
            // list when copyCycles is false.
            ControlDataKind[] kinds = referenzRow.UsedControlData.Where(kind => copyCycles || kind != ControlDataKind.Cycles).ToArray();
            RowDataExtensions.CopyRowData(newRow, referenzRow, kinds, null, false);
        }

        /// <summary>
        /// Collected once per original row in AsyncTandemProcessing and read by position
        /// afterwards; as a struct, each ElementAt read returns a copy.
        /// </summary>
        private struct AsyncRowData
        {
            /// <summary>
            /// Set when the row knits in both halves; such rows are replaced by half rows and
            /// removed.
            /// </summary>
            public bool RowToDevide;
            /// <summary>
            /// Result of IsNewStokeRequired at collection time, before any half rows were inserted.
            /// </summary>
            public bool NewStrokeRequired;
            /// <summary>
            /// Direction read at collection time.
            /// </summary>
            public IControlDataCarriageDirection CarDir;
            public bool LeftPartIsKnitting;
            public bool RightPartIsKnitting;
            /// <summary>
            /// The original row itself; it is copied into the half rows and later removed from the
            /// state.
            /// </summary>
            public IRowData Row;
        }
    }
}
