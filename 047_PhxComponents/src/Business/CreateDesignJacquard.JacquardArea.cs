/*
 * Applies a jacquard knitting element to a selected needle area of the pattern state, and rebuilds
 * that area from stored jacquard keys. InitJacEntry fills a jacquard table entry from a source
 * entry and a color list. JacquardKeToArea lays the design rows of the regionized KE's tile over
 * the selected needles inside boundingRect, choosing a horizontal search range for each needle by
 * its front color. SetKeDataToNetBackNarrowerArea does the same for the net back narrower tile but
 * writes fewer data kinds. Both read shared class state (actOffset, boundingRect, the active tiles
 * and regionized modules) and write back to State rows only the needle-data kinds whose writable
 * copies changed. SetJacquardAreaFromJacquard and SetJacquardAreaFromJacquards replace
 * JacquardArea with a per-row bit mask of needles that carry the given jacquard keys.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Phx.Components.Business
{
	partial class CreateDesignJacquard : ICreateDesignJacquard
	{
		/// <summary>
		/// Copies the settings of sourceItem onto targetItem and rebuilds targetItem's first color
		/// sequence so that it follows the order of jacquardColors.
		/// </summary>
		private void InitJacEntry(List<Key16> jacquardColors, ITableItemRefJacquard sourceItem, ITableItemRefJacquard targetItem)
		{
			// ColorUsage comes from the actUseColors field, not from the source. The element key
			// comes from regionizedKeJac while technology and mirror kind come from the source, so
			// the target points at the regionized module's KE.
			targetItem.ColorUsage = actUseColors;
			// other version: targetItem.ColorUsage = JacquardUseColors.MainColor;
			targetItem.JacquardKnittingElement = new UnionKeKeyOrId(regionizedKeJac.Key.UnFlaggedKey, sourceItem.JacquardKnittingElement.KnittingTechnology, sourceItem.JacquardKnittingElement.MirrorKind);
			targetItem.NetBackNarrowerKnittingElement = sourceItem.NetBackNarrowerKnittingElement;
			targetItem.KnittingLayer = sourceItem.KnittingLayer;
			targetItem.NetBackNarrowerWidth = sourceItem.NetBackNarrowerWidth;
			targetItem.Offset = sourceItem.Offset;
			targetItem.PictureSide = sourceItem.PictureSide;
			targetItem.StitchLengthUsage = sourceItem.StitchLengthUsage;
			targetItem.IndexOfReliefColor = sourceItem.IndexOfReliefColor;
			targetItem.UseSecondColorSequence = sourceItem.UseSecondColorSequence;
			// JacquardType is taken from the regionized module's subtype rather than copied from
			// the source entry.
			targetItem.JacquardType = regionizedKeJac.ModuleSubType;
			targetItem.ColorTableDataColor = sourceItem.ColorTableDataColor;
			targetItem.JacquardSystemWorkflow = sourceItem.JacquardSystemWorkflow;

			if (sourceItem.ColorSequence1Items.Any() && (false /* other version: sourceItem.ColorUsage == JacquardUseColors.MainColor ||
				sourceItem.ColorUsage == JacquardUseColors.MainPlusInitial ||
				sourceItem.ColorUsage == JacquardUseColors.SelectAll */))
			{
				foreach (var item in sourceItem.ColorSequence1Items)
				{
					var newItem = targetItem.CreateJacquardColorItem();
					item.CopyTo(newItem);

					if (true /* other version: targetItem.StitchLengthUsage != JacquardUseOfStitchLength.Different */)
					{
						newItem.StitchLengthFrontKey = Key16.Empty;
						newItem.StitchLengthRearKey = Key16.Empty;
					}

					targetItem.AddJacquardColorItem(newItem);
				}
			}
			else
			{
				int count = 0;
				// The existing items are copied to an array before removal so that the removals do
				// not change the sequence being enumerated. The target then holds only the items
				// added below.
				targetItem.ColorSequence1Items.ToArray().ForEach(item => targetItem.RemoveJacquardColorItem(item));

				// One item is created per color, in list order. For example, colors [A, B, C] get
				// SortIndexSequence1 values 0, 1, 2, and get SortIndexSequence2 values 0, 1, 2
				// only when the second sequence is in use.
				foreach (var colorIndex in jacquardColors)
				{
					var newItem = targetItem.CreateJacquardColorItem();
					newItem.ColorKey = colorIndex;

					// The first source item with an equal color key supplies the stitch lengths
					// and the user-added flag. Colors that have no match keep the defaults of
					// CreateJacquardColorItem.
					var existingItem = sourceItem.ColorSequence1Items.FirstOrDefault(itm => itm.ColorKey.Equals(colorIndex));
					if (existingItem != null)
					{
						newItem.StitchLengthFrontKey = existingItem.StitchLengthFrontKey;
						newItem.StitchLengthRearKey = existingItem.StitchLengthRearKey;
						newItem.IsColorAddedByUser = existingItem.IsColorAddedByUser;
					}

					newItem.SortIndexSequence1 = count;

					if (targetItem.UseSecondColorSequence)
					{
						newItem.SortIndexSequence2 = count;
					}

					count++;

					targetItem.AddJacquardColorItem(newItem);
				}
			}
		}

		/// <summary>
		/// Writes the KE key, KE offsets, symbol ids, jacquard key, needle actions and (in FromKe
		/// mode) stitch lengths into each selected needle of boundingRect. The values are taken
		/// from the tile row and column that the needle maps to.
		/// </summary>
		private void JacquardKeToArea(Key16 jacTableKey, BitArray[] selectionBitArray, ITableItemRefJacquard tableItemFromVm)
		{
			// Record a whole repeat
			List<IRowData> designRows = GetDesignRowsFromTile(actJacTile, regionizedKeJac);
			// Returning here when there are no design rows also prevents the modulo by
			// designRows.Count further down from running with zero.
			if (!designRows.Any())
			{
				return;
			}

			List<IJacquardColorItemRef> colorList = tableItemFromVm.ColorSequence1Items.ToList();
			JacquardUseOfStitchLength stichLengthUsage = tableItemFromVm.StitchLengthUsage;

			List<Key16> colors = new List<Key16>();
			// The table entry's own color order is used only when it has colors and isUpdated is
			// true. Otherwise the class-level colors list is used.
			if (colorList.Any() && isUpdated == true) // if the tile was styled once
			{
				colors.AddRange(colorList.Select(key => key.ColorKey));
			}
			else
			{
				// This assigns the same list object as the field, not a copy.
				colors = this.colors;
			}

			colors.Any(key =>
			{
				key.GetColorKeyMainAndSubNumber(out var _, out var indexSub);
				return indexSub != 0;
			});

			// Search ranges are indexed by the position of a color in colors, so the two lists
			// must correspond entry by entry.
			List<SearchRowRange> searchRowRanges = actJacTile.SearchRowRanges.ToList();
			List<SearchRowRange> newSearchRowRanges = new List<SearchRowRange>();
			foreach (var searchItem in searchRowRanges)
			{
				searchItem.ColorFront.GetColorKeyMainAndSubNumber(out var _, out var indexSubFront);
				searchItem.ColorRear.GetColorKeyMainAndSubNumber(out var _, out var indexSubRear);
				indexSubFront -= 200;
				indexSubRear -= 200;

				newSearchRowRanges.Add(new SearchRowRange(searchItem.Span, new Key16(indexSubFront), new Key16(indexSubRear), searchItem.IsOutsideForm));
			}


			// Colors are read from the working source state, while all writes go to the rows of
			// State.
			var stateGetter = GetWorkingSourceState(/* other version: suppressUndo: false */);

			var regionizedKeJacKey = regionizedKeJac.Key;

			// Only rows inside boundingRect are visited. The casts to int truncate the rectangle's
			// double coordinates.
			for (int row = (int)boundingRect.Y; row < (int)boundingRect.Y + (int)boundingRect.Height; row++)
			{
				//Style the complete selected row
				var rowFromViewModel = State.GetRowByIndex(row);
				var originalRow = stateGetter.GetRowByIndex(row);
				// Rows with no view-model row or no selection bits are skipped.
				if ((rowFromViewModel == null) || (selectionBitArray[row] == null))
				{ continue; }
				// The double modulo keeps the tile row non-negative for negative offsets. For
				// example, with RowIndex 2, offset Y -5 and 4 design rows: (2 - 5) % 4 = -3, then
				// (-3 + 4) % 4 = 1.
				int tileRowNr = (((rowFromViewModel.RowIndex + actOffset.Y) % designRows.Count) + designRows.Count) % designRows.Count;

				var actColorFront = originalRow.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront);
				var actColorRear = originalRow.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexRear);

				// These are writable copies. Each one is stored back into the row only if it
				// reports IsModified.
				var kekeyFromViewModel = rowFromViewModel.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
				var keOffsetXFromViewModel = rowFromViewModel.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
				var keOffsetYFromViewModel = rowFromViewModel.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
				var symbolIdsFromViewModel = rowFromViewModel.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
				var jacquardKeyFromViewModel = rowFromViewModel.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();
				var stichLengthFrontFromViewModel = rowFromViewModel.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();
				var stichLengthRearFromViewModel = rowFromViewModel.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();
				var needleActionFrontFromViewModel = rowFromViewModel.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
				var needleActionRearFromViewModel = rowFromViewModel.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

				var tileRow = designRows[tileRowNr];
				var symbolIdsFromDesign = tileRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
				var stichLengthFrontFromCurrentRow = tileRow.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();
				var stichLengthRearFromCurrentRow = tileRow.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();

				bool currentRowWasModified = false;

				for (int needle = (int)boundingRect.X; needle < (int)boundingRect.X + (int)boundingRect.Width; needle++)
				{

					if (selectionBitArray[row].Get(needle))
					{
						kekeyFromViewModel[needle] = regionizedKeJacKey;

						int indexOfSubArray = 0;
						// Only the main color number is compared, so colors that differ only in
						// sub number select the same range.
						var mainKeyCiF = new Key16(actColorFront[needle].GetColorKeyMainNumber());
						var mainKeyCiR = new Key16(actColorRear[needle].GetColorKeyMainNumber());

						if (colors.Contains(mainKeyCiF))
						{
							//Barry type differs from Magic type (2 colorcode system)
							if (false /* other version: tableItemFromVm.PictureSide == JacquardPictureSide.IntarsiaBarry */)
							{
								if (colors.Contains(mainKeyCiR))
								{
									ushort subKeyFront = (ushort)(colors.FindIndex(0, entry => entry.Key == mainKeyCiF.Key) + 1);
									ushort subKeyRear = (ushort)(colors.FindIndex(0, entry => entry.Key == mainKeyCiR.Key) + 1);

									foreach (var range in newSearchRowRanges)
									{
										if ((range.ColorFront.Key == subKeyFront) && (range.ColorRear.Key == subKeyRear))
										{
											indexOfSubArray = newSearchRowRanges.IndexOf(range);
											break;
										}
									}
								}
							}
							else
							{
								// Contains has already confirmed the color is present, so
								// FindIndex returns its position, and that position selects the
								// search range.
								indexOfSubArray = colors.FindIndex(0,entry => entry.Key == mainKeyCiF.Key);
							}
						}
						else
						{
							// A front color that is not in the list falls back to the last search
							// range.
							indexOfSubArray = colors.Count - 1;
						}

						int start = searchRowRanges[indexOfSubArray].Span.Start;
						int count = searchRowRanges[indexOfSubArray].Span.Count;

						// Wraps the needle into the range width after subtracting the X offset.
						// For example, needle 10, count 4 and offset X 3 give (2 + 4 - 3) % 4 = 3.
						// Span.Count must not be zero.
						int needleIndexJac = ((needle % count) + count - actOffset.X % count) % count;

						// Adding Start turns the position within the range into an absolute column
						// of the tile row, which is then also stored as KeOffsetX.
						int indexOfNeedleToUse = needleIndexJac + start;

						symbolIdsFromViewModel[needle] = symbolIdsFromDesign[indexOfNeedleToUse];
						keOffsetXFromViewModel[needle] = (ushort)indexOfNeedleToUse;
						// Stores the tile row's visual number minus one, so visual row 1 is stored
						// as 0.
						keOffsetYFromViewModel[needle] = (ushort)(tileRow.VisualRowNumber - 1);
						// Marks the needle with the table key, so SetJacquardAreaFromJacquard can
						// find it again by comparing unflagged keys.
						jacquardKeyFromViewModel[needle] = new JKey16(jacTableKey.Key, false);
						// Another version's ProcessGeneral: left Undefined for the technic to fill in
						// from the element.
						needleActionFrontFromViewModel[needle] = NeedleActionId.Undefined;
						needleActionRearFromViewModel[needle] = NeedleActionId.Undefined;

						// Stitch lengths are taken from the tile only in FromKe mode (another
						// version's MainValue). In every other mode the existing values stay.
						if (stichLengthUsage == JacquardUseOfStitchLength.FromKe)
						{
							stichLengthFrontFromViewModel[needle] = stichLengthFrontFromCurrentRow[indexOfNeedleToUse];
							stichLengthRearFromViewModel[needle] = stichLengthRearFromCurrentRow[indexOfNeedleToUse];
						}

						currentRowWasModified = true;
					}
				}

				// Rows with no selected needle in the rectangle are left untouched.
				if (currentRowWasModified)
				{
					if (kekeyFromViewModel.IsModified) rowFromViewModel.Set(NeedleDataKind.KeKey, kekeyFromViewModel);
					if (keOffsetXFromViewModel.IsModified) rowFromViewModel.Set(NeedleDataKind.KeOffsetX, keOffsetXFromViewModel);
					if (keOffsetYFromViewModel.IsModified) rowFromViewModel.Set(NeedleDataKind.KeOffsetY, keOffsetYFromViewModel);
					if (symbolIdsFromViewModel.IsModified) rowFromViewModel.Set(NeedleDataKind.SymbolId, symbolIdsFromViewModel);
					if (jacquardKeyFromViewModel.IsModified) rowFromViewModel.Set(NeedleDataKind.JacquardKey, jacquardKeyFromViewModel);
					if (needleActionFrontFromViewModel.IsModified) rowFromViewModel.Set(NeedleDataKind.NeedleActionFront, needleActionFrontFromViewModel);
					if (needleActionRearFromViewModel.IsModified) rowFromViewModel.Set(NeedleDataKind.NeedleActionRear, needleActionRearFromViewModel);

					// Net jacquard subtypes also get net needle info over the rectangle's
					// inclusive needle range, from X to X + Width - 1.
					if (regionizedKeJac != null && regionizedKeJac.ModuleSubType.IsNetJacquard())
					{
						SetNetNeedleInfo(rowFromViewModel, tableItemFromVm.PictureSide, (int)boundingRect.X, (int)boundingRect.X + (int)boundingRect.Width - 1);
					}
				}
			}
		}

		/// <summary>
		/// Like JacquardKeToArea, but uses the net back narrower tile and module. It writes only
		/// the KE key, the offsets and the symbol ids, and leaves jacquard keys, needle actions and
		/// stitch lengths unchanged.
		/// </summary>
		private void SetKeDataToNetBackNarrowerArea(BitArray[] selectionBitArray, ITableItemRefJacquard tableItemFromVm, List<Key16> actColors)
		{
			var designRows = GetDesignRowsFromTile(actTileNetBackNarrower, regionizedKeNetBackNarrower);
			if (!designRows.Any())
				return;

			actColors.Any(key =>
			{
				key.GetColorKeyMainAndSubNumber(out var _, out var indexSub);
				return indexSub != 0;
			});

			List<SearchRowRange> searchRowRanges = actTileNetBackNarrower.SearchRowRanges.ToList();
			// The entry's net back narrower technology is used if it is set. Otherwise
			// KnittingTechnologyOfTarget is used.
			KnittingTechnology netBackNarrowerKnittingTech;
			if (tableItemFromVm.NetBackNarrowerKnittingElement.KnittingTechnology.HasValue)
			{
				netBackNarrowerKnittingTech = tableItemFromVm.NetBackNarrowerKnittingElement.KnittingTechnology.Value;
			}
			else
			{
				netBackNarrowerKnittingTech = KnittingTechnologyOfTarget;
			}

			// One KE key, with no mirroring, is built once and written to every selected needle.
			var keykey = new KeKey16(regionizedKeNetBackNarrower.Key.Key, netBackNarrowerKnittingTech, MirrorKind.None);
			for (int row = (int)boundingRect.Y; row < (int)boundingRect.Y + (int)boundingRect.Height; row++)
			{
				// Unlike JacquardKeToArea, this method reads colors from the same State row
				// through its internal buffers, not from the working source state.
				var rowFromViewModel = State.GetRowByIndex(row);
				int tileRowNr = (((rowFromViewModel.RowIndex + actOffset.Y) % designRows.Count) + designRows.Count) % designRows.Count;

				rowFromViewModel.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] actColorFront);
				rowFromViewModel.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out Key16[] actColorRear);

				var kekeyFromViewModel = rowFromViewModel.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
				var keOffsetXFromViewModel = rowFromViewModel.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
				var keOffsetYFromViewModel = rowFromViewModel.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
				var symbolIdsFromViewModel = rowFromViewModel.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();

				var tileRow = designRows[tileRowNr];
				var symbolIdsFromDesign = tileRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);

				bool currentRowWasModified = false;

				for (int needle = (int)boundingRect.X; needle < (int)boundingRect.X + (int)boundingRect.Width; needle++)
				{

					if (selectionBitArray[row].Get(needle))
					{
						kekeyFromViewModel[needle] = keykey;

						var mainKeyCiFront = new Key16(actColorFront[needle].GetColorKeyMainNumber());
						var mainKeyCiRear = new Key16(actColorRear[needle].GetColorKeyMainNumber());

						int indexOfSubArray = 0;
						if (actColors.Contains(mainKeyCiFront))
						{
							//Barry type differs from Magic type (2 colorcode system)
							if (false /* other version: tableItemFromVm.PictureSide == JacquardPictureSide.IntarsiaBarry */)
							{
								if (actColors.Contains(mainKeyCiRear))
								{
									ushort indexFront = (ushort)(actColors.FindIndex(0, entry => entry.Key == mainKeyCiFront.Key) + 1);
									ushort indexRear = (ushort)(actColors.FindIndex(0, entry => entry.Key == mainKeyCiRear.Key) + 1);

									var foundItem = searchRowRanges.FirstOrDefault(range => range.ColorFront.Key == indexFront && range.ColorRear.Key == indexRear);
									if (foundItem != null)
										indexOfSubArray = searchRowRanges.IndexOf(foundItem);
								}
							}
							else
							{
								indexOfSubArray = actColors.FindIndex(0,entry => entry.Key == mainKeyCiFront.Key);
							}

						}
						else
						{
							// As in JacquardKeToArea, a front color that is not in actColors uses
							// the last search range.
							indexOfSubArray = actColors.Count - 1;
						}

						int start = searchRowRanges[indexOfSubArray].Span.Start;
						int count = searchRowRanges[indexOfSubArray].Span.Count;

						// This is the same wrapped column mapping as in JacquardKeToArea, taken
						// within the selected search range.
						int needleIndexJac = ((needle % count) + count - actOffset.X % count) % count;

						int indexOfNeedleToUse = needleIndexJac + start;

						symbolIdsFromViewModel[needle] = symbolIdsFromDesign[indexOfNeedleToUse];
						keOffsetXFromViewModel[needle] = (ushort)indexOfNeedleToUse;
						keOffsetYFromViewModel[needle] = (ushort)(tileRow.VisualRowNumber - 1);

						currentRowWasModified = true;
					}
				}

				// Only the four data kinds touched above are written back, and only if they
				// changed.
				if (currentRowWasModified)
				{
					if (kekeyFromViewModel.IsModified) rowFromViewModel.Set(NeedleDataKind.KeKey, kekeyFromViewModel);
					if (keOffsetXFromViewModel.IsModified) rowFromViewModel.Set(NeedleDataKind.KeOffsetX, keOffsetXFromViewModel);
					if (keOffsetYFromViewModel.IsModified) rowFromViewModel.Set(NeedleDataKind.KeOffsetY, keOffsetYFromViewModel);
					if (symbolIdsFromViewModel.IsModified) rowFromViewModel.Set(NeedleDataKind.SymbolId, symbolIdsFromViewModel);
				}
			}
		}

		/// <summary>
		/// Rebuilds JacquardArea so that a bit is set wherever a needle's unflagged jacquard key
		/// equals jacquardTableKey.Key. The mask has one BitArray per row, each NrOfNeedles wide.
		/// </summary>
		private void SetJacquardAreaFromJacquard(Key16 jacquardTableKey)
		{
			BitArray[] selectionArray = new BitArray[State.NrOfRows];
			var viewRows = State.Rows.ToArray();

			int nrOfNeedles = State.NrOfNeedles;
			for (int row = 0; row < State.NrOfRows; row++)
			{
				// Flags are stripped first, so flagged and unflagged keys with the same value both
				// match.
				var jacKey = viewRows[row].GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetUnflaggedData();
				selectionArray[row] = new BitArray(nrOfNeedles);
				selectionArray[row].SetAll(false);
				for (int col = 0; col < nrOfNeedles; col++)
				{
					if (jacKey[col].Key == jacquardTableKey.Key)
					{
						selectionArray[row].Set(col, true);
					}
				}
			}
			// The previous JacquardArea is replaced as a whole, not merged.
			JacquardArea = selectionArray;
		}

		/// <summary>
		/// Selects needles whose jacquard key is in jacquardTableKeys and whose KE key belongs to
		/// one of the module hosts that pass the filter. Returns whether at least one needle was
		/// selected.
		/// </summary>
		private bool SetJacquardAreaFromJacquards(HashSet<Key16> jacquardTableKeys)
		{
			bool selectionFound = false;
			var jacquardModuleKey = patternProjectData.ModuleCollection.ModuleRegionHosts.Where(host =>
				false /* other version: ((IRegionizedModuleData)host.Module).ModuleType == ModuleTypes.JacquardArea */).Select(host => ((IRegionizedModuleData)host.Module).Key.UnFlaggedKey).ToArray();

			BitArray[] selectionArray = new BitArray[State.NrOfRows];
			var viewRows = State.Rows.ToArray();
			for (int row = 0; row < State.NrOfRows; row++)
			{
				var rowData = viewRows[row];
				var jacKey = rowData.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetUnflaggedData();
				var keKey = rowData.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetUnflaggedData();
				selectionArray[row] = new BitArray(State.NrOfNeedles);
				selectionArray[row].SetAll(false);
				for (int col = 0; col < State.NrOfNeedles; col++)
				{
					// A needle is selected only when both conditions hold: its jacquard key is in
					// the requested set and its KE key is among the collected module keys.
					if (jacquardTableKeys.Contains(jacKey[col]) && jacquardModuleKey.Contains(keKey[col]))
					{
						selectionArray[row].Set(col, true);
						selectionFound = true;
					}
				}
			}
			// JacquardArea is replaced even when nothing is selected, so in that case it ends up
			// as an all-false mask.
			JacquardArea = selectionArray;
			return selectionFound;
		}
	}
}
