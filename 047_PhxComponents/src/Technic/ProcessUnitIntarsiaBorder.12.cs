/*
 * Builds the row plan for one intarsia border position by pairing the rows of a technic-element
 * state with rows of the pattern State. It first finds the state row marked as the actual matching
 * row, then walks the state rows above and below it. Each marked additional row is paired with a
 * suitable pattern row, and each yarn-and-fix row gets a newly inserted pattern row. The resulting
 * InfoForRowInsert holds the paired rows, sorted by state row index, plus the insert ranges. The
 * method also changes shared class state: it adds to additionalPosForTransition on borderRanges
 * entries, and it inserts rows into State and records them in insertedRows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
	/// <summary>
	/// Processing unit Intarsia Border.
	/// </summary>
	public partial class ProcessUnitIntarsiaBorder : ProcessUnitTechnicBase, IProcessUnitIntarsiaBorder
	{
		/// <summary>
		/// Returns null with errorCode set when matching is required but no actual row is marked,
		/// or when a yarn-and-fix row cannot be placed. It can also return a full plan while
		/// errorCode is NotAllPositionsMatched, so callers must check both.
		/// </summary>
		private InfoForRowInsert CreateInsertInformation(IRowData actRowInPattern,
														 PhxSpan<int> spanInPattern,
														 IStateDataBase actKeState,
														 BorderTreatment actBorderTreatment,
														 bool isKeWithMatching,
														 bool[] matchedPositions,
														 Key16 actDesignColor,
														 Key16 actYcDefColor,
														 Key16 additionalDesignColorForInsertedRows,
														 Key16 additionalYcDefColorForInsertedRows,
														 bool isLeft,
														 out ErrorCode errorCode)
		{
			errorCode = ErrorCode.NoError;

			// Stays -1 when no row is marked. In that case, without matching, the upward loop
			// starts at -2 and never runs, and the downward loop starts at 0 and scans every state
			// row.
			int actRowKeIndex = -1;

			// Only the first row marked as the actual row counts, because of the break.
			foreach (IRowData row in actKeState.Rows)
			{
				CustomMetaDataItem item = row.MetaData.GetCustomMetaData("MatchingRowInfo");

				if ((item != null) && (SymbolId)item.Value == SymbolId.MatchingActualRow)
				{
					actRowKeIndex = row.RowIndex;
					break;
				}
			}

			if (isKeWithMatching)
			{
				if (actRowKeIndex == -1)
				{
					errorCode = ErrorCode.NotAllPositionsMatched;
					return null;
				}

				// A false entry means a position was not matched. The error code is set, but
				// execution continues and a plan is still built and returned.
				if (matchedPositions.Any(delegate (bool position)
				{
					return position == false;
				}))
				{
					errorCode = ErrorCode.NotAllPositionsMatched;
				}
			}

			InfoForRowInsert retVal = new InfoForRowInsert();
			retVal.keWithMatching = isKeWithMatching;
			retVal.srcState = actKeState;
			retVal.rows = new List<RowInfo>();
			retVal.ranges = new List<InsertInfo>();
			retVal.borderTreatmentKind = actBorderTreatment;
			retVal.isLeft = isLeft;

			// The actual row is added first and keeps actRowKeIndex as its state index, which is
			// -1 without matching; the final sort places it among the other rows.
			RowInfo actRow = new RowInfo();
			actRow.rowInPattern = actRowInPattern;
			actRow.rowIndexKe = actRowKeIndex;
			actRow.designColor = actDesignColor;
			actRow.ycDefinitionColor = actYcDefColor;
			actRow.isInsertedRow = false;

			retVal.rows.Add(actRow);

			if (isKeWithMatching)
			{
				// With matching, a single range maps all NrOfNeedles state positions, starting at
				// state position 0, onto the pattern at the span start, with an insert count of
				// one. For example, a 12-needle state and a span starting at 40 cover pattern
				// positions 40 to 51.
				InsertInfo range = new InsertInfo();
				range.fromPosKe = 0;
				range.countInsert = 1;
				range.length = actKeState.NrOfNeedles;
				range.toPosState = spanInPattern.Start;
				range.typeRange = InsertTypeOfRange.Undefined;
				retVal.ranges.Add(range);
			}
			else
			{
				// Without matching, the ranges come from class-level lists chosen by the border
				// treatment. Any treatment other than the three listed throws.
				switch (actBorderTreatment)
				{
					case BorderTreatment.TransitionCoarseToFine:
						retVal.ranges.AddRange(insertRangesOfBindingKe);
						break;

					case BorderTreatment.TransitionFineToCoarse:
					case BorderTreatment.CheckTransitionFineToCoarse:
						retVal.ranges.AddRange(insertRangesOfFeedKe);
						break;

					default:
						throw new ArgumentOutOfRangeException("actBorderTreatment", actBorderTreatment, null);
				}
			}

			bool searchEnd = false;
			bool checkerError = false;
			// target is the pattern row paired with the next state row; the upward pass starts
			// just before the actual pattern row.
			int target = actRowInPattern.RowIndex - 1;

			// Walks state rows from the one before the actual row down to index 0. State rows
			// without matching metadata are skipped and consume no pattern row.
			for (int i = actRowKeIndex - 1; i >= 0 && !searchEnd && !checkerError; i--)
			{
				RowInfo tmpRow = new RowInfo();
				tmpRow.rowIndexKe = i;

				IRowData tmpRowKe = actKeState.GetRowByIndex(i);

				CustomMetaDataItem item = tmpRowKe.MetaData.GetCustomMetaData("MatchingRowInfo");

				if (item != null)
				{
					if ((SymbolId)item.Value == SymbolId.MatchingAdditionalRows)
					{
						bool addAdditionalRow = false;

						// Tries pattern rows one after another, moving down in index, until one is
						// accepted for this state row or the whole search ends. Because target is
						// decremented after an accepted row as well, the next state row starts one
						// pattern row further on.
						while (target >= 0 && !addAdditionalRow && !searchEnd)
						{
							// Ende in Row mit Only rows - einfach nach unten
							IRowData tmpRowInPattern = State.GetRowByIndex(target);

							// A pattern row of a different kind (knit versus non-knit) is skipped
							// without ending the search.
							if (tmpRowKe.IsKnitRow == tmpRowInPattern.IsKnitRow)
							{
								if (tmpRowKe.IsKnitRow)
								{
									Key16[] colorToCheck;
									tmpRowInPattern.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out colorToCheck);

									Key16[] ycDefinitionColors;
									tmpRowInPattern.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).TryGetInternalBuffer(out ycDefinitionColors);

									// Only the first position in the span with a non-empty color
									// decides the row, since every path inside this block ends
									// with break.
									for (int j = spanInPattern.Start; j < spanInPattern.Start + spanInPattern.Count; j++)
									{
										if (colorToCheck[j].Key != Key16.Empty.Key)
										{
											// find this ranges
											List<BorderRangeInfo> atPositions = borderRanges.Where(borderRange => borderRange.originalRowId == tmpRowInPattern.RowId
												&& (
													(borderRange.isLeft && (borderRange.FirstLastPositionAfterFeedCorrection < spanInPattern.Start + spanInPattern.Count)
													&& (borderRange.PatternSpan.Start + borderRange.PatternSpan.Count > spanInPattern.Start))
													||
													(!borderRange.isLeft && (borderRange.FirstLastPositionAfterFeedCorrection >= spanInPattern.Start)
													&& (borderRange.PatternSpan.Start < spanInPattern.Start + spanInPattern.Count))))
												.ToList();

											// If no border range lies here, this pattern row is
											// skipped and the next one is tried.
											if (!atPositions.Any())
											{
												break;
											}

											// If a range has the same yarn-carrier definition
											// color as the actual row, the search stops in this
											// direction and no further rows are paired.
											if (atPositions.Any(borderRange => borderRange.ycDefinitionColor.Key == actYcDefColor.Key))
											{
												searchEnd = true;
												break;
											}

											// If every overlapping range is multigauge, the row is
											// skipped rather than paired.
											if (atPositions.All(borderRange => borderRange.isMultigauge))
											{
												break;
											}

											addAdditionalRow = true;
											tmpRow.rowInPattern = tmpRowInPattern;
											tmpRow.designColor = colorToCheck[j];
											tmpRow.ycDefinitionColor = ycDefinitionColors[j];
											tmpRow.isInsertedRow = false;

											retVal.rows.Add(tmpRow);

											foreach (BorderRangeInfo borderRange in atPositions)
											{
												// Widens each range by the distance from its
												// corrected position to the span edge. Left example:
												// span start 40 and position 45 add 5. Right
												// example: span 40 with count 10 (last position 49)
												// and position 46 add 3.
												if (borderRange.isLeft && (borderRange.FirstLastPositionAfterFeedCorrection > spanInPattern.Start))
												{
													borderRange.additionalPosForTransition += borderRange.FirstLastPositionAfterFeedCorrection - spanInPattern.Start;
												}
												else if ((!borderRange.isLeft) && (borderRange.FirstLastPositionAfterFeedCorrection < (spanInPattern.Start + spanInPattern.Count - 1)))
												{
													borderRange.additionalPosForTransition += spanInPattern.Start + spanInPattern.Count - 1 - borderRange.FirstLastPositionAfterFeedCorrection;
												}
											}

											break;
										}
									}
								}
								else
								{
									// For non-knit rows, the pattern row's rear racking is used,
									// and a null value counts as 0.
									sbyte? rackingRearValue = tmpRowInPattern.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value;
									sbyte actRackingRearValue = rackingRearValue ?? 0;

									rackingRearValue = tmpRowKe.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value;
									// Converting to int? means a null state racking never equals
									// the pattern value, even when that value defaulted to 0.
									int? rackingRearValueState = (sbyte?)rackingRearValue;

									// Equal racking accepts the pattern row with empty colors.
									// Otherwise, any non-empty needle action in the span ends the
									// search, and a row with no such action is skipped.
									if (rackingRearValueState == actRackingRearValue) // only right offset for Rack
									{
										addAdditionalRow = true;
										tmpRow.rowInPattern = tmpRowInPattern;
										tmpRow.designColor = Key16.Empty;
										tmpRow.ycDefinitionColor = Key16.Empty;
										tmpRow.isInsertedRow = false;

										retVal.rows.Add(tmpRow);
									}
									else
									{
										NeedleActionId[] actNeedleActionFront;
										tmpRowInPattern.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out actNeedleActionFront);

										NeedleActionId[] actNeedleActionRear;
										tmpRowInPattern.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out actNeedleActionRear);

										for (int k = spanInPattern.Start; k < spanInPattern.Start + spanInPattern.Count; k++)
										{
											// The rear index is shifted by the racking. With
											// racking 2, position 40 checks rear needle 38.
											if (!NeedleActionIdExtensionInData.IsEmptyOrNANot(actNeedleActionFront[k])
												|| !NeedleActionIdExtensionInData.IsEmptyOrNANot(actNeedleActionRear[k - actRackingRearValue]))
											{
												searchEnd = true;
												break;
											}
										}
									}
								}
							}

							target--;
						}
					}
					else if ((SymbolId)item.Value == SymbolId.MatchingYarnAndFixRows)
					{
						// A yarn-and-fix row needs a neighbouring pattern row, and target below 0
						// means the top has been passed.
						if (target < 0)
						{
							errorCode = ErrorCode.WeftYarnAndWeftFixRowsProblem;
							return null;
						}

						LockInstructionKind? lockRearrK = State.GetRowByIndex(target).GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).LockInstruction;
						// A pattern row whose lock instruction is AfterFix cannot take the
						// inserted row above it.
						if (lockRearrK == LockInstructionKind.AfterFix)
						{
							errorCode = ErrorCode.WeftYarnAndWeftFixRowsProblem;
							return null;
						}

						// Inserts one new pattern row at target and tracks it in insertedRows. Its
						// source row, source needle and sequence data, along with its outside-form
						// information, are copied as clones from the row now at index target.
						tmpRow.rowInPattern = State.InsertRows(target, 1, true, false, false).First();
						tmpRow.isInsertedRow = true;

						insertedRows.Add(tmpRow.rowInPattern);

						IRowData afterRow = State.GetRowByIndex(target);
						tmpRow.rowInPattern.Set(NeedleDataKind.SourceRow, afterRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).PhxClone());
						tmpRow.rowInPattern.Set(NeedleDataKind.SourceNeedle, afterRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).PhxClone());
						tmpRow.rowInPattern.Set(NeedleDataKind.Sequence, afterRow.GetOrDefault<INeedleDataBase>(NeedleDataKind.Sequence).PhxClone());
						sharedMethods.CopyOutsideFormInformation(afterRow, tmpRow.rowInPattern, false);

						// Only knit state rows in a coarse-to-fine transition receive the extra
						// colors; any other inserted row keeps the RowInfo defaults.
						if (tmpRowKe.IsKnitRow && (actBorderTreatment == BorderTreatment.TransitionCoarseToFine))
						{
							tmpRow.designColor = additionalDesignColorForInsertedRows;
							tmpRow.ycDefinitionColor = additionalYcDefColorForInsertedRows;
						}

						retVal.rows.Add(tmpRow);
					}
				}
			}

			// The downward pass mirrors the upward one, with target rising from the row after the
			// actual pattern row.
			searchEnd = false;
			target = actRowInPattern.RowIndex + 1;
			for (int i = actRowKeIndex + 1; i < actKeState.NrOfRows && !searchEnd; i++)
			{
				RowInfo tmpRow = new RowInfo();
				tmpRow.rowIndexKe = i;

				IRowData tmpRowKe = actKeState.GetRowByIndex(i);

				CustomMetaDataItem item = tmpRowKe.MetaData.GetCustomMetaData("MatchingRowInfo");

				if (item != null)
				{
					if ((SymbolId)item.Value == SymbolId.MatchingAdditionalRows)
					{
						bool addAdditionalRow = false;

						while (target < State.NrOfRows && !addAdditionalRow && !searchEnd)
						{
							IRowData tmpRowInPattern = State.GetRowByIndex(target);

							// In this direction a kind mismatch is not skipped outright. It ends
							// the search when any needle in the span has a non-empty action;
							// otherwise the row is still judged by the branch below.
							if (tmpRowInPattern.IsKnitRow != tmpRowKe.IsKnitRow)
							{
								NeedleActionId[] actNeedleActionFront;
								tmpRowInPattern.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out actNeedleActionFront);

								NeedleActionId[] actNeedleActionRear;
								tmpRowInPattern.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out actNeedleActionRear);

								sbyte? rackingRearValue = tmpRowInPattern.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value;
								sbyte actRackingRearValue = rackingRearValue ?? 0;

								for (int k = spanInPattern.Start; k < spanInPattern.Start + spanInPattern.Count; k++)
								{
									if (!NeedleActionIdExtensionInData.IsEmptyOrNANot(actNeedleActionFront[k])
										|| !NeedleActionIdExtensionInData.IsEmptyOrNANot(actNeedleActionRear[k - actRackingRearValue]))
									{
										searchEnd = true;
										break;
									}
								}
							}

							if (tmpRowKe.IsKnitRow)
							{
								Key16[] colorToCheck;
								tmpRowInPattern.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out colorToCheck);

								Key16[] ycDefinitionColors;
								tmpRowInPattern.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).TryGetInternalBuffer(out ycDefinitionColors);

								for (int j = spanInPattern.Start; j < spanInPattern.Start + spanInPattern.Count; j++)
								{
									if (colorToCheck[j].Key != Key16.Empty.Key)
									{
										// find this ranges
										List<BorderRangeInfo> atPositions = borderRanges.Where(borderRange => borderRange.originalRowId == tmpRowInPattern.RowId
											&& (
												(borderRange.isLeft && (borderRange.FirstLastPositionAfterFeedCorrection < spanInPattern.Start + spanInPattern.Count)
												 && (borderRange.PatternSpan.Start + borderRange.PatternSpan.Count > spanInPattern.Start))
												||
												(!borderRange.isLeft && (borderRange.FirstLastPositionAfterFeedCorrection >= spanInPattern.Start)
												 && (borderRange.PatternSpan.Start < spanInPattern.Start + spanInPattern.Count))))
											.ToList();

										if (!atPositions.Any())
										{
											break;
										}

										if (atPositions.Any(borderRange => borderRange.ycDefinitionColor.Key == actYcDefColor.Key))
										{
											searchEnd = true; 
											break;
										}

										if (atPositions.All(borderRange => borderRange.isMultigauge))
										{
											break;
										}

										addAdditionalRow = true;
										tmpRow.rowInPattern = tmpRowInPattern;
										tmpRow.designColor = colorToCheck[j];
										tmpRow.ycDefinitionColor = ycDefinitionColors[j];
										tmpRow.isInsertedRow = false;

										retVal.rows.Add(tmpRow);

										foreach (BorderRangeInfo borderRange in atPositions)
										{
											if (borderRange.isLeft && (borderRange.FirstLastPositionAfterFeedCorrection > spanInPattern.Start))
											{
												borderRange.additionalPosForTransition += borderRange.FirstLastPositionAfterFeedCorrection - spanInPattern.Start;
											}
											else if ((!borderRange.isLeft) && (borderRange.FirstLastPositionAfterFeedCorrection < (spanInPattern.Start + spanInPattern.Count - 1)))
											{
												borderRange.additionalPosForTransition += spanInPattern.Start + spanInPattern.Count - 1 - borderRange.FirstLastPositionAfterFeedCorrection;
											}
										}

										break;
									}
								}
							}
							else
							{
								sbyte? rackingRearValue = tmpRowInPattern.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value;
								sbyte actRackingRearValue = rackingRearValue ?? 0;

								rackingRearValue = tmpRowKe.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value;
								int? rackingRearValueState = (sbyte?)rackingRearValue;

								// Equal racking accepts the row with empty colors; otherwise,
								// active needles in the span end the search.
								if (rackingRearValueState == actRackingRearValue) // only right offset for Rack
								{
									addAdditionalRow = true;
									tmpRow.rowInPattern = tmpRowInPattern;
									tmpRow.designColor = Key16.Empty;
									tmpRow.ycDefinitionColor = Key16.Empty;
									tmpRow.isInsertedRow = false;

									retVal.rows.Add(tmpRow);
								}
								else
								{
									NeedleActionId[] actNeedleActionFront;
									tmpRowInPattern.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out actNeedleActionFront);

									NeedleActionId[] actNeedleActionRear;
									tmpRowInPattern.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out actNeedleActionRear);

									for (int k = spanInPattern.Start; k < spanInPattern.Start + spanInPattern.Count; k++)
									{
										if (!NeedleActionIdExtensionInData.IsEmptyOrNANot(actNeedleActionFront[k])
											|| !NeedleActionIdExtensionInData.IsEmptyOrNANot(actNeedleActionRear[k - actRackingRearValue]))
										{
											searchEnd = true;
											break;
										}
									}
								}
							}

							target++;
						}
					}
					else if ((SymbolId)item.Value == SymbolId.MatchingYarnAndFixRows)
					{
						if (target >= State.NrOfRows)
						{
							errorCode = ErrorCode.WeftYarnAndWeftFixRowsProblem;
							return null;
						}

						LockInstructionKind? lockRearrK = State.GetRowByIndex(target).GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).LockInstruction;
						// Mirrors the upward check: a pattern row marked BeforeFix rejects the
						// insertion.
						if (lockRearrK == LockInstructionKind.BeforeFix)
						{
							errorCode = ErrorCode.WeftYarnAndWeftFixRowsProblem;
							return null;
						}

						tmpRow.rowInPattern = State.InsertRows(target, 1, false, false, false).First();
						tmpRow.isInsertedRow = true;

						insertedRows.Add(tmpRow.rowInPattern);

						// After the insertion, the row the new row takes its data from sits at
						// target + 1.
						IRowData afterRow = State.GetRowByIndex(target + 1);
						tmpRow.rowInPattern.Set(NeedleDataKind.SourceRow, afterRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).PhxClone());
						tmpRow.rowInPattern.Set(NeedleDataKind.SourceNeedle, afterRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).PhxClone());
						tmpRow.rowInPattern.Set(NeedleDataKind.Sequence, afterRow.GetOrDefault<INeedleDataBase>(NeedleDataKind.Sequence).PhxClone());
						sharedMethods.CopyOutsideFormInformation(afterRow, tmpRow.rowInPattern, false);

						if (tmpRowKe.IsKnitRow && (actBorderTreatment == BorderTreatment.TransitionCoarseToFine))
						{
							tmpRow.designColor = additionalDesignColorForInsertedRows;
							tmpRow.ycDefinitionColor = additionalYcDefColorForInsertedRows;
						}

						// Moves target past the inserted row, so the next state row continues from
						// the row at target + 1.
						target++;

						retVal.rows.Add(tmpRow);
					}
				}
			}

			// sort rows
			retVal.rows.Sort(delegate (RowInfo a, RowInfo b)
			{
				return a.rowIndexKe - b.rowIndexKe;
			});

			return retVal;
		}
	}
}
