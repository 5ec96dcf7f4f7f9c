/*
 * Rasterizes a drawing's hit area into placed drawing elements for the raster modes in RasterType.
 * The three Hit getters build start point, element size, keOffset and keGap, and pass them to
 * DrawingElementHelper.FillingAreaWithElements. That call fills two shared caches, the overlaid
 * position list and the per-position mask table, and returns the edge-free spans.
 * HitSpansDrawingElements rebuilds those caches on every call. The two overlaid getters fill them
 * only while the cache they test is null. ResetAllGraspers nulls all three caches so the next
 * getter call recomputes them from the current graspers.
 */
using Phx.Components.Data;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using System.Drawing;
using System.Linq;

namespace Phx.Components.Business.Drawing
{
    /// <summary>
    /// Base for drawings that are filled with a raster of drawing elements. It keeps the raster
    /// settings and caches the fill result between calls.
    /// </summary>
    public abstract class DrawingRasterer : Drawing
    {
        /// <summary>
        /// Start point that overrides the grasper-based fill start when it is not
        /// Position&lt;int&gt;.Empty; all three fill getters check it last.
        /// </summary>
        private Position<int> absolutFillingStartPoint;

        /// <summary>
        /// Edge-free spans per row, as returned by the last FillingAreaWithElements call;
        /// HitSpansDrawingElements may merge overlaid positions into it and then returns this same
        /// dictionary to callers.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<LanvemexSpan<int>>> edgefreePositions;

        /// <summary>
        /// Spacing between placed elements, passed unchanged to FillingAreaWithElements.
        /// </summary>
        private Dimension<int> keGap;

        /// <summary>
        /// Offset between placed elements; an empty value turns off the Knittingelement expansion
        /// in the getters and in IsHit.
        /// </summary>
        private Dimension<int> keOffset;

        /// <summary>
        /// Positions filled in by reference by FillingAreaWithElements; HitOverlaidPositions treats
        /// a null value as "not yet computed".
        /// </summary>
        private System.Collections.Generic.List<Position<int>> overlaidPositions;

        /// <summary>
        /// Mask per placed position, filled in by reference by the same call;
        /// HitOverlaidPositionsWithMask treats a null value as "not yet computed".
        /// </summary>
        private System.Collections.Generic.Dictionary<Position<int>, bool[,]> overlaidPositionsWithMask;

        private RasterType rasterMode;

        public Position<int> AbsolutFillingStartPoint
        {
            get
            {
                return this.absolutFillingStartPoint;
            }

            set
            {
                if (this.absolutFillingStartPoint != value)
                {
                    this.absolutFillingStartPoint = value;
                    this.OnChanged(DrawingProperty.DrawingRasterAbsolutFillingStartPoint);
                }
            }
        }

