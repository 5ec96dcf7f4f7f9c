/*
 * WPF code-behind for the grid options view; the constructor only loads its XAML, leaving
 * behaviour to the view model.
 */
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows;

namespace Phx.Components.UI.VmControls.Common.GridOptions
{
    /// <summary>
    /// Control zum Einstellen der Grid-Optionen.
    /// </summary>
    public partial class GridOptionsControl : UserControl
    {
        public GridOptionsControl()
        {
            InitializeComponent();
        }
    }
}
