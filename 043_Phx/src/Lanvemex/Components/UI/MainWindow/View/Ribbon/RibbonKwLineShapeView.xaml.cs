namespace Phx.Components.UI.MainWindow.View.Ribbon;

/// <summary>
/// Interaction logic for RibbonKwLineShapeView.xaml
/// </summary>
public partial class RibbonKwLineShapeView
{
    /// <summary>
    /// Initialize a <see cref="RibbonKwLineShapeView"/> instance.
    /// </summary>
    public RibbonKwLineShapeView()
    {
        // Loads the markup holding the quick-access back button; the base view relabels its menu
        // entry.
        InitializeComponent();
    }
}
