/*
 * Turns an ordered list of grasper positions into per-row pixel spans for an open or closed
 * polyline or a filled polygon, and adjusts positions as graspers are added, previewed or moved.
 * RenderDrawing renders each segment by line type into an ordered list of hit points. It then
 * optionally adds a closing segment and a fill, applies a dot/space pattern and half gauge, and
 * stretches the result to the drawing-element size. The same pass stores the segment endpoints,
 * the hit-point bounds, per-segment info text and the segment midpoints.
 * CreateGrasperBetweenGraspers later reads those midpoints, so it depends on an earlier render.
 * The add and move methods run the same pipeline on a position: raster magnetization, then angle
 * snapping, then parity. The pre-snapping position is kept in a field that the parity step reads.
 */
using Phx.Components.Data;
using Phx.Components.Native.Drawing;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

namespace Phx.Components.Business.Drawing
{
    /// <summary>
    /// Polygon for Drawingpad
    /// </summary>
    public sealed class DrawingPolygon : DrawingMultiGrasper
    {
        #region Private fields
        /// <summary>
        /// Backing field for LineType; it selects the segment renderer in RenderDrawing and turns
        /// on snapping in the add and move methods for the fixed kinds.
        /// </summary>
        private LineTypeKind lineType;
        /// <summary>
        /// Position after raster magnetization but before snapping and parity, stored by
        /// AddGrasper, AddTemporaryGrasper and MoveGrasper; CalculatePositionWithParity reads it
        /// for fixed line types, so it only holds the value from the latest of those calls.
        /// </summary>
        private Position<int> posBeforeCalculating;
        /// <summary>
        /// A value above zero makes the add and move methods snap the new position to an angle
        /// relative to a neighbouring grasper.
        /// </summary>
        private int snappingAngle;
        /// <summary>
        /// Newline-separated, numbered text from even-with-remainder rendering. It is cleared only
        /// when a render reaches segment rendering (two or more graspers and nonzero thickness), so
        /// other renders leave the previous text in place.
        /// </summary>
        private string infoText;
        #endregion

        #region Constructor
        public DrawingPolygon()
        {
            // These defaults match what LoadDefaultSettings restores for the adjustment, with no
            // parity constraint on either axis.
            ThicknessMode = ThicknessMode.Auto;
            ThicknessAdjustment = Adjustment.Centered;
            ParityModeX = Parity.Undefined;
            ParityModeY = Parity.Undefined;
        }
        #endregion

        #region Public properties
        [Description("Type of line")]
        [Category("Other")]
        public LineTypeKind LineType
        {
            get { return lineType; }
            set
            {
                // A change event is raised only on a real change, so setting the same value again
                // does not trigger a redraw.
                if (lineType != value)
                {
                    lineType = value;
                    OnChanged(DrawingProperty.DrawingPolygonLineType);
                }
            }
        }

        /// <summary>
        /// No change event. A null value makes the SteppingPreset line type fall through to plain
        /// rendering. In the add and move methods a default instance is substituted when it is
        /// null. A non-null value with an element larger than 1×1 also turns on element stretching.
        /// </summary>
        [Description("Stepping preset parameter")]
        [Category("Other")]
        public SteppingPresetParam SteppingPresetParameter { get; set; }

        [Description("Snapping Angle")]
        [Category("Other")]
        public int SnappingAngle
        {
            get { return snappingAngle; }
            set
            {
                // Raises a change event only when the angle really changes.
                if (snappingAngle != value)
                {
                    snappingAngle = value;
                    OnChanged(DrawingProperty.DrawingPolygonSnappingAngle);
                }
            }
        }

        /// <summary>
        /// Read-only view of the per-segment text built during the last full render.
        /// </summary>
        internal string InfoText => infoText;
        #endregion

