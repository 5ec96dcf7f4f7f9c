/*
 * Draws a translucent white rectangle with an outline for one item on a Canvas, and lets the user
 * drag every selected item on that Canvas together. On initialization it looks up an ancestor
 * Canvas, whose DataContext is expected to be a GksViewViewModelBase with a MixedItems collection.
 * Hovering moves the item's view model to the end of its group in MixedItems. A left press starts
 * a drag only when CanDrag is set. Preview mouse moves then shift each selected child's
 * Canvas.Left/Top by one shared delta, and mouse up reports the final positions to the view models
 * inside a single transaction. The Zoom, IsSelected and IsBorderAlwaysVisible properties trigger a
 * redraw when they change.
 */
using ActiproSoftware.Windows.Media;
using Phx.Components.Data;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.Extensions;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.GksViews.Common.ViewModels.ReferenceImage;
using Phx.Extensions;
using Phx.Extensions.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Phx.Components.UI.GksViews.Common.FrameworkElements;

/// <summary>
/// Used for Main Fabric Pieces and Flat Fabric Pieces.
/// </summary>
public class MixedItemBorder : Border
{
    /// <summary>
    /// Identifies the <see cref="ResizeableContentElement"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ResizeableContentElementProperty = DependencyProperty.Register(nameof(ResizeableContentElement),
                                                                                                             typeof(FrameworkElement),
                                                                                                             typeof(MixedItemBorder),
                                                                                                             new PropertyMetadata(null));

    /// <summary>
    /// Identifies the <see cref="IsBorderAlwaysVisible"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsBorderAlwaysVisibleProperty = DependencyProperty.Register(nameof(IsBorderAlwaysVisible),
                                                                                                          typeof(bool),
                                                                                                          typeof(MixedItemBorder),
                                                                                                          new FrameworkPropertyMetadata(false, RedrawFabricPieceCallback));

    /// <summary>
    /// Identifies the <see cref="ZoomProperty"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register(nameof(Zoom),
                                                                                         typeof(double),
                                                                                         typeof(MixedItemBorder),
                                                                                         new FrameworkPropertyMetadata(0d, RedrawFabricPieceCallback));

    /// <summary>
    /// Identifies the <see cref="IsSelectedProperty"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(nameof(IsSelected),
                                                                                               typeof(bool),
                                                                                               typeof(MixedItemBorder),
                                                                                               new FrameworkPropertyMetadata(false, RedrawFabricPieceCallback));

    /// <summary>
    /// Identifies the <see cref="SynchronizeScrollViewerProperty"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty SynchronizeScrollViewerProperty = DependencyProperty.Register(nameof(SynchronizeScrollViewer),
                                                                                                            typeof(ScrollViewer),
                                                                                                            typeof(MixedItemBorder),
                                                                                                            new PropertyMetadata(null));

    /// <summary>
    /// Identifies the <see cref="ContentWidthProperty"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ContentWidthProperty = DependencyProperty.Register(nameof(ContentWidth),
                                                                                                 typeof(double),
                                                                                                 typeof(MixedItemBorder),
                                                                                                 new PropertyMetadata(0d));

    /// <summary>
    /// Identifies the <see cref="ContentHeightProperty"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ContentHeightProperty = DependencyProperty.Register(nameof(ContentHeight),
                                                                                                  typeof(double),
                                                                                                  typeof(MixedItemBorder),
                                                                                                  new PropertyMetadata(0d));

    /// <summary>
    /// Identifies the <see cref="RotationAngleProperty"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty RotationAngleProperty = DependencyProperty.Register(nameof(RotationAngle),
                                                                                                  typeof(double),
                                                                                                  typeof(MixedItemBorder),
                                                                                                  new FrameworkPropertyMetadata(0d, RotationAnglePropertyChangedCallback));
    /// <summary>
    /// White at alpha 160 of 255, so the item shows partly through. It is created once and reused
    /// by every OnRender.
    /// </summary>
    private readonly Brush backgroundBrush;
    /// <summary>
    /// The origin stays at (0,0); OnRender only updates its Size, so the rectangle always starts at
    /// the element's top-left corner.
    /// </summary>
    private Rect backgroundRectangle;
    /// <summary>
    /// True while the pointer is somewhere a left press may start a drag. CanDragCheck sets it, and
    /// OnMouseLeave clears it.
    /// </summary>
    private bool canDrag;
    /// <summary>
    /// Set by a left press when CanDrag is true and cleared on every mouse up. While it is set,
    /// mouse moves move items instead of re-checking CanDrag.
    /// </summary>
    private bool isDraggingActive;
    /// <summary>
    /// The Canvas holding all items. The mouse handlers read its DataContext and Children, so they
    /// depend on OnInitialized having set it.
    /// </summary>
    private Canvas mainPanel;
    /// <summary>
    /// The Mouse.OverrideCursor value saved when CanDrag turns true; this element's Cursor is set
    /// back to it when CanDrag turns false.
    /// </summary>
    private Cursor? oldCursor;
    /// <summary>
    /// Kept in mainPanel coordinates and replaced after every drag move, so each move yields only
    /// the change since the previous event.
    /// </summary>
    private Point startMousePosition;

    /// <summary>
    /// Initializes a new instance of the <see cref="MixedItemBorder"/> class.
    /// </summary>
    public MixedItemBorder()
    {
        // Only Size is changed later; the location stays at the origin.
        backgroundRectangle = new Rect();
        BorderPen = new Pen();
        backgroundBrush = new SolidColorBrush(Color.FromArgb(160, 255, 255, 255));
        // Detaching first keeps each handler registered once; on a new instance the removals have
        // nothing to remove.
        DetachEvents();
        AttachEvents();
    }

    /// <summary>
    /// Gets or sets the resizeable content element.
    /// </summary>
    public FrameworkElement ResizeableContentElement
    {
        get
        {
            return (FrameworkElement)GetValue(ResizeableContentElementProperty);
        }

        set => SetValue(ResizeableContentElementProperty, value);
    }

    /// <summary>
    /// Gets or sets the width of the content of the content element.
    /// </summary>
    public double ContentWidth
    {
        get
        {
            return (double)GetValue(ContentWidthProperty);
        }

        set => SetValue(ContentWidthProperty, value);
    }

    /// <summary>
    /// Gets or sets the height of the content of the content element.
    /// </summary>
    public double ContentHeight
    {
        get
        {
            return (double)GetValue(ContentHeightProperty);
        }

        set => SetValue(ContentHeightProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether this can drag.
    /// </summary>
    public bool CanDrag
    {
        get
        {
            return canDrag;
        }

        set
        {
            // Turning it on saves the current override cursor and shows the move cursor on this
            // element. Setting true twice saves the override cursor again.
            canDrag = value;
            if (value == true)
            {
                oldCursor = Mouse.OverrideCursor;
                Cursor = MouseCursorResource.Move;
            }
            else
            {
                Cursor = oldCursor;
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [border always visible].
    /// </summary>
    public bool IsBorderAlwaysVisible
    {
        get
        {
            return (bool)GetValue(IsBorderAlwaysVisibleProperty);
        }

        set => SetValue(IsBorderAlwaysVisibleProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is selected.
    /// </summary>
    public bool IsSelected
    {
        get
        {
            return (bool)GetValue(IsSelectedProperty);
        }

        set => SetValue(IsSelectedProperty, value);
    }

    /// <summary>
    /// Gets or sets the border pen.
    /// </summary>
    public Pen BorderPen { get; set; }

    /// <summary>
    /// Gets or sets the zoom.
    /// </summary>
    public double Zoom
    {
        get
        {
            return (double)GetValue(ZoomProperty);
        }

        set => SetValue(ZoomProperty, value);
    }

    /// <summary>
    /// Gets or sets the synchronize scroll viewer.
    /// </summary>
    public ScrollViewer SynchronizeScrollViewer
    {
        get
        {
            return (ScrollViewer)GetValue(SynchronizeScrollViewerProperty);
        }

        set => SetValue(SynchronizeScrollViewerProperty, value);
    }

    /// <summary>
    /// Gets or sets the rotation angle.
    /// </summary>
    public double RotationAngle
    {
        get
        {
            return (double)GetValue(RotationAngleProperty);
        }

        set => SetValue(RotationAngleProperty, value);
    }

    private static void RotationAnglePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Works on any FrameworkElement the property is set on, and quietly ignores any other
        // DependencyObject.
        if (d is not FrameworkElement frameworkElement)
        {
            return;
        }

        var angle = e.NewValue.ToDouble();

        // Replaces the whole RenderTransform, so any transform set there before is lost. For
        // example, 90 rotates the element a quarter turn clockwise around its
        // RenderTransformOrigin.
        frameworkElement.RenderTransform = new RotateTransform(angle);
    }

    /// <summary>
    /// Gets the border brush.
    /// </summary>
    protected Brush GetBorderBrush()
    {
        // Transparent unless the border is forced visible or the pointer is over the element.
        Brush borderBrush = ColorResource.Transparent;
        if (IsBorderAlwaysVisible || IsMouseOver)
        {
            borderBrush = BrushResource.FabricPieceBorderColorStandard;
        }

        // Selection takes precedence: a selected item always gets the selected brush, whether
        // hovered or not.
        return IsSelected == true
            ? ColorResource.Selected
            : borderBrush;
    }

    /// <summary>
    /// Calls the <see cref="M:System.Windows.UIElement.OnRender(System.Windows.Media.DrawingContext)" /> method and then draws the border pen and background brush.
    /// </summary>
    /// <param name="drawingContext">The drawing context used to draw the border pen and background brush.</param>
    protected override void OnRender(DrawingContext drawingContext)
    {
        // Uses DesiredSize from the last measure pass, so the drawn rectangle follows the measured
        // size rather than the arranged size.
        backgroundRectangle.Size = DesiredSize;

        BorderPen.Brush = GetBorderBrush();
        // Thickness is the inverse of Zoom, for example Zoom 2 gives 0.5 and Zoom 0.5 gives 2, so
        // the outline gets thinner as zoom grows.
        BorderPen.Thickness = 1d / Zoom;

        // A single rectangle carries both fill and outline. The pen stroke is centred on the
        // rectangle's edges.
        drawingContext.DrawRectangle(backgroundBrush, BorderPen, backgroundRectangle);
    }

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    /// <param name="e">The arguments associated with the event.</param>
    protected override void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);
        // The as-cast leaves mainPanel null if no Canvas ancestor is found.
        mainPanel = VisualTreeHelperExtended.GetAncestor(this, typeof(Canvas)) as Canvas;
    }

    private void AttachEvents()
    {
        // PreviewMouseMove tunnels, so this border sees moves before its children. While dragging,
        // OnMouseMove marks the event handled.
        PreviewMouseMove += OnMouseMove;
        MouseLeftButtonDown += OnMouseLeftButtonDown;
        MouseDown += OnMouseDown;
        MouseUp += OnMouseUp;
        MouseEnter += OnMouseEnter;
        MouseLeave += OnMouseLeave;
    }

    private void OnMouseDown(object sender,
                             MouseButtonEventArgs e)
    {
    }

    /// <summary>
    /// Records the press point in mainPanel coordinates, the same space OnMouseMove uses for its
    /// deltas.
    /// </summary>
    private void SetDraggingActive(Point startPoint)
    {
        isDraggingActive = true;
        startMousePosition = startPoint;
    }

    private void DetachEvents()
    {
        MouseMove -= OnMouseMove;
        MouseLeftButtonDown -= OnMouseLeftButtonDown;
        MouseDown -= OnMouseDown;
        MouseUp -= OnMouseUp;
        MouseEnter -= OnMouseEnter;
        MouseLeave -= OnMouseLeave;
    }

    private void OnMouseEnter(object? sender, MouseEventArgs? e)
    {
        // Sets the cursor right away if the pointer enters over the title panel or with Ctrl+Shift
        // held.
        CanDragCheck();

        if (mainPanel.DataContext is GksViewViewModelBase gksViewViewModelBase)
        {
            if (DataContext is BasicControls.BaseClasses.ViewModelBase vm)
            {
                // Moves the hovered view model to the last index of MixedItems; for example, with
                // [R1, R2, F1, F2], hovering F1 gives [R1, R2, F2, F1].
                var oldIndex = gksViewViewModelBase.MixedItems.IndexOf(vm);
                var lastIndex = gksViewViewModelBase.MixedItems.IndexOf(gksViewViewModelBase.MixedItems.Last());

                // Reference images move only to the position of the last ReferenceImageViewModel,
                // so they stay within their own group; for example, hovering R1 in [R1, R2, F1,
                // F2] gives [R2, R1, F1, F2].
                if (vm is ReferenceImageViewModel)
                {
                    var allReferenceImage = gksViewViewModelBase.MixedItems
                                                               .OfType<ReferenceImageViewModel>();
                    lastIndex = gksViewViewModelBase.MixedItems.IndexOf(allReferenceImage.Last());
                }

                gksViewViewModelBase.MixedItems.Move(oldIndex,
                                                     lastIndex);
            }
        }

        // Redraws so GetBorderBrush sees IsMouseOver and shows the hover border.
        InvalidateVisual();
    }

    private void OnMouseLeave(object sender,
                              MouseEventArgs e)
    {
        // Clears the drag flag, which also puts back the saved cursor, and redraws to drop the
        // hover border.
        CanDrag = false;
        InvalidateVisual();

        // Resets highlighting and tooltips on every GksSingleShapeVisualHost found below this
        // border in the visual tree.
        VisualHelperClass.FindInVisualTreeDownExplicit(this, typeof(GksSingleShapeVisualHost))
            .OfType<GksSingleShapeVisualHost>()
            .ForEach(d =>
            {
                d.ResetHighLightingAndTooltip();
            });
    }

    private void OnMouseLeftButtonDown(object sender,
                                       MouseButtonEventArgs e)
    {
        // A press starts a drag only if CanDragCheck has set CanDrag, that is, over the title
        // panel or with Ctrl+Shift held.
        if (!CanDrag)
        {
            return;
        }

        SetDraggingActive(e.GetPosition(mainPanel));
    }

    private void OnMouseUp(object sender,
                           MouseButtonEventArgs e)
    {
        // Re-evaluates CanDrag first, so the cursor matches where the pointer ends up.
        CanDragCheck();
        if (isDraggingActive)
        {
            if (mainPanel.DataContext is GksViewViewModelBase gksViewViewModelBase)
            {
                // Collects the children whose ISelectable data context reports IsSelected; these
                // are the items the drag moved.
                List<FrameworkElement> selectedFrameworkElements = mainPanel.Children.OfType<FrameworkElement>()
                                                                            .Where(item => item.DataContext switch
                                                                                   {
                                                                                       ISelectable selectable => selectable.IsSelected,
                                                                                   })
                                                                            .ToList();

                using TransactionUnit transaction = new(TransactionId.StartCalculationNeededTransactionId,
                                                        true);

                // Inside one transaction, reports each selected element's final Canvas.Left/Top.
                // Elements whose DataContext is not a ResizeRotateViewModelBase are skipped by the
                // null-conditional call.
                foreach (FrameworkElement frameworkElement in selectedFrameworkElements)
                {
                    (frameworkElement.DataContext as ResizeRotateViewModelBase)
                        ?.MoveCompleted(new Point(Canvas.GetLeft(frameworkElement),
                                                  Canvas.GetTop(frameworkElement)));
                }
            }
        }

        // Runs on every mouse up, dragging or not. It ends the drag and releases the capture that
        // OnMouseMove took.
        isDraggingActive = false;
        ReleaseMouseCapture();
    }

    private void OnMouseMove(object? sender, MouseEventArgs? mouseEventArgs)
    {
        // Without a GksViewViewModelBase on the canvas, the handler neither drags nor updates
        // CanDrag.
        GksViewViewModelBase? viewViewModelBase = mainPanel.DataContext as GksViewViewModelBase;
        if (viewViewModelBase == null)
        {
            return;
        }

        if (isDraggingActive)
        {
            if (mainPanel == null)
            {
                return;
            }

            // The selected child elements, which are the ones that get moved.
            List<FrameworkElement> selectedFrameworkElements = mainPanel.Children.OfType<FrameworkElement>()
                                                                        .Where(item => item.DataContext switch
                                                                               {
                                                                                   ISelectable selectable => selectable.IsSelected,
                                                                               })
                                                                        .ToList();

            // The selected view models, used only to decide whether this drag may proceed.
            List<BasicControls.BaseClasses.ViewModelBase> viewModelBases = viewViewModelBase.MixedItems.Where(d => d switch
                                                                                                            {
                                                                                                                ISelectable selectable => selectable.IsSelected,
                                                                                                            })
                                                                                         .ToList();

            // Nothing moves when no item is selected.
            if (!viewModelBases.Any())
            {
                return;
            }

            // Nothing moves unless this border's own DataContext is among the selected items, so
            // pressing on an unselected item does not drag the selection.
            if (viewModelBases.All(d => d != DataContext))
            {
                return;
            }

            // Capturing keeps moves arriving after the pointer leaves this border; Handled stops
            // further handling of the event.
            CaptureMouse();
            mouseEventArgs.Handled = true;
            Point currentMousePosition = mouseEventArgs.GetPosition(mainPanel);
            // Incremental delta; for example, start (100,50) and current (110,45) give (10,-5),
            // and the start becomes (110,45).
            Point mouseDelta = currentMousePosition.Subtract(startMousePosition);
            startMousePosition = currentMousePosition;

            // The stored point is clamped after the delta is taken, so the next delta is measured
            // from the clamped value; for example, a pointer at X -20 stores 0, and a later -10
            // gives a delta of -10.
            if (startMousePosition.X < 0)
            {
                startMousePosition.X = 0;
            }

            if (startMousePosition.Y < 0)
            {
                startMousePosition.Y = 0;
            }

            // One delta is shared by all selected elements, so their relative positions stay the
            // same.
            Point moveDelta = CalculateMoveDelta(selectedFrameworkElements, mouseDelta);

            // A zero delta on both axes skips moving, scrolling and re-measuring.
            if (moveDelta.Equals(new Point()))
            {
                return;
            }

            // Adds the same delta to each selected element's Canvas.Left/Top.
            selectedFrameworkElements.ForEach(item => { FrameworkElementMoveDelta(item, moveDelta); });

            Point scrollViewerMousePosition = mouseEventArgs.GetPosition(SynchronizeScrollViewer);
            // Lets AutoScrollBehaviorHelper scroll SynchronizeScrollViewer based on where the
            // pointer is inside it.
            AutoScrollBehaviorHelper.AdjustScrollPosition(SynchronizeScrollViewer, scrollViewerMousePosition, 40, 30d);

            // Re-measures the Canvas so the moved children are laid out again.
            mainPanel.InvalidateMeasure();
            return;
        }

        // When not dragging, each move refreshes CanDrag, so the cursor follows the title-panel
        // hover and the Ctrl+Shift state.
        CanDragCheck();
    }

    private Point CalculateMoveDelta(IEnumerable<FrameworkElement> frameworkElements, Point mouseDelta)
    {
        // Computes one delta per element. First on the resulting list needs at least one element.
        List<Point> moveDelta = frameworkElements.Select(item => CalculateMoveDelta(item, mouseDelta)).ToList();
        // Starts from the first element's delta. An axis is then set to zero if any element gave
        // zero on it; for example, (5,3) and (0,3) give (0,3).
        Point calculateMoveDelta = moveDelta.First();

        if (moveDelta.Any(item => item.X.Equals(0d)))
        {
            calculateMoveDelta.X = 0d;
        }

        if (moveDelta.Any(item => item.Y.Equals(0d)))
        {
            calculateMoveDelta.Y = 0d;
        }

        return calculateMoveDelta;
    }

    private Point CalculateMoveDelta(FrameworkElement frameworkElement, Point mouseDelta)
    {
        // Builds the element's proposed rectangle: its rectangle, shifted by its margin, then by
        // the mouse delta.
        Rect currentElementRectangle = frameworkElement.GetRectangle()
                                                       .Move(frameworkElement.Margin.ToPoint())
                                                       .Move(mouseDelta);

        Rect mainPanelRectangle = mainPanel.GetRectangle();

        // Compares the proposed rectangle with the canvas rectangle to get the delta actually
        // allowed for this element.
        return currentElementRectangle.CalclucateMoveDelta(mainPanelRectangle, mouseDelta);
    }

    /// <summary>
    /// Despite its name, newPosition is a delta that is added to the current Canvas.Left/Top.
    /// </summary>
    private void FrameworkElementMoveDelta(FrameworkElement element, Point newPosition)
    {
        Canvas.SetLeft(element, Canvas.GetLeft(element) + newPosition.X);
        Canvas.SetTop(element, Canvas.GetTop(element) + newPosition.Y);
    }

    private void CanDragCheck()
    {
        // FindName searches this element's namescope. The property pattern matches only a Panel
        // that currently has the pointer over it.
        if (FindName("titleDraggablePanel") is Panel { IsMouseOver: true })
        {
            CanDrag = true;
        }
        else if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift) && Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
        {
            CanDrag = true;
        }
        else
        {
            CanDrag = false;
        }
    }

    /// <summary>
    /// Shared by Zoom, IsSelected and IsBorderAlwaysVisible; a redraw makes OnRender pick up the
    /// new brush and pen thickness.
    /// </summary>
    private static void RedrawFabricPieceCallback(DependencyObject dependencyObject,
                                                  DependencyPropertyChangedEventArgs eventArgs)
    {
        (dependencyObject as MixedItemBorder)?.InvalidateVisual();
    }

    ///<summary>
    /// Scales the completed.
    /// </summary>
    public void ScaleCompleted()
    {
        // Only reference images are rescaled; any other DataContext leaves this as a no-op. Each
        // scale is displayed size over source size, for example ImageWidth 300 over Width 150
        // gives ScaleX 2, and both are set inside one transaction.
        if (DataContext is ReferenceImageViewModel vm)
        {
            using TransactionUnit _ = new(TransactionId.StartCalculationNeededTransactionId,
                                          true);
            vm.TableItemBackgroundImageViewModel.ScaleX = vm.ImageWidth / vm.ReferenceImage.Width;
            vm.TableItemBackgroundImageViewModel.ScaleY = vm.ImageHeight / vm.ReferenceImage.Height;
        }
    }
}
