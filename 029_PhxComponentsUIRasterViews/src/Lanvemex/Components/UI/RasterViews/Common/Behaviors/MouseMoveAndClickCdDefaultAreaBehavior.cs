/*
 * Tracks the pointer over the CD area of a raster view. Entering and leaving the element flips
 * IsMouseOverCdArea. Each preview move asks the raster image which cell is under the pointer,
 * stores its rectangle and data kind in the view model, sets the tooltip text, and moves the
 * tooltip next to the pointer. A double left click toggles the header lock for the data kind last
 * stored by those moves, so the click depends on the move handler having run first.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Phx.Components.Native;
using Phx.Components.UI.RasterViews.ViewModels;
using static Phx.Components.ViewModelFactory.ViewModel;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Microsoft.Xaml.Behaviors;

namespace Phx.Components.UI.RasterViews.Common.Behaviors
{
    internal class MouseMoveAndClickCdDefaultAreaBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty IsMouseOverCdAreaProperty =
            DependencyProperty.Register("IsMouseOverCdArea",
                typeof(bool), typeof(MouseMoveAndClickCdDefaultAreaBehavior), new PropertyMetadata(false));

        public bool IsMouseOverCdArea
        {
            get { return (bool)GetValue(IsMouseOverCdAreaProperty); }
            set { SetValue(IsMouseOverCdAreaProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseMove += AssociatedObjectOnPreviewMouseMove;
            AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObjectOnMouseLeftButtonDown;
            AssociatedObject.MouseLeave += AssociatedObjectOnMouseLeave;
            AssociatedObject.MouseEnter += AssociatedObjectOnMouseEnter;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseMove -= AssociatedObjectOnPreviewMouseMove;
            AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObjectOnMouseLeftButtonDown;
            AssociatedObject.MouseLeave -= AssociatedObjectOnMouseLeave;
            AssociatedObject.MouseEnter -= AssociatedObjectOnMouseEnter;
        }

        private void AssociatedObjectOnMouseEnter(object sender, MouseEventArgs e)
        {
            IsMouseOverCdArea = true;
        }

        private void AssociatedObjectOnMouseLeave(object sender, MouseEventArgs e)
        {
            IsMouseOverCdArea = false;
        }

        /// <summary>
        /// The move handler reads a RasterViewViewModel data context, but this handler needs a
        /// DrawingViewViewModelBase. Clicks over any other data context are ignored.
        /// </summary>
        private void AssociatedObjectOnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var dataContext = AssociatedObject.DataContext as DrawingViewViewModelBase;
            if (dataContext != null)
            {
                // Only the second press of a double click toggles the lock. Single presses and
                // ClickCount values other than 2 do nothing.
                if (e.ClickCount == 2)
                {
                    dataContext.CdHeaderManagementViewModel.ToggleCdHeaderItemLock(dataContext.CurrentRasterImageControlDataKindUnderMouse);
                }
            }
        }

        private void AssociatedObjectOnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            var viewModel = AssociatedObject.DataContext as RasterViewViewModel;
            if (viewModel != null)
            {
                Point position = e.GetPosition(AssociatedObject);
                // Coordinates are cut down to whole pixels, so (12.7, 30.2) is looked up as (12,
                // 30). Only the rectangle and data kind of the result are used.
                var (rect, dataKind, _, _) = viewModel.RasterImage.GetCdAreaInfoAtMousePosition((int)position.X, (int)position.Y);
                // An empty rect means there is no cell at that point. The hover rect is reset to a
                // zero-size rect, and the data kind under the mouse keeps its previous value.
                if (rect == Rect.Empty)
                {
                    viewModel.MouseHoverCellRectCdArea = new Rect();
                    viewModel.ToolTipText = "Invalid CdArea position";
                }
                else
                {
                    viewModel.MouseHoverCellRectCdArea = rect;
                    viewModel.CurrentRasterImageControlDataKindUnderMouse = dataKind;

                    // The display text comes from the factory's list of data kinds. If no entry
                    // matches, the tooltip keeps whatever text it had before.
                    var previewKind =
                        Factory.GetRasterImageControlDataKindViewModel()
                            .Items.FirstOrDefault(itm => itm.Value == dataKind);
                    if (previewKind != null)
                        viewModel.ToolTipText = previewKind.DisplayText;
                }

                // Positioning applies only when the element's ToolTip is a ToolTip object. A plain
                // string tooltip is left where it is.
                var toolTip = AssociatedObject.ToolTip as ToolTip;
                if (toolTip != null)
                {
                    var source = sender as IInputElement;
                    if (source != null)
                    {
                        // With relative placement, the offsets count from the target's top-left
                        // corner. A pointer at (40,25) puts the tooltip at (50,35), just below and
                        // to the right.
                        toolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative; 
                        toolTip.HorizontalOffset = e.GetPosition(source).X + 10;
                        toolTip.VerticalOffset = e.GetPosition(source).Y + 10;
                    }
                }
            }
        }
    }
}
