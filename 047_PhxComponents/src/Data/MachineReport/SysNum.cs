/*
 * Knitting system numbers, with Undef as the zero default.
 */
namespace Phx.Components.Data.MachineReport;

public enum SysNum
{
    Undef,
    S1,
    S2,
    S3,
    S4,
    S5,
    S6
}
