/*
 * Keeps mirrored grading elements of one shape consistent: it recomputes the positions of partners
 * reflected across an axis and spreads the fixed-for-all-sizes flags along mirror groups. The X
 * and Y helpers compute the mirrored target distance under the fabric piece's rotation angle. If
 * the partner already sits there, they only copy the fixed flag; otherwise they move it. The
 * SetMirrowedX and SetMirrowedY wrappers create the shared processedGpAndDirection list, run an
 * internal pass and reset the list to null. The X passes shown feed the origin's axis mirror,
 * last-line pairing and dependencies to handlers that collect dependent grading points, OR-ing
 * each step's changed result.
 */
using Phx.Components.Business.Extensions;
using Phx.Components.Business.Grading;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
namespace Phx.Components.Business
{
    internal partial class SingleShapeBusinessForGrading : SingleShapeBusinessBase, ISingleShapeBusinessForGrading
    {

        /// <summary>
        /// Проверить и выставить зеркальные позиции.
        /// </summary>
        private static bool ProcessMirroredY(ITableItemRefPositionInfoBaseViewModel originGraLineInf, ITableItemRefPositionInfoBaseViewModel targetGraLineInf,
            double distanceToXAxis, int rotationAngle, ITableItemRefPositionInfoBaseViewModel axisGraLineInf = null)
        {
            // Returns true when the target moved or newly received the Y fixed-for-all-sizes flag;
            // a target that already has that flag is left untouched and yields false.
            bool result = false;
            //если цель является фиксированной, значит координаты не нужно менять
            if (targetGraLineInf.IsAbsolutePositionYFixedAllSizes)
                return false;
            // Snapshot of the target position before moving, compared afterwards to decide whether
            // the move changed anything.
            var previousPosition = new Position<double>(targetGraLineInf.TargetPositionInCm.X, targetGraLineInf.TargetPositionInCm.Y);

            // Если TargetGraLineInf не был еще перемещен, а OriginGraLineInf уже был перемещен, то зеркалим по исходному положению
            if (originGraLineInf.IsAbsolutePositionYMovedInternal ||
                (HelpingMethods.EqualPosition(targetGraLineInf.LastAbsolutePositionInCm.X, 0) && HelpingMethods.EqualPosition(targetGraLineInf.LastAbsolutePositionInCm.Y, 0)))
            {
                // Taken when the origin was itself moved in this pass, or when the target's last
                // absolute position is (0, 0) within EqualPosition tolerance. The other branch
                // uses the variant that leaves the moved flag alone.
                targetGraLineInf.DataItem.SetVerticalTargetPosAgainstHorizontalAxis(distanceToXAxis, rotationAngle, false);
            }
            else
            {
                targetGraLineInf.DataItem.SetVerticalTargetPosAgainstHorizontalAxisWithoutMovedFlag(distanceToXAxis, rotationAngle);
            }

            // A difference on either coordinate beyond the EqualPosition tolerance counts as a
            // change.
            if (!(HelpingMethods.EqualPosition(targetGraLineInf.TargetPositionInCm.Y, previousPosition.Y) &&
                  HelpingMethods.EqualPosition(targetGraLineInf.TargetPositionInCm.X, previousPosition.X)))
                result = true;

            // Fixing flows from origin to target. With an axis, both origin and axis must be
            // fixed; without one, a fixed origin suffices. Setting the flag counts as a change
            // even when the position did not move.
            if (axisGraLineInf != null)
            {
                if (originGraLineInf.IsAbsolutePositionYFixedAllSizes && axisGraLineInf.IsAbsolutePositionYFixedAllSizes)
                {
                    targetGraLineInf.IsAbsolutePositionYFixedAllSizes = true;
                    result = true;
                }
            }
            else
            {
                if (originGraLineInf.IsAbsolutePositionYFixedAllSizes)
                {
                    targetGraLineInf.IsAbsolutePositionYFixedAllSizes = true;
                    result = true;
                }
            }
            return result;
        }

