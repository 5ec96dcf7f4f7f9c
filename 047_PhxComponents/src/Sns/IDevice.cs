/*
 * Contract for one networked device record. It combines identity (UID, MAC, IP and names), machine
 * description, feature switches, access settings and a knitting machine configuration. The
 * properties appear in the same order as the similarly named DeviceParameter members, from UID for
 * uid through YarnCarriersPerTrack for ycpt. Every member except UID has a setter, so callers can
 * fill or edit a record field by field.
 */
namespace Sns
{
    public interface IDevice
    {
        /// <summary>
        /// Read-only here, so the identifier can only be set by the implementing class.
        /// </summary>
        string UID { get; }
        string MacAddress { get; set; }
        string IpAdress { get; set; }
        string Name { get; set; }
        string LogicalName { get; set; }
        DeviceType DeviceType { get; set; }
        string Description { get; set; }
        string Location { get; set; }
        string McType { get; set; }
        /// <summary>
        /// McClass and Model are short, while SerialNumber is int, so a larger range applies only
        /// to the serial number.
        /// </summary>
        short McClass { get; set; }
        short Model { get; set; }
        int SerialNumber { get; set; }
        bool Skr2Active { get; set; }
        bool TimActive { get; set; }
        bool VncActive { get; set; }
        bool UsbActive { get; set; }
        string OsVersion { get; set; }
        string HDImgVersion { get; set; }
        string OnlineState { get; set; }
        int OnlineId { get; set; }
        string NeedleGauge { get; set; }
        string NeedleHeadGauge { get; set; }
        string Group { get; set; }
        NetworkAccessType NaType { get; set; }
        string UserName { get; set; }
        string Password { get; set; }
        string RoomCoordinates { get; set; }
        string ConfigData { get; set; }
        string PatData { get; set; }
        short CouplingWidth { get; set; }
        /// <summary>
        /// Clamp cut settings are held as two strings, one per side.
        /// </summary>
        string ClampCutLeft { get; set; }
        string ClampCutRight { get; set; }
        YarnCarrierDriveType YarnCarrierDrive { get; set; }
        /// <summary>
        /// Six configuration slots, each holding one KnitSystemConfig value in which None is zero.
        /// </summary>
        KnitSystemConfig SystemConfig1 { get; set; }
        KnitSystemConfig SystemConfig2 { get; set; }
        KnitSystemConfig SystemConfig3 { get; set; }
        KnitSystemConfig SystemConfig4 { get; set; }
        KnitSystemConfig SystemConfig5 { get; set; }
        KnitSystemConfig SystemConfig6 { get; set; }
        bool AuxTakeDown { get; set; }
        bool BandTakeDown { get; set; }
        FournisseurType FournisseurLeft { get; set; }
        FournisseurType FournisseurRight { get; set; }
        YlcType YlcLeft { get; set; }
        YlcType YlcRight { get; set; }
        short YarnCarrierTracks { get; set; }
        short YarnCarriersPerTrack { get; set; }
    }
}
