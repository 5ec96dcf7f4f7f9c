using ActiproSoftware.Windows.Controls.Bars;

namespace Phx.Components.UI.MainWindow.View.Ribbon;

/// <summary>
/// Interaction logic for RibbonMcJacquardView.xaml
/// </summary>
public partial class RibbonMcJacquardView
{
    /// <summary>
    /// Initialize a <see cref="RibbonMcJacquardView"/> instance.
    /// </summary>
    public RibbonMcJacquardView()
    {
        // Loads the markup; the ribbon starts minimized through the base view.
        InitializeComponent();
    }
}
