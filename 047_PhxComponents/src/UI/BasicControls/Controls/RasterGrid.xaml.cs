using System.Windows.Controls;

namespace Phx.Components.UI.BasicControls.Controls
{
    /// <summary>
    /// Interaction logic for RasterGrid.xaml.
    /// </summary>
    public partial class RasterGrid : UserControl
    {
        /// <summary>
        /// Raster grid background defined entirely in its XAML.
        /// </summary>
        public RasterGrid()
        {
            InitializeComponent();
        }
    }
}
