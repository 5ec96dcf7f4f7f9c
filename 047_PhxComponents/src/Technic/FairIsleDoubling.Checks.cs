using System;
using System.Collections.Generic;
using System.Linq;
using NCalc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Phx.Components.Business;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

using System.Collections.Concurrent;

namespace Phx.Components.Technic
{
    public partial class FairIsleDoubling : IFairIsleDoubling
    {
        /// <summary>
        /// Checks the border options found. If there are any anomalies, corresponding error
        /// messages are added to the error list. 
        /// </summary>
        /// <param name="infoOfRange">All found information about the range needed for common FairIsle on the pattern data</param>
        /// <returns>The result of this check as an EWorkError</returns>
        EWorkError CheckBorderOptions(RangeInfoOfPattern infoOfRange)
        {
            // the result of the check
            EWorkError result = EWorkError.ESuccess;


            // check if there are widening stackings which have cover widths of 0, 1 or 2,
            // because that is not possible
            if (infoOfRange.isWidening)
            {
                // list for all error positions and the search queries concerned
                List<(uint?, uint, ControlDataKind?)> errorPositionIDs = new List<(uint?, uint, ControlDataKind?)>();
                // Each wrong stacking adds one position and one search query, so both lists stay
                // the same length.
                List<string> errorSearchQueries = new List<string>();

                // all stackings with the wrong cover width
                List<SingleRangeInfoOfPattern> wrongCoverStackings = infoOfRange.shapeBorderOptions.FindAll((SingleRangeInfoOfPattern entry) =>
                {
                    // Cover width 0 and any width above 2 are flagged here, and widths 1 and 2
                    // pass.
                    return entry.coverWidth == 0 || entry.coverWidth > 2;
                }).ToList();

                // iterate over all wrong stackings
                foreach (SingleRangeInfoOfPattern border in wrongCoverStackings)
                {
                    // determine the position
                    Position<uint> posToGetInSearch = 
                        GetPatternState().GetPositionIdsAtIndex(border.position, this.actMarkRow.RowIndex);

                    // add an empty position to the error list
                    errorPositionIDs.Add((posToGetInSearch.X, posToGetInSearch.Y, null));

                    // add the stacking's search query to the error list
                    errorSearchQueries.Add(this.searchSyntaxGenerator.SearchRectangleById(posToGetInSearch.X, posToGetInSearch.Y, posToGetInSearch.X, posToGetInSearch.Y));

                    // checks failed
                    isValid = false;
                    // The check continues after this error, so all later checks still run and may
                    // add their own messages.
                    result = EWorkError.ECheckBorderError;
                }

                // finally add all found error messages to the list
                if(errorPositionIDs.Any() && errorSearchQueries.Any())
                {
                    // One message collects every position with a wrong cover width.
                    var errorItem = new FID_WrongCoverWidthMessage(
                        GetPatternState(),
                        errorSearchQueries,
                        errorPositionIDs);

                    // A message with the same code and short sign is added only once. This keeps
                    // repeated calls from listing the same error twice.
                    if (!errorList.Any(i => i.MessageCode == errorItem.MessageCode && i.ShortSign == errorItem.ShortSign))
                    {
                        errorList.Add(errorItem); }

                }
            }


            // check if there are different cover positions
            uint changes = 0;
            // First throws on an empty list, so at least one border option is required from here
            // on.
            ShapeSteppingDirection direction = infoOfRange.shapeBorderOptions.First().direction;

            foreach (SingleRangeInfoOfPattern border in infoOfRange.shapeBorderOptions)
            {
                // if the direction is other than the last direction, raise the changes by one
                if (direction != border.direction)
                {
                    // One change of direction is tolerated. The second change is the first one
                    // reported.
                    changes++;
                    // The new direction is kept, so that switching back also counts as a change.
                    direction = border.direction;
                }

                // if then changes are greater than 1, there is an error
                if (1 < changes)
                {
                    // determine the position
                    Position<uint> posToGetInSearch =
                        GetPatternState().GetPositionIdsAtIndex(border.position, this.actMarkRow.RowIndex);

                    // add the position's search query to the error list
                    var positionsToSearch = new List<string>();
                    // Only the border option where the second change occurs is reported. The loop
                    // stops there.
                    positionsToSearch.Add(
                        this.searchSyntaxGenerator.SearchPointById(posToGetInSearch.X, 
                        posToGetInSearch.Y));

                    // add all error messages to the list
                    var errorItem = new FID_WrongCoverDirectionMessage(GetPatternState(), positionsToSearch, posToGetInSearch);
                    // The duplicate check covers earlier calls as well.
                    if (!errorList.Any(i => i.MessageCode == errorItem.MessageCode && i.ShortSign == errorItem.ShortSign))
                    {
                         errorList.Add(errorItem);}

                    // checks failed
                    isValid = false;
                    result = EWorkError.ECheckBorderError;

                    // stop the checking process if there is an error
                    break;
                }
            }

            // check the shape for its assigned modules
            List<EvidenceMessage> errorMessages = new List<EvidenceMessage>();          // list of all error messages of this check
            // Border options without a knitting element fail the module check without a message of
            // their own.
            List<SingleRangeInfoOfPattern> wrongAssignedModules = infoOfRange.shapeBorderOptions.FindAll((SingleRangeInfoOfPattern entry) =>
            {
                return entry.ke == null;
            }).ToList();                                                                // the shapes without an assigned module
            if (!wrongAssignedModules.Any())
            {
                // shape has modules assigned to
                // if now checks are neccessary for this scenario

                int atLeastChanged = 0;                                                     // counter for module changes
                // Holds -1 when no change has been recorded.
                int changedPosition = -1;                                                   // needle position of the module change
                // The first module change is tolerated. Positions are recorded only from the
                // second change on.
                List<int> keErrorPositions = new List<int>();                               // positions of module change errors

                // the first module key (that should be the only one)
                KeKey16 moduleKey = infoOfRange.shapeBorderOptions.First().formModuleKey;


                // iterate over all stackings
                foreach (SingleRangeInfoOfPattern border in infoOfRange.shapeBorderOptions)
                {
                    // compare module keys
                    if (moduleKey.Key != border.formModuleKey.Key)
                    {
                        // module changed
                        atLeastChanged++;

                        // first stop if there's more than one module along the shapes borders
                        if (1 < atLeastChanged)
                        {
                            // remember the position of the module change
                            keErrorPositions.Add(border.position);
                        }

                        // change current key
                        moduleKey = border.formModuleKey;
                    }
                }


                // if alot of module changes occured, return an error
                if (1 < atLeastChanged)
                {
                    // determine the positions
                    var positions = new List<(uint?, uint, ControlDataKind?)>();
                    var positionsToSearch = new List<string>();
                    foreach (var pos in keErrorPositions)
                    {
                        // Each recorded needle index is mapped to the position IDs of the current
                        // mark row.
                        Position<uint> posToGetInSearch = GetPatternState().GetPositionIdsAtIndex(pos, this.actMarkRow.RowIndex);

                        positions.Add((posToGetInSearch.X, posToGetInSearch.Y, null));
                        positionsToSearch.Add(
                            this.searchSyntaxGenerator.SearchRectangleById(posToGetInSearch.X, 
                            posToGetInSearch.Y, 
                            posToGetInSearch.X,
                            posToGetInSearch.Y));
                    }

                    // A single message collects all positions of module changes beyond the first.
                    var errorItem = new FID_WrongModuleAssignedMessage(GetPatternState(), positionsToSearch, positions);
                    if (!errorList.Any(i => i.MessageCode == errorItem.MessageCode && i.ShortSign == errorItem.ShortSign))
                    {
                        // add error messages to the list
                        errorList.Add(errorItem);}

                    // checks failed
                    isValid = false;
                    result = EWorkError.ECheckBorderError;
                }
            }
            else
            {
                // points found with no assigned modules
                isValid = false;
            }


            // distance of marks (e.g. "1-1" or "2-2" allowed, but not "1-2")
            int markDistancePos = 0;                              // position of a wrong distance mark
            // The mark spacing check applies only to widenings.
            if (infoOfRange.isWidening)
            {
                // mark distance should have a safety value regarding cover width
                bool errorFound = false;

                // The spacing is tested in the direction of the widening. To the left, positions
                // must fall by more than 2, and to the right they must rise by more than 2.
                bool useLeftDirection = infoOfRange.isLeft;

                // for first positioning mark
                // check distance of the two marks 
                // point cover points "0" are ignored
                for (int markId = 0; markId < infoOfRange.shapeBorderOptions.Count() - 1; markId++)
                {
                    // check left widening
                    if(useLeftDirection)
                    {
                        // if positions distance is less than 2
                        if (infoOfRange.shapeBorderOptions[markId].position - 2
                            <= infoOfRange.shapeBorderOptions[markId + 1].position)
                        {
                            errorFound = true;
                            // On the left side, the later mark is the one located. On the right
                            // side, the earlier mark is located.
                            markDistancePos = infoOfRange.shapeBorderOptions[markId + 1].position;
                            break;
                        }

                     }
                    // check right widening
                    else
                    {
                        // if positions distance is less than 2
                        if (infoOfRange.shapeBorderOptions[markId].position + 2
                            >= infoOfRange.shapeBorderOptions[markId + 1].position)
                        {
                            errorFound = true;
                            markDistancePos = infoOfRange.shapeBorderOptions[markId].position;
                            break;
                        }
                    }
                }

                // check for needle distance errors
                if (errorFound)
                {
                    // The needle index is mapped with the mark row's RowIndex.
                    Position<uint> posToGetInSearch = GetPatternState().GetPositionIdsAtIndex(markDistancePos, this.actMarkRow.RowIndex);
                    var positionsToSearch = new List<string>();
                    positionsToSearch.Add(
                        this.searchSyntaxGenerator.SearchPointById(posToGetInSearch.X, posToGetInSearch.Y));

                    // Only the first spacing error found is reported.
                    var errorItem = new FID_DistanceMarkMessage(GetPatternState(), positionsToSearch, posToGetInSearch);
                    if (!errorList.Any(i => i.MessageCode == errorItem.MessageCode && i.ShortSign == errorItem.ShortSign))
                    {

                        errorList.Add(errorItem);
                    }

                    isValid = false;
                    result = EWorkError.ECheckBorderError;
                }
            }


            // check for the stepping
            bool foundTheShape = true;                                                                  // found shape needed for stepping
            // Without a stepping row, foundTheShape stays true and the stepping check passes.
            if (this.steppingRow != null)
            {
                // Only spans inside the shape are counted. Their order gives the index that is
                // compared with infoOfRange.shapeIndex.
                var shapeSpans = GetTheShapeRangesInsideOutside(steppingRow).Where(entry => !entry.outside);
                int spanCount = 0;
                foreach (var shapeSpan in shapeSpans)
                {
                    if (spanCount == infoOfRange.shapeIndex)
                    {
                        int positionDiff;
                        if (infoOfRange.isLeft)
                        {
                            positionDiff = infoOfRange.GetSumCoverWidth();

                            if (is1X1)
                            {
                                // In 1x1 mode every cover step spans two needles. A summed cover
                                // width of 3 therefore shifts the expected span edge by 6 needles.
                                positionDiff *= 2;
                            }

                            if (infoOfRange.isWidening)
                            {
                                // For a left widening, the shape span in the stepping row must
                                // start exactly positionDiff needles left of startPos. For
                                // example, startPos 40 and positionDiff 4 require span.Start 36. A
                                // match leaves foundTheShape true and ends the search.
                                if (infoOfRange.startPos - positionDiff == shapeSpan.span.Start)
                                    break;
                                // found wrong widening stepping
                                foundTheShape = false;
                            }
                            else
                            {
                                // For a left reducing, the span start moves inward, so it must
                                // equal startPos plus positionDiff.
                                if (infoOfRange.startPos + positionDiff == shapeSpan.span.Start)
                                    break;
                                // found wrong reducing stepping
                                foundTheShape = false;
                            }
                        }
                        else
                        {
                            positionDiff = infoOfRange.GetSumCoverWidth();

                            if (is1X1)
                            {
                                positionDiff *= 2;
                            }

                            if (infoOfRange.isWidening)
                            {
                                // For a right widening, the right end of the range (startPos +
                                // spanCount) is compared with the span's right end, minus
                                // positionDiff. For example, startPos 10, spanCount 20, span.Start
                                // 8 and span.Count 26 with positionDiff 4 give 30 == 30.
                                if (infoOfRange.startPos + infoOfRange.spanCount == shapeSpan.span.Start + shapeSpan.span.Count - positionDiff)
                                    break;
                                // found wrong widening stepping
                                foundTheShape = false;
                            }
                            else
                            {
                                // For a right reducing, the range end must equal the span's right
                                // end plus positionDiff.
                                if (infoOfRange.startPos + infoOfRange.spanCount == shapeSpan.span.Start + shapeSpan.span.Count + positionDiff)
                                    break;
                                // found wrong reducing stepping
                                foundTheShape = false;
                            }
                        }
                        // Only the span whose index equals shapeIndex is examined. Any outcome
                        // ends the loop, and a mismatch leaves foundTheShape false.
                        break;
                    }
                    spanCount++;
                }
            }



            // The stepping error is located at the first border option. If there is none, only
            // isValid and the result are set, without a message.
            if (!foundTheShape)
            {
                // -1 marks an empty border list and suppresses the located message.
                int markDistancePosStepping = infoOfRange.shapeBorderOptions.FirstOrDefault()?.position ?? -1;                                           // position of a wrong distance mark
                if (0 <= markDistancePosStepping)
                {
                    Position<uint> posToGetInSearch = GetPatternState().GetPositionIdsAtIndex(markDistancePosStepping, this.actMarkRow.RowIndex);
                    var positionsToSearch = new List<string>();
                    positionsToSearch.Add(
                        this.searchSyntaxGenerator.SearchPointById(posToGetInSearch.X, posToGetInSearch.Y));

                    var errorItem = new FID_WrongSteppingMessage(GetPatternState(), positionsToSearch, posToGetInSearch);
                    if (!errorList.Any(i => i.MessageCode == errorItem.MessageCode && i.ShortSign == errorItem.ShortSign))
                    {

                        errorList.Add(errorItem);
                    }
                }
                isValid = false;
                result = EWorkError.ECheckBorderError;
            }

            return result;
        }

