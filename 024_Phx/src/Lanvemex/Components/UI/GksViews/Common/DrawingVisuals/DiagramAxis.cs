/*
 * Draws a dashed background grid with numeric labels around a shape's extent, which is given as a
 * Thickness in cm. Setting SingleShapeThickness rebuilds the horizontal Lines and the vertical
 * Rows on a 10 cm step, pushing each side outward, and then redraws. Draw labels each Y line to
 * its left and each X line below its start. The label size follows InternalZoomRescalingFactor,
 * which ZoomChanged recomputes before the base redraw. The pen ignores hover and selection and
 * stays one screen unit wide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Extensions;
using Phx.Extensions.UI;

namespace Phx.Components.UI.GksViews.Common.DrawingVisuals
{
    internal sealed class DiagramAxis : DrawingVisualBase
    {
        private Thickness singleShapeThickness;

        /// <summary>
        /// Assigning through the property builds the lines and rows and draws. A thickness equal to
        /// the zero default is ignored by the setter, so Lines and Rows stay null and Draw renders
        /// nothing until a different thickness is set.
        /// </summary>
        internal DiagramAxis(double zoomValue, double zoomRescalingFactor, Point visualOffsetOfDrawingVisuals, int rotationAngle, Thickness shapeThickness) : base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle)
        {
            SingleShapeThickness = shapeThickness;
        }
        #region Properties
        /// <summary>
        /// Each entry holds a Y value in cm, kept for the label, and the start and end points of
        /// one horizontal grid line.
        /// </summary>
        private List<Tuple<int, Point, Point>> Lines { get; set; }

        /// <summary>
        /// Each entry holds an X value in cm, kept for the label, and the end points of one
        /// vertical grid line.
        /// </summary>
        private List<Tuple<int, Point, Point>> Rows { get; set; }

        public double InternalZoomRescalingFactor { get; set; }

        public Thickness SingleShapeThickness
        {
            get
            {
                return singleShapeThickness;
            }
            set
            {
                // An equal thickness is ignored. Otherwise both lists are rebuilt before
                // InitiateDrawing, because Draw returns early while either list is null.
                if (singleShapeThickness.Equals(value))
                {
                    return;
                }

                singleShapeThickness = value;
                InitLines();
                InitRows();
                InitiateDrawing();
            }
        }
        #endregion
        #region Methods

        /// <summary>
        /// Adds one horizontal line for every multiple of 10 from CalcBottomY to CalcTopY, each
        /// spanning CalcLeftX to CalcRightX. The zoom factor is computed only on the first fill;
        /// after that, ZoomChanged keeps it current. On the first call the trailing InitiateDrawing
        /// renders nothing, because Rows stays null until InitRows runs.
        /// </summary>
        private void InitLines()
        {

            if (Lines == null)
            {
                Lines = new List<Tuple<int, Point, Point>>();
                CalcInternalZoomRescalingFactor();
            }
            else
            {
                Lines.Clear();
            }

            int bottomYInCm = CalcBottomY();
            int topYInCm = CalcTopY();
            int leftXInCm = CalcLeftX();
            int rightXInCm = CalcRightX();

            // Example: Bottom -23 and Top 23 give -30 and 30, so lines sit at -30, -20, -10, 0,
            // 10, 20 and 30. Each Y passes through Invert() before it becomes a point, while the
            // tuple keeps the raw value for the label.
            for (int x = bottomYInCm; x <= topYInCm; x += 10)
            {
                Point startPoint = new Point(leftXInCm, ((double)x).Invert());
                Point endPoint = new Point(rightXInCm, ((double)x).Invert());
                var newElement = new Tuple<int, Point, Point>(x, startPoint, endPoint);
                Lines.Add(newElement);
            }

            InitiateDrawing();
        }

        private int CalcTopY()
        {
            // The int cast truncates toward zero. Top 23 gives 32 / 10 = 3.2, cast to 3, result
            // 30. Top -23 gives -1.4, cast to -1, result -10.
            return ((int)(((SingleShapeThickness.Top + 9) / 10)) * 10);
        }

        private int CalcBottomY()
        {
            // Bottom -23 gives -3.2, cast to -3, result -30. Bottom 23 gives 1.4, cast to 1,
            // result 10.
            return ((int)(((SingleShapeThickness.Bottom - 9) / 10)) * 10);
        }

        private void InitRows()
        {
            if (Rows == null)
            {
                Rows = new List<Tuple<int, Point, Point>>();
            }
            else
            {
                Rows.Clear();
            }

            int leftXInCm = CalcLeftX();
            int rightXInCm = CalcRightX();
            int bottomYInCm = CalcBottomY();
            int topYInCm = CalcTopY();

            // Same 10 cm stepping as InitLines, but along X. Each vertical line runs from the
            // inverted bottom value to the inverted top value.
            for (int x = leftXInCm; x <= rightXInCm; x += 10)
            {
                Point startPoint = new Point(x, ((double)bottomYInCm).Invert());
                Point endPoint = new Point(x, ((double)topYInCm).Invert());
                var newElement = new Tuple<int, Point, Point>(x, startPoint, endPoint);
                Rows.Add(newElement);
            }
        }

        /// <summary>
        /// Mirrors CalcTopY: Right 23 gives 30, and CalcLeftX gives -30 for Left -23.
        /// </summary>
        private int CalcRightX()
        {
            return ((int)(((SingleShapeThickness.Right + 9) / 10)) * 10);
        }

        private int CalcLeftX()
        {
            return ((int)(((SingleShapeThickness.Left - 9) / 10)) * 10);
        }

        /// <summary>
        /// Draws nothing until both lists exist. The first line's label is measured once to get the
        /// height used to centre every Y label. Y labels are shifted left by 2 + 1 scaled units
        /// plus their own width. X labels are moved down 2.5 scaled units and centred on their
        /// line.
        /// </summary>
        internal override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
        {
            if (Lines == null)
            {
                return;
            }

            if (Rows == null)
            {
                return;
            }

            // At zoom 5 the factor is 1, so labels use size 2.5, a gap of 2 and an offset of 1.
            double fontSizeFactor = 2.5 * InternalZoomRescalingFactor;
            int test = Lines.FirstOrDefault().Item1;

            double testHeight = TextHelper.CreateFormattedText(test.ToString(), fontSizeFactor).Height;
            double testHalf = 2 * InternalZoomRescalingFactor;
            double testOffset = 1 * InternalZoomRescalingFactor;
            double testHalfHeight = 0.5 * InternalZoomRescalingFactor;

            foreach (var line in Lines)
            {
                test = line.Item1;
                var lineNumber = TextHelper.CreateFormattedText(test.ToString(), fontSizeFactor);
                drawingContext.DrawText(lineNumber, line.Item2.SubtractX(testHalf + testOffset + lineNumber.Width).SubtractY(testHeight / 2));
                drawingContext.DrawLine(pen, line.Item2, line.Item3);
            }

            foreach (var row in Rows)
            {
                test = row.Item1;
                var rowNumber = TextHelper.CreateFormattedText(test.ToString(), fontSizeFactor);
                drawingContext.DrawText(rowNumber, row.Item2.AdditionY(testHalf + testHalfHeight).SubtractX(rowNumber.Width / 2));
                drawingContext.DrawLine(pen, row.Item2, row.Item3);
            }
        }

        internal override void ZoomChanged()
        {
            CalcInternalZoomRescalingFactor();
            base.ZoomChanged();
        }

        /// <summary>
        /// Below zoom 2.5 the factor stays 2. From 2.5 upward it is 5 / zoom, so zoom 5 gives 1 and
        /// zoom 10 gives 0.5. The label size times zoom then stays at 2.5 * 5 = 12.5.
        /// </summary>
        private void CalcInternalZoomRescalingFactor()
        {
            double minSupportedZoomFactor = 2.5;

            InternalZoomRescalingFactor = 2;
            if (ZoomValue >= minSupportedZoomFactor)
            {
                InternalZoomRescalingFactor = minSupportedZoomFactor / ZoomValue * 2;
            }
        }

        internal override void RestyleVisualStateBasedPen(Pen currentPen)
        {
            // Dividing by ZoomValue keeps grid lines one unit wide on screen at any zoom. No state
            // flag is read, so hover or selection never restyles the grid, and each call sets a
            // new 2-on, 2-off dash.
            currentPen.Thickness = 1 / ZoomValue;
            currentPen.Brush = Brushes.LightSteelBlue;
            DashStyle ds = new DashStyle { Dashes = new DoubleCollection { 2, 2 } };
            currentPen.DashStyle = ds;
        }
        #endregion
    }
}
