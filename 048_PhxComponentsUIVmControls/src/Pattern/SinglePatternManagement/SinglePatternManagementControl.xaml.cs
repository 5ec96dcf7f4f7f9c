/*
 * Code-behind for a pattern management control whose right-click handler clears the parent view
 * model's selection, unless Ctrl is held, the clicked element is not bound to an
 * OrderWrapperViewModel, or several single patterns are selected.
 */
using System.Windows;
using System.Windows.Input;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Pattern.SinglePatternManagement
{
    /// <summary>
    /// Interaction logic for SinglePatternManagementControl.xaml
    /// </summary>
    public partial class SinglePatternManagementControl : UserControlBase
    {
        public SinglePatternManagementControl()
        {
            InitializeComponent();
        }

        private void ItemsHost_OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Either Ctrl key counts, and holding one leaves the selection unchanged.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                return;
            }

            // The `as` cast gives null for any other data context, which the next check turns into
            // an early return.
            var orderWrapperViewModel = ((FrameworkElement)sender).DataContext as OrderWrapperViewModel;
            if (orderWrapperViewModel == null || orderWrapperViewModel.ParentViewModel.MultipleSinglePatternsSelected)
            {
                return;
            }

            orderWrapperViewModel.ParentViewModel.SetIsUnselected();
        }
    }
}
