/*
 * A content control with a boolean IsDetailsVisible property, false by default. Every change to
 * that value raises the bubbling DetailsVisibility routed event from the control itself, so
 * ancestors in the element tree can react to a detail area being shown or hidden.
 */
namespace Phx.Components.UI.VmControls.Common.NewColorSelection;

using System.Windows;
using System.Windows.Controls;

public class ColorItemControl : ContentControl
{
    public static readonly DependencyProperty IsDetailsVisibleProperty =
        DependencyProperty.Register(
            nameof(IsDetailsVisible),
            typeof(bool),
            typeof(ColorItemControl),
            new PropertyMetadata(false, OnIsDetailsVisibleChanged));

    /// <summary>
    /// Bubble routing passes the event upward from the item through its ancestors, so a handler on
    /// a containing element catches it for every item.
    /// </summary>
    public static readonly RoutedEvent DetailsVisibilityEvent = EventManager.RegisterRoutedEvent(
        nameof(DetailsVisibility),
        RoutingStrategy.Bubble,
        typeof(RoutedEventHandler),
        typeof(ColorItemControl));

    private static void OnIsDetailsVisibleChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
        // The as-cast gives null for any other DependencyObject, and the null check then skips
        // raising the event.
        ColorItemControl colorItemControl = dependencyObject as ColorItemControl;

        if (colorItemControl != null)
        {
            // The event args carry only the event identity and not the new value, so handlers have
            // to read IsDetailsVisible from the source.
            RoutedEventArgs raiseableEvent = new RoutedEventArgs(DetailsVisibilityEvent);

            colorItemControl.RaiseEvent(raiseableEvent);
        }
    }

    /// <summary>
    /// Values of the <see cref="IsDetailsVisibleProperty"/> dependency property.
    /// </summary>
    public bool IsDetailsVisible
    {
        get { return (bool)GetValue(IsDetailsVisibleProperty); }
        set { SetValue(IsDetailsVisibleProperty, value); }
    }

    /// <summary>
    /// Raised when the <see cref="IsDetailsVisibleProperty"/> dependency property changes.
    /// </summary>
    public event RoutedEventHandler DetailsVisibility
    {
        add { AddHandler(DetailsVisibilityEvent, value); }
        remove { RemoveHandler(DetailsVisibilityEvent, value); }
    }
}
