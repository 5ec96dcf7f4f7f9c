/*
 * Extends the ND area visual host with one kind of model-driven visual: a CaSegmentVisual for each
 * model in CaSegmentModels. Setting CaSegmentModels fires a callback generic over CaSegmentVisual.
 * That is the same type the CreateAndAddVisualsToVisualCollections override reacts to by building
 * the visuals, recording them in RenderedVisualCollection and placing them at the front of
 * VisualCollection. The DrawingVisualUnderMouse setter then reorders those segments as the mouse
 * moves over them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals;
using Phx.Components.UI.RasterViews.ViewModels.Models;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.Common.VisualHosts;

public abstract class CaDrawingViewNdAreaVisualHostBase : DrawingViewNdAreaVisualHostBase
{
   #region static fields and constants

   public static readonly DependencyProperty CaSegmentModelsProperty;

   #endregion static fields and constants

   #region constructors

   static CaDrawingViewNdAreaVisualHostBase()
   {
      #region potential dependency properties

      CaSegmentModelsProperty = DependencyProperty.Register
      (
         "CaSegmentModels"
       , typeof(IReadOnlyCollection<CaSegmentModel>)
       , typeof(CaDrawingViewNdAreaVisualHostBase)
       , new FrameworkPropertyMetadata(default(IReadOnlyCollection<CaSegmentModel>)
          , ModelsPropertyChangedCallback<CaSegmentVisual>)
      );

      #endregion potential dependency properties
   }

   #endregion constructors

   #region dependency properties

   public IReadOnlyCollection<CaSegmentModel> CaSegmentModels
   {
      get => (IReadOnlyCollection<CaSegmentModel>)GetValue(CaSegmentModelsProperty);
      set => SetValue(CaSegmentModelsProperty, value);
   }

   #endregion dependency properties

   public override DrawingVisualBase? DrawingVisualUnderMouse
   {
      get => base.DrawingVisualUnderMouse;

      set
      {
         // Reassigning the same visual returns before the base setter runs, so a hovered segment
         // is not moved again on every repeated assignment.
         if (ReferenceEquals(DrawingVisualUnderMouse, value)) return;

         base.DrawingVisualUnderMouse = value;

         // Change visual order so selection of visual chances.
         if (DrawingVisualUnderMouse is CaSegmentVisual caSegmentVisual)
         {
            var caSegmentVisuals = VisualCollection.OfType<CaSegmentVisual>().ToList();
            // A single segment has nothing to be reordered against, so the list is left as it is.
            if (caSegmentVisuals.Count > 1)
            {
               var lastInList = caSegmentVisuals.Last();
               // Moves the hovered segment into the slot of the last segment in VisualCollection
               // and leaves non-segment visuals in place. For example, with [A, B, C, X] and A
               // hovered, C is at index 2. Removing A gives [B, C, X], and inserting at 2 gives
               // [B, C, A, X]. If C itself is hovered, the list ends unchanged.
               var insertIndex = VisualCollection.IndexOf(lastInList);
               VisualCollection.Remove(caSegmentVisual);
               VisualCollection.Insert(insertIndex, caSegmentVisual);
            }
         }
      }
   }

   protected override void CreateAndAddVisualsToVisualCollections(Type type)
   {
      base.CreateAndAddVisualsToVisualCollections(type);

      if (type == typeof(CaSegmentVisual))
      {
         // ToList runs the lazy CreateCaSegments once, so the same instances go into both
         // collections. CaSegmentModels must be non-null here, because Select throws
         // ArgumentNullException on a null source.
         var caSegmentVisuals = CreateCaSegments(CaSegmentModels).ToList();
         RenderedVisualCollection.AddRange(caSegmentVisuals);
         // Inserting at index 0 puts the segments before every visual already in VisualCollection.
         VisualCollection.InsertRange(0, caSegmentVisuals);
      }
   }

   private IEnumerable<CaSegmentVisual> CreateCaSegments
      (IEnumerable<CaSegmentModel> caSegmentModels) =>
      caSegmentModels.Select(caSegmentModel =>
      {
         var caSegmentVisual = new CaSegmentVisual(this, ZoomValue, caSegmentModel);
         return caSegmentVisual;
      });
}
