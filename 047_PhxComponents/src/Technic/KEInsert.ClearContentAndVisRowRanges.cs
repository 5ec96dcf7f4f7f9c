using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Component = Phx.Components.Data.PatternData.Tables.TableKind;

namespace Phx.Components.Technic
{
	internal partial class KEInsert : IKEInsert
	{
		public void ClearContent(IRowData rowData, int nxFrom, int nCount, NeedleDataKind dataKindMask, IDefaultNeedleData defaultData, bool bEmpty)
		{
			if (rowData == null)
				return;

			// Clamps the count so the whole-row test and the fills do not overshoot the row end. Example: with
			// 100 needles, nxFrom 90 and nCount 20, nrCount is 10.
			var nrCount = nCount = Math.Min(rowData.State.NrOfNeedles - nxFrom, nCount);
			// Whole-row test: true only when nxFrom is 0 and the clamped count covers every
			// needle.
			bool bAll = nrCount == rowData.State.NrOfNeedles;

			foreach (NeedleDataKind dataKind in needleDataKindsAll)
			{
				// Only kinds selected in the mask are touched; kinds with no case below are
				// skipped silently.
				if ((dataKind & dataKindMask) == 0)
					continue;

				switch (dataKind)
				{
					case NeedleDataKind.Selection:
						{
							// Clearing a whole row to its default value sets the data to null
							// instead of filling it. Clearing to the empty value always fills,
							// even over the whole row.
							if (bAll && !bEmpty)
							{
								rowData.Set(dataKind, null); //Value 0 = i default!
							}
							else
							{
								var nRanges = rowData.GetOrDefault<INeedleDataRangeMarks>(dataKind).GetWriteable();
								// A null writeable buffer skips only this kind; the remaining
								// kinds are still processed.
								if (nRanges == null)
									continue;

								var val = bEmpty ? defaultData.GetEmptyValue(dataKind) : defaultData.GetDefaultValue(dataKind);
								// The fill loops use nCount, clamped to the row end like nrCount.
								for (int n = nxFrom; n < nxFrom + nCount; n++)
									nRanges[n] = (NeedleRangeMark)val;
								rowData.Set(dataKind, nRanges);
							}
							break;
						}
					case NeedleDataKind.SymbolId:
						{
							if (bAll && !bEmpty)
							{
								rowData.Set(dataKind, null); //Value 0 = i default!
							}
							else
							{
								var nSymbols = rowData.GetOrDefault<INeedleDataSymbolId>(dataKind).GetWriteable();
								if (nSymbols == null)
									continue;

								var val = bEmpty ? defaultData.GetEmptyValue(dataKind) : defaultData.GetDefaultValue(dataKind);
								for (int n = nxFrom; n < nxFrom + nCount; n++)
									nSymbols[n] = (SymbolId)val;

								rowData.Set(dataKind, nSymbols);
							}
							break;
						}
					case NeedleDataKind.ColorIndexFront:
					// other version: case NeedleDataKind.ColorsFront:
					// case NeedleDataKind.ColorsBack:
						{
							if (bAll && !bEmpty)
							{
								rowData.Set(dataKind, null); //Value 0 = i default!
							}
							else
							{
								var nColors = rowData.GetOrDefault<INeedleDataBase<KeKey16>>(dataKind).GetWriteable();
								if (nColors == null)
									continue;

								var val = (KeKey16)(bEmpty ? defaultData.GetEmptyValue(dataKind) : defaultData.GetDefaultValue(dataKind));
								nColors.Fill(nxFrom, nCount, val);
								rowData.Set(dataKind, nColors);
							}
							break;
						}
					// other version: case NeedleDataKind.ColorsYarnCarrier:
						// {
							// if (bAll && !bEmpty)
							// {
								// rowData.Set(dataKind, null); //Value 0 = i default!
							// }
							// else
							// {
								// var nColorsYc = rowData.GetOrDefault<INeedleDataBase<JKey16>>(dataKind).GetWriteable();
								// if (nColorsYc == null)
									// continue;
// 
								// var val = (JKey16)(bEmpty ? defaultData.GetEmptyValue(dataKind) : defaultData.GetDefaultValue(dataKind));
								// nColorsYc.Fill(nxFrom, nCount, val);
								// rowData.Set(dataKind, nColorsYc);
							// }
							// break;
						// }
					// case NeedleDataKind.ColorsStola:
					// case NeedleDataKind.ColorsIntarsia:
					// case NeedleDataKind.ColorsPlating:
					// case NeedleDataKind.ColorsStructure:
					// case NeedleDataKind.ColorsModule:
					// case NeedleDataKind.ColorsTransfer:
					// case NeedleDataKind.ColorsLayer:
					// case NeedleDataKind.ColorsAlignment:
						// {
							// if (bAll && !bEmpty)
							// {
								// rowData.Set(dataKind, null); //Value 0 = i default!
							// }
							// else
							// {
								// var nColorsStola = rowData.GetOrDefault<INeedleDataBase<Key16>>(dataKind).GetWriteable();
								// if (nColorsStola == null)
									// continue;
// 
								// var val = (Key16)(bEmpty ? defaultData.GetEmptyValue(dataKind) : defaultData.GetDefaultValue(dataKind));
								// nColorsStola.Fill(nxFrom, nCount, val);
								// rowData.Set(dataKind, nColorsStola);
							// }
							// break;
						// }
					case NeedleDataKind.StitchLengthSecondFront:
					case NeedleDataKind.StitchLengthSecondRear:
						{
							if (bAll && !bEmpty)
							{
								rowData.Set(dataKind, null); //Value 0 = i default!
							}
							else
							{
								var nStl = rowData.GetOrDefault<INeedleDataBase<StitchLengthSecondKind>>(dataKind).GetWriteable();
								if (nStl == null)
									continue;

								var val = bEmpty ? defaultData.GetEmptyValue(dataKind) : defaultData.GetDefaultValue(dataKind);
								nStl.Fill(nxFrom, nCount, (StitchLengthSecondKind)val);
								rowData.Set(dataKind, nStl);
							}
							break;
						}
					// other version: case NeedleDataKind.Patra:
					// case NeedleDataKind.PatraBack:
						// {
							// if (bAll && !bEmpty)
							// {
								// rowData.Set(dataKind, null); //Value 0 = i default!
							// }
							// else
							// {
								// var nPatra = rowData.GetOrDefault<INeedleDataBase<NeedleActionId>>(dataKind).GetWriteable();
								// if (nPatra == null)
									// continue;
// 
								// var val = bEmpty ? defaultData.GetEmptyValue(dataKind) : defaultData.GetDefaultValue(dataKind);
								// nPatra.Fill(nxFrom, nCount, (NeedleActionId)val);
								// rowData.Set(dataKind, nPatra);
							// }
							// break;
						// }
					// case NeedleDataKind.Plating:
					// case NeedleDataKind.PlatingBack:
						// {
							// if (bAll && !bEmpty)
							// {
								// rowData.Set(dataKind, null); //Value 0 = i default!
							// }
							// else
							// {
								// var nPlating = rowData.GetOrDefault<INeedleDataBase<NeedleActionId>>(dataKind).GetWriteable();
								// if (nPlating == null)
									// continue;
// 
								// var val = bEmpty ? defaultData.GetEmptyValue(dataKind) : defaultData.GetDefaultValue(dataKind);
								// nPlating.Fill(nxFrom, nCount, (NeedleActionId)val);
								// rowData.Set(dataKind, nPlating);
							// }
							// break;
						// }
					// case NeedleDataKind.TransferAttributes:
					// case NeedleDataKind.TransferAttributesBack:
					// case NeedleDataKind.RackingAttributes:
					// case NeedleDataKind.SinkerAttributes:
					// case NeedleDataKind.TakeDownAttributes:
					// case NeedleDataKind.KnitInAttributes:
						// {
							// if (bAll && !bEmpty)
							// {
								// rowData.Set(dataKind, null); //Value 0 = i default!
							// }
							// else
							// {
								// var nTransfer = rowData.GetOrDefault<INeedleDataBase<byte>>(dataKind).GetWriteable();
								// if (nTransfer == null)
									// continue;
// 
								// var toVal = bEmpty ? defaultData.GetEmptyValue(dataKind) : defaultData.GetDefaultValue(dataKind);
								// nTransfer.Fill(nxFrom, nCount, (byte)toVal);
								// rowData.Set(dataKind, nTransfer);
							// }
							// break;
						// }
					// case NeedleDataKind.NeedleState:
						// {
							// if (bAll && !bEmpty)
							// {
								// rowData.Set(dataKind, null); //Value 0 = i default!
							// }
							// else
							// {
								// var nNeedleState = rowData.GetOrDefault<INeedleDataBase<SelectionKind>>(dataKind).GetWriteable();
								// if (nNeedleState == null)
									// continue;
// 
								// var val = bEmpty ? defaultData.GetEmptyValue(dataKind) : defaultData.GetDefaultValue(dataKind);
								// nNeedleState.Fill(nxFrom, nCount, (SelectionKind)val);
								// rowData.Set(dataKind, nNeedleState);
							// }
							// break;
						// }
					// case NeedleDataKind.NeedleQuality:
						// {
							// if (bAll && !bEmpty)
							// {
								// rowData.Set(dataKind, null); //Value 0 = i default!
							// }
							// else
							// {
								// var nNeedleQuality = rowData.GetOrDefault<INeedleDataBase<uint>>(dataKind).GetWriteable();
								// if (nNeedleQuality == null)
									// continue;
// 
								// var val = (uint) (bEmpty ? defaultData.GetEmptyValue(dataKind) : defaultData.GetDefaultValue(dataKind));
								// nNeedleQuality.Fill(nxFrom, nCount, val);
								// rowData.Set(dataKind, nNeedleQuality);
							// }
							// break;
						// }
// 
					// case NeedleDataKind.ForcedNeedle:
					// case NeedleDataKind.ForcedNeedleBack:
					// case NeedleDataKind.NeedleGroup:
						// {
							// if (bAll && !bEmpty)
							// {
								// rowData.Set(dataKind, null); //Value 0 = i default!
							// }
							// else
							// {
								// var nForcedNeedle = rowData.GetOrDefault<INeedleDataBase<ushort>>(dataKind).GetWriteable();
								// if (nForcedNeedle == null)
									// continue;
// 
								// var val = (ushort) (bEmpty ? defaultData.GetEmptyValue(dataKind) : defaultData.GetDefaultValue(dataKind));
								// nForcedNeedle.Fill(nxFrom, nCount, (ushort) val);
								// rowData.Set(dataKind, nForcedNeedle);
							// }
							// break;
						// }
				}
			}
		}

