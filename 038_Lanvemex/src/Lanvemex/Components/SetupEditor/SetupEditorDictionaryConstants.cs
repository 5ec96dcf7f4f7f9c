namespace Phx.Components.SetupEditor
{
    /// <summary>
    /// Translation keys of the setup editor's table columns (declared nowhere; written from the
    /// stitch length tables' uses). Each key is its own name, as the other setup tables write the
    /// same keys as literals ("DescriptionHeaderTables", "IndexLineTableHeader", ...).
    /// </summary>
    public static class SetupEditorDictionaryConstants
    {
        public const string DescriptionHeaderTables = nameof(DescriptionHeaderTables);
        public const string DescriptionTooltipTables = nameof(DescriptionTooltipTables);
        public const string IndexLineTableHeader = nameof(IndexLineTableHeader);
        public const string NPIndexHeaderTables = nameof(NPIndexHeaderTables);
        public const string NPSIndexHeaderTables = nameof(NPSIndexHeaderTables);
        public const string NPSValueHeaderTables = nameof(NPSValueHeaderTables);
        public const string NPSValueTooltipTables = nameof(NPSValueTooltipTables);
        public const string SetupEditor_TableStitchLength_Column_MmValue = nameof(SetupEditor_TableStitchLength_Column_MmValue);
        public const string SetupEditor_TableStitchLength_Column_MmValue_Tooltip = nameof(SetupEditor_TableStitchLength_Column_MmValue_Tooltip);
        public const string SetupEditor_TableStitchLength_Column_NpValue = nameof(SetupEditor_TableStitchLength_Column_NpValue);
        public const string SetupEditor_TableStitchLength_Column_NpValue_Tooltip = nameof(SetupEditor_TableStitchLength_Column_NpValue_Tooltip);
    }
}
