using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic
{
  /// <summary>
  /// This Processor calculates the best position for the collectionclamp instruction
  /// </summary>
  public partial class ProcessUnitClamp : ProcessUnitTechnicBase, IProcessUnitClamp
  {
    /// <summary>
    /// Inserts the collection clamp sequence for CastOff
    /// </summary>
    private void ClampAtCastOff()
    {
      // Works on a copy so that carriers handled below can be removed without touching ycUsages.
      // Whatever is left afterwards gets the stop and out-of-the-way instructions near the last
      // knitted row.
      var previousUsages = new Dictionary<Key16, YcUsage>(ycUsages);

      //
      // Get usageItem that has the highest row number
      //
      // F-1802
      // The row 208 is typically the last yarn point defined in the definitionset stream.
      // So we should know when it is reached by algorithm (e.g. the clamp has usages then).
      // But since we have dead points at the GR which already have yarn added some
      // rows before the real usage is detected, the algorithm can reach the real usage (208)
      // quitebefore, yet with a lot of rows left between left and right clamp for insertion of
      // collectionClamp instructions.
      var leftClampEndUsages = ycUsages.Where(a => a.Value.isHomePositionLeft && (a.Value.definitionColorKey.GetColorKeyMainNumber() == 208
        || a.Value.definitionColorKey.GetColorKeyMainNumber() == 211)).ToList();

      // This is 0 when no left-home carrier has an end usage, so the right side alone decides the
      // maximum.
      var maxRowOfLeftClampUsage = leftClampEndUsages.Any() ? leftClampEndUsages.Max(a => a.Value.lastRowSection1.RowIndex) : 0;

      var rightClampEndUsages = ycUsages.Where(a => a.Value.isHomePositionLeft == false && (a.Value.definitionColorKey.GetColorKeyMainNumber() == 208 
      || a.Value.definitionColorKey.GetColorKeyMainNumber() == 211)).ToList();

      var maxRowOfRightEndUsage = rightClampEndUsages.Any() ? rightClampEndUsages.Max(a => a.Value.lastRowSection1.RowIndex) : 0;

      // Worked example: a left end usage at row 180 and a right one at row 176 give 180.
      var maxRowWithUsages = Math.Max(maxRowOfLeftClampUsage, maxRowOfRightEndUsage);

      //
      // Test to clamp even after the last knitrow and before the castOffRow - To keep Autopattern shrink this - we need to place some phantomY
      // This will add CollectionClamp to all color patterns (will cause ErrorMessgaes at the end of the pattern but these are microErrorMessages)
      var stopClampingAtRow = Math.Max( maxRowWithUsages, lastStartRow.RowIndex);

      // This row is passed through every insert below. Each InsertCollectionClampYcMoveRow call
      // returns the row the next move is planned from, so the order of the loops matters.
      var currUsageRow = State.GetRowByIndex(stopClampingAtRow);

      var leftCollectionClampEndingItems = new List<CollectionClampItem>();
      var rightCollectionClampEndingItems = new List<CollectionClampItem>();
      var collectionClampItem = new CollectionClampItem();

      // F-1801 In rows with multiple KC phases (e.g. trick rows) the clamp calculates usages 
      // of points of different types (clamp hooks -> clamp/dead zone) and compares them. In this
      // use case the clamp is shifted because an edge-1X14 is seen inside the knitZone.
      // This can cause a knittingstart ZO to be set shortly after an usually yarn added to a
      // dead zone point like edge-1X14 in the notknittingzone.

      var isHomePositionLeftFound = false;
      var isHomePositionRightFound = false;

      if (leftClampEndUsages.Any())
      {
        isHomePositionLeftFound = true;
      }

      if (rightClampEndUsages.Any())
      {
        isHomePositionRightFound = true;
      }

      // Right-home carriers are moved before left-home ones.
      foreach (var rightUsage in rightClampEndUsages)
      {
        // The key is removed even when the move is skipped below, so that carrier never gets a
        // termination stop after the last knit row.
        previousUsages.Remove(rightUsage.Key);

        // A row index of 0 counts as "no first usage end"; no carrier move is planned for it.
        if (rightUsage.Value.endRowFirstUsage.RowIndex == 0)
        {
          continue;
        }
        else
        {
          currUsageRow = InsertCollectionClampYcMoveRow(currUsageRow, rightUsage.Key, rightUsage.Value.designColor, rightUsage.Value.definitionColorKey, true, CarriageDirection.LeftToRight, true);
        }
      }

      foreach (var leftUsage in leftClampEndUsages)
      {
        previousUsages.Remove(leftUsage.Key);

        if (leftUsage.Value.endRowFirstUsage.RowIndex == 0)
        {
          continue;
        }
        else
        {
          currUsageRow = InsertCollectionClampYcMoveRow(currUsageRow, leftUsage.Key, leftUsage.Value.designColor, leftUsage.Value.definitionColorKey, true, CarriageDirection.RightToLeft, true);
        }

      }

      // Every pseudoYc key is moved to its home side, and its side is marked as found. The indexer
      // throws if the key is not in ycUsages.
      foreach (var key in pseudoYc)
      {
        var usage = ycUsages[key];
        isHomePositionLeftFound |= usage.isHomePositionLeft;
        isHomePositionRightFound |= usage.isHomePositionLeft == false;
        currUsageRow = InsertCollectionClampYcMoveRow(currUsageRow, key, usage.designColor, usage.definitionColorKey, true,
          usage.isHomePositionLeft ? CarriageDirection.RightToLeft : CarriageDirection.LeftToRight, true);
        previousUsages.Remove(key);
      }



      int rowOffset = 0;
      var startVisualRow = lastStartRow.VisualRowNumber;
      // When fewer than clampOffsetAfterStart visual rows lie between the start row and the
      // planned row, the clamp instructions are pushed back by that offset. Example: start 10,
      // planned 12, offset 5 gives 2 < 5, so the offset is 5.
      if ((currUsageRow.VisualRowNumber - startVisualRow) < clampOffsetAfterStart)
      {
        rowOffset = clampOffsetAfterStart;     // don't do anything before yarn is catched as this causes backing rows.
      }

      //
      // This instructions needs to insert at TL instruction row.
      //
      if (isHomePositionLeftFound)
      {
        collectionClampItem.Instruction = CollectionClampInstruction.ClampMovingOutOfWay;
        // The cast to ushort assumes the offset fits in 0..65535.
        collectionClampItem.InstructionOffsetRows = (ushort)rowOffset;
        leftCollectionClampEndingItems.Add(collectionClampItem);
        collectionClampItem.Instruction = CollectionClampInstruction.ClampActionLeftOut; //CWPLT-353
        leftCollectionClampEndingItems.Add(collectionClampItem);

        // Only the left insert moves currUsageRow forward. The right sequence below is planned
        // from the row this call returns.
        currUsageRow = InsertCollectionClampRow(currUsageRow, leftCollectionClampEndingItems, true, CarriageDirection.RightToLeft, true);
      }
      // This instructions needs to insert at TR instruction row.
      if (isHomePositionRightFound)
      {
        // This list is still empty at this point; clearing it keeps it free of earlier items.
        rightCollectionClampEndingItems.Clear();
        collectionClampItem.Instruction = CollectionClampInstruction.ClampMovingOutOfWayRight;
        collectionClampItem.InstructionOffsetRows = (ushort)rowOffset;
        rightCollectionClampEndingItems.Add(collectionClampItem);
        collectionClampItem.Instruction = CollectionClampInstruction.ClampActionRightOut; //F-1801
        rightCollectionClampEndingItems.Add(collectionClampItem);
        InsertCollectionClampRow(currUsageRow, rightCollectionClampEndingItems, true, CarriageDirection.LeftToRight, true);
      }

      IRowData lastLeftKnitRow = null;
      IRowData lastRightKnitRow = null;

      // The side visited first follows the carriage direction of the last knit row. When the
      // carriage moves right, the left-home carriers are moved first.
      if ((lastKnitRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection)
         .CarriageDirectionInstruction == CarriageDirection.LeftToRight))
      {
        foreach (var leftUsage in previousUsages.Where(a => a.Value.isHomePositionLeft))
        {
          var endRow = leftUsage.Value.endRowSecondUsage != null ? leftUsage.Value.endRowSecondUsage.RowIndex : leftUsage.Value.endRowFirstUsage.RowIndex;
          InsertCollectionClampYcMoveRow(lastKnitRow, leftUsage.Key, leftUsage.Value.designColor, leftUsage.Value.definitionColorKey, true, CarriageDirection.RightToLeft, true);

          // The stop row is the row right after the last knit row. It is only set when at least
          // one carrier on that side is left.
          if (lastLeftKnitRow == null)
            lastLeftKnitRow = State.GetRowByIndex(lastKnitRow.RowIndex + 1);
        }

        foreach (var rightUsage in previousUsages.Where(a => a.Value.isHomePositionLeft == false))
        {
          var endRow = rightUsage.Value.endRowSecondUsage != null ? rightUsage.Value.endRowSecondUsage.RowIndex : rightUsage.Value.endRowFirstUsage.RowIndex;

          InsertCollectionClampYcMoveRow(lastKnitRow, rightUsage.Key, rightUsage.Value.designColor, rightUsage.Value.definitionColorKey, true, CarriageDirection.LeftToRight, true);

          if (lastRightKnitRow == null)
            lastRightKnitRow = State.GetRowByIndex(lastKnitRow.RowIndex + 1);
        }
      }
      else
      {

        foreach (var rightUsage in previousUsages.Where(a => a.Value.isHomePositionLeft == false))
        {
          var endRow = rightUsage.Value.endRowSecondUsage != null ? rightUsage.Value.endRowSecondUsage.RowIndex : rightUsage.Value.endRowFirstUsage.RowIndex;

          InsertCollectionClampYcMoveRow(lastKnitRow, rightUsage.Key, rightUsage.Value.designColor, rightUsage.Value.definitionColorKey, true, CarriageDirection.LeftToRight, true);

          if (lastRightKnitRow == null)
            lastRightKnitRow = State.GetRowByIndex(lastKnitRow.RowIndex + 1);
        }

        foreach (var leftUsage in previousUsages.Where(a => a.Value.isHomePositionLeft))
        {
          var endRow = leftUsage.Value.endRowSecondUsage != null ? leftUsage.Value.endRowSecondUsage.RowIndex : leftUsage.Value.endRowFirstUsage.RowIndex;

          InsertCollectionClampYcMoveRow(lastKnitRow, leftUsage.Key, leftUsage.Value.designColor, leftUsage.Value.definitionColorKey, true, CarriageDirection.RightToLeft, true);

          if (lastLeftKnitRow == null)
            lastLeftKnitRow = State.GetRowByIndex(lastKnitRow.RowIndex + 1);
        }
      }

      // With no remaining carriers on a side, that side falls back to the last knit row itself.
      if (lastLeftKnitRow == null)
        lastLeftKnitRow = lastKnitRow;

      if (lastRightKnitRow == null)
        lastRightKnitRow = lastKnitRow;

      if (previousUsages.Any(a => a.Value.isHomePositionLeft))
      {
        // The stop is appended to the clamp items already on the row, so earlier instructions
        // there are kept.
        var collectionClamp = lastLeftKnitRow.GetOrDefault<IControlDataCollectionClamp>(ControlDataKind.CollectionClamp).GetWriteable();
        var itemList = new List<CollectionClampItem>(collectionClamp.Items);

        collectionClampItem.Instruction = CollectionClampInstruction.ClampTerminationStop;
        //F-1803 Needs to be zero! Used by Endterm. MicroErrorMessage resolver
        //in ControlModelMessage to limit the resolve to the offset range from (error row - offset)
        //to the error row. Since this is a CC instruction shortly before the
        //maximum number of rows before the Enterm point (maxMovementRows), there
        // may be an overlapping with the error row an the ERROR CC instruction.
        // This will reset the move_lefts lastPosLeft, causing the next moveLeft
        //to be added instead of substracted.
        collectionClampItem.InstructionOffsetRows = 0;
        itemList.Add(collectionClampItem);
        collectionClamp.SetItems(itemList);
        lastLeftKnitRow.Set(ControlDataKind.CollectionClamp, collectionClamp);
      }

      if (previousUsages.Any(a => a.Value.isHomePositionLeft == false))
      {
        var collectionClamp = lastRightKnitRow.GetOrDefault<IControlDataCollectionClamp>(ControlDataKind.CollectionClamp).GetWriteable();
        var itemList = new List<CollectionClampItem>(collectionClamp.Items);

        collectionClampItem.Instruction = CollectionClampInstruction.ClampTerminationStopRight;
        //F-1803 Needs to be zero! Used by Endterm. MicroErrorMessage resolver
        //in ControlModelMessage to limit the resolve to the offset range from (error row - offset)
        //to the error row. Since this is a CC instruction shortly before the
        //maximum number of rows before the Enterm point (maxMovementRows), there
        // may be an overlapping with the error row an the ERROR CC instruction.
        // This will reset the move_lefts lastPosLeft, causing the next moveLeft
        //to be added instead of substracted.
        collectionClampItem.InstructionOffsetRows = 0;
        itemList.Add(collectionClampItem);
        collectionClamp.SetItems(itemList);
        lastRightKnitRow.Set(ControlDataKind.CollectionClamp, collectionClamp);
      }

      // The out-of-the-way move is planned from whichever side's stop row is later.
      var lastRow = (lastLeftKnitRow.RowIndex > lastRightKnitRow.RowIndex) ? lastLeftKnitRow : lastRightKnitRow;


      // Since the CC crossings are already yarn added the clamp doesn't check whether they are black for being able to move through
      // however we still need to include ZOs at the end of the knitZone to ensure that the knitZone is fully framed.
      if ((State.NrOfRows - lastRow.RowIndex) > 3)
      // this block was added after F-0795 to add extra space
      // when dots are placed at the bottom of the knitZone, allowing
      // clamp to complete movement before knittingzone is reached
      {
        lastRow = State.GetRowByIndex(lastRow.RowIndex + 3);
      }

      // Appends to the items already on that row instead of replacing them.
      var actRowColAction = lastRow.GetOrDefault<IControlDataCollectionClamp>(ControlDataKind.CollectionClamp).GetWriteable();
      var itemList2 = new List<CollectionClampItem>(actRowColAction.Items);

      //
      //  If this is the last collection action row lets start clamping the move out.
      //
      //
      if (previousUsages.Any(a => a.Value.isHomePositionLeft))
      {
        collectionClampItem.Instruction = CollectionClampInstruction.ClampMovingOutOfWay;
        collectionClampItem.InstructionOffsetRows = 0;
        itemList2.Add(collectionClampItem);
      }
      if (previousUsages.Any(a => a.Value.isHomePositionLeft == false))
      {
        collectionClampItem.Instruction = CollectionClampInstruction.ClampMovingOutOfWayRight;
        collectionClampItem.InstructionOffsetRows = 0;
        itemList2.Add(collectionClampItem);
      }
      actRowColAction.SetItems(itemList2);
      lastRow.Set(ControlDataKind.CollectionClamp, actRowColAction);

      // Runs after all ending rows have been written, so the check sees the complete cast-off
      // sequence.
      CheckLastClampRow(true);
    }
  }
}
