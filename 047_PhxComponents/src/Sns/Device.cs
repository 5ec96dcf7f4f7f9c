/*
 * Describes a connectable machine as a mutable record of identity, network, access and
 * hardware-configuration values, plus a small separate holder for EVP details. A Device can be
 * created only inside its assembly, where the constructor gives every property an empty or
 * sentinel value so no string starts out null. Code outside the assembly copies an existing
 * instance with Clone, which carries every property over into a new object. EvpInfo has no link to
 * Device in this code.
 */
using System;
using System.IO;

namespace Sns;
/// <summary>
/// Eine Maschine die an die Software angeschlossen werden kann
/// </summary>

public class Device : ICloneable, IDevice
{
    /// <summary>
    /// Sets each property to a known starting value: strings become empty, numeric identifiers and
    /// counts become -1, enum properties take their none-type member, and flags are false. Readers
    /// can therefore test for string.Empty or -1 to tell an unset value from a real one instead of
    /// checking for null.
    /// </summary>
    internal Device()
    {
        UID = string.Empty;
        MacAddress = string.Empty;
        IpAdress = string.Empty;
        Name = string.Empty;
        LogicalName = string.Empty;
        DeviceType = DeviceType.NoDeviceType;
        Description = string.Empty;
        Location = string.Empty;
        McType = string.Empty;
        // -1 stands for unknown here, so code reading McClass, Model or SerialNumber can only tell
        // a real value apart if that value is not -1.
        McClass = -1;
        Model = -1;
        SerialNumber = -1;
        McID = string.Empty;
        ControllerId = string.Empty;
        Skr2Active = false;
        TimActive = false;
        VncActive = false;
        UsbActive = false;
        OsVersion = string.Empty;
        HDImgVersion = string.Empty;
        OnlineState = string.Empty;
        // OnlineId starts at 0 rather than -1, so unlike the other numeric properties its default
        // cannot be told apart from a real identifier of 0.
        OnlineId = 0;
        NeedleGauge = string.Empty;
        NeedleHeadGauge = string.Empty;
        Group = string.Empty;
        // The access type defaults to File, a concrete member, while the other enum properties
        // start at a none member.
        NaType = NetworkAccessType.File;
        UserName = string.Empty;
        Password = string.Empty;
        RoomCoordinates = string.Empty;
        ConfigData = string.Empty;
        PatData = string.Empty;
        CouplingWidth = -1;
        ClampCutLeft = string.Empty;
        ClampCutRight = string.Empty;
        YarnCarrierDrive = YarnCarrierDriveType.NoType;
        SystemConfig1 = KnitSystemConfig.None;
        SystemConfig2 = KnitSystemConfig.None;
        SystemConfig3 = KnitSystemConfig.None;
        SystemConfig4 = KnitSystemConfig.None;
        SystemConfig5 = KnitSystemConfig.None;
        SystemConfig6 = KnitSystemConfig.None;
        AuxTakeDown = false;
        BandTakeDown = false;
        FournisseurLeft = FournisseurType.None;
        FournisseurRight = FournisseurType.None;
        YlcLeft = YlcType.None;
        YlcRight = YlcType.None;
        YarnCarrierTracks = -1;
        YarnCarriersPerTrack = -1;
    }
    /// <summary>
    /// The setter is internal, so only code in this assembly, such as Clone, can assign the
    /// identifier; every other property is publicly writable.
    /// </summary>
    public string UID { get; internal set; }
    public string MacAddress { get; set; }
    public string IpAdress { get; set; }
    public string Name { get; set; }
    public string LogicalName { get; set; }
    public DeviceType DeviceType { get; set; }
    public string Description { get; set; }
    public string Location { get; set; }
    public string McType { get; set; }
    public short McClass { get; set; }
    public short Model { get; set; }
    public int SerialNumber { get; set; }
    public string McID { get; set; }
    public string ControllerId { get; set; }
    public bool Skr2Active { get; set; }
    public bool TimActive { get; set; }
    public bool VncActive { get; set; }
    public bool UsbActive { get; set; }
    public string OsVersion { get; set; }
    public string HDImgVersion { get; set; }
    public string OnlineState { get; set; }
    public int OnlineId { get; set; }
    public string NeedleGauge { get; set; }
    public string NeedleHeadGauge { get; set; }
    public string Group { get; set; }
    public NetworkAccessType NaType { get; set; }
    public string UserName { get; set; }
    public string Password { get; set; }

