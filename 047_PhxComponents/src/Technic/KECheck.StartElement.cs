/*
 * Validates the start region of a knitting pattern module and records a grouped error message for
 * each rule it breaks. It asks the dependency-injection factory for a repeat-segment splitter over
 * the module's left region. If that yields segments, it checks the segment layout and the symbols
 * in the repeat row against them; if not, it checks the needle action and the design rows instead.
 * Each failure is stored in the shared kecErrorMessages map, keyed by message kind, with a pin
 * position and a one-row search rectangle. The method then returns false if any rule failed, and
 * it keeps checking after most failures so one run can report several problems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using Phx.Components.Tools;

namespace Phx.Components.Technic
{
	public partial class KECheck : IKECheck
	{
		#region Private methods

		/// <summary>
		/// Returns true only if every check passes. Missing repeat or search rows, or an
		/// outside-shape segment at either end, return false at once and skip all later checks,
		/// including the control-data and S0-row checks. Every other failure only clears the flag,
		/// so later checks still run and add their messages.
		/// </summary>
		private bool CheckStartElement()
		{
			// Any failed rule clears this flag, and nothing ever sets it back to true.
			bool gbIsValidStart = true;
			bool hasPipingForm = false;
			// If no splitter instance is resolved, hasPipingForm stays false and the design-row
			// branch runs.
			var repeatSegments = DependencyInjectionFactory.GetInstance<IRepeatSegments>();
			if(repeatSegments != null)
			{
				// The region kind passed to Init depends on whether the state is a Kw state. Any
				// other state uses the standard one.
				ModuleRegionKind eKindOfRegion = Module.StateData.IsStateKw ? ModuleRegionKind.RegionKwL0Left : ModuleRegionKind.RegionStandardLeft;
				repeatSegments.Init(Module, eKindOfRegion);
				// The segment-based branch is taken only when Init produced at least one segment.
				hasPipingForm = repeatSegments.Segments.Any();
			}
			if(hasPipingForm)
			{
				// The repeat row supplies the per-column symbols and the row id used for most
				// error pins. Without one, the method fails without adding any message.
				IRowData repeatRow = Module.StateData.Rows.FirstOrDefault(tmpRow => tmpRow.IsRepeatRow());
				if(repeatRow == null)
					return false;
				// If the buffer cannot be read, symbolIds stays null and the whole symbol check
				// further down is skipped. Array indexes here are the same column positions that
				// the segments use.
				repeatRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out SymbolId[] symbolIds);
				// The search row is only used to place the pins for outside-shape segments at the
				// two ends.
				IRowData searchRow = Module.StateData.Rows.FirstOrDefault(tmpRow => tmpRow.IsSearchRow());
				if(searchRow == null)
					return false;

				// An outside-shape segment at either end of the region ends the check after its
				// messages are recorded. The per-shape checks below are never reached in that
				// case.
				if(repeatSegments.Segments.First().ShapeStatus == ShapeStatus.OutsideShape
					|| repeatSegments.Segments.Last().ShapeStatus == ShapeStatus.OutsideShape)
				{
					if(repeatSegments.Segments.First().ShapeStatus == ShapeStatus.OutsideShape)
					{
						// Segment positions are column indexes, but the search query needs column
						// ids, so both ends are mapped through GetColumnByIndex. This case uses
						// EndPosition, while the later cases compute the end column as
						// StartPosition + Count - 1.
						uint uSearchStartColumnId = Module.StateData.GetColumnByIndex(repeatSegments.Segments.First().StartPosition).ColumnId;
						uint uSearchEndColumnId = Module.StateData.GetColumnByIndex(repeatSegments.Segments.First().EndPosition).ColumnId;
						(uint? ColumnId, uint RowId, ControlDataKind? ControlDataKind) uErrorTpl =
						(
							ColumnId: uSearchStartColumnId
							,RowId: searchRow.RowId
							,ControlDataKind: null
						);
						// The query selects a rectangle one row high, from the segment's first
						// column to its last column in the search row.
						var query = searchSyntaxGenerator.SearchRectangleById(uSearchStartColumnId, searchRow.RowId, uSearchEndColumnId, searchRow.RowId);
						// Each message kind has one entry. The first error creates it, and later
						// errors add to its PinPositions and SelectionQueries in the same order,
						// so the two lists stay paired by index.
						if(!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_OutsideShapeSegmentAtStartEnd))
							kecErrorMessages[KECheckMessageKind.KEC_OutsideShapeSegmentAtStartEnd] = new KEC_OutsideShapeSegmentAtStartEndMessage(
								Module.StateData,
								new List<string>() { query },
								new List<(uint? ColumnId, uint RowId, ControlDataKind? ControlDataKind)>() { uErrorTpl });
						else
						{
							kecErrorMessages[KECheckMessageKind.KEC_OutsideShapeSegmentAtStartEnd].PinPositions.Add(uErrorTpl);
							kecErrorMessages[KECheckMessageKind.KEC_OutsideShapeSegmentAtStartEnd].SelectionQueries.Add(query);
						}
					}
					// The Count > 1 guard stops a single segment, which is both First and Last,
					// from being reported twice.
					if(repeatSegments.Segments.Count > 1 && repeatSegments.Segments.Last().ShapeStatus == ShapeStatus.OutsideShape)
					{
						uint uSearchStartColumnId = Module.StateData.GetColumnByIndex(repeatSegments.Segments.Last().StartPosition).ColumnId;
						uint uSearchEndColumnId = Module.StateData.GetColumnByIndex(repeatSegments.Segments.Last().EndPosition).ColumnId;
						(uint? ColumnId, uint RowId, ControlDataKind? ControlDataKind) uErrorTpl =
						(
							ColumnId: uSearchStartColumnId
							,RowId: searchRow.RowId
							,ControlDataKind: null
						);
						var query = searchSyntaxGenerator.SearchRectangleById(uSearchStartColumnId, searchRow.RowId, uSearchEndColumnId, searchRow.RowId);
						if(!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_OutsideShapeSegmentAtStartEnd))
							kecErrorMessages[KECheckMessageKind.KEC_OutsideShapeSegmentAtStartEnd] = new KEC_OutsideShapeSegmentAtStartEndMessage(
								Module.StateData,
								new List<string>() { query },
								new List<(uint? ColumnId, uint RowId, ControlDataKind? ControlDataKind)>() { uErrorTpl });
						else
						{
							kecErrorMessages[KECheckMessageKind.KEC_OutsideShapeSegmentAtStartEnd].PinPositions.Add(uErrorTpl);
							kecErrorMessages[KECheckMessageKind.KEC_OutsideShapeSegmentAtStartEnd].SelectionQueries.Add(query);
						}
					}
					// This is reached whenever either end segment lies outside the shape, after
					// one or two messages have been added.
					return false;
				}
				// Segments are checked shape by shape, grouped by InsideShapeIndex. The
				// outside-shape segments in a group are checked separately further down.
				foreach(IGrouping<int, IRepeatSegment> insideShapeGrouping in repeatSegments.Segments.GroupBy(tmpSegment => tmpSegment.InsideShapeIndex))
				{
					IRepeatSegment[] insideShapeSegments = insideShapeGrouping.Where(tmpSegment => tmpSegment.ShapeStatus != ShapeStatus.OutsideShape).ToArray();
					// A group made only of outside-shape segments fails the whole method at once,
					// without a message.
					if(insideShapeSegments.Length == 0)
						return false;
					IRepeatSegment[] repetitionSegments = insideShapeSegments.Where(tmpSegment => tmpSegment.RepeatSegmentKind == RepeatSegmentKind.RepetitionSegment).ToArray();
					// Each shape needs an odd number of repetition segments. For example, 0, 2 or
					// 4 fail, while 1 or 3 pass.
					if((repetitionSegments.Length % 2) != 1)
					{
						uint uSearchStartColumnId;
						uint uSearchEndColumnId;
						// With no repetition segments, the pin covers the shape's segments from
						// the first one's start to the last one's final column.
						if(repetitionSegments.Length == 0)
						{
							uSearchStartColumnId = Module.StateData.GetColumnByIndex(insideShapeSegments.First().StartPosition).ColumnId;
							uSearchEndColumnId = Module.StateData.GetColumnByIndex(insideShapeSegments.Last().StartPosition + insideShapeSegments.Last().Count - 1).ColumnId;
						}
						else
						{
							// The count is even and not zero here, so there are at least two and
							// index 1 exists. The pin covers the second through the last
							// repetition segment.
							uSearchStartColumnId = Module.StateData.GetColumnByIndex(repetitionSegments[1].StartPosition).ColumnId;
							uSearchEndColumnId = Module.StateData.GetColumnByIndex(repetitionSegments.Last().StartPosition + repetitionSegments.Last().Count - 1).ColumnId;
						}
						(uint? ColumnId, uint RowId, ControlDataKind? ControlDataKind) uErrorTpl =
						(
							ColumnId: uSearchStartColumnId
							,RowId: repeatRow.RowId
							,ControlDataKind: null
						);
						var query = searchSyntaxGenerator.SearchRectangleById(uSearchStartColumnId, repeatRow.RowId, uSearchEndColumnId, repeatRow.RowId);
						if(!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_InvalidAmountOfRepetitionSegments))
							kecErrorMessages[KECheckMessageKind.KEC_InvalidAmountOfRepetitionSegments] = new KEC_InvalidAmountOfRepetitionSegmentsMessage(
								Module.StateData,
								new List<string>() { query },
								new List<(uint? ColumnId, uint RowId, ControlDataKind? ControlDataKind)>() { uErrorTpl });
						else
						{
							kecErrorMessages[KECheckMessageKind.KEC_InvalidAmountOfRepetitionSegments].PinPositions.Add(uErrorTpl);
							kecErrorMessages[KECheckMessageKind.KEC_InvalidAmountOfRepetitionSegments].SelectionQueries.Add(query);
						}
						gbIsValidStart = false;
					}
					IRepeatSegment[] startSegments = insideShapeSegments.Where(tmpSegment => tmpSegment.RepeatSegmentKind == RepeatSegmentKind.StartSegment).ToArray();
					// At most one start segment is allowed inside a shape. Every start segment
					// after the first falls inside the single pin rectangle.
					if(startSegments.Length > 1)
					{
						uint uSearchStartColumnId = Module.StateData.GetColumnByIndex(startSegments[1].StartPosition).ColumnId;
						uint uSearchEndColumnId = Module.StateData.GetColumnByIndex(startSegments.Last().StartPosition + startSegments.Last().Count - 1).ColumnId;
						(uint? ColumnId, uint RowId, ControlDataKind? ControlDataKind) uErrorTpl =
						(
							ColumnId: uSearchStartColumnId
							,RowId: repeatRow.RowId
							,ControlDataKind: null
						);
						var query = searchSyntaxGenerator.SearchRectangleById(uSearchStartColumnId, repeatRow.RowId, uSearchEndColumnId, repeatRow.RowId);
						if(!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_InvalidAmountOfStartSegmentsInsideForm))
							kecErrorMessages[KECheckMessageKind.KEC_InvalidAmountOfStartSegmentsInsideForm] = new KEC_InvalidAmountOfStartSegmentsInsideFormMessage(
								Module.StateData,
								new List<string>() { query },
								new List<(uint? ColumnId, uint RowId, ControlDataKind? ControlDataKind)>() { uErrorTpl });
						else
						{
							kecErrorMessages[KECheckMessageKind.KEC_InvalidAmountOfStartSegmentsInsideForm].PinPositions.Add(uErrorTpl);
							kecErrorMessages[KECheckMessageKind.KEC_InvalidAmountOfStartSegmentsInsideForm].SelectionQueries.Add(query);
						}
						gbIsValidStart = false;
					}
					// End segments are grouped by width without excess (Count - CntExcessWidth).
					// Two end segments with Count 5 and excess 1 and with Count 4 and excess 0
					// both have width 4, so each of them gets its own pin.
					foreach(IGrouping<int, IRepeatSegment> grouping in insideShapeSegments.Where(tmpSegment => tmpSegment.RepeatSegmentKind == RepeatSegmentKind.EndSegment).GroupBy(tmpSegment => tmpSegment.Count - tmpSegment.CntExcessWidth).ToArray())
					{
						if(grouping.Count() > 1)
						{
							foreach(IRepeatSegment segment in grouping)
							{
								uint uSearchStartColumnId = Module.StateData.GetColumnByIndex(segment.StartPosition).ColumnId;
								uint uSearchEndColumnId = Module.StateData.GetColumnByIndex(segment.StartPosition + segment.Count - 1).ColumnId;
								(uint? ColumnId, uint RowId, ControlDataKind? ControlDataKind) uErrorTpl =
								(
									ColumnId: uSearchStartColumnId
									,RowId: repeatRow.RowId
									,ControlDataKind: null
								);
								var query = searchSyntaxGenerator.SearchRectangleById(uSearchStartColumnId, repeatRow.RowId, uSearchEndColumnId, repeatRow.RowId);
								if(!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_InvalidWidthOfEndSegments))
									kecErrorMessages[KECheckMessageKind.KEC_InvalidWidthOfEndSegments] = new KEC_InvalidWidthOfEndSegmentsMessage(
										Module.StateData,
										new List<string>() { query },
										new List<(uint? ColumnId, uint RowId, ControlDataKind? ControlDataKind)>() { uErrorTpl });
								else
								{
									kecErrorMessages[KECheckMessageKind.KEC_InvalidWidthOfEndSegments].PinPositions.Add(uErrorTpl);
									kecErrorMessages[KECheckMessageKind.KEC_InvalidWidthOfEndSegments].SelectionQueries.Add(query);
								}
							}
							gbIsValidStart = false;
						}
					}
					// Fill segments are compared only within the same RepeatIndex. Within that
					// group, fill segments with equal Count are all pinned, and here the excess
					// width is not subtracted.
					foreach(IGrouping<int, IRepeatSegment> fillSegmentGroup in insideShapeSegments
						.Where(tmpSegment => tmpSegment.RepeatSegmentKind == RepeatSegmentKind.FillSegment)
						.GroupBy(tmpSegment => tmpSegment.RepeatIndex).ToArray())
					{
						foreach(IGrouping<int, IRepeatSegment> grouping in fillSegmentGroup.GroupBy(tmpSegment => tmpSegment.Count).ToArray())
						{
							if(grouping.Count() > 1)
							{
								foreach(IRepeatSegment segment in grouping)
								{
									uint uSearchStartColumnId = Module.StateData.GetColumnByIndex(segment.StartPosition).ColumnId;
									uint uSearchEndColumnId = Module.StateData.GetColumnByIndex(segment.StartPosition + segment.Count - 1).ColumnId;
									(uint? ColumnId, uint RowId, ControlDataKind? ControlDataKind) uErrorTpl =
									(
										ColumnId: uSearchStartColumnId
										,RowId: repeatRow.RowId
										,ControlDataKind: null
									);
									var query = searchSyntaxGenerator.SearchRectangleById(uSearchStartColumnId, repeatRow.RowId, uSearchEndColumnId, repeatRow.RowId);
									if(!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_InvalidWidthOfFillSegments))
										kecErrorMessages[KECheckMessageKind.KEC_InvalidWidthOfFillSegments] = new KEC_InvalidWidthOfFillSegmentsMessage(
											Module.StateData,
											new List<string>() { query },
											new List<(uint? ColumnId, uint RowId, ControlDataKind? ControlDataKind)>() { uErrorTpl });
									else
									{
										kecErrorMessages[KECheckMessageKind.KEC_InvalidWidthOfFillSegments].PinPositions.Add(uErrorTpl);
										kecErrorMessages[KECheckMessageKind.KEC_InvalidWidthOfFillSegments].SelectionQueries.Add(query);
									}
								}
								gbIsValidStart = false;
							}
						}
					}
					// Outside-shape segments are taken from the whole group, not from
					// insideShapeSegments, which excluded them.
					IRepeatSegment[] outsideShapeSegments = insideShapeGrouping.Where(tmpSegment => tmpSegment.ShapeStatus == ShapeStatus.OutsideShape).ToArray();
					IRepeatSegment[] outsideRepetitionSegments = outsideShapeSegments.Where(tmpSegment => tmpSegment.RepeatSegmentKind == RepeatSegmentKind.RepetitionSegment).ToArray();
					// At most one of each segment kind may lie outside the shape. The loop starts
					// at 1, so the first segment is accepted and each extra one gets its own pin.
					if(outsideRepetitionSegments.Length > 1)
					{
						for(int i = 1; i < outsideRepetitionSegments.Length; i++)
						{
							uint uSearchStartColumnId = Module.StateData.GetColumnByIndex(outsideRepetitionSegments[i].StartPosition).ColumnId;
							uint uSearchEndColumnId = Module.StateData.GetColumnByIndex(outsideRepetitionSegments[i].StartPosition + outsideRepetitionSegments[i].Count - 1).ColumnId;
							(uint? ColumnId, uint RowId, ControlDataKind? ControlDataKind) uErrorTpl =
							(
								ColumnId: uSearchStartColumnId
								,RowId: repeatRow.RowId
								,ControlDataKind: null
							);
							var query = searchSyntaxGenerator.SearchRectangleById(uSearchStartColumnId, repeatRow.RowId, uSearchEndColumnId, repeatRow.RowId);
							// Extra outside repetition segments share a message kind with the
							// inside odd-count rule, so their pins are added to the same message.
							if(!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_InvalidAmountOfRepetitionSegments))
								kecErrorMessages[KECheckMessageKind.KEC_InvalidAmountOfRepetitionSegments] = new KEC_InvalidAmountOfRepetitionSegmentsMessage(
									Module.StateData,
									new List<string>() { query },
									new List<(uint? ColumnId, uint RowId, ControlDataKind? ControlDataKind)>() { uErrorTpl });
							else
							{
								kecErrorMessages[KECheckMessageKind.KEC_InvalidAmountOfRepetitionSegments].PinPositions.Add(uErrorTpl);
								kecErrorMessages[KECheckMessageKind.KEC_InvalidAmountOfRepetitionSegments].SelectionQueries.Add(query);
							}
						}
						gbIsValidStart = false;
					}
					// Extra outside start segments are reported one pin per segment, starting with
					// the second.
					IRepeatSegment[] outsideStartSegments = outsideShapeSegments.Where(tmpSegment => tmpSegment.RepeatSegmentKind == RepeatSegmentKind.StartSegment).ToArray();
					if(outsideStartSegments.Length > 1)
					{
						for(int i = 1; i < outsideStartSegments.Length; i++)
						{
							uint uSearchStartColumnId = Module.StateData.GetColumnByIndex(outsideStartSegments[i].StartPosition).ColumnId;
							uint uSearchEndColumnId = Module.StateData.GetColumnByIndex(outsideStartSegments[i].StartPosition + outsideStartSegments[i].Count - 1).ColumnId;
							(uint? ColumnId, uint RowId, ControlDataKind? ControlDataKind) uErrorTpl =
							(
								ColumnId: uSearchStartColumnId
								,RowId: repeatRow.RowId
								,ControlDataKind: null
							);
							var query = searchSyntaxGenerator.SearchRectangleById(uSearchStartColumnId, repeatRow.RowId, uSearchEndColumnId, repeatRow.RowId);
							if(!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_InvalidAmountOfStartSegmentsOutsideForm))
								kecErrorMessages[KECheckMessageKind.KEC_InvalidAmountOfStartSegmentsOutsideForm] = new KEC_InvalidAmountOfStartSegmentsOutsideFormMessage(
									Module.StateData,
									new List<string>() { query },
									new List<(uint? ColumnId, uint RowId, ControlDataKind? ControlDataKind)>() { uErrorTpl });
							else
							{
								kecErrorMessages[KECheckMessageKind.KEC_InvalidAmountOfStartSegmentsOutsideForm].PinPositions.Add(uErrorTpl);
								kecErrorMessages[KECheckMessageKind.KEC_InvalidAmountOfStartSegmentsOutsideForm].SelectionQueries.Add(query);
							}
						}
						gbIsValidStart = false;
					}
					// Extra outside end segments are handled the same way, with the first one
					// accepted.
					IRepeatSegment[] outsideEndSegments = outsideShapeSegments.Where(tmpSegment => tmpSegment.RepeatSegmentKind == RepeatSegmentKind.EndSegment).ToArray();
					if(outsideEndSegments.Length > 1)
					{
						for(int i = 1; i < outsideEndSegments.Length; i++)
						{
							uint uSearchStartColumnId = Module.StateData.GetColumnByIndex(outsideEndSegments[i].StartPosition).ColumnId;
							uint uSearchEndColumnId = Module.StateData.GetColumnByIndex(outsideEndSegments[i].StartPosition + outsideEndSegments[i].Count - 1).ColumnId;
							(uint? ColumnId, uint RowId, ControlDataKind? ControlDataKind) uErrorTpl =
							(
								ColumnId: uSearchStartColumnId
								,RowId: repeatRow.RowId
								,ControlDataKind: null
							);
							var query = searchSyntaxGenerator.SearchRectangleById(uSearchStartColumnId, repeatRow.RowId, uSearchEndColumnId, repeatRow.RowId);
							if(!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_InvalidAmountOfEndSegmentsOutsideForm))
								kecErrorMessages[KECheckMessageKind.KEC_InvalidAmountOfEndSegmentsOutsideForm] = new KEC_InvalidAmountOfEndSegmentsOutsideFormMessage(
									Module.StateData,
									new List<string>() { query },
									new List<(uint? ColumnId, uint RowId, ControlDataKind? ControlDataKind)>() { uErrorTpl });
							else
							{
								kecErrorMessages[KECheckMessageKind.KEC_InvalidAmountOfEndSegmentsOutsideForm].PinPositions.Add(uErrorTpl);
								kecErrorMessages[KECheckMessageKind.KEC_InvalidAmountOfEndSegmentsOutsideForm].SelectionQueries.Add(query);
							}
						}
						gbIsValidStart = false;
					}
				}
				// The symbol rules run over every segment, inside or outside the shape.
				if(symbolIds != null)
				{
					// These arrays list the symbols allowed in each segment kind. A repetition
					// segment may hold only the two excess-boundary symbols, not None.
					var validStartSymbols = new SymbolId[]
					{
						SymbolId.None,
						SymbolId.ShapeExcess,
						SymbolId.StartOrFill
					};
					var validRepetitionSymbols = new SymbolId[]
					{
						SymbolId.ShapeExcessStart,
						SymbolId.ShapeExcessEnd
					};
					var validFillSymbols = new SymbolId[]
					{
						SymbolId.None,
						SymbolId.StartOrFill
					};
					var validEndSymbols = new SymbolId[]
					{
						SymbolId.None,
						SymbolId.ShapeExcess,
						SymbolId.StartOrFill
					};
					foreach(IRepeatSegment segment in repeatSegments.Segments)
					{
						// Any segment kind not listed gets an empty set, so every column of such a
						// segment fails.
						SymbolId[] validSymbols = segment.RepeatSegmentKind switch
						{
							RepeatSegmentKind.StartSegment => validStartSymbols,
							RepeatSegmentKind.RepetitionSegment => validRepetitionSymbols,
							RepeatSegmentKind.FillSegment => validFillSymbols,
							RepeatSegmentKind.EndSegment => validEndSymbols,
							_ => new SymbolId[0]
						};
						// This span is declared inside the loop, so it starts empty for each
						// segment and is passed by ref to carry selection state from column to
						// column within the segment.
						PhxSpan<int> uErrorRepeatSpan = PhxSpan<int>.Empty;
						for(var i = segment.StartPosition; i < segment.StartPosition + segment.Count; i++)
						{
							var isErrorColumn = false;
							// The repeat-row symbol is looked up by the column index itself, for
							// each column from StartPosition to StartPosition + Count - 1.
							if(!validSymbols.Contains(symbolIds[i]))
							{
								isErrorColumn = true;
								gbIsValidStart = false;
							}
							// The helper is called for each failing column, and also for passing
							// columns while the span is not empty. It receives the segment's last
							// column index and whether the current column failed.
							if(isErrorColumn || uErrorRepeatSpan != PhxSpan<int>.Empty)
								AdjustSelectionSpanOfMessage(ref uErrorRepeatSpan, segment.StartPosition + segment.Count - 1, i
									, repeatRow.RowId, isErrorColumn, new KEC_InvalidSymbolInRepeatRowOfSegmentMessage(Module.StateData, Array.Empty<string>(), null));
						}
						// Segments with excess width must have all their ShapeExcess symbols
						// together at one end. Which end depends on the kind and the repeat
						// direction.
						if(segment.CntExcessWidth > 0)
						{
							// For a left-to-right start segment or a right-to-left end segment,
							// the excess columns are the first CntExcessWidth columns of the
							// segment.
							if((segment.RepeatSegmentKind == RepeatSegmentKind.StartSegment && segment.RepeatDirection == RepeatDirection.LeftToRight)
								|| (segment.RepeatSegmentKind == RepeatSegmentKind.EndSegment && segment.RepeatDirection == RepeatDirection.RightToLeft))
							{
								// The detailed scan runs only if one of those leading columns is
								// not ShapeExcess. The flag is then cleared even if the scan pins
								// no column, for example when the segment holds no ShapeExcess at
								// all.
								if(symbolIds.Skip(segment.StartPosition).Take(segment.CntExcessWidth).Any(tmpSymbol => tmpSymbol != SymbolId.ShapeExcess))
								{
									var seenStartOrFillSymbol = false;
									PhxSpan<int> uErrorShapeExcessSpan = PhxSpan<int>.Empty;
									// Working left to right, any ShapeExcess that comes after a
									// non-excess symbol is an error. For example, with symbols
									// [ShapeExcess, StartOrFill, ShapeExcess, None], the column at
									// index 2 is flagged.
									for(var i = segment.StartPosition; i < (segment.StartPosition + segment.Count); i++)
									{
										var isErrorColumn = false;
										if(symbolIds[i] == SymbolId.ShapeExcess)
										{
											if(seenStartOrFillSymbol)
												isErrorColumn = true;
										}
										else
											seenStartOrFillSymbol = true;
										if(isErrorColumn || uErrorShapeExcessSpan != PhxSpan<int>.Empty)
											AdjustSelectionSpanOfMessage(ref uErrorShapeExcessSpan, segment.StartPosition + segment.Count - 1, i
												, repeatRow.RowId, isErrorColumn, new KEC_InvalidArrangementOfShapeExcessSymbolsInSegmentMessage(Module.StateData, Array.Empty<string>(), null));
									}
									gbIsValidStart = false;
								}
							}
							// In the mirrored case, a right-to-left start segment or a
							// left-to-right end segment, the excess columns are the last
							// CntExcessWidth columns. The two conditions cannot both hold for one
							// segment.
							if((segment.RepeatSegmentKind == RepeatSegmentKind.StartSegment && segment.RepeatDirection == RepeatDirection.RightToLeft)
								|| (segment.RepeatSegmentKind == RepeatSegmentKind.EndSegment && segment.RepeatDirection == RepeatDirection.LeftToRight))
							{
								// This looks at the trailing CntExcessWidth columns. For example,
								// with StartPosition 10, Count 6 and excess 2, it checks indexes
								// 14 and 15.
								if(symbolIds.Skip(segment.StartPosition + segment.Count - segment.CntExcessWidth).Take(segment.CntExcessWidth).Any(tmpSymbol => tmpSymbol != SymbolId.ShapeExcess))
								{
									var seenStartOrFillSymbol = false;
									PhxSpan<int> uErrorShapeExcessSpan = PhxSpan<int>.Empty;
									// This is the same scan run from the right end, so a
									// ShapeExcess found after any other symbol on the way left is
									// flagged. The helper still gets the segment's last column
									// index as its bound.
									for(int i = segment.StartPosition + segment.Count - 1; i >= (segment.StartPosition); i--)
									{
										var isErrorColumn = false;
										if(symbolIds[i] == SymbolId.ShapeExcess)
										{
											if(seenStartOrFillSymbol)
												isErrorColumn = true;
										}
										else
											seenStartOrFillSymbol = true;
										if(isErrorColumn || uErrorShapeExcessSpan != PhxSpan<int>.Empty)
											AdjustSelectionSpanOfMessage(ref uErrorShapeExcessSpan, segment.StartPosition + segment.Count - 1, i
												, repeatRow.RowId, isErrorColumn, new KEC_InvalidArrangementOfShapeExcessSymbolsInSegmentMessage(Module.StateData, Array.Empty<string>(), null));
									}
									gbIsValidStart = false;
								}
							}
						}
					}
				}
				// In the segment branch, only the technic rows in the visual row are checked. The
				// design-row checks run only when there are no segments.
				if(!CheckTechnicRowsInVisualRow())
					gbIsValidStart = false;
			}
			else
			{
				// Without segments, the needle action and the design rows are checked as well as
				// the technic rows. All three run even if one fails, so all of their messages are
				// gathered.
				if(!CheckNeedleActionInDesignRow())
					gbIsValidStart = false;
				if(!CheckDesignRowsInVisualRow())
					gbIsValidStart = false;
				if(!CheckTechnicRowsInVisualRow())
					gbIsValidStart = false;
			}
			// Both branches end here. The control data is checked between the first and last rows
			// of the state.
			if(!CheckControlDataForValidEntries(Module.StateData.Rows.FirstOrDefault(), Module.StateData.Rows.LastOrDefault()))
				gbIsValidStart = false;
			// S0 rows are checked across all rows and across needles 0 to NrOfNeedles - 1.
			if(!CheckS0Rows(Module.StateData.FirstRow.RowIndex, Module.StateData.LastRow.RowIndex, 0, Module.StateData.NrOfNeedles - 1))
				gbIsValidStart = false;
			return gbIsValidStart;
		}
		#endregion
	}
}
