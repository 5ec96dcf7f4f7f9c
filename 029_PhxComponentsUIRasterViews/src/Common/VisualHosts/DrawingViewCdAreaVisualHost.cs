/*
 * Hosts the visuals of the CD area. One control-data-kind echo visual is built for each model when
 * RasterImageControlDataKindGlobalStatusEchoModels changes. These echoes always stay in
 * RenderedVisualCollection, while IsCursorEchoVisible decides whether they sit in
 * VisualCollection. Their vertical position is CursorEchoRect.Y plus the vertical offset,
 * recomputed when either value changes. When the active drawing changes, tool and cursor-echo
 * visuals are created for move, insert-rows and delete-rows drawings. A hit-points bounding
 * rectangle visual is added whenever all visuals are created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.CursorEchos;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;
using Phx.Components.UI.RasterViews.ViewModels.Models;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Extensions;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.Common.VisualHosts;

public class DrawingViewCdAreaVisualHost : DrawingViewVisualHostBase
{
   #region dependency properties

   /// <summary>
   /// Changing this rectangle repositions the echo visuals, and only its Y is used.
   /// </summary>
   public static readonly DependencyProperty CursorEchoRectProperty;
#pragma warning disable CS1591
   public static readonly DependencyProperty RasterImageControlDataKindGlobalStatusEchoModelsProperty;
   /// <summary>
   /// Toggling this adds the echo visuals to VisualCollection or removes them, without rebuilding
   /// them.
   /// </summary>
   public static readonly DependencyProperty IsCursorEchoVisibleProperty;
#pragma warning restore CS1591

   public Rect CursorEchoRect
   {
      get => (Rect)GetValue(CursorEchoRectProperty);
      set => SetValue(CursorEchoRectProperty, value);
   }

   public bool IsCursorEchoVisible
   {
      get => (bool)GetValue(IsCursorEchoVisibleProperty);
      set => SetValue(IsCursorEchoVisibleProperty, value);
   }

   public IEnumerable<RasterImageControlDataKindEchoModel>? RasterImageControlDataKindGlobalStatusEchoModels
   {
      get => (IEnumerable<RasterImageControlDataKindEchoModel>?)GetValue(RasterImageControlDataKindGlobalStatusEchoModelsProperty);
      set => SetValue(RasterImageControlDataKindGlobalStatusEchoModelsProperty, value);
   }

   #endregion dependency properties

   #region constructors

   static DrawingViewCdAreaVisualHost()
   {
      #region potential dependency properties

      CursorEchoRectProperty = DependencyProperty.Register
      (
         nameof(CursorEchoRect)
       , typeof(Rect)
       , typeof(DrawingViewCdAreaVisualHost)
       , new FrameworkPropertyMetadata(default(Rect), CursorEchoRectPropertyChangedCallback)
      );

      // The callback is generic over CursorEchoVisualControlDataKind, which is the type
      // CreateAndAddVisualsToVisualCollections checks before building echoes.
      RasterImageControlDataKindGlobalStatusEchoModelsProperty = DependencyProperty.Register
      (
         nameof(RasterImageControlDataKindGlobalStatusEchoModels)
       , typeof(IEnumerable<RasterImageControlDataKindEchoModel>)
       , typeof(DrawingViewCdAreaVisualHost)
       , new FrameworkPropertyMetadata(default(IEnumerable<RasterImageControlDataKindEchoModel>)
          , ModelsPropertyChangedCallback<CursorEchoVisualControlDataKind>)
      );

      IsCursorEchoVisibleProperty = DependencyProperty.Register
      (
         nameof(IsCursorEchoVisible)
       , typeof(bool)
       , typeof(DrawingViewCdAreaVisualHost)
       , new FrameworkPropertyMetadata(default(bool), IsCursorEchoVisiblePropertyChangedCallback)
      );

      #endregion potential dependency properties
   }

   #endregion constructors

   #region methods

   public override void CreateAllVisuals()
   {
      base.CreateAllVisuals();
      // Nothing further is built until the element is initialized.
      if (!IsInitialized) return;

      HitPointsBoundingRectVisual = new HitPointsBoundingRectVisualCdArea
      (
         this,
         ZoomValue,
         HitPointsBoundingRect
      );
      RenderedVisualCollection.Add(HitPointsBoundingRectVisual);

      // Adds the first HitPointsBoundingRectVisualBase found in RenderedVisualCollection. That is
      // the one just created unless an earlier one is still held there.
      VisualCollection.Add
      (
         RenderedVisualCollection.OfType<HitPointsBoundingRectVisualBase>().FirstOrDefault()
      );
   }

   protected override void CreateAndAddVisualsToVisualCollections(Type type)
   {
      base.CreateAndAddVisualsToVisualCollections(type);

      // Only the echo type is handled here, and a null model collection builds nothing.
      if (type != typeof(CursorEchoVisualControlDataKind))
         return;

      if (RasterImageControlDataKindGlobalStatusEchoModels is null)
         return;

      // ToList makes the lazy factory run once, so the same instances are used in both
      // collections.
      var echos = CreateRasterImageControlDataKindEchos(RasterImageControlDataKindGlobalStatusEchoModels).ToList();

      // Echoes always go into RenderedVisualCollection so that ShowOrHideCursoEchoVisuals can move
      // them in later. They enter VisualCollection now, at index 0, only while IsCursorEchoVisible
      // is true.
      RenderedVisualCollection.AddRange(echos);
      if (IsCursorEchoVisible)
         VisualCollection.InsertRange(0, echos);
   }

   protected override void UpdateCurrentActiveDrawingNdAreaDependentVisuals
   (
      IDrawingNdAreaBaseViewModel? oldDrawing,
      IDrawingNdAreaBaseViewModel? newDrawing
   )
   {
      base.UpdateCurrentActiveDrawingNdAreaDependentVisuals(oldDrawing, newDrawing);

      // A null drawing or one of another kind matches no case and adds nothing after the base
      // update. Move drawings get only a cursor echo. Insert and delete drawings also get a tool
      // visual that always joins VisualCollection, while their cursor echo goes through
      // ShowMouseCursorVisualWhileMouseOverArea.
      switch (newDrawing)
      {
         case IDrawingNdAreaMoveViewModel:
         {
            var drawingToolVisual = new CursorEchoVisualMoveCdArea
            (
               this,
               ZoomValue,
               newDrawing.Drawing
            );
            RenderedVisualCollection.Add(drawingToolVisual);

            ShowMouseCursorVisualWhileMouseOverArea(drawingToolVisual);
            break;
         }
         case IDrawingNdAreaInsertRowsViewModel:
         {
            var drawingToolVisual = new InsertRowsDrawingToolVisual(this, ZoomValue, newDrawing);
            RenderedVisualCollection.Add(drawingToolVisual);
            VisualCollection.Add(drawingToolVisual);

            var cursorEchoVisual = new CursorEchoVisualInsertRow(this, ZoomValue, newDrawing.Drawing);
            RenderedVisualCollection.Add(cursorEchoVisual);

            ShowMouseCursorVisualWhileMouseOverArea(cursorEchoVisual);

            break;
         }
         case IDrawingNdAreaDeleteRowsViewModel:
         {
            var drawingToolVisual = new DeleteRowsDrawingToolVisual(this, ZoomValue, newDrawing);
            RenderedVisualCollection.Add(drawingToolVisual);
            VisualCollection.Add(drawingToolVisual);

            var cursorEchoVisual = new CursorEchoVisualDeleteRow(this, ZoomValue, newDrawing.Drawing);
            RenderedVisualCollection.Add(cursorEchoVisual);

            ShowMouseCursorVisualWhileMouseOverArea(cursorEchoVisual);

            break;
         }
      }
   }

   protected override void VerticalOffset_HasChanged(double newValue)
   {
      // Uses newValue rather than the property; for example, CursorEchoRect.Y 40 and newValue 120
      // place each echo at 160. Only echoes currently in VisualCollection are moved, and this
      // happens before the base handler runs.
      VisualCollection.OfType<CursorEchoVisualControlDataKind>().ForEach
      (d =>
      {
         d.SetVerticalPosition(CursorEchoRect.Y + newValue);
      });

      base.VerticalOffset_HasChanged(newValue);
   }

   /// <summary>
   /// Lazy, so each enumeration creates new visuals; this is why the call site uses ToList.
   /// </summary>
   private IEnumerable<CursorEchoVisualControlDataKind>
      CreateRasterImageControlDataKindEchos(IEnumerable<RasterImageControlDataKindEchoModel> rasterImageControlDataKindEchoModels) =>
      rasterImageControlDataKindEchoModels.Select(echoModel =>
      {
         var echoVisual = new CursorEchoVisualControlDataKind(this, ZoomValue, echoModel);
         return echoVisual;
      });

   private static void CursorEchoRectPropertyChangedCallback
      (DependencyObject d, DependencyPropertyChangedEventArgs e)
   {
      // The type check skips any other DependencyObject, and only the new value is forwarded.
      if (d is DrawingViewCdAreaVisualHost visual)
      {
         visual.UpdateCursorEchoRectDependentVisuals((Rect)e.NewValue);
      }
   }

   private static void IsCursorEchoVisiblePropertyChangedCallback
      (DependencyObject d, DependencyPropertyChangedEventArgs e)
   {
      if (d is DrawingViewCdAreaVisualHost visual)
      {
         visual.ShowOrHideCursoEchoVisuals((bool)e.NewValue);
      }
   }

   /// <summary>
   /// Shown echoes are appended at the end of VisualCollection, unlike those inserted at index 0 on
   /// creation. Hiding removes every echo of this kind from VisualCollection but leaves them in
   /// RenderedVisualCollection.
   /// </summary>
   private void ShowOrHideCursoEchoVisuals(bool showVisuals)
   {
      if (showVisuals)
      {
         var visualsToAdd =
            RenderedVisualCollection.OfType<CursorEchoVisualControlDataKind>().ToList();
         VisualCollection.AddRange(visualsToAdd);
      }
      else
      {
         var visualsToRemove =
            VisualCollection.OfType<CursorEchoVisualControlDataKind>().ToList();

         VisualCollection.RemoveRange(visualsToRemove);
      }
   }

   /// <summary>
   /// Applies the same sum as VerticalOffset_HasChanged, using the current VerticalOffset: a new Y
   /// of 50 with an offset of 100 gives 150.
   /// </summary>
   private void UpdateCursorEchoRectDependentVisuals(Rect cursorEchoRect)
   {
      VisualCollection.OfType<CursorEchoVisualControlDataKind>().ForEach
      (d =>
      {
         d.SetVerticalPosition(cursorEchoRect.Y + VerticalOffset);
      });
   }

   #endregion methods
}
