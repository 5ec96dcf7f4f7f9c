using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Windows;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;

namespace Phx.Components.Technic;

/// <summary>
/// New interface to support the new process unit infrastructure.
/// </summary>
[Guid("D2655D10-F497-42ED-B711-879994E9FFF9")]
public interface IProcessUnitSharedMethods
{
    /// <summary>
    /// This property must be set by methods which knows the corresponding <see cref="IStateDataBase"/>.
    /// </summary>
    IStateDataBase State
    {
        // Set this before calling members that take only row indices, such as the color and row
        // searches, because they read their rows from this state rather than from a parameter.
        get;
        set;
    }

    /// <summary>
    /// Check if the value is bigger than 0. Also checking if <see cref="ControlDataKind.NAFront"/> or <see cref="ControlDataKind.NARear"/> are not empty/NA.
    /// </summary>
    /// <param name="technicState">Pattern to check.</param>
    /// <param name="withException">If <c>true</c> an <see cref="InvalidOperationException"/> is thrown if the data is invalid.</param>
    /// <returns><c>true</c> if value is bigger than 0.</returns>
    bool CheckForValidYcNeedleData(ITechnicStateData technicState, bool withException = true);

    /// <summary>
    /// Get all <see cref="IRowData.OriginalColorWorking"/>.
    /// </summary>
    /// <param name="fromRowIndex">First row of the expanded pattern.</param>
    /// <param name="toRowIndex">Last row of the expanded pattern.</param>
    IEnumerable<Key16> GetAllDesignColorsFromState(int fromRowIndex, int toRowIndex);

    /// <summary>
    /// Get all <see cref="IRowData.ColorKey"/>.
    /// </summary>
    /// <param name="fromRowIndex">First row of the expanded pattern.</param>
    /// <param name="toRowIndex">Last row of the expanded pattern.</param>
    IEnumerable<Key16> GetAllYcColorsFromState(int fromRowIndex, int toRowIndex);

    /// <summary>
    /// Get all colors of <see cref="IStateDataBase.RowsData"/>. There are all non-zero values of <see cref="IRowData.ColorKey"/>, <see cref="IRowData.OriginalColorFrontCarrier"/>,
    /// <see cref="IRowData.OriginalColorRearCarrier"/>, <see cref="IRowData.ColorPreSelectionFront"/> and <see cref="IRowData.ColorPreSelectionRear"/>.
    /// </summary>
    /// <param name="acceptEmptyColor">If <c>true</c> empty color will also returned.</param>
    /// <param name="isOnlyKnitRows">If <c>true</c> rows with <see cref="IRowData.Type"/> equal <see cref="RowTypeDimensions.RowTypeKnitting"/> only.</param>
    IEnumerable<Key16> GetColorsFromState(bool acceptEmptyColor = true, bool isOnlyKnitRows = true);

    /// <summary>
    /// Get the main color of <paramref name="color"/>. If it is already a main color the color will return.
    /// If it is not a main color the parent color will determine and return.
    /// If the parent is still not a main color again, the parent of this color will returned.
    /// </summary>
    Key16 GetMainColorOfColor(Key16 color);

    /// <summary>
    /// Get the last row of color. Check in all using order/delivery pattern to find color.
    /// </summary>
    /// <param name="fromRowIndex">Start of part-pattern.</param>
    /// <param name="toRowIndex">End of part-pattern.</param>
    /// <param name="color">Color key to search.</param>
    /// <returns>Vertical row-number in context of all orders.</returns>
    int GetLastRowOfDesignColor(int fromRowIndex, int toRowIndex, Key16 color);

    /// <summary>
    /// Get the last rows of given colors. The pattern will searched from bottom to top. For each color the first hit will saved. If all colors found, the search will abort.
    /// If the search reaches <paramref name="fromRowIndex"/> and there are still not all colors found the result will return without missing colors.
    /// </summary>
    /// <param name="fromRowIndex">Start of part-pattern.</param>
    /// <param name="toRowIndex">End of part-pattern.</param>
    /// <param name="colors">Color keys to search.</param>
    Dictionary<Key16, int> GetLastRowsOfColors(int fromRowIndex, int toRowIndex, IEnumerable<Key16> colors);

