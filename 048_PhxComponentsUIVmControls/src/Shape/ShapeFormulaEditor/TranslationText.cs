namespace Phx.Components.UI.VmControls.Shape.ShapeFormulaEditor;

// The translation keys the formula editor takes from a key holder no file declares; each constant is
// its own key, as the other key holders (the shape size dialogs read the same keys by name).

/// <summary>Translation keys of the formula editor's messages.</summary>
internal static class TranslationText
{
    public const string Table_ShapeMeasurement_ColumnDescription_ErrorText = nameof(Table_ShapeMeasurement_ColumnDescription_ErrorText);
    public const string Error = nameof(Error);
}
