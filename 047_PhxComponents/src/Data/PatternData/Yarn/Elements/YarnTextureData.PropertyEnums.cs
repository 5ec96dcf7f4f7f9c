/*
 * Lists the properties of yarn texture data and yarn type data, and the two kinds of change to a
 * yarn type's plies collection. The first two enums share their leading members with equal values
 * and then diverge.
 */
#nullable enable

namespace Phx.Components.Data.PatternData.Yarn.Elements
{
  public enum YarnTextureDataProperties
  {
    Key = 0,
    Id,
    MetaData,
    ElementKind,
    StitchGeometryData,
    YarnColorCollectionData,
    WeightUnit,
    Weight,
    CoreRadius,
    OriginalBitmapWidth,
    OriginalBitmapHeight,
    TextureScaleX,
    TextureScaleY,
    YarnBitmapLenghtInCentimeter,
    CompressedBitmap,
    BrightnessLimit,
    Smoothen,
    Straighten,
    Indentation,
    Transparency,
    Invert,
    SupressMoirePattern,
    ColorAnalysis,
    ColorDefinitionMode,
    Denoise,
    MaxBrightnessLimit,
    StitchLength,
    YarnWidth,
    HueValues,
    SaturationValues,
    FindBackgroundColor,
    ForceUpdate,
    TransparencyThreshold,
  }


  public enum YarnTypeDataProperties
  {
    Key = 0,
    Id,
    MetaData,
    ElementKind,
    StitchGeometryData,
    YarnColorCollectionData,
    WeightUnit,
    Weight,
    CoreRadius,
    /// <summary>
    /// Key through CoreRadius are 0 to 8 in both enums. From here they part: 9 is YarnRotation here
    /// but OriginalBitmapWidth in the texture enum, so the two can't be cast into each other.
    /// </summary>
    YarnRotation,
    UsePreviewColorTable,
    YarnRotationModel,
    PlieOrderModel,
    PreviewColor,
    InvertRotationDirection,
  }


  public enum YarnTypeDataPliesCollectionChangeType
  {
    Added = 0,
    Removed,
  }
}
