/*
 * Kinds of feed wheel technique, with Undef as the zero default.
 */
namespace Phx.Components.Data.MachineReport;

public enum FeedWheelTechnicType
{
    Undef = 0,
    Friction = 1,
    Programable = 2,
    Storage = 3
}
