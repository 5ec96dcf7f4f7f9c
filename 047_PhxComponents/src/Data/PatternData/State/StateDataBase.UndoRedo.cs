/*
 * Reverses and reapplies recorded edits to a knitting state's comments, rows, columns (needles),
 * per-row and per-column control data, and default control data. HandleUndoOperation and
 * HandleRedoOperation first check the task item's Reference to see which collection it targets.
 * They then branch on its Type (Added, Inserted, Removed, Duplicate, Changed, Select, Deselect,
 * Moved) and read a positional Parameters array whose layout depends on the topic in
 * Parameters[0]. Structural row or column changes replace or edit the shared rows, columns and
 * nrOfNeedles state, resize the default needle buffers and renumber; then they raise a
 * size-changed notification and rebuild the rowsById lookup. Both handlers depend on the exact
 * parameter slots chosen when the item was recorded, so recording and replay must change together.
 * Two helpers add row and column changes to the shared change report under a lock.
 */
using Phx.Components.Data.PatternData.KnittingElements;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Phx.Components.Data.PatternData.State;

internal abstract partial class StateDataBase : IStateDataBase, IDataContractRef, IDataContract, IUsedInformationPresenter, IFilter<IRowData>, ITransactionClient, IModifyEnqueue
{
    /// <summary>
    /// Undo dispatcher. Only ITaskItemDataObject items are handled, and any other item is ignored.
    /// The comment, state, row, column and default-control blocks are separate if statements, each
    /// testing its own Reference shape. An item whose Reference fits none of them leaves the state
    /// unchanged.
    /// </summary>
    public virtual void HandleUndoOperation(ITaskItemDataBase taskItemBase)
    {
        if (taskItemBase is ITaskItemDataObject taskItem)
        {
            // Comment items are recognised by reference identity with this state's own comments
            // list, not just by type, so an item recorded against another state's list is skipped.
            // Parameters[0] must also name the Comments topic.
            if ((taskItem.Reference as List<CommentData>) == comments && (TransactionChangedTopic)taskItem.Parameters[0] == TransactionChangedTopic.Comments)
            {
                switch (taskItem.Type)
                {
                    case TransactionModification.Added:
                    {
                        // Undoing an add assumes the added comment is still the last entry in the
                        // list. Last() throws if the list is empty.
                        CommentData removedComment = comments.Last();
                        comments.RemoveAt(comments.Count - 1);
                        FireCommentsCollectionChangedEvent(CommentsChangeType.Removed, removedComment);
                        break;
                    }
                    case TransactionModification.Removed:
                    {
                        // Parameters[1] holds the index the comment had and Parameters[2] the
                        // comment itself, so reinserting there restores the original order. Insert
                        // throws if that index is greater than the current count.
                        int position = (int)taskItem.Parameters[1];
                        CommentData comment = (CommentData)taskItem.Parameters[2];
                        comments.Insert(position, comment);
                        FireCommentsCollectionChangedEvent(CommentsChangeType.Added, comment);
                        break;
                    }
                }
            }

            // Collects what was taken out (OldRows/OldColumns) or put back (NewRows/NewColumns).
            // It is passed to OnSizeChanged only in the StateDataBase branch below.
            StateSizeChangedArgument sizeInfo = new();
            if (taskItem.Reference is StateDataBase)
            {
                switch (taskItem.Type)
                {
                    case TransactionModification.Added:
                        // Undoing an appended row drops the current last row and reports it as an
                        // old row.
                        if ((TransactionChangedTopic)taskItem.Parameters[0] == TransactionChangedTopic.Rows)
                        {
                            // Rows are edited on a copy that is then assigned back, so the rows
                            // field switches to the finished list in a single assignment instead
                            // of being changed step by step.
                            List<RowData> newRows = rows.ToList();
                            // rows.Count - 1 is read from the old list, but the copy has the same
                            // count, so it is also the copy's last index.
                            sizeInfo.OldRows = new IRowData[] { newRows[rows.Count - 1] };
                            newRows.RemoveAt(rows.Count - 1);
                            rows = newRows;
                        }
                        break;

                    case TransactionModification.Inserted:
                        TransactionChangedTopic topic = (TransactionChangedTopic)taskItem.Parameters[0];
                        switch (topic)
                        {
                            // Inserting an associated start or end row needs no structural undo at
                            // this level. Such items fall through to the size notification with an
                            // empty sizeInfo.
                            case TransactionChangedTopic.AssociatedEndRow:
                                break;

                            case TransactionChangedTopic.AssociatedStartRow:
                                break;

                            case TransactionChangedTopic.Rows:
                                // Parameters: [1] anchor row index, [2] number of inserted rows,
                                // [3] whether they were inserted after the anchor.
                                int position = (int)taskItem.Parameters[1];
                                int amount = (int)taskItem.Parameters[2];
                                bool after = (bool)taskItem.Parameters[3];
                                List<RowData> newRows = rows.ToList();
                                List<RowData> removedRows = new();
                                // Example: 3 rows inserted after anchor 4 begin at index 5.
                                // Removing index 5 three times takes all three, because each
                                // RemoveAt shifts the next inserted row into the same slot.
                                position += (after ? 1 : 0);
                                for (int i = 0; i < amount; i++)
                                {
                                    removedRows.Add(newRows[position]);
                                    newRows.RemoveAt(position);
                                }

                                rows = newRows;

                                // RenumberRows is called from position only when position is
                                // greater than the row count left after the removal.
                                if (position > rows.Count)
                                {
                                    RenumberRows(position);
                                }

                                sizeInfo.OldRows = removedRows;
                                break;

                            case TransactionChangedTopic.Columns:
                                int position1 = (int)taskItem.Parameters[1];
                                int amount1 = (int)taskItem.Parameters[2];
                                bool after1 = (bool)taskItem.Parameters[3];
                                // InsertNeedles records copyNeedleData in Parameters[4] and
                                // considerRacking in Parameters[5]; removing the needles again
                                // takes the racking flag.
                                bool appendingNeedles = (bool)taskItem.Parameters[5];
                                List<ColumnData> removedColumns = new();
                                // Uses the same after-anchor shift as rows. Example: anchor 10,
                                // after true, amount 2 removes index 11 twice, which takes the
                                // original columns 11 and 12.
                                position1 += (after1 ? 1 : 0);
                                for (int j = amount1; j > 0; j--)
                                {
                                    removedColumns.Add(columns[position1]);
                                    columns.RemoveAt(position1);
                                }

                                // The needle count shrinks by the removed amount, and the default
                                // buffers are reallocated to that new size. Every row then drops
                                // the same span, so each row stays as wide as the column list.
                                nrOfNeedles -= amount1;
                                defaultNeedleData.AllocDefaultBuffers(nrOfNeedles);

                                foreach (RowData row in rows)
                                {
                                    row.RemoveNeedles(position1, amount1, appendingNeedles);
                                }

                                // Needle bar row numbers are recomputed from the first affected
                                // column onward.
                                RenumberNeedleBarRowNumbers(position1);
                                sizeInfo.OldColumns = removedColumns;
                                break;

                            case TransactionChangedTopic.Range:
                                // Range shift. Parameters: [1] direction, [2] affected needle
                                // spans keyed by row index, [3] shift amount as a ushort.
                                // GetBoundariesOfArea derives the top/bottom rows and each row's
                                // needed span (Start, Count) from those spans.
                                StateDirection direction = (StateDirection)taskItem.Parameters[1];
                                Dictionary<int, List<PhxSpan<int>>> affectedNeedles = (Dictionary<int, List<PhxSpan<int>>>)taskItem.Parameters[2];
                                GetBoundariesOfArea(affectedNeedles, out var affectedArea, out var neededNeedlesPerRow, out var neededNeedlesBefore);
                                int top = (int)affectedArea.Top;
                                int bottom = (int)affectedArea.Bottom;
                                // Only horizontal shifts are undone here; any other direction
                                // leaves the rows untouched.
                                if (direction == StateDirection.Left || direction == StateDirection.Right)
                                {
                                    ushort amount2 = (ushort)taskItem.Parameters[3];

                                    // Scratch row with empty needle action and colour. It is the
                                    // source used to fill positions left vacant by the move.
                                    RowData defaultNeedles = new RowData(this);
                                    defaultNeedles.CreateEmptyNeedleActionAndColor();

                                    for (int i = top; i <= bottom; i++)
                                    {
                                        // Rows between top and bottom with no entry in
                                        // affectedNeedles are skipped. Any row that has an entry
                                        // is expected to have a span in neededNeedlesPerRow,
                                        // because indexing it with a missing key throws.
                                        if (affectedNeedles.TryGetValue(i, out var newNeedles))
                                        {
                                            int numberOfNeedles = neededNeedlesPerRow[i].Count;
                                            int needleIndex = neededNeedlesPerRow[i].Start;
                                            int undoNeedleIndex;
                                            int undoCount;
                                            int undoNewLocation;

                                            if (direction == StateDirection.Left)
                                            {
                                                // Left example: Start 5, Count 3, amount 2 gives
                                                // needleIndex 5 + 2 - 3 = 4, so MoveNeedles is
                                                // called with (0, 3, 4).
                                                needleIndex += amount2 - numberOfNeedles;
                                                undoNeedleIndex = 0;
                                                undoCount = numberOfNeedles;
                                                undoNewLocation = needleIndex;
                                            }
                                            else
                                            {
                                                // Right example: Start 5 and Count 3 give
                                                // needleIndex 8, undoNeedleIndex 11 and undoCount 8.
                                                // With NrOfNeedles 20, undoNewLocation is 20 - 11 =
                                                // 9, so MoveNeedles is called with (11, 8, 9).
                                                needleIndex += numberOfNeedles;
                                                undoNeedleIndex = (needleIndex + numberOfNeedles);
                                                undoCount = needleIndex;
                                                undoNewLocation = NrOfNeedles - undoNeedleIndex;
                                            }

                                            rows[i].MoveNeedles(undoNeedleIndex, undoCount, undoNewLocation);

                                            // The vacated needles are filled with default needles.
                                            // In the right example, 11 > 8 pastes 3 needles at 8 +
                                            // 9 = 17. In the left example, 0 ≤ 3 takes the else
                                            // branch and pastes 3 needles at index 0.
                                            if (undoNeedleIndex > undoCount)
                                            {
                                                int pasteCount = undoNeedleIndex - undoCount;
                                                int pasteIndex = undoCount + undoNewLocation;
                                                PasteNeedles(pasteIndex, pasteIndex, pasteCount, false, defaultNeedles, rows[i]);
                                            }
                                            else
                                            {
                                                int pasteIndex = undoNeedleIndex;
                                                int pasteCount = undoCount - undoNeedleIndex;
                                                PasteNeedles(pasteIndex, pasteIndex, pasteCount, false, defaultNeedles, rows[i]);
                                            }
                                        }
                                    }
                                }

                                break;
                        }
                        break;

                    case TransactionModification.Removed:
                        TransactionChangedTopic topic1 = (TransactionChangedTopic)taskItem.Parameters[0];
                        switch (topic1)
                        {
                            case TransactionChangedTopic.Rows:
                                // Parameters: [1] the indices the rows had, [2] the removed rows
                                // in the same order. Inserting in array order puts each row back
                                // where it was when the indices are ascending; for example, rows
                                // removed from 2 and 5 return at 2, then 5.
                                int[] indices = (int[])taskItem.Parameters[1];
                                IRowData[] rowData = (IRowData[])taskItem.Parameters[2];
                                List<RowData> newRows = rows.ToList();
                                for (int i = 0; i < indices.Length; i++)
                                {
                                    newRows.Insert(indices[i], (RowData)rowData[i]);
                                }

                                rows = newRows;

                                // Logs each restored index only when the trace switch is on; it
                                // does not affect the data.
                                if (TraceSwitch.Enabled)
                                {
                                    for (int i = 0; i < indices.Length; i++)
                                    {
                                        Debug.WriteLine(String.Format("Restored row '{0}'.", indices[i]));
                                    }
                                }

                                sizeInfo.NewRows = rowData;
                                break;

                            case TransactionChangedTopic.Columns:
                                // Parameters: [1] original column indices, [2] removed columns,
                                // [3] whether the removed needles were at the end, [4] pattern
                                // element data to paste back. The columns are reinserted by index,
                                // in list order.
                                List<int> indices1 = (List<int>)taskItem.Parameters[1];
                                List<IColumnData> columnData1 = (List<IColumnData>)taskItem.Parameters[2];
                                bool wasLast = (bool)taskItem.Parameters[3];


                                // The needle count and default buffers grow before the rows get
                                // their needles back, so the buffers already match the restored
                                // width.
                                nrOfNeedles += columnData1.Count;
                                defaultNeedleData.AllocDefaultBuffers(nrOfNeedles);

                                for (int i = 0; i < indices1.Count; i++)
                                {
                                    columns.Insert(indices1[i], (ColumnData)columnData1[i]);
                                }

                                // location is the first recorded index. It anchors both the pasted
                                // pattern objects and the renumbering, and it throws if the index
                                // list is empty.
                                int location = indices1[0];
                                foreach (RowData row in rows)
                                {
                                    row.UndoRemoveNeedles(indices1, wasLast);
                                }

                                // The wasLast flag recorded with the removal also tells
                                // PasteNeedles which side to place objects on.
                                bool pasteObjectsRight = wasLast;
                                PasteNeedles((IPatternElementData)taskItem.Parameters[4], location, pasteObjectsRight);
                                RenumberNeedleBarRowNumbers(location);
                                sizeInfo.NewColumns = columnData1;
                                break;
                        }
                        break;

                    case TransactionModification.Duplicate:
                        TransactionChangedTopic topic2 = (TransactionChangedTopic)taskItem.Parameters[0];
                        switch (topic2)
                        {
                            case TransactionChangedTopic.Rows:
                                // Parameters: [2] number of copies, [3] first row of the copies,
                                // [4] rows per copy. Example: 2 copies of 3 rows at 7 removes
                                // index 7 six times.
                                int number = (int)taskItem.Parameters[2];
                                int position3 = (int)taskItem.Parameters[3];
                                int rowCount = (int)taskItem.Parameters[4];
                                int removeIndex = position3;
                                List<RowData> newRows = rows.ToList();
                                List<RowData> removedRows = new();
                                for (int i = rowCount * number; i > 0; i--)
                                {
                                    removedRows.Add(newRows[removeIndex]);
                                    newRows.RemoveAt(removeIndex);
                                }

                                rows = newRows;

                                // As with inserted rows, renumbering runs only when the start
                                // position is beyond the remaining row count.
                                if (position3 > rows.Count)
                                {
                                    RenumberRows(position3);
                                }

                                sizeInfo.OldRows = removedRows;
                                break;
                            case TransactionChangedTopic.Columns:
                                // Parameters: [2] number of copies, [3] first duplicated column,
                                // [4] columns per copy, [6] the appending flag for RemoveNeedles.
                                // number1 × totalCount columns are removed at position4, and each
                                // row drops that same span.
                                int number1 = (int)taskItem.Parameters[2];
                                int position4 = (int)taskItem.Parameters[3];
                                int totalCount = (int)taskItem.Parameters[4];
                                bool appendingNeedles = (bool)taskItem.Parameters[6];
                                List<ColumnData> removedColumns = new();
                                for (int i = number1 * totalCount; i > 0; i--)
                                {
                                    removedColumns.Add(columns[position4]);
                                    columns.RemoveAt(position4);
                                }

                                nrOfNeedles -= number1 * totalCount;
                                defaultNeedleData.AllocDefaultBuffers(nrOfNeedles);

                                foreach (RowData row in rows)
                                {
                                    row.RemoveNeedles(position4, number1 * totalCount, appendingNeedles);
                                }

                                RenumberNeedleBarRowNumbers(position4);
                                sizeInfo.OldColumns = removedColumns;
                                break;
                        }
                        break;
                }

                // Raised for every state-level item, including ones that changed nothing
                // structurally, in which case sizeInfo is empty. rowsById is then rebuilt from the
                // final row list keyed by RowId, and ToDictionary throws if two rows share a
                // RowId.
                OnSizeChanged(sizeInfo);
                rowsById = rows.ToDictionary(new Func<RowData, uint>(rowData => rowData.RowId));
            }

            // Row-level items apply only while that row still belongs to this state. Undo takes
            // the earlier value from Parameters[1], while redo takes the later value from
            // Parameters[2].
            if (taskItem.Reference is RowData rowData1 && rows.Contains(rowData1))
            {
                switch (taskItem.Type)
                {
                    case TransactionModification.Changed:
                        // The type of Parameters[0] decides whether needle data or control data is
                        // restored.
                        if (taskItem.Parameters[0] is NeedleDataKind)
                        {
                            NeedleDataBase newData = (NeedleDataBase)taskItem.Parameters[1];
                            NeedleDataKind kind = (NeedleDataKind)taskItem.Parameters[0];
                            rowData1.Set(kind, newData);
                        }
                        else
                        {
                            rowData1.Set((ControlDataKind)taskItem.Parameters[0], (IControlDataBaseRw)taskItem.Parameters[1]);
                        }
                        break;

                    // Undoing a removal of control data sets the recorded value back. Removals of
                    // other kinds are ignored.
                    case TransactionModification.Removed:
                        if (taskItem.Parameters[0] is ControlDataKind)
                        {
                            rowData1.Set((ControlDataKind)taskItem.Parameters[0], (IControlDataBaseRw)taskItem.Parameters[1]);
                        }
                        break;

                    // Undoing a selection deselects, and undoing a deselection selects. Both act
                    // only on the Selection kind.
                    case TransactionModification.Select:
                        if (taskItem.Parameters[0] is ControlDataKind)
                        {
                            rowData1.DeselectCd((ControlDataKind)taskItem.Parameters[0], SelectionKind.Selection);
                        }
                        break;

                    case TransactionModification.Deselect:
                        if (taskItem.Parameters[0] is ControlDataKind)
                        {
                            rowData1.SelectCd((ControlDataKind)taskItem.Parameters[0], SelectionKind.Selection);
                        }
                        break;

                    case TransactionModification.Moved:
                        ((RowData)taskItem.Parameters[3]).CopyNeedleDataTo(rowData1, false);
                        break;
                }
            }

            // Column-level items only handle Changed and Removed, and only when the column still
            // belongs to this state.
            if (taskItem.Reference is ColumnData columnData && columns.Contains(columnData))
            {
                switch (taskItem.Type)
                {
                    case TransactionModification.Changed:
                        columnData.Set((ControlDataKind)taskItem.Parameters[0], (IControlDataBaseRw)taskItem.Parameters[1]);
                        break;

                    case TransactionModification.Removed:
                        if (taskItem.Parameters[0] is ControlDataKind)
                        {
                            columnData.Set((ControlDataKind)taskItem.Parameters[0], (IControlDataBaseRw)taskItem.Parameters[1]);
                        }
                        break;
                }
            }

            // Default control data is restored only when Parameters[0] is a control data kind and
            // Parameters[1] is not null. Undo applies Parameters[1].
            if (taskItem.Reference is DefaultControlDataOfState && taskItem.Type == TransactionModification.Changed)
            {
                if (taskItem.Parameters[0] is ControlDataKind && taskItem.Parameters[1] != null)
                {
                    DefaultControlData.Set((IControlDataBaseRw)taskItem.Parameters[1]);
                }
            }
        }
    }

