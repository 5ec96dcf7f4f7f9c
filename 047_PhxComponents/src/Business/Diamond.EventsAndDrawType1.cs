/*
 * Draws the regions of one diamond into pattern rows, keeps a per-needle map of which region each
 * needle belongs to, and requests a recalculation after diamond properties change. The two drawing
 * methods derive a center needle and per-region widths from the width and step size. They then
 * walk the lower half upward and the upper half downward, calling CopyData once per row for each
 * of the four corner regions and the four center quarters. CopyData clips each run to the row,
 * marks diamondArray (and diamondColorArray for diamond regions), and writes colors and needle
 * actions through a fancy module insertion or straight into the row's per-needle arrays. Change
 * events only set doDrawDiamondOnTransactionClosed, which OnTransactionStarted clears and
 * OnTransactionClosed consumes by calling CalculateDiamond.
 */
using System;

using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Diamond;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;

namespace Phx.Components.Business
{
    internal partial class Diamond : IDiamond
    {
        /// <summary>
        /// Writes one run of width needles starting at needle in one row: it marks the region map,
        /// then writes the row data in one of two ways. Width controls the region marking and the
        /// direct-write loop. In the fancy module branch it is only checked by the guard below.
        /// </summary>
        private void CopyData(IRowData row, int needle, int width, Key16 color, NeedleActionId needleActionFront, NeedleActionId needleActionRear, FancyModule fancyModule, bool isFirst, DiamondDataArray eDiamondData = DiamondDataArray.Undefined)
        {
            // Runs with a negative start or a width of zero or less are dropped. The drawing
            // methods rely on this once a shrinking corner region reaches width 0 or below, so
            // they need no extra checks.
            if (needle < 0 || width <= 0)
                return;

            if (eDiamondData != DiamondDataArray.Undefined)
            {
                // Rows outside diamondArray are skipped for the marking only; the row data below
                // is still written.
                if (row.RowIndex >= 0 && row.RowIndex < diamondArray.Length)
                {
                    var i = needle;
                    // Clips the run to the row's length. Example: needle 5, width 4 and a map row
                    // of length 7 mark needles 5 and 6 only.
                    while (i < needle + width && i < diamondArray[row.RowIndex].Length)
                    {
                        diamondArray[row.RowIndex][i] = eDiamondData;
                        ++i;
                    }
                    // Only the five diamond region values also record the color. Any other
                    // DiamondDataArray value leaves diamondColorArray as it was.
                    if (eDiamondData == DiamondDataArray.DiamondCenter || eDiamondData == DiamondDataArray.DiamondLeftLower || eDiamondData == DiamondDataArray.DiamondLeftUpper
                        || eDiamondData == DiamondDataArray.DiamondRightLower || eDiamondData == DiamondDataArray.DiamondRightUpper)
                    {
                        var j = needle;
                        while (j < needle + width && j < diamondArray[row.RowIndex].Length)
                        {
                            diamondColorArray[row.RowIndex][j] = color;
                            ++j;
                        }
                    }
                }
            }

            if (fancyModule != null)
            {
                ik.IsTechnicMode = false;
                ik.UseTransparency = false;
                ik.Color = Key16.Empty.Key == color.Key ? null : color;
                // The design row comes from the first or second design row of the module. A
                // negative second row falls back to the first one, so isFirst false still finds a
                // source row.
                int designRowIndex = isFirst ? fancyModule.firstDesignRowIndex : fancyModule.secondDesignRowIndex;
                if (designRowIndex < 0 && !isFirst)
                    designRowIndex = fancyModule.firstDesignRowIndex;
                Position<int> sourcePos = new(fancyModule.keTile.FromNeedle, designRowIndex);
                // An empty color switches the source column from the tile's FromNeedle to its
                // ToNeedle. The same empty check sets ik.Color to null above.
                if (Key16.Empty.Key == color.Key)
                    sourcePos = new(fancyModule.keTile.ToNeedle, designRowIndex);
                // The destination is the run's start needle in the target row.
                Position<int> destPos = new(needle, row.RowIndex);
                ik.InsertTo(fancyModule.regionizedModule.StateData, row.State, sourcePos, destPos, 1, 1,
                    NeedleDataKind.ColorIndexFront | NeedleDataKind.ColorIndexRear | NeedleDataKind.NeedleActionFront | NeedleDataKind.NeedleActionRear | (NeedleDataKind)3105,
                    false, true, EdgingType.Exact, false);
            }
            else
            {
                // Each of the four per-needle arrays is fetched with GetOrDefault, made writeable
                // and opened for direct access. All four are written in the loop below and then
                // stored back into the row.
                var rwColorFront = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                Key16[] colorsOrIndexFront = rwColorFront.OpenDirectData();

                var rwColorRear = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                Key16[] colorsOrIndexRear = rwColorRear.OpenDirectData();

                var rwActionFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                NeedleActionId[] needleActionsFront = rwActionFront.OpenDirectData();

                var rwActionRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                NeedleActionId[] needleActionsRear = rwActionRear.OpenDirectData();

                // The loop is bounded by the front color length only, so the rear color and both
                // action arrays must be at least as long. Needle actions are written on every
                // needle of the run.
                for (var i = needle; i < needle + width && i < rwColorFront.Length; ++i)
                {
                    // An empty color leaves the existing front and rear colors in place, so a
                    // region can change needle actions without recoloring.
                    if (Key16.Empty.Key != color.Key)
                    {
                        colorsOrIndexFront[i] = color;
                        colorsOrIndexRear[i] = color;
                    }
                    if (true /* other version: NeedleActionId.Keep != needleActionFront */)
                        needleActionsFront[i] = needleActionFront;
                    if (true /* other version: NeedleActionId.Keep != needleActionRear */)
                        needleActionsRear[i] = needleActionRear;
                }

                // All four direct-data blocks are closed before row.Set stores the writeable data
                // back under its own NeedleDataKind. Each kind keeps its matching data type.
                rwColorFront.CloseDirectData(true);
                rwColorRear.CloseDirectData(true);
                rwActionFront.CloseDirectData(true);
                rwActionRear.CloseDirectData(true);

                row.Set(NeedleDataKind.ColorIndexFront, rwColorFront);
                row.Set(NeedleDataKind.ColorIndexRear, rwColorRear);
                row.Set(NeedleDataKind.NeedleActionFront, rwActionFront);
                row.Set(NeedleDataKind.NeedleActionRear, rwActionRear);
            }
        }

