/*
 * Lets the user drag all selected shapes on a canvas by pressing on a GksSingleShapeVisualHost and
 * moving the mouse, or select that shape with a plain click. Mouse-down hit-tests the press point
 * and arms a drag only when a shape host itself is hit, remembering that host's view model. Each
 * mouse-move then shifts every selected child by the pointer delta since the previous event.
 * Mouse-up disarms the drag and, if nothing moved, selects the shape remembered at mouse-down;
 * IsActive attaches or detaches these three handlers.
 */
namespace Phx.Components.UI.GksViews.Common.Behaviors
{
    using Phx.Components.Infrastructure.Selectable;
    using Phx.Components.UI.BasicControls.BaseClasses;
    using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
    using Phx.Components.UI.GksViews.Common.ViewModels;
    using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
    using Phx.Extensions;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    public class DragElementsBehaviorNew : BehaviorBase<Canvas>
  {
    private GksViewViewModelBase gksViewViewModelBase;
    private GksSingleShapeViewModel gksSingleShapeViewModelBase;
    /// <summary>
    /// Set to true only by a mouse-down on a shape host; mouse-up, attach and detach clear it, and
    /// mouse-move and mouse-up do nothing while it is false.
    /// </summary>
    private bool canDragElements;
    /// <summary>
    /// Selected children collected on the first real move of a press and reused for the rest of
    /// that drag; each mouse-down resets it to null so the next drag collects them again.
    /// </summary>
    private IEnumerable<FrameworkElement> draggingItems;
    /// <summary>
    /// Reference point for the next drag step, not the press point: every move replaces it, so the
    /// deltas are incremental.
    /// </summary>
    private Point startMousePosition;
    /// <summary>
    /// Tells mouse-up whether any element was actually shifted, which decides between treating the
    /// gesture as a drag or as a click-to-select.
    /// </summary>
    private bool mouseMoved;

    /// <summary>
    /// Defaults to true; a change runs DependencyPropertyChanged, which attaches or detaches the
    /// mouse handlers.
    /// </summary>
    public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
      "IsActive",
      typeof(bool),
      typeof(DragElementsBehaviorNew),
      new FrameworkPropertyMetadata(true, DependencyPropertyChanged));

    public ScrollViewer SynchronizeScrollViewer
    {
      get
      {
        return (ScrollViewer)this.GetValue(SynchronizeScrollViewerProperty);
      }

      set
      {
        this.SetValue(SynchronizeScrollViewerProperty, value);
      }
    }

    public static readonly DependencyProperty SynchronizeScrollViewerProperty = DependencyProperty.Register(
      "SynchronizeScrollViewer",
      typeof(ScrollViewer),
      typeof(DragElementsBehaviorNew),
      new PropertyMetadata(null));

    public bool IsActive
    {
      get
      {
        return (bool)this.GetValue(IsActiveProperty);
      }

      set
      {
        this.SetValue(IsActiveProperty, value);
      }
    }

    public override void AttachEvents()
    {
      this.canDragElements = false;
      this.AssociatedObject.PreviewMouseLeftButtonDown += this.OnMouseButtonDown;
      this.AssociatedObject.MouseMove += this.OnMouseMove;
      this.AssociatedObject.PreviewMouseLeftButtonUp += this.OnMouseButtonUp;
    }

    public override void DetachEvents()
    {
      this.canDragElements = false;
      this.AssociatedObject.PreviewMouseLeftButtonDown -= this.OnMouseButtonDown;
      this.AssociatedObject.MouseMove -= this.OnMouseMove;
      this.AssociatedObject.PreviewMouseLeftButtonUp -= this.OnMouseButtonUp;
    }

    private static void DependencyPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
      if (DesignerProperties.GetIsInDesignMode(dependencyObject))
      {
        return;
      }

      if (!(dependencyObject is DragElementsBehaviorNew item))
      {
        return;
      }

      // Guards against subscribing or unsubscribing twice when the value did not actually change.
      if (e.OldValue.Equals(e.NewValue))
      {
        return;
      }

