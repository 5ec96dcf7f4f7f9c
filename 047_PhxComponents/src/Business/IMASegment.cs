/*
 * Declares one segment of a module arrangement: its kind, start, count, number, element key,
 * visual row and a reference to a knit-row segment.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Business
{
	/// <summary>
	/// Segment interface for running [MA] stateData.
	/// </summary>
	public interface IMASegment
	{
		KaSegmentKind KaSegmentKind { get; set; }
		int StartPosition { get; set; }
		/// <summary>
		/// EndPosition is get-only, so callers cannot set it.
		/// </summary>
		int EndPosition { get; }
		int Count { get; set; }
		int Number { get; set; }
		KeKey16 KeKey { get; set; }
		int VisualRow { get; set; }
		int KnitRowReferenceSegment { get; set; }
	}
}
