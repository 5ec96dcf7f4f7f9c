/*
 * Wraps one stitch density table item for a selector list and adds the flags that mark an entry as
 * the default, empty or create-new choice. The wrapper subscribes to the wrapped item's
 * ItemChanged event when the item is assigned. It passes on only Description changes as its own
 * PropertyChanged, so bound text updates when a table row is renamed. Cleanup must be called
 * before the wrapper is dropped, so that the table item no longer holds the handler.
 */
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using static Phx.Components.UI.BasicControls.Helpers.Property;
using Phx.Components.UI.VmControls.Common;
using

Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;

namespace Phx.Components.UI.VmControls.Common.StitchDensitySelector
{
    /// <summary>
    /// Value carries the key that identifies the entry. The three flags let one list hold the real
    /// rows beside the special choices, and the owner sets those flags after construction.
    /// </summary>
    public class StitchDensityItemWrapperViewModel : BindingBase, ICleanup
    {
        //=====================================================================
        #region private field
        //=====================================================================
        private ITableItemStitchDensityViewModel tableItemStitchDensityViewModel;
        private bool isDefaultValue;
        private bool isEmptyValue;
        private bool isCreateNewValue;
        /// <summary>
        /// The key is stored separately from the table item, so an owner can give a special entry a
        /// key that differs from its item's Key.
        /// </summary>
        private Key16 value;
        #endregion

        //=====================================================================
        #region ctor
        //=====================================================================
        public StitchDensityItemWrapperViewModel(ITableItemStitchDensityViewModel tableItemStitchDensityViewModel)
        {
            // The wrapped item is assigned through the private setter so that the ItemChanged
            // handler is attached. With a null item nothing is subscribed, Value keeps its
            // default, and Description returns an empty string.
            this.TableItemStitchDensityViewModel = tableItemStitchDensityViewModel;
            if (TableItemStitchDensityViewModel is not null)
            {
                this.Value = TableItemStitchDensityViewModel.Key;
                // Both flags already start as false, so these assignments raise no PropertyChanged
                // here. They only make the starting state explicit.
                this.IsCreateNewValue = false;
                this.IsEmptyValue = false;
            }
        }
        #endregion

        //=====================================================================
        #region public property
        //=====================================================================
        public string Description
        {
            get
            {
                // The create-new text comes from the translation table and takes priority over any
                // wrapped item's description.
                if (IsCreateNewValue)
                {
                    return this.Translation["StitchDensitySelector_Description_CreateNewStitchDensity"].ToString();
                }
                // Without a wrapped item, or when the item has no description, the result is
                // string.Empty, so a binding never receives null.
                return TableItemStitchDensityViewModel?.Description ?? string.Empty;
            }
        }
        public bool IsDefaultValue { get => isDefaultValue; set { if (isDefaultValue != value) { this.isDefaultValue = value; OnAutoPropertyChanged(); } } }
        public bool IsEmptyValue { get => isEmptyValue; set { if (isEmptyValue != value) { this.isEmptyValue = value; OnAutoPropertyChanged(); } } }
        public bool IsCreateNewValue { get => isCreateNewValue; set { if (isCreateNewValue != value) { this.isCreateNewValue = value; OnAutoPropertyChanged(); } } }
        public ITableItemStitchDensityViewModel TableItemStitchDensityViewModel
        {
            get => tableItemStitchDensityViewModel;
            private set
            {
                // Assigning the same instance again does nothing, so the handler is never attached
                // twice to one item.
                if (!ReferenceEquals(TableItemStitchDensityViewModel, value))
                {
                    if (tableItemStitchDensityViewModel is not null)
                    {
                        // The handler is taken off the old item before the field changes.
                        // Otherwise the old item would keep raising Description changes into this
                        // wrapper.
                        TableItemStitchDensityViewModel.ItemChanged -= OnTableItemStitchDensityViewModelItemChanged;
                    }
                    tableItemStitchDensityViewModel = value;
                    if (tableItemStitchDensityViewModel is not null)
                    {
                        TableItemStitchDensityViewModel.ItemChanged += OnTableItemStitchDensityViewModelItemChanged;
                    }
                    OnAutoPropertyChanged();
                }
            }
        }

        public Key16 Value
        {
            get => value;
            set
            {
                // Only the Key member is compared. A new Key16 with an equal Key is not stored and
                // raises no notification.
                if (this.value.Key != value.Key)
                {
                    this.value = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        #endregion

        //=====================================================================
        #region public method - ICleanup Implementation
        //=====================================================================
        public void Cleanup()
        {
            if (tableItemStitchDensityViewModel is not null)
            {
                TableItemStitchDensityViewModel.ItemChanged -= OnTableItemStitchDensityViewModelItemChanged;
            }
        }
        #endregion

        //=====================================================================
        #region private method - event
        //=====================================================================
        private void OnTableItemStitchDensityViewModelItemChanged(object? sender, EventArgs<Data.PatternData.Tables.TableItemRefStitchDensityProperties> e)
        {
            // Changes to any other table item property are ignored. Only Description is shown by
            // this wrapper.
            if (e.Argument == Data.PatternData.Tables.TableItemRefStitchDensityProperties.Description)
            {
                OnPropertyChanged(() => Description);
            }
        }
        #endregion
    }
}