        /// <summary>
        /// Groups the overlaid element positions by row, returning a new dictionary on every
        /// access, or null when the raster mode uses no overlaid positions.
        /// </summary>
        public virtual System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<Position<int>>> HitOverlaidPositions
        {
            get
            {
                // Knittingelement mode only counts as a raster when an offset is set and the
                // element is at least 2×2; a 1×1 element or an empty offset falls through to null.
                var isKnittingElementRaster = this.RasterMode == RasterType.Knittingelement && this.keOffset != Dimension<int>.Empty && this.SizeOfDrawingElement.Height > 1 && this.SizeOfDrawingElement.Width > 1;
                if (this.RasterMode == RasterType.OneTimesOne | isKnittingElementRaster)
                {
                    // The fill runs only while the list is null, so a list left filled by
                    // HitSpansDrawingElements is reused as it is.
                    if (this.overlaidPositions == null)
                    {
                        if (this.overlaidPositions == null)
                        {
                            this.overlaidPositions = new System.Collections.Generic.List<Position<int>>();
                        }

                        if (this.overlaidPositionsWithMask == null)
                        {
                            this.overlaidPositionsWithMask = new System.Collections.Generic.Dictionary<Position<int>, bool[,]>();
                        }

                        // In knitting-element mode each hit cell is first grown to the full
                        // element footprint, so elements are placed over the enlarged area.
                        var hitSpans = isKnittingElementRaster ? this.ChangeHitPointAreaTo1x1(this.HitSpans) : this.HitSpans;
                        var drawingDirection = this.DrawingDirection;
                        // Without graspers the fill starts at (0,0).
                        var gp = this.graspers.Count > 0 ? this.graspers[0] : new Position<int>(0, 0);

                        // For circles the start becomes the bounding corner opposite the drawing
                        // direction, e.g. BottomLeft starts at (right, top), so the fill runs
                        // toward the named corner.
                        if (this is DrawingCircle)
                        {
                            if (this.DrawingDirection == ContentAlignment.BottomLeft)
                            {
                                gp = new Position<int>(this.HitPointsBoundingRight, this.HitPointsBoundingTop);
                            }

                            if (this.DrawingDirection == ContentAlignment.BottomRight)
                            {
                                gp = new Position<int>(this.HitPointsBoundingLeft, this.HitPointsBoundingTop);
                            }

                            if (this.DrawingDirection == ContentAlignment.TopLeft)
                            {
                                gp = new Position<int>(this.HitPointsBoundingRight, this.HitPointsBoundingBottom);
                            }

                            if (this.DrawingDirection == ContentAlignment.TopRight)
                            {
                                gp = new Position<int>(this.HitPointsBoundingLeft, this.HitPointsBoundingBottom);
                            }
                        }

                        // An explicit absolute start point overrides every start chosen above.
                        if (this.AbsolutFillingStartPoint != Position<int>.Empty)
                        {
                            gp = this.AbsolutFillingStartPoint;
                        }

                        // Half-gauge handling is off here (None for both axes), unlike
                        // HitSpansDrawingElements, which passes the drawing's own settings.
                        this.edgefreePositions = DrawingElementHelper.FillingAreaWithElements(
                            hitSpans,
                            gp,
                            this.SizeOfDrawingElement,
                            this.keOffset,
                            this.keGap,
                            ref this.overlaidPositions,
                            ref this.overlaidPositionsWithMask,
                            drawingDirection,
                            HalfGaugeType.None,
                            HalfGaugeType.None);
                    }

                    // Positions keep their list order within each row; a row key exists only if at
                    // least one position lies on it.
                    var dictionary = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<Position<int>>>();
                    if (this.overlaidPositions != null)
                    {
                        foreach (var position in this.overlaidPositions)
                        {
                            if (dictionary.TryGetValue(position.Y, out var positionList))
                            {
                                positionList.Add(position);
                            }
                            else
                            {
                                dictionary[position.Y] = new System.Collections.Generic.List<Position<int>> {
                                    position
                                };
                            }
                        }
                    }

                    return dictionary;
                }

                // Modes other than OneTimesOne and a valid knitting-element raster have no
                // overlaid positions.
                return null;
            }
        }

        /// <summary>
        /// Returns masks indexed first by row (Y) and then by column (X), rebuilt from the cached
        /// mask table on each access, or null outside the overlaid raster modes.
        /// </summary>
        public virtual System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, bool[,]>> HitOverlaidPositionsWithMask
        {
            get
            {
                var isKnittingElementRaster = this.RasterMode == RasterType.Knittingelement && this.keOffset != Dimension<int>.Empty && this.SizeOfDrawingElement.Height > 1 && this.SizeOfDrawingElement.Width > 1;
                if (this.RasterMode == RasterType.OneTimesOne | isKnittingElementRaster)
                {
                    // Same fill as HitOverlaidPositions, but the cache test is on the mask table,
                    // so either getter can trigger the fill that serves both.
                    if (this.overlaidPositionsWithMask == null)
                    {
                        if (this.overlaidPositions == null)
                        {
                            this.overlaidPositions = new System.Collections.Generic.List<Position<int>>();
                        }

                        if (this.overlaidPositionsWithMask == null)
                        {
                            this.overlaidPositionsWithMask = new System.Collections.Generic.Dictionary<Position<int>, bool[,]>();
                        }

                        var hitSpans = isKnittingElementRaster ? this.ChangeHitPointAreaTo1x1(this.HitSpans) : this.HitSpans;
                        var drawingDirection = this.DrawingDirection;
                        var gp = this.graspers.Count > 0 ? this.graspers[0] : new Position<int>(0, 0);

                        if (this is DrawingCircle)
                        {
                            if (this.DrawingDirection == ContentAlignment.BottomLeft)
                            {
                                gp = new Position<int>(this.HitPointsBoundingRight, this.HitPointsBoundingTop);
                            }

                            if (this.DrawingDirection == ContentAlignment.BottomRight)
                            {
                                gp = new Position<int>(this.HitPointsBoundingLeft, this.HitPointsBoundingTop);
                            }

                            if (this.DrawingDirection == ContentAlignment.TopLeft)
                            {
                                gp = new Position<int>(this.HitPointsBoundingRight, this.HitPointsBoundingBottom);
                            }

                            if (this.DrawingDirection == ContentAlignment.TopRight)
                            {
                                gp = new Position<int>(this.HitPointsBoundingLeft, this.HitPointsBoundingBottom);
                            }
                        }

                        if (this.AbsolutFillingStartPoint != Position<int>.Empty)
                        {
                            gp = this.AbsolutFillingStartPoint;
                        }

                        this.edgefreePositions = DrawingElementHelper.FillingAreaWithElements(
                            hitSpans,
                            gp,
                            this.SizeOfDrawingElement,
                            this.keOffset,
                            this.keGap,
                            ref this.overlaidPositions,
                            ref this.overlaidPositionsWithMask,
                            drawingDirection,
                            HalfGaugeType.None,
                            HalfGaugeType.None);
                    }

                    var result = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, bool[,]>>();

                    // Each key is a distinct position, so each (Y, X) pair is written at most
                    // once.
                    foreach (var position in this.overlaidPositionsWithMask.Keys)
                    {
                        if (result.TryGetValue(position.Y, out var mask))
                        {
                            mask[position.X] = this.overlaidPositionsWithMask[position];
                        }
                        else
                        {
                            result[position.Y] = new System.Collections.Generic.Dictionary<int, bool[,]> {
                                {
                                    position.X, this.overlaidPositionsWithMask[position]
                                }
                            };
                        }
                    }

                    return result;
                }

                return null;
            }
        }

