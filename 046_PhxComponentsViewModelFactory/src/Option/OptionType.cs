/*
 * Names the option categories of a pattern project; being internal, it is visible only inside this
 * assembly.
 */
namespace Phx.Components.ViewModelFactory.Option
{       
    /// <summary>
    /// Option types of Pattern project
    /// </summary>
    internal enum OptionType
    {
        /// <summary>
        /// Values are implicit from 0 in declaration order, Pattern 0 through LineShapeKw 14, so
        /// reordering changes their numbers.
        /// </summary>
        Pattern,
        KnittingElement,
        KnittingElementRepository,
        PatternElement,
        PatternElementRepository,
        LineShape,
        GradingShape,
        DesignPattern,
        ColorArrangeElement,
        ColorArrangeElementRepository,
        KnittingArrangeElement,
        KnittingArrangeElementRepository,
        KwPattern,
        McJacquard,
        LineShapeKw,
    }
}
