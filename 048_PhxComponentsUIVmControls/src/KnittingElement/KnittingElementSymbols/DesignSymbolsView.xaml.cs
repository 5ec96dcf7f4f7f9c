using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.KnittingElement.KnittingElementSymbols;

/// <summary>
/// Interaction logic for DesignSymbolsView.xaml
/// </summary>
public partial class DesignSymbolsView : Grid
{
    public DesignSymbolsView()
    {
        InitializeComponent();
    }
}
