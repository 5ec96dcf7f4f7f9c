/*
 * Runs yarn-feeder and stitch-length precondition checks on a technic pattern state. Most checks
 * append evidence messages to the caller's error list and return true when they found a fault. The
 * split-yarn check collects row and needle positions where a weft carrier's colour range crosses a
 * row's weave-in needle span, and it reports them all in one message. The Qs check reads only the
 * plating colour tables and the machine's presser-foot data. The ypi check gathers plating-colour
 * keys from the rows and passes them to CheckPlatingColorTableAndYpi. The variable-stitch-length
 * pass rewrites each row's stitch-length needle data and control key in place, and it reports
 * through the shared propertyAsBool dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
    public partial class CheckPreConditions : ICheckPreConditions
    {
        /// <summary>
        /// Checks if yarnfeeder (thread) is used to deliver a split weaving yarn to different parts of a double jacquard pattern.
        /// </summary>
        public bool CheckThreadDeliverYarnfeederAndSplit(ITechnicStateData state, ref List<EvidenceMessage> errorList,
            int fromRowIndex = -1, int toRowIndex = -1)
        {
            // One entry is added per row and per overlapping weft carrier, so a row can appear
            // more than once with the same needle position.
            var rowsIndexAndControlDataPosition = new List<(int rowIndex, int pinPosistion)>();

            // The range is adjusted by reference before filtering, so the -1 defaults reach the
            // Where clauses below only in their adjusted form.
            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);
            foreach (var rowData in state.Rows.Where(row => row.RowIndex >= fromRowIndex).Where(row => row.RowIndex <= toRowIndex))
            {
                INeedleDataNeedleActionFront needleActionsFront = rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                INeedleDataNeedleActionRear ndleActionsRear = rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

                // first and last hold the leftmost and rightmost matching needle of the row across
                // both beds; -1 means no match, and the weave-in branch below is skipped.
                int first = -1;
                int last = -1;

                for (var index = 0; index < needleActionsFront.Length; index++)
                {
                    if (false /* needleActionsFront[index] == NeedleActionId.PlainSubfeedLow: other version */ || false /* needleActionsFront[index] == NeedleActionId.PlainSubfeedHigh: other version */)
                    {
                        first = first == -1 ? index : first;
                        last = index;
                    }
                }

                for (var index = 0; index < ndleActionsRear.Length; index++)
                {
                    if (false /* ndleActionsRear[index] == NeedleActionId.PlainSubfeedLow: other version */ || false /* ndleActionsRear[index] == NeedleActionId.PlainSubfeedHigh: other version */)
                    {
                        // The rear bed widens the span already found on the front: first takes the
                        // smaller index and last the larger one, so the result is the union over
                        // both beds.
                        first = first == -1 || index < first ? index : first;
                        last = index > last ? index : last;
                    }
                }

                // The span is only known once both beds have been scanned, which is why the
                // carrier test comes after both loops.
                if (first != -1)
                {
                    // have weave in
                    var colorChange = rowData.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
                    if (colorChange.Count != 0)
                    {
                        for (var index = 0; index < colorChange.Count; index++)
                        {
                            IControlDataYc yc = colorChange.GetAt(index);

                            // Only weft carriers take part; all other carriers in the row's
                            // colour-change data are ignored.
                            if (!yc.IsWeft)
                            {
                                continue;
                            }

                            // This is a strict overlap test against the open span. For example,
                            // with first=20 and last=40, a carrier with left 30 and right 50
                            // matches. A carrier with left 40 does not match, because 40 is not
                            // less than 40.
                            if (yc.ColorPosLeftNeedle < last && yc.ColorPosRightNeedle > first)
                            {
                                state.GetPositionIdsAtIndex(first, rowData.RowIndex);
                                rowsIndexAndControlDataPosition.Add((rowData.RowIndex, first));
                            }
                        }
                    }
                }
            }

            bool containsFault = false;

            // All hits across the whole range produce a single message, not one message per row.
            if (rowsIndexAndControlDataPosition.Any())
            {
                // Single positions per row are merged into spans before they are turned into query
                // strings and message positions. The same rowsAndSpans list feeds both calls.
                List<(int rowIndex, Phx.Components.Data.PhxSpan<int> span)> rowsAndSpans = MakePinPositionsToSpans(rowsIndexAndControlDataPosition);

                List<string> spansStringList = CreateQueriesForSpans(state, rowsAndSpans);

                errorList.Add(new PRE_ThreadDeliverYarnfeederAndSplitStitchMessage(
                    state,
                    spansStringList,
                    MakePinPositionsForMessage(state, rowsAndSpans)));

                containsFault = true;
            }

            return containsFault;
        }

        public bool CheckQsYarnfeederAndWeavePresserfoot(ITechnicStateData state, ref List<EvidenceMessage> errorList,
            int fromRowIndex = -1, int toRowIndex = -1)
        {
            // Check if qs-yarnfeeder is present
            bool isQsPresent = false;
            // The scan stops at the first plating colour whose weft flags equal Qs exactly. The
            // inner break leaves only the colour loop; the check below then leaves the table loop.
            foreach (var platingColorTable in state.PatternProject.TablePlatingColor)
            {
                for (int colIndex = 0; colIndex < platingColorTable.NumberOfColors; colIndex++)
                {
                    if (platingColorTable.GetWeftYarnFlags(colIndex) == WeftYarnFlags.Qs)
                    {
                        isQsPresent = true;
                        break;
                    }
                }

                if (isQsPresent)
                    break;
            }

            // With no Qs colour in any table the rule does not apply, and the method reports no
            // fault without touching machine data.
            if (!isQsPresent)
            {
                // rule applies only to qs-weaving
                return false;
            }

            // Systems are numbered from 1 to SysCount inclusive and cast straight to the
            // knitting-system enum.
            IMachineData machineData = state.FindMachineData();
            bool presserFootQsSupported = false;
            var sysCount = machineData.Attrib.System.SysCount;
            // The flag is set if any front or rear presser-foot type possible on any system can be
            // used for weave-in. The breaks leave only the inner type loops, so the later systems
            // are still visited.
            for (int sysId = 1; sysId <= sysCount; sysId++)
            {
                foreach (PresserFootTypeId presserFootType in machineData.Attrib.PresserFoot.PossibleTypesFront((IControlDataEnums.KnittingSystem)sysId))
                {
                    var pFInfo = machineData.Attrib.PresserFoot.GetPresserFootInfo(presserFootType);
                    if (pFInfo != null && pFInfo.UsableAsWeaveIn)
                    {
                        presserFootQsSupported = true;
                        break;
                    }
                }

                foreach (PresserFootTypeId presserFootType in machineData.Attrib.PresserFoot.PossibleTypesRear((IControlDataEnums.KnittingSystem)sysId))
                {
                    var pFInfo = machineData.Attrib.PresserFoot.GetPresserFootInfo(presserFootType);
                    if (pFInfo != null && pFInfo.UsableAsWeaveIn)
                    {
                        presserFootQsSupported = true;
                        break;
                    }
                }
            }

            // When no system can take a weave-in presser foot at all, one message is added and the
            // method stops before the mounted check.
            if (!presserFootQsSupported)
            {
                var msg = new PRE_YarnfeederQsWeaveInPresserfootNotSupportedMessage(null);
                errorList.Add(msg);
                return true;
            }

            // Do not check presserfoot needed at the moment, as we are fixing it anyway. At least the one is possible as a mounted one.
            bool presserfootMounted = false;
            // In this second stage, only the types reported as possibly mounted are examined. One
            // weave-in capable type is enough to pass.
            foreach (PresserFootTypeId presserFootType in machineData.Attrib.PresserFoot.PossibleMountedTypeIDs())
            {
                var pFInfo = machineData.Attrib.PresserFoot.GetPresserFootInfo(presserFootType);
                if (pFInfo != null && pFInfo.UsableAsWeaveIn)
                {
                    presserfootMounted = true;
                    break;
                }
            }

            // Both failure messages are created without state, so they carry no row or needle
            // position.
            if (!presserfootMounted)
            {
                var msg = new PRE_YarnfeederQsWithoutWeaveInPresserfootMessage(null);
                errorList.Add(msg);
                return true;
            }

            // Reaching here means a Qs colour exists and a usable weave-in presser foot is both
            // supported and mountable. The row range arguments play no part in this check.
            return false;
        }

        public bool CheckThreadYarnfeederAndYpi(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            // The set keeps each plating-colour key once, however many rows or beds use it.
            HashSet<Key16> keySetYcs = new HashSet<Key16>();

            // GetRowRange receives the raw range arguments, including the -1 defaults.
            foreach (IRowData rowData in ((IStateDataBase)state).GetRowRange(fromRowIndex, toRowIndex))
            {
                IReadOnlyCollection<Key16> occurrencesFront = rowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).Occurrences;
                IReadOnlyCollection<Key16> occurrencesRear = rowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).Occurrences;

                // Only keys whose table colour type is PlatingColor are collected; keys from other
                // colour tables are skipped.
                foreach (var key in occurrencesFront.Where(c => c.GetTableColorType() == TableColorTypes.PlatingColor))
                {
                    keySetYcs.Add(key);
                }

                foreach (var key in occurrencesRear.Where(c => c.GetTableColorType() == TableColorTypes.PlatingColor))
                {
                    keySetYcs.Add(key);
                }
            }

            bool containsFault = false;

            // An empty set means the range uses no plating colour, and the check passes without
            // consulting the table.
            if (keySetYcs.Any())
            {
                containsFault = CheckPlatingColorTableAndYpi(state, keySetYcs, ref errorList);
            }

            return containsFault;
        }

        public bool CheckVariableStitchLength(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            // Negative bounds default to the first and last row, and toRowIndex is capped at the
            // last row. For example, with 50 rows, (-1, 80) becomes (0, 49) and (30, 10) is
            // swapped to (10, 30).
            fromRowIndex = fromRowIndex < 0 ? 0 : fromRowIndex;
            toRowIndex = toRowIndex < 0 ? state.NrOfRows - 1 : toRowIndex;
            toRowIndex = toRowIndex >= state.NrOfRows ? state.NrOfRows - 1 : toRowIndex;

            if (fromRowIndex > toRowIndex)
            {
                (fromRowIndex, toRowIndex) = (toRowIndex, fromRowIndex);
            }

            bool foundVsl = false;
            // These default control keys are read once. A null default is one of the conditions
            // under which the row's first-break key is forced into the row's control data further
            // down.
            Key16? defaultSlKeyF = state.DefaultControlData.Get<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront).Key;
            Key16? defaultSlKeyR = state.DefaultControlData.Get<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear).Key;

            // Every row is walked and the out-of-range ones are skipped by index, unlike the Where
            // filtering used by the split-yarn check.
            foreach (IRowData? rD in state.Rows)
            {
                if (rD.RowIndex < fromRowIndex || rD.RowIndex > toRowIndex)
                {
                    continue;
                }

                // Writable copies are edited below and stored back with rD.Set at the end of the
                // row. Until then the row keeps its previous stitch-length needle data.
                INeedleDataStitchLengthIndexFrontRw nDSlIF = rD.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();
                INeedleDataStitchLengthIndexRearRw nDSlIR = rD.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();

                // A bed counts as variable stitch length when its needle data holds more than one
                // distinct key. Rows where neither bed does are left untouched.
                bool hasVslF = nDSlIF.Occurrences.Count > 1;
                bool hasVslR = nDSlIR.Occurrences.Count > 1;

                if (!hasVslF && !hasVslR)
                {
                    continue;
                }

                IControlDataStitchLengthFrontRw cDSlF = rD.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront).GetWriteable();
                IControlDataStitchLengthRearRw cDSlR = rD.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear).GetWriteable();

                var naF_break = rD.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                var naR_break = rD.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

                // The first and last break needles on each bed bound the pattern part; -1 means
                // that bed has no break.
                int indexOfFirstBreakF = naF_break.IndexOf(e => IsBreak(e));
                int indexOfFirstBreakR = naR_break.IndexOf(e => IsBreak(e));

                bool breakInF = indexOfFirstBreakF != -1;
                bool breakInR = indexOfFirstBreakR != -1;

                int indexOfLastBreakF = breakInF ? naF_break.LastIndexOf(e => IsBreak(e)) : -1;
                int indexOfLastBreakR = breakInR ? naR_break.LastIndexOf(e => IsBreak(e)) : -1;

                if (hasVslF)
                {
                    //calc variable stitch length
                    // fix border vsl
                    if (breakInF)
                    {
                        Key16 beforeBreakKeyF = nDSlIF[indexOfFirstBreakF];

                        if (beforeBreakKeyF.Key != Key16.Empty.Key && (cDSlF.Key != null && cDSlF.Key.Value.Key != beforeBreakKeyF.Key))
                        {
                            for (int i = 0; i < indexOfFirstBreakF; i++)
                            {
                                nDSlIF[i] = beforeBreakKeyF;
                            }
                        }
                        else if (beforeBreakKeyF.Key == Key16.Empty.Key)
                        {
                            for (int i = 0; i < indexOfFirstBreakF; i++)
                            {
                                nDSlIF[i] = beforeBreakKeyF;
                            }
                        }

                        Key16 afterBreakKeyF = nDSlIF[indexOfLastBreakF];

                        if (afterBreakKeyF.Key != Key16.Empty.Key && (cDSlF.Key != null && cDSlF.Key.Value.Key != afterBreakKeyF.Key))
                        {
                            // The right border runs up to the machine's needle count, not to the
                            // length of the needle data.
                            for (int i = indexOfLastBreakF + 1; i < state.NrOfNeedles; i++)
                            {
                                nDSlIF[i] = afterBreakKeyF;
                            }
                        }
                        else if (afterBreakKeyF.Key == Key16.Empty.Key)
                        {
                            for (int i = indexOfLastBreakF + 1; i < state.NrOfNeedles; i++)
                            {
                                nDSlIF[i] = afterBreakKeyF;
                            }
                        }
                    }
                    else
                    {
                        // Without any break on this bed, every needle's stitch-length index is
                        // cleared to Key16.Empty.
                        for (int i = 0; i < state.NrOfNeedles; i++)
                        {
                            nDSlIF[i] = Key16.Empty;
                        }
                    }
                }

                // The rear bed repeats the front border handling, using its own break indexes and
                // control key.
                if (hasVslR)
                {
                    if (breakInR)
                    {
                        // fix border vsl
                        Key16 beforeBreakKeyR = nDSlIR[indexOfFirstBreakR];

                        if (beforeBreakKeyR.Key != Key16.Empty.Key && (cDSlR.Key != null && cDSlR.Key.Value.Key != beforeBreakKeyR.Key))
                        {
                            for (int i = 0; i < indexOfFirstBreakR; i++)
                            {
                                nDSlIR[i] = beforeBreakKeyR;
                            }
                        }
                        else if (beforeBreakKeyR.Key == Key16.Empty.Key)
                        {
                            for (int i = 0; i < indexOfFirstBreakR; i++)
                            {
                                nDSlIR[i] = beforeBreakKeyR;
                            }
                        }

                        Key16 afterBreakKeyR = nDSlIR[indexOfLastBreakR];

                        if (afterBreakKeyR.Key != Key16.Empty.Key && (cDSlR.Key != null && cDSlR.Key.Value.Key != afterBreakKeyR.Key))
                        {
                            for (int i = indexOfLastBreakR + 1; i < state.NrOfNeedles; i++)
                            {
                                nDSlIR[i] = afterBreakKeyR;
                            }
                        }
                        else if (afterBreakKeyR.Key == Key16.Empty.Key)
                        {
                            for (int i = indexOfLastBreakR + 1; i < state.NrOfNeedles; i++)
                            {
                                nDSlIR[i] = afterBreakKeyR;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < state.NrOfNeedles; i++)
                        {
                            nDSlIR[i] = Key16.Empty;
                        }
                    }
                }

                // Sub-groups are filled only for a bed that has breaks; otherwise they stay empty
                // and the bridging and filling steps below do nothing.
                List<(int startIndex, int endIndex)> subGroupsF = new List<(int startIndex, int endIndex)>();

                List<(int startIndex, int endIndex)> subGroupsR = new List<(int startIndex, int endIndex)>();

                if (breakInF)
                {
                    FindAllVslSubGroups(naF_break, ref subGroupsF);
                }

                if (breakInR)
                {
                    FindAllVslSubGroups(naR_break, ref subGroupsR);
                }

                // connect all breaks so that we only have one per vsl pattern part
                if (hasVslF)
                {
                    if (subGroupsF.Count > 1)
                    {
                        for (var sgIndex = 0; sgIndex < subGroupsF.Count - 1; sgIndex++)
                        {
                            // The tuple's second element is used as a length. For a sub-group (10,
                            // 3) the last needle is 10+3-1=12, and the gap runs from there to the
                            // next sub-group's start.
                            int subGroupStartIndex = subGroupsF[sgIndex].startIndex + subGroupsF[sgIndex].endIndex - 1;
                            int subGroupEndIndex = subGroupsF[sgIndex + 1].startIndex;

                            // The fill keys are read just outside the bridged stretch: C from the
                            // needle left of it and E from the needle right of it.
                            Key16 vslKeyC = nDSlIF[subGroupStartIndex - 1];
                            Key16 vslKeyE = nDSlIF[subGroupEndIndex + 1];

                            // When both neighbours share a key, the whole stretch from the group's
                            // last needle to the next group's start takes that key.
                            if (vslKeyC.Key == vslKeyE.Key)
                            {
                                for (; subGroupStartIndex <= subGroupEndIndex; subGroupStartIndex++)
                                {
                                    nDSlIF[subGroupStartIndex] = vslKeyC;
                                }

                                continue;
                            }

                            // Otherwise the stretch is filled from both ends toward the middle.
                            // For 12..17, needles 12-14 get C and 15-17 get E. For 12..16, needle
                            // 14 in the middle gets C.
                            for (; subGroupStartIndex <= subGroupEndIndex; subGroupStartIndex++, subGroupEndIndex--)
                            {
                                nDSlIF[subGroupStartIndex] = vslKeyC;
                                if (subGroupStartIndex != subGroupEndIndex)
                                {
                                    nDSlIF[subGroupEndIndex] = vslKeyE;
                                }
                            }
                        }
                    }
                }

                // The rear bed bridges its sub-groups with the same arithmetic and neighbour keys
                // as the front bed.
                if (hasVslR)
                {
                    if (subGroupsR.Count > 1)
                    {
                        for (var sgIndex = 0; sgIndex < subGroupsR.Count - 1; sgIndex++)
                        {
                            int subGroupStartIndex = subGroupsR[sgIndex].startIndex + subGroupsR[sgIndex].endIndex - 1;
                            int subGroupEndIndex = subGroupsR[sgIndex + 1].startIndex;

                            Key16 vslKeyC = nDSlIR[subGroupStartIndex - 1];
                            Key16 vslKeyE = nDSlIR[subGroupEndIndex + 1];

                            if (vslKeyC.Key == vslKeyE.Key)
                            {
                                for (; subGroupStartIndex <= subGroupEndIndex; subGroupStartIndex++)
                                {
                                    nDSlIR[subGroupStartIndex] = vslKeyC;
                                }

                                continue;
                            }

                            for (; subGroupStartIndex <= subGroupEndIndex; subGroupStartIndex++, subGroupEndIndex--)
                            {
                                nDSlIR[subGroupStartIndex] = vslKeyC;
                                if (subGroupStartIndex != subGroupEndIndex)
                                {
                                    nDSlIR[subGroupEndIndex] = vslKeyE;
                                }
                            }
                        }
                    }
                }

                // fill the border vsl with the fixed vsl's
                if (hasVslF)
                {
                    if (subGroupsF.Count > 0)
                    {
                        foreach ((int startIndex, int endIndex) subGroup in subGroupsF)
                        {
                            // Only sub-groups that IsVslSubGroup accepts are expanded. The nested
                            // sub-groups it yields are then filled, except the one starting where
                            // the outer group starts.
                            if (!IsVslSubGroup(naF_break, subGroup))
                            {
                                continue;
                            }

                            List<(int startIndex, int endIndex)> allVslSubgroups = new List<(int startIndex, int endIndex)>();
                            FindAllVslSubGroup(naF_break, subGroup, ref allVslSubgroups);

                            foreach ((int startIndex, int endIndex) allVslSubgroup in allVslSubgroups)
                            {
                                if (allVslSubgroup.startIndex == subGroup.startIndex)
                                {
                                    continue;
                                }

                                int start = allVslSubgroup.startIndex;
                                // As above, the second element is a length. For (30, 4) the
                                // stretch runs over needles 30 to 33.
                                int end = allVslSubgroup.startIndex + allVslSubgroup.endIndex - 1;

                                // A one-needle stretch simply copies its left neighbour's key.
                                if (start == end)
                                {
                                    nDSlIF[start] = nDSlIF[start - 1];
                                    continue;
                                }

                                Key16 vslKeyC = nDSlIF[start - 1];
                                Key16 vslKeyE = nDSlIF[end + 1];

                                // Longer stretches use the same rule as the bridging step. A
                                // uniform neighbour key fills everything; otherwise C fills from
                                // the left, E fills from the right, and C takes the middle needle.
                                if (vslKeyC.Key == vslKeyE.Key)
                                {
                                    for (; start <= end; start++)
                                    {
                                        nDSlIF[start] = vslKeyC;
                                    }

                                    continue;
                                }

                                for (; start <= end; start++, end--)
                                {
                                    nDSlIF[start] = vslKeyC;
                                    if (start != end)
                                    {
                                        nDSlIF[end] = vslKeyE;
                                    }
                                }
                            }
                        }
                    }
                }

                // The rear bed fills its nested sub-groups in the same way as the front.
                if (hasVslR)
                {
                    if (subGroupsR.Count > 0)
                    {
                        foreach ((int startIndex, int endIndex) subGroup in subGroupsR)
                        {
                            if (!IsVslSubGroup(naR_break, subGroup))
                            {
                                continue;
                            }

                            List<(int startIndex, int endIndex)> allVslSubgroups = new List<(int startIndex, int endIndex)>();
                            FindAllVslSubGroup(naR_break, subGroup, ref allVslSubgroups);

                            foreach ((int startIndex, int endIndex) allVslSubgroup in allVslSubgroups)
                            {
                                if (allVslSubgroup.startIndex == subGroup.startIndex)
                                {
                                    continue;
                                }

                                int start = allVslSubgroup.startIndex;
                                int end = allVslSubgroup.startIndex + allVslSubgroup.endIndex - 1;

                                if (start == end)
                                {
                                    nDSlIR[start] = nDSlIR[start - 1];
                                    continue;
                                }

                                Key16 vslKeyC = nDSlIR[start - 1];
                                Key16 vslKeyE = nDSlIR[end + 1];

                                if (vslKeyC.Key == vslKeyE.Key)
                                {
                                    for (; start <= end; start++)
                                    {
                                        nDSlIR[start] = vslKeyC;
                                    }

                                    continue;
                                }

                                for (; start <= end; start++, end--)
                                {
                                    nDSlIR[start] = vslKeyC;
                                    if (start != end)
                                    {
                                        nDSlIR[end] = vslKeyE;
                                    }
                                }
                            }
                        }
                    }
                }

                // for each row calculate the control data
                if (hasVslF)
                {
                    // The key at the first break stands for the row's variable stitch length.
                    // Occurrences is read after all the edits above, so it reflects the rewritten
                    // needle data.
                    var vslKey = nDSlIF[indexOfFirstBreakF];
                    var vslKeyNrOfUses = nDSlIF.Occurrences;

                    Key16 fixKey = Key16.Empty;
                    // A missing row control key is treated as Key16.Empty in the three tests
                    // below.
                    var hasCVslKey = cDSlF.Key.GetValueOrDefault(Key16.Empty);

                    // The break key becomes the row's control key in three cases. In the first, a
                    // single distinct non-empty key differs from the control key. In the second,
                    // several keys exist, none equal to the control key and none empty. In the
                    // third, the row has no control key and there is no default front key.
                    if (vslKeyNrOfUses.Count == 1 && vslKey.Key != Key16.Empty.Key && hasCVslKey.Key != vslKey.Key)
                    {
                        fixKey = vslKey;
                    }
                    else if (vslKeyNrOfUses.Count > 1 && !vslKeyNrOfUses.Contains(hasCVslKey) && !vslKeyNrOfUses.Contains(Key16.Empty))
                    {
                        fixKey = vslKey;
                    }
                    else if (hasCVslKey.Key == Key16.Empty.Key && defaultSlKeyF == null)
                    {
                        fixKey = vslKey;
                    }

                    if (fixKey.Key != Key16.Empty.Key)
                    {
                        // A fresh writable control object is fetched for the write instead of
                        // reusing cDSlF.
                        IControlDataStitchLengthFrontRw cSLF = rD.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront).GetWriteable();
                        cSLF.SetKey(fixKey);
                        rD.Set(ControlDataKind.StitchLengthFront, cSLF);
                    }

                    // When a key with value 0 is among several keys, the row counts as variable
                    // only if some other key differs from the row's control key. The control key
                    // is re-read here, so a key set just above is the one compared. Without a 0
                    // key, any second distinct key marks the row.
                    if (vslKeyNrOfUses.Any(slKey => slKey.Key == 0))
                    {
                        if (vslKeyNrOfUses.Count > 1)
                        {
                            if (rD.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront).Key is { } slKeyControlData)
                            {
                                bool containsFault = vslKeyNrOfUses.Any(slKey => slKey.Key != 0 && slKey.Key != slKeyControlData.Key);

                                // foundVsl is only ever raised, never cleared, so one matching row
                                // on either bed sets the result for the whole range.
                                foundVsl |= containsFault;
                            }
                        }
                    }
                    else
                    {
                        foundVsl |= vslKeyNrOfUses.Count > 1;
                    }
                }

                // The rear bed chooses and writes its control key, and updates foundVsl, with the
                // same three cases and the same test as the front.
                if (hasVslR)
                {
                    var vslKey = nDSlIR[indexOfFirstBreakR];
                    var vslKeyNrOfUses = nDSlIR.Occurrences;

                    Key16 fixKey = Key16.Empty;
                    var hasCVslKey = cDSlR.Key.GetValueOrDefault(Key16.Empty);

                    if (vslKeyNrOfUses.Count == 1 && vslKey.Key != Key16.Empty.Key && hasCVslKey.Key != vslKey.Key)
                    {
                        fixKey = vslKey;
                    }
                    else if (vslKeyNrOfUses.Count > 1 && !vslKeyNrOfUses.Contains(hasCVslKey) && !vslKeyNrOfUses.Contains(Key16.Empty))
                    {
                        fixKey = vslKey;
                    }
                    else if (hasCVslKey.Key == Key16.Empty.Key && defaultSlKeyR == null)
                    {
                        fixKey = vslKey;
                    }

                    if (fixKey.Key != Key16.Empty.Key)
                    {
                        IControlDataStitchLengthRearRw cSLR = rD.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear).GetWriteable();
                        cSLR.SetKey(fixKey);
                        rD.Set(ControlDataKind.StitchLengthRear, cSLR);
                    }

                    if (vslKeyNrOfUses.Any(slKey => slKey.Key == 0))
                    {
                        if (vslKeyNrOfUses.Count > 1)
                        {
                            if (rD.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear).Key is { } slKeyControlData)
                            {
                                bool containsFault = vslKeyNrOfUses.Any(slKey => slKey.Key != 0 && slKey.Key != slKeyControlData.Key);
                                foundVsl |= containsFault;
                            }
                        }
                    }
                    else
                    {
                        foundVsl |= vslKeyNrOfUses.Count > 1;
                    }
                }

                // The edited needle data is stored back only for beds that were variable. The
                // other bed's data stays as it was read.
                if (hasVslF)
                {
                    rD.Set(NeedleDataKind.StitchLengthIndexFront, nDSlIF);
                }

                if (hasVslR)
                {
                    rD.Set(NeedleDataKind.StitchLengthIndexRear, nDSlIR);
                }
            }

            // generate property VSL = true/false for user info
            propertyAsBool["HasNPJ"] = foundVsl;

            // The return value is false on every path, so callers learn about variable stitch
            // lengths only through propertyAsBool and the rewritten row data.
            return false;
        }
    }
}
