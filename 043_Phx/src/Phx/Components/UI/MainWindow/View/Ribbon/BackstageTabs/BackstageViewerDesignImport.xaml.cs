/*
 * Code-behind for a Border-based backstage pane that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.MainWindow.View.Ribbon.BackstageTabs;

public partial class BackstageViewerDesignImport : Border
{
  public BackstageViewerDesignImport()
  {
    this.InitializeComponent();
  }
}
