using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorSchemaRef;
using Phx.Components.UI.BasicControls.BaseClasses;
using System.Windows;

namespace Phx.Components.UI.VmControls.Common.ColorCombination.Helper
{
    /// <summary>
    /// Not combinable items view model.
    /// </summary>
    public class NotCombinableItemViewModel : BindingBase
    {
        /// <summary>
        /// Set only while the state is loaded from the selected color, so the IsNotCombinable
        /// setter changes the view without writing back to the parent.
        /// </summary>
        bool isEditable;
        bool isNotCombinable;
        bool isUpdating;

        /// <summary>
        /// Constructor.
        /// </summary>
        public NotCombinableItemViewModel(ITableItemColorSchemaViewModel tableItemColorSchemaViewModel, YarnSchemaControlViewModel parentViewModel)
        {
            TableItemColorSchemaViewModel = tableItemColorSchemaViewModel;
            ParentViewModel = parentViewModel;
            IsEditable      = true;
        }

        /// <summary>
        /// Returns whether the color is editable.
        /// </summary>
        public bool IsEditable
        {
            get => isEditable;
            private set
            {
                // Compares with the current value so the change notice is raised only on a real
                // change.
                if (IsEditable != value)
                {
                    isEditable = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the color can be combined with the current selected color.
        /// </summary>
        public bool IsNotCombinable
        {
            get => isNotCombinable;
            set
            {
                if (IsNotCombinable != value)
                {
                    isNotCombinable = value;

                    // The field is set before the parent is told, so the parent sees the new state
                    // if it reads this item back.
                    if(value)
                        AddNotCombinableColor();
                    else
                        RemoveNotCombinableColor();

                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Returns the parent view model.
        /// </summary>
        public YarnSchemaControlViewModel ParentViewModel { get; }

        /// <summary>
        /// Returns the schema color schema view model of the current selected color.
        /// </summary>
        public ITableItemColorSchemaViewModel SelectedItemColorSchemaViewModel { get; private set; }

        /// <summary>
        /// Returns the table item color schema view model of this class.
        /// </summary>
        public ITableItemColorSchemaViewModel TableItemColorSchemaViewModel { get; }

        /// <summary>
        /// Handles the mous handler.
        /// </summary>
        public void OnMouseDownHandler()
        {
            // Reads the field, not the property; a color cannot be marked against itself because
            // IsEditable is false for the selected color.
            if(isEditable)
                IsNotCombinable = !IsNotCombinable;
        }

        /// <summary>
        /// Updates the current selected color from the parent view model because this color may has been changed.
        /// </summary>
        /// <param name="tableItemColorSchemaViewModel">Table item color schema view model.</param>
        public void UpdateSelectedItemSchemaViewModel(ITableItemColorSchemaViewModel tableItemColorSchemaViewModel)
        {
            // A null selection leaves the previous selection, editability and state unchanged.
            if (tableItemColorSchemaViewModel != null)
            {
                SelectedItemColorSchemaViewModel = tableItemColorSchemaViewModel;
                // Reference comparison: the row for the selected color itself is locked so it can
                // never be marked as not combinable with itself.
                IsEditable = !(SelectedItemColorSchemaViewModel == TableItemColorSchemaViewModel);

                // The flag must stay set around this assignment; without it, loading the state
                // would add or remove the color at the parent as if the user had clicked.
                isUpdating = true;
                IsNotCombinable = SelectedItemColorSchemaViewModel.NotCombinableItems.Contains(TableItemColorSchemaViewModel);
                isUpdating = false;
            }
        }

        /// <summary>
        /// Adds this color at the parent view model to the color schema is not combinable with the current selected color schema.
        /// </summary>
        void AddNotCombinableColor()
        {
            // Skipped while loading from the selected color, so only user changes reach the
            // parent.
            if (!isUpdating)
                ParentViewModel.AddNotCombinableColor(TableItemColorSchemaViewModel);
        }

        /// <summary>
        /// Removes this color at the parent view model from the color schema is not combinable with the current selected color schema.
        /// </summary>
        void RemoveNotCombinableColor()
        {
            if (!isUpdating)
                ParentViewModel.RemoveNotCombinableColor(TableItemColorSchemaViewModel);
        }
    }
}
