/*
 * Code-behind for an options popup that collapses instead of closing, on Escape or on a button
 * click.
 */
using System.Windows;
using System.Windows.Input;

namespace Phx.Components.UI.MainWindow.View.Resources;

/// <summary>
/// Interaktionslogik für SteppingPresetOptionsPopup.xaml
/// </summary>
public partial class SteppingPresetOptionsPopup : Window
{
  public SteppingPresetOptionsPopup()
  {
    this.InitializeComponent();
  }

  protected override void OnPreviewKeyDown(KeyEventArgs e)
  {
    if (e.Key == Key.Escape)
    {
      this.Visibility = Visibility.Collapsed;
    }
  }

  private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
  {
    // Collapsing only hides the window, so the same instance stays alive and can be made visible
    // again.
    this.Visibility = Visibility.Collapsed;
  }
}
