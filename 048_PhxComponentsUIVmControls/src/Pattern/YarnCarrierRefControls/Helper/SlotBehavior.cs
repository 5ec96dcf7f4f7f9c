/*
 * Enumerates which part of a slot is selected, and the ways a slot can behave.
 */
namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Helper;

public enum SlotSelection
{
    Not,
    Technic,
    YarnCarrier,
    Slot
}

public enum SlotBehavior
{
    MultiPartSlot,
    SlotAsEntity,
    TechnicOnly,
    StatusDisplayer
}
