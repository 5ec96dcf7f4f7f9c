namespace Phx.Components.Data.PatternData;

/// <summary>
/// Enum für Event von <see cref="IThumbnail.Changed" />
/// </summary>
public enum ThumbnailProperties
{
    /// <summary>
    /// Members take implicit values 0 to 3. ThumbnailImage refers to ThumbnailData and
    /// FabricThumbnailImage to ThumbnailDataFabric; the two IsUserDefined members match the
    /// IThumbnail properties of the same names.
    /// </summary>
    ThumbnailImage,

    FabricThumbnailImage,

    IsUserDefined,

    IsUserDefinedFabric
}
