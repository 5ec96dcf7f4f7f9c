/*
 * Grading points are read and edited here, together with the links between them and the shape
 * lines or shape marks they position. The links come in three kinds: position dependencies, mirror
 * pairs, and axis records that tie a mirror pair to a third point. The queries classify a point by
 * resolving its reference through the first single shape's size data. They can tell whether it is
 * a mark or a line, whether it is the first or last point of its element half, which way it is
 * fixed, and which point is its mirror across the vertical origin axis. The edit methods remove
 * dependencies from both partners before deleting grading-point, shape-line, shape-mark and
 * dimensioning rows. They then ask whichever single-shape business `Shaping` holds, grading or
 * line-shape, to rebuild each single shape of the fabric piece. Removal switches
 * `Shaping.IgnoreUpdate` off while it works and restores it before the final rebuild.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Phx.Components.Business.Base;
using Phx.Components.Business.Extensions;
using Phx.Components.Business.SingleShapeBusiness;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;

#endregion

namespace Phx.Components.Business
{
    /// <summary>
    /// Holds the grading-point logic shared by the grading and line-shape variants. Subclasses only
    /// have to supply `CanBeMirrored`. Most operations reach sibling businesses (single shape,
    /// measurement, fabric piece, grouping) through `Shaping` and choose their behaviour by testing
    /// which concrete type those siblings are.
    /// </summary>
    internal abstract class GradingPointBusinessBase : IGradingPointBusinessBase, IShapingBusinessBase
    {
        /// <summary>
        /// The shaping object is the only state kept. Every later call that needs a sibling
        /// business or the `IgnoreUpdate` switch reads it from here.
        /// </summary>
        protected GradingPointBusinessBase(ShapingBase shaping)
        {
            this.Shaping = shaping;
        }

        /// <summary>
        /// Entry point to the related businesses and to the update-suppression flag that
        /// `RemoveInternal` saves and restores.
        /// </summary>
        public ShapingBase Shaping { get; }

        /// <summary>
        /// Null-tolerant wrapper around the point's own reference lookup. It returns the shape-line
        /// or shape-mark view model that positions `gp` in the given size, or null when `gp` is
        /// null or nothing refers to it.
        /// </summary>
        internal ITableItemRefPositionInfoBaseViewModel GetRefPositionInfoBaseVm(
            ITableItemGradingPointViewModel gp,
            IShapeSizeDataViewModel shapeSizeDataViewModel)
        {
            if (gp == null)
            {
                return null;
            }

            return gp.GetRefPositionInfoBaseVm(shapeSizeDataViewModel);
        }

        /// <summary>
        ///     returns the horizontal or vertical grading point which is mirrored on the vertical origin axis or returns null if
        ///     nothing found -> if GradingPoint is mirrored or is dependend from a grading point which is mirrored
        /// </summary>
        /// <param name="x1">The x1.</param>
        /// <returns></returns>
        public ITableItemGradingPointViewModel GetMirroredOnVerticalOriginAxisGradingPoint(ITableItemGradingPointViewModel x1)
        {
            // Two search paths follow. A point mirrored directly on the origin axis answers from
            // its own mirror dependency. A point that only depends positionally on a mirrored
            // point is matched through a horizontal dimensioning that joins it to the other side.
            if (x1 == null)
            {
                return null;
            }

            // Bare points carry no dependencies, so there is nothing to search.
            if (x1.DataItem.IsBare)
            {
                return null;
            }

            // Direct case: the first dependency flagged as mirrored on the vertical origin axis
            // that names a partner wins. If none names a partner, control falls through to the
            // final null.
            if (x1.IsMirroredOnVerticalOriginAxis)
            {
                // a grading point can be mirroed in horizontal or vertical direction
                foreach (var itm in x1.GradingPointDependenciesCollection)
                {
                    if (itm.IsMirroredOnVerticalOriginAxis)
                    {
                        var gp = itm.KindMirrorGradingPointMirroredViewModel;
                        if (gp != null)
                        {
                            return gp;
                        }
                    }
                }
            }
            else if (x1.HasPositionDependency)
            {
                // Indirect case. Example: A is mirrored to A', B depends on A on the vertical
                // axis, B' depends on A', and a horizontal dimensioning joins B and B'. Asking for
                // B then returns B'.
                foreach (var itm in x1.GradingPointDependenciesCollection)
                {
                    if (itm.Kind == GradingPointDependendyKind.Position)
                    {
                        if (itm.Orientation == GradingPointDependencyOrientation.OnBothAxis ||
                            itm.Orientation == GradingPointDependencyOrientation.OnVerticalAxis)
                        {
                            // Only partners that are themselves mirrored on the origin axis
                            // qualify. The recursive call below therefore always takes the direct
                            // branch, so it cannot recurse further.
                            var gp = itm.KindPositionGradingPointViewModel;

                            if (gp != null && gp.IsMirroredOnVerticalOriginAxis)
                            {
                                var mirroredGradingPoint = this.GetMirroredOnVerticalOriginAxisGradingPoint(gp);

                                if (mirroredGradingPoint != null)
                                {
                                    // The candidate set holds the partner's mirror plus every
                                    // point that mirror depends on along the vertical or both
                                    // axes. These are the points that can sit opposite `x1`.
                                    var gpIsMirrored = new List<ITableItemGradingPointViewModel>();
                                    gpIsMirrored.Add(mirroredGradingPoint);

                                    foreach (var itmDep in mirroredGradingPoint.GradingPointDependenciesCollection)
                                    {
                                        if (itmDep.Kind == GradingPointDependendyKind.Position)
                                        {
                                            if (itmDep.Orientation == GradingPointDependencyOrientation.OnBothAxis ||
                                                itmDep.Orientation == GradingPointDependencyOrientation.OnVerticalAxis)
                                            {
                                                var gpMirror = itmDep.KindPositionGradingPointViewModel;

                                                if (gpMirror != null)
                                                {
                                                    gpIsMirrored.Add(gpMirror);
                                                }
                                            }
                                        }
                                    }

                                    // The dimensionings come from the `Shaping` business rather
                                    // than `this`, so a subclass's own lookup is the one that is
                                    // used.
                                    var dimensionings = Shaping.GradingPointBusinessInternal.GetDimensionings(x1);

                                    foreach (var dimensioning in dimensionings)
                                    {
                                        // Only horizontal dimensionings can connect the two sides
                                        // across the vertical axis. `x1` may be the start or the
                                        // end of the concrete dimensioning, and the other end must
                                        // be a candidate.
                                        if (dimensioning.IsHorizontal)
                                        {
                                            foreach (var concreteDimensioning in dimensioning.ConcreteDimensioningCollection)
                                            {
                                                if (concreteDimensioning.EndGradingPointViewModel == x1)
                                                {
                                                    if (gpIsMirrored.Contains(concreteDimensioning.StartGradingPointViewModel))
                                                    {
                                                        return concreteDimensioning.StartGradingPointViewModel;
                                                    }
                                                }
                                                else if (concreteDimensioning.StartGradingPointViewModel == x1 &&
                                                         gpIsMirrored.Contains(concreteDimensioning.EndGradingPointViewModel))
                                                {
                                                    return concreteDimensioning.EndGradingPointViewModel;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Reached when `x1` is neither mirrored nor position-dependent, or when no partner or
            // joining dimensioning was found.
            return null;
        }

        /// <summary>
        ///     Determines whether the specified gp is the last grading point on a shape element.
        /// </summary>
        /// <param name="gp">The gp.</param>
        /// <returns></returns>
        public bool IsLastGradingPoint(ITableItemGradingPointViewModel gp)
        {
            if (gp == null)
            {
                return false;
            }

            // The reference is always resolved in the size of the first single shape of the fabric
            // piece. A piece without single shapes makes `First()` throw.
            var ussdvm = gp.FabricPieceViewModel.GetSingleShapeViewModels().First().ShapeSizeDataViewModel;
            var refPositionInfoBase = GetRefPositionInfoBaseVm(gp, ussdvm);
            if (refPositionInfoBase == null)
            {
                return false;
            }

            if (refPositionInfoBase.IsShapeMark)
            {
                return false;
            }

            // Every non-mark reference is treated as a shape line from here on.
            var hsl = (ITableItemShapeLineViewModel)refPositionInfoBase;
            var shapeElement = hsl.ShapeElementDataViewModel.ShapeElementData;
            var shapeLinesTable = hsl.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable;
            // Asks for the last line of the element within the same half as this point's line
            // (`LineLocationForMainLine`). The point is last only when that line carries this
            // exact view model instance.
            var lier = BasicShapeLineFcts.GetLastLineCom(shapeElement, shapeLinesTable, hsl.LineLocationForMainLine, true);
            if (lier == null)
            {
                return false;
            }

            var slir = hsl.SingleShapeDataViewModel.GetShapeLineItemViewModel(lier);

            if (slir.TableItemGradingPointViewModel != gp)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        ///     Determines whether the specified gradingpoint is shape mark.
        /// </summary>
        /// <param name="gp">The gp.</param>
        /// <returns></returns>
        public bool IsShapeMark(ITableItemGradingPointViewModel gp)
        {
            // Same test as the guarded queries, but without a null check, so callers must pass a
            // non-null point. The point counts as a mark only if its reference exists and reports
            // `IsShapeMark`.
            var ussdvm = gp.FabricPieceViewModel.GetSingleShapeViewModels().First().ShapeSizeDataViewModel;
            var refPositionInfoBase = gp.GetRefPositionInfoBaseVm(ussdvm);
            return refPositionInfoBase != null && refPositionInfoBase.IsShapeMark;
        }

        /// <summary>
        ///     Determines whether the specified gradingpoint is the first grading point on a shapesheet
        /// </summary>
        /// <param name="gp">The gp.</param>
        /// <returns></returns>
        public bool IsFirstGradingPoint(ITableItemGradingPointViewModel gp)
        {
            if (gp == null)
            {
                return false;
            }

            // Mirror of `IsLastGradingPoint`, using `GetFirstLineCom` for the half that the
            // point's line belongs to.
            var ussdvm = gp.FabricPieceViewModel.GetSingleShapeViewModels().First().ShapeSizeDataViewModel;
            var refPositionInfoBase = GetRefPositionInfoBaseVm(gp, ussdvm);
            if (refPositionInfoBase == null)
            {
                return false;
            }

            if (refPositionInfoBase.IsShapeMark)
            {
                return false;
            }

            var hsl = (ITableItemShapeLineViewModel)refPositionInfoBase;
            var shapeElement = hsl.ShapeElementDataViewModel.ShapeElementData;
            var shapeLinesTable = hsl.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable;
            var lier = BasicShapeLineFcts.GetFirstLineCom(shapeElement, shapeLinesTable, hsl.LineLocationForMainLine, true);
            if (lier == null)
            {
                return false;
            }

            var slir = hsl.SingleShapeDataViewModel.GetShapeLineItemViewModel(lier);

            if (slir.TableItemGradingPointViewModel != gp)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        ///     Determines whether the specified grading point is removable or not.
        /// </summary>
        /// <param name="tableItemGradingPointViewModel">The table item grading point view model.</param>
        /// <returns></returns>
        public bool IsRemovable(ITableItemGradingPointViewModel tableItemGradingPointViewModel)
        {
            if (tableItemGradingPointViewModel == null)
            {
                return false;
            }

            // Null, bare, and unreferenced points are never removable.
            if (tableItemGradingPointViewModel.DataItem.IsBare)
            {
                return false;
            }

            // As in the other queries, the reference comes from the first single shape's size
            // data.
            var ussdvm = tableItemGradingPointViewModel.FabricPieceViewModel.GetSingleShapeViewModels().First().ShapeSizeDataViewModel;
            var refPositionInfoBase = tableItemGradingPointViewModel.GetRefPositionInfoBaseVm(ussdvm);
            if (refPositionInfoBase == null)
            {
                return false;
            }

            if (refPositionInfoBase.IsShapeMark)
            {
                // A mark can be removed only while it is not an origin point in any size
                // (`OriginPointAllSizes` is `None`).
                if (((ITableItemShapeMarkViewModel)refPositionInfoBase).OriginPointAllSizes != OriginKind.None)
                {
                    return false;
                }

                return true;
            }

            var hsl = (ITableItemShapeLineViewModel)refPositionInfoBase;
            // An element must keep more than three main lines. With exactly 3 main lines, `3 <= 3`
            // blocks removal, while 4 main lines pass this check.
            const int minLinesCount = 3;
            if (hsl.ShapeElementDataViewModel.TableItemShapeLineCollection.Count(itm => itm.IsMainLine) <= minLinesCount)
            {
                return false;
            }

            // Extra rule for the last point of its half. The previous main line then becomes the
            // end of that half, so its constraints decide.
            if (this.IsLastGradingPoint(tableItemGradingPointViewModel))
            {
                var shapeElement = hsl.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable;
                // `GetPreviousLineCom` returns an empty key when no previous main line exists, and
                // the checks are then skipped.
                var prevMainKey = BasicShapeLineFcts.GetPreviousLineCom(
                    shapeElement,
                    hsl.ShapeElementDataViewModel.ShapeElementData,
                    hsl.Key,
                    true);

                if (prevMainKey.Key != Key16.Empty.Key)
                {
                    var previousLine = hsl.SingleShapeDataViewModel.TableShapeLineViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(prevMainKey));

                    if (previousLine != null)
                    {
                        // A previous point fixed in X for all sizes cannot take over the end
                        // position, so removal is refused.
                        if (previousLine.IsAbsolutePositionXFixedAllSizes)
                        {
                            return false;
                        }

                        var previousGrindingPoint = previousLine.TableItemGradingPointViewModel;
                        // Uses this class's own dimensioning lookup. The previous point only
                        // blocks removal if it has at least one dimensioning and any of them is
                        // horizontal. Vertical-only dimensionings allow removal, and so does
                        // having none.
                        var itms = this.GetDimensionings(previousGrindingPoint);
                        if (itms.Any())
                        {
                            return itms.All(dim => !dim.IsHorizontal);
                        }
                    }
                }
            }

            return true;
        }

        public bool CanSetControlDimensioningTo(
            ITableItemGradingPointViewModel sourceGradingPoint,
            ITableItemGradingPointViewModel targetGradingPoint,
            bool isHorizontal)
        {
            if (sourceGradingPoint == null || targetGradingPoint == null)
            {
                return false;
            }

            if (sourceGradingPoint.DataItem.IsBare || targetGradingPoint.DataItem.IsBare)
            {
                return false;
            }

            // A control dimensioning already joins the pair in the same orientation when it links
            // the two keys in either order. Keys are compared rather than view model instances.
            var alreadyExists =
                sourceGradingPoint.ShapeCollectionViewModel.GradingDataViewModel.TableControlDimensioningViewModel.Items.Any(
                    cd => cd.IsHorizontal == isHorizontal &&
                          (cd.StartGradingPointKey.Key == sourceGradingPoint.Key.Key && cd.EndGradingPointKey.Key == targetGradingPoint.Key.Key ||
                           cd.StartGradingPointKey.Key == targetGradingPoint.Key.Key && cd.EndGradingPointKey.Key == sourceGradingPoint.Key.Key));
            // Duplicate control dimensionings are refused.
            if (alreadyExists)
            {
                return false;
            }

            // Nur ShapeElements ohne Anker und OriginBase im Hauptteil zulassen
            if (this.IsOriginFromAdditionalShapeElementWithOnlyOneSide(sourceGradingPoint) ||
                this.IsOriginFromAdditionalShapeElementWithOnlyOneSide(targetGradingPoint))
            {
                return false;
            }

            return true;
        }

        public IEnumerable<ITableItemGradingPointViewModel> GetPossibleGradingPointsForControlDimensioning(ITableItemGradingPointViewModel sourceGradingPoint, bool isHorizontal)
        {
            if (sourceGradingPoint == null)
            {
                yield break;
            }

            if (sourceGradingPoint.DataItem.IsBare)
            {
                yield break;
            }

            // Nur ShapeElements ohne Anker und OriginBase im Hauptteil zulassen
            if (this.IsOriginFromAdditionalShapeElementWithOnlyOneSide(sourceGradingPoint))
            {
                yield break;
            }

            // Lazy iterator: the candidates are the fabric piece's other grading points that pass
            // the same checks `CanSetControlDimensioningTo` makes. Nothing runs until the caller
            // enumerates.
            foreach (var possibleEndPoint in sourceGradingPoint.FabricPieceViewModel.GetGradingPoints())
            {
                if (possibleEndPoint == sourceGradingPoint)
                {
                    continue;
                }

                // Nur ShapeElements ohne Anker und OriginBase im Hauptteil zulassen
                if (this.IsOriginFromAdditionalShapeElementWithOnlyOneSide(possibleEndPoint))
                {
                    continue;
                }

                // This call repeats the source checks for each candidate and adds the duplicate
                // test against existing control dimensionings.
                if (this.CanSetControlDimensioningTo(sourceGradingPoint, possibleEndPoint, isHorizontal))
                {
                    yield return possibleEndPoint;
                }
            }
        }

        /// <summary>
        /// Joins the grading points.
        /// </summary>
        /// <param name="sourceGradingPoint">The source grading point.</param>
        /// <param name="clientGradingPoint">The client grading point.</param>
        /// <param name="isHorizontal">if set to <c>true</c> [is horizontal].</param>
        public void JoinGradingPoints(ITableItemGradingPointViewModel sourceGradingPoint, ITableItemGradingPointViewModel clientGradingPoint, bool isHorizontal = false, bool withUpdate = true)
        {
            // Horizontal joins create an `OnHorizontalAxis` position dependency, and all others
            // create `OnVerticalAxis`. The work is delegated to whichever of the two concrete
            // grading-point businesses `Shaping` holds. If it holds neither, nothing happens.
            var orientation = isHorizontal ? GradingPointDependencyOrientation.OnHorizontalAxis : GradingPointDependencyOrientation.OnVerticalAxis;

            (this.Shaping.GradingPointBusiness as GradingPointBusinessForGrading)?.SetGradingPointPositionDependency(sourceGradingPoint, clientGradingPoint, orientation, withUpdate);
            (this.Shaping.GradingPointBusiness as GradingPointBusinessForLineShape)?.SetGradingPointPositionDependency(sourceGradingPoint, clientGradingPoint, orientation, withUpdate);
        }

        /// <summary>
        ///     Removes the grading points of the current mirroring. The parent of the given grading point could be the master
        ///     GradingPoint or the slave-GradingPoint.
        /// </summary>
        /// <param name="gradingPointViewModel">The grading point view model.</param>
        public void RemoveGradingPointMirroringOnVerticalOriginAxis(ITableItemGradingPointViewModel gradingPointViewModel)
        {
            // The dependencies are copied with `ToList` because removing mirroring edits the
            // collection being iterated. The rebuild is requested only for projects whose kind is
            // `Pattern`.
            foreach (var itm in gradingPointViewModel.GradingPointDependenciesCollection.Where(dep => dep.Kind == GradingPointDependendyKind.Mirror && dep.IsMirroredOnVerticalOriginAxis).ToList())
            {
                var gradingPointViewModelSlave = itm.KindMirrorGradingPointMirroredViewModel;
                this.RemoveGradingPointMirroring(
                    gradingPointViewModel,
                    gradingPointViewModelSlave,
                    gradingPointViewModel.ShapeCollectionViewModel.ShapeCollection.PatternProject.ProjectKind == PatternProjectKind.Pattern);
            }
        }

        /// <summary>
        ///     Removes the grading point mirroring just for local forms within the same piece, never remove for
        ///     VerticalOriginAxis.
        /// </summary>
        /// <param name="gradingPointViewModel">The grading point view model.</param>
        public void RemoveGradingPointMirroringLocal(ITableItemGradingPointViewModel gradingPointViewModel)
        {
            // First pass: mirror pairs that are not on the vertical origin axis, i.e. local
            // mirrors inside the piece.
            foreach (var itm in gradingPointViewModel.GradingPointDependenciesCollection.Where(
                dep => dep.Kind == GradingPointDependendyKind.Mirror && dep.IsMirroredOnVerticalOriginAxis == false)
                .ToList())
            {
                var gradingPointViewModelSlave = itm.KindMirrorGradingPointMirroredViewModel;
                this.RemoveGradingPointMirroring(gradingPointViewModel, gradingPointViewModelSlave);
            }

            // Second pass: when this point serves as the axis of other mirror pairs, each `Axis`
            // dependency names the two mirrored points, and their pairing is removed.
            foreach (var itm in gradingPointViewModel.GradingPointDependenciesCollection.Where(dep => dep.Kind == GradingPointDependendyKind.Axis).ToList())
            {
                var a1 = itm.KindAxisGradingPoint1ViewModel;
                var a2 = itm.KindAxisGradingPoint2ViewModel;
                this.RemoveGradingPointMirroring(a1, a2);
            }
        }

        /// <summary>
        ///     Removes all grading point mirrorings an grading point dependencies.
        /// </summary>
        /// <param name="gradingPointViewModel">The grading point view model.</param>
        public void RemoveAllGradingPointMirrorings(
            ITableItemGradingPointViewModel gradingPointViewModel)
        {
            // Same two passes as `RemoveGradingPointMirroringLocal`, but mirror dependencies are
            // removed whatever their axis. Each removal triggers its own rebuild because
            // `withUpdate` is left at its default.
            foreach (var itm in gradingPointViewModel.GradingPointDependenciesCollection.Where(dep => dep.Kind == GradingPointDependendyKind.Mirror).ToList())
            {
                var gradingPointViewModelSlave = itm.KindMirrorGradingPointMirroredViewModel;
                this.RemoveGradingPointMirroring(gradingPointViewModel, gradingPointViewModelSlave);
            }

            foreach (var itm in gradingPointViewModel.GradingPointDependenciesCollection.Where(dep => dep.Kind == GradingPointDependendyKind.Axis).ToList())
            {
                var a1 = itm.KindAxisGradingPoint1ViewModel;
                var a2 = itm.KindAxisGradingPoint2ViewModel;
                this.RemoveGradingPointMirroring(a1, a2);
            }
        }

        /// <summary>
        ///     Removes the mirroring between two grading points
        /// </summary>
        /// <param name="sourceGp">The source gp.</param>
        /// <param name="mirrorGp">The mirror gp.</param>
        public void RemoveGradingPointMirroring(ITableItemGradingPointViewModel sourceGp, ITableItemGradingPointViewModel mirrorGp, bool withUpdate = true)
        {
            if (mirrorGp == null || sourceGp == null)
            {
                return;
            }

            // Only the mirror dependency that points at `mirrorGp` is taken. If none exists, the
            // source side is left alone, but the partner's back references are still cleaned
            // below.
            var dependencyViewModel = sourceGp.GradingPointDependenciesCollection.FirstOrDefault(dep => dep.Kind == GradingPointDependendyKind.Mirror && dep.KindMirrorGradingPointMirroredViewModel == mirrorGp);

            if (dependencyViewModel != null)
            {
                // When the pair was mirrored about a third point, that axis point stores `Axis`
                // dependencies naming both points in either order, and these are removed first.
                var dependencyAxisViewModel = dependencyViewModel.KindMirrorGradingPointAxisViewModel;
                if (dependencyAxisViewModel != null)
                {
                    foreach (var itm in dependencyAxisViewModel.GradingPointDependenciesCollection.Where(
                        dp =>
                            dp.KindAxisGradingPoint1ViewModel == mirrorGp &&
                            dp.KindAxisGradingPoint2ViewModel == sourceGp ||
                            dp.KindAxisGradingPoint1ViewModel == sourceGp &&
                            dp.KindAxisGradingPoint2ViewModel == mirrorGp).ToList())
                    {
                        dependencyAxisViewModel.DataItem.RemoveDependency(itm.GradingPointDependencyData);
                    }
                }

                // The source's own mirror record is removed after the axis records, while
                // `dependencyViewModel` still resolves its axis point.
                sourceGp.DataItem.RemoveDependency(dependencyViewModel.GradingPointDependencyData);
            }

            // Removes every dependency on the partner that names `sourceGp` as its mirror partner,
            // so neither side keeps a one-way link.
            foreach (var itm in mirrorGp.GradingPointDependenciesCollection.Where(dep => dep.KindMirrorGradingPointMirroredViewModel == sourceGp).ToList())
            {
                mirrorGp.DataItem.RemoveDependency(itm.GradingPointDependencyData);
            }

            // The rebuild runs once per single shape of the partner's fabric piece. Callers that
            // perform several edits pass false and rebuild themselves.
            if (withUpdate)
            {
                var solBl = this.Shaping.SingleShapeBusinessBaseInternal as SingleShapeBusinessForGrading;
                var sshl = this.Shaping.SingleShapeBusinessBaseInternal as SingleShapeBusinessForLineShape;
                foreach (var itm in mirrorGp.FabricPieceViewModel.GetSingleShapeViewModels())
                {
                    solBl?.UpdateSingleShapeForGrading(itm, true, true);
                    sshl?.UpdateSingeShapeForLineShape(itm);
                }
            }
        }

        /// <summary>
        ///     Removes the grading point.
        /// </summary>
        /// <param name="gp">The grading point.</param>
        /// <returns></returns>
        public bool Remove(ITableItemGradingPointViewModel gp, bool forceRemoving = false)
        {
            if (gp == null)
            {
                return false;
            }

            if (gp.DataItem.IsBare)
            {
                return false;
            }

            // Public entry point for single removals. After the null and bare guards, everything
            // is handled by `RemoveInternal`.
            return this.RemoveInternal(gp, forceRemoving);
        }

        public void Remove(IEnumerable<ITableItemGradingPointViewModel> gradingPointsToRemove)
        {
            // The input is materialised once because the list is both searched and shrunk below.
            var gps = gradingPointsToRemove.ToList();

            if (!gps.Any())
            {
                return;
            }

            // Shape elements are looked up in the size of the first point's first single shape.
            var ussdvm = gps.First().FabricPieceViewModel.GetSingleShapeViewModels().First().ShapeSizeDataViewModel;
            var gpGroupingsToRemove = new List<ITableItemGradingPointGroupingViewModel>();
            var shapeElementsToDelete = new List<IShapeElementDataViewModel>();

            // First pass: gather groupings whose members are all being removed, and shape elements
            // whose grading points are all being removed. Each is recorded once.
            foreach (var gp in gps)
            {
                if (gp.IsGrouped)
                {
                    var gpGrouping = gp.GetGradingPointGroupingViewModel();
                    if (!gpGroupingsToRemove.Contains(gpGrouping) && gpGrouping != null)
                    {
                        // A grouping is dissolved as a whole only if every member is in the
                        // removal list. Partially covered groupings are left to the per-point
                        // removal below.
                        var totalRemoved = true;
                        foreach (var gpInGrouping in gpGrouping.GradingPointCollection)
                        {
                            if (!gps.Contains(gpInGrouping))
                            {
                                totalRemoved = false;
                                break;
                            }
                        }

                        if (totalRemoved)
                        {
                            gpGroupingsToRemove.Add(gpGrouping);
                        }
                    }
                }

                // The element that owns the point is found by the shape line that carries the
                // point's key. Points without such a line, such as marks, add no element.
                var uncheckedShapeElementViewModel =
                    gp.FabricPieceViewModel.GetSingleShapeViewModel(ussdvm).ShapeElementCollection.FirstOrDefault(
                        se => se.TableItemShapeLineCollection.Any(sl => sl.GradingPointKey.Key == gp.Key.Key));
                if (uncheckedShapeElementViewModel != null)
                {
                    if (!shapeElementsToDelete.Contains(uncheckedShapeElementViewModel))
                    {
                        // Lines without a grading point are ignored. All remaining lines must
                        // belong to points being removed.
                        var allWithinDeletion = true;
                        foreach (var shapeLine in uncheckedShapeElementViewModel.TableItemShapeLineCollection.Where(sl => sl.TableItemGradingPointViewModel != null))
                        {
                            if (!gps.Contains(shapeLine.TableItemGradingPointViewModel))
                            {
                                allWithinDeletion = false;
                                break;
                            }
                        }

                        if (allWithinDeletion)
                        {
                            shapeElementsToDelete.Add(uncheckedShapeElementViewModel);
                        }
                    }
                }
            }

            // A fully covered element is removed in one step through the fabric piece business.
            // Its points are dropped from the list so they are not removed again one by one.
            foreach (var shapeElementViewModel in shapeElementsToDelete.ToList())
            {
                foreach (var shapeLineViewModel in shapeElementViewModel.TableItemShapeLineCollection.Where(sl => sl.TableItemGradingPointViewModel != null))
                {
                    var gpToRemove = shapeLineViewModel.TableItemGradingPointViewModel;
                    if (gps.Contains(gpToRemove))
                    {
                        gps.Remove(gpToRemove);
                    }
                }

                // Element removal happens before ungrouping and before the single-point removals
                // that follow.
                this.Shaping.FabricPieceBusiness.RemoveShapeElement(shapeElementViewModel);
            }

            (this.Shaping as IShapingGrading)?.GradingPointGroupingBusiness.UnGroupGradingPoints(gpGroupingsToRemove);

            // The remaining points go through the regular checks, so a point that is not removable
            // is silently kept. Bare points are skipped.
            foreach (var gradingPointViewModel in gps)
            {
                if (gradingPointViewModel != null)
                {
                    if (!gradingPointViewModel.DataItem.IsBare)
                    {
                        this.RemoveInternal(gradingPointViewModel, false);
                    }
                }
            }
        }

        public IList<ITableItemDimensioningViewModel> GetDimensionings(ITableItemGradingPointViewModel gradingPointViewModel)
        {
            // Returns the parent dimensioning of every concrete dimensioning that starts or ends
            // at this point's key. A dimensioning is added once per matching concrete entry, so it
            // can appear more than once.
            var returnValue = new List<ITableItemDimensioningViewModel>();

            foreach (var dimensioningViewModel in gradingPointViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.Items)
            {
                // Every dimensioning of the shape collection is scanned, not just those of the
                // point's fabric piece.
                returnValue.AddRange(dimensioningViewModel.ConcreteDimensioningCollection.Where(
                        concreteViewModel => concreteViewModel.StartGradingPointKey.Key == gradingPointViewModel.Key.Key ||
                                             concreteViewModel.EndGradingPointKey.Key == gradingPointViewModel.Key.Key)
                    .Select(concreteViewModel => dimensioningViewModel));
            }

            return returnValue;
        }

        public FixedDirectionType GetFixedDirectionInCurrentSize(ITableItemGradingPointViewModel gradingPointViewModel)
        {
            if (gradingPointViewModel == null)
            {
                return FixedDirectionType.None;
            }

            if (gradingPointViewModel.DataItem.IsBare)
            {
                return FixedDirectionType.None;
            }

            // The fixed flags are read from the reference in the first single shape's size, using
            // the all-sizes variants.
            var ussdvm = gradingPointViewModel.FabricPieceViewModel.GetSingleShapeViewModels().First().ShapeSizeDataViewModel;
            if (ussdvm == null)
            {
                return FixedDirectionType.None;
            }

            var refBaseViewModel = gradingPointViewModel.GetRefPositionInfoBaseVm(ussdvm);
            if (refBaseViewModel == null)
            {
                return FixedDirectionType.None;
            }

            // Mapping: X fixed gives `Horizontal`, Y fixed gives `Vertical`, both give `Both`, and
            // neither gives `None`. For example, X fixed and Y free returns `Horizontal`.
            var isAbsolutePositionXFixed = refBaseViewModel.IsAbsolutePositionXFixedAllSizes;
            var isAbsolutePositionYFixed = refBaseViewModel.IsAbsolutePositionYFixedAllSizes;

            if (isAbsolutePositionXFixed && isAbsolutePositionYFixed)
            {
                return FixedDirectionType.Both;
            }

            if (!isAbsolutePositionXFixed)
            {
                if (!isAbsolutePositionYFixed)
                {
                    return FixedDirectionType.None;
                }

                return FixedDirectionType.Vertical;
            }

            return FixedDirectionType.Horizontal;
        }

        public FixedDirectionType GetFixedDirectionForRelativeMovingInsideGroupInCurrentSize(ITableItemGradingPointViewModel gradingPointViewModel)
        {
            if (gradingPointViewModel == null)
            {
                return FixedDirectionType.None;
            }

            if (gradingPointViewModel.DataItem.IsBare)
            {
                return FixedDirectionType.None;
            }

            // Unlike `GetFixedDirectionInCurrentSize`, this reads the size currently selected in
            // the grading data and the group-move flags.
            var ussdvm = gradingPointViewModel.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel;
            var refBaseViewModel = gradingPointViewModel.GetRefPositionInfoBaseVm(ussdvm);
            if (refBaseViewModel == null)
            {
                return FixedDirectionType.None;
            }

            // Same flag-to-direction mapping as above.
            var isAbsolutePositionXFixed = refBaseViewModel.IsAbsolutePositionXFixedForGroupMove;
            var isAbsolutePositionYFixed = refBaseViewModel.IsAbsolutePositionYFixedForGroupMove;

            if (isAbsolutePositionXFixed && isAbsolutePositionYFixed)
            {
                return FixedDirectionType.Both;
            }

            if (!isAbsolutePositionXFixed)
            {
                if (!isAbsolutePositionYFixed)
                {
                    return FixedDirectionType.None;
                }

                return FixedDirectionType.Vertical;
            }

            return FixedDirectionType.Horizontal;
        }

        public void RemoveAllGradingPositionDependencies(ITableItemGradingPointViewModel gradingPointViewModel)
        {
            if (gradingPointViewModel == null)
            {
                return;
            }

            if (gradingPointViewModel.DataItem.IsBare)
            {
                return;
            }

            // The list is copied because each removal edits the dependency collection. Every
            // removed dependency triggers its own rebuild, since the default `withUpdate` is used.
            foreach (var itm in gradingPointViewModel.GradingPointDependenciesCollection.Where(dep => dep.Kind == GradingPointDependendyKind.Position).ToList())
            {
                var alGradingPoint = itm.KindPositionGradingPointViewModel;

                if (alGradingPoint != null)
                {
                    this.RemoveGradingPositionDependency(gradingPointViewModel, alGradingPoint);
                }
            }
        }

        public void RemoveGradingPositionDependency(ITableItemGradingPointViewModel sourceGp, ITableItemGradingPointViewModel partnerGp, bool withUpdate = true)
        {
            // Position dependencies are stored on both points. The partner keeps a record pointing
            // back at the source, and both records are removed here. A null source throws as well,
            // when its collection is read.
            if (partnerGp == null)
            {
                throw new Exception("Dependeny Remove: partnerGp not existing!");
            }

            var dependend = sourceGp.GradingPointDependenciesCollection.FirstOrDefault(
                dep => dep.Kind == GradingPointDependendyKind.Position && dep.KindPositionGradingPointViewModel == partnerGp);

            var master = partnerGp.GradingPointDependenciesCollection.FirstOrDefault(
                dep => dep.Kind == GradingPointDependendyKind.Position && dep.KindPositionGradingPointViewModel == sourceGp);

            // The partner's record is removed even if the source holds no matching record.
            if (master != null)
            {
                partnerGp.RemoveDependency(master.GradingPointDependencyData);
            }

            if (dependend != null)
            {
                sourceGp.RemoveDependency(dependend.GradingPointDependencyData);

                // The rebuild runs only when the source record existed. It covers every single
                // shape of the source's fabric piece.
                if (withUpdate)
                {
                    var solBl = this.Shaping.SingleShapeBusinessBaseInternal as SingleShapeBusinessForGrading;
                    var sshl = this.Shaping.SingleShapeBusinessBaseInternal as SingleShapeBusinessForLineShape;
                    foreach (var itm in sourceGp.FabricPieceViewModel.GetSingleShapeViewModels())
                    {
                        solBl?.UpdateSingleShapeForGrading(itm, true, true);
                        sshl?.UpdateSingeShapeForLineShape(itm);
                    }
                }
            }
        }

        public ITableItemGradingPointViewModel GetMirroredGradingPointOfVerticalOriginAxis(
            ITableItemGradingPointViewModel sourceGp)
        {
            if (sourceGp == null)
            {
                return null;
            }

            if (sourceGp.DataItem.IsBare)
            {
                return null;
            }

            // Returns the partner from the first mirror dependency flagged as being on the
            // vertical origin axis. Unlike `GetMirroredOnVerticalOriginAxisGradingPoint`, it does
            // not follow position dependencies.
            var gradingPointDependencyItems = sourceGp.GradingPointDependenciesCollection.Where(itm => itm.Kind == GradingPointDependendyKind.Mirror).ToList();
            if (gradingPointDependencyItems.Any())
            {
                foreach (var itm in gradingPointDependencyItems)
                {
                    if (itm.IsMirroredOnVerticalOriginAxis)
                    {
                        return itm.KindMirrorGradingPointMirroredViewModel;
                    }
                }
            }

            return null;
        }

        /// <summary>
        ///     Gets the angled distance to vertical axis.
        /// </summary>
        /// <param name="pt1">Point in cm.</param>
        /// <param name="alpha">Angle in clockwise degrees.</param>
        /// <returns></returns>
        public static double GetAngledDistanceToVerticalAxis(Position<double> pt1, int alpha)
        {
            // With no rotation, the distance is simply X. Negative values lie left of the vertical
            // origin axis.
            if (alpha == 0)
            {
                return pt1.X;
            }

            // negative angle: to rotate around positiv angle, e.g. rotate the metering tape from napron
            var v1 = RotateShapePointAroundOrigin(pt1, -alpha);
            // The point is rotated back by `alpha` so the axis is upright again. Example: point
            // (0, 2) with alpha 90 rotates by -90 degrees to about (2, 0), giving a distance of 2.
            return v1.X;
        }

        public ITableItemRefPositionInfoBaseViewModel GetGradingLineCalculatorInfo(
            ITableItemGradingPointViewModel gradingPointViewModel,
            ISingleShapeDataViewModel singleShapeDataViewModel)
        {
            if (gradingPointViewModel == null)
            {
                return null;
            }

            if (gradingPointViewModel.DataItem.IsBare)
            {
                return null;
            }

            // Unlike the other queries, this resolves the reference in the size of the given
            // single shape, not the first one.
            var refPositionInfoBase = gradingPointViewModel.GetRefPositionInfoBaseVm(singleShapeDataViewModel.ShapeSizeDataViewModel);
            return refPositionInfoBase;
        }

        public bool IsFromShapeElementBase(ITableItemGradingPointViewModel gradingPointViewModel)
        {
            if (gradingPointViewModel == null)
            {
                return false;
            }

            if (gradingPointViewModel.DataItem.IsBare)
            {
                return false;
            }

            var ussdvm = gradingPointViewModel.FabricPieceViewModel.GetSingleShapeViewModels().First().ShapeSizeDataViewModel;
            var refPositionInfoBase = this.GetRefPositionInfoBaseVm(gradingPointViewModel, ussdvm);
            if (refPositionInfoBase == null)
            {
                return false;
            }

            if (refPositionInfoBase.IsShapeMark)
            {
                return false;
            }

            var hsl = (ITableItemShapeLineViewModel)refPositionInfoBase;
            // True only for shape-line points whose element is of type `Base`. Marks are never
            // counted.
            return hsl.ShapeElementDataViewModel.ShapeElementType == ShapeElementType.Base;
        }

        /// <summary>
        ///     Determines whether the gradingPointViewModel is an origin from an optional shapeelement with only oneside
        ///     (e.g. @ @1 @2 ..>)
        /// </summary>
        /// <param name="gradingPointViewModel">The grading point view model.</param>
        /// <returns></returns>
        public bool IsOriginFromAdditionalShapeElementWithOnlyOneSide(ITableItemGradingPointViewModel gradingPointViewModel)
        {
            // Null and bare points never qualify.
            if (gradingPointViewModel == null)
            {
                return false;
            }

            if (gradingPointViewModel.DataItem.IsBare)
            {
                return false;
            }

            if (true /* gradingPointViewModel.OriginKind != OriginKind.Self (other version) */)
            {
                return false;
            }

            IShapeElementDataViewModel shapeElement = null;
            foreach (var ussdvm in gradingPointViewModel.FabricPieceViewModel.GetSingleShapeViewModels())
            {
                foreach (var itm in ussdvm.ShapeElementCollection)
                {
                    if (itm.OriginShapeMarkPointViewModel.GradingPointKey.Key == gradingPointViewModel.Key.Key)
                    {
                        shapeElement = itm;
                        break;
                    }
                }

                if (shapeElement != null)
                {
                    break;
                }
            }

            if (shapeElement == null)
            {
                throw new Exception("ShapeElement for Origin not found!");
            }

            var first = shapeElement.ShapeLinesRef.FirstOrDefault(sl => sl.LineLocationForMainLine == LineLocation.LeftHalf);

            if (first == null)
            {
                return true;
            }

            var second = shapeElement.ShapeLinesRef.FirstOrDefault(sl => sl.LineLocationForMainLine == LineLocation.RightHalf);

            if (second == null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        ///     Rotates the shape point around origin.
        /// </summary>
        /// <param name="pt1">The PT1.</param>
        /// <param name="alpha">The alpha in degrees.</param>
        /// <returns></returns>
        public static Position<double> RotateShapePointAroundOrigin(Position<double> pt1, int alpha)
        {
            // Standard counter-clockwise rotation in a y-up frame. Zero returns the same position
            // instance instead of a copy.
            if (alpha == 0)
            {
                return pt1;
            }

            var pt = new Position<double>();
            // Degrees are converted to radians, so 90 becomes pi/2.
            var a = Math.PI * alpha / 180.0; // alpha in radian
            // Example: (1, 0) rotated by 90 gives X = 1*cos - 0*sin, about 0, and Y = 1*sin +
            // 0*cos = 1, so the result is about (0, 1).
            pt.X = pt1.X * Math.Cos(a) - pt1.Y * Math.Sin(a);
            pt.Y = pt1.X * Math.Sin(a) + pt1.Y * Math.Cos(a);
            return pt;
        }

        /// <summary>
        ///     Gets all possible GradingPoints for Moving theAnchor of a Shapeelement
        /// </summary>
        public IEnumerable<ITableItemGradingPointViewModel> GetPossibleGradingPointsForMovingAnchor(IShapeElementDataViewModel shapeElementDataViewModel, ITableItemGradingPointViewModel gpToMove)
        {
            // When the moving point lies on the base element, the candidates are the piece's
            // non-mark points on the base element.
            if (this.IsFromShapeElementBase(gpToMove) || false /* gpToMove.DataItem.OriginKind == OriginKind.Anchor (other version) */)
            {
                foreach (var possibleEndPoint in shapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel.GetGradingPoints())
                {
                    if (false /* possibleEndPoint.DataItem.OriginKind == OriginKind.Anchor (other version) */)
                    {
                        yield return possibleEndPoint;
                    }

                    if (!this.IsShapeMark(possibleEndPoint) && this.IsFromShapeElementBase(possibleEndPoint))
                    {
                        yield return possibleEndPoint;
                    }
                }
            }
            else
            {
                // For any other element, the element's origin point comes first. It is followed by
                // the piece's non-mark points that are carried by one of this element's shape
                // lines.
                yield return shapeElementDataViewModel.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel;

                foreach (var possibleEndPoint in shapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel.GetGradingPoints())
                {
                    if (this.IsShapeMark(possibleEndPoint))
                    {
                        continue;
                    }

                    if (shapeElementDataViewModel.ShapeLinesRef.FirstOrDefault(sl => sl.GradingPointKey.Key == possibleEndPoint.Key.Key) != null)
                    {
                        yield return possibleEndPoint;
                    }
                }
            }
        }

        /// <summary>
        ///     Undoes the mirroring of the gradingpoint independed of gradingpoint or gradingpointmark
        /// </summary>
        /// <param name="gp">The gp.</param>
        /// <summary>
        /// Whether the point can be made symmetrical on its own (the make-symmetrical command).
        /// </summary>
        public abstract bool CanBeMirrored(ITableItemGradingPointViewModel gradingPointViewModel);

        /// <summary>
        /// Dispatches on the point's kind: shape lines go to `UnmirrorGradingPoint`, and marks go
        /// to `UnmirrorGradingPointMark`.
        /// </summary>
        public bool Unmirror(ITableItemGradingPointViewModel gp, bool withUpdate = true)
        {
            if (!this.IsShapeMark(gp))
            {
                return this.UnmirrorGradingPoint(gp);
            }

            return this.UnmirrorGradingPointMark(gp);
        }

        internal bool UnmirrorGradingPointMark(ITableItemGradingPointViewModel gp, bool withUpdate = true)
        {
            // A point not mirrored on the vertical origin axis reports false and nothing changes.
            if (!gp.IsMirroredOnVerticalOriginAxis)
            {
                return false;
            }

            // The partner is found first, while the mirror dependency still exists. The mirroring
            // is then removed without an intermediate rebuild, and one rebuild follows below.
            var mirrorGp = this.GetMirroredOnVerticalOriginAxisGradingPoint(gp);
            this.RemoveGradingPointMirroring(gp, mirrorGp, false);

            if (withUpdate)
            {
                var solBl = this.Shaping.SingleShapeBusinessBaseInternal as SingleShapeBusinessForGrading;
                var sshl = this.Shaping.SingleShapeBusinessBaseInternal as SingleShapeBusinessForLineShape;
                foreach (var itm in gp.FabricPieceViewModel.GetSingleShapeViewModels())
                {
                    solBl?.UpdateSingleShapeForGrading(itm, true, true);
                    sshl?.UpdateSingeShapeForLineShape(itm);
                }
            }

            return true;
        }

        internal bool GetIsLocationLeftHalf(ITableItemGradingPointViewModel gradingPointViewModel, IShapeSizeDataViewModel shapeSizeDataViewModel)
        {
            // Returns false when the point has no reference in the given size.
            var refPositionInfoBase = this.GetRefPositionInfoBaseVm(gradingPointViewModel, shapeSizeDataViewModel);
            if (refPositionInfoBase == null)
            {
                return false;
            }

            if (refPositionInfoBase.IsShapeMark)
            {
                // A mark's side comes from its target position measured against the rotated
                // vertical axis of the piece. A distance of exactly 0 counts as left.
                return refPositionInfoBase.DataItem.TargetPositionInCm.GetAngledDistanceToVerticalAxis(gradingPointViewModel.FabricPieceViewModel.RotationAngle) <= 0.0;
            }

            var hsl = (ITableItemShapeLineViewModel)refPositionInfoBase;
            // A shape line's side is stored directly on the line.
            return hsl.LineLocationForMainLine == LineLocation.LeftHalf;
        }

        /// <summary>
        ///     Gets a value indicating whether the specified grading point is left or right of the verical origin axis
        /// </summary>
        /// <param name="singleShapeDataViewModel">The single shape data view model.</param>
        /// <param name="gradingPointViewModel">The grading point view model.</param>
        /// <returns></returns>
        internal bool? PointIsLeft(ISingleShapeDataViewModel singleShapeDataViewModel, ITableItemGradingPointViewModel gradingPointViewModel)
        {
            // There are three outcomes. Negative distance gives true (left), positive gives false
            // (right), and a point exactly on the axis, or without a reference, gives null.
            bool? returnValue = null;

            var fp = singleShapeDataViewModel.FabricPieceViewModel;

            var refPositionInfoBase = this.GetRefPositionInfoBaseVm(gradingPointViewModel, singleShapeDataViewModel.ShapeSizeDataViewModel);
            if (refPositionInfoBase == null)
            {
                return null;
            }

            // The piece's rotation angle is applied so that "left" refers to the piece's own
            // vertical origin axis.
            var distToVerticalOriginAxis = refPositionInfoBase.DataItem.TargetPositionInCm.GetAngledDistanceToVerticalAxis(fp.RotationAngle);
            if (distToVerticalOriginAxis < 0)
            {
                returnValue = true;
            }
            else if (distToVerticalOriginAxis > 0)
            {
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        ///     Removes the grading point from the pattern.
        /// </summary>
        /// <param name="gp">The grading point.</param>
        /// <param name="forceRemoving">The grading point of the shape element.</param>
        /// <returns>
        ///     true if successful
        /// </returns>
        internal bool RemoveInternal(ITableItemGradingPointViewModel gp, bool forceRemoving)
        {
            // Calculation and rasterising are suppressed while dependencies and rows are removed.
            // Every exit must restore the saved value, as the early return below does.
            var backupIgnore = this.Shaping.IgnoreUpdate;
            this.Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;
            var gpMirrored = new List<ITableItemGradingPointViewModel>();

            // Mirror partners are collected before `RemoveAllGradingPointMirrorings` runs further
            // down, because afterwards the dependencies that name them are gone.
            foreach (var gradingPointDependencyViewModel in gp.GradingPointDependenciesCollection.Where(dp => dp.Kind == GradingPointDependendyKind.Mirror))
            {
                // Only partners of the same kind are taken along: a mark with a mark, a line with
                // a line.
                if (gradingPointDependencyViewModel.KindMirrorGradingPointMirroredViewModel != null
                    && this.IsShapeMark(gp) == this.IsShapeMark(gradingPointDependencyViewModel.KindMirrorGradingPointMirroredViewModel))
                {
                    var hslvm = gp.FabricPieceViewModel.GetSingleShapeViewModels().First().TableShapeLineViewModel;
                    var thisGpShapeLine = hslvm.Items.FirstOrDefault(sl => sl.GradingPointKey.Key == gp.Key.Key);
                    var remGpShapeLine = hslvm.Items.FirstOrDefault(sl => sl.GradingPointKey.Key == gradingPointDependencyViewModel.KindMirrorGradingPointMirroredViewModel.Key.Key);
                    // Shape lines are looked up in the first single shape. A partner is also
                    // removed when either point has no line there, or when both lines belong to
                    // the same shape element.
                    if (thisGpShapeLine == null || remGpShapeLine == null || thisGpShapeLine.ShapeElementDataViewModel.Key.Key == remGpShapeLine.ShapeElementDataViewModel.Key.Key)
                    {
                        if (!gpMirrored.Contains(gradingPointDependencyViewModel.KindMirrorGradingPointMirroredViewModel))
                        {
                            gpMirrored.Add(gradingPointDependencyViewModel.KindMirrorGradingPointMirroredViewModel);
                        }
                    }
                }
            }

            var ussdvm = gp.FabricPieceViewModel.GetSingleShapeViewModels().First().ShapeSizeDataViewModel;
            var refPositionInfoBase = this.GetRefPositionInfoBaseVm(gp, ussdvm);

            // The minimum-line rule applies to shape-line points unless removal is forced.
            if (refPositionInfoBase != null && refPositionInfoBase.IsShapeLine && !forceRemoving)
            {
                var shapeElement = refPositionInfoBase.SingleShapeDataViewModel.ShapeElementCollection
                    .First(se => se.TableItemShapeLineCollection.Any(sl => sl.GradingPointKey.Key == gp.Key.Key));
                // Counts the lines that will disappear. Example: with 5 main lines, removing the
                // point and one same-element partner gives 5 - 2 = 3, which passes, while 4 main
                // lines give 2 and the removal is refused.
                var removingPoints = 1;
                foreach (var itm in gpMirrored)
                {
                    if (shapeElement.TableItemShapeLineCollection.Any(sl => sl.GradingPointKey.Key == itm.Key.Key))
                    {
                        removingPoints++;
                    }
                }

                if (shapeElement.TableItemShapeLineCollection.Count(itm => itm.IsMainLine) - removingPoints < 3)
                {
                    // Restores the saved update mode before the early return.
                    this.Shaping.IgnoreUpdate = backupIgnore;
                    return false;
                }
            }

            // Position and mirror dependencies are cleared before the rows go, so no partner keeps
            // a link to a deleted key.
            this.RemoveAllGradingPositionDependencies(gp);
            this.RemoveAllGradingPointMirrorings(gp);

            // Entferne Strickmuster von GradingPoint, falls es eine Markierung ist
            var patternElementKeysToDelete = new HashSet<Key16>();
            // The kind is decided from the reference resolved before any deletion.
            var isMarking = refPositionInfoBase != null && refPositionInfoBase.IsShapeMark;
            // Pattern element keys referenced by deleted marks are collected here and deleted
            // together afterwards.
            var returnValue = isMarking
                ? this.RemoveGradingPointOfMark(gp, ref patternElementKeysToDelete)
                : this.RemoveGradingPointOfShapeLine(gp, forceRemoving);
            // Partners are removed with the same routine as `gp`. Each result overwrites
            // `returnValue`, so the last partner's result is the one returned.
            foreach (var itm in gpMirrored)
            {
                var markInformation = itm.GetRefPositionInfoBaseVm(ussdvm);
                if (markInformation != null)
                {
                    var isMirrorGpAMark = markInformation.IsShapeMark;

                    if (isMirrorGpAMark == isMarking)
                    {
                        returnValue = isMirrorGpAMark
                            ? this.RemoveGradingPointOfMark(itm, ref patternElementKeysToDelete)
                            : this.RemoveGradingPointOfShapeLine(itm, forceRemoving);
                    }
                }
            }

            // Pattern elements are handed to the shape size business only when marks actually
            // referenced some.
            if (patternElementKeysToDelete.Any())
            {
                this.Shaping.ShapeSizeBusinessInternal.CheckAndDeletePatternElements(gp.FabricPieceViewModel.ShapeCollectionViewModel, patternElementKeysToDelete);
            }

            // Restored before the update test, so the rebuild runs only when the caller had not
            // suppressed updates itself.
            this.Shaping.IgnoreUpdate = backupIgnore;

            if (returnValue && this.Shaping.IgnoreUpdate == Ignore.None)
            {
                // For marks, the rebuild recalculates but skips rasterising. The mode is then
                // reset to `None`, which was its value on entry to this block.
                if (isMarking)
                {
                    this.Shaping.IgnoreUpdate = Ignore.Rasterize;
                }

                var solBl = this.Shaping.SingleShapeBusinessBaseInternal as SingleShapeBusinessForGrading;
                var sshl = this.Shaping.SingleShapeBusinessBaseInternal as SingleShapeBusinessForLineShape;
                foreach (var itm in gp.FabricPieceViewModel.GetSingleShapeViewModels())
                {
                    solBl?.UpdateSingleShapeForGrading(itm, true, true, false);
                    sshl?.UpdateSingeShapeForLineShape(itm);
                }

                if (isMarking)
                {
                    this.Shaping.IgnoreUpdate = Ignore.None;
                }
            }

            // If the piece lost its vertical reference point, for example because the removed
            // point was that reference, the first base-element line that carries a grading point
            // becomes the new reference.
            if (gp.FabricPieceViewModel.VerticalReferenceGradingPointKey.Key == Key16.Empty.Key && gp.FabricPieceViewModel.GetSingleShapeViewModels().Any() && gp.FabricPieceViewModel.GetSingleShapeViewModels().First().SingleShape.BaseShapeElement != null)
            {
                foreach (var sl in gp.FabricPieceViewModel.GetSingleShapeViewModels().First().SingleShape.BaseShapeElement.ShapeLinesRef.Where(sl => sl.GradingPointKey.Key != Key16.Empty.Key))
                {
                    gp.FabricPieceViewModel.VerticalReferenceGradingPointKey = sl.GradingPointKey;
                    break;
                }
            }

            return returnValue;
        }

        internal void SetGradingPointMirroring(
            ITableItemGradingPointViewModel sourceGp,
            ITableItemGradingPointViewModel targetGp,
            bool withUpdate = true,
            GradingPointDependencyOrientation orientation = GradingPointDependencyOrientation.OnVerticalAxis,
            ITableItemGradingPointViewModel mirrorAxisGp = null)
        {
            // A missing target throws. A missing source fails later, when its fabric piece or
            // dependencies are read.
            if (targetGp == null)
            {
                throw new Exception("Dependency set: mirrorGp not existing!");
            }

            // An axis point equal to the piece's origin adds nothing for vertical mirroring, so it
            // is dropped and the pair is mirrored on the origin axis itself.
            if (mirrorAxisGp != null && orientation == GradingPointDependencyOrientation.OnVerticalAxis)
            {
                var os = sourceGp.FabricPieceViewModel.OriginGradingPointViewModel;
                if (os != null && mirrorAxisGp.Key.Key == os.Key.Key)
                {
                    mirrorAxisGp = null;
                }
            }

            // An existing origin-axis mirroring between the two points is removed first, so the
            // new records do not add to old ones.
            if (targetGp.IsMirroredOnVerticalOriginAxis)
            {
                this.RemoveGradingPointMirroring(sourceGp, targetGp, false);
            }

            // Both points get a mirror dependency naming each other with the same orientation and
            // optional axis key. Either side can therefore find its partner.
            var gdvSource = sourceGp.CreateDependency(GradingPointDependendyKind.Mirror);
            gdvSource.KindMirrorGradingPointMirrored = targetGp.Key;

            if (mirrorAxisGp != null)
            {
                gdvSource.KindMirrorGradingPointAxis = mirrorAxisGp.Key;
            }

            gdvSource.Orientation = orientation;
            sourceGp.AddDependency(gdvSource);

            var gdvTarget = targetGp.CreateDependency(GradingPointDependendyKind.Mirror);
            gdvTarget.KindMirrorGradingPointMirrored = sourceGp.Key;

            if (mirrorAxisGp != null)
            {
                gdvTarget.KindMirrorGradingPointAxis = mirrorAxisGp.Key;
            }

            gdvTarget.Orientation = orientation;
            targetGp.AddDependency(gdvTarget);

            // The axis point records both mirrored points in an `Axis` dependency.
            // `RemoveGradingPointMirroring` and `RemoveGradingPointMirroringLocal` rely on this
            // record.
            if (mirrorAxisGp != null)
            {
                var gdvAxis = mirrorAxisGp.CreateDependency(GradingPointDependendyKind.Axis);
                gdvAxis.KindAxisGradingPoint1 = sourceGp.Key;
                gdvAxis.KindAxisGradingPoint2 = targetGp.Key;
                gdvAxis.Orientation = orientation;
                mirrorAxisGp.AddDependency(gdvAxis);
            }

            // The rebuild here passes false as the third argument, whereas the removal paths pass
            // true.
            if (withUpdate)
            {
                var solBl = this.Shaping.SingleShapeBusinessBaseInternal as SingleShapeBusinessForGrading;
                var sshl = this.Shaping.SingleShapeBusinessBaseInternal as SingleShapeBusinessForLineShape;
                foreach (var itm in sourceGp.FabricPieceViewModel.GetSingleShapeViewModels())
                {
                    solBl?.UpdateSingleShapeForGrading(itm, true, false);
                    sshl?.UpdateSingeShapeForLineShape(itm);
                }
            }
        }

        private void RemoveGradingPointAndAssociatedDimensionings(ITableItemGradingPointViewModel tableItemGradingPointViewModel)
        {
            // Dimensionings go first, because `RemoveAssociatedDimensionings` reads the point's
            // fabric piece and keys. The row is then deleted from the grading point table by key.
            this.RemoveAssociatedDimensionings(tableItemGradingPointViewModel);

            // remove gp itself
            tableItemGradingPointViewModel.FabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.DataTable
                .Remove(tableItemGradingPointViewModel.Key);
        }

        internal bool RemoveGradingPointOfMark(ITableItemGradingPointViewModel tableItemGradingPointViewModel, ref HashSet<Key16> patternElementKeysToDelete)
        {
            // The partner is looked up before any dependency is removed, because the lookup relies
            // on them.
            var mirroredGradingPoint = this.GetMirroredOnVerticalOriginAxisGradingPoint(tableItemGradingPointViewModel);

            // REMOVE (this+mirroring) GradingPointGrouping if grouped and groupd with ont other gradingpoint which is not this
            if (tableItemGradingPointViewModel.IsGrouped)
            {
                var gpg = tableItemGradingPointViewModel.GetGradingPointGroupingViewModel();
                if (gpg != null)
                {
                    var gm = this.Shaping as IShapingGrading;
                    if (gm != null)
                    {
                        // In a group of more than two, only this point leaves the group. A group
                        // of two is dissolved, since one member alone would remain.
                        if (gpg.GradingPointCollection.Count > 2)
                        {
                            gm.GradingPointGroupingBusiness.RemoveGradingPointsFromGroup(new List<ITableItemGradingPointViewModel>() { tableItemGradingPointViewModel });
                        }
                        else
                        {
                            gm.GradingPointGroupingBusiness.UnGroupGradingPoints(new List<ITableItemGradingPointGroupingViewModel>() { gpg });
                        }
                    }
                }
            }

            // remove dependencies and dimesionings
            if (mirroredGradingPoint != null)
            {
                // The partner is stripped of all dependencies and deleted together with its
                // dimensionings, before this point is handled the same way.
                mirroredGradingPoint.DataItem.RemoveAllDependencies();
                this.RemoveGradingPointAndAssociatedDimensionings(mirroredGradingPoint);
            }

            this.RemoveAllGradingPointMirrorings(tableItemGradingPointViewModel);
            this.RemoveAllGradingPositionDependencies(tableItemGradingPointViewModel);
            tableItemGradingPointViewModel.DataItem.RemoveAllDependencies();
            this.RemoveGradingPointAndAssociatedDimensionings(tableItemGradingPointViewModel);

            // Mark rows are removed from every single shape of the piece, for this point and for
            // its partner. Non-empty pattern element keys are gathered for deletion later.
            foreach (var uisvm in tableItemGradingPointViewModel.FabricPieceViewModel.GetSingleShapeViewModels())
            {
                // remove shapemark
                ITableItemShapeMarkViewModel shapeMarkItemToRemove = uisvm.TableShapeMarkViewModel.Items.FirstOrDefault(sm => sm.GradingPointKey.Key == tableItemGradingPointViewModel.Key.Key);

                if (shapeMarkItemToRemove != null)
                {
                    if (shapeMarkItemToRemove.PatternElement.IsKey)
                    {
                        if (shapeMarkItemToRemove.PatternElement.Key.Key != Key16.Empty.Key)
                        {
                            patternElementKeysToDelete.Add(shapeMarkItemToRemove.PatternElement.Key);
                        }
                    }

                    uisvm.TableShapeMarkViewModel.RemoveItem(shapeMarkItemToRemove);
                }

                if (mirroredGradingPoint != null)
                {
                    shapeMarkItemToRemove = uisvm.TableShapeMarkViewModel.Items.FirstOrDefault(sm => sm.GradingPointKey.Key == mirroredGradingPoint.Key.Key);
                    if (shapeMarkItemToRemove != null)
                    {
                        if (shapeMarkItemToRemove.PatternElement.IsKey)
                        {
                            if (shapeMarkItemToRemove.PatternElement.Key.Key != Key16.Empty.Key)
                            {
                                patternElementKeysToDelete.Add(shapeMarkItemToRemove.PatternElement.Key);
                            }
                        }

                        uisvm.TableShapeMarkViewModel.RemoveItem(shapeMarkItemToRemove);
                    }
                }
            }

            // Always reports success once started.
            return true;
        }

        internal bool RemoveGradingPointOfShapeLine(ITableItemGradingPointViewModel gp, bool forceRemoving, bool forceClosingShapeElement = true)
        {
            // Unless forced, the same rules as `IsRemovable` apply. A refusal leaves everything
            // unchanged.
            if (!forceRemoving && !this.IsRemovable(gp))
            {
                return false;
            }

            // REMOVE (this+mirroring) GradingPointGrouping if grouped and groupd with ont other gradingpoint which is not this
            if (gp.IsGrouped)
            {
                var gpg = gp.GetGradingPointGroupingViewModel();
                if (gpg != null)
                {
                    var gm = this.Shaping as IShapingGrading;

                    if (gm != null)
                    {
                        // Same grouping rule as for marks: a group of more than two loses this
                        // point, and a group of two is dissolved.
                        if (gpg.GradingPointCollection.Count > 2)
                        {
                            gm.GradingPointGroupingBusiness.RemoveGradingPointsFromGroup(new List<ITableItemGradingPointViewModel>() { gp });
                        }
                        else
                        {
                            gm.GradingPointGroupingBusiness.UnGroupGradingPoints(new List<ITableItemGradingPointGroupingViewModel>() { gpg });
                        }
                    }
                }
            }

            // The key is kept because the grading-point row is deleted before the shape lines are
            // removed by key.
            var deleteGpKey = gp.Key;

            var mirroredOrOtherSideLastGpKey = Key16.Empty;

            var fabricPiece = gp.FabricPieceViewModel;
            // The special handling only applies to the last point of a half on the base element,
            // because removing it would leave that half open.
            var isCurrentGpTheLastGp = this.IsLastGradingPoint(gp) && this.IsFromShapeElementBase(gp);
            // Mirror partners on the origin axis are removed together with `gp`.
            var mirroredOrOtherSideLastGp = this.GetMirroredOnVerticalOriginAxisGradingPoint(gp);
            var hasMirroredOrOtherSideLastGp = mirroredOrOtherSideLastGp != null;
            if (hasMirroredOrOtherSideLastGp)
            {
                mirroredOrOtherSideLastGpKey = mirroredOrOtherSideLastGp.Key;
            }

            if (isCurrentGpTheLastGp)
            {
                if (hasMirroredOrOtherSideLastGp)
                {
                    // The mirror flags on the lines are cleared without a rebuild, and the
                    // dimensionings of `gp` are dropped early.
                    this.UnmirrorGradingPoint(gp, false);
                    this.RemoveAssociatedDimensionings(gp);
                }
                else
                {
                    // Without a mirror partner, the other side's last base point is used instead.
                    // Its dimensionings are removed, but the point itself is kept and moved below
                    // to close the element.
                    mirroredOrOtherSideLastGp = gp.FabricPieceViewModel.GetGradingPoints().FirstOrDefault(p => this.IsFromShapeElementBase(p) && this.IsLastGradingPoint(p) && p.Key.Key != gp.Key.Key);
                    if (mirroredOrOtherSideLastGp != null)
                    {
                        mirroredOrOtherSideLastGpKey = mirroredOrOtherSideLastGp.Key;
                        this.RemoveAssociatedDimensionings(mirroredOrOtherSideLastGp);
                    }
                }
            }

            // Goes through `Shaping`'s business so a subclass's own removal logic is used.
            this.Shaping.GradingPointBusinessInternal.RemoveAllGradingPositionDependencies(gp);
            if (hasMirroredOrOtherSideLastGp)
            {
                this.Shaping.GradingPointBusinessInternal.RemoveAllGradingPositionDependencies(mirroredOrOtherSideLastGp);
                this.RemoveGradingPointAndAssociatedDimensionings(mirroredOrOtherSideLastGp);
            }

            this.RemoveGradingPointAndAssociatedDimensionings(gp);

            foreach (var uisvm in fabricPiece.GetSingleShapeViewModels())
            {
                // The shape line is found by the saved key, and its element is remembered before
                // the line is deleted.
                var deletingShapeLine = uisvm.TableShapeLineViewModel.DataTable.FirstOrDefault(sl => sl.GradingPointKey.Key == deleteGpKey.Key);
                ITableItemShapeLineViewModel shapeLineItem = uisvm.GetShapeLineItemViewModel(deletingShapeLine);
                IShapeElementDataViewModel shapeElementWithOriginVm = null;
                if (shapeLineItem != null)
                {
                    shapeElementWithOriginVm = shapeLineItem.ShapeElementDataViewModel;
                }

                var solBl = this.Shaping.SingleShapeBusinessBaseInternal as SingleShapeBusinessForGrading;
                var sshl = this.Shaping.SingleShapeBusinessBaseInternal as SingleShapeBusinessForLineShape;
                if (solBl != null)
                {
                    // Mirrored pairs remove both lines with the last argument false. A single
                    // point passes true.
                    if (hasMirroredOrOtherSideLastGp)
                    {
                        solBl.RemoveShapeLine(uisvm, deleteGpKey, false);
                        solBl.RemoveShapeLine(uisvm, mirroredOrOtherSideLastGpKey, false);
                    }
                    else
                    {
                        solBl.RemoveShapeLine(uisvm, deleteGpKey, true);
                    }

                    // Closing step: the kept last point of the other half is moved onto the
                    // current last line of the opposite half. If that half has no line left, it is
                    // moved to (0, 0).
                    if (forceClosingShapeElement & isCurrentGpTheLastGp && (mirroredOrOtherSideLastGp != null))
                    {
                        var sl = uisvm.TableShapeLineViewModel.DataTable.FirstOrDefault(x => x.GradingPointKey.Key == mirroredOrOtherSideLastGp.Key.Key);
                        if (sl != null && shapeElementWithOriginVm != null)
                        {
                            ITableItemRefShapeLine closeShapeLine;
                            // Example: if the kept point lies in the left half, it is moved to the
                            // last remaining right-half line.
                            if (sl.LineLocationForMainLine == LineLocation.LeftHalf)
                            {
                                closeShapeLine = BasicShapeLineFcts.GetLastLineCom(shapeElementWithOriginVm.ShapeElementData, shapeElementWithOriginVm.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable, LineLocation.RightHalf, true);
                            }
                            else
                            {
                                closeShapeLine = BasicShapeLineFcts.GetLastLineCom(shapeElementWithOriginVm.ShapeElementData, shapeElementWithOriginVm.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable, LineLocation.LeftHalf, true);
                            }

                            if (closeShapeLine != null)
                            {
                                sl.SetAndMoveTargetX(closeShapeLine.TargetPositionInCm.X, false, false);
                                sl.SetAndMoveTargetY(closeShapeLine.TargetPositionInCm.Y, false, false);
                            }
                            else
                            {
                                sl.SetAndMoveTargetX(0.0, false, false);
                                sl.SetAndMoveTargetY(0.0, false, false);
                            }
                        }
                    }
                }

                // The line-shape business removes the same lines by key.
                if (sshl != null)
                {
                    if (hasMirroredOrOtherSideLastGp)
                    {
                        sshl.RemoveShapeLine(uisvm, deleteGpKey);
                        sshl.RemoveShapeLine(uisvm, mirroredOrOtherSideLastGpKey);
                    }
                    else
                    {
                        sshl.RemoveShapeLine(uisvm, deleteGpKey);
                    }
                }
            }

            return true;
        }

        private void RemoveAssociatedDimensionings(ITableItemGradingPointViewModel tableItemGradingPointViewModel)
        {
            // If this point is the piece's vertical reference, the reference is cleared on the
            // piece's data. `RemoveInternal` later picks a new one.
            if (tableItemGradingPointViewModel.FabricPieceViewModel.VerticalReferenceGradingPointKey.Key == tableItemGradingPointViewModel.Key.Key)
            {
                tableItemGradingPointViewModel.FabricPieceViewModel.DataItem.VerticalReferenceGradingPointKey = Key16.Empty;
            }

            var shapeCollection = tableItemGradingPointViewModel.ShapeCollectionViewModel;

            // verwendete Bemaßungen entfernen
            foreach (var dimensioningViewModel in shapeCollection.GradingDataViewModel.TableDimensioningViewModel.Items.Where(dim => dim.FabricPieceKey.Key == tableItemGradingPointViewModel.FabricPieceKey.Key).ToList())
            {
                // concrete dimensionings
                foreach (var concreteViewModel in dimensioningViewModel.ConcreteDimensioningCollection.Where(cdim => cdim.StartGradingPointKey.Key == tableItemGradingPointViewModel.Key.Key || cdim.EndGradingPointKey.Key == tableItemGradingPointViewModel.Key.Key).ToList())
                {
                    // Concrete dimensionings of this piece that start or end at the point are
                    // removed through the grading measurement business only. Other measurement
                    // types leave them in place.
                    var bl = this.Shaping.MeasurementBusinessInternal as MeasurementBusinessForGrading;
                    bl?.RemoveConcreteDimensioningInternal(concreteViewModel, true, false);
                }
            }

            // control dimensioning entfernen
            foreach (var concreteViewModel in shapeCollection.GradingDataViewModel.TableControlDimensioningViewModel.Items.Where(cdim => cdim.StartGradingPointKey.Key == tableItemGradingPointViewModel.Key.Key || cdim.EndGradingPointKey.Key == tableItemGradingPointViewModel.Key.Key).ToList())
            {
                // Control dimensionings are matched by key across the whole shape collection,
                // without a fabric piece filter.
                concreteViewModel.TableControlDimensioningViewModel.RemoveItem(concreteViewModel);
            }
        }

        internal bool UnmirrorGradingPoint(ITableItemGradingPointViewModel gp, bool withUpdate = true)
        {
            // Only `Pattern` projects can be unmirrored here. Other kinds show a message and
            // return false without changes.
            if (gp.FabricPieceViewModel.ShapeCollectionViewModel.ShapeCollection.PatternProject.ProjectKind != PatternProjectKind.Pattern)
            {
                PhxMessageBox.Show("Method UnmirrorGradingPoint() not valid in this mode!");
                return false;
            }

            // Points not mirrored on the vertical origin axis are left untouched and report false.
            if (!gp.IsMirroredOnVerticalOriginAxis)
            {
                return false;
            }

            // The partner is read before `RemoveGradingPointMirroring` deletes the dependency that
            // leads to it.
            var mirroredGradingPointVieModel = this.GetMirroredOnVerticalOriginAxisGradingPoint(gp);

            this.RemoveGradingPointMirroring(gp, mirroredGradingPointVieModel, false);

            foreach (var uisvm in gp.FabricPieceViewModel.GetSingleShapeViewModels())
            {
                // In every single shape, the main lines of both points lose their mirror state.
                // Their element's geometry mirror type becomes `None`, and the mirrored-line keys
                // are emptied.
                foreach (var shapeLineItem in uisvm.TableShapeLineViewModel.Items.Where(sl => sl.IsMainLine && (sl.GradingPointKey.Key == gp.Key.Key || sl.GradingPointKey.Key == mirroredGradingPointVieModel.Key.Key)))
                {
                    shapeLineItem.ShapeElementDataViewModel.ShapeElementData.GeometryMirrorType = MirrorKind.None;
                    if (uisvm.ShapeData.PatternProject.ProjectKind == PatternProjectKind.Pattern)
                    {
                        shapeLineItem.DataItem.ShapeLineMirroredKey = Key16.Empty;
                    }

                    // The next main line after each affected line also has its mirrored-line key
                    // cleared.
                    var nextKey = BasicShapeLineFcts.GetNextLineCom(shapeLineItem.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable, shapeLineItem.ShapeElementDataViewModel.ShapeElementData, shapeLineItem.Key, true);
                    ITableItemRefShapeLine nextShapeLineItem;

                    if (shapeLineItem.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable.TryGetValue(nextKey, out nextShapeLineItem))
                    {
                        if (uisvm.ShapeData.PatternProject.ProjectKind == PatternProjectKind.Pattern)
                        {
                            nextShapeLineItem.ShapeLineMirroredKey = Key16.Empty;
                        }
                    }
                }

                // With updates enabled, each single shape is rebuilt right after its lines are
                // changed, rather than once at the end.
                if (withUpdate)
                {
                    var solBl = this.Shaping.SingleShapeBusinessBaseInternal as SingleShapeBusinessForGrading;
                    var sshl = this.Shaping.SingleShapeBusinessBaseInternal as SingleShapeBusinessForLineShape;
                    solBl?.UpdateSingleShapeForGrading(uisvm, true, true);
                    sshl?.UpdateSingeShapeForLineShape(uisvm);
                }
            }

            return true;
        }
    }
}