        //Обработка изменения координаты X
        private bool ProcessMirrowedGradingLineInfoShapeLineX(ITableItemRefPositionInfoBaseViewModel originCalcInf,
            ITableItemRefPositionInfoBaseViewModel partnerCalcInf, ITableItemRefPositionInfoBaseViewModel axisCalcInf = null)
        {
            if (originCalcInf == null || partnerCalcInf == null)
                return false;
            // All distances are measured to the vertical axis under the piece's rotation angle, so
            // origin, axis and partner are compared in the same rotated frame.
            var angle = SingleShapeDataViewModel.FabricPieceViewModel.RotationAngle;
            var originShLineDistToWorkAx =
                originCalcInf.DataItem.TargetPositionInCm.GetAngledDistanceToVerticalAxis(angle);
            if (axisCalcInf != null)
            {
                var axShLineDistToWorkAx = axisCalcInf.DataItem.TargetPositionInCm.GetAngledDistanceToVerticalAxis(angle);
                // Reflects the origin across the axis as axis + (axis − origin). Example: an axis
                // at 10 cm and an origin at 4 cm give 16 cm. Without an axis, the partner is
                // expected at the origin's own distance.
                originShLineDistToWorkAx = axShLineDistToWorkAx - originShLineDistToWorkAx + axShLineDistToWorkAx;
            }
            var partnerDistance = partnerCalcInf.DataItem.TargetPositionInCm.GetAngledDistanceToVerticalAxis(angle);
            var isPositionIsEqual = HelpingMethods.EqualPosition(partnerDistance, originShLineDistToWorkAx);
            // The partner already sits at the mirrored distance, so no movement is needed; only
            // the X fixed flag may still have to be copied from origin to partner.
            if (isPositionIsEqual)
            {
                if (partnerCalcInf.IsAbsolutePositionXFixedAllSizes != originCalcInf.IsAbsolutePositionXFixedAllSizes)
                {
                    // A missing axis counts as fixed, so for axis-less mirrors the flag is copied
                    // as soon as the origin is fixed.
                    var isAxisFixed = axisCalcInf == null || axisCalcInf.IsAbsolutePositionXFixedAllSizes;
                    if (isAxisFixed)
                    {
                        if (originCalcInf.IsAbsolutePositionXFixedAllSizes)
                        {
                            // First throws if no grading point of the piece has the origin's or
                            // partner's key, so both keys must exist on this fabric piece.
                            var gpOrigin = SingleShapeDataViewModel.FabricPieceViewModel.GetGradingPoints()
                                .First(g => g.Key.Key == originCalcInf.GradingPointKey.Key);
                            var gpTarget = SingleShapeDataViewModel.FabricPieceViewModel.GetGradingPoints()
                                .First(g => g.Key.Key == partnerCalcInf.GradingPointKey.Key);

                            // Origin and partner in the same grouping are left as they are and
                            // report no change.
                            if (gpOrigin.IsGrouped && gpTarget.IsGrouped && gpOrigin.GetGradingPointGroupingViewModel() ==
                                gpTarget.GetGradingPointGroupingViewModel())
                                return false;
                            partnerCalcInf.IsAbsolutePositionXFixedAllSizes = true;
                            return true;
                        }
                    }
                }
                // Reached when the flags already agree, the axis is not fixed, or only the partner
                // is fixed, so fixing never flows from partner back to origin.
                return false;
            }
            // The partner is off the mirrored distance, so the computed target distance, the angle
            // and the axis go to ProcessMirroredX to move it.
            return ProcessMirroredX(originCalcInf, partnerCalcInf, originShLineDistToWorkAx, angle, axisCalcInf);
        }

