using ActiproSoftware.Windows.Controls.Bars;

namespace Phx.Components.UI.MainWindow.View.Ribbon;

/// <summary>
/// Interaction logic for RibbonKnittingArrangeElementView.xaml
/// </summary>
public partial class RibbonKnittingArrangeElementView
{
    /// <summary>
    /// Initialize a <see cref="RibbonKnittingArrangeElementView"/> instance.
    /// </summary>
    public RibbonKnittingArrangeElementView()
    {
        // Loads the markup; the base class minimizes the ribbon and relabels quick-access menu
        // items.
        InitializeComponent();
    }
}
