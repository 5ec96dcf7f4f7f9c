/*
 * A single member, ControlData, with value 0, so default(RowColorKind) is ControlData.
 */
namespace Phx.Components.Native;

public enum RowColorKind
{
   ControlData                                               = 0x00
}
