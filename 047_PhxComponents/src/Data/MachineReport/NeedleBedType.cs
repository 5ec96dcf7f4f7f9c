/*
 * Needle bed kinds, with Undef as the zero default.
 */
namespace Phx.Components.Data.MachineReport;

public enum NeedleBedType
{
    Undef = 0,
    Front = 1,
    Rear = 2,
    AuxFront = 3,
    AuxRear = 4
}
