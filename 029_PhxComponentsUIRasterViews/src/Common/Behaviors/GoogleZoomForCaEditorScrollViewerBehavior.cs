using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.Common.Behaviors;

/// <summary>
/// Behavior for a <see cref="ScrollViewer"/> instance to recognize a Google zoom gesture.
/// </summary>
internal class GoogleZoomForCaEditorScrollViewerBehavior : Behavior<ScrollViewer>
{
   #region Dependency property members
   /// <summary>
   /// Dependency property for the optional horizontal scroll viewer to synchronize with.
   /// </summary>
   public static readonly DependencyProperty MasterHorizontalScrollViewerProperty = DependencyProperty.Register(
      "MasterHorizontalScrollViewer",
      typeof(ScrollViewer),
      typeof(GoogleZoomForCaEditorScrollViewerBehavior),
      new PropertyMetadata(null));

   /// <summary>
   /// Dependency property for the element to zoom.
   /// </summary>
   public static readonly DependencyProperty TargetElementToZoomProperty = DependencyProperty.Register(
      "TargetElementToZoom",
      typeof(Panel),
      typeof(GoogleZoomForCaEditorScrollViewerBehavior),
      new PropertyMetadata(null));

   /// <summary>
   /// Dependency property for the scroll viewer offset on the current zoom toggle change event.
   /// </summary>
   public static readonly DependencyProperty ZoomToggleScrollViewerOffsetProperty = DependencyProperty.Register(
      "ZoomToggleScrollViewerOffset",
      typeof(Point),
      typeof(GoogleZoomForCaEditorScrollViewerBehavior),
      new FrameworkPropertyMetadata(new Point(),
         ZoomToggleScrollViewerOffsetPropertyChanged));

   /// <summary>
   /// Dependency property for the zoom value.
   /// </summary>
   public static readonly DependencyProperty ZoomValueProperty = DependencyProperty.Register(
      "ZoomValue",
      typeof(double),
      typeof(GoogleZoomForCaEditorScrollViewerBehavior),
      new FrameworkPropertyMetadata(
         0d,
         ZoomValuePropertyChangedCallback));
   #endregion
   #region Variable members
   /// <summary>
   /// Flag to indicate if the next scroll change must not be handled as a zoom.
   /// </summary>
   private bool doPreventGoogleZooming;

   /// <summary>
   /// Flag to indicate if the mouse wheel event was triggered the last time.
   /// </summary>
   private bool isTriggered;

   /// <summary>
   /// Point which represents the position of the screen center on the target element.
   /// </summary>
   public Point? lastCenterPositionOnTarget;

   /// <summary>
   /// Point which represents the position of the mouse on the target element.
   /// </summary>
   public Point? lastMousePositionOnTarget;
   #endregion
   #region Properties
   /// <summary>
   /// Gets or sets the optional horizontal scroll viewer to synchronize with.
   /// </summary>
   public ScrollViewer MasterHorizontalScrollViewer
   {
      get => (ScrollViewer)GetValue(MasterHorizontalScrollViewerProperty);
      set => SetValue(MasterHorizontalScrollViewerProperty, value);
   }

   /// <summary>
   /// Gets or sets the element to zoom.
   /// </summary>
   public Panel TargetElementToZoom
   {
      get => (Panel)GetValue(TargetElementToZoomProperty);
      set => SetValue(TargetElementToZoomProperty, value);
   }

   /// <summary>
   /// Gets or sets the zoom offset on current zoom toggle change event.
   /// </summary>
   public Point ZoomToggleScrollViewerOffset
   {
      get => (Point)GetValue(ZoomToggleScrollViewerOffsetProperty);
      set => SetValue(ZoomToggleScrollViewerOffsetProperty, value);
   }

