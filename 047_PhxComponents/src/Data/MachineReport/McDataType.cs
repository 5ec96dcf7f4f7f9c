/*
 * Marks machine data as requirement or as description.
 */
namespace Phx.Components.Data.MachineReport;

public enum McDataType
{
    Requirement,
    Description
}
