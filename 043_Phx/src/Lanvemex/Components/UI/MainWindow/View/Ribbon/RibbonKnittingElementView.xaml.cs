using ActiproSoftware.Windows.Controls.Bars;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;

namespace Phx.Components.UI.MainWindow.View.Ribbon;

/// <summary>
/// Interaction logic for RibbonKnittingElementView.xaml
/// </summary>
public partial class RibbonKnittingElementView
{
    /// <summary>
    /// Initialize a <see cref="RibbonKnittingElementView"/> instance.
    /// </summary>
    public RibbonKnittingElementView()
    {
        // Loads the markup; minimizing and menu relabelling come from the base ribbon view.
        InitializeComponent();
    }
}
