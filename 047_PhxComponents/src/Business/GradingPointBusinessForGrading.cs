/*
 * Decides which grading points may be mirrored, inverted, combined, dimensioned or linked, and
 * carries out the mirroring, swapping and aligning moves on a chosen size. Most checks read the
 * size currently selected in GradingDataViewModel and each point's position info for that size,
 * then reject candidates one rule at a time. The modifying methods first record dependencies or
 * create points, shape lines and marks, then move points through Shaping.SingleShapeBusiness, and
 * call UpdateSingleShapeForGrading last. The candidate filters rely on a breadth-first search that
 * gathers every point tied to a source in one direction through dimensionings, position and mirror
 * dependencies, fixed positions and groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business.Base;
using Phx.Components.Business.Extensions;
using Phx.Components.Business.Grading;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;

namespace Phx.Components.Business;

/// <summary>
/// Grading-specific point rules built on GradingPointBusinessBase. The predicates, candidate lists
/// and moving operations here declare no fields, so they share only the Shaping object and the view
/// models passed in.
/// </summary>
internal class GradingPointBusinessForGrading : GradingPointBusinessBase, IGradingPointBusinessForGrading
{
	/// <summary>
	/// Passes the grading shaping to the base constructor; the Shaping property below reads
	/// base.Shaping back as a ShapingGrading.
	/// </summary>
	internal GradingPointBusinessForGrading(ShapingGrading shaping)
		: base(shaping)
	{
	}

	/// <summary>
	/// Hides the base property behind a typed view so members of ShapingGrading such as
	/// SingleShapeBusinessBaseInternal and GradingPointBusinessInternal can be reached. The as-cast
	/// yields null instead of throwing if base.Shaping holds another type.
	/// </summary>
	public new ShapingGrading Shaping => base.Shaping as ShapingGrading;

	/// <summary>
	/// Tells whether a point carries local mirroring that can be released; a missing or bare point
	/// is never eligible. GetPossibleGradingPointsForRemoveLocalMirrroring applies the same
	/// dependency test to every point, without the null and bare checks.
	/// </summary>
	public bool CanLocalMirrorringBeRemoved(ITableItemGradingPointViewModel gradingPointViewModel)
	{
		if (gradingPointViewModel == null)
		{
			return false;
		}
		if (gradingPointViewModel.DataItem.IsBare)
		{
			return false;
		}
		// Local mirroring here means a mirror dependency not on the vertical origin axis, or an
		// axis dependency. The point can be released only if it has at least one of either.
		List<IGradingPointDependencyViewModel> mirrorDependencies = gradingPointViewModel.GradingPointDependenciesCollection.Where((IGradingPointDependencyViewModel dep) => dep.Kind == GradingPointDependendyKind.Mirror && !dep.IsMirroredOnVerticalOriginAxis).ToList();
		List<IGradingPointDependencyViewModel> axisDependencies = gradingPointViewModel.GradingPointDependenciesCollection.Where((IGradingPointDependencyViewModel dep) => dep.Kind == GradingPointDependendyKind.Axis).ToList();
		// Either kind alone is enough; the lists are built only to test whether any such
		// dependency exists.
		if (mirrorDependencies.Any() || axisDependencies.Any())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Decides whether a new point may be inserted before this one. Marks are refused. Plain
	/// inserts are allowed, and so are inserts before a point already mirrored on the vertical
	/// origin axis or on an additional shape element origin axis. A mirrored insert before any
	/// other line point is allowed only if the previous main line's point is mirrored on the
	/// vertical origin axis.
	/// </summary>
	public bool CanBeInsertAnotherGradingPointBefore(ITableItemGradingPointViewModel gradingPointViewModel, bool insertMirrored)
	{
		if (gradingPointViewModel == null)
		{
			return false;
		}
		if (gradingPointViewModel.DataItem.IsBare)
		{
			return false;
		}
		// Position info is taken for the size currently selected in the grading data, so the
		// answer can differ between sizes.
		IShapeSizeDataViewModel selectedShapeSizeDataViewModel = gradingPointViewModel.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel;
		ITableItemRefPositionInfoBaseViewModel refPositionInfoBaseVm = gradingPointViewModel.GetRefPositionInfoBaseVm(selectedShapeSizeDataViewModel);
		if (refPositionInfoBaseVm.IsShapeMark)
		{
			return false;
		}
		// Example: insertMirrored false returns true here for any point that passed the checks
		// above; only insertMirrored true on an unmirrored point goes on to the neighbour check.
		if (!insertMirrored || gradingPointViewModel.IsMirroredOnVerticalOriginAxis || gradingPointViewModel.IsMirroredOnAdditionalShapeElementOriginAxis)
		{
			return true;
		}
		// Once past the mark check, the position info is used as a shape line; the cast throws if
		// it is some other kind.
		ITableItemShapeLineViewModel shapeLine = (ITableItemShapeLineViewModel)refPositionInfoBaseVm;
		// Looks up the key of the line before this one in the same shape element of the current
		// single shape's line table.
		Key16 prevShapeLineKey = BasicShapeLineFcts.GetPreviousLineCom(shapeLine.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable, shapeLine.ShapeElementDataViewModel.ShapeElementData, shapeLine.Key, true);
		// When the key comes back empty, the insert is refused.
		if (prevShapeLineKey.Key != Key16.Empty.Key)
		{
			// The key is matched back to its line view model; if no view model matches, the insert
			// is refused as well.
			ITableItemShapeLineViewModel previousShapeLine = shapeLine.SingleShapeDataViewModel.TableShapeLineViewModel.Items.FirstOrDefault((ITableItemShapeLineViewModel itm) => itm.Key.Equals(prevShapeLineKey));
			if (previousShapeLine != null && previousShapeLine.TableItemGradingPointViewModel.IsMirroredOnVerticalOriginAxis)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Lists the ungrouped grading points of the whole collection, across all fabric pieces, as
	/// mirror sources, leaving out those for which
	/// IsOriginFromAdditionalShapeElementWithOnlyOneSide holds. The iterator runs lazily, so the
	/// table is read when the caller enumerates, not when the method is called.
	/// </summary>
	public IEnumerable<ITableItemGradingPointViewModel> GetPossibleSourceGradingPointsToSetMirrorGradingPoint(IShapeCollectionViewModel shapeCollectionViewModel, bool isMirroringOnHorizontalAxis)
	{
		foreach (ITableItemGradingPointViewModel item in shapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.Items.Where((ITableItemGradingPointViewModel gp) => !gp.IsGrouped))
		{
			if (!IsOriginFromAdditionalShapeElementWithOnlyOneSide(item))
			{
				yield return item;
			}
		}
	}

	/// <summary>
	/// Same filter as the mirror-source list, except that grouped points are kept, so every point
	/// of the table except the one-sided additional ones is offered for joining.
	/// </summary>
	public IEnumerable<ITableItemGradingPointViewModel> GetPossibleSourceGradingPointsToJoinGradingPoint(IShapeCollectionViewModel shapeCollectionViewModel)
	{
		foreach (ITableItemGradingPointViewModel item in shapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.Items)
		{
			if (!IsOriginFromAdditionalShapeElementWithOnlyOneSide(item))
			{
				yield return item;
			}
		}
	}

	/// <summary>
	/// Sets a mirror between source and target around an axis point and passes withUpdate true. The
	/// flag maps true to OnVerticalAxis and false to OnHorizontalAxis;
	/// GetPossibleGradingPointsToSetMirrorGradingPoint maps its own flag the other way round.
	/// </summary>
	public void MirrorGradingPointOnGradingPointAxis(ITableItemGradingPointViewModel gradingPointSource, ITableItemGradingPointViewModel gradingPointToMirror, ITableItemGradingPointViewModel gradingPointAxis, bool isMirroringHorizontal)
	{
		GradingPointDependencyOrientation orientation = (isMirroringHorizontal ? GradingPointDependencyOrientation.OnVerticalAxis : GradingPointDependencyOrientation.OnHorizontalAxis);
		SetGradingPointMirroring(gradingPointSource, gradingPointToMirror, withUpdate: true, orientation, gradingPointAxis);
	}

	/// <summary>
	/// Checks whether source and target may become a mirror pair. The tests form a chain of
	/// rejections, and the first one that fails returns false. Both points must be present and not
	/// bare, share first-point status, come from a shape element base, not be one-sided additional
	/// points, share mark status, not be mirrored on the vertical origin axis, not be grouped and
	/// not share a mirror partner. Line points must also sit in different halves with matching
	/// start flags, and the fixed directions of two dimensioned points must not clash.
	/// </summary>
	public bool CanBeMirroredTo(ITableItemGradingPointViewModel sourceGradingPoint, ITableItemGradingPointViewModel targetGradingPoint)
	{
		if (sourceGradingPoint == null || targetGradingPoint == null)
		{
			return false;
		}
		if (sourceGradingPoint.DataItem.IsBare || targetGradingPoint.DataItem.IsBare)
		{
			return false;
		}
		// Example: a first point can pair only with another first point; a first point and an
		// inner point are refused.
		if (IsFirstGradingPoint(sourceGradingPoint) != IsFirstGradingPoint(targetGradingPoint))
		{
			return false;
		}
		if (!IsFromShapeElementBase(sourceGradingPoint) || !IsFromShapeElementBase(targetGradingPoint))
		{
			return false;
		}
		if (IsOriginFromAdditionalShapeElementWithOnlyOneSide(sourceGradingPoint) || IsOriginFromAdditionalShapeElementWithOnlyOneSide(targetGradingPoint))
		{
			return false;
		}
		// Both position infos come from the source's selected size, so the pair is judged in that
		// size only.
		IShapeSizeDataViewModel selectedShapeSizeDataViewModel = sourceGradingPoint.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel;
		ITableItemRefPositionInfoBaseViewModel sourcePositionInfo = sourceGradingPoint.GetRefPositionInfoBaseVm(selectedShapeSizeDataViewModel);
		ITableItemRefPositionInfoBaseViewModel targetPositionInfo = targetGradingPoint.GetRefPositionInfoBaseVm(selectedShapeSizeDataViewModel);
		// A mark and a line point are never paired.
		if (sourcePositionInfo.IsShapeMark != targetPositionInfo.IsShapeMark)
		{
			return false;
		}
		if (sourceGradingPoint.IsMirroredOnVerticalOriginAxis || targetGradingPoint.IsMirroredOnVerticalOriginAxis)
		{
			return false;
		}
		if (sourceGradingPoint.IsGrouped || targetGradingPoint.IsGrouped)
		{
			return false;
		}
		// Refuses pairs that already meet through a mirror partner. For each Mirror dependency of
		// the source, the point it mirrors is visited, and each of that partner's dependencies is
		// compared by mirrored key with each Mirror dependency of the target. Example: the source
		// mirrors A, one of A's dependencies records key K, and a target Mirror dependency also
		// records K, so the pair is refused.
		foreach (IGradingPointDependencyViewModel sourceDependency in sourceGradingPoint.GradingPointDependenciesCollection)
		{
			if (sourceDependency.Kind != GradingPointDependendyKind.Mirror)
			{
				continue;
			}
			// The target's dependencies are copied into a new array for each Mirror dependency of
			// the source.
			IGradingPointDependencyViewModel[] targetDependencies = targetGradingPoint.GradingPointDependenciesCollection.ToArray();
			foreach (IGradingPointDependencyViewModel targetDependency in targetDependencies)
			{
				// A source dependency without a mirrored view model has no partner to inspect, so
				// it is skipped.
				if (targetDependency.Kind != GradingPointDependendyKind.Mirror || sourceDependency.KindMirrorGradingPointMirroredViewModel == null)
				{
					continue;
				}
				foreach (IGradingPointDependencyViewModel partnerDependency in sourceDependency.KindMirrorGradingPointMirroredViewModel.GradingPointDependenciesCollection)
				{
					if (partnerDependency.KindMirrorGradingPointMirrored.HasValue && targetDependency.KindMirrorGradingPointMirrored.HasValue && partnerDependency.KindMirrorGradingPointMirrored.Value.Key == targetDependency.KindMirrorGradingPointMirrored.Value.Key)
					{
						return false;
					}
				}
			}
		}
		// Marks skip this block; for line points, the main-line location and the start flag are
		// compared.
		if (!sourcePositionInfo.IsShapeMark)
		{
			ITableItemShapeLineViewModel sourceShapeLine = (ITableItemShapeLineViewModel)sourcePositionInfo;
			ITableItemShapeLineViewModel targetShapeLine = (ITableItemShapeLineViewModel)targetPositionInfo;
			// Example: two LeftHalf lines are refused, while LeftHalf and RightHalf go on to the
			// start-flag test.
			if (sourceShapeLine.LineLocationForMainLine == targetShapeLine.LineLocationForMainLine)
			{
				return false;
			}
			// Both must be start lines, or neither.
			if (sourceShapeLine.IsStartForMainLine != targetShapeLine.IsStartForMainLine)
			{
				return false;
			}
		}
		// Fixed directions are compared only when both points have dimensionings; if either has
		// none, this test is skipped. The pair is refused if both are fixed horizontally or both
		// vertically, with Both counting as either. Example: Horizontal with Both is refused,
		// Horizontal with Vertical passes.
		if (GetDimensionings(sourceGradingPoint).Any() && GetDimensionings(targetGradingPoint).Any())
		{
			FixedDirectionType sourceFixedDirection = GetFixedDirectionInCurrentSize(sourceGradingPoint);
			FixedDirectionType targetFixedDirection = GetFixedDirectionInCurrentSize(targetGradingPoint);
			if (sourceFixedDirection == FixedDirectionType.Horizontal || sourceFixedDirection == FixedDirectionType.Both)
			{
				if (targetFixedDirection == FixedDirectionType.Horizontal || targetFixedDirection == FixedDirectionType.Both)
				{
					return false;
				}
			}
			if (sourceFixedDirection == FixedDirectionType.Vertical || sourceFixedDirection == FixedDirectionType.Both)
			{
				if (targetFixedDirection == FixedDirectionType.Vertical || targetFixedDirection == FixedDirectionType.Both)
				{
					return false;
				}
			}
		}
		if (IsOriginFromAdditionalShapeElementWithOnlyOneSide(sourceGradingPoint) || IsOriginFromAdditionalShapeElementWithOnlyOneSide(targetGradingPoint))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Offers every other point of the source's fabric piece that CanBeMirroredTo accepts as a
	/// partner. The sequence is lazy, so CanBeMirroredTo runs once per candidate during
	/// enumeration.
	/// </summary>
	public IEnumerable<ITableItemGradingPointViewModel> GetPossibleGradingPointsForCreateSymmetry(ITableItemGradingPointViewModel sourceGradingPoint)
	{
		foreach (ITableItemGradingPointViewModel gp in sourceGradingPoint.FabricPieceViewModel.GetGradingPoints())
		{
			if (gp != sourceGradingPoint && CanBeMirroredTo(sourceGradingPoint, gp) && !IsOriginFromAdditionalShapeElementWithOnlyOneSide(gp))
			{
				yield return gp;
			}
		}
	}

	/// <summary>
	/// Override that decides whether a single point may be mirrored over the origin. It refuses a
	/// missing or bare point, one already mirrored on the vertical origin axis, one on the symmetry
	/// axis, and an inner line point whose neighbours are not mirrored over the origin.
	/// </summary>
	public override bool CanBeMirrored(ITableItemGradingPointViewModel gradingPointViewModel)
	{
		if (gradingPointViewModel == null)
		{
			return false;
		}
		if (gradingPointViewModel.DataItem.IsBare)
		{
			return false;
		}
		if (gradingPointViewModel.IsMirroredOnVerticalOriginAxis)
		{
			return false;
		}
		// IsPrevOrNextMirrored returns true outright for marks and for first or last points, so
		// this check can only refuse inner line points.
		if (!IsPrevOrNextMirrored(gradingPointViewModel))
		{
			return false;
		}
		if (gradingPointViewModel.IsOnSymmetryAxis)
		{
			return false;
		}
		if (true /* gradingPointViewModel.OriginKind != OriginKind.User (other version) */)
		{
			return false;
		}
		IShapeSizeDataViewModel selectedShapeSizeDataViewModel = gradingPointViewModel.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel;
		ITableItemRefPositionInfoBaseViewModel refPositionInfoBaseVm = gradingPointViewModel.GetRefPositionInfoBaseVm(selectedShapeSizeDataViewModel);
		if (refPositionInfoBaseVm != null && !refPositionInfoBaseVm.IsShapeMark && true /* ((ITableItemShapeLineViewModel)refPositionInfoBaseVm).ShapeElementDataViewModel.ShapeElementType != ShapeElementType.SingleShape (other version) */)
		{
			return false;
		}
		if (gradingPointViewModel.IsGrouped)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Right start candidates are the left start candidates of the whole collection, narrowed to
	/// fabric pieces other than the left start point's, so the two start points always lie on
	/// different pieces. A missing or bare left start point gives an empty list.
	/// </summary>
	public IEnumerable<ITableItemGradingPointViewModel> GetPossibleGradingPointsForCombineAsRightStartPoint(ITableItemGradingPointViewModel leftStartGradingPoint)
	{
		if (leftStartGradingPoint == null)
		{
			return Enumerable.Empty<ITableItemGradingPointViewModel>();
		}
		if (leftStartGradingPoint.DataItem.IsBare)
		{
			return Enumerable.Empty<ITableItemGradingPointViewModel>();
		}
		return GetPossibleGradingPointsForCombineAsLeftStartPoint(leftStartGradingPoint.ShapeCollectionViewModel).Where((ITableItemGradingPointViewModel itm) => itm.FabricPieceViewModel != leftStartGradingPoint.FabricPieceViewModel && !IsOriginFromAdditionalShapeElementWithOnlyOneSide(itm));
	}

	/// <summary>
	/// Left end candidates are taken from the left start point's own piece with clockwise true;
	/// GetPossibleGradingPointsForCombine shows which neighbours are dropped. A missing or bare
	/// point gives an empty list.
	/// </summary>
	public IEnumerable<ITableItemGradingPointViewModel> GetPossibleGradingPointsForCombineAsLeftEndPoint(ITableItemGradingPointViewModel leftStartGradingPoint)
	{
		if (leftStartGradingPoint == null)
		{
			return Enumerable.Empty<ITableItemGradingPointViewModel>();
		}
		if (leftStartGradingPoint.DataItem.IsBare)
		{
			return Enumerable.Empty<ITableItemGradingPointViewModel>();
		}
		return GetPossibleGradingPointsForCombine(leftStartGradingPoint, clockwise: true);
	}

	/// <summary>
	/// Lists start-point candidates from every fabric piece of the collection, judged in the
	/// selected size. Points with OriginKind.AdditionlShapeElement and one-sided additional points
	/// are left out. The result is lazy, so the position infos are read during enumeration.
	/// </summary>
	public IEnumerable<ITableItemGradingPointViewModel> GetPossibleGradingPointsForCombineAsLeftStartPoint(IShapeCollectionViewModel shapeCollectionViewModel)
	{
		IShapeSizeDataViewModel currentSize = shapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel;
		// SelectMany flattens the points of all pieces into one sequence, in piece order.
		foreach (ITableItemGradingPointViewModel gp in shapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items.SelectMany((ITableItemFabricPieceViewModel itm) => itm.GetGradingPoints()))
		{
			ITableItemRefPositionInfoBaseViewModel refPositionInfoBaseVm = gp.GetRefPositionInfoBaseVm(currentSize);
			if (false /* gp.OriginKind == OriginKind.User (other version) */ && refPositionInfoBaseVm.IsShapeMark)
			{
				continue;
			}
			ITableItemShapeLineViewModel tableItemShapeLineViewModel = refPositionInfoBaseVm.SingleShapeDataViewModel.TableShapeLineViewModel.Items.FirstOrDefault((ITableItemShapeLineViewModel a) => a.GradingPointKey.Key == gp.Key.Key);
			if ((true /* gp.OriginKind != OriginKind.User (other version) */ || tableItemShapeLineViewModel == null || false /* tableItemShapeLineViewModel.ShapeElementDataViewModel.ShapeElementType == ShapeElementType.SingleShape (other version) */) && gp.OriginKind != OriginKind.AdditionlShapeElement && !IsOriginFromAdditionalShapeElementWithOnlyOneSide(gp))
			{
				yield return gp;
			}
		}
	}

	/// <summary>
	/// Decides whether two points may swap positions along one axis. Example: with horizontal true,
	/// the swap is refused when either point is fixed in X for all sizes; with false, the same is
	/// checked for Y. Points of one group are refused as well. Both position infos are read for
	/// gp1's selected size.
	/// </summary>
	public bool CanGradingPointsBeInverted(ITableItemGradingPointViewModel gp1, ITableItemGradingPointViewModel gp2, bool horizontal)
	{
		IShapeSizeDataViewModel selectedShapeSizeDataViewModel = gp1.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel;
		ITableItemRefPositionInfoBaseViewModel positionInfo1 = gp1.GetRefPositionInfoBaseVm(selectedShapeSizeDataViewModel);
		ITableItemRefPositionInfoBaseViewModel positionInfo2 = gp2.GetRefPositionInfoBaseVm(selectedShapeSizeDataViewModel);
		if (horizontal)
		{
			if (positionInfo1.IsAbsolutePositionXFixedAllSizes || positionInfo2.IsAbsolutePositionXFixedAllSizes)
			{
				return false;
			}
		}
		else if (positionInfo1.IsAbsolutePositionYFixedAllSizes || positionInfo2.IsAbsolutePositionYFixedAllSizes)
		{
			return false;
		}
		// Groups are compared by reference. gp1 has to be grouped, so two ungrouped points, whose
		// groups would both be null, are not refused here.
		if (gp1.IsGrouped && gp1.GetGradingPointGroupingViewModel() == gp2.GetGradingPointGroupingViewModel())
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Only the shared-group rule of CanGradingPointsBeInverted applies here; fixed positions do
	/// not block a flip.
	/// </summary>
	public bool CanFlipDimensioning(ITableItemGradingPointViewModel gpFixed, ITableItemGradingPointViewModel gpToFlip, bool horizontal)
	{
		if (gpFixed.IsGrouped && gpFixed.GetGradingPointGroupingViewModel() == gpToFlip.GetGradingPointGroupingViewModel())
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Counterpart of the left end query: it uses the right start point's piece with clockwise
	/// false. A missing or bare point gives an empty list.
	/// </summary>
	public IEnumerable<ITableItemGradingPointViewModel> GetPossibleGradingPointsForCombineAsRightEndPoint(ITableItemGradingPointViewModel rightStartGradingPoint)
	{
		if (rightStartGradingPoint == null)
		{
			return Enumerable.Empty<ITableItemGradingPointViewModel>();
		}
		if (rightStartGradingPoint.DataItem.IsBare)
		{
			return Enumerable.Empty<ITableItemGradingPointViewModel>();
		}
		return GetPossibleGradingPointsForCombine(rightStartGradingPoint, clockwise: false);
	}

	/// <summary>
	/// Swaps the positions of two points along X or Y in one size, then refreshes that single shape
	/// once. When sizeToModify is given, it replaces the selected size.
	/// </summary>
	public void InvertToGradingPoint(ITableItemGradingPointViewModel sourceGradingPoint, ITableItemGradingPointViewModel targetGradingPoint, bool horizontal, IShapeSizeDataViewModel sizeToModify = null)
	{
		IShapeSizeDataViewModel currentSize = sourceGradingPoint.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel;
		if (sizeToModify != null)
		{
			currentSize = sizeToModify;
		}
		// First throws if the fabric piece has no single shape for the chosen size.
		ISingleShapeDataViewModel singleShape = sourceGradingPoint.FabricPieceViewModel.GetSingleShapeViewModels().First((ISingleShapeDataViewModel itm) => itm.ShapeSizeDataViewModel == currentSize);
		ITableItemRefPositionInfoBaseViewModel sourcePositionInfo = sourceGradingPoint.GetRefPositionInfoBaseVm(currentSize);
		ITableItemRefPositionInfoBaseViewModel targetPositionInfo = targetGradingPoint.GetRefPositionInfoBaseVm(currentSize);
		// Each point gets its own one-point list, so the two points are moved by separate calls
		// with opposite offsets.
		List<ITableItemGradingPointViewModel> sourcePointsToMove = new List<ITableItemGradingPointViewModel> { sourceGradingPoint };
		List<ITableItemGradingPointViewModel> targetPointsToMove = new List<ITableItemGradingPointViewModel> { targetGradingPoint };
		if (horizontal)
		{
			// Swaps the two points along X. offsetX is source minus target. Example: source 10 cm and
			// target 14 cm give offsetX = -4, so the source moves +4 to 14 and the target moves -4 to
			// 10.
			double offsetX = sourcePositionInfo.TargetPositionInCm.X - targetPositionInfo.TargetPositionInCm.X;
			// Both X-fixed flags are cleared before the moves and, unlike in MirrorOnGradingPoint,
			// are not restored, so after a swap neither point stays fixed in X across sizes.
			sourcePositionInfo.IsAbsolutePositionXFixedAllSizes = false;
			targetPositionInfo.IsAbsolutePositionXFixedAllSizes = false;
			Shaping.SingleShapeBusiness.MoveGradingPointsForGrading(singleShape, sourcePointsToMove, -offsetX, 0.0, targetGradingPoint /* withUpdate: true, considerRotation: false - other version: the move updates and does not rotate here */);
			Shaping.SingleShapeBusiness.MoveGradingPointsForGrading(singleShape, targetPointsToMove, offsetX, 0.0, sourceGradingPoint /* withUpdate: true, considerRotation: false - other version: the move updates and does not rotate here */);
		}
		else
		{
			// Same swap on Y. Example: source Y 3 and target Y 8 give offsetY = -5, so the source
			// moves +5 to 8 and the target moves -5 to 3.
			double offsetY = sourcePositionInfo.TargetPositionInCm.Y - targetPositionInfo.TargetPositionInCm.Y;
			// As on X, both Y-fixed flags are cleared and stay cleared.
			sourcePositionInfo.IsAbsolutePositionYFixedAllSizes = false;
			targetPositionInfo.IsAbsolutePositionYFixedAllSizes = false;
			Shaping.SingleShapeBusiness.MoveGradingPointsForGrading(singleShape, sourcePointsToMove, 0.0, 0.0 - offsetY, targetGradingPoint /* withUpdate: true, considerRotation: false - other version: the move updates and does not rotate here */);
			Shaping.SingleShapeBusiness.MoveGradingPointsForGrading(singleShape, targetPointsToMove, 0.0, offsetY, sourceGradingPoint /* withUpdate: true, considerRotation: false - other version: the move updates and does not rotate here */);
		}
		// Runs after both moves, so the shape is refreshed once with both points already at their
		// swapped places.
		Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(singleShape /* referencingToPointsAndDimensionings: true, clone: true, fromGradingPointSetOrigin: false, null - other version: no such update options here */);
	}

	/// <summary>
	/// Reflects the source point across the target point along X or Y in one size, then refreshes
	/// that single shape. Only the source moves. When sizeToModify is given, it replaces the
	/// selected size.
	/// </summary>
	public void MirrorOnGradingPoint(ITableItemGradingPointViewModel sourceGradingPoint, ITableItemGradingPointViewModel targetGradingPoint, bool horizontal, IShapeSizeDataViewModel sizeToModify = null)
	{
		IShapeSizeDataViewModel currentSize = sourceGradingPoint.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel;
		if (sizeToModify != null)
		{
			currentSize = sizeToModify;
		}
		ISingleShapeDataViewModel singleShape = sourceGradingPoint.FabricPieceViewModel.GetSingleShapeViewModels().First((ISingleShapeDataViewModel itm) => itm.ShapeSizeDataViewModel == currentSize);
		ITableItemRefPositionInfoBaseViewModel sourcePositionInfo = sourceGradingPoint.GetRefPositionInfoBaseVm(currentSize);
		ITableItemRefPositionInfoBaseViewModel targetPositionInfo = targetGradingPoint.GetRefPositionInfoBaseVm(currentSize);
		List<ITableItemGradingPointViewModel> gradingPointsToMove = new List<ITableItemGradingPointViewModel> { sourceGradingPoint };
		if (horizontal)
		{
			// Reflects the source across the target: the source moves twice its signed distance to
			// the target. Example: source X 10 and target 14 give distanceX = +4, and the source moves
			// +8 to 18. Source 20 and target 14 give distanceX = -6, and the source moves -12 to 8.
			double distanceX = Math.Abs(targetPositionInfo.TargetPositionInCm.X - sourcePositionInfo.TargetPositionInCm.X);
			distanceX = ((sourcePositionInfo.TargetPositionInCm.X < targetPositionInfo.TargetPositionInCm.X) ? distanceX : (0.0 - distanceX));
			// The source's X-fixed flag is saved, cleared for the move and put back afterwards, so
			// a fixed point stays fixed after being reflected. Equal X values give a distance of
			// zero and no movement.
			bool isAbsolutePositionXFixedAllSizes = sourcePositionInfo.IsAbsolutePositionXFixedAllSizes;
			sourcePositionInfo.IsAbsolutePositionXFixedAllSizes = false;
			Shaping.SingleShapeBusiness.MoveGradingPointsForGrading(singleShape, gradingPointsToMove, 2.0 * distanceX, 0.0, targetGradingPoint /* withUpdate: true, considerRotation: false - other version: the move updates and does not rotate here */);
			sourcePositionInfo.IsAbsolutePositionXFixedAllSizes = isAbsolutePositionXFixedAllSizes;
		}
		else
		{
			// Same reflection on Y. Example: source Y 3 and target Y 5 give distanceY = +2, and
			// the source moves +4 to 7.
			double distanceY = Math.Abs(targetPositionInfo.TargetPositionInCm.Y - sourcePositionInfo.TargetPositionInCm.Y);
			distanceY = ((sourcePositionInfo.TargetPositionInCm.Y < targetPositionInfo.TargetPositionInCm.Y) ? distanceY : (0.0 - distanceY));
			// As on X, the Y-fixed flag is restored after the move.
			bool isAbsolutePositionYFixedAllSizes = sourcePositionInfo.IsAbsolutePositionYFixedAllSizes;
			sourcePositionInfo.IsAbsolutePositionYFixedAllSizes = false;
			Shaping.SingleShapeBusiness.MoveGradingPointsForGrading(singleShape, gradingPointsToMove, 0.0, 2.0 * distanceY, targetGradingPoint /* withUpdate: true, considerRotation: false - other version: the move updates and does not rotate here */);
			sourcePositionInfo.IsAbsolutePositionYFixedAllSizes = isAbsolutePositionYFixedAllSizes;
		}
		// Only the single shape of the chosen size is refreshed.
		Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(singleShape /* referencingToPointsAndDimensionings: true, clone: true, fromGradingPointSetOrigin: false, null - other version: no such update options here */);
	}

	/// <summary>
	/// Lazily lists every point of every fabric piece that has at least one Mirror dependency on
	/// the vertical origin axis.
	/// </summary>
	public IEnumerable<ITableItemGradingPointViewModel> GetPossibleGradingPointsForRemoveMirrroringOnVerticalOriginAxis(IShapeCollectionViewModel shapeCollectionViewModel)
	{
		foreach (ITableItemGradingPointViewModel gp in shapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items.SelectMany((ITableItemFabricPieceViewModel itm) => itm.GetGradingPoints()))
		{
			if (gp.GradingPointDependenciesCollection.ToList().Where((IGradingPointDependencyViewModel dep) => dep.Kind == GradingPointDependendyKind.Mirror && dep.IsMirroredOnVerticalOriginAxis).ToList().Any())
			{
				yield return gp;
			}
		}
	}

	/// <summary>
	/// Offers end points for a new dimensioning from the source's own piece, in one direction. A
	/// point is offered when a dimensioning already joins it to the source, or when it is not
	/// already tied to the source in that direction. A one-sided additional source yields nothing.
	/// </summary>
	public IEnumerable<ITableItemGradingPointViewModel> GetPossibleGradingPointsForDimensioning(ITableItemGradingPointViewModel sourceGradingPoint, bool isHorizontal)
	{
		if (IsOriginFromAdditionalShapeElementWithOnlyOneSide(sourceGradingPoint))
		{
			yield break;
		}
		// Computed once before the loop, with groups taken into account, for the same direction as
		// the dimensioning.
		List<ITableItemGradingPointViewModel> dependentPoints = GetAllDependentGradingPointsWithGrouping(sourceGradingPoint, isHorizontal);
		foreach (ITableItemGradingPointViewModel possibleEndPoint in sourceGradingPoint.FabricPieceViewModel.GetGradingPoints())
		{
			if (possibleEndPoint == sourceGradingPoint || IsOriginFromAdditionalShapeElementWithOnlyOneSide(possibleEndPoint))
			{
				continue;
			}
			// Searches the source's dimensionings for a concrete dimensioning whose start and end
			// keys are the source and this candidate, in either order.
			if (Shaping.GradingPointBusinessInternal.GetDimensionings(sourceGradingPoint).Any((ITableItemDimensioningViewModel dim) => dim.ConcreteDimensioningCollection.Any((IConcreteDimensioningViewModel cd) => (cd.TableItemDimensioningViewModel.IsHorizontal == isHorizontal && cd.StartGradingPointKey.Key == sourceGradingPoint.Key.Key && cd.EndGradingPointKey.Key == possibleEndPoint.Key.Key) || (cd.StartGradingPointKey.Key == possibleEndPoint.Key.Key && cd.EndGradingPointKey.Key == sourceGradingPoint.Key.Key))))
			{
				yield return possibleEndPoint;
			}
			// Candidates outside the dependency set are offered even without an existing
			// dimensioning.
			if (!dependentPoints.Contains(possibleEndPoint))
			{
				yield return possibleEndPoint;
			}
		}
	}

	/// <summary>
	/// Applies the test of CanLocalMirrorringBeRemoved to every point of every fabric piece: any
	/// Mirror dependency off the vertical origin axis, or any Axis dependency, qualifies the point.
	/// </summary>
	public IEnumerable<ITableItemGradingPointViewModel> GetPossibleGradingPointsForRemoveLocalMirrroring(IShapeCollectionViewModel shapeCollectionViewModel)
	{
		foreach (ITableItemGradingPointViewModel gp in shapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items.SelectMany((ITableItemFabricPieceViewModel itm) => itm.GetGradingPoints()))
		{
			List<IGradingPointDependencyViewModel> source = gp.GradingPointDependenciesCollection.Where((IGradingPointDependencyViewModel dep) => dep.Kind == GradingPointDependendyKind.Mirror && !dep.IsMirroredOnVerticalOriginAxis).ToList();
			List<IGradingPointDependencyViewModel> source2 = gp.GradingPointDependenciesCollection.Where((IGradingPointDependencyViewModel dep) => dep.Kind == GradingPointDependendyKind.Axis).ToList();
			if (source.Any() || source2.Any())
			{
				yield return gp;
			}
		}
	}

	/// <summary>
	/// Offers partners for a new position dependency from the source's piece. The source itself,
	/// one-sided additional points, points already tied to the source and points the source mirrors
	/// are left out.
	/// </summary>
	public IEnumerable<ITableItemGradingPointViewModel> GetPossibleGradingPointsToSetGradingPointPositionDependency(ITableItemGradingPointViewModel sourceGradingPoint, bool isHorizontal)
	{
		if (IsOriginFromAdditionalShapeElementWithOnlyOneSide(sourceGradingPoint))
		{
			yield break;
		}
		// The dependency set is taken for the opposite direction. Example: with isHorizontal true,
		// it collects the points tied to the source with isHorizontal false in
		// GetAllDependentGradingPointsWithGrouping.
		List<ITableItemGradingPointViewModel> dependingPoints = GetAllDependentGradingPointsWithGrouping(sourceGradingPoint, !isHorizontal);
		foreach (ITableItemGradingPointViewModel possibleEndPoint in sourceGradingPoint.FabricPieceViewModel.GetGradingPoints())
		{
			// KindMirrorGradingPointMirroredViewModel is compared by reference with the candidate,
			// so a point the source already mirrors cannot also become its position partner.
			if (possibleEndPoint != sourceGradingPoint && !IsOriginFromAdditionalShapeElementWithOnlyOneSide(possibleEndPoint) && !dependingPoints.Contains(possibleEndPoint) && !sourceGradingPoint.GradingPointDependenciesCollection.Any((IGradingPointDependencyViewModel dp) => dp.Kind == GradingPointDependendyKind.Mirror && dp.KindMirrorGradingPointMirroredViewModel == possibleEndPoint))
			{
				yield return possibleEndPoint;
			}
		}
	}

	/// <summary>
	/// Offers target points that the source may be mirrored to around axisGradingPoint. Each point
	/// of the source's piece goes through a series of checks that can clear isCandidate or skip the
	/// point outright. Only points that pass every check are yielded, lazily.
	/// </summary>
	public IEnumerable<ITableItemGradingPointViewModel> GetPossibleGradingPointsToSetMirrorGradingPoint(ITableItemGradingPointViewModel sourceGradingPoint, ITableItemGradingPointViewModel axisGradingPoint, bool isMirroringHorizontalAxis)
	{
		if (IsOriginFromAdditionalShapeElementWithOnlyOneSide(sourceGradingPoint) || IsOriginFromAdditionalShapeElementWithOnlyOneSide(axisGradingPoint))
		{
			yield break;
		}
		// Here true maps to OnHorizontalAxis; MirrorGradingPointOnGradingPointAxis maps its flag
		// the opposite way.
		GradingPointDependencyOrientation orientation = (isMirroringHorizontalAxis ? GradingPointDependencyOrientation.OnHorizontalAxis : GradingPointDependencyOrientation.OnVerticalAxis);
		// The source's fixed direction and both position infos are read once, for the selected
		// size, and reused for every candidate.
		FixedDirectionType fixedDirectionInCurrentSize = GetFixedDirectionInCurrentSize(sourceGradingPoint);
		IShapeSizeDataViewModel currentSize = sourceGradingPoint.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel;
		ITableItemRefPositionInfoBaseViewModel gpSourceInfo = sourceGradingPoint.GetRefPositionInfoBaseVm(currentSize);
		ITableItemRefPositionInfoBaseViewModel gpAxisInfo = axisGradingPoint.GetRefPositionInfoBaseVm(currentSize);
		// Uses the plain dependency search, without groups, in the direction given by
		// isMirroringHorizontalAxis.
		List<ITableItemGradingPointViewModel> dependingPoints = GetAllDependentGradingPoints(sourceGradingPoint, isMirroringHorizontalAxis);
		foreach (ITableItemGradingPointViewModel gp in sourceGradingPoint.FabricPieceViewModel.GetGradingPoints())
		{
			// The source, the axis point, grouped points, one-sided additional points and points
			// already tied to the source are skipped before any other check.
			if (gp == sourceGradingPoint || IsOriginFromAdditionalShapeElementWithOnlyOneSide(gp) || dependingPoints.Contains(gp) || gp == axisGradingPoint || gp.IsGrouped)
			{
				continue;
			}
			bool isCandidate = true;
			// When the source already has Mirror dependencies, a candidate that one of them
			// mirrors is refused, and so is a candidate whose fixed direction equals the source's
			// on the mirroring axis. Example: on OnHorizontalAxis, a source and a candidate that
			// are both Horizontal are refused; here Both does not count as Horizontal.
			List<IGradingPointDependencyViewModel> mirrorDependencies = sourceGradingPoint.GradingPointDependenciesCollection.Where((IGradingPointDependencyViewModel itm) => itm.Kind == GradingPointDependendyKind.Mirror).ToList();
			if (mirrorDependencies.Any())
			{
				foreach (IGradingPointDependencyViewModel mirrorDependency in mirrorDependencies)
				{
					if (mirrorDependency.KindMirrorGradingPointMirroredViewModel == gp)
					{
						isCandidate = false;
						break;
					}
					FixedDirectionType candidateFixedDirection = GetFixedDirectionInCurrentSize(gp);
					if (orientation == GradingPointDependencyOrientation.OnHorizontalAxis)
					{
						if (fixedDirectionInCurrentSize == FixedDirectionType.Horizontal && candidateFixedDirection == FixedDirectionType.Horizontal)
						{
							isCandidate = false;
							break;
						}
					}
					else if (fixedDirectionInCurrentSize == FixedDirectionType.Vertical && candidateFixedDirection == FixedDirectionType.Vertical)
					{
						isCandidate = false;
						break;
					}
				}
			}
			// A candidate used as either point of one of the source's Axis dependencies is
			// refused.
			List<IGradingPointDependencyViewModel> axisDependencies = sourceGradingPoint.GradingPointDependenciesCollection.Where((IGradingPointDependencyViewModel itm) => itm.Kind == GradingPointDependendyKind.Axis).ToList();
			if (axisDependencies.Any())
			{
				foreach (IGradingPointDependencyViewModel axisDependency in axisDependencies)
				{
					if (axisDependency.KindAxisGradingPoint1ViewModel == gp || axisDependency.KindAxisGradingPoint2ViewModel == gp)
					{
						isCandidate = false;
						break;
					}
				}
			}
			// A candidate the source already has a Position dependency on is never yielded,
			// because the whole remaining block is skipped for it.
			if (!sourceGradingPoint.GradingPointDependenciesCollection.Where((IGradingPointDependencyViewModel itm) => itm.Kind == GradingPointDependendyKind.Position).ToList().Any((IGradingPointDependencyViewModel dp) => dp.KindPositionGradingPointViewModel == gp))
			{
				// Repeats the shared-partner test of CanBeMirroredTo against the candidate's
				// Mirror dependencies. It also refuses the candidate when one of the candidate's
				// Axis dependencies refers back to the source.
				foreach (IGradingPointDependencyViewModel sourceDependency in sourceGradingPoint.GradingPointDependenciesCollection)
				{
					if (sourceDependency.Kind != GradingPointDependendyKind.Mirror)
					{
						continue;
					}
					foreach (IGradingPointDependencyViewModel candidateDependency in gp.GradingPointDependenciesCollection)
					{
						if (candidateDependency.Kind == GradingPointDependendyKind.Mirror && sourceDependency.KindMirrorGradingPointMirroredViewModel != null)
						{
							foreach (IGradingPointDependencyViewModel partnerDependency in sourceDependency.KindMirrorGradingPointMirroredViewModel.GradingPointDependenciesCollection)
							{
								if (partnerDependency.KindMirrorGradingPointMirrored.HasValue && candidateDependency.KindMirrorGradingPointMirrored.HasValue && partnerDependency.KindMirrorGradingPointMirrored.Value.Key == candidateDependency.KindMirrorGradingPointMirrored.Value.Key)
								{
									isCandidate = false;
									break;
								}
							}
						}
						// Refuses when the second axis point is the source, or when the first axis
						// point is the source and the dependency's orientation differs from the
						// requested one.
						if (candidateDependency.Kind == GradingPointDependendyKind.Axis && ((candidateDependency.Orientation != orientation && candidateDependency.KindAxisGradingPoint1ViewModel == sourceGradingPoint) || candidateDependency.KindAxisGradingPoint2ViewModel == sourceGradingPoint))
						{
							isCandidate = false;
							break;
						}
						// The breaks at both loop levels stop the search as soon as isCandidate is
						// cleared.
						if (!isCandidate)
						{
							break;
						}
					}
					if (!isCandidate)
					{
						break;
					}
				}
				// From here on, a cleared isCandidate still lets the remaining checks run; only
				// the final test decides whether the point is yielded.
				if (isCandidate)
				{
					if (gp == null)
					{
						throw new Exception("gp is null");
					}
					ITableItemRefPositionInfoBaseViewModel gpInfo = gp.GetRefPositionInfoBaseVm(currentSize);
					// A candidate without position info in the selected size stops the whole
					// enumeration with an exception instead of being skipped.
					if (gpInfo == null)
					{
						throw new Exception("gpInfo is null");
					}
					// For two line points, the candidate must lie on the same shape element as the
					// source unless neither comes from a shape element base. Example: different
					// elements with the source from a base are refused; different elements with
					// neither from a base pass.
					if (!gpSourceInfo.IsShapeMark && !gpInfo.IsShapeMark)
					{
						IShapeElementDataViewModel candidateShapeElement = ((ITableItemShapeLineViewModel)gpInfo).ShapeElementDataViewModel;
						IShapeElementDataViewModel sourceShapeElement = ((ITableItemShapeLineViewModel)gpSourceInfo).ShapeElementDataViewModel;
						bool isSameShapeElement = candidateShapeElement == sourceShapeElement;
						bool neitherFromBase = !IsFromShapeElementBase(gp) && !IsFromShapeElementBase(sourceGradingPoint);
						if (!isSameShapeElement && !neitherFromBase)
						{
							isCandidate = false;
						}
					}
					// When isMirroringHorizontalAxis is false, X is checked: a candidate fixed in
					// X for all sizes is skipped when the source is also fixed in X, whatever the
					// axis point's flag. The else branch does the same on Y.
					if (!isMirroringHorizontalAxis)
					{
						if (gpSourceInfo.IsAbsolutePositionXFixedAllSizes && gpAxisInfo.IsAbsolutePositionXFixedAllSizes && gpInfo.IsAbsolutePositionXFixedAllSizes)
						{
							continue;
						}
						if (gpSourceInfo.IsAbsolutePositionXFixedAllSizes && gpInfo.IsAbsolutePositionXFixedAllSizes)
						{
							continue;
						}
					}
					else
					{
						if (gpSourceInfo.IsAbsolutePositionYFixedAllSizes && gpAxisInfo.IsAbsolutePositionYFixedAllSizes && gpInfo.IsAbsolutePositionYFixedAllSizes)
						{
							continue;
						}
						if (gpSourceInfo.IsAbsolutePositionYFixedAllSizes && gpInfo.IsAbsolutePositionYFixedAllSizes)
						{
							continue;
						}
					}
					// If the source or the axis point is a last point from a shape element base, a
					// candidate that is also such a last point is refused.
					if ((IsFromShapeElementBase(sourceGradingPoint) && IsLastGradingPoint(sourceGradingPoint)) || (IsFromShapeElementBase(axisGradingPoint) && IsLastGradingPoint(axisGradingPoint)))
					{
						if (IsFromShapeElementBase(gp) && IsLastGradingPoint(gp))
						{
							isCandidate = false;
						}
					}
					if (isCandidate)
					{
						yield return gp;
					}
				}
			}
		}
	}

	/// <summary>
	/// Mirrors sourceGp onto the given targetGp with withUpdate true and returns
	/// MirrorGradingPoint's result; because the target is given, no partner is looked up or
	/// created.
	/// </summary>
	public bool MirrorTo(ITableItemGradingPointViewModel sourceGp, ITableItemGradingPointViewModel targetGp)
	{
		return MirrorGradingPoint(withUpdate: true, sourceGp, targetGp);
	}

	/// <summary>
	/// Offers axis points for a mirror from the start point's own piece: any other point that is
	/// not grouped, provided neither it nor the start point is a one-sided additional point. The
	/// sequence is lazy.
	/// </summary>
	public IEnumerable<ITableItemGradingPointViewModel> GetPossibleAxisGradingPointsToSetMirrorGradingPoint(IShapeCollectionViewModel shapeCollectionViewModel, bool isMirroringOnHorizontalAxis, ITableItemGradingPointViewModel startGradingPoint)
	{
		foreach (ITableItemGradingPointViewModel gradingPoint in startGradingPoint.FabricPieceViewModel.GetGradingPoints())
		{
			if (gradingPoint != startGradingPoint && !((IsFromShapeElementBase(startGradingPoint) || IsShapeMark(startGradingPoint)) && false /* gradingPoint.OriginKind == OriginKind.IndividualPointConstructed (other version) */) && !IsOriginFromAdditionalShapeElementWithOnlyOneSide(gradingPoint) && !IsOriginFromAdditionalShapeElementWithOnlyOneSide(startGradingPoint) && !gradingPoint.IsGrouped)
			{
				yield return gradingPoint;
			}
		}
	}

	/// <summary>
	/// Runs the base left-half test for the currently selected size.
	/// </summary>
	public bool IsLocationLeftHalf(ITableItemGradingPointViewModel gp)
	{
		IShapeSizeDataViewModel selectedShapeSizeDataViewModel = gp.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel;
		return GetIsLocationLeftHalf(gp, selectedShapeSizeDataViewModel);
	}

	/// <summary>
	/// Sets an OnVerticalAxis mirror from sourceGp to a partner and builds the partner's lines in
	/// every single shape. Without an explicit partner, a first or last point is paired with a
	/// matching point on the other half; if none is found, a new grading point row is created. The
	/// dependency is set first, then each shape gets a line in the opposite half with copied
	/// geometry, and the shapes are refreshed only when withUpdate is true.
	/// </summary>
	internal bool MirrorGradingPoint(bool withUpdate, ITableItemGradingPointViewModel sourceGp, ITableItemGradingPointViewModel mirroredGradingPoint = null)
	{
		// A point already mirrored on the vertical origin axis is not mirrored a second time.
		if (sourceGp.IsMirroredOnVerticalOriginAxis)
		{
			return false;
		}
		IShapeSizeDataViewModel selectedShapeSize = sourceGp.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel;
		if (mirroredGradingPoint == null)
		{
			// Example: for a first point, the partner is the first non-mark, first point from a
			// shape element base whose left-half result differs from the source's.
			if (IsFirstGradingPoint(sourceGp))
			{
				mirroredGradingPoint = sourceGp.FabricPieceViewModel.GetGradingPoints().FirstOrDefault((ITableItemGradingPointViewModel gp) => !IsShapeMark(gp) && IsFirstGradingPoint(gp) && GetIsLocationLeftHalf(gp, selectedShapeSize) != GetIsLocationLeftHalf(sourceGp, selectedShapeSize) && IsFromShapeElementBase(gp));
			}
			else if (IsLastGradingPoint(sourceGp))
			{
				// For a last point, the partner must also have no mirror on the vertical origin
				// axis yet.
				mirroredGradingPoint = sourceGp.FabricPieceViewModel.GetGradingPoints().FirstOrDefault((ITableItemGradingPointViewModel gp) => !IsShapeMark(gp) && IsLastGradingPoint(gp) && GetIsLocationLeftHalf(gp, selectedShapeSize) != GetIsLocationLeftHalf(sourceGp, selectedShapeSize) && IsFromShapeElementBase(gp) && GetMirroredOnVerticalOriginAxisGradingPoint(gp) == null);
			}
			// Points that are neither first nor last, and first or last points without a match,
			// get a new grading point row in the same fabric piece, keyed with the table's next
			// free main key.
			if (mirroredGradingPoint == null)
			{
				ITableItemRefGradingPoint tableItemRefGradingPoint = sourceGp.FabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.CreateItem();
				tableItemRefGradingPoint.FabricPieceKey = sourceGp.FabricPieceKey;
				tableItemRefGradingPoint.Key = sourceGp.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.DataTable.GetNextFreeMainKey();
				mirroredGradingPoint = sourceGp.FabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.AddItem(tableItemRefGradingPoint);
			}
		}
		// If no partner could be found or created, nothing is changed and false is returned.
		if (mirroredGradingPoint == null)
		{
			return false;
		}
		// Records the mirror dependency with withUpdate false; the per-shape line work follows,
		// and any refresh comes last.
		SetGradingPointMirroring(sourceGp, mirroredGradingPoint, withUpdate: false, GradingPointDependencyOrientation.OnVerticalAxis);
		// Each single shape of the piece is handled in turn.
		foreach (ISingleShapeDataViewModel singleShape in sourceGp.FabricPieceViewModel.GetSingleShapeViewModels())
		{
			ITableShapeLineViewModel tableShapeLineViewModel = singleShape.TableShapeLineViewModel;
			ITableItemRefShapeLine tableItemRefShapeLine = tableShapeLineViewModel.DataTable.FirstOrDefault((ITableItemRefShapeLine sl) => sl.GradingPointKey.Key == sourceGp.Key.Key);
			// Returns false at the first shape that has no line for the source; the dependency set
			// above and the shapes already handled stay changed.
			if (tableItemRefShapeLine == null)
			{
				return false;
			}
			IShapeElementData shapeElementData = singleShape.GetShapeLineItemViewModel(tableItemRefShapeLine).ShapeElementDataViewModel.ShapeElementData;
			// Only lines in the left or right half get a mirrored line; lines anywhere else are
			// passed over and the loop moves on.
			if (tableItemRefShapeLine.LineLocationForMainLine == LineLocation.LeftHalf || tableItemRefShapeLine.LineLocationForMainLine == LineLocation.RightHalf)
			{
				// Example: a RightHalf source gives LeftHalf for the mirrored line, and a LeftHalf
				// source gives RightHalf.
				LineLocation locationForMainLine = ((tableItemRefShapeLine.LineLocationForMainLine != LineLocation.LeftHalf) ? LineLocation.LeftHalf : LineLocation.RightHalf);
				ITableItemRefShapeLine mirroredShapeLine = singleShape.TableShapeLineViewModel.DataTable.FirstOrDefault((ITableItemRefShapeLine sl) => sl.GradingPointKey.Key == mirroredGradingPoint.Key.Key);
				ITableItemShapeLineViewModel tableItemShapeLineViewModel;
				// A line already bound to the partner point is reused instead of inserting another
				// one.
				if (mirroredShapeLine != null)
				{
					tableItemShapeLineViewModel = singleShape.GetShapeLineItemViewModel(mirroredShapeLine);
				}
				else
				{
					// Otherwise the insert position comes from GetShapeLineVmForMirroredGp; its
					// key, or the empty key when it returns null, is passed to InsertMainLineCom
					// together with the opposite half.
					ITableItemShapeLineViewModel shapeLineVm = Shaping.SingleShapeBusinessBaseInternal.GetShapeLineVmAndPositon(singleShape, singleShape.GetShapeLineItemViewModel(tableItemRefShapeLine), withBeziers: true, ignoreMarks: false).Item1;
					ITableItemShapeLineViewModel mirroredOverOriginVm = Shaping.SingleShapeBusinessBaseInternal.GetShapeLineVmForMirroredGp(shapeLineVm);
					Key16 nextShapeKey = mirroredOverOriginVm?.Key ?? Key16.Empty;
					Key16 key2 = BasicShapeLineFcts.InsertMainLineCom(shapeElementData, tableShapeLineViewModel.DataTable, nextShapeKey, false /* withUpdate: true - other version; inserted before nextShapeKey */, locationForMainLine, false);
					// An empty key from the insert skips this shape without returning false.
					if (key2.Key == Key16.Empty.Key)
					{
						continue;
					}
					ITableItemRefShapeLine tableItemRefShapeLine2 = tableShapeLineViewModel.DataTable[key2];
					tableItemShapeLineViewModel = singleShape.GetShapeLineItemViewModel(tableItemRefShapeLine2);
					// Binds the new line to the partner point, so later lookups by grading point
					// key find it.
					tableItemShapeLineViewModel.DataItem.GradingPointKey = mirroredGradingPoint.Key;
				}
				ITableItemShapeLineViewModel tableItemShapeLineViewModel2 = singleShape.GetShapeLineItemViewModel(tableItemRefShapeLine);
				Shaping.SingleShapeBusinessBaseInternal.SetMirrowedXYInternal(tableItemShapeLineViewModel2);
				// When the partner's line has an over-origin counterpart, the source line's
				// geometry and attributes are copied onto the partner's line. If that counterpart
				// has a defined behaviour, its geometry is also recomputed from the absolute
				// position.
				ITableItemShapeLineViewModel overOriginShapeLine = Shaping.SingleShapeBusinessBaseInternal.GetMirroredOverOriginShapeLine(tableItemShapeLineViewModel);
				if (overOriginShapeLine != null)
				{
					Shaping.SingleShapeBusinessBaseInternal.CopyShapeLineDataToOtherShapeLine(singleShape.GetShapeLineItemViewModel(tableItemRefShapeLine), tableItemShapeLineViewModel, SingleShapeBusinessBase.InternalCopyKind.CopyGeometrieAndAttributes);
					if (overOriginShapeLine.DataItem.IsBehaviourDefined)
					{
						Shaping.SingleShapeBusinessBaseInternal.UpdateShapeLineGeometryInternal(singleShape.GetShapeLineItemViewModel(overOriginShapeLine.DataItem), behaviorChanged: true, TableItemShapeLineViewModelProperties.AbsolutePositionInCm);
					}
				}
				// The same copy is done for the main line after the source's line and its
				// over-origin counterpart, so the following segment is mirrored as well.
				Key16 nextLineCom = BasicShapeLineFcts.GetNextLineCom(tableShapeLineViewModel.DataTable, shapeElementData, tableItemRefShapeLine.Key, true);
				if (nextLineCom.Key != Key16.Empty.Key)
				{
					// First throws if the next key has no view model in the table.
					ITableItemShapeLineViewModel tableItemShapeLineViewModel3 = tableShapeLineViewModel.Items.First((ITableItemShapeLineViewModel sl) => sl.Key.Key == nextLineCom.Key);
					ITableItemShapeLineViewModel overOriginShapeLine2 = Shaping.SingleShapeBusinessBaseInternal.GetMirroredOverOriginShapeLine(tableItemShapeLineViewModel3);
					if (overOriginShapeLine2 != null)
					{
						Shaping.SingleShapeBusinessBaseInternal.CopyShapeLineDataToOtherShapeLine(singleShape.GetShapeLineItemViewModel(tableItemShapeLineViewModel3.DataItem), singleShape.GetShapeLineItemViewModel(overOriginShapeLine2.DataItem), SingleShapeBusinessBase.InternalCopyKind.CopyGeometrieAndAttributes);
						if (tableItemShapeLineViewModel3.DataItem.IsBehaviourDefined)
						{
							Shaping.SingleShapeBusinessBaseInternal.UpdateShapeLineGeometryInternal(singleShape.GetShapeLineItemViewModel(tableItemShapeLineViewModel3.DataItem), behaviorChanged: true, TableItemShapeLineViewModelProperties.AbsolutePositionInCm);
						}
					}
				}
				// With withUpdate false, refreshing the shapes is left to the caller.
				if (withUpdate)
				{
					Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(singleShape /* referencingToPointsAndDimensionings: true, clone: false, fromGradingPointSetOrigin: false, null - other version: no such update options here */);
				}
			}
		}
		// Also returns true when some shapes were skipped because their line was in neither half
		// or the insert failed.
		return true;
	}

	/// <summary>
	/// Chooses by point type: a mark gets a new mirrored mark, while a line point goes through
	/// MirrorGradingPoint, which looks up or creates the partner.
	/// </summary>
	public bool Mirror(ITableItemGradingPointViewModel tableItemGradingPointViewModel, bool withUpdate = true)
	{
		if (IsShapeMark(tableItemGradingPointViewModel))
		{
			return MirrorGradingPointMark(tableItemGradingPointViewModel, withUpdate);
		}
		return MirrorGradingPoint(withUpdate, tableItemGradingPointViewModel);
	}

	/// <summary>
	/// Links two points by a Position dependency in one orientation and aligns them in the selected
	/// size. Each point gets its own dependency naming the other, so the link is recorded on both
	/// sides before anything moves. A null partner throws.
	/// </summary>
	internal void SetGradingPointPositionDependency(ITableItemGradingPointViewModel sourceGp, ITableItemGradingPointViewModel partnerGp, GradingPointDependencyOrientation orientation, bool withUpdate = true)
	{
		if (partnerGp == null)
		{
			throw new Exception("Dependeny set: partnerGp not existing!");
		}
		IGradingPointDependencyRef sourceDependency = sourceGp.CreateDependency(GradingPointDependendyKind.Position);
		sourceDependency.KindPositionGradingPoint = partnerGp.Key;
		sourceDependency.Orientation = orientation;
		sourceGp.AddDependency(sourceDependency);
		IGradingPointDependencyRef partnerDependency = partnerGp.CreateDependency(GradingPointDependendyKind.Position);
		partnerDependency.KindPositionGradingPoint = sourceGp.Key;
		partnerDependency.Orientation = orientation;
		partnerGp.AddDependency(partnerDependency);
		// Only the single shape of the selected size is moved, while the refresh at the end covers
		// every single shape of the piece.
		IShapeSizeDataViewModel selectedShapeSizeDataViewModel = sourceGp.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel;
		ISingleShapeDataViewModel singleShape = sourceGp.FabricPieceViewModel.GetSingleShapeViewModel(selectedShapeSizeDataViewModel);
		ITableItemRefPositionInfoBaseViewModel sourcePositionInfo = sourceGp.GetRefPositionInfoBaseVm(selectedShapeSizeDataViewModel);
		ITableItemRefPositionInfoBaseViewModel partnerPositionInfo = partnerGp.GetRefPositionInfoBaseVm(selectedShapeSizeDataViewModel);
		// If either side has no position info, the dependencies stay but nothing moves and nothing
		// is refreshed.
		if (sourcePositionInfo == null || partnerPositionInfo == null)
		{
			return;
		}
		// Each move gets a one-point list, so only that point is shifted.
		List<ITableItemGradingPointViewModel> partnerPointsToMove = new List<ITableItemGradingPointViewModel> { partnerGp };
		List<ITableItemGradingPointViewModel> sourcePointsToMove = new List<ITableItemGradingPointViewModel> { sourceGp };
		// For a horizontal-axis link, the Y values are made equal. The partner is moved onto the
		// source's Y unless the partner is fixed in Y; in that case the source moves onto the
		// partner's Y. If both are fixed, nothing moves. Example: source Y 5 and partner Y 8 give
		// partnerOffsetY = -3, so the partner moves to 5.
		if (orientation == GradingPointDependencyOrientation.OnHorizontalAxis && !partnerPositionInfo.IsAbsolutePositionYFixedAllSizes)
		{
			double partnerOffsetY = Math.Abs(sourcePositionInfo.TargetPositionInCm.Y - partnerPositionInfo.TargetPositionInCm.Y);
			partnerOffsetY = ((partnerPositionInfo.TargetPositionInCm.Y < sourcePositionInfo.TargetPositionInCm.Y) ? partnerOffsetY : (0.0 - partnerOffsetY));
			Shaping.SingleShapeBusiness.MoveGradingPointsForGrading(singleShape, partnerPointsToMove, 0.0, partnerOffsetY, sourceGp /* withUpdate: true, considerRotation: false - other version: the move updates and does not rotate here */);
		}
		else if (orientation == GradingPointDependencyOrientation.OnHorizontalAxis && !sourcePositionInfo.IsAbsolutePositionYFixedAllSizes)
		{
			double sourceOffsetY = Math.Abs(partnerPositionInfo.TargetPositionInCm.Y - sourcePositionInfo.TargetPositionInCm.Y);
			sourceOffsetY = ((sourcePositionInfo.TargetPositionInCm.Y < partnerPositionInfo.TargetPositionInCm.Y) ? sourceOffsetY : (0.0 - sourceOffsetY));
			Shaping.SingleShapeBusiness.MoveGradingPointsForGrading(singleShape, sourcePointsToMove, 0.0, sourceOffsetY, partnerGp /* withUpdate: true, considerRotation: false - other version: the move updates and does not rotate here */);
		}
		// An OnVerticalAxis link equalises X the same way. Example: source X 12 and partner X 9
		// give partnerOffsetX = +3, so the partner moves to 12. If the partner is fixed in X but
		// the source is not, the source moves to 9 instead.
		if (orientation == GradingPointDependencyOrientation.OnVerticalAxis && !partnerPositionInfo.IsAbsolutePositionXFixedAllSizes)
		{
			double partnerOffsetX = Math.Abs(sourcePositionInfo.TargetPositionInCm.X - partnerPositionInfo.TargetPositionInCm.X);
			partnerOffsetX = ((partnerPositionInfo.TargetPositionInCm.X < sourcePositionInfo.TargetPositionInCm.X) ? partnerOffsetX : (0.0 - partnerOffsetX));
			Shaping.SingleShapeBusiness.MoveGradingPointsForGrading(singleShape, partnerPointsToMove, partnerOffsetX, 0.0, sourceGp /* withUpdate: true, considerRotation: false - other version: the move updates and does not rotate here */);
		}
		else if (orientation == GradingPointDependencyOrientation.OnVerticalAxis && !sourcePositionInfo.IsAbsolutePositionXFixedAllSizes)
		{
			double sourceOffsetX = Math.Abs(partnerPositionInfo.TargetPositionInCm.X - sourcePositionInfo.TargetPositionInCm.X);
			sourceOffsetX = ((sourcePositionInfo.TargetPositionInCm.X < partnerPositionInfo.TargetPositionInCm.X) ? sourceOffsetX : (0.0 - sourceOffsetX));
			Shaping.SingleShapeBusiness.MoveGradingPointsForGrading(singleShape, sourcePointsToMove, sourceOffsetX, 0.0, partnerGp /* withUpdate: true, considerRotation: false - other version: the move updates and does not rotate here */);
		}
		// With withUpdate false, the dependencies and moves stay but no shape is refreshed.
		if (!withUpdate)
		{
			return;
		}
		// Every single shape of the piece is refreshed, not only the one that was moved.
		foreach (ISingleShapeDataViewModel singleShapeViewModel in sourceGp.FabricPieceViewModel.GetSingleShapeViewModels())
		{
			Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(singleShapeViewModel /* referencingToPointsAndDimensionings: true, clone: true, fromGradingPointSetOrigin: false, null - other version: no such update options here */);
		}
	}

	/// <summary>
	/// Builds an ordered ring of grading point keys for the piece, starting with the piece's origin
	/// point. It then drops the given point and the next two keys after it, wrapping round once.
	/// The remaining keys are returned as view models in ring order.
	/// </summary>
	private IEnumerable<ITableItemGradingPointViewModel> GetPossibleGradingPointsForCombine(ITableItemGradingPointViewModel gradingPoint, bool clockwise)
	{
		ITableItemFabricPieceViewModel tableItemFabricPieceViewModel = gradingPoint.FabricPieceViewModel;
		ISingleShapeDataViewModel singleShapeDataViewModel = tableItemFabricPieceViewModel.GetSingleShapeViewModels().FirstOrDefault();
		// The origin point's key always opens the list.
		List<Key16> clockwiseOrderedGpKeys = new List<Key16> { tableItemFabricPieceViewModel.OriginGradingPointViewModel.Key };
		// Without any single shape, only the origin key is in the ring.
		if (singleShapeDataViewModel != null)
		{
			if (clockwise)
			{
				clockwiseOrderedGpKeys.AddRange(from s in singleShapeDataViewModel.TableShapeLineViewModel.Items.Where((ITableItemShapeLineViewModel sl) => false /* sl.LineLocationForMainLine == LineLocation.NotApplicable (other version) */ && false /* sl.ShapeElementDataViewModel.ShapeElementType == ShapeElementType.SingleShape (other version) */).OrderBy((ITableItemShapeLineViewModel itm) => itm.SortIndex)
					select s.GradingPointKey);
				clockwiseOrderedGpKeys.AddRange((from s in singleShapeDataViewModel.TableShapeLineViewModel.Items.Where((ITableItemShapeLineViewModel sl) => sl.LineLocationForMainLine == LineLocation.RightHalf && false /* sl.ShapeElementDataViewModel.ShapeElementType == ShapeElementType.SingleShape (other version) */).OrderBy((ITableItemShapeLineViewModel itm) => itm.SortIndex)
					select s.GradingPointKey).Reverse());
			}
			else
			{
				clockwiseOrderedGpKeys.AddRange(from s in singleShapeDataViewModel.TableShapeLineViewModel.Items.Where((ITableItemShapeLineViewModel sl) => sl.LineLocationForMainLine == LineLocation.RightHalf && false /* sl.ShapeElementDataViewModel.ShapeElementType == ShapeElementType.SingleShape (other version) */).OrderBy((ITableItemShapeLineViewModel itm) => itm.SortIndex)
					select s.GradingPointKey);
				clockwiseOrderedGpKeys.AddRange((from s in singleShapeDataViewModel.TableShapeLineViewModel.Items.Where((ITableItemShapeLineViewModel sl) => false /* sl.LineLocationForMainLine == LineLocation.NotApplicable (other version) */ && false /* sl.ShapeElementDataViewModel.ShapeElementType == ShapeElementType.SingleShape (other version) */).OrderBy((ITableItemShapeLineViewModel itm) => itm.SortIndex)
					select s.GradingPointKey).Reverse());
			}
		}
		// Once the given key is met, isRemoving stays set, so each following key is removed until
		// three are gone.
		bool isRemoving = false;
		int removedCount = 0;
		// Two passes let the removal wrap from the end of the list back to its start. Example:
		// with ring O, A, B, C, D and C given, the first pass removes C and D, the second removes
		// O, and A, B remain. A key that is not in the ring removes nothing.
		for (int i = 0; i < 2 && removedCount < 3; i++)
		{
			// ToList copies the keys so entries can be removed while iterating.
			foreach (Key16 gpKey in clockwiseOrderedGpKeys.ToList())
			{
				if (gpKey.Key == gradingPoint.Key.Key || isRemoving)
				{
					isRemoving = true;
					removedCount++;
					clockwiseOrderedGpKeys.Remove(gpKey);
				}
				if (removedCount >= 3)
				{
					break;
				}
			}
		}
		IEnumerable<ITableItemGradingPointViewModel> gradingPoints = tableItemFabricPieceViewModel.GetGradingPoints();
		// The lookup is deferred, and a key with no matching point in the piece yields null in the
		// result.
		return clockwiseOrderedGpKeys.Select((Key16 clockwiseOrderedGpKey) => gradingPoints.FirstOrDefault((ITableItemGradingPointViewModel itm) => itm.Key.Equals(clockwiseOrderedGpKey)));
	}

	/// <summary>
	/// Returns true for marks and for first or last points; an inner line point qualifies when its
	/// previous or next shape line is mirrored over the origin.
	/// </summary>
	private bool IsPrevOrNextMirrored(ITableItemGradingPointViewModel gradingPointViewModel)
	{
		IShapeSizeDataViewModel selectedShapeSizeDataViewModel = gradingPointViewModel.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel;
		ITableItemRefPositionInfoBaseViewModel positionInfo = gradingPointViewModel.GetRefPositionInfoBaseVm(selectedShapeSizeDataViewModel);
		if (positionInfo.IsShapeMark)
		{
			return true;
		}
		if (IsFirstGradingPoint(gradingPointViewModel) || IsLastGradingPoint(gradingPointViewModel))
		{
			return true;
		}
		// A position info that is not a mark is cast to a shape line here.
		ITableItemShapeLineViewModel tableItemShapeLineViewModel = (ITableItemShapeLineViewModel)positionInfo;
		if (!Shaping.SingleShapeBusinessBaseInternal.IsPreviousOrNextShapeLineMirroredOverOrigin(tableItemShapeLineViewModel, isNextShape: true) && !Shaping.SingleShapeBusinessBaseInternal.IsPreviousOrNextShapeLineMirroredOverOrigin(tableItemShapeLineViewModel, isNextShape: false))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Collects the points tied directly to one point in one direction. These are the other ends of
	/// its dimensionings in that direction, its Position and Mirror partners, and, when the point
	/// is fixed on that axis for all sizes, every other point of the piece fixed the same way. The
	/// HashSet drops duplicates.
	/// </summary>
	private HashSet<ITableItemGradingPointViewModel> GetNewDependendPoints(ITableItemGradingPointViewModel currentSourceGradingpoint, bool isHorizontal)
	{
		HashSet<ITableItemGradingPointViewModel> dependentPoints = new HashSet<ITableItemGradingPointViewModel>();
		// Only dimensionings whose IsHorizontal equals the requested direction are followed, and
		// ToList copies them first.
		foreach (ITableItemDimensioningViewModel dimensioning in (from d in GetDimensionings(currentSourceGradingpoint)
			where d.IsHorizontal == isHorizontal
			select d).ToList())
		{
			foreach (IConcreteDimensioningViewModel concreteDimensioning in dimensioning.ConcreteDimensioningCollection)
			{
				// Example: a concrete dimensioning from this point to P adds P, and one from P to
				// this point adds P as well.
				if (concreteDimensioning.StartGradingPointKey.Key == currentSourceGradingpoint.Key.Key)
				{
					dependentPoints.Add(concreteDimensioning.EndGradingPointViewModel);
				}
				else if (concreteDimensioning.EndGradingPointKey.Key == currentSourceGradingpoint.Key.Key)
				{
					dependentPoints.Add(concreteDimensioning.StartGradingPointViewModel);
				}
			}
		}
		IGradingPointDependencyViewModel[] dependencies = currentSourceGradingpoint.GradingPointDependenciesCollection.ToArray();
		foreach (IGradingPointDependencyViewModel dependency in dependencies)
		{
			// For Position dependencies, isHorizontal true matches any orientation other than
			// OnHorizontalAxis; for example, OnVerticalAxis counts as horizontal and
			// OnHorizontalAxis as vertical.
			if (dependency.Kind == GradingPointDependendyKind.Position && (dependency.Orientation != GradingPointDependencyOrientation.OnHorizontalAxis) == isHorizontal)
			{
				dependentPoints.Add(dependency.KindPositionGradingPointViewModel);
			}
			// Mirror dependencies use a different mapping: isHorizontal true matches any
			// orientation other than OnVerticalAxis, so here OnHorizontalAxis counts as
			// horizontal.
			if (dependency.Kind == GradingPointDependendyKind.Mirror && ((dependency.Orientation != GradingPointDependencyOrientation.OnVerticalAxis) ? true : false) == isHorizontal)
			{
				dependentPoints.Add(dependency.KindMirrorGradingPointMirroredViewModel);
			}
		}
		IShapeSizeDataViewModel selectedShapeSizeDataViewModel = currentSourceGradingpoint.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel;
		// Example: with isHorizontal true and this point fixed in X for all sizes, every other
		// X-fixed point of the piece is added; if this point is not fixed, none are.
		if (isHorizontal)
		{
			if (currentSourceGradingpoint.GetRefPositionInfoBaseVm(selectedShapeSizeDataViewModel).IsAbsolutePositionXFixedAllSizes)
			{
				foreach (ITableItemGradingPointViewModel fixedPoint in from gp in currentSourceGradingpoint.FabricPieceViewModel.GetGradingPoints()
					where gp != currentSourceGradingpoint && gp.GetRefPositionInfoBaseVm(selectedShapeSizeDataViewModel).IsAbsolutePositionXFixedAllSizes
					select gp)
				{
					dependentPoints.Add(fixedPoint);
				}
			}
		}
		else if (currentSourceGradingpoint.GetRefPositionInfoBaseVm(selectedShapeSizeDataViewModel).IsAbsolutePositionYFixedAllSizes)
		{
			foreach (ITableItemGradingPointViewModel fixedPoint in from gp in currentSourceGradingpoint.FabricPieceViewModel.GetGradingPoints()
				where gp != currentSourceGradingpoint && gp.GetRefPositionInfoBaseVm(selectedShapeSizeDataViewModel).IsAbsolutePositionYFixedAllSizes
				select gp)
			{
				dependentPoints.Add(fixedPoint);
			}
		}
		return dependentPoints;
	}

	/// <summary>
	/// Mirrors a mark by creating a new grading point in the same fabric piece and, in every single
	/// shape, a new mark for it that copies the source mark with its X offsets negated. The mirror
	/// dependency is set before the marks are made, and the shapes are refreshed at the end when
	/// withUpdate is true.
	/// </summary>
	private bool MirrorGradingPointMark(ITableItemGradingPointViewModel tableItemGradingPointViewModel, bool withUpdate = true)
	{
		ITableGradingPointViewModel tableGradingPointViewModel = tableItemGradingPointViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel;
		ITableItemRefGradingPoint tableItemRefGradingPoint = tableGradingPointViewModel.CreateItem();
		tableItemRefGradingPoint.FabricPieceKey = tableItemGradingPointViewModel.FabricPieceKey;
		ITableItemGradingPointViewModel tableItemGradingPointViewModel2 = tableGradingPointViewModel.AddItem(tableItemRefGradingPoint);
		SetGradingPointMirroring(tableItemGradingPointViewModel, tableItemGradingPointViewModel2, withUpdate: false, GradingPointDependencyOrientation.OnVerticalAxis);
		foreach (ISingleShapeDataViewModel singleShapeViewModel in tableItemGradingPointViewModel.FabricPieceViewModel.GetSingleShapeViewModels())
		{
			ITableShapeMarkViewModel tableShapeMarkViewModel = singleShapeViewModel.TableShapeMarkViewModel;
			// First throws if a single shape has no mark for the source point.
			ITableItemShapeMarkViewModel tableItemShapeMarkViewModel = singleShapeViewModel.TableShapeMarkViewModel.Items.First((ITableItemShapeMarkViewModel sm) => sm.TableItemGradingPointViewModel == tableItemGradingPointViewModel);
			ITableItemRefShapeMark tableItemRefShapeMark = tableShapeMarkViewModel.CreateItem();
			tableItemRefShapeMark.GradingPointKey = ((ITableItemRefBase)tableItemRefGradingPoint).Key;
			// Example: a unit offset of (3.5, 2) becomes (-3.5, 2); Y is kept.
			tableItemRefShapeMark.OffsetInUnitAtShapeLine = new Position<double>(0.0 - tableItemShapeMarkViewModel.OffsetInUnitAtShapeLine.X, tableItemShapeMarkViewModel.OffsetInUnitAtShapeLine.Y);
			tableItemRefShapeMark.SetAndMoveTargetPoint(tableItemRefShapeMark.OffsetInUnitAtShapeLine, false, false);
			tableItemRefShapeMark.Alignment = tableItemShapeMarkViewModel.DataItem.Alignment;
			tableItemRefShapeMark.ZIndex = tableItemShapeMarkViewModel.ZIndex;
			// Stitch offsets are negated on X the same way, while alignment and Z index are copied
			// unchanged.
			tableItemRefShapeMark.OffsetInStitchesAtShapeLine = new Position<int>(0 - tableItemShapeMarkViewModel.DataItem.OffsetInStitchesAtShapeLine.X, tableItemShapeMarkViewModel.DataItem.OffsetInStitchesAtShapeLine.Y);
			tableShapeMarkViewModel.AddItem(tableItemRefShapeMark);
		}
		if (withUpdate)
		{
			ISingleShapeDataViewModel[] singleShapeViewModels = tableItemGradingPointViewModel.FabricPieceViewModel.GetSingleShapeViewModels().ToArray();
			foreach (ISingleShapeDataViewModel singleShape in singleShapeViewModels)
			{
				Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(singleShape /* referencingToPointsAndDimensionings: true, clone: true, fromGradingPointSetOrigin: false, null - other version: no such update options here */);
			}
		}
		// Returns true whenever nothing above throws.
		return true;
	}

	/// <summary>
	/// Breadth-first search over GetNewDependendPoints. dependentPoints is both the queue and the
	/// result, expandedPoints counts the entries already processed, and the loop ends once every
	/// listed point has been expanded. Ties are followed in one direction only, without groups.
	/// </summary>
	internal List<ITableItemGradingPointViewModel> GetAllDependentGradingPoints(ITableItemGradingPointViewModel sourceGradingPoint, bool isHorizontal = false)
	{
		List<ITableItemGradingPointViewModel> dependentPoints = new List<ITableItemGradingPointViewModel> { sourceGradingPoint };
		List<ITableItemGradingPointViewModel> expandedPoints = new List<ITableItemGradingPointViewModel>();
		int nextIndex = 0;
		while (expandedPoints.Count < dependentPoints.Count)
		{
			if (nextIndex + 1 > dependentPoints.Count)
			{
				break;
			}
			ITableItemGradingPointViewModel currentPoint = dependentPoints[nextIndex];
			expandedPoints.Add(currentPoint);
			foreach (ITableItemGradingPointViewModel newDependendPoint in GetNewDependendPoints(currentPoint, isHorizontal))
			{
				// Contains keeps each point once, so cycles end the search. Example: if S is tied
				// to A, A to B and B back to S, the result holds A and B once each.
				if (!dependentPoints.Contains(newDependendPoint))
				{
					dependentPoints.Add(newDependendPoint);
				}
			}
			nextIndex++;
		}
		// The source is removed, so only the points reached from it remain.
		dependentPoints.Remove(sourceGradingPoint);
		return dependentPoints;
	}

	/// <summary>
	/// Same breadth-first search as GetAllDependentGradingPoints, except that each step also pulls
	/// in group members. The two dictionaries live for one call and are shared by all of its steps.
	/// </summary>
	internal List<ITableItemGradingPointViewModel> GetAllDependentGradingPointsWithGrouping(ITableItemGradingPointViewModel sourceGradingPoint, bool isHorizontal)
	{
		List<ITableItemGradingPointViewModel> dependentPoints = new List<ITableItemGradingPointViewModel> { sourceGradingPoint };
		List<ITableItemGradingPointViewModel> expandedPoints = new List<ITableItemGradingPointViewModel>();
		// Caches, per group key, whether that group has an internal dependency in this direction.
		Dictionary<ushort, bool> internalGroupingDependency = new Dictionary<ushort, bool>();
		// Maps a group key to the groups that pulled its members in, so two groups do not keep
		// adding each other.
		Dictionary<ushort, List<ushort>> groupToGroupCallHistory = new Dictionary<ushort, List<ushort>>();
		int nextIndex = 0;
		while (expandedPoints.Count < dependentPoints.Count)
		{
			if (nextIndex + 1 > dependentPoints.Count)
			{
				break;
			}
			ITableItemGradingPointViewModel currentPoint = dependentPoints[nextIndex];
			expandedPoints.Add(currentPoint);
			foreach (ITableItemGradingPointViewModel newDependentPointsWithGrouping in GetNewDependentPointsWithGrouping(currentPoint, isHorizontal, internalGroupingDependency, groupToGroupCallHistory))
			{
				if (!dependentPoints.Contains(newDependentPointsWithGrouping))
				{
					dependentPoints.Add(newDependentPointsWithGrouping);
				}
			}
			nextIndex++;
		}
		dependentPoints.Remove(sourceGradingPoint);
		return dependentPoints;
	}

	/// <summary>
	/// One step of the grouped search for one point. It follows the dimensionings and Position
	/// dependencies of the point, or of all members of its group when the group depends on itself
	/// in this direction. It then adds Mirror partners, fixed points, the members of an internally
	/// dependent group and members sharing a group position. The set starts with the point itself.
	/// </summary>
	private HashSet<ITableItemGradingPointViewModel> GetNewDependentPointsWithGrouping(ITableItemGradingPointViewModel singleSourceGradingPoint, bool isHorizontal, Dictionary<ushort, bool> internalGroupingDependency, Dictionary<ushort, List<ushort>> groupToGroupCallHistory)
	{
		HashSet<ITableItemGradingPointViewModel> dependentPoints = new HashSet<ITableItemGradingPointViewModel> { singleSourceGradingPoint };
		ITableItemGradingPointGroupingViewModel gradingPointGroup = singleSourceGradingPoint.GetGradingPointGroupingViewModel();
		// Example: if the point's group has no internal dependency, only the point's own ties are
		// followed; if it has one, the ties of every member are followed.
		List<ITableItemGradingPointViewModel> pointsToFollow = ((gradingPointGroup == null || !HasGroupInternalDependency(gradingPointGroup, isHorizontal)) ? new List<ITableItemGradingPointViewModel> { singleSourceGradingPoint } : gradingPointGroup.GradingPointCollection.ToList());
		foreach (ITableItemGradingPointViewModel point in pointsToFollow)
		{
			foreach (ITableItemDimensioningViewModel dimensioning in (from d in GetDimensionings(point)
				where d.IsHorizontal == isHorizontal
				select d).ToList())
			{
				foreach (IConcreteDimensioningViewModel concreteDimensioningViewModel in dimensioning.ConcreteDimensioningCollection)
				{
					if (concreteDimensioningViewModel.StartGradingPointKey.Key == point.Key.Key || concreteDimensioningViewModel.EndGradingPointKey.Key == point.Key.Key)
					{
						// Picks the end of the concrete dimensioning that is not the current
						// point.
						ITableItemGradingPointViewModel otherEndPoint = ((concreteDimensioningViewModel.StartGradingPointKey.Key == point.Key.Key) ? concreteDimensioningViewModel.EndGradingPointViewModel : concreteDimensioningViewModel.StartGradingPointViewModel);
						ITableItemGradingPointGroupingViewModel otherGroup = otherEndPoint.GetGradingPointGroupingViewModel();
						// When both the current point's group and the other end's group exist, the
						// whole other group is added; otherwise only the other end is.
						if (gradingPointGroup != null && otherGroup != null)
						{
							// Adds the other group H for the current group G only if G was not
							// itself pulled in by H, and records that H was reached from G.
							// Example: once G pulls H in, a later step from a point of H will not
							// pull G's members back in through this path.
							if (!groupToGroupCallHistory.ContainsKey(gradingPointGroup.Key.Key) || !groupToGroupCallHistory[gradingPointGroup.Key.Key].Contains(otherGroup.Key.Key))
							{
								if (groupToGroupCallHistory.ContainsKey(otherGroup.Key.Key))
								{
									groupToGroupCallHistory[otherGroup.Key.Key].Add(gradingPointGroup.Key.Key);
								}
								else
								{
									groupToGroupCallHistory.Add(otherGroup.Key.Key, new List<ushort> { gradingPointGroup.Key.Key });
								}
								foreach (ITableItemGradingPointViewModel groupMember in otherGroup.GradingPointCollection)
								{
									dependentPoints.Add(groupMember);
								}
							}
						}
						else
						{
							dependentPoints.Add(otherEndPoint);
						}
					}
				}
			}
			// Position dependencies use the same orientation mapping as GetNewDependendPoints and
			// the same group handling as the dimensionings above; a dependency without a partner
			// view model is skipped.
			foreach (IGradingPointDependencyViewModel dependency in point.GradingPointDependenciesCollection)
			{
				if (dependency.Kind == GradingPointDependendyKind.Position && (dependency.Orientation != GradingPointDependencyOrientation.OnHorizontalAxis) == isHorizontal)
				{
					ITableItemGradingPointViewModel kindPositionGradingPointViewModel = dependency.KindPositionGradingPointViewModel;
					if (kindPositionGradingPointViewModel != null)
					{
						ITableItemGradingPointGroupingViewModel otherGroup = kindPositionGradingPointViewModel.GetGradingPointGroupingViewModel();
						if (gradingPointGroup != null && otherGroup != null)
						{
							if (!groupToGroupCallHistory.ContainsKey(gradingPointGroup.Key.Key) || !groupToGroupCallHistory[gradingPointGroup.Key.Key].Contains(otherGroup.Key.Key))
							{
								if (groupToGroupCallHistory.ContainsKey(otherGroup.Key.Key))
								{
									groupToGroupCallHistory[otherGroup.Key.Key].Add(gradingPointGroup.Key.Key);
								}
								else
								{
									groupToGroupCallHistory.Add(otherGroup.Key.Key, new List<ushort> { gradingPointGroup.Key.Key });
								}
								foreach (ITableItemGradingPointViewModel groupMember in otherGroup.GradingPointCollection)
								{
									dependentPoints.Add(groupMember);
								}
							}
						}
						else
						{
							dependentPoints.Add(kindPositionGradingPointViewModel);
						}
					}
				}
			}
		}
		// Mirror partners are taken from the single point only, not from its group, with
		// isHorizontal true matching any orientation other than OnVerticalAxis.
		foreach (IGradingPointDependencyViewModel dependency in singleSourceGradingPoint.GradingPointDependenciesCollection)
		{
			if (dependency.Kind == GradingPointDependendyKind.Mirror && ((dependency.Orientation != GradingPointDependencyOrientation.OnVerticalAxis) ? true : false) == isHorizontal)
			{
				ITableItemGradingPointViewModel kindMirrorGradingPointMirroredViewModel = dependency.KindMirrorGradingPointMirroredViewModel;
				dependentPoints.Add(kindMirrorGradingPointMirroredViewModel);
			}
		}
		// Handles points fixed for all sizes as GetNewDependendPoints does.
		IShapeSizeDataViewModel selectedShapeSizeDataViewModel = singleSourceGradingPoint.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel;
		if (isHorizontal)
		{
			if (singleSourceGradingPoint.GetRefPositionInfoBaseVm(selectedShapeSizeDataViewModel).IsAbsolutePositionXFixedAllSizes)
			{
				foreach (ITableItemGradingPointViewModel fixedPoint in from gp in singleSourceGradingPoint.FabricPieceViewModel.GetGradingPoints()
					where gp != singleSourceGradingPoint && gp.GetRefPositionInfoBaseVm(selectedShapeSizeDataViewModel).IsAbsolutePositionXFixedAllSizes
					select gp)
				{
					dependentPoints.Add(fixedPoint);
				}
			}
		}
		else if (singleSourceGradingPoint.GetRefPositionInfoBaseVm(selectedShapeSizeDataViewModel).IsAbsolutePositionYFixedAllSizes)
		{
			foreach (ITableItemGradingPointViewModel fixedPoint in from gp in singleSourceGradingPoint.FabricPieceViewModel.GetGradingPoints()
				where gp != singleSourceGradingPoint && gp.GetRefPositionInfoBaseVm(selectedShapeSizeDataViewModel).IsAbsolutePositionYFixedAllSizes
				select gp)
			{
				dependentPoints.Add(fixedPoint);
			}
		}
		// When the source's fixed direction in the current size covers this direction, every point
		// of the piece whose fixed direction covers it too is added. Example: with isHorizontal
		// true and the source Horizontal or Both, the points that are Horizontal or Both are
		// added, the source among them; a Vertical source adds none here.
		FixedDirectionType sourceFixedDirection = GetFixedDirectionInCurrentSize(singleSourceGradingPoint);
		if (sourceFixedDirection == FixedDirectionType.Both || sourceFixedDirection == (isHorizontal ? FixedDirectionType.Horizontal : FixedDirectionType.Vertical))
		{
			foreach (ITableItemGradingPointViewModel gradingPoint in singleSourceGradingPoint.FabricPieceViewModel.GetGradingPoints())
			{
				FixedDirectionType pointFixedDirection = GetFixedDirectionInCurrentSize(gradingPoint);
				if (pointFixedDirection == FixedDirectionType.Both || pointFixedDirection == (isHorizontal ? FixedDirectionType.Horizontal : FixedDirectionType.Vertical))
				{
					dependentPoints.Add(gradingPoint);
				}
			}
		}
		// The group's internal dependency is computed once per group and call, then cached.
		if (gradingPointGroup != null)
		{
			bool hasInternalDependency;
			if (internalGroupingDependency.ContainsKey(gradingPointGroup.Key.Key))
			{
				hasInternalDependency = internalGroupingDependency[gradingPointGroup.Key.Key];
			}
			else
			{
				hasInternalDependency = HasGroupInternalDependency(gradingPointGroup, isHorizontal);
				internalGroupingDependency.Add(gradingPointGroup.Key.Key, hasInternalDependency);
			}
			// If the group depends on itself, all of its members join the set.
			if (hasInternalDependency)
			{
				foreach (ITableItemGradingPointViewModel groupMember in gradingPointGroup.GradingPointCollection)
				{
					dependentPoints.Add(groupMember);
				}
			}
		}
		// Widens the set by group position. ToList fixes the grouped points found so far, so
		// members added in this last step are not widened in turn.
		IEnumerable<ITableItemGradingPointViewModel> groupedPoints = from gp in dependentPoints.ToList()
			where gp.IsGrouped
			select gp;
		foreach (ITableItemGradingPointViewModel groupedPoint in groupedPoints)
		{
			ITableItemGradingPointGroupingViewModel pointGroup = groupedPoint.GetGradingPointGroupingViewModel();
			if (pointGroup == null)
			{
				continue;
			}
			// Every size is checked, so equal group positions in any one size are enough.
			foreach (IShapeSizeDataViewModel shapeSize in groupedPoint.ShapeCollectionViewModel.ShapeSizeCollection)
			{
				double groupPosition = (isHorizontal ? groupedPoint.GetRefPositionInfoBaseVm(shapeSize).GroupPositionInPercentage.X : groupedPoint.GetRefPositionInfoBaseVm(shapeSize).GroupPositionInPercentage.Y);
				foreach (ITableItemGradingPointViewModel otherMember in pointGroup.GradingPointCollection)
				{
					if (otherMember != groupedPoint && !dependentPoints.Contains(otherMember))
					{
						double memberGroupPosition = (isHorizontal ? otherMember.GetRefPositionInfoBaseVm(shapeSize).GroupPositionInPercentage.X : otherMember.GetRefPositionInfoBaseVm(shapeSize).GroupPositionInPercentage.Y);
						// Positions count as equal when they differ by less than 1E-07. Example:
						// 25 and 25.00000005 percent match, while 25 and 25.001 do not.
						if (Math.Abs(groupPosition - memberGroupPosition) < 1E-07)
						{
							dependentPoints.Add(otherMember);
						}
					}
				}
			}
		}
		return dependentPoints;
	}

	/// <summary>
	/// Tells whether any member of a group is tied, directly or through other points, to another
	/// member in one direction. A null group gives false.
	/// </summary>
	private bool HasGroupInternalDependency(ITableItemGradingPointGroupingViewModel group, bool isHorizontal)
	{
		if (group == null)
		{
			return false;
		}
		bool result = false;
		foreach (ITableItemGradingPointViewModel gradingPoint in group.GradingPointCollection)
		{
			// Members with no Axis, Position or Mirror dependency and no dimensioning are skipped
			// without running the search.
			if (!gradingPoint.HasAxisDependency && !gradingPoint.HasPositionDependency && !gradingPoint.HasMirroringDependency && GetDimensionings(gradingPoint).Count <= 0)
			{
				continue;
			}
			// GetAllDependentGradingPoints leaves the member out of its own result, so only ties
			// to other members count.
			foreach (ITableItemGradingPointViewModel allDependentGradingPoint in GetAllDependentGradingPoints(gradingPoint, isHorizontal))
			{
				if (group.GradingPointCollection.Contains(allDependentGradingPoint))
				{
					result = true;
					break;
				}
			}
			if (result)
			{
				break;
			}
		}
		return result;
	}
}
