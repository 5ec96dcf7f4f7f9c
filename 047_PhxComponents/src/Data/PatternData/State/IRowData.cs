using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.CustomMeta;

namespace Phx.Components.Data.PatternData.State;

public interface IRowData : IDataContractRef
{
    ICustomMetaDataBase MetaData { get; }
    /// <summary>
    /// Every row points back to its owning state, and that reference is never null.
    /// </summary>
    [NotNull]
    IStateDataBase State { get; }
    /// <summary>
    /// RowNumber and VisualRowNumber can be set; RowIndex is read-only and follows the row's place
    /// in the state.
    /// </summary>
    int RowNumber { get; set; }
    /// <summary>
    /// RowId is the stable uid used by IStateDataBase.GetRowByUid.
    /// </summary>
    uint RowId { get; }

    int VisualRowNumber { get; set; }

    bool IsRowSelected { get; set; }

    int RowIndex { get; }

    bool IsDesignRow { get; set; }
    bool IsTechnicalRow { get; }
    RowKind RowKind { get; set; }
    JacWorkFlowYcKind JacWorkFlowYc { get; set; }
    bool IsTransferRow { get; }
    bool IsKnitRow { get; }
    bool IsCastOffLoopSinkRow { get; }
    bool IsCastOffRow { get; }
    bool IsLoopSinkingRow { get; }
    bool IsSplitRow { get; }
    bool IsDeliverOrCastOffFloatRow { get; }
    bool IsDeliverFloatRow { get; }
    bool IsCastOffFloatRow { get; }
    bool IsNeedleChoosingInRow { get; }
    bool IsEmptyRow { get; }
    bool IsEmptyOrNANotRow { get; }

    Key16 RegionOrSinglePatternKey { get; set; }
    bool IsInsertedForStartInPendingForm { get; set; }
    KnitInAndOutInfo[] KnitOutInfos { get; set; }

    /// <summary>
    /// Passing null for the value is allowed.
    /// </summary>
    void Set(ControlDataKind kind, [CanBeNull] IControlDataBaseRw value);
    void Set(NeedleDataKind kind, [CanBeNull] INeedleDataBaseRw dataArray);
    void Set<T>(NeedleDataKind kind, T[] values, int targetIndex, int sourceIndex, int count);

    /// <exception cref="T:System.InvalidCastException">Cannot cast stored value to type T.</exception>
    [NotNull]
    T Create<T>(NeedleDataKind kind) where T : INeedleDataBaseRw;

    [NotNull]
    INeedleDataBaseRw Create(NeedleDataKind kind);

    /// <summary>
    /// onlyContent defaults to true.
    /// </summary>
    void CopyTo([NotNull] IRowData targetRow, bool onlyContent = true);
    void CopyToWithUndo([NotNull] IRowData targetRow);
    void CopyNeedles(int fromNeedle, int countNeedle, bool considerRacking, [NotNull] IRowData targetRow);
    void CopyNeedles(int fromNeedle, int countNeedle, bool considerRacking, NeedleDataKind[] needleDataKind, IRowData targetRow);

    /// <summary>
    /// The ConsiderRacking overload takes separate source and target needles; the other overloads
    /// copy starting at fromNeedle.
    /// </summary>
    void CopyNeedles(int fromNeedle, int toNeedle, int countNeedles, NeedleDataKind[] needleData,
        ConsiderRacking considerRacking, IRowData targetRow);

    void CopyControlDataTo([NotNull] IRowData targetRow);
    void CopyNeedleDataTo([NotNull] IRowData targetRow);

    void CopyControlDataToWithUndo([NotNull] IRowData targetRow);

    void CopyControlDataSelectionTo([NotNull] IRowData targetRow, bool withUndo = false);

    void ClearNeedles(int fromPosition, int count, bool considerRacking, NeedleDataKind[] needleData);

    void Remove(ControlDataKind kind);

    void MoveNeedles(int srcNeedle, int destNeedle, int count);

    void UpdateNeedleDataRacking(sbyte racking);

    void RemoveNeedleSelection();

    Dictionary<SelectionKind, HashSet<ControlDataKind>> ControlDataSelections { get; }
    /// <summary>
    /// The result is grouped per SelectionKind. Omitting selectionkind in SelectCd and DeselectCd
    /// uses SelectionKind.Selection.
    /// </summary>
    [Pure]
    HashSet<ControlDataKind> GetSelectedControlData(SelectionKind selectionKind);
    void SelectCd(ControlDataKind kind, SelectionKind selectionkind = SelectionKind.Selection);
    void DeselectCd(ControlDataKind kind, SelectionKind selectionkind = SelectionKind.Selection);
    void ClearSelectedCds(SelectionKind selectionKind);
    void ClearAllSelectionsOfControlData();

    [Pure]
    bool IsNeedleActionInRow(NeedleActionId needleAction);
    [Pure]
    bool IsAnyAuxNeedleActionInRow();
    [Pure]
    bool IsAnyAuxTransferUpInRow();
    [Pure]
    bool IsAnyAuxTransferDownInRow();

