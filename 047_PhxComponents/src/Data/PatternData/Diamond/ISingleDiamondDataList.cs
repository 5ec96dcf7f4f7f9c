/*
 * Declares a collection of single-diamond entries owned by one IDiamondData and addressed by
 * column and row. Its operations add, insert, remove and look up whole rows and columns. Each row
 * or column operation returns the affected entries as a read-only list, and CollectionChanged
 * carries a change type together with such a list.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;

#endregion

#region Using Shortcuts

using Dimension = Phx.Components.Data.Dimension<int>;
using Position = Phx.Components.Data.Position<int>;

#endregion

namespace Phx.Components.Data.PatternData.Diamond;

/// <summary>
/// Four kinds of change, each covering a whole row or column; no value names a change to a single
/// entry.
/// </summary>
public enum SingleDiamondDataListChangeType
{
    RemovedRow,
    InsertedRow,
    RemovedColumn,
    InsertedColumn
}

public interface ISingleDiamondDataList : IDataContractRef
{
    IDiamondData DiamondData { get; }

    IReadOnlyList<ISingleDiamondData> SingleDiamondDatas { get; }


    event EventHandler<EventArgs<SingleDiamondDataListChangeType, IReadOnlyList<ISingleDiamondData>>> CollectionChanged;

    bool AreValuesEqual(ISingleDiamondDataList other);
    void Clear();
    void CopyTo([NotNull] ISingleDiamondDataList target);
    IReadOnlyList<ISingleDiamondData> CreateAndAddColumn();
    IReadOnlyList<ISingleDiamondData> CreateAndAddRow();
    IReadOnlyList<ISingleDiamondData> CreateAndInsertColumn(int columnIndex);
    IReadOnlyList<ISingleDiamondData> CreateAndInsertRow(int rowIndex);
    void CheckForSize(int minWidth, int minHeight);
    ISingleDiamondData CreateSingleDiamondData();
    Position FindSingleDiamond(ISingleDiamondData singleDiamondData);
    IReadOnlyList<ISingleDiamondData> GetItemsByRowIndex(int rowIndex);
    IReadOnlyList<ISingleDiamondData> GetItemsByColumnIndex(int columnIndex);
    /// <summary>
    /// Dimension and Position here are the int forms given by the aliases above.
    /// </summary>
    Dimension GetSize();
    /// <summary>
    /// Takes the column index first and the row index second.
    /// </summary>
    ISingleDiamondData GetSingleDiamond(int iColumn, int iRow);
    IReadOnlyList<ISingleDiamondData> RemoveColumn(int columnIndex);
    IReadOnlyList<ISingleDiamondData> RemoveRow(int rowIndex);
    void SetSize(int newWidth, int newHeight);
}
