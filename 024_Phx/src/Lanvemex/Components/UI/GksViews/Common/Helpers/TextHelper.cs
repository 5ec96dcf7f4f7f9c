/*
 * Builds WPF text objects and works out where a dimension's label should start so that it sits
 * centred along the dimension line. Both position overloads first shift the line's end points by
 * an offset from DimensionGeometryHelper, then centre the text length over the shifted span. The
 * zoom-aware overload also moves the text off the line by its height plus a gap.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Globalization;
using Lanvemex.Apps.Common.Model;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Extensions.UI.Geometry;
using Phx.Extensions.UI;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Model;

namespace Phx.Components.UI.GksViews.Common.Helpers
{
    /// <summary>
    /// Class for text and formattedText helper methods
    /// </summary>
    static class TextHelper
    {
        #region <<<<<<<<<<<<<<< Public methods for text and position >>>>>>>>>>>>>>>>
        /// <summary>
        /// Uses a fixed Arial font file path, a 12-unit em size and black fill, with textPosition
        /// as the glyph origin.
        /// </summary>
        internal static Glyphs CreateGlyphs(Point textPosition, string text)
        {
            return new Glyphs
            {
                FontUri = new Uri(@"C:\WINDOWS\Fonts\Arial.TTF"),
                FontRenderingEmSize = 12,
                OriginX = textPosition.X,
                OriginY = textPosition.Y,
                UnicodeString = text,
                Fill = Brushes.Black
            };
        }


        /// <summary>
        /// Lays the text out left to right in the current culture with normal Segoe UI, passing
        /// PixelsPerDip from VisualHelperClass so the text is measured and drawn at the display's
        /// DPI.
        /// </summary>
        internal static FormattedText CreateFormattedText(string text, double textSize)
        {
            return new FormattedText(
                text,
                CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(new FontFamily("Segoe UI"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
                textSize,
                Brushes.Black,
                VisualHelperClass.PixelsPerDip);
        }


        internal static Point CalculateTextPosition(FormattedText formattedText, Point dimensionStartPoint, Point dimensionEndPoint, double currentDimensionOffset, bool isDimensionHorizontal)
        {
            Point directionBasedOffsetPoint = DimensionGeometryHelper.CalculateDirectionBasedOffsetPoint(currentDimensionOffset, isDimensionHorizontal);
            Point offsetStartPoint = dimensionStartPoint.Addition(directionBasedOffsetPoint);
            Point offsetEndPoint = dimensionEndPoint.Addition(directionBasedOffsetPoint);
            // Only the width is used, so the text is centred along the line but not moved away
            // from it.
            double textLength = formattedText.Width;
            double halfTextLength = textLength / 2;
            double dimensionXLength = offsetEndPoint.X - offsetStartPoint.X;
            double halfDimensionXLength = dimensionXLength / 2;
            // Start minus end makes this positive when the end point lies above the start, since
            // WPF's Y axis grows downward.
            double dimensionYLength = offsetStartPoint.Y- offsetEndPoint.Y;
            double halfDimensionYLength = dimensionYLength / 2;

            // For a horizontal line from X 0 to 100 with text 30 wide, X becomes 0 + 50 - 15 = 35;
            // for a vertical line from Y 100 to 0, Y becomes 100 - 35 = 65.
            return isDimensionHorizontal ?
                        offsetStartPoint.AdditionX(halfDimensionXLength - halfTextLength) :
                        offsetStartPoint.SubtractY(halfDimensionYLength - halfTextLength);


        }



        internal static Point CalculateTextPosition(double textLength, double textHeight, Point dimensionStartPoint, Point dimensionEndPoint, double currentDimensionOffset, bool isDimensionHorizontal, double zoomValue)
        {
            Point directionBasedOffsetPoint = DimensionGeometryHelper.CalculateDirectionBasedOffsetPoint(currentDimensionOffset, isDimensionHorizontal);
            Point offsetStartPoint = dimensionStartPoint.Addition(directionBasedOffsetPoint);
            Point offsetEndPoint = dimensionEndPoint.Addition(directionBasedOffsetPoint);

            // Dividing by zoom keeps the gap near 4 on screen when the view is scaled by
            // zoomValue; at zoom 2 it is 2 units. zoomValue must not be zero.
            double offsetFitToTextHeight = 4 / zoomValue;
            double halfTextLength = textLength / 2;
            double dimensionXLength = offsetEndPoint.X - offsetStartPoint.X;
            double halfDimensionXLength = dimensionXLength / 2;
            double dimensionYLength = offsetStartPoint.Y - offsetEndPoint.Y;
            double halfDimensionYLength = dimensionYLength / 2;




            if (isDimensionHorizontal)
            {
                // Point is a value type, so only the local copy moves; with height 12 at zoom 2 it
                // goes up 14.
                offsetStartPoint.Y -= textHeight + offsetFitToTextHeight;
                return offsetStartPoint.AdditionX(halfDimensionXLength - halfTextLength);
            }

            // A vertical label is moved left by the same height plus gap instead, then centred
            // along Y.
            offsetStartPoint.X -= textHeight + offsetFitToTextHeight;
            return offsetStartPoint.SubtractY(halfDimensionYLength - halfTextLength);

        }
        #endregion
    }
}
