/*
 * Serves the drawing tools' cursors as static properties, each fetching a Cursor from one shared
 * ResourceDictionaryWrapper by the calling property's name. This class caches nothing, so every
 * property read repeats the lookup. When the dictionary has no entry for a key, the arrow cursor
 * is returned instead of null.
 */
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Phx.Components.UI.GksViews.Common.Helpers;

namespace Phx.Components.UI.GksViews.Common.Resources
{
    /// <summary>
    /// Exposes the mouse cursors of the grading and line shape views' drawing tools; each property
    /// looks up the cursor whose key equals its own name, as ColorResource and BrushResource do.
    /// </summary>
    public class MouseCursorResource
    {
        /// <summary>
        /// Shared by every property and set exactly once by the static constructor, which runs
        /// before any property here is read.
        /// </summary>
        private static readonly ResourceDictionaryWrapper<MouseCursorResource> ResourceDictionaryWrapper;

        static MouseCursorResource()
        {
            ResourceDictionaryWrapper = new ResourceDictionaryWrapper<MouseCursorResource>();
        }

        /// <summary>
        /// A property's name is its dictionary key, so adding a cursor means adding a property
        /// named exactly like the entry. Renaming Eraser, for example, would look up the new name
        /// instead and fall back to the arrow if that entry is absent.
        /// </summary>
        public static Cursor ArrangePointsHorizontal => GetCursorFromDictionary();
        public static Cursor ArrangePointsVertical => GetCursorFromDictionary();
        public static Cursor CopyDimension => GetCursorFromDictionary();
        public static Cursor CopyLineProperties => GetCursorFromDictionary();
        public static Cursor Eraser => GetCursorFromDictionary();
        public static Cursor HorizontalControlDimensioning => GetCursorFromDictionary();
        public static Cursor HorizontalDimensioning => GetCursorFromDictionary();
        public static Cursor MarkingPoint => GetCursorFromDictionary();
        public static Cursor MarkingPointMirrored => GetCursorFromDictionary();
        public static Cursor MirrorPointsHorizontalOnOtherPoint => GetCursorFromDictionary();
        public static Cursor MirrorPointsVerticalOnOtherPoint => GetCursorFromDictionary();
        public static Cursor Mirroring => GetCursorFromDictionary();
        public static Cursor MirroringCustom => GetCursorFromDictionary();
        public static Cursor Move => GetCursorFromDictionary();
        public static Cursor MoveHorizontal => GetCursorFromDictionary();
        public static Cursor MoveVertical => GetCursorFromDictionary();
        public static Cursor NewKnittingRange => GetCursorFromDictionary();
        public static Cursor ResizeDiagonalRightBottom => GetCursorFromDictionary();
        public static Cursor ResizeDiagonalRightTop => GetCursorFromDictionary();
        public static Cursor ResizeHorizontal => GetCursorFromDictionary();
        public static Cursor ResizeVertical => GetCursorFromDictionary();
        public static Cursor ShapePoint => GetCursorFromDictionary();
        public static Cursor ShapePointMirrored => GetCursorFromDictionary();
        public static Cursor VerticalControlDimensioning => GetCursorFromDictionary();
        public static Cursor VerticalDimensioning => GetCursorFromDictionary();

        /// <summary>
        /// A missing entry gives the arrow cursor, as the raster views' CursorResources does.
        /// </summary>
        private static Cursor GetCursorFromDictionary([CallerMemberName] string key = "")
        {
            // CallerMemberName fills key with the name of the property that called, so reading
            // ArrangePointsHorizontal looks up "ArrangePointsHorizontal".
            var obj = ResourceDictionaryWrapper.GetValue(key);
            // The as cast turns a non-null entry that is not a Cursor into null, so only a missing
            // entry yields Cursors.Arrow.
            return obj == null ? Cursors.Arrow : obj as Cursor;
        }
    }
}
