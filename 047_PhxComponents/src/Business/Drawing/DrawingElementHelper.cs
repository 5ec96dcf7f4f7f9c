/*
 * Converts row-keyed span maps, where each key is a row and each value is a list of column spans,
 * between pixel coordinates and a raster of equally sized elements separated by gaps.
 * FillingAreaWithElements does most of the work. It resolves a start position, applies optional
 * half-gauge parity shifts and derives the raster phase from the alignment and offset. It then
 * walks the area one element band at a time and keeps only element slots whose every cell lies
 * inside the area. Partly covered slots are reported through the two ref collections, with a cell
 * mask each, and NormalizeGraspers and StrechingPixelsForElements convert between pixel and
 * element-grid coordinates using the same remainders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Phx.Components.Native.Drawing;
using Phx.Components.Data;

namespace Phx.Components.Business.Drawing
{
    public class DrawingElementHelper
    {
        /// <summary>
        /// Duplicates the width of the drawing area.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="startLeft">The start left.</param>
        /// <returns></returns>
        public static Dictionary<int, List<PhxSpan<int>>> DuplicateWidthOFArea(Dictionary<int, List<PhxSpan<int>>> source, int startLeft, ref int mostRight)
        {
            // Row keys are kept as they are; only the spans of each row are rescaled.
            var drawingArea = new Dictionary<int, List<PhxSpan<int>>>();
            foreach (var y in source.Keys)
            {
                var newSpan = new List<PhxSpan<int>>();

                foreach (var span in source[y])
                {
                    // Start is doubled and moved left by startLeft, and width is doubled. Example:
                    // span (5,3) with startLeft 5 becomes (5,6), ending at 11.
                    int newStart = (span.Start * 2) - startLeft;
                    int newCount = span.Count * 2;
                    newSpan.Add(new PhxSpan<int>(newStart, newCount));
                    // mostRight is only ever raised to the largest exclusive end seen, so the
                    // value the caller passes in acts as a floor.
                    mostRight = Math.Max(mostRight, newStart + newCount);
                }

                drawingArea[y] = newSpan;
            }

            return drawingArea;
        }

        /// <summary>
        /// Fillings the area with elements.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="startPosition">The start position.</param>
        /// <returns>If calculation is not possible, null is returned</returns>
        public static Dictionary<int, List<PhxSpan<int>>> FillingAreaWithElements(Dictionary<int, List<PhxSpan<int>>> source, Position<int> startPosition, Dimension<int> sizeKe, Dimension<int> keOffset, Dimension<int> keGap, ref List<Position<int>> overlaidPositions, ref Dictionary<Position<int>, bool[,]> overlaidPositionsWithMask, HalfGaugeType rowHalfGaugeType = HalfGaugeType.None, HalfGaugeType columnHalfGaugeType = HalfGaugeType.None)
        {
            // Top-right is the alignment used when the caller does not choose one.
            ContentAlignment alignment = ContentAlignment.TopRight;

            return FillingAreaWithElements(source, startPosition, sizeKe, keOffset, keGap, ref overlaidPositions, ref overlaidPositionsWithMask, alignment, rowHalfGaugeType, columnHalfGaugeType);
        }

        /// <summary>
        /// Fillings the area with elements.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="startPosition">The start position.</param>
        /// <param name="sizeKe">The size ke.</param>
        /// <param name="keOffset">the offset to the first drawun on the image</param>
        /// <param name="keGap">The gap between the drawings</param>
        /// <param name="overlaidPositions"></param>
        /// <param name="alignment">The alignment.</param>
        /// <returns>If calculation is not possible, null is returned</returns>
        public static Dictionary<int, List<PhxSpan<int>>> FillingAreaWithElements(Dictionary<int, List<PhxSpan<int>>> source, Position<int> startPosition, Dimension<int> sizeKe, Dimension<int> keOffset, Dimension<int> keGap, ref List<Position<int>> overlaidPositions, ref Dictionary<Position<int>, bool[,]> overlaidPositionsWithMask,
                                                                      ContentAlignment alignment, HalfGaugeType rowHalfGaugeType = HalfGaugeType.None, HalfGaugeType columnHalfGaugeType = HalfGaugeType.None)
        {
            // find first rastered element at the beginning of the offset of the strecking area
            // (needed to calculate elementoffset by modoulo because the offset for example is the
            // width of the area). The default start position is resolved before the half gauge
            // shift, so the shift applies to the resolved start.
            if (startPosition.X == -1 && startPosition.Y == -1 && source.Count > 0)
            {
                // The sentinel (-1,-1) is replaced by the smallest first-span start and the
                // smallest row key. Each row's first span is taken as its leftmost, so spans are
                // assumed sorted by Start. If every row is empty, X stays int.MaxValue.
                int firstX = int.MaxValue;
                int firstY = int.MaxValue;
                foreach (var currItem in source)
                {
                    if (currItem.Value.Count > 0)
                    {
                        firstX = Math.Min(firstX, currItem.Value[0].Start);
                    }

                    firstY = Math.Min(firstY, currItem.Key);
                }

                startPosition.X = firstX;
                startPosition.Y = firstY;
            }

            #region half gauge

            // With a row half gauge, an odd element height gets a one-row gap and an even height
            // gets none, so the height pitch is always even. The caller's gap is overwritten.
            // Example: height 3 gives gap 1 and pitch 4.
            if (rowHalfGaugeType != HalfGaugeType.None)
            {
                if (sizeKe.Height % 2 != 0)
                {
                    keGap.Height = 1;
                }
                else
                {
                    keGap.Height = 0;
                }

                // Pattern is aligned to the bottom
                if (alignment == ContentAlignment.BottomLeft || alignment == ContentAlignment.BottomRight)
                {
                    // For bottom alignment the parity test uses startY-(height-1)+offset. Even
                    // subtracts one from Y when that sum is even, and Odd does so when it is odd.
                    // C# % keeps the dividend's sign, so a negative odd sum yields -1 and does not
                    // match the Odd test.
                    if (rowHalfGaugeType == HalfGaugeType.Even)
                    {
                        if ((startPosition.Y - (sizeKe.Height - 1) + keOffset.Height) % 2 == 0)
                        {
                            startPosition.Y = startPosition.Y - 1;
                        }
                    }
                    else if (rowHalfGaugeType == HalfGaugeType.Odd)
                    {
                        if ((startPosition.Y - (sizeKe.Height - 1) + keOffset.Height) % 2 == 1)
                        {
                            startPosition.Y = startPosition.Y - 1;
                        }
                    }
                }
                // Pattern is aligned to the top
                if (alignment == ContentAlignment.TopLeft || alignment == ContentAlignment.TopRight)
                {
                    // For top alignment the test uses startY plus the offset, and the shift adds
                    // one to Y. Example: Even, startY 10, offset 0 gives 10 % 2 == 0, so startY
                    // becomes 11.
                    if (rowHalfGaugeType == HalfGaugeType.Even)
                    {
                        if ((startPosition.Y + keOffset.Height) % 2 == 0)
                        {
                            startPosition.Y = startPosition.Y + 1;
                        }
                    }
                    else if (rowHalfGaugeType == HalfGaugeType.Odd)
                    {
                        if ((startPosition.Y + keOffset.Height) % 2 == 1)
                        {
                            startPosition.Y = startPosition.Y + 1;
                        }
                    }
                }
            }

            // Columns follow the same scheme. The width gap becomes 1 for odd widths and 0 for
            // even ones. Right alignment tests X plus the offset and adds one; left alignment
            // tests X-(width-1)+offset and subtracts one.
            if (columnHalfGaugeType != HalfGaugeType.None)
            {
                if (sizeKe.Width % 2 != 0)
                {
                    keGap.Width = 1;
                }
                else
                {
                    keGap.Width = 0;
                }

                // Pattern is aligned to the right
                if (alignment == ContentAlignment.BottomRight || alignment == ContentAlignment.TopRight)
                {
                    if (columnHalfGaugeType == HalfGaugeType.Even)
                    {
                        if (((startPosition.X + keOffset.Width)) % 2 == 0)
                        {
                            startPosition.X = startPosition.X + 1;
                        }
                    }
                    else if (columnHalfGaugeType == HalfGaugeType.Odd)
                    {
                        if (((startPosition.X + keOffset.Width)) % 2 == 1)
                        {
                            startPosition.X = startPosition.X + 1;
                        }
                    }
                }

                // Pattern is aligned to the left
                if (alignment == ContentAlignment.BottomLeft || alignment == ContentAlignment.TopLeft)
                {
                    if (columnHalfGaugeType == HalfGaugeType.Even)
                    {
                        if (((startPosition.X - (sizeKe.Width - 1) + keOffset.Width)) % 2 == 0)
                        {
                            startPosition.X = startPosition.X - 1;
                        }
                    }
                    else if (columnHalfGaugeType == HalfGaugeType.Odd)
                    {
                        if (((startPosition.X - (sizeKe.Width - 1) + keOffset.Width)) % 2 == 1)
                        {
                            startPosition.X = startPosition.X - 1;
                        }
                    }
                }
            }
            #endregion

            var returnValue = new Dictionary<int, List<PhxSpan<int>>>();

            // If there is no element in the source return no result
            if (source.Count == 0)
            {
                // An empty source yields an empty map, after the start position and gaps have
                // already been adjusted.
                return returnValue;
            }

            // Get size of DrawingData element
            var dataElementSize = new Dimension<int>(sizeKe.Width + keGap.Width, sizeKe.Height + keGap.Height);

            int min_y = int.MaxValue; int max_y = int.MinValue; int min_x = int.MaxValue; int max_x = 0;
            // Area bounds are the min and max row key, each row's first span start, and the
            // inclusive end Start+Count-1 of each row's last span.
            foreach (var currItem in source)
            {
                if (currItem.Value.Count > 0)
                {
                    min_x = Math.Min(min_x, currItem.Value[0].Start);
                    var lastSpan = currItem.Value[currItem.Value.Count - 1];
                    max_x = Math.Max(max_x, lastSpan.Start + lastSpan.Count - 1);
                }

                min_y = Math.Min(min_y, currItem.Key);
                max_y = Math.Max(max_y, currItem.Key);
            }

            // determine the x and y-range including the gapsize
            min_y = int.MaxValue; max_y = int.MinValue; min_x = int.MaxValue; max_x = 0;
            // The bounds are reset and gathered again the same way. max_x starts at 0, so it is
            // never negative, and rows without spans still count towards the row range.
            foreach (var currItem in source.Keys)
            {
                var lineDrawingData = source[currItem];

                if (lineDrawingData.Count > 0)
                {
                    min_x = Math.Min(min_x, lineDrawingData[0].Start);
                    var lastSpan = lineDrawingData[lineDrawingData.Count - 1];
                    max_x = Math.Max(max_x, lastSpan.Start + lastSpan.Count - 1);
                }

                min_y = Math.Min(min_y, currItem);
                max_y = Math.Max(max_y, currItem);
            }

            // determan the x and y-range including the gap size so no spaces  overflow
            List<BitArray> element = new List<BitArray>();
            // element holds one bit row per element row (index cy) for the band being scanned.
            // allRasters holds one bit per column telling whether that column still belongs to a
            // slot that can be kept. Both are max_x+1 plus one pitch wide, so a slot starting near
            // max_x stays in range.
            for (int y = 0; y < sizeKe.Height; y++)
            {
                element.Add(new BitArray(max_x + 1 + dataElementSize.Width, false));
            }

            BitArray allRasters = new BitArray(max_x + 1 + dataElementSize.Width, true);

            // offset is used to align to bottom - move the offset in drawing direction
            if ((alignment == ContentAlignment.BottomRight) ||
                (alignment == ContentAlignment.BottomLeft))
            {
                // For bottom alignment a nonzero height offset is measured from the other end of
                // the pitch. Example: pitch 4 and offset 1 give 3.
                if (keOffset.Height != 0)
                {
                    keOffset.Height = dataElementSize.Height - keOffset.Height;
                }
            }

            // offset is used to align left - enlarge the gap so the gap pattern is aligned to left
            if ((alignment == ContentAlignment.BottomLeft) ||
                (alignment == ContentAlignment.TopLeft))
            {
                // Left alignment mirrors the width offset the same way, even when it is 0. In that
                // case it becomes the pitch and drops out in the modulo below.
                keOffset.Width = dataElementSize.Width - keOffset.Width;
            }

            // startMod is the raster phase: the column and row, modulo the pitch, at which an
            // element cycle begins. Left alignments add one to the width phase and bottom
            // alignments add one to the height phase. Example: top-right, width pitch 4, X 6,
            // offset 1 gives (2+1)%4 = 3. Only the four corner alignments set it; any other leaves
            // (0,0).
            Dimension<int> startMod = new Dimension<int>(0, 0);
            if (alignment == ContentAlignment.BottomLeft)
            {
                startMod.Width = ((((startPosition.X % dataElementSize.Width) + (keOffset.Width)) % dataElementSize.Width)) + 1;
                startMod.Height = (((startPosition.Y % dataElementSize.Height) + keOffset.Height) % dataElementSize.Height) + 1;
            }
            else if (alignment == ContentAlignment.BottomRight)
            {
                startMod.Width = (((startPosition.X % dataElementSize.Width) + (keOffset.Width)) % dataElementSize.Width);
                startMod.Height = (((startPosition.Y % dataElementSize.Height) + keOffset.Height) % dataElementSize.Height) + 1;
            }
            else if (alignment == ContentAlignment.TopLeft)
            {
                startMod.Width = (((startPosition.X % dataElementSize.Width) + (keOffset.Width)) % dataElementSize.Width) + 1;
                startMod.Height = (((startPosition.Y % dataElementSize.Height) + keOffset.Height) % dataElementSize.Height);
            }
            else if (alignment == ContentAlignment.TopRight)
            {
                startMod.Width = (((startPosition.X % dataElementSize.Width) + (keOffset.Width)) % dataElementSize.Width);
                startMod.Height = (((startPosition.Y % dataElementSize.Height) + keOffset.Height) % dataElementSize.Height);
            }

            Dimension<int> start = startMod;

            // Rows at or beyond endY+height reject every slot. For top alignment, r =
            // (max_y-phase+pitch)%pitch is max_y's row within its cycle. If r >= height-1, the
            // cycle holding max_y fits and endY is its first row; otherwise endY is the first row
            // of the cycle before. Example: pitch 4, height 3, phase 0, max_y 10 gives r 2 and
            // endY 8; max_y 9 gives r 1 and endY 4.
            int endY = -1;
            if (alignment == ContentAlignment.TopLeft || alignment == ContentAlignment.TopRight)
            {
                endY = (max_y - start.Height + dataElementSize.Height) % dataElementSize.Height >= (sizeKe.Height - 1) ? max_y - (max_y - start.Height + dataElementSize.Height) % dataElementSize.Height : max_y - (max_y - start.Height + dataElementSize.Height) % dataElementSize.Height - dataElementSize.Height;
            }

            if (alignment == ContentAlignment.BottomLeft || alignment == ContentAlignment.BottomRight)
            {
                // Bottom alignment starts from max_y-(height-1)-offset. With a nonzero offset the
                // ternary tests a remainder by the pitch, which is always below the pitch, so endY
                // becomes max_y-r-height.
                endY = max_y - (sizeKe.Height - 1) - keOffset.Height;
                if (keOffset.Height != 0)
                {
                    endY = ((max_y - start.Height + dataElementSize.Height) % dataElementSize.Height) < dataElementSize.Height ? max_y - (max_y - start.Height + dataElementSize.Height) % dataElementSize.Height - sizeKe.Height : max_y - (max_y - start.Height + dataElementSize.Height) % dataElementSize.Height;
                }
            }

            // Find raster position where to start
            int restart = ((((min_y - start.Height) + dataElementSize.Height) % dataElementSize.Height) == 0 ? min_y : min_y - ((((min_y - start.Height) + dataElementSize.Height) % dataElementSize.Height)));

            // Find raster position where to end
            int endOfDrawing = (((max_y - start.Height + dataElementSize.Height) % dataElementSize.Height) >= (sizeKe.Height - 1)) ? (max_y - sizeKe.Height + 1) : max_y - ((max_y - start.Height + dataElementSize.Height) % dataElementSize.Height);
            // For bottom alignment the end row's remainder uses the element height in place of the
            // pitch.
            if (alignment == ContentAlignment.BottomLeft || alignment == ContentAlignment.BottomRight)
            {
                endOfDrawing = (((max_y - start.Height + sizeKe.Height)) % dataElementSize.Height) >= (sizeKe.Height - 1) ? (max_y - sizeKe.Height + 1) : max_y - ((max_y - start.Height + sizeKe.Height) % dataElementSize.Height);
            }

            // Scanning starts at restart and ends at endOfDrawing+height-1. restart is min_y moved
            // back to the first row of its cycle; for example, min_y 5, phase 0 and pitch 4 give
            // 4. overlappedTemp collects the starts of partly covered slots within the current
            // band.
            List<int> overlappedTemp = new List<int>();
            for (int y = restart; y < endOfDrawing + sizeKe.Height; y++)
            {
                int cy = -1;
                int cy2 = -1;

                if (alignment == ContentAlignment.TopLeft || alignment == ContentAlignment.TopRight)
                {
                    // For top alignment, cy is y's row inside its cycle and cy2 is the cycle's
                    // first row, which keys the output. Rows whose cy reaches the height are gap
                    // rows and are skipped.
                    cy = (y - start.Height + dataElementSize.Height) % dataElementSize.Height; // index in drawing
                    cy2 = y - (y - start.Height + dataElementSize.Height) % dataElementSize.Height;
                    if ((cy >= sizeKe.Height) || (cy < 0))
                    {
                        continue;
                    }
                }

                if (alignment == ContentAlignment.BottomLeft || alignment == ContentAlignment.BottomRight)
                {
                    // Bottom alignment shifts both values by the height gap, so the gap rows open
                    // each cycle and cy2 is the element's first row.
                    cy = ((y - start.Height + dataElementSize.Height) % dataElementSize.Height) - keGap.Height; // index in drawing
                    cy2 = y - (y - start.Height + dataElementSize.Height) % dataElementSize.Height + keGap.Height;
                    if ((cy >= sizeKe.Height) || (cy < 0))
                    {
                        continue;
                    }
                }

                // The row's bits are cleared before they are refilled. At cy 0 a new band begins
                // and allRasters is cleared as well, so only columns covered in the band's first
                // row can start out available.
                for (int xx = 0; xx < element[cy].Length; xx++)
                {
                    element[cy][xx] = false;
                    if (cy == 0)
                    {
                        allRasters[xx] = false;
                    }
                }

                // A row absent from source leaves element[cy] empty, so no slot can pass in that
                // row.
                if (source.ContainsKey(y))
                {
                    var spans = source[y];
                    foreach (var span in spans)
                    {
                        // Span columns are clipped to 0 and to the row length, then walked from
                        // right to left.
                        int j = Math.Max(0, span.Start);
                        int count = Math.Min(element[cy].Length, span.Start + span.Count);

                        for (int x = count - 1; x >= j; x--)
                        {
                            // checks if the x index of the array with adding the keGap is in the range of the needle
                            if ((alignment == ContentAlignment.BottomRight) || (alignment == ContentAlignment.TopRight))
                            {
                                // A column is marked only when its phase within the pitch falls
                                // inside the element. For right alignment the phase must be below
                                // the width; for left alignment it must be at or past the gap,
                                // since the gap opens the cycle. Example: pitch 4, width 3, phase
                                // 1: x 1 gives (1+4-1)%4 = 0 and is marked, while x 0 gives 3, a
                                // gap column.
                                if ((x + dataElementSize.Width - start.Width) % dataElementSize.Width < sizeKe.Width)
                                {
                                    element[cy][x] = true;
                                    if (cy == 0)
                                    {
                                        allRasters[x] = true;
                                    }
                                }
                            }
                            // checks if the x index of the array with substracting the keGap is in the range of the needle
                            if ((alignment == ContentAlignment.BottomLeft) || (alignment == ContentAlignment.TopLeft))
                            {
                                if ((x + dataElementSize.Width - start.Width) % dataElementSize.Width >= keGap.Width)
                                {
                                    element[cy][x] = true;
                                    if (cy == 0)
                                    {
                                        allRasters[x] = true;
                                    }
                                }
                            }
                        }
                    }
                }

                // Slot starts begin one pitch before the phase and step by the pitch, so a slot
                // that begins left of column 0 is also visited.
                int x2 = -(dataElementSize.Width) + start.Width;
                while (x2 < allRasters.Length)
                {
                    // isOk requires every column of the slot to be set in both element[cy] and
                    // allRasters, and any column left of 0 rejects the slot. isOverlapped stays
                    // true only if no in-range column is set in either array, meaning the slot
                    // lies wholly outside the area.
                    bool isOk = true;
                    bool isOverlapped = true;
                    if ((alignment == ContentAlignment.BottomRight) || (alignment == ContentAlignment.TopRight))
                    {
                        // element is ok, if no needle is paired with element
                        for (int xx = 0; (xx < sizeKe.Width) && ((x2 + xx) < allRasters.Count); xx++)
                        {
                            if (x2 + xx >= 0)
                            {
                                if (!(element[cy][x2 + xx] && allRasters[x2 + xx]))
                                {
                                    isOk = false;
                                }

                                if ((element[cy][x2 + xx] || allRasters[x2 + xx]))
                                {
                                    isOverlapped = false;
                                }
                            }
                            else
                            {
                                isOk = false;
                            }
                        }
                    }
                    if ((alignment == ContentAlignment.BottomLeft) || (alignment == ContentAlignment.TopLeft))
                    {

                        // element is ok, if no needle is paired with element
                        for (int xx = 0; (xx < sizeKe.Width) && ((x2 + xx + keGap.Width) < allRasters.Count); xx++)
                        {
                            if (x2 + xx + keGap.Width >= 0)
                            {
                                if (!(element[cy][x2 + xx + keGap.Width] && allRasters[x2 + xx + keGap.Width]))
                                {
                                    isOk = false;
                                }

                                if ((element[cy][x2 + xx + keGap.Width] || allRasters[x2 + xx + keGap.Width]))
                                {
                                    isOverlapped = false;
                                }
                            }
                            else
                            {
                                isOk = false;
                            }
                        }
                    }
                    // Bands past endY are rejected whatever their coverage.
                    if (y >= endY + sizeKe.Height)
                    {
                        isOk = false;
                    }

                    // A rejected slot clears its columns in allRasters, so it stays rejected for
                    // the rest of the band. If the slot was touched but not fully covered, its
                    // start and the band's first row are added once to overlaidPositions, and its
                    // start goes into overlappedTemp for the mask step.
                    if (!isOk)
                    {
                        // reserve needle
                        if ((alignment == ContentAlignment.BottomRight) || (alignment == ContentAlignment.TopRight))
                        {
                            for (int xx = 0; (xx < sizeKe.Width) && ((x2 + xx) < allRasters.Count); xx++)
                            {
                                if (x2 + xx >= 0)
                                {
                                    allRasters[x2 + xx] = false;
                                }
                            }

                            if (!isOverlapped)
                            {
                                if (!overlappedTemp.Contains(x2))
                                {
                                    overlappedTemp.Add(x2);
                                }

                                Position<int> pos = new Position<int>(x2, cy2);
                                if (!overlaidPositions.Contains(pos))
                                {
                                    overlaidPositions.Add(pos);
                                }
                            }

                        }

                        if ((alignment == ContentAlignment.BottomLeft) || (alignment == ContentAlignment.TopLeft))
                        {
                            // Left alignment clears the columns from the gap width up to the
                            // pitch, which are the same columns it tested.
                            for (int xx = keGap.Width; (xx < dataElementSize.Width) && ((x2 + xx) < allRasters.Count); xx++)
                            {
                                if (x2 + xx >= 0)
                                {
                                    allRasters[x2 + xx] = false;
                                }
                            }

                            if (!isOverlapped)
                            {
                                if (!overlappedTemp.Contains(x2 + keGap.Width))
                                {
                                    overlappedTemp.Add(x2 + keGap.Width);
                                }

                                Position<int> pos = new Position<int>(x2 + keGap.Width, cy2);
                                if (!overlaidPositions.Contains(pos))
                                {
                                    overlaidPositions.Add(pos);
                                }
                            }
                        }
                    }
                    x2 += dataElementSize.Width;
                }

                // After the band's last row, each run of surviving columns becomes one output span
                // under cy2, with its count reduced by width-1 so it covers the columns where kept
                // elements begin. Example: width 3 and gap 1 make each run 3 long, giving a
                // one-column span. With gap 0, two kept slots at 5..10 give (5,4), covering starts
                // 5 and 8.
                if (cy == sizeKe.Height - 1)
                {
                    var st = allRasters[0];
                    int start3 = 0;
                    int count = 0;
                    // st is the value of the current run. A false-to-true change opens a run at i,
                    // and a true-to-false change emits the open run. A run still open at the row's
                    // end is emitted after the loop.
                    for (int i = 0; i < allRasters.Length; i++)
                    {
                        if (st == allRasters[i])
                        {
                            count++;
                        }
                        else
                        {
                            if (st)
                            {
                                if (!returnValue.ContainsKey(cy2))
                                {
                                    returnValue[cy2] = new List<PhxSpan<int>>();
                                }
                                SpanRenderer.InsertInSpan(returnValue[cy2], new PhxSpan<int>(start3, count - (sizeKe.Width - 1)));
                            }
                            else
                            {
                                start3 = i;
                                count = 1;
                            }

                            st = allRasters[i];
                        }
                    }

                    if (st)
                    {
                        if (!returnValue.ContainsKey(cy2))
                        {
                            returnValue[cy2] = new List<PhxSpan<int>>();
                        }
                        SpanRenderer.InsertInSpan(returnValue[cy2], new PhxSpan<int>(start3, count - (sizeKe.Width - 1)));
                    }
                }

                if (cy == sizeKe.Height - 1)
                {
                    // Each partly covered slot, taken in order of its start, gets a
                    // height-by-width mask copied from the band's element bits, with cells outside
                    // the row set to false. The mask is stored under the slot start and cy2,
                    // replacing any earlier mask at that key. The list is then cleared for the
                    // next band.
                    if (overlappedTemp.Count > 0)
                    {
                        overlappedTemp.Sort();
                        foreach (var x in overlappedTemp)
                        {
                            bool[,] maskKe = new bool[sizeKe.Height, sizeKe.Width];
                            for (int yMask = 0; yMask < sizeKe.Height; yMask++)
                            {
                                for (int xMask = 0; xMask < sizeKe.Width && (x + xMask) < element[yMask].Count; xMask++)
                                {
                                    if (x + xMask >= 0 && x + xMask < element[yMask].Count)
                                    {
                                        maskKe[yMask, xMask] = element[yMask][(x + xMask)];
                                    }
                                    else
                                    {
                                        maskKe[yMask, xMask] = false;
                                    }
                                }
                            }

                            overlaidPositionsWithMask[new Position<int>(x, cy2)] = maskKe;
                        }

                        overlappedTemp.Clear();
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Normalizies the graspers.
        /// </summary>
        /// <param name="graspers">The graspers.</param>
        /// <param name="sizeOfDrawingElement">Size of the drawing element.</param>
        /// <param name="restX">The rest X.</param>
        /// <param name="restY">The rest Y.</param>
        public static void NormalizeGraspers(Position<int>[] graspers, Dimension<int> sizeOfDrawingElement, out int restX, out int restY)
        {
            // restX and restY are the first grasper's position modulo the element size, and both
            // are 0 for a 1-by-1 element. The array needs at least one grasper, and both sizes
            // must be nonzero.
            restX = graspers[0].X % sizeOfDrawingElement.Width;
            restY = graspers[0].Y % sizeOfDrawingElement.Height;

            if (sizeOfDrawingElement.Height > 1 || sizeOfDrawingElement.Width > 1)
            {
                // Each grasper is rewritten in place to element-grid coordinates by removing the
                // remainder and dividing by the size. Example: width 4 and first X 10 give restX
                // 2, and a grasper at X 14 becomes 3. Division truncates toward zero.
                for (int i = 0; i < graspers.GetLength(0); i++)
                {
                    graspers[i].X = (graspers[i].X - restX) / sizeOfDrawingElement.Width;
                    graspers[i].Y = (graspers[i].Y - restY) / sizeOfDrawingElement.Height;
                }
            }
        }

        /// <summary>
        /// Strechings the pixels for elements.
        /// </summary>
        /// <param name="pixelSpans">The pixel spans.</param>
        /// <param name="sizeOfDrawingElement">Size of the drawing element.</param>
        /// <param name="restX">The rest X.</param>
        /// <param name="restY">The rest Y.</param>
        /// <returns></returns>
        public static Dictionary<int, List<PhxSpan<int>>> StrechingPixelsForElements(Dictionary<int, List<PhxSpan<int>>> pixelSpans, Dimension<int> sizeOfDrawingElement, int restX, int restY)
        {
            // This reverses the grid conversion. A grid span (Start,Count) becomes pixel start
            // Start*width+restX with count Count*width-(width-1), and row k becomes
            // k*height+restY. Example: width 4, restX 2 and span (3,2) give (14,5), covering
            // element starts 14 and 18. For a 1-by-1 element the input map itself is returned.
            if (sizeOfDrawingElement.Height > 1 || sizeOfDrawingElement.Width > 1)
            {
                Dictionary<int, List<PhxSpan<int>>> strechedLines = new Dictionary<int, List<PhxSpan<int>>>();
                foreach (var currItem in pixelSpans.Keys)
                {
                    List<PhxSpan<int>> spans = new List<PhxSpan<int>>();
                    foreach (var span in pixelSpans[currItem])
                    {
                        spans.Add(new PhxSpan<int>(span.Start * sizeOfDrawingElement.Width + restX, span.Count * sizeOfDrawingElement.Width - (sizeOfDrawingElement.Width - 1)));
                    }
                    strechedLines[currItem * sizeOfDrawingElement.Height + restY] = spans;
                }

                pixelSpans = strechedLines;
            }

            return pixelSpans;
        }

        /// <summary>
        /// True for positions from Start up to and including Start+Count, one past the last column.
        /// For example, span (2,3) contains 5.
        /// </summary>
        private static bool IsInSpan(PhxSpan<int> span, int posToCheck)
        {
            return (span.Start <= posToCheck && !(posToCheck > (span.Start + span.Count)));
        }

        /// <summary>
        /// True when spanToCheck lies within span, comparing their exclusive ends.
        /// </summary>
        private static bool IsInSpan(PhxSpan<int> span, PhxSpan<int> spanToCheck)
        {
            return (span.Start <= spanToCheck.Start && !((spanToCheck.Start + spanToCheck.Count) > span.Start + span.Count));
        }

        /// <summary>
        /// True only when there is space between the spans; a span ending exactly where the other
        /// starts counts as not out.
        /// </summary>
        private static bool IsOutOfSpan(PhxSpan<int> span, PhxSpan<int> spanToCheck)
        {
            return (span.Start > spanToCheck.Start + spanToCheck.Count || spanToCheck.Start > span.Start + span.Count);
        }


    }
}
