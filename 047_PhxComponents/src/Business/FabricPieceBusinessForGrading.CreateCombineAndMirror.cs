/*
 * Creates, combines, moves and mirrors fabric pieces and shape elements for grading. The geometry
 * work is handed to the grading-point and single-shape business objects reached through Shaping.
 * New pieces are first added to the fabric-piece data table. The matching view model is then
 * looked up by key among the view-model items, and all later work goes through that view model.
 * The shared Shaping.IgnoreUpdate flag holds back calculation and rasterizing while a combined
 * piece is assembled, and it is reset before the per-shape updates run.
 */
using Phx.Components.Business.Grading;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Extensions.UI;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Ink;

namespace Phx.Components.Business
{
    internal partial class FabricPieceBusinessForGrading : FabricPieceBusinessBase, IFabricPieceBusinessForGrading
    {
        /// <summary>
        /// Casts the base Shaping to ShapingGrading, giving null if it is another type. The
        /// constructor passes a ShapingGrading to the base, so the grading business objects used
        /// below can be reached through it.
        /// </summary>
        public ShapingGrading Shaping => base.Shaping as ShapingGrading;

        #region Constructor

        internal FabricPieceBusinessForGrading(ShapingGrading shaping) :
            base(shaping)
        {
        }

        #endregion

        #region Create shape element

        public void CreateAsymmetricalShapeElement(ITableItemFabricPieceViewModel fabricPieceViewModel, Position<double> elementPosition, ShapeElementType shapeElementType = ShapeElementType.Base)
        {
            // Both public create methods forward to the same grading helper and differ only in the
            // symmetric flag.
            CreateShapeElementForGrading(fabricPieceViewModel: fabricPieceViewModel, elementPosition: elementPosition, shapeElementType: shapeElementType, symmetric: false);
        }

        public void CreateSymmetricalShapeElement(ITableItemFabricPieceViewModel fabricPieceViewModel, Position<double> elementPosition, ShapeElementType shapeElementType = ShapeElementType.Base)
        {
            CreateShapeElementForGrading(fabricPieceViewModel: fabricPieceViewModel, elementPosition: elementPosition, shapeElementType: shapeElementType, symmetric: true);
        }

        #endregion Create shape element

        #region Create fabric piece

        public Dictionary<Key16, Key16> DuplicateShapeElement(IShapeElementDataViewModel sourceShapeElementDataViewModel, Position<double> elementPosition, ITableItemFabricPieceViewModel targetFabricPiece = null)
        {
            // Returns the key dictionary produced by the internal duplication unchanged; a null
            // targetFabricPiece is passed through as is.
            return DuplicateShapeElementInternal(sourceShapeElementDataViewModel, elementPosition, targetFabricPiece);
        }

        public ITableItemFabricPieceViewModel AddNewFabricPiece(IShapeCollectionViewModel shapeCollectionViewModel, bool withStart, Position<double> gradingViewPosition)
        {
            // The piece is created first; the returned object is then used only to preset its
            // protection rows before the fresh view model is looked up below.
            var newFabricPieceViewModel = CreateFabricPieceInternal(shapeCollectionViewModel, withStart, gradingViewPosition);

            // Preselect other ProtectionRows 
            newFabricPieceViewModel.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = new UnionKeKeyOrId(ConstantId.DefaultProtectionRowsModuleWithComb);
            // Later steps work on the view model found by key in the grading data's fabric-piece
            // items, not on the object returned by the create call. If no item has that key, the
            // method returns null and no base shape element or grading points are built.
            var newFabricPieceViewModelfresh = shapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items.FirstOrDefault(fp => fp.Key.Key == newFabricPieceViewModel.Key.Key);
            if (newFabricPieceViewModelfresh == null)
            {
                return null;
            }
            // Builds the base shape element, whose grading points are read back in list order on
            // the next line.
            CreateBaseShapeElementForGrading(fabricPieceViewModel: newFabricPieceViewModelfresh, withStart: withStart, gradingViewPosition: gradingViewPosition /* rasterize: true - other version */);
            var gps = newFabricPieceViewModelfresh.GetGradingPoints().ToList();
            // Joins the first grading point horizontally to the third, so the list must hold at
            // least three points here; with fewer, the index throws.
            Shaping.GradingPointBusiness.JoinGradingPoints(sourceGradingPoint: gps[0], clientGradingPoint: gps[2], isHorizontal: true);
            // With a start part there is a further pair, the second and fourth points, so at least
            // four points are needed. This pair is joined with the default orientation.
            if (withStart)
            {
                Shaping.GradingPointBusiness.JoinGradingPoints(gps[1], gps[3]);
            }
            // Each single shape is updated once the grading points are joined, before the
            // single-shape values are set.
            foreach (var singleShape in newFabricPieceViewModelfresh.GetSingleShapeViewModels())
            {
                Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(singleShapeDataViewModel: singleShape /* rasterize: true, recreate: true, updateTranslation: true - other version: no such update options here */);
            }

            // After all values are set, every single shape is updated a second time, so the shapes
            // reflect the new values.
            SetSingleShapesValues(newFabricPieceViewModelfresh, SingleShapesChanges.Everything);
            var lastIgnore = Shaping.IgnoreUpdate;
            Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;
            Shaping.IgnoreUpdate = lastIgnore;

            foreach (var singleShape in newFabricPieceViewModelfresh.GetSingleShapeViewModels())
            {
                Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(singleShapeDataViewModel: singleShape /* rasterize: true, recreate: true, updateTranslation: true - other version: no such update options here */);
            }
            return newFabricPieceViewModelfresh;
        }

