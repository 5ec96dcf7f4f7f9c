/*
 * Adds area-specific visuals on top of DrawingViewVisualHostBase: a hit-point bounding rectangle,
 * a needle pin reference mark, a selection bounding rectangle, graspers, and one tool visual per
 * kind of active drawing view model. Creation runs through overrides of base hooks, and each
 * visual built here is put into RenderedVisualCollection and, except for cursor echoes, also into
 * VisualCollection. Dependency property callbacks link bound values to visuals: the horizontal
 * offset refreshes the selection rectangles, and the info-visibility flag is pushed into the
 * stored HitPointsBoundingRectVisual. Which graspers appear depends on the type and WorkingMode of
 * CurrentActiveDrawingNdAreaViewModel.
 */
using Phx.Extensions;
using Phx.Extensions.UI;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.CursorEchos;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.PinVisuals;
using Phx.Components.UI.RasterViews.Common.Interfaces;
using Phx.Components.UI.RasterViews.ViewModels.Models;
using Phx.Components.UI.RasterViews.ViewModels.Models.PinModels;
using Phx.Components.UI.RasterViews.ViewModels.ToolTips;
using Phx.Components.ViewModelFactory.Drawing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Phx.Components.UI.RasterViews.Common.VisualHosts
{
    /// <summary>An area related visual host for <see cref="IDrawingNdAreaBaseViewModel"/>.</summary>
    /// <seealso cref="DrawingViewVisualHostBase"/>
    public abstract class DrawingViewNdAreaVisualHostBase : DrawingViewVisualHostBase
    {
        #region Fields

        /// <summary>The offset of the raster image.</summary>
        public static readonly DependencyProperty RasterImageHorizontalStateOffsetProperty = DependencyProperty.Register(nameof(RasterImageHorizontalStateOffset), typeof(int), typeof(DrawingViewNdAreaVisualHostBase), new FrameworkPropertyMetadata(0, RasterImageHorizontalStateOffsetPropertyChangedCallback));
        /// <summary>The is hit points bounding rectangle information visible property</summary>
        public static readonly DependencyProperty IsHitPointsBoundingRectInfoVisibleProperty = DependencyProperty.Register(nameof(IsHitPointsBoundingRectInfoVisible), typeof(bool), typeof(DrawingViewNdAreaVisualHostBase), new FrameworkPropertyMetadata(default(bool), IsHitPointBoundingRectInfoVisiblePropertyCallback));

        /// <summary>The drawing visual screen tip view model property data</summary>
        public static readonly DependencyProperty DrawingVisualScreenTipViewModelProperty = DependencyProperty.Register(nameof(DrawingVisualScreenTipViewModel), typeof(DrawingVisualScreenTipViewModel), typeof(DrawingViewNdAreaVisualHostBase), new PropertyMetadata(default(DrawingVisualScreenTipViewModel)));
        /// <summary>The needle pin reference mark model property</summary>
        public static readonly DependencyProperty NeedlePinReferenceMarkModelProperty = DependencyProperty.Register(nameof(NeedlePinReferenceMarkModel), typeof(NeedlePinReferenceMarkModel), typeof(DrawingViewNdAreaVisualHostBase), new FrameworkPropertyMetadata(default(NeedlePinReferenceMarkModel), ModelsPropertyChangedCallback<NeedlePinReferenceMarkVisual>));
        /// <summary>The selection bounding rectangle area model property</summary>
        public static readonly DependencyProperty SelectionBoundingRectNdAreaModelProperty = DependencyProperty.Register(nameof(SelectionBoundingRectNdAreaModel), typeof(Rect), typeof( DrawingViewNdAreaVisualHostBase), new FrameworkPropertyMetadata(default(Rect), ModelsPropertyChangedCallback <SelectionBoundingRectNdAreaVisual>));
        #endregion Fields
        protected DrawingViewNdAreaVisualHostBase()
        {
            // Zeroing the tool tip's MaxWidth and Height gives it no size unless they are set
            // again later.
            DrawingVisualToolTip.MaxWidth = 0;
            DrawingVisualToolTip.Height = 0;
        }

        #region Properties

        /// <summary>Gets or sets the drawing visual screen tip view model.</summary>
        /// <value>The drawing visual screen tip view model.</value>
        public DrawingVisualScreenTipViewModel DrawingVisualScreenTipViewModel { get => (DrawingVisualScreenTipViewModel)GetValue(DrawingVisualScreenTipViewModelProperty); set => SetValue(DrawingVisualScreenTipViewModelProperty, value); }
        /// <summary>Gets or sets a value indicating whether this instance is hit points bounding rectangle information visible.</summary>
        /// <value>
        /// <c>true</c> if this instance is hit points bounding rectangle information visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsHitPointsBoundingRectInfoVisible { get => (bool)GetValue(IsHitPointsBoundingRectInfoVisibleProperty); set => SetValue(IsHitPointsBoundingRectInfoVisibleProperty, value); }
        /// <summary>Gets or sets the needle pin reference mark model.</summary>
        /// <value>The needle pin reference mark model.</value>
        public NeedlePinReferenceMarkModel NeedlePinReferenceMarkModel { get => (NeedlePinReferenceMarkModel)GetValue(NeedlePinReferenceMarkModelProperty); set => SetValue(NeedlePinReferenceMarkModelProperty, value); }

        /// <summary>Gets or sets the value for the RasterImageHorizontalStateOffset.</summary>
        /// <value>The value for the RasterImageHorizontalStateOffset.</value>
        public int RasterImageHorizontalStateOffset { get => (int)GetValue(RasterImageHorizontalStateOffsetProperty); set => SetValue(RasterImageHorizontalStateOffsetProperty, value); }

        /// <summary>Gets or sets the selection bounding rectangle area model.</summary>
        /// <value>The selection bounding rectangle area model.</value>
        public Rect SelectionBoundingRectNdAreaModel { get => (Rect)GetValue(SelectionBoundingRectNdAreaModelProperty); set => SetValue(SelectionBoundingRectNdAreaModelProperty, value); }
        #endregion Properties
        #region Methods

        public override void CreateAllVisuals()
        {
            // The base builds its visuals first; the hit-point rectangle is added only when the
            // element is initialized, and otherwise the call ends after the base work.
            base.CreateAllVisuals();
            if (!IsInitialized)
                return;
            CreateAndAddVisualsToVisualCollections(typeof(HitPointsBoundingRectVisualNdArea));
        }
        /// <summary>Refreshes the selection bounding rectangle visuals because the value of the <see cref="RasterImageHorizontalStateOffset"/> has changed.</summary>
        /// <param name="eNewValue">The new <see cref="RasterImageHorizontalStateOffset"/> value.</param>
        public virtual void RasterImageHorizontalStateOffsetHasChanged(int eNewValue)
        {
            // Refreshes every SelectionBoundingRectNdAreaVisual currently held in
            // RenderedVisualCollection, and is reached from the offset property callback on each
            // change of the value.
            RenderedVisualCollection.OfType<SelectionBoundingRectNdAreaVisual>().ForEach(d => d.Refresh());
        }
        /// <summary>
        /// Turns off all highlighting and the tool tip.
        /// </summary>
        public override void ResetHighLightingAndToolTip()
        {
            // The base reset runs first; the screen tip view model is reset only when one is
            // bound, so a null DrawingVisualScreenTipViewModel is skipped.
            base.ResetHighLightingAndToolTip();
            DrawingVisualScreenTipViewModel?.Reset();
        }
        protected override void CreateAndAddVisualsToVisualCollections(System.Type type)
        {
            // The base handles its own visual types first, then this method builds one of three
            // area visuals from the current model value and adds it to both collections; a type
            // matched by none of the branches adds nothing here.
            base.CreateAndAddVisualsToVisualCollections(type);
            if (type == typeof(NeedlePinReferenceMarkVisual))
            {
                // With no needle pin model bound, no reference mark visual is created for this
                // call.
                if (NeedlePinReferenceMarkModel != null)
                {
                    NeedlePinReferenceMarkVisual needlePinReferenceMarkVisual = CreateNeedlePinReferenceMarkVisual(NeedlePinReferenceMarkModel);
                    RenderedVisualCollection.Add(needlePinReferenceMarkVisual);
                    VisualCollection.Add(needlePinReferenceMarkVisual);
                }
            }
            else if (type == typeof(HitPointsBoundingRectVisualNdArea))
            { 
                // The new visual replaces the one stored in HitPointsBoundingRectVisual, which is
                // the instance the info-visibility callback later updates; it is built from the
                // current HitPointsBoundingRect and ZoomValue.
                HitPointsBoundingRectVisual = CreateHitPointsBoundingRectNdAreaVisual(this.HitPointsBoundingRect);
                RenderedVisualCollection.Add(HitPointsBoundingRectVisual);
                VisualCollection.Add(HitPointsBoundingRectVisual);
            }
            else if (type == typeof(SelectionBoundingRectNdAreaVisual))
            {
                // This runs for any Rect value, including the default zero-sized one, because
                // SelectionBoundingRectNdAreaModel is a struct and cannot be null.
                SelectionBoundingRectNdAreaVisual selectionBoundingRectVisual = CreateSelectionBoundingRectVisual(SelectionBoundingRectNdAreaModel);
                RenderedVisualCollection.Add(selectionBoundingRectVisual);
                VisualCollection.Add(selectionBoundingRectVisual);
            }
        }

        protected override void CreateShowAndUpdateGrasperModelBasedVisuals()
        {
            // With no active drawing the method returns here, so the base grasper step at the end
            // is skipped as well; otherwise graspers built here are added before the base step
            // runs.
            if (CurrentActiveDrawingNdAreaViewModel == null)
                return;
            // A null GrasperModels value creates no graspers.
            var grasperModels = (IEnumerable<GrasperModel>)GetValue(GrasperModelsProperty) ?? [];
            // A multi-copy view model gets one MultiCopyGrasperVisual per grasper model, whatever
            // its WorkingMode.
            if (CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaMultiCopyViewModel multiCopyViewModel)
            {
                // ToList enumerates the lazy Select once, so the same visual instances go into
                // both collections; enumerating the query twice would build two separate sets of
                // visuals.
                List<MultiCopyGrasperVisual> multiCopyGrasperVisuals = CreateMultiCopyGrasperVisuals(grasperModels, multiCopyViewModel).ToList();
                RenderedVisualCollection.AddRange(multiCopyGrasperVisuals);
                VisualCollection.AddRange(multiCopyGrasperVisuals);
           }
            else if (CurrentActiveDrawingNdAreaViewModel is not IDrawingNdAreaMoveViewModel and not IDrawingNdAreaRotateViewModel
                and not IDrawingNdAreaRotateSelectionViewModel and not IDrawingNdAreaScaleViewModel
                and not IDrawingNdAreaScaleSelectionViewModel and not IDrawingNdAreaSuspendInsertViewModel
                && CurrentActiveDrawingNdAreaViewModel.WorkingMode == WorkingModeKind.Finalized)
            {
                // Reached only for view models that are not move, rotate, rotate-selection, scale,
                // scale-selection or suspend-insert and whose WorkingMode is Finalized; for
                // example, a finalized rectangle view model with four grasper models gets four
                // GrasperVisuals, while a move view model gets none.
                List<GrasperVisual> grasperVisuals = CreateDrawingGraspers(grasperModels, CurrentActiveDrawingNdAreaViewModel).ToList();
                RenderedVisualCollection.AddRange(grasperVisuals);
                VisualCollection.AddRange(grasperVisuals);
            }
            base.CreateShowAndUpdateGrasperModelBasedVisuals();
        }

        protected override void UpdateCurrentActiveDrawingNdAreaDependentVisuals(IDrawingNdAreaBaseViewModel oldDrawing, IDrawingNdAreaBaseViewModel newDrawing)
        {
            // The base update runs first, then the tool visual matching the new view model's type
            // is added; the first matching case wins, and a null or unmatched view model adds
            // nothing.
            base.UpdateCurrentActiveDrawingNdAreaDependentVisuals(oldDrawing, newDrawing);
            switch (newDrawing)
            {
                case null:
                    break;
                case IDrawingNdAreaRectangleViewModel:
                    // Each tool visual is built with this host, the current ZoomValue and the new
                    // view model, and goes into both collections.
                    RectangleDrawingToolVisual rectangleDrawingToolVisual = new RectangleDrawingToolVisual(this, ZoomValue, newDrawing);
                    RenderedVisualCollection.Add(rectangleDrawingToolVisual);
                    VisualCollection.Add(rectangleDrawingToolVisual);
                    break;
                case IDrawingNdAreaLineViewModel:
                    LineDrawingToolVisual lineDrawingToolVisual = new LineDrawingToolVisual(this, ZoomValue, newDrawing);
                    RenderedVisualCollection.Add(lineDrawingToolVisual);
                    VisualCollection.Add(lineDrawingToolVisual);
                    break;
                case IDrawingNdAreaPencilViewModel:
                    PenDrawingToolVisual penDrawingToolVisual = new PenDrawingToolVisual(this, ZoomValue, newDrawing);
                    RenderedVisualCollection.Add(penDrawingToolVisual);
                    VisualCollection.Add(penDrawingToolVisual);
                    break;
                case IDrawingNdAreaCircleViewModel circleViewModel:
                    // The circle tool receives the pattern-typed circleViewModel rather than
                    // newDrawing.
                    CircleDrawingToolVisual circleDrawingToolVisual = new CircleDrawingToolVisual(this, ZoomValue, circleViewModel);
                    RenderedVisualCollection.Add(circleDrawingToolVisual);
                    VisualCollection.Add(circleDrawingToolVisual);
                    break;
                case IDrawingNdAreaPolygonViewModel:
                    PolygonDrawingToolVisual polygonDrawingToolVisual = new PolygonDrawingToolVisual(this, ZoomValue, newDrawing);
                    RenderedVisualCollection.Add(polygonDrawingToolVisual);
                    VisualCollection.Add(polygonDrawingToolVisual);
                    break;
                case IDrawingNdAreaSplineViewModel:
                    SplineDrawingToolVisual splineDrawingToolVisual = new SplineDrawingToolVisual(this, ZoomValue, newDrawing);
                    RenderedVisualCollection.Add(splineDrawingToolVisual);
                    VisualCollection.Add(splineDrawingToolVisual);
                    break;
                case IDrawingNdAreaFillingViewModel:
                    FillingDrawingToolVisual fillingDrawingToolVisual = new FillingDrawingToolVisual(this, ZoomValue, newDrawing);
                    RenderedVisualCollection.Add(fillingDrawingToolVisual);
                    VisualCollection.Add(fillingDrawingToolVisual);
                    break;
                case IDrawingNdAreaFillingLineViewModel:
                    FillingLineDrawingToolVisual fillingLineDrawingToolVisual = new FillingLineDrawingToolVisual(this, ZoomValue, newDrawing);
                    RenderedVisualCollection.Add(fillingLineDrawingToolVisual);
                    VisualCollection.Add(fillingLineDrawingToolVisual);
                    break;
                case IDrawingNdAreaMultiCopyViewModel:
                    break; // see CreateShowAndUpdateGrasperModelBasedVisuals
                case IDrawingNdAreaInsertNeedlesViewModel:
                    // Insert-needles mode adds a tool visual plus a cursor echo; VisualCollection
                    // receives the first InsertColumnsDrawingToolVisual found in
                    // RenderedVisualCollection.
                    RenderedVisualCollection.Add(new InsertColumnsDrawingToolVisual(this, ZoomValue, newDrawing));
                    VisualCollection.Add(RenderedVisualCollection.OfType<InsertColumnsDrawingToolVisual>().FirstOrDefault());
                    // The Kw echo variant is chosen when DataContext implements IKwViewViewModel,
                    // and the echo is built from newDrawing.Drawing rather than from the view
                    // model.
                    CursorEchoVisualInsertColumn cursorEchoVisualInsertColumn = DataContext is IKwViewViewModel
                        ? new CursorEchoVisualInsertColumnKw(this, ZoomValue, newDrawing.Drawing)
                        : new CursorEchoVisualInsertColumn(this, ZoomValue, newDrawing.Drawing);
                    // Cursor echoes go only into RenderedVisualCollection and are shown through
                    // ShowMouseCursorVisualWhileMouseOverArea instead of being added to
                    // VisualCollection.
                    RenderedVisualCollection.Add(cursorEchoVisualInsertColumn);
                    ShowMouseCursorVisualWhileMouseOverArea(cursorEchoVisualInsertColumn);
                    break;
                case IDrawingNdAreaDeleteNeedlesViewModel:
                    // Delete-needles mode follows the same steps as the insert case, using the
                    // column-delete tool and echo types.
                    RenderedVisualCollection.Add(new DeleteColumnsDrawingToolVisual(this, ZoomValue, newDrawing));
                    VisualCollection.Add(RenderedVisualCollection.OfType<DeleteColumnsDrawingToolVisual>().FirstOrDefault());
                    CursorEchoVisualColumnBase cursorEchoVisualColumnBase = DataContext is IKwViewViewModel
                        ? new CursorEchoVisualDeleteColumnKw(this, ZoomValue, newDrawing.Drawing)
                        : new CursorEchoVisualDeleteColumn(this, ZoomValue, newDrawing.Drawing);
                    RenderedVisualCollection.Add(cursorEchoVisualColumnBase);
                    ShowMouseCursorVisualWhileMouseOverArea(cursorEchoVisualColumnBase);
                    break;
                case IDrawingNdAreaInsertModuleInMaViewModel:
                    // Inserting a module adds only a cursor echo, with no tool visual.
                    CursorEchoVisualInsertModuleInMa cursorEchoVisualInsertModuleInMa = new CursorEchoVisualInsertModuleInMa(this, ZoomValue, newDrawing.Drawing);
                    RenderedVisualCollection.Add(cursorEchoVisualInsertModuleInMa);
                    ShowMouseCursorVisualWhileMouseOverArea(cursorEchoVisualInsertModuleInMa);
                    break;
            }
        }

        private IEnumerable<GrasperVisual> CreateDrawingGraspers(IEnumerable<GrasperModel> grasperModels, IDrawingNdAreaBaseViewModel drawingBusinessNdAreaViewModel)
        {
            // Select is lazy: each enumeration of the result builds a fresh GrasperVisual per
            // grasper model, which is why the caller materializes it once.
            return grasperModels.Select(grasperModel => new GrasperVisual(this, ZoomValue, grasperModel, drawingBusinessNdAreaViewModel));
        }

        private HitPointsBoundingRectVisualNdArea CreateHitPointsBoundingRectNdAreaVisual(Rect hitPointsBoundingRect)
        {
            return new HitPointsBoundingRectVisualNdArea(this, ZoomValue, hitPointsBoundingRect);
        }

        private IEnumerable<MultiCopyGrasperVisual> CreateMultiCopyGrasperVisuals(IEnumerable<GrasperModel> grasperModels, IDrawingNdAreaMultiCopyViewModel multiCopyViewModel)
        {
            // Each MultiCopyGrasperVisual is bound to the multi-copy view model, so it can use
            // members the base view model type does not expose.
            return grasperModels.Select(grasperModel => new MultiCopyGrasperVisual(this, ZoomValue, grasperModel, multiCopyViewModel));
        }

        /// <summary>
        /// The is hit point bounding rectangle information visible property callback.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void IsHitPointBoundingRectInfoVisiblePropertyCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The new flag is written straight into the stored HitPointsBoundingRectVisual, so it
            // reaches only the visual from the latest hit-point rectangle creation.
            if (d is DrawingViewNdAreaVisualHostBase drawingView)
                drawingView.HitPointsBoundingRectVisual.IsHitPointBoundingRectInfoVisible = e.NewValue.ToBool();
        }
        private static void RasterImageHorizontalStateOffsetPropertyChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // The new int offset is passed to the virtual
            // RasterImageHorizontalStateOffsetHasChanged, so derived hosts can override how a
            // change is handled.
            if (obj is DrawingViewNdAreaVisualHostBase drawingView)
                drawingView.RasterImageHorizontalStateOffsetHasChanged((int)e.NewValue);
        }
        #endregion Methods
    }
}