        /// <summary>
        /// Checks if the maximum racking distance is not exceeded and if a plait is created.
        /// </summary>
        /// <param name="infoOfRange">All found information about the range needed for common FairIsle on the pattern data</param>
        /// <param name="machineData">The machine data needed for checks</param>
        /// <returns>If the racking or the plait is correct as an EWorkError</returns>
        EWorkError CheckRacking(RangeInfoOfPattern infoOfRange, IMachineData machineData)
        {
            // calculate maximum racking distance
            maxRacking = 0;
            foreach (var border in infoOfRange.shapeBorderOptions)
            {
                // Each cover width is narrowed to sbyte before it is summed, so maxRacking is the
                // total number of needles the border options cover. For example, widths 1, 2 and 1
                // give 4.
                maxRacking += (sbyte)border.coverWidth;
            }

            if (is1X1)
            {
                // double covering for 1x1 mode
                maxRacking *= 2;
            }

            // no more racking than machine is capable
            if (maxRacking > maxMachineRacking)
            {
                // The summed cover width is capped at the machine's racking capability before the
                // side limits are applied.
                maxRacking = maxMachineRacking;
            }

            // if left and widening, use max possible racking
            if (infoOfRange.isLeft && 0 < Math.Abs(maxRacking) && infoOfRange.isWidening)
            {
                // On the left side, racking cannot move past needle 0. For example, startPos 3
                // with maxRacking 6 is limited to 3.
                if (infoOfRange.startPos - maxRacking < 0)
                {
                    // on this side we can still moving by the amount of needles until the border
                    maxRacking = (sbyte)infoOfRange.startPos;

                }

                // A racking of 0 means that no needle is left to move into, so the widening cannot
                // be applied at this border.
                if(maxRacking == 0)
                {
                    Position<uint> posToGetInSearch = GetPatternState().GetPositionIdsAtIndex(infoOfRange.startPos, this.actMarkRow.RowIndex);
                    var positionsToSearch = new List<string>();
                    positionsToSearch.Add(
                        this.searchSyntaxGenerator.SearchPointById(posToGetInSearch.X, posToGetInSearch.Y));

                    var errorItem = new FID_WrongSteppingMessage(GetPatternState(), positionsToSearch, posToGetInSearch);
                    if (!errorList.Any(i => i.MessageCode == errorItem.MessageCode && i.ShortSign == errorItem.ShortSign))
                    {

                        errorList.Add(errorItem);
                    }
                                        
                    // condition can not be apllied since no space available
                    this.isValid = false;

                    // end the technic tries to add the condition
                    return EWorkError.EMaxRackingError;
                }

            }

            // if right and widening, use max possible racking
            if (!infoOfRange.isLeft && 0 < Math.Abs(maxRacking) && infoOfRange.isWidening)
            {
                // On the right side, the room left is the needle count of the gauge minus the
                // range's right end (startPos + spanCount). For example, 200 needles and a right
                // end of 196 allow at most 4.
                int maxPossibleDistance = machineData.Attrib.Gauges.NeedleCount - (infoOfRange.startPos + infoOfRange.spanCount);

                if (maxPossibleDistance < maxRacking)
                {
                    // on this side we can still moving by the amount of needles until the border
                    maxRacking = (sbyte)maxPossibleDistance;
                }

                if (maxRacking == 0)
                {
                    Position<uint> posToGetInSearch = GetPatternState().GetPositionIdsAtIndex(infoOfRange.startPos, this.actMarkRow.RowIndex);
                    var positionsToSearch = new List<string>();
                    positionsToSearch.Add(
                        this.searchSyntaxGenerator.SearchPointById(posToGetInSearch.X, posToGetInSearch.Y));

                    var errorItem = new FID_WrongSteppingMessage(GetPatternState(), positionsToSearch, posToGetInSearch);
                    if (!errorList.Any(i => i.MessageCode == errorItem.MessageCode && i.ShortSign == errorItem.ShortSign))
                    {

                        errorList.Add(errorItem);
                    }

                    // condition can not be apllied since no space available
                    this.isValid = false;

                    // end the technic tries to add the condition
                    return EWorkError.EMaxRackingError;
                }
            }


            // no plait check on reducings
            if(!infoOfRange.isWidening)
            {
                // for checking plating
                bool lastWasEmptyNeedle = false;                // the type of the last needle was an empty needle
                // This sums the cover widths of a run of adjacent border options. The run is reset
                // whenever the positions are not neighbours.
                int sumNeedlesToMove = 0;                       // the sum of needles that need to be moved to keep the plate information

                // iterate over all shape borders
                for (int k = 0; k < infoOfRange.shapeBorderOptions.Count; k++)
                {
                    // A border option with countNeedles of 1 counts as an empty needle and always
                    // adds its cover width to the run.
                    if (1 == infoOfRange.shapeBorderOptions[k].countNeedles)
                    {
                        // found an empty needle
                        lastWasEmptyNeedle = true;

                        // count overhang
                        sumNeedlesToMove += infoOfRange.shapeBorderOptions[k].coverWidth;

                    }
                    else if (0 < k
                        && 1 == Math.Abs(infoOfRange.shapeBorderOptions[k].position - infoOfRange.shapeBorderOptions[k - 1].position))
                    {
                        // found a plain needle with neighborship to the last one
                        lastWasEmptyNeedle = true;
                        // A neighbouring option, one needle away from the previous one, continues
                        // the run even when it holds more than one needle.
                        sumNeedlesToMove += infoOfRange.shapeBorderOptions[k].coverWidth;
                    }
                    else
                    {
                        // not the same type anymore
                        lastWasEmptyNeedle = false;
                        // Any other option breaks the run, so the sum starts again at 0.
                        sumNeedlesToMove = 0;
                    }

                    // fix for neighboring mark cover points
                    if (0 < k
                        && 1 != Math.Abs(infoOfRange.shapeBorderOptions[k].position - infoOfRange.shapeBorderOptions[k - 1].position))
                    {
                        // This reset runs after the branches above. It also clears a run that the
                        // empty-needle branch started when the option is not adjacent to the
                        // previous one, so only neighbouring options ever accumulate.
                        lastWasEmptyNeedle = false;
                        sumNeedlesToMove = 0;
                    }

                    // if more than the max racking distance is needed to do the widening/reducing
                    // without private plate, we got a plait
                    if (lastWasEmptyNeedle
                        && sumNeedlesToMove > maxMachineRacking * 2)
                    {
                        // The plait error is located at the option where the run first exceeded
                        // twice the machine racking. For example, a machine racking of 4 tolerates
                        // a run sum of up to 8.
                        Position<uint> posToGetInSearch = GetPatternState().GetPositionIdsAtIndex(infoOfRange.shapeBorderOptions[k].position, this.actMarkRow.RowIndex);
                        var positionsToSearch = new List<string>();
                        positionsToSearch.Add(
                            this.searchSyntaxGenerator.SearchPointById(posToGetInSearch.X, posToGetInSearch.Y));

                        var errorItem = new FID_PlaitErrorMessage(GetPatternState(), positionsToSearch, posToGetInSearch);
                        if (!errorList.Any(i => i.MessageCode == errorItem.MessageCode && i.ShortSign == errorItem.ShortSign))
                        {

                            errorList.Add(errorItem);
                        }
            
                        // causes levers to open and needles loose tensile force
                        this.isValid = false;

                        // terminate the tech
                        return EWorkError.EPlaitError;

                    }
                }
            }

            // Reducings without a plait, and widenings that passed the side limits, end here.
            return EWorkError.ESuccess;
        }

