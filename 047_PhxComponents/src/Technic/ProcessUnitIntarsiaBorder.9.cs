/*
 * Builds the row plan for copying a Ke tile into an intarsia border, checks whether a binding
 * fits, and writes its colors into pattern rows. GetRowsToInsertFromKe walks the technical rows of
 * the Ke and inserts new rows into State where needed. Each inserted row is added to the shared
 * insertedRows list. It returns an InfoForRowInsert that pairs every Ke row with a pattern row and
 * carries the column ranges from insertRangesOfBindingKe or insertRangesOfFeedKe.
 * CheckBindingInsert validates such a plan against the pattern shape and needle actions, and
 * records conflicts in queryListNotEnoughPositionsForIntarsiaBindingEntry. SetColorToRange writes
 * design and yc color keys for the needles that the Ke selects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
	public partial class ProcessUnitIntarsiaBorder :  ProcessUnitTechnicBase, IProcessUnitIntarsiaBorder
	{
		/// <summary>
		/// Repeats the Ke segment countInsert times side by side, starting at start. patternPos
		/// runs on across all blocks, while keFrom restarts at fromPosKe for each block. Example:
		/// start 10, length 4, countInsert 2 colors pattern positions 10..13 and then 14..17, both
		/// read from Ke positions fromPosKe..fromPosKe+3. Only the color lists are changed; the
		/// needle action lists are read only.
		/// </summary>
		private void SetColorToRange(IRowData row, IRowData keRow, int start, InsertInfo insertRange, Key16 designColorIndex, Key16 ycColorIndex)
		{
			var needleActionFrontList = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
			var needleActionBackList = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
			var designFrontList = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
			var designBackList = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
			var ycFrontList = row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
			var ycBackList = row.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();

			keRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var needleActionFrontBuffKe);
			// The rear needle that faces a front position lies at patternPos - racking; a missing
			// racking value counts as 0. Example: racking 2 and patternPos 10 give rear index 8.
			var racking = (sbyte)(row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0);
			
			var patternPos = start; // Wir injezieren an der stelle: from + insertRange.length * number;

			for (var i = 0; i < insertRange.countInsert; i++)
			{
				var keFrom = insertRange.fromPosKe;
				while (patternPos < start + insertRange.length *(i + 1))
				{
					#region Farbe setzen

					// Positions where the Ke front shows NoNeedleActionNoSelection are skipped, so
					// their existing colors stay as they are.
					if (needleActionFrontBuffKe[keFrom] != NeedleActionId.NoNeedleActionNoSelection)
					{
						var patternPosToBack = patternPos - racking;
						var front = needleActionFrontList[patternPos];
						var back = needleActionBackList[patternPosToBack];
						// A front needle loses its colors when it is Xi, or when it is
						// NoNeedleActionSelectionB and the facing rear needle is neither Xf130 nor
						// Xk138. In every other case it takes the given colors. The rear side at
						// 56 follows the same rule with the roles of front and rear swapped.
						if (front == NeedleActionId.NoNeedleActionSelectionB && back != NeedleActionId.Xf130 && back != NeedleActionId.Xk138)
						{
							designFrontList[patternPos] = Key16.Empty;
							ycFrontList[patternPos] =  Key16.Empty;
						}
						else if (front == NeedleActionId.Xi)
						{
							designFrontList[patternPos] = Key16.Empty;
							ycFrontList[patternPos] = Key16.Empty;
						}
						else
						{
							designFrontList[patternPos] = designColorIndex;
							ycFrontList[patternPos] = ycColorIndex;
						}

						if (back == NeedleActionId.NoNeedleActionSelectionB && front != NeedleActionId.Xf130 && front != NeedleActionId.Xk138)
						{
							designBackList[patternPosToBack] = Key16.Empty;
							ycBackList[patternPosToBack] = Key16.Empty;
						}else if (back == NeedleActionId.Xi)
						{
							designBackList[patternPosToBack] = Key16.Empty;
							ycBackList[patternPosToBack] = Key16.Empty;
						}
						else
						{
							designBackList[patternPosToBack] = designColorIndex;
							ycBackList[patternPosToBack] = ycColorIndex;
						}
					}

					#endregion

					patternPos++;
					keFrom++;
				}
			}
			
			// The writable copies are stored back into the row; without these Set calls the color
			// changes would not reach the row.
			row.Set( NeedleDataKind.ColorIndexFront, designFrontList );
			row.Set( NeedleDataKind.ColorIndexRear, designBackList );
			row.Set( NeedleDataKind.YcDefinitionColorKeyFront, ycFrontList );
			row.Set( NeedleDataKind.YcDefinitionColorKeyRear, ycBackList );
		}

		/// <summary>
		/// Returns null with errorCode WeftYarnAndWeftFixRowsProblem when an insert would land on a
		/// row with a conflicting lock instruction. Rows inserted before that return stay in State
		/// and in insertedRows. Throws ArgumentOutOfRangeException for any treatment other than
		/// Binding, Feed or Kick.
		/// </summary>
		private InfoForRowInsert GetRowsToInsertFromKe(BorderRangeInfo actBorderRange, KeTile actKeTile, IRegionizedModuleData actKe, BorderTreatment actBorderTreatment, bool isLeft, out ErrorCode errorCode)
		{
			errorCode = ErrorCode.NoError;
			var returnValue = new InfoForRowInsert
			{
				keWithMatching = false,
				srcState = actKe.StateData,
				rows = [],
				ranges = [],
				borderTreatmentKind = actBorderTreatment,
				isLeft = isLeft
			};
			// Binding uses the binding ranges, while Feed and Kick share the feed ranges.
			switch (actBorderTreatment)
			{
				case BorderTreatment.Binding:
					returnValue.ranges.AddRange(insertRangesOfBindingKe);
					break;
				case BorderTreatment.Feed:
				case BorderTreatment.Kick:
					returnValue.ranges.AddRange(insertRangesOfFeedKe);
					break;
				default:
					throw new ArgumentOutOfRangeException("actBorderTreatment", actBorderTreatment, null);
			}

			// Works the same for Rows and Columns but has other dependencies
			var originalRow = State.GetRowByUid(actBorderRange.originalRowId);
			var referenceRow = State.GetRowByIndex(actBorderRange.referenceRowIndex);
			var rowToUse = originalRow;
			var rowToUse2 = referenceRow;
			
			var actRapportFrom = 0;
			var actRapportTo = actKeTile.RowList.Last().RowIndex;

			// With repeat row ranges, only the tile's RowList is walked, from its first technical
			// row to its last row. Without them, every row of the Ke state is walked (the columns
			// branch).
			if (actKeTile.RepeatRowRanges != null && actKeTile.RepeatRowRanges.Any())
			{
				// Rows
				var firstTaken = actKeTile.RowList.FirstOrDefault( a=>actKe.StateData.GetRowByIndex( a.RowIndex).IsTechnicalRow);
				if( firstTaken != null)
				{
					actRapportFrom = firstTaken.RowIndex;
				}

				var ranges = actKe.StateData.GetVisualRowRanges(actRapportFrom, actRapportTo);
				// At most two visual ranges are processed. When there are two, the first uses the
				// lower of the original and reference rows and the second uses the other. Example:
				// original index 5 and reference 3 put range 0 on row 3 and range 1 on row 5.
				var rangesLoopCount = Math.Min(2, ranges.Length);
				if (rangesLoopCount > 1)
				{
					rowToUse = originalRow.RowIndex <= referenceRow.RowIndex ? originalRow : referenceRow;
					rowToUse2 = rowToUse.RowIndex == originalRow.RowIndex ? referenceRow : originalRow; 
				}

				for (int rangeCounter = 0; rangeCounter < rangesLoopCount; rangeCounter++)
				{
					var rowToUseLocalInsert = rangeCounter == 0 ? rowToUse : rowToUse2;
					var range = ranges[rangeCounter];
					// Until a knit row with TechnicalYarn13Symbol is met, TechnicalYarn16Symbol
					// rows are inserted before the pattern row. From then on they are inserted
					// after it. Other technical rows add a RowInfo without an insert.
					var multipleKnitRows = false;
					foreach (var rowData in actKeTile.RowList.Where(a=>a.RowIndex >= range.From && a.RowIndex <= range.To).ToList())
					{
						var insertedRow = false;
						
						var modeRow = actKe.StateData.GetRowByIndex(rowData.RowIndex);
						if(!modeRow.IsTechnicalRow)
							continue;

						if (multipleKnitRows)
						{
							if(rowData.SymbolId != SymbolId.TechnicalYarn16Symbol)
								continue;

							#region Generate an insert Row behind the knitted row
							// An insert after the row is refused on a WeftFix lock, while an
							// insert before it (186) is refused on a Rearrange lock.
							if (rowToUseLocalInsert.GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).LockInstruction ==LockInstructionKind.WeftFix )
							{
								errorCode = ErrorCode.WeftYarnAndWeftFixRowsProblem;
								return null;
							}

							// SourceRow, SourceNeedle and Shape are cloned from the row still
							// found at the current index. The cursor then moves to index + 1, so
							// the next after-insert starts from the row just added.
							var newRowForInsertInPattern = State.InsertRows(rowToUseLocalInsert.RowIndex, 1, true, false, false).First();
							var referenceRowFromPattern = State.GetRowByIndex(rowToUseLocalInsert.RowIndex);
						
							insertedRows.Add(newRowForInsertInPattern);
							
							newRowForInsertInPattern.Set(NeedleDataKind.SourceRow, referenceRowFromPattern.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).PhxClone());
							newRowForInsertInPattern.Set(NeedleDataKind.SourceNeedle, referenceRowFromPattern.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).PhxClone());
							newRowForInsertInPattern.Set(NeedleDataKind.Shape, referenceRowFromPattern.GetOrDefault<INeedleDataBase>(NeedleDataKind.Shape).PhxClone());

							rowToUseLocalInsert = State.GetRowByIndex(rowToUseLocalInsert.RowIndex + 1);
							insertedRow = true;
							#endregion
						}
						else if (modeRow.IsKnitRow && rowData.SymbolId == SymbolId.TechnicalYarn13Symbol)
						{
							multipleKnitRows = true;
							// Resets the cursor to the range's base row, so after-inserts begin
							// from that row and not from a row inserted earlier.
							rowToUseLocalInsert = rangeCounter == 0 ? rowToUse : rowToUse2;
						}
						else
						{
							if(rowData.SymbolId != SymbolId.TechnicalYarn16Symbol) 
								continue;


							#region Generate an insert Row for before the knitted row
							if (rowToUseLocalInsert.GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).LockInstruction ==LockInstructionKind.Rearrange )
							{
								errorCode = ErrorCode.WeftYarnAndWeftFixRowsProblem;
								return null;
							}
							
							// After this insert the former row is found at index + 1 and serves as
							// the copy source. Re-reading the same index at 201 yields the newly
							// inserted row.
							var newRowForInsertInPattern1 = State.InsertRows(rowToUseLocalInsert.RowIndex, 1, false, false, false).First();
							var referenceRowFromPattern1 = State.GetRowByIndex(rowToUseLocalInsert.RowIndex +1);
							
							insertedRows.Add(newRowForInsertInPattern1);
							
							newRowForInsertInPattern1.Set(NeedleDataKind.SourceRow, referenceRowFromPattern1.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).PhxClone());
							newRowForInsertInPattern1.Set(NeedleDataKind.SourceNeedle, referenceRowFromPattern1.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).PhxClone());
							newRowForInsertInPattern1.Set(NeedleDataKind.Shape, referenceRowFromPattern1.GetOrDefault<INeedleDataBase>(NeedleDataKind.Shape).PhxClone());
							
							rowToUseLocalInsert = State.GetRowByIndex(rowToUseLocalInsert.RowIndex);
							insertedRow = true;
							#endregion
						}

						// Knit rows carry the border's design and yc colors; other technical rows
						// get Key16.Empty, and SetColorToRange then writes Key16.Empty to their
						// selected needles.
						var info = new RowInfo
						{
							rowInPattern = rowToUseLocalInsert,
							rowIndexKe = rowData.RowIndex,
							designColor = modeRow.IsKnitRow ? actBorderRange.designColor : Key16.Empty,
							ycDefinitionColor = modeRow.IsKnitRow ? actBorderRange.ycDefinitionColor : Key16.Empty,
							isInsertedRow = insertedRow
						};

						returnValue.rows.Add(info);
					}
				} 
			}
			else
			{
				// Columns
				var ranges = actKe.StateData.GetVisualRowRanges(0, actKe.StateData.NrOfRows - 1);
				var rangesLoopCount = Math.Min(2, ranges.Length);
				if (rangesLoopCount > 1)
				{
					rowToUse = originalRow.RowIndex <= referenceRow.RowIndex ? originalRow : referenceRow;
					rowToUse2 = rowToUse.RowIndex == originalRow.RowIndex ? referenceRow : originalRow; 
				}

				for (int rangeCounter = 0; rangeCounter < rangesLoopCount; rangeCounter++)
				{
					var rowToUseLocalInsert = rangeCounter == 0 ? rowToUse : rowToUse2;
					var range = ranges[rangeCounter];
					var multipleKnitRows = false;
					for (var actRow = range.From; actRow <= range.To; actRow++)
					{
						var insertedRow = false;
						
						var modeRow = actKe.StateData.GetRowByIndex(actRow);
						if(!modeRow.IsTechnicalRow)
							continue;

						if (multipleKnitRows)
						{
							#region Generate an insert Row behind the knitted row

							if (rowToUseLocalInsert.GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).LockInstruction ==LockInstructionKind.WeftFix )
							{
								errorCode = ErrorCode.WeftYarnAndWeftFixRowsProblem;
								return null;
							}

							var newRowForInsertInPattern = State.InsertRows(rowToUseLocalInsert.RowIndex, 1, true, false, false).First();
							var referenceRowFromPattern = State.GetRowByIndex(rowToUseLocalInsert.RowIndex);
						
							insertedRows.Add(newRowForInsertInPattern);
						
							newRowForInsertInPattern.Set(NeedleDataKind.SourceRow, referenceRowFromPattern.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).PhxClone());
							newRowForInsertInPattern.Set(NeedleDataKind.SourceNeedle, referenceRowFromPattern.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).PhxClone());
							newRowForInsertInPattern.Set(NeedleDataKind.Shape, referenceRowFromPattern.GetOrDefault<INeedleDataBase>(NeedleDataKind.Shape).PhxClone());

							rowToUseLocalInsert = State.GetRowByIndex(rowToUseLocalInsert.RowIndex + 1);
							insertedRow = true;
							#endregion
						}
						else if (modeRow.IsKnitRow)
						{
							multipleKnitRows = true;
							rowToUseLocalInsert = rangeCounter == 0 ? rowToUse : rowToUse2;
						}
						else
						{
							#region Generate an insert Row for before the knitted row
							if (rowToUseLocalInsert.GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).LockInstruction ==LockInstructionKind.Rearrange )
							{
								errorCode = ErrorCode.WeftYarnAndWeftFixRowsProblem;
								return null;
							}
							
							var newRowForInsertInPattern1 = State.InsertRows(rowToUseLocalInsert.RowIndex, 1, false, false, false).First();
							var referenceRowFromPattern1 = State.GetRowByIndex(rowToUseLocalInsert.RowIndex +1);
							
							insertedRows.Add(newRowForInsertInPattern1);
							
							newRowForInsertInPattern1.Set(NeedleDataKind.SourceRow, referenceRowFromPattern1.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).PhxClone());
							newRowForInsertInPattern1.Set(NeedleDataKind.SourceNeedle, referenceRowFromPattern1.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).PhxClone());
							newRowForInsertInPattern1.Set(NeedleDataKind.Shape, referenceRowFromPattern1.GetOrDefault<INeedleDataBase>(NeedleDataKind.Shape).PhxClone());
							
							rowToUseLocalInsert = State.GetRowByIndex(rowToUseLocalInsert.RowIndex);
							insertedRow = true;
							#endregion
						}
						
						var info = new RowInfo
						{
							rowInPattern = rowToUseLocalInsert,
							rowIndexKe = actRow,
							designColor = modeRow.IsKnitRow ? actBorderRange.designColor : Key16.Empty,
							ycDefinitionColor = modeRow.IsKnitRow ? actBorderRange.ycDefinitionColor : Key16.Empty,
							isInsertedRow = insertedRow

						};

						returnValue.rows.Add(info);
					}
				} 
			}
			return returnValue;
		}
		
		/// <summary>
		/// Returns false when there is no plan or when the plan has no rows.
		/// </summary>
		private bool CheckBindingInsert(BorderRangeInfo actBorderRange, InfoForRowInsert infoForInsert)
		{
			if (infoForInsert == null)
				return false;

			if (infoForInsert.rows.Count == 0) // Here nothing is yet generated so we dont know if possible 
				return false; 
			
			// Check of the possibility of this row to insert the intarsia binding!
			var test = true;
			PhxSpan<int> borderShape;
			foreach (var row in infoForInsert.rows)
			{
				// Left borders take the shape span that contains PatternSpan.Start. Right borders
				// take a span that starts before the pattern end and reaches at least to it.
				// Example (left): PatternSpan.Start 20 matches a span with Start 10 and Count 15,
				// since 10 <= 20 and 25 > 20.
				borderShape = row.rowInPattern.GetInsideShapeSpans().FirstOrDefault( shapeSpan=>infoForInsert.isLeft? shapeSpan.Start <= actBorderRange.PatternSpan.Start && (shapeSpan.Start + shapeSpan.Count) >  actBorderRange.PatternSpan.Start: shapeSpan.Start < (actBorderRange.PatternSpan.Start + actBorderRange.PatternSpan.Count) && !((shapeSpan.Start +shapeSpan.Count) < (actBorderRange.PatternSpan.Start + actBorderRange.PatternSpan.Count)));
				
				// A row with no matching span only sets the result to false. Later rows are still
				// checked and can still queue a rectangle.
				if (borderShape == PhxSpan<int>.Empty)
				{
					test = false;
				}
				else
				{
					((IDangerousTryGetInternalNeedleDataBuffer<NeedleActionId>) row.rowInPattern.GetOrDefault(NeedleDataKind.NeedleActionFront)).TryGetInternalBuffer(out var frontListPattern);
					((IDangerousTryGetInternalNeedleDataBuffer<NeedleActionId>) infoForInsert.srcState.GetRowByIndex(row.rowIndexKe).GetOrDefault(NeedleDataKind.NeedleActionFront)).TryGetInternalBuffer(out var frontListKe);
					
					foreach (var insertedRange in infoForInsert.ranges)
					{
						// Each range must lie within the span. Example: a span with Start 10 and
						// Count 15 ends at 25, so toPosState 20 with length 6 reaches 26 and
						// fails. This failure also clears bindingKeyOrId.
						if (insertedRange.toPosState < borderShape.Start || insertedRange.toPosState + insertedRange.length > borderShape.Start + borderShape.Count)
						{
							actBorderRange.bindingKeyOrId = null;
							return false;
						}

						var otherneedles = false;
						// The element buffer is read from fromPosKe for every range.
						var posInKe = insertedRange.fromPosKe;
						// A conflict is any position where the Ke selects a needle but the pattern
						// front needle is not NoNeedleActionSelectionB.
						for (var i = insertedRange.toPosState; i < insertedRange.toPosState + insertedRange.length; i++)
						{
							if (frontListKe[posInKe] != NeedleActionId.NoNeedleActionNoSelection)
							{
								if (frontListPattern[i] != NeedleActionId.NoNeedleActionSelectionB)
								{
									otherneedles = true;
									break;
								}
							}
							
							posInKe++;
						}

						if (otherneedles)
						{
							// Queues a one-row rectangle at the original row's index, spanning the
							// border columns, keyed by isLeft. Example: PatternSpan Start 20 and
							// Count 5 give columns 20 to 24.
							var left = actBorderRange.PatternSpan.Start;
							var right =  actBorderRange.PatternSpan.Start + actBorderRange.PatternSpan.Count - 1;
							var y = State.GetRowByUid(actBorderRange.originalRowId).RowIndex;
							var id = new Rectangle
							{
								columnIndexLeft = left,
								columnIndexRight = right,
								rowIndexBottom = y,
								rowIndexTop = y
							};

							queryListNotEnoughPositionsForIntarsiaBindingEntry.Add(id, actBorderRange.isLeft);

							return false;
						}
					}
				}
			}

			// True only if every row found a shape span and every range fit there without a
			// conflicting needle.
			return test;
		}
	}
}
