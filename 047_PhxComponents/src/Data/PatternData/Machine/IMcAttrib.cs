namespace Phx.Components.Data.PatternData.Machine;

/// <summary>
/// Groups all attribute sections of one machine; each property gives one section of equipment or
/// limits.
/// </summary>
public interface IMcAttrib : IDataContract
{
  /// <summary>
  /// Version of the database the attributes were read from.
  /// </summary>
  System.Version DbVersion { get; }
  IMcAttribAuxTakeDown AuxTakeDown { get; }
  IMcAttribBandTakeDown BandTakeDown { get; }
  IMcAttribBase BaseData { get; }
  IMcAttribCamFunction CamFunction { get; }
  IMcAttribCamModification CamModification { get; }
  IMcAttribClamp Clamp { get; }
  IMcAttribComb Comb { get; }
  IMcAttribGauges Gauges { get; }
  IMcAttribStitchLength StitchLength { get; }
  IMcAttribMemoryUpgrade MemoryUpgrade { get; }
  IMcAttribNeedleBed NeedleBed { get; }
  IMcAttribPlush Plush { get; }
  IMcAttribSetup Setup { get; }
  IMcAttribSupportedYc SupportedYc { get; }
  IMcAttribYcCompatible YcCompatible { get; }
  IMcAttribSystem System { get; }
  IMcAttribSystemFunction SystemFunction { get; }
  IMcAttribTakeDown TakeDown { get; }
  IMcAttribTandem Tandem { get; }
  IMcAttribTrackYcConfig TrackYcConfig { get; }
  IMcAttribYcStagger YcStagger { get; }
  IMcAttribYcSettings YcSettings { get; }
  IMcAttribYarnMeasuring YarnMeasuring { get; }
  IMcAttribSintral Sintral { get; }
  IMcAttribServo Servo { get; }
  IMcAttribPresserFoot PresserFoot { get; }

  /// <summary>
  /// Gets or sets all available online settings
  /// </summary>
  /// <remarks>
  /// This attribute is written directly to the binary block.
  /// Be aware, that this might be unchecked! For this you have to use the append method.
  /// </remarks>
  IMcAttribOnline Online { get; set; }
  IMcAttribFeedWheel FeedWheel { get; }
  IMcAttribValueRanges ValueRanges { get; }

  /// <summary>
  /// Copies every attribute section into the destination.
  /// </summary>
  void CopyTo(IMcAttrib destination);
  bool CompareClientDalranix();
}
