/*
 * Device kinds, with NoDeviceType as zero and default value.
 */
namespace Sns
{
    public enum DeviceType
    {
        NoDeviceType = 0,
        M1 = 1,
        Maschine = 2,
        Fileserver = 3
    }
}
