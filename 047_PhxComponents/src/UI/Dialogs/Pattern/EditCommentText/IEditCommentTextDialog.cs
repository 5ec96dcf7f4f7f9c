/*
 * Declares a dialog for editing a comment's text, set up from one comment item text view model.
 */
using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Pattern.EditCommentText
{
    [Guid("6FA71DC3-96A7-429D-BA0D-178EE71A3E66")]
    public interface IEditCommentTextDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        void Init(ICommentItemTextViewModel commentItemTextViewModel);
    }
}
