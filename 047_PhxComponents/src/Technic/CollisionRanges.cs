namespace Phx.Components.Technic;

using System;

/// <summary>
/// This is a container structure for the collision range.
/// When moving into the inlay direction, you need some sort of range that depicts the area that is blocked by the yarn.
/// To avoid that, some intermediate ranges are introduced like needle collision (area around the yarn on the needle) or
/// the binding range (area around a knit-out-position, usually some cells to the inlay direction).
/// </summary>
public struct CollisionRanges
{
    /// <summary>
    /// Needle collision range start needle
    /// </summary>
    public int needleCollisionRangeBegin;

    /// <summary>
    /// Needle collision range end needle
    /// </summary>
    public int needleCollisionRangeEnd;

    /// <summary>
    /// Binding range start needle
    /// </summary>
    public int bindingRangeBegin;

    /// <summary>
    /// Binding range end needle
    /// </summary>
    public int bindingRangeEnd;

    /// <summary>
    /// Additional free range start needle when traveling towards a knit out position.
    /// </summary>
    public int additionalKawRangeBegin;

    /// <summary>
    /// Additional free range end needle when traveling towards a knit out position.
    /// </summary>
    public int additionalKawRangeEnd;

    /// <summary>
    /// String representation of the collision ranges.
    /// </summary>
    /// <returns>Returns a string of the form 'ncr: (X..Y) br: (Z..V)', with X..V being integer values.</returns>
    public override string ToString()
        => "ncr: (" + needleCollisionRangeBegin + ".." + needleCollisionRangeEnd + ") " + "br: (" +
           bindingRangeBegin + ".." + bindingRangeEnd + ")";
}
