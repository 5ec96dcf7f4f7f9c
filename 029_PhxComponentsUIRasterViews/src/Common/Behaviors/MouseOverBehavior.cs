/*
 * Exposes whether the pointer is over the associated element as a bindable flag: true on
 * MouseEnter, false on MouseLeave. The handlers are added on attach and removed on detach.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace Phx.Components.UI.RasterViews.Common.Behaviors
{
    internal class MouseOverBehavior : Behavior<FrameworkElement>
    {
        public bool IsMouseOverArea
        {
            get => (bool)GetValue(IsMouseOverAreaProperty);
            set => SetValue(IsMouseOverAreaProperty, value);
        }

        /// <summary>
        /// Defaults to false, so the flag reads false until the first MouseEnter after the behavior
        /// is attached.
        /// </summary>
        public static readonly DependencyProperty IsMouseOverAreaProperty =
            DependencyProperty.Register("IsMouseOverArea", typeof(bool), typeof(MouseOverBehavior),
                new PropertyMetadata(false));

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseLeave += AssociatedObjectOnMouseLeave;
            AssociatedObject.MouseEnter += AssociatedObjectOnMouseEnter;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseLeave -= AssociatedObjectOnMouseLeave;
            AssociatedObject.MouseEnter -= AssociatedObjectOnMouseEnter;
        }

        private void AssociatedObjectOnMouseEnter(object sender, MouseEventArgs e)
        {
            IsMouseOverArea = true;
        }

        private void AssociatedObjectOnMouseLeave(object sender, MouseEventArgs e)
        {
            IsMouseOverArea = false;
        }
    }
}
