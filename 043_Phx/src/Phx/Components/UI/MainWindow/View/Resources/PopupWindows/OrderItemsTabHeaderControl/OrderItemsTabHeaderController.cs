using System.Windows;
using System.Windows.Input;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.MainWindow.View.Resources.PopupWindows.OrderItemsTabHeaderControl;

/// <summary>
/// Class to handle OrderItemsTabHeader popups
/// </summary>
public static class OrderItemsTabHeaderController
{
  #region Fields

  /// <summary>
  /// The one popup this controller tracks. The reference is kept after the window closes, so
  /// callers check IsVisible as well as null.
  /// </summary>
  private static OrderItemsTabHeaderWindow orderItemsTabHeaderWindow;

  #endregion

  #region Methods

  /// <summary>
  /// Close the current OrderItemsTabHeader and cleanUp corresponding viewModel
  /// </summary>
  public static void Close()
  {
    // Handle invalid window states
    if (orderItemsTabHeaderWindow == null)
      return;

    // Cleanup the view model
    if (orderItemsTabHeaderWindow.DataContext is OrderItemsTabHeaderViewModel vm)
      vm.Cleanup();

    // Close window if visible
    if (orderItemsTabHeaderWindow.IsVisible)
      orderItemsTabHeaderWindow.Close();
  }

  /// <summary>
  /// Handle external app interaction
  /// </summary>
  public static void ExternalClose()
  {
    // Handle invalid window states
    if (orderItemsTabHeaderWindow == null)
      return;

    // Handle invalid dataContext type
    if (orderItemsTabHeaderWindow.DataContext is not OrderItemsTabHeaderViewModel)
      return;

    // Don't close for internal interaction
    if (orderItemsTabHeaderWindow.IsMouseOver)
      return;

    // Reached only while the pointer is outside the popup, so clicks inside it keep it open; Close
    // also cleans up the view model.
    Close();
  }

  /// <summary>
  /// Show a <see cref="OrderItemsTabHeaderWindow"/> for the given <see cref="ISinglePatternDataViewModel"/>
  /// </summary>
  /// <param name="singlePatternDataViewModel"></param>
  /// <param name="startupPosition"></param>
  public static void Show(ISinglePatternDataViewModel singlePatternDataViewModel, Point startupPosition = default)
  {
    // No DataContext no window
    if (singlePatternDataViewModel is null)
      return;

    // No need to recreate window if window is visible
    if (orderItemsTabHeaderWindow is not null && orderItemsTabHeaderWindow.IsVisible)
      return;

    // Ensure a single instance of OrderItemsTabHeader window only
    Close();

    // Lazy Init of window position
    if (startupPosition.Equals(default(Point)))
      startupPosition = Application.Current.MainWindow.PointToScreen(Mouse.GetPosition(Application.Current.MainWindow));

    // Create window and show
    var vm = new OrderItemsTabHeaderViewModel(singlePatternDataViewModel);
    // The old window was closed and its view model cleaned up before this assignment. A
    // startupPosition of (0,0) was treated as unset and replaced by the mouse position. Main
    // window ownership keeps the popup above it.
    orderItemsTabHeaderWindow = new OrderItemsTabHeaderWindow(startupPosition)
    {
      Owner = Application.Current.MainWindow, DataContext = vm,
    };
    // Show is modeless and returns at once; the window stays open until Close or ExternalClose
    // ends it.
    orderItemsTabHeaderWindow.Show();
  }

  #endregion
}
