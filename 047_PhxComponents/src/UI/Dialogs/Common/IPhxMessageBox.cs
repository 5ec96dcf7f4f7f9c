/*
 * A message box contract that mirrors the WPF MessageBox arguments and adds an isResizable flag,
 * false by default; EditorBrowsable Never hides the interface and its Show from IntelliSense.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;


namespace Phx.Components.UI.Dialogs.Common;

[EditorBrowsable(EditorBrowsableState.Never)]
[Guid("81980B51-96CB-481E-8047-26DCC7F31A7E")]
public interface IPhxMessageBox
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, bool isResizable = false);
}
