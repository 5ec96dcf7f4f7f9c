namespace Phx.Components.UI.IconAndImages.Resources.ApplicationIcons;

/// <summary>
/// The keys of the 16-pixel image resources that the document windows name as their icons; each
/// constant is the resource key of its own name.
/// </summary>
public static class ApplicationIcons16
{
    public const string Dummy16 = "Dummy16";

    public const string FormularShapeView16 = "FormularShapeView16";

    public const string SintralEditor16 = "SintralEditor16";
}
