/*
 * Pushes a moved grading point's position on to the grading points that depend on it, one
 * direction (horizontal or vertical) per call. Axis, mirror and position dependencies are read
 * from the source point's dependency collection, and the points they name are resolved through the
 * grading line calculator info of the current shape. The resulting pairs go to
 * HandleDependingPosition, which records each partner in the caller's dependingGps list and hands
 * origin, partner and optional axis to the X or Y mirroring step. The shared
 * processedGpAndDirection collection, keyed by point and direction, is checked before any partner
 * is touched, so a point already handled in that direction is left alone. SingleShapeDataViewModel
 * must hold the right shape first, because every lookup and the fabric rotation angle come from
 * it.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business.Base;
using Phx.Components.Business.Grading;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;

// using static Phx.Data.Base.LoggingIds; (other version: no such type here; nothing in this file uses it)

using Phx.Components.Business.Extensions;

#endregion

namespace Phx.Components.Business;

/// <summary>
/// Collection of logic and access methods regarding a shape in a target size For Grading
/// </summary>
internal partial class SingleShapeBusinessForGrading : SingleShapeBusinessBase, ISingleShapeBusinessForGrading
{
	/// <summary>
	/// Will set the mirrowed x and y relevant information using the SingleShapeDataViewModel of the current context.
	/// </summary>
	internal bool SetMirrowedXYInternal(ITableItemShapeMarkViewModel shapeMark)
	{
		// The shape context is taken from the mark before mirroring, since the lookups in this
		// class read SingleShapeDataViewModel for calculator info and for the fabric rotation
		// angle.
		SingleShapeDataViewModel = shapeMark.SingleShapeDataViewModel;

		return SetMirrowedXY(shapeMark);
	}
	#region Collect All

	#region Magnetism

	/// <summary>
	/// Handles axis dependencies in which the source point is the axis between two other points.
	/// When their offsets from the source differ, one of them is moved to mirror the other. Each
	/// pair is then also passed to HandleDependingPosition. Returns true if any move was made or
	/// any dependency handling reported a change.
	/// </summary>
	private bool HandleAxisDependencies(ITableItemGradingPointViewModel gpSource, bool horizontal, List<ITableItemGradingPointViewModel> dependingGps)
	{
		var result = false;
		var result2 = false;
		var axisDependingGps = gpSource.GradingPointDependenciesCollection.Where(itm => itm.Kind == GradingPointDependendyKind.Axis).ToList();
		if(!axisDependingGps.Any())
		{
			return false;
		}
		foreach(var itm in axisDependingGps)
		{
			// A horizontal pass uses only dependencies lying on the vertical axis, and a vertical
			// pass uses only those on the horizontal axis. Every other orientation, including
			// both-axis, is skipped.
			if(horizontal && itm.Orientation != GradingPointDependencyOrientation.OnVerticalAxis)
			{
				continue;
			}

			if(!horizontal && itm.Orientation != GradingPointDependencyOrientation.OnHorizontalAxis)
			{
				continue;
			}
			var gp1 = itm.KindAxisGradingPoint1ViewModel;
			var gp2 = itm.KindAxisGradingPoint2ViewModel;
			// If either partner was already processed in this direction, the whole pair is skipped
			// so that an earlier result is not overwritten.
			if(gp1 != null && processedGpAndDirection.Contains(new(gp1, horizontal)))
			{
				continue;
			}
			if(gp2 != null && processedGpAndDirection.Contains(new(gp2, horizontal)))
			{
				continue;
			}
			// Both partners are needed to form a mirror pair, so a dependency with one side
			// missing does nothing.
			if(gp1 == null || gp2 == null)
			{
				continue;
			}
			var gp = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(gp1, SingleShapeDataViewModel);
			var gp3 = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(gp2, SingleShapeDataViewModel);
			var gpCurrent = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(gpSource, SingleShapeDataViewModel);
			// Distances are measured against axes turned by the fabric piece rotation, so a
			// rotated piece still mirrors along its own axes.
			var angle = SingleShapeDataViewModel.FabricPieceViewModel.RotationAngle;

			if(horizontal)
			{
				var currentGpXToXAxis = gpCurrent.DataItem.TargetPositionInCm.GetAngledDistanceToVerticalAxis(angle);

				// Signed offsets of each partner from the source, where the source's distance
				// minus the partner's distance gives the offset. Only their absolute values are
				// compared, so points at 8 and 12 around a source at 10 count as already mirrored
				// and are not moved.
				var gpDistanceToXAxis = - gp.DataItem.TargetPositionInCm.GetAngledDistanceToVerticalAxis(angle) + currentGpXToXAxis;
				var gp3DistanceToXAxis = - gp3.DataItem.TargetPositionInCm.GetAngledDistanceToVerticalAxis(angle) + currentGpXToXAxis;

				if(!HelpingMethods.EqualPosition(Math.Abs(gpDistanceToXAxis), Math.Abs(gp3DistanceToXAxis)))
				{
					// The source's own axis distance is the base that the copied offset is added
					// to or, for the nearer point, taken from, so the moved point mirrors its partner.
					var minDistance = gpCurrent.DataItem.TargetPositionInCm.GetAngledDistanceToVerticalAxis(angle);
					// Example: source at 10, gp at 8, gp3 at 13, giving offsets 2 and -3. Because
					// gp is nearer the axis, gp3 is moved to 2 + 10 = 12 when it is free. If gp3
					// is fixed for all sizes, gp is moved to 10 - 3 = 7 instead. If both are
					// fixed, nothing moves.
					if(gp.DataItem.TargetPositionInCm.GetAngledDistanceToVerticalAxis(angle) < gp3.DataItem.TargetPositionInCm.GetAngledDistanceToVerticalAxis(angle))
					{
						if(!gp3.IsAbsolutePositionXFixedAllSizes)
						{
							gp3.DataItem.SetHorizontalTargetPosAgainstVerticalAxis(Math.Abs(gpDistanceToXAxis) + minDistance, angle, false, false);
							result = true;
						}
						else if(!gp.IsAbsolutePositionXFixedAllSizes)
						{
							gp.DataItem.SetHorizontalTargetPosAgainstVerticalAxis(minDistance - Math.Abs(gp3DistanceToXAxis), angle, false, false);
							result = true;
						}
					}
					else
					{
						// When gp is equal to or farther than gp3, the roles swap: gp is moved
						// first, and gp3 only when gp is fixed.
						if(!gp.IsAbsolutePositionXFixedAllSizes)
						{
							gp.DataItem.SetHorizontalTargetPosAgainstVerticalAxis(Math.Abs(gp3DistanceToXAxis) + minDistance, angle, false, false);
							result = true;
						}
						else if(!gp3.IsAbsolutePositionXFixedAllSizes)
						{
							gp3.DataItem.SetHorizontalTargetPosAgainstVerticalAxis(minDistance - Math.Abs(gpDistanceToXAxis), angle, false, false);
							result = true;
						}
					}
				}
			}
			else
			{
				// Same mirroring as the horizontal branch, but using distances to the horizontal
				// axis and the Y fixed flags.
				var currentGpYToYAxis = gpCurrent.DataItem.TargetPositionInCm.GetAngledDistanceToHorizontalAxis(angle);

				var gpDistanceToYAxis = - gp.DataItem.TargetPositionInCm.GetAngledDistanceToHorizontalAxis(angle) + currentGpYToYAxis;
				var gp3DistanceToYAxis = - gp3.DataItem.TargetPositionInCm.GetAngledDistanceToHorizontalAxis(angle) + currentGpYToYAxis;

				if(!HelpingMethods.EqualPosition(Math.Abs(gpDistanceToYAxis), Math.Abs(gp3DistanceToYAxis)))
				{
					var minDistance = gpCurrent.DataItem.TargetPositionInCm.GetAngledDistanceToHorizontalAxis(angle);
					if(gp.DataItem.TargetPositionInCm.GetAngledDistanceToHorizontalAxis(angle) < gp3.DataItem.TargetPositionInCm.GetAngledDistanceToHorizontalAxis(angle))
					{
						if(!gp3.IsAbsolutePositionYFixedAllSizes)
						{
							gp3.DataItem.SetVerticalTargetPosAgainstHorizontalAxis(Math.Abs(gpDistanceToYAxis) + minDistance, angle, false, false);
							result = true;
						}
						else if(!gp.IsAbsolutePositionYFixedAllSizes)
						{
							gp.DataItem.SetVerticalTargetPosAgainstHorizontalAxis(minDistance - Math.Abs(gp3DistanceToYAxis), angle, false, false);
							result = true;
						}
					}
					else
					{
						if(!gp.IsAbsolutePositionYFixedAllSizes)
						{
							gp.DataItem.SetVerticalTargetPosAgainstHorizontalAxis(Math.Abs(gp3DistanceToYAxis) + minDistance, angle, false, false);
							result = true;
						}
						else if(!gp3.IsAbsolutePositionYFixedAllSizes)
						{
							gp3.DataItem.SetVerticalTargetPosAgainstHorizontalAxis(minDistance - Math.Abs(gpDistanceToYAxis), angle, false, false);
							result = true;
						}
					}
				}
			}

			// Only the cast that matches IsShapeMark is passed on. The other one may be null and
			// is ignored.
			var gpShapeMark1 = gp as ITableItemShapeMarkViewModel;
			var gpShapeLine1 = gp as ITableItemShapeLineViewModel;

			var gpShapeMark2 = gp3 as ITableItemShapeMarkViewModel;
			var gpShapeLine2 = gp3 as ITableItemShapeLineViewModel;

			// These four branches exclude one another, so each pair is handled exactly once. gp is
			// the origin, gp3 is the partner, and the source point supplies the axis.
			if(gp.IsShapeMark && gp3.IsShapeMark)
			{
				result2 |= HandleDependingPosition(null, null, gpShapeMark1, gpShapeMark2, horizontal, dependingGps, gpSource);
			}

			if(!gp.IsShapeMark && !gp3.IsShapeMark)
			{
				result2 |= HandleDependingPosition(gpShapeLine1, gpShapeLine2, null, null, horizontal, dependingGps, gpSource);
			}

			if(!gp.IsShapeMark && gp3.IsShapeMark)
			{
				result2 |= HandleDependingPosition(gpShapeLine1, null, null, gpShapeMark2, horizontal, dependingGps, gpSource);
			}

			if(gp.IsShapeMark && !gp3.IsShapeMark)
			{
				result2 |= HandleDependingPosition(null, gpShapeLine2, gpShapeMark1, null, horizontal, dependingGps, gpSource);
			}
		}
		// result2 collects the outcome of every dependency handled, while result collects
		// every direct move.
		return result || result2;
	}

	/// <summary>
	/// Resolves origin, partner and optional axis from whichever line or mark arguments are
	/// non-null, then runs the X or Y mirroring step. Returns false without processing when the
	/// partner's grading point is already done in this direction.
	/// </summary>
	private bool HandleDependingPosition(ITableItemShapeLineViewModel originShapeLine, ITableItemShapeLineViewModel partnerShapeLine, ITableItemShapeMarkViewModel originShapeMark, ITableItemShapeMarkViewModel partnerShapeMark, bool horizontal,
		List<ITableItemGradingPointViewModel> dependingGps, ITableItemGradingPointViewModel gpAxis = null)
	{
		ITableItemRefPositionInfoBaseViewModel origin = null;
		ITableItemRefPositionInfoBaseViewModel partner = null;
		ITableItemRefPositionInfoBaseViewModel axis = null;
		if(gpAxis != null)
		{
			var mirrorGradingLineCalculatorInfo = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(gpAxis, SingleShapeDataViewModel);
			// An axis whose calculator info carries the Key16.Empty key is treated as having no
			// axis, so the mirroring step runs without one.
			if(mirrorGradingLineCalculatorInfo.Key.Key != Key16.Empty.Key)
			{
				axis = mirrorGradingLineCalculatorInfo;
			}
		}
		if(originShapeLine != null)
		{
			origin = originShapeLine;
		}
		// If both a line and a mark are given, the mark is assigned last and wins. All callers in
		// this class pass only one of them.
		if(originShapeMark != null)
		{
			origin = originShapeMark;
		}

		if(partnerShapeLine != null)
		{
			partner = partnerShapeLine;
			var gp = partnerShapeLine.TableItemGradingPointViewModel;
			if(processedGpAndDirection.Contains(new(gp, horizontal))) // common seam can be looped
			{
				return false;
			}
			// Only partners that were not yet processed in this direction are added to
			// dependingGps.
			if(gp != null)
			{
				dependingGps.Add(gp);
			}
		}

		if(partnerShapeMark != null)
		{
			partner = partnerShapeMark;
			var gp = partnerShapeMark.TableItemGradingPointViewModel;
			if(processedGpAndDirection.Contains(new(gp, horizontal))) // common seam can be looped
			{
				return false;
			}
			if(gp != null)
			{
				dependingGps.Add(gp);
			}
		}

		bool result;
		// The processed check and the recording in dependingGps happen before this step, so a
		// partner is added to the list even if the mirroring step then reports no change.
		if(horizontal)
		{
			result = ProcessMirrowedGradingLineInfoShapeLineX(origin, partner, axis);
		}
		else
		{
			result = ProcessMirrowedGradingLineInfoShapeLineY(origin, partner, axis);
		}
		return result;
	}

	/// <summary>
	/// Applies mirror dependencies of the source point. Each mirrored point either has its local
	/// axis updated, or is positioned against the source through HandleDependingPosition, with the
	/// mirror axis point used only when the orientation matches this direction.
	/// </summary>
	private bool HandleLocalMirrorings(ITableItemGradingPointViewModel gpSource, bool horizontal, List<ITableItemGradingPointViewModel> dependingGps)
	{
		var result = false;
		var mirroringDependingGps = gpSource.GradingPointDependenciesCollection.Where(itm => itm.Kind == GradingPointDependendyKind.Mirror).ToList();
		if(!mirroringDependingGps.Any())
		{
			return false;
		}
		foreach(var itm in mirroringDependingGps)
		{
			// Mirrorings on the vertical origin axis are not handled here.
			if(itm.IsMirroredOnVerticalOriginAxis)
			{
				continue;
			}
			var gp1 = itm.KindMirrorGradingPointMirroredViewModel;
			var gp2 = itm.KindMirrorGradingPointAxisViewModel;
			if(gp1 == null || gp2 == null)
			{
				continue;
			}

			if(processedGpAndDirection.Contains(new(gp1, horizontal)))
			{
				continue;
			}
			// Despite the X in their names, these flags follow the current direction: X-fixed for
			// a horizontal pass and Y-fixed for a vertical one.
			var isGp1XMovable = true;
			var isGp2XMovable = true;
			var gp1Info = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(gp1, SingleShapeDataViewModel);

			var gpSourceInfo = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(gpSource, SingleShapeDataViewModel);
			if(horizontal && gp1Info.IsAbsolutePositionXFixedAllSizes || !horizontal && gp1Info.IsAbsolutePositionYFixedAllSizes)
			{
				isGp1XMovable = false;
			}
			var gp2Info = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(gp2, SingleShapeDataViewModel);
			if(horizontal && gp2Info.IsAbsolutePositionXFixedAllSizes || !horizontal && gp2Info.IsAbsolutePositionYFixedAllSizes)
			{
				isGp2XMovable = false;
			}

			// When both the mirrored point and the axis point are fixed, nothing can move for this
			// dependency.
			if(!isGp1XMovable && !isGp2XMovable)
			{
				continue;
			}

			// The axis point is moved in two cases. The first is when the mirrored point is fixed
			// and the axis point is free. The second is when both are free and only the mirrored
			// point has its own position dependency, which keeps it in place.
			if(!isGp1XMovable && isGp2XMovable || isGp1XMovable && isGp2XMovable && !gp2.HasPositionDependency && gp1.HasPositionDependency) //set gradingPoint 2 to mirror line
			{
				// set local mirored x
				var angle = SingleShapeDataViewModel.FabricPieceViewModel.RotationAngle;

				ITableItemRefPositionInfoBaseViewModel minor, major;
				if(horizontal)
				{
					var distanceToXAxis1 = gpSourceInfo.DataItem.TargetPositionInCm.GetAngledDistanceToVerticalAxis(angle);
					var distanceToXAxis2 = gp1Info.DataItem.TargetPositionInCm.GetAngledDistanceToVerticalAxis(angle);
					// The point nearer the axis becomes minor and the farther one major. When the
					// distances are equal, the mirrored point is taken as minor.
					if(distanceToXAxis1 < distanceToXAxis2)
					{
						minor = gpSourceInfo;
						major = gp1Info;
					}
					else
					{
						minor = gp1Info;
						major = gpSourceInfo;
					}
				}
				else
				{
					var distanceToYAxis1 = gpSourceInfo.DataItem.TargetPositionInCm.GetAngledDistanceToHorizontalAxis(angle);
					var distanceToYAxis2 = gp1Info.DataItem.TargetPositionInCm.GetAngledDistanceToHorizontalAxis(angle);

					if(distanceToYAxis1 < distanceToYAxis2)
					{
						minor = gpSourceInfo;
						major = gp1Info;
					}
					else
					{
						minor = gp1Info;
						major = gpSourceInfo;
					}
				}

				// After updating the axis, this dependency is finished, so the mirrored-position
				// handling below is not run for it.
				result |= UpdateLocalAxisPosition(gpSource, gp1, minor, major, angle, horizontal);
				continue;
			}

			// The axis point is passed on only when the dependency lies on the axis that this
			// direction measures against: the vertical axis for horizontal passes and the
			// horizontal axis for vertical ones.
			var applyToAxis = itm.Orientation == GradingPointDependencyOrientation.OnVerticalAxis && horizontal || itm.Orientation == GradingPointDependencyOrientation.OnHorizontalAxis && !horizontal;
			var shapeLine1 = gpSourceInfo as ITableItemShapeLineViewModel;
			var shapeMark1 = gpSourceInfo as ITableItemShapeMarkViewModel;
			var dependingShapeLine1 = gp1Info as ITableItemShapeLineViewModel;
			var dependingShapeMark1 = gp1Info as ITableItemShapeMarkViewModel;

			// The mirrored point is always movable at this point, because the fixed-point cases
			// were either skipped or sent to the axis update above.
			if(gpSourceInfo.IsShapeMark && gp1Info.IsShapeMark)
			{
				if(applyToAxis)
				{
					result |= HandleDependingPosition(null, null, shapeMark1, dependingShapeMark1, horizontal, dependingGps, gp2); //set mirrored 
				}
				else
				{
					result |= HandleDependingPosition(null, null, shapeMark1, dependingShapeMark1, horizontal, dependingGps); //set mirrored 
				}
			}

			if(!gpSourceInfo.IsShapeMark && !gp1Info.IsShapeMark)
			{
				if(applyToAxis)
				{
					result |= HandleDependingPosition(shapeLine1, dependingShapeLine1, null, null, horizontal, dependingGps, gp2); //set mirrored 
				}
				else
				{
					result |= HandleDependingPosition(shapeLine1, dependingShapeLine1, null, null, horizontal, dependingGps); //set mirrored 
				}
			}

			if(!gpSourceInfo.IsShapeMark && gp1Info.IsShapeMark)
			{
				if(applyToAxis)
				{
					result |= HandleDependingPosition(shapeLine1, null, null, dependingShapeMark1, horizontal, dependingGps, gp2); //set mirrored 
				}
				else
				{
					result |= HandleDependingPosition(shapeLine1, null, null, dependingShapeMark1, horizontal, dependingGps); //set mirrored 
				}
			}

			if(gpSourceInfo.IsShapeMark && !gp1Info.IsShapeMark)
			{
				if(applyToAxis)
				{
					result |= HandleDependingPosition(null, dependingShapeLine1, shapeMark1, null, horizontal, dependingGps, gp2); //set mirrored 
				}
				else
				{
					result |= HandleDependingPosition(null, dependingShapeLine1, shapeMark1, null, horizontal, dependingGps); //set mirrored 
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Handles positional dependencies for a given grading point based on their orientation and spatial relationships. 
	/// </summary>
	/// <param name="gpSource">The source gradings point that requires position handling.</param>
	/// <param name="orientation">The orientation of the dependency relationship.</param>
	/// <param name="horizontal">A boolean indicating whether the handling is for horizontal positioning.</param>
	/// <param name="dependingGps">A list of related grading points that need to be considered in the positional adjustments.</param>
	/// <returns>
	/// True if the position of the grading points was modified; otherwise, false.
	/// </returns>
	private bool HandleLocalPositionDependencies(ITableItemGradingPointViewModel gpSource, GradingPointDependencyOrientation orientation, bool horizontal, List<ITableItemGradingPointViewModel> dependingGps)
	{
		var result = false;

		var dependingGbPs = gpSource.GradingPointDependenciesCollection.Where(itm => itm.Kind == GradingPointDependendyKind.Position).ToList();
		if(!dependingGbPs.Any())
		{
			return false;
		}
		foreach(var itm in dependingGbPs)
		{
			// A both-axis dependency applies to every pass. Any other orientation must equal the
			// one requested.
			if(itm.Orientation != GradingPointDependencyOrientation.OnBothAxis && itm.Orientation != orientation)
			{
				continue;
			}
			var gp = itm.KindPositionGradingPointViewModel;
			// Grouped points are skipped here and are not positioned by this dependency.
			if(gp == null || gp.IsGrouped)
			{
				continue;
			}
			if(processedGpAndDirection.Contains(new(gp, horizontal)))
			{
				continue;
			}
			var sourceGradingPointInfo = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(gpSource, SingleShapeDataViewModel);
			var dependingGradingPointInfo = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(gp, SingleShapeDataViewModel);
			var gpSourceShapeLine = sourceGradingPointInfo as ITableItemShapeLineViewModel;
			var gpSourceShapeMark = sourceGradingPointInfo as ITableItemShapeMarkViewModel;
			var gpDependingShapeLine = dependingGradingPointInfo as ITableItemShapeLineViewModel;
			var gpDependingShapeMark = dependingGradingPointInfo as ITableItemShapeMarkViewModel;

			if(sourceGradingPointInfo.IsShapeMark && dependingGradingPointInfo.IsShapeMark)
			{
				// Each matching dependency adds to result, so the return value reflects every
				// dependency handled.
				result |= HandleDependingPosition(null, null, gpSourceShapeMark, gpDependingShapeMark,
					horizontal, dependingGps);
			}

			if(!sourceGradingPointInfo.IsShapeMark && !dependingGradingPointInfo.IsShapeMark)
			{
				result |= HandleDependingPosition(gpSourceShapeLine, gpDependingShapeLine, null, null, horizontal,
					dependingGps);
			}

			if(!sourceGradingPointInfo.IsShapeMark && dependingGradingPointInfo.IsShapeMark)
			{
				result |= HandleDependingPosition(gpSourceShapeLine, null, null, gpDependingShapeMark, horizontal,
					dependingGps);
			}

			if(sourceGradingPointInfo.IsShapeMark && !dependingGradingPointInfo.IsShapeMark)
			{
				result |= HandleDependingPosition(null, gpDependingShapeLine, gpSourceShapeMark, null, horizontal,
					dependingGps);
			}
		}
		return result;
	}

	#endregion

	/// <summary>
	/// Places the target at the given distance from the rotated vertical axis and may mark it as
	/// X-fixed for all sizes. Returns true if its position or its fixed flag changed.
	/// </summary>
	private static bool ProcessMirroredX(ITableItemRefPositionInfoBaseViewModel originGraLineInf, ITableItemRefPositionInfoBaseViewModel targetGraLineInf, double distanceToYAxis, int rotationAngle, ITableItemRefPositionInfoBaseViewModel axisGraLineInf = null)
	{
		var hasChanged = false;

		// A target that is already fixed is never moved, and in that case no flag is changed
		// either.
		if(targetGraLineInf.IsAbsolutePositionXFixedAllSizes)
		{
			return false; //no indermediate operation - no group action
		}
		var lastPosition = new Position<double>(targetGraLineInf.TargetPositionInCm.X, targetGraLineInf.TargetPositionInCm.Y);
		// The ordinary setter is used when the origin was moved internally, or when the target's
		// last absolute position is still (0,0) within tolerance. Otherwise the setter variant
		// without the moved flag is used.
		if(originGraLineInf.IsAbsolutePositionXMovedInternal || HelpingMethods.EqualPosition(targetGraLineInf.LastAbsolutePositionInCm.X, 0d) && HelpingMethods.EqualPosition(targetGraLineInf.LastAbsolutePositionInCm.Y, 0d))
		{
			targetGraLineInf.DataItem.SetHorizontalTargetPosAgainstVerticalAxis(distanceToYAxis, rotationAngle, false, false);
		}
		else
		{
			targetGraLineInf.DataItem.SetHorizontalTargetPosAgainstVerticalAxisWithoutMovedFlag(distanceToYAxis, rotationAngle);
		}

		// Both coordinates are compared against the saved position, so any shift made by the
		// setter counts as a change.
		if(!HelpingMethods.EqualPosition(targetGraLineInf.TargetPositionInCm.Y, lastPosition.Y) || !HelpingMethods.EqualPosition(targetGraLineInf.TargetPositionInCm.X, lastPosition.X))
		{
			hasChanged = true;
		}
		// The target becomes fixed only if everything it mirrors is fixed: the origin and the axis
		// when an axis is given, or just the origin when it is not. This always counts as a
		// change, because the early return means the target was not fixed before.
		if(axisGraLineInf != null)
		{
			if(originGraLineInf.IsAbsolutePositionXFixedAllSizes && axisGraLineInf.IsAbsolutePositionXFixedAllSizes)
			{
				targetGraLineInf.IsAbsolutePositionXFixedAllSizes = true;
				hasChanged = true;
			}
		}
		else
		{
			if(originGraLineInf.IsAbsolutePositionXFixedAllSizes)
			{
				targetGraLineInf.IsAbsolutePositionXFixedAllSizes = true;
				hasChanged = true;
			}
		}

		return hasChanged;
	}

	#endregion
}
