/*
 * Code-behind for the global delete/default ribbon control; it only loads the layout defined in
 * XAML.
 */
using Phx.Components.UI.BasicControls.ActionCommands;

namespace Phx.Components.UI.VmControls.Common.GlobalDeleteDefault;

/// <summary>
/// Interaction logic for GlobalDeleteDefaultControl.xaml
/// </summary>
public partial class GlobalDeleteDefaultControl
{
    public GlobalDeleteDefaultControl()
    {
        InitializeComponent();
    }
}
