/*
 * Lets the user drag a FrameworkElement with the left mouse button inside a host Panel, and keeps
 * it within that panel when the panel is resized. The position is a Margin (left/top offset) plus
 * alignments held as dependency properties on the behavior itself; the code writes only these, so
 * the element follows only where they are bound to it. A press starts a drag with mouse capture.
 * Each move computes a margin from the mouse position in the panel minus the grab offset, clamped
 * to the panel, and release or MouseLeave ends the drag. On Loaded and on each SizeChanged of
 * HostPanel, UpdatePosition pulls the element back from the right and bottom edges.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace Phx.Components.UI.BasicControls.Behavior
{
    public class KeepControlInsidePanelBehavior : Behavior<FrameworkElement>
    {
        #region constants

        /// <summary>
        /// Extra gap, in device-independent pixels, that UpdatePosition keeps between the element
        /// and the panel's right edge; dragging does not use it.
        /// </summary>
        private const double LeftMarginFix = 20d;
        /// <summary>
        /// The same gap for the bottom edge.
        /// </summary>
        private const double TopMarginFix = 20d;

        /// <summary>
        /// UpdatePosition adjusts the left margin only while this is Left, and DoDrag forces it to
        /// Left; default Left.
        /// </summary>
        public static readonly DependencyProperty HorizontalAlignmentProperty = DependencyProperty.Register(
                                                                                                             nameof(
                                                                                                                 HorizontalAlignment
                                                                                                                 ),
                                                                                                             typeof (
                                                                                                                 HorizontalAlignment
                                                                                                                 ),
                                                                                                             typeof (
                                                                                                                 KeepControlInsidePanelBehavior
                                                                                                                 ),
                                                                                                             new
                                                                                                                 PropertyMetadata(
                                                                                                                                  HorizontalAlignment
                                                                                                                                      .
                                                                                                                                      Left
                                                                                                                                 ));

        /// <summary>
        /// Panel that bounds the drag and whose resizing triggers repositioning; while it is null,
        /// neither dragging nor repositioning happens. Its SizeChanged is hooked in the Loaded
        /// handler.
        /// </summary>
        public static readonly DependencyProperty HostPanelProperty = DependencyProperty.Register(nameof(HostPanel),
                                                                                                  typeof (Panel),
                                                                                                  typeof (
                                                                                                      KeepControlInsidePanelBehavior
                                                                                                      ),
                                                                                                  new PropertyMetadata(
                                                                                                                       null));

        /// <summary>
        /// Position written by dragging and resizing: Left and Top are the offset from the panel's
        /// top-left corner, DoDrag writes Right and Bottom as 0, and ValidateAndSetMargin never
        /// stores a negative Left or Top.
        /// </summary>
        public static readonly DependencyProperty MarginProperty = DependencyProperty.Register(nameof(Margin),
                                                                                               typeof (Thickness),
                                                                                               typeof (
                                                                                                   KeepControlInsidePanelBehavior
                                                                                                   ),
                                                                                               new PropertyMetadata(
                                                                                                                    new
                                                                                                                        Thickness
                                                                                                                        ()));

        /// <summary>
        /// Vertical counterpart of HorizontalAlignmentProperty: the top margin is adjusted only
        /// while this is Top; default Top.
        /// </summary>
        public static readonly DependencyProperty VerticalAlignmentProperty = DependencyProperty.Register(
                                                                                                          nameof(
                                                                                                              VerticalAlignment
                                                                                                              ),
                                                                                                          typeof (
                                                                                                              VerticalAlignment
                                                                                                              ),
                                                                                                          typeof (
                                                                                                              KeepControlInsidePanelBehavior
                                                                                                              ),
                                                                                                          new
                                                                                                              PropertyMetadata(
                                                                                                                               VerticalAlignment
                                                                                                                                   .
                                                                                                                                   Top
                                                                                                                              ));

        #endregion

        #region privateFields

        /// <summary>
        /// True from a left press until the release or leave that ends it; DoDrag ignores moves
        /// while it is false.
        /// </summary>
        private bool isDragging;
        /// <summary>
        /// Point inside the element where the mouse was pressed, so the grabbed point stays under
        /// the cursor instead of the element's corner jumping to it.
        /// </summary>
        private Point mouseOffsetInsideControl;

        #endregion

        #region publicProperties

        public HorizontalAlignment HorizontalAlignment
        {
            get => (HorizontalAlignment) GetValue(HorizontalAlignmentProperty);
            set => SetValue(HorizontalAlignmentProperty, value);
        }

        public Panel HostPanel
        {
            get => (Panel) GetValue(HostPanelProperty);
            set => SetValue(HostPanelProperty, value);
        }

        public Thickness Margin
        {
            get => (Thickness) GetValue(MarginProperty);
            set => SetValue(MarginProperty, value);
        }

        public VerticalAlignment VerticalAlignment
        {
            get => (VerticalAlignment) GetValue(VerticalAlignmentProperty);
            set => SetValue(VerticalAlignmentProperty, value);
        }

        #endregion

        #region protectedMethods

        protected override void OnAttached()
        {
            base.OnAttached();
            // The bubbling mouse events are used, so a child that marks the press as handled does
            // not start a drag.
            AssociatedObject.MouseLeftButtonDown += AssociatedObjectOnMouseLeftButtonDown;
            AssociatedObject.MouseLeftButtonUp += AssociatedObjectOnMouseLeftButtonUp;
            AssociatedObject.MouseLeave += AssociatedObjectOnMouseLeave;
            AssociatedObject.MouseMove += AssociatedObjectOnMouseMove;
            // The panel's size is only usable once laid out, so the SizeChanged subscription and
            // the first correction wait for Loaded.
            AssociatedObject.Loaded += AssociatedObjectOnLoaded;
        }

        protected override void OnDetaching()
        {
            if (HostPanel is not null)
            {
                HostPanel.SizeChanged -= HostOnSizeChanged;
            }

            AssociatedObject.MouseLeftButtonDown -= AssociatedObjectOnMouseLeftButtonDown;
            AssociatedObject.MouseLeftButtonUp -= AssociatedObjectOnMouseLeftButtonUp;
            AssociatedObject.MouseLeave -= AssociatedObjectOnMouseLeave;
            AssociatedObject.MouseMove -= AssociatedObjectOnMouseMove;
            AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
            base.OnDetaching();
        }

        #endregion

        #region privateMethods

        private void AssociatedObjectOnLoaded(object sender, EventArgs eventArgs)
        {
            if (HostPanel is not null)
            {
                HostPanel.SizeChanged += HostOnSizeChanged;
                // Applies the current panel size at once, so an element that already overflows is
                // pulled back without waiting for a resize.
                UpdatePosition(HostPanel.RenderSize);
            }
        }

        private void AssociatedObjectOnMouseLeave(object sender, MouseEventArgs mouseEventArgs)
        {
            // Leaving the element ends the drag just as releasing the button does.
            EndDrag();
        }

        private void AssociatedObjectOnMouseLeftButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            BeginDrag();
        }

        private void AssociatedObjectOnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            EndDrag();
        }

        private void AssociatedObjectOnMouseMove(object sender, MouseEventArgs mouseEventArgs)
        {
            DoDrag(mouseEventArgs);
        }

        private void BeginDrag()
        {
            isDragging = true;
            // Stored in element coordinates; for example, a press 10,5 from the element's top-left
            // keeps that point under the cursor while dragging.
            mouseOffsetInsideControl = Mouse.GetPosition(AssociatedObject);
            // Capture sends later moves and the release to this element even when the cursor is
            // outside it.
            AssociatedObject.CaptureMouse();
        }

        private void DoDrag(MouseEventArgs mouseEventArgs)
        {
            if (HostPanel is null) return;
            // A move without the left button down does not move the element, even while isDragging
            // is still set.
            if (mouseEventArgs.LeftButton != MouseButtonState.Pressed) return;
            if (isDragging == false) return;

            // Deaktiviere die Ausrichtung am Parent in beide Richtungen.
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;

            // Aktuelle Mausposition relativ zum HostPanel berechnen.
            var currentPositionInPanel = Mouse.GetPosition(HostPanel);

            // Aktualisierung de Verschiebung in das Canvas, anhand der Mausposition (Übergeben wird dabei der Offset zwischen Control und Mausposition).
            var xMove = currentPositionInPanel.X - mouseOffsetInsideControl.X;
            var yMove = currentPositionInPanel.Y - mouseOffsetInsideControl.Y;

            // Wenn das Control bis zum Ende des HostPanels verschoben wird, dann sicherstellen, dass das Control nicht das HostPanel verlässt.
            if (xMove + AssociatedObject.ActualWidth > HostPanel.ActualWidth)
            {
                // Example: panel 400 wide, element 100 wide, mouse at x 380 with a grab offset of
                // 10 gives xMove 370; since 370+100 > 400, xMove becomes 300 and the right edges
                // line up.
                xMove = HostPanel.ActualWidth - AssociatedObject.ActualWidth;
            }

            if (yMove + AssociatedObject.ActualHeight > HostPanel.ActualHeight)
            {
                yMove = HostPanel.ActualHeight - AssociatedObject.ActualHeight;
            }

            // If the element is larger than the panel, the right/bottom clamp yields a negative
            // offset, which ValidateAndSetMargin then raises to 0.
            ValidateAndSetMargin(new Thickness(xMove, yMove, 0, 0));
        }

        private void EndDrag()
        {
            // A release or leave without a preceding press changes nothing and releases no
            // capture.
            if (isDragging == false)
            {
                return;
            }

            isDragging = false;
            AssociatedObject.ReleaseMouseCapture();
        }

        private void HostOnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            if (HostPanel is null) return;
            // The size carried by the event is used for the horizontal check; the vertical check
            // reads HostPanel.ActualHeight.
            var newSize = sizeChangedEventArgs.NewSize;
            UpdatePosition(newSize);
        }

        private void UpdatePosition(Size newSize)
        {
            if (HostPanel is null) return;
            // The horizontal correction applies only to left-aligned placement, where Margin.Left
            // is the position.
            if (HorizontalAlignment.Equals(HorizontalAlignment.Left))
            {
                // Reads the element's own Margin and writes through ValidateAndSetMargin to the
                // behavior's Margin. Example: width 400, element 100, margins 320 and 0:
                // 100+320+0+20=440 >= 400, so Left becomes 400-100-0-20=280.
                if (AssociatedObject.ActualWidth + AssociatedObject.Margin.Left + AssociatedObject.Margin.Right +
                    LeftMarginFix >= newSize.Width)
                {
                    var newMargin = AssociatedObject.Margin;
                    newMargin.Left = newSize.Width - AssociatedObject.ActualWidth - AssociatedObject.Margin.Right -
                                     LeftMarginFix;
                    ValidateAndSetMargin(newMargin);
                }
            }

            if (VerticalAlignment.Equals(VerticalAlignment.Top))
            {
                // Same rule for the bottom edge with TopMarginFix. This correction starts again
                // from the element's Margin, not from the value written just above.
                if (AssociatedObject.ActualHeight + AssociatedObject.Margin.Top + AssociatedObject.Margin.Bottom +
                    TopMarginFix >= HostPanel.ActualHeight)
                {
                    var newMargin = AssociatedObject.Margin;
                    newMargin.Top = HostPanel.ActualHeight - AssociatedObject.ActualHeight - AssociatedObject.Margin.Bottom - TopMarginFix;
                    ValidateAndSetMargin(newMargin);
                }
            }
        }

        /// <summary>
        /// Only a negative Left or Top is raised to 0; Right, Bottom and offsets that are too large
        /// pass unchanged.
        /// </summary>
        private void ValidateAndSetMargin(Thickness margin)
        {
            if (margin.Left < 0)
            {
                margin.Left = 0;
            }

            if (margin.Top < 0)
            {
                margin.Top = 0;
            }

            Margin = margin;
        }

        #endregion
    }
}
