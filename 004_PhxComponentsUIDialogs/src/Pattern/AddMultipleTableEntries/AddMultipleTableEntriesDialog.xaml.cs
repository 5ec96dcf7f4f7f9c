using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Translation;

namespace Phx.Components.UI.Dialogs.Pattern.AddMultipleTableEntries
{
    /// <summary>
    /// Asks how many rows to add to a table (declared nowhere; written from its callers, the
    /// tables' "add several rows" command, which adds TableEntriesToAdd new rows when the dialog
    /// was closed with OK).
    /// </summary>
    public partial class AddMultipleTableEntriesDialog : DialogBase, IAddMultipleTableEntriesDialog
    {
        private readonly AddMultipleTableEntriesDialogViewModel viewModel = new AddMultipleTableEntriesDialogViewModel();

        public AddMultipleTableEntriesDialog()
        {
            InitializeComponent();
            DataContext = viewModel;
            InitViewModel();
        }

        public int TableEntriesToAdd
        {
            get => viewModel.TableEntriesToAdd;
            set => viewModel.TableEntriesToAdd = value;
        }
    }

    public class AddMultipleTableEntriesDialogViewModel : DialogViewModelBase
    {
        private int tableEntriesToAdd = 1;

        public AddMultipleTableEntriesDialogViewModel()
        {
            // Key chosen in the family of the dialog titles (Dialogs_PropertyDialog_Title).
            Title = TranslationManager.Translation["Dialogs_AddMultipleTableEntriesDialog_Title"].ToString();
        }

        /// <summary>
        /// The number of rows to add; one at first.
        /// </summary>
        public int TableEntriesToAdd
        {
            get => tableEntriesToAdd;
            set
            {
                if (tableEntriesToAdd != value)
                {
                    tableEntriesToAdd = value;
                    OnAutoPropertyChanged();
                }
            }
        }
    }
}
