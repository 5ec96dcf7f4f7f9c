namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Specifies the function type of a shape line.
/// </summary>
public enum ShapeLineFunctionType
{
    /// <summary>
    /// Shape line without a function.
    /// </summary>
    WithoutFunction,

    /// <summary>
    /// Shape line with narrowing function.
    /// </summary>
    Narrowing,

    /// <summary>
    /// Shape line with widening function.
    /// </summary>
    Widening,

    /// <summary>
    /// Shape line with multi-step narrowing function.
    /// </summary>
    MultiStepNarrowing,

    /// <summary>
    /// Shape line with multi-step widening function.
    /// </summary>
    MultiStepWidening,

    /// <summary>
    /// Shape line with bind off function.
    /// </summary>
    BindOff,

    /// <summary>
    /// Shape line with BindOffNarrowing function with or without knitting.
    /// </summary>
    BindOffNarrowing,

    /// <summary>
    /// Shape line with Gore function with or without knitting.
    /// </summary>
    Gore,

    /// <summary>
    /// Shape line with Kw collaruNarrowing function with or without knitting.
    /// </summary>
    KwCollarNarrowing,

    /// <summary>
    /// Shape line with Kw remainNarrowing function with or without knitting.
    /// </summary>
    KwRemainNarrowing
}
