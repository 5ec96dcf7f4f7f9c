namespace Phx.Components.ViewModelFactory.StaticRepositories.Constants;

/// <summary>
/// The colour names that the static repository items append to an icon key ("_White") for the
/// icon's variant on a dark background; each constant is its own name.
/// </summary>
public static class DisplayColors
{
    public const string White = "White";
}
