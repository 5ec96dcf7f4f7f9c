/*
 * Code-behind for a Border control that only loads its XAML layout when it is constructed.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.KnittingElement.KnittingElementSymbols;

/// <summary>
/// Interaction logic for DefaultButtonActionsControl.xaml
/// </summary>
public partial class DefaultButtonActionsControl : Border
{
    public DefaultButtonActionsControl()
    {
        InitializeComponent();
    }
}
