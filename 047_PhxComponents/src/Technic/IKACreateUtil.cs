using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;

namespace Phx.Components.Technic
{
    /// <summary><para> KA from prensentation matrix creator.</para></summary>
    /// <remarks>same Interface</remarks>
    [Guid("6E3B105A-D909-482A-BC29-1C80CD25C853")]
    public interface IKACreateUtil
    {
        /// <summary><para> Source state.</para></summary>
        IStateDataBase SrcState { get; set; }
        ///<summary><para> The stitch pattern.</para></summary>
        IPatternProjectData PatternData { get; set; }
        ///<summary><para>index of Region( &lt; MAX_REGION). This represents the RegionId loaded into the memory.</para></summary>
        int RegionIndex { get; set; }
        ///<summary><para>Pattern data.</para></summary>
        ISinglePatternData SinglePattern { get; set; }
        /// <summary><para>Kas utilities error list.</para></summary>
        List<EvidenceMessage> KAUtilsErrorList { get; }
        /// <summary><para>maximum mod sizes. Y.</para></summary>
        int MaxModSizey { get; }
        /// <summary><para>maximum mod nr size.</para></summary>
        int MaxModNrSize { get; }
        /// <summary><para>maximum ka nr size.</para></summary>
        int MaxKaNrSize { get; }

        /// <summary>
        /// Upper bound on state width used when sizing work data for the KA; callers should treat
        /// it as read-only and derived from the loaded state.
        /// </summary>
        int MaxStateWidth { get; }

        /// <summary><para>The dictionary ke.</para></summary>
        Dictionary<UInt32, IKeData> DictKe { get; }

        /// <summary><para>The dictionary ka.</para></summary>
        Dictionary<ushort, IKeData> DictKa { get; }
        /// <summary><para>The dictionary na ke.</para></summary>
        Dictionary<UInt32, IKeData> DictNaKe { get; }

        /// <summary>
        /// Parameterless form checks the dimensions of the work data as a whole; the overload below
        /// checks them for one module insertion.
        /// </summary>
        void CheckDimensions();

        ///<summary><para>The region and MUST be used before Get</para></summary>
        ///<param name="keItem">Must be not null.</param>
        ///<param name="nVRow">The visual row.</param>
        ///<param name="keTile">The KeTile.</param>
        ///<param name="length">The length.</param>
        void CheckDimensions(IRegionizedModuleData keItem, int nVRow, KeTile keTile, int length);

        /// <summary>
        /// Prepares work data for the row range from fromRowIndex to toRowIndex; call it before the
        /// insert and calculate methods, which work on this data.
        /// </summary>
        void InitWorkData(int fromRowIndex, int toRowIndex);

        /// <summary><para>Arrays of knit rows.</para></summary>
        /// <value><para>set - Is a list of KA Rows</para></value>
        void SetKnitRowArr(IModuleArrangementData kacArr);

        /// <summary><para>Inserts a knitting array to list described by iKarr.</para></summary>
        /// <param name="nNumber">The number.</param>
        /// <param name="iKarr">The knitting arrangement.</param>
        /// <returns>true if it succeeds, false if it fails.</returns>
        bool InsertKnittingArrToList(int nNumber, IKAArrangement iKarr);

        /// <summary><para>Gets a knit arrangement of number.</para></summary>
        /// <param name="nNumber">The number.</param>
        /// <returns><para>The knit arrangement of number.</para></returns>
        IModuleArrangementData GetKnitArrOfNumber(int nNumber);

        /// <summary><para>Gets first global knit arrangement.</para></summary>
        /// <returns><para>The first global knit arrangement.</para></returns>
        IModuleArrangementData GetFirstGlobalKnitArr();

        /// <summary><para>Gets first global knit location arrangement.</para></summary>
        /// <returns><para>The first global knit location arrangement.</para></returns>
        int GetFirstGlobalKnitArrNr();

        /// <summary><para>Gets first global start knit arrangement.</para></summary>
        /// <returns><para>The first global knit location arrangement.</para></returns>
        int GetFirstGlobalStartKnitArrNr();

