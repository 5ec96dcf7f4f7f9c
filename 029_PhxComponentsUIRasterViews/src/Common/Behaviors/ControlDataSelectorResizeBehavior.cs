/*
 * Reacts to size changes of the element it is attached to. The handler is hooked on attach and
 * unhooked on detach, and each change resets the sizing mode when the element is a PopUpWindow.
 */
using System.Windows;
using Microsoft.Xaml.Behaviors;
using Phx.Components.UI.BasicControls.Controls;

namespace Phx.Components.UI.RasterViews.Common.Behaviors;

/// <summary>
/// Behavior to resize a window when its content was resized.
/// </summary>
internal class ControlDataSelectorResizeBehavior : Behavior<FrameworkElement>
{
   /// <inheritdoc/>
   protected override void OnAttached()
   {
      base.OnAttached();

      AssociatedObject.SizeChanged += AssociatedObject_SizeChanged;
   }

   /// <inheritdoc/>
   protected override void OnDetaching()
   {
      AssociatedObject.SizeChanged -= AssociatedObject_SizeChanged;

      base.OnDetaching();
   }

   private void AssociatedObject_SizeChanged(object sender, SizeChangedEventArgs e)
   {
      // The pattern match both filters and casts, so for any other element type the handler does
      // nothing.
      if (AssociatedObject as PopUpWindow is PopUpWindow popUpWindow)
      {
         // Width is left as it is, and only the height follows the content again.
         popUpWindow.SizeToContent = SizeToContent.Height;
      }
   }
}
