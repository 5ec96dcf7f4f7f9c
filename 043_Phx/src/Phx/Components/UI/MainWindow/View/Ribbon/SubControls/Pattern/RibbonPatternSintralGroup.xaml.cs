/*
 * Ribbon group code-behind; the constructor loads the XAML-defined content, and no further
 * behavior is added here.
 */
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Bars;

namespace Phx.Components.UI.MainWindow.View.Ribbon.SubControls.Pattern;

/// <summary>
/// Interaction logic for RibbonPatternSintralGroup.xaml
/// </summary>
public partial class RibbonPatternSintralGroup : RibbonGroup
{
  public RibbonPatternSintralGroup()
  {
    this.InitializeComponent();
  }
}