        /// <summary><para>Gets a knit arrangement value.</para></summary>
        /// <param name="nNumber">The number.</param>
        /// <returns><para>The knit arrangement data.</para></returns>
        IKAArrangement GetKnittingArrData(int nNumber);

        /// <summary><para>Gets a knit arrangement data.</para></summary>
        /// <param name="iKA">The knit arrangement.</param>
        /// <returns><para>The knit arrangement data.</para></returns>
        IKAArrangement GetKnittingArrData(IModuleArrangementData iKA);

        /// <summary><para>Gets a knit arrangement object.</para></summary>
        /// <returns><para>The first knit arrangement.</para></returns>
        IKAArrangement GetKARRObject();

        /// <summary><para>Gets a global knit location.</para></summary>
        /// <param name="nVisualRow">The visual row.</param>
        /// <returns><para>The global knit location.</para></returns>
        int GetGlobalKnitArr(int nVisualRow);
        /// <summary>
        /// Checks the global arrangement number nGlobArrNr against the visual row and the size to
        /// add, and returns the arrangement number to use.
        /// </summary>
        int CheckGlobalKa(int nGlobArrNr, int nVisualRow, int nAddSize);
        /// <summary>
        /// Returns the needle count of the module named by the 16-bit key; the key is not localized
        /// here, unlike the GetKeDataByKey overload that takes a tile and width.
        /// </summary>
        int GetNrOfNeedles(KeKey16 keKeyNr);

        /// <summary><para>Gets the key localized by key.</para></summary>
        /// <param name="keKeyNr">The ke key number.</param>
        /// <returns><para>The key localized by key.</para></returns>
        IKeData GetKeDataByKey(UInt32 keKeyNr);

        /// <summary><para>Gets ke data by key.</para></summary>
        /// <param name="keKeyNrLocalized">The ke key number localized.</param>
        /// <param name="tileNr">The tile number.</param>
        /// <param name="width">The width.</param>
        /// <returns><para>The ke data by key.</para></returns>
        IKeData GetKeDataByKey(KeKey16 keKeyNrLocalized, ushort tileNr, ushort width);

        /// <summary><para>Gets ka data by key.</para></summary>
        /// <param name="kaKeyNr">The knit arrangement key number.</param>
        /// <returns><para>The ke data by key.</para></returns>
        IKeData GetKaDataByKey(UInt16 kaKeyNr);

        /// <summary>
        /// Lookup in DictNaKe by the combined needle action and color key, the same key type used
        /// by GetNasAndColorsByKey and GetKeyByNasAndColors.
        /// </summary>
        IKeData GetNaKeDataByKey(uint keyNaColor);
        /// <summary><para>Gets temporary knitting arrangement module name.</para></summary>
        /// <returns><para>The temporary KA name.</para></returns>
        string GetTmpKAName();

        /// <summary><para>Query if 'usModKey' is modul valid for knitting arrangement.</para></summary>
        /// <param name="keKeyNr">The mod key.</param>
        /// <param name="keyNaColor">The needle action color key.</param>
        /// <returns><para>true if modul valid for knitting arrangement, false if not.</para></returns>
        bool IsModulValidForKArr(KeKey16 keKeyNr, uint keyNaColor, bool bBundNotValid = true);

