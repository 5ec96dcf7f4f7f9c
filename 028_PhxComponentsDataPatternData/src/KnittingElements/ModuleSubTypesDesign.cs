namespace Phx.Components.Data.PatternData.KnittingElements;

/// <summary>
/// Subtypes of design modules that modules store in their <see cref="ModuleSubTypes"/> field by a
/// cast. They are numbered after the last <see cref="ModuleSubTypes"/> member, so a stored subtype
/// of this kind is none of those members; it is saved as its number, which the subtype load reads
/// back.
/// </summary>
public enum ModuleSubTypesDesign
{
    /// <summary>
    /// The subtype of a start element with Kw fabric that carries no Kw start subtype: a new Kw start
    /// module and a loaded one whose subtype is not a Kw start get it.
    /// </summary>
    FixedKw = 60,

    /// <summary>
    /// The subtype that modules saved under the name "OrnamentalStitchJacquard" load as.
    /// </summary>
    OrnamentalStitchJacquard,
}
