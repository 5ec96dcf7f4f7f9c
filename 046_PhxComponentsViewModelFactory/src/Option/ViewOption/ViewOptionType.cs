/*
 * Names the view kinds a project can hold options for; being internal, it is not visible outside
 * this assembly.
 */
namespace Phx.Components.ViewModelFactory.Option.ViewOption
{
    /// <summary>
    /// ViewOption types for project
    /// </summary>
    internal enum ViewOptionType
    {
        /// <summary>
        /// Values run implicitly from 0 in declaration order, FabricView 0 to ArgyleRasterView 16,
        /// so inserting or reordering shifts later numbers.
        /// </summary>
        FabricView,
        GradingShapeView,
        LineShapeView,
        StitchNotationView,
        SinglePatternDesignRasterView,
        SinglePatternDesignKwRasterView,
        SinglePatternExpandedRasterView,
        SinglePatternTechnicRasterView,
        KnittingElementRasterView,
        ColorArrangeRasterView,
        KnittingArrangeRasterView,
        PatternElementRasterView,
        PatternElementRasterformRasterView,
        JacquardRasterView,
        YarnCarrierView,
        RasterPreviewRasterView,
        ArgyleRasterView,
    }
}
