/*
 * Code-behind for a Border-based backstage pane; the constructor only loads the XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.MainWindow.View.Ribbon.BackstageTabs;

/// <summary>
/// Interaktionslogik für BackstageViewerKwImport.xaml
/// </summary>
public partial class BackstageViewerKwImport : Border
{
  public BackstageViewerKwImport()
  {
    this.InitializeComponent();
  }
}
