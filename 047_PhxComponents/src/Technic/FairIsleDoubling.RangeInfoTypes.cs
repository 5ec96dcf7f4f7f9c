/*
 * Defines nested helper types that group the pattern ranges Fair Isle doubling works on. The
 * groupings go from one range, to a left and right pair, to layer L0 and L1 per side, to both
 * sides of both layers. Their methods choose the upper or lower entry, merge spans and stepping
 * rows, and locate an insert row with its border rows. They do this by walking rows back and forth
 * through each row's State. The row searches compare VisualRowNumber, RowIndex and the knit or
 * transfer flags.
 */
namespace Phx.Components.Technic
{
	using System.Collections.Generic;
	using System;
	using Phx.Components.Data.PatternData.State;
	using Phx.Components.Data.PatternData;
	using Phx.Components.Data.PatternData.KnittingElements;
	using Phx.Components.Data;
	using System.Linq;
	using Phx.Components;

	public partial class FairIsleDoubling : IFairIsleDoubling
	{
		private partial class RangeInfoOfPattern
		{
			/// <summary>
			/// Each list starts empty, so callers can add to it without a null check.
			/// </summary>
			public List<InsertRowInfo> insertedRowInfos = new List<InsertRowInfo>();
			public List<InsertRowInfo> insertedRowInfosKnit = new List<InsertRowInfo>();
			/// <summary>
			/// The helpers below read only the first entry, taking its markRow, steppingRow,
			/// position and shape ranges from there.
			/// </summary>
			public List<SingleRangeInfoOfPattern> shapeBorderOptions = new List<SingleRangeInfoOfPattern>();
			public List<sbyte> rackingOfFollowUpRows = new List<sbyte>();
			public List<IRowData> refRowFollowUp = new List<IRowData>();
		}

		/// <summary>
		/// Pairs a left and a right pattern range, and records which one acts as the upper entry
		/// and which as the lower entry.
		/// </summary>
		private class RangeInfoOfPatternLeftAndRight
		{
			public RangeInfoOfPattern rangeInfoOfPatternLeft;
			public RangeInfoOfPattern rangeInfoOfPatternRight;
			/// <summary>
			/// True marks the upper entry, false the lower and null neither. If both sides are
			/// true, GetUpperEntry returns the left one.
			/// </summary>
			public bool? rangeInfoOfPatternLeftIsUpperEntry;
			public bool? rangeInfoOfPatternRightIsUpperEntry;

			public int shapeIndex;

			public IModuleData destinationStateLeft;
			public IModuleData destinationStateRight;
			public IModuleData destinationStateKnitLeft;
			public IModuleData destinationStateKnitRight;


			/// <summary>
			/// Ordered from lower to upper entry, so the first element is the lower entry row and
			/// the last is the upper one. It must be assigned before the row getters run, because
			/// LINQ FirstOrDefault and LastOrDefault throw on a null source.
			/// </summary>
			public IRowData[] insertedRowForFairIsleDoublingRowInfo;


			/// <summary>
			/// All out values are reset first, so a false result leaves them null. The left side is
			/// checked before the right.
			/// </summary>
			public bool GetUpperEntry(out RangeInfoOfPattern rangeInfoOfPattern, out IModuleData destinationState, out IModuleData destinationKnitState)
			{
				rangeInfoOfPattern = null;
				destinationState = null;
				destinationKnitState = null;
				if (rangeInfoOfPatternLeftIsUpperEntry.HasValue && rangeInfoOfPatternLeftIsUpperEntry.Value)
				{
					rangeInfoOfPattern = rangeInfoOfPatternLeft;
					destinationState = destinationStateLeft;
					destinationKnitState = destinationStateKnitLeft;
					return true;
				}
				if (rangeInfoOfPatternRightIsUpperEntry.HasValue && rangeInfoOfPatternRightIsUpperEntry.Value)
				{
					rangeInfoOfPattern = rangeInfoOfPatternRight;
					destinationState = destinationStateRight;
					destinationKnitState = destinationStateKnitRight;
					return true;
				}
				return false;
			}


