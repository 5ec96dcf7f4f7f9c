/*
 * WPF user control code-behind that loads its XAML markup, then switches to aliased edge
 * rendering.
 */
namespace Phx.Components.UI.RasterViews.Views.DrawingViews
{
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for SplitVerticalPatternContentView.xaml.
    /// </summary>
    public partial class SplitVerticalPatternContentView : UserControl
    {
        public SplitVerticalPatternContentView()
        {
            this.InitializeComponent();

            // Aliased mode draws shape edges without antialiasing, both here and in child
            // elements.
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
        }
    }
}
