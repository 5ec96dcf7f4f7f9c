/*
 * Code-behind for the group management control; a right-click without Ctrl on an item whose data
 * context is a group wrapper clears the parent's selection, unless several single patterns are
 * selected.
 */
using System.Windows;
using System.Windows.Input;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Pattern.SinglePatternGroupManagement
{
    /// <summary>
    /// Interaction logic for SinglePatternGroupManagementControl.xaml
    /// </summary>
    public partial class SinglePatternGroupManagementControl : UserControlBase
    {
        public SinglePatternGroupManagementControl()
        {
            InitializeComponent();
        }

        private void ItemsHost_OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Holding either Ctrl key keeps the current selection on a right-click.
            if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (sender is FrameworkElement { DataContext: GroupWrapperViewModel groupWrapperViewModel } && !groupWrapperViewModel.ParentViewModel.MultipleSinglePatternsSelected)
                    groupWrapperViewModel.ParentViewModel.SetIsUnselected();
            }
        }
    }
}
