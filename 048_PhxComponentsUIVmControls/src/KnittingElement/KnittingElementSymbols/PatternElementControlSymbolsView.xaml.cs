/*
 * Code-behind for a Grid view that only loads its XAML layout when it is constructed.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.KnittingElement.KnittingElementSymbols;

/// <summary>
/// Interaction logic for PatternElementControlSymbolsView.xaml
/// </summary>
public partial class PatternElementControlSymbolsView : Grid
{
    public PatternElementControlSymbolsView()
    {
        InitializeComponent();
    }
}
