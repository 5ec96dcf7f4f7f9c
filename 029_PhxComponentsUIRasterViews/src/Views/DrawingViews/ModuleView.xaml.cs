/*
 * Constructs the XAML-defined view and disables edge anti-aliasing on it.
 */
using System.Windows.Media;
namespace Phx.Components.UI.RasterViews.Views.DrawingViews;

/// <summary>
/// Interaction logic for ModuleView.xaml
/// </summary>
public partial class ModuleView {

    #region public methods

    public ModuleView() {
      InitializeComponent();
      // Drawn lines stay hard-edged instead of being blended with the background.
      RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
    }

    #endregion
}
