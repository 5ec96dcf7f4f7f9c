/*
 * Code-behind for a WPF user control: it builds the XAML-defined content, then sets aliased edge
 * rendering on itself.
 */
namespace Phx.Components.UI.RasterViews.Views.RasterViews {
    using System.Windows.Controls;
    using System.Windows.Media;
    
    
    /// <summary>
    /// KeExplorerPreview
    /// </summary>
    public partial class KeExplorerPreview : UserControl {
        
        public KeExplorerPreview() {
            InitializeComponent();
            // Setting it on the control covers all descendants, whose shape edges draw without
            // smoothing.
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
        }
    }
}
