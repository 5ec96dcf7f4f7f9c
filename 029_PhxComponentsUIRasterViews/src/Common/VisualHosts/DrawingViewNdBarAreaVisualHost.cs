/*
 * Adds bar-area visuals directly on top of DrawingViewVisualHostBase: a bar-area hit-point
 * bounding rectangle once the element is initialized, plus a cursor echo for move mode and a tool
 * visual with a cursor echo for the insert-needles and delete-needles view models. Tool visuals go
 * into both RenderedVisualCollection and VisualCollection, while cursor echoes go only into
 * RenderedVisualCollection and are shown through ShowMouseCursorVisualWhileMouseOverArea.
 */
using Phx.Extensions;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.CursorEchos;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;
using Phx.Components.UI.RasterViews.Common.Interfaces;
using Phx.Components.ViewModelFactory.Drawing;
using System.Linq;
using System.Windows;

namespace Phx.Components.UI.RasterViews.Common.VisualHosts
{
    /// <summary>A with bar drawing visual host for <see cref="IDrawingNdAreaBaseViewModel"/>.</summary>
    /// <seealso cref="DrawingViewVisualHostBase"/>
    public class DrawingViewNdBarAreaVisualHost : DrawingViewVisualHostBase
    {
        public override void CreateAllVisuals()
        {
            base.CreateAllVisuals();
            if (!IsInitialized)
                return;

            // After the base visuals, and only for an initialized element, the bar-area rectangle
            // becomes the stored HitPointsBoundingRectVisual, built from the current
            // HitPointsBoundingRect and ZoomValue.
            HitPointsBoundingRectVisual = new HitPointsBoundingRectVisualNdBarArea(this, ZoomValue, HitPointsBoundingRect);
            RenderedVisualCollection.Add(HitPointsBoundingRectVisual);
            // VisualCollection receives the first HitPointsBoundingRectVisualBase found in
            // RenderedVisualCollection.
            VisualCollection.Add(RenderedVisualCollection.OfType<HitPointsBoundingRectVisualBase>().FirstOrDefault());
        }
        protected override void UpdateCurrentActiveDrawingNdAreaDependentVisuals(IDrawingNdAreaBaseViewModel oldDrawing, IDrawingNdAreaBaseViewModel newDrawing)
        {
            base.UpdateCurrentActiveDrawingNdAreaDependentVisuals(oldDrawing, newDrawing);
            // The first matching case wins; a null view model or any type not listed adds nothing
            // beyond the base update.
            switch (newDrawing)
            {
                case null:
                    break;
                case IDrawingNdAreaMoveViewModel:
                    // Move mode gets only a cursor echo built from newDrawing.Drawing, with no
                    // tool visual.
                    CursorEchoVisualMoveNdBarArea cursorEchoVisualMoveNdBarArea = new CursorEchoVisualMoveNdBarArea(this, ZoomValue, newDrawing.Drawing);
                    RenderedVisualCollection.Add(cursorEchoVisualMoveNdBarArea);
                    ShowMouseCursorVisualWhileMouseOverArea(cursorEchoVisualMoveNdBarArea);
                    break;
                case IDrawingNdAreaInsertNeedlesViewModel:
                    InsertColumnsDrawingToolVisual insertColumnsDrawingToolVisual = new InsertColumnsDrawingToolVisual(this, ZoomValue, newDrawing);
                    RenderedVisualCollection.Add(insertColumnsDrawingToolVisual);
                    VisualCollection.Add(insertColumnsDrawingToolVisual);
                    // The Kw echo variant is chosen when DataContext implements IKwViewViewModel;
                    // otherwise the plain insert-column echo is used.
                    CursorEchoVisualInsertColumn cursorEchoVisualInsertColumn = DataContext is IKwViewViewModel 
                        ? new CursorEchoVisualInsertColumnKw(this, ZoomValue, newDrawing.Drawing) 
                        : new CursorEchoVisualInsertColumn(this, ZoomValue, newDrawing.Drawing);
                    RenderedVisualCollection.Add(cursorEchoVisualInsertColumn);
                    ShowMouseCursorVisualWhileMouseOverArea(cursorEchoVisualInsertColumn);
                    break;
                case IDrawingNdAreaDeleteNeedlesViewModel:
                    // Delete-needles mode follows the same steps as the insert case, using the
                    // column-delete tool and echo types.
                    DeleteColumnsDrawingToolVisual deleteColumnsDrawingToolVisual = new DeleteColumnsDrawingToolVisual(this, ZoomValue, newDrawing);
                    RenderedVisualCollection.Add(deleteColumnsDrawingToolVisual);
                    VisualCollection.Add(deleteColumnsDrawingToolVisual);
                    CursorEchoVisualColumnBase cursorEchoVisualColumnBase = DataContext is IKwViewViewModel 
                        ? new CursorEchoVisualDeleteColumnKw(this, ZoomValue, newDrawing.Drawing) 
                        : new CursorEchoVisualDeleteColumn(this, ZoomValue, newDrawing.Drawing);
                    RenderedVisualCollection.Add(cursorEchoVisualColumnBase);
                    ShowMouseCursorVisualWhileMouseOverArea(cursorEchoVisualColumnBase);
                    break;
            }
        }
    }
}
