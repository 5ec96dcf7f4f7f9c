using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Phx.Components.UI.RasterViews.Views.DrawingViews;

/// <summary>
/// Interaktionslogik für CaView.xaml.
/// </summary>
public partial class CaView : UserControl
{
    #region Ctor.

    /// <summary>
    /// Initializes a new instance of the <see cref="CaView"/> class.
    /// </summary>
    public CaView()
    {
        // Loads the XAML content first. EdgeMode inherits down the visual tree, so one call on
        // this control also applies to every child element the XAML creates.
        InitializeComponent();

        // RapM-238 & RapM-321. Make sure that edge mode aliased will be used. No antialiasing
        // which affects the display of design and production raster images negatively.
        RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
    }

    #endregion
}