        /// <summary>
        /// Reacts to single diamond property changes by setting doDrawDiamondOnTransactionClosed
        /// rather than drawing at once. Several changes inside one transaction then lead to one
        /// CalculateDiamond call when it closes. Values not listed in the switch do nothing.
        /// </summary>
        private void DiamondData_Changed(object sender, EventArgs<DiamondDataProperties> e)
        {
            // While updates are ignored, no change marks the diamond for redrawing.
            if (HasIgnoreUpDate)
            {
                return;
            }
            switch (e.Argument)
            {
                case DiamondDataProperties.UseRightSideFancyStitchesColor:
                    // Acts only while drawing is on and the element has diamond data. Otherwise
                    // the switch of the center colors is skipped entirely.
                    if (drawDiamond && DiamondPatternElement?.DiamondData != null)
                    {
                        // drawDiamond is cleared while the center colors are assigned. If those
                        // assignments raise this handler again, the nested calls find drawDiamond
                        // false and set no flag. The flag is then set once below.
                        drawDiamond = false;
                        // With right-side colors on, the center fancy stitch colors take the
                        // right-down keys. Otherwise they take the left-down keys.
                        if (DiamondPatternElement.DiamondData.UseRightSideFancyStitchesColor)
                        {
                            DiamondPatternElement.DiamondData.CenterFancyStitchFirstColorKey = DiamondPatternElement.DiamondData.RightDownFancyStitchFirstColorKey;
                            DiamondPatternElement.DiamondData.CenterFancyStitchSecondColorKey = DiamondPatternElement.DiamondData.RightDownFancyStitchSecondColorKey;
                        }
                        else
                        {
                            DiamondPatternElement.DiamondData.CenterFancyStitchFirstColorKey = DiamondPatternElement.DiamondData.LeftDownFancyStitchFirstColorKey;
                            DiamondPatternElement.DiamondData.CenterFancyStitchSecondColorKey = DiamondPatternElement.DiamondData.LeftDownFancyStitchSecondColorKey;
                        }
                        drawDiamond = true;
                        doDrawDiamondOnTransactionClosed = true;
                    }
                    break;

                // Every property in this group can change the drawn diamond, so each one only
                // requests a recalculation, and only while drawing is on.
                case DiamondDataProperties.DiamondColorValue:
                case DiamondDataProperties.YarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuid:
                case DiamondDataProperties.RepeatWidthInStitches:
                case DiamondDataProperties.RepeatCountHorizontal:
                case DiamondDataProperties.RepeatCountVertical:
                case DiamondDataProperties.DistanceHorizontal:
                case DiamondDataProperties.DistanceVertical:
                case DiamondDataProperties.DiamondContourValue:
                case DiamondDataProperties.DiamondSteppingValue:
                case DiamondDataProperties.UserDefinedSteppingHorizontal:
                case DiamondDataProperties.UserDefinedSteppingVertical:
                case DiamondDataProperties.UseFancyStitch:
                case DiamondDataProperties.OffsetFancyStitchHorizontal:
                case DiamondDataProperties.OffsetFancyStitchVertical:
                case DiamondDataProperties.LeftUpFillingColorKey:
                case DiamondDataProperties.LeftDownFillingColorKey:
                case DiamondDataProperties.RightUpFillingColorKey:
                case DiamondDataProperties.RightDownFillingColorKey:
                case DiamondDataProperties.CenterFillingColorKey:
                case DiamondDataProperties.LeftUpFillingElementKeyOrId:
                case DiamondDataProperties.LeftDownFillingElementKeyOrId:
                case DiamondDataProperties.RightUpFillingElementKeyOrId:
                case DiamondDataProperties.RightDownFillingElementKeyOrId:
                case DiamondDataProperties.CenterFillingElementKeyOrId:
                case DiamondDataProperties.LeftUpFancyStitchFirstColorKey:
                case DiamondDataProperties.LeftUpFancyStitchSecondColorKey:
                case DiamondDataProperties.LeftDownFancyStitchFirstColorKey:
                case DiamondDataProperties.LeftDownFancyStitchSecondColorKey:
                case DiamondDataProperties.RightUpFancyStitchFirstColorKey:
                case DiamondDataProperties.RightUpFancyStitchSecondColorKey:
                case DiamondDataProperties.RightDownFancyStitchFirstColorKey:
                case DiamondDataProperties.RightDownFancyStitchSecondColorKey:
                case DiamondDataProperties.CenterFancyStitchFirstColorKey:
                case DiamondDataProperties.CenterFancyStitchSecondColorKey:
                case DiamondDataProperties.LeftUpFancyStitchFirstElementKeyOrId:
                case DiamondDataProperties.LeftUpFancyStitchSecondElementKeyOrId:
                case DiamondDataProperties.LeftDownFancyStitchFirstElementKeyOrId:
                case DiamondDataProperties.LeftDownFancyStitchSecondElementKeyOrId:
                case DiamondDataProperties.RightUpFancyStitchFirstElementKeyOrId:
                case DiamondDataProperties.RightUpFancyStitchSecondElementKeyOrId:
                case DiamondDataProperties.RightDownFancyStitchFirstElementKeyOrId:
                case DiamondDataProperties.RightDownFancyStitchSecondElementKeyOrId:
                case DiamondDataProperties.CenterFancyStitchFirstElementKeyOrId:
                case DiamondDataProperties.CenterFancyStitchSecondElementKeyOrId:
                case DiamondDataProperties.FancyStitchBreakElementKeyOrId:
                case DiamondDataProperties.LeftUpNeedleActions:
                case DiamondDataProperties.LeftDownNeedleActions:
                case DiamondDataProperties.RightUpNeedleActions:
                case DiamondDataProperties.RightDownNeedleActions:
                case DiamondDataProperties.CenterNeedleActions:
                case DiamondDataProperties.LeftUpFancyStitchFirstNeedleActions:
                case DiamondDataProperties.LeftUpFancyStitchSecondNeedleActions:
                case DiamondDataProperties.LeftDownFancyStitchFirstNeedleActions:
                case DiamondDataProperties.LeftDownFancyStitchSecondNeedleActions:
                case DiamondDataProperties.RightUpFancyStitchFirstNeedleActions:
                case DiamondDataProperties.RightUpFancyStitchSecondNeedleActions:
                case DiamondDataProperties.RightDownFancyStitchFirstNeedleActions:
                case DiamondDataProperties.RightDownFancyStitchSecondNeedleActions:
                case DiamondDataProperties.CenterFancyStitchFirstNeedleActions:
                case DiamondDataProperties.CenterFancyStitchSecondNeedleActions:
                case DiamondDataProperties.AnySingleDiamondData:
                    if (drawDiamond)
                    {
                        doDrawDiamondOnTransactionClosed = true;
                    }
                    break;

                // RepeatWidthInInch is handled explicitly and requests nothing.
                case DiamondDataProperties.RepeatWidthInInch:
                    break;
            }
        }

