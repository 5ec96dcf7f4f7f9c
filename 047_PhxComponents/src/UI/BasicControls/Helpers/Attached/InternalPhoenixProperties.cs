/*
 * Registers three attached dependency properties on a static owner class: a corner radius, a
 * drag-over flag and a vertical scroll bar margin. Each one gets a static Get and Set pair that
 * reads or writes the value on any DependencyObject. That Get/Set pairing is what lets XAML set
 * these values with owner-qualified attribute syntax. No change callbacks or validation are
 * attached.
 */
using System.Windows;
namespace Phx.Components.UI.BasicControls.Helpers.Attached
{
    public static class InternalPhoenixProperties
    {
        /// <summary>
        /// No default value is given, so WPF falls back to default(CornerRadius), which is zero on
        /// every corner.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.RegisterAttached("CornerRadius", typeof(CornerRadius), typeof(InternalPhoenixProperties), new UIPropertyMetadata((PropertyChangedCallback)null));

        public static readonly DependencyProperty IsDragOverProperty = DependencyProperty.RegisterAttached("IsDragOver", typeof(bool), typeof(InternalPhoenixProperties), new PropertyMetadata(false));

        /// <summary>
        /// The default is a zero Thickness, and the metadata sets no layout options, so a change
        /// does not by itself invalidate measure or arrange.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarMarginProperty =
            DependencyProperty.RegisterAttached("VerticalScrollBarMargin", typeof(Thickness), typeof(InternalPhoenixProperties), new FrameworkPropertyMetadata(new Thickness(0)));

        public static CornerRadius GetCornerRadius(DependencyObject dp)
        {
            return (CornerRadius)dp.GetValue(CornerRadiusProperty);
        }

        public static bool GetIsDragOver(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsDragOverProperty);
        }

        public static Thickness GetVerticalScrollBarMargin(DependencyObject obj)
        {
            return (Thickness)obj.GetValue(VerticalScrollBarMarginProperty);
        }

        public static void SetCornerRadius(DependencyObject dp, CornerRadius value)
        {
            dp.SetValue(CornerRadiusProperty, value);
        }

        public static void SetIsDragOver(DependencyObject obj, bool value)
        {
            obj.SetValue(IsDragOverProperty, value);
        }

        public static void SetVerticalScrollBarMargin(DependencyObject obj, Thickness value)
        {
            obj.SetValue(VerticalScrollBarMarginProperty, value);
        }
    }
}
