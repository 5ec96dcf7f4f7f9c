/*
 * Code-behind for a WPF user control that builds its XAML content and renders shape edges aliased.
 */
namespace Phx.Components.UI.RasterViews.Views.RasterViews {
    using System.Windows.Controls;
    using System.Windows.Media;
    
    
    /// <summary>
    /// Overview
    /// </summary>
    public partial class Overview : UserControl {
        
        public Overview() {
            InitializeComponent();
            // The inherited edge mode keeps every nested shape's outline free of anti-aliased
            // blending.
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
        }
    }
}
