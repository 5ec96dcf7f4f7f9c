/*
 * Span of a shape range, whether it lies outside, and its multi and KW piece numbers.
 */
using System;
using Phx.Components.Data;

namespace Phx.Components.Technic
{
	public struct ShapeRangeInfo
	{
		public bool outside;
		public PhxSpan<int> span;
		[Obsolete("Use variable multiPieceNumber and kwPieceNumber")]
		public byte fabricPieceNumber;
		public byte multiPieceNumber;
		public byte kwPieceNumber;
	}
}
