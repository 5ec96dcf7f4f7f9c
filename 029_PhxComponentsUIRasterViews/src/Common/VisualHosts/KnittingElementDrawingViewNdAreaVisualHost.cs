/*
 * An ND-area host that adds visuals for tile items, repeat segments and a single tile back
 * reference. Each of the three dependency properties registers the shared generic
 * ModelsPropertyChangedCallback, typed with its visual class. The override of
 * CreateAndAddVisualsToVisualCollections builds visuals from the current property value, and each
 * visual is bound to this host and the current ZoomValue. Tile and segment visuals are inserted at
 * the start of VisualCollection, while the back reference is placed next to the last tile visual
 * or at the end.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals;
using Phx.Components.UI.RasterViews.ViewModels.Models;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.Common.VisualHosts
{
    public class KnittingElementDrawingViewNdAreaVisualHost : DrawingViewNdAreaVisualHost
    {
        /// <summary>
        /// Identifies the KeTileItemBackReferenceModelProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty KeTileItemBackReferenceModelProperty =
            DependencyProperty.Register(
                nameof(KeTileItemBackReferenceModel),
                typeof(KeTileItemModel),
                typeof(KnittingElementDrawingViewNdAreaVisualHost),
                new FrameworkPropertyMetadata(
                    null,
                    ModelsPropertyChangedCallback<KeTileItemBackReferenceVisual>));

        /// <summary>
        /// Identifies the KeTileItemModelsProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty KeTileItemModelsProperty = DependencyProperty.Register(
            nameof(KeTileItemModels),
            typeof(IReadOnlyCollection<KeTileItemModel>),
            typeof(KnittingElementDrawingViewNdAreaVisualHost),
            new FrameworkPropertyMetadata(null, ModelsPropertyChangedCallback<KeTileItemVisual>));

        /// <summary>
        /// Identifies the RepeatSegmentModelsProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty RepeatSegmentModelsProperty =
            DependencyProperty.Register(
                nameof(RepeatSegmentModels),
                typeof(IReadOnlyCollection<RepeatSegmentItemModel>),
                typeof(KnittingElementDrawingViewNdAreaVisualHost),
                new FrameworkPropertyMetadata(null, ModelsPropertyChangedCallback<RepeatSegmentItemVisual>));

        /// <summary>
        /// Gets or sets the ke tile item back reference model.
        /// </summary>
        public KeTileItemModel KeTileItemBackReferenceModel
        {
            get { return (KeTileItemModel)GetValue(KeTileItemBackReferenceModelProperty); }
            set { SetValue(KeTileItemBackReferenceModelProperty, value); }
        }

        /// <summary>
        /// Gets or sets the knit tecnics elements to display.
        /// </summary>
        public IReadOnlyCollection<KeTileItemModel> KeTileItemModels
        {
            get { return (IReadOnlyCollection<KeTileItemModel>)GetValue(KeTileItemModelsProperty); }
            set { SetValue(KeTileItemModelsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the list repeat segment models.
        /// </summary>
        public IReadOnlyCollection<RepeatSegmentItemModel> RepeatSegmentModels
        {
            get { return (IReadOnlyCollection<RepeatSegmentItemModel>)GetValue(RepeatSegmentModelsProperty); }
            set { SetValue(RepeatSegmentModelsProperty, value); }
        }

        #region VisualHostBase-Override methods

        /// <summary>
        /// The base creation runs first, and then the method branches on the requested visual type.
        /// Each sequence is materialized with ToList, so RenderedVisualCollection and
        /// VisualCollection receive the same visual instances. Enumerating the lazy Select twice
        /// would construct separate visuals for each collection.
        /// </summary>
        protected override void CreateAndAddVisualsToVisualCollections(System.Type type)
        {
            base.CreateAndAddVisualsToVisualCollections(type);

            if (type == typeof(KeTileItemVisual))
            {
                var keTileItemVisuals = CreateKeTileVisuals(KeTileItemModels).ToList();

                RenderedVisualCollection.AddRange(keTileItemVisuals);
                // The new visuals are inserted as one block at index 0, keeping model order, ahead
                // of any visuals already in the collection.
                VisualCollection.InsertRange(0, keTileItemVisuals);
            }
            else if (type == typeof(RepeatSegmentItemVisual))
            {
                var repeatSegmentItemVisuals = CreateRepeatSegmentVisuals(RepeatSegmentModels).ToList();

                RenderedVisualCollection.AddRange(repeatSegmentItemVisuals);
                VisualCollection.InsertRange(0, repeatSegmentItemVisuals);
            }
            else if (type == typeof(KeTileItemBackReferenceVisual) && KeTileItemBackReferenceModel != null)
            {
                var keTileItemBackReferenceVisual = CreateKeTileReferenceVisual(KeTileItemBackReferenceModel);
                RenderedVisualCollection.Add(keTileItemBackReferenceVisual);
                VisualCollection.Add(keTileItemBackReferenceVisual);

                // With two or more tile visuals, the back reference is moved from the end to the
                // index of the last tile visual, which pushes that tile one place later. For
                // example, tiles at 0, 1 and 2 with the reference appended at 5 give insertIndex
                // 2, so the order becomes tile, tile, reference, tile. With zero or one tile
                // visual, the reference stays at the end.
                var keTileItemVisuals = VisualCollection.OfType<KeTileItemVisual>().ToList();
                if (keTileItemVisuals.Count > 1)
                {
                    var insertIndex = VisualCollection.IndexOf(keTileItemVisuals.Last());
                    VisualCollection.Remove(keTileItemBackReferenceVisual);
                    VisualCollection.Insert(insertIndex, keTileItemBackReferenceVisual);
                }
            }
        }

        private KeTileItemBackReferenceVisual CreateKeTileReferenceVisual(
            KeTileItemModel keTileItemModel)
        {
            // The visual is bound to this host and to the zoom value current at creation time.
            return new KeTileItemBackReferenceVisual(this, ZoomValue, keTileItemModel);
        }

        private IEnumerable<KeTileItemVisual> CreateKeTileVisuals(
            IEnumerable<KeTileItemModel> keTileItemModels)
        {
            // Selection is deferred, so a visual is constructed on each enumeration. The caller
            // enumerates once, through ToList.
            return keTileItemModels.Select(keTileItemModel =>
                new KeTileItemVisual(this, ZoomValue, keTileItemModel));
        }

        private IEnumerable<RepeatSegmentItemVisual> CreateRepeatSegmentVisuals(
            IEnumerable<RepeatSegmentItemModel> repeatSegmentItemModels)
        {
            // As with tiles, one visual is created per segment model in model order, each bound to
            // this host and the current ZoomValue.
            return repeatSegmentItemModels.Select(repeatSegmentItemModel =>
                new RepeatSegmentItemVisual(this, ZoomValue, repeatSegmentItemModel));
        }

        #endregion VisualHostBase-Override methods
    }
}