    /// <summary>
    /// Get the first/lowest row of color with <see cref="IRowData.OriginalColorWorking"/>. Check in all using order/delivery pattern to find color.<br />
    /// UID for this row will be calculated and stored in <see cref="IStateDataBase.UidAssignment"/>.
    /// </summary>
    /// <param name="fromRowIndex">Start of part-pattern.</param>
    /// <param name="toRowIndex">End of part-pattern.</param>
    /// <param name="color">Color key to search.</param>
    /// <returns>Vertical row-number in context of all orders.</returns>
    int GetFirstRowOfColor(int fromRowIndex, int toRowIndex, Key16 color);

    /// <summary>
    /// Get the first/lowest row of used <see cref="IRowData.ColorKey"/>. Check in all using order/delivery pattern to find yc color.
    /// </summary>
    /// <param name="fromRowIndex">Start of part-pattern.</param>
    /// <param name="toRowIndex">End of part-pattern.</param>
    /// <param name="ycColors">Yarn color keys to search.</param>
    /// <returns>List of row in context of all orders and the corresponding designColor of the yc.</returns>
    Dictionary<Key16, (Key16 designColor, int row)> GetFirstRowsOfYcColors(int fromRowIndex, int toRowIndex, IEnumerable<Key16> ycColors);

    /// <summary>
    /// Get the last row of <see cref="IRowData.ColorKey"/> in color field. Check in all using order/delivery pattern to find color.
    /// </summary>
    /// <param name="fromRowIndex">Start of part-pattern.</param>
    /// <param name="toRowIndex">End of part-pattern.</param>
    /// <param name="colorIndex">Color key to search.</param>
    /// <param name="designColorIndex">Design color key to search.</param>
    /// <returns>Vertical row-number in context of all orders.</returns>
    int GetLastRowOfYcInColorField(int fromRowIndex, int toRowIndex, Key16 colorIndex, Key16 designColorIndex);

    /// <summary>
    /// Get the last row of <see cref="IRowData.ColorKey"/>, Check in all using order/delivery pattern to find color.
    /// </summary>
    /// <param name="fromRowIndex">Start of part-pattern.</param>
    /// <param name="toRowIndex">End of part-pattern.</param>
    /// <param name="colorIndex">Color key to search.</param>
    /// <returns>Vertical row-number in context of all orders.</returns>
    int GetLastRowOfYc(int fromRowIndex, int toRowIndex, Key16 colorIndex);

    /// <summary>
    /// Gets the shape range infos inside and outside.
    /// </summary>
    /// <param name="row">The row.</param>
    /// <returns>List of <see cref="ShapeRangeInfo"/>. Empty list if shape completely outside, <c><see cref="IRowData.ShapeGuide"/>.Count * 2 + 1</c> shape ranges if shape is grind.</returns>
    IReadOnlyList<ShapeRangeInfo> GetShapeRangesInsideOutside(IRowData row);
    /// <summary>
    /// The result is an unnamed pair of ints, so callers depend on Item1 and Item2 keeping their
    /// positions; swapping them changes the meaning silently.
    /// </summary>
    Tuple<int, int> GetMaxRackingValueForClamp(IMachineData machineData);

    /// <summary>
    /// Checks whether <paramref name="color"/> is a valid yarn color. That is to say that it is either null or defined in a <see cref="ITableItemRefYc"/> table entry.
    /// </summary>
    bool IsYcColorValid(IStateDataBase state, Key16 color, out bool wrongAssignment);

    /// <summary>
    /// Checks whether <paramref name="color"/> is a valid design color, which is covered by a null yarn or a valid production detail.
    /// </summary>
    bool IsDesignColorValid(IStateDataBase state, Key16 color, out bool wrongAssignment);

    /// <summary>
    /// Copy flags from <see cref="IRowData.ShapeGuide"/>.
    /// </summary>
    /// <param name="srcRow">Source row.</param>
    /// <param name="dstRow">Destination data.</param>
    /// <param name="outerBordersOnly">Copy only outer borders/bindings.</param>
    /// <param name="multiPieceNumber">Used shape payload. If not set we take payload shape 0.</param>
    void CopyOutsideFormInformation(IRowData srcRow, IRowData dstRow, bool outerBordersOnly = false, int multiPieceNumber = -1);