    [Pure]
    bool IsSearchRow();
    [Pure]
    bool IsRepeatRow();
    [Pure]
    bool IsAttributeRow();
    [Pure]
    bool IsReferenceRow();
    [Pure]
    bool IsAlternativeExcessWidthRow();
    [Pure]
    bool IsWarpRotationRow();
    [Pure, NotNull]
    IReadOnlyList<PhxSpan<int>> GetRepeatRowSegments();
    [Pure, NotNull]
    IReadOnlyList<SearchRowRange> GetSearchRowSegmentRanges(PhxSpan<int> spanSegment);
    [Pure, NotNull]
    IReadOnlyList<RepeatRowRange> GetRepeatRowSegmentRanges(PhxSpan<int> spanSegment);
    [Pure, NotNull]
    IReadOnlyList<PhxSpan<int>> GetInsideShapeSpans();

    [Pure, NotNull]
    [Obsolete("Use method GetInsideShapeSpansWithPieceNumbers")]
    IReadOnlyList<(PhxSpan<int> span, byte partNumber)> GetInsideShapeSpansWithShapePartNumber();
    [Pure, NotNull]
    IReadOnlyList<(PhxSpan<int> span, byte partNumber, byte kwPrimaryPatternPartNumber)> GetInsideShapeSpansWithPieceNumbers();
    [Pure, NotNull]
    IReadOnlyList<PhxSpan<int>> GetShapePartSpans();

    [Pure]
    bool IsEmptyAtPosition(NeedleDataKind kind, int position);
    [Pure]
    bool IsEmptyOrOutOfShapeAtPosition(int position);

    /// <summary>
    /// Reset data at needle position with default value depending on considerRacking
    /// </summary>
    /// <param name="needleIndex">index of the needle</param>
    void SetNeedleDataDefaultAt(ushort needleIndex);


    /// <summary>
    /// Reset data at needle position with default value. Data is reset considering the given value.
    /// </summary>
    /// <param name="needleIndex">index of the needle</param>
    /// <param name="considerRacking">true: use racking value for resetting value at needle position, false: otherwise</param>
    /// <param name="needleDataKinds">reset values considering defined value type. If array is empty, all data values will be resetted.</param>
    void ResetNeedleDataAt(ushort needleIndex, bool considerRacking, NeedleDataKind[] needleDataKinds);

    /// <summary>
    /// Reset data at needle position with default value.
    /// </summary>
    /// <param name="needleIndex">index of the needle</param>
    /// <param name="considerRacking">true: use racking value for resetting values at needle position, false: otherwise</param>
    void ResetNeedleDataAt(ushort needleIndex, bool considerRacking = false);

    /// <summary>
    /// Reset data from a defined needle position to a defined number of needles with default value.
    /// Data is reset considering the given value.
    /// </summary>
    /// <param name="needleIndex">index of the needle</param>
    /// <param name="count">number of needles reseted</param>
    /// <param name="considerRacking">true: use racking value for resetting value at needle position, false: otherwise</param>
    /// <param name="needleDataKinds">reset values considering defined value type. If array is empty, all data values will be resetted.</param>
    void ResetNeedleData(ushort needleIndex, int count, bool considerRacking, NeedleDataKind[] needleDataKinds);

    /// <summary>
    /// Reset data from a defined needle position to a defined number of needles with default value.
    /// </summary>
    /// <param name="needleIndex">index of the needle</param>
    /// <param name="count">number of needles reseted</param>
    /// <param name="considerRacking">true: use racking value for resetting values at needle position, false: otherwise</param>
    void ResetNeedleData(ushort needleIndex, int count, bool considerRacking = false);
    bool LoadFromNative(byte[] xmlArr);

    /// <summary>
    /// Never null. When nothing is stored, a default is returned instead.
    /// </summary>
    [NotNull]
    IControlDataBase GetOrDefault(ControlDataKind kind);

    /// <remarks>
    /// Note that this method still may return a wrapped default value.
    /// </remarks>
    /// <exception cref="T:System.InvalidCastException">Cannot cast stored value to type T.</exception>
    [NotNull]
    T GetOrDefault<T>(ControlDataKind kind) where T : IControlDataBase;

    [NotNull]
    ControlDataKind[] UsedControlData { get; }

    /// <summary>
    /// is control data not defined or defined as wrapped default value
    /// </summary>
    bool IsDefault(ControlDataKind kind);
    /// <summary>
    /// IsDefault is true both when nothing is stored and when a wrapped default is stored. This
    /// method narrows that to the wrapper case.
    /// </summary>
    bool IsDefaultControlDataWrapper(ControlDataKind kind);

    [NotNull]
    INeedleDataBase GetOrDefault(NeedleDataKind kind);

    /// <remarks>
    /// Note that this method still may return a wrapped default value.
    /// </remarks>
    /// <exception cref="T:System.InvalidCastException">Cannot cast stored value to type T.</exception>
    [NotNull]
    T GetOrDefault<T>(NeedleDataKind kind) where T : INeedleDataBase;
        
    [NotNull]
    NeedleDataKind[] UsedNeedleData { get; }

    /// <summary>
    /// TValueType must be a value type. useRacking chooses whether pos is shifted by racking.
    /// </summary>
    TValueType GetNeedleDataAt<TValueType>(NeedleDataKind kind, int pos, bool useRacking) where TValueType : struct;
        
    /// <summary>
    /// is control data not defined or defined as wrapped default value
    /// </summary>
    bool IsDefault(NeedleDataKind kind);
    /// <summary>
    /// An extra check besides IsDefault; it also takes the data buffer into account.
    /// </summary>
    bool IsDefaultWithBufferCheck(NeedleDataKind kind);
}
