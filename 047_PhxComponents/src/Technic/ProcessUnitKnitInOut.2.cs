/*
 * Inserts knit-out rows, knit-in rows and knots into the pattern state wherever a yarn-carrier
 * color field starts or ends, and then reports the problems it collected. It first builds
 * ycFields: for each main yarn-carrier color, a list of fields of contiguous knit rows, each with
 * begin and end colors, border flags and a protection-row mark. Knit-out entries for each side are
 * then sorted, checked and inserted, and needle allocation is recalculated. Knit-in entries
 * follow, with shift values derived from per-visual-row counts and from knit-out rows already
 * inserted. Knots, warnings, cleanup and a last allocation run close the pass, and the phases
 * share state such as abort, shiftValue, rowsInTile and changedRows.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Phx.Components.Technic.Messages;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitKnitInOut : ProcessUnitTechnicBase, IProcessUnitKnitInOut
    {                          
		/// <summary>
		/// Each phase reads fields left by the earlier ones. An abort set during any SetKnitRow or
		/// SetKnitRowKW call returns at once, so the knot, warning and cleanup phases are then
		/// skipped.
		/// </summary>
		public void Start(int firstRowIndex, int lastRowIndex)
        {
            tableColorParameter = PatternProject.TableColorParameter;
			tableYc = Order.TableYc;
			tableYci = PatternProject.TableYci;

			// The inserter is switched to technic mode and relative racking before any insertion
			// below uses it.
			keInsert = DependencyInjectionFactory.GetInstance<IKEInsert>();
			keInsert.IsTechnicMode = true;
            keInsert.IsRelativeRacking = true;
			matcher = DependencyInjectionFactory.GetInstance<IKEMatching>();
			sharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
			// The helper is bound to the same State that is being modified, so its direction and
			// row queries see the inserted rows.
			sharedMethods.State = State;
			allocCalc = DependencyInjectionFactory.GetInstance<INeedleAllocationCalculator>();
			mcAttrib = MachineData.Attrib;
			patternProjectData = State.PatternProject;
			tablePlatingColors = PatternProject.TablePlatingColor;
			tableMultiSystemColors = PatternProject.TableMultiSystemColor;

            overrunCalculator = DependencyInjectionFactory.GetInstance<IProcessUnitOverrunCalculator>();
			// Init receives the state before Initialize is called, and the two calls keep that
			// order.
			overrunCalculator.Init(State);
			overrunCalculator.Initialize();

			collectedRowData = DependencyInjectionFactory.GetInstance<ICollectedRowData>();
			collectedRowData.Initialize(State, SinglePattern);

			savedRefRow = State.CreateUnattachedRow();

			// These two tables are the lookups for the multi-system color mapping in the field
			// scan below.
			var tableFpmYc = PatternProject.TableMultiSystemColor;
			var tableYcFpm = Order.TableMultiSystemYarnCarrier;
			// The metadata entry must exist and must hold this exact dictionary type, otherwise
			// the member access or the cast throws.
			basePosDict = (Dictionary<Key16, TrackAssignmentMetaData>)State.MetaData.GetCustomMetaData("YcTrackAssignment").Value;

			// This runs on the rows before anything is inserted, and it is run again on the
			// modified rows before the knot phase.
			GetRangesWithoutIntarsiaBinding(State.Rows.ToArray());

			// calculate normal needle allocation
			allocCalc.Calculate(State, mcAttrib.NeedleBed.Count > 2, mcAttrib.NeedleBed.IsAdditionalBedDivisible, false, 0, State.NrOfRows - 1);
			// The flag is cleared for this run, and every insertion loop below checks it after
			// each call.
			abort = false;

			// For each main yarn-carrier color, this holds the first and the last row in which a
			// protection-row module was found.
			Dictionary<ushort, RowRange> protectionRowsDict = new Dictionary<ushort, RowRange>();

			foreach (IRowData row in State.Rows)
			{
				if (row.IsKnitRow)
				{
					List<YcRangeInfo> ycColorRanges = null;
					var rowInfo = row.MetaData.GetCustomMetaData("YcColorRanges");
					if (rowInfo != null)
					{
						ycColorRanges = (List<YcRangeInfo>)rowInfo.Value;
					}

					// A knit row without color ranges adds nothing here, so it leaves a gap that
					// the visual-row check further down turns into a field break.
					if (ycColorRanges != null && ycColorRanges.Count != 0)
					{
						// get info for yc field inside or enclosing row
						// we need the beginningRow for both the start and the end of the field, but the end row for the segments inside (value on the corresponding side)
						
						List<PhxSpan<int>> insideShapeSpans = row.GetInsideShapeSpans().ToList();
						var carriageControlData = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
						// The carriage direction decides which edge of a span counts as the
						// field's start and which counts as its end.
						bool leftToRight = sharedMethods.IsDirectionLeftToRight(carriageControlData.CarriageDirectionInstruction);
						
						// calculate yarn color fields
						foreach (YcRangeInfo yarnColor in ycColorRanges)
						{
							// protection
							bool isProtectionRow = false;
							if (Configuration.UseProtectionRow)
							{
								// Protection detection needs the configuration switch and at least
								// one protection color key that is not zero.
								if ((Configuration.ProtectionRowColorKey.Key != 0) || (Configuration.ProtectionRowColor2Key.Key != 0))
								{
									if (ycColorRanges?.Count > 0)
									{
										row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.AbsolutePosition).TryGetInternalBuffer(out var abspos);
										// Only the first two color ranges of the row are examined,
										// and only those whose main color matches the range being
										// processed. The module registered at the range's first
										// needle decides whether this is a protection row.
										for (int yci = 0; yci < Math.Min(ycColorRanges.Count, 2); yci++)
										{
											YcRangeInfo releventYc = ycColorRanges[yci];
											int ge = releventYc.Span.Start;
											if (releventYc.SingleMainYcColor == yarnColor.SingleMainYcColor && abspos[ge].Key != KeKey16.Empty.Key)
											{
												IRegionizedModuleData module = PatternProject.ModuleCollection.GetRegionizedModule(abspos[ge]);
												// protection row
												if (module != null)
												{
													if (module.ModuleSubType == ModuleSubTypes.ProtectionRow_Machine || module.ModuleSubType == ModuleSubTypes.ProtectionRow_Pattern)
													{
														// The first hit sets rowBegin and every later hit
														// moves rowEnd, so the range runs from the first to
														// the last protection row of that color.
														if (protectionRowsDict.ContainsKey(releventYc.SingleMainYcColor) == false)
														{
															RowRange rowRange = new RowRange();
															rowRange.rowBegin = row;
															protectionRowsDict[releventYc.SingleMainYcColor] = rowRange;
														}
														isProtectionRow = true;
														protectionRowsDict[releventYc.SingleMainYcColor].rowEnd = row;
													}
												}
											}
										}
									}
								}
							}

							// The first time a color is seen, its list is created with one field
							// that starts on this row.
							if (ycFields.ContainsKey(yarnColor.SingleMainYcColor) == false)
							{
								ycFields[yarnColor.SingleMainYcColor] = new List<YcField>();
								YcField colorField = new YcField
								{
									rowBegin = row,
									designColorAtBegin = yarnColor.UsedColors.First().DesignColor,
									ycColorAtBegin = yarnColor.UsedColors.First().YcDefinitionColor,
									fpmColorAtBegin = yarnColor.UsedColors.First().SingleDesignColor
								};
								ycFields[yarnColor.SingleMainYcColor].Add(colorField);
							}
							// check if YC was zero in between changing to the start of the field, then a knot at the beginning is needed -> new field
							else if (row.VisualRowNumber - ycFields[yarnColor.SingleMainYcColor].Last().rowEnd.VisualRowNumber > 1)
							{
								// new field
								YcField colorField = new YcField
								{
									rowBegin = row,
									designColorAtBegin = yarnColor.UsedColors.First().DesignColor,
									ycColorAtBegin = yarnColor.UsedColors.First().YcDefinitionColor,
									fpmColorAtBegin = yarnColor.UsedColors.First().SingleDesignColor
								};
								ycFields[yarnColor.SingleMainYcColor].Add(colorField);
							}

							// The end data is overwritten on every row, so once the loop finishes
							// the field ends on the last row in which the color appeared.
							var colorField0 = ycFields[yarnColor.SingleMainYcColor].Last();
							colorField0.rowEnd = row;
							colorField0.designColorAtEnd = yarnColor.UsedColors.First().DesignColor;
							colorField0.ycColorAtEnd = yarnColor.UsedColors.First().YcDefinitionColor;
							colorField0.fpmColorAtEnd = yarnColor.UsedColors.First().SingleDesignColor;

							//Set area for protection row
							if (isProtectionRow && colorField0.rowBegin.RowIndex == row.RowIndex)
							{
								var protectionRows = protectionRowsDict[yarnColor.SingleMainYcColor];
								if (row.RowIndex >= protectionRows.rowBegin.RowIndex && row.RowIndex <= protectionRows.rowEnd.RowIndex)
								{
									colorField0.isProtectionRow = true;
								}
							}

							// The keys are captured here because the mapping below overwrites
							// designColorAtBegin and designColorAtEnd.
							Key16 designColor = (Key16)colorField0.designColorAtBegin;
							Key16 designColor1 = (Key16)colorField0.designColorAtEnd;


							// The carrier keys and the design color keys are parallel arrays.
							// Example: carriers [A,B], design colors [X,Y] and main color B give
							// index 1, so the begin color becomes Y and the carrier becomes B. If
							// no key matches, both values stay unchanged.
							if (designColor.GetTableColorType() == TableColorTypes.MultiSystemColor)
							{
								var ycColors = tableYcFpm[(Key16)colorField0.ycColorAtBegin].NonZeroYcOrPlatingYcColorKeys.ToArray();
								var fpmColors = tableFpmYc[(Key16)colorField0.designColorAtBegin].ColorKeys.ToArray();
								// The loop is bounded by the carrier list, so the design color
								// list needs at least as many entries.
								for (int fpm = 0; fpm < ycColors.Length; fpm++)
								{
									if (ycColors[fpm].Key == yarnColor.SingleMainYcColor)
									{
										colorField0.designColorAtBegin = fpmColors[fpm].Key;
										colorField0.ycColorAtBegin = yarnColor.SingleMainYcColor;
										break;
									}
								}
							}

							if (designColor1.GetTableColorType() == TableColorTypes.MultiSystemColor)
							{
								var ycColors = tableYcFpm[(Key16)colorField0.ycColorAtEnd].NonZeroYcOrPlatingYcColorKeys.ToArray();
								var fpmColors = tableFpmYc[(Key16)colorField0.designColorAtEnd].ColorKeys.ToArray();
								for (int fpm = 0; fpm < ycColors.Length; fpm++)
								{
									if (ycColors[fpm].Key == yarnColor.SingleMainYcColor)
									{
										colorField0.designColorAtEnd = fpmColors[fpm].Key;
										colorField0.ycColorAtEnd = yarnColor.SingleMainYcColor;
										break;
									}
								}
							}

							// When there are inside spans, endsOnBorder is reset and rebuilt by OR
							// over the spans. With no spans, the value from an earlier row is
							// kept.
							if (insideShapeSpans.Count > 0)
							{
								colorField0.endsOnBorder = false;
							}

							foreach (PhxSpan<int> span in insideShapeSpans)
							{
								// beginsOnBorder is only evaluated on the field's first row.
								// Left-to-right compares start edges; right-to-left compares end
								// edges. Example: a span with Start 10 and Count 10 ends at 20, so
								// a right-to-left yarn span ending at 20 begins on the border.
								if (ReferenceEquals(colorField0.rowBegin, row))
								{
									if (leftToRight == true)
									{
										if (span.Start == yarnColor.Span.Start)
										{
											colorField0.beginsOnBorder = true;
										}
									}
									else
									{
										if (span.Start + span.Count == yarnColor.Span.Start + yarnColor.Span.Count)
										{
											colorField0.beginsOnBorder = true;
										}
									}
								}

								if (leftToRight == true)
								{
									// endsOnBorder is true for this row if any inside-shape span
									// in the list matches.
									colorField0.endsOnBorder |= (bool)(span.Start + span.Count == yarnColor.Span.Start + yarnColor.Span.Count);
								}
								else
								{
									colorField0.endsOnBorder |= (bool)(span.Start == (yarnColor.Span.Start));
								}
							}
						}
					}
				}
			}

			// The visual row ranges are refreshed before the knit-out data is gathered.
			visualRowRanges = State.GetVisualRowRanges(0, State.NrOfRows - 1);

			GetDataForKnitOutRows();

			// The tile loops below group only consecutive entries that share a reference visual
			// row, so the order set by this sort decides which entries form one tile.
			knitOutInsertInfosLeft.Sort(new RangeComparer(true));
			CheckKnitOutYcKollisions(knitOutInsertInfosLeft);
			CheckKnitOutReferenceRows(knitOutInsertInfosLeft);

			// Starting at -1 makes the first entry count as a new visual row.
			int visualRowIndex = -1;
			if (State.IsStateKw)
			{
				// Each pass gathers the run of entries with the same reference visual row into
				// rowsInTile, which SetKnitRowKW processes as one tile. The index then skips the
				// rest of the run. Example: visual rows [5,5,7] give a tile of two, then i becomes
				// 1, and the loop increment moves it to 2.
				for (int i = 0; i < knitOutInsertInfosLeft.Count; i++)
				{
					rowsInTile.Clear();
					for (int j = i; j < knitOutInsertInfosLeft.Count; j++)
					{
						if (knitOutInsertInfosLeft[i].refRow.VisualRowNumber != knitOutInsertInfosLeft[j].refRow.VisualRowNumber)
						{
							break;
						}
						rowsInTile.Add(knitOutInsertInfosLeft[j]);
					}

					SetKnitRowKW(AttribSide.LeftSide);
					if (abort)
					{
						return;
					}
					i += rowsInTile.Count - 1;
				}
			}
			else
			{
				// now do the insertion
				foreach (var knitInsert in knitOutInsertInfosLeft)
				{
					// shiftValue is shared with SetKnitRow. It restarts at zero for each new
					// reference visual row, so later entries in the same row continue from
					// whatever value the previous call left.
					if (knitInsert.refRow.VisualRowNumber != visualRowIndex)
					{
						shiftValue = 0;
						visualRowIndex = knitInsert.refRow.VisualRowNumber;
					}

					SetKnitRow(knitInsert, AttribSide.LeftSide);
					if (abort)
					{
						return;
					}
				}
			}

			// visualRowIndex is not reset here, so if the first right entry shares the last left
			// entry's visual row, shiftValue carries over from the left side.
			knitOutInsertInfosRight.Sort(new RangeComparer(true));
			CheckKnitOutYcKollisions(knitOutInsertInfosRight);
			CheckKnitOutReferenceRows(knitOutInsertInfosRight);

			if (State.IsStateKw)
			{
				for (int i = 0; i < knitOutInsertInfosRight.Count; i++)
				{
					rowsInTile.Clear();
					for (int j = i; j < knitOutInsertInfosRight.Count; j++)
					{
						if (knitOutInsertInfosRight[i].refRow.VisualRowNumber != knitOutInsertInfosRight[j].refRow.VisualRowNumber)
						{
							break;
						}
						rowsInTile.Add(knitOutInsertInfosRight[j]);
					}

					SetKnitRowKW(AttribSide.RightSide);
					if (abort)
					{
						return;
					}
					i += rowsInTile.Count - 1;
				}
			}
			else
			{
				foreach (var knitInsert in knitOutInsertInfosRight)
				{
					if (knitInsert.refRow.VisualRowNumber != visualRowIndex)
					{
						shiftValue = 0;
						visualRowIndex = knitInsert.refRow.VisualRowNumber;
					}

					SetKnitRow(knitInsert, AttribSide.RightSide);
					if (abort)
					{
						return;
					}
				}
			}
			// The needle actions and the allocation are brought up to date so that the knit-in
			// phase works on the knit-out result.
			ChangeNeedleActionsInPattern();
			allocCalc.Calculate(State, mcAttrib.NeedleBed.Count > 2, mcAttrib.NeedleBed.IsAdditionalBedDivisible, false, 0, State.NrOfRows - 1);

			// Clearing the list here means that later checks only see the rows changed by the
			// knit-in and knot phases.
			if (this.changedRows.Any())
			{
				UpdateYcRanges();
				this.changedRows.Clear();
			}

			actVRowIndex = -1;
			visualRowRanges = State.GetVisualRowRanges(0, State.NrOfRows - 1);

			GetDataForKnitInRows();

			knitInInsertInfosLeft.Sort(new RangeComparer(false));
			// This counts the entries per reference visual row over both sides together: the first
			// adds 0 and each further one adds 1, or 2 for Raschel. Example: three entries in
			// visual row 8 give 2, or 4 with Raschel.
			Dictionary<int, int> shiftValueForVisualRowsDict = new Dictionary<int, int>();
			
			foreach (KnitInsertInfo knitInsert in knitInInsertInfosLeft.Concat(knitInInsertInfosRight))
			{
				if (shiftValueForVisualRowsDict.ContainsKey(knitInsert.refRow.VisualRowNumber) == false)
				{
					shiftValueForVisualRowsDict[knitInsert.refRow.VisualRowNumber] = 0;
				}
				else
				{
					if (SinglePattern.KnittingTechnology == KnittingTechnology.RaschelWithKnitCarriages)
					{
						shiftValueForVisualRowsDict[knitInsert.refRow.VisualRowNumber] = shiftValueForVisualRowsDict[knitInsert.refRow.VisualRowNumber] + 2;
					}
					else
					{
						shiftValueForVisualRowsDict[knitInsert.refRow.VisualRowNumber] = shiftValueForVisualRowsDict[knitInsert.refRow.VisualRowNumber] + 1; // shift one needle to have space
					}
				}
			}

			visualRowIndex = -1;
			if (State.IsStateKw)
			{
				for (int i = 0; i < knitInInsertInfosLeft.Count; i++)
				{
					rowsInTile.Clear();
					for (int j = i; j < knitInInsertInfosLeft.Count; j++)
					{
						if (knitInInsertInfosLeft[i].refRow.VisualRowNumber != knitInInsertInfosLeft[j].refRow.VisualRowNumber)
						{
							break;
						}
						rowsInTile.Add(knitInInsertInfosLeft[j]);
					}

					SetKnitRowKW(AttribSide.LeftSide);
					if (abort)
					{
						return;
					}
					i += rowsInTile.Count - 1;
				}
			}
			else
			{
				foreach (var knitInsert in knitInInsertInfosLeft)
				{
					if (knitInsert.refRow.VisualRowNumber != visualRowIndex)
					{
						visualRowIndex = knitInsert.refRow.VisualRowNumber;
						// On a new visual row, the knit-out rows already inserted within one
						// visual row of the reference are gathered, and the one with the largest
						// shift is taken.
						var x = knitOutRowsAlreadyInserted.FindAll(x => Math.Abs(x.rowInserted.VisualRowNumber - knitInsert.refRow.VisualRowNumber) <= 1);
						var y = x.OrderByDescending(x => x.shiftValue);
						var old = y.FirstOrDefault();

						// The start shift is the remaining count plus that knit-out shift, or 1 if
						// both are zero. Example: 2 and 3 give 5; 0 and 0 give 1; with no knit-out
						// row nearby it stays 2.
						shiftValue = shiftValueForVisualRowsDict[visualRowIndex];
						if (old != null)
						{
							if (shiftValue == 0 && old.shiftValue == 0)
							{
								shiftValue = 1;
							}
							else
							{
								shiftValue += old.shiftValue;
							}
						}
					}

					SetKnitRow(knitInsert, AttribSide.LeftSide);
					if (abort)
					{
						return;
					}

					// The counter is read only when the visual row changes, so these decrements
					// set the start shift of the other side. Example: two left and one right entry
					// in row 8 give a count of 2; after the two left inserts it is 0, and the
					// right entry starts from 0.
					if (SinglePattern.KnittingTechnology == KnittingTechnology.RaschelWithKnitCarriages)
					{
						shiftValueForVisualRowsDict[visualRowIndex]=shiftValueForVisualRowsDict[visualRowIndex] - 2;
					}
					else
					{
						shiftValueForVisualRowsDict[visualRowIndex] = shiftValueForVisualRowsDict[visualRowIndex] - 1;
					}
				}
			}
			
			// The right list is sorted only after the counting, which does not depend on its
			// order.
			knitInInsertInfosRight.Sort(new RangeComparer(false));

			if (State.IsStateKw)
			{
				for (int i = 0; i < knitInInsertInfosRight.Count; i++)
				{
					rowsInTile.Clear();
					for (int j = i; j < knitInInsertInfosRight.Count; j++)
					{
						if (knitInInsertInfosRight[i].refRow.VisualRowNumber != knitInInsertInfosRight[j].refRow.VisualRowNumber)
						{
							break;
						}
						rowsInTile.Add(knitInInsertInfosRight[j]);
					}

					SetKnitRowKW(AttribSide.RightSide);
					if (abort)
					{
						return;
					}
					i += rowsInTile.Count - 1;
				}
			}
			else
			{
				// visualRowIndex again carries over from the left loop, so a right entry in the
				// same visual row keeps the current shiftValue without a new lookup.
				foreach (var knitInsert in knitInInsertInfosRight)
				{
					if (knitInsert.refRow.VisualRowNumber != visualRowIndex)
					{
						visualRowIndex = knitInsert.refRow.VisualRowNumber;
						var x = knitOutRowsAlreadyInserted.FindAll(x => Math.Abs(x.rowInserted.VisualRowNumber - knitInsert.refRow.VisualRowNumber) <= 1);
						var y = x.OrderByDescending(x => x.shiftValue);
						var old = y.FirstOrDefault();

						shiftValue = shiftValueForVisualRowsDict[visualRowIndex];
						if (old != null)
						{
							if (shiftValue == 0 && old.shiftValue == 0)
							{
								shiftValue = 1;
							}
							else
							{
								shiftValue += old.shiftValue;
							}
						}
					}

					SetKnitRow(knitInsert, AttribSide.RightSide);
					if (abort)
					{
						return;
					}
					
					if (SinglePattern.KnittingTechnology == KnittingTechnology.RaschelWithKnitCarriages)
					{
						shiftValueForVisualRowsDict[visualRowIndex] = shiftValueForVisualRowsDict[visualRowIndex] - 2;
					}
					else
					{
						shiftValueForVisualRowsDict[visualRowIndex] = shiftValueForVisualRowsDict[visualRowIndex] - 1;
					}
				}
			}

			// The allocation is recalculated after the kick-back rows are computed, so that the
			// knot phase sees final needle positions.
			ComputeRowsForKickBack();

			allocCalc.Calculate(State, mcAttrib.NeedleBed.Count > 2, mcAttrib.NeedleBed.IsAdditionalBedDivisible, false, 0, State.NrOfRows - 1);

			if (this.changedRows.Any())
			{
				UpdateYcRanges();
				this.changedRows.Clear();
			}

			// The ranges are rebuilt from the modified rows, because the insertions above shifted
			// row content.
			rangesWithoutBinding.Clear();
			GetRangesWithoutIntarsiaBinding(State.Rows.ToArray());

			// now do the knot insertion
			foreach (RowForKnot knot in refRowsForKnots)
			{
				SetKnot(knot, true);
			}

			// knit in the first and last row of the blank yarn color range
			List<RowForKnot> knots = new List<RowForKnot>();
			foreach (var ycField in ycFields)
			{
				var ycColor = ycField.Key;
				knots.Clear();

				// The variable holds the previous field's end row. Starting at -4 lets a first
				// field at visual row 0 pass (0 - -4 = 4 > 3). Example: when the previous field
				// ended at row 20 and the next begins at 23, the difference of 3 places neither
				// its begin knot nor the previous field's end knot.
				int lastBeginRow = -4;
				for (int i = 0; i < ycField.Value.Count; i++)
				{
					YcField field = ycField.Value[i];
					// A processed field is skipped completely, and lastBeginRow is not updated
					// from it.
					if (field.processed)
					{
						continue;
					}

					if (field.rowBegin.VisualRowNumber - lastBeginRow > 3)
					{
						ITableItemRefColorParameter ep = tableColorParameter[(Key16)field.fpmColorAtBegin];
						// The flag stays set once any begin parameter was loaded from an older
						// schema.
						displayKnotWarning = displayKnotWarning || ep.KnitIn.IsLoadedOlderVersionThanFileSchema15;

						var ke = ep.KnitIn.GetBindingOrKnotAtColorFieldBeginKnittingElement();
						// A protection field continues even without a parameter knot and uses the
						// configured protection knot instead. If that knot is empty, continue also
						// skips this field's end-knot checks and the lastBeginRow update.
						if (!ke.IsEmpty || field.isProtectionRow)
						{
							// No knot is added when a knit-in or knit-out was already placed at
							// this visual row for this carrier color.
							if (!visualRowsWithKnitInOut.Any(x => ((x.visualRowNr == field.rowBegin.VisualRowNumber) && (x.ycDefinitionColor.Key == field.ycColorAtBegin))))
							{
								if (field.isProtectionRow)
								{
									ke = Configuration.ProtectionRowKnotKe;
									if (ke.IsEmpty)
									{
										continue;
									}
								}
								else
								{
									ke = ep.KnitIn.GetBindingOrKnotAtColorFieldBeginKnittingElement();
								}

								var module = GetKnittingElementSubType(ke);
								// Only elements of the knitting-knot subtype become knots; other
								// bindings are ignored here.
								if (module == ModuleSubTypes.KnittingKnot)
								{
									// For protection rows the placement is forced to TechnicalRow,
									// but verticalOffset is still chosen from the parameter's own
									// placement.
									var knot = new RowForKnot
									{
										row = field.rowBegin, // same as cast off
										colorFieldRefRow = field.rowBegin,
										isBegin = true,
										isProtectionRow = field.isProtectionRow,
										designColor = (Key16)field.designColorAtBegin,
										singleYcColor = (Key16)ycColor,
										singleDesignColor = (Key16)field.fpmColorAtBegin,
										ycColor = (Key16)field.ycColorAtBegin,
										keyOrId = ke,
										horizontalOffset = ep.KnitIn.GetKnotColumnOffset(),
										placement = field.isProtectionRow?KnittingRowPlacement.TechnicalRow:ep.KnitIn.GetRowPlacement(),
										verticalOffset = ep.KnitIn.GetRowPlacement() == KnittingRowPlacement.PatternRow ? ep.KnitIn.GetVisualRowOffset() : ep.KnitIn.GetTechnicRowOffset()
									};
									knots.Add(knot);
								}
							}
						}

						// knot at the end
						if (i > 0)
						{
							// add it to the previous field
							YcField prevField = ycField.Value[i - 1];

							// The previous field's end knot is attached only when the gap test
							// above passes.
							ep = tableColorParameter[(Key16)prevField.fpmColorAtEnd];
							ke = ep.KnitOut.GetBindingOrKnotAtColorFieldEndKnittingElement();
							if (!ke.IsEmpty)
							{
								if (!visualRowsWithKnitInOut.Any(x => ((x.visualRowNr == prevField.rowEnd.VisualRowNumber) && (x.ycDefinitionColor.Key == prevField.ycColorAtEnd))))
								{
									ke = ep.KnitOut.GetBindingOrKnotAtColorFieldEndKnittingElement();
									var module = GetKnittingElementSubType(ke);
									if (module == ModuleSubTypes.KnittingKnot)
									{
										var knot = new RowForKnot
										{
											row = prevField.rowEnd, // same as cast off
											colorFieldRefRow = prevField.rowEnd,
											isBegin = false,
											isProtectionRow = false,
											singleDesignColor = (Key16)prevField.fpmColorAtEnd,
											designColor = (Key16)prevField.designColorAtEnd,
											singleYcColor = (Key16)ycColor,
											ycColor = (Key16)prevField.ycColorAtEnd,
											keyOrId = ke,
											horizontalOffset = ep.KnitOut.GetKnotColumnOffset(),
											placement = ep.KnitOut.GetRowPlacement(),
											verticalOffset = ep.KnitOut.GetRowPlacement() == KnittingRowPlacement.PatternRow ? ep.KnitOut.GetVisualRowOffset() : ep.KnitOut.GetTechnicRowOffset()
										};

										knots.Add(knot);
									}
								}
							}
						}
					}

					// The last field of a color gets its end knot outside the gap test, as long as
					// the field is not processed.
					if (i == ycField.Value.Count - 1)
					{
						ITableItemRefColorParameter ep = tableColorParameter[(Key16)field.fpmColorAtEnd];
						var ke = ep.KnitOut.GetBindingOrKnotAtColorFieldEndKnittingElement();
						if (!ke.IsEmpty)
						{
							if (!visualRowsWithKnitInOut.Any(x => ((x.visualRowNr == field.rowEnd.VisualRowNumber) && (x.ycDefinitionColor.Key == field.ycColorAtEnd))))
							{
								ke = ep.KnitOut.GetBindingOrKnotAtColorFieldEndKnittingElement();
								var module = GetKnittingElementSubType(ke);
								if (module == ModuleSubTypes.KnittingKnot)
								{
									var knot = new RowForKnot
									{
										row = field.rowEnd, // same as cast off
										colorFieldRefRow = field.rowEnd,
										isBegin = false,
										isProtectionRow = false,
										singleDesignColor = (Key16)field.fpmColorAtEnd,
										designColor = (Key16)field.designColorAtEnd,
										singleYcColor = (Key16)ycColor,
										ycColor = (Key16)field.ycColorAtEnd,
										keyOrId = ke,
										horizontalOffset = ep.KnitOut.GetKnotColumnOffset(),
										placement = ep.KnitOut.GetRowPlacement(),
										verticalOffset = ep.KnitOut.GetRowPlacement() == KnittingRowPlacement.PatternRow ? ep.KnitOut.GetVisualRowOffset() : ep.KnitOut.GetTechnicRowOffset()
									};
									knots.Add(knot);
								}
							}
						}
					}
					lastBeginRow = field.rowEnd.VisualRowNumber;
				}

				var platingYcOrKnitOrAdd = Order.TablePlatingYarnCarrier;
				// The loop walks a copy so that entries can be removed from the list. A plating
				// knot is dropped when any of its component carriers already has a knit-in or
				// knit-out at that visual row.
				foreach (var knot in knots.ToArray())
				{
					if (knot.ycColor.GetTableColorType() == TableColorTypes.PlatingYcColor)
					{ 
						foreach (Key16 platingYcKey in platingYcOrKnitOrAdd[knot.ycColor].NonZeroYcColorKeys)
						{ 
							if (visualRowsWithKnitInOut.Any(x => ((x.visualRowNr == knot.row.VisualRowNumber) && (x.ycDefinitionColor.Key == platingYcKey.Key))))
							{
								knots.Remove(knot);
							}
						} 
					}
				}
				
				foreach (RowForKnot knot in knots)
				{
					SetKnot(knot, false);

					// After a plating knot is set, fields with the same carrier and row are marked
					// processed, so fields of colors visited later in the outer loop are skipped.
					// Fields already visited are not affected.
					if (knot.ycColor.GetTableColorType() == TableColorTypes.PlatingYcColor)
					{
						foreach (var item in ycFields)
						{
							foreach (var item2 in item.Value)
							{ 
								if (knot.isBegin && item2.ycColorAtBegin == knot.ycColor.Key && item2.rowBegin.RowIndex == knot.row.RowIndex)
								{ 
									item2.processed = true;
								}
								if (!knot.isBegin && item2.ycColorAtEnd == knot.ycColor.Key && item2.rowEnd.RowIndex == knot.row.RowIndex)
								{ 
									item2.processed = true;
								}
							}
						}
					}					
				}
			}
			// Gap filling runs only when a knot with an offset was recorded.
			if (knotsWithOffsetFound)
			{
				// copy rows for gaps caused by offset
				FillGaps();
			}

			// Each tile error dictionary yields one message per key, each with its own row and
			// pin-position lists.
			if (noTileWithRepWidthList.Any())
			{
				foreach (string message in noTileWithRepWidthList.Keys)
				{
					var warning = new KIO_TileRepetitionWidthErrorMessage(message, State, noTileWithRepWidthList[message], noTileWithRepWidthPinPositions[message]);
					AddMessage(warning);
				}
			}

			if (noTileProcessingOrderList.Any())
			{
				foreach (string message in noTileProcessingOrderList.Keys)
				{
					var warning = new KIO_TileProcessingOrderErrorMessage(message, State, noTileProcessingOrderList[message], noTileProcessingOrderPinPositions[message]);
					AddMessage(warning);
				}
			}
			
			if (noTileWithDirectionList.Any())
			{
				foreach (string message in noTileWithDirectionList.Keys)
				{
					var warning = new KIO_TileDirectionErrorMessage(message, State, noTileWithDirectionList[message], noTileWithDirectionPinPositions[message]);
					AddMessage(warning);
				}
			}

			if (noTileList.Any())
			{
				foreach (string message in noTileList.Keys)
				{
					var warning = new KIO_TileErrorMessage(message, State, noTileList[message], noTilePinPositions[message]);
					AddMessage(warning);
				}
			}

			if (noTileWithMatchingYcCountList.Any())
			{
				foreach (string message in noTileWithMatchingYcCountList.Keys)
				{
					var warning = new KIO_TileYcCountErrorMessage(message, State, noTileWithMatchingYcCountList[message], noTileWithMatchingYcCountPinPositions[message]);
					AddMessage(warning);
				}
			}

			// The remaining problem lists are each reported as one combined message.
			if (fullWidthList.Any())
			{
				var warning = new KIO_FullWidthWarningMessage(State, fullWidthList, fullWidthPinPositions);
				AddMessage(warning);
			}

			if (offsetIgnoredList.Any())
			{
				var warning = new KIO_OffsetIgnoredWarningMessage(State, offsetIgnoredList, offsetIgnoredPinPositions);
				AddMessage(warning);
			}

			if (noMatchList.Any())
			{
				var warning = new KIO_NoMatchWarningMessage(State, noMatchList, notMatchedPinPositions);
				AddMessage(warning);
			}

			if (incompleteMatchList.Any())
			{
				var warning = new KIO_IncompleteMatchWarningMessage(State, incompleteMatchList, incompleteMatchPinPositions);
				AddMessage(warning);
			}

			foreach (Key16 ycKey in ycNotReachableList.Keys) 
			{
				var ycItem = tableYc[ycKey];
				// The message text is formed from the carrier's track and base position as found
				// in tableYc.
				var warning = new KIO_YcNotReachableMessage(ycItem.Track.ToString() + ycItem.BasePosition.ToString(), State, ycNotReachableList[ycKey], ycNotReachablePinPositions[ycKey]);
				AddMessage(warning);
			}

			if (knotWarningList.Any())
			{
				var warning = new KIO_KnotWarningMessage(State, knotWarningList, knotWarningPinPositions);
				AddMessage(warning);
			}

			// change yarn carrier code for all rows in the range where anything was inserted
			if (this.changedRows.Any())
			{
				// The list is not cleared after this last update.
				UpdateYcRanges();
			}

			// The needle actions are applied, cast-off rows are shifted together, and cleanup runs
			// before the final allocation, which reflects every insertion.
			ChangeNeedleActionsInPattern();
			ShiftRowsWithCastOffTogether();
			CleanOutsideForm();

			allocCalc.Calculate(State, mcAttrib.NeedleBed.Count > 2, mcAttrib.NeedleBed.IsAdditionalBedDivisible, false, 0, State.NrOfRows - 1);
		}        
    }
}
