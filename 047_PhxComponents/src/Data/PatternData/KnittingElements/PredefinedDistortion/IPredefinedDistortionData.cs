using System;

namespace Phx.Components.Data.PatternData.KnittingElements.PredefinedDistortion
{
  /// <summary>
  /// This interface acts like a data container for one predefined distortion files.
  /// This file is a complete distortion description of one region.
  /// </summary>
  public interface IPredefinedDistortionData : IDataContract, IEquatable<IPredefinedDistortionData>
  {
    /// <summary>
    /// Gets the Identification of the distortion
    /// </summary>
    Guid Id { get; }

    /// <summary>
    /// Gets the size of the distortion matrices. This size depend on the underlying gauge.
    /// If the user sets the distortion data, the other data's has to have the same array size.
    /// </summary>
    Dimension<int> MatrixSize { get; set; }

    /// <summary>
    /// Gets the original point of this distortion. It describes the bottom left needle bed position.
    /// </summary>
    Position<int> OriginalPoint { get; set; }

    /// <summary>
    /// Gets the offset to use for the translation
    /// </summary>
    Position<int> TranslationOffset { get; set; }

    /// <summary>
    /// Gets if the distortion file is default
    /// </summary>
    bool IsDefault { get; set; }

    /// <summary>
    /// Gets the region kind of the distortion file
    /// </summary>
    ModuleRegionKind RegionKind { get; set; }

    /// <summary>
    /// Gets a two dimensional array containing the needle actions.
    /// The first array element defines the knitting system, The second the the needle bed entry.
    /// </summary>
    State.NeedleActionIds[][] NeedleActions { get; }

    /// <summary>
    /// Describes the X-Component of the distortion. It is described as fractional word. Its size depends on
    /// the underlying gauge. The first array element defines the knitting system entry,
    /// the second the needle bed.
    /// </summary>
    FrontRearFloat[][] DistortionX { get; }

    /// <summary>
    /// Describes the Y-Component of the distortion. It is described as fractional word. Its size depends on
    /// the underlying gauge. The first array element defines the knitting system entry,
    /// the second the needle bed.
    /// </summary>
    FrontRearFloat[][] DistortionY { get; }

    /// <summary>
    /// Describes the Z-Component of the distortion. It is described as fractional word. Its size depends on
    /// the underlying gauge. The first array element defines the knitting system entry,
    /// the second the needle bed.
    /// </summary>
    FrontRearFloat[][] DistortionZ { get; }

    /// <summary>
    /// Describes the lightness of the predefined distortion. It is described as fractional word. Its size depends on
    /// the underlying gauge. The first array element defines the knitting system entry,
    /// the second the needle bed.
    /// </summary>
    FrontRearFloat[][] Lightness { get; }

    /// <summary>
    /// Defines the special "_NEEDLEACTION" map, including the result of needlestoplines/knitillustration and additional
    /// dalranix knit checks which corrects the result of the above functions 
    /// </summary>
    FrontRearByte[][] NativeNeedleActions { get; }

    /// <summary>
    /// Gets a PNG Image showing a thumbnail of the predefined distortion file.
    /// </summary>
    byte[] Thumbnail { get; set; }

    /// <summary>
    /// Raised when one of the predefined distortion properties changes.
    /// </summary>
    event EventHandler<EventArgs<PredefinedDistortionDataProperties>> Changed;

    /// <summary>
    /// ReSize the distortion matrices, applying the MatrixSize property.
    /// </summary>
    void ResizeArrays();
  }

  /// <summary>
  /// Defines the distortion properties which can be changed by user.
  /// </summary>
  public enum PredefinedDistortionDataProperties
  {
    /// <summary>
    /// Matix size
    /// </summary>
    MatrixSize,

    /// <summary>
    /// Original point of the object
    /// </summary>
    OriginalPoint,

    /// <summary>
    /// Translation offset of the object
    /// </summary>
    TranslationOffset,

    /// <summary>
    /// Flag if the region is the default region.
    /// </summary>
    IsDefault,

    /// <summary>
    /// Region kind of the object
    /// </summary>
    RegionKind,

    /// <summary>
    /// Thumbnail of the object
    /// </summary>
    Thumbnail
  }
}
