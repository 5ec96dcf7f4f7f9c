/*
 * Code-behind for a user control that lists comment items in three list views for pins, text and
 * images. Each list's lost-focus handler clears that list's selection, so no item stays selected
 * after focus leaves the list. The handlers do not depend on each other.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System.Windows;
using System.Windows.Controls;
// using CommentViewModel = Phx.Components.ViewModelFactory.Base.ICommentViewModel; (other version: no such interface here; nothing in this file uses the alias)
using CommentLineViewModel = Phx.Components.ViewModelFactory.Base.ICommentItemTextViewModel;


namespace Phx.Components.UI.VmControls.Pattern.Comment
{
    public partial class CommentControlView : UserControlBase
    {
        public CommentControlView()
        {
            this.InitializeComponent();
        }
        private void ListViewPin_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // The type test means only a selected item of this list's own kind is cleared; a null
            // or differently typed SelectedValue is left alone. LostFocus bubbles in WPF, so this
            // can also run when an element inside the list loses focus.
            if (this.ListViewPin.SelectedValue is ICommentItemPinViewModel)
            {
                this.ListViewPin.SelectedValue = null;
            }
        }

        private void ListViewText_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (this.ListViewText.SelectedValue is ICommentItemTextViewModel)
            {
                this.ListViewText.SelectedValue = null;
            }
        }
        private void ListViewImage_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (this.ListViewImage.SelectedValue is ICommentItemImageViewModel)
            {
                this.ListViewImage.SelectedValue = null;
            }
        }
    }
}
