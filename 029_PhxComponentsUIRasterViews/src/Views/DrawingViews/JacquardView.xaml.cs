using System.Windows.Media;

namespace Phx.Components.UI.RasterViews.Views.DrawingViews;

/// <summary>
/// Zeichenansicht für Jacquard Muster
/// </summary>
public partial class JacquardView
{
    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="JacquardView" /> class.
    /// </summary>
    public JacquardView()
    {
        InitializeComponent();
        // Every child inherits this. Without it, the stacked image layers and hosts would
        // anti-alias their edges.
        RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
    }

    #endregion Public Constructors
}
