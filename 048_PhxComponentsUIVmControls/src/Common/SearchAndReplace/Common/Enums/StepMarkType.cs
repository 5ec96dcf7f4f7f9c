namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Enums;

/// <summary>
///     Defines a step mark type
/// </summary>
public enum StepMarkType
{
    /// <summary>
    ///     Defines a shape flag
    /// </summary>
    ShapeFlag,

    /// <summary>
    ///     Defines a widening
    /// </summary>
    Widening,

    /// <summary>
    ///     Defines a multiwidening
    /// </summary>
    MultiWidening,

    /// <summary>
    ///     Defines a narrowing
    /// </summary>
    Narrowing,

    /// <summary>
    ///     Defines a multinarrowing
    /// </summary>
    MultiNarrowing,

    /// <summary>
    ///     Defines a bind off step mark
    /// </summary>
    BindOff
}