        /// <summary>
        /// Checks the region tiles of the current assigned module, in terms of grouping and validness of the tiles.
        /// </summary>
        /// <param name="infoOfRange">All found information about the range needed for common FairIsle on the pattern data</param>
        /// <returns>If the tile is valid as an EWorkError</returns>
        EWorkError CheckKeTile(RangeInfoOfPattern infoOfRange)
        {
            bool valid = true;

            // The needle beds of the localized module's state data are compared with those of the
            // current pattern state. The module may not need more beds than the pattern provides.
            int actCountNeedleBeds = keInsert.GetCountNeedleBeds(this.actRegionizedKe.StateData);           // needle beds for actual ke
            int countNeedleBeds = keInsert.GetCountNeedleBeds(GetPatternState());                           // needle beds foe current ko

            // needle bed missmatch
            if (actCountNeedleBeds > countNeedleBeds)
            {
                valid = false;
            }
            // 4 needle beds mark the module as double jersey. This flag is set before the validity
            // return, so it is also set when the bed check fails.
            if (actCountNeedleBeds == 4)
            {
                isDoubleJersey = true;
            }
            if (!valid)
            {
                return EWorkError.ETileValidError;              
            }

            // clear the tile list
            tiles.Clear();
            
            // save the actual range infos
            this.actInfoOfRange = infoOfRange;

            // check all KE tiles (with 0 as start row)
            foreach (var keTile in this.actRegionizedKe.GetTilesOfKe(0, this.actRegionizedKe.StateData.NrOfRows - 1))
            {
                // Each tile is paired with the module state data it belongs to, so that border
                // options can be read from it.
                KeTileExt tile = new KeTileExt() { tile = keTile, state = this.actRegionizedKe.StateData };
                // The first tile without valid border options aborts the check. Tiles collected so
                // far stay in the list.
                if (!GetShapeBorderOptionsFromTile(tile))
                {
                    valid = false;
                    break;
                }
                // Only tiles that passed are kept. The list was cleared above, so it holds the
                // tiles of this call alone.
                tiles.Add(tile);
            }
            if (!valid)
            {
                return EWorkError.ETileValidError;
            }

            return EWorkError.ESuccess;

        }

