/*
 * Feed wheel model names, with Undef as the zero default.
 */
namespace Phx.Components.Data.MachineReport;

public enum FeedWheelName
{
    Undef = 0,
    EFS820 = 1,
    EFS920 = 2
}
