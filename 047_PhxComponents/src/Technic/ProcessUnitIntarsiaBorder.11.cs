/*
 * Removes and computes the automatic KE transitions at multigauge borders, working on the cached
 * rows in patternDataByRowIndex and on the writeable row data in base.State.
 * DeleteTransitionFineToCoarse starts at one row and walks its neighbours. On non-knit rows it
 * clears the needles keyed to keTransitionFineToCoarse, turns their deliver actions back into
 * stitches, and queues rows left empty in rowsToDelete. CalculateTransitionsCoarseToFine scans the
 * rows after each multigauge knit span to find which needles are next knitted by a single-gauge
 * colour. It collects those needles as merged Transition spans and attaches them to the row's
 * multigauge entries in borderRanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic;

/// <summary>
/// This technic extends a pattern to the given width
/// </summary>
public partial class ProcessUnitIntarsiaBorder : ProcessUnitTechnicBase, IProcessUnitIntarsiaBorder
{
	#region Delete Transitions from Fine to Coarse
	/// <summary>
	/// Deletes the automatic transition cycle from fine to coarse
	/// </summary>
	/// <param name="rowId">the ID of the start row</param>
	/// <param name="isSearchDown">start the search in the direction of the selection</param>
	/// <param name="checkFromPos">begin index in the rows checked</param>
	/// <param name="checkCnt">count of needles checked</param>
	/// <param name="deletedPositions">Positions of the deleted KE transitions</param>
	/// <param name="currentRowIndex">the row index of the starting point</param>
	/// <param name="minChangedRowIndex">the index of the first changed line</param>
	private void DeleteTransitionFineToCoarse(uint rowId, bool isSearchDown, int checkFromPos, int checkCnt, out bool[] deletedPositions, out int currentRowIndex, ref int minChangedRowIndex)
	{
		// The out values are set before any early return, so callers get -1 and an all-false array
		// when nothing is deleted; deletedPositions is indexed relative to checkFromPos.
		currentRowIndex = -1;
		deletedPositions = new bool[checkCnt];
		if (this.keTransitionFineToCoarse == null)
		{
			return;
		}
		bool flag = false;
		int num;
		// Linear search for the array position of rowId; after the break, num holds that position
		// and is reused as the walking index.
		for (num = 0; num < this.patternDataByRowIndex.Length; num++)
		{
			if (this.patternDataByRowIndex[num].rowId == rowId)
			{
				flag = true;
				break;
			}
		}
		if (!flag)
		{
			return;
		}
		// This is the row's RowIndex in the state, which is kept apart from num, the position
		// inside patternDataByRowIndex.
		currentRowIndex = base.State.GetRowByUid(rowId).RowIndex;
		// The walk starts at the neighbour, so the start row itself is never changed; searching
		// down means decreasing array positions.
		num = (isSearchDown ? (num - 1) : (num + 1));
		while (num >= 0 && num < this.patternDataByRowIndex.Length)
		{
			// The writeable needle arrays are copies of a sort, and changes only reach the row
			// through the rowByUid.Set calls below.
			Phx.Components.Data.PatternData.State.IRowData rowByUid = base.State.GetRowByUid(this.patternDataByRowIndex[num].rowId);
			Phx.Components.Data.PatternData.State.INeedleDataNeedleActionFrontRw needleDataNeedleActionFrontRw = rowByUid.GetOrDefault<Phx.Components.Data.PatternData.State.INeedleDataNeedleActionFront>(Phx.Components.Data.PatternData.State.NeedleDataKind.NeedleActionFront).GetWriteable();
			Phx.Components.Data.PatternData.State.INeedleDataNeedleActionRearRw needleDataNeedleActionRearRw = rowByUid.GetOrDefault<Phx.Components.Data.PatternData.State.INeedleDataNeedleActionRear>(Phx.Components.Data.PatternData.State.NeedleDataKind.NeedleActionRear).GetWriteable();
			Phx.Components.Data.PatternData.State.INeedleDataKeKeyRw needleDataKeKeyRw = rowByUid.GetOrDefault<Phx.Components.Data.PatternData.State.INeedleDataKeKey>(Phx.Components.Data.PatternData.State.NeedleDataKind.KeKey).GetWriteable();
			// The rear racking offset defaults to 0 when the row has none; front needle i pairs
			// with rear needle i - value.
			sbyte value = rowByUid.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataRackingRearValue>(Phx.Components.Data.PatternData.State.ControlDataKind.RackingRearValue).Value.GetValueOrDefault();
			bool flag2 = false;
			bool flag3 = false;
			if (!this.patternDataByRowIndex[num].isKnitRow)
			{
				for (int i = checkFromPos; i < checkFromPos + checkCnt; i++)
				{
					// Entries of the transition module are recognised only by their KE key
					// matching the module key.
					if (this.patternDataByRowIndex[num].ndKeKey[i].Key == this.keTransitionFineToCoarse.Module.Key.Key)
					{
						// Example: with value 2, a deliver on front needle 10 turns front 10 and
						// rear 8 into Stitch; a partner needle outside 0..NrOfNeedles-1 is
						// skipped.
						if (Phx.Components.Data.PatternData.State.ExtensionClassNeedleActionId.IsDeliver(this.patternDataByRowIndex[num].ndNaFront[i]))
						{
							flag2 = true;
							needleDataNeedleActionFrontRw[i] = Phx.Components.Data.PatternData.State.NeedleActionId.Stitch;
							if (i - value >= 0 && i - value < base.State.NrOfNeedles)
							{
								needleDataNeedleActionRearRw[i - value] = Phx.Components.Data.PatternData.State.NeedleActionId.Stitch;
							}
						}
						else if (Phx.Components.Data.PatternData.State.ExtensionClassNeedleActionId.IsDeliver(this.patternDataByRowIndex[num].ndNaRear[i]))
						{
							flag2 = true;
							needleDataNeedleActionRearRw[i] = Phx.Components.Data.PatternData.State.NeedleActionId.Stitch;
							// Mirrored case: a rear deliver on needle 10 with value 2 pairs front
							// needle 12.
							if (i + value >= 0 && i + value < base.State.NrOfNeedles)
							{
								needleDataNeedleActionFrontRw[i + value] = Phx.Components.Data.PatternData.State.NeedleActionId.Stitch;
							}
						}
						// The key is cleared and the position reported even when neither side
						// delivers.
						needleDataKeKeyRw[i] = Phx.Components.Data.KeKey16.Empty;
						flag3 = true;
						deletedPositions[i - checkFromPos] = true;
						// minChangedRowIndex receives the array position num, not a state
						// RowIndex.
						minChangedRowIndex = Math.Min(minChangedRowIndex, num);
					}
				}
				// Actions are written back only if a deliver was converted, keys only if a key was
				// cleared.
				if (flag2)
				{
					rowByUid.Set(Phx.Components.Data.PatternData.State.NeedleDataKind.NeedleActionFront, needleDataNeedleActionFrontRw);
					rowByUid.Set(Phx.Components.Data.PatternData.State.NeedleDataKind.NeedleActionRear, needleDataNeedleActionRearRw);
				}
				if (flag3)
				{
					rowByUid.Set(Phx.Components.Data.PatternData.State.NeedleDataKind.KeKey, needleDataKeKeyRw);
					// A row with no key left and only empty, NANot or NOPU actions on both beds is
					// collected in rowsToDelete rather than removed here.
					if (needleDataKeKeyRw.All((Phx.Components.Data.KeKey16 keKey) => keKey.Key == 0) && needleDataNeedleActionFrontRw.All((Phx.Components.Data.PatternData.State.NeedleActionId na) => Phx.Components.Data.PatternData.State.NeedleActionIdExtensionInData.IsEmptyOrNANot(na) || na == Phx.Components.Data.PatternData.State.NeedleActionId.NOPU) && needleDataNeedleActionRearRw.All((Phx.Components.Data.PatternData.State.NeedleActionId na) => Phx.Components.Data.PatternData.State.NeedleActionIdExtensionInData.IsEmptyOrNANot(na) || na == Phx.Components.Data.PatternData.State.NeedleActionId.NOPU))
					{
						this.rowsToDelete.Add(rowByUid);
					}
				}
			}
			else if (this.patternDataByRowIndex[num].ndCiFront.Skip(checkFromPos).Take(checkCnt).Any((Phx.Components.Data.Key16 ci) => ci.Key != 0))
			{
				// A knit row with any non-zero front colour index in the checked needles ends the
				// walk; knit rows without colour there are passed over.
				break;
			}
			num = (isSearchDown ? (num - 1) : (num + 1));
		}
	}
	#endregion

	#region Convert Automatic Transitions from Coarse to Fine
	/// <summary>
	/// We mark the last ranges we changed
	/// We are searching in Coarse Rows, if there isn't ranges in knitrows, wich needs automatic bottom transitions Coarse -> Fine
	/// Work with this ranges and delete ranges, which are not in the selection
	/// </summary>
	private void CalculateTransitionsCoarseToFine()
	{
		// Only knit rows that contain at least one multigauge span unit are processed.
		for (int i = 0; i < this.patternDataByRowIndex.Length; i++)
		{
			SortRowsPatternData actRowData = this.patternDataByRowIndex[i];
			if (actRowData.isKnitRow && !actRowData.patternSpanUnits.All((PatternSpanUnit patternSpan) => !patternSpan.IsMultigauge))
			{
				foreach (PatternSpanUnit patternSpanUnit in actRowData.patternSpanUnits)
				{
					if (patternSpanUnit.IsMultigauge)
					{
						// list gathers the transitions for this unit, and array marks which
						// needles of its span are already resolved.
						List<ProcessUnitIntarsiaBorder.Transition> list = new List<ProcessUnitIntarsiaBorder.Transition>();
						bool[] array = new bool[patternSpanUnit.Span.Count];
						// Rows after i are scanned in order, so the first row to reach a needle
						// decides it.
						for (int j = i + 1; j < this.patternDataByRowIndex.Length; j++)
						{
							SortRowsPatternData sortRowsPatternData = this.patternDataByRowIndex[j];
							for (int k = patternSpanUnit.Span.Start; k < patternSpanUnit.Span.Start + patternSpanUnit.Span.Count; k++)
							{
								// A NOPU front action resolves the needle even in a non-knit row,
								// so no transition is made there.
								if (sortRowsPatternData.ndNaFront[k] == Phx.Components.Data.PatternData.State.NeedleActionId.NOPU)
								{
									array[k - patternSpanUnit.Span.Start] = true;
								}
							}
							if (sortRowsPatternData.isKnitRow)
							{
								foreach (PatternSpanUnit patternSpanUnit2 in sortRowsPatternData.patternSpanUnits)
								{
									// Overlap test on half-open spans [Start, Start + Count).
									if (patternSpanUnit2.Span.Start < patternSpanUnit.Span.Start + patternSpanUnit.Span.Count && patternSpanUnit2.Span.Start + patternSpanUnit2.Span.Count > patternSpanUnit.Span.Start)
									{
										// Example: unit [10,6] covers 10..15 and unit2 [13,8]
										// covers 13..20, giving num = 13, num2 = min(16,21) - 13 =
										// 3, num3 = 3, so positions 3..5 are walked.
										int num = Math.Max(patternSpanUnit.Span.Start, patternSpanUnit2.Span.Start);
										int num2 = Math.Min(patternSpanUnit.Span.Start + patternSpanUnit.Span.Count, patternSpanUnit2.Span.Start + patternSpanUnit2.Span.Count) - 1 - num + 1;
										int num3 = num - patternSpanUnit.Span.Start;
										int num4 = num3;
										int num5 = -1;
										ProcessUnitIntarsiaBorder.Transition actTransition = null;
										while (num4 < num3 + num2)
										{
											// Overlaps with multigauge follow-up units only mark
											// needles resolved and create no transition.
											if (!patternSpanUnit2.IsMultigauge)
											{
												if (!array[num4])
												{
													// A new run starts at the first free needle or after
													// a gap or colour change; otherwise the current run
													// grows by one.
													if (num5 == -1 || actTransition == null || actTransition.transitionYcDefColor.Key != patternSpanUnit2.YcDefinitionColor.Key)
													{
														num5 = patternSpanUnit.Span.Start + num4;
														actTransition = new ProcessUnitIntarsiaBorder.Transition(patternSpanUnit2.DesignColor, patternSpanUnit2.YcDefinitionColor, new Phx.Components.Data.PhxSpan<int>(num5, 1));
													}
													else
													{
														actTransition.transitionSpan.Count++;
													}
												}
												else
												{
													// A needle that is already resolved closes the open
													// run.
													if (num5 != -1 && actTransition != null)
													{
														int actStart = actTransition.transitionSpan.Start;
														int actCount = actTransition.transitionSpan.Count;
														// The closed run is merged with earlier same-colour
														// transitions that touch it on either side. Example:
														// a run [5,3] (5..7) and a listed [8,2] (8..9) give
														// start 5, end max(7, 9) = 9, so the result is [5,5]
														// and [8,2] is removed.
														List<ProcessUnitIntarsiaBorder.Transition> list2 = (from transition in list
														where transition.transitionYcDefColor.Key == actTransition.transitionYcDefColor.Key && (transition.transitionSpan.Start == actStart + actCount || transition.transitionSpan.Start + transition.transitionSpan.Count == actStart)
														select transition).ToList<ProcessUnitIntarsiaBorder.Transition>();
														if (list2.Any<ProcessUnitIntarsiaBorder.Transition>())
														{
															int num6 = Math.Min(actStart, list2.Min((ProcessUnitIntarsiaBorder.Transition transition) => transition.transitionSpan.Start));
															int num7 = Math.Max(actStart + actCount - 1, list2.Max((ProcessUnitIntarsiaBorder.Transition transition) => transition.transitionSpan.Start + transition.transitionSpan.Count) - 1);
															using (List<ProcessUnitIntarsiaBorder.Transition>.Enumerator enumerator3 = list2.GetEnumerator())
															{
																while (enumerator3.MoveNext())
																{
																	ProcessUnitIntarsiaBorder.Transition item = enumerator3.Current;
																	list.Remove(item);
																}
															}
															actTransition.transitionSpan.Start = num6;
															actTransition.transitionSpan.Count = num7 - num6 + 1;
														}
														list.Add(actTransition);
													}
													// Resetting num5 forces the next free needle to
													// start a fresh run.
													num5 = -1;
												}
											}
											// Every walked needle is marked resolved, whether or
											// not it joined a transition, so later rows cannot
											// claim it.
											array[num4++] = true;
										}
										// A run still open at the end of the overlap is closed and
										// merged the same way.
										if (num5 != -1 && actTransition != null)
										{
											int actStart = actTransition.transitionSpan.Start;
											int actCount = actTransition.transitionSpan.Count;
											List<ProcessUnitIntarsiaBorder.Transition> list3 = (from transition in list
											where transition.transitionYcDefColor.Key == actTransition.transitionYcDefColor.Key && (transition.transitionSpan.Start == actStart + actCount || transition.transitionSpan.Start + transition.transitionSpan.Count == actStart)
											select transition).ToList<ProcessUnitIntarsiaBorder.Transition>();
											if (list3.Any<ProcessUnitIntarsiaBorder.Transition>())
											{
												int num8 = Math.Min(actStart, list3.Min((ProcessUnitIntarsiaBorder.Transition transition) => transition.transitionSpan.Start));
												int num9 = Math.Max(actStart + actCount - 1, list3.Max((ProcessUnitIntarsiaBorder.Transition transition) => transition.transitionSpan.Start + transition.transitionSpan.Count) - 1);
												using (List<ProcessUnitIntarsiaBorder.Transition>.Enumerator enumerator3 = list3.GetEnumerator())
												{
													while (enumerator3.MoveNext())
													{
														ProcessUnitIntarsiaBorder.Transition item2 = enumerator3.Current;
														list.Remove(item2);
													}
												}
												actTransition.transitionSpan.Start = num8;
												actTransition.transitionSpan.Count = num9 - num8 + 1;
											}
											list.Add(actTransition);
										}
									}
								}
								// The scan stops once every needle of the multigauge span is
								// resolved.
								if (array.All((bool entry) => entry))
								{
									break;
								}
							}
						}
						foreach (ProcessUnitIntarsiaBorder.Transition transition2 in list)
						{
							ProcessUnitIntarsiaBorder.BorderRangeInfo borderRangeInfo = (from br in this.borderRanges
							where br.isMultigauge && !br.isLeft && br.originalRowId == actRowData.rowId
							select br).FirstOrDefault<ProcessUnitIntarsiaBorder.BorderRangeInfo>();
							// The right-side multigauge range is kept when its PatternSpan or
							// ModifiedSpan exclusive end equals the transition's end. Otherwise
							// the left range is used if one exists, and the right range stays when
							// there is no left one.
							if (borderRangeInfo == null || (borderRangeInfo.PatternSpan.Start + borderRangeInfo.PatternSpan.Count != transition2.transitionSpan.Start + transition2.transitionSpan.Count && borderRangeInfo.ModifiedSpan.Start + borderRangeInfo.ModifiedSpan.Count != transition2.transitionSpan.Start + transition2.transitionSpan.Count))
							{
								ProcessUnitIntarsiaBorder.BorderRangeInfo borderRangeInfo2 = (from br in this.borderRanges
								where br.isMultigauge && br.isLeft && br.originalRowId == actRowData.rowId
								select br).FirstOrDefault<ProcessUnitIntarsiaBorder.BorderRangeInfo>();
								if (borderRangeInfo2 != null)
								{
									borderRangeInfo = borderRangeInfo2;
								}
							}
							// A transition is dropped when the row has no multigauge border range.
							if (borderRangeInfo != null)
							{
								borderRangeInfo.feedTransitionsCoarseToFine.Add(transition2);
							}
						}
					}
				}
			}
		}
	}
	#endregion
}
