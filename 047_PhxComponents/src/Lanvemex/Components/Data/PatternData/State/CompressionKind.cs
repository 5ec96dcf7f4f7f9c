using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Compression algorithm to use for compressing of 針抜き情報.
/// </summary>
[UsedImplicitly]
public enum CompressionKind
{
    /// <summary>
    /// No compression.
    /// </summary>
    None,

    /// <summary>
    /// Gzip compression algorithm.
    /// </summary>
    Gzip,

    /// <summary>
    /// lz4 compression algorithm.
    /// </summary>
    Lz4
}
