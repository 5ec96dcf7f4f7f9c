/*
 * Code-behind for an ItemsControl view that only loads its XAML layout when it is constructed.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.KnittingElement.KnittingElementSymbols;

/// <summary>
/// Interaction logic for MachineJacquardSymbolsView.xaml
/// </summary>
public partial class MachineJacquardSymbolsView : ItemsControl
{
    public MachineJacquardSymbolsView()
    {
        InitializeComponent();
    }
}