        #region Base class overrides and overloads
        protected override Dictionary<int, List<LanvemexSpan<int>>> RenderDrawing
        {
            get
            {
                // In this mode only the first grasper is rendered, using itself as both line start
                // and end; with no graspers an empty map is returned.
                if (UseStartPointAsSingleHitPoint)
                {
                    var pixelSpans = new Dictionary<int, List<LanvemexSpan<int>>>();
                    if (graspers.Count > 0)
                    {
                        var spanRenderer = new SpanRenderer(graspers[0], graspers[0], pixelSpans);
                        spanRenderer.Render(graspers[0].X, graspers[0].Y);
                    }

                    return pixelSpans;
                }
                else
                {
                    var pixelSpans = new Dictionary<int, List<LanvemexSpan<int>>>();
                    // If there are less than 2 nodes, just draw as many single nodes as exist is this stage.
                    if (Count < 2)
                    {
                        if (Count == 1)
                        {
                            var spans = new List<LanvemexSpan<int>>() { new LanvemexSpan<int>(graspers[0].X, 1) };
                            pixelSpans.Add(graspers[0].Y, spans);
                        }
                        return pixelSpans;
                    }

                    // Returning here skips every later step, so SegementPixelPoints, the bounds,
                    // infoText and PotentialNewGraspers keep the values from the previous render.
                    if (Thickness == 0)
                    {
                        return pixelSpans;
                    }

                    // Rendering and NormalizeGraspers work on this array, while the midpoint
                    // computation at the end reads graspers directly.
                    var localNodes = graspers.ToArray();

                    // How to get the actual drawn lines/polygons
                    var spanRenderer = new SpanRenderer(
                        pixelSpans,
                        Thickness,
                        this.ThicknessMode)
                    {
                        ElementSize = new Dimension<int>(1, 1),
                        ThicknessAdjustment = ThicknessAdjustment
                    };

                    // Stay zero unless normalization runs; they then shift the stretched bounds
                    // and pixels.
                    int differenceX = 0;
                    int differenceY = 0;

                    // Stretching is needed for the knitting-element raster, or whenever a stepping
                    // preset is set and the drawing element is larger than one cell in either
                    // direction.
                    bool strechUeX = RasterMode == RasterType.Knittingelement;
                    if (SteppingPresetParameter != null)
                    {
                        if (this.SizeOfDrawingElement.Height > 1 || SizeOfDrawingElement.Width > 1)
                        {
                            strechUeX = true;
                        }
                    }
                    if (strechUeX)
                    {
                        DrawingElementHelper.NormalizeGraspers(localNodes, SizeOfDrawingElement, out differenceX, out differenceY);
                    }

                    // Set ThicknessMode
                    var thicknessMode = ThicknessMode.Horizontal;
                    // Copies the mode into a local; any value not listed keeps the Horizontal
                    // default.
                    switch (ThicknessMode)
                    {
                        case ThicknessMode.Horizontal: thicknessMode = ThicknessMode.Horizontal; break;
                        case ThicknessMode.Vertical: thicknessMode = ThicknessMode.Vertical; break;
                        case ThicknessMode.Auto: thicknessMode = ThicknessMode.Auto; break;
                        case ThicknessMode.Square: thicknessMode = ThicknessMode.Square; break;
                        case ThicknessMode.Circle: thicknessMode = ThicknessMode.Circle; break;
                    }

                    // After the loop this holds the last node, which the closing segment uses as
                    // its start; Count is at least 2 here, so index 1 exists.
                    var currentNode = localNodes[1];
                    var hitPoints = new List<Position<int>>();
                    // Counts rendered segments; after the loop it equals Count - 1, so the closing
                    // segment is labelled Count (four nodes give labels 1 to 3, then 4 for the
                    // closing line).
                    int index = 0;
                    List<Position<int>[]> lines = new List<Position<int>[]>();
                    infoText = string.Empty;
                    bool fixedLineNow = lineType == LineTypeKind.FixedStepping || lineType == LineTypeKind.Fixed45;
                    // Walks consecutive node pairs. Each renderer that receives hitPoints appends
                    // to it, and the fill and dot/space passes below depend on that sequence.
                    while (index + 1 < Count)
                    {
                        var startNode = localNodes[index];
                        currentNode = localNodes[index + 1];
                        if (fixedLineNow)
                        {
                            // With 1×1 elements the fixed renderer is used only when the two
                            // points pass ArePointsInFixedLineRelation; otherwise the segment
                            // falls back to plain in-order rendering.
                            if (this.SizeOfDrawingElement.Width == 1 && SizeOfDrawingElement.Height == 1)
                            {
                                if (ArePointsInFixedLineRelation(ref startNode, ref currentNode))
                                {
                                    SpanRenderer.RenderLineFixedInOrder(startNode, currentNode, ref hitPoints, thicknessMode, ThicknessAdjustment);
                                }
                                else
                                {
                                    SpanRenderer.RenderLineInOrder(startNode, currentNode, ref hitPoints, thicknessMode, ThicknessAdjustment);
                                }
                            }
                            else
                            {
                                // Separator goes only between entries, so the text never starts
                                // with a newline.
                                if (!string.IsNullOrEmpty(infoText))
                                {
                                    infoText += "\n";
                                }

                                // Larger elements use the even-with-remainder renderer, as the
                                // EvenWithRemainder type does; the segment from node 0 to node 1
                                // is prefixed "1.  ".
                                string addInfoText = $"{index+1}.  " + SpanRenderer.RenderLineEvenWithRemainderInOrder(startNode, currentNode, ref hitPoints, SizeOfDrawingElement, thicknessMode, ThicknessAdjustment);
                                infoText += addInfoText;
                            }
                        }
                        else if (lineType == LineTypeKind.SteppingPreset && SteppingPresetParameter != null)
                        {
                            // The parameter is assigned to the shared renderer instance before
                            // each segment.
                            spanRenderer.SteppingPresetParameter = SteppingPresetParameter;
                            if (IsFilled)
                            {
                                // Filled polygons need the outline in hitPoints for the fill step.
                                // The unfilled RenderLine call below gets no hitPoints list, so
                                // those segments are not visited by the dot/space pass.
                                spanRenderer.RenderLineInOrder(startNode, currentNode, thicknessMode, ref hitPoints);
                            }
                            else
                            {
                                spanRenderer.RenderLine(startNode, currentNode);
                            }
                        }
                        else if (LineType == LineTypeKind.EvenWithRemainder)
                        {
                            // Same labelled text format as the fixed branch with larger elements.
                            if (!string.IsNullOrEmpty(infoText))
                            {
                                infoText += "\n";
                            }
                            string addInfoText = $"{index + 1}.  " + SpanRenderer.RenderLineEvenWithRemainderInOrder(startNode, currentNode, ref hitPoints, SizeOfDrawingElement, thicknessMode, ThicknessAdjustment);
                            infoText += addInfoText;
                        }
                        else
                        {
                            // Default for all other line types: plain ordered rendering into
                            // hitPoints.
                            SpanRenderer.RenderLineInOrder(startNode, currentNode, ref hitPoints, thicknessMode, ThicknessAdjustment);
                        }
                        // Records each segment's endpoints converted to pixel coordinates for
                        // SegementPixelPoints.
                        lines.Add(new Position<int>[] { ConvertToPixelPositions(startNode), ConvertToPixelPositions(currentNode) });
                        index++;
                    }
                    
                    // Bei gefüllten Polygons oder bei geschlossenen Linien nochmal von Node n-1 zu Node 0
                    if (IsClosed || IsFilled)
                    {
                        // Closing segment runs from the last node back to node 0.
                        var startNode = currentNode;
                        currentNode = localNodes[0];
                        if (lineType == LineTypeKind.SteppingPreset && SteppingPresetParameter != null)
                        {
                            // With only two nodes the closing segment would retrace the single
                            // existing line, so it is skipped.
                            if (localNodes.Length > 2)
                            {
                                // Overwrite normal rendering (like in the other modes)
                                // to avoid double rendering of last line elements.
                                spanRenderer.RenderLine(startNode, currentNode, thicknessMode, ref hitPoints, true);
                            }
                        }   
                        else if (fixedLineNow)
                        {
                            if (this.SizeOfDrawingElement.Width == 1 && SizeOfDrawingElement.Height == 1)
                            {
                                // Same fixed-relation test as in the segment loop, applied to the
                                // closing segment.
                                if (ArePointsInFixedLineRelation(ref startNode, ref currentNode))
                                {
                                    SpanRenderer.RenderLineFixedInOrder(startNode, currentNode, ref hitPoints, thicknessMode, ThicknessAdjustment);
                                }
                                else
                                {
                                    SpanRenderer.RenderLineInOrder(startNode, currentNode, ref hitPoints, thicknessMode, ThicknessAdjustment);
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(infoText))
                                {
                                    infoText += "\n";
                                }

                                // index equals Count - 1 here, so the label is Count.
                                string addInfoText = $"{index + 1}.  " + SpanRenderer.RenderLineEvenWithRemainderInOrder(startNode, currentNode, ref hitPoints, SizeOfDrawingElement, thicknessMode, ThicknessAdjustment);
                                infoText += addInfoText;
                            }
                        }
                        else if (LineType == LineTypeKind.EvenWithRemainder)
                        {
                            if (!string.IsNullOrEmpty(infoText))
                            {
                                infoText += "\n";
                            }
                            string addInfoText = $"{index + 1}.  " + SpanRenderer.RenderLineEvenWithRemainderInOrder(startNode, currentNode, ref hitPoints, SizeOfDrawingElement, thicknessMode, ThicknessAdjustment);
                            infoText += addInfoText;
                        }
                        else
                        {
                            SpanRenderer.RenderLineInOrder(startNode, currentNode, ref hitPoints, thicknessMode, ThicknessAdjustment);
                        }
                       
                        // The closing segment is recorded too, giving Count pairs for closed or
                        // filled shapes and Count - 1 for open ones.
                        lines.Add(new Position<int>[] { ConvertToPixelPositions(startNode), ConvertToPixelPositions(currentNode) });
                    }


                    SegementPixelPoints = lines.ToArray();
                    // Starts each bound at the opposite extreme so the first Math.Min or Math.Max
                    // takes the real value.
                    HitPointsBoundingLeft = Int32.MaxValue;
                    HitPointsBoundingRight = Int32.MinValue;
                    HitPointsBoundingBottom = Int32.MaxValue;
                    HitPointsBoundingTop = Int32.MinValue;

                    // Now do the stuff if it's filled
                    if (IsFilled && localNodes.Length> 2)
                    {
                        // Fills the interior from the outline points; this runs only with more
                        // than two nodes, and the bounds are widened to the fill's extremes.
                        PolygonHelper filler = new PolygonHelper();
                        filler.CalculateFilledPointsWithSpans(hitPoints, ref pixelSpans);

                        HitPointsBoundingBottom = Math.Min(HitPointsBoundingBottom, filler.MostBottom);
                        HitPointsBoundingLeft = Math.Min(HitPointsBoundingLeft, filler.MostLeft);
                        HitPointsBoundingTop = Math.Max(HitPointsBoundingTop, filler.MostTop);
                        HitPointsBoundingRight = Math.Max(HitPointsBoundingRight, filler.MostRight);
                    }

                    // Dots and spaces rendering: new special render run with different ThicknessMode
                    int index1 = 0;
                    // The dot/space pass tracks which segment the current hit point belongs to. It
                    // advances when a hit point equals the current segment's end node.
                    Position<int> startNode1 = localNodes[index1];

                    Position<int> endNode1 = localNodes[index1 + 1];
                    spanRenderer.SetStartAndEndpoints(startNode1, endNode1);

                    // Pattern trace for Dots=2, Spaces=1: draw, draw, skip, then it repeats. If
                    // Dots or Spaces is zero, the flag stays true and every hit point is drawn.
                    int dotsCount = Dots;
                    int spacesCount = 0;
                    bool drawPointLocic = true;

                    foreach (var hitPoint in hitPoints)
                    {
                        if (Dots > 0 && Spaces > 0)
                        {
                            // Consumes a dot and re-arms the space counter, so the gaps start
                            // after the last dot.
                            if (dotsCount > 0)
                            {
                                drawPointLocic = true;
                                spacesCount = Spaces;
                                dotsCount -= 1;
                            }
                            else if (spacesCount > 0)
                            {
                                // Skips this point and uses up one space.
                                drawPointLocic = false;
                                spacesCount -= 1;
                            }
                            else
                            {
                                // Starts a new cycle; this point is the cycle's first dot, hence
                                // Dots - 1.
                                drawPointLocic = true;
                                dotsCount = Dots - 1;
                                spacesCount = Spaces;
                            }
                        }

                        if (drawPointLocic)
                        {
                            spanRenderer.ThicknessAdjustment = this.ThicknessAdjustment; ;
                            // Renders a single point with the thickness mode chosen above.
                            spanRenderer.Render(hitPoint.X, hitPoint.Y, 1, thicknessMode);
                        }

                        if (hitPoint == endNode1)
                        {
                            bool endPoints1srendered = false;
                            // On reaching a segment end, moves on to the next node pair. After the
                            // last pair, closed or filled shapes wrap to node 0, while open shapes
                            // keep the final pair.
                            index1++;
                            if (index1 + 1 < localNodes.GetLength(0))
                            {
                                // Werte bis zum vorletzten verschieben
                                startNode1 = endNode1;
                                endNode1 = localNodes[index1 + 1];
                            }
                            else
                            {
                                if (IsClosed || IsFilled)
                                {
                                    // Letzter Node wieder den Anfang setzen
                                    startNode1 = endNode1;
                                    endNode1 = localNodes[0];
                                }
                                // Marks the end of the node list so the end point is not rendered
                                // a second time below.
                                endPoints1srendered = true;
                            }
                            // Nächste Linie markieren
                            spanRenderer.SetStartAndEndpoints(startNode1, endNode1);

                            // Dann den Endpunkt nochmal neu beschreiben
                            if (drawPointLocic && !endPoints1srendered)
                            {
                                spanRenderer.ThicknessAdjustment = this.ThicknessAdjustment;
                                // Re-renders the shared end point with the next segment's start
                                // and end set, so the corner belongs to both segments.
                                spanRenderer.Render(hitPoint.X, hitPoint.Y, 1, thicknessMode);
                            }
                        }
                    }
                    // Takes the final spans from the renderer, which has collected all point
                    // renders.
                    pixelSpans = spanRenderer.PixelSpans;

                    // Calculate half gauge if needed
                    bool halfGaugeIsVar = HalfGaugeColumns == HalfGaugeType.Variable || HalfGaugeRows == HalfGaugeType.Variable;
                    // Runs when either axis uses a variable half gauge.
                    if (halfGaugeIsVar)
                    {
                        CalculateHalfGauge(ref pixelSpans);
                    }

                    // Identify hitpoints and bounding
                    int mostLeft = spanRenderer.MostLeft;
                    // Extends right and top by the element size minus one to cover the whole last
                    // element; MostRight 10 with width 3 gives 12.
                    int mostRight = spanRenderer.MostRight + WidthOfDrawingElement - 1;
                    int mostBottom = spanRenderer.MostBottom;
                    int mostTop = spanRenderer.MostTop + HeightOfDrawingElement - 1;

                    // Merges the renderer extents with any fill bounds computed above.
                    HitPointsBoundingLeft = Math.Min(HitPointsBoundingLeft, mostLeft);
                    HitPointsBoundingRight = Math.Max(HitPointsBoundingRight, mostRight);
                    HitPointsBoundingBottom = Math.Min(HitPointsBoundingBottom, mostBottom);
                    HitPointsBoundingTop = Math.Max(HitPointsBoundingTop, mostTop);

                    // Handle special UE
                    if (strechUeX)
                    {
                        // Replaces the bounds (including fill bounds) by scaling renderer
                        // coordinates with the element size and adding the normalization offset;
                        // MostLeft 2, MostRight 4, width 3 and differenceX 1 give left 7 and right
                        // 15.
                        HitPointsBoundingLeft = (int)(spanRenderer.MostLeft * WidthOfDrawingElement + differenceX);
                        HitPointsBoundingRight = (int)(spanRenderer.MostRight * WidthOfDrawingElement + WidthOfDrawingElement - 1 + differenceX);
                        HitPointsBoundingBottom = (int)(spanRenderer.MostBottom * HeightOfDrawingElement + differenceY);
                        HitPointsBoundingTop = (int)(spanRenderer.MostTop * HeightOfDrawingElement + HeightOfDrawingElement - 1 + differenceY);
                        // Expands each pixel to its full element size with the same offsets.
                        pixelSpans = DrawingElementHelper.StrechingPixelsForElements(pixelSpans, SizeOfDrawingElement, differenceX, differenceY);
                    }

                    var newGraspers = new List<Position<int>>();
                    // Builds one midpoint per segment, including the wrap-around from the last
                    // grasper to the first even for open shapes; entry i lies between grasper i
                    // and grasper i+1.
                    for (int i = 0; i < Count; i++)
                    {
                        int start = i;
                        int end = i + 1 == Count ? 0 : i + 1;
                        // Integer division truncates toward zero; (0,0) and (5,3) give (2,1).
                        int midX = (graspers[start].X + graspers[end].X) / 2;
                        int midY = (graspers[start].Y + graspers[end].Y) / 2;
                        newGraspers.Add(new Position<int>(midX, midY));
                    }
                    // CreateGrasperBetweenGraspers reads this array, so it reflects the state at
                    // this render.
                    PotentialNewGraspers = newGraspers.ToArray();

                    return pixelSpans;
                }
            }
        }

