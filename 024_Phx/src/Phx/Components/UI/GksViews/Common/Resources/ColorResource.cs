/*
 * Serves brushes for the views from a ResourceDictionaryWrapper keyed by property name, in the
 * same way as BrushResource. The wrapper is built once in the static constructor, before any
 * property is first read. Every property then forwards to GetBrushFromDictionary, and the compiler
 * supplies the property's own name as the key. Nothing is cached here, so each read repeats the
 * lookup. A key with no entry yields a transparent brush rather than null.
 */
using Phx.Components.UI.GksViews.Common.Helpers;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace Phx.Components.UI.GksViews.Common.Resources
{
    public class ColorResource
    {
        /// <summary>
        /// Created with ColorResource as the type argument and held apart from the instance in
        /// BrushResource. Being readonly, it cannot be replaced after the static constructor has
        /// set it.
        /// </summary>
        private static readonly ResourceDictionaryWrapper<ColorResource> ResourceDictionaryWrapper;

        /// <summary>
        /// A static constructor runs once per type, before the first static member is accessed, so
        /// no property getter ever sees this wrapper unset.
        /// </summary>
        static ColorResource()
        {
            ResourceDictionaryWrapper = new ResourceDictionaryWrapper<ColorResource>();
        }

        /// <summary>
        /// The key read here is "ActionHintGraphicColor", because CallerMemberName supplies the
        /// property name, so the dictionary entry must carry that very name.
        /// </summary>
        public static Brush ActionHintGraphicColor => GetBrushFromDictionary();
        public static Brush ActionInValidTarget => GetBrushFromDictionary();
        public static Brush ActionValidTargetBorder => GetBrushFromDictionary();
        public static Brush ActionValidTargetFill => GetBrushFromDictionary();
        public static Brush ActionValidTargetMouseOver => GetBrushFromDictionary();
        /// <summary>
        /// The ControlDimension keys come in pairs such as ControlDimensionStandard and
        /// ControlDimensionStandardMouseOver. Each is its own entry, so a missing MouseOver entry
        /// gives Transparent, not the matching base brush.
        /// </summary>
        public static Brush ControlDimensionInActive => GetBrushFromDictionary();
        public static Brush ControlDimensionSelected => GetBrushFromDictionary();
        public static Brush ControlDimensionSelectedMouseOver => GetBrushFromDictionary();
        public static Brush ControlDimensionStandard => GetBrushFromDictionary();
        public static Brush ControlDimensionStandardMouseOver => GetBrushFromDictionary();
        public static Brush ControlDimensionTarget => GetBrushFromDictionary();
        public static Brush ControlDimensionTargetMouseOver => GetBrushFromDictionary();
        /// <summary>
        /// DartBrushStandard, DartBrushImitatedNeck and GoreBrushStandard have "Brush" inside the
        /// name, so their dictionary entries must have it too.
        /// </summary>
        public static Brush DartBrushStandard => GetBrushFromDictionary();
        public static Brush DartBrushImitatedNeck => GetBrushFromDictionary();
        /// <summary>
        /// The Dimension keys are passed as full names, separate from the ControlDimension keys
        /// above. Nothing in this class maps one family onto the other.
        /// </summary>
        public static Brush DimensionInActive => GetBrushFromDictionary();
        public static Brush DimensionIsFormula => GetBrushFromDictionary();
        public static Brush DimensionIsFormulaMouseOver => GetBrushFromDictionary();
        public static Brush DimensionSelected => GetBrushFromDictionary();
        public static Brush DimensionSelectedMouseOver => GetBrushFromDictionary();
        public static Brush DimensionStandard => GetBrushFromDictionary();
        public static Brush DimensionStandardActive => GetBrushFromDictionary();
        public static Brush DimensionStandardMouseOver => GetBrushFromDictionary();
        public static Brush DimensionTarget => GetBrushFromDictionary();
        public static Brush DimensionTargetMouseOver => GetBrushFromDictionary();
        /// <summary>
        /// Some keys come in pairs, such as DrawingEchoBorder with DrawingEchoFill, Echo with
        /// EchoFill, and Error with ErrorFill. Each half is fetched on its own, so one may resolve
        /// while the other falls back to Transparent.
        /// </summary>
        public static Brush DrawingEchoBorder => GetBrushFromDictionary();
        public static Brush DrawingEchoFill => GetBrushFromDictionary();
        public static Brush Echo => GetBrushFromDictionary();
        public static Brush EchoFill => GetBrushFromDictionary();
        public static Brush Error => GetBrushFromDictionary();
        public static Brush ErrorFill => GetBrushFromDictionary();
        public static Brush FixedFill => GetBrushFromDictionary();
        public static Brush GoreBrushStandard => GetBrushFromDictionary();
        public static Brush GradingPointMirroringTransparent => GetBrushFromDictionary();
        public static Brush InActive => GetBrushFromDictionary();
        /// <summary>
        /// The MarkPoint border and fill keys repeat the same state names: Echo, InActive,
        /// Selected, Standard, Target and UnMirrored, with MouseOver where present. Nothing here
        /// builds keys from parts, so adding a state needs one property and one dictionary entry
        /// for each brush.
        /// </summary>
        public static Brush MarkLinePointBorder => GetBrushFromDictionary();
        public static Brush MarkLinePointFill => GetBrushFromDictionary();
        public static Brush MarkPointBorderEcho => GetBrushFromDictionary();
        public static Brush MarkPointBorderInActive => GetBrushFromDictionary();
        public static Brush MarkPointBorderSelected => GetBrushFromDictionary();
        public static Brush MarkPointBorderSelectedMouseOver => GetBrushFromDictionary();
        public static Brush MarkPointBorderStandard => GetBrushFromDictionary();
        public static Brush MarkPointBorderStandardMouseOver => GetBrushFromDictionary();
        public static Brush MarkPointBorderTarget => GetBrushFromDictionary();
        public static Brush MarkPointBorderTargetMouseOver => GetBrushFromDictionary();
        public static Brush MarkPointBorderUnMirrored => GetBrushFromDictionary();
        public static Brush MarkPointBorderUnMirroredMouseOver => GetBrushFromDictionary();
        public static Brush MarkPointFillEcho => GetBrushFromDictionary();
        public static Brush MarkPointFillInActive => GetBrushFromDictionary();
        public static Brush MarkPointFillSelected => GetBrushFromDictionary();
        public static Brush MarkPointFillSelectedMouseOver => GetBrushFromDictionary();
        public static Brush MarkPointFillStandard => GetBrushFromDictionary();
        public static Brush MarkPointFillStandardMouseOver => GetBrushFromDictionary();
        public static Brush MarkPointFillTarget => GetBrushFromDictionary();
        public static Brush MarkPointFillTargetMouseOver => GetBrushFromDictionary();
        public static Brush MarkPointFillUnMirrored => GetBrushFromDictionary();
        public static Brush MarkPointFillUnMirroredMouseOver => GetBrushFromDictionary();
        public static Brush MirroredBorder => GetBrushFromDictionary();
        public static Brush MouseOverSelected => GetBrushFromDictionary();
        public static Brush Related => GetBrushFromDictionary();
        public static Brush RelatedFill => GetBrushFromDictionary();
        public static Brush Selected => GetBrushFromDictionary();
        public static Brush SelectedColor => GetBrushFromDictionary();
        public static Brush SelectedAlternative => GetBrushFromDictionary();
        public static Brush SelectedBorder => GetBrushFromDictionary();
        public static Brush SelectedFill => GetBrushFromDictionary();
        public static Brush ShapeDeviationPointMouseOver => GetBrushFromDictionary();
        public static Brush ShapeDeviationPointStandard => GetBrushFromDictionary();
        public static Brush ShapeElementHoleFill => GetBrushFromDictionary();
        /// <summary>
        /// MouseOverFillLight sits among the ShapeElement keys, but declaration order has no effect
        /// because each getter looks up its own key independently.
        /// </summary>
        public static Brush MouseOverFillLight => GetBrushFromDictionary();
        public static Brush ShapeElementSelected => GetBrushFromDictionary();
        public static Brush ShapeElementSelectedMouseOver => GetBrushFromDictionary();
        /// <summary>
        /// The ShapeLine keys use the same state names as the MarkPoint family, plus a
        /// MouseOverShapePoint variant.
        /// </summary>
        public static Brush ShapeLineEcho => GetBrushFromDictionary();
        public static Brush ShapeLineInActive => GetBrushFromDictionary();
        public static Brush ShapeLineMouseOverShapePoint => GetBrushFromDictionary();
        public static Brush ShapeLineSelected => GetBrushFromDictionary();
        public static Brush ShapeLineSelectedMouseOver => GetBrushFromDictionary();
        public static Brush ShapeLineStandard => GetBrushFromDictionary();
        public static Brush ShapeLineStandardMouseOver => GetBrushFromDictionary();
        public static Brush ShapeLineTarget => GetBrushFromDictionary();
        public static Brush ShapeLineTargetMouseOver => GetBrushFromDictionary();
        public static Brush ShapeLineUnMirrored => GetBrushFromDictionary();
        public static Brush ShapeLineUnMirroredMouseOver => GetBrushFromDictionary();
        /// <summary>
        /// The ShapePoint keys add Mirrored, OptionalMirrored and MouseOverShapeLine variants that
        /// have no MarkPoint counterpart.
        /// </summary>
        public static Brush ShapePointBorderEcho => GetBrushFromDictionary();
        public static Brush ShapePointBorderInActive => GetBrushFromDictionary();
        public static Brush ShapePointBorderMirrored => GetBrushFromDictionary();
        public static Brush ShapePointBorderMouseOverShapeLine => GetBrushFromDictionary();
        public static Brush ShapePointBorderOptionalMirrored => GetBrushFromDictionary();
        public static Brush ShapePointBorderSelected => GetBrushFromDictionary();
        public static Brush ShapePointBorderSelectedMouseOver => GetBrushFromDictionary();
        public static Brush ShapePointBorderStandard => GetBrushFromDictionary();
        public static Brush ShapePointBorderStandardMouseOver => GetBrushFromDictionary();
        public static Brush ShapePointBorderTarget => GetBrushFromDictionary();
        public static Brush ShapePointBorderTargetMouseOver => GetBrushFromDictionary();
        public static Brush ShapePointBorderUnMirrored => GetBrushFromDictionary();
        public static Brush ShapePointBorderUnMirroredMouseOver => GetBrushFromDictionary();
        public static Brush ShapePointFillEcho => GetBrushFromDictionary();
        public static Brush ShapePointFillInActive => GetBrushFromDictionary();
        public static Brush ShapePointFillMouseOverShapeLine => GetBrushFromDictionary();
        public static Brush ShapePointFillOptionalMirrored => GetBrushFromDictionary();
        public static Brush ShapePointFillSelected => GetBrushFromDictionary();
        public static Brush ShapePointFillSelectedMouseOver => GetBrushFromDictionary();
        public static Brush ShapePointFillStandard => GetBrushFromDictionary();
        public static Brush ShapePointFillStandardMouseOver => GetBrushFromDictionary();
        public static Brush ShapePointFillTarget => GetBrushFromDictionary();
        public static Brush ShapePointFillTargetMouseOver => GetBrushFromDictionary();
        public static Brush ShapePointFillUnMirrored => GetBrushFromDictionary();
        public static Brush ShapePointFillUnMirroredMouseOver => GetBrushFromDictionary();
        /// <summary>
        /// ShapePointFixed has no Border and Fill split, unlike the other ShapePoint keys.
        /// </summary>
        public static Brush ShapePointFixed => GetBrushFromDictionary();
        public static Brush StandardBlack => GetBrushFromDictionary();
        public static Brush StandardMouseOver => GetBrushFromDictionary();
        public static Brush StandardMouseOverFill => GetBrushFromDictionary();
        public static Brush StandardMouseOverPen => GetBrushFromDictionary();
        public static Brush StandardWhite => GetBrushFromDictionary();
        public static Brush TextStandard => GetBrushFromDictionary();
        public static Brush TextStandardMouseOver => GetBrushFromDictionary();
        /// <summary>
        /// This property is looked up by the key "Transparent" like every other property.
        /// Brushes.Transparent is returned only when that entry is missing, so the dictionary can
        /// define this brush differently.
        /// </summary>
        public static Brush Transparent => GetBrushFromDictionary();
        public static Brush UnMirrored => GetBrushFromDictionary();
        public static Brush UnMirroredBorder => GetBrushFromDictionary();
        public static Brush UnMirroredFill => GetBrushFromDictionary();
        public static Brush StandardGreen => GetBrushFromDictionary();
        public static Brush UnMirroredMouseOver => GetBrushFromDictionary();

        /// <summary>
        /// The getters here never use the empty default, since the compiler fills in each
        /// property's name.
        /// </summary>
        private static Brush GetBrushFromDictionary([CallerMemberName] string key = "")
        {
            // GetValue returns object, and the null check and cast below turn it into a Brush.
            var obj = ResourceDictionaryWrapper.GetValue(key);
            // A missing key falls back to the shared, frozen Brushes.Transparent, so bindings and
            // drawing code receive a brush instead of null.
            return obj == null ? Brushes.Transparent : obj as Brush;
        }
    }
}
