namespace Phx.Components.Data.PatternData.Config;

/// <summary>
/// Defines how Cyclecounter/Switch is modelled in sintral
/// </summary>
[M1PlusImport]
public enum CycleSwitchInSintral
{
    /// <summary>
    /// Cyclecounter and Switch is used and modeled before special start
    /// </summary>
    BeforeStart,

    /// <summary>
    /// Cyclecounter and Switch is used and modeled after special start
    /// </summary>
    AfterStart,

    /// <summary>
    /// Cyclecounter and Switch is not modeled
    /// </summary>
    None,

    /// <summary>
    /// Cyclecounter and Switch is used and modeled as options forced imports
    /// </summary>
    AsComment
}
