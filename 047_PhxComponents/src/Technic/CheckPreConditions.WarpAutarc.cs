/*
 * Runs three precondition checks on a pattern's warp (autarc warp) yarn carriers over an optional
 * row window, where fromRowIndex is exclusive, toRowIndex is inclusive and -1 removes a bound.
 * Each check reads the used carriers from the order's yarn carrier table and per-row needle data
 * such as warp rotation, warp carrier keys and needle actions. All hits of one kind are gathered
 * into one evidence message: the first hit creates it, and each later hit adds another selection
 * query built by searchSyntaxGenerator. A check appends its messages to errorList and returns true
 * only when it appended at least one.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Implements the checks for preconditions.
    /// </summary>
	public partial class CheckPreConditions : ICheckPreConditions
	{
        #region Methods

        /// <summary>
        /// Checks if autarc and warp autarc are on the same rail. Those two yc types have to be sepearted by one needle rail, otherwise there will be an error during compiling
        /// (transducer try to steer a warp autarc and a autarc warp in one needle..)
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="errorList">The list of errors.</param>
        /// <param name="fromRowIndex">The from row index. -1 = all rows.</param>
        /// <param name="toRowIndex">To row index. -1 = all rows.</param>
        /// <returns>Indicator whether the check failed.</returns>
        public bool CheckAutarcAndWarpAutarcOnSameRail(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            // Only carriers flagged as used take part, so unused table entries never trigger
            // evidence; the query is enumerated twice below, once per carrier group.
            var usedYcItems = state.SinglePattern.Order.TableYc.Where(p => p.IsUsed == true);
            var autarcYcItems = usedYcItems.Where(i => i.YarnCarrierType == YcType.Automatic).ToArray();
            // The three autarc warp types (1 inch, 2 inch and hole) are handled as one group here;
            // their differences matter only in CheckWarpActionWithoutAutarcWarp.
            var warpAutarcYcItems = usedYcItems.Where(i => i.YarnCarrierType == YcType.AutarcWarp1Inch || i.YarnCarrierType == YcType.AutarcWarp2Inch || i.YarnCarrierType == YcType.AutarcWarpHole).ToArray();

            // no combination possible
            if (warpAutarcYcItems.Length == 0)
            {
                // Without any used warp autarc carrier no conflict can exist, so the row scan is
                // skipped.
                return false;
            }

            // The byte cast of Key.Key is what this method treats as the rail number of a carrier;
            // Distinct keeps each rail once for the Contains tests below.
            var autarcUsedRails = autarcYcItems.Select(y => (byte)y.Key.Key).Distinct().ToArray();
            var warpAutarcUsedRails = warpAutarcYcItems.Select(y => (byte)y.Key.Key).Distinct().ToArray();

            // check if there are used rails which will directyl affell to such error
            bool hasErrorPotential = false;
            // Pre-check over rails only: if no warp autarc rail shares a rail pair with an autarc
            // rail, the costly per-row scan is skipped.
            foreach (var r in warpAutarcUsedRails)
            {
                // main rail or neighbouring rail
                var neighbourRail1 = r % 2 == 0 ? (byte)(r - 1) : r;
                // Rails are paired as (odd, following even): rail 4 gives the pair 3 and 4, and
                // rail 3 gives the same pair 3 and 4. For rail 0 the byte cast of -1 wraps to 255.
                var neighbourRail2 = r % 2 == 0 ? r : (byte)(r + 1);

                if (autarcUsedRails.Contains(neighbourRail1) || autarcUsedRails.Contains(neighbourRail2))
                {
                    // The loop does not break on the first hit; the flag only has to become true
                    // once.
                    hasErrorPotential = true;
                }
            }
            if (!hasErrorPotential)
            {
                // No rail pair is shared, so no row can produce this error.
                return false;
            }

            // Stays null until the first conflicting row; later hits only add queries to it, so
            // its rail numbers come from the first hit.
            PRE_WarpAutarcAndAutarcOnSameRailMessage evidence = null;
            // With fromRowIndex 5 and toRowIndex 8 the rows 6, 7 and 8 are checked.
            foreach (var row in state.Rows
                .Where(p => fromRowIndex == -1 || p.RowIndex > fromRowIndex)
                .Where(p => toRowIndex == -1 || p.RowIndex <= toRowIndex))
            {
                // no warp action at all
                if (!row.GetOrDefault<INeedleDataWarpRotation>(NeedleDataKind.WarpRotation).Any(w => w != WarpRotationKind.NoRotation))
                    continue;

                // One warp carrier key per needle; Key16.Empty marks needles without a warp
                // carrier.
                var colors = row.GetOrDefault<INeedleDataWarpYcColorKey>(NeedleDataKind.WarpYcColorKey);
                // Each carrier key is handled once per row, even if it appears in several separate
                // runs.
                var distinctColors = colors.Where(c => c.Key != Key16.Empty.Key).Distinct();
                // Keys that belong to autarc or unused carriers fail the Any test below and are
                // skipped.
                foreach (var warpCol in distinctColors)
                {
                    // first check if warp autarc in warp range
                    if (warpAutarcYcItems.Any(y => y.Key == warpCol.Key))
                    {
                        // If several warp autarc carriers share this key, the rail of the first
                        // one is taken.
                        var affectedRail = warpAutarcYcItems.Where(y => y.Key == warpCol.Key).Select(r => (byte)r.Key.Key).First();
                        // Main rail number of the pair: rail 4 gives 4 / 2 = 2 and rail 3 gives (3
                        // + 1) / 2 = 2, so both rails of the pair 3 and 4 map to main rail 2.
                        var neighbourMainRail = affectedRail % 2 == 0 ? (byte)(affectedRail / 2) : (byte)((affectedRail + 1) / 2);
                        var neighbourRail1 = affectedRail % 2 == 0 ? (byte)(affectedRail - 1) : affectedRail;
                        var neighbourRail2 = affectedRail % 2 == 0 ? affectedRail : (byte)(affectedRail + 1);

                        // now check if warp autarc are affected
                        if (autarcUsedRails.Contains(neighbourRail1) || autarcUsedRails.Contains(neighbourRail2))
                        {
                            // firstX and lastX mark the first contiguous run of needles carrying
                            // warpCol; for colors A A B B A with warpCol B they become 2 and 3.
                            int lastX = -1, firstX = -1;
                            // Count() is evaluated on each pass of the loop.
                            for (var w = 0; w < colors.Count(); w++)
                            {
                                var c = colors[w].Key;
                                if (warpCol.Key == c)
                                {
                                    if (lastX == -1)
                                    {
                                        // Set only on the first match, so firstX is the start of
                                        // the run.
                                        firstX = w;
                                    }
                                    lastX = w;
                                }
                                else if (lastX != -1)
                                {
                                    // Leaving at the first different key after the run means only
                                    // the first run of this key in the row is reported.
                                    break;
                                }
                            }

                            // Selects the needle range of the run within this single row.
                            var syntax = searchSyntaxGenerator.SearchRectangleByIndex(firstX, row.RowIndex, lastX, row.RowIndex);

                            // The first hit fixes the message's rails, main rail and start
                            // position; rail values of later hits are not stored.
                            if (evidence == null)
                            {
                                // Start position ids point at the first needle of the first
                                // conflicting run.
                                var start = state.GetPositionIdsAtIndex(firstX, row.RowIndex);
                                evidence = new PRE_WarpAutarcAndAutarcOnSameRailMessage(neighbourRail1, neighbourRail2, neighbourMainRail, state, syntax, start);
                            }
                            else
                            {
                                // Later hits, even for other rail pairs, only add their selection
                                // to the existing message.
                                evidence.SelectionQueries.Add(syntax);
                            }
                        }
                    }
                }
            }

            // At most one message is appended per call.
            if (evidence != null)
            {
                errorList.Add(evidence);
            }
            return evidence != null;
        }

        /// <summary>
        /// Splits each row's warp actions into spans and checks each span against carrier types and
        /// span widths: a span of 1 needle needs a hole carrier, a span equal to the gauge density
        /// needs a 1 inch carrier and twice the density needs a 2 inch carrier. Returns true if any
        /// of the three message kinds was appended.
        /// </summary>
        public bool CheckWarpActionWithoutAutarcWarp(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            // Without machine data no density or supported carrier types are known, so no evidence
            // is reported.
            var machineData = state.FindMachineData();
            if (machineData == null)
            {
                return false;
            }

            // Needles per inch of the gauge; with density 14, spans of 14 and 28 needles are the 1
            // inch and 2 inch widths.
            var density = machineData.Attrib.Gauges.Density;

            var usedYcItems = state.SinglePattern.Order.TableYc.Where(e => e.IsUsed);
            var autarcYcItems = usedYcItems.Where(e => e.YarnCarrierType == YcType.Automatic).ToArray();
            var warpAutarcYcItems = usedYcItems.Where(e => e.YarnCarrierType == YcType.AutarcWarp1Inch || e.YarnCarrierType == YcType.AutarcWarp2Inch || e.YarnCarrierType == YcType.AutarcWarpHole).ToArray();
            // Types the machine lists as possible; used below to decide whether the machine offers
            // the carrier type a span width needs.
            var availableYcTypes = machineData.Attrib.SupportedYc.PossibleYcTypes.Where(e => e.YcType != YcType.AutarcWarp1Inch || e.YcType != YcType.AutarcWarp2Inch || e.YcType != YcType.AutarcWarpHole).Select(e => e.YcType).ToArray();

            // fromRowIndex is exclusive and toRowIndex inclusive; -1 removes that bound.
            var rowsToCheck = state.Rows.Where(e => fromRowIndex == -1 || e.RowIndex > fromRowIndex)
                                        .Where(e => toRowIndex == -1 || e.RowIndex <= toRowIndex);

            // Each of the three message kinds is created on its first hit and then extended with
            // further selection queries.
            PRE_WarpActionWithAutomaticYcMessage evidenceWarpActionWithAutomaticYc = null;
            PRE_WarpActionWithoutWarpYcMessage evidenceWarpActionWithoutWarpYc = null;
            // Shared by the invalid-table-entry case and the invalid-width case, so both land in
            // one message.
            PRE_WarpActionInvalidNeedleRangeMessage evidenceWaractionInvalidNeedleRange = null;
            foreach (var row in rowsToCheck)
            {
                var warpRotation = row.GetOrDefault<INeedleDataWarpRotation>(NeedleDataKind.WarpRotation);
                // Rows without any rotation are skipped before the span search.
                if (!warpRotation.Any(e => e != WarpRotationKind.NoRotation))
                {
                    // no warp action at all
                    continue;
                }

                var warpYc = row.GetOrDefault<INeedleDataWarpYcColorKey>(NeedleDataKind.WarpYcColorKey);
                // Same data as warpRotation above, read a second time for the span search.
                var warpPositions = row.GetOrDefault<INeedleDataWarpRotation>(NeedleDataKind.WarpRotation);

                var rangeFrom = -1;
                var rangeTo = -1;
                Key16 warpKey = Key16.Empty;
                // Each entry holds the start needle, the width in needles and the carrier key
                // taken from the span's first needle.
                var foundWarpRanges = new List<(int from, int range, Key16 key)>();
                for (int w = 0, count = warpPositions.Count(); w < count; w++)
                {
                    // A needle without rotation, or the last needle of the row, closes an open
                    // span.
                    if (warpPositions[w] == WarpRotationKind.NoRotation || w + 1 == count)
                    {
                        // execute over: save result
                        if (rangeTo != -1)
                        {
                            // Width is rangeTo - rangeFrom + 1, so a span from needle 10 to 23 is
                            // 14 wide.
                            foundWarpRanges.Add((rangeFrom, rangeTo - rangeFrom + 1, warpKey));

                            rangeFrom = -1;
                            rangeTo = -1;
                            warpKey = Key16.Empty;
                        }
                    }
                    else
                    {
                        if (warpKey.Key == Key16.Empty.Key)
                        {
                            // The span's key is taken from its first rotating needle.
                            warpKey = warpYc[w];
                        }

                        if (rangeFrom == -1)
                        {
                            rangeFrom = w;
                            rangeTo = w;
                        }
                        else if (rangeFrom != -1 && warpYc[w].Key == warpKey.Key)
                        {
                            rangeTo = w;
                        }
                    }
                }

                // The branches below are tested in order, so each span falls into at most one
                // message kind.
                foreach (var span in foundWarpRanges)
                {
                    // A warp span whose key belongs to an autarc carrier is reported regardless of
                    // its width.
                    if (autarcYcItems.Any(e => ((ITableItemRefBase)e).Key.Key == span.key.Key))
                    {
                        // Affected is an automatic yarn carrier which is used for a warp action
                        var syntax = searchSyntaxGenerator.SearchRectangleByIndex(span.from, row.RowIndex, span.from + span.range - 1, row.RowIndex);

                        if (evidenceWarpActionWithAutomaticYc == null)
                        {
                            var start = state.GetPositionIdsAtIndex(span.from, row.RowIndex);
                            evidenceWarpActionWithAutomaticYc = new PRE_WarpActionWithAutomaticYcMessage(state, syntax, start);
                        }
                        else
                        {
                            evidenceWarpActionWithAutomaticYc.SelectionQueries.Add(syntax);
                        }
                    }
                    else if ((span.range == 1 && !availableYcTypes.Contains(YcType.AutarcWarpHole)) ||
                             (span.range == density && !availableYcTypes.Contains(YcType.AutarcWarp1Inch)) ||
                             (span.range == (density * 2) && !availableYcTypes.Contains(YcType.AutarcWarp2Inch)))
                    {
                        // Affected components of this span are from different YC types than machine supports
                        var syntax = searchSyntaxGenerator.SearchRectangleByIndex(span.from, row.RowIndex, span.from + span.range - 1, row.RowIndex);

                        if (evidenceWarpActionWithoutWarpYc == null)
                        {
                            var start = state.GetPositionIdsAtIndex(span.from, row.RowIndex);
                            evidenceWarpActionWithoutWarpYc = new PRE_WarpActionWithoutWarpYcMessage(state, syntax, start);
                        }
                        else
                        {
                            evidenceWarpActionWithoutWarpYc.SelectionQueries.Add(syntax);
                        }
                    }
                    else if ((span.range == 1 && !warpAutarcYcItems.Any(e => e.YarnCarrierType == YcType.AutarcWarpHole && ((ITableItemRefBase)e).Key.Key == span.key.Key)) ||
                             (span.range == density && !warpAutarcYcItems.Any(e => e.YarnCarrierType == YcType.AutarcWarp1Inch && ((ITableItemRefBase)e).Key.Key == span.key.Key)) ||
                             (span.range == (density * 2) && !warpAutarcYcItems.Any(e => e.YarnCarrierType == YcType.AutarcWarp2Inch && ((ITableItemRefBase)e).Key.Key == span.key.Key)))
                    {
                        // warp yarn carriers are available for used machine, but the present warp isn't on the values of the yarn carrier table
                        var syntax = searchSyntaxGenerator.SearchRectangleByIndex(span.from, row.RowIndex, span.from + span.range - 1, row.RowIndex);

                        if (evidenceWaractionInvalidNeedleRange == null)
                        {
                            var start = state.GetPositionIdsAtIndex(span.from, row.RowIndex);
                            evidenceWaractionInvalidNeedleRange = new PRE_WarpActionInvalidNeedleRangeMessage(state, syntax, start);
                        }
                        else
                        {
                            evidenceWaractionInvalidNeedleRange.SelectionQueries.Add(syntax);
                        }
                    }
                    else if (span.range != 1 && span.range != density && span.range != (density * 2))
                    {
                        // Warp action hasn't a needed range
                        var syntax = searchSyntaxGenerator.SearchRectangleByIndex(span.from, row.RowIndex, span.from + span.range - 1, row.RowIndex);

                        if (evidenceWaractionInvalidNeedleRange == null)
                        {
                            var start = state.GetPositionIdsAtIndex(span.from, row.RowIndex);
                            evidenceWaractionInvalidNeedleRange = new PRE_WarpActionInvalidNeedleRangeMessage(state, syntax, start);
                        }
                        else
                        {
                            evidenceWaractionInvalidNeedleRange.SelectionQueries.Add(syntax);
                        }
                    }
                }
            }

            // Several message kinds can be appended in one call; the result is true if any was.
            bool retVal = false;
            if (evidenceWarpActionWithAutomaticYc != null)
            {
                retVal = true;
                errorList.Add(evidenceWarpActionWithAutomaticYc);
            }
            if (evidenceWarpActionWithoutWarpYc != null)
            {
                retVal = true;
                errorList.Add(evidenceWarpActionWithoutWarpYc);
            }
            if (evidenceWaractionInvalidNeedleRange != null)
            {
                retVal = true;
                errorList.Add(evidenceWaractionInvalidNeedleRange);
            }

            return retVal;
        }

        /// <summary>
        /// Reports rows where knitting needles (tuck or stitch, front or rear) lie both inside and
        /// outside warp action ranges. Returns false without evidence when machine data is missing
        /// or the machine supports none of the three autarc warp carrier types.
        /// </summary>
        public bool CheckWarpNotAllowedNeedleAction(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            var machineData = state.FindMachineData();
            if (machineData == null)
            {
                return false;
            }

            // Checks AllSupportedYcTypes, not PossibleYcTypes as used by the width check.
            if (machineData.Attrib.SupportedYc.AllSupportedYcTypes.All(e => e.YcType != YcType.AutarcWarp1Inch && e.YcType != YcType.AutarcWarp2Inch && e.YcType != YcType.AutarcWarpHole))
            {
                return false;
            }

            var rowsToCheck = state.Rows.Where(e => fromRowIndex == -1 || e.RowIndex > fromRowIndex)
                                        .Where(e => toRowIndex == -1 || e.RowIndex <= toRowIndex);

            // Filled per row and cleared at the end of each row, so ranges never carry over to the
            // next row.
            var warpRanges = new List<PhxSpan<uint>>();

            var foundError = false;
            // One location per faulty row; the control data part is always null here.
            var errorLocations = new List<(uint? columnId, uint rowId, ControlDataKind? controlData)>();
            var errorQueries = new List<string>();
            foreach (var row in rowsToCheck)
            {
                var carriage = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);
                if (carriage.KnittingSystemInstruction.HasValue && true /* carriage.KnittingSystemInstruction != IControlDataEnums.KnittingSystem.Automatic: other version */)
                {
                    // KMS not active: no evidence
                    continue;
                }

                var warpCamElementFront = row.GetOrDefault<IControlDataWarpCamElementFront>(ControlDataKind.WarpCamElementFront);
                var warpCamElementRear = row.GetOrDefault<IControlDataWarpCamElementRear>(ControlDataKind.WarpCamElementRear);

                if ((false /* warpCamElementFront.Instruction == WarpCamElementInstruction.KMAutPlattineOben: other version */) && 
                    (false /* warpCamElementRear.Instruction == WarpCamElementInstruction.KMAutPlattineOben: other version */))
                {
                    // warp cm doesn't affect the needle: no evidence
                    continue;
                }

                var needleWarpActions = row.GetOrDefault<INeedleDataWarpRotation>(NeedleDataKind.WarpRotation);
                // Rows without any warp rotation cannot mix warp and non-warp needles.
                if(!needleWarpActions.Any(e => e != WarpRotationKind.NoRotation))
                {
                    // No warp actions: no evidence
                    continue;
                }

                // find warp actions within this row
                needleWarpActions.TryGetInternalBuffer(out var needleWarpActionBuffer);
                // warpPosStart and warpPosCount describe the run being built; a count of 0 means
                // no run is open.
                var warpPosStart = 0u;
                var warpPosCount = 0u;
                for (var w = 0u; w < needleWarpActionBuffer.Length; w++)
                {
                    if (needleWarpActionBuffer[w] != WarpRotationKind.NoRotation)
                    {
                        if (warpPosCount == 0)
                        {
                            // The start is set only when a new run begins.
                            warpPosStart = w;
                        }
                        warpPosCount++;
                    }
                    else if (needleWarpActionBuffer[w] == WarpRotationKind.NoRotation && warpPosCount > 0)
                    {
                        // A needle without rotation ends the open run; needles 10 to 13 rotating
                        // give start 10 and count 4.
                        warpRanges.Add(new PhxSpan<uint>(warpPosStart, warpPosCount));
                        warpPosStart = 0;
                        warpPosCount = 0;
                    }
                }
                if (warpPosCount > 0)
                {
                    // A run that reaches the row's last needle is stored here, as no closing
                    // needle follows.
                    warpRanges.Add(new PhxSpan<uint>(warpPosStart, warpPosCount));
                }

                row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var needleActionFrontBuffer);
                // The rear buffer is indexed with the same n as the front buffer, so it must be at
                // least as long.
                row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var needleActionRearBuffer);

                var foundNonInWarpActionRange = false;
                var foundInWarpActionRange = false;
                // Needle index of the first knitting needle found outside all warp ranges; it
                // becomes the reported point.
                var firstTrackingNonWarp = 0u;
                for (var n = 0u; n < needleActionFrontBuffer.Length; n++)
                {
                    // Only tuck and stitch count as knitting for this check.
                    var needleActionFront = needleActionFrontBuffer[n] == NeedleActionId.Tuck || needleActionFrontBuffer[n] == NeedleActionId.Stitch || false /* needleActionFrontBuffer[n] == NeedleActionId.NonKnit: other version */;
                    var needleActionRear = needleActionRearBuffer[n] == NeedleActionId.Tuck || needleActionRearBuffer[n] == NeedleActionId.Stitch || false /* needleActionRearBuffer[n] == NeedleActionId.NonKnit: other version */;

                    var foundInWarpravbe = false;
                    // Linear test of the needle against every warp range of this row.
                    foreach (var warpRange in warpRanges)
                    {
                        // The range covers Start up to Start + Count - 1; for start 10 and count 4
                        // these are needles 10 to 13.
                        if (n >= warpRange.Start && n < warpRange.Start + warpRange.Count)
                        {
                            foundInWarpravbe = true;
                            break;
                        }
                    }

                    if (foundInWarpravbe)
                    {
                        // Only the first knitting needle inside a range is relevant; later ones
                        // leave the flag unchanged.
                        if (!foundInWarpActionRange && (needleActionFront | needleActionRear))
                        {
                            foundInWarpActionRange = true;
                        }
                    }
                    else
                    {
                        if (!foundNonInWarpActionRange && (needleActionFront | needleActionRear))
                        {
                            foundNonInWarpActionRange = true;
                            // Keeps the earliest knitting needle outside warp ranges, since the
                            // flag prevents later overwrites.
                            firstTrackingNonWarp = n;
                        }
                    }
                }

                // Error only when the row knits both inside and outside warp ranges; with warp on
                // needles 10 to 13 and stitches at 12 and 20, needle 20 is reported.
                if (foundNonInWarpActionRange & foundInWarpActionRange)
                {
                    // The needle index is passed as the point's column together with the row's id.
                    errorQueries.Add(searchSyntaxGenerator.SearchPointById(firstTrackingNonWarp, row.RowId));
                    errorLocations.Add((firstTrackingNonWarp, row.RowId, null));

                    foundError = true;
                }

                foundInWarpActionRange = false;
                foundNonInWarpActionRange = false;

                // Resets the ranges so the next row builds its own.
                warpRanges.Clear();
            }

            if (foundError)
            {
                // All faulty rows go into one message with their queries and locations in matching
                // order.
                errorList.Add(new PRE_WarpNotAllowedNeedleActionMessage(state, errorQueries, errorLocations));
            }

            return foundError;
        }


        #endregion
    }
}
