/*
 * Tracks the pointer over the Cd area of a raster view. Entering and leaving the element toggle
 * IsMouseOverCdArea. Each preview mouse move passes the position, measured from the element that
 * raised the event, to the view model in DataContext, and moves the element's ToolTip so it
 * follows the cursor. The behavior keeps no state beyond its dependency properties, which bindings
 * read. Handlers are hooked in OnAttached and unhooked in OnDetaching, so nothing here runs until
 * the behavior is attached. When DataContext is not a DrawingViewViewModelBase, only the flag, the
 * Y output and the tooltip change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using Phx.Components.UI.RasterViews.ViewModels;

namespace Phx.Components.UI.RasterViews.Common.Behaviors
{
    internal class MouseMoveCdAreaBehavior : Behavior<FrameworkElement>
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

        public bool IsMouseOverCdArea
        {
            get => (bool)GetValue(IsMouseOverCdAreaProperty);
            set => SetValue(IsMouseOverCdAreaProperty, value);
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
            DependencyProperty.Register("CurrentMousePositionRowIndexBottom", typeof(double), typeof(MouseMoveCdAreaBehavior),
                new PropertyMetadata(0d));

        public static readonly DependencyProperty CurrentMousePositionRowIndexTopProperty =
            DependencyProperty.Register("CurrentMousePositionRowIndexTop", typeof(double), typeof(MouseMoveCdAreaBehavior),
                new PropertyMetadata(0d));

        /// <summary>
        /// Set true on MouseEnter and false on MouseLeave; it defaults to false, so it reads false
        /// until the first enter after attaching.
        /// </summary>
        public static readonly DependencyProperty IsMouseOverCdAreaProperty =
            DependencyProperty.Register("IsMouseOverCdArea", typeof(bool), typeof(MouseMoveCdAreaBehavior),
                new PropertyMetadata(false));

        public static readonly DependencyProperty MousePosRelativeToViewportNdAreaXProperty =
            DependencyProperty.Register("MousePosRelativeToViewportNdAreaX", typeof(double), typeof(MouseMoveCdAreaBehavior),
                new PropertyMetadata(0d)
            );

        public static readonly DependencyProperty MousePosRelativeToViewportNdAreaYProperty =
            DependencyProperty.Register("MousePosRelativeToViewportNdAreaY", typeof(double), typeof(MouseMoveCdAreaBehavior),
                new PropertyMetadata(0d)
            );

        /// <summary>
        /// PreviewMouseMove is a tunnelling event, so this handler runs before child elements see
        /// the move. The matching removals in OnDetaching stop the element from holding these
        /// handlers after detach.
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
            AssociatedObject.PreviewMouseMove -= AssociatedObjectOnPreviewMouseMove;
            AssociatedObject.MouseLeave -= AssociatedObjectOnMouseLeave;
            AssociatedObject.MouseEnter -= AssociatedObjectOnMouseEnter;
        }

        private void AssociatedObjectOnMouseEnter(object sender, MouseEventArgs e)
        {
            IsMouseOverCdArea = true;
        }

        private void AssociatedObjectOnMouseLeave(object sender, MouseEventArgs e)
        {
            // Clears the hover cell to a zero-size Rect at the origin so the view stops marking a
            // hovered Cd cell; this is skipped when DataContext is another type.
            if (AssociatedObject.DataContext is DrawingViewViewModelBase viewModel)
            {
                viewModel.MouseHoverCellRectCdArea = new Rect();
            }

            IsMouseOverCdArea = false;
        }

        private void AssociatedObjectOnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // For handlers attached to the associated element, sender is that element, so the
            // point is in its own coordinates.
            Point relativePosition = e.GetPosition(sender as UIElement);
            MousePosRelativeToViewportNdAreaY = relativePosition.Y;

            if (AssociatedObject.DataContext is DrawingViewViewModelBase viewModel)
            {
                viewModel.UpdateCurrentMousePositionPropertiesInCdArea(relativePosition);

                // A pattern view also forwards the same point to the view model held in
                // PatternViewViewModel_Right, if there is one, so both update their Cd-area mouse
                // state from one move.
                if (viewModel is PatternViewViewModel pvvm)
                {
                    pvvm.PatternViewViewModel_Right?.UpdateCurrentMousePositionPropertiesInCdArea(relativePosition);
                }
            }

            // Relative placement measures offsets from the sender's top-left corner. For example,
            // a pointer at (50, 80) gives offsets of 60 and 70, which puts the tooltip 10 units
            // right of and 10 units above the cursor.
            if (AssociatedObject.ToolTip is ToolTip toolTip)
            {
                toolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
                toolTip.PlacementTarget = sender as UIElement;
                toolTip.HorizontalOffset = Mouse.GetPosition(sender as UIElement).X + 10;
                toolTip.VerticalOffset = Mouse.GetPosition(sender as UIElement).Y - 10;
            }
        }
    }
}
