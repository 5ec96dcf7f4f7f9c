namespace Phx.Components.ViewModelFactory.Base;

/// <summary>
/// The icon resource keys of the needle action symbols that the system modification items show;
/// each constant is its own key (the items add "_White" for the white variant).
/// </summary>
public static class NaSymbolIconCategories
{
    public const string NotSunkenStitchFront21 = "NotSunkenStitchFront21";

    public const string NotSunkenStitchRear21 = "NotSunkenStitchRear21";
}