    /// <summary>
    /// Check given needle action if it is a needle-raising action (i.e. <see cref="NeedleActionId.RFI1"/> through <see cref="NeedleActionId.RFI6"/>, <see cref="NeedleActionId.RHI"/>, <see cref="NeedleActionId.RPI"/> or <see cref="NeedleActionId.RNI"/>).
    /// </summary>
    /// <param name="na">Needle action.</param>
    bool IsNeedleRaisingAction(NeedleActionId na);

    /// <summary>
    /// Retrieve <see cref="IModuleData" /> information for given GUID.
    /// </summary>
    /// <param name="guid">The GUID.</param>
    /// <param name="keData">The data.</param>
    /// <param name="moduleCollection">Optional <see cref="IModuleCollection" /> to retrieve module data from.</param>
    KeFromDbReturnValue GetKeDataFromGuid(Guid guid, out IModuleData keData, IModuleCollection moduleCollection = null);

    /// <summary>
    /// Find language independent needle actions keywords in needle action definitions and return corresponding IDs.
    /// </summary>
    /// <param name="guid">The GUID.</param>
    /// <param name="naFront">Needle action for the front needle bed.</param>
    /// <param name="naRear">Needle action for the rear needle bed.</param>
    bool GetNeedleActionsFromGuid(Guid guid, out NeedleActionId naFront, out NeedleActionId naRear);

    /// <summary>
    /// Retrieve <see cref="IModuleData" /> items and datatables from DB via given GUID and return it.
    /// </summary>
    /// <param name="guid">The GUID.</param>
    IModuleData GetUncheckedKnittingElementFromDB(Guid guid);

    /// <summary>
    /// Gets all entries of tables.<br />
    /// dictionary key: Table kind<br />
    /// dictionary item: ist of entrie-ids.
    /// </summary>
    /// <param name="fromRowIndex">Start of part-pattern.</param>
    /// <param name="toRowIndex">End of part-pattern.</param>
    IReadOnlyDictionary<TableKind, HashSet<Key16>> GetTableEntriesFromState(int fromRowIndex, int toRowIndex);

    /// <summary>
    /// Load knitting element via DB and calling Lang-Id evaluation.
    /// </summary>
    /// <param name="guid">GUID of knitting element to load.</param>
    /// <returns>Loaded knitting element (not checked, so if something is wrong you must check these manually).</returns>
    IModuleData LoadAndLocalizeKe(Guid guid);

    /// <summary>
    /// Get/localize <paramref name="hookDist"/> and <paramref name="firstHookPos"/> by given data.
    /// </summary>
    bool GetCombRepeatWidthReducedHook(int gaugeId, double widthNBInch, ref int hookDist, ref int firstHookPos);

    /// <summary>
    /// Evaluates all knitting systems used by a row. Returns a collection containing all unique systems that appear in the sysfuncs.
    /// </summary>
    /// <param name="row">sysfuncs will be evaluated for this row.</param>
    IEnumerable<IControlDataEnums.KnittingSystem> GetValidSystemsForSysFuncsOfRow(IRowData row);

    /// <summary>
    /// Returns all needle actions available for the given needle bed together with the sysfunc definition which can be used for the action.
    /// </summary>
    Dictionary<NeedleActionId, SysFunction> GetNeedleActionToSysFuncMapping(IControlDataEnums.NeedleBed nb);

    /// <summary>
    /// Beautify knitting row - try to find suitable needle actions.
    /// </summary>
    /// <param name="isRowSeparated">True if row will expanded with <see cref="ShapePayload.Row" />, otherwise false.</param>
    /// <param name="doOnlyRowsWithRacking">Only Rows with racking step will be beautify if true.</param>
    bool BeautifyKnitRows(int fromRowIndex, int toRowIndex, bool isRowSeparated, bool doOnlyRowsWithRacking = true);

    /// <summary>
    /// Checks if the entire range is a knitting range.
    /// </summary>
    bool IsRangeKnitting(IRowData row, int from, int to);

    /// <summary>
    /// Get ycs and dcs from finished shapes/formSymbols if they are on <see cref="NeedleActionId.CA"/> or <see cref="NeedleActionId.M"/>.
    /// </summary>
    List<Key16> GetAdditionalColorsFromBindingOffRanges(IStateDataBase state);

    /// <summary>
    /// Check row in binding off and/or complete start outside and return infos.
    /// </summary>
    /// <param name="patternProject"><see cref="IPatternProjectData"/> is necessary.</param>
    List<RangeInfo> BindingOffRangesOfRow(IPatternProjectData patternProject, IRowData row, INeedleDataBaseRw<KeKey16> formModuleKeys);