			/// <summary>
			/// Mirrors GetUpperEntry, but a side qualifies only when its flag holds false. A null
			/// flag never qualifies.
			/// </summary>
			public bool GetLowerEntry(out RangeInfoOfPattern rangeInfoOfPattern, out IModuleData destinationState, out IModuleData destinationKnitState)
			{
				rangeInfoOfPattern = null;
				destinationState = null;
				destinationKnitState = null;
				if (rangeInfoOfPatternLeftIsUpperEntry.HasValue && !rangeInfoOfPatternLeftIsUpperEntry.Value)
				{
					rangeInfoOfPattern = rangeInfoOfPatternLeft;
					destinationState = destinationStateLeft;
					destinationKnitState = destinationStateKnitLeft;
					return true;
				}
				if (rangeInfoOfPatternRightIsUpperEntry.HasValue && !rangeInfoOfPatternRightIsUpperEntry.Value)
				{
					rangeInfoOfPattern = rangeInfoOfPatternRight;
					destinationState = destinationStateRight;
					destinationKnitState = destinationStateKnitRight;
					return true;
				}
				return false;
			}


			/// <summary>
			/// Returns null for an empty array.
			/// </summary>
			public IRowData GetLowerEntryRow()
			{
				return insertedRowForFairIsleDoublingRowInfo.FirstOrDefault();
			}


			public IRowData GetUpperEntryRow()
			{
				return insertedRowForFairIsleDoublingRowInfo.LastOrDefault();
			}


			/// <summary>
			/// In the upper or double jersey case, the lower border is the last inserted row and
			/// the upper border is the row before the first option's stepping row. Otherwise it
			/// uses the first inserted row and the row before the last. For inserted rows [r5, r6,
			/// r7] with a lower entry, that gives lower r5 and upper r7's previous row. The upper
			/// border stays null when no entry or stepping row exists.
			/// </summary>
			public void GetLowerAndUpperBorder(bool isUpperEntry, bool isDoubleJersey, out IRowData lowerBorderRow, out IRowData upperBorderRow)
			{
				lowerBorderRow = isUpperEntry || isDoubleJersey ? GetUpperEntryRow() : GetLowerEntryRow();
				upperBorderRow = null;

				if (isUpperEntry || isDoubleJersey)
				{
					if (GetUpperEntry(out RangeInfoOfPattern rangeInfoOfPattern, out IModuleData destinationState, out _))
					{
						var markRow = rangeInfoOfPattern?.shapeBorderOptions?.FirstOrDefault()?.steppingRow;
						if (markRow != null)
						{
							upperBorderRow = markRow.State.GetPreviousRow(markRow);
							return;
						}
					}
				}
				else
				{
					var row = GetUpperEntryRow();
					if (row != null)
					{
						upperBorderRow = row.State.GetPreviousRow(row);
					}
				}
			}