        public ITableItemFabricPieceViewModel CombineFabricPieces(ITableItemGradingPointViewModel startLeftGp, ITableItemGradingPointViewModel endLeftGp, ITableItemGradingPointViewModel startRightGp, ITableItemGradingPointViewModel endRightGp, Point uiPosition)
        {
            // Each side's piece is taken from its start grading point; the matching end point is
            // expected to belong to the same piece.
            var leftFabricPieceViewModel = startLeftGp.FabricPieceViewModel;
            var rightFabricPieceViewModel = startRightGp.FabricPieceViewModel;
            // Updates are suppressed while the new piece, its origin point and both sides' points
            // are built. They are only switched back on, to None rather than to the earlier value,
            // just before the final update loop, or before the early return below.
            Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;

            // The new piece is created in the left piece's fabric-piece data table and gets the
            // next free main key from it.
            var tableFabricPieceCollection = leftFabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.DataTable;
            var newFabricPiece = tableFabricPieceCollection.CreateItem();
            newFabricPiece.Key = tableFabricPieceCollection.GetNextFreeMainKey();

            // Finds a name that no existing piece uses, going by the translated text of each name.
            // With "N" and "N_1" both taken: i=1 finds "N" and sets suffix "_1"; i=2 finds "N_1"
            // and sets "_2"; i=3 finds "N_2" free and appends it.
            StringBuilder nameBuilder = new StringBuilder(string.Empty);
            nameBuilder.Append(TranslationManager.Translation["NewCombinedFabricPiece"]);
            string suffix = String.Empty;
            for (ushort i = 1; i < ushort.MaxValue; i++)
            {
                if (tableFabricPieceCollection.Any(fp => TranslationManager.GetTextByGID(fp.Name) == nameBuilder?.ToString() + suffix))
                {
                    suffix = "_" + i.ToString();
                }
                else
                {
                    nameBuilder.Append(suffix);
                    break;
                }
            }
            // Apart from the name, every copied setting comes from the left piece; the right piece
            // only contributes its points later.
            newFabricPiece.Name = nameBuilder.ToString();
            leftFabricPieceViewModel.StartData.CopyTo(newFabricPiece.StartData);
            newFabricPiece.ShapeKind = leftFabricPieceViewModel.ShapeKind;
            newFabricPiece.CountOfPiecesToKnit = leftFabricPieceViewModel.CountOfPiecesToKnit;
            // The distance of shape parts is filled from the left piece's DistanceLeftRight value.
            newFabricPiece.DistanceOfShapePartsInNeedles = leftFabricPieceViewModel.DistanceLeftRight;
            newFabricPiece.FillKnittingElementOrNeedleAction = leftFabricPieceViewModel.FillKnittingElementOrNeedleAction;
            newFabricPiece.GaugeId = leftFabricPieceViewModel.GaugeId;
            newFabricPiece.IsPrintShape = leftFabricPieceViewModel.IsPrintShape;
            newFabricPiece.IsShapeWithSeparation = leftFabricPieceViewModel.IsShapeWithSeparation;
            newFabricPiece.KnittingTechnology = leftFabricPieceViewModel.KnittingTechnology;
            newFabricPiece.LinkingRowPosition = leftFabricPieceViewModel.LinkingRowPosition;
            newFabricPiece.LinkingRowStitchLengthKey = leftFabricPieceViewModel.LinkingRowStitchLengthKey;
            newFabricPiece.IsShowAndUseShape = leftFabricPieceViewModel.IsShowAndUseShape;
            newFabricPiece.StitchDensityPatternKey = leftFabricPieceViewModel.StitchDensityPatternKey;
            newFabricPiece.StitchDensityStartKey = leftFabricPieceViewModel.StitchDensityStartKey;
            newFabricPiece.IsUnevenNumberedWidth = leftFabricPieceViewModel.IsUnevenNumberedWidth;
            newFabricPiece.PatternColorKey = leftFabricPieceViewModel.PatternColorKey;
            leftFabricPieceViewModel.ProtectionRowsRef.CopyTo(newFabricPiece.ProtectionRowsRef);

            // Only after the table holds the new item can its view model be found below.
            tableFabricPieceCollection.Add(newFabricPiece);

            var fabricPieceViewModel = leftFabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items.FirstOrDefault(fp => fp.Key.Key == newFabricPiece.Key.Key);
            // Updates are switched back on before returning null. The data item added above stays
            // in the table.
            if (fabricPieceViewModel == null)
            {
                Shaping.IgnoreUpdate = Ignore.None;
                return null;
            }
            // The grading-point table is used through its ITableRefBase<ITableItemRefGradingPoint>
            // interface to create and add the new piece's point.
            var gpTable = (fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.DataTable as ITableRefBase<ITableItemRefGradingPoint>);

            var gradingPointItem = gpTable.CreateItem();
            // The key counts down from the top of the ushort range by the piece key: piece key 3
            // gives grading point key 65532.
            gradingPointItem.Key = new Key16((ushort)(UInt16.MaxValue - fabricPieceViewModel.Key.Key));
            gradingPointItem.FabricPieceKey = fabricPieceViewModel.Key;
            // gradingPointItem.OriginKind = OriginKind.ShapeElementOriginGradingPoint; (other version: OriginKind holds no such value)
            gradingPointItem.ShapeTypeControlId = Guid.Empty;
            gpTable.Add(gradingPointItem);

            // Builds the base shape element without a start part and at the default view position;
            // the view position is set on each shape at the end.
            CreateBaseShapeElementForGrading(fabricPieceViewModel: fabricPieceViewModel, withStart: false, gradingViewPosition: default /* rasterize: false - other version */);
            // Copies the points between each side's start and end grading point into the new
            // piece, the left side into the left half and the right side into the right half.
            AddPointsForOneSide(leftFabricPieceViewModel, fabricPieceViewModel, startLeftGp, endLeftGp, LineLocation.LeftHalf);
            AddPointsForOneSide(rightFabricPieceViewModel, fabricPieceViewModel, startRightGp, endRightGp, LineLocation.RightHalf);

            SetSingleShapesValues(fabricPieceViewModel, SingleShapesChanges.Everything);
            // Updates are switched back on, to None, before the loop, so that the per-shape
            // updates run. The value that was set before this method ran is not restored.
            Shaping.IgnoreUpdate = Ignore.None;
            foreach (var singleShape in fabricPieceViewModel.GetSingleShapeViewModels())
            {
                Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(singleShapeDataViewModel: singleShape /* rasterize: true, recreate: true, updateTranslation: false - other version: no such update options here */);
                // Every single shape of the combined piece gets the same grading-view position,
                // taken from the UI point.
                singleShape.MetaDataViewModel.GradingViewPosition = uiPosition.ToPosition();
            }
            return fabricPieceViewModel;
        }

