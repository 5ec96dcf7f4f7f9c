/*
 * Builds the view from its XAML markup with aliased edge rendering.
 */
using System.Windows.Media;
namespace Phx.Components.UI.RasterViews.Views.DrawingViews;

/// <summary>
/// Interaction logic for MaView.xaml
/// </summary>
public partial class MaView {

    #region public methods

    public MaView() {
      InitializeComponent();
      // Non-text edges render hard, without anti-aliasing smoothing.
      RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
    }

    #endregion
}