			/// <summary>
			/// Finds the insert row at or below the first option's mark row. It then widens it into
			/// a border range that stays within the same visual row. All three outputs stay null
			/// when no entry matches, either row is missing or no knit row is reached.
			/// </summary>
			public void GetInsertRow(bool isUpperEntry, bool isDoubleJersey, out IRowData insertRow, out IRowData lowerBorderRow, out IRowData upperBorderRow)
			{
				IRowData markRow = null;
				IRowData steppingRow = null;

				insertRow = null;
				lowerBorderRow = null;
				upperBorderRow = null;

				if (isUpperEntry || isDoubleJersey)
				{
					if (!GetUpperEntry(out RangeInfoOfPattern rangeInfoOfPattern, out IModuleData destinationState, out _))
					{
						return;
					}

					markRow = rangeInfoOfPattern?.shapeBorderOptions?.FirstOrDefault()?.markRow;
					steppingRow = rangeInfoOfPattern?.shapeBorderOptions?.FirstOrDefault()?.steppingRow;
				}
				else
				{
					if (!GetLowerEntry(out RangeInfoOfPattern rangeInfoOfPattern, out IModuleData destinationState, out _))
					{
						return;
					}

					markRow = rangeInfoOfPattern?.shapeBorderOptions?.FirstOrDefault()?.markRow;
					steppingRow = rangeInfoOfPattern?.shapeBorderOptions?.FirstOrDefault()?.steppingRow;
				}

				if (markRow == null || steppingRow == null)
				{
					return;
				}

				// steppingRow never changes, so this walks back from the mark row until it reaches
				// a knit row. If none is found before the start, markRow ends as null.
				while (markRow != null && steppingRow != null)
				{
					if (markRow.IsKnitRow)
					{
						break;
					}

					markRow = markRow.State.GetPreviousRow(markRow);
				}

				insertRow = markRow;
				lowerBorderRow = insertRow;
				var searchRow = insertRow;
				var prevRow = searchRow?.State.GetPreviousRow(searchRow);

				// searchRow is not advanced, so every earlier row is compared with the insert
				// row's visual number. If the insert row and the two rows before it share visual
				// row 12 and the next has 11, the lower border is the earliest of the rows
				// numbered 12.
				while (searchRow != null && prevRow != null && searchRow.VisualRowNumber == prevRow.VisualRowNumber)
				{
					lowerBorderRow = prevRow;
					prevRow = prevRow?.State.GetPreviousRow(prevRow);
				}

				upperBorderRow = insertRow;
				searchRow = insertRow;
				var nextRow = searchRow?.State.GetNextRow(searchRow);

				// The upper border grows forward only within the same visual row and strictly
				// before the stepping row, and it stops at a transfer row. With the insert row at
				// index 20, the stepping row at 22 and all three rows in one visual row, the upper
				// border ends at index 21.
				while (searchRow != null && nextRow != null && searchRow.VisualRowNumber == nextRow.VisualRowNumber && nextRow.RowIndex < steppingRow.RowIndex)
				{
					if (nextRow.IsTransferRow)
					{
						break;
					}

					upperBorderRow = nextRow;
					nextRow = nextRow?.State.GetNextRow(nextRow);
				}
			}
		}


		/// <summary>
		/// Holds the layer L0 and L1 ranges of one side together with their knit destinations and
		/// merged destination. Either layer may be null, and the getters treat a null layer as
		/// empty.
		/// </summary>
		private class RangeInfoOfPatternL0AndL1
		{
			public RangeInfoOfPattern rangeInfoOfPatternL0;
			public RangeInfoOfPattern rangeInfoOfPatternL1;

			public List<InsertRowInfo> insertedMergedRowInfos = new List<InsertRowInfo>();

			public IModuleData destinationStateL0;
			public IModuleData destinationStateL1;
			public IModuleData destinationMergedState;

			public IModuleData destinationStateKnitL0;
			public IModuleData destinationStateKnitL1;

			public int GetMaxSumCoverWidth()
			{
				// A missing layer counts as width 0.
				var sumCoverWidth0 = rangeInfoOfPatternL0 != null ? rangeInfoOfPatternL0.GetSumCoverWidth() : 0;
				var sumCoverWidth1 = rangeInfoOfPatternL1 != null ? rangeInfoOfPatternL1.GetSumCoverWidth() : 0;

				return Math.Max(sumCoverWidth0, sumCoverWidth1);
			}


