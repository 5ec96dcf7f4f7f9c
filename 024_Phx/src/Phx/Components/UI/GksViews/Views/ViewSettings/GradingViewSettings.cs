/*
 * Holds grading view state (a zoom value, a scroll offset and the time the view was last opened)
 * as a serializable settings object.
 */
using System;
using System.Windows;

namespace Phx.Components.UI.GksViews.Views.ViewSettings
{
    [Serializable]
    public class GradingViewSettings
    {
        #region Properties

        public double Zoom { get; set; }

        /// <summary>
        /// A Point holds both offsets, X and Y, as doubles.
        /// </summary>
        public Point ScrollViewerOffset { get; set; }

        public DateTime LastOpened { get; set; }

        #endregion
    }
}