        public ITableItemFabricPieceViewModel CombineFabricPieces(ITableItemFabricPieceViewModel leftFabricPieceViewModel, ITableItemFabricPieceViewModel rightFabricPieceViewModel, Point uiPosition)
        {
            // The left piece's selected shape size decides whether a point lies in the left half.
            // That size is used for both pieces.
            var selectedShapeSize = leftFabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel;
            var startLeftGp = leftFabricPieceViewModel.OriginGradingPointViewModel;
            // The left end is the first point that lies in the left half, is a last grading point
            // and comes from the base shape element. The right end uses the same test with the
            // half reversed.
            var endLeftGp = leftFabricPieceViewModel.GetGradingPoints().FirstOrDefault(gp => Shaping.GradingPointBusinessInternal.GetIsLocationLeftHalf(gp, selectedShapeSize) && Shaping.GradingPointBusinessInternal.IsLastGradingPoint(gp) && Shaping.GradingPointBusinessInternal.IsFromShapeElementBase(gp));
            var startRightGp = rightFabricPieceViewModel.OriginGradingPointViewModel;
            var endRightGp = rightFabricPieceViewModel.GetGradingPoints().FirstOrDefault(gp => !Shaping.GradingPointBusinessInternal.GetIsLocationLeftHalf(gp, selectedShapeSize) && Shaping.GradingPointBusinessInternal.IsLastGradingPoint(gp) && Shaping.GradingPointBusinessInternal.IsFromShapeElementBase(gp));
            // If any of the four points is missing, nothing is created and null is returned.
            if (startLeftGp != null && endLeftGp != null && startRightGp != null && endRightGp != null)
            {
                return CombineFabricPieces(startLeftGp, endLeftGp, startRightGp, endRightGp, uiPosition);
            }
            return null;
        }