        public override bool AddGrasper(ref Position<int> position)
        {
            // With fewer than two graspers the position is passed on unchanged.
            if (Count >= 2)
            {
                // Vor dem Einhalten eine Magnetisierung regeln falls Raster UE ist
                if (RasterMode == RasterType.Knittingelement)
                {
                    // Snaps the offset from grasper Count-2 to a multiple of the element size. C#
                    // % keeps the dividend's sign, so it rounds toward that grasper: start X 10,
                    // width 4 moves X 17 to 14 and X 5 to 6.
                    if (SizeOfDrawingElement.Width > 1 || SizeOfDrawingElement.Height > 1)
                    {
                        int widthOfDrawing = SizeOfDrawingElement.Width;
                        int heightOfDrawing = SizeOfDrawingElement.Height;

                        Position<int> startPos = this[Count - 2];
                        Position<int> currentPos = position;

                        position.X = position.X - (currentPos.X - startPos.X) % widthOfDrawing;
                        position.Y = position.Y - (currentPos.Y - startPos.Y) % heightOfDrawing;
                    }
                }

                // Saved after magnetization and before snapping, for the fixed-type parity
                // calculation.
                posBeforeCalculating = position;
                bool fixedLineNow = lineType == LineTypeKind.FixedStepping || lineType == LineTypeKind.Fixed45;
                // The non-short-circuit | evaluates both sides; snapping runs when an angle is set
                // or a fixed line type is active.
                if (SnappingAngle > 0 | fixedLineNow)
                {
                    // Snaps relative to the grasper before the temporary one when the last grasper
                    // is temporary, and to the last grasper otherwise.
                    if (IsLastGrasperTheTemporaryGrasper)
                    {
                        position = DrawingLine.CalculateSnappingAnglePosition(
                            this[Count - 2],
                            position,
                            snappingAngle,
                            lineType,
                            YFactor,
                            SizeOfDrawingElement,
                            SteppingPresetParameter ?? new SteppingPresetParam());
                    }
                    else
                    {
                        position = DrawingLine.CalculateSnappingAnglePosition(
                            this[Count - 1],
                            position,
                            snappingAngle,
                            lineType,
                            YFactor,
                            SizeOfDrawingElement,
                            SteppingPresetParameter ?? new SteppingPresetParam());
                    }
                }
                // Parity is always applied relative to grasper Count - 2, after any snapping.
                position = CalculatePositionWithParity(this[Count - 2], position);
            }
            // The base class stores the adjusted position and decides the result.
            return base.AddGrasper(ref position);
        }