		// other version: /// <summary>
		// /// Maps a control data kind to its table kind. Several design and technic kinds share one
		// /// table kind, such as DesignXPlat and TechnicXPlat both giving KeXPlat. Unmapped kinds
		// /// give Component.None.
		// /// </summary>
		// public Component GetTableItemFromControlDataKind(ControlDataKind dataKind)
		// {
			// //If you need some components not provided with keys in ControlDataKind yet just add them!
			// switch (dataKind)
			// {
				// case ControlDataKind.Presets: return Component.Presets;
				// case ControlDataKind.DesignRackMeshData: return Component.KeRackMesh;
				// case ControlDataKind.DesignTableSetting: return Component.KeDesignTableSet;
				// case ControlDataKind.DesignXPlat: return Component.KeXPlat;
				// case ControlDataKind.TechnicXPlat: return Component.KeXPlat;
				// case ControlDataKind.DesignYPlat: return Component.KeYPlat;
				// case ControlDataKind.TechnicYPlat: return Component.KeYPlat;
				// case ControlDataKind.DesignRacking: return Component.KeRacking;
				// case ControlDataKind.TechnicRacking: return Component.KeRacking;
				// case ControlDataKind.Ycs: return Component.YarnCarrier;
				// case ControlDataKind.StitchLength: return Component.StitchLength;
				// case ControlDataKind.XFixPlatinesColor: return Component.FixPlatines;
				// case ControlDataKind.DesignRapport: return Component.KeRapport;
				// case ControlDataKind.RemoteControl: return Component.RemoteControl;
				// case ControlDataKind.TakeDownMain: return Component.TakeDown;
				// case ControlDataKind.Fabric: return Component.Fabric;
				// case ControlDataKind.DesignSinker: return Component.KeSinker;
				// case ControlDataKind.ColorAlignment: return Component.StructureJacquardProperties;
				// default:
					// return Component.None;
			// }
		// }

