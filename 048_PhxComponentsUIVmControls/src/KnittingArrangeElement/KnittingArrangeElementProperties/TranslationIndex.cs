namespace Phx.Components.UI.VmControls.KnittingArrangeElement.KnittingArrangeElementProperties;

/// <summary>
/// The translation keys the module arrangement properties name (tool tip, picture filter, image
/// import message); each constant is its own key, as in <see cref="Phx.TranslationDictionary"/>.
/// </summary>
internal static class TranslationIndex
{
    public const string CommentKEXPropsDiaTextBoxTip = "CommentKEXPropsDiaTextBoxTip";

    public const string ImageImport_MessageBoxText_NotSupportedImageFormat = "ImageImport_MessageBoxText_NotSupportedImageFormat";

    public const string NotSupportedImageFormatImageImportMessage = "NotSupportedImageFormatImageImportMessage";

    public const string Properties_Pictures = "Properties_Pictures";
}
