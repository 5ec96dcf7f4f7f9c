using System;
using JetBrains.Annotations;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData;

/// <summary>
/// Encapsulates the thumbnails.
/// </summary>
public interface IThumbnail : IDataContractRef, ICleanup
{
    /// <summary>
    /// Each change is reported with a ThumbnailProperties member naming what changed.
    /// </summary>
    event EventHandler<EventArgs<ThumbnailProperties>> Changed;

    void CopyTo(IThumbnail target);

    /// <summary>
    /// Gets or sets the thumbnail for design patterns.
    /// </summary>
    [CanBeNull]
    byte[]? ThumbnailData { get; set; }

    /// <summary>
    /// Gets or sets the thumbnail for fashion (= RoadyKnit).
    /// </summary>
    [CanBeNull]
    byte[]? ThumbnailDataFabric { get; set; }

    /// <summary>
    /// Gets the original thumbnail for fashion with gray background.
    /// </summary>
    byte[] ThumbnailDataFabricOriginal { get; }

    /// <summary>
    /// gets or sets a value indicating whether the thumbnail was explicitly set by user
    /// </summary>
    bool IsUserDefined { get; set; }

    /// <summary>
    /// gets or sets a value indicating whether the thumbnail for fashion was explicitly set by user
    /// </summary>
    bool IsUserDefinedFabric { get; set; }

    /// <summary>
    /// Read-only here; the shown interface does not define when it is set or cleared.
    /// </summary>
    bool IsDirty { get; }
}
