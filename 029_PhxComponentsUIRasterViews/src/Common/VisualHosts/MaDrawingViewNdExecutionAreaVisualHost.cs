/*
 * Chooses the execution area's visuals from the type of the newly active drawing. A move drawing
 * gets a move cursor echo, and drawings that insert or delete rows get a drawing tool visual plus
 * a row cursor echo. Segment visuals and the position callback come from
 * MaDrawingViewNdAreaVisualHostBase.
 */
using System.Windows;
using System.Windows.Media;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.CursorEchos;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;

namespace Phx.Components.UI.RasterViews.Common.VisualHosts
{
    public class MaDrawingViewNdExecutionAreaVisualHost : MaDrawingViewNdAreaVisualHostBase
    {
        protected override void UpdateCurrentActiveDrawingNdAreaDependentVisuals(IDrawingNdAreaBaseViewModel oldDrawing, IDrawingNdAreaBaseViewModel newDrawing)
        {
            base.UpdateCurrentActiveDrawingNdAreaDependentVisuals(oldDrawing, newDrawing);

            // The branches exclude each other, and a drawing matching none of them adds nothing
            // beyond what the base adds.
            if (newDrawing is IDrawingNdAreaMoveViewModel drawing)
            {
                var visual = new CursorEchoVisualMoveNdArea(this, ZoomValue, drawing.Drawing);
                RenderedVisualCollection.Add(visual);
                ShowMouseCursorVisualWhileMouseOverArea(visual);
            }
            else if (newDrawing is IDrawingNdAreaInsertRowsViewModel drawing2)
            {
                // Tool visuals go straight into VisualCollection as well as
                // RenderedVisualCollection, while the cursor echoes are handed to
                // ShowMouseCursorVisualWhileMouseOverArea.
                var visual = new InsertRowsDrawingToolVisual(this, ZoomValue, drawing2);
                RenderedVisualCollection.Add(visual);
                VisualCollection.Add(visual);

                // The echo is given the drawing's Drawing, while the tool visual above takes the
                // view model itself.
                var visual2 = new CursorEchoVisualInsertRow(this, ZoomValue, drawing2.Drawing, true);
                RenderedVisualCollection.Add(visual2);
                ShowMouseCursorVisualWhileMouseOverArea(visual2);
            }
            else if (newDrawing is IDrawingNdAreaDeleteRowsViewModel drawing3)
            {
                var visual = new DeleteRowsDrawingToolVisual(this, ZoomValue, drawing3);
                RenderedVisualCollection.Add(visual);
                VisualCollection.Add(visual);

                var visual2 = new CursorEchoVisualDeleteRow(this, ZoomValue, drawing3.Drawing, true);
                RenderedVisualCollection.Add(visual2);
                ShowMouseCursorVisualWhileMouseOverArea(visual2);
            }
        }
    }
}
