using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
	internal partial class ShapeBorder : IShapeBorder
	{
		/// <summary>
		/// Parts of plain area that can graphically not displayed, because the whole column is occupied by forms, is search.
		/// </summary>
		public bool MoveFormSymbols(bool isFirstCall)
		{
			if (isFirstCall)
			{
				CheckFormDataFromDefaultRows();
			}

			var allKaFormEntries = new List<List<List<KAFormModAttrib>>>();
			var allKAFormModuleRows = new List<List<List<RangeInfo>>>();

			var customMetaKaFmInsertDatas = new Dictionary<IRowData, List<List<KAFormModAttrib>>>();

			var customMetaDataItem = _srcState.MetaData.GetCustomMetaData("KaFormModulAttribute");
			customMetaKaFmAttribute = customMetaDataItem?.Value as Dictionary<IRowData, List<List<KAFormModAttrib>>>;

			if (customMetaKaFmAttribute != null)
			{
				customMetaKaFmRows = customMetaKaFmAttribute.Select(s => s.Key).ToList();
			}

			SearchSettings search = new SearchSettings();
			search.Init();
			search.SpanLength = 1;
			// other version: search.Presetting = ExpandFlags.SearchGetFromRowRecoCache | ExpandFlags.IgnoreDisplayNullRows;
			search.IsUp = false;
			search.IsOnlyInVisualRow = false;
			// Recognition without step is only switched on while the symbols are collected and
			// must be reset right after, so later searches are not affected.
			IsRecognitionNoStep = true;
			// Get narrowing and widening formsymbolle.
			GetNarrowingWideningAttribs(aListWorkUidRow.ToArray(), ref allKaFormEntries, ref allKAFormModuleRows, ref customMetaKaFmInsertDatas, false);
			IsRecognitionNoStep = false;
			KwLayer kwLayer = NoLayer;
			// Upper bound for the per-layer loops below.
			int n = _srcState.IsStateKw ? (int) KwLayer.L1 + 1 : (int) KwLayer.L0 + 1;
			// Search new positions for narrowing and widening form symbols

			int k = 0;

			// When only bind-off symbols are moved, narrowing and widening symbols keep their
			// rows.
			if (!hasOnlyMoveBindOffSymbols)
			{
				// The layer loop relies on each entry of allKaFormEntries holding the plain-layer
				// list first and the dual-layer list second; isKwLayer flips after the first list,
				// so a different order would search symbols on the wrong layer.
				while (k < allKaFormEntries.Count)
				{
					var isKwLayer = false;

					foreach (List<KAFormModAttrib> els in allKaFormEntries[k])
					{
						if (_srcState.IsStateKw)
						{
							kwLayer = isKwLayer == false ? KwLayer.L0 : KwLayer.L1;
							search.Layer = isKwLayer == false ? KwLayer.L0 : KwLayer.L1;
						}

						if (els != null)
						{
							foreach (KAFormModAttrib el in els)
							{
								var firstModSubAttrib = el.ListModSubAttribs.FirstOrDefault();

								if (firstModSubAttrib != null)
								{
									// Symbols without an arrangement key are searched without
									// auto-expanding rows.
									ExpandFlags formProgExpFlags = ExpandFlags.None;
									// other version: formProgExpFlags =
									//	Key16.Empty.Key.Equals(el.CaArrangementNr.Key) ? ExpandFlags.None : ExpandFlags.AutoExpanding;

									if (ModuleTypes.NarrowingFormModule == firstModSubAttrib.FormModKeyKind ||
									    ModuleTypes.MultiNarrowingFormModule == firstModSubAttrib.FormModKeyKind || // other version: NarrowingNeedlewise
									    false /* other version: ModuleTypes.NarrowingAll == firstModSubAttrib.FormModKeyKind */)
									{
										// With a narrowing overlap width the row search is
										// restricted to the actual visual row, so the symbol
										// cannot jump to a row outside the visible area.
										if (FormFlagsEncoder.GetNarrowingOverlapWidth(el.FSymbolFormFlags) != 0)
											formProgExpFlags = (ExpandFlags) (ushort) ((ushort) formProgExpFlags
											               | _rowColDataCache.RestrictToActualVisualRow);

										// If the new position for an symbols is right from the befor definded position, left beginning of the entry.
										// if the new position for an symbols is left from the befor definded position, rigth by end of the entry.
										if (ShapeEntryDirection.ToRight == el.EntryDirection)
										{
											var newRowUid = _rowColDataCache.GetLastRowUidFromPos(el.IRowInsert.RowId
												, el.BorderPositionLeft, true, true, true
												, 1, el.BorderFormFlagsLeft, formProgExpFlags, kwLayer);

											search.Column = el.BorderPositionLeft;
											search.CAKey = el.CaArrangementNr;
											search.RowData = newRowUid;
											search.PresetUidRows.Clear();
											if (newRowUid != null)
											{
												el.IRowInsert = newRowUid;
												if (_rowColDataCache.SearchPresettingTransfer(search))
												{
													// PresetUidRows may be null or empty; in both cases
													// the row found by GetLastRowUidFromPos stays as
													// insert row.
													el.IRowInsert = search.PresetUidRows?.FirstOrDefault().Item1 ??
													                 el.IRowInsert; // if no row was founded, that assign the actual row to the insert row of symbols.
												}
											}
										}
										else
										{
											var newRowUid = _rowColDataCache.GetLastRowUidFromPos(el.IRowInsert.RowId 
												, el.BorderPositionRight, true, true, false
												, 1, el.BorderFormFlagsRight, formProgExpFlags, kwLayer);

											search.Column = el.BorderPositionRight;
											search.CAKey = el.CaArrangementNr;
											search.RowData = newRowUid;
											search.PresetUidRows.Clear();
											if (newRowUid != null)
											{
												el.IRowInsert = newRowUid;
												if (_rowColDataCache.SearchPresettingTransfer(search))
												{
													el.IRowInsert = search.PresetUidRows?.FirstOrDefault().Item1 ??
													                 el.IRowInsert; } // if no row was founded, that assign the actual row to the insert row of symbols.
											}
										}
									}
									else
									{
										// Nopt any overlap in the column is forbidden.

									if (FormFlagsEncoder.GetWideningOverlapWidth(el.FSymbolFormFlags) != 0)
										formProgExpFlags = (ExpandFlags) (ushort) ((ushort) formProgExpFlags
										               | _rowColDataCache.RestrictToActualVisualRow);
										if (ShapeEntryDirection.ToRight == el.EntryDirection)
										{
											int index = el.BorderPositionLeft - 1;

											// For widening to the right the needle just left of
											// the border is checked; at needle 0 there is no such
											// needle, and a needle already inside a form must not
											// receive the symbol, so the row is left unchanged.
											if (0 <= index && !_rowColDataCache.IsPositionInsideForm(el.IRowInsert.RowId, index, false))
											{
												var newRowUid = _rowColDataCache.GetLastRowUidFromPos(el.IRowInsert.RowId, index, true, false, true
													, 1, el.BorderFormFlagsLeft, formProgExpFlags, kwLayer);

												search.Column = el.BorderPositionLeft;
												search.CAKey = el.CaArrangementNr;
												search.RowData = newRowUid;
												search.PresetUidRows.Clear();
												if (newRowUid != null)
												{
													el.IRowInsert = newRowUid;
													if (_rowColDataCache.SearchPresettingTransfer(search))
													{
														el.IRowInsert = search.PresetUidRows?.FirstOrDefault().Item1 ??
														                 el.IRowInsert; // if no row was founded, that assign the actual row to the insert row of symbols.
													}
												}
											}
										}

										if (ShapeEntryDirection.ToLeft == el.EntryDirection)
										{
											// For widening to the left the needle just right of
											// the border is checked; it must lie below the cache
											// needle size and outside any form, otherwise the row
											// is left unchanged.
											int index = el.BorderPositionRight + 1;
											if (index < _rowColDataCache.GetCacheNeedleSize() &&
											    !_rowColDataCache.IsPositionInsideForm(el.IRowInsert.RowId, index, false))
											{
												var newRowUid = _rowColDataCache.GetLastRowUidFromPos(el.IRowInsert.RowId, index, true, false, false
													, 1, el.BorderFormFlagsRight, formProgExpFlags, kwLayer);

												search.Column = el.BorderPositionRight;
												search.CAKey = el.CaArrangementNr;
												search.RowData = newRowUid;
												search.PresetUidRows.Clear();
												if (newRowUid != null)
												{
													el.IRowInsert = newRowUid;
													if (_rowColDataCache.SearchPresettingTransfer(search))
													{
														el.IRowInsert = search.PresetUidRows?.FirstOrDefault().Item1 ??
														                 el.IRowInsert; // if no row was founded, that assign the actual row to the insert row of symbols.
													}
												}
											}
										}
									}
								}
							}
						}

						isKwLayer = true;

						// In plain state only the first list is processed, because the symbols are
						// not redundant in plain rows.
						if (!_srcState.IsStateKw)
						{
							// is only needed for kw rows, because the symbols are not redundant in plain rows
							break;
						}
					}

					k += 1;
				}

				// Now the setting of the data must be done at the last edited row of the area of symbol.
				// This is necessary because the forms symbols are initial structures and therfor must be set before the user can any changes at the data.
				// And performed changes must not be overwrite.

				int v = 0;

				// n is the number of layers to process: up to Dual in knitting-width state, only
				// up to Plain otherwise, matching the lists filled per layer.
				while (v < n)
				{
					// Both groupings take only symbols whose insert row differs from their source
					// row, so a symbol that stayed in place is neither deleted nor re-inserted.
					List<IGrouping<IRowData, KAFormModAttrib>> moveIRow = allKaFormEntries
						.Where(i => i.ElementAt(v) != null)
						.Select(s => s.ElementAt(v))
						.SelectMany(s => s)
						.Where(a => a.IRow != a.IRowInsert)
						.GroupBy(r => r.IRow)
						.ToList();

					List<IGrouping<IRowData, KAFormModAttrib>> moveIRowInsert = allKaFormEntries
						.Where(i => i.ElementAt(v) != null)
						.Select(s => s.ElementAt(v))
						.SelectMany(s => s)
						.Where(a => a.IRow != a.IRowInsert)
						.GroupBy(r => r.IRowInsert)
						.ToList();

					// Deleting from the source rows runs before inserting into the target rows, so
					// a row that is both source and target keeps the newly inserted symbols
					// instead of losing them.
					DataMovingDeleting(moveIRow, true);
					DataMovingDeleting(moveIRowInsert, false);

					v += 1;
				}
			}

			// Module symbols are only shifted outside knitting-width state.
			if (!_srcState.IsStateKw)
			{
				// Positions of symbols of modules are searched.

				foreach (List<List<RangeInfo>> rangeInfos in allKAFormModuleRows)
				{
					foreach (List<RangeInfo> rinls in rangeInfos)
					{
						if (rinls != null)
						{
							foreach (RangeInfo rin in rinls)
							{
								// The needle width is ToNeedle - FromNeedle + 1, so a range from
								// needle 10 to 14 covers 5 needles.
								var otherRow = _rowColDataCache.GetLastRowUidFromPos(rin.Row.RowId
									, rin.FromNeedle, true, true, true, rin.ToNeedle - rin.FromNeedle + 1, FormFlags.None, (ExpandFlags)_rowColDataCache.RestrictToActualVisualRow, rin.Layer);
								// The module symbols go to the next row of the same layer after
								// the last row found for the range.
								rin.RowMoveSymbols = _rowColDataCache.GetNextRowUidSameLayer(otherRow, rin.FromNeedle, rin.ToNeedle - rin.FromNeedle + 1,
									rin.Layer, false, true, true, true, false);
							}
						}
					}
				}

				// Data are moved.

				int m = 0;

				while (m < n)
				{
					List<IGrouping<IRowData, RangeInfo>> moveIRow = allKAFormModuleRows
						.Where(i => i.ElementAt(m) != null)
						.Select(s => s.ElementAt(m))
						.SelectMany(s => s)
						.Where(a => a.Row != a.RowMoveSymbols)
						.GroupBy(r => r.Row)
						.ToList();

					List<IGrouping<IRowData, RangeInfo>> moveIRowInsert = allKAFormModuleRows
						.Where(i => i.ElementAt(m) != null)
						.Select(s => s.ElementAt(m))
						.SelectMany(s => s)
						.Where(a => a.Row != a.RowMoveSymbols)
						.GroupBy(r => r.RowMoveSymbols)
						.ToList();

					// As for form symbols, the source rows are cleared before the target rows
					// receive the symbols.
					DataMovingDeletingBinding(moveIRow, true);
					DataMovingDeletingBinding(moveIRowInsert, false);

					m += 1;
				}
			}

			return true;
		}
	}
}