    /// <summary>
    /// Redo dispatcher. It mirrors the undo checks but reapplies the change, usually reading the
    /// after-state from Parameters[2] where undo reads Parameters[1].
    /// </summary>
    public virtual void HandleRedoOperation(ITaskItemDataBase taskItemBase)
    {
        if (taskItemBase is ITaskItemDataObject taskItem)
        {
            if ((taskItem.Reference as List<CommentData>) == comments && (TransactionChangedTopic)taskItem.Parameters[0] == TransactionChangedTopic.Comments)
            {
                switch (taskItem.Type)
                {
                    case TransactionModification.Added:
                    {
                        // Redoing an add appends the comment from Parameters[1]. Redoing a removal
                        // removes the comment from Parameters[2], taking only the first equal
                        // entry.
                        CommentData addedComment = (CommentData)taskItem.Parameters[1];
                        comments.Add(addedComment);
                        FireCommentsCollectionChangedEvent(CommentsChangeType.Added, addedComment);
                        break;
                    }
                    case TransactionModification.Removed:
                    {
                        CommentData removedComment = (CommentData)taskItem.Parameters[2];
                        comments.Remove(removedComment);
                        FireCommentsCollectionChangedEvent(CommentsChangeType.Removed, removedComment);
                        break;
                    }
                }
            }

            StateSizeChangedArgument sizeInfo = new();
            if (taskItem.Reference is StateDataBase)
            {
                switch (taskItem.Type)
                {
                    case TransactionModification.Added:
                        if ((TransactionChangedTopic)taskItem.Parameters[0] == TransactionChangedTopic.Rows)
                        {
                            List<RowData> newRows = rows.ToList();
                            // Parameters[1] is a flag string. "Clone" builds a fresh unattached
                            // row and copies the template from Parameters[2] into it, so each redo
                            // produces a new row object. "Default" reinserts the exact row object
                            // from Parameters[2]. Any other flag leaves the list unchanged.
                            string flags = (string)taskItem.Parameters[1];
                            if (flags == "Clone")
                            {
                                RowData clone = (RowData)taskItem.Parameters[2];
                                RowData newRow = CreateUnattachedRow();
                                clone.CopyTo(newRow, true);
                                sizeInfo.NewRows = new IRowData[] { newRow };
                                newRows.Add(newRow);
                            }
                            else if (flags == "Default")
                            {
                                RowData lastRow = (RowData)taskItem.Parameters[2];
                                sizeInfo.NewRows = new IRowData[] { lastRow };
                                newRows.Add(lastRow);
                            }
                            rows = newRows;
                        }
                        break;

                    case TransactionModification.Inserted:
                        TransactionChangedTopic topic = (TransactionChangedTopic)taskItem.Parameters[0];
                        switch (topic)
                        {
                            case TransactionChangedTopic.Rows:
                                // Parameters[4] holds the row objects removed by the matching
                                // undo. Example: anchor 4 with after true reinserts them at 5, 6
                                // and 7.
                                int position = (int)taskItem.Parameters[1];
                                int amount = (int)taskItem.Parameters[2];
                                bool after = (bool)taskItem.Parameters[3];
                                IRowData[] insertedRows = (IRowData[])taskItem.Parameters[4];
                                List<RowData> newRows = rows.ToList();
                                for (int i = 0; i < amount; i++)
                                {
                                    int realPosition = i + (after ? position + 1 : position);
                                    newRows.Insert(realPosition, (RowData)insertedRows[i]);
                                }

                                rows = newRows;
                                // Renumbering follows the same rule as in undo: it runs only when
                                // the anchor is beyond the new row count.
                                if (position > rows.Count)
                                {
                                    RenumberRows(position);
                                }

                                sizeInfo.NewRows = insertedRows;
                                break;
                            case TransactionChangedTopic.Columns:
                                int position1 = (int)taskItem.Parameters[1];
                                int amount1 = (int)taskItem.Parameters[2];
                                bool after1 = (bool)taskItem.Parameters[3];
                                // Parameters[4] is the copyNeedleData flag and Parameters[5] the
                                // considerRacking flag, in the order InsertNeedles takes them.
                                bool appendingNeedles = (bool)taskItem.Parameters[4];
                                bool isUserInitiated = (bool)taskItem.Parameters[5];
                                // Parameters[6] holds the column objects; they are reinserted
                                // consecutively from the anchor, shifted by one when after1 is
                                // set.
                                ColumnData[] insertedColumns = (ColumnData[])taskItem.Parameters[6];
                                for (int i = 0; i < amount1; i++)
                                {
                                    int realPosition = i + (after1 ? position1 + 1 : position1);
                                    columns.Insert(realPosition, insertedColumns[i]);
                                }

                                // The count and default buffers grow before the rows widen, so
                                // both stay in step with the column list.
                                nrOfNeedles += amount1;
                                defaultNeedleData.AllocDefaultBuffers(nrOfNeedles);

                                // Now add data to all rows
                                foreach (RowData row in rows)
                                {
                                    // Each row gets the needles at the same anchor with the
                                    // recorded flags, so every row ends up with the same width as
                                    // the column list.
                                    row.InsertNeedles(position1, amount1, after1, appendingNeedles, isUserInitiated);
                                }

                                RenumberNeedleBarRowNumbers(position1);
                                sizeInfo.NewColumns = insertedColumns;
                                break;

                            case TransactionChangedTopic.Range:
                                // Redo of a range shift. It uses the same parameter layout and
                                // boundary computation as the undo, but moves the needles the
                                // other way.
                                StateDirection direction = (StateDirection)taskItem.Parameters[1];
                                Dictionary<int, List<PhxSpan<int>>> affectedEntries = (Dictionary<int, List<PhxSpan<int>>>)taskItem.Parameters[2];
                                GetBoundariesOfArea(affectedEntries, out var affectedArea, out var entriesinEveryRow, out var entiresBeforeEveryRow);
                                int top = (int)affectedArea.Top;
                                int bottom = (int)affectedArea.Bottom;
                                if (direction == StateDirection.Left || direction == StateDirection.Right)
                                {
                                    ushort amount2 = (ushort)taskItem.Parameters[3];
                                    RowData defaultNeedles = new RowData(this);
                                    defaultNeedles.CreateEmptyNeedleActionAndColor();
                                    for (int y = top; y <= bottom; y++)
                                    {
                                        // A row is shifted only if it has an entry in both the
                                        // affected spans and the per-row boundaries.
                                        if (affectedEntries.TryGetValue(y, out List<PhxSpan<int>> _) && entriesinEveryRow.ContainsKey(y))
                                        {
                                            // Example: Start 5, Count 3 give end 7. Left with
                                            // amount 2 gives position2 3, newEntryIndex 0 and
                                            // count 5 - 3 + 2 = 4. Right with NrOfNeedles 20 gives
                                            // position2 8, newEntryIndex 11 and count 9.
                                            int start = entriesinEveryRow[y].Start;
                                            int end = entriesinEveryRow[y].Start + entriesinEveryRow[y].Count - 1;
                                            int entriesCount = entriesinEveryRow[y].Count;
                                            int position2;
                                            int newEntryIndex;
                                            int count;
                                            if (direction == StateDirection.Left)
                                            {
                                                position2 = entriesCount;
                                                newEntryIndex = 0;
                                                count = start - position2 + amount2;
                                            }
                                            else
                                            {
                                                position2 = end + 1;
                                                newEntryIndex = position2 + entriesCount;
                                                count = NrOfNeedles - newEntryIndex;
                                            }

                                            rows[y].MoveNeedles(position2, newEntryIndex, count);
                                            // Fills the vacated needles with defaults. In the
                                            // right example, 8 < 11 pastes 3 needles at 8. In the
                                            // left example, the else branch pastes 3 needles at 0
                                            // + 4 = 4.
                                            if (position2 < newEntryIndex)
                                            {
                                                int pasteIndex = position2;
                                                int pasteCount = newEntryIndex - position2;
                                                PasteNeedles(pasteIndex, pasteIndex, pasteCount, false, defaultNeedles, rows[y]);
                                            }
                                            else
                                            {
                                                int temp = position2 - newEntryIndex;
                                                int pasteIndex = newEntryIndex + count;
                                                PasteNeedles(pasteIndex, pasteIndex, temp, false, defaultNeedles, rows[y]);
                                            }
                                        }
                                    }
                                }

                                break;
                        }
                        break;

                    case TransactionModification.Removed:
                        TransactionChangedTopic topic1 = (TransactionChangedTopic)taskItem.Parameters[0];
                        switch (topic1)
                        {
                            case TransactionChangedTopic.Rows:
                                // Each recorded row object is removed by equality rather than by
                                // index, so the positions in Parameters[1] are used only for the
                                // renumbering check.
                                int[] indices = (int[])taskItem.Parameters[1];
                                IRowData[] rowData = (IRowData[])taskItem.Parameters[2];
                                List<RowData> newRows = rows.ToList();
                                foreach (IRowData rowa in rowData)
                                {
                                    newRows.Remove((RowData)rowa);
                                }

                                rows = newRows;
                                if (indices[0] > newRows.Count)
                                {
                                    RenumberRows(indices[0]);
                                }

                                sizeInfo.OldRows = rowData;
                                break;
                            case TransactionChangedTopic.Columns:
                                // Parameters[3] is passed to RemoveNeedles as the object-placement
                                // flag. The columns are removed by equality, and each row removes
                                // the listed indices.
                                List<int> indices1 = (List<int>)taskItem.Parameters[1];
                                List<IColumnData> columnData1 = (List<IColumnData>)taskItem.Parameters[2];
                                bool useObjectsRight = (bool)taskItem.Parameters[3];
                                nrOfNeedles -= columnData1.Count;
                                defaultNeedleData.AllocDefaultBuffers(nrOfNeedles);

                                foreach (IColumnData columna in columnData1)
                                {
                                    columns.Remove((ColumnData)columna);
                                }

                                foreach (RowData currentRow in rows)
                                {
                                    currentRow.RemoveNeedles(indices1, useObjectsRight);
                                }

                                // Renumbering starts at the first listed index, which throws if
                                // the list is empty.
                                RenumberNeedleBarRowNumbers(indices1[0]);
                                sizeInfo.OldColumns = columnData1;
                                break;
                        }
                        break;

                    case TransactionModification.Duplicate:
                        TransactionChangedTopic topic2 = (TransactionChangedTopic)taskItem.Parameters[0];
                        switch (topic2)
                        {
                            case TransactionChangedTopic.Rows:

                                // Parameters: [2] number of copies, [3] start row, [4] rows per
                                // copy, [5] the row objects, inserted consecutively. Example: 2 ×
                                // 3 rows at 7 fill indices 7 to 12.
                                int duplicateCount = (int)taskItem.Parameters[2];
                                int position3 = (int)taskItem.Parameters[3];
                                int rowCount = (int)taskItem.Parameters[4];
                                IRowData[] objRowsAdded = (IRowData[])taskItem.Parameters[5];
                                int totalRows = duplicateCount * rowCount;
                                List<RowData> newRows = rows.ToList();
                                for (int i = 0; i < totalRows; i++)
                                {
                                    int position4 = position3 + i;
                                    newRows.Insert(position4, (RowData)objRowsAdded[i]);
                                }

                                rows = newRows;
                                if (position3 > rows.Count)
                                {
                                    RenumberRows(position3);
                                }

                                sizeInfo.NewRows = objRowsAdded;
                                break;
                            case TransactionChangedTopic.Columns:
                                // Parameters: [1] number, [2] original needle count per block, [3]
                                // start column, [4] number of blocks, [5] afterRows, [6] appending
                                // flag, [7] the column objects.
                                int number = (int)taskItem.Parameters[1];
                                int originalNeedleCount = (int)taskItem.Parameters[2];
                                int position1 = (int)taskItem.Parameters[3];
                                int totalCount = (int)taskItem.Parameters[4];
                                bool afterRows = (bool)taskItem.Parameters[5];
                                bool appendingNeedles = (bool)taskItem.Parameters[6];
                                IColumnData[] objCollumnsAdded = (IColumnData[])taskItem.Parameters[7];
                                // The columns are inserted as originalNeedleCount × totalCount
                                // consecutive slots, starting at the index in Parameters[3].
                                int totalCount2 = originalNeedleCount * totalCount;
                                for (int i = 0; i < totalCount2; i++)
                                {
                                    int position2 = position1 + i;
                                    columns.Insert(position2, objCollumnsAdded[i] as ColumnData);
                                }

                                nrOfNeedles += originalNeedleCount * totalCount;
                                defaultNeedleData.AllocDefaultBuffers(nrOfNeedles);

                                // Each block starts originalNeedleCount columns after the previous
                                // one. Example: count 4, 3 blocks, start 10 inserts 12 columns,
                                // and the rows widen at 10, 14 and 18.
                                for (int i = 0; i < totalCount; i++)
                                {
                                    int position2 = position1 + originalNeedleCount * i;
                                    foreach (var row in rows)
                                    {
                                        row.InsertNeedleRange(number, originalNeedleCount, position2, 1, afterRows, appendingNeedles);
                                    }
                                }

                                // Renumbering starts at the first inserted column, after all
                                // blocks are in place.
                                RenumberNeedleBarRowNumbers(position1);
                                sizeInfo.NewColumns = objCollumnsAdded;
                                break;
                        }
                        break;
                }

                OnSizeChanged(sizeInfo);
                rowsById = rows.ToDictionary(new Func<RowData, uint>(rowData => rowData.RowId));
            }

            // Row-level redo applies the after-state, using the same membership check as undo.
            if (taskItem.Reference is RowData rowData1 && rows.Contains(rowData1))
            {
                switch (taskItem.Type)
                {
                    case TransactionModification.Changed:
                        if (taskItem.Parameters[0] is NeedleDataKind)
                        {
                            rowData1.Set((NeedleDataKind)taskItem.Parameters[0], (NeedleDataBase)taskItem.Parameters[2]);
                        }
                        else
                        {
                            rowData1.Set((ControlDataKind)taskItem.Parameters[0], (IControlDataBaseRw)taskItem.Parameters[2]);
                        }
                        break;

                    case TransactionModification.Removed:
                        if (taskItem.Parameters[0] is ControlDataKind)
                        {
                            rowData1.Set((ControlDataKind)taskItem.Parameters[0], (IControlDataBaseRw)taskItem.Parameters[2]);
                        }
                        break;

                    case TransactionModification.Select:
                        if (taskItem.Parameters[0] is ControlDataKind)
                        {
                            rowData1.SelectCd((ControlDataKind)taskItem.Parameters[0], SelectionKind.Selection);
                        }
                        break;

                    case TransactionModification.Deselect:
                        if (taskItem.Parameters[0] is ControlDataKind)
                        {
                            rowData1.DeselectCd((ControlDataKind)taskItem.Parameters[0], SelectionKind.Selection);
                        }
                        break;

                    case TransactionModification.Moved:
                        // Redoing a move reads the source index, target index and count from
                        // Parameters[0..2] and moves them directly. Undo instead copies a snapshot
                        // row back.
                        int colIndex = (int)taskItem.Parameters[0],
                            newColIndex = (int)taskItem.Parameters[1],
                            amount = (int)taskItem.Parameters[2];
                        rowData1.MoveNeedles(colIndex, newColIndex, amount);
                        break;
                }
            }

            // Column-level redo applies the value from Parameters[2] for Changed and Removed.
            if (taskItem.Reference is ColumnData columnData && columns.Contains(columnData))
            {
                switch (taskItem.Type)
                {
                    case TransactionModification.Changed:
                        columnData.Set((ControlDataKind)taskItem.Parameters[0], (IControlDataBaseRw)taskItem.Parameters[2]);
                        break;

                    case TransactionModification.Removed:
                        if (taskItem.Parameters[0] is ControlDataKind)
                        {
                            columnData.Set((ControlDataKind)taskItem.Parameters[0], (IControlDataBaseRw)taskItem.Parameters[2]);
                        }
                        break;
                }
            }

            // The null check is on Parameters[1], but the value applied is Parameters[2].
            if (taskItem.Reference is DefaultControlDataOfState && taskItem.Type == TransactionModification.Changed)
            {
                if (taskItem.Parameters[0] is ControlDataKind && taskItem.Parameters[1] != null)
                {
                    DefaultControlData.Set((IControlDataBaseRw)taskItem.Parameters[2]);
                }
            }
        }
    }

