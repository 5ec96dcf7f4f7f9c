/*
 * Code-behind for a WPF user control that builds its XAML content and renders edges aliased.
 */
namespace Phx.Components.UI.RasterViews.Views.RasterViews {
    using System.Windows.Controls;
    using System.Windows.Media;
    
    
    /// <summary>
    /// RasterView
    /// </summary>
    public partial class RasterView : UserControl {
        
        public RasterView() {
            InitializeComponent();
            // Because edge mode inherits, all shapes inside the control draw with sharp pixel
            // edges.
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
        }
    }
}