    /// <summary>
    /// Gets all Knitting elements from binding off ranges.
    /// </summary>
    /// <param name="bindingOffRanges">List/ranges of binding off.</param>
    /// <param name="dictKeRegionDatas">Dictionary of <see cref="IRegionizedModuleData"/> based on KeKey.</param>
    /// <param name="isCloned">Clone the <see cref="IRegionizedModuleData" />.</param>
    bool GetKnittingElementsFromBindingOffRanges(List<RangeInfo> bindingOffRanges, out Dictionary<KeKey16, IRegionizedModuleData> dictKeRegionDatas, bool isCloned = false);

    /// <summary>
    /// Gets GNA/Flott binding off ranges. Expand and Shape state has to be loaded before.
    /// </summary>
    List<RangeInfo> GetBindingOffRanges();

    /// <summary>
    /// Read out GUID of given <see cref="IModuleData"/> and load DB Info for narrowing information.
    /// </summary>
    void GetNarrowingInfoFromKe(Guid guidOfKe, ModuleRegionKind regionKind, out IList<ShapeNarrowingLook> shapeNarrowing, out IList<ShapeOverlapWidthNarrowing> overlapWidth, IModuleCollection moduleCollection = null);
    /// <summary>
    /// Overload for data that is already regionized: there is no GUID, region kind, module
    /// collection or row range here, so nothing is looked up or clipped by those inputs.
    /// </summary>
    void GetNarrowingInfoFromKe(IRegionizedModuleData regionizedModuleData, out IList<ShapeNarrowingLook> shapeNarrowing, out IList<ShapeOverlapWidthNarrowing> overlapWidth);

    /// <summary>
    /// Clips the <paramref name="startRowIndex"/> and <paramref name="endRowIndex"/> for the extracted values. Not clipped version just calls the method using same instructions as the Row version and
    /// returns the extracted values without clipping applied.
    /// </summary>
    void GetNarrowingInfoFromKe(IModuleData moduleData, int startRowIndex, int endRowIndex, out IList<ShapeNarrowingLook> shapeNarrowing, out IList<ShapeOverlapWidthNarrowing> overlapWidth);

    /// <summary>
    /// Read out GUID of given <see cref="IModuleData"/> and load DB Info for widening information
    /// </summary>
    void GetWideningInfoFromKe(Guid guidOfKe, ModuleRegionKind regionKind, out IList<ShapeOverlapWidthWidening> overlapWidth, IModuleCollection moduleCollection = null);

    /// <summary>
    /// Clips the <paramref name="startRowIndex"/> and <paramref name="endRowIndex"/> for the extracted values. Not clipped version just calls the method using same instructions as the Row version and
    /// returns the extracted values without clipping applied.
    /// </summary>
    void GetWideningInfoFromKe(IModuleData moduleData, int startRowIndex, int endRowIndex, out IList<ShapeOverlapWidthWidening> overlapWidth);
    /// <summary>
    /// Regionized overload of the widening lookup; like its narrowing counterpart it takes neither
    /// a GUID nor a row range to clip.
    /// </summary>
    void GetWideningInfoFromKe(IRegionizedModuleData regionizedModuleData, out IList<ShapeOverlapWidthWidening> overlapWidth);

    /// <summary>
    /// Read out GUID of given <see cref="IModuleData"/> and get all repetition widths
    /// </summary>
    void GetRepetitionWidthFromKe(Guid guidOfKe, ModuleRegionKind regionKind, out IList<int> repetitionWidth, out bool hasAttributeInsertModeWithRowOffset);

    /// <summary>
    /// Clips the <paramref name="startRowIndex"/> and <paramref name="endRowIndex"/> for the extracted values. Not clipped version just calls the method using same instructions as the Row version and
    /// returns the extracted values without clipping applied.
    /// </summary>
    void GetRepetitionWidthFromKe(IModuleData moduleData, int startRowIndex, int endRowIndex, out IList<int> repetitionWidth, out bool hasAttributeInsertModeWithRowOffset);
    /// <summary>
    /// Regionized overload of the repetition width lookup; the insert-mode flag is returned
    /// alongside the widths for the same data.
    /// </summary>
    void GetRepetitionWidthFromKe(IRegionizedModuleData regionizedModuleData, out IList<int> repetitionWidth, out bool hasAttributeInsertModeWithRowOffset);

