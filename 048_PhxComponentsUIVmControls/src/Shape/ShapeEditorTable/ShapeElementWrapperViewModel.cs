using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;

namespace Phx.Components.UI.VmControls.Shape.ShapeEditorTable
{
    /// <summary>
    /// View model for wrapping class IShapeElementDataViewModel for easier binding.
    /// </summary>
    public class ShapeElementWrapperViewModel : BindingBase
    {
        private bool isSelected;
        private bool isInRenamingMode;

        /// <summary>
        /// Initializes a new instance of <see cref="ShapeElementWrapperViewModel"/>.
        /// </summary>
        /// <param name="parentViewModel">Reference to the parent view model, in this case <see cref="ShapeEditorTableViewModelBase"/></param>
        /// <param name="shapeElementDataViewModel">view model containing the data to wrap</param>
        public ShapeElementWrapperViewModel(ShapeEditorTableViewModelBase parentViewModel, IShapeElementDataViewModel shapeElementDataViewModel)
        {
            // Both references are kept for the lifetime of the wrapper; IsSelected depends on
            // ParentViewModel being non-null.
            this.ParentViewModel = parentViewModel;
            this.ShapeElementDataViewModel = shapeElementDataViewModel;
        }

        /// <summary>
        /// Signals the view as listening to a double click that this view model is in renaming mode.
        /// </summary>
        public bool IsInRenamingMode
        {
            get
            {
                return this.isInRenamingMode;
            }

            set
            {
                if (this.IsInRenamingMode != value)
                {
                    this.isInRenamingMode = value;
                    this.OnAutoPropertyChanged(nameof(IsInRenamingMode));
                }
            }
        }

        /// <summary>
        /// Signals the view as listening to an event to select this view model.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }

            set
            {
                // Unlike IsInRenamingMode, this setter always stores and raises change, even when
                // the value is unchanged. Only a true value pushes the wrapped data to the parent;
                // setting false leaves the parent's selection as it is.
                this.isSelected = value;

                if (value)
                {
                    // The parent tracks the data view model, not the wrapper, so bindings on the
                    // parent see the underlying element.
                    this.ParentViewModel.SelectedShapeElementDataViewModel = this.ShapeElementDataViewModel;
                }

                this.OnAutoPropertyChanged(nameof(this.IsSelected));
            }
        }

        /// <summary>
        /// Gets the reference to the parent <see cref="ShapeEditorTableViewModelBase"/>
        /// </summary>
        public ShapeEditorTableViewModelBase ParentViewModel { get; }

        /// <summary>
        /// Gets the wrapped view model containing the data.
        /// </summary>
        public IShapeElementDataViewModel ShapeElementDataViewModel { get; }

        /// <summary>
        /// Sets the underlying <see cref="IsSelected"/> field.
        /// Used in synchronization between <c>ShapeEditorTableControlBase</c> and the view model.
        /// </summary>
        /// <param name="value">The boolean value to assign to the underlying field.</param>
        public void SetIsSelected(bool value)
        {
            // Writes the field directly so that syncing from the control does not push the
            // selection back into the parent view model, which would re-trigger selection
            // handling.
            this.isSelected = value;
            this.OnPropertyChanged(() => this.IsSelected);
        }
    }
}