        /// <summary><para>Query if 'usModKey' is modul in knitting array.</para></summary>
        /// <param name="kA">The knit arrangement.</param>
        /// <param name="guid">Unique identifier.</param>
        /// <param name="usModKey">The mod key.</param>
        /// <param name="keyNaColor">The needle action color key.</param>
        /// <param name="nVisualRow">The visual row.</param>
        /// <param name="nxStart">The column of start, out.</param>
        /// <param name="nxStartSearch">The column of start search, out.</param>
        /// <param name="lenSearch">The in-out length search.</param>
        /// <param name="nxRepeat">The column of repeat, out.</param>
        /// <param name="lenRepeat">The length of repeat, out.</param>
        /// <param name="nxRepeat2">The first repeat in this out parameter.</param>
        /// <param name="lenRepeat2">The length of repeat 2, out.</param>
        /// <param name="nSide">The side (left or right).</param>
        /// <param name="ubCoverWidth">Width of the cover.</param>
        /// <param name="ubCoverWidth2">Width of the cover 2.</param>
        /// <param name="shapeLying">The shape lying.</param>
        /// <param name="shapeLying2">The form lying 2.</param>
        /// <param name="distanceAttributeValue">The span attribute to be found.</param>
        /// <param name="searchComparison">The search compare type.</param>
        /// <param name="attributeNeck">The collar attribut.</param>
        /// <param name="naAllocSymbolId">The Na allocation symbol.</param>
        /// <param name="knittingElementTypes">The knitting element types.</param>
        /// <param name="layer">The layer.</param>
        /// <param name="kwMasterDocking">The master and docking.</param>
        /// <param name="group">The symbol group.</param>
        /// <param name="spanSegment">If not empty definition of the searching span.</param>
        /// <returns><para>true if modul in knitting array, false if not.</para></returns>
        bool IsModulInKnittingArr(
            IModuleArrangementData kA, System.Guid guid, KeKey16 usModKey, uint keyNaColor,
            int nVisualRow, out int nxStart, out int nxStartSearch, ref int lenSearch, out int nxRepeat, out int lenRepeat,
            out int nxRepeat2, out int lenRepeat2, int nSide = -1, byte ubCoverWidth = 0, byte ubCoverWidth2 = 0,
            ShapeNarrowingLook shapeLying = ShapeNarrowingLook.Underlying, ShapeNarrowingLook shapeLying2 = ShapeNarrowingLook.Underlying, UInt16 distanceAttributeValue = 0, CompareAttribut searchComparison = CompareAttribut.Undefined,
            byte attributeNeck = 0, SymbolId[] naAllocSymbolId = null, int knittingElementTypes = -1, KwLayer? layer = null,
            KwMasterAndDocking? kwMasterDocking = null, AttribGroup? group = null, PhxSpan<int>? spanSegment = null);

        /// <summary><para>Inserts an ke to ka.</para></summary>
        /// <remarks>Invalid are the remaining row data</remarks>
        /// <param name="keuint">The key.</param>
        /// <param name="keItem">The knitting element data.</param>
        /// <param name="nVRow">The visual row.</param>
        /// <param name="col">The column.</param>
        /// <param name="isColorAlignment">See <see cref="IKEInsert.IsColorAlignment"/>.</param>
        /// <param name="keTile">[optional] the KeTile.</param>
        /// <param name="colKe">[optional] the colKe.</param>
        /// <param name="length">[optional] the maximum length.</param>
        /// <param name="bIgnoreNaNotRows">[optional] true if:  set to <em>true to</em> insert rows with NA otherwise <em>false</em>.</param>
        /// <param name="hasWriteXYSrcOffsetData">[optional] the Extended data characteristic</param>
        void InsertKEToKA(UInt32 keuint, IRegionizedModuleData keItem, int nVRow, int col, bool isColorAlignment,
            KeTile keTile = null, int colKe = 0, int length = -1, bool bIgnoreNaNotRows = false, bool hasWriteXYSrcOffsetData = false,
            int lowerBorderRowUid = -1, int upperBorderRowUid = -1, bool considerGroup = false);
        /// <summary>
        /// Insert a symbol segment or a single needle symbol into the KA.
        /// The information at start position defines the second insertion position and the length of the span between the two positions.
        /// </summary>
        /// <param name="keuint">The 28-bit key of the new symbol to be written.</param>
        /// <param name="keItem">Must point to the symbol or the segment within a KE. KE must be active or use method InsertStructureModulToArr.</param>
        /// <param name="nVRow">The visual row.</param>
        /// <param name="col">The column of the start position of the symbol/segment.</param>
        /// <param name="isColorAlignment">See <see cref="IKEInsert.IsColorAlignment"/>.</param>
        /// <param name="keTile">Points to the KeTile or NULL.</param>
        /// <param name="colKe">The column of the start position in the KE.</param>
        /// <param name="length">If NA &lt;= 1, it Length parameter is evaluated by the size of the Symbol. Otherwise a value &lt;= 1 returns immediately.</param>
        /// <param name="bIgnoreNaNotRows">'True' means if the KA Nr already includes transfer NAs, then rows in KE
        /// with NA content but without color or other attributes will be ignored (that is the transfer is not inserted twice)
        /// and the default NA value KC will be set instead of KD at the destination.
        /// False means KA NAs and pattern NA are written to the destination (normal mode?).</param>
        /// <param name="hasWriteXYSrcOffsetData">If true, the Offset between the source XY koordinate and the element XY koordinate (a size from pattern view in technic) will be written to the ke Keypoint.</param>
        /// <param name="considerGroup">Insert only symbols which are defined with the property withinGroup.</param>
        void InsertSegAndKEToKA(UInt32 keuint, IRegionizedModuleData keItem, int nVRow, int col, bool isColorAlignment,
            KeTile keTile = null, int colKe = 0, int length = -1, bool bIgnoreNaNotRows = false, bool hasWriteXYSrcOffsetData = false,
            int lowerBorderRowUid = -1, int upperBorderRowUid = -1, bool considerGroup = false);

