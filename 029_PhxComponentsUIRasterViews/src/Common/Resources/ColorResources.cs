#region Using

using System.Runtime.CompilerServices;
using System.Windows.Media;

using Phx.Components.UI.BasicControls.Helpers;

#endregion

namespace Phx.Components.UI.RasterViews.Common.Resources
{
    /// <summary>
    ///     Klasse um für den Zugriff auf Farben aus dem ResourceDictionary.
    ///     Nur hier werden die einzelnen keys definiert die im generischen Zugriff verwendet werden.
    /// </summary>
    public class ColorResources
    {
        /// <summary>
        /// A single static wrapper serves all brush properties; each property name is its resource
        /// key.
        /// </summary>
        private static readonly ResourceDictionaryWrapper<ColorResources> ResourceDictionaryWrapper;

        static ColorResources()
        {
            ResourceDictionaryWrapper = new ResourceDictionaryWrapper<ColorResources>();
        }

        /// <summary>
        /// Each access looks the brush up again, so a change in the dictionary shows on the next
        /// read.
        /// </summary>
        public static Brush ActionValidTargetFill => GetBrushFromDictionary();

        public static Brush CursorEchoBoundingAreaFillDefault => GetBrushFromDictionary();

        /// <summary>
        ///     Diese Farbe wird für das Cursor Echo im Bereich einer Selektion verwendet.
        /// </summary>
        public static Brush CursorEchoFillWithSelection => GetBrushFromDictionary();

        /// <summary>
        ///     Diese Farbe wird für das Cursor Echo im Bereichs einer MarschingAnts-Selektion mit Strickattriutenverwendet.
        /// </summary>
        public static Brush CursorEchoMarchingAntsFillWithDrawingAttribute => GetBrushFromDictionary();

        public static Brush DrawingEchoFill => GetBrushFromDictionary();

        public static Brush ErrorPanelBackgroundBrush => GetBrushFromDictionary();

        /// <summary>
        ///     dunkelorange
        /// </summary>
        public static Brush HitPointBoundingFillBrush => GetBrushFromDictionary();

        /// <summary>
        ///     leicht transparent-weiße Hintergrundfarbe für Hittestelement MouseOver-Modus
        /// </summary>
        public static Brush HitPointBoundingRectMouseOverFill => GetBrushFromDictionary();

        /// <summary>
        ///     schwarze Linie mit 1Pixel Breite
        /// </summary>
        public static Brush HitPointBoundingStandardPen => GetBrushFromDictionary();

        public static Brush PopupBackgroundBlack => GetBrushFromDictionary();

        public static Brush RelatedFill => GetBrushFromDictionary();

        public static Brush SelectionBoundingRectFillBrush => GetBrushFromDictionary();

        public static Brush StandardBlack => GetBrushFromDictionary();

        /// <summary>
        ///     Brush für die Hittestelemente mit duplicates
        /// </summary>
        public static Brush StandardFillMultiCopy => GetBrushFromDictionary();

        /// <summary>
        ///     weißer Vordergrund
        /// </summary>
        public static Brush StandardMouseOver => GetBrushFromDictionary();

        /// <summary>
        ///     weißer Hintergrund für Hittestelement MouseOver-Modus
        /// </summary>
        public static Brush StandardMouseOverFill => GetBrushFromDictionary();

        /// <summary>
        ///     weißer Hintergrund für Hittestelemente mit duplicates im MouseOver-Modus
        /// </summary>
        public static Brush StandardMouseOverFillMultiCopy => GetBrushFromDictionary();

        /// <summary>
        ///     Stift für die Hittestelemente mit duplicates
        /// </summary>
        public static Brush StandardPenMultiCopy => GetBrushFromDictionary();

        /// <summary>
        ///     transparent
        /// </summary>
        public static Brush Transparent => GetBrushFromDictionary();
        /// <summary>
        ///     SolidColorBrush
        /// </summary>
        public static Brush ShapeElementSelectedMouseOver => GetBrushFromDictionary();
        /// <summary>
        ///     SolidColorBrush
        /// </summary>
        public static Brush RasterShapeElementSelected => GetBrushFromDictionary();

        /// <summary>
        ///     SolidColorBrush
        /// </summary>
        public static Brush RasterShapeElementSelectedMouseOver => GetBrushFromDictionary();
        /// <summary>
        ///     SolidColorBrush
        /// </summary>
        public static Brush RasterShapeElementMouseOverFill => GetBrushFromDictionary();
        /// <summary>
        ///     SolidColorBrush
        /// </summary>
        public static Brush RasterShapeElementFill => GetBrushFromDictionary();
        /// <summary>
        ///     SolidColorBrush
        /// </summary>
        public static Brush MouseOverFillLight => GetBrushFromDictionary();
        /// <summary>
        ///     SolidColorBrush
        /// </summary>
        public static Brush ShapeElementSelected => GetBrushFromDictionary();

        /// <summary>
        ///     SolidColorBrush
        /// </summary>
        public static Brush ShapeElementHoleFill => GetBrushFromDictionary();

        public static Brush DartBrushImitatedNeck => GetBrushFromDictionary();

        public static Brush DartBrushStandard => GetBrushFromDictionary();

        public static Brush GoreBrushStandard => GetBrushFromDictionary();

        /// <summary>
        /// CallerMemberName passes the calling property's name as the key, so a property must be
        /// named exactly after its resource key.
        /// </summary>
        private static Brush GetBrushFromDictionary([CallerMemberName] string key = "")
        {
            var value1 = ResourceDictionaryWrapper.GetValue(key);
            // A missing key yields a transparent brush instead of null, so a lookup that finds
            // nothing draws nothing.
            if (value1 == null)
            {
                return Brushes.Transparent;
            }

            // A value that is present but not a Brush becomes null here, not transparent.
            return value1 as Brush;
        }
    }
}