    public string RoomCoordinates { get; set; }

    public string ConfigData { get; set; }
    public string PatData { get; set; }

    public short CouplingWidth { get; set; }
    public string ClampCutLeft { get; set; }
    public string ClampCutRight { get; set; }



    public YarnCarrierDriveType YarnCarrierDrive { get; set; }
    /// <summary>
    /// Six independent knit system slots rather than an indexed collection; each starts at None and
    /// must be read and set by its own name.
    /// </summary>
    public KnitSystemConfig SystemConfig1 { get; set; }
    public KnitSystemConfig SystemConfig2 { get; set; }
    public KnitSystemConfig SystemConfig3 { get; set; }
    public KnitSystemConfig SystemConfig4 { get; set; }
    public KnitSystemConfig SystemConfig5 { get; set; }
    public KnitSystemConfig SystemConfig6 { get; set; }
    public bool AuxTakeDown { get; set; }
    public bool BandTakeDown { get; set; }
    public FournisseurType FournisseurLeft { get; set; }
    public FournisseurType FournisseurRight { get; set; }
    public YlcType YlcLeft { get; set; }
    public YlcType YlcRight { get; set; }
    public short YarnCarrierTracks { get; set; }
    public short YarnCarriersPerTrack { get; set; }

    /// <summary>
    /// Returns a new Device with every property value copied; strings are shared references but
    /// immutable, so reassigning a property on one object leaves the other unchanged. The result is
    /// typed object, so callers cast it back to Device.
    /// </summary>
    public object Clone()
    {
        // The object initializer runs after the internal constructor, so every default set there
        // is overwritten; a property added to the class but left out of this list would fall back
        // to its empty or -1 default in the copy.
        return new Device
        {
            UID = this.UID,
            MacAddress = this.MacAddress,
            IpAdress = this.IpAdress,
            Name = this.Name,
            LogicalName = this.LogicalName,
            DeviceType = this.DeviceType,
            Description = this.Description,
            Location = this.Location,
            McType = this.McType,
            McClass = this.McClass,
            Model = this.Model,
            SerialNumber = this.SerialNumber,
            McID = this.McID,
            ControllerId = this.ControllerId,
            Skr2Active = this.Skr2Active,
            TimActive = this.TimActive,
            VncActive = this.VncActive,
            UsbActive = this.UsbActive,
            OsVersion = this.OsVersion,
            HDImgVersion = this.HDImgVersion,
            OnlineState = this.OnlineState,
            OnlineId = this.OnlineId,
            NeedleGauge = this.NeedleGauge,
            NeedleHeadGauge = this.NeedleHeadGauge,
            Group = this.Group,
            NaType = this.NaType,
            UserName = this.UserName,
            Password = this.Password,
            RoomCoordinates = this.RoomCoordinates,
            ConfigData = this.ConfigData,
            PatData = this.PatData,
            CouplingWidth = this.CouplingWidth,
            ClampCutLeft = this.ClampCutLeft,
            ClampCutRight = this.ClampCutRight,
            YarnCarrierDrive = this.YarnCarrierDrive,
            SystemConfig1 = this.SystemConfig1,
            SystemConfig2 = this.SystemConfig2,
            SystemConfig3 = this.SystemConfig3,
            SystemConfig4 = this.SystemConfig4,
            SystemConfig5 = this.SystemConfig5,
            SystemConfig6 = this.SystemConfig6,
            AuxTakeDown = this.AuxTakeDown,
            BandTakeDown = this.BandTakeDown,
            FournisseurLeft = this.FournisseurLeft,
            FournisseurRight = this.FournisseurRight,
            YlcLeft = this.YlcLeft,
            YlcRight = this.YlcRight,
            YarnCarrierTracks = this.YarnCarrierTracks,
            YarnCarriersPerTrack = this.YarnCarriersPerTrack
        };
    }
}

/// <summary>
/// Infos die eine EVP hat, eher für Machinen gedacht
/// </summary>
public class EvpInfo
{
    /// <summary>
    /// EvpInfo has no constructor defaults, so each string is null until assigned, and
    /// ExpirationDate is kept as text with no date parsing here.
    /// </summary>
    public string Name { get; set; }
    public string IdentNumber { get; set; }
    public string ExpirationDate { get; set; }
}
