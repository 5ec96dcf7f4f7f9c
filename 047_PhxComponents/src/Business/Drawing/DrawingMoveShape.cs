/*
 * A two-grasper drawing whose hit area is a single horizontal row: the row of the first grasper,
 * running to the column of the second. The hit spans are rebuilt on every read of RenderDrawing
 * and are keyed by row.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Native.Drawing;
using System.Collections.Generic;

namespace Phx.Components.Business.Drawing
{
    /// <summary>
    /// Represents a DrawingMoveShape
    /// </summary>
    internal sealed class DrawingMoveShape : Business.Drawing.Drawing
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DrawingMoveShape"/> class.
        /// </summary>
        public DrawingMoveShape()
        {
            ThicknessMode = ThicknessMode.Auto;
            ThicknessAdjustment = Adjustment.Centered;
            ParityModeX = Parity.Undefined;
            ParityModeY = Parity.Undefined;
        }

        #endregion Constructor

        #region Properties

        public override bool HasFixedNumberOfGraspers => true;

        public override int MaxGraspers => 2;

        protected override Dictionary<int, List<PhxSpan<int>>> RenderDrawing
        {
            get
            {
                var hitSpansBySegmentRow = new Dictionary<int, List<PhxSpan<int>>>();

                // With no grasper the result is empty; with one, the only hit is a one-element
                // span at that grasper, so a grasper at (4,7) yields row 7 holding a span built
                // from column 4 and length 1.
                if (Count < 2)
                {
                    if (Count == 1)
                    {
                        var rowSpans = new List<PhxSpan<int>>() { new PhxSpan<int>(Graspers[0].X, 1) };
                        hitSpansBySegmentRow.Add(Graspers[0].Y, rowSpans);
                    }

                    return hitSpansBySegmentRow;
                }

                var spanRenderer = new SpanRenderer(Graspers[0], Graspers[1], hitSpansBySegmentRow);
                // The end point reuses the first grasper's Y, so the second grasper's row is
                // ignored: graspers (3,5) and (9,8) render a line from (3,5) to (9,5).
                spanRenderer.RenderLine(Graspers[0], new Position<int>(Graspers[1].X, Graspers[0].Y));

                return hitSpansBySegmentRow;
            }
        }

        #endregion Properties

        #region Methods

        public override bool CanResetSettings()
        {
            return false;
        }

        internal override void LoadDefaultSettings()
        {
        }

        #endregion Methods
    }
}
