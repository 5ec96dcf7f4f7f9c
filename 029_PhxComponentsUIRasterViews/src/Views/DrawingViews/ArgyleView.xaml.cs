using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Phx.Components.UI.RasterViews.Views.DrawingViews;

/// <summary>
/// Interaktionslogik für ArgyleView.xaml.
/// </summary>
public partial class ArgyleView : UserControl
{
    #region Ctor.

    /// <summary>
    /// Initializes a new instance of the <see cref="ArgyleView"/> class.
    /// </summary>
    public ArgyleView()
    {
        // Loads the XAML content first. Because EdgeMode inherits down the element tree, the
        // single call below on this control covers all nested image and drawing elements.
        InitializeComponent();

        // RapM-238 & RapM-321. Make sure that edge mode aliased will be used. No antialiasing
        // which affects the display of design and production raster images negatively.
        RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
    }
    #endregion
}
