/*
 * Holds a rectangular grid of diamond cells for one parent diamond, stored as a list of rows, and
 * keeps it consistent while rows and columns are added, inserted, removed or resized. Every
 * structural change goes through the add/insert/remove methods, which keep each cell's Changed
 * subscription in step, record a transaction task and raise CollectionChanged. Process replays
 * those recorded tasks for undo and redo by putting back or taking out the very same cell objects.
 * Save writes the size followed by every cell in row-major order, and Load resizes the grid first
 * and then fills it in that same order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Diamond;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.KnittingElements
{
    internal class SingleDiamondDataList : ISingleDiamondDataList, IDataContractRef, IDataContract
    {
        public string Info { get; set; }

        /// <summary>
        /// Backing store for CollectionChanged; all structural notifications reach subscribers
        /// through FireCollectionChangedEvent.
        /// </summary>
        private readonly WeakEvent collectionChangedEvent = new WeakEvent();

        /// <summary>
        /// Outer list is rows, inner lists are the cells of one row, and every row has the same
        /// length because columns are always inserted into or removed from every row together.
        /// Width is read from row 0. This list is also the lock object for all access, and since C#
        /// locks are re-entrant, public methods may call each other while holding it.
        /// </summary>
        private readonly List<List<ISingleDiamondData>> singleDiamondDataList = new List<List<ISingleDiamondData>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleDiamondDataList"/> class from being part of the specified <see cref="IDiamondData"/>.
        /// </summary>
        /// <param name="parentDiamondData"> The parent diamond data. </param>
        public SingleDiamondDataList([NotNull] IDiamondData parentDiamondData)
        {
            // Kept so that cell changes can be forwarded to the parent in
            // OnSingleDiamondDataChanged.
            DiamondData = parentDiamondData;
        }

        [NotNull]
        internal IDiamondData DiamondData { get; }

        public event EventHandler<EventArgs<SingleDiamondDataListChangeType, IReadOnlyList<ISingleDiamondData>?>> CollectionChanged
        {
            add => collectionChangedEvent.Add(value);
            remove => collectionChangedEvent.Remove(value);
        }

        IDiamondData ISingleDiamondDataList.DiamondData => DiamondData;

        IReadOnlyList<ISingleDiamondData> ISingleDiamondDataList.SingleDiamondDatas
        {
            get
            {
                lock (singleDiamondDataList)
                {
                    // Flattens the grid row by row into a new list under the lock, so callers get
                    // a snapshot that later edits do not change; each call builds a fresh list.
                    return singleDiamondDataList.SelectMany(list => list).ToList();
                }
            }
        }
        /// <summary>
        /// Grids are equal when their sizes match and their flattened cells compare equal pairwise
        /// in row-major order; a cell of this grid that is not a SingleDiamondData makes the result
        /// false.
        /// </summary>
        public bool AreValuesEqual(ISingleDiamondDataList other)
        {
            ISingleDiamondDataList thisList = this;
            if (thisList.GetSize() != other.GetSize())
            {
                return false;
            }

            for (int i = 0; i < thisList.SingleDiamondDatas.Count; i++)
            {
                if (thisList.SingleDiamondDatas[i] is not SingleDiamondData sd ||
                    !sd.AreValueEqual(other.SingleDiamondDatas[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Removes row 0 until no rows are left, so each row raises its own RemovedRow event and
        /// records its own transaction task, and each cell is unsubscribed.
        /// </summary>
        public void Clear()
        {
            lock (singleDiamondDataList)
            {
                while (singleDiamondDataList.Any())
                {
                    RemoveRow(0);
                }
            }
        }

        /// <summary>
        /// Resizes the target first so that every row and cell index used below exists there, then
        /// copies cell values one by one in row-major order into the target's own cell objects.
        /// </summary>
        public void CopyTo(ISingleDiamondDataList target)
        {
            var thisSize = GetSize();
            target.SetSize(thisSize.Width, thisSize.Height);

            for (int iRow = 0; iRow < this.singleDiamondDataList.Count; iRow++)
            {
                var thisRow = this.GetItemsByRowIndex(iRow);
                var targetRow = target.GetItemsByRowIndex(iRow);

                for (int iCol = 0; iCol < thisRow.Count; iCol++)
                {
                    thisRow[iCol].CopyTo(targetRow[iCol]);
                }
            }
        }

        /// <summary>
        /// Inserting at the current width appends the new column on the right.
        /// </summary>
        public IReadOnlyList<ISingleDiamondData> CreateAndAddColumn()
        {
            lock (singleDiamondDataList)
            {
                return CreateAndInsertColumn(GetSize().Width);
            }
        }

        /// <summary>
        /// Inserting at the current height appends the new row at the bottom.
        /// </summary>
        public IReadOnlyList<ISingleDiamondData> CreateAndAddRow()
        {
            lock (singleDiamondDataList)
            {
                return CreateAndInsertRow(GetSize().Height);
            }
        }

        /// <summary>
        /// Adds one new cell to every existing row at columnIndex and returns them in row order,
        /// which is the order InsertColumn expects when it replays the column. With no rows, no
        /// cells are created and an empty list is returned, but the task and event are still
        /// issued.
        /// </summary>
        public IReadOnlyList<ISingleDiamondData> CreateAndInsertColumn(int columnIndex)
        {
            var addList = new List<ISingleDiamondData>();

            lock (singleDiamondDataList)
            {
                foreach (List<ISingleDiamondData> rowList in singleDiamondDataList)
                {
                    SingleDiamondData singleDiamondData = new SingleDiamondData(this);
                    addList.Add(singleDiamondData);

                    // do a manual event subscription
                    singleDiamondData.Changed += OnSingleDiamondDataChanged;

                    rowList.Insert(columnIndex, singleDiamondData);
                }
            }

            // The old value (-1, null) marks that nothing was there before; the new value keeps
            // the index and the created cells so that a redo can reinsert the same objects.
            this.AddTransactionTask((-1, null!), (columnIndex, addList), SingleDiamondDataListChangeType.InsertedColumn);

            FireCollectionChangedEvent(SingleDiamondDataListChangeType.InsertedColumn, addList);

            return addList;
        }

        /// <summary>
        /// Builds a new row as wide as row 0 and inserts it at rowIndex. On an empty grid the row
        /// has no cells, so the size becomes width 0, height 1, and later column additions give
        /// that row its cells.
        /// </summary>
        public IReadOnlyList<ISingleDiamondData> CreateAndInsertRow(int rowIndex)
        {
            var addList = new List<ISingleDiamondData>();

            lock (singleDiamondDataList)
            {
                // create the new row
                var row = new List<ISingleDiamondData>();

                // loop over the width of this matrix
                if (singleDiamondDataList.Count > 0)
                {
                    for (int iCol = 0; iCol < singleDiamondDataList[0].Count; iCol++)
                    {
                        var singleDiamondData = new SingleDiamondData(this);
                        addList.Add(singleDiamondData);

                        // do a manual event subscription
                        singleDiamondData.Changed += OnSingleDiamondDataChanged;

                        row.Add(singleDiamondData);
                    }
                }

                // insert the row
                singleDiamondDataList.Insert(rowIndex, row);
            }

            // Records the inserted row for undo and redo; the stored list is the very List placed
            // in the grid.
            this.AddTransactionTask((-1, null!), (rowIndex, addList), SingleDiamondDataListChangeType.InsertedRow);

            FireCollectionChangedEvent(SingleDiamondDataListChangeType.InsertedRow, addList);

            return addList;
        }

        /// <summary>
        /// Extends the SingleDiamondData array to at least the specified size to make sure no data is clipped.
        /// </summary>
        /// <param name="minWidth"> The minimum width. </param>
        /// <param name="minHeight"> The minimum height. </param>
        public void CheckForSize(int minWidth, int minHeight)
        {
            lock (singleDiamondDataList)
            {
                var currSize = GetSize();
                var currHeight = currSize.Height;
                var currWidth = currSize.Width;
                var newHeight = minHeight - currHeight;

                if (newHeight > 0)
                {
                    for (int i = 0; i < newHeight; i++)
                    {
                        CreateAndAddRow();
                    }
                }

                if (currWidth < minWidth)
                {
                    var newWidth = minWidth - currWidth;

                    if (newWidth > 0)
                    {
                        for (int i = 0; i < newWidth; i++)
                        {
                            CreateAndAddColumn();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raises IoStatus.IsLoadingOrCloningActive only around creating the cell and lowers it
        /// again before returning. The cell is not placed in the grid or subscribed.
        /// </summary>
        ISingleDiamondData ISingleDiamondDataList.CreateSingleDiamondData()
        {
            IoStatus.IsLoadingOrCloningActive = true;
            var singleDiamondData = CreateSingleDiamondData();
            IoStatus.IsLoadingOrCloningActive = false;
            return singleDiamondData;
        }

        /// <summary>
        /// Searches row by row with reference comparison and returns the first match as (column,
        /// row), or (-1, -1) when the cell is not in the grid.
        /// </summary>
        public Position<int> FindSingleDiamond(ISingleDiamondData singleDiamondData)
        {
            lock (singleDiamondDataList)
            {
                for (int row = 0; row < singleDiamondDataList.Count; row++)
                {
                    var values = singleDiamondDataList[row];
                    for (int col = 0; col < values.Count; col++)
                    {
                        if (values[col] == singleDiamondData)
                        {
                            return new Position<int>(col, row);
                        }
                    }
                }
            }

            return new Position<int>(-1, -1);
        }

        /// <summary>
        /// Width comes from row 0, which holds because all rows have equal length; a grid with no
        /// rows returns Dimension&lt;int&gt;.Empty.
        /// </summary>
        public Dimension<int> GetSize()
        {
            lock (singleDiamondDataList)
            {
                var height = singleDiamondDataList.Count;
                if (height > 0)
                {
                    return new Dimension<int>(singleDiamondDataList[0].Count, height);
                }
                else
                {
                    return Dimension<int>.Empty;
                }
            }
        }

        /// <summary>
        /// Returns the live row list itself, so later edits to the grid show through it; an index
        /// out of range throws from the List indexer.
        /// </summary>
        public IReadOnlyList<ISingleDiamondData> GetItemsByRowIndex(int rowIndex)
        {
            lock (singleDiamondDataList)
            {
                return singleDiamondDataList[rowIndex];
            }
        }

        /// <summary>
        /// Builds a new list holding the cell at columnIndex from each row, top to bottom.
        /// </summary>
        public IReadOnlyList<ISingleDiamondData> GetItemsByColumnIndex(int columnIndex)
        {
            lock (singleDiamondDataList)
            {
                List<ISingleDiamondData> result = new List<ISingleDiamondData>();
                foreach (List<ISingleDiamondData> row in singleDiamondDataList)
                {
                    result.Add(row[columnIndex]);
                }
                return result;
            }
        }

        /// <summary>
        /// Unlike the row and column getters, this one checks bounds and returns null for any
        /// position outside the grid.
        /// </summary>
        public ISingleDiamondData? GetSingleDiamond(int iColumn, int iRow)
        {
            lock (singleDiamondDataList)
            {
                if (iRow >= 0 && iRow < singleDiamondDataList.Count)
                {
                    var row = singleDiamondDataList[iRow];

                    if (iColumn >= 0 && iColumn < row.Count)
                    {
                        return row[iColumn];
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Adjusts height before width, adding or removing only at the bottom and right edge, so
        /// cells that survive keep their positions. Each step goes through the public add/remove
        /// methods, so every single row or column change records its own task and fires its own
        /// event. Example: an empty grid set to (3, 2) first gets two empty rows, then three
        /// columns, each adding one cell to both rows.
        /// </summary>
        public void SetSize(int newWidth, int newHeight)
        {
            lock (singleDiamondDataList)
            {
                // insert rows from the bottom until the required height is achieved
                while (newHeight > GetSize().Height)
                {
                    this.CreateAndAddRow();
                }

                // remove rows from the bottom until the required height is achieved
                while (newHeight < GetSize().Height)
                {
                    this.RemoveRow(GetSize().Height - 1);
                }

                // insert columns from the right until the required width is achieved
                while (newWidth > GetSize().Width)
                {
                    this.CreateAndAddColumn();
                }

                // remove columns from the right until the required width is achieved
                while (newWidth < GetSize().Width)
                {
                    this.RemoveColumn(GetSize().Width - 1);
                }
            }
        }

        /// <summary>
        /// Collects the column's cells before removing them, so they can be unsubscribed, returned
        /// and kept in the transaction for an undo that puts back the same objects.
        /// </summary>
        public IReadOnlyList<ISingleDiamondData> RemoveColumn(int columnIndex)
        {
            lock (singleDiamondDataList)
            {
                var itemsByColumnIndex = GetItemsByColumnIndex(columnIndex);
                foreach (ISingleDiamondData singleDiamondData in itemsByColumnIndex)
                {
                    // do a manual event subscription removal (coming from SingleDiamondData)
                    ((SingleDiamondData)singleDiamondData).Changed -= OnSingleDiamondDataChanged;
                }

                foreach (var rowList in singleDiamondDataList)
                {
                    rowList.RemoveAt(columnIndex);
                }

                // The old value holds the index and the removed cells, and the new value (-1,
                // null) marks that nothing is left.
                this.AddTransactionTask((columnIndex, itemsByColumnIndex), (-1, null!), SingleDiamondDataListChangeType.RemovedColumn);

                FireCollectionChangedEvent(SingleDiamondDataListChangeType.RemovedColumn, itemsByColumnIndex);

                return itemsByColumnIndex;
            }
        }

        /// <summary>
        /// The removed row List itself is returned and stored in the transaction, and InsertRow
        /// later puts that same list back.
        /// </summary>
        public IReadOnlyList<ISingleDiamondData> RemoveRow(int rowIndex)
        {
            lock (singleDiamondDataList)
            {
                var rowValues = singleDiamondDataList[rowIndex];
                foreach (ISingleDiamondData singleDiamondData in rowValues)
                {
                    // do a manual event subscription removal (coming from SingleDiamondData)
                    ((SingleDiamondData)singleDiamondData).Changed -= OnSingleDiamondDataChanged;
                }

                // remove the row
                this.singleDiamondDataList.RemoveAt(rowIndex);

                this.AddTransactionTask((rowIndex, rowValues), (-1, null!), SingleDiamondDataListChangeType.RemovedRow);

                FireCollectionChangedEvent(SingleDiamondDataListChangeType.RemovedRow, rowValues);

                return rowValues;
            }
        }

        /// <summary>
        /// Makes a cell bound to this list without placing it in the grid or subscribing to it.
        /// </summary>
        internal SingleDiamondData CreateSingleDiamondData()
        {
            return new SingleDiamondData(this);
        }

        /// <summary>
        /// Replays a column during undo or redo. Item i goes into row i, so newItems must hold one
        /// cell per current row in top-to-bottom order, as produced by CreateAndInsertColumn and
        /// RemoveColumn. No transaction task is recorded here.
        /// </summary>
        private void InsertColumn(int columnIndex, IReadOnlyList<ISingleDiamondData>? newItems)
        {
            var size = GetSize();
            var sizeWidth = size.Width;
            lock (singleDiamondDataList)
            {
                for (int row = 0; row < newItems.Count; row++)
                {
                    // do a manual event subscription
                    ((SingleDiamondData)newItems[row]).Changed += OnSingleDiamondDataChanged;

                    singleDiamondDataList[row].Insert(columnIndex, newItems[row]);
                }

                FireCollectionChangedEvent(SingleDiamondDataListChangeType.InsertedColumn, newItems);
            }
        }

        /// <summary>
        /// Replays a row during undo or redo by re-subscribing its cells and inserting the stored
        /// list at rowIndex. The cast relies on the stored list being a List, which holds for rows
        /// captured by CreateAndInsertRow and RemoveRow. No transaction task is recorded here.
        /// </summary>
        private void InsertRow(int rowIndex, IReadOnlyList<ISingleDiamondData>? newItems)
        {
            var size = GetSize();
            var sizeHeight = size.Height;

            lock (singleDiamondDataList)
            {
                foreach (ISingleDiamondData singleDiamondData in newItems)
                {
                    // do a manual event subscription
                    ((SingleDiamondData)singleDiamondData).Changed += OnSingleDiamondDataChanged;
                }

                singleDiamondDataList.Insert(rowIndex, newItems as List<ISingleDiamondData>);
            }

            FireCollectionChangedEvent(SingleDiamondDataListChangeType.InsertedRow, newItems);
        }

        /// <summary>
        /// Ignores which cell changed and what property changed; it only tells the parent that some
        /// cell of the grid changed.
        /// </summary>
        private void OnSingleDiamondDataChanged(object? sender, EventArgs<SingleDiamondDataProperties> e)
        {
            ((DiamondData)DiamondData).FireSingleDiamondDataChangedEvent();
        }

        private void FireCollectionChangedEvent(SingleDiamondDataListChangeType changeType, IReadOnlyList<ISingleDiamondData>? items)
        {
            collectionChangedEvent.FireEvent(this, new EventArgs<SingleDiamondDataListChangeType, IReadOnlyList<ISingleDiamondData>?>(changeType, items));
        }

        /// <summary>
        /// Replays a recorded change: Undo reverses it and any other processType repeats it. The
        /// tuple types tested here mirror the ones passed to AddTransactionTask for each change
        /// type, so the data of a task is only used when its shape matches. Tasks whose Property is
        /// not a SingleDiamondDataListChangeType are ignored.
        /// </summary>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            if (dataTaskRef.Property is SingleDiamondDataListChangeType elementState)
            {
                switch (elementState)
                {
                    case SingleDiamondDataListChangeType.RemovedRow:
                        if (dataTaskRef is IDataTaskRef<(int rowIndex, List<ISingleDiamondData> removedRowValues)> rso)
                        {
                            _ = rso.OldValue;
                            if (processType == ProcessType.Undo)
                            {
                                // Puts the removed row back at its old index, using the same cell
                                // objects that were taken out.
                                InsertRow(rso.OldValue.rowIndex, rso.OldValue.removedRowValues);
                            }
                            else
                            {
                                RemoveRow(rso.OldValue.rowIndex);
                            }
                        }
                        break;

                    case SingleDiamondDataListChangeType.InsertedRow:
                        if (dataTaskRef is IDataTaskRef<(int rowIndex, List<ISingleDiamondData> insertedRowValues)> rin)
                        {
                            _ = rin.NewValue;
                            if (processType == ProcessType.Undo)
                            {
                                // Undoing an insertion removes the row again; the inserted cells
                                // stay in the task so that a redo can put them back.
                                RemoveRow(rin.NewValue.rowIndex);
                            }
                            else
                            {
                                InsertRow(rin.NewValue.rowIndex, rin.NewValue.insertedRowValues);
                            }
                        }
                        break;

                    case SingleDiamondDataListChangeType.RemovedColumn:
                        if (dataTaskRef is IDataTaskRef<(int columnIndex, IReadOnlyList<ISingleDiamondData> removedColumnValues)> cro)
                        {
                            _ = cro.OldValue;
                            if (processType == ProcessType.Undo)
                            {
                                // Reinserts the removed cells, one per row, at their old column
                                // index.
                                InsertColumn(cro.OldValue.columnIndex, cro.OldValue.removedColumnValues);
                            }
                            else
                            {
                                RemoveColumn(cro.OldValue.columnIndex);
                            }
                        }
                        break;

                    case SingleDiamondDataListChangeType.InsertedColumn:
                        if (dataTaskRef is IDataTaskRef<(int columnIndex, List<ISingleDiamondData> insertedColumnValues)> cni)
                        {
                            _ = cni.NewValue;
                            if (processType == ProcessType.Undo)
                            {
                                RemoveColumn(cni.NewValue.columnIndex);
                            }
                            else
                            {
                                InsertColumn(cni.NewValue.columnIndex, cni.NewValue.insertedColumnValues);
                            }
                        }
                        break;

                    default:
                        // Every known change type is handled above, so any other value of the enum
                        // is rejected.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Nothing is recorded when TransactionManagerAccess.Instance is null.
        /// </summary>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        /// <summary>
        /// A schema version of -1 means this data is not saved and null is returned. Version 1
        /// writes the row count and column count as attributes and then one child per cell in
        /// row-major order, which is the order Load reads them back. Any other version throws.
        /// </summary>
        public YElement? Save(IStorageSchema? schema, YElement targetNode)
        {
            int currentVersion = schema[StorageDataIdentifier.dataset376];

            if (currentVersion != -1)
            {
                if (currentVersion == 1)
                {
                    int rowCount = GetSize().Height;
                    int colCount = GetSize().Width;

                    targetNode.SetAttributeValue("s0", rowCount);
                    targetNode.SetAttributeValue("s1", colCount);

                    foreach (List<ISingleDiamondData> rows in this.singleDiamondDataList)
                    {
                        foreach (ISingleDiamondData entryValue in rows)
                        {
                            targetNode.Add(entryValue.Save(schema, new YElement("s2")));
                        }
                    }

                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", currentVersion);
                    }
                }
                else
                {
                    throw new VersionNotFoundException(GetType().FullName + ": " + currentVersion);
                }
                // The node is returned only when it ended up with attributes; otherwise null is
                // returned.
                return targetNode.HasAttributes ? targetNode : null;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns false when the node has no version or when a cell fails to load. An unsupported
        /// version is reported as an error, but the method still returns true.
        /// </summary>
        public bool Load(YElement node)
        {
            int version = node.VersionAttribute();
            if (version != -1)
            {
                switch (version)
                {
                    case 1:
                    {
                        // Holds the parsed height; it stays 0 if the attribute is absent.
                        int parsedIntAttrib1 = 0;
                        // Holds the parsed width; it stays 0 if the attribute is absent.
                        int parsedIntAttrib2 = 0;

                        // Parse failures are reported as errors and loading goes on, and unknown
                        // attributes produce warnings.
                        for (var attInd = node.AttribIteratorXmlKindFirst(); attInd != XmlKind.Invalid; attInd = node.AttribIteratorXmlKindNext())
                        {
                            switch (attInd)
                            {
                                case XmlKind.Version:
                                    continue;

                                case XmlKind.Height:
                                {
                                    if (!node.AttribIteratorValue(out parsedIntAttrib1))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attInd, FileReport.ErrorType.InvalidValue, false);
                                    }
                                    continue;
                                }

                                case XmlKind.Width:
                                {
                                    if (!node.AttribIteratorValue(out parsedIntAttrib2))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attInd, FileReport.ErrorType.InvalidValue, false);
                                    }
                                    continue;
                                }

                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, attInd, FileReport.WarningType.ValueIgnored);
                                    continue;
                            }
                        }

                        int rowInd = 0;
                        int colInd = 0;

                        // The grid must already have its final size before cells are filled,
                        // because GetSingleDiamond returns null outside the grid.
                        SetSize(parsedIntAttrib2, parsedIntAttrib1);

                        // Cells are filled row-major: with width 2 and height 2, the children go
                        // to (0,0), (1,0), (0,1) and (1,1). Any further SingleValue child is
                        // skipped without a report once the row index reaches the height.
                        for (var eleInd = node.ElementIteratorXmlKindFirst(out var ele); eleInd != XmlKind.Invalid; eleInd = node.ElementIteratorXmlKindNext(ele))
                        {
                            switch (eleInd)
                            {
                                case XmlKind.SingleValue:
                                    if (colInd < parsedIntAttrib2 && rowInd < parsedIntAttrib1)
                                    {
                                        // A failing cell load stops the method at once, and cells
                                        // loaded before it keep their new values.
                                        if (!this.GetSingleDiamond(colInd, rowInd).Load(ele))
                                        {
                                            return false;
                                        }

                                        colInd++;

                                        // After the last column of a row, filling moves on to
                                        // column 0 of the next row.
                                        if (colInd >= parsedIntAttrib2)
                                        {
                                            rowInd++;
                                            colInd = 0;
                                        }
                                    }
                                    break;

                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, ele.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }
                        break;
                    }

                    default:
                        FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                        break;
                }
            }
            else
            {
                // A node without a version attribute is reported as the wrong node and not loaded.
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            }

            return true;
        }

    }
}
