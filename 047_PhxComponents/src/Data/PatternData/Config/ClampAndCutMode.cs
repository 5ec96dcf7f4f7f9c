namespace Phx.Components.Data.PatternData.Config;

/// <summary>
/// Gibt an wie clamping gehandhabt wird
/// </summary>
[M1PlusImport]
public enum ClampAndCutMode
{
    /// <summary>
    /// Am Anfang und Ende des Ausschnittes soll geklammert werden.
    /// </summary>
    AutomaticClampAfterStartAndEnd = 1,

    /// <summary>
    /// Am Anfang und Ende und jedesmal, wenn die Randverhältnisse wechseln.
    /// </summary>
    AutomaticClampCompletePattern,

    /// <summary>
    /// Manuelle Ausschnitte über Steuerdaten.
    /// </summary>
    ManualClampWithControlData
}
