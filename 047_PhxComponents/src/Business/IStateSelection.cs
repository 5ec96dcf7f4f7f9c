namespace Phx.Components.Business
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using JetBrains.Annotations;
    using Phx.Components.Data;
    using Phx.Components.Data.Filters;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Infrastructure;
    using Phx.Components.Native;

    /// <summary>
    /// Interface to handle functions for selection.
    ///
    /// Each NeedleData object has a selected value (true/false) - that value determines where selected segments are.
    /// </summary>
    [Guid("39FED507-353E-407C-8DE9-308A7A14E898")]
    public interface IStateSelection
    {
        /// <summary>
        /// Gets the error messages.
        /// </summary>
        IReadOnlyList<EvidenceMessage> ErrorMessages { get; }

        /// <summary>
        /// Check if selection is complete concerning the KW-needlepair.
        /// Therefore if one line of a KW-needlepair is inside the selection, the other line (located in the next row) have to be inside the selection too.
        /// </summary>
        /// <param name="state">State.</param>
        /// <returns>True, if selection can be deleted.</returns>
        bool CheckSelectionForCompleteKwNeedlePairs(IStateDataBase state);

        /// <summary>
        /// Completes the selection adding selections in the neighbour row to fulfil the KW-needlepair conditions
        /// </summary>
        /// <param name="state">The pattern state</param>
        /// <param name="transactionGroupId">Unique transaction group id of the state</param>
        /// <returns>True, if selection was completed</returns>
        bool ExtendColumnSelectionsForKwNeedlePairs(IStateDataBase state, Guid transactionGroupId);

        /// <summary>
        /// Removes the selection in non visible control data.
        /// </summary>
        /// <param name="filteredRows">The filtered rows.</param>
        /// <param name="visibleControlDataKinds">Kinds of the visible control data. Control data not existing in the list, but part of the selection, will be removed.</param>
        void RemoveSelectionInNonVisibleControlData([NotNull] IReadOnlyList<IRowData> filteredRows, [NotNull] IReadOnlyList<RasterImageControlDataKind> visibleControlDataKinds);

        /// <summary>
        /// set all needles in <see cref="IRowData" /> to selected=false.
        /// </summary>
        void ClearSelection([NotNull] IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default, bool keepSearchResult = false);

        /// <summary>
        /// Deletes the selection.
        /// </summary>
        /// <param name="filteredRows">The filtered rows.</param>
        /// <param name="withTransactionHandling">The with transaction handling.</param>
        /// <param name="transactionGroupId">The transaction group identifier.</param>
        /// <param name="direction">The direction.</param>
        void DeleteSelection([NotNull] IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default, Direction direction = Direction.None);

        /// <summary>
        /// De-selects all needles of partly selected modules
        /// </summary>
        /// <param name="filteredRows">The filtered rows.</param>
        /// <param name="withTransactionHandling">The with transaction handling.</param>
        /// <param name="transactionGroupId">The transaction group identifier.</param>
        void DeselectPartlySelectedModules([NotNull] IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default);

        /// <summary>
        /// Converts row selection to column selection
        /// </summary>
        /// <param name="filteredRows">The filtered rows.</param>
        /// <param name="withTransactionHandling">The with transaction handling.</param>
        /// <param name="transactionGroupId">The transaction group identifier.</param>
        /// <returns>True, if selection was changed</returns>
        bool ExtendSelectionToColumnSelection([NotNull] IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default);

        /// <summary>
        /// Converts column selection to row selection
        /// </summary>
        /// <param name="filteredRows">The filtered rows.</param>
        /// <param name="withTransactionHandling">The with transaction handling.</param>
        /// <param name="transactionGroupId">The transaction group identifier.</param>
        /// <returns>True, if selection was changed</returns>
        bool ExtendSelectionToRowSelection([NotNull] IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default);

        /// <summary>
        /// Inserts the selection.
        /// </summary>
        /// <param name="filteredRows">The filtered rows.</param>
        /// <param name="withTransactionHandling">The with transaction handling.</param>
        /// <param name="transactionGroupId">The transaction group identifier.</param>
        /// <param name="mode">The mode.</param>
        /// <param name="direction">The direction.</param>
        /// <param name="count">The count.</param>
        void InsertSelection([NotNull] IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default, InsertMode mode = InsertMode.Empty, Direction direction = Direction.None, int count = 1);

        /// <summary>
        /// Checks if it is possible to insert selection.
        /// </summary>
        /// <param name="filteredRows">The filtered rows.</param>
        /// <param name="mode">The mode.</param>
        /// <param name="count">The count.</param>
        /// <returns>
        /// Tuple with a boolean that says whether this operation is currently allowed and a safe mode (only allow insert, when all rows are not full).
        /// </returns>
        (bool, bool) CheckInsertSelectionForMaxNeedles(IReadOnlyList<IRowData> filteredRows, InsertMode mode, int count);

        /// <summary>
        /// Inserts the selection of kw needle pairs after the selection. The needles, which will be inserted, are the last one (or the first one, respectively) of each selection area.
        /// </summary>
        /// <param name="filteredRows">The filtered rows.</param>
        /// <param name="withTransactionHandling">if set to <c>true</c> [with transaction handling].</param>
        /// <param name="transactionGroupId">The transaction group identifier.</param>
        /// <param name="mode">The mode.</param>
        /// <param name="insertAfter">Flag, if insert after selection.</param>
        /// <param name="considerRacking">Open or closed needle bed with or without racking.</param>
        /// <param name="count">The count.</param>
        /// <param name="isProcessSelectionAsBlock">True = insert after or before selection as a block, i.e. only once. False = individual for each selection segment.</param>
        void InsertKwNeedlePairSelection([NotNull] IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default, InsertMode mode = InsertMode.Empty, bool insertAfter = true, bool considerRacking = false, int count = 1, bool isProcessSelectionAsBlock = true);

        /// <summary>
        /// Inserts the needle selection after the selection. The needles, which will be inserted, are the last one (or the first one, respectively) of each selection area.
        /// </summary>
        /// <param name="filteredRows">The filtered rows.</param>
        /// <param name="withTransactionHandling">if set to <c>true</c> [with transaction handling].</param>
        /// <param name="transactionGroupId">The transaction group identifier.</param>
        /// <param name="mode">The mode.</param>
        /// <param name="insertAfter">Flag, if insert after selection.</param>
        /// <param name="considerRacking">Open or closed needle bed with or without racking.</param>
        /// <param name="count">The count.</param>
        /// <param name="isProcessSelectionAsBlock">True = insert after or before selection as a block, i.e. only once. False = individual for each selection segment.</param>
        /// <returns>
        /// Flag, if any pattern change occurred
        /// </returns>
        bool InsertNeedleSelection([NotNull] IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default, InsertMode mode = InsertMode.Empty, bool insertAfter = true, bool considerRacking = false, int count = 1, bool isProcessSelectionAsBlock = true);

        /// <summary>
        /// Duplicates the needle selection after selection. The needles, which will be inserted, are the last one (or the first one, respectively) of each selection area.
        /// </summary>
        /// <param name="filteredRows">The filtered rows.</param>
        /// <param name="withTransactionHandling">if set to <c>true</c> [with transaction handling].</param>
        /// <param name="transactionGroupId">The transaction group identifier.</param>
        /// <param name="insertAfter">Flag, if insert after selection.</param>
        /// <param name="considerRacking">Open or closed needle bed with or without racking.</param>
        /// <param name="count">Number of copies that should be added</param>
        /// <param name="isProcessSelectionAsBlock">True = insert after or before selection as a block, i.e. only once. False = individual for each selection segment.</param>
        /// <returns>
        /// Flag, if any pattern change occurred
        /// </returns>
        bool DuplicateNeedleSelection([NotNull] IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default, bool insertAfter = true, bool considerRacking = false, int count = 1, bool isProcessSelectionAsBlock = true);

        /// <summary>
        /// Duplicates the KW needle pair selection after selection.
        /// </summary>
        /// <param name="filteredRows">The filtered rows.</param>
        /// <param name="withTransactionHandling">if set to <c>true</c> [with transaction handling].</param>
        /// <param name="transactionGroupId">The transaction group identifier.</param>
        /// <param name="insertAfter">Flag, if insert after selection.</param>
        /// <param name="considerRacking">Open or closed needle bed with or without racking.</param>
        /// <param name="count">Number of copies that should be added.</param>
        /// <param name="isProcessSelectionAsBlock">True = insert after or before selection as a block, i.e. only once. False = individual for each selection segment.</param>
        void DuplicateKwNeedlePairSelection([NotNull] IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default, bool insertAfter = true, bool considerRacking = false, int count = 1, bool isProcessSelectionAsBlock = true);

        /// <summary>
        /// Inserts rows of row selection.
        /// </summary>
        /// <param name="filteredRows">The filtered rows.</param>
        /// <param name="withTransactionHandling">if set to <c>true</c> [with transaction handling].</param>
        /// <param name="transactionGroupId">The transaction group identifier.</param>
        /// <param name="mode">The mode.</param>
        /// <param name="insertAbove">Insert above or below selection.</param>
        /// <param name="count">Number of rows to insert.</param>
        /// <param name="isProcessSelectionAsBlock">True = insert after or before selection as a block, i.e. only once. False = individual for each selection segment.</param>
        /// <param name="doDetermineControlDataToDesignRow">True = Determine control data from surrounding control data.</param>
        void InsertRowSelection([NotNull] IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default, InsertMode mode = InsertMode.Empty, bool insertAbove = true, int count = 1, bool isProcessSelectionAsBlock = true, bool doDetermineControlDataToDesignRow = false);

        /// <summary>
        /// Duplicates rows of a row selection.
        /// </summary>
        /// <param name="filteredRows">The filtered rows.</param>
        /// <param name="withTransactionHandling">if set to <c>true</c> [with transaction handling].</param>
        /// <param name="transactionGroupId">The transaction group identifier.</param>
        /// <param name="insertAbove">Insert above or below selection.</param>
        /// <param name="isCopyControlData">Insert with/without control data.</param>
        /// <param name="count">Number of rows to duplicate at once.</param>
        /// <param name="isProcessSelectionAsBlock">True = insert after or before selection as a block, i.e. only once. False = individual for each selection segment.</param>
        void DuplicateRowSelection([NotNull] IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default, bool insertAbove = true, bool isCopyControlData = true, int count = 1, bool isProcessSelectionAsBlock = true);

        /// <summary>
        /// Invert selection of given <paramref name="filteredRows" />.
        /// </summary>
        /// <param name="filteredRows">The filtered rows.</param>
        /// <param name="withTransactionHandling">if set to <c>true</c> [with transaction handling].</param>
        /// <param name="transactionGroupId">The transaction group identifier.</param>
        void InvertSelection([NotNull] IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default);

        /// <summary>
        /// Removes the selected content.
        /// </summary>
        /// <param name="filteredRows">The filtered rows.</param>
        /// <param name="withTransactionHandling">if set to <c>true</c> [with transaction handling].</param>
        /// <param name="transactionGroupId">The transaction group identifier.</param>
        /// <param name="doClearSelection">Clear selection boolean.</param>
        /// <param name="doResetSelectionData">Reset patternelements and text.</param>
        /// <param name="considerRacking">Open or closed needle bed with or without racking.</param>
        /// <param name="rangeKind">The range kind.</param>
        /// <param name="doDetermineControlDataToDesignRow">True = Determine control data from surrounding control data.</param>
        /// <returns>
        /// Flag, if any pattern change occurred
        /// </returns>
        bool RemoveSelectedContent([NotNull] IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default, bool doClearSelection = false, bool doResetSelectionData = true, bool considerRacking = false, RemoveSelectionRangeKind rangeKind = RemoveSelectionRangeKind.All, bool doDetermineControlDataToDesignRow = false);

        /// <summary>
        /// Selects all rows that are passed to third parameter.
        /// </summary>
        /// <param name="filteredRows">The filtered rows.</param>
        /// <param name="withTransactionHandling">if set to <c>true</c> [with transaction handling].</param>
        /// <param name="transactionGroupId">The transaction group identifier.</param>
        void SelectAll([NotNull] IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default);

        /// <summary>
        /// Select all needles of partly selected modules
        /// </summary>
        /// <param name="filteredRows">The filtered rows.</param>
        /// <param name="withTransactionHandling">The with transaction handling.</param>
        /// <param name="transactionGroupId">The transaction group identifier.</param>
        void SelectPartlySelectedModules([NotNull] IReadOnlyList<IRowData> filteredRows, bool withTransactionHandling = false, Guid transactionGroupId = default);

        /// <summary>
        /// Selects the segment of needles.
        /// </summary>
        /// <param name="filteredRows">The filtered rows.</param>
        /// <param name="position">The position.</param>
        /// <param name="withTransactionHandling">if set to <c>true</c> [with transaction handling].</param>
        /// <param name="transactionGroupId">The transaction group identifier.</param>
        void SelectSegmentOfPosition([NotNull] IReadOnlyList<IRowData> filteredRows, Position<int> position, bool withTransactionHandling = false, Guid transactionGroupId = default);

        /// <summary>
        /// Selects the "form" elements of <paramref name="filteredRows" /> that are given in <paramref name="selectedPositions" />.
        /// </summary>
        /// <param name="filteredRows">The filtered rows.</param>
        /// <param name="selectedPositions">The selected positions.</param>
        /// <param name="withTransactionHandling">if set to <c>true</c> [with transaction handling].</param>
        /// <param name="transactionGroupId">The transaction group identifier.</param>
        /// <returns>Tuple of rowIndex, startNeedleAddress and length for each non-zero segment of the selection</returns>
        (uint RowIndex, ushort StartNeedleAddress, int Length) Select([NotNull] IReadOnlyList<IRowData> filteredRows, [NotNull] BitArray[] selectedPositions, bool withTransactionHandling = false, Guid transactionGroupId = default);

        /// <summary>
        /// Selects the "form" elements of <paramref name="filteredRows" /> that are given in <paramref name="selectedPositions" />.
        /// </summary>
        /// <param name="filteredRows">The filtered rows.</param>
        /// <param name="controlDataKindsToSelect">The control data kinds to select.</param>
        /// <param name="withTransactionHandling">if set to <c>true</c> [with transaction handling].</param>
        /// <param name="transactionGroupId">The transaction group identifier.</param>
        /// <returns>Tuple of rowIndex, startNeedleAddress for each segment of the selection</returns>
        (uint RowIndex, ushort StartNeedleAddress) SelectControlData([NotNull] IReadOnlyList<IRowData> filteredRows, HashSet<ControlDataKind>[] controlDataKindsToSelect, bool withTransactionHandling = false, Guid transactionGroupId = default);

        /// <summary>
        /// Exexutes the border value setting
        /// </summary>
        /// <param name="param">SelectionBorderParameter for moving selection border.</param>
        /// <param name="withTransactionHandling">if set to <c>true</c> [with transaction handling].</param>
        /// <param name="transactionGroupId">The transaction group identifier.</param>
        /// <param name="filteredRows">The filtered rows.</param>
        /// <param name="isRackingMode">True = Racking mode is on.</param>
        void ExecuteSelectionBorder([NotNull] IReadOnlyList<IRowData> filteredRows, SelectionBorderParameter param, bool withTransactionHandling = false, Guid transactionGroupId = default, bool isRackingMode = false);

        /// <summary>
        /// Sets all needles in row to selected=false.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="withTransactionHandling">if set to <c>true</c> [with transaction handling].</param>
        /// <param name="transactionGroupId">The transaction group identifier.</param>
        /// <param name="keepSearchResult">Is search result still visible.</param>
        void ClearSelection([NotNull] IStateFilter filter, bool withTransactionHandling = false, Guid transactionGroupId = default, bool keepSearchResult = false);

        /// <summary>
        /// Deletes the selection.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="withTransactionHandling">if set to <c>true</c> [with transaction handling].</param>
        /// <param name="transactionGroupId">The transaction group identifier.</param>
        /// <param name="direction">The direction.</param>
        void DeleteSelection([NotNull] IStateFilter filter, bool withTransactionHandling = false, Guid transactionGroupId = default, Direction direction = Direction.None);

        /// <summary>
        /// Inserts the selection.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="withTransactionHandling">if set to <c>true</c> [with transaction handling].</param>
        /// <param name="transactionGroupId">The transaction group identifier.</param>
        /// <param name="mode">The mode.</param>
        /// <param name="direction">The direction.</param>
        /// <param name="count">The count.</param>
        void InsertSelection([NotNull] IStateFilter filter, bool withTransactionHandling = false, Guid transactionGroupId = default, InsertMode mode = InsertMode.Empty, Direction direction = Direction.None, int count = 1);

        /// <summary>
        /// Removes the selected content.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="withTransactionHandling">if set to <c>true</c> [with transaction handling].</param>
        /// <param name="transactionGroupId">The transaction group identifier.</param>
        /// <param name="doClearSelection">Clear selection boolean.</param>
        /// <param name="considerRacking">Open or closed needle bed with or without racking.</param>
        /// <param name="rangeKind">The range kind.</param>
        /// <param name="doDetermineControlDataToDesignRow">True = Determine control data from surrounding control data.</param>
        /// <returns>
        /// Flag, if any pattern change occurred
        /// </returns>
        bool RemoveSelectedContent([NotNull] IStateFilter filter, bool withTransactionHandling = false, Guid transactionGroupId = default, bool doClearSelection = false, bool considerRacking = false, RemoveSelectionRangeKind rangeKind = RemoveSelectionRangeKind.All, bool doDetermineControlDataToDesignRow = false);

        /// <summary>
        /// Selects all rows that are located within the state filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="withTransactionHandling">if set to <c>true</c> [with transaction handling].</param>
        /// <param name="transactionGroupId">The transaction group identifier.</param>
        void SelectAll([NotNull] IStateFilter filter, bool withTransactionHandling = false, Guid transactionGroupId = default);

        /// <summary>
        /// Selects the segment of needles.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="position">The position.</param>
        /// <param name="withTransactionHandling">if set to <c>true</c> [with transaction handling].</param>
        /// <param name="transactionGroupId">The transaction group identifier.</param>
        void SelectSegmentOfPosition([NotNull] IStateFilter filter, Position<int> position, bool withTransactionHandling = false, Guid transactionGroupId = default);

        /// <summary>
        /// Selects the segment of needles.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="position">The position.</param>
        /// <param name="withTransactionHandling">if set to <c>true</c> [with transaction handling].</param>
        /// <param name="transactionGroupId">The transaction group identifier.</param>
        void SelectAllSegmentOfPosition([NotNull] IStateFilter filter, Position<int> position, bool withTransactionHandling = false, Guid transactionGroupId = default);

        /// <summary>
        /// Exexutes the border value setting
        /// </summary>
        /// <param name="param">SelectionBorderParameter for moving selection border.</param>
        /// <param name="withTransactionHandling">if set to <c>true</c> [with transaction handling].</param>
        /// <param name="transactionGroupId">The transaction group identifier.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="isRackingMode">True = Racking mode is on.</param>
        void ExecuteSelectionBorder([NotNull] IStateFilter filter, SelectionBorderParameter param, bool withTransactionHandling = false, Guid transactionGroupId = default, bool isRackingMode = false);
    }
}
