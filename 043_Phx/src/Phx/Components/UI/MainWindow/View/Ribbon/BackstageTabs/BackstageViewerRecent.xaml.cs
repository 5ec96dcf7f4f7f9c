/*
 * Handles the open command of a recent-items backstage pane. A reference tagged "Location" opens
 * the file dialog in that folder. Any other reference launches the app on its file. With no
 * reference, the dialog opens without a start folder.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Windows.DocumentManagement;
using Phx.Components.Infrastructure;
using Phx.Components.UI.Dialogs.Common.FileOpen;

namespace Phx.Components.UI.MainWindow.View.Ribbon.BackstageTabs;

/// <summary>
/// Interaktionslogik für BackstageViewerRecent.xaml
/// </summary>
public partial class BackstageViewerRecent : Border
{
  public BackstageViewerRecent()
  {
    this.InitializeComponent();
  }

  #region Events Handler

  private void OnOpenCommandExecute(object sender, ExecutedRoutedEventArgs e)
  {
    string initialDirectory = null;

    if (e.Parameter is IDocumentReference reference)
    {
      if (reference.Tag is not null && reference.Tag.ToString() == "Location")
        initialDirectory = reference.Name;
      else
      {
        ProcessStarter.StartPhxApp(reference.Location.LocalPath);
        // Returning here skips the file dialog once the app has been launched for the file.
        return;
      }
    }

    // The dialog is resolved from the dependency container on each call.
    var fileOpen = DependencyInjectionFactory.GetInstance<IFileOpenDialog>();
    fileOpen.DoFileOpen(Application.Current.MainWindow, initialDirectory);
  }

  #endregion
}
