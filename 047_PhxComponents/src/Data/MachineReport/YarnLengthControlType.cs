/*
 * Yarn length control kinds, with Undef as the zero default.
 */
namespace Phx.Components.Data.MachineReport;

public enum YarnLengthControlType
{
    Undef,
    ASCON,
    STIXX
}
