/*
 * Presser foot kinds; NoPresserFoot is the zero default.
 */
namespace Phx.Components.Data.MachineReport;

public enum PresserFootType
{
    NoPresserFoot,
    Flat_Nut,
    U_Nut,
    Deflecting_Left,
    Deflecting_Right,
    BindOff,
    TCS,
    Type_10
}
