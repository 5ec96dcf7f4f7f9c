/*
 * Recolor view of a state that exposes an order, five recolor tables, a thumbnail, a design-row
 * mode flag, modify tracking, evidence messages grouped per expanded state, and yarn areas keyed
 * by uint ids. Yarn areas are built with CreateYarnArea and then registered with AddYarnArea, and
 * collection changes are reported through YarnAreasDataCollectionChanged. Row, needle, range,
 * persistence and uid members inherited from IStateDataBase are redeclared with new and marked
 * Obsolete and Browsable(false). Callers typed as this interface get a compile warning for them,
 * and designers hide them. The same calls made through an IStateDataBase reference reach the base
 * members without a warning.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.State;

public interface IRecolorSlimStateData : IStateDataBase
{
    /// <summary>
    /// The order and every recolor table are annotated non-null, so callers can use them without
    /// null checks.
    /// </summary>
    [NotNull]
    IOrderData Order { get; }
    [NotNull]
    ITableRefYc TableYcRecolor { get; }
    [NotNull]
    ITableRefTechnicColor TableTechnicColorRecolor { get; }
    [NotNull]
    ITableRefPlatingYarnCarrier TablePlatingYarnCarrierRecolor { get; }
    [NotNull]
    ITableRefMultiSystemYarnCarrier TableMultiSystemYarnCarrierRecolor { get; }
    [NotNull]
    ITableRefYcTrack TableYcTrackRecolor { get; }

    RecolorSlimStateInformation StateInformation { get;  set; }
    
    /// <summary>
    /// Unlike the base thumbnail methods, this takes only a dimension.
    /// </summary>
    BitmapSource CreateYcColorThumbnail(Dimension<int> thumbnailDimension);
    bool IsDesignRowMode { get; set; }

    /// <summary>
    /// IsModified is read-only here, and ResetModify is the member that clears it.
    /// </summary>
    bool IsModified { get; }
    void ResetModify();
    /// <summary>
    /// Each tuple pairs an expanded state's Guid with its messages. The outer array is annotated
    /// non-null, so an empty array means there are no messages.
    /// </summary>
    [NotNull]
    (Guid stateId, IEvidenceMessageData[] evidenceMessages)[] EvidenceMessagesOfExpandedStates { get; }
    /// <summary>
    /// Removes by the message object itself, not by kind as RemoveEvidenceMessages on the base
    /// state does.
    /// </summary>
    void RemoveEvidenceMessage(IEvidenceMessageData messageToRemove);

    /// <summary>
    /// The event arguments carry the change type together with the affected yarn area.
    /// </summary>
    event EventHandler<EventArgs<YarnAreasDataCollectionChangeType, IYarnAreaData>> YarnAreasDataCollectionChanged;
    /// <summary>
    /// Returns a non-null area built from both ids. Adding it to the state is the separate
    /// AddYarnArea step.
    /// </summary>
    [NotNull]
    IYarnAreaData CreateYarnArea(uint yarnAreaId, uint yarnAreaIdForEdit);
    void AddYarnArea(IYarnAreaData yarnAreaData);
    /// <summary>
    /// Removal goes by uint id, while adding takes the object.
    /// </summary>
    void RemoveYarnArea(uint yarnAreaId);
    /// <summary>
    /// Annotated CanBeNull, so callers must handle an id that has no yarn area.
    /// </summary>
    [CanBeNull]
    IYarnAreaData GetYarnAreaData(uint yarnAreaId);
    /// <summary>
    /// Looks up by Key16 rather than by id and may yield several areas for one key.
    /// </summary>
    System.Collections.Generic.IEnumerable<IYarnAreaData> GetYcYarnAreaData(Key16 key);
    System.Collections.Generic.IReadOnlyCollection<IYarnAreaData> GetAllYarnAreaData();

    /// <summary>
    /// The new keyword only hides members for callers using this static type. An implementing class
    /// still has to supply the base members as well.
    /// </summary>
    [Browsable(false)]
    [Obsolete("Not supported")]
    new YElement Save([NotNull] IStorageSchema schema, YElement targetNode);
    [Browsable(false)]
    [Obsolete("Not supported")]
    new bool Load([NotNull] YElement node);
    /// <summary>
    /// The type differs from the base MetaData, which is ICustomMetaDataBase, so an implementer
    /// cannot satisfy both with one implicit property.
    /// </summary>
    [Browsable(false)]
    [Obsolete("Not supported")]
    new IMetaData MetaData { get; }
    [Browsable(false)]
    [Obsolete("Not supported")]
    new void CopyContent(IStateDataBase targetState, bool withRows);
    [Browsable(false)]
    [Obsolete("Not supported")]
    new IRowData GetRowByUid(uint key);
    /// <summary>
    /// Only the uid overload is redeclared here, so the index overload of GetRowRange carries no
    /// Obsolete mark.
    /// </summary>
    [Browsable(false)]
    [Obsolete("Not supported")]
    new IEnumerable<IRowData> GetRowRange(uint firstKey, uint lastKey);
    [Browsable(false)]
    [Obsolete("Not supported")]
    new void AddNeedles(int count);
    [Browsable(false)]
    [Obsolete("Not supported")]
    new IRowData AddRow();
    [Browsable(false)]
    [Obsolete("Not supported")]
    new void InsertNeedles(int startneedle, int count, bool insertAfter, bool copyNeedleData, bool considerRacking = false);
    [Browsable(false)]
    [Obsolete("Not supported")]
    new IRowData[] InsertRows(int rowIndex, int count, bool insertAbove, bool copyNeedleData, bool copyControlData);
    [Browsable(false)]
    [Obsolete("Not supported")]
    new Dictionary<int, List<PhxSpan<int>>> InsertRange(StateDirection direction,
        Dictionary<int, List<PhxSpan<int>>> range);
    [Browsable(false)]
    [Obsolete("Not supported")]
    new bool InsertRangeOnSelection(StateDirection direction);
    [Browsable(false)]
    [Obsolete("Not supported")]
    new bool RemoveRange(StateDirection direction, Dictionary<int, List<PhxSpan<int>>> range);
    [Browsable(false)]
    [Obsolete("Not supported")]
    new bool RemoveRangeOnSelection(StateDirection direction);
    [Browsable(false)]
    [Obsolete("Not supported")]
    new void RemoveNeedles(int startneedle, int count, bool considerRacking = false);
    [Browsable(false)]
    [Obsolete("Not supported")]
    new void RemoveNeedles(IEnumerable<IColumnData> deleteNeedles, bool considerRacking = false);
    [Browsable(false)]
    [Obsolete("Not supported")]
    new void RemoveNeedles(IEnumerable<int> indexes, bool considerRacking = false);
    [Browsable(false)]
    [Obsolete("Not supported")]
    new void RemoveRows(int rowIndex, int count);
    [Browsable(false)]
    [Obsolete("Not supported")]
    new void RemoveRows(IEnumerable<IRowData> deleteRows);
    [Browsable(false)]
    [Obsolete("Not supported")]
    new void RemoveRows(IEnumerable<int> indexes);
    /// <summary>
    /// This returns bool, while the base RemoveRow returns void, so at least one of the two needs
    /// an explicit implementation.
    /// </summary>
    [Browsable(false)]
    [Obsolete("Not supported")]
    new bool RemoveRow(IRowData rowData);
    [Browsable(false)]
    [Obsolete("Not supported")]
    new void SaveTemporary(IStorageSchema schema, string workingDirectory);
    [Browsable(false)]
    [Obsolete("Not supported")]
    new bool LoadTemporary(string workingDirectory);
    [Browsable(false)]
    [Obsolete("Not supported")]
    new void CorrectDoubleRowUids();
    [Browsable(false)]
    [Obsolete("Not supported")]
    new bool IsNextUniqueIdInvalid();
    [Browsable(false)]
    [Obsolete("Not supported")]
    new void GroupRows(int startIndex, int endIndex);
}