        #endregion Create fabric piece

        #region Move and Mirror

        public void MoveShapeElement(IShapeElementDataViewModel shapeElementDataViewModel, Point offset)
        {
            // The main lines are moved with their own update, and then the whole single shape is
            // updated for grading.
            Shaping.SingleShapeBusinessBaseInternal.MoveMainLines(shapeElementDataViewModel, offset, withUpdate: true);
            Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(singleShapeDataViewModel: shapeElementDataViewModel.SingleShapeDataViewModel /* rasterize: true, recreate: false, updateTranslation: false - other version: no such update options here */);
        }

        public bool CanMirrorShapeElement(IShapeElementDataViewModel shapeElementDataViewModel, bool onHorizontalAxis)
        {
            // Collects the grading points of main lines whose position on the mirror axis is fixed
            // for all sizes. That is Y when mirroring on the horizontal axis and X otherwise.
            var fixGradingPoints = (onHorizontalAxis
                ? shapeElementDataViewModel.TableItemShapeLineCollection.Where(sl => sl.IsMainLine && sl.IsAbsolutePositionYFixedAllSizes)
                    .Select(sl => sl.TableItemGradingPointViewModel)
                : shapeElementDataViewModel.TableItemShapeLineCollection.Where(sl => sl.IsMainLine && sl.IsAbsolutePositionXFixedAllSizes)
                    .Select(sl => sl.TableItemGradingPointViewModel))
                .ToList();

            // The origin mark point counts as fixed under the same rule for the same axis.
            if (onHorizontalAxis)
            {
                if (shapeElementDataViewModel.OriginShapeMarkPointViewModel.IsAbsolutePositionYFixedAllSizes)
                {
                    fixGradingPoints.Add(shapeElementDataViewModel.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel);
                }
            }
            else
            {
                if (shapeElementDataViewModel.OriginShapeMarkPointViewModel.IsAbsolutePositionXFixedAllSizes)
                {
                    fixGradingPoints.Add(shapeElementDataViewModel.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel);
                }
            }

            // Mirroring is allowed with at most one fixed point. With two or more, the element
            // cannot be flipped on that axis.
            if (fixGradingPoints.Count > 1)
            {
                return false;
            }

            var shapeSize = shapeElementDataViewModel.SingleShapeDataViewModel.ShapeSizeDataViewModel;
            // Every grading point grouped with one of this element's points must refer, for the
            // element's shape size, to a shape line of this same element. A grouping with any
            // other kind of reference or element blocks mirroring.
            foreach (var itemShapeLineViewModel in shapeElementDataViewModel.TableItemShapeLineCollection.Where(sl => sl.TableItemGradingPointViewModel != null))
            {
                var gradingPointGp = itemShapeLineViewModel.TableItemGradingPointViewModel.GetGradingPointGroupingViewModel();
                if (gradingPointGp != null)
                {
                    foreach (var gradingPoint in gradingPointGp.GradingPointCollection)
                    {
                        if ((gradingPoint.GetRefPositionInfoBaseVm(shapeSize) as ITableItemShapeLineViewModel) is not ITableItemShapeLineViewModel test)
                        {
                            return false;
                        }
                        if (test.ShapeElementDataViewModel.Key.Key != shapeElementDataViewModel.Key.Key)
                        {
                            return false;
                        }
                    }
                }
            }

            // Reached only when at most one point is fixed and every grouped point refers back to
            // this element.
            return true;
        }

        public void MirrorShapeElementVertical(IShapeElementDataViewModel shapeElementDataViewModel)
        {
            // Vertical mirroring passes false for the horizontal-axis flag, and horizontal
            // mirroring passes true.
            MirrorShapeElement(shapeElementDataViewModel, false);
        }

        public void MirrorShapeElementHorizontal(IShapeElementDataViewModel shapeElementDataViewModel)
        {
            MirrorShapeElement(shapeElementDataViewModel, true);
        }

        #endregion

        #region Private functions

