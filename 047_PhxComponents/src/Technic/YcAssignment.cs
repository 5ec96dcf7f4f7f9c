/*
 * Drives the yarn carrier assignment for an order. Run computes yarn areas with
 * YarnAreaCalculation, rejects a yarn shared by several design colors and carriers on locked
 * positions, passes the result to FDFTrackAssignmentCalculation, and repeats both steps from
 * scratch when the earlier assignment cannot be kept. The SpansOfOrder and status that Run stores
 * are shared state: the editing methods (carrier replacement, moved technic colors, knit-in and
 * knit-out, presets, magazine recolor) change that stored result in place. Those methods do
 * nothing until Run has stored a result whose status is not FailedDisableEdit. Messages from
 * pattern expansion are collected once at construction and listed before those of the latest run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Technic.YarnAreaCalculator;
using Phx.Components.Infrastructure;
using Phx.Components.Tools;
using Phx.Components.Technic.Messages;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Native;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Business;
using static Phx.Components.Technic.IAllRegionsRecolor;

namespace Phx.Components.Technic
{
#nullable enable
    /// <summary>
    /// Holds the result of the last stored run between calls, so the editing methods can work on it
    /// without another calculation.
    /// </summary>
    public class YcAssignment
    {
        /// <summary>
        /// Order whose single patterns, slim recolor state and yarn carrier track table are read by
        /// every calculation here.
        /// </summary>
        private IOrderData order;
        /// <summary>
        /// Messages of the latest Run or ReassignYarnCarriers. Each of those calls replaces the
        /// list rather than appending to it.
        /// </summary>
        private List<EvidenceMessage> messages;
        /// <summary>
        /// Filled once in the constructor from the expanded state of each single pattern, and never
        /// cleared afterwards.
        /// </summary>
        private readonly List<EvidenceMessage> messagesFromExpand;
        /// <summary>
        /// Set when any expansion message is an error. Run and ReassignYarnCarriers then return
        /// FailedDisableEdit before doing any work.
        /// </summary>
        private bool fatalErrorDuringExpand;
        /// <summary>
        /// Spans stored by the last run that kept its result; null until then. All editing methods
        /// check this before use.
        /// </summary>
        SpansOfOrder? lastSpansOfOrder;
        /// <summary>
        /// Starts as FailedDisableEdit, so the editing methods stay inactive until Run stores a
        /// better status.
        /// </summary>
        RecolorStatus lastRecolorStatus;

        (int tableIndex, UiYarnAreaCore[] uiYarnAreaCores)[]? lastUiYarnAreaByColor;
        /// <summary>
        /// Mode used for every later calculation and for polygon recalculation.
        /// </summary>
        IAllRegionsRecolor.ViewMode viewMode;

        /// <summary>
        /// A changed mode recalculates the UI yarn area polygons of the stored spans at once.
        /// Passing the current mode returns early, so nothing is recalculated.
        /// </summary>
        public void SetViewMode(IAllRegionsRecolor.ViewMode mode)
        {
            if (viewMode == mode) return;
            viewMode = mode;
            if (lastSpansOfOrder is not null)
            {
                // One array of slim-state row indexes per single pattern, in the order of
                // OrderedSinglePatterns, which the polygon calculation expects.
                int[][] lastLinesForEverySinglePattern = order.OrderedSinglePatterns.Select(s => s.RowIndexsInRecolorSlimState).ToArray();
                YarnAreaCalculation.CalculatePolygonsForUIYarnAreas(lastSpansOfOrder, lastLinesForEverySinglePattern, order.RecolorSlimState, mode);
            }
        }

        public IAllRegionsRecolor.ViewMode GetViewMode()
        {
            return viewMode;
        }

        /// <summary>
        /// Sequential ids starting at 0; Max_TypeId follows the last entry and so equals their
        /// count.
        /// </summary>
        private enum ETypeId
        {
            NativeFormSpan_TypeId = 0,
            NativeFormSpanRow_TypeId,

            NativeLinkedColorRow_TypeId,
            NativeLinkedColorSpan_TypeId,

            NativePartSeperation_TypeId,
            NativePartSeperationRow_TypeId,

            NativeYarnSegmentSpan_TypeId,
            NativeYarnSegmentSpanRow_TypeId,

            RecolorOrderData_TypeId,
            RecolorSinglePattern_TypeId,

            NativeColorEntry_TypeId,
            NativePerColorData_TypeId,
            NativeColorFactory_TypeId,
            NativeSpanLink_TypeId,

            ConnectionModuleParameters_TypeId,
            YarnAreaCalculationParameters_TypeId,
            NativeDisplayParameters_TypeId,
            DesignNotChangedSinceLastRecolor_TypeId,
            NativeConnectionModuleInstance_TypeId,
            NativeConnectionModuleData_TypeId,
            NativeConnectionData_TypeId,
            NativeKnitOut_TypeId,
            Max_TypeId,
        }

        /// <summary>
        /// Scans the expansion messages of every single pattern once. Later runs reuse the
        /// collected messages and the error flag instead of rescanning.
        /// </summary>
        public YcAssignment(IOrderData order, ViewMode mode)
        {
            this.order = order;
            this.messages = [];
            messagesFromExpand = [];
            this.lastSpansOfOrder = null;
            this.lastRecolorStatus = RecolorStatus.FailedDisableEdit;
            viewMode = mode;
            fatalErrorDuringExpand = false;
            foreach (ISinglePatternData s in this.order.SinglePatterns)
            {
                foreach (IEvidenceMessageData message in s.ExpandedState.EvidenceMessages)
                {
                    if (message.IsError)
                    {
                        fatalErrorDuringExpand = true;
                    }
                    // Each message is cloned with its back references cleared before being
                    // wrapped, so the stored copies do not point back into the pattern data.
                    var em = new EvidenceMessage(message.CloneAndClearBackReferences());
                    messagesFromExpand.Add(em);
                }
            }


        }

        public IYcAssignment? GetYcAssignmentNative()
        {
            return null;
        }


        /// <summary>
        /// First pass tries to keep the previous assignment; if one yarn is shared by several
        /// non-technic design colors, or track assignment returns FailedEnableEdit, a second pass
        /// recalculates with initialization and reports that the previous assignment was ignored. A
        /// result is stored in lastSpansOfOrder only on the paths that assign it; a locked-carrier
        /// failure and a final FailedDisableEdit leave the earlier stored result in place.
        /// </summary>
        public RecolorStatus Run(bool initialisieren, bool writeOnlyTechnikAndRecognized)
        {
            if (fatalErrorDuringExpand)
            {
                return RecolorStatus.FailedDisableEdit;
            }

            SpansOfOrder? spansOfOrderFromNative = null;

            bool tryWithInitialization = false;


            // Messages of the previous run are dropped here; expansion messages survive in their
            // own list.
            messages = [];



            // Created once so that the second pass reuses the same calculation object.
            var yarnAreaCalculation = new YarnAreaCalculation(this.order);


            // Only an Ok result feeds back its carriers; after a failed run the UI areas kept from
            // an earlier run are passed instead.
            if (lastSpansOfOrder is not null && lastRecolorStatus == RecolorStatus.Ok)
            {
                lastSpansOfOrder.UpdateYcOfUIYarnAreas();
                lastUiYarnAreaByColor = lastSpansOfOrder.uiYarnAreasByColor;
            }


            RecolorStatus recolorStatusA = yarnAreaCalculation.Run(
                initialisieren,
                lastUiYarnAreaByColor,
                viewMode,
                out SpansOfOrder spansOfOrder,
                out int[]? assignedYarns,
                out var spansOfOrderMessages);


            // Filled by the first track assignment and reported only on the first-pass return
            // paths or when the final status is FailedDisableEdit.
            List<EvidenceMessage?> currentPatternEvidenceMessages = [];
            // On an initializing run there is no earlier assignment that could conflict, so the
            // duplicate check is skipped.
            if (assignedYarns is not null && !initialisieren)
            {
                // Maps each assigned yarn index to the positions in assignedYarns that use it. For
                // example, assignedYarns [0, 3, 3, 5] gives {3: [1, 2], 5: [3]} and sets
                // usedTwice; the 0 entry is skipped.
                var used = new Dictionary<int, List<int>>();
                var usedTwice = false;

                for (int i = 0; i < assignedYarns.Length; i++)
                {
                    var index = assignedYarns[i];
                    // Zero and negative entries mean no yarn is assigned and take no part in the
                    // duplicate check.
                    if (index <= 0)
                    {
                        continue;
                    }

                    //aggregate indices
                    if (used.ContainsKey(index))
                    {
                        used[index].Add(i);
                        usedTwice = true;
                    }
                    else
                    {
                        used.Add(index, [i]);
                    }
                }


                if (usedTwice)
                {
                    //Go through all indices
                    foreach (var (yarnIndex, yarnAreaList) in used)
                    {
                        //Ignore entries with less than two areas
                        if (yarnAreaList.Count <= 1)
                        {
                            continue;
                        }

                        var designColorTypeFoundAlready = false;

                        // Positions in assignedYarns are used directly as indexes into
                        // spansOfOrder.YcAreas. A second non-technic design color on the same yarn
                        // forces the initializing retry, while technic colors may share a yarn
                        // freely.
                        foreach (var designColorIndex in yarnAreaList)
                        {
                            //Ignore techile colors
                            if (spansOfOrder.YcAreas[designColorIndex].DesignColorKey.GetTableColorType() == TableColorTypes.TechnicColor)
                            {
                                continue;
                            }

                            if (designColorTypeFoundAlready)
                            {
                                tryWithInitialization = true;
                            }
                            else
                            {
                                designColorTypeFoundAlready = true;
                            }
                        }
                    }
                }
            }

            // Skipping this block on a duplicate goes straight to the retry below with the
            // first-pass status unchanged.
            if (tryWithInitialization == false)
            {
                // The expanded data already matches the yarn carriers, so the result is stored as
                // Ok without track assignment and without adding calculation messages.
                if (recolorStatusA == RecolorStatus.OKExpandedEqualToYc)
                {
                    recolorStatusA = RecolorStatus.Ok;
                    lastSpansOfOrder = spansOfOrder;
                    lastRecolorStatus = recolorStatusA;
                    return recolorStatusA;
                }

                if (recolorStatusA != RecolorStatus.Ok)
                {
                    if (spansOfOrderMessages is not null)
                    {
                        messages.AddRange(spansOfOrderMessages);
                    }

                    lastSpansOfOrder = spansOfOrder;
                    lastRecolorStatus = recolorStatusA;
                    return recolorStatusA;
                }

                // Every yarn carrier area is checked against the lock state of the table track,
                // and one message is added per offending area before failing.
                var tableYarnCarrierList = new YarnCarrierTrackInformation(order.TableYcTrack);
                bool yarnCarrierOnLockedPositionUsed = false;
                foreach (var ycArea in spansOfOrder.YcAreas)
                {
                    if (ycArea.DesignColorKey.GetTableColorType() != TableColorTypes.YarnCarrierColor)
                    {
                        continue;
                    }

                    ushort ycMainNumber = ycArea.DesignColorKey.GetColorKeyMainNumber();
                    // Example: main number 70 gives ycIndex 5, group yc4 = 1 and remainder 1,
                    // which is below 2, so the left side of group 1 is checked. Main number 72
                    // gives remainder 3 and the right side of group 1.
                    int ycIndex = ycMainNumber - 65;

                    int yc4 = ycIndex / 4;

                    if ((ycIndex - yc4 * 4) < 2)
                    {
                        if (tableYarnCarrierList.IsLeftSideLocked(yc4))
                        {
                            string colorName = ColorFactory.GetNameForColorIndex(ycMainNumber, spansOfOrder.ColorFactory.ycTable);
                            messages.Add(new YCA_YarnCarrierOnLockedPositionUsedMessage(colorName, null));
                            yarnCarrierOnLockedPositionUsed = true;
                        }
                    }
                    else
                    {
                        if (tableYarnCarrierList.IsRightSideLocked(yc4))
                        {
                            string colorName = ColorFactory.GetNameForColorIndex(ycMainNumber, spansOfOrder.ColorFactory.ycTable);
                            messages.Add(new YCA_YarnCarrierOnLockedPositionUsedMessage(colorName, null));
                            yarnCarrierOnLockedPositionUsed = true;
                        }
                    }

                }

                // Returns without storing spansOfOrder or the status, so editing methods keep
                // working on the previous stored result.
                if (yarnCarrierOnLockedPositionUsed)
                {
                    return RecolorStatus.FailedEnableEdit;
                }

                // Writes the track assignment using the yarns from the area calculation; its
                // evidence messages go into currentPatternEvidenceMessages.
                var assignment = new FDFTrackAssignmentCalculation(this.order);
                recolorStatusA = assignment.Run(
                    currentPatternEvidenceMessages,
                    spansOfOrder,
                    assignedYarns,
                    writeOnlyTechnikAndRecognized,
                    initialisieren);

                if (recolorStatusA == RecolorStatus.OKExpandedEqualToYc)
                {
                    recolorStatusA = RecolorStatus.Ok;
                }

                CompareManagedAndNative(spansOfOrderFromNative, spansOfOrder);

                // Runs after track assignment, which still reads the span members being cleared.
                YarnColorAndCarrierUtils.ClearUnusedMemberVariablesOfAllSpans(spansOfOrder.SpansOfSinglePattern);

                // Ok and FailedDisableEdit end the run here. FailedEnableEdit ends it only when a
                // retry would add nothing, that is when already initializing or when there is no
                // assignment to drop.
                switch (recolorStatusA)
                {
                    case RecolorStatus.Ok:
                    case RecolorStatus.FailedDisableEdit:
                        {
                            if (spansOfOrderMessages is not null)
                            {
                                messages.AddRange(spansOfOrderMessages);
                            }
                            messages.AddRange(currentPatternEvidenceMessages);
                            lastSpansOfOrder = spansOfOrder;
                            lastRecolorStatus = recolorStatusA;
                            return recolorStatusA;
                        }
                    case RecolorStatus.FailedEnableEdit:
                        {
                            if (initialisieren || assignedYarns is null)
                            {
                                if (spansOfOrderMessages is not null)
                                {
                                    messages.AddRange(spansOfOrderMessages);
                                }
                                messages.AddRange(currentPatternEvidenceMessages);
                                lastSpansOfOrder = spansOfOrder;
                                lastRecolorStatus = recolorStatusA;
                                return recolorStatusA;
                            }
                            // Falls through to the initializing retry below.
                            break;
                        }
                }
            }

            // Reached after a duplicate yarn or after FailedEnableEdit on a non-initializing run.
            // Both passes of the retry discard the previous UI yarn areas.
            if (!initialisieren && assignedYarns is not null)
            {
                recolorStatusA = yarnAreaCalculation.Run(
                    true, 
                    null, 
                    viewMode, 
                    out spansOfOrder,
                    out assignedYarns,
                    out var messages2);

                if (messages2 is not null)
                {
                    messages.AddRange(messages2);

                    // A different color on the beds cannot be resolved by track assignment, so the
                    // run ends before track assignment and nothing is stored.
                    if (messages2.Any(m => m is YCA_ErrorDifferentColorOnBedsMessage))
                    {
                        return RecolorStatus.FailedDisableEdit;
                    }
                }

                var assignment = new FDFTrackAssignmentCalculation(this.order);
                // Evidence from the retry goes into a separate list, so the first-pass evidence
                // stays available for the FailedDisableEdit path at the end.
                var currentPatternEvidenceMessagesIgnored = new List<EvidenceMessage?>();
                recolorStatusA = assignment.Run(
                    currentPatternEvidenceMessagesIgnored,
                    spansOfOrder, assignedYarns,
                    writeOnlyTechnikAndRecognized,
                    initialisieren);

                if (messages2 is not null)
                {
                    messages.AddRange(messages2);
                }

                messages.AddRange(currentPatternEvidenceMessagesIgnored);

                // Tells the user that the earlier carrier assignment was replaced by a fresh one.
                if (recolorStatusA == RecolorStatus.Ok)
                {
                    messages.Add(new YCA_PreviousYcAssignmentIgnoredMessage(null));
                }
            }

            // Any status except FailedDisableEdit stores the retry result. FailedDisableEdit keeps
            // the previous stored result and adds the first-pass messages next to the retry
            // messages.
            if (recolorStatusA != RecolorStatus.FailedDisableEdit)
            {
                lastSpansOfOrder = spansOfOrder;
                lastRecolorStatus = recolorStatusA;
                return recolorStatusA;
            }

            if (spansOfOrderMessages is not null)
            {
                messages.AddRange(spansOfOrderMessages);
            }
            messages.AddRange(currentPatternEvidenceMessages);
            return recolorStatusA;
        }

        private void CompareManagedAndNative(SpansOfOrder? spansOfOrderFromNative, SpansOfOrder spansOfOrder)
        {
        }



        /// <summary>
        /// Each index must be in range for YarnAreas. The same key is also written to the YC area
        /// that the yarn area points to, so both lists stay in step.
        /// </summary>
        public void SetYcDefinitionColorToYarnAreas(Key16 ycDefinitionColor, IList<uint> yarnAreasToSet)
        {
            if (lastSpansOfOrder is null || lastRecolorStatus == RecolorStatus.FailedDisableEdit)
            {
                return;
            }

            foreach (uint yarnAreaIndex in yarnAreasToSet)
            {
                lastSpansOfOrder.YarnAreas[(int)yarnAreaIndex].ycKey = ycDefinitionColor;
                lastSpansOfOrder.YcAreas[lastSpansOfOrder.YarnAreas[(int)yarnAreaIndex].YcAreaIndex].ycOrMagazinKey = ycDefinitionColor;
            }
        }

        /// <summary>
        /// Keys are matched by their raw 16-bit value. A mapping entry of 0 counts as no
        /// replacement, so a key cannot be remapped to 0. Sintral names are rewritten afterwards,
        /// and that method applies the same stored-state check itself.
        /// </summary>
        public void ReplaceYarnCarriers(Dictionary<Key16, Key16> ycOrMagazinMainNumbersToChange)
        {


            // One slot per possible ushort key, 65536 entries, so each lookup below is a direct
            // array index.
            ushort[] mapping = new ushort[UInt16.MaxValue + 1];
            foreach (var oldToNew in ycOrMagazinMainNumbersToChange)
            {
                mapping[oldToNew.Key.Key] = oldToNew.Value.Key;
            }

            if (lastSpansOfOrder is not null && lastRecolorStatus != RecolorStatus.FailedDisableEdit)
            {
                foreach (YarnArea ya in lastSpansOfOrder.YarnAreas)
                {
                    if (mapping[(int)ya.ycKey.Key] != 0)
                    {
                        ya.ycKey.Key = mapping[(int)ya.ycKey.Key];
                    }
                }
                foreach (YcArea yca in lastSpansOfOrder.YcAreas)
                {
                    if (mapping[(int)yca.ycOrMagazinKey.Key] != 0)
                    {
                        yca.ycOrMagazinKey.Key = mapping[(int)yca.ycOrMagazinKey.Key];
                    }
                }
            }
            WriteBackSintralNames();
        }

        /// <summary>
        /// Names every yarn carrier used by a YC area as its track number followed by a letter for
        /// its rank on that track. For example, two carriers on track 3 with base positions 2 and 5
        /// become "3A" and "3B".
        /// </summary>
        public void WriteBackSintralNames()
        {
            if (lastSpansOfOrder is null || lastRecolorStatus == RecolorStatus.FailedDisableEdit)
            {
                return;
            }

            ITableRefYc table = lastSpansOfOrder.ColorFactory.ycTable;

            // Seventeen buckets, one per track 0 to 16; item.Track indexes them directly, so track
            // values must stay below 17.
            var itemsByTrack = new List<List<ITableItemRefYc>>(17);
            for (int track = 0; track < itemsByTrack.Capacity; track++)
            {
                itemsByTrack.Add([]);
            }

            foreach (YcArea ycArea in lastSpansOfOrder.YcAreas)
            {
                if (ycArea.ycOrMagazinKey.GetTableColorType() == TableColorTypes.YarnCarrierColor)
                {
                    ITableItemRefYc item = table[ycArea.ycOrMagazinKey];
                    byte track = item.Track;
                    // Several YC areas can use the same table item; the Contains check names each
                    // item only once.
                    if (!itemsByTrack[track].Contains(item))
                    {
                        itemsByTrack[track].Add(item);
                    }
                }
            }

            var trackIndex = new char[] { 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H' };
            for (int track = 0; track < itemsByTrack.Count; track++)
            {
                // Sorting by ascending BasePosition fixes which item gets which letter within a
                // track.
                itemsByTrack[track].Sort((ITableItemRefYc a, ITableItemRefYc b) => a.BasePosition - b.BasePosition);
                for (int index = 0; index < itemsByTrack[track].Count; index++)
                {
                    ITableItemRefYc table2 = itemsByTrack[track][index];
                    ReadOnlySpan<char> part1 = track.ToString();
                    char part2 = trackIndex[index];

                    table2.YarnCarrierSintralName = string.Concat(part1, new ReadOnlySpan<char>(in part2));
                }
            }
        }

        /// <summary>
        /// Three steps in order: redirect design-color areas from the moved item to the
        /// destination, then copy each used technic color's assigned carrier onto its areas, then
        /// recompute knit in opposite side when any single pattern allows it automatically.
        /// </summary>
        public void UpdateYarnAreasForMovedTechnikcColor(Key16 movedYcTableItem, Key16 destinationYcTableItem)
        {
            if (lastSpansOfOrder is null || lastRecolorStatus == RecolorStatus.FailedDisableEdit)
            {
                return;
            }

            bool isUsedByDesignColorMoved = lastSpansOfOrder.ColorFactory.ycTable[movedYcTableItem].YcData.IsUsedByDesignColor;
            bool isUsedByDesignColorDestination = lastSpansOfOrder.ColorFactory.ycTable[destinationYcTableItem].YcData.IsUsedByDesignColor;

            // Redirects only when the moved item has no design-color use and the destination has
            // one. Areas of technic colors keep their key, because the next loop sets them from
            // the technic color table.
            if (isUsedByDesignColorMoved == false && isUsedByDesignColorDestination)
            {
                foreach (YarnArea ya in lastSpansOfOrder.YarnAreas)
                {
                    if (ya.ycKey.Key == movedYcTableItem.Key
                        && ya.DesignColorKey.GetTableColorType() != TableColorTypes.TechnicColor)
                    {
                        ya.ycKey.Key = destinationYcTableItem.Key;
                    }
                }
                foreach (YcArea yca in lastSpansOfOrder.YcAreas)
                {
                    if (yca.ycOrMagazinKey.Key == movedYcTableItem.Key
                        && yca.DesignColorKey.GetTableColorType() != TableColorTypes.TechnicColor)
                    {
                        yca.ycOrMagazinKey.Key = destinationYcTableItem.Key;
                    }
                }
            }

            foreach (ITableItemRefTechnicColor techUsed in lastSpansOfOrder.ColorFactory.tcTable)
            {
                // Technic colors that are unused, or that have no carrier assigned, leave their
                // areas unchanged.
                if (techUsed.IsUsed && techUsed.AssignedYarnCarrierKey.Key != Key16.Empty.Key)
                {
                    Key16 designColorId = techUsed.Key;
                    foreach (YarnArea ya in lastSpansOfOrder.YarnAreas)
                    {
                        if (ya.DesignColorKey.Key == designColorId.Key)
                        {
                            ya.ycKey = techUsed.AssignedYarnCarrierKey;
                        }
                    }
                    foreach (YcArea yca in lastSpansOfOrder.YcAreas)
                    {
                        if (yca.DesignColorKey.Key == designColorId.Key)
                        {
                            yca.ycOrMagazinKey = techUsed.AssignedYarnCarrierKey;
                            // The assigned index is kept equal to the raw key, and the sort below
                            // uses it when there is no old key.
                            yca.AssignedYarnCarrierIndex = techUsed.AssignedYarnCarrierKey.Key;
                        }
                    }
                }
            }
            {

                // knit in opposite side
                bool oppositeSideActiveallowed = false;
                foreach (SpansOfSinglePattern spansOfSinglePattern in lastSpansOfOrder.SpansOfSinglePattern)
                {
                    // One single pattern using the automatic mode is enough to trigger the
                    // recalculation for the whole order.
                    if (spansOfSinglePattern.UseAutomaticKnitInOpositeSide())
                    {
                        oppositeSideActiveallowed = true;
                    }
                }

                if (oppositeSideActiveallowed)
                {
                    //reorder ycAreas List<YcArea>
                    var sortYcAreaList = new List<YcArea>();

                    //add only the first YaAreaRow into the reorderedList
                    var ycAreasForYCKeys = new Dictionary<Key16, List<YcArea>>();
                    // Groups the YC areas by carrier key. Only yarn carrier colors are grouped, so
                    // magazine and other keys get no sorted copy.
                    foreach (YcArea ycArea in lastSpansOfOrder.YcAreas)
                    {
                        if (ycArea.ycOrMagazinKey.GetTableColorType() == TableColorTypes.YarnCarrierColor)
                        {
                            //store the areas for the YCs
                            if (!ycAreasForYCKeys.ContainsKey(ycArea.ycOrMagazinKey))
                            {
                                ycAreasForYCKeys[ycArea.ycOrMagazinKey] = [];
                            }
                            ycAreasForYCKeys[ycArea.ycOrMagazinKey].Add(ycArea);
                        }
                    }

                    foreach (var ycAreas in ycAreasForYCKeys)
                    {
                        // Each carrier gets one new area copied from its first area in the group.
                        // Every member and the copy itself then point to this copy through
                        // SortedYcArea.
                        sortYcAreaList.Add(new YcArea(ycAreas.Value.First()));
                        foreach (var ycArea in ycAreas.Value)
                        {
                            //store the first (and new) YAs in the linear List order sorted constructed
                            ycArea.SortedYcArea = sortYcAreaList.Last();
                        }
                        sortYcAreaList.Last().SortedYcArea = sortYcAreaList.Last();
                    }


                    //sort the YcAreas list from lowest to highest AssignedYarnCarrierIndex
                    sortYcAreaList.Sort((a, b) =>
                    {
                        // The old key is preferred when it is nonzero, otherwise the assigned
                        // index. For example, a copy with old key 0 and index 5 sorts after one
                        // with old key 3.
                        var o = a.oldYcOrMagazinKey.Key != 0 ? a.oldYcOrMagazinKey.Key : a.AssignedYarnCarrierIndex;
                        var n = b.oldYcOrMagazinKey.Key != 0 ? b.oldYcOrMagazinKey.Key : b.AssignedYarnCarrierIndex;
                        return ((int)o) - ((int)n);
                    });

                    // Renumbering the copies gives them consecutive indexes 0, 1, 2 in sorted
                    // order.
                    for (int i = 0; i < sortYcAreaList.Count; i++)
                    {
                        sortYcAreaList[i].YcAreaIndex = i;
                    }

                    // Clears the previous opposite-side results on the copies so the recalculation
                    // starts from a clean state.
                    foreach (var area in sortYcAreaList)
                    {
                        area.YcColorFromLastRecolor.Key = 0;
                        area.LastYcWasKnitInOpositeSide = false;
                        area.YcOrMagazinIsKnitInOpositeSide = false;
                    }

                    lastSpansOfOrder.SortedYcAreas = sortYcAreaList.ToArray();


                    bool yarnCarrierSeedCanBeAssignedReversed = false;
                    bool yarnCarrierIsSeedAssigned = false;
                    {
                        //check all yarnCarriers for any AutomaticKnitInOppositeSide possibilities                        
                        foreach (ITableItemRefYc iten in lastSpansOfOrder.ColorFactory.ycTable)
                        {
                            if (iten.IsValidForCurrentMachine)
                            {
                                switch (iten.BasePosition)
                                {
                                    // case BasePosition.Inside: (other version: no such base position here)
                                    // case BasePosition.InsideSeedStripeAssigned: (other version: no such base position here)
                                    // case BasePosition.MiddleAssigned: (other version: no such base position here)
                                    // case BasePosition.OutsideSeedAssigned: (other version: no such base position here)
                                    //     yarnCarrierSeedCanBeAssignedReversed = true;
                                    //     break;
                                    // case BasePosition.InsideSeed: (other version: no such base position here)
                                    // case BasePosition.Middle: (other version: no such base position here)
                                    // case BasePosition.Outside: (other version: no such base position here)
                                    // case BasePosition.OutsideSeed: (other version: no such base position here)
                                    //     {
                                    //         yarnCarrierIsSeedAssigned = true;
                                    //     }
                                    //     break;
                                }
                            }
                        }

                        // The argument is true only when the table scan above has set both flags.
                        lastSpansOfOrder.RecalculateAutomaticKnitInOppiteSide(yarnCarrierIsSeedAssigned && yarnCarrierSeedCanBeAssignedReversed);

                        //set the current result for every YC
                        for (int i = 0; i < lastSpansOfOrder.YcAreas.Count; i++)
                        {

                            YcArea ycArea = lastSpansOfOrder.YcAreas[i];
                            YcArea ycAreaSorted = ycArea.SortedYcArea;
                            if (ycAreaSorted is not null
                                && ycAreaSorted.ycOrMagazinKey.GetTableColorType() == TableColorTypes.YarnCarrierColor)
                            {
                                // Writes each copy's result back to the YC table entry of the
                                // original area's key. Areas without a sorted copy, or whose copy
                                // is not a yarn carrier color, are skipped.
                                lastSpansOfOrder.ColorFactory.ycTable[ycArea.ycOrMagazinKey].IsKnitInOppositeSide = ycAreaSorted.YcOrMagazinIsKnitInOpositeSide;
                            }

                        }

                        //finally remove the corresponding field memebers
                        lastSpansOfOrder.DeleteSortedYcAreas();
                    }
                }
            }
        }

        public void UpdateIsUsedForMachine(ITableItemRefYc changedItem)
        {
            if (lastSpansOfOrder is not null && lastSpansOfOrder.YcAreas is not null && lastRecolorStatus != RecolorStatus.FailedDisableEdit)
            {
                // Counts must be current before the trimming below, which reads them.
                lastSpansOfOrder.SetYarnAreaCountsAtYcAreas();

                List<YcArea> ycAreas = lastSpansOfOrder.YcAreas;
                int lastWithAssignedYarnAreas = -1;
                for (int i = 0; i < ycAreas.Count; i++)
                {
                    if (ycAreas[i].NumYarnAreasAssignedToThisYcArea != 0)
                    {
                        lastWithAssignedYarnAreas = i;
                    }
                }

                // Removes the trailing YC areas that have no yarn areas. For example, counts [2,
                // 0, 1, 0, 0] give 2 as the last used index, so two entries are removed and the
                // gap at index 1 remains. If no area has any yarn area, the value -1 removes all
                // of them.
                ycAreas.RemoveRange(lastWithAssignedYarnAreas + 1, ycAreas.Count - (lastWithAssignedYarnAreas + 1));

                // Reloads the forced-use and sintral-function carriers from the pattern project
                // after the list has shrunk.
                lastSpansOfOrder.LoadAll_IsForceUseForMachine_AndAll_IsFromSintralFunction_YarnCarriers(order.PatternProject);
            }
        }

        public void UpdateKnitInAndOut()
        {
            if (lastSpansOfOrder is not null && lastRecolorStatus != RecolorStatus.FailedDisableEdit)
            {
                ISinglePatternData[] singlePatterns = order.OrderedSinglePatterns.ToArray();
                // Spans of single pattern i are paired with the i-th entry of
                // OrderedSinglePatterns, so both arrays must keep the same order and length.
                for (int i = 0; i < lastSpansOfOrder.SpansOfSinglePattern.Length; i++)
                {
                    YarnColorAndCarrierUtils.CreateKnitInAndOut(lastSpansOfOrder.SpansOfSinglePattern[i], i,
                         lastSpansOfOrder.ColorFactory, lastSpansOfOrder);
                    YarnColorAndCarrierUtils.WriteKnitInAndOutToPattern(lastSpansOfOrder.SpansOfSinglePattern[i], order.RecolorSlimState, singlePatterns[i].RowIndexsInRecolorSlimState);

                }
            }
        }

        /// <summary>
        /// Returns -1 when no run has stored spans, int.MaxValue when the stored spans have no YC
        /// area list, and otherwise the number of YC areas.
        /// </summary>
        internal int GetNrOfYarnCarriers()
        {
            if (lastSpansOfOrder is null)
            {
                return -1;
            }

            if (lastSpansOfOrder.YcAreas is null)
            {
                return int.MaxValue;
            }

            int nrTCs = lastSpansOfOrder.YcAreas.Count();
            return nrTCs;
        }

        /// <summary>
        /// After the stored spans are recolored to magazine carriers, the YC table's fixed type is
        /// updated through the service resolved from dependency injection.
        /// </summary>
        internal void RecolorYarnCarriersToMagazine(AllRegionRecolor allRegionRecolor)
        {
            if (lastSpansOfOrder is not null && lastRecolorStatus != RecolorStatus.FailedDisableEdit)
            {
                RecolorYarnCarriersToMagazinImplementation.RecolorYarnCarriersToMagazin(lastSpansOfOrder,
                    order.OrderedSinglePatterns.Select(a => a.RowIndexsInRecolorSlimState).ToArray(),
                    allRegionRecolor);

                IYcViewBusiness ycViewBusiness = DependencyInjectionFactory.GetInstance<IYcViewBusiness>();
                ycViewBusiness.UpdateYcTableFixedType(order.RecolorSlimState);
            }
        }

        /// <summary>
        /// Applies the preset to the slim recolor state first, then copies the assigned carrier of
        /// each technic color in use onto its yarn and YC areas. Unlike the moved-color update, no
        /// check for an empty carrier key is made here.
        /// </summary>
        public void ApplyTechnicPreset()
        {
            if (lastSpansOfOrder is not null && lastRecolorStatus != RecolorStatus.FailedDisableEdit)
            {
                var applyTechnicPreset = new ApplyTechnicPreset();
                ((IApplyTechnicPreset)applyTechnicPreset).SetStateData(order.RecolorSlimState);
                applyTechnicPreset.Run(false);
                foreach (ITableItemRefTechnicColor tcTableItem in lastSpansOfOrder.ColorFactory.tcTable)
                {
                    if (tcTableItem.IsUsedByTechnicalColor)
                    {
                        Key16 designColorId = tcTableItem.Key;
                        Key16 assignedYarnCarrierKey = tcTableItem.AssignedYarnCarrierKey;
                        foreach (YarnArea ya in lastSpansOfOrder.YarnAreas)
                        {
                            if (ya.DesignColorKey.Key == designColorId.Key)
                            {
                                ya.ycKey = assignedYarnCarrierKey;
                            }
                        }
                        foreach (YcArea yca in lastSpansOfOrder.YcAreas)
                        {
                            if (yca.DesignColorKey.Key == designColorId.Key)
                            {
                                yca.ycOrMagazinKey = assignedYarnCarrierKey;
                                yca.AssignedYarnCarrierIndex = assignedYarnCarrierKey.Key;
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Repeats only the track assignment on the stored spans, without new yarn indexes and
        /// without initialization. The returned status is not stored in lastRecolorStatus.
        /// </summary>
        public RecolorStatus ReassignYarnCarriers()
        {
            if (fatalErrorDuringExpand)
            {
                return RecolorStatus.FailedDisableEdit;
            }
            if (lastSpansOfOrder is not null && lastRecolorStatus != RecolorStatus.FailedDisableEdit)
            {
                var assignment = new FDFTrackAssignmentCalculation(this.order);
                // The assignment writes its evidence straight into this fresh list, which replaces
                // the messages of the previous Run.
                messages = [];

                return assignment.Run(messages, lastSpansOfOrder, null, false, false);
            }
            return RecolorStatus.FailedDisableEdit;
        }


        /// <summary>
        /// Returns a new list on each call with the expansion messages first, followed by those of
        /// the latest run or reassignment.
        /// </summary>
        public IEnumerable<EvidenceMessage> GetMessages()
        {
            var list = new List<EvidenceMessage>(messagesFromExpand);
            list.AddRange(messages);
            return list;
        }
    }
}
#nullable restore