   /// <summary>
   /// Gets or sets the zoom value.
   /// </summary>
   public double ZoomValue
   {
      get => (double)GetValue(ZoomValueProperty);
      set => SetValue(ZoomValueProperty, value);
   }
   #endregion
   #region Methods
   /// <inheritdoc/>
   protected override void OnAttached()
   {
      base.OnAttached();

      AssociatedObject.PreviewMouseWheel += OnPreviewMouseWheel;
      AssociatedObject.ScrollChanged += OnScrollViewerScrollChanged;
   }

   /// <inheritdoc/>
   protected override void OnDetaching()
   {
      base.OnDetaching();

      AssociatedObject.PreviewMouseWheel -= OnPreviewMouseWheel;
      AssociatedObject.ScrollChanged -= OnScrollViewerScrollChanged;
   }

   /// <summary>
   /// Executes the zoom procedure.
   /// </summary>
   private void ChangeZoom(bool zoomIn)
   {
      // Clearing the flag here allows the next wheel notch to zoom again.
      isTriggered = false;
      // Stores the mouse position in unzoomed target units, so after the zoom the same point can
      // be found again; e.g. at zoom 2 a mouse at 300 gives 150.
      lastMousePositionOnTarget = Mouse.GetPosition(TargetElementToZoom).Divide(ZoomValue);
      // Zoom steps through supported values only; the current value is truncated to int before
      // lookup.
      ZoomValue = ZoomValueHelper.GetNextSupportedZoomValue((int)ZoomValue, zoomIn);
   }

   /// <summary>
   /// Called if the "Scroll to left bottom" flag was changed.
   /// </summary>
   private static void IsScrollToLeftBottomChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
   {
      GoogleZoomForCaEditorScrollViewerBehavior instance = dependencyObject as GoogleZoomForCaEditorScrollViewerBehavior;
      if (instance?.AssociatedObject != null)
      {
         // Positions from an earlier zoom are dropped so the next extent change does not re-anchor
         // the view.
         instance.lastCenterPositionOnTarget = null;
         instance.lastMousePositionOnTarget = null;

         instance.AssociatedObject.ScrollToLeftEnd();
         instance.AssociatedObject.ScrollToEnd();
      }
   }

   /// <summary>
   /// Called if the preview mouse wheel was triggered.
   /// </summary>
   private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
   {
      if (AssociatedObject == null)
      {
         return;
      }

      // Shift+wheel scrolls sideways by the wheel delta on the master horizontal viewer, or on this
      // viewer when no master is set.
      if (Keyboard.Modifiers == ModifierKeys.Shift)   // Needed for lens with left and right hand support.
      {
         (MasterHorizontalScrollViewer ?? AssociatedObject).ScrollToHorizontalOffset(AssociatedObject.HorizontalOffset - e.Delta);
         e.Handled = true;
      }

      // Only Ctrl alone zooms; any other combination leaves normal scrolling.
      if (Keyboard.Modifiers != ModifierKeys.Control)
      {
         return;
      }

      // Guards against several wheel notches changing the zoom before anything has reset the flag.
      if (!isTriggered)
      {
         isTriggered = true;
         ChangeZoom(e.Delta > 0);
      }

      // Marks the event handled even when no zoom was done so the viewer does not scroll
      // vertically as well.
      e.Handled = true;
   }

