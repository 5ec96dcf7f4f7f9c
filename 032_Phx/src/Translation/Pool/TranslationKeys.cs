/*
 * Gives each translation-pool key one string constant, so call sites use the constant instead of a
 * literal. Because every value equals its identifier, nameof(TranslationKeys.X) and
 * TranslationKeys.X yield the same string, and either form reaches the same entry. These are
 * public const fields, so their values are copied into each referencing assembly at build time,
 * and a changed value reaches a caller only after that caller is rebuilt.
 */
namespace Phx;

/// <summary>
/// The keys of the translation pool that commands and columns name as their label or tooltip
/// keys; each constant is the key of its own name.
/// </summary>
public static class TranslationKeys
{
    /// <summary>
    /// The entries are kept in ordinal alphabetical order by key, so a new key goes in its sorted
    /// place. Its value must stay equal to its identifier, or a caller using nameof and one using
    /// the constant would look up different entries.
    /// </summary>
    public const string ColorSelectionControl_MultiSystemOptimizedSystemCycle = "ColorSelectionControl_MultiSystemOptimizedSystemCycle";

    public const string ColorTooltipTables = "ColorTooltipTables";

    public const string CommonDialogs_FileVersion = "CommonDialogs_FileVersion";

    public const string ComponentControls_CommonSaveFileDialog_PatternElement = "ComponentControls_CommonSaveFileDialog_PatternElement";

    public const string ComponentControls_CommonSaveFileDialog_PatternElementRasterForm = "ComponentControls_CommonSaveFileDialog_PatternElementRasterForm";

    public const string ComponentControls_ConfigurationControl_TextCombThreadKeAutoSelect = "ComponentControls_ConfigurationControl_TextCombThreadKeAutoSelect";

    /// <summary>
    /// TranslationDictionary declares the same key with the same value, so both constants name one
    /// entry. Changing the value in only one class would split them into two different keys.
    /// </summary>
    public const string ComponentControls_MsgBox_ErrorPastePatternElement = "ComponentControls_MsgBox_ErrorPastePatternElement";

    /// <summary>
    /// This is a separate key, not a suffix of the previous one. Each of the two needs its own pool
    /// entry, even though one name begins with the other.
    /// </summary>
    public const string ComponentControls_MsgBox_ErrorPastePatternElement_NoJacquardSymbolModulesInDesignProject = "ComponentControls_MsgBox_ErrorPastePatternElement_NoJacquardSymbolModulesInDesignProject";

    public const string ComponentControls_RibbonButton_KeNavigationBarContextMenuPaste = "ComponentControls_RibbonButton_KeNavigationBarContextMenuPaste";

    public const string ComponentControls_RibbonButton_PatternElementsOrderByLastEditToolwinMenuItem = "ComponentControls_RibbonButton_PatternElementsOrderByLastEditToolwinMenuItem";

    public const string ComponentControls_RibbonButton_PatternElementsOrderByNameToolwinMenuItem = "ComponentControls_RibbonButton_PatternElementsOrderByNameToolwinMenuItem";

    public const string ComponentControls_RibbonButton_RemoveSelectedPatternElementsToolwinMenuItem = "ComponentControls_RibbonButton_RemoveSelectedPatternElementsToolwinMenuItem";

    public const string CopyKeToolwinMenuItem = "CopyKeToolwinMenuItem";

    public const string DescriptionHeaderTables = "DescriptionHeaderTables";

    public const string DescriptionTooltipTables = "DescriptionTooltipTables";

    public const string DuplicateKnittingElementOrPatternElement = "DuplicateKnittingElementOrPatternElement";

    /// <summary>
    /// TranslationDictionary also declares Error with the identical string. Keep the two values
    /// equal so that both resolve to the same entry.
    /// </summary>
    public const string Error = "Error";

    public const string GlobalStateFrontRearTooltipTables = "GlobalStateFrontRearTooltipTables";

    public const string Key = "Key";

