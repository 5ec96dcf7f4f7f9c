/*
 * Creates the main lines of new shape elements in the grading tables. CreateShapeLine builds a
 * closed outline of left and right halves on the base element, and
 * CreateShapeLinesForAdditionalShapeElement adds a small outline for another element. Each line is
 * inserted with BasicShapeLineFcts.InsertMainLineCom, fetched back from the shape line table by
 * its new key, and given a size in centimeters and a grading point key taken from the list in a
 * fixed order. For additional elements, SetAbsolutCoodinates chains each line's end point to the
 * start of the next one, and the symmetric case also links grading points as mirror pairs.
 */
using Phx.Components.Business.Base;
using Phx.Components.Business.Extensions;
using Phx.Components.Business.Grading;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business
{
    partial class SingleShapeBusinessForGrading : SingleShapeBusinessBase, ISingleShapeBusinessForGrading
    {
        #region methods

        /// <summary>
        /// The outline is built in order: the mark with its grading point first, then the bottom
        /// pair, the optional start pair, the side pair and the top pair, each pair left half
        /// before right half.
        /// </summary>
        private void CreateShapeLine(
            ISingleShapeDataViewModel singleShapeDataViewModel,
            bool withStart,
            IList<ITableItemRefGradingPoint>? gradingPoints = null)
        {
            // A null list means the basic shape: its points come from the fabric piece and its
            // size is 50 by 50 cm. A given list gives a shape 10 cm high with width -10.
            var basicshape = gradingPoints == null;
            gradingPoints ??= singleShapeDataViewModel.FabricPieceViewModel.GetGradingPoints()
                .Select(gpP => gpP.DataItem).ToList();

            var widhtOfShape = basicshape ? 50 : -10;
            var heightOfShape = basicshape ? 50 : 10;

            var singleShape = singleShapeDataViewModel.SingleShape;

            // Throws before any table is changed when the shape has no base element.
            var shapeElement = singleShape.BaseShapeElement ?? throw new Exception("Shapeelement base missing!");

            var tableShapeMarkViewModel = singleShapeDataViewModel.TableShapeMarkViewModel;

            var shapeMarkTable = tableShapeMarkViewModel.DataTable;
            // The mark takes the next free key, is free and sits at (0, 0) cm on the first grading
            // point; that point also becomes the base element's origin point.
            var shapeMarkItem = shapeMarkTable.CreateItem();
            shapeMarkItem.Key = shapeMarkTable.GetNextFreeKey();
            // shapeMarkItem.OriginPointAllSizes = OriginKind.SmallestSize; (other version: OriginKind holds no such value)
            shapeMarkItem.GradingPointKey = gradingPoints[0].Key;
            shapeElement.OriginGradingPointKey = shapeMarkItem.GradingPointKey;
            shapeMarkItem.ShapeMarkKind = ShapeMarkKind.Free;
            shapeMarkItem.AbsolutePositionInCm = new Position<double>(0, 0);
            shapeMarkTable.Add(shapeMarkItem);

            // Point 0 belongs to the mark, so lines start at 1. Each pair takes two points, left
            // then right, and the last line reads the index without advancing it. That needs 7
            // points (0 to 6), or 9 (0 to 8) with a start; a shorter list throws.
            var gradingPointIndex = 1;
            // The returned key looks the new item up in the shape line table.
            var newKey = BasicShapeLineFcts.InsertMainLineCom(shapeElement,
                singleShapeDataViewModel.TableShapeLineViewModel.DataTable,
                Key16.Empty, true, LineLocation.LeftHalf, false);
            var tableItemShape = singleShapeDataViewModel.TableShapeLineViewModel.DataTable[newKey];
            // Dividing by 2d keeps the half exactly: 25 cm for the basic shape and -5 cm
            // otherwise.
            tableItemShape.LineSizeXInCm = widhtOfShape / 2d;
            tableItemShape.LineSizeYInCm = 0;
            tableItemShape.GradingPointKey = gradingPoints[gradingPointIndex++].Key;
            // Each pair gets equal sizes on its two halves, so the halves mirror each other.
            newKey = BasicShapeLineFcts.InsertMainLineCom(shapeElement,
                singleShapeDataViewModel.TableShapeLineViewModel.DataTable,
                Key16.Empty, true, LineLocation.RightHalf, false);
            tableItemShape = singleShapeDataViewModel.TableShapeLineViewModel.DataTable[newKey];
            tableItemShape.LineSizeXInCm = widhtOfShape / 2d;
            tableItemShape.LineSizeYInCm = 0;
            tableItemShape.GradingPointKey = gradingPoints[gradingPointIndex++].Key;

            // The start pair adds 10 cm up with no width, between the bottom lines and the sides,
            // and each of its lines is marked as the start of its main line.
            if (withStart)
            {
                newKey = BasicShapeLineFcts.InsertMainLineCom(shapeElement,
                    singleShapeDataViewModel.TableShapeLineViewModel.DataTable,
                    Key16.Empty, true, LineLocation.LeftHalf, false);
                tableItemShape = singleShapeDataViewModel.TableShapeLineViewModel.DataTable[newKey];
                tableItemShape.LineSizeXInCm = 0;
                tableItemShape.LineSizeYInCm = 10;
                tableItemShape.IsStartForMainLine = true;
                tableItemShape.GradingPointKey = gradingPoints[gradingPointIndex++].Key;
                newKey = BasicShapeLineFcts.InsertMainLineCom(shapeElement,
                    singleShapeDataViewModel.TableShapeLineViewModel.DataTable,
                    Key16.Empty, true, LineLocation.RightHalf, false);
                tableItemShape = singleShapeDataViewModel.TableShapeLineViewModel.DataTable[newKey];
                tableItemShape.LineSizeXInCm = 0;
                tableItemShape.LineSizeYInCm = 10;
                tableItemShape.IsStartForMainLine = true;
                tableItemShape.GradingPointKey = gradingPoints[gradingPointIndex++].Key;
            }

            // The sides run straight up by heightOfShape: 50 cm for the basic shape and 10 cm
            // otherwise.
            newKey = BasicShapeLineFcts.InsertMainLineCom(shapeElement,
                singleShapeDataViewModel.TableShapeLineViewModel.DataTable,
                Key16.Empty, true, LineLocation.LeftHalf, false);
            tableItemShape = singleShapeDataViewModel.TableShapeLineViewModel.DataTable[newKey];
            tableItemShape.LineSizeXInCm = 0;
            tableItemShape.LineSizeYInCm = heightOfShape;
            tableItemShape.GradingPointKey = gradingPoints[gradingPointIndex++].Key;
            newKey = BasicShapeLineFcts.InsertMainLineCom(shapeElement,
                singleShapeDataViewModel.TableShapeLineViewModel.DataTable,
                Key16.Empty, true, LineLocation.RightHalf, false);
            tableItemShape = singleShapeDataViewModel.TableShapeLineViewModel.DataTable[newKey];
            tableItemShape.LineSizeXInCm = 0;
            tableItemShape.LineSizeYInCm = heightOfShape;
            tableItemShape.GradingPointKey = gradingPoints[gradingPointIndex++].Key;
            newKey = BasicShapeLineFcts.InsertMainLineCom(shapeElement,
                singleShapeDataViewModel.TableShapeLineViewModel.DataTable,
                Key16.Empty, true, LineLocation.LeftHalf, false);
            tableItemShape = singleShapeDataViewModel.TableShapeLineViewModel.DataTable[newKey];
            // This is integer division: -50 / 2 is -25 and 10 / 2 is 5, so each half comes back by
            // what its first line went out, and its x sizes add up to zero. The basic half runs
            // 25, then 50 up (plus 10 with a start), then -25.
            tableItemShape.LineSizeXInCm = -widhtOfShape / 2;
            tableItemShape.LineSizeYInCm = 0;
            tableItemShape.GradingPointKey = gradingPoints[gradingPointIndex++].Key;
            newKey = BasicShapeLineFcts.InsertMainLineCom(shapeElement,
                singleShapeDataViewModel.TableShapeLineViewModel.DataTable,
                Key16.Empty, true, LineLocation.RightHalf, false);
            tableItemShape = singleShapeDataViewModel.TableShapeLineViewModel.DataTable[newKey];
            tableItemShape.LineSizeXInCm = -widhtOfShape / 2;
            tableItemShape.LineSizeYInCm = 0;
            tableItemShape.GradingPointKey = gradingPoints[gradingPointIndex].Key;
        }

        /// <summary>
        /// Adds the lines of an extra shape element from elementPosition. A symmetric element gets
        /// four lines in two mirrored halves and needs five grading points; any other element gets
        /// three lines closing a loop and needs three.
        /// </summary>
        private void CreateShapeLinesForAdditionalShapeElement(
            ISingleShapeDataViewModel singleShapeDataViewModel,
            IList<ITableItemRefGradingPoint> gradingPoints,
            IShapeElementData shapeElement,
            bool symmetric,
            Position<double> elementPosition)
        {
            var width = false /* shapeElement.ShapeElementType == ShapeElementType.SmallSeam (other version) */ ? 4 : 10;
            var height = false /* shapeElement.ShapeElementType == ShapeElementType.SmallSeam (other version) */ ? 12 : 10;

            var isPetinet = false /* shapeElement.ShapeElementType == ShapeElementType.Petinet (other version) */;

            if (symmetric)
            {
                // Left half first: out and up, then back with no height.
                var newKey = BasicShapeLineFcts.InsertMainLineCom(shapeElement,
                    singleShapeDataViewModel.TableShapeLineViewModel.DataTable,
                    Key16.Empty, true, LineLocation.LeftHalf, false);
                var tableItemShapeLine = singleShapeDataViewModel.TableShapeLineViewModel.DataTable[newKey];
                // The x sign follows IsIncreasing, and width / 2 is integer division, so a width
                // of 10 goes 5 cm out and the second line comes 5 back.
                tableItemShapeLine.LineSizeXInCm = shapeElement.IsIncreasing ? width / 2 : -width / 2;
                tableItemShapeLine.LineSizeYInCm = height;
                // Grading points 0 to 3 follow the order of the lines.
                tableItemShapeLine.GradingPointKey = gradingPoints[0].Key;
                if (isPetinet)
                {
                    tableItemShapeLine.FadeOut.Width = 0;
                }

                if (false /* shapeElement.ShapeElementType == ShapeElementType.Zigzag (other version) */)
                {
                    tableItemShapeLine.FadeOut.Width = 1;
                    tableItemShapeLine.Narrowing.Width = 1;
                    tableItemShapeLine.Narrowing.FillingUnionKeyOrId =
                        new Components.Data.PatternData.UnionKeKeyOrId(Components.Data.ConstantId
                            .PetinetAsNarrowingModule);
                }

                // The end point of this line becomes the start of the next line in the same half.
                var pos = SetAbsolutCoodinates(elementPosition, shapeElement, tableItemShapeLine);

                newKey = BasicShapeLineFcts.InsertMainLineCom(shapeElement,
                    singleShapeDataViewModel.TableShapeLineViewModel.DataTable,
                    Key16.Empty, true, LineLocation.LeftHalf, false);
                tableItemShapeLine = singleShapeDataViewModel.TableShapeLineViewModel.DataTable[newKey];
                // The second line returns by the same amount with no height, so the half ends 10
                // cm above its start in relative sizes.
                tableItemShapeLine.LineSizeXInCm = shapeElement.IsIncreasing ? -width / 2 : width / 2;
                tableItemShapeLine.LineSizeYInCm = 0;
                tableItemShapeLine.GradingPointKey = gradingPoints[1].Key;
                if (isPetinet)
                {
                    tableItemShapeLine.FadeOut.Width = 0;
                }

                if (false /* shapeElement.ShapeElementType == ShapeElementType.Zigzag (other version) */)
                {
                    tableItemShapeLine.FadeOut.Width = 1;
                    tableItemShapeLine.Narrowing.Width = 1;
                    tableItemShapeLine.Narrowing.FillingUnionKeyOrId =
                        new Components.Data.PatternData.UnionKeKeyOrId(Components.Data.ConstantId
                            .PetinetAsNarrowingModule);
                }

                // The returned end of the second line is not used.
                SetAbsolutCoodinates(pos, shapeElement, tableItemShapeLine);

                newKey = BasicShapeLineFcts.InsertMainLineCom(shapeElement,
                    singleShapeDataViewModel.TableShapeLineViewModel.DataTable,
                    Key16.Empty, true, LineLocation.RightHalf, false);
                tableItemShapeLine = singleShapeDataViewModel.TableShapeLineViewModel.DataTable[newKey];
                // The right half repeats the left half's sizes on its own location, with grading
                // points 2 and 3.
                tableItemShapeLine.LineSizeXInCm = shapeElement.IsIncreasing ? width / 2 : -width / 2;
                tableItemShapeLine.LineSizeYInCm = height;
                tableItemShapeLine.GradingPointKey = gradingPoints[2].Key;
                if (isPetinet)
                {
                    tableItemShapeLine.FadeOut.Width = 0;
                }

                if (false /* shapeElement.ShapeElementType == ShapeElementType.Zigzag (other version) */)
                {
                    tableItemShapeLine.FadeOut.Width = 1;
                    tableItemShapeLine.Narrowing.Width = 1;
                    tableItemShapeLine.Narrowing.FillingUnionKeyOrId =
                        new Components.Data.PatternData.UnionKeKeyOrId(Components.Data.ConstantId
                            .PetinetAsNarrowingModule);
                }

                // The right half is chained from elementPosition as well, not from the end of the
                // left half.
                pos = SetAbsolutCoodinates(elementPosition, shapeElement, tableItemShapeLine);

                newKey = BasicShapeLineFcts.InsertMainLineCom(shapeElement,
                    singleShapeDataViewModel.TableShapeLineViewModel.DataTable,
                    Key16.Empty, true, LineLocation.RightHalf, false);
                tableItemShapeLine = singleShapeDataViewModel.TableShapeLineViewModel.DataTable[newKey];
                tableItemShapeLine.LineSizeXInCm = shapeElement.IsIncreasing ? -width / 2 : width / 2;
                tableItemShapeLine.LineSizeYInCm = 0;
                tableItemShapeLine.GradingPointKey = gradingPoints[3].Key;
                if (isPetinet)
                {
                    tableItemShapeLine.FadeOut.Width = 0;
                }

                if (false /* shapeElement.ShapeElementType == ShapeElementType.Zigzag (other version) */)
                {
                    tableItemShapeLine.FadeOut.Width = 1;
                    tableItemShapeLine.Narrowing.Width = 1;
                    tableItemShapeLine.Narrowing.FillingUnionKeyOrId =
                        new Components.Data.PatternData.UnionKeKeyOrId(Components.Data.ConstantId
                            .PetinetAsNarrowingModule);
                }

                SetAbsolutCoodinates(pos, shapeElement, tableItemShapeLine);

                // Points are looked up by key number. Index 4 is used only in the mirroring calls,
                // and any point whose key is not found comes back null.
                var firstGradingPoint = singleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel
                    .TableGradingPointViewModel.Items.FirstOrDefault(gp => gp.Key.Key == gradingPoints[0].Key.Key);

                var secondGradingPoint = singleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel
                    .TableGradingPointViewModel.Items.FirstOrDefault(gp => gp.Key.Key == gradingPoints[1].Key.Key);

                var thirdGradingPoint = singleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel
                    .TableGradingPointViewModel.Items.FirstOrDefault(gp => gp.Key.Key == gradingPoints[2].Key.Key);

                var fourthGradingPoint = singleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel
                    .TableGradingPointViewModel.Items.FirstOrDefault(gp => gp.Key.Key == gradingPoints[3].Key.Key);

                var fifthGradingPoint = singleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel
                    .TableGradingPointViewModel.Items.FirstOrDefault(gp => gp.Key.Key == gradingPoints[4].Key.Key);

                // Mirroring is set only when the first point exists and is not mirrored yet, so
                // calling again adds no second link.
                if (firstGradingPoint != null && !firstGradingPoint.HasMirroringDependency)
                {
                    // Points 0 and 2 (the first line of each half) are linked across the vertical
                    // axis, with point 4 passed as the last argument.
                    this.Shaping.GradingPointBusinessInternal.SetGradingPointMirroring(/* origin axis first: other version */
                        firstGradingPoint, thirdGradingPoint, false,
                        GradingPointDependencyOrientation.OnVerticalAxis, fifthGradingPoint);

                    // The second link joins points 1 and 3, the returning lines of the two halves.
                    this.Shaping.GradingPointBusinessInternal.SetGradingPointMirroring(/* origin axis first: other version */
                        secondGradingPoint, fourthGradingPoint, false,
                        GradingPointDependencyOrientation.OnVerticalAxis, fifthGradingPoint);
                }
            }
            else
            {
                var location = false /* shapeElement.ShapeElementType == ShapeElementType.SmallSeam (other version) */ &&
                               elementPosition.X > 0
                    ? LineLocation.RightHalf
                    : LineLocation.LeftHalf;

                // With width and height of 10, the three lines are (0, 10), (10, 0) and (-10,
                // -10). Their sizes sum to zero, so the loop closes, and it uses grading points 0
                // to 2.
                var newKey = BasicShapeLineFcts.InsertMainLineCom(shapeElement,
                    singleShapeDataViewModel.TableShapeLineViewModel.DataTable, Key16.Empty,
                    true, location, false);

                var tableItemShapeLine =
                    singleShapeDataViewModel.TableShapeLineViewModel.DataTable[newKey];
                tableItemShapeLine.LineSizeXInCm =
                    false /* shapeElement.ShapeElementType == ShapeElementType.SmallSeam (other version) */
                        ? -width
                        : 0;
                tableItemShapeLine.LineSizeYInCm = height;
                tableItemShapeLine.GradingPointKey = gradingPoints[0].Key;
                if (isPetinet)
                {
                    tableItemShapeLine.FadeOut.Width = 0;
                }

                if (false /* shapeElement.ShapeElementType == ShapeElementType.Zigzag (other version) */)
                {
                    tableItemShapeLine.FadeOut.Width = 1;
                    tableItemShapeLine.Narrowing.Width = 1;
                    tableItemShapeLine.Narrowing.FillingUnionKeyOrId =
                        new Components.Data.PatternData.UnionKeKeyOrId(Components.Data.ConstantId
                            .PetinetAsNarrowingModule);
                }

                var pos = SetAbsolutCoodinates(elementPosition, shapeElement, tableItemShapeLine);

                newKey = BasicShapeLineFcts.InsertMainLineCom(shapeElement,
                    singleShapeDataViewModel.TableShapeLineViewModel.DataTable, Key16.Empty,
                    true, location, false);

                tableItemShapeLine =
                    singleShapeDataViewModel.TableShapeLineViewModel.DataTable[newKey];
                tableItemShapeLine.LineSizeXInCm = width;
                tableItemShapeLine.LineSizeYInCm =
                    false /* shapeElement.ShapeElementType == ShapeElementType.SmallSeam (other version) */
                        ? height
                        : 0;
                tableItemShapeLine.GradingPointKey = gradingPoints[1].Key;
                if (isPetinet)
                {
                    tableItemShapeLine.FadeOut.Width = 0;
                }

                if (false /* shapeElement.ShapeElementType == ShapeElementType.Zigzag (other version) */)
                {
                    tableItemShapeLine.FadeOut.Width = 1;
                    tableItemShapeLine.Narrowing.Width = 1;
                    tableItemShapeLine.Narrowing.FillingUnionKeyOrId =
                        new Components.Data.PatternData.UnionKeKeyOrId(Components.Data.ConstantId
                            .PetinetAsNarrowingModule);
                }

                // Chaining continues from the second line's end to place the third.
                pos = SetAbsolutCoodinates(pos, shapeElement, tableItemShapeLine);

                newKey = BasicShapeLineFcts.InsertMainLineCom(shapeElement,
                    singleShapeDataViewModel.TableShapeLineViewModel.DataTable, Key16.Empty,
                    true, location, false);

                tableItemShapeLine =
                    singleShapeDataViewModel.TableShapeLineViewModel.DataTable[newKey];
                tableItemShapeLine.LineSizeXInCm = false /* shapeElement.ShapeElementType == ShapeElementType.SmallSeam (other version) */
                    ? 0
                    : -width;
                tableItemShapeLine.LineSizeYInCm = false /* shapeElement.ShapeElementType == ShapeElementType.SmallSeam (other version) */
                    ? height * -2
                    : -height;
                // The third line runs back across and down to the first line's start.
                tableItemShapeLine.GradingPointKey = gradingPoints[2].Key;
                if (isPetinet)
                {
                    tableItemShapeLine.FadeOut.Width = 0;
                }

                if (false /* shapeElement.ShapeElementType == ShapeElementType.Zigzag (other version) */)
                {
                    tableItemShapeLine.FadeOut.Width = 1;
                    tableItemShapeLine.Narrowing.Width = 1;
                    tableItemShapeLine.Narrowing.FillingUnionKeyOrId =
                        new Components.Data.PatternData.UnionKeKeyOrId(Components.Data.ConstantId
                            .PetinetAsNarrowingModule);
                }

                SetAbsolutCoodinates(pos, shapeElement, tableItemShapeLine);
            }
        }

        private Position<double> SetAbsolutCoodinates(Position<double> position, IShapeElementData shapeElement,
            ITableItemRefShapeLine tableItemShapeLine)
        {
            // Base and line positions are initialized before the end point is computed, and the
            // item's sizes and location must already be set, because the computation reads them.
            PositionInfoBaseExtension.InitBasePosition(tableItemShapeLine);

            PositionInfoBaseExtension.InitLinePosition(tableItemShapeLine);

            // X depends on IsIncreasing and the line's location because sizes are given in the
            // knit coordinate system while the position is absolute in the mathematical one; Y
            // adds the size alone.
            var position2 = new Position<double>
            {
                X = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(position.X,
                    tableItemShapeLine.LineSizeXInCm, shapeElement.IsIncreasing,
                    tableItemShapeLine.LineLocationForMainLine),
                Y = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemY(position.Y,
                    tableItemShapeLine.LineSizeYInCm)
            };

            // The end point is stored as the line's initial target and returned so the next line
            // can start from it.
            PositionInfoBaseExtension.SetInitialTargetX(tableItemShapeLine, position2.X);
            PositionInfoBaseExtension.SetInitialTargetY(tableItemShapeLine, position2.Y);
            
            return position2;
        }

        #endregion
}
}
