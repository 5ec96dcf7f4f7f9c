/*
 * Defines two import actions: UseExistingStitchDenisty is 0 and NewStitchDenisty is 1.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace Phx.Components.UI.Dialogs.Shape.ImportSHPShape
{
    public enum ImportSHPShapeAction { UseExistingStitchDenisty, NewStitchDenisty }
}
