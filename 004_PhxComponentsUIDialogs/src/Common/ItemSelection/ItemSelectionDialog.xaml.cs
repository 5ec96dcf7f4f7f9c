/*
 * A selection dialog whose description, selectable dictionary and selection mode pass straight
 * through to a view model created with the window. The selection is read back from the list box
 * itself rather than from the view model. SelectedItems gives a snapshot and GetSelectedItem a
 * typed view of the single selection.
 */
using System.Collections;
using System.Linq;
using System.Windows.Controls;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.Dialogs.Common.ItemSelection
{
    /// <summary>
    /// Picks entries of a list (declared nowhere; written from its callers, the yarn carrier
    /// detail views' "add carriers" command): the keys of SelectableItems are listed and the
    /// picked keys are the selection, which the caller takes when the dialog was closed with OK.
    /// </summary>
    public partial class ItemSelectionDialog : DialogBase, IItemSelectionDialog
    {
        /// <summary>
        /// Created with the dialog and never replaced, so the pass-through properties below can
        /// rely on it not being null.
        /// </summary>
        private readonly ItemSelectionDialogViewModel viewModel = new ItemSelectionDialogViewModel();

        public ItemSelectionDialog()
        {
            InitializeComponent();
            DataContext = viewModel;
            InitViewModel();
        }

        public int MinimumKey { get; set; }

        public int MaximumKey { get; set; }

        public string Description
        {
            get => viewModel.Description;
            set => viewModel.Description = value;
        }

        public IDictionary SelectableItems
        {
            get => viewModel.SelectableItems;
            set => viewModel.SelectableItems = value;
        }

        public SelectionMode SelectionMode
        {
            get => viewModel.SelectionMode;
            set => viewModel.SelectionMode = value;
        }

        /// <summary>
        /// Comes straight from the list box, so it reflects the current selection at the time of
        /// reading.
        /// </summary>
        public object SelectedItem => ItemsListBox.SelectedItem;

        /// <summary>
        /// Returns null rather than an empty list when nothing is selected. Otherwise it returns a
        /// copy taken at the time of the call, which later selection changes do not touch.
        /// </summary>
        public IList SelectedItems => ItemsListBox.SelectedItems.Count == 0 ? null : ItemsListBox.SelectedItems.Cast<object>().ToList();

        public T GetSelectedItem<T>()
        {
            // Gives default(T) both when nothing is selected and when the selected item is not a
            // T. For int that is 0, which cannot be told apart from a real entry 0.
            return SelectedItem is T item ? item : default;
        }
    }

    public class ItemSelectionDialogViewModel : DialogViewModelBase
    {
        private string description;
        private IDictionary selectableItems;
        /// <summary>
        /// Single selection applies until a caller sets another mode.
        /// </summary>
        private SelectionMode selectionMode = SelectionMode.Single;

        public string Description
        {
            get => description;
            set
            {
                // These setters notify even when the value is unchanged.
                description = value;
                OnAutoPropertyChanged();
            }
        }

        public IDictionary SelectableItems
        {
            get => selectableItems;
            set
            {
                selectableItems = value;
                OnAutoPropertyChanged();
            }
        }

        public SelectionMode SelectionMode
        {
            get => selectionMode;
            set
            {
                selectionMode = value;
                OnAutoPropertyChanged();
            }
        }
    }
}
