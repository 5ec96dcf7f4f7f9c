/*
 * Code-behind for the control symbols tab; its constructor only loads the XAML-defined layout into
 * this Grid.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.KnittingElement.KnittingElementSymbols.Tabs
{
    /// <summary>
    /// Interaction logic for ControlSymbolsView.xaml.
    /// </summary>
    public partial class ControlSymbolsView : Grid
    {
        public ControlSymbolsView()
        {
            InitializeComponent();
        }
    }
}
