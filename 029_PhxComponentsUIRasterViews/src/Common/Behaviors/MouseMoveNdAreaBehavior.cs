/*
 * Tracks the pointer over the Nd area of a raster view and reports its position measured against a
 * separate reference ScrollViewer, not against the element that raised the event. Enter and leave
 * toggle IsMouseOverNdArea. Each preview mouse move writes the X and Y outputs, hands the point to
 * the DrawingViewViewModelBase in DataContext, and moves the tooltip. Leaving resets the view
 * model's hover state and closes the tooltip. The move and leave handlers are virtual and
 * SetToolTipOffset is protected, so derived behaviors can change the view-model update and keep
 * the rest.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using Phx.Components.UI.RasterViews.ViewModels;

namespace Phx.Components.UI.RasterViews.Common.Behaviors
{
    internal class MouseMoveNdAreaBehavior : Behavior<FrameworkElement>
    {
        public double CurrentMousePositionRowIndexBottom
        {
            get => (double)GetValue(CurrentMousePositionRowIndexBottomProperty);
            set => SetValue(CurrentMousePositionRowIndexBottomProperty, value);
        }

        public double CurrentMousePositionRowIndexTop
        {
            get => (double)GetValue(CurrentMousePositionRowIndexTopProperty);
            set => SetValue(CurrentMousePositionRowIndexTopProperty, value);
        }

        public bool IsMouseOverNdArea
        {
            get => (bool)GetValue(IsMouseOverNdAreaProperty);
            set => SetValue(IsMouseOverNdAreaProperty, value);
        }

        public double MousePosRelativeToViewportNdAreaX
        {
            get => (double)GetValue(MousePosRelativeToViewportNdAreaXProperty);
            set => SetValue(MousePosRelativeToViewportNdAreaXProperty, value);
        }

        public double MousePosRelativeToViewportNdAreaY
        {
            get => (double)GetValue(MousePosRelativeToViewportNdAreaYProperty);
            set => SetValue(MousePosRelativeToViewportNdAreaYProperty, value);
        }

        public static readonly DependencyProperty CurrentMousePositionRowIndexBottomProperty =
            DependencyProperty.Register("CurrentMousePositionRowIndexBottom", typeof(double), typeof(MouseMoveNdAreaBehavior),
                new PropertyMetadata(0d));

        public static readonly DependencyProperty CurrentMousePositionRowIndexTopProperty =
            DependencyProperty.Register("CurrentMousePositionRowIndexTop", typeof(double), typeof(MouseMoveNdAreaBehavior),
                new PropertyMetadata(0d));

        public static readonly DependencyProperty IsMouseOverNdAreaProperty =
            DependencyProperty.Register("IsMouseOverNdArea", typeof(bool), typeof(MouseMoveNdAreaBehavior),
                new PropertyMetadata(false));

        public static readonly DependencyProperty MousePosRelativeToViewportNdAreaXProperty =
            DependencyProperty.Register("MousePosRelativeToViewportNdAreaX", typeof(double), typeof(MouseMoveNdAreaBehavior),
                new PropertyMetadata(0d)
            );

        public static readonly DependencyProperty MousePosRelativeToViewportNdAreaYProperty =
            DependencyProperty.Register("MousePosRelativeToViewportNdAreaY", typeof(double), typeof(MouseMoveNdAreaBehavior),
                new PropertyMetadata(0d)
            );

        /// <summary>
        /// The ScrollViewer that mouse positions are measured against, so X and Y stay in its
        /// coordinates; it defaults to null.
        /// </summary>
        public static readonly DependencyProperty ViewportReferencePositionElementProperty =
            DependencyProperty.Register("ViewportReferencePositionElement", typeof(ScrollViewer), typeof(MouseMoveNdAreaBehavior),
                new PropertyMetadata(null)
            );

        public ScrollViewer ViewportReferencePositionElement
        {
            get => GetValue(ViewportReferencePositionElementProperty) as ScrollViewer;
            set => SetValue(ViewportReferencePositionElementProperty, value);
        }

        /// <summary>
        /// Reports the point where the pointer left, not a placeholder, so bound consumers keep the
        /// last real position.
        /// </summary>
        protected virtual void AssociatedObjectOnMouseLeave(object sender, MouseEventArgs e)
        {
            Point relativePosition = e.GetPosition(ViewportReferencePositionElement);
            if (AssociatedObject.DataContext is DrawingViewViewModelBase viewModel)
            {
                // Row indices are set to -10, a negative value, and the hover cell to a zero-size
                // Rect, so the view shows no hovered row or cell after the pointer leaves.
                viewModel.CurrentMousePositionRowIndexTop = -10;
                viewModel.CurrentMousePositionRowIndexBottom = -10;
                viewModel.MouseHoverCellRectNdArea = new Rect();
            }

            MousePosRelativeToViewportNdAreaX = relativePosition.X;
            MousePosRelativeToViewportNdAreaY = relativePosition.Y;

            IsMouseOverNdArea = false;

            // Clearing PlacementTarget and closing the tooltip stops it from staying open over the
            // area once the pointer is gone.
            if (AssociatedObject.ToolTip is ToolTip toolTip)
            {
                toolTip.PlacementTarget = null;
                toolTip.IsOpen = false;
            }
        }

        /// <summary>
        /// MouseMoveNdSearchAreaBehavior overrides this handler without calling it, so logic added
        /// here does not reach that subclass unless it is added there too.
        /// </summary>
        protected virtual void AssociatedObjectOnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point relativePosition = e.GetPosition(ViewportReferencePositionElement);
            MousePosRelativeToViewportNdAreaX = relativePosition.X;
            MousePosRelativeToViewportNdAreaY = relativePosition.Y;

            if (AssociatedObject.DataContext is DrawingViewViewModelBase viewModel)
            {
                viewModel.UpdateCurrentMousePositionPropertiesInNdArea(relativePosition);
            }

            SetToolTipOffset(sender, e);
        }

        /// <summary>
        /// Delegates made from virtual method groups bind to the most-derived override, so
        /// subclasses get their own handlers through these same subscriptions.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseMove += AssociatedObjectOnPreviewMouseMove;
            AssociatedObject.MouseLeave += AssociatedObjectOnMouseLeave;
            AssociatedObject.MouseEnter += AssociatedObjectOnMouseEnter;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseEnter -= AssociatedObjectOnMouseEnter;
            AssociatedObject.PreviewMouseMove -= AssociatedObjectOnPreviewMouseMove;
            AssociatedObject.MouseLeave -= AssociatedObjectOnMouseLeave;
        }

        /// <summary>
        /// Shared by this class and its subclasses. It places the tooltip 10 units right of and 10
        /// units below the pointer, measured from the sender; for example, a pointer at (40, 25)
        /// gives offsets of 50 and 35. It does nothing when the element's ToolTip is not a ToolTip
        /// instance, and it returns early when the sender is not an IInputElement.
        /// </summary>
        protected void SetToolTipOffset(object sender, MouseEventArgs e)
        {
            if (AssociatedObject.ToolTip is ToolTip toolTip)
            {
                if (sender is not IInputElement senderElement)
                {
                    return;
                }
                toolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
                toolTip.HorizontalOffset = e.GetPosition(senderElement).X + 10;
                toolTip.VerticalOffset = e.GetPosition(senderElement).Y+ 10;
            }
        }

        private void AssociatedObjectOnMouseEnter(object sender, MouseEventArgs e)
        {
            IsMouseOverNdArea = true;
        }
    }
}