    /// <summary>
    /// Gets the processing order of a <see cref="IModuleData" /> identified by its GUID from the database.
    /// </summary>
    void GetProcessingOrderFromKe(Guid guidOfKe, ModuleRegionKind? regionKind, out List<int> processingOrder);

    /// <summary>
    /// Computes the color ranges for a specified collection of rows within a knitting pattern state and updates the corresponding YC ranges.<br />
    /// Resulting ranges will be saved into state via <see cref="IRowData.ColorSpans"/>.
    /// </summary>
    /// <param name="fromRowIndex">The starting index of the first row to process.</param>
    /// <param name="toRowIndex">The ending index of the last row to process.</param>
    void ComputeColorRangesOfRows(int fromRowIndex, int toRowIndex);

    /// <summary>
    /// Computes YC ranges for a subsequence of rows and calculates the direction.<br />
    /// Resulting ranges will saved into state via <see cref="IRowData.YCRefValue"/>, <see cref="IRowData.YCRefKind"/> and <see cref="IRowData.KnitSpans"/>.<br />
    /// If this function called again with <paramref name="doLeftAndRightNeighborWithCa" /> <c>false</c> only YC Ranges will computed again.
    /// </summary>
    /// <param name="fromRowIndex">Start row index.</param>
    /// <param name="toRowIndex">End row index.</param>
    /// <param name="doLeftAndRightNeighborWithCa">CA data will be saved in last/first YC range of left and right neighbor row. If this part will repeated again this must be false </param>
    void ComputeYcRangesOfRows(int fromRowIndex, int toRowIndex, bool doLeftAndRightNeighborWithCa = true);

    /// <summary>
    /// Computes YC ranges for a subsequence of rows and calculates the direction.<br />
    /// In contrast to <see cref="ComputeYcRangesOfRows"/> you must get the data of the row before calling this function.
    /// </summary>
    /// <param name="naFrontCache">needle actions front</param>
    /// <param name="ciFrontCache">color indices for design/yarn-carrier front</param>
    /// <param name="ycFrontCache">needle number for yarn-carrier front</param>
    /// <param name="rowIndex">row index (for info texts)</param>
    /// <param name="doLeftAndRightNeighborWithCa">CA data will be saved in last/first YC range of left and right neighbor row. If this part will repeated again this must be false </param>
    List<YcRangeInfo> ComputeYcRangesOfRowByDataOnly(
        NeedleActionId[] naFrontCache,
        Key16[] ciFrontCache,
        Key16[] ycFrontCache,
        FormFlags[] shapeFlagsCache,
        ExpandFlags[] expandFlagsCache,
        KeKey16[] keKeyCache,
        JKey16[] jacKeyCache,
        ushort[] keOffsetX,
        ushort[] keOffsetY,
        ushort[] caOffsetX,
        ushort[] caOffsetY,
        uint[] sourceRowCache,
        ushort[] sourceNeedleCache,
        bool isCaInRow,
        IReadOnlyList<(PhxSpan<int> Range, byte Fabric, byte SubFabric)> knitAreas,
        int rowIndex = -1,
        bool doLeftAndRightNeighborWithCa = true);

    /// <summary>
    /// Determine whether direction order (<see cref="IRowData.KnitOutfirstTwoCarriageDirections"/>) is set by service messages.
    /// </summary>
    CarriageDirection? GetStartKnitDirection(
        IRowData actRow,
        SingleColorSpan[] singleColors,
        out bool isForcedDirection,
        out bool isOppositeDirection,
        ushort? ycColor = default,
        YcRangeInfo prevYcRange = null,
        bool isYcUsedFirstTimeInMSColor = false,
        bool isWorkInNeck = false,
        bool isWorkMultiFabricPiece = false,
        bool isWorkEntireWidth = false,
        bool isWorkJacquard = false,
        IList<EvidenceMessage> errorList = null);

