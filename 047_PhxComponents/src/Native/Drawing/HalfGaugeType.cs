/*
 * Four exclusive values with no Flags attribute. Odd is 3 as a value of its own.
 */
namespace Phx.Components.Native.Drawing;

public enum HalfGaugeType
{
   None          = 0x0000,
   Variable      = 0x0001,
   Even          = 0x0002,
   Odd           = 0x0003
}
