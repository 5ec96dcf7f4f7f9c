/*
 * Row access, row-id bookkeeping and selection handling for a pattern state, built on the `rows`
 * list, the `rowsById` dictionary keyed by `RowId`, and the `nextRowId` counter. Rows have three
 * numbers: a zero-based list index, a one-based `RowNumber`, and a `VisualRowNumber` that groups
 * adjacent rows into one visual row. Selection is spread over row flags, per-needle Selection bits
 * and column flags, and `InvertSelection` and `IsSelected` combine all of them.
 * `GetNextUniqueRowId`, `CorrectDoubleRowUids`, `UpdateIdDictionaries` and `SetRowByIndex` keep
 * `rowsById` in step with `rows` and keep `nextRowId` above every id in use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Data.PatternData.State;

internal abstract partial class StateDataBase : IStateDataBase, IDataContractRef, IDataContract, IUsedInformationPresenter, IFilter<IRowData>, ITransactionClient, IModifyEnqueue
{
    #region IStateDataBase Members

    [EditorBrowsable(EditorBrowsableState.Never)]
    void IStateDataBase.VerifyOpenDirectNeedleData()
    {
    }

    public bool IsIgnoreRenumberCdRowNumberVisuals { get; set; }

    IDefaultNeedleData IStateDataBase.DefaultNeedleData => defaultNeedleData;

    [NotNull]
    internal DefaultNeedleData DefaultNeedleData => defaultNeedleData;

    IDefaultControlDataOfState IStateDataBase.DefaultControlData => defaultControlDataOfState;

    [NotNull]
    internal DefaultControlDataOfState DefaultControlData => defaultControlDataOfState;

    #endregion

    #region IStateBase Members

    /// <summary>
    /// Resets the changed-flag needle data in every row by storing null for that kind, the same way
    /// `OptimizeMemoryOfNeedleData` drops buffers that hold only default values.
    /// </summary>
    public void ClearChangedFlags()
    {
        rows.ForEach(row =>
        {
            ((IRowData)row).Set(NeedleDataKind.ChangedFlag, null);
        });
    }

    /// <summary>
    /// All needles in this StateData get unselected.
    /// </summary>
    public void ClearSelection()
    {
        rows.ForEach(row =>
        {
            // A row holds selection in three places: its row flag, its per-needle Selection bits
            // and its selected control data. All three are cleared here, and the column flags are
            // cleared afterwards.
            row.IsRowSelected = false;
            row.RemoveNeedleSelection();
            row.ClearSelectedCds(SelectionKind.Selection);
        });
        columns.ForEach(column => column.IsColumnSelected = false);
    }

    /// <summary>
    /// Only the row flags are set; per-needle bits and column flags are left unchanged.
    /// `IsSelected` still reports true through the row flags.
    /// </summary>
    public void SelectAll()
    {
        rows.ForEach(row =>
        {
            row.IsRowSelected = true;
        });
    }

    /// <summary>
    /// Inverts the selected needles and unselects the selected needle rows.
    /// </summary>
    public void InvertSelection()
    {
        // The inversion is recorded in a transaction only when a transaction manager exists.
        // Without one, the same changes are made unrecorded, which is why the close at the end is
        // null-conditional.
        var transactionManager = TransactionManagerAccess.Instance;
        if (transactionManager != null)
        {
            transactionManager.StartTransaction(TransactionId.StateData_InvertSelection, default(Guid));
            transactionManager.StartTask();
        }

        // Snapshot of the column flags before any change, indexed by zero-based needle position.
        // `columnSelectedNEW` starts all true and is cleared for every position that ends up
        // unselected in some row, so a column stays selected only if every row has that needle
        // selected afterwards. Each row's selection array must be as long as the column list.
        var oldcolumnSelected = Columns.Select(column => column.IsColumnSelected).ToArray();
        var columnSelectedNEW = new bool[oldcolumnSelected.Length];
        for (var i = 0; i < columnSelectedNEW.Length; i++)
        {
            columnSelectedNEW[i] = true;
        }

        foreach (var t in rows)
        {
            // Works on a writeable copy of the selection bits, which `Set` stores back into the
            // row once the row is finished.
            var needleData = t.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).GetWriteable();
            // A fully selected row becomes fully unselected, and none of its positions can keep a
            // column selected.
            if (t.IsRowSelected)
            {
                for (var j = 0; j < needleData.Length; j++)
                {
                    needleData[j] &= ~SelectionKind.Selection; // unselect and...
                    columnSelectedNEW[j] = false;
                }
                t.IsRowSelected = false;
            }
            else
            {
                for (var j = 0; j < needleData.Length; j++)
                {
                    // A needle becomes selected only if it had no Selection bit and its column was
                    // not selected; otherwise its bit is cleared, and other bits are kept.
                    // Example: column 3 was selected and needle 3 in this row was unflagged, so
                    // needle 3 ends unselected, because the column selection counted as selecting
                    // it.
                    needleData[j] = (needleData[j] & SelectionKind.Selection) != SelectionKind.Selection && !oldcolumnSelected[j]
                        ? needleData[j] | SelectionKind.Selection : needleData[j] & ~SelectionKind.Selection; // ...or set/clear the flag depending on the old selection flag

                    if ((needleData[j] & SelectionKind.Selection) != SelectionKind.Selection && columnSelectedNEW[j])
                    {
                        // if at least one needle in row is unselected then the corresponding column must be unselected
                        columnSelectedNEW[j] = false;
                    }
                }
                // The row flag is set only when every needle in the row now carries the Selection
                // bit.
                t.IsRowSelected = needleData.All(s => (s & SelectionKind.Selection) == SelectionKind.Selection);
            }
            t.Set(NeedleDataKind.Selection, needleData);
        }
        Columns.ForEach(column =>
        {
            // `ColumnNumber` is one-based, while the array is indexed by zero-based needle
            // position.
            column.IsColumnSelected = columnSelectedNEW[column.ColumnNumber - 1];
        });

        transactionManager?.CloseTransaction();
    }

    /// <summary>
    /// Computed lazily and cached in the nullable `isSelected` field; while that field has a value,
    /// it is returned without rescanning. The scan stops at the first hit. For each row it checks
    /// the row flag, then any needle Selection bit (skipping rows with default selection data),
    /// then control-data selection; the column flags are checked last.
    /// </summary>
    public bool IsSelected
    {
        get
        {
            // check if just one needle is selected
            bool CalculateSelection()
            {
                foreach (var row in rows)
                {
                    if (row.IsRowSelected)
                    {
                        return true;
                    }

                    if (!row.IsDefault(NeedleDataKind.Selection) && row.GetOrDefault<NeedleDataSelection>(NeedleDataKind.Selection)
                        .Occurrences.Any(s => s.HasFlag(SelectionKind.Selection)))
                    {
                        return true;
                    }
                    if (row.IsControlDataSelected(SelectionKind.Selection))
                    {
                        return true;
                    }
                }
                foreach (var column in columns)
                {
                    if (column.IsColumnSelected)
                    {
                        return true;
                    }
                }
                return false;
            }

            if (isSelected.HasValue)
            {
                return isSelected.Value;
            }

            isSelected = CalculateSelection();
            return isSelected.Value;
        }
    }

    public bool IsNeedleColumnSelected
    {
        get { return columns.Any(column => column.IsColumnSelected); }
    }

    public bool IsRowSelected
    {
        get { return rows.Any(item => item.IsRowSelected); }
    }

    IPatternProjectData IStateDataBase.PatternProject => PatternProject;

    /// <summary>
    /// Splits the index span `fromRowIndex`..`toRowIndex` into runs of adjacent rows that share a
    /// `VisualRowNumber`, each returned as an inclusive index range. Example: visual numbers
    /// 1,1,2,3,3 at indices 0..4 give [0,1], [2,2], [3,4]. `fromRowIndex` must name an existing
    /// row, because its properties are read before the loop's null check; a `toRowIndex` past the
    /// end stops at the last row.
    /// </summary>
    public Range<int>[] GetVisualRowRanges(int fromRowIndex, int toRowIndex)
    {
        var result = new List<Range<int>>();

        var current = GetRowByIndex(fromRowIndex);
        var currentVisualRow = current.VisualRowNumber;
        var currentMin = current.RowIndex;
        var currentMax = current.RowIndex;

        while (current != null && current.RowIndex <= toRowIndex)
        {
            if (current.VisualRowNumber == currentVisualRow)
            {
                currentMax = current.RowIndex;
            }
            else
            {
                // add current range, found new one
                result.Add(new Range<int>(currentMin, currentMax));

                currentVisualRow = current.VisualRowNumber;
                currentMax = current.RowIndex;
                currentMin = current.RowIndex;
            }

            // `GetNextRow` yields null after the last row, which ends the loop.
            current = GetNextRow(current);
        }

        // add remaining range
        result.Add(new Range<int>(currentMin, currentMax));

        return result.ToArray();
    }

    /// <summary>
    /// Returns zero-based inclusive row ranges for one kind of control data. The row filters
    /// compare one-based `RowNumber` against `fromRow + 1` and `toRow + 1`, so they select the
    /// zero-based indices `fromRow`..`toRow`. Row-range marks and cycles are tracked per key; every
    /// other kind is split into runs of equal values. Values marked auto never produce a range.
    /// </summary>
    public IReadOnlyList<ControlDataRange> GetControlDataRanges(ControlDataKind kind, int fromRow, int toRow)
    {
        var result = new List<ControlDataRange>();

        // In the keyed branch, `rowNumber` is the zero-based index of the current row. It advances
        // once per filtered row, which assumes the filtered rows are contiguous in the list.
        var rowNumber = fromRow;
        if (kind == ControlDataKind.RowRangeMarks || kind == ControlDataKind.Cycles)
        {
            foreach (var row in Rows.Where(entry => (entry.RowNumber >= fromRow + 1) && (entry.RowNumber <= toRow + 1)))
            {
                // Auto rows contribute no keys, so they break any run: the next row's `rowNumber`
                // no longer follows the open range's `ToRow`.
                if (!row.GetOrDefault<IControlDataBase>(kind).IsAuto)
                {
                    foreach (var key in kind == ControlDataKind.RowRangeMarks ? row.GetOrDefault<IControlDataRowRangeMarks>(ControlDataKind.RowRangeMarks).Keys
                        : row.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).Keys)
                    {
                        var foundRange = false;
                        foreach (var range in result)
                        {
                            // A range is extended only when it has the same `key.Key` and ended on
                            // the previous row. Example: a key present at rows 2 and 3, absent at
                            // 4 and present at 5 gives [2,3] and [5,5]. `ToRow` is changed in
                            // place, which persists because `ControlDataRange` is a class (a
                            // member of a struct foreach variable cannot be assigned).
                            if ((range.Key.Key == key.Key) && ((range.ToRow + 1) == rowNumber))
                            {
                                range.ToRow = rowNumber;
                                foundRange = true;
                                break;
                            }
                        }
                        if (!foundRange)
                        {
                            var currentRange = new ControlDataRange
                            {
                                Obj = null,
                                Key = key,
                                FromRow = rowNumber,
                                ToRow = rowNumber
                            };

                            result.Add(currentRange);
                        }
                    }
                }
                ++rowNumber;
            }
        }
        else
        {
            // For all other kinds, runs of values that compare equal via `Equals` start at
            // `fromRow`. If `fromRow` names no row, the result is an empty list.
            var currentFrom = fromRow;
            var firstRowData = GetRowByIndex(fromRow)?.GetOrDefault(kind);
            if (firstRowData != null)
            {
                foreach (var row in Rows.Where(entry => (entry.RowNumber >= fromRow + 1) && (entry.RowNumber <= toRow + 1)))
                {
                    // The first filtered row is `fromRow` itself, so it compares equal to
                    // `firstRowData` and closes nothing.
                    if (!row.GetOrDefault(kind).Equals(firstRowData))
                    {
                        if (!firstRowData.IsAuto)
                        {
                            // The run ends on the row before the change: `RowNumber - 2` turns the
                            // changed row's one-based number into the previous zero-based index.
                            // Example: values a,a,b at indices 0..2 close [0,1] with `Obj` a.
                            var currentRange = new ControlDataRange
                            {
                                Key = Key16.Empty,
                                Obj = firstRowData,
                                FromRow = currentFrom,
                                ToRow = row.RowNumber - 2
                            };

                            result.Add(currentRange);
                        }

                        // The next run starts at the changed row's zero-based index.
                        currentFrom = row.RowNumber - 1;
                        firstRowData = row.GetOrDefault(kind);
                    }
                }

                // The last run is closed at `toRow`. Continuing the example: if b is auto, only
                // [0,1] is returned.
                if (!firstRowData.IsAuto)
                {
                    var currentRange = new ControlDataRange
                    {
                        Key = Key16.Empty,
                        Obj = firstRowData,
                        FromRow = currentFrom,
                        ToRow = toRow
                    };

                    result.Add(currentRange);
                }
            }
        }
        return result;
    }

    public bool HasAnyRasterFormData()
    {
        foreach (var row in rows)
        {
            // Transparency
            if (!row.IsDefault(NeedleDataKind.Transparency) && false /* row.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).Occurrences.Contains(NeedleTransparency.Rastered): other version, no such member here */)
            {
                //rastered
                return true;
            }
            // SlackThreadCount
            if (!true /* row.IsDefaultWithBufferCheck(NeedleDataKind.SlackThreadCount): other version, no such member here */)
            {
                return true;
            }
            // LoopThreadNumber         
            if (!true /* row.IsDefaultWithBufferCheck(NeedleDataKind.LoopThreadNumber): other version, no such member here */)
            {
                return true;
            }

            // NeedleProperties.IsMbxCircular, IsContinous, IsCollectionPosition                
            if (!row.IsDefault(NeedleDataKind.FormFlags))
            {
                if (row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).Occurrences.Any(flags => false /* flags.IncludesBit(FormFlags.Circular): other version, no such member here */ ||
                                                                                     false /* flags.IncludesBit(FormFlags.Continuous): other version, no such member here */ ||
                                                                                     false /* flags.IncludesBit(FormFlags.CollectionPositionForced): other version, no such member here */))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Collects the distinct colour keys from the front and rear colour needle data of all rows. A
    /// row whose front or rear data is default is not scanned; instead, both default front and rear
    /// values are added once at the end. The HashSet removes duplicates, and the returned order is
    /// not sorted.
    /// </summary>
    public IReadOnlyList<Key16> GetColors()
    {
        var result = new HashSet<Key16>();

        var hasDefaultValue = false;

        foreach (var row in rows)
        {
            if (!row.IsDefault(NeedleDataKind.ColorIndexFront))
            {
                foreach (var item in row.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront).Occurrences)
                {
                    result.Add(item);
                }
            }
            else
            {
                hasDefaultValue = true;
            }

            if (!row.IsDefault(NeedleDataKind.ColorIndexRear))
            {
                foreach (var item in row.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexRear).Occurrences)
                {
                    result.Add(item);
                }
            }
            else
            {
                hasDefaultValue = true;
            }
        }

        if (hasDefaultValue)
        {
            result.Add(defaultNeedleData.DefaultColorIndexFrontValue);
            result.Add(defaultNeedleData.DefaultColorIndexRearValue);
        }

        return result.ToList();
    }
    #endregion

    #region StateDataBase Members

    /// <summary>
    /// The event argument carries the enum member's name as a string.
    /// </summary>
    protected virtual void FireChangedEvent(StateDataBaseProperties property)
    {
        propertyChangedEvent.FireEvent(this, new EventArgs<string>(property.ToString()));
    }

    public bool IsDesignRow(IRowData row)
    {
        return row.IsDesignRow;
    }

    public bool IsTechnicalRow(IRowData row)
    {
        return row.IsTechnicalRow;
    }

    /// <summary>
    /// The filter runs over an array snapshot of the current rows.
    /// </summary>
    public IRowData[] GetFilteredData(FilterCollection<IRowData> filtercollection)
    {
        return filtercollection.FilteredItems(rows.Cast<IRowData>().ToArray());
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Sets every used needle-data kind whose buffer holds only default values to null, row by row.
    /// </summary>
    public virtual void OptimizeMemoryOfNeedleData()
    {
        foreach (var row in rows)
        {
            // no need to keep workarray that is not used
            foreach (var needleDataKind in row.UsedNeedleData)
            {
                if (row.IsDefaultWithBufferCheck(needleDataKind))
                {
                    row.Set(needleDataKind, null);
                }
            }
        }
    }

    #endregion

    #region IDataContractRef Members

    /// <summary>
    /// Undo applies the task's `OldValue`; any other process type applies `NewValue`. Only
    /// `Watermark` is handled; any other `StateDataBaseProperties` member throws, and properties of
    /// other enum types are ignored.
    /// </summary>
    public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        var property = dataTaskRef.Property;
        if (property is StateDataBaseProperties)
        {
            var prop = (StateDataBaseProperties)property;

            switch (prop)
            {
                case StateDataBaseProperties.Watermark:
                    Watermark = processType switch
                    {
                        ProcessType.Undo => ((IDataTaskRef<ulong>)dataTaskRef).OldValue,
                        _ => ((IDataTaskRef<ulong>)dataTaskRef).NewValue,
                    };
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Notifies the transaction manager to insert a task when a transaction is active.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="oldValue"></param>
    /// <param name="newValue"></param>
    /// <param name="property"></param>
    protected virtual void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
        // Nothing is recorded when there is no transaction manager instance.
        TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
    }

    #endregion
    #region IRowContainer Members

    /// <summary>
    /// Both properties expose the same list: the interface one typed as `IRowData`, the internal
    /// one as `RowData`.
    /// </summary>
    IReadOnlyList<IRowData> IStateDataBase.Rows => rows;

    internal IReadOnlyList<RowData> Rows => rows;

    #endregion

    #region Public Methods

    /// <summary>
    /// Returns the number of visual rows.
    /// </summary>
    public int GetNrOfVisualRows()
    {
        // Counts changes of `VisualRowNumber` while walking the rows in order; the `int.MaxValue`
        // start makes the first row count. Example: 1,1,2,2,3 gives 3. An empty list gives 0, and
        // a visual number that reappears after a different one is counted again.
        int result = 0;
        int currentVisualRow = int.MaxValue;
        foreach (var row in rows)
        {
            if (row.VisualRowNumber != currentVisualRow)
            {
                currentVisualRow = row.VisualRowNumber;
                ++result;
            }
        }
        return result;
    }
    #endregion

    #region IRowIterating Members


    /// <summary>
    /// `FirstRow` and `LastRow` need at least one row: indexing or `Last` throws on an empty list.
    /// </summary>
    IRowData IStateDataBase.FirstRow => rows[0];

    internal RowData FirstRow => rows[0];

    IRowData IStateDataBase.LastRow => rows.Last();

    internal RowData LastRow => rows.Last();

    #endregion

    #region IRowResolving Members

    /// <summary>
    /// A missing column or row yields 0 for that id instead of an exception.
    /// </summary>
    public Position<uint> GetPositionIdsAtIndex(int needleIndex, int rowIndex)
    {
        var column = GetColumnByIndex(needleIndex);
        var columnId = column?.ColumnId ?? 0u;
        var rowId = GetRowByIndex(rowIndex)?.RowId ?? 0u;
        return new Position<uint>(columnId, rowId);
    }

    /// <summary>
    /// Returns the RowData item at a specified index
    /// </summary>
    /// <param name="index">Index of item, starts with 0 for the first item.</param>
    IRowData IStateDataBase.GetRowByIndex(int index)
    {
        // Returns null, not an exception, when there is no list or the index is out of range.
        if (rows == null || index < 0 || index >= rows.Count)
        {
            return null;
        }

        return rows[index];
    }

    internal RowData GetRowByIndex(int index)
    {
        if (rows == null || index < 0 || index >= rows.Count)
        {
            return null;
        }

        return rows[index];
    }

    [CanBeNull]
    public IRowData GetRowByUid(uint key)
    {
        // Returns null for an id not in the dictionary.
        if (rowsById == null || !rowsById.ContainsKey(key))
        {
            return null;
        }

        return rowsById[key];
    }

    /// <summary>
    /// Bounds are inclusive and the sequence is lazy, so a bad index throws only when enumeration
    /// reaches it.
    /// </summary>
    public IEnumerable<IRowData> GetRowRange(int firstIndex, int lastIndex)
    {
        for (var i = firstIndex; i <= lastIndex; i++)
        {
            yield return rows[i];
        }
    }

    /// <summary>
    /// Ids are resolved at call time through the dictionary indexer, so an unknown id throws
    /// `KeyNotFoundException` immediately, unlike the lazy index overload.
    /// </summary>
    public IEnumerable<IRowData> GetRowRange(uint firstKey, uint lastKey)
    {
        var firstIndex = (ushort)rowsById[firstKey].RowIndex;
        var lastIndex = (ushort)rowsById[lastKey].RowIndex;
        return GetRowRange(firstIndex, lastIndex);
    }

    /// <summary>
    /// Scans the whole list and yields, in row order, every row with that visual number, even rows
    /// that are not adjacent.
    /// </summary>
    public IEnumerable<IRowData> GetRowsOfVisualRow(int rowNo)
    {
        for (var i = 0; i < rows.Count; i++)
        {
            if (rows[i].VisualRowNumber == rowNo)
            {
                yield return rows[i];
            }
        }
    }
    /// <summary>
    /// `RowNumber` is one-based and so equals the index of the following row; the last row yields
    /// null.
    /// </summary>
    IRowData IStateDataBase.GetNextRow(IRowData row)
    {
        return GetRowByIndex(row.RowNumber);
    }

    internal RowData GetNextRow(RowData row)
    {
        return GetRowByIndex(row.RowNumber);
    }

    /// <summary>
    /// Scans forward from the following row (index `RowNumber`) and returns the first row matching
    /// the predicate, or null.
    /// </summary>
    public IRowData GetNextRow(IRowData row, Func<IRowData, bool> predicate)
    {
        for (var i = row.RowNumber; i < rows.Count; i++)
        {
            var tmp = rows[i];
            if (predicate(tmp))
            {
                return tmp;
            }
        }
        return null;
    }

    /// <summary>
    /// The first row has index 0, so its previous index is -1 and the result is null.
    /// </summary>
    IRowData IStateDataBase.GetPreviousRow(IRowData row)
    {
        return GetRowByIndex(row.RowIndex - 1);
    }

    internal RowData GetPreviousRow(RowData row)
    {
        return GetRowByIndex(row.RowIndex - 1);
    }

    public IRowData GetPreviousRow(IRowData row, Func<IRowData, bool> predicate)
    {
        // Starts just before the given row, clamped to the last index, so a row positioned beyond
        // the list scans the whole list backwards.
        for (var i = Math.Min(row.RowIndex - 1, rows.Count - 1); i >= 0; i--)
        {
            var tmp = rows[i];
            if (predicate(tmp))
            {
                return tmp;
            }
        }
        return null;
    }

    /// <summary>
    /// Group rows.
    /// </summary>
    /// <param name="startIndex">First inclusive index.</param>
    /// <param name="endIndex">Last inclusive index.</param>
    public void GroupRows(int startIndex, int endIndex)
    {
        // Out-of-range indices are ignored silently and nothing is renumbered.
        if (startIndex < 0 || startIndex >= NrOfRows || endIndex < 0 || endIndex >= NrOfRows)
        {
            return;
        }

        // The grouped rows get visual number 1 when they start the list; otherwise they get the
        // preceding row's visual number plus one.
        var curRowNo = ushort.MinValue + 1;
        int prevRowNo = ushort.MaxValue;

        if (startIndex > 0)
        {
            curRowNo = GetRowByIndex(startIndex - 1).VisualRowNumber + 1;
        }

        for (int i = startIndex; i <= endIndex; i++)
        {
            GetRowByIndex(i).VisualRowNumber = curRowNo;
        }

        // Renumbers the rows after the group. The `ushort.MaxValue` start of `prevRowNo` makes the
        // first following row open a new visual row, and adjacent rows that shared a number keep
        // sharing one. Example: visual numbers 1,2,3,4 with indices 1..2 grouped become 1,2,2,3.
        for (int i = endIndex + 1; i < NrOfRows; i++)
        {
            var row = GetRowByIndex(i);
            if (prevRowNo != row.VisualRowNumber)
            {
                prevRowNo = row.VisualRowNumber;
                curRowNo++;
            }
            row.VisualRowNumber = curRowNo;
        }
    }

    /// <summary>
    /// First raises `nextRowId` above every existing id so that freshly generated ids cannot
    /// collide. Then it keeps the first row with each id and gives each later duplicate a new id,
    /// and finally rebuilds `rowsById`, which cannot hit a duplicate key now. Example: ids 5,7,7
    /// with `nextRowId` 3 set `nextRowId` to 8; the third row gets 8 and `nextRowId` becomes 9.
    /// </summary>
    public void CorrectDoubleRowUids()
    {
        var usedIds = new HashSet<uint>();

        uint greatestUid = 0;
        foreach (var row in rows)
        {
            greatestUid = Math.Max(greatestUid, row.RowId);
        }

        if (greatestUid >= nextRowId)
        {
            // Increment nextRowId so that it isn't generated twice
            greatestUid++;
            nextRowId = greatestUid;
        }

        // iterate over all other rows
        for (var curRowIdx = 0; curRowIdx < NrOfRows; curRowIdx++)
        {
            var curRow = GetRowByIndex(curRowIdx);

            var curRowId = curRow.RowId;
            if (!usedIds.Contains(curRowId))
            {
                // row index is not used yet -> 
                // add it to the set
                usedIds.Add(curRowId);
            }
            else
            {
                // generate a new, unique row id and assure that 
                // the row number is also updated
                var newRowUid = GetNextUniqueRowId();
                curRow.RowId = newRowUid;
                _ = curRow.RowNumber;
            }
        }

        rowsById = rows.ToDictionary(row => row.RowId);
    }

    /// <summary>
    /// True when the generator could hand out an id that a row already uses.
    /// </summary>
    public bool IsNextUniqueIdInvalid()
    {
        return rows.Any(x => x.RowId >= nextRowId);
    }

    #endregion

    #region Internal Methods
    /// <summary>
    /// A negative index throws. An index past the end is reached by padding with unattached rows,
    /// which are not entered into `rowsById`. The stored row is a fresh unattached row filled by
    /// `CopyTo`, not the passed object, and the dictionary entry uses the passed row's id.
    /// </summary>
    internal void SetRowByIndex(int index, IRowData row)
    {
        if (rows == null || index < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(index));
        }

        var tmpRows = rows.ToList();

        // fill list with placeholders and override existing entries
        while (index >= tmpRows.Count)
        {
            var newRowToAdd = CreateUnattachedRow();
            tmpRows.Add(newRowToAdd);
        }

        var rowToAdd = CreateUnattachedRow();
        row.CopyTo(rowToAdd, false);
        tmpRows[index] = rowToAdd;

        // update rowsbyid-dictionnary with new row
        rowsById[row.RowId] = tmpRows[index];

        // set rows as the last step -> because then the prototype rows and the rowsbyid-dictionary are already up to date
        rows = tmpRows;
    }
    #endregion

    #region Protected Methods

    /// <summary>
    /// Returns the current counter value, then advances it, so consecutive calls give consecutive
    /// ids.
    /// </summary>
    protected uint GetNextUniqueRowId()
    {
        var result = nextRowId;
        nextRowId++;

        return result;
    }

    /// <summary>
    /// Returns null for a row index out of range, a row without key data, a zero key at the column,
    /// or a key with no regionized module. Otherwise the origin is the cell minus its stored
    /// offsets, and the size is the module's needle count and design row count. Example: column 10
    /// with offset X 3 and 5 needles gives X 7 and RightX 12; row 4 with offset Y 1 and 2 design
    /// rows gives Y 3 and BottomY 5. `columnIndex` must lie within the row's buffers.
    /// </summary>
    public (int X, int Y, int RightX, int BottomY)? GetModuleBoundingRect(int columnIndex, int rowIndex)
    {
        if (rowIndex < 0 || rowIndex >= rows.Count)
        {
            return null;
        }
        var row = rows[rowIndex];
        if (!row.UsedNeedleData.Contains(NeedleDataKind.KeKey))
        {
            return null;
        }
        row.GetOrDefault<NeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out var buffer);
        if (buffer[columnIndex].Key == 0)
        {
            return null;
        }
        var module = FindModulesDataPresenter().GetRegionizedModule(buffer[columnIndex]);
        if (module==null)
        {
            return null;
        }
        row.GetOrDefault<NeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).TryGetInternalBuffer(out var offsetXArr);
        row.GetOrDefault<NeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).TryGetInternalBuffer(out var offsetYArr);
        var n = columnIndex - offsetXArr[columnIndex];
        var p = rowIndex - offsetYArr[columnIndex];
        return (n, p, n + module.StateData.NrOfNeedles, p + module.StateData.NrOfDesignRows);
    }

    /// <summary>
    /// Initializes the internal row dictionary and sets the next row and column ids.
    /// </summary>
    protected bool UpdateIdDictionaries()
    {
        // update uid dictionary
        try
        {
            // `ToDictionary` throws on a duplicate `RowId`, which sends control to the renumbering
            // in the catch block.
            rowsById = rows.ToDictionary(row => row.RowId);

            var kind = StateKind;
        }
        catch (Exception)
        {
            // reorder UIDs
            nextRowId = 0;
            // Renumbers all rows in list order: ids from 0 and `RowNumber` from 1.
            ushort rowNumber = 1;
            foreach (var row in rows)
            {
                row.RowId = nextRowId++;
                row.RowNumber = rowNumber++;
            }
            // After renumbering, the ids are 0..n-1, so this build cannot fail. The statements
            // after the try set `nextRowId` and `nextColumnId` to the largest id plus one, which
            // needs at least one row and one column because `Max` throws on an empty sequence.
            rowsById = rows.ToDictionary(row => row.RowId);
        }

        // update nextRowUid
        nextRowId = rows.Select(row => row.RowId).Max() + 1;

        // update nextColumnUid
        nextColumnId = columns.Select(col => col.ColumnId).Max() + 1;

        // Every path that returns gives true.
        return true;
    }
    #endregion
}
