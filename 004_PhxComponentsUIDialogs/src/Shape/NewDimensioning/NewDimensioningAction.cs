/*
 * Lists three dimensioning choices; UseExistingMeasurement is 0, so an unset value selects it.
 */
namespace Phx.Components.UI.Dialogs.Shape.NewDimensioning;

public enum NewDimensioningAction
{
    UseExistingMeasurement,
    NewMeasurement,
    NewFormula,
}
