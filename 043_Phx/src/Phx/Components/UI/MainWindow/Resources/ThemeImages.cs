namespace Phx.Components.UI.Theme;

/// <summary>
/// Image resource keys that the Kw pattern ribbon takes by nameof (`Theme.Images.X`, declared
/// nowhere); each constant is its own key, as the other key holders.
/// </summary>
internal static class Images
{
    public const string ImportSpfM1_V216 = nameof(ImportSpfM1_V216);
    public const string LoadShapeFile16 = nameof(LoadShapeFile16);
}
