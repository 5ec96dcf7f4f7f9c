/*
 * Code-behind for a WPF user control; its constructor only loads the XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.RasterViews.Common.Resources.Controls
{
    /// <summary>
    /// Interaction logic for RasterViewErrorControl.xaml
    /// </summary>
    public partial class RasterViewErrorControl : UserControl
    {
        public RasterViewErrorControl()
        {
            InitializeComponent();
        }
    }
}