        /// <summary>
        /// Computes the spans actually covered by placed elements, updates CountOfDrawingElements,
        /// and refreshes both overlaid caches as a side effect; in other modes it returns HitSpans
        /// unchanged.
        /// </summary>
        public virtual System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<LanvemexSpan<int>>> HitSpansDrawingElements
        {
            get
            {
                var isKnittingElementRaster = this.RasterMode == RasterType.Knittingelement && this.keOffset != Dimension<int>.Empty && this.SizeOfDrawingElement.Height > 1 && this.SizeOfDrawingElement.Width > 1;
                // This branch covers no raster, any 1×1 element, or a valid knitting-element
                // raster; a larger element in OneTimesOne mode skips it and gets plain HitSpans.
                if ((this.RasterMode == RasterType.None || this.SizeOfDrawingElement.Height == 1 && this.SizeOfDrawingElement.Width == 1) | isKnittingElementRaster)
                {
                    // Running total of placed elements, written to CountOfDrawingElements before
                    // returning.
                    var countOfPatternReference = 0;

                    // Unlike the lazy getters, this one always clears and refills the caches, so
                    // it reflects the current graspers and settings.
                    if (this.overlaidPositions == null)
                    {
                        this.overlaidPositions = new System.Collections.Generic.List<Position<int>>();
                    }

                    this.overlaidPositions.Clear();

                    if (this.overlaidPositionsWithMask == null)
                    {
                        this.overlaidPositionsWithMask = new System.Collections.Generic.Dictionary<Position<int>, bool[,]>();
                    }

                    this.overlaidPositionsWithMask.Clear();

                    var hitSpans = isKnittingElementRaster ? this.ChangeHitPointAreaTo1x1(this.HitSpans) : this.HitSpans;
                    var drawingDirection = this.DrawingDirection;
                    var gp = this.graspers.Count > 0 ? this.graspers[0] : new Position<int>(0, 0);

                    // When the start point is used as a single hit point, the circle keeps the
                    // grasper start instead of a bounding corner.
                    if (this is DrawingCircle && !this.UseStartPointAsSingleHitPoint)
                    {
                        if (this.DrawingDirection == ContentAlignment.BottomLeft)
                        {
                            gp = new Position<int>(this.HitPointsBoundingRight, this.HitPointsBoundingTop);
                        }

                        if (this.DrawingDirection == ContentAlignment.BottomRight)
                        {
                            gp = new Position<int>(this.HitPointsBoundingLeft, this.HitPointsBoundingTop);
                        }

                        if (this.DrawingDirection == ContentAlignment.TopLeft)
                        {
                            gp = new Position<int>(this.HitPointsBoundingRight, this.HitPointsBoundingBottom);
                        }

                        if (this.DrawingDirection == ContentAlignment.TopRight)
                        {
                            gp = new Position<int>(this.HitPointsBoundingLeft, this.HitPointsBoundingBottom);
                        }
                    }

                    // Rectangles get the same opposite-corner start as circles.
                    if (this is DrawingRectangle drawingRectangle && !drawingRectangle.UseStartPointAsSingleHitPoint)
                    {
                        if (drawingRectangle.DrawingDirection == ContentAlignment.BottomLeft)
                        {
                            gp = new Position<int>(drawingRectangle.HitPointsBoundingRight, drawingRectangle.HitPointsBoundingTop);
                        }

                        if (drawingRectangle.DrawingDirection == ContentAlignment.BottomRight)
                        {
                            gp = new Position<int>(drawingRectangle.HitPointsBoundingLeft, drawingRectangle.HitPointsBoundingTop);
                        }

                        if (drawingRectangle.DrawingDirection == ContentAlignment.TopLeft)
                        {
                            gp = new Position<int>(drawingRectangle.HitPointsBoundingRight, drawingRectangle.HitPointsBoundingBottom);
                        }

                        if (drawingRectangle.DrawingDirection == ContentAlignment.TopRight)
                        {
                            gp = new Position<int>(drawingRectangle.HitPointsBoundingLeft, drawingRectangle.HitPointsBoundingBottom);
                        }

                        // For a centre start the first grasper replaces the corner, if there is
                        // one. It is then shifted by the element size minus one toward the side
                        // the fill comes from. Example: a 3×2 element drawn toward BottomLeft
                        // moves the start by (+2, +1); toward TopRight there is no shift.
                        if (drawingRectangle.StartOn == StartpointType.Center)
                        {
                            if (drawingRectangle.graspers.Count > 0)
                            {
                                gp = drawingRectangle.graspers[0];
                            }

                            switch (drawingRectangle.DrawingDirection)
                            {
                                case ContentAlignment.TopLeft:
                                    gp.X += drawingRectangle.WidthOfDrawingElement - 1;
                                    break;

                                case ContentAlignment.BottomLeft:
                                    gp.X += drawingRectangle.WidthOfDrawingElement - 1;
                                    gp.Y += drawingRectangle.HeightOfDrawingElement - 1;
                                    break;

                                case ContentAlignment.BottomRight:
                                    gp.Y += drawingRectangle.HeightOfDrawingElement - 1;
                                    break;
                            }
                        }
                    }

                    // The absolute start point still wins over the rectangle and circle
                    // adjustments.
                    if (this.AbsolutFillingStartPoint != Position<int>.Empty)
                    {
                        gp = this.AbsolutFillingStartPoint;
                    }

                    var halfGaugeRows = this.HalfGaugeRows;
                    var halfGaugeColumns = this.HalfGaugeColumns;

                    this.edgefreePositions = DrawingElementHelper.FillingAreaWithElements(
                        hitSpans,
                        gp,
                        this.SizeOfDrawingElement,
                        this.keOffset,
                        this.keGap,
                        ref this.overlaidPositions,
                        ref this.overlaidPositionsWithMask,
                        drawingDirection,
                        halfGaugeRows,
                        halfGaugeColumns);

                    var isText = this is DrawingText;

                    // Each span holds as many elements as its length rounded up to whole element
                    // widths. Example: Count 7 with Width 3 gives (6/3)+1 = 3, and Count 6 gives
                    // (5/3)+1 = 2.
                    foreach (var key in this.edgefreePositions.Keys)
                    {
                        foreach (var lanvemexSpan in this.edgefreePositions[key])
                        {
                            countOfPatternReference += ((lanvemexSpan.Count - 1) / this.SizeOfDrawingElement.Width) + 1;
                        }
                    }

                    // Within this branch only a 1×1 OneTimesOne element or a knitting-element
                    // raster reaches here; a RasterType.None drawing adds no overlaid positions.
                    if (this.RasterMode == RasterType.OneTimesOne | isKnittingElementRaster)
                    {
                        // For overlaid edging, single-hit-point use or text, each overlaid
                        // position is inserted as a cell into its row's span list, adding a row
                        // when needed. Each such position then counts as one more element.
                        if (this.EdgingMode == PatternData.EdgingType.Overlaid || this.UseStartPointAsSingleHitPoint | isText)
                        {
                            foreach (var position in this.overlaidPositions)
                            {
                                if (!this.edgefreePositions.Keys.Contains(position.Y))
                                {
                                    this.edgefreePositions[position.Y] = new System.Collections.Generic.List<LanvemexSpan<int>>();
                                }

                                SpanRenderer.InsertInSpan(this.edgefreePositions[position.Y], position.X);
                            }

                            countOfPatternReference += this.overlaidPositions.Count;
                        }
                    }

                    // The count is stored as a side effect of reading this property.
                    this.CountOfDrawingElements = countOfPatternReference;
                    return this.edgefreePositions;
                }

                // Outside the raster cases the raw hit spans are returned and the caches are left
                // as they were.
                return this.HitSpans;
            }
        }

