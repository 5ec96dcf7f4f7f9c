/*
 * Lets the user reorder jacquard color sequence items by dragging them within the control. A
 * left-button press arms isDragging. A mouse move with the button held then picks the container
 * item whose drag indicator panel is under the pointer. Once the pointer leaves that item, a
 * blocking DoDragDrop starts. While it runs, the drag-enter, drag-over and drop overrides mark the
 * hovered target with a direction and record the drop target. After a Move result, the view
 * model's DropCommand receives the source and the target, and the shared fields are cleared.
 */
namespace Phx.Components.UI.VmControls.Common.JacquardColorSequence
{
    #region Using Directives

    using System.Windows;
    using System.Windows.Controls;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Input;

    using Phx.Components.UI.BasicControls.ActionCommands;
    using Phx.Components.UI.BasicControls.BaseClasses;
    using Phx.Components.UI.BasicControls.Helpers;
    using Phx.Components.UI.BasicControls.Helpers.DragDrop;

    #endregion

    /// <summary>
    ///  Interaction logic for JacquardColorSequenceControl.xaml
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.OrderingRules", "SA1201:ElementsMustAppearInTheCorrectOrder", Justification = "Interaction logic must appear behind UserControl code")]
    public partial class JacquardColorSequenceControl : UserControlBase
    {
        #region Private Properties

        /// <summary>
        /// The container item chosen as the drag source. While it is null, mouse moves keep looking
        /// for one; once it is set, they wait for the pointer to leave it before starting the drag.
        /// </summary>
        private JacquardColorSequenceContainerItem dragContainerItem;

        /// <summary>
        /// The view model carried as the drag data and passed as the source to DropCommand. While
        /// it is null, drag-enter refuses every target.
        /// </summary>
        private JacquardColorSequenceContainerItemViewModel dragItem;

        /// <summary>
        /// Set by OnDrop during the blocking DoDragDrop call and read after that call returns.
        /// </summary>
        private JacquardColorSequenceContainerItemViewModel dropTargetItem;

        /// <summary>
        /// Set by a left-button press and cleared on leave, drop or completion. While it is false,
        /// mouse moves do no drag work.
        /// </summary>
        private bool isDragging;

        /// <summary>
        /// The last item given a drag marker, so ResetDragDropProperties can clear it before a new
        /// one is set.
        /// </summary>
        private JacquardColorSequenceContainerItem oldItem;

        #endregion

        #region Public Properties

        /// <summary>
        /// Read through ViewModel, so DataContext must be a JacquardColorSequenceViewModel or the
        /// cast throws.
        /// </summary>
        private ActionCommand<DropParameter> DropCommand =>
            ViewModel.DropCommand;

        /// <summary>
        /// Gets the view model of the jacquard color sequence.
        /// </summary>
        public JacquardColorSequenceViewModel ViewModel => (JacquardColorSequenceViewModel)DataContext;

        #endregion

        #region Public Functions

        [SuppressMessage("DevDept.Usage", "DDU1014:AvoidUsingEmptyMethod", Justification = "Is a partial method which can be implemented by inheritated classes")]
        public JacquardColorSequenceControl()
        {
            InitializeComponent();
        }


        protected override void OnDragEnter(DragEventArgs e)
        {
            var item = (e.OriginalSource as FrameworkElement).FindVisualParent<JacquardColorSequenceContainerItem>();

            if (item == null || dragItem == null)
            {
                e.Effects = DragDropEffects.None;
                ResetDragDropProperties();
            }
            else
            {
                // Clears the previous target's marker first, because OnDragOver re-enters here on
                // every move.
                ResetDragDropProperties();

                var targetItemViewModel = item.ViewModel;

                var startSortIndex = dragItem.JacquardColorItemRef.SortIndexSequence1;
                var endSortIndex = targetItemViewModel.JacquardColorItemRef.SortIndexSequence1;

                // For example, dragging the item with sort index 2 over the one with index 5 gives
                // Left, and 5 over 2 gives Right. Equal indexes set no marker.
                var direction = startSortIndex < endSortIndex ?
                    ExpandDirection.Left :
                    ExpandDirection.Right;

                if (startSortIndex != endSortIndex)
                {
                    targetItemViewModel.SetDragDrop(direction);
                }

                oldItem = item;
            }
            e.Handled = true;
            base.OnDragEnter(e);
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            ResetDragDropProperties();

            e.Handled = true;

            isDragging = false;
            dragContainerItem = null;
            base.OnDragLeave(e);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            // Reuses the enter logic so the marker follows the pointer as it moves between items.
            OnDragEnter(e);
            base.OnDragOver(e);
        }

        protected override void OnDrop(DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
            var item = (e.OriginalSource as FrameworkElement).FindVisualParent<JacquardColorSequenceContainerItem>();

            if (item != null)
            {
                // Only recorded here; the reorder itself runs in OnMouseMove after DoDragDrop
                // returns Move.
                dropTargetItem = item.ViewModel;
                e.Effects = DragDropEffects.Move;
            }

            ResetDragDropProperties();
            isDragging = false;
            dragContainerItem = null;

            base.OnDrop(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            // Leaving the control drops any pending drag source.
            dragContainerItem = null;
            isDragging = false;
            ResetDragDropProperties();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (!isDragging)
            {
                base.OnMouseMove(e);
                return;
            }

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (dragContainerItem == null)
                {
                    var item = (e.OriginalSource as FrameworkElement).FindVisualParent<JacquardColorSequenceContainerItem>();

                    if (item != null)
                    {
                        var visualChild = item.FindVisualChild<StackPanel>("PART_DnDIndicator");

                        var mousePosition = Mouse.GetPosition(visualChild);

                        // Accepts the press only when the pointer is left of the indicator's right
                        // edge and above its bottom edge, so the drag starts from the indicator
                        // area.
                        if (visualChild.ActualWidth - mousePosition.X > 0 &&
                            visualChild.ActualHeight - mousePosition.Y > 0)
                        {
                            dragContainerItem = item;
                            dragItem = item.ViewModel;
                        }
                    }
                }
                else if (!dragContainerItem.IsMouseOver)
                {
                    // Blocks until the drop ends; in the meantime OnDrop sets dropTargetItem and
                    // the Move effect.
                    if (DragDrop.DoDragDrop(dragContainerItem, dragItem, DragDropEffects.Move)
                        == DragDropEffects.Move)
                    {
                        // Dropping an item on itself runs no command and leaves the drag state as
                        // it is.
                        if (dropTargetItem != null && dragItem != dropTargetItem)
                        {
                            DropCommand.Execute(new DropParameter(dragItem, dropTargetItem));

                            dropTargetItem = null;

                            dragContainerItem = null;
                            dragItem = null;
                            oldItem = null;
                            isDragging = false;
                        }
                    }
                }
            }

            base.OnMouseMove(e);
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // The preview event tunnels to this control before its children see the press, so the
            // flag is set even if a child handles the click.
            isDragging = true;
            base.OnPreviewMouseLeftButtonDown(e);
        }

        #endregion

        #region Private Functions

        private void ResetDragDropProperties()
        {
            // The null-conditional calls make this do nothing when no item has been marked yet.
            oldItem?.ViewModel?.ResetDragDrop();
        }

        #endregion
    }
}