        /// <summary><para>Inserts a structure modul to arr described by keItem.</para></summary>
        /// <see cref="IKEInsert.IsRelativeRacking"/>
        /// <param name="keuint">The key.</param>
        /// <param name="keItem">The knitting element data.</param>
        /// <param name="nVRow">Visual row</param>
        /// <param name="isColorAlignment">See <see cref="IKEInsert.IsColorAlignment"/>.</param>
        /// <param name="isInsertSegment">True to insert the KE as segment, otherwise false.</param>
        void InsertStructureModulToArr(UInt32 keuint, IRegionizedModuleData keItem, int nVRow, int col,
            bool isColorAlignment, bool isInsertSegment, KeTile keTile = null, int colKe = 0, int length = -1, bool hasVRowRangeMarkSequenz = false, bool bIgnoreNaNotRows = false,
            bool hasWriteXYSrcOffsetData = false, int lowerBorderRowUid = -1);

        /// <summary><para>Gets all keys which could be recognized as a single uloop inside a symbol range.</para></summary>
        /// <returns>List of KeKey16.</returns>
        KeKey16[] GetStartKEKeys();
        /// <summary>
        /// KA CREATE ROWS
        /// </summary>
        List<ValueTuple<IRowData, int>> GetRowsJcSymbols();
        /// <summary>
        /// Counts the start rows in the range whose symbols match keysStart (see GetStartKEKeys);
        /// the row indices found are returned through vecRowStartKArr.
        /// </summary>
        int GetCountStartRow(IRowData[] srcIRowDatas, int fromRowIndex, int toRowIndex, KeKey16[] keysStart, out List<int> vecRowStartKArr);

        /// <summary>
        /// KA CREATE CALC
        /// </summary>
        uint CalculateInsertRows(ICalculateInsertRows iCalcRows);
        /// <summary>
        /// Supplies the ICalculateInsertRows object that CalculateInsertRows takes, so callers fill
        /// it in before calling that method.
        /// </summary>
        ICalculateInsertRows GetCalculateInsertRows();

        /// <summary>
        /// Performs the insertion described by performInsertData; get the data object from
        /// GetPerformInsertFromKAData first. Returns false if the insert fails.
        /// </summary>
        bool PerformInsertFromKA(IPerformInsertFromKAData performInsertData);

        /// <summary>
        /// Factory for the argument of PerformInsertFromKA.
        /// </summary>
        IPerformInsertFromKAData GetPerformInsertFromKAData();
        /// <summary>
        /// Work rows keyed by row uid; the key space is the same as the keyRowUid taken by
        /// GetAssignedPatternRowFromMaRowIndex.
        /// </summary>
        Dictionary<uint, ITAssignRow> GetDictionaryWorkUidRow();
        /// <summary>
        /// Maps a row of the arrangement back to its assigned pattern row through the work uid
        /// dictionary.
        /// </summary>
        IRowData GetAssignedPatternRowFromMaRowIndex(uint keyRowUid, IRowData iRowDataMa);

        /// <summary>
        /// Work rows in list form, matching the values of GetDictionaryWorkUidRow.
        /// </summary>
        IList<IRowData> GetListWorkUidRow();

        /// <summary>
        /// Color lookup tables sized by nSizex; the result is jagged, one inner array per outer
        /// entry.
        /// </summary>
        IColorLut[][] GetColorLutI(int nSizex);

