/*
 * Sends key presses on the main panel to its GksViewViewModelBase data context. The element is
 * focused at attach time so its key events can arrive. Preview key-down reaches the view model
 * first; arrow keys are then marked handled unless they come from a text box.
 */
namespace Phx.Components.UI.GksViews.Common.Behaviors
{
  using Phx.Components.UI.BasicControls.BaseClasses;
  using Phx.Components.UI.GksViews.Common.ViewModels;
  using System.Windows;
  using System.Windows.Controls.Primitives;
  using System.Windows.Input;

  public class MainPanelKeyboardInteractionBehavior : BehaviorBase<FrameworkElement>
  {
    public override void AttachEvents()
    {
      base.AttachEvents();
      this.AssociatedObject.PreviewKeyDown += this.AssociatedObjectOnPreviewKeyDown;
      this.AssociatedObject.KeyDown += this.AssociatedObjectOnKeyDown;
      // Focus is requested at attach time so keys can arrive before the user clicks, which takes
      // effect only if the element is focusable.
      this.AssociatedObject.Focus();
    }

    public override void DetachEvents()
    {
      base.DetachEvents();
      this.AssociatedObject.KeyDown -= this.AssociatedObjectOnKeyDown;
      this.AssociatedObject.PreviewKeyDown -= this.AssociatedObjectOnPreviewKeyDown;
    }

    private void AssociatedObjectOnKeyDown(object sender, KeyEventArgs keyEventArgs)
    {
      (this.AssociatedObject.DataContext as GksViewViewModelBase)?.HandleKeyboardEvent(sender, keyEventArgs);
    }

    private void AssociatedObjectOnPreviewKeyDown(object sender, KeyEventArgs keyEventArgs)
    {
      (this.AssociatedObject.DataContext as GksViewViewModelBase)?.HandlePreviewKeyDown(keyEventArgs);
      
      // Text boxes keep their arrow keys for caret movement.
      if (keyEventArgs.OriginalSource is TextBoxBase)
      {
        return;
      }
      switch (keyEventArgs.Key)
      {
        case Key.Left:
        case Key.Up:
        case Key.Right:
        case Key.Down:
          // Marking arrows handled in the preview phase stops the bubbling KeyDown, so
          // AssociatedObjectOnKeyDown never sees them and the view model gets arrows only through
          // HandlePreviewKeyDown.
          keyEventArgs.Handled = true;
          break;
      }
    }
  }
}
