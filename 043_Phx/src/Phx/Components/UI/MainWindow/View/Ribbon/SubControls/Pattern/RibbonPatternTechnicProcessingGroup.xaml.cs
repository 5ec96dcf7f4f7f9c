/*
 * Ribbon group code-behind that only loads its XAML-defined content and adds no logic.
 */
using ActiproSoftware.Windows.Controls.Bars;

namespace Phx.Components.UI.MainWindow.View.Ribbon.SubControls.Pattern;

public partial class RibbonPatternTechnicProcessingGroup : RibbonGroup
{
  public RibbonPatternTechnicProcessingGroup()
  {
    this.InitializeComponent();
  }
}
