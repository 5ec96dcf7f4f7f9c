namespace Phx.Components.UI.UserControls.GlobalStatusVisualizer;

/// <summary>
/// The translation keys of the global status visualizer's tooltips; each constant is its own key.
/// </summary>
public static class Localization
{
    public const string ComponentControlsNaSymbolsControl_Expander_HeaderAdditionalNa = "ComponentControlsNaSymbolsControl_Expander_HeaderAdditionalNa";

    public const string GlobalStatusVisualizer_DeleteFormSymbolAndFormModule_Tooltip = "GlobalStatusVisualizer_DeleteFormSymbolAndFormModule_Tooltip";

    public const string GlobalStatusVisualizer_Tooltip_EmptyFormData = "GlobalStatusVisualizer_Tooltip_EmptyFormData";

    public const string ShapeAttributeSymbols_ToolWindowTitle = "ShapeAttributeSymbols_ToolWindowTitle";
}
