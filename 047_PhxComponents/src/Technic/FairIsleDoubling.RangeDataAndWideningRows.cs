/*
 * Copies doubling-tile data from the regionized KE into rows of the pattern. InsertDataOfRange
 * walks the tile's marker rows and, for each qualifying transfer row, reuses or inserts a pattern
 * row. It records that row in the shared insertedRows list, then writes fixed and repeat needle
 * ranges into the target span. When asked, it hands off to InsertDataOfKnitRange, which does the
 * same for the rows around the reference row and places its entries in insertedRows by KE row
 * index. InsertAdditionalWideningRows builds further rows from the stepping row and the tile rows
 * after the stop marker, and places each range mark's needles relative to the pattern position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;

namespace Phx.Components.Technic
{
	public partial class FairIsleDoubling : IFairIsleDoubling
	{
		/// <summary>
		/// Builds pattern rows for one range mark of a tile. Only range rows before the stop marker
		/// get a pattern row, and only if they are transfer rows in the KE and have a non-empty
		/// range for the mark. A KE row whose racking value, maximum and relation equal those of a
		/// current-or-later insertedRows entry shares that entry's pattern row.
		/// </summary>
		private void InsertDataOfRange(KeTileExt tileEx, SingelRangeInfoOfTile infoTile, SingleRangeInfoOfPattern singleInfoPattern, SingelRangeInfoOfTile nextInfoTile, bool left, bool isWidening, bool isInsertKnittingRange = false)
		{
			var indexOfInsertingNewRow = 0;			//Zeilenverschiebung aufgrund Einfügen der Zeilen (anhand Tilerange)
			var indexOfPattern = -1;				//Tilerange im Design in welchem berechnet wird
			// Reset on every call; it only serves as the insertion anchor while insertedRows is
			// still empty.
			actInsertRow = baseInsertRow;
			var checkIndexRow = true;

			if (isInsertKnittingRange)
			{
				// Knit-range mode bypasses the marker scan below entirely and returns.
				InsertDataOfKnitRange(tileEx, infoTile, singleInfoPattern, nextInfoTile, left, isWidening);
				return;
			}
			foreach (var rowData in tileEx.tile.RowList)
			{
				// The stop marker ends the scan; rows after it are the ones
				// InsertAdditionalWideningRows works on.
				if (rowData.SymbolId == SymbolId.StateTileDoublingMarkRowStop)
					return;
				// Only records on the shared flag that the tile has a reference row; this scan
				// goes on unchanged.
				if (rowData.SymbolId == SymbolId.DoublingMarkReferenceRow)
					hasInsertKnittingRange = true;
				if (rowData.SymbolId == SymbolId.StateTileDoublingMarkRangeRow)
				{
					var rowInKe = actRegionizedKe.StateData.GetRowByIndex(rowData.RowIndex);
					// Such rows are skipped without touching either index, so they create no
					// pattern row.
					if (!rowInKe.IsTransferRow || GetRangeOfKeRow(tileEx, rowInKe, infoTile.rmItem.RangeMark).Count <= 0) continue;
					if (indexOfInsertingNewRow >= infoTile.countDistributeRows && checkIndexRow)
					{
						if (false /* other version: infoTile.rmItem.RangeMark == NeedleRangeMark.LowerR || infoTile.rmItem.RangeMark == NeedleRangeMark.UpperR || infoTile.rmItem.RangeMark == NeedleRangeMark.UnionR */)
						{
							indexOfInsertingNewRow = insertedRows.Count - 1 + infoTile.verticalOffset;
						}
						checkIndexRow = false;
					}

					if (indexOfInsertingNewRow <= indexOfPattern)
					{
						indexOfPattern = indexOfInsertingNewRow;
						indexOfInsertingNewRow++;
					}
					else
					{
						// Missing racking values count as 0, so a KE row without racking data
						// matches an entry whose three values are also 0.
						var rackingValueKe = rowInKe.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;
						var rackingMaxKe = rowInKe.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).RackingMaxInstruction ?? 0;
						var rackingRelationKe = rowInKe.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).RackingRelationInstruction ?? 0;

						IRowData iRowInPattern = null;
						// Keeps the FindIndex start inside the list; once every entry has been
						// passed, each further KE row gets a new pattern row.
						if (indexOfInsertingNewRow < insertedRows.Count)
						{
							// The search runs only from indexOfInsertingNewRow to the end, so it
							// never goes back to an entry already used in this call. Example: with
							// three entries and the index at 1, a match at entry 2 moves the index
							// to 2, and the next row searches from 3.
							var index = insertedRows.FindIndex(indexOfInsertingNewRow, i => i.rackValueKe == rackingValueKe && i.rackRelationKe == rackingRelationKe && i.rackMaxKe == rackingMaxKe);
							if (-1 != index)
							{
								indexOfInsertingNewRow = index;
								iRowInPattern = insertedRows.ElementAt(indexOfInsertingNewRow).rowInPattern;
							}
						}

						if (iRowInPattern == null)//neue Zeile im Muster einfügen
						{
							int insertIndex;
							IRowData actRow;
							// With no entries the new row goes at actInsertRow, otherwise at the
							// row index of the last recorded pattern row.
							if (!insertedRows.Any())
							{
								insertIndex = actInsertRow.RowIndex;
								actRow = actInsertRow;
							}
							else
							{
								actRow = insertedRows.Last().rowInPattern;
								insertIndex = actRow.RowIndex;
							}

							// One row is inserted and only the first returned row is used; its
							// outside-form data is then set from actRow using the pattern's shape
							// mark and stepping rows.
							iRowInPattern = GetInsertState().InsertRows(insertIndex, 1, true, false, false).ToList().First();
							SetOutsideFormSrcRowAndNeedleToInsertedRow(iRowInPattern, actRow, isWidening, singleInfoPattern.shapeRangesMarkRow, singleInfoPattern.shapeRangesSteppingRow);

							var insertRowInfo = new InsertRowInfo
							{
								rowInPattern = iRowInPattern,
								rowBeforeInPattern = actRow,
								rowInKe = rowInKe,
								mark = infoTile.rmItem.RangeMark,
								tileEx = tileEx,
								rackValueKe = rackingValueKe,
								rackRelationKe = rackingRelationKe,
								rackMaxKe = rackingMaxKe,
								countDistributeRows = infoTile.countDistributeRows,
								singleRangeInfoIndex = singleInfoPattern.singleRangeInfoIndex,
								position = singleInfoPattern.position,
								isPositionFalte = singleInfoPattern.isPositionFalte,
								isEndFalte = singleInfoPattern.countNeedles > 1
							};
							
							insertedRows.Add(insertRowInfo);
							// The new entry is last in the list, so the running index points to
							// it.
							indexOfInsertingNewRow = insertedRows.Count-1;
						}
						// Advancing past the used entry makes the next KE row search after it.
						indexOfPattern = indexOfInsertingNewRow;
						indexOfInsertingNewRow++;

						//Daten einfügen
						var targetSpanInPattern = GetSpanInPattern(infoTile, singleInfoPattern, nextInfoTile, left, isWidening);

						// The CN marker row supplies the color data; without it the method returns
						// after the pattern row was already inserted and recorded, without needle
						// data.
						var cnTile = tileEx.tile.RowList.FirstOrDefault(entry => entry.SymbolId == SymbolId.StateTileDoublingMarkCNRow);
						if (cnTile == null)
							return;

						var cnRow = actRegionizedKe.StateData.GetRowByIndex(cnTile.RowIndex); 
						var colorIndex = cnRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);//Farbinformationen
						var repeatRange = GetTileRepeatRange(tileEx, infoTile.rmItem.RangeMark, rowInKe);
						int prependFixRangeCount = 0, prependFixRangeToNeedle = 0, appendFixRangeCount = 0, appendFixRangeFromNeedle = 0;
						// A fix-range count of 0 means there is nothing fixed on that side, and
						// the matching write below is skipped.
						GetTileFixRanges(tileEx, infoTile.rmItem.RangeMark, ref prependFixRangeToNeedle, ref prependFixRangeCount, ref appendFixRangeFromNeedle, ref appendFixRangeCount);

						var targetStart = targetSpanInPattern.Start;
						var targetCount = targetSpanInPattern.Count;
						var repeatStart = repeatRange.Start;
						var repeatCount = repeatRange.Count;

						// Fix ranges go one-to-one to both ends of the target span and the repeat
						// range feeds what lies between. Example: target Start 10, Count 20,
						// prepend 2, append 3 gives needles 10-11 from the prepend range, 27-29
						// from the append range, and 15 needles from 12 fed from the repeat range.
						if (prependFixRangeCount > 0)
							InsertNeedleAndControlData(iRowInPattern, rowInKe, targetSpanInPattern.Start, prependFixRangeCount, prependFixRangeToNeedle, prependFixRangeCount, colorIndex);

						if (appendFixRangeCount > 0)
							InsertNeedleAndControlData(iRowInPattern, rowInKe, targetSpanInPattern.Start + targetSpanInPattern.Count - appendFixRangeCount, appendFixRangeCount, appendFixRangeFromNeedle, appendFixRangeCount, colorIndex);

						InsertNeedleAndControlData(iRowInPattern, rowInKe, targetStart + prependFixRangeCount, targetCount - (appendFixRangeCount + prependFixRangeCount), repeatStart, repeatCount, colorIndex); 

						// For an Empty mark the method ends after the first row written.
						if (infoTile.rmItem.RangeMark == NeedleRangeMark.Empty)
						{
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Collects the range rows with a lower row index than the reference row, the reference row
		/// itself, and the later rows while they are knit rows in the KE. It gives each collected
		/// row a pattern row matched by KE row id rather than by racking values.
		/// </summary>
		private void InsertDataOfKnitRange(KeTileExt tileEx, SingelRangeInfoOfTile infoTile, SingleRangeInfoOfPattern singleInfoPattern, SingelRangeInfoOfTile nextInfoTile, bool left, bool isWidening)
		{
			var referenceTileStart = tileEx.tile.RowList.FirstOrDefault(i => SymbolId.DoublingMarkReferenceRow == i.SymbolId);
			if (referenceTileStart == null)
				return;

			//Zeilenbereich von Start bis Ende der Tile im zu vergroessernden Zeilwn innerhalb Tile bestimmen
			var inKeRows = new List<KeTile.RowData>();
			foreach (var rowDataTile in tileEx.tile.RowList)
			{
				// Before the reference row only range-marked rows count; after it marker symbols
				// are ignored, and the first KE row that is not a knit row ends the collection.
				if (rowDataTile.RowIndex < referenceTileStart.RowIndex)
				{
					if (rowDataTile.SymbolId == SymbolId.StateTileDoublingMarkRangeRow)
						inKeRows.Add(rowDataTile);
				}
				else if (rowDataTile.RowIndex == referenceTileStart.RowIndex)
				{
					inKeRows.Add(rowDataTile);
				}
				else
				{
					var rowInKe = actRegionizedKe.StateData.GetRowByIndex(rowDataTile.RowIndex);
					if (!rowInKe.IsKnitRow)
						break;
					inKeRows.Add(rowDataTile);
				}
			}

			var cnRowInTile = tileEx.tile.RowList.FirstOrDefault(entry => entry.SymbolId == SymbolId.StateTileDoublingMarkCNRow);
			if (cnRowInTile == null)
				return;
			foreach (var rowDataTileInKe in inKeRows)
			{
				var rowInKe = actRegionizedKe.StateData.GetRowByIndex(rowDataTileInKe.RowIndex);
				// The repeat range is looked up without a KE row here, unlike InsertDataOfRange.
				var repeatRange = GetTileRepeatRange(tileEx, infoTile.rmItem.RangeMark, null);
				int prependFixRangeCount = 0, prependFixRangeToNeedle = 0, appendFixRangeCount = 0, appendFixRangeFromNeedle = 0;
				GetTileFixRanges(tileEx, infoTile.rmItem.RangeMark, ref prependFixRangeToNeedle, ref prependFixRangeCount, ref appendFixRangeFromNeedle, ref appendFixRangeCount);

				var fromIndex = 0 < prependFixRangeCount ? prependFixRangeToNeedle : repeatRange.Start;
				var toIndex = repeatRange.Count + prependFixRangeCount + appendFixRangeCount;
				var normalKnitSelect = rowInKe.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
				var normalTransfSelect = rowInKe.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
				if (false /* other version: normalKnitSelect.Skip(fromIndex).Take(toIndex).All(n => NeedleActionId.Alternative == n) && normalTransfSelect.Skip(fromIndex).Take(toIndex).All(n => NeedleActionId.Alternative == n) */)
					continue;

				var cdRackingValue = rowInKe.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
				var rackingValueKe = cdRackingValue.Value ?? 0;
				// Same defaulting to 0 as the null-coalescing form in InsertDataOfRange.
				var rackingMaxKe = cdRackingValue.RackingMaxInstruction.GetValueOrDefault();
				var rackingRelationKe = cdRackingValue.RackingRelationInstruction.GetValueOrDefault();

				//vorhandene Zeile im Muster ermitteln oder neue Zeile im Muster über Ke erzeugen
				var iRowInPattern = insertedRows.FirstOrDefault(i => i.rowInKe.RowId == rowInKe.RowId)?.rowInPattern;
				if (iRowInPattern == null)//neue Zeile im Muster einfügen
				{
					int insertIndex;
					IRowData actRow;
					var isBeforeActrow = false;
					var insertionIndex = -1;
					if (!insertedRows.Any())
					{
						insertIndex = actInsertRow.RowIndex;
						actRow = actInsertRow;
						isBeforeActrow = true;
					}
					else
					{
						//Zeilenindex im Design für Einfügestelle, Zeile im des kompletten Muster vor einer Zeile im KE!
						var indexOfBefore = insertedRows.FindLastIndex(i => i.rowInKe.RowIndex < rowInKe.RowIndex);
						if (0 <= indexOfBefore)
						{
							actRow = insertedRows.ElementAt(indexOfBefore).rowInPattern;
							insertIndex = actRow.RowIndex;
							insertionIndex = indexOfBefore + 1;
						}
						else
						{
							// No earlier KE row is recorded, so the row goes at actInsertRow and
							// its entry at the front of the list.
							actRow = actInsertRow;
							insertIndex = actRow.RowIndex;
							insertionIndex = 0;
						}
					}
					iRowInPattern = GetInsertState().InsertRows(insertIndex, 1, true, false, false).ToList().First();
					SetOutsideFormSrcRowAndNeedleToInsertedRow(iRowInPattern, actRow, isWidening, singleInfoPattern.shapeRangesMarkRow, singleInfoPattern.shapeRangesSteppingRow);

					// Flags the entry built from the reference row itself.
					var isRefRow = SymbolId.DoublingMarkReferenceRow == rowDataTileInKe.SymbolId;
					var insertRowInfo = new InsertRowInfo
					{
						rowInPattern = iRowInPattern,
						rowBeforeInPattern = actRow,				//enthaltese Zeile im Muster
						rowInKe = rowInKe,						//zugehörige Ke zu iRowInPattern
						mark = infoTile.rmItem.RangeMark,		//Verdopplung
						tileEx = tileEx,						//verdopplungstile
						rackValueKe = rackingValueKe,
						rackRelationKe = rackingRelationKe,
						rackMaxKe = rackingMaxKe,
						countDistributeRows = infoTile.countDistributeRows,	//Anzahl der Wiederholungen der Verdopplung
						singleRangeInfoIndex = singleInfoPattern.singleRangeInfoIndex,
						position = singleInfoPattern.position,
						isReferenceRow = isRefRow,
						isPositionFalte = singleInfoPattern.isPositionFalte,
						isEndFalte = singleInfoPattern.countNeedles > 1
					};
					if (isBeforeActrow)
					{
						insertedRows.Add(insertRowInfo);
					}
					else if (insertionIndex >= insertedRows.Count)
					{
						insertedRows.Add(insertRowInfo);
					}
					else
					{
						insertedRows.Insert(insertionIndex, insertRowInfo);
					}
				}

				//Daten in eingefügter Zeile Ke erzeugen
				var targetSpanInPattern = GetSpanInPattern(infoTile, singleInfoPattern, nextInfoTile, left, isWidening);
				var cnRow = actRegionizedKe.StateData.GetRowByIndex(cnRowInTile.RowIndex);
				var colorIndex = cnRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);//Farbinformationen

				var targetStart = targetSpanInPattern.Start;
				var targetCount = targetSpanInPattern.Count;
				var repeatStart = repeatRange.Start;
				var repeatCount = repeatRange.Count;

				// Same split as in InsertDataOfRange: fix ranges at both ends of the target span,
				// repeat range in between.
				if (prependFixRangeCount > 0)
					InsertNeedleAndControlData(iRowInPattern, rowInKe, targetSpanInPattern.Start, prependFixRangeCount, prependFixRangeToNeedle, prependFixRangeCount, colorIndex);

				if (appendFixRangeCount > 0)
					InsertNeedleAndControlData(iRowInPattern, rowInKe, targetSpanInPattern.Start + targetSpanInPattern.Count - appendFixRangeCount, appendFixRangeCount, appendFixRangeFromNeedle, appendFixRangeCount, colorIndex);

				InsertNeedleAndControlData(iRowInPattern, rowInKe, targetStart + prependFixRangeCount, targetCount - (appendFixRangeCount + prependFixRangeCount), repeatStart, repeatCount, colorIndex);

				// For an Empty mark the method ends after the first collected row.
				if (infoTile.rmItem.RangeMark == NeedleRangeMark.Empty)
				{
					return;
				}
			}
		}

		/// <summary>
		/// Creates extra widening rows in the pattern from the tile rows from the stop marker on.
		/// For every non-empty range mark it writes the KE needles so they end at the pattern
		/// position, shifted by the tile offset and moved outward per earlier mark.
		/// </summary>
		private void InsertAdditionalWideningRows(List<RangeInfoOfPatternLeftAndRight> listRangeInfoOfPatternLeftAndRight)
		{
			var isFirstRow = true;
			var selectRangeOfKeRows = new List<IRowData>(); //AusgangsRows in Ke, CN steht am An
			var selectInsertedRows = new List<IRowData>();	//KE neue Rows im Muster
			foreach (var rangeInfoOfPatternLeftAndRight in listRangeInfoOfPatternLeftAndRight)
			{
				// Each pair entry is tried twice, lower entry first, then upper; a missing, null
				// or non-widening entry just moves on.
				var runningUpperLower = 2;
				var isUpper = false;
				while (0 < runningUpperLower)
				{
					if (!(isUpper ? rangeInfoOfPatternLeftAndRight.GetUpperEntry(out var rangeInfoOfPattern, out var _, out var dataBefore) : rangeInfoOfPatternLeftAndRight.GetLowerEntry(out rangeInfoOfPattern, out dataBefore, out _)) || rangeInfoOfPattern == null || !rangeInfoOfPattern.isWidening)
					{
						isUpper = true;
						runningUpperLower--;
					}
					else
					{
						selectRangeOfKeRows.Clear();
						var side = AttribSide.LeftSide;
						if (!rangeInfoOfPattern.isLeft)
							side = AttribSide.RightSide;
						// The tile is chosen by its Side attribute; with no matching tile the
						// whole method returns and later entries are not processed.
						var tileEx = tiles.Find(e => e.tile.AttribValues.Side.HasValue && e.tile.AttribValues.Side == side);
						if (tileEx == null)
							return;

						var stopReached = false;
						foreach (var rowData in tileEx.tile.RowList)
						{
							if (rowData.SymbolId == SymbolId.StateTileDoublingMarkRowStop)
							{
								// On the first processed entry the stepping row becomes the first
								// target row, and each range row after the stop marker gets a new
								// pattern row inserted at the previous target row's index. Later
								// entries reuse these rows.
								if (isFirstRow)
									selectInsertedRows.Add(steppingRow);								//damit Zeilen für AdditionalWidenting im StateData erstellt werden
								stopReached = true;
								// The stop row is the first KE source row and pairs with the
								// stepping row; each later range row pairs with the next inserted
								// row through repeatCount.
								selectRangeOfKeRows.Add(actRegionizedKe.StateData.GetRowByIndex(rowData.RowIndex));
							}
							if (rowData.SymbolId == SymbolId.StateTileDoublingMarkRangeRow && stopReached)
							{
								if (isFirstRow)
								{
									var lastRow = selectInsertedRows.Last();
									selectInsertedRows.AddRange(GetInsertState().InsertRows(lastRow.RowIndex, 1, true, false, false).ToList());
									SetOutsideFormSrcRowAndNeedleToInsertedRow(selectInsertedRows.Last(), lastRow, rangeInfoOfPattern.isWidening, rangeInfoOfPattern.shapeBorderOptions.FirstOrDefault()?.shapeRangesMarkRow, rangeInfoOfPattern.shapeBorderOptions.FirstOrDefault()?.shapeRangesSteppingRow);
								}
								selectRangeOfKeRows.Add(actRegionizedKe.StateData.GetRowByIndex(rowData.RowIndex));
							}
						}
						// Cleared after the first processed entry, so later entries neither add
						// the stepping row nor insert rows.
						isFirstRow = false;
						if (!selectInsertedRows.Any())
							return;		//keine CN Infos, dann kein Einfügen!

						var repeatCount = 0;
						// Colors are read from the stepping row and indexed by the computed target
						// needle.
						var colorIndex = selectInsertedRows.First().GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);	//Farbinformationen

						foreach (var rowInKe in selectRangeOfKeRows)
						{
							var keRow = tileEx.tile.RowList.FirstOrDefault(e => e.RowIndex == rowInKe.RowIndex);
							if (keRow != null)
							{
								var offsetNeedles = 0;
								if (rangeInfoOfPattern.isLeft)
								{
									foreach (var singleInfoPattern in rangeInfoOfPattern.shapeBorderOptions.Where(en => NeedleRangeMark.Empty != en.rangeMark))
									{
										var singelRangeInfoOfTile = tileEx.shapeBorderOptions.Find(entry => entry.rmItem.RangeMark == singleInfoPattern.rangeMark);
										if (singelRangeInfoOfTile != null)
										{
											var rmItemLoop = keRow.RangeMarkRanges?.FirstOrDefault(ent => ent.RangeMark == singleInfoPattern.rangeMark);
											if (rmItemLoop != null)
											{
												// The KE range is placed so that it ends at the
												// pattern position, plus the KE-to-tile shift, minus
												// offsetNeedles. Example: pattern position 50, KE
												// range 8..10, tile position 10 and offset 0 give
												// count 3 and calcNeedle 48, so needles 48..50.
												var differenceBetweenTiles = rmItemLoop.ToNeedle - singelRangeInfoOfTile.position;
												var currKeCountNeedles = rmItemLoop.ToNeedle - rmItemLoop.FromNeedle + 1;
												var calcNeedle = singleInfoPattern.position - currKeCountNeedles + 1 - offsetNeedles + differenceBetweenTiles;
												// Needles left of 0 are cut from the count:
												// calcNeedle -2 with count 3 becomes 0 with count 1,
												// and a range wholly left of 0 writes nothing.
												if (calcNeedle < 0)
												{
													currKeCountNeedles -= Math.Abs(calcNeedle);
													if (currKeCountNeedles < 0)
														currKeCountNeedles = 0;
													calcNeedle = 0;
												}
												if (0 < currKeCountNeedles)
												{
													InsertNeedleAndControlData(selectInsertedRows[repeatCount], rowInKe, calcNeedle, rmItemLoop.FromNeedle, currKeCountNeedles, colorIndex[calcNeedle]);
												}
												// Each mark handled moves the next one further left:
												// by 2 needles when is1X1 is set, otherwise by 1.
												offsetNeedles = is1X1 ? offsetNeedles + 2 : offsetNeedles + 1; //Profi1x1 auf 1x2 = 2 !!
											}
										}
									}
								}
								else
								{
									foreach (var singleInfoPattern in rangeInfoOfPattern.shapeBorderOptions.Where(en => NeedleRangeMark.Empty != en.rangeMark))
									{
										var singelRangeInfoOfTile = tileEx.shapeBorderOptions.Find(entry => entry.rmItem.RangeMark == singleInfoPattern.rangeMark);
										if (singelRangeInfoOfTile != null)
										{
											var rmItemLoop = keRow.RangeMarkRanges?.FirstOrDefault(ent => ent.RangeMark == singleInfoPattern.rangeMark);
											if (rmItemLoop != null)
											{
												var differenceBetweenTiles = rmItemLoop.ToNeedle - singelRangeInfoOfTile.position;
												var currKeCountNeedles = rmItemLoop.ToNeedle - rmItemLoop.FromNeedle + 1;
												// Mirror of the left side: offsetNeedles is added,
												// so each further mark lands further right.
												var calcNeedle = singleInfoPattern.position - currKeCountNeedles + 1 + offsetNeedles + differenceBetweenTiles;
												if (calcNeedle < 0)
												{
													currKeCountNeedles -= Math.Abs(calcNeedle);
													if (currKeCountNeedles < 0)
														currKeCountNeedles = 0;
													calcNeedle = 0;
												}
												if (0 < currKeCountNeedles)
												{
													InsertNeedleAndControlData(selectInsertedRows[repeatCount], rowInKe, calcNeedle, rmItemLoop.FromNeedle, currKeCountNeedles, colorIndex[calcNeedle]);
												}
												offsetNeedles = is1X1 ? offsetNeedles + 2 : offsetNeedles + 1;	//Profi1x1 auf 1x2 = 2 !!
											}
										}
									}
								}
								// Advances once per KE source row found in the tile, pairing it
								// with the next target row.
								repeatCount++;
							}
						}
						isUpper = true;
						runningUpperLower--;
					}
				}
			}
		}
	}
}
