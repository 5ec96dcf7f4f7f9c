/*
 * Off and on instruction values, with SwitchOff and SwitchOn as alias names.
 */
namespace Phx.Components.Data.PatternData.State
{
    [EnumNativeExport(true)]
    public enum WarpCamElementInstruction
    {
        Off = 0x00,
        On = 0x01,
        SwitchOff = Off,
        SwitchOn = On,
    }
}
