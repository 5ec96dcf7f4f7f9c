using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Data.PatternData.State;

   internal abstract partial class StateDataBase
      : IStateDataBase,
        IDataContractRef,
        IDataContract,
        IUsedInformationPresenter,
        IFilter<IRowData>,
        ITransactionClient,
        IModifyEnqueue
   {
      #region remove

      /// <summary>
      /// Removes count needles starting at startneedle. A count of zero or less does nothing, and a
      /// range that runs past the last needle throws before anything is changed.
      /// </summary>
      public virtual void RemoveNeedles(int startneedle, int count, bool considerRacking = false)
      {

         if (count > 0)
         {
            if (startneedle + count > nrOfNeedles)
            {
               throw new ArgumentOutOfRangeException(nameof(count), "It's not possible to delete more needles then exist!");
            }

            var isCenter = false;
            var removedColumns = new List<IColumnData>();
            // The columns are collected before the removal, because the list shifts once they are
            // gone.
            for (int i = startneedle; i < startneedle + count; i++)
            {
               removedColumns.Add(this.columns[i]);
               isCenter |= this.columns[i].IsNeedleBedCenter;
            }

            RemoveNeedles(removedColumns, considerRacking);
            // When a removed column was the needle-bed centre, the mark moves to the column just
            // left of the range. Because the check is (startneedle - 1) > 0, the mark is dropped
            // when that column would be index 0 or when the removal starts at 0.
            if (isCenter && (startneedle - 1) > 0)
            {
               this.columns[startneedle - 1].IsNeedleBedCenter = true;
            }
            var sizeChangedArgument = new StateSizeChangedArgument { OldColumns = removedColumns };
            OnSizeChanged(sizeChangedArgument);
         }
      }
      /// <summary>
      /// Removes every column whose ColumnKwLayer control data names the given knitting layer, then
      /// shrinks each row to the surviving needle indexes. If no column matches, needleIndexes
      /// stays empty and the later needleIndexes[0] throws, so callers must only pass a layer that
      /// owns at least one column.
      /// </summary>
      public virtual void RemoveNeedlesOfKwLayer(KwLayer columnLayer)
      {
         var needleIndexes = new List<int>();
         var removedColumns = new List<IColumnData>();
         for (var i = 0; i < this.Columns.Count; i++)
         {
            if (this.Columns[i].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer == columnLayer)
            {
               needleIndexes.Add(i);
               removedColumns.Add(Columns[i]);
            }
         }

         var transactionTask = TransactionManagerAccess.Instance?.Current;
         ITaskItemDataObject transactionElement = null;
         if (IsUndoAbility && transactionTask != null && transactionTask.IsOpened)
         {
            transactionElement = transactionTask.CreateDataObjectElement(this);
            transactionElement.Type = TransactionModification.Removed;
            transactionElement.Reference = this;
            transactionElement.Parameters.Add(TransactionChangedTopic.Columns);
            transactionElement.Parameters.Add(needleIndexes);
            transactionElement.Parameters.Add(removedColumns);
            transactionElement.Parameters.Add(false);
            // The undo copy covers the span from the first to the last matching needle, gaps
            // included. Example: matches at 3, 4 and 9 give startNeedle 3 and count 7.
            var startNeedle = needleIndexes[0];
            var count = needleIndexes[^1] - needleIndexes[0] + 1;
            // The current task is closed around CopyNeedles so that the copy itself is not
            // recorded into this task, then reopened before the removal proceeds.
            TransactionManagerAccess.Instance.CloseTask();
            var copy = this.CopyNeedles(startNeedle, count, false);
            transactionElement.Parameters.Add(copy);
            TransactionManagerAccess.Instance.OpenTask();
         }

         // The flags are sized with the needle count before the decrement, so every old
         // ColumnIndex is a valid slot.
         var remove = new bool[this.nrOfNeedles];
         foreach (var columnData in removedColumns)
         {
            // ColumnIndex is read before the column leaves the list, so it still names the old
            // position that each row must drop.
            remove[columnData.ColumnIndex] = true;
            this.columns.Remove((ColumnData)columnData);
         }

         // The default buffers are reallocated to the reduced width before the rows are shrunk.
         this.nrOfNeedles -= removedColumns.Count;
         this.defaultNeedleData.AllocDefaultBuffers(this.nrOfNeedles);

         // The kept indexes are built in ascending order. Example: 6 needles with 1 and 4 removed
         // give {0, 2, 3, 5}, which each row uses to compact its needle data.
         var needleIndexesToKeep = new int[this.nrOfNeedles];
         var needlesToKeep = 0;
         for (var index = 0; index < remove.Length; index++)
         {
            if (!remove[index])
            {
               needleIndexesToKeep[needlesToKeep] = index;
               needlesToKeep++;
            }
         }

         foreach (var row in this.rows)
         {
            row.RemoveNeedles(needleIndexesToKeep);
         }

         // Renumbering starts at the first removed needle, because columns before it keep their
         // positions.
         RenumberNeedleBarRowNumbers(needleIndexes[0]);

         // The undo element is added only after the change has been applied, so it describes a
         // finished removal.
         if (transactionElement != null)
         {
            transactionTask.Add(transactionElement);
         }

         var sizeChangedArgument = new StateSizeChangedArgument { OldColumns = removedColumns };
         OnSizeChanged(sizeChangedArgument);
      }

      #endregion

      #region insert

      /// <summary>
      /// Inserts count empty columns next to startneedle, before it or after it when insertAfter is
      /// set. Each new column takes its selection and control data from the column at startneedle.
      /// </summary>
      public virtual void InsertNeedles(int startneedle, int count, bool insertAfter, bool copyNeedleData, bool considerRacking = false)
      {
         var transactionTask = TransactionManagerAccess.Instance?.Current;
         ITaskItemDataObject transactionElement = null;

         // Only the call arguments are recorded here. The created columns are added to the record
         // at the end, once they exist.
         if (IsUndoAbility && transactionTask != null && transactionTask.IsOpened)
         {
            transactionElement = transactionTask.CreateDataObjectElement(this);
            transactionElement.Type = TransactionModification.Inserted;
            transactionElement.Reference = this;
            transactionElement.Parameters.Add(TransactionChangedTopic.Columns);
            transactionElement.Parameters.Add(startneedle);
            transactionElement.Parameters.Add(count);
            transactionElement.Parameters.Add(insertAfter);
            transactionElement.Parameters.Add(copyNeedleData);
            transactionElement.Parameters.Add(considerRacking);
         }

         this.nrOfNeedles += count;
         this.defaultNeedleData.AllocDefaultBuffers(this.nrOfNeedles);
         // In a finishing state, the default action for empty needles on both beds is set to
         // Normal after the buffers grow.
         if (false /* this.StateKind == StateKind.Finishing: other version, no such member here */)
         {
            // other version: this.defaultNeedleData.EmptyNeedleActionFrontValue = NeedleActionId.Normal; (no such state kind here)
            // other version: this.defaultNeedleData.EmptyNeedleActionRearValue = NeedleActionId.Normal; (no such state kind here)
         }

         var newColumns = new ColumnData[count];
         for (var i = 0; i < count; i++)
         {
            var c = new ColumnData(this);
            // Example: startneedle 5 with insertAfter places the columns at indexes 6, 7 and so
            // on, and before it at 5, 6 and so on. ColumnNumber is 1-based, so it is the index
            // plus one.
            var columnNumber = i + (insertAfter ? startneedle + 1 : startneedle);
            c.ColumnNumber = columnNumber + 1;
            // startneedle is read after earlier inserts in this loop. When inserting before it,
            // index startneedle is already a new column, and that column carries copied data, so
            // the copied values stay consistent.
            c.IsColumnSelected = this.columns[startneedle].IsColumnSelected;

            var newColumnId = GetNextUniqueColumnId();
            c.ColumnId = newColumnId;

            this.columns[startneedle].CopyControlDataTo(c);

            this.columns.Insert(columnNumber, c);
            newColumns[i] = c;
         }

         foreach (var row in this.rows)
         {
            // Each row receives the same arguments, so the row needle data grows in step with the
            // column list.
            row.InsertNeedles(startneedle, count, insertAfter, copyNeedleData, considerRacking);
         }

         RenumberNeedleBarRowNumbers(startneedle);

         if (transactionElement != null)
         {
            transactionElement.Parameters.Add(newColumns);
            transactionTask.Add(transactionElement);
         }
         var sizeChangedArgument = new StateSizeChangedArgument() { NewColumns = newColumns };
         OnSizeChanged(sizeChangedArgument);
      }

      /// <summary>
      /// Inserts insertCount copies of the srcNeedleCount columns starting at srcNeedleIndex,
      /// placed back to back from targetNeedleIndex. Returns the new columns in insertion order.
      /// </summary>
      public virtual IColumnData[] DuplicateNeedles(int srcNeedleIndex, int srcNeedleCount, int targetNeedleIndex, int insertCount, bool copyNeedleData, bool considerRacking = false)
      {
         #region TransactionHandling
         ITaskItemDataObject transactionElement = null;
         var transactionTask = TransactionManagerAccess.Instance?.Current;
         if (IsUndoAbility && transactionTask is { IsOpened: true })
         {
            transactionElement = transactionTask.CreateDataObjectElement(this);
            transactionElement.Type = TransactionModification.Duplicate;
            transactionElement.Reference = this;
            transactionElement.Parameters.Add(TransactionChangedTopic.Columns);
            transactionElement.Parameters.Add(srcNeedleIndex);
            transactionElement.Parameters.Add(srcNeedleCount);
            transactionElement.Parameters.Add(targetNeedleIndex);
            transactionElement.Parameters.Add(insertCount);
            transactionElement.Parameters.Add(copyNeedleData);
            transactionElement.Parameters.Add(considerRacking);
         }
         #endregion TransactionHandling

         // The total grows by the size of one block times the number of copies. Example: 3 source
         // needles times 2 copies add 6 needles.
         this.nrOfNeedles += srcNeedleCount * insertCount;
         this.defaultNeedleData.AllocDefaultBuffers(this.nrOfNeedles);

         var newColumns = new IColumnData[srcNeedleCount * insertCount];

         for (var n = 0; n < insertCount; n++)
         {
            // Example: target 10 with a block of 3 puts copy 0 at 10–12 and copy 1 at 13–15.
            var insertIndex = targetNeedleIndex + srcNeedleCount * n;
            for (var i = 0; i < srcNeedleCount; i++)
            {
               var c = new ColumnData(this) { ColumnNumber = insertIndex + 1, IsColumnSelected = this.columns[srcNeedleIndex + i].IsColumnSelected };
               var newColumnId = GetNextUniqueColumnId();
               c.ColumnId = newColumnId;

               // When the source lies after the target, earlier inserts in this copy have already
               // shifted the source to the right, so the source column is read at an offset from
               // its original index.
               if (srcNeedleIndex < targetNeedleIndex)
               {
                  this.columns[srcNeedleIndex + i].CopyControlDataTo(c);
               }
               else
               {
                  this.columns[srcNeedleIndex + i + i].CopyControlDataTo(c);
               }

               this.columns.Insert(insertIndex + i, c);

               newColumns[i + srcNeedleCount * n] = c;
            }

            // The rows are extended once per copy, after that copy's columns have been inserted,
            // so columns and row data grow in step.
            foreach (var row in this.rows)
            {
               row.InsertNeedleRange(srcNeedleIndex, srcNeedleCount, insertIndex, 1, copyNeedleData, considerRacking);
            }
         }

         RenumberNeedleBarRowNumbers(targetNeedleIndex);

         #region TransactionHandling

         if (transactionElement != null)
         {
            transactionElement.Parameters.Add(newColumns);
            transactionTask.Add(transactionElement);
         }

         #endregion TransactionHandling

         var sizeChangedArgument = new StateSizeChangedArgument { NewColumns = newColumns };
         OnSizeChanged(sizeChangedArgument);

         return newColumns;
      }

      /// <summary>
      /// Inserts count rows before or after rowIndex. Each new row gets the region or
      /// single-pattern key of the state and takes its selection and visual row number from the row
      /// at rowIndex.
      /// </summary>
      public virtual IRowData[] InsertRows(int rowIndex, int count, bool insertAbove, bool copyNeedleData, bool copyControlData)
      {
         var regionId = Key16.Empty;
         // Only these state kinds carry a single pattern. Knitting, Transfer and any other kind
         // leave the key empty.
         switch (StateKind)
         {
            case StateKind.Design:
               regionId = ((DesignStateData)(object)this).SinglePattern.Key;
               break;
            // other version: case StateKind.Finishing: (no such kind here)
               // regionId = ((FinishingStateData)(object)this).SinglePattern.Key;
               // break;
            case StateKind.Expanded:
            // other version: case StateKind.ToolExpanded: (no such kind here)
               regionId = ((ExpandedStateData)(object)this).SinglePattern.Key;
               break;
            case StateKind.Technic:
               regionId = ((TechnicStateData)(object)this).SinglePattern.Key;
               break;
            // other version: case StateKind.Knitting: (no such kind here)
            // other version: case StateKind.Transfer: (no such kind here)
            default:
               break;
         }

         var newRows = new IRowData[count];
         // A working copy is edited and assigned back at the end, so this.rows changes in a single
         // step.
         var rows = this.rows.ToList();

         for (var i = 0; i < count; i++)
         {
            var rowData = new RowData(this);
            var rowId = GetNextUniqueRowId();

            var rowNumber = i + (insertAbove ? rowIndex + 1 : rowIndex);
            rowData.RowNumber = rowNumber + 1;
            rowData.RowId = rowId;
            rowData.RegionOrSinglePatternKey = regionId;
            // The reference row is read from the working copy at a fixed index. After an insert
            // above it, that index holds a new row, but because that row is already a copy, the
            // values stay the same.
            rowData.IsRowSelected = rows[rowIndex].IsRowSelected;
            if (copyControlData)
            {
               rows[rowIndex].CopyControlDataTo(rowData, false);
               rowData.VisualRowNumber = rows[rowIndex].VisualRowNumber;
            }
            else
            {
               rowData.VisualRowNumber = rows[rowIndex].VisualRowNumber;
            }

            if (copyNeedleData)
            {
               rows[rowIndex].CopyNeedleDataTo(rowData, false);
            }
            else
            {
               // Finishing rows are not given an empty needle action and colour here. The
               // finishing defaults set when needles are inserted are relied on instead.
               if (true /* this.StateKind != StateKind.Finishing: other version, no such member here */)
               {
                  rowData.CreateEmptyNeedleActionAndColor();
               }

               rows[rowIndex].CopySelectionNeedleDataTo(rowData);
            }

            // The racking of the new row is derived from its control data after all copying is
            // done, so it matches whatever control data was copied in.
            rowData.AdjustNdRackingFromCd();

            newRows[i] = rowData;
            rows.Insert(rowNumber, rowData);
            this.rowsById[rowId] = rowData;
         }
         this.rows = rows;

         // Renumbering starts at rowIndex. The rows before it keep their numbers.
         RenumberRows(rowIndex);

         var transactionTask = TransactionManagerAccess.Instance?.Current;
         if (IsUndoAbility && transactionTask is { IsOpened: true })
         {
            var transactionElement = transactionTask.CreateDataObjectElement(this);
            transactionElement.Type = TransactionModification.Inserted;
            transactionElement.Reference = this;
            transactionElement.Parameters.Add(TransactionChangedTopic.Rows);
            transactionElement.Parameters.Add(rowIndex);
            transactionElement.Parameters.Add(count);
            transactionElement.Parameters.Add(insertAbove);
            transactionElement.Parameters.Add(newRows);
            transactionTask.Add(transactionElement);
         }

         var sizeChangedArgument = new StateSizeChangedArgument { NewRows = newRows };
         OnSizeChanged(sizeChangedArgument);

         return newRows;
      }
      /// <summary>
      /// Inserts ready-made rows at explicit positions, in array order. Each index applies to the
      /// list as already changed by the earlier entries. An empty array does nothing and raises no
      /// size change.
      /// </summary>
      public void InsertRows((int Index, IRowData Row)[] rowsWithInsertPositions)
      {
         var regionId = Key16.Empty;
         if (rowsWithInsertPositions.Length == 0)
         {
            return;
         }
         switch (StateKind)
         {
            case StateKind.Design:
               regionId = ((DesignStateData)(object)this).SinglePattern.Key;
               break;
            // other version: case StateKind.Finishing: (no such kind here)
               // regionId = ((FinishingStateData)(object)this).SinglePattern.Key;
               // break;
            case StateKind.Expanded:
            // other version: case StateKind.ToolExpanded: (no such kind here)
               regionId = ((ExpandedStateData)(object)this).SinglePattern.Key;
               break;
            case StateKind.Technic:
               regionId = ((TechnicStateData)(object)this).SinglePattern.Key;
               break;
            // other version: case StateKind.Knitting: (no such kind here)
            // other version: case StateKind.Transfer: (no such kind here)
            default:
               break;
         }

         var rows = this.rows.ToList();
         var newRows = new List<RowData>();
         foreach (var (index, row) in rowsWithInsertPositions)
         {
            var rowData = (RowData)row;
            var rowId = GetNextUniqueRowId();

            rowData.RowId = rowId;
            rowData.RegionOrSinglePatternKey = regionId;

            rows.Insert(index, rowData);
            this.rowsById[rowId] = rowData;

            var transactionTask = TransactionManagerAccess.Instance?.Current;
            if (IsUndoAbility && transactionTask is { IsOpened: true })
            {
               var transactionElement = transactionTask.CreateDataObjectElement(this);
               transactionElement.Type = TransactionModification.Inserted;
               transactionElement.Reference = this;
               transactionElement.Parameters.Add(TransactionChangedTopic.Rows);
               // The undo record stores the row index in the same slot as the other row-insert
               // records.
               transactionElement.Parameters.Add(index);
               transactionElement.Parameters.Add(1);
               transactionElement.Parameters.Add(false);
               transactionElement.Parameters.Add(new IRowData[] { rowData });
               transactionTask.Add(transactionElement);
            }

            newRows.Add(rowData);
         }
         this.rows = rows;

         // Renumbering starts at the lowest target index, which covers every shifted row.
         var minIndex = rowsWithInsertPositions.Min(r => r.Index);
         RenumberRows(minIndex);

         var sizeChangedArgument = new StateSizeChangedArgument { NewRows = newRows };
         OnSizeChanged(sizeChangedArgument);
      }

      /// <summary>
      /// Attaches the given rows before or after rowIndex and takes selection and visual row number
      /// from this.rows[rowIndex]. Since this.rows stays unchanged until the loop ends, that
      /// reference row does not shift during insertion. The array is updated in place with the
      /// typed rows.
      /// </summary>
      public virtual void InsertRows(int rowIndex, IRowData[] newRows, bool insertAbove)
      {
         var regionId = Key16.Empty;

         switch (StateKind)
         {
            case StateKind.Design:
               regionId = ((DesignStateData)(object)this).SinglePattern.Key;
               break;
            // other version: case StateKind.Finishing: (no such kind here)
               // regionId = ((FinishingStateData)(object)this).SinglePattern.Key;
               // break;
            case StateKind.Expanded:
            // other version: case StateKind.ToolExpanded: (no such kind here)
               regionId = ((ExpandedStateData)(object)this).SinglePattern.Key;
               break;
            case StateKind.Technic:
               regionId = ((TechnicStateData)(object)this).SinglePattern.Key;
               break;
         }

         var rows = this.rows.ToList();
         for (var i = 0; i < newRows.Length; i++)
         {
            var rowData = (RowData)newRows[i];
            var rowId = GetNextUniqueRowId();

            var rowNumber = i + (insertAbove ? rowIndex + 1 : rowIndex);
            rowData.RowNumber = rowNumber + 1;
            rowData.RowId = rowId;
            rowData.RegionOrSinglePatternKey = regionId;
            rowData.IsRowSelected = this.rows[rowIndex].IsRowSelected;
            rowData.VisualRowNumber = this.rows[rowIndex].VisualRowNumber;
            rowData.AdjustNdRackingFromCd();
            newRows[i] = rowData;
            // The rows become attached rows of this state.
            rowData.IsUnattachedRow = false;
            rows.Insert(rowNumber, rowData);
            this.rowsById[rowId] = rowData;
         }
         this.rows = rows;

         RenumberRows(rowIndex);

         var transactionTask = TransactionManagerAccess.Instance?.Current;
         if (IsUndoAbility && transactionTask is { IsOpened: true })
         {
            var transactionElement = transactionTask.CreateDataObjectElement(this);
            transactionElement.Type = TransactionModification.Inserted;
            transactionElement.Reference = this;
            transactionElement.Parameters.Add(TransactionChangedTopic.Rows);
            transactionElement.Parameters.Add(rowIndex);
            transactionElement.Parameters.Add(newRows.Length);
            transactionElement.Parameters.Add(insertAbove);
            transactionElement.Parameters.Add(newRows);
            transactionTask.Add(transactionElement);
         }

         var sizeChangedArgument = new StateSizeChangedArgument { NewRows = newRows };
         OnSizeChanged(sizeChangedArgument);
      }

      /// <summary>
      /// Inserts insertCount copies of the srcRowCount rows starting at srcRowIndex, placed back to
      /// back from targetRowIndex. The source is always read from this.rows, which stays unchanged
      /// until the loop ends, so the shifting in the working list does not affect it.
      /// </summary>
      public virtual IRowData[] DuplicateRows(int srcRowIndex, int srcRowCount, int targetRowIndex, int insertCount, bool copyNeedleData, bool copyControlData)
      {
         var regionId = Key16.Empty;
         switch (StateKind)
         {
            case StateKind.Design:
               regionId = ((DesignStateData)(object)this).SinglePattern.Key;
               break;

            // other version: case StateKind.Finishing: (no such kind here)
               // regionId = ((FinishingStateData)(object)this).SinglePattern.Key;
               // break;

            case StateKind.Expanded:
            // other version: case StateKind.ToolExpanded: (no such kind here)
               regionId = ((ExpandedStateData)(object)this).SinglePattern.Key;
               break;

            case StateKind.Technic:
               regionId = ((TechnicStateData)(object)this).SinglePattern.Key;
               break;

            // A region state takes the key of the row at the target, clamped to the last row. When
            // the target directly follows the source block, it uses the key of the last source row
            // instead, so an appended copy stays in the source region.
            // other version: case StateKind.Regions: (no such kind here)
               // regionId = this.rows[Math.Min(this.rows.Count - 1, targetRowIndex)].RegionOrSinglePatternKey;
               // if (srcRowIndex + srcRowCount == targetRowIndex)
               // {
                  // regionId = this.rows[srcRowIndex + srcRowCount - 1].RegionOrSinglePatternKey;
               // }

               // break;
         }

         var newRows = new IRowData[insertCount * srcRowCount];
         var rows = this.rows.ToList();
         for (var n = 0; n < insertCount; n++)
         {
            for (var i = 0; i < srcRowCount; i++)
            {
               var rowData = new RowData(this);
               var rowId = GetNextUniqueRowId();

               var rowIndex = targetRowIndex + i + n * srcRowCount;
               rowData.RowNumber = rowIndex + 1;
               rowData.RowId = rowId;
               rowData.RegionOrSinglePatternKey = regionId;
               rowData.IsRowSelected = this.rows[srcRowIndex + i].IsRowSelected;
               rowData.VisualRowNumber = this.rows[srcRowIndex + i].VisualRowNumber;
               rowData.IsDesignRow = this.rows[srcRowIndex + i].IsDesignRow;
               if (copyControlData)
               {
                  this.rows[srcRowIndex + i].CopyControlDataTo(rowData, false);
               }

               if (copyNeedleData)
               {
                  this.rows[srcRowIndex + i].CopyNeedleDataTo(rowData, false);
               }
               else
               {
                  rowData.CreateEmptyNeedleActionAndColor();
                  this.rows[srcRowIndex + i].CopySelectionNeedleDataTo(rowData);
               }

               rowData.AdjustNdRackingFromCd();

               newRows[i + n * srcRowCount] = rowData;
               rows.Insert(rowIndex, rowData);
               this.rowsById[rowId] = rowData;
            }
         }
         this.rows = rows;

         // Renumbering starts from the lower of the source and target indexes, so every row that
         // moved gets a new number.
         RenumberRows(Math.Min(srcRowIndex, targetRowIndex));

         #region Transaction Behavoir
         var transactionTask = TransactionManagerAccess.Instance?.Current;
         if (IsUndoAbility && transactionTask is { IsOpened: true })
         {
            var transactionElement = transactionTask.CreateDataObjectElement(this);
            transactionElement.Type = TransactionModification.Duplicate;
            transactionElement.Reference = this; // Referenzieren das geändert Objekt
            transactionElement.Parameters.Add(TransactionChangedTopic.Rows); // Parameter 0 das geänderte Topic
            transactionElement.Parameters.Add(srcRowIndex);
            transactionElement.Parameters.Add(srcRowCount);
            transactionElement.Parameters.Add(targetRowIndex);
            transactionElement.Parameters.Add(insertCount);
            transactionElement.Parameters.Add(newRows);

            transactionTask.Add(transactionElement);
         }
         #endregion TransactionHandling

         var sizeChangedArgument = new StateSizeChangedArgument { NewRows = newRows };
         OnSizeChanged(sizeChangedArgument);

         return newRows;
      }
      #endregion

      #region Needle Range Operations

      /// <summary>
      /// Insert a range of needles in the specified direction for each specified row.
      /// </summary>
      /// <param name="direction">The direction for insertion.</param>
      /// <param name="range">A dictionary containing the rows and needle segments for insertion.</param>
      public Dictionary<int, List<PhxSpan<int>>> InsertRange(StateDirection direction, Dictionary<int, List<PhxSpan<int>>> range)
      {
         #region Undo Redo
         var transactionTask = TransactionManagerAccess.Instance?.Current;
         ITaskItemDataObject transactionElement = null;
         if (transactionTask is { IsOpened: true })
         {
            transactionElement = transactionTask.CreateDataObjectElement(this);
            transactionElement.Type = TransactionModification.Inserted;
            transactionElement.Reference = this;
            transactionElement.Parameters.Add(TransactionChangedTopic.Range);
            transactionElement.Parameters.Add(direction);
            transactionElement.Parameters.Add(range);
         }
         #endregion Undo Redo

         // InsertRange pushes each selected segment away from the selection, either outward to the
         // nearest edge or across the rows, and fills the freed cells with empty needles. It
         // returns where the selection now sits, by row.
         var newRange = new Dictionary<int, List<PhxSpan<int>>>();
         GetBoundariesOfArea(range, out var rectangle, out var rowsOccupied, out var columnsOccupied);

         var rowStart = (int)rectangle.Top;
         var rowCount = (int)rectangle.Bottom;

         // The template row holds only empty needle action and colour, and serves as the source
         // for filling freed cells.
         var newRows = new RowData(this);
         newRows.CreateEmptyNeedleActionAndColor();

         if (direction is StateDirection.Left or StateDirection.Right)
         {
            // This block checks wether the needles that should be inserted are empty or out of shape. If not the needle that will be inserted will be decremented.
            // If there are no needles to insert because only needles that are not empty or out of shape will occupied the freed space, no needles will be inserted.
            ushort needleCount = 0;
            // Needles are added only where the needles at the edge are not already empty or out of
            // shape. The largest shortfall across all rows is taken, so the grid grows just enough
            // for the worst row.
            foreach (var row in rowsOccupied.Keys)
            {
               if (rowsOccupied.ContainsKey(row))
               {
                  var occupiedNeedleCount = rowsOccupied[row].Count;
                  var currentNeedleCount = (ushort)occupiedNeedleCount;
                  for (var i = 0; i < occupiedNeedleCount; i++)
                  {
                     var workingNeedleIndex = direction == StateDirection.Left ? i : NrOfNeedles - i - 1;
                     if ((direction == StateDirection.Left && rowsOccupied[row].Start <= workingNeedleIndex) || (direction == StateDirection.Right && rowsOccupied[row].Start + occupiedNeedleCount > workingNeedleIndex) || !rows[row].IsEmptyOrOutOfShapeAtPosition(workingNeedleIndex))
                     {
                        break;
                     }

                     currentNeedleCount--;
                  }

                  needleCount = Math.Max(needleCount, currentNeedleCount);
               }
            }

            // The number of added needles is stored in the record so that the grid growth can be
            // undone.
            if (transactionTask is { IsOpened: true } && transactionElement != null)
            {
               transactionElement.Parameters.Add(needleCount);
            }
            if (needleCount > 0)
            {
               if (direction == StateDirection.Left)
               {
                  // The new needles are added at the left edge, or after the last needle.
                  // NrOfNeedles is read before the insert.
                  InsertNeedles(0, needleCount, false, false);
               }
               else
               {
                  InsertNeedles(NrOfNeedles - 1, needleCount, true, false);
               }
            }

            for (var i = rowStart; i <= rowCount; i++)
            {
               if (range.TryGetValue(i, out var rangeSegments))
               {
                  if (rowsOccupied.ContainsKey(i))
                  {
                     var start = rowsOccupied[i].Start;
                     var end = rowsOccupied[i].Start + rowsOccupied[i].Count - 1;
                     var count = rowsOccupied[i].Count;
                     int srcIndex, tgtIndex, moveCount;

                     if (direction == StateDirection.Left)
                     {
                        // Copy needles from the start position to the left edge
                        // Move needles from the left edge to the insert position
                        srcIndex = count;
                        tgtIndex = 0;
                        // For Left, the block is moved so that it ends at the segment start,
                        // shifted by the needles just added on the left.
                        moveCount = start - srcIndex + needleCount;
                     }
                     else // Direction is Right
                     {
                        // Copy needles from the end position to the new right edge
                        // Move needles from the right edge to the insert position
                        srcIndex = end + 1;
                        tgtIndex = srcIndex + count;
                        moveCount = NrOfNeedles - tgtIndex;
                     }

                     // Perform the copy and move needles operations
                     rows[i].MoveNeedles(srcIndex, tgtIndex, moveCount);

                     if (direction == StateDirection.Left)
                     {
                        // Copy needles from the start position to the new left edge
                        // Move needles from the left edge to the end position
                        var newStartIndex = rowsOccupied[i].Start - count + needleCount;
                        var newCount = count;
                        // The shifted selection begins count needles further left than before,
                        // plus the offset of the added needles.
                        newRange.Add(i, [new PhxSpan<int>(newStartIndex, newCount)]);

                        var needleCopySrcIndex = srcIndex - tgtIndex;
                        var needleCopyTargetIndex = tgtIndex + moveCount;
                        PasteNeedles(needleCopySrcIndex, needleCopyTargetIndex, needleCopySrcIndex, false, newRows, rows[i], false);
                     }
                     else // Direction is Right
                     {
                        // Copy needles from the start position to the new right edge
                        // Move needles from the right edge to the start position
                        var newStartIndex = rowsOccupied[i].Start + count;
                        var newCount = count;
                        newRange.Add(i, [new PhxSpan<int>(newStartIndex, newCount)]);

                        var needleCopySrcIndex = srcIndex;
                        var needleCopyCount = tgtIndex - srcIndex;
                        PasteNeedles(needleCopySrcIndex, needleCopySrcIndex, needleCopyCount, false, newRows, rows[i], false);
                     }
                  }
               }
            }
         }
         else if (direction is StateDirection.Up or StateDirection.Down)
         {
            // This block checks whether the needles that should be inserted are empty or out of shape. If not the needle that will be inserted will be decremented.
            // If there are no needles to insert because only needles that are not empty or out of shape will occupied the freed space, no needles will be inserted.
            ushort insertedRowCount = 0;
            // The same test runs per column for Up and Down. The bound is exclusive of
            // rectangle.Right, while the row loops above include rectangle.Bottom.
            for (var col = (int)rectangle.Left; col < (int)rectangle.Right; col++)
            {
               if (columnsOccupied.ContainsKey(col))
               {
                  var occupiedRowsCount = columnsOccupied[col].Count;
                  var currentRowCount = (ushort)occupiedRowsCount;
                  for (var i = 0; i < occupiedRowsCount; i++)
                  {
                     var workingRowIndex = direction == StateDirection.Down ? i : NrOfRows - i - 1;
                     if ((direction == StateDirection.Down && columnsOccupied[col].Start <= workingRowIndex) || (direction == StateDirection.Up && columnsOccupied[col].Start + occupiedRowsCount > workingRowIndex) || !rows[workingRowIndex].IsEmptyOrOutOfShapeAtPosition(col))
                     {
                        break;
                     }

                     currentRowCount--;
                  }

                  insertedRowCount = Math.Max(insertedRowCount, currentRowCount);
               }
            }

            if (transactionTask is { IsOpened: true } && transactionElement != null)
            {
               transactionElement.Parameters.Add(insertedRowCount);
            }
            if (insertedRowCount > 0)
            {
               if (direction == StateDirection.Down)
               {
                  // Down adds rows at index 0, and Up adds them after the last row.
                  InsertRows(0, insertedRowCount, false, false, false);
               }
               else
               {
                  InsertRows(NrOfRows - 1, insertedRowCount, true, false, false);
               }
            }

            for (var col = (int)rectangle.Left; col < (int)rectangle.Right; col++)
            {
               if (columnsOccupied.ContainsKey(col))
               {
                  var start = columnsOccupied[col].Start;
                  var end = columnsOccupied[col].Start + columnsOccupied[col].Count - 1;
                  var count = columnsOccupied[col].Count;
                  if (direction == StateDirection.Up)
                  {
                     // Copy needles from the last rows to the next row
                     for (var r = NrOfRows - count - 1; r > end; r--)
                     {
                        var targetRow = rows[r + count];
                        var srcRow = rows[r];
                        PasteNeedles(col, col, 1, false, srcRow, targetRow);
                     }

                     // Copy needles from the end row to the new edge
                     for (var r = end + count; r > end; r--)
                     {
                        var targetRow = rows[r];
                        PasteNeedles(col, col, 1, false, newRows, targetRow);
                        if (newRange.TryGetValue(r, out var segments))
                        {
                           InsertInSpan(segments, col);
                        }
                        else
                        {
                           newRange.Add(r, [new PhxSpan<int>(col, 1)]);
                        }
                     }
                  }
                  else // Direction is Down
                  {
                     // Copy needles from the first row to the previous row
                     for (var r = 0; r < start - count + insertedRowCount; r++)
                     {
                        var targetRow = rows[r];
                        var srcRow = rows[r + count];
                        PasteNeedles(col, col, 1, false, srcRow, targetRow);
                     }

                     // Copy needles from the start row to the new edge
                     for (var r = start + insertedRowCount - count; r < start + insertedRowCount; r++)
                     {
                        // The fill start can be negative when fewer rows were added than the
                        // segment height, so those rows are skipped.
                        if (r >= 0)
                        {
                           var targetRow = rows[r];
                           PasteNeedles(col, col, 1, false, newRows, targetRow);
                           if (newRange.TryGetValue(r, out var segments))
                           {
                              InsertInSpan(segments, col);
                           }
                           else
                           {
                              newRange.Add(r, [new PhxSpan<int>(col, 1)]);
                           }
                        }
                     }
                  }
               }
            }
         }

         if (transactionTask is { IsOpened: true } && transactionElement != null)
         {
            transactionTask.Add(transactionElement);
         }

         return newRange;
      }

      /// <summary>
      /// Inserts a range of needles in a specified direction for the needles that are selected in the state.
      /// </summary>
      /// <param name="direction">The direction for inserting the range.</param>
      public bool InsertRangeOnSelection(StateDirection direction)
      {
         // The result reports whether any segment was moved. An empty selection returns false.
         var range = MakeAreaFromSelection();
         var newRange = this.InsertRange(direction, range);
         return newRange.Count > 0;
      }

      /// <summary>
      /// Copy needles in the state. The method calls the <see cref="PasteNeedles"/> method that paste the copied needles in the method.
      /// </summary>
      /// <param name="srcNeedle">The index of the first needle to copy.</param>
      /// <param name="destNeedle">The index of the first needle to paste to.</param>
      /// <param name="countNeedle">Number of needles to copy.</param>
      /// <param name="considerRacking">If <see langword="true"/>, the racking will be considered.</param>
      /// <param name="sourceRow">The row that should be copied.</param>
      /// <param name="destRow">The row to which the build up needles should be copied to.</param>
      /// <param name="withUndo">Indicates whether the needles will be inserted with assistance of TaskManager.</param>
      public void CopyNeedles(int srcNeedle, int destNeedle, int countNeedle, bool considerRacking, IRowData sourceRow, IRowData destRow, bool withUndo = true)
      {
         PasteNeedles(srcNeedle, destNeedle, countNeedle, considerRacking, (RowData)sourceRow, (RowData)destRow, withUndo);
      }

      /// <summary>
      /// Moves needles in a range specified with needle segments. The direction parameter specifies whether the needles should be moved
      /// to the left, to the right, up, or down. After the movement the freed area will be filled with empty needles.
      /// </summary>
      /// <param name="direction">The direction to which to move the needles.</param>
      /// <param name="range">Dictionary containing the row as a key and a list of needles segments for each row.</param>
      /// <returns>Wether the movement of needles was successfull.</returns>
      public bool RemoveRange(StateDirection direction, Dictionary<int, List<PhxSpan<int>>> range)
      {
         #region Undo Redo
         ITaskItemDataObject transactionElement = null;
         var transactionTask = TransactionManagerAccess.Instance?.Current;
         if (transactionTask is { IsOpened: true })
         {
            transactionElement = transactionTask.CreateDataObjectElement(this);
            transactionElement.Type = TransactionModification.Removed;
            transactionElement.Reference = this;
            transactionElement.Parameters.Add(TransactionChangedTopic.Range);
            transactionElement.Parameters.Add(direction);
            transactionElement.Parameters.Add(range);
         }
         #endregion Undo Redo

         var result = false;

         GetBoundariesOfArea(range, out var rectangle, out var rowsOccupied, out var columnsOccupied);

         var rowStart = (int)rectangle.Top;
         var rowCount = (int)rectangle.Bottom;
         var newRows = new RowData(this);
         newRows.CreateEmptyNeedleActionAndColor();
         // The grid size never changes here. Needles slide over the segment and the vacated edge
         // is filled from the empty template.
         if (direction is StateDirection.Left or StateDirection.Right)
         {
            for (var i = rowStart; i <= rowCount; i++)
            {
               if (range.TryGetValue(i, out var rangeSegments))
               {
                  var start = rowsOccupied[i].Start;
                  var count = rowsOccupied[i].Count;
                  int srcIndex, tgtIndex, moveCount;

                  if (direction == StateDirection.Left)
                  {
                     // Copy needles from the left edge to the needles to remove position
                     // Move needles from the needles to remove position to the right edge
                     srcIndex = 0;
                     tgtIndex = count;
                     moveCount = start;
                     // Left shifts needles 0 to start-1 right by count, then the first count
                     // needles are emptied.
                     rows[i].MoveNeedles(srcIndex, tgtIndex, moveCount);
                     PasteNeedles(0, 0, count, false, newRows, rows[i]);
                  }
                  else // Direction is Right
                  {
                     // Copy needles from the right edge to the needles to remove position
                     // Move needles from the needles to remove position to the left edge
                     srcIndex = start + count;
                     tgtIndex = start;
                     moveCount = NrOfNeedles - srcIndex;

                     // Perform the copy and move needles operations
                     rows[i].MoveNeedles(srcIndex, tgtIndex, moveCount);
                     // The last count needles are emptied after the tail has moved left over the
                     // segment.
                     PasteNeedles(NrOfNeedles - count, NrOfNeedles - count, count, false, newRows, rows[i]);
                  }
               }
            }
            result = true;
         }
         else if ((direction == StateDirection.Up) || (direction == StateDirection.Down))
         {
            for (var col = (int)rectangle.Left; col < (int)rectangle.Right; col++)
            {
               if (!columnsOccupied.ContainsKey(col))
               {
                  continue;
               }

               var start = columnsOccupied[col].Start;
               var count = columnsOccupied[col].Count;
               if (direction == StateDirection.Up)
               {
                  // Copy needles from the row below the end row to the end row
                  for (var r = start + count; r < NrOfRows; r++)
                  {
                     var targetRow = rows[r - count];
                     var srcRow = rows[r];
                     PasteNeedles(col, col, 1, false, srcRow, targetRow);
                  }

                  // Copy needles from the bottom edge off the directional needle bed to the end row.
                  for (var r = NrOfRows - 1; r >= (NrOfRows - count); r--)
                  {
                     var targetRow = rows[r];
                     PasteNeedles(col, col, 1, false, newRows, targetRow);
                  }
               }
               else // Direction is Down
               {
                  // Copy needles from the start row to the row above the start row
                  for (var r = start - 1; r >= 0; r--)
                  {
                     var targetRow = rows[r + count];
                     var srcRow = rows[r];
                     PasteNeedles(col, col, 1, false, srcRow, targetRow);
                  }

                  // Copy needles from the top edge of the directional needle bed to the start row
                  for (var r = 0; r < count; r++)
                  {
                     var targetRow = rows[r];
                     PasteNeedles(col, col, 1, false, newRows, targetRow);
                  }
               }
            }
            result = true;
         }

         // The record is added only when the move has run. Unlike the row and column edits, the
         // Range records ignore IsUndoAbility.
         if (transactionTask is { IsOpened: true } && transactionElement != null)
         {
            transactionTask.Add(transactionElement);
         }

         return result;
      }

      /// <summary>
      /// Removes the selected needles in the specified direction.
      /// </summary>
      /// <param name="direction">The direction to which to move the needles.</param>
      /// <returns>Wether the movement of needles was successful.</returns>
      public bool RemoveRangeOnSelection(StateDirection direction)
      {
         var range = MakeAreaFromSelection();
         return this.RemoveRange(direction, range);
      }
      #endregion
   }
