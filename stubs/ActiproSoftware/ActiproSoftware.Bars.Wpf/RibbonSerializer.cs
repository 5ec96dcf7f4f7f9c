// Stand-in for ActiproSoftware.Windows.Controls.Bars.Serialization.RibbonSerializer: writes the keys
// of the ribbon's quick access toolbar items as XML and puts the ribbon's controls with those keys
// back on the toolbar.
using System;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using ActiproSoftware.Windows.Controls.Bars.Primitives;

namespace ActiproSoftware.Windows.Controls.Bars
{
    [Flags]
    public enum RibbonSerializerOptions
    {
        None = 0,
        QuickAccessToolBarItems = 1,
        All = QuickAccessToolBarItems,
    }

    public class RibbonSerializer
    {
        public string Serialize(Ribbon ribbon, RibbonSerializerOptions options)
        {
            var root = new XElement("Ribbon");
            if (options.HasFlag(RibbonSerializerOptions.QuickAccessToolBarItems))
                root.Add(new XElement("QuickAccessToolBarItems",
                    ribbon.QuickAccessToolBarItems.Select(KeyOf).Where(k => k != null).Select(k => new XElement("Item", new XAttribute("Key", k)))));
            return root.ToString();
        }

        public void Deserialize(Ribbon ribbon, string data, RibbonSerializerOptions options)
        {
            if (!options.HasFlag(RibbonSerializerOptions.QuickAccessToolBarItems)) return;
            var keys = XElement.Parse(data).Element("QuickAccessToolBarItems")?.Elements("Item").Select(e => (string)e.Attribute("Key")).ToList();
            if (keys == null) return;
            ribbon.QuickAccessToolBarItems.Clear();
            foreach (var key in keys)
            {
                var control = FindByKey(ribbon, key);
                if (control != null) ribbon.QuickAccessToolBarItems.Add(control);
            }
        }

        private static string KeyOf(FrameworkElement element) => element switch
        {
            BarButton button => button.Key,
            BarPopupButtonBase popup => popup.Key,
            BarMenuItem item => item.Key,
            _ => null,
        };

        private static FrameworkElement FindByKey(DependencyObject parent, string key)
        {
            foreach (var child in LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>())
            {
                if (child is FrameworkElement element && KeyOf(element) == key) return element;
                var found = FindByKey(child, key);
                if (found != null) return found;
            }
            return null;
        }
    }
}
