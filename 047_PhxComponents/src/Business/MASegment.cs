/*
 * Holds one column span of a module arrangement with its kind, key and row references.
 */
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Business
{
  internal class MASegment : IMASegment
  {
    public KaSegmentKind KaSegmentKind { get; set; }

    public int StartPosition { get; set; }

    /// <summary>
    /// Inclusive last column; start 5, count 3 gives 7.
    /// </summary>
    public int EndPosition => StartPosition + Count - 1;

    public int Count { get; set; }

    public int Number { get; set; }

    public Data.KeKey16 KeKey { get; set; }

    public int VisualRow { get; set; }

    public int KnitRowReferenceSegment { get; set; }
  }
}
