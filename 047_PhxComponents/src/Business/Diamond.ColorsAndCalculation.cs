/*
 * Recolors a knitted diamond pattern and rebuilds the pattern rows from its diamond data. SetColor
 * reads current colors from SingleDiamondDataList and writes edits into
 * ChangedColorSingleDiamondDataList. It edits either one clicked cell part plus the parts that
 * share its edge, or every part in the clicked column whose color matches the clicked needle. It
 * then calls CalculateDiamond, as ResetColors also does. CalculateDiamond pauses the transaction,
 * sets the stepping factors, resizes StateData to the needed needles and rows, clears and
 * recreates the row data, and finally copies the data into the previous-state object that the next
 * call compares against. WriteJacAndCAToPatternElement writes Jac data and then fills or clears CA
 * on every row, depending on the color kind.
 */
using System.Diagnostics;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Diamond;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Business
{
	internal partial class Diamond : IDiamond
	{
		#region public

		#region IDiamond

		/// <summary>
		///  Handles all color changing operation on the diamond.
		///  Needs information about needle and row and what color variant should be used (needle, left, right).
		/// </summary>
		/// <param name="row"></param>
		/// <param name="needleIndex"></param>
		/// <param name="color"></param>
		public void SetColor(IRowData row, int needleIndex, Key16 color, bool isCompleteHeight)
		{
			// The null-conditional also covers a missing DiamondPatternElement, so any missing
			// piece ends the call without recalculation.
			if (DiamondPatternElement?.DiamondData is null || (row is null))
				return;

			// RowIndex is checked only against the upper bound, while needleIndex is checked on
			// both sides; out-of-range clicks change nothing and skip CalculateDiamond.
			if (row.RowIndex >= DiamondPatternElement.StateData.NrOfRows || needleIndex < 0 ||
				needleIndex >= DiamondPatternElement.StateData.NrOfNeedles)
			{
				return;
			}

			// Runs before any cell of the changed-color grid is read, since the lookups below
			// index that grid with coordinates derived from the click; a false result from
			// IdentifyDiamondData then ends the call with no edit.
			CheckChangedColorDiamondDataListSize();

			// 1. Ermittle die Diamand-Kategorie auf die geklickt wurde
			if (IdentifyDiamondData(DiamondPatternElement, row, needleIndex, out int needle, out int nrOfRow, out var diamondData) == false)
				return;

			// 2. Berehcne die eigentliche Nadel im Diamond bzw. welche automatisch geändert werden müssen
			var diamondpatternData = DiamondPatternElement.DiamondData.SingleDiamondDataList;
			// Colors are always compared against the search grid and written only into this grid.
			// GetSingleDiamond takes (nrOfRow, needle), and the bounds checks compare nrOfRow with
			// Width and needle with Height, so the first coordinate is the horizontal one.
			var diamondpatternDataToChange = DiamondPatternElement.DiamondData.ChangedColorSingleDiamondDataList;
			var dimensionSearch = diamondpatternData.GetSize();
			// Neighbour writes below are bounded by the change grid's size; the column branch
			// checks both sizes because it reads from both grids.
			var dimensionChange = diamondpatternDataToChange.GetSize();

			// 3. Fall: kompletten Diamond ändern
			if (!isCompleteHeight)
			{
				// The search item is only consulted by the fancy branches, to see whether the two
				// halves of a wide stitch currently share a color.
				var itemSingleSearch = diamondpatternData.GetSingleDiamond(nrOfRow, needle);
				var itemSingleChange = diamondpatternDataToChange.GetSingleDiamond(nrOfRow, needle);

				// The clicked part is always recolored here; the branches below only add the parts
				// of adjacent cells that meet it. Other categories, such as DiamondCenter, match
				// no branch and change just this part.
				itemSingleChange.SetColor(diamondData, color);

				#region One Cell with DiamondCategorie

				// Example: a left-lower click at cell (2,3) also recolors right-lower of (1,3),
				// right-upper of (1,2) and left-upper of (2,2); at needle 0 only (1,0) changes,
				// and at nrOfRow 0 only (2,2) changes.
				if (DiamondDataArray.DiamondLeftLower == diamondData)
				{
					// Left 
					if (0 <= nrOfRow - 1)
						diamondpatternDataToChange.GetSingleDiamond(nrOfRow - 1, needle).SetColor(DiamondDataArray.DiamondRightLower, color);
					// Down
					if (0 <= needle - 1)
					{
						// The diagonal cell needs both a left and a lower neighbour, so the column
						// bound is checked again inside the needle check.
						if (0 <= nrOfRow - 1)
							diamondpatternDataToChange.GetSingleDiamond(nrOfRow - 1, needle - 1)
								.SetColor(DiamondDataArray.DiamondRightUpper, color);

						// Only the needle bound is needed here because this cell lies in the
						// clicked column.
						diamondpatternDataToChange.GetSingleDiamond(nrOfRow, needle - 1)
							.SetColor(DiamondDataArray.DiamondLeftUpper, color);
					}
				}
				else if (DiamondDataArray.DiamondLeftUpper == diamondData)
				{
					// Left 
					if (0 <= nrOfRow - 1)
						diamondpatternDataToChange.GetSingleDiamond(nrOfRow - 1, needle).SetColor(DiamondDataArray.DiamondRightUpper, color);
					// Up
					if (needle + 1 < dimensionChange.Height)
					{
						// Mirror of the lower case: the upper neighbour exists only while needle +
						// 1 is below the change grid's Height.
						if (0 <= nrOfRow - 1)
							diamondpatternDataToChange.GetSingleDiamond(nrOfRow - 1, needle + 1).SetColor(DiamondDataArray.DiamondRightLower, color);

						diamondpatternDataToChange.GetSingleDiamond(nrOfRow, needle + 1).SetColor(DiamondDataArray.DiamondLeftLower, color);
					}
				}
				else if (DiamondDataArray.DiamondRightLower == diamondData)
				{
					// Right 
					if (nrOfRow + 1 < dimensionChange.Width)
						diamondpatternDataToChange.GetSingleDiamond(nrOfRow + 1, needle).SetColor(DiamondDataArray.DiamondLeftLower, color);
					// Down
					if (0 <= needle - 1)
					{
						// Right-hand neighbours exist only while nrOfRow + 1 is below the change
						// grid's Width.
						if (nrOfRow + 1 < dimensionChange.Width)
							diamondpatternDataToChange.GetSingleDiamond(nrOfRow + 1, needle - 1)
								.SetColor(DiamondDataArray.DiamondLeftUpper, color);

						diamondpatternDataToChange.GetSingleDiamond(nrOfRow, needle - 1)
							.SetColor(DiamondDataArray.DiamondRightUpper, color);
					}
				}
				else if (DiamondDataArray.DiamondRightUpper == diamondData)
				{
					// Right 
					if (nrOfRow + 1 < dimensionChange.Width)
						diamondpatternDataToChange.GetSingleDiamond(nrOfRow + 1, needle).SetColor(DiamondDataArray.DiamondLeftUpper, color);
					// up
					if (needle + 1 < dimensionChange.Height)
					{
						// Example: a right-upper click at (0,0) in a 2×2 grid also recolors
						// left-upper of (1,0), left-lower of (1,1) and right-lower of (0,1).
						if (nrOfRow + 1 < dimensionChange.Width)
							diamondpatternDataToChange.GetSingleDiamond(nrOfRow + 1, needle + 1)
								.SetColor(DiamondDataArray.DiamondLeftLower, color);

						diamondpatternDataToChange.GetSingleDiamond(nrOfRow, needle + 1)
							.SetColor(DiamondDataArray.DiamondRightLower, color);
					}
				}
				#endregion

				#region Fancy Wide STitches
				else if (DiamondDataArray.FancyLeftLowerFirst == diamondData && itemSingleSearch.ColorLeftLowerFirst.Key == itemSingleSearch.ColorLeftLowerSecond.Key)
				{
					// A fancy wide stitch has First and Second halves. When the search grid shows
					// both halves with the same key, clicking either half recolors the other too,
					// so they stay matched. If the keys differ, only the clicked half changes,
					// through the call above.
					itemSingleChange.SetColor(DiamondDataArray.FancyLeftLowerSecond, color);
				}
				else if (DiamondDataArray.FancyLeftLowerSecond == diamondData && itemSingleSearch.ColorLeftLowerFirst.Key == itemSingleSearch.ColorLeftLowerSecond.Key)
				{
					itemSingleChange.SetColor(DiamondDataArray.FancyLeftLowerFirst, color);
				}
				else if (DiamondDataArray.FancyLeftUpperFirst == diamondData && itemSingleSearch.ColorLeftUpperFirst.Key == itemSingleSearch.ColorLeftUpperSecond.Key)
				{
					itemSingleChange.SetColor(DiamondDataArray.FancyLeftUpperSecond, color);
				}
				else if (DiamondDataArray.FancyLeftUpperSecond == diamondData && itemSingleSearch.ColorLeftUpperFirst.Key == itemSingleSearch.ColorLeftUpperSecond.Key)
				{
					itemSingleChange.SetColor(DiamondDataArray.FancyLeftUpperFirst, color);
				}
				else if (DiamondDataArray.FancyRightLowerFirst == diamondData && itemSingleSearch.ColorRightLowerFirst.Key == itemSingleSearch.ColorRightLowerSecond.Key)
				{
					itemSingleChange.SetColor(DiamondDataArray.FancyRightLowerSecond, color);
				}
				else if (DiamondDataArray.FancyRightLowerSecond == diamondData && itemSingleSearch.ColorRightLowerFirst.Key == itemSingleSearch.ColorRightLowerSecond.Key)
				{
					itemSingleChange.SetColor(DiamondDataArray.FancyRightLowerFirst, color);
				}
				else if (DiamondDataArray.FancyRightUpperFirst == diamondData && itemSingleSearch.ColorRightUpperFirst.Key == itemSingleSearch.ColorRightUpperSecond.Key)
				{
					itemSingleChange.SetColor(DiamondDataArray.FancyRightUpperSecond, color);
				}
				else if (DiamondDataArray.FancyRightUpperSecond == diamondData && itemSingleSearch.ColorRightUpperFirst.Key == itemSingleSearch.ColorRightUpperSecond.Key)
				{
					itemSingleChange.SetColor(DiamondDataArray.FancyRightUpperFirst, color);
				}
				else if (DiamondDataArray.FancyCenterFirst == diamondData && itemSingleSearch.ColorCenterFirst.Key == itemSingleSearch.ColorCenterSecond.Key)
				{
					// The center, center-left and center-right pairs follow the same rule as the
					// corner pairs above.
					itemSingleChange.SetColor(DiamondDataArray.FancyCenterSecond, color);
				}
				else if (DiamondDataArray.FancyCenterSecond == diamondData && itemSingleSearch.ColorCenterFirst.Key == itemSingleSearch.ColorCenterSecond.Key)
				{
					itemSingleChange.SetColor(DiamondDataArray.FancyCenterFirst, color);
				}
				else if (DiamondDataArray.FancyCenterLeftFirst == diamondData && itemSingleSearch.ColorCenterLeftFirst.Key == itemSingleSearch.ColorCenterLeftSecond.Key)
				{
					itemSingleChange.SetColor(DiamondDataArray.FancyCenterLeftSecond, color);
				}
				else if (DiamondDataArray.FancyCenterLeftSecond == diamondData && itemSingleSearch.ColorCenterLeftFirst.Key == itemSingleSearch.ColorCenterLeftSecond.Key)
				{
					itemSingleChange.SetColor(DiamondDataArray.FancyCenterLeftFirst, color);
				}
				else if (DiamondDataArray.FancyCenterRightFirst == diamondData && itemSingleSearch.ColorCenterRightFirst.Key == itemSingleSearch.ColorCenterRightSecond.Key)
				{
					itemSingleChange.SetColor(DiamondDataArray.FancyCenterRightSecond, color);
				}
				else if (DiamondDataArray.FancyCenterRightSecond == diamondData && itemSingleSearch.ColorCenterRightFirst.Key == itemSingleSearch.ColorCenterRightSecond.Key)
				{
					itemSingleChange.SetColor(DiamondDataArray.FancyCenterRightFirst, color);
				}
				#endregion

			}
			// 4. Fall: einzelne Spalte des Diamonds ändern und die Fancy-Strick Spalte komplett ändern
			else
			{
				// Whole-height case: the front color index currently stored at the clicked needle
				// is the key that decides which parts get recolored.
				var rowNeedles = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
				rowNeedles.TryGetInternalBuffer(out Key16[] colorIndexArray);

				// The buffer is indexed by the pattern needle index validated at the top, not by
				// the cell coordinate. Example: with clicked key 5, a cell whose left-down is 5
				// and left-up is 7 gets only its left-lower part recolored.
				var clickedNeedleColor = colorIndexArray[needleIndex];

				// Walks every vertical cell i of the clicked column, limited to cells present in
				// both grids.
				int diamondHeight = dimensionSearch.Height;
				int diamondChangeHeight = dimensionChange.Height;
				for (int i = 0; i < diamondHeight; i++)
				{
					if (i < diamondChangeHeight)
					{
						// This column check does not depend on i. When it fails, no cell changes,
						// but CalculateDiamond still runs.
						if (nrOfRow >= dimensionSearch.Width || nrOfRow >= dimensionChange.Width)
							continue;
						var searchItem = diamondpatternData.GetSingleDiamond(nrOfRow, i);
						var changeItem = diamondpatternDataToChange.GetSingleDiamond(nrOfRow, i);

						// Any left category scans the left pair of this cell and the right pair of
						// the cell to its left, the two sides of their shared edge.
						if (DiamondDataArray.DiamondLeftLower == diamondData || DiamondDataArray.DiamondLeftUpper == diamondData)
						{
							if (searchItem.ColorLeftDown.Key == clickedNeedleColor.Key)
								changeItem.SetColor(DiamondDataArray.DiamondLeftLower, color);

							if (searchItem.ColorLeftUp.Key == clickedNeedleColor.Key)
								changeItem.SetColor(DiamondDataArray.DiamondLeftUpper, color);

							// At nrOfRow 0 there is no left neighbour, so only this cell's left
							// pair is checked.
							if (0 <= nrOfRow - 1)
							{
								var searchItem2 = diamondpatternData.GetSingleDiamond(nrOfRow - 1, i);
								var changeItem2 = diamondpatternDataToChange.GetSingleDiamond(nrOfRow - 1, i);

								if (searchItem2.ColorRightDown.Key == clickedNeedleColor.Key)
									changeItem2.SetColor(DiamondDataArray.DiamondRightLower, color);

								if (searchItem2.ColorRightUp.Key == clickedNeedleColor.Key)
									changeItem2.SetColor(DiamondDataArray.DiamondRightUpper, color);
							}
						}
						else if (DiamondDataArray.DiamondRightLower == diamondData || DiamondDataArray.DiamondRightUpper == diamondData)
						{
							// Mirror of the left case: this cell's right pair and the left pair of
							// the cell to the right, guarded against both grid widths.
							if (searchItem.ColorRightDown.Key == clickedNeedleColor.Key)
								changeItem.SetColor(DiamondDataArray.DiamondRightLower, color);

							if (searchItem.ColorRightUp.Key == clickedNeedleColor.Key)
								changeItem.SetColor(DiamondDataArray.DiamondRightUpper, color);

							if (nrOfRow + 1 < dimensionSearch.Width && nrOfRow + 1 < dimensionChange.Width)
							{
								var searchItem2 = diamondpatternData.GetSingleDiamond(nrOfRow + 1, i);
								var changeItem2 = diamondpatternDataToChange.GetSingleDiamond(nrOfRow + 1, i);

								if (searchItem2.ColorLeftDown.Key == clickedNeedleColor.Key)
									changeItem2.SetColor(DiamondDataArray.DiamondLeftLower, color);

								if (searchItem2.ColorLeftUp.Key == clickedNeedleColor.Key)
									changeItem2.SetColor(DiamondDataArray.DiamondLeftUpper, color);
							}
						}
						else if (DiamondDataArray.DiamondCenter == diamondData)
						{
							// A center click only affects the center part of each cell in the
							// column; no neighbour shares it.
							if (searchItem.ColorCenter.Key == clickedNeedleColor.Key)
								changeItem.SetColor(DiamondDataArray.DiamondCenter, color);
						}
						else if (DiamondDataArray.FancyCenterFirst == diamondData || DiamondDataArray.FancyCenterSecond == diamondData || DiamondDataArray.FancyLeftUpperFirst == diamondData || DiamondDataArray.FancyLeftUpperSecond == diamondData || DiamondDataArray.FancyLeftLowerFirst == diamondData || DiamondDataArray.FancyLeftLowerSecond == diamondData || DiamondDataArray.FancyCenterLeftFirst == diamondData || DiamondDataArray.FancyCenterLeftSecond == diamondData || DiamondDataArray.FancyRightUpperFirst == diamondData || DiamondDataArray.FancyRightUpperSecond == diamondData || DiamondDataArray.FancyRightLowerFirst == diamondData || DiamondDataArray.FancyRightLowerSecond == diamondData || DiamondDataArray.FancyCenterRightFirst == diamondData || DiamondDataArray.FancyCenterRightSecond == diamondData)
						{
							// The flags choose which sides to scan: center categories set both,
							// the left-side and center-left categories set only the left flag, and
							// the right-side categories only the right flag. The center pair is
							// checked in every fancy case.
							bool isLeftPart = false, isRightPart = false;
							if (DiamondDataArray.FancyCenterFirst == diamondData || DiamondDataArray.FancyCenterSecond == diamondData)
							{
								isLeftPart = true;
								isRightPart = true;
							}
							else if (DiamondDataArray.FancyCenterLeftFirst == diamondData || DiamondDataArray.FancyCenterLeftSecond == diamondData || DiamondDataArray.FancyLeftLowerFirst == diamondData || DiamondDataArray.FancyLeftLowerSecond == diamondData || DiamondDataArray.FancyLeftUpperFirst == diamondData || DiamondDataArray.FancyLeftUpperSecond == diamondData)
								isLeftPart = true;
							else if (DiamondDataArray.FancyCenterRightFirst == diamondData || DiamondDataArray.FancyCenterRightSecond == diamondData || DiamondDataArray.FancyRightLowerFirst == diamondData || DiamondDataArray.FancyRightLowerSecond == diamondData || DiamondDataArray.FancyRightUpperFirst == diamondData || DiamondDataArray.FancyRightUpperSecond == diamondData)
								isRightPart = true;

							// Center
							if (searchItem.ColorCenterFirst.Key == clickedNeedleColor.Key)
								changeItem.SetColor(DiamondDataArray.FancyCenterFirst, color);
							if (searchItem.ColorCenterSecond.Key == clickedNeedleColor.Key)
								changeItem.SetColor(DiamondDataArray.FancyCenterSecond, color);

							// For a left-side click, the right-side halves keep their color even
							// when they match the key.
							if (isLeftPart)
							{
								if (searchItem.ColorLeftLowerFirst.Key == clickedNeedleColor.Key)
									changeItem.SetColor(DiamondDataArray.FancyLeftLowerFirst, color);
								if (searchItem.ColorLeftLowerSecond.Key == clickedNeedleColor.Key)
									changeItem.SetColor(DiamondDataArray.FancyLeftLowerSecond, color);
								if (searchItem.ColorLeftUpperFirst.Key == clickedNeedleColor.Key)
									changeItem.SetColor(DiamondDataArray.FancyLeftUpperFirst, color);
								if (searchItem.ColorLeftUpperSecond.Key == clickedNeedleColor.Key)
									changeItem.SetColor(DiamondDataArray.FancyLeftUpperSecond, color);

								if (searchItem.ColorCenterLeftFirst.Key == clickedNeedleColor.Key)
									changeItem.SetColor(DiamondDataArray.FancyCenterLeftFirst, color);
								if (searchItem.ColorCenterLeftSecond.Key == clickedNeedleColor.Key)
									changeItem.SetColor(DiamondDataArray.FancyCenterLeftSecond, color);
							}

							if (isRightPart)
							{
								if (searchItem.ColorRightLowerFirst.Key == clickedNeedleColor.Key)
									changeItem.SetColor(DiamondDataArray.FancyRightLowerFirst, color);
								if (searchItem.ColorRightLowerSecond.Key == clickedNeedleColor.Key)
									changeItem.SetColor(DiamondDataArray.FancyRightLowerSecond, color);
								if (searchItem.ColorRightUpperFirst.Key == clickedNeedleColor.Key)
									changeItem.SetColor(DiamondDataArray.FancyRightUpperFirst, color);
								if (searchItem.ColorRightUpperSecond.Key == clickedNeedleColor.Key)
									changeItem.SetColor(DiamondDataArray.FancyRightUpperSecond, color);

								if (searchItem.ColorCenterRightFirst.Key == clickedNeedleColor.Key)
									changeItem.SetColor(DiamondDataArray.FancyCenterRightFirst, color);
								if (searchItem.ColorCenterRightSecond.Key == clickedNeedleColor.Key)
									changeItem.SetColor(DiamondDataArray.FancyCenterRightSecond, color);
							}
						}
					}
				}
			}

			// Passes isInitCall false, so prevBaseColors is not overwritten unless the color kind
			// changed.
			CalculateDiamond(DiamondPatternElement, false);
		}

		/// <summary>
		/// Resets every color to the default color of the current element
		/// </summary>
		public void ResetColors()
		{
			if (DiamondPatternElement?.DiamondData is null)
				return;

			// Only the changed-color grid is reinitialised; the search grid keeps its colors until
			// CalculateDiamond rebuilds from it.
			DiamondPatternElement.DiamondData.ChangedColorSingleDiamondDataList.SingleDiamondDatas.ForEach(singleDiamondData =>
			{
				singleDiamondData.Init();
			});

			CalculateDiamond(DiamondPatternElement, false);
		}

		/// <summary>
		/// Calculates ja and ca from the pattern element.
		/// </summary>
		/// <param name="diamondPatternElement"></param>
		public void WriteJacAndCAToPatternElement(IPatternElementData diamondPatternElement)
		{
			if (diamondPatternElement?.DiamondData is null)
				return;

			// Jac data is written for every color kind; the CA handling below depends on
			// DiamondColorValue.
			WriteJacToPatternElement(diamondPatternElement);

			// Any color kind other than YarnCarrierColors clears CA on every row and stops here,
			// so WriteJacDataToCa is skipped.
			if (DiamondColorKind.YarnCarrierColors != diamondPatternElement.DiamondData.DiamondColorValue)
			{
				foreach (var row in diamondPatternElement.StateData.Rows)
				{
					row.Set(ControlDataKind.CA, null);
				}

				return;
			}

			// Created on first use and kept in the field for later calls.
			diamondDataUtils ??= new DiamondDataUtils();

			var ca = diamondDataUtils.GetCaData(diamondPatternElement);

			// A null CA result also clears CA on every row and skips WriteJacDataToCa.
			if (ca is null)
			{
				foreach (var row in diamondPatternElement.StateData.Rows)
				{
					row.Set(ControlDataKind.CA, null);
				}

				return;
			}

			foreach (var row in diamondPatternElement.StateData.Rows)
			{
				// Every row gets the same CA key; the writable copy is stored back with Set, so
				// each row's other CA content is taken from that row.
				var writable = row.GetOrDefault<IControlDataCA>(ControlDataKind.CA).GetWriteable();
				writable.SetKey(ca.Key);

				row.Set(ControlDataKind.CA, writable);
			}

			// Only reached after every row has the CA key.
			WriteJacDataToCa(diamondPatternElement, ca);
		}

		/// <summary>
		/// Berechnet die Pattern-Daten, im Falle einer neuen Berechnung der Break-Berechnung wird mit isInit true eine Initialisierung erzwungen
		/// </summary>
		/// <param name="diamondPatternElement"></param>
		/// <param name="isInitCall"></param>
		public void CalculateDiamond(IPatternElementData diamondPatternElement, bool isInitCall = false)
		{
			if (diamondPatternElement?.DiamondData is null)
				return;

			// Non-positive repeat counts end the call before the transaction is paused, so no
			// resume is needed.
			if (diamondPatternElement.DiamondData.RepeatCountHorizontal <= 0 ||
				diamondPatternElement.DiamondData.RepeatCountVertical <= 0)
			{
				return;
			}

			var timer = Stopwatch.StartNew();

			// No transaction needed
			var suspended = TransactionManagerInstance.PauseTransaction();

			#region Setting up outer variables

			// The 1×1 helper element is created once and kept in the field across calls.
			if (patternElementAdditional is null)
			{
				patternElementAdditional = DependencyInjectionFactory.GetInstance<IPatternElementData>();
				patternElementAdditional.CreatePatternElement(1, 1);
			}

			#endregion

			#region Ermittlung der Anzahl von Nadeln und Reihen eines einzelnen Diamonds

			// Only a switch away from YarnCarrierColors, compared with the data stored at the end
			// of the last call, restores prevBaseColors into the current data; drawDiamond stays
			// false during that write.
			if (prevPatternElementDiamondData?.DiamondData != null && diamondPatternElement.DiamondData.DiamondColorValue != prevPatternElementDiamondData?.DiamondData.DiamondColorValue)
			{
				if (DiamondColorKind.YarnCarrierColors == prevPatternElementDiamondData?.DiamondData.DiamondColorValue)
				{
					drawDiamond = false;
					prevBaseColors.SetColorToIDiamondData(diamondPatternElement.DiamondData);
					drawDiamond = true;
				}
			}

			// Bestimmung des Multiplikationsfaktors für den kompletten Diamond
			switch (diamondPatternElement.DiamondData.DiamondSteppingValue)
			{
				// The stepping factors are set in fields before CheckAndAdjustDiamondDataList and
				// GetNeededWidthAndHeight run.
				case DiamondSteppingKind.Kind1_1:
					theStepWidth = 1;
					theStepHeight = 1;
					break;
				case DiamondSteppingKind.Kind1_2:
					theStepWidth = 1;
					theStepHeight = 2;
					break;
				default:
					// Every stepping kind other than Kind1_1 and Kind1_2 uses the user-defined
					// horizontal and vertical values.
					theStepWidth = diamondPatternElement.DiamondData.UserDefinedSteppingHorizontal;
					theStepHeight = diamondPatternElement.DiamondData.UserDefinedSteppingVertical;
					break;
			}

			CheckAndAdjustDiamondDataList(diamondPatternElement.DiamondData);

			// Diamond Grundmuster aus Datenstruktur holen
			var baseColors = diamondPatternElement.DiamondData.SingleDiamondDataList.GetSingleDiamond(0, 0);

			// Dupliziere Diamonds
			var backupBaseColors = diamondPatternElement.DiamondData.SingleDiamondDataList.CreateSingleDiamondData();
			// Cell (0,0) is copied before UpdateDiamondDataList runs; for yarn-carrier colors the
			// copy is written back into the diamond data near the end.
			baseColors.CopyTo(backupBaseColors);

			UpdateDiamondDataList(diamondPatternElement.DiamondData.SingleDiamondDataList,
				diamondPatternElement.DiamondData.ChangedColorSingleDiamondDataList);

			var currentNrOfRows = diamondPatternElement.StateData.NrOfRows;
			var currentNrOfNeedles = diamondPatternElement.StateData.NrOfNeedles;

			// wenn ich keinen Diamond bekomme, dann ist nichts zu tun
			if (GetNeededWidthAndHeight(diamondPatternElement.DiamondData, out repeatHeightInStitches,
				out int neededNeedlesCount, out int neededRowsCount) == false)
			{
				// Every exit after the pause has to resume the transaction, but only when this
				// call actually paused it.
				if (suspended)
					TransactionManagerInstance.ResumeTransaction();

				return;
			}

			// Shrinking removes from the end. Example: with 10 needles and 6 needed, delta is 4
			// and RemoveNeedles(6, 4) drops indices 6 to 9.
			if (neededNeedlesCount < currentNrOfNeedles)
			{
				var delta = currentNrOfNeedles - neededNeedlesCount;
				diamondPatternElement.StateData.RemoveNeedles(currentNrOfNeedles - delta, delta);
			}

			if (neededRowsCount < currentNrOfRows)
			{
				var delta = currentNrOfRows - neededRowsCount;
				diamondPatternElement.StateData.RemoveRows(currentNrOfRows - delta, delta);
			}

			// Growing inserts after the last existing index. Example: with 10 needles and 14
			// needed, four needles go in at index 9. For each axis only one of removal or
			// insertion can run.
			if (neededNeedlesCount > currentNrOfNeedles)
			{
				var delta = neededNeedlesCount - currentNrOfNeedles;
				diamondPatternElement.StateData.InsertNeedles(currentNrOfNeedles - 1, delta, true, false);
			}

			if (neededRowsCount > currentNrOfRows)
			{
				var delta = neededRowsCount - currentNrOfRows;
				diamondPatternElement.StateData.InsertRows(currentNrOfRows - 1, delta, true, false, true);
			}

			#endregion

			// Runs after StateData has its final needle and row counts, before the rows are
			// cleared and rebuilt.
			UpdateDiamondArraySize(diamondPatternElement);

			// Note: do just once or better do it very often, see Calculation
			ClearRowData(diamondPatternElement);

			// Note: Berechne Colors - known from above
			CreateDiamond(diamondPatternElement, diamondPatternElement.DiamondData.SingleDiamondDataList);

			// Update transaction When we modified the diamond
			diamondPatternElement.StateData.UpdateTransactionClient();

			// Note: Nochmalige Berechnung - Workaround - Bitteohne kopieren 
			if (DiamondPatternElement?.DiamondData != null && DiamondColorKind.YarnCarrierColors == diamondPatternElement.DiamondData.DiamondColorValue)
			{
				// Note: If setting up is ok and we set the color of a diamond the prev is needed. Because the change info is stored in prev.		
				if (prevPatternElementDiamondData?.DiamondData != null && diamondPatternElement.DiamondData.DiamondColorValue != prevPatternElementDiamondData?.DiamondData.DiamondColorValue || isInitCall)
				{
					// Because && binds tighter than ||, an init call alone is enough to refresh
					// prevBaseColors; otherwise it is refreshed only when the color kind has just
					// changed.
					prevBaseColors.SetColor(diamondPatternElement.DiamondData);
				}

				drawDiamond = false;
				// Writes back the cell (0,0) colors that were saved before UpdateDiamondDataList.
				backupBaseColors.SetColorToIDiamondData(diamondPatternElement.DiamondData);

				// The center fancy pair takes the right-down keys when the flag is set and the
				// left-down keys otherwise.
				if (DiamondPatternElement.DiamondData.UseRightSideFancyStitchesColor)
				{
					DiamondPatternElement.DiamondData.CenterFancyStitchFirstColorKey =
						DiamondPatternElement.DiamondData.RightDownFancyStitchFirstColorKey;
					DiamondPatternElement.DiamondData.CenterFancyStitchSecondColorKey =
						DiamondPatternElement.DiamondData.RightDownFancyStitchSecondColorKey;
				}
				else
				{
					DiamondPatternElement.DiamondData.CenterFancyStitchFirstColorKey =
						DiamondPatternElement.DiamondData.LeftDownFancyStitchFirstColorKey;
					DiamondPatternElement.DiamondData.CenterFancyStitchSecondColorKey =
						DiamondPatternElement.DiamondData.LeftDownFancyStitchSecondColorKey;
				}

				drawDiamond = true;
			}

			// Note: Speichere letzten Zustand, damit überprüft werden kann ob der Diamond angepasst werden muss
			var prevDiamondData = prevPatternElementDiamondData?.DiamondData;
			// The copy is what the color-kind comparisons at the start of the next call read;
			// without a previous-state object nothing is stored.
			if (prevDiamondData != null)
				diamondPatternElement.DiamondData.CopyTo(prevDiamondData);

			// Resumes only a transaction this call paused, matching the early exit above.
			if (suspended)
				TransactionManagerInstance.ResumeTransaction();

			timer.Stop();
		}

		#endregion
		#endregion
	}
}
