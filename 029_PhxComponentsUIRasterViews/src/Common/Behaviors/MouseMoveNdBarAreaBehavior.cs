/*
 * Tracks the pointer over the Nd bar area and reports only its horizontal position to bindings.
 * Each move writes X relative to the associated element and holds the Y output at -10. It then
 * passes the full point to the DrawingViewViewModelBase in DataContext and, when a ToolTip
 * instance exists as well, moves the tooltip beside the cursor. Enter and leave toggle
 * IsMouseOverNdBarArea. Leaving also resets the view model's row indices and bar hover cell and
 * closes the tooltip.
 */
using Microsoft.Xaml.Behaviors;
using Phx.Components.Data;
using Phx.Components.UI.RasterViews.ViewModels;
using System.Windows;
using System.Windows.Input;
using ToolTip = System.Windows.Controls.ToolTip;

namespace Phx.Components.UI.RasterViews.Common.Behaviors
{
    internal class MouseMoveNdBarAreaBehavior : Behavior<FrameworkElement>
    {
        public Position<int> CurrentMousePositionInVirtualRowColumnIndex_Validated
        {
            get => (Position<int>)GetValue(CurrentMousePositionInVirtualRowColumnIndex_ValidatedProperty);
            set => SetValue(CurrentMousePositionInVirtualRowColumnIndex_ValidatedProperty, value);
        }

        public bool IsMouseOverNdBarArea
        {
            get => (bool)((DependencyObject)this).GetValue(IsMouseOverNdBarAreaProperty);
            set => SetValue(IsMouseOverNdBarAreaProperty, value);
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

        public static readonly DependencyProperty CurrentMousePositionInVirtualRowColumnIndex_ValidatedProperty =
            DependencyProperty.Register("CurrentMousePositionInVirtualRowColumnIndex_Validated", typeof(Position<int>), typeof(MouseMoveNdBarAreaBehavior),
                new PropertyMetadata(default(Position<int>)));

        /// <summary>
        /// True between MouseEnter and MouseLeave; false by default and after leaving.
        /// </summary>
        public static readonly DependencyProperty IsMouseOverNdBarAreaProperty =
            DependencyProperty.Register("IsMouseOverNdBarArea", typeof(bool), typeof(MouseMoveNdBarAreaBehavior),
                new PropertyMetadata(false));

        public static readonly DependencyProperty MousePosRelativeToViewportNdAreaXProperty =
            DependencyProperty.Register("MousePosRelativeToViewportNdAreaX", typeof(double), typeof(MouseMoveNdBarAreaBehavior),
                new PropertyMetadata(0d)
            );

        public static readonly DependencyProperty MousePosRelativeToViewportNdAreaYProperty =
            DependencyProperty.Register("MousePosRelativeToViewportNdAreaY", typeof(double), typeof(MouseMoveNdBarAreaBehavior),
                new PropertyMetadata(0d)
            );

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

        private void AssociatedObjectOnMouseEnter(object sender, MouseEventArgs e)
        {
            IsMouseOverNdBarArea = true;
        }

        /// <summary>
        /// Unlike the Nd area behavior, which keeps the leave point, this handler writes -10 to
        /// both position outputs. Bindings therefore see a fixed negative position outside the
        /// element instead of the last one.
        /// </summary>
        private void AssociatedObjectOnMouseLeave(object sender, MouseEventArgs e)
        {
            if (AssociatedObject.DataContext is DrawingViewViewModelBase viewModel)
            {
                // Resets the row indices to -10 and the bar hover cell to a zero-size Rect; this
                // is skipped if DataContext is another type.
                viewModel.CurrentMousePositionRowIndexTop = -10;
                viewModel.CurrentMousePositionRowIndexBottom = -10;
                viewModel.MouseHoverCellRectNdBarArea = new Rect();
            }

            IsMouseOverNdBarArea = false;
            MousePosRelativeToViewportNdAreaX = -10;
            MousePosRelativeToViewportNdAreaY = -10;

            if (AssociatedObject.ToolTip is ToolTip toolTip)
            {
                toolTip.PlacementTarget = null;
                toolTip.IsOpen = false;
            }
        }

        private void AssociatedObjectOnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Measured against the associated element itself, not a reference ScrollViewer. The Y
            // output is held at -10, while the full point, Y included, still goes to the view
            // model.
            Point relativePosition = e.GetPosition(AssociatedObject);
            MousePosRelativeToViewportNdAreaX = relativePosition.X;
            MousePosRelativeToViewportNdAreaY = -10;

            if (AssociatedObject.DataContext is DrawingViewViewModelBase viewModel)
            {
                viewModel.UpdateCurrentMousePositionPropertiesInNdBarArea(relativePosition);

                // The tooltip moves only while a DrawingViewViewModelBase is the DataContext and
                // the sender is an input element. Offsets are 10 beyond the pointer on both axes;
                // for example, (120, 8) gives 130 and 18.
                if (AssociatedObject.ToolTip is ToolTip toolTip &&
                    sender is IInputElement senderElement)
                {
                    toolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
                    toolTip.HorizontalOffset = e.GetPosition(senderElement).X + 10;
                    toolTip.VerticalOffset = e.GetPosition(senderElement).Y + 10;
                }
            }
        }
    }
}
