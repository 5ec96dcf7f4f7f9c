/*
 * Loads this backstage pane's XAML content; its base type comes from XAML.
 */
namespace Phx.Components.UI.MainWindow.View.Ribbon.BackstageTabs;

public partial class BackstageViewerExport
{
  public BackstageViewerExport()
  {
    this.InitializeComponent();
  }
}
