/*
 * Links the view models of one single shape in the grading view to the drawing visuals drawn for
 * them. Each bound dependency property names, in its change callback, the visual type it feeds,
 * and RenewVisualsOfType has a branch that rebuilds the visuals of that type from the current view
 * models. After the rebuild it calls RefreshVisualCollection to lay them out again and copies the
 * selection of the matching view models onto them. CreateAllRenderedVisualItems builds every
 * visual in one pass, and RefreshVisualCollection sets the layer order. The grading view sends
 * mouse events in through the OnMouse...FromHost methods, which pass them to the active drawing
 * tool; a right-button release also builds the context menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Phx.Components.Business;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Extensions;
using ContextMenu = ActiproSoftware.Windows.Controls.Ribbon.Controls.ContextMenu;

namespace Phx.Components.UI.GksViews.Common.DrawingVisualHosts
{
    /// <summary>
    /// Host for one single shape of the grading view. Besides the parts of the single-shape base
    /// it draws the grading dimensions, the grading point groups (with their graspers while
    /// selected), the stitch density transitions, the vertical reference point, the background
    /// image, the start module and the anchors; the shape line points can be moved here.
    /// The grading view passes the mouse input of the hosts of a size to the active drawing tool
    /// through the OnMouse...FromHost methods.
    /// </summary>
    internal sealed class GksSingleShapeVisualHost : SingleShapeVisualHostBase
    {
        #region Dependency Properties ....................................................

        /// <summary>
        /// The type argument of each change callback names the drawing visual type the property
        /// feeds, and RenewVisualsOfType has a branch for each of these types. The line points are
        /// turned into MainShapeLinePointMoveable visuals, so a new collection leads to new
        /// moveable points.
        /// </summary>
        public static readonly DependencyProperty MainShapeLinePointViewModelsOfAllShapeElementsProperty = DependencyProperty.Register(
            nameof(MainShapeLinePointViewModelsOfAllShapeElements), typeof(IReadOnlyCollection<MainShapeLinePointViewModel>), typeof(GksSingleShapeVisualHost),
            new FrameworkPropertyMetadata(null, ModelsPropertyChangedCallback<MainShapeLinePointMoveable>));

        /// <summary>
        /// The dimensions are built from this collection together with the two visibility flags
        /// below; all three use the same GradingDimension callback.
        /// </summary>
        public static readonly DependencyProperty GradingDimensionViewModelsProperty = DependencyProperty.Register(
            nameof(GradingDimensionViewModels), typeof(IReadOnlyCollection<GradingDimensionViewModel>), typeof(GksSingleShapeVisualHost),
            new FrameworkPropertyMetadata(null, ModelsPropertyChangedCallback<GradingDimension>));

        /// <summary>
        /// This flag has no view model of its own. Every GradingDimension constructor receives it,
        /// so a change goes through the same callback as the collection and the dimensions are
        /// built again with the new value. The default of true shows them.
        /// </summary>
        public static readonly DependencyProperty IsGradingDimensionVisibleProperty = DependencyProperty.Register(
            nameof(IsGradingDimensionVisible), typeof(bool), typeof(GksSingleShapeVisualHost),
            new FrameworkPropertyMetadata(true, ModelsPropertyChangedCallback<GradingDimension>));

        /// <summary>
        /// This flag works like the visibility flag above, but for the correction value, and it is
        /// off by default; it is also read only when a dimension is constructed.
        /// </summary>
        public static readonly DependencyProperty IsGradingDimensionCorrectionValueVisibleProperty = DependencyProperty.Register(
            nameof(IsGradingDimensionCorrectionValueVisible), typeof(bool), typeof(GksSingleShapeVisualHost),
            new FrameworkPropertyMetadata(false, ModelsPropertyChangedCallback<GradingDimension>));

        /// <summary>
        /// A change here touches two visual types, the groups and the graspers drawn around the
        /// selected ones, so this property has a combined callback of its own.
        /// </summary>
        public static readonly DependencyProperty GradingPointsGroupViewModelsProperty = DependencyProperty.Register(
            nameof(GradingPointsGroupViewModels), typeof(IReadOnlyCollection<GradingPointsGroupViewModel>), typeof(GksSingleShapeVisualHost),
            new FrameworkPropertyMetadata(null, GradingPointsGroupViewModelsPropertyChangedCallback));

        public static readonly DependencyProperty StitchDensityTransitionViewModelsProperty = DependencyProperty.Register(
            nameof(StitchDensityTransitionViewModels), typeof(IReadOnlyCollection<StitchDensityTransitionViewModel>), typeof(GksSingleShapeVisualHost),
            new FrameworkPropertyMetadata(null, ModelsPropertyChangedCallback<StitchDensityTransition>));

        /// <summary>
        /// This property holds a single view model, not a collection; null yields no visual at all.
        /// </summary>
        public static readonly DependencyProperty VerticalReferencePointViewModelProperty = DependencyProperty.Register(
            nameof(VerticalReferencePointViewModel), typeof(VerticalReferencePointViewModel), typeof(GksSingleShapeVisualHost),
            new FrameworkPropertyMetadata(null, ModelsPropertyChangedCallback<VerticalReferencePoint>));

        /// <summary>
        /// The background image is a single view model as well; null leaves the bottom layer empty.
        /// </summary>
        public static readonly DependencyProperty BackgroundImageViewModelProperty = DependencyProperty.Register(
            nameof(BackgroundImageViewModel), typeof(BackgroundImageViewModel), typeof(GksSingleShapeVisualHost),
            new FrameworkPropertyMetadata(null, ModelsPropertyChangedCallback<BackgroundImage>));

        /// <summary>
        /// The start module is renewed through the StartModule branch, which adds a visual only
        /// when CreateStartModule returns one.
        /// </summary>
        public static readonly DependencyProperty StartModuleViewModelProperty = DependencyProperty.Register(
            nameof(StartModuleViewModel), typeof(StartModuleViewModel), typeof(GksSingleShapeVisualHost),
            new FrameworkPropertyMetadata(null, ModelsPropertyChangedCallback<StartModule>));

        /// <summary>
        /// The property is typed with the anchor base view model, so any anchor view model can be
        /// bound and each becomes one Anchor visual.
        /// </summary>
        public static readonly DependencyProperty AnchorViewModelsProperty = DependencyProperty.Register(
            nameof(AnchorViewModels), typeof(IReadOnlyCollection<AnchorViewModelBase>), typeof(GksSingleShapeVisualHost),
            new FrameworkPropertyMetadata(null, ModelsPropertyChangedCallback<Anchor>));

        /// <summary>
        /// The Selected... properties carry selection, not content. They use
        /// SelectedViewModelsChangedCallback with the visual type whose selection they mirror, and
        /// they are typed as sequences of SingleShapePartViewModel.
        /// </summary>
        public static readonly DependencyProperty SelectedAnchorViewModelsProperty = DependencyProperty.Register(
            nameof(SelectedAnchorViewModels), typeof(IEnumerable<SingleShapePartViewModel>), typeof(GksSingleShapeVisualHost),
            new FrameworkPropertyMetadata(null, SelectedViewModelsChangedCallback<Anchor>));

        public static readonly DependencyProperty SelectedGradingDimensionViewModelsProperty = DependencyProperty.Register(
            nameof(SelectedGradingDimensionViewModels), typeof(IEnumerable<SingleShapePartViewModel>), typeof(GksSingleShapeVisualHost),
            new FrameworkPropertyMetadata(null, SelectedViewModelsChangedCallback<GradingDimension>));

        public static readonly DependencyProperty SelectedKnittingRangeViewModelsProperty = DependencyProperty.Register(
            nameof(SelectedKnittingRangeViewModels), typeof(IEnumerable<SingleShapePartViewModel>), typeof(GksSingleShapeVisualHost),
            new FrameworkPropertyMetadata(null, SelectedViewModelsChangedCallback<KnittingRangePlacement>));

        /// <summary>
        /// Which graspers exist depends on which groups are selected, so this property has a
        /// combined callback that also renews the graspers.
        /// </summary>
        public static readonly DependencyProperty SelectedGradingPointsGroupsViewModelsProperty = DependencyProperty.Register(
            nameof(SelectedGradingPointsGroupsViewModels), typeof(IEnumerable<SingleShapePartViewModel>), typeof(GksSingleShapeVisualHost),
            new FrameworkPropertyMetadata(null, SelectedGradingPointsGroupsViewModelsPropertyChangedCallback));

        #endregion ........................................... Dependency Properties ....

        #region Properties ...............................................................

        /// <summary>
        /// The shape line points; in the grading view they can be moved.
        /// </summary>
        public IReadOnlyCollection<MainShapeLinePointViewModel> MainShapeLinePointViewModelsOfAllShapeElements
        {
            get => (IReadOnlyCollection<MainShapeLinePointViewModel>)GetValue(MainShapeLinePointViewModelsOfAllShapeElementsProperty);
            set => SetValue(MainShapeLinePointViewModelsOfAllShapeElementsProperty, value);
        }

        public IReadOnlyCollection<GradingDimensionViewModel> GradingDimensionViewModels
        {
            get => (IReadOnlyCollection<GradingDimensionViewModel>)GetValue(GradingDimensionViewModelsProperty);
            set => SetValue(GradingDimensionViewModelsProperty, value);
        }

        public bool IsGradingDimensionVisible
        {
            get => (bool)GetValue(IsGradingDimensionVisibleProperty);
            set => SetValue(IsGradingDimensionVisibleProperty, value);
        }

        public bool IsGradingDimensionCorrectionValueVisible
        {
            get => (bool)GetValue(IsGradingDimensionCorrectionValueVisibleProperty);
            set => SetValue(IsGradingDimensionCorrectionValueVisibleProperty, value);
        }

        public IReadOnlyCollection<GradingPointsGroupViewModel> GradingPointsGroupViewModels
        {
            get => (IReadOnlyCollection<GradingPointsGroupViewModel>)GetValue(GradingPointsGroupViewModelsProperty);
            set => SetValue(GradingPointsGroupViewModelsProperty, value);
        }

        public IReadOnlyCollection<StitchDensityTransitionViewModel> StitchDensityTransitionViewModels
        {
            get => (IReadOnlyCollection<StitchDensityTransitionViewModel>)GetValue(StitchDensityTransitionViewModelsProperty);
            set => SetValue(StitchDensityTransitionViewModelsProperty, value);
        }

        public VerticalReferencePointViewModel VerticalReferencePointViewModel
        {
            get => (VerticalReferencePointViewModel)GetValue(VerticalReferencePointViewModelProperty);
            set => SetValue(VerticalReferencePointViewModelProperty, value);
        }

        public BackgroundImageViewModel BackgroundImageViewModel
        {
            get => (BackgroundImageViewModel)GetValue(BackgroundImageViewModelProperty);
            set => SetValue(BackgroundImageViewModelProperty, value);
        }

        public StartModuleViewModel StartModuleViewModel
        {
            get => (StartModuleViewModel)GetValue(StartModuleViewModelProperty);
            set => SetValue(StartModuleViewModelProperty, value);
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

        public IEnumerable<SingleShapePartViewModel> SelectedGradingDimensionViewModels
        {
            get => (IEnumerable<SingleShapePartViewModel>)GetValue(SelectedGradingDimensionViewModelsProperty);
            set => SetValue(SelectedGradingDimensionViewModelsProperty, value);
        }

        public IEnumerable<SingleShapePartViewModel> SelectedKnittingRangeViewModels
        {
            get => (IEnumerable<SingleShapePartViewModel>)GetValue(SelectedKnittingRangeViewModelsProperty);
            set => SetValue(SelectedKnittingRangeViewModelsProperty, value);
        }

        public IEnumerable<SingleShapePartViewModel> SelectedGradingPointsGroupsViewModels
        {
            get => (IEnumerable<SingleShapePartViewModel>)GetValue(SelectedGradingPointsGroupsViewModelsProperty);
            set => SetValue(SelectedGradingPointsGroupsViewModelsProperty, value);
        }

        /// <summary>
        /// Whether this host shows the single shape of the size being edited; only there the
        /// parts react to the drawing tools.
        /// </summary>
        internal bool IsSingleShapeForActiveSize => SingleShapeHelper.GetGksSingleShapeViewModel(this)?.IsSingleShapeForActiveSize ?? false;

        #endregion ........................................... Properties ..................

        #region Mouse input from the grading view (DrawingTools) .........................

        /// <summary>
        /// The first argument is the host in which the event was raised and is passed on unchanged;
        /// it need not be this host. With no active drawing tool, the event is dropped.
        /// </summary>
        internal void OnMouseLeftButtonDownFromHost(SingleShapeVisualHostBase singleShapeVisualHostBase, MouseButtonEventArgs e)
        {
            CurrentActiveDrawingTool?.OnMouseLeftButtonDownFromHost(singleShapeVisualHostBase, e);
        }

        internal void OnMouseLeftButtonUpFromHost(SingleShapeVisualHostBase singleShapeVisualHostBase, MouseButtonEventArgs e)
        {
            CurrentActiveDrawingTool?.OnMouseLeftButtonUpFromHost(singleShapeVisualHostBase, e);
        }

        /// <summary>
        /// As with the left button, only the tool reacts to the press; the menu waits for the
        /// release.
        /// </summary>
        internal void OnMouseRightButtonDownFromHost(SingleShapeVisualHostBase singleShapeVisualHostBase, MouseButtonEventArgs e)
        {
            CurrentActiveDrawingTool?.OnMouseRightButtonDownFromHost(singleShapeVisualHostBase, e);
        }

        /// <summary>
        /// The tool finishes its right click first; the context menu of the host then opens.
        /// </summary>
        internal void OnMouseRightButtonUpFromHost(SingleShapeVisualHostBase singleShapeVisualHostBase, MouseButtonEventArgs e)
        {
            // The tool sees the release before the menu is built. The menu is built even without
            // an active tool; then only the empty-space branch can add items.
            CurrentActiveDrawingTool?.OnMouseRightButtonUpFromHost(singleShapeVisualHostBase, e);
            CreateContextMenu(e);
        }

        /// <summary>
        /// Keeps the mouse position relative to the origin point of the shape before the tool
        /// sees the move.
        /// </summary>
        internal void OnMouseMoveFromHost(SingleShapeVisualHostBase singleShapeVisualHostBase, MouseEventArgs e)
        {
            // The position is taken relative to this host, whichever host raised the event, and
            // converted to origin-point coordinates before the tool runs, so the tool reads the
            // position of this move and not of the previous one.
            MousePositionRelatedToActiveSingleShapeOriginPoint =
                SingleShapeHelper.CalculatePositionRelatedToOriginPoint(this, e.GetPosition(this));
            CurrentActiveDrawingTool?.OnMouseMoveFromHost(singleShapeVisualHostBase, e);
        }

        #endregion ........................................... Mouse input ...............

        #region Visuals ..................................................................

        protected override void CreateAllRenderedVisualItems()
        {
            // Clearing first keeps a second call from adding every visual twice.
            RenderedVisualCollection.Clear();

            // Each Create... call returns an empty sequence for null input, so a missing view
            // model leaves a gap instead of breaking the chain. This order fixes only the order
            // inside RenderedVisualCollection; the layers follow RefreshVisualCollection. ToList
            // runs the chain once, so all visuals receive the same current zoom, offset and
            // rotation.
            var drawingVisuals = CreateBackgroundImage(BackgroundImageViewModel)
                .Concat(CreateShapeLines(MainShapeLineViewModelsOfAllShapeElements))
                .Concat(CreateStitchRasterContours(StitchRasterContours))
                .Concat(CreateStitchDensityTransitions(StitchDensityTransitionViewModels))
                .Concat(CreateControlDimensions(ControlDimensionViewModels))
                .Concat(CreateGradingDimensions(GradingDimensionViewModels))
                .Concat(CreateOriginPointSymmetryAxis(OriginPointSymmetryAxisViewModel))
                .Concat(CreateVerticalReferencePoint(VerticalReferencePointViewModel))
                .Concat(CreateLineDependentShapeMarks(LineDependentShapeMarkViewModels))
                .Concat(CreateMoveableMainLinePoints(MainShapeLinePointViewModelsOfAllShapeElements))
                .Concat(CreateFreeShapeMarks(FreeShapeMarkViewModels))
                .Concat(CreateKnittingRangePlacements(KnittingRangePlacementViewModels))
                .Concat(CreateBodyContour(MainShapeLineViewModelsOfBody))
                .Concat(CreateOriginShapeMarks(OriginShapeMarkViewModels, IsMarkPointImagesVisible))
                .Concat(CreateAdditionalShapeElements(AdditionalShapeElementViewModels))
                .Concat(CreateGradingPointsGroups(GradingPointsGroupViewModels))
                .Concat(CreateGradingPointsGroupGraspers(SelectedGradingPointsGroupsViewModels))
                .Concat(CreateAnchors(AnchorViewModels))
                .ToList();

            RenderedVisualCollection.AddRange(drawingVisuals);
            // The start module is one visual that may be null, so it is kept out of the chain and
            // added last, only when present.
            var startModule = CreateStartModule(StartModuleViewModel);
            if (startModule != null)
            {
                RenderedVisualCollection.Add(startModule);
            }
        }

        /// <summary>
        /// Bottom first: background image, contours and transitions, start module, axes,
        /// dimensions, point groups, anchors, then the shape parts in their drawing order.
        /// </summary>
        protected override void RefreshVisualCollection()
        {
            // VisualCollection is emptied and filled again in a fixed order from visuals that
            // already exist; this method itself creates no visual.
            VisualCollection.Clear();

            ShowOrHide<BackgroundImage>(true);
            ShowBodyContour();
            ShowStitchRasterContours();
            ShowOrHide<StitchDensityTransition>(true);
            ShowStartModule();
            ShowOriginPointSymmetryAxis();
            ShowOrHide<VerticalReferencePoint>(true);
            ShowControlDimensions();
            ShowOrHide<GradingDimension>(true);
            ShowOrHide<GradingPointsGroup>(true);
            ShowAnchors();

            // The shape parts keep their own drawing order between the anchors below and the
            // graspers above.
            ShowZIndexedShapeParts();

            // The graspers are the last step of the bottom-first order, so they lie above every
            // other part.
            ShowOrHide<GradingPointsGroupGrasper>(true);
        }

        /// <summary>
        /// On empty space, the body contour or the stitch raster contours the menu of the single
        /// shape opens; on any other part the active drawing tool builds the menu of that part.
        /// </summary>
        protected override void CreateContextMenu(MouseButtonEventArgs e)
        {
            // The tooltip is closed and the items of the previous right click are removed before
            // anything new is added.
            DrawingVisualToolTip.IsOpen = false;
            ContextMenu.Items.Clear();

            // StitchRasterContours is qualified with its namespace because the host has a property
            // of the same name, which the plain name would resolve to. Both contours are treated
            // like empty space and get the menu of the single shape.
            if (DrawingVisualUnderMouse == null || DrawingVisualUnderMouse is BodyContour || DrawingVisualUnderMouse is DrawingVisuals.StitchRasterContours)
            {
                ContextMenuHelper_GKS.CreateSingleShapedContextMenu_GKS(this);
            }
            else
            {
                // The as cast gives null when the host's menu is not the ribbon ContextMenu named
                // by the using alias; the tool then receives null.
                CurrentActiveDrawingTool?.CreateContextMenu_GKS(ContextMenu as ContextMenu, DrawingVisualUnderMouse);
            }

            // The base runs after the items are in place.
            base.CreateContextMenu(e);
        }

        protected override void RenewVisualsOfType(Type type)
        {
            // The base handling runs first; the branches below cover only the visual types that
            // this host adds.
            base.RenewVisualsOfType(type);

            var newVisuals = new List<DrawingVisualBase>();
            // At most one branch matches, and each compares exact types. The StartModule branch
            // pattern-matches the created visual, so a null start module view model adds nothing.
            if (type == typeof(MainShapeLinePointMoveable))
                newVisuals.AddRange(CreateMoveableMainLinePoints(MainShapeLinePointViewModelsOfAllShapeElements));
            else if (type == typeof(GradingDimension))
                newVisuals.AddRange(CreateGradingDimensions(GradingDimensionViewModels));
            else if (type == typeof(GradingPointsGroup))
                newVisuals.AddRange(CreateGradingPointsGroups(GradingPointsGroupViewModels));
            else if (type == typeof(GradingPointsGroupGrasper))
                newVisuals.AddRange(CreateGradingPointsGroupGraspers(SelectedGradingPointsGroupsViewModels));
            else if (type == typeof(StitchDensityTransition))
                newVisuals.AddRange(CreateStitchDensityTransitions(StitchDensityTransitionViewModels));
            else if (type == typeof(VerticalReferencePoint))
                newVisuals.AddRange(CreateVerticalReferencePoint(VerticalReferencePointViewModel));
            else if (type == typeof(BackgroundImage))
                newVisuals.AddRange(CreateBackgroundImage(BackgroundImageViewModel));
            else if (type == typeof(Anchor))
                newVisuals.AddRange(CreateAnchors(AnchorViewModels));
            else if (type == typeof(StartModule) && CreateStartModule(StartModuleViewModel) is { } startModule)
                newVisuals.Add(startModule);

            // An empty list means there is nothing to add. That happens when the renewed
            // collection is null or empty, or when the type is handled only by the base; then this
            // method does no re-layering.
            if (newVisuals.Any())
            {
                RenderedVisualCollection.AddRange(newVisuals);
                RefreshVisualCollection();
            }

            // New visuals have lost their selection state; it is taken again from the selected
            // view models.
            var selectableVisuals = RenderedVisualCollection.OfType<ISelectable>().ToList();
            // Selection is copied for every selectable visual in the rendered collection, not only
            // for the new ones. For a type without a mapping, SelectedViewModelsOf passes null.
            SynchronizeSelectionBetweenViewModelsAndVisuals(null, SelectedViewModelsOf(type), selectableVisuals, this);
        }

        /// <summary>
        /// Maps a visual type to the selection property that mirrors it. Most checks compare exact
        /// types, but the line point check uses IsAssignableFrom, so any type deriving from
        /// MainShapeLinePointBase maps to the line point selection.
        /// </summary>
        private IEnumerable<SingleShapePartViewModel> SelectedViewModelsOf(Type type)
        {
            if (type == typeof(MainShapeLine))
                return SelectedMainLineViewModels;
            if (typeof(MainShapeLinePointBase).IsAssignableFrom(type))
                return SelectedShapeLinePointViewModels;
            // Free and origin shape marks share one selection.
            if (type == typeof(FreeShapeMark) || type == typeof(OriginShapeMark))
                return SelectedOriginOrFreeShapeMarkViewModels;
            if (type == typeof(LineDependentShapeMark))
                return SelectedLineDependentShapeMarkViewModels;
            if (type == typeof(ControlDimension))
                return SelectedControlDimensionViewModels;
            if (type == typeof(GradingDimension))
                return SelectedGradingDimensionViewModels;
            if (type == typeof(KnittingRangePlacement))
                return SelectedKnittingRangeViewModels;
            if (type == typeof(AdditionalShapeElementBase))
                return SelectedAdditionalShapeElementViewModels;
            if (type == typeof(GradingPointsGroup))
                return SelectedGradingPointsGroupsViewModels;
            if (type == typeof(Anchor))
                return SelectedAnchorViewModels;
            // Types with no selection of their own, such as the graspers, the start module or the
            // background image, end here.
            return null;
        }

        /// <summary>
        /// Every Create... method below turns null into an empty sequence and materializes it with
        /// ToList, so enumerating the result again builds no new visuals. Each visual receives the
        /// current Zoom, ZoomRescalingFactor, VisualOffsetOfDrawingVisuals and RotationAngle when
        /// it is constructed.
        /// </summary>
        private IEnumerable<DrawingVisualBase> CreateMoveableMainLinePoints(IEnumerable<MainShapeLinePointViewModel> mainShapeLinePointViewModels)
        {
            return (mainShapeLinePointViewModels ?? Enumerable.Empty<MainShapeLinePointViewModel>())
                .Select(viewModel => new MainShapeLinePointMoveable(Zoom, ZoomRescalingFactor, VisualOffsetOfDrawingVisuals, RotationAngle, viewModel))
                .ToList();
        }

        /// <summary>
        /// The two visibility flags are read here and passed into each dimension, which is why
        /// changing a flag renews the dimensions.
        /// </summary>
        private IEnumerable<DrawingVisualBase> CreateGradingDimensions(IEnumerable<GradingDimensionViewModel> gradingDimensionViewModels)
        {
            return (gradingDimensionViewModels ?? Enumerable.Empty<GradingDimensionViewModel>())
                .Select(viewModel => new GradingDimension(Zoom, ZoomRescalingFactor, VisualOffsetOfDrawingVisuals, RotationAngle, viewModel,
                    IsGradingDimensionVisible, IsGradingDimensionCorrectionValueVisible))
                .ToList();
        }

        private IEnumerable<DrawingVisualBase> CreateGradingPointsGroups(IEnumerable<GradingPointsGroupViewModel> gradingPointsGroupViewModels)
        {
            return (gradingPointsGroupViewModels ?? Enumerable.Empty<GradingPointsGroupViewModel>())
                .Select(viewModel => new GradingPointsGroup(Zoom, ZoomRescalingFactor, VisualOffsetOfDrawingVisuals, RotationAngle, viewModel))
                .ToList();
        }

        /// <summary>
        /// The eight graspers around each selected grading point group.
        /// </summary>
        private IEnumerable<DrawingVisualBase> CreateGradingPointsGroupGraspers(IEnumerable<SingleShapePartViewModel> selectedGradingPointsGroupViewModels)
        {
            // Every value of the enum except None and All becomes one grasper position; the list
            // is built once per call and reused for each group.
            var grasperPositions = Enum.GetValues(typeof(GradingPointGroupingGrasperPositions))
                .Cast<GradingPointGroupingGrasperPositions>()
                .Where(position => position != GradingPointGroupingGrasperPositions.None && position != GradingPointGroupingGrasperPositions.All)
                .ToList();

            // OfType drops selected view models that are not grading point groups, so a mixed
            // selection yields graspers only for the groups. With two selected groups, every
            // position gives two graspers, one per group, so the result holds twice as many
            // graspers as there are positions.
            return (selectedGradingPointsGroupViewModels ?? Enumerable.Empty<SingleShapePartViewModel>())
                .OfType<GradingPointsGroupViewModel>()
                .SelectMany(viewModel => grasperPositions.Select(position =>
                    (DrawingVisualBase)new GradingPointsGroupGrasper(Zoom, ZoomRescalingFactor, VisualOffsetOfDrawingVisuals, RotationAngle, viewModel, position)))
                .ToList();
        }

        private IEnumerable<DrawingVisualBase> CreateStitchDensityTransitions(IEnumerable<StitchDensityTransitionViewModel> stitchDensityTransitionViewModels)
        {
            return (stitchDensityTransitionViewModels ?? Enumerable.Empty<StitchDensityTransitionViewModel>())
                .Select(viewModel => new StitchDensityTransition(Zoom, ZoomRescalingFactor, VisualOffsetOfDrawingVisuals, RotationAngle, viewModel))
                .ToList();
        }

        /// <summary>
        /// Returns zero or one visual, so the single view model fits both the Concat chain of
        /// CreateAllRenderedVisualItems and the AddRange in RenewVisualsOfType.
        /// </summary>
        private IEnumerable<DrawingVisualBase> CreateVerticalReferencePoint(VerticalReferencePointViewModel verticalReferencePointViewModel)
        {
            if (verticalReferencePointViewModel == null)
            {
                return Enumerable.Empty<DrawingVisualBase>();
            }

            return new DrawingVisualBase[] { new VerticalReferencePoint(Zoom, ZoomRescalingFactor, VisualOffsetOfDrawingVisuals, RotationAngle, verticalReferencePointViewModel) };
        }

        /// <summary>
        /// Handles null the same way as the vertical reference point, giving zero or one visual.
        /// </summary>
        private IEnumerable<DrawingVisualBase> CreateBackgroundImage(BackgroundImageViewModel backgroundImageViewModel)
        {
            if (backgroundImageViewModel == null)
            {
                return Enumerable.Empty<DrawingVisualBase>();
            }

            return new DrawingVisualBase[] { new BackgroundImage(Zoom, ZoomRescalingFactor, VisualOffsetOfDrawingVisuals, RotationAngle, backgroundImageViewModel) };
        }

        /// <summary>
        /// Both callbacks get the same arguments, groups first, then graspers.
        /// </summary>
        private static void GradingPointsGroupViewModelsPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ModelsPropertyChangedCallback<GradingPointsGroup>(d, e);
            ModelsPropertyChangedCallback<GradingPointsGroupGrasper>(d, e);
        }

        /// <summary>
        /// The graspers follow the selected groups.
        /// </summary>
        private static void SelectedGradingPointsGroupsViewModelsPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The selection of the groups is mirrored first. The graspers are then rebuilt,
            // because CreateGradingPointsGroupGraspers reads them from
            // SelectedGradingPointsGroupsViewModels.
            SelectedViewModelsChangedCallback<GradingPointsGroup>(d, e);
            ModelsPropertyChangedCallback<GradingPointsGroupGrasper>(d, e);
        }

        #endregion ........................................... Visuals ...................
    }
}
