/*
 * Models a rectangle defined by two graspers and rasterizes it into spans keyed by row. The
 * options (square, start point, parity, knitting element size) are applied twice: AddGrasper,
 * AddTemporaryGrasper and MoveGrasper snap incoming positions through
 * CalculatePositionAccordingOptions, and RenderDrawing reworks the two corners again before
 * emitting spans. RenderDrawing normalizes the corners to outer bounds, derives inner bounds from
 * the thickness settings, then renders full rows or left and right bands one element row at a
 * time. The IsSquare setter and CalculatePositionAccordingOptions share oldGraspers and
 * doRestoreRectangle, which decide whether turning square mode off restores the earlier corners.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Native.Drawing;

namespace Phx.Components.Business.Drawing
{
    /// <summary>The rectangle.</summary>
    public sealed class DrawingRectangle : DrawingRasterer
    {
        /// <summary>
        ///   An array of <c>Position&lt;int&gt;</c> (2) containing last valid edges of the rectangle.
        /// </summary>
        private readonly Position<int>[] oldGraspers = new Position<int>[2];

        /// <summary>
        /// Gates the timing block after the fill loops; the switch is looked up by the name
        /// "DrawingRectangle".
        /// </summary>
        private static readonly BooleanSwitch TraceSwitch =
            new BooleanSwitch("DrawingRectangle", string.Empty);

        /// <summary>The do restore rectangle.</summary>
        private bool doRestoreRectangle = true;

        /// <summary>The is filled.</summary>
        private bool isFilled = true;

        /// <summary>Gets a value indicating whether the drawing always has a fixed number of graspers.</summary>
        public override bool HasFixedNumberOfGraspers => true;

        /// <summary>Filled rectangle</summary>
        [Description("Filled rectangle")]
        [Category("Other")]
        public bool IsFilled
        {
            get => isFilled;

            set
            {
                if (isFilled != value)
                {
                    isFilled = value;
                    // Notification only fires on a real change, so assigning the current value
                    // again raises nothing; the other setters in this class follow the same
                    // pattern with their own DrawingProperty id.
                    OnChanged(DrawingProperty.DrawingRectangleIsFilled);
                }
            }
        }

        /// <summary>The is show center.</summary>
        private bool isShowCenter = true;

        /// <summary>Shown center</summary>
        [Description("Shown center")]
        [Category("Other")]
        public bool IsShowCenter
        {
            get => isShowCenter;

            set
            {
                if (isShowCenter != value)
                {
                    isShowCenter = value;
                    OnChanged(DrawingProperty.DrawingRectangleShowCenter);
                }
            }
        }

        /// <summary>The is square.</summary>
        private bool isSquare;

        /// <summary>Square considering the density</summary>
        [Description("Square considering the density")]
        [Category("Other")]
        public bool IsSquare
        {
            get => isSquare;
            set
            {
                if (isSquare != value)
                {
                    isSquare = value;
                    // With fewer than two graspers there is no corner to adjust, so only the flag
                    // changes and the change event fires.
                    if (graspers.Count > 1)
                    {
                        if (isSquare)
                        {
                            // Both corners are saved before squaring so that switching square mode
                            // off can put them back.
                            oldGraspers[0] = this[0];
                            oldGraspers[1] = this[1];
                            // Grasper 0 stays fixed and only grasper 1 is replaced by the counter
                            // corner computed from both corners.
                            Position<int> newEnd = CalculateCounterCornerOfSquare(
                                    this[0],
                                    this[1]);
                            MoveGrasper(1, ref newEnd);
                            // Set after the move because CalculatePositionAccordingOptions clears
                            // this flag whenever it squares a position. Corners are therefore
                            // restored only if no square-adjusted move happened after square mode
                            // was switched on.
                            doRestoreRectangle = true;
                        }

                        else if (doRestoreRectangle)
                        {
                            // Restored corners go back through MoveGrasper, so parity and element
                            // snapping are applied again, this time with isSquare already false.
                            MoveGrasper(0, ref oldGraspers[0]);
                            MoveGrasper(1, ref oldGraspers[1]);
                        }
                    }

                    OnChanged(DrawingProperty.DrawingRectangleIsSquare);
                }
            }
        }

        /// <summary>
        /// When true, RenderDrawing takes its thickness from ThicknessElementX and
        /// ThicknessElementY instead of Thickness, and skips the YFactor-based pusher calculation.
        /// </summary>
        private bool isThicknessElementUsing = false;
        [Category("Thickness")]
        public bool IsThicknessElementUsed
        {
            get => isThicknessElementUsing;
            set
            {
                if (isThicknessElementUsing != value)
                {
                    isThicknessElementUsing = value;
                    OnChanged(DrawingProperty.DrawingRectangleIsThicknessElementUsed);
                }
            }
        }


        /// <summary>The max graspers.</summary>
        public override int MaxGraspers => 2;

        /// <summary>
        /// In Center mode grasper 0 is treated as the center, and RenderDrawing mirrors grasper 1
        /// across it to find the start corner.
        /// </summary>
        private StartpointType startOn;

        /// <summary>Choose Startpoint. (Corner/Center)</summary>
        [Description("Choose Startpoint. (Corner/Center)")]
        [Category("Other")]
        public StartpointType StartOn
        {
            get => startOn;
            set
            {
                if (startOn != value)
                {
                    startOn = value;
                    OnChanged(DrawingProperty.DrawingRectangleStartOn);
                }
            }
        }

        /// <summary>
        /// Default of 1 means no extra thickness; values above 1 only matter while
        /// IsThicknessElementUsed is true.
        /// </summary>
        private int thicknessElementX = 1;

        /// <summary>Gets or sets the thickness in drawing elements in x direction.</summary>
        [Category("Thickness")]
        public int ThicknessElementX
        {
            get => thicknessElementX;
            set
            {
                if (thicknessElementX != value)
                {
                    thicknessElementX = value;
                    OnChanged(DrawingProperty.DrawingRectangleThicknessElementX);
                }
            }
        }

        private int thicknessElementY = 1;

        /// <summary>Gets or sets the thickness in drawing elements in y direction.</summary>
        [Category("Thickness")]
        public int ThicknessElementY
        {
            get => thicknessElementY;
            set
            {
                if (thicknessElementY != value)
                {
                    thicknessElementY = value;
                    OnChanged(DrawingProperty.DrawingRectangleThicknessElementY);
                }
            }
        }

        /// <summary>Gets the render drawing.</summary>
        protected override Dictionary<int, List<PhxSpan<int>>> RenderDrawing
        {
            get
            {
                Dictionary<int, List<PhxSpan<int>>> pixelSpans = new Dictionary<int, List<PhxSpan<int>>>();
                // In knitting element mode, all stepping and snapping below works in units of the
                // drawing element size; in any other mode both sizes are 1 pixel.
                ushort widthToUse = RasterMode == RasterType.Knittingelement ? WidthOfDrawingElement : (ushort)1;
                ushort heightToUse = RasterMode == RasterType.Knittingelement ? HeightOfDrawingElement : (ushort)1;

                // In single-hit-point mode only grasper 0 is rendered, whatever the grasper count.
                if (UseStartPointAsSingleHitPoint)
                {
                    if (graspers.Count > 0)
                    {
                        SpanRenderer span = new SpanRenderer(graspers[0], graspers[0], pixelSpans);
                        span.Render(graspers[0].X, graspers[0].Y);
                    }

                    SetMostLeftTopRightBottomValuesSimple(pixelSpans, widthToUse, heightToUse);

                    return pixelSpans;
                }

                // Two graspers is the full rectangle path. One grasper falls through to the
                // single-pixel case below, and zero graspers gives an empty result.
                if (Count == 2)
                {
                    // Zero thickness returns an empty dictionary, without updating the bounding
                    // values.
                    if (Thickness == 0)
                    {
                        return pixelSpans;
                    }

                    if (widthToUse == 0 || heightToUse == 0)
                    {
                        return pixelSpans;
                    }

                    // All corner adjustments below are applied to this array, not to the graspers
                    // collection.
                    Position<int>[] spPositions = graspers.ToArray();

                    // Mirroring example: center (10,10) and corner (14,13) give a start of (6,7),
                    // so the rectangle spans X 6..14 and Y 7..13.
                    if (startOn == StartpointType.Center)
                    {
                        // Handle start on center
                        spPositions[0].X -= spPositions[1].X - spPositions[0].X;
                        spPositions[0].Y -= spPositions[1].Y - spPositions[0].Y;
                        // Without square mode, or with equal parity modes, each OnlyEven axis is
                        // shifted independently by one step toward the end. In the example, X
                        // 6..14 (9 pixels) becomes 7..14 (8 pixels).
                        if ((!IsSquare) || (ParityModeY == ParityModeX))
                        {
                            if (ParityModeX == Parity.OnlyEven)
                            {
                                spPositions[0].X += spPositions[1].X - spPositions[0].X < 0 ? -1 : 1;
                            }

                            if (ParityModeY == Parity.OnlyEven)
                            {
                                spPositions[0].Y += spPositions[1].Y - spPositions[0].Y < 0 ? -1 : 1;
                            }
                        }
                        else if (IsSquare)
                        {
                            // In square mode with differing parities, both axes are shifted
                            // together, and only when one axis is Undefined and the other
                            // OnlyEven, so both sides change equally.
                            if (ParityModeX == Parity.Undefined)
                            {
                                if (ParityModeY == Parity.OnlyEven)
                                {
                                    spPositions[0].Y += spPositions[1].Y - spPositions[0].Y < 0 ? -1 : 1;
                                    spPositions[0].X += spPositions[1].X - spPositions[0].X < 0 ? -1 : 1;
                                }
                            }
                            else if (ParityModeY == Parity.Undefined)
                            {
                                if (ParityModeX == Parity.OnlyEven)
                                {
                                    spPositions[0].X += spPositions[1].X - spPositions[0].X < 0 ? -1 : 1;
                                    spPositions[0].Y += spPositions[1].Y - spPositions[0].Y < 0 ? -1 : 1;
                                }
                            }

                        }
                    }

                    // The start is shifted by the element size minus one, depending on direction;
                    // for example TopLeft with an element width of 4 adds 3 to the start X.
                    // TopRight applies no shift.
                    switch (DrawingDirection)
                    {
                        case ContentAlignment.TopLeft:
                            spPositions[0].X += WidthOfDrawingElement - 1;
                            break;
                        case ContentAlignment.BottomLeft:
                            spPositions[0].X += WidthOfDrawingElement - 1;
                            spPositions[0].Y += HeightOfDrawingElement - 1;
                            break;
                        case ContentAlignment.BottomRight:
                            spPositions[0].Y += HeightOfDrawingElement - 1;
                            break;
                        case ContentAlignment.TopRight:
                            break;
                    }

                    // Signed extents after all adjustments; they are negative when the end corner
                    // lies left of or above the start.
                    int widthPos = spPositions[1].X - spPositions[0].X;
                    int heightPos = spPositions[1].Y - spPositions[0].Y;
                    // True when either extent is odd; it is passed to RenderSymmetricQuadrant for
                    // the center marker.
                    bool isNotEmpty = widthPos % 2 != 0 || heightPos % 2 != 0;

                    if (widthToUse == 0)
                    {
                        widthToUse = 1;
                    }

                    if (heightToUse == 0)
                    {
                        heightToUse = 1;
                    }

                    // The renderer writes its spans straight into pixelSpans, which is the
                    // dictionary that gets returned.
                    SpanRenderer span = new SpanRenderer(spPositions[0], spPositions[1], pixelSpans);

                    if (isShowCenter)
                    {
                        if (widthToUse == 1 && heightToUse == 1)
                        {
                            // For 1x1 elements the center marking is delegated entirely to
                            // RenderSymmetricQuadrant.
                            span.RenderSymmetricQuadrant(0, 0, isNotEmpty);
                        }
                        else if (widthToUse > 1 || heightToUse > 1)
                        {
                            // The center is computed from the stored graspers, not from the
                            // adjusted corners. Example: X 0..12 with element width 4 gives 12/4+1
                            // = 4 elements, which is even, so x1 = 0+(4-2)/2*4 = 4 and x2 = 8, the
                            // two middle elements. X 0..8 gives 3 elements, so x1 = x2 = 4.
                            int x1 = graspers[0].X;
                            int x2;
                            int y1 = graspers[0].Y;
                            int y2;
                            int width = (graspers[1].X - graspers[0].X) / widthToUse;
                            int height = (graspers[1].Y - graspers[0].Y) / heightToUse;
                            width++;
                            height++;

                            if (width % 2 == 0)
                            {
                                x1 += (width - 2) / 2 * widthToUse;
                                x2 = x1 + widthToUse;
                            }
                            else
                            {
                                x1 += width / 2 * widthToUse;
                                x2 = x1;
                            }

                            if (height % 2 == 0)
                            {
                                y1 += (height - 2) / 2 * heightToUse;
                                y2 = y1 + heightToUse;
                            }
                            else
                            {
                                y1 += height / 2 * heightToUse;
                                y2 = y1;
                            }

                            // In Center mode a single pixel is drawn at grasper 0. Otherwise two
                            // spans are drawn, at rows y1 and y2, each starting at x1 with length
                            // x2-x1+1.
                            if (StartOn == StartpointType.Center)
                            {
                                span.Render(graspers[0].X, graspers[0].Y, 1);
                            }
                            else
                            {
                                span.Render(x1, y1, x2 - x1 + 1);
                                span.Render(x1, y2, x2 - x1 + 1);
                            }
                        }
                    }

                    // Bounds are normalized to min and max. Inner bounds start equal to the outer
                    // ones, which gives a one-element border when no thickness is applied.
                    int left = Math.Min(spPositions[0].X, spPositions[1].X);
                    int right = Math.Max(spPositions[0].X, spPositions[1].X);
                    int top = Math.Min(spPositions[0].Y, spPositions[1].Y);
                    int bottom = Math.Max(spPositions[0].Y, spPositions[1].Y);
                    int leftInner = left;
                    int rightInner = right;
                    int topInner = top;
                    int bottomInner = bottom;

                    // For a negative extent, C# % yields a remainder of zero or less, so
                    // subtracting it shifts the horizontal bounds to the right. Example: widthPos
                    // -10 with width 4 gives -2, so all four X bounds move right by 2.
                    if (widthPos < 0)
                    {
                        left -= widthPos % widthToUse;
                        right -= widthPos % widthToUse;
                        leftInner -= widthPos % widthToUse;
                        rightInner -= widthPos % widthToUse;
                    }

                    if (heightPos < 0)
                    {
                        top -= heightPos % heightToUse;
                        bottom -= heightPos % heightToUse;
                        topInner -= heightPos % heightToUse;
                        bottomInner -= heightPos % heightToUse;
                    }

                    // Thickness is applied only when the active setting exceeds 1: Thickness in
                    // plain mode, or either element thickness in element mode.
                    if ((Thickness > 1 && !IsThicknessElementUsed) || ((ThicknessElementX > 1 || ThicknessElementY > 1) && IsThicknessElementUsed))
                    {
                        // calculate pusher with relative Thickness (in compare to 100% density).
                        int pusherX;
                        int pusherY;
                        int thicknessX = IsThicknessElementUsed ? ThicknessElementX : Thickness;
                        int thicknessY = IsThicknessElementUsed ? ThicknessElementY : Thickness;

                        // Auto and HorizontalFixWidth always derive the vertical push from the
                        // horizontal thickness. Other modes except Vertical do the same only when
                        // YFactor is at least 1. Vertical, and the remaining modes with YFactor
                        // below 1, derive the horizontal push from the vertical thickness instead.
                        bool usePushForThicknessToKeepQuad = false;
                        // calculate Thickness by pusher:
                        if (ThicknessMode == ThicknessMode.Auto || ThicknessMode == ThicknessMode.HorizontalFixWidth)
                        {
                            usePushForThicknessToKeepQuad = true;
                        }
                        else if (ThicknessMode != ThicknessMode.Vertical)
                        {
                            if (YFactor >= 1)
                            {
                                usePushForThicknessToKeepQuad = true;
                            }
                        }
                        
                        if (!IsThicknessElementUsed)
                        {
                            if (usePushForThicknessToKeepQuad)
                            {
                                int thicknessXInPx = thicknessX * widthToUse;
                                // A pusher is the distance in pixels from the first pixel of the
                                // first element to the first pixel of the last element, plus one.
                                // Example with thickness 3 and width 4: 12 pixels, so pushX =
                                // 12-4+1 = 9. With 1x1 elements and YFactor 1.5: (int)4.5 = 4, so
                                // pushY = (4-1)+1 = 4.
                                int pushY = ((int)(thicknessXInPx * YFactor) / heightToUse - 1) * heightToUse + 1;
                                int pushX = thicknessXInPx - widthToUse + 1;
                                // The derived push is floored at 1, so a small YFactor cannot
                                // produce a zero or negative band.
                                pusherY = pushY > 0 ? pushY : 1;
                                pusherX = pushX;
                            }
                            else
                            {
                                int thicknessYInPx = thicknessY * heightToUse;
                                int pushX = ((int)(thicknessYInPx / YFactor) / widthToUse - 1) * widthToUse + 1;
                                int pushY = thicknessYInPx - heightToUse + 1;
                                pusherX = pushX > 0 ? pushX : 1;
                                pusherY = pushY;
                            }
                        }
                        else
                        {
                            // Element thickness uses the same formula on each axis independently,
                            // with no YFactor scaling.
                            pusherX = thicknessX * widthToUse - widthToUse + 1;
                            pusherY = thicknessY * heightToUse - heightToUse + 1;
                        }

                        // update bounding edges
                        if (ThicknessAdjustment == Adjustment.Centered)
                        { // fill until end (use all 'area')
                            // Centered splits the band around the original edge. pusherX 9 with
                            // width 4 gives 9/4+1 = 3 elements: the inner bound moves in by 4 and
                            // the outer bound moves out by 4. With 4 elements it moves in by 8 and
                            // out by 4, so an even count puts the extra element inside.
                            var widthInPx = widthToUse == 0 ? 0 : pusherX / widthToUse + 1;
                            var heightInPx = heightToUse == 0 ? 0 : pusherY / heightToUse + 1;
                            var shiftWidth = (widthInPx / 2) * widthToUse;
                            var shiftReverseWidth = ((widthInPx - 1) / 2) * widthToUse;
                            var shiftHeiht = (heightInPx / 2) * heightToUse;
                            var shiftReverseHeiht = ((heightInPx - 1) / 2) * heightToUse;
                            leftInner += shiftWidth;
                            rightInner -= shiftWidth;
                            topInner += shiftHeiht;
                            bottomInner -= shiftHeiht;
                            left -= shiftReverseWidth;
                            right += shiftReverseWidth;

                            top -= shiftReverseHeiht;
                            bottom += shiftReverseHeiht;
                        }
                        else if (ThicknessAdjustment == Adjustment.Inward)
                        {
                            // Inward keeps the outer edges and moves the inner edges by pusher-1;
                            // for example pusherX 9 moves the inner left bound 8 pixels right.
                            leftInner += pusherX - 1;
                            rightInner -= pusherX - 1;
                            topInner += pusherY - 1;
                            bottomInner -= pusherY - 1;
                            // Clamping stops the horizontal inner bounds from passing the opposite
                            // outer edge when the band is wider than the rectangle.
                            leftInner = Math.Min(leftInner, right);
                            rightInner = Math.Max(rightInner, left);
                        }
                        else if (ThicknessAdjustment == Adjustment.Outward)
                        { // also fill whole area, but expand outer edge because we change only outer pos.
                            // Outward keeps the inner edges and grows the outer edges by pusher-1.
                            left -= pusherX - 1;                            
                            right += pusherX - 1;
                            top -= pusherY - 1;
                            bottom += pusherY - 1;
                        }


                    }

                    // Squaring is enforced here only when YFactor is exactly 1. The shorter side
                    // is stretched to the longer one: TopRight and TopLeft keep the top edge, the
                    // bottom directions keep the bottom edge, TopRight and BottomRight keep the
                    // left edge, and the left directions keep the right edge.
                    if (isSquare)
                    {
                        if (YFactor.Equals(1d))
                        {
                            int side = Math.Max(right - left, bottom - top);

                            switch(DrawingDirection)
                            {

                                case ContentAlignment.TopRight:
                                    bottom = top + side;
                                    right = left + side;
                                    break;
                                case ContentAlignment.TopLeft:
                                    bottom = top + side;
                                    left = right - side;
                                    break;
                                case ContentAlignment.BottomLeft:
                                    top = bottom - side;
                                    left = right - side;
                                    break;
                                case ContentAlignment.BottomRight:
                                    top = bottom - side;
                                    right = left + side;
                                    break;
                            }
                        }
                    }

                    // Rows are stepped by the element height, so each element row gets a single
                    // span row. Example: top 0, bottom 8, height 4 renders rows 0, 4 and 8.
                    int yOffset = heightToUse;
                    // The count is rebuilt on every render by adding (extent)/width+1 elements for
                    // each rendered span.
                    CountOfDrawingElements = 0;

                    if (isFilled)
                    {
                        Stopwatch sw = new Stopwatch();
                        sw.Start();
                        for (int i = top; i <= bottom; i += yOffset)
                        {
                            span.Render(left, i, right - left + 1);
                            CountOfDrawingElements += (right - left) / widthToUse + 1;
                        }

                        sw.Stop();
                        if (TraceSwitch.Enabled)
                        {
                            TimeSpan time = sw.Elapsed;
                            int w = Math.Max(spPositions[0].X, spPositions[1].X) - Math.Min(spPositions[0].X, spPositions[1].X);
                            int h = Math.Max(spPositions[0].Y, spPositions[1].Y) - Math.Min(spPositions[0].Y, spPositions[1].Y);
                            string.Format(
                                "Rendering Rectangle, filled: w:{0}, h:{1} time(ms):{2}",
                                w,
                                h,
                                time.TotalMilliseconds);
                        }
                    }
                    else
                    {
                        Stopwatch sw = new Stopwatch();
                        sw.Start();
                        // When the signed width is not a multiple of the element width, the
                        // remainder lengthens full rows and shifts the start of the right band. It
                        // can be negative.
                        int correctionValue = 0;
                        if (widthPos % widthToUse != 0)
                        {
                            correctionValue = widthPos % widthToUse;
                        }

                        for (int i = top; i <= bottom; i += yOffset)
                        {
                            // Rows at or outside the inner top and bottom bounds are drawn in
                            // full; the rows between get only a left band (left..leftInner) and a
                            // right band (rightInner..right). Without thickness the bands are one
                            // pixel wide.
                            if (i <= topInner || i >= bottomInner)
                            {
                                span.Render(left, i, right - left + 1 + correctionValue);
                                CountOfDrawingElements += (right - left) / widthToUse + 1;
                            }
                            else
                            {
                                span.Render(left, i, leftInner - left + 1);
                                span.Render(rightInner + correctionValue, i, right - rightInner + 1);
                                CountOfDrawingElements += (leftInner - left) / widthToUse + 1;
                                CountOfDrawingElements += (right - rightInner) / widthToUse + 1;
                            }
                        }

                        if (TraceSwitch.Enabled)
                        {
                            TimeSpan time = sw.Elapsed;
                            int w = Math.Max(spPositions[0].X, spPositions[1].X) - Math.Min(spPositions[0].X, spPositions[1].X);
                            int h = Math.Max(spPositions[0].Y, spPositions[1].Y) - Math.Min(spPositions[0].Y, spPositions[1].Y);
                            string.Format(
                                "Rendering Rectangle, not filled: w:{0}, h:{1} time(ms):{2}",
                                w,
                                h,
                                time.TotalMilliseconds);
                        }
                    }

                    // Half gauge post-processing runs on the finished spans whenever either axis
                    // is Variable.
                    if (HalfGaugeColumns == HalfGaugeType.Variable || HalfGaugeRows == HalfGaugeType.Variable)
                    {
                        CalculateHalfGauge(ref pixelSpans);
                    }

                    // Bounding values are set from the final spans, after any half gauge changes.
                    SetMostLeftTopRightBottomValuesSimple(pixelSpans, widthToUse, heightToUse);

                    return pixelSpans;
                }

                // A single grasper renders as one pixel at its position, keyed by its row.
                if (Count == 1)
                {
                    // Only end point pressed (first miss).
                    List<PhxSpan<int>> spans = new List<PhxSpan<int>>
                    {
                        new PhxSpan<int>(graspers[0].X, 1)
                    };
                    pixelSpans.Add(graspers[0].Y, spans);
                }

                SetMostLeftTopRightBottomValuesSimple(pixelSpans, widthToUse, heightToUse);

                return pixelSpans;
            }
        }

        /// <summary>Gets the type of the edging mode.</summary>
        public override EdgingType EdgingMode
        {
            // Edging is always Overlaid, and the setter ignores any assignment.
            get => EdgingType.Overlaid;

            set
            {
            }
        }

        /// <summary>Add a position to the list.</summary>
        /// <param name="position">The position.</param>
        /// <returns><em>true</em> if more graspers are needed.</returns>
        public override bool AddGrasper(ref Position<int> position)
        {
            // The position is snapped against grasper 0 before the base adds it, and the ref
            // parameter hands the snapped value back to the caller.
            position = CalculatePositionAccordingOptions(position, 0);
            return base.AddGrasper(ref position);
        }

        /// <summary>Adds a grasper in temporary mode.</summary>
        /// <param name="position">The position.</param>
        /// <returns>Returns <em>true</em> if more graspers are needed.</returns>
        public override bool AddTemporaryGrasper(ref Position<int> position)
        {
            position = CalculatePositionAccordingOptions(position, 0);
            return base.AddTemporaryGrasper(ref position);
        }

        /// <summary>
        ///   Moves a grasper to another position.
        /// </summary>
        /// <param name="grasperIndex">The index of the grasper to move.</param>
        /// <param name="position">The new position.</param>
        /// <param name="doSuppressChangeEvent">
        ///   - true: Suppress change tracking DrawingProperty.GraspersChanging (for better performance)
        /// </param>
        /// <returns>True if the position was moved.</returns>
        public override bool MoveGrasper(int grasperIndex, ref Position<int> position, bool doSuppressChangeEvent)
        {
            // Moving grasper 0 uses grasper 1 as the reference; any other index uses the grasper
            // before it, so moving grasper 1 is measured from grasper 0.
            int originIndex = grasperIndex == 0 ? 1 : grasperIndex - 1;
            position = this.CalculatePositionAccordingOptions(position, originIndex);
            return base.MoveGrasper(grasperIndex, ref position, doSuppressChangeEvent);
        }

        /// <summary>Resets all settings to default.</summary>
        internal override void LoadDefaultSettings()
        {
            // Resetting goes through the property setters, so change events fire, and setting
            // IsSquare to false can restore the saved corners.
            StartOn = StartpointType.Corner;
            IsSquare = false;
            ResetRasterValues();
        }

        /// <summary>
        /// Adjusts a candidate position relative to the grasper at originIndex, and does so only
        /// when both graspers exist. Element snapping is always measured from grasper 0.
        /// </summary>
        private Position<int> CalculatePositionAccordingOptions(Position<int> position, int originIndex)
        {
            #region Rectangle Options: CalculateNewCoordinates

            // Calculate new coordinates
            if (Count == 2)
            {
                if (startOn == StartpointType.Corner)
                {
                    // Parity correction applies only in Corner mode, and is skipped for a square
                    // whose axes have opposite parities (one OnlyEven, the other OnlyOdd).
                    if (!(isSquare && ParityModeX == Parity.OnlyEven && ParityModeY == Parity.OnlyOdd || isSquare && ParityModeY == Parity.OnlyEven && ParityModeX == Parity.OnlyOdd))
                    {
                        position = CalculatePositionWithParity(this[originIndex], position);
                    }
                }
                if (isSquare)
                {
                    // Any square-adjusted position clears the restore flag, so switching square
                    // mode off later keeps this shape.
                    doRestoreRectangle = false;
                    bool cornerIsReference = this.StartOn == StartpointType.Corner;
                    position = CalculateCounterCornerOfSquare(this[originIndex], position, cornerIsReference);
                }
            }

            // Snapping applies only to elements larger than 1x1; the sum test excludes the 1x1
            // case.
            if (Count >= 1 && RasterMode == RasterType.Knittingelement)
            {
                if (WidthOfDrawingElement >= 1 && HeightOfDrawingElement >= 1 && WidthOfDrawingElement + HeightOfDrawingElement > 2)
                {
                    // Positions snap toward grasper 0 on the element grid. Example: width 4 with
                    // grasper X 10 maps X 21 to 21-3 = 18, and X 3 maps to 3+3 = 6, because the
                    // remainder is negative on that side.
                    int restX = (position.X - this[0].X) % WidthOfDrawingElement;
                    int restY = (position.Y - this[0].Y) % HeightOfDrawingElement;

                    position.X -= restX;
                    position.Y -= restY;
                }
            }
            #endregion
            return position;
        }

        /// <summary>
        ///   Determines whether or not the drawing element has settings that can be reset.
        /// </summary>
        /// <returns>Returns true of the settings can be reset.</returns>
        public override bool CanResetSettings()
        {
            // Settings count as resettable if square mode is on, the start point is not Corner, or
            // the base reports its own settings.
            return this.IsSquare || this.StartOn != StartpointType.Corner || base.CanResetSettings();
        }
    }
}
