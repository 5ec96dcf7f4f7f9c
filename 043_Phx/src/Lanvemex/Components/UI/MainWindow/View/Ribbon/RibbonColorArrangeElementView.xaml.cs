using ActiproSoftware.Windows.Controls.Bars;

namespace Phx.Components.UI.MainWindow.View.Ribbon;

/// <summary>
/// Interaction logic for RibbonColorArrangeElementView.xaml
/// </summary>
public partial class RibbonColorArrangeElementView
{
    /// <summary>
    /// Initialize a <see cref="RibbonColorArrangeElementView"/> instance.
    /// </summary>
    public RibbonColorArrangeElementView()
    {
        // Builds the ribbon from markup; the base class then minimizes it once initialized.
        InitializeComponent();
    }
}