		/// <summary>
		/// Row is suitable as insert destination
		/// </summary>
		/// <param name="rowInfoDataSrc"></param>
		/// <param name="rowInfoDataDest">Row infos to be anylized</param>
		/// <param name="isAlignmentColor"></param>
		/// <param name="isAlignmentColorDesign"></param>
		/// <param name="nxDest"></param>
		/// <param name="searchAreaDest"></param>
		/// <param name="hasConsiderKwLayer"></param>
		/// <param name="bFirst"></param>
		/// <returns>false = row is unsuitable; true = is suitable</returns>
		public bool RowCanBeUsed(RowInfoData rowInfoDataSrc, RowInfoData rowInfoDataDest, bool isAlignmentColor, bool isAlignmentColorDesign, int nxDest, PhxSpan<int> searchAreaDest, bool hasConsiderKwLayer, bool bFirst = false)
		{
			// Protected destination rows are rejected before any type check, and only while
			// HasNotOverWriteAdditionalRows is set.
			if (HasNotOverWriteAdditionalRows)
			{
				if (protectedDestinationRows != null)
				{
					if (protectedDestinationRows.Contains(rowInfoDataDest.IRowData))
						return false;
				}
			}

			// A destination qualifies when its row type is either the same as the source's or
			// compatible with it; the color checks below can only turn a qualifying row down.
			var bResult = rowInfoDataSrc.SameRowType(rowInfoDataDest, nxDest, searchAreaDest, true, hasConsiderKwLayer)
				|| rowInfoDataSrc.CompatibleRowType(rowInfoDataDest, nxDest, searchAreaDest, hasConsiderKwLayer, bFirst);

			// Color matching applies only when the source is a knit row and only when
			// isAlignmentColor is set.
			if (bResult && rowInfoDataSrc.IsKnitRow)
			{
				//Should colors be considered when choosing an uyt/uy for insert?
				if (isAlignmentColor)
				{
					if (isAlignmentColorDesign)
					{
						//If BOTH jacquards to be worked on contain colors (which don't match),
						//consider the row as INVALID destination!
						//Otherwise (if any of these doesn't contain colors at all), it's fine!
						if (!rowInfoDataDest.ColorKey16s.Overlaps(rowInfoDataSrc.ColorKey16s)
							&& rowInfoDataSrc.ColorKey16s.Any() 
							&& rowInfoDataDest.ColorKey16s.Any())
							bResult = false;
					}
					else
					{

						// Same rule as for design colors, applied to the yarn carrier color keys:
						// the row is rejected only when both sets are non-empty and share no key.
						if (!rowInfoDataDest.ColorYCKey16s.Overlaps(rowInfoDataSrc.ColorYCKey16s)
							&& rowInfoDataSrc.ColorYCKey16s.Any()
							&& rowInfoDataDest.ColorYCKey16s.Any())
							bResult = false;
					}
				}
			}

			return bResult;
		}

