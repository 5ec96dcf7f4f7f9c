using System.Windows;
using System.Windows.Data;

namespace Phx.Components.UI.BasicControls.Helpers.PushBinding
{
    /// <summary>
    /// Pushes the value of a (read-only) property of the element it is attached to into a property
    /// of the element's DataContext: TargetProperty names the element's property, Path the data
    /// context's. <see cref="PushBindingCollection"/> wires each binding to its element.
    /// </summary>
    public class PushBinding : Freezable
    {
        public static readonly DependencyProperty TargetPropertyListenerProperty = DependencyProperty.Register(
            "TargetPropertyListener", typeof(object), typeof(PushBinding), new UIPropertyMetadata(null, OnTargetPropertyListenerChanged));

        public static readonly DependencyProperty TargetPropertyMirrorProperty = DependencyProperty.Register(
            "TargetPropertyMirror", typeof(object), typeof(PushBinding));

        /// <summary>
        /// The name of the element's property whose value is pushed.
        /// </summary>
        public string TargetProperty { get; set; }

        /// <summary>
        /// The path, relative to the element's DataContext, that receives the value.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Listens to TargetProperty of the element and mirrors every value into Path of its
        /// DataContext (also after the DataContext changes).
        /// </summary>
        public void SetupTargetBinding(FrameworkElement targetObject)
        {
            if (targetObject == null || string.IsNullOrEmpty(TargetProperty))
            {
                return;
            }

            BindingOperations.SetBinding(this, TargetPropertyListenerProperty,
                new Binding(TargetProperty) { Source = targetObject, Mode = BindingMode.OneWay });
            BindingOperations.SetBinding(this, TargetPropertyMirrorProperty,
                new Binding(string.IsNullOrEmpty(Path) ? "DataContext" : "DataContext." + Path) { Source = targetObject, Mode = BindingMode.OneWayToSource });
        }

        private static void OnTargetPropertyListenerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.SetValue(TargetPropertyMirrorProperty, e.NewValue);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new PushBinding();
        }
    }
}
