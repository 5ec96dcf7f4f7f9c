/*
 * Holds the completion-line, anchor-check and shape-mark positioning steps of the line-shape
 * business class. Inserting a completion line adds a main line through BasicShapeLineFcts and
 * gives it a new grading point in the fabric piece's grading point table. For vertically mirrored
 * geometry it does the same for the mirrored partner line and links both grading points as a
 * mirror pair. The two anchor checks accept a grading point key when it is the origin of the shape
 * element, or of the single shape's base element, or belongs to one of that element's referenced
 * shape lines. Shape-mark fixing reads and writes the shared SingleShapeDataViewModel: it seeds
 * positions, copies positions from main lines onto dependent free marks, then spreads X and Y
 * values between dependent marks in repeated passes.
 */
using System;
using System.Linq;
using Phx.Components.Business.LineShape;
using Phx.Components.Business.Base;
using Phx.Components.Business.Extensions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;

namespace Phx.Components.Business.SingleShapeBusiness
{
    /// <summary>
    /// Business logic for the single shapes of a line shape.
    /// </summary>
    internal partial class SingleShapeBusinessForLineShape : SingleShapeBusinessBase, ISingleShapeBusinessForLineShape
    {

        /// <summary>
        /// Updates the single shape knitting ranges.
        /// </summary>
        /// <param name="singleShapeDataViewModel">new selected single shape</param>
        public void UpdateSingleShapeKnittingRanges(ISingleShapeDataViewModel singleShapeDataViewModel)
        {
            // The new shape is assigned before the recalculation is called, so the call runs after
            // SingleShapeDataViewModel already points to it.
            SingleShapeDataViewModel = singleShapeDataViewModel;

            CalculateKnittingRanges();
        }

