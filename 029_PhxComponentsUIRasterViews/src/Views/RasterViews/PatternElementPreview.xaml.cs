/*
 * Code-behind for a WPF user control; the constructor builds the XAML-declared content and then
 * switches edge rendering to aliased.
 */
namespace Phx.Components.UI.RasterViews.Views.RasterViews {
    using System.Windows.Controls;
    using System.Windows.Media;
    
    
    /// <summary>
    /// PatternElementPreview
    /// </summary>
    public partial class PatternElementPreview : UserControl {
        
        public PatternElementPreview() {
            InitializeComponent();
            // Applied at the root, the setting reaches all nested elements, so none of their edges
            // are smoothed.
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
        }
    }
}
