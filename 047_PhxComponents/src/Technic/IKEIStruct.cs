using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{

// Exported types

	/// <summary><para> Data struct for structured KE.</para></summary>
	/// <remarks>same Interface</remarks>
	[Guid("FC8B577B-FF53-46D3-9573-C12F53CAB30A")]
	public interface IKEIStruct
	{
// Exported methods

        IStateDataBase KEStateData { get; set; }
		///<summary><para>DEST State-Data. Must be not null.</para></summary>
		IStateDataBase DestStateData { get; set; }


        /// <summary><para>If not NULL and the insert method is used, the ke state data will be added to the source state fitting to the KETile.</para></summary>
        KeTile KETile { get; set;}

        /// <summary>
        /// When true, transparent needles of the knitting element leave the destination content
        /// unchanged.
        /// </summary>
        bool UseTransparency { get; set; }

        /// <summary><para>Destination anchor position. If no destination position defined, will be advised by a column only.</para></summary>
        Position<int> XYTo { get; set; }

		/// <summary>
		/// Destination row given by uid, as an alternative to giving the row of XYTo.
		/// </summary>
		uint RowUidTo { get; set; }

        /// <summary><para>Search area in the destination features row.</para></summary>
        PhxSpan<int> SearchAreaDest { get; set; }



        /// <summary><para>List of active destination positions found by insert preparation.</para></summary>
        List<IKEIPositions> KEIPosInsert { get; set; }

        /// <summary><para>List of default destination positions found by insert preparation.</para></summary>
        List<IKEIPositions> DefKEIPosInsert { get; set; }

        /// <summary><para>Attribute the position in the specified range of the 'iRow' with the value 'bOptionalActivate'.</para></summary>
        /// <param name="iRow">The row to store the value. Must be not null.</param>
		/// <param name="pos">The initial position in the row.</param>
        /// <param name="nSpan">The span in the row.</param>
        /// <param name="bActivate">The activation state to store.</param>
        void ActivePositions(IRowData iRow, int pos, int nSpan, NeedleTransparency bActivate);
        /// <summary>
        /// Array form of the method above: applies the same span to countRows rows starting at
        /// rowIndexSrc.
        /// </summary>
        void ActivePositions(IRowData[] iRows, int rowIndexSrc, int countRows, int pos, int nSpan, NeedleTransparency bActivate);
		/// <summary><para>Store the 'aInActive' value at specified position in the specified range ('aInActive' - 'RectFrom' = result area) of the 'DestStateData' 'Row').</para></summary>
		/// <param name="aInActivate">The BooleanData with results to be stored.</param>
        void MaskPositions(bool[,] aInActivate, bool bDesignRows);

        /// <summary><para>Stores the value to all rows in the VR range.</para></summary>
        /// <param name="bActivate">The activation state to store.</param>
        void SetAllActivePos(NeedleTransparency bActivate);

        /// <summary><para>Get first and last row of inserted na.</para></summary>
		/// <remarks>
		/// Efficiency increase with insert KE and tested with C-Tiger Demo.kw
		/// </remarks>
        /// <param name="firstRowIndex">The first row.</param>
        /// <param name="lastRowIndex">The last row.</param>
		/// <returns><para>true if it succeeds, false if it fails.</para></returns>
        bool GetFirstAndLastRowOfInsertedNa(out int firstRowIndex, out int lastRowIndex);
	}


	/// <summary><para>The insert control element</para></summary>
	/// <remarks>Same interface</remarks>
	[Guid("639AF344-EE6D-4C53-90E9-A21A4ECD3856")]
	public interface IKEInsert
	{

// Exported methods
		/// <summary><para>Set the color to write in the Color-Row - Default NULL.</para></summary>
        /// <value>
        /// For ample as set = 0x1f as get
        /// </value>
        Key16? Color { get; set; }

        /// <summary><para>Color Key to be written to the color row--Default NULL.</para></summary>
        /// <value>
        /// <para>
        /// For ample as set = 0x1f as get
        /// </para>
        /// </value>
        Key16? YCColor { get; set; }

        /// <summary><para>Number of the front's stitch length- Default NULL.</para></summary>
        Key16? StitchLengthFront { get; set; }

        /// <summary><para>Number of the rear stitch length- Default NULL.</para></summary>
        Key16? StitchLengthRear { get; set; }

        /// <summary><para>Number of the second front stitch length- Default NULL.</para></summary>
        Key16? StitchLengthSecondFront { get; set; }

        /// <summary><para>Second stitch length at rear. Default NULL.</para></summary>
        Key16? StitchLengthSecondRear { get; set; }

        /// <summary><para>Characteristic of the form- Default Underlying.</para></summary>
        FormFlags? ShapeFlag { get; set; }

        /// <summary><para>Characteristic of the form with compat level L1 - Default Underlying.</para></summary>
        FormFlags? ShapeFlagL1 { get; set; }


		/// <summary><para>Faktor multiple insert.  Shifts in the X direction (is activated when sometimes automatic property is active).</para></summary>
		int OffsetMultipleInsert { get; set; }

		/// <summary><para>Priority for MyRacking, default is 0, NeverDisplayWidenRacking has a Priority of -1, NeverDisplayNarrowRacking has a Priority of -2, NeverDisplayRacking has a Priority of -3</para></summary>
		int RackingPriority { get; set; }

		/// <summary><para>Are insert of KN from KE as KA lower gelagert the RW relative XY position</para></summary>
		int LowerBorderRowUid { get; set; }
        /// <summary>
        /// Pairs with LowerBorderRowUid to bound the insertion by row uid; the insert methods use
        /// -1 as their default for these borders.
        /// </summary>
        int UpperBorderRowUid { get; set; }
        /// <summary>
        /// Reference rows that align the destination with the source when racking is relative; see
        /// HasKeAnyReferenceRow.
        /// </summary>
        IRowData ReferenceRowDest { get; set; }
		IRowData ReferenceRowSrc { get; set; }

        /// <summary>
        /// Racking is taken relative to the reference rows and not as absolute values.
        /// </summary>
        bool IsRelativeRacking { get; set; }

        /// <summary>
        /// Mode switches that select the rules for knitting elements, KW files or technic; clients
        /// set the one that matches the state they work on.
        /// </summary>
        bool IsKeRacking { get; set; }
        bool IsKwMode { get; set; }
        bool IsTechnicMode { get; set; }

        /// <summary> True to color alignment.</summary>
        bool IsColorAlignment { get; set; }

        /// <summary><para>When the next feature</para></summary>
        bool IsAutoCorrectionSourceRowAndNeedle { get; set; }

        /// <summary><para>Has the ke any reference row.</para></summary>
        bool HasKeAnyReferenceRow { get; set; }

        /// <summary>
        /// When true, rows the insertion adds beyond the element are not overwritten in the
        /// destination.
        /// </summary>
        bool HasNotOverWriteAdditionalRows { get; set; }
		/// <summary><para>Allow to accept ControlData?</para></summary>
        bool DoInsertControlData { get; set; }

        /// <summary><para>When inserting KE to KA, a list of all inserted rowIds will be created if this is true.</para></summary>
        IList<IRowData> InsertedRowList { get; }

        /// <summary><para>The rows (should by final project rows 'set to 'true') have to be protected during the insertion.</para></summary>
        HashSet<IRowData> ProtectedDestinationRows { get; set; }

        /// <summary><para>Determines whether or not 'transparency should be used.</para></summary>
        bool UseTransparency { get; set; }
        /// <summary>
        /// When true, an empty destination takes its color from the source.
        /// </summary>
        bool UseSrcColorOnEmpty { get; set; }
        /// <summary>
        /// When true, the order of element types is not enforced during insertion.
        /// </summary>
        bool HasIgnoreTypeOrder { get; set; }


		/// <summary><para>Have the client the possibility to throw the Ke through the RW</para></summary>
		bool HasIgnoreEmptyRowsForRowComparison { get; set; }

		/// <summary><para>Do ignore all Rows that are transparent for testing before inserting KE into destination.</para></summary>
		bool HasIgnoreTransparentAreaForRowComparison { get; set; }

        /// <summary><para>If true, the Offset between the source XY koordinate and the element XY koordinate (a size from pattern view in technic) will be written to the ke Keypoint.</para></summary>
        bool HasWriteXYSrcOffsetData { get; set; }
        /// <summary>
        /// When true, the source is treated as a pattern element instead of a knitting element.
        /// </summary>
        bool HasHandleSourceAsPatternElement { get; set; }
        /// <summary><para>When a delegate is passed (the default value is null), the insertion method InsertKE() calls the delegate if it finds FORMS. This deletate inserts new rows into the state actually worked on.
		/// <para>Some Client allways uses InsertNewRows</para>
		/// </para></summary>
        Action<IRowData[]> InsertNewRowsDeligate { get; set; }
        /// <summary><para>Insert the specified 'keuint' at the specified position ('XYTo') in the 'DestStateData' ('Row').</para></summary>
        /// <param name="ikeisData">Key keyuint, will be store inside NA.</param>
        void InsertTo(IKEIStruct ikeisData, int insertCount, NeedleDataKind dataKindMask, bool isActiveDrawing = false, EdgingType edging = EdgingType.Exact);

        /// <summary><para>Insert the specified 'keuint' at the specified position ('XYTo') in the 'DestStateData' ('Row').</para></summary>
        /// <param name="srcStateData">The source state data. Must be not null.</param>
        /// <param name="destStateData">The destination state data. Must be not null.</param>
        /// <param name="xyTo">The destination position.</param>
        /// <param name="spanLength">The size of the destination area.</param>
        /// <param name="insertCount">Number of times this symbol is to be inserted.</param>
        /// <param name="fromRightToLeft">«True» to insert from right Col to Left, otherwise «false» for inserting from left to right.</param>
        /// <param name="bIdIgnoreNaNotSymbolNot">If there are NA rows in the destinationArea, the NA will bw ignored.</param>
        void InsertTo(IStateDataBase srcStateData, IStateDataBase destStateData, Position<int> xyFrom, Position<int> xyTo, int spanLength, int insertCount, NeedleDataKind dataKindMask,
            bool fromRightToLeft = false, bool bIdIgnoreNaNotSymbolNot = false, EdgingType Edging = EdgingType.Exact, bool hasUseColorForYcColor = false);

        /// <summary>
        /// Copies only the listed control data kinds. With isForceWriting the destination is
        /// overwritten even when it already holds a value, and hasSetUsed marks the copied data as
        /// used.
        /// </summary>
        void InsertControlDataTo(IRowData srcRowData, IRowData destRowData, ControlDataKind[] dataKinds, bool isForceWriting, bool hasSetUsed = true, bool isSetNotCopiedCdKtoEmpty = false, bool isCopyVisualRow = false);
        /// <summary>
        /// Overload that resolves the rows by index in the source and destination states, then
        /// copies them as above.
        /// </summary>
        void InsertControlDataTo(IStateDataBase srcStateData, IStateDataBase destStateData, int srcRow, int destRow, ControlDataKind[] dataKinds, bool isForceWriting, bool hasSetUsed = true, bool isSetNotCopiedCdKtoEmpty = false, bool isCopyVisualRow = false);

        /// <summary><para>Question-mark for automatic racking.</para></summary>
        bool IsRackingQuestionMark(ControlDataKind cdk, IRowData rowData);
        /// <summary>
        /// Marks the row's racking for automatic determination; this is the counterpart of
        /// IsRackingQuestionMark.
        /// </summary>
        void SetRackingQuestionMark(IRowData rowData);

        /// <summary><para>Clear the content of the row</para></summary>
        void ClearContent(IRowData rowData, int nxFrom, int nCount, NeedleDataKind dataKindMask, IDefaultNeedleData defaultData, bool bEmpty);
        /// <summary>
        /// Helper method for clients to get all rows in the visual row boundaries
        /// </summary>
        /// <returns><para>ListOfRows.</para></returns>
        IList<IList<IRowData>> GetVisRowRange(IStateDataBase stateData, RowDataType rowType);

        /// <summary>
        /// Returns the rows of the visual row that contains rowId; lastRowIndex gives the state
        /// index of the last row returned.
        /// </summary>
        IList<IRowData> GetVisRowRange(IStateDataBase stateData, uint rowId, RowDataType rowType, out int lastRowIndex);

        /// <summary>
        /// Same as above, but selects the rows by visual row number.
        /// </summary>
        IList<IRowData> GetVisRowRange(IStateDataBase stateData, int visualRow, RowDataType rowType, out int lastRowIndex);

        /// <summary>
        /// Same as above, but takes the rows from within the tile, starting at rowIndex.
        /// </summary>
        IList<IRowData> GetVisRowRange(IStateDataBase stateData, KeTile keTile, int rowIndex, RowDataType rowType, out int lastRowIndex);

        /// <summary><para>Gets a visual row in tile.</para></summary>
        /// <returns><para>The visual row in tile.</para></returns>
        int GetVisualRowInTile(IStateDataBase stateData, KeTile keTile, int rowIndex);

        /// <summary>
        /// Converts a visual row in the tile to a logical one by skipping function rows, so the
        /// result is never larger than vRow.
        /// </summary>
        int GetLogicalVisualRowInTileWithoutFunctionRows(KeTile keTile, int vRow);

        /// <summary>
        /// Needle bed count of the state, for example front and rear.
        /// </summary>
        int GetCountNeedleBeds(IStateDataBase stateData);

        /// <summary>
        /// This method updates visual row numbers
        /// </summary>
        void UpdateVisualRowNumbers(IStateDataBase state, int fromRowIndex, bool isSevereMode = true);

        /// <summary>Gets a size of the visual row.</summary>
        /// <param name="keTile">Source and destination for the.</param>
        /// <param name="logicalFlag">true for logical.</param>
        /// <returns>The visual row size.</returns>
        int GetVisualRowCount(KeTile keTile, bool logicalFlag);

        /// <summary>
        /// Builds one row info item for each row given; the result is in the same order as
        /// rowDataList.
        /// </summary>
        IList<IRowInfoData> CalculateKeRowInfoDataI(IReadOnlyList<IRowData> rowDataList, IStateDataBase stateData);

        /// <summary>
        /// Single-row form of CalculateKeRowInfoDataI.
        /// </summary>
        IRowInfoData GetRowInfoDataI(IRowData iRowData, IStateDataBase stateData);
        /// <summary>
        /// Checks the form symbols in the given rows, limited to elementTypes, and straightens them
        /// where they are inconsistent.
        /// </summary>
        void CheckAndStraighteningFormsymbols(IStateDataBase stateData, IList<IRowData> theRows, ModuleTypes elementTypes);
        /// <summary>
        /// Finds the module type for the key by looking in the collection and the pattern; the
        /// method below returns the subtypes.
        /// </summary>
        ModuleTypes GetKnittingElementType(IModuleCollection keCollection, IStateDataBase stateData, ISinglePatternData singlePattern, KeKey16 key);
        ModuleSubTypes GetKnittingElementSubTypes(IModuleCollection keCollection, IStateDataBase stateData, ISinglePatternData singlePattern, KeKey16 key);

        /// <summary>
        /// Decides whether the carriage direction stands on its own or depends on the yarn carrier
        /// data.
        /// </summary>
        bool IsCarriageDirectionAutarc(IPatternProjectData patternProject, IControlDataCarriageDirection carriageDirection, IControlDataYpi controlDataYpi);

        /// <summary><para>Path the new NeedleActionId to the related transfer's outside form NeedleActionId.</para></summary>
        /// <param name="iRowData">row with action confirmation transfer and outer marks.</param>
        /// <param name="replaceNeedleActionId">User defined NA.</param>
        /// <returns>Result.</returns>
        bool ReplaceTransferToOutsideForm(IRowData iRowData, NeedleActionId replaceNeedleActionId);

        /// <summary>True if the read-only shadow KE was originally delivered with wild card needles etc.</summary>
        bool HasConsiderAsDrawingElementType(IRegionizedModuleData shadowKe);
    }
}