        /// <summary>
        /// Runs the same adjustment pipeline as AddGrasper, but stores the result as a temporary
        /// grasper and always reports success.
        /// </summary>
        public override bool AddTemporaryGrasper(ref Position<int> position)
        {
            if (Count >= 2)
            {
                // Vor dem Einhalten eine Magnetisierung regeln falls Raster UE ist
                if (RasterMode == RasterType.Knittingelement)
                {
                    if (SizeOfDrawingElement.Width > 1 || SizeOfDrawingElement.Height > 1)
                    {
                        int widthOfDrawing = SizeOfDrawingElement.Width;
                        int heightOfDrawing = SizeOfDrawingElement.Height;

                        Position<int> startPos = this[Count - 2];
                        Position<int> currentPos = position;

                        position.X = position.X - (currentPos.X - startPos.X) % widthOfDrawing;
                        position.Y = position.Y - (currentPos.Y - startPos.Y) % heightOfDrawing;
                    }
                }

                posBeforeCalculating = position;
                bool fixedLineNow = lineType == LineTypeKind.FixedStepping || lineType == LineTypeKind.Fixed45;
                if (SnappingAngle > 0 | fixedLineNow)
                {
                    if (IsLastGrasperTheTemporaryGrasper)
                    {
                        position = DrawingLine.CalculateSnappingAnglePosition(
                            this[Count - 2],
                            position,
                            snappingAngle,
                            lineType,
                            YFactor,
                            SizeOfDrawingElement,
                            SteppingPresetParameter ?? new SteppingPresetParam());
                    }
                    else
                    {
                        position = DrawingLine.CalculateSnappingAnglePosition(this[Count - 1], 
                            position, 
                            snappingAngle,
                            lineType, 
                            YFactor, 
                            SizeOfDrawingElement, 
                            SteppingPresetParameter ?? new SteppingPresetParam());
                    }
                }
                position = CalculatePositionWithParity(this[Count - 2], position);
            }
            AddTemporary(position);
            return true;
        }

