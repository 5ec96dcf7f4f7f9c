/*
 * Code-behind for the support backstage pane. Hyperlinks open their absolute URI through the shell
 * so the OS picks the handler. The license button asks the resolved license manager to show its
 * key-entry dialog, owned by the main window.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using Phx.Components.Business;

namespace Phx.Components.UI.MainWindow.View.Ribbon.BackstageTabs;

public partial class BackstageViewerSupport
{
  public BackstageViewerSupport()
  {
    this.InitializeComponent();
  }

  #region Events Handler

  private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
  {
    Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
  }

  private void OnEnterLicenseKeyClicked(object sender, RoutedEventArgs e)
  {
    var licenseManager = DependencyInjectionFactory.GetInstance<ILicenseManager>();
    licenseManager.EnterLicenseDialog(Application.Current.MainWindow);
  }

  #endregion
}
