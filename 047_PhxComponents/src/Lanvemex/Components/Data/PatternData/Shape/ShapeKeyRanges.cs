using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// These are the key ranges of the ShapeLines. (The shape keys with no lower value are available for special purposes)
/// </summary>
[UsedImplicitly]
public enum ShapeKeyRanges
{
    /// <summary>
    /// Key zero marks a line with no range assigned.
    /// </summary>
    Undefined = 0,
    FirstNarrowingKey = 1,              // Narrowing has the lowest key values
    /// <summary>
    /// A key belongs to a range when it lies between its First and Last values inclusive. Keys
    /// 44000 to 44999 and 49000 to 49999 fall into no range.
    /// </summary>
    LastNarrowingKey = 39999,
    FirstWideningKey = 40000,           // Widening starts at 40.000
    LastWideningKey = 43999,
    FirstBindoffKey = 45000,            // BindOff starts at 45.000
    LastBindoffKey = 48999,
    FirstFadeOutKey = 50000,            // Fadeouts starts at 50.000
    LastFadeOutKey = 54999,
    FirstMarksKey = 55000,              // Marks starts at 55.000
    LastMarksKey = 59999,
    /// <summary>
    /// This value is the largest ushort (65535), so shape keys are expected to fit into sixteen
    /// bits.
    /// </summary>
    DeleteShapeAttribute = ushort.MaxValue     // The shape areas, which should be deleted, will be marked with Key 65535

}
