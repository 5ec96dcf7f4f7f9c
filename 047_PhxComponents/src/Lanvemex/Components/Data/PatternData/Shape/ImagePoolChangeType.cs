using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Change types of images in shape objects.
/// </summary>
[UsedImplicitly]
public enum ImagePoolChangeType
{
    /// <summary>
    /// Add a new image to the collection.
    /// </summary>
    Added,

    /// <summary>
    /// Removes an image from the collection.
    /// </summary>
    Removed
}