      if (e.Property == IsActiveProperty)
      {
        if (e.NewValue is bool)
        {
          if ((bool)e.NewValue)
          {
            item.AttachEvents();
            return;
          }
        }

        // Reached for false and also for any non-bool value, so the behavior is switched off in
        // both cases.
        item.DetachEvents();
      }
    }

    private void OnMouseButtonDown(object sender, MouseButtonEventArgs e)
    {
      if (this.AssociatedObject == null)
      {
        return;
      }

      this.mouseMoved = false;
      this.draggingItems = null;
      this.startMousePosition = e.GetPosition(this.AssociatedObject);
      // The press point is taken relative to the canvas, the same space mouse-move uses for its
      // deltas.
      HitTestResult hitTestResult = VisualTreeHelper.HitTest(this.AssociatedObject, this.startMousePosition);
      // A hit on a bare DrawingVisual, or on anything other than a shape host, starts no drag and
      // leaves canDragElements as it was.
      if (hitTestResult.VisualHit is DrawingVisual)
      {
        return;
      }

      if (!(hitTestResult.VisualHit is GksSingleShapeVisualHost))
      {
        return;
      }

      // Both lookups use null-conditional access, so a host without a GksSingleShapeViewModel
      // leaves gksViewViewModelBase null and mouse-up then skips selection.
      this.gksSingleShapeViewModelBase = (hitTestResult.VisualHit as FrameworkElement)?.DataContext as GksSingleShapeViewModel;
      this.gksViewViewModelBase = this.gksSingleShapeViewModelBase?.GksViewViewModelBase;
      this.canDragElements = true;

      return;
    }

    private void OnMouseButtonUp(object sender, MouseButtonEventArgs e)
    {
      if (!this.canDragElements)
      {
        return;
      }

      this.canDragElements = false;

      if (!this.mouseMoved)
      {
        // Only Control on its own matches; with it the click selects nothing here, while
        // Control+Shift or no modifier still selects.
        if (Keyboard.Modifiers == ModifierKeys.Control)
        {
          return;
        }

        if (this.gksViewViewModelBase == null)
        {
          return;
        }

        // Selects the shape remembered at mouse-down, not whatever lies under the pointer at
        // release.
        this.gksViewViewModelBase.MixedItemSelectionService.SelectItem(gksSingleShapeViewModelBase);
      }
    }


    private void OnMouseMove(object sender, MouseEventArgs e)
    {
      if (e.LeftButton == MouseButtonState.Pressed)
      {
        if (!this.canDragElements)
        {
          return;
        }

        Point mousePosition = e.GetPosition(this.AssociatedObject);
        // An event with no displacement is skipped, so a press without motion still counts as a
        // click.
        if (mousePosition.Equals(this.startMousePosition))
        {
          return;
        }

        if (this.draggingItems == null)
        {
          // Takes every FrameworkElement child whose DataContext is selected; the cast requires
          // each such child's DataContext to implement ISelectable.
          var draggingItems = ((Panel)this.AssociatedObject).Children.OfType<FrameworkElement>().Where(item => ((ISelectable)item.DataContext).IsSelected).ToList();
          // With nothing selected the move returns before mouseMoved is set, so the release still
          // selects the pressed shape.
          if (!draggingItems.Any())
          {
            return;
          }

          this.draggingItems = draggingItems;
        }

        // Example: reference point (10,10) and pointer now at (13,8) give deltas 3 and -2;
        // afterwards (13,8) becomes the new reference point.
        double deltaX = mousePosition.X - this.startMousePosition.X;
        double deltaY = mousePosition.Y - this.startMousePosition.Y;

        // Move items
        this.draggingItems.ForEach(item =>
        {
          this.SetElementToNewPosition(item, deltaX, deltaY);
        });

        // Reset position
        this.startMousePosition = mousePosition;

        this.mouseMoved = true;


        // Update the canvas
        this.AssociatedObject.InvalidateMeasure();

        return;
      }
    }

    /// <summary>
    /// Adds the delta to the current Canvas.Left and Canvas.Top; an element without those values
    /// reads NaN and stays at NaN.
    /// </summary>
    private void SetElementToNewPosition(FrameworkElement element, double deltaX, double deltaY)
    {
      Canvas.SetLeft(element, Canvas.GetLeft(element) + deltaX);
      Canvas.SetTop(element, Canvas.GetTop(element) + deltaY);
    }
  }
}
