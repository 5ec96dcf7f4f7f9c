/*
 * Builds a WPF user control from its XAML markup and renders it with aliased edges.
 */
namespace Phx.Components.UI.RasterViews.Views.DrawingViews
{
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for SplitVerticalPatternView.xaml.
    /// </summary>
    public partial class SplitVerticalPatternView : UserControl
    {
        public SplitVerticalPatternView()
        {
            // Creates the child elements declared in the XAML.
            this.InitializeComponent();

            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
        }
    }
}
