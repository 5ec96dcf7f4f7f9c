/*
 * Yarn weight units, with Undef as the zero default.
 */
namespace Phx.Components.Data.MachineReport;

public enum YarnWeightType
{
    Undef = 0,
    Tex = 1,
    Nm = 2,
    NeB = 3,
    NeL = 4,
    NeK = 5,
    NeW = 6
}
