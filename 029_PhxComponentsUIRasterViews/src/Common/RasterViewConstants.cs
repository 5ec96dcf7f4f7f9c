using System;
using System.Windows;

namespace Phx.Components.UI.RasterViews.Common
{
    /// <summary>
    /// constants for RasterViews
    /// </summary>
    internal static class RasterViewConstants
    {
        /// <summary>
        /// Horizontal drawing pattern margin
        /// </summary>
        internal const Int16 HorizontalDrawingPatternMargin = 0;
    }
}
