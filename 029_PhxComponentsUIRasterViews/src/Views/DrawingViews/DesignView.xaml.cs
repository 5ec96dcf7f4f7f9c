using System.Windows.Media;

namespace Phx.Components.UI.RasterViews.Views.DrawingViews;

/// <summary>
/// Zeichenansicht
/// </summary>
public partial class DesignView
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DesignView"/> class.
    /// </summary>
    public DesignView()
    {
        InitializeComponent();
        // Edge mode is inherited down the element tree, so every raster layer and visual host
        // draws pixel-sharp.
        RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
    }
}
