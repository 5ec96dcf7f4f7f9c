/*
 * Builds a new knitting-element module from the rectangle of needles, rows and columns selected in
 * a pattern state. Create finds the rectangle's bounds with CheckAndGetSelectedRectangle and
 * creates an empty module of that size. It copies needle data and control data row by row, copies
 * KW column layers, and renumbers visual rows. It then determines design symbols, runs the expand
 * process, names and checks the module, and only after all that adds it to the module collection.
 * The helpers share no state beyond the read-only kind lists held in fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Translation;

namespace Phx.Components.Technic
{
	/// <summary>
	/// Some methods to create KE module out of a selection of needles/ slots in designsheet
	/// </summary>
	internal class KeFromSelection : IKeFromSelection
	{
		/// <summary>
		/// Needle data kinds copied as whole rows by CopyNeedles when a source row is fully
		/// selected; partly selected rows go through CopyNeedleDataFromSelection, which also copies
		/// KE keys, offsets and symbol ids.
		/// </summary>
		private readonly NeedleDataKind[] needleDataKindsToCopy = new NeedleDataKind[]
		{
				NeedleDataKind.NeedleActionFront,
				NeedleDataKind.NeedleActionRear,
				NeedleDataKind.ColorIndexFront,
				NeedleDataKind.ColorIndexRear,
				NeedleDataKind.StitchLengthIndexFront,
				NeedleDataKind.StitchLengthIndexRear,
				NeedleDataKind.SystemModificationFront,
				NeedleDataKind.SystemModificationRear,
		};

		/// <summary>
		/// Control data kinds copied for every row of a non-KW source, on top of the selected or
		/// handled kinds that CopyControlData unions with this list.
		/// </summary>
		private readonly ControlDataKind[] alwaysCopiedControlData = new ControlDataKind[]
		{
				ControlDataKind.RackingRearValue,
				// other version: ControlDataKind.ConversionOut,
				// other version: ControlDataKind.ConversionIn,
				// other version: ControlDataKind.SpeedColor,
				// other version: ControlDataKind.SpeedFeeder,
				// other version: ControlDataKind.PartialKnit,
				// other version: ControlDataKind.DeviationFeederBalance,
				// other version: ControlDataKind.TensionIn,
				// other version: ControlDataKind.TensionOut,
				// other version: ControlDataKind.RepeatRow,
		};

		/// <summary>
		/// KW counterpart of alwaysCopiedControlData, which also carries the KW layer so
		/// CopyControlData can merge it into L0L1 where needed.
		/// </summary>
		private readonly ControlDataKind[] alwaysCopiedControlDataKw = new ControlDataKind[]
		{
				ControlDataKind.RackingRearValue,
				ControlDataKind.KwLayer,
				// other version: ControlDataKind.SensingKwLayerKw,
				// other version: ControlDataKind.Message,
				// other version: ControlDataKind.MessageKw
		};

		/// <summary>
		/// Returns null with stateOfCreation set to ErrorWrongSourceStateKind for a null state or a
		/// single-pattern state with no pattern. It also returns null, with stateOfCreation left at
		/// Succeed, when nothing is selected or CreateModule yields null. handledControlData
		/// supplies the control data kinds copied for fully selected rows and must be non-null when
		/// such a row lies inside the area, since Union throws on a null source.
		/// </summary>
		public IModuleData Create(IStateDataBase sourceState, ControlDataKind[] handledControlData, out StateOfCreation stateOfCreation)
		{
			if (sourceState == null)
			{
				stateOfCreation = StateOfCreation.ErrorWrongSourceStateKind;
				return null;
			}

			// States that are not single-pattern states keep AllNeedles technology.
			KnittingTechnology sourceTechnic = KnittingTechnology.AllNeedles;
			// Only single-pattern states can have a pattern to read the knitting technology from;
			// GetSinglePattern returns null for any other state type.
			if (sourceState is ISinglePatternStateDataBase)
			{
				var pattern = GetSinglePattern(sourceState);
				if (pattern == null)
				{
					stateOfCreation = StateOfCreation.ErrorWrongSourceStateKind;
					return null;
				}

				sourceTechnic = pattern.KnittingTechnology;
			}

			// Also sets stateOfCreation to Succeed, so callers tell an empty selection apart only
			// by the null result.
			var selectedArea = CheckAndGetSelectedRectangle(sourceState, out stateOfCreation);
			if (selectedArea == null)
				return null;

			// The tuple's firstNeedle and lastNeedle items carry the row range, and firstColumn
			// and lastColumn carry the needle range.
			var firstSelectedRow = selectedArea.Value.firstNeedle;
			var lastSelectedRow = selectedArea.Value.lastNeedle;
			var firstSelectedNeedle = selectedArea.Value.firstColumn;
			var lastSelectedNeedle = selectedArea.Value.lastColumn;

			// Both bounds are inclusive, so rows 3 to 5 give 3 rows.
			var nrOfRows = lastSelectedRow - firstSelectedRow + 1;
			var nrOfNeedles = lastSelectedNeedle - firstSelectedNeedle + 1;

			var moduleCollection = sourceState.PatternProject.ModuleCollection;
			var moduleArrangement = sourceState.PatternProject.ModuleArrangementCollection;

			if (nrOfRows > 0 && nrOfNeedles > 0)
			{
				// Create a new undefined module
				var moduleData = moduleCollection.CreateModule(ModuleTypes.Undefined);
				if (moduleData != null)
				{
					if (sourceState.IsStateKw)
					{
						// L1 is used only when the selected rows contain L1 and no L0; rows with
						// both layers, with only L0, or with neither give an L0 module.
						KwLayer lKwLayerToSet = (selectedArea.Value.hasKwLayer1 && !selectedArea.Value.hasKwLayer0) ? KwLayer.L1 : KwLayer.L0;
						moduleData.Create(Guid.NewGuid(), nrOfRows, nrOfNeedles, lKwLayerToSet);
					}
					else
					{
						// Non-KW modules take the source pattern's technology, or AllNeedles for
						// states that are not single-pattern states.
						moduleData.Create(Guid.NewGuid(), nrOfRows, nrOfNeedles, sourceTechnic);
					}

					var newModule = moduleData;

					// Copy all selected Data from SourceRows to new Rows
					for (int srcRow = firstSelectedRow; srcRow <= lastSelectedRow; srcRow++)
					{
						// Target rows are indexed from 0, so source row firstSelectedRow maps to
						// target row 0.
						var targetRow = newModule.StateData.Rows[srcRow - firstSelectedRow];

						if (sourceState.Rows[srcRow].IsRowSelected)
						{
							// A fully selected row forces the column range to the full width in
							// CheckAndGetSelectedRectangle, so copying from needle 0 lines up with
							// the target row.
							sourceState.Rows[srcRow].CopyNeedles(0, targetRow.State.NrOfNeedles, false, needleDataKindsToCopy, targetRow);
						}
						else
						{
							// Partly selected rows copy only selected needles, starting at the
							// rectangle's left edge, and include KE keys, offsets and symbol ids.
							CopyNeedleDataFromSelection(firstSelectedNeedle, sourceState.Rows[srcRow], targetRow, true);
						}

						// Runs for every row in the range, including rows with no selected needle,
						// so always-copied kinds such as rear racking still reach the module.
						CopyControlData(sourceState.Rows[srcRow], targetRow, ref handledControlData);
					}

					// KW-KeDesign columns are never handled with the other control data 
					// (Because one source column can be copied in a two columns module
					if (sourceState.IsStateKw)
					{
						// Each source column inside the needle range maps to the next target
						// column, and copying stops once the module's width is reached.
						CopyKwColumnData(sourceState, firstSelectedNeedle, lastSelectedNeedle, newModule);
					}

					// 848 / Visual row not fill (order of instruction)
					int newVisualRow = 1;
					// Visual rows are renumbered from 1 and rise only where consecutive source
					// rows differ; source visual numbers 5, 5, 7, 8 become 1, 1, 2, 3.
					newModule.StateData.Rows[0].VisualRowNumber = newVisualRow;
					for (var srcRow = firstSelectedRow + 1; srcRow <= lastSelectedRow; srcRow++)
					{
						if (sourceState.Rows[srcRow].VisualRowNumber == sourceState.Rows[srcRow - 1].VisualRowNumber)
						{
							newModule.StateData.Rows[srcRow - firstSelectedRow].VisualRowNumber = newVisualRow;
						}
						else
						{
							newModule.StateData.Rows[srcRow - firstSelectedRow].VisualRowNumber = ++newVisualRow;
						}
					}

					// Determine DesignSymbols for Design-Rows
					var business = DependencyInjectionFactory.GetInstance<IDetermineDesignSymbols>();
					// Must run after the visual rows are numbered, since the KW layer step below
					// groups rows by visual row number.
					business.Module = newModule;
					business.Determine(false, true);

					// Needs the design rows that Determine has just created.
					SetKwLageControlColumnToDesignRows(sourceState, business);

					var process = DependencyInjectionFactory.GetInstance<IProcessUnitExpandKa>();
					process.StateDataBase = newModule.StateData;
					process.ModuleCollection = moduleCollection;
					process.ModuleArrangementCollection = moduleArrangement;
					// The module is not yet in the collection while this process runs on its state
					// data.
					process.Start(); //ExpandKa and ExpandKe and Check

					// Names the module, clears KE keys and offsets from its rows and checks it
					// before it is added to the collection.
					CompleteAndCheckKe(ref newModule, moduleCollection);

					moduleCollection.AddModule(newModule);

					return newModule;
				}
			}

			return null;
		}

		/// <summary>
		/// For KW states, gives each design row the KW layer of a non-design row sharing its visual
		/// row, choosing a knit row first. When that row's layer is unset or default, the KW layer
		/// entry is removed from the design row instead of copied. Non-KW states are left
		/// unchanged.
		/// </summary>
		private static void SetKwLageControlColumnToDesignRows(IStateDataBase sourceState, IDetermineDesignSymbols businessDetermineDesignSymbols)
		{
			if (sourceState.IsStateKw)
			{
				foreach (var designRow in businessDetermineDesignSymbols.Module.StateData.DesignRows)
				{
					// 848
					var rows = businessDetermineDesignSymbols.Module.StateData.GetRowsOfVisualRow(designRow.VisualRowNumber).ToList();

					// Falls back to any non-design row when no knit row shares the visual row.
					var knitRow = rows.FirstOrDefault(r => r.IsDesignRow == false && r.IsKnitRow == true);
					knitRow = knitRow ?? rows.FirstOrDefault(r => r.IsDesignRow == false);
					// The first design row of the visual row receives the value, which may be a
					// different row than the one being iterated.
					var designRowForCopy = rows.FirstOrDefault(r => r.IsDesignRow == true);

					if (knitRow != null && designRowForCopy != null)
					{
						var dataKwLageTarget = designRowForCopy.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).GetWriteable();
						var dataKwLageSource = knitRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer);

						if (!dataKwLageSource.KnittingLayer.HasValue || knitRow.IsDefault(ControlDataKind.KwLayer))
						{
							designRowForCopy.Remove(ControlDataKind.KwLayer);
							continue;
						}

						dataKwLageTarget.SetKnittingLayer(dataKwLageSource.KnittingLayer.Value);
						designRowForCopy.Set(ControlDataKind.KwLayer, dataKwLageTarget);
					}
				}
			}
		}

		/// <summary>
		/// The rectangle is the bounding box of all selection forms: selected rows, selected
		/// needles, rows with selected control data and selected columns. A selected row spans the
		/// full needle width, and a selected column spans all rows. Control data selection widens
		/// only the row range, so it yields a rectangle only together with some needle, row or
		/// column selection. Returns null when any bound stays -1.
		/// </summary>
		private (int firstNeedle, int lastNeedle, int firstColumn, int lastColumn, bool hasKwLayer0, bool hasKwLayer1)? CheckAndGetSelectedRectangle(IStateDataBase sourceState, out StateOfCreation stateOfCreation)
		{
			var firstRow = -1;
			var lastRow = -1;
			var firstColumn = -1;
			var lastColumn = -1;
			var hasKwLayer0 = false;
			var hasKwLayer1 = false;

			// Determine RectangleSelection
			for (var row = 0; row < sourceState.Rows.Count; row++)
			{
				// A fully selected row sets the column range to the whole width outright, which
				// the later min/max updates cannot narrow.
				if (sourceState.Rows[row].IsRowSelected)
				{
					if (firstRow > row || firstRow == -1) { firstRow = row; }
					if (lastRow < row) { lastRow = row; }

					firstColumn = 0;
					lastColumn = sourceState.NrOfNeedles - 1;
				}
				else if (!sourceState.Rows[row].IsDefault(NeedleDataKind.Selection))
				{
					// Only rows whose selection data differs from the default are scanned needle
					// by needle.
					sourceState.Rows[row].GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).TryGetInternalBuffer(out var selections);
					sourceState.Rows[row].GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out var symbols);
					var haveSelectedNeedle = false;

					// Scan order does not matter here, since only the minimum and maximum selected
					// needle are kept.
					for (var needle = sourceState.NrOfNeedles - 1; needle >= 0; needle--)
					{
						if ((selections[needle] & SelectionKind.Selection) == SelectionKind.Selection)
						{
							haveSelectedNeedle = true;
							if (firstColumn > needle || firstColumn == -1) { firstColumn = needle; }
							if (lastColumn < needle) { lastColumn = needle; }
						}
					}

					// A row counts toward the row range only when at least one of its needles is
					// selected.
					if (haveSelectedNeedle)
					{
						if (firstRow > row || firstRow == -1) { firstRow = row; }
						if (lastRow < row) { lastRow = row; }
					}

				}
				else if (sourceState.Rows[row].GetSelectedControlData(SelectionKind.Selection).Count > 0)
				{
					if (firstRow > row || firstRow == -1) { firstRow = row; }
					if (lastRow < row) { lastRow = row; }
				}
			}

			for (var column = 0; column < sourceState.Columns.Count; column++)
			{
				if (sourceState.Columns[column].IsColumnSelected)
				{
					// A selected column stretches the row range to all rows, whatever the row loop
					// found.
					firstRow = 0;
					lastRow = sourceState.NrOfRows - 1;

					if (firstColumn > column || firstColumn == -1) { firstColumn = column; }
					if (lastColumn < column) { lastColumn = column; }
				}
			}

			stateOfCreation = StateOfCreation.Succeed;

			if (-1 != firstRow && lastRow != -1)
			{
				for (var row = firstRow; row <= lastRow; row++)
				{
					// Rows without a KW layer value yield the default KwLayer value.
					var kwLayer = sourceState.Rows[row].GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer.GetValueOrDefault();

					if (kwLayer == KwLayer.L0) hasKwLayer0 = true;
					else if (kwLayer == KwLayer.L1) hasKwLayer1 = true;
					else if (kwLayer == KwLayer.L0L1) { hasKwLayer0 = true; hasKwLayer1 = true; }

					// Stops scanning once both layers have been seen, since the flags can no
					// longer change.
					if (hasKwLayer0 && hasKwLayer1) { break; }
				}
			}

			if (-1 == firstRow || lastRow == -1 || firstColumn == -1 || lastColumn == -1) { return null; }

			return (firstRow, lastRow, firstColumn, lastColumn, hasKwLayer0, hasKwLayer1);
		}

		/// <summary>
		/// Copies needle data for needles 0 to the target width from the source row starting at
		/// fromSourceNeedleIndex; with an offset of 10 and a width of 4, source needles 10 to 13 go
		/// to target needles 0 to 3. A needle counts as selected when its selection flag is set or
		/// its column is selected. Each target buffer is opened for direct access, filled, closed
		/// and set back on the row.
		/// </summary>
		private void CopyNeedleDataFromSelection(int fromSourceNeedleIndex, IRowData sourceRow, IRowData targetRow, bool copyKeData = false)
		{
			sourceRow.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).TryGetInternalBuffer(out var srcSelArr);
			sourceRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var srcNeedleActionFrontArr);
			sourceRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var srcNeedleActionRearArr);
			sourceRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out var srcColorIndexFrontArr);
			sourceRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out var srcColorIndexRearArr);
			sourceRow.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).TryGetInternalBuffer(out var srcStitchLengthIndexFrontArr);
			sourceRow.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).TryGetInternalBuffer(out var srcStitchLengthIndexRearArr);
			sourceRow.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).TryGetInternalBuffer(out var srcSystemModificationFrontArr);
			sourceRow.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).TryGetInternalBuffer(out var srcSystemModificationRearArr);

			KeKey16[] srcKeKeyArr = null;
			ushort[] srcKeOffsetXArr = null;
			ushort[] srcKeOffsetYArr = null;
			SymbolId[] srcSymbolIdArr = null;

			// KE buffers are read only on request; otherwise they stay null and the copy loop
			// never touches them.
			if (copyKeData)
			{
				sourceRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out srcKeKeyArr);
				sourceRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).TryGetInternalBuffer(out srcKeOffsetXArr);
				sourceRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).TryGetInternalBuffer(out srcKeOffsetYArr);
				sourceRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out srcSymbolIdArr);
			}

			var targetNeedleActionFrontData = targetRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
			var targetNeedleActionRearData = targetRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
			var targetNeedleActionFrontArr = targetNeedleActionFrontData.OpenDirectData();
			var targetNeedleActionRearArr = targetNeedleActionRearData.OpenDirectData();
			var targetColorIndexFrontData = targetRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
			var targetColorIndexRearData = targetRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
			var targetColorIndexFrontArr = targetColorIndexFrontData.OpenDirectData();
			var targetColorIndexRearArr = targetColorIndexRearData.OpenDirectData();
			var targetStitchLengthIndexFrontData = targetRow.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();
			var targetStitchLengthIndexRearData = targetRow.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();
			var targetStitchLengthIndexFrontArr = targetStitchLengthIndexFrontData.OpenDirectData();
			var targetStitchLengthIndexRearArr = targetStitchLengthIndexRearData.OpenDirectData();
			var targetSystemModificationFrontData = targetRow.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).GetWriteable();
			var targetSystemModificationRearData = targetRow.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).GetWriteable();
			var targetSystemModificationFrontArr = targetSystemModificationFrontData.OpenDirectData();
			var targetSystemModificationRearArr = targetSystemModificationRearData.OpenDirectData();

			INeedleDataKeKeyRw targetKeKeyData = null;
			INeedleDataKeOffsetXRw targetKeOffsetXData = null;
			INeedleDataKeOffsetYRw targetKeOffsetYData = null;
			INeedleDataSymbolIdRw targetSymbolIdData = null;
			KeKey16[] targetKeKeyArr = null;
			ushort[] targetKeOffsetXArr = null;
			ushort[] targetKeOffsetYArr = null;
			SymbolId[] targetSymbolIdArr = null;

			if (copyKeData)
			{
				targetKeKeyData = targetRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
				targetKeKeyArr = targetKeKeyData.OpenDirectData();
				targetKeOffsetXData = targetRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
				targetKeOffsetXArr = targetKeOffsetXData.OpenDirectData();
				targetKeOffsetYData = targetRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
				targetKeOffsetYArr = targetKeOffsetYData.OpenDirectData();
				targetSymbolIdData = targetRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
				targetSymbolIdArr = targetSymbolIdData.OpenDirectData();
			}

			// The source row must hold at least fromSourceNeedleIndex plus this many needles in
			// every buffer read.
			var needles = targetRow.State.NrOfNeedles;
			for (var trgNeedle = 0; trgNeedle < needles; trgNeedle++)
			{
				if (
						(srcSelArr[fromSourceNeedleIndex + trgNeedle] & SelectionKind.Selection) != SelectionKind.Selection
					&&
						sourceRow.State.Columns[fromSourceNeedleIndex + trgNeedle].IsColumnSelected == false
					)
				{
					// Unselected needles get no action on either bed; their colour, stitch length
					// and modification values are left at the target's defaults.
					targetNeedleActionFrontArr[trgNeedle] = NeedleActionId.Not;
					targetNeedleActionRearArr[trgNeedle] = NeedleActionId.Not;
					continue;
				}

				var needle = fromSourceNeedleIndex + trgNeedle;
				targetNeedleActionFrontArr[trgNeedle] = srcNeedleActionFrontArr[needle];
				targetNeedleActionRearArr[trgNeedle] = srcNeedleActionRearArr[needle];
				targetColorIndexFrontArr[trgNeedle] = srcColorIndexFrontArr[needle];
				targetColorIndexRearArr[trgNeedle] = srcColorIndexRearArr[needle];
				targetStitchLengthIndexFrontArr[trgNeedle] = srcStitchLengthIndexFrontArr[needle];
				targetStitchLengthIndexRearArr[trgNeedle] = srcStitchLengthIndexRearArr[needle];
				targetSystemModificationFrontArr[trgNeedle] = srcSystemModificationFrontArr[needle];
				targetSystemModificationRearArr[trgNeedle] = srcSystemModificationRearArr[needle];

				if (!copyKeData)
					continue;

				targetKeKeyArr[trgNeedle] = srcKeKeyArr[needle];
				targetKeOffsetXArr[trgNeedle] = srcKeOffsetXArr[needle];
				targetKeOffsetYArr[trgNeedle] = srcKeOffsetYArr[needle];
				targetSymbolIdArr[trgNeedle] = srcSymbolIdArr[needle];
			}

			// Each writable buffer is closed and then set back on the row, so the copied values
			// land in the target row.
			targetNeedleActionFrontData.CloseDirectData(true);
			targetRow.Set(NeedleDataKind.NeedleActionFront, targetNeedleActionFrontData);

			targetNeedleActionRearData.CloseDirectData(true);
			targetRow.Set(NeedleDataKind.NeedleActionRear, targetNeedleActionRearData);

			targetColorIndexFrontData.CloseDirectData(true);
			targetRow.Set(NeedleDataKind.ColorIndexFront, targetColorIndexFrontData);

			targetColorIndexRearData.CloseDirectData(true);
			targetRow.Set(NeedleDataKind.ColorIndexRear, targetColorIndexRearData);

			targetStitchLengthIndexFrontData.CloseDirectData(true);
			targetRow.Set(NeedleDataKind.StitchLengthIndexFront, targetStitchLengthIndexFrontData);

			targetStitchLengthIndexRearData.CloseDirectData(true);
			targetRow.Set(NeedleDataKind.StitchLengthIndexRear, targetStitchLengthIndexRearData);

			targetSystemModificationFrontData.CloseDirectData(true);
			targetRow.Set(NeedleDataKind.SystemModificationFront, targetSystemModificationFrontData);

			targetSystemModificationRearData.CloseDirectData(true);
			targetRow.Set(NeedleDataKind.SystemModificationRear, targetSystemModificationRearData);

			if (copyKeData)
			{
				targetKeKeyData.CloseDirectData(true);
				targetRow.Set(NeedleDataKind.KeKey, targetKeKeyData);
				targetKeOffsetXData.CloseDirectData(true);
				targetRow.Set(NeedleDataKind.KeOffsetX, targetKeOffsetXData);
				targetKeOffsetYData.CloseDirectData(true);
				targetRow.Set(NeedleDataKind.KeOffsetY, targetKeOffsetYData);
				targetSymbolIdData.CloseDirectData(true);
				targetRow.Set(NeedleDataKind.SymbolId, targetSymbolIdData);
			}
		}

		/// <summary>
		/// Determines design symbols again and names the module with the translated default name
		/// followed by the first number not yet used. With that text empty, the base becomes
		/// "Noname". KE keys and offsets are then removed from every row, while symbol ids stay,
		/// before the module is checked.
		/// </summary>
		private void CompleteAndCheckKe(ref IModuleData moduleData, IModuleCollection collection)
		{
			var business = DependencyInjectionFactory.GetInstance<IDetermineDesignSymbols>();
			business.Module = moduleData;
			business.Determine(false, false);

			// Name der neuen KE im Model
			var nameFromKeParts = TranslationManager.Translation["KnittingElementDefaultName"].ToString();
			if (string.IsNullOrEmpty(nameFromKeParts)) { nameFromKeParts = "Noname"; }

			int counter = 1;
			// Names are compared against the modules of all region hosts in the collection,
			// case-sensitively.
			List<string> allKe = collection.ModuleRegionHosts.Select(itm => itm.Module.MetaData.Name).ToList();
			string name2Check = $"{nameFromKeParts}{counter}";
			// With names ending in 1 and 2 already present, the counter rises to 3.
			while (allKe.Contains(name2Check))
			{
				counter++;
				name2Check = $"{nameFromKeParts}{counter}";
			}

			moduleData.MetaData.Name = name2Check;

			// Remove KE keys and offsets from the rows of the new module
			foreach (var row in moduleData.StateData.Rows)
			{
				row.Set(NeedleDataKind.KeKey, null);
				row.Set(NeedleDataKind.KeOffsetX, null);
				row.Set(NeedleDataKind.KeOffsetY, null);
			}

			var checkBusiness = DependencyInjectionFactory.GetInstance<IKECheck>();
			checkBusiness.Module = moduleData;
			checkBusiness.Check(true);
		}

		/// <summary>
		/// Unselected rows copy only the control data kinds selected in that row, and fully
		/// selected rows copy the kinds in handledControlData. Both lists are joined with the
		/// always-copied kinds for the state type, and Union drops duplicates. Auto values are
		/// skipped, and rear racking is copied only when not transparent.
		/// </summary>
		private void CopyControlData(IRowData sourceRow, IRowData targetRow, ref ControlDataKind[] handledControlData)
		{
			var currentAlwaysCopiedControlData = sourceRow.State.IsStateKw ? alwaysCopiedControlDataKw : alwaysCopiedControlData;

			ControlDataKind[] cdKinds2Checked;
			if (sourceRow.IsRowSelected == false)
			{
				cdKinds2Checked = sourceRow.GetSelectedControlData(SelectionKind.Selection).Union(currentAlwaysCopiedControlData).ToArray();
			}
			else
			{
				cdKinds2Checked = handledControlData.Union(currentAlwaysCopiedControlData).ToArray();
			}

			for (var i = cdKinds2Checked.Length - 1; i >= 0; i--)
			{
				var data = sourceRow.GetOrDefault(cdKinds2Checked[i]).GetWriteable();

				// Exception for Rackingvalue rear, 
				// because following rows in Ke may have a rear racking setting regardless of source rows
				if (data is IControlDataRackingRearValueRw rackingRear)
				{
					// Racking is checked before the IsAuto test, so only transparency decides
					// whether it is copied.
					if (rackingRear.IsTransparent == false)
					{
						targetRow.Set(cdKinds2Checked[i], data);
					}

					continue;
				}

				if (data.IsAuto) { continue; }

				if (targetRow.State.IsStateKw)
				{
					if (data is IControlDataKwLayerRw kwLayer)
					{
						var rowLayer = targetRow.GetOrDefault<INeedleDataRowLayer>(NeedleDataKind.RowLayer).GetWriteable();
						// A target row carrying both layers in its row layer data gets L0L1 in
						// place of the source KW layer value.
						if (rowLayer.Occurrences.Contains(KwLayer.L0)
						 && rowLayer.Occurrences.Contains(KwLayer.L1))
						{
							kwLayer.SetKnittingLayer(KwLayer.L0L1);
							targetRow.Set(cdKinds2Checked[i], kwLayer);
							continue;
						}
					}
				}

				targetRow.Set(cdKinds2Checked[i], data);
			}
		}

		/// <summary>
		/// Source columns firstSelectedNeedle to lastSelectedNeedle fill target columns from 0
		/// upward. A source layer value, when present, is copied. Otherwise the target column
		/// alternates, with even indices taking L1 and odd ones L0, so three unset columns become
		/// L1, L0, L1.
		/// </summary>
		private void CopyKwColumnData(IStateDataBase sourceState, int firstSelectedNeedle, int lastSelectedNeedle, IModuleData newModule)
		{
			var newControlDataColumn = 0;
			for (var srcKwKeColumn = firstSelectedNeedle; srcKwKeColumn <= lastSelectedNeedle; srcKwKeColumn++)
			{
				var cdLageSource = sourceState.GetColumnByIndex(srcKwKeColumn).GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer);

				// Once the target width is reached, the remaining source columns are skipped and
				// the index stops growing.
				if (newControlDataColumn >= newModule.StateData.NrOfNeedles) { continue; }

				var targetColumnData = newModule.StateData.GetColumnByIndex(newControlDataColumn);
				var cdLageTarget = targetColumnData.GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).GetWriteable();
				var applyDefault = true;

				if (cdLageSource.GetWriteable() is IControlDataColumnKwLayerRw targetValue)
				{
					if (targetValue.KnittingLayer.HasValue)
					{
						cdLageTarget.SetKnittingLayer(targetValue.KnittingLayer.Value);
						applyDefault = false;
					}
				}

				if (applyDefault)
				{
					cdLageTarget.SetKnittingLayer(newControlDataColumn % 2 == 0 ? KwLayer.L1 : KwLayer.L0);
				}
				targetColumnData.Set(ControlDataKind.ColumnKwLayer, cdLageTarget);
				newControlDataColumn++;
			}
		}

		/// <summary>
		/// Returns the single pattern of design, technic and expanded states, and null for any
		/// other state type, which Create reports as ErrorWrongSourceStateKind.
		/// </summary>
		internal ISinglePatternData GetSinglePattern(IStateDataBase stateData)
		{
			switch (stateData)
			{
				case IDesignStateData designState:
					return designState.SinglePattern;
				case ITechnicStateData technicState:
					return technicState.SinglePattern;
				case IExpandedStateData expandedState:
					return expandedState.SinglePattern;
				default:
					return null;
			}
		}
	}
}
