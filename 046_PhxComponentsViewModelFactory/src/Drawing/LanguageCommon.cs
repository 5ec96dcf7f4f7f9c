namespace Phx.Components.Language;

/// <summary>
/// The common translation keys that the drawing tool view models name; each constant is its own key.
/// </summary>
public static class common
{
    public const string DrawingOption_RectangleDescription = "DrawingOption_RectangleDescription";
}
