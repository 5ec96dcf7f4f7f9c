/*
 * Runs pre-condition checks over a knitting pattern state: feed-wheel (fournisseur) indexes,
 * hanging stitches, machine stop times, multi-gauge color transitions, and multi-piece
 * configuration and width. Most public checks take the state, a shared error list passed by ref
 * and an optional row range, append evidence messages for what they find, and return whether a
 * problem was found. Range-based checks usually normalise their bounds with CorrectRowRangeIndexes
 * first; the stop-time check filters rows itself. Findings become row searches through
 * searchSyntaxGenerator or pins through state position lookups, so messages can point at the
 * offending rows or needles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using Phx.Translation;

namespace Phx.Components.Technic
{
    public partial class CheckPreConditions : ICheckPreConditions
    {
        /// <summary>
        /// Reports rows whose fournisseur control key is not among the indexes set up through the
        /// SFO table. Returns true when no machine data is found. Returns false without checking
        /// when the machine offers no feed wheel types or has none active. Otherwise it returns
        /// whether any unknown key was found.
        /// </summary>
        public bool CheckFournisseurIndex(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            // Some Machines have no feed wheels.. like the CMS GIN 
            var machineData = state.FindMachineData();
            if (machineData == null)
            {
                return true;
            }

            if (machineData.Attrib.FeedWheel.PossibleFeedWheelTypes().Count == 0 || machineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType() == FeedWheelType.None)
            {
                return false;
            }

            ITableRefSfo tableSfo = state.PatternProject.TableSfo;
            ITableRefFournisseurIndex tableFournisseurIndex = state.PatternProject.TableFournisseurIndex;

            // Holds the SfoiIndex values reachable from the SFO table through each item's
            // fournisseur index key. Sorting by FournisseurGroup has no effect on which values end
            // up in the set.
            HashSet<ushort> setupFournisseurIndex = new HashSet<ushort>();
            foreach (ITableItemRefSfo item in from a in tableSfo
                                              orderby a.FournisseurGroup
                                              select a)
            {
                setupFournisseurIndex.Add(tableFournisseurIndex[item.TableFournisseurIndexKey].SfoiIndex);
            }

            // Turns the -1 defaults into a concrete row range before GetRowRange is called.
            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);

            // Create Lookup list
            List<(IRowData Row, ControlDataKind ControlDataKind)> conflicts = new List<(IRowData Row, ControlDataKind ControlDataKind)>();
            // Keys already reported. A key that is missing from the setup yields one conflict, at
            // the first row in range that uses it. For example, rows 3 and 7 both using key 12
            // give a single conflict, for row 3.
            HashSet<ushort> duplicateList = new HashSet<ushort>();
            foreach (IRowData row in state.GetRowRange(fromRowIndex, toRowIndex))
            {
                IControlDataFournisseur fournisseurIndex = row.GetOrDefault<IControlDataFournisseur>(ControlDataKind.Fournisseur);
                // Rows without a fournisseur key are skipped.
                if (fournisseurIndex.Key.HasValue)
                {
                    ushort fournisseurIndexKey = fournisseurIndex.Key.Value.Key;
                    if (!setupFournisseurIndex.Contains(fournisseurIndexKey) && !duplicateList.Contains(fournisseurIndexKey))
                    {
                        duplicateList.Add(fournisseurIndexKey);
                        conflicts.Add((row, ControlDataKind.Fournisseur));
                    }
                }
            }

            // Check for Condition "Found index not in LP?"
            if (conflicts.Any())
            {
                string rowSearch = searchSyntaxGenerator.SearchRowsById(conflicts.Select(a => a.Row.RowId).ToArray());
                // Each pin has no piece id, carries the row id, and names the Fournisseur field so
                // the message can point at that control column.
                var conflictsPins = conflicts.Select(conflict => ((uint?)null, (uint)conflict.Row.RowId, (ControlDataKind?)conflict.ControlDataKind)).ToArray();
                errorList.Add(new PRE_FournisseurIndexNotInSetupMessage(state, new[] { rowSearch }, conflictsPins));
            }

            return conflicts.Count > 0;
        }

        /// <summary>
        /// Overload that discards the messages and returns only whether hanging stitches were
        /// found.
        /// </summary>
        public bool CheckHangingStitches(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1)
        {
            List<EvidenceMessage> errorList = new List<EvidenceMessage>();
            return CheckHangingStitches(state, ref errorList, fromRowIndex, toRowIndex);
        }

        /// <summary>
        /// Finds needles that keep casting off on an allocated needle for more than five visual
        /// rows after the start pattern. Adds one message with all pins and returns whether any
        /// were found.
        /// </summary>
        public bool CheckHangingStitches(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            int needleCount = state.NrOfNeedles;
            List<Position<int>> errorPositions = new List<Position<int>>();

            List<(uint? PieceId, uint RowId, ControlDataKind? ErrorField)> pins = new List<(uint? PieceId, uint RowId, ControlDataKind? ErrorField)>();

            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);
            // Get the row where the start pattern ends.
            // Hanging Stitches should not be checked in the start pattern.
            IRowData lastRowOfStart = GetLastRowOfStart(state);
            // The range start moves to just past the start pattern only when that pattern ends
            // after the current start.
            if (lastRowOfStart != null && lastRowOfStart.RowIndex > fromRowIndex)
            {
                fromRowIndex = lastRowOfStart.RowIndex + 1;
            }

            // For each needle, on the front and rear separately, this stores the visual row number
            // where an unbroken cast-off run began, or -1 when no run is open.
            int[] tracker = new int[needleCount];
            int[] trackerR = new int[needleCount];

            for (int i = 0; i < state.NrOfNeedles; i++)
            {
                tracker[i] = -1;
                trackerR[i] = -1;
            }

            for (int rowIndex = fromRowIndex; rowIndex <= toRowIndex; rowIndex++)
            {
                var rowData = state.GetRowByIndex(rowIndex);
                List<NeedleActionId> fNaActionOccurrences = rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).Occurrences.ToList();
                List<NeedleActionId> sNaActionOccurrences = rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).Occurrences.ToList();

                // A side is only examined on rows where some needle action on it is outside the
                // form. On other rows that side's trackers are left as they were, so a run can
                // carry across the skipped rows.
                if (fNaActionOccurrences.Any(i => i.IsOutsideForm()))
                {
                    rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] fNeedleActionBuffer);
                    rowData.GetOrDefault<INeedleDataNeedleAllocationFront>(NeedleDataKind.NeedleAllocationFront).TryGetInternalBuffer(out NeedleAllocationId[] fNeedleAllocationBuffer);
                    for (int i = 0; i < needleCount; i++)
                    {
                        // A run goes on while the needle keeps casting off, and any other action
                        // ends it. Cast-off on an empty allocation neither starts nor ends a run.
                        if (fNeedleActionBuffer[i] == NeedleActionId.CastOff)
                        {
                            if (fNeedleAllocationBuffer[i] != NeedleAllocationId.Empty)
                            {
                                if (tracker[i] >= 0)
                                {
                                    // Example: a run that starts at visual row 10 reports each
                                    // later cast-off row from visual row 16 onward, one position
                                    // per row. Front and rear positions share the maxPins cap.
                                    if (rowData.VisualRowNumber > tracker[i] + 5)
                                    {
                                        if (errorPositions.Count < maxPins)
                                        {
                                            errorPositions.Add(new Position<int> { X = i, Y = rowIndex });
                                        }
                                    }
                                }
                                else
                                {
                                    tracker[i] = rowData.VisualRowNumber;
                                }
                            }
                        }
                        else
                        {
                            // Reset 
                            tracker[i] = -1;
                        }
                    }
                }

                // The rear side follows the same rules, using its own tracker.
                if (sNaActionOccurrences.Any(i => i.IsOutsideForm()))
                {
                    rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] rNeedleActionBuffer);
                    rowData.GetOrDefault<INeedleDataNeedleAllocationRear>(NeedleDataKind.NeedleAllocationRear).TryGetInternalBuffer(out NeedleAllocationId[] rNeedleAllocationBuffer);
                    for (int i = 0; i < needleCount; i++)
                    {
                        if (rNeedleActionBuffer[i] == NeedleActionId.CastOff)
                        {
                            if (rNeedleAllocationBuffer[i] != NeedleAllocationId.Empty)
                            {
                                if (trackerR[i] >= 0)
                                {
                                    if (rowData.VisualRowNumber > trackerR[i] + 5)
                                    {
                                        if (errorPositions.Count < maxPins)
                                        {
                                            errorPositions.Add(new Position<int> { X = i, Y = rowIndex });
                                        }
                                    }
                                }
                                else
                                {
                                    trackerR[i] = rowData.VisualRowNumber;
                                }
                            }
                        }
                        else
                        {
                            trackerR[i] = -1;
                        }
                    }
                }
            }

            if (errorPositions.Any())
            {
                // Positions are sorted with PositionComparer before each needle/row index pair is
                // converted to position ids. This gives the message a stable pin order.
                errorPositions.Sort(new PositionComparer());
                foreach (Position<uint> p in errorPositions.Select(pos => state.GetPositionIdsAtIndex(pos.X, pos.Y)))
                {
                    pins.Add(((uint?)p.X, p.Y, null));
                }

                PRE_HangingStitchesMessage msg = new PRE_HangingStitchesMessage(pins);
                errorList.Add(msg);
            }

            return errorPositions.Any();
        }

        /// <summary>
        /// Scans the rows from the end and returns the last row whose KE data contains the used
        /// start key. Returns null when no start key is set or no row contains it.
        /// </summary>
        private IRowData GetLastRowOfStart(ITechnicStateData state)
        {
            KeKey16 usedStart = state.UsedStartKey;
            if (usedStart.Key == KeKey16.Empty.Key)
            {
                return null;
            }

            foreach (IRowData rowData in state.Rows.Reverse())
            {
                if (rowData.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Contains(usedStart))
                {
                    return rowData;
                }
            }

            return null;
        }

        /// <summary>
        /// Flags rows whose machine stop time is above the limit and reports the range of offending
        /// times together with the allowed maximum. Returns true when no machine data is found.
        /// </summary>
        public bool CheckMachineStopTime(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            IMachineData machineData = state.FindMachineData();
            if (machineData == null)
            {
                return true;
            }

            // The limit is in tenths of a second, like McStopDeziSec. A machine whose CPU is OKC
            // (matched case-insensitively) gets 40 instead of 80.
            byte limit = 80; // 8,0 sec
            if (string.Equals(machineData.Attrib.BaseData.CPU, "OKC", System.StringComparison.OrdinalIgnoreCase))
            {
                limit = 40;  // 4,0 sec
            }

            // Formats tenths as seconds, so 80 becomes 8.0.
            string maxTime = $"{limit / 10}.{limit % 10}";

            // A value of -1 turns off that bound. The lower bound is exclusive and the upper is
            // inclusive, so fromRowIndex 5 and toRowIndex 9 cover rows 6 to 9.
            IEnumerable<IRowData> rows = state.Rows
                .Where(e => fromRowIndex == -1 || e.RowIndex > fromRowIndex)
                .Where(e => toRowIndex == -1 || e.RowIndex <= toRowIndex);
            List<int> overMaxRowIndexList = new List<int>();
            byte min = 255;
            byte max = 0;

            foreach (IRowData row in rows)
            {
                // A missing stop time counts as 0, which never exceeds the limit.
                byte stopTime = row.GetOrDefault<IControlDataMachineStop>(ControlDataKind.MachineStop).McStopDeziSec ?? 0;
                if (stopTime > limit)
                {
                    min = Math.Min(stopTime, min);
                    max = Math.Max(stopTime, max);
                    overMaxRowIndexList.Add(row.RowIndex);
                }
            }

            if (overMaxRowIndexList.Count > 0)
            {
                // Offending values 95 and 120 give "9.5 ... 12.0". When only one distinct value
                // occurs, just that value is shown.
                string overMaxTime = $"{min / 10}.{min % 10}";
                if (min != max)
                {
                    overMaxTime += $" ... {max / 10}.{max % 10}";
                }

                // The message position is needle 0 of the first offending row.
                Position<uint> firstPosition = state.GetPositionIdsAtIndex(0, overMaxRowIndexList.First());
                string rowSearch = searchSyntaxGenerator.SearchRowsByIndex(overMaxRowIndexList.ToArray());
                errorList.Add(new PRE_MachineStopTimeMessage(overMaxTime, maxTime, state, rowSearch, firstPosition));
            }

            return overMaxRowIndexList.Count > 0;
        }

        /// <summary>
        /// Looks for adjacent needles in a row that share a yarn-carrier definition color key but
        /// differ in the outside flag derived from their KE. Matching pins are merged into spans
        /// for one message.
        /// </summary>
        public bool CheckMultiGaugeColor(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);

            List<(int row, int position)> errorPinPositions = new List<(int row, int position)>();
            int needleCount = state.NrOfNeedles;
            IModuleCollection moduleCollection = state.PatternProject.ModuleCollection;

            foreach (IRowData row in state.GetRowRange(fromRowIndex, toRowIndex))
            {
                INeedleDataKeKey keKeyNeedleData = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);

                KeKey16[] keKeyOccurrences = keKeyNeedleData.Occurrences.ToArray();
                // A single empty occurrence means no needle in the row has a KE key.
                if (keKeyOccurrences.Length == 1 && keKeyOccurrences[0].Key == 0)
                {
                    continue; // all KE Keys empty -> skip row
                }

                INeedleDataYcDefinitionColorKeyFront ycColorFDataKeyNeedleData = row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront);
                INeedleDataYcDefinitionColorKeyRear ycColorRDataKeyNeedleData = row.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear);

                Key16[] ycDefinitionOccurrencesF = ycColorFDataKeyNeedleData.Occurrences.ToArray();
                Key16[] ycDefinitionOccurrencesR = ycColorRDataKeyNeedleData.Occurrences.ToArray();
                // The row is skipped only when both front and rear have no YC definition color key
                // anywhere in it.
                if (ycDefinitionOccurrencesF.Length == 1 && ycDefinitionOccurrencesF[0].Key == 0 && ycDefinitionOccurrencesR.Length == 1 && ycDefinitionOccurrencesR[0].Key == 0)
                {
                    continue; // all YC Definition Keys empty -> skip row
                }


                // common data fields
                row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)
                   .TryGetInternalBuffer(out NeedleActionId[] fNeedleactionBuffer);
                row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)
                   .TryGetInternalBuffer(out NeedleActionId[] rNeedleActionBuffer);
                ycColorFDataKeyNeedleData.TryGetInternalBuffer(out Key16[] ycDefColorKeyBufferF);
                ycColorRDataKeyNeedleData.TryGetInternalBuffer(out Key16[] ycDefColorKeyBufferR);
                // The direct buffers are indexed by needle below and must cover needleCount
                // entries.
                keKeyNeedleData.TryGetInternalBuffer(out KeKey16[] keKeyBuffer);

                // Holds comparison state for the previous compared needle in this row: its index,
                // its color key and its outside flag. It is reset for each row.
                int keStartPosition = -1;
                int ycDefColorKeyPosition = -1;
                bool isKeOutSideKnittingForm = false;
                for (int needle = 0; needle < needleCount; needle++)
                {
                    // ignore inside box
                    bool fNeedleActionBox = false;
                    bool rNeedleActionBox = false;
                    NeedleActionId na = fNeedleactionBuffer[needle];
                    if (false /* na == NeedleActionId.CastOn: other version */ || na == NeedleActionId.CastOff)
                    {
                        fNeedleActionBox = true;
                    }

                    na = rNeedleActionBuffer[needle];
                    if (false /* na == NeedleActionId.CastOn: other version */ || na == NeedleActionId.CastOff)
                    {
                        rNeedleActionBox = true;
                    }

                    // A needle that casts off on both beds counts as inside a box and is skipped.
                    // It does not update the comparison state, so it breaks adjacency for the next
                    // needle.
                    if (fNeedleActionBox && rNeedleActionBox) continue; // needle is inside box -> skip

                    int posF = ycDefColorKeyBufferF[needle].Key;
                    int posR = ycDefColorKeyBufferR[needle].Key;
                    // The front color key is used if set, otherwise the rear key, otherwise 0.
                    int ycDefKeyValue = posF > 0 ? posF : posR > 0 ? posR : 0;

                    bool isKeOutside = false;
                    if (keKeyBuffer[needle].Key != 0)
                    {
                        IRegionizedModuleData knittingElement = moduleCollection.GetRegionizedModule(keKeyNeedleData[needle]);
                        if (knittingElement != null)
                        {
                            isKeOutside = false /* knittingElement.ModuleType == ModuleTypes.Navigation: other version */ &&
                                          false /* knittingElement.ModuleSubType == ModuleSubTypes.TemporarilyUnusedKnittingElement: other version */;
                        }
                        else // KE not found
                        {
                            // An unresolved KE ends the whole check. One region-missing message
                            // (with module name and translated knitting technology) or one
                            // element-missing message is added, and the method returns false, so
                            // no multi-gauge message is produced in that call.
                            Position<uint> position = state.GetPositionIdsAtIndex(needle, row.RowIndex);
                            var moduleRegionHost = moduleCollection.GetModuleRegionHost(keKeyNeedleData[needle].UnFlaggedKey);
                            if (moduleRegionHost != null)
                            {
                                errorList.Add(new PRE_KnittingElementRegionMissingMessage(moduleRegionHost.Module.MetaData.Name, TranslationManager.Translation[keKeyNeedleData[needle].KnittingTechnology.ToString()].ToString(), position));
                                return false;
                            }
                            else
                            {
                                errorList.Add(new PRE_KnittingElementMissingMessage(position));
                                return false;
                            }
                        }
                    }

                    // The first compared needle of a row only seeds the comparison state.
                    if (keStartPosition == -1)
                    {
                        // first points
                        keStartPosition = needle;
                        ycDefColorKeyPosition = ycDefKeyValue;
                        isKeOutSideKnittingForm = isKeOutside;
                        continue;
                    }

                    // A pin is placed on this needle when it directly follows the previous
                    // compared needle, has the same color key and differs in the outside flag.
                    if (needle - keStartPosition == 1 &&
                        ycDefKeyValue == ycDefColorKeyPosition &&
                        isKeOutside != isKeOutSideKnittingForm) // transition 
                    {
                        errorPinPositions.Add((row.RowIndex, needle));
                    }

                    keStartPosition = needle;
                    ycDefColorKeyPosition = ycDefKeyValue;
                    isKeOutSideKnittingForm = isKeOutside;
                }
            }

            bool found = errorPinPositions.Any();
            if (found)
            {
                // Pins are merged into spans, one query is built per span, and the message pins
                // are derived from those spans.
                List<(int, PhxSpan<int>)> spans = MakePinPositionsToSpans(errorPinPositions);
                List<string> queries = CreateQueriesForSpans(state, spans);
                errorList.Add(new
                        PRE_MultiGaugeColorsMessage(state, queries,
                        MakePinPositionsForMessage(state, spans)));
            }

            return found;
        }

        /// <summary>
        /// With two or more pieces, all four multi-piece checks run and any finding makes the
        /// result true. With one piece, only the clamp/cast-off/YGnf check runs. Otherwise nothing
        /// is checked.
        /// </summary>
        public bool CheckMultiPieceKnitting(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            if (state.MultiFabricPieceCount >= 2)
            {
                // Each check is a separate statement, so every one runs and adds its messages even
                // after an earlier one finds an error.
                bool foundError1 = CheckMultiPieceKnittingConfiguration(state, ref errorList, fromRowIndex, toRowIndex);
                bool foundError2 = CheckMultiPieceKnittingOutsideNeedleAction(state, ref errorList, fromRowIndex, toRowIndex);
                bool foundError3 = CheckMultiPieceKnittingOutsideYcWay(state, ref errorList, fromRowIndex, toRowIndex);
                bool foundError4 = CheckMultiPieceKnittingClampCastOffAndYGnf(state, ref errorList, fromRowIndex, toRowIndex);

                return foundError1 || foundError2 || foundError3 || foundError4;
            }
            else if (state.MultiFabricPieceCount == 1)
            {
                return CheckMultiPieceKnittingClampCastOffAndYGnf(state, ref errorList, fromRowIndex, toRowIndex);
            }

            return false;
        }


        /// <summary>
        /// Checks that configured comb and knit-in KEs have the sub type that matches the piece
        /// count, one-piece or two-piece. A KE that does not resolve produces no message. Up to two
        /// messages can be added.
        /// </summary>
        public bool CheckMultiPieceKnittingConfiguration(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            bool found = false;
            IConfigurationData configData = state.FindConfigurationData();

            // multi knitting modules need not to be checked for configuration
            // because they are completely mandatory obligatory in a multi piece pattern.
            if (state.MultiFabricPieceCount < 2)
            {
                // comb thread one part and knit in one part modul ?
                IRegionizedModuleData combthreadOnePartKe = GetRegionizedKnittingElement(state, configData.CombThreadOnePartKe);
                IRegionizedModuleData knitinOnePartKe = GetRegionizedKnittingElement(state, configData.KnitInOnePartKe);

                // comb is used and comb thread one part not used
                if (configData.CombUsage != CombUsage.None &&
                    combthreadOnePartKe != null &&
                    combthreadOnePartKe.ModuleSubType != ModuleSubTypes.CombYarn1Piece)
                {
                    var errMsg = new PRE_MultiPieceFabricCombModulDontSupportOnePartMessage(null);
                    errorList.Add(errMsg);
                    found = true;
                }

                // knitIn is used and floar/lock not used
                if (!configData.KnitInOnePartKe.IsEmpty &&
                    knitinOnePartKe != null &&
                    knitinOnePartKe.ModuleSubType != ModuleSubTypes.FloatAndLock1Piece)
                {
                    var errMsg = new PRE_MultiPieceFabricFloatAndLockModulDontSupportOnePartMessage(null);
                    errorList.Add(errMsg);
                    found = true;
                }

                return found;
            }
            else
            {
                // For two or more pieces, this check applies only on tandem machines.
                if (!state.FindMachineData().Attrib.Tandem.IsEnabled)
                {
                    return false;
                }

                // comb thread two parts and knit in two parts modul ?
                IRegionizedModuleData combthreadTwoPartsKe = GetRegionizedKnittingElement(state, configData.CombThreadTwoPartsKe);
                IRegionizedModuleData knitinTwoPartsKe = GetRegionizedKnittingElement(state, configData.KnitInTwoPartsKe);

                // comb is used and comb thread two parts not used
                if (configData.CombUsage != CombUsage.None &&
                    combthreadTwoPartsKe != null &&
                    combthreadTwoPartsKe.ModuleSubType != ModuleSubTypes.CombYarn2Piece)
                {
                    var errMsg = new PRE_MultiPieceFabricCombModulDontSupport2PartMessage(null);
                    errorList.Add(errMsg);
                    found = true;
                }

                // knitIn is used and floar/lock not used
                if (!configData.KnitInTwoPartsKe.IsEmpty &&
                    knitinTwoPartsKe != null &&
                    knitinTwoPartsKe.ModuleSubType != ModuleSubTypes.FloatAndLock2Piece)
                {
                    var errMsg = new PRE_MultiPieceFabricFloatAndLockModulDontSupport2PartMessage(null);
                    errorList.Add(errMsg);
                    found = true;
                }

                return found;
            }
        }

        /// <summary>
        /// Checks that the widest span of piece 1 plus the widest span of piece 2 fits on the
        /// machine's needle count.
        /// </summary>
        public bool CheckMultiPieceKnittingPartWidth(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            bool found = false;
            IMachineData machine = state.FindMachineData();
            IConfigurationData configData = state.FindConfigurationData();

            // It makes no sense to check for TANDEM machine, tandem has always no mutli pieces
            // so do not check exit
            if (machine.Attrib.Tandem.IsEnabled && configData.CombUsage != CombUsage.None)
            {
                return false;
            }

            // find max pieces for 1 and 2
            var partSpanWidthDic = new Dictionary<byte, int>();
            // Only rows with more than one inside-shape span contribute, and the widest span seen
            // for each piece id is kept.
            foreach (IRowData rowData in state.Rows)
            {
                IReadOnlyList<(PhxSpan<int> span, byte pieceId, byte pieceCounter)> spanList = rowData.GetInsideShapeSpansWithPieceNumbers();
                if (spanList.Count == 1)
                {
                    continue; // jump over rows without multi pieces
                }

                foreach ((PhxSpan<int> span, byte pieceId, byte _) in spanList)
                {
                    if (!partSpanWidthDic.ContainsKey(pieceId))
                    {
                        partSpanWidthDic.Add(pieceId, span.Count);
                    }
                    else if (span.Count > partSpanWidthDic[pieceId])
                    {
                        partSpanWidthDic[pieceId] = Math.Max(span.Count, partSpanWidthDic[pieceId]);
                    }
                }
            }

            int pieceOneWidth = 0;
            int pieceTwoWidth = 0;
            // Only piece ids 1 and 2 are compared, and both must be present. For example, widths
            // 120 and 130 on 240 needles sum to 250, which is over 240 and gives an error.
            if (partSpanWidthDic.TryGetValue(1, out pieceOneWidth) && partSpanWidthDic.TryGetValue(2, out pieceTwoWidth))
            {
                if ((pieceOneWidth + pieceTwoWidth) > state.NrOfNeedles)
                {
                    var err = new PRE_MultiPieceFabricToWidthMessage(pieceOneWidth + pieceTwoWidth, state.NrOfNeedles, null);
                    errorList.Add(err);
                    found = true;
                }
            }

            return found;
        }
    }
}
