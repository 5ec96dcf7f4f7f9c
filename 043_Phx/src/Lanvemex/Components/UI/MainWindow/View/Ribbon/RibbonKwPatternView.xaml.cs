using ActiproSoftware.Windows.Controls.Bars;

namespace Phx.Components.UI.MainWindow.View.Ribbon;

/// <summary>
/// Interaction logic for RibbonKwPatternView.xaml
/// </summary>
public partial class RibbonKwPatternView
{
    /// <summary>
    /// Initialize a <see cref="RibbonKwPatternView"/> instance.
    /// </summary>
    public RibbonKwPatternView()
    {
        // Loads the markup; the ribbon starts minimized through the base view.
        InitializeComponent();
    }
}
