/*
 * Exposes brushes looked up by key from a ResourceDictionaryWrapper that is created once in the
 * static constructor. Each property passes its own name as the key, so renaming a property changes
 * which entry it reads.
 */
using Phx.Components.UI.GksViews.Common.Helpers;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace Phx.Components.UI.GksViews.Common.Resources
{
    public class BrushResource
    {
        private static readonly ResourceDictionaryWrapper<BrushResource> ResourceDictionaryWrapper;

        static BrushResource()
        {
            ResourceDictionaryWrapper = new ResourceDictionaryWrapper<BrushResource>();
        }

        public static Brush FabricPieceBorderColorStandard => GetBrushFromDictionary();
        public static Brush ShapeSizeBorderColorMouseOver => GetBrushFromDictionary();
        public static Brush FabricPieceBorderColorMouseOver => GetBrushFromDictionary();

        private static Brush GetBrushFromDictionary([CallerMemberName] string key = "")
        {
            var obj = ResourceDictionaryWrapper.GetValue(key);
            // A missing entry yields the shared Brushes.Transparent instead of null.
            return obj == null ? Brushes.Transparent : obj as Brush;
        }
    }
}
