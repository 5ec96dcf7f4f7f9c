using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Microsoft.Xaml.Behaviors;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI.RasterViews.Common.Behaviors;

/// <summary>
/// Behavior to close the parent menu when the ComboBox's popup was closed.
/// </summary>
public class CloseMenuOnComboBoxPopupClosedBehavior : Behavior<ComboBox>
{
   /// <inheritdoc/>
   protected override void OnAttached()
   {
      base.OnAttached();
      AssociatedObject.DropDownClosed += OnDropDownClosed;
   }

   /// <inheritdoc/>
   protected override void OnDetaching()
   {
      AssociatedObject.DropDownClosed -= OnDropDownClosed;
      base.OnDetaching();
   }

   /// <summary>
   /// Closing the dropdown alone would leave the hosting menu open, so the parent menu's command
   /// runs and its context menu is closed.
   /// </summary>
   private void OnDropDownClosed(object sender, EventArgs e)
   {
      MenuItem parentMenu = (sender as FrameworkElement).FindVisualParent<MenuItem>();
      if (parentMenu != null)
      {
         // Runs the parent menu item's command, if one is bound.
         parentMenu.Command?.Execute(null);

         // The context menu is searched from the menu item, so this step is skipped when the combo
         // box is not inside a context menu.
         ContextMenu contextMenu = parentMenu.FindVisualParent<ContextMenu>();
         if (contextMenu != null)
         {
            contextMenu.IsOpen = false;
         }
      }
   }
}