        /// <summary>
        /// Runs the deferred recalculation when a change was recorded during the transaction.
        /// Without a recorded change nothing is redrawn.
        /// </summary>
        private void OnTransactionClosed(object sender, EventArgs<TransactionId> e)
        {
            if (doDrawDiamondOnTransactionClosed)
            {
                CalculateDiamond(DiamondPatternElement, false);
                // The flag is cleared after CalculateDiamond, so any request set during the
                // calculation is dropped as well.
                doDrawDiamondOnTransactionClosed = false;
            }
        }

        /// <summary>
        /// Clears any pending request at the start of a transaction, so only changes made inside
        /// this transaction trigger the redraw at its close.
        /// </summary>
        private void OnTransactionStarted(object sender, EventArgs<TransactionId> e)
        {
            doDrawDiamondOnTransactionClosed = false;
        }

        /// <summary>
        /// Draws a symmetric stepped diamond of height rows by width needles, starting at column in
        /// the row given by row, shifted up by distanceHeight. The lower half covers rows startRow
        /// to startRow + height / 2 - 1, and the upper half covers middleRow to the top row. For an
        /// odd height the upper half gets the extra row: height 7 gives 3 lower and 4 upper rows.
        /// The corner regions shrink toward the middle row while the center grows, so the center is
        /// widest there.
        /// </summary>
        private void DrawDiamondType1(IPatternElementData patternElement, IRowData row, int column, int height, int width,
            int stepWidth, int stepHeight, int distanceWidth, int distanceHeight, int additionalWidth,
            ISingleDiamondData singleDiamondData)
        {
            Key16 color = singleDiamondData.ColorLeftDown;
            NeedleActionId needleActionFront = singleDiamondData.NaLeftDown;
            NeedleActionId needleActionRear = singleDiamondData.NaLeftDownRear;
            // A distanceHeight of zero or below gives no vertical gap; a positive one moves the
            // diamond up and is filled from startRow at the end.
            int verticalDistance = 0 < distanceHeight ? distanceHeight : 0;
            int startRow = row.RowIndex + verticalDistance;
            int rowIndex = startRow;
            // Works out how many steps fit beside one step of center width and rounds that count
            // down to an even number, so both halves get the same count. Width 20 and stepWidth 2
            // give (20 - 2) / 2 = 9, rounded to 8.
            int stepCount = (width - stepWidth) / stepWidth;
            if ((1 & stepCount) != 0)
                --stepCount;
            // With 8 steps of 2 the left half is 8 needles wide, so the center starts 8 needles
            // right of column.
            int halfWidth = stepWidth * stepCount / 2;
            int centerNeedle = column + halfWidth;
            // The right region is the rest of the width after the left half and one center step:
            // 20 - 8 - 2 = 10, plus any positive horizontal distance. With distanceWidth 4 that
            // gives 14.
            int rightWidth = width - halfWidth - stepWidth;
            if (0 < distanceWidth)
                rightWidth += distanceWidth;
            int leftExtension = 0;
            // A negative additionalWidth widens only the left regions, to the left. Example: -3
            // starts them at column - 3 with width 11.
            if (additionalWidth < 0)
                leftExtension = Math.Abs(additionalWidth);
            int leftWidth = halfWidth + leftExtension;
            int leftNeedle = column - leftExtension;
            int leftLowerStep = 0;
            // Walks the lower-left region from the bottom row upward with a fixed left edge. The
            // region loses stepWidth needles from its right side every stepHeight rows.
            while (rowIndex < startRow + height / 2)
            {
                IRowData rowByIndex = patternElement.StateData.GetRowByIndex(rowIndex);
                // The first narrowing comes after stepHeight rows, not on row 0. With stepHeight 1
                // and stepWidth 2 the widths run 8, 6, 4, 2, 0, and CopyData drops the runs of
                // width 0 and below.
                if (stepHeight <= leftLowerStep && leftLowerStep % stepHeight == 0)
                    leftWidth -= stepWidth;
                CopyData(rowByIndex, leftNeedle, leftWidth, color, needleActionFront, needleActionRear,
                    null, true, DiamondDataArray.DiamondLeftLower);
                ++rowIndex;
                ++leftLowerStep;
            }
            color = singleDiamondData.ColorLeftUp;
            needleActionFront = singleDiamondData.NaLeftUp;
            needleActionRear = singleDiamondData.NaLeftUpRear;
            // The upper-left region is drawn from the top row downward, so it mirrors the
            // lower-left region about middleRow.
            rowIndex = startRow + height - 1;
            int middleRow = startRow + height / 2;
            leftWidth = halfWidth + leftExtension;
            leftNeedle = column - leftExtension;
            int leftUpperStep = 0;
            while (middleRow <= rowIndex)
            {
                IRowData rowByIndex = patternElement.StateData.GetRowByIndex(rowIndex);
                if (stepHeight <= leftUpperStep && leftUpperStep % stepHeight == 0)
                    leftWidth -= stepWidth;
                CopyData(rowByIndex, leftNeedle, leftWidth, color, needleActionFront, needleActionRear,
                    null, true, DiamondDataArray.DiamondLeftUpper);
                --rowIndex;
                ++leftUpperStep;
            }
            // The right regions use their own counters and widths, so they can narrow at the same
            // rows as the left ones.
            color = singleDiamondData.ColorRightDown;
            needleActionFront = singleDiamondData.NaRightDown;
            needleActionRear = singleDiamondData.NaRightDownRear;
            rowIndex = startRow;
            int rightExtension = 0;
            // Only a positive additionalWidth widens the right regions, to the right.
            if (0 < additionalWidth)
                rightExtension = additionalWidth;
            int rightSectionWidth = rightWidth + rightExtension;
            // The right regions begin one center step right of centerNeedle, after the needles
            // that the center quarters cover on their first row.
            int rightLowerNeedle = centerNeedle + stepWidth;
            int rightLowerStep = 0;
            while (rowIndex < startRow + height / 2)
            {
                IRowData rowByIndex = patternElement.StateData.GetRowByIndex(rowIndex);
                // Each step moves the right region's left edge right and shrinks its width by the
                // same amount, so its right edge stays fixed.
                if (stepHeight <= rightLowerStep && rightLowerStep % stepHeight == 0)
                {
                    rightSectionWidth -= stepWidth;
                    rightLowerNeedle += stepWidth;
                }
                CopyData(rowByIndex, rightLowerNeedle, rightSectionWidth, color, needleActionFront, needleActionRear,
                    null, true, DiamondDataArray.DiamondRightLower);
                ++rowIndex;
                ++rightLowerStep;
            }
            color = singleDiamondData.ColorRightUp;
            needleActionFront = singleDiamondData.NaRightUp;
            needleActionRear = singleDiamondData.NaRightUpRear;
            rowIndex = startRow + height - 1;
            rightSectionWidth = rightWidth + rightExtension;
            int rightUpperNeedle = centerNeedle + stepWidth;
            int rightUpperStep = 0;
            while (middleRow <= rowIndex)
            {
                IRowData rowByIndex = patternElement.StateData.GetRowByIndex(rowIndex);
                if (stepHeight <= rightUpperStep && rightUpperStep % stepHeight == 0)
                {
                    rightSectionWidth -= stepWidth;
                    rightUpperNeedle += stepWidth;
                }
                CopyData(rowByIndex, rightUpperNeedle, rightSectionWidth, color, needleActionFront, needleActionRear,
                    null, true, DiamondDataArray.DiamondRightUpper);
                --rowIndex;
                ++rightUpperStep;
            }
            // The center is drawn last in four quarters, so where a center run overlaps a corner
            // run the center's writes replace the corner's.
            color = singleDiamondData.ColorCenter;
            needleActionFront = singleDiamondData.NaCenter;
            needleActionRear = singleDiamondData.NaCenterRear;
            rowIndex = startRow;
            // The left center quarters start one step wide at centerNeedle and grow to the left.
            // This matches how far the left corner regions shrink on the same rows: with
            // stepHeight 1 and stepWidth 2, on row 1 the left region covers column to column + 5
            // and this quarter covers column + 6 to column + 9.
            int centerLowerLeftWidth = stepWidth;
            int centerLowerLeftNeedle = centerNeedle;
            int centerLowerLeftStep = 0;
            while (rowIndex < startRow + height / 2)
            {
                IRowData rowByIndex = patternElement.StateData.GetRowByIndex(rowIndex);
                if (stepHeight <= centerLowerLeftStep && centerLowerLeftStep % stepHeight == 0)
                {
                    centerLowerLeftWidth += stepWidth;
                    centerLowerLeftNeedle -= stepWidth;
                }
                CopyData(rowByIndex, centerLowerLeftNeedle, centerLowerLeftWidth, color, needleActionFront, needleActionRear, null, true, DiamondDataArray.DiamondCenter);
                ++rowIndex;
                ++centerLowerLeftStep;
            }
            rowIndex = startRow + height - 1;
            int centerUpperLeftWidth = stepWidth;
            int centerUpperLeftNeedle = centerNeedle;
            int centerUpperLeftStep = 0;
            while (middleRow <= rowIndex)
            {
                IRowData rowByIndex = patternElement.StateData.GetRowByIndex(rowIndex);
                if (stepHeight <= centerUpperLeftStep && centerUpperLeftStep % stepHeight == 0)
                {
                    centerUpperLeftWidth += stepWidth;
                    centerUpperLeftNeedle -= stepWidth;
                }
                CopyData(rowByIndex, centerUpperLeftNeedle, centerUpperLeftWidth, color, needleActionFront, needleActionRear, null, true, DiamondDataArray.DiamondCenter);
                --rowIndex;
                ++centerUpperLeftStep;
            }
            // The right center quarters keep centerNeedle as their left edge and grow to the
            // right, meeting the right corner regions where those move their start needle.
            rowIndex = startRow;
            int centerLowerRightWidth = stepWidth;
            int centerLowerRightNeedle = centerNeedle;
            int centerLowerRightStep = 0;
            while (rowIndex < startRow + height / 2)
            {
                IRowData rowByIndex = patternElement.StateData.GetRowByIndex(rowIndex);
                if (stepHeight <= centerLowerRightStep && centerLowerRightStep % stepHeight == 0)
                    centerLowerRightWidth += stepWidth;
                CopyData(rowByIndex, centerLowerRightNeedle, centerLowerRightWidth, color, needleActionFront, needleActionRear, null, true, DiamondDataArray.DiamondCenter);
                ++rowIndex;
                ++centerLowerRightStep;
            }
            rowIndex = startRow + height - 1;
            int centerUpperRightWidth = stepWidth;
            int centerUpperRightNeedle = centerNeedle;
            int centerUpperRightStep = 0;
            while (middleRow <= rowIndex)
            {
                IRowData rowByIndex = patternElement.StateData.GetRowByIndex(rowIndex);
                if (stepHeight <= centerUpperRightStep && centerUpperRightStep % stepHeight == 0)
                    centerUpperRightWidth += stepWidth;
                CopyData(rowByIndex, centerUpperRightNeedle, centerUpperRightWidth, color, needleActionFront, needleActionRear, null, true, DiamondDataArray.DiamondCenter);
                --rowIndex;
                ++centerUpperRightStep;
            }
            // Fills the vertical gap under the diamond by copying the whole startRow row into each
            // of the verticalDistance rows below it, using both the needle data and the region
            // map.
            if (0 < verticalDistance)
            {
                IRowData rowByIndex = patternElement.StateData.GetRowByIndex(startRow);
                int copyDistance = verticalDistance;
                // The copied span includes the horizontal distance, so the gap to the right of the
                // diamond is repeated too. Example: width 20 and distanceWidth 4 copy 24 needles
                // from column. Like CopyData's runs, the span is cut at the row's end.
                int count = Math.Min(0 < distanceWidth ? width + distanceWidth : width, patternElement.StateData.NrOfNeedles - column);
                while (0 < copyDistance)
                {
                    // copyDistance counts down from verticalDistance to 1, so the target rows run
                    // from row.RowIndex up to startRow - 1.
                    IRowData targetRow = patternElement.StateData.GetRowByIndex(startRow - copyDistance);
                    rowByIndex.CopyNeedles(column, column, count, NeedleDatasToCopy, ConsiderRacking.None, targetRow);
                    // The region map row is copied over the same needle range, so diamondArray
                    // stays in step with the copied needle data.
                    Array.Copy(diamondArray[rowByIndex.RowIndex], column, diamondArray[targetRow.RowIndex], column, count);
                    --copyDistance;
                }
            }
        }