        public override bool MoveGrasper(int grasperIndex, ref Position<int> position, bool doSuppressChangeEvent = true)
        {
            // The reference grasper is the previous one, or grasper 1 when moving grasper 0;
            // magnetization, snapping and parity all use it.
            if (Count >= 2)
            {
                // Vor dem Einhalten eine Magnetisierung regeln falls Raster UE ist
                int indexOfPrevGrasper = grasperIndex == 0 ? 1 : grasperIndex - 1;
                if (RasterMode == RasterType.Knittingelement)
                {
                    if (SizeOfDrawingElement.Width > 1 || SizeOfDrawingElement.Height > 1)
                    {
                        int widthOfDrawing = SizeOfDrawingElement.Width;
                        int heightOfDrawing = SizeOfDrawingElement.Height;

                        Position<int> startPos = this[indexOfPrevGrasper];
                        Position<int> currentPos = position;

                        position.X = position.X - (currentPos.X - startPos.X) % widthOfDrawing;
                        position.Y = position.Y - (currentPos.Y - startPos.Y) % heightOfDrawing;
                    }
                }

                posBeforeCalculating = position;
                bool fixedLineNow = lineType == LineTypeKind.FixedStepping || lineType == LineTypeKind.Fixed45;
                if (SnappingAngle > 0 | fixedLineNow)
                {
                    position = DrawingLine.CalculateSnappingAnglePosition(this[indexOfPrevGrasper],
                        position, 
                        snappingAngle,
                        lineType, 
                        YFactor, 
                        SizeOfDrawingElement,
                        SteppingPresetParameter ?? new SteppingPresetParam());
                }
                position = CalculatePositionWithParity(this[indexOfPrevGrasper], position);
            }
            // Writes the adjusted position back; the change event fires only when suppression is
            // turned off, and suppression is the default.
            this[grasperIndex] = position;
            if (!doSuppressChangeEvent)
            {
                OnChanged(DrawingProperty.DrawingGraspers);
            }
            return true;
        }

