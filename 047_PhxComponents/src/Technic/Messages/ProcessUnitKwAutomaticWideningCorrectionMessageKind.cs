/*
 * Holds a single message kind, AKZ_CorrectionNotPossible, with the explicit value 100.
 */
namespace Phx.Components.Technic.Messages;

#region Process Unit Knitwear Automatic Widening Correction Message Kind
public enum ProcessUnitKwAutomaticWideningCorrectionMessageKind
{
    AKZ_CorrectionNotPossible = 100, 
}
#endregion
