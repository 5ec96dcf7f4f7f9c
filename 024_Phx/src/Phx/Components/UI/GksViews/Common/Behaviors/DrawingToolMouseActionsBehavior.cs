/*
 * Routes canvas mouse input to drawing tools hosted in GksSingleShapeVisualHost elements.
 * GetInterestedSingleShapePanels decides which hosts receive each event: the host the active
 * drawing tool is working on, followed by hosts for the active size inside a StackPanel named
 * drawingToolActivityZone under the pointer. Preview mouse-down runs before the bubbling button
 * handlers and stores the press position in the two dependency properties and in the first host's
 * DrawingToolsController. The button handlers then forward each press and release to every
 * interested host, and mouse-move goes only to hosts with an active drawing tool.
 */
using System.Linq;
using Phx.Common;

namespace Phx.Components.UI.GksViews.Common.Behaviors
{
  using Phx.Components.UI.BasicControls.BaseClasses;
  using Phx.Components.UI.BasicControls.Helpers;
  using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
  using Phx.Components.UI.GksViews.Common.Extensions;
  using Phx.Components.UI.GksViews.Common.Helpers;
  using System;
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;

  public class DrawingToolMouseActionsBehavior : BehaviorBase<Canvas>
  {

    /// <summary>
    /// Press position relative to the canvas, refreshed on every preview mouse-down of any button.
    /// </summary>
    public static readonly DependencyProperty MouseButtonActionPositionInScaleUnitProperty = DependencyProperty.Register(nameof(MouseButtonActionPositionInScaleUnit), typeof(Point), typeof(DrawingToolMouseActionsBehavior), new PropertyMetadata(new Point()));
    public static readonly DependencyProperty MouseButtonActionPositionInScreenCoordinatesProperty = DependencyProperty.Register(nameof(MouseButtonActionPositionInScreenCoordinates), typeof(Point), typeof(DrawingToolMouseActionsBehavior), new PropertyMetadata(new Point()));

    public Point MouseButtonActionPositionInScaleUnit
    {
      get
      {
        return (Point)this.GetValue(MouseButtonActionPositionInScaleUnitProperty);
      }

      set
      {
        this.SetValue(MouseButtonActionPositionInScaleUnitProperty, value);
      }
    }

    public Point MouseButtonActionPositionInScreenCoordinates
    {
      get
      {
        return (Point)this.GetValue(MouseButtonActionPositionInScreenCoordinatesProperty);
      }

      set
      {
        this.SetValue(MouseButtonActionPositionInScreenCoordinatesProperty, value);
      }
    }

    public override void AttachEvents()
    {
      base.AttachEvents();
      AssociatedObject.MouseMove += AssociatedObjectOnMouseMove;
      AssociatedObject.PreviewMouseDown += AssociatedObjectPreviewMouseDown;

      // Should not be handled in PreviewEvent because if a nother control has captured the mouse then this behaviour
      // does not reacts upon. This case is needed to get the drag working with new drawing tool approach
      AssociatedObject.MouseLeftButtonDown += this.AssociatedObjectOnMouseLeftButtonDown;
      AssociatedObject.MouseLeftButtonUp += this.AssociatedObjectOnMouseLeftButtonUp;
      AssociatedObject.MouseRightButtonDown += this.AssociatedObjectOnMouseRightButtonDown;
      AssociatedObject.MouseRightButtonUp += this.AssociatedObjectOnMouseRightButtonUp;
    }

    public override void DetachEvents()
    {
      base.DetachEvents();
      AssociatedObject.MouseMove -= AssociatedObjectOnMouseMove;
      AssociatedObject.PreviewMouseDown -= AssociatedObjectPreviewMouseDown;

      AssociatedObject.MouseLeftButtonDown -= this.AssociatedObjectOnMouseLeftButtonDown;
      AssociatedObject.MouseLeftButtonUp -= this.AssociatedObjectOnMouseLeftButtonUp;
      AssociatedObject.MouseRightButtonDown -= this.AssociatedObjectOnMouseRightButtonDown;
      AssociatedObject.MouseRightButtonUp -= this.AssociatedObjectOnMouseRightButtonUp;
    }

    private void AssociatedObjectPreviewMouseDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
      this.MouseButtonActionPositionInScaleUnit = mouseButtonEventArgs.GetPosition(this.AssociatedObject);

      // The screen position comes from the main window's current mouse position rather than from
      // the event, so it needs Application.Current.MainWindow to be set.
      this.MouseButtonActionPositionInScreenCoordinates = Application.Current.MainWindow.PointToScreen(Mouse.GetPosition(Application.Current.MainWindow));

      // FirstOrDefault prefers the host the active tool is already working on, because
      // GetInterestedSingleShapePanels adds that host first.
      var currentSingleShapeVisualHost = this.GetInterestedSingleShapePanels().FirstOrDefault();
      if (currentSingleShapeVisualHost != null)
      {
        var actualPosition = mouseButtonEventArgs.GetPosition(currentSingleShapeVisualHost);

        // Gives the infomation which Position has to be used for diffrent actions (for example on drawing a new line its the origin position  and not the end position)
        currentSingleShapeVisualHost.DrawingToolsController.SingleShapeVisualHostPositionMouseButtonActioned = SingleShapeHelper.CalculatePositionRelatedToOriginPoint(currentSingleShapeVisualHost, actualPosition);
        // The pressed host is also recorded as the host under the mouse, both on that host's own
        // DrawingToolsController.
        currentSingleShapeVisualHost.DrawingToolsController.SingleShapeVisualHostMouseButtonActioned = currentSingleShapeVisualHost;

        currentSingleShapeVisualHost.DrawingToolsController.SingleShapeVisualHostUnderMouse = currentSingleShapeVisualHost;
      }
    }

    private void AssociatedObjectOnMouseLeftButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
      var singleShapeVisualHosts = this.GetInterestedSingleShapePanels();
      // Each host is passed itself as sender together with the original canvas event args; the
      // list is rebuilt at the moment of every event.
      if (singleShapeVisualHosts.Any())
      {
        singleShapeVisualHosts.ForEach(item => item.OnMouseLeftButtonDownFromHost(item, mouseButtonEventArgs));
      }
    }

    private void AssociatedObjectOnMouseLeftButtonUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
      var singleShapeVisualHosts = this.GetInterestedSingleShapePanels();
      if (singleShapeVisualHosts.Any())
      {
        singleShapeVisualHosts.ForEach(item => item.OnMouseLeftButtonUpFromHost(item, mouseButtonEventArgs));
      }
    }

    /// <summary>
    /// Right-button handling mirrors the left: the same host list, rebuilt when the event arrives.
    /// </summary>
    private void AssociatedObjectOnMouseRightButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
      var singleShapeVisualHosts = this.GetInterestedSingleShapePanels();
      if (singleShapeVisualHosts.Any())
      {
        singleShapeVisualHosts.ForEach(item => item.OnMouseRightButtonDownFromHost(item, mouseButtonEventArgs));
      }
    }

    private void AssociatedObjectOnMouseRightButtonUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
      var singleShapeVisualHosts = this.GetInterestedSingleShapePanels();
      if (singleShapeVisualHosts.Any())
      {
        singleShapeVisualHosts.ForEach(item => item.OnMouseRightButtonUpFromHost(item, mouseButtonEventArgs));
      }
    }

    private void AssociatedObjectOnMouseMove(object sender, MouseEventArgs mouseEventArgs)
    {
      // New behaviour to provide drawing without need of click on source's edge point but only on next edge point.
      this.GetInterestedSingleShapePanels()
        .Where(item => item.CurrentActiveDrawingTool != null)
        .ToList()
        .ForEach((item) => item.OnMouseMoveFromHost(item, mouseEventArgs));
    }

    /// <summary>
    /// Returns hosts in order, the active tool's current host first and zone hosts after it; the
    /// list is never null but may be empty.
    /// </summary>
    private List<GksSingleShapeVisualHost> GetInterestedSingleShapePanels()
    {
      GksSingleShapeVisualHost currentActiveDrawingToolVisualHost = null;
      var interestedSingleShapePanels = new List<GksSingleShapeVisualHost>();
      var currentActiveDrawingTool = (this.AssociatedObject.DataContext as Phx.Components.UI.GksViews.Common.ViewModels.GksViewViewModelBase)?.DrawingToolsController.CurrentActiveDrawingTool;
      // The comparison with true also treats a missing view model or a missing tool as inactive.
      if (currentActiveDrawingTool?.IsActive == true)
      {
        if (currentActiveDrawingTool.CurrentActionedSingleShapeVisualHost != null)
        {
          currentActiveDrawingToolVisualHost = currentActiveDrawingTool.CurrentActionedSingleShapeVisualHost as GksSingleShapeVisualHost;
          interestedSingleShapePanels.Add(currentActiveDrawingToolVisualHost);
        }
      }

      // Only the first child under the pointer is searched, so the order of
      // GetFrameworkElementChildsWhereMouseIsOver decides which child wins.
      var singleShapeVisualHostsInTheMousePosition = this.AssociatedObject.GetFrameworkElementChildsWhereMouseIsOver().ToList();
      if (!singleShapeVisualHostsInTheMousePosition.Any())
      {
        return interestedSingleShapePanels;
      }

      var elementWithTheMouseInsideSingleShape = singleShapeVisualHostsInTheMousePosition.First();
      var stackPanels = VisualHelperClass.FindInVisualTreeDownExplicit(elementWithTheMouseInsideSingleShape, typeof(StackPanel)).Cast<StackPanel>().ToList();

      // A zone counts only if it is named drawingToolActivityZone and is under the pointer right
      // now; only the first such zone is searched.
      var stackPanelsInInterestedStackPanelZone = stackPanels.Where(d => d.Name.Equals("drawingToolActivityZone") && d.IsMouseOver).ToList();

      if (!stackPanelsInInterestedStackPanelZone.Any())
      {
        return interestedSingleShapePanels;
      }

      // Excluding the active tool's host keeps it from being listed twice, and hosts not meant for
      // the active size are dropped.
      var singleShapeVisualHosts = VisualHelperClass.FindInVisualTreeDownExplicit(stackPanelsInInterestedStackPanelZone.First(), typeof(GksSingleShapeVisualHost)).ToList().OfType<GksSingleShapeVisualHost>().Where(item => item.IsSingleShapeForActiveSize && !item.Equals(currentActiveDrawingToolVisualHost));
      foreach (var singleShapeVisualHost in singleShapeVisualHosts)
      {
        interestedSingleShapePanels.Add(singleShapeVisualHost);
      }

      return interestedSingleShapePanels;
    }
  }
}
