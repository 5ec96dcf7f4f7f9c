/*
 * Turns a list of grading points from a vectorized shape element into main shape lines, one per
 * point, added to the single shape's shape-line table. Each line is linked to its grading point
 * and set to a straight curve with arbitrary height calculation and minimum step heights of 1.
 * Each line also takes the point's stepping-height option and the point's coordinates as its
 * initial target. The loop keeps the previous line and a flag from the previous pass, so a line's
 * end step height depends on its neighbours: the previous line's target and, when there is one,
 * the next grading point.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Dalranix.Cps.System.Base.Extension;

using Phx.Components.Business.Extensions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory;

namespace Phx.Components.Business
{
    internal partial class SingleShapeBusinessForGrading : SingleShapeBusinessBase, Grading.ISingleShapeBusinessForGrading
    {
        //Create shape lines for vectorized files
        private void CreateShapeLinesForVectorizedShapeElement(ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ISingleShapeDataViewModel singleShapeVm, List<Tuple<ITableItemRefGradingPoint, Position<double>, SteppingHeight>> gradingPoints, IShapeElementData shapeElement, LineLocation lineLocation)
        {
            bool isShapeLineEntity = false /* shapeElement.ShapeElementType == ShapeElementType.ShapeLine (other version) */;

            var somethingWrong = false;
            ITableItemRefShapeLine prevShapeLine = null;

            // For each grading point create a shape line item and apply some settings from the grading point
            for (var i = 0; i < gradingPoints.Count; i++)
            {
                // Insert main line item
                var insertedMainLineKey = BasicShapeLineFcts.InsertMainLineCom(shapeElement, singleShapeVm.TableShapeLineViewModel.DataTable, Key16.Empty, true, lineLocation, false);
                // Reads back the row just inserted, using the key returned by the insert, so the
                // settings below go onto that row.
                var shapeLine = singleShapeVm.TableShapeLineViewModel.DataTable[insertedMainLineKey];

                // Connect grading point and shape line
                shapeLine.GradingPointKey = gradingPoints[i].Item1.Key;

                // Set Fadeout for shape entities to zero
                if (isShapeLineEntity)
                {
                    shapeLine.FadeOut.Width = 0;
                }

                shapeLine.InitBasePosition();
                shapeLine.InitLinePosition();

                shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.Line;
                shapeLine.CurveParameterForMainLine.HeightCalculationKind = HeightCalculationKind.Arbitrary;
                shapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 1;
                shapeLine.CurveParameterForMainLine.MinStepHeightWidening = 1;
                shapeLine.CurveParameterForMainLine.SteppingHeightOption = gradingPoints[i].Item3;

                // Grading critical position
                shapeLine.SetInitialTargetX(gradingPoints[i].Item2.X);
                shapeLine.SetInitialTargetY(gradingPoints[i].Item2.Y);

                var differentHeight = true;
                var isOrthogonalLine = false;
                var isUpwardLine = false;

                bool superSlantyLine = false;
                bool sameYPosition = false;

                // Needs both a previous line and a next point, so the first and last points never
                // set superSlantyLine or sameYPosition.
                if (i < gradingPoints.Count - 1 && prevShapeLine != null)
                {
                    // True when the X direction reverses at this point, Y has grown since the
                    // previous target, and the next segment is more than four times wider than
                    // tall; e.g. previous (0,0), current (10,2), next (0,3): the outgoing change
                    // in X is -10 against +10 coming in, 2 > 0, and 10 > 4.
                    if (Math.Sign(gradingPoints[i].Item2.X - prevShapeLine.TargetPositionInCm.X) != Math.Sign(gradingPoints[i + 1].Item2.X - gradingPoints[i].Item2.X) && gradingPoints[i].Item2.Y > prevShapeLine.TargetPositionInCm.Y && Math.Abs(gradingPoints[i + 1].Item2.X - gradingPoints[i].Item2.X) > Math.Abs((gradingPoints[i + 1].Item2.Y - gradingPoints[i].Item2.Y) * 4))
                    {
                        superSlantyLine = true;
                    }

                    sameYPosition = gradingPoints[i].Item2.Y.Equals(gradingPoints[i + 1].Item2.Y);
                }

                if (prevShapeLine != null)
                {
                    // True when this point keeps the previous target's Y; with no previous line it
                    // stays true.
                    differentHeight = gradingPoints[i].Item2.Y.Equals(prevShapeLine.TargetPositionInCm.Y);
                    isOrthogonalLine = gradingPoints[i].Item2.X.Equals(prevShapeLine.TargetPositionInCm.X);
                    // Upward here means a smaller Y than the previous target.
                    isUpwardLine = (gradingPoints[i].Item2.Y < prevShapeLine.TargetPositionInCm.Y);
                }

                if (sameYPosition && !differentHeight && !isOrthogonalLine && !isUpwardLine)
                {
                    // Applies when the point reaches a new Y at a new X without going upward, then
                    // runs level to the next point; the end step height becomes 2.
                    shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd =
                        false /* shapeLine.CurveParameterForMainLine.SteppingHeightOption == SteppingHeight.Increment (other version) */ ? 1 : 2;
                }

                // fix Case SuperSlantyLine, similar to sameYPosition
                else if (superSlantyLine)
                {
                    // The same end step height of 2, used for the reversing, flat segment found
                    // above.
                    shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd =
                        false /* shapeLine.CurveParameterForMainLine.SteppingHeightOption == SteppingHeight.Increment (other version) */ ? 1 : 2;
                }

                //fix wrong shape lines, couse by curve with uncorrect heights
                if ((somethingWrong && !differentHeight && !isOrthogonalLine) && isUpwardLine)
                {
                    // Applies when the previous pass kept the same Y, and this point changes both
                    // X and Y and goes upward; e.g. targets at Y 5, Y 5, then Y 3 at a new X
                    // trigger it at the third point.
                    shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd =
                        false /* shapeLine.CurveParameterForMainLine.SteppingHeightOption == SteppingHeight.Increment (other version) */ ? 1 : 2;
                }

                // Carries this point's equal-Y result into the next pass. The first point always
                // passes true.
                somethingWrong = differentHeight;
                prevShapeLine = shapeLine;
            }
        }
    }
}
