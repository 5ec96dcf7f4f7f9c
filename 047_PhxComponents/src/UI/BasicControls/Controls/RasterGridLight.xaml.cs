using System.Windows.Controls;

namespace Phx.Components.UI.BasicControls.Controls
{
    /// <summary>
    /// Interaction logic for RasterGridLight.xaml.
    /// </summary>
    public partial class RasterGridLight : UserControl
    {
        /// <summary>
        /// Light raster background layering two grids, defined in its XAML.
        /// </summary>
        public RasterGridLight()
        {
            InitializeComponent();
        }
    }
}
