/*
 * Expands colour-arrangement (CA) data into a destination row's needle caches at extra positions
 * next to a pattern position, and finds or builds the per-key CA clones used for that work.
 * InsertAdditionalPosData first walks the source border columns and then an additional stripe
 * whose start depends on the symbol kind. It passes each collected position range to
 * EvaluateCaData, together with four ref min/max trackers and an error list that both calls share.
 * CreateOrGetDupCa caches clones by CA key in allDupCas and takes internal indices from
 * GetNextFreeInternalCaIndex, which GetDupCaByIndex later searches by. It records failures in
 * caExpandErrorMessages, keeping one message per kind that collects pin positions and queries, and
 * runs a fixed chain of adaption steps in which any failing step returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
public partial class ProcessUnitExpandCa : ProcessUnitExpandedBase, IProcessUnitExpandCa
{
	/// <summary>
	/// Returns at once when there is no additional data item; otherwise it may evaluate a border
	/// range and then a stripe range against the same caches and trackers.
	/// </summary>
	private void InsertAdditionalPosData(CacheRow cacheDestRowData, CacheNeedleData cacheCaNeedleData, bool isKnitRow, ExpandCaData.CaAdditionalDataItem caAddDataItem,
		int knitAreaBorderLeft, int knitAreaBorderRight,
		IRowData srcRow, CaCloneData caClone,  ExpandCaData.LayerInfo layer, ExpandCaData.CaKnitPosItem knitPositions = null)
	{
		if (caAddDataItem == null)
		{
			return;
		}

		// Starts one step behind PatternPos, against the walk direction: left-to-right with
		// PatternPos 10 gives 9. The border walk moves it to the last accepted border position,
		// and stitch lengths for stripe positions are later copied from here.
		int currentPatternPos;
		if (caAddDataItem.IsLeftToRight)
		{
			currentPatternPos = caAddDataItem.PatternPos - 1;
		} else
		{
			currentPatternPos = caAddDataItem.PatternPos + 1;
		}

		int firstPos = -1;
		int lastPos = -1;

		// Without knitPositions the minimums start at int.MaxValue and the maximums at
		// int.MinValue, an empty range; they are passed by ref to both EvaluateCaData calls, so
		// the stripe call sees what the border call left.
		int knitPosMinLeftCached = knitPositions?.SrcUsedMinPos ?? int.MaxValue;
		int knitPosMaxRightCached = knitPositions?.SrcUsedMaxPos ?? int.MinValue;
		int knitPosMinLeftCachedWithKnitData = knitPositions?.SrcUsedMinPosWithKnitData ?? int.MaxValue;
		int knitPosMaxRightCachedWithKnitData = knitPositions?.SrcUsedMaxPosWithKnitData ?? int.MinValue;
		// Without knitPositions this takes the first segment whose columns [Start, Start+Count)
		// contain CaStartAddColumn; Start 4 and Count 3 cover columns 4 to 6. It is null when no
		// segment matches.
		CaSegment caSegment = knitPositions == null ? caClone.Segments.FirstOrDefault(segment => segment.CaSegmentColumns.Start <= caAddDataItem.CaStartAddColumn && (segment.CaSegmentColumns.Start + segment.CaSegmentColumns.Count) > caAddDataItem.CaStartAddColumn) : knitPositions.CaSegmentUsed;
		var logErrors = new List<int>();

		var irregularityOcc = false;

		// The rear layer reads the L1 shape flags; every other layer reads the L0 cache.
		FormFlags[] srcShapeFlags = (layer == ExpandCaData.LayerInfo.Rear ? cacheDestRowData.NeedleDataCache.ShapeFlagsL1Cache : cacheDestRowData.NeedleDataCache.ShapeFlagsCache);
		// A ConditionalDataRowIndex of -1 means there is no conditional row, and null is passed
		// on.
		CacheNeedleData cacheConditionalData = caClone.ConditionalDataRowIndex == -1 ? null : caClone.CachesOfNeedleData[caClone.ConditionalDataRowIndex];
		CacheNeedleData cacheSrcBorderRow;
		int srcBorderWidth = 0;

		// Die Rand-, ggf. auch die Einstechzeilen zuerst abarbeiten.
		if (caAddDataItem.SrcBorderRow != null)
		{
			cacheSrcBorderRow = new CacheNeedleData(caAddDataItem.SrcBorderRow, State.NrOfNeedles);

			// Inclusive width: SrcBorderFromPos 3 to SrcBorderToPos 7 gives 5. The width also
			// offsets the stripe start for the cut and tricks kinds, whether or not border
			// positions were skipped.
			srcBorderWidth = caAddDataItem.SrcBorderToPos - caAddDataItem.SrcBorderFromPos + 1;
			int currentPos = caAddDataItem.PatternPos;
			// Each iteration consumes one step of the width, including skipped positions, so the
			// collected range can be narrower than srcBorderWidth. firstPos always ends as the
			// lower and lastPos as the upper bound: right-to-left from 20 with width 3 and nothing
			// flagged gives lastPos 20 and firstPos 18.
			for (int i = 0; i < srcBorderWidth; i++)
			{
				// Positions carrying any L0 configuration bit are stepped over and never become
				// part of the range.
				if ((srcShapeFlags[currentPos] & FormFlags.L0_ConfigFlag_Bits) != 0)
				{
					currentPos = caAddDataItem.IsLeftToRight ? currentPos + 1 : currentPos - 1;
					continue;
				}

				if (caAddDataItem.IsLeftToRight)
				{
					if (firstPos == -1)
					{
						firstPos = currentPos;
					}

					lastPos = currentPos;
				} else
				{
					if (lastPos == -1)
					{
						lastPos = currentPos;
					}

					firstPos = currentPos;
				}

				currentPatternPos = currentPos;
				currentPos = caAddDataItem.IsLeftToRight ? currentPos + 1 : currentPos - 1;
			}

			// Every border column range is evaluated over the same firstPos..lastPos; if all
			// positions were skipped, both stay -1 and are passed that way.
			foreach (CaSegment.ColorColumnRange item in caAddDataItem.CaBorderColumns)
			{
				EvaluateCaData(cacheConditionalData, cacheCaNeedleData, cacheSrcBorderRow, cacheDestRowData,
					caAddDataItem.IsLeftToRight, caAddDataItem.IsAdditionalRow, isKnitRow, false, false,
					firstPos, lastPos, item.CaColumnStart, item.CaColumnStart + item.CaColumnCnt - 1, item.CaRepetitionSymbol, item.SingleSearchColor, ref knitPosMinLeftCached, ref knitPosMaxRightCached,
					ref knitPosMinLeftCachedWithKnitData, ref knitPosMaxRightCachedWithKnitData, logErrors, knitAreaBorderLeft, knitAreaBorderRight, caClone, caSegment, layer,
					srcShapeFlags, ref irregularityOcc);
			}
		}
		// Else thread the ca for the additional positions as standard ca 

		if (caAddDataItem.CaKindOfAddData == 0)
		{
			// Kind 0 means the item carries only border data, so nothing more is threaded.
			return;
		}


		// Inclusive column count: columns 12 to 15 give 4 stripe positions to fill.
		int caStripesWidth = caAddDataItem.CaEndAddColumn - caAddDataItem.CaStartAddColumn + 1;
		int orStartPos = -1;
		int orEndPos = -1;

		int stripePosition;

		if (caAddDataItem.CaKindOfAddData == SymbolId.CA_ColumnsAddFlatkiKL1
			|| caAddDataItem.CaKindOfAddData == SymbolId.CA_ColumnsAddFlatkiRL1)
		{
			// The Flatki kinds start at the knit-area border, the left one when walking
			// left-to-right and the right one otherwise.
			stripePosition = caAddDataItem.IsLeftToRight ? knitAreaBorderLeft : knitAreaBorderRight;
		} else if (caAddDataItem.CaKindOfAddData == SymbolId.CA_ColumnsAddTricksSimpleKL1
			|| caAddDataItem.CaKindOfAddData == SymbolId.CA_ColumnsAddTricksKL1
			|| caAddDataItem.CaKindOfAddData == SymbolId.CA_ColumnsAddTricksRL1
			|| caAddDataItem.CaKindOfAddData == SymbolId.CA_AdditionalColumnsCut
			|| caAddDataItem.CaKindOfAddData == SymbolId.CA_ColumnsAddCutWntKL1
			|| caAddDataItem.CaKindOfAddData == SymbolId.CA_ColumnCutTricksWntKL1
			|| caAddDataItem.CaKindOfAddData == SymbolId.CA_ColumnCutTricksWntRL1
			|| caAddDataItem.CaKindOfAddData == SymbolId.CA_ColumnAddCutWntRL1)
		{
			// These kinds start just past the border columns: PatternPos 10 and width 3 give 13
			// left-to-right, or 7 right-to-left.
			stripePosition = caAddDataItem.IsLeftToRight ? caAddDataItem.PatternPos + srcBorderWidth : caAddDataItem.PatternPos - srcBorderWidth;
		} else
		{
			// Any other symbol kind aborts the expansion with an exception.
			throw new Exception("Symbol not handled!");
		}

		int currentColumnCnt = 0;

		// Positions below minInsertCntLeft or above maxInsertCntRight lie in the insert columns;
		// with 200 needles and 5 insert columns on each side, the usable range is 5 to 189.
		int minInsertCntLeft = InsertColumnCntLeft;
		int maxInsertCntRight = State.NrOfNeedles - InsertColumnCntLeft - InsertColumnCntRight - 1;

		NeedleDataKind[] deflectorsKnitFlags = { NeedleDataKind.Deflector, NeedleDataKind.DeflectorL1 };

		// Only accepted positions count toward caStripesWidth, so skipped positions lengthen the
		// walk; it also ends when the position leaves the shape-flag array.
		while (currentColumnCnt < caStripesWidth && stripePosition >= 0 && stripePosition < srcShapeFlags.Length)
		{
			// 19.06.24: Wenn keine Verprobung und Regelmuster im Einstech, dann CA-Symbole ignorieren
			if (((stripePosition < knitAreaBorderLeft || stripePosition > knitAreaBorderRight)
				 && (caAddDataItem.CaKindOfAddData == SymbolId.CA_AdditionalColumnsCut // 2590
					 || ((caAddDataItem.CaKindOfAddData == SymbolId.CA_ColumnsAddTricksSimpleKL1 // 2512
						  || caAddDataItem.CaKindOfAddData == SymbolId.CA_ColumnsAddTricksKL1 // 2524
						  || caAddDataItem.CaKindOfAddData == SymbolId.CA_ColumnsAddTricksRL1) // 2525
						 && ((srcShapeFlags[stripePosition] & FormFlags.L0_ConfigFlag_Bits) == 0
							 && cacheDestRowData.NeedleDataCache.NaFrontCache[stripePosition] == NeedleActionId.KO))))) // 2512, 2524, 2525
			{
				// Outside the knit area, CA_AdditionalColumnsCut stops the stripe unconditionally,
				// while the three tricks kinds stop only on an unflagged position whose front
				// needle action is KO.
				break;
			}

			const FormFlags DurchbruchFlag = FormFlags.Hole;

			// Configuration-bit positions are skipped without counting toward the stripe width.
			if ((srcShapeFlags[stripePosition] & FormFlags.L0_ConfigFlag_Bits) != 0)
			{
				stripePosition = caAddDataItem.IsLeftToRight ? stripePosition + 1 : stripePosition - 1;
				continue;
			}

			if (caAddDataItem.CaKindOfAddData == SymbolId.CA_ColumnsAddFlatkiKL1
				|| caAddDataItem.CaKindOfAddData == SymbolId.CA_ColumnsAddFlatkiRL1)
			{
				// The Flatki kinds also step over hole positions.
				if ((srcShapeFlags[stripePosition] & DurchbruchFlag) != 0)
				{
					stripePosition = caAddDataItem.IsLeftToRight ? stripePosition + 1 : stripePosition - 1;
					continue;
				}
			}

			if (caAddDataItem.CaKindOfAddData == SymbolId.CA_AdditionalColumnsCut // 2590
				|| caAddDataItem.CaKindOfAddData == SymbolId.CA_ColumnAddCutWntRL1) // 2591
			{
				// These two cut kinds end the stripe at the first position that already has a
				// front colour or a needle action other than empty/NANot on either bed.
				if (cacheDestRowData.NeedleDataCache.ColorFrontCache[stripePosition].Key != 0
					|| !NeedleActionIdExtensionInData.IsEmptyOrNANot(cacheDestRowData.NeedleDataCache.NaFrontCache[stripePosition])
					|| !NeedleActionIdExtensionInData.IsEmptyOrNANot(cacheDestRowData.NeedleDataCache.NaRearCache[stripePosition]))
				{
					break;
				}
			}

			if (caAddDataItem.CaKindOfAddData == SymbolId.CA_ColumnsAddCutWntKL1
				|| caAddDataItem.CaKindOfAddData == SymbolId.CA_ColumnCutTricksWntKL1
				|| caAddDataItem.CaKindOfAddData == SymbolId.CA_ColumnCutTricksWntRL1
				|| caAddDataItem.CaKindOfAddData == SymbolId.CA_ColumnAddCutWntRL1)
			{
				// For the Wnt kinds, a stripe position inside the insert columns gets
				// CopyDirectData called with the nearest usable boundary column, a count of 1, the
				// deflector kinds and a zero key.
				if (stripePosition < minInsertCntLeft)
				{
					cacheDestRowData.NeedleDataCache.CopyDirectData(cacheDestRowData.NeedleDataCache, minInsertCntLeft, stripePosition, 1, deflectorsKnitFlags, new Key16(0), layer);
				} else if (stripePosition > maxInsertCntRight)
				{
					cacheDestRowData.NeedleDataCache.CopyDirectData(cacheDestRowData.NeedleDataCache, maxInsertCntRight, stripePosition, 1, deflectorsKnitFlags, new Key16(0), layer);
				}
			}

			// Problem: CA-Spalten in Maschenverteilung setzen Wnt-Eintrag auf 0 // 8.10.24
			//            Bei CA-Spalten in der Maschenverteilungszeile (z.B. Z41) wird auch der Wnt-Eintrag der Maschenverteilung auf 0 gesetzt, wenn die Spalte links/recht im Schnitt/Einstech endet. [Ticket 2523268]
			if (isKnitRow && caAddDataItem.CaKindOfAddData != SymbolId.CA_ColumnsAddFlatkiKL1
				&& caAddDataItem.CaKindOfAddData != SymbolId.CA_ColumnsAddFlatkiRL1)
			{
				// In knit rows only empty (key 0) stitch-length entries are filled, and only from
				// a non-empty entry at currentPatternPos. The control-column flag array is created
				// lazily at OriginalNeedleCnt, and the changed flag marks the cache as modified.
				if (cacheDestRowData.NeedleDataCache.StitchLengthFrontCache[stripePosition].Key == 0
					&& cacheDestRowData.NeedleDataCache.StitchLengthFrontCache[currentPatternPos].Key != 0)
				{
					cacheDestRowData.NeedleDataCache.StitchLengthFrontCache[stripePosition] = cacheDestRowData.NeedleDataCache.StitchLengthFrontCache[currentPatternPos];
					cacheDestRowData.NeedleDataCache.StitchLengthFrontFromControlColumnCache ??= new bool[cacheDestRowData.NeedleDataCache.OriginalNeedleCnt];
					cacheDestRowData.NeedleDataCache.StitchLengthFrontFromControlColumnCache[stripePosition] = cacheDestRowData.NeedleDataCache.StitchLengthFrontFromControlColumnCache[currentPatternPos];
					cacheDestRowData.NeedleDataCache.isStitchLengthFrontCacheChanged = true;
				}

				if (cacheDestRowData.NeedleDataCache.StitchLengthRearCache[stripePosition].Key == 0
					&& cacheDestRowData.NeedleDataCache.StitchLengthRearCache[currentPatternPos].Key != 0)
				{
					cacheDestRowData.NeedleDataCache.StitchLengthRearCache[stripePosition] = cacheDestRowData.NeedleDataCache.StitchLengthRearCache[currentPatternPos];
					cacheDestRowData.NeedleDataCache.StitchLengthRearFromControlColumnCache ??= new bool[cacheDestRowData.NeedleDataCache.OriginalNeedleCnt];
					cacheDestRowData.NeedleDataCache.StitchLengthRearFromControlColumnCache[stripePosition] = cacheDestRowData.NeedleDataCache.StitchLengthRearFromControlColumnCache[currentPatternPos];
					cacheDestRowData.NeedleDataCache.isStitchLengthRearCacheChanged = true;
				}
			}

			// Same ordering rule as the border walk: orStartPos ends as the lower and orEndPos as
			// the upper bound in either direction.
			if (caAddDataItem.IsLeftToRight)
			{
				if (orStartPos == -1)
				{
					orStartPos = stripePosition;
				}

				orEndPos = stripePosition;
			} else
			{
				if (orEndPos == -1)
				{
					orEndPos = stripePosition;
				}

				orStartPos = stripePosition;
			}

			stripePosition = caAddDataItem.IsLeftToRight ? stripePosition + 1 : stripePosition - 1;
			currentColumnCnt++;
		}


		// When no stripe position was accepted there is nothing to evaluate.
		if (orStartPos == -1 || orEndPos < orStartPos)
		{
			return;
		}

		// The variable is reused: it now holds a cache of srcRow, or null when there is no source
		// row.
		cacheSrcBorderRow = null;

		if (srcRow != null)
		{
			cacheSrcBorderRow = new CacheNeedleData(srcRow, State.NrOfNeedles);
		}

		// The stripe range is evaluated over the item's additional columns, with the add-data kind
		// passed as repetition symbol and zero as search colour.
		EvaluateCaData(cacheConditionalData, cacheCaNeedleData, cacheSrcBorderRow, cacheDestRowData,
			caAddDataItem.IsLeftToRight, caAddDataItem.IsAdditionalRow, isKnitRow, false, false,
			orStartPos, orEndPos, caAddDataItem.CaStartAddColumn, caAddDataItem.CaEndAddColumn, caAddDataItem.CaKindOfAddData, (Key16)0, ref knitPosMinLeftCached, ref knitPosMaxRightCached,
			ref knitPosMinLeftCachedWithKnitData, ref knitPosMaxRightCachedWithKnitData, logErrors, knitAreaBorderLeft, knitAreaBorderRight, caClone, caSegment, layer,
			srcShapeFlags, ref irregularityOcc);
	}

	/// <summary>
	/// For the left side, returns true only when colorPosition lies strictly right of the border
	/// and its left neighbour has colour key 0 and no hole flag; the right side mirrors this.
	/// Example: border 5, position 8, colour[7].Key 0 and no hole gives true. At the border itself
	/// the result is always false.
	/// </summary>
	private static bool SuppressBinding(int colorPosition, int knitAreaBorderPosition, INeedleDataColorIndexFront colorFrontSource, FormFlags[] shapeFlagsSource, bool isLeft)
	{
		if (isLeft)
		{
			if (colorPosition > knitAreaBorderPosition && colorFrontSource[colorPosition - 1].Key == 0
				&& ((shapeFlagsSource[colorPosition - 1] & FormFlags.Hole) == 0))
			{
				return true;
			}
		} else if (colorPosition < knitAreaBorderPosition && colorFrontSource[colorPosition + 1].Key == 0
			&& ((shapeFlagsSource[colorPosition + 1] & FormFlags.Hole) == 0))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Scans upward from counterIndexInternal for the first index not in usedInternalCaIndices,
	/// then moves the counter past it. The index is not added to the used set here, but the
	/// advanced counter keeps the next call from returning it again.
	/// </summary>
	private int GetNextFreeInternalCaIndex()
	{
		int result = counterIndexInternal;
		while (result < int.MaxValue)
		{
			if (!usedInternalCaIndices.Contains(result))
			{
				break;
			}

			result++;
		}

		counterIndexInternal = result + 1;

		return result;
	}

	/// <summary>
	/// Searches every clone list in dictionary enumeration order and returns the first clone with a
	/// matching internal index, or null.
	/// </summary>
	private CaCloneData GetDupCaByIndex(int caIndex)
	{
		foreach (KeyValuePair<Key16, List<CaCloneData>> item in allDupCas)
		{
			CaCloneData result = item.Value.FirstOrDefault(ca => ca.CaIndexInternal == caIndex);
			if (result != null)
			{
				return result;
			}
		}

		return null;
	}

	/// <summary>
	/// The function check whether the Ca already exists in 'allDups'. When it exists it returns the existing one.
	/// Otherwise it creates the Ca in 'allDups'
	/// </summary>
	private CaCloneData CreateOrGetDupCa(Key16 caKey, IRowData actRow, ITableRefJacquard tableRefJac, ref IColorArrangementData caData)
	{
		CaCloneData result;
		List<CaCloneData> tmp;

		// A known key returns the first clone in its list, even if the list holds more.
		if (allDupCas.TryGetValue(caKey, out tmp))
		{
			result = tmp.First();
		} else
		{
			(GetColorArrangementResult status, string colorArrangementName, IColorArrangementData colorArrangementData) = GetColorArrangement(caKey);
			var caData2 = colorArrangementData;


			// Each failure kind keeps a single message; later failing rows append their pin
			// position and query to it. Returning before allDupCas.Add leaves the key uncached, so
			// the lookup is retried on the next call.
			switch (status)
			{
				case GetColorArrangementResult.NotFound:
					string nextCaSelectionQuery = searchSyntaxGenerator.SearchRowById(actRow.RowId);
					var pinPositionCandidate = (OrigRowId: (UInt32?) null, ExpRepeat: actRow.RowId, Aspect: (ControlDataKind?) ControlDataKind.Lc);

					if (!caExpandErrorMessages.ContainsKey(ProcessUnitExpandCaMessageKind.ECA_CaNotFound))
					{
						var pinPositions = new List<(UInt32? OrigRowId, uint ExpRepeat, ControlDataKind? Aspect)> {pinPositionCandidate};
						var selectionQueries = new List<string> {nextCaSelectionQuery};
						caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_CaNotFound]
							= new ECA_CaNotFoundMessage(State, selectionQueries, pinPositions); // ECA_CA_Not_Found_1038
					} else
					{
						caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_CaNotFound].PinPositions.Add(pinPositionCandidate);
						caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_CaNotFound].SelectionQueries.Add(nextCaSelectionQuery);
					}

					return null;
				case GetColorArrangementResult.CaCheckFailed:
					nextCaSelectionQuery = searchSyntaxGenerator.SearchRowById(actRow.RowId);
					pinPositionCandidate = (OrigRowId: (UInt32?) null, ExpRepeat: actRow.RowId, Aspect: (ControlDataKind?) ControlDataKind.Lc);
					if (!caExpandErrorMessages.ContainsKey(ProcessUnitExpandCaMessageKind.ECA_CaCheckFailed))
					{
						var pinPositions = new List<(UInt32? OrigRowId, uint ExpRepeat, ControlDataKind? Aspect)> {pinPositionCandidate};
						var selectionQueries = new List<string> {nextCaSelectionQuery};
						caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_CaCheckFailed]
							= new ECA_CaCheckFailedMessage(colorArrangementName, State, selectionQueries, pinPositions);
					} else
					{
						caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_CaCheckFailed].PinPositions.Add(pinPositionCandidate);
						caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_CaCheckFailed].SelectionQueries.Add(nextCaSelectionQuery);
					}

					return null;
				case GetColorArrangementResult.WrongFabricType:
					nextCaSelectionQuery = searchSyntaxGenerator.SearchRowById(actRow.RowId);
					pinPositionCandidate = (OrigRowId: (UInt32?) null, ExpRepeat: actRow.RowId, Aspect: (ControlDataKind?) ControlDataKind.Lc);
					if (!caExpandErrorMessages.ContainsKey(ProcessUnitExpandCaMessageKind.ECA_CaWrongFabricType))
					{
						var pinPositions = new List<(UInt32? OrigRowId, uint ExpRepeat, ControlDataKind? Aspect)> {pinPositionCandidate};
						var selectionQueries = new List<string> {nextCaSelectionQuery};
						caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_CaWrongFabricType]
							= new ECA_CaWrongFabricTypeMessage(colorArrangementName, State, selectionQueries, pinPositions);
					} else
					{
						caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_CaWrongFabricType].PinPositions.Add(pinPositionCandidate);
						caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_CaWrongFabricType].SelectionQueries.Add(nextCaSelectionQuery);
					}

					return null;
				case GetColorArrangementResult.Success:
					break;
				default:
					throw new ArgumentOutOfRangeException(); // Kann so nicht passieren
			}


			allDupCas.Add(caKey, new List<CaCloneData>());
			// The key's list exists before the clone is built, and the clone receives the next
			// free internal index.
			int caIndex = GetNextFreeInternalCaIndex();

			// Only for Kw data is the layer read from the row's KwLayer control data; an unset
			// layer falls back to L0.
			KwLayer knittingLayer = KwLayer.L0;
			if (IsKw)
			{
				var kwLayer = actRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer;
				if (kwLayer == null)
				{
					knittingLayer = KwLayer.L0;
				} else
				{
					knittingLayer = kwLayer.Value;
				}
			}

			result = new CaCloneData(caKey, caData2, MachineData, tableRefJac, IsKw, caIndex, knittingLayer);
			allDupCas[caKey].Add(result);

			// Export runs only with the ZcaExport right, and again after the adaption steps below.
			if (AccessSecurity.IsRightGranted(SecurityRights.ZcaExport))
			{
				CreateCa(result, actRow);
			}
		}

		// caData is set on both paths before any later null return, so the caller's reference
		// changes even when the method then fails.
		caData = result.CaData;

		// srcRowDataList is a field shared with the other steps; with no source rows the clone is
		// returned without adaptions.
		srcRowDataList = CreateSrcRowList(actRow.RowIndex, result);

		if (srcRowDataList.Any() == false)
		{
			return result;
		}

		// originalCa is passed by ref to the steps below, which can replace it, so the method
		// returns whatever clone they leave.
		CaCloneData originalCa = result;

		// Multifabric 
		if (Configuration.IsMultiFabricPiecesActive && !IsKw)
		{
			// MTS duplication applies only when there is exactly one L0 fabric-piece shape area
			// and more than one repeat is configured.
			if (originalCa.CaShapeAreasByFabricPieceL0.Length == 1)
			{
				// Multifabric: To generate a multi fabric cut for MTS we use the CA in
				// each first column, symbols find search is done in this route internaly
				var countMtsColumns = (int) Configuration.MultiFabricPiecesNumberOfRepeats;
				if (countMtsColumns > 1)
				{
					for (int rowIndex = originalCa.FirstEditRowIndex; rowIndex < originalCa.CachesOfNeedleData.Length; rowIndex++)
					{
						for (int i = 0; i < originalCa.CachesOfNeedleData[rowIndex].ColorFrontCache.Length; i++)
						{
							// colorsChecked is a field, so each colour key is tested once for as
							// long as the set keeps it, across calls.
							if (!colorsChecked.Contains(originalCa.CachesOfNeedleData[rowIndex].ColorFrontCache[i]))
							{
								colorsChecked.Add(originalCa.CachesOfNeedleData[rowIndex].ColorFrontCache[i]);

								// Check if the colors are allowed to use in MTS excluding MG2 colors
								if (GetSingleColors(originalCa.CachesOfNeedleData[rowIndex].ColorFrontCache[i].Key)
									.Any(color => color.GetTableColorType() == TableColorTypes.YarnCarrierColor ||
										color.GetTableColorType() == TableColorTypes.TechnicColor))
								{
									// The error is pinned to the first source row's OrigRowId.
									string mtsProblemSelectionQuery = searchSyntaxGenerator.SearchRowById(srcRowDataList.First().OrigRowId);
									var pinPositionCandidate = (OrigRowId: (UInt32?) null, ExpRepeat: srcRowDataList.First().OrigRowId, 
										Aspect: (ControlDataKind?) ControlDataKind.Lc);
									if (!caExpandErrorMessages.ContainsKey(ProcessUnitExpandCaMessageKind.ECA_MTSYcTechnicAndMagazinColorsNotAllowed))
									{
										var pinPositions = new List<(UInt32? OrigRowId, uint ExpRepeat, ControlDataKind? Aspect)> {pinPositionCandidate};
										var selectionQueries = new List<string> {mtsProblemSelectionQuery};
										caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_MTSYcTechnicAndMagazinColorsNotAllowed]
											= new ECA_MTSYcTechnicAndMagazinColorsNotAllowedMessage(originalCa.CaName, State, selectionQueries, pinPositions);
									} else
									{
										caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_MTSYcTechnicAndMagazinColorsNotAllowed].PinPositions.Add(pinPositionCandidate);
										caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_MTSYcTechnicAndMagazinColorsNotAllowed].SelectionQueries.Add(mtsProblemSelectionQuery);
									}

									return null;
								}
							}
						}
					}

					// After the CA has been widened to the repeat count, its key is recorded as
					// duplicated for MTS.
					if (!MultipleSizeOfCa(countMtsColumns, ref originalCa))
					{
						return null;
					}

					caKeysDuplicatedForMts.Add(originalCa.CaKey);
				}
			}
		}

		if (!CheckShapeColumns(originalCa))
		{
			return null;
		}

		// Nothing needs adapting without bind-off, incremental numbers, inner vertical rapports or
		// shape areas lacking colour segments.
		if (originalCa.HasBindOff == false && originalCa.HasIncrementalNumbers == false && originalCa.VerticalRapportsInside.Count == 0
			&& originalCa.HasShapeAreasWithoutColorSegments == false)
		{
			return originalCa;
		}

		// For bind-off, incremental row numbers are evaluated before the bind-off adaptions, and
		// an export runs only for a clone that is not the first one.
		if (originalCa.HasBindOff)
		{
			if (EvaluateIncrementalRowNumbers(ref originalCa))
			{
				if (!originalCa.IsFirstClone && AccessSecurity.IsRightGranted(SecurityRights.ZcaExport))
				{
					CreateCa(originalCa, actRow);
				}
			} else
			{
				return null;
			}

			if (!CalculateBindOffAdaptions(ref originalCa))
			{
				return null;
			}
		}

		// Rapport repetitions, missing colour segments and a second incremental-number pass then
		// run in this order, each aborting with null on failure.
		if (!CalculateRapportRepetitions(ref originalCa, actRow))
		{
			return null;
		}

		if (!InsertMissingColorSegments(ref originalCa))
		{
			return null;
		}

		if (!EvaluateIncrementalRowNumbers(ref originalCa))
		{
			return null;
		}

		if (AccessSecurity.IsRightGranted(SecurityRights.ZcaExport))
		{
			CreateCa(originalCa, actRow);
		}

		return originalCa;
	}
}
}
