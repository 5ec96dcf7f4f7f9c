/*
 * Expands color-arrangement (CA) rows of the pattern state into knit rows and then runs the
 * follow-up shape, needle and transfer steps. Run walks the update range row by row through
 * GetNextRow, groups consecutive rows that share a CA key, and asks ExpandKnitRows to expand each
 * group. The group's results are collected in expandedState, and a repeated flush block writes
 * them back over the source rows, growing or shrinking State to fit. Keys that cannot be expanded
 * are recorded and skipped, and warnings are gathered in caExpandErrorMessages. CreateSrcRowList
 * snapshots the source rows of a CA, and SafeOriginalColorData stores a backup copy of each
 * non-auto CA row in its metadata.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
	public partial class ProcessUnitExpandCa : ProcessUnitExpandedBase, IProcessUnitExpandCa
	{
		/// <summary>
		/// Returns false when ModifyShapeAndAdditionalData fails or when an expansion aborted the
		/// loop. An abort still runs the post-loop steps, but it discards the pending group's
		/// write-back.
		/// </summary>
		private bool Run()
		{
			// lastCaKey is the key of the group being expanded. lastDupInfo is the key of a CA
			// that was rejected as invalid or as warp-only, so that the following rows with that
			// key are skipped without calling CreateOrGetDupCa again.
			KeKey16 lastCaKey = KeKey16.Empty;
			KeKey16 lastDupInfo = KeKey16.Empty;
			CaCloneData caData = null;
			// startRow is reassigned by GetNextRow and also advanced by ExpandKnitRows through
			// ref. maxRow bounds the walk by its row ID.
			IRowData startRow = FirstUpdateRow;
			IRowData maxRow = LastUpdateRow;
			// stopRowIndex holds the index of the last row that was skipped (no CA, or a rejected
			// key). Its RackingRearValue seeds the next expansion.
			int stopRowIndex = -1;
			int counter = 0;
			bool abortAfterLoop = false;
			colorsChecked = new List<Key16>();
			// The machine counts as a warp machine if it supports any one of the three Autarc warp
			// yarn-carrier types. CAs with warp support are rejected when this is false.
			isWarpMc = MachineData.Attrib.SupportedYc.PossibleYcTypes.Any((IMcAttribSupportedYcItem ycItem) => ycItem.YcType == YcType.AutarcWarp1Inch || ycItem.YcType == YcType.AutarcWarp2Inch || ycItem.YcType == YcType.AutarcWarpHole);
			// lastTargetRowIdx is the State index of the first source row of the pending group, or
			// -1 if no group is pending. currSrcRowIdx is the index of the last source row the
			// group consumed. The flush only runs when both are set and currSrcRowIdx >=
			// lastTargetRowIdx.
			int lastTargetRowIdx = -1;
			int currSrcRowIdx = -1;
			sbyte lastRackingRearValue = 0;
			// The first call (counter 0) yields FirstUpdateRow itself, and each later call yields
			// the row after startRow. Rows are looked up by ID, so rows inserted or removed by a
			// flush do not throw the walk off.
			while (GetNextRow(startRow.RowId, maxRow.RowId, counter, out startRow))
			{
				counter = 1;
				IControlDataCA caKey = startRow.GetOrDefault<IControlDataCA>(ControlDataKind.CA);
				// A row without a CA key ends any pending group. That group is flushed, and the
				// row becomes the racking source for the next group.
				if (!caKey.Key.HasValue)
				{
					if (lastTargetRowIdx != -1 && currSrcRowIdx >= lastTargetRowIdx)
					{
						// rowCnt8 is the number of source rows the group covered. For example,
						// with lastTargetRowIdx 10 and currSrcRowIdx 13 it is 4. With 6 expanded
						// rows, 2 rows are inserted at index 13. With 3 expanded rows, diff3 is 1
						// and row 13 is removed.
						int rowCnt8 = currSrcRowIdx - lastTargetRowIdx + 1;
						if (rowCnt8 < expandedState.Count)
						{
							State.InsertRows(currSrcRowIdx, expandedState.Count - rowCnt8, true, false, false);
						}
						else if (rowCnt8 > expandedState.Count)
						{
							int diff3 = rowCnt8 - expandedState.Count;
							State.RemoveRows(currSrcRowIdx - diff3 + 1, diff3);
						}
						// After the resize, rows lastTargetRowIdx through lastTargetRowIdx +
						// expandedState.Count - 1 match the expanded rows one-to-one. Each row
						// gets the expanded caches, the visual row number, and any set metadata as
						// custom entries.
						for (int i3 = 0; i3 < expandedState.Count; i3++)
						{
							IRowData row12 = State.GetRowByIndex(lastTargetRowIdx + i3);
							expandedState[i3].CopyCachesToRow(row12, true, true);
							row12.VisualRowNumber = expandedState[i3].VisualRowNumber;
							if (expandedState[i3].MetaData.DoSuppressKnitIn)
							{
								row12.MetaData.SetCustomMetaData("DoSuppressKnitIn", new CustomMetaDataItem
								{
									Value = true
								});
							}
							if (expandedState[i3].MetaData.CaInternalInformation != null)
							{
								row12.MetaData.SetCustomMetaData("CaInternalInformation", new CustomMetaDataItem
								{
									Value = expandedState[i3].MetaData.CaInternalInformation
								});
							}
							if (expandedState[i3].MetaData.StitchLengthFromControlColumn != null)
							{
								row12.MetaData.SetCustomMetaData("StitchLengthFromControlColumn", new CustomMetaDataItem
								{
									Value = expandedState[i3].MetaData.StitchLengthFromControlColumn
								});
							}
							if (expandedState[i3].MetaData.CaConditionalData != null)
							{
								row12.MetaData.SetCustomMetaData("CaConditionalNumbers", new CustomMetaDataItem
								{
									Value = expandedState[i3].MetaData.CaConditionalData
								});
							}
						}
						// The first flush of the run fixes the start of the updated range, which
						// stays at int.MaxValue until then. Every flush moves the end to its own
						// last written row.
						if (FirstUpdateRowIndexAfterExpandCa == int.MaxValue)
						{
							FirstUpdateRowIndexAfterExpandCa = lastTargetRowIdx;
						}
						LastUpdateRowIndexAfterExpandCa = lastTargetRowIdx + expandedState.Count - 1;
						// Resetting the list and both indices keeps the next group from writing
						// over this one.
						expandedState = new List<CacheRow>();
						lastTargetRowIdx = -1;
						currSrcRowIdx = -1;
					}
					lastDupInfo = KeKey16.Empty;
					stopRowIndex = startRow.RowIndex;
					lastCaKey = KeKey16.Empty;
					continue;
				}
				// A row whose key matches the rejected key is not expanded. lastCaKey is set to it
				// so that a later row with a different key starts a new group.
				if (caKey.Key.Value.Key == lastDupInfo.Key)
				{
					// Same write-back as above; a rejected key also ends the pending group.
					if (lastTargetRowIdx != -1 && currSrcRowIdx >= lastTargetRowIdx)
					{
						int rowCnt7 = currSrcRowIdx - lastTargetRowIdx + 1;
						if (rowCnt7 < expandedState.Count)
						{
							State.InsertRows(currSrcRowIdx, expandedState.Count - rowCnt7, true, false, false);
						}
						else if (rowCnt7 > expandedState.Count)
						{
							int diff2 = rowCnt7 - expandedState.Count;
							State.RemoveRows(currSrcRowIdx - diff2 + 1, diff2);
						}
						for (int i2 = 0; i2 < expandedState.Count; i2++)
						{
							IRowData row11 = State.GetRowByIndex(lastTargetRowIdx + i2);
							expandedState[i2].CopyCachesToRow(row11, true, true);
							row11.VisualRowNumber = expandedState[i2].VisualRowNumber;
							if (expandedState[i2].MetaData.DoSuppressKnitIn)
							{
								row11.MetaData.SetCustomMetaData("DoSuppressKnitIn", new CustomMetaDataItem
								{
									Value = true
								});
							}
							if (expandedState[i2].MetaData.CaInternalInformation != null)
							{
								row11.MetaData.SetCustomMetaData("CaInternalInformation", new CustomMetaDataItem
								{
									Value = expandedState[i2].MetaData.CaInternalInformation
								});
							}
							if (expandedState[i2].MetaData.StitchLengthFromControlColumn != null)
							{
								row11.MetaData.SetCustomMetaData("StitchLengthFromControlColumn", new CustomMetaDataItem
								{
									Value = expandedState[i2].MetaData.StitchLengthFromControlColumn
								});
							}
							if (expandedState[i2].MetaData.CaConditionalData != null)
							{
								row11.MetaData.SetCustomMetaData("CaConditionalNumbers", new CustomMetaDataItem
								{
									Value = expandedState[i2].MetaData.CaConditionalData
								});
							}
						}
						if (FirstUpdateRowIndexAfterExpandCa == int.MaxValue)
						{
							FirstUpdateRowIndexAfterExpandCa = lastTargetRowIdx;
						}
						LastUpdateRowIndexAfterExpandCa = lastTargetRowIdx + expandedState.Count - 1;
						expandedState = new List<CacheRow>();
						lastTargetRowIdx = -1;
						currSrcRowIdx = -1;
					}
					stopRowIndex = startRow.RowIndex;
					lastCaKey = new KeKey16(caKey.Key.Value, KnittingTechnology.Jacquard, MirrorKind.NoMirror);
					continue;
				}
				IColorArrangementData ca = null;
				// A new CA object is fetched when the key changes, and also on every row while the
				// current CA has bind-off. Otherwise the current CA is reused and only its source
				// rows are rebuilt.
				if (caKey.Key.Value.Key != lastCaKey.Key || (caData != null && caData.HasBindOff))
				{
					lastDupInfo = KeKey16.Empty;
					caData = CreateOrGetDupCa(caKey.Key.Value, startRow, tableJacquard, ref ca);
					KeKey16 defaultDupInfo;
					// A missing or invalid CA marks its key as rejected and clears lastCaKey, then
					// flushes the pending group.
					if (caData == null || !caData.IsValid)
					{
						defaultDupInfo = new KeKey16(caKey.Key.Value, KnittingTechnology.Jacquard, MirrorKind.NoMirror);
						lastDupInfo = defaultDupInfo;
						lastCaKey = KeKey16.Empty;
						if (lastTargetRowIdx != -1 && currSrcRowIdx >= lastTargetRowIdx)
						{
							int rowCnt6 = currSrcRowIdx - lastTargetRowIdx + 1;
							if (rowCnt6 < expandedState.Count)
							{
								State.InsertRows(currSrcRowIdx, expandedState.Count - rowCnt6, true, false, false);
							}
							else if (rowCnt6 > expandedState.Count)
							{
								int diff = rowCnt6 - expandedState.Count;
								State.RemoveRows(currSrcRowIdx - diff + 1, diff);
							}
							for (int i = 0; i < expandedState.Count; i++)
							{
								IRowData row = State.GetRowByIndex(lastTargetRowIdx + i);
								expandedState[i].CopyCachesToRow(row, true, true);
								row.VisualRowNumber = expandedState[i].VisualRowNumber;
								if (expandedState[i].MetaData.DoSuppressKnitIn)
								{
									row.MetaData.SetCustomMetaData("DoSuppressKnitIn", new CustomMetaDataItem
									{
										Value = true
									});
								}
								if (expandedState[i].MetaData.CaInternalInformation != null)
								{
									row.MetaData.SetCustomMetaData("CaInternalInformation", new CustomMetaDataItem
									{
										Value = expandedState[i].MetaData.CaInternalInformation
									});
								}
								if (expandedState[i].MetaData.StitchLengthFromControlColumn != null)
								{
									row.MetaData.SetCustomMetaData("StitchLengthFromControlColumn", new CustomMetaDataItem
									{
										Value = expandedState[i].MetaData.StitchLengthFromControlColumn
									});
								}
								if (expandedState[i].MetaData.CaConditionalData != null)
								{
									row.MetaData.SetCustomMetaData("CaConditionalNumbers", new CustomMetaDataItem
									{
										Value = expandedState[i].MetaData.CaConditionalData
									});
								}
							}
							if (FirstUpdateRowIndexAfterExpandCa == int.MaxValue)
							{
								FirstUpdateRowIndexAfterExpandCa = lastTargetRowIdx;
							}
							LastUpdateRowIndexAfterExpandCa = lastTargetRowIdx + expandedState.Count - 1;
							expandedState = new List<CacheRow>();
							lastTargetRowIdx = -1;
							currSrcRowIdx = -1;
						}
						continue;
					}
					// On a machine without warp carriers, a warp-capable CA is rejected. The row
					// is added to a single ECA_CaWithWarpFunctionFound message: the message is
					// created on first use, and later rows only add a pin position and a selection
					// query.
					if (caData.IsWarpSupported && !isWarpMc)
					{
						defaultDupInfo = new KeKey16(caKey.Key.Value, KnittingTechnology.Jacquard, MirrorKind.NoMirror);
						lastDupInfo = defaultDupInfo;
						lastCaKey = KeKey16.Empty;
						// The selection query and pin point at this source row in the CA column,
						// and no target row is set.
						string caQueryString = searchSyntaxGenerator.SearchRowById(startRow.RowId);
						(uint? TargetRowId, uint SourceRowId, ControlDataKind? HighlightedColumn) position = (null, startRow.RowId, ControlDataKind.CA);
						if (!caExpandErrorMessages.ContainsKey(ProcessUnitExpandCaMessageKind.ECA_CaWithWarpFunctionFound))
						{
							IEnumerable<(uint? TargetRowId, uint SourceRowId, ControlDataKind? HighlightedColumn)> pinPositions = new List<(uint? TargetRowId, uint SourceRowId, ControlDataKind? HighlightedColumn)> { position };
							List<string> selectionQueries = new List<string> { caQueryString };
							caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_CaWithWarpFunctionFound] = new ECA_CaWithWarpFunctionFoundMessage(caData.CaName, State, selectionQueries, pinPositions);
						}
						else
						{
							caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_CaWithWarpFunctionFound].PinPositions.Add(position);
							caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_CaWithWarpFunctionFound].SelectionQueries.Add(caQueryString);
						}
						if (lastTargetRowIdx != -1 && currSrcRowIdx >= lastTargetRowIdx)
						{
							int rowCnt5 = currSrcRowIdx - lastTargetRowIdx + 1;
							if (rowCnt5 < expandedState.Count)
							{
								State.InsertRows(currSrcRowIdx, expandedState.Count - rowCnt5, true, false, false);
							}
							else if (rowCnt5 > expandedState.Count)
							{
								int diff5 = rowCnt5 - expandedState.Count;
								State.RemoveRows(currSrcRowIdx - diff5 + 1, diff5);
							}
							for (int i5 = 0; i5 < expandedState.Count; i5++)
							{
								IRowData row14 = State.GetRowByIndex(lastTargetRowIdx + i5);
								expandedState[i5].CopyCachesToRow(row14, true, true);
								row14.VisualRowNumber = expandedState[i5].VisualRowNumber;
								if (expandedState[i5].MetaData.DoSuppressKnitIn)
								{
									row14.MetaData.SetCustomMetaData("DoSuppressKnitIn", new CustomMetaDataItem
									{
										Value = true
									});
								}
								if (expandedState[i5].MetaData.CaInternalInformation != null)
								{
									row14.MetaData.SetCustomMetaData("CaInternalInformation", new CustomMetaDataItem
									{
										Value = expandedState[i5].MetaData.CaInternalInformation
									});
								}
								if (expandedState[i5].MetaData.StitchLengthFromControlColumn != null)
								{
									row14.MetaData.SetCustomMetaData("StitchLengthFromControlColumn", new CustomMetaDataItem
									{
										Value = expandedState[i5].MetaData.StitchLengthFromControlColumn
									});
								}
								if (expandedState[i5].MetaData.CaConditionalData != null)
								{
									row14.MetaData.SetCustomMetaData("CaConditionalNumbers", new CustomMetaDataItem
									{
										Value = expandedState[i5].MetaData.CaConditionalData
									});
								}
							}
							if (FirstUpdateRowIndexAfterExpandCa == int.MaxValue)
							{
								FirstUpdateRowIndexAfterExpandCa = lastTargetRowIdx;
							}
							LastUpdateRowIndexAfterExpandCa = lastTargetRowIdx + expandedState.Count - 1;
							expandedState = new List<CacheRow>();
							lastTargetRowIdx = -1;
							currSrcRowIdx = -1;
						}
						continue;
					}
				}
				else
				{
					// For the same CA key without bind-off, the source rows are snapshotted again,
					// starting at this row.
					srcRowDataList = CreateSrcRowList(startRow.RowIndex, caData);
				}
				// Expansion only happens for a valid CA that passes CheckShapeColumns. Otherwise
				// the row is passed over, but lastCaKey still takes its key.
				if (caData != null && caData.IsValid && CheckShapeColumns(caData))
				{
					// Keys are recorded once per group start when the CA carries evidence
					// messages. They are reported after the loop as ECA_CaWithWarnings.
					if (ca != null && caKey.Key.Value.Key != lastCaKey.Key && ca.StateData.EvidenceMessages.Length != 0)
					{
						caKeysWithMessages.Add(caKey.Key.Value.Key);
					}
					// Only the first expanded group sets the target start. Groups that follow
					// directly extend the same pending block until something flushes it.
					if (lastTargetRowIdx == -1)
					{
						lastTargetRowIdx = startRow.RowIndex;
					}
					// The racking value is reset to 0 and read from the skipped row only after a
					// skip. Between directly following groups, the value returned by
					// ExpandKnitRows through ref is carried on.
					if (stopRowIndex >= 0)
					{
						lastRackingRearValue = 0;
						IRowData prevKnitRow = State.GetRowByIndex(stopRowIndex);
						if (prevKnitRow != null)
						{
							IControlDataRackingRearValue rackingRearValueRow = prevKnitRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
							if (rackingRearValueRow.Value.HasValue)
							{
								lastRackingRearValue = rackingRearValueRow.Value.Value;
							}
						}
					}
					// On failure, the pending group is dropped without write-back and the loop
					// ends.
					if (!ExpandKnitRows(caData, lastTargetRowIdx, ref startRow, ref lastRackingRearValue))
					{
						lastTargetRowIdx = -1;
						currSrcRowIdx = -1;
						abortAfterLoop = true;
						break;
					}
					stopRowIndex = -1;
					// startRow has been advanced by ExpandKnitRows, so this marks the last source
					// row that the pending block covers.
					currSrcRowIdx = startRow.RowIndex;
				}
				lastCaKey = ((!caKey.Key.HasValue) ? KeKey16.Empty : new KeKey16(caKey.Key.Value, KnittingTechnology.Jacquard, MirrorKind.NoMirror));
			}
			// Final flush for a group still pending when the walk ends. The fields are not reset
			// here because the run is over.
			if (lastTargetRowIdx != -1 && currSrcRowIdx >= lastTargetRowIdx)
			{
				int rowCnt4 = currSrcRowIdx - lastTargetRowIdx + 1;
				if (rowCnt4 < expandedState.Count)
				{
					State.InsertRows(currSrcRowIdx, expandedState.Count - rowCnt4, true, false, false);
				}
				else if (rowCnt4 > expandedState.Count)
				{
					int diff4 = rowCnt4 - expandedState.Count;
					State.RemoveRows(currSrcRowIdx - diff4 + 1, diff4);
				}
				for (int i4 = 0; i4 < expandedState.Count; i4++)
				{
					IRowData row13 = State.GetRowByIndex(lastTargetRowIdx + i4);
					expandedState[i4].CopyCachesToRow(row13, true, true);
					row13.VisualRowNumber = expandedState[i4].VisualRowNumber;
					if (expandedState[i4].MetaData.DoSuppressKnitIn)
					{
						row13.MetaData.SetCustomMetaData("DoSuppressKnitIn", new CustomMetaDataItem
						{
							Value = true
						});
					}
					if (expandedState[i4].MetaData.CaInternalInformation != null)
					{
						row13.MetaData.SetCustomMetaData("CaInternalInformation", new CustomMetaDataItem
						{
							Value = expandedState[i4].MetaData.CaInternalInformation
						});
					}
					if (expandedState[i4].MetaData.StitchLengthFromControlColumn != null)
					{
						row13.MetaData.SetCustomMetaData("StitchLengthFromControlColumn", new CustomMetaDataItem
						{
							Value = expandedState[i4].MetaData.StitchLengthFromControlColumn
						});
					}
					if (expandedState[i4].MetaData.CaConditionalData != null)
					{
						row13.MetaData.SetCustomMetaData("CaConditionalNumbers", new CustomMetaDataItem
						{
							Value = expandedState[i4].MetaData.CaConditionalData
						});
					}
				}
				if (FirstUpdateRowIndexAfterExpandCa == int.MaxValue)
				{
					FirstUpdateRowIndexAfterExpandCa = lastTargetRowIdx;
				}
				LastUpdateRowIndexAfterExpandCa = lastTargetRowIdx + expandedState.Count - 1;
			}
			// The shape and additional-data pass must succeed before needle data is shifted and
			// transfer positions are checked.
			if (!ModifyShapeAndAdditionalData())
			{
				return false;
			}
			ShiftNeedleData();
			CheckTransferPositions();
			// The CA keys in caKeysDuplicatedForMts are stored on the state metadata.
			State.MetaData.SetCustomMetaData("CaKeysDuplicatedForMTS", new CustomMetaDataItem
			{
				Value = caKeysDuplicatedForMts
			});
			// Inserted column counts add up across runs. For example, a stored 3 plus 2 from this
			// run is stored as 5. The old entry is removed before the new one is set.
			if (InsertColumnCntLeft > 0)
			{
				CustomMetaDataItem metaData = State.MetaData.GetCustomMetaData("InsertedColumnCnt");
				int prevInsertedCnt = 0;
				if (metaData != null)
				{
					prevInsertedCnt = (int)metaData.Value;
					State.MetaData.RemoveCustomMetaData("InsertedColumnCnt");
				}
				State.MetaData.SetCustomMetaData("InsertedColumnCnt", new CustomMetaDataItem
				{
					Value = InsertColumnCntLeft + prevInsertedCnt
				});
			}
			// Each warned key gets the IDs of every State row carrying that key. One
			// ECA_CaWithWarnings message collects a pin at the first of those rows and a selection
			// query per key.
			if (caKeysWithMessages.Count > 0)
			{
				List<IRowData> rowsCA = State.Rows.Where((IRowData row) => row.GetOrDefault<IControlDataCA>(ControlDataKind.CA).Key.HasValue).ToList();
				foreach (ushort caKey2 in caKeysWithMessages)
				{
					uint[] uniqueRowIds = (from row in rowsCA
						where row.GetOrDefault<IControlDataCA>(ControlDataKind.CA).Key.Value.Key == caKey2
						select row.RowId).ToArray();
					string caQueryString2 = searchSyntaxGenerator.SearchRowsById(uniqueRowIds);
					(uint?, uint, ControlDataKind?) pinPosition = (null, uniqueRowIds.First(), ControlDataKind.CA);
					if (!caExpandErrorMessages.TryGetValue(ProcessUnitExpandCaMessageKind.ECA_CaWithWarnings, out var expandErrorMessage))
					{
						IEnumerable<(uint? TargetRowId, uint SourceRowId, ControlDataKind? HighlightedColumn)> pinPositions = new List<(uint? TargetRowId, uint SourceRowId, ControlDataKind? HighlightedColumn)> { pinPosition };
						List<string> selectionQueries = new List<string> { searchSyntaxGenerator.SearchRowsById(uniqueRowIds) };
						caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_CaWithWarnings] = new ECA_CaWithWarningsMessage(State, selectionQueries, pinPositions);
					}
					else
					{
						expandErrorMessage.PinPositions.Add(pinPosition);
						expandErrorMessage.SelectionQueries.Add(caQueryString2);
					}
				}
			}
			// An aborted expansion reports false even though the post-loop steps ran.
			return !abortAfterLoop;
		}

		/// <summary>
		/// Each row in the update range whose CA is not auto gets a fresh unattached copy of itself
		/// under "OriginalRow". Any earlier backup is removed first, so the row holds only the
		/// snapshot taken now.
		/// </summary>
		private void SafeOriginalColorData()
		{
			IEnumerable<IRowData> rows = State.Rows.Where((IRowData entry) => entry.RowIndex >= FirstUpdateRow.RowIndex && entry.RowIndex <= LastUpdateRow.RowIndex && !entry.GetOrDefault(ControlDataKind.CA).IsAuto);
			foreach (IRowData srcRow in rows)
			{
				if (srcRow.MetaData.GetCustomMetaData("OriginalRow") != null)
				{
					srcRow.MetaData.RemoveCustomMetaData("OriginalRow");
				}
				IRowData srcRowBackup = State.CreateUnattachedRow();
				srcRow.CopyTo(srcRowBackup);
				srcRow.MetaData.SetCustomMetaData("OriginalRow", new CustomMetaDataItem
				{
					Value = srcRowBackup
				});
			}
		}

		/// <summary>
		/// Copies the run of rows starting at rowIndex that carry caClone's key, stopping at a row
		/// with no key or another key, or at LastUpdateRow. Each copy is paired with its row ID and
		/// its knit-area spans.
		/// </summary>
		private IReadOnlyList<SrcRowData> CreateSrcRowList(int rowIndex, CaCloneData caClone)
		{
			List<SrcRowData> srcRowList = new List<SrcRowData>();
			int startRow = rowIndex;
			// n counts the rows added plus one. With MaxRefRowNumber 3 the loop stops after the
			// third row, because n becomes 4. A matching first row is always added, even when the
			// limit is 0.
			int n = 1;
			foreach (IRowData row in State.GetRowRange(startRow, LastUpdateRow.RowIndex))
			{
				IControlDataCA caKey = row.GetOrDefault<IControlDataCA>(ControlDataKind.CA);
				if (!caKey.Key.HasValue)
				{
					break;
				}
				if (caKey.Key.Value.Key != caClone.CaKey.Key)
				{
					break;
				}
				IRowData targetRow = State.CreateUnattachedRow();
				row.CopyTo(targetRow);
				IReadOnlyList<(PhxSpan<int> RowRange, byte LeftNeedle, byte RightNeedle)> knitAreaSpansForRow = knitAreaSpansPerRow[row.RowId];
				SrcRowData srcRowData = new SrcRowData(targetRow, row.RowId, knitAreaSpansForRow);
				srcRowList.Add(srcRowData);
				n++;
				if (n > caClone.MaxRefRowNumber)
				{
					break;
				}
			}
			// The shape-column check flag is cleared because the source rows have just been
			// rebuilt.
			caClone.IsShapeColumnsChecked = false;
			return srcRowList;
		}

		/// <summary>
		/// With counter 0, returns the row with startRowId itself. Otherwise, returns the
		/// counter-th row after it with an index up to that of maxRowId. Returns false when no such
		/// row exists, for example when startRow is at or past maxRow.
		/// </summary>
		private bool GetNextRow(uint startRowId, uint maxRowId, int counter, out IRowData nextRow)
		{
			nextRow = null;
			if (counter == 0)
			{
				nextRow = State.GetRowByUid(startRowId);
			}
			else
			{
				IRowData startRow = State.GetRowByUid(startRowId);
				IRowData maxRow = State.GetRowByUid(maxRowId);
				if (startRow.RowIndex < maxRow.RowIndex)
				{
					int n = 0;
					// Rows are filtered by current index, so the counter is counted from
					// startRow's position at the time of the call.
					foreach (IRowData row in State.Rows.Where((IRowData r) => r.RowIndex > startRow.RowIndex && r.RowIndex <= maxRow.RowIndex))
					{
						n++;
						if (n == counter)
						{
							nextRow = row;
							break;
						}
						if (n > counter)
						{
							break;
						}
					}
				}
			}
			return nextRow != null;
		}
	}
}
