/*
 * Turns Ctrl plus mouse wheel on the attached element into zoom steps on its SetupEditorViewModel
 * data context, and marks the wheel event handled so it does not scroll.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Input;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.Resources
{
  public class SetupEditorMouseWheelBehavior : Behavior<FrameworkElement>
  {
    protected override void OnAttached()
    {
      base.OnAttached();

      AssociatedObject.PreviewMouseWheel += OnPreviewMouseWheel;
    }

    protected override void OnDetaching()
    {
      base.OnDetaching();

      AssociatedObject.PreviewMouseWheel -= OnPreviewMouseWheel;
    }

    private bool isTriggered;

    private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
      // Modifiers must be exactly Control; Ctrl+Shift or a plain wheel pass through unhandled.
      if (System.Windows.Input.Keyboard.Modifiers != ModifierKeys.Control)
      {
        return;
      }

      if (!isTriggered)
      {
        isTriggered = true;
        // A negative Delta zooms down and a positive one zooms up.
        ChangeZoom(e.Delta < 0);
      }

      e.Handled = true;

    }

    private void ChangeZoom(bool zoomDown)
    {
      isTriggered = false;

      // With any other data context no zoom happens, yet the event is still marked handled.
      var dc = AssociatedObject.DataContext as SetupEditorViewModel;

      if (dc != null)
      {
        if (zoomDown)
        {
          dc.ZoomDown();
        }
        else
        {
          dc.ZoomUp();
        }
      }

    }

  }
}