        /// <summary>
        /// Inserts a completion line at the given location.
        /// </summary>
        /// <param name="shapeElementDataViewModel">The ViewModel of the shape.</param>
        /// <param name="lineLocation">Location of the directing line.</param>
        /// <returns>The key of the new main line, or an empty key.</returns>
        private Key16 InsertCompletionLine(IShapeElementDataViewModel shapeElementDataViewModel, LineLocation lineLocation)
        {
            // Get the reference of the shape line.
            ITableGradingPointViewModel gradingPoint = shapeElementDataViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel;
            // The reference line is the one with the highest SortIndex among the element's lines
            // whose main-line location matches. For example, with matching lines of sort index 2
            // and 5, the line with 5 is used. With no match refLine is null and an empty key is
            // passed on as the reference.
            ITableItemShapeLineViewModel refLine = shapeElementDataViewModel.TableItemShapeLineCollection
                .OrderBy(sl => sl.SortIndex).LastOrDefault(sl => sl.LineLocationForMainLine == lineLocation);

            // The grading point key is reserved before the line is inserted. An empty result is
            // tolerated further down, where the created item then keeps its own key.
            Key16 newMainGradingPointKey = gradingPoint.DataTable.GetNextFreeMainKey();
            // Create new completion line.
            ISingleShapeDataViewModel ssdvm = shapeElementDataViewModel.SingleShapeDataViewModel;
            ITableShapeLineViewModel shapeLineViewModel = ssdvm.TableShapeLineViewModel;
            Key16 refKey = refLine?.Key ?? Key16.Empty;
            // The last argument tells the insert whether the element's geometry is mirrored
            // vertically.
            Key16 newMainLine = BasicShapeLineFcts.InsertMainLineCom(
                shapeElementDataViewModel.ShapeElementData,
                shapeLineViewModel.DataTable,
                refKey,
                true,
                lineLocation,
                shapeElementDataViewModel.GeometryMirrorType == MirrorKind.Vertical);

            // An empty key means no line was inserted, so no grading point is created and the
            // caller gets the empty key back.
            if (newMainLine.Key == Key16.Empty.Key)
            {
                return Key16.Empty;
            }

            // Join to test shape.
            ITableItemRefShapeLine shapeLine = shapeLineViewModel.DataTable[newMainLine];
            ITableItemFabricPieceViewModel fabricPieceViewModel = ssdvm.FabricPieceViewModel;
            // Each completion line gets its own grading point in the fabric piece's grading point
            // table, tagged with the fabric piece key; the line is then linked to that point by
            // key.
            ITableItemRefGradingPoint newGradingPointItem = fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.CreateItem();
            // Only a non-empty reserved key replaces the key the new item came with.
            if (!newMainGradingPointKey.Equals(Key16.Empty))
            {
                newGradingPointItem.Key = newMainGradingPointKey;
            }

            newGradingPointItem.FabricPieceKey = fabricPieceViewModel.Key;
            fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.AddItem(newGradingPointItem);
            shapeLine.GradingPointKey = newGradingPointItem.Key;
            shapeLine.IsCompletionLine = true;
            // When the geometry is mirrored vertically and the new line has a mirrored partner
            // key, the partner line gets the same treatment as the main line: its own new grading
            // point, the fabric piece key and the completion flag.
            if (shapeElementDataViewModel.GeometryMirrorType == MirrorKind.Vertical
                && shapeLine.ShapeLineMirroredKey.Key != Key16.Empty.Key)
            {
                // This key is requested after the first grading point has been added to the table.
                Key16 newMainGradingPointKeyMirrored = gradingPoint.DataTable.GetNextFreeMainKey();
                var shapeLineMirrored = shapeLineViewModel.DataTable[shapeLine.ShapeLineMirroredKey];
                ssdvm.GetShapeLineItemViewModel(shapeLineMirrored);
                ITableItemRefGradingPoint newGradingPointItemMirrored = fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.CreateItem();
                if (!newMainGradingPointKeyMirrored.Equals(Key16.Empty))
                {
                    newGradingPointItemMirrored.Key = newMainGradingPointKeyMirrored;
                }

                newGradingPointItemMirrored.FabricPieceKey = fabricPieceViewModel.Key;
                fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.AddItem(newGradingPointItemMirrored);
                shapeLineMirrored.GradingPointKey = newGradingPointItemMirrored.Key;

                // Both grading point view models are looked up by key among the fabric piece's
                // grading points so they can be joined as a mirror pair on the vertical axis.
                // Either lookup yields null if its key is not found.
                ITableItemGradingPointViewModel gp1 = fabricPieceViewModel.GetGradingPoints().FirstOrDefault(gp => gp.Key.Key == newGradingPointItem.Key.Key);
                ITableItemGradingPointViewModel gp2 = fabricPieceViewModel.GetGradingPoints().FirstOrDefault(gp => gp.Key.Key == newGradingPointItemMirrored.Key.Key);
                Shaping.GradingPointBusinessInternal.SetGradingPointMirroring(gp1, gp2, false, GradingPointDependencyOrientation.OnVerticalAxis);
                shapeLineMirrored.IsCompletionLine = true;
            }

            // Only the main line's key is returned, also when a mirrored partner was set up as
            // well.
            return newMainLine;
        }

