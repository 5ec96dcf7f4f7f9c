/*
 * Ribbon tab item code-behind that only loads its XAML-defined content and adds no logic.
 */
using ActiproSoftware.Windows.Controls.Bars;

namespace Phx.Components.UI.MainWindow.View.Ribbon.SubControls.Pattern;

public partial class RibbonPatternYcViewContextualTabGroup : RibbonTabItem
{
  public RibbonPatternYcViewContextualTabGroup()
  {
    this.InitializeComponent();
  }
}
