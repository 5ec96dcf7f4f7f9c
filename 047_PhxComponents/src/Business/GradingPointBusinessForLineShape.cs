/*
 * Grading point rules for line shapes. The class finds which other grading points of the same
 * fabric piece may become a position-dependency partner of a source point on one axis, tells
 * whether a point lies in the left half, and creates a paired position dependency. Both the
 * candidate search and the dependency setup take their size and positions from the piece's first
 * single shape. Setting a dependency writes a Position dependency into each of the two points and
 * moves a shape-mark partner onto the source's coordinate through the shaping's single shape
 * business. Unless told otherwise, it then refreshes every single shape of the piece.
 */
using Phx.Components.Business.Base;
using Phx.Components.Business.LineShape;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business
{
    internal class GradingPointBusinessForLineShape : GradingPointBusinessBase, IGradingPointBusinessForLineShape
    {
        internal GradingPointBusinessForLineShape(ShapingLineShape shaping) : base(shaping) 
        { 
        }

        /// <summary>
        /// Hides the base property with a typed view; the `as` cast gives null for any other
        /// shaping type, but the constructor only accepts a ShapingLineShape.
        /// </summary>
        public new ShapingLineShape Shaping => base.Shaping as ShapingLineShape;

        public ITableItemRefPositionInfoBaseViewModel GetRefPositionInfoBaseVm(ITableItemGradingPointViewModel gp)
        {
            // A null grading point gives null instead of throwing.
            if (gp == null)
            {
                return null;
            }
            // Passes null as the size, so the grading point view model chooses which size's
            // position info to return.
            return gp.GetRefPositionInfoBaseVm(null);
        }

        /// <summary>
        /// An iterator, so nothing runs until the result is enumerated, and exceptions from First
        /// surface during enumeration. A candidate must be another point of the same piece, must
        /// not be excluded by IsOriginFromAdditionalShapeElementWithOnlyOneSide, and must not be a
        /// completion shape line. It must have no mirror or position dependency with the source on
        /// the requested axis or on both axes, and must not share a fixed direction with the source
        /// that blocks that axis.
        /// </summary>
        public IEnumerable<ITableItemGradingPointViewModel> GetPossibleGradingPointsToSetGradingPointPositionDependencyForLineShape(ITableItemGradingPointViewModel gradingPointSource, bool isHorizontal)
        {
            // Only one of the two single axes is produced here, never OnBothAxis.
            GradingPointDependencyOrientation orientation = isHorizontal ? GradingPointDependencyOrientation.OnHorizontalAxis : GradingPointDependencyOrientation.OnVerticalAxis;

            ISingleShapeDataViewModel singleShape;
            Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.IShapeSizeDataViewModel size;
            {
                // Size comes from the piece's first single shape; First throws if the piece has
                // none.
                size = gradingPointSource.FabricPieceViewModel.GetSingleShapeViewModels().First().ShapeSizeDataViewModel;
                singleShape = gradingPointSource.FabricPieceViewModel.GetSingleShapeViewModel(size);
            }

            bool isSourceShapeMark = gradingPointSource.GetRefPositionInfoBaseVm(size).IsShapeMark && false /* gradingPointSource.OriginKind == OriginKind.Intermediate (other version) */;
            // When the source is a shape line marked as a completion line, the method yields
            // nothing. First throws if no shape line carries the source's key.
            if (gradingPointSource.GetRefPositionInfoBaseVm(size).IsShapeLine && singleShape.TableShapeLineViewModel.Items.First(sl => sl.GradingPointKey.Key == gradingPointSource.Key.Key).IsCompletionLine)
            { 
            }
            else
            {
                foreach (ITableItemGradingPointViewModel gp in gradingPointSource.FabricPieceViewModel.GetGradingPoints())
                {
                    if (gp != gradingPointSource)
                    {
                        bool isTargetShapeMark = gp.GetRefPositionInfoBaseVm(size).IsShapeMark && false /* gp.OriginKind == OriginKind.Intermediate (other version) */;
                        if (isSourceShapeMark || isTargetShapeMark)
                        {
                            // Points for which IsOriginFromAdditionalShapeElementWithOnlyOneSide
                            // holds are not offered.
                            if (!IsOriginFromAdditionalShapeElementWithOnlyOneSide(gp))
                            {
                                // Short-circuit: the shape line lookup only runs for shape lines,
                                // so shape marks pass without it; completion lines are rejected.
                                if (!gp.GetRefPositionInfoBaseVm(size).IsShapeLine || !singleShape.TableShapeLineViewModel.Items.First(sl => sl.GradingPointKey.Key == gp.Key.Key).IsCompletionLine)
                                {
                                    bool isPossible = true;

                                    // Mirror dependencies are stored on the source, so only the
                                    // source's collection is searched.
                                    List<IGradingPointDependencyViewModel> mirrorDependencies = gradingPointSource.GradingPointDependenciesCollection.Where(itm => itm.Kind == GradingPointDependendyKind.Mirror).ToList();
                                    if (mirrorDependencies.Any())
                                    {
                                        foreach (IGradingPointDependencyViewModel item in mirrorDependencies)
                                        {
                                            if (item.KindMirrorGradingPointMirroredViewModel == gp || item.KindMirrorGradingPointAxisViewModel == gp)
                                            {
                                                // A mirror link on the same axis, or on both axes,
                                                // blocks the pair. Example: a mirror OnVerticalAxis
                                                // with gp does not block a horizontal request
                                                // (isHorizontal true).
                                                if ((item.Orientation == GradingPointDependencyOrientation.OnHorizontalAxis && isHorizontal) || (item.Orientation == GradingPointDependencyOrientation.OnVerticalAxis && !isHorizontal) || (item.Orientation == GradingPointDependencyOrientation.OnBothAxis))
                                                {
                                                    isPossible = false;
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    if (isPossible)
                                    {
                                        // Fixed directions are read per point for the current
                                        // size, by the base class helper.
                                        FixedDirectionType thisFixedType = GetFixedDirectionInCurrentSize(gradingPointSource);
                                        FixedDirectionType otherFixedType = GetFixedDirectionInCurrentSize(gp);

                                        if (orientation == GradingPointDependencyOrientation.OnHorizontalAxis || orientation == GradingPointDependencyOrientation.OnBothAxis)
                                        {
                                            // A horizontal dependency is impossible when both
                                            // points are fixed vertically. Example: source
                                            // Vertical and target Both is rejected; source
                                            // Vertical and target Horizontal is kept.
                                            if (thisFixedType == FixedDirectionType.Vertical || thisFixedType == FixedDirectionType.Both)
                                            {
                                                if (otherFixedType == FixedDirectionType.Vertical || otherFixedType == FixedDirectionType.Both)
                                                {
                                                    isPossible = false;
                                                }
                                            }
                                        }

                                        if (isPossible)
                                        {
                                            if (orientation == GradingPointDependencyOrientation.OnVerticalAxis || orientation == GradingPointDependencyOrientation.OnBothAxis)
                                            {
                                                // Same rule for the vertical axis, using horizontal
                                                // fixing.
                                                if (thisFixedType == FixedDirectionType.Horizontal || thisFixedType == FixedDirectionType.Both)
                                                {
                                                    if (otherFixedType == FixedDirectionType.Horizontal || otherFixedType == FixedDirectionType.Both)
                                                    {
                                                        isPossible = false;
                                                    }
                                                }
                                            }

                                            if (isPossible)
                                            {
                                                // Skips a partner already tied to the source by a
                                                // Position dependency on this axis or both, so the
                                                // same pair is not offered twice.
                                                List<IGradingPointDependencyViewModel> positionDependencies = gradingPointSource.GradingPointDependenciesCollection.Where(itm => itm.Kind == GradingPointDependendyKind.Position).ToList();
                                                if (positionDependencies.Any())
                                                {
                                                    foreach (IGradingPointDependencyViewModel item in positionDependencies)
                                                    {
                                                        if (item.KindPositionGradingPointViewModel == gp)
                                                        {
                                                            if ((item.Orientation == GradingPointDependencyOrientation.OnHorizontalAxis && isHorizontal) || (item.Orientation == GradingPointDependencyOrientation.OnVerticalAxis && !isHorizontal) || (item.Orientation == GradingPointDependencyOrientation.OnBothAxis))
                                                            {
                                                                isPossible = false;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }

                                                if (isPossible)
                                                {
                                                    yield return gp;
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
        }

        /// <summary>
        /// Uses the first single shape's size. A negative X in stitches means the left half, so X
        /// equal to 0 counts as right. A piece without shapes returns false.
        /// </summary>
        /// <summary>
        /// A line shape point is never made symmetrical on its own: the mirror action (Mirror) is
        /// the grading business's; a line shape mirrors whole shape lines.
        /// </summary>
        public override bool CanBeMirrored(ITableItemGradingPointViewModel gradingPointViewModel) => false;

        public bool IsLocationLeftHalf(ITableItemGradingPointViewModel gp)
        {
            ISingleShapeDataViewModel singleShape = gp.FabricPieceViewModel.GetSingleShapeViewModels().FirstOrDefault();
            if (singleShape == null)
            {
                return false;
            }
            Position<int> pos = gp.GetRefPositionInfoBaseVm(singleShape.ShapeSizeDataViewModel).DataItem.AbsolutePositionInStitches;
            return pos.X < 0;
        }

        /// <summary>
        /// Throws on a null partner. Both dependencies are added before any position check, so they
        /// stay even when the method later returns early. withUpdate false leaves refreshing the
        /// single shapes to the caller.
        /// </summary>
        internal void SetGradingPointPositionDependency(ITableItemGradingPointViewModel sourceGp, ITableItemGradingPointViewModel partnerGp, GradingPointDependencyOrientation orientation, bool withUpdate = true)
        {
            if (partnerGp == null)
            {
                throw new Exception("Dependeny set: partnerGp not existing!");
            }

            // The dependency is stored on both points, each naming the other by key with the same
            // orientation.
            IGradingPointDependencyRef refSource = sourceGp.CreateDependency(GradingPointDependendyKind.Position);
            refSource.KindPositionGradingPoint = partnerGp.Key;
            refSource.Orientation = orientation;
            sourceGp.AddDependency(refSource);

            IGradingPointDependencyRef refPartner = partnerGp.CreateDependency(GradingPointDependendyKind.Position);
            refPartner.KindPositionGradingPoint = sourceGp.Key;
            refPartner.Orientation = orientation;
            partnerGp.AddDependency(refPartner);

            ISingleShapeDataViewModel singleShape;
            {
                // Uses the first single shape as the reference size; First throws if the piece has
                // none.
                singleShape = sourceGp.FabricPieceViewModel.GetSingleShapeViewModels().First();
            }

            ITableItemRefPositionInfoBaseViewModel posRefSource = sourceGp.GetRefPositionInfoBaseVm(singleShape.ShapeSizeDataViewModel);
            ITableItemRefPositionInfoBaseViewModel posRefPartner = partnerGp.GetRefPositionInfoBaseVm(singleShape.ShapeSizeDataViewModel);
            // Without position info for either point, no move and no update happen, even with
            // withUpdate true.
            if (posRefSource == null || posRefPartner == null)
            {
                return;
            }

            // Only the partner is moved; the source is the anchor.
            List<ITableItemGradingPointViewModel> updateInfo = new List<ITableItemGradingPointViewModel>() { partnerGp };

            // Reads the source's position from the shape mark table for a shape mark, otherwise
            // from the shape line table; First throws if no row has the key.
            Position<int> posSource = IsShapeMark(sourceGp) ? singleShape.TableShapeMarkViewModel.Items.First(sm => sm.GradingPointKey.Key == sourceGp.Key.Key).DataItem.AbsolutePositionInStitches : singleShape.TableShapeLineViewModel.Items.First(sl => sl.GradingPointKey.Key == sourceGp.Key.Key).DataItem.AbsolutePositionInStitches;
            // Only a shape-mark partner is moved; a shape-line partner keeps its position.
            if (Shaping.GradingPointBusinessInternal.IsShapeMark(partnerGp))
            {
                Position<int> posPartner = IsShapeMark(partnerGp) ? singleShape.TableShapeMarkViewModel.Items.First(sm => sm.GradingPointKey.Key == partnerGp.Key.Key).DataItem.AbsolutePositionInStitches : singleShape.TableShapeLineViewModel.Items.First(sl => sl.GradingPointKey.Key == partnerGp.Key.Key).DataItem.AbsolutePositionInStitches;
                // A horizontal-axis dependency aligns Y. Example: source Y 120 and partner Y 100
                // move the partner by (0, 20). Skipped if either point's Y is fixed in all sizes.
                if (orientation == GradingPointDependencyOrientation.OnHorizontalAxis && !posRefSource.IsAbsolutePositionYFixedAllSizes && !posRefPartner.IsAbsolutePositionYFixedAllSizes)
                {
                    Shaping.SingleShapeBusiness.MoveGradingPointsForLineShape(singleShape, updateInfo, 0, posSource.Y - posPartner.Y);
                }
                // A vertical-axis dependency aligns X in the same way, skipped when either X is
                // fixed in all sizes.
                if (orientation == GradingPointDependencyOrientation.OnVerticalAxis && !posRefSource.IsAbsolutePositionXFixedAllSizes && !posRefPartner.IsAbsolutePositionXFixedAllSizes)
                {
                    Shaping.SingleShapeBusiness.MoveGradingPointsForLineShape(singleShape, updateInfo, posSource.X - posPartner.X, 0);
                }
            }

            if (withUpdate)
            {
                // Updates every single shape of the piece, not only the first one used above.
                foreach (ISingleShapeDataViewModel singleShapeItem in sourceGp.FabricPieceViewModel.GetSingleShapeViewModels())
                {
                    Shaping.SingleShapeBusiness.UpdateSingeShapeForLineShape(singleShapeItem);
                }
            }
        }
    }
}