        private void InsertMiddleLine(ITableItemFabricPieceViewModel fabricPiece, bool removeLeftSide, ISingleShapeDataViewModel singleShapeDataViewModel)
        {
            var mainLines = singleShapeDataViewModel.TableShapeLineViewModel.DataTable;
            // Works on the half that is kept: removing the left side means inserting on the right
            // half, and the other way round.
            var lineLocation = removeLeftSide ? LineLocation.RightHalf : LineLocation.LeftHalf;
            // Takes the last main line of the base shape element in that half. If there is none,
            // or its grading point is not among the piece's points, nothing is inserted.
            var insertLine = singleShapeDataViewModel.BaseShapeElementDataViewModel.ShapeElementData.GetLastLineCom(mainLines, lineLocation, true);
            if (insertLine == null)
            {
                return;
            }
            var startShapeLine = singleShapeDataViewModel.TableShapeLineViewModel.Items.FirstOrDefault(sl => sl.IsStartForMainLine && sl.LineLocationForMainLine == lineLocation);
            var insertShapeGradingPoint = fabricPiece.GetGradingPoints().FirstOrDefault(gp => gp.Key.Key == insertLine.GradingPointKey.Key);
            if (insertShapeGradingPoint == null)
            {
                return;
            }

            // A line at or below zero height gets only one middle point. That happens only when
            // the line is zero stitches wide and a start line exists; otherwise nothing is added.
            if (insertLine.AbsolutePositionInCm.Y <= 0)
            {
                if (insertLine.LineSizeXInStitches == 0)
                {
                    if (startShapeLine != null)
                    {
                        // The middle point is created with insertToStart false. Every single
                        // shape's line on that point is marked as a start line.
                        var insertMiddlePoint = Shaping.SingleShapeBusinessBaseInternal.CreateGradingPointForMiddleLine(fabricPiece: fabricPiece, connectedPoint: insertShapeGradingPoint, lineLocation: lineLocation, insertToStart: false);
                        foreach (var singleShape in fabricPiece.GetSingleShapeViewModels())
                        {
                            var middleStartLine = singleShape.TableShapeLineViewModel.Items.FirstOrDefault(sl => sl.GradingPointKey.Key == insertMiddlePoint.Key.Key);
                            if (middleStartLine != null)
                            {
                                middleStartLine.IsStartForMainLine = true;
                            }
                        }

                        // The middle point is joined to the piece's origin, and the old start
                        // line's point is then joined horizontally to it.
                        Shaping.GradingPointBusinessInternal.JoinGradingPoints(sourceGradingPoint: insertMiddlePoint, clientGradingPoint: fabricPiece.OriginGradingPointViewModel);
                        Shaping.GradingPointBusinessInternal.JoinGradingPoints(sourceGradingPoint: startShapeLine.TableItemGradingPointViewModel, clientGradingPoint: insertMiddlePoint, isHorizontal: true);
                    }
                }
                return;
            }

            // In the general case an end middle point is created first. A start middle point is
            // created only when a start line exists, and it is connected to the end point.
            var insertMiddlePointEnd = Shaping.SingleShapeBusinessBaseInternal.CreateGradingPointForMiddleLine(fabricPiece: fabricPiece, connectedPoint: insertShapeGradingPoint, lineLocation: lineLocation);
            if (startShapeLine == null)
            {
                return;
            }
            var insertStartPoint = Shaping.SingleShapeBusinessBaseInternal.CreateGradingPointForMiddleLine(fabricPiece: fabricPiece, connectedPoint: insertMiddlePointEnd, lineLocation: lineLocation);
            Shaping.GradingPointBusinessInternal.JoinGradingPoints(sourceGradingPoint: insertMiddlePointEnd, clientGradingPoint: fabricPiece.OriginGradingPointViewModel);

            // Each single shape must hold a line on the new start point. If one does not, the
            // method returns before the final horizontal join.
            foreach (var singleShape in fabricPiece.GetSingleShapeViewModels())
            {
                var startLineMainline = singleShape.TableShapeLineViewModel.Items.FirstOrDefault(sl => sl.GradingPointKey.Key == insertStartPoint.Key.Key);
                if (startLineMainline == null)
                {
                    return;
                }
                startLineMainline.IsStartForMainLine = true;
            }

            // The old start line's grading point is joined horizontally to the end middle point,
            // in the same way as in the zero-height case.
            Shaping.GradingPointBusinessInternal.JoinGradingPoints(sourceGradingPoint: startShapeLine.TableItemGradingPointViewModel, clientGradingPoint: insertMiddlePointEnd, isHorizontal: true);
        }

        #endregion
    }
}
