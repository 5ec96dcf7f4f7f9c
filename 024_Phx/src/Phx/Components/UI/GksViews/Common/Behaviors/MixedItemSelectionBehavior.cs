/*
 * Adds a MixedItemSelectionAdorner to a Canvas's adorner layer and keeps it in step with two
 * dependency properties. Zoom is pushed into the adorner's ZoomValue, and IsActive switches the
 * adorner through ActivateAdorner or DeactivateAdorner. Initialize creates the adorner with the
 * current Zoom and adds it to the layer. DetachEvents later removes it from that same cached
 * layer. Property changes that arrive before Initialize has created the adorner are dropped and
 * never replayed. The adorner is also constructed without the IsActive value.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.GksViews.Common.Adorners;

namespace Phx.Components.UI.GksViews.Common.Behaviors;

[Description("Enable Rubberband selection for a WPF listview object.")]
public class MixedItemSelectionBehavior : BehaviorBase<Canvas>
{
    #region DependencyProperties
    /// <summary>
    /// Zoom defaults to 1.0. The callback forwards each later change into the adorner, but only
    /// once Initialize has created it.
    /// </summary>
    public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register(
        "Zoom", typeof(double), typeof(MixedItemSelectionBehavior), new FrameworkPropertyMetadata(1.0, ZoomPropertyChangedCallback));

    private static void ZoomPropertyChangedCallback(DependencyObject dependencyObject,
                                                    DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
        if (dependencyObject is MixedItemSelectionBehavior mixedItemSelectionBehavior)
        {
            MixedItemSelectionAdorner? mixedItemSelectionAdorner = mixedItemSelectionBehavior.mixedItemAdorner;
            if (mixedItemSelectionAdorner == null)
            {
                return;
            }

            mixedItemSelectionAdorner.ZoomValue = dependencyPropertyChangedEventArgs.NewValue.ToDouble();
        }
    }

    public double Zoom
    {
        get => (double)GetValue(ZoomProperty);
        set => SetValue(ZoomProperty, value);
    }

    /// <summary>
    /// IsActive defaults to true. The callback is shared by name, so it checks e.Property below and
    /// acts only for this property.
    /// </summary>
    public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
        "IsActive", typeof(bool), typeof(MixedItemSelectionBehavior), new FrameworkPropertyMetadata(true, DependencyPropertyChanged));

    private static void DependencyPropertyChanged(DependencyObject dependencyObject,
                                                  DependencyPropertyChangedEventArgs e)
    {
        // While the designer runs, nothing is forwarded to the adorner.
        if (DesignerProperties.GetIsInDesignMode(dependencyObject))
        {
            return;
        }

        if (dependencyObject is not MixedItemSelectionBehavior mixedItemSelectionBehavior)
        {
            return;
        }

        if (Equals(e.OldValue, e.NewValue))
        {
            return;
        }

        // Before Initialize there is no adorner, so the change is lost rather than queued.
        if (mixedItemSelectionBehavior.mixedItemAdorner == null)
        {
            return;
        }

        if (e.Property == IsActiveProperty)
        {
            if (e.NewValue is true)
            {
                mixedItemSelectionBehavior.mixedItemAdorner.ActivateAdorner();
            }
            else
            {
                mixedItemSelectionBehavior.mixedItemAdorner.DeactivateAdorner();
            }
        }
    }

    public bool IsActive
    {
        get => (bool)GetValue(IsActiveProperty);
        set => SetValue(IsActiveProperty, value);
    }
    #endregion

    private MixedItemSelectionAdorner? mixedItemAdorner;

    private AdornerLayer? currentAdornerLayer;

    public override void Initialize()
    {
        base.Initialize();
        // The adorner only sees the Zoom value as of this moment; any later change reaches it
        // through ZoomPropertyChangedCallback.
        mixedItemAdorner = new MixedItemSelectionAdorner(AssociatedObject, Zoom);

        // The canvas must already have an adorner layer above it at this point, because
        // GetAdornerLayer returns null when there is none.
        currentAdornerLayer = AdornerLayer.GetAdornerLayer(AssociatedObject);
        currentAdornerLayer.Add(mixedItemAdorner);
    }

    public override void AttachEvents()
    {
        base.AttachEvents();
        AssociatedObject.MouseLeftButtonDown += AssociatedObjectOnMouseLeftButtonDown;
        // Clearing FocusVisualStyle stops WPF from drawing its keyboard focus rectangle around the
        // canvas.
        AssociatedObject.FocusVisualStyle = null;
    }

    public override void DetachEvents()
    {
        base.DetachEvents();
        // This removes the adorner from the layer cached in Initialize, so Initialize must have
        // run before detaching.
        currentAdornerLayer.Remove(mixedItemAdorner);
    }

    private void AssociatedObjectOnMouseLeftButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
    }
}
