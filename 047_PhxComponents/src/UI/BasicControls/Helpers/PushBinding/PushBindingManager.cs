/*
 * Exposes a per-element PushBindingCollection through an attached property and creates it on first
 * read. This way, PushBinding children added to the property in XAML receive a collection already
 * tied to that element.
 */
using System.Windows;
namespace Phx.Components.UI.BasicControls.Helpers.PushBinding
{
    /// <summary>
    /// Manages PushBinding logic
    /// </summary>
    public static class PushBindingManager
    {
        public static readonly DependencyProperty PushBindingsProperty = DependencyProperty.RegisterAttached(
            "PushBindingsInternal",
            typeof(PushBindingCollection),
            typeof(PushBindingManager),
            new UIPropertyMetadata(null));

        public static PushBindingCollection GetPushBindings(FrameworkElement obj)
        {
            if (obj.GetValue(PushBindingsProperty) == null)
            {
                // Passing obj makes that element the target for every binding later added to this
                // collection.
                obj.SetValue(PushBindingsProperty, new PushBindingCollection(obj));
            }

            return (PushBindingCollection)obj.GetValue(PushBindingsProperty);
        }

        public static void SetPushBindings(FrameworkElement obj, PushBindingCollection value)
        {
            // A collection set here keeps whatever target element it was constructed with, which
            // need not be obj.
            obj.SetValue(PushBindingsProperty, value);
        }
    }
}
