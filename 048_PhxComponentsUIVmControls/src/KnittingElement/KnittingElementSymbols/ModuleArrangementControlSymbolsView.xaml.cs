/*
 * Code-behind for a Grid view whose constructor does nothing except load the XAML layout.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.KnittingElement.KnittingElementSymbols;

/// <summary>
/// Interaction logic for ModuleArrangementControlSymbolsView.xaml
/// </summary>
public partial class ModuleArrangementControlSymbolsView : Grid
{
    public ModuleArrangementControlSymbolsView()
    {
        InitializeComponent();
    }
}
