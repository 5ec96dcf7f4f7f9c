/*
 * Supplies compile-time string constants for the jacquard table, each equal to its own identifier
 * through nameof, so callers name a key by a checked symbol instead of a typed string. Because the
 * values are const, callers get the text copied in when they compile, and renaming a constant
 * changes the key text those callers send for lookup.
 */
namespace Phx.Components.UI.VmControls.Common.Tables.Jacquard.Constants
{
    /// <summary>
    /// Key holder (declared nowhere; the jacquard table names its translation keys as
    /// <c>Constants.Literal.Text.X</c>): each constant is its own key.
    /// </summary>
    public static class Literal
    {
        /// <summary>
        /// Nested class so that keys read as Literal.Text.X; it holds only constants and no state,
        /// so nothing here depends on initialisation order.
        /// </summary>
        public static class Text
        {
            /// <summary>
            /// nameof yields only the bare identifier, not the qualified path, so this value is
            /// exactly the text after the last dot: ColorTooltipTables.
            /// </summary>
            public const string ColorTooltipTables = nameof(ColorTooltipTables);
            /// <summary>
            /// The key text is the full identifier with every abbreviation and spelling it has, so
            /// shortening or respelling the constant also changes the key.
            /// </summary>
            public const string ComnbineJacquard_MessageBoxDescription_SomeJacquardsAreOccuringInCa = nameof(ComnbineJacquard_MessageBoxDescription_SomeJacquardsAreOccuringInCa);
            public const string ComnbineJacquard_MessageBoxTitle_CombineJacquards = nameof(ComnbineJacquard_MessageBoxTitle_CombineJacquards);
            public const string ComponentControls_RibbonButton_KeNavigationBarContextMenuOpen = nameof(ComponentControls_RibbonButton_KeNavigationBarContextMenuOpen);
            public const string JacquardTable_BlockJacquard_Colors_Auto = nameof(JacquardTable_BlockJacquard_Colors_Auto);
            public const string JacquardTable_BlockJacquard_EndColor = nameof(JacquardTable_BlockJacquard_EndColor);
            public const string JacquardTable_BlockJacquard_EndKnittingElement = nameof(JacquardTable_BlockJacquard_EndKnittingElement);
            /// <summary>
            /// Tooltip keys follow their label key with a suffix whose casing varies between
            /// _Tooltip and _ToolTip; that casing is part of the value, so changing it changes the
            /// key.
            /// </summary>
            public const string JacquardTable_BlockJacquard_EndKnittingElement_Tooltip = nameof(JacquardTable_BlockJacquard_EndKnittingElement_Tooltip);
            public const string JacquardTable_BlockJacquard_StartColor = nameof(JacquardTable_BlockJacquard_StartColor);
            public const string JacquardTable_BlockJacquard_StartKnittingElement = nameof(JacquardTable_BlockJacquard_StartKnittingElement);
            public const string JacquardTable_BlockJacquard_StartKnittingElement_Tooltip = nameof(JacquardTable_BlockJacquard_StartKnittingElement_Tooltip);
            public const string JacquardTable_IntarsiaJacquard_StartKnittingElement = nameof(JacquardTable_IntarsiaJacquard_StartKnittingElement);
            public const string JacquardTable_IntarsiaJacquard_StartKnittingElement_Tooltip = nameof(JacquardTable_IntarsiaJacquard_StartKnittingElement_Tooltip);
            public const string JacquardTable_NetBackNarrowerWidth = nameof(JacquardTable_NetBackNarrowerWidth);
            public const string JacquardTable_NetBackNarrowerWidth_ToolTip = nameof(JacquardTable_NetBackNarrowerWidth_ToolTip);
            public const string JacquardTable_Offset_X = nameof(JacquardTable_Offset_X);
            public const string JacquardTable_Offset_X_ToolTip = nameof(JacquardTable_Offset_X_ToolTip);
            public const string JacquardTable_Offset_Y = nameof(JacquardTable_Offset_Y);
            public const string JacquardTable_Offset_Y_ToolTip = nameof(JacquardTable_Offset_Y_ToolTip);
            public const string JacquardTable_PictureSide = nameof(JacquardTable_PictureSide);
            public const string JacquardTable_PictureSide_ToolTip = nameof(JacquardTable_PictureSide_ToolTip);
            public const string JacquardTable_StitchLength = nameof(JacquardTable_StitchLength);
            public const string JacquardTable_StitchLength_ToolTip = nameof(JacquardTable_StitchLength_ToolTip);
            public const string JacquardTable_SystemSequence = nameof(JacquardTable_SystemSequence);
            public const string JacquardTable_SystemSequence_Tooltip = nameof(JacquardTable_SystemSequence_Tooltip);
            /// <summary>
            /// The value is the plain word Key, with no table prefix, unlike the other keys here.
            /// </summary>
            public const string Key = nameof(Key);
            /// <summary>
            /// The gesture and context menu entries for paste are separate keys, so each can have
            /// its own text.
            /// </summary>
            public const string PasteInputGesture = nameof(PasteInputGesture);
            public const string PasteTableControlContextMenu = nameof(PasteTableControlContextMenu);
            public const string TableBaseControlViewModel_SortIndexColumn_ToolTip = nameof(TableBaseControlViewModel_SortIndexColumn_ToolTip);
            public const string TableJacquardControl_Button_RemoveJacquardInPattern = nameof(TableJacquardControl_Button_RemoveJacquardInPattern);
            public const string TableJacquardControl_MessageBoxDescription_OnlyNotReferencedJacItemCanBeRemovedFromTable = nameof(TableJacquardControl_MessageBoxDescription_OnlyNotReferencedJacItemCanBeRemovedFromTable);
            public const string Table_SortIndex_Column = nameof(Table_SortIndex_Column);
            public const string Tables_Jacquards_GlobalStateTooltip = nameof(Tables_Jacquards_GlobalStateTooltip);
        }
    }
}
