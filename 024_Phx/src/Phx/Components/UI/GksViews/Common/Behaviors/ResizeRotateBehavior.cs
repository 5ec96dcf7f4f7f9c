/*
 * Holds two behaviors that put handles on a FrameworkElement by adding adorners to its adorner
 * layer when IsActive turns true. When IsActive turns false, they remove every adorner the layer
 * holds for that element. ResizeRotateBehavior chooses between ResizeRotateAdorner and
 * RotateAdorner based on CanResize at the moment of activation. RotateBehavior always adds a
 * RotateAdorner. Both ignore changes that arrive before the behavior is attached, and those
 * changes are not replayed later.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using Microsoft.Xaml.Behaviors;
using Phx.Components.UI.GksViews.Common.Adorners;

namespace Phx.Components.UI.GksViews.Common.Behaviors;

public class ResizeRotateBehavior : Behavior<FrameworkElement>
{
    /// <summary>
    /// CanResize is read only when IsActive becomes true; changing it while active does not swap
    /// the adorner.
    /// </summary>
    public static readonly DependencyProperty CanResizeProperty = DependencyProperty.Register(
        "CanResize", typeof(bool), typeof(ResizeRotateBehavior), new PropertyMetadata(false));

    public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
        "IsActive", typeof(bool), typeof(ResizeRotateBehavior), new FrameworkPropertyMetadata(false, IsActivePropertyChangedCallback));

    private static void IsActivePropertyChangedCallback(DependencyObject dependencyObject,
                                                        DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
        // This pattern exits both for a different type and for a behavior whose AssociatedObject
        // is still null.
        if (dependencyObject is not ResizeRotateBehavior { AssociatedObject: not null } resizeRotateBehavior)
        {
            return;
        }

        var adornerLayer = AdornerLayer.GetAdornerLayer(resizeRotateBehavior.AssociatedObject);

        if (adornerLayer == null)
        {
            return;
        }

        if (dependencyPropertyChangedEventArgs.NewValue.ToBool() == false)
        {
            // This removes all adorners on the element, including ones that other code has added.
            List<Adorner>? adorners = adornerLayer.GetAdorners(resizeRotateBehavior.AssociatedObject)?.ToList();
            adorners?.ForEach(item => adornerLayer.Remove(item));
        }
        else
        {
            if (resizeRotateBehavior.CanResize)
            {
                // Each false-to-true change adds a fresh adorner.
                adornerLayer.Add(new ResizeRotateAdorner(resizeRotateBehavior.AssociatedObject));
            }
            else
            {
                adornerLayer.Add(new RotateAdorner(resizeRotateBehavior.AssociatedObject));
            }
        }
    }

    public bool IsActive
    {
        get => (bool)GetValue(IsActiveProperty);
        set => SetValue(IsActiveProperty, value);
    }

    public bool CanResize
    {
        get => (bool)GetValue(CanResizeProperty);
        set => SetValue(CanResizeProperty, value);
    }
}

public class RotateBehavior : Behavior<FrameworkElement>
{
    public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
        "IsActive", typeof(bool), typeof(RotateBehavior), new FrameworkPropertyMetadata(false, IsActivePropertyChangedCallback));

    private static void IsActivePropertyChangedCallback(DependencyObject dependencyObject,
                                                        DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
        if (dependencyObject is not RotateBehavior {AssociatedObject: not null } resizeRotateBehavior)
        {
            return;
        }

        var adornerLayer = AdornerLayer.GetAdornerLayer(resizeRotateBehavior.AssociatedObject);

        // Unlike the class above, the null-layer check sits inside each branch. On activation, the
        // ?. simply skips the Add.
        if (dependencyPropertyChangedEventArgs.NewValue.ToBool() == false)
        {
            if (adornerLayer == null)
            {
                return;
            }
            var adorners = adornerLayer.GetAdorners(resizeRotateBehavior.AssociatedObject)?.ToList();
            adorners?.ForEach(item => adornerLayer.Remove(item));
        }
        else
        {
            adornerLayer?.Add(new RotateAdorner(resizeRotateBehavior.AssociatedObject));
        }
    }

    public bool IsActive
    {
        get => (bool)GetValue(IsActiveProperty);
        set => SetValue(IsActiveProperty, value);
    }
}
