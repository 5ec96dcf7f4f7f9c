namespace Phx.Components.UI.MainWindow.View.Ribbon;

/// <summary>
/// Interaction logic for RibbonLineShapeView.xaml
/// </summary>
public partial class RibbonLineShapeView
{
    /// <summary>
    /// Initialize a <see cref="RibbonLineShapeView"/> instance.
    /// </summary>
    public RibbonLineShapeView()
    {
        // Loads the markup holding the quick-access back button; base view handles labels.
        InitializeComponent();
    }
}
