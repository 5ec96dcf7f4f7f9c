using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Phx.Components.UI.RasterViews.Views.RasterViews;

/// <summary>
/// Interaktionslogik für SingleShapeRasterformPreview.xaml.
/// </summary>
public partial class SingleShapeRasterformPreview : UserControl
{
    #region Ctor.

    /// <summary>
    /// Initializes a new instance of the <see cref="SingleShapeRasterformPreview"/> class.
    /// </summary>
    public SingleShapeRasterformPreview()
    {
        // Builds the content from the XAML. EdgeMode is an inherited attached property, so setting
        // it on this control afterwards still reaches every child element created here and any
        // added later.
        InitializeComponent();

        // RapM-238 & RapM-321. Make sure that edge mode aliased will be used. No antialiasing
        // which affects the display of design and production raster images negatively.
        RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
    }

    #endregion
}
