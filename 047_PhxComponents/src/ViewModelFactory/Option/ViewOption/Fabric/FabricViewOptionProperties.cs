/*
 * Names fabric view settings for Changed: the seven shared view option settings first, then nine
 * fabric-specific ones, numbered implicitly from zero.
 */
namespace Phx.Components.ViewModelFactory.Option.ViewOption.Fabric
{
  public enum FabricViewOptionProperties
  {
    Id,
    SerializationId,
    Zoom,
    ScrollViewerOrNeedlePositionOffset,
    InitialFloatingSize,
    OpenFloating,
    LastDisplayContainer,
    ShowBackside,
    ShowDroppedStitches,
    PullDrawThread,
    ShowProtectionRows,
    StitchDisplayMode,
    ShowStitchDistortion,
    ShowYarnTexture,
    ShowYarnCarrierColors,
    BackgroundColor,
  }
}
