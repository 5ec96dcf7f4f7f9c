namespace Phx.Components.Data.PatternData.Config;

/// <summary>
/// Defines how combthread is modeled
/// </summary>
public enum CombThreadType
{
    /// <summary>
    /// combthreads will be modeled as element placed at special needle / palette
    /// </summary>
    KnittingElement,

    /// <summary>
    /// combthreads will be modeled as single sintral function
    /// </summary>
    SintralFunction
}
