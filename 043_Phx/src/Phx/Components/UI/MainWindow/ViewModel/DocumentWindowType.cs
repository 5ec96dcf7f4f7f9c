/*
 * Lists document window kinds in alphabetical order. Members get implicit values counted from 0 by
 * position, so inserting one shifts the values of the members after it.
 */
namespace Phx.Components.UI.MainWindow.ViewModel
{
    public enum DocumentWindowType
    {
        CaView,
        DesignKwView,
        DesignView,
        ExpandedView,
        FabricViewExpanded,
        FabricViewPredefinedDistortion,
        FabricViewTechnic,
        GradingView,
        JacquardView,
        LineShapeView,
        MaView,
        ModuleView,
        PartlyExpandedView,
        PatternElementView,
        SearchAndReplacePatternElementView,
        SingleShapeRasterformPreview,
        StitchNotationViewExpanded,
        StitchNotationViewTechnic,
        SyntaxEditor,
        TechnicView,
        TestFabricView,
        YcDebugView,
        YcView,
    }
}
