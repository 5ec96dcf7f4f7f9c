/*
 * A file open contract with a single call that takes the owner window and an optional start
 * folder, which defaults to null, and returns a bool.
 */
using System.Runtime.InteropServices;
using System.Windows;


namespace Phx.Components.UI.Dialogs.Common.FileOpen;

[Guid("38DA3303-2565-41C2-B075-C61FFA9D4785")]
public interface IFileOpenDialog
{
    bool DoFileOpen(Window parentWindow, string? initialDirectory = null);
}