    /// <summary>
    /// Records a row change in the shared change report and does nothing when no report exists. The
    /// lock serialises concurrent additions, and the Kind flags are OR'ed so different change kinds
    /// accumulate. A selection change also resets the cached selected flag.
    /// </summary>
    internal void ChangeReportAddRowChange(RowDataProperty changedProperty, int rowIndex)
    {
        if (changeReport != null)
        {
            // ReSharper disable once InconsistentlySynchronizedField
            lock (changeReport)
            {
                changeReport.Kind |= Pattern.StateDataChangedMessage.ChangeKind.RowChanged;
                changeReport.ChangedRowDataProperty.Add(changedProperty);
                changeReport.ChangedRows.Add(rowIndex);
                if (changedProperty == RowDataProperty.IsRowSelected)
                {
                    ResetIsSelectedFlag();
                }
            }
        }
    }

    /// <summary>
    /// Column counterpart of the row helper. It ORs in ColumnChanged, records the property and the
    /// needle index, and resets the cached selected flag when the column's selection changed.
    /// </summary>
    internal void ChangeReportAddColumnChange(ColumnDataProperty changedProperty, int columnIndex)
    {
        if (changeReport != null)
        {
            lock (changeReport)
            {
                changeReport.Kind |= Pattern.StateDataChangedMessage.ChangeKind.ColumnChanged;
                changeReport.ChangedColumnDataProperty.Add(changedProperty);
                changeReport.ChangedNeedles.Add(columnIndex);
                if (changedProperty == ColumnDataProperty.IsColumnSelected)
                {
                    ResetIsSelectedFlag();
                }
            }
        }
    }

    /// <summary>
    /// Empty here; derived states may override it to react when a transaction is updated.
    /// </summary>
    protected virtual void OnUpdateTransaction()
    {
    }
}
