/*
 * Dialog view model that holds a SyntaxTextEditorViewModel created from the given code text, plus
 * the dialog title. Both are read-only after construction, and the help attribute ties the dialog
 * to its help topic.
 */
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.SyntaxEditor;

namespace Phx.Components.UI.Dialogs.Common.SyntaxTextEditor
{
    [HelpTopic(HelpTopicId.CommonSyntaxTextEditor)]
    public class SyntaxTextEditorDialogViewModel : DialogViewModelBase
    {
        public SyntaxTextEditorDialogViewModel(string sintralCode, string title)
        {
            this.SyntaxTextEditorViewModel = new SyntaxTextEditorViewModel(sintralCode);

            this.DialogTitle = title;
        }

        public SyntaxTextEditorViewModel SyntaxTextEditorViewModel { get; }
        public string DialogTitle { get; }

        /// <summary>
        /// Returns true without looking at the editor text, so no validation happens at this level.
        /// </summary>
        protected override bool OnOk()
        {
            return true;
        }
    }
}
