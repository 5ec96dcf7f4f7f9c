/*
 * Code-behind for a popup window that hides itself by collapsing rather than closing when its
 * button is clicked.
 */
using System.Windows;
using System.Windows.Input;

namespace Phx.Components.UI.MainWindow.View.Resources;

/// <summary>
/// Interaktionslogik für DrawingOptionsPopup.xaml
/// </summary>
public partial class DrawingOptionsPopup : Window
{
  public DrawingOptionsPopup()
  {
    this.InitializeComponent();
  }

  /// <summary>
  /// Left empty and without a base call, so unlike the sibling popups no Escape handling happens
  /// here.
  /// </summary>
  protected override void OnPreviewKeyDown(KeyEventArgs e)
  {
  }

  private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
  {
    this.Visibility = Visibility.Collapsed;
  }
}
