/*
 * Initializes the view's XAML-declared content, then sets its edge rendering mode to aliased.
 */
using System.Windows.Media;
namespace Phx.Components.UI.RasterViews.Views.DrawingViews;

/// <summary>
/// Interaction logic for PatternElementRasterformView.xaml
/// </summary>
public partial class PatternElementRasterformView {

    #region public methods

    public PatternElementRasterformView() {
      InitializeComponent();
      // Shape edges are drawn without anti-aliasing blending.
      RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
    }

    #endregion
}
