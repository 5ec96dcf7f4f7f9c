/*
 * Code-behind for a WPF user control that loads its XAML layout, then turns off anti-aliasing for
 * its drawing.
 */
namespace Phx.Components.UI.RasterViews.Views.RasterViews {
    using System.Windows.Controls;
    using System.Windows.Media;
    
    
    /// <summary>
    /// FullSizeRasterView
    /// </summary>
    public partial class FullSizeRasterView : UserControl {
        
        public FullSizeRasterView() {
            InitializeComponent();
            // Edge mode is inherited, so child shapes render with hard, unblended pixel edges.
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
        }
    }
}
