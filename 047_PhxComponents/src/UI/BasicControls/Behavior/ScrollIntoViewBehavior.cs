/*
 * Provides an attached bool property. When it is set to true on a ListBox, the list box scrolls to
 * the item at Items.CurrentPosition each time the current item changes. The handler for each list
 * box is stored so that setting the property to false can unsubscribe it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.BasicControls.Behavior;

public class ScrollIntoViewBehavior : DependencyObject
{
    #region Has Dependency Property (markup)

    public static readonly DependencyProperty IsAutoScrollToCurrentItemProperty = DependencyProperty.RegisterAttached(
        "IsAutoScrollToCurrentItem",
        typeof(bool),
        typeof(ScrollIntoViewBehavior),
        new UIPropertyMetadata(false, OnIsAutoScrollToCurrentItemChanged));

    /// <summary>
    /// ConditionalWeakTable does not keep a list box alive just because its handler is stored here.
    /// </summary>
    private static readonly ConditionalWeakTable<ListBox, EventHandler> Handlers = new();

    public static bool GetIsAutoScrollToCurrentItem(DependencyObject obj) => (bool)obj.GetValue(IsAutoScrollToCurrentItemProperty);

    public static void OnAutoScrollToCurrentItem(ListBox? listBox, int index)
    {
        // CurrentPosition is -1 when there is no current item, and this check ignores that case
        // along with indexes past the end.
        if (listBox is null || listBox.Items.Count <= index || index < 0)
        {
            return;
        }

        listBox.ScrollIntoView(listBox.Items[index]!);
    }

    public static void SetIsAutoScrollToCurrentItem(DependencyObject obj, bool value) => obj.SetValue(IsAutoScrollToCurrentItemProperty, value);

    private static void OnIsAutoScrollToCurrentItemChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
        // On any element other than a ListBox, the property is stored but has no effect.
        if (dependencyObject is ListBox listBox)
        {
            var items = listBox.Items;
            var value = (bool)e.NewValue;

            // The handler reads CurrentPosition when the event fires, not when it is subscribed.
            void EventHandlerNativeMethod(object? s1, EventArgs e2) => OnAutoScrollToCurrentItem(listBox, listBox.Items.CurrentPosition);

            if (value)
            {
                EventHandler handler = EventHandlerNativeMethod;
                Handlers.AddOrUpdate(listBox, handler);
                listBox.Items.CurrentChanged += handler;
            }
            else if (Handlers.TryGetValue(listBox, out var subscribed))
            {
                items.CurrentChanged -= subscribed;
                Handlers.Remove(listBox);
            }
        }
    }

    #endregion
}
