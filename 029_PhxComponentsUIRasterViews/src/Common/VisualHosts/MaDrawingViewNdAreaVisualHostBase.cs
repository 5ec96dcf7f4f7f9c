/*
 * Hosts the Ma segment visuals of a drawing view area on top of the shared area host behavior.
 * When the base asks for visuals of type MaSegmentVisual, one visual is built per model in
 * MaSegmentModels and placed at the start of VisualCollection. Hovering a segment moves it to just
 * after the last segment, so it draws above the others. Each change to
 * CurrentActionedRowColumnIndexPosition is pushed to every CursorEchoVisualInsertModuleInMa found
 * in RenderedVisualCollection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Phx.Extensions;
using Phx.Extensions.UI;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.CursorEchos;
using Phx.Components.UI.RasterViews.ViewModels.Models;
using Phx.Components.Data;
using IPosition = Phx.Components.Data.Position<int>;

namespace Phx.Components.UI.RasterViews.Common.VisualHosts
{
    public abstract class MaDrawingViewNdAreaVisualHostBase : DrawingViewNdAreaVisualHostBase
    {
        #region Properties

        /// <summary>
        /// Changing this value runs the callback at the end of the class, which forwards the
        /// previous position to the insert-module cursor echoes.
        /// </summary>
        public static readonly DependencyProperty CurrentActionedRowColumnIndexPositionProperty =
          DependencyProperty.Register("CurrentActionedRowColumnIndexPosition", typeof(IPosition), typeof(MaDrawingViewNdAreaVisualHostBase),
              new FrameworkPropertyMetadata(default(IPosition), CurrentActionedRowColumnIndexPositionPropertyChangedCallback));

        public IPosition CurrentActionedRowColumnIndexPosition
        {
            get { return (IPosition)GetValue(CurrentActionedRowColumnIndexPositionProperty); }
            set { SetValue(CurrentActionedRowColumnIndexPositionProperty, value); }
        }

        public override DrawingVisualBase DrawingVisualUnderMouse
        {
            get { return base.DrawingVisualUnderMouse; }
            set
            {
                // Returning on an unchanged value skips both the base setter and the reordering.
                if (DrawingVisualUnderMouse == value)
                    return;

                base.DrawingVisualUnderMouse = value;

                if (DrawingVisualUnderMouse is MaSegmentVisual drawingVisualUnderMouse)
                {
                    // Move drawingVisualUnderMouse to top.

                    var maSegmentVisuals = VisualCollection.OfType<MaSegmentVisual>().ToList();
                    // With only one segment there is nothing to reorder.
                    if (maSegmentVisuals.Count > 1)
                    {
                        // Example: with segments A, B, C followed by another visual X, hovering A
                        // finds C at index 2. Removing A gives B, C, X, and inserting at 2 gives
                        // B, C, A, X, so the hovered segment comes after the other segments but
                        // stays before X. Hovering C leaves the order unchanged.
                        var index = VisualCollection.IndexOf(maSegmentVisuals.Last());
                        VisualCollection.Remove(drawingVisualUnderMouse);
                        VisualCollection.Insert(index, drawingVisualUnderMouse);
                    }
                }
            }
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// The change callback is the base's generic models handler, instantiated for
        /// MaSegmentVisual.
        /// </summary>
        public static readonly DependencyProperty MaSegmentModelsProperty = DependencyProperty.Register("MaSegmentModels",
                                                                                                        typeof(IReadOnlyCollection<MaSegmentModel>), typeof(MaDrawingViewNdAreaVisualHostBase),
                                                                                                        new FrameworkPropertyMetadata(default(IReadOnlyCollection<MaSegmentModel>), ModelsPropertyChangedCallback<MaSegmentVisual>));

        public IReadOnlyCollection<MaSegmentModel> MaSegmentModels
        {
            get { return (IReadOnlyCollection<MaSegmentModel>)GetValue(MaSegmentModelsProperty); }
            set { SetValue(MaSegmentModelsProperty, value); }
        }

        protected override void CreateAndAddVisualsToVisualCollections(System.Type type)
        {
            base.CreateAndAddVisualsToVisualCollections(type);

            if (type == typeof(MaSegmentVisual))
            {
                // ToList builds the visuals once, so the same instances go into both collections;
                // the lazy Select would otherwise create new visuals on each enumeration.
                var maSegments = CreateMaSegments(MaSegmentModels).ToList();

                RenderedVisualCollection.AddRange(maSegments);
                // Inserting at index 0 puts the segments at the front of VisualCollection, the end
                // the hover reordering moves a segment away from to bring it to the top.
                VisualCollection.InsertRange(0, maSegments);
            }
        }

        #endregion       

        private IEnumerable<MaSegmentVisual> CreateMaSegments(IEnumerable<MaSegmentModel> maSegmentModels)
        {
            // Each visual gets this host, the zoom value at the time it is created, and its own
            // model.
            return maSegmentModels
                .Select(MaSegmentModel => new MaSegmentVisual(this, ZoomValue, MaSegmentModel));
        }

        #region Events

        /// <summary>
        /// Passes the previous value, e.OldValue, to each echo; an old value that is null or not a
        /// position arrives as null.
        /// </summary>
        private static void CurrentActionedRowColumnIndexPositionPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            (d as VisualHostBase)?.RenderedVisualCollection
                                 .OfType<CursorEchoVisualInsertModuleInMa>()
                                 .ForEach(_ => _.UpdateValuesForRowColumnIndexPosition(e.OldValue as IPosition?));

        #endregion
    }
}
