/*
 * Keeps a set of drawing visuals in step with the state of a raster drawing view. Dependency
 * properties for grasper models, the active drawing view model and a hit-points bounding rectangle
 * trigger static callbacks that rebuild or update visuals. Overrides of the base-class hooks pass
 * cursor position, panel size and scroll offsets to the cursor echo and selection visuals held in
 * RenderedVisualCollection. A change to GrasperModels removes the grasper visuals and re-creates
 * them, and that re-creation then copies the grasper mid-cell positions into the start/end point
 * tool visual. A change of the active drawing view model removes every drawing tool visual and
 * cursor echo visual.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Native;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.CursorEchos;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.MouseCursorEchos;
using Phx.Components.UI.RasterViews.Models;
using Phx.Components.UI.RasterViews.ViewModels.Models;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Extensions;

namespace Phx.Components.UI.RasterViews.Common.VisualHosts
{
    public abstract class DrawingViewVisualHostBase : VisualHostBase
    {
        /// <summary>
        /// Identifies the HitPointsBoundingRectProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty HitPointsBoundingRectProperty = DependencyProperty
            .Register(
            nameof(HitPointsBoundingRect),
            typeof(Rect),
            typeof(DrawingViewVisualHostBase),
            new FrameworkPropertyMetadata(default(Rect),
                HitPointsBoundingRectPropertyChangedCallback));

        /// <summary>
        /// Identifies the GrasperModelsProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty GrasperModelsProperty =
            DependencyProperty.Register(
                nameof(GrasperModels),
                typeof(IEnumerable<GrasperModel>),
                typeof(DrawingViewVisualHostBase),
                new FrameworkPropertyMetadata(null, GrasperModelsPropertyChangedCallback));

        /// <summary>
        /// A change runs UpdateCurrentActiveDrawingNdAreaDependentVisuals with the old and new view
        /// models. The value also decides whether later HitPointsBoundingRect changes are shown or
        /// cleared.
        /// </summary>
        public static readonly DependencyProperty CurrentActiveDrawingNdAreaViewModelProperty =
            DependencyProperty.Register(
                nameof(CurrentActiveDrawingNdAreaViewModel),
                typeof(IDrawingNdAreaBaseViewModel),
                typeof(DrawingViewVisualHostBase),
                new FrameworkPropertyMetadata(null, CurrentActiveDrawingNdAreaViewModelPropertyChangedCallback));

        /// <summary>
        /// No change callback is registered, so setting the raster image does not by itself rebuild
        /// any visual.
        /// </summary>
        public static readonly DependencyProperty RasterImageProperty = DependencyProperty
            .Register(
                nameof(RasterImage),
                typeof(IRasterImage),
                typeof(DrawingViewVisualHostBase),
                new PropertyMetadata(null));

        /// <summary>
        /// The referenced area hosts below are only stored. None has a change callback, so swapping
        /// one triggers no visual update here.
        /// </summary>
        public static readonly DependencyProperty ReferencedCdAreaDrawingVisualHostProperty = DependencyProperty
            .Register(
                nameof(ReferencedCdAreaDrawingVisualHost),
                typeof(DrawingViewVisualHostBase),
                typeof(DrawingViewVisualHostBase),
                new PropertyMetadata(null));

        public static readonly DependencyProperty ReferencedNdAreaDrawingVisualHostProperty = DependencyProperty
            .Register(
                nameof(ReferencedNdAreaDrawingVisualHost),
                typeof(DrawingViewVisualHostBase),
                typeof(DrawingViewVisualHostBase),
                new PropertyMetadata(null));

        public static readonly DependencyProperty ReferencedNdBarAreaDrawingVisualHostProperty = DependencyProperty
            .Register(
                nameof(ReferencedNdBarAreaDrawingVisualHost),
                typeof(DrawingViewVisualHostBase),
                typeof(DrawingViewVisualHostBase),
                new PropertyMetadata(null));

        public static readonly DependencyProperty ReferencedNdSearchAreaDrawingVisualHostProperty = DependencyProperty
            .Register(
                nameof(ReferencedNdSearchAreaDrawingVisualHost),
                typeof(DrawingViewVisualHostBase),
                typeof(DrawingViewVisualHostBase),
                new PropertyMetadata(null));

        #region Properties

        public IDrawingNdAreaBaseViewModel CurrentActiveDrawingNdAreaViewModel
        {
            get { return (IDrawingNdAreaBaseViewModel)GetValue(CurrentActiveDrawingNdAreaViewModelProperty); }
            set { SetValue(CurrentActiveDrawingNdAreaViewModelProperty, value); }
        }

        public IReadOnlyCollection<GrasperModel> GrasperModels
        {
            get { return (IReadOnlyCollection<GrasperModel>)GetValue(GrasperModelsProperty); }
            set { SetValue(GrasperModelsProperty, value); }
        }
        
        public Rect HitPointsBoundingRect
        {
            get { return (Rect)GetValue(HitPointsBoundingRectProperty); }
            set { SetValue(HitPointsBoundingRectProperty, value); }
        }

        /// <summary>
        /// This is a plain CLR property, not a dependency property. The HitPointsBoundingRect
        /// callback writes to it on every change, so it has to hold a visual before that property
        /// changes.
        /// </summary>
        public HitPointsBoundingRectVisualBase HitPointsBoundingRectVisual { get; set; }

        /// <summary>
        /// Gets or sets the RasterImage to be used for this visualization.
        /// </summary>
        /// <value>
        /// The raster image.
        /// </value>
        public IRasterImage RasterImage
        {
            get { return (IRasterImage)GetValue(RasterImageProperty); }
            set { SetValue(RasterImageProperty, value); }
        }

        public DrawingViewVisualHostBase ReferencedCdAreaDrawingVisualHost
        {
            get { return (DrawingViewVisualHostBase)GetValue(ReferencedCdAreaDrawingVisualHostProperty); }
            set { SetValue(ReferencedCdAreaDrawingVisualHostProperty, value); }
        }

        public DrawingViewVisualHostBase ReferencedNdAreaDrawingVisualHost
        {
            get { return (DrawingViewVisualHostBase)GetValue(ReferencedNdAreaDrawingVisualHostProperty); }
            set { SetValue(ReferencedNdAreaDrawingVisualHostProperty, value); }
        }

        public DrawingViewVisualHostBase ReferencedNdBarAreaDrawingVisualHost
        {
            get { return (DrawingViewVisualHostBase)GetValue(ReferencedNdBarAreaDrawingVisualHostProperty); }
            set { SetValue(ReferencedNdBarAreaDrawingVisualHostProperty, value); }
        }

        public DrawingViewVisualHostBase ReferencedNdSearchAreaDrawingVisualHost
        {
            get
            {
                return (DrawingViewVisualHostBase)GetValue(ReferencedNdSearchAreaDrawingVisualHostProperty);
            }
            set { SetValue(ReferencedNdSearchAreaDrawingVisualHostProperty, value); }
        }

        #endregion Properties

        #region VisualHostBase-Override methods

        /// <summary>
        /// Column echoes take the X (column) index and delete/insert row echoes take the Y (row)
        /// index. For example, the position (5, 12) moves column echoes to column 5 and row echoes
        /// to row 12.
        /// </summary>
        protected override void AdjustCursorPositionDependentElements(Data.Position<int> newRowColumnIndexPosition)
        {
            RenderedVisualCollection.OfType<CursorEchoVisualColumnBase>().ForEach(d =>
            {
                d.CurrentActionedColumnIndexPosition = newRowColumnIndexPosition.X;
            });
            RenderedVisualCollection.OfType<CursorEchoVisualDeleteInsertRowBase>().ForEach(d =>
            {
                d.RowIndexPosition = newRowColumnIndexPosition.Y;
            });
        }

        /// <summary>
        /// Each echo kind is resized first and only then re-placed at its stored index, so the
        /// placement uses the new extent. Row echoes follow the panel width and column echoes
        /// follow its height. Selection visuals rebuild their geometry before they are drawn again.
        /// </summary>
        protected override void AdjustPanelSizeDependentElements(Size newPanelSize)
        {
            RenderedVisualCollection.OfType<CursorEchoVisualDeleteInsertRowBase>().ForEach(d =>
            {
                d.ChangeWidth(newPanelSize.Width);
            });
            RenderedVisualCollection.OfType<CursorEchoVisualDeleteInsertRowBase>().ForEach(d =>
            {
                d.SetCursorAtCurrentRowIndexPosition();
            });
            RenderedVisualCollection.OfType<CursorEchoVisualColumnBase>().ForEach(d =>
            {
                d.ChangeHeight(newPanelSize.Height);
            });
            RenderedVisualCollection.OfType<CursorEchoVisualColumnBase>().ForEach(d =>
            {
                d.SetCursorAtCurrentColumnIndexPosition();
            });

            foreach (var selectionVisual in RenderedVisualCollection.OfType<SelectionBoundingRectNdAreaVisual>())
            {
                selectionVisual.CreateGeometry();
                selectionVisual.InitiateDrawing();
            }
        }

        /// <summary>
        /// Called after grasper visuals are created. If no start/end point tool visual is present,
        /// nothing changes.
        /// </summary>
        protected virtual void CreateShowAndUpdateGrasperModelBasedVisuals()
        {
            // only one active grasper usable
            var visual = VisualCollection.OfType<StartEndPointToolDrawingVisualBase>().FirstOrDefault();

            if (visual != null)
            {
                // A null or empty GrasperModels value gives an empty point array.
                var grasperModels = (IEnumerable<GrasperModel>)GetValue(GrasperModelsProperty);
                // For example, two grasper models give a two-element array of their
                // MidCellPosition values, in model order.
                visual.GrasperPoints = (grasperModels ?? Enumerable.Empty<GrasperModel>()).Select(d => d.MidCellPosition).ToArray();
            }
        }

        /// <summary>
        /// Horizontal scrolling is passed only to delete/insert row echoes. Vertical scrolling goes
        /// only to column echoes.
        /// </summary>
        protected override void HorizontalOffset_HasChanged(double newValue)
        {
            RenderedVisualCollection.OfType<CursorEchoVisualDeleteInsertRowBase>().ForEach(d =>
            {
                d.SetHorizontalOffset(newValue);
            });
        }

        /// <summary>
        /// The base method creates the visuals for the type first. Only for GrasperVisualBase are
        /// the grasper points then pushed into the tool visual, so the points follow every
        /// GrasperModels change.
        /// </summary>
        protected override void CreateAndAddVisualsToVisualCollections(Type type)
        {
            base.CreateAndAddVisualsToVisualCollections(type);

            if (type == typeof(GrasperVisualBase))
            {
                CreateShowAndUpdateGrasperModelBasedVisuals();
            }
        }

        /// <summary>
        /// Cursor echoes for drawing are added only while the mouse is over the ND, CD or ND bar
        /// area. Any other cursor visual is added unconditionally.
        /// </summary>
        protected virtual void ShowMouseCursorVisualWhileMouseOverArea(DrawingVisualBase mouseCursorVisual)
        {
            if (mouseCursorVisual is CursorEchoVisualForIDrawingBase)
            {
                if (IsMouseOverNdArea || IsMouseOverCdArea || IsMouseOverNdBarArea)
                {
                    VisualCollection.Add(mouseCursorVisual);
                }
            }
            else
            {
                VisualCollection.Add(mouseCursorVisual);
            }
        }

        /// <summary>
        /// This base version ignores both arguments and removes every drawing tool and cursor echo
        /// visual from this host. Overrides can then build visuals for the new view model.
        /// </summary>
        protected virtual void UpdateCurrentActiveDrawingNdAreaDependentVisuals(
            IDrawingNdAreaBaseViewModel oldDrawing,
            IDrawingNdAreaBaseViewModel newDrawing)
        {
            CleanupAndRemoveVisualsFromVisualCollections<DrawingToolVisualBase>(this);
            CleanupAndRemoveVisualsFromVisualCollections<CursorEchoVisualBase>(this);
        }

        protected override void VerticalOffset_HasChanged(double newValue)
        {
            RenderedVisualCollection.OfType<CursorEchoVisualColumnBase>().ForEach(d =>
            {
                d.SetVerticalOffset(newValue);
            });
        }

        /// <summary>
        /// This static metadata callback routes the change to the instance method. Either the old
        /// or the new value can be null.
        /// </summary>
        private static void CurrentActiveDrawingNdAreaViewModelPropertyChangedCallback(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is DrawingViewVisualHostBase sender)
            {
                sender.UpdateCurrentActiveDrawingNdAreaDependentVisuals(
                    (IDrawingNdAreaBaseViewModel)e.OldValue,
                    (IDrawingNdAreaBaseViewModel)e.NewValue);
            }
        }

        /// <summary>
        /// Removing the old grasper visuals before re-creating them leaves exactly one set of
        /// visuals after each change of the collection.
        /// </summary>
        private static void GrasperModelsPropertyChangedCallback(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is DrawingViewVisualHostBase sender)
            {
                CleanupAndRemoveVisualsFromVisualCollections<GrasperVisualBase>(sender);

                sender.CreateAndAddVisualsToVisualCollections(typeof(GrasperVisualBase));
            }
        }

        private static void HitPointsBoundingRectPropertyChangedCallback(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is DrawingViewVisualHostBase sender)
            {
                var viewModel = sender.CurrentActiveDrawingNdAreaViewModel;
                // For rotate, scale and suspend-insert view models, the bounding rectangle is
                // cleared to Rect.Empty instead of showing the new value. The check uses the view
                // model active at the moment of the change, and a later switch of view model does
                // not re-run it.
                if (viewModel is IDrawingNdAreaRotateSelectionViewModel ||
                    viewModel is IDrawingNdAreaRotateViewModel ||
                    viewModel is IDrawingNdAreaScaleSelectionViewModel ||
                    viewModel is IDrawingNdAreaScaleViewModel ||
                    viewModel is IDrawingNdAreaSuspendInsertViewModel)
                {
                    sender.HitPointsBoundingRectVisual.CurrentBoundingRect = Rect.Empty;
                }
                else
                {
                    sender.HitPointsBoundingRectVisual.CurrentBoundingRect = (Rect)e.NewValue;
                }
            }
        }

        #endregion VisualHostBase-Override methods
    }
}
