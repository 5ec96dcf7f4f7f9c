using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.ColorArrangementList;

namespace Phx.Components.UI.MainWindow.View.ToolWindowContent.ColorArrangementList.Behaviors;

/// <summary>
/// Behavior that scrolls into view to the given <see cref="ColorArrangementItemWrapperViewModel"/> element.
/// </summary>
public class MoveColorArrangementIntoViewBehavior : Behavior<ListBox>
{
    /// <summary>
    /// The dependency property for the element to move into view.
    /// </summary>
    public static readonly DependencyProperty KnittingElementToMoveProperty =
        DependencyProperty.Register(nameof(KnittingElementToMove), typeof(ColorArrangementItemWrapperViewModel), typeof(MoveColorArrangementIntoViewBehavior), new FrameworkPropertyMetadata(default(ColorArrangementItemWrapperViewModel), KnittingElementPropertyChangedCallback));

    /// <summary>
    /// The element to move into view.
    /// </summary>
    public ColorArrangementItemWrapperViewModel KnittingElementToMove
    {
        get => (ColorArrangementItemWrapperViewModel)GetValue(KnittingElementToMoveProperty);
        set => SetValue(KnittingElementToMoveProperty, value);
    }

    /// <summary>
    /// Runs on every change of the bound element, including a change to null; an unchanged value
    /// raises no callback, so setting the same element twice does not scroll again.
    /// </summary>
    private static void KnittingElementPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
        // Guards the cast; the property is registered only on this behavior type, so other owners
        // are not expected.
        if (dependencyObject is not MoveColorArrangementIntoViewBehavior moveColorArrangementIntoViewBehavior)
        {
            return;
        }

        // AssociatedObject is null while the behavior is detached, so a value change before attach
        // or after detach would throw here.
        moveColorArrangementIntoViewBehavior.AssociatedObject.ScrollIntoView(dependencyPropertyChangedEventArgs.NewValue);
    }
}