        //Обработка изменения координаты Y
        private bool ProcessMirrowedGradingLineInfoShapeLineY(ITableItemRefPositionInfoBaseViewModel originCalcInf,
            ITableItemRefPositionInfoBaseViewModel partnerCalcInf, ITableItemRefPositionInfoBaseViewModel axisCalcInf)
        {
            if (originCalcInf == null || partnerCalcInf == null)
                return false;
            // Same flow as the X variant but with distances to the horizontal axis and Y flags.
            // Unlike X, the axis parameter has no default, so callers pass it explicitly, possibly
            // null.
            var angle = SingleShapeDataViewModel.FabricPieceViewModel.RotationAngle;
            var originShLineDistToWorkAx =
                originCalcInf.DataItem.TargetPositionInCm.GetAngledDistanceToHorizontalAxis(angle);
            if (axisCalcInf != null)
            {
                var axShLineDistToWorkAx =
                    axisCalcInf.DataItem.TargetPositionInCm.GetAngledDistanceToHorizontalAxis(angle);
                // Example: an axis at 3 cm and an origin at 5 cm give a target at 3 − 5 + 3 = 1
                // cm.
                originShLineDistToWorkAx = axShLineDistToWorkAx - originShLineDistToWorkAx + axShLineDistToWorkAx;
            }
            var partnerDistance = partnerCalcInf.DataItem.TargetPositionInCm.GetAngledDistanceToHorizontalAxis(angle);
            var isPositionIsEqual = HelpingMethods.EqualPosition(partnerDistance, originShLineDistToWorkAx);
            if (isPositionIsEqual)
            {
                // The Y fixed flag is copied only from a fixed origin to an unfixed partner, and
                // only when the axis is fixed or absent.
                if (partnerCalcInf.IsAbsolutePositionYFixedAllSizes != originCalcInf.IsAbsolutePositionYFixedAllSizes)
                {
                    var isAxisFixed = axisCalcInf == null || axisCalcInf.IsAbsolutePositionYFixedAllSizes;
                    if (isAxisFixed)
                    {
                        if (originCalcInf.IsAbsolutePositionYFixedAllSizes)
                        {
                            var gpOrigin = SingleShapeDataViewModel.FabricPieceViewModel.GetGradingPoints()
                                .First(g => g.Key.Key == originCalcInf.GradingPointKey.Key);
                            var gpTarget = SingleShapeDataViewModel.FabricPieceViewModel.GetGradingPoints()
                                .First(g => g.Key.Key == partnerCalcInf.GradingPointKey.Key);

                            if (gpOrigin.IsGrouped && gpTarget.IsGrouped && gpOrigin.GetGradingPointGroupingViewModel() ==
                                gpTarget.GetGradingPointGroupingViewModel())
                                return false;
                            partnerCalcInf.IsAbsolutePositionYFixedAllSizes = true;
                            return true;
                        }
                    }
                }

                return false;
            }
            // ProcessMirroredY moves the partner and then applies the Y fixing rules described
            // there.
            return ProcessMirroredY(originCalcInf, partnerCalcInf, originShLineDistToWorkAx, angle, axisCalcInf);
        }

        private void SetFixForGradingLineInfo(ITableItemGradingPointViewModel gpSource, bool horizontal)
        {
            // A null grading point is ignored, so optional mirror or axis points can be passed
            // without checking.
            if (gpSource == null)
                return;
            var gradingLineInfo = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(gpSource, SingleShapeDataViewModel);
            // horizontal selects the X flag, otherwise the Y flag; the flag is only ever set to
            // true, never cleared.
            if (horizontal)
                gradingLineInfo.IsAbsolutePositionXFixedAllSizes = true;
            else
                gradingLineInfo.IsAbsolutePositionYFixedAllSizes = true;
        }