			/// <summary>
			/// Returns the span of the wider layer, and L0 wins ties. For L0 at start 3 with span 5
			/// and L1 at start 1 with span 8, the result is start 1 and span 8. It returns false,
			/// with zeros, when neither layer has a span.
			/// </summary>
			public bool GetMaxSpan(out int startPos, out int spanCount)
			{
				startPos = 0;
				spanCount = 0;

				var startPos0 = rangeInfoOfPatternL0 != null ? rangeInfoOfPatternL0.startPos : 0;
				var spanCount0 = rangeInfoOfPatternL0 != null ? rangeInfoOfPatternL0.spanCount : 0;
				var startPos1 = rangeInfoOfPatternL1 != null ? rangeInfoOfPatternL1.startPos : 0;
				var spanCount1 = rangeInfoOfPatternL1 != null ? rangeInfoOfPatternL1.spanCount : 0;

				if (spanCount0 == 0 && spanCount1 == 0)
				{
					return false;
				}

				if (spanCount0 < spanCount1)
				{
					startPos = startPos1;
					spanCount = spanCount1;
					return true;
				}

				startPos = startPos0;
				spanCount = spanCount0;
				return true;
			}


			/// <summary>
			/// Returns true if either layer is widening.
			/// </summary>
			public bool IsWidening()
			{
				if (rangeInfoOfPatternL0 != null)
				{
					if (rangeInfoOfPatternL0.isWidening)
					{
						return true;
					}
				}

				if (rangeInfoOfPatternL1 != null)
				{
					if (rangeInfoOfPatternL1.isWidening)
					{
						return true;
					}
				}

				return false;
			}


			public List<ShapeRangeInfo> GetShapeRangesMarkRow()
			{
				// L0 is used whenever it is present, even when it has no options. In that case the
				// result is null and L1 is not consulted.
				if (rangeInfoOfPatternL0 != null)
				{
					return rangeInfoOfPatternL0.shapeBorderOptions.FirstOrDefault()?.shapeRangesMarkRow;
				}

				return rangeInfoOfPatternL1?.shapeBorderOptions.FirstOrDefault()?.shapeRangesMarkRow;
			}


			public List<ShapeRangeInfo> GetShapeRangesSteppingRow()
			{
				if (rangeInfoOfPatternL0 != null)
				{
					return rangeInfoOfPatternL0.shapeBorderOptions.FirstOrDefault()?.shapeRangesSteppingRow;
				}

				return rangeInfoOfPatternL1?.shapeBorderOptions.FirstOrDefault()?.shapeRangesSteppingRow;
			}


			/// <summary>
			/// For a left side the larger position of the two layers is returned, otherwise the
			/// smaller. A layer without a position counts as -1 and is ignored when the other
			/// layer has a position.
			/// </summary>
			public int GetFirstSymbolPosition()
			{
				var order = rangeInfoOfPatternL0?.isLeft ?? rangeInfoOfPatternL1?.isLeft;
				if (order == null)
				{
					return -1;
				}

				// On a right side with posL0 4 and posL1 7 the result is 4. If posL0 is -1, the
				// result is 7.
				var posL0 = rangeInfoOfPatternL0?.shapeBorderOptions?.FirstOrDefault()?.position ?? -1;
				var posL1 = rangeInfoOfPatternL1?.shapeBorderOptions?.FirstOrDefault()?.position ?? -1;

				if (order.HasValue && order.Value)
				{
					return Math.Max(posL0, posL1);
				}

				if (posL0 < 0 || posL1 < 0)
				{
					return Math.Max(posL0, posL1);
				}

				return Math.Min(posL0, posL1);
			}


			/// <summary>
			/// Takes the side from L0, then L1, and defaults to left when neither gives one.
			/// </summary>
			public bool IsLeft()
			{
				var isLeft = rangeInfoOfPatternL0?.isLeft ?? rangeInfoOfPatternL1?.isLeft;
				if (isLeft == null)
				{
					return true;
				}

				return isLeft.Value;
			}
		}


		/// <summary>
		/// Combines the L0 and L1 groupings of the left and right sides, so that stepping row, span
		/// and insert row can be judged across all four ranges.
		/// </summary>
		private class RangeInfoOfPatternL0AndL1LeftAndRight
		{
			public RangeInfoOfPatternL0AndL1 rangeInfoLeft;
			public RangeInfoOfPatternL0AndL1 rangeInfoRight;

