/*
 * Abstract base for fill drawings that holds the filled area as one bit row per y, the search
 * option flags and the search direction. It renders the area into row-keyed pixel spans. Assigning
 * FillingArea recomputes the hit bounding box from the set bits. RenderDrawing either renders only
 * the first grasper or turns each row's runs of set bits into spans, then recalculates half-gauge
 * spans when either half gauge is variable. Each option setter raises OnChanged with its own
 * DrawingProperty key, and the raster mode is fixed to one-by-one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Phx.Components.Native.Drawing;
using Phx.Components.Data;

namespace Phx.Components.Business.Drawing
{
    /// <summary>
    /// Class for drawings for filling an area 
    /// via an average raster with option to change raster and option to add or remove graspers
    /// and option to see the result already in the designer
    /// </summary>
    internal abstract class DrawingFillingBase : DrawingRasterer
    {
        private BitArray[] fillingArea;
        private bool isRegardRegionBorder;
        private bool isSearchBackgroundColor;
        private bool isSearchNeedleactionKe;
        private bool isSearchSelection;
        private SearchDirectionType searchDirection;

        protected DrawingFillingBase()
        {
            // The default is set on the field, so no change event fires during construction.
            isSearchBackgroundColor = true;
        }

        #region Properties

        [Category("Other")]
        [Description("Filling area")]
        public BitArray[] FillingArea
        {
            // Never returns null; an unset area reads as an empty array.
            get { return fillingArea == null ? new BitArray[0] { } : fillingArea; }
            set
            {
                // Only a different array reference triggers the recomputation; changing bits
                // inside the same array does not.
                if (fillingArea != value)
                {
                    fillingArea = value;

                    if (fillingArea != null)
                    {
                        // Bounds collect the min and max x and y of set bits, with bottom the
                        // smallest row index and top the largest. If no bit is set, they keep the
                        // same int.MaxValue and int.MinValue sentinels as a null area.
                        int left = int.MaxValue;
                        int right = int.MinValue;
                        int bottom = int.MaxValue;
                        int top = int.MinValue;

                        for (int y = 0; y < fillingArea.Length; y++)
                        {
                            for (int x = 0; x < fillingArea[y].Count; x++)
                            {
                                if (fillingArea[y][x])
                                {
                                    left = Math.Min(x, left);
                                    right = Math.Max(x, right);
                                    bottom = Math.Min(y, bottom);
                                    top = Math.Max(y, top);
                                }
                            }
                        }

                        HitPointsBoundingLeft = left;
                        HitPointsBoundingBottom = bottom;
                        HitPointsBoundingRight = right;
                        HitPointsBoundingTop = top;
                    }
                    else
                    {
                        HitPointsBoundingLeft = int.MaxValue;
                        HitPointsBoundingRight = int.MinValue;
                        HitPointsBoundingBottom = int.MaxValue;
                        HitPointsBoundingTop = int.MinValue;
                    }

                    OnChanged(DrawingProperty.DrawingFillingFillingArea);
                }
            }
        }

        public override bool HasFixedNumberOfGraspers
        {
            // Fill drawings report a fixed grasper count, which steers
            // DrawingFilling.AddTemporaryGrasper into its limit check.
            get { return true; }
        }

        public bool IsFillingLineMode
        {
            // Any direction other than All means line mode.
            get { return SearchDirection != SearchDirectionType.All; }
        }

        [Category("Other")]
        [Description("Reagard region border for filling")]
        public bool IsRegardRegionBorder
        {
            get { return isRegardRegionBorder; }
            set
            {
                // This setter and the other search-flag setters raise their event on every
                // assignment, even when the value is unchanged.
                isRegardRegionBorder = value;
                OnChanged(DrawingProperty.DrawingFillingIsRegardRegionBorder); 
            }
        }

        [Category("Other")]
        [Description("Search for background color")]
        public bool IsSearchBackgroundColor
        {
            get { return isSearchBackgroundColor; }
            set
            {
                isSearchBackgroundColor = value;
                OnChanged(DrawingProperty.DrawingFillingIsSearchBackgroundColor);
            }
        }

        [Category("Other")]
        [Description("Search for needle action or knitting elements")]
        public bool IsSearchNeedleactionKe
        {
            get { return isSearchNeedleactionKe; }
            set
            {
                isSearchNeedleactionKe = value;
                OnChanged(DrawingProperty.DrawingFillingIsSearchNeedleactionKe);
            }
        }

        [Category("Other")]
        [Description("Search for selection")]
        public bool IsSearchSelection
        {
            get { return isSearchSelection; }
            set
            {
                isSearchSelection = value;
                OnChanged(DrawingProperty.DrawingFillingIsSearchSelection);
            }
        }

        public override RasterType RasterMode
        {
            get { return RasterType.OneTimesOne; }
        }

        public virtual SearchDirectionType SearchDirection
        {
            get { return searchDirection; }
            set
            {
                // The field is set before trimming so that an override of MaxGraspers that reads
                // SearchDirection sees the new value. Switching to All removes graspers beyond
                // that limit.
                searchDirection = value;
                if (searchDirection == SearchDirectionType.All)
                {
                    if (graspers.Count > MaxGraspers)
                    {
                        graspers.RemoveRange(MaxGraspers, graspers.Count - MaxGraspers);
                    }
                }
                OnChanged(DrawingProperty.DrawingFillingSearchDirection); 
            }
        }

        protected override Dictionary<int, List<PhxSpan<int>>> RenderDrawing
        {
            get
            {
                // In single-hit-point mode only the first grasper is rendered, through
                // SpanRenderer with it as both ends. With no graspers the map stays empty.
                if (UseStartPointAsSingleHitPoint)
                {
                    // Create result dictionary
                    Dictionary<int, List<PhxSpan<int>>> spans = new Dictionary<int, List<PhxSpan<int>>>();
                    if (graspers.Count > 0)
                    {
                        // Render it
                        SpanRenderer spanRenderer = new SpanRenderer(graspers[0], graspers[0], spans);
                        spanRenderer.Render(graspers[0].X, graspers[0].Y);
                    }
                    
                    return spans; 
                }
                else
                {
                    // Create result dictionary
                    Dictionary<int, List<PhxSpan<int>>> spans = new Dictionary<int, List<PhxSpan<int>>>();

                    // The hit bounds are set to their empty sentinels before the rows are
                    // converted.
                    HitPointsBoundingLeft = int.MaxValue;
                    HitPointsBoundingRight = int.MinValue;
                    HitPointsBoundingBottom = int.MaxValue;
                    HitPointsBoundingTop = int.MinValue;

                    for (int y = 0; y < FillingArea.Length; y++)
                    {
                        BitArray line = FillingArea[y];
                        int length = line.Count;
                        if (length == 0) continue;

                        // hit starts as the first bit, so a row beginning with set bits counts
                        // them from column 0. Example: bits 0110 open a run at x 1, grow it to 2,
                        // and insert (1,2) at x 3. A run still open at the row's end is inserted
                        // after the loop.
                        bool hit = line[0];
                        int start = 0;
                        int count = 0;

                        // Iterate over line, and render it
                        for (int x = 0; x < length; x++)
                        {
                            // Found a hit
                            if (line[x])
                            {
                                if (hit)
                                {
                                    count++;
                                }
                                else
                                {
                                    count = 1;
                                    start = x;
                                    hit = true;
                                }
                            }
                            // No hit found, but we are in hitting mode
                            else if (hit)
                            {
                                InsertInPixelSpans(spans, y, start, count);
                                hit = false;
                            }
                        }

                        // We are in hitting mode at end of line, so render this line and reset hit flag
                        if (hit)
                        {
                            InsertInPixelSpans(spans, y, start, count);
                        }
                    }

                    // When gauge half is dynamically then recalc the spans for needles
                    if (HalfGaugeColumns == HalfGaugeType.Variable || HalfGaugeRows == HalfGaugeType.Variable)
                    {
                        // Variable half gauge on either axis may replace the span map through the
                        // ref parameter.
                        CalculateHalfGauge(ref spans);
                    }

                    return spans;
                }
            }
        }


        #endregion

        #region Methods

        public override bool CanResetSettings()
        {
            // True when any flag differs from the values LoadDefaultSettings sets, or when the
            // base has settings to reset.
            return !IsSearchBackgroundColor || IsSearchNeedleactionKe 
                    || IsSearchSelection || !IsRegardRegionBorder 
                    || base.CanResetSettings();
        }

        public override void ResetAllGraspers(bool suppressChangeEvent)
        {
            // The field is cleared directly, so no FillingArea change event or bounds
            // recomputation happens here. The base then resets the graspers.
            fillingArea = null;
            base.ResetAllGraspers(suppressChangeEvent);
        }

        internal override void LoadDefaultSettings()
        {
            // Set settings
            IsSearchBackgroundColor = true;
            IsSearchNeedleactionKe = false;
            IsSearchSelection = false;
            IsRegardRegionBorder = true;
        }
        #endregion
    }
}
