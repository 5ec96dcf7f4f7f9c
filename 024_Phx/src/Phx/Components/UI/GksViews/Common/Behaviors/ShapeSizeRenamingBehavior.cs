/*
 * When a ribbon Button inside a ContextMenu is clicked, the element the menu was opened for is put
 * into rename edit mode through RenamingBehavior.EnterEditMode.
 */
using System.Windows;
using Microsoft.Xaml.Behaviors;
using Phx.Components.UI.BasicControls.Behavior;
using Phx.Components.UI.BasicControls.Helpers;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;

using Button = ActiproSoftware.Windows.Controls.Ribbon.Controls.Button;

namespace Phx.Components.UI.GksViews.Common.Behaviors;

public class ShapeSizeRenamingBehavior : Behavior<Button>
{
    protected override void OnAttached()
    {
        AssociatedObject.Click += AssociatedObjectOnClick;
        base.OnAttached();
    }

    protected override void OnDetaching()
    {
        AssociatedObject.Click -= AssociatedObjectOnClick;
        base.OnDetaching();
    }

    private void AssociatedObjectOnClick(object sender, RoutedEventArgs routedEventArgs)
    {
        // This walks up from the button to its ContextMenu. If the button is not in a menu, or the
        // menu has no PlacementTarget, nothing happens.
        ContextMenu contextMenu = (sender as Button)!.FindAncestor<ContextMenu>();
        var targetUiElement = contextMenu?.PlacementTarget;
        if (targetUiElement != null)
        {
            RenamingBehavior.EnterEditMode(targetUiElement);
        }
    }
}
