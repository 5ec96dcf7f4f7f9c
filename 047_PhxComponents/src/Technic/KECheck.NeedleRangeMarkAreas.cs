/*
 * Checks the needle range marks of a span of rows and records each problem it finds in the shared
 * kecErrorMessages dictionary, with one message per message kind. The method runs in passes. It
 * first collects the marks that pass the kind filter across the whole mark array. It then walks
 * the requested rows and, for each window in checkNeedleRanges, flags marks in inlay rows and
 * extra marks in a row, and grows vertical repeat areas whose width, continuity and sequence it
 * checks. A last pass over the windows raises missing-mark entries from the recorded areas, and
 * each entry is a pin position plus a rectangle query built from the column and row ids in
 * Module.StateData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
	public partial class KECheck : IKECheck
	{
		/// <summary>
		/// Row indexes run from fromRowIndex to toRowIndex inclusive, and rangeMarkRangesOfKe holds
		/// one list of marks per row index, each mark with a column Span and a kind Value. Each
		/// entry in checkNeedleRanges is a column window that is checked on its own. The method
		/// returns false when any check records an error and true otherwise, including when no row
		/// has a mark. Messages already in kecErrorMessages are extended, not replaced, so results
		/// from several calls pile up in the same entries.
		/// </summary>
		bool CheckNeedleRangeMarkAreas(int fromRowIndex, int toRowIndex, List<RowRange<NeedleRangeMark>>[] rangeMarkRangesOfKe, PhxSpan<int>[] checkNeedleRanges)
		{
			// The mark array must have an entry for toRowIndex; if it is too short the method
			// returns false at once and records no message. fromRowIndex is not checked here.
			if (rangeMarkRangesOfKe.Length <= toRowIndex)
				return false;

			// This flag starts as true and is cleared by each reported error, so one failure makes
			// the whole call return false while the checks after it still run and add their own
			// messages.
			bool noError = true;

			// Check unallowed range marks
			if (rangeMarkRangesOfKe.Any(range => range.Count > 0))
			{
				// Flattens the marks of every row in the array, not only the rows from
				// fromRowIndex to toRowIndex, keeping those that pass the kind filter.
				var suspiciousRangeMarks = rangeMarkRangesOfKe.SelectMany(ranges => ranges.Where(rm => true /* rm.Value != NeedleRangeMark.mainAreaBottom: other version */
						&& true /* rm.Value != NeedleRangeMark.mainAreaDouble: other version */
						&& true /* rm.Value != NeedleRangeMark.mainAreaRepeat1: other version */
						&& true /* rm.Value != NeedleRangeMark.mainAreaRepeat2: other version */)).ToList();

				// Each mark that passes the filter adds one pin and one query to the
				// InvalidRangeMarks message.
				if (suspiciousRangeMarks.Any())
				{
					foreach (var range in suspiciousRangeMarks)
					{
						// Finds the row index of the mark by looking for the first row list that
						// contains it and then taking that list's position in the array.
						var rangesWithSuspiciousRangeMark = rangeMarkRangesOfKe.First(a => a.Contains(range));
						var suspRange_RowId = Module.StateData.GetRowByIndex(Array.IndexOf(rangeMarkRangesOfKe, rangesWithSuspiciousRangeMark)).RowId;
						var suspRange_FromColId = Module.StateData.GetColumnByIndex(range.Span.Start).ColumnId;
						// The last column is inclusive: a span with Start 3 and Count 4 covers the
						// columns at indexes 3 to 6.
						var suspRange_ToColId = Module.StateData.GetColumnByIndex(range.Span.Start + range.Span.Count - 1).ColumnId;
						// The pin is attached to the cell in the first column of the mark; the
						// null kind means no control data column is pinned.
						var suspRange_PinPosition = (columnId: (uint?)suspRange_FromColId, rowId: suspRange_RowId, kind: (ControlDataKind?)null);
						// The search query selects a one-row rectangle from the first to the last
						// column of the mark, using ids rather than indexes.
						var suspRange_SearchQuery = searchSyntaxGenerator.SearchRectangleById(suspRange_FromColId, suspRange_RowId, suspRange_ToColId, suspRange_RowId);
						// Message pattern used throughout: the first error of a kind creates the
						// message with one-element pin and query lists, and later errors append to
						// those lists, so one message gathers all locations of its kind.
						if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_RangeMarksInvalidRangeMarks))
						{
							IEnumerable<(uint? columnId, uint rowId, ControlDataKind? kind)> suspRange_PinPositions = new List<(uint? columnId, uint rowId, ControlDataKind? kind)>() { suspRange_PinPosition };
							List<string> suspRange_SearchQueries = new List<string>() { suspRange_SearchQuery };
							kecErrorMessages[KECheckMessageKind.KEC_RangeMarksInvalidRangeMarks] = new KEC_RangeMarksInvalidRangeMarksMessage(Module.StateData, suspRange_SearchQueries, suspRange_PinPositions);
						}
						else
						{
							// Appends through the properties of the stored message, so the pin and
							// query lists stay in the same order.
							kecErrorMessages[KECheckMessageKind.KEC_RangeMarksInvalidRangeMarks].PinPositions.Add(suspRange_PinPosition);
							kecErrorMessages[KECheckMessageKind.KEC_RangeMarksInvalidRangeMarks].SelectionQueries.Add(suspRange_SearchQuery);
						}
						// The loop keeps going after an error so that every flagged mark gets its
						// own pin.
						noError = false;
					}
				}


				// Find Repeat Areas
				var repeatAreas = new List<RepeatArea>[Module.StateData.NrOfNeedles];
				// repeatAreas is sized by NrOfNeedles but indexed by the position within
				// checkNeedleRanges, so checkNeedleRanges must not have more entries than
				// NrOfNeedles.
				for (var i = 0; i < Module.StateData.NrOfNeedles; i++)
				{
					repeatAreas[i] = new List<RepeatArea>();
				}
				int needleIdx;
				// Rows are visited in ascending order, and the repeat-area logic depends on that,
				// because it only ever compares a row with the last area recorded for a window.
				for (int rIdx = fromRowIndex; rIdx <= toRowIndex; rIdx++)
				{
					// Fetches the row by its index to reach its id and its lock/rearrange control
					// data.
					var row = Module.StateData.GetRowByIndex(rIdx);
					// The inlay-row check only runs for rows that carry at least one mark.
					if (rangeMarkRangesOfKe[rIdx].Any())
					{
						// Range Marks in inlay rows not allowed
						if (row.GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).LockInstruction == LockInstructionKind.InlayRow)
						{
							// Only the first mark of the row shapes the reported rectangle, so an
							// inlay row gives one entry however many marks it carries.
							var error_FromColId = Module.StateData.GetColumnByIndex(rangeMarkRangesOfKe[rIdx].First().Span.Start).ColumnId;
							var error_ToColId = Module.StateData.GetColumnByIndex(rangeMarkRangesOfKe[rIdx].First().Span.Start + rangeMarkRangesOfKe[rIdx].First().Span.Count - 1).ColumnId;
							// This pin has no column and is attached to the LockRearrangeRow
							// control data of the row, which points the user at the inlay setting
							// rather than at a cell.
							var error_PinPosition = (columnId: (uint?)null, rowId: row.RowId, kind: (ControlDataKind?)ControlDataKind.LockRearrangeRow);
							var error_SearchQuery = searchSyntaxGenerator.SearchRectangleById(error_FromColId, row.RowId, error_ToColId, row.RowId);
							if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_RangeMarksInInlayRow))
							{
								IEnumerable<(uint? columnId, uint rowId, ControlDataKind? kind)> pinPositions = new List<(uint? columnId, uint rowId, ControlDataKind? kind)>() { error_PinPosition };
								List<string> searchQueries = new List<string>() { error_SearchQuery };
								kecErrorMessages[KECheckMessageKind.KEC_RangeMarksInInlayRow] = new KEC_RangeMarksInInlayRowMessage(Module.StateData, searchQueries, pinPositions);
							}
							else
							{
								kecErrorMessages[KECheckMessageKind.KEC_RangeMarksInInlayRow].PinPositions.Add(error_PinPosition);
								kecErrorMessages[KECheckMessageKind.KEC_RangeMarksInInlayRow].SelectionQueries.Add(error_SearchQuery);
							}
							// An inlay-row error does not skip the row: its marks still go through
							// the window checks below.
							noError = false;
						}
					}

					// Get RangeMark Ranges
					needleIdx = -1;
					// needleIdx is reset to -1 for each row just above and counts up in step with
					// checkNeedleRanges, so it stays aligned with repeatAreas.
					foreach (var checkNeedles in checkNeedleRanges)
					{
						needleIdx++;
						// A mark belongs to a window only if it lies entirely inside it. With a
						// window of Start 0 and Count 100, a mark with Start 95 and Count 5 ends
						// at 100 and is kept, but one with Count 6 is left out of every window.
						var rangeMarks = rangeMarkRangesOfKe[rIdx].Where(a => a.Span.Start >= checkNeedles.Start && a.Span.Start + a.Span.Count <= (checkNeedles.Start + checkNeedles.Count)).ToList();
						// Windows with no mark in this row leave their repeat areas untouched, and
						// that gap is what the later no-gap check detects.
						if (rangeMarks.Any())
						{
							// Only one RangeMark Range (MarkStart + MarkEnd) is allowed in each row
							if (rangeMarks.Count > 1)
							{
								// The first mark is kept as the valid one for this row and window,
								// and each further mark is reported as a separate TooManyRanges
								// entry.
								for (int rmi = 1; rmi < rangeMarks.Count; rmi++)
								{
									// Uses the extra mark's own span for the pin and the
									// rectangle, so each surplus mark is located on its own.
									var checkRow_FromColId = Module.StateData.GetColumnByIndex(rangeMarks[rmi].Span.Start).ColumnId;
									var checkRow_ToColId = Module.StateData.GetColumnByIndex(rangeMarks[rmi].Span.Start + rangeMarks[rmi].Span.Count - 1).ColumnId;
									var checkRow_PinPosition = (columnId: (uint?)checkRow_FromColId, rowId: row.RowId, kind: (ControlDataKind?)null);
									var checkRow_SearchQuery = searchSyntaxGenerator.SearchRectangleById(checkRow_FromColId, row.RowId, checkRow_ToColId, row.RowId);
									if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_RangeMarksTooManyRanges))
									{
										IEnumerable<(uint? columnId, uint rowId, ControlDataKind? kind)> pinPositions = new List<(uint? columnId, uint rowId, ControlDataKind? kind)>() { checkRow_PinPosition };
										List<string> searchQueries = new List<string>() { checkRow_SearchQuery };
										kecErrorMessages[KECheckMessageKind.KEC_RangeMarksTooManyRanges] = new KEC_RangeMarksTooManyRangesMessage(Module.StateData, searchQueries, pinPositions);
									}
									else
									{
										kecErrorMessages[KECheckMessageKind.KEC_RangeMarksTooManyRanges].PinPositions.Add(checkRow_PinPosition);
										kecErrorMessages[KECheckMessageKind.KEC_RangeMarksTooManyRanges].SelectionQueries.Add(checkRow_SearchQuery);
									}
									// Extra marks are only reported; they do not stop the first
									// mark from being used for the repeat areas below.
									noError = false;
								}
							}

							// Get Repeat Areas
							bool isNewValue = true;
							// Only the first mark in the window drives repeat-area tracking for
							// this row.
							var firstFoundValue = rangeMarks.First();
							// With no earlier area in this window the else branch below handles
							// the mark as the first area; otherwise it is compared with the most
							// recent area only.
							if (repeatAreas[needleIdx].Any())
							{
								// A mark of the same kind as the last area may continue it; a
								// different kind starts the next area in the sequence.
								if (repeatAreas[needleIdx].Last().RepeatRangeKind == firstFoundValue.Value)
								{
									// Same RepeatRange.Kind

									// Check same Width of RepeatRanges
									if (repeatAreas[needleIdx].Last().startPos.X == firstFoundValue.Span.Start
										&& repeatAreas[needleIdx].Last().CntX == firstFoundValue.Span.Count
										&& repeatAreas[needleIdx].Last().startPos.Y + repeatAreas[needleIdx].Last().CntY == rIdx)
									{
										// The area is extended rather than added again. Example:
										// an area at X=10, Y=4 with CntX=6 and CntY=2 covers rows
										// 4 and 5; a same-kind mark in row 6 starting at 10 with
										// count 6 meets 4+2==6, so CntY becomes 3.
										isNewValue = false;
										// RepeatArea is a reference type, so incrementing through
										// Last() updates the area stored in the list.
										repeatAreas[needleIdx].Last().CntY++;
									}
									else
									{
										// The same kind with a different start, a different width
										// or a row that does not directly follow the area is
										// reported, and because isNewValue stays true a new area
										// of that kind starts at this row.
										var checkRow_FromColId = Module.StateData.GetColumnByIndex(firstFoundValue.Span.Start).ColumnId;
										var checkRow_ToColId = Module.StateData.GetColumnByIndex(firstFoundValue.Span.Start + firstFoundValue.Span.Count - 1).ColumnId;
										var checkRow_PinPosition = (columnId: (uint?)checkRow_FromColId, rowId: row.RowId, kind: (ControlDataKind?)null);
										var checkRow_SearchQuery = searchSyntaxGenerator.SearchRectangleById(checkRow_FromColId, row.RowId, checkRow_ToColId, row.RowId);
										if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_RangeMarksSameRangeSameWidth))
										{
											IEnumerable<(uint? columnId, uint rowId, ControlDataKind? kind)> pinPositions = new List<(uint? columnId, uint rowId, ControlDataKind? kind)>() { checkRow_PinPosition };
											List<string> searchQueries = new List<string>() { checkRow_SearchQuery };
											kecErrorMessages[KECheckMessageKind.KEC_RangeMarksSameRangeSameWidth] = new KEC_RangeMarksSameRangeSameWidthMessage(Module.StateData, searchQueries, pinPositions);
										}
										else
										{
											kecErrorMessages[KECheckMessageKind.KEC_RangeMarksSameRangeSameWidth].PinPositions.Add(checkRow_PinPosition);
											kecErrorMessages[KECheckMessageKind.KEC_RangeMarksSameRangeSameWidth].SelectionQueries.Add(checkRow_SearchQuery);
										}
										// The width error is recorded here and the new area is
										// still added below, so later rows are compared with the
										// new area.
										noError = false;
									}
								}
								else
								{
									// Repeat.Kind is different

									// Check correct Y-Position?
									if (true /* firstFoundValue.Value != NeedleRangeMark.mainAreaBottom: other version */
										&& repeatAreas[needleIdx].Last().startPos.Y + repeatAreas[needleIdx].Last().CntY < rIdx)
									{
										// The last area ends just before row startPos.Y+CntY.
										// Example: an area with Y=2 and CntY=3 covers rows 2 to 4;
										// a mark of another kind in row 6 gives 5<6, so the empty
										// row 5 is reported as a gap.
										var checkRow_FromColId = Module.StateData.GetColumnByIndex(firstFoundValue.Span.Start).ColumnId;
										var checkRow_ToColId = Module.StateData.GetColumnByIndex(firstFoundValue.Span.Start + firstFoundValue.Span.Count - 1).ColumnId;
										var checkRow_PinPosition = (columnId: (uint?)checkRow_FromColId, rowId: row.RowId, kind: (ControlDataKind?)null);
										var checkRow_SearchQuery = searchSyntaxGenerator.SearchRectangleById(checkRow_FromColId, row.RowId, checkRow_ToColId, row.RowId);
										if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_RangeMarksNoGapAllowed))
										{
											IEnumerable<(uint? columnId, uint rowId, ControlDataKind? kind)> pinPositions = new List<(uint? columnId, uint rowId, ControlDataKind? kind)>() { checkRow_PinPosition };
											List<string> searchQueries = new List<string>() { checkRow_SearchQuery };
											kecErrorMessages[KECheckMessageKind.KEC_RangeMarksNoGapAllowed] = new KEC_RangeMarksNoGapAllowedMessage(Module.StateData, searchQueries, pinPositions);
										}
										else
										{
											kecErrorMessages[KECheckMessageKind.KEC_RangeMarksNoGapAllowed].PinPositions.Add(checkRow_PinPosition);
											kecErrorMessages[KECheckMessageKind.KEC_RangeMarksNoGapAllowed].SelectionQueries.Add(checkRow_SearchQuery);
										}
										// After a gap error the checks still run on, and the mark
										// is added as a new area below.
										noError = false;
									}

									// Check correct order
									if (false /* firstFoundValue.Value == NeedleRangeMark.mainAreaDouble: other version */)
									{
										if (true /* repeatAreas[needleIdx].Last().RepeatRangeKind != NeedleRangeMark.mainAreaBottom: other version */)
										{
											var checkRow_FromColId = Module.StateData.GetColumnByIndex(firstFoundValue.Span.Start).ColumnId;
											var checkRow_ToColId = Module.StateData.GetColumnByIndex(firstFoundValue.Span.Start + firstFoundValue.Span.Count - 1).ColumnId;
											var checkRow_PinPosition = (columnId: (uint?)checkRow_FromColId, rowId: row.RowId, kind: (ControlDataKind?)null);
											var checkRow_SearchQuery = searchSyntaxGenerator.SearchRectangleById(checkRow_FromColId, row.RowId, checkRow_ToColId, row.RowId);
											if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_RangeMarksInvalidOrder))
											{
												IEnumerable<(uint? columnId, uint rowId, ControlDataKind? kind)> pinPositions = new List<(uint? columnId, uint rowId, ControlDataKind? kind)>() { checkRow_PinPosition };
												List<string> searchQueries = new List<string>() { checkRow_SearchQuery };
												kecErrorMessages[KECheckMessageKind.KEC_RangeMarksInvalidOrder] = new KEC_RangeMarksInvalidOrderMessage(Module.StateData, searchQueries, pinPositions);
											}
											else
											{
												kecErrorMessages[KECheckMessageKind.KEC_RangeMarksInvalidOrder].PinPositions.Add(checkRow_PinPosition);
												kecErrorMessages[KECheckMessageKind.KEC_RangeMarksInvalidOrder].SelectionQueries.Add(checkRow_SearchQuery);
											}
											noError = false;
										}
									}
									else if (false /* firstFoundValue.Value == NeedleRangeMark.mainAreaRepeat1: other version */)
									{
										if (true /* repeatAreas[needleIdx].Last().RepeatRangeKind != NeedleRangeMark.mainAreaDouble: other version */)
										{
											var checkRow_FromColId = Module.StateData.GetColumnByIndex(firstFoundValue.Span.Start).ColumnId;
											var checkRow_ToColId = Module.StateData.GetColumnByIndex(firstFoundValue.Span.Start + firstFoundValue.Span.Count - 1).ColumnId;
											var checkRow_PinPosition = (columnId: (uint?)checkRow_FromColId, rowId: row.RowId, kind: (ControlDataKind?)null);
											var checkRow_SearchQuery = searchSyntaxGenerator.SearchRectangleById(checkRow_FromColId, row.RowId, checkRow_ToColId, row.RowId);
											if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_RangeMarksInvalidOrder))
											{
												IEnumerable<(uint? columnId, uint rowId, ControlDataKind? kind)> pinPositions = new List<(uint? columnId, uint rowId, ControlDataKind? kind)>() { checkRow_PinPosition };
												List<string> searchQueries = new List<string>() { checkRow_SearchQuery };
												kecErrorMessages[KECheckMessageKind.KEC_RangeMarksInvalidOrder] = new KEC_RangeMarksInvalidOrderMessage(Module.StateData, searchQueries, pinPositions);
											}
											else
											{
												kecErrorMessages[KECheckMessageKind.KEC_RangeMarksInvalidOrder].PinPositions.Add(checkRow_PinPosition);
												kecErrorMessages[KECheckMessageKind.KEC_RangeMarksInvalidOrder].SelectionQueries.Add(checkRow_SearchQuery);
											}
											noError = false;
										}
										else if (firstFoundValue.Span.Count != repeatAreas[needleIdx].Last().CntX)
										{
											var checkRow_FromColId = Module.StateData.GetColumnByIndex(firstFoundValue.Span.Start).ColumnId;
											var checkRow_ToColId = Module.StateData.GetColumnByIndex(firstFoundValue.Span.Start + firstFoundValue.Span.Count - 1).ColumnId;
											var checkRow_PinPosition = (columnId: (uint?)checkRow_FromColId, rowId: row.RowId, kind: (ControlDataKind?)null);
											var checkRow_SearchQuery = searchSyntaxGenerator.SearchRectangleById(checkRow_FromColId, row.RowId, checkRow_ToColId, row.RowId);
											if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_RangeMarksInvalidSizeX))
											{
												IEnumerable<(uint? columnId, uint rowId, ControlDataKind? kind)> pinPositions = new List<(uint? columnId, uint rowId, ControlDataKind? kind)>() { checkRow_PinPosition };
												List<string> searchQueries = new List<string>() { checkRow_SearchQuery };
												kecErrorMessages[KECheckMessageKind.KEC_RangeMarksInvalidSizeX] = new KEC_RangeMarksInvalidSizeXMessage(Module.StateData, searchQueries, pinPositions);
											}
											else
											{
												kecErrorMessages[KECheckMessageKind.KEC_RangeMarksInvalidSizeX].PinPositions.Add(checkRow_PinPosition);
												kecErrorMessages[KECheckMessageKind.KEC_RangeMarksInvalidSizeX].SelectionQueries.Add(checkRow_SearchQuery);
											}
											noError = false;
										}
									}
									else if (false /* firstFoundValue.Value == NeedleRangeMark.mainAreaRepeat2: other version */)
									{
										if (true /* repeatAreas[needleIdx].Last().RepeatRangeKind != NeedleRangeMark.mainAreaRepeat1: other version */)
										{
											var checkRow_FromColId = Module.StateData.GetColumnByIndex(firstFoundValue.Span.Start).ColumnId;
											var checkRow_ToColId = Module.StateData.GetColumnByIndex(firstFoundValue.Span.Start + firstFoundValue.Span.Count - 1).ColumnId;
											var checkRow_PinPosition = (columnId: (uint?)checkRow_FromColId, rowId: row.RowId, kind: (ControlDataKind?)null);
											var checkRow_SearchQuery = searchSyntaxGenerator.SearchRectangleById(checkRow_FromColId, row.RowId, checkRow_ToColId, row.RowId);
											if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_RangeMarksInvalidOrder))
											{
												IEnumerable<(uint? columnId, uint rowId, ControlDataKind? kind)> pinPositions = new List<(uint? columnId, uint rowId, ControlDataKind? kind)>() { checkRow_PinPosition };
												List<string> searchQueries = new List<string>() { checkRow_SearchQuery };
												kecErrorMessages[KECheckMessageKind.KEC_RangeMarksInvalidOrder] = new KEC_RangeMarksInvalidOrderMessage(Module.StateData, searchQueries, pinPositions);
											}
											else
											{
												kecErrorMessages[KECheckMessageKind.KEC_RangeMarksInvalidOrder].PinPositions.Add(checkRow_PinPosition);
												kecErrorMessages[KECheckMessageKind.KEC_RangeMarksInvalidOrder].SelectionQueries.Add(checkRow_SearchQuery);
											}
											noError = false;
										}
										else
										{
											var lastMainAreaRepeat = repeatAreas[needleIdx].Last();
											var preMainAreaRepeat = repeatAreas[needleIdx].FirstOrDefault(a => false /* a.RepeatRangeKind == NeedleRangeMark.mainAreaDouble: other version */ && (a.startPos.Y + a.CntY) == lastMainAreaRepeat.startPos.Y);
											if (preMainAreaRepeat != null && preMainAreaRepeat.CntY != lastMainAreaRepeat.CntY)
											{
												var checkRow_FromColId = Module.StateData.GetColumnByIndex(lastMainAreaRepeat.startPos.X).ColumnId;
												var checkRow_ToColId = Module.StateData.GetColumnByIndex(lastMainAreaRepeat.startPos.X + lastMainAreaRepeat.CntX - 1).ColumnId;
												var checkRow_FromRowId = Module.StateData.GetRowByIndex(lastMainAreaRepeat.startPos.Y).RowId;
												var checkRow_ToRowId = Module.StateData.GetRowByIndex(lastMainAreaRepeat.startPos.Y + lastMainAreaRepeat.CntY - 1).RowId;
												var checkRow_PinPosition = (columnId: (uint?)checkRow_FromColId, rowId: checkRow_FromRowId, kind: (ControlDataKind?)null);
												var checkRow_SearchQuery = searchSyntaxGenerator.SearchRectangleById(checkRow_FromColId, checkRow_FromRowId, checkRow_ToColId, checkRow_ToRowId);
												if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_RangeMarksInvalidSizeY))
												{
													IEnumerable<(uint? columnId, uint rowId, ControlDataKind? kind)> pinPositions = new List<(uint? columnId, uint rowId, ControlDataKind? kind)>() { checkRow_PinPosition };
													List<string> searchQueries = new List<string>() { checkRow_SearchQuery };
													kecErrorMessages[KECheckMessageKind.KEC_RangeMarksInvalidSizeY] = new KEC_RangeMarksInvalidSizeYMessage(Module.StateData, searchQueries, pinPositions);
												}
												else
												{
													kecErrorMessages[KECheckMessageKind.KEC_RangeMarksInvalidSizeY].PinPositions.Add(checkRow_PinPosition);
													kecErrorMessages[KECheckMessageKind.KEC_RangeMarksInvalidSizeY].SelectionQueries.Add(checkRow_SearchQuery);
												}
												noError = false;
											}
										}
									}
								}
							}
							else
							{
								// First found MarkRange is invalid
								if (true /* firstFoundValue.Value != NeedleRangeMark.mainAreaBottom: other version */)
								{
									// The first mark of a window is reported under the
									// FirstRangeKind message, pinned to its first column in the
									// current row.
									var checkRow_FromColId = Module.StateData.GetColumnByIndex(firstFoundValue.Span.Start).ColumnId;
									var checkRow_ToColId = Module.StateData.GetColumnByIndex(firstFoundValue.Span.Start + firstFoundValue.Span.Count - 1).ColumnId;
									var checkRow_PinPosition = (columnId: (uint?)checkRow_FromColId, rowId: row.RowId, kind: (ControlDataKind?)null);
									var checkRow_SearchQuery = searchSyntaxGenerator.SearchRectangleById(checkRow_FromColId, row.RowId, checkRow_ToColId, row.RowId);
									if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_RangeMarksFirstRangeKind))
									{
										IEnumerable<(uint? columnId, uint rowId, ControlDataKind? kind)> pinPositions = new List<(uint? columnId, uint rowId, ControlDataKind? kind)>() { checkRow_PinPosition };
										List<string> searchQueries = new List<string>() { checkRow_SearchQuery };
										kecErrorMessages[KECheckMessageKind.KEC_RangeMarksFirstRangeKind] = new KEC_RangeMarksFirstRangeKindMessage(Module.StateData, searchQueries, pinPositions);
									}
									else
									{
										kecErrorMessages[KECheckMessageKind.KEC_RangeMarksFirstRangeKind].PinPositions.Add(checkRow_PinPosition);
										kecErrorMessages[KECheckMessageKind.KEC_RangeMarksFirstRangeKind].SelectionQueries.Add(checkRow_SearchQuery);
									}
									// The mark still becomes the first area of its window below,
									// so later rows are checked against it.
									noError = false;
								}
							}

							// New repeat area found, add to collection
							if (isNewValue)
							{
								// A new area starts at the mark's column and the current row with
								// a height of one row; later rows of the same kind and width raise
								// CntY.
								RepeatArea ra = new()
								{
									startPos = new() { X = firstFoundValue.Span.Start, Y = rIdx },
									CntX = firstFoundValue.Span.Count,
									CntY = 1,
									RepeatRangeKind = firstFoundValue.Value
								};
								// Areas are added in row order, so Last() is always the area most
								// recently started or extended in this window.
								repeatAreas[needleIdx].Add(ra);
							}
						}
					}
				}

				needleIdx = -1;
				// A second pass over the same windows, with needleIdx restarted so that it lines
				// up with repeatAreas again.
				foreach (var needles in checkNeedleRanges)
				{
					needleIdx++;
					// A window in which no row had a fitting mark recorded no area and adds
					// nothing here.
					if (repeatAreas[needleIdx].Any())
					{
						// All range mark kinds are present: nothing missing
						if (repeatAreas[needleIdx].Any(a => false /* a.RepeatRangeKind == NeedleRangeMark.mainAreaBottom: other version */)
							&& repeatAreas[needleIdx].Any(a => false /* a.RepeatRangeKind == NeedleRangeMark.mainAreaDouble: other version */)
							&& repeatAreas[needleIdx].Any(a => false /* a.RepeatRangeKind == NeedleRangeMark.mainAreaRepeat1: other version */)
							&& repeatAreas[needleIdx].Any(a => false /* a.RepeatRangeKind == NeedleRangeMark.mainAreaRepeat2: other version */))
							continue; // to next needleIdx

						// Error messages: RangeMark missed
						foreach (var repeatArea in repeatAreas[needleIdx])
						{
							// Each area is reported as a rectangle from its first to its last
							// column and row; CntY rows starting at startPos.Y end at
							// startPos.Y+CntY-1.
							var error_FromColId = Module.StateData.GetColumnByIndex(repeatArea.startPos.X).ColumnId;
							var error_ToColId = Module.StateData.GetColumnByIndex(repeatArea.startPos.X + repeatArea.CntX - 1).ColumnId;
							// Area rows are stored as row indexes and are turned into row ids here
							// for the pin and the query.
							var error_FromRowId = Module.StateData.GetRowByIndex(repeatArea.startPos.Y).RowId;
							var error_ToRowId = Module.StateData.GetRowByIndex(repeatArea.startPos.Y + repeatArea.CntY - 1).RowId;
							var error_PinPosition = (columnId: (uint?)error_FromColId, rowId: error_FromRowId, kind: (ControlDataKind?)null);
							var error_SearchQuery = searchSyntaxGenerator.SearchRectangleById(error_FromColId, error_FromRowId, error_ToColId, error_ToRowId);
							if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_RangeMarkMissing))
							{
								IEnumerable<(uint? columnId, uint rowId, ControlDataKind? kind)> pinPositions = new List<(uint? columnId, uint rowId, ControlDataKind? kind)>() { error_PinPosition };
								List<string> searchQueries = new List<string>() { error_SearchQuery };
								kecErrorMessages[KECheckMessageKind.KEC_RangeMarkMissing] = new KEC_RangeMarkMissingMessage(Module.StateData, searchQueries, pinPositions);
							}
							else
							{
								kecErrorMessages[KECheckMessageKind.KEC_RangeMarkMissing].PinPositions.Add(error_PinPosition);
								kecErrorMessages[KECheckMessageKind.KEC_RangeMarkMissing].SelectionQueries.Add(error_SearchQuery);
							}
							// Each area reported here adds its own pin and query to the single
							// RangeMarkMissing message.
							noError = false;
						}
					}
				}
			}

			// The messages explain the failure; callers learn from this flag only whether this
			// call added any error.
			return noError;
		}
	}
}
