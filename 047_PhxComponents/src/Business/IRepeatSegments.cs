using JetBrains.Annotations;
using Phx.Components.Data.PatternData.KnittingElements;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Phx.Components.Business;

/// <summary>
/// Interface representing a collection of repeat segments and their initialization and properties.
/// </summary>
[Guid("c3df3c28-7f63-4675-bc09-f71561608687")]
public interface IRepeatSegments
{
    /// <summary>
    /// When no region is given, region falls back to the default (0) region kind, as the implementation declares it. Call Init with the
    /// module before reading Segments.
    /// </summary>
    void Init([NotNull] IModuleData ke, ModuleRegionKind region = default);
    /// <summary>
    /// Segments is declared non-null, so an empty list rather than null stands for a module without
    /// repeat segments.
    /// </summary>
    [NotNull]
    IReadOnlyList<IRepeatSegment> Segments { get; }
    bool CanSelectAlternativEndSegmentsAtStart { get; }
}

/// <summary>
/// Defines the kind of repeat segment, including standard repeats, shape-related
/// start/end segments (pickup positions), and alternative shape segments.
/// </summary>
public enum RepeatSegmentKind
{
    Standard,

    // Pickup positions:
    KeShapeStartSegment,          // Shape-start segment
    KeShapeStartEndSegment,       // End segment of shape-start
    KeShapeEndStartSegment,       // Shape-end start segment
    KeShapeEndSegment,            // Shape-end segment

    // Alternative shape segments:
    AlternativeKeShapeStartSegment,     // Alternative shape-start segment
    AlternativeKeShapeStartEndSegment,  // Alternative end of shape-start
    AlternativeKeShapeEndStartSegment,  // Alternative shape-end start
    AlternativeKeShapeEndSegment,    // Alternative shape-end segment

    // The kinds RepeatSegments gives its segments and ReplaceStart/KwStart read:
    Undefined,
    StartSegment,
    RepetitionSegment,
    FillSegment,
    EndSegment,
    InvalidSegment
}
