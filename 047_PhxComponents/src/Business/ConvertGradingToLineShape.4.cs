/*
 * Folds anchor ("start") shape lines of a shape element into neighbouring main lines, and inserts
 * single horizontal rows, as part of turning grading into line shapes. RemoveStartLines works one
 * line location at a time. A forward pass over the element's key order merges each start line's X
 * size and knitting range placements into a main line; a reverse pass deletes any start lines that
 * are still left. Either pass can move a sub-item's X stepping into the main line and report it
 * through the doubling-width ref parameters. Afterwards it shifts additional elements up by the
 * tallest start line and rebalances the last left and right main lines.
 * InsertRowForOddNumberedWidth adds a new line plus its grading point. Both methods change the
 * shape line table, the grading point table and the element's key list in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business;

internal partial class ConvertGradingToLineShape : IConvertGradingToLineShape
{
    /// <param name="shapeLineTable">
    /// Could have anchor points ("<see cref="ITableItemRefShapeLine.IsStartForMainLine">IsStartForMainLine</see> == true")
    ///  instead of having size / stepping
    /// </param>
    /// <returns>corresponding gradingPoints</returns>
    Dictionary<Key16, Key16> RemoveStartLines(IShapeElementData shapeElement,
        ITableRefShapeLine shapeLineTable, ITableRefGradingPoint gradingPointTable,
        ref int doublingWidthLeft, ref int doublingWidthRight)
    {
        // Maps each merged start line's grading point key to the grading point key of the main
        // line that absorbed it. Only the forward pass adds entries, and the map stays empty when
        // the element has no start lines.
        Dictionary<Key16, Key16> correspondingGradingPoints = new Dictionary<Key16, Key16>();

        // Collected once before anything is removed, so deltaYStartLines and maxPositionY still
        // see start lines that later steps delete from the table.
        List<ITableItemRefShapeLine> startLinesElementsUpper =
            shapeElement.ShapeLinesRef.Where(sl => sl.IsStartForMainLine).ToList();

        // The tallest start line's Y size becomes the upward shift applied after merging; for
        // example, start lines with Y sizes 6 and 10 give 10. Start line Y sizes are never added
        // to main lines.
        int deltaYStartLines = startLinesElementsUpper.Any()
            ? startLinesElementsUpper.Max(sh => sh.LineSizeYInStitches)
            : 0;

        if (!startLinesElementsUpper.Any())
            return correspondingGradingPoints;

        foreach (ITableItemRefShapeLine shapeLine in shapeElement.ShapeLinesRef
                     .Where(sl => sl.IsStartGeometry))
            shapeLine.IsStartGeometry = false;

        // Each location is handled on its own. The ref doubling widths are overwritten, not
        // summed, so the last transfer that touches a side decides its value.
        foreach (LineLocation lineLocation in Enum.GetValues(typeof(LineLocation)))
        {
            List<ITableItemRefShapeLine> startLinesBaseShape = startLinesElementsUpper
                .Where(sl => sl.LineLocationForMainLine == lineLocation).ToList();

            if (startLinesBaseShape.Any())
            {
                // After a start line has been merged, the first following ordinary line at this
                // location is remembered in currentSubItemLineKey. From then on, only a
                // zero-height sub-item of that remembered line can hand its stepping to the main
                // line.
                bool isStartMerged = false;
                ITableItemRefShapeLine currentMainLine = null;

                Key16 currentSubItemLineKey = Key16.Empty;

                // ToList snapshots the keys because lines are removed from ShapeLineKeys inside
                // the loop; the table check below then skips keys that are already gone.
                foreach (Key16 shapeLineKey in shapeElement.ShapeLineKeys.ToList())
                {
                    if (shapeLineTable.All(sl => sl.Key.Key != shapeLineKey.Key))
                        continue;
                    ITableItemRefShapeLine shapeLine = shapeLineTable[shapeLineKey];
                    if (shapeLine.LineLocationForMainLine != lineLocation)
                        continue;

                    // The main line is chosen once per location. A start line seen first borrows
                    // the first line in key order whose location differs; an ordinary line seen
                    // first becomes the main line and is not processed further.
                    if (currentMainLine == null)
                    {
                        if (shapeLine.IsStartForMainLine)
                        {
                            Key16 firstMainLineKey = shapeElement.ShapeLineKeys.FirstOrDefault(
                                lk => shapeLineTable[lk].LineLocationForMainLine != lineLocation);
                            if (firstMainLineKey.Key != Key16.Empty.Key)
                                currentMainLine = shapeLineTable[firstMainLineKey];
                        }
                        else
                        {
                            currentMainLine = shapeLine;
                            continue;
                        }
                    }

                    // Sub-items that belong to the main line itself (same main number) are passed
                    // over, so the walk reaches the next start line.
                    if (shapeLine.IsSubItem && currentMainLine != null &&
                        shapeLineKey.GetShapeLineMainNumber() ==
                        currentMainLine.Key.GetShapeLineMainNumber())
                        continue;

                    // Each knitting range placement of the start line is copied into a new
                    // placement record on the main line, and the start line's X size is added; for
                    // example, main 20 plus start 4 gives 24.
                    if (shapeLine.IsStartForMainLine)
                    {
                        foreach (IKnittingRangePlacementData placementDataAtStart
                                 in shapeLine.KnittingRangePlacementCollection)
                        {
                            IKnittingRangePlacementData knittingRangePlacementData =
                                currentMainLine.CreateKnittingRangePlacementData();
                            placementDataAtStart.CopyTo(knittingRangePlacementData);
                            currentMainLine.AddKnittingRangePlacementData(
                                knittingRangePlacementData);
                        }

                        currentMainLine.LineSizeXInStitches += shapeLine.LineSizeXInStitches;
                        //ShapeLineSizeYInStitches at start is not added

                        correspondingGradingPoints.Add(shapeLine.GradingPointKey,
                            currentMainLine.GradingPointKey);

                        // The start line's grading point is deleted, and the map entry added above
                        // points its role to the main line's grading point.
                        gradingPointTable.Remove(shapeLine.GradingPointKey);

                        // Selects the start line and every line whose main key equals the start
                        // line's key, so the whole group leaves both the table and the element's
                        // key list.
                        List<Key16> shapeLinesToRemove = shapeElement.ShapeLinesRef
                            .Where(sl => sl.Key.CreateShapeLineKey(sl.Key.GetShapeLineMainNumber())
                                .Key == shapeLineKey.Key).Select(sl => sl.Key).ToList();
                        foreach (Key16 key in shapeLinesToRemove)
                            shapeLineTable.Remove(key);
                        shapeElement.RemoveShapeLineKeys(shapeLinesToRemove);

                        isStartMerged = true;
                        startLinesBaseShape.Remove(shapeLine);
                    }
                    else if (isStartMerged && !shapeLine.IsSubItem &&
                             currentSubItemLineKey.Key == Key16.Empty.Key)
                    {
                        // The first ordinary line after a merge is only remembered here; the walk
                        // goes on to look for its sub-item.
                        currentSubItemLineKey = shapeLineKey;
                    }
                    else if (currentSubItemLineKey.Key != Key16.Empty.Key &&
                             shapeLine.IsSubItem &&
                             shapeLine.LineSizeYInStitches == 0 &&
                             shapeLineKey.CreateShapeLineKey(
                                 shapeLineKey.GetShapeLineMainNumber()).Key ==
                             currentSubItemLineKey.Key)
                    {
                        int addSizeX = shapeLine.LineSteppingXInStitches;
                        currentMainLine.LineSteppingXInStitches += addSizeX;
                        currentMainLine.LineSizeXInStitches += addSizeX;

                        List<Key16> shapeLineKeys = shapeElement.ShapeLineKeys.ToList();
                        shapeLineKeys.Remove(shapeLineKey);
                        shapeElement.ShapeLineKeys = shapeLineKeys.ToArray();
                        shapeLineTable.Remove(shapeLineKey);

                        // In the forward pass, the left location writes doublingWidthLeft and any
                        // other location writes doublingWidthRight.
                        if (lineLocation == LineLocation.LeftHalf)
                            doublingWidthLeft = addSizeX;
                        else
                            doublingWidthRight = addSizeX;

                        shapeLineTable[currentSubItemLineKey].LineSizeXInStitches -= addSizeX;

                        // One transfer ends the forward walk for this location.
                        break;
                    }
                    else
                    {
                        // Any other line also ends the walk, so start lines further along are left
                        // for the reverse pass.
                        break;
                    }
                }

                // The reverse pass starts from the end of the key order and handles only start
                // lines that are still unmerged. The first ordinary line found from the end
                // becomes the main line. Start lines here are only deleted: no X size or
                // placements move, and no map entry is added.
                if (startLinesBaseShape.Any())
                {
                    isStartMerged = false;
                    currentMainLine = null;

                    foreach (Key16 shapeLineKey in shapeElement.ShapeLineKeys.Reverse())
                    {
                        if (shapeLineTable.All(sl => sl.Key.Key != shapeLineKey.Key))
                            continue;
                        ITableItemRefShapeLine shapeLine =
                            shapeLineTable[shapeLineKey];
                        if (shapeLine.LineLocationForMainLine != lineLocation)
                            continue;

                        if (currentMainLine == null && !shapeLine.IsStartForMainLine)
                        {
                            currentMainLine = shapeLine;
                        }
                        else if (shapeLine.IsStartForMainLine)
                        {
                            gradingPointTable.Remove(shapeLine.GradingPointKey);

                            List<Key16> shapeLinesToRemove = shapeElement.ShapeLinesRef
                                .Where(sl => sl.Key
                                    .CreateShapeLineKey(sl.Key.GetShapeLineMainNumber()).Key ==
                                             shapeLineKey.Key).Select(sl => sl.Key).ToList();
                            foreach (Key16 key in shapeLinesToRemove)
                                shapeLineTable.Remove(key);
                            shapeElement.RemoveShapeLineKeys(shapeLinesToRemove);

                            isStartMerged = true;
                            startLinesBaseShape.Remove(shapeLine);
                        }
                        else if (isStartMerged && shapeLine.IsSubItem &&
                                 shapeLine.IsStitchDensityTransitionForSubLine &&
                                 currentMainLine != null)
                        {
                            // Once a start line has been deleted, a sub-item marked as a
                            // stitch-density transition moves its X stepping onto the main line
                            // and is removed. Unlike the forward pass, no other line is reduced.
                            int addSizeX = shapeLine.LineSteppingXInStitches;
                            currentMainLine.LineSteppingXInStitches += addSizeX;
                            currentMainLine.LineSizeXInStitches += addSizeX;

                            List<Key16> shapeLineKeys = shapeElement.ShapeLineKeys.ToList();
                            shapeLineKeys.Remove(shapeLineKey);
                            shapeElement.ShapeLineKeys = shapeLineKeys.ToArray();
                            shapeLineTable.Remove(shapeLineKey);

                            // The sides are swapped compared with the forward pass: the left
                            // location writes doublingWidthRight.
                            if (lineLocation == LineLocation.LeftHalf)
                                doublingWidthRight = addSizeX;
                            else
                                doublingWidthLeft = addSizeX;

                            break;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
        }

        // Adjust the first end of the main line positions
        if (deltaYStartLines > 0)
        {
            // Additional shape elements move up by deltaYStartLines stitches; for example, Y 50
            // becomes 40 when the delta is 10.
            foreach (IShapeElementData additionalShapeElement in shapeElement.SingleShape
                         .AdditionalShapeElements)
            {
                IShapeElementAnchorRef shapeElementAnchorRef = additionalShapeElement.ElementAnchorRef;
                shapeElementAnchorRef.PositionElementAbsolutStitches = new Position<int>(
                    shapeElementAnchorRef.PositionElementAbsolutStitches.X,
                    shapeElementAnchorRef.PositionElementAbsolutStitches.Y - deltaYStartLines);
            }

            foreach (ITableItemRefShapeMark shapeMark in shapeElement.SingleShape.TableShapeMark
                         .Where(sm => sm.ShapeMarkKind == ShapeMarkKind.Free &&
                                      false /* sm.OriginPointAllSizes ==
                                      OriginKind.LeftUpperShapeBorderIncludingSeams: other version */))
                shapeMark.AbsolutePositionInStitches = new Position<int>(
                    shapeMark.AbsolutePositionInStitches.X,
                    shapeMark.AbsolutePositionInStitches.Y - deltaYStartLines);

            // The largest Y position in cm among the start lines. The last left or right line is
            // rebalanced only when its own Y position is smaller than this.
            double maxPositionY = startLinesElementsUpper.Select(sl => sl.AbsolutePositionInCm.Y)
                .Max();

            // LastOrDefault yields a default key when there is no left line; the ContainsKey check
            // then skips the adjustment.
            Key16 lastLeftLineKey = shapeElement.ShapeLineKeys.LastOrDefault(slk =>
                shapeLineTable[slk].LineLocationForMainLine == LineLocation.LeftHalf);
            if (shapeLineTable.ContainsKey(lastLeftLineKey))
            {
                ITableItemRefShapeLine lastLeftLine = shapeLineTable[lastLeftLineKey];
                // The last left line qualifies only if it is an ordinary main line with no X size,
                // and its Y size and Y stepping are both below -deltaYStartLines.
                if (!lastLeftLine.IsSubItem && !lastLeftLine.IsStartForMainLine &&
                    lastLeftLine.AbsolutePositionInCm.Y < maxPositionY &&
                    lastLeftLine.LineSizeXInStitches == 0 &&
                    lastLeftLine.LineSizeYInStitches < -deltaYStartLines &&
                    lastLeftLine.LineSteppingYInStitches < -deltaYStartLines)
                {
                    // Its Y size and stepping are reset to the negative sum of the Y sizes of the
                    // other left main lines listed by ShapeLinesRef, so those sizes total zero.
                    // For example, others of 40 and 25 give -65.
                    int sumSizeY = shapeElement.ShapeLinesRef.Where(sl =>
                            !sl.IsSubItem && sl.LineLocationForMainLine == LineLocation.LeftHalf &&
                            sl.Key.Key != lastLeftLineKey.Key).Select(sl => sl.LineSizeYInStitches)
                        .Sum();
                    lastLeftLine.LineSizeYInStitches = -sumSizeY;
                    lastLeftLine.LineSteppingYInStitches = -sumSizeY;
                }
            }

            // Unlike the left side, sub-items are excluded from the search, so the last right main
            // line is found even when sub-items follow it.
            Key16 lastRightMainLineKey = shapeElement.ShapeLineKeys.LastOrDefault(slk =>
                shapeLineTable[slk].LineLocationForMainLine == LineLocation.RightHalf &&
                !shapeLineTable[slk].IsSubItem);
            if (shapeLineTable.ContainsKey(lastRightMainLineKey))
            {
                ITableItemRefShapeLine lastRightLine = shapeLineTable[lastRightMainLineKey];
                if (lastRightLine.AbsolutePositionInCm.Y < maxPositionY &&
                    !lastRightLine.IsStartForMainLine &&
                    lastRightLine.LineSizeYInStitches < -deltaYStartLines)
                {
                    int sumSizeY = shapeElement.ShapeLinesRef.Where(sl =>
                            !sl.IsSubItem && sl.LineLocationForMainLine == LineLocation.RightHalf &&
                            sl.Key.Key != lastRightMainLineKey.Key)
                        .Select(sl => sl.LineSizeYInStitches).Sum();

                    // A right line with sub-items gets only its Y size reset and keeps its
                    // stepping. Without sub-items, both values are reset, but only when its
                    // stepping is also below -deltaYStartLines.
                    if (shapeLineTable.HasSubItems(lastRightMainLineKey))
                    {
                        lastRightLine.LineSizeYInStitches = -sumSizeY;
                    }
                    else
                    {
                        if (lastRightLine.LineSteppingYInStitches < -deltaYStartLines)
                        {
                            lastRightLine.LineSizeYInStitches = -sumSizeY;
                            lastRightLine.LineSteppingYInStitches = -sumSizeY;
                        }
                    }
                }
            }
        }

        return correspondingGradingPoints;
    }

    /// <summary>
    /// Builds a new right-half shape line of width vector and zero height, with its own grading
    /// point. InsertShapeLineKey with false places its key in the element's order next to
    /// destinationShapeLine.
    /// </summary>
    internal void InsertRowForOddNumberedWidth(IShapeElementData shapeElement,
        ITableItemRefShapeLine destinationShapeLine, int vector)
    {
        ITableRefGradingPoint gradingPointTable = shapeElement.SingleShape.ShapeCollection.Grading
            .TableGradingPoint;
        // The grading point key is reserved before any item is added; gradingPointTable2 below is
        // read through the same path.
        Key16 newGradindPointKey = gradingPointTable.GetNextFreeMainKey();

        ISingleShapeData singleShape = shapeElement.SingleShape;

        //shape Line
        ITableRefShapeLine shapeLineTable = singleShape.TableShapeLine;
        ITableItemRefShapeLine shapeLine = shapeLineTable.CreateItem();
        // The key is assigned first. SetDefaultValues then initialises the other fields, and the
        // dynamic-function flag and right-half location are set on top of the defaults.
        shapeLine.Key = shapeLineTable.GetFreeMainKey();
        shapeLine.SetDefaultValues();
        shapeLine.IsDynamicLineFunction = true;
        if (false /* shapeElement.ShapeElementType == ShapeElementType.SimpleCircularKnittingPart: other version */)
            shapeLine.FadeOut.Width = 0;
        shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
        shapeLineTable.Add(shapeLine);

        shapeElement.InsertShapeLineKey(shapeLine.Key, destinationShapeLine.Key, false);

        //GradingPoint
        ITableRefGradingPoint gradingPointTable2 = singleShape.ShapeCollection.Grading.TableGradingPoint;
        ITableItemRefGradingPoint gradingPoint = gradingPointTable2.CreateItem();
        gradingPoint.Key = newGradindPointKey;
        gradingPoint.FabricPieceKey = singleShape.FabricPieceKey;
        gradingPointTable2.Add(gradingPoint);

        shapeLine.GradingPointKey = gradingPoint.Key;

        // CopyAttributesTo runs after the key, grading point and location are set. Whatever it
        // copies from the destination line replaces those values, while the size fields set below
        // come afterwards and take precedence.
        destinationShapeLine.CopyAttributesTo(shapeLine);

        // other version (ShapeCurveType has no Grid): shapeLine.ShapeCurveTypeForMainLine =
        //     (shapeElement.SingleShape.ShapeInputType == ShapeInputType.HandKnitting)
        //         ? ShapeCurveType.Linear
        //         : ShapeCurveType.Grid;

        if (singleShape.ShapeInputType == ShapeInputType.HandKnitting)
        {
            // Hand-knitting shapes store the row in the hand-knitting fields, with stepping factor
            // 1; other shapes use the regular size fields. Either way the row is a horizontal step
            // of vector stitches with zero Y.
            shapeLine.LineHandKnittingXInStitches = vector;
            shapeLine.LineHandKnittingYInCourses = 0;
            shapeLine.SteppingFactorHandKnitting = 1;
        }
        else
        {
            shapeLine.LineSizeXInStitches = vector;
            shapeLine.LineSizeYInStitches = 0;
        }
    }
}