        /// <summary>
        /// Checks the validity of the choses KE.
        /// </summary>
        /// <param name="infoOfRange">All found information about the range needed for common FairIsle on the pattern data</param>
        /// <param name="machineData">The machine data needed for checks</param>
        /// <param name="regionKind">The KE region we are looking for</param>
        /// <returns>If the KE is valid as an EWorkError</returns>
        EWorkError CheckKnittingElement(RangeInfoOfPattern infoOfRange, IMachineData machineData, ModuleRegionKind regionKind)
        {
            // do not allow changing the modulekey in one stack
            // this would cause lot of different condition states
            if (infoOfRange.shapeBorderOptions.First().ke == null)
            {
                // Without a knitting element on the first border option, no module can be
                // localized, and no message is added here.
                return EWorkError.EKeError;
            }
            else
            {
                // take other KE
                IModuleRegionHost moduleRegionHost;
                // The out parameter receives the module region host. It may be null, and the
                // null-conditional below then leaves actRegionizedKe null.
                DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(
                    infoOfRange.shapeBorderOptions.First().ke,
                    GetPatternState().FindModulesDataPresenter(),
                    out moduleRegionHost);

                // The region kind selects the variant of the module, for all-needles or 1x1.
                actRegionizedKe = moduleRegionHost?.GetRegionizedModule(regionKind);
            }

            // no valid KE
            if (actRegionizedKe is null)
            {
                // The message type depends on which variant was requested. These messages carry no
                // pattern state and no location.
                if(regionKind == ModuleRegionKind.RegionStandardLeft || regionKind == ModuleRegionKind.RegionStandardRight /* AllNeedles: other version, the standard regions */)
                {
                    var errorItem = new FID_KeVariantErrorAllNeedlesMessage(null);
                    errorList.Add(errorItem);
                }
                else
                {

                    var errorItem = new FID_KeVariantError1x1Message(null);
                    errorList.Add(errorItem);
                }

                isValid = false;

                return EWorkError.ERegionizedKeError;
            }

            // found aux needle bed issue
            // can not map machine that has no aux back bed to KE with aux needle beds
            if (machineData.Attrib.NeedleBed.Count == 2 && KeHasAuxNeedleBeds())
            {
                // The needle bed mismatch is located at the first border option. If there is none,
                // only the failure is returned.
                int markDistancePos = infoOfRange.shapeBorderOptions.FirstOrDefault()?.position ?? -1;                                           // position of a wrong distance mark
                if (0 <= markDistancePos)
                {
                    Position<uint> posToGetInSearch = GetPatternState().GetPositionIdsAtIndex(markDistancePos, this.actMarkRow.RowIndex);
                    var positionsToSearch = new List<string>();
                    positionsToSearch.Add(
                        this.searchSyntaxGenerator.SearchPointById(posToGetInSearch.X, posToGetInSearch.Y));

                    var errorItem = new FID_NeedleBedMismatchMessage(GetPatternState(), positionsToSearch, posToGetInSearch);
                    if (!errorList.Any(i => i.MessageCode == errorItem.MessageCode && i.ShortSign == errorItem.ShortSign))
                    {

                        errorList.Add(errorItem);
                    }
                }
                isValid = false;
                return EWorkError.EKeAuxNeedleBedError;
            }

            return EWorkError.ESuccess;
        }


    }
}
