/*
 * Gathers translation keys as constants whose values repeat their names, so callers index the
 * translation table through a compile-checked name rather than a typed string; there is no state
 * or logic here.
 */
namespace Phx.Components.UI.ResourceDictionaries.Keys;

/// <summary>
/// The translation keys the global status table looks its row tooltips up under (Translation[key]); each
/// constant is its own key.
/// </summary>
public static class StringKeys
{
    /// <summary>
    /// These five keys differ only in the word between Source and State, so picking the wrong one
    /// still compiles and only shows a different text.
    /// </summary>
    public const string Clipboard_PatternElement_Name_SourceDesignState = "Clipboard_PatternElement_Name_SourceDesignState";

    public const string Clipboard_PatternElement_Name_SourceExpandedState = "Clipboard_PatternElement_Name_SourceExpandedState";

    public const string Clipboard_PatternElement_Name_SourceKnittingElementState = "Clipboard_PatternElement_Name_SourceKnittingElementState";

    public const string Clipboard_PatternElement_Name_SourcePatternElementState = "Clipboard_PatternElement_Name_SourcePatternElementState";

    public const string Clipboard_PatternElement_Name_SourceTechnicState = "Clipboard_PatternElement_Name_SourceTechnicState";

    /// <summary>
    /// The four MainWindow_ButtonTooltip keys share a prefix and differ only in their last word; a
    /// rename must keep the string value matching the entry in the translation data, not just the
    /// constant name.
    /// </summary>
    public const string MainWindow_ButtonTooltip_GlobalDefaultControlData = "MainWindow_ButtonTooltip_GlobalDefaultControlData";

    public const string MainWindow_ButtonTooltip_GlobalDelete = "MainWindow_ButtonTooltip_GlobalDelete";

    public const string MainWindow_ButtonTooltip_GlobalDeleteControlData = "MainWindow_ButtonTooltip_GlobalDeleteControlData";

    public const string MainWindow_ButtonTooltip_GlobalDeleteNeedleData = "MainWindow_ButtonTooltip_GlobalDeleteNeedleData";

    public const string PasteBufferStartRibbonGroup = "PasteBufferStartRibbonGroup";

    public const string ShapeAttributeSymbolsControl_InsideFormTooltip = "ShapeAttributeSymbolsControl_InsideFormTooltip";

    public const string ShapeAttributeSymbolsControl_OutsideFormTooltip = "ShapeAttributeSymbolsControl_OutsideFormTooltip";

    public const string ShapeAttributeSymbols_ToolWindowTitle = "ShapeAttributeSymbols_ToolWindowTitle";

    public const string ShowTablePatternColorRibbonCommandTooltipHeader = "ShowTablePatternColorRibbonCommandTooltipHeader";

    /// <summary>
    /// This key and the next differ only in their closing CA or MA.
    /// </summary>
    public const string SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipCA = "SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipCA";

    public const string SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipMA = "SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipMA";

    /// <summary>
    /// Paired with the next key, which differs only by Left versus Right.
    /// </summary>
    public const string SymbolView_MenuItem_CdNextLeftRackingValue = "SymbolView_MenuItem_CdNextLeftRackingValue";

    public const string SymbolView_MenuItem_CdNextRightRackingValue = "SymbolView_MenuItem_CdNextRightRackingValue";

    /// <summary>
    /// Paired with the next key: one removes the flag and one sets it, so swapping them compiles
    /// but shows the opposite text.
    /// </summary>
    public const string SymbolView_MenuItem_CdYcsRowNumberVisualRemoveDesignRowFlag = "SymbolView_MenuItem_CdYcsRowNumberVisualRemoveDesignRowFlag";

    public const string SymbolView_MenuItem_CdYcsRowNumberVisualSetAsDesignRow = "SymbolView_MenuItem_CdYcsRowNumberVisualSetAsDesignRow";

    public const string TableColor_EmptyColorText = "TableColor_EmptyColorText";
}