        /// <summary>
        /// The whole-value setter and the X/Y setters below all raise the same DrawingRasterKeGap
        /// change, and only when the stored value differs.
        /// </summary>
        public Dimension<int> KeGap
        {
            get
            {
                return this.keGap;
            }

            set
            {
                if (this.keGap != value)
                {
                    this.keGap = value;
                    this.OnChanged(DrawingProperty.DrawingRasterKeGap);
                }
            }
        }

        /// <summary>
        /// Writes only the horizontal part of keGap in place.
        /// </summary>
        public int KeGapX
        {
            get
            {
                return this.keGap.Width;
            }

            set
            {
                if (this.keGap.Width != value)
                {
                    this.keGap.Width = value;
                    this.OnChanged(DrawingProperty.DrawingRasterKeGap);
                }
            }
        }

        /// <summary>
        /// Writes only the vertical part of keGap in place.
        /// </summary>
        public int KeGapY
        {
            get
            {
                return this.keGap.Height;
            }

            set
            {
                if (this.keGap.Height != value)
                {
                    this.keGap.Height = value;
                    this.OnChanged(DrawingProperty.DrawingRasterKeGap);
                }
            }
        }

        /// <summary>
        /// Like KeGap, each offset setter reports DrawingRasterKeOffset only on an actual change;
        /// an empty offset disables the knitting-element raster.
        /// </summary>
        public Dimension<int> KeOffset
        {
            get
            {
                return this.keOffset;
            }

            set
            {
                if (this.keOffset != value)
                {
                    this.keOffset = value;
                    this.OnChanged(DrawingProperty.DrawingRasterKeOffset);
                }
            }
        }

