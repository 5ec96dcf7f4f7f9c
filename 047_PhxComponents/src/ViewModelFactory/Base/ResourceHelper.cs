namespace Phx.Components.ViewModelFactory.Base;

/// <summary>
/// The icon resource key of the take-down main table; the constant is its own key (the table adds "_White" for the white variant).
/// </summary>
public static class ResourceHelper
{
    public const string TakeDownModuleCd16 = "TakeDownModuleCd16";
}
