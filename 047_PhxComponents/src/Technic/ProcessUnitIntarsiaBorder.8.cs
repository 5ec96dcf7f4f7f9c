/*
 * Builds the intarsia-border data for a pattern. It works out which rows a transition knitting
 * element adds, decides from which side and carriage direction a transition element is searched,
 * walks rows to compute left and right border ranges with their bindings, and writes stitch
 * lengths and colors into pattern rows. ComputeBorderInformation runs a multigauge pass and then a
 * plain pass over the row range, and finishes with the Jacquard binding. The methods share the
 * class's pattern state, the per-row sort data, the border range list, the matcher and the error
 * query lists. The stitch-length and color writers change row arrays and store them back with Set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NCalc;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
	public partial class ProcessUnitIntarsiaBorder : ProcessUnitTechnicBase, IProcessUnitIntarsiaBorder
	{
		#region Calculate rows to insert methods

		/// <summary>
		/// Returns the rows a transition knitting element adds for one border range, or null when
		/// the range has no transition tile, the transition span is empty, or creation fails. Tiles
		/// holding a row-handling element are matched directly against the pattern over a span
		/// widened by the feed insert ranges. Other tiles go through GetRowsToInsertFromKe. A
		/// failure that carries an error code is logged into the query list for that code.
		/// </summary>
		private InfoForRowInsert CalculateRowsToInsertFromTransitionKe(BorderRangeInfo actBorderRange, Transition actTransition)
		{
			if (actBorderRange.transitionKeTile == null)
				return null;
		
			ErrorCode errCode;
			IRowData patternRow = this.State.GetRowByUid(actBorderRange.originalRowId);
			InfoForRowInsert rowsToInsert;

			// This span starts as the transition span and is widened below. It is also the span
			// reported in an error message.
			Phx.Components.Data.PhxSpan<int> modifiedTransitionSpan = actTransition.transitionSpan;
			
			bool[] posFrontBackBorder;

			//Wenn in der TransitionKe das Rh Element gefunden wird, so kann die Kengrenze am Randstich und am linken Rand getauscht werden
			if (actBorderRange.transitionKeTile.RowList.FirstOrDefault(entry => entry.SymbolId == SymbolId.RowHandlingElement) != null)
			{
				// An empty transition span ends here with null, and no error is logged.
				if (actTransition.transitionSpan.Count == 0) return null;

				// The matcher's insert info is reset, then rebuilt from the feed insert ranges and
				// assigned after the loop, so MatchRange sees exactly these ranges.
				this.matcher.InsertInfo = new List<Phx.Components.Data.PatternData.KnittingElements.Inserting.MatchingInsertInfo>();
				
				List<Phx.Components.Data.PatternData.KnittingElements.Inserting.MatchingInsertInfo> newMatchingInsertInfo = new List<Phx.Components.Data.PatternData.KnittingElements.Inserting.MatchingInsertInfo>();
				foreach (var insertInfo in insertRangesOfFeedKe)
				{
					// Each feed insert range is copied field by field into a new matcher entry.
					Phx.Components.Data.PatternData.KnittingElements.Inserting.MatchingInsertInfo matchInsertInfo = new Phx.Components.Data.PatternData.KnittingElements.Inserting.MatchingInsertInfo()
					{
						countInsert = insertInfo.countInsert,
						fromPosKe = insertInfo.fromPosKe,
						length = insertInfo.length,
						toPosState = insertInfo.toPosState
					};

					newMatchingInsertInfo.Add(matchInsertInfo);
					
					// Widens the span to the union of itself and the insert range, whose last
					// position is toPosState + length * countInsert - 1. Example: span Start 10,
					// Count 5 (10..14) and an insert at toPosState 8 with length 3 and countInsert
					// 2 (8..13) give end = max(14, 13) = 14, Start = 8 and Count = 14 - 8 + 1 = 7.
					int end = Math.Max(modifiedTransitionSpan.Start + modifiedTransitionSpan.Count - 1, insertInfo.toPosState + (insertInfo.length * insertInfo.countInsert)-1);
					modifiedTransitionSpan.Start = Math.Min(modifiedTransitionSpan.Start, insertInfo.toPosState);
					modifiedTransitionSpan.Count = end - modifiedTransitionSpan.Start+1;
				}

				this.matcher.InsertInfo = newMatchingInsertInfo;
				
				// The match result is kept on the border range as feedMatchingPe. Its StateData
				// and the front/back border flags from the out parameter feed
				// CreateInsertInformation.
				actBorderRange.feedMatchingPe = matcher.MatchRange(patternRow, modifiedTransitionSpan, actBorderRange.transitionKeTile, actBorderRange.transitionKe, out posFrontBackBorder, false, -1, Int32.MaxValue);
				rowsToInsert = CreateInsertInformation(patternRow, modifiedTransitionSpan, actBorderRange.feedMatchingPe.StateData, BorderTreatment.TransitionCoarseToFine, true, posFrontBackBorder, actBorderRange.designColor, actBorderRange.ycDefinitionColor, actTransition.transitionDesignColor, actTransition.transitionYcDefColor, actBorderRange.isLeft, out errCode);
			}
			else
			{
				// Tiles without a row-handling element are turned into insert rows by the shared
				// KE path, with the same treatment and side.
				rowsToInsert = GetRowsToInsertFromKe(actBorderRange, actBorderRange.transitionKeTile, actBorderRange.transitionKe, BorderTreatment.TransitionCoarseToFine, actBorderRange.isLeft, out errCode);
			}
			

			// Only a null result with an error code is reported. A non-null result is returned
			// even if an error code came back.
			if (rowsToInsert == null && errCode != ErrorCode.NoError)
			{
				// The row index falls back to default when the original row id did not resolve to
				// a row.
				ErrorMessageCreatePatternElementFailed newErrorMessage = new ErrorMessageCreatePatternElementFailed()
				{
					keName = actBorderRange.transitionKe.MetaData.Name,
					errorspan = modifiedTransitionSpan,
					errorRowIndex = patternRow?.RowIndex ?? default,
					searchAttribs = ""
				};
				
				// The search attributes are written as side text followed by direction text. A
				// side or direction outside the listed values adds nothing.
				if (actTransition.transitionSearchAttribSide == null)
				{
					newErrorMessage.searchAttribs += "BorderSide: -";
				}
				else if (actTransition.transitionSearchAttribSide == AttribSide.LeftSide)
				{
					newErrorMessage.searchAttribs += "BorderSide: LeftBorder";
				}
				else if (actTransition.transitionSearchAttribSide == AttribSide.RightSide)
				{
					newErrorMessage.searchAttribs += "BorderSide: RightBorder";
				}
				else if (actTransition.transitionSearchAttribSide == AttribSide.BothSides)
				{
					newErrorMessage.searchAttribs += "BorderSide: LeftAndRightBorder";
				}

				if (actTransition.transitionSearchAttribCarDir == null)
				{
					newErrorMessage.searchAttribs += "Direction: -";
				}
				else if (actTransition.transitionSearchAttribCarDir == CarriageDirection.LeftToRight)
				{
					newErrorMessage.searchAttribs += "Direction: LeftToRight";
				}
				else if (actTransition.transitionSearchAttribCarDir == CarriageDirection.RightToLeft)
				{
					newErrorMessage.searchAttribs += "Direction: RightToLeft";
				}
				
				// Each error code goes to its own query list. An error code not listed here throws
				// ArgumentOutOfRangeException.
				switch (errCode)
				{
					case ErrorCode.NoError:
						break;
					case ErrorCode.ReferenceRowMissing:
						this.queryListCreatePatternElementFailed.Add(newErrorMessage);
						break;
					case ErrorCode.NotAllPositionsMatched:
						queryListNotAllPositionsMatched.Add(newErrorMessage);
						break;
					case ErrorCode.WeftYarnAndWeftFixRowsProblem:
						queryListWeftYarnAndWeftFixRowsProblem.Add(newErrorMessage);
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			return rowsToInsert;

		}

		#endregion

		#region Evaluate search attribs methods

		/// <summary>
		/// Sets the transition's search side from where the transition span sits inside the border
		/// range's modified span; the second branch also sets its carriage direction. A transition
		/// touches the left edge when both starts are equal, and the right edge when both exclusive
		/// ends (Start + Count) are equal. With ModifiedSpan Start 20, Count 30, a transition
		/// starting at 20 is left, and one with Start 45, Count 5 is right.
		/// </summary>
		private void EvaluateSearchAttribsForTransition(BorderRangeInfo borderRangeInfo, Transition actTransition)
		{
			//nur wenn die Transition Ke null ist oder selber die Subtype RapSlider1x1 hat, dann muss das Transitionselement auf der Kenstartseite näher bestimmt werden 
			if (borderRangeInfo.transitionKe == null || borderRangeInfo.transitionKe.ModuleSubType == ModuleSubTypes.RapSlider1x1)
			{
				// Left is tested first, so a transition covering the whole modified span gets
				// LeftSide. One touching neither edge keeps its previous attributes.
				if (actTransition.transitionSpan.Start == borderRangeInfo.ModifiedSpan.Start)
				{
					//Wegmessen von links
					actTransition.transitionSearchAttribSide = AttribSide.LeftSide;
				}
				else if (actTransition.transitionSpan.Start + actTransition.transitionSpan.Count == borderRangeInfo.ModifiedSpan.Start+borderRangeInfo.ModifiedSpan.Count)
				{
					//Wegmessen von rechts
					actTransition.transitionSearchAttribSide = AttribSide.RightSide;
				}
			}
			else
			{ 
				// A transition inside the range that touches neither edge gets no search
				// attributes in this branch.
				if (actTransition.transitionSpan.Start != borderRangeInfo.ModifiedSpan.Start 
				    && actTransition.transitionSpan.Start + actTransition.transitionSpan.Count != borderRangeInfo.ModifiedSpan.Start + borderRangeInfo.ModifiedSpan.Count)
				{
					return;
				}

				bool transitionAtLeftBorder = false;
				bool transitionAtRightBorder = false;
                
				if (actTransition.transitionSpan.Start == borderRangeInfo.ModifiedSpan.Start)
				{
					transitionAtLeftBorder = true;
				}

				if (actTransition.transitionSpan.Start + actTransition.transitionSpan.Count == borderRangeInfo.ModifiedSpan.Start + borderRangeInfo.ModifiedSpan.Count)
				{
					transitionAtRightBorder = true;
				}
                
				BorderRangeInfo foundLeftRange = null;
				BorderRangeInfo foundRightRange = null;
                
				if (transitionAtLeftBorder)
				{
					// Takes the last matching entry from borderRanges. It must be a non-multigauge
					// right border (not isLeft) lying to the left, inserted earlier, and at most
					// two visible rows above. Its feed-corrected edge position must fall from one
					// before the transition start up to the transition's last position.
					foundLeftRange = borderRanges.LastOrDefault(borderRange => !borderRange.isMultigauge && !borderRange.isLeft &&
					                                                           borderRange.originalVisRow >= borderRangeInfo.originalVisRow - 2 && //origVisRow above
					                                                           borderRange.insertRowIndex < borderRangeInfo.insertRowIndex && //insertRowIndex within or above range.insertRowIndex
					                                                           borderRange.ModifiedSpan.Start < actTransition.transitionSpan.Start && //borderrange on the left
					                                                           borderRange.FirstLastPositionAfterFeedCorrection >= actTransition.transitionSpan.Start - 1 &&
					                                                           borderRange.FirstLastPositionAfterFeedCorrection < actTransition.transitionSpan.Start + actTransition.transitionSpan.Count); //within the transitionspan
				}

				if (transitionAtRightBorder)
				{
					// Mirror search for a left border (isLeft) to the right. It must be inserted
					// earlier, lie within two visible rows above, and end past the transition end,
					// with its feed-corrected edge between the transition start and the
					// transition's exclusive end.
					foundRightRange = borderRanges.LastOrDefault(borderRange => !borderRange.isMultigauge && borderRange.isLeft &&
					                                                            borderRange.insertRowIndex < borderRangeInfo.insertRowIndex &&
					                                                            borderRange.originalVisRow >= borderRangeInfo.originalVisRow - 2 &&
					                                                            borderRange.ModifiedSpan.Start + borderRange.ModifiedSpan.Count > actTransition.transitionSpan.Start + actTransition.transitionSpan.Count &&
					                                                            borderRange.FirstLastPositionAfterFeedCorrection <= actTransition.transitionSpan.Start + actTransition.transitionSpan.Count &&
                                                                                !(borderRange.FirstLastPositionAfterFeedCorrection < actTransition.transitionSpan.Start)); //within the transitionspan
				}

				// UInt32.MaxValue marks that no neighbouring range was chosen, so no carriage
				// direction is read.
				uint searchAttribRowId = UInt32.MaxValue;

				if (foundLeftRange != null && foundRightRange != null)
				{
					// With neighbours on both sides, the one whose yc definition color key equals
					// the transition's wins. The left one is checked first.
					if (foundLeftRange.ycDefinitionColor.Key == actTransition.transitionYcDefColor.Key)
					{
						actTransition.transitionSearchAttribSide = AttribSide.LeftSide;
						searchAttribRowId = foundLeftRange.originalRowId;
					}
					else if (foundRightRange.ycDefinitionColor.Key == actTransition.transitionYcDefColor.Key)
					{
						actTransition.transitionSearchAttribSide = AttribSide.RightSide;
						searchAttribRowId = foundRightRange.originalRowId;
					}
					else
					{
						//Beide Ke Grenzen haben die Farbe des Transitionselementes, trotzdem wird die später mit begonnene Ke der Startpunkt
						//Somit wird hier abgeglichen welche Ke Grenze früher begonnen wird
						actTransition.transitionSearchAttribSide = foundLeftRange.insertRowIndex > foundRightRange.insertRowIndex ? AttribSide.LeftSide : AttribSide.RightSide;
						// Without a color match, the range with the greater insertRowIndex is
						// chosen. Equal insert indexes pick the right range.
						searchAttribRowId = foundLeftRange.insertRowIndex > foundRightRange.insertRowIndex ? foundLeftRange.originalRowId : foundRightRange.originalRowId;
					}
				}
				else if (foundLeftRange != null)
				{
					actTransition.transitionSearchAttribSide = AttribSide.LeftSide;
					searchAttribRowId = foundLeftRange.originalRowId;
				}
				else if (foundRightRange != null)
				{
					actTransition.transitionSearchAttribSide = AttribSide.RightSide;
					searchAttribRowId = foundRightRange.originalRowId;
				}

				if (searchAttribRowId != UInt32.MaxValue)
				{
					// The carriage direction comes from the control data of the chosen neighbour's
					// original row.
					actTransition.transitionSearchAttribCarDir = State.GetRowByUid(searchAttribRowId).GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction;
				}
			}
		}
		#endregion

		#region Compute border information

		/// <summary>
		/// Computes border ranges and bindings for the inclusive row range in two passes, first for
		/// multigauge span units and then for the others, and then computes the Jacquard bindings.
		/// Either pass processes only knit rows whose carriage direction is not vertical.
		/// </summary>
		private void ComputeBorderInformation(int fromRowIndex, int toRowIndex)
		{
			bool isMultigauge = true;
			
			//pattern without multigauge bindings will not be commented especially
			//the generic method "ComputeBorderInformationOfRow" works also for patterns without mg-bindings
			//for first work with pattern without mg-bindings only one run is necessary
			
			while (true)
			{
				for (int actRowIndex = fromRowIndex; actRowIndex <= toRowIndex; actRowIndex++)
				{
					if (patternDataByRowIndex[actRowIndex].isKnitRow && this.sharedMethods.IsVerticalDirection(patternDataByRowIndex[actRowIndex].cdCarDir) == false)
						ComputeBorderInformationOfRow(actRowIndex, isMultigauge);
				}
				if (!isMultigauge)
					break;
				// After the multigauge pass the flag drops to false for one more pass, and the
				// second pass ends the loop.
				isMultigauge = false;
			}
			
			//computation of bindings for Jacquard (of primary Jacquard)
			CalculateBindingForJacquard();
		}

		/// <summary>
		/// Computes the left and right border ranges and bindings of one row for the current pass.
		/// Rows without yc ranges are skipped, as are rows with no span unit of the pass's
		/// multigauge kind.
		/// </summary>
		private void ComputeBorderInformationOfRow(int actRowIndex, bool isMultigauge)
		{
			//variables for intersia border computation
			SortRowsPatternData patternData = patternDataByRowIndex[actRowIndex];
			
			//the border information is only valid for knit rows	
			if (patternData.ycRangesOfRow == null)
				return;
			
			//if the row consists not with a union with MGID Transition if exists in row
			if (patternData.patternSpanUnits.All(patternSpan => patternSpan.IsMultigauge != isMultigauge) == true)
				return;

			// Tracks yc definition colors whose left border is done, keyed by the first used color
			// of each yc range, so a color's left border is computed once per row and pass.
			IList<ushort> ycDefinitionColorMost = new List<ushort>(); //are this yc definition colors handled? yc range with the most number of ycel's
			// Tracks right borders the same way, keyed by the last used color of each yc range.
			IList<ushort> ycDefinitionColorAll = new List<ushort>(); //are this yc definition colors handled? all yc ranges (because of has part pattern)
			
			foreach (YcRangeInfo ycRangeAct in patternData.ycRangesOfRow)
			{
				// first process left borders
				if (ycDefinitionColorMost.Contains(ycRangeAct.UsedColors.First().YcDefinitionColor) == false)
				{
					PatternSpanUnit leftSpanUnit = patternData.patternSpanUnits.FirstOrDefault(patternSpan => patternSpan.Span.Start == ycRangeAct.Span.Start);

					if (leftSpanUnit != null) //when patternSpan null than part pattern edge
					{
						// The color is marked handled even when the span unit belongs to the other
						// multigauge kind, so later yc ranges of that color in this row are
						// skipped in this pass too. It stays unmarked only if no span unit starts
						// at the range.
						if (leftSpanUnit.IsMultigauge == isMultigauge)
						{
							// The border range is computed before its binding, which takes it as
							// input.
							BorderRangeInfo borderRangeLeftAct = ComputeBorderRangeLeft(ycRangeAct, actRowIndex, isMultigauge);
							CalculateBindingLeft(ycRangeAct, actRowIndex, patternData.rowId, borderRangeLeftAct, isMultigauge);
						}
						ycDefinitionColorMost.Add(ycRangeAct.UsedColors.First().YcDefinitionColor);
					}
				}
				//if the yc range only edges multigauge rows than the common intarsia element row will not be commented
				
				// second process right borders
				if (ycDefinitionColorAll.Contains(ycRangeAct.UsedColors.Last().YcDefinitionColor) == false)
				{
					// Ends are compared as exclusive ends, Start + Count. A unit with Start 5,
					// Count 10 matches a yc range with Start 8, Count 7.
					PatternSpanUnit rightSpanUnit = patternData.patternSpanUnits.FirstOrDefault(patternSpan => (patternSpan.Span.Start + patternSpan.Span.Count) == (ycRangeAct.Span.Start + ycRangeAct.Span.Count));

					if (rightSpanUnit != null) //when patternSpan null than part pattern edge
					{
						if (rightSpanUnit.IsMultigauge == isMultigauge)
						{
							BorderRangeInfo borderRangeRightAct = ComputeBorderRangeRight(ycRangeAct, actRowIndex, isMultigauge);
							CalculateBindingRight(ycRangeAct, actRowIndex, patternData.rowId, borderRangeRightAct, isMultigauge);
						}
						ycDefinitionColorAll.Add(ycRangeAct.UsedColors.Last().YcDefinitionColor);
					}
				}
			}
		}

		#endregion

		#region Set stitchLength to range
		
		/// <summary>
		/// Übertragung der Maschenlängen aus der Ke in das Muster (an den verschiedenen Positionen mit verschiedenen Methoden innerhalb der IG-Elemente usw.)
		/// </summary>
		private void SetStitchLengthToRange(IStateDataBase srcState, Position<int> startKePos, Position<int> startPatternPos, int cntPos, bool isLeft)
		{
			// Copies cntPos stitch-length entries from the KE row at startKePos.Y into the pattern
			// row at startPatternPos.Y, column by column from the two start X values. Front
			// entries are written only where the front needle action is set, and rear entries only
			// where the rear one is, with rear columns shifted by the rear racking. A non-empty KE
			// entry overwrites the pattern. An empty one leaves a set pattern entry alone and
			// fills an empty one from the neighbour column.
			IRowData rowKe = srcState.GetRowByIndex(startKePos.Y);
			
			INeedleDataStitchLengthIndexFront stitchLengthIndexFrontKe = rowKe.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront);
			INeedleDataStitchLengthIndexRear stitchLengthIndexRearKe = rowKe.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear);
			INeedleDataStitchLengthSecondFront stitchLengthSecondFrontKe = rowKe.GetOrDefault<INeedleDataStitchLengthSecondFront>(NeedleDataKind.StitchLengthSecondFront);
			INeedleDataStitchLengthSecondRear stitchLengthSecondRearKe = rowKe.GetOrDefault<INeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear);
			
			IRowData rowPattern = State.GetRowByIndex(startPatternPos.Y);
			
			INeedleDataStitchLengthIndexFrontRw stitchLengthIndexFrontPattern = rowPattern.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();
			INeedleDataStitchLengthIndexRearRw stitchLengthIndexRearPattern = rowPattern.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();
			INeedleDataStitchLengthSecondFrontRw stitchLengthSecondFrontPattern = rowPattern.GetOrDefault<INeedleDataStitchLengthSecondFront>(NeedleDataKind.StitchLengthSecondFront).GetWriteable();
			INeedleDataStitchLengthSecondRearRw stitchLengthSecondRearPattern = rowPattern.GetOrDefault<INeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear).GetWriteable();

			INeedleDataNeedleActionFront needleActionFront = rowPattern.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
			INeedleDataNeedleActionRear needleActionRear = rowPattern.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
			
			// Missing racking counts as 0. With racking 2, pattern column 10 reads and writes rear
			// column 8.
			sbyte rackingRear = rowPattern.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;
			
			bool isStitchLengthIndexFrontModified = false;
			bool isStitchLengthIndexRearModified = false;
			bool isStitchLengthSecondFrontModified = false;
			bool isStitchLengthSecondRearModified = false;
			
			// The neighbour is fixed for the whole loop and lies just outside the range. For X 10
			// and cntPos 4 (columns 10..13) it is 14 for a left border and 9 for a right one.
			// Neighbour values are read from the pattern row, not from the KE.
			int lastTouchedPos = isLeft ? startPatternPos.X + cntPos : startPatternPos.X - 1; //if right then last position
			int currPatternPos = startPatternPos.X;
				
			for (int currKePos = startKePos.X; currKePos < startKePos.X + cntPos; currKePos++)
			{
				//General approach: If the alignment in KE is empty, then the entry is taken from the left or right pattern neighbor.

				if (NeedleActionIdExtensionInData.IsEmptyOrNANot(needleActionFront[currPatternPos]) == false)
				{
					if (stitchLengthIndexFrontKe[currKePos].Key == Key16.Empty.Key)
					{
						if (stitchLengthIndexFrontPattern[currPatternPos].Key == Key16.Empty.Key)
						{
							if (stitchLengthIndexFrontPattern[lastTouchedPos].Key != Key16.Empty.Key)
							{
								stitchLengthIndexFrontPattern[currPatternPos] = stitchLengthIndexFrontPattern[lastTouchedPos];
								isStitchLengthIndexFrontModified = true;
							}
						}
					}
					else
					{
						stitchLengthIndexFrontPattern[currPatternPos] = stitchLengthIndexFrontKe[currKePos];
						isStitchLengthIndexFrontModified = true;
					}

					// For second stitch lengths a zero byte value counts as empty, where the index
					// arrays compare against Key16.Empty.
					if ((byte)stitchLengthSecondFrontKe[currKePos] == 0)
					{
						if ((byte)stitchLengthSecondFrontPattern[currPatternPos] == 0)
						{
							if ((byte)stitchLengthSecondFrontPattern[lastTouchedPos] != 0)
							{
								stitchLengthSecondFrontPattern[currPatternPos] = stitchLengthSecondFrontPattern[lastTouchedPos];
								isStitchLengthSecondFrontModified = true;
							}
						}
					}
					else
					{
						stitchLengthSecondFrontPattern[currPatternPos] = stitchLengthSecondFrontKe[currKePos];
						isStitchLengthSecondFrontModified = true;
					}
					
				}

				if (NeedleActionIdExtensionInData.IsEmptyOrNANot(needleActionRear[currPatternPos - rackingRear]) == false)
				{
					if (stitchLengthIndexRearKe[currKePos].Key == Key16.Empty.Key)
					{
						if (stitchLengthIndexRearPattern[currPatternPos - rackingRear].Key == Key16.Empty.Key)
						{
							if (stitchLengthIndexRearPattern[lastTouchedPos - rackingRear].Key != Key16.Empty.Key)
							{
								stitchLengthIndexRearPattern[currPatternPos - rackingRear] = stitchLengthIndexRearPattern[lastTouchedPos - rackingRear];
								isStitchLengthIndexRearModified = true;
							}
						}
					}
					else
					{
						stitchLengthIndexRearPattern[currPatternPos - rackingRear] = stitchLengthIndexRearKe[currKePos];
						isStitchLengthIndexRearModified = true;
					}
					
					// The rear second stitch length is copied only when
					// isStitchLengthSecondAvailable is set, while the front one is copied
					// regardless.
					if (isStitchLengthSecondAvailable)
					{ 
						if ((byte)stitchLengthSecondRearKe[currKePos] == 0)
						{
							if ((byte)stitchLengthSecondRearPattern[currPatternPos - rackingRear] == 0)
							{
								if ((byte)stitchLengthSecondRearPattern[lastTouchedPos - rackingRear] != 0)
								{
									stitchLengthSecondRearPattern[currPatternPos - rackingRear] = stitchLengthSecondRearPattern[lastTouchedPos - rackingRear];
									isStitchLengthSecondRearModified = true;
								}
							}
						}
						else
						{
							stitchLengthSecondRearPattern[currPatternPos - rackingRear] = stitchLengthSecondRearKe[currKePos];
							isStitchLengthSecondRearModified = true;
						}
					}
				}
				
				// Pattern and KE columns advance together, one pattern column per KE column.
				currPatternPos++;
			}
			
			// Only arrays that were changed are stored back into the row.
			if (isStitchLengthIndexFrontModified)
				rowPattern.Set(NeedleDataKind.StitchLengthIndexFront, stitchLengthIndexFrontPattern);
			if (isStitchLengthIndexRearModified)
				rowPattern.Set(NeedleDataKind.StitchLengthIndexRear, stitchLengthIndexRearPattern);
			if (isStitchLengthSecondFrontModified)
				rowPattern.Set(NeedleDataKind.StitchLengthSecondFront, stitchLengthSecondFrontPattern);
			if (isStitchLengthSecondRearModified)
				rowPattern.Set(NeedleDataKind.StitchLengthSecondRear, stitchLengthSecondRearPattern);
		}

		#endregion

		#region set colors to range
		
		/// <summary>
		/// Writes the design color and the yc definition color into both beds of the row for count
		/// columns from start, with rear columns shifted by the rear racking. A bed gets
		/// Key16.Empty instead when its needle is not active, or when it floats while the other bed
		/// neither stitches nor does an unknit tuck. All four arrays are stored back afterwards,
		/// changed or not.
		/// </summary>
		private void SetColorToRange(IRowData row, int start, int count, Key16 designColorIndex, Key16 ycColorIndex)
		{
			INeedleDataNeedleActionFront needleActionFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
			INeedleDataNeedleActionRear needleActionRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
            
			INeedleDataColorIndexFrontRw colorIndexFrontPattern = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
			INeedleDataColorIndexRearRw colorIndexRearPattern = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
            
			INeedleDataYcDefinitionColorKeyFrontRw ycindexFrontPattern = row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
			INeedleDataYcDefinitionColorKeyRearRw ycindexRearPattern = row.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();
            
			sbyte rackingRear = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;
              
			for (int pos = start; pos < start + count; pos++)
			{
				// The rear bed is read and written at the racking-shifted column; with racking -1,
				// pattern column 10 maps to rear column 11.
				int posRear = pos - rackingRear;
                
				NeedleActionId naFront = needleActionFront[pos];
				NeedleActionId naRear = needleActionRear[posRear];
                
				// Example: front Float with rear Stitch keeps the colors on the front, while front
				// Float with rear Float clears them.
				if ((naFront == NeedleActionId.Float) && (naRear != NeedleActionId.Stitch) && (naRear != NeedleActionId.UnKnitTuck))
				{
					colorIndexFrontPattern[pos] = Key16.Empty;
					ycindexFrontPattern[pos] = Key16.Empty;
				}
				else if (naFront == NeedleActionId.NotActive)
				{
					colorIndexFrontPattern[pos] = Key16.Empty;
					ycindexFrontPattern[pos] = Key16.Empty;
				}
				else
				{
					colorIndexFrontPattern[pos] = designColorIndex;
					ycindexFrontPattern[pos] = ycColorIndex;
				}
                
				// The same rule applies with the beds swapped, using the front action to decide
				// whether a floating rear needle keeps its colors.
				if ((naRear == NeedleActionId.Float) && (naFront != NeedleActionId.Stitch) && (naFront != NeedleActionId.UnKnitTuck))
				{
					colorIndexRearPattern[posRear] = Key16.Empty;
					ycindexRearPattern[posRear] = Key16.Empty;
				}
				else if (naRear == NeedleActionId.NotActive)
				{
					colorIndexRearPattern[posRear] = Key16.Empty;
					ycindexRearPattern[posRear] = Key16.Empty;
				}
				else
				{
					colorIndexRearPattern[posRear] = designColorIndex;
					ycindexRearPattern[posRear] = ycColorIndex;
				}
			}
			row.Set(NeedleDataKind.ColorIndexFront, colorIndexFrontPattern);
			row.Set(NeedleDataKind.ColorIndexRear, colorIndexRearPattern);
			
			row.Set(NeedleDataKind.YcDefinitionColorKeyFront, ycindexFrontPattern);
			row.Set(NeedleDataKind.YcDefinitionColorKeyRear, ycindexRearPattern);
		}

		#endregion
	}
}
