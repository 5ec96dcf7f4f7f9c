/*
 * Adds to the partial TranslationDictionary class the keys that its view models look up through
 * nameof. With nameof, the identifier itself becomes the key at each call site, so renaming a
 * constant changes the looked-up key even if its value is left alone. The value must therefore
 * always equal the name.
 */
namespace Phx;

/// <summary>
/// The translation keys that view models name through their <c>Translation</c> dictionary
/// (<c>Translation[nameof(Translation.Key)]</c>); each constant is its own key.
/// </summary>
public sealed partial class TranslationDictionary
{
    /// <summary>
    /// The same key and value also appear in TranslationKeys. Both classes must keep the identical
    /// string so that they point at one entry.
    /// </summary>
    public const string ComponentControls_MsgBox_ErrorPastePatternElement = "ComponentControls_MsgBox_ErrorPastePatternElement";

    public const string ControlData_Fournisseur_CAL_Group = "ControlData_Fournisseur_CAL_Group";

    public const string ControlData_Fournisseur_CAL_Type = "ControlData_Fournisseur_CAL_Type";

    public const string ControlData_Fournisseur_Index = "ControlData_Fournisseur_Index";

    public const string Error = "Error";

    /// <summary>
    /// This key and NotSupportedImageFormatImageImportMessage below are two distinct keys with
    /// similar wording. Each is its own entry, so editing the text behind one leaves the other as
    /// it was.
    /// </summary>
    public const string ImageImport_MessageBoxText_NotSupportedImageFormat = "ImageImport_MessageBoxText_NotSupportedImageFormat";

    public const string NotSupportedImageFormatImageImportMessage = "NotSupportedImageFormatImageImportMessage";

    public const string SearchAndReplace_EditedTemporaryPatternElement = "SearchAndReplace_EditedTemporaryPatternElement";

    public const string SearchAndReplace_TemporaryPatternElement = "SearchAndReplace_TemporaryPatternElement";

    public const string SearchAndReplace_TemporaryPatternElement_Warning = "SearchAndReplace_TemporaryPatternElement_Warning";

    public const string ShapeAttributeSymbols_ToolWindowTitle = "ShapeAttributeSymbols_ToolWindowTitle";

    /// <summary>
    /// Five keys share the ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextPosition
    /// prefix and are kept together in alphabetical order. A further position text needs its own
    /// constant added among them.
    /// </summary>
    public const string ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextPositionOpen = "ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextPositionOpen";

    public const string ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextPositionTop0 = "ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextPositionTop0";

    public const string ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextPositionTopDeeper = "ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextPositionTopDeeper";

    public const string ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextPositionTopHigher = "ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextPositionTopHigher";

    public const string ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextPositionWait = "ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextPositionWait";

    public const string Warning = "Warning";
}
