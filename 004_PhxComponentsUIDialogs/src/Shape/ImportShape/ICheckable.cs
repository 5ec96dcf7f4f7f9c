/*
 * Declares a readable and writable nullable IsChecked, so null is a third state.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.Dialogs.Shape.ImportShape
{
    public interface ICheckable { bool? IsChecked { get; set; } }
}
