/*
 * Code-behind for the pattern management control. A context menu opened on a Grid and a left mouse
 * click each tell the PatternManagementViewModel in DataContext to drop group and order selection.
 * The wheel handler scrolls the ScrollViewer itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Pattern.PatternManagement
{
    /// <summary>
    /// Interaction logic for PatternManagementControl.xaml
    /// </summary>
    public partial class PatternManagementControl : UserControlBase
    {
        public PatternManagementControl()
        {
            InitializeComponent();
        }

        private void OnContextMenuOpening( object sender, ContextMenuEventArgs e )
        {
            // Only context menus whose routed source is a Grid clear the selection; other elements
            // leave it as it is.
            var grid = e.Source as Grid;

            if ( grid != null )
            {
                var patternManagementViewModel = DataContext as PatternManagementViewModel;
                if ( patternManagementViewModel != null )
                {
                    patternManagementViewModel.DeactivateGroupSelection();
                    patternManagementViewModel.DeactivateOrderSelection();
                }
            }
        }

        private void OnMouseLeftButtonDown( object sender, MouseButtonEventArgs e )
        {
            var patternManagementViewModel = DataContext as PatternManagementViewModel;
            if ( patternManagementViewModel != null )
            {
                patternManagementViewModel.DeactivateGroupSelection();
                patternManagementViewModel.DeactivateOrderSelection();
            }
        }

        private void ScrollViewer_OnPreviewMouseWheel( object sender, MouseWheelEventArgs e )
        {
            var sv = (ScrollViewer) sender;
            // This uses integer division, so a wheel notch with Delta 120 moves the offset up by
            // 24 and Delta -120 moves it down by 24. Setting Handled stops the ScrollViewer's own
            // scrolling.
            sv.ScrollToVerticalOffset( sv.VerticalOffset - e.Delta / 5 );
            e.Handled = true;
        }
    }
}
