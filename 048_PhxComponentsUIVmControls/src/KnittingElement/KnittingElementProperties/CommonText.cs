namespace Phx.Components.UI.VmControls.KnittingElement.KnittingElementProperties;

// The translation keys the knitting element properties take by nameof from key holders no file
// declares (CommonText, CommonText_LowPriority); each constant is its own key, as the other key
// holders.

/// <summary>Translation keys of the knitting element properties' texts and messages.</summary>
internal static class CommonText
{
    public const string CommentKEXPropsDiaTextBoxTip = nameof(CommentKEXPropsDiaTextBoxTip);
    public const string DrawingModTypeKEXPropsDiaTextBoxDropdown = nameof(DrawingModTypeKEXPropsDiaTextBoxDropdown);
    public const string TmTypeKEXPropsDiaTextBoxDropdown = nameof(TmTypeKEXPropsDiaTextBoxDropdown);
    public const string StartETypeKEXPropsDiaTextBoxDropdown = nameof(StartETypeKEXPropsDiaTextBoxDropdown);
    public const string CAKETypeKEXPropsDiaTextBoxDropdown = nameof(CAKETypeKEXPropsDiaTextBoxDropdown);
    public const string MaTypeKEXPropsDiaTextBoxDropdown = nameof(MaTypeKEXPropsDiaTextBoxDropdown);
    public const string Properties_Pictures = nameof(Properties_Pictures);
    public const string NotSupportedImageFormatImageImportMessage = nameof(NotSupportedImageFormatImageImportMessage);
    public const string ImageImport_MessageBoxText_NotSupportedImageFormat = nameof(ImageImport_MessageBoxText_NotSupportedImageFormat);
}

/// <summary>Translation keys under which the pattern report looks up the module type names.</summary>
internal static class CommonText_LowPriority
{
    public const string DrawingModule = nameof(DrawingModule);
    public const string TechnicModule = nameof(TechnicModule);
    public const string StartElement = nameof(StartElement);
    public const string ColorArrangement = nameof(ColorArrangement);
    public const string ModuleArrangement = nameof(ModuleArrangement);
}
