/*
 * Code-behind for a Border-based backstage pane; the constructor only loads the XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.MainWindow.View.Ribbon.BackstageTabs;

/// <summary>
/// Interaktionslogik für BackstageViewerImport.xaml
/// </summary>
public partial class BackstageViewerImport : Border
{
  public BackstageViewerImport()
  {
    this.InitializeComponent();
  }
}
