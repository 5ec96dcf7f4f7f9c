/*
 * Code-behind for a Border-based backstage pane; its constructor only loads the XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.MainWindow.View.Ribbon.BackstageTabs;

/// <summary>
/// Interaktionslogik für BackstagviewerNew.xaml
/// </summary>
public partial class BackstageViewerNew : Border
{
  public BackstageViewerNew()
  {
    this.InitializeComponent();
  }
}