        /// <summary><para>Sets the table key size.</para></summary>
        /// <param name="usKey16">[in,out] The key16.</param>
        void CheckTableKeySize(ushort usKey16);

        /// <summary>
        /// Clears color positions in the row range that carry neither a needle action nor a
        /// knitting element, so stray colors do not remain after insertion.
        /// </summary>
        void ClearColorPositionsWithoutNaOrKe(int fromRowIndex, int toRowIndex);

        /// <summary>
        /// Splits a combined key into front and rear needle actions and colors; this is the inverse
        /// of GetKeyByNasAndColors. Returns false when the key is not known.
        /// </summary>
        bool GetNasAndColorsByKey(uint keyNaColor, out NeedleActionId naFront, out NeedleActionId naRear, out Key16 colorFront, out Key16 colorRear);

        /// <summary>
        /// Returns only the color part of the combined needle action and color key.
        /// </summary>
        Key16 GetColorByKey(uint keyNaColor);

        /// <summary><para>Gets a color by key.</para></summary>
        /// <param name="naFront">The na front.</param>
        /// <param name="naRear">The na rear.</param>
        /// <param name="colorFront">The color front.</param>
        /// <param name="colorRear">The color rear.</param>
        /// <param name="isHandleDefaultKnit">True to is handle default knit.</param>
        /// <returns><para>The keuint.</para></returns>
        uint GetKeyByNasAndColors(NeedleActionId naFront, NeedleActionId naRear, Key16 colorFront, Key16 colorRear, bool isHandleDefaultKnit = false);

        /// <summary><para>
        /// Loesche alle Rows, die nichts tun. Loesche zuerst alle Rows, die zwar eine gültige Summe haben, aber die FT keine Aktion vorschreibt.
        /// Loesche zu Letzt alle Rows, deren Summe 0 ist.</para></summary>
        void RemoveEmptyStartRows();

        /// <summary>
        /// Writes the current arrangements out for diagnosis; it does not change them.
        /// </summary>
        void DumpKAs();
        /// <summary>
        /// Inserts form modules found in the row range; the overloads below do this for a single
        /// arrangement or a single module.
        /// </summary>
        void InsertFormModuls(int fromRowIndex, int toRowIndex);
        /// <summary>
        /// When kArr is null, no explicit target arrangement is given.
        /// </summary>
        void InsertFormModulsToArr(int fromRowIndex, int toRowIndex, IModuleArrangementData kArr = null);
        /// <summary>
        /// A col of -1 means no explicit column is given.
        /// </summary>
        void InsertFormModulsToArr(IRegionizedModuleData keElementData, FormFlags formFlags, IModuleArrangementData kArr, int col = -1);
        /// <summary>
        /// Calculate the visual row and tile.
        /// </summary>
        /// <returns>The visual row and tile or Key16.Invalid if not inside a symbol form.</returns>
        Position<int> GetTilePositionOfFormModulAllRegionsBased(IRowData iRow, int column, ref KeKey16 keFKey);
        /// <summary>
        /// Returns tile numbers for the module under the search data; hasAnyRepColorEdge is
        /// tri-state, and null means the edge condition is not filtered.
        /// </summary>
        int[] GetKeTileNumber(IRegionizedModuleData iKeElemData, IKASearchData kaSearchData, bool? hasAnyRepColorEdge);
        /// <summary>
        /// Same selection as GetKeTileNumber, but returns the KeTile objects instead of their
        /// numbers.
        /// </summary>
        List<KeTile> GetKeTiles(IRegionizedModuleData iKeElemData, IKASearchData kaSearchData, bool? hasAnyRepColorEdge);
        /// <summary><para>Query if 'searchSetting' has matching attributes and symbol.</para></summary>
        /// <returns>true if match attributte, false if not.</returns>
        bool SearchPresettingTransfer(ISearchSettings searchSetting);
        /// <summary><para>Query if this IKACreateUtilt has searched in color presetting.</para></summary>
        /// <returns>true if searched in color presetting, false if not.</returns>
        bool SearchPresettingColor(ISearchSettings searchSetting);

        /// <summary><para>Write warn and error messages.</para></summary>
        void WriteMessages();
    }
}
