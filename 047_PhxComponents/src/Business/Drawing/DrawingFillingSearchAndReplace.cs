/*
 * Marks the hits of a separate search-and-replace with one grasper that cannot be previewed or
 * moved, and a search direction fixed at All. When UseManualHitPoints is set, rendering comes from
 * the points passed to SetManualHitPoints, each as a one-pixel entry. The overlay dictionaries are
 * then empty, and element spans come from HitSpans instead of the base results. ResetAllGraspers
 * clears the manual points along with the graspers.
 */
using System.Collections.Generic;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Position = Phx.Components.Data.Position<int>;
using PxSpan = Phx.Components.Data.PhxSpan<int>;
namespace Phx.Components.Business.Drawing
{
    /// <summary>
    /// 'Drawing' object that simply marks the results of an indepenent search and replace operation
    /// (the result is not part of the operation that raised the operation).
    /// </summary>
    /// <seealso cref="Phx.Components.Business.Drawing.DrawingFilling" />
    internal sealed class DrawingFillingSearchAndReplace : DrawingFilling
    {
        /// <summary>
        /// Selects manual points over inherited results for RenderDrawing and the hit-data
        /// properties; set only through UseManualHitPoints.
        /// </summary>
        private bool useManualHitPoints;
        /// <summary>
        /// Replaced wholesale by SetManualHitPoints and emptied by ResetAllGraspers; never null.
        /// </summary>
        private readonly List<Position> manualHitPoints = new List<Position>();
        public DrawingFillingSearchAndReplace()
        {
            ShowGraspers = true;
        }
        public override Dictionary<int, List<Position>> HitOverlaidPositions
        {
            get
            {
                // Manual mode hands out a new empty dictionary on every call.
                return useManualHitPoints ? new Dictionary<int, List<Position>>() : base.HitOverlaidPositions;
            }
        }
        public override Dictionary<int, Dictionary<int, bool[,]>> HitOverlaidPositionsWithMask
        {
            get
            {
                return useManualHitPoints ? new Dictionary<int, Dictionary<int, bool[,]>>() : base.HitOverlaidPositionsWithMask;
            }
        }
        public override Dictionary<int, List<PxSpan>> HitSpansDrawingElements
        {
            get
            {
                return useManualHitPoints ? HitSpans : base.HitSpansDrawingElements;
            }
        }
        public override int MaxGraspers
        {
            get
            {
                return 1;
            }
        }
        public override SearchDirectionType SearchDirection
        {
            get
            {
                // Fixed at All; the setter discards every assignment, including the ones in
                // default loaders.
                return SearchDirectionType.All;
            }
            set
            {
                // Do nothing!
            }
        }
        public bool UseManualHitPoints
        {
            get
            {
                return useManualHitPoints;
            }
            set
            {
                // Raises the event only on an actual change, so setting the same value twice
                // notifies once.
                if (useManualHitPoints != value)
                {
                    useManualHitPoints = value;
                    OnChanged(DrawingProperty.DrawingFillingUseManualHitPoints);
                }
            }
        }
        protected override Dictionary<int, List<PxSpan>> RenderDrawing
        {
            get
            {
                if (UseManualHitPoints)
                {
                    Dictionary<int, List<PxSpan>> hitPointsInPixelSpans = new Dictionary<int, List<PxSpan>>();
                    // Bounds start at opposite extremes, for example left at int.MaxValue and
                    // right at int.MinValue. With no manual points the loop adds nothing, so they
                    // keep these values and the result is empty.
                    HitPointsBoundingLeft = int.MaxValue;
                    HitPointsBoundingRight = int.MinValue;
                    HitPointsBoundingBottom = int.MaxValue;
                    HitPointsBoundingTop = int.MinValue;
                    foreach (Position polygonPoint in manualHitPoints)
                    {
                        // Arguments go in the order Y, X, then 1; swapping Y and X would misplace
                        // every point.
                        InsertInPixelSpans(hitPointsInPixelSpans, polygonPoint.Y, polygonPoint.X, 1);
                    }
                    return hitPointsInPixelSpans;
                }
                return base.RenderDrawing;
            }
        }
        public void SetManualHitPoints(Position[] hitPoints)
        {
            // Clears before adding, so each call replaces the previous set. A null array makes
            // AddRange throw ArgumentNullException after the list is already empty.
            manualHitPoints.Clear();
            manualHitPoints.AddRange(hitPoints);
            OnChanged(DrawingProperty.DrawingFillingManualHitPoints);
        }
        public override bool AddTemporaryGrasper(ref Position position)
        {
            // Always refuses a preview grasper.
            return false;
        }
        public override bool MoveGrasper(int grasperIndex, ref Position position, bool doSuppressChangeEvent = true)
        {
            // Always refuses moves and leaves position untouched.
            return false;
        }
        public override void ResetAllGraspers(bool suppressChangeEvent)
        {
            // Manual points are cleared before the base reset, so both kinds of marking disappear
            // together.
            manualHitPoints.Clear();
            base.ResetAllGraspers(suppressChangeEvent);
        }
    }
}
