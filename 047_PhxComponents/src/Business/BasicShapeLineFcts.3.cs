using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business
{
    internal static partial class BasicShapeLineFcts
    {
        /// <summary>Inserts a mirrored/symetrical main line</summary>
        /// <remarks>Updates shape element main line keys by adding two new values</remarks>
        /// <param name="shapeLineTable">The reference to the shape line table</param>
        /// <param name="shapeElement">The shape element item</param>
        /// <param name="currentLineKey">The current key (which may exist or may not exist)</param>
        /// <param name="afterCurrent">Insert the new keys after or before the current</param>
        private static Key16 InsertMainLineMirrored(
          ITableRefShapeLine shapeLineTable,
          IShapeElementData shapeElement,
          Key16 currentLineKey,
          bool afterCurrent)
        {
            // Get the key pair
            Key16 leftKey, rightKey;
            // Both keys of the mirrored pair must be free; if either is missing, nothing is
            // created or added and Key16.Empty is returned, so callers must check the result
            // before using it.
            shapeLineTable.GetFreeMainKeys(out leftKey, out rightKey);
            if (leftKey.Key == Key16.Empty.Key || rightKey.Key == Key16.Empty.Key)
                return Key16.Empty;

            // Create the two new items
            var newLineLeft = shapeLineTable.CreateItem();
            var newLineRight = shapeLineTable.CreateItem();
            var keys = shapeElement.ShapeLineKeys.ToList();

            // Initialize left
            newLineLeft.Key = leftKey;
            newLineLeft.SetDefaultValues();
            newLineLeft.IsDynamicLineFunction = true;  // Needs to be after SetDefaultValues()!
            newLineLeft.LineLocationForMainLine = LineLocation.LeftHalf;   // Needs to be after SetDefaultValues()

            // Initialize right
            newLineRight.Key = rightKey;            // Important: Must be initialized BEFORE set the defaults! Otherwise, the location of the shape line is determined on the IsMain property!
            newLineRight.SetDefaultValues();
            newLineRight.IsDynamicLineFunction = true;  // Needs to be after SetDefaultValues()!
            newLineRight.LineLocationForMainLine = LineLocation.RightHalf;   // Needs to be after SetDefaultValues()

            if (false /* shapeElement.ShapeElementType == ShapeElementType.Gathering (other version) */)
            {
                newLineLeft.FadeOut.Width = 0;
                newLineRight.FadeOut.Width = 0;
            }

            // Activate mirroring
            newLineLeft.ShapeLineMirroredKey = rightKey;
            newLineRight.ShapeLineMirroredKey = leftKey;

            // Add the new item
            if (!shapeElement.ShapeLinesRef.Any())
            {
                shapeLineTable.Add(newLineLeft);
                shapeLineTable.Add(newLineRight);
                shapeElement.AddShapeLineKeys(new List<Key16>() { leftKey, rightKey });
            }
            else if (!shapeElement.ShapeLineKeys.Contains(currentLineKey))
            {
                if (afterCurrent)
                {
                    // Do NOT insert at current line but somewhere inside all other lines (to make sure that the main line positions are correct after this operation!)
                    shapeLineTable.Add(newLineRight);
                    // The index is taken in the key list read before this insert; the list is read
                    // again before the left position is used.
                    int rightLinePos = GetNewShapeLinePositionInShapeElement(shapeLineTable, shapeElement, currentLineKey, afterCurrent, false);
                    shapeElement.InsertShapeLineKey(rightKey, keys[rightLinePos], true);
                    // Get the current keys again
                    keys = shapeElement.ShapeLineKeys.ToList();
                    shapeLineTable.Add(newLineLeft);
                    int leftLinePos = GetNewShapeLinePositionInShapeElement(shapeLineTable, shapeElement, currentLineKey, afterCurrent, true);
                    shapeElement.InsertShapeLineKey(leftKey, keys[leftLinePos], false);
                }
                else  // currentKey is not in existing list and insertAfter is false
                {
                    // Do NOT insert at current line but somewhere inside all other lines (to make sure that the main line positions are correct after this opertion!)
                    shapeLineTable.Add(newLineRight);
                    int rightLinePos = GetNewShapeLinePositionInShapeElement(shapeLineTable, shapeElement, currentLineKey, afterCurrent, false);
                    shapeElement.InsertShapeLineKey(rightKey, keys[rightLinePos], false);
                    // Get the current keys again
                    keys = shapeElement.ShapeLineKeys.ToList();
                    shapeLineTable.Add(newLineLeft);
                    int leftLinePos = GetNewShapeLinePositionInShapeElement(shapeLineTable, shapeElement, currentLineKey, afterCurrent, true);
                    shapeElement.InsertShapeLineKey(leftKey, keys[leftLinePos], false);
                }
            }
            else  // currentKey is in existing list
            {
                int rightLinePos, leftLinePos;
                // The side of the current line decides which new key is placed relative to the
                // current line and which one relative to its mirror or the mirror's sub lines.
                if (shapeLineTable[currentLineKey].LineLocationForMainLine == LineLocation.LeftHalf)
                {
                    leftLinePos = FindMainLineInsertPos(keys, currentLineKey, afterCurrent);
                    if (shapeLineTable[currentLineKey].ShapeLineMirroredKey.Key != 0)
                        rightLinePos = FindMainLineInsertPos(keys, shapeLineTable[currentLineKey].ShapeLineMirroredKey, afterCurrent);
                    else
                    {
                        // Get the right key from the existing left one
                        var mainKeyLeft = ShapeLineTableKeyExtension.CreateShapeLineKey(currentLineKey, ShapeLineTableKeyExtension.GetShapeLineMainNumber(currentLineKey), 0);
                        // The current line has no mirror of its own, so the mirror is taken from
                        // its main line, built from the current key's main number with sub number
                        // 0.
                        var mainKeyRight = shapeLineTable[mainKeyLeft].ShapeLineMirroredKey;
                        if (mainKeyRight.Key != 0)
                        {
                            // When the mirrored main line has sub lines, the right insert position
                            // is taken relative to the last of them, so the new line goes behind
                            // that whole group and does not split it.
                            var mirroredSublines = GetSubLines(shapeLineTable, shapeElement, mainKeyRight).ToList();
                            if (mirroredSublines.Any())
                                rightLinePos = FindMainLineInsertPos(keys, mirroredSublines.Last(), afterCurrent);
                            else
                                rightLinePos = FindMainLineInsertPos(keys, mainKeyRight, afterCurrent);
                        }
                        else
                            rightLinePos = shapeElement.ShapeLineKeys.Length - 1;
                    }
                }
                else
                {
                    rightLinePos = FindMainLineInsertPos(keys, currentLineKey, afterCurrent);
                    if (shapeLineTable[currentLineKey].ShapeLineMirroredKey.Key != 0)
                        leftLinePos = FindMainLineInsertPos(keys, shapeLineTable[currentLineKey].ShapeLineMirroredKey, afterCurrent);
                    else
                    {
                        // Get the left key from the existing right one
                        var mainKeyRight = ShapeLineTableKeyExtension.CreateShapeLineKey(currentLineKey, ShapeLineTableKeyExtension.GetShapeLineMainNumber(currentLineKey), 0);
                        var mainKeyLeft = shapeLineTable[mainKeyRight].ShapeLineMirroredKey;
                        var mirroredSublines = GetSubLines(shapeLineTable, shapeElement, mainKeyLeft).ToList();
                        var last = mirroredSublines.Any() ? mirroredSublines.Last() : Key16.Empty;
                        if (last.Key != 0)
                            leftLinePos = FindMainLineInsertPos(keys, last, afterCurrent);
                        else
                            leftLinePos = FindMainLineInsertPos(keys, mainKeyLeft, afterCurrent);
                    }
                }

                // Add the right first so the left is at the correct location afterwards
                shapeLineTable.Add(newLineRight);
                // In this branch both inserts use afterCurrent; in the branch above only the first
                // right insert does, and the left insert is always placed before its anchor.
                shapeElement.InsertShapeLineKey(rightKey, keys[rightLinePos], afterCurrent);
                // Get the current keys again
                keys = shapeElement.ShapeLineKeys.ToList();
                shapeLineTable.Add(newLineLeft);
                shapeElement.InsertShapeLineKey(leftKey, keys[leftLinePos], afterCurrent);
            }

            // The returned key is the new line on the same side as the current line; with no
            // current key the left one is returned.
            if (!currentLineKey.Equals(Key16.Empty.Key))
            {
                return shapeLineTable[currentLineKey].LineLocationForMainLine == LineLocation.LeftHalf ? leftKey : rightKey;
            }
            return leftKey;
        }

        /// <summary>
        /// Inserts a main line, which is not mirrored or symetrical
        /// </summary>
        /// <remarks>Updates shape element main line keys by adding one new value</remarks>
        /// <param name="shapeLineTable">The reference to the shape line table</param>
        /// <param name="shapeElement">The shape element item</param>
        /// <param name="currentLineKey">The current key (which may exist or may not exist)</param>
        /// <param name="afterCurrent">Insert the new key after or before the current</param>
        ///  <param name="lineLocation">Determines if the new line is on the left or right side of the current line</param>
        /// <param name="unmirrorCurrentLine">determines if the the current line is keps mirrored or is unmirorred as well</param>
        /// <returns>The key of the new line</returns>
        internal static Key16 InsertMainLineUnmirrored(
          ITableRefShapeLine shapeLineTable,
          IShapeElementData shapeElement,
          Key16 currentLineKey,
          bool afterCurrent,
          LineLocation lineLocation,
          bool unmirrorCurrentLine = true)
        {
            // Get a free key
            Key16 key = shapeLineTable.GetFreeMainKey();
            if (key.Key == Key16.Empty.Key)
                return Key16.Empty;

            // Create the new item
            var newLine = shapeLineTable.CreateItem();

            // Initialize the new item
            newLine.Key = key;
            newLine.SetDefaultValues();
            newLine.IsDynamicLineFunction = true;  // Needs to be after SetDefaultValues()!

            if (false /* shapeElement.ShapeElementType == ShapeElementType.Gathering (other version) */)
            {
                newLine.FadeOut.Width = 0;
            }

            // Remove current line mirroring if the current line exists due to new line is the first new unmirrored main line
            ITableItemRefShapeLine currentLine;
            if (shapeLineTable.TryGetValue(currentLineKey, out currentLine))
            {
                // Both ends of the mirror link are cleared together, so no line keeps pointing at
                // a partner that no longer points back.
                if (currentLine.ShapeLineMirroredKey.Key != Key16.Empty.Key && unmirrorCurrentLine)
                {
                    shapeLineTable[currentLine.ShapeLineMirroredKey].ShapeLineMirroredKey = Key16.Empty;
                    currentLine.ShapeLineMirroredKey = Key16.Empty;
                }
            }

            // Add the new item
            if (!shapeElement.ShapeLinesRef.Any())
            {
                // In the first and second branches the location comes from the parameter; in the
                // last branch it is copied from the current line, and lineLocation is not used
                // there.
                newLine.LineLocationForMainLine = lineLocation;
                shapeElement.AddShapeLineKey(newLine.Key);
                shapeLineTable.Add(newLine);
            }
            else if (!shapeElement.ShapeLineKeys.Contains(currentLineKey))
            {
                var keys = shapeElement.ShapeLineKeys.ToList();
                newLine.LineLocationForMainLine = lineLocation;
                shapeLineTable.Add(newLine);
                // Left lines lie before right lines in the key list. Left before goes to the very
                // front and right after goes to the very end; the other two cases go to the point
                // between the halves.
                if (lineLocation == LineLocation.LeftHalf)
                {
                    if (afterCurrent)
                        InsertKeyBetweenLeftAndRight(shapeLineTable, shapeElement, newLine.Key);
                    else
                        shapeElement.InsertShapeLineKey(newLine.Key, keys[0], false);
                }
                else
                {
                    if (afterCurrent)
                        shapeElement.InsertShapeLineKey(newLine.Key, keys[keys.Count - 1], true);
                    else
                        InsertKeyBetweenLeftAndRight(shapeLineTable, shapeElement, newLine.Key);
                }
            }
            else  // currentKey is in existing list
            {
                var keys = shapeElement.ShapeLineKeys.ToList();
                // The line is inserted in the table only after reading the current line's
                // location, so the new line takes the same half as its neighbour.
                var lineLocationForInsertKey = FindMainLineInsertPos(keys, currentLineKey, afterCurrent);
                shapeElement.InsertShapeLineKey(newLine.Key, keys[lineLocationForInsertKey], afterCurrent);
                newLine.LineLocationForMainLine = shapeLineTable[currentLineKey].LineLocationForMainLine;
                shapeLineTable.Add(newLine);
            }

            return newLine.Key;
        }

        /// <summary>
        /// The four find helpers scan the element's key order. The first helpers stop at the first
        /// match, the last helpers keep the final match, and all return Key16.Empty when no line
        /// lies on that side.
        /// </summary>
        private static Key16 FindFirstLeftKey(ITableRefShapeLine shapeLineTable, IShapeElementData shapeElement)
        {
            foreach (var key in shapeElement.ShapeLineKeys)
            {
                if (shapeLineTable[key].LineLocationForMainLine == LineLocation.LeftHalf)
                    return key;
            }

            return Key16.Empty;
        }

        private static Key16 FindFirstRightKey(ITableRefShapeLine shapeLineTable, IShapeElementData shapeElement)
        {
            foreach (var key in shapeElement.ShapeLineKeys)
            {
                if (shapeLineTable[key].LineLocationForMainLine == LineLocation.RightHalf)
                    return key;
            }

            return Key16.Empty;
        }

        private static Key16 FindLastRightKey(ITableRefShapeLine shapeLineTable, IShapeElementData shapeElement)
        {
            var lastKey = Key16.Empty;

            foreach (var key in shapeElement.ShapeLineKeys)
            {
                if (shapeLineTable[key].LineLocationForMainLine == LineLocation.RightHalf)
                    lastKey = key;
            }

            return lastKey;
        }

        private static Key16 FindLastLeftKey(ITableRefShapeLine shapeLineTable, IShapeElementData shapeElement)
        {
            var lastKey = Key16.Empty;

            foreach (var key in shapeElement.ShapeLineKeys)
            {
                if (shapeLineTable[key].LineLocationForMainLine == LineLocation.LeftHalf)
                    lastKey = key;
            }

            return lastKey;
        }

        /// <summary>
        /// gets the index of the insert position for the specified side.
        /// </summary>
        private static int GetNewShapeLinePositionInShapeElement(
           ITableRefShapeLine shapeLineTable,
           IShapeElementData shapeElement,
           Key16 currentLineKey,
           bool afterCurrent,
           bool leftSide)
        {
            // Returns an index into the element's key list and never a key. Callers pass it to
            // InsertShapeLineKey as the anchor, together with afterCurrent.
            var keys = shapeElement.ShapeLineKeys.ToList();
            var count = keys.Count;

            // With no current line the halves are assumed to split evenly. For example, 6 keys
            // give the middle index 3 and the last index 5.
            if (currentLineKey.Equals(Key16.Empty.Key))
            {
                // index points right before or after the middle line
                if (afterCurrent)
                {
                    if (leftSide)
                        return keys.Count / 2;
                    else
                        return keys.Count - 1;  // right side after last key
                }
                else
                {
                    if (leftSide)
                        return 0;  // left side before first key
                    else
                        return keys.Count / 2;
                }
            }

            if (shapeLineTable[currentLineKey].LineLocationForMainLine == LineLocation.LeftHalf)
            {
                var currentLinePos = keys.IndexOf(currentLineKey);
                if (leftSide)
                {
                    // On the current line's own side, the anchor is the current line itself.
                    return currentLinePos + 0;
                }
                else
                {
                    if (shapeLineTable[currentLineKey].ShapeLineMirroredKey.Key != Key16.Empty.Key)
                    {
                        var mirroredLinePos = keys.IndexOf(shapeLineTable[currentLineKey].ShapeLineMirroredKey);
                        return mirroredLinePos + 0;
                    }
                    else
                    {
                        // With no mirror, the anchor is found by height: sum the Y sizes of the
                        // left lines before the current line, then walk the right lines until
                        // their running sum reaches that amount. For example, left sizes 10 and 20
                        // before the current line give 30, and right sizes 15, 15 reach 30 at the
                        // second right line.
                        int heightBeforeCurrentLine = 0;
                        for (int i = 0; i < currentLinePos; i++)
                        {
                            if (shapeLineTable[keys[i]].LineLocationForMainLine == LineLocation.LeftHalf)
                                heightBeforeCurrentLine += shapeLineTable[keys[i]].LineSizeYInStitches;
                        }

                        // see if a right line of this height exists
                        int heightBeforeCurrentLine2 = 0;
                        for (int i = 0; i < count; i++)
                        {
                            if (shapeLineTable[keys[i]].LineLocationForMainLine == LineLocation.RightHalf)
                                heightBeforeCurrentLine2 += shapeLineTable[keys[i]].LineSizeYInStitches;

                            // The check also runs on keys from the other side, whose sizes are not
                            // added. With a sum of 0 the first key is returned at once.
                            if (heightBeforeCurrentLine2 >= heightBeforeCurrentLine)
                                return i;
                        }

                        // If the other side never reaches that height, the last key is used.
                        return count - 1;
                    }
                }
            }
            else  // right side
            {
                var currentLinePos = keys.IndexOf(currentLineKey);
                if (!leftSide)
                {
                    return currentLinePos + 0;
                }
                else
                {
                    if (shapeLineTable[currentLineKey].ShapeLineMirroredKey.Key != Key16.Empty.Key)
                    {
                        var mirroredLinePos = keys.IndexOf(shapeLineTable[currentLineKey].ShapeLineMirroredKey);
                        return mirroredLinePos + 0;
                    }
                    else
                    {
                        int heightBeforeCurrentLine = 0;
                        for (int i = 0; i < currentLinePos; i++)
                        {
                            if (shapeLineTable[keys[i]].LineLocationForMainLine == LineLocation.RightHalf)
                                heightBeforeCurrentLine += shapeLineTable[keys[i]].LineSizeYInStitches;
                        }

                        // see if a left line of this height exists
                        int heightBeforeCurrentLine2 = 0;
                        for (int i = 0; i < count; i++)
                        {
                            if (shapeLineTable[keys[i]].LineLocationForMainLine == LineLocation.LeftHalf)
                                heightBeforeCurrentLine2 += shapeLineTable[keys[i]].LineSizeYInStitches;

                            if (heightBeforeCurrentLine2 >= heightBeforeCurrentLine)
                                return i;
                        }

                        return count - 1;
                    }
                }
            }
        }

        /// <summary>
        /// see UpdateMainLine() for the required methodology, this method just adds packs the new key next to its corresponding main line key
        /// </summary>
        /// <param name="singleShape"></param>
        /// <param name="shapeElement"></param>
        /// <param name="shapeLineTable"></param>
        /// <param name="currentLineKey"></param>
        /// <param name="afterCurrent"></param>
        private static void InsertSubLineMirrored(
           ISingleShapeData singleShape,
           IShapeElementData shapeElement,
           ITableRefShapeLine shapeLineTable,
           Key16 currentLineKey,
           bool afterCurrent)
        {
            var newLineLeft = shapeLineTable.CreateItem();
            var newLineRight = shapeLineTable.CreateItem();
            var keys = shapeElement.ShapeLineKeys.ToList();

            // Both positions are computed from the same key list before anything is inserted, so
            // the second insert can shift the first index; the right is inserted first for that
            // reason.
            int newLeftPosInElement = GetNewShapeLinePositionInShapeElement(shapeLineTable, shapeElement, currentLineKey, afterCurrent, true);
            int newRightPosInElement = GetNewShapeLinePositionInShapeElement(shapeLineTable, shapeElement, currentLineKey, afterCurrent, false);

            // Initialize left
            newLineLeft.Key = shapeLineTable.GetFreeSubKey(keys[newLeftPosInElement]);
            if (newLineLeft.Key.Key == Key16.Empty.Key)
                throw new Exception("Too many sublines required!");
            ushort mi;
            ushort si;
            newLineLeft.Key.GetShapeLineMainAndSubNumber(out mi, out si);
            // The colour is taken from the sub number and wraps around the colour table. For
            // example, with 8 colours, sub number 9 takes colour 1.
            newLineLeft.ItemColor = new DataColor(Key16.keyColors[si % Key16.keyColors.Length]);
            newLineLeft.SetDefaultValues();
            newLineLeft.IsDynamicLineFunction = true;
            // Stepping and attributes are copied from the main line only when it has no sub lines
            // yet, so the first sub line continues the main line's geometry.
            if (shapeLineTable.Any(item => item.MainIndex == newLineLeft.MainIndex && item.IsSubItem) == false)
            {
                var mainLine = shapeLineTable.FirstOrDefault(item => item.MainIndex == newLineLeft.MainIndex && !item.IsSubItem);
                if (mainLine != null)
                {
                    // With no stepping remainder the main line's coordinates are copied as they
                    // are; otherwise the size is rebuilt from step times factor. For example,
                    // steps of 2 and 3 with factor 4 give sizes 8 and 12.
                    if (mainLine.LineSteppingRemainingXInStitches == 0 && mainLine.LineSteppingRemainingYInStitches == 0)
                    {
                        mainLine.CopyCoordinatesTo(newLineLeft);
                        newLineLeft.SteppingFactor = mainLine.SteppingFactor;
                        newLineLeft.SteppingFactorHandKnitting = mainLine.SteppingFactorHandKnitting;
                    }
                    else
                    {
                        newLineLeft.LineSteppingXInStitches = mainLine.LineSteppingXInStitches;
                        newLineLeft.LineSteppingYInStitches = mainLine.LineSteppingYInStitches;
                        newLineLeft.SteppingFactor = mainLine.SteppingFactor;
                        newLineLeft.LineSizeXInStitches = newLineLeft.LineSteppingXInStitches * newLineLeft.SteppingFactor;
                        newLineLeft.LineSizeYInStitches = newLineLeft.LineSteppingYInStitches * newLineLeft.SteppingFactor;
                    }
                    mainLine.CopyAttributesTo(newLineLeft);
                }
            }
            newLineLeft.LineLocationForMainLine = LineLocation.LeftHalf;       // Needs to be after SetDefaultValues()

            // Initialize right
            newLineRight.Key = shapeLineTable.GetFreeSubKey(keys[newRightPosInElement]);
            if (newLineRight.Key.Key == Key16.Empty.Key)
                throw new Exception("Too many sublines required!");
            newLineRight.Key.GetShapeLineMainAndSubNumber(out mi, out si);
            newLineRight.ItemColor = new DataColor(Key16.keyColors[si % Key16.keyColors.Length]);  // Must be after key init!

            newLineRight.SetDefaultValues();
            newLineRight.IsDynamicLineFunction = true;  // Needs to be after SetDefaultValues()!
            if (shapeLineTable.Any(item => item.MainIndex == newLineRight.MainIndex && item.IsSubItem) == false)
            {
                var mainLine = shapeLineTable.FirstOrDefault(item => item.MainIndex == newLineRight.MainIndex && !item.IsSubItem);
                if (mainLine != null)
                {
                    if (mainLine.LineSteppingRemainingXInStitches == 0 && mainLine.LineSteppingRemainingYInStitches == 0)
                    {
                        mainLine.CopyCoordinatesTo(newLineRight);
                        newLineRight.SteppingFactor = mainLine.SteppingFactor;
                        newLineRight.SteppingFactorHandKnitting = mainLine.SteppingFactorHandKnitting;
                    }
                    else
                    {
                        newLineRight.LineSteppingXInStitches = mainLine.LineSteppingXInStitches;
                        newLineRight.LineSteppingYInStitches = mainLine.LineSteppingYInStitches;
                        newLineRight.SteppingFactor = mainLine.SteppingFactor;
                        newLineRight.LineSizeXInStitches = newLineRight.LineSteppingXInStitches * newLineRight.SteppingFactor;
                        newLineRight.LineSizeYInStitches = newLineRight.LineSteppingYInStitches * newLineRight.SteppingFactor;
                    }
                    mainLine.CopyAttributesTo(newLineRight);
                }
            }
            newLineRight.LineLocationForMainLine = LineLocation.RightHalf;       // Needs to be after SetDefaultValues()

            // The group factor comes from the anchor line, so the new sub line joins the anchor's
            // group.
            newLineRight.GroupFactor = shapeLineTable[keys[newRightPosInElement]].GroupFactor;
            newLineRight.GroupFactorId = shapeLineTable[keys[newRightPosInElement]].GroupFactorId;
            // Set mirroring - important: BEFORE adding new items to the table
            newLineRight.ShapeLineMirroredKey = newLineLeft.Key;

            // Add the new item
            shapeLineTable.Add(newLineRight);
            // The anchor is read from the old key list, so it stays the right anchor key even
            // after keys have shifted.
            shapeElement.InsertShapeLineKey(newLineRight.Key, keys[newRightPosInElement], afterCurrent);

            newLineLeft.GroupFactor = shapeLineTable[keys[newLeftPosInElement]].GroupFactor;
            newLineLeft.GroupFactorId = shapeLineTable[keys[newLeftPosInElement]].GroupFactorId;
            newLineLeft.ShapeLineMirroredKey = newLineRight.Key;
            shapeLineTable.Add(newLineLeft);
            shapeElement.InsertShapeLineKey(newLineLeft.Key, keys[newLeftPosInElement], afterCurrent);

            // Both main lines are updated after both sub lines are in place, because
            // UpdateMainLine may read the mirror pair.
            UpdateMainLine(singleShape, shapeElement, shapeLineTable, newLineRight.Key);
            UpdateMainLine(singleShape, shapeElement, shapeLineTable, newLineLeft.Key);
        }
    }
}
