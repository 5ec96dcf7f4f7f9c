using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media.TextFormatting;
using JetBrains.Annotations;
using Microsoft.Win32;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.CustomMeta;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.State;
/// <summary>
/// Common interface for state types.
/// Has been introduced because of two kind of states:
/// "extended" states containing special data, e.g. for rotation patterns or KW,
/// and "legacy" state types that are basically the same as the base state.
/// <seealso cref="ISinglePatternStateDataBase"/>
/// </summary>
public interface IStateDataBase : IDataContractRef, IUsedInformationPresenter, IFilter<IRowData>
{
    /// <summary>
    /// Raised for content changes of the state; comment list changes come separately through
    /// CommentsCollectionChanged.
    /// </summary>
    event EventHandler<EventArgs<StateDataChangedMessage>> Changed;
    event EventHandler<EventArgs<CommentsChangeType, ICommentData>> CommentsCollectionChanged;

    /// <summary>
    /// This is a member of the interface and not INotifyPropertyChanged, so WPF bindings do not
    /// listen to it; the argument carries the property name as a string.
    /// </summary>
    event EventHandler<EventArgs<string>> PropertyChanged;

    ICustomMetaDataBase MetaData { get; }
    bool IsUndoAbility { get; set; }
    bool IsStateKw { get; }
    void Freeze();
    void ForceUpdate();
    void OptimizeMemoryOfNeedleData();
    StateKind StateKind { get; }

    /// <summary>
    /// Copies this state's content into targetState. withRows decides whether rows are part of the
    /// copy.
    /// </summary>
    void CopyContent(IStateDataBase targetState, bool withRows);

    /// <summary>
    /// Declared never null, so callers can read it without a null check.
    /// </summary>
    [NotNull]
    IDefaultNeedleData DefaultNeedleData { get; }

    [NotNull]
    IDefaultControlDataOfState DefaultControlData { get; }

    /// <summary>
    /// May be null; check it before use.
    /// </summary>
    [CanBeNull]
    IColorsAndSettingsForRasterViewsData ColorsAndSettingsForRasterViews { get; }



    /// <summary>
    /// NrOfVisualRows can differ from NrOfRows, since a visual row may span several rows (see
    /// GetRowsOfVisualRow).
    /// </summary>
    int NrOfNeedles { get; }
    int NrOfRows { get; }
    int NrOfVisualRows { get; }

    IReadOnlyList<IRowData> Rows { get; }
    IReadOnlyList<IColumnData> Columns { get; }
    /// <summary>
    /// Returns the row and column uids at the given indices. Uids stay with a row or column;
    /// indices change on insert and remove.
    /// </summary>
    Position<uint> GetPositionIdsAtIndex(int needleIndex, int rowIndex);

    int GetNrOfVisualRows();
    IRowData GetRowByIndex(int index);
    /// <summary>
    /// Looks up a row by uid, not by index. The column lookups follow the same split.
    /// </summary>
    IRowData GetRowByUid(uint key);

    IColumnData GetColumnByIndex(int index);

    IColumnData GetColumnByUid(uint key);

    IRowData GetNextRow(IRowData row);
    /// <summary>
    /// Overloads with a predicate return the nearest neighbour for which the predicate is true.
    /// </summary>
    IRowData GetNextRow(IRowData row, Func<IRowData, bool> predicate);
    IRowData GetPreviousRow(IRowData row);
    IRowData GetPreviousRow(IRowData row, Func<IRowData, bool> predicate);

    /// <summary>
    /// The edge rows and columns are declared non-null and pure, so reading them has no side
    /// effects.
    /// </summary>
    [NotNull]
    IRowData FirstRow
    {
        [Pure]
        get;
    }

    [NotNull]
    IRowData LastRow
    {
        [Pure]
        get;
    }

    [NotNull]
    IColumnData FirstColumn
    {
        [Pure]
        get;
    }

    [NotNull]
    IColumnData LastColumn
    {
        [Pure]
        get;
    }

    /// <summary>
    /// An unsigned 64-bit value that callers can read and replace.
    /// </summary>
    ulong Watermark { get; set; }

    IReadOnlyList<Key16> GetColors();

    /// <summary>
    /// Returns the IRowData objects of the range from firstKey to lastKey inclusive
    /// </summary>
    /// <param name="firstIndex">the index of first row of the requested range</param>
    /// <param name="lastIndex">the index of last row of the requested range</param>
    /// <returns>the range of row data objects from firstKey to lastKey inclusive</returns>
    [Pure, NotNull]
    IEnumerable<IRowData> GetRowRange(int firstIndex, int lastIndex);

