/*
 * Code-behind for the Kw color arrangement symbols tab; its constructor only loads the
 * XAML-defined layout into this Grid.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.KnittingElement.KnittingElementSymbols.Tabs
{
    /// <summary>
    /// Interaction logic for ColorArrangementSymbolsViewKw.xaml.
    /// </summary>
    public partial class ColorArrangementSymbolsViewKw : Grid
    {
        public ColorArrangementSymbolsViewKw()
        {
            InitializeComponent();
        }
    }
}
