/*
 * Hosts lightweight DrawingVisual children inside a WPF Panel. It keeps two collections:
 * VisualCollection holds the visuals actually rendered and hit-tested, and
 * RenderedVisualCollection lists every visual the host created. Dependency properties for scroll
 * offsets, zoom, mouse position and panel size route changes into virtual hooks that derived hosts
 * override. Zoom changes are pushed into the existing visuals. Mouse events are forwarded to the
 * DataContext view model. Selected evidence pins are rebuilt as visuals whenever a new pin
 * collection is assigned after initialization. The mouse-over area flags show or hide cursor echo
 * visuals by moving them in and out of VisualCollection, without recreating them.
 */
namespace Phx.Components.UI.RasterViews.Common.VisualHosts
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using Phx.Components.Data;
    using Phx.Components.Infrastructure;
    using Phx.Components.UI.BasicControls.Controls;
    using Phx.Components.UI.RasterViews.Common.DrawingVisuals;
    using Phx.Components.UI.RasterViews.Common.DrawingVisuals.CursorEchos;
    using Phx.Components.UI.RasterViews.Common.DrawingVisuals.PinVisuals;
    using Phx.Components.UI.RasterViews.ViewModels;
    using Phx.Components.UI.RasterViews.ViewModels.Models.PinModels;
    using Phx.Components.UI.RasterViews.ViewModels.SingleShape;
    using Phx.Extensions;
    using Phx.Extensions.UI;
    using Size = System.Windows.Size;
    using Point = System.Windows.Point;

    // Outer class with general code usable for all BaseDrawingViewModel using Models/DrawingVisuals...
    // Directly use inheritor in project pass Models and Visuals via DependencyProperties

    /// <summary>
    /// Defines the <see cref="VisualHostBase" />.
    /// Outer virtual/DependencyProperty class:
    ///     General code usable for all BaseDrawingViewModel using Models/DrawingVisuals.
    /// Note:
    ///     - Directly use inheritor in project pass Models and Visuals via DependencyProperties
    /// </summary>
    public class VisualHostBase : Panel
    {
        // ReSharper disable InconsistentNaming
        /// <summary>
        /// Defines the VerticalOffsetProperty
        /// </summary>
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register(
            nameof(VerticalOffset), typeof(double), typeof(VisualHostBase),
            new FrameworkPropertyMetadata(0.0, VerticalOffsetPropertyChangedCallback));

        /// <summary>
        /// Defines the ViewportHeightProperty
        /// </summary>
        public static readonly DependencyProperty ViewportHeightProperty = DependencyProperty.Register(
            nameof(ViewportHeight), typeof(double), typeof(VisualHostBase), new PropertyMetadata(0.0));

        /// <summary>
        /// Defines the ViewportWidthProperty
        /// </summary>
        public static readonly DependencyProperty ViewportWidthProperty = DependencyProperty.Register(
            nameof(ViewportWidth), typeof(double), typeof(VisualHostBase), new PropertyMetadata(0.0));

        /// <summary>
        /// Defines the HorizontalOffsetProperty
        /// </summary>
        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register(
            nameof(HorizontalOffset), typeof(double), typeof(VisualHostBase),
            new FrameworkPropertyMetadata(0.0, HorizontalOffsetPropertyChangedCallback));

        /// <summary>
        /// Defines the SelectedEvidenceMessagePinModelBasesProperty
        /// </summary>
        public static readonly DependencyProperty SelectedEvidenceMessagePinModelBasesProperty =
            DependencyProperty.Register(
                nameof(SelectedEvidenceMessagePinModelBases),
                typeof(IReadOnlyCollection<EvidencePinModelBase>),
                typeof(VisualHostBase),
                new FrameworkPropertyMetadata(
                    default(IReadOnlyCollection<EvidencePinModelBase>),
                    ModelsPropertyChangedCallback<EvidenceMessagePinVisualBase>));

        /// <summary>
        /// Defines the ZoomValueProperty
        /// </summary>
        public static readonly DependencyProperty ZoomValueProperty = DependencyProperty.Register(
            nameof(ZoomValue), typeof(double), typeof(VisualHostBase),
            new FrameworkPropertyMetadata(1.1, ZoomValuePropertyChangedCallback));

        /// <summary>
        /// Defines the CurrentMousePositionInVirtualRowColumnIndex_ValidatedProperty
        /// </summary>
        public static readonly DependencyProperty CurrentMousePositionInVirtualRowColumnIndex_ValidatedProperty =
            DependencyProperty.Register(
                nameof(CurrentMousePositionInVirtualRowColumnIndex_Validated), typeof(Position<int>),
                typeof(VisualHostBase),
                new FrameworkPropertyMetadata(
                    default(Position<int>),
                    CurrentMousePositionInVirtualRowColumnIndex_ValidatedPropertyChangedCallback));

        /// <summary>
        /// Defines the VirtualPanelSizeOfExecutionAreaProperty
        /// </summary>
        public static readonly DependencyProperty VirtualPanelSizeOfExecutionAreaProperty =
            DependencyProperty.Register(
                nameof(VirtualPanelSizeOfExecutionArea),
                typeof(Size),
                typeof(VisualHostBase),
                new FrameworkPropertyMetadata(
                    default(Size),
                    VirtualPanelSizeOfExecutionAreaPropertyChangedCallback));

        /// <summary>
        /// Defines the NdAreaCellSizeProperty
        /// </summary>
        public static readonly DependencyProperty NdAreaCellSizeProperty = DependencyProperty.Register(
            nameof(NdAreaCellSize),
            typeof(Size),
            typeof(VisualHostBase),
            new PropertyMetadata((default(Size))));

        /// <summary>
        /// Defines the IsMouseOverNdAreaProperty
        /// </summary>
        public static readonly DependencyProperty IsMouseOverNdAreaProperty = DependencyProperty.Register(
            nameof(IsMouseOverNdArea),
            typeof(bool),
            typeof(VisualHostBase),
            new FrameworkPropertyMetadata(false, IsMouseOverNdAreaPropertyChangedCallback));

        /// <summary>
        /// Defines the IsMouseOverNdBarAreaProperty
        /// </summary>
        public static readonly DependencyProperty IsMouseOverNdBarAreaProperty = DependencyProperty.Register(
            nameof(IsMouseOverNdBarArea),
            typeof(bool),
            typeof(VisualHostBase),
            new FrameworkPropertyMetadata(false, IsMouseOverNdBarAreaPropertyChangedCallback));

        /// <summary>
        /// Defines the IsMouseOverCdAreaProperty
        /// </summary>
        public static readonly DependencyProperty IsMouseOverCdAreaProperty = DependencyProperty.Register(
            nameof(IsMouseOverCdArea),
            typeof(bool),
            typeof(VisualHostBase),
            new FrameworkPropertyMetadata(false, IsMouseOverCdAreaPropertyChangedCallback));
        // ReSharper restore InconsistentNaming

        private DrawingVisualBase drawingVisualUnderMouse;

        /// <summary>
        /// The VisualCollection is created with this panel as its owner, so visuals added to it
        /// become the panel's visual children. VisualChildrenCount and GetVisualChild both read
        /// from it.
        /// </summary>
        public VisualHostBase()
        {
            this.VisualCollection = new VisualCollection(this);
            this.RenderedVisualCollection = new List<Visual>();

            // One tooltip instance is created here and reused for every hovered visual.
            // ResetHighLightingAndToolTip resets it rather than replacing it.
            this.DrawingVisualToolTip = new ScreenTipWithErrorState
                                            {
                                                PlacementTarget = this,

                                                // Manchmal setzt sich die ToolTop Border <= die inhaltBreite + 28...
                                                // Gemäss Code sollte passt .Width = double.NaN die Tooltip Border auf den Inhalt an...
                                                Width = double.NaN
                                            };
        }

        /// <summary>
        /// Gets or sets the validated current mouse position as virtual row/column index.
        /// These Integers are not bound by the DotPerMillimeter-value of the panel.
        /// </summary>
        public Position<int> CurrentMousePositionInVirtualRowColumnIndex_Validated
        {
            // Assigning a new value runs
            // CurrentMousePositionInVirtualRowColumnIndex_ValidatedPropertyChangedCallback, which
            // passes the position to AdjustCursorPositionDependentElements.
            get => (Position<int>)this.GetValue(CurrentMousePositionInVirtualRowColumnIndex_ValidatedProperty);
            set => this.SetValue(CurrentMousePositionInVirtualRowColumnIndex_ValidatedProperty, value);
        }

        /// <summary>
        /// Get-only, so every consumer of the host shares the same tooltip object created in the
        /// constructor.
        /// </summary>
        public ScreenTipWithErrorState DrawingVisualToolTip { get; }

        /// <summary>
        /// Holds the visual currently treated as hovered. ResetHighLightingAndToolTip clears that
        /// visual's IsMouseOver state and sets this back to null. The property is virtual, so
        /// derived hosts can extend the setter.
        /// </summary>
        public virtual DrawingVisualBase DrawingVisualUnderMouse
        {
            get => this.drawingVisualUnderMouse;

            set
            {
                // Assigning the same instance again is a no-op.
                if (ReferenceEquals(this.drawingVisualUnderMouse, value))
                {
                    return;
                }

                this.drawingVisualUnderMouse = value;
            }
        }

        /// <summary>
        /// A change runs HorizontalOffsetPropertyChangedCallback, which calls
        /// HorizontalOffset_HasChanged with the new value.
        /// </summary>
        public double HorizontalOffset
        {
            get => (double)this.GetValue(HorizontalOffsetProperty);
            set => this.SetValue(HorizontalOffsetProperty, value);
        }

        /// <summary>
        /// Setting this to true adds the selected cursor echo visuals to VisualCollection, and
        /// setting it to false removes them; see IsMouseOverCdAreaPropertyChangedCallback.
        /// </summary>
        public bool IsMouseOverCdArea
        {
            get => (bool)this.GetValue(IsMouseOverCdAreaProperty);
            set => this.SetValue(IsMouseOverCdAreaProperty, value);
        }

        /// <summary>
        /// Toggles every CursorEchoVisualForIDrawingBase in the rendered list, with no exclusions.
        /// </summary>
        public bool IsMouseOverNdArea
        {
            get => (bool)this.GetValue(IsMouseOverNdAreaProperty);
            set => this.SetValue(IsMouseOverNdAreaProperty, value);
        }

        /// <summary>
        /// Toggles cursor echo visuals except those of type CursorEchoVisualDeleteInsertRowBase.
        /// </summary>
        public bool IsMouseOverNdBarArea
        {
            get => (bool)this.GetValue(IsMouseOverNdBarAreaProperty);
            set => this.SetValue(IsMouseOverNdBarAreaProperty, value);
        }

        /// <summary>
        /// Registered without a change callback, so changing it triggers nothing in this class.
        /// </summary>
        public Size NdAreaCellSize
        {
            get => (Size)this.GetValue(NdAreaCellSizeProperty);
            set => this.SetValue(NdAreaCellSizeProperty, value);
        }

        /// <summary>
        /// The rebuild callback fires only when a different collection instance is assigned. Adding
        /// items to, or removing items from, the current instance does not rebuild the pin visuals.
        /// </summary>
        public IReadOnlyCollection<EvidencePinModelBase> SelectedEvidenceMessagePinModelBases
        {
            get => (IReadOnlyCollection<EvidencePinModelBase>)this.GetValue(SelectedEvidenceMessagePinModelBasesProperty);
            set => this.SetValue(SelectedEvidenceMessagePinModelBasesProperty, value);
        }

        /// <summary>
        /// A change runs VerticalOffsetPropertyChangedCallback, which calls
        /// VerticalOffset_HasChanged.
        /// </summary>
        public double VerticalOffset
        {
            get => (double)this.GetValue(VerticalOffsetProperty);
            set => this.SetValue(VerticalOffsetProperty, value);
        }

        /// <summary>
        /// No change callback is registered, so this is stored for derived hosts and bindings only.
        /// </summary>
        public double ViewportHeight
        {
            get => (double)this.GetValue(ViewportHeightProperty);
            set => this.SetValue(ViewportHeightProperty, value);
        }

        /// <summary>
        /// No change callback is registered, like ViewportHeight.
        /// </summary>
        public double ViewportWidth
        {
            get => (double)this.GetValue(ViewportWidthProperty);
            set => this.SetValue(ViewportWidthProperty, value);
        }

        /// <summary>
        /// Gets or sets the VirtualPanelSizeOfExecutionArea
        /// Key-Solution: Size represents only user given changes like width/hight/scale...
        /// </summary>
        public Size VirtualPanelSizeOfExecutionArea
        {
            // A change calls AdjustPanelSizeDependentElements with the new size.
            get => (Size)this.GetValue(VirtualPanelSizeOfExecutionAreaProperty);
            set => this.SetValue(VirtualPanelSizeOfExecutionAreaProperty, value);
        }

        /// <summary>
        /// Defaults to 1.1. New visuals receive the current value in their constructor, and
        /// existing ones are updated through ZoomValueHasChanged.
        /// </summary>
        public double ZoomValue
        {
            get => (double)this.GetValue(ZoomValueProperty);
            set => this.SetValue(ZoomValueProperty, value);
        }

        /// <summary>
        /// Counts VisualCollection, not RenderedVisualCollection. Visuals taken out by the
        /// mouse-over callbacks are therefore neither drawn nor hit-tested, although they are still
        /// listed as rendered.
        /// </summary>
        protected override int VisualChildrenCount => this.VisualCollection.Count;

        /// <summary>
        /// Lists every visual the host created. The cleanup, zoom and mouse-over code searches this
        /// list. It can contain visuals that are not currently in VisualCollection.
        /// </summary>
        internal List<Visual> RenderedVisualCollection { get; }

        /// <summary>
        /// The panel's actual visual children, which are the ones WPF draws and hit-tests.
        /// </summary>
        internal VisualCollection VisualCollection { get; }

        /// <summary>
        /// General method to create all visuals that needs to be rendered.
        /// </summary>
        public virtual void CreateAllVisuals()
        {
            // OnInitialized calls this once the panel is initialized. The base version only reads
            // IsInitialized and adds no visuals; derived hosts override it to build their initial
            // visuals.
            bool isInitialized = this.IsInitialized;
        }

        /// <summary>
        /// Called when is mouse left button up from host.
        /// </summary>
        /// <param name="sender">The sender<see cref="object" /></param>
        /// <param name="mouseButtonEventArgs">The mouseButtonEventArgs<see cref="MouseButtonEventArgs" /></param>
        public virtual void OnMouseLeftButtonUpFromHost(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // Forwards only to a DrawingViewViewModelBase DataContext. Unlike the preview
            // handlers, it makes no call for a SingleShapeViewModel.
            if (this.DataContext is DrawingViewViewModelBase drawingViewViewModelBase)
            {
                drawingViewViewModelBase.OnMouseLeftButtonUpFromHost(this, sender, mouseButtonEventArgs);
            }
        }

        /// <summary>
        /// Called when OnPreviewMouseLeftButtonDownFromHost
        /// </summary>
        /// <param name="sender">The sender<see cref="object?"/></param>
        /// <param name="mouseButtonEventArgs">The mouseButtonEventArgs<see cref="MouseButtonEventArgs"/></param>
        public virtual void OnPreviewMouseLeftButtonDownFromHost(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // The two type tests are independent rather than else-if. A DataContext matching both
            // types receives both calls, in this order. The host passes itself along with the
            // original sender.
            if (this.DataContext is DrawingViewViewModelBase drawingViewViewModelBase)
            {
                drawingViewViewModelBase.OnPreviewMouseLeftButtonDownFromHost(this, sender, mouseButtonEventArgs);
            }

            if (this.DataContext is SingleShapeViewModel gvmModelBase)
            {
                gvmModelBase.DesignViewViewModel.OnPreviewMouseLeftButtonDownFromHost(this, sender, mouseButtonEventArgs);
            }
        }

        /// <summary>
        /// Uses the same two-way dispatch as the preview left-button-down handler.
        /// </summary>
        public virtual void OnPreviewMouseLeftButtonUpFromHost(object sender, MouseButtonEventArgs mouseEventArgs)
        {
            if (this.DataContext is DrawingViewViewModelBase drawingViewViewModelBase)
            {
                drawingViewViewModelBase.OnPreviewMouseLeftButtonUpFromHost(this, sender, mouseEventArgs);
            }

            if (this.DataContext is SingleShapeViewModel gvmModelBase)
            {
                gvmModelBase.DesignViewViewModel.OnPreviewMouseLeftButtonUpFromHost(this, sender, mouseEventArgs);
            }
        }

        /// <summary>
        /// Forwards mouse moves with the same dispatch, once for each matching DataContext type.
        /// </summary>
        public virtual void OnPreviewMouseMoveFromHost(object sender, MouseEventArgs mouseEventArgs)
        {
            if (this.DataContext is DrawingViewViewModelBase drawingViewViewModelBase)
            {
                drawingViewViewModelBase.OnPreviewMouseMoveFromHost(this, sender, mouseEventArgs);
            }

            if (this.DataContext is SingleShapeViewModel gvmModelBase)
            {
                gvmModelBase.DesignViewViewModel.OnPreviewMouseMoveFromHost(this, sender, mouseEventArgs);
            }
        }

        /// <summary>
        /// Forwards right-button-down with the same dispatch as the left-button handlers.
        /// </summary>
        public virtual void OnPreviewMouseRightButtonDownFromHost(object sender, MouseButtonEventArgs mouseEventArgs)
        {
            if (this.DataContext is DrawingViewViewModelBase drawingViewViewModelBase)
            {
                drawingViewViewModelBase.OnPreviewMouseRightButtonDownFromHost(this, sender, mouseEventArgs);
            }

            if (this.DataContext is SingleShapeViewModel gvmModelBase)
            {
                gvmModelBase.DesignViewViewModel.OnPreviewMouseRightButtonDownFromHost(this, sender, mouseEventArgs);
            }
        }

        /// <summary>
        /// The base version does nothing, so right-button-up reaches no view model unless a derived
        /// host overrides this.
        /// </summary>
        public virtual void OnPreviewMouseRightButtonUpFromHost(object sender, MouseButtonEventArgs mouseEventArgs)
        {
        }

        /// <summary>
        /// The ResetHighLightingAndToolTip.
        /// </summary>
        public virtual void ResetHighLightingAndToolTip()
        {
            // The previous visual's IsMouseOver flag is cleared before the reference is dropped.
            // Otherwise that visual would keep its hover state with nothing left pointing at it.
            if (this.DrawingVisualUnderMouse != null)
            {
                this.DrawingVisualUnderMouse.DrawingVisualState.IsMouseOver = false;
            }

            this.DrawingVisualUnderMouse = null;
            this.DrawingVisualToolTip.Reset();
        }

        /// <summary>
        /// The ZoomValue value has changed.
        /// </summary>
        public virtual void ZoomValueHasChanged(double zoomValue)
        {
            // Only DrawingVisualBase instances in RenderedVisualCollection are updated. Echo
            // visuals that are temporarily out of VisualCollection still get the new zoom, so they
            // match when they are shown again.
            this.RenderedVisualCollection.OfType<DrawingVisualBase>().ForEach(d => d.ZoomValue = zoomValue);
        }

        /// <summary>
        /// An empty hook called with each new validated row/column position; derived hosts override
        /// it.
        /// </summary>
        protected virtual void AdjustCursorPositionDependentElements(Position<int> newRowColumnIndexPosition)
        {
        }

        /// <summary>
        /// An empty hook called with each new VirtualPanelSizeOfExecutionArea value.
        /// </summary>
        protected virtual void AdjustPanelSizeDependentElements(Size newPanelSize)
        {
        }

        /// <summary>
        /// Cleanup and remove visuals from visual collections.
        /// </summary>
        /// <param name="visualHostBase">The visualHostBase<see cref="VisualHostBase"/></param>
        /// <typeparam name="T"></typeparam>
        protected static void CleanupAndRemoveVisualsFromVisualCollections<T>(VisualHostBase visualHostBase) where T : IDrawingVisualBase
        {
            {
                // ToList takes a snapshot because the loop removes items from
                // RenderedVisualCollection, and enumerating the live list while changing it would
                // throw. Each T found must derive from DrawingVisualBase, or Cast throws an
                // InvalidCastException.
                foreach (var drawingVisualT in visualHostBase.RenderedVisualCollection.OfType<T>()
                             .Cast<DrawingVisualBase>().ToList())
                {
                    // Visuals implementing ICleanup are cleaned up before they leave both
                    // collections.
                    if (drawingVisualT is ICleanup cleanupObject)
                    {
                        cleanupObject.Cleanup();
                    }

                    // The visual is removed from both collections, so it stops rendering and is no
                    // longer reached by the zoom or mouse-over code.
                    visualHostBase.VisualCollection.Remove(drawingVisualT);
                    visualHostBase.RenderedVisualCollection.Remove(drawingVisualT);
                }
            }
        }

        /// <summary>
        /// Create and add visuals to visual collections.
        /// </summary>
        protected virtual void CreateAndAddVisualsToVisualCollections(Type type)
        {
            // Only the exact type EvidenceMessagePinVisualBase is handled, and any other type adds
            // nothing. With a null selection nothing is created, so after the preceding cleanup no
            // evidence pin visuals remain.
            if (type == typeof(EvidenceMessagePinVisualBase) && this.SelectedEvidenceMessagePinModelBases != null)
            {
                // Needle pin visuals are built first and control-data pin visuals are appended
                // after them. Later children render on top in WPF, so control-data pins are drawn
                // above needle pins. Other EvidencePinModelBase subtypes get no visual.
                var needlePinModels = this.SelectedEvidenceMessagePinModelBases
                    .OfType<EvidenceUiNeedlePinModel>().ToList();

                var visuals = this.CreateNeedlePinEvidenceMessageVisuals(needlePinModels).ToList();
                visuals.AddRange(
                    this.CreateControlDataPinEvidenceMessageVisuals(
                        this.SelectedEvidenceMessagePinModelBases.OfType<EvidenceUiControlDataPinModel>().ToList())
                        .ToList());

                // Adding to both lists makes the new visuals render and lets the next cleanup and
                // zoom change find them.
                this.RenderedVisualCollection.AddRange(visuals);
                this.VisualCollection.AddRange(visuals);
            }
        }

        /// <summary>
        /// Create needle pin reference mark visual.
        /// </summary>
        /// <param name="model">The model<see cref="NeedlePinReferenceMarkModel" /></param>
        /// <returns>The <see cref="NeedlePinReferenceMarkVisual" />.</returns>
        protected NeedlePinReferenceMarkVisual CreateNeedlePinReferenceMarkVisual(NeedlePinReferenceMarkModel model)
        {
            // Each visual is given the host, the current zoom and its model, so it starts at the
            // host's present zoom level.
            return new NeedlePinReferenceMarkVisual(this, this.ZoomValue, model);
        }

        /// <summary>
        /// Built the same way as the reference mark visual, from the host, the current zoom and the
        /// rectangle.
        /// </summary>
        protected SelectionBoundingRectNdAreaVisual CreateSelectionBoundingRectVisual(System.Windows.Rect model)
        {
            return new SelectionBoundingRectNdAreaVisual(this, this.ZoomValue, model);
        }

        /// <summary>
        /// Get all visual children.
        /// </summary>
        /// <param name="index">The index<see cref="int" /></param>
        /// <returns>The <see cref="Visual" />.</returns>
        protected override Visual GetVisualChild(int index)
        {
            // WPF asks only for indexes below VisualChildrenCount, which is the VisualCollection
            // count. The index therefore maps directly into VisualCollection.
            if (index + 1 <= this.VisualCollection.Count /* children count */)
            {
                return this.VisualCollection[index];
            }

            return this.VisualCollection[index];
        }

        /// <summary>
        /// Called when the horizontal offset has changed.
        /// </summary>
        /// <param name="newValue">The new value.</param>
        protected virtual void HorizontalOffset_HasChanged(double newValue)
        {
        }

        /// <summary>
        /// The ModelsPropertyChangedCallback.
        /// </summary>
        /// <param name="d">The <see cref="DependencyObject" />.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs" />.</param>
        /// <typeparam name="T"></typeparam>
        protected static void ModelsPropertyChangedCallback<T>(DependencyObject d, DependencyPropertyChangedEventArgs e)
            where T : IDrawingVisualBase
        {
            if (!(d is VisualHostBase visualHostBase))
            {
                return;
            }

            // Changes made before initialization build nothing here. Initial creation is left to
            // CreateAllVisuals, which OnInitialized runs.
            if (!visualHostBase.IsInitialized)
            {
                return;
            }

            // The old visuals of type T are removed before new ones are created. Assigning a new
            // collection repeatedly therefore replaces the pin visuals instead of piling up
            // duplicates.
            CleanupAndRemoveVisualsFromVisualCollections<T>(visualHostBase);

            // typeof(T) is what CreateAndAddVisualsToVisualCollections compares against. For the
            // pin property, T is EvidenceMessagePinVisualBase.
            visualHostBase.CreateAndAddVisualsToVisualCollections(typeof(T));
        }

        /// <summary>
        /// Raises the Initialized event.
        /// This method is invoked whenever IsInitialized is set to true internally.
        /// </summary>
        /// <param name="e">The args of the event.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Runs after base.OnInitialized, when IsInitialized is already true. Later model
            // changes then pass the check in ModelsPropertyChangedCallback.
            this.CreateAllVisuals();
        }

        /// <summary>
        /// Called when the vertical offset has changed.
        /// </summary>
        /// <param name="newValue">The new value.</param>
        protected virtual void VerticalOffset_HasChanged(double newValue)
        {
        }

        /// <summary>
        /// A lazy iterator: visuals are constructed only while the caller enumerates, and the
        /// caller's ToList builds each one once. A null input yields an empty sequence.
        /// </summary>
        private IEnumerable<EvidenceMessagePinVisualBase> CreateControlDataPinEvidenceMessageVisuals(
            IReadOnlyCollection<EvidenceUiControlDataPinModel>? controlDataPinModels)
        {
            if (controlDataPinModels == null)
            {
                yield break;
            }

            foreach (var controlDataPinModel in controlDataPinModels)
            {
                yield return new ControlDataPinEvidenceMessageVisual(this, this.ZoomValue, controlDataPinModel);
            }
        }

        /// <summary>
        /// The CreateNeedlePinEvidenceMessageVisuals
        /// </summary>
        /// <param name="needlePinModels">The needlePinModels<see cref="IReadOnlyCollection{NeedlePinModel}?" /></param>
        /// <returns>The <see cref="IEnumerable{NeedlePinEvidenceMessageVisual}" />.</returns>
        private IEnumerable<EvidenceMessagePinVisualBase> CreateNeedlePinEvidenceMessageVisuals(
            IReadOnlyCollection<EvidenceUiNeedlePinModel>? needlePinModels)
        {
            // Same lazy pattern as the control-data version. Each needle pin model becomes one
            // NeedlePinEvidenceMessageVisual at the current zoom.
            if (needlePinModels == null)
            {
                yield break;
            }

            foreach (var needlePinModel in needlePinModels)
            {
                yield return new NeedlePinEvidenceMessageVisual(this, this.ZoomValue, needlePinModel);
            }
        }

        /// <summary>
        /// The CurrentMousePositionInCharacterPositionProperty_PropertyChangedCallback.
        /// </summary>
        /// <param name="dependencyObject">The DependencyObject.</param>
        /// <param name="dependencyPropertyChangedEventArgs">The Position<int> new value.</param>
        private static void CurrentMousePositionInVirtualRowColumnIndex_ValidatedPropertyChangedCallback(
            DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Passes the new position to AdjustCursorPositionDependentElements only when the new
            // value is not null.
            if (dependencyObject is VisualHostBase visualHostBase &&
                dependencyPropertyChangedEventArgs.NewValue != null)
            {
                visualHostBase.AdjustCursorPositionDependentElements(
                    (Position<int>)dependencyPropertyChangedEventArgs.NewValue);
            }
        }

        /// <summary>
        /// The HorizontalOffsetPropertyChangedCallback.
        /// </summary>
        /// <param name="d">The DependencyObject.</param>
        /// <param name="e">The new value.</param>
        private static void HorizontalOffsetPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Unboxes the new offset and passes it to HorizontalOffset_HasChanged.
            if (d is VisualHostBase visualHostBase && e.NewValue != null)
            {
                visualHostBase.HorizontalOffset_HasChanged((double)e.NewValue);
            }
        }

        private static void IsMouseOverCdAreaPropertyChangedCallback(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (!(d is VisualHostBase visualHostBase))
            {
                return;
            }

            // ReSharper disable once EntityNameCapturedOnly.Local
            var cursorEchoVisualList = visualHostBase.RenderedVisualCollection.OfType<CursorEchoVisualForIDrawingBase>()
                .ToList();

            // Starts from every CursorEchoVisualForIDrawingBase in the rendered list and drops
            // those that are CursorEchoVisualColumnBase. Column echoes are therefore left as they
            // are when the Cd flag changes.
            foreach (var drawingVisual in visualHostBase.RenderedVisualCollection.OfType<CursorEchoVisualColumnBase>()
                         .ToList())
            {
                cursorEchoVisualList.Remove(drawingVisual);
            }

            // WPF calls this only when the value actually changes, so true and false alternate.
            // For example, entering the Cd area sets true and adds the echoes, and leaving it sets
            // false and removes them.
            if (e.NewValue.ToBool())
            {
                visualHostBase.VisualCollection.AddRange(cursorEchoVisualList);
            }
            else
            {
                visualHostBase.VisualCollection.RemoveRange(cursorEchoVisualList);
            }
        }

        private static void IsMouseOverNdAreaPropertyChangedCallback(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (!(d is VisualHostBase visualHostBase))
            {
                return;
            }

            // ReSharper disable once EntityNameCapturedOnly.Local
            var cursorEchoVisualList = visualHostBase.RenderedVisualCollection.OfType<CursorEchoVisualForIDrawingBase>()
                .ToList();

            // No exclusion here: every cursor echo visual is shown on entering the Nd area and
            // hidden on leaving it.
            if (e.NewValue.ToBool())
            {
                visualHostBase.VisualCollection.AddRange(cursorEchoVisualList);
            }
            else
            {
                visualHostBase.VisualCollection.RemoveRange(cursorEchoVisualList);
            }
        }

        private static void IsMouseOverNdBarAreaPropertyChangedCallback(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (!(d is VisualHostBase visualHostBase))
            {
                return;
            }

            // ReSharper disable once EntityNameCapturedOnly.Local
            var cursorEchoVisualList = visualHostBase.RenderedVisualCollection.OfType<CursorEchoVisualForIDrawingBase>()
                .ToList();

            // Echo visuals of type CursorEchoVisualDeleteInsertRowBase are dropped from the list,
            // so the Nd bar flag does not toggle them.
            foreach (var drawingVisual in visualHostBase.RenderedVisualCollection
                         .OfType<CursorEchoVisualDeleteInsertRowBase>()
                         .ToList())
            {
                cursorEchoVisualList.Remove(drawingVisual);
            }

            // The filtered echoes go into VisualCollection on true and come out on false. They
            // stay in RenderedVisualCollection either way.
            if (e.NewValue.ToBool())
            {
                visualHostBase.VisualCollection.AddRange(cursorEchoVisualList);
            }
            else
            {
                visualHostBase.VisualCollection.RemoveRange(cursorEchoVisualList);
            }
        }

        /// <summary>
        /// The VerticalOffsetPropertyChangedCallback.
        /// </summary>
        /// <param name="d">The DependencyObject.</param>
        /// <param name="e">The new value.</param>
        private static void VerticalOffsetPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Unboxes the new offset and passes it to VerticalOffset_HasChanged.
            if (d is VisualHostBase visualHostBase && e.NewValue != null)
            {
                visualHostBase.VerticalOffset_HasChanged((double)e.NewValue);
            }
        }

        private static void VirtualPanelSizeOfExecutionAreaPropertyChangedCallback(
            DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Unboxes the new Size and passes it to AdjustPanelSizeDependentElements.
            if (dependencyObject is VisualHostBase visualHostBase &&
                dependencyPropertyChangedEventArgs.NewValue != null)
            {
                visualHostBase.AdjustPanelSizeDependentElements((Size)dependencyPropertyChangedEventArgs.NewValue);
            }
        }

        private static void ZoomValuePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Passes the new zoom to ZoomValueHasChanged, which applies it to every
            // DrawingVisualBase in the rendered list.
            if (d is VisualHostBase visualHostBase)
            {
                visualHostBase.ZoomValueHasChanged((double)e.NewValue);
            }
        }
    }
}
