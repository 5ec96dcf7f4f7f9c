/*
 * Works out which source rows of the pattern state serve each row of a knitting-arrangement
 * segment at one position, and adds the resulting row-assignment arrays to aAssignListMAPattern.
 * The arrangement is resolved first, and the reference knit row and first transfer row are found
 * for the position. A first array is then filled for the part before the transfer. This happens
 * through CalculateInsertRowRange, or by walking source rows forward and then backward from the
 * reference row, where existing rows with matching racking are reused and InsertRowRange is called
 * where none match. When a transfer exists, a second array is filled from presetting transfer
 * searches and the transfer dictionaries. Results pass through instance fields such as
 * pKAArrangementData, iSearchSettingsT, iSearchSettingsC, rowColDataCache, aInsRowRange and
 * KAUtilsErrorList.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
namespace Phx.Components.Technic
{
	public partial class KACreateUtil : IKACreateUtil
	{
		/// <summary>
		/// Returns the request's row id unless a form transfer without a reference row picks
		/// another assignment row. Each call overwrites pKAArrangementData and resets
		/// isCaAndReferenceRowNotModulRow. It can add zero, one or two arrays to
		/// aAssignListMAPattern, depending on which branches run.
		/// </summary>
		private uint CalculateInsertRowCaJac(ICalculateInsertRows iCalcRows)
		{
			KwLayer layer;
			bool hasTransfer;
			int kaRow;
			int rowIndex;
			uint resultRowId = iCalcRows.RowData.RowId;
			bool isUp = true;
			bool noTransferInSegment = false;
			// Special mode with an empty CA key. This flag skips the presetting searches below and
			// forces IsDefinitionRow to false on rows taken from presets.
			bool isSpecialWithoutCa = iCalcRows.IsSpecialMode && Key16.Empty.Key == iCalcRows.CANumber.Key;
			bool isFormTransfer = iCalcRows.IsFormTransfer;
			// Reset on every call. The choice between the two backward fills after the forward
			// walk reads this flag.
			isCaAndReferenceRowNotModulRow = false;
			// The arrangement comes from the request, or else it is looked up by the KA number.
			// The cast gives null when the object is not a KAArrangement.
			pKAArrangementData = (((iCalcRows.KAArrangement ?? GetKnittingArrData((int)iCalcRows.KANumber.Key)) as KAArrangement) ?? null);
			// With no arrangement or no KA data, nothing is assigned and no array is added.
			if (pKAArrangementData?.KA == null)
			{
				return resultRowId;
			}
			// -3 is the value these lookups use for "no row found", and every later test compares
			// against it.
			int knitRowReferenceInKASegment = -3;
			// In special mode without CA, when this is neither a form transfer nor a moved
			// colorless row, the reference id comes from the arrangement as a whole. Otherwise it
			// is searched within the segment at XMaPosition.
			if (isSpecialWithoutCa && !isFormTransfer && !iCalcRows.IsNoCaAndColorlessVRowInfoMoved)
			{
				knitRowReferenceInKASegment = pKAArrangementData.GetKnitRowReferenceId();
			}
			else
			{
				knitRowReferenceInKASegment = pKAArrangementData.GetKnitRowReferenceInKASegment(iCalcRows.XMaPosition);
			}
			bool hasReferenceRow = -3 != knitRowReferenceInKASegment;
			int firstTransfRowSeg = pKAArrangementData.GetFirstTransfRowSeg(iCalcRows.XMaPosition);
			// The same lookup with its flag set to true. Its result is kept apart from
			// firstTransfRowSeg.
			int firstTransfRowSegOutFirst = pKAArrangementData.GetFirstTransfRowSeg(iCalcRows.XMaPosition, true);
			KeKaSegment segAtPos = pKAArrangementData.GetSegAtPos(iCalcRows.XMaPosition);
			// Outside not-move-transfer segments, a found transfer row sets hasTransfer. A
			// reference row at or after the transfer row is dropped. For example, reference 5 and
			// first transfer 3 clear hasReferenceRow, so the first array stays empty.
			if (!segAtPos.IsNotMoveTransfer)
			{
				if (-3 != firstTransfRowSeg)
				{
					hasTransfer = true;
					if (hasReferenceRow && firstTransfRowSeg <= knitRowReferenceInKASegment)
					{
						hasReferenceRow = false;
					}
				}
				else
				{
					hasTransfer = false;
				}
			}
			else
			{
				// Not-move-transfer segments start without a transfer.
				hasTransfer = false;
				ExpandFlags expandFlags = ExpandFlags.None;
				if (NoLayer == iCalcRows.Layer)
				{
					{ /* other version: expandFlags = ExpandFlags.FormLayerNone; */ }
				}
				else if (false /* other version: KwLayer.FormLayer == iCalcRows.Layer */)
				{
					{ /* other version: expandFlags = ExpandFlags.FormLayerFormLayer; */ }
				}
				if (!isSpecialWithoutCa && expandFlags != ExpandFlags.None)
				{
					iSearchSettingsT.Init();
					iSearchSettingsT.CAKey = iCalcRows.CANumber;
					iSearchSettingsT.Column = iCalcRows.NX;
					iSearchSettingsT.BorderColumn = iCalcRows.BorderNX;
					iSearchSettingsT.BorderRackStep = iCalcRows.BorderRackStep;
					iSearchSettingsT.SpanLength = iCalcRows.SpanLen;
					iSearchSettingsT.Presetting = iCalcRows.ExpandPresetting;
					iSearchSettingsT.IsUp = isUp;
					iSearchSettingsT.IsOnlyInVisualRow = false;
					iSearchSettingsT.RowData = iCalcRows.RowData;
					iSearchSettingsT.Layer = iCalcRows.Layer;
					if (rowColDataCache.SearchPresettingTransfer(iSearchSettingsT))
					{
						// A match here re-reads the original first transfer row. The
						// earlier value in firstTransfRowSeg came from the default lookup.
						firstTransfRowSeg = pKAArrangementData.GetFirstTransfRowSeg(iCalcRows.XMaPosition, true);
						if (-3 != firstTransfRowSeg)
						{
							hasTransfer = true;
						}
					}
					else
					{
						if (NoLayer == iCalcRows.Layer)
						{
							{ /* other version: expandFlags = ExpandFlags.LayerNone; */ }
						}
						else if (false /* other version: KwLayer.FormLayer == iCalcRows.Layer */)
						{
							{ /* other version: expandFlags = ExpandFlags.LayerFormLayer; */ }
						}
						if (expandFlags != ExpandFlags.None)
						{
							iSearchSettingsT.PresetUidRows.Clear();
							if (rowColDataCache.SearchPresettingTransfer(iSearchSettingsT))
							{
								firstTransfRowSeg = firstTransfRowSegOutFirst;
								if (-3 != firstTransfRowSeg)
								{
									hasTransfer = true;
								}
							}
						}
					}
				}
			}
			// One initialised MAPatternRow per KA row. Entries that no branch touches keep their
			// Init values in the list.
			MAPatternRow[] kaRows = new MAPatternRow[pKAArrangementData.KA.StateData.NrOfRows];
			for (int row = 0; row < kaRows.Length; row++)
			{
				kaRows[row] = new MAPatternRow();
				kaRows[row].Init();
			}
			bool upIsFirst = false;
			IRowData iRowDataReferenzRow = iCalcRows.RowData;
			// Without a reference row, the untouched array is still added, so this part of the
			// list keeps one entry.
			if (!hasReferenceRow)
			{
				aAssignListMAPattern.Add(kaRows);
			}
			else if (!iCalcRows.IsUseCaMode && !iCalcRows.IsNoCaAndColorlessVRowInfoMoved)
			{
				// Rows from the first exc row up to the row before the first transfer, or up to
				// the last KA row, go to CalculateInsertRowRange. For example, with 10 KA rows,
				// first transfer 6 and first exc index 2, rows 2 to 5 are calculated. This branch
				// adds no array to aAssignListMAPattern.
				uint kaFirstExcRowIndex = (uint)pKAArrangementData.GetKaFirstExcRowIndex();
				uint lastRow = (uint)(pKAArrangementData.KA.StateData.NrOfRows - 1);
				if (-3 != firstTransfRowSeg)
				{
					lastRow = (uint)(firstTransfRowSeg - 1);
				}
				if (kaFirstExcRowIndex <= lastRow)
				{
					// The MA list after the CA segment is used only when a CA key is present.
					bool calcWithMAListAfterCaSeg = Key16.Empty.Key != iCalcRows.CANumber.Key;
					CalculateInsertRowRange(iCalcRows, kaFirstExcRowIndex, lastRow, kaRows, KwLayer.L0L1, calcWithMAListAfterCaSeg);
				}
			}
			else
			{
				// The colour-with-CA message is raised at most once while hasMessageCaMaSegment
				// stays set. It is added to KAUtilsErrorList only if no entry has the same message
				// code and short sign.
				if (shapeBorder.HasCollectMessages && !hasMessageCaMaSegment && iCalcRows.IsOriginalMaWithNaColor && !iCalcRows.IsNoCaAndColorlessVRowInfoMoved)
				{
					List<(uint?, uint, ControlDataKind?)> messageRows = new List<(uint?, uint, ControlDataKind?)>();
					messageRows.Add((null, iCalcRows.RowData.RowId, (ControlDataKind?)null /* other version: ControlDataKind.ManipulationDataInfoR */));
					string searchSyntax = searchSyntaxGenerator.SearchRowsById(new uint[1] { iCalcRows.RowData.RowId });
					KAF_MaColorWithCaMessage item = new KAF_MaColorWithCaMessage(srcState, new string[1] { searchSyntax }, messageRows);
					if (!KAUtilsErrorList.Any((EvidenceMessage i) => i.MessageCode == item.MessageCode && i.ShortSign == item.ShortSign))
					{
						KAUtilsErrorList.Add(item);
					}
					hasMessageCaMaSegment = true;
				}
				IRowData calcRowData = iCalcRows.RowData;
				// This row info of the request row is passed to every InsertRowRange call in the
				// forward and backward walks.
				IRowInfoData rowInfoData = ik.GetRowInfoDataI(calcRowData, srcState);
				// The colour presetting search fills PresetUidRows. The forward walk consumes them
				// from the front, so the backward walk only sees what is left, unless the list is
				// refilled.
				iSearchSettingsC.Init();
				if (!isSpecialWithoutCa)
				{
					iSearchSettingsC.CAKey = iCalcRows.CANumber;
					iSearchSettingsC.Column = iCalcRows.NX;
					iSearchSettingsC.SpanLength = iCalcRows.SpanLen;
					iSearchSettingsC.Presetting = iCalcRows.ExpandPresetting;
					iSearchSettingsC.IsUp = isUp;
					iSearchSettingsC.IsOnlyInVisualRow = false;
					iSearchSettingsC.RowData = iCalcRows.RowData;
					iSearchSettingsC.Layer = iCalcRows.Layer;
					rowColDataCache.SearchPresettingColor(iSearchSettingsC);
				}
				// The forward walk stops before the first transfer row, or at the end of the KA
				// when there is none. In the latter case, the transfer and cast-off searches below
				// are also kept within one visual row.
				int rowLimit = pKAArrangementData.KA.StateData.NrOfRows;
				if (-3 != firstTransfRowSeg)
				{
					rowLimit = firstTransfRowSeg;
				}
				else
				{
					noTransferInSegment = true;
				}
				segAtPos = pKAArrangementData.GetSegAtPos(iCalcRows.XMaPosition);
				IRowData currentRow = iRowDataReferenzRow;
				IRowInfoData referenceRowInfo = ik.GetRowInfoDataI(iRowDataReferenzRow, SrcState);
				// The reference slot gets the reference row as both its own row and its reference,
				// with zero needle shifts. It is marked as a reference row rather than a
				// definition row.
				kaRows[knitRowReferenceInKASegment].UidRow = iRowDataReferenzRow.RowId;
				kaRows[knitRowReferenceInKASegment].UidRowReference = iRowDataReferenzRow.RowId;
				kaRows[knitRowReferenceInKASegment].IsDefinitionRow = false;
				kaRows[knitRowReferenceInKASegment].IsReferenceRow = true;
				kaRows[knitRowReferenceInKASegment].NAShiftRear = 0;
				kaRows[knitRowReferenceInKASegment].NAShiftFront = 0;
				kaRows[knitRowReferenceInKASegment].IsConnected = segAtPos.IsConnected(knitRowReferenceInKASegment);
				// Holds the last source row claimed by the forward walk, so later KA rows never
				// reuse a row at or before it.
				IRowData lastAssignedRow = null;
				// Only ModulAreaTyp values 2, 3 and 4 are handled here. KA rows of any other type
				// keep their initial entry.
				for (kaRow = knitRowReferenceInKASegment + 1; kaRow < rowLimit; kaRow++)
				{
					if (2 == segAtPos.ModulAreaTyp[kaRow])
					{
						kaRows[kaRow].IsConnected = segAtPos.IsConnected(kaRow);
						// A preset row is consumed for an unconnected KA row, or for the first row
						// of a connected group. Other connected rows fall through to the stepping
						// logic below.
						if (iSearchSettingsC.PresetUidRows.Any())
						{
							if (!kaRows[kaRow].IsConnected || (kaRows[kaRow].IsConnected && segAtPos.IsConnectedFirstRow(kaRow)))
							{
								currentRow = iSearchSettingsC.PresetUidRows.First().Item1;
								iSearchSettingsC.PresetUidRows.RemoveAt(0);
								kaRows[kaRow].UidRow = currentRow.RowId;
								kaRows[kaRow].IsDefinitionRow = true;
								if (isSpecialWithoutCa)
								{
									kaRows[kaRow].IsDefinitionRow = false;
								}
								IRowInfoData presetRowInfo = ik.GetRowInfoDataI(currentRow, SrcState);
								// A preset row that already has racking data is used as it is.
								// Otherwise racking is copied to it from the reference row info,
								// or from the row before it when the KA row's racking relation is
								// relative.
								if (!presetRowInfo.IsRackingEmpty)
								{
									continue;
								}
								// True when either of the two lowest bits of KnittingInRacking is
								// set. The relative branch below forces it to true.
								bool knittingInRacking = (3 & (int)presetRowInfo.KnittingInRacking) != 0;
								IRowInfoData rackingSource = referenceRowInfo;
								if (RackingRelation.Relative == pKAArrangementData.KaIRowInfoData[kaRow].RackingRelationInstruction)
								{
									IRowData previousRow = SrcState.GetPreviousRow(currentRow);
									if (previousRow != null)
									{
										rackingSource = ik.GetRowInfoDataI(previousRow, SrcState);
										knittingInRacking = true;
									}
								}
								CopyRackingData(rackingSource, pKAArrangementData.KaIRowInfoData[kaRow], currentRow, knittingInRacking);
								continue;
							}
						}
						// Steps to the next source row after lastAssignedRow, and ends the walk
						// when none remains. rowIndex is kept one below that row. For example, a
						// next row at index 12 gives rowIndex 11, and after an insertion the row
						// at index 12 is read back.
						rowIndex = currentRow.RowIndex;
						int nrOfRows = srcState.NrOfRows;
						if (rowIndex + 1 < nrOfRows)
						{
							IRowData nextRow = srcState.GetNextRow(currentRow);
							while (nextRow != null && lastAssignedRow != null && nextRow.RowIndex <= lastAssignedRow.RowIndex)
							{
								nextRow = srcState.GetNextRow(nextRow);
							}
							if (nextRow == null)
							{
								break;
							}
							currentRow = nextRow;
							rowIndex = nextRow.RowIndex - 1;
						}
						// An insertion is the default. It is skipped only when an existing knit
						// row with the same rack value is found.
						bool insertRow = true;
						bool searchNextRow = false;
						if (rowIndex + 1 < nrOfRows)
						{
							// The row is searched further when its uid is not valid in the cache,
							// or when the KA row starts a connected group.
							bool isRowUidValid = rowColDataCache.IsRowUidValid(currentRow.RowId);
							if (isRowUidValid)
							{
								searchNextRow = segAtPos.IsConnectedFirstRow(kaRow);
							}
							if (!isRowUidValid || searchNextRow)
							{
								// From a non-knit row, the first knit row among the following rows
								// with invalid uids is taken. The scan stops at the first row
								// whose uid is valid.
								if (!currentRow.IsKnitRow)
								{
									IRowData followingRow = srcState.GetNextRow(currentRow);
									while (followingRow != null && !rowColDataCache.IsRowUidValid(followingRow.RowId))
									{
										if (followingRow.IsKnitRow)
										{
											currentRow = followingRow;
											rowIndex = followingRow.RowIndex - 1;
											break;
										}
										followingRow = srcState.GetNextRow(followingRow);
									}
								}
								if (currentRow.IsKnitRow)
								{
									if (searchNextRow)
									{
										// For the first row of a connected group, the next
										// same-layer row with a uid is searched from the current
										// knit row, using the column, span and layer of the colour
										// search.
										currentRow = rowColDataCache.GetNextRowUidSameLayer(currentRow, iSearchSettingsC.Column, iSearchSettingsC.SpanLength, iSearchSettingsC.Layer, isUp, true, false, true, false);
										rowIndex = currentRow.RowIndex;
									}
									// A source row with the same rack value as the KA row's info
									// is reused. It is a definition row only when it starts a
									// connected group.
									if (ik.GetRowInfoDataI(currentRow, SrcState).SameRackValue(pKAArrangementData.KaIRowInfoData[kaRow], false))
									{
										insertRow = false;
										kaRows[kaRow].UidRow = currentRow.RowId;
										kaRows[kaRow].IsDefinitionRow = segAtPos.IsConnectedFirstRow(kaRow);
									}
								}
							}
						}
						if (insertRow)
						{
							ControlDataKind[] insertControlDataKinds = ConstDataValues.KAControlDataKindsAllNMIns;
							// uint.MaxValue passes no connected row. Connected rows that do not
							// start their group pass the reference row's index instead.
							uint connectedRowIndex = uint.MaxValue;
							if (kaRows[kaRow].IsConnected && !segAtPos.IsConnectedFirstRow(kaRow))
							{
								if (iSearchSettingsC.PresetUidRows.Any() && false /* other version: (iSearchSettingsC.PresetUidRows.First().Item2 & ExpandFlags.MultiLine) != 0 */ && !iCalcRows.IsFormTransfer)
								{
									currentRow = iSearchSettingsC.PresetUidRows.First().Item1;
									connectedRowIndex = (uint)currentRow.RowIndex;
									iSearchSettingsC.PresetUidRows.RemoveAt(0);
									insertControlDataKinds = ConstDataValues.KAControlDataKindsAllNMInsML;
								}
								else
								{
									connectedRowIndex = (uint)iRowDataReferenzRow.RowIndex;
								}
							}
							InsertRowRange(SrcState, false, pKAArrangementData, kaRow, kaRow, rowIndex, rowInfoData, kaRows, true, insertControlDataKinds, segAtPos, aInsRowRange, connectedRowIndex, true, hasTransfer);
							// The row just after rowIndex is read back as the new current row, and
							// it also becomes the forward walk's lower bound.
							currentRow = SrcState.GetRowByIndex(rowIndex + 1);
							lastAssignedRow = currentRow;
						}
					}
					else if (3 == segAtPos.ModulAreaTyp[kaRow] || 4 == segAtPos.ModulAreaTyp[kaRow])
					{
						int startRowIndex;
						int endRowIndex;
						uint previousUidRow;
						if (iSearchSettingsC.PresetUidRows.Any())
						{
							endRowIndex = iSearchSettingsC.PresetUidRows.First().Item1.RowIndex;
							// uint.MaxValue means no earlier KA row has a source row. The window
							// then starts at the request row and the failure is traced.
							previousUidRow = GetPreviousValidUidRow(kaRow, kaRows);
							if (uint.MaxValue != previousUidRow)
							{
								startRowIndex = SrcState.GetRowByUid(previousUidRow).RowIndex;
							}
							else
							{
								Trace.TraceError("\nNo valid condition.\n");
								startRowIndex = iCalcRows.RowData.RowIndex;
							}
						}
						else
						{
							previousUidRow = GetPreviousValidUidRow(kaRow, kaRows);
							if (uint.MaxValue != previousUidRow)
							{
								startRowIndex = SrcState.GetRowByUid(previousUidRow).RowIndex;
								uint nextKnittingRow = rowColDataCache.GetNextKnittingRow(previousUidRow, isUp);
								if (uint.MaxValue == nextKnittingRow)
								{
									// With no next knitting row, the window reaches the end of the
									// source state.
									endRowIndex = SrcState.NrOfRows;
								}
								else
								{
									endRowIndex = SrcState.GetRowByUid(nextKnittingRow).RowIndex;
								}
							}
							else
							{
								Trace.TraceError("\nNo valid condition.\n");
								startRowIndex = iCalcRows.RowData.RowIndex;
								endRowIndex = SrcState.NrOfRows;
							}
						}
						uint visualRowNumber = uint.MaxValue;
						// Without a transfer in the segment, the window is narrowed to the next
						// row found from the previous row at column NX. Candidates must share that
						// row's visual row number.
						if (noTransferInSegment)
						{
							visualRowNumber = (uint)(srcState.GetRowByUid(previousUidRow)?.VisualRowNumber).Value;
							bool outFirst = false;
							IRowData nextRowFromPos = rowColDataCache.GetNextRowUidFromPos(previousUidRow, iCalcRows.NX, isUp, outFirst, true, 1, out _, FormFlags.None, ExpandFlags.None /* other version: ExpandFlags.All */, KwLayer.L0L1);
							if (nextRowFromPos != null && uint.MaxValue != nextRowFromPos.RowId && nextRowFromPos.RowIndex < endRowIndex)
							{
								endRowIndex = nextRowFromPos.RowIndex;
							}
						}
						bool insertRow = true;
						// Type 3 looks for transfer rows with the same rack value, which in KW
						// mode must also be on the request's layer. Type 4 looks for cast-off loop
						// sink rows.
						if (3 == segAtPos.ModulAreaTyp[kaRow])
						{
							IRowData transferRow = SrcState.GetRowByIndex(startRowIndex);
							for (int index = startRowIndex + 1; index < endRowIndex; index++)
							{
								transferRow = SrcState.GetNextRow(transferRow);
								if (noTransferInSegment)
								{
									if ((int)visualRowNumber != (transferRow?.VisualRowNumber).Value)
									{
										break;
									}
								}
								if (!transferRow.IsTransferRow || (IsKwMode && iCalcRows.Layer != GetKwLayer(transferRow, iCalcRows.NX)) || !ik.GetRowInfoDataI(transferRow, SrcState).SameRackValue(pKAArrangementData.KaIRowInfoData[kaRow], false))
								{
									continue;
								}
								insertRow = false;
								kaRows[kaRow].UidRow = transferRow.RowId;
								kaRows[kaRow].IsDefinitionRow = false;
								lastAssignedRow = transferRow;
								break;
							}
							// When nothing matched, the row is inserted at the window end. Without
							// a transfer in the segment, it is inserted at the window start and
							// the MA list after the CA segment is used.
							if (insertRow)
							{
								bool calcWithMAListAfterCaSeg = false;
								int insertRowIndex = endRowIndex;
								if (noTransferInSegment)
								{
									calcWithMAListAfterCaSeg = true;
									insertRowIndex = startRowIndex;
								}
								ControlDataKind[] insertControlDataKinds = ConstDataValues.KAControlDataKindsAllNMIns;
								InsertRowRange(SrcState, false, pKAArrangementData, kaRow, kaRow, insertRowIndex, rowInfoData, kaRows, calcWithMAListAfterCaSeg, insertControlDataKinds, segAtPos, aInsRowRange, uint.MaxValue, true, hasTransfer);
								lastAssignedRow = SrcState.GetRowByIndex(insertRowIndex + 1);
							}
						}
						else
						{
							IRowData castOffRow = SrcState.GetRowByIndex(startRowIndex);
							for (long index = startRowIndex + 1; index < endRowIndex; index++)
							{
								castOffRow = SrcState.GetNextRow(castOffRow);
								if (castOffRow.IsCastOffLoopSinkRow && ik.GetRowInfoDataI(castOffRow, SrcState).SameRackValue(pKAArrangementData.KaIRowInfoData[kaRow], false))
								{
									insertRow = false;
									kaRows[kaRow].UidRow = castOffRow.RowId;
									kaRows[kaRow].IsDefinitionRow = false;
									lastAssignedRow = castOffRow;
									break;
								}
							}
							if (insertRow)
							{
								ControlDataKind[] insertControlDataKinds = ConstDataValues.KAControlDataKindsAllNMIns;
								// Cast-off rows are inserted at the window start.
								InsertRowRange(SrcState, false, pKAArrangementData, kaRow, kaRow, startRowIndex, rowInfoData, kaRows, true, insertControlDataKinds, segAtPos, aInsRowRange, uint.MaxValue, true, hasTransfer);
								lastAssignedRow = SrcState.GetRowByIndex(startRowIndex + 1);
							}
						}
					}
				}
				int firstExcRowIndex = pKAArrangementData.GetKaFirstExcRowIndex();
				// The first backward fill runs only when a transfer-type row, or in KW mode a type
				// 4 row, lies between the first exc row and the row before the reference.
				if (!isCaAndReferenceRowNotModulRow)
				{
					bool hasTransferBeforeReference = false;
					for (kaRow = knitRowReferenceInKASegment - 1; firstExcRowIndex <= kaRow; kaRow--)
					{
						if (pKAArrangementData.IsRowOfTransferType(segAtPos, kaRow) || (IsKwMode && 4 == segAtPos.ModulAreaTyp[kaRow]))
						{
							hasTransferBeforeReference = true;
							break;
						}
					}
					if (hasTransferBeforeReference)
					{
						if (IsKwMode)
						{
							// In KW mode, the rows from the first exc row to the row before the
							// reference are assigned from dictWorkUidRow. The request row id is
							// passed as the reference.
							layer = KwLayer.L0L1;
							uint lowRangeBorder = (uint)pKAArrangementData.GetKaFirstExcRowIndex();
							uint upRangeBorder = (uint)(knitRowReferenceInKASegment - 1);
							SearchInDictForKeyAndAssignRows(iCalcRows.RowData, iCalcRows, pKAArrangementData, kaRows, true, layer, (int)iCalcRows.RowData.RowId, upIsFirst, lowRangeBorder, upRangeBorder, dictWorkUidRow, iCalcRows.PostTransferNr, true, false, uint.MaxValue, false);
						}
						else
						{
							// Outside KW mode, the walk goes backward from the request row. A KA
							// row reuses the immediately preceding source row when its kind,
							// visual row and rack value match, and rowIndex then drops by one. For
							// example, with the request at index 20, a matching transfer at 19 is
							// claimed, and the next KA row checks 18.
							rowIndex = iCalcRows.RowData.RowIndex;
							uint visualRowNumber = (uint)(iCalcRows.RowData?.VisualRowNumber).Value;
							IRowData previousRowData;
							for (kaRow = knitRowReferenceInKASegment - 1; firstExcRowIndex <= kaRow; kaRow--)
							{
								if (pKAArrangementData.IsRowOfTransferType(segAtPos, kaRow))
								{
									bool insertRow = true;
									if (0 <= rowIndex - 1)
									{
										previousRowData = srcState.GetRowByIndex(rowIndex - 1);
										if (previousRowData.IsTransferRow && (int)visualRowNumber == previousRowData.VisualRowNumber && ik.GetRowInfoDataI(previousRowData, SrcState).SameRackValue(pKAArrangementData.KaIRowInfoData[kaRow], false))
										{
											insertRow = false;
											kaRows[kaRow].UidRow = previousRowData.RowId;
											kaRows[kaRow].IsDefinitionRow = false;
											rowIndex--;
										}
									}
									if (insertRow)
									{
										ControlDataKind[] insertControlDataKinds = ConstDataValues.KAControlDataKindsAllNMIns;
										InsertRowRange(SrcState, false, pKAArrangementData, kaRow, kaRow, rowIndex, rowInfoData, kaRows, false, insertControlDataKinds, segAtPos, aInsRowRange, uint.MaxValue, true, hasTransfer);
									}
								}
								else if (2 != segAtPos.ModulAreaTyp[kaRow])
								{
									bool insertRow = true;
									if (0 < rowIndex - 1)
									{
										previousRowData = srcState.GetRowByIndex(rowIndex - 1);
										if (!previousRowData.IsKnitRow && (int)visualRowNumber == previousRowData.VisualRowNumber && ik.GetRowInfoDataI(previousRowData, SrcState).SameRackValue(pKAArrangementData.KaIRowInfoData[kaRow], false))
										{
											insertRow = false;
											kaRows[kaRow].UidRow = previousRowData.RowId;
											kaRows[kaRow].IsDefinitionRow = false;
											rowIndex--;
										}
									}
									if (insertRow)
									{
										ControlDataKind[] insertControlDataKinds = ConstDataValues.KAControlDataKindsAllNMIns;
										InsertRowRange(SrcState, false, pKAArrangementData, kaRow, kaRow, rowIndex, rowInfoData, kaRows, false, insertControlDataKinds, segAtPos, aInsRowRange, uint.MaxValue, true, hasTransfer);
									}
								}
							}
						}
					}
				}
				else
				{
					// A fresh colour presetting search runs downward with no CA key. It replaces
					// whatever the forward walk left in PresetUidRows.
					iSearchSettingsC.Init();
					if (!isSpecialWithoutCa)
					{
						iSearchSettingsC.Column = iCalcRows.NX;
						iSearchSettingsC.SpanLength = iCalcRows.SpanLen;
						iSearchSettingsC.Presetting = iCalcRows.ExpandPresetting;
						iSearchSettingsC.IsUp = false;
						iSearchSettingsC.IsOnlyInVisualRow = false;
						iSearchSettingsC.RowData = iCalcRows.RowData;
						iSearchSettingsC.Layer = iCalcRows.Layer;
						rowColDataCache.SearchPresettingColor(iSearchSettingsC);
					}
					// The reference row is removed from the presets so it cannot be given to a
					// second KA row.
					if (iRowDataReferenzRow != null && iSearchSettingsC.PresetUidRows.Any(i => i.Item1.Equals(iRowDataReferenzRow)))
					{
						((List<(IRowData row, ExpandFlags rowExpandFlags)>)iSearchSettingsC.PresetUidRows).RemoveAll(i => i.Item1.Equals(iRowDataReferenzRow));
					}
					for (kaRow = knitRowReferenceInKASegment - 1; firstExcRowIndex <= kaRow; kaRow--)
					{
						if (2 == segAtPos.ModulAreaTyp[kaRow])
						{
							kaRows[kaRow].IsConnected = segAtPos.IsConnected(kaRow);
							if (iSearchSettingsC.PresetUidRows.Any())
							{
								currentRow = iSearchSettingsC.PresetUidRows.First().Item1;
								iSearchSettingsC.PresetUidRows.RemoveAt(0);
								kaRows[kaRow].UidRow = currentRow.RowId;
								kaRows[kaRow].IsDefinitionRow = true;
								if (isSpecialWithoutCa)
								{
									kaRows[kaRow].IsDefinitionRow = false;
								}
								IRowInfoData presetRowInfo = ik.GetRowInfoDataI(currentRow, SrcState);
								if (presetRowInfo.IsRackingEmpty)
								{
									bool knittingInRacking = (3 & (int)presetRowInfo.KnittingInRacking) != 0;
									IRowInfoData infoDataKnittingOfTheRow = referenceRowInfo;
									if (RackingRelation.Relative == pKAArrangementData.KaIRowInfoData[kaRow].RackingRelationInstruction)
									{
										IRowData previousRow = SrcState.GetPreviousRow(currentRow);
										if (previousRow != null)
										{
											infoDataKnittingOfTheRow = ik.GetRowInfoDataI(previousRow, SrcState);
											knittingInRacking = true;
										}
									}
									CopyRackingData(infoDataKnittingOfTheRow, pKAArrangementData.KaIRowInfoData[kaRow], currentRow, knittingInRacking);
								}
							}
							else
							{
								// Without presets, the walk steps to the previous source row. It
								// reuses that row only if it is a knit row with an invalid uid and
								// the same rack value. Otherwise a row is inserted at the current
								// index.
								rowIndex = currentRow.RowIndex;
								if (0 <= rowIndex - 1)
								{
									currentRow = srcState.GetPreviousRow(currentRow);
								}
								bool insertRow = true;
								if (0 <= rowIndex - 1 && currentRow.IsKnitRow && !rowColDataCache.IsRowUidValid(currentRow.RowId) && ik.GetRowInfoDataI(currentRow, SrcState).SameRackValue(pKAArrangementData.KaIRowInfoData[kaRow], false))
								{
									insertRow = false;
									kaRows[kaRow].UidRow = currentRow.RowId;
									kaRows[kaRow].IsDefinitionRow = false;
								}
								if (insertRow)
								{
									ControlDataKind[] insertControlDataKinds = ConstDataValues.KAControlDataKindsAllNMIns;
									InsertRowRange(SrcState, false, pKAArrangementData, kaRow, kaRow, rowIndex, rowInfoData, kaRows, false, insertControlDataKinds, segAtPos, aInsRowRange, uint.MaxValue, true, hasTransfer);
									currentRow = SrcState.GetRowByIndex(rowIndex + 1);
								}
							}
						}
						else if (3 == segAtPos.ModulAreaTyp[kaRow] || 4 == segAtPos.ModulAreaTyp[kaRow])
						{
							int startRowIndex;
							int endRowIndex;
							uint previousUidRow;
							if (iSearchSettingsC.PresetUidRows.Any())
							{
								// Backward windows run from the previous KA row's source row down
								// to the first preset row, or to the next knitting row. When
								// neither exists, they run down to index 0.
								endRowIndex = iSearchSettingsC.PresetUidRows.First().Item1.RowIndex;
								previousUidRow = GetPreviousValidUidRow(kaRow, kaRows);
								if (uint.MaxValue != previousUidRow)
								{
									startRowIndex = SrcState.GetRowByUid(previousUidRow).RowIndex;
								}
								else
								{
									// Without an earlier assigned KA row, both the window start
									// and the uid used below fall back to the request row.
									startRowIndex = iCalcRows.RowData.RowIndex;
									previousUidRow = iCalcRows.RowData.RowId;
								}
							}
							else
							{
								previousUidRow = GetPreviousValidUidRow(kaRow, kaRows);
								if (uint.MaxValue != previousUidRow)
								{
									startRowIndex = SrcState.GetRowByUid(previousUidRow).RowIndex;
									uint nextKnittingRow = rowColDataCache.GetNextKnittingRow(previousUidRow, isUp);
									if (uint.MaxValue == nextKnittingRow)
									{
										endRowIndex = 0;
									}
									else
									{
										endRowIndex = SrcState.GetRowByUid(nextKnittingRow).RowIndex;
									}
								}
								else
								{
									startRowIndex = iCalcRows.RowData.RowIndex;
									previousUidRow = iCalcRows.RowData.RowId;
									endRowIndex = 0;
								}
							}
							uint visualRowNumber = uint.MaxValue;
							if (noTransferInSegment)
							{
								visualRowNumber = (uint)(srcState.GetRowByUid(previousUidRow)?.VisualRowNumber).Value;
								bool outFirst = false;
								IRowData nextRowFromPos = rowColDataCache.GetNextRowUidFromPos(previousUidRow, iCalcRows.NX, false, outFirst, true, 1, out _, FormFlags.None, ExpandFlags.None, KwLayer.L0L1);
								if (nextRowFromPos != null && uint.MaxValue != nextRowFromPos.RowId && nextRowFromPos.RowIndex < endRowIndex)
								{
									endRowIndex = nextRowFromPos.RowIndex;
								}
							}
							bool insertRow = true;
							if (3 == segAtPos.ModulAreaTyp[kaRow])
							{
								IRowData transferRow = SrcState.GetRowByIndex(startRowIndex);
								// The scan goes downward from the row just below the window start
								// to endRowIndex inclusive. Only transfer rows with a matching
								// rack value are taken.
								for (long index = startRowIndex - 1; endRowIndex <= index; index--)
								{
									transferRow = srcState.GetPreviousRow(transferRow);
									if (noTransferInSegment)
									{
										if ((int)visualRowNumber != (transferRow?.VisualRowNumber).Value)
										{
											break;
										}
									}
									if (transferRow.IsTransferRow && ik.GetRowInfoDataI(transferRow, SrcState).SameRackValue(pKAArrangementData.KaIRowInfoData[kaRow], false))
									{
										insertRow = false;
										kaRows[kaRow].UidRow = transferRow.RowId;
										kaRows[kaRow].IsDefinitionRow = false;
										break;
									}
								}
								if (insertRow)
								{
									// Unmatched transfer rows are inserted at the lower window
									// end. Unmatched cast-off rows are inserted at the window
									// start.
									int insertRowIndex = endRowIndex;
									ControlDataKind[] insertControlDataKinds = ConstDataValues.KAControlDataKindsAllNMIns;
									InsertRowRange(SrcState, false, pKAArrangementData, kaRow, kaRow, insertRowIndex, rowInfoData, kaRows, false, insertControlDataKinds, segAtPos, aInsRowRange, uint.MaxValue, true, hasTransfer);
								}
							}
							else
							{
								IRowData castOffRow = SrcState.GetRowByIndex(startRowIndex);
								for (long index = startRowIndex - 1; endRowIndex <= index; index--)
								{
									castOffRow = SrcState.GetPreviousRow(castOffRow);
									if (castOffRow.IsCastOffLoopSinkRow && ik.GetRowInfoDataI(castOffRow, SrcState).SameRackValue(pKAArrangementData.KaIRowInfoData[kaRow], false))
									{
										insertRow = false;
										kaRows[kaRow].UidRow = castOffRow.RowId;
										kaRows[kaRow].IsDefinitionRow = false;
										break;
									}
								}
								if (insertRow)
								{
									ControlDataKind[] insertControlDataKinds = ConstDataValues.KAControlDataKindsAllNMIns;
									InsertRowRange(SrcState, false, pKAArrangementData, kaRow, kaRow, startRowIndex, rowInfoData, kaRows, false, insertControlDataKinds, segAtPos, aInsRowRange, uint.MaxValue, true, hasTransfer);
								}
							}
						}
					}
				}
				// The first array is added only after both the forward walk and the backward walk
				// have filled it.
				aAssignListMAPattern.Add(kaRows);
			}
			// A new array of the same size, filled only when a transfer exists, receives the
			// transfer assignments.
			kaRows = new MAPatternRow[pKAArrangementData.KA.StateData.NrOfRows];
			for (int row = 0; row < kaRows.Length; row++)
			{
				kaRows[row] = new MAPatternRow();
				kaRows[row].Init();
			}
			// Up-first assignment is the default unless in special mode without CA. Some branches
			// below turn it off.
			upIsFirst = !isSpecialWithoutCa;
			if (hasTransfer)
			{
				bool isOnlyInVisualRow = false;
				bool assignTransfer;
				IRowData startRow = iRowDataReferenzRow;
				// For a form transfer without a reference row, the start row is the next
				// same-layer row with a uid. It is searched downward in KW states and upward
				// otherwise, and the reference row is used when none is found.
				if (isFormTransfer)
				{
					if (!hasReferenceRow)
					{
						if (SrcState.IsStateKw)
						{
							isUp = false;
						}
						else
						{
							isUp = true;
						}
						bool addRowInfoByColumn = true;
						startRow = rowColDataCache.GetNextRowUidSameLayer(iRowDataReferenzRow, iCalcRows.NX, iCalcRows.SpanLen, iCalcRows.Layer, isUp, true, addRowInfoByColumn, true, false) ?? iRowDataReferenzRow;
					}
					else if (SrcState.IsStateKw)
					{
						// For KW form transfers with a reference row, the collective-layer insert
						// row takes over as reference when the request supplies one.
						iRowDataReferenzRow = iCalcRows.RowInsertConsiderCollectiveLayer ?? iRowDataReferenzRow;
					}
				}
				// The transfer presetting search uses the possibly changed direction and reference
				// row. In special mode without CA it is skipped and counts as no hit.
				iSearchSettingsT.Init();
				bool hasPresetTransfer = false;
				if (!isSpecialWithoutCa)
				{
					iSearchSettingsT.CAKey = iCalcRows.CANumber;
					iSearchSettingsT.Column = iCalcRows.NX;
					iSearchSettingsT.BorderColumn = iCalcRows.BorderNX;
					iSearchSettingsT.BorderRackStep = iCalcRows.BorderRackStep;
					iSearchSettingsT.SpanLength = iCalcRows.SpanLen;
					iSearchSettingsT.Presetting = iCalcRows.ExpandPresetting;
					iSearchSettingsT.IsUp = isUp;
					iSearchSettingsT.IsOnlyInVisualRow = isOnlyInVisualRow;
					iSearchSettingsT.RowData = iRowDataReferenzRow;
					iSearchSettingsT.Layer = iCalcRows.Layer;
					hasPresetTransfer = rowColDataCache.SearchPresettingTransfer(iSearchSettingsT);
				}
				// KW form transfers retry with a span covering both border columns, then with
				// BorderRackStep added, keeping the sign of SpanLen. For example, borders 10 and 4
				// give borderSpan 7, so the span is -7 for a negative SpanLen and -9 on retry with
				// a rack step of 2.
				if (isFormTransfer && srcState.IsStateKw && !hasPresetTransfer)
				{
					int borderSpan = Math.Abs(iCalcRows.BorderNX - iCalcRows.OtherBorderNX) + 1;
					iSearchSettingsT.SpanLength = ((iCalcRows.SpanLen < 0) ? (0 - borderSpan) : borderSpan);
					iSearchSettingsT.PresetUidRows.Clear();
					hasPresetTransfer = rowColDataCache.SearchPresettingTransfer(iSearchSettingsT);
					if (!hasPresetTransfer)
					{
						iSearchSettingsT.SpanLength = ((iCalcRows.SpanLen < 0) ? (0 - (borderSpan + iCalcRows.BorderRackStep)) : (borderSpan + iCalcRows.BorderRackStep));
						iSearchSettingsT.PresetUidRows.Clear();
						hasPresetTransfer = rowColDataCache.SearchPresettingTransfer(iSearchSettingsT);
					}
				}
				IRowData assignRowData = null;
				if (!hasPresetTransfer)
				{
					if (!isFormTransfer)
					{
						IRowData searchRow = iRowDataReferenzRow;
						uint downRangeBorder = uint.MaxValue;
						// The first preset row is the search start when present. Otherwise the
						// next same-layer row with the negated span is used, and only then is a
						// down range border derived.
						if (iSearchSettingsT.PresetUidRows.Any())
						{
							searchRow = iSearchSettingsT.PresetUidRows.First().Item1;
						}
						else
						{
							IRowData nextRowUidSameLayer = rowColDataCache.GetNextRowUidSameLayer(searchRow, iCalcRows.NX, 0 - iCalcRows.SpanLen, iCalcRows.Layer, true, true, false, true, false);
							searchRow = nextRowUidSameLayer ?? searchRow;
							downRangeBorder = CheckKeyForDownRangeBorder(searchRow);
							// In KW mode a reference without a row id ends the call here. Any
							// first array is already added, and no transfer array is.
							if (uint.MaxValue == iRowDataReferenzRow.RowId && IsKwMode)
							{
								return resultRowId;
							}
						}
						if (IsKwMode)
						{
							layer = iCalcRows.Layer;
							assignTransfer = true;
							SearchInDictForKeyAndAssignRows(searchRow, iCalcRows, pKAArrangementData, kaRows, true, layer, (int)iRowDataReferenzRow.RowId, false, 3u, (uint)(pKAArrangementData.KA.StateData.NrOfRows - 1), dictTransferRanges, iCalcRows.PostTransferNr, assignTransfer, true, downRangeBorder, false);
						}
						else
						{
							// The visual rows of the reference and search rows are compared. A
							// later search row, a search row without an id, or in special mode an
							// existing last-visual-row transfer key sends the search to that key.
							// Otherwise up-first is turned off and the first recovery step is
							// flagged.
							uint searchVisualRow = uint.MaxValue;
							uint referenceVisualRow = (uint)(iRowDataReferenzRow?.VisualRowNumber).Value;
							if (uint.MaxValue != searchRow.RowId)
							{
								searchVisualRow = (uint)searchRow.VisualRowNumber;
							}
							bool hasLastVisualRowTransferKey = false;
							if (isSpecialWithoutCa)
							{
								IRowData lastVisualRowTransferKey = GetLastVisualRowTransferKey(referenceVisualRow, false);
								if (lastVisualRowTransferKey != null)
								{
									hasLastVisualRowTransferKey = true;
								}
							}
							bool isFirstRecoveryMAStep = false;
							if (referenceVisualRow < searchVisualRow || uint.MaxValue == searchVisualRow || hasLastVisualRowTransferKey)
							{
								searchRow = GetLastVisualRowTransferKey(referenceVisualRow, true);
								layer = KwLayer.L0L1;
							}
							else
							{
								layer = KwLayer.L0L1;
								upIsFirst = false;
								isFirstRecoveryMAStep = true;
							}
							assignTransfer = true;
							SearchInDictForKeyAndAssignRows(searchRow, iCalcRows, pKAArrangementData, kaRows, true, layer, (int)iRowDataReferenzRow.RowId, upIsFirst, 3u, (uint)(pKAArrangementData.KA.StateData.NrOfRows - 1), dictTransferRanges, iCalcRows.PostTransferNr, assignTransfer, true, uint.MaxValue, isFirstRecoveryMAStep);
						}
					}
					else
					{
						assignRowData = iRowDataReferenzRow;
						assignTransfer = false;
						bool addDownRangeForTransfer = assignTransfer;
						IRowData presetRow;
						if (iSearchSettingsT.PresetUidRows.Any())
						{
							presetRow = iSearchSettingsT.PresetUidRows.First().Item1;
						}
						else
						{
							presetRow = null;
						}
						// When the transfer range dictionary yields an assign row, it is applied
						// directly to the vector. Otherwise a dictionary and a start row are
						// chosen below.
						if (!SearchInDictTransferRange(iRowDataReferenzRow, pKAArrangementData, iCalcRows.NX, presetRow, isUp, out var assignRowUp, out var rowDataUp))
						{
							Dictionary<uint, ITAssignRow> dictTransferRange;
							bool addDownRange = false;
							// A row found above the reference is searched in dictTransferRanges.
							// Failing that, dictWorkUidRow is used with up-first turned off,
							// unless one of the following cases switches back to
							// dictTransferRanges.
							if (rowDataUp != null)
							{
								assignRowData = rowDataUp;
								dictTransferRange = dictTransferRanges;
								addDownRange = true;
							}
							else
							{
								dictTransferRange = dictWorkUidRow;
								upIsFirst = false;
								if (isSpecialWithoutCa && iRowDataReferenzRow != null)
								{
									uint visualRow = (uint)iRowDataReferenzRow.VisualRowNumber;
									assignRowData = GetLastVisualRowTransferKey(visualRow, true);
									dictTransferRange = dictTransferRanges;
									addDownRange = true;
								}
								else if (iCalcRows.IsUseCaMode)
								{
									if (iSearchSettingsT.PresetUidRows.Any())
									{
										IRowData presetTransferRow = iSearchSettingsT.PresetUidRows.First().Item1;
										uint presetVisualRow = uint.MaxValue;
										uint referenceVisualRow = (uint)(iRowDataReferenzRow?.VisualRowNumber).Value;
										if (uint.MaxValue != presetTransferRow.RowId)
										{
											presetVisualRow = (uint)presetTransferRow.VisualRowNumber;
										}
										// In CA mode, the last transfer key of the reference's
										// visual row is used when the reference lies before the
										// first preset row, or when that preset row has no id.
										if (referenceVisualRow < presetVisualRow || uint.MaxValue == presetVisualRow)
										{
											assignRowData = GetLastVisualRowTransferKey(referenceVisualRow, true);
											dictTransferRange = dictTransferRanges;
											addDownRange = true;
											upIsFirst = true;
										}
									}
								}
								else if (iCalcRows.IRowCaTransferShape != null && IsInDictTransferRange(iCalcRows.IRowCaTransferShape.RowId, out _))
								{
									assignRowData = iCalcRows.IRowCaTransferShape;
									dictTransferRange = dictTransferRanges;
									addDownRange = true;
								}
							}
							layer = KwLayer.L0L1;
							SearchInDictForKeyAndAssignRows(assignRowData, iCalcRows, pKAArrangementData, kaRows, true, layer, (int)startRow.RowId, upIsFirst, 3u, (uint)(pKAArrangementData.KA.StateData.NrOfRows - 1), dictTransferRange, iCalcRows.PostTransferNr, assignTransfer, addDownRange, uint.MaxValue, false);
						}
						else
						{
							pKAArrangementData.AssignKaRowsToVector((TAssignRow)assignRowUp, kaRows, upIsFirst, iCalcRows.XMaPosition, assignTransfer, addDownRangeForTransfer, isFormTransfer, true);
						}
					}
				}
				else
				{
					// On a preset hit, its first row is assigned. The assignment counts as a
					// transfer only for non-form transfers.
					assignRowData = iSearchSettingsT.PresetUidRows.FirstOrDefault().Item1;
					assignTransfer = !isFormTransfer;
					layer = KwLayer.L0L1;
					SearchInDictForKeyAndAssignRows(assignRowData, iCalcRows, pKAArrangementData, kaRows, true, layer, (int)startRow.RowId, upIsFirst, 3u, (uint)(pKAArrangementData.KA.StateData.NrOfRows - 1), dictTransferRanges, iCalcRows.PostTransferNr, assignTransfer, true, uint.MaxValue, false);
				}
				// A form transfer without a reference row reports the row it assigned from as the
				// result.
				if (isFormTransfer && !hasReferenceRow && assignRowData != null)
				{
					resultRowId = assignRowData.RowId;
				}
				segAtPos = pKAArrangementData.GetSegAtPos(iCalcRows.XMaPosition);
				for (kaRow = 0; kaRow < pKAArrangementData.KA.StateData.NrOfRows; kaRow++)
				{
					// Rows before the first transfer row, and rows the arrangement marks as not
					// needed for the transfer, are reset to no row. With no transfer row (-3),
					// only the second test applies.
					if (kaRow < firstTransfRowSeg || pKAArrangementData.IsNotNecessaryForTransferEntry(segAtPos, kaRow, isFormTransfer))
					{
						kaRows[kaRow].UidRow = uint.MaxValue;
						kaRows[kaRow].IsDefinitionRow = false;
					}
				}
				aAssignListMAPattern.Add(kaRows);
			}
			return resultRowId;
		}
	}
}
