/*
 * Left or right side, with Undef as zero.
 */
namespace Phx.Components.Data.MachineReport;

public enum Side
{
    Undef = 0,
    Left = 1,
    Right = 2
}
