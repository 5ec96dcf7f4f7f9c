/*
 * Hosts the ND area visuals for the active drawing. After the base update, it creates a move
 * cursor echo for move drawings, and a tool visual plus a cursor echo for insert-rows and
 * delete-rows drawings. Every new visual is recorded in RenderedVisualCollection. Tool visuals
 * join VisualCollection directly, while cursor echoes go through
 * ShowMouseCursorVisualWhileMouseOverArea.
 */
using System.Windows;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.CursorEchos;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;
using Phx.Components.ViewModelFactory.Drawing;

namespace Phx.Components.UI.RasterViews.Common.VisualHosts;

public class DrawingViewNdAreaVisualHost : DrawingViewNdAreaVisualHostBase
{
   #region methods

   protected override void UpdateCurrentActiveDrawingNdAreaDependentVisuals
   (
      IDrawingNdAreaBaseViewModel? oldDrawing,
      IDrawingNdAreaBaseViewModel? newDrawing
   )
   {
      base.UpdateCurrentActiveDrawingNdAreaDependentVisuals(oldDrawing, newDrawing);

      // A null drawing or any other kind matches no case. Unlike the CD host, the insert and
      // delete cursor echoes here receive an extra true argument, and the move echo is the ND-area
      // variant.
      switch (newDrawing)
      {
         case IDrawingNdAreaMoveViewModel:
         {
            var drawingToolVisual = new CursorEchoVisualMoveNdArea(this, ZoomValue, newDrawing.Drawing);
            RenderedVisualCollection.Add(drawingToolVisual);

            ShowMouseCursorVisualWhileMouseOverArea(drawingToolVisual);

            break;
         }
         case IDrawingNdAreaInsertRowsViewModel:
         {
            var drawingToolVisual = new InsertRowsDrawingToolVisual(this, ZoomValue, newDrawing);
            RenderedVisualCollection.Add(drawingToolVisual);
            VisualCollection.Add(drawingToolVisual);

            var cursorEchoVisual = new CursorEchoVisualInsertRow(this, ZoomValue, newDrawing.Drawing, true);
            RenderedVisualCollection.Add(cursorEchoVisual);

            ShowMouseCursorVisualWhileMouseOverArea(cursorEchoVisual);

            break;
         }
         case IDrawingNdAreaDeleteRowsViewModel:
         {
            var drawingToolVisual = new DeleteRowsDrawingToolVisual(this, ZoomValue, newDrawing);
            RenderedVisualCollection.Add(drawingToolVisual);
            VisualCollection.Add(drawingToolVisual);

            var cursorEchoVisual = new CursorEchoVisualDeleteRow(this, ZoomValue, newDrawing.Drawing, true);
            RenderedVisualCollection.Add(cursorEchoVisual);

            ShowMouseCursorVisualWhileMouseOverArea(cursorEchoVisual);

            break;
         }
      }
   }
   #endregion methods
}