        //Установка флагов точности (для тех случаев, когда оригинал и зеркальный элемент не подсвечены и являются фиксированными, а ось нет
        private void SetFixForLocalMirrorings(ITableItemGradingPointViewModel gp, bool horizontal)
        {
            // Only mirror dependencies are considered; an empty list ends the method early.
            var gpDeps = gp.GradingPointDependenciesCollection.Where(itm => itm.Kind == GradingPointDependendyKind.Mirror).ToList();
            if (!gpDeps.Any())
                return;
            foreach (var dep in gpDeps)
            {
                // Mirrors on the vertical origin axis are not handled by this counting.
                if (dep.IsMirroredOnVerticalOriginAxis)
                    continue;
                // Because && binds tighter than ||, a Y pass (horizontal false) skips
                // OnVerticalAxis dependencies and an X pass skips OnHorizontalAxis ones.
                if (!horizontal && dep.Orientation == GradingPointDependencyOrientation.OnVerticalAxis ||
                    horizontal && dep.Orientation == GradingPointDependencyOrientation.OnHorizontalAxis)
                    continue;
                var gpOrigin = gp;
                var gpTarget = dep.KindMirrorGradingPointMirroredViewModel;
                var gpAxis = dep.KindMirrorGradingPointAxisViewModel;
                // Counts how many of origin, mirrored target and axis are fixed on the chosen
                // coordinate, from 0 to 3.
                var fixed_elements = 0;

                var originCalcInfo = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(gpOrigin, SingleShapeDataViewModel);
                var targetCalcInfo = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(gpTarget, SingleShapeDataViewModel);
                var axisCalcInfo = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(gpAxis, SingleShapeDataViewModel);
                if (horizontal)
                {
                    if (originCalcInfo.IsAbsolutePositionXFixedAllSizes)
                        fixed_elements++;
                    if (targetCalcInfo.IsAbsolutePositionXFixedAllSizes)
                        fixed_elements++;
                    if (axisCalcInfo.IsAbsolutePositionXFixedAllSizes)
                        fixed_elements++;
                }
                else
                {
                    if (originCalcInfo.IsAbsolutePositionYFixedAllSizes)
                        fixed_elements++;
                    if (targetCalcInfo.IsAbsolutePositionYFixedAllSizes)
                        fixed_elements++;
                    if (axisCalcInfo.IsAbsolutePositionYFixedAllSizes)
                        fixed_elements++;
                }
                // Exactly two fixed out of three also fixes the third. For example, a fixed origin
                // and target with a free axis fix the axis. With 0, 1 or 3 fixed, nothing changes.
                if (fixed_elements == 2)
                {
                    SetFixForGradingLineInfo(gpOrigin, horizontal);
                    SetFixForGradingLineInfo(gpTarget, horizontal);
                    SetFixForGradingLineInfo(gpAxis, horizontal);
                }
            }
        }

        private bool SetMirrowedX(ITableItemShapeMarkViewModel shapeMark)
        {
            // The internal pass appends to this field, so it must exist before the call. It is
            // reset to null afterwards so the next wrapper call starts with a fresh list.
            processedGpAndDirection = new List<Tuple<ITableItemGradingPointViewModel, bool>>();
            bool result = SetMirrowedXInternal(shapeMark);
            processedGpAndDirection = null;
            return result;
        }

        private bool SetMirrowedX(ITableItemShapeLineViewModel originShapeLine)
        {
            // Same list lifecycle as the shape-mark overload.
            processedGpAndDirection = new List<Tuple<ITableItemGradingPointViewModel, bool>>();
            bool result = SetMirrowedXInternal(originShapeLine);
            processedGpAndDirection = null;
            return result;
        }

