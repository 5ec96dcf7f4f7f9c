/*
 * Names four yarn carrier data modes; as a plain enum, a variable holds one.
 */
namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Helper;

public enum YarnCarriersDataMode
{
    AvailableYarnsAndCarriersActive,
    YarnCarriersTechConfigActive,
    SenKnittingAreasActive,
    TandemYlrActive
}
