/*
 * Inserts a clamp row for one yarn carrier into the pattern state and gathers the row and cycle
 * data that this step relies on. InsertClampRow chooses the neighbour row by asking
 * IsYcCompleteInCycle whether the carrier's earlier rows all lie in switchable cycles. It then
 * reuses the cycle key or gets one from CreateSubCycle, and fills the new row with source-row,
 * form, carriage-direction, carrier and cycle data. The scan helpers fill shared collections:
 * rowsFloatLock, rowsKnitInBeforeStart, combThreadRows and pseudoYc. FindPseudoYc reads
 * rowsFloatLock and IsYcCompleteInCycle reads rowsKnitInBeforeStart, so each gets an empty result
 * unless its filling scan ran first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Translation;

namespace Phx.Components.Technic
{
	public partial class ProcessUnitClamp : ProcessUnitTechnicBase, IProcessUnitClamp
	{
		/// <summary>
		/// There are three cases: the carrier's cycle key is already on rowDst; there are cycles
		/// but not that key; or no usable cycle exists. Each case may move rowDst before one row is
		/// inserted on the side chosen by above.
		/// </summary>
		private void InsertClampRow(IRowData rowDst, ClampRow clampData, bool above, bool isCombthreadSintral)
		{
			IRowData clampRow;
			bool hasSubCycle;
			Key16 ycCycleKey = Key16.Empty;
			int cycleMin = 0;
			int cycleMax = 0;
			// cycleMin and cycleMax stay 0 unless IsYcCompleteInCycle found more than one
			// switchable key, so a sub cycle built from a single key gets the range 0 to 0.
			if (clampData.colorFieldRow != null && IsYcCompleteInCycle(clampData.colorFieldRow, sharedMethods.GetMainColorOfColor(clampData.ycColor), ref cycleMin, ref cycleMax, ref ycCycleKey))
			{
				hasSubCycle = true;
				if (rowDst.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).Keys.Any())
				{
					// The destination already carries the carrier's cycle, so the clamp row is
					// inserted beside it and later receives that same key.
					if (rowDst.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).Keys.Contains(ycCycleKey))
					{
						SkipInlayRow(ref rowDst, above);
						clampRow = State.InsertRows(rowDst.RowIndex, 1, above, false, false).First();
					}
					else
					{
						// The destination holds other cycles, so insertion moves to the next
						// cycle-free row and the key is swapped for a row-individual sub cycle.
						rowDst = GetRowWithNoCycle(rowDst);
						CreateSubCycle(ref ycCycleKey, cycleMin, cycleMax);
						SkipInlayRow(ref rowDst, above);
						clampRow = State.InsertRows(rowDst.RowIndex, 1, above, false, false).First();
					}
				}
				else
				{
					if (ycCycleKey.Key != 0)
					{
						// A row height cycle is not turned into a sub cycle, and clearing
						// hasSubCycle keeps its key off the clamp row.
						if (PatternProject.TableCycle[ycCycleKey].CycleBehavior != CycleBehaviorType.RowHeightCycle)
						{
							CreateSubCycle(ref ycCycleKey, cycleMin, cycleMax);
						}
						else
						{
							hasSubCycle = false;
						}
					}
					SkipInlayRow(ref rowDst, above);
					clampRow = State.InsertRows(rowDst.RowIndex, 1, above, false, false).First();
				}
			}
			else
			{
				hasSubCycle = false;
				// For a Sintral comb thread the row stays where it is even if it carries cycles.
				if (!isCombthreadSintral)
				{
					rowDst = GetRowWithNoCycle(rowDst);
				}
				SkipInlayRow(ref rowDst, above);
				clampRow = State.InsertRows(rowDst.RowIndex, 1, above, false, false).First();
			}


			// The clamp row gets a clone of the destination's source-row data, so later edits to
			// either row do not touch the other.
			clampRow.Set(NeedleDataKind.SourceRow, (INeedleDataBaseRw)rowDst.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).PhxClone());
			// other version: clampRow.Set(NeedleDataKind.NeedleBedDifference, (INeedleDataBaseRw)rowDst.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.NeedleBedDifference).PhxClone());
			// other version: clampRow.Set(ControlDataKind.TransferPattern, (IControlDataBaseRw)null);
			sharedMethods.CopyOutsideFormInformation(rowDst, clampRow, false, -1);
			// other version: clampRow.Set(NeedleDataKind.ReferenceCount, rowDst.GetOrDefault<INeedleDataBase>(NeedleDataKind.ReferenceCount).PhxClone());
			if (!rowDst.IsDefault(NeedleDataKind.FormPieceSeparation))
			{
				clampRow.Set(NeedleDataKind.FormPieceSeparation, (INeedleDataBaseRw)rowDst.GetOrDefault<INeedleDataFormPieceSeparation>(NeedleDataKind.FormPieceSeparation).PhxClone());
			}
			// Set carriage direction instruction
			CarriageDirection cd = default; // other version: = CarriageDirection.Auto
			// The carriage moves left only when the carrier's base position is left; otherwise the
			// direction stays at the enum's default (LeftToRight).
			if (IsBasePosYcLeft(clampData.ycColor))
				cd = CarriageDirection.RightToLeft;
			// Each control entry follows the same pattern: read it, take a writeable copy, change
			// it and store it back with Set, because nothing is written until Set runs.
			IControlDataCarriageDirectionRw cDir = (IControlDataCarriageDirectionRw)clampRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
			cDir.SetCarriageDirectionInstruction(cd);
			clampRow.Set(ControlDataKind.CarriageDirection, cDir);
			IControlDataYcsRw ycs = (IControlDataYcsRw)clampRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
			IControlDataYcRw yc = ycs.CreateYc();
			yc.YcColorKey = sharedMethods.GetMainColorOfColor(clampData.ycColor);
			yc.UsedDesignColorKey = clampData.designColor;
			yc.UsedYcDefinitionColorKey = yc.YcColorKey;
			// When SetClampToItem returns true, the row id is recorded in
			// toBorderPosInsteadClampRowIdList.
			if (SetClampToItem(yc, this.tableYc))
			{
				toBorderPosInsteadClampRowIdList.Add(clampRow.RowId);
			}
			ycs.Add(yc);
			clampRow.Set(ControlDataKind.Ycs, ycs);
			Key16 ycColor = sharedMethods.GetMainColorOfColor(yc.YcColorKey);
			// This is a precondition: the carrier's main colour must already be listed as used,
			// otherwise the insertion fails with an exception.
			if (!State.UsedYarnCarriers.Contains(ycColor))
				throw new Exception($"{ycColor} should be used");

			// set subcycle
			if (hasSubCycle && ycCycleKey.Key != 0)
			{
				IControlDataCyclesRw cycles = (IControlDataCyclesRw)clampRow.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).GetWriteable();
				cycles.Add(ycCycleKey);
				clampRow.Set(ControlDataKind.Cycles, cycles);
			}
			// The list of carriers that have not moved is updated starting from the new row's
			// index.
			common.UpdateNotMovedYarnCarriers(clampRow.RowIndex, true);
		}

		/// <summary>
		/// The lock-loop flag is fixed to false, so only one move can happen: when inserting below
		/// an inlay row, the target becomes the previous row.
		/// </summary>
		private void SkipInlayRow(ref IRowData row, bool above)
		{
			IControlDataLockRearrangeRow crow = row.GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow);
			bool inlay = crow.LockInstruction == LockInstructionKind.InlayRow;
			bool lockloop = false /* other version: crow.LockInstruction == LockInstructionKind.LockLoop */;
			if (above && lockloop)
			{
				row = State.GetNextRow(row);
			}
			else if (!above && inlay)
			{
				row = State.GetPreviousRow(row);
			}
		}

		/// <summary>
		/// Returns the row itself if it has no cycle keys, otherwise the first following row
		/// without any. If every later row has cycles it falls back to the last row; a null row
		/// gives null.
		/// </summary>
		private IRowData GetRowWithNoCycle(IRowData row)
		{
			if (row == null)
			{
				return null;
			}
			if (row.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).Keys.Any())
			{
				IRowData tempRow = row;
				while ((tempRow = State.GetNextRow(tempRow)) != null)
				{
					if (tempRow.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).Keys.Any())
						continue;
					else
					{
						return tempRow;
					}
				}
			}
			else
			{
				return row;
			}
			return State.GetRowByIndex(State.NrOfRows - 1);
		}

		/// <summary>
		/// Searches forward from rowIndex for the first row whose visual number equals the start
		/// row's plus offset. For example, start visual 4 with offset 2 returns the first later row
		/// with visual 6. If no row matches, it returns the last row.
		/// </summary>
		private int GetVRowOffset(int rowIndex, int offset)
		{
			IRowData r = State.GetRowByIndex(rowIndex);
			int vnr = r.VisualRowNumber + offset;
			for (int i = rowIndex; i < State.NrOfRows; i++)
			{
				r = State.GetRowByIndex(i);
				if (r.VisualRowNumber == vnr)
				{
					return r.RowIndex;
				}
			}
			return State.NrOfRows - 1;
		}

		private bool HasMovedInBasePosDirection(int fromRowIndex, Key16 ycColor, out IRowData rowMoved, out uint columnId)
		{
			columnId = 0;
			rowMoved = null;
			// Carriers driven by a Sintral function count as moved at once, leaving columnId 0 and
			// rowMoved null.
			ITableItemRefTechnicColor rc = tableYc.TableTechnicColor.FirstOrDefault(x => x.AssignedYarnCarrierKey.Key == ycColor.Key);
			if (rc != null && rc.IsFromSintralFunction)
				return true;

			// Walks backwards to the most recent row that uses the carrier. A left-to-right pass
			// leaves it at the right needle, so it has moved toward its base only if the base is
			// right; right-to-left is the mirror case. Any other direction throws, and a carrier
			// never found gives false.
			for (int i = fromRowIndex; i >= 0; i--)
			{
				IRowData row = State.GetRowByIndex(i);
				foreach (IControlDataYc yc in row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs))
				{
					if (yc.YcColorKey.Key == ycColor.Key)
					{
						switch (row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction)
						{
							// other version: case CarriageDirection.Auto:
							case CarriageDirection.LeftToRight:
								{
									columnId = State.GetColumnByIndex(yc.ColorPosRightNeedle).ColumnId;
									rowMoved = row;
									return !IsBasePosYcLeft(ycColor);
								}
							case CarriageDirection.RightToLeft:
							// other version: case CarriageDirection.UntilStitchNeededge:
								{
									columnId = State.GetColumnByIndex(yc.ColorPosLeftNeedle).ColumnId;
									rowMoved = row;
									return IsBasePosYcLeft(ycColor);
								}
							default:
								throw new Exception("Invalid carriage direction found!");
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// A used technic colour maps to its assigned carrier through its main number; any other
		/// key is returned unchanged.
		/// </summary>
		private Key16 GetYcColor(Key16 color)
		{
			if (color.GetTableColorType() == TableColorTypes.TechnicColor)
			{
				ushort index = color.GetColorKeyMainNumber();
				if (tableYc.TableTechnicColor[(Key16)index].IsUsed)
				{
					color = tableYc.TableTechnicColor[(Key16)index].AssignedYarnCarrierKey;
				}
			}
			return color;
		}

		/// <summary>
		/// Adds every row that contains the one-part knit-in module's key, provided knit-in before
		/// start is not Off. It appends and does not clear, so repeated calls add the rows again.
		/// </summary>
		private void FindFloatAndLockRows()
		{
			if (Configuration.KnitInBeforeStart != Phx.Components.Data.PatternData.Config.KnitInBeforeStartKind.Off)
			{
				if (!Configuration.KnitInOnePartKe.IsEmpty)
				{
					if (Configuration.KnitInOnePartKe.IsKey)
					{
						IModuleRegionHost knitinbeforestart = PatternProject.ModuleCollection.GetModuleRegionHost(Configuration.KnitInOnePartKe.Key);
						if (knitinbeforestart != null)
						{
							KeKey16 keKeyMainBand = knitinbeforestart.Module.Key;
							foreach (IRowData row in State.Rows)
							{
								if (row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences.Any(entry => entry.Key == keKeyMainBand.Key))
								{
									rowsFloatLock.Add(row);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// A carrier becomes a pseudo carrier only if it appears in float/lock rows and in no other
		/// row. Example: A in float rows and also row 5 is excluded; B only in float rows is added.
		/// </summary>
		private void FindPseudoYc()
		{
			HashSet<Key16> ycPoS = new HashSet<Key16>();
			HashSet<Key16> ycNeg = new HashSet<Key16>();

			foreach (IRowData row in State.Rows)
			{
				IControlDataYcs ycs = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
				if (rowsFloatLock.Contains(row))
				{
					foreach (IControlDataYc yc in ycs)
					{
						ycPoS.Add(yc.YcColorKey);
					}
				}
				else
				{
					foreach (IControlDataYc yc in ycs)
					{
						ycNeg.Add(yc.YcColorKey);
					}
				}
			}
			foreach (Key16 color in ycPoS)
			{
				if (!ycNeg.Contains(color))
				{
					pseudoYc.Add(color);
				}
			}
		}

		/// <summary>
		/// True only when rowRef has a switchable cycle, whose key goes to cycleOfYc, and every
		/// earlier row using the colour also carries cycle keys. Rows with no keys or with a
		/// non-switchable listed key count as a hole, which gives false.
		/// </summary>
		private bool IsYcCompleteInCycle(IRowData rowRef, Key16 colorIndex, ref int min, ref int max, ref Key16 cycleOfYc)
		{
			bool ycCycleExists = false;
			ITableRefCycle tableCycle = PatternProject.TableCycle;

			Key16[] refCyleKeys = rowRef.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).Keys;
			if (refCyleKeys.Any())
			{
				foreach (Key16 key in refCyleKeys)
				{
					if (tableCycle.ContainsKey(key))
					{
						ITableItemRefCycle cycle = tableCycle[key];
						if (IsSwitchableCycle(cycle))
						{
							cycleOfYc = key;
							ycCycleExists = true;
							break;
						}
					}
				}
			}
			if (ycCycleExists)
			{
				IRowData pRow = rowRef;
				HashSet<Key16> switchableCycleKeys = [];
				bool hasCycleHole = false;
				while ((pRow = State.GetPreviousRow(pRow)) != null)
				{
					if (hasCycleHole)
						break;

					// Knit-in-before-start rows are ignored, so their missing cycles do not count
					// as holes.
					if (rowsKnitInBeforeStart.Find(match: (p) => p == pRow) != null)
						continue;

					IControlDataYcs ycs = pRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
					if (ycs.Any())
					{
						foreach (IControlDataYc yc in ycs)
						{
							if (yc.YcColorKey.Key == colorIndex.Key)
							{
								if (hasCycleHole) continue;

								refCyleKeys = pRow.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).Keys;
								if (refCyleKeys.Any())
								{
									foreach (Key16 key in refCyleKeys)
									{
										if (tableCycle.ContainsKey(key))
										{
											if (IsSwitchableCycle(tableCycle[key]))
											{
												switchableCycleKeys.Add(key);
											}
											else
											{
												hasCycleHole = true;
											}
										}
									}
								}
								else
								{
									hasCycleHole = true;
									break;
								}
							}
						}
					}
				}
				// The range spans all collected keys: keys with ranges 2–5 and 3–8 give min 2 and
				// max 8. With one key or none, the caller's values are left as they were.
				if (switchableCycleKeys.Count() > 1)
				{
					min = 65535;
					max = 0;
					foreach (Key16 key in switchableCycleKeys)
					{
						ITableItemRefCycle ct = tableCycle[key];
						if (ct.MinValue < min)
							min = ct.MinValue;
						if (ct.MaxValue > max)
							max = ct.MaxValue;
					}
				}
				if (hasCycleHole)
					return false;
			}
			return ycCycleExists;
		}

		/// <summary>
		/// Replaces keyCycle with a row-individual switchable cycle that shares the cycle's RS
		/// index. An existing match is reused; otherwise a clone with a new key, the given range
		/// and a translated description is added.
		/// </summary>
		private void CreateSubCycle(ref Key16 keyCycle, int min, int max)
		{
			ITableRefCycle tableCycle = PatternProject.TableCycle;
			ITableItemRefCycle cycle = tableCycle[keyCycle];
			if (cycle.ItemType == TableItemCycleType.CycleSwitch)
			{
				if (cycle.RSIndex == null)
				{
					ushort? rsIndex = tableCycle.GetNextFreeRSIndex();
					// If no RS index is free, it returns early and keyCycle stays the original
					// key.
					if (rsIndex == null)
						return;
					cycle.RSIndex = rsIndex.Value;
				}
			}
			// If the cycle has no RS index this is null, and nullable equality then matches
			// row-individual items whose index is also null.
			ushort? findRSIndex = cycle.RSIndex;
			foreach (ITableItemRefCycle z in tableCycle)
			{
				if (z.RSIndex == findRSIndex && z.CycleBehavior == CycleBehaviorType.RowIndividualSwitchableRow)
				{
					keyCycle = z.Key;
					return;
				}
			}

			ITableItemRefCycle z2 = (ITableItemRefCycle)cycle.PhxClone();
			z2.Key = tableCycle.GetNextFreeKey();
			z2.MinValue = (ushort)min;
			z2.MaxValue = (ushort)max;
			z2.CycleBehavior = CycleBehaviorType.RowIndividualSwitchableRow;
			z2.MainNode.Description = TranslationManager.Translation["ProcessUnitClamp_Clamp"].ToString();
			tableCycle.Add(z2);
			keyCycle = z2.Key;
		}

		private bool IsSwitchableCycle(ITableItemRefCycle cycle)
		{
			if (cycle.CycleBehavior != CycleBehaviorType.RowSwitchableCycle
				&& cycle.CycleBehavior != CycleBehaviorType.RowIndividualSwitchableRow
				&& cycle.CycleBehavior != CycleBehaviorType.RowHeightCycle)
				return false;
			return true;
		}

		private void GetKnitInBeforeStartRows(int fromRowIndex, int toRowIndex)
		{
			// For more than one fabric piece the two-part module is used; if several hosts match
			// the id, the last one wins.
			Guid knitinbeforestart = State.MultiFabricPieceCount > 1 ? Configuration.KnitInTwoPartsKe.Id : Configuration.KnitInOnePartKe.Id;
			KeKey16 keKeyMainBand = KeKey16.Empty;
			if (knitinbeforestart != Guid.Empty)
			{
				foreach (IModuleRegionHost mod in State.FindModulesDataPresenter().ModuleRegionHosts)
				{
					if (mod.Module.Id == knitinbeforestart)
					{
						keKeyMainBand = mod.Module.Key;
					}
				}
			}

			// The list is cleared only when a module key was found. It then collects the first
			// unbroken run of rows in the range that contain the key and stops at the first row
			// after that run without it.
			if (keKeyMainBand.Key != 0)
			{
				rowsKnitInBeforeStart.Clear();
				bool foundStartMainBand = false;
				foreach (IRowData row in State.Rows.Where(entry => entry.RowIndex >= fromRowIndex && entry.RowIndex <= toRowIndex))
				{
					if (row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences.Any(entry => entry.Key == keKeyMainBand.Key))
					{
						foundStartMainBand = true;
						rowsKnitInBeforeStart.Add(row);
					}
					else
					{
						if (foundStartMainBand)
							break;
					}
				}
			}
		}

		private void GetCombThreadRows()
		{
			// Rows are grouped per comb-thread design colour until the first carrier that is not a
			// comb thread, which ends the scan.
			if (!isIsCombThread1AtOuterPosition)
			{
				foreach (IRowData r in State.Rows.Where(entry => entry.IsKnitRow))
				{
					foreach (IControlDataYcRw yc in r.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable())
					{
						if (IsCombThreadColor(yc.UsedDesignColorKey))
						{
							if (!combThreadRows.ContainsKey(yc.UsedDesignColorKey))
							{
								combThreadRows[yc.UsedDesignColorKey] = [];
							}
							combThreadRows[yc.UsedDesignColorKey].Add(r);
							lastCombThreadRow = r;
						}
						else
							return;
					}
				}
			}
			else
			{
				foreach (IRowData r in State.Rows.Where(entry => entry.IsKnitRow))
				{
					foreach (IControlDataYcRw yc in r.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable())
					{
						if (IsCombThreadColor(yc.UsedDesignColorKey))
						{
							if (!combThreadRows.ContainsKey(yc.UsedDesignColorKey))
							{
								combThreadRows[yc.UsedDesignColorKey] = [];
							}
							// At most three rows are kept per colour. Break only leaves this row's
							// carrier loop, so the scan goes on with the next row.
							if (combThreadRows[yc.UsedDesignColorKey].Count > 2)
								break;
							combThreadRows[yc.UsedDesignColorKey].Add(r);
							lastCombThreadRow = r;
						}
						else
						{
							// A non-comb carrier before any comb row has been found only skips the
							// rest of that row. After one is found, the row is recorded as the
							// first row allowing an inner clamp and the scan ends.
							if (combThreadRows.Count == 0)
								break;
							rowIdOfAllowClampInnerYcOfCombThread = r.RowId;
							return;
						}
					}
				}
			}
		}
	}
}
