/*
 * Extends the message box contract with a Show overload that is led by a
 * PhxSuppressibleMessageBox.MessageBoxName argument.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;


namespace Phx.Components.UI.Dialogs.Common;

[EditorBrowsable(EditorBrowsableState.Never)]
[Guid("9BF760A8-87F8-49AE-9FDF-5C81482220AC")]
public interface IPhxSuppressibleMessageBox : IPhxMessageBox
{
    /// <summary>
    /// The leading name argument sets this overload apart from the inherited Show, so both
    /// overloads stay callable on this interface.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    new MessageBoxResult Show(PhxSuppressibleMessageBox.MessageBoxName name, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, bool isResizable = false);
}
