/*
 * Hosts an editor for a block of code text. Init wraps the text and title in a
 * SyntaxTextEditorDialogViewModel and binds it. SintralCode then reads the editor document's
 * current text, so it returns the edited text rather than the text passed in.
 */
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Controls;

namespace Phx.Components.UI.Dialogs.Common.SyntaxTextEditor
{
    public partial class SyntaxTextEditorDialog : DialogBase, ISyntaxTextEditorDialog
    {
        private SyntaxTextEditorDialogViewModel viewModel;
        public SyntaxTextEditorDialog()
        {
            this.InitializeComponent();
        }

        public void Init(string sintralCode, string title)
        {
            this.viewModel = new SyntaxTextEditorDialogViewModel(sintralCode, title);
            this.DataContext = this.viewModel;
            this.InitViewModel();
        }

        /// <summary>
        /// Requires Init first, since viewModel is null until then.
        /// </summary>
        public string SintralCode => this.viewModel.SyntaxTextEditorViewModel.Document.Text;
    }
}