        /// <summary>
        /// Draws the same stepped diamond as DrawDiamondType1, but with one row offset between the
        /// two sides. The upper-left and lower-right corner regions, and the center quarters beside
        /// them, narrow or grow one row earlier than the regions opposite them. They also never
        /// step on the row next to the middle.
        /// </summary>
        private void DrawDiamondType1Asym(IPatternElementData patternElement, IRowData row, int column, int height, int width,
            int stepWidth, int stepHeight, int distanceWidth, int distanceHeight, int additionalWidth,
            ISingleDiamondData singleDiamondData)
        {
            var color = singleDiamondData.ColorLeftDown;
            var naLeftDown = singleDiamondData.NaLeftDown;
            var naLeftDownRear = singleDiamondData.NaLeftDownRear;
            int verticalDistance = 0 < distanceHeight ? distanceHeight : 0;
            int startRow = row.RowIndex + verticalDistance;
            int rowIndex = startRow;
            int stepCount = (width - stepWidth) / stepWidth;
            if ((1 & stepCount) != 0)
                --stepCount;
            int initialWidth = stepWidth * stepCount / 2;
            int centerNeedle = column + initialWidth;
            int rightWidth = width - initialWidth - stepWidth;
            if (0 < distanceWidth)
                rightWidth += distanceWidth;
            int leftExtension = 0;
            if (additionalWidth < 0)
                leftExtension = Math.Abs(additionalWidth);
            int leftWidth = initialWidth + leftExtension;
            int leftLowerNeedle = column - leftExtension;
            int leftLowerStep = 0;
            while (rowIndex < startRow + height / 2)
            {
                IRowData rowByIndex = patternElement.StateData.GetRowByIndex(rowIndex);
                if (stepHeight <= leftLowerStep && leftLowerStep % stepHeight == 0)
                    leftWidth -= stepWidth;
                CopyData(rowByIndex, leftLowerNeedle, leftWidth, color, naLeftDown, naLeftDownRear,
                    null, true, DiamondDataArray.DiamondLeftLower);
                ++rowIndex;
                ++leftLowerStep;
            }
            var leftUpColor = singleDiamondData.ColorLeftUp;
            var naLeftUp = singleDiamondData.NaLeftUp;
            var naLeftUpRear = singleDiamondData.NaLeftUpRear;
            rowIndex = startRow + height - 1;
            int middleRow = startRow + height / 2;
            leftWidth = initialWidth + leftExtension;
            int leftUpperNeedle = column - leftExtension;
            // This counter starts at 1, so with stepHeight 2 the first narrowing comes one row
            // below the top row instead of two rows below it.
            int leftUpperStep = 1;
            while (middleRow <= rowIndex)
            {
                IRowData rowByIndex = patternElement.StateData.GetRowByIndex(rowIndex);
                // The extra middleRow check keeps the width unchanged on the middle row itself,
                // even when the counter reaches a multiple of stepHeight there.
                if (middleRow < rowIndex && stepHeight <= leftUpperStep && leftUpperStep % stepHeight == 0)
                    leftWidth -= stepWidth;
                CopyData(rowByIndex, leftUpperNeedle, leftWidth, leftUpColor, naLeftUp, naLeftUpRear,
                    null, true, DiamondDataArray.DiamondLeftUpper);
                --rowIndex;
                ++leftUpperStep;
            }
            var rightDownColor = singleDiamondData.ColorRightDown;
            var naRightDown = singleDiamondData.NaRightDown;
            var naRightDownRear = singleDiamondData.NaRightDownRear;
            rowIndex = startRow;
            int rightExtension = 0;
            if (0 < additionalWidth)
                rightExtension = additionalWidth;
            int rightSectionWidth = rightWidth + rightExtension;
            int rightLowerNeedle = centerNeedle + stepWidth;
            // The lower-right region also starts counting at 1, so it steps one row earlier than
            // the lower-left region.
            int rightLowerStep = 1;
            while (rowIndex < startRow + height / 2)
            {
                IRowData rowByIndex = patternElement.StateData.GetRowByIndex(rowIndex);
                // No step is taken on the last lower row, startRow + height / 2 - 1, so that row
                // keeps the width of the row before it.
                if (rowIndex < startRow + height / 2 - 1 && stepHeight <= rightLowerStep && rightLowerStep % stepHeight == 0)
                {
                    rightSectionWidth -= stepWidth;
                    rightLowerNeedle += stepWidth;
                }

                CopyData(rowByIndex, rightLowerNeedle, rightSectionWidth, rightDownColor, naRightDown, naRightDownRear,
                    null, true, DiamondDataArray.DiamondRightLower);
                ++rowIndex;
                ++rightLowerStep;
            }
            var rightUpColor = singleDiamondData.ColorRightUp;
            var naRightUp = singleDiamondData.NaRightUp;
            var naRightUpRear = singleDiamondData.NaRightUpRear;
            rowIndex = startRow + height - 1;
            rightSectionWidth = rightWidth + rightExtension;
            int rightUpperNeedle = centerNeedle + stepWidth;
            int rightUpperStep = 0;
            while (middleRow <= rowIndex)
            {
                IRowData rowByIndex = patternElement.StateData.GetRowByIndex(rowIndex);
                if (stepHeight <= rightUpperStep && rightUpperStep % stepHeight == 0)
                {
                    rightSectionWidth -= stepWidth;
                    rightUpperNeedle += stepWidth;
                }
                CopyData(rowByIndex, rightUpperNeedle, rightSectionWidth, rightUpColor, naRightUp, naRightUpRear,
                    null, true, DiamondDataArray.DiamondRightUpper);
                --rowIndex;
                ++rightUpperStep;
            }
            var centerColor = singleDiamondData.ColorCenter;
            var naCenter = singleDiamondData.NaCenter;
            var naCenterRear = singleDiamondData.NaCenterRear;
            rowIndex = startRow;
            int centerLowerLeftWidth = stepWidth;
            int centerLowerLeftNeedle = centerNeedle;
            int centerLowerLeftStep = 0;
            while (rowIndex < startRow + height / 2)
            {
                IRowData rowByIndex = patternElement.StateData.GetRowByIndex(rowIndex);
                if (stepHeight <= centerLowerLeftStep && centerLowerLeftStep % stepHeight == 0)
                {
                    centerLowerLeftWidth += stepWidth;
                    centerLowerLeftNeedle -= stepWidth;
                }
                CopyData(rowByIndex, centerLowerLeftNeedle, centerLowerLeftWidth, centerColor, naCenter, naCenterRear, null, true, DiamondDataArray.DiamondCenter);
                ++rowIndex;
                ++centerLowerLeftStep;
            }
            rowIndex = startRow + height - 1;
            int centerUpperLeftWidth = stepWidth;
            int centerUpperLeftNeedle = centerNeedle;
            // Uses the same counter start and middleRow check as the upper-left region, so the
            // boundary between the two still meets on every row.
            int centerUpperLeftStep = 1;
            while (middleRow <= rowIndex)
            {
                IRowData rowByIndex = patternElement.StateData.GetRowByIndex(rowIndex);
                if (middleRow < rowIndex && stepHeight <= centerUpperLeftStep && centerUpperLeftStep % stepHeight == 0)
                {
                    centerUpperLeftWidth += stepWidth;
                    centerUpperLeftNeedle -= stepWidth;
                }
                CopyData(rowByIndex, centerUpperLeftNeedle, centerUpperLeftWidth, centerColor, naCenter, naCenterRear, null, true, DiamondDataArray.DiamondCenter);
                --rowIndex;
                ++centerUpperLeftStep;
            }
            rowIndex = startRow;
            int centerLowerRightWidth = stepWidth;
            int centerLowerRightNeedle = centerNeedle;
            // Uses the same counter start and last-row check as the lower-right region, so the
            // growing center and the shrinking right region stay next to each other.
            int centerLowerRightStep = 1;
            while (rowIndex < startRow + height / 2)
            {
                IRowData rowByIndex = patternElement.StateData.GetRowByIndex(rowIndex);
                if (rowIndex < startRow + height / 2 - 1 && stepHeight <= centerLowerRightStep && centerLowerRightStep % stepHeight == 0)
                    centerLowerRightWidth += stepWidth;
                CopyData(rowByIndex, centerLowerRightNeedle, centerLowerRightWidth, centerColor, naCenter, naCenterRear, null, true, DiamondDataArray.DiamondCenter);
                ++rowIndex;
                ++centerLowerRightStep;
            }
            rowIndex = startRow + height - 1;
            int centerUpperRightWidth = stepWidth;
            int centerUpperRightNeedle = centerNeedle;
            int centerUpperRightStep = 0;
            while (middleRow <= rowIndex)
            {
                IRowData rowByIndex = patternElement.StateData.GetRowByIndex(rowIndex);
                if (stepHeight <= centerUpperRightStep && centerUpperRightStep % stepHeight == 0)
                    centerUpperRightWidth += stepWidth;
                CopyData(rowByIndex, centerUpperRightNeedle, centerUpperRightWidth, centerColor, naCenter, naCenterRear, null, true, DiamondDataArray.DiamondCenter);
                --rowIndex;
                ++centerUpperRightStep;
            }
            if (0 < verticalDistance)
            {
                IRowData rowByIndex = patternElement.StateData.GetRowByIndex(startRow);
                int copyDistance = verticalDistance;
                // The copied span and the row-end clipping are the same as in DrawDiamondType1.
                int count = Math.Min(0 < distanceWidth ? width + distanceWidth : width, patternElement.StateData.NrOfNeedles - column);
                while (0 < copyDistance)
                {
                    IRowData targetRow = patternElement.StateData.GetRowByIndex(startRow - copyDistance);
                    rowByIndex.CopyNeedles(column, column, count, NeedleDatasToCopy, ConsiderRacking.None, targetRow);
                    Array.Copy(diamondArray[rowByIndex.RowIndex], column, diamondArray[targetRow.RowIndex], column, count);
                    --copyDistance;
                }
            }
        }
    }
}