        private bool SetMirrowedXInternal(ITableItemShapeLineViewModel tableItemRefShapeLine)
        {
            var result = false;
            // The half opposite the line's main-line half; its last line is the counterpart looked
            // up further down.
            var lineLocation = tableItemRefShapeLine.LineLocationForMainLine == LineLocation.LeftHalf
                ? LineLocation.RightHalf
                : LineLocation.LeftHalf;
            var shapeElement = tableItemRefShapeLine.ShapeElementDataViewModel.ShapeElementData;
            var table = tableItemRefShapeLine.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable;
            // Last line of the line's own half. Comparing its key with this line's key tells
            // whether the edited line is that last line.
            var pairedShapeLine = shapeElement.GetLastLineCom(table, tableItemRefShapeLine.LineLocationForMainLine, 
                true);
            var isMirroredOnAxis = false;
            var originGp = tableItemRefShapeLine.TableItemGradingPointViewModel;
            if (originGp != null)
                isMirroredOnAxis = originGp.IsMirroredOnVerticalOriginAxis;
            // The origin is recorded paired with true, the same flag passed to every handler in
            // this X pass; a null originGp is recorded as well.
            processedGpAndDirection.Add(new Tuple<ITableItemGradingPointViewModel, bool>(originGp, true));
            // Collects grading points that the handlers below find dependent; they are processed
            // together at the end.
            var currentDependency = new List<ITableItemGradingPointViewModel>();

            // For an origin mirrored on the vertical origin axis, its mirror is updated first,
            // with the base element's origin-mark grading point as the last argument. Whether the
            // mirror is a line or a mark decides which argument slots are filled.
            if (isMirroredOnAxis)
            {
                var originGradingPoint =
                    Shaping.GradingPointBusinessInternal.GetMirroredOnVerticalOriginAxisGradingPoint(originGp);
                var originGradingPointViewModel =
                    Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(originGradingPoint, SingleShapeDataViewModel);
                if (originGradingPointViewModel.IsShapeLine)
                {
                    var shLineOriginMirroredPoint = (ITableItemShapeLineViewModel)originGradingPointViewModel;
                    var isChanged = HandleDependingPosition(tableItemRefShapeLine, shLineOriginMirroredPoint, null,
                        null,
                        true, currentDependency, SingleShapeDataViewModel.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel);
                    result |= isChanged;

                    // Only while updates are not suppressed (IgnoreUpdate is 0). If the mirrored
                    // line is the opposite half's last line and the edited line is not its own
                    // half's last line, the own half's last line is updated from the mirrored
                    // line.
                    if (Shaping.IgnoreUpdate == 0)
                    {
                        var lastCom = shapeElement.GetLastLineCom(table, lineLocation, true);
                        if (lastCom != null && pairedShapeLine.Key.Key != tableItemRefShapeLine.Key.Key && shLineOriginMirroredPoint.Key.Key == lastCom.Key.Key)
                        {
                            var shapeLineAfterlineAfter = SingleShapeDataViewModel.GetShapeLineItemViewModel(pairedShapeLine);
                            isChanged = HandleDependingPosition(shLineOriginMirroredPoint, shapeLineAfterlineAfter, null, null,
                                    true, currentDependency);
                            result |= isChanged;
                        }
                    }
                }
                else
                {
                    var shMarkOriginMirroredPoint = (ITableItemShapeMarkViewModel)originGradingPointViewModel;
                    var isChanged = HandleDependingPosition(tableItemRefShapeLine, null, null, shMarkOriginMirroredPoint,
                        true, currentDependency, SingleShapeDataViewModel.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel);
                    result |= isChanged;
                }
            }

            // When the edited line is its half's last line, the opposite half's last line is
            // updated from it; a missing view model for that line skips the step.
            if (pairedShapeLine.Key.Key == tableItemRefShapeLine.Key.Key && Shaping.IgnoreUpdate == 0)
            {
                var lastCom = shapeElement.GetLastLineCom(table, lineLocation, true);
                var shapeLineAfter = SingleShapeDataViewModel.GetShapeLineItemViewModel(lastCom);
                if (shapeLineAfter != null)
                {
                    var isChanged = HandleDependingPosition(tableItemRefShapeLine, shapeLineAfter, null, null, true, currentDependency);
                    result |= isChanged;
                }
            }

            // Position, mirroring and axis dependencies run in this order, each adding to
            // currentDependency. The non-short-circuit |= lets every step run whatever earlier
            // steps returned.
            if (originGp != null && originGp.HasPositionDependency)
            {
                var isChanged = HandleLocalPositionDependencies(originGp,
                    GradingPointDependencyOrientation.OnVerticalAxis, true, currentDependency);
                result |= isChanged;
            }

            if (originGp != null && originGp.HasMirroringDependency)
            {
                var isChanged = HandleLocalMirrorings(originGp,
                    true, currentDependency);
                result |= isChanged;
            }

            if (originGp != null && originGp.HasAxisDependency)
            {
                var isChanged = HandleAxisDependencies(originGp, true, currentDependency);
                result |= isChanged;
            }

            // Collected dependent grading points are processed last, after all positions above
            // have been set.
            var isChanged1 = ProcessDependingGp(currentDependency, true);
            result |= isChanged1;

            return result;
        }

