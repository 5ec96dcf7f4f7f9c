using System.Windows.Media;

namespace Phx.Components.UI.RasterViews.Views.DrawingViews;

/// <summary>
/// Zeichenansicht
/// </summary>
public partial class ExpandedView
{
    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ExpandedView" /> class.
    /// </summary>
    public ExpandedView()
    {
        InitializeComponent();
        // Uses the same aliased edge mode as the other drawing views, so any content placed here
        // renders pixel-sharp.
        RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
    }

    #endregion Public Constructors
}
