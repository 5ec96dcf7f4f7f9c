using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.UI.Dialogs.Pattern.EditCommentText
{
    /// <summary>
    /// Edits the text of a comment item (declared nowhere; written from its caller, the comment
    /// item's double click and edit command): the text is edited apart and written to the comment
    /// on OK only.
    /// </summary>
    public partial class EditCommentTextDialog : DialogBase, IEditCommentTextDialog
    {
        private EditCommentTextDialogViewModel viewModel;

        public EditCommentTextDialog()
        {
            InitializeComponent();
        }

        public void Init(ICommentItemTextViewModel commentItemTextViewModel)
        {
            viewModel = new EditCommentTextDialogViewModel(commentItemTextViewModel);
            DataContext = viewModel;
            InitViewModel();
        }
    }

    public class EditCommentTextDialogViewModel : DialogViewModelBase
    {
        private readonly ICommentItemTextViewModel commentItemTextViewModel;
        private string text;

        public EditCommentTextDialogViewModel(ICommentItemTextViewModel commentItemTextViewModel)
        {
            this.commentItemTextViewModel = commentItemTextViewModel;
            text = commentItemTextViewModel.Text;
        }

        public string Text
        {
            get => text;
            set
            {
                if (text != value)
                {
                    text = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        protected override bool OnOk()
        {
            commentItemTextViewModel.Text = Text ?? string.Empty;
            return true;
        }
    }
}
