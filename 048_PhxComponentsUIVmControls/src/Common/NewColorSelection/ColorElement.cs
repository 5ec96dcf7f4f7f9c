namespace Phx.Components.UI.VmControls.Common.NewColorSelection;

using System.Windows;
using System.Windows.Input;
using Phx.Components.UI.VmControls.Common.ColorSelection;

/// <summary>
/// Written from its caller (no file held it): the colour tiles of the colour selection as the
/// colour picker hot key sees them. Static, as the yarn carrier slot's pick, so the hot key needs
/// no reference to a tile.
/// </summary>
public static class ColorElement
{
    /// <summary>
    /// Selects the colour of the tile under the mouse pointer in its group (which sets it as the
    /// drawing colour when the group follows the global status). False when the pointer is over no
    /// tile.
    /// </summary>
    public static bool HandlePickColor()
    {
        if (Mouse.DirectlyOver is FrameworkElement { DataContext: ColorElementItem colorElementItem })
        {
            colorElementItem.ColorBaseViewModel.SelectColorCommand.Execute(colorElementItem);
            return true;
        }
        return false;
    }
}