   /// <summary>
   /// Called if the scroll changes.
   /// </summary>
   private void OnScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
   {
      if (AssociatedObject == null)
      {
         return;
      }

      // Check if zoom must be skipped.
      if (doPreventGoogleZooming)
      {
         doPreventGoogleZooming = false;
         return;
      }

      // Check if there is a scroll changed which indicates a zoom.
      if (Math.Abs(e.ExtentHeightChange) < 0.01 &&
          Math.Abs(e.ExtentWidthChange) < 0.01)
      {
         return;
      }

      Point? targetBefore = null;
      Point? targetNow = null;

      // The mouse anchor from a wheel zoom takes precedence; the viewport center anchor is used
      // for zooms set from outside.
      if (!lastMousePositionOnTarget.HasValue)
      {
         if (lastCenterPositionOnTarget.HasValue)
         {
            Point center = new Point(AssociatedObject.ViewportWidth / 2, AssociatedObject.ViewportHeight / 2);
            Point centerOfTargetNow = AssociatedObject.TranslatePoint(center, TargetElementToZoom);
            targetBefore = lastCenterPositionOnTarget;
            targetNow = centerOfTargetNow;
         }
      }
      else
      {
         targetBefore = lastMousePositionOnTarget;
         targetNow = Mouse.GetPosition(TargetElementToZoom).Divide(ZoomValue);
         // The mouse anchor is used once, for the first extent change after the wheel zoom.
         lastMousePositionOnTarget = null;
      }

      if (targetBefore.HasValue)
      {
         // Shift of the anchor in unzoomed target units between before and after the zoom.
         var dXInTargetPixels = targetNow.Value.X - targetBefore.Value.X;
         var dYInTargetPixels = targetNow.Value.Y - targetBefore.Value.Y;

         // Converts target units to scroll pixels; e.g. extent 2000, target width 500 and zoom 2
         // give 8 pixels per unit.
         var multiplicatorX = e.ExtentWidth / TargetElementToZoom.Width * ZoomValue;
         var multiplicatorY = e.ExtentHeight / TargetElementToZoom.Height * ZoomValue;

         // Subtracting the shift keeps the anchor under the mouse or viewport center.
         var newOffsetX = AssociatedObject.HorizontalOffset - dXInTargetPixels * multiplicatorX;
         var newOffsetY = AssociatedObject.VerticalOffset - dYInTargetPixels * multiplicatorY;

         // A zero target size or missing zoom yields NaN, in which case the offsets are left
         // alone.
         if (double.IsNaN(newOffsetX) || double.IsNaN(newOffsetY))
         {
            return;
         }

         // Horizontal offset goes through the master viewer, or this viewer when no master is
         // set.
         (MasterHorizontalScrollViewer ?? AssociatedObject).ScrollToHorizontalOffset(newOffsetX);
         AssociatedObject.ScrollToVerticalOffset(newOffsetY);
      }

      // The center anchor is used only for the first extent change after it was stored.
      lastCenterPositionOnTarget = null;
   }

   /// <summary>
   /// Called if the current zoom toggle change event was triggered.
   /// </summary>
   private static void ZoomToggleScrollViewerOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
   {
      GoogleZoomForCaEditorScrollViewerBehavior instance = d as GoogleZoomForCaEditorScrollViewerBehavior;
      if (instance?.AssociatedObject != null)
      {
         // The offsets set here would raise a scroll change that must not be re-anchored as a
         // zoom.
         instance.doPreventGoogleZooming = true;
         var newOffset = (Point)e.NewValue;
         instance.AssociatedObject.ScrollToHorizontalOffset(newOffset.X);
         instance.AssociatedObject.ScrollToVerticalOffset(newOffset.Y);
      }
   }

   /// <summary>
   /// Called if a new zoom was specified.
   /// </summary>
   private static void ZoomValuePropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
   {
      GoogleZoomForCaEditorScrollViewerBehavior instance = dependencyObject as GoogleZoomForCaEditorScrollViewerBehavior;
      if (instance?.AssociatedObject == null)
      {
         return;
      }

      // Check for prevention if this is the initial zoom value setup.
      double oldZoomValue = System.Convert.ToDouble(dependencyPropertyChangedEventArgs.OldValue);
      // An old value near zero means the first setup, where there is no previous view to keep
      // centered.
      if (Math.Abs(oldZoomValue) < 0.01)
      {
         return;
      }

      // Remembers the viewport center on the target before the new zoom is laid out, so the scroll
      // handler can keep it in place.
      Point center = new Point(instance.AssociatedObject.ViewportWidth / 2, instance.AssociatedObject.ViewportHeight / 2);
      instance.lastCenterPositionOnTarget = instance.AssociatedObject.TranslatePoint(
         center,
         instance.TargetElementToZoom);
   }
   #endregion
}