    public const string KnitExplorer_CommandText_SortBySortIndex = "KnitExplorer_CommandText_SortBySortIndex";

    public const string MessageBox_Description_PatternPartsReferencesToBorderColorTableHasBeenRemoved = "MessageBox_Description_PatternPartsReferencesToBorderColorTableHasBeenRemoved";

    public const string MsgBox_KeUpdate_ErrorText = "MsgBox_KeUpdate_ErrorText";

    public const string MsgBox_KeUpdate_Title = "MsgBox_KeUpdate_Title";

    public const string Open_MultipleRenaming_Dialog = "Open_MultipleRenaming_Dialog";

    public const string Open_ShowUsages_Dialog = "Open_ShowUsages_Dialog";

    public const string OptionsDlgProjectPage_Label_ModuleDisplayOption_ShowFabricImage = "OptionsDlgProjectPage_Label_ModuleDisplayOption_ShowFabricImage";

    public const string PatternElementDefaultName = "PatternElementDefaultName";

    public const string PatternElementList_Paste_Error_SourceStateKind = "PatternElementList_Paste_Error_SourceStateKind";

    public const string Properties_Pictures = "Properties_Pictures";

    public const string RenameKeToolwinMenuItem = "RenameKeToolwinMenuItem";

    public const string SelectAllKeToolwinMenuItem = "SelectAllKeToolwinMenuItem";

    public const string ShapeMarkPointProperties_ImageImport = "ShapeMarkPointProperties_ImageImport";

    /// <summary>
    /// Three separate keys share this prefix: the plain one, one ending in Tooltip and one ending
    /// in TooltipHeader. Each resolves to its own entry, so renaming one leaves the other two
    /// unchanged.
    /// </summary>
    public const string ShowTooltipViewsContextMenu = "ShowTooltipViewsContextMenu";

    public const string ShowTooltipViewsContextMenuTooltip = "ShowTooltipViewsContextMenuTooltip";

    public const string ShowTooltipViewsContextMenuTooltipHeader = "ShowTooltipViewsContextMenuTooltipHeader";

    public const string SintralPage_Label_OwnFunction = "SintralPage_Label_OwnFunction";

    public const string Table_ResetColumnSort = "Table_ResetColumnSort";

    /// <summary>
    /// Each Table_Yc column has a _Header key and a _ToolTip key with the same column part in
    /// between. A new column needs both keys, and the pair must share that middle part exactly.
    /// </summary>
    public const string Table_Yc_Column_EngagingWidthLeft_Header = "Table_Yc_Column_EngagingWidthLeft_Header";

    public const string Table_Yc_Column_EngagingWidthLeft_ToolTip = "Table_Yc_Column_EngagingWidthLeft_ToolTip";

    public const string Table_Yc_Column_EngagingWidthRight_Header = "Table_Yc_Column_EngagingWidthRight_Header";

    public const string Table_Yc_Column_EngagingWidthRight_ToolTip = "Table_Yc_Column_EngagingWidthRight_ToolTip";

    public const string Table_Yc_Column_NCCValue_Header = "Table_Yc_Column_NCCValue_Header";

    public const string Table_Yc_Column_NCCValue_ToolTip = "Table_Yc_Column_NCCValue_ToolTip";

    public const string Table_Yc_Column_YarnCarrierSintralName_Header = "Table_Yc_Column_YarnCarrierSintralName_Header";

    public const string Table_Yc_Column_YarnCarrierSintralName_ToolTip = "Table_Yc_Column_YarnCarrierSintralName_ToolTip";

    public const string UpdateKeToolwinMenuItem = "UpdateKeToolwinMenuItem";

    /// <summary>
    /// This is the last key in sort order. A key added after it must still sort after VmControls to
    /// keep the list ordered.
    /// </summary>
    public const string VmControls_ContextMenu_ToolWindowKeShowKeInKnitExplorer = "VmControls_ContextMenu_ToolWindowKeShowKeInKnitExplorer";
}
