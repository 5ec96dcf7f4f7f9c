/*
 * Shows or hides the associated element and an optional ToolTip together, and keeps them beside
 * the pointer while it moves over a separate placement target. Visibility follows the IsOpen and
 * IsInArea flags, through their change callbacks and once more on attach. Mouse tracking is not
 * hooked in OnAttached. Instead, setting PlacementTarget moves the MouseMove subscription from the
 * old target to the new one, so positioning runs only while a target is set. Offsets are published
 * through HorizontalOffset and VerticalOffset and also copied onto the ToolTip.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace Phx.Components.UI.RasterViews.Common.Behaviors
{
    public class MouseMoveNdToolTipBehavior : Behavior<FrameworkElement>
    {
        public double HorizontalOffset
        {
            get => (double)GetValue(HorizontalOffsetProperty);
            set => SetValue(HorizontalOffsetProperty, value);
        }

        public bool IsInArea
        {
            get => (bool)GetValue(IsInAreaProperty);
            set => SetValue(IsInAreaProperty, value);
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        /// <summary>
        /// Element whose MouseMove drives positioning and against which the ToolTip is placed;
        /// changing it moves the handler subscription.
        /// </summary>
        public FrameworkElement PlacementTarget
        {
            get => (FrameworkElement)GetValue(PlacementTargetProperty);
            set => SetValue(PlacementTargetProperty, value);
        }

        public ToolTip NewToolTipControl
        {
            get => (ToolTip)GetValue(NewToolTipControlProperty);
            set => SetValue(NewToolTipControlProperty, value);
        }

        public double VerticalOffset
        {
            get => (double)GetValue(VerticalOffsetProperty);
            set => SetValue(VerticalOffsetProperty, value);
        }

        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register("IsOpen", typeof(bool), typeof(MouseMoveNdToolTipBehavior),
                new PropertyMetadata(false, OnIsOpenPropertyChangedCallback));

        public static readonly DependencyProperty IsInAreaProperty =
            DependencyProperty.Register("IsInArea", typeof(bool), typeof(MouseMoveNdToolTipBehavior),
                new PropertyMetadata(false, OnIsInAreaPropertyChangedCallback));

        public static readonly DependencyProperty PlacementTargetProperty =
            DependencyProperty.Register("PlacementTarget", typeof(FrameworkElement), typeof(MouseMoveNdToolTipBehavior),
                new PropertyMetadata(null, OnPlacementTargetChangedCallback));

        public static readonly DependencyProperty HorizontalOffsetProperty =
            DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(MouseMoveNdToolTipBehavior),
                new PropertyMetadata(0d));

        /// <summary>
        /// Optional ToolTip shown and hidden together with the associated element; when it is null,
        /// only the element's Visibility and the offset properties change.
        /// </summary>
        public static readonly DependencyProperty NewToolTipControlProperty =
            DependencyProperty.Register("NewToolTipControl", typeof(ToolTip), typeof(MouseMoveNdToolTipBehavior),
                new PropertyMetadata(null));

        public static readonly DependencyProperty VerticalOffsetProperty =
            DependencyProperty.Register("VerticalOffset", typeof(double), typeof(MouseMoveNdToolTipBehavior),
                new PropertyMetadata(0d));

        /// <summary>
        /// Flag callbacks that fire before attachment find AssociatedObject null and do nothing, so
        /// visibility is applied here once the element is known.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            UpdatePopupVisibility();
        }

        /// <summary>
        /// Handles MouseMove on PlacementTarget, not a preview event on the associated element. The
        /// pointer is measured against the associated element's parent. For example, a pointer at
        /// (200, 150) with an element 40 high gives a VerticalOffset of 80 and a HorizontalOffset
        /// of 210, which is above and to the right of the cursor.
        /// </summary>
        private void AssociatedObjectOnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (AssociatedObject != null)
            {
                var point = Mouse.GetPosition(AssociatedObject.Parent as FrameworkElement);
                VerticalOffset = point.Y - 30 - AssociatedObject.ActualHeight;
                HorizontalOffset = point.X + 10;
                if (NewToolTipControl != null)
                {
                    // When a ToolTip is set, the vertical offset uses the ToolTip's height
                    // instead, and both offsets are copied onto it with relative placement.
                    VerticalOffset = point.Y - 30 - NewToolTipControl.ActualHeight;
                    NewToolTipControl.PlacementTarget = PlacementTarget;
                    NewToolTipControl.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
                    NewToolTipControl.HorizontalOffset = HorizontalOffset;
                    NewToolTipControl.VerticalOffset = VerticalOffset;
                }
            }
        }

        private static void OnIsInAreaPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MouseMoveNdToolTipBehavior mnttb)
            {
                mnttb.UpdatePopupVisibility();
            }
        }

        private static void OnIsOpenPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MouseMoveNdToolTipBehavior mnttb)
            {
                mnttb.UpdatePopupVisibility();
            }
        }

        /// <summary>
        /// Moving the subscription keeps only the current target feeding positions; when the old or
        /// new value is not a FrameworkElement, that half is skipped.
        /// </summary>
        private static void OnPlacementTargetChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MouseMoveNdToolTipBehavior mnttb)
            {
                if (e.OldValue is FrameworkElement oldPlacementTarget)
                {
                    oldPlacementTarget.MouseMove -= mnttb.AssociatedObjectOnPreviewMouseMove;
                }
                if (e.NewValue is FrameworkElement newPlacementTarget)
                {
                    newPlacementTarget.MouseMove += mnttb.AssociatedObjectOnPreviewMouseMove;
                }
            }
        }

        /// <summary>
        /// The element is visible only when IsOpen and IsInArea are both true. Any other
        /// combination collapses the element, so it takes no layout space, and closes the ToolTip.
        /// Nothing happens before attachment.
        /// </summary>
        private void UpdatePopupVisibility()
        {
            if (AssociatedObject != null)
            {
                if (IsOpen && IsInArea)
                {
                    AssociatedObject.SetValue(UIElement.VisibilityProperty, Visibility.Visible);
                    if (NewToolTipControl != null)
                    {
                        NewToolTipControl.IsOpen = true;
                    }
                }
                else
                {
                    AssociatedObject.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    if (NewToolTipControl != null)
                    {
                        NewToolTipControl.IsOpen = false;
                    }
                }
            }
        }
    }
}
