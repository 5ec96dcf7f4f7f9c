/*
 * Steps a zoom value to the neighbouring entry in the supported zoom table, clamped at both ends.
 */
namespace Phx.Components.UI.RasterViews.Common.Helpers
{
    using Phx.Components.Data.Vectors;

    internal static class ZoomValueHelper
    {
        internal static int GetNextSupportedZoomValue(int currentZoomValue, bool zoomIn)
        {
            int nextIndex;
            int[] supportedZoomValues = KnitVectorCacheOptions.SUPPORTED_ZOOM_VALUES;
            if (zoomIn)
            {
                nextIndex = supportedZoomValues.IndexOf(currentZoomValue) + 1;
            }
            else
            {
                nextIndex = supportedZoomValues.IndexOf(currentZoomValue) - 1;
            }

            // Clamping keeps the index inside the table, so at the largest value zooming in
            // returns that same value, and at the smallest value zooming out returns the smallest.
            if (nextIndex > supportedZoomValues.Length - 1)
            {
                nextIndex = supportedZoomValues.Length - 1;
            }

            if (nextIndex < 0)
            {
                nextIndex = 0;
            }

            return supportedZoomValues[nextIndex];
        }
    }
}
