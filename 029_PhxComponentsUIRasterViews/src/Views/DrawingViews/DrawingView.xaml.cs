using System.Windows.Media;

namespace Phx.Components.UI.RasterViews.Views.DrawingViews;

/// <summary>
/// Zeichenansicht für Nadelspurwelle
/// </summary>
public partial class DrawingView
{
    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="DrawingView" /> class.
    /// </summary>
    public DrawingView()
    {
        InitializeComponent();
        // Set on the root so the inherited edge mode reaches all image layers, visual hosts and
        // the status panel without anti-aliasing.
        RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
    }

    #endregion Public Constructors
}
