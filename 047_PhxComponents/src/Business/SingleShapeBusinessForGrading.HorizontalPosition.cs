/*
 * Sets the horizontal positions of two grading points so that their horizontal distance, measured
 * under the fabric piece's current rotation, matches a target measurement. The method first looks
 * up each point's position info, which is either a shape line or a shape mark. It then works out
 * whether the two points mirror each other across the vertical origin axis, orders them into left
 * and right by their angled distance to the vertical axis, and computes the signed gap still to
 * close. Grading groups may be scaled and their members fixed for all sizes. Then one or both
 * points are moved, the local axis is updated, and the mirrored X values and local-mirroring fixes
 * are refreshed. Besides moving points, the method reads and also writes the
 * IsAbsolutePositionXFixedAllSizes and IsAbsolutePositionXFixedForGroupMove flags on the shared
 * position infos, so later calls see the fixes made here.
 */
#region using

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using Phx.Components.Business.Extensions;
using Phx.Components.Business.Grading;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;

#endregion

namespace Phx.Components.Business
{
    /// <summary>
    ///     Bussiness for shape of one size.
    /// </summary>
    internal partial class SingleShapeBusinessForGrading : SingleShapeBusinessBase, ISingleShapeBusinessForGrading
    {
        #region Methods Protected

        /// <summary>
        ///     Calculates the horizontal grading point position between two gps, while the distace remains the same. If the
        ///     distance could not remain the same one or both gps will be moved accordingly.
        /// </summary>
        /// <param name="targetMeasurementValue">Distance between the two gps.</param>
        /// <param name="gpStart">The start grading point.</param>
        /// <param name="gpEnd">The end grading point.</param>
        /// <param name="currentCalculationDepth">Current calculation depth.</param>
        /// <param name="processHorizontalPositionDependeny">
        ///     Only relevant if there is no local mirroring between the two gps. In this case the
        ///     source and target position can be calculated, as they have the full target position difference between them. So it
        ///     is decided that the horizontal position of the the right grading point is independent and the left grading point is
        ///     dependent. If this field is set to true this decision will be check for an override and the right gp will be
        ///     equalized with the defined horizontal position type of the left gp.
        /// </param>
        /// <returns>Returns true if is was necessary to move one of the gps.</returns>
        private bool CalculateHorizontalGradingPointPosition(
            double targetMeasurementValue,
            ITableItemGradingPointViewModel gpStart,
            ITableItemGradingPointViewModel gpEnd,
            MeasurementsCalculationDepth currentCalculationDepth,
            bool processHorizontalPositionDependeny)
        {
            // A missing point fails a debug assertion and reports that nothing moved, before any
            // state is read or changed.
            if (gpStart == null || gpEnd == null)
            {
                Debug.Assert(false);
                return false;
            }

            // These two flags collect whether anything on each side moved. Their OR is the return
            // value, and either one also triggers the mirrored-X refresh near the end.
            bool anythingLeftOfLocalAxisMoved = false;
            bool anythingRightOfLocalAxisMoved = false;
            // The rotation angle is read once so that every distance, comparison and move in this
            // call uses the same angle.
            int current_nRotationAngle = SingleShapeDataViewModel.FabricPieceViewModel.RotationAngle;
            // For each point only one of the line or mark variables below gets set, chosen by
            // IsShapeLine. The element variables stay null for marks.
            ITableItemShapeLineViewModel gpMainLine_StartShapeLineViewModel = null;
            ITableItemShapeLineViewModel gpMainLine_EndShapeLineViewModel = null;
            IShapeElementDataViewModel gpMainLine_StartShapeElement = null;
            IShapeElementDataViewModel gpMainLine_EndShapeElement = null;
            ITableItemShapeMarkViewModel gpMainMark_StartShapeMarkViewModel = null;
            ITableItemShapeMarkViewModel gpMainMark_EndShapeMarkViewModel = null;

            ITableItemRefPositionInfoBaseViewModel gpStartLineCalculatorInfo = null;
            ITableItemRefPositionInfoBaseViewModel gpEndLineCalculatorInfo = null;

            // First mirror test: the points count as mirrored when gpStart's partner across the
            // vertical origin axis is exactly gpEnd. A null partner means not mirrored.
            ITableItemGradingPointViewModel gpEnd_PositionMirroredOnVerticalOriginAxis_Mirrored = Shaping.GradingPointBusinessInternal.GetMirroredOnVerticalOriginAxisGradingPoint(gpStart);
            bool bIsGpStartMirroredOnVerticalAxis = gpEnd_PositionMirroredOnVerticalOriginAxis_Mirrored != null && gpEnd_PositionMirroredOnVerticalOriginAxis_Mirrored == gpEnd;

            // Both position infos are resolved against the current single shape. If either cannot
            // be resolved, the method returns before anything is changed.
            gpStartLineCalculatorInfo = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(gpStart, SingleShapeDataViewModel);
            gpEndLineCalculatorInfo = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(gpEnd, SingleShapeDataViewModel);

            if (gpStartLineCalculatorInfo == null || gpEndLineCalculatorInfo == null)
            {
                return false;
            }

            if (gpStartLineCalculatorInfo.IsShapeLine)
            {
                // The cast relies on IsShapeLine meaning the info is a shape line view model.
                // Otherwise it is cast to the mark view model, and that cast throws if the object
                // is neither.
                gpMainLine_StartShapeLineViewModel = (ITableItemShapeLineViewModel)gpStartLineCalculatorInfo;
                gpMainLine_StartShapeElement = gpMainLine_StartShapeLineViewModel.ShapeElementDataViewModel;
            }
            else
            {
                gpMainMark_StartShapeMarkViewModel = (ITableItemShapeMarkViewModel)gpStartLineCalculatorInfo;
            }

            if (gpEndLineCalculatorInfo.IsShapeLine)
            {
                gpMainLine_EndShapeLineViewModel = (ITableItemShapeLineViewModel)gpEndLineCalculatorInfo;
                gpMainLine_EndShapeElement = gpMainLine_EndShapeLineViewModel.ShapeElementDataViewModel;
            }
            else
            {
                gpMainMark_EndShapeMarkViewModel = (ITableItemShapeMarkViewModel)gpEndLineCalculatorInfo;
            }

            // The points count as both on main lines only when both infos are shape lines and
            // their LineLocationForMainLine values are equal. That case skips the wider mirror
            // search below.
            bool bIsBothMainLines = gpStartLineCalculatorInfo.IsShapeLine && gpEndLineCalculatorInfo.IsShapeLine && gpMainLine_StartShapeLineViewModel != null && gpMainLine_EndShapeLineViewModel != null && gpMainLine_StartShapeLineViewModel.LineLocationForMainLine == gpMainLine_EndShapeLineViewModel.LineLocationForMainLine;

            // Check in combination with "left" or "right" if mirrored on vertical origin axis
            if (!bIsGpStartMirroredOnVerticalAxis && !processHorizontalPositionDependeny && !gpStartLineCalculatorInfo.IsAbsolutePositionXFixedAllSizes && !gpEndLineCalculatorInfo.IsAbsolutePositionXFixedAllSizes && !bIsBothMainLines)
            {
                // The wider mirror search runs only when no mirror has been found yet, no
                // dependency override is requested, neither point is X-fixed for all sizes, and
                // the points are not both on the same main line location.
                bool? isLeftStart;
                bool? isLeftEnd;

                isLeftStart = Shaping.GradingPointBusinessInternal.PointIsLeft(SingleShapeDataViewModel, gpStart);
                isLeftEnd = Shaping.GradingPointBusinessInternal.PointIsLeft(SingleShapeDataViewModel, gpEnd);

                // Both points are flagged as mirrored and PointIsLeft gives each a definite side,
                // with the two sides different. For example, true and false counts as a pair,
                // while true and null does not, because an undetermined side never qualifies.
                if (gpStart.IsMirroredOnVerticalOriginAxis && gpEnd.IsMirroredOnVerticalOriginAxis && isLeftStart != isLeftEnd && isLeftStart.HasValue && isLeftEnd.HasValue)
                {
                    bIsGpStartMirroredOnVerticalAxis = true;
                }
                else
                {
                    if (gpEnd_PositionMirroredOnVerticalOriginAxis_Mirrored != null)
                    {
                        // The list seeded with gpEnd is passed to GetDependentGpsForGrading and
                        // then searched for gpStart's mirror partner. If the partner is among
                        // gpEnd's dependents, the pair is treated as mirrored.
                        IList<ITableItemGradingPointViewModel> gpsForLocalMirroringEnd = new List<ITableItemGradingPointViewModel>();
                        gpsForLocalMirroringEnd.Add(gpEnd);

                        GetDependentGpsForGrading(SingleShapeDataViewModel, gpsForLocalMirroringEnd, true, null);

                        // If it is mirrored on vertical axis it can only exist a combination of one left and one right
                        if (gpsForLocalMirroringEnd.Contains(gpEnd_PositionMirroredOnVerticalOriginAxis_Mirrored))
                        {
                            bIsGpStartMirroredOnVerticalAxis = true;
                        }
                    }

                    // search for gpStart with gpEnd + isPositionMirroredOnVerticalOriginAxis combination
                    if (!bIsGpStartMirroredOnVerticalAxis)
                    {
                        // The same test runs in the other direction: gpEnd's mirror partner is
                        // looked for among the dependents of gpStart.
                        ITableItemGradingPointViewModel gpStart_PositionMirroredOnVerticalOriginAxis_Mirrored = Shaping.GradingPointBusinessInternal.GetMirroredOnVerticalOriginAxisGradingPoint(gpEnd);

                        if (gpStart_PositionMirroredOnVerticalOriginAxis_Mirrored != null)
                        {
                            IList<ITableItemGradingPointViewModel> gpsForLocalMirroringStart = new List<ITableItemGradingPointViewModel>();
                            gpsForLocalMirroringStart.Add(gpStart);

                            GetDependentGpsForGrading(SingleShapeDataViewModel, gpsForLocalMirroringStart, true, null);

                            if (gpsForLocalMirroringStart.Contains(gpStart_PositionMirroredOnVerticalOriginAxis_Mirrored))
                            {
                                bIsGpStartMirroredOnVerticalAxis = true;
                            }
                        }
                    }
                }
            }

            // Do end and start grading point have equal positions
            double gpStartDistanceToAxisInCm = gpStartLineCalculatorInfo.DataItem.TargetPositionInCm.GetAngledDistanceToVerticalAxis(current_nRotationAngle);
            // The smaller angled distance to the vertical axis marks the left point. For example,
            // start 3.0 and end 7.5 makes gpStart the left point, while start 9.0 and end 2.0
            // swaps the roles. Values within EqualPosition's tolerance keep gpStart on the left.
            double gpEndDistanceToAxisInCm = gpEndLineCalculatorInfo.DataItem.TargetPositionInCm.GetAngledDistanceToVerticalAxis(current_nRotationAngle);
            ITableItemRefPositionInfoBaseViewModel leftGpCalculatorInfo;
            ITableItemRefPositionInfoBaseViewModel rightGpCalculatorInfo;
            ITableItemGradingPointViewModel leftGp;
            ITableItemGradingPointViewModel rightGp;

            if (gpStartDistanceToAxisInCm < gpEndDistanceToAxisInCm || gpStartDistanceToAxisInCm.EqualPosition(gpEndDistanceToAxisInCm))
            {
                leftGpCalculatorInfo = gpStartLineCalculatorInfo;
                rightGpCalculatorInfo = gpEndLineCalculatorInfo;
                leftGp = gpStart;
                rightGp = gpEnd;
            }
            else
            {
                leftGpCalculatorInfo = gpEndLineCalculatorInfo;
                rightGpCalculatorInfo = gpStartLineCalculatorInfo;
                leftGp = gpEnd;
                rightGp = gpStart;
            }

            // Calculate current horizontal distance
            double currentHorizontalDistance = leftGpCalculatorInfo.DataItem.GetHorizonalDistance(rightGpCalculatorInfo.DataItem, current_nRotationAngle);

            // The signed gap still to close is the target minus the current distance. For example,
            // target 40 and current 37.5 gives +2.5, which widens the pair, while a current of 42
            // gives -2, which narrows it.
            double horizontalDistanceToArchieve = targetMeasurementValue - currentHorizontalDistance;

            // At FixedAndMatchingDistance depth, a gap larger than the tolerance returns true at
            // once and nothing is moved. The tolerance is StitchDensityTo divided by the pattern's
            // Needles. For example, 5 and 10 give 0.5, so a gap of 0.3 continues and a gap of 0.7
            // returns.
            if (currentCalculationDepth == MeasurementsCalculationDepth.FixedAndMatchingDistance && !horizontalDistanceToArchieve.EqualPosition(0, SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo / SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel.Needles))
            {
                return true;
            }

            // Either point may belong to a grading group. Group handling below runs only when at
            // least one of them does.
            ITableItemGradingPointGroupingViewModel leftGpGroup = leftGp.GetGradingPointGroupingViewModel();
            ITableItemGradingPointGroupingViewModel rightGpGroup = rightGp.GetGradingPointGroupingViewModel();

            if (leftGpGroup != null || rightGpGroup != null)
            {
                if (leftGpGroup != null && rightGpGroup != null && leftGpGroup == rightGpGroup)
                {
                    // This finds the first member of the shared group whose position info is
                    // X-fixed for all sizes, or null when no member is.
                    ITableItemGradingPointViewModel fixedGp = leftGpGroup.GradingPointCollection.FirstOrDefault(gp => gp.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel).IsAbsolutePositionXFixedAllSizes);

                    // The shared group is scaled only at full depth or when it has a fixed member.
                    // Scaling uses the full target measurement, not the gap. On success each side
                    // that is not fixed counts as moved, and the gap is zeroed so the moves below
                    // shift by nothing.
                    if (currentCalculationDepth == MeasurementsCalculationDepth.All || fixedGp != null)
                    {
                        if (ScaleGroupWithDimensioning(leftGp, rightGp, true, targetMeasurementValue, leftGpCalculatorInfo, rightGpCalculatorInfo, current_nRotationAngle))
                        {
                            if (!leftGpCalculatorInfo.IsAbsolutePositionXFixedAllSizes)
                            {
                                anythingLeftOfLocalAxisMoved = true;
                            }

                            if (!rightGpCalculatorInfo.IsAbsolutePositionXFixedAllSizes)
                            {
                                anythingRightOfLocalAxisMoved = true;
                            }

                            horizontalDistanceToArchieve = 0;
                        }

                        // Check if a fixing will be necessary for the resting gps of group to fix for each size, otherwise they
                        // will have floating positions as they are moved, whenever the fixed gps are moved
                        if (leftGpCalculatorInfo.IsAbsolutePositionXFixedAllSizes || rightGpCalculatorInfo.IsAbsolutePositionXFixedAllSizes || (fixedGp != null && fixedGp.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel).IsAbsolutePositionXFixedAllSizes))
                        {
                            // After any fix is found, every member of the group becomes X-fixed
                            // for all sizes. Only the two measured points also get
                            // IsAbsolutePositionXFixedForGroupMove.
                            foreach (ITableItemGradingPointViewModel gpOfGroup in leftGpGroup.GradingPointCollection)
                            {
                                ITableItemRefPositionInfoBaseViewModel gpOfGroup_posInfo = gpOfGroup.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel);

                                gpOfGroup_posInfo.IsAbsolutePositionXFixedAllSizes = true;

                                if (gpOfGroup == leftGp || gpOfGroup == rightGp)
                                {
                                    gpOfGroup_posInfo.IsAbsolutePositionXFixedForGroupMove = true;
                                }
                            }
                        }
                    }
                }
                else if (leftGpGroup != rightGpGroup)
                {
                    // The points are in different groups, or only one of them is grouped. Each
                    // side looks up another fixed member of its own group, and the result stays
                    // null for a side without a group.
                    ITableItemGradingPointViewModel leftFixedGpOfOtherLeftGroup = null;
                    ITableItemGradingPointViewModel rightFixedGpOfOtherRightGroup = null;

                    if (leftGpGroup != null)
                    {
                        leftFixedGpOfOtherLeftGroup = GetOtherFixedGpOfGroup(leftGp, rightGp, leftGpGroup, true);
                    }

                    if (rightGpGroup != null)
                    {
                        rightFixedGpOfOtherRightGroup = GetOtherFixedGpOfGroup(leftGp, rightGp, rightGpGroup, true);
                    }

                    // The left point is fixed and the right point is grouped. With no other fixed
                    // member, only the right point is flagged for group move. Otherwise the right
                    // group is scaled by the gap between rightGp and that fixed member, with
                    // leftGp passed along, and then the whole right group is fixed.
                    if (leftGpCalculatorInfo.IsAbsolutePositionXFixedAllSizes && rightGpGroup != null)
                    {
                        if (rightFixedGpOfOtherRightGroup == null)
                        {
                            rightGpCalculatorInfo.IsAbsolutePositionXFixedForGroupMove = true;
                        }
                        else
                        {
                            if (ScaleGroupWithTwoFixingDimensionings(rightGp, rightFixedGpOfOtherRightGroup, true, horizontalDistanceToArchieve, rightGpCalculatorInfo, current_nRotationAngle, leftGp))
                            {
                                anythingRightOfLocalAxisMoved = true;

                                horizontalDistanceToArchieve = 0;
                            }

                            foreach (ITableItemGradingPointViewModel gpOfGroup in rightGpGroup.GradingPointCollection)
                            {
                                ITableItemRefPositionInfoBaseViewModel gpOfGroup_posInfo = gpOfGroup.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel);

                                gpOfGroup_posInfo.IsAbsolutePositionXFixedAllSizes = true;

                                if (gpOfGroup == rightGp)
                                {
                                    gpOfGroup_posInfo.IsAbsolutePositionXFixedForGroupMove = true;
                                }
                            }
                        }
                    }
                    else if (rightGpCalculatorInfo.IsAbsolutePositionXFixedAllSizes && leftGpGroup != null)
                    {
                        // This mirrors the branch above for the left group. It is reached only
                        // when the left point is not fixed for all sizes or the right point has no
                        // group, so when both points are fixed only the right group is handled.
                        if (leftFixedGpOfOtherLeftGroup == null)
                        {
                            leftGpCalculatorInfo.IsAbsolutePositionXFixedForGroupMove = true;
                        }
                        else
                        {
                            if (ScaleGroupWithTwoFixingDimensionings(leftGp, leftFixedGpOfOtherLeftGroup, true, horizontalDistanceToArchieve, leftGpCalculatorInfo, current_nRotationAngle, rightGp))
                            {
                                anythingLeftOfLocalAxisMoved = true;

                                horizontalDistanceToArchieve = 0;
                            }

                            foreach (ITableItemGradingPointViewModel gpOfGroup in leftGpGroup.GradingPointCollection)
                            {
                                ITableItemRefPositionInfoBaseViewModel gpOfGroup_posInfo = gpOfGroup.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel);

                                gpOfGroup_posInfo.IsAbsolutePositionXFixedAllSizes = true;

                                if (gpOfGroup == leftGp)
                                {
                                    gpOfGroup_posInfo.IsAbsolutePositionXFixedForGroupMove = true;
                                }
                            }
                        }
                    }
                }
            }

            // In case of local axis move both hor. pos. between both gps by the distance/2. Distance remains the same.
            if (bIsGpStartMirroredOnVerticalAxis)
            {
                // Left grading point will be updated
                if (!leftGpCalculatorInfo.IsAbsolutePositionXFixedAllSizes)
                {
                    // For a mirrored pair, each free point gets half the full target on its own
                    // side, so a target of 40 passes -20 for the left point and +20 for the right
                    // point. A point that is fixed for all sizes is left where it is.
                    MoveGpAndDependingGpToPosition(leftGp, rightGp, true, -targetMeasurementValue / 2, leftGpCalculatorInfo, current_nRotationAngle, true);
                    anythingLeftOfLocalAxisMoved = true;
                }

                // Right grading point will be updated
                if (!rightGpCalculatorInfo.IsAbsolutePositionXFixedAllSizes)
                {
                    // The right point gets the positive half, so with both points free the two
                    // halves together span the whole target.
                    MoveGpAndDependingGpToPosition(rightGp, leftGp, true, targetMeasurementValue / 2, rightGpCalculatorInfo, current_nRotationAngle, true);
                    anythingRightOfLocalAxisMoved = true;
                }
            }

            // Two grading points are both shape lines and both located at the hem line
            else if (gpMainLine_StartShapeLineViewModel != null && gpMainLine_EndShapeLineViewModel != null && false /* gpMainLine_StartShapeLineViewModel.LineLocationForMainLine == LineLocation.HemLine (other version) */ && false /* gpMainLine_EndShapeLineViewModel.LineLocationForMainLine == LineLocation.HemLine (other version) */)
            {
                // Left grading point will be moved with the right grading point as reference point
                if (!leftGpCalculatorInfo.IsAbsolutePositionXFixedAllSizes && rightGpCalculatorInfo.IsAbsolutePositionXFixedAllSizes)
                {
                    MoveGpAndDependingGpToPositionWithOffset(leftGp, rightGp, true, leftGpCalculatorInfo.DataItem.TargetPositionInCm, -horizontalDistanceToArchieve, leftGpCalculatorInfo, current_nRotationAngle, true, false);
                    anythingLeftOfLocalAxisMoved = true;
                }

                // Right grading point will be moved with the left grading point as reference point
                else if (leftGpCalculatorInfo.IsAbsolutePositionXFixedAllSizes && !rightGpCalculatorInfo.IsAbsolutePositionXFixedAllSizes)
                {
                    MoveGpAndDependingGpToPositionWithOffset(rightGp, leftGp, true, rightGpCalculatorInfo.DataItem.TargetPositionInCm, horizontalDistanceToArchieve, rightGpCalculatorInfo, current_nRotationAngle, true, false);
                    anythingRightOfLocalAxisMoved = true;
                }

                // Move both points horizontally part by part
                else if (currentCalculationDepth == MeasurementsCalculationDepth.All || GetAxisForLocalMirrorringBetweenGps(leftGp, rightGp, true) != null)
                {
                    MoveLeftAndOrRightPointHorizontalToDistance(leftGpCalculatorInfo, rightGpCalculatorInfo, horizontalDistanceToArchieve, ref anythingLeftOfLocalAxisMoved, ref anythingRightOfLocalAxisMoved, current_nRotationAngle, leftGp, rightGp);
                }
            }

            // Two grading points are both shape lines and both located at the right half line(s) of a shape with hem line
            else if (gpMainLine_StartShapeLineViewModel != null && gpMainLine_EndShapeLineViewModel != null && gpMainLine_StartShapeLineViewModel.LineLocationForMainLine == LineLocation.RightHalf && gpMainLine_EndShapeLineViewModel.LineLocationForMainLine == LineLocation.RightHalf)
            {
                // Right grading point will be moved with the left grading point as reference point
                if (!rightGpCalculatorInfo.IsAbsolutePositionXFixedAllSizes && leftGpCalculatorInfo.IsAbsolutePositionXFixedAllSizes)
                {
                    // On right-half main lines, whichever point is free moves by the gap relative
                    // to the fixed one: the right point by +gap, or the left point by -gap. With a
                    // gap of 2.5, either move widens the pair by 2.5. The two conditions exclude
                    // each other, so at most one of the points moves here.
                    MoveGpAndDependingGpToPositionWithOffset(rightGp, leftGp, true, rightGpCalculatorInfo.DataItem.TargetPositionInCm, horizontalDistanceToArchieve, rightGpCalculatorInfo, current_nRotationAngle, true, false);
                    anythingRightOfLocalAxisMoved = true;
                }

                // Left grading point will be moved with the right grading point as reference point
                else if (!leftGpCalculatorInfo.IsAbsolutePositionXFixedAllSizes && rightGpCalculatorInfo.IsAbsolutePositionXFixedAllSizes)
                {
                    MoveGpAndDependingGpToPositionWithOffset(leftGp, rightGp, true, leftGpCalculatorInfo.DataItem.TargetPositionInCm, -horizontalDistanceToArchieve, leftGpCalculatorInfo, current_nRotationAngle, true, false);
                    anythingLeftOfLocalAxisMoved = true;
                }

                // Move both points horizontally part by part
                else if (currentCalculationDepth == MeasurementsCalculationDepth.All || GetAxisForLocalMirrorringBetweenGps(leftGp, rightGp, true) != null)
                {
                    // When both points are free or both are fixed, the gap is split by
                    // MoveLeftAndOrRightPointHorizontalToDistance. This happens only at full depth
                    // or when a local mirroring axis lies between the points. Otherwise nothing
                    // moves in this branch.
                    MoveLeftAndOrRightPointHorizontalToDistance(leftGpCalculatorInfo, rightGpCalculatorInfo, horizontalDistanceToArchieve, ref anythingLeftOfLocalAxisMoved, ref anythingRightOfLocalAxisMoved, current_nRotationAngle, leftGp, rightGp);
                }
            }

            // Moves the left grading point with the right grading point as reference point.
            // All other cases
            else
            {
                // In all remaining cases a free left point moves by -gap against a fixed right
                // point, using the same sign rule as above.
                if (!leftGpCalculatorInfo.IsAbsolutePositionXFixedAllSizes && rightGpCalculatorInfo.IsAbsolutePositionXFixedAllSizes)
                {
                    MoveGpAndDependingGpToPositionWithOffset(leftGp, rightGp, true, leftGpCalculatorInfo.DataItem.TargetPositionInCm, -horizontalDistanceToArchieve, leftGpCalculatorInfo, current_nRotationAngle, true, false);
                    anythingLeftOfLocalAxisMoved = true;
                }

                // Moves the right grading point with the left grading point as reference point
                else if (!rightGpCalculatorInfo.IsAbsolutePositionXFixedAllSizes && leftGpCalculatorInfo.IsAbsolutePositionXFixedAllSizes)
                {
                    // A free right point moves by +gap against a fixed left point.
                    MoveGpAndDependingGpToPositionWithOffset(rightGp, leftGp, true, rightGpCalculatorInfo.DataItem.TargetPositionInCm, horizontalDistanceToArchieve, rightGpCalculatorInfo, current_nRotationAngle, true, false);
                    anythingRightOfLocalAxisMoved = true;
                }

                // Move both points horizontally part by part
                else if (currentCalculationDepth == MeasurementsCalculationDepth.All || GetAxisForLocalMirrorringBetweenGps(leftGp, rightGp, true) != null)
                {
                    // The same split applies here when neither or both points are fixed, under the
                    // same depth or local-axis condition.
                    MoveLeftAndOrRightPointHorizontalToDistance(leftGpCalculatorInfo, rightGpCalculatorInfo, horizontalDistanceToArchieve, ref anythingLeftOfLocalAxisMoved, ref anythingRightOfLocalAxisMoved, current_nRotationAngle, leftGp, rightGp);
                }
            }

            // The local axis update receives the original start and end points together with the
            // ordered infos. If it reports a change, both sides count as moved.
            if (UpdateLocalAxisPosition(gpStart, gpEnd, leftGpCalculatorInfo, rightGpCalculatorInfo, current_nRotationAngle, true))
            {
                anythingLeftOfLocalAxisMoved = true;
                anythingRightOfLocalAxisMoved = true;
            }

            // Mirrored X values are refreshed when something moved or when either point is fixed,
            // even with no movement. For each point, the mark view model is used in preference to
            // the line view model.
            if (anythingLeftOfLocalAxisMoved || anythingRightOfLocalAxisMoved || leftGpCalculatorInfo.IsAbsolutePositionXFixedAllSizes || rightGpCalculatorInfo.IsAbsolutePositionXFixedAllSizes)
            {
                if (gpMainMark_StartShapeMarkViewModel != null)
                {
                    SetMirrowedX(gpMainMark_StartShapeMarkViewModel);
                }
                else if (gpMainLine_StartShapeLineViewModel != null)
                {
                    SetMirrowedX(gpMainLine_StartShapeLineViewModel);
                }

                if (gpMainMark_EndShapeMarkViewModel != null)
                {
                    SetMirrowedX(gpMainMark_EndShapeMarkViewModel);
                }
                else if (gpMainLine_EndShapeLineViewModel != null)
                {
                    SetMirrowedX(gpMainLine_EndShapeLineViewModel);
                }
            }

            // The fixes for local mirrorings are applied to both points on every path that gets
            // this far, whether or not anything moved.
            SetFixForLocalMirrorings(gpStart, true);
            SetFixForLocalMirrorings(gpEnd, true);

            if (!gpStartLineCalculatorInfo.IsShapeMark && !gpStart.IsMirroredOnVerticalOriginAxis && gpMainLine_StartShapeLineViewModel != null)
            {
                bool bIsLastGradingPoint = Shaping.GradingPointBusinessInternal.IsLastGradingPoint(gpStart);

                if (gpMainLine_StartShapeElement != null && bIsLastGradingPoint && false /* gpMainLine_StartShapeElement.ShapeElementType == ShapeElementType.Line (other version) */ && gpStartLineCalculatorInfo.IsAbsolutePositionXFixedAllSizes)
                {
                    ITableItemGradingPointViewModel otherGp = GetOtherEndPoint(gpMainLine_StartShapeElement, gpStart);
                    if (otherGp != null)
                    {
                        ITableItemRefPositionInfoBaseViewModel gpOther = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(otherGp, SingleShapeDataViewModel);

                        if (gpOther != null)
                        {
                            double gpLeftMainLine_posInfo_horizontaPos = gpStartLineCalculatorInfo.DataItem.TargetPositionInCm.GetAngledDistanceToVerticalAxis(current_nRotationAngle);

                            bool absolutePositionXFixedAllSizes = gpStartLineCalculatorInfo.IsAbsolutePositionXFixedAllSizes;
                            if (gpStart.IsGrouped && gpStart.GetGradingPointGroupingViewModel() == otherGp.GetGradingPointGroupingViewModel())
                            {
                                absolutePositionXFixedAllSizes = false;
                            }
                            gpOther.DataItem.SetHorizontalTargetPosAgainstVerticalAxis(gpLeftMainLine_posInfo_horizontaPos, current_nRotationAngle, absolutePositionXFixedAllSizes, false);
                        }
                    }
                }
            }

            if (!gpEndLineCalculatorInfo.IsShapeMark && !gpEnd.IsMirroredOnVerticalOriginAxis)
            {
                bool bIsLastGradingPoint = Shaping.GradingPointBusinessInternal.IsLastGradingPoint(gpEnd);

                if (gpMainLine_EndShapeElement != null && bIsLastGradingPoint && false /* gpMainLine_EndShapeElement.ShapeElementType == ShapeElementType.Line (other version) */ && gpEndLineCalculatorInfo.IsAbsolutePositionXFixedAllSizes)
                {
                    ITableItemGradingPointViewModel otherGp = GetOtherEndPoint(gpMainLine_EndShapeElement, gpEnd);
                    if (otherGp != null)
                    {
                        ITableItemRefPositionInfoBaseViewModel gpOther = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(otherGp, SingleShapeDataViewModel);

                        if (gpOther != null)
                        {
                            double gpRightMainLine_posInfo_horizontaPos = gpEndLineCalculatorInfo.DataItem.TargetPositionInCm.GetAngledDistanceToVerticalAxis(current_nRotationAngle);

                            bool absolutePositionXFixedAllSizes = gpEndLineCalculatorInfo.IsAbsolutePositionXFixedAllSizes;
                            if (gpEnd.IsGrouped && gpEnd.GetGradingPointGroupingViewModel() == otherGp.GetGradingPointGroupingViewModel())
                            {
                                absolutePositionXFixedAllSizes = false;
                            }
                            gpOther.DataItem.SetHorizontalTargetPosAgainstVerticalAxis(gpRightMainLine_posInfo_horizontaPos, current_nRotationAngle, absolutePositionXFixedAllSizes, false);
                        }
                    }
                }
            }

            // Returns true when any point or axis moved on either side. The early return at
            // FixedAndMatchingDistance depth is the only other path that returns true.
            return anythingLeftOfLocalAxisMoved || anythingRightOfLocalAxisMoved;
        }

        #endregion
    }
}