			public List<InsertRowInfo> insertedMergedLeftRightRowInfos = new List<InsertRowInfo>();

			public IModuleData destinationMergedLeftAndRightState;


			/// <summary>
			/// Returns the stepping row with the smallest RowIndex among up to four layer ranges,
			/// or null if none has one. rangeInfoLeft and rangeInfoRight are dereferenced directly,
			/// so both must be set. With left L0 at 30, left L1 at 28 and right L0 at 31, the
			/// result is the row at 28.
			/// </summary>
			public IRowData GetSteppingRow()
			{
				var steppingRowLeftL0 = rangeInfoLeft.rangeInfoOfPatternL0?.GetSteppingRow();
				var steppingRowLeftL1 = rangeInfoLeft.rangeInfoOfPatternL1?.GetSteppingRow();

				IRowData rightMostSteppingRowLeft;
				if (steppingRowLeftL0 != null && steppingRowLeftL1 != null)
				{
					rightMostSteppingRowLeft = steppingRowLeftL0.RowIndex < steppingRowLeftL1.RowIndex ? steppingRowLeftL0 : steppingRowLeftL1;
				}
				else if (steppingRowLeftL0 != null)
				{
					rightMostSteppingRowLeft = steppingRowLeftL0;
				}
				else
				{
					rightMostSteppingRowLeft = steppingRowLeftL1;
				}


				var steppingRowRightL0 = rangeInfoRight.rangeInfoOfPatternL0?.GetSteppingRow();
				var steppingRowRightL1 = rangeInfoRight.rangeInfoOfPatternL1?.GetSteppingRow();

				IRowData rightMostSteppingRowRight;
				if (steppingRowRightL0 != null && steppingRowRightL1 != null)
				{
					rightMostSteppingRowRight = steppingRowRightL0.RowIndex < steppingRowRightL1.RowIndex ? steppingRowRightL0 : steppingRowRightL1;
				}
				else if (steppingRowRightL0 != null)
				{
					rightMostSteppingRowRight = steppingRowRightL0;
				}
				else
				{
					rightMostSteppingRowRight = steppingRowRightL1;
				}

				IRowData rightMostSteppingRow;
				if (rightMostSteppingRowLeft != null && rightMostSteppingRowRight != null)
				{
					rightMostSteppingRow = rightMostSteppingRowLeft.RowIndex < rightMostSteppingRowRight.RowIndex ? rightMostSteppingRowLeft : rightMostSteppingRowRight;
				}
				else if (rightMostSteppingRowLeft != null)
				{
					rightMostSteppingRow = rightMostSteppingRowLeft;
				}
				else
				{
					rightMostSteppingRow = rightMostSteppingRowRight;
				}

				return rightMostSteppingRow;
			}


			/// <summary>
			/// Unions the side spans into one range from the smallest start to the largest end.
			/// With the left side at start 2 with span 4 (2..5) and the right at start 10 with span
			/// 3 (10..12), it gives start 2 and span 11. Use the out values only when it returns
			/// true.
			/// </summary>
			public bool GetMaxSpan(out int startPos, out int spanCount)
			{
				var minStartPos = int.MaxValue;
				var maxRightPos = int.MinValue;

				var localStartPos = 0;
				var localSpanCount = 0;

				bool? isLeft;

				// Despite its name, isLeft holds the side's GetMaxSpan success flag, which is null
				// when that side is missing.
				isLeft = rangeInfoLeft?.GetMaxSpan(out localStartPos, out localSpanCount);
				if (isLeft != null && isLeft.Value)
				{
					minStartPos = Math.Min(minStartPos, localStartPos);
					var tmpMaxRightPos= localStartPos + localSpanCount - 1;
					maxRightPos = Math.Max(maxRightPos, tmpMaxRightPos);
				}

				isLeft = rangeInfoRight?.GetMaxSpan(out localStartPos, out localSpanCount);
				if (isLeft != null && isLeft.Value)
				{
					minStartPos = Math.Min(minStartPos, localStartPos);
					var tmpMaxRightPos = localStartPos + localSpanCount -1;
					maxRightPos = Math.Max(maxRightPos, tmpMaxRightPos);
				}

				startPos = minStartPos != int.MaxValue ? minStartPos : 0;
				spanCount = Math.Abs(maxRightPos - minStartPos) + 1;

				return minStartPos != int.MaxValue && maxRightPos != int.MinValue;
			}

