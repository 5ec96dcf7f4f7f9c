/*
 * Supplies the search area variant of the Ma area host, with its own mouse-over flag and a move
 * cursor echo built for the search area. Cursor echoes of type CursorEchoVisualForIDrawingBase are
 * shown only while the mouse is over one of the areas. Other visuals are always added.
 */
using System.Windows;
using System.Windows.Media;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.CursorEchos;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;

namespace Phx.Components.UI.RasterViews.Common.VisualHosts
{
    public class MaDrawingViewNdSearchAreaVisualHost : MaDrawingViewNdAreaVisualHostBase
    {
        #region Properties

        /// <summary>
        /// Defaults to false, so until it is set only the other three mouse-over flags can let an
        /// echo be shown.
        /// </summary>
        public static readonly DependencyProperty IsMouseOverNdSearchAreaProperty =
            DependencyProperty.Register("IsMouseOverNdSearchArea", typeof(bool), typeof(MaDrawingViewNdSearchAreaVisualHost), new PropertyMetadata(false));

        public bool IsMouseOverNdSearchArea
        {
            get => (bool)GetValue(IsMouseOverNdSearchAreaProperty);
            set => SetValue(IsMouseOverNdSearchAreaProperty, value);
        }

        #endregion

        protected override void ShowMouseCursorVisualWhileMouseOverArea(DrawingVisualBase mouseCursorVisual)
        {
            if (mouseCursorVisual is CursorEchoVisualForIDrawingBase)
            { 
                // Any one of the four flags is enough; when all four are false the echo is not
                // added to VisualCollection.
                if (IsMouseOverNdArea || IsMouseOverCdArea || IsMouseOverNdBarArea || IsMouseOverNdSearchArea)
                    VisualCollection.Add(mouseCursorVisual);
            }
            else
                VisualCollection.Add(mouseCursorVisual);
        }

        protected override void UpdateCurrentActiveDrawingNdAreaDependentVisuals(IDrawingNdAreaBaseViewModel oldDrawing, IDrawingNdAreaBaseViewModel newDrawing)
        {
            base.UpdateCurrentActiveDrawingNdAreaDependentVisuals(oldDrawing, newDrawing);

            if (newDrawing is IDrawingNdAreaMoveViewModel drawing)
            {
                var visual = new CursorEchoVisualMoveNdSearchArea(this, ZoomValue, drawing.Drawing);
                // The echo is registered in RenderedVisualCollection before the show call,
                // whatever that call then decides.
                RenderedVisualCollection.Add(visual);
                ShowMouseCursorVisualWhileMouseOverArea(visual);
            }
        }
    }
}