    /// <summary>
    /// Returns the IRowData objects of the range from firstKey to lastKey inclusive
    /// </summary>
    /// <param name="firstKey">the uid of first row of the requested range</param>
    /// <param name="lastKey">the uid of last row of the requested range</param>
    /// <returns>the range of row data objects from firstKey to lastKey inclusive</returns>
    [Pure, NotNull]
    IEnumerable<IRowData> GetRowRange(uint firstKey, uint lastKey);

    [Pure, NotNull]
    IEnumerable<IRowData> GetRowsOfVisualRow(int rowNo);

    /// <summary>
    /// These two calls switch row renumbering on and off as a pair.
    /// </summary>
    void EnableUpdateRowNumbers();
    void DisableUpdateRowNumbers();

    void AddNeedles(int count);
    IRowData AddRow();

    /// <summary>
    /// The row it returns is not yet part of Rows; it must be inserted before the state uses it.
    /// </summary>
    IRowData CreateUnattachedRow(bool initWithEmptyValues = false);
    IColumnData CreateUnattachedColumn();

    /// <summary>
    /// insertAfter chooses which side of startneedle gets the new needles. considerRacking decides
    /// whether racking offsets are applied.
    /// </summary>
    void InsertNeedles(int startneedle, int count, bool insertAfter, bool copyNeedleData, bool considerRacking = false);

    /// <summary>
    /// Returns the column objects it creates, so callers can work with the new needles directly.
    /// </summary>
    IColumnData[] DuplicateNeedles(int srcNeedleIndex, int srcNeedleCount, int targetNeedleIndex, int insertCount,
        bool copyNeedleData, bool considerRacking = false);

    /// <summary>
    /// insert rows in state
    /// </summary>
    /// <param name="rowIndex">index of refererence row</param>
    /// <param name="count">number of rows to insert</param>
    /// <param name="insertAbove">true -  insert rows above reference row otherwise below</param>
    /// <param name="copyNeedleData">true -  copy needle data from reference row</param>
    /// <param name="copyControlData">true -  copy control data from reference row</param>
    /// <returns>the new rows</returns>
    IRowData[] InsertRows(int rowIndex, int count, bool insertAbove, bool copyNeedleData, bool copyControlData);
    /// <summary>
    /// Each tuple gives the row to insert and the index it goes to.
    /// </summary>
    void InsertRows((int Index, IRowData Row)[] rowsWithInsertPositions);
    void InsertRows(int rowIndex, IRowData[] newRows, bool insertAbove);


    IRowData[] DuplicateRows(int srcRowIndex, int srcRowCount, int targetRowIndex, int insertCount, bool copyNeedleData,
        bool copyControlData);

    /// <summary>
    /// A range maps an int key to a list of spans. The method returns a range of the same shape.
    /// </summary>
    Dictionary<int, List<PhxSpan<int>>> InsertRange(StateDirection direction,
        Dictionary<int, List<PhxSpan<int>>> range);

    bool InsertRangeOnSelection(StateDirection direction);

    /// <summary>
    /// withUndo defaults to true. Passing false leaves the copy out of undo history.
    /// </summary>
    void CopyNeedles(int srcNeedle, int destNeedle, int countNeedle, bool considerRacking,
        IRowData sourceRow, IRowData desttRow, bool withUndo = true);

    /// <summary>
    /// The bool result tells whether anything was removed. InsertRangeOnSelection and
    /// RemoveRangeOnSelection report the same way for the current selection.
    /// </summary>
    bool RemoveRange(StateDirection direction, Dictionary<int, List<PhxSpan<int>>> range);

    bool RemoveRangeOnSelection(StateDirection direction);

    void RemoveNeedles(int startneedle, int count, bool considerRacking = false);

    void RemoveNeedles(IEnumerable<IColumnData> deleteNeedles, bool considerRacking = false);

    void RemoveNeedlesOfKwLayer(KwLayer columnLayer);

    void RemoveNeedles(IEnumerable<int> indexes, bool considerRacking = false);

    void RemoveRows(int rowIndex, int count);
    void RemoveRows(IEnumerable<IRowData> deleteRows);
    void RemoveRows(IEnumerable<int> indexes);
    void RemoveRow(IRowData rowData);


    ControlDataKind[] GetAllKindsOfControlData { get; }
    ControlDataKind[] GetAllKindsOfControlDataForRows { get; }
    ControlDataKind[] GetAllKindsOfControlDataForColumns { get; }
    ControlDataKind[] GetUsedKindsOfControlDataWithoutEmpty { get; }
    byte GetMaxRackingRear();
    byte GetMaxRackingToRightRear();
    byte GetMaxRackingToLeftRear();

