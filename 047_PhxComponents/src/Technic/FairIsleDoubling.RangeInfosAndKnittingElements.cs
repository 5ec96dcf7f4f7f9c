using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
	// This class is used to muster(double) the fair isle to left and right
	#region class FairIsleDoubling
	public partial class FairIsleDoubling : IFairIsleDoubling
	{
		#region RangeInfos
		private class InsertRowInfo
		{
			public IRowData rowInPattern = null; //in pattern
			public IRowData rowBeforeInPattern = null; //in pattern:  - for placing the moudules above the shape markers 
			public IRowData rowInKe = null; //in ke
			public NeedleRangeMark mark = NeedleRangeMark.None;
			public KeTileExt tileEx = null;
			public sbyte rackValueKe = 0;
			public RackingRelation rackRelationKe /* = RackingRelation.Interdependent: other version */;
			public RackingMax rackMaxKe /* = RackingMax.Rack24: other version */;
			public int countDistributeRows = 0;
			public bool isIgnoreForShift = false;
			public int singleRangeInfoIndex = 0;
			public int position = 0;
			public bool isReferenceRow = false;
			public bool isPositionFalte = false;
			public bool isEndFalte = false;

			/// <summary>
			/// use first SingelRangeInfoOfTile.isBelow
			/// </summary>
			/// <returns></returns>
			public bool IsRowTheAboveStitch()
			{
				var sri = this.tileEx?.shapeBorderOptions?.FirstOrDefault(i => i.rmItem.RangeMark == this.mark);
				if (sri == null)
					return false;
				// Only the first border option with this row's range mark is used; when it is
				// marked below, the row is never the above stitch.
				if (sri is { isBelow: true })
					return false; // first select is below

				var atts = this.tileEx?.tile?.AttribValues;
				if (atts == null)
					return false;
				var side = atts?.Side ?? AttribSide.Undefined;
				// Undefined and both-sided tiles never count as the above stitch.
				if (side == AttribSide.Undefined || side == AttribSide.BothSides)
					return false;
				var layer = atts?.KwLayer ?? 0;

				// Left side: Layer0 with negative racking or Layer1 with positive racking. Right
				// side is the mirror. Zero racking always gives false.
				switch (side)
				{
					case AttribSide.LeftSide:
						if ((layer == KwLayer.L0 && rackValueKe < 0) || (layer == KwLayer.L1 && rackValueKe > 0)) 
							return true;
						break;

					case AttribSide.RightSide:
						if ((layer == KwLayer.L1 && rackValueKe < 0) || (layer == KwLayer.L0 && rackValueKe > 0))
							return true;
						break;
				}

				return false;
			}
		}

		private class SingleRangeInfoOfPattern
		{
			public int position = 0;
			public int countNeedles = 0;
			public KeKey16 formModuleKey = KeKey16.Empty;
			public ShapeSteppingDirection direction /* = ShapeSteppingDirection.NA: other version */;
			public Byte coverWidth = 0;
			public bool isBelow = false;
			public NeedleRangeMark rangeMark = NeedleRangeMark.None;
			public IModuleData ke = null;
			public IRowData steppingRow = null;
			public IRowData markRow = null;
			public List<ShapeRangeInfo> shapeRangesMarkRow = null;
			public List<ShapeRangeInfo> shapeRangesSteppingRow = null;
			public int singleRangeInfoIndex = 0;
			public bool isPositionFalte = false;

			public SingleRangeInfoOfPattern MemberwiseClone()
			{
				return new SingleRangeInfoOfPattern
				{
					position = this.position,
					countNeedles = this.countNeedles,
					formModuleKey = this.formModuleKey,
					direction = this.direction,
					coverWidth = this.coverWidth,
					isBelow = this.isBelow,
					rangeMark = this.rangeMark,
					ke = this.ke,
					steppingRow = this.steppingRow,
					markRow = this.markRow,
					shapeRangesMarkRow = this.shapeRangesMarkRow,
					shapeRangesSteppingRow = this.shapeRangesSteppingRow,
					singleRangeInfoIndex = this.singleRangeInfoIndex,
					isPositionFalte = this.isPositionFalte
				};
			}
		}

		private class SingelRangeInfoOfTile
		{
			public int position = 0;
			public Byte coverWidth = 0;
			public bool isBelow = false;
			public Phx.Components.Data.PatternData.State.KeTile.NeedleRangeMarkItem rmItem = null;
			public int verticalOffset = 0;
			public int firstMarkRowIndex = 0;
			public int lastMarkRowIndex = 0;
			public int countDistributeRows = 0;
			public PhxSpan<int> span = PhxSpan<int>.Zero;
		}

		private partial class RangeInfoOfPattern
		{
			#region public variables
			public bool isLeft = false;
			public bool isWidening = false;
			public bool isDoubleJersey = false;
			public int startPos = 0;
			public int spanCount = 0;
			public int shapeIndex = -1;
			public KwLayer kwLayer = NoLayer; // KwLayer.Undefined: other version; //spielt nur bei kw eine Rolle
			public SingleRangeInfoOfPattern collectionRange = null;
			public SingleRangeInfoOfPattern collectionRangeKnit = null;
			public sbyte firstMaxRacking = 0;
			#endregion

			/// <summary>
			/// The counted direction depends on the side: left widening and right narrowing sum the
			/// ToLeft entries (Wider of another version), the other two cases the ToRight entries (Narrower):
			/// the border options are built with exactly these directions per side.
			/// </summary>
			public int GetSumCoverWidth()
			{
				ShapeSteppingDirection steppingDir;
				if (this.isLeft)
					steppingDir = this.isWidening ? ShapeSteppingDirection.ToLeft : ShapeSteppingDirection.ToRight;
				else
					steppingDir = this.isWidening ? ShapeSteppingDirection.ToRight : ShapeSteppingDirection.ToLeft;

				int sumCoverWidth = 0;
				foreach (SingleRangeInfoOfPattern sri in shapeBorderOptions.Where(entry => entry.direction == steppingDir))
				{
					sumCoverWidth += sri.coverWidth;
				}

				return sumCoverWidth;
			}

			public IRowData GetSteppingRow()
			{
				// Stepping row and mark row come from the first border option only; null when
				// there is none.
				return this.shapeBorderOptions?.FirstOrDefault()?.steppingRow;
			}

			public IRowData GetMarkRow()
			{
				return this.shapeBorderOptions?.FirstOrDefault()?.markRow;
			}
		}
		#endregion


		/// <summary>
		/// removes full empty rows beteen rows given via insertedRowList, 
		/// important, all given rows are in one line, and are also interconnected 	
		/// </summary>
		/// <param name="insertedRowList"></param>
		private void RemoveEmptyRows(List<InsertRowInfo> insertedRowList)
		{
			if (insertedRowList == null)
				return;

			// The first and last entries must be the lowest and highest inserted rows; an empty
			// list gives -1 here and the method returns without removing anything.
			int firstRow = insertedRowList.FirstOrDefault()?.rowInPattern?.RowIndex ?? -1; //Must use RowIndex, because RowId is not sorted with the rows
			int lastRow = insertedRowList.LastOrDefault()?.rowInPattern?.RowIndex ?? -1; //Must use RowIndex, because RowId is not sorted with the rows

			IStateDataBase state = insertedRowList.FirstOrDefault()?.rowInPattern?.State;

			// Leaves when the range is missing or reversed, or when the last index lies beyond the
			// state's current row count.
			if (firstRow < 0 || lastRow < 0 || lastRow < firstRow || state == null || lastRow >= state.NrOfRows)
				return;

			// Rows are removed from the highest index down, so removing a row never shifts the
			// index of a row still to be checked; going upward would skip the row that slides into
			// a freed slot.
			for (int deleteRowIndex = lastRow; firstRow <= deleteRowIndex ; deleteRowIndex--) //go back, because RowId is not sorted with the rows
			{
				var row = state.GetRowByIndex(deleteRowIndex);
				if (row == null)
					continue;
				if (row.IsEmptyOrNANotRow)
				{
					state.RemoveRow(row);
				}
			}
		}

		/// <summary>
		/// removes all rows that can be filled with diagonal (could  also be below), works not for KW (only down rows and colors)
		/// </summary>
		/// <param name="firstFairIsleRow"></param>
		private void RemoveFairIsleRows(IRowData firstFairIsleRow)
		{
			// Scanning starts at the row after the given row, which must hold a form module key
			// for any row to be removed.
			var nextRow = GetPatternState().GetNextRow(firstFairIsleRow); // first form row
			if (nextRow == null)
				return;

			var listKeKeys = nextRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences.ToList();
			var listRowsToDelete = new List<IRowData>();


			var formModule = KeKey16.Empty;
			if (listKeKeys.Any())
			{
				// Key 0 is skipped; the first non-zero key whose module type is a form module is
				// the one followed upward.
				foreach (var entry in listKeKeys.Where(entry => entry.Key != 0))
				{
					if (firstFairIsleRow.State.FindModulesDataPresenter().GetModuleType(entry) == ModuleTypes.TechnicFormModule /* FormModule: other version, the kind CreateKnittingElement creates */)
					{
						formModule = entry;
						listRowsToDelete.Add(nextRow);
						break;
					}
				}
			}

			if (formModule.Key != 0)
			{
				while ((nextRow = GetPatternState().GetNextRow(nextRow)) != null)
				{
					listKeKeys = nextRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences.ToList();
					if (listKeKeys.Any())
					{
						// The scan ends at the first later row that has keys but not this form
						// module; rows without any key are passed over and kept.
						if (!listKeKeys.Contains(formModule))
							break; //of return, no more AT or FM
						listRowsToDelete.Add(nextRow);
					}
				}
			}
			// Rows are collected first and removed afterwards, so the row walk above is not
			// disturbed by removals.
			foreach (var rd in listRowsToDelete)
			{
				GetPatternState().RemoveRow(rd);
			}
		}


		#region Create/Insert KE

		/// <summary>
		/// create a whole ke with all rows und symbol
		/// </summary>
		/// <param name="fromRowData"></param>
		/// <param name="toRowData"></param>
		/// <param name="fromNeedle"></param>
		/// <param name="toNeedle"></param>
		/// <returns></returns>
		private IModuleData CreateKnittingElement(IRowData fromRowData, IRowData toRowData, int fromNeedle, int toNeedle)
		{
			if (fromRowData == null || toRowData == null)
				return null;

			if (fromRowData.RowIndex > toRowData.RowIndex)
				return null;

			if (fromRowData.State.PatternProject.PatternCollection == null)
				return null;

			// Both needles must lie inside the source state; needle order is not checked here.
			if (fromNeedle < 0 || fromNeedle >= fromRowData.State.NrOfNeedles || toNeedle < 0 || toNeedle >= fromRowData.State.NrOfNeedles)
				return null;

			// Both needle bounds are inclusive. Example: needles 10 to 14 give 5 columns; rows 3
			// to 6 give 4 rows.
			int countNeedles = toNeedle - fromNeedle + 1;
			int countRows = toRowData.RowIndex - fromRowData.RowIndex + 1;
			int destNeedle = 0;
			int copyNeedleCount = toNeedle - fromNeedle + 1;


			var pc = DependencyInjectionFactory.GetInstance<IPatternCollection>();
			pc.CreatePattern(1, 1);

			//create Ke
			var module = pc.PatternProject.ModuleCollection.CreateModule(ModuleTypes.TechnicFormModule /* FormModule: other version */);
			if (module == null)
				return null;

			pc.MachineData.Init(fromRowData.State.PatternProject.PatternCollection.MachineData);
			// Both default needle actions are set before Create, so cells not filled by the copy
			// start with these values.
			// other version: module.StateData.DefaultNeedleData.DefaultNeedleActionFrontValue = NeedleActionId.Back;
			// other version: module.StateData.DefaultNeedleData.DefaultNeedleActionRearValue = NeedleActionId.Back;
			module.Create(countNeedles, countRows, default(KnittingTechnology) /* other version: KnittingTechnology.Transparency */);

			int index = 0;
			int firstSourceRowVisualNum = -1;
			// The copy also stops at the end of the source state, so a target row past the last
			// row leaves the remaining element rows as created.
			for (int sourceRowIndex = fromRowData.RowIndex; sourceRowIndex <= toRowData.RowIndex && sourceRowIndex < toRowData.State.NrOfRows; sourceRowIndex++)
			{
				var sourceRow = toRowData.State.GetRowByIndex(sourceRowIndex);
				var destRow = module.StateData.GetRowByIndex(index);
				if (-1 == firstSourceRowVisualNum) // first source row
				{
					firstSourceRowVisualNum = sourceRow.VisualRowNumber;
				}
				// copy from state to row
				sourceRow.CopyNeedles(fromNeedle, destNeedle, copyNeedleCount, dataKinds, ConsiderRacking.None, destRow);
				// Visual numbers in the element start at 1. Example: source rows numbered 40, 41
				// and 42 become 1, 2 and 3.
				destRow.VisualRowNumber = sourceRow.VisualRowNumber - firstSourceRowVisualNum + 1;
				index++;
			}

			return module;
		}

		/// <summary>
		/// insert a ke into destination, knit rows and tuck rows are inserted independent
		/// </summary>
		/// <param name="module"></param>
		/// <param name="destStateData"></param>
		/// <param name="lowerBorderRow"></param>
		/// <param name="upperBorderRow"></param>
		/// <param name="destColumn"></param>
		private void InsertKnittingElement(IModuleData module, IStateDataBase destStateData, IRowData lowerBorderRow, IRowData upperBorderRow, int destColumn)
		{

			// insert
			IKEIStruct ikeiS;
			// The instance is fetched under a lock on this object, so concurrent calls on the same
			// instance do not request it at the same time.
			lock (this)
			{
				ikeiS = DependencyInjectionFactory.GetInstance<IKEIStruct>();
			}

			ikeiS.DestStateData = destStateData;
			ikeiS.KEStateData = module.StateData;
			ik.IsTechnicMode = true;
			ik.UseTransparency = true;
			//TRICOT - to no let overlapp at reference tiles - border can be marked over a range of tiles or an extra problem
			//         mask Source, but not unintentionally empty shape with rangeMarkCorrectTB - because it searches for each free position
			ik.HasWriteXYSrcOffsetData = true;
			ik.LowerBorderRowUid = (int)lowerBorderRow.RowId;
			ik.UpperBorderRowUid = (int)upperBorderRow.RowId;
			ik.HasIgnoreEmptyRowsForRowComparison = true;
			ikeiS.XYTo = new Position<int>(destColumn, lowerBorderRow.RowIndex);
			ikeiS.UseTransparency = true;
			// Colour indices are excluded here, so the target rows keep their own yarn colours
			// while all other needle data comes from the element.
			ik.InsertTo(ikeiS, 1, AllNeedleDataKinds & ~(NeedleDataKind.ColorIndexFront | NeedleDataKind.ColorIndexRear), 
							false,
							EdgingType.Exact);
			AllInsertedRows.UnionWith(ik.InsertedRowList);
		}

		/// <summary>
		/// insert a ke into destination, knit rows and tuck rows are inserted together
		/// </summary>
		/// <param name="module"></param>
		/// <param name="insertRowInfos"></param>
		/// <param name="destStateData"></param>
		/// <param name="insertReferenceRow"></param>
		/// <param name="lowerBorderRow"></param>
		/// <param name="upperBorderRow"></param>
		/// <param name="destColumn"></param>
		/// <param name="layer"></param>
		private void InsertKnittingElement(IModuleData module, List<InsertRowInfo> insertRowInfos, IStateDataBase destStateData, 
																			 IRowData insertReferenceRow, IRowData lowerBorderRow, IRowData upperBorderRow, int destColumn, KwLayer layer)
		{

			//merge the color indices of knitting and tuck rows from original row to ke rows, needed because of the independent scanning in InsertTo, therefore no merge
			insertReferenceRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out var colorIndexFront);
			insertReferenceRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out var colorIndexRear);
			var isKw = this.GetPatternState().IsStateKw;
			ik.ReferenceRowSrc = null;
			foreach (var irinfo in insertRowInfos)
			{
				if (irinfo?.rowInPattern != null)
				{
					var symbols = irinfo.rowInKe.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
					var krow = module.StateData.GetRowByUid(irinfo.rowInPattern.RowId);
					// Only the first needle of the element row is checked for the tiling symbol;
					// if several rows carry it, the last one found becomes the reference row.
					if (SymbolId.TransparencyTiling == symbols[0])
						ik.ReferenceRowSrc = krow; //find the reference tile (there is only one per tile)
					if (krow.IsKnitRow)
					{
						var acFront = krow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
						var acRear = krow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
						krow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var naFront);
						krow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var naRear);

						// Limited by both needle counts, so an element wider than the destination
						// never reads past the reference row's colour buffers.
						for (int index = 0; index < module.StateData.NrOfNeedles && index < destStateData.NrOfNeedles; index++)
						{
							if (NeedleActionIdExtensionInData.IsKnitting(naFront[index]))
								acFront[index] = colorIndexFront[index];
							if (NeedleActionIdExtensionInData.IsKnitting(naRear[index]))
								acRear[index] = colorIndexRear[index];
						}
						// The changed buffers are written back explicitly, so the colour merge
						// takes effect through these calls.
						krow.Set(NeedleDataKind.ColorIndexFront, acFront);
						krow.Set(NeedleDataKind.ColorIndexRear, acRear);
					}
				}
			}

			// In KW every row of the element is set to one knitting layer: Layer1 when asked for,
			// Layer0 for any other value, including Undefined.
			if(isKw)
			{
				foreach (var row in module.StateData.Rows)
				{
					var layerData = row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).GetWriteable();
					if (KwLayer.L1 == layer)
						layerData.SetKnittingLayer(KwLayer.L1);
					else
						layerData.SetKnittingLayer(KwLayer.L0);
					row.Set(ControlDataKind.KwLayer, layerData);
				}
			}

			ik.ReferenceRowDest = insertReferenceRow;
			// Visual row numbers of the element are renumbered before inserting, while the
			// reference rows are set on the inserter.
			ik.UpdateVisualRowNumbers(module.StateData, 0, true);

			// insert
			IKEIStruct ikeiS;
			lock (this)
			{
				ikeiS = DependencyInjectionFactory.GetInstance<IKEIStruct>();
			}
			ikeiS.DestStateData = destStateData;
			ikeiS.KEStateData = module.StateData;
			ik.IsKwMode = isKw;
			ik.IsTechnicMode = true;
			ik.UseTransparency = true;
			ik.HasWriteXYSrcOffsetData = true;
			ik.LowerBorderRowUid = (int)lowerBorderRow.RowId;
			ik.UpperBorderRowUid = (int)upperBorderRow.RowId;
			ik.HasIgnoreEmptyRowsForRowComparison = true;
			ikeiS.XYTo = new Position<int>(destColumn, insertReferenceRow.RowIndex);
			ikeiS.UseTransparency = true;
			ikeiS.KEIPosInsert = new List<IKEIPositions>();
			lock (this)
			{
				ikeiS.KEIPosInsert.Add (DependencyInjectionFactory.GetInstance<IKEIPositions>());
				// A single insert position covering the full element width; the -1 values are left
				// for the inserter to resolve from the reference rows.
				ikeiS.KEIPosInsert[0].XYFrom = new Position<int>(0, -1);
				ikeiS.KEIPosInsert[0].XYTo = new Position<int>(-1, -1);
				ikeiS.KEIPosInsert[0].SpanLength = module.StateData.NrOfNeedles; // length of the ke row is the position
			}

			ik.InsertTo(ikeiS, 1, AllNeedleDataKinds, 
							false,
							EdgingType.Exact);
			AllInsertedRows.UnionWith(ik.InsertedRowList);
			// Both reference rows are cleared after the insert, so a later insert through the same
			// inserter does not reuse them.
			ik.ReferenceRowSrc = null; // insert only one time from file -  before insert call UpdateVisualRowNumbers(frooSa, 0, true);
			ik.ReferenceRowDest = null; // to get the pos inside subsequent inserts

		}
		#endregion

		/// <summary>
		/// get the left or right range info, if pattern has just one range, the range will be taken
		/// </summary>
		/// <param name="rangeInfos"></param>
		/// <param name="isUpperEntry"></param>
		/// <returns></returns>
		private RangeInfoOfPattern GetRange(List<RangeInfoOfPattern> rangeInfos, bool isUpperEntry)
		{
			if (rangeInfos == null || !rangeInfos.Any())
				return null;

			RangeInfoOfPattern ri0 = rangeInfos.FirstOrDefault(), ri1 = null;

			if (ri0 == null)
				return null;

			// With two or more entries only the first and last are used; entries in between are
			// ignored.
			if (1 < rangeInfos.Count)
			{
				ri1 = rangeInfos.LastOrDefault();
			}

			// With a single range, which entries are returned depends on side, widening and KW
			// layer; the other combinations return null.
			if (ri1 == null)
			{
				//expect only one range info 
				//coverWidth of one range is not relevant
				if (isUpperEntry)
				{
					if (ri0.isLeft)
					{
						if (ri0.isWidening) //widening left upper
							return ri0;

						//left up and narrow, works only for fair isle
						//in KW works only with modules of first kind (binding of, not binding off)
						if (KwLayer.L1 != ri0.kwLayer)
							return null;
						return ri0;
					}

					// right upper

					if (ri0.isWidening)
						return null;

					//right up and narrow, works only for fair isle
					//in KW works only with modules of first kind (binding of, not binding off)
					if (KwLayer.L0 != ri0.kwLayer)
						return null;
					return ri0;
				}

				//lower entry


				if (ri0.isLeft)
				{
					// left down

					if (ri0.isWidening)
						return null; // not supportet


					//left down and narrow, works only for fair isle
					//in KW works only with modules of first kind (binding of, not binding off)
					if (KwLayer.L0 != ri0.kwLayer)
						return null;
					return ri0;
				}

				if (ri0.isWidening)
					return ri0; //widening right down

				//right down and narrow, works only for fair isle
				//in KW works only with modules of first kind (binding of, not binding off)
				if (KwLayer.L1 != ri0.kwLayer)
					return null;
				return ri0;
			}

			//more than one range

			if (isUpperEntry)
			{
				// With two ranges in widening, the first entry serves the upper end and the last
				// the lower end.
				if (ri0.isWidening) // widening   { upper/left, lower/right }
					return ri0;

				// With two narrowing ranges, Layer1 on the first entry keeps it for the upper end;
				// any other layer gives the last entry.
				if (KwLayer.L1 != ri0.kwLayer)
					return ri1;
				else return ri0;
			}

			if (ri0.isWidening) // widening   { upper/left, lower/right }
				return ri1;

			// For the lower end of narrowing ranges the first entry is kept only when its layer is
			// Layer0.
			if (KwLayer.L0 != ri0.kwLayer)
				return ri1;

			return ri0;
		}

		#region functions for not KW
		/// <summary>
		/// Returns the first needle with a transfer on front or rear within the span, or -1 when
		/// the row is null or no transfer is found.
		/// </summary>
		private int GetFirstTransferPositionInSpan(IRowData row, int fromNeedle, int spanCount, bool isLeft)
		{
			if (row == null)
				return -1;

			row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var naFront);
			row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var naRear);

			if (isLeft)
			{
				// For the left side the search runs upward from fromNeedle over at most spanCount
				// needles, also stopping at the end of the front buffer.
				for (int index = fromNeedle; index < naFront.Length && index < fromNeedle + spanCount; index++)
				{
					if (naFront[index].IsTransfer() || naRear[index].IsTransfer())
						return index;
				}
				return -1;
			}

			// For the right side the search runs downward from fromNeedle over at most spanCount
			// needles and never tests needle 0. Example: fromNeedle 20 and spanCount 5 test
			// needles 20 down to 16.
			for (int index = fromNeedle; 0 < index && fromNeedle - spanCount < index; --index)
			{
				if (naFront[index].IsTransfer() || naRear[index].IsTransfer())
					return index;
			}
			return -1;
		}
		#endregion

		/// <summary>
		/// Each of the four elements (left and right, Layer0 and Layer1) is masked and inserted
		/// only when it exists and an insert row is found.
		/// </summary>
		private void InsertKnittingRangesKw(RangeInfoOfPatternL0AndL1LeftAndRight info)
		{
			if (info == null)
				return;

			if (info.rangeInfoLeft?.destinationStateKnitL0 != null)
			{
				// On the left side the range runs from the span start to the knit collection
				// position.
				int fromPos = info.rangeInfoLeft.rangeInfoOfPatternL0?.startPos ?? 0;
				int toPos   = info.rangeInfoLeft.rangeInfoOfPatternL0?.collectionRangeKnit.position ?? 0;

				// Positions of the element outside this range are masked before the element is
				// inserted.
				MaskNotUsedPositionsInState(info.rangeInfoLeft.destinationStateKnitL0.StateData, (Int32)fromPos, (Int32)toPos, false, 0, false, 0, info.rangeInfoLeft?.rangeInfoOfPatternL0?.insertedRowInfosKnit);

				//call returns null
				info.GetInsertRow(info.rangeInfoLeft, false, out var inseertRow, out var borderRowDown, out var borderRowUp);
				if (inseertRow != null)
				{
					InsertKnittingElement(info.rangeInfoLeft?.destinationStateKnitL0, info.rangeInfoLeft?.rangeInfoOfPatternL0?.insertedRowInfosKnit, this.GetPatternState(), inseertRow, borderRowDown, borderRowUp, 0, KwLayer.L0);
				}
			}
			if (info.rangeInfoLeft?.destinationStateKnitL1 != null)
			{
				int fromPos = info.rangeInfoLeft.rangeInfoOfPatternL1?.startPos ?? 0;
				int toPos = info.rangeInfoLeft.rangeInfoOfPatternL1?.collectionRangeKnit.position ?? 0;

				MaskNotUsedPositionsInState(info.rangeInfoLeft.destinationStateKnitL1.StateData, (Int32)fromPos, (Int32)toPos, false, 0, false, 0, info.rangeInfoLeft?.rangeInfoOfPatternL1?.insertedRowInfosKnit);

				//call returns null
				info.GetInsertRow(info.rangeInfoLeft, true, out var inseertRow, out var borderRowDown, out var borderRowUp);
				if (inseertRow != null)
				{
					InsertKnittingElement(info.rangeInfoLeft?.destinationStateKnitL1, info.rangeInfoLeft?.rangeInfoOfPatternL1?.insertedRowInfosKnit, this.GetPatternState(), inseertRow, borderRowDown, borderRowUp, 0, KwLayer.L1);
				}
			}


			if (info.rangeInfoRight?.destinationStateKnitL0 != null)
			{
				// On the right side the range runs from the knit collection position to the last
				// needle of the span. Example: startPos 30 and spanCount 8 give toPos 37.
				int fromPos = info.rangeInfoRight.rangeInfoOfPatternL0?.collectionRangeKnit.position ?? 0;
				int countPos = info.rangeInfoRight.rangeInfoOfPatternL0?.spanCount ?? 0;
				int toPos   = (info.rangeInfoRight.rangeInfoOfPatternL0?.startPos ?? 0) + countPos - 1;

				MaskNotUsedPositionsInState(info.rangeInfoRight.destinationStateKnitL0.StateData, (Int32)fromPos, (Int32)toPos, false, 0, false, 0, info.rangeInfoRight?.rangeInfoOfPatternL0?.insertedRowInfosKnit);

				//call returns null
				info.GetInsertRow(info.rangeInfoRight, false, out var inseertRow, out var borderRowDown, out var borderRowUp);
				if (inseertRow != null)
				{
					InsertKnittingElement(info.rangeInfoRight?.destinationStateKnitL0, info.rangeInfoRight?.rangeInfoOfPatternL0?.insertedRowInfosKnit, this.GetPatternState(), inseertRow, borderRowDown, borderRowUp, 0, KwLayer.L0);
				}
			}

			if (info.rangeInfoRight?.destinationStateKnitL1 != null)
			{
				int fromPos = info.rangeInfoRight.rangeInfoOfPatternL1?.collectionRangeKnit.position ?? 0;
				int countPos = info.rangeInfoRight.rangeInfoOfPatternL1?.spanCount ?? 0;
				int toPos = (info.rangeInfoRight.rangeInfoOfPatternL1?.startPos ?? 0) + countPos - 1;

				MaskNotUsedPositionsInState(info.rangeInfoRight.destinationStateKnitL1.StateData, (Int32)fromPos, (Int32)toPos, false, 0, false, 0, info.rangeInfoRight?.rangeInfoOfPatternL1?.insertedRowInfosKnit);

				//call returns null
				info.GetInsertRow(info.rangeInfoRight, true, out var inseertRow, out var borderRowDown, out var borderRowUp);
				if (inseertRow != null)
				{
					InsertKnittingElement(info.rangeInfoRight?.destinationStateKnitL1, info.rangeInfoRight?.rangeInfoOfPatternL1?.insertedRowInfosKnit, this.GetPatternState(), inseertRow, borderRowDown, borderRowUp, 0, KwLayer.L1);
				}
			}
		}

	}
	#endregion
}
