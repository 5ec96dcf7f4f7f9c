/*
 * Inserts narrowing and widening form modules into the working state by walking the grouped
 * attribute lists in kaFormModulRowList. In Kw state the row list is first rebuilt so that
 * narrowing attributes come before a second filtered set. For each attribute list the knitting
 * arrangement is resolved once. Each tiled sub-attribute then has its tile's visual rows walked to
 * find an insert row, match the pattern, build a key data record and call CalculateInsertRows and
 * PerformInsert. In Kw state the upper border rows are collected for the next group, and the
 * move-range helper runs on everything at the end.
 */
namespace Phx.Components.Technic
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using Phx.Components.Data;
	using Phx.Components.Data.PatternData;
	using Phx.Components.Data.PatternData.KnittingElements;
	using Phx.Components.Data.PatternData.PatternProject;
	using Phx.Components.Data.PatternData.Shape;
	using Phx.Components.Data.PatternData.State;

	/// <summary>
	/// The class provides an interface for insertion of an attribute into working state
	/// </summary>
	public partial class KACreateUtil : IKACreateUtil
	{
		#region KACreateFormModulInfo (for Narrowing and Dublicate-Rows)

		/// <summary>
		/// Inserts the narrowing and widening.
		/// </summary>
		private void InsertNarrowingAndWidening()
		{
			// iArr and iCa hold the knitting and CA arrangement numbers; they are set only when a
			// list's arrangement is resolved and then reused for every later attribute of that
			// list.
			int iArr;
			int iCa;
			iArr = 0;
			iCa = 0;
			if (this.SrcState.IsStateKw == true)
			{
				// Each group of kaFormModulRowList produces one entry in both lists, so auswerfen
				// and overall stay index-aligned per group.
				List<List<List<KAFormModAttrib>>> auswerfen = new List<List<List<KAFormModAttrib>>>();
				List<List<List<KAFormModAttrib>>> overall = new List<List<List<KAFormModAttrib>>>();

				foreach (List<List<KAFormModAttrib>> nliste in kaFormModulRowList)
				{
					// Null groups are dropped from the rebuilt list, while null inner lists stay
					// as null placeholders so positions inside a group are preserved.
					if (nliste != null)
					{
						List<List<KAFormModAttrib>> liAusw;
						List<List<KAFormModAttrib>> liSort;
						liAusw = new List<List<KAFormModAttrib>>();
						liSort = new List<List<KAFormModAttrib>>();
						foreach (List<KAFormModAttrib> kmList in nliste)
						{
							if (kmList == null)
							{
								liAusw.Add(null);
								liSort.Add(null);
							}
							else
							{
								List<KAFormModAttrib> kmListAus, kmListSort;
								kmListAus = new List<KAFormModAttrib>();
								kmListSort = new List<KAFormModAttrib>();
								foreach (KAFormModAttrib kmAttrib in kmList)
								{
									if (kmAttrib != null)
									{
										// Classification looks only at the first sub-attribute; an
										// attribute without sub-attributes is dropped from both
										// filtered lists.
										KAFormModAttrib.KAFormModSubAttrib kmSubAttrib = kmAttrib.ListModSubAttribs.FirstOrDefault();
										if (kmSubAttrib != null)
										{
											if (false /* other version: ModuleTypes.DupTransfer == kmSubAttrib.FormModKeyKind */ || false /* other version: ModuleTypes.DupTransferAutoMatch == kmSubAttrib.FormModKeyKind */)
											{
												kmListAus.Add(kmAttrib);
											}

											if (ModuleTypes.NarrowingFormModule == kmSubAttrib.FormModKeyKind || false /* other version: ModuleTypes.NarrowingCombined == kmSubAttrib.FormModKeyKind */)
											{
												kmListSort.Add(kmAttrib);
											}
										}
									}
								}

								liAusw.Add(kmListAus);
								liSort.Add(kmListSort);
							}
						}

						auswerfen.Add(liAusw);
						overall.Add(liSort);
					}
				}

				// The list is replaced so all filtered narrowing groups are processed before the
				// second set, e.g. groups A and B become A-narrowing, B-narrowing, A-second,
				// B-second.
				this.kaFormModulRowList.Clear();
				this.kaFormModulRowList.AddRange(overall);
				this.kaFormModulRowList.AddRange(auswerfen);
			}

			foreach (List<List<KAFormModAttrib>> nliste in kaFormModulRowList)
			{
				if (nliste != null)
				{
					foreach (List<KAFormModAttrib> kmList in nliste)
					{
						if (kmList != null)
						{
							// bNewMainTc stays true until an arrangement is successfully resolved,
							// so kaAr and kArData are shared by all later attributes in this list.
							bool bNewMainTc = true;
							IKAArrangement kaAr = null;
							IModuleArrangementData kArData = null;
							// Post-transfer checking runs on the raw list before
							// GetWorkListByGroup builds the list that is actually iterated.
							KAFormModAttrib.CheckForPostTransfer(kmList);
							List<KAFormModAttrib> kmAList = this.GetWorkListByGroup(kmList);
							if (kmAList != null)
							{
								// firstCall is true only for the first PickUpMoveTransferRanges
								// call in this list.
								bool firstCall = true;
								foreach (KAFormModAttrib kmAttrib in kmAList)
								{
									// Attributes already entered are skipped, including
									// collective-layer partners marked done after their partner
									// was processed.
									if (kmAttrib != null && !kmAttrib.EntryDone)
									{
										KAFormModAttrib.KAFormModSubAttrib kmSubAttrib = kmAttrib.ListModSubAttribs.FirstOrDefault();
										if (kmSubAttrib != null && true /* other version: ModuleTypes.DupTransferAutoMatch != kmSubAttrib.FormModKeyKind */ && true /* other version: ModuleTypes.NarrowingCombined != kmSubAttrib.FormModKeyKind */)
										{
											// The flag is raised as soon as an eligible attribute
											// is reached, even if no row is inserted for it
											// afterwards.
											this.isAnyFormtransferInserted = true;
											if (bNewMainTc)
											{
												iCa = kmAttrib.CaArrangementNr.Key;
												iArr = kmAttrib.MaArrangementNr.Key;
												// A zero MA arrangement key falls back to the global
												// knitting arrangement found from the attribute's
												// visual row.
												if (iArr == 0)
												{
													iArr = GetGlobalKnitArr(kmAttrib.VisualRow);
												}

												kArData = this.GetKnitArrOfNumber(iArr);
												kaAr = this.GetKnittingArrData(iArr);
												// Because && binds tighter than ||, the version
												// check applies only to non-global arrangements; on
												// failure the attribute is skipped with bNewMainTc
												// still true, so the next attribute tries its own
												// arrangement numbers.
												if (kArData == null || kaAr == null || !kaAr.IsGlobalKA && kaAr.KA.MetaData.ValidOfVersion < 0)
												{
													continue;
												}

												bNewMainTc = false;
											}

											this.SetKnitRowArr(kArData);
											// PostTransferNr restarts at 0 per attribute and is
											// raised after each tiled sub-attribute, so successive
											// sub-attributes see 0, 1, 2 and so on.
											kmAttrib.PostTransferNr = 0;
											// fCall limits the extra knitting-row advance to one
											// per attribute, and it is also cleared after the
											// first tiled sub-attribute.
											bool fCall = true;
											foreach (KAFormModAttrib.KAFormModSubAttrib ffmSub in kmAttrib.ListModSubAttribs)
											{
												// Sub-attributes without a tile contribute nothing.
												if (ffmSub.FKeTile != null)
												{
													int iM2Needles;
													int iM2Shift;
													int excessWidth, exCASetELx, exCASetELxShift, exCASetLastELxM;
													int exCASetFirstELx;
													int exMASetFirstELx;
													bool bControlDataISTArrangementNr;
													bool bExtNarrow;
													bool bCheckNarrowM2, bControlDataCarriageDirectionFound;
													bool bControlDataISTFound, bControlDataKRMoveFound;
													int shiftFirstRow = 0;
													int shiftLastRow = 0;
													int insertedVRowCount = 0;
													bCheckNarrowM2 = false;
													// bControlDataISTFound marks a start row where
													// insert offsets, excess shifts and the span width
													// apply; it is cleared after a row is counted or
													// rejected, so the following row is treated as a
													// continuation.
													bControlDataISTFound = true;
													bControlDataCarriageDirectionFound = false;
													bControlDataKRMoveFound = false;
													bControlDataISTArrangementNr = false;
													bExtNarrow = true;

													// The search starts at the collective-layer insert
													// row or falls back to IRowInsert, while
													// irDataRefInsertRow keeps the collective-layer row,
													// possibly null, for the calculation data.
													IRowData irDataRefInsert = kmAttrib.GetInsertRowConsiderCollectiveLayer() ?? kmAttrib.IRowInsert;
													IRowData irDataRefInsertRow = kmAttrib.GetInsertRowConsiderCollectiveLayer();
													List<MatchingOutInfo> matchedList = null;
													bool firstCallOfSubAttrib = false;
													int keRow = 0;
													// mFirstKeRow and mLastKeRow bound the tile rows
													// used for matching; -1 and int.MaxValue leave them
													// open unless the collective layer or a match group
													// narrows them.
													int mFirstKeRow = -1;
													int mLastKeRow = int.MaxValue;
													if (kmAttrib.HasFormModulCollectiveLayer() && !ffmSub.IsWideningKwStandard())
													{
														mFirstKeRow = ffmSub.FKeTile.GetFirstVisualRowIndexInTile(ffmSub.Layer);
													}

													List<KwLayer> kwLayerCheckMatchingSequence = null;
													int maxCountVRows = ffmSub.FKeTile.GetMaxCountVisualRowMatchingGroup();
													bool keepOriginalIrData = false;
													// The starting insert position is kept so a row
													// search can be restarted from it after a
													// transfer-only row resets the insert row.
													int posInsertLoopUpdateBackup = ffmSub.XInsertPos;

													// keRow advances by one at the end of each pass, or
													// by whole match groups when a group is rejected.
													while (keRow < ffmSub.FKeTile.KeTileVRowList.Count)
													{
														KeTileVRow curKeTileVRow = ffmSub.FKeTile.KeTileVRowList.ElementAtOrDefault(keRow);

														if (this.isKwMode && false /* other version: ffmSub.FormModKeyKind == ModuleTypes.KwStandardWideningPlug */)
														{
															if (ffmSub.FKeTile.FromNeedleKwLayer != null && ffmSub.FKeTile.FromNeedleKwLayer != ffmSub.ColumnMarkLayer)
															{
																ffmSub.XInsertPos--;
															}
														}

														// Tile rows are walked only until CountInsertVRows
														// rows have been counted, e.g. with a count of 2 the
														// loop stops after the second counted row even if
														// tile rows remain.
														if (insertedVRowCount >= ffmSub.FKeTile.CountInsertVRows)
														{
															break;
														}

														bool bEnteringIrYesNo = true;
														if (kmAttrib.HasFormModulCollectiveLayer())
														{
															// When the partner layer is already entered, a
															// first-visual-row transfer-only row still runs
															// through matching and checks but is not inserted.
															if (kmAttrib.KaFmLayerC != null && kmAttrib.KaFmLayerC.EntryDone && curKeTileVRow.VisualRow <= 1 && curKeTileVRow.IsTransferInVRow && !curKeTileVRow.IsCastOffLoopSinkingInVRow && !curKeTileVRow.IsKnittingInVRow)
															{
																bEnteringIrYesNo = false;
															}

															if (!ffmSub.IsWideningKwStandard())
															{
																// Knitting or cast-off rows, and transfers after the
																// first visual row, that belong to another layer are
																// skipped and reset the start and carriage flags so
																// the next own-layer row starts afresh.
																if (curKeTileVRow.IsCastOffLoopSinkingInVRow || curKeTileVRow.IsKnittingInVRow || (curKeTileVRow.VisualRow > 1 && curKeTileVRow.IsTransferInVRow))
																{
																	if (curKeTileVRow.VisualRowLayer != ffmSub.Layer)
																	{
																		bControlDataISTFound = false;
																		bControlDataCarriageDirectionFound = false;
																		keRow++;
																		continue;
																	}
																}
															}
														}

														// The position before per-row shifts is saved and
														// restored after each processed row, so shifts do
														// not accumulate from row to row.
														exCASetFirstELx = ffmSub.XInsertPos;
														if (bControlDataISTFound)
														{
															if (curKeTileVRow.LogicInsertOffset < 0 || curKeTileVRow.IsKnittingInVRow)
															{
																int storePos = ffmSub.XInsertPos;
																// One search is made per unit of negative offset,
																// e.g. an offset of -2 performs two successive
																// searches from storePos; knitting rows with a
																// non-negative offset skip this loop.
																for (int i = curKeTileVRow.LogicInsertOffset; i < 0; i++)
																{
																	irDataRefInsert = this.rowColDataCache.GetNextRowUidSameLayer(irDataRefInsert, storePos, 1, ffmSub.Layer, false, true, false, KeKey16.Empty.Key == iCa && curKeTileVRow.IsVisualRowSearch(), false);
																}

																if (irDataRefInsert == null)
																{
																	break;
																}

																// The first knitting row of the attribute gets one
																// further search with different search flags.
																if (curKeTileVRow.IsKnittingInVRow & fCall)
																{
																	irDataRefInsert = this.rowColDataCache.GetNextRowUidSameLayer(irDataRefInsert, storePos, 1, ffmSub.Layer, false, true, true, true, false);

																	fCall = false;
																}

																if (irDataRefInsert == null)
																{
																	break;
																}
															}
														}

														// At a start row of a tile with execute rows the
														// position shifts by the excess width, e.g.
														// XInsertPos 40, entry to the left and right excess
														// 3 give 43.
														if (0 < ffmSub.FKeTile.CountInsertExecVRows & bControlDataISTFound)
														{
															if (ShapeEntryDirection.ToLeft == ffmSub.EntryDirection)
															{
																ffmSub.XInsertPos += curKeTileVRow.ShapeExcessWidthRight;
															}
															else
															{
																ffmSub.XInsertPos -= curKeTileVRow.ShapeExcessWidthLeft;
															}
														}

														if (ffmSub.XInsertPos < 0)
														{
															// A negative position is passed as its magnitude,
															// e.g. -5 calls CheckDimensions(5, 0).
															this.CheckDimensions(Math.Abs(ffmSub.XInsertPos), 0);
														}

														// This branch handles tiles without execute rows and
														// every row after a start row.
														if (ffmSub.FKeTile.CountInsertExecVRows == 0 || !bControlDataISTFound)
														{
															int SetLoopAndKnittingMargin = ffmSub.XInsertPos;
															if (!bControlDataISTArrangementNr)
															{
																// The border position is computed once per
																// sub-attribute, and for widenings the insert
																// position and the saved restore position both move
																// to that margin.
																if (((ffmSub.FKeTile.CountInsertExecVRows == 0) && (0 <= curKeTileVRow.LogicInsertOffset)) || ((ffmSub.FKeTile.CountInsertExecVRows != 0) && (0 < curKeTileVRow.LogicInsertOffset)))
																{
																	bControlDataISTArrangementNr = true;
																	kmAttrib.GetNextBorderColRowPosition(ffmSub, ref SetLoopAndKnittingMargin);
																	if (ffmSub.IsWidening())
																	{
																		ffmSub.XInsertPos = SetLoopAndKnittingMargin;
																		exCASetFirstELx = SetLoopAndKnittingMargin;
																	}
																}
															}

															bool noRegard = false;
															if (!bControlDataKRMoveFound)
															{
																// The first search uses layer L0L1 for standard Kw
																// widenings and captures the layer sequence of the
																// following knit rows once for later match-group
																// checks.
																if (ffmSub.IsWideningKwStandard())
																{
																	irDataRefInsert = this.rowColDataCache.GetNextRowUidSameLayer(irDataRefInsert, SetLoopAndKnittingMargin, 1, KwLayer.L0L1, bExtNarrow, true, noRegard, true, KeKey16.Empty.Key == iCa && curKeTileVRow.IsVisualRowSearch());
																	if (kwLayerCheckMatchingSequence == null)
																	{
																		this.GetLayerSequenceKnitRows(irDataRefInsert, SetLoopAndKnittingMargin, maxCountVRows, out kwLayerCheckMatchingSequence);
																	}
																}
																else
																{
																	irDataRefInsert = this.rowColDataCache.GetNextRowUidSameLayer(irDataRefInsert, SetLoopAndKnittingMargin, 1, ffmSub.Layer, bExtNarrow, true, noRegard, true, KeKey16.Empty.Key == iCa && curKeTileVRow.IsVisualRowSearch());
																}

																// If the tile has no additional rows with needle
																// allocations, the flag stays false and this first
																// search repeats on later rows.
																bControlDataKRMoveFound = ffmSub.FKeTile.HasAdditionalVRowsHaveNeedleAllocs;
															}
															else
															{
																// Standard Kw widenings advance inside a match group
																// except at its first row, and other modules
																// re-search from the backup position after the
																// insert row was reset.
																if (ffmSub.IsWideningKwStandard() && curKeTileVRow.ValidRow(curKeTileVRow.VisualRowMatchRow) && !curKeTileVRow.FirstVisualRowOfMatchGroup)
																{
																	irDataRefInsert = this.rowColDataCache.GetNextRowUidSameLayer(irDataRefInsert, SetLoopAndKnittingMargin, 1, KwLayer.L0L1, bExtNarrow, true, noRegard, true, KeKey16.Empty.Key == iCa && curKeTileVRow.IsVisualRowSearch());
																}
																if (!ffmSub.IsWideningKwStandard() && keepOriginalIrData)
																{
																	irDataRefInsert = rowColDataCache.GetNextRowUidSameLayer(irDataRefInsert, posInsertLoopUpdateBackup, 1, ffmSub.Layer, bExtNarrow, true, noRegard, true, KeKey16.Empty.Key == iCa && curKeTileVRow.IsVisualRowSearch());
																	keepOriginalIrData = false;
																}
															}

															// Without a next row the tile walk for this
															// sub-attribute ends.
															if (irDataRefInsert == null)
															{
																Trace.TraceError("\nNo next row found for insert. row: {0}\n", kmAttrib?.IRowInsert?.RowNumber);
																break;
															}

															// With additional needle allocations the enough-rows
															// check is repeated for every row; otherwise it runs
															// until it first succeeds, and a failure ends the
															// tile walk.
															if (bControlDataKRMoveFound)
															{
																bCheckNarrowM2 = false;
															}

															if (!bCheckNarrowM2)
															{
																bCheckNarrowM2 = this.CheckEnoughRows(bControlDataKRMoveFound, ffmSub, irDataRefInsert, bExtNarrow, kmAttrib);
																if (!bCheckNarrowM2)
																{
																	break;
																}
															}

															if (this.IsKwMode && ffmSub.IsWideningKwStandard() && curKeTileVRow.FirstVisualRowOfMatchGroup)
															{
																int enumFirstRowOfMatchGroup = keRow;
																// The layers of consecutive tile rows sharing this
																// match row must be a prefix of the captured
																// sequence, e.g. [L0, L1] fits [L0, L1, L0];
																// otherwise the whole group of rows is skipped.
																List<KwLayer> layerListMatchingPartSubject = ffmSub.FKeTile.KeTileVRowList.Skip(enumFirstRowOfMatchGroup).TakeWhile(vrt => vrt.VisualRowMatchRow == curKeTileVRow.VisualRowMatchRow).Select(s => s.VisualRowLayer).ToList();
																int countCheckVisRow = layerListMatchingPartSubject.Count;
																bool checkResult = SequenceInSequence(layerListMatchingPartSubject, kwLayerCheckMatchingSequence);
																if (!checkResult)
																{
																	bControlDataCarriageDirectionFound = false;
																	keRow += countCheckVisRow;
																	continue;
																}
																mFirstKeRow = curKeTileVRow.VisualRowMatchRow;
																mLastKeRow = curKeTileVRow.VisualRowMatchRow + countCheckVisRow;
															}

															if (this.isKwMode && ffmSub.IsWideningKwPlug())
															{
																// For plug widenings the insert row's carriage
																// direction instruction must equal the tile row's
																// knit direction, or that single tile row is
																// skipped.
																CarriageDirection? irDirection = irDataRefInsert?.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection)?.CarriageDirectionInstruction;
																CarriageDirection? aVisRowCarriDir = curKeTileVRow.VisualRowKnitDirection;
																if (irDirection != aVisRowCarriDir)
																{
																	bControlDataCarriageDirectionFound = false;
																	keRow++;
																	continue;
																}
																mFirstKeRow = curKeTileVRow.VisualRowMatchRow;
																mLastKeRow = curKeTileVRow.VisualRowMatchRow;
															}
														}

														SymbolId[] aVisRowKind = null;
														if (curKeTileVRow.ValidRow(curKeTileVRow.VisualRowMatchRow))
														{
															aVisRowKind = curKeTileVRow.NaSymbolId;
															// For non-original or range-marked tiles the symbols
															// come from the first row of the translated form
															// tile, and a missing tile or row ends the tile
															// walk.
															if (!curKeTileVRow.formKeTile.KeData.IsOriginalKE || ffmSub.FKeTile.HasIncludeRangeMarkRanges && curKeTileVRow.HasTileVRowRangeMarks())
															{
																if (!this.GetFormKeTile(ffmSub, out FormKeTile firstFormKeTile))
																{
																	break;
																}

																KeTileVRow firstAVisRowLogicP = firstFormKeTile.KeTileVRowList.FirstOrDefault();
																if (firstAVisRowLogicP == null)
																{
																	break;
																}

																aVisRowKind = firstAVisRowLogicP.NaSymbolId;
															}

															// Matching runs only when no match result is active,
															// and the result is kept for the remaining rows of
															// the group.
															if (!bControlDataCarriageDirectionFound)
															{
																IRowData irDataMatching = irDataRefInsert;
																if (ffmSub.IsWideningKwStandard())
																{
																	KwLayer checkOnlyWithinLayer = rowColDataCache.GetKwColLayer(ffmSub.XInsertPos);
																	irDataMatching = rowColDataCache.GetNextRowUidSameLayer(irDataMatching, ffmSub.XInsertPos, 1, checkOnlyWithinLayer, true, true, false, true, false);
																}

																matchedList = this.GetMatchingList(irDataMatching, kmAttrib, ffmSub, curKeTileVRow, mFirstKeRow, mLastKeRow, bControlDataISTArrangementNr);
																bControlDataCarriageDirectionFound = matchedList.Any();
																// If nothing matches, keRow moves to the first row
																// that is invalid or belongs to another match row.
																if (!bControlDataCarriageDirectionFound)
																{
																	keRow++;
																	for (; keRow < ffmSub.FKeTile.KeTileVRowList.Count; keRow++)
																	{
																		KeTileVRow tmpVis = ffmSub.FKeTile.KeTileVRowList.ElementAtOrDefault(keRow);
																		if (!tmpVis.ValidRow(tmpVis.VisualRowMatchRow) || (tmpVis.ValidRow(tmpVis.VisualRowMatchRow) && curKeTileVRow.VisualRowMatchRow != tmpVis.VisualRowMatchRow))
																		{
																			break;
																		}
																	}

																	continue;
																}
															}
														}

														// CoverWidth is computed only while it is zero, so a
														// non-zero value is kept for later rows.
														ffmSub.CoverWidth = ffmSub.CoverWidth == 0 ? (byte)ffmSub.GetCoverWidthByKey(ffmSub.MainKey, kmAttrib.GetBorderRackStep()) : ffmSub.CoverWidth;
														// A transfer-only row after the first resets the
														// insert row to the original, so the next row
														// re-searches from the backup position and this row
														// uses BorderPosition as NX.
														if (keRow > 0 && !curKeTileVRow.IsKnittingInVRow && !curKeTileVRow.IsCastOffLoopSinkingInVRow && curKeTileVRow.IsTransferInVRow)
														{
															keepOriginalIrData = true;
															irDataRefInsert = kmAttrib.GetInsertRowConsiderCollectiveLayer() ?? kmAttrib.IRowInsert;
														}
														else
														{
															keepOriginalIrData = false;
														}
														ffmSub.IRowInsert = irDataRefInsert;
														excessWidth = 0;
														curKeTileVRow.MatchedList = null;
														if (!curKeTileVRow.formKeTile.KeData.IsOriginalKE || ffmSub.FKeTile.HasIncludeRangeMarkRanges && curKeTileVRow.HasTileVRowRangeMarks())
														{
															excessWidth = ffmSub.GetShapeExcessNarrowingWideningWidth();
														}
														else
														{
															if (curKeTileVRow.ValidRow(curKeTileVRow.VisualRowMatchRow) && bControlDataCarriageDirectionFound)
															{
																// Only the matches belonging to this group's first
																// row are attached, and an empty result at the
																// group's first row skips the group.
																curKeTileVRow.MatchedList = matchedList.Where(l => l.firstMachtedKeRowIndex == curKeTileVRow.FirstVisualRowIndexMatchGroup).ToList();
																if (curKeTileVRow.FirstVisualRowOfMatchGroup)
																{
																	if (curKeTileVRow.MatchedList == null || !curKeTileVRow.MatchedList.Any())
																	{
																		keRow++;
																		for (; keRow < ffmSub.FKeTile.KeTileVRowList.Count; keRow++)
																		{
																			KeTileVRow tmpVis = ffmSub.FKeTile.KeTileVRowList.ElementAtOrDefault(keRow);
																			if (!tmpVis.ValidRow(tmpVis.VisualRowMatchRow) || (tmpVis.ValidRow(tmpVis.VisualRowMatchRow) && curKeTileVRow.VisualRowMatchRow != tmpVis.VisualRowMatchRow))
																			{
																				break;
																			}
																		}

																		continue;
																	}
																}

																if (curKeTileVRow.LastVisualRowOfMatchGroup)
																{
																	// At the group's last row its matches are removed,
																	// so matchedList drains as groups finish and the
																	// counting test below can succeed.
																	matchedList.RemoveAll(l => l.firstMachtedKeRowIndex == curKeTileVRow.FirstVisualRowIndexMatchGroup);
																}
															}
														}

														byte coverWidth;
														byte lyingType;
														ShapeNarrowingLook bjAttr;
														ShapeNarrowingLook apAttr;
														GetCoverWidthAndLyingType(kmAttrib, ffmSub, out coverWidth, out lyingType, out bjAttr, out apAttr);
														// When the module does not fit the arrangement, the
														// row is passed over without counting.
														if (this.IsModulInKnittingArr(kArData, ffmSub.FKeTile.KeData.KeElemData.Id, ffmSub.FModulKey, 0, curKeTileVRow.VisualRow - 1, out iM2Needles, out iM2Shift, ref excessWidth, out exCASetELx, out exCASetELxShift, out exCASetLastELxM, out exMASetFirstELx, (int)ffmSub.GetAttributeSide(), coverWidth, lyingType, bjAttr, apAttr, ffmSub.FKeTile.MinDistanceAttributeValue, kmAttrib.Comparison, kmAttrib.AttributeInsideSpanWithinOutside, aVisRowKind, (int)ffmSub.FormModKeyKind, ffmSub.FKeTile.GetLayer(), kmAttrib.KwMasterDocking, null, null))
														{
															// The span is 1 except at a start row, where it is
															// the narrowing or widening width, negated for entry
															// to the left, e.g. 4 becomes -4.
															int residual = 1;
															if (bControlDataISTFound)
															{
																shiftFirstRow = exCASetELxShift;
																shiftLastRow = exMASetFirstELx;
																residual = ffmSub.NarrowWideningWidth;
																if (ffmSub.EntryDirection == ShapeEntryDirection.ToLeft)
																{
																	residual = residual * -1;
																}
															}

															if (!curKeTileVRow.formKeTile.KeData.IsOriginalKE || ffmSub.FKeTile.HasIncludeRangeMarkRanges && curKeTileVRow.HasTileVRowRangeMarks())
															{
																curKeTileVRow.VisualRowTileWidth = excessWidth;
															}

															// Note: For cloned widenings non-insert rows are given zero shape width. This means that
															// the keData pointer for these rows are in fact null. So we work with a copy of nKeDataBeVarFm.Key
															// so as to not change the value of nKeDataBeVarFm.Key.
															uint nKeDataBeVarFmKey = ffmSub.FModulKey.Key;
															IKeData keData;
															if (0 < excessWidth)
															{
																if (!curKeTileVRow.formKeTile.KeData.IsOriginalKE || curKeTileVRow.formKeTile.HasIncludeRangeMarkRanges && curKeTileVRow.HasTileVRowRangeMarks())
																{
																	nKeDataBeVarFmKey = this.GetKeUint(
																		ffmSub.FKeTile.KeData.KeElemData.Key,
																		(ushort)ffmSub.FKeTile.KeTile.TileNumber,
																		(ushort)ffmSub.GetShapeExcessNarrowingWideningWidth());

																	keData = this.GetKeDataByKey(nKeDataBeVarFmKey);
																}
																else
																{
																	keData = this.GetKeDataByKey(nKeDataBeVarFmKey);
																}
															}
															else
															{
																keData = this.GetKeDataByKey(nKeDataBeVarFmKey);
															}

															// Without key data the tile walk ends.
															if (keData == null)
															{
																break;
															}

															ICalculateInsertRows calculateInsertRowsData = this.GetCalculateInsertRows();
															calculateInsertRowsData.RowData = irDataRefInsert;
															calculateInsertRowsData.RowInsertConsiderCollectiveLayer = irDataRefInsertRow;
															calculateInsertRowsData.NX = keepOriginalIrData ? ffmSub.BorderPosition : ffmSub.XInsertPos;
															calculateInsertRowsData.BorderNX = ffmSub.BorderPosition;
															calculateInsertRowsData.OtherBorderNX = ffmSub.OtherBorderPosition;
															calculateInsertRowsData.BorderRackStep = kmAttrib.GetBorderRackStep();
															calculateInsertRowsData.SpanLen = residual;
															// The arrangement numbers are truncated to ushort
															// keys.
															calculateInsertRowsData.KANumber = new Phx.Components.Data.Key16() { Key = (ushort)iArr };
															calculateInsertRowsData.CANumber = new Phx.Components.Data.Key16() { Key = (ushort)iCa };
															calculateInsertRowsData.IsUseCaMode = Key16.Empty.Key != calculateInsertRowsData.CANumber.Key;
															calculateInsertRowsData.IsSpecialMode = JKey16.Empty.Key != ffmSub.JacquardKey.Key || ffmSub.IsJacquardRow || kaAr.HasHandleWithNaColor();
															calculateInsertRowsData.XMaPosition = iM2Needles;
															calculateInsertRowsData.StatePattern = 0;
															calculateInsertRowsData.StateModul = 0;
															calculateInsertRowsData.Layer = ffmSub.Layer;
															calculateInsertRowsData.PostTransferNr = (uint)(bControlDataISTFound ? kmAttrib.PostTransferNr : 0);
															bool isFormTransfer = true;
															calculateInsertRowsData.IsFormTransfer = isFormTransfer;
															// The in-range check is ignored on every insert
															// after the sub-attribute's first one.
															calculateInsertRowsData.HasIgnoreCheckNaInRange = firstCallOfSubAttrib;
															// The expand presetting is non-zero only when a CA
															// number is set.
															calculateInsertRowsData.ExpandPresetting = (ExpandFlags)(ushort.Parse("0000", System.Globalization.NumberStyles.AllowHexSpecifier) | (Key16.Empty.Key != calculateInsertRowsData.CANumber.Key ? 12 : 0));


															kaAr.GetInsertDatas(iM2Needles, exCASetELx, exCASetLastELxM, curKeTileVRow.VisualRowTileWidth, shiftFirstRow, shiftLastRow, exCASetELxShift, exMASetFirstELx, ffmSub.Side, kmAttrib.KwMasterDocking, kmAttrib.KwMasterDockingBase, out int addWdCrtExtShift, out int iM1Needles, out int iM1Shift, out int iM4Shift);
															// The span grows away from zero by the larger of
															// |iM4Shift| and the rack step, e.g. -4 with shift 2
															// and rack step 3 gives -7.
															int spanWNd = Math.Max(Math.Abs(iM4Shift), calculateInsertRowsData.BorderRackStep);
															calculateInsertRowsData.SpanLen += calculateInsertRowsData.SpanLen < 0 ? -spanWNd : spanWNd;
															// A tile row without a key data row index is
															// rejected without counting, and the position and
															// flags are reset.
															if (!(keData.GetVRowIndexFromLogicVRow(curKeTileVRow.VisualRow - 1, curKeTileVRow.formKeTile.KeTile.TileNumber, out iM1Shift)))
															{
																ffmSub.XInsertPos = exCASetFirstELx;
																bControlDataISTFound = false;
																bControlDataCarriageDirectionFound = false;
																keRow++;
																continue;
															}

															this.aFilledRows.Clear();
															if (bEnteringIrYesNo)
															{
																uint newIrDataUid = this.CalculateInsertRows(calculateInsertRowsData);
																// uint.MaxValue means no row could be calculated,
																// and the row is handled like a rejected one.
																if (uint.MaxValue == newIrDataUid)
																{
																	ffmSub.XInsertPos = exCASetFirstELx;
																	bControlDataISTFound = false;
																	bControlDataCarriageDirectionFound = false;
																	keRow++;
																	continue;
																}

																IRowData keRowInfoDataRow = kaAr.GetKeRowInfoData(false)[kaAr.GetKnitRowReferenceId(true)].IRowData;
																IRowData tmpIRDataEntry = this.SrcState.GetRowByUid(newIrDataUid);
																this.PerformInsert(kaAr, iM2Needles, exCASetELx, exCASetLastELxM, iM2Shift, curKeTileVRow, shiftFirstRow, exCASetELxShift, shiftLastRow, exMASetFirstELx, excessWidth, kmAttrib, ffmSub, keRowInfoDataRow, keData, tmpIRDataEntry, bControlDataISTArrangementNr);
																if (bControlDataISTFound)
																{
																	// Move transfer ranges are picked up only for start
																	// rows.
																	this.PickUpMoveTransferRanges(ffmSub, firstCall, kmAttrib.KaFmLayerC != null);
																	firstCall = false;
																}
															}

															ffmSub.XInsertPos = exCASetFirstELx;
															if (!firstCallOfSubAttrib && kmAttrib.PostTransferNr == 0 && calculateInsertRowsData.PostTransferNr > 0)
															{
																kmAttrib.PostTransferNr++;
															}

															firstCallOfSubAttrib = true;
															// A row is counted when no match group is active or
															// its matches have drained, and the next row then
															// counts as a new start.
															if (!bControlDataCarriageDirectionFound || bControlDataCarriageDirectionFound && matchedList != null && !matchedList.Any())
															{
																insertedVRowCount++;
																bControlDataISTFound = false;
															}
														}

														keRow++;
													}

													kmAttrib.PostTransferNr++;
													fCall = false;
												}
											}

											// The attribute is marked entered even if no row was
											// inserted, and its collective-layer partner is marked
											// too when that partner only transfers or both are
											// standard Kw widenings.
											kmAttrib.EntryDone = true;
											if (kmAttrib.HasFormModulCollectiveLayer() && kmAttrib.KaFmLayerC != null)
											{
												if (kmAttrib.KaFmLayerC.HasOnlyTransferInVisualRows() || kmAttrib.IsWideningKwStandard() && kmAttrib.KaFmLayerC.IsWideningKwStandard())
												{
													kmAttrib.KaFmLayerC.EntryDone = true;
												}
											}
										}
									}
								}

								// Outside Kw state only the first list of each group with a work
								// list is processed.
								if (this.SrcState.IsStateKw == false)
								{
									break;
								}

								#region Fill NarrowingList, for MovingRanges of nextGroup
								foreach (KAFormModAttrib kmAttrib in kmAList)
								{
									// Each upper border visual row is recorded once, unless it or
									// the partner's border row is already in the set; the set
									// prevents duplicates while the list keeps order.
									if (kmAttrib != null && kmAttrib.IRowUpperBorder != null && !this.setNarrowingVRows.Contains(kmAttrib.IRowUpperBorder.VisualRowNumber))
									{
										if (kmAttrib.KaFmLayerC == null || kmAttrib.KaFmLayerC.IRowUpperBorder == null || !this.setNarrowingVRows.Contains(kmAttrib.KaFmLayerC.IRowUpperBorder.VisualRowNumber))
										{
											this.setNarrowingVRows.Add(kmAttrib.IRowUpperBorder.VisualRowNumber);
											this.listNarrowingRows.Add(kmAttrib.IRowUpperBorder);
										}
									}
								}
								#endregion
							}
						}
					}
				}
			}

			// Transfers are moved into range only after every group has been inserted.
			this.moveRange.MoveTransferInRange();
			if (this.SrcState.IsStateKw == false)
			{
				this.moveRange.AdaptFrayedBorder();
			}
		}

		/// <summary>
		/// Get feBase record out of dictionary or null if it does not exist
		/// </summary>
		/// <param name="kaFMS">The kaFMS<see cref="KAFormModAttrib.KAFormModSubAttrib"/></param>
		/// <param name="formKeTile">The formKeTile<see cref="FormKeTile"/></param>
		/// <returns>The <see cref="bool"/></returns>
		private bool GetFormKeTile(KAFormModAttrib.KAFormModSubAttrib kaFMS, out FormKeTile formKeTile)
		{
			// The lookup key combines the element key, tile number and shape excess width, the
			// same composition used when building the varied key data.
			uint translatedKey = GetKeUint(kaFMS.FKeTile.KeData.KeElemData.Key, (ushort)kaFMS.FKeTile.KeTile.TileNumber, (ushort)kaFMS.GetShapeExcessNarrowingWideningWidth());
			if (dictFormKeTile.TryGetValue(translatedKey, out formKeTile))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Is a sequence included in a second sequence
		/// </summary>
		/// <param name="firstSequence">partial sequence</param>
		/// <param name="secondSequence">overall sequence</param>
		/// <returns><c>true</c> if the specified first sequence is in secondSequence; otherwise, <c>false</c>.</returns>
		private static bool SequenceInSequence(List<KwLayer> firstSequence, List<KwLayer> secondSequence)
		{
			// This is a prefix test: an empty first sequence is true, and a longer first sequence
			// is false without comparing items.
			bool result = firstSequence.Count <= secondSequence.Count;
			if (result)
			{
				for (int i = 0; i < firstSequence.Count; i++)
				{
					if (firstSequence[i] != secondSequence[i])
					{
						result = false;
						break;
					}
				}
			}
			return result;
		}
		#endregion
	}
}
