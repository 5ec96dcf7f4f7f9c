/*
 * Forwards drag-enter, drag-over and drop on a KnittingActionComboBoxView to
 * DropKnittingActionHelper, using the view's DataContext as the drop handler. The tunneling
 * Preview events run before the control's own bubbling handlers. OnDetaching removes exactly the
 * handlers that OnAttached added. In breadcrumb mode, or when the DataContext is not a
 * KnittingActionComboBoxViewModel, the events pass through untouched.
 */
namespace Phx.Components.UI.VmControls.Common.KnittingActionSelector.DragDrop
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Xaml.Behaviors;
    using Phx.Components.UI.VmControls.Common.KnittingActionSelector.ComboBox;

    /// <summary>
    /// WPF-Behavior für eine <see cref="KnittingActionComboBoxView"/>.
    /// </summary>
    public class DropKnittingActionComboBoxBehavior : Behavior<KnittingActionComboBoxView>
    {
        /// <inheritdoc/>
        protected override void OnAttached()
        {
            base.OnAttached();

            // Enter and over share one handler, so the allowed effect is known as soon as the
            // cursor enters, not only after the next move.
            this.AssociatedObject.PreviewDragEnter += this.DragOver;
            this.AssociatedObject.PreviewDragOver += this.DragOver;
            this.AssociatedObject.PreviewDrop += this.OnDrop;
        }

        /// <inheritdoc/>
        protected override void OnDetaching()
        {
            this.AssociatedObject.PreviewDragEnter -= this.DragOver;
            this.AssociatedObject.PreviewDragOver -= this.DragOver;
            this.AssociatedObject.PreviewDrop -= this.OnDrop;

            base.OnDetaching();
        }

        private void DragOver(object sender, DragEventArgs e)
        {
            // Returning here leaves Effects and Handled as they came, so the helper has no say in
            // this drop.
            if (this.AssociatedObject.WorkWithBreadcrumb)
            {
                return;
            }

            if (this.AssociatedObject.DataContext is not KnittingActionComboBoxViewModel knittingActionViewModelBase)
            {
                return;
            }

            DropKnittingActionHelper.DragOver(knittingActionViewModelBase, e);
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            if (this.AssociatedObject.WorkWithBreadcrumb)
            {
                return;
            }

            if (this.AssociatedObject.DataContext is not KnittingActionComboBoxViewModel knittingActionViewModelBase)
            {
                return;
            }

            DropKnittingActionHelper.OnDrop(knittingActionViewModelBase, e);
        }
    }
}
