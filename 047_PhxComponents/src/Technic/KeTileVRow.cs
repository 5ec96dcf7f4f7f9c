/*
 * Describes one visual row of a tile through four range rectangles (start, repeat 1, repeat 2,
 * end), match-group flags and computed spans. IsLeftToRightUp reads orientation from the
 * rectangles, and both main methods use it to pick a side when the caller passes neither LeftSide
 * nor RightSide. GetAtLeastWidthAndInsertCount turns the rectangles and a cover position into
 * distance thresholds and maps a requested width to an insert count and the smallest width
 * reaching that count. GetRealVRowSpans cuts a sequence of repeat row ranges into start, repeat
 * and end spans relative to a column window, emitting one SpanSRE per group closed by a repeat
 * symbol plus a final one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
	/// <summary>
	/// A span whose start was never found keeps start and count at -1; found spans are relative to
	/// the window start passed to GetRealVRowSpans.
	/// </summary>
	public record SpanSRE
	{
		public PhxSpan<int> StartSpan;
		public PhxSpan<int> RepeatSpan;
		public PhxSpan<int> EndSpan;
	}

	public class KeTileVRow
	{
		/// <summary>
		/// Default of VisualRowLayer until a layer is set.
		/// </summary>
		private const KwLayer NoLayer = (KwLayer)0xFE;
		public int VisualRow;
		public int VisualRowIndex;
		/// <summary>
		/// Rectangle.Empty marks an absent range; HasTileVRowRangeMarks tests all four against it.
		/// </summary>
		public Rectangle rectStartRange = Rectangle.Empty;
		public Rectangle rectRepeat1Range = Rectangle.Empty;
		public Rectangle rectRepeat2Range = Rectangle.Empty;
		public Rectangle rectEndRange = Rectangle.Empty;
		public CarriageDirection? VisualRowKnitDirection;
		public int VisualRowMatchRow;
		public bool FirstVisualRowOfMatchGroup;
		public bool LastVisualRowOfMatchGroup;
		public int VisualRowFromNeedle;
		public int VisualRowTileWidth;
		public KwLayer VisualRowLayer = NoLayer;
		public int FirstVisualRowIndexMatchGroup = -1;
		public int ShapeExcessWidthLeft;
		public int ShapeExcessWidthRight;
		public SymbolId SymbolId;
		public List<SpanSRE> SpansSRE;
		public SymbolId[] NaSymbolId;
		public IList<MatchingOutInfo> MatchedList;
		public bool IsKnittingInVRow;
		public bool IsCastOffLoopSinkingInVRow;
		public bool IsTransferInVRow;

		public KeTileVRow(FormKeTile formKeTile, IRegionizedModuleData keData)
		{
			KeData = keData;
			this.formKeTile = formKeTile;
		}
		public IRegionizedModuleData KeData { get; set; }
		public FormKeTile formKeTile { get; set; }
		public int LogicInsertOffset { get; set; }

		/// <summary>
		/// True for either of the two visual-row search symbols.
		/// </summary>
		public bool IsVisualRowSearch()
		{
			return SymbolId.KEKA_VROW_SEARCH == SymbolId || SymbolId.KEKA_VROW_SEARCH_IGNORE_ROW == SymbolId;
		}
		public bool ValidRow(int nVRow)
		{
			return -1 != nVRow;
		}

		public bool HasTileVRowRangeMarks()
		{
			return !Rectangle.Empty.Equals(this.rectStartRange) || !Rectangle.Empty.Equals(this.rectRepeat1Range) || !Rectangle.Empty.Equals(this.rectRepeat2Range) || !Rectangle.Empty.Equals(this.rectEndRange);
		}
		/// <summary>
		/// The three offsets are gaps between consecutive rectangles, measured on left edges when
		/// IsLeftToRightUp is true and on right edges otherwise. From the cover position the side
		/// branch derives minDistance, maxDistance, Distance2 = max - end - repeat and Distance3 =
		/// max - repeat; the requested width then picks 1 to 3 inserts below those thresholds, 4 at
		/// exactly maxDistance, and more above it in steps of repeatOffsetX.
		/// </summary>
		public bool GetAtLeastWidthAndInsertCount(int xPositionSymbolCoverWidth, AttribSide inAttribSide, int narrowWideningWidth, out int insertCount, out int leastWidth, out int startOffsetX, out int repeatOffsetX, out int endOffsetX)
		{
			int minDistance, maxDistance, Distance2, Distance3, Distance4;
			insertCount = leastWidth = 0;

			AttribSide selectedAttribSide = inAttribSide;
			if (AttribSide.RightSide != inAttribSide && AttribSide.LeftSide != inAttribSide)
			{
				// With no usable side, LeftSide is chosen when the start rectangle lies at or left
				// of repeat 1, otherwise RightSide.
				selectedAttribSide = IsLeftToRightUp() ? AttribSide.LeftSide : AttribSide.RightSide;
			}
			if (AttribSide.RightSide == selectedAttribSide)
			{
				if (IsLeftToRightUp())
				{
					startOffsetX = Math.Abs(rectRepeat1Range.Left - rectStartRange.Left);
					repeatOffsetX = Math.Abs(rectRepeat1Range.Left - rectRepeat2Range.Left);
					endOffsetX = Math.Abs(rectEndRange.Left - rectRepeat2Range.Left);
					minDistance = 1;

					// Last column of the start range minus the cover position; when the cover lies
					// inside or before it, minDistance becomes the column count from the cover to
					// that last column.
					int size = rectStartRange.Left + rectStartRange.Width - 1 - xPositionSymbolCoverWidth;
					if (0 <= size)
					{
						minDistance = size + 1;
					}

					maxDistance = rectEndRange.Left + rectEndRange.Width - xPositionSymbolCoverWidth;
					Distance2 = maxDistance - endOffsetX - repeatOffsetX;
					Distance3 = maxDistance - repeatOffsetX;
				}
				else
				{
					startOffsetX = Math.Abs(rectStartRange.Right - rectRepeat1Range.Right);
					repeatOffsetX = Math.Abs(rectRepeat1Range.Right - rectRepeat2Range.Right);
					endOffsetX = Math.Abs(rectEndRange.Right - rectRepeat2Range.Right);

					// A cover position of -1 or lower means none; distances then come from the
					// rectangles alone, from start width up to the span between end left and start
					// right.
					if (-1 < xPositionSymbolCoverWidth)
					{
						minDistance = 1;
						int size = rectEndRange.Left + rectEndRange.Width - xPositionSymbolCoverWidth;
						if (0 <= size)
						{
							minDistance = size + 1;
						}
						maxDistance = rectStartRange.Left + rectStartRange.Width - xPositionSymbolCoverWidth;
						Distance2 = maxDistance - endOffsetX - repeatOffsetX;
						Distance3 = maxDistance - repeatOffsetX;
					}
					else
					{
						minDistance = rectStartRange.Width;
						maxDistance = rectStartRange.Left + rectStartRange.Width - rectEndRange.Left;
						Distance2 = maxDistance - endOffsetX - repeatOffsetX;
						Distance3 = maxDistance - repeatOffsetX;
					}
				}
			}
			else
			{
				// AttribSide.LeftSide == selectedAttribSide
				if (IsLeftToRightUp())
				{
					startOffsetX = Math.Abs(rectRepeat1Range.Left - rectStartRange.Left);
					repeatOffsetX = Math.Abs(rectRepeat1Range.Left - rectRepeat2Range.Left);
					endOffsetX = Math.Abs(rectEndRange.Left - rectRepeat2Range.Left);
					if (-1 < xPositionSymbolCoverWidth)
					{
						// maxDistance first holds the distance from end-range left to the cover
						// and is overwritten below once minDistance is taken from it.
						minDistance = maxDistance = xPositionSymbolCoverWidth - rectEndRange.Left;
						if (0 <= maxDistance)
						{
							minDistance = maxDistance + 1;
						}
						maxDistance = xPositionSymbolCoverWidth - rectStartRange.Left + 1;
						Distance2 = maxDistance - endOffsetX - repeatOffsetX;
						Distance3 = maxDistance - repeatOffsetX;
					}
					else
					{
						minDistance = rectStartRange.Width;
						maxDistance = rectEndRange.Left + rectEndRange.Width - rectStartRange.Left;
						Distance2 = maxDistance - endOffsetX - repeatOffsetX;
						Distance3 = maxDistance - repeatOffsetX;
					}
				}
				else
				{
					startOffsetX = Math.Abs(rectStartRange.Right - rectRepeat1Range.Right);
					repeatOffsetX = Math.Abs(rectRepeat1Range.Right - rectRepeat2Range.Right);
					endOffsetX = Math.Abs(rectEndRange.Right - rectRepeat2Range.Right);

					minDistance = 1;
					int size = xPositionSymbolCoverWidth - rectStartRange.Left;
					if (0 <= size)
					{
						minDistance = size + 1;
					}

					maxDistance = xPositionSymbolCoverWidth - rectEndRange.Left + 1;
					Distance2 = maxDistance - endOffsetX - repeatOffsetX;
					Distance3 = maxDistance - repeatOffsetX;
				}
			}

			// Widths below minDistance give false, as do zero repeat or end gaps; the zero-gap
			// check also keeps the division by repeatOffsetX below from dividing by zero.
			if (narrowWideningWidth < minDistance || 0 == repeatOffsetX || 0 == endOffsetX)
			{
				return false;
			}
			else if (maxDistance == narrowWideningWidth)
			{
				insertCount = 4;
				leastWidth = maxDistance;
				return true;
			}

			// With min 2, max 10, end gap 2 and repeat gap 3, Distance2 is 5 and Distance3 is 7:
			// width 4 gives 1 insert at 2, width 6 gives 2 at 5, width 8 gives 3 at 7.
			if (narrowWideningWidth < Distance2)
			{
				leastWidth = minDistance;
				insertCount = 1;
				return true;
			}
			else if (narrowWideningWidth < Distance3)
			{
				leastWidth = Distance2;
				insertCount = 2;
				return true;
			}

			if (narrowWideningWidth < maxDistance)
			{
				leastWidth = Distance3;
				insertCount = 3;
				return true;
			}
			// bei größeren Distanzen als die Distanz der letzten Zeile werden hier die letzten beiden Einfügungen der Distanz 3 Zeilen und der Distanz 4 Zeilen immer wiederholt
			insertCount = 4;
			// Each full repeat gap past maxDistance adds one insert; with maxDistance 10,
			// repeatOffsetX 3 and width 17, div is 7, insertCount 6 and leastWidth 16.
			int div = (narrowWideningWidth - maxDistance);

			insertCount += div / repeatOffsetX;
			leastWidth = maxDistance + (insertCount - 4) * repeatOffsetX;
			return true;
		}

		/// <summary>
		/// Also true when both rectangles are Empty, since their left edges are equal.
		/// </summary>
		public bool IsLeftToRightUp()
		{
			return rectStartRange.Left <= rectRepeat1Range.Left;
		}

		/// <summary>
		/// The window is columns realVRowColKe up to realVRowColKe + realVRowLength; ranges are
		/// read in given order, or reversed for the right side, and ranges lying wholly before or
		/// after the window are skipped. The ref widths are written only when a
		/// KEKA_VROW_SEARCH_TXX range is met, otherwise they keep the caller's values.
		/// </summary>
		public void GetRealVRowSpans(IEnumerable<RepeatRowRange> repeatRowRanges, int realVRowColKe, int realVRowLength, AttribSide inAttribSide, out List<SpanSRE> spansSRE, ref int shapeExcessWidthLeft, ref int shapeExcessWidthRight)
		{

			int startSpanStart, startSpanCount, repeatSpanStart, repeatSpanCount, endSpanStart, endSpanCount;

			bool IsStartRange = true;

			startSpanStart = repeatSpanStart = endSpanStart =
			startSpanCount = repeatSpanCount = endSpanCount = -1;
			spansSRE = [];
			SpanSRE span = null;
			// hier falls inAttribSide nicht ermittelt werden kann, die Reihenfolge der ranges wie die der preview kte ermitteln,
			// repeat soll links von start range angezeigt werden, wenn links nach rechts gestrickt wird
			AttribSide selectedAttribSide = inAttribSide;
			if (AttribSide.RightSide != inAttribSide && AttribSide.LeftSide != inAttribSide)
			{
				selectedAttribSide = IsLeftToRightUp() ? AttribSide.LeftSide : AttribSide.RightSide;
			}

			if (repeatRowRanges != null)
			{
				// die range start soll rechts von repeat range angezeigt werden, wenn rechts nach links gestrickt wird
				var rowRanges = repeatRowRanges.ToList();

				if (AttribSide.RightSide == selectedAttribSide)
				{
					rowRanges.Reverse();
				}

				foreach (var range in rowRanges)
				{
					// Zeilenrestentstehung bei einfarbigen Input-Regionen haben wir diese range symbole
					// enthalten auch kk24 hoch/runter
					if (((SymbolId?)range.Symbol).IsRepeatColorEdgeSymbol())
					{
						// Switched before the window test, so a repeat symbol outside the window
						// still sends all later non-repeat ranges to the end span.
						IsStartRange = false;
					}
					// Skips a range that starts before the window and ends at or before the window
					// start.
					if (realVRowColKe > range.Span.Start && realVRowColKe >= range.Span.Start + range.Span.Count)
					{
						// wenn hier die Range ganz am Ende der ke auftritt, dann bei der ersten 1x1 Gruppe endet die erste VRow und die ganzen Ranges davor sind nicht größer als realVrowColKe
						// also nächste Range prüfen
						continue;
					}
					if (range.Span.Start >= realVRowColKe + realVRowLength)
					{
						continue;
					}

					if (((SymbolId?)range.Symbol).IsRepeatColorEdgeSymbol())
					{
						// The first repeat symbol only opens the repeat span; each later one
						// closes the current group below.
						if (-1 == repeatSpanStart)
						{
							// hier repeat range von der KE
							repeatSpanStart = range.Span.Start;
							repeatSpanCount = range.Span.Count;
						}
						else
						{
							// Closing a group shifts found spans into window coordinates and
							// clamps counts to the window length, emits a SpanSRE, resets all
							// spans and opens a new repeat span from this range.
							if (-1 != startSpanStart)
							{
								// eine mögliche 1x1 rapport range muss in der vrow verdoppelt werden
								startSpanStart -= realVRowColKe;
								startSpanCount = Math.Min(startSpanCount, realVRowLength);
							}
							// eine mögliche 1x1 rapport range muss in der vrow verdoppelt werden
							repeatSpanStart -= realVRowColKe;
							repeatSpanCount = Math.Min(repeatSpanCount, realVRowLength);
							if (-1 != endSpanStart)
							{
								// eine mögliche 1x1 rapport range muss in der vrow verdoppelt werden
								endSpanStart -= realVRowColKe;
								endSpanCount = Math.Min(endSpanCount, realVRowLength);
							}
							span = new SpanSRE() { StartSpan = new PhxSpan<int>(startSpanStart, startSpanCount), RepeatSpan = new PhxSpan<int>(repeatSpanStart, repeatSpanCount), EndSpan = new PhxSpan<int>(endSpanStart, endSpanCount) };
							spansSRE.Add(span);

							IsStartRange = false;
							endSpanStart = endSpanCount = repeatSpanStart = repeatSpanCount = startSpanStart = startSpanCount = -1;

							// final ranges finden, falls es nicht an den KE grenzen liegt
							repeatSpanStart = range.Span.Start;
							repeatSpanCount = range.Span.Count;
						}
					}
					else if (IsStartRange)
					{
						if (-1 == startSpanStart)
						{
							startSpanStart = range.Span.Start;
							startSpanCount = 0; // var can be unassigned!!!
						}
						else if (AttribSide.RightSide == selectedAttribSide)
						{
							// On the right side ranges arrive in reverse, so each further range
							// moves the start leftwards while the count keeps growing.
							startSpanStart = range.Span.Start;
						}

						// Clips to the window: with window 10 and length 8, a range at 8 with
						// count 5 gives diff 2, start 10 and adds 3; a range at 15 with count 5
						// ends at 20, past 18, and also adds 3.
						if (startSpanStart < realVRowColKe)
						{
							// die Range geht über die Grenze der KE hinaus
							int diff = 0;
							diff = realVRowColKe - startSpanStart;

							startSpanStart = realVRowColKe;
							startSpanCount += range.Span.Count - diff;
						}
						else if (range.Span.Start + range.Span.Count > realVRowColKe + realVRowLength)
						{
							// die Range geht über die Grenze der KE hinaus
							int diff = 0;
							diff = range.Span.Start + range.Span.Count - (realVRowColKe + realVRowLength);

							startSpanCount += range.Span.Count - diff;
						}
						else
						{
							startSpanCount += range.Span.Count;
						}
						// Shape Excess Width
						if (SymbolId.KEKA_VROW_SEARCH_TXX == range.Symbol)
						{
							if (AttribSide.RightSide == selectedAttribSide)
							{
								shapeExcessWidthRight = range.Span.Count;
							}
							else
							{
								shapeExcessWidthLeft = range.Span.Count;
							}
						}

					}
					else
					{
						if (-1 == endSpanStart)
						{
							endSpanStart = range.Span.Start;
							endSpanCount = 0; // Var can be unassigned!!!
						}
						else if (AttribSide.RightSide == selectedAttribSide)
						{
							endSpanStart = range.Span.Start;
						}

						if (endSpanStart < realVRowColKe)
						{
							// die Range geht über die Grenze der KE hinaus
							int diff = 0;
							diff = realVRowColKe - endSpanStart;

							endSpanStart = realVRowColKe;
							endSpanCount += range.Span.Count - diff;
						}
						else if (range.Span.Start + range.Span.Count > realVRowColKe + realVRowLength)
						{
							// die Range geht über die Grenze der KE hinaus
							int diff = 0;
							diff = range.Span.Start + range.Span.Count - (realVRowColKe + realVRowLength);

							endSpanCount += range.Span.Count - diff;
						}
						else
						{
							endSpanCount += range.Span.Count;
						}

						// Shape Excess Width
						if (SymbolId.KEKA_VROW_SEARCH_TXX == range.Symbol)
						{
							if (AttribSide.RightSide == selectedAttribSide)
							{
								shapeExcessWidthLeft = range.Span.Count;
							}
							else
							{
								shapeExcessWidthRight = range.Span.Count;
							}
						}

					}
				}
			}

			// The final group is shifted and clamped the same way as closed groups.
			if (-1 != startSpanStart)
			{
				startSpanStart -= realVRowColKe;
				startSpanCount = Math.Min(startSpanCount, realVRowLength);
			}
			if (-1 != repeatSpanStart)
			{
				repeatSpanStart -= realVRowColKe;
				repeatSpanCount = Math.Min(repeatSpanCount, realVRowLength);
			}
			if (-1 != endSpanStart)
			{
				endSpanStart -= realVRowColKe;
				endSpanCount = Math.Min(endSpanCount, realVRowLength);
			}

			span = new SpanSRE() { StartSpan = new PhxSpan<int>(startSpanStart, startSpanCount), RepeatSpan = new PhxSpan<int>(repeatSpanStart, repeatSpanCount), EndSpan = new PhxSpan<int>(endSpanStart, endSpanCount) };
			// Always appended, so the list holds at least one entry, all -1 when repeatRowRanges
			// is null or no range fell in the window.
			spansSRE.Add(span);

		}
	}
}