		/// <summary>
		/// Splits all rows into groups that share a visual row number, in row order. A null state
		/// gives an empty list. A group can be empty when no row in it matches rowType.
		/// </summary>
		public IList<IList<IRowData>> GetVisRowRange(IStateDataBase stateData, RowDataType rowType)
		{
			var result = new List<IList<IRowData>>();
			if (stateData != null)
			{
				// The index advances inside the callee: the out parameter receives the last row
				// index of the visual row just gathered, and the n++ then moves to the first row
				// after it. Each visual row is therefore gathered once, starting from its first
				// row.
				for (int n = 0; n < stateData.Rows.Count;)
				{
					result.Add(GetVisRowRange(stateData, stateData.Rows[n].RowId, rowType, out n));
					n++;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the rows sharing the visual row number of the row with this id, in row index
		/// order, filtered by rowType. Returns null and a last index of -1 when the id is not
		/// found.
		/// </summary>
		public IList<IRowData> GetVisRowRange(IStateDataBase stateData, uint rowId, RowDataType rowType, out int lastRowIndex)
		{
			var rows = new List<IRowData>();
			List<IRowData> beforeRows = new List<IRowData>();
			lastRowIndex = -1;

			IRowData row = stateData.GetRowByUid(rowId);
			var rD = row ;
			if (rD == null)
				return null;

			var rIndex = rD.RowIndex;
			var visRowCJ = rD.VisualRowNumber;

			//Look for virtual JNS repeats BEFORE current row
			var n = rIndex - 1;
			var bAdded = false;
			// Walks backwards from the row before the current one and stops at the first row with
			// a different visual row number, so only contiguous rows sharing it are collected.
			for (; 0 <= n; n--)
			{
				rD = stateData.GetRowByIndex(n) ;
				if (visRowCJ != rD.VisualRowNumber)
					break;


				if ((rowType & RowDataType.DesignRowType) != 0 && rD.IsDesignRow
					|| (rowType & RowDataType.TechnicRowType) != 0 && rD.IsTechnicalRow)
				{
					bAdded = true;
					beforeRows.Add(rD);
				}
			}

			// Rows before the current one were collected walking backwards; reversing restores
			// ascending row index order before the current row is appended.
			if (bAdded)
			{
				beforeRows.Reverse();
				rows.AddRange(beforeRows);
			}

			//Add current row
			if ((rowType & RowDataType.DesignRowType) != 0 && row.IsDesignRow
				||(rowType & RowDataType.TechnicRowType) != 0 && row.IsTechnicalRow)
			{
				rows.Add(row);
			}
			

			//Look for virtual JNS repeats AFTER current row
			n = rIndex + 1;
			// Walks forwards from the row after the current one under the same contiguity rule as
			// the backward walk.
			for (; n < stateData.NrOfRows; n++)
			{
				rD = stateData.GetRowByIndex(n) ;
				if (visRowCJ != rD.VisualRowNumber)
					break;


				if ((rowType & RowDataType.DesignRowType) != 0 && rD.IsDesignRow
					|| (rowType & RowDataType.TechnicRowType) != 0 && rD.IsTechnicalRow)

				{
					rows.Add(rD);

				}
			}

			// n stops at the first row of another visual row or at NrOfRows, so n - 1 is the last
			// row index belonging to this visual row, even when that row was filtered out by
			// rowType.
			lastRowIndex = n - 1;

			return rows;
		}

		/// <summary>
		/// Finds the first row carrying this visual row number and gathers its group from there.
		/// Returns null when the state, its rows or a matching row is missing.
		/// </summary>
		public IList<IRowData> GetVisRowRange(IStateDataBase stateData, int visualRow, RowDataType rowType, out int lastRowIndex)
		{
			lastRowIndex = -1;
			//Function should mimic exacly PhxProdUiWpfModels" DataEngineSolid;
			var allRows = stateData?.Rows?.ToArray();
			if (allRows == null)
				return null;

			var row = Array.Find<IRowData>(allRows, i => visualRow == i.VisualRowNumber);
			if (row == null)
				return null;

			return GetVisRowRange(stateData, row.RowId, rowType, out lastRowIndex);
		}
	}
}
