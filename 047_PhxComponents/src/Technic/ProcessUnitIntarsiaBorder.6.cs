/*
 * Builds rows to insert for the feed knitting element of one intarsia border range, and applies
 * coarse-to-fine transition elements across all multigauge border ranges. The feed path picks a
 * span from the border range and looks up the reference row in State. If the tile has a main gauge
 * position row, it matches that span against the tile and trims unmatched needles on the side
 * given by isLeft; otherwise it defers to GetRowsToInsertFromKe. The transition path loads each
 * range's element and stops on the first lookup failure. Otherwise, for each transition it may
 * delete fine-to-coarse rows and recalculate needle allocation, then fetches a tile, fills the
 * insert ranges and writes the result to the pattern. Both paths share class fields such as
 * insertRangesOfFeedKe, the matcher and the error query lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData;
using Key = Phx.Components.Data.Key16;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitIntarsiaBorder : ProcessUnitTechnicBase, IProcessUnitIntarsiaBorder
    {
        #region Feed-ke

        /// <summary>
        /// Returns null when there is no feed tile, the chosen span is empty, or right-side
        /// trimming empties it. A failure that carries an error code is queued on a query list by
        /// kind rather than reported through the return value.
        /// </summary>
        private InfoForRowInsert CalculateRowsToInsertFromFeedKe(BorderRangeInfo actBorderRange)
        {
            if (actBorderRange.feedKeTile == null)
            {
                return null;
            }

            //keMatchingEnabled means, the step is in a jaquard ke (from step in jaquard)
            bool keMatchingEnabled = actBorderRange.isStepInKeAvailable && actBorderRange.bindingKeyOrId != null;

            // With ke matching the stored feedRange is used, otherwise FeedSpan; this selected
            // span is what the trimming below shrinks and what goes into any error message.
            PhxSpan<int> range = keMatchingEnabled ? actBorderRange.feedRange : actBorderRange.FeedSpan;
            if (range.Count == 0)
            {
                return null;
            }

            ErrorCode errorCode;

            // referenceRow may be null; the error message below guards it with ?. and falls back
            // to default.
            IRowData referenceRow = State.GetRowByUid(actBorderRange.originalRowId);

            InfoForRowInsert infoForRowInsert = null;

            // A main gauge position row in the tile selects position-by-position matching; without
            // it the generic element path in the else branch is used.
            RowData mainGauge = actBorderRange.feedKeTile.RowList.FirstOrDefault(entry => entry.SymbolId == SymbolId.IntarsiaMainGaugePos);
            if (mainGauge != null)
            {
                matcher.InsertInfo = new List<MatchingInsertInfo>();
                List<MatchingInsertInfo> tempMatchingList = new List<MatchingInsertInfo>();
                // Step ranges are copied only when ke matching is enabled; insert ranges of every
                // other type are always copied.
                foreach (var insertInfo in insertRangesOfFeedKe)
                {
                    if (!(!keMatchingEnabled && insertInfo.typeRange == InsertTypeOfRange.StepRange))
                    {
                        MatchingInsertInfo matchingInsertInfo = new MatchingInsertInfo
                        {
                            countInsert = insertInfo.countInsert,
                            fromPosKe = insertInfo.fromPosKe,
                            length = insertInfo.length,
                            toPosState = insertInfo.toPosState
                        };
                        tempMatchingList.Add(matchingInsertInfo);
                    }
                }

                // Replaces the empty list assigned at the start of this block, so the matcher sees
                // only the filtered copies.
                matcher.InsertInfo = tempMatchingList;
                bool[] positionsMatched;

                actBorderRange.feedMatchingPe = matcher.MatchRange(referenceRow, (PhxSpan<int>)range,
                    actBorderRange.feedKeTile, actBorderRange.feedKe as IModuleData, out positionsMatched, autoRecolor: false);

                // noOfPositionsMatchedLeft ends as the count of leading unmatched positions, and
                // noOfPositionsMatchedRight as the index of the last matched one. Example:
                // [F,F,T,T,F] gives 2 and 3; an all-false array gives the full length and -1.
                int noOfPositionsMatchedLeft = 0;
                int noOfPositionsMatchedRight = positionsMatched.Length - 1;
                for (int i = 0; i < positionsMatched.Length; i++)
                {
                    if (positionsMatched[i])
                    {
                        break;
                    }

                    noOfPositionsMatchedLeft++;
                }

                for (int i = positionsMatched.Length - 1; i >= 0; i--)
                {
                    if (positionsMatched[i])
                    {
                        break;
                    }

                    noOfPositionsMatchedRight--;
                }

                // For a right border, needles after the last match are cut from the matched state
                // data and from the span. With the example of length 5 and last match 3, one
                // needle at index 4 is removed and Count drops by 1; a span emptied this way
                // returns null.
                if (!actBorderRange.isLeft && noOfPositionsMatchedRight < positionsMatched.Length - 1)
                {
                    int noOfPositionsMatchedToRemove = positionsMatched.Length - (noOfPositionsMatchedRight + 1);
                    actBorderRange.feedMatchingPe.StateData.RemoveNeedles(noOfPositionsMatchedRight + 1, noOfPositionsMatchedToRemove);
                    range.Count -= noOfPositionsMatchedToRemove;
                    if (range.Count == 0)
                    {
                        return null;
                    }
                }

                // For a left border, leading unmatched needles are cut and the span start moves
                // right by the same amount. So [F,F,T,T,F] removes needles 0 and 1, adds 2 to
                // Start and subtracts 2 from Count.
                if (actBorderRange.isLeft && noOfPositionsMatchedLeft > 0)
                {
                    actBorderRange.feedMatchingPe.StateData.RemoveNeedles(0, noOfPositionsMatchedLeft);
                    range.Start += noOfPositionsMatchedLeft;
                    range.Count -= noOfPositionsMatchedLeft;
                }

                // The trimmed span is passed together with the untrimmed positionsMatched array
                // from the matcher.
                infoForRowInsert = CreateInsertInformation(referenceRow, (PhxSpan<int>)range, actBorderRange.feedMatchingPe.StateData,
                    BorderTreatment.Feed, true, positionsMatched, actBorderRange.designColor,
                    actBorderRange.ycDefinitionColor, Key.Empty, Key.Empty, actBorderRange.isLeft,
                    out errorCode);
            }
            else
            {
                infoForRowInsert = GetRowsToInsertFromKe(actBorderRange, actBorderRange.feedKeTile, actBorderRange.feedKe,
                    BorderTreatment.Feed, actBorderRange.isLeft, out errorCode);
            }

            // A null result with NoError is simply returned as null without queuing a message.
            if (infoForRowInsert == null && errorCode != ErrorCode.NoError)
            {
                ErrorMessageCreatePatternElementFailed errorMessage =
                    new ErrorMessageCreatePatternElementFailed
                    {
                        keName = actBorderRange.feedKe.MetaData.Name, errorspan = range, errorRowIndex = referenceRow?.RowIndex ?? default, searchAttribs = ""
                    };
                switch (errorCode)
                {
                    case ErrorCode.NoError:
                        break;

                    case ErrorCode.ReferenceRowMissing:
                        queryListCreatePatternElementFailed.Add(errorMessage);
                        break;

                    case ErrorCode.NotAllPositionsMatched:
                        queryListNotAllPositionsMatched.Add(errorMessage);
                        break;

                    case ErrorCode.WeftYarnAndWeftFixRowsProblem:
                        queryListWeftYarnAndWeftFixRowsProblem.Add(errorMessage);
                        break;

                    // Error codes other than the three handled ones throw instead of being
                    // dropped.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return infoForRowInsert;
        }

        #endregion Feed-ke

        #region Transitions Coarse to Fine

        /// <summary>
        /// The method returns at the first failed knitting element lookup, so border ranges after
        /// that one are not processed in that call.
        /// </summary>
        private void DoTransitionsCoarseToFine()
        {
            foreach (var actBorderRange in borderRanges)
            {
                // Only multigauge ranges that have at least one coarse-to-fine transition and a
                // non-null, non-empty element key take part.
                if (!actBorderRange.isMultigauge || !actBorderRange.feedTransitionsCoarseToFine.Any() ||
                    actBorderRange.feedTransitionCoarseToFineKeyOrId == null)
                {
                    continue;
                }

                if (actBorderRange.feedTransitionCoarseToFineKeyOrId.Value.IsEmpty)
                {
                    continue;
                }

                UnionKeKeyOrId keyOrId = actBorderRange.feedTransitionCoarseToFineKeyOrId.Value;

                (GetKnittingElementResult getResult, string getFailureMessage, var ke) =
                    GetKnittingElement(keyOrId);
                // transitionKe is stored before the result is checked, so the failure cases can
                // report its name, or an empty string when it is null.
                actBorderRange.transitionKe = ke;

                switch (getResult)
                {
                    // NotFound only sets a flag, while each other failure adds a name to its own
                    // list; all of them return from the method.
                    case GetKnittingElementResult.NotFound:
                        keNotFound = true;
                        return;

                    case GetKnittingElementResult.RegionNotFound:
                        keRegionNotFound.Add(actBorderRange.transitionKe == null ? "" : actBorderRange.transitionKe.MetaData.Name);
                        return;

                    case GetKnittingElementResult.KeCheckFailed:
                        keCheckFailed.Add(actBorderRange.transitionKe == null ? "" : actBorderRange.transitionKe.MetaData.Name);
                        return;

                    case GetKnittingElementResult.WrongFabricType:
                        keWrongFabricType.Add(actBorderRange.transitionKe == null ? "" : actBorderRange.transitionKe.MetaData.Name);
                        return;

                    case GetKnittingElementResult.LocalizeFailed:
                        keLocalizeFailed.Add(actBorderRange.transitionKe == null ? "" : actBorderRange.transitionKe.MetaData.Name);
                        return;

                    case GetKnittingElementResult.SuccessAndLocalized:
                        SetLocalizedKeToFpm(actBorderRange.transitionKe, actBorderRange.isLeft, actBorderRange.singleDesignColor,
                             FpmPropertyToCheck.MultigaugeBorder);
                        // After the localized element is written to the FPM, control falls into
                        // the Success case, so the transitions are processed the same way.
                        goto case GetKnittingElementResult.Success;

                    case GetKnittingElementResult.Success:

                        foreach (Transition transition in actBorderRange.feedTransitionsCoarseToFine)
                        {
                            // For an element without a module, existing fine-to-coarse rows in the
                            // transition span are deleted first, and the returned positions decide
                            // what happens next.
                            if (actBorderRange.transitionKe?.ModuleSubType == ModuleSubTypes.NoModule)
                            {
                                DeleteTransitionFineToCoarse(actBorderRange.originalRowId, true, transition.transitionSpan.Start,
                                    transition.transitionSpan.Count, out bool[] positions, out int patternRowId,
                                    ref startRowIndexForNeedleAllocation);
                                // When every returned position is true, this transition is skipped
                                // entirely.
                                if (positions.All(position => position))
                                {
                                    continue;
                                }

                                if (positions.Any(position => position))
                                {
                                    // This counts the leading run of true positions. Example:
                                    // [T,T,F,F,T] gives 5 - 3 = 2. A leading false gives 0, and a
                                    // single leading true gives 1 and is then treated as 0.
                                    int noOfLeftPosition = positions.Length -
                                                           positions.SkipWhile(position => position).Count();
                                    noOfLeftPosition = noOfLeftPosition > 1 ? noOfLeftPosition : 0;
                                    // The trailing run is counted the same way. For [T,T,F,F,T],
                                    // the reversed sequence skips one true and gives 5 - 4 = 1,
                                    // which becomes 0. With the leading 2, a span count of 5 is
                                    // not covered, so allocation is recalculated.
                                    int noOfRightPosition = positions.Length -
                                                            positions.Reverse().SkipWhile(position => position).Count();
                                    noOfRightPosition = noOfRightPosition > 1 ? noOfRightPosition : 0;

                                    if (noOfLeftPosition + noOfRightPosition >= transition.transitionSpan.Count)
                                    {
                                        continue;
                                    }

                                    // Allocation runs from startRowIndexForNeedleAllocation to
                                    // patternRowId, then the start moves to patternRowId so the
                                    // next recalculation begins there. When no position is true,
                                    // this step is skipped and processing continues.
                                    allocCalc.Calculate(State, MachineData.Attrib.NeedleBed.Count > 2,
                                        MachineData.Attrib.NeedleBed.IsAdditionalBedDivisible, false,
                                        startRowIndexForNeedleAllocation, patternRowId,
                                        false);
                                    startRowIndexForNeedleAllocation = patternRowId;
                                }
                            }

                            EvaluateSearchAttribsForTransition(actBorderRange, transition);

                            KwLayer? cdKwLayer = null;
                            // When isKw is set, the layer from the control data at the insert row
                            // index is passed to the tile lookup; otherwise null is passed.
                            if (isKw)
                            {
                                cdKwLayer = ((IControlDataKwLayer)patternDataByRowIndex[actBorderRange.insertRowIndex].CdControlData[
                                    (int)ControlDataKind.KwLayer]).KnittingLayer;
                            }

                            actBorderRange.transitionKeTile = GetTileFromKe(actBorderRange.transitionKe,
                                transition.transitionSearchAttribSide, cdKwLayer, default, default,
                                transition.transitionSearchAttribCarDir);
                            if (actBorderRange.transitionKeTile != null)
                            {
                                // Both shared insert range lists are cleared for each transition,
                                // so ranges from an earlier transition or feed element do not
                                // carry into GetInsertRangesOfTransitionMGKe.
                                insertRangesOfBindingKe.Clear();
                                insertRangesOfFeedKe.Clear();
                                if (GetInsertRangesOfTransitionMGKe(actBorderRange, transition))
                                {
                                    InfoForRowInsert infoForRowInsert =
                                        CalculateRowsToInsertFromTransitionKe(actBorderRange, transition);

                                    if (infoForRowInsert != null)
                                    {
                                        // Only inserted rows whose yc definition color key is
                                        // non-zero are recorded in insertedKnitRows.
                                        insertedKnitRows.AddRange(infoForRowInsert.rows
                                            .Where(rowInfo => rowInfo.isInsertedRow && rowInfo.ycDefinitionColor.Key != 0).ToList());
                                    }

                                    // This call is made even when infoForRowInsert is null.
                                    SetKeDataToPattern(infoForRowInsert);
                                }
                            }
                        }

                        break;

                    // Any unlisted lookup result throws.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        #endregion Transitions Coarse to Fine
    }
}