			/// <summary>
			/// Works like the single-range GetInsertRow, restricted to one knitting layer. The mark
			/// row comes from the chosen layer of rangeInfo, and that layer must be non-null. The
			/// stepping row is the earliest one across both sides.
			/// </summary>
			public void GetInsertRow(RangeInfoOfPatternL0AndL1 rangeInfo, bool isLayerL1, out IRowData insertRow, out IRowData lowerBorderRow, out IRowData upperBorderRow)
			{
				IRowData markRow = null;
				IRowData steppingRow = null;

				insertRow = null;
				lowerBorderRow = null;
				upperBorderRow = null;

				var layer = (KwLayer)(isLayerL1 ? 1 : 0);

				if (isLayerL1)
				{
					markRow = rangeInfo.rangeInfoOfPatternL1.GetMarkRow();
				}
				else
				{
					markRow = rangeInfo.rangeInfoOfPatternL0.GetMarkRow();
				}

				steppingRow = this.GetSteppingRow();

				if (markRow == null || steppingRow == null)
				{
					return;
				}

				while (markRow != null && steppingRow != null)
				{
					// A row without KwLayer control data maps to 255, so it never matches layer 0
					// or 1 and the walk goes past it.
					if (markRow.IsKnitRow && (markRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer)?.KnittingLayer ?? (KwLayer)255) == layer)
					{
						break;
					}

					markRow = markRow.State.GetPreviousRow(markRow);
				}

				insertRow = markRow;
				lowerBorderRow = insertRow;
				var searchRow = insertRow;
				var prevRow = searchRow?.State.GetPreviousRow(searchRow);

				// The lower border extends back only over rows in the same visual row and the same
				// layer.
				while (searchRow != null && prevRow != null && searchRow.VisualRowNumber == prevRow.VisualRowNumber && ((prevRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer)?.KnittingLayer ?? (KwLayer)255) == layer))
				{
					lowerBorderRow = prevRow;
					prevRow = prevRow?.State.GetPreviousRow(prevRow);
				}

				upperBorderRow = insertRow;
				searchRow = insertRow;
				var nextRow = searchRow?.State.GetNextRow(searchRow);

				// The upper border extends forward under the same row and layer rules, stopping
				// before the stepping row or at a transfer row.
				while (searchRow != null && nextRow != null && searchRow.VisualRowNumber == nextRow.VisualRowNumber && ((nextRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer)?.KnittingLayer ?? (KwLayer)255) == layer) && nextRow.RowIndex < steppingRow.RowIndex)
				{
					if (nextRow.IsTransferRow)
					{
						break;
					}

					upperBorderRow = nextRow;
					nextRow = nextRow?.State.GetNextRow(nextRow);
				}
			}
		}


		/// <summary>
		/// Bundles a tile with its state, the range options found for it and the needle range marks
		/// of its search row.
		/// </summary>
		private class KeTileExt
		{
			public KeTile tile;
			public IStateDataBase state;
			public List<SingelRangeInfoOfTile> shapeBorderOptions = new List<SingelRangeInfoOfTile>();
			public List<KeTile.NeedleRangeMarkItem> rangeMarksOfSearchRow = new List<KeTile.NeedleRangeMarkItem>();
		}
	}
}
