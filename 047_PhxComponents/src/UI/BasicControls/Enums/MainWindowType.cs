/*
 * Eleven distinct window kinds numbered 0 (Pattern) to 10 (LineShapeKw), plus five aliases that
 * reuse existing values.
 */
namespace Phx.Components.UI.BasicControls.Enums
{
    public enum MainWindowType
    {
        Pattern,
        KwPattern,
        PatternElement,
        KnittingElement,
        LineShape,
        GradingShape,
        DesignPattern,
        ColorArrangeElement,
        KnittingArrangeElement,
        McJacquard,
        LineShapeKw,
        /// <summary>
        /// An alias adds no new value: Module equals KnittingElement (3), so a switch cannot list
        /// both names as separate cases.
        /// </summary>
        Module = KnittingElement,
        PatternRasterElement = PatternElement,
        ElementRepetition = ColorArrangeElement,
        ModuleRepetition = KnittingArrangeElement,
        KwLineShape = LineShapeKw,
    }
}
