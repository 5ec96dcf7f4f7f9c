/*
 * Turns the view models of one single shape's parts into WPF drawing visuals and keeps them in
 * step with the bound dependency properties. Each part property has a change callback that
 * discards the visuals of the matching visual type and builds new ones through CreateVisualsOfType
 * and the Create methods. Selection properties only switch the selected state of visuals that
 * already exist. Zoom and offset changes are pushed into all existing visuals, while a change of
 * rescaling factor, rotation or DataContext rebuilds everything through the abstract
 * CreateAllRenderedVisualItems and RefreshVisualCollection. Derived hosts decide which rendered
 * visuals are drawn and in what order, using ShowOrHide, the Show methods and
 * ShowZIndexedShapeParts; nothing is built before OnInitialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.GksViews.Common.DrawingTools;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Extensions;
using ContextMenu = ActiproSoftware.Windows.Controls.Ribbon.Controls.ContextMenu;

namespace Phx.Components.UI.GksViews.Common.DrawingVisualHosts
{
    /// <summary>
    /// Panel that draws one single shape of the grading and line shape views. Its DataContext is
    /// the GksSingleShapeViewModel; the view binds the shape parts (lines, points, marks,
    /// dimensions, knitting ranges, additional elements) and their selections to the dependency
    /// properties, and the host turns each part into its drawing visual.
    /// Every visual the host created stays in <see cref="RenderedVisualCollection"/>; only those in
    /// <see cref="VisualCollection"/> are drawn and hit-tested, in the order of that collection.
    /// </summary>
    internal abstract class SingleShapeVisualHostBase : Panel
    {
        #region Dependency Properties ....................................................

        /// <summary>
        /// Default 1.0. A change only updates the zoom value of the visuals already made and does
        /// not rebuild them; see ZoomPropertyChangedCallback.
        /// </summary>
        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register(
            nameof(Zoom), typeof(double), typeof(SingleShapeVisualHostBase),
            new FrameworkPropertyMetadata(1.0, ZoomPropertyChangedCallback));

        /// <summary>
        /// Default 1.0. Unlike Zoom, a change rebuilds every visual, because each visual receives
        /// this factor only in its constructor.
        /// </summary>
        public static readonly DependencyProperty ZoomRescalingFactorProperty = DependencyProperty.Register(
            nameof(ZoomRescalingFactor), typeof(double), typeof(SingleShapeVisualHostBase),
            new FrameworkPropertyMetadata(1.0, AllVisualsPropertyChangedCallback));

        /// <summary>
        /// An int with default 0; like the rescaling factor, a change rebuilds every visual once
        /// the host is initialized.
        /// </summary>
        public static readonly DependencyProperty RotationAngleProperty = DependencyProperty.Register(
            nameof(RotationAngle), typeof(int), typeof(SingleShapeVisualHostBase),
            new FrameworkPropertyMetadata(0, AllVisualsPropertyChangedCallback));

        /// <summary>
        /// Default is the point (0,0). A change is pushed into every rendered visual, hidden ones
        /// included, without rebuilding them.
        /// </summary>
        public static readonly DependencyProperty VisualOffsetOfDrawingVisualsProperty = DependencyProperty.Register(
            nameof(VisualOffsetOfDrawingVisuals), typeof(Point), typeof(SingleShapeVisualHostBase),
            new FrameworkPropertyMetadata(default(Point), VisualOffsetOfDrawingVisualsPropertyChangedCallback));

        /// <summary>
        /// Default false. The flag is handed to the line-dependent, free and origin shape marks
        /// when they are made, so a change renews those three mark types and nothing else.
        /// </summary>
        public static readonly DependencyProperty IsMarkPointImagesVisibleProperty = DependencyProperty.Register(
            nameof(IsMarkPointImagesVisible), typeof(bool), typeof(SingleShapeVisualHostBase),
            new FrameworkPropertyMetadata(false, IsMarkPointImagesVisiblePropertyChangedCallback));

        /// <summary>
        /// Like the part properties after it, this defaults to null, which yields no visuals. A
        /// change renews only the visuals of the callback's type argument: a new line collection
        /// replaces all MainShapeLine visuals and leaves marks and dimensions untouched.
        /// </summary>
        public static readonly DependencyProperty MainShapeLineViewModelsOfAllShapeElementsProperty = DependencyProperty.Register(
            nameof(MainShapeLineViewModelsOfAllShapeElements), typeof(IReadOnlyCollection<MainShapeLineViewModel>), typeof(SingleShapeVisualHostBase),
            new FrameworkPropertyMetadata(null, ModelsPropertyChangedCallback<MainShapeLine>));

        /// <summary>
        /// The callback type is MainShapeLinePointUnmoveable, so only the unmoveable point visuals
        /// are renewed from this property.
        /// </summary>
        public static readonly DependencyProperty MainShapeLinePointViewModelsUnmoveableOfAllShapeElementsProperty = DependencyProperty.Register(
            nameof(MainShapeLinePointViewModelsUnmoveableOfAllShapeElements), typeof(IReadOnlyCollection<MainShapeLinePointViewModel>), typeof(SingleShapeVisualHostBase),
            new FrameworkPropertyMetadata(null, ModelsPropertyChangedCallback<MainShapeLinePointUnmoveable>));

        /// <summary>
        /// This property has its own callback because two visual types are built from these lines:
        /// the body contour and the knitting range placements.
        /// </summary>
        public static readonly DependencyProperty MainShapeLineViewModelsOfBodyProperty = DependencyProperty.Register(
            nameof(MainShapeLineViewModelsOfBody), typeof(IReadOnlyCollection<MainShapeLineViewModel>), typeof(SingleShapeVisualHostBase),
            new FrameworkPropertyMetadata(null, MainShapeLineViewModelsOfBodyPropertyChangedCallback));

        /// <summary>
        /// All contours end up in one StitchRasterContours visual, and null or empty input gives
        /// none. The visual type is qualified with its namespace because this property has the same
        /// name.
        /// </summary>
        public static readonly DependencyProperty StitchRasterContoursProperty = DependencyProperty.Register(
            nameof(StitchRasterContours), typeof(IReadOnlyCollection<ContourGeometry>), typeof(SingleShapeVisualHostBase),
            new FrameworkPropertyMetadata(null, ModelsPropertyChangedCallback<DrawingVisuals.StitchRasterContours>));

        public static readonly DependencyProperty ControlDimensionViewModelsProperty = DependencyProperty.Register(
            nameof(ControlDimensionViewModels), typeof(IReadOnlyCollection<ControlDimensionViewModel>), typeof(SingleShapeVisualHostBase),
            new FrameworkPropertyMetadata(null, ModelsPropertyChangedCallback<ControlDimension>));

        /// <summary>
        /// A single view model, not a collection; null means no symmetry axis visual.
        /// </summary>
        public static readonly DependencyProperty OriginPointSymmetryAxisViewModelProperty = DependencyProperty.Register(
            nameof(OriginPointSymmetryAxisViewModel), typeof(OriginPointSymmetryAxisViewModel), typeof(SingleShapeVisualHostBase),
            new FrameworkPropertyMetadata(null, ModelsPropertyChangedCallback<OriginPointSymmetryAxis>));

        public static readonly DependencyProperty LineDependentShapeMarkViewModelsProperty = DependencyProperty.Register(
            nameof(LineDependentShapeMarkViewModels), typeof(IReadOnlyCollection<LineDependentShapeMarkViewModel>), typeof(SingleShapeVisualHostBase),
            new FrameworkPropertyMetadata(null, ModelsPropertyChangedCallback<LineDependentShapeMark>));

        public static readonly DependencyProperty FreeShapeMarkViewModelsProperty = DependencyProperty.Register(
            nameof(FreeShapeMarkViewModels), typeof(IReadOnlyCollection<FreeShapeMarkViewModel>), typeof(SingleShapeVisualHostBase),
            new FrameworkPropertyMetadata(null, ModelsPropertyChangedCallback<FreeShapeMark>));

        public static readonly DependencyProperty OriginShapeMarkViewModelsProperty = DependencyProperty.Register(
            nameof(OriginShapeMarkViewModels), typeof(IReadOnlyCollection<OriginShapeMarkViewModelBase>), typeof(SingleShapeVisualHostBase),
            new FrameworkPropertyMetadata(null, ModelsPropertyChangedCallback<OriginShapeMark>));

        public static readonly DependencyProperty KnittingRangePlacementViewModelsProperty = DependencyProperty.Register(
            nameof(KnittingRangePlacementViewModels), typeof(IReadOnlyCollection<KnittingRangePlacementViewModel>), typeof(SingleShapeVisualHostBase),
            new FrameworkPropertyMetadata(null, ModelsPropertyChangedCallback<KnittingRangePlacement>));

        /// <summary>
        /// Renewing by AdditionalShapeElementBase replaces both the active and the inactive element
        /// visuals, since RenewVisualsOfType matches subtypes.
        /// </summary>
        public static readonly DependencyProperty AdditionalShapeElementViewModelsProperty = DependencyProperty.Register(
            nameof(AdditionalShapeElementViewModels), typeof(IReadOnlyCollection<AdditionalShapeElementViewModel>), typeof(SingleShapeVisualHostBase),
            new FrameworkPropertyMetadata(null, ModelsPropertyChangedCallback<AdditionalShapeElementBase>));

        /// <summary>
        /// The selection properties do not rebuild anything. Their callback compares the old and
        /// new selection and only touches rendered visuals of the type argument, hidden ones
        /// included.
        /// </summary>
        public static readonly DependencyProperty SelectedMainLineViewModelsProperty = DependencyProperty.Register(
            nameof(SelectedMainLineViewModels), typeof(IEnumerable<SingleShapePartViewModel>), typeof(SingleShapeVisualHostBase),
            new FrameworkPropertyMetadata(null, SelectedViewModelsChangedCallback<MainShapeLine>));

        /// <summary>
        /// MainShapeLinePointBase is the filter, so every rendered point visual deriving from it is
        /// matched against this selection, not only the unmoveable ones.
        /// </summary>
        public static readonly DependencyProperty SelectedShapeLinePointViewModelsProperty = DependencyProperty.Register(
            nameof(SelectedShapeLinePointViewModels), typeof(IEnumerable<SingleShapePartViewModel>), typeof(SingleShapeVisualHostBase),
            new FrameworkPropertyMetadata(null, SelectedViewModelsChangedCallback<MainShapeLinePointBase>));

        /// <summary>
        /// ShapeMarkBase is the filter, so every rendered visual deriving from it is matched
        /// against this one selection.
        /// </summary>
        public static readonly DependencyProperty SelectedOriginOrFreeShapeMarkViewModelsProperty = DependencyProperty.Register(
            nameof(SelectedOriginOrFreeShapeMarkViewModels), typeof(IEnumerable<SingleShapePartViewModel>), typeof(SingleShapeVisualHostBase),
            new FrameworkPropertyMetadata(null, SelectedViewModelsChangedCallback<ShapeMarkBase>));

        public static readonly DependencyProperty SelectedLineDependentShapeMarkViewModelsProperty = DependencyProperty.Register(
            nameof(SelectedLineDependentShapeMarkViewModels), typeof(IEnumerable<SingleShapePartViewModel>), typeof(SingleShapeVisualHostBase),
            new FrameworkPropertyMetadata(null, SelectedViewModelsChangedCallback<LineDependentShapeMark>));

        public static readonly DependencyProperty SelectedControlDimensionViewModelsProperty = DependencyProperty.Register(
            nameof(SelectedControlDimensionViewModels), typeof(IEnumerable<SingleShapePartViewModel>), typeof(SingleShapeVisualHostBase),
            new FrameworkPropertyMetadata(null, SelectedViewModelsChangedCallback<ControlDimension>));

        public static readonly DependencyProperty SelectedAdditionalShapeElementViewModelsProperty = DependencyProperty.Register(
            nameof(SelectedAdditionalShapeElementViewModels), typeof(IEnumerable<SingleShapePartViewModel>), typeof(SingleShapeVisualHostBase),
            new FrameworkPropertyMetadata(null, SelectedViewModelsChangedCallback<AdditionalShapeElementBase>));

        #endregion ........................................... Dependency Properties ....

        #region Constructor ..............................................................

        protected SingleShapeVisualHostBase()
        {
            // A VisualCollection created with this host as its parent makes each added visual a
            // visual child of the host. Together with VisualChildrenCount and GetVisualChild, this
            // collection is what WPF draws and hit-tests.
            VisualCollection = new VisualCollection(this);
            // This list holds visuals whether or not they are drawn, so hiding a part keeps its
            // visual and its state.
            RenderedVisualCollection = new List<Visual>();

            // The tooltip and the context menu belong to the host, so they are placed relative to
            // it and not to the single visual under the mouse.
            DrawingVisualToolTip = new ScreenTipWithErrorState
            {
                PlacementTarget = this,
                Width = double.NaN
            };
            // The alias resolves to the ribbon library's context menu. It starts empty, and
            // CreateContextMenu opens nothing until a derived host adds items.
            ContextMenu = new ContextMenu();

            // A transparent background makes the empty space of the panel take the mouse too
            // (clicks and the context menu beside the shape parts).
            Background = Brushes.Transparent;

            // The DataContext and Unloaded handlers are hooked for the host's whole life from
            // here; DetachEvents removes the same two handlers.
            AttachEvents();
        }

        #endregion ........................................... Constructor .................

        #region Properties ...............................................................

        public double Zoom
        {
            get => (double)GetValue(ZoomProperty);
            set => SetValue(ZoomProperty, value);
        }

        public double ZoomRescalingFactor
        {
            get => (double)GetValue(ZoomRescalingFactorProperty);
            set => SetValue(ZoomRescalingFactorProperty, value);
        }

        public int RotationAngle
        {
            get => (int)GetValue(RotationAngleProperty);
            set => SetValue(RotationAngleProperty, value);
        }

        /// <summary>
        /// Where the origin point of the single shape lies in the panel.
        /// </summary>
        public Point VisualOffsetOfDrawingVisuals
        {
            get => (Point)GetValue(VisualOffsetOfDrawingVisualsProperty);
            set => SetValue(VisualOffsetOfDrawingVisualsProperty, value);
        }

        public bool IsMarkPointImagesVisible
        {
            get => (bool)GetValue(IsMarkPointImagesVisibleProperty);
            set => SetValue(IsMarkPointImagesVisibleProperty, value);
        }

        public IReadOnlyCollection<MainShapeLineViewModel> MainShapeLineViewModelsOfAllShapeElements
        {
            get => (IReadOnlyCollection<MainShapeLineViewModel>)GetValue(MainShapeLineViewModelsOfAllShapeElementsProperty);
            set => SetValue(MainShapeLineViewModelsOfAllShapeElementsProperty, value);
        }

        public IReadOnlyCollection<MainShapeLinePointViewModel> MainShapeLinePointViewModelsUnmoveableOfAllShapeElements
        {
            get => (IReadOnlyCollection<MainShapeLinePointViewModel>)GetValue(MainShapeLinePointViewModelsUnmoveableOfAllShapeElementsProperty);
            set => SetValue(MainShapeLinePointViewModelsUnmoveableOfAllShapeElementsProperty, value);
        }

        /// <summary>
        /// The main lines of the base element: the body contour and the knitting range bars follow
        /// them.
        /// </summary>
        public IReadOnlyCollection<MainShapeLineViewModel> MainShapeLineViewModelsOfBody
        {
            get => (IReadOnlyCollection<MainShapeLineViewModel>)GetValue(MainShapeLineViewModelsOfBodyProperty);
            set => SetValue(MainShapeLineViewModelsOfBodyProperty, value);
        }

        public IReadOnlyCollection<ContourGeometry> StitchRasterContours
        {
            get => (IReadOnlyCollection<ContourGeometry>)GetValue(StitchRasterContoursProperty);
            set => SetValue(StitchRasterContoursProperty, value);
        }

        public IReadOnlyCollection<ControlDimensionViewModel> ControlDimensionViewModels
        {
            get => (IReadOnlyCollection<ControlDimensionViewModel>)GetValue(ControlDimensionViewModelsProperty);
            set => SetValue(ControlDimensionViewModelsProperty, value);
        }

        public OriginPointSymmetryAxisViewModel OriginPointSymmetryAxisViewModel
        {
            get => (OriginPointSymmetryAxisViewModel)GetValue(OriginPointSymmetryAxisViewModelProperty);
            set => SetValue(OriginPointSymmetryAxisViewModelProperty, value);
        }

        public IReadOnlyCollection<LineDependentShapeMarkViewModel> LineDependentShapeMarkViewModels
        {
            get => (IReadOnlyCollection<LineDependentShapeMarkViewModel>)GetValue(LineDependentShapeMarkViewModelsProperty);
            set => SetValue(LineDependentShapeMarkViewModelsProperty, value);
        }

        public IReadOnlyCollection<FreeShapeMarkViewModel> FreeShapeMarkViewModels
        {
            get => (IReadOnlyCollection<FreeShapeMarkViewModel>)GetValue(FreeShapeMarkViewModelsProperty);
            set => SetValue(FreeShapeMarkViewModelsProperty, value);
        }

        public IReadOnlyCollection<OriginShapeMarkViewModelBase> OriginShapeMarkViewModels
        {
            get => (IReadOnlyCollection<OriginShapeMarkViewModelBase>)GetValue(OriginShapeMarkViewModelsProperty);
            set => SetValue(OriginShapeMarkViewModelsProperty, value);
        }

        public IReadOnlyCollection<KnittingRangePlacementViewModel> KnittingRangePlacementViewModels
        {
            get => (IReadOnlyCollection<KnittingRangePlacementViewModel>)GetValue(KnittingRangePlacementViewModelsProperty);
            set => SetValue(KnittingRangePlacementViewModelsProperty, value);
        }

        public IReadOnlyCollection<AdditionalShapeElementViewModel> AdditionalShapeElementViewModels
        {
            get => (IReadOnlyCollection<AdditionalShapeElementViewModel>)GetValue(AdditionalShapeElementViewModelsProperty);
            set => SetValue(AdditionalShapeElementViewModelsProperty, value);
        }

        public IEnumerable<SingleShapePartViewModel> SelectedMainLineViewModels
        {
            get => (IEnumerable<SingleShapePartViewModel>)GetValue(SelectedMainLineViewModelsProperty);
            set => SetValue(SelectedMainLineViewModelsProperty, value);
        }

        public IEnumerable<SingleShapePartViewModel> SelectedShapeLinePointViewModels
        {
            get => (IEnumerable<SingleShapePartViewModel>)GetValue(SelectedShapeLinePointViewModelsProperty);
            set => SetValue(SelectedShapeLinePointViewModelsProperty, value);
        }

        public IEnumerable<SingleShapePartViewModel> SelectedOriginOrFreeShapeMarkViewModels
        {
            get => (IEnumerable<SingleShapePartViewModel>)GetValue(SelectedOriginOrFreeShapeMarkViewModelsProperty);
            set => SetValue(SelectedOriginOrFreeShapeMarkViewModelsProperty, value);
        }

        public IEnumerable<SingleShapePartViewModel> SelectedLineDependentShapeMarkViewModels
        {
            get => (IEnumerable<SingleShapePartViewModel>)GetValue(SelectedLineDependentShapeMarkViewModelsProperty);
            set => SetValue(SelectedLineDependentShapeMarkViewModelsProperty, value);
        }

        public IEnumerable<SingleShapePartViewModel> SelectedControlDimensionViewModels
        {
            get => (IEnumerable<SingleShapePartViewModel>)GetValue(SelectedControlDimensionViewModelsProperty);
            set => SetValue(SelectedControlDimensionViewModelsProperty, value);
        }

        public IEnumerable<SingleShapePartViewModel> SelectedAdditionalShapeElementViewModels
        {
            get => (IEnumerable<SingleShapePartViewModel>)GetValue(SelectedAdditionalShapeElementViewModelsProperty);
            set => SetValue(SelectedAdditionalShapeElementViewModelsProperty, value);
        }

        /// <summary>
        /// Created once in the constructor; ResetHighLightingAndTooltip closes and resets it.
        /// </summary>
        public ScreenTipWithErrorState DrawingVisualToolTip { get; }

        /// <summary>
        /// The visual the active drawing tool found under the mouse (and highlighted).
        /// </summary>
        internal DrawingVisualBase DrawingVisualUnderMouse { get; set; }

        /// <summary>
        /// The last mouse position over this host, relative to the origin point of its single
        /// shape (Y upward). The view model of the view gets it too: its tools read the position
        /// of the host under the mouse.
        /// </summary>
        internal Point MousePositionRelatedToActiveSingleShapeOriginPoint
        {
            get => mousePositionRelatedToActiveSingleShapeOriginPoint;
            set
            {
                mousePositionRelatedToActiveSingleShapeOriginPoint = value;
                // The view model is looked up on every set, so the forwarded value follows the
                // current DataContext. Without a view model only the local field is updated.
                var gksViewViewModelBase = SingleShapeHelper.GetGksSingleShapeViewModel(this)?.GksViewViewModelBase;
                if (gksViewViewModelBase != null)
                {
                    gksViewViewModelBase.MousePositionRelatedToActiveSingleShapeOriginPoint = value;
                }
            }
        }

        /// <summary>
        /// A backing field is needed because the setter also forwards the value.
        /// </summary>
        private Point mousePositionRelatedToActiveSingleShapeOriginPoint;

        /// <summary>
        /// The drawing tools of the view that shows this single shape.
        /// </summary>
        internal DrawingToolsController DrawingToolsController =>
            SingleShapeHelper.GetGksSingleShapeViewModel(this)?.GksViewViewModelBase?.DrawingToolsController;

        /// <summary>
        /// Null when the host has no view model, no controller or no active tool.
        /// </summary>
        internal DrawingToolBase CurrentActiveDrawingTool => DrawingToolsController?.CurrentActiveDrawingTool;

        /// <summary>
        /// Every visual the host created, shown or not.
        /// </summary>
        internal List<Visual> RenderedVisualCollection { get; }

        /// <summary>
        /// The visuals drawn, bottom first.
        /// </summary>
        internal VisualCollection VisualCollection { get; }

        /// <summary>
        /// WPF asks this override and GetVisualChild for the children, so hidden visuals in
        /// RenderedVisualCollection are neither drawn nor reached by the mouse.
        /// </summary>
        protected override int VisualChildrenCount => VisualCollection.Count;

        #endregion ........................................... Properties ..................

        #region Methods ..................................................................

        /// <summary>
        /// Clears the highlight of the visual under the mouse and closes its tooltip.
        /// </summary>
        internal void ResetHighLightingAndTooltip()
        {
            if (DrawingVisualUnderMouse != null)
            {
                // The visual is left with IsMouseOver false so it stops showing the highlight once
                // the host no longer tracks it.
                DrawingVisualUnderMouse.DrawingVisualState.IsMouseOver = false;
            }

            DrawingVisualUnderMouse = null;
            DrawingVisualToolTip.IsOpen = false;
            DrawingVisualToolTip.Reset();
        }

        /// <summary>
        /// Shows (adds to the drawn visuals) or hides the rendered visuals of type T.
        /// </summary>
        internal void ShowOrHide<T>(bool show) where T : Visual
        {
            if (show)
            {
                // Adding appends to the end of VisualCollection, so newly shown visuals are drawn
                // on top of those already present; visuals already drawn keep their place.
                AddToVisualCollection(RenderedVisualCollection.OfType<T>());
            }
            else
            {
                // Hiding removes visuals from the drawn set only. They stay in
                // RenderedVisualCollection and keep receiving zoom, offset and selection updates.
                // ToList takes a snapshot because the removal changes the collection being
                // queried.
                RemoveFromVisualCollection(VisualCollection.OfType<T>().ToList());
            }
        }

        /// <summary>
        /// Protected, so a derived host can detach and reattach the two handlers.
        /// </summary>
        protected void AttachEvents()
        {
            DataContextChanged += SingleShapeVisualHostBase_DataContextChanged;
            Unloaded += SingleShapeVisualHostBase_Unloaded;
        }

        protected void DetachEvents()
        {
            DataContextChanged -= SingleShapeVisualHostBase_DataContextChanged;
            Unloaded -= SingleShapeVisualHostBase_Unloaded;
        }

        /// <summary>
        /// Builds the visuals of all shape parts into <see cref="RenderedVisualCollection"/>.
        /// </summary>
        protected abstract void CreateAllRenderedVisualItems();

        /// <summary>
        /// Fills <see cref="VisualCollection"/> from the rendered visuals, in drawing order.
        /// </summary>
        protected abstract void RefreshVisualCollection();

        /// <summary>
        /// Opens the context menu that the derived host has filled.
        /// </summary>
        protected virtual void CreateContextMenu(MouseButtonEventArgs e)
        {
            // Returning without marking the event handled lets the right click go on to other
            // handlers when there is nothing to show.
            if (ContextMenu == null || ContextMenu.Items.Count == 0)
            {
                return;
            }

            // The menu is placed relative to the host, so its position does not depend on which
            // visual was clicked.
            ContextMenu.PlacementTarget = this;
            ContextMenu.IsOpen = true;
            // Marking the mouse event handled stops its routing here once the menu is open.
            e.Handled = true;
        }

        /// <summary>
        /// Replaces the visuals of the given type (and its subtypes) by new ones made from the
        /// current view models. A derived host creates the visuals of its own types after this.
        /// </summary>
        protected virtual void RenewVisualsOfType(Type type)
        {
            // The visual under the mouse is one of those about to be discarded, so the highlight
            // reference and the tooltip are cleared first. Otherwise DrawingVisualUnderMouse would
            // keep pointing to a visual that is no longer shown.
            if (DrawingVisualUnderMouse != null && type.IsInstanceOfType(DrawingVisualUnderMouse))
            {
                ResetHighLightingAndTooltip();
            }

            // IsInstanceOfType matches subtypes, so renewing typeof(AdditionalShapeElementBase)
            // removes both AdditionalActiveShapeElement and AdditionalInactiveShapeElement
            // visuals. The list is a snapshot because the loop removes from its source.
            var oldVisuals = RenderedVisualCollection.Where(type.IsInstanceOfType).ToList();
            foreach (var visual in oldVisuals)
            {
                // Visuals that implement ICleanup get to release what they hold before they are
                // dropped.
                if (visual is ICleanup cleanup)
                {
                    cleanup.Cleanup();
                }

                RenderedVisualCollection.Remove(visual);
            }
            // The old visuals, hidden ones included, are removed from the drawn set in one go, so
            // no discarded visual stays a child of the host.
            RemoveFromVisualCollection(oldVisuals);

            // The new visuals are built from the current property values. A type this base does
            // not handle yields nothing here; a derived override adds visuals of its own types.
            var newVisuals = CreateVisualsOfType(type).ToList();
            // With no new visuals, RefreshVisualCollection is not called. The old ones are already
            // gone from the drawn set, so the part simply disappears: setting
            // ControlDimensionViewModels to null removes all dimension visuals and adds none.
            if (newVisuals.Any())
            {
                RenderedVisualCollection.AddRange(newVisuals);
                RefreshVisualCollection();
            }
        }

        /// <summary>
        /// Selects the visuals whose view model is selected. With the previous selection given,
        /// the visuals of view models no longer selected are deselected; without it only
        /// selections are added.
        /// </summary>
        protected static void SynchronizeSelectionBetweenViewModelsAndVisuals(
            IEnumerable<SingleShapePartViewModel> oldSelectedViewModels,
            IEnumerable<SingleShapePartViewModel> newSelectedViewModels,
            IEnumerable<ISelectable> visuals,
            SingleShapeVisualHostBase singleShapeVisualHostBase)
        {
            // A null new selection counts as empty, so when an old selection is given, every
            // previously selected visual is deselected. Hash sets keep each membership test
            // independent of the selection size and compare view models by their equality.
            var newSelected = new HashSet<SingleShapePartViewModel>(newSelectedViewModels ?? Enumerable.Empty<SingleShapePartViewModel>());
            // Keeping null here instead of an empty set is what turns deselection off.
            var oldSelected = oldSelectedViewModels == null ? null : new HashSet<SingleShapePartViewModel>(oldSelectedViewModels);

            // Only visuals that carry a view model can be matched; other ISelectable visuals are
            // skipped.
            foreach (var visual in visuals.OfType<DrawingVisualViewModeled>())
            {
                var viewModel = visual.SingleShapePartViewModelBase;
                // With old {A, B} and new {B, C}, the visuals of B and C are set selected (B
                // again), A is deselected, and every other visual keeps its state.
                if (newSelected.Contains(viewModel))
                {
                    SetSelected(visual, true);
                }
                else if (oldSelected != null && oldSelected.Contains(viewModel))
                {
                    SetSelected(visual, false);
                }
            }

            // The highlighted visual keeps its mouse-over look on top of the new selection look.
            singleShapeVisualHostBase?.DrawingVisualUnderMouse?.InitiateDrawing();
        }

        private static void SetSelected(DrawingVisualViewModeled visual, bool isSelected)
        {
            // Both the selectable interface and the visual state are set, so the flag the visual
            // reports and the way it is drawn agree.
            if (visual is ISelectable selectable)
            {
                selectable.IsSelected = isSelected;
            }

            // The visual state redraws the visual in its selected or standard look.
            visual.DrawingVisualState.IsSelected = isSelected;
        }

        protected static void ModelsPropertyChangedCallback<T>(DependencyObject d, DependencyPropertyChangedEventArgs e)
            where T : Visual
        {
            // Before initialization nothing is built; OnInitialized builds everything once.
            if (d is SingleShapeVisualHostBase host && host.IsInitialized)
            {
                // The type argument chooses which visuals are replaced, subtypes included.
                host.RenewVisualsOfType(typeof(T));
            }
        }

        protected static void SelectedViewModelsChangedCallback<T>(DependencyObject d, DependencyPropertyChangedEventArgs e)
            where T : Visual
        {
            if (!(d is SingleShapeVisualHostBase host))
            {
                return;
            }

            // Hidden visuals are matched too, so a part shown later already has its selection
            // look. The old value is passed on so deselection can happen. ToList takes a snapshot
            // of the visuals before any state changes.
            SynchronizeSelectionBetweenViewModelsAndVisuals(
                e.OldValue as IEnumerable<SingleShapePartViewModel>,
                e.NewValue as IEnumerable<SingleShapePartViewModel>,
                host.RenderedVisualCollection.OfType<T>().OfType<ISelectable>().ToList(),
                host);
        }

        #region Create the visuals of the shape parts

        /// <summary>
        /// Like the other Create methods, each visual gets the current zoom, rescaling factor,
        /// offset and rotation when it is constructed, and a null collection gives an empty result.
        /// ToList builds the visuals once, so the same instances end up in RenderedVisualCollection
        /// instead of being made anew on each enumeration.
        /// </summary>
        protected IEnumerable<DrawingVisualBase> CreateShapeLines(IEnumerable<MainShapeLineViewModel> mainShapeLineViewModels)
        {
            return (mainShapeLineViewModels ?? Enumerable.Empty<MainShapeLineViewModel>())
                .Select(viewModel => new MainShapeLine(Zoom, ZoomRescalingFactor, VisualOffsetOfDrawingVisuals, RotationAngle, viewModel))
                .ToList();
        }

        protected IEnumerable<DrawingVisualBase> CreateUnmoveableMainLinePoints(IEnumerable<MainShapeLinePointViewModel> mainShapeLinePointViewModels)
        {
            return (mainShapeLinePointViewModels ?? Enumerable.Empty<MainShapeLinePointViewModel>())
                .Select(viewModel => new MainShapeLinePointUnmoveable(Zoom, ZoomRescalingFactor, VisualOffsetOfDrawingVisuals, RotationAngle, viewModel))
                .ToList();
        }

        /// <summary>
        /// The outline of the body; none without body lines.
        /// </summary>
        protected IEnumerable<DrawingVisualBase> CreateBodyContour(IEnumerable<MainShapeLineViewModel> mainShapeLineViewModelsOfBody)
        {
            // All body lines go into one BodyContour visual; the check keeps that visual from
            // being created without any lines.
            if (mainShapeLineViewModelsOfBody == null || !mainShapeLineViewModelsOfBody.Any())
            {
                return Enumerable.Empty<DrawingVisualBase>();
            }

            return new DrawingVisualBase[] { new BodyContour(Zoom, ZoomRescalingFactor, VisualOffsetOfDrawingVisuals, RotationAngle, mainShapeLineViewModelsOfBody) };
        }

        protected IEnumerable<DrawingVisualBase> CreateStitchRasterContours(IEnumerable<ContourGeometry> stitchRasterContours)
        {
            // Same rule as the body contour: one visual for all contours, none for null or empty
            // input.
            if (stitchRasterContours == null || !stitchRasterContours.Any())
            {
                return Enumerable.Empty<DrawingVisualBase>();
            }

            return new DrawingVisualBase[] { new DrawingVisuals.StitchRasterContours(Zoom, ZoomRescalingFactor, VisualOffsetOfDrawingVisuals, RotationAngle, stitchRasterContours) };
        }

        protected IEnumerable<DrawingVisualBase> CreateControlDimensions(IEnumerable<ControlDimensionViewModel> controlDimensionViewModels)
        {
            return (controlDimensionViewModels ?? Enumerable.Empty<ControlDimensionViewModel>())
                .Select(viewModel => new ControlDimension(Zoom, ZoomRescalingFactor, VisualOffsetOfDrawingVisuals, RotationAngle, viewModel))
                .ToList();
        }

        protected IEnumerable<DrawingVisualBase> CreateOriginPointSymmetryAxis(OriginPointSymmetryAxisViewModel originPointSymmetryAxisViewModel)
        {
            if (originPointSymmetryAxisViewModel == null)
            {
                return Enumerable.Empty<DrawingVisualBase>();
            }

            return new DrawingVisualBase[] { new OriginPointSymmetryAxis(Zoom, ZoomRescalingFactor, VisualOffsetOfDrawingVisuals, RotationAngle, originPointSymmetryAxisViewModel) };
        }

        /// <summary>
        /// The start module visual; null without a start module.
        /// </summary>
        protected DrawingVisualBase CreateStartModule(StartModuleViewModel startModuleViewModel)
        {
            // Unlike the other Create methods, this returns a single visual or null, so callers
            // must check the result before adding it. CreateVisualsOfType does not cover start
            // modules, so only a derived host creates them.
            return startModuleViewModel == null
                ? null
                : new StartModule(Zoom, ZoomRescalingFactor, VisualOffsetOfDrawingVisuals, RotationAngle, startModuleViewModel);
        }

        protected IEnumerable<DrawingVisualBase> CreateLineDependentShapeMarks(IEnumerable<LineDependentShapeMarkViewModel> lineDependentShapeMarkViewModels)
        {
            // The current IsMarkPointImagesVisible value is read at creation, which is why
            // changing it renews these visuals.
            return (lineDependentShapeMarkViewModels ?? Enumerable.Empty<LineDependentShapeMarkViewModel>())
                .Select(viewModel => new LineDependentShapeMark(Zoom, ZoomRescalingFactor, VisualOffsetOfDrawingVisuals, RotationAngle, viewModel, IsMarkPointImagesVisible))
                .ToList();
        }

        protected IEnumerable<DrawingVisualBase> CreateFreeShapeMarks(IEnumerable<FreeShapeMarkViewModel> freeShapeMarkViewModels)
        {
            return (freeShapeMarkViewModels ?? Enumerable.Empty<FreeShapeMarkViewModel>())
                .Select(viewModel => new FreeShapeMark(Zoom, ZoomRescalingFactor, VisualOffsetOfDrawingVisuals, RotationAngle, viewModel, IsMarkPointImagesVisible))
                .ToList();
        }

        /// <summary>
        /// Here the flag is a parameter, while the line-dependent and free mark methods read the
        /// property; CreateVisualsOfType passes the property value.
        /// </summary>
        protected IEnumerable<DrawingVisualBase> CreateOriginShapeMarks(IEnumerable<OriginShapeMarkViewModelBase> originShapeMarkViewModels, bool isMarkPointImagesVisible)
        {
            return (originShapeMarkViewModels ?? Enumerable.Empty<OriginShapeMarkViewModelBase>())
                .Select(viewModel => new OriginShapeMark(Zoom, ZoomRescalingFactor, VisualOffsetOfDrawingVisuals, RotationAngle, viewModel, isMarkPointImagesVisible))
                .ToList();
        }

        protected IEnumerable<DrawingVisualBase> CreateKnittingRangePlacements(IEnumerable<KnittingRangePlacementViewModel> knittingRangePlacementViewModels)
        {
            // Each placement receives the body lines read from the property at creation, and a
            // null property becomes an empty sequence. The cast gives both sides of ?? the same
            // type.
            var mainShapeLineViewModelsOfBody = MainShapeLineViewModelsOfBody ?? (IEnumerable<MainShapeLineViewModel>)Enumerable.Empty<MainShapeLineViewModel>();
            return (knittingRangePlacementViewModels ?? Enumerable.Empty<KnittingRangePlacementViewModel>())
                .Select(viewModel => new KnittingRangePlacement(Zoom, ZoomRescalingFactor, VisualOffsetOfDrawingVisuals, RotationAngle, viewModel, mainShapeLineViewModelsOfBody))
                .ToList();
        }

        /// <summary>
        /// The additional elements of the single shape of the active size can be selected and
        /// moved; those of the other sizes are only drawn.
        /// </summary>
        protected IEnumerable<DrawingVisualBase> CreateAdditionalShapeElements(IEnumerable<AdditionalShapeElementViewModel> additionalShapeElementViewModels)
        {
            // Every view model must have its GksSingleShapeViewModel set, because it is read for
            // each element to choose between the active and the inactive visual. Both kinds are
            // subtypes of AdditionalShapeElementBase, the type renewed for this property.
            return (additionalShapeElementViewModels ?? Enumerable.Empty<AdditionalShapeElementViewModel>())
                .Select(viewModel => viewModel.GksSingleShapeViewModel.IsSingleShapeForActiveSize
                    ? (DrawingVisualBase)new AdditionalActiveShapeElement(Zoom, ZoomRescalingFactor, VisualOffsetOfDrawingVisuals, RotationAngle, viewModel)
                    : new AdditionalInactiveShapeElement(Zoom, ZoomRescalingFactor, VisualOffsetOfDrawingVisuals, RotationAngle, viewModel))
                .ToList();
        }

        /// <summary>
        /// Anchors are not covered by CreateVisualsOfType either, so renewing typeof(Anchor) in
        /// this base removes them without creating new ones.
        /// </summary>
        protected IEnumerable<DrawingVisualBase> CreateAnchors(IEnumerable<AnchorViewModelBase> anchorViewModels)
        {
            return (anchorViewModels ?? Enumerable.Empty<AnchorViewModelBase>())
                .Select(viewModel => new Anchor(Zoom, ZoomRescalingFactor, VisualOffsetOfDrawingVisuals, RotationAngle, viewModel))
                .ToList();
        }

        /// <summary>
        /// The visuals of one of the part types this base creates; none for other types.
        /// </summary>
        private IEnumerable<DrawingVisualBase> CreateVisualsOfType(Type type)
        {
            // The type is compared exactly, not by inheritance. For example,
            // typeof(AdditionalActiveShapeElement) or typeof(ShapeMarkBase) returns nothing, so
            // callbacks must pass one of the types listed here.
            if (type == typeof(MainShapeLine))
                return CreateShapeLines(MainShapeLineViewModelsOfAllShapeElements);
            // Both point types map to the unmoveable points, the only point visuals this base
            // builds.
            if (type == typeof(MainShapeLinePointUnmoveable) || type == typeof(MainShapeLinePointBase))
                return CreateUnmoveableMainLinePoints(MainShapeLinePointViewModelsUnmoveableOfAllShapeElements);
            if (type == typeof(BodyContour))
                return CreateBodyContour(MainShapeLineViewModelsOfBody);
            if (type == typeof(DrawingVisuals.StitchRasterContours))
                return CreateStitchRasterContours(StitchRasterContours);
            if (type == typeof(ControlDimension))
                return CreateControlDimensions(ControlDimensionViewModels);
            if (type == typeof(OriginPointSymmetryAxis))
                return CreateOriginPointSymmetryAxis(OriginPointSymmetryAxisViewModel);
            if (type == typeof(LineDependentShapeMark))
                return CreateLineDependentShapeMarks(LineDependentShapeMarkViewModels);
            if (type == typeof(FreeShapeMark))
                return CreateFreeShapeMarks(FreeShapeMarkViewModels);
            if (type == typeof(OriginShapeMark))
                return CreateOriginShapeMarks(OriginShapeMarkViewModels, IsMarkPointImagesVisible);
            if (type == typeof(KnittingRangePlacement))
                return CreateKnittingRangePlacements(KnittingRangePlacementViewModels);
            if (type == typeof(AdditionalShapeElementBase))
                return CreateAdditionalShapeElements(AdditionalShapeElementViewModels);
            return Enumerable.Empty<DrawingVisualBase>();
        }

        #endregion

        #region Show the rendered visuals

        /// <summary>
        /// Each Show method appends the rendered visuals of one type on top of the drawn set, so
        /// calling them in sequence draws each type above the ones shown before it.
        /// </summary>
        protected void ShowBodyContour() => ShowOrHide<BodyContour>(true);

        protected void ShowStitchRasterContours() => ShowOrHide<DrawingVisuals.StitchRasterContours>(true);

        protected void ShowStartModule() => ShowOrHide<StartModule>(true);

        protected void ShowOriginPointSymmetryAxis() => ShowOrHide<OriginPointSymmetryAxis>(true);

        protected void ShowAnchors() => ShowOrHide<Anchor>(true);

        protected void ShowControlDimensions() => ShowOrHide<ControlDimension>(true);

        /// <summary>
        /// Puts the shape parts that have a drawing order (lines, points, marks, knitting ranges,
        /// additional elements) on top of the others, the lowest z-index first. A background
        /// image has a drawing order among the background images only and stays below.
        /// </summary>
        protected void ShowZIndexedShapeParts()
        {
            // Removing first is needed because AddToVisualCollection skips visuals already present
            // and would leave them at their old positions. Background images are left alone on
            // both sides.
            RemoveFromVisualCollection(VisualCollection.OfType<IZIndexed>().Where(item => !(item is BackgroundImage)).OfType<Visual>().ToList());
            // OrderBy is stable, so equal z-indexes keep their order from
            // RenderedVisualCollection. Z-indexes 3, 1 and 2 are appended as 1, 2, 3, so the part
            // with 3 is drawn on top.
            AddToVisualCollection(RenderedVisualCollection.OfType<IZIndexed>().Where(item => !(item is BackgroundImage))
                .OrderBy(item => item.ZIndex).OfType<Visual>());
        }

        private void AddToVisualCollection(IEnumerable<Visual> visuals)
        {
            // The snapshot evaluates the caller's query once, before VisualCollection starts to
            // change.
            foreach (var visual in visuals.ToList())
            {
                // The check keeps each visual in the collection only once, so showing a type twice
                // neither duplicates nor moves its visuals.
                if (!VisualCollection.Contains(visual))
                {
                    VisualCollection.Add(visual);
                }
            }
        }

        private void RemoveFromVisualCollection(IEnumerable<Visual> visuals)
        {
            // The snapshot lets callers pass a query over VisualCollection itself, which would
            // otherwise change during the loop.
            foreach (var visual in visuals.ToList())
            {
                VisualCollection.Remove(visual);
            }
        }

        #endregion

        /// <summary>
        /// Index 0 is the bottom visual, the first one drawn.
        /// </summary>
        protected override Visual GetVisualChild(int index) => VisualCollection[index];

        protected override void OnInitialized(EventArgs e)
        {
            // WPF calls this once the initial properties have been set. The part callbacks skipped
            // their work until now, so everything is built here in one pass.
            base.OnInitialized(e);
            RebuildAllVisuals();
        }

        private void RebuildAllVisuals()
        {
            // The highlighted visual belongs to the old set, so the highlight and the tooltip are
            // cleared before new visuals are built.
            ResetHighLightingAndTooltip();
            CreateAllRenderedVisualItems();
            RefreshVisualCollection();
        }

        private void SingleShapeVisualHostBase_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A host that is handed another single shape draws that one from scratch.
            if (IsInitialized)
            {
                // Before initialization, the rebuild in OnInitialized already covers the first
                // DataContext.
                RebuildAllVisuals();
            }
        }

        private void SingleShapeVisualHostBase_Unloaded(object sender, RoutedEventArgs e)
        {
            // Closes the tooltip so it is not left open after the host leaves the tree.
            ResetHighLightingAndTooltip();
        }

        private static void ZoomPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // No IsInitialized check is needed: before the first build RenderedVisualCollection is
            // empty, so nothing happens.
            if (d is SingleShapeVisualHostBase host)
            {
                // Hidden visuals get the zoom as well, so they are right when shown again.
                host.RenderedVisualCollection.OfType<DrawingVisualBase>().ForEach(visual => visual.ZoomValue = (double)e.NewValue);
            }
        }

        private static void VisualOffsetOfDrawingVisualsPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SingleShapeVisualHostBase host)
            {
                // Like the zoom, the new offset is pushed into every rendered visual, hidden ones
                // included, instead of rebuilding them.
                host.RenderedVisualCollection.OfType<DrawingVisualBase>().ForEach(visual => visual.VisualOffsetOfDrawingVisual = (Point)e.NewValue);
            }
        }

        /// <summary>
        /// The visuals take the rescaling factor and the rotation when they are made, so all of
        /// them are made again.
        /// </summary>
        private static void AllVisualsPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Before initialization nothing is rebuilt; OnInitialized uses the values set by then.
            if (d is SingleShapeVisualHostBase host && host.IsInitialized)
            {
                host.RebuildAllVisuals();
            }
        }

        private static void MainShapeLineViewModelsOfBodyPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The knitting range bars are drawn along the body lines.
            ModelsPropertyChangedCallback<BodyContour>(d, e);
            // The placements read MainShapeLineViewModelsOfBody when they are made, so they must
            // be renewed after the body contour whenever the body lines change.
            ModelsPropertyChangedCallback<KnittingRangePlacement>(d, e);
        }

        private static void IsMarkPointImagesVisiblePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Each call renews one mark type, so all three are rebuilt with the new flag while
            // other parts stay as they are.
            ModelsPropertyChangedCallback<LineDependentShapeMark>(d, e);
            ModelsPropertyChangedCallback<FreeShapeMark>(d, e);
            ModelsPropertyChangedCallback<OriginShapeMark>(d, e);
        }

        #endregion ........................................... Methods .....................
    }
}
