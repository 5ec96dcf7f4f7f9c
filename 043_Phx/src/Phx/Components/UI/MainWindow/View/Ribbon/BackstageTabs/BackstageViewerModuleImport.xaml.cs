/*
 * Code-behind for a Border-based backstage pane whose constructor does nothing but load the
 * XAML-defined content.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.MainWindow.View.Ribbon.BackstageTabs;

/// <summary>
/// Interaktionslogik für BackstageViewerModuleImport.xaml
/// </summary>
public partial class BackstageViewerModuleImport : Border
{
  public BackstageViewerModuleImport()
  {
    this.InitializeComponent();
  }
}