        public int KeOffsetX
        {
            get
            {
                return this.keOffset.Width;
            }

            set
            {
                if (this.keOffset.Width != value)
                {
                    this.keOffset.Width = value;
                    this.OnChanged(DrawingProperty.DrawingRasterKeOffset);
                }
            }
        }

        public int KeOffsetY
        {
            get
            {
                return this.keOffset.Height;
            }

            set
            {
                if (this.keOffset.Height != value)
                {
                    this.keOffset.Height = value;
                    this.OnChanged(DrawingProperty.DrawingRasterKeOffset);
                }
            }
        }

        /// <summary>
        /// Selects which branch the Hit getters and IsHit take; virtual, so a subclass can override
        /// how the mode is read or stored.
        /// </summary>
        public virtual RasterType RasterMode
        {
            get
            {
                return this.rasterMode;
            }

            set
            {
                if (this.rasterMode != value)
                {
                    this.rasterMode = value;
                    this.OnChanged(DrawingProperty.DrawingRasterRasterMode);
                }
            }
        }

        /// <summary>
        /// Settings count as resettable only when a gap is set on either axis; the offset and mode
        /// are not considered.
        /// </summary>
        public override bool CanResetSettings()
        {
            return this.KeGapX != 0 || this.KeGapY != 0;
        }

