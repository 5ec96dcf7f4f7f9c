/*
 * Code-behind for a launcher window that hides itself by collapsing rather than closing, either on
 * Escape or when its button is clicked.
 */
using System.Windows;
using System.Windows.Input;

namespace Phx.Components.UI.MainWindow.View.Resources;

/// <summary>
/// Interaktionslogik für OrderManagementLauncherControl.xaml
/// </summary>
public partial class OrderManagementLauncherControl : Window
{
  public OrderManagementLauncherControl()
  {
    this.InitializeComponent();
  }

  protected override void OnPreviewKeyDown(KeyEventArgs e)
  {
    // e.Handled is never set, so the key event keeps routing even after Escape hides the window.
    if (e.Key == Key.Escape)
    {
      this.Visibility = Visibility.Collapsed;
    }
  }

  private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
  {
    this.Visibility = Visibility.Collapsed;
  }
}
