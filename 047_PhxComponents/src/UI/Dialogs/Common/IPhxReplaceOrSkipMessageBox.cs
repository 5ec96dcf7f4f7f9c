/*
 * Extends the message box contract with a second Show overload whose out parameter,
 * forAllConflicts, returns an extra flag beside the MessageBoxResult.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;


namespace Phx.Components.UI.Dialogs.Common;


[EditorBrowsable(EditorBrowsableState.Never)]
[Guid("C55D75D0-3D3D-4732-B468-3037E91DB604")]
public interface IPhxReplaceOrSkipMessageBox : IPhxMessageBox
{
    /// <summary>
    /// The new modifier hides the inherited Show, which has the same signature; a call made through
    /// an IPhxMessageBox reference still binds to the base member.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    new MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, bool isResizable = false);

    [EditorBrowsable(EditorBrowsableState.Never)]
    MessageBoxResult Show(out bool forAllConflicts, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, bool isResizable = false);
}
