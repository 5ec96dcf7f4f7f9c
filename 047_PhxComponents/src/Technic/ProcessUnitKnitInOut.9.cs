/*
 * Inserts one knit-in or knit-out knitting element into the pattern for the first entry of
 * rowsInTile. The entry's design color is first resolved to a single color parameter. Its
 * placement settings pick the target row, and a set of rules decides whether an extra row is
 * needed. Tiles of the element are then filtered by side, direction, part count, knit-row count,
 * processing order and the extra-row flag. The chosen tile's rows are matched or copied into the
 * pattern, cast-off rows are inserted with carriage directions, and knot and kick-back records are
 * queued. The color table's knitting element is then re-pointed, and allocation is recalculated
 * over the touched rows. State shared across calls includes knitInRowsAlreadyInserted,
 * actVRowIndex, actSide, actProcessingOrderIndex and the per-element diagnostic lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Technic.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Technic
{
	/// <summary>
	/// ProcessUnitKnitInOut
	/// Contains the main functionality to add KnittingInOut Module into the pattern
	/// </summary>
	public partial class ProcessUnitKnitInOut : ProcessUnitTechnicBase, IProcessUnitKnitInOut
	{
		#region Methods

		/// <summary>
		/// Set kw row with in/out symbol id
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException"></exception>
		private void SetKnitRowKW(AttribSide side)
		{
			// Only the first entry of rowsInTile drives placement and tile selection; the list's
			// count is used later as the number of knit rows a tile must provide, and the first
			// access also means the list must not be empty.
			KnitInsertInfo insertInfo = rowsInTile[0];
			// Returning here happens before any shared state changes, so actVRowIndex and
			// actProcessingOrderIndex are not advanced for suppressed entries.
			if (insertInfo.doSuppressKnitIn)
			{
				return;
			}

			int repetitionWidth;

			// moveRowOffset is read only near the end, where rows with symbol 2575 are inserted.
			byte moveRowOffset;
			CarriageDirection currDirection = insertInfo.direction;

			IRowData setRow = insertInfo.refRow; // source row
			// startVRow is the 0-based index of the reference row's visual row in visualRowRanges;
			// it stays fixed, while currVRow follows the placement offset chosen below.
			int startVRow = setRow.VisualRowNumber - 1;
			int currVRow = startVRow;

			// Rebuilt on every call because rows inserted by earlier calls shift the physical
			// index ranges of the visual rows.
			visualRowRanges = State.GetVisualRowRanges(0, State.NrOfRows - 1);
			
			// prevRow defaults to the source row; later it is the reference row handed to the
			// matcher when an offset or an extra row applies.
			IRowData prevRow = setRow;

			KnittingRowPlacement knittingRowPlacement;
			UnionKeKeyOrId   unionKeOrIdKnittingElement;
			int              techRowOffset;

			// tmpKey ends up as a single color key; it is used for the parameter lookup and stored
			// as singleDesignColor in the knot records.
			Key16 tmpKey = insertInfo.designColor;

			// The plating check runs before the multisystem check, so a plating key whose first
			// non-empty color is a multisystem key is resolved a second time below; First throws
			// if every color in the entry is empty.
			if (tmpKey.GetTableColorType() == TableColorTypes.PlatingColor)
			{
				// Use only first non empty color from plating key
				tmpKey = tablePlatingColors[tmpKey].ColorKeys.First(x => x.Key != Key16.Empty.Key);
			}

			if (tmpKey.GetTableColorType() == TableColorTypes.MultiSystemColor)
			{
				// Use only first non empty color from multisystem key
				tmpKey = tableMultiSystemColors[tmpKey].ColorKeys.First(x => x.Key != Key16.Empty.Key);
			}

			// With no color parameter for the resolved key, nothing is inserted and no message is
			// added.
			ITableItemRefColorParameter tableColorRef = tableColorParameter[tmpKey];

			if (tableColorRef == null)
			{
				return;
			}

			// The binding or knot element is only examined for its module subtype here; a Motif
			// subtype both disables kick-back and, at the isExtraRow step, forces an extra row.
			UnionKeKeyOrId bindingOrKnotAtColorField = insertInfo.isKnitIn
				? tableColorRef.KnitIn.GetBindingOrKnotAtColorFieldBeginKnittingElement()
				: tableColorRef.KnitOut.GetBindingOrKnotAtColorFieldEndKnittingElement();

			IRegionizedModuleData ke = GetKnittingElement(bindingOrKnotAtColorField).Item3;
			if (ke != null)
			{
				if (ke.ModuleSubType == ModuleSubTypes.Motif)
				{
					// Motif does not allow kickback
					insertInfo.doKickBack = false;
				}
			}

			// Set when the chosen row has no previous row; it is passed to the matcher and prevRow
			// then falls back to the row itself.
			bool ableFabric = false;

			// Knit-in offsets move the target toward lower row indexes, knit-out offsets toward
			// higher ones.
			if (insertInfo.isKnitIn)
			{
				unionKeOrIdKnittingElement = tableColorRef.KnitIn.GetKnittingElement();
				if (unionKeOrIdKnittingElement.IsEmpty)
				{
					// If no knitting element is defined
					return;
				}

				// if this is true, we have to use prevRow somewhere
				repetitionWidth = tableColorRef.KnitIn.GetRepetitionWidth();
				moveRowOffset = tableColorRef.KnitIn.GetMoveRowOffset();
				knittingRowPlacement = tableColorRef.KnitIn.GetRowPlacement();

				if (knittingRowPlacement == KnittingRowPlacement.TechnicalRow)
				{
					techRowOffset = tableColorRef.KnitIn.GetTechnicRowOffset();
					// Example: reference row index 10 with offset 3 gives row 7; offset 12 is
					// clamped to row 0.
					int technicRow = Math.Max(0, setRow.RowIndex - techRowOffset);
					setRow = State.GetRowByIndex(technicRow);

					// special case, if there's already a knit-in in a lower row than this one, we have to
					// use that lower row in order to not actually overwrite that first knit-in
					foreach (InsertedKnitInRow insertedKnitInRow in knitInRowsAlreadyInserted)
					{
						// setRow changes inside the loop, so each comparison is against the lowest
						// row found so far and the loop ends on the lowest row inserted for this
						// reference row.
						if (insertedKnitInRow.refRow == insertInfo.refRow
						    && insertedKnitInRow.insertedRow.RowIndex < setRow.RowIndex)
						{
							setRow = insertedKnitInRow.insertedRow;
						}
					}

					prevRow = State.GetPreviousRow(setRow);

					if (prevRow == null)
					{
						prevRow = setRow;
						ableFabric = true;
					}

					// currVRow follows the technical row so the processing-order bookkeeping below
					// keys on the row actually used.
					currVRow = setRow.VisualRowNumber - 1;
				}
				else
				{
					// ExtraRow placement ignores the visual offset; PatternRow uses it.
					techRowOffset = knittingRowPlacement == KnittingRowPlacement.ExtraRow
						? 0
						: tableColorRef.KnitIn.GetVisualRowOffset();

					// Example: reference row in visual row 5 (index 4) with visual offset 2 gives
					// index 2, and setRow becomes the first physical row of that visual row; the
					// index is clamped at 0.
					currVRow = Math.Max(0, currVRow - techRowOffset);
					setRow = State.GetRowByIndex(visualRowRanges[currVRow].From);

					prevRow = State.GetPreviousRow(setRow);
					if (prevRow == null)
					{
						prevRow = setRow;
						ableFabric = true;
					}

					// Walks upward past rows that are not knit rows, unless the row was inserted
					// by an earlier knit-in; prevRow trails one row behind setRow.
					while (!setRow.IsKnitRow && knitInRowsAlreadyInserted.All(x => x.insertedRow != setRow))
					{
						prevRow = setRow;
						setRow = State.GetNextRow(setRow);
					}

				}
			}
			else
			{
				unionKeOrIdKnittingElement = tableColorRef.KnitOut.GetKnittingElement();
				if (unionKeOrIdKnittingElement.IsEmpty)
				{
					// If no knitting element is defined
					return;
				}

				repetitionWidth = tableColorRef.KnitOut.GetRepetitionWidth();
				moveRowOffset = tableColorRef.KnitOut.GetMoveRowOffset();
				knittingRowPlacement = tableColorRef.KnitOut.GetRowPlacement();

				if (knittingRowPlacement == KnittingRowPlacement.TechnicalRow)
				{
					techRowOffset = tableColorRef.KnitOut.GetTechnicRowOffset();
					// Example: with 100 rows, reference index 97 and offset 5 give row 99, the
					// last row.
					int technicRow = Math.Min(State.NrOfRows - 1, setRow.RowIndex + techRowOffset);
					setRow = State.GetRowByIndex(technicRow);
					currVRow = setRow.VisualRowNumber - 1;
				}
				else
				{
					techRowOffset = knittingRowPlacement == KnittingRowPlacement.ExtraRow ? 0 : tableColorRef.KnitOut.GetVisualRowOffset();
					// Knit-out targets the last physical row (To) of the visual row, whereas
					// knit-in uses the first (From).
					currVRow = Math.Min(visualRowRanges.Length - 1, currVRow + techRowOffset);
					setRow = State.GetRowByIndex(visualRowRanges[currVRow].To);
				}

				// For knit-out the matcher reference row is the target row itself.
				prevRow = setRow;
			}
			// The tuple holds the lookup result, the element name used in messages, and the
			// element, which is stored in the regionizedKe field rather than a local.
			var knittingElementResult = GetKnittingElement(unionKeOrIdKnittingElement);

			GetKnittingElementResult result = knittingElementResult.Item1;
			string name = knittingElementResult.Item2;
			regionizedKe = knittingElementResult.Item3;

			// invalidModules keeps each invalid or wrong-fabric message to one per element name
			// across calls; WrongFabricType is the only failure that still continues with the
			// insertion.
			switch (result)
			{
				case GetKnittingElementResult.NotFound:
					AddMessage(new KIO_KnittingElementNotFoundMessage(null));
					return;
				case GetKnittingElementResult.KeCheckFailed:
					if (!invalidModules.Contains(name))
					{
						AddMessage(new KIO_IvalidKnittingElementMessage(name, null));
						invalidModules.Add(name);
					}

					return;
				case GetKnittingElementResult.RegionNotFound:
					AddMessage(new KIO_RegionNotFoundMessage(name, null));
					return;
				case GetKnittingElementResult.WrongFabricType:
					if (!invalidModules.Contains(name))
					{
						AddMessage(new KIO_WrongFabricTypeMessage(name, null));
						invalidModules.Add(name);
					}

					break;
				case GetKnittingElementResult.LocalizeFailed:
					AddMessage(new KIO_LocalizeFailedMessage(name, null));
					return;
				case GetKnittingElementResult.Success:
				case GetKnittingElementResult.SuccessAndLocalized:
					break;
				default:
					// Any result value not listed above throws.
					throw new ArgumentOutOfRangeException();
			}

			// isExtraRow only accumulates through the |= steps below; no later step sets it back
			// to false.
			bool isExtraRow = insertInfo.forceExtraRow || (ke is { ModuleSubType: ModuleSubTypes.Motif });
			
			if (insertInfo.isKnitIn)
			{
				// Append Extra Knit-Row before in, if first knitin row of the partition
				isExtraRow |= insertInfo.side == AttribSide.LeftSide && insertInfo.direction == CarriageDirection.LeftToRight;
				// Knit-in needs the extra row when the carriage starts on the element's side: left
				// side moving left-to-right, or right side moving right-to-left.
				isExtraRow |= insertInfo.side == AttribSide.RightSide && insertInfo.direction == CarriageDirection.RightToLeft;
			}
			else
			{
				// Append Extra Knit-Row after in, if first knitin row of the partition
				isExtraRow |= insertInfo.side == AttribSide.LeftSide && insertInfo.direction == CarriageDirection.RightToLeft;
				// Knit-out uses the opposite pairing: left side moving right-to-left, or right
				// side moving left-to-right.
				isExtraRow |= insertInfo.side == AttribSide.RightSide && insertInfo.direction == CarriageDirection.LeftToRight;
			}

			isExtraRow |= knittingRowPlacement == KnittingRowPlacement.ExtraRow;
						
			// True when a positive offset moved the target row; it forces an extra row further
			// down unless the following-YC check clears it.
			bool repacementApplicable = knittingRowPlacement == KnittingRowPlacement.PatternRow && techRowOffset > 0
				||
				knittingRowPlacement == KnittingRowPlacement.TechnicalRow && techRowOffset > 0
				||
				knittingRowPlacement == KnittingRowPlacement.ExtraRow && techRowOffset > 0;

			// Append Extra Knit-Row after in, if next YC has the same color
			
			bool  isOverWriteOtherColors = IsOverwriteOtherColors(insertInfo);
			// The same flag is passed to the first SetKeDataToPatternKW call for the 2534 row.
			isExtraRow |= isOverWriteOtherColors;
			
			isExtraRow |= insertInfo is { isPlating: true, isAutarkic: true };
			isExtraRow |= insertInfo is { isPlating: true, doAllPlatingColors: false }; // shift 1 row

			// Collects the needle action ids used anywhere on the reference row's front and rear
			// beds; if either listed id occurs, an extra row is forced.
			List<NeedleActionId> actionBase = insertInfo.refRow.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionFront).Occurrences
				.Union(insertInfo.refRow.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionRear)
					.Occurrences).ToList();

			if (actionBase.Contains((NeedleActionId)130) || actionBase.Contains((NeedleActionId)138))
			{
				isExtraRow = true;
			}

			// If the reference row already carries one of these Ypi instructions, the extra row
			// keeps the inserted rows from holding a second one.
			if (insertInfo.refRow.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi).YpiInstruction is YpiInstructionKind.YpiCheckLocationAndInstructNeedlebedRightAndReturnToCarriage or YpiInstructionKind.YpiCheckLocationAndInstructNeedlebedLeftAndReturnToCarriage or YpiInstructionKind.YpiUpperKnittingCard0 or YpiInstructionKind.YpiUpperKnittingCard1 or YpiInstructionKind.YpiUpperKnittingCard2)
			{	
				// don`t add multiple Ypi instructions
				isExtraRow = true;
			}

			// Passed as the InsertRows flag when the tile has no 2534 row, so knit-out rows are
			// inserted with it set and knit-in rows without it.
			bool isMechanicalRow = !insertInfo.isKnitIn;

			// With an empty processing order the index is set to -1, and the processing-order tile
			// filter below is skipped.
			sharedMethods.GetProcessingOrderFromKe(regionizedKe.Id, null, out List<int> processingOrder);
			if (!processingOrder.Any())
			{
				actProcessingOrderIndex = -1;
			}
			// rowIndexInsert is a field; for knit-out it can move later as cast-off rows are
			// stacked.
			rowIndexInsert = setRow.RowIndex;
			
			// Knit-out only: aligns the insert span's leading edge to the shape of the target row.
			// Only the first overlapping shape in each list is used, and nothing changes if either
			// list has no overlap.
			if (insertInfo.isKnitIn == false)
			{
				List<PhxSpan<int>> insertShapeList = insertInfo.refRow.GetInsideShapeSpans().ToList();
				List<PhxSpan<int>> refShapeList    = setRow.GetInsideShapeSpans().ToList();

				int outsideInsert = -1;
				for (int i = 0; i < insertShapeList.Count; i++)
				{
					if (SpansOverlap(insertInfo.span, insertShapeList[i], false, out PhxSpan<int> _))
					{
						outsideInsert = i;
						break;
					}
				}
				
				int outsideRef = -1;
				for (int i = 0; i < refShapeList.Count; i++)
				{
					if (SpansOverlap(insertInfo.span, refShapeList[i], false, out PhxSpan<int> _))
					{
						outsideRef = i;
						break;
					}
				}

				if (outsideInsert >= 0 && outsideRef >= 0)
				{
					if (insertInfo.direction == CarriageDirection.LeftToRight)
					{
						// Example: insert-row shape starts at 20 and target-row shape at 17,
						// giving dif 3; the span starts 3 columns earlier and grows by 3, so its
						// end is unchanged.
						int dif = insertShapeList[outsideInsert].Start - refShapeList[outsideRef].Start;
						insertInfo.span.Start -= dif;
						insertInfo.span.Count += dif;
					}
					else
					{
						// Example: insert-row shape Start 10 Count 30 ends at 40, target-row shape
						// Start 10 Count 25 ends at 35, giving dif 5; the span loses 5 columns. A
						// wider target shape gives a negative dif, and the span grows.
						int dif = insertShapeList[outsideInsert].Start + insertShapeList[outsideInsert].Count - (refShapeList[outsideRef].Start + refShapeList[outsideRef].Count);
						insertInfo.span.Count -= dif;
					}
				}
			}


			// New idea for offset 
			// Check if a YC with this color is following
			int tmpInsertIndex = rowIndexInsert;
			bool offsetOverFollowingYcs = false;
			if (insertInfo.isKnitIn)
			{
				// Skipped for the first visual row, so an offset there is always kept.
				if (startVRow > 0)
				{
					IRowData ycRow = FindPreviousYcInPattern(State.GetRowByIndex(insertInfo.refRow.RowIndex), insertInfo.tableItemYc.Key);

					// If a YC of the same key lies at or above the chosen insert row, insertion
					// falls back to the reference row and the offset is dropped.
					if (ycRow != null && ycRow.RowIndex >= rowIndexInsert)
					{
						tmpInsertIndex = insertInfo.refRow.RowIndex;
						offsetOverFollowingYcs = true;

						if (!isExtraRow && repacementApplicable)
						{
							repacementApplicable = false; // row above has to be left untouched
						}
						
						// Each (column, row) pair is recorded only once in the offset-ignored
						// lists, however often the method runs for it.
						if (techRowOffset != 0)
						{
							// Add logs for offset ignore
							(uint?, uint, ControlDataKind?) pinPosition = (State.GetColumnByIndex(insertInfo.span.Start).ColumnId, insertInfo.refRow.RowId, null);
							
							if (!offsetIgnoredPinPositions.Any(x =>
								    x.Item1 == pinPosition.Item1 && x.Item2 == pinPosition.Item2))
							{
								offsetIgnoredPinPositions.Add(pinPosition);
								offsetIgnoredList.Add(searchSyntaxGenerator.SearchRowById(insertInfo.refRow.RowId));
							}
						}
					}
				}
			}
			else if (startVRow < visualRowRanges.Length - 1)
			{
				// Knit-out: searches from the last physical row of the following visual row; if
				// the YC found lies at or below the insert row, the method returns without
				// inserting anything.
				Range<int> visRange = visualRowRanges.ElementAt(startVRow + 1);
				IRowData ycRow = FindNextYcInPattern(State.GetRowByIndex(visRange.To), insertInfo.tableItemYc.Key);
				if (ycRow != null && ycRow.RowIndex <= rowIndexInsert)
				{
					return;
				}
			}
						
			// Add 1 row
			isExtraRow |= repacementApplicable;


			// Steps through the processing order. Example: with three entries and repeated calls
			// for the same visual row and side, the index runs 0, 1, 2, 0; a new visual row or
			// side resets it to 0. With an empty order the index stays at -1.
			if (currVRow != actVRowIndex || side != actSide)
			{
				actVRowIndex = currVRow;
				actSide = side;
				if (processingOrder.Any())
				{
					actProcessingOrderIndex = 0;
				}
			}
			else
			{
				if (processingOrder.Any())
				{
					actProcessingOrderIndex++;

					if (actProcessingOrderIndex >= processingOrder.Count)
					{
						actProcessingOrderIndex = 0;
					}
				}
			}

			// shapeEnd is the last column covered by both the insert span and the last shape.
			// Example: span Start 5 Count 20 ends at 24, last shape Start 0 Count 18 ends at 17,
			// so shapeEnd is 17; with no shapes it stays 0.
			int shapeEnd = 0;
			shapeEdges = insertInfo.refRow.GetInsideShapeSpansWithPieceNumbers().ToArray();
			if (shapeEdges.Length != 0)
			{
				PhxSpan<int> lastShape = shapeEdges.Last().Item1;
				shapeEnd = Math.Min(insertInfo.span.Start + insertInfo.span.Count - 1, lastShape.Start + lastShape.Count - 1);
			}

			uint startColumnId;
			// startColumnId is used only as the column of the pin positions recorded when no tile
			// is found; knit-in takes the opposite end from knit-out for the same direction.
			if (insertInfo.isKnitIn)
			{
				startColumnId = insertInfo.direction == CarriageDirection.LeftToRight
					? State.GetColumnByIndex(shapeEnd).ColumnId
					: State.GetColumnByIndex(insertInfo.span.Start).ColumnId;
			}
			else
			{
				startColumnId = insertInfo.direction == CarriageDirection.LeftToRight
					? State.GetColumnByIndex(insertInfo.span.Start).ColumnId
					: State.GetColumnByIndex(shapeEnd).ColumnId;
			}

			// kwParts is a field refilled here with the insert span split into pieces inside each
			// shape and pieces in gaps between shapes.
			kwParts.Clear();

			PhxSpan<int> ii = default;
			for (int i = 0; i < shapeEdges.Length; i++)
			{
				var (currSpan, _, pieceNumber) = shapeEdges[i];

				bool addedOutSideWS = true;
				
				if (i > 0)
				{
					// between shapes
					int spanEndSoFar = shapeEdges[i - 1].Item1.Start + shapeEdges[i - 1].Item1.Count - 1;
					// A gap exists only when at least one column separates the shapes. Example:
					// previous shape ends at 19 and this one starts at 25, giving gap Start 20
					// Count 5.
					if (currSpan.Start - spanEndSoFar > 1)
					{
						ii.Start = spanEndSoFar + 1;
						ii.Count = currSpan.Start - spanEndSoFar - 1;

						if (SpansOverlap(insertInfo.span, ii, false, out PhxSpan<int> overlap))
						{
							var outsideShapePart = new KwPart
							{
								kwPieceNumber = pieceNumber,
								isOutsideShape = true,
								span = overlap
							};

							kwParts.Add(outsideShapePart);
						}
					}
					else
					{
						// Adjacent shapes: the inside piece of this shape is merged into the last
						// recorded part instead of starting a new one; the first shape always
						// starts a new part.
						addedOutSideWS = false;
					}
				}
				
				if (SpansOverlap(insertInfo.span, currSpan, false, out var part))
				{
					// within shape
					if (addedOutSideWS)
					{
						var insideShapePart = new KwPart
						{
							kwPieceNumber = pieceNumber,
							isOutsideShape = false,
							span = part
						};
	
						kwParts.Add(insideShapePart);
					}
					else
					{
						if (kwParts.Count == 0)
						{
							var insideShapePart = new KwPart
							{
								kwPieceNumber = pieceNumber,
								isOutsideShape = false,
								span = part
							};
							kwParts.Add(insideShapePart);
						}
						else
						{
							// Example: shapes 0..9 and 10..19 are adjacent and the span covers
							// 5..15; the first part is Start 5 Count 5, then Count 6 is added,
							// giving Count 11.
							kwParts.Last().span.Count += part.Count;
						}
					}
				}		
			}

			// Gap parts are not counted; a tile must have two search row ranges per inside part.
			int kwPartCount = kwParts.Count(x => x.isOutsideShape == false);

			// Append Extra Knit-Row after in, if no tiles without repetition
			List<KeTile> tiles = regionizedKe.GetTilesOfKe(0, regionizedKe.StateData.NrOfRows - 1).ToList().FindAll(
				e => e.AttribValues.Side != null && e.AttribValues.Side == insertInfo.side && e.AttribValues
					     .Directions != null && e.AttribValues.Directions.Contains(insertInfo.direction));
			
			// Each filter step below that leaves no tile records the pin position and a search
			// string under the element's name and returns; both dictionaries are created together
			// on first use for that name.
			if (!tiles.Any())
			{
				// Immediately trying to add a knit in without tile, can only be as a result of reading the wrong KE
				(uint?, uint, ControlDataKind?) pinPosition = (startColumnId, insertInfo.refRow.RowId, null);
				
				if (!noTileWithDirectionPinPositions.ContainsKey(regionizedKe.MetaData.Name))
				{
					noTileWithDirectionPinPositions[regionizedKe.MetaData.Name] = new List<(uint?, uint, ControlDataKind?)>();
					noTileWithDirectionList[regionizedKe.MetaData.Name] = new List<string>();
				}
				
				noTileWithDirectionPinPositions[regionizedKe.MetaData.Name].Add(pinPosition);
				noTileWithDirectionList[regionizedKe.MetaData.Name].Add(searchSyntaxGenerator.SearchRowById(insertInfo.refRow.RowId));
				return;
			}

			// find tiles, where the complete repetition is matching
			tiles = tiles.FindAll(e => e.SearchRowRanges.Count == kwPartCount * 2);

			if (!tiles.Any())
			{
				// tiles give invalid repetition width
				(uint?, uint, ControlDataKind?) pinPosition = (startColumnId, insertInfo.refRow.RowId, null);
				
				if (!noTileWithRepWidthPinPositions.ContainsKey(regionizedKe.MetaData.Name))
				{
					noTileWithRepWidthPinPositions[regionizedKe.MetaData.Name] = new List<(uint?, uint, ControlDataKind?)>();
					noTileWithRepWidthList[regionizedKe.MetaData.Name] = new List<string>();
				}
				
				noTileWithRepWidthPinPositions[regionizedKe.MetaData.Name].Add(pinPosition);
				noTileWithRepWidthList[regionizedKe.MetaData.Name].Add(searchSyntaxGenerator.SearchRowById(insertInfo.refRow.RowId));
				return;
			}

			// Select tiles, where the needed knit rows are correctly divisible
			List<KeTile> ownTiles2 = new List<KeTile>();
			int          neededRows;
			// Counts knit rows from the first 2531 row up to, but not including, a second 2531
			// row; if that yields zero, all knit rows of the tile are counted. Example: rows
			// [knit, 2531 knit, knit, 2531 knit] give 2.
			foreach (KeTile t in tiles)
			{
				neededRows = 0;
				bool isPlatingAfter = false;
				foreach (KeTile.RowData v in t.RowList)
				{
					if (v.SymbolId == (SymbolId)2531)
					{
						if (isPlatingAfter)
						{
							// only first plating row matters
							break;
						}

						isPlatingAfter = true;
					}

					if (isPlatingAfter && v.IsKnittingInRow)
					{
						neededRows++;
					}
				}

				if (neededRows == 0)
				{
					foreach (KeTile.RowData v in t.RowList)
					{
						if (v.IsKnittingInRow)
						{
							neededRows++;
						}
					}
				}

				// The tile must provide exactly one knit row per entry of rowsInTile.
				if (neededRows == rowsInTile.Count)
				{
					// only add rows matching YC count
					ownTiles2.Add(t);
				}
			}

			tiles = ownTiles2;

			if (!tiles.Any())
			{
				// tiles give invalid repetition width
				(uint?, uint, ControlDataKind?) pinPosition = (startColumnId, insertInfo.refRow.RowId, null);
				
				if (!noTileWithMatchingYcCountPinPositions.ContainsKey(regionizedKe.MetaData.Name))
				{
					noTileWithMatchingYcCountPinPositions[regionizedKe.MetaData.Name] = new List<(uint?, uint, ControlDataKind?)>();
					noTileWithMatchingYcCountList[regionizedKe.MetaData.Name] = new List<string>();
				}
				
				noTileWithMatchingYcCountPinPositions[regionizedKe.MetaData.Name].Add(pinPosition);
				noTileWithMatchingYcCountList[regionizedKe.MetaData.Name].Add(searchSyntaxGenerator.SearchRowById(insertInfo.refRow.RowId));
				return;
			}

			// Add 3 row
			neededRows = rowsInTile.Count; 
			
			// Append Extra Knit-Row if processing order, previous side
			if (processingOrder.Any())
			{
				// try without phase number 
				tiles = tiles.FindAll(e => e.AttribValues.ProcessingOrder != null &&
				                           e.AttribValues.ProcessingOrder == processingOrder[actProcessingOrderIndex]);

				// Append Extra Knit-Row, if no tiles with processing order
				if (!tiles.Any())
				{
					(uint?, uint, ControlDataKind?) pinPosition = (startColumnId, insertInfo.refRow.RowId, null);
				
					if (!noTileProcessingOrderPinPositions.ContainsKey(regionizedKe.MetaData.Name))
					{
						noTileProcessingOrderPinPositions[regionizedKe.MetaData.Name] = new List<(uint?, uint, ControlDataKind?)>();
						noTileProcessingOrderList[regionizedKe.MetaData.Name] = new List<string>();
					}
				
					noTileProcessingOrderPinPositions[regionizedKe.MetaData.Name].Add(pinPosition);
					noTileProcessingOrderList[regionizedKe.MetaData.Name].Add(searchSyntaxGenerator.SearchRowById(insertInfo.refRow.RowId));
					return;
				}
			}

			// The extra-row filter runs only when several tiles remain; a single tile is kept
			// whatever its IsExtraRow value, and an empty result falls through to the no-tile
			// record.
			if (tiles.Count > 1)
			{
				// try to find a tile fitting for extra / no extra case
				tiles = tiles.FindAll(e => e.AttribValues.IsExtraRow == isExtraRow);
			}

			currTile = tiles.FirstOrDefault();
			if (currTile == null)
			{
				// In: Tile not found - ignore
				(uint?, uint, ControlDataKind?) pinPosition = (startColumnId, insertInfo.refRow.RowId, null);
				
				if (!noTilePinPositions.ContainsKey(regionizedKe.MetaData.Name))
				{
					noTilePinPositions[regionizedKe.MetaData.Name] = new List<(uint?, uint, ControlDataKind?)>();
					noTileList[regionizedKe.MetaData.Name] = new List<string>();
				}
				
				noTilePinPositions[regionizedKe.MetaData.Name].Add(pinPosition);
				noTileList[regionizedKe.MetaData.Name].Add(searchSyntaxGenerator.SearchRowById(insertInfo.refRow.RowId));
				return;
			}

			// colorsToInsert is a field filled with one (YC color, design color) pair per row
			// entry, in rowsInTile order.
			colorsToInsert.Clear();

			/* Fill color list with colors that go with pattern
			 * These colors will be used to fill knit in and knit out rows
			 */
			int k = neededRows / rowsInTile.Count;

			foreach (KnitInsertInfo r in rowsInTile)
			{
				for (int i = 0; i < k; i++)
				{
					colorsToInsert.Add((r.ycDefinitionColor, r.designColor));
				}
			}

			knitRowsInserted = 0;
			
			// SplitKeTile must yield one tile per kw part; otherwise the method returns without a
			// message and before the visual row is recorded.
			List<KeTile> taggedTiles = SplitKeTile(currTile);

			if (taggedTiles.Count != kwParts.Count)
			{
				return;
			}
			
			InsertedRows insertedRow;
			insertedRow.visualRowNr = insertInfo.refRow.VisualRowNumber;
			insertedRow.designColor = insertInfo.designColor;
			insertedRow.ycDefinitionColor = insertInfo.ycDefinitionColor;
			visualRowsWithKnitInOut.Add(insertedRow);

			var rowsWithSymbolIds = new List<RowWithSymbolId>();

			InfoForInsert infoKW = new()
			{
				insertRangesOfKe = new List<InsertInfo>(),
				rows             = new List<RowInfo>()
			};
			
			// insertInfo.span is overwritten for each part below and restored after the loop.
			PhxSpan<int> originalSpan = insertInfo.span;

			IPatternElementData combinedPe = null;
			int needleOffset = 0;

			bool matchingTileFound = false;
			var partRanges = new List<InsertInfo>();
			
			// Each kw part gets its own tile, insert ranges and, once matching is on, its own
			// matcher result.
			for (int i = 0; i < kwParts.Count; i++)
			{		
				currTile = taggedTiles[i];
				var kwPart = kwParts[i];

				insertInfo.span = kwPart.span;
					
				infoKW.insertRangesOfKe.Clear();
				// Ranges of every part are collected in partRanges, which replace the combined
				// range when no part is matched.
				ComputeInsertRangesKW(insertInfo, infoKW.insertRangesOfKe, false);
				partRanges.AddRange(infoKW.insertRangesOfKe);
			
				// Once a tile with symbol 2531 is seen, matching stays on for all later parts;
				// parts before it are not copied into the combined element.
				matchingTileFound |= currTile.RowList.Find(entry => entry.SymbolId == (SymbolId)2531) != null;

				if (matchingTileFound)
				{
					// new matcher structure
					matcher.InsertInfo = new();

					var list = new List<MatchingInsertInfo>();

					foreach (InsertInfo i2 in infoKW.insertRangesOfKe)
					{
						var x = new MatchingInsertInfo()
						{
							countInsert = i2.countInsert,
							fromPosKe   = i2.fromPosKe,
							length      = i2.length,
							toPosState  = i2.toPosState
						};

						list.Add(x);
					}

					matcher.InsertInfo = list;
					
					IRowData refMatchingRow = insertInfo.refRow;
					// The matcher compares against prevRow when an offset or extra row moved the
					// target, unless the offset was dropped for a following YC.
					if (!offsetOverFollowingYcs && (techRowOffset > 0 || isExtraRow))
					{
						refMatchingRow = prevRow;
					}
					
					matchingPe = matcher.MatchRange(refMatchingRow,
						insertInfo.span,
						currTile,regionizedKe,  out bool[] addNeedlesInLine, ableFabric, -1, int.MaxValue);

					// Created once per call, as wide as the whole original span and as tall as the
					// first match; later matches are assumed to have that row count.
					if (combinedPe == null)
					{
						combinedPe = State.PatternProject.PatternElementCollection.CreatePatternElement();
						combinedPe.CreatePatternElement(originalSpan.Count, matchingPe.StateData.Rows.Count);
					}

					// Added needles must form one contiguous run. Example: [F,T,T,F] is complete,
					// [F,T,T,F,T] records an incomplete match, and all false records no match.
					if (addNeedlesInLine.Any(x => x))
					{
						// a gap between added needles means the match is incomplete
						bool addStarted = false;
						bool gapFound   = false;
						foreach (bool added in addNeedlesInLine)
						{
							if (added && !addStarted)
							{
								addStarted = true;
							}

							if (!added && !gapFound && addStarted)
							{
								gapFound = true;
							}

							if (added && gapFound)
							{
								(uint?, uint, ControlDataKind?) pinPosition = (State.GetColumnByIndex(insertInfo.span.Start).ColumnId, insertInfo.refRow.RowId, null);
								incompleteMatchPinPositions.Add(pinPosition);
								incompleteMatchList.Add(searchSyntaxGenerator.SearchRowById(insertInfo.refRow.RowId));
								break;
							}
						}
					}
					else
					{
						(uint?, uint, ControlDataKind?) pinPosition = (State.GetColumnByIndex(insertInfo.span.Start).ColumnId, insertInfo.refRow.RowId, null);
						notMatchedPinPositions.Add(pinPosition);
						noMatchList.Add(searchSyntaxGenerator.SearchRowById(insertInfo.refRow.RowId));
					}

					// copy the matched part into the combined pattern element
					for (int z = 0; z < matchingPe.StateData.Rows.Count; z++)
					{
						IRowData sourceRow = matchingPe.StateData.Rows[z];
						IRowData targetRow = combinedPe.StateData.Rows[z];

						var front   = sourceRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
						var rear    = sourceRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
						var frontRw = targetRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
						var rearRw  = targetRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
						var offsetX   = sourceRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX);
						var offsetY   = sourceRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY);
						var offsetXRw = targetRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
						var offsetYRw = targetRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
						var keKey   = sourceRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);
						var keKeyRw = targetRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();

						for (int n = 0; n < matchingPe.StateData.NrOfNeedles; n++)
						{
							frontRw[n + needleOffset]   = front[n];
							rearRw[n + needleOffset]    = rear[n];
							keKeyRw[n + needleOffset]   = keKey[n];
							offsetXRw[n + needleOffset] = offsetX[n];
							offsetYRw[n + needleOffset] = offsetY[n];
						}

						targetRow.Set(NeedleDataKind.NeedleActionFront, frontRw);
						targetRow.Set(NeedleDataKind.NeedleActionRear, rearRw);
						targetRow.Set(NeedleDataKind.KeOffsetX, offsetXRw);
						targetRow.Set(NeedleDataKind.KeOffsetY, offsetYRw);
						targetRow.Set(NeedleDataKind.KeKey, keKeyRw);
					}

					// Only matched parts advance the offset.
					needleOffset += matchingPe.StateData.NrOfNeedles;
				}
			
			}

			// combinedPe is null when no tile had symbol 2531. The ranges of every part, each
			// computed from its own tile, are then taken from the knitting element instead.
			var k1 = new InsertInfo
			{
				countInsert    = 1,
				fromPosKe      = 0,
				length = combinedPe?.StateData.NrOfNeedles ?? originalSpan.Count,
				toPosState     = originalSpan.Start,
				designColor    = insertInfo.designColor,
				ycDefinitionColor = insertInfo.ycDefinitionColor
			};
			
			infoKW.insertRangesOfKe.Clear();
			// With a combined element a single range covers the whole original span starting at KE
			// position 0.
			if (combinedPe != null)
			{
				infoKW.insertRangesOfKe.Add(k1);
			}
			else
			{
				infoKW.insertRangesOfKe.AddRange(partRanges);
			}

			// After matching, rows come from rows with "MatchingRowInfo" metadata in the last
			// matcher result, mapped to the same row index of the combined element; the metadata
			// value gives the symbol.
			if (matchingTileFound)
			{
				for (int i = 0; i < matchingPe.StateData.Rows.Count; i++)
				{
					var customMetaData = matchingPe.StateData.Rows[i].MetaData.GetCustomMetaData("MatchingRowInfo");

					if (customMetaData != null)
					{
						RowWithSymbolId t = new RowWithSymbolId();

						if (customMetaData.Value != null)
						{
							t.symbolId = (SymbolId)customMetaData.Value;
						}

						t.row = combinedPe.StateData.Rows[i];
						rowsWithSymbolIds.Add(t);
					}
				}
			}
			else
			{
				// Without matching, every tile row with a non-zero symbol other than 2563 is taken
				// directly from the knitting element by its row index.
				foreach (var rowsEntry in currTile.RowList.Where(
					         e => (ushort)e.SymbolId != 0 && e.SymbolId != (SymbolId)2563))
				{
					RowWithSymbolId s = new RowWithSymbolId();
					
					s.symbolId = rowsEntry.SymbolId;
					s.row      = regionizedKe.StateData.GetRowByIndex(rowsEntry.RowIndex);
					rowsWithSymbolIds.Add(s);
				}
			}

			insertInfo.span = originalSpan;
			// matchingPe now refers to the combined element, not to the last single match.
			matchingPe = combinedPe;
			// here we store state if out for cast-off occurred before
			savedRefRow = State.CreateUnattachedRow(false);
			// The snapshot of the untouched reference row is the source of the control data copied
			// into each inserted row below.
			insertInfo.refRow.CopyTo(savedRefRow, true);
			
			bool kickBackDone  = false;
			bool kickBackDone2 = false;

			// Only the first 2534 row is written, onto the reference row itself; for an extra row
			// the loop stops before a knot is queued.
			foreach (RowWithSymbolId t in rowsWithSymbolIds)
			{
				if (t.symbolId == (SymbolId)2534)
				{
					// Set kw from rowsWithSymbolId into pattern
					RowInfo info = new()
					{
						rowInPattern = insertInfo.refRow,
						rowInKe =
							new RowWithSymbolId
							{
								row      = t.row,
								symbolId = t.symbolId
							}
					};
					infoKW.rows.Clear();
					infoKW.rows.Add(info);
					
					SetKeDataToPatternKW(infoKW, matchingTileFound,insertInfo.isKnitIn,false,insertInfo.isPlating,insertInfo.isAutarkic,false, isOverWriteOtherColors);

					if (insertInfo.isKnitIn)
					{
						InsertedKnitInRow insertedKnitInRow = new() { insertedRow = setRow, refRow = insertInfo.refRow };
						knitInRowsAlreadyInserted.Add(insertedKnitInRow);

					}

					CheckStitchLengthKW(insertInfo, infoKW);

					if (isExtraRow)
					{
						break;
					}

					// For knit-in the knot uses KnitIn's begin element and KnitIn's column offset;
					// for knit-out, KnitOut's end element and KnitOut's offset.
					UnionKeKeyOrId knotStitchInKeyOrId = tableColorRef.KnitOut.GetBindingOrKnotAtColorFieldEndKnittingElement();

					UnionKeKeyOrId knotStitchOutKeyOrId = tableColorRef.KnitIn.GetBindingOrKnotAtColorFieldBeginKnittingElement();

					short knotHorizontalInOffset  = tableColorRef.KnitIn.GetKnotColumnOffset();
					short knotHorizontalOutOffset = tableColorRef.KnitOut.GetKnotColumnOffset();

					RowForKnot refRowKnot = new()
					{
						row             = insertInfo.refRow,
						colorFieldRefRow = insertInfo.refRow,
						isBegin         = !insertInfo.isKnitIn,
						isProtectionRow = false,
						side            = insertInfo.side,
						designColor     = insertInfo.designColor,
						ycColor         = insertInfo.ycDefinitionColor,
						singleDesignColor = tmpKey,
						singleYcColor   = insertInfo.tableItemYc.Key,
						keyOrId        = insertInfo.isKnitIn ? knotStitchOutKeyOrId : knotStitchInKeyOrId,
						horizontalOffset = insertInfo.isKnitIn ? knotHorizontalInOffset : knotHorizontalOutOffset,
						verticalOffset = 0,
						isExtraRow = false,
						refPos = insertInfo.posKickBack
					};

					// Set needle instructions for repack rows
					refRowsForKnots.Add(refRowKnot);

					break;
				}
			}

			// 2536 entries record the id of the latest overwrite row, or the reference row's id
			// before any is found; knit-in uses these ids later as insert positions.
			uint actRowId = insertInfo.refRow.RowId;
			List<uint> castOffRows = new();
			for (int i = 0; i < rowsWithSymbolIds.Count; i++)
			{
				RowWithSymbolId t = rowsWithSymbolIds[i];

				if (t.symbolId == (SymbolId)2536)
				{
					// CastOff
					castOffRows.Add(actRowId);
				}
				else if (t.symbolId == (SymbolId)2535)
				{
					IRowData newRow;

					// Overwrite rows are chained through insertInfo.overWriteRow; a null result
					// resets the chain, so the next 2535 entry searches again from setRow.
					if (insertInfo.overWriteRow == null)
					{
						newRow = GetNextOverwriteRow(setRow, insertInfo.ycDefinitionColor);
						insertInfo.overWriteRow = newRow;
					}
					else
					{
						newRow = GetNextOverwriteRow(insertInfo.overWriteRow, insertInfo.ycDefinitionColor);
						insertInfo.overWriteRow = newRow;
					}

					if (newRow != null)
					{
						actRowId = newRow.RowId;

						RowInfo info = new()
						{
							rowInPattern = newRow,
							rowInKe =
								new RowWithSymbolId
								{
									row      = t.row,
									symbolId = t.symbolId
								}
						};
						infoKW.rows.Clear();
						infoKW.rows.Add(info);

						SetKeDataToPatternKW(infoKW, matchingTileFound,insertInfo.isKnitIn,false,insertInfo.isPlating,insertInfo.isAutarkic,false, false);
					}
				}
			}

			// Reversing both lists keeps each 2536 entry paired with its recorded row id; the 2534
			// index is searched after the reversal.
			if (insertInfo.isKnitIn)
			{
				// knit-in rows are inserted bottom up, so process them in reverse order
				rowsWithSymbolIds.Reverse();
				castOffRows.Reverse();
			}
			else if (insertInfo.doKickBack)
			{
				// Now set KICK-BACK
				// knit-Out
				int actualyVisRowNr = insertInfo.refRow.VisualRowNumber;
				int actualRowIndex  = insertInfo.refRow.RowIndex + 1;

				if (actualRowIndex < State.NrOfRows)
				{
					IRowData testRow     = State.GetRowByIndex(actualRowIndex);
					int      testVisualRowNr = testRow.VisualRowNumber;

					while (testVisualRowNr == actualyVisRowNr)
					{
						var ycRowColorRangesMetaData = testRow.MetaData.GetCustomMetaData("YcColorRanges");
					
						List<YcRangeInfo> ycRowColorRanges = (List<YcRangeInfo>)ycRowColorRangesMetaData?.Value;

						if (ycRowColorRanges != null)
						{
							// next YC is on the spot, so no kick-back
							if (ycRowColorRanges.Any(r =>
									SpansOverlap(r.Span, insertInfo.span, true, out var result)))
							{
								insertInfo.doKickBack = false;
							}
						}


						actualRowIndex++;
						if (actualRowIndex >= State.NrOfRows)
						{
							break;
						}

						testRow     = State.GetRowByIndex(actualRowIndex);
						testVisualRowNr = testRow.VisualRowNumber;
					}
				}
			}

			//
			// Now set Carriage direction and buildup modifications from rowsWithSymbolId into Rows
			int rowsWithSymbolIdCounter = 0;

			// -1 means the tile has no 2534 row, and the simpler insertion branch further down is
			// used.
			int castOffRowSymbolIndex = rowsWithSymbolIds.FindIndex(e => e.symbolId == (SymbolId)2534);

			IRowData newKickBackLoopYarnRow = null;

			// Knit-out: toggles a flag for each knit 2536 row after the 2534 row, or for every one
			// when there is none; an even, non-zero count flips the starting direction. Example:
			// two such rows flip it, three do not.
			if (insertInfo.isKnitIn == false)
			{
				bool    direction      = true;
				int idx = 0;
				foreach (RowWithSymbolId rws in rowsWithSymbolIds)
				{
					if (rws.symbolId == (SymbolId)2536)
					{
						// CastOff
						if (castOffRowSymbolIndex != -1)
						{
							if (rowsWithSymbolIdCounter > castOffRowSymbolIndex)
							{
								if (rws.row.IsKnitRow)
								{
									direction = !direction;
									idx++;
								}
							}
						}
						else if (rws.row.IsKnitRow)
						{
							direction = !direction;
							idx++;
						}
					}
					
					rowsWithSymbolIdCounter++;
				}

				if (idx > 0 && direction)
				{
					// alternating, but direction from row above, also for modified part
					currDirection = currDirection == CarriageDirection.RightToLeft
						? CarriageDirection.LeftToRight
						: CarriageDirection.RightToLeft;
				}

				rowsWithSymbolIdCounter = 0;
			}

			bool doneKickBack = false;
			if (castOffRowSymbolIndex != -1)
			{
				// Counting below applies only to knit-in, so for knit-out castOffCounter stays 0
				// and this flip never happens.
				int  castOffListIndex  = 0;
				int  castOffCounter    = 0;
				int  castOffRowCounter = 0;
				foreach (RowWithSymbolId rws in rowsWithSymbolIds)
				{
					if (rws.symbolId == (SymbolId)2536 && insertInfo.isKnitIn)
					{
						if (rowsWithSymbolIdCounter < castOffRowSymbolIndex)
						{
							if (rws.row.IsKnitRow)
							{
								castOffRowCounter++;
							}
						}
						else if (rws.row.IsKnitRow)
						{
							castOffCounter++;
						}
					}

					rowsWithSymbolIdCounter++;
				}

				// Example: knit-in with four knit 2536 rows after the 2534 row flips the
				// direction; with three it does not.
				if (castOffCounter > 0 && castOffCounter % 2 == 0)
				{
					// equal amount of knitting and kicking rows. Times two due to the bookkeeping.
					currDirection = currDirection == CarriageDirection.RightToLeft
						? CarriageDirection.LeftToRight
						: CarriageDirection.RightToLeft;
				}

				rowsWithSymbolIdCounter = 0;
				// Inserts one row per 2536 entry, in list order, writing the tile row's data into
				// it.
				foreach (RowWithSymbolId rws in rowsWithSymbolIds)
				{
					if (rws.symbolId == (SymbolId)2536)
					{
						if (insertInfo.isKnitIn)
						{
							// Use the list of modified rows, otherwise we might insert the same cast off row twice
							if (rowsWithSymbolIdCounter < castOffRowSymbolIndex)
							{
								// Knit-in rows before the 2534 entry are inserted at the recorded
								// row ids, taken in order from the reversed castOffRows.
								actRowId = castOffRows[castOffListIndex++];
								int rowIndex = State.GetRowByUid(actRowId).RowIndex;
								setRow = State.InsertRows(rowIndex, 1, true, false, false).First();
								CopyControlDataFromOrgRowToInsertedRow(savedRefRow, setRow);
							}
							else
							{
								State.GetRowByIndex(tmpInsertIndex);
								// Knit-in rows after the 2534 entry are inserted at
								// tmpInsertIndex, which does not move here; the first of them
								// becomes the kick-back loop-yarn row.
								setRow = State.InsertRows(tmpInsertIndex, 1, false, false, false).First();
								CopyControlDataFromOrgRowToInsertedRow(savedRefRow, setRow);

								if (!kickBackDone2)
								{
									newKickBackLoopYarnRow = setRow;
									kickBackDone2          = true;
								}
							}
							
							InsertedKnitInRow insertedKnitInRow = new() { insertedRow = setRow, refRow = insertInfo.refRow };
							knitInRowsAlreadyInserted.Add(insertedKnitInRow);
						}
						else
						{
							if (rowsWithSymbolIdCounter < castOffRowSymbolIndex)
							{
								// Knit-out rows before the 2534 entry are inserted at the
								// reference row's current index.
								setRow = State.InsertRows(insertInfo.refRow.RowIndex, 1, false, false, false).First();
								CopyControlDataFromOrgRowToInsertedRow(savedRefRow, setRow);
							}
							else
							{
								// Knit-out rows after the 2534 entry are stacked: tmpInsertIndex
								// moves to each inserted row, and rowIndexInsert follows it when
								// the two were equal.
								setRow = State.InsertRows(tmpInsertIndex, 1, true, false, false).First();
								CopyControlDataFromOrgRowToInsertedRow(savedRefRow, setRow);

								if (rowIndexInsert == tmpInsertIndex)
								{
									rowIndexInsert = setRow.RowIndex;
								}

								tmpInsertIndex = setRow.RowIndex;

								if (!kickBackDone2)
								{
									newKickBackLoopYarnRow = setRow;
								}
							}

							KnitOutRowInfo knitOutRow = new()
							{
								rowInserted = setRow,
								shiftValue  = 0
							};

							knitOutRowsAlreadyInserted.Add(knitOutRow);
							
							kickBackDone2 = true;
						}

						// Only the first knit row queues a knot: an existing record for the same
						// YC key, begin flag and reference row that lies lower in the pattern is
						// moved to this row; otherwise a new record is added.
						if (!doneKickBack && rws.row.IsKnitRow)
						{
							UnionKeKeyOrId knotStitchInKeyOrId = tableColorRef.KnitOut.GetBindingOrKnotAtColorFieldEndKnittingElement();

							UnionKeKeyOrId knotStitchOutKeyOrId = tableColorRef.KnitIn.GetBindingOrKnotAtColorFieldBeginKnittingElement();

							short knotHorizontalInOffset  = tableColorRef.KnitIn.GetKnotColumnOffset();
							short knotHorizontalOutOffset = tableColorRef.KnitOut.GetKnotColumnOffset();

							RowForKnot rowForKnot = refRowsForKnots.FirstOrDefault(x =>
								x.singleYcColor.Key == insertInfo.tableItemYc.Key.Key
								&& x.isBegin == !insertInfo.isKnitIn
								&& x.colorFieldRefRow == insertInfo.refRow
								&& x.row.RowIndex > setRow.RowIndex
							);

							bool addRow = rowForKnot == null;

							rowForKnot ??= new RowForKnot();

							rowForKnot.row             = setRow;
							rowForKnot.colorFieldRefRow = insertInfo.refRow;
							rowForKnot.isBegin         = !insertInfo.isKnitIn;
							rowForKnot.isProtectionRow = false;
							rowForKnot.side            = insertInfo.side;
							rowForKnot.designColor     = insertInfo.designColor;
							rowForKnot.ycColor         = insertInfo.ycDefinitionColor;
							rowForKnot.singleDesignColor = tmpKey;
							rowForKnot.singleYcColor   = insertInfo.tableItemYc.Key;
							rowForKnot.keyOrId        = insertInfo.isKnitIn ? knotStitchOutKeyOrId : knotStitchInKeyOrId;
							rowForKnot.isExtraRow = isExtraRow;
							rowForKnot.horizontalOffset = insertInfo.isKnitIn ? knotHorizontalInOffset : knotHorizontalOutOffset;
							rowForKnot.verticalOffset = 0;

							// Set needle instructions for kickback rows
							if (addRow)
							{
								refRowsForKnots.Add(rowForKnot);
							}

							doneKickBack = true;
						}

						// Outside-form data comes from the neighbor on the far side: the row after
						// for knit-in, the row before for knit-out.
						IRowData copyRow = insertInfo.isKnitIn
							? State.GetNextRow(setRow)
							: State.GetPreviousRow(setRow);
						
						sharedMethods.CopyOutsideFormInformation(copyRow, setRow, insertInfo.isFullWidth,insertInfo.fabricPieceNumber);

						bool kickBack = insertInfo.doKickBack;
						
						//
						// Set carriage direction:
						// The best algorithm would MODIFY the existing pattern steps, not INSERT new ones (speed)
						// For now, this one is good enough
						if (rws.row.IsKnitRow)
						{
							// knit row? Set carriage direction from insertParameters and invert it
							var carriageDirectionMetaData =
								setRow.GetOrDefault<IControlDataCarriageDirection>(
									ControlDataKind.CarriageDirection);

							var carriageDirectionWriteable = carriageDirectionMetaData.GetWriteable();

							carriageDirectionWriteable.SetCarriageDirectionInstruction(currDirection);

							setRow.Set(ControlDataKind.CarriageDirection, carriageDirectionWriteable);

							currDirection = currDirection == CarriageDirection.RightToLeft
								? CarriageDirection.LeftToRight
								: CarriageDirection.RightToLeft;
						}

						// Set kw from rowsWithSymbolId into pattern
						RowInfo info = new()
						{
							rowInPattern = setRow,
							rowInKe =
								new RowWithSymbolId
								{
									row      = rws.row,
									symbolId = rws.symbolId
								}
						};
						infoKW.rows.Clear();
						infoKW.rows.Add(info);

						// Unlike the 2534 and 2535 writes, the sixth flag is true here, and the
						// overwrite flag is false.
						SetKeDataToPatternKW(infoKW, matchingTileFound,insertInfo.isKnitIn,false,insertInfo.isPlating,insertInfo.isAutarkic,true,false);
						if (kickBack)
						{
							// At most one kick-back request is queued per call, always for the
							// loop-yarn row.
							if (!kickBackDone && newKickBackLoopYarnRow != null)
							{
								// set needle instructions for knot kickback
								InsertInfoKickBack replaceRow = new()
								{
									designColor       = insertInfo.designColor,
									ycDefinitionColor = insertInfo.ycDefinitionColor,
									isKnitIn          = insertInfo.isKnitIn,
									posKickBack       = insertInfo.posKickBack,
									row               = newKickBackLoopYarnRow,
									vRowIndex         = currVRow,
									isPlating         = insertInfo.isPlating,
									isAutarkic        = insertInfo.isAutarkic,
									direction         = insertInfo.direction,
									isLeft            = side == AttribSide.LeftSide
								};

								rowsWithKickBack.Add(replaceRow);

								kickBackDone = true;
							}
						}

						// Non-transfer rows inserted for a full-width entry are recorded with
						// their own row id.
						if (insertInfo.isFullWidth && !setRow.IsTransferRow)
						{
							// FullWidthPinPositions
							(uint?, uint, ControlDataKind?) pinPosition = (State.GetColumnByIndex(insertInfo.span.Start).ColumnId, setRow.RowId, null);
							
							fullWidthPinPositions.Add(pinPosition);
							fullWidthList.Add(searchSyntaxGenerator.SearchRowById(setRow.RowId));
						}
					}

					rowsWithSymbolIdCounter++;
				}
			}
			else
			{
				// Without a 2534 entry, every 2536 row is inserted at tmpInsertIndex, and knit
				// rows all take insertInfo.direction without alternating.
				for (int i = 0; i < rowsWithSymbolIds.Count; i++)
				{
					RowWithSymbolId t = rowsWithSymbolIds[i];

					if (t.symbolId == (SymbolId)2536)
					{
						// CastOff
						if (insertInfo.isKnitIn)
						{
							setRow = State.InsertRows(tmpInsertIndex, 1, isMechanicalRow, false, false).First();
							CopyControlDataFromOrgRowToInsertedRow(savedRefRow, setRow);
							
							InsertedKnitInRow insertedKnitInRow = new() { insertedRow = setRow, refRow = insertInfo.refRow };
							knitInRowsAlreadyInserted.Add(insertedKnitInRow);

						}
						else
						{
							setRow = State.InsertRows(tmpInsertIndex, 1, isMechanicalRow, false, false).First();
							CopyControlDataFromOrgRowToInsertedRow(savedRefRow, setRow);

							if (rowIndexInsert == tmpInsertIndex)
							{
								rowIndexInsert = setRow.RowIndex;
							}

							tmpInsertIndex = setRow.RowIndex;

							KnitOutRowInfo knitOutRow = new()
							{
								rowInserted = setRow,
								shiftValue  = 0
							};

							knitOutRowsAlreadyInserted.Add(knitOutRow);
						}

						// The first inserted row becomes the loop-yarn row, whether knit-in or
						// knit-out.
						if (!kickBackDone2)
						{
							newKickBackLoopYarnRow = setRow;
							kickBackDone2          = true;
						}

						IRowData copyRow = insertInfo.isKnitIn
							? State.GetNextRow(setRow)
							: State.GetPreviousRow(setRow);

						sharedMethods.CopyOutsideFormInformation(copyRow, setRow, insertInfo.isFullWidth,insertInfo.fabricPieceNumber);
						
						bool kickBack = insertInfo.doKickBack;
						
						// Set carriage direction:
						if (t.row.IsKnitRow)
						{
							// knit row? Set carriage direction from insertParameters
							var carriageDirectionMetaData =
								setRow.GetOrDefault<IControlDataCarriageDirection>(
									ControlDataKind.CarriageDirection);

							var carriageDirectionWriteable = carriageDirectionMetaData.GetWriteable();

							carriageDirectionWriteable.SetCarriageDirectionInstruction(insertInfo.direction);

							setRow.Set(ControlDataKind.CarriageDirection, carriageDirectionWriteable);

							if (!doneKickBack)
							{
								UnionKeKeyOrId knotStitchInKeyOrId = tableColorRef.KnitOut.GetBindingOrKnotAtColorFieldEndKnittingElement();

								UnionKeKeyOrId knotStitchOutKeyOrId = tableColorRef.KnitIn.GetBindingOrKnotAtColorFieldBeginKnittingElement();

								short knotHorizontalInOffset  = tableColorRef.KnitIn.GetKnotColumnOffset();
								short knotHorizontalOutOffset = tableColorRef.KnitOut.GetKnotColumnOffset();

								// Unlike the other knot lookup, this one does not compare the YC
								// key.
								RowForKnot rowForKnot = refRowsForKnots.FirstOrDefault(x =>
									x.isBegin == !insertInfo.isKnitIn
									&& x.colorFieldRefRow == insertInfo.refRow
									&& x.row.RowIndex > setRow.RowIndex
								);

								var update = rowForKnot != null;
								
								rowForKnot ??= new RowForKnot();

								rowForKnot.row             = setRow;
								rowForKnot.colorFieldRefRow = insertInfo.refRow;
								rowForKnot.isBegin         = !insertInfo.isKnitIn;
								rowForKnot.isProtectionRow = false;
								rowForKnot.side            = insertInfo.side;
								rowForKnot.designColor     = insertInfo.designColor;
								rowForKnot.ycColor         = insertInfo.ycDefinitionColor;
								rowForKnot.singleDesignColor = tmpKey;
								rowForKnot.singleYcColor   = insertInfo.tableItemYc.Key;
								rowForKnot.keyOrId        = insertInfo.isKnitIn ? knotStitchOutKeyOrId : knotStitchInKeyOrId;
								rowForKnot.isExtraRow = isExtraRow;
								rowForKnot.horizontalOffset = insertInfo.isKnitIn ? knotHorizontalInOffset : knotHorizontalOutOffset;
								rowForKnot.verticalOffset = 0;

								// Set needle instructions for kickback rows
								if (!update)
								{
									refRowsForKnots.Add(rowForKnot);
								}

								doneKickBack = true;
							}
						}

						// Set kw from rowsWithSymbolId into pattern
						RowInfo info = new()
						{
							rowInPattern = setRow,
							rowInKe =
								new RowWithSymbolId
								{
									row      = t.row,
									symbolId = t.symbolId
								}
						};
						infoKW.rows.Clear();
						infoKW.rows.Add(info);

						SetKeDataToPatternKW(infoKW, matchingTileFound,insertInfo.isKnitIn,false,insertInfo.isPlating,insertInfo.isAutarkic,true, false);
						if (kickBack)
						{
							if (!kickBackDone && newKickBackLoopYarnRow != null)
							{
								// set needle instructions for knot kickback
								InsertInfoKickBack replaceRow = new()
								{
									designColor       = insertInfo.designColor,
									ycDefinitionColor = insertInfo.ycDefinitionColor,
									isKnitIn          = insertInfo.isKnitIn,
									posKickBack       = insertInfo.posKickBack,
									row               = newKickBackLoopYarnRow,
									vRowIndex         = currVRow,
									isPlating         = insertInfo.isPlating,
									isAutarkic        = insertInfo.isAutarkic,
									direction         = insertInfo.direction,
									isLeft            = side == AttribSide.LeftSide
								};

								rowsWithKickBack.Add(replaceRow);

								kickBackDone = true;
							}
						}
					}

					rowsWithSymbolIdCounter++;
				}
			}

			// Special Function to knit out waste part of cylinder fabric - describes in NCTechnology a switch
			// of method of taking off (bottom cap seamed on cylinder - production reasons)
			// so the two functions activate each other
			foreach (RowWithSymbolId rws in rowsWithSymbolIds)
			{
				// Each 2575 entry inserts one further row into a visual row moveRowOffset rows
				// above the current one, plus one more for knit-out; ranges are rebuilt because
				// rows were inserted above.
				if (rws.symbolId == (SymbolId)2575)// activate open loop function/yarn above protection row
				{
          
					visualRowRanges = State.GetVisualRowRanges(0, State.NrOfRows - 1);
					// Example: currVRow 4 and moveRowOffset 2 give visual row 6 for knit-in and 7
					// for knit-out.
					int currRow = currVRow + moveRowOffset;

					if(!insertInfo.isKnitIn)
					{
						currRow += 1;
					}

					int insertRow;
			
					// Beyond the last visual row, the row is inserted at the last visual row's
					// final index, with the flag set as for other end-of-pattern insertions.
					if (currRow >= visualRowRanges.Length)
					{
						// Special case to have start of the pattern
						insertRow = visualRowRanges.Last().To;
					
						setRow = State.InsertRows(insertRow, 1, true, false, false).First();
						CopyControlDataFromOrgRowToInsertedRow(savedRefRow, setRow);
					}
					else
					{
						insertRow = visualRowRanges.ElementAt(currRow).From;
						State.GetRowByIndex(insertRow);
						setRow = State.InsertRows(insertRow, 1, false, false, false).First();
						CopyControlDataFromOrgRowToInsertedRow(savedRefRow, setRow);
					}

					if (insertInfo.isKnitIn)
					{
						InsertedKnitInRow insertedKnitInRow = new()
							{ insertedRow = setRow, refRow = insertInfo.refRow };
						knitInRowsAlreadyInserted.Add(insertedKnitInRow);
					}
					else
					{
						KnitOutRowInfo knitOutRow = new()
						{
							rowInserted = setRow,
							shiftValue  = 0
						};
						knitOutRowsAlreadyInserted.Add(knitOutRow);
					}

					IRowData copyRow = insertInfo.isKnitIn
						? State.GetNextRow(setRow)
						: State.GetPreviousRow(setRow);
					
					sharedMethods.CopyOutsideFormInformation(copyRow, setRow, insertInfo.isFullWidth,insertInfo.fabricPieceNumber);
			
					if (rws.row.IsKnitRow)
					{
						// knit row? Set carriage direction from insertParameters
						var carriageDirectionMetaData = setRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
						var carriageDirectionWriteable = carriageDirectionMetaData.GetWriteable();
						carriageDirectionWriteable.SetCarriageDirectionInstruction(insertInfo.direction);
						setRow.Set(ControlDataKind.CarriageDirection, carriageDirectionWriteable);
					}

					// Set kw from rowsWithSymbolId into pattern
					RowInfo info = new()
					{
						rowInPattern = setRow,
						rowInKe =
							new RowWithSymbolId
							{
								row      = rws.row,
								symbolId = rws.symbolId
							}
					};
					infoKW.rows.Add(info);

					SetKeDataToPatternKW(infoKW, matchingTileFound,insertInfo.isKnitIn,false,insertInfo.isPlating,insertInfo.isAutarkic,true,false);
					
					// rowsWithCastOff collects every row inserted for 2575 entries.
					rowsWithCastOff.Add(setRow);

				}
			}

			IRegionizedModuleData ke1 = regionizedKe;
			ITableItemRefColorParameter tableRefYellow = tableColorParameter[(Key16)ushort.MaxValue];
			// Two fallback entries are looked up: the one for the color's MainIndex and the one
			// stored under ushort.MaxValue.
			ITableItemRefColorParameter tableRefGreen = tableColorParameter[(Key16)tableColorRef.MainIndex];

			// The new key keeps the knitting technology and mirror kind of the original id but
			// points at the element actually used.
			UnionKeKeyOrId keyKickBack = new(ke1.Key.UnFlaggedKey, unionKeOrIdKnittingElement.KnittingTechnology, unionKeOrIdKnittingElement.MirrorKind);
			// Only the first entry that already has a knitting element is re-pointed: the color's
			// own entry, then the MainIndex entry, then the ushort.MaxValue entry, which also must
			// be non-empty.
			if (insertInfo.isKnitIn)
			{
				if (tableColorRef.KnitIn.KnittingElement != null)
				{
					tableColorRef.KnitIn.KnittingElement = keyKickBack;
				}
				else if (tableRefGreen.KnitIn.KnittingElement != null)
				{
					tableRefGreen.KnitIn.KnittingElement = keyKickBack;
				}
				else if (tableRefYellow.KnitIn.KnittingElement is { IsEmpty: false })
				{
					tableRefYellow.KnitIn.KnittingElement = keyKickBack;
				}
			}
			else
			{
				if (tableColorRef.KnitOut.KnittingElement != null)
				{
					tableColorRef.KnitOut.KnittingElement = keyKickBack;
				}
				else if (tableRefGreen.KnitOut.KnittingElement != null)
				{
					tableRefGreen.KnitOut.KnittingElement = keyKickBack;
				}
				else if (tableRefYellow.KnitOut.KnittingElement is { IsEmpty: false })
				{
					tableRefYellow.KnitOut.KnittingElement = keyKickBack;
				}
			}

			// setRow is whichever row was set last, so the range runs from it up to the reference
			// row for knit-in and from the reference row up to it for knit-out.
			int rowIndex1 = insertInfo.isKnitIn
				? setRow.RowIndex
				: insertInfo.refRow.RowIndex;
			int end = insertInfo.isKnitIn
				? insertInfo.refRow.RowIndex
				: setRow.RowIndex;


			// Allocation is recalculated only over that row range; the second argument is true
			// when the machine has more than two needle beds.
			allocCalc.Calculate(State, mcAttrib.NeedleBed.Count > 2, mcAttrib.NeedleBed.IsAdditionalBedDivisible,false, rowIndex1, end, false);
		}
		#endregion
	}
}