        /// <summary>
        /// A position counts as hit if it lies in a hit span, expanded to element size in
        /// knitting-element mode. With overlaid edging and an element larger than 1×1, it also
        /// counts as hit if it falls inside the footprint of any overlaid element.
        /// </summary>
        public override bool IsHit(Position<int> position)
        {
            var newSpans = this.HitSpans;

            if (newSpans != null)
            {
                // Unlike the getters, this expansion needs only the mode and a non-empty offset,
                // not a minimum element size.
                if (this.RasterMode == RasterType.Knittingelement && this.KeOffset != Dimension<int>.Empty)
                {
                    newSpans = this.ChangeHitPointAreaTo1x1(this.HitSpans);
                }

                // The loop body runs exactly once, for the position's own row.
                for (var y = position.Y; y <= position.Y; ++y)
                {
                    if (newSpans.TryGetValue(y, out var spanList))
                    {
                        foreach (var span in spanList)
                        {
                            // A span covers Start through Start+Count-1 inclusive. Example: Start
                            // 4 with Count 3 covers x = 4, 5 and 6.
                            if (span.Start <= position.X && span.Start + span.Count - 1 >= position.X)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            if (this.EdgingMode == PatternData.EdgingType.Overlaid)
            {
                // With a 1×1 element the span test above already covers every overlaid cell.
                if (this.HeightOfDrawingElement > 1 || this.WidthOfDrawingElement > 1)
                {
                    if (this.HitOverlaidPositions != null)
                    {
                        var drawingHeight = this.HeightOfDrawingElement;
                        var drawingWidth = this.WidthOfDrawingElement;

                        // Rows are scanned from Height-1 above the position down to its own row,
                        // since an element placed there can still reach down to it.
                        for (var y = position.Y - drawingHeight + 1; y <= position.Y; ++y)
                        {
                            if (this.HitOverlaidPositions.TryGetValue(y, out var spanList))
                            {
                                foreach (var span in spanList)
                                {
                                    // An overlaid position is the upper-left cell of a footprint
                                    // extending right and down. Example: Height 3, Width 2 and
                                    // position (10,5) accept origins with Y in 3..5 and X in
                                    // 9..10. So an origin at (9,4) is a hit.
                                    if (span.Y > position.Y - drawingHeight && span.Y <= position.Y && span.X > position.X - drawingWidth && span.X <= position.X)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The collections are cleared before being dropped, so callers still holding a returned
        /// dictionary see it empty. The null fields make the lazy getters recompute after the
        /// graspers change.
        /// </summary>
        public override void ResetAllGraspers(bool suppressChangeEvent)
        {
            this.edgefreePositions?.Clear();
            this.overlaidPositions?.Clear();
            this.overlaidPositionsWithMask?.Clear();
            this.edgefreePositions = null;
            this.overlaidPositions = null;
            this.overlaidPositionsWithMask = null;
            base.ResetAllGraspers(suppressChangeEvent);
        }

        /// <summary>
        /// Grows every hit cell into a Width×Height footprint extending right and down. Rows
        /// produced by neighbouring source rows are merged. Example: a span Start 2, Count 3 at row
        /// 5, with a 2×2 element, gives Start 2, Count 4 at rows 5 and 6.
        /// </summary>
        protected System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<LanvemexSpan<int>>> ChangeHitPointAreaTo1x1(System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<LanvemexSpan<int>>> area)
        {
            var result = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<LanvemexSpan<int>>>();

            foreach (var keyValuePair in area)
            {
                var y = keyValuePair.Key;

                // A height of zero or less writes no rows, so the result is empty.
                for (var i = 0; i < this.HeightOfDrawingElement; i++)
                {
                    var list = new System.Collections.Generic.List<LanvemexSpan<int>>();

                    foreach (var span in keyValuePair.Value)
                    {
                        // Widening by Width-1 lets an element started at the span's last cell fit
                        // entirely inside the new span.
                        list.Add(new LanvemexSpan<int> { Start = span.Start, Count = span.Count + this.WidthOfDrawingElement - 1 });
                    }

                    // The copied row is merged into any list already stored for that row key.
                    if (result.TryGetValue(y + i, out var existing))
                    {
                        foreach (var copied in list)
                        {
                            // Merging goes one cell at a time through SpanRenderer.InsertInSpan,
                            // so overlapping spans end up in the already stored list.
                            for (var x = copied.Start; x < copied.Start + copied.Count; x++)
                            {
                                SpanRenderer.InsertInSpan(existing, x);
                            }
                        }
                    }
                    else
                    {
                        // The first list stored for a row later becomes the target of merges from
                        // other source rows.
                        result[y + i] = list;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Restores overlaid edging and zero gaps through the setters, so each value that actually
        /// changes raises its change notification; the offset and mode stay as they are.
        /// </summary>
        protected void ResetRasterValues()
        {
            this.EdgingMode = PatternData.EdgingType.Overlaid;
            this.KeGapX = 0;
            this.KeGapY = 0;
        }
    }
}
