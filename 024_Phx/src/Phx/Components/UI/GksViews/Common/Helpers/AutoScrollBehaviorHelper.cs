using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.GksViews.Common.Helpers
{
    /// <summary>
    /// Scrolls a ScrollViewer when the mouse is within a tolerance band at its edges. The closer
    /// the mouse is to an edge, the faster it scrolls.
    /// </summary>
    internal static class AutoScrollBehaviorHelper
    {
        internal static void AdjustScrollPosition(ScrollViewer scrollViewer, Point mousePosition, int maxTolerance, double offset)
        {
            if (scrollViewer == null)
            {
                throw new ArgumentNullException(nameof(scrollViewer));
            }
            // The tolerance is capped at a quarter of the viewport, so the top and bottom bands
            // never overlap.
            double height = scrollViewer.ActualHeight;
            double width = scrollViewer.ActualWidth;

            // Define a maximum tolerance for an auto-scrolling start
            double tolH = Math.Min(maxTolerance, height * 0.25);
            // Example: with width 200 and maxTolerance 80, tolW is 50. With X = 10, the speed
            // factor is (50 - 10) / 50 = 0.8.
            double tolW = Math.Min(maxTolerance, width * 0.25);

            // Vertical scroll
            if (mousePosition.Y < tolH)
            {
                // the closer to the upper border the mouse is, the faster the scrolling will be
                offset *= (tolH - mousePosition.Y) / tolH;
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - offset);
            }
            else if (mousePosition.Y > height - tolH)
            {
                // Mirrors the top band: the factor grows from 0 at the band's edge toward 1 at the
                // bottom border.
                offset *= (tolH - (height - mousePosition.Y)) / tolH;
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + offset);
            }

            // Horizontal scroll
            if (mousePosition.X < tolW)
            {
                // the closer to the left border the mouse is, the faster the scrolling will be
                offset *= (tolW - mousePosition.X) / tolW;
                // The horizontal factor multiplies an offset that may already have been scaled by
                // the vertical band. Near a corner the two factors combine, so diagonal scrolling
                // is slower.
                scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - offset);
            }
            else if (mousePosition.X > width - tolW)
            {
                offset *= (tolW - (width - mousePosition.X)) / tolW;
                scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset + offset);
            }
        }
    }
}