    /// <summary>
    /// Determine whether direction order (<see cref="IRowData.KnitOutfirstTwoCarriageDirections"/>) is set by service messages.
    /// </summary>
    CarriageDirection? GetStartKnitDirection(
        int actRowIndex,
        KeKey16[] keKeys,
        ushort[] keOffsetY,
        List<(PhxSpan<int> Range, byte Fabric, byte SubFabric)> shapeSpans,
        SingleColorSpan[] singleColors,
        out bool isForcedDirection,
        out bool isOppositeDirection,
        ushort? ycColor = default,
        YcRangeInfo prevYcRange = null,
        bool isYcUsedFirstTimeInMSColor = false,
        bool isWorkInNeck = false,
        bool isWorkMultiFabricPiece = false,
        bool isWorkEntireWidth = false,
        bool isWorkJacquard = false,
        IList<EvidenceMessage> errorList = null);

    /// <summary>
    /// Determine direction depends on knitting elements handling folding direction.
    /// </summary>
    /// <param name="keKeys">KeyTable entry per needle.</param>
    /// <param name="keOffsetY">Y-offset derived from KE structure per needle.</param>
    /// <param name="spans">Intervals (ranges) which knitting element should evaluated.</param>
    /// <param name="yarnOppositeDirection">Direction is on opposite sides from yarn direction.</param>
    CarriageDirection? GetKnitDirectionByModules(KeKey16[] keKeys, ushort[] keOffsetY, IEnumerable<PhxSpan<int>> spans, out bool yarnOppositeDirection);

    /// <summary>
    /// Get direction parameter of contrare<br />
    /// null will return null, L will return R and so on.
    /// </summary>
    CarriageDirection? GetContrareDirection(CarriageDirection? carriageDirection);

    /// <summary>
    /// Checks if direction is valid first direction (left to right).
    /// </summary>
    bool IsDirectionLeftToRight(CarriageDirection? carDir);

    /// <summary>
    /// Checks if direction is valid first direction (right to left).
    /// </summary>
    bool IsDirectionRightToLeft(CarriageDirection? carDir);

    /// <summary>
    /// Checks if direction is no horizontal direction.
    /// </summary>
    bool IsVerticalDirection(CarriageDirection? carDir);

    /// <summary>
    /// Check if same direction regarding yarn direction
    /// </summary>
    bool IsSameYarnDirection(CarriageDirection? carDir1, CarriageDirection? carDir2);

    /// <summary>
    /// To check the entire width from left to right you have to know the outer shape borders of all rows.
    /// Returns max distance between outside left and right shape.
    /// </summary>
    PhxSpan<int> GetMaxInsideShapeWidthOfPattern();

    /// <summary>
    /// Evaluated knitOut direction. Method return also evaluated toPos for directions left to right or right to left.
    /// </summary>
    bool EvaluateKnitOutDirection(ITableItemRefColorParameter colorParameterTableEntry, ushort ycColor, PhxSpan<int> actSpan, CarriageDirection? actDirection, KnitInAndOutInfo knitOutInfo, out CarriageDirection? knitOutDirection, out int knitOutToPos);


    /// <summary>
    /// Search last start row in part-pattern.
    /// </summary>
    /// <param name="state">It is necessary to read out correct pattern and part-patterns.</param>
    int FindLastRowOfStart(ISinglePatternStateDataBase state);

    /// <summary>
    /// If yarn/base number is not set, method will return <see cref="IDataRecord.MemberId"/>. Otherwise it returns the name or/and number of <paramref name="itemYc"/>.
    /// </summary>
    /// <param name="technicStateData"><see cref="ITechnicStateData"/> which includes <paramref name="itemYc"/>.</param>
    /// <param name="itemYc"><see cref="ITableItemRefYc"/> to read out data.</param>
    /// <param name="number">Number of yarn/base</param>
    string GetYcNumberAndNameOfYcItem(ITechnicStateData technicStateData, ITableItemRefYc itemYc, out int number);

    /// <summary>
    /// Helper function for Plating algorithm: GetColorsFromSpans
    /// </summary>
    IEnumerable<Key16> GetYcColorKeysForTableItemRefMultiSystemYarnCarrier(IOrderData orderData, ITableItemRefMultiSystemYarnCarrier tableItemRefMultiSystemYarnCarrier, int index);

    /// <summary>
    /// Get the color by track and all available tracks.<br />
    /// If track equal 0 (e.g. no track) method will return -1. Otherwise it will return the color of the track starting from 1.
    /// </summary>
    /// <param name="track">Track of row.</param>
    /// <param name="trackCount">All tracks.</param>
    int GetTrackGroupIndex(int track, int trackCount);

