/*
 * Attached behavior for keyboard renaming on a RenamingTextBlock: F2 switches it into edit mode,
 * Enter leaves edit mode and Escape cancels editing. EnterEditMode is public so other code can
 * start editing on an element that contains such a block.
 */
#region

using System.Windows;
using System.Windows.Input;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.BasicControls.Helpers;

#endregion

namespace Phx.Components.UI.BasicControls.Behavior;

public static class RenamingBehavior
{
    public static readonly DependencyProperty IsEnabledProperty =
        DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(RenamingBehavior),
            new UIPropertyMetadata(false, OnIsEnabledChanged));

    /// <summary>
    /// Returns the block found under element, or null when none is found, in which case nothing
    /// changes.
    /// </summary>
    public static RenamingTextBlock? EnterEditMode(UIElement element)
    {
        var renamingTextblock = FindRenamingTextBlock(element);
        if (renamingTextblock != null) renamingTextblock.IsEditMode = true;
        return renamingTextblock;
    }

    public static bool GetIsEnabled(DependencyObject obj)
    {
        // A null target reads as disabled, and SetIsEnabled ignores null, instead of either
        // throwing.
        return obj != null && (bool)obj.GetValue(IsEnabledProperty);
    }

    public static void SetIsEnabled(DependencyObject obj, bool value)
    {
        if (obj != null) obj.SetValue(IsEnabledProperty, value);
    }

    private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Only a change to true subscribes; the handler may end up on any UIElement but acts only
        // when that element is itself a RenamingTextBlock.
        if ((bool)e.NewValue)
            if (d is UIElement element)
                element.KeyDown += UiElementKeyDown;
    }

    private static void UiElementKeyDown(object sender, KeyEventArgs e)
    {
        if (sender is RenamingTextBlock renamingtextblock)
        {
            if (e.Key == Key.F2)
            {
                EnterEditMode(renamingtextblock);
            }

            else if (e.Key == Key.Enter)
            {
                ExitEditMode(renamingtextblock);
            }

            else if (e.Key == Key.Escape)
            {
                CancelEditMode(renamingtextblock);
            }
        }
    }

    private static void ExitEditMode(UIElement element)
    {
        var renamingTextblock = FindRenamingTextBlock(element);
        if (renamingTextblock != null) renamingTextblock.IsEditMode = false;
    }

    private static void CancelEditMode(UIElement element)
    {
        var renamingTextblock = FindRenamingTextBlock(element);
        // Outside edit mode there is nothing to cancel, and cancelling would overwrite the text.
        if (renamingTextblock?.IsEditMode == true) renamingTextblock.CancelEditing();
    }

    private static RenamingTextBlock? FindRenamingTextBlock(UIElement parent)
    {
        // Both searches run every time: FindChild with an empty name first, and FindNearestChild's
        // result is used only when the first one returns null.
        var visualrenamingTextBlock = VisualHelperClass.FindChild<RenamingTextBlock>(parent, "");
        var logicalrenamingTextBlock = VisualHelperClass.FindNearestChild<RenamingTextBlock>(parent);
        if (visualrenamingTextBlock == null) visualrenamingTextBlock = logicalrenamingTextBlock;
        return visualrenamingTextBlock;
    }
}
