/*
 * Ribbon group code-behind that only loads its XAML-defined content and adds no logic.
 */
using ActiproSoftware.Windows.Controls.Bars;

namespace Phx.Components.UI.MainWindow.View.Ribbon.SubControls.Pattern;

public partial class RibbonPatternSinglePatternSelectionGroup : RibbonGroup
{
  public RibbonPatternSinglePatternSelectionGroup()
  {
    this.InitializeComponent();
  }
}
