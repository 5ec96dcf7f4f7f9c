/*
 * Adds a search-area variant of the CA ND host with three parts: a flag telling whether the mouse
 * is over the ND search area, a gate that shows cursor-echo visuals only while the mouse is over
 * one of four areas, and a move cursor echo created when the active drawing is a move drawing. The
 * move echo is always registered in RenderedVisualCollection. It is then passed through the gate,
 * which decides whether it joins VisualCollection.
 */
using System.Windows;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.CursorEchos;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;
using Phx.Components.UI.RasterViews.ViewModels.Models;
using Phx.Components.ViewModelFactory.Drawing;

namespace Phx.Components.UI.RasterViews.Common.VisualHosts;

public class CaDrawingViewNdSearchAreaVisualHost : CaDrawingViewNdAreaVisualHostBase
{
   #region dependency properties

   /// <summary>
   /// Defaults to false and has no change callback, so the flag takes effect only when
   /// ShowMouseCursorVisualWhileMouseOverArea next runs.
   /// </summary>
   public static readonly DependencyProperty IsMouseOverNdSearchAreaProperty = DependencyProperty.Register
    ( nameof(IsMouseOverNdSearchArea)
    , typeof(bool)
    , typeof(CaDrawingViewNdSearchAreaVisualHost)
    , new PropertyMetadata(default(bool))
    );

   // we need this property to check order of precedence to display mouse cursor visuals.
   public bool IsMouseOverNdSearchArea
   {
      get => (bool)GetValue(IsMouseOverNdSearchAreaProperty);
      set => SetValue(IsMouseOverNdSearchAreaProperty, value);
   }

   #endregion dependency properties

   #region methods

   protected override void ShowMouseCursorVisualWhileMouseOverArea(DrawingVisualBase mouseCursorVisual)
   {
      // Only CursorEchoVisualForIDrawingBase visuals are gated, and such a visual is skipped when
      // none of the four flags is true. Any other visual is added unconditionally.
      if (mouseCursorVisual is CursorEchoVisualForIDrawingBase)
      {
         if (IsMouseOverNdArea || IsMouseOverCdArea || IsMouseOverNdBarArea || IsMouseOverNdSearchArea)
            VisualCollection.Add(mouseCursorVisual);
      }
      else
      {
         VisualCollection.Add(mouseCursorVisual);
      }
   }

   protected override void UpdateCurrentActiveDrawingNdAreaDependentVisuals
   (
      IDrawingNdAreaBaseViewModel? oldDrawing,
      IDrawingNdAreaBaseViewModel? newDrawing
   )
   {
      base.UpdateCurrentActiveDrawingNdAreaDependentVisuals(oldDrawing, newDrawing);

      // Runs after the base update; a null drawing or any other drawing kind adds nothing here.
      if (newDrawing is IDrawingNdAreaMoveViewModel idrawingNdAreaMoveViewModel)
      {
         var drawingToolVisual = new CursorEchoVisualMoveNdSearchArea
         (
            this,
            ZoomValue,
            idrawingNdAreaMoveViewModel.Drawing
         );
         RenderedVisualCollection.Add(drawingToolVisual);

         ShowMouseCursorVisualWhileMouseOverArea(drawingToolVisual);
      }
   }

   #endregion methods
}
