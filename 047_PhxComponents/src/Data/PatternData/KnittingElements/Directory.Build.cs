using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.PatternData.KnittingElements
{
	/// <summary>
	/// This class provides extension methods for objects that contains knitting element data.
	/// </summary>
	public static class KnittingElementDataExtensions
	{
		/// <summary>
		/// This is the design-only symbol that hides a column. It is treated as empty when
		/// trimming.
		/// </summary>
		private const SymbolId symbolAux_HideDesignColumn = SymbolId.CT_HIDE_DESIGN_COLUMN;

		/// <summary>
		/// Gets the information of the «<see cref="IModuleRegionHost.GetActiveRegionizedModule"/>».
		/// </summary>
		/// <param name="moduleRegionHost">The module region host.</param>
		public static Components.Data.Dimension<int> GetDrawingSizeOfKnittingElementDesign(this IModuleRegionHost moduleRegionHost, out (int, int) hidingColumnsLeftAndRight)
		{
			// Design variant on the host's active regionized module. Only design rows are scanned.
			return GetDrawingSizeOfKnittingElement(moduleRegionHost.GetActiveRegionizedModule(), true, out hidingColumnsLeftAndRight);
		}

		/// <summary>
		/// Gets the information of the «<see cref="IModuleRegionHost.GetActiveRegionizedModule"/>».
		/// </summary>
		/// <param name="moduleRegionHost">The module region host.</param>
		public static Components.Data.Dimension<int> GetDrawingSizeOfKnittingElementTechnic(this IModuleRegionHost moduleRegionHost, out (int, int) hidingColumnsLeftAndRight)
		{
			// Technic variant on the host's active regionized module. All rows are scanned with
			// the technic rule.
			return GetDrawingSizeOfKnittingElement(moduleRegionHost.GetActiveRegionizedModule(), false, out hidingColumnsLeftAndRight);
		}

		/// <summary>
		/// Gets the information of the <see cref="IRegionizedModuleData"/> «<paramref name="ke"/>».
		/// </summary>
		/// <param name="ke">The ke object whose information is queried.</param>
		public static Components.Data.Dimension<int> GetDrawingSizeOfKnittingElementTechnic(this IRegionizedModuleData ke, out (int, int) hidingColumnsLeftAndRight)
		{
			return GetDrawingSizeOfKnittingElement(ke, false, out hidingColumnsLeftAndRight);
		}

		/// <summary>
		/// Gets the information of the <see cref="IRegionizedModuleData"/> «<paramref name="ke"/>».
		/// </summary>
		/// <param name="ke">The ke object whose information is queried.</param>
		public static Components.Data.Dimension<int> GetDrawingSizeOfKnittingElementDesign(this IRegionizedModuleData ke, out (int, int) hidingColumnsLeftAndRight)
		{
			return GetDrawingSizeOfKnittingElement(ke, true, out hidingColumnsLeftAndRight);
		}

		/// <summary>
		/// Gets the information of the «<paramref name="ke"/>».
		/// </summary>
		/// <param name="ke">The ke.</param>
		/// <param name="isDesign">If the flag is set to true then only the columns of the design are considered.
		 /// Otherwise only the technical columns are considered.</param>
		public static Components.Data.Dimension<int> GetDrawingSizeOfKnittingElement(this IRegionizedModuleData ke, bool isDesign, out (int, int) hidingColumnsLeftAndRight)
		{
			// A null element yields an empty dimension and no trimmed columns.
			if (ke == null)
			{
				hidingColumnsLeftAndRight = (0, 0);

				return Dimension<int>.Empty;
			}

			var stateData = ke;

			var bounds = new Components.Data.Dimension<int>(stateData.StateData.NrOfNeedles, stateData.StateData.NrOfDesignRows);

			var rows = stateData.StateData.Rows.ToList();
			var leftHidingColumnIndices = new int[rows.Count];
			var rightHidingColumnIndices = new int[rows.Count];

			var maximumHiddeDesignColumnCount = 0;
			var maximumHiddenTechnicColumnsCount = 0;

			// These start at int.MaxValue so that the first scanned row always sets the minimum.
			var minHidingLeftColumnCount = int.MaxValue;
			var minHidingRightColumnCount = int.MaxValue;

			foreach (var row in rows)
			{
				// The list position indexes the per-row trim arrays, which are sized to the row
				// count.
				var rowIndex = rows.IndexOf(row);
				var leftHidingColumnIndex = 0;
				var rightHidingColumnIndex = 0;

				var currentHiddenDesignColumnCount = 0;
				var currentHiddenTechnicColumnsCount = 0;

				var symbolIds = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
				var needleActionFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
				var needleActionRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

				var colorIndexFront = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
				var colorIndexRear = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);

				// A column counts as empty when its symbol is 0, Transparent, Disabled, Blocked or
				// the hide-design-column symbol, and both its front and rear color keys are 0. The
				// scan stops at the first column that breaks this rule.
				if (row.IsDesignRow && isDesign)
				{
					for (int i = 0; i < stateData.StateData.NrOfNeedles; i++)
					{
						if ((Components.Data.PatternData.State.SymbolId)symbolIds[i] != 0
							&& symbolIds[i] != SymbolId.Transparent
							&& symbolIds[i] != SymbolId.Disabled
							&& symbolIds[i] != SymbolId.Blocked
							&& symbolIds[i] != symbolAux_HideDesignColumn
							|| colorIndexFront[i].Key != 0
							|| colorIndexRear[i].Key != 0)
						{
							break;
						}
						else if (symbolIds[i] == symbolAux_HideDesignColumn)
						{
							// This counts hidden design columns inside the left trim; the running
							// maximum is kept below.
							currentHiddenDesignColumnCount++;
						}

						leftHidingColumnIndex++;
					}

					// The right scan only runs when the left scan stopped early. A row that is
					// empty everywhere keeps a left trim equal to the needle count and a right
					// trim of 0, so the same columns are not counted twice.
					if (leftHidingColumnIndex < stateData.StateData.NrOfNeedles)
					{
						for (int i = stateData.StateData.NrOfNeedles - 1; i >= 0; i--)
						{
							if ((Components.Data.PatternData.State.SymbolId)symbolIds[i] != 0
								&& symbolIds[i] != SymbolId.Transparent
								&& symbolIds[i] != SymbolId.Disabled
								&& symbolIds[i] != SymbolId.Blocked
								&& symbolIds[i] != symbolAux_HideDesignColumn
								|| colorIndexFront[i].Key != 0
								|| colorIndexRear[i].Key != 0)
							{
								break;
							}
							else if (symbolIds[i] == symbolAux_HideDesignColumn)
							{
								// This counts hide-design-column symbols inside the right trim.
								currentHiddenTechnicColumnsCount++;
							}

							rightHidingColumnIndex++;
						}
					}
				}
				else if (isDesign)
				{
					// In design mode, rows that are not design rows are skipped. They add no trim
					// values, so they never narrow or widen the design area.
					continue;
				}
				else
				{
					for (int i = 0; i < stateData.StateData.NrOfNeedles; i++)
					{
						// In technic mode, a column stops the scan only when front and rear
						// actions are both set, both color keys are non-zero, and the symbol is
						// neither Disabled nor Blocked. Any column missing one of these is
						// trimmed.
						if (needleActionFront[i] != NeedleActionId.Undefined
							&& needleActionRear[i] != NeedleActionId.Undefined
							&& colorIndexFront[i].Key != 0
							&& colorIndexRear[i].Key != 0
							&& symbolIds[i] != SymbolId.Disabled
							&& symbolIds[i] != SymbolId.Blocked)
						{
							break;
						}

						leftHidingColumnIndex++;
					}

					// Unlike the design branch, this right scan always runs. An empty row
					// therefore adds the needle count on both sides. The minimum over the other
					// rows decides the result.
					for (int i = stateData.StateData.NrOfNeedles - 1; i >= 0; i--)
					{
						if (needleActionFront[i] != NeedleActionId.Undefined
							&& needleActionRear[i] != NeedleActionId.Undefined
							&& colorIndexFront[i].Key != 0
							&& colorIndexRear[i].Key != 0
							&& symbolIds[i] != SymbolId.Disabled
							&& symbolIds[i] != SymbolId.Blocked)
						{
							break;
						}

						rightHidingColumnIndex++;
					}
				}

				leftHidingColumnIndices[rowIndex] = leftHidingColumnIndex;
				rightHidingColumnIndices[rowIndex] = rightHidingColumnIndex;

				minHidingLeftColumnCount = Math.Min(minHidingLeftColumnCount, leftHidingColumnIndex);
				minHidingRightColumnCount = Math.Min(minHidingRightColumnCount, rightHidingColumnIndex);

				maximumHiddeDesignColumnCount = Math.Max(maximumHiddeDesignColumnCount, currentHiddenDesignColumnCount);
				maximumHiddenTechnicColumnsCount = Math.Max(maximumHiddenTechnicColumnsCount, currentHiddenTechnicColumnsCount);
			}

			// The left value is the minimum over rows, not the trim of any single row. This keeps
			// every column that some row needs, and callers use it as the drawing offset.
			if (minHidingLeftColumnCount == int.MaxValue)
			{
				minHidingLeftColumnCount = 0;
				minHidingRightColumnCount = 0;
			}

			hidingColumnsLeftAndRight = (minHidingLeftColumnCount, minHidingRightColumnCount);

			// The drawable width is the needle count minus the smallest left trim and the smallest
			// right trim over all scanned rows. With 100 needles, left trims of 5 and 3 and right
			// trims of 2 and 4, this gives 3 and 2, so the width is 100 - (3 + 2) = 95.
			bounds.Width -= (minHidingLeftColumnCount + minHidingRightColumnCount);

			return bounds;
		}

		/// <summary>
		/// Gets the design only offset from the ke.
		/// </summary>
		/// <param name="ke">The ke.</param>
		/// <returns>The horizontal offset from the hotspot.</returns>
		public static int GetHotspotOffsetXDesign(this IRegionizedModuleData ke)
		{
			int offsetX = 0;

			if (ke == null)
			{
				return offsetX;
			}

			GetDrawingSizeOfKnittingElement(ke, true, out var hiddenColumns);

			// The left trim of the design columns is the horizontal offset of the hotspot.
			offsetX = hiddenColumns.Item1;

			return offsetX;
		}

		/// <summary>
		/// Gets the tiles of the «<paramref name="ke"/>».
		/// </summary>
		/// <param name="ke">The ke.</param>
		/// <param name="fromRowIndex">Index of from row.</param>
		/// <param name="toRowIndex">Index to row.</param>
		/// <returns>All tiles that are in the ke.</returns>
		[Obsolete("Use new method 'GetTilesOfKe'", false)]
		public static IEnumerable<KeTile> GetTilesOfKeOld(this IRegionizedModuleData ke, int fromRowIndex, int toRowIndex)
		{
			var tiles = new List<KeTile>();
			int functionColunmIndex = 0;
			bool isFunctionColumnAvailable = false;
			IRowData searchRow = (IRowData)null;

			// Only repeat rows inside the inclusive row range start tiles.
			var repeatRows = ke.StateData.Rows.ToList().FindAll(entry => entry.IsRepeatRow() && entry.RowIndex >= fromRowIndex && entry.RowIndex <= toRowIndex);

			// With no repeat rows, the whole range becomes one full-width tile with no function
			// column.
			if (repeatRows.Count == 0)
			{
				var tile = new KeTile() { RowList = new List<KeTile.RowData>(), FromNeedle = 0, ToNeedle = ke.StateData.NrOfNeedles - 1, StateData = ke.StateData, ModuleType = ke.ModuleType };

				foreach (var row in ke.StateData.Rows.Where(entry => entry.RowIndex >= fromRowIndex && entry.RowIndex <= toRowIndex))
				{
					var rowData = new KeTile.RowData() { RowIndex = row.RowIndex, SymbolId = SymbolId.None };

					tile.RowList.Add(rowData);
				}

				tiles.Add(tile);
			}

			foreach (var repeatRow in repeatRows)
			{
				var symIds = repeatRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);

				for (int i = 0; i < ke.StateData.NrOfNeedles; i++)
				{
					if (symIds[i] == SymbolId.RepeatRowFunctionColumn)
					{
						functionColunmIndex = i;
						isFunctionColumnAvailable = true;
					}

					if (symIds[i] == SymbolId.SetRepetitionWidth)
					{
						if (isFunctionColumnAvailable)
						{
							var repeatColIndex = i;
							isFunctionColumnAvailable = false;

							// A tile covers the needles strictly between the function column and
							// the repetition width column. A function column at 4 and a width
							// column at 12 give needles 5 to 11.
							var tile = new KeTile() { RowList = new List<KeTile.RowData>(), FromNeedle = functionColunmIndex + 1, ToNeedle = repeatColIndex - 1, StateData = ke.StateData, ModuleType = ke.ModuleType };

							var curRow = repeatRow;

							// This walks upward while the function cell holds a symbol and the row
							// is not above the range. It stops on the row just above the tile. If
							// it runs past the first row, curRow becomes null.
							while ((curRow = ke.StateData.GetPreviousRow(curRow)) != null)
							{
								if (curRow.RowIndex < fromRowIndex || curRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)[functionColunmIndex] == SymbolId.None)
								{
									break;
								}
							}

							// Row 0 is handled here because the forward walk below starts after
							// curRow and would never visit it.
							if (curRow == null)
							{
								curRow = ke.StateData.GetRowByIndex(0);

								var firstRowSymIds = curRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);

								if (firstRowSymIds[functionColunmIndex] != SymbolId.None)
								{
									KeTile.RowData firstRowOfTile = new KeTile.RowData() { RowIndex = curRow.RowIndex, SymbolId = firstRowSymIds[functionColunmIndex] }	;
									tile.RowList.Add(firstRowOfTile);
								}
							}

							while ((curRow = ke.StateData.GetNextRow(curRow)) != null)
							{
								if (curRow.RowIndex > toRowIndex)
								{
									break;
								}
								else if (curRow.IsSearchRow())
								{
									searchRow = curRow;
								}

								var rowSymIds = curRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);

								// Rows with a non-zero function cell belong to the tile. The first
								// row with a zero cell ends the tile.
								if (rowSymIds[functionColunmIndex] != 0)
								{
									KeTile.RowData rowsOfTile = new KeTile.RowData() { RowIndex = curRow.RowIndex, SymbolId = rowSymIds[functionColunmIndex], RangeMarkRanges = GetRangeMarkRanges(curRow, tile.FromNeedle, tile.ToNeedle) };
									tile.RowList.Add(rowsOfTile);
								}
								else
								{
									// The span starts at the function column and includes the
									// width column. Columns 4 to 12 give a start of 4 and a count
									// of 9.
									var column = new PhxSpan<int>(functionColunmIndex, repeatColIndex - functionColunmIndex + 1);

									tile.RepeatRowRanges = repeatRow.GetRepeatRowSegmentRanges(column).ToList();

									if (searchRow != null)
									{
										tile.SearchRowRanges = searchRow.GetSearchRowSegmentRanges(column).ToList();
									}

									GetAttribValuesOfTile(ke, tile);

									tiles.Add(tile);

									break;
								}
							}

							// Reaching the last row without an empty function cell still completes
							// the tile.
							if (curRow == null)
							{
								var column = new PhxSpan<int>(functionColunmIndex, repeatColIndex - functionColunmIndex + 1);

								tile.RepeatRowRanges = repeatRow.GetRepeatRowSegmentRanges(column).ToList();

								if (searchRow != null)
								{
									tile.SearchRowRanges = searchRow.GetSearchRowSegmentRanges(column).ToList();
								}

								GetAttribValuesOfTile(ke, tile);

								tiles.Add(tile);
							}
						}
					}
				}
			}

			return tiles.AsEnumerable();
		}

		/// <summary>
		/// Gets the tile of the «<paramref name="ke"/>» specified by the <paramref name="needleIndex"/> and the <paramref name="rowIndex"/>.
		/// </summary>
		/// <param name="ke">The ke.</param>
		/// <param name="needleIndex">Index of needle.</param>
		/// <param name="rowIndex">Index of row.</param>
		/// <returns>The tile of the «<paramref name="ke"/>» specified by the <paramref name="needleIndex"/> and the <paramref name="rowIndex"/>.</returns>
		public static KeTile GetTileOfKe(this IRegionizedModuleData ke, int needleIndex, int rowIndex)
		{
			// This rebuilds every tile of the whole element on each call and returns the first
			// tile that spans the needle and lists the row. It returns null when none does.
			return ke.GetTilesOfKe(0, ke.StateData.NrOfRows - 1).ToList().FirstOrDefault(a => a.FromNeedle <= needleIndex && a.ToNeedle >= needleIndex && a.RowList.Find(e => e.RowIndex == rowIndex) != null);
		}

		/// <summary>
		/// Gets the tiles of the «<paramref name="ke"/>».
		/// </summary>
		/// <param name="ke">The ke.</param>
		/// <param name="fromRowIndex">Index of from row.</param>
		/// <param name="toRowIndex">Index to row.</param>
		/// <returns>All tiles that are in the ke.</returns>
		[SuppressMessage("Style", "IDE0008:Remove `var` declaration if built-in type is used", Justification = "<Ausstehend>")]
		public static IReadOnlyList<KeTile> GetTilesOfKe(this IRegionizedModuleData ke, int fromRowIndex, int toRowIndex)
		{
			var tiles = new List<KeTile>();
			int functionColunmIndex = 0;
			var repeatRows = ke.StateData.Rows.ToList().FindAll(entry => entry.IsRepeatRow() && entry.RowIndex >= fromRowIndex && entry.RowIndex <= toRowIndex);
			// One tile object is filled and replaced by a fresh one after each add, so each stored
			// tile is a separate instance.
			var tile = new KeTile() { RowList = new List<KeTile.RowData>(), FromNeedle = 0, ToNeedle = ke.StateData.NrOfNeedles - 1, StateData = ke.StateData, ModuleType = ke.ModuleType, IsFunctionColumnAvailable = false, FunctionColumnIndex = -1, RepeatColumnIndex = -1 };

			if (repeatRows.Count == 0)
			{
				foreach (var row in ke.StateData.Rows.Where(entry => entry.RowIndex >= fromRowIndex && entry.RowIndex <= toRowIndex))
				{
					var rowData = new KeTile.RowData() { RowIndex = row.RowIndex, SymbolId = SymbolId.None, RangeMarkRanges = GetRangeMarkRanges(row, 0, ke.StateData.NrOfNeedles - 1) };

					tile.RowList.Add(rowData);
				}

				tiles.Add(tile);
			}

			foreach (var repeatRow in repeatRows)
			{
				var isRepeatColumnSetted = false;
				var isRepeatWidthSetted = false;

				var symIds = repeatRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).ToArray();
				var repRowKey = repeatRow.RegionOrSinglePatternKey.Key;

				for (int i = 0; i < ke.StateData.NrOfNeedles; i++)
				{
					if (symIds[i] == SymbolId.RepeatRowFunctionColumn)
					{
						// A second function column before any width column closes the current
						// tile. The decrement makes the close use the previous column, and the
						// next iteration revisits the function column to open the next tile.
						if (isRepeatColumnSetted)
						{
							isRepeatWidthSetted = true;

							i--;
						}
						else
						{
							functionColunmIndex = i;
							isRepeatColumnSetted = true;
							tile.FunctionColumnIndex = functionColunmIndex;
							tile.FromNeedle = functionColunmIndex + 1;
							tile.IsFunctionColumnAvailable = true;
						}
					}
					else if (symIds[i] == SymbolId.SetRepetitionWidth)
					{
						isRepeatWidthSetted = true;
						tile.RepeatColumnIndex = i;
					}
					else if (isRepeatColumnSetted && i == ke.StateData.NrOfNeedles - 1)
					{
						isRepeatWidthSetted = true;
					}

					if (isRepeatWidthSetted)
					{
						if (isRepeatColumnSetted)
						{
							var repeatColIndex = i;
							var repeatColumnInRow = new PhxSpan<int>(functionColunmIndex, repeatColIndex - functionColunmIndex + 1);

							isRepeatColumnSetted = false;
							isRepeatWidthSetted = false;

							// The tile ends one needle before the closing column. The span above
							// still includes that column.
							tile.ToNeedle = repeatColIndex - 1;
							var curRow = repeatRow;

							while ((curRow = ke.StateData.GetPreviousRow(curRow)) != null)
							{
								// The upward walk also stops at another function column symbol or
								// at a change of region or single-pattern key, so a tile never
								// crosses into a neighbouring region.
								if (curRow.RowIndex < fromRowIndex || curRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)[functionColunmIndex] == SymbolId.None || curRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)[functionColunmIndex] == SymbolId.RepeatRowFunctionColumn || repRowKey != curRow.RegionOrSinglePatternKey.Key)
								{
									break;
								}
							}

							if (curRow == null)
							{
								curRow = ke.StateData.GetRowByIndex(0);

								var firstRowSymIds = curRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).ToArray();

								if (firstRowSymIds[functionColunmIndex] != SymbolId.None)
								{
									KeTile.RowData firstRowOfTile = new KeTile.RowData() { RowIndex = curRow.RowIndex, SymbolId = firstRowSymIds[functionColunmIndex] };
									tile.RowList.Add(firstRowOfTile);
								}
							}

							while ((curRow = ke.StateData.GetNextRow(curRow)) != null)
							{
								// Rows outside the range or in another region end the tile.
								if ((curRow.RowIndex > toRowIndex) || (repRowKey != curRow.RegionOrSinglePatternKey.Key))
								{
									break;
								}

								var rowSymIds = curRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).ToArray();

								// Repeat, attribute and search rows of the tile fill the tile's
								// ranges. They still fall through and are added to the row list
								// below.
								if (rowSymIds[functionColunmIndex] == SymbolId.ReducedAttributeRow
									|| rowSymIds[functionColunmIndex] == SymbolId.RepeatRowFunctionColumn
									|| rowSymIds[functionColunmIndex] == SymbolId.ReducedSearchRow)
								{
									if (rowSymIds[functionColunmIndex] == SymbolId.RepeatRowFunctionColumn)
									{
										tile.RepeatRowRanges = curRow.GetRepeatRowSegmentRanges(repeatColumnInRow).ToList();

										// A tile has a color edge when any repeat range carries
										// one of the repeat tile symbols.
										tile.HasAnyRepColorEdge = tile.RepeatRowRanges?.Select(s => s).Any(i => IsRepeatColorEdgeSymbol(i.Symbol));

										// Excess widths are the summed needle counts of the
										// matching repeat ranges.
										tile.ExcessWidth = tile.RepeatRowRanges.Where(i => (SymbolId.RepeatRowExcess) == i.Symbol).Sum(i => i.Span.Count);
										tile.ShapeExcessWidth = tile.RepeatRowRanges.Where(i => (SymbolId.RepeatRowShapeCastExcess) == i.Symbol).Sum(i => i.Span.Count);
									}
									else if (rowSymIds[functionColunmIndex] == SymbolId.ReducedSearchRow)
									{
										tile.SearchRowRanges = curRow.GetSearchRowSegmentRanges(repeatColumnInRow).ToList();
									}
								}
								else
								{
									// A row with no function symbol ends the tile only when every
									// column from the function column to the closing column has no
									// symbol and an empty or NA front action. Otherwise the row is
									// kept as part of the tile.
									if (rowSymIds[functionColunmIndex] == SymbolId.None)
									{
										var needleActions = curRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).ToArray();
										var isAllNa = true;

										for (int j = functionColunmIndex; j <= repeatColIndex; j++)
										{
											if (rowSymIds[j] != SymbolId.None || !needleActions[j].IsEmptyOrNANot())
											{
												isAllNa = false;

												break;
											}
										}

										if (isAllNa)
										{
											GetAttribValuesOfTile(ke, tile);

											// The tile is stored here, and a fresh empty tile
											// replaces it. The row-list check after the loop then
											// finds nothing and adds no duplicate.
											tiles.Add(tile);

											// New tile
											tile = new KeTile() { RowList = new List<KeTile.RowData>(), FromNeedle = 0, ToNeedle = ke.StateData.NrOfNeedles - 1, StateData = ke.StateData, ModuleType = ke.ModuleType, IsFunctionColumnAvailable = false, FunctionColumnIndex = -1, RepeatColumnIndex = -1 };

											break;
										}
									}
									else if (rowSymIds[functionColunmIndex] == SymbolId.SymbolRowSkipData)
									{
										// Skip-data rows are left out of the tile's row list.
										continue;
									}
								}

								KeTile.RowData rowsOfTile = new KeTile.RowData() { RowIndex = curRow.RowIndex, SymbolId = rowSymIds[functionColunmIndex], RangeMarkRanges = GetRangeMarkRanges(curRow, tile.FromNeedle, tile.ToNeedle) };
								tile.RowList.Add(rowsOfTile);
							}

							if (tile.RowList.Any())
							{
								GetAttribValuesOfTile(ke, tile);

								tiles.Add(tile);

								tile = new KeTile() { RowList = new List<KeTile.RowData>(), FromNeedle = 0, ToNeedle = ke.StateData.NrOfNeedles - 1, StateData = ke.StateData, ModuleType = ke.ModuleType, IsFunctionColumnAvailable = false, FunctionColumnIndex = -1, RepeatColumnIndex = -1 };
							}
						}
					}
				}
			}

			// Tiles are numbered from 0 in the order they were found.
			int tileNumber = 0;

			tiles.ForEach(i => i.TileNumber = tileNumber++);

			foreach (var tile_i in tiles)
			{
				foreach (var row_k in tile_i.RowList)
				{
					// only set this attribute for execute entry rows, it has not other execute entries like merge needles
					if (IsExecuteRowSymbol(row_k.SymbolId) || SymbolId.SymbolTransferAddKnit == row_k.SymbolId)
					{
						var rowData = tile_i.StateData.GetRowByIndex(row_k.RowIndex);

						if (rowData != null)
						{
							var rowNeedleActionFront = rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
							var rowNeedleActionRear = rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

							// The row flags are set from the actions on the tile's own needles
							// only.
							for (int n = tile_i.FromNeedle; n <= tile_i.ToNeedle; n++)
							{
								// row contains knitting
								if (rowNeedleActionFront[n].IsKnitting() || rowNeedleActionRear[n].IsKnitting())
								{
									row_k.IsKnittingInRow = true;
								}

								// row contains cast off by sinking loop
								if (rowNeedleActionFront[n].IsCastOffLoopSinking() || rowNeedleActionRear[n].IsCastOffLoopSinking())
								{
									row_k.IsCastOffLoopSinkingInRow = true;
								}

								if (rowNeedleActionFront[n].IsTransfer() || rowNeedleActionRear[n].IsTransfer())
								{
									row_k.IsTransferInRow = true;
								}
							}
						}
					}
				}
			}

			return tiles;
		}

		/// <summary>
		/// Returns the racking value of the row at the «<paramref name="rowIndex"/>» relative to the racking value of the previous row.
		/// </summary>
		/// <param name="ke">The module data.</param>
		/// <param name="rowIndex">Index of the row.</param>
		/// <returns>
		/// The racking value of the row at the «<paramref name="rowIndex"/>» minus the racking value of the previous row, or the racking value itself if the previous row has none.
		/// </returns>
		public static sbyte GetRelativeRacking(this IModuleData ke, int rowIndex)
		{
			var rowToQuery = ke.StateData.Rows.FirstOrDefault(x => x.RowIndex == rowIndex);
			var previousRow = ke.StateData.Rows.FirstOrDefault(x => x.RowIndex == rowIndex - 1);

			IControlDataRackingRearValue rackingRear = (IControlDataRackingRearValue)rowToQuery?.GetOrDefault(ControlDataKind.RackingRearValue);
			IControlDataRackingRearValue previousRacking = (IControlDataRackingRearValue)previousRow?.GetOrDefault(ControlDataKind.RackingRearValue);

			// When there is no previous row or it has no racking, the subtraction is null and the
			// row's own value is used. Values of 3 and 1 give 2. The result is narrowed to sbyte.
			var newRackingValue = (rackingRear.Value - previousRacking?.Value) ?? rackingRear.Value;

			return (sbyte)newRackingValue;
		}

		/// <summary>
		/// Determines whether the «<paramref name="symId"/>» is a repeat color
		/// edge symbol.
		/// </summary>
		/// <param name="symId">The symbol id.</param>
		/// <returns>True if the symbol id is repeat color edge symbol otherwise false.</returns>
		public static bool IsRepeatColorEdgeSymbol(this SymbolId? symId)
		{
			if (symId == null)
			{
				return false;
			}

			// Symbols are compared as ushort values; a null symbol is handled above.
			if ((ushort)SymbolId.RepeatTile == (ushort?)symId || (ushort)SymbolId.RepeatTilePassOnLeft == (ushort?)symId || (ushort)SymbolId.RepeatTilePassOnRight == (ushort?)symId || (ushort)SymbolId.RepeatTilePassOnBoth == (ushort?)symId)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Determines whether the <paramref name="symId"/> is a neddle allocation symbol.
		/// </summary>
		public static bool IsNeedleAllocationSymbol(this SymbolId? symId)
		{
			if (symId == null)
			{
				return false;
			}

			if ((ushort)SymbolId.CopyAllocationData == (ushort?)symId
				|| (ushort)SymbolId.AllocationEntryA == (ushort?)symId
				|| (ushort)SymbolId.AllocationEntryB == (ushort?)symId
				|| (ushort)SymbolId.AllocationEntryC == (ushort?)symId
				|| (ushort)SymbolId.AllocationEntryD == (ushort?)symId
				|| (ushort)SymbolId.AllocationEntryE == (ushort?)symId
				|| (ushort)SymbolId.RestoreAllocationData == (ushort?)symId
				|| (ushort)SymbolId.ChangeAllocation == (ushort?)symId
				|| (ushort)SymbolId.SaveAllocation == (ushort?)symId)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Determines whether is skip row the specified symbol identifier.
		/// </summary>
		/// <param name="symId">The symbol identifier.</param>
		/// <returns>Returns true if the symId is a skip row (for example the symid of the 3. skip row.</returns>
		public static bool IsSkipRow(SymbolId? symId)
		{
			if (symId == null)
			{
				return false;
			}

			if ((ushort)SymbolId.SymbolRowSkipData == (ushort?)symId)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Determines whether the <paramref name="symId"/> is a execute row
		/// without insert.
		/// </summary>
		/// <param name="symId">The symbol id.</param>
		/// <returns>True if the symbol id is a "execute row" symbol otherwise false.</returns>
		public static bool IsExecuteRowSymbol(SymbolId? symId)
		{
			if (symId == null)
			{
				return false;
			}

			if ((ushort)SymbolId.ExecuteRowForLaterUse == (ushort?)symId || (ushort)SymbolId.ExecuteRowOverwrite == (ushort?)symId || (ushort)SymbolId.ExecuteRowInsert == (ushort?)symId)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Determines whether the <paramref name="symId" /> is a execute row overwrite or <see cref="SymbolId.ExecuteRowOverwrite"/>.
		/// </summary>
		/// <param name="symId">The symbol id.</param>
		/// <returns>True if the symbol id is a "execute row" symbol otherwise false.</returns>
		public static bool IsExecuteRowOverwriteOrRowOverwriteRef(SymbolId? symId)
		{
			if (symId == null)
			{
				return false;
			}

			if ((ushort)SymbolId.ExecuteRowForLaterUse == (ushort?)symId || (ushort)SymbolId.ExecuteRowOverwrite == (ushort?)symId)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Determines whether the <paramref name="symId"/> is <see
		/// cref="SymbolId.ExecuteRowOverwrite"/> or <see
		/// cref="SymbolId.ExecuteRowInsert"/>.
		/// </summary>
		/// <param name="symId">The symbol id.</param>
		/// <returns>True if the symbol id is a "execute row" symbol otherwise false.</returns>
		public static bool IsExecuteRowInsertOrRowOverwriteRef(SymbolId? symId)
		{
			if (symId == null)
			{
				return false;
			}

			if ((ushort)SymbolId.ExecuteRowForLaterUse == (ushort?)symId || (ushort)SymbolId.ExecuteRowInsert == (ushort?)symId)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Determines whether the <paramref name="symId"/> is a
		/// execute row overwrite.
		/// </summary>
		/// <param name="symId">The symbol id.</param>
		/// <returns>True if the symbol id is a "execute row overwrite" symbol
		/// otherwise false.</returns>
		public static bool IsExecuteRowOverwriteRef(SymbolId? symId)
		{
			if (symId == null)
			{
				return false;
			}

			if ((ushort)SymbolId.ExecuteRowForLaterUse == (ushort?)symId)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Determines whether the <paramref name="symId"/> is a
		/// execute row overwrite.
		/// </summary>
		/// <param name="symId">The symbol id.</param>
		/// <returns>True if the symbol id is a "execute row overwrite" symbol
		/// otherwise false.</returns>
		public static bool IsExecuteRowOverwrite(SymbolId? symId)
		{
			if (symId == null)
			{
				return false;
			}

			if ((ushort)SymbolId.ExecuteRowOverwrite == (ushort?)symId)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Determines whether the <paramref name="symId"/> is a
		/// execute row insert.
		/// </summary>
		/// <param name="symId">The symbol id.</param>
		/// <returns>True if the symbol id is a "execute row insert" symbol
		/// otherwise false.</returns>
		public static bool IsExecuteRowInsert(SymbolId? symId)
		{
			if (symId == null)
			{
				return false;
			}

			if ((ushort)SymbolId.ExecuteRowInsert == (ushort?)symId)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Determines whether the <paramref name="symId"/> is a Search row
		/// <see cref="SymbolId.ReducedSearchRowNeedleAllocation"/>.
		/// </summary>
		/// <param name="symId">The symbol id.</param>
		/// <returns>True if the symbol id is <see
		/// cref="SymbolId.ReducedSearchRowNeedleAllocation"/>.</returns>
		public static bool IsSearchRowNeedleAllocation(SymbolId? symId)
		{
			if (symId == null)
			{
				return false;
			}

			if ((ushort)SymbolId.ReducedSearchRowNeedleAllocation == (ushort?)symId)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Determines whether the <paramref name="symId"/> is a search row <see
		/// cref="SymbolId.ReducedSearchRow"/>.
		/// </summary>
		/// <param name="symId">The symbol id.</param>
		/// <returns>True if the symbol id is a "search row" symbol otherwise false.</returns>
		public static bool IsSearchRow(SymbolId? symId)
		{
			if (symId == null)
			{
				return false;
			}

			if ((ushort)SymbolId.ReducedSearchRow == (ushort?)symId)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Determines whether the <paramref name="symId"/> is a attribute row <see
		/// cref="SymbolId.ReducedAttributeRow"/>.
		/// </summary>
		/// <param name="symId">The symbol id.</param>
		/// <returns>True if the symbol id is a "attribute row" symbol otherwise false.</returns>
		public static bool IsAttributeRow(SymbolId? symId)
		{
			if (symId == null)
			{
				return false;
			}

			if ((ushort)SymbolId.ReducedAttributeRow == (ushort?)symId)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Determines whether the <paramref name="symId"/> is a repeat row <see
		/// cref="SymbolId.ReducedRepeatRow"/>.
		/// </summary>
		/// <param name="symId">The symbol id.</param>
		/// <returns>True if the symbol id is a "repeat row" symbol or the <see
		/// cref="SymbolId.RepeatRowFunctionColumn"/> otherwise false.</returns>
		public static bool IsRepeatRow(SymbolId? symId)
		{
			if (symId == null)
			{
				return false;
			}

			if ((ushort)SymbolId.ReducedRepeatRow == (ushort?)symId)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Determines whether the <paramref name="symId"/> is a symbol row which can only be placed in the function row.
		/// </summary>
		/// <param name="symId">The symbol id.</param>
		/// <returns>True if the symbol id is a ignoring row symbol <see
		/// cref="SymbolId.ReducedAttributeRow"/> otherwise false.</returns>
		public static bool IsIgnoreRow(SymbolId? symId)
		{
			if (symId == null)
			{
				return false;
			}

			if ((ushort)SymbolId.ReducedAttributeRow == (ushort?)symId || (ushort)SymbolId.ReducedRepeatRow == (ushort?)symId || (ushort)SymbolId.ReducedSearchRow == (ushort?)symId || (ushort)SymbolId.SymbolRowSkipData == (ushort?)symId)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Determines whether the <paramref name="symId"/> is a symbol mode with an row offset <see cref="SymbolId.ProSetACTIVE"/>.
		/// </summary>
		/// <param name="symId">The symbol id.</param>
		/// <returns>True if the symbol id is <see
		/// cref="SymbolId.ProSetACTIVE"/> otherwise false.</returns>
		public static bool IsInsertModeWithRowOffset(SymbolId? symId)
		{
			if (symId == null)
			{
				return false;
			}

			if ((ushort)SymbolId.ProSetACTIVE == (ushort?)symId)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Determines whether the <paramref name="iRowData"/> is a execute row
		/// with overwrite.
		/// </summary>
		/// <param name="iRowData">The row data.</param>
		/// <returns>True if the row contains a "execute row overwrite" symbol
		/// otherwise false.</returns>
		public static bool IsExecuteRowOverwriteOrRowOverwriteRef(this IRowData iRowData)
		{
			if (iRowData == null)
			{
				return false;
			}

			return iRowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).Contains(SymbolId.ExecuteRowForLaterUse)
				|| iRowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).Contains(SymbolId.ExecuteRowOverwrite);
		}

		/// <summary>
		/// Determines whether the <paramref name="iRowData"/> is a execute row insert.
		/// </summary>
		/// <param name="iRowData">The row data.</param>
		/// <returns>True if the row contains a "execute row insert" symbol otherwise false.</returns>
		public static bool IsExecuteRowInsert(this IRowData iRowData)
		{
			if (iRowData == null)
			{
				return false;
			}

			return iRowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).Contains(SymbolId.ExecuteRowInsert);
		}

		/// <summary>
		/// Determines whether the <paramref name="iRowData"/> is a insert mode with row offset symbol.
		/// </summary>
		/// <param name="iRowData">The row data.</param>
		/// <returns>True if the row contains a "insert mode with row offset" symbol otherwise false.</returns>
		public static bool IsInsertModeWithRowOffset(this IRowData iRowData)
		{
			if (iRowData == null)
			{
				return false;
			}

			return iRowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).Contains(SymbolId.ProSetACTIVE);
		}

		// The KE row symbols are called as extensions on a row's (non-nullable) SymbolId too.
		public static bool IsSkipRow(this SymbolId symId) => IsSkipRow((SymbolId?)symId);
		public static bool IsExecuteRowSymbol(this SymbolId symId) => IsExecuteRowSymbol((SymbolId?)symId);
		public static bool IsExecuteRowOverwriteOrRowOverwriteRef(this SymbolId symId) => IsExecuteRowOverwriteOrRowOverwriteRef((SymbolId?)symId);
		public static bool IsExecuteRowInsertOrRowOverwriteRef(this SymbolId symId) => IsExecuteRowInsertOrRowOverwriteRef((SymbolId?)symId);
		public static bool IsExecuteRowOverwriteRef(this SymbolId symId) => IsExecuteRowOverwriteRef((SymbolId?)symId);
		public static bool IsExecuteRowOverwrite(this SymbolId symId) => IsExecuteRowOverwrite((SymbolId?)symId);
		public static bool IsExecuteRowInsert(this SymbolId symId) => IsExecuteRowInsert((SymbolId?)symId);
		public static bool IsSearchRowNeedleAllocation(this SymbolId symId) => IsSearchRowNeedleAllocation((SymbolId?)symId);
		public static bool IsSearchRow(this SymbolId symId) => IsSearchRow((SymbolId?)symId);
		public static bool IsAttributeRow(this SymbolId symId) => IsAttributeRow((SymbolId?)symId);
		public static bool IsRepeatRow(this SymbolId symId) => IsRepeatRow((SymbolId?)symId);
		public static bool IsInsertModeWithRowOffset(this SymbolId symId) => IsInsertModeWithRowOffset((SymbolId?)symId);
		public static bool IsRepeatColorEdgeSymbol(this SymbolId symId) => IsRepeatColorEdgeSymbol((SymbolId?)symId);
		public static bool IsNeedleAllocationSymbol(this SymbolId symId) => IsNeedleAllocationSymbol((SymbolId?)symId);

		private static void GetAttribValuesOfTile(IRegionizedModuleData ke, KeTile keTile)
		{
			var attribRows = new List<IRowData>();

			// Only the first attribute row of the tile is read, so the loop below runs at most
			// once. Without one, the tile's attribute values are not replaced.
			for (int i = 0; i < keTile.RowList.Count; i++)
			{
				if (keTile.RowList.ElementAt(i).SymbolId == SymbolId.ReducedAttributeRow)
				{
					attribRows.Add(ke.StateData.GetRowByIndex(keTile.RowList.ElementAt(i).RowIndex));

					break;
				}
			}

			var searchRow = keTile.RowList.FirstOrDefault(a => a.SymbolId == SymbolId.ReducedSearchRow);
			var searchRowData = searchRow != null ? ke.StateData.GetRowByIndex(searchRow.RowIndex) : null;
			// Attributes are read up to the repetition width column when one is set, otherwise up
			// to the tile's last needle.
			var lastNeedleOfIterationRange = keTile.RepeatColumnIndex >= 0 ? keTile.RepeatColumnIndex : keTile.ToNeedle;

			foreach (var attribRow in attribRows)
			{
				// Each read starts from fresh attribute values, so values from a previous call do
				// not carry over.
				keTile.AttribValues = new KeTile.AttributeValues();

				var symIds = attribRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);

				// Tile graphics ranges and attributes
				// 1) do range and attributes start at the same position as the tile graphic
				// 2) are tile graphic and attributes on the same needle bed side
				bool areLeftAndFrontRelevantForAttrib = false; //// at least on front or back side of needle bed
				bool areRightAndRearRelevantForAttrib = false; //// at least on back or front side of needle bed

				for (int i = keTile.FromNeedle; i <= lastNeedleOfIterationRange; i++)
				{
					// Search for Left cross or left inside attributes
					if (!areLeftAndFrontRelevantForAttrib && symIds[i] == SymbolId.ReducedAttributeLeftCross)
					{
						areLeftAndFrontRelevantForAttrib = true;
					}

					// Search for Right cross or right inside attributes
					if (!areRightAndRearRelevantForAttrib && symIds[i] == SymbolId.ReducedAttributeRightCross)
					{
						areRightAndRearRelevantForAttrib = true;
					}
				}

				// If neither cross symbol is found, Side keeps the default of the new attribute
				// values.
				if (areLeftAndFrontRelevantForAttrib && areRightAndRearRelevantForAttrib)
				{
					keTile.AttribValues.Side = AttribSide.BothSides;
				}
				else if (areLeftAndFrontRelevantForAttrib)
				{
					keTile.AttribValues.Side = AttribSide.LeftSide;
				}
				else if (areRightAndRearRelevantForAttrib)
				{
					keTile.AttribValues.Side = AttribSide.RightSide;
				}

				keTile.AttribValues.Directions = new List<CarriageDirection>();

				// Looking for direction attributes
				for (int i = keTile.FromNeedle; i <= lastNeedleOfIterationRange; i++)
				{
					if (symIds[i] == SymbolId.ReducedAttributeDirectionLeft)
					{
						keTile.AttribValues.Directions.Add(CarriageDirection.RightToLeft);
					}

					if (symIds[i] == SymbolId.ReducedAttributeDirectionRight)
					{
						keTile.AttribValues.Directions.Add(CarriageDirection.LeftToRight);
					}
				}

				// Looking for gauge attributes
				for (int i = keTile.FromNeedle; i <= lastNeedleOfIterationRange; i++)
				{
					var gaugeId = GetGaugeIdFromSymbolId(symIds[i]);

					// Gauge ids of 0 mean the symbol is not a gauge, and they are skipped. Every
					// gauge found is added, including repeated ones.
					if (gaugeId > 0)
					{
						if (keTile.AttribValues.GaugeIdList == null)
						{
							keTile.AttribValues.GaugeIdList = new List<int>();
						}

						keTile.AttribValues.GaugeIdList.Add(gaugeId);
					}
				}

				// Looking for kw layer attributes
				for (int i = keTile.FromNeedle; i <= lastNeedleOfIterationRange; i++)
				{
					var symId = symIds[i];

					// The first layer symbol from the left wins.
					if (symId == SymbolId.KwLayer0)
					{
						keTile.AttribValues.KwLayer = KwLayer.L0;

						break;
					}
					else if (symId == SymbolId.KwLayer1)
					{
						keTile.AttribValues.KwLayer = KwLayer.L1;

						break;
					}
				}

				// Looking for group attributes
				for (int i = keTile.FromNeedle; i <= lastNeedleOfIterationRange; i++)
				{
					var symId = symIds[i];

					if (symId == SymbolId.ReducedAttributePattern9)
					{
						keTile.AttribValues.Group = AttribGroup.Group1;

						break;
					}
					else if (symId == SymbolId.ReducedAttributePattern10)
					{
						keTile.AttribValues.Group = AttribGroup.Group2;

						break;
					}
				}

				// Looking for processing order attribute
				keTile.AttribValues.ProcessingOrder = 0;

				for (int i = keTile.FromNeedle; i <= lastNeedleOfIterationRange; i++)
				{
					if (symIds[i] >= SymbolId.ReducedAttributeStepOne && symIds[i] <= SymbolId.ReducedAttributeStepNine)
					{
						// The step symbols must be consecutive in the enum. Step one gives 1 and
						// step nine gives 9.
						keTile.AttribValues.ProcessingOrder = (int)(symIds[i] - SymbolId.ReducedAttributeStepOne + 1);

						break;
					}
				}

				// Looking for processing width attribute
				keTile.AttribValues.ProcessingWidth = 0;

				for (int i = keTile.FromNeedle; i <= lastNeedleOfIterationRange; i++)
				{
					if (symIds[i] >= SymbolId.ReducedAttributeTWidthOne && symIds[i] <= SymbolId.ReducedAttributeTWidthNine)
					{
						// The width symbols must be consecutive. Width one gives 1, and the zero
						// symbol stops the search with 0.
						keTile.AttribValues.ProcessingWidth = (int)(symIds[i] - SymbolId.ReducedAttributeTWidthOne + 1);

						break;
					}
					else if (SymbolId.ReducedAttributeTWidthZero == symIds[i])
					{
						// processing width zero keeps the default value 0
						break;
					}
				}

				// Looking for jacquard picture attributes
				for (int i = keTile.FromNeedle; i <= lastNeedleOfIterationRange; i++)
				{
					var symId = symIds[i];

					if (symId == SymbolId.ReducedAttributeJPFrontSide)
					{
						keTile.AttribValues.JacquardPictureSide = JacquardPictureSide.Front;

						break;
					}
					else if (symId == SymbolId.ReducedAttributeJPBackSide)
					{
						keTile.AttribValues.JacquardPictureSide = JacquardPictureSide.Back;

						break;
					}
					else if (symId == SymbolId.ReducedAttributeJPFrontAndBackSide)
					{
						keTile.AttribValues.JacquardPictureSide = JacquardPictureSide.FrontAndBack;

						break;
					}
				}

				keTile.AttribValues.ColorCount = 0;

				// determination of the colors
				if (ke.ModuleType == ModuleTypes.JacquardElement && keTile.SearchRowRanges != null)
				{
					if (keTile.AttribValues.JacquardPictureSide == JacquardPictureSide.FrontAndBack && searchRowData != null)
					{
						var createKeysOfColors = new HashSet<Key16>();
						var keyList = searchRowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);

						// Colors are counted as distinct front color keys of the search row over
						// the tile's needles, not over the repetition width column.
						for (int i = keTile.FromNeedle; i <= keTile.ToNeedle; i++)
						{
							createKeysOfColors.Add(keyList[i]);
						}

						keTile.AttribValues.ColorCount = createKeysOfColors.Count;
					}
					else
					{
						// Otherwise the count is the number of search row segments.
						keTile.AttribValues.ColorCount = keTile.SearchRowRanges.Count;
					}
				}

				// Looking for comparator attributes
				for (int i = keTile.FromNeedle; i <= lastNeedleOfIterationRange; i++)
				{
					if (symIds[i] == SymbolId.ReducedAttributeIfSearchColorsLowerTrue)
					{
						// Comparison symbols combine as flags, so both symbols together give
						// Equal, Lower and Greater.
						keTile.AttribValues.Comparison = (keTile.AttribValues.Comparison ?? CompareAttribut.Undefined) | CompareAttribut.Equal | CompareAttribut.Lower;
					}

					if (symIds[i] == SymbolId.ReducedAttributeIfSearchColorsGreaterTrue)
					{
						keTile.AttribValues.Comparison = (keTile.AttribValues.Comparison ?? CompareAttribut.Undefined) | CompareAttribut.Greater;
					}
				}

				for (int i = keTile.FromNeedle; i <= lastNeedleOfIterationRange; i++)
				{
					// Any symbol in the inclusive range from the lower to the greater comparison
					// sets the value 3.
					if (symIds[i] >= SymbolId.ReducedAttributeIfSearchColorsLowerTrue && symIds[i] <= SymbolId.ReducedAttributeIfSearchColorsGreaterTrue)
					{
						keTile.AttribValues.CompareAttributValue = 3;

						break;
					}
				}

				// Looking for front picture attributes
				keTile.AttribValues.FrontsPictureSide = PictureSide.FrontSide;

				for (int i = keTile.FromNeedle; i <= lastNeedleOfIterationRange; i++)
				{
					if (symIds[i] == SymbolId.ReducedAttributeExtraRow)
					{
						keTile.AttribValues.IsExtraRow = true;

						break;
					}
				}

				for (int i = keTile.FromNeedle; i <= lastNeedleOfIterationRange; i++)
				{
					if (symIds[i] >= SymbolId.ReducedAttributeRepetitionWidth1 && symIds[i] <= SymbolId.ReducedAttributeRepetitionWidth99)
					{
						// The width symbols 1 to 99 must be consecutive and map to 1 to 99.
						keTile.AttribValues.RepetitionWidth = (ushort)(symIds[i] - SymbolId.ReducedAttributeRepetitionWidth1 + 1);

						break;
					}
				}

				for (int i = keTile.FromNeedle; i <= lastNeedleOfIterationRange; i++)
				{
					if (symIds[i] == SymbolId.ReducedAttributeMGLeftParallel)
					{
						keTile.AttribValues.MultigaugeProperty = AttribMultiGauge.LeftParallel;

						break;
					}
					else if (symIds[i] == SymbolId.ReducedAttributeMGLeftCross)
					{
						keTile.AttribValues.MultigaugeProperty = AttribMultiGauge.LeftCross;

						break;
					}
				}

				// Looking for multi gauge needle bed side attributes
				for (int i = keTile.FromNeedle; i <= lastNeedleOfIterationRange; i++)
				{
					if (symIds[i] == SymbolId.ReducedAttributeNeedleBedSideFront)
					{
						keTile.AttribValues.MultiGaugeNeedleBedSide = MultiGaugeNeedleBedSide.FrontNeedleBed;

						break;
					}
					else if (symIds[i] == SymbolId.ReducedAttributeNeedleBedSideRear)
					{
						keTile.AttribValues.MultiGaugeNeedleBedSide = MultiGaugeNeedleBedSide.RearNeedleBed;

						break;
					}
				}

				// Looking for swing attribute
				for (int i = keTile.FromNeedle; i <= lastNeedleOfIterationRange; i++)
				{
					if (symIds[i] == SymbolId.ReducedAttributeFdfSwing)
					{
						keTile.AttribValues.FdfAttrib = FdfAttribute.Swing;

						break;
					}
				}

				// Looking for SUP attribute
				for (int i = keTile.FromNeedle; i <= lastNeedleOfIterationRange; i++)
				{
					if (symIds[i] == SymbolId.ReducedAttributeFdfSUP)
					{
						keTile.AttribValues.IsSupportWeftInlayRow = true;

						break;
					}
				}

				// Looking for FOR knit in / out rows attribute
				for (int i = keTile.FromNeedle; i <= lastNeedleOfIterationRange; i++)
				{
					if (symIds[i] == SymbolId.ReducedAttributeFDFForKnitInOutRows)
					{
						keTile.AttribValues.IsForKnitInOutRows = true;

						break;
					}
				}

				// Looking for kw master and/or docking attributes
				for (int i = keTile.FromNeedle; i <= lastNeedleOfIterationRange; i++)
				{
					// Master and docking symbols combine as flags over the whole range.
					switch (symIds[i])
					{
						case SymbolId.ReducedAttributeKWMasterPiece:
							keTile.AttribValues.KwMasterAndDocking = (keTile.AttribValues.KwMasterAndDocking ?? KwMasterAndDocking.Undefined) | KwMasterAndDocking.KwMasterPiece;
							break;
						case SymbolId.ReducedAttributeKWDockingLeft:
							keTile.AttribValues.KwMasterAndDocking = (keTile.AttribValues.KwMasterAndDocking ?? KwMasterAndDocking.Undefined) | KwMasterAndDocking.KwDockingToLeft;
							break;
						case SymbolId.ReducedAttributeKWDockingRight:
							keTile.AttribValues.KwMasterAndDocking = (keTile.AttribValues.KwMasterAndDocking ?? KwMasterAndDocking.Undefined) | KwMasterAndDocking.KwDockingToRight;
							break;
						default:
							// Here continue has the same effect as break, because the switch is
							// the last statement of the loop.
							continue;
					}
				}
			}
		}

		private static List<KeTile.NeedleRangeMarkItem> GetRangeMarkRanges(IRowData row, int from, int to)
		{
			// skip attrib row, repeat row and search row
			if (row.IsAttributeRow() || row.IsRepeatRow() || row.IsSearchRow())
			{
				return null;
			}

			var hasRangeMarks = false;
			var startRangeMark = false;
			var currentStartIndex = from;
			var rangeMarks = row.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks);
			List<KeTile.NeedleRangeMarkItem> rangeMarkItemList = new List<KeTile.NeedleRangeMarkItem>();

			// This splits the needles into runs of equal non-zero marks. For marks [0, 2, 2, 3, 0]
			// over needles 0 to 4, it gives items 1 to 2 with mark 2 and 3 to 3 with mark 3. It
			// returns null when no needle carries a mark.
			var lastRangeMarkVal = rangeMarks[from];

			if (rangeMarks[from] != 0)
			{
				startRangeMark = true;
				currentStartIndex = from;
				lastRangeMarkVal = rangeMarks[from];
			}

			for (int i = from; i <= to; i++)
			{
				if (rangeMarks[i] != lastRangeMarkVal)
				{
					if (!startRangeMark)
					{
						startRangeMark = true;
						currentStartIndex = i;
						lastRangeMarkVal = rangeMarks[i];
					}
					else
					{
						var item = new KeTile.NeedleRangeMarkItem() { FromNeedle = currentStartIndex, ToNeedle = i - 1, RangeMark = lastRangeMarkVal };

						if (lastRangeMarkVal != 0)
						{
							rangeMarkItemList.Add(item);
						}

						// A change to another non-zero mark starts a new run at once. A change to
						// 0 closes the run.
						if (rangeMarks[i] != lastRangeMarkVal && rangeMarks[i] != 0)
						{
							lastRangeMarkVal = rangeMarks[i];
							currentStartIndex = i;
						}
						else
						{
							startRangeMark = false;
							lastRangeMarkVal = 0;
						}

						hasRangeMarks = true;
					}
				}
			}

			// A run still open at the end closes on the last needle of the range.
			if (startRangeMark)
			{
				var item = new KeTile.NeedleRangeMarkItem() { FromNeedle = currentStartIndex, ToNeedle = to, RangeMark = lastRangeMarkVal };

				if (lastRangeMarkVal != 0)
				{
					rangeMarkItemList.Add(item);
				}

				hasRangeMarks = true;
			}

			if (hasRangeMarks)
			{
				return rangeMarkItemList;
			}

			return null;
		}

		/// <summary>
		/// Gets Id of the Gauge by the passed SymbolId
		/// </summary>
		/// <param name="symId">The symbol id.</param>
		/// <returns>The gauge id, or 0 if the symbol id is no gauge symbol.</returns>
		private static int GetGaugeIdFromSymbolId(SymbolId symId)
		{
			// This returns 0 for symbols without a gauge, and MGId6 also returns 0. Callers skip
			// such values because they test for greater than 0. Several symbols map to the same
			// id.
			switch (symId)
			{
				case (SymbolId.ReducedAttributeMGId1): return 1;
				case (SymbolId.ReducedAttributeMGId2): return 2;
				case (SymbolId.ReducedAttributeMGId3): return 3;
				case (SymbolId.ReducedAttributeMGId4): return 4;
				case (SymbolId.ReducedAttributeMGId5): return 5;
				case (SymbolId.ReducedAttributeMGId6): return 0;
				case (SymbolId.ReducedAttributeMGId7): return 6;
				case (SymbolId.ReducedAttributeMGId8): return 7;
				case (SymbolId.ReducedAttributeMGId9): return 8;
				case (SymbolId.ReducedAttributeMGId10): return 9;
				case (SymbolId.ReducedAttributeMGId11): return 10;
				case (SymbolId.ReducedAttributeMGId12): return 11;
				case (SymbolId.ReducedAttributeMGId13): return 12;
				case (SymbolId.ReducedAttributeMGId14): return 13;
				case (SymbolId.ReducedAttributeMGId15): return 18;
				case (SymbolId.ReducedAttributeMGId16): return 17;
				case (SymbolId.ReducedAttributeMGId17): return 14;
				case (SymbolId.ReducedAttributeMGId18): return 15;
				case (SymbolId.ReducedAttributeMGId19): return 16;
				case (SymbolId.ReducedAttributeMGId20): return 32;
				case (SymbolId.ReducedAttributeMGId21): return 19;
				case (SymbolId.ReducedAttributeMGAccId1): return 18;
				case (SymbolId.ReducedAttributeMGAccId2): return 17;
				case (SymbolId.ReducedAttributeMGAccId3): return 14;
				case (SymbolId.ReducedAttributeMGAccId4): return 15;
				case (SymbolId.ReducedAttributeMGAccId5): return 16;
				case (SymbolId.ReducedAttributeMGAccId6): return 32;
				case (SymbolId.ReducedAttributeMGAccId7): return 19;
				case (SymbolId.ReducedAttributeMGMinId1): return 18;
				case (SymbolId.ReducedAttributeMGMinId2): return 17;
				case (SymbolId.ReducedAttributeMGMinId3): return 14;
				case (SymbolId.ReducedAttributeMGMinId4): return 15;
				case (SymbolId.ReducedAttributeMGMinId5): return 16;
				case (SymbolId.ReducedAttributeMGMinId6): return 32;
				case (SymbolId.ReducedAttributeMGMinId7): return 19;
				case (SymbolId.ReducedAttributeMGMinId8): return 37;
				case (SymbolId.ReducedAttributeMGMinBlocking1): return 38;
				case (SymbolId.ReducedAttributeMGMinBlocking2): return 39;
				case (SymbolId.ReducedAttributeMGMaxBlocking1): return 37;
				case (SymbolId.ReducedAttributeMGMaxBlocking2): return 38;
				case (SymbolId.ReducedAttributeMGMaxBlocking3): return 39;
				case (SymbolId.ReducedAttributeMGAccBlocking1): return 37;
				case (SymbolId.ReducedAttributeMGAccBlocking2): return 38;
				case (SymbolId.ReducedAttributeMGAccBlocking3): return 39;
				default: return 0;
			}
		}
	}
}
