/*
 * A text editor dialog contract: Init takes Sintral code and a title, and SintralCode is
 * read-only.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Common.SyntaxTextEditor;

[Guid("B3969DE9-9C7E-4847-932A-67C376DEBCAA")]
public interface ISyntaxTextEditorDialog : IDialogBase, ICleanup, IHotKeyClient
{
    void Init(string sintralCode,string title);

    string SintralCode { get; }
}
