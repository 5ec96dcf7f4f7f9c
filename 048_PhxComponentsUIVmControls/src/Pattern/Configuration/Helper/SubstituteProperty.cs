namespace Phx.Components.UI.VmControls.Pattern.Configuration.Helper;

/// <summary>
/// Properties enum which can be switched by the substitute button in connection with DEP and DROP
/// </summary>
public enum SubstituteProperty
{
    /// <summary>
    /// These are the properties that the substitute button can switch.
    /// </summary>
    Undefined,

    ProtectionRow,
    ProtectionRow2,

    /// <summary>
    /// Checkbox ist in Line NSJ8812 like all CombFrom properties
    /// </summary>
    CombFromSintralPrint,

    /// <summary>
    /// Checkbox ist in Line NSJ8812 like all CombFrom properties
    /// </summary>
    PartClampingAtCastOff,
    /// <summary>
    /// This is listed with the clamping properties above.
    /// </summary>
    PartClampUsed,

    /// <summary>
    /// The comb thread and knitting piece transition properties each have a variant for two pieces.
    /// </summary>
    CombThreadKeProperties,
    CombThread2PiecesKeProperties,

    KnittingPieceTransitionKeProperties,
    KnittingPieceTransitionKe2PiecesProperties
}
