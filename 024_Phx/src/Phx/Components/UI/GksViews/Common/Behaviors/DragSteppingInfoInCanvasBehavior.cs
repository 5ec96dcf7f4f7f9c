/*
 * Lets the user drag a stepping-info element by writing a new position into its view model's
 * UiPosition instead of moving the element itself. Mouse-down records where the pointer sits
 * within the element's parent and captures the mouse. While dragging, each move takes the pointer
 * position relative to the container above the nearest ContentControl and offsets it by the stored
 * start point. Mouse-up ends the drag and releases the capture.
 */
namespace Phx.Components.UI.GksViews.Common.Behaviors
{
  using Phx.Components.UI.GksViews.Common.ViewModels.SteppingInfos;
  using Phx.Extensions;
  using Phx.Extensions.UI;
  using Microsoft.Xaml.Behaviors;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using System.Windows.Media;
  using ActiproSoftware.Windows.Media;

  internal class DragSteppingInfoInCanvasBehavior : Behavior<FrameworkElement>
  {
    /// <summary>
    /// True from left button down until left button up; moves outside that window are ignored.
    /// </summary>
    private bool isDragging;
    /// <summary>
    /// Pointer offset inside the parent at press time, taken off every new position so the element
    /// keeps its grab point instead of snapping its corner to the pointer.
    /// </summary>
    private Point startDragMousePositionWithinTextBlock;

    protected override void OnAttached()
    {
      base.OnAttached();

      this.AssociatedObject.MouseLeftButtonDown += this.AssociatedObjectOnMouseLeftButtonDown;
      this.AssociatedObject.MouseLeftButtonUp += this.AssociatedObjectOnMouseLeftButtonUp;
      this.AssociatedObject.MouseMove += this.AssociatedObjectOnMouseMove;
    }

    private void AssociatedObjectOnMouseMove(object sender, MouseEventArgs mouseEventArgs)
    {
      if (this.isDragging)
      {
        // The search for the ContentControl starts at the element's parent; positions are then
        // measured against that control's own parent, so UiPosition is expressed in that
        // container's coordinates.
        var parent = VisualTreeHelperExtended.GetAncestor<ContentControl>(this.AssociatedObject.Parent as FrameworkElement);
        if (parent == null)
        {
          return;
        }

        var mousePositionInStackPanel = mouseEventArgs.GetPosition(parent.Parent as UIElement);
        
        var textBlockPosition = mousePositionInStackPanel.Subtract(this.startDragMousePositionWithinTextBlock);
        // Handled is set only when the data context accepts a position, so other handlers still
        // see moves over elements bound to other view models.
        if (this.AssociatedObject.DataContext is SteppingInfoItemsPositionBaseViewModel vm)
        {
          vm.UiPosition = textBlockPosition;
          mouseEventArgs.Handled = true;
        }
      }
    }

    private void AssociatedObjectOnMouseLeftButtonUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
      this.isDragging = false;
      // Releasing capture hands mouse events back to whatever lies under the pointer.
      this.AssociatedObject.ReleaseMouseCapture();

      var parent = VisualTreeHelperExtended.GetAncestor<Canvas>((DependencyObject)this.AssociatedObject);
      if (parent != null)
      {
        VisualTreeHelper.GetDescendantBounds(parent);
        VisualTreeHelper.GetContentBounds(parent);
        VisualTreeHelperExtended.GetAncestor<StackPanel>((DependencyObject)this.AssociatedObject);
      }
    }

    private void AddBorderForFrameworkElement(Canvas parentCanvas, FrameworkElement element)
    {
      var bounds = element.TransformToVisual(parentCanvas).TransformBounds(new Rect(element.RenderSize));
      var borderTest = new Border { BorderBrush = Brushes.Red, BorderThickness = new Thickness(1) };
      Canvas.SetLeft(borderTest, bounds.Left);
      Canvas.SetTop(borderTest, bounds.Top);
      borderTest.Width = bounds.Width;
      borderTest.Height = bounds.Height;

      parentCanvas.Children.Add(borderTest);
    }

    private void AssociatedObjectOnMouseLeftButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
      this.isDragging = true;
      this.startDragMousePositionWithinTextBlock = mouseButtonEventArgs.GetPosition(this.AssociatedObject.Parent as UIElement);
      // Capture keeps move and up events coming to this element even when the pointer leaves it
      // during a fast drag.
      this.AssociatedObject.CaptureMouse();
    }
    protected override void OnDetaching()
    {
      base.OnDetaching();

      // Unsubscribing mirrors OnAttached, so the detached element no longer drives its view model.
      this.AssociatedObject.MouseLeftButtonDown -= this.AssociatedObjectOnMouseLeftButtonDown;
      this.AssociatedObject.MouseLeftButtonUp -= this.AssociatedObjectOnMouseLeftButtonUp;
      this.AssociatedObject.MouseMove -= this.AssociatedObjectOnMouseMove;
    }
  }
}
