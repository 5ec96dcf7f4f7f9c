namespace Phx.Components.Data.PatternData.Config;

/// <summary>
/// Kind of fadeout used if frontforms are displayed in patternmap view
/// </summary>
public enum CuttedModuleFadeoutKind
{
    /// <summary>
    /// No fadeout synthesized.
    /// </summary>
    NoFadeout,

    /// <summary>
    /// Completely fade out cutted pattern.
    /// </summary>
    CuttedAllFadeOut,

    /// <summary>
    /// Grayed out forms if they are defined.
    /// </summary>
    CuttedWithFormColorFadeout,
}
