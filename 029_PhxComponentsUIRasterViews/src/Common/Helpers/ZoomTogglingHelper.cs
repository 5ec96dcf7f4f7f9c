namespace Phx.Components.UI.RasterViews.Common.Helpers
{
    using System;
    using System.Windows;

    /// <summary>
    ///     The zoom toggling helper.
    /// </summary>
    internal class ZoomTogglingHelper
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ZoomTogglingHelper" /> class.
        /// </summary>
        public ZoomTogglingHelper() { this.ResetToggle(); }

        /// <summary>
        ///     Gets a value indicating whether the toggle value is valid.
        /// </summary>
        public bool IsZoomToggleValid => Math.Abs(this.LastZoomValue) > 0.01D;

        /// <summary>
        ///     Gets a value indicating whether the zoom toggle needle position is empty.
        /// </summary>
        public bool IsZoomToggleNeedlePositionEmpty
        {
            // Offset (0,0) counts as empty, so a stored offset at the exact origin cannot be told
            // apart from none.
            get => this.ZoomToggleScrollViewerOffset == default;
        }

        /// <summary>
        ///     Gets or sets the zoom toggle scroll viewer offset.
        /// </summary>
        public Point ZoomToggleScrollViewerOffset { get; set; }

        /// <summary>
        ///     Gets or sets the last zoom value.
        /// </summary>
        public double LastZoomValue { get; set; }

        #region public functions

        /// <summary>
        ///     Resets the toggle.
        /// </summary>
        public void ResetToggle()
        {
            // Zero marks no stored zoom; validity treats anything within 0.01 of zero as unset.
            this.LastZoomValue = 0D;
            // Clearing all three together keeps the mode flag, offset and zoom from disagreeing
            // after a reset.
            this.IsInZoomToggleMode = false;
            this.ZoomToggleScrollViewerOffset = default;
        }

        #endregion

        /// <summary>
        ///     Gets or sets a value indicating whether is in zoom toggling mode.
        /// </summary>
        public bool IsInZoomToggleMode { get; set; }
    }
}
