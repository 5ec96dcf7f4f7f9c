using System;
using System.Linq;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business
{
    /// <summary>
    /// Basic functions for line handling.
    /// </summary>
    internal static partial class BasicShapeLineFcts
    {
        /// <summary>
        /// Adds a new item to table.
        /// </summary>
        /// <param name="shapeLineTable">shapeLineTable.</param>
        /// <param name="currentKey">current key.</param>
        /// <returns>created item.</returns>
        private static ITableItemRefShapeLine AddNewEmptySubLineToTable(ITableRefShapeLine shapeLineTable, Key16 currentKey, Key16 mirroredKey)
        {
            ITableItemRefShapeLine tableItem;

            // Create table item of table
            tableItem = shapeLineTable.CreateItem();

            tableItem.Key = shapeLineTable.GetFreeSubKey(currentKey);

            // get sub number of new key
            ushort subNumber, mainNumber;
            tableItem.Key.GetShapeLineMainAndSubNumber(out mainNumber, out subNumber);
            // The color cycles through Key16.keyColors by sub number. For example, with 8 colors,
            // sub number 9 gets color index 1.
            tableItem.ItemColor = new DataColor(Key16.keyColors[subNumber % Key16.keyColors.Length]);

            // An empty key here means the table has no free sub key left under currentKey, so no
            // more sublines can be added.
            if (tableItem.Key.Key == Key16.Empty.Key)
            {
                throw new Exception("Too many sublines required!");
            }

            tableItem.LineLocationForMainLine = shapeLineTable[currentKey].LineLocationForMainLine;

            if (mirroredKey.Key != Key16.Empty.Key)
            {
                // The mirrored subline key is the mirrored main key offset by this item's
                // SubIndex. This keeps both sides paired by sub position.
                tableItem.ShapeLineMirroredKey = (Key16)(mirroredKey.Key + tableItem.SubIndex);
            }

            shapeLineTable.Add(tableItem);

            return tableItem;
        }

        /// <summary>
        /// Set all data of the shape line
        /// </summary>
        /// <param name="singleShape">singleShape</param>
        /// <param name="shapeElement">shapeElement</param>
        /// <param name="shapeLineTable">shapeLineTable</param>
        /// <param name="currentKey">Key of the current table item.</param>
        /// <param name="line">line</param>
        /// <param name="subShapeLineToModify">subShapeLineToModify</param>
        /// <param name="isClockwiseTurning">Is Clockwise Turning?</param>
        ///  <param name="groupId">Id of a group.</param>
        ///  <param name="groupFactor">Factor: How often the group should be repeated.</param> 
        private static void SetLineObjectDataToSubLine(
            ISingleShapeData singleShape,
            IShapeElementData shapeElement,
            ITableRefShapeLine shapeLineTable,
            Key16 currentMainKey,
            ILineObject line,
            ITableItemRefShapeLine subShapeLineToModify,
            bool isClockwiseTurning,
            IShapeLineParameter shapeLineParameter = null,
            UInt16 groupId = 0,
            UInt16 groupFactor = 1)
        {
            /*If this is no inserted line by binding off and if this line is no inserted line by binding off
             * Overtake the subline as it is
            */
            if (!subShapeLineToModify.IsInsertedByBindOffForSubLine || !line.IsInsertedByBindOff)
            {
                // Defaults are kept only when both the existing subline and the incoming line were
                // inserted by binding off. In every other case, the subline is reset before the
                // new values are written.
                subShapeLineToModify.SetDefaultValues();
            }

            subShapeLineToModify.LineSteppingXInStitches = line.StepX;
            subShapeLineToModify.LineSteppingYInStitches = line.StepY;
            subShapeLineToModify.LineHandKnittingXInStitches = line.HandKnittingX;
            subShapeLineToModify.LineHandKnittingYInCourses = line.HandKnittingY;
            subShapeLineToModify.SteppingFactor = line.StepRepeat;
            subShapeLineToModify.IsSteppingFactorFixedForSubLine = line.IsRepeatFactorFixed;

            subShapeLineToModify.GroupFactorId = groupId;
            subShapeLineToModify.GroupFactor = groupFactor;

            subShapeLineToModify.LineLocationForMainLine = shapeLineTable[currentMainKey].LineLocationForMainLine;

            subShapeLineToModify.IsInsertedByBindOffForSubLine = line.IsInsertedByBindOff;
            subShapeLineToModify.IsHandKnittingSuppressFirstYForSubLine = line.IsHandKnittingSuppressFirstY;
            subShapeLineToModify.IsHandKnittingSubstitutionRowForSubLine = line.IsHandKnittingSubstitutionRow;
            subShapeLineToModify.IsEndRowCompensationRow = line.IsEndRowCompensationRow;

            // X size is the step times the repeat. For example, StepX 2 with factor 4 gives 8
            // stitches.
            subShapeLineToModify.LineSizeXInStitches = subShapeLineToModify.LineSteppingXInStitches * subShapeLineToModify.SteppingFactor;
            // When the first course is suppressed, one step less is counted in Y. For example,
            // StepY 2 with factor 4 gives 6, and a factor of 1 or 0 gives 0.
            if (subShapeLineToModify.IsHandKnittingSuppressFirstYForSubLine)
            {
                if (subShapeLineToModify.SteppingFactor > 1)
                {
                    subShapeLineToModify.LineSizeYInStitches = subShapeLineToModify.LineSteppingYInStitches * (subShapeLineToModify.SteppingFactor - 1);
                }
                else
                {
                    subShapeLineToModify.LineSizeYInStitches = 0;
                }
            }
            else
            {
                subShapeLineToModify.LineSizeYInStitches = subShapeLineToModify.LineSteppingYInStitches * subShapeLineToModify.SteppingFactor;
            }

            // if no shape line parameter available: use the data of the shape
            if (shapeLineParameter == null)
            {
                // Line size in cm - Key16 values are used
                subShapeLineToModify.LineSizeXInCm = Math.Round(subShapeLineToModify.LineSizeXInStitches * (singleShape.StitchDensityTo / (double)singleShape.StitchDensityX), 2, MidpointRounding.AwayFromZero);
                subShapeLineToModify.LineSizeYInCm = Math.Round(subShapeLineToModify.LineSizeYInStitches * (singleShape.StitchDensityTo / (double)singleShape.StitchDensityY), 2, MidpointRounding.AwayFromZero);
                // Without a shape line parameter, 3 is passed as the maximum narrowing step.
                SetLineFunctionCom(isClockwiseTurning, shapeElement, shapeLineTable, subShapeLineToModify, 3);
            }
            else
            {
                // Line size in cm - Variable values are used!
                subShapeLineToModify.LineSizeXInCm = Math.Round(subShapeLineToModify.LineSizeXInStitches * (shapeLineParameter.StitchDensityTo / (double)shapeLineParameter.StitchDensityX), 2, MidpointRounding.AwayFromZero);
                subShapeLineToModify.LineSizeYInCm = Math.Round(subShapeLineToModify.LineSizeYInStitches * (shapeLineParameter.StitchDensityTo / (double)shapeLineParameter.StitchDensityY), 2, MidpointRounding.AwayFromZero);
                subShapeLineToModify.StitchDensityKey = shapeLineParameter.StitchDensityKey;
                SetLineFunctionCom(isClockwiseTurning, shapeElement, shapeLineTable, subShapeLineToModify, shapeLineParameter.MaxNarrowingStep);
            }

            // The remaining stepping values are cleared after SetLineFunctionCom, so they always
            // start at zero for this subline.
            subShapeLineToModify.LineSteppingRemainingYInStitches = 0;
            subShapeLineToModify.LineSteppingRemainingXInStitches = 0;
        }

        /// <summary>
        /// Adds a new item to table.
        /// </summary>
        /// <param name="shapeLineTable">shapeLineTable.</param>
        /// <param name="currentKey">current key. Is set here to the newly generated key.</param>
        /// <param name="line">line.</param>
        ///  <param name="groupId">Id of a group.</param>
        ///  <param name="groupFactor">Factor of the group.</param>  
        /// <returns>created item.</returns>
        private static Key16 AddNewSubLineToTable(
            ISingleShapeData singleShape,
            IShapeElementData shapeElement,
            ITableRefShapeLine shapeLineTable,
            ref Key16 currentKey,
            ref Key16 mirroredKey,
            ILineObject line,
            bool isClockwiseTurning,
            IShapeLineParameter shapeLineParameter = null,
            UInt16 groupId = 0,
            UInt16 groupFactor = 1)
        {
            ITableItemRefShapeLine tableItem = shapeLineTable.CreateItem();
            // Defaults are set first, and then every line-derived value below overwrites them.
            tableItem.SetDefaultValues();

            tableItem.Key = shapeLineTable.GetFreeSubKey(currentKey);

            // No free sub key means the main line has no room for another subline.
            if (tableItem.Key.Key == Key16.Empty.Key)
            {
                throw new Exception("Too many sublines required!");
            }

            // get sub number of new key
            ushort subNumber, mainNumber;
            tableItem.Key.GetShapeLineMainAndSubNumber(out mainNumber, out subNumber);

            tableItem.ItemColor = new DataColor(Key16.keyColors[subNumber % Key16.keyColors.Length]);

            tableItem.LineSteppingXInStitches = line.StepX;
            tableItem.LineSteppingYInStitches = line.StepY;
            tableItem.LineHandKnittingXInStitches = line.HandKnittingX;
            tableItem.LineHandKnittingYInCourses = line.HandKnittingY;
            tableItem.SteppingFactor = line.StepRepeat;
            tableItem.IsSteppingFactorFixedForSubLine = line.IsRepeatFactorFixed;

            tableItem.GroupFactorId = groupId;
            tableItem.GroupFactor = groupFactor;

            tableItem.LineLocationForMainLine = shapeLineTable[currentKey].LineLocationForMainLine;

            tableItem.IsInsertedByBindOffForSubLine = line.IsInsertedByBindOff;
            tableItem.IsHandKnittingSuppressFirstYForSubLine = line.IsHandKnittingSuppressFirstY;
            tableItem.IsHandKnittingSubstitutionRowForSubLine = line.IsHandKnittingSubstitutionRow;
            tableItem.IsEndRowCompensationRow = line.IsEndRowCompensationRow;

            if (mirroredKey.Key != Key16.Empty.Key)
            {
                tableItem.ShapeLineMirroredKey = (Key16)(mirroredKey.Key + tableItem.SubIndex);
            }

            tableItem.LineSizeXInStitches = tableItem.LineSteppingXInStitches * tableItem.SteppingFactor;
            if (tableItem.IsHandKnittingSuppressFirstYForSubLine)
            {
                if (tableItem.SteppingFactor > 1)
                {
                    tableItem.LineSizeYInStitches = tableItem.LineSteppingYInStitches * (tableItem.SteppingFactor - 1);
                }
                else
                {
                    tableItem.LineSizeYInStitches = 0;
                }
            }
            else
            {
                tableItem.LineSizeYInStitches = tableItem.LineSteppingYInStitches * tableItem.SteppingFactor;
            }

            // if no shape line parameter available: use the data of the shape
            if (shapeLineParameter == null)
            {
                // Line size in cm - Key16 values are used
                tableItem.LineSizeXInCm = Math.Round(tableItem.LineSizeXInStitches * (singleShape.StitchDensityTo / (double)singleShape.StitchDensityX), 2, MidpointRounding.AwayFromZero);
                tableItem.LineSizeYInCm = Math.Round(tableItem.LineSizeYInStitches * (singleShape.StitchDensityTo / (double)singleShape.StitchDensityY), 2, MidpointRounding.AwayFromZero);
                SetLineFunctionCom(isClockwiseTurning, shapeElement, shapeLineTable, tableItem, 3);
            }
            else
            {
                // Line size in cm - Variable values are used!
                tableItem.LineSizeXInCm = Math.Round(tableItem.LineSizeXInStitches * (shapeLineParameter.StitchDensityTo / (double)shapeLineParameter.StitchDensityX), 2, MidpointRounding.AwayFromZero);
                tableItem.LineSizeYInCm = Math.Round(tableItem.LineSizeYInStitches * (shapeLineParameter.StitchDensityTo / (double)shapeLineParameter.StitchDensityY), 2, MidpointRounding.AwayFromZero);
                tableItem.StitchDensityKey = shapeLineParameter.StitchDensityKey;
                SetLineFunctionCom(isClockwiseTurning, shapeElement, shapeLineTable, tableItem, shapeLineParameter.MaxNarrowingStep);
            }

            tableItem.LineSteppingRemainingYInStitches = 0;
            tableItem.LineSteppingRemainingXInStitches = 0;

            shapeLineTable.Add(tableItem);

            // Key of new created table item
            currentKey = tableItem.Key;
            return tableItem.Key;
        }

        /// <summary>
        /// Adds a new sub lines of a group to table.
        /// </summary>
        /// <param name="shapeLineTable">shapeLineTable.</param>
        /// <param name="currentKey">current key. Is set here to the key of the last newly generated line.</param>
        /// <param name="groupedLineObjects">groupedLineObjects.</param>
        /// <returns>created Keys of all sub lines.</returns>
        private static IEnumerable<Key16> AddNewSubLineGroupToTable(
            ISingleShapeData singleShape,
            IShapeElementData shapeElement,
            ITableRefShapeLine shapeLineTable,
            ref Key16 currentKey,
            ref Key16 mirroredKey,
            IGroupedLineObjects groupedLineObjects,
            bool isClockwiseTurning,
            IShapeLineParameter shapeLineParameter = null)
        {
            if (groupedLineObjects == null)
            {
                throw new ArgumentNullException(nameof(groupedLineObjects));
            }

            List<Key16> generatedKeys = new List<Key16>();

            // The id is taken once before the loop, so every line of this group carries the same
            // GroupFactorId. It is never 0 unless no free key exists, because 0 means no group.
            UInt16 groupId = shapeLineTable.GetFreeSubKey(currentKey).Key;

            foreach (ILineObject line in groupedLineObjects.ShapeParts)
            {
                Key16 keyOfNewSubLine = AddNewSubLineToTable(
                    singleShape,
                    shapeElement,
                    shapeLineTable,
                    ref currentKey,
                    ref mirroredKey,
                    line,
                    isClockwiseTurning,
                    shapeLineParameter,
                    groupId,
                    groupedLineObjects.RepeatFactor);

                // currentKey was just set to the new line's key by AddNewSubLineToTable, so it
                // equals keyOfNewSubLine.
                generatedKeys.Add(currentKey);
            }

            return generatedKeys;
        }

        /// <summary>
        /// Sorts the lines.
        /// </summary>
        /// <param name="shapeElement">The shape element.</param>
        /// <param name="lines">The lines to sort.</param>
        /// <returns>List of sorted lines.</returns>
        private static List<Key16> SortLines(IShapeElementData shapeElement, IEnumerable<Key16> lines)
        {
            // Extra data structures to sort a list nicely
            SortedList<int, Key16> sortedList = new SortedList<int, Key16>();

            List<Key16> sortList = shapeElement.ShapeLineKeys.ToList();

            foreach (Key16 key in lines)
            {
                // The index in ShapeLineKeys is the sort key. SortedList.Add throws on a duplicate
                // index, so lines must be distinct. A key missing from ShapeLineKeys gets -1, and
                // a second missing key would also throw.
                sortedList.Add(sortList.IndexOf(key), key);
            }

            return sortedList.Values.ToList();
        }

        /// <summary>
        /// Gets all main keys of a lines collection.
        /// </summary>
        /// <param name="lines">The lines to iterate.</param>
        /// <returns>All main keys.</returns>
        private static IEnumerable<Key16> GetMainLines(IEnumerable<Key16> lines)
        {
            foreach (Key16 key in lines)
            {
                ushort subNumber, mainNumber;
                key.GetShapeLineMainAndSubNumber(out mainNumber, out subNumber);
                // Sub number 0 marks a main line.
                if (subNumber == 0)
                {
                    yield return key;
                }
            }
        }

        /// <summary>
        /// Gets the affected main lines of glabal linse.
        /// </summary>
        /// <param name="lines">The lines to iterate.</param>
        /// <returns>Affected main lines.</returns>
        private static IEnumerable<Key16> GetAffectedMainLines(IEnumerable<Key16> lines)
        {
            List<Key16> mainLines = new List<Key16>();

            // Where is evaluated lazily inside the foreach below, so Contains sees keys already
            // added to mainLines. This is what removes duplicate main keys; materializing the
            // query first would let duplicates through.
            IEnumerable<Key16> mainLineKeys = lines
                .Select(line => line.CreateShapeLineKey(line.GetShapeLineMainNumber(), 0))
                .Where(key => !mainLines.Contains(key));

            foreach (Key16 mainLineKey in mainLineKeys)
            {
                mainLines.Add(mainLineKey);
            }

            return mainLines;
        }

        /// <summary>
        /// Check if all lines are contiguous.
        /// </summary>
        /// <param name="shapeLineTable">The shape line table.</param>
        /// <param name="shapeElement">The shape element.</param>
        /// <param name="lines">The lines to check.</param>
        /// <returns>True if all lines are contiguous.</returns>
        private static bool IsContiguous(ITableRefShapeLine shapeLineTable, IShapeElementData shapeElement, IList<Key16> lines)
        {
            // Lines on different line locations are never treated as contiguous.
            if (shapeLineTable[lines[0]].LineLocationForMainLine != shapeLineTable[lines[lines.Count - 1]].LineLocationForMainLine)
            {
                return false;
            }

            // If the first line is a subline, sublines count as positions. Otherwise only main
            // lines are compared, so interleaved sublines do not break the run.
            bool useSubLines = shapeLineTable[lines[0]].IsSubItem;

            List<Key16> shapeLineKeys = shapeElement.ShapeLineKeys
                .Where(key => useSubLines || !shapeLineTable[key].IsSubItem)
                .ToList();

            // Each following line must sit at the next position after the first one in the
            // filtered key order.
            int first = shapeLineKeys.IndexOf(lines[0]);
            for (int i = 0; i < lines.Count; i++)
            {
                if (first + i >= shapeLineKeys.Count || shapeLineKeys[first + i].Key != lines[i].Key)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Modifies the lines and get the list of group ids to decompose lines.
        /// </summary>
        /// <param name="shapeLineTable">shapeLineTable</param>
        /// <param name="lines">The lines to modify.</param>
        /// <param name="subGroupIds">List of sub group ids of decomposable lines.</param>
        /// <param name="mainGroupIds">List of main group ids of decomposable lines.</param>
        /// <returns>A list of generated mirrored curve lines.</returns>
        private static List<Key16> ModifyLinesAndGetGroupIdsForDecomposing(
            ITableRefShapeLine shapeLineTable,
            ref IList<Key16> lines,
            out List<UInt16> subGroupIds,
            out List<UInt16> mainGroupIds)
        {
            // From a sub line key add the main key, because also a main line has to be decomposed.
            foreach (Key16 mainLineKey in GetAffectedMainLines(lines))
            {
                // lines must be a list that accepts Add. GetAffectedMainLines returns a finished
                // list, so adding to lines while iterating it does not disturb the loop.
                lines.Add(mainLineKey);
            }

            // delete multiple keys
            lines = new List<Key16>(lines.Distinct());

            // Add mirrored key to allow the decomposing of all mirrored lines
            var generatedMirroredLines = GetMissingMirroredLines(shapeLineTable, lines).ToList();

            foreach (Key16 key in generatedMirroredLines)
            {
                lines.Add(key);
            }

            // Fill lists of unique factors for main and sub group ids
            subGroupIds = new List<UInt16>();
            mainGroupIds = new List<UInt16>();
            foreach (Key16 key in lines)
            {
                UInt16 groupId = shapeLineTable[key].GroupFactorId;

                // 0 is no group
                if (groupId != 0)
                {
                    // Sub and main group ids are collected separately, and each id is added only
                    // once.
                    if (shapeLineTable[key].IsSubItem)
                    {
                        if (!subGroupIds.Contains(groupId))
                        {
                            subGroupIds.Add(shapeLineTable[key].GroupFactorId);
                        }
                    }
                    else
                    {
                        if (!mainGroupIds.Contains(groupId))
                        {
                            mainGroupIds.Add(shapeLineTable[key].GroupFactorId);
                        }
                    }
                }
            }

            return generatedMirroredLines;
        }

        private static IList<ITableItemRefShapeLine> DecomposeOneGroup(
                IShapeElementData shapeElement,
                ITableRefShapeLine shapeLineTable,
                UInt16 groupId,
                IList<Key16> lines
            )
        {
            List<ITableItemRefShapeLine> generatedLines = new List<ITableItemRefShapeLine>();

            // At least one main line must be in lines, or First throws.
            Key16 mainLine = GetMainLines(lines).First();

            IEnumerable<Key16> subLines = GetSubLines(shapeLineTable, shapeElement, mainLine);

            List<ITableItemRefShapeLine> groupLines = new List<ITableItemRefShapeLine>();
            foreach (Key16 subLine in subLines)
            {
                if (shapeLineTable[subLine].GroupFactorId == groupId)
                {
                    groupLines.Add(shapeLineTable[subLine]);
                }
            }

            if (!groupLines.Any())
            {
                return generatedLines;
            }

            // Number of group repeats
            int factor = groupLines.First().GroupFactor;

            // Copies are inserted after the last line of the group.
            Key16 insertPosKey = groupLines.Last().Key;

            // reset group data
            foreach (ITableItemRefShapeLine sl in groupLines)
            {
                // Group data is reset before copying, so the originals and all copies end up as
                // plain single lines with factor 1.
                sl.GroupFactorId = 0;
                sl.GroupFactor = 1;
            }

            // It makes no sense to decompose a group with a factor lower than 1
            // Because the group is already the cpmplete single one then.
            for (int i = 1; i < factor; i++)
            {
                // This get is necessary to update GroupLines because copies of groupLines are made inside the loop.
                foreach (Key16 groupLineKey in groupLines.Select(x => x.Key))
                {
                    ITableItemRefShapeLine generatedSubLine = shapeLineTable.CreateItem();

                    generatedSubLine.Key = shapeLineTable.GetFreeSubKey(mainLine);

                    // When no free sub key is left, this copy is skipped and no exception is
                    // raised.
                    if (generatedSubLine.Key.Key != Key16.Empty.Key)
                    {
                        shapeElement.InsertShapeLineKey(generatedSubLine.Key, insertPosKey, true);

                        // copy all values in one step
                        generatedLines.Add(generatedSubLine);
                        shapeLineTable[groupLineKey].CopyTo(generatedSubLine, false);
                        shapeLineTable.Add(generatedSubLine);
                        // The insert position advances after each copy, so the order repeats. For
                        // example, group A,B with factor 3 becomes A,B,A,B,A,B.
                        insertPosKey = generatedSubLine.Key;
                    }
                }
            }

            return generatedLines;
        }

        /// <summary>
        /// Shape line to hand knitting gks.
        /// </summary>
        /// <param name="singleShape">singleShape</param>
        /// <param name="shapeElement">shapeElement</param>
        /// <param name="shapeLineTable">shapeLineTable</param>
        internal static void ShapeLineToHandKnittingGks(
            ISingleShapeData singleShape,
            IShapeElementData shapeElement,
            ITableRefShapeLine shapeLineTable,
            Key16 mainLineKey)
        {
            IShapeLineParameter shapeLineParameter = GetShapeLineParameter(singleShape, shapeElement, shapeLineTable[mainLineKey]);

            ILineObject mainLine = DependencyInjectionFactory.GetInstance<ILineObject>();
            mainLine.Parameter = shapeLineParameter;
            mainLine.CoordinatesFromShapeLine(shapeLineTable[mainLineKey]);

            Key16 prevMainLineKey = GetPreviousLineCom(shapeLineTable, shapeElement, mainLineKey, false);
            ILineObject prevMainLine = null;
            if (prevMainLineKey.Key != Key16.Empty.Key)
            {
                prevMainLine = DependencyInjectionFactory.GetInstance<ILineObject>();
                prevMainLine.Parameter = shapeLineParameter;
                prevMainLine.CoordinatesFromShapeLine(shapeLineTable[prevMainLineKey]);
            }

            if (!shapeLineTable.HasSubItems(mainLineKey))
            {
                // Without sublines, the hand-knitting values are set on the main line itself.
                GenerateHandKnittingValues(shapeLineTable, mainLineKey);

                // Generiere Umsetzungslinie, wenn letzte Verfahrhöhe Null ist, wenn Verfahrung gesetzt, bzw. steigend
                if (mainLine.SuppressFirstY(prevMainLine, false))
                {
                    // The substitution row is inserted after the main line key. The converted
                    // stepping subline is then placed relative to it.
                    Key16 subShapeLineKey = Phx.Components.Business.BasicShapeLineFcts.CreateHandKnittingShapeLineForOmittedHeightGks(shapeElement, shapeLineTable, mainLineKey, true, mainLineKey);

                    Key16 convShapeLineKey = Phx.Components.Business.BasicShapeLineFcts.ConvertMainLineSteppingToSubLine(shapeElement, shapeLineTable, mainLineKey, true, subShapeLineKey);  // Subline sets immediately before Mainline
                    ITableItemRefShapeLine subLine = shapeLineTable[convShapeLineKey];
                    subLine.IsHandKnittingSuppressFirstYForSubLine = true;

                    //modify the size of the subline
                    if (subLine.SteppingFactor > 0)
                    {
                        // One step is removed from the Y size. For example, 6 cm with factor 3
                        // becomes 4 cm.
                        subLine.LineSizeYInCm = subLine.LineSizeYInCm - subLine.LineSizeYInCm / (double)subLine.SteppingFactor;
                    }
                    else
                    {
                        subLine.LineSizeYInCm = 0;
                    }
                }
            }
            else
            {
                // Call the beginning of shape line.
                List<Key16> shapeLineKeys = shapeElement.ShapeLineKeys.ToList();
                int givenMainLineIndex = shapeLineKeys.IndexOf(mainLineKey);
                // This walks the sublines that directly follow the main line, and stops at the
                // first key with another main number.
                for (int shapeLineKeysIndex = givenMainLineIndex + 1; shapeLineKeysIndex < shapeLineKeys.Count; shapeLineKeysIndex++)
                {
                    if (shapeLineKeys[shapeLineKeysIndex].GetShapeLineMainNumber() != shapeLineKeys[givenMainLineIndex].GetShapeLineMainNumber())
                    {
                        break;
                    }
                    GenerateHandKnittingValues(shapeLineTable, shapeLineKeys[shapeLineKeysIndex]);

                    mainLine = DependencyInjectionFactory.GetInstance<ILineObject>();
                    mainLine.Parameter = shapeLineParameter;
                    mainLine.CoordinatesFromShapeLine(shapeLineTable[shapeLineKeys[shapeLineKeysIndex]]);

                    if (prevMainLine != null)
                    {
                        // A new substitution row is only considered if the line does not already
                        // suppress its first Y, or if its Y step differs from the previous one.
                        if (!mainLine.IsHandKnittingSuppressFirstY || mainLine.StepY != prevMainLine.StepY)
                        {
                            //Erzeugen einer Zwischenlinie. Für diese Subline: ist keine dazu notwendig, wenn Verfahrung gesetzt
                            if (mainLine.SuppressFirstY(prevMainLine, false))
                            {
                                CreateHandKnittingShapeLineForOmittedHeightGks(shapeElement, shapeLineTable, shapeLineKeys[shapeLineKeysIndex], false, shapeLineKeys[shapeLineKeysIndex]);
                                shapeLineTable[shapeLineKeys[shapeLineKeysIndex]].IsHandKnittingSuppressFirstYForSubLine = true;
                            }
                        }
                    }
                    // The current line becomes the previous line for the next iteration.
                    prevMainLineKey = shapeLineKeys[shapeLineKeysIndex];
                    if (prevMainLineKey.Key != Key16.Empty.Key) // to avoid an exception at negative index
                    {
                        prevMainLine = DependencyInjectionFactory.GetInstance<ILineObject>();
                        prevMainLine.Parameter = shapeLineParameter;
                        prevMainLine.CoordinatesFromShapeLine(shapeLineTable[prevMainLineKey]);
                    }
                    else
                    {
                        prevMainLine = null;
                    }
                }


            }

            //all lines which are to suppress first Y must be recalculated
            List<Key16> shapeLinesMain = shapeElement.ShapeLineKeys.ToList();
            // The Y stitch sizes of all suppress-first-Y lines are recomputed with one step less.
            // For example, StepY 3 with factor 1 gives 0.
            foreach (Key16 i in shapeLinesMain)
            {
                ITableItemRefShapeLine sl = shapeLineTable[i];
                if (sl.IsHandKnittingSuppressFirstYForSubLine && sl.SteppingFactor >= 1)
                {
                    sl.LineSizeYInStitches = sl.LineSteppingYInStitches * (sl.SteppingFactor - 1);
                }
            }
        }

        /// <summary>
        /// Update the handknitting values for an user defined line.
        /// </summary>
        /// <param name="singleShape">singleShape</param>
        /// <param name="shapeElement">shapeElement</param>
        /// <param name="shapeLineTable">shapeLineTable</param>
        /// <param name="mainLineKey"></param>
        internal static void UpdateHandKnittingForUserDefinedLineGks(
            ISingleShapeData singleShape,
            IShapeElementData shapeElement,
            ITableRefShapeLine shapeLineTable,
            Key16 mainLineKey)
        {
            IShapeLineParameter shapeLineParameter = GetShapeLineParameter(singleShape, shapeElement, shapeLineTable[mainLineKey]);
            List<Key16> shapeLineKeysMain = shapeElement.ShapeLineKeys.ToList();

            Key16 prevMainLineKey = GetPreviousLineCom(shapeLineTable, shapeElement, mainLineKey, true);

            // Only the first pair may inherit suppression, and only when the previous line is a
            // start line.
            bool bSuppressFirstY = false;
            if (prevMainLineKey.Key != Key16.Empty.Key)
            {
                bSuppressFirstY = shapeLineTable[prevMainLineKey].IsStartForMainLine;
            }

            int iFirstMainLineOfUsrDefNum = shapeLineKeysMain.IndexOf(mainLineKey);
            int iIndexLstMainLineOfUsrDefNum = iFirstMainLineOfUsrDefNum - 1;
            // If there is no earlier line at the same location, the first qualifying line becomes
            // the anchor and gets no value itself.
            if (iIndexLstMainLineOfUsrDefNum < 0 || shapeLineTable[shapeLineKeysMain[iIndexLstMainLineOfUsrDefNum]].LineLocationForMainLine != shapeLineTable[mainLineKey].LineLocationForMainLine)
            {
                iIndexLstMainLineOfUsrDefNum = -1;
            }
            for (int shapeLineKeysIndexMain = iFirstMainLineOfUsrDefNum; shapeLineKeysIndexMain < shapeLineKeysMain.Count; shapeLineKeysIndexMain++)
            {
                // Only sublines and main lines without sublines take part. Main lines that have
                // sublines are skipped.
                if (shapeLineTable[shapeLineKeysMain[shapeLineKeysIndexMain]].IsSubItem || !shapeLineTable.HasSubItems(shapeLineKeysMain[shapeLineKeysIndexMain]))
                {
                    if (iIndexLstMainLineOfUsrDefNum < 0)
                    {
                        iIndexLstMainLineOfUsrDefNum = shapeLineKeysIndexMain;
                    }
                    else
                    {
                        if (shapeLineKeysMain[shapeLineKeysIndexMain].GetShapeLineMainNumber() != shapeLineKeysMain[iFirstMainLineOfUsrDefNum].GetShapeLineMainNumber())
                        {
                            break;
                        }
                        //3 : Calculate from these two the HandKnittingShapeLine
                        Key16 prevKey = shapeLineKeysMain[iIndexLstMainLineOfUsrDefNum];
                        Key16 currKey = shapeLineKeysMain[shapeLineKeysIndexMain];
                        ITableItemRefShapeLine currLine = shapeLineTable[currKey];
                        ILineObject lastLine = DependencyInjectionFactory.GetInstance<ILineObject>();
                        // Each line object gets its own clone of the parameter, so the two objects
                        // do not share one instance.
                        lastLine.Parameter = shapeLineParameter.PhxClone();
                        lastLine.CoordinatesFromShapeLine(shapeLineTable[prevKey]);
                        ILineObject currentLine = DependencyInjectionFactory.GetInstance<ILineObject>();
                        currentLine.Parameter = shapeLineParameter.PhxClone();
                        currentLine.CoordinatesFromShapeLine(currLine);

                        bool bHkSfy = currentLine.SuppressFirstY(lastLine, bSuppressFirstY);
                        currLine.IsHandKnittingSuppressFirstYForSubLine = bHkSfy;
                        iIndexLstMainLineOfUsrDefNum = shapeLineKeysIndexMain;
                        // After the first pair, suppression comes only from SuppressFirstY.
                        bSuppressFirstY = false;
                    }
                }
            }
        }

        /// <summary>
        /// Create new main line for lines with omitted height, hand knitting = false.
        /// Only a full content row (reihe umfassend).
        /// </summary>
        /// <param name="shapeElement">shapeElement</param>
        /// <param name="shapeLineTable">shapeLineTable</param>
        /// <param name="keyOfMaster">keyOfMaster</param>
        /// <param name="insertAfter">insertAfter</param>
        /// <param name="insertPosKey">insertPosKey</param>
        /// <returns>shapeLineKey</returns>
        internal static Key16 CreateHandKnittingShapeLineForOmittedHeightGks(IShapeElementData shapeElement, ITableRefShapeLine shapeLineTable, Key16 keyOfMaster, bool insertAfter, Key16 insertPosKey)
        {
            if (keyOfMaster.Key == Key16.Empty.Key)
            {
                return Key16.Empty;
            }

            // First throws if the table holds no main line with the master's MainIndex.
            ITableItemRefShapeLine mainLine = shapeLineTable.First(sl => !sl.IsSubItem && (sl.MainIndex == shapeLineTable[keyOfMaster].MainIndex));

            if (mainLine.Key.Key == Key16.Empty.Key)
            {
                return Key16.Empty;
            }

            // The new line is a sub key of the main line, even when keyOfMaster is itself a
            // subline.
            Key16 newShapeLineKey = shapeLineTable.GetFreeSubKey(mainLine.Key);

            if (newShapeLineKey.Key == Key16.Empty.Key)
            {
                throw new Exception("Too many sublines required!");
            }

            shapeElement.InsertShapeLineKey(newShapeLineKey, insertPosKey, insertAfter);

            // copy all values in one step
            ITableItemRefShapeLine newLine = shapeLineTable[keyOfMaster].PhxClone();

            newLine.Key = newShapeLineKey;
            newLine.LineHandKnittingXInStitches = 0;
            newLine.SteppingFactorHandKnitting = 1;
            newLine.GradingPointKey = new Key16(0);

            if (newLine.SteppingFactor > 0)
            {
                // The Y size becomes a single step. For example, 6 cm with factor 3 gives 2 cm,
                // and a factor of 0 gives 0.
                newLine.LineSizeYInCm = newLine.LineSizeYInCm / (double)newLine.SteppingFactor;
            }
            else
            {
                newLine.LineSizeYInCm = 0.0;
            }

            newLine.SteppingFactor = 1;
            newLine.LineSteppingXInStitches = 0;
            newLine.LineSizeXInStitches = 0;

            // The row is exactly one Y step high and has no X movement.
            newLine.LineSizeYInStitches = newLine.LineSteppingYInStitches;
            newLine.LineSizeXInCm = 0.0;
            newLine.IsHandKnittingSubstitutionRowForSubLine = true;

            shapeLineTable.Add(newLine);

            return newShapeLineKey;
        }
    }
}