    /// <summary>
    /// Use thumbnailDimension of DataUtils/GraphViewUtils
    /// </summary>
    BitmapSource CreateColorThumbnail(Dimension<int> thumbnailDimension);
    /// <summary>
    /// Use thumbnailDimension of DataUtils/GraphViewUtils
    /// </summary>
    BitmapSource CreateThumbnail(Dimension<int> thumbnailDimension);
    BitmapSource CreateThumbnail(int zoom, int maxCx, int maxCy);

    void ClearSelection();
    void SelectAll();
    void InvertSelection();
    bool IsSelected { get; }
    bool IsRowSelected { get; }
    bool IsNeedleColumnSelected { get; }

    bool IsIgnoreRenumberCdRowNumberVisuals { get; set; }
    double StitchDensityNeedles { get; set; }
    double StitchDensityRows { get; set; }
    bool IsStitchDensityInInch { get; set; }
    int MultiFabricPieceCount { get; set; }
    Guid Id { get; }

    bool HasValidNeedleData { get; }
    [EditorBrowsable(EditorBrowsableState.Never)]
    void VerifyOpenDirectNeedleData();
    void CopySelectionDataToWithoutUndo(IStateDataBase targetState);
    IDataContract CopySelection(IRowData[] affectedRows, ControlDataKind[] cdInclude, bool withRacking);
    void ResetSelectionData(bool considerRacking);

    /// <summary>
    /// Writes the selection to a stream that RestoreSelection reads back.
    /// </summary>
    Stream SaveSelection();
    void RestoreSelection(Stream stream);

    [NotNull]
    IReadOnlyList<ICommentData> Comments { get; }
    [NotNull]
    ICommentData CreateNewComment();
    /// <summary>
    /// isCreatedByUser separates comments made by the user from comments added by code.
    /// </summary>
    void AddComment([NotNull] ICommentData comment, bool isCreatedByUser);
    void RemoveComment([NotNull] ICommentData comment);

    bool IsCommentsVisible { get; set; }
    bool IsDesignRow(IRowData row);
    bool IsTechnicalRow(IRowData row);

    void SaveTemporary(IStorageSchema schema, string workingDirectory);
    bool LoadTemporary(string workingDirectory);

    /// <summary>
    /// Returns bounds through out parameters. The bool result shows whether the values are usable.
    /// </summary>
    bool GetBoundariesOfArea(Dictionary<int, List<PhxSpan<int>>> area, out Rect boundingRect,
        out Dictionary<int, PhxSpan<int>> widthOfRows, out Dictionary<int, PhxSpan<int>> heightOfColumns);

    Range<int>[] GetVisualRowRanges(int fromRowIndex, int toRowIndex);
    IReadOnlyList<ControlDataRange> GetControlDataRanges(ControlDataKind kind, int fromRow, int toRow);
    void CorrectDoubleRowUids();
    bool IsNextUniqueIdInvalid();
    void GroupRows(int startIndex, int endIndex);

    void ClearChangedFlags();
    void UpdateVisualRowNumbers(int fromRowIndex);

    /// <summary>
    /// Added for ImportDialog since it may choose a non kw state.
    /// </summary>
    void UpdateVisualRowNumbers();
    void UpdateUsedInformation();

    bool HasAnyRasterFormData();

    /// <summary>
    /// Bounding rectangle of the module at the given position.
    /// </summary>
    /// <param name="columnIndex"></param>
    /// <param name="rowIndex"></param>
    /// <returns>Left, Top, Right, Bottom</returns>
    (int X, int Y, int RightX, int BottomY)? GetModuleBoundingRect(int columnIndex, int rowIndex);

    /// <summary>
    /// The setter must not receive null. Use an empty array for "no messages".
    /// </summary>
    [NotNull]
    IEvidenceMessageData[] EvidenceMessages { get; set; }
    void AddEvidenceMessage(IEvidenceMessageData msg);
    /// <summary>
    /// Removes every message of the given kind, not a single message.
    /// </summary>
    void RemoveEvidenceMessages(EvidenceMessageKind messageKindToRemove);

    [NotNull]
    IPatternProjectData PatternProject { get; }
    /// <summary>
    /// Machine and configuration data may be missing; the Find methods can return null.
    /// </summary>
    [CanBeNull]
    IMachineData FindMachineData();
    [CanBeNull]
    IConfigurationData FindConfigurationData();

    /// <summary>
    /// These presenters are declared non-null.
    /// </summary>
    [NotNull]
    IModuleCollection FindModulesDataPresenter();

    [NotNull]
    IColorArrangementCollection FindColorArrangementDataPresenter();

    [NotNull]
    IModuleArrangementCollection FindModuleArrangementDataPresenter();

    void UpdateTransactionClient();
    void ResetChanges();

}
