/*
 * Scales a Shape's StrokeThickness inversely to ZoomValue so the stroke keeps its on-screen width
 * as zoom changes. The result is the thickness captured at attach divided by the zoom. For
 * example, a thickness of 2 at zoom 4 becomes 0.5, which the 4x scale draws as 2 units wide.
 */
using System.Windows;
using System.Windows.Shapes;
using Microsoft.Xaml.Behaviors;

namespace Phx.Components.UI.GksViews.Common.Behaviors
{
    public class StrokeZoomCompensationBehavior : Behavior<Shape>
    {

        /// <summary>
        /// Registered under the same name as the CLR property ZoomValue; XAML bindings
        /// go through the property name.
        /// </summary>
        public static readonly DependencyProperty ZoomValueProperty = DependencyProperty.Register(
            nameof(ZoomValue), typeof(double), typeof(StrokeZoomCompensationBehavior),
            new FrameworkPropertyMetadata(0.0, PropertyChangedCallback));

        /// <summary>
        /// Captured once in OnAttached; any StrokeThickness set by other code afterwards is
        /// overwritten at the next zoom change.
        /// </summary>
        private double startUpStrokeThickness;


        public double ZoomValue
        {
            get => (double)GetValue(ZoomValueProperty);
            set => SetValue(ZoomValueProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            startUpStrokeThickness = AssociatedObject.StrokeThickness;
        }

        private static void PropertyChangedCallback(DependencyObject dependencyObject,
                                                    DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (dependencyObject is not StrokeZoomCompensationBehavior behavior)
            {
                return;
            }

            // A zoom change that arrives before attaching is ignored, and the stroke stays as it
            // was until the next change.
            if (behavior.AssociatedObject == null)
            {
                return;
            }

            // A ZoomValue of 0 produces positive infinity under double division, or NaN when the
            // captured thickness is also 0.
            behavior.AssociatedObject.StrokeThickness = behavior.startUpStrokeThickness / (double)dependencyPropertyChangedEventArgs.NewValue;
        }
    }
}
