namespace Phx.Components.ViewModelFactory.Base;

/// <summary>
/// The translation keys of the static repository items (operation modes of the yarn feeders, plie models); each constant is its own key.
/// </summary>
public static class Translations
{
    public const string OperationModeSfo_Commute = "OperationModeSfo_Commute";

    public const string OperationModeSfo_DescentVoltage = "OperationModeSfo_DescentVoltage";

    public const string OperationModeSfo_WorkingVoltage = "OperationModeSfo_WorkingVoltage";

    public const string PlieModelKind_Cylinder = "PlieModelKind_Cylinder";

    public const string PlieModelKind_Rope = "PlieModelKind_Rope";

    public const string PlieModelKind_Standard = "PlieModelKind_Standard";

    public const string ColumnCyleTableTitle = "ColumnCyleTableTitle";
}
