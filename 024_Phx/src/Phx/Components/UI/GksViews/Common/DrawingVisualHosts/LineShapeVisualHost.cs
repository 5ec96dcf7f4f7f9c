/*
 * Renders a single line shape as WPF drawing visuals. Every visual is first built into
 * RenderedVisualCollection, and the Show methods then choose which of them go into
 * VisualCollection. Dependency properties for anchors, selected anchors, the start module, diagram
 * axis visibility and thickness trigger rebuilds or updates through their callbacks. Mouse events
 * forwarded from an outer host record pointer state in DrawingToolsController and are handed to
 * CurrentActiveDrawingTool. RenewVisualsOfType rebuilds one kind of visual and reapplies the
 * view-model selection to the rendered visuals.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Phx.Components.UI.GksViews.Common.DrawingVisualHosts
{
    /// <summary>
    /// Single-shape host for line shapes; adds anchors, a start module and a diagram axis to what
    /// SingleShapeVisualHostBase supplies.
    /// </summary>
    internal sealed class LineShapeVisualHost : SingleShapeVisualHostBase
    {
        #region Dependency Properties ....................................................

        /// <summary>
        /// Changes go to the generic ModelsPropertyChangedCallback, whose type argument Anchor is
        /// one of the visual types that RenewVisualsOfType below handles.
        /// </summary>
        public static readonly DependencyProperty AnchorViewModelsProperty =
            DependencyProperty.Register
                (
                    "AnchorViewModels",
                    typeof(IReadOnlyCollection<AnchorViewModelBase>),
                    typeof(LineShapeVisualHost),
                    new FrameworkPropertyMetadata(null, ModelsPropertyChangedCallback<Anchor>)
                );

        /// <summary>
        /// Selection changes are routed through SelectedViewModelsChangedCallback with Anchor as
        /// the visual type.
        /// </summary>
        public static readonly DependencyProperty SelectedAnchorViewModelsProperty =
            DependencyProperty.Register
                (
                    "SelectedAnchorViewModels",
                    typeof(IEnumerable<AnchorViewModelBase>),
                    typeof(LineShapeVisualHost),
                    new FrameworkPropertyMetadata(null, SelectedViewModelsChangedCallback<Anchor>)
                );

        /// <summary>
        /// Uses the same generic models callback as the anchors, here with the StartModule visual
        /// type.
        /// </summary>
        public static readonly DependencyProperty StartModuleViewModelProperty =
            DependencyProperty.Register
                (
                    "StartModuleViewModel",
                    typeof(StartModuleViewModel),
                    typeof(LineShapeVisualHost),
                    new FrameworkPropertyMetadata(null, ModelsPropertyChangedCallback<StartModule>)
                );

        /// <summary>
        /// Defaults to false, so the diagram axis is left out of VisualCollection until this is
        /// set.
        /// </summary>
        public static readonly DependencyProperty IsDiagramAxisVisibleProperty =
            DependencyProperty.Register
                (
                    nameof(IsDiagramAxisVisible),
                    typeof(bool),
                    typeof(LineShapeVisualHost),
                    new FrameworkPropertyMetadata(false, IsDiagramAxisVisiblePropertyChangedCallback)
                );

        /// <summary>
        /// Defaults to an all-zero Thickness; changes are pushed into existing DiagramAxis visuals
        /// instead of rebuilding them.
        /// </summary>
        public static readonly DependencyProperty SingleShapeThicknessProperty =
           DependencyProperty.Register(
                nameof(SingleShapeThickness),
                typeof(Thickness),
                typeof(LineShapeVisualHost),
                new FrameworkPropertyMetadata(new Thickness(), SingleShapeThicknessPropertyChangedCallback));

        #endregion ........................................... Dependency Properties ....

        #region Constructor ..............................................................
        public LineShapeVisualHost()
        {
            DetachEvents();
            AttachEvents();
        }
        #endregion ........................................... Constructor .................

        #region Properties ...............................................................
        public bool IsDiagramAxisVisible
        {
            get => (bool)GetValue(IsDiagramAxisVisibleProperty);
            set => SetValue(IsDiagramAxisVisibleProperty, value);
        }

        public IReadOnlyCollection<AnchorViewModelBase> AnchorViewModels
        {
            get => (IReadOnlyCollection<AnchorViewModelBase>)GetValue(AnchorViewModelsProperty);
            set => SetValue(AnchorViewModelsProperty, value);
        }

        public IEnumerable<SingleShapePartViewModel> SelectedAnchorViewModels
        {
            get => (IEnumerable<SingleShapePartViewModel>)GetValue(SelectedAnchorViewModelsProperty);
            set => SetValue(SelectedAnchorViewModelsProperty, value);
        }

        public StartModuleViewModel StartModuleViewModel
        {
            get => (StartModuleViewModel)GetValue(StartModuleViewModelProperty);
            set => SetValue(StartModuleViewModelProperty, value);
        }

        public Thickness SingleShapeThickness
        {
            get => (Thickness)GetValue(SingleShapeThicknessProperty);
            set => SetValue(SingleShapeThicknessProperty, value);
        }
        #endregion ........................................... Properties ..................

        #region Dependency Property callback methods .....................................
        /// <summary>
        /// Updates each DiagramAxis already in RenderedVisualCollection in place; axes created
        /// later get the value through the CreateDiagramAxis constructor argument.
        /// </summary>
        private static void SingleShapeThicknessPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Returns without effect when the sender is not this host type.
            if (!(d is LineShapeVisualHost instance))
                return;

            instance.RenderedVisualCollection.OfType<DiagramAxis>().ForEach(item =>
            {
                item.SingleShapeThickness = instance.SingleShapeThickness;
            });
        }

        /// <summary>
        /// A true value inserts the rendered axis through ShowDiagramAxis, and a false value hides
        /// it through ShowOrHide; the null-conditional calls do nothing when d is another type.
        /// </summary>
        private static void IsDiagramAxisVisiblePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LineShapeVisualHost lineShapeVisualHost = d as LineShapeVisualHost;

            if (e.NewValue.ToBool())
                lineShapeVisualHost?.ShowDiagramAxis();
            else
                lineShapeVisualHost?.ShowOrHide<DiagramAxis>(e.NewValue.ToBool());
        }
        #endregion ........................................... Dependency Property call-back methods ...

        #region External events for the UI game (DrawingTools) ...........................

        /// <summary>
        /// Stores the origin-relative position computed by the latest OnMouseMoveFromHost rather
        /// than reading it from e, so the recorded point is only as fresh as the last move event.
        /// </summary>
        public void OnMouseDownFromHost(MouseButtonEventArgs e)
        {
            DrawingToolsController.SingleShapeVisualHostPositionMouseButtonActioned = MousePositionRelatedToActiveSingleShapeOriginPoint;
            DrawingToolsController.SingleShapeVisualHostMouseButtonActioned = this;
        }

        /// <summary>
        /// Marks this host as the one under the mouse before forwarding anything.
        /// </summary>
        public void OnMouseMoveFromHost(MouseEventArgs e)
        {
            DrawingToolsController.SingleShapeVisualHostUnderMouse = this;
            Point mousePositionRelatedToScreen = e.GetPosition(this);
            // The position is converted before the tool is called, so the tool sees the current
            // origin-relative point and not the previous one.
            MousePositionRelatedToActiveSingleShapeOriginPoint =
                SingleShapeHelper.CalculatePositionRelatedToOriginPoint(this, mousePositionRelatedToScreen);

            CurrentActiveDrawingTool.OnMouseMoveFromHost(this, e);
        }

        /// <summary>
        /// A right-button release builds the context menu, while the preview right-button press
        /// below goes to the active tool first.
        /// </summary>
        public void OnMouseRightButtonUpFromHost(MouseButtonEventArgs e)
        {
            CreateContextMenu(e);
        }

        public void OnPreviewMouseLeftButtonDownFromHost(MouseButtonEventArgs e)
        {
            CurrentActiveDrawingTool.OnMouseLeftButtonDownFromHost(this, e);
        }

        public void OnPreviewMouseLeftButtonUpFromHost(MouseButtonEventArgs e)
        {
            CurrentActiveDrawingTool.OnMouseLeftButtonUpFromHost(this, e);
        }

        public void OnPreviewMouseRightButtonDownFromHost(MouseButtonEventArgs e)
        {
            CurrentActiveDrawingTool.OnMouseRightButtonDownFromHost(this, e);
        }
        #endregion ........................................... External events for the DrawingTools .

        #region Finite methods to show the single shape contents (high-level) ............

        /// <summary>
        /// Rebuilds every visual from the view models; the Concat chain fixes the order of the
        /// visuals inside RenderedVisualCollection, starting with the shape lines and ending with
        /// the anchors.
        /// </summary>
        protected override void CreateAllRenderedVisualItems()
        {
            RenderedVisualCollection.Clear();

            var drawingVisuals = CreateShapeLines(MainShapeLineViewModelsOfAllShapeElements);

            drawingVisuals = drawingVisuals
                .Concat(CreateStitchRasterContours(StitchRasterContours))
                .Concat(CreateControlDimensions(ControlDimensionViewModels))
                .Concat(CreateOriginPointSymmetryAxis(OriginPointSymmetryAxisViewModel))
                .Concat(CreateDiagramAxis())
                .Concat(CreateStartModule(StartModuleViewModel))
                .Concat(CreateLineDependentShapeMarks(LineDependentShapeMarkViewModels))
                .Concat(CreateUnmoveableMainLinePoints(MainShapeLinePointViewModelsUnmoveableOfAllShapeElements))
                .Concat(CreateFreeShapeMarks(FreeShapeMarkViewModels))
                .Concat(CreateKnittingRangePlacements(KnittingRangePlacementViewModels))
                .Concat(CreateBodyContour(MainShapeLineViewModelsOfBody))
                .Concat(CreateOriginShapeMarks(OriginShapeMarkViewModels, IsMarkPointImagesVisible))
                .Concat(CreateAdditionalShapeElements(AdditionalShapeElementViewModels))
                .Concat(CreateAnchors(AnchorViewModels));

            // ToList runs the lazy Concat chain once, so each Create method is evaluated a single
            // time before the items are added.
            RenderedVisualCollection.AddRange(drawingVisuals.ToList());
        }

        /// <summary>
        /// Closes any open tooltip and empties the menu, so items from an earlier right-click do
        /// not carry over.
        /// </summary>
        protected override void CreateContextMenu(MouseButtonEventArgs e)
        {
            DrawingVisualToolTip.IsOpen = false;
            ContextMenu.Items.Clear();

            // Empty space, the body contour and the stitch raster contours get the general
            // single-shape menu; any other visual under the mouse gets a menu built by the active
            // drawing tool for that visual.
            if (DrawingVisualUnderMouse == null || DrawingVisualUnderMouse is BodyContour || DrawingVisualUnderMouse is StitchRasterContours)
            {
                ContextMenuHelper_NLS.CreateSingleShapedContextMenu_NLS(this);
            }
            else CurrentActiveDrawingTool.CreateContextMenu_NLS(ContextMenu as ContextMenu, DrawingVisualUnderMouse);

            // The base call runs only after the items have been filled in.
            base.CreateContextMenu(e);
        }

        /// <summary>
        /// Rebuilds the displayed set from the already rendered visuals without recreating them;
        /// the Show calls run in a fixed order, and ShowZIndexedShapeParts runs last.
        /// </summary>
        protected override void RefreshVisualCollection()
        {
            VisualCollection.Clear();

            ShowBodyContour();
            ShowStitchRasterContours();
            ShowDiagramAxis();
            ShowStartModule();
            ShowOriginPointSymmetryAxis();
            ShowAnchors();
            ShowControlDimensions();

            ShowZIndexedShapeParts();
        }

        #region Support methods -> show either the complete drawing visuals or only their visible points

        /// <summary>
        /// Takes the current zoom, rescaling factor, visual offset, rotation and thickness, so a
        /// new axis matches the present view.
        /// </summary>
        internal DiagramAxis CreateDiagramAxis()
        {
            return new DiagramAxis(Zoom, ZoomRescalingFactor, VisualOffsetOfDrawingVisuals, RotationAngle, SingleShapeThickness);
        }

        /// <summary>
        /// Inserts at index 0 rather than appending; in a WPF VisualCollection earlier children are
        /// drawn first, so the axis sits beneath every other visual.
        /// </summary>
        private void ShowDiagramAxis()
        {
            if (IsDiagramAxisVisible)
                VisualCollection.Insert(0,
                    RenderedVisualCollection
                        .OfType<DiagramAxis>()
                        .FirstOrDefault());
        }
        #endregion ........................................... Support methods .............

        /// <summary>
        /// After the base handling, selectable types get their selection reapplied from the view
        /// models, and the three types specific to this host are created again, appended and shown
        /// here.
        /// </summary>
        protected override void RenewVisualsOfType(System.Type type)
        {
            base.RenewVisualsOfType(type);

            if (type == typeof(MainShapeLine))
            {
                var selectedViewModels = SelectedMainLineViewModels;
                var visualCollection = RenderedVisualCollection.OfType<ISelectable>().ToList();

                // Passes every ISelectable in RenderedVisualCollection, not only the renewed type,
                // together with the selected main line view models.
                SynchronizeSelectionBetweenViewModelsAndVisuals(null, selectedViewModels, visualCollection, this);
            }

            if (type == typeof(MainShapeLinePointBase))
            {
                // Same synchronization as above, driven by the selected shape line point view
                // models.
                var selectedViewModels = SelectedShapeLinePointViewModels;
                var visualCollection = RenderedVisualCollection.OfType<ISelectable>().ToList();

                SynchronizeSelectionBetweenViewModelsAndVisuals(null, selectedViewModels, visualCollection, this);
            }

            if (type == typeof(FreeShapeMark))
            {
                // Free shape marks take their selection from the combined origin-or-free shape
                // mark selection.
                var selectedViewModels = SelectedOriginOrFreeShapeMarkViewModels;
                var visualCollection = RenderedVisualCollection.OfType<ISelectable>().ToList();

                SynchronizeSelectionBetweenViewModelsAndVisuals(null, selectedViewModels, visualCollection, this);
            }

            if (type == typeof(ControlDimension))
            {
                var selectedViewModels = SelectedControlDimensionViewModels;
                var visualCollection = RenderedVisualCollection.OfType<ISelectable>().ToList();

                SynchronizeSelectionBetweenViewModelsAndVisuals(null, selectedViewModels, visualCollection, this);
            }
            if (type == typeof(LineDependentShapeMark))
            {
                var selectedViewModels = SelectedLineDependentShapeMarkViewModels;
                var visualCollection = RenderedVisualCollection.OfType<ISelectable>().ToList();

                SynchronizeSelectionBetweenViewModelsAndVisuals(null, selectedViewModels, visualCollection, this);
            }
            if (type == typeof(Anchor))
            {
                // New anchor visuals are appended to the end of RenderedVisualCollection and then
                // displayed through ShowAnchors.
                RenderedVisualCollection.AddRange(CreateAnchors(AnchorViewModels));
                ShowAnchors();
            }

            if (type == typeof(StartModule))
            {
                // The start module is recreated from the current StartModuleViewModel and then
                // shown.
                RenderedVisualCollection.Add(CreateStartModule(StartModuleViewModel));
                ShowStartModule();
            }

            if (type == typeof(DiagramAxis))
            {
                // The recreated axis already carries the current SingleShapeThickness, and
                // ShowDiagramAxis adds it only while IsDiagramAxisVisible is true.
                RenderedVisualCollection.Add(CreateDiagramAxis());
                ShowDiagramAxis();
            }
        }
    }
    #endregion ........................................... Finite methods to show the single shape contents (high-level) .
}
