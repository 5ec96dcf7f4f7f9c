/*
 * Scrolls the associated ListBox to the value of KnittingElementToMove each time that property
 * changes.
 */
using Microsoft.Xaml.Behaviors;
using Phx.Components.UI.BasicControls.BaseClasses;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.MainWindow.View.ToolWindowContent.KnittingElementList.Behaviors;

public class MoveKnittingElementIntoViewBehavior : Behavior<ListBox>
{
  /// <summary>
  /// The change callback fires only when the stored value differs, so setting the same value again
  /// does not scroll.
  /// </summary>
  public static readonly DependencyProperty KnittingElementToMoveProperty = DependencyProperty.Register(
    nameof(KnittingElementToMove),
    typeof(BindingBase),
    typeof(MoveKnittingElementIntoViewBehavior),
    new FrameworkPropertyMetadata(null, KnittingElementPropertyChangedCallback));

  public BindingBase KnittingElementToMove
  {
    get => (BindingBase)this.GetValue(KnittingElementToMoveProperty);
    set => this.SetValue(KnittingElementToMoveProperty, value);
  }

  private static void KnittingElementPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
  {
    if (dependencyObject is not MoveKnittingElementIntoViewBehavior moveKnittingElementIntoViewBehavior)
    {
      return;
    }

    // This uses AssociatedObject, so it only works while the behavior is attached to a ListBox,
    // and NewValue is passed to ScrollIntoView as it is.
    moveKnittingElementIntoViewBehavior.AssociatedObject.ScrollIntoView(dependencyPropertyChangedEventArgs.NewValue);
  }
}
