/*
 * Moves bind-off form modules between rows, widens a bind-off needle range, and paints colors and
 * yarn carrier keys onto a needle range, all through a shared RangeInfo. ShiftBindingOffSymbols
 * copies bind-off module keys from a source row into a target row. It then fills the RangeInfo
 * color lists from the knit rows around the target, and clears the original range on the rows in
 * between. GetKnittingRange may rewrite FromNeedle or ToNeedle of the same RangeInfo, even on a
 * false result. SetColorToRange resolves carrier keys through dictColorYcColor, a cache kept
 * across calls, and reports each weft-carrying plating color only once, using setErrorColors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
	public partial class ProcessUnitBindingOff : ProcessUnitTechnicBase, IProcessUnitBindingOff, IProcessUnitTechnicBase, IProcessUnitBase
	{
		/// <summary>
		/// FromNeedleOrg..ToNeedleOrg is the range in fromRow; FromNeedle..ToNeedle is the range it
		/// takes in toRow. Module keys are copied, info.Colors, info.Ycolors and info.RefColorIndex
		/// are rebuilt, and the old range is cleared on the rows passed over.
		/// </summary>
		private void ShiftBindingOffSymbols(IRowData fromRow, IRowData toRow, RangeInfo info)
		{
			IModuleCollection moduleCollection = this.PatternProject.ModuleCollection;
			INeedleDataFormModuleKey formData = fromRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.ModuleKey);
			// The writable copy starts from toRow's own keys, so any needle not written below
			// keeps the target row's value.
			INeedleDataFormModuleKeyRw writeKeyModules = toRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.ModuleKey).GetWriteable();
			// Both ranges are inclusive: FromNeedleOrg 20 and ToNeedleOrg 24 give fromCount 5, and
			// FromNeedle 18 and ToNeedle 24 give toCount 7.
			int fromCount = info.ToNeedleOrg - info.FromNeedleOrg + 1;
			int toCount = info.ToNeedle - info.FromNeedle + 1;
			if (info.IsLeftSideAtShapeBorder)
			{
				// On a left border, widened ranges are filled with the key found at ToNeedleOrg in
				// the source row.
				KeKey16 keModul = formData[info.ToNeedleOrg];
				// With equal sizes, only nonzero keys whose module type is BindOffFormModule are
				// copied, needle for needle; all other target needles stay as they were.
				if (toCount == fromCount)
				{
					int j;
					for (j = info.FromNeedleOrg; j <= info.ToNeedleOrg; j++)
					{
						if (formData[j].Key != 0 && moduleCollection.GetModuleType(formData[j]) == ModuleTypes.BindOffFormModule)
						{
							writeKeyModules[j] = formData[j];
						}
					}
					toRow.Set(NeedleDataKind.ModuleKey, writeKeyModules);
				}
				else if (toCount > fromCount)
				{
					// With the numbers above, needles 18..24 all get the key from needle 24. Then
					// nonzero bind-off keys from 20..24 overwrite their own needles.
					writeKeyModules.Fill(info.FromNeedle, toCount, keModul);
					int k;
					for (k = info.FromNeedleOrg; k <= info.ToNeedleOrg; k++)
					{
						if (formData[k].Key != 0 && moduleCollection.GetModuleType(formData[k]) == ModuleTypes.BindOffFormModule)
						{
							writeKeyModules[k] = formData[k];
						}
					}
					toRow.Set(NeedleDataKind.ModuleKey, writeKeyModules);
				}
				else if (toCount < fromCount)
				{
					int l;
					// When the range shrinks, the loop walks the new range but still reads the
					// keys at those needles from the source row.
					for (l = info.FromNeedle; l <= info.ToNeedle; l++)
					{
						if (formData[l].Key != 0 && moduleCollection.GetModuleType(formData[l]) == ModuleTypes.BindOffFormModule)
						{
							writeKeyModules[l] = formData[l];
						}
					}
					toRow.Set(NeedleDataKind.ModuleKey, writeKeyModules);
				}
				int key;
				// Only knit rows in the visual row range around toRow's visual row feed the color
				// lists.
				IEnumerable<IRowData> filtered = from i in this.keInsert.GetVisRowRange(toRow.State, toRow.VisualRowNumber, RowDataType.TechnicRowType, out key)
												 where i.IsKnitRow
												 select i;
				filtered = from i in filtered
						   where !(false /* other version: i.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi).YpiInstruction == YpiInstructionKind.FrontSingle */ || false /* other version: i.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi).YpiInstruction == YpiInstructionKind.RearSingle */ || false /* other version: i.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi).YpiInstruction == YpiInstructionKind.Twist */ || false /* other version: i.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi).YpiInstruction == YpiInstructionKind.Tuck */ || false /* other version: i.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi).YpiInstruction == YpiInstructionKind.Double */)
						   select i;
				// The lists are cleared so they hold only the colors gathered in this call.
				info.Colors.Clear();
				info.Ycolors.Clear();
				foreach (IRowData row in filtered)
				{
					// Each row's colors are read over the original range. A row whose first color
					// is empty adds nothing, so the two lists stay the same length.
					Tuple<Key16, Key16> tuple = this.GetColorFromRange(row, info.FromNeedleOrg, info.ToNeedleOrg, null);
					if (Key16.Empty.Key != tuple.Item1.Key)
					{
						info.Colors.Add(tuple.Item1);
						info.Ycolors.Add(tuple.Item2);
						if (row == toRow)
						{
							// RefColorIndex points at toRow's entry in the lists. In this branch
							// it is not reset first, so it keeps its earlier value if toRow adds
							// no color.
							info.RefColorIndex = info.Colors.Count - 1;
						}
					}
				}
			}
			else
			{
				// The right-border branch mirrors the left one but fills widened ranges with the
				// key at FromNeedleOrg.
				KeKey16 keModul2 = formData[info.FromNeedleOrg];
				IEnumerable<IRowData> filtered2;
				if (toCount == fromCount)
				{
					int h;
					for (h = info.FromNeedleOrg; h <= info.ToNeedleOrg; h++)
					{
						if (formData[h].Key != 0 && moduleCollection.GetModuleType(formData[h]) == ModuleTypes.BindOffFormModule)
						{
							writeKeyModules[h] = formData[h];
						}
					}
					toRow.Set(NeedleDataKind.ModuleKey, writeKeyModules);
				}
				else if (toCount > fromCount)
				{
					writeKeyModules.Fill(info.FromNeedle, toCount, keModul2);
					int m;
					for (m = info.FromNeedleOrg; m <= info.ToNeedleOrg; m++)
					{
						if (formData[m].Key != 0 && moduleCollection.GetModuleType(formData[m]) == ModuleTypes.BindOffFormModule)
						{
							writeKeyModules[m] = formData[m];
						}
					}
					toRow.Set(NeedleDataKind.ModuleKey, writeKeyModules);
				}
				else if (toCount < fromCount)
				{
					int n;
					for (n = info.FromNeedle; n <= info.ToNeedle; n++)
					{
						if (formData[n].Key != 0 && moduleCollection.GetModuleType(formData[n]) == ModuleTypes.BindOffFormModule)
						{
							writeKeyModules[n] = formData[n];
						}
					}
					toRow.Set(NeedleDataKind.ModuleKey, writeKeyModules);
				}
				int key2;
				filtered2 = from i in this.keInsert.GetVisRowRange(toRow.State, toRow.VisualRowNumber, RowDataType.TechnicRowType, out key2)
							where i.IsKnitRow
							select i;
				filtered2 = from i in filtered2
							where !(false /* other version: i.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi).YpiInstruction == YpiInstructionKind.FrontSingle */ || false /* other version: i.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi).YpiInstruction == YpiInstructionKind.RearSingle */ || false /* other version: i.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi).YpiInstruction == YpiInstructionKind.Twist */ || false /* other version: i.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi).YpiInstruction == YpiInstructionKind.Tuck */ || false /* other version: i.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi).YpiInstruction == YpiInstructionKind.Double */)
							select i;
				info.Colors.Clear();
				info.Ycolors.Clear();
				// Here RefColorIndex starts at 0, so it stays 0 when toRow contributes no color.
				info.RefColorIndex = 0;
				if (filtered2 != null)
				{
					foreach (IRowData row2 in filtered2)
					{
						Tuple<Key16, Key16> tuple2 = this.GetColorFromRange(row2, info.FromNeedleOrg, info.ToNeedleOrg, null);
						if (Key16.Empty.Key != tuple2.Item1.Key)
						{
							info.Colors.Add(tuple2.Item1);
							info.Ycolors.Add(tuple2.Item2);
							if (row2 == toRow)
							{
								info.RefColorIndex = info.Colors.Count - 1;
							}
						}
					}
				}
			}
			// Rows from fromRow up to but not including toRow lose the original range. With
			// fromRow 10 and toRow 7, rows 10, 9 and 8 are cleared; equal row indices clear
			// nothing.
			IRowData iterationRow = fromRow;
			if (fromRow.RowIndex > toRow.RowIndex)
			{
				while (iterationRow.RowIndex > toRow.RowIndex)
				{
					this.ClearRangeInRow(iterationRow, info.FromNeedleOrg, info.ToNeedleOrg, true);
					iterationRow = iterationRow.State.GetPreviousRow(iterationRow);
				}
			}
			if (fromRow.RowIndex < toRow.RowIndex)
			{
				while (iterationRow.RowIndex < toRow.RowIndex)
				{
					this.ClearRangeInRow(iterationRow, info.FromNeedleOrg, info.ToNeedleOrg, true);
					iterationRow = iterationRow.State.GetNextRow(iterationRow);
				}
			}
		}

		/// <summary>
		/// Returns true only if the range knits and can be extended to a needle whose TechnikFlags
		/// low bit bounds it. FromNeedle (left border) or ToNeedle (right border) of info is moved
		/// as a side effect. When neither border flag is set, no extension happens and the result
		/// is false.
		/// </summary>
		private bool GetKnittingRange(IRowData row, RangeInfo info, bool isShapeBorderLeft, bool isShapeBorderRight)
		{
			bool ret = false;
			int posNud = 0;
			int faktor = 0;
			NeedleActionId[] naFront;
			row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out naFront);
			NeedleActionId[] naRear;
			row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out naRear);
			INeedleDataFormFlags formFlags = row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.TechnikFlags);
			// A range that is not knitting gives false at once, and info is left untouched.
			if (this.sharedMethods.IsRangeKnitting(row, info.FromNeedle, info.ToNeedle))
			{
				if (isShapeBorderLeft)
				{
					// On a left border the scan starts at ToNeedle, so that needle must knit on
					// the front or the rear bed.
					if (!NeedleActionIdExtensionInData.IsKnitting(naFront[info.ToNeedle]) && !NeedleActionIdExtensionInData.IsKnitting(naRear[info.ToNeedle]))
					{
						return false;
					}
				}
				else if (isShapeBorderRight && !NeedleActionIdExtensionInData.IsKnitting(naFront[info.FromNeedle]) && !NeedleActionIdExtensionInData.IsKnitting(naRear[info.FromNeedle]))
				{
					return false;
				}
				if (isShapeBorderLeft)
				{
					// Scans down from ToNeedle. With ToNeedle 30 and the low bit set at needle 25,
					// needles 30..26 are counted and FromNeedle becomes 26. If no bit is found,
					// posNud stays 0 and FromNeedle becomes 0.
					for (int i = info.ToNeedle; i >= 0; i--)
					{
						// DistToKnit caps how many needles may be passed; 0 means no cap. With
						// DistToKnit 3 in the example above, the scan gives up at needle 27.
						if (faktor >= info.DistToKnit && info.DistToKnit != 0)
						{
							return false;
						}
						if (false /* other version: naFront[i] == NeedleActionId.Inactive */)
						{
							posNud = i + 1;
							break;
						}
						if ((1 & (int)formFlags[i]) != 0)
						{
							posNud = i + 1;
							break;
						}
						ret = true;
						faktor++;
					}
					// If the very first needle scanned carries the flag, ret stays false and
					// FromNeedle is not changed.
					if (ret)
					{
						info.FromNeedle = posNud;
					}
				}
				else if (isShapeBorderRight)
				{
					// Scans up from FromNeedle. Here the flagged needle itself becomes ToNeedle,
					// whereas the left scan stops one needle short of the flag.
					for (int i = info.FromNeedle; i < State.NrOfNeedles; i++)
					{
						if (faktor >= info.DistToKnit && info.DistToKnit != 0)
						{
							return false;
						}
						if (false /* other version: naFront[i] == NeedleActionId.Inactive */)
						{
							posNud = i - 1;
							break;
						}
						if ((1 & (int)formFlags[i]) != 0)
						{
							posNud = i;
							break;
						}
						ret = true;
						// Reaching the last needle without a flag extends the range to the end of
						// the bed.
						if (i == State.NrOfNeedles - 1)
						{
							posNud = State.NrOfNeedles - 1;
						}
						faktor++;
					}
					if (ret)
					{
						info.ToNeedle = posNud;
					}
				}
				if (isShapeBorderLeft)
				{
					// The new left end must sit just right of a flagged needle, unless it is
					// needle 0.
					if (info.FromNeedle != 0 && true /* other version: naFront[info.FromNeedle - 1] != NeedleActionId.Inactive */ && (1 & (int )formFlags[info.FromNeedle - 1]) == 0)
						{
						return false;
					}
				}
				else if (isShapeBorderRight && info.ToNeedle != State.NrOfNeedles - 1 && true /* other version: naFront[info.ToNeedle + 1] != NeedleActionId.Inactive */ && (1 & (int )formFlags[info.ToNeedle]) == 0)
					{
					return false;
				}
				// ret is true only when at least one needle was passed before the scan stopped.
				return ret;
			}
			return false;
		}

		/// <summary>
		/// Writes colorIndex and a carrier key over count needles from start, and writes the data
		/// back to the row. Returns false if a weft-carrying plating color was reported, but the
		/// writes are kept.
		/// </summary>
		private bool SetColorToRange(IRowData row, int start, int count, Key16 colorIndex, Key16 ycolorIndex)
		{
			bool success = true;
			INeedleDataNeedleActionFront naFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
			INeedleDataNeedleActionRear naRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
			INeedleDataColorIndexFrontRw colorFront = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
			INeedleDataColorIndexRearRw colorRear = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
			INeedleDataYcDefinitionColorKeyFrontRw ycFront = row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
			INeedleDataYcDefinitionColorKeyRearRw ycRear = row.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();
			if (row.State.PatternProject.PatternCollection != null)
			{
				ITableRefYc tableYc = row.State.PatternProject.PatternCollection.MachineData.Attrib.BaseData.TableYc;
				// A carrier key is looked up only when none was passed in and tableYcRef is set.
				if (this.tableYcRef != null && ycolorIndex.Key == 0)
				{
					Key16 ycIndex;
					// Lookup order is the cache, then a carrier assigned to this color in
					// tableYcRef, then that table's TableTechnicColor entry. Only nonzero results
					// are cached.
					if (this.dictColorYcColor.TryGetValue(colorIndex, out ycIndex))
					{
						ycolorIndex = ycIndex;
					}
					else
					{
						// FirstOrDefault takes the first matching carrier, and a miss gives key 0.
						ITableItemRefYc ycItem = this.tableYcRef.FirstOrDefault((ITableItemRefYc i) => i.AssignedYarnColor.Key == colorIndex.Key);
						ycolorIndex = (Key16)((ycItem == null) ? (ushort)0 : ((ITableItemRefBase)ycItem).Key.Key);
						if (0 < ycolorIndex.Key)
						{
							this.dictColorYcColor.Add(colorIndex, ycolorIndex);
						}
					}
					if (ycolorIndex.Key == 0 && this.tableYcRef.TableTechnicColor.ContainsKey(colorIndex))
					{
						ycolorIndex = this.tableYcRef.TableTechnicColor[colorIndex].AssignedYarnCarrierKey;
					}
					if (ycolorIndex.Key == 0)
					{
						if (this.dictColorYcColor.TryGetValue(colorIndex, out ycIndex))
						{
							ycolorIndex = ycIndex;
						}
						else
						{
							// As a last resort the machine-data carrier table is searched with the
							// same cache and TableTechnicColor steps.
							ITableItemRefYc ycItem2 = tableYc.FirstOrDefault((ITableItemRefYc i) => i.AssignedYarnColor.Key == colorIndex.Key);
							ycolorIndex = (Key16)((ycItem2 == null) ? (ushort)0 : ((ITableItemRefBase)ycItem2).Key.Key);
							if (0 < ycolorIndex.Key)
							{
								this.dictColorYcColor.Add(colorIndex, ycolorIndex);
							}
						}
						if (ycolorIndex.Key == 0 && tableYc.TableTechnicColor.ContainsKey(colorIndex))
						{
							ycolorIndex = tableYc.TableTechnicColor[colorIndex].AssignedYarnCarrierKey;
						}
						if (ycolorIndex.Key != 0)
						{
							// A carrier found in the machine table must already be in
							// State.UsedYarnCarriers; otherwise an exception stops the whole
							// operation.
							if (!State.UsedYarnCarriers.Contains(ycolorIndex))
							{
								throw new Exception(string.Format("{0} should be used!", ycolorIndex));
							}
							// The found carrier is assigned this color in tableYcRef, so a later
							// search of tableYcRef can match it directly.
							this.tableYcRef[ycolorIndex].AssignedYarnColor = colorIndex;
						}
					}
					if (ycolorIndex.Key == 0)
					{
						// Colors left without any carrier are collected in setYCColors.
						this.setYCColors.Add(colorIndex);
					}
				}
			}
			// The color index is written only on needles that have none yet, but the carrier key
			// is written on every needle in the range.
			for (int j = start; j < start + count; j++)
			{
				if (colorFront[j].Key == 0)
				{
					colorFront[j] = colorIndex;
					ycFront[j] = ycolorIndex;
				}
				else
				{
					ycFront[j] = ycolorIndex;
				}
				if (colorRear[j].Key == 0)
				{
					colorRear[j] = colorIndex;
					ycRear[j] = ycolorIndex;
				}
				else
				{
					ycRear[j] = ycolorIndex;
				}
				// Needles with action Not on both beds have their colors and carrier keys set back
				// to 0.
				if ((naFront[j] == NeedleActionId.Not && naRear[j] == NeedleActionId.Not) || false /* other version: naFront[j] == NeedleActionId.Inactive */)
				{
					colorFront[j] = (Key16)0;
					colorRear[j] = (Key16)0;
					ycFront[j] = (Key16)0;
					ycRear[j] = (Key16)0;
				}
			}
			row.Set(NeedleDataKind.ColorIndexFront, colorFront);
			row.Set(NeedleDataKind.ColorIndexRear, colorRear);
			row.Set(NeedleDataKind.YcDefinitionColorKeyFront, ycFront);
			row.Set(NeedleDataKind.YcDefinitionColorKeyRear, ycRear);
			// A plating color is reported at most once, when any of its plating table entries
			// carries a nonzero weft flag. The message points at needle start in this row.
			if (TableColorTypes.PlatingColor == colorIndex.GetTableColorType() && !this.setErrorColors.Contains(colorIndex) && this.tablePlating.Any(delegate(ITableItemRefPlatingColor item)
			{
				return ((ITableItemRefBase)item).Key.Key == colorIndex.Key && item.GetColorAndWeftYarnFlags().Any(delegate((Key16, WeftYarnFlags) a)
				{
					return a.Item2 != 0;
				});
			}))
			{
				Position<uint> pos;
				List<string> lst = new List<string>();
				int start_ = start;
				pos = State.GetPositionIdsAtIndex(start_, row.RowIndex);
				lst.Add(this.searchSyntaxGenerator.SearchPointById(pos.X, pos.Y));
				AddMessage(new BIO_PlatingColorIsWeftMessage(State, lst, pos));
				this.setErrorColors.Add(colorIndex);
				success = false;
			}
			// The same check is made for the carrier key against the plating yarn-carrier table,
			// sharing setErrorColors with the color check.
			if (TableColorTypes.PlatingYcColor == ycolorIndex.GetTableColorType() && !this.setErrorColors.Contains(ycolorIndex) && this.tablePlatingYc.Any(delegate(ITableItemRefPlatingYarnCarrier item)
			{
				return ((ITableItemRefBase)item).Key.Key == ycolorIndex.Key && item.GetColorAndWeftYarnFlags().Any(delegate((Key16, WeftYarnFlags) a)
				{
					return a.Item2 != 0;
				});
			}))
			{
				Position<uint> pos;
				List<string> lst = new List<string>();
				int start_ = start;
				pos = State.GetPositionIdsAtIndex(start_, row.RowIndex);
				lst.Add(this.searchSyntaxGenerator.SearchPointById(pos.X, pos.Y));
				AddMessage(new BIO_PlatingColorIsWeftMessage(State, lst, pos));
				this.setErrorColors.Add(ycolorIndex);
				success = false;
			}
			return success;
		}
	}
}