        /// <summary>
        /// Determines whether the specified GradingPoint can be used as anchor point for the additional shape element.
        /// </summary>
        /// <param name="shapeElementDataViewModel">The subtree.</param>
        /// <param name="gpKey">Grading point key.</param>
        /// <returns>True, if GradingPoint is a valid anchor.</returns>
        private bool IsValidAnchorForAdditionalShapeElement(IShapeElementDataViewModel shapeElementDataViewModel, Key16 gpKey)
        {
            // An empty key is never an anchor.
            if (gpKey.Key == Key16.Empty.Key)
            {
                return false;
            }

            // A key is accepted when it is the element's own origin grading point or the grading
            // point of any line the element references. For example, with origin key 4 and line
            // points 7 and 9, keys 4, 7 and 9 pass and 8 fails.
            if (gpKey.Key == shapeElementDataViewModel.ShapeElementData.OriginGradingPointKey.Key)
            {
                return true;
            }

            if (shapeElementDataViewModel.ShapeLinesRef.FirstOrDefault(
                sl => sl.GradingPointKey.Key == gpKey.Key) != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the specified GradingPoint can be used as anchor point for the base shape element.
        /// </summary>
        /// <param name="shapeElementDataViewModel">The subtree.</param>
        /// <param name="gpKey">Grading point key.</param>
        /// <returns>True, if GradingPoint is a valid anchor.</returns>
        private bool IsValidAnchorForBaseElement(
            IShapeElementDataViewModel shapeElementDataViewModel,
            Key16 gpKey)
        {
            if (gpKey.Key == Key16.Empty.Key)
            {
                return false;
            }

            // This is the same test as for additional elements, but checked against the single
            // shape's base shape element. Its origin is taken from the base element's origin shape
            // mark point rather than from the element data.
            if (gpKey.Key == shapeElementDataViewModel.SingleShapeDataViewModel.BaseShapeElementDataViewModel
                    .OriginShapeMarkPointViewModel.GradingPointKey.Key)
            {
                return true;
            }

            if (shapeElementDataViewModel.SingleShapeDataViewModel.BaseShapeElementDataViewModel.ShapeLinesRef.FirstOrDefault(
                sl => sl.GradingPointKey.Key == gpKey.Key) != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves and fixes free shapemarks, so they all are in a correct position.
        /// </summary>
        private void MoveAndFixFreeShapeMarks()
        {

            // Init the position value of the shapemarks which have no origin point.
            foreach (ITableItemShapeMarkViewModel tableItemShapeMarkViewModel in
                SingleShapeDataViewModel.FreeTableItemShapeMarkCollection.Where(sm =>
                    sm.OriginPointAllSizes == OriginKind.None))
            {
                // Marks without an origin point get their base position initialised before any
                // dependency values are copied onto them.
                tableItemShapeMarkViewModel.DataItem.InitBasePosition();
            }

            foreach (ITableItemShapeLineViewModel tableItemShapeLineViewModel in SingleShapeDataViewModel
                .TableShapeLineViewModel.Items)
            {
                // Only main lines that are not completion lines and whose grading point has a
                // position dependency act as sources for mark positions.
                if (tableItemShapeLineViewModel.IsCompletionLine
                    || !tableItemShapeLineViewModel.IsMainLine
                    || !tableItemShapeLineViewModel.TableItemGradingPointViewModel.HasPositionDependency)
                {
                    continue;
                }

                foreach (var gradingPointDependencyViewModel in tableItemShapeLineViewModel.TableItemGradingPointViewModel.GradingPointDependenciesCollection
                    .Where(dp => dp.Kind == GradingPointDependendyKind.Position))
                {
                    // The dependency points at another grading point; a free shape mark using that
                    // grading point receives the line's absolute stitch position. A missing point
                    // or mark is skipped.
                    ITableItemGradingPointViewModel dependentPoint = gradingPointDependencyViewModel.KindPositionGradingPointViewModel;
                    if (dependentPoint == null)
                    {
                        continue;
                    }

                    // We found an origin point on a shapeline that depends on another shapemark. So we update the depending shapemark to the actual value of the shapeline.
                    Position<int> absolutePositionInStitches = tableItemShapeLineViewModel.AbsolutePositionInStitches;
                    // Only marks in the free shape mark collection are updated here.
                    ITableItemShapeMarkViewModel tableItemShapeMarkViewModel = SingleShapeDataViewModel
                        .FreeTableItemShapeMarkCollection.FirstOrDefault(sm =>
                            sm.GradingPointKey.Key == dependentPoint.Key.Key);

                    if (tableItemShapeMarkViewModel == null)
                    {
                        continue;
                    }

                    // The orientation picks the axes that are copied and fixed for all sizes:
                    // horizontal axis copies Y, vertical axis copies X, and both copies both. For
                    // a line at (12, 40) and OnHorizontalAxis, the mark's Y becomes 40 and is
                    // fixed while X stays free. Orientations not listed change nothing.
                    switch (gradingPointDependencyViewModel.Orientation)
                    {
                        case GradingPointDependencyOrientation.OnHorizontalAxis:
                            tableItemShapeMarkViewModel.AbsolutePositionYInStitches = absolutePositionInStitches.Y;
                            tableItemShapeMarkViewModel.IsAbsolutePositionYFixedAllSizes = true;
                            break;

                        case GradingPointDependencyOrientation.OnVerticalAxis:
                            tableItemShapeMarkViewModel.AbsolutePositionXInStitches = absolutePositionInStitches.X;
                            tableItemShapeMarkViewModel.IsAbsolutePositionXFixedAllSizes = true;
                            break;

                        case GradingPointDependencyOrientation.OnBothAxis:
                            tableItemShapeMarkViewModel.AbsolutePositionXInStitches = absolutePositionInStitches.X;
                            tableItemShapeMarkViewModel.AbsolutePositionYInStitches = absolutePositionInStitches.Y;
                            tableItemShapeMarkViewModel.IsAbsolutePositionXFixedAllSizes = true;
                            tableItemShapeMarkViewModel.IsAbsolutePositionYFixedAllSizes = true;
                            break;
                    }
                }
            }

            // Iteratively validate with a max threshold the x position values of the shapemarks which are not fixed and are on a symmetry axis or are dependent to another shapemark
            for (int i = 0; i < 15; i++)
            {
                // Each pass moves values one step further along chains of dependent marks, and
                // this flag records whether the pass moved or fixed anything. The limit of 15
                // passes bounds the work when values keep being pushed between marks.
                bool moveAndFix = false;
                foreach (ITableItemShapeMarkViewModel tableItemShapeMarkViewModel in
                    SingleShapeDataViewModel.FreeTableItemShapeMarkCollection.Where(sm => sm.IsAbsolutePositionXFixedAllSizes == false))
                {
                    // If shapemark is on the symmetry axis set the position to zero on the x axis
                    if (tableItemShapeMarkViewModel.TableItemGradingPointViewModel.IsOnSymmetryAxis)
                    {
                        // A mark on the symmetry axis gets X = 0 and is fixed. Its dependencies
                        // are still processed below in the same pass, so a fixed position target
                        // can replace the 0.
                        tableItemShapeMarkViewModel.AbsolutePositionXInStitches = 0;
                        tableItemShapeMarkViewModel.IsAbsolutePositionXFixedAllSizes = true;
                        moveAndFix = true;
                    }

                    // The filter accepts every dependency, so both position and mirror kinds of
                    // any orientation are handled in this X pass.
                    foreach (var gradingPointDependencyViewModel in tableItemShapeMarkViewModel.TableItemGradingPointViewModel.GradingPointDependenciesCollection.Where(dp => true /* dp.Orientation != GradingPointDependencyOrientation.Undefined (other version) */))
                    {
                        if (gradingPointDependencyViewModel.Kind == GradingPointDependendyKind.Position)
                        {
                            ITableItemGradingPointViewModel dependentPoint = gradingPointDependencyViewModel.KindPositionGradingPointViewModel;
                            // Only dependencies whose target is a shape mark for the current shape
                            // size are followed.
                            if (dependentPoint == null || !dependentPoint.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel).IsShapeMark)
                            {
                                continue;
                            }

                            // The target is looked up among all shape marks of the table, not only
                            // the free ones. First throws InvalidOperationException when no mark
                            // uses that grading point.
                            var tableItemShapeMarkViewModelToDependencyPosition = SingleShapeDataViewModel
                                .TableShapeMarkViewModel.Items.First(sm =>
                                    sm.GradingPointKey.Key == dependentPoint.Key.Key);
                            // A fixed target decides the value and fixes this mark too; otherwise
                            // this mark's X is pushed onto the target. That second branch raises
                            // the flag without comparing values, so a pair where neither side is
                            // fixed keeps the loop running up to the pass limit.
                            if (tableItemShapeMarkViewModelToDependencyPosition
                                .IsAbsolutePositionXFixedAllSizes)
                            {
                                tableItemShapeMarkViewModel.IsAbsolutePositionXFixedAllSizes = true;
                                moveAndFix = true;
                                tableItemShapeMarkViewModel.AbsolutePositionXInStitches = tableItemShapeMarkViewModelToDependencyPosition.AbsolutePositionXInStitches;
                            }
                            else
                            {
                                tableItemShapeMarkViewModelToDependencyPosition.AbsolutePositionXInStitches = tableItemShapeMarkViewModel
                                    .AbsolutePositionXInStitches;
                                moveAndFix = true;
                            }
                        }

                        if (gradingPointDependencyViewModel.Kind == GradingPointDependendyKind.Mirror)
                        {
                            // For a mirror dependency the partner's X is the negated X. A fixed
                            // partner at X = 30 puts this mark at -30 and fixes it, while an
                            // unfixed partner is moved to the negated X of this mark when the two
                            // disagree.
                            ITableItemGradingPointViewModel dependentPoint = gradingPointDependencyViewModel.KindMirrorGradingPointMirroredViewModel;
                            if (dependentPoint != null && dependentPoint.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel).IsShapeMark)
                            {
                                var tableItemShapeMarkViewModelToDependencyPosition =
                                    SingleShapeDataViewModel.TableShapeMarkViewModel.Items
                                        .First(sm => sm.GradingPointKey.Key == dependentPoint.Key.Key);
                                if (tableItemShapeMarkViewModelToDependencyPosition
                                    .IsAbsolutePositionXFixedAllSizes)
                                {
                                    tableItemShapeMarkViewModel.IsAbsolutePositionXFixedAllSizes = true;
                                    moveAndFix = true;
                                    if (tableItemShapeMarkViewModelToDependencyPosition.AbsolutePositionInStitches.X !=
                                        tableItemShapeMarkViewModel.AbsolutePositionInStitches.X * -1)
                                    {
                                        tableItemShapeMarkViewModel.AbsolutePositionInStitches =
                                            new Position<int>(tableItemShapeMarkViewModelToDependencyPosition.AbsolutePositionInStitches.X * -1,
                                                tableItemShapeMarkViewModel.AbsolutePositionInStitches.Y);
                                    }
                                }
                                else
                                {
                                    if (tableItemShapeMarkViewModelToDependencyPosition.AbsolutePositionInStitches.X * -1 !=
                                        tableItemShapeMarkViewModel.AbsolutePositionInStitches.X)
                                    {
                                        tableItemShapeMarkViewModelToDependencyPosition.AbsolutePositionInStitches =
                                            new Position<int>(tableItemShapeMarkViewModel.AbsolutePositionInStitches.X * -1, tableItemShapeMarkViewModelToDependencyPosition.AbsolutePositionInStitches.Y);
                                        moveAndFix = true;
                                    }
                                }

                                // Mirrored partners share the same Y. A fixed partner's Y is
                                // copied and also fixes this mark's Y; otherwise this mark's Y is
                                // pushed onto the partner when they differ, so the X pass can fix
                                // Y values as well.
                                if (tableItemShapeMarkViewModelToDependencyPosition
                                    .IsAbsolutePositionYFixedAllSizes)
                                {
                                    tableItemShapeMarkViewModel.IsAbsolutePositionYFixedAllSizes = true;
                                    moveAndFix = true;
                                    if (tableItemShapeMarkViewModelToDependencyPosition.AbsolutePositionInStitches.Y !=
                                        tableItemShapeMarkViewModel.AbsolutePositionInStitches.Y)
                                    {
                                        tableItemShapeMarkViewModel.AbsolutePositionInStitches =
                                            new Position<int>(tableItemShapeMarkViewModel.AbsolutePositionInStitches.X,
                                                tableItemShapeMarkViewModelToDependencyPosition.AbsolutePositionInStitches.Y);
                                    }
                                }
                                else
                                {
                                    if (tableItemShapeMarkViewModelToDependencyPosition.AbsolutePositionInStitches.Y != tableItemShapeMarkViewModel.AbsolutePositionInStitches.Y)
                                    {
                                        tableItemShapeMarkViewModelToDependencyPosition.AbsolutePositionInStitches =
                                            new Position<int>(tableItemShapeMarkViewModelToDependencyPosition.AbsolutePositionInStitches.X,
                                                tableItemShapeMarkViewModel.AbsolutePositionInStitches.Y);
                                        moveAndFix = true;
                                    }
                                }
                            }
                        }
                    }
                }

                // Validate the y position values of the shapemarks which are not fixed and are dependent to another shapemark
                foreach (ITableItemShapeMarkViewModel tableItemShapeMarkViewModel in
                    SingleShapeDataViewModel.FreeTableItemShapeMarkCollection.Where(sm => sm.IsAbsolutePositionYFixedAllSizes == false))
                {
                    // Dependencies on the vertical axis are left out here since they concern X.
                    // Only position dependencies on shape marks are followed, using the same rule
                    // as the X pass: copy from a fixed target and fix this mark, or push this
                    // mark's Y onto an unfixed target when the values differ.
                    foreach (var gradingPointDependencyViewModel in tableItemShapeMarkViewModel.TableItemGradingPointViewModel.GradingPointDependenciesCollection.Where(dp => dp.Orientation != GradingPointDependencyOrientation.OnVerticalAxis))
                    {
                        if (gradingPointDependencyViewModel.Kind == GradingPointDependendyKind.Position)
                        {
                            ITableItemGradingPointViewModel dependentPoint = gradingPointDependencyViewModel.KindPositionGradingPointViewModel;
                            if (dependentPoint != null && dependentPoint.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel).IsShapeMark)
                            {
                                var tableItemShapeMarkViewModelToDependencyPosition =
                                    SingleShapeDataViewModel.TableShapeMarkViewModel.Items
                                        .First(sm => sm.GradingPointKey.Key == dependentPoint.Key.Key);
                                if (tableItemShapeMarkViewModelToDependencyPosition
                                    .IsAbsolutePositionYFixedAllSizes)
                                {
                                    tableItemShapeMarkViewModel.IsAbsolutePositionYFixedAllSizes = true;
                                    moveAndFix = true;
                                    if (tableItemShapeMarkViewModelToDependencyPosition.AbsolutePositionInStitches.Y != tableItemShapeMarkViewModel.AbsolutePositionInStitches.Y)
                                    {
                                        tableItemShapeMarkViewModel.AbsolutePositionInStitches = new Position<int>(tableItemShapeMarkViewModel.AbsolutePositionInStitches.X, tableItemShapeMarkViewModelToDependencyPosition.AbsolutePositionInStitches.Y);
                                    }
                                }
                                else
                                {
                                    if (tableItemShapeMarkViewModelToDependencyPosition.AbsolutePositionInStitches.Y != tableItemShapeMarkViewModel.AbsolutePositionInStitches.Y)
                                    {
                                        tableItemShapeMarkViewModelToDependencyPosition.AbsolutePositionInStitches = new Position<int>(tableItemShapeMarkViewModelToDependencyPosition.AbsolutePositionInStitches.X, tableItemShapeMarkViewModel.AbsolutePositionInStitches.Y);
                                        moveAndFix = true;
                                    }
                                }
                            }
                        }
                    }
                }

                // A pass that neither moved nor fixed any mark ends the iteration early.
                if (!moveAndFix)
                {
                    break;
                }
            }
        }

    }
}
