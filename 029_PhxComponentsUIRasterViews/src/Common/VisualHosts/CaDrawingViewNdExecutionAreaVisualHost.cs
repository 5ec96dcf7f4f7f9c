/*
 * Adds the per-tool visuals that a CA drawing area needs in the execution step, on top of what the
 * base class already sets up. Whenever the active drawing view model changes, the override first
 * runs the base update. It then checks the new view model against three tool kinds in a fixed
 * order: move, insert rows and delete rows. The first kind that matches adds its visuals and shows
 * a cursor echo while the mouse is over the area. Any other kind gets only the base visuals.
 */
using System.Windows.Media;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.CursorEchos;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Drawing;

namespace Phx.Components.UI.RasterViews.Common.VisualHosts
{
    /// <summary>
    ///     Für Ansichten, bei denen Garnträgerspuren im Execution Schritt angezeigt werden. Wird von
    ///     <see
    ///         cref="Phx.Components.UI.RasterViews.Common.VisualHosts.CaDrawingViewNdAreaVisualHostBase" />
    ///     abgeleitet.
    /// </summary>
    public class CaDrawingViewNdExecutionAreaVisualHost : CaDrawingViewNdAreaVisualHostBase
    {
        #region Protected methods

        protected override void UpdateCurrentActiveDrawingNdAreaDependentVisuals(
            IDrawingNdAreaBaseViewModel oldDrawing, IDrawingNdAreaBaseViewModel newDrawing)
        {
            // The base update runs first, so the visuals added below come after whatever it sets
            // up for the new drawing.
            base.UpdateCurrentActiveDrawingNdAreaDependentVisuals(oldDrawing, newDrawing);

            // The move tool has no separate tool visual. Only its cursor echo is created, from the
            // drawing of the move view model.
            if (newDrawing is IDrawingNdAreaMoveViewModel newDrawingMoveViewModel)
            {
                var cursorEchoVisualMove = new CursorEchoVisualMoveNdArea(this, ZoomValue, newDrawingMoveViewModel.Drawing);
                RenderedVisualCollection.Add(cursorEchoVisualMove);
                ShowMouseCursorVisualWhileMouseOverArea(cursorEchoVisualMove);
                // Each branch returns after it matches, so at most one tool's visuals are added
                // per update.
                return;
            }

            if (newDrawing is IDrawingNdAreaInsertRowsViewModel insertRowsViewModel)
            {
                // The tool visual goes into both the rendered collection and the visual
                // collection, while the cursor echo further down goes only into the rendered
                // collection.
                var insertRowsDrawingToolVisual = new InsertRowsDrawingToolVisual(this, ZoomValue, insertRowsViewModel);
                RenderedVisualCollection.Add(insertRowsDrawingToolVisual);
                VisualCollection.Add(insertRowsDrawingToolVisual);

                var cursorEchoVisualInsertRow = new CursorEchoVisualInsertRow(this, ZoomValue, insertRowsViewModel.Drawing, true);
                RenderedVisualCollection.Add(cursorEchoVisualInsertRow);
                ShowMouseCursorVisualWhileMouseOverArea(cursorEchoVisualInsertRow);
                return;
            }

            // This mirrors the insert-rows branch with the delete-rows visual and echo. As the
            // last check it needs no return.
            if (newDrawing is IDrawingNdAreaDeleteRowsViewModel deleteRowsViewModel)
            {
                var deleteRowsDrawingToolVisual = new DeleteRowsDrawingToolVisual(this, ZoomValue, deleteRowsViewModel);
                RenderedVisualCollection.Add(deleteRowsDrawingToolVisual);
                VisualCollection.Add(deleteRowsDrawingToolVisual);

                var cursorEchoVisualDeleteRow = new CursorEchoVisualDeleteRow(this, ZoomValue, deleteRowsViewModel.Drawing, true);
                RenderedVisualCollection.Add(cursorEchoVisualDeleteRow);
                ShowMouseCursorVisualWhileMouseOverArea(cursorEchoVisualDeleteRow);
            }
        }

        #endregion
    }
}
