/*
 * Decides whether a shape element is mirror-symmetric by pairing each left-half main line with the
 * right-half line reached through its grading point's mirror dependency. The element must have
 * equal counts of left and right main lines, and each mirrored pair must match in size. Each pair
 * must also have the same ordered set of stitch-density sub-lines. Only table lookups are read and
 * nothing is changed, and the first mismatch found returns false.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System.Numerics;

namespace Phx.Components.Business;

#nullable enable

internal partial class ConvertGradingToLineShape : IConvertGradingToLineShape
{
    private static bool AreAllLinesOfShapeElementMirrored(IShapeElementData shapeElement, ITableRefGradingPoint gradingPointTable)
    {
        // Sub-items are left out of both counts, so only main lines have to balance between the
        // halves.
        if (shapeElement.ShapeLinesRef.Count(sl => !sl.IsSubItem && sl.LineLocationForMainLine == LineLocation.LeftHalf)
            != shapeElement.ShapeLinesRef.Count(sl => !sl.IsSubItem && sl.LineLocationForMainLine == LineLocation.RightHalf))
        {
            return false;
        }
        // Under this combined condition (uneven numbered width, zero rotation, element anchored at
        // X 0), the first and last left lines may differ from their mirror by one stitch in X.
        bool isLinearFabricPiece = shapeElement.SingleShape.ShapeCollection.Grading.TableFabricPiece[shapeElement.SingleShape.FabricPieceKey].IsUnevenNumberedWidth
            && shapeElement.SingleShape.ShapeCollection.Grading.TableFabricPiece[shapeElement.SingleShape.FabricPieceKey].RotationAngle == 0
            && shapeElement.ElementAnchorRef.PositionElementAbsolutStitches.X == 0;
        ITableRefShapeLine shapeLines = shapeElement.SingleShape.TableShapeLine;

        bool isFirstShapeLineToMirror = true;
        // This is the last left-half main line in key order and is used below to apply the end
        // adjustment. If there is none, the loop checks nothing.
        Key16 lastShapeLineKey = shapeElement.ShapeLineKeys.LastOrDefault(key => !shapeElement.SingleShape.TableShapeLine[key].IsSubItem
            && shapeElement.SingleShape.TableShapeLine[key].LineLocationForMainLine == LineLocation.LeftHalf);

        foreach (Key16 shapelineKey in shapeElement.ShapeLineKeys.Where(key => shapeElement.SingleShape.TableShapeLine[key].LineLocationForMainLine == LineLocation.LeftHalf))
        {
            ITableItemRefShapeLine shapeLine = shapeLines[shapelineKey];
            if (shapeLine.IsSubItem)
            {
                continue;
            }

            // A left line without a grading point is skipped rather than rejected. It still clears
            // the first-line flag, so no later line gets the first-line adjustment.
            if (!gradingPointTable.ContainsKey(shapeLine.GradingPointKey))
            {
                isFirstShapeLineToMirror = false;
                continue;
            }
            ITableItemRefGradingPoint shapeLineGradingPoint = gradingPointTable[shapeLine.GradingPointKey];
            IGradingPointDependencyRef? mirrorDependency;
            if (false /* shapeElement.ShapeElementType == ShapeElementType.Polyline: other version */)
            {
                mirrorDependency = shapeLineGradingPoint.Dependencies.FirstOrDefault(dep => dep.Kind == GradingPointDependendyKind.Mirror 
                    && dep.KindMirrorGradingPointAxis.HasValue && dep.KindMirrorGradingPointAxis.Value.Key == Key16.Empty.Key);

                if (mirrorDependency is null)
                {
                    return false;
                }
            }
            else
            {
                // Only a mirror dependency whose axis is the element's origin grading point
                // counts. Mirrors about any other axis fail the check.
                mirrorDependency = shapeLineGradingPoint.Dependencies.FirstOrDefault(dep => dep.Kind == GradingPointDependendyKind.Mirror
                    && dep.KindMirrorGradingPointAxis.HasValue && dep.KindMirrorGradingPointAxis.Value.Key == shapeElement.OriginGradingPointKey.Key);

                if (mirrorDependency is null)
                {
                    return false;
                }
            }
            Key16? mirroredPointKey = mirrorDependency.KindMirrorGradingPointMirrored;
            if (!mirroredPointKey.IsKeyValid())
            {
                return false;
            }

            // Throws if no shape line carries the mirrored grading point key.
            ITableItemRefShapeLine mirroredMainLine = shapeElement.SingleShape.TableShapeLine.First(sl => sl.GradingPointKey.Key == (int?)mirroredPointKey?.Key);

            // For example, with a linear piece, an increasing element and a mirrored X size of 10,
            // the first left line must be 9 and the last must be 11. If one line is both first and
            // last, the last-line rule wins.
            int adaptionExpectedXValue = 0;
            if (isLinearFabricPiece)
            {
                if (isFirstShapeLineToMirror)
                {
                    adaptionExpectedXValue = shapeElement.IsIncreasing ? -1 : 1;
                }
                if (shapeLine.Key.Key == lastShapeLineKey.Key)
                {
                    adaptionExpectedXValue = shapeElement.IsIncreasing ? 1 : -1;
                }
            }

            // The adjustment applies only to X. Y sizes must be equal.
            if (shapeLine.LineSizeXInStitches != mirroredMainLine.LineSizeXInStitches + adaptionExpectedXValue
                || mirroredMainLine.LineSizeYInStitches != shapeLine.LineSizeYInStitches)
            {
                return false;
            }

            // Sub-lines belong to a main line through their shared main number, and only
            // stitch-density transitions are compared. Both lists are sorted by SubIndex, so they
            // can be compared position by position.
            ITableItemRefShapeLine[] subLinesForMainLineList = shapeElement.SingleShape.TableShapeLine
                .Where(sl => sl.IsSubItem && sl.IsStitchDensityTransitionForSubLine && sl.Key.GetShapeLineMainNumber() == shapeLine.Key.GetShapeLineMainNumber()).OrderBy(sl => sl.SubIndex).ToArray();
            ITableItemRefShapeLine[] mirroredSubLinesForMainLineList = shapeElement.SingleShape.TableShapeLine
                .Where(sl => sl.IsSubItem && sl.IsStitchDensityTransitionForSubLine && sl.Key.GetShapeLineMainNumber() == mirroredMainLine.Key.GetShapeLineMainNumber()).OrderBy(sl => sl.SubIndex).ToArray();

            if (subLinesForMainLineList.Count() != mirroredSubLinesForMainLineList.Count())
            {
                return false;
            }

            // The two lists have equal length here, so each left SubIndex must equal the mirrored
            // one at the same position.
            for (int subLineIteration = 0; subLineIteration < subLinesForMainLineList.Count(); subLineIteration++)
            {
                if (subLinesForMainLineList[subLineIteration].SubIndex != mirroredSubLinesForMainLineList[subLineIteration].SubIndex)
                {
                    return false;
                }
            }
            isFirstShapeLineToMirror = false;
        }
        // This is also reached when the element has no left-half main lines at all.
        return true;
    }
}