        private bool SetMirrowedXInternal(ITableItemShapeMarkViewModel shapeMark)
        {
            // Same flow as the shape-line overload but without the half and last-line handling.
            var result = false;
            var isMirroredOnAxis = false;
            var originGp = shapeMark.TableItemGradingPointViewModel;
            if (originGp != null)
                isMirroredOnAxis = originGp.IsMirroredOnVerticalOriginAxis;
            processedGpAndDirection.Add(new Tuple<ITableItemGradingPointViewModel, bool>(originGp, true));
            var currentDependency = new List<ITableItemGradingPointViewModel>();

            if (isMirroredOnAxis)
            {
                var originGradingPoint =
                    Shaping.GradingPointBusinessInternal.GetMirroredOnVerticalOriginAxisGradingPoint(originGp);
                var originGradingPointViewModel =
                    Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(originGradingPoint, SingleShapeDataViewModel);
                // A mark mirrored onto a mark fills the third and fourth slots; a mark mirrored
                // onto a line fills the second and third.
                if (originGradingPointViewModel.IsShapeMark)
                {
                    var shMarkOriginMirroredPoint = (ITableItemShapeMarkViewModel)originGradingPointViewModel;
                    var isChanged = HandleDependingPosition(null, null, shapeMark, shMarkOriginMirroredPoint,
                        true, currentDependency, SingleShapeDataViewModel.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel);
                    result |= isChanged;
                }
                else
                {
                    var shLineOriginMirroredPoint = (ITableItemShapeLineViewModel)originGradingPointViewModel;
                    var isChanged = HandleDependingPosition(null, shLineOriginMirroredPoint, shapeMark, null,
                        true, currentDependency, SingleShapeDataViewModel.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel);
                    result |= isChanged;
                }
            }

            if (originGp != null && originGp.HasPositionDependency)
            {
                var isChanged = HandleLocalPositionDependencies(originGp,
                    GradingPointDependencyOrientation.OnVerticalAxis, true, currentDependency);
                result |= isChanged;
            }

            if (originGp != null && originGp.HasMirroringDependency)
            {
                var isChanged = HandleLocalMirrorings(originGp,
                    true, currentDependency);
                result |= isChanged;
            }

            if (originGp != null && originGp.HasAxisDependency)
            {
                var isChanged = HandleAxisDependencies(originGp, true, currentDependency);
                result |= isChanged;
            }

            var isChanged1 = ProcessDependingGp(currentDependency, true);
            result |= isChanged1;

            return result;
        }

        private bool SetMirrowedY(ITableItemShapeMarkViewModel originMark)
        {
            // Same list lifecycle for the Y pass; SetMirrowedYInternal runs while the list exists.
            processedGpAndDirection = new List<Tuple<ITableItemGradingPointViewModel, bool>>();
            bool result = SetMirrowedYInternal(originMark);
            processedGpAndDirection = null;
            return result;
        }

        private bool SetMirrowedY(ITableItemShapeLineViewModel originShapeLine)
        {
            processedGpAndDirection = new List<Tuple<ITableItemGradingPointViewModel, bool>>();
            bool result = SetMirrowedYInternal(originShapeLine);
            processedGpAndDirection = null;
            return result;
        }
    }
}
