/*
 * Code-behind for a Border-based backstage pane that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.MainWindow.View.Ribbon.BackstageTabs;

public partial class BackstageViewerStartpage : Border
{
  public BackstageViewerStartpage()
  {
    this.InitializeComponent();
  }
}