    /// <summary>
    /// Set and evaluate stitch length by given column-index and number of column.
    /// </summary>
    void SetAndEvaluateStitchLength(IRowData srcRow, IRowData dstRow, int srcFromPos, int srcCntPos, int dstFromPos, Key16? defaultKeyFront, Key16? defaultKeyRear);

    /// <summary>
    /// Copy stitch length information from source to destination row. Destination data length is maybe unknown so this method returns these values for re-initializing of caching data.
    /// </summary>
    void SetStitchLength(
        IControlDataStitchLengthFront cdSrcStitchLengthFront,
        IControlDataStitchLengthRear cdSrcStitchLengthRear,
        Key16[] ndSrcStitchLengthFrontCache,
        Key16[] ndSrcStitchLengthRearCache,
        ref Key16[] ndDestStitchLengthFrontCache,
        ref Key16[] ndDestStitchLengthRearCache,
        int startSrcPos,
        int cntPos,
        int startDestPos,
        sbyte rackingAmount,
        ref bool[] stitchLengthFrontFromControlColumn,
        ref bool[] stitchLengthRearFromControlColumn,
        ref bool isUsedNullFront,
        ref bool isUsedNullRear);

    /// <summary>
    /// Set values from caching and evaluate stitch length values by given flags.<br />
    /// Only call this function if destination stitch length data set via control columns and not detect by flags itself!
    /// </summary>
    /// <param name="row">Evaluated row, which must contain stitch length data.</param>
    /// <param name="stitchLengthFrontFromControlColumn">Flags are stitch length set or not for n position at front side.</param>
    /// <param name="stitchLengthRearFromControlColumn">Flags are stitch length set or not for n position at rear side.</param>
    void EvaluateStitchLength(IRowData row, bool[] stitchLengthFrontFromControlColumn, bool[] stitchLengthRearFromControlColumn, Key16? defaultKeyFront, Key16? defaultKeyRear, bool isUsedNullFront, bool isUsedNullRear);

    /// <summary>
    /// Set values from caching and evaluate stitch length values by given flags.<br />
    /// Only call this function if destination stitch length data not set via control columns but detect values by flags itself!
    /// </summary>
    /// <param name="row">Evaluated row, which must contain stitch length data.</param>
    /// <param name="stitchLengthFrontFromControlColumn">Flags are stitch length set or not for n position at front side.</param>
    /// <param name="stitchLengthRearFromControlColumn">Flags are stitch length set or not for n position at rear side.</param>
    void EvaluateStitchLength(IRowData row, Key16[] ndDestStitchLengthFrontCache, Key16[] ndDestStitchLengthRearCache, bool[] stitchLengthFrontFromControlColumn, bool[] stitchLengthRearFromControlColumn, Key16? defaultKeyFront, Key16? defaultKeyRear, bool isUsedNullFront, bool isUsedNullRear);

    /// <summary>
    /// Get all horizontal spans for entire pattern by transfer or cast-off information.
    /// </summary>
    List<PhxSpan<int>> GetTransferAndCastOffSpans(IRowData row, bool hasConsiderKeAndJacKeys = false);

    /// <summary>
    /// Checks the yarn carrier assignment.
    /// </summary>
    bool CheckTrackAssignment(out CheckTrackAssignmentErrorKind errorKind, out int errorTrack, out ITableItemRefYc yc1, out ITableItemRefYc yc2, IList<EvidenceMessage> errorList = null);

    /// <summary>
    /// Copy shape control data (flags) from <see cref="IRowData.ShapeGuide" />.
    /// </summary>
    /// <param name="srcRow">Source row.</param>
    /// <param name="dstRow">Destination data.</param>
    void CopyShapeFlags(IRowData srcRow, IRowData dstRow);

    /// <summary>
    /// Return product order id of start piece, if one one used. 
    /// </summary>
    uint FirstRowUidOfFabricPieceWithData(uint startRowId, byte multiPieceNumber, CarriageDirection? carriageDirection = default);

    /// <summary>
    /// Checks for rectangles that are touching each other and collects their pin positions, avoiding overlapping positions.
    /// </summary>
    Position<uint>[] CheckForAdjacentRectanglesAndGetPinPositions(List<(Position<uint> GlobalUpperLeft, Position<uint> GlobalBottomRight)> rectanglesPointsByIdToCheck);
}