        public override void CreateGrasperBetweenGraspers(int grasperIndex, bool isInsertAfter)
        {
            // Indexes beyond the last render's midpoints are ignored, so a render must have run
            // since the graspers last changed.
            if (grasperIndex < PotentialNewGraspers.Length)
            {
                if (isInsertAfter)
                {
                    // Inserts the midpoint of this grasper's outgoing segment right after it.
                    InsertGrasper(grasperIndex + 1, PotentialNewGraspers[grasperIndex]);
                }
                else
                {
                    if (grasperIndex > 0)
                    {
                        // Inserts the midpoint of the incoming segment at this index, which puts
                        // it before the grasper.
                        InsertGrasper(grasperIndex, PotentialNewGraspers[grasperIndex - 1]);
                    }
                    else
                    {
                        // For grasper 0 the incoming segment is the wrap-around one; with four
                        // graspers, entry 3 (between grasper 3 and grasper 0) is inserted at index
                        // 0.
                        InsertGrasper(grasperIndex, PotentialNewGraspers[PotentialNewGraspers.Length - 1]);
                    }
                }
            }
        }

        public override bool CanResetSettings()
        {
            // Reports resettable when the adjustment is not Left, the dot/space pattern differs
            // from one dot and no spaces, or the base class has its own reason.
            return ThicknessAdjustment != Adjustment.Left ||
                Dots != 1 ||
                Spaces != 0 || base.CanResetSettings();
        }

