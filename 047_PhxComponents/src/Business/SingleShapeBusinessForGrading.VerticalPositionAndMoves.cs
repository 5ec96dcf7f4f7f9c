/*
 * Repositions grading points vertically so that the rotated vertical distance between a start and
 * an end point matches a target measurement, and carries the same offset to the points that depend
 * on them. CalcVerticalGradingPointPosition resolves both points to their reference items (shape
 * line or shape mark) and sorts them into a low and a high side. It then handles grouping and
 * absolute Y fixings and hands each actual move to MoveGpAndDependingGpToPositionWithOffset. That
 * method positions one point, collects its dependent points and passes the realised offset to
 * MoveGpsInternal, which moves shape marks or shape line end points. GetOtherEndPoint and
 * MoveGpsInternal overwrite the shared SingleShapeDataViewModel property, so later calls on the
 * same instance work against that shape.
 */
using Phx.Components.Business;
using Phx.Components.Business.Base;
using Phx.Components.Business.Extensions;
using Phx.Components.Business.Grading;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business;

internal partial class SingleShapeBusinessForGrading : SingleShapeBusinessBase, ISingleShapeBusinessForGrading
{

	/// <summary>
	/// Returns true when a position, fixing or local axis changed, and false when either point has
	/// no reference item or no low side could be chosen. ignorePreviousGradients measures heights
	/// from target positions instead of last absolute positions. At FixedAndMatchingDistance depth
	/// it returns true early, without moving anything, when the distance does not yet match the
	/// target.
	/// </summary>
	private bool CalcVerticalGradingPointPosition(double targetMeasurementValue, ITableItemGradingPointViewModel gpStart, ITableItemGradingPointViewModel gpEnd, MeasurementsCalculationDepth currentCalculationDepth, bool ignorePreviousGradients)
    {
		bool localChanges = false;
		// The one rotation angle is used for every distance below, so both points are measured
		// along the same rotated axis.
		int rotationAngle = SingleShapeDataViewModel.FabricPieceViewModel.RotationAngle;
		ITableItemShapeLineViewModel? shapeLinePoint1 = null;
		ITableItemShapeLineViewModel? shapeLinePoint2 = null;

		IShapeElementDataViewModel? shapeElementDataViewModel1 = null;
		IShapeElementDataViewModel? shapeElementDataViewModel2 = null;

		ITableItemShapeMarkViewModel? ttsmPoint1 = null;
		ITableItemShapeMarkViewModel? ttsmPoint2 = null;
		ITableItemRefPositionInfoBaseViewModel? gradLineInfoL = null;
		ITableItemRefPositionInfoBaseViewModel? gradLineInfoH = null;

		// Each grading point resolves to its reference item; without both items there is nothing
		// to measure, so the method returns false.
		ITableItemRefPositionInfoBaseViewModel? gradLineInfo1 = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(gpStart, SingleShapeDataViewModel);
		ITableItemRefPositionInfoBaseViewModel? gradLineInfo2 = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(gpEnd, SingleShapeDataViewModel);

		if (gradLineInfo1 == null || gradLineInfo2 == null)
        {
			return false;
        }

		// The cast follows IsShapeLine; only the shape line variant supplies the shape element.
		if (gradLineInfo1.IsShapeLine)
        {
			shapeLinePoint1 = (ITableItemShapeLineViewModel)gradLineInfo1;
			shapeElementDataViewModel1 = shapeLinePoint1.ShapeElementDataViewModel;
		}
		else
        {
			ttsmPoint1 = (ITableItemShapeMarkViewModel)gradLineInfo1;
		}

		if (gradLineInfo2.IsShapeLine) 
		{
			shapeLinePoint2 = (ITableItemShapeLineViewModel)gradLineInfo2;
			shapeElementDataViewModel2 = shapeLinePoint2.ShapeElementDataViewModel;
		}
		else 
		{
			ttsmPoint2 = (ITableItemShapeMarkViewModel)gradLineInfo2;
        }

		// gpLine and gpLine2 are set only for points on shape lines, so a shape mark never counts
		// as a last grading point here.
		ITableItemGradingPointViewModel? gpLine = shapeLinePoint1 != null ? gpStart : null;
		ITableItemGradingPointViewModel? gpLine2 = shapeLinePoint2 != null ? gpEnd : null;

		bool isLastGpLinePoint = Shaping.GradingPointBusinessInternal.IsLastGradingPoint(gpLine);
		bool isLastGpLine2Point = Shaping.GradingPointBusinessInternal.IsLastGradingPoint(gpLine2);
		// True when at least one of the line points is the last grading point of its line.
		bool isCoveredLinePoint = (gpLine != null && isLastGpLinePoint) || (gpLine2 != null && isLastGpLine2Point);

		// Tolerance for height comparisons: StitchDensityTo divided by the pattern's Rows and
		// halved, e.g. 10 / 20 / 2 = 0.25. It stays 0 when the fabric piece has no stitch density
		// pattern.
		double halfRow = 0d;
		if (SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel != null)
		{
			halfRow = (SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo
							/ SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel!.Rows / 2);
		}

		double currentHeight1;
		double currentHeight2;

		if (ignorePreviousGradients)
		{
			currentHeight1 = gradLineInfo1.DataItem.TargetPositionInCm.GetAngledDistanceToHorizontalAxis(rotationAngle);
			currentHeight2 = gradLineInfo2.DataItem.TargetPositionInCm.GetAngledDistanceToHorizontalAxis(rotationAngle);
		}
		else 
		{
			currentHeight1 = gradLineInfo1.DataItem.LastAbsolutePositionInCm.GetAngledDistanceToHorizontalAxis(rotationAngle);
			currentHeight2 = gradLineInfo2.DataItem.LastAbsolutePositionInCm.GetAngledDistanceToHorizontalAxis(rotationAngle);
		}

		// Two heights within halfRow of each other count as the same level, so plain height order
		// cannot decide which point is lower.
		bool isSamePositionH = HelpingMethods.EqualPosition(currentHeight1, currentHeight2, halfRow);
		bool gpFirstIsBelowSecond = (currentHeight1 <= currentHeight2);

		// gpAlreadyMoved always pairs with the low side (gradLineInfoL) and gpToMoveToAlreadyMoved
		// with the high side (gradLineInfoH).
		ITableItemGradingPointViewModel? gpToMoveToAlreadyMoved = null;
		ITableItemGradingPointViewModel? gpAlreadyMoved = null;

		// At equal height with a covered line point, the last grading point is taken as the low
		// side. If gpStart is a shape mark, gpLine is null, gradLineInfoL stays null and the
		// method returns false below.
		if (isSamePositionH && isCoveredLinePoint && !ignorePreviousGradients)
		{
			if (gpLine != null)
			{
				// When gpLine is not the last point, isCoveredLinePoint came from gpLine2, so the
				// end point becomes the low side.
				if (Shaping.GradingPointBusinessInternal.IsLastGradingPoint(gpLine))
				{
					gradLineInfoL = gradLineInfo1;
					gradLineInfoH = gradLineInfo2;
					gpToMoveToAlreadyMoved = gpEnd;
					gpAlreadyMoved = gpStart;
				}
				else
				{
					gradLineInfoL = gradLineInfo2;
					gradLineInfoH = gradLineInfo1;
					gpToMoveToAlreadyMoved = gpStart;
					gpAlreadyMoved = gpEnd;
				}
			}
		}
		else 
		{
			if (gpFirstIsBelowSecond)
			{
				gradLineInfoL = gradLineInfo1;
				gradLineInfoH = gradLineInfo2;
				gpToMoveToAlreadyMoved = gpEnd;
				gpAlreadyMoved = gpStart;
			}
			else
			{
				gradLineInfoL = gradLineInfo2;
				gradLineInfoH = gradLineInfo1;
				gpToMoveToAlreadyMoved = gpStart;
				gpAlreadyMoved = gpEnd;
			}
		}

		if (gradLineInfoL == null)
        {
			return false;
        }

		// Signed gap to close. Example: target 12, current distance 10 gives diffDistanceV = 2,
		// meaning the points must move 2 apart.
		double currentDistanceV = gradLineInfoL.DataItem.GetVerticalDistance(gradLineInfoH.DataItem, rotationAngle);
		double diffDistanceV = targetMeasurementValue - currentDistanceV;

		if (currentCalculationDepth == MeasurementsCalculationDepth.FixedAndMatchingDistance)
        {
			// The tolerance here is two half rows, i.e. one full row.
			if (!HelpingMethods.EqualPosition(diffDistanceV, 0d, halfRow * 2))
			{
				return true;
			}
		}

		// The names cross over: groupToMove is the group of gpAlreadyMoved (low side) and
		// alreadyMovedGroup the group of gpToMoveToAlreadyMoved (high side).
		ITableItemGradingPointGroupingViewModel? groupToMove = gpAlreadyMoved.GetGradingPointGroupingViewModel();
		ITableItemGradingPointGroupingViewModel? alreadyMovedGroup = gpToMoveToAlreadyMoved.GetGradingPointGroupingViewModel();

		if (groupToMove != null || alreadyMovedGroup != null)
		{
			// Both points in the same group: the group is scaled as a whole, but only at All depth
			// or when some member is Y-fixed for all sizes. A successful scale zeroes
			// diffDistanceV so the moves below add no extra offset.
			if (groupToMove != null && alreadyMovedGroup != null && groupToMove == alreadyMovedGroup)
            {
				ITableItemGradingPointViewModel? fixingGroupPoint = groupToMove.GradingPointCollection.FirstOrDefault(gp => gp.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel).IsAbsolutePositionYFixedAllSizes);

				if (currentCalculationDepth == MeasurementsCalculationDepth.All || fixingGroupPoint != null)
                {
					if (ScaleGroupWithDimensioning(gpAlreadyMoved, gpToMoveToAlreadyMoved, false, targetMeasurementValue, gradLineInfoL, gradLineInfoH, rotationAngle))
                    {
						localChanges = true;
						diffDistanceV = 0d;
					}

					// && binds tighter than ||. If either endpoint or the group's fixing point is
					// Y-fixed, every group member becomes Y-fixed for all sizes, and the two
					// endpoints are also flagged for group move.
					if (gradLineInfo1.IsAbsolutePositionYFixedAllSizes || gradLineInfo2.IsAbsolutePositionYFixedAllSizes || fixingGroupPoint != null && fixingGroupPoint.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel).IsAbsolutePositionYFixedAllSizes)
                    {
						foreach (ITableItemGradingPointViewModel gp in groupToMove.GradingPointCollection)
						{
							ITableItemRefPositionInfoBaseViewModel groupGradLine = gp.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel);
							groupGradLine.IsAbsolutePositionYFixedAllSizes = true;
							if (gp == gpToMoveToAlreadyMoved || gp == gpAlreadyMoved)
							{
								groupGradLine.IsAbsolutePositionYFixedForGroupMove = true;
							}
						}
					}
				}
			}
			else if (groupToMove != alreadyMovedGroup)
            {
				// Each variable holds another fixed point of the group on the opposite side, as
				// returned by GetOtherFixedGpOfGroup; it stays null when that side has no group.
				ITableItemGradingPointViewModel? gpToMoveOtherFixedGp = null;
				ITableItemGradingPointViewModel? alreadyMovedOtherFixedGp = null;
				if (groupToMove != null)
				{
					alreadyMovedOtherFixedGp = GetOtherFixedGpOfGroup(gpToMoveToAlreadyMoved, gpAlreadyMoved, groupToMove, false);
				}
				if (alreadyMovedGroup != null)
				{
					gpToMoveOtherFixedGp = GetOtherFixedGpOfGroup(gpToMoveToAlreadyMoved, gpAlreadyMoved, alreadyMovedGroup, false);
				}

				// The low side is fixed, so the high side's group has to absorb the change.
				// Without another fixed point in that group, only the high item is flagged for
				// group move; otherwise the group is scaled between its two fixed points and then
				// fixed.
				if (gradLineInfoL.IsAbsolutePositionYFixedAllSizes && alreadyMovedGroup != null)
				{
					if (gpToMoveOtherFixedGp == null)
					{
						gradLineInfoH.IsAbsolutePositionYFixedForGroupMove = true;
					}
					else 
					{
						if (ScaleGroupWithTwoFixingDimensionings(gpToMoveToAlreadyMoved, gpToMoveOtherFixedGp, false, diffDistanceV, gradLineInfoH, rotationAngle, gpAlreadyMoved))
						{
							localChanges = true;
							diffDistanceV = 0d;
						}

						foreach (ITableItemGradingPointViewModel gp in alreadyMovedGroup.GradingPointCollection)
						{
							ITableItemRefPositionInfoBaseViewModel groupGradLine = gp.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel);
							groupGradLine.IsAbsolutePositionYFixedAllSizes = true;
							if (gp == gpToMoveToAlreadyMoved)
							{
								groupGradLine.IsAbsolutePositionYFixedForGroupMove = true;
							}
						}
					}
				}
				else if (gradLineInfoH.IsAbsolutePositionYFixedAllSizes && groupToMove != null)
				{
					if (alreadyMovedOtherFixedGp == null)
					{
						gradLineInfoL.IsAbsolutePositionYFixedForGroupMove = true;
					}
					else
					{
						if (ScaleGroupWithTwoFixingDimensionings(gpAlreadyMoved, alreadyMovedOtherFixedGp, false, diffDistanceV, gradLineInfoL, rotationAngle, gpToMoveToAlreadyMoved))
						{
							localChanges = true;
							diffDistanceV = 0d;
						}

						foreach (ITableItemGradingPointViewModel gp in groupToMove.GradingPointCollection)
						{
							ITableItemRefPositionInfoBaseViewModel groupGradLine = gp.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel);
							groupGradLine.IsAbsolutePositionYFixedAllSizes = true;
							if (gp == gpAlreadyMoved)
							{
								groupGradLine.IsAbsolutePositionYFixedForGroupMove = true;
							}
						}
					}
				}
			}
		}

		// Exactly one side is Y-fixed: the free side is placed at the full target distance from
		// the fixed side's target position and marked fixed. The distance is negated when the low
		// side is placed from the high side.
		if (gradLineInfoL.IsAbsolutePositionYFixedAllSizes && !gradLineInfoH.IsAbsolutePositionYFixedAllSizes)
        {
			MoveGpAndDependingGpToPositionWithOffset(gpToMoveToAlreadyMoved, gpAlreadyMoved, false, gradLineInfoL.DataItem.TargetPositionInCm, targetMeasurementValue, gradLineInfoH, rotationAngle, true);
			localChanges = true;
		}
		else if (gradLineInfoH.IsAbsolutePositionYFixedAllSizes && !gradLineInfoL.IsAbsolutePositionYFixedAllSizes)
		{
			MoveGpAndDependingGpToPositionWithOffset(gpAlreadyMoved, gpToMoveToAlreadyMoved, false, gradLineInfoH.DataItem.TargetPositionInCm, -targetMeasurementValue, gradLineInfoL, rotationAngle, true);
			localChanges = true;
		}
		else
		{
			// From here either both sides are fixed or neither is; the first case is excluded in
			// the condition below.
			if (currentCalculationDepth == MeasurementsCalculationDepth.All)
			{
				if (!(gradLineInfoL.IsAbsolutePositionYFixedAllSizes && gradLineInfoH.IsAbsolutePositionYFixedAllSizes)
					&& !HelpingMethods.EqualPosition(diffDistanceV, 0d, double.PositiveInfinity))
				{
					// The side that has not been moved internally takes the whole diffDistanceV.
					// With diff 2, either the high point moves up 2 or the low point moves down 2,
					// so the distance goes from 10 to 12.
					if (gradLineInfoH.IsAbsolutePositionYMovedInternal != gradLineInfoL.IsAbsolutePositionYMovedInternal)
					{
						//one is moved absolute -> move other grading points to keep line as it is 
						if (!gradLineInfoH.IsAbsolutePositionYMovedInternal)
						{
							MoveGpAndDependingGpToPositionWithOffset(gpToMoveToAlreadyMoved, gpAlreadyMoved, false, gradLineInfoH.DataItem.TargetPositionInCm, diffDistanceV, gradLineInfoH, rotationAngle, false);
						}
						else 
						{
							MoveGpAndDependingGpToPositionWithOffset(gpAlreadyMoved, gpToMoveToAlreadyMoved, false, gradLineInfoL.DataItem.TargetPositionInCm, -diffDistanceV, gradLineInfoL, rotationAngle, false);
						}
					}
					else 
					{
						//else : split measurement to both sides
						MoveGpAndDependingGpToPositionWithOffset(gpToMoveToAlreadyMoved, gpAlreadyMoved, false, gradLineInfoH.DataItem.TargetPositionInCm, diffDistanceV / 2, gradLineInfoH, rotationAngle, false);
						// Each side moves from its own target position by half the gap: with diff
						// 2, high +1 and low -1.
						MoveGpAndDependingGpToPositionWithOffset(gpAlreadyMoved, gpToMoveToAlreadyMoved, false, gradLineInfoL.DataItem.TargetPositionInCm, -diffDistanceV / 2, gradLineInfoL, rotationAngle, false);
					}
					localChanges = true;
				}
			}
			else 
			{
				// Below All depth, the gap is split only when a local mirroring axis exists
				// between the points and neither side is Y-fixed.
				var axis = GetAxisForLocalMirrorringBetweenGps(gpToMoveToAlreadyMoved, gpAlreadyMoved, false);
				if (axis != null)
				{
					if (!gradLineInfoL.IsAbsolutePositionYFixedAllSizes && !gradLineInfoH.IsAbsolutePositionYFixedAllSizes)
					{
						MoveGpAndDependingGpToPositionWithOffset(gpToMoveToAlreadyMoved, gpAlreadyMoved, false, gradLineInfoH.DataItem.TargetPositionInCm, diffDistanceV / 2, gradLineInfoH, rotationAngle, false);
						MoveGpAndDependingGpToPositionWithOffset(gpAlreadyMoved, gpToMoveToAlreadyMoved, false, gradLineInfoL.DataItem.TargetPositionInCm, -diffDistanceV / 2, gradLineInfoL, rotationAngle, false);
					}
				}
			}
		}

		#region Update Local Axis
		// Runs after all moves, so the local axis is computed from the final positions.
		if (UpdateLocalAxisPosition(gpStart, gpEnd, gradLineInfoL, gradLineInfoH, rotationAngle, false))
        {
			localChanges = true;
        }
		#endregion

		// Refreshes the mirrored Y of both reference items when anything changed or either side is
		// fixed; only the variable matching each item's kind is non-null.
		if (localChanges || gradLineInfoH.IsAbsolutePositionYFixedAllSizes || gradLineInfoL.IsAbsolutePositionYFixedAllSizes)
		{
			if (gradLineInfo1.IsShapeMark)
			{
				if (ttsmPoint1 != null)
				{
					SetMirrowedY(ttsmPoint1);
				}
			}
			else
			{
				if (shapeLinePoint1 != null)
				{
					SetMirrowedY(shapeLinePoint1);
				}
			}
			if (gradLineInfo2.IsShapeMark)
			{
				if (ttsmPoint2 != null)
				{
					SetMirrowedY(ttsmPoint2);
				}
			}
			else
			{
				if (shapeLinePoint2 != null)
				{
					SetMirrowedY(shapeLinePoint2);
				}
			}
		}

		// Applied to both points on every call that gets past the early returns, whether or not
		// anything moved.
		SetFixForLocalMirrorings(gpStart, false);
		SetFixForLocalMirrorings(gpEnd, false);

		if (!gradLineInfo1.IsShapeMark && !gpStart.IsMirroredOnVerticalOriginAxis && gpLine != null)
        {
			bool lastPoint1 = Shaping.GradingPointBusinessInternal.IsLastGradingPoint(gpLine);

			if (shapeElementDataViewModel1 != null && lastPoint1 && false /* shapeElementDataViewModel1.ShapeElementType == ShapeElementType.Line (other version) */ 
				&& gradLineInfo1.IsAbsolutePositionXFixedAllSizes)
			{
				ITableItemGradingPointViewModel? otherPoint = GetOtherEndPoint(shapeElementDataViewModel1, gpLine);

				if (otherPoint != null)
                {
					ITableItemRefPositionInfoBaseViewModel? gradLineInfoOtherPoint = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(otherPoint, SingleShapeDataViewModel);
					if (gradLineInfoOtherPoint != null)
					{
						bool localFixedOther = gradLineInfo1.IsAbsolutePositionYFixedAllSizes;
						if (gpStart.IsGrouped && gpStart.GetGradingPointGroupingViewModel() == otherPoint.GetGradingPointGroupingViewModel())
						{
							localFixedOther = false;
						}

					   gradLineInfoOtherPoint.DataItem.SetVerticalTargetPosFromPointAndAddingAngledDistance(gradLineInfo1.DataItem.TargetPositionInCm, 0d,
								rotationAngle, localFixedOther, false);
					}
				}
			}
        }

		if (!gradLineInfo2.IsShapeMark && !gpEnd.IsMirroredOnVerticalOriginAxis && gpLine2 != null)
		{
			bool lastPoint2 = Shaping.GradingPointBusinessInternal.IsLastGradingPoint(gpLine2);
			if (shapeElementDataViewModel2 != null && lastPoint2 && false /* shapeElementDataViewModel2.ShapeElementType == ShapeElementType.Line (other version) */
				&& gradLineInfo2.IsAbsolutePositionXFixedAllSizes)
			{
				ITableItemGradingPointViewModel? otherPoint = GetOtherEndPoint(shapeElementDataViewModel2, gpLine2);

				if (otherPoint != null)
				{
					ITableItemRefPositionInfoBaseViewModel? gradLineInfoOtherPoint = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(otherPoint, SingleShapeDataViewModel);
					if (gradLineInfoOtherPoint != null)
					{
						bool localFixedOther = gradLineInfo2.IsAbsolutePositionYFixedAllSizes;
						if (gpEnd.IsGrouped && gpEnd.GetGradingPointGroupingViewModel() == otherPoint.GetGradingPointGroupingViewModel())
						{
							localFixedOther = false;
						}

						gradLineInfoOtherPoint.DataItem.SetVerticalTargetPosFromPointAndAddingAngledDistance(gradLineInfo2.DataItem.TargetPositionInCm, 0d,
								rotationAngle, localFixedOther, false);
					}
				}
			}
		}

		return localChanges;
	}

	/// <summary>
	/// Looks among all last grading points of the fabric piece, except firstPoint, for the first
	/// one that a shape line of the given element references, in GetGradingPoints order. Returns
	/// null if there is none. As a side effect it sets SingleShapeDataViewModel to the element's
	/// shape.
	/// </summary>
	internal ITableItemGradingPointViewModel? GetOtherEndPoint(IShapeElementDataViewModel shapeElementDataViewModel, ITableItemGradingPointViewModel firstPoint)
	{
		SingleShapeDataViewModel = shapeElementDataViewModel.SingleShapeDataViewModel;
		List<ITableItemGradingPointViewModel> hlpGps = new List<ITableItemGradingPointViewModel>();

		foreach (ITableItemGradingPointViewModel gp in SingleShapeDataViewModel.FabricPieceViewModel.GetGradingPoints())
		{
			if (Shaping.GradingPointBusinessInternal.IsLastGradingPoint(gp))
			{
				if (gp != firstPoint)
				{
					hlpGps.Add(gp);
				}
			}
		}

		foreach (ITableItemGradingPointViewModel? point in hlpGps)
		{
			ITableItemShapeLineViewModel? line = shapeElementDataViewModel.TableItemShapeLineCollection.FirstOrDefault(s => s.TableItemGradingPointViewModel == point);
			if (line != null)
			{
				return point;
			}
		}

		return null;
	}

    /// <summary>
    /// Sets the reference item to an absolute distance from the horizontal or vertical rotated
    /// axis, then moves gp1's dependent points by the change that was actually stored. Dependents
    /// are collected without a static set, so gp2 is only removed afterwards, and the moves do not
    /// process mirrored points.
    /// </summary>
    private void MoveGpAndDependingGpToPosition(ITableItemGradingPointViewModel gp1, ITableItemGradingPointViewModel gp2,
         bool horizontal, double newDistanceToAxis, ITableItemRefPositionInfoBaseViewModel gradLineInfo, int rotationAngle, bool setFixed)
     {
         IList<ITableItemGradingPointViewModel> gpMovingRelatedPointsCollection = new List<ITableItemGradingPointViewModel>();
         gpMovingRelatedPointsCollection.Add(gp1);

         GetDependentGpsForGrading(SingleShapeDataViewModel, gpMovingRelatedPointsCollection, horizontal, null, false, null);

         // Read before the setter runs, so the offset below reflects what the setter stored rather
         // than the requested value.
         double currentDistance = horizontal ? gradLineInfo.DataItem.TargetPositionInCm.GetAngledDistanceToVerticalAxis(rotationAngle) :
             gradLineInfo.DataItem.TargetPositionInCm.GetAngledDistanceToHorizontalAxis(rotationAngle);

         if (horizontal)
         {
             gradLineInfo.DataItem.SetHorizontalTargetPosAgainstVerticalAxis(newDistanceToAxis, rotationAngle, setFixed, false);
         }
         else
         {
             gradLineInfo.DataItem.SetVerticalTargetPosAgainstHorizontalAxis(newDistanceToAxis, rotationAngle, setFixed, false);
         }

         double newDistance = (horizontal ? gradLineInfo.DataItem.TargetPositionInCm.GetAngledDistanceToVerticalAxis(rotationAngle) :
             gradLineInfo.DataItem.TargetPositionInCm.GetAngledDistanceToHorizontalAxis(rotationAngle));

         double diffDistance = newDistance - currentDistance;
         // No realised movement means the dependent points stay put.
         if (HelpingMethods.EqualPosition(diffDistance, 0d, double.PositiveInfinity))
         {
             return;
         }

         // gp1 is already positioned by the setter and gp2 must stay where it is, so neither may
         // receive the offset a second time.
         gpMovingRelatedPointsCollection.Remove(gp1);
         if (gpMovingRelatedPointsCollection.Contains(gp2))
         {
             gpMovingRelatedPointsCollection.Remove(gp2);
         }


		 // The offset is set only on the moved axis; the other coordinate is left as constructed.
		 Position<double> newOffset = new Position<double>();
		 if (horizontal)
		 {
			 newOffset.X = diffDistance;
		 }
		 else
		 {
			 newOffset.Y = diffDistance;
		 }

		 MoveGpsInternal(SingleShapeDataViewModel, gpMovingRelatedPointsCollection, newOffset.X, newOffset.Y, false);
     }

     /// <summary>
     /// Places the moving item at basePointStatic plus newDistanceToPoint along the rotated axis,
     /// then shifts the dependents of gp1ToMove by the realised change. gp2Static is passed as the
     /// static set when dependents are collected. With suppressCalcOfDependend set, only the item
     /// itself is moved and setFixed applies to it alone.
     /// </summary>
     private void MoveGpAndDependingGpToPositionWithOffset(ITableItemGradingPointViewModel gp1ToMove, ITableItemGradingPointViewModel gp2Static,
         bool horizontal, Position<double> basePointStatic, double newDistanceToPoint, ITableItemRefPositionInfoBaseViewModel gradLineInfoToMove, int rotationAngle, bool setFixed, bool suppressCalcOfDependend = false)
     {
         IList<ITableItemGradingPointViewModel> gpMovingRelatedPointsCollection = new List<ITableItemGradingPointViewModel>();
         IList<ITableItemGradingPointViewModel> gpStaticRelatedPointsCollection = new List<ITableItemGradingPointViewModel>();
         gpMovingRelatedPointsCollection.Add(gp1ToMove);
         gpStaticRelatedPointsCollection.Add(gp2Static);
         GetDependentGpsForGrading(SingleShapeDataViewModel, gpMovingRelatedPointsCollection, horizontal, gpStaticRelatedPointsCollection, false, null);

         double currentDistance = horizontal ? gradLineInfoToMove.DataItem.TargetPositionInCm.GetAngledDistanceToVerticalAxis(rotationAngle) :
             gradLineInfoToMove.DataItem.TargetPositionInCm.GetAngledDistanceToHorizontalAxis(rotationAngle);

         if (horizontal)
         {
			 gradLineInfoToMove.DataItem.SetHorizTargetPosFromPointAndAddingAngledDistance(basePointStatic, 
				 newDistanceToPoint, rotationAngle, setFixed, false);
         }
         else
         {
             gradLineInfoToMove.DataItem.SetVerticalTargetPosFromPointAndAddingAngledDistance(basePointStatic, newDistanceToPoint,
                 rotationAngle, setFixed, false);
         }

         double newDistance = (horizontal ? gradLineInfoToMove.DataItem.TargetPositionInCm.GetAngledDistanceToVerticalAxis(rotationAngle) :
             gradLineInfoToMove.DataItem.TargetPositionInCm.GetAngledDistanceToHorizontalAxis(rotationAngle));

         double diffDistance = newDistance - currentDistance;
         if (HelpingMethods.EqualPosition(diffDistance, 0d, double.PositiveInfinity))
         {
             return;
         }

         if (suppressCalcOfDependend)
         {
             return;
         }

         // The moving point is already placed and the static point must not move, so both leave
         // the set before the offset is applied.
         gpMovingRelatedPointsCollection.Remove(gp1ToMove);
         if (gpMovingRelatedPointsCollection.Contains(gp2Static))
         {
             gpMovingRelatedPointsCollection.Remove(gp2Static);
         }

         // Mirror partners of a non-mirrored moving point are removed from the set, because
         // MoveGpsInternal below is called with processMirrorred set to true.
         if (gp1ToMove.HasMirroringDependency && !gp1ToMove.IsMirroredOnVerticalOriginAxis)
         {
             foreach (IGradingPointDependencyViewModel gpBaseDependency in gp1ToMove.GradingPointDependenciesCollection)
             {
                 if (gpBaseDependency.Kind == GradingPointDependendyKind.Mirror
                     && !gpBaseDependency.IsMirroredOnVerticalOriginAxis && gpBaseDependency.KindMirrorGradingPointMirroredViewModel != null
                     && gpMovingRelatedPointsCollection.Contains(gpBaseDependency.KindMirrorGradingPointMirroredViewModel))
                 {
                     gpMovingRelatedPointsCollection.Remove(gpBaseDependency.KindMirrorGradingPointMirroredViewModel);
                 }
             }
         }

         Position<double> newOffset = new Position<double>();
         if (horizontal)
         {
             newOffset.X = diffDistance;
         }
         else
         {
             newOffset.Y = diffDistance;
         }

         MoveGpsInternal(SingleShapeDataViewModel, gpMovingRelatedPointsCollection, newOffset.X, newOffset.Y, true);

     }

    /// <summary>
    /// Applies one linear offset to each listed point's shape mark or shape line end point, passing
    /// processMirrorred on to the movers. It overwrites SingleShapeDataViewModel with singeShapeVm
    /// first, since the lookups below read it.
    /// </summary>
    internal void MoveGpsInternal(ISingleShapeDataViewModel singeShapeVm, IList<ITableItemGradingPointViewModel> gradingPoints,
         double offsetLinearX, double offsetLinearY,
         bool processMirrorred)
     {
		 SingleShapeDataViewModel = singeShapeVm;
		 foreach (ITableItemGradingPointViewModel gp in gradingPoints)
         {
             // Points on the right half that are mirrored on the vertical origin axis are skipped
             // when their mirror partner is also in the list, so each such pair is moved only
             // once.
             bool isLocationLeftHalf = Shaping.GradingPointBusinessInternal.GetIsLocationLeftHalf(gp, SingleShapeDataViewModel.ShapeSizeDataViewModel);
             ITableItemGradingPointViewModel? mirroredPoint = Shaping.GradingPointBusinessInternal.GetMirroredOnVerticalOriginAxisGradingPoint(gp);
             if (gp.IsMirroredOnVerticalOriginAxis && !isLocationLeftHalf && gradingPoints.Contains(mirroredPoint))
             {
                 continue;
             }

			 ITableItemRefPositionInfoBaseViewModel? gradLineInfo = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(gp, SingleShapeDataViewModel);
             if (gradLineInfo != null)
             {
                 // A grouped last grading point of a shape line on the right half is skipped when
                 // its line element has another end point.
                 if (!gradLineInfo.IsShapeMark && gp.IsGrouped && Shaping.GradingPointBusinessInternal.IsLastGradingPoint(gp) && !isLocationLeftHalf)
                 {
                     ITableItemShapeLineViewModel? shapeLine = (ITableItemShapeLineViewModel)gp.GetRefPositionInfoBaseVm(singeShapeVm.ShapeSizeDataViewModel);
                     ITableItemGradingPointViewModel? otherPoint = Shaping.SingleShapeBusinessBaseInternal.GetOtherEndPoint(shapeLine.ShapeElementDataViewModel, gp);
                     if (otherPoint != null)
                     {
                         continue;
                     }
                 }

                 // Shape marks and shape line end points are moved by different routines; the cast
                 // follows IsShapeMark.
                 if (gradLineInfo.IsShapeMark)
                 {
                     ITableItemShapeMarkViewModel ttsm = (ITableItemShapeMarkViewModel)gradLineInfo;
                     MoveShapeMarkForGrading(ttsm, offsetLinearX, offsetLinearY, processMirrorred);

                 }
                 else
                 {
                     ITableItemShapeLineViewModel ttsl = (ITableItemShapeLineViewModel)gradLineInfo;

                     MoveShapeLineEndPoint(ttsl, offsetLinearX, offsetLinearY, processMirrorred);
                 }
             }
         }
     }
}
