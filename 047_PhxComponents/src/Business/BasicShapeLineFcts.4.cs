/*
 * Maintains the sublines that split a shape element's main shape line: it inserts a single
 * subline, rebuilds a main line's sublines from a list of shape parts (single line objects and
 * repeated groups), and recomputes the main line's curve type, sizes and line function from its
 * sublines. Line data sits in the shape line table keyed by Key16, which combines a main number
 * and a sub number, with sub number 0 marking the main line. The order of lines is held separately
 * in the element's ShapeLineKeys, so the code adds items to the table and inserts their keys into
 * the element as two separate steps. After sublines change, UpdateMainLine is called so the main
 * line reflects the new sum.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;

namespace Phx.Components.Business
{
    internal static partial class BasicShapeLineFcts
    {

        /// <summary>
        /// Adds one new subline next to currentLineKey, cutting any mirror link first, then asks
        /// UpdateMainLine to resum the main line. Throws when the main line has no free sub number
        /// left.
        /// </summary>
        private static void InsertSubLineUnmirrored(
          ISingleShapeData singleShape,
          IShapeElementData shapeElement,
          ITableRefShapeLine shapeLineTable,
          Key16 currentLineKey,
          bool afterCurrent)
        {
            // A new subline has no counterpart on the mirrored side, so the existing mirror pair
            // is dissolved on both ends.
            if (shapeLineTable[currentLineKey].ShapeLineMirroredKey.Key != Key16.Empty.Key)
            {
                // The counterpart is cleared first because its key is read from the current line;
                // clearing the current line first would lose that key.
                shapeLineTable[shapeLineTable[currentLineKey].ShapeLineMirroredKey].ShapeLineMirroredKey = Key16.Empty;
                shapeLineTable[currentLineKey].ShapeLineMirroredKey = Key16.Empty;
            }
            ITableItemRefShapeLine tableItemRefShapeLine = shapeLineTable.CreateItem();
            tableItemRefShapeLine.Key = shapeLineTable.GetFreeSubKey(currentLineKey);
            // GetFreeSubKey yields the empty key when every sub number under this main number is
            // taken.
            if (tableItemRefShapeLine.Key.Key == Key16.Empty.Key)
                throw new Exception("Too many sublines required!");
            ShapeLineTableKeyExtension.GetShapeLineMainAndSubNumber(tableItemRefShapeLine.Key, out _, out var subNumber);
            // The colour cycles through the palette by sub number; for example, sub number 5 with
            // a four-colour palette uses index 1.
            tableItemRefShapeLine.ItemColor = new DataColor(Key16.keyColors[(int)subNumber % Key16.keyColors.Length]);
            tableItemRefShapeLine.SetDefaultValues();
            tableItemRefShapeLine.IsDynamicLineFunction = true;
            if (!shapeLineTable.Any(item => item.MainIndex == tableItemRefShapeLine.MainIndex && item.IsSubItem))
            {
                ITableItemRefShapeLine itemRefShapeLine = shapeLineTable.FirstOrDefault(item => item.MainIndex == tableItemRefShapeLine.MainIndex && !item.IsSubItem);
                if (itemRefShapeLine != null)
                {
                    // With no stepping remainder the main line's coordinates describe the subline
                    // exactly, so they are copied whole.
                    if (itemRefShapeLine.LineSteppingRemainingXInStitches == 0 && itemRefShapeLine.LineSteppingRemainingYInStitches == 0)
                    {
                        itemRefShapeLine.CopyCoordinatesTo(tableItemRefShapeLine);
                        tableItemRefShapeLine.SteppingFactor = itemRefShapeLine.SteppingFactor;
                        tableItemRefShapeLine.SteppingFactorHandKnitting = itemRefShapeLine.SteppingFactorHandKnitting;
                    }
                    else
                    {
                        tableItemRefShapeLine.LineSteppingXInStitches = itemRefShapeLine.LineSteppingXInStitches;
                        tableItemRefShapeLine.LineSteppingYInStitches = itemRefShapeLine.LineSteppingYInStitches;
                        tableItemRefShapeLine.SteppingFactor = itemRefShapeLine.SteppingFactor;
                        // Otherwise the size is rebuilt from stepping times factor; for example, a
                        // step of 2 stitches with factor 3 gives 6 stitches.
                        tableItemRefShapeLine.LineSizeXInStitches = tableItemRefShapeLine.LineSteppingXInStitches * tableItemRefShapeLine.SteppingFactor;
                        tableItemRefShapeLine.LineSizeYInStitches = tableItemRefShapeLine.LineSteppingYInStitches * tableItemRefShapeLine.SteppingFactor;
                    }
                    itemRefShapeLine.CopyAttributesTo(tableItemRefShapeLine);
                }
            }
            tableItemRefShapeLine.LineLocationForMainLine = shapeLineTable[currentLineKey].LineLocationForMainLine;
            tableItemRefShapeLine.GroupFactor = shapeLineTable[currentLineKey].GroupFactor;
            tableItemRefShapeLine.GroupFactorId = shapeLineTable[currentLineKey].GroupFactorId;
            // The item must be in the table before its key enters the element, because
            // UpdateMainLine reads both.
            shapeLineTable.Add(tableItemRefShapeLine);
            shapeElement.InsertShapeLineKey(tableItemRefShapeLine.Key, currentLineKey, afterCurrent);
            BasicShapeLineFcts.UpdateMainLine(singleShape, shapeElement, shapeLineTable, currentLineKey);
        }

        /// <summary>
        /// Returns the list index at which keys belonging to currentLineKey's main line begin or
        /// end. When inserting after, it walks forward from the current key while the next key
        /// shares the main number: for keys [M1, M1.1, M1.2, M2] with current M1 it returns 2.
        /// Otherwise it returns the index of the main line key (sub 0), or -1 if that key is not in
        /// the list.
        /// </summary>
        private static int FindMainLineInsertPos(
          List<Key16> keys,
          Key16 currentLineKey,
          bool afterCurrent)
        {
            ushort shapeLineMainNumber = ShapeLineTableKeyExtension.GetShapeLineMainNumber(currentLineKey);
            if (afterCurrent)
            {
                int mainLineInsertPos = keys.IndexOf(currentLineKey);
                for (; mainLineInsertPos < keys.Count - 1 && ShapeLineTableKeyExtension.GetShapeLineMainNumber(keys[mainLineInsertPos + 1]) == shapeLineMainNumber; ++mainLineInsertPos)
                {
                }
                return mainLineInsertPos;
            }
            Key16 key = ShapeLineTableKeyExtension.CreateShapeLineKey(currentLineKey, shapeLineMainNumber, 0);
            return keys.IndexOf(key);
        }

        /// <summary>
        /// Inserts key just before the key returned by FindFirstRightKey; when that returns the
        /// empty key, the key is appended at the end of the element's list.
        /// </summary>
        private static void InsertKeyBetweenLeftAndRight(
          ITableRefShapeLine shapeLineTable,
          IShapeElementData shapeElement,
          Key16 key)
        {
            Key16 firstRightKey = FindFirstRightKey(shapeLineTable, shapeElement);
            if (firstRightKey.Key != Key16.Empty.Key)
                shapeElement.InsertShapeLineKey(key, firstRightKey, false);
            else
                shapeElement.AddShapeLineKey(key);
        }

        /// <summary>
        /// Update main line coordinates and dimensions from sum of sublines
        /// </summary>
        /// <param name="line">Mainline or subline</param>
        internal static void UpdateMainLine(ISingleShapeData singleShape, IShapeElementData shapeElement, ITableRefShapeLine shapeLineTable, Key16 line, CoordinateType? baseCoordinates = null)
        {
            // A key that the element does not list is ignored, so a line that is only in the table
            // is left untouched.
            if (!shapeElement.ShapeLineKeys.Contains(line))
            {
                return;
            }
            // The main key is formed with sub number 0, so passing a subline updates its main
            // line.
            var mainLine = ShapeLineTableKeyExtension.CreateShapeLineKey(line, ShapeLineTableKeyExtension.GetShapeLineMainNumber(line), 0);
            // The curve type is only adjusted when a shape with a shape collection is given; a
            // null singleShape skips straight to the coordinate update.
            if (singleShape?.ShapeCollection != null && true /* singleShape.ShapeCollection.PatternProject.ProjectKind != PatternProjectKind.NonFullProjectEdition (other version) */)
            {

                var mainShapeLine = shapeLineTable[mainLine];
                // PresetStepping and ZigZagLeft are left as they are. Any other type becomes
                // RestrictedCompensation while sublines exist. Once a line has been set to
                // ZigZagLeft, this check keeps it there on later calls.
                if ((mainShapeLine.ShapeCurveTypeForMainLine != ShapeCurveType.PresetStepping) && (mainShapeLine.ShapeCurveTypeForMainLine != ShapeCurveType.ZigZagLeft))
                {
                    mainShapeLine.ShapeCurveTypeForMainLine = GetSubLines(shapeLineTable, shapeElement, mainLine).Any() ? ShapeCurveType.RestrictedCompensation : ShapeCurveType.ZigZagLeft;
                }
            }
            UpdateMainLineCoordinatesFromSubLines(singleShape, shapeElement, shapeLineTable, mainLine, baseCoordinates);
        }

        /// <summary>
        /// Returns without change for a subline key. A main line without subitems gets its
        /// coordinates recomputed by a line object built from its own parameters. A main line with
        /// subitems has its sizes and stepping fields reset, then its sizes summed from the
        /// sublines, and finally its line function set.
        /// </summary>
        private static void UpdateMainLineCoordinatesFromSubLines(ISingleShapeData singleShape, IShapeElementData shapeElement, ITableRefShapeLine shapeLineTable, Key16 mainLine, CoordinateType? baseCoordinates = null)
        {
            var mainShapeLine = shapeLineTable[mainLine];
            if (mainShapeLine.IsSubItem)
            {
                return;
            }
            if (!shapeLineTable.HasSubItems(mainLine))
            {
                // The ILineObject is taken from the dependency injection factory for each call, so
                // no state carries over between calls.
                var lineObject = DependencyInjectionFactory.GetInstance<ILineObject>();
                lineObject.Parameter = GetShapeLineParameterCom(singleShape, shapeElement, mainShapeLine);
                lineObject.CoordinatesFromShapeLine(mainShapeLine);
                if (baseCoordinates != null)
                {
                    ILineObject lineObjectPrevious = null;
                    // Only hand-knitting coordinates need the preceding line as a reference; for
                    // other base types lineObjectPrevious stays null.
                    if (baseCoordinates == CoordinateType.HandKnitting)
                    {
                        var previousLineKey = GetPreviousLineCom(
                            shapeLineTable,
                            shapeElement,
                            mainLine);
                        // When there is no previous line, null is passed to CalculateCoordinates.
                        lineObjectPrevious = previousLineKey.Key != Key16.Empty.Key
                            ? DependencyInjectionFactory.GetInstance<ILineObject>()
                            : null;
                        if (lineObjectPrevious != null)
                        {
                            lineObjectPrevious.Parameter = lineObject.Parameter.PhxClone();
                            lineObjectPrevious.CoordinatesFromShapeLine(
                                shapeLineTable[previousLineKey]);
                        }
                    }
                    lineObject.CalculateCoordinates(
                        (CoordinateType)baseCoordinates,
                        lineObjectPrevious);
                    lineObject.CoordinatesToShapeLine(mainShapeLine, (CoordinateType)baseCoordinates);
                }
                else
                {
                    // Use stitch coordinates as default
                    lineObject.CalculateCoordinates(CoordinateType.Stitch);
                    lineObject.CoordinatesToShapeLine(mainShapeLine);
                }
                return;
            }

            // Sizes are zeroed before summing because the loop below only adds to them.
            mainShapeLine.LineSizeXInCm = 0d;
            mainShapeLine.LineSizeYInCm = 0d;
            mainShapeLine.LineSizeXInStitches = 0;
            mainShapeLine.LineSizeYInStitches = 0;
            // For PresetStepping main lines the preset stepping and hand-knitting values are kept;
            // every other curve type has them cleared.
            if (false /* singleShape.ShapeCollection.PatternProject.ProjectKind == PatternProjectKind.NonFullProjectEdition (other version) */ || mainShapeLine.ShapeCurveTypeForMainLine != ShapeCurveType.PresetStepping)
            {
                mainShapeLine.LineSteppingXInStitches = 0;
                mainShapeLine.LineSteppingYInStitches = 0;
                mainShapeLine.LineHandKnittingXInStitches = 0;
                mainShapeLine.LineHandKnittingYInCourses = 0;
            }
            mainShapeLine.SteppingFactor = 0;
            mainShapeLine.SteppingFactorHandKnitting = 0;
            mainShapeLine.LineSteppingRemainingXInStitches = 0;
            mainShapeLine.LineSteppingRemainingYInStitches = 0;
            foreach (var subItemLine in GetSubLines(shapeLineTable, shapeElement, mainLine))
            {
                // The factor is applied only when the main line is not itself part of a group but
                // the subline is; then the subline counts GroupFactor times. For example, a
                // grouped subline 4 stitches wide with factor 3 adds 12 stitches.
                var groupMultiplyFactor = shapeLineTable[mainLine].GroupFactorId == 0 && shapeLineTable[subItemLine].GroupFactorId != 0
                    ? shapeLineTable[subItemLine].GroupFactor
                    : 1;

                mainShapeLine.LineSizeXInCm +=
                    shapeLineTable[subItemLine].LineSizeXInCm * groupMultiplyFactor;
                mainShapeLine.LineSizeYInCm +=
                    shapeLineTable[subItemLine].LineSizeYInCm * groupMultiplyFactor;
                mainShapeLine.LineSizeXInStitches +=
                    shapeLineTable[subItemLine].LineSizeXInStitches * groupMultiplyFactor;
                mainShapeLine.LineSizeYInStitches +=
                    shapeLineTable[subItemLine].LineSizeYInStitches * groupMultiplyFactor;
            }
            SetLineFunctionCom(
                shapeElement,
                shapeLineTable,
                mainShapeLine);
        }

        /// <summary>
        /// Lazily yields the sublines of a main line in the element's key order. It yields nothing
        /// when line is itself a subline. Because this is an iterator, the table lookup and the key
        /// snapshot happen on first enumeration, not at the call.
        /// </summary>
        private static IEnumerable<Key16> GetSubLines(ITableRefShapeLine shapeLineTable, IShapeElementData shapeElement, Key16 line)
        {
            if (shapeLineTable[line].IsSubItem)
            {
                yield break;
            }
            var lineKeys = shapeElement.ShapeLineKeys.ToList();
            foreach (var current in GetKeysWithSameMainKey(lineKeys, line))
            {
                ShapeLineTableKeyExtension.GetShapeLineMainAndSubNumber(current, out var _, out var shapeLineSubNumber);
                if (shapeLineSubNumber != 0)
                {
                    yield return current;
                }
            }
        }

        /// <summary>
        /// Keeps only keys with a non-zero sub number from any key sequence, with no table lookup.
        /// </summary>
        private static IEnumerable<Key16> GetSubLines(IEnumerable<Key16> lines)
        {
            foreach (var key in lines)
            {
                ShapeLineTableKeyExtension.GetShapeLineMainAndSubNumber(key, out var _, out var subNumber);
                if (subNumber != 0)
                {
                    yield return key;
                }
            }
        }

        /// <summary>
        /// The result includes the main line key itself (sub 0) along with its sublines; callers
        /// filter out sub 0 where needed.
        /// </summary>
        private static IEnumerable<Key16> GetKeysWithSameMainKey(IEnumerable<Key16> keys, Key16 sampleKey)
        {
            ushort mainNumber = sampleKey.GetShapeLineMainNumber();
            return keys.Where(line => line.GetShapeLineMainNumber() == mainNumber);
        }

        /// <summary>
        /// Gives the sublines of the listed main lines that are absent from lines. Listed sublines
        /// contribute nothing, and a main line listed twice yields its missing sublines twice.
        /// </summary>
        private static IEnumerable<Key16> GetMissingSubLines(ITableRefShapeLine shapeLineTable, IShapeElementData shapeElement, IList<Key16> lines)
        {
            return lines.SelectMany(line => GetSubLines(shapeLineTable, shapeElement, line), (line, subItem) => new { line, subItem })
                .Where(a => !lines.Contains(a.subItem))
                .Select(a => a.subItem);
        }

        /// <summary>
        /// Gives the mirror partners of listed lines that are not themselves listed. Lines without
        /// a mirror key are skipped.
        /// </summary>
        private static IEnumerable<Key16> GetMissingMirroredLines(ITableRefShapeLine shapeLineTable, ICollection<Key16> lines)
        {
            return lines
                .Where(line => shapeLineTable[line].ShapeLineMirroredKey.Key != Key16.Empty.Key && !lines.Contains(shapeLineTable[line].ShapeLineMirroredKey))
                .Select(line => shapeLineTable[line].ShapeLineMirroredKey);
        }

        /// <summary>
        /// A main line in the LeftHalf location takes the element's left-line turning direction;
        /// any other location takes the right-line direction.
        /// </summary>
        internal static void AddShapePartsCom(
          ISingleShapeData singleShape,
          IShapeElementData shapeElement,
          ITableRefShapeLine shapeLineTable,
          Key16 mainLine,
          IEnumerable<IShapePart> shapeParts,
          Key16 mirroredLine,
          IShapeLineParameter shapeLineParameter = null,
          bool reuseExistingSubLines = false)
        {
            bool isClockwiseTurning = shapeLineTable[mainLine].LineLocationForMainLine == LineLocation.LeftHalf ? shapeElement.IsClockwiseTurningForLeftLines : shapeElement.IsClockwiseTurningForRightLines;
            AddShapePartsCom(singleShape, shapeElement, shapeLineTable, mainLine, shapeParts, mirroredLine, isClockwiseTurning, shapeLineParameter, reuseExistingSubLines);
        }

        /// <summary>
        /// Makes the main line's sublines match shapeParts one to one and writes each part's data
        /// into its subline. Without reuseExistingSubLines every existing subline is removed first.
        /// The subline count is then grown or shrunk at one end, and the parts are assigned in
        /// order so that part i lands on subline i. A group occupies one subline per part, and all
        /// of those sublines share a group id and repeat factor.
        /// </summary>
        internal static void AddShapePartsCom(
            ISingleShapeData singleShape,
            IShapeElementData shapeElement,
            ITableRefShapeLine shapeLineTable,
            Key16 mainLine,
            IEnumerable<IShapePart> shapePartsEnumerable,
            Key16 mirroredLine,
            bool isClockwiseTurning,
            IShapeLineParameter shapeLineParameter = null,
            bool reuseExistingSubLines = false)
        {
            var shapeParts = shapePartsEnumerable.ToList();
            var subLines = GetSubLines(shapeLineTable, shapeElement, mainLine).ToList();
            if (!reuseExistingSubLines && subLines.Count > 0)
            {
                RemoveLinesCom(singleShape, shapeElement, shapeLineTable, subLines);
                subLines.Clear();
            }
            // A single line counts once. A group counts one slot per part, but its StitchY adds up
            // RepeatFactor times. For example, a group with repeat 3 and parts with StitchY 2 and
            // -1 adds 2 slots and 3 stitches.
            int lineItemsSumStitchY = 0;
            int lineItemsCount = 0;
            foreach (var shapePart in shapeParts)
            {
                switch (shapePart)
                {
                    case ILineObject line:
                        lineItemsCount++;
                        lineItemsSumStitchY += line.StitchY;
                        break;
                    case IGroupedLineObjects groupedLineObjects:
                        lineItemsCount += groupedLineObjects.ShapeParts.Count;
                        foreach (var part in groupedLineObjects.ShapeParts)
                        {
                            lineItemsSumStitchY += (part as ILineObject).StitchY * groupedLineObjects.RepeatFactor;
                        }
                        break;
                }
            }
            // A negative total height, for example -4, makes all adding, removing and filling work
            // from the start of the subline list instead of its end.
            bool isClockwiseForDirectionAll = lineItemsSumStitchY < 0;

            if (subLines.Count < lineItemsCount)
            {
                int missingLines = lineItemsCount - subLines.Count;
                var newLines = new List<Key16>();
                for (var i = 0; i < missingLines; i++)
                {
                    var newLine = AddNewEmptySubLineToTable(shapeLineTable, mainLine, mirroredLine);
                    newLines.Add(newLine.Key);
                }
                // Insert new lines
                if (subLines.Any())
                {
                    if (isClockwiseForDirectionAll)
                    {
                        // In the negative direction new keys go in front of the first subline,
                        // otherwise after the last one. With no sublines yet, they go straight
                        // after the main line.
                        shapeElement.InsertShapeLineKeys(newLines, subLines.First(), false);
                    }
                    else
                    {
                        shapeElement.InsertShapeLineKeys(newLines, subLines.Last(), true);
                    }
                }
                else
                {
                    shapeElement.InsertShapeLineKeys(newLines, mainLine, true);
                }
                // Insert new lines
                if (isClockwiseForDirectionAll)
                {
                    // Inserting one by one at ascending indices puts the new keys at the front of
                    // subLines in their creation order, matching the element's order.
                    for (var i = 0; i < newLines.Count; i++)
                    {
                        subLines.Insert(i, newLines[i]);
                    }
                }
                else
                {
                    subLines.AddRange(newLines);
                }
            }
            else if (subLines.Count > lineItemsCount)
            {
                // Surplus sublines are removed from the same end that would have been extended, so
                // the lines kept are those farthest from that end.
                int removalCount = subLines.Count - lineItemsCount;
                var removalLines = new List<Key16>();
                if (isClockwiseForDirectionAll)
                {
                    for (var i = 0; i < removalCount; i++)
                    {
                        removalLines.Add(subLines[i]);
                    }
                }
                else
                {
                    for (var i = subLines.Count - removalCount; i < subLines.Count; i++)
                    {
                        removalLines.Add(subLines[i]);
                    }
                }
                RemoveLinesCom(singleShape, shapeElement, shapeLineTable, removalLines, false);
                if (isClockwiseForDirectionAll)
                {
                    subLines.RemoveRange(0, removalCount);
                }
                else
                {
                    subLines.RemoveRange(subLines.Count - removalCount, removalCount);
                }
            }
            // The fill starts at the end that was grown or shrunk. In the negative direction both
            // the parts and the sublines are walked backwards, so the mapping stays part i to
            // subline i.
            var subIndex = isClockwiseForDirectionAll ? subLines.Count - 1 : 0;
            for (var i = 0; i < shapeParts.Count; i++)
            {
                var currentShapePartNo = isClockwiseForDirectionAll ? shapeParts.Count - 1 - i : i;
                var shapePart = shapeParts[currentShapePartNo];
                if (shapePart is ILineObject shapePartItemLine)
                {
                    var subLineShapeLine = shapeLineTable[subLines[subIndex]];
                    var newLineParameter = shapePartItemLine.Parameter;
                    SetLineObjectDataToSubLine(
                        singleShape,
                        shapeElement,
                        shapeLineTable,
                        mainLine,
                        shapePartItemLine,
                        subLineShapeLine,
                        isClockwiseTurning,
                        newLineParameter);
                    if (isClockwiseForDirectionAll)
                    {
                        subIndex--;
                    }
                    else
                    {
                        subIndex++;
                    }
                }
                else if (shapePart is IGroupedLineObjects)
                {
                    if (shapePart is not IGroupedLineObjects groupedShapeParts)
                    {
                        continue;
                    }
                    // Every part of a group is written with the first part's parameter. When the
                    // first part is not a line object, the caller's shapeLineParameter is used
                    // instead.
                    IShapeLineParameter firstReferenceParameter;
                    if (groupedShapeParts.ShapeParts.First() is ILineObject line)
                    {
                        firstReferenceParameter = line.Parameter;
                        processItemGroup(groupedShapeParts);
                    }
                    else
                    {
                        firstReferenceParameter = shapeLineParameter;
                        processItemGroup(groupedShapeParts);
                    }
                    void processItemGroup(IGroupedLineObjects itemGroup)
                    {
                        ushort repeatFactor = itemGroup.RepeatFactor;
                        int groupedShapeParts2Count = groupedShapeParts.ShapeParts.Count;
                        // In the negative direction subIndex points at the last slot of the
                        // group's block, so the block starts count - 1 earlier. For example, with
                        // subIndex 5 and 3 parts, sublines 3, 4 and 5 are filled in ascending
                        // order while subIndex falls to 2.
                        var searchSubIndex = isClockwiseForDirectionAll ? subIndex - groupedShapeParts2Count + 1 : subIndex;
                        // The key of the block's first subline serves as the group id shared by
                        // all sublines of the group.
                        var groupFactorId = subLines[searchSubIndex].Key;
                        for (var subPartCounter = 0; subPartCounter < groupedShapeParts2Count; subPartCounter++)
                        {
                            var subLineShapeLine = (ILineObject)groupedShapeParts.ShapeParts[subPartCounter];
                            var shapeLine2 = shapeLineTable[subLines[searchSubIndex]];
                            SetLineObjectDataToSubLine(
                                singleShape,
                                shapeElement,
                                shapeLineTable,
                                mainLine,
                                subLineShapeLine,
                                shapeLine2,
                                isClockwiseTurning,
                                firstReferenceParameter,
                                groupFactorId,
                                repeatFactor);
                            searchSubIndex++;
                            if (isClockwiseForDirectionAll)
                            {
                                subIndex--;
                            }
                            else
                            {
                                subIndex++;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks shapeParts against the existing sublines by position and updates each subline in
        /// place while it still matches. At the first mismatch it removes the rest of the existing
        /// sublines and creates new ones for every later part. Once a mismatch has occurred, every
        /// remaining part goes to new sublines. New keys are collected in subLines and inserted
        /// into the element after the last reused subline at the end.
        /// </summary>
        internal static void OldAddShapePartsCom(
          ISingleShapeData singleShape,
          IShapeElementData shapeElement,
          ITableRefShapeLine shapeLineTable,
          Key16 mainLine,
          IEnumerable<IShapePart> shapeParts,
          Key16 mirroredLine,
          bool isClockwiseTurning,
          IShapeLineParameter shapeLineParameter = null,
          bool reuseExistingSubLines = false)
        {
            var currentMainLine = mainLine;
            var lastSubLine = mainLine;
            var subLines = new List<Key16>();
            bool subShapeLinesInvalid = false;
            var existingSubLines = GetSubLines(shapeLineTable, shapeElement, mainLine).ToList();
            int subIndex = 0;
            foreach (var shapePart in shapeParts)
            {
                ITableItemRefShapeLine compareShapeLine;
                // Running out of existing sublines, or reuse being off, switches to creating new
                // sublines for this part and all later ones.
                if (subIndex >= existingSubLines.Count || !reuseExistingSubLines)
                {
                    subShapeLinesInvalid = true;
                    compareShapeLine = null;
                }
                else if (!subShapeLinesInvalid)
                {
                    compareShapeLine = shapeLineTable[existingSubLines[subIndex]];
                }
                else
                {
                    compareShapeLine = null;
                }
                if (subShapeLinesInvalid)
                {
                    if (shapePart is ILineObject shapePartItemLine)
                    {
                        var lineParameter = shapePartItemLine.Parameter;
                        subLines.Add(AddNewSubLineToTable(singleShape, shapeElement, shapeLineTable, ref currentMainLine, ref mirroredLine, shapePartItemLine, isClockwiseTurning, lineParameter));
                    }
                    else if (shapePart is IGroupedLineObjects groupedShapeParts)
                    {
                        var firstReferenceParameter = groupedShapeParts.ShapeParts.First() is ILineObject line
                            ? line.Parameter
                            : shapeLineParameter;
                        subLines.AddRange(AddNewSubLineGroupToTable(singleShape, shapeElement, shapeLineTable, ref currentMainLine, ref mirroredLine, groupedShapeParts, isClockwiseTurning, firstReferenceParameter));
                    }
                }
                else
                {
                    if (shapePart is ILineObject shapePartItemLine)
                    {
                        // A subline that carries a group id never matches a single line object. A
                        // differing stitch density counts as a mismatch only when a parameter is
                        // given.
                        if (compareShapeLine.IsHandKnittingSuppressFirstYForSubLine != shapePartItemLine.IsHandKnittingSuppressFirstY
                            || compareShapeLine.IsHandKnittingSubstitutionRowForSubLine != shapePartItemLine.IsHandKnittingSubstitutionRow
                            || compareShapeLine.IsEndRowCompensationRow != shapePartItemLine.IsEndRowCompensationRow
                            || compareShapeLine.LineSteppingXInStitches != shapePartItemLine.StepX
                            || compareShapeLine.LineSteppingYInStitches != shapePartItemLine.StepY
                            || compareShapeLine.GroupFactorId != 0
                            || (shapeLineParameter is not null && compareShapeLine.StitchDensityKey.Key != shapeLineParameter.StitchDensityKey.Key))
                        {
                            // The mismatching subline and all after it are dropped, and the
                            // current part gets a fresh subline.
                            RemoveSubLinesWithoutMirrored(singleShape, shapeElement, shapeLineTable, existingSubLines.GetRange(subIndex, existingSubLines.Count - subIndex));
                            subShapeLinesInvalid = true;
                            subLines.Add(AddNewSubLineToTable(singleShape, shapeElement, shapeLineTable, ref currentMainLine, ref mirroredLine, shapePartItemLine, isClockwiseTurning, shapeLineParameter));
                        }
                        else
                        {
                            lastSubLine = ((ITableItemRefBase)compareShapeLine).Key;
                            // The sizes are derived from the step data. With StepX 2, StepY 1,
                            // StepRepeat 4 and the first Y suppressed, X becomes 8 and Y becomes
                            // 3.
                            compareShapeLine.LineSizeXInStitches = shapePartItemLine.StepX * shapePartItemLine.StepRepeat;
                            compareShapeLine.LineSizeYInStitches = shapePartItemLine.StepY *
                                (int)(shapePartItemLine.IsHandKnittingSuppressFirstY
                                    ? shapePartItemLine.StepRepeat - 1U
                                    : shapePartItemLine.StepRepeat);
                            compareShapeLine.SteppingFactor = shapePartItemLine.StepRepeat;
                            compareShapeLine.LineSizeXInCm = shapePartItemLine.LineX;
                            compareShapeLine.LineSizeYInCm = shapePartItemLine.LineY;
                            if (shapeLineParameter is null)
                            {
                                // Without a parameter the maximum narrowing step defaults to 3.
                                SetLineFunctionCom(isClockwiseTurning, shapeElement, shapeLineTable, compareShapeLine, 3);
                            }
                            else
                            {
                                SetLineFunctionCom(isClockwiseTurning, shapeElement, shapeLineTable, compareShapeLine, shapeLineParameter.MaxNarrowingStep);
                            }
                        }
                        subIndex++;
                    }
                    else if (shapePart is IGroupedLineObjects groupedShapeParts)
                    {
                        bool invalidArrayInfo = false;
                        // The group id is read from the first compared subline; 0 means that
                        // subline is not grouped, so the group cannot match.
                        int groupFactor = compareShapeLine.GroupFactorId;
                        var actIndex = subIndex;
                        for (var j = 0; j < groupedShapeParts.ShapeParts.Count; j++)
                        {
                            var shapePartItemLineIteration = (ILineObject)groupedShapeParts.ShapeParts[j];
                            if (groupFactor == 0 || groupedShapeParts.RepeatFactor != compareShapeLine.GroupFactor ||
                                compareShapeLine.IsHandKnittingSuppressFirstYForSubLine != shapePartItemLineIteration.IsHandKnittingSuppressFirstY
                                || compareShapeLine.IsHandKnittingSubstitutionRowForSubLine != shapePartItemLineIteration.IsHandKnittingSubstitutionRow
                                || compareShapeLine.IsEndRowCompensationRow != shapePartItemLineIteration.IsEndRowCompensationRow
                                || compareShapeLine.LineSteppingXInStitches != shapePartItemLineIteration.StepX
                                || compareShapeLine.LineSteppingYInStitches != shapePartItemLineIteration.StepY
                                || compareShapeLine.SteppingFactor != shapePartItemLineIteration.StepRepeat
                                || compareShapeLine.LineSizeXInStitches != shapePartItemLineIteration.StitchX
                                || compareShapeLine.LineSizeYInStitches != shapePartItemLineIteration.StitchY
                                || compareShapeLine.GroupFactorId != groupFactor)
                            {
                                invalidArrayInfo = true;
                                break;
                            }
                            SetLineFunctionCom(isClockwiseTurning, shapeElement, shapeLineTable, compareShapeLine, 3);
                            actIndex++;
                            // The walk stops on the last part without reading past it. Running out
                            // of existing sublines before then counts as a mismatch.
                            if (j == groupedShapeParts.ShapeParts.Count - 1)
                            {
                                break;
                            }
                            if (actIndex >= existingSubLines.Count)
                            {
                                invalidArrayInfo = true;
                                break;
                            }
                            compareShapeLine = shapeLineTable[existingSubLines[actIndex]];
                        }
                        if (invalidArrayInfo)
                        {
                            // Removal starts at the group's first slot, so a partially matching
                            // group is rebuilt as a whole.
                            RemoveLinesCom(singleShape, shapeElement, shapeLineTable, existingSubLines.GetRange(subIndex, existingSubLines.Count - subIndex), false);
                            subShapeLinesInvalid = true;
                            subLines.AddRange(AddNewSubLineGroupToTable(singleShape, shapeElement, shapeLineTable, ref currentMainLine, ref mirroredLine, groupedShapeParts, isClockwiseTurning, shapeLineParameter));
                        }
                        else
                        {
                            // The last subline of the matched group becomes the anchor for later
                            // insertions.
                            lastSubLine = ((ITableItemRefBase)shapeLineTable[existingSubLines[actIndex - 1]]).Key;
                        }
                        subIndex += groupedShapeParts.ShapeParts.Count;
                    }
                }
            }
            // When everything matched, existing sublines beyond the consumed parts are removed.
            // When the counts are equal the range is empty.
            if (!subShapeLinesInvalid && existingSubLines.Count >= subIndex)
            {
                RemoveLinesCom(singleShape, shapeElement, shapeLineTable, existingSubLines.GetRange(subIndex, existingSubLines.Count - subIndex), false);
            }
            // New keys follow lastSubLine, which is the main line itself when no existing subline
            // was reused.
            shapeElement.InsertShapeLineKeys(subLines, lastSubLine, true);
        }

    }
}