        internal override void LoadDefaultSettings()
        {
            // Raster values are reset first, then the polygon-specific pattern and adjustment.
            ResetRasterValues();

            ThicknessAdjustment = Adjustment.Centered;
            Dots = 1;
            Spaces = 0;
        }
        #endregion

        #region Private methods
        protected override Position<int> CalculatePositionWithParity(Position<int> fixedPosition, Position<int> freePosition)
        {
            // Fixed line types use the fixed-line parity rule, which also takes the saved
            // pre-snapping position; other types use the base rule.
            if (lineType == LineTypeKind.FixedStepping || lineType == LineTypeKind.Fixed45)
            {
                DrawingLine.CalculatePositionWithParityFixed(ref fixedPosition, ref freePosition, 
                    ParityModeX, ParityModeY, posBeforeCalculating);
                return freePosition;
            }
            else
            {
                return base.CalculatePositionWithParity(fixedPosition, freePosition);
            }
        }

        /// <summary>
        /// True for horizontal or vertical lines, or when the longer inclusive extent divides
        /// evenly by the shorter one, so every step has the same length. (0,0)-(5,2) gives extents
        /// 6 and 3, which is true; (0,0)-(4,2) gives 5 and 3, which is false; equal extents give a
        /// pure diagonal. Neither ref argument is modified.
        /// </summary>
        private bool ArePointsInFixedLineRelation(ref Position<int> p1, ref Position<int> p2)
        {
            if (p1.X == p2.X || p1.Y == p2.Y)
            {
                return true;
            }

            int difX = Math.Abs(p1.X - p2.X) + 1;
            int difY = Math.Abs(p1.Y - p2.Y) + 1;
            bool mayCreateLine = false;
            if (difY < difX)
            {
                if (difX % difY == 0)
                {
                    mayCreateLine = true;
                }
            }
            else if (difY > difX)
            {
                if (difY % difX == 0)
                {
                    mayCreateLine = true;
                }
            }
            else
            {
                mayCreateLine = true;
            }

            return mayCreateLine;
        }

        private void InsertGrasper(int grasperIndex, Position<int> newGrasper)
        {
            // OnChanged fires before the index shift, so handlers still see the old
            // CurrentGrasperIndex.
            graspers.Insert(grasperIndex, newGrasper);
            OnChanged(DrawingProperty.DrawingGraspers);

            // Keeps the current index on the same grasper when the insertion lands at or before
            // it.
            if (CurrentGrasperIndex >= grasperIndex)
            {
                CurrentGrasperIndex += 1;
            }
        }
        #endregion
    }
}
